/*
 * Runs the in-world UI as a state machine: one mode decides which screen is shown and whether game
 * controls take input. Assigning a new mode updates the control flag and replaces the whole screen
 * stack with that mode's screen. Assigning the same mode again does nothing. Update first checks
 * dialog and death state, then reads Tab and Cancel according to the mode. Container events from
 * the player unit switch to trading. OnEnable registers the static instance and the container
 * handler, and OnDisable removes the handler and shows the main menu.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class WorldUIController : MonoBehaviour
    {
        /// <summary>
        /// Backing field; writing it directly skips the control and screen updates done by the
        /// setter.
        /// </summary>
        private WorldUIModes _currentMode;

        /// <summary>
        /// Set on each enable; the back actions handed to the trading screen go through it.
        /// </summary>
        public static WorldUIController I { get; private set; }

        public WorldUIModes CurrentMode
        {
            get => _currentMode;
            set
            {
                if (_currentMode == value) return;
                _currentMode = value;
                // Game controls take input only in PlayerController mode; every other mode turns
                // them off.
                Logic.UserInput.GameControllerEnable = _currentMode == WorldUIModes.PlayerController;
                ShowCurrentScreen();
            }
        }

        private void OnEnable()
        {
            I = this;
            // The mode field is set back to None, so this assignment always runs the setter and
            // shows the first screen, also when enabled again.
            _currentMode = WorldUIModes.None;
            CurrentMode = WorldUIModes.PlayerController;
            // Removed again in OnDisable, so a disabled controller stops receiving container
            // events.
            Logic.WorldController.PlayerUnitController.OnContainerOpened += OnContainerOpened;
        }

        private void OnContainerOpened(ContainerData containerData)
        {
            // Containers opened while another screen is up are ignored.
            if (CurrentMode != WorldUIModes.PlayerController) return;
            // The player's container is the first side of the trade, and the back action returns
            // to player control.
            UITrading.InitParams(Logic.WorldController.PlayerUnitController.UnitState.ContainerData, containerData, () =>
            {
                I.CurrentMode = WorldUIModes.PlayerController;
            });
            CurrentMode = WorldUIModes.Trading;
        }

        private void OnDisable()
        {
            Logic.WorldController.PlayerUnitController.OnContainerOpened -= OnContainerOpened;
            // Game controls stay off once the world UI is disabled.
            Logic.UserInput.GameControllerEnable = false;
            UIScreenManager.I.Show(UIScreenPrefabs.I.MainMenu);
        }

        private void ShowCurrentScreen()
        {
            // Default screen: None and any mode not listed below get the player controller screen.
            var screen = UIScreenPrefabs.I.PlayerController;
            switch (CurrentMode)
            {
                case WorldUIModes.PlayerController: screen = UIScreenPrefabs.I.PlayerController; break;
                case WorldUIModes.Inventory: screen = UIScreenPrefabs.I.Inventory; break;
                case WorldUIModes.Death: screen = UIScreenPrefabs.I.Death; break;
                case WorldUIModes.Pause: screen = UIScreenPrefabs.I.Pause; break;
                case WorldUIModes.Settings: screen = UIScreenPrefabs.I.Settings; break;
                case WorldUIModes.Dialog: screen = UIScreenPrefabs.I.Dialog; break;
                case WorldUIModes.Trading: screen = UIScreenPrefabs.I.PlayerTrading; break;
            }

            // Show clears the stack, so each mode starts a new stack holding one screen.
            UIScreenManager.I.Show(screen);
        }

        private void Update()
        {
            // Death is checked after dialog, so a dead player in a dialog ends the frame in Death
            // mode.
            if (Logic.WorldController.DialogController.InProcess) CurrentMode = WorldUIModes.Dialog;
            if (CurrentMode != WorldUIModes.Death && Logic.WorldController.PlayerUnitController.UnitState.IsDead) CurrentMode = WorldUIModes.Death;
            switch (CurrentMode)
            {
                // A None mode is turned into player control the first time Update sees it.
                case WorldUIModes.None: CurrentMode = WorldUIModes.PlayerController; break;
                case WorldUIModes.PlayerController:
                    // Next to a building, Tab opens trading with that building's container;
                    // elsewhere it opens the inventory.
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Tab))
                    {
                        if (UIBuildingAction.CurrentBuilding != null)
                        {
                            var playerContainer = Logic.WorldController.PlayerUnitController.UnitState.ContainerData;
                            var buildingContainer = Logic.GameState.Town.GetBuilding(UIBuildingAction.CurrentBuilding).ContainerData;
                            UITrading.InitParams(playerContainer, buildingContainer, () =>
                            {
                                I.CurrentMode = WorldUIModes.PlayerController;
                            });
                            CurrentMode = WorldUIModes.Trading;
                        }
                        else CurrentMode = WorldUIModes.Inventory;
                    }

                    // Both buttons are read in the same pass, so Tab and Cancel together end in
                    // Pause.
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Cancel)) CurrentMode = WorldUIModes.Pause;
                    break;
                case WorldUIModes.Inventory:
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Cancel)) CurrentMode = WorldUIModes.PlayerController;
                    break;
                case WorldUIModes.Trading:
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Cancel)) CurrentMode = WorldUIModes.PlayerController;
                    break;
                // Death mode ends only when the unit is alive again; no input is read here.
                case WorldUIModes.Death:
                    if (Logic.WorldController.PlayerUnitController.UnitState.IsDead == false) CurrentMode = WorldUIModes.PlayerController;
                    break;
                case WorldUIModes.Pause:
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Cancel)) CurrentMode = WorldUIModes.PlayerController;
                    // Cancel is read before Tab, so pressing both in one frame ends in Settings.
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Tab)) CurrentMode = WorldUIModes.Settings;
                    break;
                case WorldUIModes.Settings:
                    if (Logic.UserInput.TakePressedButton(ButtonTypes.Cancel)) CurrentMode = WorldUIModes.Pause;
                    break;
                case WorldUIModes.Dialog:
                    // Goes back to player control as soon as the dialog is no longer in process.
                    if (Logic.WorldController.DialogController.InProcess == false) CurrentMode = WorldUIModes.PlayerController;
                    break;
            }
        }
    }
}
