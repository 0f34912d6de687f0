/*
 * Builds a level-select screen with one horizontally paged frame per theme, each filled from a
 * theme JSON file with background images, environment images and level buttons whose prefab
 * depends on progress. InitUI creates the frames, and each frame's load appends to mLevels in
 * global level order, to mLevelCount per level group and to mMoveLimits per theme, so list indexes
 * line up with global levels and theme numbers. Vertical movement inside a frame goes through
 * MoveCurrentFramePosition, which reads the shared CurrentTheme of LevelSelectCtrl and clamps to
 * that theme's limit. OnDisplay either plays the guide's scroll to the boss or jumps to the
 * current level, then refreshes the theme lock overlays.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ValroVo;
using ValroVo.Audio;
using ValroVo.Timer;
using ValroVo.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;

public class LevelSelectView : ViewBase
{
	/// <summary>
	/// Every instantiated level node in global order; a button's index here is the level number
	/// passed to OnClickBtnLevel.
	/// </summary>
	private readonly List<Transform> mLevels = new List<Transform>();
	private readonly List<Transform> mFrameNodes = new List<Transform>();
	/// <summary>
	/// One entry per loaded theme: x is the lowest allowed frame y (minus the JSON maxHeight), y is
	/// the highest (0).
	/// </summary>
	private readonly List<Vector2> mMoveLimits = new List<Vector2>();
	/// <summary>
	/// Level counts per level group in load order, used to turn a global level into a theme index.
	/// </summary>
	private readonly List<int> mLevelCount = new List<int>();
	/// <summary>
	/// Coin thresholds for opening each theme's boss, indexed by theme, so only themes 0 to 2 have
	/// one.
	/// </summary>
	private readonly List<int> BossStar = new List<int> {30, 60, 100};
	private readonly List<bool> mLockStates = new List<bool>();

	[SerializeField] private ScrollRect svFrameNode;
	[SerializeField] private Transform frameNode;
	[SerializeField] private Transform levelLock;
	[SerializeField] private Transform levelOpen;
	[SerializeField] private Transform levelPass;
	[SerializeField] private Transform bossLevelLock;
	[SerializeField] private Transform bossLevelOpen;
	[SerializeField] private Button btnLeft;
	[SerializeField] private Button btnRight;
	[SerializeField] private Transform sprRole;
	[SerializeField] private Transform[] sprLocks;
	[SerializeField] private Transform[] sprUnlocks;

	/// <summary>
	/// Running label counter, pre-incremented, so level labels start at 1 and continue across
	/// themes.
	/// </summary>
	private int mLevel;


	protected override void InitUI()
	{
		InitScrollView();
		InitBtnAnimation();

		InitSprLocks();

		Singleton<DataPointCtrl>.Instance.SendEnterSceneEvent(DPEnterScene.EType.home1);
	}

	protected override void InitEvent()
	{
		// Each loop copies i into level so every closure keeps its own index rather than the final
		// count.
		var i = 0;
		foreach (var item in mLevels)
		{
			var btn = item.GetComponent<Button>();
			var level = i++;
			btn.onClick.AddListener(() =>
			{
				OnClickBtnLevel(level);
				Singleton<AudioManager>.Instance.PlaySound(ESoundName.Knife);
			});
		}

		btnLeft.onClick.AddListener(OnClickBtnLeft);
		btnRight.onClick.AddListener(OnClickBtnRight);
	}

	protected override void OnDisplay()
	{
		// During the guide, horizontal paging is turned off; RollToLevelOne turns it back on when
		// the guide finishes.
		if (!Singleton<GuideCtrl>.Instance.GuideComplete)
		{
			svFrameNode.horizontal = false;
			RollToBossLevel();
		}
		else
		{
			RollToCurrentLevel();
		}

		UpdateLockState();
	}

	protected override void RemoveFromStage()
	{
	}

	protected override void OnUpdate()
	{
	}

	public void RollToBossLevel()
	{
		// Waits one frame, then animates the frame by -5000, which the clamp stops at the theme's
		// lowest limit, and hands level node 15 to the guide when the move ends.
		TimerManager.FrameOnce(eTimerName.LevelSelectResetPosition, 1, true, a =>
		{
			MoveCurrentFramePosition(-5000, false, () =>
			{
				Singleton<GuideCtrl>.Instance.BossAppear(mLevels[15]);
			});
		});
	}

	public void RollToLevelOne()
	{
		// Moves by +5000, clamped to 0, then restores paging and marks the guide complete.
		TimerManager.FrameOnce(eTimerName.LevelSelectResetPosition, 1, true, a =>
		{
			MoveCurrentFramePosition(5000, false, () =>
			{
				svFrameNode.horizontal = true;
				Singleton<GuideCtrl>.Instance.OnGuideComplete();
			});
		});
	}

	private void UpdateLockState()
	{
		var totalLevelCount = 0;
		var lastestLevel = Singleton<GameManager>.Instance.LastestLevel;
		mLockStates.Clear();
		for (var i = 0; i < mFrameNodes.Count && i < mLevelCount.Count; i++)
		{
			var count = mLevelCount[i];
			var lockNode = mFrameNodes[i].Find("locked");
			// A theme is locked when the open level (one past the newest) is below the theme's first
			// global index. With counts 16 and 16 and newest level 10, theme 0 is open (0 ≤ 11) and
			// theme 1 is locked (16 > 11); newest level 15 opens theme 1.
			var state = lastestLevel + 1 < totalLevelCount;
			mLockStates.Add(state);
			lockNode.gameObject.SetActive(state);
			totalLevelCount += count;
		}
	}

	public void RollToCurrentLevel()
	{
		var currentLevel = Singleton<GameManager>.Instance.CurrentLevel;
		if (currentLevel < 0 || currentLevel >= mLevels.Count) return;
		var levelNode = mLevels[currentLevel];
		var level = 0;
		var levelIndex = 0;
		// Walks cumulative group counts to find the theme: with counts 16 and 16 and current level
		// 20, the first total 16 is not above 20, the second total 32 is, so the theme is 1. A
		// level past all totals leaves theme 0.
		for (var i = 0; i < mLevelCount.Count; i++)
		{
			levelIndex += mLevelCount[i];
			if (currentLevel >= levelIndex) continue;
			level = i;
			break;
		}

		// Jumps the pager so theme level sits at x = -level × (ScreenWidth + 100) and records it
		// as the current theme before moving the role marker.
		svFrameNode.content.localPosition = new Vector3(-level * (Global.ScreenWidth + 100), 0, 0);
		Singleton<LevelSelectCtrl>.Instance.CurrentTheme = level;
		MoveSprRole();

		TimerManager.FrameOnce(eTimerName.LevelSelectResetPosition, 1, true, a =>
		{
			// A node above the frame origin (positive y) is brought down by its own y; the
			// completion callback runs only on the animated path, since the immediate path returns
			// before setting it.
			var offset = levelNode.localPosition.y;
			if (offset > 0)
				MoveCurrentFramePosition(-offset, Singleton<GameManager>.Instance.ScrollImmediately,
					Singleton<GameManager>.Instance.LevelScrollComplete);
		});
	}

	private void OnClickBtnLevel(int level)
	{
		// Ignores indexes outside the configured level map and any level beyond the open one,
		// LastestLevel + 1.
		if (level < 0 || level >= Singleton<ConfigManager>.Instance.GetConfig().o_config_level_map.Values.Count) return;
		if (level > Singleton<GameManager>.Instance.LastestLevel + 1) return;

		Singleton<GameManager>.Instance.CurrentLevel = level;
		Singleton<StartCtrl>.Instance.OpenStartDialog();
	}

	private void OnClickBtnLeft()
	{
		svFrameNode.GetComponent<ScrollViewListener>().MovePrePage();
		MoveSprRole();
	}

	private void OnClickBtnRight()
	{
		svFrameNode.GetComponent<ScrollViewListener>().MoveNextPage();
		MoveSprRole();
	}

	private void InitScrollView()
	{
		mFrameNodes.Clear();
		for (var i = 0; i < Global.ThemeCount; i++)
		{
			var themeFrame = Instantiate(frameNode);
			themeFrame.SetParent(svFrameNode.content.transform, false);
			themeFrame.gameObject.SetActive(true);
			// The frame keeps the design width; when the screen is at least as wide as the design
			// and has a different aspect, its height follows the screen aspect, e.g. a 1080×2340
			// screen with design width 720 gives 2340 × 720 / 1080 = 1560.
			var designRatio = Global.ScreenWidth / Global.ScreenHeight;
			var screenRatio = Screen.width * 1f / Screen.height;
			if (designRatio == screenRatio || Screen.width < Global.ScreenWidth)
				themeFrame.GetComponent<RectTransform>().sizeDelta = new Vector2(Global.ScreenWidth, Global.ScreenHeight);
			else
				themeFrame.GetComponent<RectTransform>().sizeDelta =
					new Vector2(Global.ScreenWidth, Screen.height * Global.ScreenWidth / Screen.width);
			mFrameNodes.Add(themeFrame);

			UpdateLevelInfo(i, themeFrame);
		}
	}

	private void InitBtnAnimation()
	{
		// Each arrow slides 30 units outward and back, 0.3 s each way, looping forever.
		var x = btnLeft.transform.localPosition.x - 30;
		btnLeft.transform.DOLocalMoveX(x, 0.3f).SetLoops(-1, LoopType.Yoyo);
		x = btnRight.transform.localPosition.x + 30;
		btnRight.transform.DOLocalMoveX(x, 0.3f).SetLoops(-1, LoopType.Yoyo);
	}

	private void InitSprLocks()
	{
		var lastestLevel = Singleton<GameManager>.Instance.LastestLevel;
		var theme = Global.ThemeLevelIndex.Length - 1;
		for (var i = 0; i < Global.ThemeLevelIndex.Length; i++)
		{
			// Finds the first theme whose end index is above the open level (one past the newest).
			// If none is, theme stays the last.
			if (lastestLevel + 1 >= Global.ThemeLevelIndex[i]) continue;
			theme = i;
			break;
		}

		// Sprites up to and including the found theme show unlocked; later ones show locked.
		// Example: ends 16 and 32 and newest level 20 give open level 21, which passes 16 but not
		// 32, so sprites 0 and 1 are unlocked.
		for (var i = 0; i < sprLocks.Length && i < sprUnlocks.Length; i++)
			if (i <= theme)
			{
				sprUnlocks[i].gameObject.SetActive(true);
				sprLocks[i].gameObject.SetActive(false);
			}
			else
			{
				sprUnlocks[i].gameObject.SetActive(false);
				sprLocks[i].gameObject.SetActive(true);
			}
	}

	private void UpdateLevelInfo(int theme, Transform frameNode)
	{
		TextAsset textAsset;
		// If the theme file fails to load, nothing is added for this theme, including its move
		// limit.
		if (!LoadHelper.LoadRes(Global.JsonLevelInfoDirPath, $"theme{theme}", out textAsset))
		{
			Debug.LogErrorFormat("{0}:InitUI. Load File Error.", GetType().Name);
			return;
		}

		frameNode.Find("level").GetComponent<NodeDrag>().RegisterDragCallback(DragCallback);
		var data = JsonConvert.DeserializeObject<LevelDataInfos>(textAsset.text);
		var levelParent = frameNode.Find("level");
		var bgNode = levelParent.Find("bgNode");
		var environmentNode = levelParent.Find("environmentNode");
		var levelNode = levelParent.Find("levelNode");
		foreach (var kv in data.levelInfo)
		{
			var nodeName = kv.Key;
			var parentNode = bgNode;
			// Keys are routed by whether they contain a child node's name, checked background
			// first; unmatched keys go under the level node. Only keys containing the level node
			// name add a count and create buttons.
			if (nodeName.Contains(bgNode.name))
				parentNode = bgNode;
			else if (nodeName.Contains(environmentNode.name))
				parentNode = environmentNode;
			else if (nodeName.Contains(levelNode.name))
			{
				parentNode = levelNode;
				mLevelCount.Add(kv.Value.Count);
			}
			else
				parentNode = levelNode;

			var storageData = Singleton<StorageManager>.Instance.GetStorageData();
			for (var j = 0; j < kv.Value.Count; j++)
			{
				var nodeInfo = kv.Value[j];
				var spAssetPath = nodeInfo.imageName;
				if (nodeName.Contains(levelNode.name))
				{
					// Open level is one past the newest; level is the global index this node will
					// take in mLevels.
					var lastestLevel = Singleton<GameManager>.Instance.LastestLevel + 1;
					var level = mLevels.Count;
					Transform node;
					// The last entry in each level group is the boss.
					if (j == kv.Value.Count - 1)
					{
						var star = BossStar[theme];
						// The boss opens only when coins strictly exceed the theme threshold;
						// otherwise the locked boss shows the threshold.
						if (Singleton<MoneyCtrl>.Instance.DartsCoin > star)
						{
							node = Instantiate(bossLevelOpen);
							// A level with no saved star count shows the star1 node.
							if (!storageData.LevelStars.TryGetValue(level, out var levelStarNum)) levelStarNum = 1;
							var starNode = node.Find($"star{levelStarNum}");
							// The stars show only once the boss is passed, as on a passed level.
							if (level >= lastestLevel)
								starNode.gameObject.SetActive(false);
							else
								starNode.gameObject.SetActive(true);
						}
						else
						{
							node = Instantiate(bossLevelLock);
							node.Find("textStar").GetComponent<Text>().text = $"{star}";
						}
					}
					else
					{
						// Levels below the open one show as passed, the open one as open, the rest
						// locked; e.g. newest level 4 gives open level 5, so levels 0 to 4 are
						// passed and 5 is open.
						if (level < lastestLevel)
						{
							node = Instantiate(levelPass);
							if (!storageData.LevelStars.TryGetValue(level, out var levelStarNum)) levelStarNum = 1;
							var starNode = node.Find($"star{levelStarNum}");
							starNode.gameObject.SetActive(true);
						}
						else if (level == lastestLevel)
						{
							node = Instantiate(levelOpen);
						}
						else
						{
							node = Instantiate(levelLock);
						}
					}

					node.gameObject.SetActive(true);
					node.SetParent(parentNode, false);
					node.localPosition = nodeInfo.position;
					// A Button with no transition is added so InitEvent can wire clicks by index.
					node.gameObject.AddComponent<Button>().transition = Selectable.Transition.None;

					var txtName = new GameObject {name = "Text"};
					txtName.transform.SetParent(node, false);
					txtName.transform.localPosition = new Vector3(0, -100, 0);
					txtName.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 80);
					var txt = txtName.AddComponent<Text>();
					txt.text = $"第{++mLevel}关";
					// Uses the bsjt font when it loads, otherwise an OS Arial at size 50.
					if (LoadHelper.LoadRes(Global.FontDirPath, "bsjt", out Font font))
						txt.font = font;
					else
						txt.font = Font.CreateDynamicFontFromOSFont("Arial", 50);

					txt.fontSize = 50;
					txt.alignment = TextAnchor.MiddleCenter;
					txt.color = Color.black;

					mLevels.Add(node);
				}
				else
				{
					// Non-level entries become plain images; a sprite that fails to load destroys
					// the empty object.
					var go = new GameObject { name = nodeInfo.name };
					if (LoadHelper.LoadRes(Global.LevelInfoDirPath, spAssetPath, out Sprite sp))
					{
						go.AddComponent<Image>().sprite = sp;
						go.transform.SetParent(parentNode, false);
						go.GetComponent<RectTransform>().sizeDelta = nodeInfo.size;
						go.transform.localPosition = nodeInfo.position;
						go.transform.localScale = nodeInfo.scale;
					}
					else
						Destroy(go);
				}
			}
		}


		// The frame may move down to -maxHeight and up to 0.
		var limit = new Vector2(-data.maxHeight, 0);
		mMoveLimits.Add(limit);
	}

	public void MoveSprRole()
	{
		// Slides the role marker to the x of the current theme's lock sprite over 0.3 s;
		// out-of-range themes are ignored.
		var theme = Singleton<LevelSelectCtrl>.Instance.CurrentTheme;
		if (theme < 0 || theme >= sprLocks.Length) return;
		var x = sprLocks[theme].localPosition.x;
		sprRole.DOLocalMoveX(x, 0.3f).SetEase(Ease.Linear);
	}

	private void DragCallback(float y)
	{
		// Drag deltas apply at once, clamped like any other move.
		MoveCurrentFramePosition(y);
	}

	private void MoveCurrentFramePosition(float offset, bool immediately = true, TweenCallback completeCallback = null)
	{
		// Offsets under 0.1 return early, so neither movement nor the callback happens.
		if (Mathf.Abs(offset) < 0.1) return;
		var theme = Singleton<LevelSelectCtrl>.Instance.CurrentTheme;
		var levelParent = mFrameNodes[theme].Find("level");
		var moveLimit = mMoveLimits[theme];
		var endPos = levelParent.transform.localPosition;
		endPos.y += offset;
		if (endPos.y < moveLimit.x)
			endPos.y = moveLimit.x;
		else if (endPos.y > moveLimit.y) endPos.y = moveLimit.y;

		if (immediately)
		{
			levelParent.transform.localPosition = endPos;
			return;
		}

		// The time scales with the clamped distance: one design screen height takes about 0.77 s.
		var duration = Mathf.Abs(endPos.y - levelParent.transform.localPosition.y) / Global.ScreenHeight / 1.3f;
		levelParent.transform.DOLocalMove(endPos, duration).SetEase(Ease.Linear).onComplete = completeCallback;
	}
}
