// Plain stand-in for the Unity engine, written from what the game calls.

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite()
        {
        }
    }
}
