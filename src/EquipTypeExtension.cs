/*
 * Classification helpers on EquipType. IsConflict tells which two types can't be equipped
 * together; the other methods say which types are weapons, ranged weapons or armor. The IsConflict
 * table is symmetric: TwoHand conflicts with Shield and Shield with TwoHand, and so on. Armor is
 * simply anything that is not a weapon, so Shield, Cloth and every type not listed in IsWeapon
 * count as armor.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public static class EquipTypeExtension
    {
        public static bool IsConflict(this EquipType my, EquipType other)
        {
            // Two items of the same type always conflict, for example two Shields or two Cloth
            // items.
            if (my == other) return true;
            // Each case lists the types that conflict with it. Keep the lists symmetric when
            // editing.
            switch (my)
            {
                // OneHand goes with Shield, Bow or CrossBow but refuses TwoHand, Daggers and
                // Spear.
                case EquipType.OneHand:
                    switch (other)
                    {
                        case EquipType.TwoHand:
                        case EquipType.Daggers:
                        case EquipType.Spear:
                            return true;
                    }

                    break;
                // TwoHand, Spear and Daggers each conflict with every other melee type and with
                // Shield.
                case EquipType.TwoHand:
                    switch (other)
                    {
                        case EquipType.OneHand:
                        case EquipType.Daggers:
                        case EquipType.Spear:
                        case EquipType.Shield:
                            return true;
                    }

                    break;
                case EquipType.Shield:
                    switch (other)
                    {
                        case EquipType.TwoHand:
                        case EquipType.Spear:
                        case EquipType.Daggers:
                            return true;
                    }

                    break;
                // Ranged weapons conflict only with each other, so a Bow pairs with any melee type
                // or a Shield.
                case EquipType.Bow:
                    switch (other)
                    {
                        case EquipType.CrossBow:
                            return true;
                    }

                    break;
                case EquipType.CrossBow:
                    switch (other)
                    {
                        case EquipType.Bow:
                            return true;
                    }

                    break;
                case EquipType.Spear:
                    switch (other)
                    {
                        case EquipType.TwoHand:
                        case EquipType.Daggers:
                        case EquipType.OneHand:
                        case EquipType.Shield:
                            return true;
                    }

                    break;
                case EquipType.Daggers:
                    switch (other)
                    {
                        case EquipType.Spear:
                        case EquipType.OneHand:
                        case EquipType.Shield:
                        case EquipType.TwoHand:
                            return true;
                    }

                    break;
            }

            return false;
        }


        public static bool IsWeapon(this EquipType my)
        {
            switch (my)
            {
                case EquipType.Bow:
                case EquipType.CrossBow:
                case EquipType.OneHand:
                case EquipType.TwoHand:
                case EquipType.Spear:
                case EquipType.Daggers:
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Subset of IsWeapon: only Bow and CrossBow.
        /// </summary>
        public static bool IsRangeWeapon(this EquipType my)
        {
            switch (my)
            {
                case EquipType.Bow:
                case EquipType.CrossBow:
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Shield is missing from IsWeapon, so it counts as armor.
        /// </summary>
        public static bool IsArmor(this EquipType my)
        {
            return IsWeapon(my) == false;
        }
    }
}
