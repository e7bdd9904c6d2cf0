/*
 * Mirrors the world's DialogController on screen: on enable and on every OnChanges event it
 * destroys the previous answer buttons, then shows either the answer list or the current phrase.
 * Answers take precedence over the phrase when both are set. Answer buttons are made from a prefab
 * and tracked in _answers so the next refresh can remove them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIDialog : MonoBehaviour
    {
        public TMP_Text PhraseText;
        public TMP_Text NameText;
        public UIDialogAnswerButton UIDialogAnswerButtonPrefab;
        public Transform AnswersContainer;

        private readonly List<UIDialogAnswerButton> _answers = new List<UIDialogAnswerButton>();

        private DialogController DialogController => Logic.WorldController.DialogController;

        /// <summary>
        /// The instance subscribed to in OnEnable, kept so OnDisable unsubscribes from that same
        /// controller even if WorldController.DialogController returns another one later.
        /// </summary>
        private DialogController _listenedController;

        public void OnEnable()
        {
            _listenedController = DialogController;
            _listenedController.OnChanges += OnChanges;
            
            // Drawing once here shows the current state without waiting for the first change
            // event.
            OnChanges();
        }

        public void OnDisable()
        {
            _listenedController.OnChanges -= OnChanges;
        }

        private void OnChanges()
        {
            foreach (UIDialogAnswerButton answer in _answers)
            {
                Destroy(answer.gameObject);
            }
            
            _answers.Clear();

            // Outside a dialog the old buttons are cleared and nothing new is shown.
            if (DialogController.InProcess == false)
            {
                return;
            }

            if (DialogController.CurrentAnswers != null)
            {
                ShowAnswers(
                    DialogController.CurrentAnswers,
                    DialogController.CurrentPlayer,
                    DialogController.CurrentNpc);
                
                return;
            }

            if (DialogController.CurrentPhrase != null)
            {
                ShowPhrase(
                    DialogController.CurrentPhrase,
                    DialogController.CurrentPlayer,
                    DialogController.CurrentNpc);
            }
        }

        private void ShowAnswers(DialogAnswer[] dialogAnswers, UnitState player, UnitState npc)
        {
            NameText.gameObject.SetActive(false);
            PhraseText.gameObject.SetActive(false);

            // An empty answer list ends the dialog right away.
            if (dialogAnswers.Length == 0)
            {
                Logic.WorldController.DialogController.Reset();
            }

            
            foreach (DialogAnswer dialogAnswer in dialogAnswers)
            {
                // An answer with no text key is applied automatically: its result runs, the dialog
                // is reset and no further buttons are made.
                if (string.IsNullOrEmpty(dialogAnswer.TextKey))
                {
                    dialogAnswer.Result.ApplyResult(player, npc);
                    Logic.WorldController.DialogController.Reset();
                    return;
                }
                
                var ui = Instantiate(UIDialogAnswerButtonPrefab, AnswersContainer);
                ui.Init(dialogAnswer, player, npc);
                _answers.Add(ui);
            }
        }

        private void ShowPhrase(DialogPhrase dialogPhrase, UnitState player, UnitState npc)
        {
            NameText.gameObject.SetActive(true);
            PhraseText.gameObject.SetActive(true);

            // The speaker name depends on whether the phrase belongs to the player or the NPC;
            // both name and text go through Localize.
            NameText.text = (dialogPhrase.Player ? player.Name : npc.Name).Localize();
            PhraseText.text = dialogPhrase.TextKeyWithCategory.Localize();
        }
    }
}
