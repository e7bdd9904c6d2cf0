/*
 * Describes one dialog: the prefab to instantiate, plus the text, item stacks and units its
 * components read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class DialogData
    {
        public RectTransform Prefab;
        public string Text;
        public IEnumerable<InventoryItemStack> Items;
        public IEnumerable<UnitState> Units;
    }
}
