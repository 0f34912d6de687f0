/*
 * Builds one wave from the config tables: the darts flag, the newly found monster, and one
 * GroupInfo for each group id in the wave row, in the row's order.
 */
using static AutoConfig;
using UnityEngine;

namespace ValroVo
{
	// 波次数据
	public class WaveInfo
	{
		// 是否是飞镖波
		private bool mDarts;
		// 发现新怪物的怪物ID，0为没有
		private int mFindMonster;
		// 怪物组
		private GroupInfo[] mGroups = new GroupInfo[0];
		
		// 是否是飞镖波
		public bool Darts => mDarts;
		// 发现新怪物
		public int FindMonster => mFindMonster;
		// 怪物组
		public GroupInfo[] Groups => mGroups;

		public WaveInfo(int waveId)
		{
			var config = Singleton<ConfigManager>.Instance.GetConfig();
			o_config_wave waveConfig;
			// A missing wave or group leaves Groups empty.
			if (!config.o_config_wave_map.TryGetValue(waveId, out waveConfig))
			{
				Debug.LogErrorFormat("WaveInfo:WaveInfo. config_wave not wave:{0}", waveId);
				return;
			}
			// A wave is a darts wave only when darts is exactly 1.
			mDarts = waveConfig.darts == 1;
			mFindMonster = waveConfig.findMonster;

			var groups = new GroupInfo[waveConfig.groups.Count];
			for (int i = 0; i < waveConfig.groups.Count; i++)
			{
				o_config_group groupConfig;
				if (!config.o_config_group_map.TryGetValue(waveConfig.groups[i], out groupConfig))
				{
					Debug.LogErrorFormat("WaveInfo:WaveInfo. config_group not group:{0}", waveConfig.groups[i]);
					// Returning here leaves mGroups as the empty array and drops the groups
					// already built, because mGroups is assigned only after the loop.
					return;
				}
				// delay 为毫秒
				groups[i] = new GroupInfo { delay = (uint) groupConfig.delay, MonsterInfos = groupConfig.monsterInfos };
			}
			mGroups = groups;
		}
	}
}
