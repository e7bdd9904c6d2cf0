// Plain stand-in for the Unity engine, written from what the game calls.

namespace UnityEngine
{
    /// <summary>Editor drawing: nothing is drawn in a player.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation)
        {
        }
    }
}
