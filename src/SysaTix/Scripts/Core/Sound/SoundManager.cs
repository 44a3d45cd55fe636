/*
 * Plays short effect clips from a serialized array, subject to the saved effect-sound option, and
 * gives callers helpers that accept the null sources it can return. Each PlayOneShot call creates
 * a child GameObject with its own AudioSource, which is destroyed shortly after the clip ends. The
 * click and warning helpers use array slots 0 and 1 and stay silent in the Logo and Loading
 * scenes.
 */
using SysaTix.Core.Files;
using SysaTix.Core.Sceen;
using UnityEngine;

namespace SysaTix.Core.Sound
{
    /// <summary>
    /// SoundManager Class
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        static SoundManager instance = null;
        static object thisLock = new object();

        /// <summary>
        /// singleton 
        /// </summary>
        public static SoundManager Instance
        {
            // Resolves lazily by searching the scene for a SoundManager. The lock keeps concurrent
            // first accesses from searching twice, and the result is null when no such object
            // exists.
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType<SoundManager>();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 소멸자
        /// </summary>
        private void OnDestroy()
        {
            // Clearing the static reference makes the next Instance access search the scene again
            // instead of returning a destroyed object.
            instance = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 효과음
        /// </summary>
        [SerializeField]
        AudioClip[] clips;

        public AudioSource PlayOneShot(int clipIndex)
        {
            // An index outside 0..clips.Length-1, or disabled effect sounds, yields null;
            // IsPlaying, Play and Stop below all accept that null.
            if (clipIndex < 0 || clips.Length <= clipIndex)
                return null;

            if (!FileManager.Instance.GetOptionValue.useEffectSound)
                return null;

            AudioClip clip = clips[clipIndex];
            GameObject go = new GameObject("audio source");
            go.transform.parent = this.transform;
            // AudioSourceを作る
            var source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            // 効果音を再生
            source.PlayOneShot(clip);
            // クリップの長さと再生中の音の長さを考慮して、オーディオソースを削除する
            Destroy(go, clip.length + 0.5f);

            // The extra half second given to Destroy means a 1.2-second clip's object is removed
            // after 1.7 seconds. After that, the returned source compares equal to null.
            return source;
        }

        public bool IsPlaying(AudioSource source)
        {
            if (source == null)
                return false;

            return source.isPlaying;
        }

        public void Play(AudioSource source)
        {
            if (source == null)
                return;

            source.Play();
        }

        public void Stop(AudioSource source)
        {
            if (source == null)
                return;

            source.Stop();
        }

        public void PlayOneShotClick()
        {
            // Scene names are compared as plain strings, so the click sound is never played while
            // the current scene is Logo or Loading.
            if (SceneControl.Instance.GetCurrentSceneName == "Logo" ||
                SceneControl.Instance.GetCurrentSceneName == "Loading")
                return;

            if (!FileManager.Instance.GetOptionValue.useEffectSound)
                return;

            // Slot 0 of the clips array is the click sound; PlayOneShotWarning uses slot 1.
            PlayOneShot(0);
        }

        public void PlayOneShotWarning()
        {
            if (SceneControl.Instance.GetCurrentSceneName == "Logo" ||
                SceneControl.Instance.GetCurrentSceneName == "Loading")
                return;

            if (!FileManager.Instance.GetOptionValue.useEffectSound)
                return;

            PlayOneShot(1);
        }
    }
}
