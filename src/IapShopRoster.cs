/*
 * In-app purchase catalogue that groups consumable, non-consumable and subscription product assets
 * in a roster reached through GameplaySettings. A product's Id is its store id, and discount
 * timing is stored in days.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "ConsumableIapProduct", menuName = "RpgBase/IapShop/ConsumableIapProduct")]
    public class ConsumableIapProduct : IapProduct
    {
        /// <summary>
        /// Items granted by a consumable purchase.
        /// </summary>
        public InventoryItemStack[] InventoryReward;

        public override IapProductTypes Type => IapProductTypes.Consumable;
    }

    public abstract class IapProduct : ScriptableObject
    {
        public string GoogleId;
        public string GoogleIdWithDiscount;
        public float DiscountDurationDays = 3;
        public float DiscountIntervalDays = 30;
        public float DiscountOffsetDays = 5;

        public abstract IapProductTypes Type { get; }

        public string Id => GoogleId;
    }

    [CreateAssetMenu(fileName = "IapShopRoster", menuName = "RpgBase/IapShop/IapShopRoster")]
    public class IapShopRoster : ScriptableObject
    {
        public static IapShopRoster I => GameplaySettings.I.Shop;

        public SubscriptionIapProduct[] Subscriptions;
        public NonConsumableIapProduct[] NonConsumableIapProducts;
        public ConsumableIapProduct[] ConsumableIapProducts;

        /// <summary>
        /// Order is subscriptions, then non-consumables, then consumables. Concat&lt;IapProduct&gt;
        /// widens the first array's element type so the three arrays can be chained. A null array
        /// makes the property throw.
        /// </summary>
        public IEnumerable<IapProduct> AllProducts => Subscriptions.Concat<IapProduct>(NonConsumableIapProducts).Concat(ConsumableIapProducts);
    }
}
