/*
 * Builds eight lookup tables of game settings from XML as soon as an AutoConfig is constructed.
 * The constructor stores the loader delegate and then calls the init methods one after another.
 * Each method asks the loader for a document by path and table name and takes its "root" element.
 * It turns every child of that element into one record whose fields come from attributes of the
 * same name, and stores the record in a dictionary keyed by id. List fields arrive as
 * ';'-separated strings, and a group's monster entries arrive as ';'-separated "id,x,y" triples.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class AutoConfig
{
public enum eAttackState
{
	Sword = 0,
	Darts = 1,
}
/// <summary>
/// Enum fields below are filled by casting the parsed number. A number with no named member, such
/// as 50, still becomes an eEnemyType value and is stored without any error.
/// </summary>
public enum eEnemyType
{
	Common = 0,
	Bomb = 1,
	Giant = 2,
	Gallop = 3,
	Shield = 4,
	Miner = 5,
	Summon = 6,
	Gallop2 = 7,
	Mole = 8,
	GuideSkull = 9,
	Knight = 10,
	Death = 11,
	Wizard = 12,
	DonkeySkeleton = 100,
	DragonSkeleton = 101,
	BrownShark = 102,
}
public enum eEffectType
{
	Hit = 0,
	Aura = 1,
}
public enum eMoneyType
{
	SoulCoin = 0,
	MoonCoin = 1,
	DartsCoin = 2,
}
public enum eTaskType
{
	KillMonster = 0,
	BombKill = 1,
	Perfect = 2,
	Star = 3,
}

/// <summary>
/// One monster placement inside a group, built from a single "id,x,y" triple in the group table.
/// Its fields are readonly, so it cannot change after parsing.
/// </summary>
public class oMonsterInfo
{
	public readonly int _id;
	public readonly float _x;
	public readonly float _y;
	public oMonsterInfo(int id,float x,float y)
	{
		_id = id;
		_x = x;
		_y = y;
	}
}

public class o_config_effect
{
	public int id;
	public string name;
	public eEffectType effectType;
	public string iconName;
	public string resName;
	public eMoneyType moneyType;
	public float price;
	public string description;
};
	/// <summary>
	/// Keyed by record id. init_config_effect assigns a new dictionary to it each time it runs, so
	/// the map stays null until the constructor reaches that step.
	/// </summary>
	public IDictionary<int,o_config_effect> o_config_effect_map;



public class o_config_group
{
	public int id;
	public float delay;
	/// <summary>
	/// Entries are kept in the order the triples appear in the monsterInfos attribute.
	/// </summary>
	public IList<oMonsterInfo> monsterInfos;
};
	public IDictionary<int,o_config_group> o_config_group_map;



public class o_config_level
{
	public int id;
	public string name;
	/// <summary>
	/// Wave numbers are stored exactly as read. Nothing here checks them against o_config_wave_map.
	/// </summary>
	public IList<int> waveInfo;
	public int boss;
	public int summon;
	public int starSoul;
};
	public IDictionary<int,o_config_level> o_config_level_map;



public class o_config_monster
{
	public int id;
	public string name;
	public eEnemyType enemyType;
	public float hp;
	public float speed;
	public int soul;
	public string iconName;
	public string resName;
	public float qteHp;
	public IList<float> stageHp;
	public string description;
};
	public IDictionary<int,o_config_monster> o_config_monster_map;



public class o_config_role
{
	public int id;
	public string name;
	public string iconName;
	public string resName;
	public string standAni;
	public string attackAni;
	public string attackReverseAni;
	public string shootAni;
	public string killAni;
	public string dartsName;
	/// <summary>
	/// Entries are the raw ';'-separated pieces, with no trimming and no parsing.
	/// </summary>
	public IList<string> soundName;
	public eMoneyType moneyType;
	public float price;
	public string description;
};
	public IDictionary<int,o_config_role> o_config_role_map;



public class o_config_sign
{
	public int id;
	public string name;
	public int moonCoin;
};
	public IDictionary<int,o_config_sign> o_config_sign_map;



public class o_config_task
{
	public int id;
	public eTaskType type;
	public int monsterId;
	public int num;
	/// <summary>
	/// Stored as a float, while o_config_sign.moonCoin is truncated to int.
	/// </summary>
	public float moonCoin;
	public string name;
	public string description;
};
	public IDictionary<int,o_config_task> o_config_task_map;



public class o_config_wave
{
	public int id;
	public IList<int> groups;
	public int darts;
	public int findMonster;
};
	public IDictionary<int,o_config_wave> o_config_wave_map;



/// <summary>
/// The loader must return a document whose top element is named "root". Otherwise SelectSingleNode
/// returns null, and reading FirstChild on it throws in every init method.
/// </summary>
public delegate XmlDocument dlgt_xml_load(string path, string name);
/// <summary>
/// Assigned at the start of the constructor, before any init method runs. Every init method calls
/// it once.
/// </summary>
private dlgt_xml_load _xmlloader;
/// <summary>
/// Reads the "effect" table. Every child of root is treated as a record and must carry every
/// attribute read below. A missing attribute makes the indexer return null, so reading .Value
/// throws.
/// </summary>
private void	init_config_effect(string path)
{
	o_config_effect_map = new Dictionary<int, AutoConfig.o_config_effect>();
	XmlNode node = _xmlloader(path, "effect");
	XmlNode rootnode = node.SelectSingleNode("root");
	// Walks the children in document order through NextSibling, so records are added in file
	// order.
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_effect();
		// Numbers are parsed as float and then truncated, so "3.0" and "3.9" both give id 3.
		// Parsing always takes '.' as the decimal separator, whatever the device's culture.
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		item.effectType = (AutoConfig.eEffectType)(int)float.Parse(n.Attributes["effectType"].Value, CultureInfo.InvariantCulture);
		item.iconName = n.Attributes["iconName"].Value;
		item.resName = n.Attributes["resName"].Value;
		item.moneyType = (AutoConfig.eMoneyType)(int)float.Parse(n.Attributes["moneyType"].Value, CultureInfo.InvariantCulture);
		item.price = float.Parse(n.Attributes["price"].Value, CultureInfo.InvariantCulture);
		item.description = n.Attributes["description"].Value;
		// Dictionary.Add throws ArgumentException on a repeated id. Because of that, two rows
		// whose ids truncate to the same integer also fail.
		o_config_effect_map.Add(item.id, item);
	}
}
private void	init_config_group(string path)
{
	o_config_group_map = new Dictionary<int, AutoConfig.o_config_group>();
	XmlNode node = _xmlloader(path, "group");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_group();
		// The cast truncates toward zero, so "-1.5" becomes -1.
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.delay = float.Parse(n.Attributes["delay"].Value, CultureInfo.InvariantCulture);
		item.monsterInfos = new List<oMonsterInfo>();
		// Example: "1,10.5,20;2,0,0" gives two entries, (1, 10.5, 20) and (2, 0, 0).
		string str1=n.Attributes["monsterInfos"].Value;
		var v1=str1.Split(new char[]{';'});
		// An empty attribute or a trailing ';' produces an empty piece, and float.Parse throws
		// FormatException on it.
		foreach (var s1 in v1) {
			var v2=s1.Split(new char[]{','});
			// A piece with fewer than three comma parts throws IndexOutOfRangeException. Parts
			// after the third are ignored.
			var item2 = new oMonsterInfo((int)float.Parse(v2[0], CultureInfo.InvariantCulture),float.Parse(v2[1], CultureInfo.InvariantCulture),float.Parse(v2[2], CultureInfo.InvariantCulture));
			item.monsterInfos.Add(item2);
		}
		o_config_group_map.Add(item.id, item);
	}
}
private void	init_config_level(string path)
{
	o_config_level_map = new Dictionary<int, AutoConfig.o_config_level>();
	XmlNode node = _xmlloader(path, "level");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_level();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		item.waveInfo = new List<int>();
		string str2=n.Attributes["waveInfo"].Value;
		// Example: "3;4;5" gives [3, 4, 5]. An empty attribute throws, because Split returns one
		// empty string.
		var v2=str2.Split(new char[]{';'});
		foreach (var s2 in v2) {
			var item2 = (int)float.Parse(s2, CultureInfo.InvariantCulture);
			item.waveInfo.Add(item2);
		}
		item.boss = (int)float.Parse(n.Attributes["boss"].Value, CultureInfo.InvariantCulture);
		item.summon = (int)float.Parse(n.Attributes["summon"].Value, CultureInfo.InvariantCulture);
		item.starSoul = (int)float.Parse(n.Attributes["starSoul"].Value, CultureInfo.InvariantCulture);
		o_config_level_map.Add(item.id, item);
	}
}
private void	init_config_monster(string path)
{
	o_config_monster_map = new Dictionary<int, AutoConfig.o_config_monster>();
	XmlNode node = _xmlloader(path, "monster");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_monster();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		// The value is cast straight to the enum, with no range check.
		item.enemyType = (AutoConfig.eEnemyType)(int)float.Parse(n.Attributes["enemyType"].Value, CultureInfo.InvariantCulture);
		item.hp = float.Parse(n.Attributes["hp"].Value, CultureInfo.InvariantCulture);
		item.speed = float.Parse(n.Attributes["speed"].Value, CultureInfo.InvariantCulture);
		item.soul = (int)float.Parse(n.Attributes["soul"].Value, CultureInfo.InvariantCulture);
		item.iconName = n.Attributes["iconName"].Value;
		item.resName = n.Attributes["resName"].Value;
		item.qteHp = float.Parse(n.Attributes["qteHp"].Value, CultureInfo.InvariantCulture);
		item.stageHp = new List<float>();
		string str3=n.Attributes["stageHp"].Value;
		var v3=str3.Split(new char[]{';'});
		// As in the other list fields, an empty piece makes float.Parse throw.
		foreach (var s3 in v3) {
			// "12.5;30" gives [12.5, 30].
			var item2 = float.Parse(s3, CultureInfo.InvariantCulture);
			item.stageHp.Add(item2);
		}
		item.description = n.Attributes["description"].Value;
		o_config_monster_map.Add(item.id, item);
	}
}
private void	init_config_role(string path)
{
	o_config_role_map = new Dictionary<int, AutoConfig.o_config_role>();
	XmlNode node = _xmlloader(path, "role");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_role();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		item.iconName = n.Attributes["iconName"].Value;
		item.resName = n.Attributes["resName"].Value;
		item.standAni = n.Attributes["standAni"].Value;
		item.attackAni = n.Attributes["attackAni"].Value;
		item.attackReverseAni = n.Attributes["attackReverseAni"].Value;
		item.shootAni = n.Attributes["shootAni"].Value;
		item.killAni = n.Attributes["killAni"].Value;
		item.dartsName = n.Attributes["dartsName"].Value;
		item.soundName = new List<string>();
		// Nothing is parsed here, so an empty attribute gives a list holding one empty string.
		// "a;;b" gives three entries, the middle one empty.
		string str4=n.Attributes["soundName"].Value;
		var v4=str4.Split(new char[]{';'});
		foreach (var s4 in v4) {
			var item2 = s4;
			item.soundName.Add(item2);
		}
		item.moneyType = (AutoConfig.eMoneyType)(int)float.Parse(n.Attributes["moneyType"].Value, CultureInfo.InvariantCulture);
		item.price = float.Parse(n.Attributes["price"].Value, CultureInfo.InvariantCulture);
		item.description = n.Attributes["description"].Value;
		o_config_role_map.Add(item.id, item);
	}
}
private void	init_config_sign(string path)
{
	o_config_sign_map = new Dictionary<int, AutoConfig.o_config_sign>();
	XmlNode node = _xmlloader(path, "sign");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_sign();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		item.moonCoin = (int)float.Parse(n.Attributes["moonCoin"].Value, CultureInfo.InvariantCulture);
		o_config_sign_map.Add(item.id, item);
	}
}
private void	init_config_task(string path)
{
	o_config_task_map = new Dictionary<int, AutoConfig.o_config_task>();
	XmlNode node = _xmlloader(path, "task");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_task();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.type = (AutoConfig.eTaskType)(int)float.Parse(n.Attributes["type"].Value, CultureInfo.InvariantCulture);
		item.monsterId = (int)float.Parse(n.Attributes["monsterId"].Value, CultureInfo.InvariantCulture);
		item.num = (int)float.Parse(n.Attributes["num"].Value, CultureInfo.InvariantCulture);
		// Kept as a float, so fractional amounts are preserved.
		item.moonCoin = float.Parse(n.Attributes["moonCoin"].Value, CultureInfo.InvariantCulture);
		item.name = n.Attributes["name"].Value;
		item.description = n.Attributes["description"].Value;
		o_config_task_map.Add(item.id, item);
	}
}
private void	init_config_wave(string path)
{
	o_config_wave_map = new Dictionary<int, AutoConfig.o_config_wave>();
	XmlNode node = _xmlloader(path, "wave");
	XmlNode rootnode = node.SelectSingleNode("root");
	for(XmlNode n  = rootnode.FirstChild ; n !=null ; n = n.NextSibling){
		var item = new AutoConfig.o_config_wave();
		item.id = (int)float.Parse(n.Attributes["id"].Value, CultureInfo.InvariantCulture);
		item.groups = new List<int>();
		string str5=n.Attributes["groups"].Value;
		// Example: "7;8" gives [7, 8]. An empty or trailing piece throws FormatException.
		var v5=str5.Split(new char[]{';'});
		foreach (var s5 in v5) {
			var item2 = (int)float.Parse(s5, CultureInfo.InvariantCulture);
			item.groups.Add(item2);
		}
		item.darts = (int)float.Parse(n.Attributes["darts"].Value, CultureInfo.InvariantCulture);
		item.findMonster = (int)float.Parse(n.Attributes["findMonster"].Value, CultureInfo.InvariantCulture);
		o_config_wave_map.Add(item.id, item);
	}
}

/// <summary>
/// The loader is called once per table with the same path and a fixed table name. If any table
/// throws, construction stops, and the maps for later tables remain null.
/// </summary>
public AutoConfig(string path, dlgt_xml_load fun)
{
	_xmlloader = fun;
	init_config_effect(path);
	init_config_group(path);
	init_config_level(path);
	init_config_monster(path);
	init_config_role(path);
	init_config_sign(path);
	init_config_task(path);
	init_config_wave(path);
}
}
