/*
 * On start, creates one building icon per building view of the current town under this transform
 * and binds each icon to its view. Nothing is created when no town view is set.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class TownUI : MonoBehaviour
    {
        public BuildingIconUI BuildingIconUIPrefab;

        private void Start()
        {
            if (Logic.CurrentTownView == null) return;

            foreach (var buildingView in Logic.CurrentTownView.BuildingViews)
            {
                var buildingIcon = Instantiate(BuildingIconUIPrefab, transform);
                buildingIcon.Init(buildingView);
            }
        }
    }
}
