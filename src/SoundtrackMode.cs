/*
 * Music modes for menu, zone, warning, battle, death and victory, plus None.
 */
namespace Milelix.Rpg
{

    public enum SoundtrackMode
    {
        None,
        Menu,
        Zone,
        Warning,
        Battle,
        Death,
        Victory
    }
}
