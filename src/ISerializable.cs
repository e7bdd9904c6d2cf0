/*
 * Two hooks an object provides, one before serialization and one after deserialization.
 */
namespace Milelix.Rpg
{
    public interface ISerializable
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
