/*
 * A scene component that holds a reference to one BuildingConfig asset.
 */
namespace Milelix.Rpg
{
    using UnityEngine;

    public class BuildingView : MonoBehaviour
    {
        public BuildingConfig Config;

    }
}
