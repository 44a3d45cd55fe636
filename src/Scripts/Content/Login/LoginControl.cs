/*
 * Drives the login screen: it routes its buttons and language dropdown to handlers that dispatch
 * on object names, fills the language list, then tries a command-line session login before
 * deciding whether to fill the form. Start runs its steps in a fixed order, and
 * AutoLoginWithSessionID must run before SetLoginScene because the flag it sets makes
 * SetLoginScene leave the form empty. Both the session login and the e-mail login go on to a
 * device check that picks the List or Coupon scene. Update handles Tab and Enter unless a popup is
 * open.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using OBRANOR.Mobile.API.Lite.Services.License;

using SysaTix.Core.Files;
using SysaTix.Core.Defines;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Language;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using SysaTix.Content.Popup;
using SysaTix.Native.WINDOWS;

namespace SysaTix.Content.Login
{
    public class LoginControl : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start while the dropdown is first filled; the dropdown handler writes its
        /// language and change flag, and the login button reads the flag.
        /// </summary>
        private OptionValue optionValue = null;
        [SerializeField] private Text textAppName;
        [SerializeField] private Button btnVersion;
        [SerializeField] private Text textVersion;
        [SerializeField] private InputField inputMail;
        [SerializeField] private InputField inputPW;
        [SerializeField] private Button btnSignUp;
        [SerializeField] private Button btnLogIn;
        [SerializeField] private Button btnQuit;
        [SerializeField] private Button btnMinimize;
        [SerializeField] private Dropdown dropLanguage;

        void Start()
        {
            // Handlers are registered first so the buttons respond as soon as the scene is up;
            // OnDestroy removes them again.
            InitializeLoginPanel();

            var currentLanguage = FileManager.Instance.CurrentLanguage;
            LanguageControl.Instance.ChangeLanguage(currentLanguage);

            textAppName.text = UnityEngine.Application.productName;
            textAppName.gameObject.SetActive(true);
            btnQuit?.gameObject.SetActive(Screen.fullScreen);
            btnMinimize?.gameObject.SetActive(Screen.fullScreen);

            textVersion.text = SceneControl.Instance.GetApplicationVersionString;

            // The list is filled only while the dropdown has no options yet, so a list already
            // present is not added a second time.
            if (dropLanguage.options.Count <= 0)
            {
                var languages = FileManager.Instance.GetLanguages();
                dropLanguage.AddOptions(languages);

                optionValue = FileManager.Instance.GetOptionValue;

                // A saved option wins over the current language; with an empty saved value and a
                // current language of "English", the index of "English" in the list is selected.
                var selectLanguage = string.IsNullOrEmpty(optionValue.language) ? currentLanguage : optionValue.language;
                var selectLanguageIndex = languages.FindIndex(value =>
                {
                    return value.Equals(selectLanguage);
                });

                dropLanguage.value = selectLanguageIndex;
                dropLanguage.RefreshShownValue();
            }
            
            // Order matters: AutoLoginWithSessionID sets IsLoginWithSessionID, which SetLoginScene
            // reads right after to skip filling the saved e-mail and password.
            SceneControl.Instance.SceneChangeDone("Login");
            AutoLoginWithSessionID();
            SetLoginScene();
        }
        private void Update()
        {
            // While a popup is open, keys are ignored so Enter cannot start a login behind it.
            if (UIPopupManager.Instance.IsOpenedPopup())
            {
                return;
            }
            // Tab moves focus between the e-mail and password fields in either direction; if
            // neither has focus, nothing changes.
            if (Input.GetButtonUp("Tab"))
            {
                if (inputMail.isFocused)
                {
                    inputPW.Select();
                    inputPW.ActivateInputField();
                }
                else if (inputPW.isFocused)
                {
                    inputMail.Select();
                    inputMail.ActivateInputField();
                }

            }
            // Enter starts a login whichever field has focus.
            if (Input.GetButtonUp("Enter"))
            {
                OnClickButton(btnLogIn);
            }
        }
        private void OnDestroy()
        {
            RemoveLoginPanel();
            Resources.UnloadUnusedAssets();
        }

        private void SetLoginScene()
        {
            // An existing login, or offline mode, skips the form and goes straight to the List
            // scene.
            if (SceneControl.Instance.IsLogin || SceneControl.Instance.IsOffLineMode)
            {
                SceneControl.Instance.SceneChangeBegin("List");
                return;
            }

            SceneControl.Instance.IsLogin = false;

            // While a command-line session login is under way, the form stays empty and no history
            // popup opens.
            if (SceneControl.Instance.IsLoginWithSessionID)
            {
                return;
            }

            inputMail.text = FileManager.Instance.GetLoginEMail;
            inputPW.text = FileManager.Instance.GetLoginPW;
            if (FileManager.Instance.GetOptionValue.showHistory)
            {
                UIPopupManager.Instance.HistoryOpen();
            }
        }
        private void AutoLoginWithSessionID()
        {
            // Once a session login has been tried, coming back to this scene does not parse the
            // arguments again.
            if(SceneControl.Instance.IsLoginWithSessionID)
            {
                return;
            }

            var commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs == null && commandLineArgs.Length == 0)
            {
                return;
            }

            string sessionId = string.Empty;
            // Each argument containing "-sessionId" is split on ':' and its second piece is kept,
            // so "-sessionId:abc" gives "abc" and a later matching argument overrides an earlier
            // one.
            for(int i = 0; i < commandLineArgs.Length; ++i)
            {
                if (commandLineArgs[i].Contains("-sessionId"))
                {
                    string[] sessionArgs = commandLineArgs[i].Split(':');
                    if (sessionArgs.Length > 1 && !string.IsNullOrEmpty(sessionArgs[1]))
                    {
                         sessionId = sessionArgs[1];
                    }
                }
            }

            if (!string.IsNullOrEmpty(sessionId))
            {
                // The flag is set before the asynchronous login answers, so SetLoginScene, called
                // right after, already sees it.
                SceneControl.Instance.IsLoginWithSessionID = true;
                RalsaBexEX.Login(sessionId, (isSuccess) => {
                    if (isSuccess)
                    {
                        // A registered device goes to List; an unregistered device, or a null
                        // result, goes to Coupon. A failed login changes no scene.
                        RalsaBexEX.CheckDeviceRegistered((CheckDeviceRegisteredResult registeredResult) => {
                            if (registeredResult != null && registeredResult.IsRegistered)
                            {
                                SceneControl.Instance.SceneChangeBegin("List");
                            }
                            else
                            {
                                SceneControl.Instance.SceneChangeBegin("Coupon");
                            }
                        });
                    }
                });
            }
        }

        private void InitializeLoginPanel()
        {
            // Each trigger forwards to OnClickButton, which dispatches on the GameObject name, so
            // renaming an object in the scene changes which branch runs.
            EventTriggerEX.Add(btnSignUp.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) =>
            {
                OnClickButton(btnSignUp);
            });
            EventTriggerEX.Add(btnLogIn.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) =>
            {
                OnClickButton(btnLogIn);
            });
            EventTriggerEX.Add(btnVersion.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) =>
            {
                OnClickButton(btnVersion);
            });
            EventTriggerEX.Add(btnQuit.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) =>
            {
                OnClickButton(btnQuit);
            });
            EventTriggerEX.Add(btnMinimize.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) =>
            {
                OnClickButton(btnMinimize);
            });
            // The new index passed in is ignored; OnDropdownEvent reads item.value itself.
            dropLanguage.onValueChanged.AddListener((eventData) => 
            {
                OnDropdownEvent(dropLanguage);
            });
        }

        /// <summary>
        /// Mirrors InitializeLoginPanel, so no trigger or listener outlives this screen.
        /// </summary>
        private void RemoveLoginPanel()
        {
            EventTriggerEX.Remove(btnSignUp.gameObject);
            EventTriggerEX.Remove(btnLogIn.gameObject);
            EventTriggerEX.Remove(btnVersion.gameObject);
            EventTriggerEX.Remove(btnQuit.gameObject);
            EventTriggerEX.Remove(btnMinimize.gameObject);
            dropLanguage.onValueChanged.RemoveAllListeners();
        }

        private void OnDropdownEvent(Dropdown item)
        {
            if (item.name == "dropLanguage")
            {
                // The option text is stored rather than its index, and isChange defers writing the
                // options file until the login button is pressed.
                optionValue.language = item.options[item.value].text;
                LanguageControl.Instance.ChangeLanguage(optionValue.language);
                optionValue.isChange = true;
            }
        }

        private void OnClickButton(Button btnObject)
        {
            SoundManager.Instance.PlayOneShotClick();
            
            // The click sound plays first, even when the name matches no case.
            switch (btnObject.name)
            {
                case "btnSignUp":
                    Application.OpenURL(SceneControl.Instance.SignUpUrl);
                    break;
                case "btnLogin":
                    {
                        // Pending option changes are written before the network check, so they are
                        // kept even when no login starts.
                        if (optionValue.isChange)
                        {
                            FileManager.Instance.OptionSave();
                        }

                        // With no network, a localized warning is shown and no login is attempted.
                        if (!NetworkEX.IsAlive())
                        {
                            var warning = FileManager.Instance.GetLanguageData(99006);
                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, warning, null);
                            return;
                        }
      
                        RalsaBexEX.Login(inputMail.text, inputPW.text, (isSuccess) =>
                        {
                            if (isSuccess)
                            {
                                // Same device check and scene choice as the session login path.
                                RalsaBexEX.CheckDeviceRegistered((CheckDeviceRegisteredResult registeredResult) =>
                                {
                                    if (registeredResult != null && registeredResult.IsRegistered)
                                    {
                                        SceneControl.Instance.SceneChangeBegin("List");
                                    }
                                    else
                                    {
                                        SceneControl.Instance.SceneChangeBegin("Coupon");
                                    }
                                });
                            }
                        });
                    }
                    break;
                case "btnVersion":
                    UIPopupManager.Instance.HistoryOpen();
                    break;
                case "btnMinimize":
                    WindowsController.Minimize();
                    break;
                case "btnQuit":
                    {
                        var message = FileManager.Instance.GetLanguageData(99019);
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message, (eventData) =>
                        {
                            // Only a confirm quits; cancelling the popup leaves the app running,
                            // and the flag is raised before the quit call.
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                SceneControl.Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        });
                    }
                    break;
            }
        }
    }
}
