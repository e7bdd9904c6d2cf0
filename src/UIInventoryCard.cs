/*
 * One inventory slot card with a fluent setup API: each setter returns the card, so calls chain as
 * in Init(config).SetCount(n).SetOnClick(...). Reset returns the card to a blank state by removing
 * click handlers from both buttons and hiding count, selection, progress and the info button.
 * Cards are reused through UIInventoryCardPool.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIInventoryCard : MonoBehaviour
    {
        public GameObject Selection;
        public TMP_Text Count;
        public TMP_Text Name;
        public Image Icon;
        public UIButton MainButton;
        public Button InfoButton;
        public GameObject Progress;
        public RectTransform ProgressFiller;

        public InventoryItemConfig Config { get; private set; }

        public UIInventoryCard Init(InventoryItemConfig itemConfig)
        {
            Config = itemConfig;
            
            Icon.sprite = Config.Icon;
            Name.text = Config.name.Localize();
            
            return this;
        }

        public UIInventoryCard Reset()
        {
            // OnDispose drops every OnClick subscriber, so handlers from a previous use do not
            // fire on the reused card.
            MainButton.OnDispose();
            InfoButton.onClick.RemoveAllListeners();
            Count.text = "";
            Selection.SetActive(false);
            Progress.SetActive(false);
            InfoButton.gameObject.SetActive(false);
            
            return this;
        }

        public UIInventoryCard SetCount(int count)
        {
            Count.text = count.ToShortNotation();
            
            return this;
        }

        /// <summary>
        /// Handlers add up: each call adds one more subscriber until Reset.
        /// </summary>
        public UIInventoryCard SetOnClick(Action onClick)
        {
            MainButton.OnClick += onClick;
            
            return this;
        }

        public UIInventoryCard SetOnInfoClick(Action onClick)
        {
            InfoButton.onClick.AddListener(() =>
            {
                onClick?.Invoke();
            });
            
            InfoButton.gameObject.SetActive(true);
            
            return this;
        }

        public UIInventoryCard SetSelection(bool active)
        {
            Selection.SetActive(active);
            
            return this;
        }

        public UIInventoryCard SetProgress(float value)
        {
            Progress.SetActive(true);
            // The value scales the filler horizontally, so 0.5 fills half the bar.
            ProgressFiller.localScale = new Vector3(value, 1, 1);

            return this;
        }
    }
}
