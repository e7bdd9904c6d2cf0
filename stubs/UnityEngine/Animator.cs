// Plain stand-in for the Unity engine, written from what the game calls.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// No state machine runs; the animator keeps the parameters, triggers and layer weights set on it
    /// so that they can be read back.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly HashSet<int> _triggers = new HashSet<int>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();

        /// <summary>A 32-bit FNV-1a hash of the UTF-8 name: the same in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                {
                    hash = (hash ^ b) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
        }

        public float GetFloat(int id)
        {
            return _floats.TryGetValue(id, out float value) ? value : 0f;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        /// <summary>The trigger stays set, since no transition consumes it here.</summary>
        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public bool GetTrigger(int id)
        {
            return _triggers.Contains(id);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        /// <summary>Advances the animation by deltaTime; there is nothing to evaluate here.</summary>
        public void Update(float deltaTime)
        {
        }
    }
}
