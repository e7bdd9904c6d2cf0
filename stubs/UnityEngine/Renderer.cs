// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material _sharedMaterial;
        [SerializeField] private bool _enabled = true;
        [NonSerialized] private Material _instance;

        /// <summary>
        /// This renderer's own copy of sharedMaterial, made on first access; from then on it is also
        /// the sharedMaterial, as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (ReferenceEquals(_instance, null) || !ReferenceEquals(_sharedMaterial, _instance))
                {
                    _instance = ReferenceEquals(_sharedMaterial, null) ? new Material() : new Material(_sharedMaterial);
                    _sharedMaterial = _instance;
                }
                return _instance;
            }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;
        [SerializeField] private List<float> _blendShapeWeights = new List<float>();

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            while (_blendShapeWeights.Count <= index)
            {
                _blendShapeWeights.Add(0f);
            }
            _blendShapeWeights[index] = value;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;
        [NonSerialized] private Mesh _instance;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }

        /// <summary>
        /// This filter's own copy of sharedMesh, made on first access; from then on it is also the
        /// sharedMesh, as in Unity.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(_instance, null) || !ReferenceEquals(_sharedMesh, _instance))
                {
                    _instance = new Mesh();
                    if (!ReferenceEquals(_sharedMesh, null))
                    {
                        _instance.name = _sharedMesh.name + " Instance";
                        _instance.vertices = _sharedMesh.vertices;
                        _instance.triangles = _sharedMesh.triangles;
                        _instance.colors = _sharedMesh.colors;
                    }
                    _sharedMesh = _instance;
                }
                return _instance;
            }
        }
    }
}
