using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public struct UIScreenPrefabs
    {
        public RectTransform MainMenu;
        public RectTransform PlayerController;
        public RectTransform Inventory;
        public RectTransform Market;
        public RectTransform PlayerTrading;
        public RectTransform Pause;
        public RectTransform Death;
        public RectTransform Settings;
        public RectTransform Dialog;
        public RectTransform Shop;

        /// <summary>
        /// A struct, so each access returns a copy of the prefab set read from Logic.UI.
        /// </summary>
        public static UIScreenPrefabs I => Logic.UI.ScreenPrefabs;
    }

    public class UI : MonoBehaviour
    {
        public UIScreenPrefabs ScreenPrefabs;
        public UIScreenManager UIScreenManager;
        public UIDialogManager UIDialogManager;
        public UINotification UINotification;
        public UIInventoryCardPool CardPool;
    }
}
