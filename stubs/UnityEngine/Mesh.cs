// Plain stand-in for the Unity engine, written from what the game calls.
namespace UnityEngine
{
    /// <summary>
    /// Vertex, triangle and colour arrays. Like Unity, the getters and setters copy the arrays.
    /// A mesh is an asset: Instantiate of a GameObject keeps referring to the same mesh.
    /// </summary>
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] _vertices = new Vector3[0];
        [SerializeField] private int[] _triangles = new int[0];
        [SerializeField] private Color[] _colors = new Color[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => _triangles = value == null ? new int[0] : (int[])value.Clone();
        }

        public Color[] colors
        {
            get => (Color[])_colors.Clone();
            set => _colors = value == null ? new Color[0] : (Color[])value.Clone();
        }

        /// <summary>The box around the vertices, in the mesh's own space.</summary>
        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 lo = _vertices[0];
                Vector3 hi = _vertices[0];
                foreach (Vector3 v in _vertices)
                {
                    lo = new Vector3(System.MathF.Min(lo.x, v.x), System.MathF.Min(lo.y, v.y), System.MathF.Min(lo.z, v.z));
                    hi = new Vector3(System.MathF.Max(hi.x, v.x), System.MathF.Max(hi.y, v.y), System.MathF.Max(hi.z, v.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        public void SetVertices(Vector3[] inVertices)
        {
            vertices = inVertices;
        }

        // Physics reads these without copying.
        internal Vector3[] SharedVertices => _vertices;
        internal int[] SharedTriangles => _triangles;
    }
}
