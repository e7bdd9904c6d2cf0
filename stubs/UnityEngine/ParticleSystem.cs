// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Draws nothing; it keeps its particles so that they can be read and replaced.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] private List<Particle> _particles = new List<Particle>();

        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        /// <summary>Adds count particles at the origin.</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                _particles.Add(new Particle());
            }
        }

        /// <summary>Copies the live particles into the array, as many as fit, and returns that count.</summary>
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>Replaces the live particles with the whole array.</summary>
        public void SetParticles(Particle[] particles)
        {
            _particles.Clear();
            _particles.AddRange(particles);
        }
    }
}
