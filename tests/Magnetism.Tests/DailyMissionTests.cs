/*
 * Tests the daily missions of DailyMissionModel and the clock checks of TimeUtility, each through
 * a GameRun opened at the login screen or the menu. Model tests set today's missions with Today,
 * then drive progress through the model's Proceed methods and claims. Window tests click through
 * the mission window and read its rows with Row. Two tests dispose the first GameRun and open
 * another with en_US on its DataDir, to check what was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;
using UnityEngine;
using Xunit;

namespace Magnetism.Tests
{
    public class DailyMissionTests
    {
        [Fact]
        public void AFirstStartPicksTheDaysThreeMissions_AndTheSameDaysSecondStartKeepsThem()
        {
            string dir;
            Dictionary<int, int> first;
            using (var game = new GameRun().ToLogin())
            {
                dir = game.DataDir;
                var model = DailyMissionModel.Instance;
                // The day's picks are copied before the model is changed. There are three of them,
                // including every template with RandomWeight 100; ES2 saves them under
                // MissionArrKey, and AdsLookNum starts at AdsHealthLimit.
                first = new Dictionary<int, int>(model.MissionShowedToday);
                Assert.Equal(3, first.Count);
                foreach (var i in Enumerable.Range(0, model.MissionTemplates.Length).Where(i => model.MissionTemplates[i].RandomWeight == 100))
                    Assert.Contains(i, first.Keys);
                Assert.Equal(model.AdsHealthLimit, model.AdsLookNum);
                Assert.Equal(first, ES2.LoadDictionary<int, int>("MissionArrKey"));
                // Set to 1 so the second run, on the same data folder, can show that the count was
                // saved.
                model.AdsLookNum = 1;
            }
            using (var game = new GameRun("en_US", dir).ToLogin())
            {
                Assert.Equal(first, DailyMissionModel.Instance.MissionShowedToday);
                Assert.Equal(1, DailyMissionModel.Instance.AdsLookNum);
            }
        }

        /// <summary>
        /// Replaces today's missions with the given template indices, each at progress 0, so a test
        /// knows which missions are in play.
        /// </summary>
        static DailyMissionModel Today(params int[] missions)
        {
            var model = DailyMissionModel.Instance;
            model.MissionShowedToday = missions.ToDictionary(m => m, m => 0);
            return model;
        }

        [Fact]
        public void ProgressRisesByEventsAndByANewSectionWonWithTheExactStars()
        {
            using (var game = new GameRun().ToLogin())
            {
                var model = Today(0, 2, 4);
                model.ProceedWatchAdds(0);
                model.ProceedFinishSections(4);
                model.ProceedFinishSections(1);
                // After one ads event and two section events, missions 0 and 4 stand at 1, and no
                // entry is made for 1, which is not among today's missions.
                Assert.Equal(1, model.MissionShowedToday[0]);
                Assert.Equal(1, model.MissionShowedToday[4]);
                Assert.False(model.MissionShowedToday.ContainsKey(1));
                Assert.False(model.HasMissionFinished());
                // Today's missions are kept by their place in the table, whatever their IDs.
                for (int i = 0; i < model.MissionTemplates.Length; i++) model.MissionTemplates[i].ID = i + 1;
                model.ProceedCompleteNewSection(100, 2, PlayMode.Day);
                model.ProceedCompleteNewSection(99, 3, PlayMode.Day);
                // Mission 2 moves only for section 100 won with exactly 3 stars: section 100 with
                // 2 stars and section 99 with 3 both leave it at 0.
                Assert.Equal(0, model.MissionShowedToday[2]);
                model.ProceedCompleteNewSection(100, 3, PlayMode.Day);
                Assert.Equal(1, model.MissionShowedToday[2]);
                Assert.True(model.HasMissionFinished());
            }
        }

        [Fact]
        public void AClaimedMissionIsNoLongerAdvanced_AndCountsTowardsAllRewarded()
        {
            using (var game = new GameRun().ToLogin())
            {
                var model = Today(0, 1, 3);
                model.GetMissisonReward(0);
                model.ProceedWatchAdds(0);
                // Once claimed, mission 0 holds MissionDoneFlag and the ads event no longer moves
                // it, although the same event advances mission 3 to 1.
                Assert.Equal(DailyMissionModel.MissionDoneFlag, model.MissionShowedToday[0]);
                Assert.Equal(1, model.MissionShowedToday[3]);
                Assert.False(model.AreAllMissionRewarded());
                model.GetMissisonReward(1);
                model.GetMissisonReward(3);
                Assert.True(model.AreAllMissionRewarded());
                Assert.False(model.HasMissionFinished());
            }
        }

        /// <summary>
        /// Gives the text of a row element, or null when the element or its Text is missing.
        /// </summary>
        static string Row(string path) { return Host.Find("DailyMissionWindow(Clone)/Missions/" + path)?.GetComponent<UnityEngine.UI.Text>()?.text; }

        [Fact]
        public void TwoAdsWatchedFinishTheAdsMission_WhoseClaimPaysOnce_AndStaysDoneAfterARestart()
        {
            string dir;
            using (var game = new GameRun().ToMenu())
            {
                dir = game.DataDir;
                Assert.Null(game.Find("MissionButton/Mark"));
                // Two rounds of the energy window's free button, each given 5 s, count as the two
                // ads watched.
                for (int i = 0; i < 2; i++)
                {
                    game.Click("EnergyButton");
                    game.Run(1f);
                    game.Click("FreeButton");
                    game.Run(5f);
                }
                Assert.NotNull(game.Find("MissionButton/Mark"));
                game.Click("MissionButton");
                game.Run(1f);
                Assert.Equal("Watch 2 ads", Row("Mission0/Content"));
                Assert.Equal("2/2", Row("Mission0/Progress"));
                game.Click("Mission0/ClaimButton");
                // The claim pays once: the claim button goes, the row shows Done and the menu's
                // mark disappears.
                Assert.Equal(60, PlayerModel.Instance.MoneyNum);
                Assert.Null(game.Find("Mission0/ClaimButton"));
                Assert.Equal("Done", Row("Mission0/Done"));
                Assert.Null(game.Find("MissionButton/Mark"));
            }
            using (var game = new GameRun("en_US", dir).ToMenu())
            {
                // The money and the Done state last into a new run on the same data folder.
                Assert.Equal(60, PlayerModel.Instance.MoneyNum);
                game.Click("MissionButton");
                game.Run(1f);
                Assert.Equal("Done", Row("Mission0/Done"));
                Assert.Null(game.Find("Mission0/ClaimButton"));
            }
        }

        [Fact]
        public void TheShareMissionCountsAShareMadeFromItsRow()
        {
            using (var game = new GameRun().ToMenu())
            {
                Today(0, 1, 3);
                game.Click("MissionButton");
                game.Run(1f);
                Assert.Equal("Share the game", Row("Mission1/Content"));
                // Only the share mission's row has a ShareButton. A share from it completes the
                // mission at 1/1, swaps the share button for a claim button and writes
                // NativeShare.log.
                Assert.Null(game.Find("Mission0/ShareButton"));
                game.Click("Mission1/ShareButton");
                Assert.Equal(1, DailyMissionModel.Instance.MissionShowedToday[1]);
                Assert.Equal("1/1", Row("Mission1/Progress"));
                Assert.NotNull(game.Find("Mission1/ClaimButton"));
                Assert.Null(game.Find("Mission1/ShareButton"));
                Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.DataDir, "NativeShare.log")));
            }
        }

        [Fact]
        public void TheRefreshRunsAtOnceOnANewDay_AndElseAtMidnight()
        {
            using (var game = new GameRun().ToLogin())
            {
                int runs = 0;
                // With yesterday's date saved, the action runs at once and today's date is saved
                // in its place.
                PlayerPrefs.SetString("SaveTimeKey", DateTime.Today.AddDays(-1).ToString());
                TimeUtility.Instance.CheckTimeRefresh(() => runs++);
                Assert.Equal(1, runs);
                Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("SaveTimeKey")));
                // With the time saved 24 h minus 10 s ago, the refresh does not run at once. It
                // runs between 8 and 12 s later, matching the 10 s left until 24 h have passed.
                PlayerPrefs.SetString("SaveTimeKey", DateTime.Now.AddHours(-24).AddSeconds(10).ToString());
                TimeUtility.Instance.CheckTimeRefresh(() => runs++);
                game.Run(8f);
                Assert.Equal(1, runs);
                game.Run(4f);
                Assert.Equal(2, runs);
            }
        }

        [Fact]
        public void TheTimeIsInvalidWhenTheDeviceClockMovedAwayByMoreThanTheMargin()
        {
            using (var game = new GameRun(start: false))
            {
                // With InitTimeUtility(5), an offset of 3 * 60 still checks valid and 10 * 60 does
                // not, so the allowed margin lies between them.
                UnbiasedNtpTime.Instance.timeOffset = 0;
                TimeUtility.InitTimeUtility(5);
                UnbiasedNtpTime.Instance.timeOffset = 3 * 60;
                TimeUtility.InitTimeUtility(5);
                Assert.True(TimeUtility.Instance.CheckTimeIsVaild());
                UnbiasedNtpTime.Instance.timeOffset = 10 * 60;
                TimeUtility.InitTimeUtility(5);
                Assert.False(TimeUtility.Instance.CheckTimeIsVaild());
                // The offset goes back to 0 so it does not carry over to later uses of the same
                // instance.
                UnbiasedNtpTime.Instance.timeOffset = 0;
            }
        }
    }
}
