/*
 * Testing menu that redraws its buttons from a small state machine. The menu state leads to the
 * teleport or time screens; the teleport screen lists the world's teleport points, and the time
 * screen adds fixed amounts to the world clock. Every redraw destroys the previous buttons before
 * adding new ones under this transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UITesting : MonoBehaviour
    {
        public UITestOptionButton ButtonPrefab;
        /// <summary>
        /// Starts at the enum's default value and keeps its value across disable, so enabling again
        /// redraws the last screen.
        /// </summary>
        private UITestingStates _currentState;
        private List<UITestOptionButton> _buttons = new List<UITestOptionButton>();

        private void OnEnable()
        {
            Redraw();
        }

        private void Redraw()
        {
            foreach (var button in _buttons)
            {
                Destroy(button.gameObject);
            }
            
            _buttons.Clear();

            switch (_currentState)
            {
                case UITestingStates.Menu:

                    AddButton(UITestingStates.Teleport.ToString(), () =>
                    {
                        SwitchState(UITestingStates.Teleport);
                    });
                    
                    AddButton(UITestingStates.Time.ToString(), () =>
                    {
                        SwitchState(UITestingStates.Time);
                    });
                    
                    break;
                
                case UITestingStates.Teleport:

                    foreach (var teleportPoint in Logic.CurrentWorldGameObject.TeleportPoints)
                    {
                        AddButton(teleportPoint.name, () =>
                        {
                            // Each lambda captures its own teleportPoint, so every button sends
                            // the player to its own point before returning to the menu.
                            Logic.GameState.World.PlayerUnit.Position = teleportPoint.position;
                            SwitchState(UITestingStates.Menu);
                        });
                    }
                    
                    break;
                
                case UITestingStates.Time:
                    
                    AddButton("Add +5 min", () =>
                    {
                        // 300, 600 and 900 match the 5, 10 and 15 minute labels at 60 units per
                        // minute. The screen stays on Time, so amounts can be added repeatedly.
                        Logic.GameState.World.CurrentTime += 300;
                    }); 
                    
                    AddButton("Add +10 min", () =>
                    {
                        Logic.GameState.World.CurrentTime += 600;
                    });
                    
                    AddButton("Add +15 min", () =>
                    {
                        Logic.GameState.World.CurrentTime += 900;
                    });

                    break;
                default:
                    // Any state without a case here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SwitchState(UITestingStates state)
        {
            _currentState = state;
            Redraw();
        }

        private void AddButton(string name, Action onClick)
        {
            _buttons.Add(Instantiate(ButtonPrefab, transform).Init(name, onClick));
        }
    }
}
