/*
 * Enum of world UI modes, with None as the default value zero.
 */
using UnityEngine;

namespace Milelix.Rpg {
    public enum WorldUIModes {
       None,
       PlayerController,
       Inventory,
       Trading,
       Death,
       Pause,
       Settings,
       Dialog,
    }
}
