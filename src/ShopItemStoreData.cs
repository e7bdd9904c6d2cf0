/*
 * Holds the display data of one store product: its config, title, price text and purchased flag.
 */
using UnityEngine.Purchasing;

namespace Milelix.Rpg
{
    public class ShopItemStoreData
    {
        public IapProduct Config;
        public string Title;
        public string Price;
        public bool Purchased;

        public ShopItemStoreData()
        {
        }
    }
}
