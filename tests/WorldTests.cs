/*
 * Plays the world the way a user does, through the test host. It clicks buttons, presses keys,
 * sets input axes, runs time, and then reads the screen text and the live game state. A shared
 * save folder, returned by EnterWorld and passed back to Game.Start, lets tests check that a new
 * start continues the saved world. The helpers below count inventory stacks, look for loose items
 * in the world, and kill a unit with one big hit.
 */
using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Milelix.Tests.Game;

namespace Milelix.Tests
{
    /// <summary>The world's jobs, played through the host as a user plays them.</summary>
    public class WorldTests
    {

        /// <summary>
        /// The UI mode of the current world, read fresh each time.
        /// </summary>
        private static WorldUIModes Mode => WorldUIController.I.CurrentMode;

        // A new world, past the villager's auto-start dialog.

        private static int Count(string item) => Player.ContainerData.GetInventory().Where(x => x.ItemConfig.name == item).Sum(x => x.Count);

        /// <summary>
        /// True while an item with this config name still lies loose in the world.
        /// </summary>
        private static bool Lying(string item) => Logic.GameState.World.AllStaticVisible.Any(x => x.VisibleObjectConfig.name == item);

        /// <summary>
        /// 1000 cutting damage, dealt by the unit to itself.
        /// </summary>
        private static void Kill(UnitState unit) => unit.ApplyHit(new Hit { DamageCutting = 1000, UnitSource = unit });

        [Fact]
        public void StartShowsTheWorldAndContinuesTheSave()
        {
            Game.Start();
            // A seed whose first water update falls before the new world's state exists
            UnityEngine.Random.InitState(49);
            // Each step returns the host's output, so the log of this start can be searched for
            // loading stages and exceptions.
            var loading = Game.Do("click StartGame", "run 1");
            Assert.Contains("loading[instantiate world]", loading);
            Assert.Contains("loading[starting world]", loading);
            Assert.DoesNotContain("Exception", loading);
            Assert.Contains("PlayerController", Game.Screen());
            Assert.Equal(Vector3.zero, Player.Position);
            // The starting equipment, in order.
            Assert.Equal(new[] { "Sword", "Bow", "Arrow", "Shirt" }, Player.CurrentEquipment.Select(x => x.name));
            var units = Logic.GameState.World.AllUnits.Select(x => x.UnitConfig.name).ToList();
            Assert.Equal(new[] { "Bandit", "Player", "Rat", "Rat", "Villager" }, units.OrderBy(x => x));
            Assert.True(Lying("Sword") && Lying("Apple"));
            // The camera is expected to settle within 3 units of the player's focus point.
            Assert.True(Vector3.Distance(CameraController.I.transform.position, Player.GetFocusPoint()) < 3);

            var data = EnterWorld();
            var time = Logic.GameState.World.CurrentTime;
            // The player stands next to the loose sword, so E picks it up. The player then walks
            // forward.
            Player.Position = new Vector3(2, 0, 1);
            Game.Do("run 0.5", "key E", "run 1", "axis Vertical 1", "run 1", "axis Vertical 0", "run 1");
            // The runs add up to 3.5 s. The 3.4 bound leaves room for frame steps.
            Assert.True(Logic.GameState.World.CurrentTime >= time + 3.4);
            var position = Player.Position;
            Assert.True(position.z > 3 && !Lying("Sword"));
            // The game saves every 10 s; a new start on the same folder continues the world.
            Game.Do("run 11");
            var clock = Logic.GameState.World.CurrentTime;
            Game.Start(data);
            Game.Do("click StartGame", "run 1");
            Assert.True(Vector3.Distance(position, Player.Position) < 0.1f);
            // The sword from the starting equipment plus the picked-up one gives two.
            Assert.Equal(2, Count("Sword"));
            Assert.False(Lying("Sword"));
            Assert.True(Lying("Apple"));
            Assert.Equal(5, Logic.GameState.World.AllUnits.Count());
            // The saved clock may trail by up to one save period, hence the lower bound of clock -
            // 10.
            Assert.InRange(Logic.GameState.World.CurrentTime, clock - 10, clock + 2);
        }

        [Fact]
        public void NearUnitsActAndARegionRespawnsAtItsNextLevel()
        {
            EnterWorld();
            var bandit = Unit("Bandit");
            // Spawned units start in the air and land when first simulated: the far bandit waits.
            Assert.Equal(PhysicSurfaceTypes.InAir, bandit.PhysicSurfaceType);
            // Standing near the bandit lets it be simulated, so it lands.
            Player.Position = new Vector3(40, 0, -30);
            Game.Do("run 1");
            Assert.Equal(PhysicSurfaceTypes.OnGround, bandit.PhysicSurfaceType);

            Player.Position = Vector3.zero;
            var rats = Logic.GameState.World.AllUnits.Where(x => x.UnitConfig.name == "Rat").ToList();
            // Both rats of region 41 are killed.
            rats.ForEach(Kill);
            // Past the nest's 60 s interval with the debug menu's clock.
            Game.Do("click DebugToggle", "click Time", "click Add +5 min", "run 5");
            var nest = Logic.GameState.World.RegionsSpawn[41];
            Assert.Equal(1, nest.Level);
            // Level 1 of the nest spawns two rats and a spider.
            Assert.Equal(new[] { "Rat", "Rat", "Spider" }, nest.States.Select(x => x.VisibleObjectConfig.name).OrderBy(x => x));
            Assert.DoesNotContain(rats[0], Logic.GameState.World.AllUnits);
            Assert.Contains(Logic.GameState.World.AllUnits, x => x.UnitConfig.name == "Spider" && !x.IsDead);
        }

        [Fact]
        public void MovingWalksTurnsJumpsClimbsSwimsAndDives()
        {
            EnterWorld();
            // After two seconds of forward input the speed has settled at 5.
            Game.Do("axis Vertical 1", "run 2");
            Assert.Equal(5, Player.Velocity.magnitude, 1);
            Game.Do("axis Vertical 0", "run 1");
            // Even with braking, the player has gone past z 8.
            Assert.True(Player.Position.z > 8);
            Assert.Equal(0, Player.Position.y, 2);
            Assert.Equal(PhysicSurfaceTypes.OnGround, Player.PhysicSurfaceType);
            // Against the Rock, Jump climbs onto it.
            Game.Do("axis Vertical 1", "run 2", "axis Vertical 0", "run 0.5", "axis Jump 1", "run 0.04", "axis Jump 0", "run 1.5");
            Assert.Equal(1.2f, Player.Position.y, 1);
            Assert.True(Player.Position.z > 13.5f);

            // Mouse X turns the player; walking back is slower.
            Player.Position = Vector3.zero;
            // Holding Mouse X for 0.18 s turns about 90 degrees, from +z to +x.
            Game.Do("axis Mouse X 1", "run 0.18", "axis Mouse X 0", "run 1");
            Assert.True(Vector3.Angle(Vector3.right, Player.ForwardAxis) < 5);
            Game.Do("axis Vertical -1", "run 2");
            // Facing +x, backward input moves along -x at 2.5, half the forward speed.
            Assert.Equal(-2.5f, Player.Velocity.x, 1);
            Game.Do("axis Vertical 0", "run 1", "axis Jump 1", "run 0.04", "axis Jump 0", "run 0.3");
            Assert.Equal(PhysicSurfaceTypes.InAir, Player.PhysicSurfaceType);
            Assert.True(Player.Position.y > 0.1f);
            Game.Do("run 2");
            Assert.Equal(PhysicSurfaceTypes.OnGround, Player.PhysicSurfaceType);
            Assert.Equal(0, Player.Position.y, 2);

            // Into the lake (west of x -40): swimming, then a dive and back up.
            Game.Do("axis Mouse X 1", "run 0.36", "axis Mouse X 0", "run 1");
            Player.Position = new Vector3(-45, -1.25f, 0);
            Game.Do("axis Vertical 1", "run 4", "axis Vertical 0", "run 1");
            Assert.Equal(PhysicSurfaceTypes.OnWater, Player.PhysicSurfaceType);
            Assert.True(Player.Position.x < -50);
            // A Jump tap while swimming dives. Seven seconds later the player has come back up.
            Game.Do("axis Jump 1", "run 0.04", "axis Jump 0", "run 0.3");
            Assert.Equal(PhysicSurfaceTypes.UnderWater, Player.PhysicSurfaceType);
            Game.Do("run 7");
            Assert.Equal(PhysicSurfaceTypes.OnWater, Player.PhysicSurfaceType);

            // The River's current carries the player downhill, towards +x.
            Player.Position = new Vector3(0, 0, -16);
            // After the teleport the surface type is set by hand, and the next run detects the
            // river from there.
            Player.PhysicSurfaceType = PhysicSurfaceTypes.OnGround;
            Game.Do("run 1");
            Assert.Equal(PhysicSurfaceTypes.OnWater, Player.PhysicSurfaceType);
            var x = Player.Position.x;
            Game.Do("run 2");
            Assert.True(Player.Position.x > x + 0.5f);

            // Mobile mode: the stick walks, the look pad turns.
            Player.Position = Vector3.zero;
            Player.PhysicSurfaceType = PhysicSurfaceTypes.OnGround;
            Logic.UserInput.MobileMode = true;
            var stick = Logic.UI.GetComponentInChildren<UserInputJoystick>();
            stick.OnPointerDown(new PointerEventData { position = Vector2.zero });
            // Dragging the stick 108 pixels up gives forward motion above speed 4.
            stick.OnDrag(new PointerEventData { position = new Vector2(0, 108) });
            Game.Do("run 1");
            stick.OnPointerUp(new PointerEventData());
            Assert.True(Player.Velocity.magnitude > 4);
            var forward = Player.ForwardAxis;
            // A 960-pixel horizontal drag on the look pad turns the player by more than 80
            // degrees.
            Logic.UI.GetComponentInChildren<UIInputLookTouchpad>().OnDrag(new PointerEventData { delta = new Vector2(960, 0) });
            Game.Do("run 1");
            Assert.True(Vector3.Angle(forward, Player.ForwardAxis) > 80);
        }

        [Fact]
        public void UsePicksUpLootsAndTradesWithTheWarehouse()
        {
            EnterWorld();
            var sword = ConfigRoster.I.TryGet<InventoryItemConfig>(3);
            // Fifteen extra swords put the player over the weight limit, so the E pickup fails
            // with an OVERLOAD notification.
            Player.ContainerData.TryModify(sword, 15, true);
            Player.Position = new Vector3(2, 0, 1);
            Game.Do("run 0.5", "key E", "run 1");
            Assert.Contains("Notification \"OVERLOAD\"", Game.Screen());
            Assert.True(Lying("Sword"));
            Player.ContainerData.TryModify(sword, -15, true);
            // With the extra swords removed, E is pressed again.
            Game.Do("key E", "run 1");
            Player.Position = new Vector3(2.5f, 0, 1.5f);
            // At (2.5, 0, 1.5) the Use button picks up what remains. Afterwards the sword and the
            // apple are both gone from the ground.
            Game.Do("run 0.5", "click Use", "run 1");
            Assert.False(Lying("Sword") || Lying("Apple"));
            Assert.Equal(2, Count("Sword"));
            // The three starting apples plus the picked-up one make four.
            Assert.Equal(4, Count("Apple"));

            var villager = Unit("Villager");
            villager.Position = new Vector3(1, 0, 1);
            Kill(villager);
            // With the dead villager next to the player, E opens trading with the body.
            Game.Do("run 2", "key E", "run 1");
            Assert.Equal(WorldUIModes.Trading, Mode);
            Assert.Contains("Theirs \"Villager\"", Game.Screen());
            // Taking the villager's apple raises the count to five.
            Game.Do("click Theirs/Apple", "click Confirm");
            Assert.Equal(5, Count("Apple"));
            Game.Do("click Back", "run 1");
            Assert.Equal(WorldUIModes.PlayerController, Mode);

            // At (0, 0, 6) a trade hint appears, and the Bag opens trading with the warehouse
            // instead of the plain inventory.
            Player.Position = new Vector3(0, 0, 6);
            Game.Do("run 1.5");
            Assert.Contains("TradeHint", Game.Screen());
            Game.Do("click Bag");
            var screen = Game.Screen();
            Assert.Contains("PlayerTrading", screen);
            Assert.Contains("Theirs \"Warehouse\"", screen);
        }

        [Fact]
        public void InventoryShowsCardsAndUsesItems()
        {
            EnterWorld();
            // At 50 health, eating an apple brings the player to 60.
            Player.SetParameter(SpecificParameters.CurrentHealth, 50);
            Game.Do("click Bag");
            var screen = Game.Screen();
            Assert.Contains("Weight \"6.35/50\"", screen);
            const string card = "Card(Clone) \"{0}\"\n        Icon\n        Count \"{1}\"\n        Info \"Info\"\n";
            // The carriage returns are dropped so the newline-based card template matches.
            screen = screen.Replace("\r", "");
            Assert.Contains(string.Format(card, "Apple", 3), screen);
            // Equipment cards carry a durability bar and, when equipped, the selection mark.
            Assert.Contains(string.Format(card, "Shirt", 1) + "        Selection\n        Progress", screen);
            Game.Do("click Items/Apple", "run 1");
            Assert.Equal(60, Player.GetParameter(SpecificParameters.CurrentHealth));
            Assert.Equal(2, Count("Apple"));
            // Clicking an equipped item unequips it.
            Game.Do("click Items/Sword");
            Assert.DoesNotContain(Player.CurrentEquipment, x => x.name == "Sword");
            // The shirt comes off, and the re-equipped sword is appended after the bow and the
            // arrow.
            Game.Do("click Items/Shirt", "click Items/Sword");
            Assert.Equal(new[] { "Bow", "Arrow", "Sword" }, Player.CurrentEquipment.Select(x => x.name));
            Assert.Contains(string.Format(card, "Shirt", 1) + "        Progress", Game.Screen().Replace("\r", ""));

            Game.Do("click Items/Bow/Info");
            screen = Game.Screen();
            Assert.Contains("Name \"Bow\"", screen);
            Assert.Contains("Cost: 40", screen);
            Assert.Contains("+8 RangeAttackStabbing", screen);
            // Close shuts the item info first. A second Close leaves the inventory.
            Game.Do("click Close");
            Assert.DoesNotContain("ItemInfo", Game.Screen());
            Assert.Equal(WorldUIModes.Inventory, Mode);
            Game.Do("click Close");
            Assert.Equal(WorldUIModes.PlayerController, Mode);
            // Escape from the inventory also returns to the player controller.
            Game.Do("click Bag", "key Escape");
            Assert.Contains("PlayerController", Game.Screen());
        }

        [Fact]
        public void PauseSettingsResumeExitAndGiveUp()
        {
            var data = EnterWorld();
            Game.Do("key Escape");
            Assert.Contains("ExitToMenu", Game.Screen());
            // From the pause screen, Tab opens settings and Back returns to pause.
            Game.Do("key Tab");
            Assert.Contains("Quality", Game.Screen());
            Game.Do("click Back");
            Assert.Contains("Resume", Game.Screen());
            Game.Do("click Resume");
            Assert.Equal(WorldUIModes.PlayerController, Mode);

            Player.Position = new Vector3(20, 0, 20);
            // Exiting to the menu at (20, 0, 20) leaves no world object, only the town view.
            Game.Do("run 1", "key Escape", "click ExitToMenu", "run 1");
            var screen = Game.Screen();
            Assert.Contains("MainMenu", screen);
            Assert.Contains("Farm", screen);
            Assert.True(Logic.CurrentWorldGameObject == null && Logic.CurrentTownView != null);
            Game.Do("run 10");
            Game.Start(data);
            Game.Do("click StartGame", "run 1");
            // A restart on the same data puts the player back at x 20.
            Assert.Equal(20, Player.Position.x, 1);

            // Giving up from the pause menu goes back to the main menu with the player dead.
            Game.Do("key Escape", "click GiveUp", "run 1");
            Assert.Contains("MainMenu", Game.Screen());
            Assert.True(Player.IsDead);
        }

        [Fact]
        public void DeathShowsTheDeathScreen()
        {
            EnterWorld();
            Kill(Player);
            Game.Do("run 1");
            Assert.Contains("Title \"YouDied\"", Game.Screen());
            Game.Do("click ExitToMenu", "run 1");
            Assert.Contains("StartGame", Game.Screen());
            // The next world revives the player at full health at the town's restore spawn
            Game.Do("click StartGame", "run 2");
            Assert.Equal(100, Player.GetParameter(SpecificParameters.CurrentHealth));
            // The player comes back within 0.1 of the origin in x and z.
            Assert.True(Mathf.Abs(Player.Position.x) + Mathf.Abs(Player.Position.z) < 0.1f);
            Assert.Equal(WorldUIModes.PlayerController, Mode);
        }

        [Fact]
        public void DebugMenuTeleportsAndAddsTime()
        {
            EnterWorld();
            Game.Do("click DebugToggle");
            Assert.Contains("DebugOption(Clone) \"Teleport\"", Game.Screen());
            Game.Do("click Teleport");
            Assert.Contains("DebugOption(Clone) \"VillagePoint\"", Game.Screen());
            // The lake point puts the player at x -38.
            Game.Do("click LakePoint", "run 0.5");
            Assert.Equal(-38, Player.Position.x, 1);
            Game.Do("click Time");
            var time = Logic.GameState.World.CurrentTime;
            Game.Do("click Add +15 min");
            // Fifteen minutes add 900 s and five more bring the total to 1200. The 0.1 bound
            // leaves room for frame time.
            Assert.InRange(Logic.GameState.World.CurrentTime - time, 900, 900.1);
            Game.Do("click Add +5 min");
            Assert.InRange(Logic.GameState.World.CurrentTime - time, 1200, 1200.1);
        }
    }
}
