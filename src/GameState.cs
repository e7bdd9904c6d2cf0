/*
 * The root of the saved game: the current time, the town, and a world that may be null. The
 * serialization hooks pass through to the parts it holds.
 */
using System;

namespace Milelix.Rpg
{
    public class GameState: ISerializable
    {
        public DateTime Now;
        public TownState Town;

        public WorldState World;

        public static GameState Create()
        {
            // World is left null here and is only serialized when it has been set.
            return new GameState {Now = DateTime.Now, Town  = TownState.Create()};
        }

        public void OnBeforeSerialize()
        {
            Town.OnBeforeSerialize();
            World?.OnBeforeSerialize();
        }

        public void OnAfterDeserialize()
        {
            Town.OnAfterDeserialize();
            World?.OnAfterDeserialize();
        }
    }
}
