/*
 * Runs the program's startup sequence and then handles scene changes for as long as the program
 * runs. Start loads the Logo scene, applies the saved resolution and loads language data. It then
 * shows the logo, loads the UIPopup, Loading and Option scenes and asks VersionControl to check
 * the version. The version result, through CallBackVersionCheck and AfterVersionCheck, leads to
 * the Login scene when online or the List scene when offline, or else to a quit prompt. Scene
 * swaps go through SceneChangeBegin and SceneChangeDone, which share currentSceneName, and every
 * quit request passes through ApplicationQuit, gated by IsQuitImmediate.
 */
using SysaTix.Content.Loading;
using SysaTix.Content.Logo;
using SysaTix.Content.Option;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Language;
using SysaTix.Core.Version;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SysaTix.Core.Sceen
{
    /// <summary>
    /// Lives on a GameObject that Awake marks DontDestroyOnLoad, so its session flags and user
    /// fields survive every scene change.
    /// </summary>
    public class SceneControl : MonoBehaviour
    {
        /// <summary>
        /// Holds the last scene this class loaded, and stays empty until Logo has loaded.
        /// SceneChangeStart uses it to unload the previous scene, and SceneChangeDone compares
        /// against it to ignore completions for any other scene.
        /// </summary>
        private string currentSceneName = string.Empty;
        [SerializeField] public string ApplicationVersion = string.Empty;
        [SerializeField] public string UpdateMonth = string.Empty;
        [SerializeField] public string SignUpUrl = string.Empty;
        [SerializeField] public string HomePageUrl = string.Empty;
        [SerializeField] public string ManualURL=string.Empty;
        /// <summary>
        /// Cached by the Instance getter and cleared in OnDestroy, so a destroyed object is never
        /// returned and a later call searches the scenes again.
        /// </summary>
        private static SceneControl instance = null;
        private static object thisLock = new object();

        /// <summary>
        /// Compared with the rounded RAM size using a strict greater-than, so a machine that rounds
        /// to exactly 8 GB does not count as high memory.
        /// </summary>
        private const float HIGH_MEMORY_RAM_SIZE_GB = 8.0f;

        private LoadingControl loadCtrlInstance = null;
        private VersionControl versionCtrlInstance = null;
        private LogoControl logoCtrlInstance = null;
        [SerializeField]
        public bool IsHighRAMMemory;

        [SerializeField]
        public bool IsTestVersion = false;
        [SerializeField]
        private string TestVersion;

        [SerializeField]
        public bool IsTestHistory = false;

        /// <summary>
        /// Searches the loaded scenes only while the cache is null. If no SceneControl exists the
        /// getter returns null, and the next call searches again.
        /// </summary>
        public static SceneControl Instance
        {
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType<SceneControl>();
                    }
                }
                return instance;
            }
        }     

        public string GetCurrentSceneName
        {
            get
            {
                return currentSceneName;
            }
        }

        public bool IsLogin { get; set; } // sessionId 
        public bool IsOffLineMode { get; set; }

        public ProjectListType ProjectFileType { get; set; }
        public string ProjectOrderInfo { get; set; }
        public string UserID { get; set; }
        public string NickName { get; set; }
        public string DeviceUniqueIdentifier { get; private set; }

        public bool IsOnlyDiagnose { get; set; } //진단로그만 남김
        public bool IsMasterCode { get; set; } // checkMaster
        public bool IsRegistMpackAtStart { get; set; } //시작과 동시에 mpack 등록 
        public bool IsLoginWithSessionID { get; set; } //sessionID로 로그인 했는지

        /// <summary>
        /// When IsTestVersion is set, shows the private TestVersion field instead of
        /// ApplicationVersion, with a different prefix.
        /// </summary>
        public string GetApplicationVersionString
        {
            get
            {
                if (!IsTestVersion)
                    return string.Format("revision: {0}", ApplicationVersion);
                else
                    return string.Format("test-rev: {0}", TestVersion);
            }
        }

        /// <summary>
        /// Gate read by ApplicationQuit. While it is false, a quit request is cancelled and a
        /// confirm prompt is shown instead.
        /// </summary>
        public bool IsQuitImmediate { get; set; }

        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// Runs as a coroutine, so each yield waits for a scene load, the logo or a delay before
        /// the next step starts.
        /// </summary>
        IEnumerator Start()
        {
            // Hooks the quit request before anything else runs, so quitting at any later point
            // goes through the confirm logic.
            Application.wantsToQuit += ApplicationQuit;
            Debug.Log(string.Format("system memory size : {0}gb", (SystemInfo.systemMemorySize / 1024.0f).ToString("F1")));
            float ramMemorySize = SystemInfo.systemMemorySize / 1024f;
            // systemMemorySize is in MB. For example, 16384 gives 16.0 GB, which rounds to 16 and
            // counts as high. 8600 gives about 8.4 GB, which rounds to 8 and does not. 8800 gives
            // about 8.6 GB, which rounds to 9 and counts as high.
            IsHighRAMMemory = (HIGH_MEMORY_RAM_SIZE_GB < Mathf.Round(ramMemorySize)) ? true : false;

            IsLogin = false;
            IsOffLineMode = false;
            ProjectFileType = ProjectListType.None;
            ProjectOrderInfo = string.Empty;
            UserID = string.Empty;
            NickName = string.Empty;
            IsOnlyDiagnose = true;
            IsMasterCode = false;
            IsRegistMpackAtStart = false;
            IsLoginWithSessionID = false;
            DeviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;

            yield return SceneManager.LoadSceneAsync("Logo", LoadSceneMode.Additive);
            currentSceneName = "Logo";

            FileManager.Instance.OptionLoadBytes();
            var optionData = FileManager.Instance.GetOptionValue;

            // The "no saved option" branch runs only when both width and height are non-positive.
            // If only one of them is zero, the else branch applies those values as they stand.
            if (optionData.resolution_w <= 0 && optionData.resolution_h <= 0)
            {
                // 만들어진 옵션이 없으면 해상도는 현재상태 플레이어 프리팹 저장은 해상도 변경 감지시 저장
                optionData.resolution_w = PlayerPrefs.GetInt("Screenmanager Resolution Width", Screen.width);
                optionData.resolution_h = PlayerPrefs.GetInt("Screenmanager Resolution Height", Screen.height);
                optionData.fullscreen = Screen.fullScreen;
            }
            else  // PlayerPrefs 에 저장된 옵션과 옵션파일 옵션에 일치하지 않는 경우 일치하도록 옵션 적용
            {
                // GetInt returns 0 when the key is missing, so a missing key always counts as a
                // mismatch and forces SetResolution.
                if (PlayerPrefs.GetInt("Screenmanager Resolution Width") != optionData.resolution_w || PlayerPrefs.GetInt("Screenmanager Resolution Height") != optionData.resolution_h || Screen.fullScreen != optionData.fullscreen)
                {
                    Screen.SetResolution(optionData.resolution_w, optionData.resolution_h, optionData.fullscreen);
                    PlayerPrefs.SetInt("Screenmanager Resolution Width", optionData.resolution_w);
                    PlayerPrefs.SetInt("Screenmanager Resolution Height", optionData.resolution_h);
                    yield return new WaitForSeconds(0.1f);
                }
            }

            FileManager.Instance.LoginInfoLoadBytes();

            // Starts as SUCCESS and changes only through the callback. The check below sees a
            // failure only if the callback has already run when LanguagePackHeaderLoadBytes
            // returns.
            var loadState = FileLoadState.SUCCESS;
            FileManager.Instance.LanguagePackHeaderLoadBytes((state) =>
            {
                loadState = state;
                // Called for every result, but ResourceLoadingFail does nothing when the state is
                // SUCCESS.
                ResourceLoadingFail(ErrorCode.Language_List_Loading_Fail, state);
            });

            if (loadState != FileLoadState.SUCCESS)
                yield break;

            // An empty language in the option file falls back to LanguageControl's default before
            // the language pack data is loaded.
            var languageType = FileManager.Instance.GetOptionValue.language;
            if (string.IsNullOrEmpty(languageType))
            {
                languageType = LanguageControl.Instance.GetDefaultLanguage();
            }
            FileManager.Instance.LanguagePackDataLoadBytes(languageType);

            logoCtrlInstance = FindObjectOfType<LogoControl>();
            // StartLogo is awaited here, while EndLogo waits until StartFirstScene, after the
            // version check, so the logo stays up through all of the loading below.
            yield return logoCtrlInstance.StartLogo();

            yield return SceneManager.LoadSceneAsync("UIPopup", LoadSceneMode.Additive);
            yield return SceneManager.LoadSceneAsync("Loading", LoadSceneMode.Additive);

            yield return SceneManager.LoadSceneAsync("Option", LoadSceneMode.Additive);
            // InitOption is called only after the Option scene has finished loading, because
            // OptionControl.Instance depends on that scene.
            OptionControl.Instance.InitOption();

            // Looked up only after the scenes above have loaded. SceneChangeStart and
            // StartFirstScene use these references later.
            loadCtrlInstance = FindObjectOfType<LoadingControl>();
            versionCtrlInstance = FindObjectOfType<VersionControl>();

            // This callback also receives an error code, so the warning names the specific list
            // that failed.
            FileManager.Instance.ListFilesLoadBytes((code, state) =>
            {
                loadState = state;
                ResourceLoadingFail(code, state);
            });

            if (loadState != FileLoadState.SUCCESS)
                yield break;
            // Startup stops here, and VersionControl continues it by calling CallBackVersionCheck.
            versionCtrlInstance.VersionCheck(this.ApplicationVersion, false, CallBackVersionCheck);
        }

        /// <summary>
        /// Returning false cancels the quit. The first request closes all popups, shows a confirm
        /// prompt and returns false. Confirming sets IsQuitImmediate and calls Quit again, and that
        /// call now returns true. If no popup manager exists, the quit goes through at once.
        /// </summary>
        private bool ApplicationQuit()
        {
            if (!IsQuitImmediate)
            {
                if (UIPopupManager.Instance != null)
                {
                    UIPopupManager.Instance.CloseAll();
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, FileManager.Instance.GetLanguageData(99019),
                        (eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
                }
                else
                    IsQuitImmediate = true;
            }
            return IsQuitImmediate;
        }

        /// <summary>
        /// Does nothing on SUCCESS. Otherwise it shows a warning for the code, and confirming that
        /// warning sets the quit flag and quits, so ApplicationQuit lets the quit through without a
        /// second prompt.
        /// </summary>
        private void ResourceLoadingFail(ErrorCode code, FileLoadState state)
        {
            if (state != FileLoadState.SUCCESS)
            {
                UIPopupManager.Instance.WarningOpen(code, null,
                        (eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
            }
        }

        /// <summary>
        /// Waits for the logo to end, then goes to Login when online or to List when offline.
        /// </summary>
        IEnumerator StartFirstScene(bool isOnLine)
        {
            yield return logoCtrlInstance.EndLogo();
            var sceneName = isOnLine ? "Login" : "List";
            SceneChangeBegin(sceneName);
        }

        /// <summary>
        /// Clears the static cache so Instance does not return a destroyed object.
        /// </summary>
        void OnDestroy()
        {
            instance = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Shows the loading screen, then loads the target scene in the default single mode. It
        /// unloads the previous scene only when the name differs and that scene is still loaded,
        /// then records the new name.
        /// </summary>
        IEnumerator SceneChangeStart(string SceneName)
        {
            yield return loadCtrlInstance.StartLoading();
            yield return SceneManager.LoadSceneAsync(SceneName);
            if (!string.IsNullOrEmpty(currentSceneName) && !string.Equals(currentSceneName, SceneName))
            {
                if (SceneManager.GetSceneByName(currentSceneName).isLoaded)
                {
                    SceneManager.UnloadSceneAsync(currentSceneName);
                }
            }

            currentSceneName = SceneName;
        }

        /// <summary>
        /// Hides the loading screen only if SceneName is still the current scene.
        /// </summary>
        IEnumerator SceneChangeEnd(string SceneName)
        {
            if (!string.Equals(currentSceneName, SceneName))
                yield break;

            yield return loadCtrlInstance.EndLoading();
        }

        /// <summary>
        /// Shows the loading screen and swaps scenes. The loading screen is hidden only when
        /// SceneChangeDone is later called with the same scene name.
        /// </summary>
        public void SceneChangeBegin(string SceneName)
        {
            StartCoroutine(SceneChangeStart(SceneName));
        }

        /// <summary>
        /// A name that does not match the current scene is ignored, so a completion report for a
        /// different scene leaves the loading screen up.
        /// </summary>
        public void SceneChangeDone(string SceneName)
        {
            if (!string.Equals(currentSceneName, SceneName))
                return;

            StartCoroutine(SceneChangeEnd(SceneName));
        }

        /// <summary>
        /// Moves from VersionControl's callback into a coroutine, because the PASS case has to wait
        /// for a download.
        /// </summary>
        private void CallBackVersionCheck(VersionCheckStatus status, string historyURL)
        {
            StartCoroutine(AfterVersionCheck(status, historyURL));
        }

        IEnumerator AfterVersionCheck(VersionCheckStatus status, string historyURL)
        {
            switch (status)
            {
                // Offers offline use. Confirm sets offline mode and opens List, and cancel quits
                // without a second prompt.
                case VersionCheckStatus.OFF_LINE:
                    StringBuilder offLineMessage = new StringBuilder();
                    offLineMessage.AppendLine(FileManager.Instance.GetLanguageData(91048));
                    offLineMessage.AppendLine();
                    offLineMessage.AppendLine(FileManager.Instance.GetLanguageData(91023));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, offLineMessage.ToString(),
                        (eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                UIPopupManager.Instance.WaitClose();
                                IsOffLineMode = true;
                                StartCoroutine(StartFirstScene(false));
                            }
                            else
                            {
                                Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
                    break;
                // Shows a single-button popup, and confirming it quits the program.
                case VersionCheckStatus.DOWNLOAD_FAIL:
                    StringBuilder versionDiffMessage = new StringBuilder();
                    versionDiffMessage.AppendLine(FileManager.Instance.GetLanguageData(91036));
                    versionDiffMessage.AppendLine();
                    versionDiffMessage.AppendLine(FileManager.Instance.GetLanguageData(99006));
                    versionDiffMessage.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, versionDiffMessage.ToString(),
                        (eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                UIPopupManager.Instance.WaitClose();
                                Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
                    break;
                // Skips the history download and goes straight to Login.
                case VersionCheckStatus.TEST:
                    yield return StartFirstScene(true);
                    break;
                case VersionCheckStatus.PASS:
                    // Downloads the update history only when the version check returned a URL, and
                    // waits for it before opening Login.
                    if (!String.IsNullOrEmpty(historyURL))
                    {
                        yield return FileManager.Instance.UpdateHistoryDownload(historyURL, null);
                    }
                    yield return StartFirstScene(true);
                    break;
                // Any other status shows a popup whose only choice is to quit.
                default:
                    StringBuilder versionDiff = new StringBuilder();
                    versionDiff.AppendLine(FileManager.Instance.GetLanguageData(91048));
                    versionDiff.AppendLine();
                    versionDiff.AppendLine(FileManager.Instance.GetLanguageData(99006));
                    versionDiff.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, versionDiff.ToString(),
                        (eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                UIPopupManager.Instance.WaitClose();
                                Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
                    break;
            }
        }
    }
}
