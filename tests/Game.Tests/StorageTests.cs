/*
 * Checks the save store, the money controller and level info against files in a temporary folder
 * and the loaded config. The constructor points PERSISTENT_DATA_PATH at a fresh folder before each
 * test body runs. Dispose restores the previous value and deletes the folder, so a save written by
 * one test never reaches another. The class sits in the InProcess collection, so xUnit runs its
 * tests one at a time with the other tests that use process-wide singletons.
 */
using System;
using System.IO;
using System.Linq;
using ValroVo;
using ValroVo.MEvent;
using Xunit;

namespace Game.Tests
{
    /// <summary>Each test gets its own data folder through PERSISTENT_DATA_PATH.</summary>
    [Collection("InProcess")]
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// Read when the instance is built, before the variable is overwritten, so Dispose can put
        /// it back; it is null when the variable was unset, and setting null removes it again.
        /// </summary>
        private readonly string mOldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        /// <summary>
        /// A GUID in the name keeps the folders of separate runs from colliding.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "unit-save-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Directory.CreateDirectory(mDir);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", mDir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", mOldPath);
            // Recursive, because the folder holds the save files written during the test.
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void ASaveComesBackAfterANewStart()
        {
            // A first start with no save file creates default data: the current role is the first
            // key of the role map, and DataChange is already set so the new save gets written.
            var first = new StorageManager();
            first.OnStart();
            var data = first.GetStorageData();
            int firstRole = Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.Keys.First();
            Assert.Equal((firstRole, true), (data.CurrentRoleId, first.DataChange));
            data.SoulCoin = 12;
            data.LevelStars[3] = 2;
            data.TrialRoleSkins[2] = 1_700_000_000_000;
            // OnUpdate writes the changed data and clears DataChange, and the second manager below
            // sees only what reached the folder.
            first.OnUpdate();
            Assert.False(first.DataChange);

            var second = new StorageManager();
            second.OnStart();
            var back = second.GetStorageData();
            Assert.False(second.DataChange);
            Assert.Equal((12f, 2, 1_700_000_000_000L), (back.SoulCoin, back.DartsCoin, back.TrialRoleSkins[2]));
            // The collected roles hold just the default role picked on the first start.
            Assert.Equal(new[] { firstRole }, back.CollectRoleInfos);
        }

        [Fact]
        public void MoneyAddsAndRefusesToGoBelowZero()
        {
            // Seeds 10 soul and 5 moon coins before the singleton store loads.
            File.WriteAllText(Path.Combine(mDir, "StorageData.json"), "{\"SoulCoin\":10,\"MoonCoin\":5}");
            var storage = Singleton<StorageManager>.Instance;
            storage.OnStart();
            var money = Singleton<MoneyCtrl>.Instance;
            var events = Singleton<EventManager>.Instance;
            int soulEvents = 0, moonEvents = 0;
            var soulBind = events.Bind(eEventType.SoulCoinChange, _ => soulEvents++);
            var moonBind = events.Bind(eEventType.MoonCoinChange, _ => moonEvents++);
            // The handlers are removed in finally because EventManager is a singleton that
            // outlives this test.
            try
            {
                // Cleared by hand so each step shows whether that call alone marked the save as
                // changed.
                storage.DataChange = false;
                money.AddSoul(5);
                Assert.Equal((15f, 1, true), (money.SoulCoin, soulEvents, storage.DataChange));
                storage.DataChange = false;
                // A reduction beyond the balance returns false and changes nothing: the coins, the
                // event count and the save flag stay as they were.
                Assert.False(money.ReduceSoul(16));
                Assert.Equal((15f, 1, false), (money.SoulCoin, soulEvents, storage.DataChange));
                // Spending exactly the balance is allowed and leaves 0.
                Assert.True(money.ReduceSoul(15));
                Assert.Equal((0f, 2, true), (money.SoulCoin, soulEvents, storage.DataChange));

                Assert.False(money.ReduceMoonCoin(6));
                Assert.True(money.ReduceMoonCoin(5));
                money.AddMoonCoin(2);
                // Two moon events come from the successful reduce and the add, the refused 6
                // raised none, and the soul count is untouched.
                Assert.Equal((2f, 2, 2), (money.MoonCoin, moonEvents, soulEvents));
            }
            finally
            {
                events.UnBind(soulBind);
                events.UnBind(moonBind);
            }
        }

        [Fact]
        public void LevelInfoBuildsItsWavesAndGroupsFromTheConfig()
        {
            var config = Singleton<ConfigManager>.Instance.GetConfig();
            // Made first for the level after the last, which the config lacks.
            var info = new LevelInfo(Global.LevelCount.Sum());
            // Each level is switched to in turn and checked field by field against its config
            // entry, so the test holds no fixed numbers.
            for (int level = 0; level < Global.LevelCount.Sum(); level++)
            {
                info.ChangeLevel(level);
                var lc = config.o_config_level_map[level];
                Assert.Equal((level, lc.boss == 1, lc.summon == 1, lc.starSoul), (info.Level, info.IsBoss, info.IsSummon, info.StarSoul));
                Assert.Equal(lc.waveInfo.Count, info.WaveInfos.Length);
                for (int i = 0; i < lc.waveInfo.Count; i++)
                {
                    var wc = config.o_config_wave_map[lc.waveInfo[i]];
                    var wave = info.WaveInfos[i];
                    Assert.Equal((wc.darts == 1, wc.findMonster), (wave.Darts, wave.FindMonster));
                    // The config delay is cast to uint so both sequences hold tuples of the same
                    // type.
                    Assert.Equal(wc.groups.Select(g => ((uint) config.o_config_group_map[g].delay, config.o_config_group_map[g].monsterInfos)),
                        wave.Groups.Select(g => (g.delay, g.MonsterInfos)));
                }
            }
        }
    }
}
