/*
 * Owns every object on the fight field: the hero, decorations, items, the door, enemies and the
 * summon. It instantiates them from config and prefab data under one fight node, and releases or
 * destroys them again. Most of these transforms are also kept in mSceneEntitys, which OnUpdate
 * re-sorts every frame so that depth follows vertical position. Enemies are keyed by their scene
 * key and grouped by wave id. Kill scoring uses those groups together with a multi-kill chain that
 * lapses 1000 ms after the last kill. SetFightNode must run before any Create method, OnStart once
 * to bind the bomb check, and OnUpdate every frame with the real time in milliseconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.MEvent;
using ValroVo.SceneObj;
using ValroVo.Timer;
using ValroVo.Utils;
using UnityEngine;

/// <summary>
/// 战斗管理器
/// </summary>
public class FightManager : Singleton<FightManager>
{
    /// <summary> 节点 </summary>
    private Transform mFightNode;
    
    #region 场景物体
    
    // 场景物体
    private readonly List<Transform> mSceneEntitys = new List<Transform>();
    
    #endregion
    
    #region Decorate
    
    /// <summary>
    /// Decorations are also added to mSceneEntitys, so each one must be removed from both lists
    /// when it is cleared.
    /// </summary>
    private readonly List<Transform> mDecorates = new List<Transform>();
    /// <summary>
    /// 设置节点
    /// </summary>
    public void SetFightNode(Transform t)
    {
        // A null or destroyed transform is ignored, and the previous fight node stays in place;
        // the Create methods log an error and return early while no node is set.
        if (t)
        {
            mFightNode = t;
        }
    }

    /// <summary>
    /// 清除所有
    /// </summary>
    public void ClearAll()
    {
        // Each clear step destroys its objects and also drops their transforms from mSceneEntitys,
        // so the per-frame sort does not touch objects that are pending destruction.
        DestoryHero();
        ClearAllDecorate();
        ClearAllItem();
        ClearAllEnemy();
    }

    public void OnStart()
    {
        // CheckBombMonster runs on every EnemyDieAndClear event, so calling OnStart more than once
        // would bind it more than once.
        Singleton<EventManager>.Instance.Bind(eEventType.EnemyDieAndClear, CheckBombMonster);
    }

    public void OnUpdate(long realTime)
    {
        // The chain check runs before sorting, using the same realTime that KillEnemy compares
        // against TimeUtils.Now + MultiKillTime.
        CheckMultiKill(realTime);
        SortEntitys();
    }

    /// <summary>
    /// 游戏物体 层级排序(前后关系)
    /// </summary>
    private void SortEntitys()
    {
        // Sorts by ascending local y, then hands out sibling indices from Count downward. For
        // entities at y = 100 and y = 300, the one at 100 gets index 2 and the one at 300 gets
        // index 1, so lower objects are drawn later and appear in front.
        mSceneEntitys.Sort(SortEntitys);
        int size = mSceneEntitys.Count;
        foreach (var t in mSceneEntitys)
        {
            if (t)
                t.SetSiblingIndex(size--);
        }
    }
    private int SortEntitys(Transform x, Transform y)
    {
        // A null entry compares as equal, and the loop below skips it without using up an index.
        if (x == null || y == null) return 0;
        return Mathf.FloorToInt(x.localPosition.y - y.localPosition.y);
    }
    
    // 清除 Decorate
    private void ClearAllDecorate()
    {
        // Object.Destroy only takes effect at the end of the frame, so the transform is also
        // removed from mSceneEntitys right away to keep the sort away from it.
        foreach (var decorate in mDecorates)
        {
            Object.Destroy(decorate.gameObject);
            mSceneEntitys.Remove(decorate);
        }
        mDecorates.Clear();
    }

    public void AddDecorate(Transform t)
    {
        // worldPositionStays false keeps the decoration's local position relative to the fight
        // node.
        t.SetParent(mFightNode, false);
        mDecorates.Add(t);
        mSceneEntitys.Add(t);
    }
    #endregion
    
    #region Hero
    
    private ScenePlayer mCurrentHero;
    public ScenePlayer CurrentHero => mCurrentHero;
    /// <summary>
    /// 获取当前角色ID
    /// 如果有试玩角色皮肤, 优先使用试玩角色
    /// </summary>
    /// <returns></returns>
    public int GetCurrentRoleId()
    {
        // A trial skin is used only while its id is nonzero and its end time from CollectCtrl is
        // still later than now; otherwise the stored CurrentRoleId is returned.
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        // 有试玩对象
        if (storageData.CurrentTrialRoleId != 0 &&
            Singleton<CollectCtrl>.Instance.GetTrialRoleSkinEndTime(storageData.CurrentTrialRoleId) > TimeUtils.Now)
        {
            return storageData.CurrentTrialRoleId;
        }
        return storageData.CurrentRoleId;
    }
    /// <summary>
    /// 销毁英雄
    /// </summary>
    public void DestoryHero()
    {
        // Unity's null check on the component also treats an already destroyed hero as absent.
        if (mCurrentHero)
        {
            Object.Destroy(mCurrentHero.gameObject);
            mSceneEntitys.Remove(mCurrentHero.transform);
            mCurrentHero = null;
        }
    }
    
    /// <summary>
    /// 创建英雄
    /// </summary>
    public void CreateHero(int id, Vector3 position)
    {
        // Creation stops at the first failed step, whether that is no fight node, an unknown role
        // id or a failed prefab load, and mCurrentHero is then left unchanged.
        if (!mFightNode)
        {
            Debug.LogError("FightManager:CreateHero Error!");
            return;
        }
                    
        AutoConfig.o_config_role config;
        // The role id must exist in o_config_role_map, and its resName picks the prefab under
        // Global.RoleDirPath.
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(id, out config))
        {
            Debug.LogErrorFormat("FightManager:CreateHero enemy.xml id:{0} non-existent!", id);
            return;
        }

        GameObject prefab;
        // 加载资源
        if (!LoadHelper.LoadRes(Global.RoleDirPath, config.resName, out prefab))
            return;
        // The prefab is parented with local coordinates, so position is read relative to the fight
        // node.
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(mFightNode, false);
        go.transform.localPosition = position;

        // The prefab must carry a ScenePlayer component; it is initialised with the role id before
        // it becomes the current hero and joins depth sorting.
        ScenePlayer role = go.GetComponent<ScenePlayer>();
        role.OnInit(id);
        mCurrentHero = role;
        mSceneEntitys.Add(go.transform);
    }

    /// <summary>
    /// Player击杀怪物，瞬移
    /// </summary>
    /// <param name="position">瞬移的位置</param>
    public void PlayerKillMonster(Vector3 position)
    {
        // 触发移动计数
        Singleton<GameManager>.Instance.OnTouchLimit();
        // 发起进攻
        mCurrentHero.PlayKillAnimation();
        // 人物瞬移
        mCurrentHero.transform.localPosition = position;
    }
    #endregion

    #region Item

    // 场景物体 Key: 流水号
    private readonly Dictionary<int, SceneItem> mItemMap = new Dictionary<int, SceneItem>();
    // 门
    private Transform mDoor;
    /// <summary>
    /// Set by AllItemTweenPause and cleared by AllItemTweenResume, so other code can check whether
    /// item tweens are paused.
    /// </summary>
    private bool mItemTweenPause;
    
    public Transform Door => mDoor;
    public bool ItemTweenPause => mItemTweenPause;

    // 清除 ScenItem
    private void ClearAllItem()
    {
        foreach (var item in mItemMap)
        {
            var si = item.Value;
            Object.Destroy(si.gameObject);
            // Items are removed from mSceneEntitys here as well, although AddItem never puts them
            // there.
            mSceneEntitys.Remove(si.transform);
        }
        mItemMap.Clear();

        // 清除门
        if (mDoor)
        {
            Object.Destroy(mDoor.gameObject);
            mSceneEntitys.Remove(mDoor);
        }
    }

    // 添加Item
    public void AddItem(SceneItem si)
    {
        // Dictionary.Add throws on a duplicate SceneObjKey. Items are not added to mSceneEntitys,
        // so SortEntitys leaves their order alone.
        si.transform.SetParent(mFightNode, false);
        // 添加 mItemMap
        mItemMap.Add(si.SceneObjKey, si);
    }

    // 销毁Item
    public void DestoryItem(SceneItem si)
    {
        if (si == null || si.gameObject == null)
        {
            return;
        }

        // Only an item registered in mItemMap is destroyed; any other item is left alive.
        if (mItemMap.Remove(si.SceneObjKey))
        {
            Object.Destroy(si.gameObject);
        }
    }

    // 创建门
    public void CreateDoor()
    {
        GameObject prefab;
        if (!LoadHelper.LoadRes(Global.ItemDirPath, "Door0", out prefab))
        {
            Debug.LogErrorFormat("{0}:CreateDoor. Load Door0 Error!", GetType().Name);
            return;
        }
        // The door has a fixed prefab name, sits at the fight node's origin and is kept outside
        // mSceneEntitys.
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(mFightNode, false);
        // 位置 (0, 0, 0)
        go.transform.localPosition = Vector3.zero;

        SceneDoor door = go.GetComponent<SceneDoor>();
        door.OnInit();

        // CreateDoor overwrites mDoor without destroying any door that already exists.
        mDoor = go.transform;
    }

    // 销毁门
    public void DestoryDoor()
    {
        if (mDoor)
        {
            Object.Destroy(mDoor.gameObject);
            mDoor = null;
        }
    }
    
    /// <summary>
    /// 所有道具暂停
    /// </summary>
    public void AllItemTweenPause()
    {
        foreach (var valuePair in mItemMap)
        {
            // DOPause on a transform pauses the DOTween tweens whose target is that transform, so
            // only tweens created with the item's transform as target stop.
            valuePair.Value.transform.DOPause();
        }

        mItemTweenPause = true;
    }
    /// <summary>
    /// 所有道具继续
    /// </summary>
    public void AllItemTweenResume()
    {
        foreach (var valuePair in mItemMap)
        {
            valuePair.Value.transform.DOPlay();
        }
        
        mItemTweenPause = false;
    }
    #endregion

    #region Enemy

    // 场景物体 Key: 流水号
    private readonly Dictionary<int, SceneEnemy> mEnemys = new Dictionary<int, SceneEnemy>();
    // 自爆怪物
    private readonly Dictionary<int, SceneEnemy> mBombEnemys = new Dictionary<int, SceneEnemy>();
    
    /// <summary> 波次怪物 </summary>
    private readonly Dictionary<int, List<SceneEnemy>> mWaveEnemys = new Dictionary<int, List<SceneEnemy>>();
    // 召唤怪物
    private SceneEnemy mSummon;
    
    /// <summary>
    /// Set true at the start of each kill chain and set false by CheckMultiKill once a chain
    /// lapses; it is read when a wave is emptied.
    /// </summary>
    private bool mPerfectKill = true;                   // 完美击杀
    private int mMultiKillNum;                          // 连杀计数
    /// <summary>
    /// Each counted kill pushes the chain deadline mMultiInterrupt to TimeUtils.Now plus this many
    /// milliseconds.
    /// </summary>
    private readonly int MultiKillTime = 1000;          // 连杀间隔时间 毫秒
    private long mMultiInterrupt;                       // 连杀间隔，这个时间内没有击杀怪物，连杀终止
    /// <summary>
    /// Sum of the souls granted in the current wave; on a perfect wave clear it is granted a second
    /// time and then reset.
    /// </summary>
    private int mKillSoul;                              // 怪物灵魂数量 加波次的灵魂数量
    /// <summary>
    /// After 600 ms the enemy is spawned, and after 1000 ms the summon circle effect is destroyed,
    /// so the circle overlaps the new enemy for 400 ms.
    /// </summary>
    private readonly uint EnemyAppearTime = 600;        // 怪物出生时间
    private readonly uint EffectPlayTime = 1000;        // 怪物出生特效持续时间
    
    public SceneEnemy Summon => mSummon;
    public Dictionary<int, SceneEnemy> Enemys => mEnemys;

    // 判断是否所有的Enemy都被消灭
    public bool IsAllEnemyClear()
    {
        return mEnemys.Count == 0;
    }

    /// <summary>
    /// 清除所有的怪物
    /// </summary>
    public void ClearAllEnemy()
    {
        // Cancels pending MonsterAppear timers first, so a delayed spawn from CreateEnemyHelper
        // cannot add an enemy after the clear.
        TimerManager.ClearAll(eTimerName.MonsterAppear);
        
        foreach (var item in mEnemys)
        {
            var se = item.Value;
            se.Release();
            
            mSceneEntitys.Remove(se.transform);
        }
        mEnemys.Clear();

        if (mSummon)
        {
            mSummon.Release();
            mSceneEntitys.Remove(mSummon.transform);
            mSummon = null;
        }
        
        mBombEnemys.Clear();
        mWaveEnemys.Clear();
    }
    
    /// <summary>
    /// 击杀所有的怪物, 灵魂会被正常吸收
    /// </summary>
    public void KillAllEnemy()
    {
        // The values are copied first because ClearEnemy removes entries from mEnemys, and
        // changing a Dictionary while enumerating it throws.
        List<SceneEnemy> enemyList = new List<SceneEnemy>();
        foreach (var enemy in mEnemys.Values)
        {
            enemyList.Add(enemy);
        }

        foreach (var sceneEnemy in enemyList)
        {
            ClearEnemy(sceneEnemy);
        }
    }

    /// <summary>
    /// 获取Enemy
    /// </summary>
    /// <param name="key"></param>
    /// <param name="se"></param>
    /// <returns></returns>
    public bool GetEnemy(int key, out SceneEnemy se)
    {
        return mEnemys.TryGetValue(key, out se);
    }
    /// <summary>
    /// 创建辅助方法, 带有召唤阵
    /// </summary>
    /// <param name="groupId"></param> wave计数器
    /// <param name="id"></param> 怪物ID
    /// <param name="position"></param> 创建怪物位置
    public void CreateEnemyHelper(int groupId, int id, Vector2 position)
    {
        // 怪物出生，产生特效
        GameObject effect = Singleton<EffectManager>.Instance.PlayEffect(EEffectName.SummonCircleSmall);
        effect.transform.localPosition = position;
        
        // 播放怪物生成声音
        Singleton<AudioManager>.Instance.PlayMonsterAppear();

        // 特效启动后 ，一段时间后再显示怪物一秒钟。
        TimerManager.Once(eTimerName.MonsterAppear, EnemyAppearTime, false, args =>
        {
            // Runs 600 ms later inside the timer; the enemy is filed under groupId, and a list is
            // created for the first enemy of a wave.
            SceneEnemy se = CreateEnemy(id, position);
            se.GroupId = groupId;
            if (!mWaveEnemys.TryGetValue(groupId, out var seList))
            {
                seList = new List<SceneEnemy> {se};
                mWaveEnemys.Add(groupId, seList);
            }
            else
            {
                seList.Add(se);
            }
        });
        // 消除特效
        TimerManager.Once(eTimerName.MonsterAppear, EffectPlayTime, false, args =>
        {
            // Destroys the summon circle effect 1000 ms after it started; ClearAllEnemy also
            // cancels this timer through the shared MonsterAppear name.
            Singleton<EffectManager>.Instance.DestoryEffect(effect);
        });
    }
    
    /// <summary>
    /// 创建辅助方法, 没有召唤阵
    /// </summary>
    /// <param name="groupId"></param> wave计数器
    /// <param name="id"></param> 怪物ID
    /// <param name="position"></param> 创建怪物位置
    public void CreateEnemyHelperNoSummonCircle(int groupId, int id, Vector2 position)
    {
        // 播放怪物生成声音
        Singleton<AudioManager>.Instance.PlayMonsterAppear();
        
        // Spawns the enemy at once with no effect or delay, then files it in its wave group the
        // same way as the delayed helper.
        SceneEnemy se = CreateEnemy(id, position);
        se.GroupId = groupId;
        if (!mWaveEnemys.TryGetValue(groupId, out var seList))
        {
            seList = new List<SceneEnemy> {se};
            mWaveEnemys.Add(groupId, seList);
        }
        else
        {
            seList.Add(se);
        }
    }
    /// <summary>
    /// 创建Enemy
    /// </summary>
    /// <param name="id"></param>
    public SceneEnemy CreateEnemy(int id, Vector2 position)
    {
        if (!mFightNode)
        {
            Debug.LogError("FightManager:CreateEnemy Error!");
                return null;
        }

        AutoConfig.o_config_monster config;
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.TryGetValue(id, out config))
        {
            Debug.LogErrorFormat("FightManager:CreateEnemy enemy.xml id:{0} non-existent!", id);
            return null;
        }

        GameObject prefab;
        // 加载资源
        if (!LoadHelper.LoadRes(Global.EnemyDirPath, config.resName, out prefab))
            return null;
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(mFightNode, false);
        go.transform.localPosition = position;

        SceneEnemy se = go.GetComponent<SceneEnemy>();
        se.InitEnemyInfo(id, position, config);
        // Dictionary.Add throws if SceneObjKey is already present. Bomb-type enemies are also
        // tracked in mBombEnemys for CheckBombMonster.
        mEnemys.Add(se.SceneObjKey, se);
        if (se.EnemyType == AutoConfig.eEnemyType.Bomb)
        {
            mBombEnemys.Add(se.SceneObjKey, se);
        }
        
        // 猎奇档案记录
        var storageData = Singleton<StorageManager>.Instance.GetStorageData();
        // The first time a monster id is created, it is recorded in the save data and DataChange
        // is set on the storage manager.
        if (storageData != null && !storageData.CollectMonsterInfos.Contains(id))
        {
            storageData.CollectMonsterInfos.Add(id);
            Singleton<StorageManager>.Instance.DataChange = true;
        }

        mSceneEntitys.Add(go.transform);
        return se;
    }

    /// <summary>
    /// 创建Summon
    /// </summary>
    public SceneEnemy CreateSummon()
    {
        if (!mFightNode)
        {
            Debug.LogError("FightManager:CreateEnemy Error!");
            return null;
        }
        // The summon always uses this fixed monster id and the fixed position (0, 600, 0).
        int id = 1007;
        AutoConfig.o_config_monster config;
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.TryGetValue(id, out config))
        {
            Debug.LogErrorFormat("FightManager:CreateEnemy enemy.xml id:{0} non-existent!", id);
            return null;
        }

        GameObject prefab;
        // 加载资源
        if (!LoadHelper.LoadRes(Global.EnemyDirPath, config.resName, out prefab))
            return null;

        // The summon is held only in mSummon and mSceneEntitys, not in mEnemys, so it does not
        // count for IsAllEnemyClear.
        Vector3 position = new Vector3(0, 600, 0);
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(mFightNode, false);
        go.transform.localPosition = position;

        mSummon = go.GetComponent<SceneEnemy>();
        mSummon.InitEnemyInfo(id, position, config);

        mSceneEntitys.Add(go.transform);
        return mSummon;
    }

    /// <summary>
    /// 创建引导Boss
    /// </summary>
    public SceneEnemy CreateGuideBoss(int id, Vector2 position, Transform parent = null)
    {
        AutoConfig.o_config_monster config;
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.TryGetValue(id, out config))
        {
            Debug.LogErrorFormat("FightManager:CreateEnemy enemy.xml id:{0} non-existent!", id);
            return null;
        }

        GameObject prefab;
        // 加载资源
        if (!LoadHelper.LoadRes(Global.EnemyDirPath, config.resName, out prefab))
            return null;
        GameObject go = Object.Instantiate(prefab);
        // Falls back to the fight node when no parent is given. The boss is not put into any
        // collection, so the caller owns its lifetime.
        go.transform.SetParent(parent ? parent : mFightNode, false);
        go.transform.localPosition = position;

        SceneEnemy se = go.GetComponent<SceneEnemy>();
        se.InitEnemyInfo(id, position, config);

        return se;
    }
    
    /// <summary>
    /// 创建引导关卡敌人
    /// </summary>
    public SceneEnemy CreateGuideEnemy(int groupId, int id, Vector2 position)
    {
        if (!mFightNode)
        {
            Debug.LogError("FightManager:CreateEnemy Error!");
            return null;
        }

        AutoConfig.o_config_monster config;
        if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.TryGetValue(id, out config))
        {
            Debug.LogErrorFormat("FightManager:CreateEnemy enemy.xml id:{0} non-existent!", id);
            return null;
        }

        GameObject prefab;
        // 加载资源
        if (!LoadHelper.LoadRes(Global.EnemyDirPath, config.resName, out prefab))
            return null;
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(mFightNode, false);
        go.transform.localPosition = position;

        SceneEnemy se = go.GetComponent<SceneEnemy>();
        se.InitEnemyInfo(id, position, config);
        // Unlike CreateEnemy, it joins its wave group directly and is never added to mBombEnemys,
        // the monster record or mSceneEntitys.
        mEnemys.Add(se.SceneObjKey, se);

        se.GroupId = groupId;
        if (!mWaveEnemys.TryGetValue(groupId, out var seList))
        {
            seList = new List<SceneEnemy> {se};
            mWaveEnemys.Add(groupId, seList);
        }
        else
        {
            seList.Add(se);
        }
        
        return se;
    }

    /// <summary>
    /// 击杀Enemy
    /// </summary>
    /// <param name="se"></param>
    public void KillEnemy(SceneEnemy se)
    {
        // Only enemies whose GroupId has a wave list count toward souls and the kill chain;
        // KillEnemy does not remove the enemy from mEnemys, which ClearEnemy does.
        if (mWaveEnemys.ContainsKey(se.GroupId))
        {
            mWaveEnemys[se.GroupId].Remove(se);
            
            // The chain count is added to the enemy's souls. For example, with Soul 5 as the third
            // kill in a chain, mMultiKillNum is 2, so 7 souls are granted and FbMultiKill reports
            // 3.
            int soul = se.Soul + mMultiKillNum;
            Singleton<GameManager>.Instance.AddFbSoul(soul);
            if (mMultiKillNum == 0)
            {
                mPerfectKill = true;
            }
            
            mKillSoul += soul;
            mMultiInterrupt = TimeUtils.Now + MultiKillTime;

            // Killing a Giant never completes a wave here, so its kill falls through to the
            // multi-kill branch.
            if (se.EnemyType != AutoConfig.eEnemyType.Giant && mWaveEnemys[se.GroupId].Count == 0)
            {
                if (mPerfectKill)
                {
                    // 完美击杀
                    Singleton<GameManager>.Instance.AddFbSoul(mKillSoul);
                    
                    // 完美击杀发送事件通知
                    Singleton<EventManager>.Instance.Fire(eEventType.FbPerfectKill, se.transform.localPosition);
                }
                // The wave total is reset only when a wave empties, so souls from a Giant kill
                // carry into the next wave's total.
                mKillSoul = 0;
                // 完美击杀结束, 下一波继续生效
                mPerfectKill = true;
            }
            else if(mMultiKillNum > 0)
            {
                // Reported as a count of kills, so the second kill in a chain fires with 2.
                Singleton<EventManager>.Instance.Fire(eEventType.FbMultiKill, mMultiKillNum + 1, se.transform.localPosition);
            }

            mMultiKillNum++;
        }
    }

    /// <summary>
    /// Removes the enemy from its wave and grants its base souls, without chain bonus, chain
    /// counting or wave-clear check.
    /// </summary>
    public void KillEnemyByDarts(SceneEnemy se)
    {
        if (mWaveEnemys.TryGetValue(se.GroupId, out var seList))
        {
            seList.Remove(se);
        }
        Singleton<GameManager>.Instance.AddFbSoul(se.Soul);
    }
    
    /// <summary>
    /// 击杀Boss
    /// </summary>
    /// <param name="se"></param>
    public void KillBoss(SceneEnemy se)
    {
        // Grants only the enemy's base souls, with no wave, chain or collection changes.
        Singleton<GameManager>.Instance.AddFbSoul(se.Soul);
    }

    /// <summary>
    /// 清理Enemy
    /// </summary>
    public void ClearEnemy(SceneEnemy se)
    {
        // Removes se from every tracker it may be in, including mSummon, before releasing it.
        if (mEnemys.ContainsKey(se.SceneObjKey))
        {
            mEnemys.Remove(se.SceneObjKey);
        }

        if (mBombEnemys.ContainsKey(se.SceneObjKey))
        {
            mBombEnemys.Remove(se.SceneObjKey);
        }

        if (mSummon && mSummon.SceneObjKey == se.SceneObjKey)
        {
            mSummon = null;
        }
        
        se.Release();
        // EnemyAllDie fires whenever mEnemys is empty after this call, even when se was not in it,
        // such as the summon.
        mSceneEntitys.Remove(se.transform);

        // 怪物死亡消息通知
        if (mEnemys.Count == 0)
        {
            // 发送消息 所有的怪物死亡
            Singleton<EventManager>.Instance.Fire(eEventType.EnemyAllDie);
        }
    }

    // 所有的Enemy执行动画暂停
    public void AllEnemyTweenPause()
    {
        foreach (var pair in mEnemys)
        {
            pair.Value.OnTweenPause();
        }
    }
    // 所有的Enemy执行动画继续
    public void AllEnemyTweenResume()
    {
        foreach (var pair in mEnemys)
        {
            pair.Value.OnTweenResume();
        }
    }

    /// <summary>
    /// 检测是否符合爆炸情况
    /// </summary>
    /// <param name="args"></param>
    private void CheckBombMonster(object[] args)
    {
        // Bombs self-destruct only in game, only when at least one bomb exists, and only when
        // every remaining enemy is a Bomb or Summon type.
        if (!Singleton<GameManager>.Instance.InGame)
        {
            return;
        }

        if (mBombEnemys.Count == 0)
        {
            return;
        }
        
        // Any other enemy type still alive ends the check without anything exploding.
        foreach (var pair in mEnemys)
        {
            if (pair.Value.EnemyType != AutoConfig.eEnemyType.Bomb &&
                pair.Value.EnemyType != AutoConfig.eEnemyType.Summon)
            {
                return;
            }
        }

        // 执行自爆
        foreach (var bomb in mBombEnemys)
        {
            // Called with both flags false on each tracked bomb.
            bomb.Value.OnDie(false, false);
        }
    }
    
    private void CheckMultiKill(long realTime)
    {
        if (!Singleton<GameManager>.Instance.InGame)
        {
            return;
        }
        
        // The chain stays alive up to and including the deadline; once realTime passes it, the
        // count drops to 0 and mPerfectKill to false, and this repeats every frame until the next
        // kill.
        if (realTime <= mMultiInterrupt)
        {
            return;
        }

        // The next KillEnemy then sees a count of 0 and sets mPerfectKill back to true.
        mMultiKillNum = 0;
        mPerfectKill = false;
    }

    #endregion
}
