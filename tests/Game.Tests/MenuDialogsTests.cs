/*
 * Drives the built player through the main menu's dialogs and checks what it prints, logs and
 * saves. Each test in MenuDialogsTests writes a past-the-tutorial save through WithSave, plays a
 * script that begins with ToMap, then asserts on the `tree` dumps in Out, the lines in Log and the
 * save file left in DataPath. Dumps are picked apart by splitting Out on a root line, by Last for
 * an object's final dump, or by GameRun.Pieces. MenuDialogsToastTests instead runs SysInfoCtrl in
 * process, feeding OnUpdate clock values by hand and reading DOTween's playing tweens to see which
 * toasts are flying.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's dialogs, played from the map: collection, item popup, daily sign-in, debug panel.</summary>
    public class MenuDialogsTests
    {
        /// <summary>A save past the tutorial (so the title leads to the map), with the given changes.</summary>
        private static GameRun WithSave(string soul, string moon, string extra = "", string stars = "\"0\":3") => new GameRun().WithSave(
            "{\"CurrentLevel\":1,\"LastestLevel\":1,\"GuideComplete\":true,\"CurrentRoleId\":1,\"CollectRoleInfos\":[1]," +
            "\"LevelStars\":{" + stars + "},\"SoulCoin\":" + soul + ",\"MoonCoin\":" + moon + extra + "}");

        /// <summary>What the last `tree` of that object printed.</summary>
        private static string Last(string output, string root) => output.Substring(output.LastIndexOf(root + "\n"));

        /// <summary>
        /// With GuideComplete in the save, btnNext on the title leads to the map; the wait gives
        /// the view time before the next command.
        /// </summary>
        private static readonly string[] ToMap = { "click btnNext", "wait 0.5" };

        /// <summary>
        /// Each tab is dumped once in click order, so splitting Out on the dialog's root gives
        /// trees[1] roles, [2] monsters, [3] effects and [4] achievements.
        /// </summary>
        [Fact]
        public void CollectionShowsFourTabsAndPaysAFinishedAchievement()
        {
            // Chapter 1 (levels 0-15) all at 3 stars; chapter 2 (16-29) at 3 stars but for level 29, not played.
            var stars = string.Join(",", Enumerable.Range(0, 29).Select(level => $"\"{level}\":3"));
            // Role 2 is on trial with an expiry far ahead, monster 1001 is met, and achievements 1
            // and 2 have counts but are not yet obtained.
            var run = WithSave("100", "25",
                ",\"CurrentTrialRoleId\":2,\"TrialRoleSkins\":{\"2\":9999999999999},\"CollectMonsterInfos\":[1001]," +
                "\"AchieveStateInfos\":{\"1\":{\"id\":1,\"currentNum\":20,\"obtain\":false},\"2\":{\"id\":2,\"currentNum\":10,\"obtain\":false}}", stars);
            // itemBg is clicked twice, and itemBg#5 twice, to show a reward pays once; the
            // achievement tab is reopened so its dump reflects the claims.
            run.Play(ToMap.Concat(new[]
            {
                "click btnCollect", "wait 0.4", "tree CollectDialog(Clone)",
                "click btnMonster", "wait 0.4", "tree CollectDialog(Clone)",
                "click content/CollectItemMonster(Clone)", "wait 0.1", "tree PopupDialog(Clone)", "click PopupDialog(Clone)/btnClose",
                "click btnEffect", "wait 0.4", "tree CollectDialog(Clone)",
                "click btnAchievement", "wait 0.4",
                "click CollectItemAch(Clone)/itemBg", "click CollectItemAch(Clone)/itemBg", "click CollectItemAch(Clone)/itemBg#2",
                "click CollectItemAch(Clone)/itemBg#5", "click CollectItemAch(Clone)/itemBg#5", "click CollectItemAch(Clone)/itemBg#6",
                "click btnAchievement", "wait 0.4", "tree CollectDialog(Clone)", "tree MainNavigateView(Clone)/txtMoonCoinNum",
            }).ToArray());
            // Piece 0 is all output before the first dump; the monster popup's dump ends up inside
            // trees[2] and the map's coin counter inside trees[4].
            var trees = run.Out.Split("CollectDialog(Clone)\n");

            // Roles: 1 of 3 owned; the trial role leads as current, the owned one is unlocked, the third is for sale.
            Assert.Contains("textTitle \"人物收集\"\n  slider [slider 0.333]\n  textSliderNum \"33\"\n  txtSoulNum \"100\"\n  txtMoonCoinNum \"25\"", trees[1]);
            // The eight-space indent puts these markers under one item: the trial role carries
            // both sprCurrent and sprTrial.
            Assert.Contains("CollectItemRole(Clone) [button]\n        sprCurrent\n        sprTrial\n", trees[1]);
            Assert.Contains("CollectItemRole(Clone) [button]\n        sprUnlock\n", trees[1]);
            // The third role is locked and priced at 20 moon coins.
            Assert.Contains("sprLock\n        btnBuyMoon [button]\n          textPriceMoon \"20\"", trees[1]);
            // Monsters: 1 of 13 met, and the met one opens its popup.
            Assert.Contains("textTitle \"怪物收集\"\n  slider [slider 0.077]\n  textSliderNum \"7\"", trees[2]);
            // Last returns the text from the final PopupDialog dump to the end of the output.
            Assert.Contains("textName \"骷髅\"", Last(run.Out, "PopupDialog(Clone)"));
            // Effects: none owned, each locked with its price.
            Assert.Contains("textTitle \"特效收集\"\n  slider [slider 0]\n  textSliderNum \"0\"", trees[3]);
            // Splitting yields one more piece than there are matches, so this counts four locked
            // effects.
            Assert.Equal(4, trees[3].Split("sprLock").Length - 1);
            Assert.Contains("btnBuySoul [button]\n          textPriceSoul \"20\"", trees[3]);
            // Achievements: the two finished ones (the second reached as itemBg#2) pay 10 and 5 moon coins once, the full
            // chapter its 30 once, the chapter with a level not played nothing; 3 of 7 obtained.
            Assert.Contains("textCoin \"X10\"\n        textContent \"击杀20只怪物\"\n        textProgress \"20/20\"", trees[4]);
            // Chapter 1 is levels 0-15: 16 levels at 3 stars is 48/48.
            Assert.Contains("textContent \"第一章全部满星\"\n        textProgress \"48/48\"", trees[4]);
            // Range(0, 29) stops at level 28, so chapter 2 has 13 of its 14 levels at 3 stars:
            // 39/42.
            Assert.Contains("textContent \"第二章全部满星\"\n        textProgress \"39/42\"", trees[4]);
            // Three of seven obtained is 0.4286, shown as 0.429 and 42; moon coins are 25 + 10 + 5
            // + 30 = 70.
            Assert.Contains("textTitle \"成就收集\"\n  slider [slider 0.429]\n  textSliderNum \"42\"\n  txtSoulNum \"100\"\n  txtMoonCoinNum \"70\"", trees[4]);
            // The map's counter, dumped last, agrees with the dialog's 70.
            Assert.EndsWith("txtMoonCoinNum \"70\"\n", run.Out);
            // Achievements 1, 2 and 5 are saved as obtained, while 6 (the unfinished chapter)
            // stays unobtained.
            Assert.Contains("\"1\":{\"id\":1,\"currentNum\":20,\"obtain\":true}", run.Save);
            Assert.Contains("\"2\":{\"id\":2,\"currentNum\":10,\"obtain\":true}", run.Save);
            Assert.Contains("\"5\":{\"id\":5,\"currentNum\":0,\"obtain\":true}", run.Save);
            Assert.Contains("\"6\":{\"id\":6,\"currentNum\":0,\"obtain\":false}", run.Save);
            Assert.DoesNotContain("Exception", run.Log);
        }

        /// <summary>
        /// Starts from 80 soul and 35 moon coins: roles 2 (50 soul) and 3 (20 moon) plus effects
        /// 201 (20 soul) and 202 (10 moon) leave 10 soul and 5 moon, too few for effect 203 at 30
        /// soul.
        /// </summary>
        [Fact]
        public void ItemPopupBuysEquipsAndGrantsATrialByAnAd()
        {
            var run = WithSave("80", "35");
            run.Play(ToMap.Concat(new[]
            {
                "click btnCollect", "wait 0.4",
                // Trial of role 3 by a rewarded ad (levels cleared: the SDK shows it).
                "click CollectItemRole(Clone)/btnBuyMoon", "click PopupDialog(Clone)/btnTrial", "wait 0.2", "tree PopupDialog(Clone)",
                "click PopupDialog(Clone)/btnClose",
                // Role 2 for 50 soul: coin shower, its voice.
                "click CollectItemRole(Clone)/btnBuySoul", "click PopupDialog(Clone)/btnBuySoul", "wait 0.3",
                "tree PopupDialog(Clone)/effectNode", "click PopupDialog(Clone)/btnClose", "tree CollectDialog(Clone)/svCollect/content",
                // Role 3, still on trial, for 20 moon coins.
                "click CollectItemRole(Clone)/sprTrial", "click PopupDialog(Clone)/btnBuyMoon", "wait 0.3", "click PopupDialog(Clone)/btnClose",
                // Equip role 1 again.
                "click CollectItemRole(Clone)/sprUnlock", "click PopupDialog(Clone)/btnEquip", "wait 0.1",
                "tree CollectDialog(Clone)/svCollect/content",
                // Effects: 201 for 20 soul, 202 for 10 moon coins; 203 (30 soul) is then too dear.
                "click btnEffect", "wait 0.4",
                "click CollectItemEffect(Clone)/btnBuySoul", "click PopupDialog(Clone)/btnBuySoul", "wait 0.3", "click PopupDialog(Clone)/btnClose",
                "click CollectItemEffect(Clone)/btnBuyMoon", "click PopupDialog(Clone)/btnBuyMoon", "wait 0.3", "click PopupDialog(Clone)/btnClose",
                "click CollectItemEffect(Clone)/btnBuySoul", "wait 0.1", "tree PopupDialog(Clone)",
            }).ToArray());

            // Only the output before the first effectNode dump is searched, which holds the trial
            // popup's dump.
            string trial = run.Out.Substring(0, run.Out.IndexOf("effectNode\n"));
            // A countdown just under 24 hours; the last seconds digit is left open since time
            // passes before the dump.
            Assert.Contains("btnTrial [button]\n    textTrial \"23:59:5", trial);
            Assert.Contains("SDK 请求激励视频: 广告已播放并看完", run.Log);
            Assert.Contains("\"scene\":\"tryHero\",\"op\":\"done\"", run.Log);
            // The soul purchase spawns a coin effect under the popup's effectNode.
            Assert.Contains("effectNode\n  effectCoin(Clone)\n", run.Out);
            // Splitting on the voice line counts exactly two role voices in the log.
            Assert.Equal(2, run.Log.Split("RoleSound audio hero_").Length - 1);
            // Bought role 2 is equipped (its trial over, role 3 keeps its own trial).
            Assert.Contains("content\n  CollectItemRole(Clone) [button]\n    sprCurrent\n    imageItem\n  CollectItemRole(Clone) [button]\n    sprUnlock\n" +
                            "    imageItem\n  CollectItemRole(Clone) [button]\n    sprUnlock\n    sprTrial\n    imageItem\n", run.Out);
            // In these events costMoney carries the soul price and costStar the moon-coin price.
            Assert.Contains("heroEvent {\"name\":\"忍者\",\"costMoney\":50.0,\"costStar\":0.0", run.Log);
            Assert.Contains("heroEvent {\"name\":\"武僧\",\"costMoney\":0.0,\"costStar\":20.0", run.Log);
            Assert.Contains("effectEvent {\"name\":\"斩击\",\"costMoney\":20.0", run.Log);
            Assert.Contains("effectEvent {\"name\":\"火花\",\"costMoney\":0.0,\"costStar\":10.0", run.Log);
            // Role 1 equipped again leads as current; the two bought roles are unlocked.
            Assert.Contains("content\n  CollectItemRole(Clone) [button]\n    sprCurrent\n    imageItem\n  CollectItemRole(Clone) [button]\n    sprUnlock\n" +
                            "    imageItem\n  CollectItemRole(Clone) [button]\n    sprUnlock\n    imageItem\n", run.Out);
            // Too dear: OK instead of a buy button.
            string dear = Last(run.Out, "PopupDialog(Clone)");
            // Effect 203's popup offers btnOk and no buy button once the balance is too low.
            Assert.Contains("textName \"火焰\"", dear);
            Assert.Contains("btnOk [button]", dear);
            Assert.DoesNotContain("btnBuy", dear);
            // Buying role 3 while it was on trial clears CurrentTrialRoleId to 0; re-equipping
            // role 1 makes it current.
            Assert.Contains("\"CurrentRoleId\":1,\"CollectRoleInfos\":[1,2,3],\"CurrentTrialRoleId\":0", run.Save);
            // The last effect bought becomes CurrentHitEffect.
            Assert.Contains("\"CollectEffectInfos\":[201,202],\"CurrentHitEffect\":202", run.Save);
            Assert.Contains("\"SoulCoin\":10.0,\"MoonCoin\":5.0", run.Save);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void AnAdThatFailsShowsToastsThatFlyUpAndGrantsNothing()
        {
            var run = WithSave("80", "35");
            // With adfail on, three taps each fail; trees are then taken about 0.1 s, 0.6 s and
            // 2.1 s later.
            run.Play(ToMap.Concat(new[]
            {
                "click btnCollect", "wait 0.4", "click CollectItemRole(Clone)/btnBuyMoon", "adfail on",
                "click PopupDialog(Clone)/btnTrial", "click PopupDialog(Clone)/btnTrial", "click PopupDialog(Clone)/btnTrial",
                "wait 0.1", "tree UI", "wait 0.5", "tree UI", "wait 1.5", "tree UI", "tree PopupDialog(Clone)/btnTrial",
                "adfail off", "click PopupDialog(Clone)/btnTrial", "wait 0.2", "tree PopupDialog(Clone)/btnTrial",
            }).ToArray());

            // Three errors: their toasts come at most one per 150 ms, then fly up and go.
            var ui = GameRun.Pieces(run.Out, "UI");
            // After 0.1 s the 150 ms spacing lets at most one toast out.
            Assert.True(GameRun.Count(ui[0], "SysInfoNormal(Clone)") <= 1, ui[0]);
            Assert.Equal(3, GameRun.Count(ui[1], "SysInfoNormal(Clone)\n    textMsg \"广告准备中，请稍后再试\"\n"));
            // By 2.1 s every toast has flown up and gone.
            Assert.DoesNotContain("SysInfoNormal", ui[2]);
            // Each failed tap logs a cancelled trial with no fill.
            Assert.Equal(3, GameRun.Count(run.Log, "\"scene\":\"tryHero\",\"op\":\"cancel\",\"status\":\"no fill\""));
            // No trial for an error; with ads back on, the next one is watched and grants it.
            var trial = GameRun.Pieces(run.Out, "btnTrial [button]");
            // The first btnTrial dump still shows the untimed label, so no trial was granted.
            Assert.Equal("btnTrial [button]\n  textTrial \"试用\"\n", trial[0]);
            Assert.StartsWith("btnTrial [button]\n  textTrial \"23:59:5", trial[1]);
            Assert.Contains("SDK 请求激励视频: 广告已播放并看完", run.Log);
            // The save holds role 3 on trial after the successful ad.
            Assert.Contains("\"CurrentTrialRoleId\":3", run.Save);
            Assert.DoesNotContain("Exception", run.Log);
        }

        [Fact]
        public void SignInPaysTodayOnceAndKeepsTheDay()
        {
            // Starts with 25 moon coins so the day's reward of 10 shows as 35.
            var run = WithSave("0", "25");
            run.Play(ToMap.Concat(new[]
            {
                "click btnSign", "wait 0.4", "click dayNodes0/reward", "wait 0.1", "tree SignDialog(Clone)",
                "click dayNodes1/reward", "wait 0.1", "tree SignDialog(Clone)/txtMoonCoinNum", "tree MainNavigateView(Clone)/txtMoonCoinNum",
            }).ToArray());
            // Day 1 is claimed (mask, button off); day 2 is today with its button on, but a
            // same-day tap pays nothing.
            Assert.Contains("dayNodes0\n    itemBg\n    mask\n    day \"第1天\"\n    count \"X10\"\n    reward [button off]\n" +
                            "  dayNodes1\n    todayBg\n    day \"第2天\"\n    count \"X10\"\n    reward [button]\n", run.Out);
            Assert.Contains("txtMoonCoinNum \"35\"\n", run.Out);
            // The claim spawns a flying moon coin.
            Assert.Contains("\n  MoonCoin(Clone)\n", run.Out);
            Assert.Contains("今日已签到", run.Log);
            // The dialog and map counters both stay at 35 after the second tap.
            Assert.EndsWith("txtMoonCoinNum \"35\"\ntxtMoonCoinNum \"35\"\n", run.Out);

            // Playing again on the same GameRun reuses DataPath, so this run starts from the saved
            // sign-in; Out now holds only this run's output.
            run.Play(ToMap.Concat(new[] { "click btnSign", "wait 0.4", "click dayNodes1/reward", "wait 0.1", "tree SignDialog(Clone)" }).ToArray());
            Assert.Contains("dayNodes0\n    itemBg\n    mask\n", run.Out);
            Assert.Contains("dayNodes1\n    todayBg\n", run.Out);
            Assert.Contains("txtMoonCoinNum \"35\"\n", run.Out);
            Assert.Contains("今日已签到", run.Log);
            // SignDay 1 records one claimed day.
            Assert.Contains("\"SignDay\":1,", run.Save);
            Assert.Contains("\"MoonCoin\":35.0", run.Save);
        }

        [Fact]
        public void DebugPanelOpensOnRankMusicMusicRankAndChangesCoinsLevelsAdsAndSlowMotion()
        {
            var run = WithSave("100", "25");
            // This button order opens the debug panel; it is reused later to reopen it.
            string[] open = { "click btnRank", "click btnMusic", "click btnMusic", "click btnRank", "wait 0.4" };
            // Adds 50 soul, adds -10 moon, sets frame to 500, then toggles levels and ads.
            run.Play(ToMap.Concat(open).Concat(new[]
            {
                "tree DebugDialog(Clone)",
                "type inputSoul 50", "click btnSoul", "type inputMoon -10", "click btnMoon",
                "type inputFrame 500", "click btnFrame", "click btnLevel", "click btnAd", "wait 0.1",
                "tree DebugDialog(Clone)", "tree MainNavigateView(Clone)",
                // Ads off: the role trial is granted at once, with no ad.
                "click DebugDialog(Clone)/bg", "click btnCollect", "wait 0.4",
                "click CollectItemRole(Clone)/btnBuySoul", "click PopupDialog(Clone)/btnTrial", "wait 0.1", "tree PopupDialog(Clone)/btnTrial",
                "click PopupDialog(Clone)/btnClose",
            }).Concat(open).Concat(new[] { "click btnLevel", "click btnAd", "wait 0.1", "tree DebugDialog(Clone)" }).ToArray());

            // trees[1] is the panel before changes, [2] after the first toggles, [3] after the
            // second.
            var trees = run.Out.Split("DebugDialog(Clone)\n");
            Assert.Contains("textLevel \"开启所有关卡\"", trees[1]);
            Assert.Contains("textAd \"关闭广告\"", trees[1]);
            Assert.Contains("inputFrame [input \"500\"]", trees[2]);
            Assert.Contains("textLevel \"重置所有关卡\"", trees[2]);
            Assert.Contains("textAd \"开启广告\"", trees[2]);
            // 100 + 50 gives 150 soul and 25 - 10 gives 15 moon.
            Assert.Contains("txtSoulNum \"150\"\n  txtMoonCoinNum \"15\"", trees[2]);
            // With ads off the trial starts at once, at a full 23:59:59.
            Assert.Contains("btnTrial [button]\n  textTrial \"23:59:59\"", run.Out);
            // No rewarded video was requested during the run.
            Assert.DoesNotContain("激励视频", run.Log);
            // The second toggles bring both labels back.
            Assert.Contains("textLevel \"开启所有关卡\"", trees[3]);
            Assert.Contains("textAd \"关闭广告\"", trees[3]);
            Assert.Contains("\"CurrentTrialRoleId\":2", run.Save);
            // Toggling levels twice resets LastestLevel to 0.
            Assert.Contains("\"LastestLevel\":0,", run.Save);
            Assert.Contains("\"SoulCoin\":150.0,\"MoonCoin\":15.0", run.Save);
            Assert.DoesNotContain("Exception", run.Log);
        }
    }

    /// <summary>The toasts' spacing rule: the game's SysInfoCtrl driven by hand, as the game's loop calls it (OnUpdate
    /// with the wall clock in ms).</summary>
    [Collection("InProcess")]
    public class MenuDialogsToastTests
    {
        /// <summary>
        /// Toasts are drawn against a clock given in ms, so spacing can be checked exactly.
        /// </summary>
        [Fact]
        public void ToastsComeAtMostOnePer150MsAndFlyUp()
        {
            var toasts = new SysInfoCtrl();
            // OnStart runs before any message is appended.
            toasts.OnStart();
            foreach (var msg in new[] { "第一条", "第二条", "第三条" }) toasts.AppendMsg(msg);

            var shown = new List<string>();
            // 10_000 shows the first; 10_100 and 10_149 are under 150 ms later so nothing new;
            // 10_150 is exactly 150 ms and shows the second; 10_300 shows the third.
            foreach (long now in new long[] { 10_000, 10_100, 10_149, 10_150, 10_200, 10_300, 10_450 })
            {
                toasts.OnUpdate(now);
                // Records the text of each toast whose tween is playing at this tick.
                shown.Add(string.Join(",", Flying().Select(t => t.GetComponentInChildren<Text>().text)));
            }
            Assert.Equal(new[] { "第一条", "第一条", "第一条", "第一条,第二条", "第一条,第二条", "第一条,第二条,第三条", "第一条,第二条,第三条" }, shown);

            // Each flies up to y 700 in 1 s; its end destroys it (at the end of a frame, which no loop runs here).
            var flying = Flying();
            // Kill(true) completes each toast's tween, jumping it to its end value and running its
            // onComplete.
            foreach (var tween in DOTween.PlayingTweens().Where(t => t.onComplete?.Target is SysInfoNormal)) tween.Kill(true);
            // Completed tweens are no longer playing, so none count as flying.
            Assert.Empty(Flying());
            // The toasts kept from before the kill sit at the flight's end height of 700.
            Assert.All(flying, t => Assert.Equal(700f, t.transform.localPosition.y));
        }

        /// <summary>The toasts whose flight is under way.</summary>
        private static SysInfoNormal[] Flying() =>
            (DOTween.PlayingTweens() ?? new List<Tween>()).Select(t => t.onComplete?.Target).OfType<SysInfoNormal>().ToArray();
    }
}
