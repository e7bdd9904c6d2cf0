/*
 * Maps each unit action type to a float multiplier set in the asset, and returns one shared
 * Default for any type that is not listed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class ActionMultiplierData
    {
        public UnitActionTypes Type;
        public float Value;
    }

    [CreateAssetMenu(fileName = "ActionsTurnYMultipliers", menuName = "RpgBase/ActionsTurnYMultipliers")]
    public class ActionsTurnYMultipliers : ScriptableObject
    {
        public float Default;
        public List<ActionMultiplierData> Multipliers;

        /// <summary>
        /// Built from Multipliers on the first Get and never rebuilt, so later edits to the list
        /// are not seen.
        /// </summary>
        private Dictionary<UnitActionTypes, float> _values;

        public float Get(UnitActionTypes type)
        {
            if (_values == null)
            {
                // ToDictionary throws on two entries with the same Type, so list each type once.
                _values = Multipliers.ToDictionary(x => x.Type, y => y.Value);
            }

            if (_values.ContainsKey(type)) return _values[type];

            return Default;
        }
    }
}
