/*
 * Every frame, shows the shop locker object while the shop listener is not yet initialized and
 * hides it afterwards.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class TownShopUI : MonoBehaviour
    {
        public GameObject ShopLocker;

        private void Update()
        {
            ShopLocker.SetActive(Logic.Shop.Listener.Initialized == false);
        }
    }
}
