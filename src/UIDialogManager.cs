/*
 * Keeps a stack of dialog descriptions and shows only the topmost one. Each Show or Close destroys
 * the displayed instance and instantiates the new top's prefab under Container. The data is pushed
 * before the prefab is created, because dialog components read Current while they are being
 * enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIDialogManager : MonoBehaviour
    {
        public static UIDialogManager I => Logic.UI.UIDialogManager;

        public Transform Container;
        public RectTransform RewardDialogPrefab;
        public RectTransform ItemInfoPrefab;

        private readonly List<DialogData> _dialogs = new();

        private RectTransform _currentDialogUI;

        /// <summary>
        /// Null when the stack is empty.
        /// </summary>
        public DialogData Current => _dialogs.LastOrDefault();

        public void ShowReward(IEnumerable<InventoryItemStack> reward, bool inventoryMode)
        {
            var title = inventoryMode ? "RewardInventoryTitle" : "RewardWarehouseTitle";
            Show(new DialogData
            {
                Prefab = RewardDialogPrefab,
                Items = reward,
                Text = title.Localize()
            });
        }

        public void ShowItemInfo(InventoryItemStack stack, UnitState unit = null)
        {
            Show(new DialogData()
            {
                Prefab = ItemInfoPrefab,
                Items = new[] { stack },
                Units = new[] { unit }
            });
        }

        private void Show(DialogData data)
        {
            _dialogs.Add(data);
            RecalculateUI();
        }

        public void Close()
        {
            if (_dialogs.Count > 0)
                _dialogs.Remove(Current);
            RecalculateUI();
        }

        private void RecalculateUI()
        {
            if (_currentDialogUI != null)
            {
                // Destroy is deferred until the end of the frame, so the old dialog briefly exists
                // alongside the new one.
                Destroy(_currentDialogUI.gameObject);
            }

            // With no dialog left the reference stays set, but Unity's null check on destroyed
            // objects makes the next call skip Destroy.
            if (Current == null)
                return;

            _currentDialogUI = Instantiate(Current.Prefab, Container);
        }
    }
}
