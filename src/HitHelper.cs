/*
 * Two static methods that take a Hit and have empty bodies.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public static class HitHelper
    {
        public static void GetDamage(Hit hit)
        {
            
        }
        public static void GetResultAction(Hit hit)
        {
            
        }
    }
}
