/*
 * Drives the options panel, which persists across scenes. Every toggle, button, slider and
 * dropdown is wired to a handler that writes into one OptionValue object taken from FileManager,
 * and that object is saved through FileManager.OptionSave whenever isChange is set. Controls are
 * told apart only by their GameObject names, so renaming one in the scene drops it out of its
 * switch case. Start must run first to register the listeners and cache four buttons, and
 * InitOption must run before any handler fires, because it is the only place optionValue is
 * assigned. OptionMenuOpen refreshes the language, resolution, fullscreen and label state and
 * plays the open tween; OptionMenuClose saves, restores button states and calls the stored close
 * callback once.
 */
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SysaTix.Content.Option
{
    /// <summary>
    /// One instance is expected per run: Instance finds it lazily, and Awake keeps it alive across
    /// scene loads.
    /// </summary>
    public class OptionControl : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// These are the PlayerPrefs keys Unity's standalone player uses for its stored screen
        /// size, so writing them here also sets the size the player starts with next time.
        /// </summary>
        const string RESOLUTION_WIDTH = "Screenmanager Resolution Width";
        const string RESOLUTION_HEIGHT = "Screenmanager Resolution Height";
        const string FULLSCREEN = "Screenmanager Fullscreen mode";

        private static OptionControl instance = null;
        private static readonly object thisLock = new object();

        /// <summary>
        /// Looks up the first OptionControl in the loaded scenes on first use and caches it,
        /// returning null if none exists. Unity overloads == for destroyed objects, so a destroyed
        /// cached instance compares equal to null and triggers a fresh lookup.
        /// </summary>
        public static OptionControl Instance
        {
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                        instance = UnityEngine.Object.FindObjectOfType<OptionControl>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Shared settings object from FileManager. It stays null until InitOption runs, and every
        /// handler below dereferences it.
        /// </summary>
        private OptionValue optionValue;
        /// <summary>
        /// Stored by OptionMenuOpen, then invoked at most once and cleared in OptionMenuClose.
        /// </summary>
        private Action closeCallback;
        /// <summary>
        /// Cached by name in Start. OptionMenuOpen and OptionMenuClose dereference all four, so
        /// buttonOptions must contain buttons with exactly these names.
        /// </summary>
        private UnityEngine.UI.Button btnLogout, btnDeleteOrderFiles, btnBackup, btnRestore;
        /// <summary>
        /// Invoked only after the user confirms the project reset popup; the reset work is whatever
        /// the caller assigns here.
        /// </summary>
        public Action resetCallback;

        [UnityEngine.Header("Main")]
        [UnityEngine.SerializeField] private GuiTween panelOptionTween;                  //옵션 패널
        [UnityEngine.SerializeField] private UnityEngine.UI.Text textAppName;                      //앱 이름
        [UnityEngine.SerializeField] private UnityEngine.UI.Text textVersion;
        [UnityEngine.SerializeField] private UnityEngine.GameObject projectOtions;
        [UnityEngine.SerializeField] private UnityEngine.UI.Dropdown dropLanguage;
        [UnityEngine.SerializeField] private UnityEngine.GameObject panelOpenDataPath;

        [UnityEngine.Header("Resolution")]
        [UnityEngine.SerializeField] private UnityEngine.GameObject goResolution;              //해상도
        [UnityEngine.SerializeField] private UnityEngine.UI.Dropdown dropResolution;           //해상도 리스트
        [UnityEngine.SerializeField] private UnityEngine.UI.Toggle toggleFullscreen;           //전체화면 토글
        /// <summary>
        /// Backs dropResolution in the same order as its options, so a dropdown index maps directly
        /// to an entry in this list.
        /// </summary>
        private List<ResolutionInfo> listResolution = new List<ResolutionInfo>();

        [UnityEngine.Header("Product Label")]
        [UnityEngine.SerializeField] private UnityEngine.GameObject panelProductLabel;      //제품명 팝업판넬
        [UnityEngine.SerializeField] private UnityEngine.UI.Text textProductValue;         //제품 명
        [UnityEngine.SerializeField] private UnityEngine.UI.Text textIdentificationValue;

        [UnityEngine.Header("Control")]
        [UnityEngine.SerializeField] private UnityEngine.UI.Button[] buttonOptions;
        [UnityEngine.SerializeField] private UnityEngine.UI.Button[] btnProjOptions;
        [UnityEngine.SerializeField] private UnityEngine.UI.Toggle[] toggleOptions;
        [UnityEngine.SerializeField] private SliderData[] sliderSpeeds;

        [System.Serializable]
        class SliderData
        {
            public UnityEngine.UI.Slider slider;
            public UnityEngine.UI.Text text;
        }

        /// <summary>
        /// Reports the toggle state, which can differ from Screen.fullScreen until OptionMenuOpen
        /// syncs the toggle.
        /// </summary>
        public bool IsFullscreen { get { return toggleFullscreen.isOn; } }

        void Awake()
        {
            // Keeps the panel loaded across scenes, which Instance and the stored callbacks rely
            // on.
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            textAppName.text = UnityEngine.Application.productName;
            textAppName.gameObject.SetActive(true);

            // Quit and minimize are only offered in fullscreen. The null-conditional skips a
            // button that is not present in the array.
            System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnQuit"))?.gameObject.SetActive(UnityEngine.Screen.fullScreen);
            System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnMinimize"))?.gameObject.SetActive(UnityEngine.Screen.fullScreen);

            textVersion.text = SceneControl.Instance.GetApplicationVersionString;
                      
            for (int i = 0; i < toggleOptions.Length; i++)
            {
                // Copying into a local per iteration gives each closure its own control instead of
                // the last one.
                var item = toggleOptions[i];
                item.onValueChanged.AddListener(eventdata =>
                {
                    OnToggleEvent(item);
                });
            }

            for (int i = 0; i < btnProjOptions.Length; i++)
            {
                var item = btnProjOptions[i];
                // Buttons listen through a PointerClick event trigger rather than onClick. Such
                // triggers fire even on non-interactable buttons, which is why OnButtonEvent
                // checks interactable first.
                EventTriggerEX.Add(btnProjOptions[i].gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, eventData =>
                {
                    OnButtonEvent(item);
                });
            }

            for (int i = 0; i < buttonOptions.Length; i++)
            {
                var item = buttonOptions[i];
                EventTriggerEX.Add(item.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, eventData =>
                {
                    OnButtonEvent(item);
                });

                // Caches the buttons whose interactable state is switched when the panel opens and
                // closes.
                switch (item.name)
                {
                    case "btnLogout":
                        btnLogout = item;
                        break;
                    case "btnDeleteOrderFiles":
                        btnDeleteOrderFiles = item;
                        break;
                    case "btnBackup":
                        btnBackup = item;
                        break;
                    case "btnRestore":
                        btnRestore = item;
                        break;
                }
            }

            for (int i = 0; i < sliderSpeeds.Length; i++)
            {
                var item = sliderSpeeds[i];
                item.slider.onValueChanged.AddListener(eventData =>
                {
                    OnSliderEvent(item);
                });
            }

            // The language and resolution dropdowns and the fullscreen toggle are wired separately
            // because they are not part of the option arrays.
            dropLanguage.onValueChanged.AddListener(eventData =>
            {
                OnDropdownEvent(dropLanguage);
            });

            goResolution.SetActive(true);

            toggleFullscreen.onValueChanged.AddListener(eventData =>
            {
                OnToggleEvent(toggleFullscreen);
            });

            dropResolution.onValueChanged.AddListener(eventData =>
            {
                OnDropdownEvent(dropResolution);
            });

            // The panel starts hidden; OptionMenuOpen shows it through its tween.
            panelOptionTween.gameObject.SetActive(false);

            // The data-path panel is shown only in the macOS and Windows editor or player builds.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
                UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                panelOpenDataPath.SetActive(true);
            }
            else
            {
                panelOpenDataPath.SetActive(false);
            }

            panelProductLabel.SetActive(false);
        }

        void OnDestroy()
        {
            // The null checks matter because Unity's overloaded == reports child controls already
            // destroyed during teardown as null.
            for (int i = 0; i < toggleOptions.Length; i++)
            {
                var item = toggleOptions[i];
                if (item != null)
                    item.onValueChanged.RemoveAllListeners();
            }

            for (int i = 0; i < btnProjOptions.Length; i++)
            {
                var item = btnProjOptions[i];
                if (item != null)
                    EventTriggerEX.Remove(item.gameObject);
            }

            for (int i = 0; i < buttonOptions.Length; i++)
            {
                var item = buttonOptions[i];
                if (item != null)
                    EventTriggerEX.Remove(item.gameObject);
            }

            for (int i = 0; i < sliderSpeeds.Length; i++)
            {
                var item = sliderSpeeds[i].slider;
                if (item != null)
                    item.onValueChanged.RemoveAllListeners();
            }

            if (dropLanguage != null)
                dropLanguage.onValueChanged.RemoveAllListeners();

            if (dropResolution != null)
                dropResolution.onValueChanged.RemoveAllListeners();

            if (toggleFullscreen != null)
                toggleFullscreen.onValueChanged.RemoveAllListeners();

            listResolution.Clear();

            // Releases assets left unreferenced after the listeners and resolution list are
            // dropped.
            UnityEngine.Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Writes to disk only when a handler has flagged a change since the last reset of
        /// isChange.
        /// </summary>
        void Save()
        {
            if (optionValue.isChange)
                FileManager.Instance.OptionSave();
        }

        /// <summary>
        /// Rebuilds the resolution list and dropdown so the current size is listed and selected.
        /// OptionMenuOpen calls this each time the panel opens.
        /// </summary>
        void ResetResolutionList()
        {
            // Falls back to the live screen size when the PlayerPrefs keys are absent.
            optionValue.resolution_w = UnityEngine.PlayerPrefs.GetInt(RESOLUTION_WIDTH, UnityEngine.Screen.width);
            optionValue.resolution_h = UnityEngine.PlayerPrefs.GetInt(RESOLUTION_HEIGHT, UnityEngine.Screen.height);

            listResolution.Clear();
            // The current size goes in first so it is listed even when it is not among
            // Screen.resolutions. The existence check then drops its duplicate, along with sizes
            // that repeat at other refresh rates.
            listResolution.Add(new ResolutionInfo(optionValue.resolution_w, optionValue.resolution_h));

            for (int i = 0; i < UnityEngine.Screen.resolutions.Length; i++)
            {
                int _width = UnityEngine.Screen.resolutions[i].width;
                int _height = UnityEngine.Screen.resolutions[i].height;

                if (!listResolution.Exists(x => x.width == _width && x.height == _height))
                {
                    listResolution.Add(new ResolutionInfo(_width, _height));
                }
            }

            // Sorts descending by the key width*10000+height. For example, 1920x1080 gives
            // 19201080 and 1280x720 gives 12800720; the comparator returns 1 when a's key is
            // smaller, so 1920x1080 comes first.
            listResolution.Sort((a, b) =>
            {
                return ((a.width * 10000) + a.height) < ((b.width * 10000) + b.height) ? 1 : (((a.width * 10000) + a.height) == ((b.width * 10000) + b.height)) ? 0 : -1;
            });

            dropResolution.ClearOptions();
            List<string> _tmplist = new List<string>();
            foreach (var item in listResolution)
            {
                // Option text is built from the same sorted list, keeping dropdown indexes aligned
                // with listResolution.
                _tmplist.Add(string.Format("{0} x {1}", item.width, item.height));
            }
            dropResolution.AddOptions(_tmplist);
            _tmplist = null;

            // FindIndex always succeeds because the current size was added above. ClearOptions
            // resets the value to 0, and assigning a different index here raises onValueChanged,
            // which runs the dropResolution branch of OnDropdownEvent.
            dropResolution.value = listResolution.FindIndex(x => x.width == optionValue.resolution_w && x.height == optionValue.resolution_h);
            dropResolution.RefreshShownValue();
        }

        /// <summary>
        /// Fills the product-label texts. Each dot-separated version part is parsed as an int to
        /// strip leading zeros, so "01.02.003" becomes "1.2.3". A non-numeric part makes int.Parse
        /// throw.
        /// </summary>
        void SetLabel()
        {
            var _build = SceneControl.Instance.ApplicationVersion;
            var _versionResult = _build.Split('.')
                                       .Select(part => int.Parse(part).ToString());
            _build = string.Join(".", _versionResult);

            // The localized strings are format templates: the first takes the update month and the
            // version, the second takes only the version.
            textProductValue.text = string.Format(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_81001), SceneControl.Instance.UpdateMonth, _build);
            textIdentificationValue.text = string.Format(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_81002), _build);
        }

        /// <summary>
        /// Loads the shared settings and pushes them into the controls. This must run before any
        /// handler, since those handlers all use optionValue.
        /// </summary>
        public void InitOption()
        {
            optionValue = FileManager.Instance.GetOptionValue;

            // An empty stored language falls back to LanguageControl's default.
            string _language = string.IsNullOrEmpty(optionValue.language) ? LanguageControl.Instance.GetDefaultLanguage() : optionValue.language;
            LanguageControl.Instance.ChangeLanguage(_language);

            // Setting isOn raises onValueChanged when the state changes, so OnToggleEvent also
            // runs here, playing the click sound and setting isChange.
            for (int i = 0; i < toggleOptions.Length; i++)
            {
                var item = toggleOptions[i];
                var _key = item.name;
                switch (_key)
                {
                    // Gray acts as the default. It is on when the stored color is white, or when
                    // the color equals that of its child "Color" image.
                    case "toggleBG_Gray":
                        {
                            if (optionValue.projectBGColor == UnityEngine.Color.white)
                                item.isOn = true;
                            else
                            {
                                item.isOn = false;
                                var color = item.transform.Find("Color");
                                if (color != null && optionValue.projectBGColor == color.GetComponent<UnityEngine.UI.Image>().color)
                                    item.isOn = true;
                            }
                        }
                        break;

                    // Black and green are on only when the stored color exactly equals their own
                    // child "Color" image color.
                    case "toggleBG_Black":
                        {
                            if (optionValue.projectBGColor == UnityEngine.Color.white)
                                item.isOn = false;
                            else
                            {
                                item.isOn = false;
                                var color = item.transform.Find("Color");
                                if (color != null && optionValue.projectBGColor == color.GetComponent<UnityEngine.UI.Image>().color)
                                    item.isOn = true;
                            }
                        }
                        break;

                    case "toggleBG_Green":
                        {
                            if (optionValue.projectBGColor == UnityEngine.Color.white)
                                item.isOn = false;
                            else
                            {
                                item.isOn = false;
                                var color = item.transform.Find("Color");
                                if (color != null && optionValue.projectBGColor == color.GetComponent<UnityEngine.UI.Image>().color)
                                    item.isOn = true;
                            }
                        }
                        break;

                    case "toggleSound":
                        item.isOn = optionValue.useEffectSound;
                        break;

                    case "toggleInternational":
                        item.isOn = optionValue.dentalType == DentalType.International;
                        break;

                    case "toggleUniversal":
                        item.isOn = optionValue.dentalType == DentalType.Universal;
                        break;
                }
            }

            // Assigning slider.value raises onValueChanged when the value changes, so
            // OnSliderEvent also runs and sets isChange.
            for (int i = 0; i < sliderSpeeds.Length; i++)
            {
                var item = sliderSpeeds[i];
                var slider = item.slider;
                var text = item.text;
                var _key = slider.name;
                switch (_key)
                {
                    case "sliderCTZoom":
                        slider.value = optionValue.ctCamZoomSpeed;
                        break;
                    case "sliderCTMove":
                        slider.value = optionValue.ctCamMoveSpeed;
                        break;
                    case "sliderSTLZoom":
                        slider.value = optionValue.stlCamZoomSpeed;
                        break;
                    case "sliderSTLMove":
                        slider.value = optionValue.stlCamMoveSpeed;
                        break;
                    case "sliderSTLRotate":
                        slider.value = optionValue.stlCamRotateSpeed;
                        break;
                }
                // Labels show the stored value plus 5: a stored 0 reads "5" and a stored -2 reads
                // "3". OnSliderEvent uses the same rule.
                float _value = 5f + slider.value;
                text.text = _value.ToString();
            }
        }

        /// <summary>
        /// 옵션 팝업 열기 
        /// </summary>
        public void OptionMenuOpen(Action callbackClose)
        {
            // The callback runs later in OptionMenuClose.
            closeCallback = callbackClose;

            // In the Project scene, the project-specific controls are enabled and the account and
            // file-management buttons are locked.
            if (string.Equals(SceneControl.Instance.GetCurrentSceneName, "Project"))
            {
                foreach (var _selectable in projectOtions.GetComponentsInChildren<UnityEngine.UI.Selectable>())
                {
                    _selectable.interactable = true;
                }
                btnLogout.interactable = false;
                btnDeleteOrderFiles.interactable = false;
                btnBackup.interactable = false;
                btnRestore.interactable = false;
                // The product-label button is shown only when the current language is Korean.
                // OnDropdownEvent applies the same rule when the language changes.
                bool _showButton = LanguageControl.Instance.IsKorean(FileManager.Instance.CurrentLanguage);
                System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnProductLabel"))?.gameObject.SetActive(_showButton);
            }
            else
            {
                // Outside the Project scene, logout is offered only for an online, logged-in
                // session.
                btnLogout.interactable = SceneControl.Instance.IsLogin && !SceneControl.Instance.IsOffLineMode;
            }

            // The language list is filled only once, the first time the dropdown has no options.
            // If the current language is missing from the list, FindIndex returns -1.
            if (dropLanguage.options.Count <= 0)
            {
                var languages = FileManager.Instance.GetLanguages();
                dropLanguage.AddOptions(languages);

                int defaultindex = languages.FindIndex(value => value.Equals(FileManager.Instance.CurrentLanguage));
                dropLanguage.value = defaultindex;
                dropLanguage.RefreshShownValue();
            }

            // The resolution list is refreshed on every open because PlayerPrefs or the screen may
            // have changed since the last open.
            ResetResolutionList();

            // When the value differs, setting isOn runs OnToggleEvent's fullscreen branch. That
            // branch only resizes if the toggle and Screen.fullScreen disagree, which they no
            // longer do here.
            toggleFullscreen.isOn = UnityEngine.Screen.fullScreen;

            SetLabel();

            // Button visibility follows the toggle just synced from the screen.
            System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnQuit"))?.gameObject.SetActive(IsFullscreen);
            System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnMinimize"))?.gameObject.SetActive(IsFullscreen);

            panelOptionTween.PlayForwardAnimation();
        }

        /// <summary>
        /// 옵션 팝업 닫기
        /// </summary>
        public void OptionMenuClose()
        {
            // Saving happens before isChange is cleared below, so edits made during this session
            // are written.
            Save();

            // Undoes the Project-scene setup from OptionMenuOpen by locking the project controls
            // and unlocking the four cached buttons.
            foreach (var _selectable in projectOtions.GetComponentsInChildren<UnityEngine.UI.Selectable>())
            {
                _selectable.interactable = false;
            }

            btnLogout.interactable = true;
            btnDeleteOrderFiles.interactable = true;
            btnBackup.interactable = true;
            btnRestore.interactable = true;

            // Hides the panel directly, without a closing tween.
            panelOptionTween.gameObject.SetActive(false);
            // The flag is reset so the next save only happens after new edits.
            optionValue.isChange = false;
            // The callback is cleared after one call, so a second close does not invoke it again.
            if (closeCallback != null)
                closeCallback();
            closeCallback = null;
        }

        /// <summary>
        /// Records a toggle change into optionValue. It is called both by user clicks and by isOn
        /// assignments in InitOption and OptionMenuOpen.
        /// </summary>
        void OnToggleEvent(UnityEngine.UI.Toggle item)
        {
            SoundManager.Instance.PlayOneShotClick();

            var _key = item.name;
            switch (_key)
            {
                // Each background toggle copies its own child "Color" image color whenever its
                // state changes; isOn is not checked.
                case "toggleBG_Gray":
                    {
                        var color = item.transform.Find("Color");
                        if (color != null)
                        {
                            optionValue.isChange = true;
                            optionValue.projectBGColor = color.GetComponent<UnityEngine.UI.Image>().color;
                        }
                    }
                    break;

                case "toggleBG_Black":
                    {
                        var color = item.transform.Find("Color");
                        if (color != null)
                        {
                            optionValue.isChange = true;
                            optionValue.projectBGColor = color.GetComponent<UnityEngine.UI.Image>().color;
                        }
                    }
                    break;

                case "toggleBG_Green":
                    {
                        var color = item.transform.Find("Color");
                        if (color != null)
                        {
                            optionValue.isChange = true;
                            optionValue.projectBGColor = color.GetComponent<UnityEngine.UI.Image>().color;
                        }
                    }
                    break;

                case "toggleSound":
                    optionValue.isChange = true;
                    optionValue.useEffectSound = item.isOn;
                    break;

                // Only the toggle turning on records the dental type, so the off event from its
                // paired toggle is ignored.
                case "toggleInternational":
                    if (item.isOn)
                    {
                        optionValue.isChange = true;
                        optionValue.dentalType = DentalType.International;
                    }
                    break;

                case "toggleUniversal":
                    if (item.isOn)
                    {
                        optionValue.isChange = true;
                        optionValue.dentalType = DentalType.Universal;
                    }
                    break;

                // Fullscreen is stored on every change, but the screen is only resized when the
                // toggle disagrees with the actual screen state.
                case "toggleFullscreen":
                    {
                        optionValue.fullscreen = toggleFullscreen.isOn;
                        optionValue.isChange = true;

                        if (UnityEngine.Screen.fullScreen != toggleFullscreen.isOn)
                        {
                            // Reapplies the stored resolution with the new fullscreen flag and
                            // mirrors the size into Unity's screen PlayerPrefs keys.
                            UnityEngine.Screen.SetResolution(optionValue.resolution_w, optionValue.resolution_h, optionValue.fullscreen);
                            UnityEngine.PlayerPrefs.SetInt(RESOLUTION_WIDTH, optionValue.resolution_w);
                            UnityEngine.PlayerPrefs.SetInt(RESOLUTION_HEIGHT, optionValue.resolution_h);
                            // Saves immediately instead of waiting for OptionMenuClose, because
                            // the screen change has already taken effect.
                            Save();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Dispatches a click by button name. Most cases that act on data first ask for
        /// confirmation through a popup and act only on CONFIRM.
        /// </summary>
        void OnButtonEvent(UnityEngine.UI.Button item)
        {
            // Required because the PointerClick trigger fires even on buttons made
            // non-interactable in OptionMenuOpen.
            if (!item.interactable)
                return;
            SoundManager.Instance.PlayOneShotClick();
            var _key = item.name;
            switch (_key)
            {
                case "btnProjReset":
                    {
                        StringBuilder _message = new StringBuilder();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_93003));
                        _message.AppendLine();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_93004));
                        _message.AppendLine();
                        // The third line is highlighted in orange through a rich-text color tag.
                        // The delete-files and logout popups do the same.
                        _message.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_93007));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, _message.ToString(), _type =>
                        {
                            if (_type == PopupEvent.CONFIRM)
                                resetCallback?.Invoke();
                        });
                    }
                    break;

                // Zeroes the stored speeds. Setting each slider to 0 runs OnSliderEvent only for
                // sliders not already at 0, which refreshes their labels to "5" and sets isChange.
                case "btnCamReset":
                    optionValue.ctCamZoomSpeed = 0f;
                    optionValue.ctCamMoveSpeed = 0f;
                    optionValue.stlCamZoomSpeed = 0f;
                    optionValue.stlCamMoveSpeed = 0f;
                    optionValue.stlCamRotateSpeed = 0f;
                    for (int i = 0; i < sliderSpeeds.Length; i++)
                    {
                        sliderSpeeds[i].slider.value = 0f;
                    }
                    break;


                // Logout first requires a network connection. A session-ID login only gets an
                // informational popup; any other login asks for confirmation and then calls
                // RalsaBexEX.Logout.
                case "btnLogout":
                    {
                        if (!NetworkEX.IsAlive())
                        {
                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_99006), null);
                            return;
                        }

                        if (SceneControl.Instance.IsLoginWithSessionID)
                        {
                            StringBuilder _message = new StringBuilder();
                            _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91094));
                            _message.AppendLine();
                            _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91095));

                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, _message.ToString(), null);
                        }
                        else
                        {
                            StringBuilder _message = new StringBuilder();
                            _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91014));
                            _message.AppendLine();
                            _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91015));
                            _message.AppendLine();
                            _message.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91016));

                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, _message.ToString(), _type =>
                            {
                                if (_type == PopupEvent.CONFIRM)
                                    RalsaBexEX.Logout(isSuccess =>
                                        {
                                            if (isSuccess)
                                            {
                                                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91014), null);
                                                // Reached only when isSuccess is true, so this
                                                // disables the logout button after a successful
                                                // logout.
                                                btnLogout.interactable = !isSuccess;
                                            }
                                        });
                            });
                        }
                    }
                    break;

                // After confirmation, opens the persistent data folder in the system file browser.
                case "btnPathOpen":
                    {
                        StringBuilder _message = new StringBuilder();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_80019));
                        _message.AppendLine();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91079));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, _message.ToString(), _type =>
                        {
                            if (_type == PopupEvent.CONFIRM)
                                Core.Defines.OpenInFileBrowser.Open(Core.Defines.FilePath.GetPersistentPath());
                        });
                    }
                    break;

                // After confirmation, deletes all projects through FileManager and then reports
                // completion in a second popup.
                case "btnDeleteOrderFiles":
                    {
                        StringBuilder _message = new StringBuilder();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91026));
                        _message.AppendLine();
                        _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91027));
                        _message.AppendLine();
                        _message.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91028));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, _message.ToString(), _type =>
                        {
                            if (_type == PopupEvent.CONFIRM)
                            {
                                FileManager.Instance.ProjectDeleteAll();

                                // The closure captured this StringBuilder, so it is emptied and
                                // reused for the completion message.
                                _message.Remove(0, _message.Length);
                                _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91026));
                                _message.AppendLine();
                                _message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91033));
                                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, _message.ToString(), null);
                            }
                        });
                    }
                    break;

                // The confirm button goes through the same close path, which saves any pending
                // changes.
                case "btnOptionConfirm":
                    OptionMenuClose();
                    break;

                case "btnVersion":
                    UIPopupManager.Instance.HistoryOpen();
                    break;

                case "btnMinimize":
                    {
                        // Only shown in fullscreen; see Start and OptionMenuOpen.
                        Native.WINDOWS.WindowsController.Minimize();
                    }
                    break;

                case "btnQuit":
                    {
                        string _message = FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_99019);
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, _message, eventData =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                // The flag is set before quitting so SceneControl can tell that an
                                // immediate quit was confirmed.
                                SceneControl.Instance.IsQuitImmediate = true;
                                UnityEngine.Application.Quit();
                            }
                        });
                    }
                    break;

                case "btnBackup":
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_80022));
                        message.AppendLine();
                        message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91089));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message.ToString(), eventData =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                // The backup and restore work is delegated to FileManager once the
                                // user confirms.
                                FileManager.Instance.StartBackup();
                            }
                        });
                    }
                    break;

                case "btnRestore":
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_80023));
                        message.AppendLine();
                        message.AppendLine(FileManager.Instance.GetLanguageData(LanguageDataType.DATAKEY_91090));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message.ToString(), eventData =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                FileManager.Instance.RestoreProject();
                            }
                        });
                    }
                    break;

                case "btnProductLabel":
                    // Opens the product-label popup. Its texts were filled by SetLabel when the
                    // panel opened.
                    panelProductLabel.SetActive(true);
                    break;

                case "btnProductLabelClose":
                    panelProductLabel.SetActive(false);
                    break;

                case "btnManualLink":
                    UnityEngine.Application.OpenURL(SceneControl.Instance.ManualURL);
                    break;
            }
        }

        /// <summary>
        /// Updates the label and stores the slider value under the setting chosen by the slider's
        /// name. A slider with an unknown name only updates its label.
        /// </summary>
        void OnSliderEvent(SliderData item)
        {
            // A slider with no label still stores its value.
            if (item.text != null)
            {
                float _value = 5f + item.slider.value;
                item.text.text = _value.ToString();
            }

            var _key = item.slider.name;
            switch (_key)
            {
                case "sliderCTZoom":
                    optionValue.ctCamZoomSpeed = item.slider.value;
                    optionValue.isChange = true;
                    break;

                case "sliderCTMove":
                    optionValue.ctCamMoveSpeed = item.slider.value;
                    optionValue.isChange = true;
                    break;

                case "sliderSTLZoom":
                    optionValue.stlCamZoomSpeed = item.slider.value;
                    optionValue.isChange = true;
                    break;

                case "sliderSTLMove":
                    optionValue.stlCamMoveSpeed = item.slider.value;
                    optionValue.isChange = true;
                    break;

                case "sliderSTLRotate":
                    optionValue.stlCamRotateSpeed = item.slider.value;
                    optionValue.isChange = true;
                    break;
            }
        }

        /// <summary>
        /// Handles both dropdowns, which are told apart by GameObject name.
        /// </summary>
        void OnDropdownEvent(UnityEngine.UI.Dropdown item)
        {
            var _key = item.name;
            switch (_key)
            {
                case "dropLanguage":
                    {
                        SoundManager.Instance.PlayOneShotClick();

                        optionValue.isChange = true;
                        // The displayed option text itself serves as the language key passed to
                        // LanguageControl.
                        optionValue.language = item.options[item.value].text;
                        LanguageControl.Instance.ChangeLanguage(optionValue.language);
                        bool _showButton = LanguageControl.Instance.IsKorean(optionValue.language);
                        System.Array.Find(buttonOptions, x => string.Equals(x.name, "btnProductLabel"))?.gameObject.SetActive(_showButton);
                    }
                    break;

                case "dropResolution":
                    {
                        // The index is valid for listResolution because ResetResolutionList built
                        // the list and the options together in the same order.
                        optionValue.resolution_w = listResolution[item.value].width;
                        optionValue.resolution_h = listResolution[item.value].height;
                        optionValue.isChange = true;
                        // GetInt returns 0 when a key is absent, so the first choice made without
                        // stored keys always resizes. Otherwise the screen is only resized when
                        // the pick differs from the stored size, and the new size is saved at
                        // once.
                        if (UnityEngine.PlayerPrefs.GetInt(RESOLUTION_WIDTH) != optionValue.resolution_w || UnityEngine.PlayerPrefs.GetInt(RESOLUTION_HEIGHT) != optionValue.resolution_h)
                        {
                            UnityEngine.Screen.SetResolution(optionValue.resolution_w, optionValue.resolution_h, optionValue.fullscreen);
                            UnityEngine.PlayerPrefs.SetInt(RESOLUTION_WIDTH, optionValue.resolution_w);
                            UnityEngine.PlayerPrefs.SetInt(RESOLUTION_HEIGHT, optionValue.resolution_h);
                            Save();
                        }
                    }
                    break;
            }
        }
    }
}
