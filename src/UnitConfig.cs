/*
 * Unit template asset. It holds movement, jump and attack settings, base parameter values,
 * dialogs, hit zones and the inventory used on death.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "UnitConfig", menuName = "RpgBase/UnitConfig")]
    public class UnitConfig : ContainerConfig
    {
        public bool IsPlayer;
        public WeaponEquipConfig PermanentRangeShell;
        public UnitAttitudeConfig UnitType;
        public AIStates StartAIState;
        public DialogsConfig Dialogs;
        public bool CanStickingToWalls;
        public UnitParameterModifier[] BaseParameters;
        /// <summary>
        /// Built from BaseParameters on the first GetParameter and kept from then on, so later
        /// edits to BaseParameters are not seen.
        /// </summary>
        private Dictionary<DependedParameters, float> _baseParameters;
        public float MainMovementSpeed = 5;
        public float MainMovementSpeedChangePerSecond = 5;
        public float AlterMovementSpeed = 5;
        public float JumpVelocity = 4;
        public float AttackYOffset = 1.4f;
        public InventoryItemStack[] OnDeathInventory;
        public UnitActionsConfig ActionsConfig;
        public HitCollider[] Colliders;
        
        public float GetParameter(DependedParameters type)
        {
            if (_baseParameters == null)
            {
                _baseParameters = new Dictionary<DependedParameters, float>();
                // Add throws if two modifiers share a Type, so list each parameter once.
                foreach (var modifier in BaseParameters)
                {
                    _baseParameters.Add(modifier.Type, modifier.AdditionalValue);
                }
            }

            if (_baseParameters.ContainsKey(type))
                return _baseParameters[type];

            // Parameters that are not listed count as 0.
            return 0;
        }
    }
}
