// Plain stand-in for the Unity engine, written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the properties set on it, by property id, so they can be read back.</summary>
    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector4> _vectors = new Dictionary<int, Vector4>();

        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a Shader or another
        /// Material; this stub takes neither.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            _vectors = new Dictionary<int, Vector4>(source._vectors);
        }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            // Unity uses the shader's [MainColor] property when one is marked; this stub always
            // uses _Color.
            get { return GetColor(ColorId); }
            set { SetColor(ColorId, value); }
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            _colors[nameID] = value;
        }

        public Color GetColor(string name)
        {
            return GetColor(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            return _colors.TryGetValue(nameID, out Color value) ? value : default(Color);
        }

        public void SetFloat(int nameID, float value)
        {
            _floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
        }

        public float GetFloat(int nameID)
        {
            return _floats.TryGetValue(nameID, out float value) ? value : 0f;
        }

        public void SetVector(string name, Vector4 value)
        {
            _vectors[Shader.PropertyToID(name)] = value;
        }

        public Vector4 GetVector(string name)
        {
            return _vectors.TryGetValue(Shader.PropertyToID(name), out Vector4 value) ? value : default(Vector4);
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>A stable id per property name (the same name always gives the same id).</summary>
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id))
                {
                    id = _ids.Count + 1;
                    _ids.Add(name, id);
                }
                return id;
            }
        }
    }
}
