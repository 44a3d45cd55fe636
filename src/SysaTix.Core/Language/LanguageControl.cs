/*
 * Switches the UI language by loading a language pack through FileManager and pushing fonts and
 * strings into every LanguageChanger. ChangeLanguage starts the LoadLanguage coroutine, which
 * first reloads the pack when needed. It then gives each changer a font chosen by language and
 * style, and the word stored under its index. Instance finds the scene's component on first use,
 * and OnDestroy clears that cached reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SysaTix.Core.Files;

namespace SysaTix.Core.Language
{
    /// <summary>
    /// Each style number in LanguageChanger.FontStyle is an index into fontStyleList of the family
    /// whose language name matches.
    /// </summary>
    [Serializable]
    public class LanguageFontFamily
    {
        public string language = string.Empty;
        public Font[] fontStyleList;
    }

    public class LanguageControl : MonoBehaviour
    {
        private static LanguageControl instance = null;
        private static object thisLock = new object();
        public static LanguageControl Instance
        {
            get
            {
                // The lock serializes the lookup, and FindObjectOfType runs only while no instance
                // is cached; it returns null if the scene has no such component.
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType<LanguageControl>();
                    }
                }

                return instance;
            }
        }

        [SerializeField] private LanguageFontFamily[] fontFamilyList;

        #region LifeCycle
        private void OnDestroy()
        {
            // Clearing the static reference makes Instance search again instead of returning a
            // destroyed component.
            instance = null;
            Resources.UnloadUnusedAssets();
        }
        #endregion

        

        /// <summary>
        /// 해당 언어가 한국어인지 확인합니다.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public bool IsKorean(string language)
        {
            return string.Equals(language, "한국어");
        }

        /// <summary>
        /// 입력한 언어타입으로 언어를 로드하는 코루틴입니다.
        /// LanguageChanger 스크립트가 포함된 오브젝트를 찾아 폰트와 language data pack을 변경해줍니다.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        IEnumerator LoadLanguage(string language)
        {
            if(string.IsNullOrEmpty(language))
            {
                yield break;
            }

            Dictionary<int, string> languageData = FileManager.Instance.LanguageData;

            // Loads the pack when the dictionary is empty or another language is current. Asking
            // again for the loaded language while entries exist skips the load and only reapplies
            // fonts and words.
            if (languageData.Count <= 0 || FileManager.Instance.CurrentLanguage != language)
            {
                FileManager.Instance.LanguagePackDataLoadBytes(language);
            }


            // FindObjectsOfTypeAll also returns inactive objects, so changers on hidden UI are
            // updated as well.
            LanguageChanger[] languageChanger = Resources.FindObjectsOfTypeAll(typeof(LanguageChanger)) as LanguageChanger[];
            if(languageChanger == null)
            {
                yield break;
            }


            for(int i = 0; i < languageChanger.Length; ++i)
            {
                LanguageChanger changer = languageChanger[i];
                // GetLanguageFont returns the first configured font when the language or style is
                // not found, and null only when no families are configured.
                Font font = GetLanguageFont(language, changer.FontStyle);
                if(font != null)
                {
                    changer.SetFont(font);
                }

                string word = string.Empty;
                // Changers whose index has no entry, including the unset -1, keep their current
                // text.
                if(languageData.TryGetValue(changer.LanguageIndex, out word))
                {
                    changer.SetWord(word);
                }
            }

            yield break;
        }

        /// <summary>
        /// 디바이스 기본 언어타입을 반환합니다.
        /// </summary>
        /// <returns></returns>
        public string GetDeviceLanguage()
        {
            string device = string.Empty;
            // The returned names are the language strings that LoadLanguage and GetLanguageFont
            // compare against. Any system language not listed falls back to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    device = "한국어";
                    break;
                case SystemLanguage.English:
                    device = "English";
                    break;
                case SystemLanguage.Japanese:
                    device = "日本語";
                    break;
                case SystemLanguage.ChineseSimplified:
                    device = "简体中文";
                    break;
                case SystemLanguage.ChineseTraditional:
                    device = "繁體中文";
                    break;
                case SystemLanguage.Italian:
                    device = "Italiano";
                    break;
                case SystemLanguage.Russian:
                    device = "Pусский";
                    break;
                case SystemLanguage.Spanish:
                    device = "Español";
                    break;
                case SystemLanguage.German:
                    device = "German";
                    break;
                case SystemLanguage.Turkish:
                    device = "Türkçe";
                    break;
                default:
                    device = "English";
                    break;
            }

            return device;
        }

        /// <summary>
        /// 기본 언어타입을 반환합니다.
        /// </summary>
        /// <returns></returns>
        public string GetDefaultLanguage()
        {
            return "English";
        }

        /// <summary>
        /// 언어변경 코루틴을 호출합니다.
        /// </summary>
        /// <param name="language"></param>
        public void ChangeLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return;
            }

            // LoadLanguage never yields a value, so all loading and updating finishes inside this
            // call.
            StartCoroutine(LoadLanguage(language));
        }

        /// <summary>
        /// 입력된 언어타입의 폰트리소스를 반환합니다. 못찾을 경우 기본값 0번 인덱스 첫번째 폰트를 반환합니다.
        /// </summary>
        /// <param name="language"></param>
        /// <param name="style"></param>
        /// <returns></returns>
        public Font GetLanguageFont(string language, int style)
        {
            if (fontFamilyList == null || fontFamilyList.Length == 0)
            {
                return null;
            }

            LanguageFontFamily family = Array.Find<LanguageFontFamily>(fontFamilyList, data =>
            {
                return data.language == language;
            });

            // An unknown language, or a style beyond the end of its list, falls back to the first
            // font of the first family. For example, style 3 with a two-font list returns
            // fontFamilyList[0].fontStyleList[0].
            if (family == null || family.fontStyleList.Length <= style)
            {
                return fontFamilyList[0].fontStyleList[0];
            }

            return family.fontStyleList[style];
        }
    }
}
