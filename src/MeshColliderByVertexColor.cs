using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// Builds a collider mesh from only the triangles whose three vertices all match FilterColor
    /// exactly.
    /// </summary>
    public class MeshColliderByVertexColor : MonoBehaviour
    {
        public MeshFilter SourceMesh;
        public Color FilterColor;
        public MeshCollider MeshCollider;
        
        [ContextMenu("Create")]
        private void OnEnable()
        {
            // Reading .mesh makes an instance copy of the mesh. The colors array must be as long
            // as the vertices array, or the lookups below go out of range.
            var colors = SourceMesh.mesh.colors;
            var triangles = SourceMesh.mesh.triangles;
            var vertices = SourceMesh.mesh.vertices;
            var newTriangles = new System.Collections.Generic.List<int>();
            for (var i =0 ; i+2 < triangles.Length; i+=3)
            {
                var v1Index = triangles[i];
                var v2Index = triangles[i+1];
                var v3Index = triangles[i+2];
                var v1Color = colors[v1Index];
                var v2Color = colors[v2Index];
                var v3Color = colors[v3Index];
                if (v1Color != FilterColor || v2Color != FilterColor || v3Color != FilterColor) continue;
                newTriangles.Add(v1Index);
                newTriangles.Add(v2Index);
                newTriangles.Add(v3Index);
            }
            // The whole vertex array is kept, so the triangle indices stay valid without
            // remapping.
            MeshCollider.sharedMesh = new Mesh
            {
                vertices = vertices,
                triangles = newTriangles.ToArray()
            };
        }
    }
}
