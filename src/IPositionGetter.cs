/*
 * Lets an object expose one world position through a property.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public interface IPositionGetter
    {
        Vector3 Position { get; }
    }
}
