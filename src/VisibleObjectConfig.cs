/*
 * Base config for objects shown in the world: a view, a visible radius and a focus point one unit
 * up by default.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public abstract class VisibleObjectConfig : EntityConfig
    {
        public ObjectView View;
        public float VisibleRadius = 0.5f;

        public Vector3 FocusPoint = Vector3.up;
    }
}
