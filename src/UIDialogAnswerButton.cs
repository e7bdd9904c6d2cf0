/*
 * Shows one localized dialog answer; clicking applies the answer's result to player and NPC,
 * resets the dialog controller and, when the result names a next dialog, starts it with the same
 * NPC.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIDialogAnswerButton : MonoBehaviour
    {
        public TMP_Text PhraseText;
        public Button Button;

        public void Init(DialogAnswer dialogAnswer, UnitState player, UnitState npc)
        {
            PhraseText.text = dialogAnswer.TextKeyWithCategory.Localize();
            
            Button.onClick.AddListener(() =>
            {
                dialogAnswer.Result.ApplyResult(player, npc);
                // Reset comes before StartDialog so the next dialog begins from a cleared
                // controller.
                Logic.WorldController.DialogController.Reset();

                if (dialogAnswer.Result.NextDialog != null)
                {
                    Logic.WorldController.DialogController.StartDialog(dialogAnswer.Result.NextDialog, npc);
                }
            });
        }
    }
}
