/*
 * Moves a water mesh with the camera target and reshapes its vertices to follow WaterConfig's wave
 * surface. Start sorts vertex indices by distance from the mesh origin into a near band under 30
 * units and a middle band from 30 to under 100; vertices farther out are never changed. Near
 * vertices are recomputed every FixedUpdate and middle ones every half second. Both write into the
 * same _vertices array, which FixedUpdate uploads to the mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class WaterView : MonoBehaviour
    {
        public MeshFilter MeshFilter;
        public float Step = 5f / 3; 
        private Vector3[] _vertices;
        private readonly List<int> _closestVertices = new List<int>();
        private readonly List<int> _middleVertices = new List<int>();
        
        private const int ClosestDist = 30;
        private const int MiddleDist = 100;

        private void Start()
        {
            // Takes a working copy of the vertex positions, which later recalculations overwrite
            // and which is then uploaded.
            _vertices = MeshFilter.mesh.vertices;
            
            for (int i = 0; i < _vertices.Length; i++)
            {
                var v = _vertices[i];
                // The distance is measured in mesh space and includes y.
                var mag = v.magnitude;
                if (mag < ClosestDist) _closestVertices.Add(i);
                else if (mag < MiddleDist) _middleVertices.Add(i);
            }
            
            // A random first delay of 0 to 1 second staggers the start of these half-second
            // updates.
            InvokeRepeating(nameof(RecalculateMiddleVertices), 
                Random.value, 0.5f);
        }

        public void FixedUpdate()
        {
            if (WorldViewer.I == null) return;
            
            var playerPos = WorldViewer.I.CameraController.CurrentTargetPosition;
            
            // The (int) cast truncates toward zero, so x snaps to multiples of Step; with Step
            // 5/3, both 10 and 11 give 6 * 5/3 = 10.
            transform.position = new Vector3(
                Step * (int)(playerPos.x / Step), 
                WaterConfig.I.GlobalSeeLevel,
                Step * (int)(playerPos.z / Step) 
            );
            
            // Middle-band changes from RecalculateMiddleVertices reach the mesh with this upload,
            // because they share the array.
            RecalculateVertices(_closestVertices);
            
            MeshFilter.mesh.SetVertices(_vertices);
        }

        private void RecalculateMiddleVertices()
        {
            if (WorldViewer.I == null) return;
            RecalculateVertices(_middleVertices);
        }
        
        private void RecalculateVertices(List<int> vertexIndexes)
        {
            var pos = transform.position;
            var waterConfig = WaterConfig.I;
            foreach (var index in vertexIndexes)
            {
                var vertex = _vertices[index];
                // Adding the object position turns the vertex into a world point, without rotation
                // or scale. After the surface lookup, the position is subtracted again.
                vertex = waterConfig
                             .GetSeeSurfacePoint(vertex + pos) 
                         - pos;
                _vertices[index] = vertex;
            }
        }
    }
}
