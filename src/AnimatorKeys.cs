/*
 * Holds Animator parameter and state hashes that are computed once with Animator.StringToHash, so
 * there is no string lookup per frame. The hashed text is each field's own identifier, so renaming
 * a field changes which animator entry it matches. DialogTalks hands out the four talk hashes in a
 * fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class AnimatorKeys
    {
        public static readonly int Forward = Animator.StringToHash(nameof(Forward));
        public static readonly int MoveState = Animator.StringToHash(nameof(MoveState));
        public static readonly int DialogIdle = Animator.StringToHash(nameof(DialogIdle));
        private static readonly int DialogTalk = Animator.StringToHash(nameof(DialogTalk));
        private static readonly int DialogTalk1 = Animator.StringToHash(nameof(DialogTalk1));
        private static readonly int DialogTalk2 = Animator.StringToHash(nameof(DialogTalk2));
        private static readonly int DialogTalk3 = Animator.StringToHash(nameof(DialogTalk3));
        
        /// <summary>
        /// Index of the animator layer used for dialog animations.
        /// </summary>
        public static int DialogLayer => 1;

        /// <summary>
        /// Lazy iterator: each enumeration yields the four talk hashes again, in declaration order.
        /// </summary>
        public static IEnumerable<int> DialogTalks
        {
            get 
            {
                yield return DialogTalk;
                yield return DialogTalk1;
                yield return DialogTalk2;
                yield return DialogTalk3;
            }
        }
    }
}
