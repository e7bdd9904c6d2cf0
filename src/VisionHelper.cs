/*
 * Works out what a unit can see, taking candidates from the world controller's spatial caches.
 * GetVisible first gathers everything within the larger of the light and dark vision distances. It
 * then filters each candidate by lighting, facing and the candidate's own MaxViewDist, and for
 * non-player units by a line-of-sight raycast. The public methods sort the result nearest first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class VisionHelper
    {
        private PositionsCash<VisibleObjectState> PositionsCash
        {
            get { return Logic.WorldController.PositionsCash; }
        }

        private PositionsCash<UnitState> UnitPositionsCash
        {
            get { return Logic.WorldController.UnitPositionsCash; }
        }

        public IEnumerable<VisibleObjectState> GetVisibleObjectsOrderByDist(UnitState unitState)
        {
            // Sorting uses Position, while visibility was tested between focus points, so the
            // order can differ slightly from the distances that were checked.
            return GetVisibleObjects(unitState).OrderBy(x => Vector3.Distance(x.Position, unitState.Position));
        }

        private IEnumerable<VisibleObjectState> GetVisibleObjects(UnitState unitState)
        {
            return GetVisible(PositionsCash, unitState);
        }

        public IEnumerable<UnitState> GetVisibleUnitsOrderByDist(UnitState unitState)
        {
            return GetVisibleUnits(unitState).OrderBy(x => Vector3.Distance(x.Position, unitState.Position));
        }

        private IEnumerable<UnitState> GetVisibleUnits(UnitState unitState)
        {
            return GetVisible(UnitPositionsCash, unitState);
        }

        private IEnumerable<T> GetVisible<T>(PositionsCash<T> positionCash, UnitState unitState) where T : VisibleObjectState
        {
            var playerMode = unitState.UnitConfig.IsPlayer;

            var lightDist = unitState.GetParameter(DependedParameters.VisionLightDist);
            var darkDist = unitState.GetParameter(DependedParameters.VisionDarkDist);
            // Both distances are raised to at least 3, the same value an NPC gets for targets
            // behind it.
            if (lightDist < 3) lightDist = 3;
            if (darkDist < 3) darkDist = 3;
            // The broad-phase radius is the larger distance, so no candidate that could pass
            // either check is left out.
            var candidates = positionCash.GetInRadius(unitState.Position, Mathf.Max(darkDist, lightDist));
            foreach (var candidate in candidates)
            {
                // The viewer is in the unit cache itself and must be skipped.
                if (candidate == unitState) continue;
                var unitFocus = unitState.GetFocusPoint();
                var visionPoint = candidate.GetFocusPoint();
                var toTarget = visionPoint - unitFocus;
                var angle = Vector3.Angle(unitState.LookVector, toTarget);
                var distance = toTarget.magnitude;

                float realDist;
                // NPCs see only 3 units toward targets more than 90° off their LookVector, while
                // the player sees all round. For example, an NPC with lightDist 10 sees a lit
                // target 8 away in front of it, but not the same target 8 away behind it.
                if (playerMode == false && angle > 90)
                {
                    realDist = 3;
                }
                else
                {
                    var isInLight = LightingController.I.IsIlluminated(visionPoint);
                    realDist = isInLight ? lightDist : darkDist;
                }

                // The target caps how far away it can be seen; a reach of 10 with a MaxViewDist of
                // 5 becomes 5.
                if (realDist > candidate.MaxViewDist)
                    realDist = candidate.MaxViewDist;
                
                if (distance > realDist) continue;

                // For NPCs, any collider between the two focus points hides the target; the player
                // skips this raycast.
                if (playerMode == false && Physics.Raycast(unitFocus, toTarget, distance)) continue;
                // This is a lazy iterator, so the lighting and raycast work runs only while a
                // caller enumerates the result.
                yield return candidate;
            }
        }
    }
}
