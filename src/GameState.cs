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
            var result = new GameState {Now = DateTime.Now, Town  = TownState.Create()};
            return result;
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
