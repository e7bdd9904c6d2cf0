/*
 * Plays one timed unit action. InitLocalCord or InitClimbing sets it up, and Process then advances
 * it each tick: it fires animation events that fall in the tick's time window, moves the unit
 * along target points, and resets once the duration has passed. Target points are converted from
 * unit-local to world coordinates when the action starts, using the unit's rotation and position
 * at that moment. UnitState has to be assigned before any Init or Process call.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
	[Serializable]
	public class UnitActionState
	{
		[JsonIgnore]
		public UnitState UnitState;

		private UnitActionTypes _type;
		private float _duration;
		private float _earlySkipTime;
		private float _time;
		private bool _onGroundMode;
		private List<MoveTargetPoint> _moveTargetPoints = new List<MoveTargetPoint>();
		private List<UnitAnimationEvent> _events = new List<UnitAnimationEvent>();

		public UnitActionTypes Type { get { return _type; } }
		public bool InProcess { get { return _type != UnitActionTypes.None; } }
		/// <summary>
		/// Lets the next action start slightly early: with duration 2, time 1.8 and an early skip
		/// of 0.3, the remaining 0.2 is below 0.3, so this is true.
		/// </summary>
		public bool CanExecuteNextAction { get { return !InProcess || (_duration - _time) < _earlySkipTime; } }
		public event Action<UnitAnimationEvent> OnEvent;

		public UnitActionState()
		{
		}

		public void Reset()
		{
			// A jump keeps its velocity when it ends; every other action stops the unit.
			if (Type != UnitActionTypes.Jump)
			{
				UnitState.Velocity = Vector3.zero;
			}
			_type = UnitActionTypes.None;
		}

		public void Process(float deltaTime, VisibleObjectState focusObject)
		{
			float nextTime = _time + deltaTime;
			// The window is [_time, nextTime), taken before clamping, so an event is never fired
			// twice across ticks. From 0.9 with delta 0.2, events at 0.9 and 1.0 fire and 1.1
			// waits for the next tick.
			foreach (UnitAnimationEvent animationEvent in _events)
			{
				if (animationEvent.Time < _time || animationEvent.Time >= nextTime)
				{
					continue;
				}
				OnEvent?.Invoke(animationEvent);
			}
			// Clamping keeps movement from running past the final point.
			if (nextTime > _duration)
			{
				nextTime = _duration;
			}
			if (_moveTargetPoints.Count > 0)
			{
				if (_onGroundMode)
				{
					ProcessOnGroundMove(_time, nextTime);
				}
				else
				{
					ProcessGlobalMove(_time, nextTime);
				}
			}
			_time = nextTime;
			if (_time >= _duration)
			{
				Reset();
			}
		}

		/// <summary>
		/// Takes the first listed point whose Time is at or after endTime, or the last point if
		/// none is. If that point is already reached, its exact position is returned; otherwise the
		/// unit moves from its current position by the share of the remaining time spent now. For
		/// example, start 1, end 1.5 and a point at 3 give 0.5 / 2 = 0.25 of the way. The list must
		/// not be empty, and Process checks that before calling.
		/// </summary>
		private Vector3 GetNextPosition(float startTime, float endTime)
		{
			MoveTargetPoint? nextMoveTargetPoint = null;
			foreach (var point in _moveTargetPoints)
			{
				if (point.Time >= endTime)
				{
					nextMoveTargetPoint = point;
					break;
				}
			}
			if (nextMoveTargetPoint == null)
			{
				nextMoveTargetPoint = _moveTargetPoints[_moveTargetPoints.Count - 1];
			}
			if (endTime >= nextMoveTargetPoint.Value.Time)
			{
				return nextMoveTargetPoint.Value.Position;
			}
			float elapsedTime = endTime - startTime;
			float timeToTarget = nextMoveTargetPoint.Value.Time - startTime;
			return Vector3.Lerp(UnitState.Position, nextMoveTargetPoint.Value.Position, elapsedTime / timeToTarget);
		}

		private void ProcessOnGroundMove(float startTime, float endTime)
		{
			Vector3 newPosition = GetNextPosition(startTime, endTime);
			// The offset left between the requested position and UnitState.Position after this
			// call is subtracted from every point, so later interpolation continues from where the
			// unit actually is.
			Logic.PhysicHelper.InterpolatePositionOnGround(UnitState, newPosition, UnitState.UpAxis, UnitState.UnitAIData.AttackList.Keys);
			Vector3 deltaPosition = newPosition - UnitState.Position;
			if (deltaPosition != Vector3.zero)
			{
				for (int i = 0; i < _moveTargetPoints.Count; i++) // коррекция пунктов перемещения
				{
					_moveTargetPoints[i] = new MoveTargetPoint { Time = _moveTargetPoints[i].Time, Position = _moveTargetPoints[i].Position - deltaPosition };
				}
			}
		}

		private void ProcessGlobalMove(float startTime, float endTime)
		{
			// Unlike ground mode, this sets the position directly, with no physics step and no
			// correction of the points.
			UnitState.Position = GetNextPosition(startTime, endTime);
		}

		public void InitLocalCord(UnitActionTypes type, float duration, float earlySkipTime, IEnumerable<UnitAnimationEvent> events, IEnumerable<MoveTargetPoint> localMoveTargetPoints)
		{
			InitBase(type, duration, earlySkipTime, events, localMoveTargetPoints);
			_onGroundMode = true;
		}

		/// <summary>
		/// The second-to-last point keeps its horizontal position but takes the climb height, and
		/// the last point becomes climbPosition. With only one point, just that point is replaced.
		/// </summary>
		public void InitClimbing(UnitActionTypes type, float duration, float earlySkipTime, IEnumerable<UnitAnimationEvent> events, IEnumerable<MoveTargetPoint> moveTargetPoints, Vector3 climbPosition)
		{
			InitBase(type, duration, earlySkipTime, events, moveTargetPoints);
			for (int i = 0; i < _moveTargetPoints.Count; i++)
			{
				var targetPoint = _moveTargetPoints[i];
				if (i == _moveTargetPoints.Count - 2)
				{
					targetPoint.Position.y = climbPosition.y;
				}
				if (i == _moveTargetPoints.Count - 1)
				{
					targetPoint.Position = climbPosition;
				}
				_moveTargetPoints[i] = targetPoint;
			}
			_onGroundMode = false;
		}

		/// <summary>
		/// Drops any previous action's points and events and restarts the clock. A unit at (10,0,0)
		/// with identity rotation turns a local point (0,0,1) into (10,0,1).
		/// </summary>
		private void InitBase(UnitActionTypes type, float duration, float earlySkipTime, IEnumerable<UnitAnimationEvent> events, IEnumerable<MoveTargetPoint> moveTargetPoints)
		{
			_time = 0;
			_moveTargetPoints.Clear();
			_events.Clear();
			_type = type;
			_duration = duration;
			_earlySkipTime = earlySkipTime;
			_events.AddRange(events);
			foreach (MoveTargetPoint moveTargetPoint in moveTargetPoints)
			{
				MoveTargetPoint resultPoint = moveTargetPoint;
				resultPoint.Position = UnitState.Rotation * resultPoint.Position + UnitState.Position;
				_moveTargetPoints.Add(resultPoint);
			}
		}

		/// <summary>
		/// Adjusts the points of the running action without resetting its time or type. With no
		/// points it adds one at time 0, so the next Process snaps the unit straight to
		/// climbPosition.
		/// </summary>
		public void InitClimbing(UnitActionContainer actionContainer, Vector3 climbPosition)
		{
			if (_moveTargetPoints.Count >= 2)
			{
				int index = _moveTargetPoints.Count - 2;
				var targetPoint = _moveTargetPoints[index];
				targetPoint.Position.y = climbPosition.y;
				_moveTargetPoints[index] = targetPoint;
			}
			if (_moveTargetPoints.Count >= 1)
			{
				int index = _moveTargetPoints.Count - 1;
				var targetPoint = _moveTargetPoints[index];
				targetPoint.Position = climbPosition;
				_moveTargetPoints[index] = targetPoint;
			}
			else
			{
				_moveTargetPoints.Add(new MoveTargetPoint{ Position = climbPosition, Time = 0});
			}
		}
	}
}
