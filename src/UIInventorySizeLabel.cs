/*
 * Shows a container's current inventory weight over its maximum, such as "12/50".
 */
using TMPro;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIInventorySizeLabel : MonoBehaviour
    {
        public TMP_Text Text;

        public void Init(ContainerState state)
        {
            Text.text = $"{state.ContainerData.InventoryWeight}/{state.ContainerData.MaxContainerWeight}";
        }
    }
}
