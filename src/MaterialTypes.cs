/*
 * Surface and body materials, from air, water and stone to blood kinds and bone.
 */
namespace Milelix.Rpg
{
    public enum MaterialTypes
    {
        None,
        Air,
        Water,
        Ground,
        Stone,
        Iron,
        Wood,
        
        RedBlood,
        GreenBlood,
        BlackBlood,
        Bone,
    }
}
