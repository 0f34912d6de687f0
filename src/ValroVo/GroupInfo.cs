using System.Collections.Generic;

namespace ValroVo
{
	// 怪物组数据
	public class GroupInfo
	{
		// 出怪延迟(毫秒)
		public uint delay;
		// 怪物ID和位置
		public IList<AutoConfig.oMonsterInfo> MonsterInfos;
	}
}
