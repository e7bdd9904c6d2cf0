/*
 * Store product bought once, whose reward is a set of gameplay multipliers; subscriptions derive
 * from it.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "NonConsumableIapProduct", menuName = "RpgBase/IapShop/NonConsumableIapProduct")]
    public class NonConsumableIapProduct : IapProduct
    {

        public GameplayParameters Rewards;
        
        public override IapProductTypes Type => IapProductTypes.NonConsumable;
    }
}
