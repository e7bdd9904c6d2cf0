/*
 * An empty ScriptableObject type with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class Region : ScriptableObject
    {
        
    }
}
