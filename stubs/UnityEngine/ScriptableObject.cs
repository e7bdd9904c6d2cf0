// Plain stand-in for the Unity engine, written from what the game calls.
using System;

namespace UnityEngine
{
    /// <summary>A data asset (the game's configs). It runs no messages here.</summary>
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Cloner.CreateInstance(type);
    }
}
