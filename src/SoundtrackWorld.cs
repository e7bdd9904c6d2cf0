/*
 * Once per second while enabled, works out the music mode from the player's surroundings. It
 * passes that mode, the player's position and a night flag to the soundtrack controller.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class SoundtrackWorld : MonoBehaviour
    {
        private void OnEnable()
        {
            // Cancelling first keeps a second repeating Tick from stacking up when the component
            // is enabled again.
            CancelInvoke();
            InvokeRepeating(nameof(Tick), 0, 1);
        }

        private void Tick()
        {
            var mode = SoundtrackMode.Zone;
            var unitController = Logic.WorldController.PlayerUnitController;
            var lightingController = Logic.CurrentWorldGameObject.LightingController;
            // The mode is Battle if any living visible unit has the player in its attack list.
            // Otherwise it is Warning if the player's own attack list is non-empty or its fighting
            // state isn't idle.
            foreach (var unit in unitController.VisibleUnits)
            {
                if (unit.IsDead)
                    continue;

                if (!unit.UnitAIData.AttackList.ContainsKey(unitController.UnitState))
                    continue;

                mode = SoundtrackMode.Battle;
                break;
            }

            if (mode == SoundtrackMode.Zone && unitController.UnitState.UnitAIData.AttackList.Count > 0)
                mode = SoundtrackMode.Warning;

            if (mode == SoundtrackMode.Zone && unitController.UnitState.FightingState != UnitFightingStates.Idle)
                mode = SoundtrackMode.Warning;

            var position = unitController.UnitState.Position;
            // It counts as night when the global sun value is zero or below.
            var nightMode = lightingController.CurrentGlobalSun <= 0;
            Logic.Soundtrack.SetMode(mode, position, nightMode);
        }
    }
}
