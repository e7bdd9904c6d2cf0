// Plain stand-in for the Unity engine, written from what the game calls.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    /// <summary>A collider shaped by a mesh; Physics tests rays against its triangles.</summary>
    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set => _sharedMesh = value;
        }
    }
}
