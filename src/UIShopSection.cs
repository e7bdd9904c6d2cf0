/*
 * On each enable, destroys the existing item plates in Container and creates a fresh UIShopItem
 * for every consumable product in IapShopRoster.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIShopSection : MonoBehaviour
    {
        public UIShopItem ItemPrefab;
        public Transform Container;
        
        private void OnEnable()
        {
            foreach (var oldPlate in Container.GetComponentsInChildren<UIShopItem>())
            {
                Destroy(oldPlate.gameObject);
            }

            foreach (var productData in IapShopRoster.I.ConsumableIapProducts)
            {
                Instantiate(ItemPrefab, Container).Init(productData);
            }
        }
    }
}
