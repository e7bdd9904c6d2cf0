/*
 * Runs one unit's simulation each frame. Update first advances arrows in flight and the current
 * action. For a living unit it then restores energy-like parameters, runs the AI state, applies a
 * queued action, turns and pitches toward Input.LookAxis, and moves by the current surface type:
 * ground, air, water surface or under water. Animation events from the unit's ActionState are
 * dispatched by the current action type into melee hits, arrow launches, fighting-state changes,
 * jumps, surface changes, pickups and NPC dialogs. Lists of visible objects and units are cached
 * and rebuilt on read at most once per vision interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic = Milelix.Rpg.Logic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Milelix.Rpg
{
	public class UnitController : ObjectController
	{
		/// <summary>
		/// Countdown per parameter until its next restore; created on the first LifeParamsUpdate
		/// call.
		/// </summary>
		private Dictionary<SpecificParameters, float> _energyRestoreDelays;

		private UnitState _unitState;

		// ReSharper disable once InconsistentNaming
		public BaseAIState AIState;

		private double _nextVisibleListUpdateTime;

		private double _nextVisibleUnitsUpdateTime;

		private void HandleActions()
		{
			if (Input.TargetAction == UnitActionTypes.None)
			{
				return;
			}

			var nextAction = Input.TargetAction;
			// The request is cleared before the availability check, so an action that is not
			// available now is dropped, not retried next frame.
			Input.TargetAction = UnitActionTypes.None;

			if (!_unitState.IsActionAvailable(nextAction))
			{
				return;
			}

			_unitState.InitRandomAction(nextAction, false);
		}

		private void UpdateActions(float deltaTime)
		{
			// Arrows keep flying even for a dead unit, since Update calls this before its death
			// check.
			RangeAttackUpdate(deltaTime);
			if (_unitState.ActionState.InProcess)
			{
				_unitState.ActionState.Process(deltaTime, Input.FocusTarget);
			}
		}

		public void LifeParamsUpdate(float deltaTime)
		{
			if (_energyRestoreDelays == null)
			{
				_energyRestoreDelays = new Dictionary<SpecificParameters, float>();
				// Filled once with each cooldown's current value. Every key in AllMaxParams must
				// be among these keys, or the lookups below throw.
				foreach (var cooldownPair in UnitEnergyHelper.AllCouldDownParams)
				{
					_energyRestoreDelays.Add(cooldownPair.Key, _unitState.GetParameter(cooldownPair.Value));
				}
			}

			foreach (var pair in UnitEnergyHelper.AllMaxParams)
			{
				var maxParameter = _unitState.GetParameter(pair.Value);
				var currentParameter = _unitState.GetParameter(pair.Key);
				if (currentParameter >= maxParameter)
				{
					continue;
				}

				// Restores the parameter to its full maximum in one step once the delay drops
				// below zero, then reloads the delay. With a cooldown of 3 and deltaTime 0.5, the
				// delay reaches -0.5 after seven frames below maximum and the eighth frame
				// restores. The delay is not reset while the parameter is full, so it resumes from
				// where it stopped.
				if (_energyRestoreDelays[pair.Key] < 0)
				{
					_unitState.SetParameter(pair.Key, _unitState.GetParameter(pair.Value));
					_energyRestoreDelays[pair.Key] = _unitState.GetParameter(UnitEnergyHelper.AllCouldDownParams[pair.Key]);
				}
				else
				{
					_energyRestoreDelays[pair.Key] -= deltaTime;
				}
			}
		}

		private void UpdateLook(float deltaTime)
		{
			if (Input.FocusTarget != null)
			{
				var focusedDirection = Input.FocusTarget.GetFocusPoint() - _unitState.GetFocusPoint();
				// A focus target overrides any look axis set elsewhere, aiming from this unit's
				// focus point to the target's.
				Input.LookAxis = focusedDirection.normalized;
			}

			var pitchDelta = Vector3.SignedAngle(_unitState.LookVector, Input.LookAxis, _unitState.RightAxis);
			// Pitch moves toward the look axis by at most 180 degrees per second, so a 30-degree
			// difference at deltaTime 0.1 changes by 18 degrees this frame.
			_unitState.LookXRotation = Mathf.MoveTowardsAngle(_unitState.LookXRotation, _unitState.LookXRotation + pitchDelta, 180 * deltaTime);
		}

		private void UpdateTurn(float deltaTime)
		{
			// Yaw speed is 180 degrees per second. It is scaled by action type while an action
			// runs and is zero in the air.
			var turnSpeed = 180f;
			if (UnitState.ActionState.InProcess)
			{
				turnSpeed *= SimulationConfig.I.ActionsTurnYMultipliers.Get(UnitState.ActionState.Type);
			}

			if (UnitState.PhysicSurfaceType == PhysicSurfaceTypes.InAir)
			{
				turnSpeed = 0;
			}

			// Only the part of the look axis perpendicular to the up axis sets the heading, so
			// pitch never tilts the body.
			var lookAtRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(Input.LookAxis, _unitState.UpAxis).normalized, _unitState.UpAxis);
			_unitState.Rotation = Quaternion.RotateTowards(_unitState.Rotation, lookAtRotation, turnSpeed * deltaTime);
		}
		
		private void MoveOnGround(float deltaTime)
		{
			// While an action runs, the unit neither changes velocity nor moves here.
			if (_unitState.ActionState.InProcess)
			{
				return;
			}

			UpdateVelocity(deltaTime);
			if (_unitState.UnitConfig.CanStickingToWalls)
			{
				MoveOnGroundSurfaceNormalUp(deltaTime);
			}
			else
			{
				MoveOnGroundGlobalUp(deltaTime);
			}
		}

		private void UpdateVelocity(float deltaTime)
		{
			//Двигаемся либо назад медленее, или вперед увеличивая скорость.
			var forwardAxis = Input.MoveForwardAxis;
			// Backward input is limited to half speed: an axis of -1 becomes -0.5.
			forwardAxis = Mathf.Clamp(forwardAxis, -0.5f, 1f);
			var targetVelocity = Forward * forwardAxis * _unitState.UnitConfig.MainMovementSpeed;
			// Velocity approaches the target by MainMovementSpeedChangePerSecond per second, so
			// starts and stops are gradual.
			_unitState.Velocity = Vector3.MoveTowards(_unitState.Velocity, targetVelocity, _unitState.UnitConfig.MainMovementSpeedChangePerSecond * deltaTime);
		}

		private void MoveOnGroundGlobalUp(float deltaTime)
		{
			Logic.PhysicHelper.InterpolatePositionOnGround(_unitState, deltaTime, _unitState.UpAxis, _unitState.UnitAIData.AttackList.Keys);
			var balancePoint = _unitState.GetWaterBalancePoint();
			// Entering water is detected after the ground move, from the balance point, and
			// switches the unit to floating.
			if (WaterConfig.I.CheckPointInWater(balancePoint, out _, out _))
			{
				SetPhysicSurfaceType(PhysicSurfaceTypes.OnWater);
			}
		}

		private void MoveOnGroundSurfaceNormalUp(float deltaTime)
		{
			var surfaceNormal = Logic.PhysicHelper.InterpolatePositionOnWall(_unitState, deltaTime, _unitState.UpAxis, _unitState.UnitAIData.AttackList.Keys);
			// Units that stick to walls take the interpolated surface normal as their new up axis
			// each frame.
			_unitState.SetUpAxis(surfaceNormal);
		}

		private void MoveOnWater(float deltaTime)
		{
			if (_unitState.ActionState.InProcess)
			{
				return;
			}

			UpdateVelocity(deltaTime);
			// The balance point is predicted one frame ahead, including the extra velocity carried
			// over from the previous water check.
			var nextBalancePoint = _unitState.GetWaterBalancePoint() + (_unitState.Velocity + _additionalVelocity) * deltaTime;
			WaterConfig.I.CheckPointInWater(nextBalancePoint, out var newPoint, out var newAdditionalVelocity);
			_additionalVelocity = newAdditionalVelocity;
			// Position is rebuilt from the point the water check returns plus the surface offset.
			var nextPosition = newPoint + _unitState.GetWaterSurfaceOffset();
			_unitState.SetUpAxis(Vector3.up);
			_unitState.Position = Logic.PhysicHelper.UnitColliderInterpolate(_unitState, nextPosition, Vector3.up);
			// Finding ground under the new position ends floating.
			if (Logic.PhysicHelper.TryDetectGround(_unitState.Position, out _, Vector3.up, false))
			{
				SetPhysicSurfaceType(PhysicSurfaceTypes.OnGround);
			}
		}

		private void MoveUnderWater(float deltaTime)
		{
			if (_unitState.ActionState.InProcess)
			{
				return;
			}

			UpdateVelocityUnderWater(deltaTime);
			var nextPosition = _unitState.Position + (_unitState.Velocity + _additionalVelocity) * deltaTime;
			_unitState.SetUpAxis(Vector3.up);
			_unitState.Position = Logic.PhysicHelper.UnitColliderInterpolate(_unitState, nextPosition, Vector3.up);
			var balancePoint = _unitState.GetWaterBalancePoint();
			WaterConfig.I.CheckPointInWater(balancePoint, out var newPoint, out var newAdditionalVelocity);
			_additionalVelocity = newAdditionalVelocity;
			// Returns to floating when the water check reports a point below the balance point.
			if (newPoint.y < balancePoint.y)
			{
				SetPhysicSurfaceType(PhysicSurfaceTypes.OnWater);
			}
		}

		private void UpdateVelocityUnderWater(float deltaTime)
		{
			//Двигаемся либо назад медленее, или вперед увеличивая скорость.
			var forwardAxis = Input.MoveForwardAxis;
			forwardAxis = Mathf.Clamp(forwardAxis, -0.5f, 1f);
			// Under water, velocity follows the full look vector, pitch included, so the unit can
			// move up and down.
			var targetVelocity = _unitState.LookVector * forwardAxis * _unitState.UnitConfig.MainMovementSpeed;
			_unitState.Velocity = Vector3.MoveTowards(_unitState.Velocity, targetVelocity, _unitState.UnitConfig.MainMovementSpeedChangePerSecond * deltaTime);
		}

		public event Action<ContainerData> OnContainerOpened;

		private void OnAnimationEvent(UnitAnimationEvent unitAnimationEvent)
		{
			// The branch is chosen by the current action type, not by the event's data, which only
			// the attack handlers receive.
			switch (_unitState.ActionState.Type)
			{
				case UnitActionTypes.SimpleAttackOneHand:
				case UnitActionTypes.PowerAttackOneHand:
				case UnitActionTypes.SimpleAttackTwoHand:
				case UnitActionTypes.PowerAttackTwoHand:
				case UnitActionTypes.Kick:
				case UnitActionTypes.Punch:
					OnMeleeAttackEvent(unitAnimationEvent);
					break;
				case UnitActionTypes.SimpleAttackBow:
				case UnitActionTypes.SimpleAttackCrossbow:
					OnRangeAttackEvent(unitAnimationEvent);
					break;
				case UnitActionTypes.MeleeFightingToIdle:
				case UnitActionTypes.MeleeOneHandToIdle:
				case UnitActionTypes.MeleeTwoHandToIdle:
				case UnitActionTypes.RangeBowToIdle:
				case UnitActionTypes.RangeCrossbowToIdle:
					_unitState.FightingState = UnitFightingStates.Idle;
					break;
				case UnitActionTypes.IdleToMeleeFighting:
				case UnitActionTypes.IdleToMeleeOneHand:
				case UnitActionTypes.IdleToMeleeTwoHand:
					_unitState.FightingState = UnitFightingStates.Melee;
					break;
				case UnitActionTypes.IdleToRangeBow:
				case UnitActionTypes.IdleToRangeCrossbow:
					_unitState.FightingState = UnitFightingStates.Range;
					break;
				case UnitActionTypes.DodgeRight:
				case UnitActionTypes.DodgeLeft:
				case UnitActionTypes.DodgeForward:
				case UnitActionTypes.DodgeBack:
					break;
				case UnitActionTypes.Jump:
					// A jump leaves along forward plus half of up: forward (0,0,1), up (0,1,0) and
					// JumpVelocity 6 give (0,3,6).
					_unitState.Velocity = (Forward + _unitState.UpAxis * 0.5f) * _unitState.UnitConfig.JumpVelocity;
					SetPhysicSurfaceType(PhysicSurfaceTypes.InAir);
					break;
				case UnitActionTypes.Landing:
				case UnitActionTypes.LandingHard:
					break;
				case UnitActionTypes.Climb:
					SetPhysicSurfaceType(PhysicSurfaceTypes.OnGround);
					break;
				case UnitActionTypes.ClimbBig:
					SetPhysicSurfaceType(PhysicSurfaceTypes.OnGround);
					break;
				case UnitActionTypes.ToUnderWater:
					SetPhysicSurfaceType(PhysicSurfaceTypes.UnderWater);
					break;
				case UnitActionTypes.PickUp:
					OnPickUp();
					break;
				case UnitActionTypes.DialogWithNpc:
					OnDialogWithNpc();
					break;
			}
		}

		private void OnDialogWithNpc()
		{
			if (!(Input.SelectedTarget is UnitState npc))
			{
				return;
			}

			if (npc.IsDead)
			{
				return;
			}

			// Offers each NPC dialog that does not start on its own and whose start conditions
			// hold, as one answer showing that dialog's first phrase.
			var answers = new List<DialogAnswer>();
			if (npc.UnitConfig.Dialogs != null)
			{
				foreach (var dialogConfig in npc.UnitConfig.Dialogs.Dialogs)
				{
					if (dialogConfig.AutoStart)
					{
						continue;
					}

					if (!dialogConfig.CheckStartConditions(_unitState, npc))
					{
						continue;
					}

					// First() throws if a listed dialog has no phrases.
					answers.Add(new DialogAnswer
					{
						TextKey = dialogConfig.Phrases.First().TextKey,
						Result = new DialogResult
						{
							NextDialog = dialogConfig
						}
					});
				}
			}

			if (answers.Count <= 0)
			{
				return;
			}

			// A dialog config with no phrases of its own and these answers is built on the spot
			// and started with the NPC.
			var fakeDialogConfig = new DialogConfig
			{
				Phrases = new DialogPhrase[] { },
				Answers = answers.ToArray()
			};
			Logic.WorldController.DialogController.StartDialog(fakeDialogConfig, npc);
		}

		private void OnPickUp()
		{
			var target = Input.SelectedTarget;
			if (target == null)
			{
				return;
			}

			switch (target.VisibleObjectConfig)
			{
				case InventoryItemConfig item:
					// Adds one of the item. The world object is removed only on success; otherwise
					// the result name is shown localized.
					var result = _unitState.ContainerData.TryModify(item, 1);
					if (result == ContainerModifyResult.Successfully)
					{
						Logic.GameState.World.Remove(target);
					}
					else
					{
						Logic.UI.UINotification.Show(result.ToString().Localize().ToUpper());
					}

					break;
				case UnitConfig:
					if (!(target is UnitState unitState))
					{
						break;
					}

					// Only a dead unit's container opens this way.
					if (unitState.IsDead)
					{
						OnContainerOpened?.Invoke(unitState.ContainerData);
					}

					break;
			}
		}

		private void OnMeleeAttackEvent(UnitAnimationEvent unitAnimationEvent)
		{
			var attackDist = _unitState.GetParameter(DependedParameters.MeleeAttackDist);
			UnitState targetUnit = null;
			HitCollider hitCollider = null;
			var minDist = 0f;
			// The angle is measured from the look vector to either side, so an fov of 60 accepts
			// targets up to 60 degrees off centre.
			var fov = _unitState.GetParameter(DependedParameters.MeleeAttackAngle);
			foreach (var pair in _unitState.UnitAIData.AttackList)
			{
				var enemyUnit = pair.Key;
				foreach (var enemyCollider in enemyUnit.UnitConfig.Colliders)
				{
					var worldEnemyPosition = enemyUnit.Position + enemyUnit.Rotation * enemyCollider.Position;
					var dir = worldEnemyPosition - _unitState.GetShootPoint();
					var dist = dir.magnitude;
					// Each collider counts as a sphere: its reach is HalfSize plus the attack
					// distance, measured from the shoot point.
					if (dist > enemyCollider.HalfSize + attackDist)
					{
						continue;
					}

					if (Vector3.Angle(dir, _unitState.LookVector) > fov)
					{
						continue;
					}

					// Keeps the nearest qualifying collider over all units in the attack list;
					// units outside that list cannot be hit.
					if (targetUnit != null && dist >= minDist)
					{
						continue;
					}

					targetUnit = enemyUnit;
					minDist = dist;
					hitCollider = enemyCollider;
				}
			}

			if (targetUnit != null)
			{
				var equip = _unitState.GetActiveEquipForAttack();
				targetUnit.ApplyHit(Hit.Create(_unitState, equip, targetUnit, hitCollider));
				// Equipment damage is added only on a hit.
				_unitState.AddEquipmentDamage(equip);
			}
			else
			{
				_unitState.MissMeleeAttack();
			}
		}

		/// <summary>
		/// Static, so subscribers hear arrows from every unit controller.
		/// </summary>
		public static event Action<ArrowData> GlobalOnShoot;
		public static event Action<ArrowData> GlobalOnShootExpired;
		public static event Action<ArrowData, RaycastHit> GlobalOnArrowImpactObject;
		public static event Action<ArrowData, UnitState> GlobalOnArrowImpactUnit;

		private List<ArrowData> _arrows = new List<ArrowData>();

		private bool DetectArrowHit(ArrowData arrow, float deltaTime)
		{
			const float stepLength = 0.1f;
			var stepPosition = arrow.Position;
			// This frame's flight distance is sampled in 0.1 steps: RangeVelocity 30 and deltaTime
			// 0.02 give 0.6, about six samples.
			var lengthLeft = arrow.Config.RangeVelocity * deltaTime;
			var moveDirection = arrow.VelocityVector.normalized;
			while (lengthLeft > 0)
			{
				// Only units in this unit's attack list are tested, against spheres enlarged by
				// the arrow's RangeBonusDetectHit.
				foreach (var attackedUnit in _unitState.UnitAIData.AttackList.Keys)
				{
					foreach (var enemyCollider in attackedUnit.UnitConfig.Colliders)
					{
						var worldEnemyPosition = attackedUnit.Position + attackedUnit.Rotation * enemyCollider.Position;
						var hitRadius = enemyCollider.HalfSize + arrow.Config.RangeBonusDetectHit;

						if (Vector3.Distance(stepPosition, worldEnemyPosition) < hitRadius)
						{
							// The hit built at launch gets its collider and direction only now.
							arrow.Hit.HitCollider = enemyCollider;
							arrow.Hit.AttackDirection = moveDirection;
							attackedUnit.ApplyHit(arrow.Hit);
							GlobalOnArrowImpactUnit?.Invoke(arrow, attackedUnit);
							return true;
						}
					}
				}

				stepPosition += moveDirection * stepLength;
				lengthLeft -= stepLength;
			}

			return false;
		}

		private void RangeAttackUpdate(float deltaTime)
		{
			for (var i = 0; i < _arrows.Count; i++)
			{
				var arrow = _arrows[i];
				var moveStep = arrow.VelocityVector.normalized * arrow.Config.RangeVelocity * deltaTime;
				// Units are tested before world geometry each frame.
				if (DetectArrowHit(arrow, deltaTime))
				{
					_arrows.RemoveAt(i);
					// Decrementing after RemoveAt keeps the next arrow, which has moved into slot
					// i, from being skipped.
					i--;
					continue;
				}

				if (Physics.Raycast(arrow.Position, moveStep, out var hit, moveStep.magnitude))
				{
					EffectsByTagRoster.I.Spawn(hit);
					_arrows.RemoveAt(i);
					GlobalOnArrowImpactObject?.Invoke(arrow, hit);
					i--;
					continue;
				}

				arrow.Position += moveStep;
				arrow.VelocityVector = Logic.PhysicHelper.RecalculateArrowVelocity(arrow.VelocityVector, arrow.Config.RangeGravityCoefficient, deltaTime);
				// Range is measured from the shooter's current position, not from the launch
				// point.
				if (Vector3.Distance(arrow.Position, _unitState.Position) > arrow.Dist)
				{
					_arrows.RemoveAt(i);
					i--;
					GlobalOnShootExpired?.Invoke(arrow);
				}
			}
		}

		private void OnRangeAttackEvent(UnitAnimationEvent unitAnimationEvent)
		{
			var equip = _unitState.GetActiveEquipForAttack();
			WeaponEquipConfig shell = null;
			// A permanent shell needs no ammo and causes no equipment damage. Otherwise a current
			// shell is required, a player must spend one from the container, and the equipment
			// takes damage.
			if (_unitState.UnitConfig.PermanentRangeShell != null)
			{
				shell = _unitState.UnitConfig.PermanentRangeShell;
			}
			else
			{
				if (!_unitState.TryGetCurrentShell(out shell))
				{
					return;
				}

				if (_unitState.UnitConfig.IsPlayer && _unitState.ContainerData.TryModify(shell, -1) != ContainerModifyResult.Successfully)
				{
					return;
				}

				_unitState.AddEquipmentDamage(equip);
			}

			// The arrow starts at the shoot point heading along the look vector; its speed comes
			// from the shell config.
			var arrow = new ArrowData
			{
				Position = _unitState.GetShootPoint(),
				VelocityVector = _unitState.LookVector,
				Dist = _unitState.GetParameter(DependedParameters.RangeAttackDist),
				Config = shell,
				Hit = Hit.Create(_unitState, equip)
			};
			_arrows.Add(arrow);
			GlobalOnShoot?.Invoke(arrow);
		}

		private void InAir(float deltaTime)
		{
			// In the air the body is first turned back to world up.
			var alignUpRotation = Quaternion.FromToRotation(_unitState.UpAxis, Vector3.up);
			_unitState.Rotation = alignUpRotation * _unitState.Rotation;
			_unitState.Velocity = Logic.PhysicHelper.RecalculateVelocityInFreeFalling(_unitState.Velocity, deltaTime);
			var newPosition = Logic.PhysicHelper.CalculateNextPosition(_unitState, deltaTime);
			var balancePoint = newPosition - _unitState.GetWaterSurfaceOffset();
			if (WaterConfig.I.CheckPointInWater(balancePoint, out _, out _))
			{
				SetPhysicSurfaceType(PhysicSurfaceTypes.OnWater);
				return;
			}

			// Landing is checked only while falling, so a rising jump does not land at once.
			if (_unitState.Velocity.y < 0 && Logic.PhysicHelper.TryDetectGround(newPosition, out var groundPoint, _unitState.UpAxis))
			{
				_unitState.Position = Logic.PhysicHelper.UnitColliderInterpolate(_unitState, groundPoint, _unitState.UpAxis);
				SetPhysicSurfaceType(PhysicSurfaceTypes.OnGround);
				_unitState.InitRandomAction(UnitActionTypes.Landing, true);
			}
			else
			{
				_unitState.Position = Logic.PhysicHelper.UnitColliderInterpolate(_unitState, newPosition, _unitState.UpAxis);
			}
		}

		public override void Update(float deltaTime)
		{
			UpdateActions(deltaTime);
			// A dead unit stops here, with no AI, input, turning or movement.
			if (_unitState.IsDead)
			{
				return;
			}

			LifeParamsUpdate(deltaTime);
			if (AIState == null)
			{
				// The AI state is created on the first living update from the config's start
				// state.
				AIState = AIStateRoster.Get(_unitState.UnitConfig.StartAIState, this);
			}

			AIState.Update(deltaTime);
			HandleActions();
			UpdateTurn(deltaTime);
			UpdateLook(deltaTime);

			switch (_unitState.PhysicSurfaceType)
			{
				case PhysicSurfaceTypes.OnGround:
					MoveOnGround(deltaTime);
					return;
				case PhysicSurfaceTypes.InAir:
					InAir(deltaTime);
					return;
				case PhysicSurfaceTypes.OnWater:
					MoveOnWater(deltaTime);
					return;
				case PhysicSurfaceTypes.UnderWater:
					MoveUnderWater(deltaTime);
					return;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public readonly UnitInput Input = new UnitInput();

		/// <summary>
		/// Extra velocity from the water check, cleared on every surface change.
		/// </summary>
		private Vector3 _additionalVelocity = Vector3.zero;

		public UnitState UnitState => _unitState;

		private Vector3 Forward => _unitState.Rotation * Vector3.forward;

		public UnitController(UnitState unitState)
		{
			_unitState = unitState;
			// Stays subscribed for the controller's lifetime; Dispose removes it.
			_unitState.ActionState.OnEvent += OnAnimationEvent;
		}

		private readonly List<VisibleObjectState> _visibleList = new List<VisibleObjectState>();
		private List<UnitState> _visibleUnits = new List<UnitState>();
		public IEnumerable<VisibleObjectState> AllVisible => VisibleList.Concat(VisibleUnits);

		public IEnumerable<VisibleObjectState> VisibleList
		{
			get
			{
				TryUpdateVisibleList();
				return _visibleList;
			}
		}

		public IEnumerable<UnitState> VisibleUnits
		{
			get
			{
				TryUpdateVisibleUnits();
				return _visibleUnits;
			}
		}

		private WorldState WorldStateInst => Logic.GameState.World;

		/// <summary>
		/// Players use their own configured refresh interval.
		/// </summary>
		private float VisionUpdateInterval => _unitState.UnitConfig.IsPlayer ? SimulationConfig.I.PlayerUpdateVisibleListMinInterval : SimulationConfig.I.UpdateVisibleListMinInterval;

		private void TryUpdateVisibleList()
		{
			if (_nextVisibleListUpdateTime > WorldStateInst.CurrentTime)
			{
				return;
			}

			// The next refresh time is set before rebuilding, so reads within the interval return
			// the last list.
			_nextVisibleListUpdateTime = WorldStateInst.CurrentTime + VisionUpdateInterval;
			_visibleList.Clear();
			foreach (var visibleState in Logic.VisionHelper.GetVisibleObjectsOrderByDist(_unitState))
			{
				_visibleList.Add(visibleState);
			}
		}

		private void TryUpdateVisibleUnits()
		{
			if (_nextVisibleUnitsUpdateTime > WorldStateInst.CurrentTime)
			{
				return;
			}

			_nextVisibleUnitsUpdateTime = WorldStateInst.CurrentTime + VisionUpdateInterval;
			_visibleUnits.Clear();
			foreach (var visibleState in Logic.VisionHelper.GetVisibleUnitsOrderByDist(_unitState))
			{
				_visibleUnits.Add(visibleState);
			}
		}

		public bool IsVisible(VisibleObjectState visibleObjectState)
		{
			TryUpdateVisibleList();
			// Refreshes only the object list; the unit list is used as it was last rebuilt. The
			// unit always counts as visible to itself.
			return _visibleList.Contains(visibleObjectState) || _visibleUnits.Contains(visibleObjectState as UnitState) || visibleObjectState == _unitState;
		}

		private void SetPhysicSurfaceType(PhysicSurfaceTypes physicSurfaceType)
		{
			// Cleared so that water drift from the old surface does not carry over.
			_additionalVelocity = Vector3.zero;
			_unitState.PhysicSurfaceType = physicSurfaceType;
			Input.Reset();
		}

		public override void Dispose()
		{
			_unitState.ActionState.OnEvent -= OnAnimationEvent;
		}
	}


	/// <summary>
	/// State of one arrow in flight. Dist is the range from the shooter after which it expires, and
	/// Hit is prepared at launch and completed on impact.
	/// </summary>
	public class ArrowData
	{
		public Vector3 Position;
		public Vector3 VelocityVector;
		public float Dist;
		public Hit Hit;
		public WeaponEquipConfig Config;
	}
}
