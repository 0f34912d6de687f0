/*
 * Tracks achievement progress and pays rewards. OnStart must run first: it sorts task configs into
 * kill, bomb-kill, perfect and star lists and binds the perfect-kill event, and without it the
 * counting methods loop over empty lists. The counting methods raise currentNum in the saved
 * records, capped at each task's num, and flag storage as changed. GetReward checks a record
 * against its config and, if the task is met and not yet claimed, adds moon coins, marks it
 * obtained and sends an achievement event.
 */
using System.Collections.Generic;
using static AutoConfig;
using ValroVo;
using ValroVo.MEvent;

public class TaskManager : Singleton<TaskManager>
{
    private readonly List<o_config_task> mKillMonsterTasks = new List<o_config_task>();
    private readonly List<o_config_task> mBombKillTasks = new List<o_config_task>();
    private readonly List<o_config_task> mPerfectTasks = new List<o_config_task>();
    private readonly List<o_config_task> mStarTasks = new List<o_config_task>();

    /// <summary>
    /// Configs whose type matches none of the four cases are not added to any list. Calling this
    /// twice would add each config to its list a second time, so each kill would count twice.
    /// </summary>
    public void OnStart()
    {
        //分类
        foreach (var kV in Singleton<ConfigManager>.Instance.GetConfig().o_config_task_map)
        {
            var config = kV.Value;
            switch (config.type)
            {
                case eTaskType.KillMonster:
                {
                    mKillMonsterTasks.Add(config);
                }
                    break;
                case eTaskType.BombKill:
                {
                    mBombKillTasks.Add(config);
                }
                    break;
                case eTaskType.Perfect:
                {
                    mPerfectTasks.Add(config);
                }
                    break;
                case eTaskType.Star:
                {
                    mStarTasks.Add(config);
                }
                    break;

            }
        }

        // Perfect kills reach this class only through this event binding.
        Singleton<EventManager>.Instance.Bind(eEventType.FbPerfectKill, OnFbPerfectKill);
    }

    /*
     * 获取数据
     */
    public bool GetAchieveStateInfo(int id, out AchieveStateInfo achieveStateInfo)
    {
        // A missing record is created with zero progress and saved, so the method returns true on
        // both paths.
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        if (storageData.AchieveStateInfos.TryGetValue(id, out achieveStateInfo))
        {
            return true;
        }
        achieveStateInfo = new AchieveStateInfo() {id = id, currentNum = 0, obtain = false};
        storageData.AchieveStateInfos.Add(id, achieveStateInfo);
        Singleton<StorageManager>.Instance.DataChange = true;

        return true;
    }

    /// <summary>
    /// Counts records whose reward has been claimed; records that were never created count as
    /// unclaimed.
    /// </summary>
    public int GetAchieveObtainNum()
    {
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        int num = 0;
        foreach (var stateInfo in storageData.AchieveStateInfos)
        {
            if (stateInfo.Value.obtain)
            {
                num += 1;
            }
        }
        return num;
    }

    /*
     * 杀死一个怪
     */
    public void OnMonsterDead(int id)
    {
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        foreach (var config in mKillMonsterTasks)
        {
            // A task with monsterId 0 or less counts any monster; otherwise only that id. With
            // monsterId 5, a kill of 7 is skipped, while with monsterId 0 it counts.
            if (config.monsterId > 0 && config.monsterId != id)
                continue;
            AchieveStateInfo achieveStateInfo;
            GetAchieveStateInfo(config.id, out achieveStateInfo);
            // Progress stops at the task's num: with num 10 and currentNum 10, it stays 10.
            if (achieveStateInfo.currentNum < config.num)
            {
                achieveStateInfo.currentNum++;
            }
            // Writing the local value back into the map keeps the update whether AchieveStateInfo
            // is a class or a struct.
            storageData.AchieveStateInfos[config.id] = achieveStateInfo;
            Singleton<StorageManager>.Instance.DataChange = true;
        }
    }

    public void OnBombMonsterDead()
    {
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        // Bomb-kill tasks have no monster filter, so each bomb kill advances every one of them.
        foreach (var config in mBombKillTasks)
        {
            AchieveStateInfo achieveStateInfo;
            // As with kill tasks, the task's record is created on the first bomb kill.
            if (GetAchieveStateInfo(config.id, out achieveStateInfo))
            {
                if (achieveStateInfo.currentNum < config.num)
                {
                    achieveStateInfo.currentNum++;
                }
                storageData.AchieveStateInfos[config.id] = achieveStateInfo;
                Singleton<StorageManager>.Instance.DataChange = true;
            }
        }
    }

    private void OnFbPerfectKill(object[] args)
    {
        // The event arguments are not read; each perfect kill advances every perfect task by one.
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        foreach (var config in mPerfectTasks)
        {
            AchieveStateInfo achieveStateInfo;
            if (GetAchieveStateInfo(config.id, out achieveStateInfo))
            {
                if (achieveStateInfo.currentNum < config.num)
                {
                    achieveStateInfo.currentNum++;
                }
                storageData.AchieveStateInfos[config.id] = achieveStateInfo;
                Singleton<StorageManager>.Instance.DataChange = true;
            }
        }
    }
    

    /*
     * 获取奖励
     */
    public void GetReward(int id)
    {
        // An id with no config returns without paying anything.
        o_config_task config;
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_task_map.TryGetValue(id, out config))
        {
            return;
        }

        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        AchieveStateInfo achieveStateInfo;
        // With no saved record, nothing is paid, even for a star task whose levels are all
        // complete.
        if (!storageData.AchieveStateInfos.TryGetValue(id, out achieveStateInfo))
        {
            return;
        }
        // Claimed tasks return here, so each id pays out at most once.
        if (achieveStateInfo.obtain)
        {
            return;
        }

        // Star tasks ignore currentNum; monsterId is used as a 1-based index into
        // Global.LevelCount.
        if (config.type == eTaskType.Star)
        {
            int level = config.monsterId - 1;
            if (level >= Global.LevelCount.Length)
            {
                return;
            }
            // These give the range of global level indices for that entry. With LevelCount {10,
            // 12, 8} and monsterId 2, level is 1: i = 0 adds 10 to the start, and at i = 1 the end
            // becomes 22, so levels 10 to 21 are checked.
            int levelStartIndex = 0;
            int levelEndIndex = 0;
            for (int i = 0; i < Global.LevelCount.Length; i++)
            {
                if (i == level)
                {
                    levelEndIndex = levelStartIndex + Global.LevelCount[i];
                    break;
                }
                levelStartIndex += Global.LevelCount[i];
            }
            // Every level in the range must hold 3 stars or more.
            for (int i = levelStartIndex; i < levelEndIndex; i++)
            {
                int stars;
                // A level missing from LevelStars, or stored with fewer than 3 stars, stops it.
                if (!storageData.LevelStars.TryGetValue(i, out stars) || stars < 3)  //level是全局的  存储是本章节的
                {
                    return;
                }
            }
        }
        else if (achieveStateInfo.currentNum < config.num)
        {
            return;
        }
        
        // Coins are added before obtain is set and written back.
        Singleton<MoneyCtrl>.Instance.AddMoonCoin(config.moonCoin);

        achieveStateInfo.obtain = true;
        storageData.AchieveStateInfos[id] = achieveStateInfo;
        
        // Reports the claim with the task id and a count of "1".
        Singleton<DataPointCtrl>.Instance.SendTaskEvent(DPTask.EType.achievement, id.ToString(), "1");
    }
}
