/*
 * Drives the battle part of the game through GameRun. Most tests enter a level from the menu by
 * clicking, advance it with Run and then read the spawned parts under NativeRoot/Section. They
 * cover how parts are laid out and move, the data a part or area exports, the skill-point purchase
 * with its pause, and what Back and Restart leave behind. The two tests made with start: false
 * build their objects by hand instead of entering a level.
 */
using System.Linq;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using UnityEngine;
using Xunit;

namespace Magnetism.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Opens the menu, clicks the Section100 button and runs 1.5 s, so the section's parts
        /// exist before a test looks them up.
        /// </summary>
        static GameRun EnterSection100()
        {
            var game = new GameRun().ToMenu();
            game.Click("Section100");
            game.Run(1.5f);
            return game;
        }

        /// <summary>
        /// Looks up a part directly under NativeRoot/Section by its name plus (Clone). If Host.Find
        /// gives null, .transform throws and the test fails on that line.
        /// </summary>
        static Transform Part(string name) { return Host.Find("NativeRoot/Section/" + name + "(Clone)").transform; }

        [Fact]
        public void ASectionIsBuiltFromItsLevelData_ItsMovingPartsMoveOnceTheGameStarts_AndBackLeadsToTheMap()
        {
            using (var game = EnterSection100())
            {
                Assert.NotNull(game.Find("SectionUICanvas(Clone)"));
                // These are the level data's values, the same ones the export test reads back as
                // LocalPosition and OrderInLayer.
                Assert.Equal(new Vector3(-2, -3, 0), Part("Hero").localPosition);
                Assert.Equal(5, Part("Hero").Find("Hero").GetComponent<SpriteRenderer>().sortingOrder);
                var block = Part("Block");
                var before = block.localPosition;
                // Half a second in, the block has moved and its y is 1, the y of the linear end
                // point (1.5, 1, 0) that the export test reads from its data.
                game.Run(0.5f);
                Assert.NotEqual(before, block.localPosition);
                Assert.Equal(1f, block.localPosition.y, 3);
                Assert.Contains("TDGAMission.OnBegin([正常模式]地图1关卡01)", System.IO.File.ReadAllLines(System.IO.Path.Combine(game.DataDir, "TalkingData.log")));
                game.Click("SectionUICanvas(Clone)/BackButton");
                // After Back and 3 s, the game is on the Menu scene, day map 0 is shown and the
                // section object is gone.
                game.Run(3f);
                Assert.Equal(GameScene.Menu, GameSceneManager.Instance.CurrentScene);
                Assert.NotNull(game.Find("UIMap_Day_0(Clone)"));
                Assert.Null(game.Find("NativeRoot/Section"));
            }
        }

        [Fact]
        public void ACirclingPartTurnsAroundItsPoint()
        {
            using (var game = new GameRun().ToMenu())
            {
                PlayerModel.Instance.NewDaySection = 101;
                game.Click("Section101");
                game.Run(1.5f);
                // Part adds (Clone) only to the last name, so this finds Board(Clone) under a
                // child named plainly RotateAxle.
                var board = Part("RotateAxle/Board").transform;
                var axle = board.parent;
                Assert.Equal(new Vector3(0, 2, 0), axle.localPosition);
                // The radius is taken before running; the board must keep that distance from the
                // axle to 3 decimals while its position changes.
                float radius = (board.position - axle.position).magnitude;
                var start = board.position;
                game.Run(0.5f);
                Assert.NotEqual(start, board.position);
                Assert.Equal(radius, (board.position - axle.position).magnitude, 3);
            }
        }

        static Transform Part2(string path) { return Host.Find("NativeRoot/Section/" + path).transform; }

        [Fact]
        public void APlacedPartAndAreaExportTheDataTheyWereLoadedWith()
        {
            using (var game = EnterSection100())
            {
                var block = (ElementComponentData)Part("Block").GetComponent<EditorCommonDataBehavior>().GetComponontData();
                var data = block.CommonData;
                Assert.Equal(ComponentType.Block, block.ComponentType);
                Assert.Equal(30f, data.LocalRotation, 1);
                Assert.True(data.IsMirrorRotate);
                Assert.Equal(2, data.OrderInLayer);
                Assert.Equal(ComponentPhysicType.Collidable, data.PhysicType);
                Assert.Equal(0f, data.Mass);
                Assert.Equal(0.2f, data.Friction);
                Assert.Equal(MovementType.Linear, data.MoveType);
                Assert.Equal(new Vector3(1.5f, 1, 0), data.LinearData.EndPoint);
                Assert.Equal(MovementLoopType.PingPong, data.LinearData.LoopType);
                Assert.Equal(0f, data.CircleData.Speed);
                // The exported position is already rounded, so GetCorrectPosition leaves it
                // unchanged.
                Assert.Equal(data.LocalPosition, EditorCommonDataBehavior.GetCorrectPosition(data.LocalPosition));

                var hero = ((ElementComponentData)Part("Hero").GetComponent<EditorCommonDataBehavior>().GetComponontData()).CommonData;
                Assert.Equal(new Vector3(-2, -3, 0), hero.LocalPosition);
                Assert.Equal(5, hero.OrderInLayer);
                Assert.Equal(1f, hero.Mass);
                Assert.Equal(0.4f, hero.Friction, 3);

                var area = (MagnetismAreaData)Part("MagnetismArea").GetComponent<EditorSectionAreaCommonBehavior>().GetAreaData();
                Assert.Equal(new Vector3(1, -1, 0), area.AreaCommonData.LocalPosition);
                Assert.Equal(1.5f, area.Radius);

                // Turning the mirror off keeps the block's tilt.
                Part("Block").GetComponent<EditorCommonDataBehavior>().是否镜像翻转 = false;
                game.Run(0.02f);
                // The z angle is the LocalRotation of 30 exported above.
                Assert.Equal(new Vector3(0, 0, 30), Part("Block").localEulerAngles);
            }
        }

        [Fact]
        public void TheExportRoundsAndKeepsTheOrbitPointRelativeToTheParent()
        {
            // GetCorrectFloat rounds to the given number of decimals: 1.236 to 2 gives 1.24
            // (rounding up), and 12.34 to 1 gives 12.3.
            Assert.Equal(1.24f, EditorCommonDataBehavior.GetCorrectFloat(1.236f, 2));
            Assert.Equal(12.3f, EditorCommonDataBehavior.GetCorrectFloat(12.34f, 1));
            using (var game = new GameRun(start: false))
            {
                var parent = new GameObject("Parent").transform;
                parent.position = new Vector3(2, 1, 0);
                var part = new GameObject("Part").AddComponent<EditorElementBehavior>();
                part.transform.SetParent(parent, false);
                part.gameObject.AddComponent<SpriteRenderer>();
                var common = new ComponentCommonData
                {
                    LocalPosition = new Vector3(0.5f, 0.25f, 0),
                    LocalRotation = 45,
                    PhysicType = ComponentPhysicType.Static,
                    Mass = 3,
                    Friction = 0.5f,
                    MoveType = MovementType.Circle,
                    CircleData = new CircleMovementData { FixedPoint = new Vector3(5, 3, 0), Speed = 30, IsClockwise = true, LoopType = MovementLoopType.Restart }
                };
                part.InitComponentData(new ElementComponentData { ComponentType = ComponentType.Board, CommonData = common });
                game.Run(0.05f);
                // The orbit point is held relative to the parent: FixedPoint (5, 3) minus the
                // parent's (2, 1) gives (3, 2), and the export adds the parent back to give (5, 3,
                // 0).
                Assert.Equal(new Vector2(3, 2), (Vector2)part.环绕点);
                var exported = ((ElementComponentData)part.GetComponontData()).CommonData;
                Assert.Equal(new Vector3(5, 3, 0), exported.CircleData.FixedPoint);
                Assert.Equal(45f, exported.LocalRotation, 1);
                // Mass 3 and Friction 0.5 were given, yet this Static part exports 0 for both;
                // LinearData, never set, exports speed 0.
                Assert.Equal(0f, exported.Mass);
                Assert.Equal(0f, exported.Friction);
                Assert.Equal(0f, exported.LinearData.Speed);
            }
        }

        [Fact]
        public void AOnceOnlyCircleMovesAgainWhenReset()
        {
            using (var game = new GameRun(start: false))
            {
                var part = new GameObject("Part");
                part.transform.SetParent(new GameObject("Section").transform, false);
                part.transform.localPosition = new Vector3(1, 0, 0);
                var movement = part.AddComponent<SectionMovement>();
                // A circle at speed 360 that runs Once. StartGame is called by hand because no
                // level was entered.
                movement.InitCircleMove(new CircleMovementData { FixedPoint = Vector3.zero, Speed = 360, LoopType = MovementLoopType.Once });
                BattleController.Instance.StartGame();
                game.Run(1.5f);
                // done is where the finished once-only circle has stopped after 1.5 s. ResetMove
                // must set it moving again, so 0.25 s later the part is elsewhere.
                var done = part.transform.position;
                movement.ResetMove();
                game.Run(0.25f);
                Assert.NotEqual(done, part.transform.position);
            }
        }

        [Fact]
        public void ALoopingLinearMoveComesBack()
        {
            using (var game = EnterSection100())
            {
                var block = Part("Block");
                // far is the largest x seen. back is the smallest x seen once far has passed 1.4,
                // so it measures the return trip over 40 steps of 0.1 s.
                float far = float.MinValue, back = float.MaxValue;
                for (int i = 0; i < 40; i++)
                {
                    game.Run(0.1f);
                    far = System.Math.Max(far, block.localPosition.x);
                    if (far > 1.4f) back = System.Math.Min(back, block.localPosition.x);
                }
                // The block reaches its end point's x of 1.5, to 2 decimals, and then comes back
                // below -1.
                Assert.Equal(1.5f, far, 2);
                Assert.True(back < -1f);
            }
        }

        [Fact]
        public void ASkillPointBoughtInBattleShowsOnTheInvincibleButton()
        {
            using (var game = EnterSection100())
            {
                game.Click("SectionUICanvas(Clone)/SkillPointButton");
                game.Run(1f);
                // While the skill-point window is open, Time.timeScale is near 0. Buying sets the
                // invincible count to 2, and 0.6 s later timeScale is 1 again.
                Assert.True(Time.timeScale < 0.001f);
                game.Click("BuySkillPointCanvas(Clone)/BuyButton");
                Assert.Equal("2", game.Find("InvincibleButton/Count").GetComponent<UnityEngine.UI.Text>().text);
                game.Run(0.6f);
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void ARestartLeavesOneCopyOfEachPart()
        {
            using (var game = EnterSection100())
            {
                game.Click("RestartButton");
                game.Run(1f);
                var section = game.Find("NativeRoot/Section").transform;
                // After a restart, the section holds exactly these three parts in this order, and
                // only one SectionUIView exists, so nothing from the first load is left over.
                Assert.Equal(new[] { "Hero(Clone)", "Block(Clone)", "MagnetismArea(Clone)" }, Enumerable.Range(0, section.childCount).Select(i => section.GetChild(i).name).ToArray());
                Assert.Single(Object.FindObjectsOfType<DalneLio.Magnetism.Battle.SectionUIView>());
            }
        }
    }
}
