/*
 * Builds the reward dialog from the topmost dialog data. It sets the title, takes one pooled
 * inventory card per item stack into the container, and returns the cards to the pool when
 * disabled.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class RewardUI : MonoBehaviour
    {
        public TMP_Text Title;
        public RectTransform RewardContainer;
        public Button OkButton;

        private List<UIInventoryCard> _cards = new();

        private void OnEnable()
        {
            var data = UIDialogManager.I.Current;

            Title.text = data.Text;

            foreach (var stack in data.Items)
            {
                var card = Logic.UI.CardPool.Get(stack.ItemConfig, RewardContainer);
                _cards.Add(card);
                // Clicking a card pushes an item-info dialog for that stack on top of this one,
                // with no unit.
                card.SetCount(stack.Count).SetOnClick(() => UIDialogManager.I.ShowItemInfo(stack));
            }

            // OK pops the topmost dialog, which is this reward dialog.
            OkButton.onClick.AddListener(() => UIDialogManager.I.Close());
        }
        
        private void OnDisable()
        {
            foreach (var card in _cards)
            {
                Logic.UI.CardPool.Return(card);
            }
        }
    }
}
