/*
 * Weapon item asset whose slot type is set in the inspector rather than fixed by the class. It
 * also holds block chances, the block angle and ranged projectile settings.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "WeaponEquipConfig", menuName = "RpgBase/Inventory/Equip/WeaponEquipConfig")]
    public class WeaponEquipConfig : HumanoidEquipConfig
    {
        /// <summary>
        /// Backing field for EquipType; any EquipType can be stored here, including types that
        /// IsWeapon rejects.
        /// </summary>
        [SerializeField] private EquipType _equipType;
        public WeaponView WeaponView;
        public float BlockChance;
        public float RangeBlockChance;
        public float BlockDamagePercentLimit;
        public float BlockAngle;
        public float RangeGravityCoefficient = 0.1f;
        public float RangeVelocity = 20;
        public float RangeBonusDetectHit;
        public override EquipType EquipType
        {
            get { return _equipType; }
        }
    }
}
