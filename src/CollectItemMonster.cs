/*
 * Holds the icon image of one monster card, which CollectDialog sets and dims.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectItemMonster : MonoBehaviour
{
	public Image imageItem;
}
