using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is the view for one role cell. The dialog activates the trial, state and price widgets.
/// </summary>
public class CollectItemRole : MonoBehaviour
{
	public Transform sprLock;
	public Transform sprUnlock;
	public Transform sprCurrent;
	public Image imageItem;
	public Transform sprUnlockable; //可以免费解锁
	public Transform sprTrial; //试玩
	public Button btnBuySoul; //按钮 购买魂魄
	public Text textPriceSoul; //价格 魂魄
	public Button btnBuyMoon; //按钮 购买月光币
	public Text textPriceMoon; //价格 月光币
}
