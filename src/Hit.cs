/*
 * Builds a hit record from the attacking unit's current action. Create stores the weapon, source
 * and collider, and derives a direction toward an optional target. It then fills the damage values
 * from the source's parameters, choosing which ones by the action type. Damage fields that a
 * branch does not set stay at zero. CompletedDamagePercent and CompletedDamage are not assigned
 * here.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class Hit
    {
        public UnitState UnitSource;
        public float DamageCutting;
        public float DamageCrushing;
        public float DamageStabbing;
        public float DamageStopping;
        public float DamagePoison;
        public float CompletedDamagePercent;
        public float CompletedDamage;
        public Vector3 AttackDirection;
        public HitCollider HitCollider;
        public WeaponEquipConfig Weapon;

        public static Hit Create(UnitState source, WeaponEquipConfig weapon, UnitState target = null, HitCollider hitCollider = null)
        {
            var hit = new Hit();
            hit.Weapon = weapon;
            if (target != null)
            {
                // Vector from the source's focus point to the target's, left unnormalized. It
                // stays zero when no target is passed.
                hit.AttackDirection = target.GetFocusPoint() - source.GetFocusPoint();
            }
            hit.UnitSource = source;
            hit.HitCollider = hitCollider;
            // With no action in progress, the hit is returned with every damage value at zero and
            // only a warning logged.
            if (!source.ActionState.InProcess)
            {
                Debug.LogWarning("[Hit] No Active Action");
                return hit;
            }

            switch (source.ActionState.Type)
            {
                case UnitActionTypes.Kick:
                    // A kick fills only stopping damage.
                    hit.DamageStopping = source.GetParameter(DependedParameters.KickAttackStopping);
                    break;
                case UnitActionTypes.SimpleAttackOneHand:
                case UnitActionTypes.SimpleAttackTwoHand:
                case UnitActionTypes.Punch:
                    hit.DamageCutting = source.GetParameter(DependedParameters.MeleeAttackCutting);
                    hit.DamageCrushing = source.GetParameter(DependedParameters.MeleeAttackCrushing);
                    hit.DamageStabbing = source.GetParameter(DependedParameters.MeleeAttackStabbing);
                    hit.DamageStopping = source.GetParameter(DependedParameters.MeleeAttackStopping);
                    hit.DamagePoison = source.GetParameter(DependedParameters.MeleeAttackPoison);
                    break;
                case UnitActionTypes.PowerAttackOneHand:
                case UnitActionTypes.PowerAttackTwoHand:
                    // Power attacks double the four physical melee values, e.g. melee cutting 12
                    // becomes 24. Poison is taken unscaled.
                    hit.DamageCutting = source.GetParameter(DependedParameters.MeleeAttackCutting) * 2f;
                    hit.DamageCrushing = source.GetParameter(DependedParameters.MeleeAttackCrushing) * 2f; 
                    hit.DamageStabbing = source.GetParameter(DependedParameters.MeleeAttackStabbing) * 2f;
                    hit.DamageStopping = source.GetParameter(DependedParameters.MeleeAttackStopping) * 2f;
                    hit.DamagePoison = source.GetParameter(DependedParameters.MeleeAttackPoison);
                    break;
                case UnitActionTypes.SimpleAttackBow:
                case UnitActionTypes.SimpleAttackCrossbow:
                    // Bow and crossbow read the range parameters instead of the melee ones.
                    hit.DamageCutting = source.GetParameter(DependedParameters.RangeAttackCutting);
                    hit.DamageCrushing = source.GetParameter(DependedParameters.RangeAttackCrushing);
                    hit.DamageStabbing =  source.GetParameter(DependedParameters.RangeAttackStabbing);
                    hit.DamageStopping = source.GetParameter(DependedParameters.RangeAttackStopping);
                    hit.DamagePoison = source.GetParameter(DependedParameters.RangeAttackPoison);
                    break;
                default:
                    // Any other action type leaves all damage values at zero.
                    Debug.LogWarning("[Hit] Wrong Action");
                    break;
            }
            return hit;
        }
    }
}
