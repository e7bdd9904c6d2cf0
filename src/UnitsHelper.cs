/*
 * Maps attack actions to energy kinds, and energy kinds to their maximum and cooldown parameters,
 * together with a per-action energy cost. It also declares small serializable records for moves
 * and parameter modifiers. The properties let a caller go from an action type to an energy kind,
 * and from there to the parameters holding its cap and its cooldown. Every read of these
 * properties builds a fresh dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class UnitEnergyHelper
    {
         /// <summary>
         /// The keys are the same three energy kinds that GetTypesEnergy yields.
         /// </summary>
         public static IReadOnlyDictionary<SpecificParameters, DependedParameters> AllMaxParams 
        {
            get
            {
                var dictionary = new Dictionary<SpecificParameters, DependedParameters>();
                dictionary.Add(SpecificParameters.SimpleAttackEnergy , DependedParameters.SimpleAttackEnergyMax);
                dictionary.Add(SpecificParameters.PowerAttackEnergy, DependedParameters.PowerAttackEnergyMax);
                dictionary.Add(SpecificParameters.KickAttackEnergy, DependedParameters.KickAttackEnergyMax);
                return dictionary;
            }
        }
        public static IReadOnlyDictionary<SpecificParameters, DependedParameters> AllCouldDownParams 
        {
            get
            {
                var dictionary = new Dictionary<SpecificParameters, DependedParameters>();
                dictionary.Add(SpecificParameters.SimpleAttackEnergy, DependedParameters.SimpleAttackEnergyCoolDown);
                dictionary.Add(SpecificParameters.PowerAttackEnergy, DependedParameters.PowerAttackEnergyCoolDown);
                dictionary.Add(SpecificParameters.KickAttackEnergy, DependedParameters.KickAttackEnergyCoolDown);
                return dictionary;
            }
        }

        /// <summary>
        /// Punch and every simple attack use simple energy, both power attacks use power energy,
        /// and kick uses kick energy. Indexing with any other action type throws
        /// KeyNotFoundException.
        /// </summary>
        public static IReadOnlyDictionary<UnitActionTypes, SpecificParameters> EnergyTypeByActions 
        {
            get
            {
                var dictionary = new Dictionary<UnitActionTypes, SpecificParameters>();
                dictionary.Add(UnitActionTypes.Punch, SpecificParameters.SimpleAttackEnergy);
                dictionary.Add(UnitActionTypes.SimpleAttackBow, SpecificParameters.SimpleAttackEnergy);
                dictionary.Add(UnitActionTypes.SimpleAttackCrossbow, SpecificParameters.SimpleAttackEnergy);
                dictionary.Add(UnitActionTypes.SimpleAttackOneHand, SpecificParameters.SimpleAttackEnergy);
                dictionary.Add(UnitActionTypes.SimpleAttackTwoHand, SpecificParameters.SimpleAttackEnergy);
                dictionary.Add(UnitActionTypes.PowerAttackOneHand, SpecificParameters.PowerAttackEnergy);
                dictionary.Add(UnitActionTypes.PowerAttackTwoHand, SpecificParameters.PowerAttackEnergy);
                dictionary.Add(UnitActionTypes.Kick, SpecificParameters.KickAttackEnergy);
                return dictionary;
            }
        }

        /// <summary>
        /// Bow and crossbow cost 0.5, and every other type costs 1, including types that have no
        /// energy kind above.
        /// </summary>
        public static float GetEnergyCost(UnitActionTypes actionType)
        {
            switch (actionType)
            {
                case UnitActionTypes.SimpleAttackBow:
                    return 0.5f;
                case UnitActionTypes.SimpleAttackCrossbow:
                    return 0.5f;
                default:
                   return 1f;
            }
        }

        /// <summary>
        /// Yields the three energy kinds in a fixed order, the same order in which they are added
        /// to the dictionaries above.
        /// </summary>
        public static IEnumerable<SpecificParameters> GetTypesEnergy()
        {
            yield return SpecificParameters.SimpleAttackEnergy;
            yield return SpecificParameters.PowerAttackEnergy;
            yield return SpecificParameters.KickAttackEnergy;
        }
    }

    [System.Serializable]
    public class UnitMove
    { 
        public float StartTime;
        public float EndTime;
        public Vector3 LocalVelocity;
    }

    [System.Serializable]
    public class UnitParameterModifier
    {
        public DependedParameters Type;
        public float AdditionalValue;
    }

    [System.Serializable]
    public class UnitSpecificParameterModifier
    {
        public SpecificParameters Type;
        public float AdditionalValue;
    }
}
