/*
 * Base asset for every config looked up by Id; the inspector limits Id to the range 0–255.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public abstract class EntityConfig : ScriptableObject
    {
        [Range(0, 255)] public int Id;
    }
}
