/*
 * Exercises Facebook login, friend markers on the map, invitation rewards and app requests against
 * a game server on loopback. UseAccount writes a JSON account to a temporary file and points
 * FACEBOOK_ACCOUNT at it. KnownPlayer posts a player's day and night sections to the server's set
 * endpoint. LoginWithFacebook starts the game and clicks through to the menu. The tests then read
 * the name labels under section buttons, PlayerFriendsMgr's lists, saved counters and the
 * Facebook.log in the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class FacebookTests
    {
        /// <summary>
        /// The account 1001 has three friends, 2003 listed first, and two app requests from 2001
        /// and 2002. The first test expects these to be paid as two invitations.
        /// </summary>
        const string Account = "{\"id\":\"1001\",\"name\":\"Ann\",\"friends\":[{\"id\":\"2003\",\"name\":\"Eve\"},{\"id\":\"2001\",\"name\":\"Bob\"},{\"id\":\"2002\",\"name\":\"Cid\"}],"
            + "\"apprequests\":[{\"id\":\"r1\",\"from\":{\"id\":\"2001\",\"name\":\"Bob\"}},{\"id\":\"r2\",\"from\":{\"id\":\"2002\",\"name\":\"Cid\"}}]}";

        /// <summary>The Facebook account of the tests in its scope (none for null), cleared when it ends.</summary>
        sealed class UseAccount : IDisposable
        {
            public UseAccount(string json)
            {
                // With null json no file is written and the variable is cleared, the case the
                // failed-login test relies on.
                string file = json == null ? null : Path.Combine(Directory.CreateTempSubdirectory("facebook").FullName, "account.json");
                if (file != null) File.WriteAllText(file, json);
                Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", file);
            }

            public void Dispose() { Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null); }
        }

        /// <summary>
        /// Registers a player under the FACEBOOK-prefixed id with the given day and night sections.
        /// Wait blocks until the post completes, so the record exists before the game logs in.
        /// </summary>
        static void KnownPlayer(ServerRun server, string id, int day, int night)
        {
            using (var http = new HttpClient())
                http.PostAsync("http://127.0.0.1:" + server.Server.Port + "/set", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "id", "FACEBOOK" + id }, { "info", "{\"name\":\"x\",\"daysection\":\"" + day + "\",\"nightsection\":\"" + night + "\"}" }
                })).Wait();
        }

        /// <summary>
        /// Returns the name under a section's player marker, or null when the section or its marker
        /// is absent.
        /// </summary>
        static string Marker(int section) { return Host.Find("Section" + section + "/PlayerInfo(Clone)/Name")?.GetComponent<Text>().text; }

        static GameRun LoginWithFacebook(string dir = null)
        {
            var game = new GameRun("en_US", dir).ToLogin();
            game.Click("FacebookButton");
            game.Run(3f);
            // Only a first run on a fresh folder passes through the story, so its card is clicked
            // only then.
            if (GameSceneManager.Instance.CurrentScene == GameScene.Story) game.Click("Story0(Clone)");
            game.Run(3f);
            return game;
        }

        [Fact]
        public void FriendsKnownToTheGameServerAreShownAtTheirSections_AndInvitationsArePaidOnce()
        {
            string dir;
            using (var server = new ServerRun())
            {
                // Eve's section has no button on the first map; the friends after her are still shown.
                KnownPlayer(server, "2003", 150, 100);
                KnownPlayer(server, "2001", 103, 100);
                KnownPlayer(server, "2002", 105, 101);
                using (new UseAccount(Account))
                using (var game = LoginWithFacebook())
                {
                    dir = game.DataDir;
                    Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                    // Friends appear at their day sections, 2001 at 103 and 2002 at 105, and the
                    // account holder at 100.
                    Assert.Equal("Bob", Marker(103));
                    Assert.Equal("Cid", Marker(105));
                    Assert.Equal("Ann", Marker(100));
                    // 90 diamonds is the 50 a first run has plus 40 for the two invitations, and
                    // the saved success count is 2.
                    Assert.Equal(90, PlayerModel.Instance.MoneyNum);
                    Assert.Equal(2, ES2.Load<int>(FaceBookManager.REQUSET_SUCCESS_NUM_KEY));
                    Assert.Equal("2 friends joined through your invitations: 40 diamonds for you!", game.Notice());
                    game.Click("OKButton");
                    game.Run(0.6f);
                    // Night mode moves markers to night sections. 2002 goes to 101, and 2001,
                    // whose night section is 100, leaves 103 empty.
                    game.Click("NightMode");
                    game.Run(1.5f);
                    Assert.Equal("Cid", Marker(101));
                    Assert.Null(Marker(103));
                }
                // A second start on the same folder with the same account must not pay the
                // invitations again, so diamonds stay at 90.
                using (new UseAccount(Account))
                using (var game = new GameRun("en_US", dir).ToLogin())
                {
                    game.Run(3f);
                    Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                    Assert.Equal(90, PlayerModel.Instance.MoneyNum);
                }
            }
        }

        [Fact]
        public void AFailedOrCancelledLoginShowsTheNotice_AndTheLoginButtonsAgain()
        {
            // A null account and an account whose login is cancel must both end in the connection
            // notice.
            foreach (var account in new[] { null, "{\"id\":\"1\",\"name\":\"A\",\"login\":\"cancel\"}" })
            {
                using (new UseAccount(account))
                using (var game = new GameRun().ToLogin())
                {
                    game.Click("FacebookButton");
                    game.Run(0.6f);
                    Assert.Equal("Connection failed. Please try again later.", game.Notice());
                    Assert.True(game.Find("VisitorButton").GetComponent<Button>().IsInteractable());
                    // Host.Click reports what covers the button. The notice blocks it until
                    // dismissed, so the scene stays Loading.
                    Assert.Equal("VisitorButton is covered by WindowCanvas/OKWindow(Clone)/BG", Host.Click("VisitorButton"));
                    Assert.Equal(GameScene.Loading, GameSceneManager.Instance.CurrentScene);
                }
            }
        }

        [Fact]
        public void AFriendUnknownToTheGameServerGetsNoMarker_AndThePlayersNewSectionIsSent()
        {
            using (var server = new ServerRun())
            {
                using (new UseAccount("{\"id\":\"1001\",\"name\":\"Ann\",\"friends\":[{\"id\":\"2009\",\"name\":\"Dee\"}]}"))
                using (var game = LoginWithFacebook())
                {
                    // The server has no record of 2009, so that friend's sections stay 0 and no
                    // FriendItemView shows it. Entry 0 is the player, at day section 100.
                    var dee = PlayerFriendsMgr.Instance.ListOfPlayers.Single(p => p.Name == "Dee");
                    Assert.Equal(0, dee.DaySection);
                    Assert.Equal(100, PlayerFriendsMgr.Instance.ListOfPlayers[0].DaySection);
                    Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<FriendItemView>(), v => v.player == dee);
                    // Setting a new day section and running one frame must send it to the server,
                    // and it is read back from the get endpoint under FACEBOOK1001.
                    PlayerModel.Instance.NewDaySection = 102;
                    game.Run(0.1f);
                    using (var http = new HttpClient())
                    {
                        string info = http.PostAsync("http://127.0.0.1:" + server.Server.Port + "/get", new FormUrlEncodedContent(new Dictionary<string, string> { { "id", "FACEBOOK1001" } })).Result.Content.ReadAsStringAsync().Result;
                        Assert.Contains("\"daysection\":\"102\"", info);
                    }
                }
            }
        }

        [Fact]
        public void FriendsAreKeptOnePerSectionOfTheMode()
        {
            // A friend asks the game server for its sections through the statistics manager as it is made.
            using var game = new GameRun(start: false);
            // With start false no scene is loaded, so the Statistics object is made by hand before
            // any friend is built.
            new GameObject("Statistics").AddComponent<DJTJMgr>();
            var players = new List<PlayerFriendsMgr.FriendPlayer>();
            foreach (var (day, night) in new[] { (103, 100), (103, 101), (104, 101) })
                players.Add(new PlayerFriendsMgr.FriendPlayer("x", "n", PlayerFriendsMgr.CHANNEL.FACEBOOK) { DaySection = day, NightSection = night });
            // Distinct keeps the first friend for each section of the mode. By day 103 repeats,
            // which drops players[1]; by night 101 repeats, which drops players[2].
            Assert.Equal(new[] { players[0], players[2] }, PlayerFriendsMgr.Distinct(players, PlayMode.Day));
            Assert.Equal(new[] { players[0], players[1] }, PlayerFriendsMgr.Distinct(players, PlayMode.Night));
        }

        [Fact]
        public void TheInviteWindowShowsTheRewardedCount_AndSendsARequestToFriendsWhoDoNotPlay()
        {
            using (new UseAccount(Account))
            using (var game = new GameRun().ToMenu())
            {
                // ToMenu took the visitor path, so Facebook is logged in directly. 3 is saved as
                // the rewarded count the window must show.
                Facebook.Unity.FB.LogInWithReadPermissions(null, r => { });
                ES2.Save(3, FaceBookManager.REQUSET_SUCCESS_NUM_KEY);
                game.Click("InviteButton");
                game.Run(1f);
                Assert.Equal("3", game.Find("AppRequestWindow(Clone)/Count").GetComponent<Text>().text);
                game.Click("RequestButton");
                // The request is checked in Facebook.log as an AppRequest line ending with the
                // app_non_users filter.
                Assert.Contains(File.ReadAllLines(Path.Combine(game.DataDir, "Facebook.log")), l => l.StartsWith("AppRequest") && l.EndsWith("filters=app_non_users"));
                game.Click("AppRequestWindow(Clone)/CloseButton");
                game.Run(1f);
                Assert.Null(game.Find("AppRequestWindow(Clone)"));
            }
        }
    }
}
