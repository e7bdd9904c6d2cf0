// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>The event object is serialized; listeners added at run time are not, so a clone starts with none.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            (_listeners ??= new List<UnityAction>()).Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners?.Clear();
        }

        /// <summary>Calls the listeners in the order they were added (those present when it starts).</summary>
        public void Invoke()
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>The event object is serialized; listeners added at run time are not, so a clone starts with none.</summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            (_listeners ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners?.Clear();
        }

        /// <summary>Calls the listeners in the order they were added (those present when it starts).</summary>
        public void Invoke(T0 arg0)
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (UnityAction<T0> call in _listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
