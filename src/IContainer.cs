/*
 * Describes a container by name, weight capacity and a free mode flag; the trading screen skips
 * its cost balance check in free mode.
 */
namespace Milelix.Rpg
{
    public interface IContainer
    {
        float MaxContainerWeight { get; }
        string Name { get; }
        bool FreeMode { get; }
    }

}
