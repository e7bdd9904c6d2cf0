/*
 * Checks the world rules one by one: when a spawn region may respawn, how a spawn config picks a
 * level, how the position cache files objects into sectors, how the path finder heads to a target,
 * what the physics and water helpers report, and how the world UI switches modes. Most tests first
 * call EnterWorld or Game.Start. After that they read the live game through Logic and Player,
 * which come from the static Game helper. The cache and path finder tests build their objects
 * directly, with no game behind them.
 */
using System.Collections.Generic;
using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using Xunit;
using static Milelix.Tests.Game;

namespace Milelix.Tests
{
    /// <summary>The rules the world's jobs rest on.</summary>
    public class WorldRulesTests
    {
        /// <summary>
        /// The smallest position source the cache accepts: a settable point with nothing else
        /// attached.
        /// </summary>
        private class Dot : IPositionGetter
        {
            public Vector3 Position { get; set; }
        }

        /// <summary>
        /// Read through Logic on every use, so it always gives the world of the game that the test
        /// has just entered.
        /// </summary>
        private static WorldState World => Logic.GameState.World;

        /// <summary>
        /// Builds a bare respawn entry holding only an id and a level. That is enough for Get
        /// lookups, and enough to ask about an id the world has no spawned state for.
        /// </summary>
        private static RegionRespawn Region(int id, int level)
        {
            var region = ScriptableObject.CreateInstance<RegionRespawn>();
            region.Id = id;
            region.Level = level;
            return region;
        }

        [Fact]
        public void RespawnNeedsDeadUnitsTheIntervalAndThePlayerOutsideAndRaisesTheLevel()
        {
            EnterWorld();
            var spawn = Logic.CurrentWorldGameObject.SpawnConfig;
            var nest = spawn.Get(41, 0);
            // Id 99 has no spawned region in the world, so the check is expected to fail before
            // any time or death rule applies.
            Assert.False(World.CheckNeedRespawn(Region(99, 0), out _));
            World.CurrentTime = 500;
            // Even well past the start, a nest whose rats are all alive does not respawn.
            Assert.False(World.CheckNeedRespawn(nest, out _));
            var rats = World.RegionsSpawn[41].States.Cast<UnitState>().ToList();
            // One dead rat is enough. The state handed back is the world's own region entry for id
            // 41.
            rats[0].SetParameter(SpecificParameters.CurrentHealth, 0);
            Assert.True(World.CheckNeedRespawn(nest, out var state));
            Assert.Same(World.RegionsSpawn[41], state);
            World.CurrentTime = 450;
            // At 450 the interval has not yet passed, so the same dead rat no longer triggers a
            // respawn.
            Assert.False(World.CheckNeedRespawn(nest, out _));
            World.CurrentTime = 500;
            Player.Position = new Vector3(40, 0, 40);
            // With the player standing at (40, 0, 40) the check fails again. The test name ties
            // this to the player having to be outside the region.
            Assert.False(World.CheckNeedRespawn(nest, out _));
            Player.Position = Vector3.zero;
            // This changes the shared config object itself. A zero interval is expected to give
            // false, not an immediate respawn.
            nest.RecoveryIntervalSeconds = 0;
            Assert.False(World.CheckNeedRespawn(nest, out _));

            // Items picked up count as gone; the village still waits while the player is inside it.
            var village = spawn.Get(40, 0);
            // The list is copied first, because Remove changes the collection being enumerated.
            foreach (var item in World.AllStaticVisible.ToList())
            {
                World.Remove(item);
            }
            World.CurrentTime = 20000;
            Assert.False(World.CheckNeedRespawn(village, out _));
            // At (-30, 0, 0) the player is out of the village, and the village respawns.
            Player.Position = new Vector3(-30, 0, 0);
            Assert.True(World.CheckNeedRespawn(village, out _));

            // The Camp has no level 1: its level 0 spawn comes back as level 1.
            Player.Position = Vector3.zero;
            var bandit = World.RegionsSpawn[42].States.Single();
            ((UnitState)bandit).SetParameter(SpecificParameters.CurrentHealth, 0);
            // Advancing the clock alone is not enough. The run lets the world's own update carry
            // out the respawn.
            World.CurrentTime += 20000;
            Game.Do("run 5");
            var camp = World.RegionsSpawn[42];
            Assert.Equal(1, camp.Level);
            // Get(42, 1) falls back to the level 0 entry, because the Camp lists nothing higher.
            // The region still counts its level up to 1.
            Assert.Same(spawn.Get(42, 0), camp.Config);
            // The dead bandit is removed, and a fresh, living unit takes its place.
            Assert.DoesNotContain(bandit, World.AllUnits);
            Assert.False(((UnitState)camp.States.Single()).IsDead);

            // A world with no respawn entries keeps its clock running.
            spawn.RegionUnitRespawns.Clear();
            var time = World.CurrentTime;
            Assert.DoesNotContain("Exception", Game.Do("run 12"));
            // Twelve seconds are run, and the 11.5 bound leaves room for frame steps.
            Assert.True(World.CurrentTime > time + 11.5);
        }

        [Fact]
        public void SpawnConfigGetPicksTheHighestLevelNotAboveTheAskedOne()
        {
            Game.Start();
            // The config is read from the boot assets, so no world has to be entered.
            var spawn = BootConfig.I.World.WorldGameObject.SpawnConfig;
            Assert.Equal(0, spawn.Get(41, 0).Level);
            Assert.Equal(1, spawn.Get(41, 1).Level);
            // Id 41 has levels 0 and 1. Asking for 7 gives the highest level not above it, which
            // is 1.
            Assert.Equal(1, spawn.Get(41, 7).Level);
            Assert.Equal("Camp", spawn.Get(42, 3).name);
            Assert.Null(spawn.Get(99, 0));
            // With no level low enough, the first entry of the id is kept.
            var own = ScriptableObject.CreateInstance<SpawnConfig>();
            // The Region(6, 0) entry checks that entries of other ids are ignored.
            own.RegionUnitRespawns = new List<RegionRespawn> { Region(5, 2), Region(5, 3), Region(6, 0) };
            // No entry of id 5 is at or below level 0. The first listed entry, at level 2, is
            // returned rather than null.
            Assert.Same(own.RegionUnitRespawns[0], own.Get(5, 0));
            Assert.Same(own.RegionUnitRespawns[1], own.Get(5, 3));
            // Levels listed highest first
            own.RegionUnitRespawns = new List<RegionRespawn> { Region(5, 3), Region(5, 1), Region(5, 2) };
            // Asking for 2 gives the entry at index 2, skipping index 0 (level 3, too high) and
            // index 1 (level 1, lower). The choice therefore does not depend on list order.
            Assert.Same(own.RegionUnitRespawns[2], own.Get(5, 2));
        }

        [Fact]
        public void PositionsCashFindsWholeSectorsAndFollowsMoves()
        {
            // 100 x 100 around the origin: 10 x 10 sectors of 10.
            var cash = new PositionsCash<Dot>(new Bounds(Vector3.zero, new Vector3(100, 20, 100)));
            // a falls in the sector at the origin, and b falls in the neighbouring sector along x.
            var a = new Dot { Position = new Vector3(1, 0, 1) };
            var b = new Dot { Position = new Vector3(14, 0, 1) };
            var corner = new Dot { Position = new Vector3(-50, 0, -50) };
            var outside = new Dot { Position = new Vector3(60, 0, 0) };
            var farEdge = new Dot { Position = new Vector3(50, 0, -50) };
            foreach (var dot in new[] { a, b, corner, outside, farEdge })
            {
                cash.OnPositionUpdated(dot);
            }
            // With 1, GetClosest returns whole neighbouring sectors. It includes b even though b
            // is 13 units from the query point.
            Assert.Equal(new[] { a, b }, cash.GetClosest(new Vector3(1, 0, 1), 1).OrderBy(x => x.Position.x));
            // A true radius of 5 drops b.
            Assert.Equal(new[] { a }, cash.GetInRadius(new Vector3(1, 0, 1), 5));
            // The 30-wide box spans -15 to 15, which covers both a and b.
            Assert.Equal(new[] { a, b }, cash.GetInBounds(new Bounds(Vector3.zero, new Vector3(30, 10, 30))).OrderBy(x => x.Position.x));
            Assert.Equal(new[] { corner }, cash.GetClosest(new Vector3(-49, 0, -49), 1));
            Assert.Equal(new[] { farEdge }, cash.GetClosest(new Vector3(49, 0, -49), 1));
            Assert.Empty(cash.GetInRadius(new Vector3(49, 0, 0), 20));

            a.Position = new Vector3(44, 0, 44);
            // Each move has to be reported. After the update, a is gone from its old sector and
            // found near (45, 0, 45).
            cash.OnPositionUpdated(a);
            Assert.Equal(new[] { b }, cash.GetClosest(new Vector3(1, 0, 1), 1));
            Assert.Equal(new[] { a }, cash.GetClosest(new Vector3(45, 0, 45), 1));
            outside.Position = new Vector3(-1, 0, -1);
            // A dot that moves into the bounds gets filed on its next update.
            cash.OnPositionUpdated(outside);
            Assert.Contains(outside, cash.GetInRadius(Vector3.zero, 2));
            // OnDispose takes the object out of the cache completely.
            cash.OnDispose(a);
            Assert.Empty(cash.GetClosest(new Vector3(45, 0, 45), 1));
        }

        [Fact]
        public void PathFinderLeadsStraightToTheTargetOnTheFlat()
        {
            var path = new PathFinder();
            path.Update(Vector3.zero, new Vector3(10, 0, 0));
            // From the origin to (10, 0, 0): the direction is +x, and the distance is 10.
            Assert.Equal(Vector3.right, path.GetDirection());
            Assert.Equal(10, path.GetDistance(), 3);
            // Rebuilt at most once a second, unless reset.
            path.Update(Vector3.zero, new Vector3(0, 0, 10));
            // The second call, made right after the first, still reports the old +x heading.
            Assert.Equal(Vector3.right, path.GetDirection());
            path.Reset();
            path.Update(Vector3.zero, new Vector3(0, 0, 10));
            Assert.Equal(Vector3.forward, path.GetDirection());

            path = new PathFinder();
            path.Update(new Vector3(1, 0, 1), new Vector3(7, 3, 9));
            // From (1, 0, 1) to (7, 3, 9) the difference is (6, 3, 8). Dropping y gives (6, 0, 8)
            // with length 10, so the direction is (0.6, 0, 0.8).
            Assert.True(Vector3.Distance(new Vector3(0.6f, 0, 0.8f), path.GetDirection()) < 0.001f);
            // The distance keeps the height: the square root of 36 + 9 + 64 is the square root of
            // 109.
            Assert.Equal(System.Math.Sqrt(109), path.GetDistance(), 3);

            // Straight above, the heading is still flat and of length 1.
            path = new PathFinder();
            path.Update(Vector3.zero, new Vector3(0, 5, 0));
            Assert.Equal(0, path.GetDirection().y);
            Assert.Equal(1, path.GetDirection().magnitude, 3);
        }

        [Fact]
        public void PhysicHelperFindsGroundClimbsAndWater()
        {
            Game.Start();
            Game.Do("click StartGame", "run 1");
            var physic = Logic.PhysicHelper;
            // From half a unit above flat ground, the hit is at y 0. From y 3, the test expects no
            // hit.
            Assert.True(physic.TryDetectGround(new Vector3(5, 0.5f, 5), out var ground, Vector3.up));
            Assert.Equal(0, ground.y, 3);
            Assert.False(physic.TryDetectGround(new Vector3(5, 3, 5), out _, Vector3.up));
            // At z 15 the hit is the top of the raised ground at y 1.2. At x -50 the ground lies
            // at -2.5.
            Assert.True(physic.TryDetectGround(new Vector3(0, 1.5f, 15), out ground, Vector3.up));
            Assert.Equal(1.2f, ground.y, 3);
            Assert.True(physic.TryDetectGround(new Vector3(-50, -2, 0), out ground, Vector3.up));
            Assert.Equal(-2.5f, ground.y, 3);
            // Off ground mode the ray stops at the point itself.
            Assert.False(physic.TryDetectGround(new Vector3(5, 0.5f, 5), out _, Vector3.up, false));
            // A point 0.2 below the surface does find ground in this mode.
            Assert.True(physic.TryDetectGround(new Vector3(5, -0.2f, 5), out _, Vector3.up, false));

            // From z 13.3, facing +z, the climb top is found at 1.2. From z 10 the face is out of
            // reach.
            Assert.True(physic.TryGetClimbPoint(new Vector3(0, 0, 13.3f), Vector3.forward, 1.5f, 0.3f, out var top));
            Assert.Equal(1.2f, top.y, 3);
            Assert.False(physic.TryGetClimbPoint(new Vector3(0, 0, 10), Vector3.forward, 1.5f, 0.3f, out _));
            // A roof just above the ledge leaves no room to stand there.
            var roof = new GameObject("Roof");
            // The flat quad at y 2.2 over z 13.5 to 15.5 sits one unit above the ledge top of 1.2.
            roof.AddComponent<MeshCollider>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-1, 2.2f, 13.5f), new Vector3(-1, 2.2f, 15.5f), new Vector3(1, 2.2f, 15.5f), new Vector3(1, 2.2f, 13.5f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };
            Assert.False(physic.TryGetClimbPoint(new Vector3(0, 0, 13.3f), Vector3.forward, 1.5f, 0.3f, out _));
            // The roof is destroyed at once, so it cannot affect the later checks.
            Object.DestroyImmediate(roof);
            Player.Position = new Vector3(0, 0, 12);
            // Moving from z 12 towards z 15 stops at about 13.29, short of the face at 13.5.
            Assert.Equal(13.29f, physic.UnitColliderInterpolate(Player, new Vector3(0, 0, 15), Vector3.up).z, 2);
            // The expected result for (3, 0, 0) over 0.5 s is (2.5, -3, 0).
            Assert.Equal(new Vector3(2.5f, -3, 0), physic.RecalculateVelocityInFreeFalling(new Vector3(3, 0, 0), 0.5f));

            var water = WaterConfig.I;
            // In the lake, y -2.5 is under water and y -1 is not, so the surface lies between
            // them.
            Assert.True(water.CheckPointInWater(new Vector3(-60, -2.5f, 0), out _, out _));
            Assert.False(water.CheckPointInWater(new Vector3(-60, -1, 0), out _, out _));
            Assert.False(water.CheckPointInWater(new Vector3(0, 0.5f, 0), out _, out _));
            // In the river at z -16 the surface is at 1.7, and the current pushes towards +x.
            Assert.True(water.CheckPointInWater(new Vector3(0, 1.5f, -16), out var surface, out var current));
            Assert.Equal(1.7f, surface.y, 2);
            Assert.True(current.x > 0.4f);
            Assert.False(water.CheckPointInWater(new Vector3(0, 2.5f, -16), out _, out _));
            Player.Position = new Vector3(-60, -3, 0);
            // At (-60, -3, 0) the player may swim under water. At x -48, in shallower water, the
            // player may not.
            Assert.True(physic.CheckCanMoveUnderWater(Player));
            Player.Position = new Vector3(-48, -2.5f, 0);
            Assert.False(physic.CheckCanMoveUnderWater(Player));
        }

        [Fact]
        public void WorldUIModesShowTheirScreensAndDialogAndDeathOverride()
        {
            EnterWorld();
            var ui = WorldUIController.I;
            var screens = Logic.UI.UIScreenManager.ScreenContainer;
            Assert.True(Logic.UserInput.GameControllerEnable);
            // In every mode the newest child of the screen container should be that mode's screen
            // clone. Game input stays enabled only in PlayerController mode.
            foreach (var (mode, screen) in new[]
                     {
                         (WorldUIModes.Inventory, "Inventory"), (WorldUIModes.Pause, "Pause"), (WorldUIModes.Settings, "Settings"),
                         (WorldUIModes.PlayerController, "PlayerController")
                     })
            {
                ui.CurrentMode = mode;
                Game.Do("run 0.1");
                Assert.Equal(screen + "(Clone)", screens.GetChild(screens.childCount - 1).name);
                Assert.Equal(mode == WorldUIModes.PlayerController, Logic.UserInput.GameControllerEnable);
            }
            // The same mode again keeps the screen.
            var shown = screens.GetChild(screens.childCount - 1);
            ui.CurrentMode = WorldUIModes.PlayerController;
            Game.Do("run 0.1");
            Assert.Same(shown, screens.GetChild(screens.childCount - 1));

            var villager = World.AllUnits.First(x => x.UnitConfig.name == "Villager");
            var dialogs = Logic.WorldController.DialogController;
            // Starting a dialog while paused switches the mode to Dialog.
            ui.CurrentMode = WorldUIModes.Pause;
            dialogs.StartDialog(villager.UnitConfig.Dialogs.Dialogs[0], villager);
            Game.Do("run 0.1");
            Assert.Equal(WorldUIModes.Dialog, ui.CurrentMode);
            // Death then overrides the dialog.
            Player.SetParameter(SpecificParameters.CurrentHealth, 0);
            Game.Do("run 0.1");
            Assert.Equal(WorldUIModes.Death, ui.CurrentMode);
            Assert.Contains("YouDied", Game.Screen());
            Player.SetParameter(SpecificParameters.CurrentHealth, 100);
            // Only with health restored and the dialog reset does the mode go back to
            // PlayerController.
            dialogs.Reset();
            Game.Do("run 0.1");
            Assert.Equal(WorldUIModes.PlayerController, ui.CurrentMode);
        }
    }
}
