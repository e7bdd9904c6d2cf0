/*
 * Enums for a unit's attitude toward targets and its current fighting state.
 */
using System;

namespace Milelix.Rpg {
    public enum UnitAttitudeTypes {
        AttackIfVisible,
        Attak
    }

    public enum UnitFightingStates {
        Idle,
        Melee,
        Range,
    }
}
