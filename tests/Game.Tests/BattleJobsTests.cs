using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValroVo;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 5, 6, 7, 8, 11, 12, 13 and 14: a level started with or without a shield, fought, paused, lost
    /// and won, played through the player's console. The battle runs in real time, so each script taps where an
    /// enemy is at that moment (fight node: origin at the screen centre, a tap at x, y lands at x - 540, y - 960).</summary>
    public class BattleJobsTests : IClassFixture<BattleJobsTests.WonLevels>
    {
        private readonly WonLevels won;

        public BattleJobsTests(WonLevels won) => this.won = won;

        /// <summary>A console script built along the battle's clock: commands at given seconds after the start
        /// button, with the waits between them.</summary>
        private sealed class Script
        {
            private readonly List<string> lines = new List<string>();
            private double now;

            /// <summary>Title screen, map, the open level node (a locked node first when asked: it does nothing),
            /// then the start button.</summary>
            public Script(bool lockedFirst = false, string start = "btnStartGray")
            {
                lines.AddRange(new[] { "wait 0.5", "click btnNext", "wait 0.5" });
                if (lockedFirst) lines.AddRange(new[] { "click levelLock(Clone)", "wait 0.2", "tree UI/StartDialog(Clone)" });
                lines.AddRange(new[] { "click levelOpen(Clone)", "wait 0.3", "click " + start });
            }

            public Script At(double time, params string[] commands)
            {
                if (time > now + 0.001)
                {
                    lines.Add("wait " + (time - now).ToString("0.00", CultureInfo.InvariantCulture));
                    now = time;
                }
                foreach (var command in commands)
                {
                    lines.Add(command);
                    // A tap takes two frames, a click one.
                    now += command.StartsWith("touch") ? 2 / 60.0 : command.StartsWith("click") ? 1 / 60.0 : 0;
                }
                return this;
            }

            public Script Add(params string[] commands)
            {
                lines.AddRange(commands);
                return this;
            }

            public string[] Lines => lines.ToArray();
        }

        /// <summary>A run on level <paramref name="level"/> (0-based), the levels before it passed; with
        /// <paramref name="trialEnd"/>, role 2 is the trial role, its trial ending then (ms).</summary>
        private static GameRun OnLevel(int level, long trialEnd = 0)
        {
            var save = GameRun.PastTheGuide(level, level - 1);
            if (trialEnd != 0)
            {
                save.CurrentTrialRoleId = 2;
                save.TrialRoleSkins[2] = trialEnd;
            }
            return new GameRun().WithSave(save);
        }


        /// <summary>The part of the log from the first <paramref name="from"/> (after <paramref name="start"/>) to the
        /// next <paramref name="to"/>.</summary>
        private static string Between(string log, string from, string to, int start = 0)
        {
            int a = log.IndexOf(from, start, StringComparison.Ordinal);
            Assert.True(a >= 0, "log lacks " + from);
            int b = log.IndexOf(to, a + from.Length, StringComparison.Ordinal);
            Assert.True(b >= 0, "log lacks " + to + " after " + from);
            return log.Substring(a, b - a);
        }

        private static int Souls(string battleView) => int.Parse(Regex.Match(battleView, "txtSoulNum \"(\\d+)\"").Groups[1].Value);

        /// <summary>Runs side by side (each in its own player process and data folder).</summary>
        private static void Play(params (GameRun run, string[] lines)[] runs) =>
            Task.WaitAll(runs.Select(r => Task.Run(() => r.run.Play(r.lines))).ToArray());

        /// <summary>The two won levels the jobs 6, 7, 11 and 14 read, played side by side once.</summary>
        public sealed class WonLevels
        {
            /// <summary>Level 11 (index 10): gallops and skulls, a darts wave, a bomb wave, the giant behind the
            /// find-monster banner. Nothing is done against the gallops: one reaches the bottom. Ends with Next.</summary>
            public readonly GameRun Level11 = OnLevel(10);

            /// <summary>Level 2 (index 1): the click QTE, two skulls, then the bomb is cut (it hurts the hero).
            /// Ends with Replay.</summary>
            public readonly GameRun Level2 = OnLevel(1);

            public WonLevels()
            {
                var level11 = new Script()
                    .At(1.2, "tree World")
                    // The gallops reach the bottom line at about 7.9 s: the bullet time locks the touch, this tap is ignored.
                    .At(8.5, "touch 540 1500").At(8.6, "tree UI/BattleView(Clone)")
                    .At(10.0, "tree UI/BattleView(Clone)")
                    // Then two skulls from (-250, 700) and (250, 700).
                    .At(11.2, "touch 290 1510").At(12.2, "touch 790 1560").At(12.3, "tree UI/BattleView(Clone)")
                    // Darts wave: three skulls at y 800, one dart at each.
                    .At(15.0, "tree World")
                    .At(16.0, "touch 240 1730", "touch 540 1730", "touch 840 1730").At(16.4, "tree World")
                    // Bomb wave: the skulls at (0, 850) and (200, 700) cut in a row; the bomb is left alone.
                    .At(20.3, "touch 540 1460").At(20.9, "touch 740 1540").At(21.0, "tree UI/BattleView(Clone)")
                    .At(22.5, "tree UI/BattleView(Clone)")
                    // The giant's banner, then three cuts through the giant.
                    .At(24.5, "tree UI")
                    .At(26.8, "touch 540 1636").At(27.3, "touch 540 1596").At(27.8, "touch 540 1556").At(28.2, "tree World")
                    // Next before the souls are counted does nothing.
                    .At(31.0, "click SettlementSucDialog(Clone)/btnNext", "tree UI/SettlementSucDialog(Clone)")
                    // The ad button tapped twice: the souls are doubled once, by the watched ad.
                    .At(33.5, "tree UI/SettlementSucDialog(Clone)", "click SettlementSucDialog(Clone)/btnAd", "click SettlementSucDialog(Clone)/btnAd",
                        "click SettlementSucDialog(Clone)/btnNext")
                    .At(36.0, "tree UI");

                var level2 = new Script()
                    .At(1.8, "touch 540 1260")
                    .At(4.33, "click sprSkull", "click sprSkull(Clone)", "click sprSkull(Clone)", "click sprSkull(Clone)")
                    .Add(Enumerable.Repeat("click sprSkull(Clone)(Clone)", 9).ToArray())
                    .At(4.65, "touch 240 1700")
                    .At(7.68, "touch 290 1560").At(8.52, "touch 790 1560")
                    .At(12.45, "touch 340 1560").At(13.3, "tree UI/BattleView(Clone)")
                    // Replay before the souls are counted does nothing.
                    .At(14.6, "click SettlementSucDialog(Clone)/btnReplay", "tree UI/SettlementSucDialog(Clone)")
                    .At(16.8, "click SettlementSucDialog(Clone)/btnReplay").At(17.0, "tree UI").At(18.5, "tree World");

                Play((Level11, level11.Lines), (Level2, level2.Lines));
            }
        }

        [Fact]
        public void Job5_TheAdGrantsAShieldThatAbsorbsOneHit()
        {
            // Role 2's trial has ended: the battle takes the owned role 1.
            var run = OnLevel(10, trialEnd: 1).Play(new Script(lockedFirst: true, start: "btnAd")
                .Add("wait 0.1", "tree UI/StartDialog(Clone)", "click btnStart")
                .At(0.1, "tree UI/BattleView(Clone)")
                // The gallops reach the bottom line at about 7.9 s and hit the hero at about 9.4 s.
                .At(10.0, "tree UI/BattleView(Clone)", "tree World").Lines);

            var pieces = GameRun.Pieces(run.Out);
            Assert.Equal("tree: no active object UI/StartDialog(Clone)\n", pieces[0]);
            var dialog = GameRun.Pieces(run.Out, "StartDialog(Clone)").Single();
            Assert.Matches("^StartDialog\\(Clone\\)\n  textLevel \"第11关\"\n  monsterPortrait\n    portrait10\n  btnStart \\[button\\]\n", dialog);
            Assert.DoesNotContain("btnAd", dialog);
            Assert.DoesNotContain("btnStartGray", dialog);
            Assert.Contains("SDK 请求激励视频: 广告已播放并看完", run.Log);
            Assert.Contains("rewardAdEvent {\"scene\":\"start\",\"op\":\"done\"", run.Log);

            var hud = GameRun.Pieces(run.Out, "BattleView(Clone)");
            Assert.Contains("  sprShield\n", hud[0]);
            Assert.DoesNotContain("sprHeart", hud[0]);
            Assert.Contains("  Hero1(Clone)\n", GameRun.Pieces(run.Out, "World")[0]);
            Assert.Contains("ScenePlayer:BeAttacked", run.Log);
            Assert.Contains("  sprHeartFull\n", hud[1]);
            Assert.DoesNotContain("sprHeartHalf", hud[1]);
            Assert.DoesNotContain("sprShield", hud[1]);
            Assert.DoesNotContain("ScenePlayer:OnDie", run.Log);
            Assert.DoesNotContain("Exception:", run.Log);
        }

        [Fact]
        public void Job6_ANormalLevelIsFoughtWaveByWaveAndWon()
        {
            var run = won.Level11;
            var log = run.Log;
            Assert.Matches("waveChange spine 4_0\n(.*\n)*waveChange spine 4_1\n(.*\n)*waveChange spine 4_2\n(.*\n)*waveChange spine 4_3\n(.*\n)*GameManager:OnGameSuccess", log);
            Assert.Equal(2, GameRun.Count(GameRun.Pieces(run.Out, "World")[0], "  SummonCircleSmall(Clone)\n"));
            Assert.Equal(2, GameRun.Count(log, "Gallop(Clone) animator run"));

            // A gallop reaches the bottom: bullet time (touch locked, the tap ignored), half a heart, the screen cleared.
            var hud = GameRun.Pieces(run.Out, "BattleView(Clone)");
            Assert.Contains("  sprHeartFull\n", hud[0]);
            Assert.DoesNotContain("sprHeartHalf", hud[0]);
            Assert.DoesNotContain("sliderHp", hud[0]);
            Assert.Contains("  sprHeartHalf\n", hud[1]);
            Assert.DoesNotContain("sprHeartFull", hud[1]);
            var locked = Between(log, "GameManager:OnTouchLimit", "GameManager:OnReleaseTouchLimit");
            Assert.Contains("ScenePlayer:BeAttacked\nGameManager:OnClearScreenEnemy", locked);
            Assert.DoesNotContain("AttackEnter", locked);

            // Taps cut the skulls: souls go up, the emptied group shows "perfect", a kill in a row "X2".
            Assert.Equal(2, GameRun.Count(Between(log, "GameManager:OnReleaseTouchLimit", "waveChange spine 4_1"), "Skull(Clone) animator death"));
            Assert.Contains("perfectKill(Clone)", hud[2]);
            Assert.True(Souls(hud[2]) > Souls(hud[1]) && Souls(hud[1]) > 0);
            Assert.Contains("    Text \"X2\"\n", hud[3]);
            // The bomb left alone blows itself up once the skulls are gone, hurting nobody; after the darts wave
            // that group cut down in one streak is still perfect (its bonus souls paid).
            var bombWave = Between(log, "waveChange spine 4_2", "waveChange spine 4_3");
            Assert.Contains("BombSkull(Clone) animator death\nGameManager:AddFbSoul\nGameManager:AddFbSoul\n", bombWave);
            Assert.DoesNotContain("BeAttacked", bombWave);
            Assert.True(Souls(hud[4]) > Souls(hud[3]));
            // The giant takes three cuts and the hero's kill animation.
            Assert.Contains("ScenePlayer:PlayKillAnimation", log);
            Assert.Contains("SettlementSucDialog(Clone)", run.Out);
            Assert.DoesNotContain("Exception:", log);
        }

        [Fact]
        public void Job7_ADartsWaveIsClearedWithDarts()
        {
            var run = won.Level11;
            var dartsWave = Between(run.Log, "waveChange spine 4_1", "waveChange spine 4_2");
            Assert.Matches("ScenePlayer:MoveToShootPoint\n(.*\n)*spine spine appear\n(.*\n)*GameManager:CreateEnemy\n(.*\n)*spine spine continued", dartsWave);
            var world = GameRun.Pieces(run.Out, "World");
            Assert.Contains("  DartsTime(Clone)\n    spine\n", world[1]);
            Assert.Equal(3, GameRun.Count(world[2], "  Skull(Clone)\n"));
            Assert.Equal(3, GameRun.Count(world[2], "  Kunai(Clone)\n"));
            Assert.Equal(3, GameRun.Count(dartsWave, "ScenePlayer:ShootToPoint"));
            Assert.Equal(3, GameRun.Count(dartsWave, "Skull(Clone) animator death"));
            Assert.DoesNotContain("AttackEnter", dartsWave);
            // The next wave is cut with the sword again.
            Assert.Contains("ScenePlayer:AttackEnter", Between(run.Log, "waveChange spine 4_2", "waveChange spine 4_3"));
        }

        [Fact]
        public void Job11_TheFindMonsterBannerShowsThenTheWaveStarts()
        {
            var run = won.Level11;
            var banner = GameRun.Pieces(run.Out, "UI")[0];
            Assert.Matches("  FindMonsterDialog\\(Clone\\)\n    spine\n    image\n", banner);
            var wave = Between(run.Log, "waveChange spine 4_3", "GameManager:OnGameSuccess");
            Assert.Matches("spine spine ChuXian\n(.*\n)*spine spine XiaoShi\n(.*\n)*GameManager:InitWave\n(.*\n)*Giant\\(Clone\\) animator stand", wave);
            var world = GameRun.Pieces(run.Out, "World")[3];
            Assert.Contains("  Giant(Clone)\n", world);
            Assert.Equal(3, GameRun.Count(wave, "SceneEnemy:BeAttackByPlayer"));
        }

        [Fact]
        public void Job14_AWonLevelCountsSoulsSavesStarsAndGoesOn()
        {
            var run = won.Level11;
            var dialogs = GameRun.Pieces(run.Out, "SettlementSucDialog(Clone)");
            // Hit once (no heart dart), the soul bar full: two stars.
            Assert.Contains("  sprSoul\n", dialogs[0]);
            Assert.Contains("  sprHeartNot\n", dialogs[0]);
            // Next was tapped before the count-up ended: still here, now counted.
            var counted = Regex.Match(dialogs[1], "textScore \"(\\d+)\"\n  textBestScore \"(\\d+)\"");
            Assert.True(counted.Success, dialogs[1]);
            int souls = int.Parse(counted.Groups[1].Value);
            Assert.True(souls > 10);
            Assert.Equal(souls, int.Parse(counted.Groups[2].Value));
            Assert.Contains("  sprRefreshRecord\n", dialogs[1]);
            Assert.Contains("rewardAdEvent {\"scene\":\"resultDouble\",\"op\":\"done\"", run.Log);

            // Next: the map scrolls and opens the next level's StartDialog by itself.
            var map = GameRun.Pieces(run.Out, "UI").Last();
            Assert.Matches("^UI\n  LevelSelectView\\(Clone\\)\n(.*\n)*  MainNavigateView\\(Clone\\)\n(.*\n)*  StartDialog\\(Clone\\)\n    textLevel \"第12关\"\n", map);
            Assert.Contains($"txtSoulNum \"{2 * souls}\"", map);
            Assert.Contains("GameManager:LevelScrollComplete", run.Log);
            var save = JsonConvert.DeserializeObject<StorageData>(run.Save);
            Assert.Equal((11, 10, 2, souls, 2f * souls), (save.CurrentLevel, save.LastestLevel, save.LevelStars[10], save.BestScores[10], save.SoulCoin));
            // Its perfect clears count for the perfect-clear achievement, though the collection was never opened.
            Assert.True(save.AchieveStateInfos[4].currentNum > 0);
            Assert.DoesNotContain("Exception:", run.Log);

            // Level 2: won after the bomb hurt the hero; Replay (once the souls are counted) starts it again.
            var replay = won.Level2;
            Assert.Contains("  sprHeartHalf\n", GameRun.Pieces(replay.Out, "BattleView(Clone)")[0]);
            Assert.Contains("btnReplay [button]", GameRun.Pieces(replay.Out, "SettlementSucDialog(Clone)")[0]);
            var again = GameRun.Pieces(replay.Out, "UI").Last();
            Assert.DoesNotContain("SettlementSucDialog", again);
            Assert.Contains("  BattleView(Clone)\n", again);
            Assert.Contains("  Hero1(Clone)\n", GameRun.Pieces(replay.Out, "World").Last());
            Assert.Equal(2, GameRun.Count(replay.Log, "waveChange spine 3_0"));
            Assert.Equal(1, GameRun.Count(Between(replay.Log, "GameManager:OnGameSuccess", "GameManager:ReplayGame"), "GameManager:AddFbSoulCoin"));
            var saved = JsonConvert.DeserializeObject<StorageData>(replay.Save);
            Assert.Equal((1, 2), (saved.LastestLevel, saved.LevelStars[1]));
            Assert.DoesNotContain("Exception:", replay.Log);
        }

        [Fact]
        public void Job8_TheFiveQteGamesAreWonByPlayingAndATimeOutHealsTheEnemy()
        {
            // Levels 1..5 (0-based, 第2关..第6关) each open their QTE when the first cut hits the elite skull at (0, 700).
            var click = OnLevel(1); // left to time out first (20 s), then hit again and won by tapping all 13 skulls
            var cut = OnLevel(2);   // swipes right, up, left, down in turn: the wrong ones do nothing
            var darts = OnLevel(3); // each dart thrown at the skull; empty spots throw nothing
            var slide = OnLevel(4); // the giant first, then taps: only those with the arrow in the middle count
            var num = OnLevel(5);   // the four buttons in turn: a wrong number shuffles and starts again

            var clickLines = new Script(lockedFirst: true).At(1.8, "touch 540 1260").At(4.0, "tree UI/QteGameClickView(Clone)")
                // The countdown ticks once a frame: about 22 s at 60 frames a second.
                .At(29.0, "tree UI", "tree World", "touch 540 1260").At(31.6, "tree UI/QteGameClickView(Clone)")
                .At(31.7, "click sprSkull", "click sprSkull(Clone)", "click sprSkull(Clone)", "click sprSkull(Clone)")
                .Add(Enumerable.Repeat("click sprSkull(Clone)(Clone)", 9).ToArray())
                .At(32.0, "tree UI", "tree World");

            // The QTE opens at about 2.2 s; its title and fade take 2 s more before it takes input.
            var cutLines = new Script().At(1.8, "touch 540 1260").At(5.0, "tree UI/QteGameCutView(Clone)");
            var swipes = new[] { "swipe 540 700 840 700 2", "swipe 540 700 540 1000 2", "swipe 540 700 240 700 2", "swipe 540 1000 540 700 2" };
            for (int i = 0; i < 24; i++) cutLines.At(5.1 + 0.1 * i, swipes[i % 4]);
            cutLines.At(7.7, "tree UI", "tree World");

            // Darts lie at (-300, -400), (300, -400), (-300, -700) first, then at any of six spots; the skull is at (0, 400).
            // The title is tapped before it would start the game by itself.
            var dartsLines = new Script().At(1.8, "touch 540 1260").At(2.6, "click QteGameDartsView(Clone)/sprTitle")
                .At(5.0, "tree UI/QteGameDartsView(Clone)")
                .At(5.1, "swipe 240 560 300 720 2").At(5.3, "swipe 840 560 780 720 2").At(5.5, "swipe 240 260 282 414 2");
            var throws = new[] { "240 560 300 720", "540 560 540 720", "840 560 780 720", "240 260 282 414", "540 260 540 420", "840 260 798 414" };
            for (int i = 0; i < 18; i++) dartsLines.At(5.8 + 0.2 * i, "swipe " + throws[i % 6] + " 2");
            dartsLines.At(9.7, "tree UI", "tree World");

            var slideLines = new Script().At(3.9, "touch 540 1636").At(4.4, "touch 540 1596").At(4.9, "touch 540 1556")
                .At(10.0, "touch 540 1260").At(10.9, "tree UI/QteGameSlideView(Clone)");
            // A tap every 0.1 s from before the arrow moves: it passes the middle once a second.
            for (int i = 0; i < 45; i++) slideLines.At(11.0 + 0.1 * i, "touch 540 300");
            slideLines.At(16.0, "tree UI", "tree World");

            var numLines = new Script().At(1.8, "touch 540 1260").At(5.0, "tree UI/QteGameNumView(Clone)");
            for (int i = 0; i < 250; i++) numLines.Add("click btnList0", "click btnList1", "click btnList2", "click btnList3", "wait 0.02");
            numLines.Add("tree UI", "tree World");

            Play((click, clickLines.Lines), (cut, cutLines.Lines), (darts, dartsLines.Lines), (slide, slideLines.Lines), (num, numLines.Lines));

            foreach (var (run, view) in new[] { (click, "QteGameClickView"), (cut, "QteGameCutView"), (darts, "QteGameDartsView"),
                         (slide, "QteGameSlideView"), (num, "QteGameNumView") })
            {
                var open = GameRun.Pieces(run.Out, view + "(Clone)")[0];
                Assert.Matches("  sprMask( \\[fill 0\\.9\\d+\\])?\n  sliderHp \\[slider 1\\]\n", open);
                // Won: the view is gone, the game resumed, the elite skull killed by it (its 3 souls counted).
                var ui = GameRun.Pieces(run.Out, "UI").Last();
                Assert.DoesNotContain(view, ui);
                Assert.Matches("GameManager:OnGameResume\nQteSkull\\(Clone\\) animator death\n", run.Log);
                Assert.Contains("GameManager:OnGamePause", run.Log);
                Assert.DoesNotContain("Exception:", run.Log);
            }
            Assert.Contains("Sound audio ClickButtonOther", slide.Log);
            Assert.Equal("tree: no active object UI/StartDialog(Clone)\n", GameRun.Pieces(click.Out)[0]);
            Assert.Contains("    Text \"", GameRun.Pieces(num.Out, "QteGameNumView(Clone)")[0]);
            Assert.Contains("  sprArrow\n", GameRun.Pieces(cut.Out, "QteGameCutView(Clone)")[0]);
            Assert.Equal(3, GameRun.Count(GameRun.Pieces(darts.Out, "QteGameDartsView(Clone)")[0], "sprKunai(Clone)"));
            Assert.Equal(1, GameRun.Count(darts.Log, "Sound audio QteCountdown"));

            // Timed out: the view closed by itself with the elite skull alive and healed, so the next cut opens it again.
            Assert.DoesNotContain("QteGameClickView", GameRun.Pieces(click.Out, "UI")[0]);
            Assert.Contains("  QteSkull(Clone)\n", GameRun.Pieces(click.Out, "World")[0]);
            Assert.Equal(2, GameRun.Pieces(click.Out, "QteGameClickView(Clone)").Count);
            Assert.Equal(2, GameRun.Count(click.Log, "GameManager:OnGameResume"));
            Assert.Single(Regex.Matches(click.Log, "QteSkull\\(Clone\\) animator death"));
        }

        [Fact]
        public void Job12_ThePauseMenuStopsTheGameAndLeadsHomeOrReplays()
        {
            // Role 2 is on a running trial: it fights instead of the owned role 1.
            var run = OnLevel(6, trialEnd: 9999999999999).Play(new Script(lockedFirst: true)
                // Paused while the summon circles show: no skull comes until the game goes on.
                .At(1.15, "click btnSet").At(1.2, "tree UI/BattleView(Clone)")
                .At(2.7, "tree World", "click btnMusic", "click btnVoice").At(2.85, "tree UI/BattleView(Clone)")
                .At(2.9, "click btnSet").At(3.7, "tree World")
                // Paused in the middle of a slide; btnPause goes on.
                .At(3.8, "touch 540 1500").At(3.85, "click btnSet").At(4.85, "click btnPause")
                .At(5.6, "click btnSet", "click BattleView(Clone)/btnReplay").At(7.2, "tree")
                // The replayed wave's two skulls, cut in one streak: "perfect".
                .At(7.6, "touch 290 1600").At(8.1, "touch 790 1560").At(8.3, "tree UI/BattleView(Clone)")
                // Home while the skulls' soul coins fly (from 1 s after each kill): they go with the hero.
                .At(9.3, "click btnSet", "click BattleView(Clone)/btnHome").At(10.3, "tree UI").Lines);

            var hud = GameRun.Pieces(run.Out, "BattleView(Clone)");
            Assert.Matches("^BattleView\\(Clone\\)\n  btnPause \\[button\\]\n", hud[0]);
            Assert.DoesNotContain("Close", hud[0]);
            Assert.Contains("  btnMusic [button]\n  btnMusicClose\n  btnVoice [button]\n  btnVoiceClose\n", hud[1]);
            Assert.Matches("Music audio mute on\nSound audio mute on\nRoleSound audio mute on\n(.*\n)*Sound audio RoleSlide \\(muted\\)", run.Log);

            var world = GameRun.Pieces(run.Out, "World");
            Assert.Equal(2, GameRun.Count(world[0], "SummonCircleSmall(Clone)"));
            Assert.DoesNotContain("Skull", world[0]);
            Assert.Equal(2, GameRun.Count(world[1], "  Skull(Clone)\n"));
            int resumed = run.Log.IndexOf("GameManager:OnGameResume", StringComparison.Ordinal);
            Assert.True(run.Log.IndexOf("GameManager:OnGamePause", StringComparison.Ordinal) < resumed);
            Assert.True(run.Log.IndexOf("Skull(Clone) animator stand", StringComparison.Ordinal) > resumed);
            // The tapped slide ends only after the game goes on.
            var slide = Between(run.Log, "ScenePlayer:MoveToPoint", "ScenePlayer:MoveComplete", resumed);
            Assert.Matches("GameManager:OnGamePause\n(.*\n)*GameManager:OnGameResume\n", slide);

            // Replay: the level starts over (intro, hero, full hearts); Home: the map.
            Assert.Matches("GameManager:ReplayGame\n(.*\n)*GameManager:OnGameStart\n(.*\n)*waveChange spine 4_0\n(.*\n)*GameManager:CreateHero", run.Log);
            var replayed = GameRun.Pieces(run.Out, "Canvas")[0];
            Assert.Contains("  BattleView(Clone)\n", replayed);
            Assert.Contains("    Hero2(Clone)\n", replayed);
            Assert.Contains("  perfectKill(Clone)\n", hud[2]);
            Assert.Contains("levelEvent {\"op\":\"refresh\"", run.Log);
            Assert.Matches("^UI\n  LevelSelectView\\(Clone\\)\n(.*\n)*  MainNavigateView\\(Clone\\)\n", GameRun.Pieces(run.Out, "UI").Last());
            Assert.DoesNotContain("BattleView", GameRun.Pieces(run.Out, "UI").Last());
            Assert.Contains("GameManager:ReturnMenu", run.Log);
            Assert.DoesNotContain("Exception:", run.Log);
        }

        [Fact]
        public void Job13_ALostLevelOffersOneAdReviveReplayAndHome()
        {
            // Level 9 (index 8): of the first two skulls one is cut, the other reaches the bottom line (half a heart; a tap in the
            // bullet time is ignored); in the next wave the bomb is cut and its blast takes the last half.
            Script Dying() => new Script()
                .At(2.0, "touch 290 1600").At(12.0, "tree UI/BattleView(Clone)").At(13.0, "touch 540 1260")
                .At(13.2, "tree UI/BattleView(Clone)").At(16.1, "touch 340 1640").At(17.0, "tree UI");
            // Level 11 (index 10): a gallop takes half a heart, the two skulls left alone the rest; the fail dialog comes at
            // about 23.5 s and the ad revives.
            Script Revived() => new Script()
                .At(8.5, "touch 540 1500").At(24.5, "tree UI", "click SettlementFailDialog(Clone)/btnAd").At(24.8, "tree UI/BattleView(Clone)");
            var best = GameRun.PastTheGuide(8, 7);
            best.BestScores[8] = 999;
            var revive = OnLevel(10);
            var again = OnLevel(10);
            var replay = new GameRun().WithSave(best);
            var home = OnLevel(8);
            Play((revive, Revived()
                    // The revived hero plays on as in the won level 11 (12.2 s later): darts, the bomb wave, the giant.
                    .At(28.2, "touch 240 1730", "touch 540 1730", "touch 840 1730").At(32.5, "touch 540 1460").At(33.1, "touch 740 1540")
                    .At(39.0, "touch 540 1636").At(39.5, "touch 540 1596").At(40.0, "touch 540 1556").At(45.7, "tree UI").Lines),
                // Left alone after the revive: the darts wave takes half a heart, the bomb wave the rest.
                (again, Revived().At(57.0, "tree UI").Lines),
                (replay, Dying().At(18.3, "tree UI/SettlementFailDialog(Clone)")
                    .At(19.0, "tree UI/SettlementFailDialog(Clone)", "click SettlementFailDialog(Clone)/btnReplay").At(19.2, "tree UI").At(20.7, "tree World").Lines),
                (home, Dying().At(19.0, "tree UI", "click SettlementFailDialog(Clone)/btnHome").At(20.0, "tree UI").Lines));

            foreach (var run in new[] { replay, home })
            {
                var hud = GameRun.Pieces(run.Out, "BattleView(Clone)");
                Assert.Contains("  sprHeartFull\n", hud[0]);
                Assert.Contains("  sprHeartHalf\n", hud[1]);
                Assert.DoesNotContain("AttackEnter", Between(run.Log, "GameManager:OnTouchLimit", "GameManager:OnReleaseTouchLimit"));
                Assert.Matches("ScenePlayer:OnDie\nGameManager:OnPlayerDead\nGameManager:OnGameFail\n", run.Log);
                // The fail dialog comes a second later, pauses the game and counts the souls up to the best score.
                Assert.DoesNotContain("SettlementFailDialog", GameRun.Pieces(run.Out, "UI")[0]);
                Assert.Matches("GameManager:OnGameFail\n(.*\n)*GameManager:OnGamePause\n(.*\n)*.*\"scene\":\"resultLose\"", run.Log);
                Assert.DoesNotContain("Exception:", run.Log);
            }

            // A new best: the record badge, and the best score kept in the save after Home.
            var failed = GameRun.Pieces(home.Out, "UI")[1];
            var score = Regex.Match(failed, "  SettlementFailDialog\\(Clone\\)\n    sprRefreshRecord\n    sprDartsOne\n    textScore \"(\\d+)\"\n    textBestScore \"(\\d+)\"\n");
            Assert.True(score.Success, failed);
            Assert.True(int.Parse(score.Groups[1].Value) > 0);
            Assert.Equal(score.Groups[1].Value, score.Groups[2].Value);
            Assert.Contains("    btnAd [button]\n    btnReplay [button]\n    btnHome [button]\n", failed);
            Assert.Equal(int.Parse(score.Groups[1].Value), JsonConvert.DeserializeObject<StorageData>(home.Save).BestScores[8]);
            // Below the best: no badge, neither while counting nor after.
            var counting = GameRun.Pieces(replay.Out, "SettlementFailDialog(Clone)");
            Assert.Contains("  textBestScore \"\"\n", counting[0]);
            Assert.Contains("  textBestScore \"999\"\n", counting[1]);
            Assert.All(counting, dialog => Assert.DoesNotContain("sprRefreshRecord", dialog));

            // The ad revives with full hearts: the dialog goes, the game resumes, taps throw darts and cut, the level is won.
            foreach (var run in new[] { revive, again })
            {
                Assert.Contains("    btnAd [button]\n", GameRun.Pieces(run.Out, "UI")[0]);
                Assert.Contains("rewardAdEvent {\"scene\":\"rebirth\",\"op\":\"done\"", run.Log);
                Assert.Matches("GameManager:ReviveRole\nGameManager:OnRoleRevive\n(.*\n)*GameManager:OnGameResume\n", run.Log);
                var revived = GameRun.Pieces(run.Out, "BattleView(Clone)")[0];
                Assert.Contains("  sprHeartFull\n", revived);
                Assert.DoesNotContain("sprHeartHalf", revived);
                Assert.DoesNotContain("Exception:", run.Log);
            }
            var played = revive.Log.Substring(revive.Log.IndexOf("GameManager:ReviveRole", StringComparison.Ordinal));
            Assert.Equal(3, GameRun.Count(played, "ScenePlayer:ShootToPoint"));
            Assert.Contains("ScenePlayer:PlayKillAnimation", played);
            Assert.DoesNotContain("ScenePlayer:OnDie", played);
            Assert.Contains("SettlementSucDialog(Clone)", GameRun.Pieces(revive.Out, "UI").Last());
            // A second death in the same run: two hits after the revive, and no ad on the fail dialog.
            Assert.Equal(2, GameRun.Count(again.Log.Substring(again.Log.IndexOf("GameManager:ReviveRole", StringComparison.Ordinal)), "ScenePlayer:BeAttacked"));
            var second = GameRun.Pieces(again.Out, "UI").Last();
            Assert.Contains("  SettlementFailDialog(Clone)\n", second);
            Assert.DoesNotContain("btnAd", second);

            // Replay: the level again from its intro, hearts full, souls cleared.
            var restarted = GameRun.Pieces(replay.Out, "UI")[1];
            Assert.Contains("    txtSoulNum \"\"\n", restarted);
            Assert.Contains("    sprHeartFull\n", restarted);
            Assert.DoesNotContain("SettlementFailDialog", restarted);
            Assert.Equal(2, GameRun.Count(replay.Log, "waveChange spine 5_0"));
            Assert.Contains("  Hero1(Clone)\n", GameRun.Pieces(replay.Out, "World")[0]);

            // Home: the map.
            var map = GameRun.Pieces(home.Out, "UI")[2];
            Assert.Matches("^UI\n  LevelSelectView\\(Clone\\)\n(.*\n)*  MainNavigateView\\(Clone\\)\n", map);
            Assert.DoesNotContain("BattleView", map);
            Assert.Contains("GameManager:ReturnMenu", home.Log);
        }
    }
}
