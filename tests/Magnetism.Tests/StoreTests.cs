/*
 * Exercises the diamond store and the skill-point purchase. AndroidInAppPurchaseManager's static
 * Reachable switch decides whether the store answers, and its Paid switch decides whether a
 * purchase succeeds. Results are checked on PlayerModel, in the TalkingData.log and Facebook.log
 * files of the data directory, and through the windows shown.
 */
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// Reachable must be set before the store button is clicked. The 1.2 seconds let the store
        /// window open.
        /// </summary>
        static GameRun OpenStore(bool reachable = true)
        {
            var game = new GameRun().ToMenu();
            AndroidInAppPurchaseManager.Reachable = reachable;
            game.Click("DiamondShopButton");
            game.Run(1.2f);
            return game;
        }

        static string[] Log(GameRun game, string file) { return File.ReadAllLines(Path.Combine(game.DataDir, file)); }

        [Fact]
        public void APaidDiamondPackIsCreditedAndSaved_AnUnpaidOneIsNot()
        {
            using (var game = OpenStore())
            {
                Assert.Equal("$0.99", game.Find("GoodsItem (0)/DiamondBG/Submit/TextLocalized_NOREMANE").GetComponent<Text>().text);
                // Paid is still unset, so this purchase fails and the balance stays at the
                // starting 50.
                game.Click("GoodsItem (1)");
                game.Run(0.1f);
                Assert.Equal(50, PlayerModel.Instance.MoneyNum);
                AndroidInAppPurchaseManager.Paid = true;
                game.Click("GoodsItem (1)");
                game.Run(0.1f);
                // 50 + 120 = 170, matching the Diamond120 SKU named in the Facebook log.
                Assert.Equal(170, PlayerModel.Instance.MoneyNum);
                // Reloading the model keeps 170, which shows the credit was saved, not just held
                // in memory.
                PlayerModel.InitPlayerModel();
                Assert.Equal(170, PlayerModel.Instance.MoneyNum);
                var charges = Log(game, "TalkingData.log").Where(l => l.Contains("VirtualCurrency")).ToArray();
                // Splitting on '(' and ',' takes the first argument of the second VirtualCurrency
                // line as the order id. It is the device id followed by 14 digits and then 3
                // digits, and the third line reports success for that same order.
                string order = charges[1].Split('(', ',')[1];
                Assert.Matches("^" + NotificationController._deviceID + "[0-9]{14}[0-9]{3}$", order);
                Assert.Equal("TDGAVirtualCurrency.OnChargeSuccess(" + order + ")", charges[2]);
                Assert.Contains(Log(game, "Facebook.log"), l => l.StartsWith("LogPurchase 1.99 USD iap_diamond_sku=Diamond120"));
            }
        }

        [Fact]
        public void TheBigSkillPointPackAlsoFillsEnergyAndRemovesAds()
        {
            using (var game = OpenStore())
            {
                // Health starts at 1, so ending at 5 shows the pack refilled energy.
                PlayerModel.Instance.CurrentHealth = 1;
                AndroidInAppPurchaseManager.Paid = true;
                game.Click("BuyBigButtonAct");
                game.Run(0.1f);
                var p = PlayerModel.Instance;
                Assert.Equal(13, p.InvincibleNum);
                Assert.Equal(5, p.CurrentHealth);
                Assert.True(p.UnlimitedEnergy);
                Assert.True(p.RemovedAds);
            }
        }

        [Fact]
        public void AStoreThatDoesNotAnswerShowsTheConnectionNotice_AndTheWindowMayClose()
        {
            using (var game = OpenStore(reachable: false))
            {
                // While the store has no answer, the goods and the closing mask are disabled.
                // After 11 seconds the connection notice appears, and once it is dismissed the
                // mask closes the window.
                Assert.False(game.Find("GoodsItem (0)").GetComponent<Button>().IsInteractable());
                Assert.False(game.Find("BuyDiamondCanvas(Clone)/Mask").GetComponent<Button>().IsInteractable());
                game.Run(11f);
                Assert.Equal("Connection failed. Please try again later.", game.Notice());
                game.Click("OKButton");
                game.Run(0.6f);
                game.Click("BuyDiamondCanvas(Clone)/Mask");
                game.Run(0.6f);
                Assert.Null(game.Find("BuyDiamondCanvas(Clone)"));
            }
        }

        [Fact]
        public void ASkillPointCosts20Diamonds_AndAShortPurseIsTold()
        {
            using (var game = new GameRun().ToMenu())
            {
                game.Click("SkillPointButton");
                game.Run(1f);
                // A skill point takes the starting 50 diamonds to 30 and raises InvincibleNum to
                // 2.
                game.Click("BuySkillPointCanvas(Clone)/BuyButton");
                game.Run(0.6f);
                Assert.Equal(30, PlayerModel.Instance.MoneyNum);
                Assert.Equal(2, PlayerModel.Instance.InvincibleNum);
                Assert.Null(game.Find("BuySkillPointCanvas(Clone)"));
                // With 10 diamonds the notice is shown, nothing is charged, and after OK the buy
                // window closes as well.
                PlayerModel.Instance.MoneyNum = 10;
                game.Click("SkillPointButton");
                game.Run(1f);
                game.Click("BuySkillPointCanvas(Clone)/BuyButton");
                game.Run(0.6f);
                Assert.Equal("Not enough diamonds.", game.Notice());
                game.Click("OKButton");
                game.Run(1.2f);
                Assert.Null(game.Find("BuySkillPointCanvas(Clone)"));
                Assert.Equal(10, PlayerModel.Instance.MoneyNum);
            }
        }

        [Fact]
        public void OnlyTheTestSKUIsAValidAdsPurchase()
        {
            // Only "android.test.purchased" passes; a diamond SKU does not.
            var handler = new GoogleMobileAdsDemoHandler();
            Assert.True(handler.IsValidPurchase("android.test.purchased"));
            Assert.False(handler.IsValidPurchase("diamond_1.01"));
        }
    }
}
