/*
 * Builds the collection screen for one category at a time, read from CollectCtrl's CollectType.
 * For that category it shows the title, a grid of item cards, a completion slider and the two coin
 * balances. UpdateDialog is the single refresh path: OnDisplay calls it, and each tab button calls
 * it after storing the new category. UpdateScrollView clears the grid, instantiates one prefab per
 * entry and passes each card to a RenderItem method. That method picks lock, unlock, current or
 * trial badges from CollectCtrl and wires a click that opens CollectCtrl's popup or claims a
 * reward through TaskManager.
 */
using static AutoConfig;
using DG.Tweening;
using ValroVo;
using ValroVo.UI;
using ValroVo.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收集界面
/// </summary>
public class CollectDialog : DialogBase
{
	/// <summary>
	/// Set per category in UpdateTextTitle.
	/// </summary>
	[SerializeField]
	private Text textTitle; //界面标题

	[SerializeField]
	private ButtonEx btnRole; //人物按钮

	[SerializeField]
	private ButtonEx btnMonster; //怪物按钮

	[SerializeField]
	private ButtonEx btnEffect; //特效按钮

	[SerializeField]
	private ButtonEx btnAchievement; //成就按钮

	/// <summary>
	/// Its content holds the cards and is cleared on every redraw.
	/// </summary>
	[SerializeField]
	private ScrollRect svCollect; //滑动视图

	/// <summary>
	/// Shows the completion ratio of the current category, set in UpdateCollectSlider.
	/// </summary>
	[SerializeField]
	private Slider slider; //滑动条

	[SerializeField]
	private Text textSliderNum; //滑动条文本

	[SerializeField]
	private Text txtSoulNum; //魂魄数量

	[SerializeField]
	private Text txtMoonCoinNum; //月光币数量

	/// <summary>
	/// Only sets the starting tab highlight on the role button; the grid itself is built by
	/// OnDisplay.
	/// </summary>
	protected override void InitUI()
	{
		InitButtonStyle();
	}

	/// <summary>
	/// Each tab button gets one listener that switches the category and redraws.
	/// </summary>
	protected override void InitEvent()
	{
		btnRole.onClick.AddListener(OnClickBtnRole);
		btnMonster.onClick.AddListener(OnClickBtnMonster);
		btnEffect.onClick.AddListener(OnClickBtnEffect);
		btnAchievement.onClick.AddListener(OnClickBtnAchievement);
	}

	/// <summary>
	/// Every display redraws the dialog from the category currently stored in CollectCtrl.
	/// </summary>
	protected override void OnDisplay()
	{
		UpdateDialog();
	}

	protected override void OnUpdate()
	{
	}

	protected override void RemoveFromStage()
	{
	}

	#region 界面控制

	/// <summary>
	/// 初始化按钮样式
	/// </summary>
	private void InitButtonStyle()
	{
		btnRole.OnSelect();
		btnMonster.UnSelect();
		btnEffect.UnSelect();
		btnAchievement.UnSelect();
	}

	/// <summary>
	/// 更新界面元素
	/// </summary>
	public void UpdateDialog()
	{
		UpdateTextTitle();
		UpdateScrollView();
		UpdateCollectSlider();
		UpdateCoinInfo();
		// After redrawing, reports one enter-scene data point for the category; a value outside
		// these four cases sends nothing.
		switch (Singleton<CollectCtrl>.Instance.CollectType)
		{
			case ECollectType.Role:
				Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.hero1);
				break;
			case ECollectType.Monster:
				Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.monster1);
				break;
			case ECollectType.Effect:
				Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.effect1);
				break;
			case ECollectType.Task:
				Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.task);
				break;
		}
	}

	/// <summary>
	/// 更新标题
	/// </summary>
	private void UpdateTextTitle()
	{
		// A category outside these cases leaves the title empty.
		string str = "";
		switch (Singleton<CollectCtrl>.Instance.CollectType)
		{
			case ECollectType.Role:
				str = "人物收集";
				break;
			case ECollectType.Monster:
				str = "怪物收集";
				break;
			case ECollectType.Effect:
				str = "特效收集";
				break;
			case ECollectType.Task:
				str = "成就收集";
				break;
		}
		textTitle.text = str;
	}

	/// <summary>
	/// 更新滑动视图
	/// </summary>
	private void UpdateScrollView()
	{
		// Destroy is deferred to the end of the frame, so childCount stays constant and the index
		// loop reaches every old card; the new cards are appended in the same frame.
		for (int i = 0; i < svCollect.content.childCount; i++)
		{
			Destroy(svCollect.content.GetChild(i).gameObject);
		}

		// Each case below reconfigures this GridLayoutGroup, so the content object is expected to
		// carry one.
		GridLayoutGroup gridLayoutGroup = svCollect.content.GetComponent<GridLayoutGroup>();

		//加载view
		switch (Singleton<CollectCtrl>.Instance.CollectType)
		{
			case ECollectType.Role:
				gridLayoutGroup.cellSize = new Vector2(250f, 300f);
				gridLayoutGroup.spacing = new Vector2(40f, 30f);
				StorageData storageData = Singleton<StorageManager>.Instance.GetStorageData();
				// The role placed first is the trial role when its id is nonzero, otherwise the
				// current owned role.
				int trialId = storageData.CurrentTrialRoleId;

				Transform roleItemPrefab;
				// If the role card prefab can't be loaded the method returns with an empty grid,
				// since the old cards were already destroyed.
				if (!LoadHelper.LoadRes(Global.UIComponentDirPath, "CollectItemRole", out roleItemPrefab))
					return;

				Transform currentRoleItem = Instantiate(roleItemPrefab);
				currentRoleItem.SetParent(svCollect.content, false);
				int roleId = 0;
				if (trialId == 0)
				{
					roleId = storageData.CurrentRoleId;
				}
				else
				{
					roleId = trialId;
				}
				RenderItemRole(currentRoleItem, roleId);

				List<int> roleList = new List<int>();
				// Roles that are owned or on trial follow, sorted by id. A role that is both owned
				// and on trial is added once.
				foreach (int i in storageData.CollectRoleInfos)
				{
					// Skips the role already placed at the top.
					if (i == roleId)
						continue;
					roleList.Add(i);
				}

				foreach (int i in storageData.TrialRoleSkins.Keys)
				{
					if (i == roleId || roleList.Contains(i))
						continue;
					roleList.Add(i);
				}

				// Ascending id order; e.g. current 3, owned {1, 3, 5} and trials {2, 5} give 3
				// first, then 1, 2, 5.
				roleList.Sort(delegate (int a, int b)
				{
					return a - b;
				});

				foreach (int id in roleList)
				{
					Transform roleItem = Instantiate(roleItemPrefab);
					roleItem.SetParent(svCollect.content, false);
					RenderItemRole(roleItem, id);
				}

				// Config roles that are neither current, owned nor on trial go last, also
				// ascending; with config ids 1 to 7 the example above ends 4, 6, 7.
				var roleMap = Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map;
				List<int> untrialOrCollectList = new List<int>();

				foreach (int i in roleMap.Keys)
				{
					if (i == roleId || roleList.Contains(i))
						continue;
					untrialOrCollectList.Add(i);
				}

				untrialOrCollectList.Sort(delegate (int a, int b)
				{
					return a - b;
				});

				foreach (int id in untrialOrCollectList)
				{
					var roleItem = Instantiate(roleItemPrefab);
					roleItem.SetParent(svCollect.content, false);
					RenderItemRole(roleItem, id);
				}
				break;
			case ECollectType.Monster:
				gridLayoutGroup.cellSize = new Vector2(250f, 300f);
				gridLayoutGroup.spacing = new Vector2(40f, 30f);
				var monsterMap = Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map;
				// One card per config entry in dictionary order; the prefab is loaded again for
				// each entry and a failed load skips only that entry.
				foreach (KeyValuePair<int, o_config_monster> item in monsterMap)
				{
					o_config_monster config = item.Value;

					Transform monsterItemPrefab;
					if (!LoadHelper.LoadRes(Global.UIComponentDirPath, "CollectItemMonster", out monsterItemPrefab))
						continue;
					Transform monsterItem = Instantiate(monsterItemPrefab);
					monsterItem.SetParent(svCollect.content, false);
					RenderItemMonster(monsterItem, config);
				}
				break;
			case ECollectType.Effect:
				gridLayoutGroup.cellSize = new Vector2(250f, 300f);
				gridLayoutGroup.spacing = new Vector2(40f, 30f);
				var effectMap = Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map;
				foreach (KeyValuePair<int, o_config_effect> item in effectMap)
				{
					o_config_effect config = item.Value;

					Transform effectItemPrefab;
					if (!LoadHelper.LoadRes(Global.UIComponentDirPath, "CollectItemEffect", out effectItemPrefab))
						continue;
					Transform effectItem = Instantiate(effectItemPrefab);
					effectItem.SetParent(svCollect.content, false);
					RenderItemEffect(effectItem, config);
				}
				break;
			case ECollectType.Task:
				// Achievement cards use a 540-wide cell with no horizontal spacing, unlike the
				// other categories.
				gridLayoutGroup.cellSize = new Vector2(540f, 300f);
				gridLayoutGroup.spacing = new Vector2(0f, 30f);
				var taskMap = Singleton<ConfigManager>.Instance.GetConfig().o_config_task_map;
				foreach (KeyValuePair<int, o_config_task> item in taskMap)
				{
					o_config_task config = item.Value;

					Transform achieveItemPrefab;
					if (!LoadHelper.LoadRes(Global.UIComponentDirPath, "CollectItemAch", out achieveItemPrefab))
						continue;
					Transform achieveItem = Instantiate(achieveItemPrefab);
					achieveItem.SetParent(svCollect.content, false);
					RenderItemAchieve(achieveItem, config);
				}
				break;
		}
	}

	/// <summary>
	/// 更新进度条
	/// </summary>
	private void UpdateCollectSlider()
	{
		// The slider shows owned count over config count; e.g. 7 of 9 roles gives 0.777, shown as
		// 77 after the floor. A category with no config entries counts as complete.
		switch (Singleton<CollectCtrl>.Instance.CollectType)
		{
			case ECollectType.Role:
				int roleCount = Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.Count;
				if (roleCount > 0)
				{
					slider.value = Singleton<CollectCtrl>.Instance.CollectRoleInfos.Count * 1f / roleCount;
				}
				else
				{
					slider.value = 1f;
				}
				break;
			case ECollectType.Monster:
				int monsterCount = Singleton<ConfigManager>.Instance.GetConfig().o_config_monster_map.Count;
				if (monsterCount > 0)
				{
					slider.value = Singleton<CollectCtrl>.Instance.CollectMonsterInfos.Count * 1f / monsterCount;
				}
				else
				{
					slider.value = 1f;
				}
				break;
			case ECollectType.Effect:
				int effectCount = Singleton<ConfigManager>.Instance.GetConfig().o_config_effect_map.Count;
				if (effectCount > 0)
				{
					slider.value = Singleton<CollectCtrl>.Instance.CollectEffectInfos.Count * 1f / effectCount;
				}
				else
				{
					slider.value = 1f;
				}
				break;
			case ECollectType.Task:
				int taskCount = Singleton<ConfigManager>.Instance.GetConfig().o_config_task_map.Count;
				if (taskCount > 0)
				{
					// Achievements use TaskManager's obtained count instead of a CollectCtrl set.
					slider.value = Singleton<TaskManager>.Instance.GetAchieveObtainNum() * 1f / taskCount;
				}
				else
				{
					slider.value = 1f;
				}
				break;
		}
		// Reads slider.value back, so the label shows the value after the Slider applies its own
		// range.
		textSliderNum.text = Mathf.Floor(slider.value * 100).ToString();
	}

	#endregion

	#region 按钮点击事件

	/// <summary>
	/// Each tab handler highlights only its own button and stores the category before redrawing,
	/// because every Update method reads the category back from CollectCtrl.
	/// </summary>
	private void OnClickBtnRole()
	{
		btnRole.OnSelect();
		btnMonster.UnSelect();
		btnEffect.UnSelect();
		btnAchievement.UnSelect();
		Singleton<CollectCtrl>.Instance.SetCollectType(ECollectType.Role);
		UpdateDialog();
	}

	private void OnClickBtnMonster()
	{
		btnRole.UnSelect();
		btnMonster.OnSelect();
		btnEffect.UnSelect();
		btnAchievement.UnSelect();
		Singleton<CollectCtrl>.Instance.SetCollectType(ECollectType.Monster);
		UpdateDialog();
	}

	private void OnClickBtnEffect()
	{
		btnRole.UnSelect();
		btnMonster.UnSelect();
		btnEffect.OnSelect();
		btnAchievement.UnSelect();
		Singleton<CollectCtrl>.Instance.SetCollectType(ECollectType.Effect);
		UpdateDialog();
	}

	private void OnClickBtnAchievement()
	{
		btnRole.UnSelect();
		btnMonster.UnSelect();
		btnEffect.UnSelect();
		btnAchievement.OnSelect();
		Singleton<CollectCtrl>.Instance.SetCollectType(ECollectType.Task);
		UpdateDialog();
	}

	#endregion

	#region 渲染视图

	/// <summary>
	/// 渲染人物Item
	/// </summary>
	private void RenderItemRole(Transform item, int id)
	{
		// An id missing from the role config leaves the card as instantiated, with nothing
		// rendered.
		if (Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(id, out var roleInfo))
		{
			RenderItemRole(item, roleInfo);
		}
	}

	/// <summary>
	/// 渲染人物Item
	/// </summary>
	private void RenderItemRole(Transform item, o_config_role config)
	{
		// The card needs a CollectItemRole; a loaded icon is resized to its texture's pixel size.
		CollectItemRole script = item.GetComponent<CollectItemRole>();
		script.imageItem.gameObject.SetActive(true);
		if (LoadHelper.LoadRes(Global.IconRoleDirPath, config.iconName, out Sprite spr))
		{
			script.imageItem.sprite = spr;
			script.imageItem.GetComponent<RectTransform>().sizeDelta = new Vector2(spr.texture.width, spr.texture.height);
		}


		CollectCtrl collectCtrl = Singleton<CollectCtrl>.Instance;
		// A trial whose end time is still ahead outranks ownership: the trial role gets the
		// current badge and other trial roles get the unlocked badge.
		if (collectCtrl.GetTrialRoleSkinEndTime(config.id) > TimeUtils.Now)
		{
			script.sprTrial.gameObject.SetActive(true);
			if (collectCtrl.TrialRoleId == config.id)
			{
				script.sprCurrent.gameObject.SetActive(true);
			}
			else
			{
				script.sprUnlock.gameObject.SetActive(true);
			}
			// Cards are freshly instantiated on each redraw, so each carries only the listener
			// added here.
			item.GetComponent<Button>().onClick.AddListener(() =>
			{
				Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Role, config.id);
			});
		}
		else
		{
			script.sprTrial.gameObject.SetActive(false);
			if (collectCtrl.CollectRoleInfos.Contains(config.id))
			{
				// An owned role gets the current badge only while TrialRoleId is 0; during a trial
				// it shows as unlocked.
				if (collectCtrl.CurrentRoleId == config.id && collectCtrl.TrialRoleId == 0)
				{
					script.sprCurrent.gameObject.SetActive(true);
				}
				else
				{
					script.sprUnlock.gameObject.SetActive(true);
				}
				item.GetComponent<Button>().onClick.AddListener(() =>
				{
					Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Role, config.id);
				});
			}
			else
			{
				// A locked card gets no click of its own, only the buy button for its currency,
				// and its icon is dimmed to 30 percent grey; any other money type shows no buy
				// button.
				script.sprLock.gameObject.SetActive(true);
				if (config.moneyType == eMoneyType.SoulCoin)
				{
					script.btnBuySoul.gameObject.SetActive(true);
					script.textPriceSoul.text = config.price.ToString();
					script.btnBuySoul.onClick.AddListener(() =>
					{
						Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Role, config.id);
					});
				}
				else if (config.moneyType == eMoneyType.MoonCoin)
				{
					script.btnBuyMoon.gameObject.SetActive(true);
					script.textPriceMoon.text = config.price.ToString();
					script.btnBuyMoon.onClick.AddListener(() =>
					{
						Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Role, config.id);
					});
				}
				script.imageItem.color = new Color(0.3f, 0.3f, 0.3f, 1f);
			}
		}
	}

	/// <summary>
	/// 渲染怪物Item
	/// </summary>
	private void RenderItemMonster(Transform item, o_config_monster config)
	{
		CollectItemMonster script = item.GetComponent<CollectItemMonster>();
		if (LoadHelper.LoadRes(Global.IconMonsterDirPath, config.iconName, out Sprite spr))
		{
			script.imageItem.sprite = spr;
			script.imageItem.GetComponent<RectTransform>().sizeDelta = new Vector2(spr.texture.width, spr.texture.height);
		}
		// Only collected monsters open a popup; the rest are dimmed and get no click.
		if (Singleton<CollectCtrl>.Instance.CollectMonsterInfos.Contains(config.id))
		{
			item.GetComponent<Button>().onClick.AddListener(() =>
			{
				Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Monster, config.id);
			});
		}
		else
		{
			script.imageItem.color = new Color(0.3f, 0.3f, 0.3f, 1f);
		}
	}

	/// <summary>
	/// 渲染特效Item
	/// </summary>
	private void RenderItemEffect(Transform item, o_config_effect config)
	{
		CollectItemEffect script = item.GetComponent<CollectItemEffect>();
		script.imageItem.gameObject.SetActive(true);
		CollectCtrl collectCtrl = Singleton<CollectCtrl>.Instance;
		if (LoadHelper.LoadRes(Global.IconEffectDirPath, config.iconName, out Sprite spr))
		{
			script.imageItem.sprite = spr;
			script.imageItem.GetComponent<RectTransform>().sizeDelta = new Vector2(spr.texture.width, spr.texture.height);
		}
		if (collectCtrl.CollectEffectInfos.Contains(config.id))
		{
			// An effect is current when it is the equipped aura or the equipped hit effect, so two
			// cards can carry the current badge.
			if (collectCtrl.CurrentAuraEffect == config.id || collectCtrl.CurrentHitEffect == config.id)
			{
				script.sprCurrent.gameObject.SetActive(true);
			}
			else
			{
				script.sprUnlock.gameObject.SetActive(true);
			}
			item.GetComponent<Button>().onClick.AddListener(() =>
			{
				Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Effect, config.id);
			});
		}
		else
		{
			script.sprLock.gameObject.SetActive(true);
			if (config.moneyType == eMoneyType.SoulCoin)
			{
				script.btnBuySoul.gameObject.SetActive(true);
				script.textPriceSoul.text = config.price.ToString();
				script.btnBuySoul.onClick.AddListener(() =>
				{
					Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Effect, config.id);
				});
			}
			else if (config.moneyType == eMoneyType.MoonCoin)
			{
				script.btnBuyMoon.gameObject.SetActive(true);
				script.textPriceMoon.text = config.price.ToString();
				script.btnBuyMoon.onClick.AddListener(() =>
				{
					Singleton<CollectCtrl>.Instance.OpenPopupDialog(EPopupType.Effect, config.id);
				});
			}
			// Locked effects are tinted fully black, not the grey used for roles and monsters.
			script.imageItem.color = Color.black;
		}
	}

	/// <summary>
	/// 渲染成就Item
	/// </summary>
	private void RenderItemAchieve(Transform item, o_config_task achieveInfo)
	{
		CollectItemAch script = item.GetComponent<CollectItemAch>();
		// A card without CollectItemAch is left untouched.
		if (!script)
			return;

		// Star achievements take progress from saved level stars rather than TaskManager state,
		// with monsterId as a 1-based chapter index into Global.LevelCount.
		if (achieveInfo.type == eTaskType.Star)
		{
			int level = achieveInfo.monsterId - 1;
			int curNum = 0;
			int targetNum = 0;

			// A chapter index beyond LevelCount keeps 0/0 and a progress of 0.
			if (level < Global.LevelCount.Length)
			{
				int startLevel = 0;
				int endLevel = 0;
				// Adds the level counts of earlier chapters to find the chapter's first level
				// index; e.g. LevelCount {10, 12, 15} and monsterId 2 give levels 10 to 21.
				for (int i = 0; i < Global.LevelCount.Length; i++)
				{
					if (i == level)
					{
						endLevel = startLevel + Global.LevelCount[i];
						break;
					}
					startLevel += Global.LevelCount[i];
				}

				StorageData storageData = Singleton<StorageManager>.Instance.GetStorageData();
				for (int j = startLevel; j < endLevel; j++)
				{
					if (storageData.LevelStars.TryGetValue(j, out int value))
					{
						curNum += value;
					}
				}

				// Each level is worth 3 stars, so the chapter in that example targets 36.
				targetNum = (endLevel - startLevel) * 3;
			}

			script.textCoin.text = $"X{achieveInfo.moonCoin}";
			script.textContent.text = $"{achieveInfo.name}";
			script.textProgress.text = $"{curNum}/{targetNum}";
			float progress = targetNum == 0 ? 0 : (curNum * 1f / targetNum);
			script.slider.value = progress;
			script.textSliderCount.text = Mathf.Floor(progress * 100).ToString();
			// GetReward pays only a task with a stored record.
			Singleton<TaskManager>.Instance.GetAchieveStateInfo(achieveInfo.id, out _);
			// The reward click is wired whatever the progress shown.
			script.itemBg.onClick.AddListener(() =>
			{
				Singleton<TaskManager>.Instance.GetReward(achieveInfo.id);
			});
		}
		else
		{
			TaskManager taskManager = Singleton<TaskManager>.Instance;
			// Other achievement types are filled in only when TaskManager has a state record;
			// otherwise the card keeps its prefab text and gets no click.
			if (taskManager.GetAchieveStateInfo(achieveInfo.id, out AchieveStateInfo achieveStateInfo))
			{
				script.textCoin.text = $"X{achieveInfo.moonCoin}";
				script.textContent.text = $"{achieveInfo.name}";
				script.textProgress.text = $"{achieveStateInfo.currentNum}/{achieveInfo.num}";
				// E.g. 3 of 5 gives 0.6 on the slider and 60 in the label.
				float progress = achieveStateInfo.currentNum * 1f / achieveInfo.num;
				script.slider.value = progress;
				script.textSliderCount.text = Mathf.Floor(progress * 100).ToString();
				script.itemBg.onClick.AddListener(() =>
				{
					Singleton<TaskManager>.Instance.GetReward(achieveInfo.id);
				});
			}
		}
	}

	#endregion

	/// <summary>
	/// 更新魂魄与月币
	/// </summary>
	private void UpdateCoinInfo()
	{
		// Shows the balances from MoneyCtrl; they are refreshed only through UpdateDialog.
		txtMoonCoinNum.text = Singleton<MoneyCtrl>.Instance.MoonCoin.ToString();
		txtSoulNum.text = Singleton<MoneyCtrl>.Instance.SoulCoin.ToString();
	}
}
