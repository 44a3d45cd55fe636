/*
 * Shows and hides a tweened loading overlay through coroutines that a caller yields on.
 * StartLoading activates the overlay, plays it in and waits a second; EndLoading waits a second,
 * plays it out and deactivates it half a second later.
 */
using System.Collections;
using UnityEngine;
using SysaTix.Core.GuiTweener;

namespace SysaTix.Content.Loading
{
    public class LoadingControl : MonoBehaviour
    {
        [SerializeField] private GuiTween LoadingTween;

        private void Awake()
        {
            // Keeps this overlay alive across scene loads, so one instance can cover a scene
            // change from start to end.
            DontDestroyOnLoad(gameObject);
        }
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
        }

        public IEnumerator StartLoading()
        {
            LoadingTween.gameObject.SetActive(true);
            LoadingTween.PlayForwardAnimation();
            
            yield return new WaitForSeconds(1.0f);
        }
        
        public IEnumerator EndLoading()
        {
            yield return new WaitForSeconds(1.0f);
            
            LoadingTween.PlayBackwardAnimation();

            yield return new WaitForSeconds(0.5f);
            
            LoadingTween.gameObject.SetActive(false);
        }
    }
}
