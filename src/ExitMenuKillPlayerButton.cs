/*
 * Leaves to the main menu like the plain exit button, but first sets the player's current health
 * to zero and marks the player as in the air.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class ExitMenuKillPlayerButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            Logic.UI.UIScreenManager.ShowLoading("Loading...");
            
            // These writes come before the world is disposed, so disposal sees the changed player
            // state.
            Logic.GameState.World.PlayerUnit.SetParameter(SpecificParameters.CurrentHealth, 0f);
            Logic.GameState.World.PlayerUnit.PhysicSurfaceType = PhysicSurfaceTypes.InAir;
            
            Logic.DisposeCurrentWorld();
            UIScreenManager.I.Show(UIScreenPrefabs.I.MainMenu);
        }
    }
}
