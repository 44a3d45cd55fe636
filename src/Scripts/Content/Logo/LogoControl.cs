/*
 * Plays a sequence of tweened logos, each shown for its own time, and can end the sequence at any
 * point. Start hides every logo, StartLogo steps through them while recording which one is
 * showing, and EndLogo uses that index to hide the current logo and reset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using SysaTix.Core.Sceen;

namespace SysaTix.Content.Logo
{
    [System.Serializable]
    public class LogoPage
    {
        public GuiTween tweenLogo;
        public float displayTime = 1.0f;
    }

    public class LogoControl : MonoBehaviour
    {
        /// <summary>
        /// Index of the logo last played in, kept so EndLogo knows which one to hide even when
        /// StartLogo is stopped early.
        /// </summary>
        private int currentLogoIndex = 0;

        [SerializeField] private LogoPage[] logos;
        [SerializeField] private Text textVersion;

        private void Start()
        {
            textVersion.text = SceneControl.Instance.GetApplicationVersionString;
            for (var i = 0; i < logos.Length; i++)
            {
                logos[i].tweenLogo.gameObject.SetActive(false);
            }
        }
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
        }

        public IEnumerator StartLogo()
        {
            var currentLanguage = FileManager.Instance.CurrentLanguage;
            LanguageControl.Instance.ChangeLanguage(currentLanguage);

            // For two logos of 1 s each: A plays in at 1 s, plays out at 3 s, B plays in at 4 s
            // and the loop ends at 5 s with B still shown.
            for (int i = 0; i < logos.Length; ++i)
            {
                yield return new WaitForSeconds(1.0f);
                currentLogoIndex = i;
                logos[i].tweenLogo.PlayForwardAnimation();
                yield return new WaitForSeconds(logos[i].displayTime);
                
                if (i < logos.Length - 1)
                {
                    yield return new WaitForSeconds(1.0f);
                    logos[i].tweenLogo.PlayBackwardAnimation();
                }
            }
        }
        public IEnumerator EndLogo()
        { 
            // An extra second is waited only when the sequence did not reach its last logo.
            if (currentLogoIndex < logos.Length - 1)
            {
                yield return new WaitForSeconds(1.0f);
            }

            if (logos[currentLogoIndex].displayTime > 0)
            {
                logos[currentLogoIndex].tweenLogo.PlayBackwardAnimation();
            }

            currentLogoIndex = 0;
            
            yield return new WaitForSeconds(0.5f);
        }
    }
}
