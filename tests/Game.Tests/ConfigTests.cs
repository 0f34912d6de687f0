/*
 * Checks the game's config tables in two ways. First it walks the loaded config from the
 * ConfigManager singleton, from every level through its waves and groups down to monsters, and
 * requires each referenced id to exist and each enum field to hold a named value. Then it builds
 * an AutoConfig from inline XML tables, served through its loader callback under a comma-decimal
 * culture, to fix how ids, semicolon lists and comma-separated triples are parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using ValroVo;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one at a time, so the shared singletons are not used by
    /// other "InProcess" classes at the same moment.
    /// </summary>
    [Collection("InProcess")]
    public class ConfigTests
    {
        [Fact]
        public void EveryLevelResolvesToWavesGroupsAndMonstersWithNamedKinds()
        {
            var config = Singleton<ConfigManager>.Instance.GetConfig();
            // The entries of Global.LevelCount are summed to give the total, so level ids 0 to
            // sum-1 must each have a table row.
            for (int level = 0; level < Global.LevelCount.Sum(); level++)
            {
                Assert.True(config.o_config_level_map.TryGetValue(level, out var lc), $"level {level}");
                Assert.NotEmpty(lc.waveInfo);
                foreach (var waveId in lc.waveInfo)
                {
                    Assert.True(config.o_config_wave_map.TryGetValue(waveId, out var wave), $"level {level} wave {waveId}");
                    // A findMonster of 0 is accepted as meaning no monster; any other value must
                    // be a monster id.
                    Assert.True(wave.findMonster == 0 || config.o_config_monster_map.ContainsKey(wave.findMonster), $"wave {waveId} findMonster");
                    foreach (var groupId in wave.groups)
                    {
                        Assert.True(config.o_config_group_map.TryGetValue(groupId, out var group), $"wave {waveId} group {groupId}");
                        Assert.All(group.monsterInfos, m => Assert.True(config.o_config_monster_map.ContainsKey(m._id), $"group {groupId} monster {m._id}"));
                    }
                }
            }
            // Enum.IsDefined rejects raw table numbers that have no named member, which a plain
            // cast would let through.
            Assert.All(config.o_config_monster_map.Values, m => Assert.True(Enum.IsDefined(m.enemyType), $"monster {m.id}"));
            Assert.All(config.o_config_role_map.Values, r => Assert.True(Enum.IsDefined(r.moneyType), $"role {r.id}"));
            Assert.All(config.o_config_effect_map.Values, e => Assert.True(Enum.IsDefined(e.moneyType) && Enum.IsDefined(e.effectType), $"effect {e.id}"));
            Assert.All(config.o_config_task_map.Values, t => Assert.True(Enum.IsDefined(t.type), $"task {t.id}"));
        }

        /// <summary>On a device whose culture writes decimals with a comma the tables read the same.</summary>
        [Fact]
        public void ListsAndNumbersParseInTheTableFormats()
        {
            // The caller's culture is kept so the finally block can restore it even if the
            // AutoConfig constructor throws.
            var culture = CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so a culture-dependent
            // parse would misread "-1.5" and "12.5" and the checks below would fail.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var tables = new Dictionary<string, string>
            {
                ["group"] = "<item id=\"3.9\" delay=\"250\" monsterInfos=\"1001,-1.5,700;1002,0,850\"/>",
                ["level"] = "<item id=\"0\" name=\"第1关\" waveInfo=\"2;1;3\" boss=\"1\" summon=\"0\" starSoul=\"8\"/>",
                ["wave"] = "<item id=\"7\" groups=\"7;1\" darts=\"1\" findMonster=\"1004\"/>",
                ["monster"] = "<item id=\"2002\" name=\"n\" enemyType=\"101\" hp=\"30\" speed=\"80\" soul=\"50\" iconName=\"i\" resName=\"r\" qteHp=\"0\" stageHp=\"12.5;30\" description=\"d\"/>",
                ["role"] = "<item id=\"1\" name=\"n\" iconName=\"i\" resName=\"r\" standAni=\"s\" attackAni=\"a\" attackReverseAni=\"ar\" shootAni=\"sh\" killAni=\"k\" dartsName=\"d\" soundName=\"hero_0;hero_1\" moneyType=\"1\" price=\"20\" description=\"d\"/>",
            };
            AutoConfig config;
            try
            {
                // The loader is called with a path and a table name; this lambda ignores the path
                // and wraps the matching fragment in a root element.
                config = new AutoConfig("Config", (path, name) =>
                {
                    var doc = new XmlDocument();
                    // Tables missing from the dictionary load as an empty root, so their maps come
                    // out empty, as the sign map check at the end expects.
                    doc.LoadXml("<root>" + tables.GetValueOrDefault(name, "") + "</root>");
                    return doc;
                });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The row's id is "3.9" but it is looked up under key 3, so the id is expected to be
            // truncated to an int, not rounded to 4.
            var group = config.o_config_group_map[3];
            // Entries are split on ';' and their fields on ',', giving (id, x, y), for example
            // "1001,-1.5,700" becomes (1001, -1.5, 700).
            Assert.Equal(new[] { (1001, -1.5f, 700f), (1002, 0f, 850f) }, group.monsterInfos.Select(m => (m._id, m._x, m._y)));
            Assert.Equal(new[] { 2, 1, 3 }, config.o_config_level_map[0].waveInfo);
            Assert.Equal(new[] { 7, 1 }, config.o_config_wave_map[7].groups);
            var monster = config.o_config_monster_map[2002];
            Assert.Equal(AutoConfig.eEnemyType.DragonSkeleton, monster.enemyType);
            // "12.5;30" must read as two floats in the German culture as well.
            Assert.Equal(new[] { 12.5f, 30f }, monster.stageHp);
            var role = config.o_config_role_map[1];
            Assert.Equal(new[] { "hero_0", "hero_1" }, role.soundName);
            Assert.Equal(AutoConfig.eMoneyType.MoonCoin, role.moneyType);
            Assert.Empty(config.o_config_sign_map);
        }
    }
}
