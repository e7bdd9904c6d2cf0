/*
 * Asset grouping the dialog configs that a UnitConfig refers to through its Dialogs field.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "DialogsConfig", menuName = "RpgBase/Unit/DialogsConfig")]
    public class DialogsConfig : ScriptableObject
    {
        public DialogConfig[] Dialogs;
    }
}
