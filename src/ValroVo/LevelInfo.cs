using System;
using static AutoConfig;
using UnityEngine;

namespace ValroVo
{
	// 关卡数据
	public class LevelInfo
	{
		// 关卡ID
		private int mLevel;
		// 关卡名
		private string mName;
		// 是否有Boss
		private bool mIsBoss;
		// 是否有召唤师
		private bool mIsSummon;
		// 女巫灵魂
		private int mStarSoul;
		// 存储数据
		private WaveInfo[] mWaveInfos;
		
		// 关卡
		public int Level => mLevel;
		// 关卡名
		public string Name => mName;
		// 是否有Boss
		public bool IsBoss => mIsBoss;
		// 是否有召唤师
		public bool IsSummon => mIsSummon;
		// 女巫灵魂
		public int StarSoul => mStarSoul;
		// 数据
		public WaveInfo[] WaveInfos => mWaveInfos;
	
		public LevelInfo(int level)
		{
			// The first load has no arrays to clear yet, so clearing is skipped.
			ChangeLevel(level, false);
		}
		
		public void ChangeLevel(int level, bool needClear = true)
		{
			if (needClear)
			{
				Clear();
			}
			
			o_config_level config;
			// If the level is missing from the config, the old values are kept, or for a new
			// object the defaults. For a reused object those old values have already been cleared.
			if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_level_map.TryGetValue(level, out config))
			{
				Debug.LogErrorFormat("WaveInfo:WaveInfo. config_level not level:{0}", level);
				return;
			}
			mLevel = level;
			mName = config.name;
			mIsBoss = config.boss == 1;
			mIsSummon = config.summon == 1;
			mStarSoul = config.starSoul;
			
			mWaveInfos = new WaveInfo[config.waveInfo.Count];
			for (int i = 0; i < config.waveInfo.Count; i++)
			{
				int id = config.waveInfo[i];
				mWaveInfos[i] = new WaveInfo(id);
			}
		}

		public void Clear()
		{
			mLevel = -1;
			mName = "";
			// Sets the entries to null but keeps the array length, so WaveInfos must be rebuilt
			// before it is indexed. An object made for a level missing from the config has none.
			if (mWaveInfos != null)
				Array.Clear(mWaveInfos, 0, mWaveInfos.Length);
		}
	}
}
