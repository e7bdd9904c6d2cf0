/*
 * Gives code outside MonoBehaviours one shared host for coroutines. The last instance to run Awake
 * becomes I, and other code starts, stops or delays work through it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Milelix.Rpg
{
    public class CoroutineStarter : MonoBehaviour
    {
        public static CoroutineStarter I { get; private set; }

        private void Awake() => I = this;

        public Coroutine Execute(IEnumerator coroutine) => StartCoroutine(coroutine);

        public void Break(Coroutine coroutine) => StopCoroutine(coroutine);

        public void Invoke(Action action, float delay) => Execute(Invoker(action, delay));

        private IEnumerator Invoker(Action action, float delay)
        {
            // The wait uses real time, so the delay ignores Time.timeScale and the action still
            // runs when the game is paused at scale zero.
            yield return new WaitForSecondsRealtime(delay);
            action?.Invoke();
        }
    }
}
