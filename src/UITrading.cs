/*
 * Runs a trading screen between two containers, which callers set through static InitParams before
 * the screen is enabled. On enable it wires the back, balance and confirm buttons and fills both
 * UITradingContainer panels. It also refreshes the buttons whenever either selection changes.
 * Unless the other container is in free mode, both selections must have equal total cost before
 * Confirm appears. A trade changes the containers only when both of them accept their deltas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class UITrading : MonoBehaviour
    {
        public UITradingContainer My;
        public UITradingContainer Others;
        public Button Back;
        public Button Confirm;
        public Button Balance;
        public TMP_Text Operation;

        /// <summary>
        /// Static so they can be set before the screen prefab is instantiated; every instance reads
        /// the same values.
        /// </summary>
        private static ContainerData _myContainerData;
        private static ContainerData _otherContainerData;
        private static Action _onBackAction;

        public static void InitParams(ContainerData my, ContainerData other, Action onBackAction)
        {
            _myContainerData = my;
            _otherContainerData = other;
            _onBackAction = onBackAction;
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            // Without both containers no button is wired and the panels stay empty.
            if (_myContainerData == null || _otherContainerData == null) return;

            Back.onClick.AddListener(() => _onBackAction?.Invoke());

            Balance.onClick.AddListener(() =>
            {
                var delta = Others.SelectedItems.GetTotalCost() - My.SelectedItems.GetTotalCost();
                if (delta > 0) My.TrySelectAdditionalGold(delta);
                else Others.TrySelectAdditionalGold(-delta);
                UpdateButtons();
            });

            Confirm.onClick.AddListener(() =>
            {
                // Each side's delta combines the other side's selection with its own, using
                // opposite ToStacks flags, so the two deltas mirror each other.
                var myDelta = Others.SelectedItems.ToStacks(false).Combine(My.SelectedItems.ToStacks(true)).ToArray();
                var othersDelta = Others.SelectedItems.ToStacks(true).Combine(My.SelectedItems.ToStacks(false)).ToArray();

                // Both containers are checked before either is modified; with &&, a failure on my
                // side skips the second check, so only one notice appears.
                if (ContainerCheck(My.ContainerData, myDelta)
                    && ContainerCheck(Others.ContainerData, othersDelta))
                {
                    My.ContainerData.TryModify(myDelta, true);
                    Others.ContainerData.TryModify(othersDelta, true);
                }

                // Rebuilding from the containers also starts fresh, empty selections, whether or
                // not the trade went through.
                Reinit();
                UpdateButtons();
            });

            Reinit();

            // Subscribed after the first Reinit, so the first button update is done by the
            // explicit call below.
            My.OnSelectionChanged += UpdateButtons;
            Others.OnSelectionChanged += UpdateButtons;

            UpdateButtons();
        }

        public void Reinit()
        {
            My.Init(_myContainerData);
            Others.Init(_otherContainerData);
        }

        private void UpdateButtons()
        {
            // Three states: nothing selected hides both buttons; unequal totals against a non-free
            // container show only Balance; otherwise only Confirm shows.
            if (My.SelectedItems.Count == 0 && Others.SelectedItems.Count == 0)
            {
                Confirm.gameObject.SetActive(false);
                Balance.gameObject.SetActive(false);
                Operation.text = "NeedSelectItems".Localize();
            }
            else if (Others.ContainerData.Container.FreeMode == false
                     && My.SelectedItems.GetTotalCost() != Others.SelectedItems.GetTotalCost())
            {
                Confirm.gameObject.SetActive(false);
                Balance.gameObject.SetActive(true);
                Operation.text = "NeedBalanceItems".Localize();
            }
            else
            {
                Confirm.gameObject.SetActive(true);
                Balance.gameObject.SetActive(false);
                Operation.text = "NeedConfirmItems".Localize();
            }
        }

        /// <summary>
        /// Returns true only for Successfully. Any other result shows the localized container name
        /// with the localized, upper-cased result name and returns false.
        /// </summary>
        internal static bool ContainerCheck(ContainerData containerData, IEnumerable<InventoryItemStack> delta)
        {
            var result = containerData.CanModify(delta);
            if (result == ContainerModifyResult.Successfully) return true;
            Logic.UI.UINotification.Show(containerData.Container.Name.Localize() + " " + result.ToString().Localize().ToUpper());
            return false;
        }
    }
}
