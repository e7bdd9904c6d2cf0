/*
 * Keeps a unit's animator and optional face animation in step with the dialog controller. Init
 * subscribes to the controller's change event and applies the current state at once. OnChanges
 * turns the dialog animator layer on when this unit becomes the dialog's player or NPC and off
 * when the dialog ends. It switches between talk and idle depending on whether this unit is the
 * focus of a current phrase. While in a dialog, Update advances the animator and face animation
 * manually on unscaled time.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class DialogAnimation : MonoBehaviour
    {
        public BaseFaceAnimation BaseFaceAnimation;
        DialogController DialogController => Logic.WorldController.DialogController;

        UnitState _unitState;
        Animator _animator;
        /// <summary>
        /// True from the moment this unit joins a dialog until the controller reports the dialog is
        /// over.
        /// </summary>
        bool _inProcess;

        public void Init(UnitState unitState, Animator animator)
        {
            _animator = animator;
            _unitState = unitState;
            DialogController.OnChanges += OnChanges;
            OnChanges();
        }

        public void OnDisable()
        {
            DialogController.OnChanges -= OnChanges;
        }

        void OnChanges()
        {
            // Already in the dialog, so only an end of dialog or a change of speaker matters here.
            if (_inProcess)
            {
                if (!DialogController.InProcess)
                {
                    _animator.SetLayerWeight(AnimatorKeys.DialogLayer, 0);
                    _inProcess = false;
                    StopTalk();
                }
                else
                {
                    if (DialogController.CurrentPhrase != null && DialogController.CurrentFocusUnit == _unitState)
                    {
                        StartTalk();
                    }
                    else
                    {
                        StopTalk();
                    }
                }
            }
            else
            {
                // Joining requires a running dialog in which this unit is the player or the NPC;
                // other units stay untouched.
                if (DialogController.InProcess)
                {
                    if (DialogController.CurrentPlayer == _unitState || DialogController.CurrentNpc == _unitState)
                    {
                        _animator.SetLayerWeight(AnimatorKeys.DialogLayer, 1);
                        _inProcess = true;

                        if (DialogController.CurrentPhrase != null && DialogController.CurrentFocusUnit == _unitState)
                        {
                            StartTalk();
                        }
                        else
                        {
                            StopTalk();
                        }
                    }
                }
            }
        }

        void Update()
        {
            if (!_inProcess)
                return;
            
            // The manual update on unscaled time keeps the dialog layer advancing even when the
            // time scale is zero.
            _animator.Update(Time.unscaledDeltaTime);
            if (BaseFaceAnimation != null) 
                BaseFaceAnimation.ManualUpdate(Time.unscaledDeltaTime);
        }

        void StartTalk()
        {
            // Picks a random trigger from the talk set each time a phrase starts.
            _animator.SetTrigger(AnimatorKeys.DialogTalks.GetRandom());
            if (BaseFaceAnimation != null)
                BaseFaceAnimation.StartTalk();
        }

        void StopTalk()
        {
            _animator.SetTrigger(AnimatorKeys.DialogIdle);
            if (BaseFaceAnimation != null)
                BaseFaceAnimation.Stop();
        }
    }
}
