/*
 * On click, starts a new world from the world GameObject set in BootConfig.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class StartGameButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            Logic.StartNewWorld(BootConfig.I.World.WorldGameObject);
        }
    }
}
