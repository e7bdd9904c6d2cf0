/*
 * Holds the live and saved state of one game unit: its numeric parameters, equipped items, wear on
 * those items, fighting stance and current action. Stat queries combine config values, fallback
 * defaults and modifiers from whatever equipment the current fighting state makes active, so
 * changing FightingState changes the results. Incoming hits go through ApplyHit, which subtracts
 * protection, may turn into a block, lowers health, wears armour and starts hit or death actions
 * through InitRandomAction. Equipment is held as config objects at runtime, flattened to id lists
 * by OnBeforeSerialize and rebuilt by OnAfterDeserialize, which also redoes the wiring the
 * constructor sets up for new units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic = Milelix.Rpg.Logic;
using Newtonsoft.Json;

namespace Milelix.Rpg
{
    [Serializable]
    public class UnitState : ContainerState
    {
        /// <summary>
        /// Wear collected per item since its last breakage, counted against the item's Health; it
        /// is saved through EquipDamageData, not directly.
        /// </summary>
        [JsonIgnore]
        private Dictionary<HumanoidEquipConfig, float> _equipmentDamages = new Dictionary<HumanoidEquipConfig, float>();
        /// <summary>
        /// Runtime list of equipped configs; it is saved as ids in EquipmentData and rebuilt from
        /// them after loading.
        /// </summary>
        [JsonIgnore]
        private List<HumanoidEquipConfig> _equipment = new List<HumanoidEquipConfig>();
        public List<int> EquipmentData = new List<int>();
        public List<EquipDamageData> EquipDamageData;
        public UnitAIData UnitAIData = new UnitAIData();
        /// <summary>
        /// Current values such as health and energy; a key that is missing reads as 0 through
        /// GetParameter.
        /// </summary>
        public Dictionary<SpecificParameters, float> ParametersData = new Dictionary<SpecificParameters, float>();

        /// <summary>
        /// Starts as InAir, so Jump, Climb and ToUnderWater stay unavailable until something sets a
        /// ground or water surface.
        /// </summary>
        [JsonIgnore]
        public PhysicSurfaceTypes PhysicSurfaceType = PhysicSurfaceTypes.InAir;

        [JsonIgnore]
        public UnitActionState ActionState = new UnitActionState();
        public float LookXRotation;
        public event Action OnFightingStateChanged;
        public event Action OnEquipmentChanged;
        public event Action<Hit> OnHit;
        public event Action<string> OnAnimation;
        public event Action<SpecificParameters, float> OnParameterChanged;
        [JsonIgnore] private UnitFightingStates _fightingState;
        /// <summary>
        /// Counter that picks which variant of an action plays next; a single counter is shared by
        /// every action type.
        /// </summary>
        private int _randomActionIndex;

        /// <summary>
        /// Static, so one handler receives the events of every unit and is passed the unit that
        /// missed.
        /// </summary>
        public static event Action<UnitState> GlobalOnMissMeleeAttack;
        public static event Action<Vector3, Vector3> GlobalOnBlockAttack;

        public void MissMeleeAttack()
        {
            GlobalOnMissMeleeAttack?.Invoke(this);
        }
        void OnBlockAttack(Vector3 focusPoint, Vector3 attackDirection)
        {
            GlobalOnBlockAttack?.Invoke(focusPoint, attackDirection);
        }

        /// <summary>
        /// Starts from the config value, then swaps in a fallback for some types when that value is
        /// 0, then adds modifiers of active equipment. Example: MaxHealth 0 in config becomes 10,
        /// and a worn helmet with a +5 modifier gives 15. Modifiers come from GetActiveEquipment,
        /// so weapon modifiers only count in the matching fighting state.
        /// </summary>
        public float GetParameter(DependedParameters dependedParameters)
        {
            var parameter = 0f;
            parameter += UnitConfig.GetParameter(dependedParameters);
            switch (dependedParameters)
            {
                case DependedParameters.Level:
                    // Level grows with experience: 250 experience adds 25 to the configured level.
                    parameter += GetParameter(SpecificParameters.Experience) / 10f;
                    break;
                case DependedParameters.VisionLightDist:
                    if (parameter == 0) parameter = 15;
                    break;
                case DependedParameters.VisionDarkDist:
                    if (UnitConfig.IsPlayer)
                    {
                        parameter *= Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.NightVision);
                    }
                    break;
                case DependedParameters.MaxHealth:
                    if (parameter == 0) parameter = 10;
                    break;
                case DependedParameters.MeleeAttackAngle:
                    if (parameter == 0) parameter = 30;
                    break;
                case DependedParameters.KickAttackEnergyMax:
                    if (parameter == 0) parameter = 2;
                    break;
                case DependedParameters.KickAttackEnergyCoolDown:
                    if (parameter == 0) parameter = 20;
                    break;
                case DependedParameters.SimpleAttackEnergyMax:
                    if (parameter == 0) parameter = 5;
                    break;
                case DependedParameters.SimpleAttackEnergyCoolDown:
                    if (parameter == 0) parameter = 20;
                    break;
                case DependedParameters.PowerAttackEnergyMax:
                    if (parameter == 0) parameter = 2;
                    break;
                case DependedParameters.PowerAttackEnergyCoolDown:
                    if (parameter == 0) parameter = 60;
                    break;
                case DependedParameters.MeleeAttackDist:
                    if (parameter == 0) parameter = UnitConfig.VisibleRadius * 2;
                    break;
                case DependedParameters.InventoryMaxWeight:
                    // Example: config value 0, MaxInventoryWeight 50 and a player multiplier of
                    // 1.5 give 75; equipment modifiers added below are not multiplied, so a +10
                    // modifier gives 85.
                    parameter += UnitConfig.MaxInventoryWeight;
                    if (UnitConfig.IsPlayer)
                    {
                        parameter *= Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.PlayerInventoryMultiplier);
                    }
                    break;
            }
            foreach (var modifier in GetActiveModifiers())
            {
                if (modifier.Type == dependedParameters)
                {
                    parameter += modifier.AdditionalValue;
                }
            }
            return parameter;
        }

        [JsonIgnore]
        public override float MaxContainerWeight => GetParameter(DependedParameters.InventoryMaxWeight);

        [JsonIgnore] public IEnumerable<HumanoidEquipConfig> CurrentEquipment => _equipment;

        public bool IsEquipped(HumanoidEquipConfig equip) => _equipment.Contains(equip);

        /// <summary>
        /// Fails if the item is not in the inventory or the unit is not Idle. Items whose type
        /// conflicts with the new one are dropped first, then compatible shells are equipped too;
        /// those nested calls pass false so only one OnEquipmentChanged event fires.
        /// </summary>
        public bool TryEquip(HumanoidEquipConfig humanoidEquipConfig, bool invokeEvent = true)
        {
            if (ContainerData.GetCount(humanoidEquipConfig) <= 0 || FightingState != UnitFightingStates.Idle) return false;
            _equipment.RemoveAll(x => x.EquipType.IsConflict(humanoidEquipConfig.EquipType));
            _equipment.Add(humanoidEquipConfig);
            AutoEquipShells(humanoidEquipConfig);
            if (invokeEvent) OnEquipmentChanged?.Invoke();
            return true;
        }

        void AutoEquipShells(HumanoidEquipConfig humanoidEquipConfig)
        {
            // Each shell goes through the same checks, so shells absent from the inventory are
            // skipped and a shell can displace conflicting items.
            foreach (var shell in humanoidEquipConfig.CompatibleShells)
            {
                TryEquip(shell, false);
            }
        }

        public bool TryUnEquip(HumanoidEquipConfig humanoidEquipConfig)
        {
            // Armour and other non-weapons can be removed in any fighting state; weapons only
            // while Idle.
            if (!_equipment.Contains(humanoidEquipConfig) || (FightingState != UnitFightingStates.Idle && humanoidEquipConfig.EquipType.IsWeapon())) return false;
            _equipment.Remove(humanoidEquipConfig);
            OnEquipmentChanged?.Invoke();
            return true;
        }

        public UnitActionTypes GetSimpleAttackActions()
        {
            // No attack while Idle; otherwise the action follows the first active weapon, and an
            // unarmed fighter punches.
            if (FightingState == UnitFightingStates.Idle) return UnitActionTypes.None;
            switch (GetActiveEquipTypeForAttack())
            {
                case EquipType.None: return UnitActionTypes.Punch;
                case EquipType.OneHand: return UnitActionTypes.SimpleAttackOneHand;
                case EquipType.TwoHand: return UnitActionTypes.SimpleAttackTwoHand;
                case EquipType.Bow: return UnitActionTypes.SimpleAttackBow;
                case EquipType.CrossBow: return UnitActionTypes.SimpleAttackCrossbow;
                default: return UnitActionTypes.None;
            }
        }

        public UnitActionTypes GetPowerAttackActions()
        {
            if (FightingState == UnitFightingStates.Idle) return UnitActionTypes.None;
            // A unit with a permanent ranged shell always gets the bow attack as its power attack,
            // whatever it holds.
            if (UnitConfig.PermanentRangeShell != null) return UnitActionTypes.SimpleAttackBow;
            switch (GetActiveEquipTypeForAttack())
            {
                case EquipType.OneHand: return UnitActionTypes.PowerAttackOneHand;
                case EquipType.TwoHand: return UnitActionTypes.PowerAttackTwoHand;
                default: return UnitActionTypes.None;
            }
        }

        public UnitActionTypes GetKickAttackActions()
        {
            return FightingState == UnitFightingStates.Idle ? UnitActionTypes.None : UnitActionTypes.Kick;
        }

        /// <summary>
        /// Returns the share of durability left, from 1 down toward 0: Health 20 with 5 wear gives
        /// 0.75. Items with no recorded wear give 1.
        /// </summary>
        public float GetEquipNormalizedHealth(HumanoidEquipConfig config)
        {
            if (!_equipmentDamages.ContainsKey(config)) return 1;
            return 1f - _equipmentDamages[config] / config.Health;
        }

        /// <summary>
        /// Wear is tracked only for player units. When total wear reaches the item's Health, one
        /// copy leaves the inventory and the count starts again, so with Health 3 the third hit
        /// breaks an item.
        /// </summary>
        public void AddEquipmentDamage(HumanoidEquipConfig config, float damage = 1)
        {
            if (config == null || !UnitConfig.IsPlayer) return;
            if (!_equipmentDamages.ContainsKey(config)) _equipmentDamages.Add(config, 0f);
            _equipmentDamages[config] += damage;
            if (_equipmentDamages[config] < config.Health) return;
            ContainerData.TryModify(config, -1, false);
            // Removing the entry means the next copy of the same item starts at full durability.
            _equipmentDamages.Remove(config);
        }

        /// <summary>
        /// Looks for the first compatible shell of the given weapon, or of the active attack
        /// weapon, that is both equipped and still in the inventory. A shell that is not a
        /// WeaponEquipConfig becomes null here and the method returns false.
        /// </summary>
        public bool TryGetCurrentShell(out WeaponEquipConfig shellConfig, WeaponEquipConfig permanentRangeWeapon = null)
        {
            shellConfig = null;
            var weapon = permanentRangeWeapon != null ? permanentRangeWeapon : GetActiveEquipForAttack();
            if (weapon == null) return false;
            foreach (var shell in weapon.CompatibleShells)
            {
                if (CurrentEquipment.Contains(shell) && ContainerData.GetCount(shell) > 0)
                {
                    shellConfig = shell as WeaponEquipConfig;
                    break;
                }
            }
            if (shellConfig == null) return false;
            return true;
        }

        /// <summary>
        /// Converts runtime dictionaries and config references into plain ids and numbers before
        /// saving; null equipment entries are left out.
        /// </summary>
        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            UnitAIData.OnBeforeSerialize();
            EquipDamageData = new List<EquipDamageData>();
            foreach (var kvp in _equipmentDamages)
            {
                EquipDamageData.Add(new EquipDamageData()
                {
                    ConfigId = kvp.Key.Id,
                    Damage = kvp.Value
                });
            }

            EquipmentData = new List<int>();
            foreach (var config in _equipment)
            {
                if (config != null) EquipmentData.Add(config.Id);
            }
        }

        /// <summary>
        /// Base data is restored first, since UnitConfig is taken from VisibleObjectConfig below.
        /// Action state gets a new instance pointing back at this unit, because that link is not
        /// saved.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            ActionState = new UnitActionState();
            ActionState.UnitState = this;
            UnitAIData.OnAfterDeserialize();
            UnitConfig = VisibleObjectConfig as UnitConfig;
            _equipmentDamages = new Dictionary<HumanoidEquipConfig, float>();
            if (EquipDamageData != null)
            {
                foreach (var data in EquipDamageData)
                {
                    var equipConfig = ConfigRoster.I.TryGet<HumanoidEquipConfig>(data.ConfigId);
                    // Ids that no longer match a config are dropped; if an id appears twice, the
                    // first damage value is kept.
                    if (equipConfig == null) continue;
                    if (!_equipmentDamages.ContainsKey(equipConfig)) _equipmentDamages.Add(equipConfig, data.Damage);
                }
            }
            _equipment = new List<HumanoidEquipConfig>();
            if (EquipmentData != null)
            {
                foreach (var id in EquipmentData)
                {
                    var equipConfig = ConfigRoster.I.TryGet<HumanoidEquipConfig>(id);
                    // Equipment is restored only for items still present in the inventory, so a
                    // saved item that has since left it is not equipped again.
                    if (equipConfig != null && ContainerData.GetCount(equipConfig) > 0)
                        _equipment.Add(equipConfig);
                }
            }
            // Same subscription the constructor makes, needed because loading goes through the
            // parameterless constructor.
            ContainerData.OnChanged += OnInventoryChanged;
        }

        /// <summary>
        /// Unequips items whose inventory count fell to 0; losing a weapon first returns the unit
        /// to Idle so TryUnEquip accepts it. The loop runs over a copy because TryUnEquip removes
        /// from the list, and it stops at the first refused unequip.
        /// </summary>
        public void OnInventoryChanged()
        {
            foreach (var config in CurrentEquipment.ToArray())
            {
                if (ContainerData.GetCount(config) <= 0)
                {
                    if (config.EquipType.IsWeapon()) FightingState = UnitFightingStates.Idle;
                    if (!TryUnEquip(config)) return;
                }
            }
        }

        /// <summary>
        /// Checks all equipment, not just active items, since the unit is still Idle here; the
        /// first one- or two-hand weapon in list order decides, and none means an unarmed stance.
        /// </summary>
        public UnitActionTypes GetIdleToMeleeActionType()
        {
            foreach (var equip in _equipment)
            {
                if (equip.EquipType == EquipType.OneHand) return UnitActionTypes.IdleToMeleeOneHand;
                if (equip.EquipType == EquipType.TwoHand) return UnitActionTypes.IdleToMeleeTwoHand;
            }
            return UnitActionTypes.IdleToMeleeFighting;
        }

        public UnitActionTypes GetIdleToRangeActionType()
        {
            foreach (var equip in _equipment)
            {
                if (equip.EquipType == EquipType.CrossBow) return UnitActionTypes.IdleToRangeCrossbow;
                if (equip.EquipType == EquipType.Bow) return UnitActionTypes.IdleToRangeBow;
            }
            return UnitActionTypes.None;
        }

        /// <summary>
        /// Only active equipment matters here; cloth and helmets match none of the checks, so an
        /// unarmed unit gets the plain melee-to-idle action.
        /// </summary>
        public UnitActionTypes GetFightingToIdleAction()
        {
            foreach (var equip in GetActiveEquipment())
            {
                if (equip.EquipType == EquipType.CrossBow) return UnitActionTypes.RangeCrossbowToIdle;
                if (equip.EquipType == EquipType.Bow) return UnitActionTypes.RangeBowToIdle;
                if (equip.EquipType == EquipType.OneHand) return UnitActionTypes.MeleeOneHandToIdle;
                if (equip.EquipType == EquipType.TwoHand) return UnitActionTypes.MeleeTwoHandToIdle;
            }
            return UnitActionTypes.MeleeFightingToIdle;
        }

        /// <summary>
        /// Lazy sequence, evaluated again on each enumeration. Cloth and helmets are always active;
        /// in Melee one-hand, two-hand and shield items are added, in Range bows and crossbows, and
        /// while Idle only clothing counts.
        /// </summary>
        public IEnumerable<HumanoidEquipConfig> GetActiveEquipment()
        {
            foreach (var equip in _equipment)
            {
                if (equip.EquipType == EquipType.Cloth || equip.EquipType == EquipType.Helmet)
                {
                    yield return equip;
                    continue;
                }
                switch (FightingState)
                {
                    case UnitFightingStates.Melee:
                    {
                        if (equip.EquipType != EquipType.OneHand &&
                            equip.EquipType != EquipType.TwoHand &&
                            equip.EquipType != EquipType.Shield)
                            continue;
                        yield return equip;
                        break;
                    }
                    case UnitFightingStates.Range:
                    {
                        if (equip.EquipType != EquipType.Bow && equip.EquipType != EquipType.CrossBow) continue;
                        yield return equip;
                        break;
                    }
                }
            }
        }

        public EquipType GetActiveEquipTypeForAttack()
        {
            return GetActiveEquipForAttack()?.EquipType ?? EquipType.None;
        }

        public WeaponEquipConfig GetActiveEquipForAttack()
        {
            foreach (var equip in GetActiveEquipment())
            {
                // A shield is active in Melee but is skipped here unless its type counts as a
                // weapon, so the first matching weapon in list order is used.
                if (equip is WeaponEquipConfig weaponEquip && weaponEquip.EquipType.IsWeapon()) return weaponEquip;
            }
            return null;
        }

        /// <summary>
        /// Only in Melee; a shield is preferred, otherwise the first one- or two-hand weapon. Null
        /// means the unit cannot block.
        /// </summary>
        public WeaponEquipConfig GetEquipForBlock()
        {
            if (FightingState != UnitFightingStates.Melee) return null;
            var equipment = GetActiveEquipment();
            var shieldConfig = (WeaponEquipConfig)equipment.FirstOrDefault(x => x.EquipType == EquipType.Shield);
            if (shieldConfig != null) return shieldConfig;
            var weaponConfig = (WeaponEquipConfig)equipment.FirstOrDefault(x => x.EquipType == EquipType.TwoHand || x.EquipType == EquipType.OneHand);
            return weaponConfig != null ? weaponConfig : null;
        }

        public IEnumerable<UnitParameterModifier> GetActiveModifiers()
        {
            foreach (var equip in GetActiveEquipment())
                foreach (var modifier in equip.Modifiers)
                    yield return modifier;
        }

        /// <summary>
        /// Does nothing while a fatal hit is playing, so death cannot be interrupted. Energy is
        /// deducted before the climb check, so a climb that finds no point still costs energy but
        /// plays no animation and does not advance the variant counter.
        /// </summary>
        public void InitRandomAction(UnitActionTypes actionType, bool withCheck = false)
        {
            if (ActionState.InProcess && ActionState.Type == UnitActionTypes.FatalHit) return;
            if (withCheck && !IsActionAvailable(actionType)) return;
            if (UnitEnergyHelper.EnergyTypeByActions.ContainsKey(actionType))
            {
                var energyType = UnitEnergyHelper.EnergyTypeByActions[actionType];
                AddParameter(energyType, -UnitEnergyHelper.GetEnergyCost(actionType));
            }
            var actionContainers = UnitConfig.ActionsConfig.ActionsDictionary[actionType];
            // Variants are cycled, not drawn: with 3 variants and a counter of 7, variant 1 plays.
            var action = actionContainers[_randomActionIndex % actionContainers.Count];
            if (TryGetClimbingHeight(actionType, out var climbHeight, out var climbBegin))
            {
                if (Logic.PhysicHelper.TryGetClimbPoint(Position, ForwardAxis, climbHeight, climbBegin, out var climbPoint))
                    ActionState.InitClimbing(action.Type, action.Data.Duration, action.Data.EarlySkipTime, action.Data.Events, action.Data.MoveTargetPoints, climbPoint);
                else return;
            }
            else ActionState.InitLocalCord(action.Type, action.Data.Duration, action.Data.EarlySkipTime, action.Data.Events, action.Data.MoveTargetPoints);
            OnAnimation?.Invoke(action.Data.AnimatorTrigger);
            _randomActionIndex++;
        }

        /// <summary>
        /// Gives the vertical range searched for a climb point: Climb searches up to ClimbHeight
        /// from 0.3, ClimbBig from ClimbHeight up to ClimbBigHeight. IsActionAvailable uses the
        /// same numbers.
        /// </summary>
        bool TryGetClimbingHeight(UnitActionTypes type, out float climbHeight, out float climbBegin)
        {
            if (type == UnitActionTypes.Climb)
            {
                climbHeight = SimulationConfig.I.ClimbHeight;
                climbBegin = 0.3f;
                return true;
            }
            if (type == UnitActionTypes.ClimbBig)
            {
                climbHeight = SimulationConfig.I.ClimbBigHeight;
                climbBegin = SimulationConfig.I.ClimbHeight;
                return true;
            }
            else
            {
                climbHeight = 0;
                climbBegin = 0;
                return false;
            }
        }

        /// <summary>
        /// FatalHit is always allowed. Other actions need the action state to accept a new action,
        /// an entry in the unit's actions config and energy above 0 for actions that use energy.
        /// Only a positive amount is required, not the full cost, so 0.5 energy passes and the
        /// deduction can push it below zero.
        /// </summary>
        public bool IsActionAvailable(UnitActionTypes actionType)
        {
            if (actionType == UnitActionTypes.FatalHit) return true;
            if (!ActionState.CanExecuteNextAction) return false;
            if (!UnitConfig.ActionsConfig.ActionsDictionary.ContainsKey(actionType)) return false;
            if (UnitEnergyHelper.EnergyTypeByActions.ContainsKey(actionType))
            {
                var energyType = UnitEnergyHelper.EnergyTypeByActions[actionType];
                if (GetParameter(energyType) <= 0) return false;
            }

            var valid = true;
            switch (actionType)
            {
                case UnitActionTypes.Kick:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.Punch:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.Jump:
                    valid = PhysicSurfaceType == PhysicSurfaceTypes.OnGround;
                    break;
                case UnitActionTypes.Climb:
                    valid = (PhysicSurfaceType == PhysicSurfaceTypes.OnGround || PhysicSurfaceType == PhysicSurfaceTypes.OnWater)
                        && Logic.PhysicHelper.TryGetClimbPoint(Position, ForwardAxis, SimulationConfig.I.ClimbHeight, 0.3f, out _);
                    break;
                case UnitActionTypes.ClimbBig:
                    valid = (PhysicSurfaceType == PhysicSurfaceTypes.OnGround || PhysicSurfaceType == PhysicSurfaceTypes.OnWater)
                        && Logic.PhysicHelper.TryGetClimbPoint(Position, ForwardAxis, SimulationConfig.I.ClimbBigHeight, SimulationConfig.I.ClimbHeight, out _);
                    break;
                case UnitActionTypes.ToUnderWater:
                    valid = PhysicSurfaceType == PhysicSurfaceTypes.OnWater && Logic.PhysicHelper.CheckCanMoveUnderWater(this);
                    break;
                case UnitActionTypes.MeleeOneHandToIdle:
                    valid = FightingState != UnitFightingStates.Idle;
                    break;
                case UnitActionTypes.IdleToMeleeOneHand:
                    valid = FightingState == UnitFightingStates.Idle;
                    break;
                case UnitActionTypes.IdleToRangeBow:
                    valid = FightingState != UnitFightingStates.Range;
                    break;
                case UnitActionTypes.SimpleAttackOneHand:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.PowerAttackOneHand:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.SimpleAttackTwoHand:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.PowerAttackTwoHand:
                    valid = FightingState == UnitFightingStates.Melee;
                    break;
                case UnitActionTypes.SimpleAttackBow:
                    // A permanent ranged shell skips both the shell check and the Range stance
                    // check.
                    valid = (UnitConfig.PermanentRangeShell != null || TryGetCurrentShell(out _)) &&
                            (UnitConfig.PermanentRangeShell != null || FightingState == UnitFightingStates.Range);
                    break;
                case UnitActionTypes.SimpleAttackCrossbow:
                    valid = (UnitConfig.PermanentRangeShell != null || TryGetCurrentShell(out _)) &&
                            (UnitConfig.PermanentRangeShell != null || FightingState == UnitFightingStates.Range);
                    break;
                case UnitActionTypes.BigHit:
                    // Stops a second big hit from restarting the animation while the current
                    // action type is already BigHit.
                    if (ActionState.Type == UnitActionTypes.BigHit) valid = false;
                    break;
            }

            return valid;
        }

        /// <summary>
        /// Answers what another unit may do with this one: loot it when dead, talk when any
        /// manually started dialog passes its start conditions, otherwise nothing.
        /// </summary>
        public override UnitActionTypes GetPossibleAction(UnitState unit)
        {
            if (IsDead)
            {
                return UnitActionTypes.PickUp;
            }
            else if (UnitConfig.Dialogs != null)
            {
                foreach (var dialog in UnitConfig.Dialogs.Dialogs)
                {
                    if (dialog.AutoStart == false && dialog.CheckStartConditions(unit, this))
                    {
                        return UnitActionTypes.DialogWithNpc;
                    }
                }
            }
            return UnitActionTypes.None;
        }

        public Vector3 GetShootPoint()
        {
            return Position + UpAxis * UnitConfig.AttackYOffset;
        }

        /// <summary>
        /// Tilts the forward axis around the right axis by LookXRotation degrees, giving the
        /// direction the unit looks up or down.
        /// </summary>
        [JsonIgnore] public Vector3 LookVector => Quaternion.AngleAxis(LookXRotation, RightAxis) * ForwardAxis;
        [JsonIgnore] public UnitConfig UnitConfig { get; private set; }

        [JsonIgnore]
        public UnitFightingStates FightingState
        {
            get => _fightingState;
            // Raises OnFightingStateChanged only on a real change, so setting the same state twice
            // fires nothing.
            set
            {
                if (_fightingState == value) return;
                _fightingState = value;
                OnFightingStateChanged?.Invoke();
            }
        }
        /// <summary>
        /// Used when loading; state that is not saved is set up later in OnAfterDeserialize.
        /// </summary>
        public UnitState()
        {

        }

        [JsonIgnore]
        public override float MaxViewDist => 100;

        [JsonIgnore]
        public override bool FreeMode => IsDead;

        /// <summary>
        /// A new unit starts at full health and full energy for each maximum listed in
        /// UnitEnergyHelper, and its spawn point becomes the AI home position.
        /// </summary>
        public UnitState(ulong id, UnitConfig config, Vector3 position, Quaternion rotation) : base(id, config, position, rotation)
        {
            UnitConfig = config;
            UnitAIData.HomePosition = position;
            SetParameter(SpecificParameters.CurrentHealth, GetParameter(DependedParameters.MaxHealth));
            foreach (var item in UnitEnergyHelper.AllMaxParams)
                SetParameter(item.Key, GetParameter(item.Value));
            ActionState.UnitState = this;
            ContainerData.OnChanged += OnInventoryChanged;
        }

        public float GetParameter(SpecificParameters specificParameter)
        {
            if (!ParametersData.ContainsKey(specificParameter)) return 0;
            return ParametersData[specificParameter];
        }

        /// <summary>
        /// Creates the entry when missing, then reports the new value through OnParameterChanged.
        /// </summary>
        public void SetParameter(SpecificParameters specificParameter, float value)
        {
            if (!ParametersData.ContainsKey(specificParameter)) ParametersData.Add(specificParameter, 0f);
            ParametersData[specificParameter] = value;
            OnParameterChanged?.Invoke(specificParameter, ParametersData[specificParameter]);
        }

        public void AddParameter(SpecificParameters specificParameter, float value)
        {
            if (!ParametersData.ContainsKey(specificParameter)) ParametersData.Add(specificParameter, 0f);
            ParametersData[specificParameter] += value;
            OnParameterChanged?.Invoke(specificParameter, ParametersData[specificParameter]);
        }

        /// <summary>
        /// A unit with no health entry counts as dead, because missing parameters read as 0.
        /// </summary>
        [JsonIgnore] public bool IsDead => GetParameter(SpecificParameters.CurrentHealth) <= 0;
        [JsonIgnore] public override bool NeedRespawn => IsDead;

        public UnitAttitude CalculateAttitude(UnitState otherUnitState)
        {
            return UnitConfig.UnitType.Get(otherUnitState.UnitConfig.UnitType);
        }

        /// <summary>
        /// Each damage type is reduced by its matching protection and clamped at 0. Example:
        /// cutting 10 against protection 4 gives 6, crushing 3 against protection 5 gives 0; a
        /// collider multiplier of 2 makes 12, which is 0.3 of a 40 max health. That share is
        /// computed before the block check because blocking uses it.
        /// </summary>
        public void ApplyHit(Hit hit)
        {
            if (IsDead) return;
            var cutting = Mathf.Clamp(hit.DamageCutting - GetParameter(DependedParameters.ProtectionCutting), 0, float.PositiveInfinity);
            var crush = Mathf.Clamp(hit.DamageCrushing - GetParameter(DependedParameters.ProtectionCrushing), 0, float.PositiveInfinity);
            var stabbing = Mathf.Clamp(hit.DamageStabbing - GetParameter(DependedParameters.ProtectionStabbing), 0, float.PositiveInfinity);
            var stop = Mathf.Clamp(hit.DamageStopping - GetParameter(DependedParameters.ProtectionStopping), 0, float.PositiveInfinity);
            var poison = Mathf.Clamp(hit.DamagePoison - GetParameter(DependedParameters.ProtectionPoison), 0, float.PositiveInfinity);
            var sum = cutting + crush + stabbing + stop + poison;
            if (hit.HitCollider != null) sum *= hit.HitCollider.DamageMultiplier;
            hit.CompletedDamagePercent = sum / GetParameter(DependedParameters.MaxHealth);
            hit.CompletedDamage = sum;

            var weapon = GetEquipForBlock();
            // 0 degrees means the blow comes straight at the unit's front; it must stay below the
            // blocker's BlockAngle.
            var attackAngle = Vector3.Angle(-hit.AttackDirection, ForwardAxis);
            // Ranged hits can be blocked only by a shield, and hits at or above the weapon's
            // damage share limit cannot be blocked at all.
            if (weapon != null && hit.Weapon != null && (!hit.Weapon.EquipType.IsRangeWeapon() || weapon.EquipType == EquipType.Shield) && weapon.BlockDamagePercentLimit > hit.CompletedDamagePercent && weapon.BlockAngle > attackAngle)
            {
                var chance = hit.Weapon.EquipType.IsRangeWeapon() ? weapon.RangeBlockChance : weapon.BlockChance;
                if (UnityEngine.Random.value < chance)
                {
                    var actionType = weapon.EquipType == EquipType.Shield ? UnitActionTypes.BlockByShield : UnitActionTypes.BlockBySword;
                    InitRandomAction(actionType, true);
                    AddEquipmentDamage(weapon);
                    OnBlockAttack(GetFocusPoint(), hit.AttackDirection);
                    // A successful block leaves health untouched; only the blocking item wears.
                    return;
                }
            }

            AddParameter(SpecificParameters.CurrentHealth, -sum);
            var maxHealth = GetParameter(DependedParameters.MaxHealth);
            // Clamping keeps health at most at the current max, which can be lower than health
            // already held.
            if (GetParameter(SpecificParameters.CurrentHealth) > maxHealth)
                SetParameter(SpecificParameters.CurrentHealth, maxHealth);
            // Iterates a copy, since wear can remove an item from the inventory and unequip it
            // during the loop.
            foreach (var equip in GetActiveEquipment().ToArray())
                if (equip.EquipType.IsArmor()) AddEquipmentDamage(equip);
            OnHit?.Invoke(hit);
            if (IsDead)
            {
                // FatalHit skips the availability check, then the death loot from the config goes
                // into the inventory.
                InitRandomAction(UnitActionTypes.FatalHit);
                foreach (var stack in UnitConfig.OnDeathInventory)
                    ContainerData.TryModify(stack, true);
            }
            else
            {
                // An attacker already on the list is not refreshed.
                if (!UnitAIData.AttackList.ContainsKey(hit.UnitSource))
                    UnitAIData.AttackList.Add(hit.UnitSource, SimulationConfig.I.AttackTargetVisibleDuration);
                // Example: the 0.3 share from above exceeds 0.2 and plays BigHit; smaller hits
                // play Hit.
                if (hit.CompletedDamagePercent > 0.2)
                    InitRandomAction(UnitActionTypes.BigHit, true);
                else InitRandomAction(UnitActionTypes.Hit, true);
            }
        }

        protected override void OnPositionUpdated()
        {
            Logic.WorldController.UnitPositionsCash?.OnPositionUpdated(this);
        }
    }
    /// <summary>
    /// Serialized pair of config id and collected wear, used to save and restore per-item damage.
    /// </summary>
    [Serializable]
    public class EquipDamageData
    {
        public int ConfigId;
        public float Damage;
    }
}
