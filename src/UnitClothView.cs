/*
 * Shows only the cloth model that matches a unit's equipped cloth item. Init reads the unit state
 * from the object view, subscribes to its equipment-change event and applies the current equipment
 * at once. OnDispose removes that subscription.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    using System;

    [Serializable]
    public class ClothObjectLink
    {
        public ClothEquipConfig ClothEquipConfig;

        public GameObject GameObject;
    }

    public class UnitClothView : ObjectViewComponent
    {
        public ClothObjectLink[] ClothObjectLinks;
        private UnitState _unitState;
        
        protected override void Init()
        {
            // Init expects the visible object to be a UnitState, because the next line uses the
            // result directly.
            _unitState = ObjectView.VisibleObjectState as UnitState;
            _unitState.OnEquipmentChanged += OnClothChanged;
            OnClothChanged();
        }

        private void OnClothChanged()
        {
            // Only the first ClothEquipConfig in the equipment counts. When none is equipped,
            // currentEquip is null and only links whose config is also null stay active.
            var currentEquip = _unitState.CurrentEquipment.FirstOrDefault(x => x is ClothEquipConfig);
            foreach (var clothObjectLink in ClothObjectLinks)
            {
                clothObjectLink.GameObject.SetActive(currentEquip == clothObjectLink.ClothEquipConfig);
            }
        }
        
        protected override void OnDispose()
        {
            // Skips unsubscribing when Init never set the unit state.
            if (_unitState == null) return;
            _unitState.OnEquipmentChanged -= OnClothChanged;
        }

    }
}
