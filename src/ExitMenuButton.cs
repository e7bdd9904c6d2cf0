/*
 * On click, shows the loading screen, disposes the current world and then opens the main menu
 * screen, in that order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class ExitMenuButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            Logic.UI.UIScreenManager.ShowLoading("Loading...");
            
            Logic.DisposeCurrentWorld();
            UIScreenManager.I.Show(UIScreenPrefabs.I.MainMenu);
        }
    }
}
