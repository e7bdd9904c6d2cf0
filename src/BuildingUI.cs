/*
 * Fills a building panel for the building view stored in the static BuildingView field. That field
 * has to be set before Start runs. Start looks up the building's state, then sends warehouses to
 * WarehouseInit and all other types to ProductionInit. WarehouseInit shows one pooled card per
 * inventory stack, with its count and an empty click handler.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class BuildingUI : MonoBehaviour
    {
        /// <summary>
        /// Static and set from outside before the panel starts; when it is null, Start leaves the
        /// panel untouched.
        /// </summary>
        public static BuildingView BuildingView;
        public TMP_Text Name;
        public Transform CardsContainer;
        public Transform SellContainer;
        public UIInventoryCard CardPrefab;
        public Transform UpgradeCostContainer;
        public Button UpgradeButton;

        private BuildingState _state;

        private void Start()
        {
            if (BuildingView == null) return;
            _state = Logic.GameState.Town.GetBuilding(BuildingView.Config);
            if (_state.Config.Type == BuildingTypes.Warehouse) WarehouseInit();
            else ProductionInit();
        }

        private void WarehouseInit()
        {
            // Any cards already under the container go back to the pool first, so the list holds
            // only current stacks.
            Clear();
            foreach (var stack in _state.ContainerData.GetInventory())
            {
                Logic.UI.CardPool.Get(stack.ItemConfig, CardsContainer)
                    .SetCount(stack.Count)
                    .SetOnClick(() => { });
            }
        }

        private void ProductionInit()
        {
        }

        private void Clear()
        {
            foreach (var card in CardsContainer.GetComponentsInChildren<UIInventoryCard>())
            {
                Logic.UI.CardPool.Return(card);
            }
        }
    }
}
