/*
 * Lists the player's inventory as pooled cards and rebuilds the whole list whenever equipment or
 * container contents change. Each rebuild updates the weight label, returns the current cards to
 * the pool, then takes one card per stack; equipment stacks also show item health and whether they
 * are equipped.
 */
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIPlayerInventory : MonoBehaviour
    {
        public UIInventorySizeLabel UIInventorySizeLabel;
        public RectTransform Container;

        private UnitState Player => Logic.WorldController.PlayerUnitController.UnitState;

        private void OnEnable()
        {
            Player.OnEquipmentChanged += RespawnCards;
            Player.ContainerData.OnChanged += RespawnCards;
            
            RespawnCards();
        }

        private void OnDisable()
        {
            Player.OnEquipmentChanged -= RespawnCards;
            Player.ContainerData.OnChanged -= RespawnCards;
            
            // Disabling also gives the cards back to the pool.
            Clear();
        }

        private void RespawnCards()
        {
            UIInventorySizeLabel.Init(Player);
            
            Clear();
            
            foreach (var item in Player.ContainerData.GetInventory())
            {
                var card = Logic.UI.CardPool.Get(item.ItemConfig, Container);
                // Clicking uses the item on the player; the info button opens the item info dialog
                // for that stack.
                card.SetCount(item.Count).SetOnClick(() => OnCardClick(item)).SetOnInfoClick(() => UIDialogManager.I.ShowItemInfo(item, Player));

                if (item.ItemConfig is HumanoidEquipConfig equipConfig)
                {
                    card.SetProgress(Player.GetEquipNormalizedHealth(equipConfig)).SetSelection(Player.IsEquipped(equipConfig));
                }
            }
        }

        private void OnCardClick(InventoryItemStack inventoryItemStack)
        {
            inventoryItemStack.ItemConfig.TryUseByUnit(Player);
        }

        private void Clear()
        {
            foreach (var cardInstance in Container.GetComponentsInChildren<UIInventoryCard>())
            {
                Logic.UI.CardPool.Return(cardInstance);
            }
        }
    }
}
