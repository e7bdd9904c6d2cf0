/*
 * Spawns, places and removes arrow visuals in response to the static shot and impact events on
 * UnitController. Handlers are attached in OnEnable and detached in OnDisable. Each ArrowData maps
 * to one ArrowView. A second list keeps insertion order, so when too many arrows exist the oldest
 * can be evicted through the same path used when a shot expires.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class ArrowsView : MonoBehaviour
    {
        private readonly Dictionary<ArrowData, ArrowView> _spawnedArrows = new Dictionary<ArrowData, ArrowView>();
        /// <summary>
        /// Oldest arrow first; kept in step with _spawnedArrows by OnShoot and
        /// GlobalOnShootExpired.
        /// </summary>
        private readonly List<ArrowData> _arrowsByAge = new List<ArrowData>();
        
        private void OnEnable()
        {
            UnitController.GlobalOnShoot += OnShoot;
            UnitController.GlobalOnShootExpired += GlobalOnShootExpired;
            UnitController.GlobalOnArrowImpactObject += GlobalOnArrowImpactObject;
            UnitController.GlobalOnArrowImpactUnit += GlobalOnArrowImpactUnit;
        }

        private void OnDisable()
        {
            UnitController.GlobalOnShoot -= OnShoot;
            UnitController.GlobalOnShootExpired -= GlobalOnShootExpired;
            UnitController.GlobalOnArrowImpactObject -= GlobalOnArrowImpactObject;
            UnitController.GlobalOnArrowImpactUnit -= GlobalOnArrowImpactUnit;
        }

        private void OnShoot(ArrowData arrow)
        {
            // Evicts the oldest arrow once more than 30 exist, so the count settles at 31 after
            // the new one is added.
            if (_spawnedArrows.Count > 30)
            {
                GlobalOnShootExpired(_arrowsByAge[0]);
            }
            
            ArrowView arrowView = new GameObject("Arrow").AddComponent<ArrowView>();
            arrowView.transform.SetParent(Logic.WorldRoot);
            arrowView.Init(arrow);

            // Dictionary.Add throws if the same ArrowData is reported as shot twice.
            _spawnedArrows.Add(arrow, arrowView);
            _arrowsByAge.Add(arrow);
        }

        private void GlobalOnArrowImpactUnit(ArrowData arrow, UnitState unit)
        {
            // Ignores arrows that have no visual, for example ones already evicted.
            if (!_spawnedArrows.ContainsKey(arrow))
            {
                return;
            }
            
            var bones = WorldViewer.I.TryGetView(unit).Bones;
            BoneView boneView = null;
            var distance = float.MaxValue;
            // Nearest-bone search; since only a strictly greater distance is skipped, a later bone
            // at an equal distance replaces an earlier one.
            foreach (var bone in bones)
            {
                float newDist = Vector3.Distance(arrow.Position, bone.transform.position);
                if (newDist > distance)
                    continue;
                distance = newDist;
                boneView = bone;
            }

            // A unit view with no bones leaves nothing to stick to, so the arrow is removed
            // instead.
            if (boneView == null)
            {
                GlobalOnShootExpired(arrow);
                return;
            }
            _spawnedArrows[arrow].OnImpact(boneView);
        }

        private void GlobalOnArrowImpactObject(ArrowData arrow, RaycastHit hit)
        {
            if (!_spawnedArrows.ContainsKey(arrow))
            {
                return;
            }
            
            _spawnedArrows[arrow].OnImpact(hit);
        }

        private void GlobalOnShootExpired(ArrowData arrow)
        {
            if (!_spawnedArrows.ContainsKey(arrow))
            {
                return;
            }
            Destroy(_spawnedArrows[arrow].gameObject);
            _spawnedArrows.Remove(arrow);
            _arrowsByAge.Remove(arrow);
        }
    }
}
