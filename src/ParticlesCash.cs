using System;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// Emits a single pool of particles and gives each controller a slice of it. A controller
    /// writes into its slice and raises IsDirty, and the pool is pushed to the ParticleSystem at
    /// most every 0.1 s.
    /// </summary>
    public class ParticlesCash : MonoBehaviour
    {
        public ParticleSystem ParticleSystem;
        public SharedParticlesController[] Controllers;

        private ParticleSystem.Particle[] _allParticles;

        private void OnEnable()
        {
            var allCount = Controllers.Sum(x => x.RequiredParticlesCount);
            _allParticles = new ParticleSystem.Particle[allCount];
            // GetParticles only returns particles that exist, so they are emitted first. Positions
            // are then zeroed so unplaced slots sit at the origin.
            ParticleSystem.Emit(allCount);
            ParticleSystem.GetParticles(_allParticles);
            
            for (var i = 0; i < _allParticles.Length; i++) {
                var particle = _allParticles[i];
                particle.position = Vector3.zero;
                _allParticles[i] = particle;
            }
            ParticleSystem.SetParticles(_allParticles);

            // The slices follow the order of Controllers and line up with RequiredParticlesCount.
            // The count must stay fixed after this point.
            var offset = 0;
            foreach (var controller in Controllers) {
                controller.Init(offset, _allParticles);
                offset += controller.RequiredParticlesCount;
            }

            InvokeRepeating(nameof(Check), 1, 0.1f);
        }

        private void OnDisable()
        {
            CancelInvoke();
            foreach (var controller in Controllers)
                controller.Dispose();
        }

        private void Check()
        {
            // One dirty controller is enough to push the whole shared array, and the push then
            // clears every flag.
            foreach (var controller in Controllers)
                if (controller.IsDirty) {
                    ApplyChanges();
                    return;
                }
        }

        private void ApplyChanges()
        {
            ParticleSystem.SetParticles(_allParticles);
            foreach (var controller in Controllers) controller.IsDirty = false;
        }
    }

    /// <summary>
    /// Base for a user of a ParticlesCash slice. It writes only inside [offset, offset +
    /// RequiredParticlesCount).
    /// </summary>
    public abstract class SharedParticlesController : MonoBehaviour, IDisposable
    {
        public abstract int RequiredParticlesCount { get; }

        public bool IsDirty { get; set; }
        protected int Offset { get; set; }

        public abstract void Init(int offset, ParticleSystem.Particle[] particles);
        public abstract void Dispose();
    }
}
