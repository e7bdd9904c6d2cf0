/*
 * Kinds of in-app purchase products: consumable, non-consumable and subscription.
 */
namespace Milelix.Rpg
{
    public enum IapProductTypes
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
