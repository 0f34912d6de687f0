using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValroVo;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 2, 9 and 10: the first-run tutorial, the three boss levels and a summon level, each
    /// played through the player's console. Touch points are screen pixels: the world's origin is (540, 960).</summary>
    public class SpecialLevelsTests
    {
        /// <summary>A run whose save is past the tutorial with levels up to <paramref name="lastest"/> passed.</summary>
        private static GameRun SaveAt(int lastest, int levelsWithThreeStars)
        {
            var save = GameRun.PastTheGuide(lastest, lastest);
            for (int i = 0; i < levelsWithThreeStars; i++) save.LevelStars[i] = 3;
            return new GameRun().WithSave(save);
        }

        /// <summary>Each part appears in the text after the one before it.</summary>
        private static void InOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (var part in parts)
            {
                int found = text.IndexOf(part, at, System.StringComparison.Ordinal);
                Assert.True(found >= 0, $"\"{part}\" missing after position {at}");
                at = found + part.Length;
            }
        }

        private static StorageData Save(GameRun run) => JsonConvert.DeserializeObject<StorageData>(run.Save);

        [Fact]
        public void TutorialRunsFromTheTitleToTheMapGuide()
        {
            var run = new GameRun().Play("wait 1", "click LoginView(Clone)/btnNext",
                "wait 1.5", "tree",                                     // 0: door open, boss, its talk
                "wait 2", "tree UI",                                    // 1: talk still open (closes ~3 s after it opened)
                "wait 2", "tree",                                       // 2: closed by itself; guide enemy, finger
                "click GuideFinger(Clone)", "wait 2.7", "tree",         // 3: two enemies, two fingers
                "click GuideFinger(Clone)", "wait 0.5", "click GuideFinger(Clone)", "wait 2.7", "tree",  // 4: five enemies
                "click GuideFinger(Clone)", "wait 0.7", "click GuideFinger(Clone)", "wait 3", "tree UI", // 5: success
                "click SettlementSucDialog(Clone)/btnNext", "wait 3.8", "tree UI",                      // 6: map guide
                "click GuideDialog(Clone)/bg", "wait 2.5", "tree UI");                                  // 7: closed on a tap
            var p = GameRun.Pieces(run.Out);
            Assert.Equal(8, p.Count);

            Assert.Contains("Door0(Clone)", p[0]);
            Assert.Contains("DonkeySkeleton(Clone)", p[0]);
            Assert.Contains("GuideDialog(Clone)\n      textName \"驴骷髅\"\n      textTalk \"", p[0]);
            Assert.Contains("GuideDialog(Clone)", p[1]);
            Assert.DoesNotContain("GuideDialog(Clone)", p[2]);
            Assert.DoesNotContain("Door0(Clone)", p[2]);
            Assert.DoesNotContain("DonkeySkeleton(Clone)", p[2]);
            Assert.Equal(1, GameRun.Count(p[2], "GuideSkull(Clone)"));
            Assert.Contains("Hero1(Clone)", p[2]);
            Assert.Equal(1, GameRun.Count(p[2], "GuideFinger(Clone) [button]"));
            InOrder(run.Log, "spine kaimen", "GameManager:OnGamePause", "GameManager:OnGameResume", "spine guanmen");

            Assert.Equal(2, GameRun.Count(p[3], "GuideSkull(Clone)"));
            Assert.Equal(2, GameRun.Count(p[3], "GuideFinger(Clone) [button]"));
            Assert.Equal(5, GameRun.Count(p[4], "GuideSkull(Clone)"));
            Assert.Equal(1, GameRun.Count(p[4], "GuideFinger(Clone) [button]"));
            Assert.Equal(8, GameRun.Count(run.Log, "GuideSkull(Clone) animator death"));
            Assert.Contains("SettlementSucDialog(Clone)", p[5]);
            Assert.Contains("guideEvent {\"step\":\"第三步\"", run.Log);

            Assert.Contains("LevelSelectView(Clone)", p[6]);
            Assert.Contains("DonkeySkeleton(Clone)", p[6]);
            Assert.Contains("GuideDialog(Clone)", p[6]);
            Assert.DoesNotContain("GuideDialog(Clone)", p[7]);
            var save = Save(run);
            Assert.Equal((1, 0, true), (save.CurrentLevel, save.LastestLevel, save.GuideComplete));
            Assert.DoesNotContain("Exception:", run.Log);
        }

        /// <summary>Map, the boss's node, start. The boss lock only shows (GAPS.md §5), so with the darts of
        /// the earlier themes the first locked boss node is this theme's boss.</summary>
        private static readonly string[] StartBoss = { "wait 1", "click LoginView(Clone)/btnNext", "wait 1", "click bossLevelLock(Clone)", "wait 0.5", "click StartDialog(Clone)/btnStartGray", "tree BattleView(Clone)/bloodFrame/sliderHp", "wait 3", "tree World" };

        private static string[] Script(params string[] commands) => StartBoss.Concat(commands).ToArray();

        [Fact]
        public async Task EachBossAppearsCastsItsSkillsAndDiesToHitsWhileDizzy()
        {
            // Donkey: the hero waits at the left edge, out of the barrels' way; the boss jumps to the
            // centre dizzy after its barrel drops, and two slides across it take one stage each.
            var donkey = Task.Run(() => SaveAt(14, 0).Play(Script(
                "touch 540 710", "wait 0.7", "touch 250 960",
                "wait 8.3", "tree World",                                               // 1: barrels
                "wait 6.6", "touch 1080 960", "wait 0.8", "touch 0 960", "wait 0.5", "tree BattleView(Clone)/bloodFrame/sliderHp",
                "wait 14", "touch 1080 960", "wait 0.8", "touch 0 960", "wait 4", "tree UI")));
            // Dragon: the hero stands where the bat drops (bat bombs first), so the boss is stunned; the
            // second bat is left alone and fire follows; the third is touched again.
            var dragon = Task.Run(() => SaveAt(28, 15).Play(Script(
                "wait 3", "tree World",                                                 // 1: bat bombs
                "wait 1.1", "tree World",                                               // 2: the drop bat
                "wait 1.9", "touch 540 1520", "wait 0.7", "touch 540 960", "wait 0.3", "touch 250 710",
                "wait 0.3", "tree World", "wait 0.7", "tree BattleView(Clone)/bloodFrame/sliderHp", // 3: casts again at once
                "wait 9", "tree World",                                                 // 5: fire
                "wait 12.8", "touch 290 660", "wait 2.3", "touch 540 1520", "wait 0.8", "touch 540 960", "wait 4", "tree UI")));
            // Shark: it hides and summons moles and a mine; with the moles cut down it chases the hero
            // over its own mine, which stuns it.
            var shark = Task.Run(() => SaveAt(43, 30).Play(Script(
                "wait 2", "touch 540 910", "wait 4.5", "tree World",                  // 1: moles and mine
                "touch 240 1160", "wait 0.7", "touch 840 1160", "wait 0.1", "touch 540 260",
                "wait 3.6", "touch 540 1010", "wait 0.8", "touch 540 700", "wait 0.3", "tree BattleView(Clone)/bloodFrame/sliderHp",
                "wait 0.5", "touch 525 935", "wait 0.7", "touch 250 1185", "wait 3.3", "tree World", // 3: stage 1 moles
                "touch 1080 1185", "wait 0.7", "touch 340 260",
                "wait 3.8", "touch 465 1010", "wait 0.8", "touch 465 560", "wait 4", "tree UI")));
            var runs = await Task.WhenAll(donkey, dragon, shark);

            foreach (var (run, boss, level) in runs.Zip(new[] { ("DonkeySkeleton", 15), ("DragonSkeleton", 29), ("BrownShark", 44) }, (r, b) => (r, b.Item1, b.Item2)))
            {
                var p = GameRun.Pieces(run.Out);
                Assert.Equal("sliderHp [slider 1]\n", p[0]);   // the boss bar starts full
                p.RemoveAt(0);
                Assert.Contains("Door0(Clone)", p[0]);
                Assert.Contains(boss + "(Clone)", p[0]);
                InOrder(run.Log, "spine kaimen", "GameManager:CreateBoss", "spine guanmen", "GameManager:DoorCloseComplete");
                Assert.DoesNotContain("Door0(Clone)", p[1]);
                Assert.Contains("sliderHp [slider 0.5]", run.Out);
                Assert.Contains("SettlementSucDialog(Clone)", p[^1]);
                Assert.Contains("    bloodFrame\n      sliderHp [slider 0]\n", p[^1]);
                Assert.Equal(level, Save(run).LastestLevel);
                Assert.DoesNotContain("Exception:", run.Log);
            }

            var d = GameRun.Pieces(runs[0].Out).Skip(1).ToList();
            Assert.Contains("BoomBarrel0(Clone)", d[1]);
            InOrder(runs[0].Log, "SceneDonkeySkeleton:PrepareDizzy", "SceneDonkeySkeleton:FallAnimationComplete JumpToMid:True", "SceneDonkeySkeleton:EarlyAttack");

            var g = GameRun.Pieces(runs[1].Out).Skip(1).ToList();
            Assert.Contains("BatBomb(Clone)", g[1]);
            Assert.Contains("DropBat(Clone)", g[2]);
            Assert.Contains("SpineNode1 spine dizzy", runs[1].Log);   // the bat's shown node plays its dizzy loop
            Assert.Contains("BatBomb(Clone)", g[3]);
            Assert.Contains("Fire(Clone)", g[5]);

            var s = GameRun.Pieces(runs[2].Out).Skip(1).ToList();
            Assert.Equal(2, GameRun.Count(s[1], "SharkSoldier(Clone)"));
            Assert.Contains("Bomb(Clone)", s[1]);
            Assert.Contains("SharkSoldier(Clone)", s[3]);
            InOrder(runs[2].Log, "SceneBrownShark:CastSkill", "SceneBrownShark:OnSoldierAllDie", "SceneBrownShark:AppearAnimationComplete", "SceneBrownShark:EarlyLeaveDizzyState");
        }

        [Fact]
        public void SummonLevelSummonsEachGroupThenTheHeroWins()
        {
            // Level 7 (第8关): waves 9;10, four groups. Each group is cut down during its summon phase;
            // with a bomb skull in the group only the skull is hit, and the bomb goes off by itself.
            var run = SaveAt(6, 0).Play("wait 1", "click LoginView(Clone)/btnNext", "wait 1", "click levelOpen(Clone)", "wait 0.5",
                "click StartDialog(Clone)/btnStartGray", "wait 1", "tree UI",          // 0: find-monster banner
                "wait 3.5", "tree World",                                              // 1: summoner, circle
                "wait 0.8", "touch 540 1010", "wait 0.8", "tree World",                // 2: first group waits
                "wait 0.3", "touch 790 1260", "wait 0.7", "touch 290 1260", "wait 0.7", "touch 0 710", "wait 0.7", "touch 40 161",
                "wait 1", "touch 290 1260", "wait 3.5", "touch 290 960", "wait 3.5", "touch 290 1010", "wait 0.7", "touch 790 1260",
                "wait 2", "tree World",                                                // 3: all cleared: kill animation
                "wait 2", "tree UI");                                                // 4: success
            var p = GameRun.Pieces(run.Out);
            Assert.Equal(5, p.Count);
            Assert.Contains("FindMonsterDialog(Clone)", p[0]);
            Assert.Contains("Summoner(Clone)", p[1]);
            Assert.Contains("SummonCircle(Clone)", p[1]);
            Assert.Equal(2, GameRun.Count(p[2], "  Skull(Clone)"));
            Assert.Matches("SummonProgress\\(Clone\\)\n +imgProgress \\[fill 0\\.\\d+\\]", p[2]);
            Assert.Equal(4, GameRun.Count(run.Log, "GameManager:OnSummonControl"));
            Assert.Equal(6, GameRun.Count(run.Log, "Skull(Clone) animator death") - GameRun.Count(run.Log, "BombSkull(Clone) animator death"));
            Assert.DoesNotContain("Skull(Clone) animator run", run.Log);   // every group waited while summoned
            Assert.Contains("Hero1(Clone) animator kill", run.Log);
            Assert.DoesNotContain("Skull(Clone)", p[3]);
            Assert.Contains("SettlementSucDialog(Clone)", p[4]);
            Assert.Equal(7, Save(run).LastestLevel);
            Assert.DoesNotContain("Exception:", run.Log);
        }

        [Fact]
        public void ASecondPauseInOneSummonPhaseKeepsTheRestOfIt()
        {
            // Level 7's first 5 s summon phase runs from about 5.5 s: paused 2 s, then again 0.5 s, it
            // ends at about 13 s (play time 5 s), so at 12 s the group is still being summoned.
            var run = SaveAt(6, 0).Play("wait 1", "click LoginView(Clone)/btnNext", "wait 1", "click levelOpen(Clone)", "wait 0.5",
                "click StartDialog(Clone)/btnStartGray", "wait 6", "click btnSet", "wait 2", "click btnSet", "wait 0.5", "click btnSet",
                "wait 0.5", "click btnSet", "wait 3", "tree World");
            Assert.Contains("SummonProgress(Clone)", GameRun.Pieces(run.Out, "World").Single());
            Assert.DoesNotContain("Exception:", run.Log);
        }
    }
}
