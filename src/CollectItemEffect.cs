/*
 * Holds the widget references for one effect card; CollectDialog toggles its badges, icon and buy
 * buttons by collection state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectItemEffect : MonoBehaviour
{
	public Transform sprLock;
	public Transform sprUnlock;
	public Transform sprCurrent;
	public Image imageItem;
	public Transform sprDisable;
	public Button btnBuySoul;
	public Text textPriceSoul;
	public Button btnBuyMoon;
	public Text textPriceMoon;
}
