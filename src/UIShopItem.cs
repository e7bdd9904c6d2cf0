/*
 * Plate for one consumable store product: shows its store title and price, starts a purchase on
 * click, and shows each reward stack as a pooled inventory card. When the plate is disabled, the
 * cards are returned to the pool and the container scale is restored.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIShopItem : MonoBehaviour
    {
        public Transform Container;
        public TMP_Text Name;
        public TMP_Text Price;
        public Button Button;

        private ConsumableIapProduct _iapProduct;
        private ShopItemStoreData _data;
        private List<UIInventoryCard> _cards = new List<UIInventoryCard>();

        public void Init(ConsumableIapProduct iapProduct)
        {
            _iapProduct = iapProduct;
            _data = Logic.Shop.Listener.GetData(_iapProduct);
            
            Button.onClick.AddListener(() => Logic.Shop.Listener.InitiatePurchase(_iapProduct));
            
            Name.text = _data.Title;
            Price.text = _data.Price;

            foreach (var stack in _iapProduct.InventoryReward)
            {
                var cardInstance = Logic.UI.CardPool.Get(stack.ItemConfig, Container);
                
                _cards.Add(cardInstance);
                
                // Clicking a reward card opens item info with no unit, as null is passed.
                cardInstance.SetCount(stack.Count).SetOnClick(() => UIDialogManager.I.ShowItemInfo(stack, null));
            }

            // A single card keeps full size; two or more are shown at half scale.
            if (_cards.Count <= 1)
            {
                Container.localScale = Vector3.one;
            }
            else
            {
                Container.localScale = Vector3.one * 0.5f;
            }
        }

        private void OnDisable()
        {
            Container.localScale = Vector3.one;
            foreach (var cardInstance in _cards)
            {
                Logic.UI.CardPool.Return(cardInstance);
            }
            // Clearing keeps a later disable from returning the same cards twice.
            _cards.Clear();
        }
    }
}
