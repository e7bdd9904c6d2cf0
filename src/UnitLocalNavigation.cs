/*
 * Declares a navigation class that has no members and holds no state.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Milelix.Rpg
{
    public class UnitLocalNavigation
    {
    }
}
