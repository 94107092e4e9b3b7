/*
 * Covers two analytics paths. DJTJMgr posts reports to a statistics server that ServerRun records.
 * TalkingDataManager writes each call as a line in TalkingData.log in the run's data directory.
 * The tests check the in/out/in order across a pause and payments sent in hundredths. They also
 * check refusals before InGame, the "-2" answer when no server runs, daily de-duplication of
 * section players and the three-star-only full-star event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DalneLio.Magnetism;
using UnityEngine;
using Xunit;

namespace Magnetism.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void AStartAPauseAndAResumeReachTheStatisticsServer()
        {
            using (var server = new ServerRun())
            using (var game = new GameRun())
            {
                game.Run(1f);
                // Sleeps in real time rather than simulated time, so the "second" field of the
                // "out" report can reach at least 2.
                Thread.Sleep(2100);
                // Pausing sends "out" and resuming sends "in". Every report carries the device id
                // as "imei".
                Host.Pause(true);
                game.Run(0.1f);
                Host.Pause(false);
                game.Run(0.1f);
                var acts = server.Server.Reports("statistics");
                Assert.Equal(new[] { "in", "out", "in" }, acts.Select(r => (string)r["act"]).ToArray());
                Assert.True(int.Parse((string)acts[1]["second"]) >= 2);
                Assert.All(acts, r => Assert.Equal(NotificationController._deviceID, (string)r["imei"]));
                string log = File.ReadAllText(Path.Combine(game.DataDir, "TalkingData.log"));
                Assert.Contains("OnEnd()", log);
            }
        }

        [Fact]
        public void PaymentsGoInHundredths_AndNothingIsSentBeforeTheSession()
        {
            using (var server = new ServerRun())
            using (var game = new GameRun(start: false))
            {
                // With start set to false, no session has begun. Purchase and OutGame each log
                // "Not initialized", giving two errors, and neither sends a report.
                var go = new GameObject("Statistics");
                var mgr = go.AddComponent<DJTJMgr>();
                var errors = new List<string>();
                Action<string> onLog = l => errors.Add(l);
                UnityEngine.Debug.Logged += onLog;
                mgr.Purchase(2.5f);
                mgr.OutGame();
                UnityEngine.Debug.Logged -= onLog;
                Assert.Equal(2, errors.Count(l => l.Contains("Not initialized")));
                mgr.InGame("device-1");
                // 19.99 reaches the server as "1999", which is the amount in hundredths.
                mgr.Purchase(19.99f);
                game.Run(0.1f);
                var reports = server.Server.Reports("statistics");
                Assert.Equal(new[] { "in", "pay" }, reports.Select(r => (string)r["act"]).ToArray());
                Assert.Equal("1999", (string)reports[1]["money"]);
            }
        }

        [Fact]
        public void ANetworkErrorIsAnsweredWithMinusTwo()
        {
            using (var game = new GameRun(start: false))
            {
                // No ServerRun exists here, so the post fails and the callback receives "-2". The
                // second argument is passed as null.
                var mgr = new GameObject("Statistics").AddComponent<DJTJMgr>();
                string answer = null;
                mgr.StartCoroutine(mgr.PostData(new Dictionary<string, string> { { "act", "in" } }, null, r => answer = r));
                game.Run(0.1f);
                Assert.Equal("-2", answer);
            }
        }
    }
}

namespace Magnetism.Tests
{
    public class TalkingDataTests
    {
        static string[] Log(GameRun game)
        {
            return System.IO.File.ReadAllLines(System.IO.Path.Combine(game.DataDir, "TalkingData.log"));
        }

        [Fact]
        public void ASectionsPlayersAreCountedOnceADay_AndAgainTheNextDay()
        {
            using (var game = new GameRun(start: false))
            {
                var td = TalkingDataManager.Instance;
                // Two BEGIN calls for section 105 on the same day: only the first
                // SectionPeopleDailyCount line carries DaySection_IN.
                td.TD_SectionBattle(105, TalkingDataManager.BATTLE_PROGRESS.BEGIN, PlayMode.Day);
                td.TD_SectionBattle(105, TalkingDataManager.BATTLE_PROGRESS.BEGIN, PlayMode.Day);
                var counts = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Log(game), l => l.StartsWith("OnEvent(SectionPeopleDailyCount")));
                Assert.Contains("DaySection_IN", counts[0]);
                Assert.DoesNotContain("DaySection_IN", counts[1]);
                // Saves yesterday's MMdd value, negated, together with section 105 under the BEGIN
                // key. The next BEGIN then counts the section again. Its DaySection_IN line is
                // third from the end, so the call writes two more lines after it.
                int yesterday = int.Parse(System.DateTime.Now.AddDays(-1).ToString("MMdd"));
                ES2.Save(new System.Collections.Generic.List<int> { -yesterday, 105 }, "SectionPeopleDataBEGIN");
                td.TD_SectionBattle(105, TalkingDataManager.BATTLE_PROGRESS.BEGIN, PlayMode.Day);
                Assert.Contains("DaySection_IN", Log(game)[Log(game).Length - 3]);
            }
        }

        [Fact]
        public void TheFullStarEventIsOnlyForThreeStars()
        {
            using (var game = new GameRun(start: false))
            {
                // The star count is passed as a string. "2" writes no FullStarPassSection line,
                // and "3" writes one that names NightMode.
                TalkingDataManager.Instance.TD_SectionBattle(106, TalkingDataManager.BATTLE_PROGRESS.COMPLETE, PlayMode.Night, "2");
                Assert.DoesNotContain(Log(game), l => l.Contains("FullStarPassSection"));
                TalkingDataManager.Instance.TD_SectionBattle(106, TalkingDataManager.BATTLE_PROGRESS.COMPLETE, PlayMode.Night, "3");
                Assert.Contains(Log(game), l => l.Contains("FullStarPassSection") && l.Contains("NightMode"));
            }
        }
    }
}
