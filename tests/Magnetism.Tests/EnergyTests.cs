/*
 * Drives the menu's energy bar and fill-energy window through GameRun, then asserts on
 * PlayerModel, the top bar text, saved data and scheduled notifications. Most tests start a fresh
 * game at the menu and set energy or diamonds directly on PlayerModel.Instance. They then click
 * buttons and advance frames with Run so that timed transitions can finish. Energy recovery is
 * checked in two ways. In play it is measured against GameConfigModel's delay. Across restarts,
 * one data folder is reused and the saved recovery time stamp is rewritten between runs.
 */
using System;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class EnergyTests
    {
        /// <summary>
        /// Reads the top bar's energy label, which shows current over maximum, as in 3/5.
        /// </summary>
        static string Energy() { return Host.Find("TopBar/Energy/Text").GetComponent<Text>().text; }

        [Fact]
        public void EnergyBelowTheMaximumComesBackAfterTheDelay()
        {
            using (var game = new GameRun().ToMenu())
            {
                PlayerModel.Instance.CurrentHealth = 3;
                Assert.Equal("3/5", Energy());
                // HealthRecoverDelay is multiplied by 60 before Run, which takes seconds, so the
                // delay is in minutes. Running two seconds short of it must leave energy at 3,
                // with GetHealthRecoverRemainPercent above 0.9.
                game.Run(GameConfigModel.Instance.HealthRecoverDelay * 60f - 2f);
                Assert.Equal(3, PlayerModel.Instance.CurrentHealth);
                Assert.True(TimeManager.GetHealthRecoverRemainPercent() > 0.9f);
                // Three more seconds go one second past the delay, which must add exactly one
                // point.
                game.Run(3f);
                Assert.Equal("4/5", Energy());
                // After InitPlayerModel the count must still be 4, so the recovered point survives
                // re-initialising the model.
                PlayerModel.InitPlayerModel();
                Assert.Equal(4, PlayerModel.Instance.CurrentHealth);
            }
        }

        /// <summary>
        /// Opens the fill-energy window from the menu with the given diamonds and energy, and the
        /// caller disposes the returned run. The one-second run lets the window open before any
        /// click.
        /// </summary>
        static GameRun OpenEnergyWindow(int money, int health)
        {
            var game = new GameRun().ToMenu();
            PlayerModel.Instance.MoneyNum = money;
            PlayerModel.Instance.CurrentHealth = health;
            game.Click("EnergyButton");
            game.Run(1f);
            return game;
        }

        [Fact]
        public void FillingWithDiamondsGivesFullEnergyForTheCost()
        {
            using (var game = OpenEnergyWindow(100, 1))
            {
                // CostButton asks for confirmation. The 0.6-second runs let each window open or
                // close before the next click.
                game.Click("CostButton");
                game.Run(0.6f);
                game.Click("OKButton");
                game.Run(0.6f);
                Assert.Equal(5, PlayerModel.Instance.CurrentHealth);
                // The price is read from ShopModel, so the test follows the configured cost
                // instead of a fixed number.
                Assert.Equal(100 - ShopModel().HealthRecoverCost, PlayerModel.Instance.MoneyNum);
                Assert.Contains("BuyEnergyOK", Host.Find("Effects").GetComponent<AudioSource>().Played);
                game.Run(3f);
                // Three seconds later the window must be gone, so it closes by itself after a
                // successful fill.
                Assert.Null(game.Find("FillEnergyWindow(Clone)"));
            }
        }

        static DalneLio.Magnetism.Shop.ShopModel ShopModel() { return DalneLio.Magnetism.Shop.ShopModel.Instance; }

        [Fact]
        public void FillingWithAnAdAddsThePaybackAndCountsTheAd()
        {
            using (var game = OpenEnergyWindow(0, 1))
            {
                game.Click("FreeButton");
                // Running the ad's length plus 0.2 seconds lets the ad finish and its reward
                // arrive.
                game.Run(Advertisement.AdLength + 0.2f);
                Assert.Equal(1 + DailyMissionModel.Instance.AdsHealthPayback, PlayerModel.Instance.CurrentHealth);
                // AdsLookNum counts down from AdsHealthLimit, so one ad leaves the limit minus
                // one. The same count must be saved under AdsLookKey.
                Assert.Equal(DailyMissionModel.Instance.AdsHealthLimit - 1, DailyMissionModel.Instance.AdsLookNum);
                Assert.Equal(DailyMissionModel.Instance.AdsLookNum, ES2.Load<int>("AdsLookKey"));
            }
        }

        [Fact]
        public void NoAdIsOfferedWhenNoneIsReadyOrNoneIsLeftToday()
        {
            using (var game = new GameRun().ToMenu())
            {
                // Two cases share one run, and both must leave FreeButton disabled. In the first
                // no ad is ready. In the second an ad is ready but AdsLookNum is zero.
                Advertisement.Ready = false;
                game.Click("EnergyButton");
                game.Run(1f);
                Assert.False(game.Find("FreeButton").GetComponent<Button>().interactable);
                // The window is closed between the cases so that the second EnergyButton click
                // opens a new one.
                game.Click("FillEnergyWindow(Clone)/CloseButton");
                game.Run(1f);
                Advertisement.Ready = true;
                DailyMissionModel.Instance.AdsLookNum = 0;
                game.Click("EnergyButton");
                game.Run(1f);
                Assert.False(game.Find("FreeButton").GetComponent<Button>().interactable);
            }
        }

        [Fact]
        public void AShortPurseLeadsToTheDiamondShop()
        {
            // Five diamonds is taken to be below the fill cost, which leads to the
            // not-enough-diamonds prompt.
            using (var game = OpenEnergyWindow(5, 1))
            {
                game.Click("CostButton");
                game.Run(0.6f);
                Assert.Equal("Not enough diamonds. Get more?", game.Notice("OKCancelWindow(Clone)"));
                game.Click("OKButton");
                game.Run(1.2f);
                Assert.Null(game.Find("FillEnergyWindow(Clone)"));
                Assert.NotNull(game.Find("BuyDiamondCanvas(Clone)"));
                // Energy stays at 1 because nothing was bought; confirming only swaps the energy
                // window for the diamond shop.
                Assert.Equal(1, PlayerModel.Instance.CurrentHealth);
            }
        }

        [Fact]
        public void PointsEarnedWhileAwayAreAdded_ButNotWithAClockSetBack()
        {
            // Three starts share one data folder through dir, so each later start loads what the
            // earlier one saved.
            string dir;
            using (var game = new GameRun().ToLogin())
            {
                dir = game.DataDir;
                PlayerModel.Instance.CurrentHealth = 1;
                PlayerModel.Instance.SavePlayerModel();
                // The recovery stamp is set 12 minutes back with energy saved at 1. The next start
                // must show 3, so two points came back while away.
                ES2.Save(DateTime.Now.AddMinutes(-12).ToString(), "LastRecoverPowerTimeTag");
            }
            using (var game = new GameRun("en_US", dir).ToLogin())
            {
                Assert.Equal(3, PlayerModel.Instance.CurrentHealth);
                // A stamp 30 minutes in the future stands for a clock set back, and the next start
                // must add nothing and keep 3.
                ES2.Save(DateTime.Now.AddMinutes(30).ToString(), "LastRecoverPowerTimeTag");
            }
            using (var game = new GameRun("en_US", dir).ToLogin())
            {
                Assert.Equal(3, PlayerModel.Instance.CurrentHealth);
            }
        }

        [Fact]
        public void LeavingWithEnergyShortSchedulesTheReminder_AndComingBackClearsIt()
        {
            using (var game = new GameRun().ToMenu())
            {
                PlayerModel.Instance.CurrentHealth = 3;
                // Pausing the host with energy short must schedule exactly one reminder, because
                // Single throws on zero or on several.
                Host.Pause(true);
                var scheduled = AndroidNotificationManager.instance.ScheduledNotifications.Single();
                Assert.Equal("Your energy is full again. Come back and play!", scheduled.message);
                double seconds = (DateTime.Parse(scheduled.fireTime) - DateTime.Now).TotalSeconds;
                // Energy at 3 of 5 lacks two points, and the expected fire time is (2 * 5 + 1)
                // minutes, or 660 seconds, from now. The lower bound allows five seconds for time
                // spent since pausing.
                Assert.InRange(seconds, (2 * 5 + 1) * 60 - 5, (2 * 5 + 1) * 60);
                // Resuming and running one short frame must cancel the reminder.
                Host.Pause(false);
                game.Run(0.1f);
                Assert.Empty(AndroidNotificationManager.instance.ScheduledNotifications);
            }
        }
    }
}
