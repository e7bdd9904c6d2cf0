/*
 * Times the talk face animation: StartTalk resets the timer to zero, each ManualUpdate advances it
 * by the given delta until it reaches the sixty-second cap, and Stop jumps it to the cap so
 * updates halt.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public abstract class BaseFaceAnimation : MonoBehaviour
    {
        const float MaxDuration = 60;

        protected float Timer = MaxDuration;

        public void StartTalk()
        {
            Timer = 0;
        }

        public void Stop()
        {
            Timer = MaxDuration;
        }

        public void ManualUpdate(float deltaTime)
        {
            if (Timer >= MaxDuration)
                return;
            InnerUpdate(deltaTime);
        }

        protected virtual void InnerUpdate(float deltaTime)
        {
            Timer += deltaTime;
        }
    }
}
