/*
 * Feeds a unit's state into its animator. Init binds to the unit state from the object view, hands
 * the animator to an optional dialog animation, replays the fatal-hit trigger for units already
 * dead, and forwards the state's animation triggers. Each frame, Update sets a smoothed,
 * normalised forward speed and a numeric move state chosen from the surface, the fighting state
 * and the attack equipment.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UnitAnimation : ObjectViewComponent
    {
        public Animator Animator;
        public DialogAnimation DialogAnimation;
        UnitState _unitState;

        void SendEvent()
        {
        }

        void WeaponSwitch()
        {
        }

        void Shoot()
        {
        }

        protected override void Init()
        {
            _unitState = this.ObjectView.VisibleObjectState as UnitState;
            if (DialogAnimation != null)
            {
                DialogAnimation.Init(_unitState, Animator);
            }

            // A unit that is already dead at Init plays the trigger of its first fatal-hit action,
            // so the view matches its state instead of starting from the default animation.
            if (_unitState.IsDead)
            {
                var actionContainer = _unitState.UnitConfig.ActionsConfig.ActionsDictionary[UnitActionTypes.FatalHit].First();
                OnAnimation(actionContainer.Data.AnimatorTrigger);
                StartCoroutine(AnimatorRewind());
            }

            _unitState.OnAnimation += OnAnimation;
        }

        /// <summary>
        /// Waits until the end of the frame, after the trigger has been set, then advances the
        /// animator five seconds in one step so the triggered animation is already far along.
        /// </summary>
        IEnumerator AnimatorRewind()
        {
            yield return new WaitForEndOfFrame();
            Animator.Update(5);
        }

        protected override void OnDispose()
        {
            // Null when Init never ran, so there is nothing to unsubscribe.
            if (_unitState == null)
                return;
            _unitState.OnAnimation -= OnAnimation;
        }

        /// <summary>
        /// Local-space velocity smoothed across frames.
        /// </summary>
        Vector3 _currentVelocity;

        void Update()
        {
            UpdateForward();
            UpdateMoveState();
        }

        private void UpdateForward()
        {
            var localVelocity = transform.InverseTransformDirection(_unitState.Velocity);
            var main = _unitState.UnitConfig.MainMovementSpeed;
            // Lerping by five times delta time approaches the target velocity gradually, about a
            // twelfth of the gap per frame at 60 fps.
            _currentVelocity = Vector3.Lerp(_currentVelocity, localVelocity, Time.deltaTime * 5);
            // Forward speed is clamped to the main movement speed and divided by it, giving -1 to
            // 1; for example, main 4 with smoothed z 6 gives 1, and z -2 gives -0.5.
            var forward = Mathf.Clamp(_currentVelocity.z, -main, main) / main;
            Animator.SetFloat(AnimatorKeys.Forward, forward);
        }

        void UpdateMoveState()
        {
            // Move state codes: 0 idle on ground, 7 fighting with no attack equipment, 1 one hand,
            // 3 two hand, 4 bow, 5 crossbow, 2 in air, 6 on or under water; unlisted cases stay 0.
            var moveState = 0f;
            switch (_unitState.PhysicSurfaceType)
            {
                case PhysicSurfaceTypes.OnGround:
                {
                    switch (_unitState.FightingState)
                    {
                        case UnitFightingStates.Idle:
                        {
                            moveState = 0;
                            break;
                        }
                        default:
                        {
                            switch (_unitState.GetActiveEquipTypeForAttack())
                            {
                                case EquipType.None:
                                    moveState = 7;
                                    break;
                                case EquipType.OneHand:
                                    moveState = 1;
                                    break;
                                case EquipType.TwoHand:
                                    moveState = 3;
                                    break;
                                case EquipType.Spear:
                                    throw new System.Exception("Add New Animations!!!");
                                case EquipType.Daggers:
                                    throw new System.Exception("Add New Animations!!!");
                                case EquipType.Bow:
                                    moveState = 4;
                                    break;
                                case EquipType.CrossBow:
                                    moveState = 5;
                                    break;
                            }

                            break;
                        }
                    }

                    break;
                }
                case PhysicSurfaceTypes.InAir:
                    moveState = 2;
                    break;
                case PhysicSurfaceTypes.OnWater:
                    moveState = 6;
                    break;
                case PhysicSurfaceTypes.UnderWater:
                    moveState = 6;
                    break;
            }

            Animator.SetFloat(AnimatorKeys.MoveState, moveState);
        }

        /// <summary>
        /// Also the handler for the unit state's OnAnimation event, which passes the trigger name.
        /// </summary>
        void OnAnimation(string trigger)
        {
            Animator.SetTrigger(trigger);
        }
    }
}
