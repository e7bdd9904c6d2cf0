/*
 * Drives the header of the market screen. While the screen is enabled, it shows once a second the
 * time left until the marketplace refreshes and the gold cost of refreshing now. The Update button
 * pays that cost from the town warehouse, runs the marketplace action and sets its production
 * start to now. It then redraws the header and rebuilds both trading lists, so new stock appears
 * at once.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class MarketUI : MonoBehaviour
    {
        public TMP_Text UpdateTimer;
        public TMP_Text FastUpdateCost;
        public Button Update;
        public UITrading UITrading;

        private void OnEnable()
        {
            // Runs at once and then every second; OnDisable cancels it, so the timer only ticks
            // while the screen is shown.
            InvokeRepeating(nameof(InitHeader), 0f, 1f);
        }

        private void OnDisable()
        {
            CancelInvoke(nameof(InitHeader));
        }

        private void InitHeader()
        {
            var marketplace = Logic.GameState.Town.Marketplace;
            var warehouse = Logic.GameState.Town.Warehouse;

            var updateTimer = marketplace.EndProductionTime - Logic.GameState.Now;
            var updateCost = ConfigRoster.I.ConvertTimeToGold(updateTimer);
            UpdateTimer.text = "MarketplaceUpdateTimer".Localize() + " " + updateTimer.ConvertToString();
            FastUpdateCost.text = $"{"MarketplaceUpdate".Localize()} {updateCost.Count} {updateCost.ItemConfig.name.Localize()}";

            // The header is rebuilt every second, so old listeners are removed. This leaves a
            // single handler, holding the cost computed in this pass.
            Update.onClick.RemoveAllListeners();
            Update.onClick.AddListener(() =>
            {
                // A negative count takes the gold out of the warehouse. Any result other than
                // success shows a notice and returns before the marketplace is touched.
                if (warehouse.ContainerData.TryModify(updateCost.ItemConfig, -updateCost.Count, false) != ContainerModifyResult.Successfully)
                {
                    Logic.UI.UINotification.Show("NeedGoldWarehouse".Localize().ToUpper());
                    return;
                }

                marketplace.ExecuteAction();
                marketplace.StartProductionTime = Logic.GameState.Now;

                InitHeader();
                UITrading.Reinit();
            });
        }
    }
}
