// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        public Component()
        {
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public T GetComponent<T>() => _gameObject is null ? default : _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject is null ? new T[0] : _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            _gameObject is null ? default : _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            _gameObject is null ? new T[0] : _gameObject.GetComponentsInChildren<T>(includeInactive);

        internal bool IsLive => !_destroyed && _gameObject is not null && _gameObject.activeInHierarchy && (this is not Behaviour behaviour || behaviour.enabled);

        internal void SetGameObject(GameObject gameObject) => _gameObject = gameObject;

        /// <summary>Called when the component's activity may have changed (added, activated, enabled, reparented, destroyed).</summary>
        internal virtual void RefreshState()
        {
        }

        internal override string GetName() => _gameObject is null ? base.GetName() : _gameObject.name;

        internal override void SetName(string value)
        {
            if (_gameObject is null)
            {
                base.SetName(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        /// <summary>
        /// Unity refuses to destroy a Transform and logs an error, leaving the GameObject in place;
        /// here the whole GameObject is destroyed.
        /// </summary>
        internal override void DestroyNow()
        {
            if (_destroyed)
            {
                return;
            }
            if (_gameObject is null)
            {
                _destroyed = true;
            }
            else if (this is Transform)
            {
                // A Transform cannot go alone: its GameObject goes.
                _gameObject.DestroyNow();
            }
            else
            {
                _gameObject.DestroyComponentNow(this);
            }
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (!_destroyed && gameObject is not null)
                {
                    RefreshState();
                }
            }
        }
    }

    /// <summary>
    /// Base of the game's scripts. Messages (Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy) are
    /// parameterless methods found by name, private ones included.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Messages> _messageCache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methodCache = new Dictionary<(Type, string), MethodInfo>();

        private Messages _messages;
        private bool _awoken;
        private bool _enabledState;
        private bool _started;
        private bool _destroySent;
        private bool _beingDestroyed;
        private List<Coroutine> _coroutines;
        internal bool StartQueued;

        internal bool IsRunning => _enabledState && !_destroyed;

        internal Messages Message => _messages ??= MessagesOf(GetType());

        internal List<Coroutine> Coroutines => _coroutines ??= new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_destroyed || _beingDestroyed || gameObject is null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopAllCoroutines()
        {
            if (_coroutines == null)
            {
                return;
            }
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        /// <summary>Calls the method after time seconds, then every repeatRate seconds (scaled time); 0 means once.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f)
            {
                // Unity throws UnityException for this case. A handler that catches only
                // UnityException will not see this ArgumentException.
                throw new ArgumentException("Invoke repeat rate has to be larger than 0.00001F");
            }
            MethodInfo method = FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            EngineHost.AddInvoke(this, methodName, method, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void RefreshState()
        {
            if (_destroyed)
            {
                return;
            }
            bool active = !_beingDestroyed && gameObject.activeInHierarchy;
            if (active && !_awoken)
            {
                _awoken = true;
                Send(Message.Awake);
                if (_destroyed)
                {
                    return;
                }
                active = !_beingDestroyed && gameObject.activeInHierarchy;
            }
            bool run = active && enabled;
            if (run && !_enabledState)
            {
                _enabledState = true;
                if (!_started && !StartQueued)
                {
                    StartQueued = true;
                    EngineHost.PendingStart.Add(this);
                }
                Send(Message.OnEnable);
            }
            else if (!run && _enabledState)
            {
                _enabledState = false;
                Send(Message.OnDisable);
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        internal void EnsureStarted()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            // Invoke discards the return value, so a Start that returns IEnumerator runs none of
            // its body here, while Unity runs such a Start as a coroutine.
            Send(Message.Start);
        }

        internal void BeginDestroy()
        {
            _beingDestroyed = true;
            RefreshState();
        }

        internal void SendDestroy()
        {
            if (_destroySent || !_awoken)
            {
                return;
            }
            _destroySent = true;
            Send(Message.OnDestroy);
        }

        internal void Send(MethodInfo method)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methodCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
                if (found != null && found.IsGenericMethodDefinition)
                {
                    found = null;
                }
            }
            _methodCache[(type, name)] = found;
            return found;
        }

        private static Messages MessagesOf(Type type)
        {
            if (!_messageCache.TryGetValue(type, out Messages messages))
            {
                messages = new Messages
                {
                    Awake = FindMethod(type, "Awake"),
                    OnEnable = FindMethod(type, "OnEnable"),
                    Start = FindMethod(type, "Start"),
                    Update = FindMethod(type, "Update"),
                    FixedUpdate = FindMethod(type, "FixedUpdate"),
                    OnDisable = FindMethod(type, "OnDisable"),
                    OnDestroy = FindMethod(type, "OnDestroy")
                };
                _messageCache[type] = messages;
            }
            return messages;
        }

        internal sealed class Messages
        {
            internal MethodInfo Awake;
            internal MethodInfo OnEnable;
            internal MethodInfo Start;
            internal MethodInfo Update;
            internal MethodInfo FixedUpdate;
            internal MethodInfo OnDisable;
            internal MethodInfo OnDestroy;
        }
    }
}
