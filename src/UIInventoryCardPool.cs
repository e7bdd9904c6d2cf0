/*
 * Recycles inventory cards. Get reuses a queued card, resetting and reinitialising it under the
 * given container, or instantiates a new one when the queue is empty; Return only reparents the
 * card to PoolContainer and queues it, so clearing happens on the next Get.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIInventoryCardPool : MonoBehaviour
    {
        public UIInventoryCard Prefab;
        public Transform PoolContainer;

        private Queue<UIInventoryCard> _pool = new Queue<UIInventoryCard>();

        public UIInventoryCard Get(InventoryItemConfig itemConfig, Transform container)
        {
            if (_pool.Count == 0)
            {
                return Instantiate(Prefab, container).Init(itemConfig);
            }
            
            var cardInstance = _pool.Dequeue();
            cardInstance.Reset().Init(itemConfig).transform.SetParent(container);
            
            return cardInstance;
        }

        public void Return(UIInventoryCard cardInstance)
        {
            cardInstance.transform.SetParent(PoolContainer);
            _pool.Enqueue(cardInstance);
        }
    }
}
