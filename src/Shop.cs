/*
 * Applies in-app purchase rewards and keeps the gameplay multipliers that other systems read. Init
 * creates the store listener and subscribes to its events. After store initialization, every
 * product that already has a receipt is applied again. Each purchase is applied, and then the
 * listener is told to confirm it.
 */
using System;
using System.Collections.Generic;

namespace Milelix.Rpg
{
    public class Shop
    {
        /// <summary>
        /// Filled only by purchases and starts empty, so every multiplier is 1 until a matching
        /// reward is applied.
        /// </summary>
        private Dictionary<GameplayMultiplierTypes, float> _gameplayMultipliers =
            new Dictionary<GameplayMultiplierTypes, float>();

        public UnityPurchasingStoreListener Listener;

        public void Init()
        {
            Listener = new UnityPurchasingStoreListener();
            Listener.OnProductsInitialized += OnProductsInitialized;
            Listener.OnPurchase += OnPurchase;
            Listener.Init();
        }

        private void OnPurchase(IapProduct config)
        {
            switch (config)
            {
                case ConsumableIapProduct consumableIapProduct:
                {
                    // Consumable rewards go to the player unit while a world with a player is
                    // loaded; otherwise they go to the town warehouse.
                    bool isWorld = Logic.CurrentWorldGameObject != null && Logic.GameState.World.PlayerUnit != null;
                    var container = isWorld ? Logic.GameState.World.PlayerUnit.ContainerData : Logic.GameState.Town.Warehouse.ContainerData;
                    container.TryModify(consumableIapProduct.InventoryReward, true);
                    UIDialogManager.I.ShowReward(consumableIapProduct.InventoryReward, isWorld);
                    break;
                }
                case SubscriptionIapProduct subscriptionIapProduct:
                {
                    foreach (var gameplayMultiplier in subscriptionIapProduct.Rewards.Multipliers)
                    {
                        AddGameplayMultiplier(gameplayMultiplier.Type, gameplayMultiplier.Value);
                    }
                    break;
                }
                case NonConsumableIapProduct nonConsumableIapProduct:
                {
                    foreach (var gameplayMultiplier in nonConsumableIapProduct.Rewards.Multipliers)
                    {
                        AddGameplayMultiplier(gameplayMultiplier.Type, gameplayMultiplier.Value);
                    }
                    break;
                }
            }
            // Reached for every product type, and completes the purchase that the listener left
            // pending.
            Listener.ConfirmPurchaseHandled(config);
        }

        private void OnProductsInitialized()
        {
            // Applies again the rewards of products that already have a receipt, such as
            // non-consumables and subscriptions owned from earlier sessions.
            foreach (var config in IapShopRoster.I.AllProducts)
            {
                if (Listener.GetData(config).Purchased)
                {
                    OnPurchase(config);
                }
            }
        }


        private void AddGameplayMultiplier(GameplayMultiplierTypes type, float value)
        {
            if (!_gameplayMultipliers.ContainsKey(type))
            {
                // Each multiplier is 1 plus the sum of its rewards; for example, two rewards of
                // 0.5 give 2.0.
                _gameplayMultipliers.Add(type, 1f);
            }

            _gameplayMultipliers[type] += value;
        }

        public float GetGameplayMultiplier(GameplayMultiplierTypes type)
        {
            if (!_gameplayMultipliers.ContainsKey(type))
            {
                return 1.0f;
            }

            return _gameplayMultipliers[type];
        }
    }
}
