// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and is false in a condition.
    /// </summary>
    public class Object
    {
        private string _name = "";
        internal bool _destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj is not null && !obj._destroyed;

        public override bool Equals(object other)
        {
            if (other is Object obj)
            {
                return this == obj;
            }
            return other is null && _destroyed;
        }

        /// <summary>
        /// Unity's Object returns its instance id as the hash; this stub uses the reference's
        /// identity hash, which also stays the same for the object's life.
        /// </summary>
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object at the end of the frame in which t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj._destroyed)
            {
                return;
            }
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null)
            {
                return;
            }
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        /// <summary>
        /// All live components of the running scene: not destroyed, on a GameObject active in the hierarchy,
        /// and enabled when they are Behaviours.
        /// </summary>
        internal static List<T> FindLive<T>() where T : Component
        {
            var result = new List<T>();
            foreach (List<Component> list in EngineHost.ComponentListsFor(typeof(T)))
            {
                foreach (Component component in list)
                {
                    if (component.IsLive)
                    {
                        result.Add((T)component);
                    }
                }
            }
            return result;
        }

        private static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // A ScriptableObject or an asset: a copy of its serialized fields.
                var copy = (Object)Cloner.CreateInstance(original.GetType());
                map[original] = copy;
                Cloner.CopyFields(original, copy, original.GetType(), map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            GameObject root = GameObject.CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component component)
                {
                    Cloner.CopyFields(component, pair.Value, component.GetType(), map, 0);
                }
            }
            root.name = source.name + "(Clone)";
            Transform transform = root.transform;
            if (parent != null)
            {
                transform.AttachKeepingLocal(parent);
            }
            if (place)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            root.RefreshTree();
            return (T)map[original];
        }
    }

    /// <summary>
    /// Unity's serialization rule, used to copy objects for Instantiate: public or [SerializeField] instance fields that
    /// are not [NonSerialized] or readonly, of primitive, enum, string, struct, Object reference, [Serializable] class, or
    /// array / List of these. Object references found in the map are replaced by their clones.
    /// </summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        private enum Kind
        {
            Skip,
            Value,
            String,
            ObjectReference,
            Array,
            List,
            Struct,
            Class
        }

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, Kind> _kinds = new Dictionary<Type, Kind>();

        internal static object CreateInstance(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(type))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            switch (KindOf(type))
            {
                case Kind.String:
                    return value ?? "";
                case Kind.ObjectReference:
                    return value is Object obj && map.TryGetValue(obj, out Object clone) ? clone : value;
                case Kind.Array:
                {
                    Type elementType = type.GetElementType();
                    var source = value as Array;
                    int length = source?.Length ?? 0;
                    Array array = Array.CreateInstance(elementType, length);
                    if (source != null && KindOf(elementType) == Kind.Value)
                    {
                        Array.Copy(source, array, length);
                    }
                    else
                    {
                        for (int i = 0; i < length; i++)
                        {
                            array.SetValue(CopyValue(source.GetValue(i), elementType, map, depth), i);
                        }
                    }
                    return array;
                }
                case Kind.List:
                {
                    Type elementType = type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(type);
                    if (value is IList source)
                    {
                        foreach (object item in source)
                        {
                            list.Add(CopyValue(item, elementType, map, depth));
                        }
                    }
                    return list;
                }
                case Kind.Struct:
                    // value is a fresh box (from GetValue), so its fields can be replaced in place.
                    CopyFields(value, value, type, map, depth + 1);
                    return value;
                case Kind.Class:
                {
                    if (depth >= MaxDepth)
                    {
                        return null;
                    }
                    object instance = CreateInstance(type);
                    CopyFields(value ?? instance, instance, type, map, depth + 1);
                    return instance;
                }
                default:
                    return value;
            }
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && KindOf(field.FieldType) != Kind.Skip)
                    {
                        fields.Add(field);
                    }
                }
            }
            cached = fields.ToArray();
            _fields[type] = cached;
            return cached;
        }

        private static Kind KindOf(Type type)
        {
            if (_kinds.TryGetValue(type, out Kind kind))
            {
                return kind;
            }
            kind = Classify(type);
            _kinds[type] = kind;
            return kind;
        }

        private static Kind Classify(Type type)
        {
            if (type == typeof(IntPtr) || type == typeof(UIntPtr) || type.IsPointer || type.IsByRef || type.ContainsGenericParameters)
            {
                return Kind.Skip;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                return Kind.Value;
            }
            if (type == typeof(string))
            {
                return Kind.String;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Kind.ObjectReference;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsElementType(type.GetElementType()) ? Kind.Array : Kind.Skip;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElementType(type.GetGenericArguments()[0]) ? Kind.List : Kind.Skip;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return Kind.Skip;
            }
            if (type.IsValueType)
            {
                // Every struct is copied here, including System ones such as DateTime or Guid and
                // custom ones without [Serializable]. Unity serializes only its own structs, such
                // as Vector3, and custom structs marked [Serializable], so in Unity such fields
                // would not carry over to the clone.
                return IsSystemType(type) || IsPlainStruct(type) ? Kind.Value : Kind.Struct;
            }
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(type))
            {
                return Kind.Class;
            }
            return Kind.Skip;
        }

        private static bool IsElementType(Type type)
        {
            Kind kind = KindOf(type);
            return kind != Kind.Skip && kind != Kind.Array && kind != Kind.List;
        }

        private static bool IsSystemType(Type type)
        {
            string space = type.Namespace ?? "";
            return type.Assembly == typeof(object).Assembly || space == "System" || space.StartsWith("System.", StringComparison.Ordinal);
        }

        /// <summary>A struct of numbers only (Vector3, Color, Quaternion...) is copied as a whole.</summary>
        private static bool IsPlainStruct(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type fieldType = field.FieldType;
                if (!(fieldType.IsPrimitive || fieldType.IsEnum || (fieldType.IsValueType && IsPlainStruct(fieldType))))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
