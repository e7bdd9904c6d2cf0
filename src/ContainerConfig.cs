/*
 * Visible object config that adds an inventory weight limit, 10 by default.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class ContainerConfig : VisibleObjectConfig
    {
        public float MaxInventoryWeight = 10;
    }
}
