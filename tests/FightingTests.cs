/*
 * Plays fights, NPC behaviour and a dialog through the shared Game driver, which feeds typed
 * commands such as "click", "run", "axis", "key" and "show" into the host and returns what they
 * print. Each test resets the world with Game.Start, directly or through Enter. It then places
 * units by setting Position, advances game time with "run", and asserts on health, energy,
 * inventory counts, fighting states and the text of the screen dump. Game.Start seeds
 * UnityEngine.Random with 1 and the assembly disables parallel runs, so fixed coordinates pick out
 * the same units in every run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using Xunit;
using static Milelix.Tests.Game;

namespace Milelix.Tests
{
    /// <summary>Fighting, NPC behaviour and dialogs, played through the host as a user plays them.</summary>
    public class FightingTests
    {
        private static float Hp(UnitState unit) => unit.GetParameter(SpecificParameters.CurrentHealth);
        /// <summary>
        /// Resolves the item id to its InventoryItemConfig through ConfigRoster and asks the unit's
        /// container for its count. Below, 3 and 6 are the ids fetched as the sword and shirt
        /// configs, and Count(Player, 5) drops by one with each Shoot.
        /// </summary>
        private static int Count(UnitState unit, int itemId) => unit.ContainerData.GetCount(ConfigRoster.I.TryGet<InventoryItemConfig>(itemId));

        // A new world, after the Villager's auto-start Stranger dialog has played.
        private static void Enter()
        {
            // Unloads the previous scene and starts on a new temporary save folder, so no state
            // carries over from an earlier test.
            Game.Start();
            // Game.EnterWorld runs 8 s and then clicks Answer while a dialog is still in process;
            // this helper only runs 6 s and clicks nothing.
            Game.Do("click StartGame", "run 6");
        }

        // Clicks a button again while the player is still busy (e.g. reeling from a hit), as a user does.
        private static void Press(string button, Func<bool> done)
        {
            // The condition is checked before each click, so nothing is pressed once it already
            // holds. The loop tries at most 6 clicks, 0.7 s apart, which is 4.2 s of game time. If
            // the condition never holds, the loop just ends and the caller's assertions report it.
            for (var i = 0; i < 6 && !done(); i++)
            {
                Game.Do("click " + button, "run 0.7");
            }
        }

        // The actions a unit plays, frame by frame, over some seconds.
        private static List<UnitActionTypes> Actions(UnitState unit, float seconds)
        {
            var actions = new List<UnitActionTypes>();
            // One sample per 0.02 s step, so 1.5 s gives 75 samples and 3 s gives 150.
            for (var i = 0; i < seconds * 50; i++)
            {
                Game.Do("run 0.02");
                // Recording after every short step lets brief actions, such as a jump lasting a
                // few frames, show up in the list.
                actions.Add(unit.ActionState.Type);
            }
            return actions;
        }

        [Fact]
        public void SwordAndKickStrikeTheRatInFrontTillItDiesWithItsGold()
        {
            Enter();
            // Ordering by x makes rats[0] a fixed choice: the rat with the smallest x.
            var rats = Logic.GameState.World.AllUnits.Where(u => u.UnitConfig.name == "Rat").OrderBy(u => u.Position.x).ToArray();
            var rat = rats[0];
            // Sends the second rat far away so that only one rat takes part in the fight.
            rats[1].Position = new Vector3(150, 0, 150);
            Player.Position = new Vector3(40, 0, 42);
            // Draw, turn round and look down at the rat that comes at the player
            Game.Do("click DrawSword", "axis Mouse X 18", "axis Mouse Y -1", "run 0.1", "axis Mouse X 0", "axis Mouse Y 0", "run 1.5");
            Assert.Contains("MeleePanel", Game.Screen());
            Assert.Equal(UnitFightingStates.Melee, rat.FightingState);

            // The rat ends at 5 after a "-15" blow, so it started at 20.
            Press("Attack", () => Hp(rat) < 20);
            Assert.Equal(5, Hp(rat));
            Assert.Contains("Damage \"-15\"", Game.Screen());
            // A kick removes the remaining 5 health.
            Press("Kick", () => rat.IsDead);
            Assert.Equal(0, Hp(rat));
            Assert.Equal(UnitActionTypes.FatalHit, rat.ActionState.Type);
            // The dead rat still holds its 5 of item 1.
            Assert.Equal(5, Count(rat, 1));
            // The rat bit back meanwhile
            Assert.True(Hp(Player) < 100);
            Assert.Contains("Filler fill=", Game.Screen());

            // Both energies were spent below the values they return to later: 5 for simple attacks
            // and 2 for kicks.
            Assert.True(Player.GetParameter(SpecificParameters.SimpleAttackEnergy) < 5);
            Assert.True(Player.GetParameter(SpecificParameters.KickAttackEnergy) < 2);
            // 21 s lets both refill. Exact equality afterwards shows they stop at 5 and 2 rather
            // than climbing further.
            Game.Do("run 21");
            Assert.Equal(5, Player.GetParameter(SpecificParameters.SimpleAttackEnergy));
            Assert.Equal(2, Player.GetParameter(SpecificParameters.KickAttackEnergy));
            Game.Do("click Sheathe", "run 1");
            Assert.Contains("IdlePanel", Game.Screen());
        }

        [Fact]
        public void BowShootsArrowsThatDropToTheGroundOrHitTheBandit()
        {
            Enter();
            var bandit = Unit("Bandit");
            Player.Position = new Vector3(60, 0, -42);
            // Turned right, away from the bandit ahead
            Game.Do("axis Mouse X 9", "run 0.02", "axis Mouse X 0", "axis Fire2 1", "run 0.1", "axis Fire2 0", "run 1");
            Assert.Contains("RangePanel", Game.Screen());
            // The player starts with 11 of item 5, and each Shoot below takes one.
            Assert.Equal(11, Count(Player, 5));

            Game.Do("click Shoot", "run 0.6");
            Assert.Equal(10, Count(Player, 5));
            // Single also asserts that exactly one arrow exists after the first shot.
            var arrow = Logic.WorldRoot.GetComponentsInChildren<ArrowView>().Single();
            // With the player at x = 60, after 0.6 s the arrow is 2 to 15 m ahead and still above
            // the ground.
            Assert.InRange(arrow.transform.position.x, 62, 75);
            Assert.InRange(arrow.transform.position.y, 0.3f, 1.39f);
            Game.Do("run 1");
            // One second later it lies on the ground, y = 0 to two decimals, 20 to 30 m out.
            Assert.InRange(arrow.transform.position.x, 80, 90);
            Assert.Equal(0, arrow.transform.position.y, 2);

            // Turns back by the opposite mouse amount so the next shot faces the bandit.
            Game.Do("axis Mouse X -9", "run 0.02", "axis Mouse X 0", "run 1", "click Shoot", "run 1");
            Assert.Equal(9, Count(Player, 5));
            // 52 after an 8-damage hit means the bandit started at 60, the same value the blocking
            // test checks.
            Assert.Equal(52, Hp(bandit));
            Assert.Contains("Damage \"-8\"", Game.Screen());

            // Past 31 arrows lying about, each new shot takes away the oldest
            Player.Position = new Vector3(100, 0, 100);
            // Adds 30 arrows to the 9 left, so 31 more shots cannot run the quiver dry.
            Player.ContainerData.TryModify(ConfigRoster.I.TryGet<InventoryItemConfig>(5), 30);
            var shots = new List<ArrowView>();
            // Stops once 31 new arrows have been seen; the 100 tries bound the loop if shots fail.
            for (var i = 0; i < 100 && shots.Count < 31; i++)
            {
                var before = Logic.WorldRoot.GetComponentsInChildren<ArrowView>();
                Game.Do("click Shoot", "run 1");
                // Except(before) keeps only the arrows spawned by this shot.
                shots.AddRange(Logic.WorldRoot.GetComponentsInChildren<ArrowView>().Except(before));
            }
            // Unity's overloaded == reports a destroyed object as null, so the first arrow has
            // been removed while every newer one remains.
            Assert.True(arrow == null);
            Assert.All(shots, x => Assert.True(x != null));
        }

        [Fact]
        public void SwordBlocksWithSparksAndWornGearBreaks()
        {
            Enter();
            var sword = ConfigRoster.I.TryGet<WeaponEquipConfig>(3);
            var shirt = ConfigRoster.I.TryGet<HumanoidEquipConfig>(6);
            // This writes to the roster's shared sword config. With BlockChance at 1, the test
            // expects the bandit's health to stay at 60.
            sword.BlockChance = 1;
            var bandit = Unit("Bandit");
            Player.Position = new Vector3(60, 0, -32);
            // Sparks at the bandit, where the player's blows land
            var sparks = 0;
            // Block events count only within 1 m of the bandit's focus point; blocks anywhere else
            // are ignored.
            Action<Vector3, Vector3> onBlock = (point, direction) => sparks += Vector3.Distance(point, bandit.GetFocusPoint()) < 1 ? 1 : 0;
            // The event is static, so the handler is removed in finally. Otherwise it would stay
            // subscribed after this test and keep receiving block events.
            UnitState.GlobalOnBlockAttack += onBlock;
            try
            {
                Game.Do("click DrawSword", "run 1.5");
                Press("Attack", () => sparks > 0);
            }
            finally
            {
                UnitState.GlobalOnBlockAttack -= onBlock;
            }
            Assert.Equal(60, Hp(bandit));
            // Even blocked blows wear the sword down.
            Assert.True(Player.GetEquipNormalizedHealth(sword) < 1);

            // Worn out, the sword breaks and the stance falls back to idle; then the shirt gives way
            sword.Health = 1;
            shirt.Health = 1;
            Press("Attack", () => Count(Player, 3) == 0);
            Assert.Equal(0, Count(Player, 3));
            Assert.Contains("IdlePanel", Game.Screen());
            // Gives the bandit's blows up to 25 s to wear the shirt away, checking once per
            // second.
            for (var i = 0; i < 25 && Count(Player, 6) > 0; i++)
            {
                Game.Do("run 1");
            }
            Assert.True(Hp(Player) < 100);
            Assert.Equal(0, Count(Player, 6));
            Assert.False(Player.IsEquipped(shirt));
        }

        [Fact]
        public void RatsWanderNearHomeAndAttackThePlayerOnSight()
        {
            Enter();
            var rats = Logic.GameState.World.AllUnits.Where(u => u.UnitConfig.name == "Rat").ToArray();
            Player.Position = new Vector3(40, 0, 16);
            Game.Do("run 25");
            // Measures how far each rat is from its AI home after 25 s.
            var strays = rats.Select(rat => Vector3.Distance(rat.Position, rat.UnitAIData.HomePosition)).ToArray();
            // At least one rat must have moved, yet every rat stays within 6 m of home.
            Assert.Contains(strays, stray => stray > 0.1f);
            Assert.All(strays, stray => Assert.True(stray < 6));
            // From (40, 0, 16) no rat has the player on its attack list.
            Assert.All(rats, rat => Assert.Empty(rat.UnitAIData.AttackList));

            // In front of a rat
            Player.Position = rats[0].Position + rats[0].ForwardAxis * 4;
            Game.Do("run 3");
            Assert.Contains(Player, rats[0].UnitAIData.AttackList.Keys);
            Assert.Equal(UnitFightingStates.Melee, rats[0].FightingState);
            Assert.True(Hp(Player) < 100);
        }

        [Fact]
        public void SpiderJumpsDownAtThePlayerAndSpitsFromAfar()
        {
            Enter();
            // Spawns the units of region respawn 41 at level 1 so that a Spider exists for Unit to
            // find.
            var nest = Logic.CurrentWorldGameObject.SpawnConfig.RegionUnitRespawns.First(r => r.Id == 41 && r.Level == 1);
            Logic.GameState.World.Respawn(nest.SpawnData.CreateStates(), nest, 1);
            var spider = Unit("Spider");
            // On the rock, with the player out of sight
            spider.Position = new Vector3(0, 1.2f, 16.2f);
            // The first second runs with the player far away at z = 42; the player is then put 2 m
            // in front of the rock on z.
            Player.Position = new Vector3(0, 0, 42);
            Game.Do("run 1");
            Player.Position = new Vector3(0, 0, 18.2f);
            // The jump must appear within the next 75 samples.
            Assert.Contains(UnitActionTypes.Jump, Actions(spider, 1.5f));

            // On the ground 6.8 m from the player, the spider must use its bow attack within 150
            // samples.
            spider.Position = new Vector3(0, 0, 25);
            Assert.Contains(UnitActionTypes.SimpleAttackBow, Actions(spider, 3));
            Assert.True(Hp(Player) < 100);
        }

        [Fact]
        public void BanditShootsFromAfarAndDrawsTheSwordCloseThroughIdle()
        {
            Enter();
            var bandit = Unit("Bandit");
            Player.Position = new Vector3(60, 0, -15);
            Game.Do("run 3");
            Assert.Equal(UnitFightingStates.Range, bandit.FightingState);
            Assert.True(Hp(Player) < 100);

            Player.Position = new Vector3(60, 0, -27);
            // Records each change of stance over 100 steps of 0.02 s. The expected sequence shows
            // the bandit passes through Idle between Range and Melee.
            var stances = new List<UnitFightingStates> { bandit.FightingState };
            for (var i = 0; i < 100; i++)
            {
                Game.Do("run 0.02");
                if (stances.Last() != bandit.FightingState)
                {
                    stances.Add(bandit.FightingState);
                }
            }
            Assert.Equal(new[] { UnitFightingStates.Range, UnitFightingStates.Idle, UnitFightingStates.Melee }, stances);

            // The Rock behind the player does not block the line of fire: it shoots from where it stands
            bandit.Position = new Vector3(0, 0, -2);
            // 15.2 m from the bandit along z.
            Player.Position = new Vector3(0, 0, 13.2f);
            var hp = Hp(Player);
            Game.Do("run 10");
            Assert.Equal(UnitFightingStates.Range, bandit.FightingState);
            // After 10 s the bandit is still at the same position, so it shot without moving.
            Assert.Equal(new Vector3(0, 0, -2), bandit.Position);
            Assert.True(Hp(Player) < hp);
        }

        [Fact]
        public void VillagerEatsWhenHurtGuidesToTheWellAndEscorts()
        {
            Enter();
            var villager = Unit("Villager");
            // At 20 health the villager eats within 1 s and is back at 30 or more, with 3 of item
            // 2 left.
            villager.SetParameter(SpecificParameters.CurrentHealth, 20);
            Game.Do("run 1");
            Assert.True(Hp(villager) >= 30);
            Assert.Equal(3, Count(villager, 2));

            // LeadMe's result: the player follows the villager to the Well
            var greeting = ConfigRoster.I.TryGet<DialogConfig>(22);
            // Applies the first answer's result directly, without playing the dialog.
            greeting.Answers[0].Result.ApplyResult(Player, villager);
            for (var i = 0; i < 10; i++)
            {
                Game.Do("run 1");
                // Each second the player is put about 1.41 m behind the villager so it keeps
                // following.
                Player.Position = villager.Position - new Vector3(1, 0, 1);
            }
            // The villager ends within 2.5 m of (20, 0, 20), its job list is empty, and quest 20
            // is recorded as complete.
            Assert.True(Vector3.Distance(villager.Position, new Vector3(20, 0, 20)) < 2.5f);
            Assert.Empty(villager.UnitAIData.Jobs);
            Assert.Contains(20, Player.UnitAIData.CompletedQuestsData);

            // FollowMe's result: it keeps up with the player and takes on the bandit that shoots at the player
            greeting.Answers[1].Result.ApplyResult(Player, villager);
            // Starts the follower 8 m away; after 3 s it must be within 5 m of the player.
            Player.Position = villager.Position + new Vector3(8, 0, 0);
            Game.Do("run 3");
            Assert.True(Vector3.Distance(villager.Position, Player.Position) < 5);
            Player.Position = new Vector3(60, 0, -20);
            // Places the villager about 2.83 m from the player, near the bandit.
            villager.Position = new Vector3(58, 0, -18);
            Game.Do("run 2");
            Assert.Contains(Unit("Bandit"), villager.UnitAIData.AttackList.Keys);
            Assert.Equal(UnitFightingStates.Melee, villager.FightingState);
        }

        [Fact]
        public void VillagerTalksOnceWhileTheWorldWaits()
        {
            // Uses Game.Start rather than Enter, so the auto-start dialog can be observed.
            Game.Start();
            // The villager walks up for its auto-start dialog
            var screen = Game.Do("click StartGame", "run 3", "show");
            Assert.Contains("Speaker \"Villager\"", screen);
            Assert.Contains("Phrase \"Dialogs/WhoAreYou\"", screen);
            Game.Do("run 3");
            var villager = Unit("Villager");
            // Places the player 1 m from the villager so that Use reaches it.
            villager.Position = new Vector3(10, 0, 0);
            Player.Position = new Vector3(9, 0, 0);

            screen = Game.Do("run 0.5", "click Use", "run 0.5", "show");
            Assert.Contains("Answer(Clone) \"Dialogs/Hello\"", screen);
            screen = Game.Do("click Dialogs/Hello", "run 0.3", "show");
            Assert.Contains("Speaker \"Villager\"", screen);
            Assert.Contains("Phrase \"Dialogs/Hello\"", screen);
            var time = Logic.GameState.World.CurrentTime;
            // During the dialog the camera sits at the villager's focus point plus one unit
            // forward and one unit right.
            Assert.Equal(villager.GetFocusPoint() + villager.ForwardAxis + villager.RightAxis, Camera.main.transform.position);
            var jaw = WorldViewer.I.TryGetView(villager).GetComponentInChildren<BoneFaceAnimation>().Bone;
            // More than 2 distinct jaw rotations over 10 frames show the jaw moving while the
            // villager speaks.
            var poses = new HashSet<float>();
            for (var i = 0; i < 10; i++)
            {
                Game.Do("run 0.02");
                poses.Add(jaw.localRotation.x);
            }
            Assert.True(poses.Count > 2);

            // Escape moves on to the player's line.
            screen = Game.Do("key Escape", "run 0.3", "show");
            Assert.Contains("Speaker \"Player\"", screen);
            Assert.Contains("Phrase \"Dialogs/Hi\"", screen);
            screen = Game.Do("click Skip", "run 0.3", "show");
            Assert.Contains("\"Dialogs/LeadMe\"", screen);
            Assert.Contains("\"Dialogs/FollowMe\"", screen);
            Assert.Contains("\"Dialogs/Bye\"", screen);
            Assert.Equal(time, Logic.GameState.World.CurrentTime);

            // LeadMe closes the dialog, gives the villager a single GuidToPlace job and lets time
            // run again.
            screen = Game.Do("click Dialogs/LeadMe", "run 0.5", "show");
            Assert.Contains("PlayerController", screen);
            Assert.Equal(AIJobTypes.GuidToPlace, villager.UnitAIData.Jobs.Single().Type);
            Assert.True(Logic.GameState.World.CurrentTime > time);
            // Greeting is once only: Use offers nothing now
            Player.Position = villager.Position + new Vector3(1, 0, 0);
            // After the greeting has been used once, Use opens no dialog.
            screen = Game.Do("run 0.1", "click Use", "run 0.5", "show");
            Assert.DoesNotContain("Dialog(Clone)", screen);
        }
    }
}
