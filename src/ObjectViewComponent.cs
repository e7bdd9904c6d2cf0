/*
 * Base for parts that initialise when their object view raises OnInit; the subscription lives
 * while enabled, and disabling unsubscribes and then calls OnDispose.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public abstract class ObjectViewComponent : MonoBehaviour
    {
        public ObjectView ObjectView;

        protected abstract void Init();
        protected abstract void OnDispose();

        void OnEnable()
        {
            ObjectView.OnInit += Init;
        }

        void OnDisable()
        {
            ObjectView.OnInit -= Init;
            OnDispose();
        }
    }
}
