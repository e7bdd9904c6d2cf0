// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object of the scene: a Transform plus components. Its scripts run while it is active in the hierarchy.
    /// </summary>
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private bool _beingDestroyed;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            components ??= Type.EmptyTypes;
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        private GameObject(string name, Transform transform, bool activeSelf)
        {
            this.name = name;
            _activeSelf = activeSelf;
            Attach(transform);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which rejects a layer outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (GameObject go = this; ;)
                {
                    if (go._destroyed || go._beingDestroyed || !go._activeSelf)
                    {
                        return false;
                    }
                    Transform parent = go._transform.ParentRaw;
                    if (parent is null)
                    {
                        return true;
                    }
                    go = parent.gameObject;
                }
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed GameObject returns silently here, unlike Unity, where calling into a
            // destroyed GameObject throws MissingReferenceException.
            if (_destroyed || _activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            RefreshTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // A destroyed GameObject gives null in this stub, unlike Unity, which throws
            // MissingReferenceException.
            if (_destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(_transform))
                {
                    return _transform;
                }
                throw new NotSupportedException("The stand-in sets a GameObject's kind of Transform when it is created.");
            }
            var component = (Component)Cloner.CreateInstance(componentType);
            Attach(component);
            component.RefreshState();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in _transform.Children)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in _transform.Children)
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        private void Attach(Component component)
        {
            if (component is Transform transform)
            {
                _transform = transform;
            }
            component.SetGameObject(this);
            _components.Add(component);
            EngineHost.Register(component);
        }

        /// <summary>Brings every script of this tree in line with its state: Awake, OnEnable or OnDisable as needed.</summary>
        internal void RefreshTree()
        {
            if (_destroyed)
            {
                return;
            }
            foreach (Component component in _components.ToArray())
            {
                if (!component._destroyed)
                {
                    component.RefreshState();
                }
            }
            foreach (Transform child in _transform.Children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }

        /// <summary>
        /// Builds the clone's objects (GameObjects and components, none of them awake yet) and maps each original to its clone.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Cloner.CreateInstance(source._transform.GetType());
            var clone = new GameObject(source.name, transform, source._activeSelf)
            {
                tag = source.tag,
                layer = source.layer
            };
            map[source] = clone;
            map[source._transform] = transform;
            foreach (Component component in source._components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                var copy = (Component)Cloner.CreateInstance(component.GetType());
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source._transform.Children)
            {
                CloneTree(child.gameObject, map).transform.AttachKeepingLocal(transform);
            }
            return clone;
        }

        internal override void DestroyNow()
        {
            if (_destroyed || _beingDestroyed)
            {
                return;
            }
            _beingDestroyed = true;
            RefreshTree();
            // OnDestroy runs parent first; what it takes out of the tree (a pool taking its items back) is not destroyed.
            var tree = new List<GameObject>();
            SendDestroyTree(tree);
            _transform.DetachFromParent();
            foreach (GameObject go in tree)
            {
                foreach (Component component in go._components)
                {
                    component._destroyed = true;
                }
                go._destroyed = true;
            }
            EngineHost.MarkDirty();
        }

        internal void DestroyComponentNow(Component component)
        {
            // Nothing here stops a Transform from being destroyed, unlike Unity, which refuses to
            // destroy a Transform component and logs an error.
            if (component._destroyed)
            {
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                behaviour.BeginDestroy();
                behaviour.SendDestroy();
            }
            _components.Remove(component);
            component._destroyed = true;
            EngineHost.MarkDirty();
        }

        private void SendDestroyTree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Component component in _components.ToArray())
            {
                (component as MonoBehaviour)?.SendDestroy();
            }
            foreach (Transform child in _transform.Children.ToArray())
            {
                child.gameObject.SendDestroyTree(tree);
            }
        }
    }
}
