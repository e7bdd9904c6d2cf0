/*
 * Listens to global unit events while enabled. A missed melee attack raycasts from the unit's
 * shoot point along its look vector up to its melee distance and spawns a surface effect where the
 * ray hits, and a blocked attack spawns sparks.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class WeaponEffects : MonoBehaviour
    {
        void OnEnable()
        {
            UnitState.GlobalOnMissMeleeAttack += GlobalOnMissMeleeAttack;
            UnitState.GlobalOnBlockAttack += GlobalOnBlockAttack;
        }

        void GlobalOnMissMeleeAttack(UnitState unit)
        {
            if (Physics.Raycast(unit.GetShootPoint(), unit.LookVector, out RaycastHit hit,
                    unit.GetParameter(DependedParameters.MeleeAttackDist)))
            {
                EffectsByTagRoster.I.Spawn(hit);
            }
        }

        void GlobalOnBlockAttack(Vector3 focusPoint, Vector3 attackDir)
        {
            // Sparks sit half a unit back from the focus point against the attack direction and
            // face opposite the attack direction.
            EffectsByTagRoster.I.SpawnSparks(focusPoint - attackDir.normalized * 0.5f, -attackDir);
        }

        void OnDisable()
        {
            UnitState.GlobalOnMissMeleeAttack -= GlobalOnMissMeleeAttack;
            UnitState.GlobalOnBlockAttack -= GlobalOnBlockAttack;
        }
    }
}
