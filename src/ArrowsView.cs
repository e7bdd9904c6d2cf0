using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class ArrowsView : MonoBehaviour
    {
        private readonly Dictionary<ArrowData, ArrowView> _spawnedArrows = new Dictionary<ArrowData, ArrowView>();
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
            if (_spawnedArrows.Count > 30)
            {
                ArrowData oldStrike = _arrowsByAge[0];
                GlobalOnShootExpired(oldStrike);
            }
            
            ArrowView newStrike = new GameObject("Arrow").AddComponent<ArrowView>();
            newStrike.transform.SetParent(Logic.WorldRoot);
            newStrike.Init(arrow);

            _spawnedArrows.Add(arrow, newStrike);
            _arrowsByAge.Add(arrow);
        }

        private void GlobalOnArrowImpactUnit(ArrowData arrow, UnitState unit)
        {
            if (!_spawnedArrows.ContainsKey(arrow))
            {
                return;
            }
            
            var views = WorldViewer.I.TryGetView(unit).Bones;
            BoneView boneView = null;
            var distance = float.MaxValue;
            foreach (var bone in views)
            {
                float newDist = Vector3.Distance(arrow.Position, bone.transform.position);
                if (newDist > distance)
                    continue;
                distance = newDist;
                boneView = bone;
            }

            if (boneView == null)
            {
                GlobalOnShootExpired(arrow);
                return;
            }
            _spawnedArrows[arrow].OnImpact(boneView);
        }

        private void GlobalOnArrowImpactObject(ArrowData arrow, RaycastHit rh)
        {
            if (!_spawnedArrows.ContainsKey(arrow))
            {
                return;
            }
            
            _spawnedArrows[arrow].OnImpact(rh);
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
