/*
 * Shark bubble item that captures the current hero on init. Each frame it compares its image's
 * rect with the hero's child "attack" rect. On overlap it damages the hero, is destroyed and plays
 * the bomb sound.
 */
using ValroVo.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ValroVo.SceneObj
{
    /// <summary>
    ///     鲨鱼吐出的泡泡
    /// </summary>
    public class SceneSharkBomb : SceneItem
    {
        [SerializeField] private Image img;
        private ScenePlayer mPlayer;

        protected override void OnRelease()
        {
            // Clearing the hero stops the Update checks after release.
            mPlayer = null;
        }

        public override void OnInit()
        {
            // The hero is captured once; a hero that appears later is not picked up.
            mPlayer = Singleton<FightManager>.Instance.CurrentHero;
            mEntityName = "SharkBomb";
        }

        private void Update()
        {
            if (mPlayer)
            {
                // Requires a child named "attack" under the hero. Its rect is centred at the
                // hero's position plus the child's local offset.
                var attackObj = mPlayer.transform.Find("attack");
                var playerAttackRect = attackObj.GetComponent<RectTransform>().rect;
                playerAttackRect.center = mPlayer.transform.localPosition + attackObj.transform.localPosition;
                var bombRect = img.GetComponent<RectTransform>().rect;
                // The bubble's size comes from the image, but its centre comes from this object's
                // position.
                bombRect.center = transform.localPosition;
                if (bombRect.Overlaps(playerAttackRect))
                {
                    mPlayer.BeAttacked(this);
                    Singleton<FightManager>.Instance.DestoryItem(this);
                    Singleton<AudioManager>.Instance.PlaySound(ESoundName.Bomb);
                }
            }
        }
    }
}
