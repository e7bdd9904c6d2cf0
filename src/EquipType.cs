/*
 * Equipment kinds an item can have, from weapons and shields to jewellery, with None at 0.
 */
namespace Milelix.Rpg
{
    public enum EquipType
    {
        None,
        OneHand,
        TwoHand,
        Spear,
        Daggers,
        Shield,
        Bow,
        CrossBow,
        Helmet,
        Cloth,
        Shells,
        Ring,
        Bracelet,
        Amulet,
    }
}
