/*
 * Tests sharing from the map and from the endless mode through the native share sheet, and the
 * Kakao share panel against a game server on loopback. A native share is read back from the last
 * JSON line of NativeShare.log in the data folder, and its image is checked by the PNG signature
 * bytes. Kakao tests start at the menu with the Kakao platform set. They read the posts the server
 * records, the panel's scale and the toast text.
 */
using System;
using System.IO;
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Magnetism.Tests
{
    public class ShareTests
    {
        static JsonData LastShare(GameRun game)
        {
            return JsonMapper.ToObject(File.ReadAllLines(Path.Combine(game.DataDir, "NativeShare.log")).Last());
        }

        static bool IsPng(string file)
        {
            var b = File.ReadAllBytes(file);
            // Bytes 1 to 3 of a PNG file are the letters PNG, after a leading non-text byte. The
            // length check keeps the indexing in range.
            return b.Length > 8 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
        }

        [Fact]
        public void TheMapsShareButtonHandsTheShareSheetTheTextTheLinkAndAPicture()
        {
            using (var game = new GameRun().ToMenu())
            {
                // The platform is set once the menu is up, so the share button uses the native
                // sheet.
                Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
                game.Click("ShareButton");
                var share = LastShare(game);
                Assert.Equal("This game is incredible, Can you clear it?", (string)share["subject"]);
                Assert.Equal("Funny game!", (string)share["body"]);
                Assert.Equal(Tags.appURL, (string)share["url"]);
                Assert.True(IsPng((string)share["image"]));
                // The share must also be logged as a SharedPeople event in TalkingData.log.
                Assert.Contains(File.ReadAllLines(Path.Combine(game.DataDir, "TalkingData.log")), l => l.StartsWith("OnEvent(SharedPeople"));
            }
        }

        [Fact]
        public void TheEndlessShareQuotesTheScoreWithAScreenshot()
        {
            using (var game = new GameRun().ToMenu())
            {
                Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
                // The endless scene is entered directly. The score set just before sharing, 321,
                // must appear in the subject.
                GameSceneManager.Instance.ChangeScene(GameScene.EndlessBattle, null, true, true, true);
                game.Run(1.5f);
                EndlessBattleController.Instance.Score = 321;
                game.Click("Endless(Clone)/ShareButton");
                var share = LastShare(game);
                Assert.Equal("I challenge myself once more! My record is: 321score!", (string)share["subject"]);
                Assert.True(IsPng((string)share["image"]));
            }
        }

        static GameRun KakaoMenu(ServerRun server)
        {
            // GameRun's constructor resets static enum fields, so the platform is set again after
            // it. It is set once more at the menu before the panel is checked.
            Tags.Platform = ShareSDKManager.SHARE_PLATFORM.KAKAO;
            var game = new GameRun(start: false);
            Tags.Platform = ShareSDKManager.SHARE_PLATFORM.KAKAO;
            Host.LoadScene("Main");
            game.ToMenu();
            Tags.Platform = ShareSDKManager.SHARE_PLATFORM.KAKAO;
            Assert.NotNull(game.Find("MaskCanvas/KakaoSharePanel(Clone)"));
            return game;
        }

        [Fact]
        public void AKakaoLinkShareSignsIn_PostsTheTypedText_AndClosesThePanel()
        {
            using (var server = new ServerRun())
            using (var game = KakaoMenu(server))
            {
                game.Click("ShareButton");
                var panel = game.Find("KakaoSharePanel(Clone)").transform;
                // The panel's open state shows in its scale: one when open and zero once closed.
                Assert.Equal(Vector3.one, panel.localScale);
                // Quotes, a newline and a backslash are typed to check that the text comes through
                // the posted link_info JSON unchanged.
                game.Find("KakaoSharePanel(Clone)/Content/Title").GetComponent<InputField>().text = "My \"title\"";
                game.Find("KakaoSharePanel(Clone)/Content/Description").GetComponent<InputField>().text = "My\nwords \\o/";
                game.Click("KakaoSharePanel(Clone)/Content/ShareButton");
                game.Run(0.2f);
                Assert.True(KakaoSDKMgr.Instance.IsLogined);
                var post = server.Server.Reports("kakao_link").Single();
                var link = JsonMapper.ToObject((string)post["link_info"]);
                Assert.Equal("My \"title\"", (string)link["title"]);
                Assert.Equal("My\nwords \\o/", (string)link["description"]);
                // The toast is in Korean and is compared exactly.
                Assert.Equal("성공적인 작업", game.Find("Toast/Message").GetComponent<Text>().text);
                Assert.Equal(Vector3.zero, panel.localScale);
            }
        }

        [Fact]
        public void AKakaoScreenshotIsUploadedBeforeThePhotoPost()
        {
            using (var server = new ServerRun())
            using (var game = KakaoMenu(server))
            {
                // A screenshot share is started in code. The upload must be recorded with png
                // True, and its image URL must appear in the list of the photo post that follows.
                KakaoSDKMgr.Instance.KakaoShare(KakaoSDKMgr.SHARE_TYPE.SCREENSHOT, "t", "shot", null);
                game.Run(0.1f);
                game.Click("KakaoSharePanel(Clone)/Content/ShareButton");
                game.Run(0.3f);
                var upload = server.Server.Reports("kakao_upload").Single();
                Assert.Equal("True", (string)upload["png"]);
                var photo = server.Server.Reports("kakao_photo").Single();
                Assert.Contains((string)upload["image"], (string)photo["image_url_list"]);
                Assert.Equal("shot", (string)photo["content"]);
            }
        }

        /// <summary>Opens the map's Kakao share and sends it as it is; the toast that follows.</summary>
        static string ShareLink(GameRun game)
        {
            game.Click("ShareButton");
            game.Click("KakaoSharePanel(Clone)/Content/ShareButton");
            game.Run(0.2f);
            return game.Find("Toast/Message").GetComponent<Text>().text;
        }

        [Fact]
        public void APlayerWhoIsNoStoryUserIsRefused_AnUnlinkedOneSignsInAgain_AndARefusedTokenFails()
        {
            using (var server = new ServerRun())
            using (var game = KakaoMenu(server))
            {
                // With StoryUser off the share ends with the failure toast, and the panel still
                // closes.
                server.Server.StoryUser = false;
                Assert.Equal("작업이 실패", ShareLink(game));
                Assert.Equal(Vector3.zero, game.Find("KakaoSharePanel(Clone)").transform.localScale);

                server.Server.StoryUser = true;
                // After UnLinkApp the player is signed out. The next share must sign in again and
                // post exactly one more link.
                KakaoSDKMgr.Instance.UnLinkApp();
                game.Run(0.1f);
                Assert.False(KakaoSDKMgr.Instance.IsLogined);
                int posts = server.Server.Reports("kakao_link").Count;
                Assert.Equal("성공적인 작업", ShareLink(game));
                Assert.Equal(posts + 1, server.Server.Reports("kakao_link").Count);

                // A server that never issued the token refuses it.
                using (new ServerRun())
                    Assert.Equal("작업이 실패", ShareLink(game));
            }
        }

        [Fact]
        public void AShareWithNoAnswerFor30SecondsClosesThePanelWithTheConnectionNotice()
        {
            using (var server = new ServerRun())
            using (var game = KakaoMenu(server))
            {
                // HoldStoryAnswers keeps the server silent. 31 seconds passes the 30-second limit,
                // so the panel closes with the connection notice. Answers are released before the
                // assertions.
                server.Server.HoldStoryAnswers = true;
                game.Click("ShareButton");
                game.Click("KakaoSharePanel(Clone)/Content/ShareButton");
                game.Run(31f);
                server.Server.HoldStoryAnswers = false;
                Assert.Equal(Vector3.zero, game.Find("KakaoSharePanel(Clone)").transform.localScale);
                Assert.Equal("Connection failed. Please try again later.", game.Notice());
            }
        }
    }
}
