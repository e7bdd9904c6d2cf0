/*
 * Wanders like the rat idle state but switches to the spider attack state.
 */
using UnityEngine;

namespace Milelix.Rpg
{ 
    public class SpiderIdleAIState : RatIdleAIState
    {
        protected override AIStates AttackAI => AIStates.SpiderAIAttack;
    }
}
