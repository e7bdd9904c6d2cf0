/*
 * Modes of a testing UI: menu, teleport and time.
 */
namespace Milelix.Rpg
{
    public enum UITestingStates
    {
        Menu,
        Teleport,
        Time
    }
}
