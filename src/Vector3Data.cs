/*
 * Plain X/Y/Z fields, so a Vector3 can be saved as three floats. Create copies the components in,
 * and Get builds a new Vector3 from them.
 */
using System;
using UnityEngine;

namespace Milelix.Rpg
{
    [Serializable]
    public class Vector3Data
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3Data()
        {
        }

        public static Vector3Data Create(Vector3 pos)
        {
            return new Vector3Data { X = pos.x, Y = pos.y, Z = pos.z };
        }

        public Vector3 Get()
        {
            return new Vector3(X, Y, Z);
        }
    }
}
