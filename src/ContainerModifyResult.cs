/*
 * Outcome of a container change; the trading screen shows anything other than Successfully as a
 * localized notice.
 */
namespace Milelix.Rpg
{
    public enum ContainerModifyResult
    {
        Successfully,
        Overload,
        Deficit,
        Error
    }
}
