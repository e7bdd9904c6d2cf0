// Plain stand-in for the Unity engine, written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of a GameObject and its place in the hierarchy. World values go through the
    /// parents: world = parent.TransformPoint(local).
    /// </summary>
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => _children.Count;

        internal Transform ParentRaw => _parent;

        internal List<Transform> Children => _children;

        /// <summary>
        /// An index outside 0..childCount-1 throws ArgumentOutOfRangeException from the list here,
        /// where Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            // A null name throws NullReferenceException at the Split call here, unlike Unity,
            // which throws ArgumentNullException.
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p._destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, _parent) || _destroyed)
            {
                return;
            }
            for (Transform t = p; t is not null; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a Transform a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale;
            DetachFromParent();
            if (p is not null)
            {
                _parent = p;
                p._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = Divide(worldScale, p is null ? Vector3.one : p.LossyScale);
            }
            gameObject?.RefreshTree();
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            for (Transform t = this; t is not null; t = t._parent)
            {
                position = t._localRotation * Vector3.Scale(t._localScale, position) + t._localPosition;
            }
            return position;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if (_parent is not null)
            {
                position = _parent.InverseTransformPoint(position);
            }
            return Divide(Quaternion.Inverse(_localRotation) * (position - _localPosition), _localScale);
        }


        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        /// <summary>Product of the scales up the hierarchy (Unity's lossy scale, ignoring skew).</summary>
        private Vector3 LossyScale
        {
            get
            {
                Vector3 scale = _localScale;
                for (Transform t = _parent; t is not null; t = t._parent)
                {
                    scale = Vector3.Scale(scale, t._localScale);
                }
                return scale;
            }
        }

        /// <summary>Puts this transform under the parent keeping its local values, without running any script.</summary>
        internal void AttachKeepingLocal(Transform p)
        {
            DetachFromParent();
            _parent = p;
            p._children.Add(this);
        }

        internal void DetachFromParent()
        {
            _parent?._children.Remove(this);
            _parent = null;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    /// <summary>The Transform of a UI element; the game uses only what Transform has.</summary>
    public class RectTransform : Transform
    {
    }
}
