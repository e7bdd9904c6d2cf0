/*
 * Checks the rules for hits, equipment, action availability, energy, attitudes, AI states and
 * dialogs against the configs that the boot scene loads. Each test first calls Game.Start and then
 * builds units through NewUnit, which looks up configs by the ids held in the constants. Actions
 * reach a unit in one of two ways: directly through Act, or through InitRandomAction, which the
 * energy test shows also spends energy. Hits are either built with Hit.Create or filled in by hand
 * and passed to ApplyHit. Some tests change config objects in place, such as the sword's block
 * chances and a dialog's start conditions. The AI test drives the started world through Game.Do to
 * get its player and scene units.
 */
using System;
using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using Xunit;

namespace Milelix.Tests
{
    /// <summary>The rules fighting, NPC behaviour and dialogs rest on, checked on the boot scene's configs.</summary>
    public class FightingRulesTests
    {
        /// <summary>
        /// Config ids looked up in ConfigRoster: the first row holds items and the second holds
        /// units.
        /// </summary>
        private const int GoldCoin = 1, Apple = 2, Sword = 3, Bow = 4, Arrow = 5, Shirt = 6;
        private const int Player = 30, Villager = 31, Bandit = 32, Rat = 33, Spider = 34;
        /// <summary>
        /// This counter is shared by every test and never reset, so each unit made through NewUnit
        /// gets its own id from 1000 upward, whatever order the tests run in.
        /// </summary>
        private static ulong _nextId = 1000;

        /// <summary>
        /// Every config lookup in these tests goes through here and returns whatever TryGet gives
        /// for the id as type T.
        /// </summary>
        private static T Config<T>(int id) where T : EntityConfig => ConfigRoster.I.TryGet<T>(id);

        // A unit off the world, carrying and wearing what it is given.
        private static UnitState NewUnit(int configId, params int[] equipment)
        {
            // Every unit made here stands at (150, 0, 150) with identity rotation, so it faces +z.
            // The block cases below rely on that facing.
            var unit = new UnitState(_nextId++, Config<UnitConfig>(configId), new Vector3(150, 0, 150), Quaternion.identity);
            foreach (var id in equipment)
            {
                var equip = Config<HumanoidEquipConfig>(id);
                // The item is added to the container first because TryEquip refuses anything not
                // carried, as the equipment test asserts. The result of TryEquip is not checked,
                // so an item it refuses simply stays carried.
                unit.ContainerData.TryModify(equip, 1);
                unit.TryEquip(equip);
            }
            return unit;
        }

        /// <summary>
        /// Puts the given action type on the unit's action state, with empty animation-event and
        /// move-point arrays, so that Hit.Create reads that type as the action under way.
        /// </summary>
        private static void Act(UnitState unit, UnitActionTypes type)
            => unit.ActionState.InitLocalCord(type, 1, 0, new UnitAnimationEvent[0], new MoveTargetPoint[0]);

        private static float Hp(UnitState unit) => unit.GetParameter(SpecificParameters.CurrentHealth);

        [Fact]
        public void HitTakesTheDamageOfTheActionUnderWay()
        {
            Game.Start();
            var player = NewUnit(Player, Sword, Bow, Arrow);
            var spider = NewUnit(Spider);
            player.FightingState = UnitFightingStates.Melee;
            var sword = player.GetActiveEquipForAttack();

            // No action, or one that is no attack: no damage
            Assert.Equal(0, Hit.Create(player, sword).DamageCutting);
            Act(player, UnitActionTypes.Jump);
            Assert.Equal(0, Hit.Create(player, sword).DamageCutting);

            Act(player, UnitActionTypes.SimpleAttackOneHand);
            var hit = Hit.Create(player, sword, spider);
            // 15 is the cutting damage of the sword's simple one-hand attack; the power attack
            // below doubles it to 30.
            Assert.Equal(15, hit.DamageCutting);
            // Both units stand on the same spot, so this direction is only the difference between
            // their focus points. Assert.Equal compares it exactly through Vector3.Equals.
            Assert.Equal(spider.GetFocusPoint() - player.GetFocusPoint(), hit.AttackDirection);
            Assert.Same(player, hit.UnitSource);
            Assert.Same(sword, hit.Weapon);
            Act(player, UnitActionTypes.Kick);
            hit = Hit.Create(player, sword);
            // A kick deals only stopping damage, 5, and no cutting, even with a sword in hand.
            Assert.Equal((0f, 5f), (hit.DamageCutting, hit.DamageStopping));
            Act(player, UnitActionTypes.PowerAttackOneHand);
            Assert.Equal(30, Hit.Create(player, sword).DamageCutting);
            // Power doubles all but poison
            Act(spider, UnitActionTypes.PowerAttackOneHand);
            // With a null weapon, the spider's own parameters give the damage.
            hit = Hit.Create(spider, null);
            Assert.Equal((10f, 2f), (hit.DamageCutting, hit.DamagePoison));
            Act(spider, UnitActionTypes.Punch);
            Assert.Equal(5, Hit.Create(spider, null).DamageCutting);

            // Shots read the range parameters, here the bow's
            player.FightingState = UnitFightingStates.Range;
            Act(player, UnitActionTypes.SimpleAttackBow);
            // In range stance the attack item is the bow, whose shot deals 8 stabbing and no
            // cutting.
            hit = Hit.Create(player, player.GetActiveEquipForAttack());
            Assert.Equal((0f, 8f), (hit.DamageCutting, hit.DamageStabbing));
            Act(spider, UnitActionTypes.SimpleAttackBow);
            // The spider shoots with no weapon at all, and its shot carries 4 poison.
            Assert.Equal(4, Hit.Create(spider, null).DamagePoison);
        }

        [Fact]
        public void ApplyHitTakesProtectionAndColliderThenReactsBlocksOrDies()
        {
            Game.Start();
            var rat = NewUnit(Rat);
            var player = NewUnit(Player, Shirt);
            // Colliders[0] is the collider that doubles the damage below, the head per the
            // comment.
            var head = player.UnitConfig.Colliders[0];
            var shirt = Config<HumanoidEquipConfig>(Shirt);

            // Cutting 15 less the shirt's 2, doubled on the head
            player.ApplyHit(new Hit { UnitSource = rat, DamageCutting = 15, HitCollider = head });
            // 74 = 100 − 2 × (15 − 2). Together with the 97 below, this shows the player starts at
            // 100 health.
            Assert.Equal(74, Hp(player));
            // The reactions differ: BigHit here, a plain Hit for the small hit below. The source
            // also lands in the attack list, and the shirt loses health.
            Assert.Equal(UnitActionTypes.BigHit, player.ActionState.Type);
            Assert.True(player.UnitAIData.AttackList.ContainsKey(rat));
            Assert.True(player.GetEquipNormalizedHealth(shirt) < 1);
            // Protection takes damage down to nothing, never below
            player = NewUnit(Player, Shirt);
            player.ApplyHit(new Hit { UnitSource = rat, DamageCutting = 1, DamagePoison = 3 });
            // 97 = 100 − 0 − 3: cutting of 1 against the shirt's 2 counts as 0, and all 3 poison
            // comes through.
            Assert.Equal(97, Hp(player));
            Assert.Equal(UnitActionTypes.Hit, player.ActionState.Type);

            // A sword blocks a blow from the front below its damage limit, not from behind nor a shot
            var sword = Config<WeaponEquipConfig>(Sword);
            sword.BlockChance = 1;
            sword.RangeBlockChance = 1;
            var blocks = 0;
            Action<Vector3, Vector3> onBlock = (point, direction) => blocks++;
            UnitState.GlobalOnBlockAttack += onBlock;
            try
            {
                // Each case gives the attack direction, the weapon the hit carries, the cutting
                // damage and whether a block is expected. Vector3.back runs toward a blocker that
                // faces +z, so it is a blow from the front.
                foreach (var (direction, weapon, damage, blocked) in new[]
                         {
                             (Vector3.back, Sword, 20f, true), (Vector3.forward, Sword, 20f, false),
                             (Vector3.back, Bow, 20f, false), (Vector3.back, Sword, 60f, false)
                         })
                {
                    // A fresh bandit for each case resets health, action and attack list. The
                    // unblocked result, 60 − damage, shows a bandit starts at 60 health.
                    var blocker = NewUnit(Bandit, Sword);
                    blocker.FightingState = UnitFightingStates.Melee;
                    blocks = 0;
                    blocker.ApplyHit(new Hit { UnitSource = rat, DamageCutting = damage, AttackDirection = direction, Weapon = Config<WeaponEquipConfig>(weapon) });
                    // A block raises exactly one GlobalOnBlockAttack call and takes no health; any
                    // other outcome raises none.
                    Assert.Equal(blocked, blocks == 1);
                    Assert.Equal(blocked ? 60 : 60 - damage, Hp(blocker));
                    Assert.Equal(blocked, blocker.ActionState.Type == UnitActionTypes.BlockBySword);
                }
            }
            finally
            {
                // GlobalOnBlockAttack is static, so the handler is removed even when an assert
                // fails; otherwise it would stay attached for later tests.
                UnitState.GlobalOnBlockAttack -= onBlock;
            }

            // Health at zero: fatal hit and the death loot; later hits change nothing
            rat.ApplyHit(new Hit { UnitSource = player, DamageCutting = 25 });
            Assert.True(rat.IsDead);
            Assert.Equal(UnitActionTypes.FatalHit, rat.ActionState.Type);
            // The death loot goes into the rat's own container: 5 gold coins.
            Assert.Equal(5, rat.ContainerData.GetCount(Config<InventoryItemConfig>(GoldCoin)));
            rat.ApplyHit(new Hit { UnitSource = player, DamageCutting = 25 });
            // -5 = 20 − 25: health is not floored at zero, and the second hit on the dead rat
            // leaves it unchanged.
            Assert.Equal(-5, Hp(rat));
        }

        [Fact]
        public void ActionsAreAvailableByStanceGearEnergyAndWhatRuns()
        {
            Game.Start();
            var player = NewUnit(Player, Sword, Arrow, Bow);
            bool Can(UnitActionTypes type) => player.IsActionAvailable(type);

            // While idle with sword and bow worn, only the stance changes are open; attacks and
            // leaving a stance are not.
            Assert.True(Can(UnitActionTypes.IdleToMeleeOneHand) && Can(UnitActionTypes.IdleToRangeBow));
            Assert.False(Can(UnitActionTypes.Kick) || Can(UnitActionTypes.Punch) || Can(UnitActionTypes.SimpleAttackOneHand)
                         || Can(UnitActionTypes.MeleeOneHandToIdle) || Can(UnitActionTypes.SimpleAttackBow));
            // Jump needs the ground surface type, which a freshly made unit does not have.
            Assert.False(Can(UnitActionTypes.Jump));
            player.PhysicSurfaceType = PhysicSurfaceTypes.OnGround;
            Assert.True(Can(UnitActionTypes.Jump));

            player.FightingState = UnitFightingStates.Melee;
            // In melee stance the one-hand attacks and the kick open up, along with both ways out
            // of the stance, including straight to the bow stance.
            Assert.True(Can(UnitActionTypes.Kick) && Can(UnitActionTypes.SimpleAttackOneHand) && Can(UnitActionTypes.PowerAttackOneHand)
                        && Can(UnitActionTypes.MeleeOneHandToIdle) && Can(UnitActionTypes.IdleToRangeBow));
            Assert.False(Can(UnitActionTypes.IdleToMeleeOneHand) || Can(UnitActionTypes.SimpleAttackBow));
            // Out of energy
            player.SetParameter(SpecificParameters.PowerAttackEnergy, 0);
            Assert.False(Can(UnitActionTypes.PowerAttackOneHand));

            // The bow shoots only in range stance with arrows on
            player.FightingState = UnitFightingStates.Range;
            Assert.True(Can(UnitActionTypes.SimpleAttackBow));
            Assert.False(Can(UnitActionTypes.IdleToRangeBow) || Can(UnitActionTypes.SimpleAttackOneHand));
            // This removes the only arrow, so the count goes from 1 to 0 and the bow can no longer
            // shoot.
            player.ContainerData.TryModify(Config<InventoryItemConfig>(Arrow), -1);
            Assert.False(Can(UnitActionTypes.SimpleAttackBow));

            // Busy: nothing but the fatal hit
            player.InitRandomAction(UnitActionTypes.Hit);
            Assert.False(Can(UnitActionTypes.Jump));
            // FatalHit stays available while the Hit reaction runs and Jump does not.
            Assert.True(Can(UnitActionTypes.FatalHit));

            // A spider spits its own shell in any stance; a rat has no kick at all
            Assert.True(NewUnit(Spider).IsActionAvailable(UnitActionTypes.SimpleAttackBow));
            var rat = NewUnit(Rat);
            rat.FightingState = UnitFightingStates.Melee;
            Assert.False(rat.IsActionAvailable(UnitActionTypes.Kick));
            Assert.True(rat.IsActionAvailable(UnitActionTypes.Punch));
        }

        [Fact]
        public void EquipmentConflictsBringsShellsAndIsActiveByStance()
        {
            Game.Start();
            // Shield is checked in both directions against daggers and spear; the other pairs are
            // asserted one way only.
            Assert.True(EquipType.OneHand.IsConflict(EquipType.TwoHand) && EquipType.TwoHand.IsConflict(EquipType.Shield)
                        && EquipType.Bow.IsConflict(EquipType.CrossBow) && EquipType.OneHand.IsConflict(EquipType.OneHand));
            Assert.False(EquipType.OneHand.IsConflict(EquipType.Shield) || EquipType.Bow.IsConflict(EquipType.OneHand));
            Assert.True(EquipType.Shield.IsConflict(EquipType.Daggers) && EquipType.Daggers.IsConflict(EquipType.Shield));
            Assert.True(EquipType.Shield.IsConflict(EquipType.Spear) && EquipType.Spear.IsConflict(EquipType.Shield));

            var player = NewUnit(Player, Shirt);
            var (sword, bow, arrow, shirt) = (Config<HumanoidEquipConfig>(Sword), Config<HumanoidEquipConfig>(Bow),
                Config<HumanoidEquipConfig>(Arrow), Config<HumanoidEquipConfig>(Shirt));
            // Not carried: not worn
            Assert.False(player.TryEquip(sword));
            foreach (var item in new[] { sword, bow, arrow })
            {
                player.ContainerData.TryModify(item, 1);
            }
            // Equipping the bow also equips the carried arrow, its shell.
            Assert.True(player.TryEquip(bow));
            Assert.True(player.IsEquipped(arrow));
            // The sword goes on beside the bow, since bow and one-hand do not conflict.
            Assert.True(player.TryEquip(sword));
            Assert.True(player.IsEquipped(bow));
            // While idle only the shirt counts as active; the weapons become active through the
            // stance.
            Assert.Equal(new[] { shirt }, player.GetActiveEquipment());

            player.FightingState = UnitFightingStates.Melee;
            // The items are ordered by config id, so the sword (3) comes before the shirt (6).
            Assert.Equal(new[] { sword, shirt }, player.GetActiveEquipment().OrderBy(x => x.Id));
            // In melee the sword also serves for blocking; in range stance nothing blocks, as
            // checked below.
            Assert.Same(sword, player.GetEquipForBlock());
            // No changing weapons in a fight, but clothes come off
            Assert.False(player.TryUnEquip(sword));
            Assert.False(player.TryEquip(sword));
            Assert.True(player.TryUnEquip(shirt));
            player.FightingState = UnitFightingStates.Range;
            Assert.Same(bow, player.GetActiveEquipForAttack());
            Assert.True(player.TryGetCurrentShell(out var shell) && shell == arrow);
            Assert.Null(player.GetEquipForBlock());

            // Gear worn to its health breaks: one is gone from the bag and the stance drops
            player.AddEquipmentDamage(bow, bow.Health);
            // Damage equal to the bow's full health breaks it: the one carried bow leaves the
            // container, the range stance falls to Idle and the bow is unequipped.
            Assert.Equal(0, player.ContainerData.GetCount(bow));
            Assert.Equal(UnitFightingStates.Idle, player.FightingState);
            Assert.False(player.IsEquipped(bow));
        }

        [Fact]
        public void AttacksSpendEnergyThatComesBackAfterItsCooldown()
        {
            Game.Start();
            var player = NewUnit(Player, Sword, Arrow, Bow);
            float Energy(SpecificParameters type) => player.GetParameter(type);
            player.FightingState = UnitFightingStates.Melee;
            // Each attack takes 1 from its own energy: simple 5 → 4, power 2 → 1, kick 2 → 1. The
            // full values are the ones the refill below restores.
            player.InitRandomAction(UnitActionTypes.SimpleAttackOneHand);
            player.InitRandomAction(UnitActionTypes.PowerAttackOneHand);
            player.InitRandomAction(UnitActionTypes.Kick);
            player.InitRandomAction(UnitActionTypes.Hit);
            Assert.Equal((4f, 1f, 1f), (Energy(SpecificParameters.SimpleAttackEnergy), Energy(SpecificParameters.PowerAttackEnergy),
                Energy(SpecificParameters.KickAttackEnergy)));
            player.FightingState = UnitFightingStates.Range;
            // A bow shot also draws on simple energy, but only 0.5: 4 → 3.5.
            player.InitRandomAction(UnitActionTypes.SimpleAttackBow);
            Assert.Equal(3.5f, Energy(SpecificParameters.SimpleAttackEnergy));

            // Simple and kick energy come back whole after 20 s, power after 60 s
            var controller = new UnitController(player);
            controller.LifeParamsUpdate(19);
            controller.LifeParamsUpdate(0.5f);
            // After 19.5 s nothing has come back, so the refill comes all at once rather than bit
            // by bit.
            Assert.Equal(3.5f, Energy(SpecificParameters.SimpleAttackEnergy));
            controller.LifeParamsUpdate(1);
            controller.LifeParamsUpdate(0.02f);
            // After 20.52 s in total, simple and kick energy are back to their full 5 and 2, while
            // power is still at 1.
            Assert.Equal((5f, 1f, 2f), (Energy(SpecificParameters.SimpleAttackEnergy), Energy(SpecificParameters.PowerAttackEnergy),
                Energy(SpecificParameters.KickAttackEnergy)));
            controller.LifeParamsUpdate(40);
            controller.LifeParamsUpdate(0.02f);
            // After 60.54 s in total, power energy is full again at 2.
            Assert.Equal(2f, Energy(SpecificParameters.PowerAttackEnergy));
        }

        [Fact]
        public void AttitudesDecideWhoIsAttacked()
        {
            Game.Start();
            var (player, villager, bandit, rat) = (NewUnit(Player), NewUnit(Villager), NewUnit(Bandit), NewUnit(Rat));
            // Attitude is one-sided: the rat holds the player hostile, while the player and the
            // bandit hold the rat neutral.
            Assert.Equal("Hostile", rat.CalculateAttitude(player).name);
            Assert.Equal("Neutral", player.CalculateAttitude(rat).name);
            Assert.Equal("Neutral", bandit.CalculateAttitude(rat).name);
            // Either side's hostility is enough
            Assert.True(AIHelper.CheckNeedAttack(player, rat) && AIHelper.CheckNeedAttack(rat, villager) && AIHelper.CheckNeedAttack(villager, bandit));
            Assert.False(AIHelper.CheckNeedAttack(player, villager) || AIHelper.CheckNeedAttack(bandit, rat));
            // A target at zero health is not attacked, even though the rat is hostile to the
            // player.
            rat.SetParameter(SpecificParameters.CurrentHealth, 0);
            Assert.False(AIHelper.CheckNeedAttack(player, rat));
        }

        [Fact]
        public void AIStatesTurnOnEnemiesAndJobs()
        {
            Game.Start();
            // Starts the game from the boot scene and lets it run, so the world and its player
            // unit exist for the checks below.
            Game.Do("click StartGame", "run 2");
            var player = Logic.GameState.World.PlayerUnit;
            // Builds a new controller whose AI state comes from the roster for the given state id.
            UnitController Start(UnitState unit, AIStates state)
            {
                var controller = new UnitController(unit);
                controller.AIState = AIStateRoster.Get(state, controller);
                return controller;
            }
            // Runs one 0.02 s update and returns the type of the state afterwards, since an update
            // can put a different state on the controller.
            Type Step(UnitController controller)
            {
                controller.AIState.Update(0.02f);
                return controller.AIState.GetType();
            }

            foreach (var (config, idle, attack) in new[]
                     {
                         (Rat, typeof(RatIdleAIState), typeof(RatAttackAIState)), (Spider, typeof(SpiderIdleAIState), typeof(SpiderAttackAIState)),
                         (Bandit, typeof(PeopleIdleAIState), typeof(PeopleAttackAIState))
                     })
            {
                var unit = NewUnit(config);
                // Each kind of unit starts from its own state id, and each id leads to that kind's
                // idle class.
                var controller = Start(unit, config == Rat ? AIStates.RatAIIdleRandomWalk : config == Spider ? AIStates.SpiderAIIdleRandomWalk : AIStates.PeopleAIIdle);
                Assert.Equal(idle, Step(controller));
                // An attack-list entry with time left, 5, turns the unit to its attack state on
                // the next step.
                unit.UnitAIData.AttackList.Add(player, 5);
                Assert.Equal(attack, Step(controller));
                // An entry whose time has run out is dropped, and the unit goes back to its idle state
                unit.UnitAIData.AttackList[player] = -1;
                Assert.Equal(idle, Step(controller));
            }

            // Coming out of a fight, people first put their weapon away
            var bandit = NewUnit(Bandit, Sword);
            bandit.FightingState = UnitFightingStates.Melee;
            Step(Start(bandit, AIStates.PeopleAIIdle));
            // On its first idle step, the bandit starts putting the sword away instead of only
            // idling.
            Assert.Equal(UnitActionTypes.MeleeOneHandToIdle, bandit.ActionState.Type);

            // Jobs from the Greeting's answers: LeadMe guides, FollowMe escorts
            var greeting = Config<DialogConfig>(22);
            // Answer 0 is LeadMe and answer 1 is FollowMe. Each is applied by the player to a new
            // villager, whose idle state then switches to the job's state.
            foreach (var (answer, state) in new[] { (0, typeof(PeopleGuidToPlaceAIState)), (1, typeof(PeopleEscortUnitAIState)) })
            {
                var villager = NewUnit(Villager);
                greeting.Answers[answer].Result.ApplyResult(player, villager);
                Assert.Equal(state, Step(Start(villager, AIStates.PeopleAIIdle)));
            }
            // A guide at the Well completes its job and idles
            var guide = NewUnit(Villager);
            greeting.Answers[0].Result.ApplyResult(player, guide);
            // At (20, 0, 21) the guide state counts the guide as at the Well. It finishes the job,
            // empties the job list and credits quest 20 to the player, the job's target.
            guide.Position = new Vector3(20, 0, 21);
            Assert.Equal(typeof(PeopleIdleAIState), Step(Start(guide, AIStates.GuidToPlace)));
            Assert.Empty(guide.UnitAIData.Jobs);
            Assert.Contains(20, player.UnitAIData.CompletedQuestsData);

            // A fighter dodges a unit close in front only when that unit faces its way
            var fighter = Logic.GameState.World.AllUnits.First(x => x.UnitConfig.Id == Villager);
            var target = Logic.GameState.World.AllUnits.First(x => x.UnitConfig.Id == Rat);
            var fighterController = new UnitController(fighter);
            foreach (var (yaw, dodge) in new[] { (-90f, UnitActionTypes.None), (10f, UnitActionTypes.DodgeLeft) })
            {
                (fighter.Position, fighter.Rotation, target.Position) = (new Vector3(100, 0, 100), Quaternion.identity, new Vector3(100, 0, 103));
                (player.Position, player.Rotation) = (new Vector3(100.5f, 0, 101.5f), Quaternion.Euler(0, yaw, 0));
                // The fighter stands at (100, 0, 100) facing +z, with the target 3 ahead and the
                // player 1.5 ahead and 0.5 to the right. At yaw −90 the player faces −x, across
                // the path, and there is no dodge. At yaw 10 the player faces nearly +z like the
                // fighter, and the fighter dodges left, away from it.
                AIHelper.TryStrafeFromFriend(fighterController, target);
                Assert.Equal(dodge, fighter.ActionState.Type);
            }
        }

        [Fact]
        public void DialogsStartOnConditionsAndResultsGiveJobs()
        {
            Game.Start();
            var (greeting, stranger) = (Config<DialogConfig>(22), Config<DialogConfig>(23));
            var quest = Config<QuestConfig>(20);
            var player = NewUnit(Player);
            var villager = NewUnit(Villager);
            // A fresh player and villager meet the conditions of both dialogs, so the villager
            // offers DialogWithNpc to the player.
            Assert.True(greeting.CheckStartConditions(player, villager) && stranger.CheckStartConditions(player, villager));
            Assert.Equal(UnitActionTypes.DialogWithNpc, villager.GetPossibleAction(player));
            // Once only
            villager.UnitAIData.CompletedDialogsData.Add(greeting.Id);
            Assert.False(greeting.CheckStartConditions(player, villager));
            Assert.Equal(UnitActionTypes.None, villager.GetPossibleAction(player));
            // Quest conditions read the player's completed quests
            var needsQuest = new DialogStartCondition { NoCompleteQuests = new QuestConfig[0], CompleteQuests = new[] { quest } };
            // The player has not yet completed quest 20, so this condition fails.
            Assert.False(needsQuest.CheckStartConditions(player, villager));
            player.UnitAIData.CompletedQuestsData.Add(quest.Id);
            Assert.True(needsQuest.CheckStartConditions(player, villager));
            // Once the player has quest 20, the greeting no longer starts even with a new
            // villager, so one of its conditions rules that quest out.
            Assert.False(greeting.CheckStartConditions(player, NewUnit(Villager)));
            stranger.StartCondition = new DialogStartCondition[0];
            // With its conditions replaced by an empty array, the stranger dialog cannot start at
            // all: no conditions means no start.
            Assert.False(stranger.CheckStartConditions(player, NewUnit(Villager)));

            // The three answers of the greeting, in order: LeadMe, FollowMe and Bye.
            var (leadMe, followMe, bye) = (greeting.Answers[0].Result, greeting.Answers[1].Result, greeting.Answers[2].Result);
            bye.ApplyResult(player, villager);
            // Bye gives the villager no job.
            Assert.Empty(villager.UnitAIData.Jobs);
            leadMe.ApplyResult(player, villager);
            // LeadMe adds exactly one job: GuidToPlace, with the player as target, the Well as
            // place and quest 20 to complete.
            var job = villager.UnitAIData.Jobs.Single();
            Assert.Equal((AIJobTypes.GuidToPlace, player, "Well"), (job.Type, job.TargetUnit, job.LocationConfig.name));
            Assert.Equal(new[] { quest }, job.QuestsForCompleting);
            followMe.ApplyResult(player, villager);
            // FollowMe adds an EscortUnit job after the first one, so Last picks it up.
            job = villager.UnitAIData.Jobs.Last();
            Assert.Equal((AIJobTypes.EscortUnit, player), (job.Type, job.TargetUnit));
        }

        [Fact]
        public void CompletingAJobCompletesItsQuestsForItsTargetOnce()
        {
            Game.Start();
            var player = NewUnit(Player);
            var villager = NewUnit(Villager);
            var leadMe = Config<DialogConfig>(22).Answers[0].Result;
            leadMe.ApplyResult(player, villager);
            // Applying LeadMe twice gives the villager two separate jobs; they are not merged.
            leadMe.ApplyResult(player, villager);
            // Completing the first job credits quest 20 to the player, its target, not to the
            // villager, and removes only that job.
            villager.UnitAIData.CompleteJob(villager.UnitAIData.Jobs[0]);
            Assert.Single(villager.UnitAIData.Jobs);
            Assert.Equal(new[] { 20 }, player.UnitAIData.CompletedQuestsData);
            Assert.Empty(villager.UnitAIData.CompletedQuestsData);
            // Completing the second job, which carries the same quest, leaves a single 20 in the
            // player's list.
            villager.UnitAIData.CompleteJob(villager.UnitAIData.Jobs[0]);
            Assert.Empty(villager.UnitAIData.Jobs);
            Assert.Equal(new[] { 20 }, player.UnitAIData.CompletedQuestsData);
        }
    }
}
