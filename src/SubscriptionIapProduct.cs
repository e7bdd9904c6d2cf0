/*
 * Non-consumable product reported with the Subscription type, keeping its base's multiplier
 * rewards.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "SubscriptionIapProduct", menuName = "RpgBase/IapShop/SubscriptionIapProduct")]
    public class SubscriptionIapProduct : NonConsumableIapProduct
    {
        public override IapProductTypes Type => IapProductTypes.Subscription;
    }
}
