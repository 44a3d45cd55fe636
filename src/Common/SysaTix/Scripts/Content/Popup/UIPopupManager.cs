/*
 * Runs a single MonoBehaviour that shows one modal panel at a time: a message popup, a login form,
 * a version history view, or a download or upload progress panel, plus a separate wait overlay.
 * Every open method first checks currentPopup. If another managed panel is showing, it stores its
 * arguments in a PopupInfoValue on popupLists and returns. Every close method hides its panel and
 * calls CloseBG, which replays the oldest queued request once no panel is active. Clicks reach
 * OnEventButton through event triggers and are dispatched by GameObject name. Warning text for
 * error codes is assembled from FileManager language strings.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sound;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SysaTix.Core.Defines.EventTriggerEX;
using static SysaTix.Core.Defines.NetworkEX;

namespace SysaTix.Content.Popup
{
    /// <summary>
    /// 다중으로 오픈 가능한 팝업창 
    /// </summary>
    public class UIPopupManager : MonoBehaviour
    {
        #region instance

        /// <summary>
        /// Cached result of the scene lookup made in Instance. OnDestroy resets it, so the next
        /// access searches the scene again.
        /// </summary>
        private static UIPopupManager instance = null;
        private static System.Object thisLock = new System.Object();

        /// <summary>
        /// Lazily finds the component in the loaded scenes on first access and caches it.
        /// FindObjectOfType returns null when no such component exists, so callers get null in that
        /// case. The lock only guards the lookup and assignment.
        /// </summary>
        public static UIPopupManager Instance
        {
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType<UIPopupManager>();
                    }
                }

                return instance;
            }
        }

        #endregion instance

        #region private value

        /// <summary>
        /// Which managed window is currently shown. The open methods accept a request immediately
        /// only when this is CLOSE, and CloseBG sets it back to CLOSE. Requests that arrive while a
        /// window is shown wait in popupLists in arrival order, with their arguments boxed in an
        /// object array.
        /// </summary>
        private PopupWindowType currentPopup;

        /// <summary>
        /// value copy container
        /// </summary>
        private Queue<PopupInfoValue> popupLists = new Queue<PopupInfoValue>();

        #endregion private value

        #region variable

        /// <summary>
        /// Shared backdrop that is activated with every managed panel and hidden by CloseBG only
        /// when none of the five panels is active.
        /// </summary>
        [Header("Manager")]
        [SerializeField]
        private GameObject popupBG;

        /// <summary>
        /// Clicks on the backdrop are registered in AddEvent, but the "btnPopupBG" case in
        /// OnEventButton does nothing, so the backdrop does not dismiss anything and only plays the
        /// click sound.
        /// </summary>
        [SerializeField]
        private Button btnPopupBG;

        /// <summary>
        /// Handler for the message popup's buttons. PopupOpen sets it, and PopupClose clears it
        /// before hiding the panel, so a handler never outlives the popup it was given with.
        /// </summary>
        private Action<PopupEvent> callBackPopupEvent;

        /// <summary>
        /// Inspector-filled group of references for one panel. Each panel reads its slots by fixed
        /// index: the popup uses objs[0] as a Text; history uses objs[0] Text and objs[1] Toggle;
        /// download uses objs[0] and objs[1] Text and objs[2] Slider; login uses objs[0] Text and
        /// inputFields[0] and [1] for e-mail and password.
        /// </summary>
        [System.Serializable]
        public class PanelObject
        {
            [SerializeField]
            public GuiTween tweenPanel;

            [SerializeField]
            public Text textPanel;

            [SerializeField]
            public GameObject[] objs;

            [SerializeField]
            public InputField[] inputFields;

            [SerializeField]
            public Button[] buttons;
        }

        /// <summary>
        /// Buttons under this panel are looked up by name in PopupOpen and OnEventButton, so scene
        /// object names must match those string literals exactly.
        /// </summary>
        [Header("Popup")]
        [SerializeField]
        private PanelObject panelPopup;

        /// <summary>
        /// inputFields[0] is read as the e-mail and inputFields[1] as the password, both when
        /// prefilling in LoginOpen and when submitting in OnEventButton.
        /// </summary>
        [Header("Login")]
        [SerializeField]
        private PanelObject panelLogin;

        /// <summary>
        /// objs[1] must carry a Toggle whose state is stored inverted as the showHistory option.
        /// </summary>
        [Header("Version history")]
        [SerializeField]
        private PanelObject panelHistory;

        /// <summary>
        /// Cancel handlers for the progress panels. Each is set by its open method, invoked by its
        /// cancel button, and cleared by its close method.
        /// </summary>
        private Action<PopupEvent> callBackDownloadCancel;
        private Action<PopupEvent> callBackUploadCancel;

        /// <summary>
        /// objs[2] must carry a Slider, which DownloadOpen resets to 0 and DownloadProgress
        /// updates.
        /// </summary>
        [Header("Progress")]
        [SerializeField]
        private PanelObject panelDownload;

        [Header("Upload")]
        [SerializeField]
        private PanelObject panelUpload;

        /// <summary>
        /// Plain GameObject outside the queue: it is not tracked by currentPopup, not checked by
        /// IsOpenedPopup and not hidden by CloseAllPanel.
        /// </summary>
        [Header("Wait")]
        [SerializeField]
        private GameObject panelWait;
        #endregion variable

        #region method

        /// <summary>
        /// Array.Find returns null when no button has the given name, which is why PopupOpen calls
        /// through ?. and skips missing buttons.
        /// </summary>
        private Button GetButton(Button[] buttons, string name)
        {
            return Array.Find(buttons, x => string.Equals(x.name, name));
        }
        /// <summary>
        /// Keeps the manager and its panels alive across scene loads. The static instance is not
        /// assigned here; it is filled on the first Instance access.
        /// </summary>
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// The order matters. All panels are hidden first, and AddEvent then ends with PopupClose,
        /// whose CloseBG sees no active panel and sets currentPopup to CLOSE, so open requests can
        /// be shown.
        /// </summary>
        private void Start()
        {
            panelWait.SetActive(false);
            CloseAllPanel();
            AddEvent();
        }

        /// <summary>
        /// Unhooks the triggers and clears the cached instance so that Instance does not hand out a
        /// destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            RemoveEvent();
            instance = null;
            Resources.UnloadUnusedAssets();
        }

        #region Event Controll

        /// <summary>
        /// Registers a PointerClick trigger on the backdrop and on every button of the five panels,
        /// each routed to OnEventButton with the button it was created for.
        /// </summary>
        private void AddEvent()
        {
            Add(btnPopupBG.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(btnPopupBG); });

            for (int i = 0; i < panelPopup.buttons.Length; i++)
            {
                // Copying into a variable declared inside the loop body gives each lambda its own
                // button; capturing i instead would make every handler read the final index.
                Button button = panelPopup.buttons[i];
                Add(button.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(button); });
            }

            for (int i = 0; i < panelDownload.buttons.Length; i++)
            {
                Button button = panelDownload.buttons[i];
                Add(button.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(button); });
            }

            for (int i = 0; i < panelUpload.buttons.Length; i++)
            {
                Button button = panelUpload.buttons[i];
                Add(button.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(button); });
            }

            for (int i = 0; i < panelHistory.buttons.Length; i++)
            {
                Button button = panelHistory.buttons[i];
                Add(button.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(button); });
            }

            for (int i = 0; i < panelLogin.buttons.Length; i++)
            {
                Button button = panelLogin.buttons[i];
                Add(button.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) => { OnEventButton(button); });
            }

            // Resets the popup panel and runs CloseBG, which leaves currentPopup at CLOSE because
            // Start has already deactivated every panel.
            PopupClose();
        }

        /// <summary>
        /// Mirrors AddEvent panel by panel so that each registered trigger is removed on
        /// destruction.
        /// </summary>
        private void RemoveEvent()
        {
            // Unity's overloaded == treats already-destroyed objects as null, so these checks skip
            // buttons torn down earlier in the same destruction pass.
            if (btnPopupBG != null) Remove(btnPopupBG.gameObject);

            for (int i = 0; i < panelPopup.buttons.Length; i++)
            {
                Button button = panelPopup.buttons[i];
                if (button != null) Remove(button.gameObject);
            }

            for (int i = 0; i < panelDownload.buttons.Length; i++)
            {
                Button button = panelDownload.buttons[i];
                if (button != null) Remove(button.gameObject);
            }

            for (int i = 0; i < panelUpload.buttons.Length; i++)
            {
                Button button = panelUpload.buttons[i];
                if (button != null) Remove(button.gameObject);
            }

            for (int i = 0; i < panelHistory.buttons.Length; i++)
            {
                Button button = panelHistory.buttons[i];
                if (button != null) Remove(button.gameObject);
            }

            for (int i = 0; i < panelLogin.buttons.Length; i++)
            {
                Button button = panelLogin.buttons[i];
                if (button != null) Remove(button.gameObject);
            }
        }

        /// <summary>
        /// Deactivates only the five tween panels. The backdrop, the wait overlay and the stored
        /// callbacks are left untouched. The open methods call it before playing their forward
        /// animation so that only one panel shows.
        /// </summary>
        private void CloseAllPanel()
        {
            panelPopup.tweenPanel.gameObject.SetActive(false);
            panelDownload.tweenPanel.gameObject.SetActive(false);
            panelUpload.tweenPanel.gameObject.SetActive(false);
            panelHistory.tweenPanel.gameObject.SetActive(false);
            panelLogin.tweenPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 팝업창의 열림 여부를 확인하며 하나라도 열려있지 않는 상태에는 팝업창들을 숨긴다.
        /// </summary>
        private void CloseBG()
        {
            // Another panel is still active, so the backdrop stays and nothing is dequeued; the
            // request waits for that panel's close.
            if (IsOpenedPopup())
                return;

            popupBG.SetActive(false);

            // Must be CLOSE before the replay below, otherwise the replayed open call would see a
            // busy state and push the request straight back onto the queue.
            currentPopup = PopupWindowType.CLOSE;

            // 다음팝업 대기 상태에서 팝업창 슬립
            if (0 < popupLists.Count)
            {
                // Only one request is replayed per call. Because the replayed panel is now active,
                // later entries wait until it closes. For example, PopupOpen during a download
                // queues; DownloadClose then reaches here and shows that popup.
                PopupInfoValue popup = popupLists.Dequeue();
                switch (popup.window)
                {
                    case PopupWindowType.POPUP:
                        // The casts assume the object layout written by the matching open method:
                        // objects[0] is the text and objects[1] is the callback. A null callback
                        // survives the cast as null.
                        PopupOpen(popup.type, (string)popup.objects[0], (Action<PopupEvent>)popup.objects[1]);
                        break;
                    case PopupWindowType.DOWNLOAD:
                        DownloadOpen((string)popup.objects[0], (Action<PopupEvent>)popup.objects[1]);
                        break;
                    case PopupWindowType.UPLOAD:
                        UploadOpen((string)popup.objects[0], (Action<PopupEvent>)popup.objects[1]);
                        break;
                    case PopupWindowType.HISTORY:
                        // History entries carry no objects. The replay reloads the history data
                        // through HistoryOpen, and the panel appears only after that load
                        // succeeds.
                        HistoryOpen();
                        break;
                    case PopupWindowType.LOGIN:
                        LoginOpen((string)popup.objects[0]);
                        break;
                }

                popup.Clear();
                popup = null;
            }
        }

        /// <summary>
        /// Single click handler for every managed button. It dispatches on the GameObject name
        /// rather than the reference, so a renamed button matches no case and only plays the click
        /// sound.
        /// </summary>
        private void OnEventButton(Button btnObject)
        {
            SoundManager.Instance.PlayOneShotClick();

            string strName = btnObject.name;

            switch (strName)
            {
                #region Simple Popup

                case "btnPopupBG": break;
                // The handler runs before PopupClose. A handler that opens another popup therefore
                // finds currentPopup still at POPUP and queues it, and PopupClose then clears the
                // old handler and lets CloseBG show the new request.
                case "btnPopupCheck": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.CHECK); PopupClose(); break;
                case "btnPopupCancel": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.CANCEL); PopupClose(); break;
                case "btnPopupConfirm": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.CONFIRM); PopupClose(); break;

                case "btnExitCancel": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.CANCEL); PopupClose(); break;
                case "btnExitWithoutSave": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.EXIT_WITHOUT_SAVE); PopupClose(); break;
                case "btnSaveAndExit": if (callBackPopupEvent != null) callBackPopupEvent(PopupEvent.SAVE_AND_EXIT); PopupClose(); break;

                #endregion Simple Popup

                #region Download

                // The cancel handler is called before DownloadClose clears it; after the close, a
                // second click has no handler to reach.
                case "btnDownCancel":
                    {
                        if (callBackDownloadCancel != null) callBackDownloadCancel(PopupEvent.CANCEL);
                    }
                    DownloadClose();
                    break;

                #endregion

                #region Upload

                // Same order as the download cancel: notify with CANCEL first, then clear the
                // handler and hide the panel.
                case "btnUploadCancel":
                    {
                        if (callBackUploadCancel != null) callBackUploadCancel(PopupEvent.CANCEL); UploadClose();
                    }
                    break;

                #endregion

                #region History

                case "btnHistoryExit":
                    // The toggle is stored inverted. A checked toggle saves showHistory as false,
                    // and ShowUpdateHistory sets isOn to the negation again, so the stored value
                    // round-trips.
                    FileManager.Instance.GetOptionValue.showHistory = !panelHistory.objs[1].GetComponent<Toggle>().isOn;
                    FileManager.Instance.OptionSave();
                    HistoryClose();
                    break;

                #endregion

                #region Login

                case "btnLogin":
                    {
                        // If IsAlive returns false, no login is attempted and the login panel
                        // stays open. Because currentPopup is still LOGIN, PopupOpen queues this
                        // message, and it appears once the login panel closes.
                        if (!IsAlive())
                        {
                            PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006), null);
                            break;
                        }

                        // Local Action Popup
                        Action<bool> LoginResultPopup = new Action<bool>(isSuccess =>
                        {
                            // Builds the result message for both outcomes. The first line and the
                            // blank line are the same in each case; only the two closing lines
                            // differ with isSuccess.
                            StringBuilder warning = new StringBuilder();
                            if (isSuccess)
                            {
                                warning.AppendLine(FileManager.Instance.GetLanguageData(10002));
                                warning.AppendLine();
                                warning.AppendLine(FileManager.Instance.GetLanguageData(91082));
                                warning.AppendLine(FileManager.Instance.GetLanguageData(91083));
                            }
                            else
                            {
                                warning.AppendLine(FileManager.Instance.GetLanguageData(10002));
                                warning.AppendLine();
                                warning.AppendLine(FileManager.Instance.GetLanguageData(91002));
                                warning.AppendLine(FileManager.Instance.GetLanguageData(99004));
                            }

                            PopupOpen(PopupButtonType.CHECK, warning.ToString(), null);
                        });

                        // Closing first returns currentPopup to CLOSE before the asynchronous
                        // login, so the result popup can open directly when the callback fires
                        // instead of waiting in the queue.
                        LoginClose();

                        // 서비스 로그인 -> 사용자 정보 유무에 따라서 알림 창
                        RalsaBexEX.Login(panelLogin.inputFields[0].text, panelLogin.inputFields[1].text,
                            new Action<bool>(isLoginSuccess =>
                            {
                                // Success requires both steps. A failed login, or a successful
                                // login followed by a failed user-info request, ends in the same
                                // failure message.
                                if (isLoginSuccess)
                                {
                                    // The wait overlay covers the user-info request and is outside
                                    // the queue, so it can show while no managed panel is active.
                                    WaitOpen();
                                    RalsaBexEX.GetUserInfo(new Action<bool>(isGetInfoSuccess =>
                                    {
                                        // Closed before the result popup opens, whatever the
                                        // outcome of the request.
                                        WaitClose();
                                        if (isGetInfoSuccess)
                                        {
                                            LoginResultPopup(true);
                                            return;
                                        }
                                        LoginResultPopup(false);
                                    }));
                                    return;
                                }
                                LoginResultPopup(false);
                            }));
                        break;
                    }

                    #endregion
            }
        }

        #endregion Event Controll

        #endregion method

        /// <summary>
        /// 열려있는 모든 팝업을 종료
        /// </summary>
        public void CloseAll()
        {
            // Each close runs CloseBG, so the calls ahead of the last find other panels still
            // active and return early. popupLists is not emptied, so a pending request can still
            // be dequeued and opened by one of these closes.
            PopupClose();
            UploadClose();
            DownloadClose();
            WaitClose();
            LoginClose();
            HistoryClose();
        }
        /// <summary>
        /// 팝업창들의 열림 여부를 확인
        /// </summary>
        /// <returns></returns>
        public bool IsOpenedPopup()
        {
            // activeInHierarchy is also false when a parent object is inactive. The wait overlay
            // is not part of this check.
            return panelPopup.tweenPanel.gameObject.activeInHierarchy
                || panelDownload.tweenPanel.gameObject.activeInHierarchy
                || panelUpload.tweenPanel.gameObject.activeInHierarchy
                || panelHistory.tweenPanel.gameObject.activeInHierarchy
                || panelLogin.tweenPanel.gameObject.activeInHierarchy;
        }

        #region Simple Popup

        /// <summary>
        /// Popup Open
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strText"></param>
        /// <param name="call"></param>
        public void PopupOpen(PopupButtonType type, string strText, Action<PopupEvent> call = null)
        {
            // Busy path: the text and callback are boxed in the order CloseBG unpacks them, and
            // nothing is shown or played now.
            if (currentPopup != PopupWindowType.CLOSE)
            {
                popupLists.Enqueue(new PopupInfoValue()
                {
                    window = PopupWindowType.POPUP,
                    type = type,
                    objects = new object[] { strText, call }
                });
                return;
            }
            // Claimed before any UI work, so a request arriving from inside this call, or before
            // the panel closes, is queued.
            currentPopup = PopupWindowType.POPUP;

            SoundManager.Instance.PlayOneShotWarning();

            // Each type enables its own set of button objects and disables the rest. The hidden
            // ones keep their triggers, but they cannot be clicked while inactive.
            switch (type)
            {
                case PopupButtonType.CHECK:
                    GetButton(panelPopup.buttons, "btnPopupCheck")?.gameObject.SetActive(true);
                    GetButton(panelPopup.buttons, "btnPopupConfirm")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitWithoutSave")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnSaveAndExit")?.gameObject.SetActive(false);
                    break;
                case PopupButtonType.CONFIRM_CANCEL:
                    GetButton(panelPopup.buttons, "btnPopupCheck")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupConfirm")?.gameObject.SetActive(true);
                    GetButton(panelPopup.buttons, "btnPopupCancel")?.gameObject.SetActive(true);
                    GetButton(panelPopup.buttons, "btnExitCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitWithoutSave")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnSaveAndExit")?.gameObject.SetActive(false);
                    break;
                case PopupButtonType.EXIT:
                    GetButton(panelPopup.buttons, "btnPopupCheck")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupConfirm")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitCancel")?.gameObject.SetActive(true);
                    GetButton(panelPopup.buttons, "btnExitWithoutSave")?.gameObject.SetActive(true);
                    GetButton(panelPopup.buttons, "btnSaveAndExit")?.gameObject.SetActive(true);
                    break;
                // Shows text with no buttons, so only the delayed close below dismisses it and no
                // click event reaches the handler.
                case PopupButtonType.TIMER:
                    GetButton(panelPopup.buttons, "btnPopupCheck")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupConfirm")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnPopupCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitCancel")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnExitWithoutSave")?.gameObject.SetActive(false);
                    GetButton(panelPopup.buttons, "btnSaveAndExit")?.gameObject.SetActive(false);
                    // Invoke looks up the method by its string name, so renaming PopupClose would
                    // silently stop the auto-close. After one second, PopupClose clears the
                    // handler and runs CloseBG.
                    Invoke("PopupClose", 1f);
                    break;
                default:
                    return;
            }

            // The message text is assigned before the panel is activated, so the forward animation
            // starts with the final content.
            panelPopup.objs[0].GetComponent<Text>().text = strText;

            CloseAllPanel();
            popupBG.SetActive(true);
            panelPopup.tweenPanel.PlayForwardAnimation();

            // Only a non-null callback replaces the stored handler.
            if (call != null) callBackPopupEvent = call;
        }

        public void PopupClose()
        {
            // Clearing the handler first means that anything triggered from CloseBG below,
            // including a replayed PopupOpen, starts without the old handler.
            callBackPopupEvent = null;

            // Description Text 초기화
            Text descText = panelPopup.objs[0].GetComponent<Text>();
            // The text and all buttons are reset so that the next PopupOpen starts from a blank
            // panel and re-enables only the buttons its type needs.
            if (descText != null) descText.text = string.Empty;

            // 버튼 초기화
            foreach (var button in panelPopup.buttons) button.gameObject.SetActive(false);

            panelPopup.tweenPanel.gameObject.SetActive(false);

            // The panel is deactivated before CloseBG so that IsOpenedPopup no longer counts it.
            CloseBG();
        }

        #endregion Simple Popup

        #region Warning Popup

        /// <summary>
        /// Appends localized text for file, order and upload related codes. Codes not listed here
        /// append nothing, which lets WarningOpen pass every code through all three lookup methods.
        /// Cases that read args[0] need a non-null args with at least one element.
        /// </summary>
        private void GetWarning(ErrorCode code, string[] args, ref StringBuilder warning, ref string subSysCode)
        {
            switch (code)
            {
                case ErrorCode.Not_Exist_Order_Number_on_Online_Order_List:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91038), args[0]);
                    warning.Append("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91066));
                    break;

                case ErrorCode.Not_Exist_Saved_Project_File_For_Order_Number:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91039), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Not_Exist_Local_Project_File_For_Order_Number:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91039), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Not_Exist_Project_File_For_Order_Number:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91040), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Not_Exist_File_Path_For_Project_Files:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91062), args[0]);
                    warning.AppendLine();
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91067));
                    break;

                case ErrorCode.Not_Found_AttachedFiles:

                    // File을 찾을 수 없습니다.
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91087));
                    break;
                case ErrorCode.Mismatch_Oder_Status:

                    // 잘못된 주문 상태가 발견되었습니다..
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91087));
                    break;

                case ErrorCode.Invalid_Coupon_Code:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91059));
                    break;

                case ErrorCode.Already_Registered_Coupon_Code:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91060));
                    break;

                case ErrorCode.File_Download_Fail:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91041), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99006));
                    break;

                case ErrorCode.File_Save_Fail:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91042), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91070));
                    break;

                case ErrorCode.File_Size_Error:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91042), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91070));
                    break;

                // Upload
                case ErrorCode.File_Upload_Fail:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91043), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    break;

                case ErrorCode.File_Upload_Submit_Type_Error:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91045), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    break;

                case ErrorCode.File_Upload_Order_Error:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91071), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99004));
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    break;

                case ErrorCode.Local_Project_File_Load_Fail:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91086));
                    break;

                case ErrorCode.Upload_Address_Not_Receive:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91072), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Not_Exist_Implant_Info_To_Upload:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91044), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Upload_List_Creation_Fail:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91073), args[0]);
                    warning.AppendLine();
                    break;

                case ErrorCode.Not_Exist_Order_For_Order_Number_From_Request_Menu:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91046), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99007));
                    break;

                case ErrorCode.Not_Exist_Order_For_Order_Number_From_Confirm_Menu:
                    warning.AppendFormat(FileManager.Instance.GetLanguageData(91046), args[0]);
                    warning.AppendFormat("\r\n\r\n");
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99007));
                    break;
            }
        }

        /// <summary>
        /// Handles project, list and asset loading codes. None of these cases reads args, so they
        /// work with the default null args.
        /// </summary>
        private void GetWarningProject(ErrorCode code, string[] args, ref StringBuilder warning, ref string subSysCode)
        {
            switch (code)
            {
                case ErrorCode.Project_Files_Loading_Fail:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91074));
                    break;

                case ErrorCode.Language_List_Loading_Fail:
                    // This text is fixed in English rather than looked up, so it can still be
                    // shown when the language list itself could not be loaded.
                    warning.AppendLine("Language data error\r\n\r\nPlease contact Contoso service team.");
                    break;

                case ErrorCode.Not_Exist_Implant_Information:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91051));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91075));
                    break;

                case ErrorCode.Not_Exist_AnchorPin_Information:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91052));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91075));
                    break;

                // Every list and pack failure in this group shares one message pair, so the
                // numeric error code line added by WarningOpen is what tells them apart.
                case ErrorCode.Implant_List_Loading_Fail:
                case ErrorCode.Abutment_List_Loading_Fail:
                case ErrorCode.Anchor_pin_List_Loading_Fail:
                case ErrorCode.Implant_Model_Pack_Loading_Fail:
                case ErrorCode.Abutment_Model_Pack_Loading_Fail:
                case ErrorCode.Anchor_pin_Model_Pack_Loading_Fail:
                case ErrorCode.Implant_Texture_Pack_Loading_Fail:
                case ErrorCode.Abutment_Texture_Pack_Loading_Fail:
                case ErrorCode.Abutment_Exception_List_Loading_Fail:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91055));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99002));
                    break;

                case ErrorCode.Implant_Sectional_Image_Loading_Fail:
                case ErrorCode.Abutment_Sectional_Image_Loading_Fail:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91056));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99002));
                    break;

                case ErrorCode.Implant_3D_Model_Loading_Fail:
                case ErrorCode.Abutment_3D_Model_Loading_Fail:
                case ErrorCode.AnchorPin_3D_Model_Loading_Fail:
                case ErrorCode.Cast_3D_Model_Loading_Fail:
                case ErrorCode.Waxup_3D_Model_Loading_Fail:
                case ErrorCode.Antagonist_3D_Model_Loading_Fail:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91057));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99002));
                    break;
            }
        }

        /// <summary>
        /// Handles network and service codes. Most cases set subSysCode from args[0], and
        /// SystemError also reads args[1], so args needs at least two elements for that code.
        /// </summary>
        private void GetWarningNetwork(ErrorCode code, string[] args, ref StringBuilder warning, ref string subSysCode)
        {
            switch (code)
            {
                case ErrorCode.Disable_Network:
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91049));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99006));
                    break;

                case ErrorCode.Timeout:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99008));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    break;

                case ErrorCode.InternalServerError:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91068));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99004));
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    break;

                case ErrorCode.ServiceEnvironmentFault:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99009));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99005));
                    break;

                case ErrorCode.ServiceUnavailable:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99013));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    break;

                case ErrorCode.SystemError:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99015));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99011));
                    // args[1] is appended verbatim in an orange rich-text color tag, after the
                    // localized lines and before the error code line.
                    warning.AppendFormat("<color=\"orange\">{0}</color>\r\n", args[1]);
                    break;

                case ErrorCode.Logout_Fail:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91078));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99003));
                    break;
                case ErrorCode.Login_Fail:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(91002));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99018));
                    break;

                // 작업자 영역에서 생성한 Exception
                case ErrorCode.SystemException_Login:
                // These cases share one message and rely on subSysCode from args[0] to distinguish
                // them.
                case ErrorCode.SystemException_Logout:
                case ErrorCode.SystemException_CheckDeviceRegistered:
                case ErrorCode.SystemException_UserInfo:
                case ErrorCode.SystemException_OrderCount:
                case ErrorCode.SystemException_OrderInfo:
                case ErrorCode.SystemException_AllOrderInfo:
                case ErrorCode.SystemException_AttachedFiles:
                case ErrorCode.SystemException_RegisterDevice:
                case ErrorCode.SystemException_OrderProcess:
                case ErrorCode.SystemException_RegisterAttachmentCandidates:
                case ErrorCode.SystemException_NotifyAttachmentsUploadComplete:
                case ErrorCode.SystemException_Version:
                    subSysCode = args[0];
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99009));
                    warning.AppendLine();
                    warning.AppendLine(FileManager.Instance.GetLanguageData(99006));
                    break;
            }
        }

        /// <summary>
        /// Warning Popup Open
        /// </summary>
        /// <param name="code"></param>
        /// <param name="text"></param>
        /// <param name="call"></param>
        public void WarningOpen(object code, string text, Action<PopupEvent> call)
        {
            // Shows a check popup for a code of any type. If text is given it comes first with a
            // blank line, then another blank line, then the localized code template filled with
            // code.ToString().
            StringBuilder warning = new StringBuilder();

            if (!string.IsNullOrEmpty(text))
            {
                warning.AppendLine(text);
                warning.AppendLine();
            }

            // Added even when text is empty, so the code line is always separated from the lines
            // above it.
            warning.AppendLine();
            warning.AppendFormat(FileManager.Instance.GetLanguageData(99001), code);
            warning.AppendLine();

            PopupOpen(PopupButtonType.CHECK, warning.ToString(), call);
        }

        /// <summary>
        /// Warning Popup Open
        /// </summary>
        /// <param name="code"></param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        public void WarningOpen(ErrorCode code, string[] args = null, Action<PopupEvent> callback = null)
        {
            // Runs all three lookup methods on one builder. A code is expected to match at most
            // one of them, and a code matching none leaves only the error code line.
            string subSysCode = string.Empty;

            StringBuilder warning = new StringBuilder();
            GetWarning(code, args, ref warning, ref subSysCode);
            GetWarningProject(code, args, ref warning, ref subSysCode);
            GetWarningNetwork(code, args, ref warning, ref subSysCode);

            // Without a subsystem code only the enum's integer value is shown; with one it is
            // joined by a dash. For example, a code with integer value 7 and args[0] "A1" gives
            // "7-A1".
            string errorCode = string.IsNullOrEmpty(subSysCode) ? $"{(int)code}" : $"{(int)code}-{subSysCode}";

            warning.AppendLine();
            warning.AppendFormat(FileManager.Instance.GetLanguageData(99001), errorCode);
            warning.AppendLine();

            PopupOpen(PopupButtonType.CHECK, warning.ToString(), callback);
        }

        /// <summary>
        /// Warning Popup Open(Test)
        /// </summary>
        /// <param name="err_iter"></param>
        public void TestWarning(System.Collections.IEnumerator err_iter)
        {
            // Steps through error codes one popup at a time. err_iter.Current must already hold an
            // ErrorCode, so the caller has to call MoveNext once before the first call. The two
            // placeholder arguments satisfy the cases that read args[0] and args[1].
            string arg1 = 1.ToString();
            string arg2 = 2.ToString();
            // The next code is requested from inside the CHECK handler, while currentPopup is
            // still POPUP, so it is queued and shown by CloseBG after this popup closes.
            WarningOpen((ErrorCode)err_iter.Current, new string[] { arg1, arg2 }, (PopupEvent eventData) =>
            {
                if (eventData == PopupEvent.CHECK)
                {
                    // The chain ends when MoveNext returns false. A popup dismissed by anything
                    // other than CHECK also stops it.
                    if (err_iter.MoveNext())
                        TestWarning(err_iter);
                }
            });
        }

        #endregion Warning Popup

        #region Login Popup

        /// <summary>
        /// Login Open
        /// </summary>
        /// <param name="strTitle"></param>
        public void LoginOpen(string strTitle)
        {
            // Same queueing rule as PopupOpen; only the title is stored, and it is replayed
            // through objects[0].
            if (currentPopup != PopupWindowType.CLOSE)
            {
                popupLists.Enqueue(new PopupInfoValue()
                {
                    window = PopupWindowType.LOGIN,
                    type = PopupButtonType.NONE,
                    objects = new object[] { strTitle }
                });
                return;
            }
            currentPopup = PopupWindowType.LOGIN;

            panelLogin.objs[0].GetComponent<Text>().text = strTitle;
            // The form is prefilled from the values FileManager holds, so each open shows the
            // stored e-mail and password rather than whatever was typed last.
            panelLogin.inputFields[0].text = FileManager.Instance.GetLoginEMail;
            panelLogin.inputFields[1].text = FileManager.Instance.GetLoginPW;

            CloseAllPanel();
            popupBG.SetActive(true);
            panelLogin.tweenPanel.PlayForwardAnimation();
        }

        /// <summary>
        /// Unlike PopupClose, this does not clear any callback, because the login panel has none.
        /// The submit flow in OnEventButton calls it before logging in.
        /// </summary>
        public void LoginClose()
        {
            Text descText = panelPopup.objs[0].GetComponent<Text>();
            if (descText != null) descText.text = string.Empty;
            panelLogin.tweenPanel.gameObject.SetActive(false);
            CloseBG();
        }

        #endregion Login Popup


        #region History Popup

        /// <summary>
        /// History Update / Load Async
        /// </summary>
        public void HistoryOpen()
        {
            // Loads the history text for the current language asynchronously. ShowUpdateHistory
            // runs only when isSuccess is true, so a failed load shows nothing and queues nothing.
            string language = FileManager.Instance.CurrentLanguage;
            FileManager.Instance.UpdateHistoryDataLoadBytes(language, (isSuccess) =>
            {
                if (isSuccess) ShowUpdateHistory();
            });
        }

        private void ShowUpdateHistory()
        {
            // An empty history returns before the queue check, so nothing is shown and nothing is
            // queued.
            var data = FileManager.Instance.UpdateHistory;
            if (data.Count <= 0) return;

            // The busy check happens here, after the data has loaded. A queued HISTORY request
            // therefore loads the data again when CloseBG replays it.
            if (currentPopup != PopupWindowType.CLOSE)
            {
                popupLists.Enqueue(new PopupInfoValue()
                {
                    window = PopupWindowType.HISTORY,
                    type = PopupButtonType.NONE
                });
                return;
            }
            currentPopup = PopupWindowType.HISTORY;

            SoundManager.Instance.PlayOneShotWarning();

            StringBuilder strBuilder = new StringBuilder();
            string key = string.Empty;
            string value = string.Empty;

            // Each entry becomes a blank line, a "Revision : " header with the key colored and
            // sized through rich-text tags, a blank line, the value text, and a closing blank
            // line, in the dictionary's enumeration order.
            foreach (var item in data)
            {
                key = item.Key;
                value = item.Value;

                strBuilder.AppendLine();
                strBuilder.AppendFormat("Revision : <color={1}><size=20>{0}</size></color>\r\n", key, "#ffa500ff");
                strBuilder.AppendLine();
                strBuilder.AppendLine(value);
                strBuilder.AppendLine();
            }

            panelHistory.objs[0].GetComponent<Text>().text = strBuilder.ToString();
            // Shows the inverse of the stored showHistory option, matching the inversion applied
            // when btnHistoryExit saves it.
            panelHistory.objs[1].GetComponent<Toggle>().isOn = !FileManager.Instance.GetOptionValue.showHistory;

            CloseAllPanel();
            popupBG.SetActive(true);
            panelHistory.tweenPanel.PlayForwardAnimation();
        }

        /// <summary>
        /// The history panel has no callback to clear. The option is saved by btnHistoryExit before
        /// this is called, not here.
        /// </summary>
        public void HistoryClose()
        {
            panelHistory.tweenPanel.gameObject.SetActive(false);

            CloseBG();
        }

        #endregion History Popup

        #region Download Popup

        /// <summary>
        /// 다운로도 정보의 열림 여부를 파악
        /// </summary>
        /// <returns></returns>
        public bool IsDownloadOpened()
        {
            // Reports only the panel's active state, not whether a download request is waiting in
            // the queue.
            return panelDownload.tweenPanel.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// 다운로드 팝업 오픈
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="cancelCall">개별 Async List를 파악하고 서버에 종료를 명령</param>
        public void DownloadOpen(string strText, Action<PopupEvent> cancelCall = null)
        {
            // Same queueing rule as PopupOpen, with the text and the cancel handler boxed for
            // replay.
            if (currentPopup != PopupWindowType.CLOSE)
            {
                popupLists.Enqueue(new PopupInfoValue()
                {
                    window = PopupWindowType.DOWNLOAD,
                    type = PopupButtonType.NONE,
                    objects = new object[] { strText, cancelCall }
                });
                return;
            }
            currentPopup = PopupWindowType.DOWNLOAD;

            SoundManager.Instance.PlayOneShotWarning();

            panelDownload.objs[0].GetComponent<Text>().text = strText;
            // The status text is cleared and the slider reset so that a new download never shows
            // the previous run's progress.
            panelDownload.objs[1].GetComponent<Text>().text = string.Empty;
            panelDownload.objs[2].GetComponent<Slider>().value = 0f;

            CloseAllPanel();
            popupBG.SetActive(true);
            panelDownload.tweenPanel.PlayForwardAnimation();

            // As with the popup, only a non-null handler replaces the stored one; DownloadClose
            // always clears it.
            if (cancelCall != null) callBackDownloadCancel = cancelCall;
        }

        /// <summary>
        /// Writes directly to the panel whether or not it is open or queued. Unity's Slider clamps
        /// the value to its configured minimum and maximum.
        /// </summary>
        public void DownloadProgress(string text, float progress)
        {
            panelDownload.objs[1].GetComponent<Text>().text = text;
            panelDownload.objs[2].GetComponent<Slider>().value = progress;
        }

        public void DownloadClose()
        {
            // Clearing the handler means a later cancel click cannot reach a download that has
            // already been closed.
            callBackDownloadCancel = null;

            panelDownload.tweenPanel.gameObject.SetActive(false);

            CloseBG();
        }

        #endregion Download Popup

        #region Upload Popup

        /// <summary>
        /// 업로드 팝업 오픈
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="cancelCall"></param>
        public void UploadOpen(string strText, Action<PopupEvent> cancelCall = null)
        {
            // Same queueing rule as DownloadOpen. The upload panel has no progress slider to
            // reset, only its text.
            if (currentPopup != PopupWindowType.CLOSE)
            {
                popupLists.Enqueue(new PopupInfoValue()
                {
                    window = PopupWindowType.UPLOAD,
                    type = PopupButtonType.NONE,
                    objects = new object[] { strText, cancelCall }
                });
                return;
            }
            currentPopup = PopupWindowType.UPLOAD;

            SoundManager.Instance.PlayOneShotWarning();

            panelUpload.objs[0].GetComponent<Text>().text = strText;


            CloseAllPanel();
            popupBG.SetActive(true);
            panelUpload.tweenPanel.PlayForwardAnimation();

            if (cancelCall != null) callBackUploadCancel = cancelCall;
        }

        public void UploadClose()
        {
            // Cleared before hiding the panel, so the handler cannot fire again after this close.
            callBackUploadCancel = null;

            panelUpload.tweenPanel.gameObject.SetActive(false);

            CloseBG();
        }

        #endregion Upload popup

        #region Wait Popup

        /// <summary>
        /// Shows or hides the overlay immediately. These calls neither queue nor call CloseBG, so
        /// they never trigger the replay of a pending request.
        /// </summary>
        public void WaitOpen()
        {
            panelWait.SetActive(true);
        }

        public void WaitClose()
        {
            panelWait.SetActive(false);
        }

        #endregion Wait Popup
    }
}
