/*
 * Tab-style switching between shop sections: one ShopSectionButton is active at a time, showing
 * its Container and shifting its View 50 units right. Enabling rewires every button and opens the
 * section returned by GetRandom.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class ShopSectionButton : MonoBehaviour
    {
        public Button Button;
        public Transform Container;
        public Transform View;
        
        public void SetActive(bool active)
        {
            Container.gameObject.SetActive(active);
            
            View.localPosition = active ? Vector3.right * 50f : Vector3.zero; 
        }
    }
    
    public class ShopSectionSelector : MonoBehaviour
    {
        public ShopSectionButton[] Buttons;
        private ShopSectionButton _current;

        private void OnEnable()
        {
            foreach (var button in Buttons)
            {
                button.SetActive(false);
                
                // Clearing first keeps listeners from piling up across repeated enables.
                button.Button.onClick.RemoveAllListeners();
                
                // Each iteration's button is captured separately, so every listener selects its
                // own section.
                button.Button.onClick.AddListener(() =>
                {
                    _current = button;
                    Recalculate();
                });
            }

            _current = Buttons.GetRandom();
            
            Recalculate();
        }

        private void Recalculate()
        {
            foreach (var button in Buttons)
            {
                button.SetActive(false);
            }
            
            _current.SetActive(true);
        }
    }
}
