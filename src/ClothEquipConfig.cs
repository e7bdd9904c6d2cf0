/*
 * Equipment config whose slot type is fixed to Cloth rather than set in the asset.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "ClothEquipConfig", menuName = "RpgBase/Inventory/Equip/ClothEquipConfig")]
    public class ClothEquipConfig : HumanoidEquipConfig
    {
        public override EquipType EquipType
        {
            get { return Rpg.EquipType.Cloth; }
        }
    }
}
