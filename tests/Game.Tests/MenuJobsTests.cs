/*
 * Plays the menu screens through the player's console with GameRun and checks three things: the
 * printed UI trees, the log (scene events, audio, spine and ad lines) and the StorageData.json
 * save the player writes. PastTheGuide gives runs a prepared save, Scenes extracts the order of
 * scene entries from the log, and GameRun.Pieces splits the output into one piece per printed tree
 * or error line. Each test starts its own player process with its own data folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ValroVo;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1, 3, 4, 15 and 20: the title screen, the level map, choosing a level, the main menu bar
    /// and the progress kept over a new start, each played through the player's console.</summary>
    [Collection("InProcess")]
    public class MenuJobsTests
    {
        /// <summary>A run whose save is already past the tutorial: levels 0..2 passed with 3, 2 and 1 stars.</summary>
        private static GameRun PastTheGuide()
        {
            // Stars for levels 0 to 2 make 第4关 the first open level on the map and in the start
            // dialog.
            var save = GameRun.PastTheGuide(3, 2);
            save.SoulCoin = 123;
            save.MoonCoin = 45;
            save.LevelStars[0] = 3;
            save.LevelStars[1] = 2;
            save.LevelStars[2] = 1;
            return new GameRun().WithSave(save);
        }


        /// <summary>
        /// Captures each scene name from enterSceneEvent log lines in log order; \w+ stops at the
        /// first character outside letters, digits and underscore.
        /// </summary>
        private static string[] Scenes(string log) =>
            Regex.Matches(log, "enterSceneEvent \\{\"scene\":\"(\\w+)\"").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void StartShowsTheTitleScreenAndWritesTheSave()
        {
            // With no save, the title screen comes up and the player writes a fresh save.
            var run = new GameRun().Play("wait 1.2", "tree UI");

            Assert.Equal("UI\n  LoginView(Clone)\n    spineRole\n    btnNext [button]\n", run.Out);
            // The spine animation starts on default and later switches to continue.
            Assert.Matches("spineRole spine default\n(.*\n)*spineRole spine continue", run.Log);
            Assert.Equal(new[] { "afterLoading" }, Scenes(run.Log));
            Assert.Contains("openAdEvent {\"scene\":\"cold\",\"op\":\"request\"", run.Log);
            Assert.DoesNotContain("Exception:", run.Log);
            var save = JsonConvert.DeserializeObject<StorageData>(run.Save);
            // A fresh save starts at level 0, with the guide not done and role 1.
            Assert.Equal((0, false, 1), (save.CurrentLevel, save.GuideComplete, save.CurrentRoleId));
        }

        [Fact]
        public void MapShowsThreeThemesThatButtonsAndDragsChange()
        {
            var run = PastTheGuide().Play("click btnNext", "wait 0.3", "tree UI",
                "click btnRight", "wait 0.4", "click btnRight", "wait 0.4", "click btnRight", "click btnLeft", "wait 0.4",
                // Back to the first theme by a drag alone: btnLeft then finds no page before it.
                "drag svFrameNode 1180 0", "wait 0.4", "click btnLeft", "click btnRight", "wait 0.4",
                "drag level 0 -600", "drag level 0 900");

            // The first tree is the map; Single at the end checks that no later command printed
            // anything.
            var map = GameRun.Pieces(run.Out)[0];
            Assert.Matches("^UI\n  LevelSelectView\\(Clone\\)\n(.*\n)*  MainNavigateView\\(Clone\\)\n", map);
            // Three theme frames, where only the first shows levels and the other two are locked.
            Assert.Equal(3, Regex.Matches(map, "frameNode\\(Clone\\)\n").Count);
            Assert.Single(Regex.Matches(map, "frameNode\\(Clone\\)\n +level\n"));
            Assert.Equal(2, Regex.Matches(map, "frameNode\\(Clone\\)\n +locked\n").Count);
            Assert.Matches("levelPass\\(Clone\\) \\[button\\]\n +star3\n +Text \"第1关\"", map);
            Assert.Matches("levelPass\\(Clone\\) \\[button\\]\n +star2\n +Text \"第2关\"", map);
            Assert.Matches("levelPass\\(Clone\\) \\[button\\]\n +star1\n +Text \"第3关\"", map);
            // The level after the last passed one is open, and the one after it is locked.
            Assert.Matches("levelOpen\\(Clone\\) \\[button\\]\n +Text \"第4关\"", map);
            Assert.Matches("levelLock\\(Clone\\) \\[button\\]\n +Text \"第5关\"", map);
            Assert.Matches("bossLevelLock\\(Clone\\) \\[button\\]\n +textStar \"30\"\n +Text \"第16关\"", map);
            Assert.Contains("Text \"第45关\"", map);
            Assert.Matches("sprUnlocks0\n +sprLocks1\n +sprLocks2\n +sprRole\n", map);
            // The role marker starts on theme 0's icon, where MoveSprRole puts it (the map guide doesn't move it).
            var view = UnityEngine.Resources.Load<UnityEngine.GameObject>("UI/LevelSelectView").transform;
            Assert.Equal(view.Find("sprLocks0").localPosition, view.Find("sprRole").localPosition);

            // The exact sequence fixes which of the clicks and drags entered a scene.
            Assert.Equal(new[] { "afterLoading", "home1", "home2", "home3", "home2", "home2" }, Scenes(run.Log));
            Assert.Contains("Sound audio ThemeSlide", run.Log);
            Assert.Single(GameRun.Pieces(run.Out));
            Assert.DoesNotContain("Exception:", run.Log);
        }

        [Fact]
        public void APassedBossShowsItsStarsAndOpensTheNextTheme()
        {
            // Theme 0 passed to its boss (index 15), every level with 3 stars: 48 darts.
            var save = GameRun.PastTheGuide(16, 15);
            // All sixteen levels of theme 0 are given 3 stars.
            for (int i = 0; i < 16; i++) save.LevelStars[i] = 3;
            var map = new GameRun().WithSave(save).Play("click btnNext", "wait 0.3", "tree UI").Out;

            Assert.Matches("bossLevelOpen\\(Clone\\) \\[button\\]\n +star3\n +Text \"第16关\"", map);
            // With the boss passed, only one theme frame stays locked.
            Assert.Single(Regex.Matches(map, "frameNode\\(Clone\\)\n +locked\n"));
            Assert.Matches("sprUnlocks0\n +sprUnlocks1\n +sprLocks2\n", map);
        }

        [Fact]
        public void AnOpenLevelOpensTheStartDialogALockedOneNothing()
        {
            var run = PastTheGuide().Play("click btnNext", "wait 0.3",
                "click levelLock(Clone)", "wait 0.2", "tree StartDialog(Clone)",
                "click levelOpen(Clone)", "wait 0.2", "tree StartDialog(Clone)");

            var pieces = GameRun.Pieces(run.Out);
            // Clicking a locked level opens no dialog, so the tree command prints an error line,
            // which Pieces keeps as its own piece.
            Assert.Equal("tree: no active object StartDialog(Clone)\n", pieces[0]);
            // The open level is 第4关, and its dialog shows portrait3.
            Assert.Matches("^StartDialog\\(Clone\\)\n  textLevel \"第4关\"\n  monsterPortrait\n    portrait3\n", pieces[1]);
            Assert.Contains("btnStartGray [button]", pieces[1]);
        }

        [Fact]
        public void MenuBarShowsBalancesAndItsSettingsPanelWorks()
        {
            var run = PastTheGuide().Play("click btnNext", "wait 0.2", "tree MainNavigateView(Clone)",
                "click btnSet", "click btnMusic", "click btnVoice", "tree MainNavigateView(Clone)",
                "click btnMusic", "click btnVoice", "tree MainNavigateView(Clone)",
                "click btnHome", "wait 0.2", "tree UI");

            var pieces = GameRun.Pieces(run.Out);
            // The darts count equals the star total of the save, 3 + 2 + 1 = 6, and no Close icon
            // is shown yet.
            Assert.Contains("txtSoulNum \"123\"\n  txtMoonCoinNum \"45\"\n  txtDartsNum \"6\"\n", pieces[0]);
            Assert.DoesNotContain("Close", pieces[0]);
            // After btnSet and one press of each toggle, both Close icons appear. The second
            // presses remove them again, as the next check shows.
            Assert.Contains("btnMusic [button]\n  btnMusicClose\n  btnVoice [button]\n  btnVoiceClose\n", pieces[1]);
            Assert.DoesNotContain("Close", pieces[2]);
            Assert.Matches("Music audio mute on\nSound audio mute on\n(.*\n)*Music audio mute off\nSound audio mute off\n", run.Log);
            // btnHome leads back to the title screen.
            Assert.Equal("UI\n  LoginView(Clone)\n    spineRole\n    btnNext [button]\n", pieces[3]);
            Assert.Equal(new[] { "afterLoading", "home1", "setting", "afterLoading" }, Scenes(run.Log));
        }

        [Fact]
        public void AfterTheTutorialTheMapGuideRunsOnceAndProgressComesBack()
        {
            // The tutorial, each finger tapped once the hero has stopped; Next once the souls are counted.
            var run = new GameRun().Play("click btnNext", "wait 1.5", "click GuideDialog(Clone)/bg", "wait 1.8",
                "click GuideFinger(Clone)", "wait 2.5", "click GuideFinger(Clone)", "wait 0.7", "click GuideFinger(Clone)", "wait 2.5",
                "click GuideFinger(Clone)", "wait 0.7", "click GuideFinger(Clone)", "wait 3.5",
                "click SettlementSucDialog(Clone)/btnNext", "wait 3.5",
                "tree bossLevelLock(Clone)", "tree GuideDialog(Clone)", "click GuideDialog(Clone)/bg", "wait 2.3");

            // The boss falls on theme 0's boss node and talks; closing the talk scrolls back to level 1 (2 s) and saves the guide done.
            var pieces = GameRun.Pieces(run.Out);
            // The boss clone must sit under theme 0's locked boss node.
            Assert.Matches("^bossLevelLock\\(Clone\\) \\[button\\]\n(.*\n)*  DonkeySkeleton\\(Clone\\)\n", pieces[0]);
            Assert.Contains("textTalk \"想挑战我？先去收集足够的飞镖再来吧！\"", pieces[1]);
            Assert.Contains("SceneDonkeySkeleton:GuideFall", run.Log);
            var save = JsonConvert.DeserializeObject<StorageData>(run.Save);
            Assert.Equal((true, 1), (save.GuideComplete, save.CurrentLevel));
            // Level 0's stars depend on how the tutorial was played, so the count is read from the
            // save and then required on the map.
            int stars = Assert.Single(save.LevelStars, kv => kv.Key == 0).Value;

            // Playing again reuses the same data folder, so the save carries over. Out and Log are
            // replaced with the second process's output.
            run.Play("click btnNext", "wait 0.3", "tree UI");
            var map = run.Out;
            Assert.Contains("LevelSelectView(Clone)", map);
            Assert.DoesNotContain("BattleView", map);
            Assert.DoesNotContain("Donkey", map);
            Assert.Matches($"levelPass\\(Clone\\) \\[button\\]\n +star{stars}\n +Text \"第1关\"", map);
            Assert.Matches("levelOpen\\(Clone\\) \\[button\\]\n +Text \"第2关\"", map);
            // The menu bar shows the soul balance that was saved.
            Assert.Contains($"txtSoulNum \"{save.SoulCoin}\"", map);
            Assert.DoesNotContain("Exception:", run.Log);
        }
    }
}
