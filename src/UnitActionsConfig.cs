/*
 * Serialized action definitions, each pairing an action type with its animator trigger, timing,
 * events and move points. A lookup groups the Actions array by type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class UnitActionData
    {
        public string AnimatorTrigger;
        public float Duration;
        public float EarlySkipTime;
        public UnitAnimationEvent[] Events;
        public MoveTargetPoint[] MoveTargetPoints;
    }
    [System.Serializable]
    public class UnitActionContainer
    {
        public UnitActionTypes Type;
        public UnitActionData Data;
    }
    [CreateAssetMenu(fileName = "UnitActionConfig", menuName = "RpgBase/UnitActionConfig")]
    public class UnitActionsConfig : ScriptableObject
    {
        /// <summary>
        /// This cache is private and not serialized, so it is rebuilt after each load on first
        /// access.
        /// </summary>
        private Dictionary<UnitActionTypes, List<UnitActionContainer>> _actionsDictionary;
        public UnitActionContainer[] Actions;
        public IReadOnlyDictionary<UnitActionTypes, List<UnitActionContainer>> ActionsDictionary
        {
            get
            {
                // The lookup is built on first read and then reused, so later changes to Actions
                // do not show up in it.
                if (_actionsDictionary == null)
                {
                    _actionsDictionary = new Dictionary<UnitActionTypes, List<UnitActionContainer>>();
                    foreach (var a in Actions)
                    {
                        if (!_actionsDictionary.ContainsKey(a.Type))
                        {
                            _actionsDictionary.Add(a.Type, new List<UnitActionContainer>());
                        }
                        // Several containers may share one type, and they keep their array order
                        // within the list.
                        _actionsDictionary[a.Type].Add(a);
                    }
                }
                return _actionsDictionary;
            }
        }
    }
}
