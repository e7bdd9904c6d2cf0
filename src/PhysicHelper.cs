/*
 * Moves simulated units over terrain using Unity physics queries. It predicts a next position from
 * velocity, pushes that position out of nearby blocker units, and finds ground or a wall surface
 * there with raycasts. UnitColliderInterpolate then sweeps the unit's sphere toward that point so
 * it stops short of colliders and slides along them. It also updates free-fall and arrow
 * velocities and tests climb points and underwater movement. Distances come from
 * SimulationConfig.I, and every query uses Mask.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Milelix.Rpg {
  public class PhysicHelper {
    public static readonly RaycastHit[] Hits = new RaycastHit[10];
    /// <summary>
    /// As a layer bitmask, 1 selects only layer 0.
    /// </summary>
    const int Mask = 1;
    /// <summary>
    /// One slot suffices because the overlap count is only compared to zero.
    /// </summary>
    static readonly Collider[] ClimbColliders = new Collider[1];

    /// <summary>
    /// If no ground is detected within reach, the unit's position is left unchanged.
    /// </summary>
    public void InterpolatePositionOnGround(
      VisibleObjectState visibleObjectState,
      float deltaTime,
      Vector3 upVector,
      IEnumerable<VisibleObjectState> blockers
    ) {
      var nextPosition = CalculateNextPosition(
        visibleObjectState,
        deltaTime,
        blockers
      );
      Vector3 groundAtNextPosition;
      if (TryDetectGround(nextPosition, out groundAtNextPosition, upVector)) {
        visibleObjectState.Position = UnitColliderInterpolate(
          visibleObjectState,
          groundAtNextPosition,
          upVector
        );
      }
    }

    /// <summary>
    /// Unlike CalculateNextPosition, an overlapping target is placed exactly on the sum of the
    /// radii. For example, with radii 0.5 and 0.5 and a target 0.6 from the blocker, the target
    /// moves to 1.0 from it along the same direction.
    /// </summary>
    public void InterpolatePositionOnGround(VisibleObjectState visibleObjectState, Vector3 nextPosition, Vector3 upVector, IEnumerable<VisibleObjectState> blockers) {
      foreach (var item in blockers)
      {
        //fix unit jump with the velocity. don't drive into the blocker
        var dirBetweenUnits = nextPosition - item.Position;
        var radius = item.VisibleObjectConfig.VisibleRadius+visibleObjectState.VisibleObjectConfig.VisibleRadius;
        if(dirBetweenUnits.magnitude < radius){
          nextPosition = item.Position+dirBetweenUnits.normalized*radius;
        }
      }
      Vector3 groundAtNextPosition;
      if (TryDetectGround(
          nextPosition,
          out groundAtNextPosition,
          upVector
      )) {
        visibleObjectState.Position = UnitColliderInterpolate(visibleObjectState, groundAtNextPosition, upVector);
      }
    }

    /// <summary>
    /// Tries three raycasts in order and returns the normal the caller should treat as up. A hit on
    /// either of the first two returns immediately.
    /// </summary>
    public Vector3 InterpolatePositionOnWall(
      VisibleObjectState visibleObjectState,
      float deltaTime,
      Vector3 upVector,
      IEnumerable<VisibleObjectState> blockers
    ) {
      var nextPosition = CalculateNextPosition(
        visibleObjectState,
        deltaTime,
        blockers
      );
      var halfVerticalDistance = SimulationConfig.I.GroundToPhysicCenterOffset;

      // Reach is this frame's travel plus four collider radii.
      var maxStepDistance = (visibleObjectState.Velocity*deltaTime).magnitude+SimulationConfig.I.UnitColliderRadius*4;
      
      //up to down
      RaycastHit hit;
      if (
        Physics.Raycast(
          origin: nextPosition - upVector * halfVerticalDistance,
          direction: -visibleObjectState.Velocity,
          hitInfo: out hit,
          maxDistance: maxStepDistance,
          layerMask: Mask
        )
      ) {
        //interpolate slope
        upVector = hit.normal;
        visibleObjectState.Position = UnitColliderInterpolate(visibleObjectState, hit.point, upVector);
        return hit.normal;
      }

      //down to up
      if (
        Physics.Raycast(
          origin: nextPosition + upVector * halfVerticalDistance,
          direction: visibleObjectState.Velocity,
          hitInfo: out hit,
          maxDistance: maxStepDistance,
          layerMask: Mask
        )
      ) {
        //interpolate slope
        upVector = hit.normal;
        visibleObjectState.Position = UnitColliderInterpolate(visibleObjectState, hit.point, upVector);
        return hit.normal;
      }
      
      // As a fallback, a straight cast spans from the offset above the point to the offset below
      // it. Unlike TryDetectGround, it has no slope check. On a miss the position is unchanged and
      // the incoming upVector is returned.
      maxStepDistance = halfVerticalDistance*2;
      if (
        Physics.Raycast(
          origin: nextPosition + upVector * halfVerticalDistance,
          direction: -upVector,
          hitInfo: out hit,
          maxDistance: maxStepDistance,
          layerMask: Mask
        )
      ) {
        //interpolate slope
        upVector = hit.normal;     
        visibleObjectState.Position = UnitColliderInterpolate(visibleObjectState, hit.point, upVector);        
      }

      return upVector;
    }

    public Vector3 CalculateNextPosition(
      VisibleObjectState visibleObjectState,
      float deltaTime
    ) {
      // _noBlockers is an instance field set at construction, so it exists before this call
      // despite being declared below.
      return CalculateNextPosition(visibleObjectState, deltaTime, _noBlockers);
    }

    IEnumerable<VisibleObjectState> _noBlockers = new List<VisibleObjectState>();

    public Vector3 CalculateNextPosition(
      VisibleObjectState visibleObjectState,
      float deltaTime,
      IEnumerable<VisibleObjectState> blockers
    ) {
      var velocity = visibleObjectState.Velocity;
      var distance = velocity * deltaTime;
      var nextPosition = visibleObjectState.Position + distance;

      foreach (var item in blockers)
      {
        //fix unit jump with the velocity. don't drive into the blocker
        var dirBetweenUnits = nextPosition - item.Position;
        var radius = item.VisibleObjectConfig.VisibleRadius+visibleObjectState.VisibleObjectConfig.VisibleRadius;
        float magnitudeBetweenUnits = dirBetweenUnits.magnitude;
        if(magnitudeBetweenUnits < radius){
          // The push is at least deltaTime, so a stationary unit is still pushed out. Example:
          // radii sum 1, next position 0.4 from the blocker, travel 0.1 and deltaTime 0.02 give a
          // new distance of 0.5. The unit still overlaps, so it is pushed out gradually over
          // several frames. Blockers are handled one after another, so a later push can move the
          // unit back toward an earlier blocker.
          float pushDistance = Mathf.Max(deltaTime, distance.magnitude);
          nextPosition = item.Position + dirBetweenUnits.normalized * (magnitudeBetweenUnits+pushDistance);
        }
      }
      return nextPosition;
    }

    public bool TryDetectGround(
      Vector3 nextPosition,
      out Vector3 groundAtNextPosition,
      Vector3 upVector,
      bool onGroundMode = true
    ) {
      var halfVerticalDistance = SimulationConfig.I.GroundToPhysicCenterOffset;
      // In ground mode the ray reaches from the offset above the point to the offset below it.
      // Otherwise it only reaches down to the point itself.
      float distance = onGroundMode ? halfVerticalDistance * 2 : halfVerticalDistance;

      RaycastHit hit;
      if (
        Physics.Raycast(
          origin: nextPosition + upVector * halfVerticalDistance,
          direction: -upVector,
          hitInfo: out hit,
          maxDistance: distance,
          layerMask: Mask
        )
      ) {
        groundAtNextPosition = hit.point;
        // Surfaces steeper than 60 degrees give false, but the hit point is still written out.
        return hit.normal.y > 0.5f;
      }
      
      groundAtNextPosition = nextPosition;
      return false;
    }

    /// <summary>
    /// Gravity lowers y. MoveTowards reduces horizontal speed by AirFrictionXZ times deltaTime
    /// without passing zero.
    /// </summary>
    public Vector3 RecalculateVelocityInFreeFalling(Vector3 velocity, float deltaTime) {
      velocity.y -= SimulationConfig.I.GravityAcceleration * deltaTime;

      float velocityDelta = SimulationConfig.I.AirFrictionXZ * deltaTime;
      var velocityXZ = new Vector2(velocity.x, velocity.z);
      velocityXZ = Vector2.MoveTowards(velocityXZ, Vector2.zero, velocityDelta);
      velocity.x = velocityXZ.x;
      velocity.z = velocityXZ.y;

      return velocity;
    }
    /// <summary>
    /// Casts the collider sphere from the unit's centre toward the target. On a hit the unit stops
    /// PhysicSafeDist short of it, clamped to the range 0 to distance. It then tries to spend the
    /// remaining distance sliding along the hit surface.
    /// </summary>
    public Vector3 UnitColliderInterpolate(VisibleObjectState unit, Vector3 unitFinishPosition, Vector3 upVector) {
      var unitRayOrigin = unit.Position + upVector * SimulationConfig.I.GroundToPhysicCenterOffset;
      var unitPath = unitFinishPosition - unit.Position;
      var distance = unitPath.magnitude;
      unitPath = unitPath.normalized;

      var unitColliderRadius = SimulationConfig.I.UnitColliderRadius;

      RaycastHit hit;
      if (Physics.SphereCast(unitRayOrigin, unitColliderRadius, unitPath,
            out hit, distance + SimulationConfig.I.PhysicSafeDist, Mask)) {
        var allowedDistance = Mathf.Clamp(hit.distance - SimulationConfig.I.PhysicSafeDist, 0, distance);
        unitFinishPosition = unit.Position + unitPath * allowedDistance;
        unitRayOrigin += unitPath * allowedDistance;
        unitPath = Vector3.ProjectOnPlane(unitPath, hit.normal);
        float magnitude = unitPath.magnitude;
        // Sliding only happens when the direction projected onto the surface keeps more than 0.1
        // of its length. A nearly head-on hit leaves the unit at the stop point.
        if (magnitude > 0.1f && magnitude <= 1f) {
          unitPath = unitPath.normalized;
          distance -= allowedDistance;

          if (Physics.SphereCast(unitRayOrigin, unitColliderRadius, unitPath,
            out hit, distance + SimulationConfig.I.PhysicSafeDist, Mask)) {
            unitFinishPosition += unitPath * Mathf.Clamp(hit.distance - SimulationConfig.I.PhysicSafeDist, 0, distance);
          } else {
            unitFinishPosition += unitPath * (distance - SimulationConfig.I.PhysicSafeDist);
          }
        }
      }
      return unitFinishPosition;
    }

    /// <summary>
    /// The ray starts height above a point one unitForward ahead and travels height minus yBegin.
    /// It therefore ends yBegin above the unit's level. For example, height 2 and yBegin 0.5 cast
    /// from y+2 down to y+0.5.
    /// </summary>
    public bool TryGetClimbPoint(
      Vector3 unitPosition,
      Vector3 unitForward,
      float height,
      float yBegin,
      out Vector3 climbPosition
    ) {
      RaycastHit hit;
      if (Physics.Raycast(
          unitPosition + Vector3.up * height + unitForward,
          Vector3.down,
          out hit,
          height - yBegin,
          Mask
      )) {
        climbPosition = hit.point;
        Vector3 origin = climbPosition + Vector3.up * SimulationConfig.I.GroundToPhysicCenterOffset;
        float unitRadius = SimulationConfig.I.UnitColliderRadius;
        // The climb point is accepted only when no collider overlaps the unit there.
        return Physics.OverlapSphereNonAlloc(origin, unitRadius, ClimbColliders, Mask) == 0;
      }
      climbPosition = default;
      return false;
    }

    public bool CheckCanMoveUnderWater(UnitState unit) {
      // Returns true only when nothing lies within 2 units below the water balance point.
      return !Physics.Raycast(unit.GetWaterBalancePoint(), Vector3.down, 2, Mask);
    }

    /// <summary>
    /// Bends the direction downward but keeps the speed. For example, (10,0,0) with coefficient 5
    /// and deltaTime 0.1 gives (10,-0.5,0). Rescaled to speed 10, that is about (9.99,-0.50,0).
    /// </summary>
    public Vector3 RecalculateArrowVelocity(Vector3 velocity, float ballisticCoefficient, float deltaTime) {
      var speed = velocity.magnitude;
      var descending = Vector3.down * ballisticCoefficient * deltaTime;
      return (velocity + descending).normalized * speed;
    }
  }
}
