/*
 * Pins down the rules the town screens rely on, mostly by calling the model objects directly
 * rather than through menus. The tests cover container changes with deficit and weight checks,
 * gold balancing and free mode in trades, catch-up production, time-to-gold pricing and a full
 * save round trip. Items, containers and the farm come from the static helpers of TownTests, and
 * each test begins with Game.Start. The save test compares two saves by structure first, then
 * number by number with a small tolerance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Milelix.Rpg;
using Xunit;
using static Milelix.Tests.TownTests;

namespace Milelix.Tests
{
    /// <summary>The rules the town's jobs rest on.</summary>
    public class TownRulesTests
    {
        /// <summary>
        /// Builds one batch entry; a negative count removes items.
        /// </summary>
        private static InventoryItemStack Stack(InventoryItemConfig item, int count) => new InventoryItemStack { ItemConfig = item, Count = count };

        [Fact]
        public void ContainerChecksDeficitWeightAndNetsBatches()
        {
            Game.Start();
            var sword = Item(3);
            var box = Warehouse;
            // Three apples weigh 0.6, so one apple weighs 0.2.
            box.TryModify(Apple, 3);
            Assert.Equal(ContainerModifyResult.Deficit, box.TryModify(Apple, -5));
            // 67 swords at 3 each would add 201 against a limit of 200.
            Assert.Equal(ContainerModifyResult.Overload, box.TryModify(sword, 67));
            Assert.Equal((3, 0.6f), (box.GetCount(Apple), box.InventoryWeight));

            // A batch is netted per item and checked on net weight, all or nothing.
            Assert.Equal(ContainerModifyResult.Deficit, box.TryModify(new[] { Stack(sword, 1), Stack(Apple, 2), Stack(Apple, -6) }));
            // The batch before fails because the apples net to −4 against 3 held, so its sword is
            // not added either; here +2 and −4 net to −2, leaving 1.
            Assert.Equal(ContainerModifyResult.Successfully, box.TryModify(new[] { Stack(Apple, 2), Stack(Apple, -4) }));
            // Applied one at a time, −2 then +2 would dip below zero from 1, but netted to 0 the
            // batch passes.
            Assert.Equal(ContainerModifyResult.Successfully, box.TryModify(new[] { Stack(Apple, -2), Stack(Apple, 2) }));
            Assert.Equal((1, 0), (box.GetCount(Apple), box.GetCount(sword)));
            // 65 swords bring the load to 195.2 before the four Item(6) are added.
            box.TryModify(sword, 65);
            box.TryModify(Item(6), 4);
            Assert.Equal(ContainerModifyResult.Overload, box.CanModify(new[] { Stack(sword, 1) }));
            // The same extra sword passes once the batch also removes the four Item(6), since only
            // the net weight is checked.
            Assert.Equal(ContainerModifyResult.Successfully, box.TryModify(new[] { Stack(sword, 1), Stack(Item(6), -4) }));
            Assert.Equal((66, 0), (box.GetCount(sword), box.GetCount(Item(6))));

            // Forced changes skip the checks; removals pass even over the limit.
            Assert.Equal(ContainerModifyResult.Successfully, box.TryModify(sword, 10, true));
            Assert.Equal(ContainerModifyResult.Successfully, box.TryModify(sword, -1));
            Assert.Equal(ContainerModifyResult.Overload, box.TryModify(Apple, 1));
        }

        [Fact]
        public void TradeBalancesWithGoldAndFreeModeNeedsNoBalance()
        {
            Game.Start();
            // The warehouse holds 3 gold and 4 apples, and the market gets one Item(6) to sell.
            Warehouse.TryModify(Gold, 3);
            Warehouse.TryModify(Apple, 4);
            Market.TryModify(Item(6), 1);
            Game.Do("run 1", "click Marketplace");
            var trading = Logic.UI.GetComponentInChildren<UITrading>();

            // My side is cheaper: my gold is added, but no more than I hold.
            Game.Do("click Theirs/Shirt", "click Balance");
            Assert.Equal(3, trading.My.SelectedItems.GetCount(Gold));
            // The gold is capped at the 3 held and the sides stay unequal, so Confirm stays
            // hidden.
            Assert.False(trading.Confirm.gameObject.activeSelf);
            // Their side is cheaper: their gold is added.
            Game.Do("click Mine/Apple", "click Mine/Apple", "click Mine/Apple", "click Mine/Apple", "click Balance");
            // Once four apples are offered, balancing takes one gold from their side, and the now
            // equal offer shows Confirm.
            Assert.Equal(1, trading.Others.SelectedItems.GetCount(Gold));
            Assert.True(trading.Confirm.gameObject.activeSelf);

            // A side in free mode (the warehouse) gives without anything in return.
            Assert.True(Logic.GameState.Town.Warehouse.FreeMode);
            Assert.False(Logic.GameState.Town.Marketplace.FreeMode);
            // Makes the market my side and the warehouse theirs, then reopens the trading screen
            // with those parameters.
            UITrading.InitParams(Market, Warehouse, UIScreenManager.I.CloseCurrent);
            Game.Do("click Back");
            UIScreenManager.I.ShowNext(UIScreenPrefabs.I.PlayerTrading);
            Game.Do("click Theirs/Apple");
            trading = Logic.UI.GetComponentInChildren<UITrading>();
            Assert.True(trading.Confirm.gameObject.activeSelf);
            Game.Do("click Confirm");
            // The warehouse gave one of its four apples for nothing, and its gold is untouched.
            Assert.Equal((3, 3), (Warehouse.GetCount(Apple), Warehouse.GetCount(Gold)));
        }

        [Fact]
        public void ProductionCatchesUpAtMostThreeTimesAndWarehouseMultiplierAddsRoom()
        {
            Game.Start();
            var farm = Farm;
            var now = Logic.GameState.Now;
            // Started 65 s ago on a 30 s cycle: two cycles complete, and the start moves to now −
            // 5 to keep the 5 s remainder.
            farm.StartProductionTime = now.AddSeconds(-65);
            farm.Check();
            Assert.Equal(now.AddSeconds(-5), farm.StartProductionTime);
            // Two cycles yield 2 to 4 apples, one or two per cycle.
            Assert.InRange(Warehouse.GetCount(Apple), 2, 4);

            // 1000 s would be 33 cycles, but catch-up adds at most three more and the start resets
            // to now.
            farm.StartProductionTime = now.AddSeconds(-1000);
            farm.Check();
            Assert.Equal(now, farm.StartProductionTime);
            Assert.InRange(Warehouse.GetCount(Apple), 5, 10);

            // 80 forced swords overload the warehouse, which stops production with a start of
            // DateTime.MaxValue.
            Warehouse.TryModify(Item(3), 80, true);
            farm.Check();
            Assert.Equal(DateTime.MaxValue, farm.StartProductionTime);
            try
            {
                // Marks the big warehouse as paid so the purchase goes through; the finally block
                // clears the mark for other tests.
                UnityEngine.Purchasing.UnityPurchasing.MarkPaidForTest("big_warehouse");
                Logic.Shop.Listener.InitiatePurchase(IapShopRoster.I.NonConsumableIapProducts[0]);
                // The warehouse limit doubles to 400 and the marketplace's becomes 1000; with room
                // again, production restarts at now.
                Assert.Equal(400, Logic.GameState.Town.Warehouse.MaxContainerWeight);
                Assert.Equal(1000, Logic.GameState.Town.Marketplace.MaxContainerWeight);
                farm.Check();
                Assert.Equal(now, farm.StartProductionTime);
            }
            finally
            {
                UnityEngine.Purchasing.UnityPurchasing.ClearPaidForTest();
            }
        }

        [Fact]
        public void TimeConvertsToWholeGoldRoundedDown()
        {
            Game.Start();
            // One gold per 120 s, rounded down: 250 s is 2.08 and gives 2, and negative time gives
            // 0.
            foreach (var (seconds, gold) in new[] { (-30, 0), (119, 0), (120, 1), (250, 2), (600, 5) })
            {
                var cost = ConfigRoster.I.ConvertTimeToGold(TimeSpan.FromSeconds(seconds));
                Assert.Equal((Gold, gold), (cost.ItemConfig, cost.Count));
            }
        }

        [Fact]
        public void SaveRoundTripKeepsEveryPart()
        {
            // Game.Start returns the data folder, which Game.Start(data) reloads later.
            var data = Game.Start();
            Game.Do("click StartGame", "run 3");
            // Fills each part of the save so that no list is written empty; the Contains checks
            // below prove that the lists have entries.
            Warehouse.TryModify(Apple, 4);
            Farm.StartProductionTime = Logic.GameState.Now.AddSeconds(-7);
            var player = Logic.GameState.World.PlayerUnit;
            player.ContainerData.TryModify(Item(6), 1);
            player.Velocity = new UnityEngine.Vector3(1, 0, 2);
            player.AddEquipmentDamage((HumanoidEquipConfig)Item(3), 0.5f);
            player.UnitAIData.ActiveQuestsData.Add(20);
            player.UnitAIData.CompletedQuestsData.Add(20);
            player.UnitAIData.CompletedDialogsData.Add(22);
            player.UnitAIData.Jobs.Add(new AIJob { Type = AIJobTypes.GuidToPlace, TargetLocationID = 21, QuestsForCompletingID = { 20 } });
            // Save captures the console output of SaveUserState, keeps its first line and sorts
            // the ids inside StatesIdData as strings, so both saves list them in one order.
            var saved = Save();
            Assert.Contains("\"EquipDamageData\":[{", saved);
            Assert.Contains("\"Jobs\":[{", saved);
            Assert.Contains("\"VisibleStatesData\":[{", saved);
            Assert.Contains("\"RegionStatesData\":[{", saved);

            // Reloads from the same folder and saves again; the second save must match the first.
            Game.Start(data);
            AssertSameSave(saved, Save());
        }

        // A region's ids are a set.
        private static string Save() => Regex.Replace(Capture(Logic.SaveUserState).Split('\n')[0], @"(?<=""StatesIdData"":\[)[\d,]*",
            m => string.Join(",", m.Value.Split(',').OrderBy(x => x)));

        // Angles come back through a quaternion, so numbers are compared within a thousandth.
        private static void AssertSameSave(string expected, string actual)
        {
            // Matches integers, decimals and exponents such as −1.5E-05.
            const string number = @"-?\d+(\.\d+)?(E-?\d+)?";
            // With every number replaced by #, the texts must match exactly, which also gives both
            // sides the same count of numbers; then each pair must agree within 0.001.
            Assert.Equal(Regex.Replace(expected, number, "#"), Regex.Replace(actual, number, "#"));
            var (a, b) = (Regex.Matches(expected, number), Regex.Matches(actual, number));
            for (var i = 0; i < a.Count; i++)
            {
                Assert.Equal(double.Parse(a[i].Value, CultureInfo.InvariantCulture), double.Parse(b[i].Value, CultureInfo.InvariantCulture), 1e-3);
            }
        }
    }
}
