/*
 * Plate for one non-consumable product set in the inspector. It shows the title and either the
 * price or an upper-case localized purchased label, refreshing on enable and after a purchase of
 * this product.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIShopNonConsumableItem : MonoBehaviour
    {
        public TMP_Text Name;
        public TMP_Text Price;
        public Button Button;
        public NonConsumableIapProduct IapProduct;

        private ShopItemStoreData _data;

        private void OnEnable()
        {
            Logic.Shop.Listener.OnPurchase += Init;
            Init(IapProduct);
        }

        private void OnDisable()
        {
            Logic.Shop.Listener.OnPurchase -= Init;
        }

        private void Init(IapProduct product)
        {
            // Purchases of other products are ignored.
            if (product != IapProduct)
            {
                return;
            }
            
            _data = Logic.Shop.Listener.GetData(IapProduct);
            
            Name.text = _data.Title;
            Price.text = _data.Purchased
                ? "ItemPurchased".Localize().ToUpper()
                : _data.Price;

            // Clearing first keeps each refresh from adding another purchase listener.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() =>
            {
                // Checks the data from the last refresh, so a product marked purchased is not
                // bought again from this plate.
                if (!_data.Purchased)
                {
                    Logic.Shop.Listener.InitiatePurchase(IapProduct);
                }
            });
        }
    }
}
