/*
 * Runs the town as a player would, by clicking and reading the host's text dump of the screen. The
 * tests check the main menu, autosave and reload, farm output, marketplace restock and trading,
 * the in-app shop and the quality settings. Static helpers give short access to items, gold,
 * apples, the warehouse and market containers and the farm, and TownRulesTests imports them.
 * Capture collects console output written while an action runs by swapping the console writer.
 */
using System;
using System.IO;
using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Milelix.Tests
{
    /// <summary>The town's jobs, driven through the host as a user drives them.</summary>
    public class TownTests
    {
        /// <summary>
        /// Looks up an item config by id in the config roster; Apple is id 2.
        /// </summary>
        internal static InventoryItemConfig Item(int id) => ConfigRoster.I.TryGet<InventoryItemConfig>(id);
        internal static InventoryItemConfig Gold => ConfigRoster.I.GoldCoin;
        internal static InventoryItemConfig Apple => Item(2);
        internal static ContainerData Warehouse => Logic.GameState.Town.Warehouse.ContainerData;
        internal static ContainerData Market => Logic.GameState.Town.Marketplace.ContainerData;
        /// <summary>
        /// The first building whose config is of the production type.
        /// </summary>
        internal static BuildingState Farm => Logic.GameState.Town.Buildings.First(x => x.Config.Type == BuildingTypes.Production);

        internal static string Capture(Action action)
        {
            // The previous writer is restored in finally, so an exception from the action still
            // leaves the console as it was before that exception propagates.
            var previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return output.ToString();
        }

        [Fact]
        public void MainMenuShowsButtonsAndBuildingIcons()
        {
            Game.Start();
            Game.Do("run 1");
            Warehouse.TryModify(Apple, 3);
            // 12 s into a 30 s cycle, so the farm icon shows 18 s left; the warehouse shows 0.6 of
            // 200 from its three apples.
            Farm.StartProductionTime = Logic.GameState.Now.AddSeconds(-12);
            var screen = Game.Do("run 0.1", "show");
            Assert.Contains("StartGame \"StartGame\"", screen);
            Assert.Contains("ShopButton \"Shop\"", screen);
            Assert.Contains("SettingsButton \"Settings\"", screen);
            Assert.Contains("BuildingIcon(Clone) \"Warehouse\"\n        Progress \"0.6 / 200\"", screen);
            Assert.Contains("BuildingIcon(Clone) \"Marketplace\"", screen);
            Assert.Contains("BuildingIcon(Clone) \"Farm\"\n        Progress \"0h : 0m : 18s\"", screen);
        }

        [Fact]
        public void AutosaveContinuesTownAndWorldAndUnreadableSaveStartsNew()
        {
            var data = Game.Start();
            var file = Path.Combine(data, "saveFile.data");
            Game.Do("click StartGame", "run 3");
            Warehouse.TryModify(Item(3), 2);
            Logic.GameState.World.PlayerUnit.ContainerData.TryModify(Gold, 7);
            // Deleting the save file first proves that the 10 s run writes it anew.
            File.Delete(file);
            Game.Do("run 10");
            Assert.True(File.Exists(file));
            var farmStart = Farm.StartProductionTime;

            // Restarting from the same folder brings back the warehouse, the farm timer and the
            // bag; the 27 gold includes the 7 added before the save.
            Game.Start(data);
            Assert.Equal(2, Warehouse.GetCount(Item(3)));
            Assert.Equal(farmStart, Farm.StartProductionTime);
            Assert.Equal(27, Logic.GameState.World.PlayerUnit.ContainerData.GetCount(Gold));

            // An unreadable file logs an error and the game starts fresh, with no world, an empty
            // warehouse and the main menu.
            File.WriteAllText(file, "not a save");
            var log = Capture(() => Game.Start(data));
            Assert.Contains("Error: ", log);
            Assert.Null(Logic.GameState.World);
            Assert.Empty(Warehouse.GetInventory());
            Assert.Contains("MainMenu", Game.Screen());
        }

        [Fact]
        public void FarmProducesApplesUntilTheWarehouseIsFull()
        {
            Game.Start();
            // 31 s ago covers one 30 s cycle, giving one or two apples.
            Farm.StartProductionTime = DateTime.Now.AddSeconds(-31);
            Game.Do("run 1");
            var apples = Warehouse.GetCount(Apple);
            Assert.InRange(apples, 1, 2);

            // A forced 1000 apples overload the warehouse, so the next cycle adds nothing and the
            // farm shows Stopped.
            Warehouse.TryModify(Apple, 1000, true);
            Farm.StartProductionTime = DateTime.Now.AddSeconds(-31);
            Assert.Contains("BuildingIcon(Clone) \"Farm\"\n        Progress \"Stopped\"", Game.Do("run 10", "show"));
            Assert.Equal(apples + 1000, Warehouse.GetCount(Apple));
            Assert.Equal(DateTime.MaxValue, Farm.StartProductionTime);
        }

        [Fact]
        public void MarketShowsStocksAndRefreshesForGold()
        {
            Game.Start();
            var screen = Game.Do("run 1", "click Marketplace", "show");
            Assert.Contains("Mine \"Warehouse\"", screen);
            Assert.Contains("Theirs \"Marketplace\"\n      Stock\n        Card(Clone) \"Apple\"", screen);
            // A full 10-minute timer prices the refresh at 5 gold, one per 120 s.
            Assert.Contains("Timer \"MarketplaceUpdateTimer 0h : 10m : 0s\"", screen);
            Assert.Contains("RefreshCost \"MarketplaceUpdate 5 GoldCoin\"", screen);

            // With no gold in the warehouse, the refresh is refused with a notification.
            Assert.Contains("Notification \"NEEDGOLDWAREHOUSE\"", Game.Do("click Refresh", "show"));

            Warehouse.TryModify(Gold, 5);
            Market.TryModify(Item(6), 1);
            // Loaded past its limit, the market still restocks in full
            Market.TryModify(Item(3), 334, true);
            var marketplace = Logic.GameState.Town.Marketplace;
            // With 300 s elapsed, the 300 s left are priced at 2 gold after rounding down 2.5.
            marketplace.StartProductionTime = Logic.GameState.Now.AddSeconds(-300);
            Assert.Contains("RefreshCost \"MarketplaceUpdate 2 GoldCoin\"", Game.Do("run 1", "show"));
            // The refresh spends 2 of the 5 gold, clears what the market held, restocks 3 to 6
            // apples even while overloaded, and restarts the timer at now.
            screen = Game.Do("click Refresh", "show");
            Assert.Equal(3, Warehouse.GetCount(Gold));
            Assert.Equal(0, Market.GetCount(Item(6)));
            Assert.InRange(Market.GetCount(Apple), 3, 6);
            Assert.DoesNotContain("\"Shirt\"", screen);
            Assert.Equal(Logic.GameState.Now, marketplace.StartProductionTime);
            Assert.Contains("Timer \"MarketplaceUpdateTimer 0h : 10m : 0s\"", screen);

            Assert.Contains("MainMenu", Game.Do("click Back", "show"));
        }

        [Fact]
        public void TradingSwapsBalancedOffersAndRefusesOverloadAndDeficit()
        {
            Game.Start();
            Warehouse.TryModify(Apple, 5);
            var marketApples = Market.GetCount(Apple);
            var marketGold = Market.GetCount(Gold);
            // Two apples are put in the offer and one is taken back out, leaving 1; Confirm is
            // absent until the sides balance.
            var screen = Game.Do("run 1", "click Marketplace", "click Mine/Apple", "click Mine/Apple", "click Mine/Offer/Apple", "show");
            Assert.Contains("Offer\n        Card(Clone) \"Apple\"\n          Icon\n          Count \"1\"", screen);
            Assert.Contains("Balance \"Balance\"", screen);
            Assert.DoesNotContain("Confirm", screen);

            // Balancing against one apple adds 2 of the market's gold to their side.
            screen = Game.Do("click Balance", "show");
            Assert.Contains("Offer\n        Card(Clone) \"GoldCoin\"\n          Icon\n          Count \"2\"", screen);
            Assert.Contains("Confirm \"Confirm\"", screen);
            Game.Do("click Confirm");
            // The warehouse has 5 − 1 apples and 0 + 2 gold; the market gains the apple and loses
            // the gold.
            Assert.Equal((4, 2), (Warehouse.GetCount(Apple), Warehouse.GetCount(Gold)));
            Assert.Equal((marketApples + 1, marketGold - 2), (Market.GetCount(Apple), Market.GetCount(Gold)));

            // 199.3 of 200 held: a sword (3) for 50 gold (0.5) overloads the warehouse.
            Warehouse.TryModify(Apple, 990);
            Warehouse.TryModify(Gold, 50);
            // 994 apples at 0.2 plus 52 gold come to 199.3; a sword in and 50 gold out nets +2.5,
            // past 200, so nothing changes.
            screen = Game.Do("click Back", "click Marketplace", "click Theirs/Sword", "click Balance", "click Confirm", "show");
            Assert.Contains("Notification \"Warehouse OVERLOAD\"", screen);
            Assert.Equal((994, 52, 0), (Warehouse.GetCount(Apple), Warehouse.GetCount(Gold), Warehouse.GetCount(Item(3))));

            Game.Do("click Theirs/Arrow", "click Balance");
            // Emptying the market's Item(5) stock after balancing makes the confirm fail with a
            // market deficit, and the warehouse keeps its gold.
            Market.TryModify(Item(5), -Market.GetCount(Item(5)));
            Assert.Contains("Notification \"Marketplace DEFICIT\"", Game.Do("click Confirm", "show"));
            Assert.Equal((52, 0), (Warehouse.GetCount(Gold), Warehouse.GetCount(Item(5))));
        }

        [Fact]
        public void ShopGrantsOnlyWhatTheStoreHasPaid()
        {
            // The try wraps the whole test so the paid marks are cleared even on failure.
            try
            {
                Game.Start();
                var screen = Game.Do("run 0.1", "show");
                Assert.Contains("ShopButton", screen);
                Assert.DoesNotContain("ShopLocked", screen);
                screen = Game.Do("click Shop", "click PacksTab", "click PacksTab", "show");
                Assert.Contains("ShopItem(Clone) \"gold_pack\"", screen);
                Assert.Contains("Card(Clone) \"GoldCoin\"\n              Icon\n              Count \"100\"", screen);
                // Before the store reports payment, buying changes nothing: no gold arrives and
                // the warehouse limit stays at 200.
                screen = Game.Do("click Buy", "click UpgradesTab", "click BigWarehouse/Buy", "click VipPass/Buy", "show");
                Assert.Contains("BigWarehouse \"big_warehouse\"", screen);
                Assert.Contains("VipPass \"vip_pass\"", screen);
                Assert.Equal(0, Warehouse.GetCount(Gold));
                Assert.Equal(200, Logic.GameState.Town.Warehouse.MaxContainerWeight);

                // Marking the three products as paid lets the next purchases through.
                UnityPurchasing.MarkPaidForTest("gold_pack");
                UnityPurchasing.MarkPaidForTest("big_warehouse");
                UnityPurchasing.MarkPaidForTest("vip_pass");
                screen = Game.Do("run 1", "click PacksTab", "click Buy", "show");
                Assert.Equal(100, Warehouse.GetCount(Gold));
                Assert.Contains("Reward(Clone)\n    Title \"RewardWarehouseTitle\"", screen);
                screen = Game.Do("click Ok", "click UpgradesTab", "click BigWarehouse/Buy", "click VipPass/Buy", "show");
                Assert.Contains("BigWarehouse \"big_warehouse\"\n        Price \"ITEMPURCHASED\"", screen);
                Assert.Equal(400, Logic.GameState.Town.Warehouse.MaxContainerWeight);
                // The farm cycle becomes 15 s, half of 30, matching the production multiplier of 2
                // asserted after the restart.
                Assert.Equal(15, (Farm.EndProductionTime - Farm.StartProductionTime).TotalSeconds);

                // Bought upgrades come back with their receipts; in the world gold goes to the bag.
                Game.Start();
                // Restarting restores the upgrades from their receipts but does not grant the gold
                // pack again.
                Assert.Equal(400, Logic.GameState.Town.Warehouse.MaxContainerWeight);
                Assert.Equal(2, Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.TownProductionMultiplier));
                Assert.Equal(0, Warehouse.GetCount(Gold));
                Game.Do("click StartGame", "run 2");
                // Bought inside the world, the gold pack goes to the player's bag and leaves the
                // warehouse at 0.
                Logic.Shop.Listener.InitiatePurchase(IapShopRoster.I.ConsumableIapProducts[0]);
                Assert.Equal(120, Logic.GameState.World.PlayerUnit.ContainerData.GetCount(Gold));
                Assert.Equal(0, Warehouse.GetCount(Gold));
            }
            finally
            {
                UnityPurchasing.ClearPaidForTest();
            }
        }

        [Fact]
        public void SettingsSwitchQualityLevel()
        {
            Game.Start();
            // Objects switched by quality level; the test expects their order to follow LOW,
            // MEDIUM, HIGH.
            var detail = Logic.CurrentTownView.GetComponentInChildren<SwitchGameObjectByQuality>();
            Assert.Contains("Quality [LOW] [MEDIUM] [*HIGH*]", Game.Do("click Settings", "show"));
            try
            {
                Assert.Contains("Quality [*LOW*] [MEDIUM] [HIGH]", Game.Do("click LOW", "show"));
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                Assert.Equal(new[] { true, false, false }, detail.GameObjects.Select(x => x.activeSelf));
                Assert.Contains("MainMenu", Game.Do("click Back", "show"));
            }
            finally
            {
                // Restores level 2, the HIGH that the settings screen marked at the start.
                QualitySettings.SetQualityLevel(2);
            }
        }
    }
}
