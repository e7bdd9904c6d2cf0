// Host program, not part of the game: it plays the engine's part by building the boot scene the Unity editor would have saved.
using System.Collections.Generic;
using System.Reflection;
using Milelix.Rpg;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Act = Milelix.Rpg.UnitActionTypes;

namespace Milelix.Host
{
    /// <summary>
    /// The boot scene of ../shared/boot-scene.md, built in code: configs, prefabs and screens with blank
    /// placeholders for art. Prefabs live under an inactive holder, so their scripts run only in clones.
    /// </summary>
    public static class BootScene
    {
        /// <summary>
        /// Layer index shared by the river object and the water config. BuildWorld puts the river
        /// on this layer and builds WaterConfig.RiverMask as 1 &lt;&lt; 4 = 16, so changing this
        /// one constant moves both together, while hard-coding either side would split them.
        /// </summary>
        private const int RiverLayer = 4;

        /// <summary>
        /// Parent of every prefab root that Prefab creates. Build sets it before any builder runs,
        /// and each call of Build replaces it with a fresh holder. Before the first Build it is
        /// null, and SetParent(null) would leave a prefab active at the scene root.
        /// </summary>
        private static Transform _holder;

        /// <summary>
        /// Builds every asset in dependency order: items before buildings and spawns, quests before
        /// dialogs, actions and views before units, units before regions, regions and climate
        /// before the world, and screens before the UI. It returns the BootConfig that references
        /// the world, simulation, prefab roster, gameplay settings, config roster and soundtrack.
        /// Each call creates a new, independent set of objects.
        /// </summary>
        public static BootConfig Build()
        {
            var holder = new GameObject("Prefabs");
            // The holder is deactivated before anything is parented to it, so no prefab component
            // is ever enabled while the scene is being assembled.
            holder.SetActive(false);
            _holder = holder.transform;

            // Views and effect placeholders
            var itemView = BuildItemView();
            // These two effect prefabs are shared by both unit views; BuildHumanView and
            // BuildBeastView hand them to AddHitEffects.
            var blood = Model("Blood");
            var bigBlood = Model("BigBlood");

            // Items
            var goldCoin = Item<InventoryItemConfig>("GoldCoin", 1, 1, 0.01f, itemView);
            // Ids are assigned by hand in families: items 1 to 7, buildings 10 to 12, quest,
            // location and dialogs 20 to 23, units 30 to 34, regions 40 to 42, world 50 and town
            // 51.
            var apple = Item<FoodConfig>("Apple", 2, 2, 0.2f, itemView);
            // Food carries a SpecificParameters modifier that adds 10 to CurrentHealth, where
            // equipment uses the DependedParameters modifiers that Mod builds.
            apple.Modifiers = new[] { new UnitSpecificParameterModifier { Type = SpecificParameters.CurrentHealth, AdditionalValue = 10 } };
            // A shell with no modifiers passed, so Weapon receives an empty params array, as it
            // does for the web.
            var arrow = Weapon("Arrow", 5, EquipType.Shells, 1, 0.05f, itemView);
            arrow.RangeBonusDetectHit = 0.2f;
            // Price 50 and weight 3, plus 10 on MeleeAttackCutting through the params modifiers.
            var sword = Weapon("Sword", 3, EquipType.OneHand, 50, 3, itemView, Mod(DependedParameters.MeleeAttackCutting, 10));
            // Only the sword sets block values; every other weapon keeps the defaults.
            sword.BlockChance = 0.5f;
            sword.BlockAngle = 60;
            sword.BlockDamagePercentLimit = 0.5f;
            // Two modifiers: 8 on RangeAttackStabbing and 40 on RangeAttackDist.
            var bow = Weapon("Bow", 4, EquipType.Bow, 40, 1, itemView, Mod(DependedParameters.RangeAttackStabbing, 8), Mod(DependedParameters.RangeAttackDist, 40));
            // Replaces the empty CompatibleShells array that Item gives every equip config, so the
            // bow lists arrows as its only shell.
            bow.CompatibleShells = new HumanoidEquipConfig[] { arrow };
            // ClothEquipConfig passes Item's HumanoidEquipConfig check, so the shirt first gets
            // empty Modifiers and CompatibleShells arrays.
            var shirt = Item<ClothEquipConfig>("Shirt", 6, 10, 1, itemView);
            // The spider's own shell, spat from afar as its power attack.
            var web = Weapon("Web", 7, EquipType.Shells, 0, 0, itemView);
            // Overwrites the shirt's empty modifier array with 2 points of ProtectionCutting. Its
            // position after the web does not matter, because only the shirt is touched.
            shirt.Modifiers = new[] { Mod(DependedParameters.ProtectionCutting, 2) };

            // Buildings
            var warehouse = Building("Warehouse", 10, BuildingTypes.Warehouse, 200, 600);
            // Every Chance has Chance = 1, so only the count ranges differ. For example, apples
            // come in 3 to 6 and gold coins in 50 to 100, under a 1000 weight cap and an update
            // interval of 600.
            var marketplace = Building("Marketplace", 11, BuildingTypes.Marketplace, 1000, 600,
                Chance(apple, 3, 6), Chance(sword, 1, 1), Chance(bow, 1, 1), Chance(arrow, 10, 20), Chance(goldCoin, 50, 100));
            // A production building with an update interval of 30, a max weight of 0 and one entry
            // that yields 1 to 2 apples.
            var farm = Building("Farm", 12, BuildingTypes.Production, 0, 30, Chance(apple, 1, 2));

            // Quest, location and dialogs
            var leadToWell = Config<QuestConfig>("LeadToWell", 20);
            var well = Config<LocationConfig>("Well", 21);
            // The same x and z as the pond that BuildEnvironment places at (20, 0.05, 20).
            well.Position = new Vector3(20, 0, 20);
            var greeting = Config<DialogConfig>("Greeting", 22);
            greeting.AutoStart = false;
            greeting.OnlyOnce = true;
            // Lists leadToWell under NoCompleteQuests, the same quest the LeadMe answer completes.
            // CompleteQuests is an empty array rather than null.
            greeting.StartCondition = new[] { new DialogStartCondition { NoCompleteQuests = new[] { leadToWell }, CompleteQuests = new QuestConfig[0] } };
            // The villager speaks the first phrase; the second phrase is marked Player.
            greeting.Phrases = new[] { new DialogPhrase { TextKey = "Hello" }, new DialogPhrase { TextKey = "Hi", Player = true } };
            // Starts from an empty Result, so its quest and inventory lists are non-null. It then
            // sets a GuidToPlace job aimed at the well and completes leadToWell.
            var leadMe = Result();
            leadMe.ActivateJob = AIJobTypes.GuidToPlace;
            leadMe.ActivateJobLocation = well;
            leadMe.CompleteQuests = new[] { leadToWell };
            // EscortUnit with no ActivateJobLocation, so that field stays at its default.
            var followMe = Result();
            followMe.ActivateJob = AIJobTypes.EscortUnit;
            // Three answers. Bye carries an untouched Result, so it activates, completes and fails
            // no quest and changes no inventory.
            greeting.Answers = new[]
            {
                new DialogAnswer { TextKey = "LeadMe", Result = leadMe },
                new DialogAnswer { TextKey = "FollowMe", Result = followMe },
                new DialogAnswer { TextKey = "Bye", Result = Result() }
            };
            var stranger = Config<DialogConfig>("Stranger", 23);
            stranger.AutoStart = true;
            stranger.OnlyOnce = true;
            // Both quest lists are empty, so no quest gates this dialog. It is set to auto-start
            // and to run only once.
            stranger.StartCondition = new[] { new DialogStartCondition { NoCompleteQuests = new QuestConfig[0], CompleteQuests = new QuestConfig[0] } };
            stranger.Phrases = new[] { new DialogPhrase { TextKey = "WhoAreYou" } };
            // A single answer whose text key is an empty string.
            stranger.Answers = new[] { new DialogAnswer { TextKey = "", Result = Result() } };
            // Both dialogs go to the villager alone, through villager.Dialogs below.
            var villagerDialogs = Asset<DialogsConfig>("VillagerDialogs");
            villagerDialogs.Dialogs = new[] { greeting, stranger };

            // Attitudes
            var neutral = Asset<UnitAttitude>("Neutral");
            // Only this attitude sets ForcedAttack.
            var hostile = Asset<UnitAttitude>("Hostile");
            hostile.ForcedAttack = true;
            // Humans list no attitude entries, only their neutral default. The hostile entries
            // below run one way, from beasts and from bandits toward humans.
            var humans = Attitudes("Humans", neutral);
            var beasts = Attitudes("Beasts", neutral, new AttitudeData { Unit = humans, Attitude = hostile });
            // Bandits get their own attitude set. Its content matches the beasts' set, but it is a
            // separate asset.
            var bandits = Attitudes("Bandits", neutral, new AttitudeData { Unit = humans, Attitude = hostile });

            // Units
            var humanoidActions = BuildHumanoidActions();
            var beastActions = BuildBeastActions();
            // One human view serves all three humans. BuildHumanView links the shirt config to its
            // shirt model.
            var humanView = BuildHumanView(shirt, blood, bigBlood);
            var beastView = BuildBeastView(blood, bigBlood);
            // Each unit calls HumanColliders anew, so each gets its own collider array. The player
            // gets 100 health, 5 melee cutting, 1.5 melee reach, 5 kick stopping, and vision of 40
            // in light and 15 in dark.
            var player = Unit("Player", 30, AIStates.Player, humans, humanoidActions, humanView, HumanColliders(),
                Mod(DependedParameters.MaxHealth, 100), Mod(DependedParameters.MeleeAttackCutting, 5), Mod(DependedParameters.MeleeAttackDist, 1.5f),
                Mod(DependedParameters.KickAttackStopping, 5), Mod(DependedParameters.VisionLightDist, 40), Mod(DependedParameters.VisionDarkDist, 15));
            player.IsPlayer = true;
            // The player carries up to 50 weight and the bandit 30; the villager keeps the
            // default.
            player.MaxInventoryWeight = 50;
            // The villager has no KickAttackStopping modifier, and shorter vision: 20 in light and
            // 8 in dark.
            var villager = Unit("Villager", 31, AIStates.PeopleAIIdle, humans, humanoidActions, humanView, HumanColliders(),
                Mod(DependedParameters.MaxHealth, 50), Mod(DependedParameters.MeleeAttackCutting, 3), Mod(DependedParameters.MeleeAttackDist, 1.5f),
                Mod(DependedParameters.VisionLightDist, 20), Mod(DependedParameters.VisionDarkDist, 8));
            villager.Dialogs = villagerDialogs;
            // Uses the bandits attitude set rather than humans, while sharing the human actions,
            // view and colliders.
            var bandit = Unit("Bandit", 32, AIStates.PeopleAIIdle, bandits, humanoidActions, humanView, HumanColliders(),
                Mod(DependedParameters.MaxHealth, 60), Mod(DependedParameters.MeleeAttackCutting, 3), Mod(DependedParameters.MeleeAttackDist, 1.5f),
                Mod(DependedParameters.KickAttackStopping, 3), Mod(DependedParameters.VisionLightDist, 30), Mod(DependedParameters.VisionDarkDist, 10));
            bandit.MaxInventoryWeight = 30;
            // A human's reach is checked from its own radius, so a swing at the edge of reach still meets the body.
            player.VisibleRadius = villager.VisibleRadius = bandit.VisibleRadius = 0.3f;
            // A single collider centred at 0.2 with half size 0.3, covering heights -0.1 to 0.5.
            var rat = Unit("Rat", 33, AIStates.RatAIIdleRandomWalk, beasts, beastActions, beastView,
                new[] { new HitCollider { Position = new Vector3(0, 0.2f, 0), HalfSize = 0.3f } },
                Mod(DependedParameters.MaxHealth, 20), Mod(DependedParameters.MeleeAttackCutting, 3), Mod(DependedParameters.MeleeAttackDist, 1), Mod(DependedParameters.VisionLightDist, 15),
                Mod(DependedParameters.VisionDarkDist, 10));
            rat.VisibleRadius = 0.3f;
            // The focus point and the attack offset just below both sit at 0.3.
            rat.FocusPoint = new Vector3(0, 0.3f, 0);
            // Beasts strike from their own height, not a human's.
            rat.AttackYOffset = 0.3f;
            // Sets only the rat's main movement speed, to 4.
            rat.MainMovementSpeed = 4;
            // A rat's death drops a stack of 5 gold coins. The other units keep the empty array
            // that Unit gives them.
            rat.OnDeathInventory = new[] { Stack(goldCoin, 5) };
            // The spider adds poison to both kinds of attack: 2 in melee and 4 at range. Its melee
            // reach is 1.2 and its range distance 15. Its collider, centred at 0.3 with half size
            // 0.4, covers heights -0.1 to 0.7.
            var spider = Unit("Spider", 34, AIStates.SpiderAIIdleRandomWalk, beasts, beastActions, beastView,
                new[] { new HitCollider { Position = new Vector3(0, 0.3f, 0), HalfSize = 0.4f } },
                Mod(DependedParameters.MaxHealth, 30), Mod(DependedParameters.MeleeAttackCutting, 5), Mod(DependedParameters.MeleeAttackPoison, 2),
                Mod(DependedParameters.MeleeAttackDist, 1.2f), Mod(DependedParameters.VisionLightDist, 20), Mod(DependedParameters.VisionDarkDist, 10),
                Mod(DependedParameters.RangeAttackPoison, 4), Mod(DependedParameters.RangeAttackDist, 15));
            spider.CanStickingToWalls = true;
            // The web config, with price and weight 0, is set as the spider's permanent range
            // shell.
            spider.PermanentRangeShell = web;
            spider.FocusPoint = new Vector3(0, 0.4f, 0);
            // 0.5 for the spider against 0.3 for the rat; each value lies within its own
            // collider's height range.
            spider.AttackYOffset = 0.5f;

            // Regions: the level 1 RatNest shares its id with level 0, as SpawnConfig.Get expects
            var none = new HumanoidEquipConfig[0];
            // The villager faces the player's start, towards whom it walks for its auto-start dialog.
            var villagerSpawn = UnitAt(villager, new Vector3(3, 0, 3), none, Stack(apple, 3));
            // A yaw of 225 turns forward to (sin 225°, cos 225°) ≈ (-0.71, -0.71) in x and z,
            // which is the direction from (3, 3) to the origin.
            villagerSpawn.Angles = new Vector3(0, 225, 0);
            // The bounds are centred at (3, 0, 3) with size 30, so x and z run from -12 to 18 and
            // contain the player's start at the origin. The recovery interval is 18000 seconds.
            // The sword and apple lie a few units from the villager.
            var village = Region("Village", 40, 0, new Bounds(new Vector3(3, 0, 3), new Vector3(30, 20, 30)), 18000,
                Units(villagerSpawn),
                Items(ItemAt(sword, new Vector3(2, 0, 1)), ItemAt(apple, new Vector3(2.5f, 0, 1.5f))));
            // One Bounds value shared by both RatNest levels; it spans 20 to 60 in x and z.
            var ratNestArea = new Bounds(new Vector3(40, 0, 40), new Vector3(40, 40, 40));
            // Level 0 holds two rats and no items, with a recovery interval of 60.
            var ratNest = Region("RatNest", 41, 0, ratNestArea, 60,
                Units(UnitAt(rat, new Vector3(40, 0, 40), none), UnitAt(rat, new Vector3(42, 0, 38), none)), Items());
            // Level 1 repeats the level 0 rats at the same points and adds a spider at (38, 0,
            // 42). It keeps the same id, area and interval.
            var ratNestLevel1 = Region("RatNest", 41, 1, ratNestArea, 60,
                Units(UnitAt(rat, new Vector3(40, 0, 40), none), UnitAt(rat, new Vector3(42, 0, 38), none), UnitAt(spider, new Vector3(38, 0, 42), none)),
                Items());
            // The bandit spawns equipped with sword, bow and arrow, and carries 20 more arrows in
            // its inventory.
            var camp = Region("Camp", 42, 0, new Bounds(new Vector3(60, 0, -30), new Vector3(30, 20, 30)), 18000,
                Units(UnitAt(bandit, new Vector3(60, 0, -30), new HumanoidEquipConfig[] { sword, bow, arrow }, Stack(arrow, 20))), Items());
            var spawn = Asset<SpawnConfig>("SpawnConfig");
            // Both RatNest levels enter the respawn list, while only the level 0 entry appears in
            // AllGameConfigs below.
            spawn.RegionUnitRespawns = new List<RegionRespawn> { village, ratNest, ratNestLevel1, camp };

            // Town
            var town = Config<TownConfig>("PlayerTown", 51);
            // BuildTown reads town.Buildings, so this assignment must come first. The array order
            // becomes the order of the building views.
            town.Buildings = new[] { warehouse, marketplace, farm };
            town.TownView = BuildTown(town.Buildings);
            // The player's first spawn at the origin wears sword, bow, arrow and shirt, and
            // carries 3 apples, 20 gold coins and 10 arrows.
            town.InitPlayerSpawn = UnitAt(player, Vector3.zero, new HumanoidEquipConfig[] { sword, bow, arrow, shirt },
                Stack(apple, 3), Stack(goldCoin, 20), Stack(arrow, 10));
            // The restore spawn is one unit above the origin, with no equipment and no inventory.
            town.RestorePlayerSpawn = UnitAt(player, new Vector3(0, 1, 0), none);

            // Shop
            var goldPack = Asset<ConsumableIapProduct>("GoldPack");
            goldPack.GoogleId = "gold_pack";
            goldPack.InventoryReward = new[] { Stack(goldCoin, 100) };
            var bigWarehouse = Asset<NonConsumableIapProduct>("BigWarehouse");
            bigWarehouse.GoogleId = "big_warehouse";
            // Each multiplier here is given the value 1.
            bigWarehouse.Rewards = Rewards(Multiplier(GameplayMultiplierTypes.WarehouseInventoryMultiplier, 1));
            var vipPass = Asset<SubscriptionIapProduct>("VipPass");
            vipPass.GoogleId = "vip_pass";
            // The subscription grants two multipliers: town production and night vision.
            vipPass.Rewards = Rewards(Multiplier(GameplayMultiplierTypes.TownProductionMultiplier, 1), Multiplier(GameplayMultiplierTypes.NightVision, 1));
            var shop = Asset<IapShopRoster>("IapShopRoster");
            // BuildShop reads these lists. It builds one upgrade entry for each non-consumable
            // product and then for each subscription.
            shop.Subscriptions = new[] { vipPass };
            shop.NonConsumableIapProducts = new[] { bigWarehouse };
            shop.ConsumableIapProducts = new[] { goldPack };

            // Music
            var soundtrack = Asset<SoundtrackRoster>("SoundtrackRoster");
            // Menu, warning, battle and victory each get a single clip.
            soundtrack.MenuClips = new[] { AudioClip.Create("MenuTheme", 120) };
            soundtrack.WarningClips = new[] { AudioClip.Create("WarningTheme", 60) };
            soundtrack.BattleClips = new[] { AudioClip.Create("BattleTheme", 90) };
            soundtrack.VictoryClips = new[] { AudioClip.Create("VictoryTheme", 10) };
            // Track puts the day clip and the night clip each into a one-element array.
            soundtrack.DefaultZone = Track("Wilderness", AudioClip.Create("WildernessDay", 150), AudioClip.Create("WildernessNight", 150));
            var villageZone = Asset<SoundtrackZone>("VillageZone");
            villageZone.SoundtrackConfig = Track("VillageTrack", AudioClip.Create("VillageDay", 120), AudioClip.Create("VillageNight", 120));
            // Centred like the village region but 40 wide instead of 30, so x and z run from -17
            // to 23. The zone reaches 5 past the region on every side.
            villageZone.Bounds = new[] { new Bounds(new Vector3(3, 0, 3), new Vector3(40, 20, 40)) };
            soundtrack.Zones = new[] { villageZone };

            // Simulation, climate and world
            var simulation = Asset<SimulationConfig>("SimulationConfig");
            // The keys alternate between 0 and 1 every 0.1, giving two rises and two falls over
            // 0.4 of curve time.
            simulation.TalkAnimation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.2f, 0), new Keyframe(0.3f, 1), new Keyframe(0.4f, 0));
            simulation.ActionsTurnYMultipliers = Asset<ActionsTurnYMultipliers>("ActionsTurnYMultipliers");
            // The default multiplier is 1 and the per-action list is empty, so no action has its
            // own turn multiplier.
            simulation.ActionsTurnYMultipliers.Default = 1;
            simulation.ActionsTurnYMultipliers.Multipliers = new List<ActionMultiplierData>();
            var climatic = Asset<ClimaticConfig>("ClimaticConfig");
            // Night (no sun) over the first and last tenth of the day, so night music and lamps have their time.
            climatic.SunLighting = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 0), new Keyframe(0.5f, 1), new Keyframe(0.9f, 0), new Keyframe(1, 0));
            // With a day duration of 1800, each dark tenth of the curve covers 180 of it.
            climatic.DayDuration = 1800;
            var worldConfig = Config<WorldConfig>("World", 50);
            // BuildWorld stores references to the spawn and climatic configs, so both must exist
            // before this call.
            worldConfig.WorldGameObject = BuildWorld(spawn, climatic);

            // Rosters
            var effects = Asset<EffectsByTagRoster>("EffectsByTagRoster");
            // Sparks is the default effect. The only tagged entry maps the "Untagged" tag with
            // MinYNormal 1 to a Dust effect.
            effects.Default = Model("Sparks");
            effects.Effects = new[] { new EffectsByTag { Effect = Model("Dust"), Tag = "Untagged", MinYNormal = 1 } };
            var prefabs = Asset<PrefabsRoster>("PrefabsRoster");
            prefabs.CameraController = BuildCameraRig();
            prefabs.Effect = Model("Effect");
            prefabs.EffectsByTagRoster = effects;
            // BuildUI needs the warehouse for the trade hint on the player screen and the shop
            // roster for the upgrade entries.
            prefabs.UI = BuildUI(warehouse, shop);
            var gameplay = Asset<GameplaySettings>("GameplaySettings");
            gameplay.Shop = shop;
            gameplay.PlayerTown = town;
            gameplay.Player = player;
            var configs = Asset<ConfigRoster>("ConfigRoster");
            configs.GoldCoin = goldCoin;
            // 24 configs. ratNestLevel1 reuses id 41 and is left out, so no id appears twice in
            // this list.
            configs.AllGameConfigs = new EntityConfig[]
            {
                goldCoin, apple, sword, bow, arrow, shirt, web, warehouse, marketplace, farm, leadToWell, well, greeting, stranger,
                player, villager, bandit, rat, spider, village, ratNest, camp, worldConfig, town
            };

            // BootConfig is what Build returns; the world, rosters and configs are all reached
            // through its six fields.
            var boot = Asset<BootConfig>("BootConfig");
            boot.World = worldConfig;
            boot.Simulation = simulation;
            boot.PrefabsRoster = prefabs;
            boot.GameplaySettings = gameplay;
            boot.ConfigRoster = configs;
            boot.SoundtrackRoster = soundtrack;
            return boot;
        }

        // ---- Configs ----

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            // The name set here is later used as a GameObject name. BuildTown names building views
            // after their configs, and BuildUpgrade names upgrade entries after their products.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Every entity config receives its name and id here; no other helper sets Id.
        /// </summary>
        private static T Config<T>(string name, int id) where T : EntityConfig
        {
            var config = Asset<T>(name);
            config.Id = id;
            return config;
        }

        /// <summary>
        /// Common item setup: price, weight, the view shared by all items, and a new Sprite named
        /// after the item as its icon.
        /// </summary>
        private static T Item<T>(string name, int id, int price, float weight, ObjectView view) where T : InventoryItemConfig
        {
            var item = Config<T>(name, id);
            item.Price = price;
            item.Weight = weight;
            item.View = view;
            item.Icon = new Sprite { name = name };
            // Equipment starts with empty Modifiers and CompatibleShells so neither is null.
            // Weapon, the bow and the shirt overwrite them afterwards.
            if (item is HumanoidEquipConfig equip)
            {
                equip.Modifiers = new UnitParameterModifier[0];
                equip.CompatibleShells = new HumanoidEquipConfig[0];
            }
            return item;
        }

        private static WeaponEquipConfig Weapon(string name, int id, EquipType type, int price, float weight, ObjectView view,
            params UnitParameterModifier[] modifiers)
        {
            var weapon = Item<WeaponEquipConfig>(name, id, price, weight, view);
            // The slot type is a private serialized field, which the editor fills from the asset.
            typeof(WeaponEquipConfig).GetField("_equipType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(weapon, type);
            // With no modifiers passed, params supplies an empty array, as happens for the arrow
            // and the web.
            weapon.Modifiers = modifiers;
            // Each weapon gets its own prefab named after it plus "Model", for example
            // "SwordModel". Like every prefab, it sits under the inactive holder.
            weapon.WeaponView = Prefab(name + "Model").AddComponent<WeaponView>();
            return weapon;
        }

        /// <summary>
        /// Sets only Type and AdditionalValue; every other field stays at its default.
        /// </summary>
        private static UnitParameterModifier Mod(DependedParameters type, float value)
            => new UnitParameterModifier { Type = type, AdditionalValue = value };

        private static InventoryItemStack Stack(InventoryItemConfig item, int count)
            => new InventoryItemStack { ItemConfig = item, Count = count };

        /// <summary>
        /// Chance is fixed at 1 for every entry; only the MinCount to MaxCount range varies.
        /// </summary>
        private static ItemChance Chance(InventoryItemConfig item, int min, int max)
            => new ItemChance { ItemConfig = item, Chance = 1, MinCount = min, MaxCount = max };

        /// <summary>
        /// Every building gets exactly one level, with an empty upgrade cost. maxWeight and
        /// interval go into that level, and the spawns array is stored as passed.
        /// </summary>
        private static BuildingConfig Building(string name, int id, BuildingTypes type, int maxWeight, float interval, params ItemChance[] spawns)
        {
            var building = Config<BuildingConfig>(name, id);
            building.Type = type;
            building.Levels = new[]
            {
                new BuildingLevelData { UpgradeCost = new InventoryItemStack[0], SpawnChanceData = spawns, MaxInventoryWeight = maxWeight, UpdateInterval = interval }
            };
            return building;
        }

        /// <summary>
        /// All four lists are empty arrays rather than null. The job fields stay at their defaults
        /// until a caller sets them, as leadMe and followMe do.
        /// </summary>
        private static DialogResult Result()
            => new DialogResult
               {
                   ActivateQuests = new QuestConfig[0], CompleteQuests = new QuestConfig[0], FailQuests = new QuestConfig[0],
                   PlayerInventoryDelta = new InventoryItemStack[0]
               };

        private static UnitAttitudeConfig Attitudes(string name, UnitAttitude defaultAttitude, params AttitudeData[] data)
        {
            var attitudes = Asset<UnitAttitudeConfig>(name);
            attitudes.DefaultUnitAttitude = defaultAttitude;
            attitudes.AttitudeData = data;
            return attitudes;
        }

        /// <summary>
        /// The head box at 1.6 with half size 0.15 covers heights 1.45 to 1.75 and doubles damage.
        /// The body box at 1 with half size 0.4 covers 0.6 to 1.4 at normal damage. Each call
        /// builds a new array.
        /// </summary>
        private static HitCollider[] HumanColliders()
            => new[]
               {
                   new HitCollider { Position = new Vector3(0, 1.6f, 0), HalfSize = 0.15f, DamageMultiplier = 2 },
                   new HitCollider { Position = new Vector3(0, 1, 0), HalfSize = 0.4f, DamageMultiplier = 1 }
               };

        /// <summary>
        /// OnDeathInventory starts as an empty array; only the rat replaces it.
        /// </summary>
        private static UnitConfig Unit(string name, int id, AIStates ai, UnitAttitudeConfig type, UnitActionsConfig actions, ObjectView view,
            HitCollider[] colliders, params UnitParameterModifier[] baseParameters)
        {
            var unit = Config<UnitConfig>(name, id);
            unit.StartAIState = ai;
            unit.UnitType = type;
            unit.ActionsConfig = actions;
            unit.View = view;
            unit.Colliders = colliders;
            unit.BaseParameters = baseParameters;
            unit.OnDeathInventory = new InventoryItemStack[0];
            return unit;
        }

        /// <summary>
        /// With no stacks passed, the inventory is an empty params array.
        /// </summary>
        private static UnitSpawnPointData UnitAt(UnitConfig unit, Vector3 position, HumanoidEquipConfig[] equipments, params InventoryItemStack[] inventory)
            => new UnitSpawnPointData { UnitConfig = unit, Position = position, Equipments = equipments, Inventory = inventory };

        private static ItemSpawnPointData ItemAt(InventoryItemConfig item, Vector3 position)
            => new ItemSpawnPointData { InventoryItemConfig = item, Position = position };

        /// <summary>
        /// Copies the params array into a new list, so each region owns its own list.
        /// </summary>
        private static List<UnitSpawnPointData> Units(params UnitSpawnPointData[] units)
            => new List<UnitSpawnPointData>(units);

        private static List<ItemSpawnPointData> Items(params ItemSpawnPointData[] items)
            => new List<ItemSpawnPointData>(items);

        /// <summary>
        /// Level separates entries that share an id, as the two RatNest regions do with 41.
        /// </summary>
        private static RegionRespawn Region(string name, int id, int level, Bounds area, float interval, List<UnitSpawnPointData> units,
            List<ItemSpawnPointData> items)
        {
            var region = Config<RegionRespawn>(name, id);
            region.Level = level;
            region.RegionArea = area;
            region.RecoveryIntervalSeconds = interval;
            region.SpawnData = new SpawnData { Units = units, Items = items };
            return region;
        }

        private static GameplayParameters Rewards(params GameplayMultiplier[] multipliers)
            => new GameplayParameters { Multipliers = multipliers };

        private static GameplayMultiplier Multiplier(GameplayMultiplierTypes type, float value)
            => new GameplayMultiplier { Type = type, Value = value };

        private static SoundtrackConfig Track(string name, AudioClip day, AudioClip night)
        {
            var track = Asset<SoundtrackConfig>(name);
            track.Clips = new[] { day };
            track.NightlyClips = new[] { night };
            return track;
        }

        // ---- Actions: a trigger named after the type, one event when the code acts, move points where the unit moves ----

        private static UnitActionContainer Action(UnitActionTypes type, float duration, float eventTime, params MoveTargetPoint[] moves)
            => new UnitActionContainer
               {
                   Type = type,
                   Data = new UnitActionData
                   {
                       AnimatorTrigger = type.ToString(), Duration = duration,
                       Events = new[] { new UnitAnimationEvent { Time = eventTime, Value = 1 } }, MoveTargetPoints = moves
                   }
               };

        /// <summary>
        /// A position reached at the given time within the action.
        /// </summary>
        private static MoveTargetPoint Move(float time, float x, float y, float z)
            => new MoveTargetPoint { Time = time, Position = new Vector3(x, y, z) };

        /// <summary>
        /// Every event time lies inside its action's duration. For example, Climb lasts 0.9 with
        /// its event at 0.85, and its last move point reaches (0, 1.2, 1) at 0.9, matching the 1.2
        /// height of the rock and its ClimbEnd in BuildWorld.
        /// </summary>
        private static UnitActionsConfig BuildHumanoidActions()
        {
            var actions = Asset<UnitActionsConfig>("HumanoidActions");
            // Dodges move 1.5 sideways by 0.25 and 2 by the end at 0.5, left along negative x and
            // right along positive x. ClimbBig rises to 3.5 by time 1 of its 1.5 and then moves
            // forward to 1.
            actions.Actions = new[]
            {
                Action(Act.SimpleAttackOneHand, 0.6f, 0.3f), Action(Act.PowerAttackOneHand, 0.9f, 0.5f),
                Action(Act.SimpleAttackTwoHand, 0.7f, 0.35f), Action(Act.PowerAttackTwoHand, 1f, 0.55f),
                Action(Act.SimpleAttackBow, 0.5f, 0.25f), Action(Act.SimpleAttackCrossbow, 0.5f, 0.25f),
                Action(Act.Kick, 0.6f, 0.3f), Action(Act.Punch, 0.5f, 0.25f),
                Action(Act.DodgeLeft, 0.5f, 0.1f, Move(0.25f, -1.5f, 0, 0), Move(0.5f, -2, 0, 0)),
                Action(Act.DodgeRight, 0.5f, 0.1f, Move(0.25f, 1.5f, 0, 0), Move(0.5f, 2, 0, 0)),
                Action(Act.Jump, 0.4f, 0.1f), Action(Act.Landing, 0.3f, 0.1f), Action(Act.LandingHard, 0.6f, 0.1f),
                Action(Act.Climb, 0.9f, 0.85f, Move(0.3f, 0, 0.8f, 0.2f), Move(0.6f, 0, 1.2f, 0.5f), Move(0.9f, 0, 1.2f, 1)),
                Action(Act.ClimbBig, 1.5f, 1.45f, Move(0.5f, 0, 2, 0.2f), Move(1f, 0, 3.5f, 0.5f), Move(1.5f, 0, 3.5f, 1)),
                Action(Act.ToUnderWater, 0.5f, 0.2f),
                Action(Act.IdleToMeleeFighting, 0.5f, 0.3f), Action(Act.IdleToMeleeOneHand, 0.5f, 0.3f), Action(Act.IdleToMeleeTwoHand, 0.5f, 0.3f),
                Action(Act.IdleToRangeBow, 0.5f, 0.3f), Action(Act.IdleToRangeCrossbow, 0.5f, 0.3f),
                Action(Act.MeleeFightingToIdle, 0.5f, 0.3f), Action(Act.MeleeOneHandToIdle, 0.5f, 0.3f), Action(Act.MeleeTwoHandToIdle, 0.5f, 0.3f),
                Action(Act.RangeBowToIdle, 0.5f, 0.3f), Action(Act.RangeCrossbowToIdle, 0.5f, 0.3f),
                Action(Act.Hit, 0.4f, 0.1f), Action(Act.BigHit, 0.8f, 0.2f), Action(Act.FatalHit, 1.2f, 0.3f),
                Action(Act.BlockBySword, 0.4f, 0.1f), Action(Act.BlockByShield, 0.4f, 0.1f),
                Action(Act.PickUp, 0.6f, 0.3f), Action(Act.Eating, 1f, 0.5f), Action(Act.DialogWithNpc, 0.3f, 0.1f)
            };
            return actions;
        }

        /// <summary>
        /// Beasts get a smaller set: Punch and SimpleAttackBow as attacks, dodges of 1.5, jump, two
        /// landings, one climb and the three hit reactions.
        /// </summary>
        private static UnitActionsConfig BuildBeastActions()
        {
            var actions = Asset<UnitActionsConfig>("BeastActions");
            // The beast Climb reaches height 1.2 at 0.4 and ends one unit forward at 0.8, with its
            // event at 0.75.
            actions.Actions = new[]
            {
                Action(Act.Punch, 0.6f, 0.3f), Action(Act.SimpleAttackBow, 0.6f, 0.3f),
                Action(Act.DodgeLeft, 0.4f, 0.1f, Move(0.4f, -1.5f, 0, 0)), Action(Act.DodgeRight, 0.4f, 0.1f, Move(0.4f, 1.5f, 0, 0)),
                Action(Act.Jump, 0.3f, 0.05f), Action(Act.Landing, 0.2f, 0.1f), Action(Act.LandingHard, 0.4f, 0.1f),
                Action(Act.Climb, 0.8f, 0.75f, Move(0.4f, 0, 1.2f, 0.3f), Move(0.8f, 0, 1.2f, 1)),
                Action(Act.Hit, 0.3f, 0.1f), Action(Act.BigHit, 0.6f, 0.2f), Action(Act.FatalHit, 1f, 0.3f)
            };
            return actions;
        }

        // ---- Prefabs ----

        // A prefab root under the inactive holder; ui roots get a RectTransform.
        private static GameObject Prefab(string name, bool ui = false)
        {
            // The RectTransform has to be given at creation, because Child decides from the
            // parent's transform type whether to add one.
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // With worldPositionStays false, local position, rotation and scale stay as created
            // instead of being recomputed against the holder.
            go.transform.SetParent(_holder, false);
            return go;
        }

        // A child, with a RectTransform inside ui objects.
        private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            // Checks the parent's transform type, so every descendant of a UI prefab also gets a
            // RectTransform and AsRect can cast it.
            var go = parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // Set after parenting, so the value is relative to the parent; with the default the
            // child sits at the parent's origin.
            go.transform.localPosition = localPosition;
            return go;
        }

        // An empty placeholder prefab, as effects, props and grass are.
        private static Transform Model(string name)
            => Prefab(name).transform;

        /// <summary>
        /// One item view is shared by every item config. It has a Model child and an empty bone
        /// array.
        /// </summary>
        private static ObjectView BuildItemView()
        {
            var root = Prefab("ItemView");
            Child(root, "Model");
            var view = root.AddComponent<ObjectView>();
            view.Bones = new BoneView[0];
            return view;
        }

        /// <summary>
        /// The bones stack hips at 1, chest at 1.3 and head at 1.65 in the prefab's space. The
        /// hands sit 0.4 to each side and 0.2 forward of the chest, and the back 0.2 behind it.
        /// </summary>
        private static ObjectView BuildHumanView(ClothEquipConfig shirt, Transform blood, Transform bigBlood)
        {
            var root = Prefab("HumanView");
            var view = root.AddComponent<ObjectView>();
            var hips = Child(root, "Hips", new Vector3(0, 1, 0));
            var chest = Child(hips, "Chest", new Vector3(0, 0.3f, 0));
            var head = Child(chest, "Head", new Vector3(0, 0.35f, 0));
            var rightHand = Child(chest, "RightHand", new Vector3(0.4f, 0, 0.2f));
            var leftHand = Child(chest, "LeftHand", new Vector3(-0.4f, 0, 0.2f));
            var back = Child(chest, "Back", new Vector3(0, 0, -0.2f));
            // Only hips, chest and head get a BoneView; hands, back and jaw do not.
            view.Bones = new[] { hips.AddComponent<BoneView>(), chest.AddComponent<BoneView>(), head.AddComponent<BoneView>() };
            var animator = root.AddComponent<Animator>();
            var dialog = root.AddComponent<DialogAnimation>();
            var jaw = Child(head, "Jaw");
            // The jaw turns 20 degrees about x between its closed and opened rotations, and the
            // dialog component gets this face as its base face animation.
            var face = jaw.AddComponent<BoneFaceAnimation>();
            face.Bone = jaw.transform;
            face.ClosedLocalRotation = Quaternion.identity;
            face.OpenedLocalRotation = Quaternion.Euler(20, 0, 0);
            dialog.BaseFaceAnimation = face;
            var animation = root.AddComponent<UnitAnimation>();
            animation.ObjectView = view;
            animation.Animator = animator;
            animation.DialogAnimation = dialog;
            // Equipment anchors: one- and two-hand weapons in the right hand; bow, crossbow and
            // shield in the left; the one-hand sheath on the hips; the other sheaths on the back;
            // the helmet on the head.
            var equipments = root.AddComponent<UnitEquipmentsView>();
            equipments.ObjectView = view;
            equipments.OneHand = Child(rightHand, "OneHand").transform;
            equipments.TwoHand = Child(rightHand, "TwoHand").transform;
            equipments.Bow = Child(leftHand, "Bow").transform;
            equipments.Crossbow = Child(leftHand, "Crossbow").transform;
            equipments.Shield = Child(leftHand, "Shield").transform;
            equipments.OneHandSheath = Child(hips, "OneHandSheath").transform;
            equipments.TwoHandSheath = Child(back, "TwoHandSheath").transform;
            equipments.BowSheath = Child(back, "BowSheath").transform;
            equipments.CrossbowSheath = Child(back, "CrossbowSheath").transform;
            equipments.ShieldSheath = Child(back, "ShieldSheath").transform;
            equipments.Helmet = Child(head, "Helmet").transform;
            var cloth = root.AddComponent<UnitClothView>();
            cloth.ObjectView = view;
            var shirtModel = Child(chest, "ShirtModel");
            // The shirt model starts hidden. The second link has no config and points at the bare
            // chest.
            shirtModel.SetActive(false);
            cloth.ClothObjectLinks = new[]
            {
                new ClothObjectLink { ClothEquipConfig = shirt, GameObject = shirtModel },
                new ClothObjectLink { GameObject = Child(chest, "BareChest") }
            };
            // Human hit effects spawn at the chest.
            AddHitEffects(root, view, chest.transform, blood, bigBlood);
            return view;
        }

        /// <summary>
        /// Body at 0.25 and head 0.3 ahead of it. The beast view adds an animator but no dialog,
        /// equipment or cloth components.
        /// </summary>
        private static ObjectView BuildBeastView(Transform blood, Transform bigBlood)
        {
            var root = Prefab("BeastView");
            var view = root.AddComponent<ObjectView>();
            var body = Child(root, "Body", new Vector3(0, 0.25f, 0));
            var head = Child(body, "Head", new Vector3(0, 0.05f, 0.3f));
            view.Bones = new[] { body.AddComponent<BoneView>(), head.AddComponent<BoneView>() };
            var animation = root.AddComponent<UnitAnimation>();
            animation.ObjectView = view;
            animation.Animator = root.AddComponent<Animator>();
            AddHitEffects(root, view, body.transform, blood, bigBlood);
            return view;
        }

        private static void AddHitEffects(GameObject root, ObjectView view, Transform spawnPoint, Transform blood, Transform bigBlood)
        {
            // Thresholds are damage fractions: 0.2 for BigBlood and 0 for Blood, each with a
            // lifetime of 1. A hit of 0.3 meets both thresholds, while a hit of 0.1 meets only
            // Blood's.
            var effects = root.AddComponent<UnitHitEffects>();
            effects.ObjectView = view;
            // Highest threshold first, as UnitHitEffects expects.
            effects.HitEffectData = new[]
            {
                new HitEffectData { Prefab = bigBlood, MinDamagePercent = 0.2f, LifeTime = 1 },
                new HitEffectData { Prefab = blood, MinDamagePercent = 0, LifeTime = 1 }
            };
            // One spawn point of size 0.2 at the given transform: the chest for humans, the body
            // for beasts.
            effects.SpawnPoints = new[] { new SpawnPointObject { Transform = spawnPoint, Size = 0.2f } };
        }

        private static TownView BuildTown(BuildingConfig[] buildings)
        {
            var root = Prefab("Town");
            var town = root.AddComponent<TownView>();
            // One view per building, in config order, so BuildingViews[i] always matches
            // buildings[i].
            town.BuildingViews = new BuildingView[buildings.Length];
            for (var i = 0; i < buildings.Length; i++)
            {
                // x = -10 + 10·i places the three buildings at -10, 0 and 10, all at z 10. Each
                // child takes its config's asset name.
                town.BuildingViews[i] = Child(root, buildings[i].name, new Vector3(-10 + 10 * i, 0, 10)).AddComponent<BuildingView>();
                town.BuildingViews[i].Config = buildings[i];
            }
            // The menu's camera, which the building icons follow.
            var camera = Child(root, "TownCamera", new Vector3(0, 8, -10));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // Scenery by quality level: one object per level, only the current one shown.
            var detail = Child(root, "Detail").AddComponent<SwitchGameObjectByQuality>();
            // Indices 0 to 2 run from low to high detail.
            detail.GameObjects = new[] { Child(detail.gameObject, "LowDetail"), Child(detail.gameObject, "MediumDetail"), Child(detail.gameObject, "HighDetail") };
            return town;
        }

        private static CameraController BuildCameraRig()
        {
            var rig = Prefab("CameraRig");
            var controller = rig.AddComponent<CameraController>();
            // The camera sits on the rig itself: CameraController poses its own transform and
            // CameraDialogController the Camera's, which must be one transform.
            rig.tag = "MainCamera";
            controller.Camera = rig.AddComponent<Camera>();
            rig.AddComponent<CameraEffects>().Camera = controller.Camera;
            controller.CameraWaterPostProcess = rig.AddComponent<CameraWaterPostProcess>();
            // The water post-process starts disabled.
            controller.CameraWaterPostProcess.enabled = false;
            rig.AddComponent<CameraDialogController>().CameraController = controller;
            return controller;
        }

        // ---- World ----

        private static WorldGameObject BuildWorld(SpawnConfig spawn, ClimaticConfig climatic)
        {
            var root = Prefab("World");
            var world = root.AddComponent<WorldGameObject>();
            // Centred at the origin, so the world runs from -200 to 200 in x and z and from -50 to
            // 50 in height.
            world.Bounds = new Bounds(Vector3.zero, new Vector3(400, 100, 400));
            world.SpawnConfig = spawn;
            world.ClimaticConfig = climatic;

            // Flat ground at y 0; the lake bed slopes from x -40 down to y -5 at x -60.
            var landscape = Child(root, "Landscape");
            // The ground spans x -40 to 200 over the full z range at height 0. Its collider is
            // kept for the grass in BuildEnvironment.
            var ground = AddCollider(Child(landscape, "Ground"), Quad("Ground", -40, -200, 200, 200, 0, 0));
            // Four triangles. The first pair slopes from height 0 at x -40 to -5 at x -60; the
            // second pair stays flat at -5 out to -200. With GlobalSeeLevel -2, the bed reaches -2
            // at x = -40 - 20·(2/5) = -48.
            AddCollider(Child(landscape, "LakeBed"), MakeMesh("LakeBed",
                new[]
                {
                    new Vector3(-40, 0, -200), new Vector3(-40, 0, 200), new Vector3(-60, -5, 200), new Vector3(-60, -5, -200),
                    new Vector3(-200, -5, 200), new Vector3(-200, -5, -200)
                },
                new[] { 0, 1, 2, 0, 2, 3, 3, 2, 4, 3, 4, 5 }));
            // A tilted strip 1.4 to 2 m above the ground, so the current carries whoever walks in.
            var river = Child(root, "River");
            river.layer = RiverLayer;
            // Along its 60 in x the strip drops from 2 at x -30 to 1.4 at x 30, which is 0.01 per
            // unit. It spans z -20 to -12.
            AddCollider(river, Quad("River", -30, -20, 30, -12, 2, 1.4f));
            var rock = Child(root, "Rock", new Vector3(0, 0, 15));
            // A box of 3 by 1.2 by 3 standing on the rock's origin at (0, 0, 15), so it covers x
            // -1.5 to 1.5 and z 13.5 to 16.5, and rises to 1.2.
            AddCollider(rock, Box("Rock", new Vector3(3, 1.2f, 3)));
            var climb = rock.AddComponent<NavigationClimbPoint>();
            climb.ActionType = Act.Climb;
            // The start is 2.5 in front of the centre, 1 from the rock's face at local z -1.5. The
            // end is on top at 1.2, matching the Climb action's final 1.2 rise.
            climb.StartPosition = Child(rock, "ClimbStart", new Vector3(0, 0, -2.5f)).transform;
            climb.EndPosition = Child(rock, "ClimbEnd", new Vector3(0, 1.2f, 0)).transform;
            // VillagePoint lies inside the village bounds. LakePoint at x -38 is on flat ground, 2
            // short of where the lake bed begins at -40.
            world.TeleportPoints = new[]
            {
                Child(root, "VillagePoint", new Vector3(3, 0, 6)).transform, Child(root, "LakePoint", new Vector3(-38, 0, 0)).transform
            };

            var navigation = root.AddComponent<NavigationConfig>();
            // The navigation config points back at the world component on the same root.
            navigation.WorldGameObjectPrefab = world;
            // Landscape holds only Ground and LakeBed; the river and the rock are siblings outside
            // it.
            navigation.Landscape = landscape.transform;
            navigation.Climbing = root.AddComponent<NavigationClimbing>();
            // The rock's point is the only climb point registered.
            navigation.Climbing.Points = new[] { climb };
            world.NavigationConfig = navigation;

            var water = root.AddComponent<WaterConfig>();
            water.GlobalSeeLevel = -2;
            water.Amplitude = 0.25f;
            water.Step = 5;
            // 1 << 4 = 16 selects the river's layer alone.
            water.RiverMask = 1 << RiverLayer;
            water.ExcludeAreas = new Bounds[0];
            water.DrawGizmos = false;
            world.WaterConfig = water;

            var lighting = Child(root, "Lighting");
            var controller = lighting.AddComponent<LightingController>();
            controller.Sun = Child(lighting, "Sun").AddComponent<Light>();
            controller.MinLight = Child(lighting, "MinLight").AddComponent<Light>();
            controller.MinLight.range = 8;
            // The ambient gradient runs from dark blue to light grey.
            controller.AmbientGradient = MakeGradient(new Color(0.1f, 0.1f, 0.2f, 1), new Color(0.8f, 0.8f, 0.8f, 1));
            controller.LightingZoneTransitions = lighting.AddComponent<LightingZoneTransitions>();
            controller.LightingZoneTransitions.DarkMaterial = new Material { name = "ZoneDark" };
            controller.LightingZoneTransitions.LightMaterial = new Material { name = "ZoneLight" };
            // The house volume at (-10, 2, 10), scaled 6, 4, 6, is the only lighting area, of type
            // ClosedDarkArea.
            var house = Child(lighting, "House", new Vector3(-10, 2, 10));
            house.transform.localScale = new Vector3(6, 4, 6);
            var area = house.AddComponent<LightingArea>();
            area.Type = LightingAreaTypes.ClosedDarkArea;
            controller.Areas = new[] { area };
            world.LightingController = controller;

            // Passes on the ground collider that AddCollider returned.
            BuildEnvironment(Child(root, "Environment"), ground);
            return world;
        }

        /// <summary>
        /// Adds scenery under the Environment object. The ground collider feeds both the grass
        /// particles and the grass spawner.
        /// </summary>
        private static void BuildEnvironment(GameObject environment, MeshCollider ground)
        {
            // Grass particles around the camera (the controller first, so it is enabled when the cash starts it).
            var grass = Child(environment, "Grass");
            var grassByCollider = grass.AddComponent<GrassByMeshCollider>();
            grassByCollider.MeshCollider = ground;
            // A mask of 1 selects layer 0 only.
            grassByCollider.LayerMask = 1;
            var cash = grass.AddComponent<ParticlesCash>();
            cash.ParticleSystem = grass.AddComponent<ParticleSystem>();
            // The particle system added just above is the one the cash drives, and grassByCollider
            // is its only controller.
            cash.Controllers = new SharedParticlesController[] { grassByCollider };

            var patch = Child(environment, "GrassPatch", new Vector3(6, 1, 6));
            var spawner = patch.AddComponent<GrassSpawner>();
            // A radius of 6 around (6, 1, 6), aimed at the ground collider. Seed 7 fixes the
            // random layout.
            spawner.Radius = 6;
            spawner.Target = ground;
            // Each Model call makes a new empty prefab under the holder.
            spawner.Prefabs = new[] { Model("GrassTuft"), Model("GrassTuftTall") };
            spawner.RandomConfig = new RandomConfig { Seed = 7 };

            // Props stand on the red vertices.
            var props = Child(environment, "Props", new Vector3(-10, 0, -5));
            var propsSpawner = props.AddComponent<PropsByVertexSpawner>();
            propsSpawner.Transform = props.transform;
            propsSpawner.Mesh = props.AddComponent<MeshFilter>();
            // The four corners of a 4 by 4 square. The first and third, (0, 0, 0) and (4, 0, 4),
            // are red, so with Props at (-10, 0, -5) the marks fall at world (-10, 0, -5) and (-6,
            // 0, -1).
            propsSpawner.Mesh.sharedMesh = MakeMesh("PropsMarks",
                new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(4, 0, 4), new Vector3(4, 0, 0) }, new[] { 0, 1, 2, 0, 2, 3 },
                new[] { new Color(1, 0, 0, 1), Color.white, new Color(1, 0, 0, 1), Color.white });
            propsSpawner.TargetVertexColor = new Color(1, 0, 0, 1);
            propsSpawner.PropsVariants = new[] { Model("Bush"), Model("Stone") };
            propsSpawner.RandomConfig = new RandomConfig { Seed = 3 };

            // Only the white panel of the fence gets a collider.
            var fence = Child(environment, "Fence", new Vector3(-20, 0, 25));
            var fenceMesh = fence.AddComponent<MeshFilter>();
            // Two 2 by 1 panels. x 2 appears twice, once white and once black, so each panel keeps
            // a single colour instead of sharing a vertex. With FilterColor white, the collider
            // covers x 0 to 2 only.
            fenceMesh.sharedMesh = MakeMesh("Fence",
                new[]
                {
                    new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(2, 1, 0), new Vector3(2, 0, 0),
                    new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(4, 1, 0), new Vector3(4, 0, 0)
                },
                new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 },
                new[] { Color.white, Color.white, Color.white, Color.white, new Color(0, 0, 0, 1), new Color(0, 0, 0, 1), new Color(0, 0, 0, 1), new Color(0, 0, 0, 1) });
            var byColor = fence.AddComponent<MeshColliderByVertexColor>();
            byColor.SourceMesh = fenceMesh;
            byColor.FilterColor = Color.white;
            byColor.MeshCollider = fence.AddComponent<MeshCollider>();

            var windmill = Child(environment, "Windmill", new Vector3(15, 0, 20));
            var wind = windmill.AddComponent<RotationByWind>();
            // The blades sit 5 up and turn about local z.
            wind.RotationElement = Child(windmill, "Blades", new Vector3(0, 5, 0)).transform;
            wind.LocalAxis = Vector3.forward;
            // The curve runs 0.5, 1, 0.5 over 0 to 1.
            wind.AnimationCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 1), new Keyframe(1, 0.5f));

            var ambience = Child(environment, "Ambience");
            var randomClip = ambience.AddComponent<PlayRandomAudioClip>();
            randomClip.AudioSource = ambience.AddComponent<AudioSource>();
            randomClip.Clips = new[] { AudioClip.Create("Birds", 30) };

            // The sea follows the player; the pond at the well scrolls.
            var sea = Child(environment, "Sea");
            var seaView = sea.AddComponent<WaterView>();
            seaView.MeshFilter = sea.AddComponent<MeshFilter>();
            // 13 by 13 vertices, 10 apart, make 12 by 12 cells, 120 wide from -60 to 60, with 288
            // triangles.
            seaView.MeshFilter.sharedMesh = Grid("Sea", 13, 10);
            var seaRenderer = sea.AddComponent<Renderer>();
            seaRenderer.sharedMaterial = new Material { name = "Sea" };
            sea.AddComponent<WaterMaterial>().Renderer = seaRenderer;
            var pond = Child(environment, "Pond", new Vector3(20, 0.05f, 20));
            var pondMaterial = new Material { name = "Pond" };
            // WaveSpeed is set by name and _WaveScale by property id.
            pondMaterial.SetVector("WaveSpeed", new Vector4(19, 9, -16, -7));
            pondMaterial.SetFloat(Shader.PropertyToID("_WaveScale"), 0.1f);
            pond.AddComponent<Renderer>().sharedMaterial = pondMaterial;
            pond.AddComponent<WaterBasic>();

            var lamp = Child(environment, "StreetLamp", new Vector3(4, 3, 0));
            var lampLight = lamp.AddComponent<Light>();
            lampLight.intensity = 2;
            // The CityLight gets the lamp's own light at intensity 2.
            lamp.AddComponent<CityLight>().Light = lampLight;

            var sky = Child(environment, "SkyDome");
            var skyColor = sky.AddComponent<SkyColor>();
            skyColor.Renderer = sky.AddComponent<Renderer>();
            // The sky runs from near-black blue to light blue.
            skyColor.Gradient = MakeGradient(new Color(0.02f, 0.02f, 0.1f, 1), new Color(0.5f, 0.7f, 1, 1));
            sky.AddComponent<CameraFollower>();

            var banner = Child(environment, "Banner", new Vector3(2, 2, 8));
            // The Renderer added on the banner is the one its colour component drives.
            banner.AddComponent<RendererColorByViewSun>().Renderer = banner.AddComponent<Renderer>();
        }

        /// <summary>
        /// Two colour keys at 0 and 1 with full alpha at both ends, so only the colour varies.
        /// </summary>
        private static Gradient MakeGradient(Color from, Color to)
        {
            var gradient = new Gradient();
            gradient.SetKeys(new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
            return gradient;
        }

        /// <summary>
        /// Returns the collider so the caller can keep it, as BuildWorld does for the ground.
        /// </summary>
        private static MeshCollider AddCollider(GameObject go, Mesh mesh)
        {
            var collider = go.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
            return collider;
        }

        private static Mesh MakeMesh(string name, Vector3[] vertices, int[] triangles, Color[] colors = null)
        {
            var mesh = new Mesh { name = name, vertices = vertices, triangles = triangles };
            // Colours are set only when given. Unity requires the array to match the vertex count,
            // as both calls here do, with 4 and 8.
            if (colors != null)
            {
                mesh.colors = colors;
            }
            return mesh;
        }

        // A rectangle from (x0, z0) to (x1, z1), at height y0 along x0 and y1 along x1.
        private static Mesh Quad(string name, float x0, float z0, float x1, float z1, float y0, float y1)
            => MakeMesh(name, new[] { new Vector3(x0, y0, z0), new Vector3(x0, y0, z1), new Vector3(x1, y1, z1), new Vector3(x1, y1, z0) },
                   new[] { 0, 1, 2, 0, 2, 3 });

        // A box standing on its local origin.
        private static Mesh Box(string name, Vector3 size)
        {
            var vertices = new Vector3[8];
            for (var i = 0; i < 8; i++)
            {
                // Bit 0 of i picks the -x or +x half, bit 1 picks the bottom 0 or the top size.y,
                // and bit 2 picks -z or +z. For i = 6 that is (-x/2, y, +z/2).
                vertices[i] = new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? 0 : size.y, (i & 4) == 0 ? -size.z / 2 : size.z / 2);
            }
            // Faces in pairs of triangles: 0, 2, 6, 4 all have bit 0 clear and form the -x face;
            // 1, 3, 7, 5 form +x; 0, 1, 5, 4 the bottom; 2, 3, 7, 6 the top; 0, 1, 3, 2 the -z
            // face; 4, 5, 7, 6 the +z face.
            return MakeMesh(name, vertices, new[] { 0, 2, 6, 0, 6, 4, 1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 3, 7, 2, 7, 6, 0, 1, 3, 0, 3, 2, 4, 5, 7, 4, 7, 6 });
        }

        // A flat square grid of count x count vertices, spacing apart, centred on the origin.
        private static Mesh Grid(string name, int count, float spacing)
        {
            // Vertex (x, z) has index z·count + x.
            var vertices = new Vector3[count * count];
            var triangles = new List<int>();
            // offset is half the grid width, so coordinates run from -offset to +offset; for 13
            // and 10 that is -60 to 60.
            var offset = (count - 1) * spacing / 2;
            for (var z = 0; z < count; z++)
            {
                for (var x = 0; x < count; x++)
                {
                    vertices[z * count + x] = new Vector3(x * spacing - offset, 0, z * spacing - offset);
                    // Each vertex beyond the first row and column closes the cell to its lower
                    // left. For count 13, x = 1 and z = 1 give i = 14 and the triangles 0, 13, 14
                    // and 0, 14, 1.
                    if (x > 0 && z > 0)
                    {
                        var i = z * count + x;
                        triangles.AddRange(new[] { i - count - 1, i - 1, i, i - count - 1, i, i - count });
                    }
                }
            }
            return MakeMesh(name, vertices, triangles.ToArray());
        }

        // ---- UI ----

        private static TMP_Text Text(GameObject go, string text)
        {
            var label = go.AddComponent<TMP_Text>();
            label.text = text;
            return label;
        }

        // A label whose text is a localization key, which the Localization component shows on enable.
        private static TMP_Text Key(GameObject go, string key)
        {
            // The label first shows the raw key; the Localization component receives both the
            // label and the same key.
            var label = Text(go, key);
            var localization = go.AddComponent<Localization>();
            localization.Text = label;
            localization.Key = key;
            return label;
        }

        // A labelled child with the given handler component (a Button or one of the game's button scripts).
        private static T AddButton<T>(GameObject parent, string name, string key = null) where T : Component
        {
            var go = Child(parent, name);
            // Without a key, the child's name is its key: "Attack" shows key "Attack", while
            // UseMarker passes "Use".
            Key(go, key ?? name);
            return go.AddComponent<T>();
        }

        private static UserInputUIButton AddInputButton(GameObject parent, string name, ButtonTypes type, string key = null)
        {
            var button = AddButton<UserInputUIButton>(parent, name, key);
            button.ButtonType = type;
            return button;
        }

        /// <summary>
        /// A direct cast, which throws InvalidCastException on an object without a RectTransform.
        /// Use it only on UI prefabs and their children.
        /// </summary>
        private static RectTransform AsRect(GameObject go)
            => (RectTransform)go.transform;

        /// <summary>
        /// The screen prefabs are built first. The main menu comes last because it needs the
        /// finished shop screen and a settings screen of its own.
        /// </summary>
        private static UI BuildUI(BuildingConfig warehouse, IapShopRoster shop)
        {
            var screens = new UIScreenPrefabs
            {
                PlayerController = BuildPlayerController(warehouse), Inventory = BuildInventory(), Market = BuildMarket(),
                PlayerTrading = AsRect(BuildTrading("PlayerTrading").gameObject), Pause = BuildPause(), Death = BuildDeath(),
                Settings = BuildSettings(true), Dialog = BuildDialog(), Shop = BuildShop(shop)
            };
            // BuildSettings runs twice, so the world and the menu hold separate Settings prefabs
            // with different Back buttons.
            screens.MainMenu = BuildMainMenu(screens.Shop, BuildSettings(false));

            // The UI root is itself a prefab under the holder.
            var root = Prefab("UI", true);
            var ui = root.AddComponent<UI>();
            ui.ScreenPrefabs = screens;
            ui.UIScreenManager = root.AddComponent<UIScreenManager>();
            ui.UIScreenManager.ScreenContainer = Child(root, "Screens").transform;
            ui.UIDialogManager = root.AddComponent<UIDialogManager>();
            ui.UIDialogManager.Container = Child(root, "Dialogs").transform;
            ui.UIDialogManager.RewardDialogPrefab = BuildReward();
            ui.UIDialogManager.ItemInfoPrefab = BuildItemInfo();
            var loading = Child(root, "Loading");
            ui.UIScreenManager.LoadingScreen = loading;
            ui.UIScreenManager.LoadingScreenText = Text(loading, "Loading...");
            // The loading screen starts hidden with the text "Loading...".
            loading.SetActive(false);
            ui.UINotification = root.AddComponent<UINotification>();
            ui.UINotification.GameObject = Child(root, "Notification");
            ui.UINotification.Text = Text(ui.UINotification.GameObject, "");
            // The notification starts hidden with empty text.
            ui.UINotification.GameObject.SetActive(false);
            ui.CardPool = root.AddComponent<UIInventoryCardPool>();
            ui.CardPool.Prefab = BuildCard();
            var pool = Child(root, "CardPool");
            // The pool container starts hidden.
            pool.SetActive(false);
            ui.CardPool.PoolContainer = pool.transform;
            return ui;
        }

        // An item card: its name shows on the card itself, so "Mine/Apple/Info" reaches its Info button.
        private static UIInventoryCard BuildCard()
        {
            // The Name text and MainButton sit on the card root itself.
            var root = Prefab("Card", true);
            var card = root.AddComponent<UIInventoryCard>();
            card.Name = Text(root, "");
            card.MainButton = root.AddComponent<Milelix.Rpg.UIButton>();
            card.Icon = Child(root, "Icon").AddComponent<Image>();
            card.Count = Text(Child(root, "Count"), "");
            card.InfoButton = AddButton<Button>(root, "Info");
            // Info, Selection and Progress all start hidden.
            card.InfoButton.gameObject.SetActive(false);
            card.Selection = Child(root, "Selection");
            card.Selection.SetActive(false);
            card.Progress = Child(root, "Progress");
            card.ProgressFiller = AsRect(Child(card.Progress, "Filler"));
            card.Progress.SetActive(false);
            return card;
        }

        private static RectTransform BuildMainMenu(RectTransform shopScreen, RectTransform settingsScreen)
        {
            var screen = Prefab("MainMenu", true);
            // The title uses the key "Milelix".
            Key(Child(screen, "Title"), "Milelix");
            AddButton<StartGameButton>(screen, "StartGame");
            var townShop = Child(screen, "TownShop");
            // ShopButton shows the key "Shop" and opens the shop screen passed in.
            AddButton<ShowScreenButton>(townShop, "ShopButton", "Shop").Screen = shopScreen;
            var locker = Child(townShop, "ShopLocked");
            Key(locker, "ShopLocked");
            // The locker is a child of TownShop and is handed to TownShopUI.
            townShop.AddComponent<TownShopUI>().ShopLocker = locker;
            AddButton<ShowScreenButton>(screen, "SettingsButton", "Settings").Screen = settingsScreen;

            // The building icon is its own prefab root, not a child of the menu; TownUI only
            // references it.
            var icon = Prefab("BuildingIcon", true);
            var iconUI = icon.AddComponent<BuildingIconUI>();
            iconUI.Name = Text(icon, "");
            iconUI.Progress = Text(Child(icon, "Progress"), "");
            Child(screen, "Town").AddComponent<TownUI>().BuildingIconUIPrefab = iconUI;
            return AsRect(screen);
        }

        private static RectTransform BuildPlayerController(BuildingConfig warehouse)
        {
            var screen = Prefab("PlayerController", true);
            // Three panels: idle, melee and range. The melee and range panels repeat Sheathe and
            // the dodges with the same button types.
            var fighting = Child(screen, "Fighting").AddComponent<UIFighting>();
            fighting.IdleBlock = Child(fighting.gameObject, "IdlePanel");
            AddInputButton(fighting.IdleBlock, "DrawSword", ButtonTypes.SwitchToMelee);
            AddInputButton(fighting.IdleBlock, "DrawBow", ButtonTypes.SwitchToRange);
            fighting.MeleeBlock = Child(fighting.gameObject, "MeleePanel");
            AddInputButton(fighting.MeleeBlock, "Attack", ButtonTypes.SimpleAttack);
            AddInputButton(fighting.MeleeBlock, "Power", ButtonTypes.PowerAttack);
            AddInputButton(fighting.MeleeBlock, "Kick", ButtonTypes.KickAttack);
            AddInputButton(fighting.MeleeBlock, "Sheathe", ButtonTypes.SwitchToIdle);
            AddInputButton(fighting.MeleeBlock, "DodgeLeft", ButtonTypes.DodgeLeft);
            AddInputButton(fighting.MeleeBlock, "DodgeRight", ButtonTypes.DodgeRight);
            fighting.RangeBlock = Child(fighting.gameObject, "RangePanel");
            // Shoot sends the same SimpleAttack type as the melee Attack button.
            AddInputButton(fighting.RangeBlock, "Shoot", ButtonTypes.SimpleAttack);
            AddInputButton(fighting.RangeBlock, "Sheathe", ButtonTypes.SwitchToIdle);
            AddInputButton(fighting.RangeBlock, "DodgeLeft", ButtonTypes.DodgeLeft);
            AddInputButton(fighting.RangeBlock, "DodgeRight", ButtonTypes.DodgeRight);
            AddInputButton(screen, "Jump", ButtonTypes.Jump);
            // Bag sends Tab and Menu sends Cancel.
            AddInputButton(screen, "Bag", ButtonTypes.Tab);
            AddInputButton(screen, "Menu", ButtonTypes.Cancel);
            var selected = Child(screen, "Selected").AddComponent<UISelectedObject>();
            // Use and UseMarker both send Accept and share the key "Use"; they go to different
            // fields of UISelectedObject.
            selected.SelectStaticButton = AsRect(AddInputButton(screen, "Use", ButtonTypes.Accept).gameObject);
            selected.SelectDynamicButton = AsRect(AddInputButton(screen, "UseMarker", ButtonTypes.Accept, "Use").gameObject);

            var health = Child(screen, "Health").AddComponent<UIPlayerProgressBar>();
            health.Filler = Child(health.gameObject, "Filler").AddComponent<Image>();
            // The bar pairs MaxHealth as its maximum with CurrentHealth as its current value.
            health.MaxType = DependedParameters.MaxHealth;
            health.CurrentType = SpecificParameters.CurrentHealth;
            var fade = Child(screen, "DeathFade").AddComponent<UIPlayerParamFade>();
            fade.Fade = fade.gameObject.AddComponent<Image>();
            // The fade image starts disabled and watches CurrentHealth.
            fade.Fade.enabled = false;
            fade.CurrentType = SpecificParameters.CurrentHealth;
            // The enemy bar is its own prefab root, referenced by the spawner on the EnemyBars
            // child.
            var enemyBar = Prefab("EnemyHealthBar", true);
            var enemyHealth = enemyBar.AddComponent<UIEnemyHealth>();
            enemyHealth.Text = Text(Child(enemyBar, "Damage"), "");
            enemyHealth.Progress = Child(enemyBar, "Bar").AddComponent<Image>();
            Child(screen, "EnemyBars").AddComponent<UIEnemyHealthSpawner>().UIEnemyHealthPrefab = enemyHealth;
            Child(screen, "LookMarker").AddComponent<UILookVector>();
            Child(screen, "Joystick").AddComponent<UserInputJoystick>();
            Child(screen, "LookPad").AddComponent<UIInputLookTouchpad>();

            // The trade hint shows near the warehouse, in front of the player's start.
            var buildingAction = Child(screen, "BuildingAction").AddComponent<UIBuildingAction>();
            buildingAction.TradingBuilding = Child(buildingAction.gameObject, "TradeHint");
            Key(buildingAction.TradingBuilding, "TradeHint");
            buildingAction.TradingBuilding.SetActive(false);
            // The warehouse hint sits at (0, 0, 8) with radius 4. From the player's start at the
            // origin, 8 away, the player must come within 4 of it.
            buildingAction.Data = new[] { new UIBuildingActionData { Config = warehouse, WorldPosition = new Vector3(0, 0, 8), TriggerRadius = 4 } };

            var debug = Child(screen, "Debug");
            var activator = debug.AddComponent<TestActivator>();
            activator.SwitchTestUIButton = AddButton<Button>(debug, "DebugToggle");
            var debugMenu = Child(debug, "DebugMenu");
            var option = Prefab("DebugOption", true).AddComponent<UITestOptionButton>();
            option.Text = Text(option.gameObject, "");
            option.Button = option.gameObject.AddComponent<Button>();
            debugMenu.AddComponent<UITesting>().ButtonPrefab = option;
            // The debug menu starts hidden. The activator gets its transform and the DebugToggle
            // button.
            debugMenu.SetActive(false);
            activator.TestingUI = debugMenu.transform;
            return AsRect(screen);
        }

        private static RectTransform BuildInventory()
        {
            var screen = Prefab("Inventory", true);
            var inventory = screen.AddComponent<UIPlayerInventory>();
            inventory.UIInventorySizeLabel = Child(screen, "Weight").AddComponent<UIInventorySizeLabel>();
            inventory.UIInventorySizeLabel.Text = Text(inventory.UIInventorySizeLabel.gameObject, "");
            // Items is the container for the inventory's cards; Weight holds the size label.
            inventory.Container = AsRect(Child(screen, "Items"));
            AddInputButton(screen, "Close", ButtonTypes.Cancel);
            return AsRect(screen);
        }

        // A trade screen: the player's side "Mine", the other side "Theirs", each with its stock and its offer.
        private static UITrading BuildTrading(string name)
        {
            var screen = Prefab(name, true);
            var trading = screen.AddComponent<UITrading>();
            // Both sides are built by the same helper, differing only in the child name.
            trading.My = BuildTradingSide(screen, "Mine");
            trading.Others = BuildTradingSide(screen, "Theirs");
            trading.Operation = Text(Child(screen, "Operation"), "");
            trading.Balance = AddButton<Button>(screen, "Balance");
            trading.Confirm = AddButton<Button>(screen, "Confirm");
            trading.Back = AddButton<Button>(screen, "Back");
            // Returns the UITrading component; BuildUI and BuildMarket take its gameObject to get
            // the RectTransform.
            return trading;
        }

        private static UITradingContainer BuildTradingSide(GameObject screen, string name)
        {
            var go = Child(screen, name);
            var side = go.AddComponent<UITradingContainer>();
            side.Name = Text(go, "");
            side.InventoryContainer = Child(go, "Stock").transform;
            side.SelectedContainer = Child(go, "Offer").transform;
            return side;
        }

        private static RectTransform BuildMarket()
        {
            // The market is a trading screen plus MarketUI on the same object, which adds a timer,
            // a refresh cost and a refresh button.
            var trading = BuildTrading("Market");
            var market = trading.gameObject.AddComponent<MarketUI>();
            market.UITrading = trading;
            market.UpdateTimer = Text(Child(trading.gameObject, "Timer"), "");
            market.FastUpdateCost = Text(Child(trading.gameObject, "RefreshCost"), "");
            market.Update = AddButton<Button>(trading.gameObject, "Refresh");
            return AsRect(trading.gameObject);
        }

        private static RectTransform BuildPause()
        {
            var screen = Prefab("Pause", true);
            Key(Child(screen, "Title"), "Pause");
            // Resume sends Cancel and Settings sends Tab, the same type the Bag button sends on
            // the player screen.
            AddInputButton(screen, "Resume", ButtonTypes.Cancel);
            AddInputButton(screen, "Settings", ButtonTypes.Tab);
            AddButton<ExitMenuButton>(screen, "ExitToMenu");
            AddButton<ExitMenuKillPlayerButton>(screen, "GiveUp");
            return AsRect(screen);
        }

        private static RectTransform BuildDeath()
        {
            var screen = Prefab("Death", true);
            Key(Child(screen, "Title"), "YouDied");
            AddButton<ExitMenuButton>(screen, "ExitToMenu");
            return AsRect(screen);
        }

        // The world's Settings goes back to Pause through Cancel; the menu's closes itself.
        private static RectTransform BuildSettings(bool inWorld)
        {
            var screen = Prefab("Settings", true);
            Key(Child(screen, "Title"), "Settings");
            var quality = Child(screen, "Quality");
            quality.AddComponent<DropDownQualitySelector>().Dropdown = quality.AddComponent<TMP_Dropdown>();
            // Cancel in the world, a BackButton in the menu; both children are named "Back".
            if (inWorld) AddInputButton(screen, "Back", ButtonTypes.Cancel);
            else AddButton<BackButton>(screen, "Back");
            return AsRect(screen);
        }

        private static RectTransform BuildDialog()
        {
            var screen = Prefab("Dialog", true);
            var dialog = screen.AddComponent<UIDialog>();
            dialog.NameText = Text(Child(screen, "Speaker"), "");
            dialog.PhraseText = Text(Child(screen, "Phrase"), "");
            dialog.AnswersContainer = Child(screen, "Answers").transform;
            // The answer prefab is its own root, referenced by UIDialog.
            var answer = Prefab("Answer", true).AddComponent<UIDialogAnswerButton>();
            answer.PhraseText = Text(answer.gameObject, "");
            answer.Button = answer.gameObject.AddComponent<Button>();
            dialog.UIDialogAnswerButtonPrefab = answer;
            AddInputButton(screen, "Skip", ButtonTypes.Cancel);
            return AsRect(screen);
        }

        private static RectTransform BuildShop(IapShopRoster roster)
        {
            var screen = Prefab("Shop", true);
            var packs = Child(screen, "Packs");
            var section = packs.AddComponent<UIShopSection>();
            section.Container = Child(packs, "List").transform;
            // The shop item prefab is its own root, referenced by the Packs section.
            var item = Prefab("ShopItem", true).AddComponent<UIShopItem>();
            item.Name = Text(item.gameObject, "");
            item.Price = Text(Child(item.gameObject, "Price"), "");
            item.Container = Child(item.gameObject, "Rewards").transform;
            item.Button = AddButton<Button>(item.gameObject, "Buy");
            section.ItemPrefab = item;
            var upgrades = Child(screen, "Upgrades");
            // One upgrade entry for each non-consumable product, then each subscription:
            // BigWarehouse, then VipPass here.
            foreach (var product in roster.NonConsumableIapProducts)
            {
                BuildUpgrade(upgrades, product);
            }
            // Subscriptions are passed to BuildUpgrade, which takes a NonConsumableIapProduct, so
            // each SubscriptionIapProduct is one.
            foreach (var product in roster.Subscriptions)
            {
                BuildUpgrade(upgrades, product);
            }
            // Tab order is packs first, then upgrades.
            screen.AddComponent<ShopSectionSelector>().Buttons = new[] { BuildTab(screen, "PacksTab", packs), BuildTab(screen, "UpgradesTab", upgrades) };
            AddButton<BackButton>(screen, "Back");
            return AsRect(screen);
        }

        private static ShopSectionButton BuildTab(GameObject screen, string name, GameObject container)
        {
            var button = AddButton<Button>(screen, name);
            // The ShopSectionButton sits on the same object as its Button and uses that object's
            // transform as its view.
            var tab = button.gameObject.AddComponent<ShopSectionButton>();
            tab.Button = button;
            tab.Container = container.transform;
            tab.View = button.transform;
            return tab;
        }

        private static void BuildUpgrade(GameObject upgrades, NonConsumableIapProduct product)
        {
            // Each entry is named after the product's asset name.
            var go = Child(upgrades, product.name);
            var upgrade = go.AddComponent<UIShopNonConsumableItem>();
            upgrade.IapProduct = product;
            upgrade.Name = Text(go, "");
            upgrade.Price = Text(Child(go, "Price"), "");
            upgrade.Button = AddButton<Button>(go, "Buy");
        }

        private static RectTransform BuildReward()
        {
            var root = Prefab("Reward", true);
            var reward = root.AddComponent<RewardUI>();
            reward.Title = Text(Child(root, "Title"), "");
            reward.RewardContainer = AsRect(Child(root, "Items"));
            // Ok is a plain Button whose key is its name.
            reward.OkButton = AddButton<Button>(root, "Ok");
            return AsRect(root);
        }

        private static RectTransform BuildItemInfo()
        {
            var root = Prefab("ItemInfo", true);
            var info = root.AddComponent<ItemInfoUI>();
            info.Icon = Child(root, "Icon").AddComponent<Image>();
            info.Name = Text(Child(root, "Name"), "");
            info.Description = Text(Child(root, "Description"), "");
            info.Parameters = Text(Child(root, "Parameters"), "");
            // Close is a plain Button whose key is its name.
            info.Back = AddButton<Button>(root, "Close");
            return AsRect(root);
        }
    }
}
