/*
 * Draws a screen-space label that follows a building in the world and shows its name and a status
 * line. Init stores the view and looks up the matching BuildingState. Update then reads both every
 * frame to move the label onto the building's projected position and to choose the status text.
 * Clicking a marketplace icon opens the market screen on top of the current screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class BuildingIconUI : MonoBehaviour, IPointerClickHandler
    {
        public TMP_Text Name;
        public TMP_Text Progress;

        private BuildingView _view;
        private BuildingState _state;

        public void Init(BuildingView view)
        {
            _view = view;
            // Update reads _view and _state every frame, so Init has to run before the first
            // Update.
            _state = Logic.GameState.Town.GetBuilding(view.Config);

            Name.text = _view.Config.name.Localize();
        }

        private void Update()
        {
            // With no main camera the frame is skipped, and the label keeps its last position and
            // text.
            if (Camera.main == null) return;
            var screenPos = Camera.main.WorldToScreenPoint(_view.transform.position);
            transform.position = screenPos;

            // Warehouses show used weight over capacity, for example "12 / 50". Working buildings
            // show the time left until production ends, and all other buildings show a localized
            // stopped text.
            if (_state.Config.Type == BuildingTypes.Warehouse)
            {
                Progress.text = $"{_state.ContainerData.InventoryWeight} / {_state.ContainerData.MaxContainerWeight}";
            }
            else if (_state.CanWork)
            {
                var time = _state.EndProductionTime - Logic.GameState.Now;
                Progress.text = $"{time.ConvertToString()}";
            }
            else Progress.text = $"{"Stopped".Localize()}";
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_state.Config.Type == BuildingTypes.Marketplace)
            {
                // The warehouse is the player's side of the trade. The back action pops this
                // pushed screen, which brings back the screen below it.
                UITrading.InitParams(Logic.GameState.Town.Warehouse.ContainerData, Logic.GameState.Town.Marketplace.ContainerData,
                    UIScreenManager.I.CloseCurrent);
                UIScreenManager.I.ShowNext(UIScreenPrefabs.I.Market);
            }
        }
    }
}
