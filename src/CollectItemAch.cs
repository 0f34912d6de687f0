/*
 * Holds the widget references for one achievement card, which CollectDialog fills with reward,
 * name, progress and a claim click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CollectItemAch : MonoBehaviour
{
	[SerializeField]
	public Button itemBg;

	[SerializeField]
	public Text textCoin;

	[SerializeField]
	public Text textContent;

	[SerializeField]
	public Text textProgress;

	[SerializeField]
	public Slider slider;

	[SerializeField]
	public Text textSliderCount;
}
