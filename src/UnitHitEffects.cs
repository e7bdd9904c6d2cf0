/*
 * Spawns a hit effect one unit above the unit whenever its state reports a hit, choosing the first
 * entry in HitEffectData whose minimum damage percent the hit reaches.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UnitHitEffects : ObjectViewComponent
    {
        public HitEffectData[] HitEffectData;
        public SpawnPointObject[] SpawnPoints;
        UnitState _unitState;

        protected override void Init()
        {
            _unitState = this.ObjectView.VisibleObjectState as UnitState;
            _unitState.OnHit += OnHit;
        }

        protected override void OnDispose()
        {
            if (_unitState == null)
                return;
            _unitState.OnHit -= OnHit;
        }

        void OnHit(Hit hit)
        {
            foreach (var effect in HitEffectData)
            {
                // Entries are checked in array order and only the first match spawns; for example,
                // thresholds 50 then 0 give a hit of 30 the second entry.
                if (effect.MinDamagePercent <= hit.CompletedDamagePercent)
                {
                    effect.Spawn(this.transform.position + Vector3.up, Vector3.up);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the position from the spawn point nearest the given position; ties go to the
        /// later point because of the less-or-equal test, and an empty array throws from First.
        /// </summary>
        Vector3 GetClosestHitPosition(Vector3 position)
        {
            var closestPoint = SpawnPoints.First();
            var distance = float.MaxValue;
            foreach (var spawnPoint in SpawnPoints)
            {
                var d = Vector3.Distance(spawnPoint.Transform.position, position);
                if (d <= distance)
                {
                    closestPoint = spawnPoint;
                    distance = d;
                }
            }

            return closestPoint.Get();
        }
    }
}
