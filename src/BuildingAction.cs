/*
 * Once a second while enabled, finds the first configured building zone the player stands inside
 * and publishes it through the static CurrentBuilding. TradingBuilding is shown only while some
 * zone matches.
 */
using System;
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    [Serializable]
    public class UIBuildingActionData
    {
        public BuildingConfig Config;
        public Vector3 WorldPosition;
        public float TriggerRadius = 5f;
    }

    public class UIBuildingAction : MonoBehaviour
    {
        public GameObject TradingBuilding;
        public UIBuildingActionData[] Data;
        
        /// <summary>
        /// Static, so any code can read the building the player is at. It is null when no zone
        /// matched on the last check.
        /// </summary>
        public static BuildingConfig CurrentBuilding { get; private set; }

        private void OnEnable()
        {
            InvokeRepeating(nameof(Check), 1f, 1f);
        }

        private void OnDisable()
        {
            CancelInvoke(nameof(Check));
        }

        private void Check()
        {
            var playerPosition = Logic.WorldController.PlayerUnitController.UnitState.Position;

            // Array order is priority: with overlapping zones the earliest entry wins, because the
            // loop returns on the first hit inside the strict radius.
            foreach (var data in Data)
            {
                if (Vector3.Distance(playerPosition, data.WorldPosition) < data.TriggerRadius)
                {
                    Set(data.Config);
                    return;
                }
            }

            Set(null);
        }

        private void Set(BuildingConfig config)
        {
            CurrentBuilding = config;
            TradingBuilding.gameObject.SetActive(CurrentBuilding != null);
        }
    }
}
