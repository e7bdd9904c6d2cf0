/*
 * Connects the game's product configs to Unity IAP. Init registers each product that has a Google
 * Play id and starts store initialization. OnInitialized stores the controller and raises
 * OnProductsInitialized. ProcessPurchase looks up the bought product's config, raises OnPurchase
 * and leaves the purchase pending, so it is finished only when ConfirmPurchaseHandled is called.
 * The methods that use TryGetProduct need the controller, so they can only run after
 * initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Milelix.Rpg
{
    public class UnityPurchasingStoreListener :  IStoreListener
    {
        public event Action<IapProduct> OnPurchase;
        public event Action OnProductsInitialized;
        
        private IStoreController _controller;

        public bool Initialized => _controller != null;
        
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError($"[{nameof(UnityPurchasingStoreListener)}] {error}");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
        {
            // First throws if no config has the purchased product's id.
            var purchasedProductConfig = IapShopRoster.I.AllProducts.First(x => x.Id == purchaseEvent.purchasedProduct.definition.id);
            
            OnPurchase?.Invoke(purchasedProductConfig);
            // Pending keeps the transaction open until ConfirmPendingPurchase is called through
            // ConfirmPurchaseHandled.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogError($"[{nameof(UnityPurchasingStoreListener)}] {product.definition.id} {failureReason}");
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;

            OnProductsInitialized?.Invoke();
        }

        public void Init()
        {
            ConfigurationBuilder builder =
                ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            var ids = new HashSet<string>();
            var sb = new System.Text.StringBuilder();

            foreach (var iapProduct in IapShopRoster.I.AllProducts)
            {
                var id = iapProduct.GoogleId;
                // Products without a Google Play id are not registered at all.
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                // A repeated Google Play id is skipped and gathered into one error message that is
                // logged after the loop.
                if (ids.Contains(id))
                {
                    sb.AppendLine($"Duplicate id -> {id}; {iapProduct.name};");
                    continue;
                }

                ids.Add(iapProduct.GoogleId);
                // An unknown product type throws and stops the whole registration.
                ProductType unityType = iapProduct.Type switch
                {
                    IapProductTypes.Consumable => ProductType.Consumable,
                    IapProductTypes.NonConsumable => ProductType.NonConsumable,
                    IapProductTypes.Subscription => ProductType.Subscription,
                    _ => throw new ArgumentOutOfRangeException()
                };
                // The product is registered under the config's own Id, which ProcessPurchase and
                // TryGetProduct look up later. The Google Play id is given as its store-specific
                // id.
                builder.AddProduct(iapProduct.Id, unityType, new IDs() { { id, GooglePlay.Name } });
            }

            if (sb.Length > 0)
            {
                Debug.LogError(sb);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void InitiatePurchase(IapProduct iapProduct)
        {
            if (TryGetProduct(iapProduct, out Product product))
            {
                _controller.InitiatePurchase(product);
            }
        }

        public void ConfirmPurchaseHandled(IapProduct iapProduct)
        {
            if (TryGetProduct(iapProduct, out Product product))
            {
                _controller.ConfirmPendingPurchase(product);
            }
        }

        public ShopItemStoreData GetData(IapProduct iapProduct)
        {
            // Fallback values used when the store product is not found. The name is split on both
            // the space and '(' characters, so only the text before the first of either is kept;
            // for example, 'Gold Pack' gives 'Gold'.
            var result = new ShopItemStoreData
            {
                Config = iapProduct,
                Title = iapProduct.name.Split(" (".ToCharArray()).FirstOrDefault() ?? iapProduct.name,
                Price = "",
                Purchased = false,
            };

            if (TryGetProduct(iapProduct, out Product product))
            {
                string title = product.metadata.localizedTitle;

                // Keeps only the text before the first '(' in the store's localized title; any
                // space before the bracket remains.
                var t = title.Split(new[] {'('});
                if (t.Length > 1)
                {
                    title = t[0];
                }

                result.Title = title;
                result.Price = product.metadata.localizedPriceString;
                // hasReceipt is what Shop checks after initialization to apply earlier purchases
                // again.
                result.Purchased = product.hasReceipt;
            }

            return result;
        }

        private bool TryGetProduct(IapProduct iapProduct, out Product product)
        {
            // Uses the config Id that the product was registered under in Init.
            product = _controller.products.WithID(iapProduct.Id);
            if (product == null)
            {
                Debug.LogError($"[{nameof(UnityPurchasingStoreListener)}] {iapProduct.Id} product == null");
            }

            return product != null;
        }
    }
}
