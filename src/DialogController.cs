/*
 * Runs one dialog between the player and an NPC. StartDialog turns the two units to face each
 * other on the horizontal plane and starts a coroutine that shows each phrase in turn and then
 * exposes the answers. Reset stops that coroutine, marks once-only dialogs as completed on the NPC
 * and clears the state. Each state change raises OnChanges so listeners can read the Current
 * properties again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Milelix.Rpg
{
    public class DialogController
    {
        public event Action OnChanges;

        public bool InProcess => CurrentDialog != null;

        public DialogConfig CurrentDialog { get; private set; }
        public DialogPhrase CurrentPhrase { get; private set; }
        public DialogAnswer[] CurrentAnswers { get; private set; }

        public UnitState CurrentPlayer => Logic.GameState.World.PlayerUnit;
        public UnitState CurrentNpc { get; private set; }

        private Coroutine _process;

        /// <summary>
        /// Null outside a dialog or before the first phrase; while phrases play, the speaker named
        /// by the phrase's Player flag; once answers are set, the player.
        /// </summary>
        public UnitState CurrentFocusUnit
        {
            get
            {
                if (!InProcess)
                    return null;

                if (CurrentAnswers == null)
                {
                    if (CurrentPhrase == null)
                        return null;
                    return CurrentPhrase.Player ? CurrentPlayer : CurrentNpc;
                }

                return CurrentPlayer;
            }
        }

        public void StartDialog(DialogConfig dialog, UnitState npcUnit)
        {
            CurrentDialog = dialog;
            CurrentNpc = npcUnit;
            CurrentAnswers = null;

            // The vector runs from the NPC to the player with y zeroed, so both units only turn
            // around the vertical axis: the NPC looks along it and the player looks back along its
            // negation.
            var deltaPos = (CurrentPlayer.Position - CurrentNpc.Position);
            deltaPos.y = 0;

            CurrentNpc.Rotation = Quaternion.LookRotation(deltaPos, Vector3.up);
            CurrentPlayer.Rotation = Quaternion.LookRotation(-deltaPos, Vector3.up);
            
            OnChanges?.Invoke();
            _process = CoroutineStarter.I.Execute(Process(dialog, Logic.GameState.World.PlayerUnit, npcUnit));
        }

        public void Reset()
        {
            Debug.Log("Dialog Reset");
            // CurrentDialog is dereferenced here, so Reset may only be called while a dialog is in
            // process.
            if (CurrentDialog.OnlyOnce)
            {
                CurrentNpc.UnitAIData.CompletedDialogsData.Add(CurrentDialog.Id);
            }
            // The phrases of an aborted dialog stop playing.
            if (_process != null)
                CoroutineStarter.I.Break(_process);
            CurrentDialog = null;
            CurrentNpc = null;
            CurrentAnswers = null;
            OnChanges?.Invoke();
        }

        IEnumerator Process(DialogConfig dialog, UnitState player, UnitState npc)
        {
            Debug.Log("Dialog Start Process");
            foreach (var phrase in dialog.Phrases)
            {
                Debug.Log("Dialog Next Phrase");
                CurrentPhrase = phrase;

                OnChanges?.Invoke();

                // Display time is one second per 20 localized characters, clamped to 2..20 s: 100
                // characters give 5 s, 10 characters give 0.5 then 2 s, and 600 characters give 30
                // then 20 s.
                float time = phrase.TextKeyWithCategory.Localize().Length/20.0f;
                time = Mathf.Clamp(time, 2, 20);

                float startTime = Time.unscaledTime;
                float skipTime = startTime + 0.2f;
                float endTime = startTime + time;
                // Waits until endTime, or until Cancel is pressed at least 0.2 s after the phrase
                // began; a press before that does not skip. Unscaled time keeps phrases running
                // while the time scale is zero.
                while ((!Logic.UserInput.TakePressedButton(ButtonTypes.Cancel) || Time.unscaledTime<skipTime) && Time.unscaledTime < endTime)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            Debug.Log("Dialog Answers");
            // The coroutine ends here, but the dialog stays in process until Reset; focus now
            // moves to the player.
            CurrentAnswers = dialog.Answers;
            OnChanges?.Invoke();
        }
    }
}
