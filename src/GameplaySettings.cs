/*
 * Asset holding the shop roster, the player town and the player unit config, reached through
 * BootConfig.I and sharing its lazy loading.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "GameplaySettings", menuName = "RpgBase/GameplaySettings")]
    public class GameplaySettings : ScriptableObject
    {
        public static GameplaySettings I
        {
            get { return BootConfig.I.GameplaySettings; }
        }

        public IapShopRoster Shop;
        public TownConfig PlayerTown;
        public UnitConfig Player;
    }
}
