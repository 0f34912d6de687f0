/*
 * Owns four Unity AudioSources, for music, sound effects, role voices and a monster-appear cue,
 * all children of an "Audio" node under the main canvas. OnStart, or CreateAudioSource, must run
 * before any play or mute call, because every other member reads these sources. Clips are loaded
 * by name through LoadHelper.LoadRes from directories in Global, and enum member names serve as
 * file names for music and sounds. Muting flips music alone, or effects and role voices together.
 */
using UnityEngine;

namespace ValroVo.Audio
{
    /// <summary>
    ///     音频管理器
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        private Transform mAudioNode;
        private AudioSource mMusicSource;
        private AudioSource mSoundSource;
        private AudioSource mRoleSoundSource;
        private AudioSource mMonsterAppear;

        //b 音乐是否被静音
        public bool MusicMute => mMusicSource.mute;
        //t 声音是否被静音
        public bool SoundMute => mSoundSource.mute;

        public void OnStart()
        {
            CreateAudioSource();
        }

        /// <summary>
        ///     创建音源
        /// </summary>
        public void CreateAudioSource()
        {
            var node = new GameObject
            {
                name = "Audio"
            };
            mAudioNode = node.transform;
            // Needs LogicManager's MainCanvas to exist already. Passing false keeps the node's
            // local values instead of preserving its world position.
            mAudioNode.SetParent(Singleton<LogicManager>.Instance.MainCanvas.transform, false);
            mAudioNode.localPosition = Vector3.zero;
            mAudioNode.SetSiblingIndex(0); //放在第一个,后面都会显示在音频组建的上面

            //创建音乐的音源
            var musicSource = new GameObject
            {
                name = "Music"
            };
            musicSource.transform.SetParent(mAudioNode);
            // Each source sits on its own child object, so music, effects and voices can play and
            // mute independently.
            mMusicSource = musicSource.AddComponent<AudioSource>(); //AudioSource组建

            //创建音效的音源
            var soundSource = new GameObject
            {
                name = "Sound"
            };
            soundSource.transform.SetParent(mAudioNode);
            mSoundSource = soundSource.AddComponent<AudioSource>();

            var roleSoundSource = new GameObject
            {
                name = "RoleSound"
            };
            roleSoundSource.transform.SetParent(mAudioNode);
            mRoleSoundSource = roleSoundSource.AddComponent<AudioSource>();

            var monsterAppear = new GameObject
            {
                name = "MonsterAppear"
            };
            monsterAppear.transform.SetParent(mAudioNode);
            mMonsterAppear = monsterAppear.AddComponent<AudioSource>();
        }

        /// <summary>
        ///     播放音乐
        /// </summary>
        /// <param name="name">音乐名</param>
        /// <param name="loop">是否循环播放</param>
        public void PlayMusic(EMusicName name, bool loop = true)
        {
            AudioClip clip;
            // The enum member name is the asset name. If loading fails, nothing changes and any
            // current music keeps playing.
            if (LoadHelper.LoadRes(Global.MusicDirPath, System.Enum.GetName(typeof(EMusicName), name),
                out clip))
            {
                mMusicSource.clip = clip;
                mMusicSource.loop = loop;
                mMusicSource.Play();
            }
        }

        /// <summary>
        ///     播放音效
        /// </summary>
        /// <param name="name">音效名</param>
        /// <param name="loop">是否循环播放</param>
        public void PlaySound(ESoundName name, bool loop = false)
        {
            AudioClip clip;
            if (LoadHelper.LoadRes(Global.SoundDirPath, System.Enum.GetName(typeof(ESoundName), name),
                out clip))
            {
                mSoundSource.loop = loop;
                // PlayOneShot does not replace the source's clip, so several effects can overlap
                // on this one source.
                mSoundSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        ///     播放角色发音,角色发音使用的是角色自带的audioSource组建自行播放，如果使用了这个会冲掉角色自身的发音
        /// </summary>
        /// <param name="roleId"></param>
        public void PlayRoleSound(int roleId)
        {
            // Role ids missing from the config play nothing.
            if (!Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.TryGetValue(roleId, out var config))
            {
                return;
            }

            // Integer Random.Range excludes its maximum, so the index runs from 0 to Count-1. For
            // example, three names give 0, 1 or 2.
            var randomIndex = Random.Range(0, config.soundName.Count);
            if (LoadHelper.LoadRes(Global.RoleSoundDirPath, config.soundName[randomIndex], out AudioClip clip))
            {
                // Setting the clip and calling Play restarts this source, so a new role voice cuts
                // off the previous one.
                mRoleSoundSource.clip = clip;
                mRoleSoundSource.Play();
            }
        }
        
        public void PlayMonsterAppear()
        {
            // The clip is loaded only once and then cached on the source, so later calls just
            // replay it. If the load fails, Play is still called on a source with no clip.
            if (mMonsterAppear.clip == null && LoadHelper.LoadRes(Global.SoundDirPath, "MonsterAppear", out AudioClip clip))
            {
                mMonsterAppear.clip = clip;
                mMonsterAppear.loop = false;
            }
            mMonsterAppear.Play();
        }

        /// <summary>
        ///     改变音乐状态
        /// </summary>
        public void ChangeMusicState()
        {
            var state = mMusicSource.mute;
            // SoundMute and MusicMute read these flags directly, so no separate state is kept.
            mMusicSource.mute = !state;
        }

        /// <summary>
        ///     改变音效状态
        /// </summary>
        public void ChangeVoiceState()
        {
            var state = mSoundSource.mute;
            // Effects and role voices are flipped one after the other. SoundMute reports only the
            // effects source.
            mSoundSource.mute = !state;
            state = mRoleSoundSource.mute;
            mRoleSoundSource.mute = !state;
        }
    }
}
