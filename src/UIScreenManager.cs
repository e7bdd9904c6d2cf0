/*
 * Keeps a stack of screen prefabs and shows only the top one, as a single live instance under
 * ScreenContainer. ShowNext pushes, Show replaces the whole stack and CloseCurrent pops. Each of
 * them then calls ShowCurrentScreen, which resets user input, destroys the old instance,
 * instantiates the new top screen and hides the loading overlay.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIScreenManager : MonoBehaviour
    {
        public static UIScreenManager I => Logic.UI.UIScreenManager;

        public Transform ScreenContainer;
        public GameObject LoadingScreen;
        public TMP_Text LoadingScreenText;
        private readonly Stack<RectTransform> _openedScreenPrefabs = new Stack<RectTransform>();

        private RectTransform _currentScreen;
        /// <summary>
        /// Stack.Peek throws on an empty stack, so it is only read after the count check in
        /// ShowCurrentScreen.
        /// </summary>
        private RectTransform CurrentScreenPrefab => _openedScreenPrefabs.Peek();

        public void Reset()
        {
            // Clears the stack without instantiating anything, so the container is left empty.
            if (_currentScreen != null) Destroy(_currentScreen.gameObject);
            _openedScreenPrefabs.Clear();
        }

        public void ShowNext(RectTransform screen)
        {
            _openedScreenPrefabs.Push(screen);
            ShowCurrentScreen();
        }

        public void Show(RectTransform screen)
        {
            // Earlier screens are dropped, so a later CloseCurrent cannot return to them.
            _openedScreenPrefabs.Clear();
            _openedScreenPrefabs.Push(screen);
            ShowCurrentScreen();
        }

        public void CloseCurrent()
        {
            // Pop throws when no screen is open. Popping the last screen destroys the instance,
            // and nothing replaces it.
            _openedScreenPrefabs.Pop();
            ShowCurrentScreen();
        }

        private void ShowCurrentScreen()
        {
            Logic.UserInput.Reset();

            if (_currentScreen != null) Destroy(_currentScreen.gameObject);
            // With an empty stack the old instance is already gone, and the loading overlay keeps
            // its current state.
            if (_openedScreenPrefabs.Count <= 0) return;
            _currentScreen = Instantiate(CurrentScreenPrefab, ScreenContainer);
            HideLoading();
        }

        public async Task ShowLoading(string text = "Loading...")
        {
            LoadingScreen.SetActive(true);
            LoadingScreenText.text = text;
            Debug.Log(text);
            // Yields so the awaiting caller resumes later, giving the overlay a chance to appear
            // before long work continues.
            await Task.Yield();
        }

        public void HideLoading()
        {
            if (LoadingScreen == null) return;
            LoadingScreen.SetActive(false);
        }
    }
}
