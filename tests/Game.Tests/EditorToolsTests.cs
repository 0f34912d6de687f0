/*
 * Starts the built player once for a set of editor tools and test components. It spawns each from
 * examples/ and drives it with menu, key, click and wait commands. The tests then check JSON files
 * the tools wrote into the run's data folder, the trees printed to standard output (Out) and the
 * lines logged to standard error (Log). Every test shares the one EditorToolsRun, so all checks
 * read results of the same script, in its order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ValroVo.SceneObj;
using Xunit;

namespace Game.Tests
{
    /// <summary>One run of the player for every editor tool and test component (jobs 22-26): each is
    /// spawned from its layout in examples/ (copied beside the player) and driven with menu and key.</summary>
    public sealed class EditorToolsRun
    {
        /// <summary>
        /// The initializer runs Play while xUnit builds the fixture, so the whole script finishes
        /// before the first test. Play blocks until the player exits and throws on a nonzero exit
        /// code. The order of the tree commands fixes the order in which trees appear in Out.
        /// </summary>
        public GameRun Run { get; } = new GameRun().Play(
            "spawn examples/LevelSave.prefab", "menu LevelSave OutputInfo",
            "spawn examples/TestLevelScene.prefab", "menu TestLevelScene OutputInfo",
            "spawn examples/TestNode.prefab", "menu TestNode OutputInfo",
            "spawn examples/Boss3SkillJsonCreate.prefab", "menu Boss3SkillJsonCreate OutputInfo",
            "spawn examples/MonsterPortraitTest.prefab", "menu MonsterPortraitTest OutputInfo",
            "spawn examples/MonsterPositionCreate.prefab", "menu MonsterPositionCreate OutputInfo",
            "spawn examples/TestQte.prefab", "tree TestQte", "key K", "tree TestQte",
            "spawn examples/TestParticleSystem.prefab", "key Mouse0", "tree TestParticleSystem", "key Mouse1", "tree TestParticleSystem",
            "spawn examples/TestGrass.prefab", "key A", "key D",
            "spawn examples/TestDepth.prefab", "key Mouse0", "tree TestDepth",
            "spawn examples/TestComponent.prefab",
            "spawn examples/TestTrigger.prefab",
            // TestMain restarts the timers; the tutorial's boss is then removed by a 1 s timer after its talk is closed.
            "spawn examples/TestMain.prefab", "click btnNext", "wait 1.5", "click GuideDialog(Clone)/bg", "wait 1.3", "tree World");

        /// <summary>
        /// Paths are relative to the run's data folder; a missing file makes File.ReadAllText
        /// throw, failing the test that asked for it.
        /// </summary>
        public T Read<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(Run.DataPath, file)));
    }

    /// <summary>
    /// xUnit creates one EditorToolsRun for the class and hands the same instance to each test's
    /// constructor.
    /// </summary>
    public class EditorToolsTests : IClassFixture<EditorToolsRun>
    {
        private readonly EditorToolsRun mRun;

        public EditorToolsTests(EditorToolsRun run) => mRun = run;

        [Fact]
        public void ThemeLayoutsAreExportedInTheMapSchema()
        {
            // Themes 0, 1 and 2 must each have been exported as a separate themeN.json.
            for (int theme = 0; theme < 3; theme++)
            {
                var data = mRun.Read<LevelDataInfos>($"theme{theme}.json");
                Assert.Equal(350, data.maxHeight);
                var bg = Assert.Single(data.levelInfo["bgNode"]);
                Assert.Equal(("bg_0", $"theme{theme}_bg", 4370f, 1225f), (bg.name, bg.imageName, bg.size.y, bg.position.y));
                var levels = data.levelInfo["levelNode"];
                Assert.Equal(new[] { "level_0", "level_1" }, levels.Select(l => l.name));
                Assert.All(levels, l => Assert.Equal(($"theme{theme}", 150f), (l.imageName, l.size.x)));
                // Only theme 1 puts level_0 at x = 200; themes 0 and 2 put it at -200.
                Assert.Equal((theme == 1 ? 200f : -200f, 200f), (levels[0].position.x, levels[0].position.y));
            }
            // Only theme 0 is expected to hold an environment node.
            var tree = Assert.Single(mRun.Read<LevelDataInfos>("theme0.json").levelInfo["environmentNode"]);
            Assert.Equal(("environment_0", "theme0_tree", 350f), (tree.name, tree.imageName, tree.position.x));
        }

        [Fact]
        public void BattleDecorationsAreExportedPerLevel()
        {
            var level0 = mRun.Read<List<LevelNodeInfo>>("level0.json");
            Assert.Equal(new[] { "bj1", "dimian1", "cao1", "Flower", "Stone" }, level0.Select(n => n.imgName));
            // Flags are compared position by position: only cao1 shakes, and only Flower and Stone
            // are items.
            Assert.Equal(new[] { false, false, true, false, false }, level0.Select(n => n.isShake));
            Assert.Equal(new[] { false, false, false, true, true }, level0.Select(n => n.isItem));
            // Index 1 is the dimian1 node and index 4 is Stone, following the order checked above.
            Assert.Equal((-660f, 300f, -100f), (level0[1].position.y, level0[4].position.x, level0[4].position.y));
            var level1 = mRun.Read<List<LevelNodeInfo>>("level1.json");
            Assert.Equal(new[] { "bj2", "Leaf" }, level1.Select(n => n.imgName));
        }

        [Fact]
        public void BossSkillLayoutsAreExportedInTheBossSchemas()
        {
            var dragon = mRun.Read<DragonSkeletonSkillInfos>("DragonSkeleton.json").skillInfo;
            // Keys must come out as 0 to 3 in order, each with exactly two stages.
            Assert.Equal(new[] { 0, 1, 2, 3 }, dragon.Keys);
            Assert.All(dragon.Values, stages => Assert.Equal(2, stages.Count));
            // Stage 1 of skill 2 must hold exactly one position list; Single throws otherwise. Its
            // first two points are then read.
            var end = dragon[2][1].positions.Single();
            Assert.Equal((-200f, -500f, 200f), (end[0].x, end[0].y, end[1].x));

            var shark = mRun.Read<BrownSharkSkillInfos>("BrownShark.json").skillInfo;
            Assert.Equal(new[] { 0, 1, 2, 3 }, shark.Keys);
            BossBrownSharkAttackMode mode = shark[3];
            Assert.Equal((0f, 300f), (mode.bossPosition.x, mode.bossPosition.y));
            Assert.Equal(100f, Assert.Single(mode.bombPositions).x);
            Assert.Equal(2, mode.positions.Count);
            // The second call group must hold a soldier and then a bomb, in that order.
            Assert.Equal(new[] { BSCallInfoType.Soldier, BSCallInfoType.Bomb }, mode.positions[1].Select(c => c.type));
            Assert.Equal((-300f, 250f), (mode.positions[1][0].position.x, mode.positions[1][0].position.y));
        }

        [Fact]
        public void PortraitsAndMonsterPositionsAreExported()
        {
            var portrait = Assert.Single(mRun.Read<List<NodeInfo>>("MonsterPortrait1.json"));
            Assert.Equal(("portrait1", 600f, 50f), (portrait.imgName, portrait.size.x, portrait.position.y));
            Assert.Equal("portrait0", Assert.Single(mRun.Read<List<NodeInfo>>("MonsterPortrait0.json")).imgName);
            var monsters = mRun.Read<List<int[]>>("MonsterInfo.json");
            // Each monster is written as an int triple, compared in order: for example, the second
            // is 1003 at (0, 850).
            Assert.Equal(new[] { new[] { 1001, -250, 700 }, new[] { 1003, 0, 850 }, new[] { 1005, 250, 700 } }, monsters);
        }

        [Fact]
        public void TestComponentsReactToKeysAndClicks()
        {
            // Out holds the printed trees; Log holds everything the player logged.
            string output = mRun.Run.Out, log = mRun.Run.Log;
            // TestQte: K shows and plays its effect; TestParticleSystem: left button plays, right button stops.
            Assert.Contains("TestQte\nTestQte\n  effect\n    effects0\n", output);
            // After the left button the effect is shown; after the right button the tree is back
            // to the bare root.
            Assert.Contains("TestParticleSystem\n  effect\n    effects0\nTestParticleSystem\n", output);
            Assert.Contains("effects0 particles play", log);
            // TestDepth: the image with the largest drawn number is restacked last (on top); a tie keeps the order.
            var drawn = Regex.Matches(log, @"~~~(\d+) (\d+) (\d+)").Single().Groups.Values.Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            // With three different numbers, the indices are sorted by value: {5, 2, 9} gives 1, 0,
            // 2, so img1, img0, img2 is expected. Any tie keeps 0, 1, 2.
            var order = drawn.Distinct().Count() == 3 ? Enumerable.Range(0, 3).OrderBy(i => drawn[i]) : Enumerable.Range(0, 3);
            Assert.Contains("TestDepth\n" + string.Concat(order.Select(i => $"  img{i}\n")), output);
            // TestTrigger: it sits inside its target's rect.
            Assert.Contains("~~~B 0 0", log);
            // TestMain: timers still fire after it restarts them (the boss leaves on its 1 s timer).
            Assert.Contains("SceneDonkeySkeleton:GuideJump", log);
            // The World tree is still printed, but the boss clone must be gone from it after its
            // timer.
            Assert.Contains("World\n", output);
            Assert.DoesNotContain("DonkeySkeleton(Clone)", output);
            // TestGrass (A/D) and TestComponent (sprite frames) change only what is not printed: they must not throw.
            Assert.DoesNotContain("Exception", log);
        }
    }
}
