/*
 * Base for controllers that are updated each frame and disposed.
 */
using System;

namespace Milelix.Rpg
{
    public abstract class ObjectController : IDisposable
    {
        public abstract void Update(float deltaTime);
        public abstract void Dispose();
    }
}
