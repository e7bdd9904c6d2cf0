/*
 * Shows one side of a trade, with a container's items split into an inventory list and a selected
 * list. Clicking a card moves one item between the two lists. SelectedItems counts the chosen
 * items per config, and ContainerItems is a snapshot of the container taken at Init. UpdateCards
 * matches the pooled cards of both lists to these counts. Every change to the selection goes
 * through UpdateCards, which first raises OnSelectionChanged so the owning screen can refresh its
 * buttons.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class UITradingContainer : MonoBehaviour
    {
        /// <summary>
        /// Counts picked for trade per item; replaced by a new empty dictionary on each Init.
        /// </summary>
        public Dictionary<InventoryItemConfig, int> SelectedItems { get; private set; }
        /// <summary>
        /// Snapshot taken at Init; inventory click handlers use it to cap how many of an item can
        /// be selected.
        /// </summary>
        public Dictionary<InventoryItemConfig, int> ContainerItems { get; private set; }
        public ContainerData ContainerData { get; private set; }
        public TMP_Text Name;
        public Transform InventoryContainer;
        public Transform SelectedContainer;
        public event Action OnSelectionChanged;

        /// <summary>
        /// Cards on display in each list, keyed by item config; an entry goes back to the pool when
        /// its count drops to zero.
        /// </summary>
        private readonly Dictionary<InventoryItemConfig, UIInventoryCard> _inventoryCards = new Dictionary<InventoryItemConfig, UIInventoryCard>();
        private readonly Dictionary<InventoryItemConfig, UIInventoryCard> _selectedCards = new Dictionary<InventoryItemConfig, UIInventoryCard>();
        /// <summary>
        /// Reused buffer for CleanUp, because a dictionary cannot lose entries while it is being
        /// enumerated.
        /// </summary>
        private readonly List<InventoryItemConfig> _removeList = new List<InventoryItemConfig>();

        public void Init(ContainerData containerData)
        {
            // Existing cards are not cleared here; UpdateCards updates or returns them against the
            // new container and empty selection.
            ContainerData = containerData;
            SelectedItems = new Dictionary<InventoryItemConfig, int>();
            ContainerItems = ContainerData.GetInventory().ToDictionary();

            Name.text = ContainerData.Container.Name.Localize();

            UpdateCards();
        }

        public bool TrySelectAdditionalGold(int additionalGold)
        {
            // Adds at most the gold not yet selected. For example, 100 held, 30 already selected
            // and 90 requested give min(70, 90) = 70.
            var balanceDelta = Mathf.Min(ContainerData.GetCount(ConfigRoster.I.GoldCoin) - SelectedItems.GetCount(ConfigRoster.I.GoldCoin), additionalGold);
            // UpdateCards runs on both paths, so listeners are notified even when the gold could
            // not be added.
            if (SelectedItems.TryModify(ConfigRoster.I.GoldCoin, balanceDelta))
            {
                UpdateCards();
                return true;
            }

            UpdateCards();
            return false;
        }

        private void UpdateCards()
        {
            // Raised before any card changes, so handlers already see the new counts.
            OnSelectionChanged?.Invoke();
            foreach (var stack in ContainerData.GetInventory())
            {
                // What stays in the inventory list: for example, 5 held and 2 selected show 3. At
                // zero or below the card returns to the pool.
                var selectedCount = SelectedItems.ContainsKey(stack.ItemConfig) ? SelectedItems[stack.ItemConfig] : 0;
                var inventoryCurrent = stack.Count - selectedCount;

                if (inventoryCurrent <= 0)
                {
                    if (_inventoryCards.ContainsKey(stack.ItemConfig))
                    {
                        Logic.UI.CardPool.Return(_inventoryCards[stack.ItemConfig]);
                        _inventoryCards.Remove(stack.ItemConfig);
                    }
                }
                else if (_inventoryCards.ContainsKey(stack.ItemConfig))
                {
                    _inventoryCards[stack.ItemConfig].SetCount(inventoryCurrent);
                }
                else
                {
                    // The info handler keeps the stack captured when the card was created.
                    var card = Logic.UI.CardPool.Get(stack.ItemConfig, InventoryContainer)
                        .SetCount(inventoryCurrent)
                        .SetOnInfoClick(() => UIDialogManager.I.ShowItemInfo(stack, null))
                        .SetOnClick(() =>
                        {
                            // Stops adding once the selected count reaches the count held in the
                            // snapshot from Init.
                            if (ContainerItems.GetCount(stack.ItemConfig) <= SelectedItems.GetCount(stack.ItemConfig)) return;
                            SelectedItems.TryModify(stack.ItemConfig, 1);
                            UpdateCards();
                        });
                    _inventoryCards.Add(card.Config, card);
                }
            }

            // Removes inventory cards whose item is no longer in the snapshot.
            CleanUp(_inventoryCards, ContainerItems);

            // Selected cards follow the same three cases: returned at zero, updated if shown,
            // otherwise created.
            foreach (var pair in SelectedItems)
            {
                var selectedCount = pair.Value;
                if (selectedCount <= 0)
                {
                    if (_selectedCards.ContainsKey(pair.Key))
                    {
                        Logic.UI.CardPool.Return(_selectedCards[pair.Key]);
                        _selectedCards.Remove(pair.Key);
                    }
                }
                else if (_selectedCards.ContainsKey(pair.Key))
                {
                    _selectedCards[pair.Key].SetCount(selectedCount);
                }
                else
                {
                    // The info handler reads the selected count at click time, not the count when
                    // the card was created.
                    var card = Logic.UI.CardPool.Get(pair.Key, SelectedContainer)
                        .SetCount(selectedCount)
                        .SetOnInfoClick(() => UIDialogManager.I.ShowItemInfo(new InventoryItemStack() {ItemConfig = pair.Key, Count = SelectedItems.GetCount(pair.Key)}, null))
                        .SetOnClick(() =>
                        {
                            // Each click moves one item from the selected list back to the
                            // inventory list.
                            SelectedItems.TryModify(pair.Key, -1);
                            UpdateCards();
                        });
                    _selectedCards.Add(card.Config, card);
                }
            }

            // Returns selected cards whose item now has a count of zero or is missing.
            CleanUp(_selectedCards, SelectedItems);
        }

        /// <summary>
        /// Works in two passes: first it collects the configs whose count is zero or missing, then
        /// it returns their cards and removes their entries.
        /// </summary>
        private void CleanUp(Dictionary<InventoryItemConfig, UIInventoryCard> createdCards, Dictionary<InventoryItemConfig, int> items)
        {
            _removeList.Clear();
            foreach (var card in createdCards.Values)
            {
                if (items.GetCount(card.Config) <= 0) _removeList.Add(card.Config);
            }

            foreach (var itemConfig in _removeList)
            {
                Logic.UI.CardPool.Return(createdCards[itemConfig]);
                createdCards.Remove(itemConfig);
            }
        }

        /// <summary>
        /// Gives every shown card back to the pool when this panel is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Clear();
        }

        private void Clear()
        {
            foreach (UIInventoryCard item in _inventoryCards.Values)
            {
                Logic.UI.CardPool.Return(item);
            }

            foreach (UIInventoryCard item in _selectedCards.Values)
            {
                Logic.UI.CardPool.Return(item);
            }
        }
    }
}
