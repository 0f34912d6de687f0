/*
 * Holds the player's saved progress, collections, sign-in state and coin balances; StorageManager
 * turns the public fields into JSON and back. The collections start empty, so a save made with new
 * StorageData has empty rather than null lists and maps.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ValroVo
{
    /// <summary>
    ///     存档数据，由 StorageManager 以 json 读写
    /// </summary>
    public class StorageData
    {
        public int CurrentLevel;                    //当前关卡
        public int LastestLevel;                    //已通关的最高关卡
        public bool GuideComplete;                  //新手引导是否完成

        public int CurrentRoleId;                   //当前角色
        /// <summary>
        /// A new save puts the first role of the role table into this list and also makes it the
        /// current role.
        /// </summary>
        public List<int> CollectRoleInfos = new List<int>();                    //已拥有的角色
        public int CurrentTrialRoleId;              //当前试用角色，0为无
        public Dictionary<int, long> TrialRoleSkins = new Dictionary<int, long>();  //试用角色 -> 试用结束时间(毫秒)

        public List<int> CollectMonsterInfos = new List<int>();                 //已收集的怪物
        public List<int> CollectEffectInfos = new List<int>();                  //已拥有的特效
        public int CurrentHitEffect;                //当前受击特效
        public int CurrentAuraEffect;               //当前光环特效

        public Dictionary<int, AchieveStateInfo> AchieveStateInfos = new Dictionary<int, AchieveStateInfo>();  //成就状态
        /// <summary>
        /// DartsCoin sums these values, so stars {1: 3, 2: 2} give a darts count of 5, and an empty
        /// map gives 0.
        /// </summary>
        public Dictionary<int, int> LevelStars = new Dictionary<int, int>();    //关卡 -> 星数
        public Dictionary<int, int> BestScores = new Dictionary<int, int>();    //关卡 -> 最高分

        public int SignDay;                         //下一个可签到的天
        public long SignTimeStamp;                  //上次签到时间(毫秒)

        public float SoulCoin;                      //灵魂币
        public float MoonCoin;                      //月亮币

        /// <summary>
        /// 飞镖数：所有关卡星数之和，不存档
        /// </summary>
        [JsonIgnore]
        public int DartsCoin => LevelStars.Values.Sum();
    }
}
