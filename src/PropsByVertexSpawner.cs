using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class PropsByVertexSpawner : MonoBehaviour
    {
        public Transform Transform;
        public MeshFilter Mesh;
        public Color TargetVertexColor;
        public Transform[] PropsVariants;
        public RandomConfig RandomConfig;
        private DZRandom _random;

        public void OnEnable()
        {
            Spawn();
        }

        private void Spawn()
        {
            foreach (var position in GetPositions())
            {
                SpawnAtPosition(position);
            }
        }
        
        private IEnumerable<Vector3> GetPositions()
        {
            _random = new DZRandom(RandomConfig);
            // Reading colors and vertices on a mesh returns a new copy each time, so this loop
            // copies the arrays once per vertex.
            for (var i = 0; i < Mesh.sharedMesh.colors.Length; i++)
            {
                if (Mesh.sharedMesh.colors[i] != TargetVertexColor) continue;
                var vertexPos = Mesh.sharedMesh.vertices[i];
                yield return Transform.TransformPoint(vertexPos);
            }
        }
        
        private void SpawnAtPosition(Vector3 pos)
        {
            // The result is passed to PropsVariants without an index check.
            var index = _random.Range(0, PropsVariants.Length);
            Instantiate(PropsVariants[index], pos, Quaternion.identity, transform);
        }
    }
}
