/*
 * Runs the UI of the surgery planning screen. Start finds the scene managers and the
 * sub-controllers on this GameObject, initializes them and wires their input events. After that,
 * every menu click goes through a two-level state machine. SetHighLevelMenuState chooses the side
 * panel and the active object kind (implant or anchor pin). SetLowLevelMenuState opens sub menus
 * (implant, anchor pin, order request, order confirm, service) and shows or hides the 3D scene
 * behind them. The high state, low state, object type and selected main-menu toggle are fields
 * that every handler reads, so what a click does depends on which call set them last. Initialize
 * relies on the references Start fills in, so it must run after Start.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sceen;
using SysaTix.Content.Popup;
using SysaTix.Core.Sound;
using SysaTix.Native.WINDOWS;
using SysaTix.Content.Option;
using SysaTix.Core.Language;

namespace SysaTix.Content.Project.UI
{
    /// <summary>
    /// ui를 제어합니다.
    /// </summary>
    public class UIControl : MonoBehaviour
    {
        /// <summary>
        /// Scene managers, looked up once in Start with FindObjectOfType, which returns the first
        /// active instance of each type. Every later method uses them without a null check.
        /// </summary>
        private SurgeryControl SurgeryCtrlInstance = null;
        private ViewControl ViewCtrlInstance = null;
        private CTSectionManager CTMgrInstance = null;
        private ImplantManager ImplantMgrInstance = null;
        private AnchorPinManager AnchorPinMgrInstance = null;

        /// <summary>
        /// Sub-controllers on this same GameObject, fetched with GetComponent in Start. All of them
        /// except the note controller go through Initialize and then Add...Event in Start, and
        /// through Remove...Event in OnDestroy.
        /// </summary>
        private UIControl_ImplantSelect UICtrlImplantSelect = null;
        private UIControl_AnchorPinSelect UICtrlAnchorPinSelect = null;
        private UIControl_CBCTControl UICtrlCBCTControl = null;
        private UIControl_STLControl UICtrlSTLControl = null;
        private UIControl_FilterControl UICtrlFilterControl = null;
        private UIControl_MeasureControl UICtrlMeasureControl = null;
        private UIControl_OrderConfirm UICtrlOrderConfirm = null;
        private UIControl_OrderRequest UICtrlOrderRequest = null;
        private UIControl_ControlBar UICtrlControlBar = null;
        private UIControl_ImplantChange UICtrlImplantChange = null;
        private UIControl_AnchorPinChange UICtrlAnchorPinChange = null;
        private UIControl_NoteControl UICtrlNoteControl = null;
        private UIControl_ServiceControl UICtrlServiceControl = null;
        private UIControl_AdjustArrowControl UICtrlAdjustArrow = null;

        /// <summary>
        /// Receives Application.productName in Start and is activated there.
        /// </summary>
        [SerializeField] private Text textAppName = null;

        /// <summary>
        /// camUIMain is only exposed through its getter. The three world UI cameras are enabled,
        /// re-rected and resized by the SetWorldUICamera* methods, keyed by ViewKind.
        /// </summary>
        [SerializeField] private Camera camUIMain = null;
        [SerializeField] private Camera camWorldUITop = null;
        [SerializeField] private Camera camWorldUISide = null;
        [SerializeField] private Camera camWorldUIFront = null;

        /// <summary>
        /// Set only by Initialize, and only for a non-empty argument. The request and confirm
        /// checks look it up in the project list and scan it for the unregistered markers.
        /// </summary>
        private string orderNo = string.Empty;
        /// <summary>
        /// The order line is rebuilt only when the order is found in its list. Otherwise the label
        /// keeps its previous text.
        /// </summary>
        [SerializeField] private Text textOrderInfo = null;
        [SerializeField] private Text textJawType = null;
        [SerializeField] private Text textInformation = null;

        /// <summary>
        /// Only the IMPLANT and ANCHOR_PIN high-level cases write this field. It therefore keeps
        /// the last object mode while the CT, STL, measure or order menus are open, and
        /// ResetHighLevelState uses that to return to the right mode.
        /// </summary>
        private SelectedObjectType currentObjectType = SelectedObjectType.NONE;
        /// <summary>
        /// Each state guards its own setter: setting the same value again returns at once. A caller
        /// that needs a forced refresh must first overwrite the field, as ResetProject does.
        /// </summary>
        private UIHighLevelState currentHighLvState = UIHighLevelState.NONE;
        private UILowLevelState currentLowLvState = UILowLevelState.NONE;

        /// <summary>
        /// The click handlers tell buttons and toggles apart by GameObject name. A button renamed
        /// in the scene no longer matches any case and does nothing.
        /// </summary>
        [SerializeField] private Button[] mainMenuButtons = null;
        [SerializeField] private Toggle[] mainMenuToggles = null;
        /// <summary>
        /// The main-menu toggle that is currently on, or null when none is. OnChangeToggleEvent
        /// maintains it. The option, exit and switch handlers turn it off to close the open sub
        /// menu first.
        /// </summary>
        private Toggle selectedMainMenuToggle = null;

        /// <summary>
        /// Initialize, ResetProject and the switch handler keep only one of these two visible. In
        /// implant mode btnSwitchAnchorPinToImplant is shown, and clicking it enters anchor-pin
        /// mode.
        /// </summary>
        [SerializeField] private Button btnSwitchImplantToAnchorPin = null;
        [SerializeField] private Button btnSwitchAnchorPinToImplant = null;
        /// <summary>
        /// Active while no main-menu toggle is on. Turning a toggle on hides it, and turning the
        /// last one off or switching modes shows it again.
        /// </summary>
        [SerializeField] private GameObject goSwitchSelectedBG = null;

        /// <summary>
        /// Setting isOn from code raises onValueChanged only when the value actually changes. In
        /// that case NoteOpen and SetLowLevelMenuState also run OnChangeNoteEvent.
        /// </summary>
        [SerializeField] private Toggle toggleNote = null;
        /// <summary>
        /// SetViewState keeps exactly one of these two panels active.
        /// </summary>
        [SerializeField] private GameObject panelNormalStateView = null;
        [SerializeField] private GameObject panelEditStateView = null;
        /// <summary>
        /// SetEditViewTitle fills these four labels with language text IDs that depend on the
        /// enlarged view.
        /// </summary>
        [SerializeField] private LanguageChanger titleEditViewBig = null;
        [SerializeField] private LanguageChanger titleEditViewTop = null;
        [SerializeField] private LanguageChanger titleEditViewMid = null;
        [SerializeField] private LanguageChanger titleEditViewBot = null;
        /// <summary>
        /// Both arrays are wired in AddMainMenuEvent and matched by name in their click handlers.
        /// </summary>
        [SerializeField] private Button[] viewChangeButtons = null;
        [SerializeField] private Button[] modelPresetButtons = null;

        [Header("Safearea")]
        [SerializeField] private RectTransform rtLeftSpace = null;
        [SerializeField] private RectTransform rtRightSpace = null;

        /// <summary>
        /// UIHeight is the reference canvas height Start uses to turn pixel widths into UI units.
        /// </summary>
        public readonly float UIWidth = 1024f;
        public readonly float UIHeight = 768f;

        /// <summary>
        /// Every input handler returns at once while this is false, so clicks before loading
        /// finishes do nothing. This class never sets it.
        /// </summary>
        public bool LoadingDone { get; set; }

        /// <summary>
        /// 주문번호를 반환합니다.
        /// </summary>
        public string GetOrderNo { get { return orderNo; } }

        /// <summary>
        /// 현재 어떤 객체가 선택되었는지 나타냅니다.
        /// </summary>
        public SelectedObjectType GetCurrentObjectType { get { return currentObjectType; } }

        /// <summary>
        /// ui 상위메뉴 상태를 나타냅니다.
        /// </summary>
        public UIHighLevelState GetCurrentHighLvState { get { return currentHighLvState; } }

        /// <summary>
        /// ui 하위메뉴 상태를 나타냅니다.
        /// </summary>
        public UILowLevelState GetCurrentLowLvState { get { return currentLowLvState; } }

        /// <summary>
        /// 이식물 또는 앵커핀이 변경되었음을 나타냅니다.
        /// </summary>
        public bool IsProjectChanged { get; private set; }

        /// <summary>
        /// UI를 보여주기 위한 Main 카메라를 반환합니다.
        /// </summary>
        public Camera GetCamUIMain { get { return camUIMain; } }

        /// <summary>
        /// 3D 월드 UI 중 상방 카메라(기공업에서 보는 정 대합니다)
        /// </summary>
        public Camera GetCamWorldUITop { get { return camWorldUITop; } }

        /// <summary>
        /// 3D 월드 UI 중 전측방 카메라(기공업에서 CT 뷰어 정면 뷰)
        /// </summary>
        public Camera GetCamWorldUIFront { get { return camWorldUIFront; } }

        /// <summary>
        /// 3D 월드 UI 중 측방 카메라(기공업에서 CT 뷰어 측방 뷰)
        /// </summary>
        public Camera GetCamWorldUISide { get { return camWorldUISide; } }

        // Start is called before the first frame update
        void Start()
        {
            // Stays 0 when the branch below is skipped, which collapses both spacers to zero
            // width.
            float safeAreaOffset = 0.0f;
            // 해당 해상도인 경우 safeAreaOffset으로 왼쪽 및 오른쪽 끝부분 비어보이는 현상 제거
            if (0.0f <= Screen.safeArea.x)
            {
                // Both widths are rescaled to a canvas UIHeight units tall. Example: for a
                // 2000x1000 screen with an 1800-pixel safe area, 2000/1000*768 = 1536 and
                // 1800/1000*768 = 1382.4.
                var fValueUIRatioWidth = (float)Screen.width / (float)Screen.height * UIHeight;
                var fValueSafeAreaRatioWidth = (Screen.safeArea.width / Screen.height) * UIHeight;

                // Half of the gap goes to each side. In the example, (1536 - 1382.4) * 0.5 = 76.8.
                // A safe area as wide as the screen gives 0.
                safeAreaOffset = (fValueUIRatioWidth - fValueSafeAreaRatioWidth) * 0.5f;
            }

            // The width is in canvas units, while the height is taken directly as Screen.height in
            // pixels.
            rtLeftSpace.sizeDelta = new Vector2(safeAreaOffset, Screen.height);
            rtRightSpace.sizeDelta = new Vector2(safeAreaOffset, Screen.height);

            // Stays false until CheckChangedImplantsAndAnchorPins finds a changed, added or
            // removed implant or anchor pin.
            IsProjectChanged = false;

            // These lookups must precede everything below, since the state setters call into the
            // managers.
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            ViewCtrlInstance = FindObjectOfType<ViewControl>();
            CTMgrInstance = FindObjectOfType<CTSectionManager>();
            ImplantMgrInstance = FindObjectOfType<ImplantManager>();
            AnchorPinMgrInstance = FindObjectOfType<AnchorPinManager>();

            // Every sub-controller component must exist on this GameObject. The Initialize and
            // Add...Event calls below dereference each one without checking.
            UICtrlImplantSelect = GetComponent<UIControl_ImplantSelect>();
            UICtrlAnchorPinSelect = GetComponent<UIControl_AnchorPinSelect>();
            UICtrlCBCTControl = GetComponent<UIControl_CBCTControl>();
            UICtrlSTLControl = GetComponent<UIControl_STLControl>();
            UICtrlFilterControl = GetComponent<UIControl_FilterControl>();
            UICtrlMeasureControl = GetComponent<UIControl_MeasureControl>();
            UICtrlOrderConfirm = GetComponent<UIControl_OrderConfirm>();
            UICtrlOrderRequest = GetComponent<UIControl_OrderRequest>();
            UICtrlControlBar = GetComponent<UIControl_ControlBar>();
            UICtrlImplantChange = GetComponent<UIControl_ImplantChange>();
            UICtrlAnchorPinChange = GetComponent<UIControl_AnchorPinChange>();
            UICtrlNoteControl = GetComponent<UIControl_NoteControl>();
            UICtrlServiceControl = GetComponent<UIControl_ServiceControl>();
            UICtrlAdjustArrow = GetComponent<UIControl_AdjustArrowControl>();

            // Each sub-controller is initialized before any event is attached, so no handler can
            // fire against an uninitialized controller.
            UICtrlImplantSelect.Initialize();
            UICtrlAnchorPinSelect.Initialize();
            UICtrlCBCTControl.Initialize();
            UICtrlSTLControl.Initialize();
            UICtrlFilterControl.Initialize();
            UICtrlMeasureControl.Initialize();
            UICtrlOrderConfirm.Initialize();
            UICtrlOrderRequest.Initialize();
            UICtrlControlBar.Initialize();
            UICtrlImplantChange.Initialize();
            UICtrlAnchorPinChange.Initialize();
            UICtrlServiceControl.Initialize();
            UICtrlAdjustArrow.Initialize();

            // 이벤트 연결(기타 컨트롤에서 처리 불가 이벤트 + 항상 가동되는 이벤트 내부 연결
            AddMainMenuEvent();
            // AddMainMenuEvent covers the controls owned here. Each sub-controller then attaches
            // its own, and OnDestroy removes them in the same order.
            UICtrlImplantSelect.AddImplantSelectEvent();
            UICtrlAnchorPinSelect.AddAnchorPinSelectEvent();
            UICtrlCBCTControl.AddCBCTControlEvent();
            UICtrlSTLControl.AddSTLControlEvent();
            UICtrlFilterControl.AddFilterControlEvent();
            UICtrlMeasureControl.AddMeasureControlEvent();
            UICtrlOrderConfirm.AddOrderConfirmEvent();
            UICtrlOrderRequest.AddOrderRequestEvent();
            UICtrlControlBar.AddControlBarEvent();
            UICtrlImplantChange.AddImplantChangeEvent();
            UICtrlAnchorPinChange.AddAnchorPinChangeEvent();
            UICtrlServiceControl.AddServiceControlEvent();
            UICtrlAdjustArrow.AddAdjustArrowControlEvent();

            // 전체화면 보기 설정(기본값)
            SetViewState(false);

            // Sets the MODEL_BIG title layout. The two state calls that follow find their fields
            // already at NONE and return at their guards, so they change nothing at startup.
            SetEditViewTitle(CameraState.MODEL_BIG);
            SetHighLevelMenuState(UIHighLevelState.NONE);
            SetLowLevelMenuState(UILowLevelState.NONE);

            // App 이름 설정
            textAppName.text = Application.productName;
            // The name label is forced active here in case it starts hidden in the scene.
            textAppName.transform.gameObject.SetActive(true);

            // Quit and minimize appear only in full screen. Array.Find returns null when no button
            // has the name, and the ?. then skips the call. The option callback repeats this check
            // against OptionControl's setting.
            Array.Find(mainMenuButtons, x => string.Equals(x.name, "btnQuit"))?.gameObject.SetActive(Screen.fullScreen);
            Array.Find(mainMenuButtons, x => string.Equals(x.name, "btnMinimize"))?.gameObject.SetActive(Screen.fullScreen);
        }

        /// <summary>
        /// Undoes Start's wiring so listeners on scene objects no longer reach this component or
        /// its sub-controllers.
        /// </summary>
        private void OnDestroy()
        {
            // 이벤트 연결된 것 해제
            RemoveMainMenuEvent();
            UICtrlImplantSelect.RemoveImplantSelectEvent();
            UICtrlAnchorPinSelect.RemoveAnchorPinSelectEvent();
            UICtrlCBCTControl.RemoveCBCTControlEvent();
            UICtrlSTLControl.RemoveSTLControlEvent();
            UICtrlFilterControl.RemoveFilterControlEvent();
            UICtrlMeasureControl.RemoveMeasureControlEvent();
            UICtrlOrderConfirm.RemoveOrderConfirmEvent();
            UICtrlOrderRequest.RemoveOrderRequestEvent();
            UICtrlControlBar.RemoveControlBarEvent();
            UICtrlImplantChange.RemoveImplantChangeEvent();
            UICtrlAnchorPinChange.RemoveAnchorPinChangeEvent();
            UICtrlServiceControl.RemoveServiceControlEvent();
            UICtrlAdjustArrow.RemoveAdjustArrowControlEvent();

            // Asks Unity to free assets that nothing references any more once the screen is torn
            // down.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 주문 1개에 대한 내용 초기화
        /// </summary>
        public void Initialize(string orderNo)
        {
            // A null or empty number returns before any field or label changes, so the previous
            // order stays loaded.
            if (string.IsNullOrEmpty(orderNo))
                return;

            // Stored before the list lookup, so even when the project type is unknown and the
            // method returns below, later request and confirm checks see this number.
            this.orderNo = orderNo;

            Dictionary<string, OrderInfoValue> orderList = null;
            // Each project type has its own dictionary in FileManager. Any other type returns
            // here, leaving every label and button untouched.
            switch (SurgeryCtrlInstance.ProjectFileType)
            {
                case ProjectListType.Project:
                    orderList = FileManager.Instance.GetProjectList;
                    break;
                case ProjectListType.SavedProj:
                    orderList = FileManager.Instance.GetSavedProjectList;
                    break;
                case ProjectListType.LocalProj:
                    orderList = FileManager.Instance.GetLocalProjectList;
                    break;
                default:
                    return;
            }

            OrderInfoValue orderInfoValue;
            // When the order is missing from the list, only the order label is skipped. Jaw type,
            // buttons, grids and menus are still set up below.
            if (orderList.TryGetValue(this.orderNo, out orderInfoValue))
            {
                StringBuilder orderInfoSb = new StringBuilder();

                // Local projects omit the number. A project order reads "number / PTName /
                // OrderDate / OperationDate", and a local one starts at PTName.
                if (SurgeryCtrlInstance.ProjectFileType != ProjectListType.LocalProj)
                {
                    orderInfoSb.Append(this.orderNo);
                    orderInfoSb.Append(" / ");
                }

                orderInfoSb.Append(orderInfoValue.PTName);
                orderInfoSb.Append(" / ");
                orderInfoSb.Append(orderInfoValue.OrderDate);
                orderInfoSb.Append(" / ");
                orderInfoSb.Append(orderInfoValue.OperationDate);
                textOrderInfo.text = orderInfoSb.ToString();
            }

            var pixelSpacing = FileManager.Instance.CTDataHeadInfo.pixelSpacing;
            // The jaw type is lower-cased and the pixel spacing printed with three decimals. A
            // spacing of 0.25 shows as "0.250mm".
            textJawType.text = $"{SurgeryCtrlInstance.CurrentJawType.ToString().ToLower()} / {pixelSpacing.ToString("F3")}mm";
            // The information text starts empty and is filled by ChangeInformationText once a mode
            // is selected.
            textInformation.text = string.Empty;

            // Puts the switch buttons into the implant-mode layout that the SetHighLevelMenuState
            // call below enters.
            btnSwitchImplantToAnchorPin.transform.gameObject.SetActive(false);
            btnSwitchAnchorPinToImplant.transform.gameObject.SetActive(true);
            goSwitchSelectedBG.SetActive(true);

            // Button lists are rebuilt from the new project's data before the mode switch selects
            // an implant from them.
            UICtrlImplantSelect.InitButtonImplants();
            UICtrlAnchorPinSelect.InitButtonAnchorPins();
            // The grid is rebuilt with its current unit and the CT pixel spacing, so grid lines
            // follow the scan's scale.
            UICtrlMeasureControl.SetGrids(UICtrlMeasureControl.GetGridUnitMillimetor, pixelSpacing);
            // Initialize does not reset currentHighLvState. If the state is already IMPLANT, this
            // call returns at its guard and the implant panel is not refreshed.
            SetHighLevelMenuState(UIHighLevelState.IMPLANT);

            // 메모 설정
            NoteOpen(!string.IsNullOrEmpty(FileManager.Instance.GetProjectNote));
        }

        /// <summary>
        /// imp, ap에 대한 project 초기화
        /// </summary>
        public void ResetProject()
        {
            // Restores the implant-mode switch layout, matching what Initialize sets for a freshly
            // loaded order.
            btnSwitchImplantToAnchorPin.transform.gameObject.SetActive(false);
            btnSwitchAnchorPinToImplant.transform.gameObject.SetActive(true);
            goSwitchSelectedBG.SetActive(true);

            // Both selections are cleared before the mode is re-entered, so the IMPLANT case finds
            // tooth number 0 and selects the first implant.
            UICtrlImplantSelect.ResetImplantSelect();
            UICtrlAnchorPinSelect.ResetAnchorPinSelect();

            // Clearing the state defeats the equality guard, so IMPLANT is fully re-applied even
            // when it was already the current state.
            currentHighLvState = UIHighLevelState.NONE;
            SetHighLevelMenuState(UIHighLevelState.IMPLANT);
        }

#region UI 버튼 설정
        // 메인 버튼, 메인 토글 메뉴 이벤트 추가 및 제거
        private void AddMainMenuEvent()
        {
            // Each loop copies the element into a local before the lambda captures it. Every
            // closure then gets its own control, instead of all of them sharing the loop variable.
            for (int i = 0; i < mainMenuButtons.Length; ++i)
            {
                Button mainMenuButton = mainMenuButtons[i];
                // Clicks are hooked through EventTriggerEX on PointerClick rather than
                // Button.onClick, and the same helper removes them in RemoveMainMenuEvent.
                EventTriggerEX.Add(mainMenuButton.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) =>
                {
                    OnClickButtonEvent(mainMenuButton);
                });
            }

            for (int i = 0; i < mainMenuToggles.Length; ++i)
            {
                Toggle mainMenuToggle = mainMenuToggles[i];
                // The lambda ignores the bool it receives and passes the toggle, so the handler
                // reads the current isOn itself.
                mainMenuToggle.onValueChanged.AddListener((bool eventData) =>
                {
                    OnChangeToggleEvent(mainMenuToggle);
                });
            }

            for (int i = 0; i < viewChangeButtons.Length; ++i)
            {
                Button viewChangeButton = viewChangeButtons[i];
                EventTriggerEX.Add(viewChangeButton.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) =>
                {
                    OnClickViewButtonEvent(viewChangeButton);
                });
            }

            for (int i = 0; i < modelPresetButtons.Length; ++i)
            {
                Button modelPresetButton = modelPresetButtons[i];
                EventTriggerEX.Add(modelPresetButton.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) =>
                {
                    OnClickPresetButtonEvent(modelPresetButton);
                });
            }

            // Both switch buttons share one handler, which tells them apart by name.
            EventTriggerEX.Add(btnSwitchImplantToAnchorPin.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) =>
            {
                OnChangeImplantAnchorPin(btnSwitchImplantToAnchorPin);
            });

            EventTriggerEX.Add(btnSwitchAnchorPinToImplant.gameObject, EventTriggerType.PointerClick, (BaseEventData eventData) =>
            {
                OnChangeImplantAnchorPin(btnSwitchAnchorPinToImplant);
            });

            // The note toggle reacts both to user clicks and to code that sets isOn, such as
            // NoteOpen and SetLowLevelMenuState.
            toggleNote.onValueChanged.AddListener((bool eventData) =>
            {
                OnChangeNoteEvent(toggleNote);
            });
        }

        private void RemoveMainMenuEvent()
        {
            // The null checks use Unity's overloaded comparison, which also treats destroyed
            // objects as null. Scene objects torn down before this component are therefore
            // skipped.
            for (int i = 0; i < mainMenuButtons.Length; ++i)
            {
                Button mainMenuButton = mainMenuButtons[i];
                if (mainMenuButton != null)
                {
                    EventTriggerEX.Remove(mainMenuButton.gameObject);
                }
            }

            for (int i = 0; i < mainMenuToggles.Length; ++i)
            {
                Toggle mainMenuToggle = mainMenuToggles[i];
                if (mainMenuToggle != null)
                {
                    // RemoveAllListeners drops every listener added from code on this toggle, not
                    // only the one AddMainMenuEvent added.
                    mainMenuToggle.onValueChanged.RemoveAllListeners();
                }
            }

            for (int i = 0; i < viewChangeButtons.Length; ++i)
            {
                Button viewChangeButton = viewChangeButtons[i];
                if (viewChangeButton != null)
                {
                    EventTriggerEX.Remove(viewChangeButton.gameObject);
                }
            }

            for (int i = 0; i < modelPresetButtons.Length; ++i)
            {
                Button modelPresetButton = modelPresetButtons[i];
                if (modelPresetButton != null)
                {
                    EventTriggerEX.Remove(modelPresetButton.gameObject);
                }
            }

            if (btnSwitchImplantToAnchorPin != null)
            {
                EventTriggerEX.Remove(btnSwitchImplantToAnchorPin.gameObject);
            }

            if (btnSwitchAnchorPinToImplant != null)
            {
                EventTriggerEX.Remove(btnSwitchAnchorPinToImplant.gameObject);
            }

            // Unlike the other controls, the note toggle is used without a null check.
            toggleNote.onValueChanged.RemoveAllListeners();
        }
#endregion

        /// <summary>
        /// 이식물 또는 앵커핀 정보를 표기하는 Text 내용을 변경합니다.
        /// </summary>
        public void ChangeInformationText()
        {
            // Rebuilt from scratch on each call, for whichever object kind currentObjectType
            // names.
            StringBuilder informationSb = new StringBuilder();

            switch (currentObjectType)
            {
                case SelectedObjectType.IMPLANT:
                    var projImplants = FileManager.Instance.ProjImplantDatas;
                    ProjectImplantData selectedImplantData = null;
                    // Looks up the selected tooth number in the project's implant data. If it is
                    // absent, nothing about the implant is written.
                    if (projImplants.TryGetValue(UICtrlImplantSelect.GetSelectedTeethNum, out selectedImplantData))
                    {
                        string currentAbmtTypeName = FileManager.Instance.GetAbutmentBaseData(selectedImplantData.currentAbutmentBaseType).typeName;
                        string currentAbmtSubTypeName = FileManager.Instance.GetAbutmentSubTypeName(selectedImplantData.currentAbutmentBaseType, selectedImplantData.currentAbutmentSubType);
                        // The magnitude wraps at 360 while the sign comes from the raw value. -370
                        // prints "-10.0˚", 725 prints "+5.0˚", and -360 prints "-0.0˚".
                        float fYawDegree = Mathf.Abs(selectedImplantData.currentYawKeyInput) % 360.0f;
                        string strSymbol = selectedImplantData.currentYawKeyInput < 0.0f ? "-" : "+"; // 0일 경우 + 출력되도록 설정

                        // The detail record is found by company, brand and implant code. A null
                        // result skips the whole implant block.
                        ImplantDetail imDetail = FileManager.Instance.GetImplantBrandDetailDataByCode(selectedImplantData.currentCompanyCode, selectedImplantData.currentBrandCode, selectedImplantData.currentImplantCode);
                        if (imDetail != null)
                        {
                            informationSb.AppendFormat("D : {0}{1}"
                                , imDetail.diameter.ToString("F1")
                                , "mm");

                            informationSb.AppendLine();
                            informationSb.AppendFormat("L : {0}{1}"
                                , imDetail.length.ToString("F1")
                                , "mm");

                            informationSb.AppendLine();

                            // A cuff line appears only for a cuff larger than float.Epsilon, so
                            // implants without a cuff show just D and L.
                            if (float.Epsilon < imDetail.cuff)
                            {
                                informationSb.AppendFormat("C : {0}{1}"
                                    , imDetail.cuff.ToString("F1")
                                    , "mm");

                                informationSb.AppendLine();
                            }

                            // Then come the brand name, the abutment base type and sub-type names
                            // joined by " - ", a blank line, and the Y-axis rotation.
                            informationSb.AppendLine(selectedImplantData.currentBrandName);
                            informationSb.AppendFormat("{0} - {1}"
                                , currentAbmtTypeName
                                , currentAbmtSubTypeName);
                            informationSb.AppendLine();
                            informationSb.AppendLine();
                            informationSb.AppendFormat("Y Axis Rotation : {0}{1}˚"
                            , strSymbol
                            , fYawDegree.ToString("F1"));

                            informationSb.AppendLine();
                        }
                    }
                    break;
                case SelectedObjectType.ANCHOR_PIN:
                    int selectedPinNum = UICtrlAnchorPinSelect.GetSelectedPinNum;
                    int apType = FileManager.Instance.GetAnchorPinType(selectedPinNum);
                    // Pin data comes from the type stored for the selected pin number. List.Find
                    // returns null when no entry has that type, and then no pin lines are added.
                    var pinInfo = FileManager.Instance.AnchorPinInfoList.Find(x => x.type == apType);
                    if (pinInfo != null)
                    {
                        informationSb.AppendFormat("D : {0}{1}"
                            , pinInfo.diameter.ToString("F1")
                            , "mm");

                        informationSb.AppendLine();
                        informationSb.AppendFormat("L : {0}{1}"
                            , pinInfo.length.ToString("F1")
                            , "mm");

                        informationSb.AppendLine();
                        // The last pin line carries the selected pin number.
                        informationSb.AppendFormat("Anchor Pin {0}", selectedPinNum.ToString());
                        informationSb.AppendLine();
                    }
                    break;
                default:
                    // Any other object type empties the label and returns before the grid line is
                    // considered.
                    textInformation.text = string.Empty;
                    return;
            }

            // The grid line is added for both object kinds, even when their lookups failed. In
            // that case the label can hold only this line.
            if (UICtrlMeasureControl.GetGridVisible)
            {
                informationSb.AppendFormat("Grid : {0}mm"
                    , UICtrlMeasureControl.GetGridUnitMillimetor.ToString("F1"));
            }

            textInformation.text = informationSb.ToString();
        }

        /// <summary>
        /// 이식물 및 앵커핀 정보가 변경되었는지 확인합니다.
        /// </summary>
        public string CheckChangedImplantsAndAnchorPins(ref bool isFixture, ref bool isAbutment, ref bool isAnchorPin, ref bool isImplantPos, ref bool isImplantRot, ref bool isPinPos, ref bool isPinRot)
        {
            // Both branches pair the tooth key with GetDentalNumber(key, Universal).
            // International, which is also the default, puts the key first and the returned number
            // in parentheses; Universal puts the key in the parentheses.
            Func<int, DentalType, string> fnGetStringTeethNumber = delegate (int iTeethNumber, DentalType type)
            {
                string strDentalNumber = string.Empty;

                switch (type)
                {
                    default:
                    case DentalType.International:
                        string t2Number = UICtrlImplantSelect.GetDentalNumber(iTeethNumber, DentalType.Universal);
                        strDentalNumber = string.Format("{0}({1})", iTeethNumber, t2Number);
                        break;
                    case DentalType.Universal:
                        string t1Number = UICtrlImplantSelect.GetDentalNumber(iTeethNumber, DentalType.Universal);
                        strDentalNumber = string.Format("{0}({1})", t1Number, iTeethNumber);
                        break;
                }

                return strDentalNumber;
            };

            // Read once. The numbering system chooses both the tooth label format and the header
            // order.
            var optValue = FileManager.Instance.GetOptionValue;

            var sb = new StringBuilder();
            // Every flag and IsProjectChanged start false. Only the field comparisons below set
            // the flags, while additions and removals set IsProjectChanged alone.
            isFixture = false;
            isAbutment = false;
            isAnchorPin = false;
            isImplantPos = false;
            isImplantRot = false;
            isPinPos = false;
            isPinRot = false;
            IsProjectChanged = false;

            int iKey = 0;
            string tKeyString = string.Empty;
            // 이식물 검사
            var projImplants = FileManager.Instance.ProjImplantDatas;
            var currentImplantEnumerator = projImplants.GetEnumerator();
            var deleteImplants = ImplantMgrInstance.GetDeleteImplantDatas;
            var deleteImplantKeyCollection = deleteImplants.Keys;
            // A deleted implant whose key no longer exists in the project data is reported as
            // removed. A key that was deleted and then refilled is skipped here and handled in the
            // loop below.
            foreach (int currentImplantKey in deleteImplantKeyCollection)
            {
                iKey = currentImplantKey;
                if (!projImplants.ContainsKey(iKey))
                {
                    IsProjectChanged = true;
                    tKeyString = fnGetStringTeethNumber(iKey, optValue.dentalType);

                    sb.AppendFormat(FileManager.Instance.GetLanguageData(34002), tKeyString);
                    sb.AppendLine();
                }
            }

            while (currentImplantEnumerator.MoveNext())
            {
                iKey = currentImplantEnumerator.Current.Key;
                var dataValue = currentImplantEnumerator.Current.Value;
                // isChanged alone marks the project changed, even if none of the comparisons below
                // differ. Such an entry then contributes only its blank separator line.
                if (dataValue.isChanged == true)
                {
                    IsProjectChanged = true;
                    tKeyString = fnGetStringTeethNumber(iKey, optValue.dentalType);

                    // Entries not generated by the project are either project implants removed
                    // through loading, whose key is still in the delete list, or implants that
                    // were added.
                    if(!dataValue.isGeneratedByProject)
                    {
                        if (deleteImplants.ContainsKey(iKey))
                        {
                            // 프로젝트에 포함되어있는데 불러오기를 통해 삭제된경우
                            sb.AppendFormat(FileManager.Instance.GetLanguageData(34007), tKeyString);
                            sb.AppendLine();
                        }
                        else
                        {
                            // 프로젝트에 포함되지 않은 이식물을 추가한경우
                            sb.AppendFormat(FileManager.Instance.GetLanguageData(34001), tKeyString);
                            sb.AppendLine();
                        }
                    }
                
                    // 픽스쳐 여부
                    if (!string.Equals(dataValue.originCompanyName, dataValue.currentCompanyName) || 
                        !string.Equals(dataValue.originBrandName, dataValue.currentBrandName) || 
                        !string.Equals(dataValue.originImplantName, dataValue.currentImplantName))
                    {
                        // Any difference in company, brand or implant name counts as a fixture
                        // change. string.Equals treats two null names as equal.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34003), tKeyString);
                        sb.AppendLine();

                        isFixture = true;
                    }

                    // abutment 여부
                    if (dataValue.originAbutmentBaseType != dataValue.currentAbutmentBaseType
                        || dataValue.originAbutmentSubType != dataValue.currentAbutmentSubType)
                    {
                        // Changing either the abutment base type or the sub-type counts as an
                        // abutment change.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34004), tKeyString);
                        sb.AppendLine();

                        isAbutment = true;
                    }

                    // 월드 포지션 여부
                    if (!dataValue.originPosition.Equals(dataValue.currentPosition))
                    {
                        // Vector3.Equals compares components exactly, unlike the == operator's
                        // tolerance, so even a tiny float drift reports a moved implant.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34005), tKeyString);
                        sb.AppendLine();

                        isImplantPos = true;
                    }

                    // 월드 회전 여부
                    if (!dataValue.originRotation.Equals(dataValue.currentRotation) || 
                        !dataValue.originRotateYaw.Equals(dataValue.currentRotateYaw) || 
                        !dataValue.originYawKeyInput.Equals(dataValue.currentYawKeyInput))
                    {
                        // The rotation quaternion, the yaw and the typed yaw input are all
                        // compared. A change in any one reports a rotated implant.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34006), tKeyString);
                        sb.AppendLine();

                        isImplantRot = true;
                    }
                    // A blank line closes each changed implant's block, so the report reads as one
                    // paragraph per tooth.
                    sb.AppendLine();
                }
            }

            // 앵커핀 검사
            var projPins = FileManager.Instance.ProjAnchorPinDatas;
            var currentPinEnumerator = projPins.GetEnumerator();
            var deletePins = AnchorPinMgrInstance.GetDeleteAnchorPinDatas;
            var deletePinKeyCollection = deletePins.Keys;
            // Deleted anchor pins are checked the same way as implants, but labelled with their
            // plain number rather than a tooth label.
            foreach (int currentPinKey in deletePinKeyCollection)
            {
                iKey = currentPinKey;
                if (!projPins.ContainsKey(iKey))
                {
                    IsProjectChanged = true;
                    sb.AppendFormat(FileManager.Instance.GetLanguageData(34009), iKey.ToString());
                    sb.AppendLine();
                }
            }

            while (currentPinEnumerator.MoveNext())
            {
                iKey = currentPinEnumerator.Current.Key;
                var dataValue = currentPinEnumerator.Current.Value;
                // The pin loop mirrors the implant loop, with the pin type standing in for the
                // fixture and abutment checks.
                if (dataValue.isChanged == true)
                {
                    IsProjectChanged = true;
                    if (!dataValue.isGeneratedByProject)
                    {
                        if (deletePins.ContainsKey(iKey))
                        {
                            // 프로젝트에 포함되어있는데 불러오기를 통해 삭제된경우
                            sb.AppendFormat(FileManager.Instance.GetLanguageData(34010), iKey.ToString());
                            sb.AppendLine();
                        }
                        else
                        {
                            // 프로젝트에 포함되지 않은 앵커핀을 추가한경우
                            sb.AppendFormat(FileManager.Instance.GetLanguageData(34008), iKey.ToString());
                            sb.AppendLine();
                        }
                    }

                    // 앵커핀 종류 변경여부
                    if (dataValue.originPinType != dataValue.currentPinType)
                    {
                        // A different pin type sets isAnchorPin.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34010), iKey.ToString());
                        sb.AppendLine();

                        isAnchorPin = true;
                    }

                    // 월드 포지션 여부
                    if (!dataValue.originPosition.Equals(dataValue.currentPosition))
                    {
                        // Exact Vector3.Equals again, so any positional drift counts as a pin
                        // move.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34011), iKey.ToString());
                        sb.AppendLine();

                        isPinPos = true;
                    }

                    // 월드 회전 여부
                    if (!dataValue.originRotation.Equals(dataValue.currentRotation))
                    {
                        // Pins compare only their rotation. There is no yaw to compare, unlike
                        // implants.
                        sb.AppendFormat(FileManager.Instance.GetLanguageData(34012), iKey.ToString());
                        sb.AppendLine();

                        isPinRot = true;
                    }
                    // One blank line per changed pin block, matching the implant section.
                    sb.AppendLine();
                }
            }

            string dentalPropertyText = string.Empty;
            // The header pairs two language strings, ordered by the numbering system, and is
            // prepended only when the report has content.
            if(0 < sb.Length)
            {
                switch (optValue.dentalType)
                {
                    default:
                    case DentalType.International:
                        dentalPropertyText = $"{FileManager.Instance.GetLanguageData(80025)} ( {FileManager.Instance.GetLanguageData(80026)} )\r\n";
                        break;
                    case DentalType.Universal:
                        dentalPropertyText = $"{FileManager.Instance.GetLanguageData(80026)} ( {FileManager.Instance.GetLanguageData(80025)} )\r\n";
                        break;
                }
            }
            else
            {
                // With nothing to report, the builder receives a single fallback language string
                // and the header stays empty.
                sb.AppendFormat(FileManager.Instance.GetLanguageData(34013), iKey.ToString());
                sb.AppendLine();
            }

            // The header, when present, ends in \r\n, so the report body starts on its own line.
            return dentalPropertyText + sb.ToString();
        }

        public string GetChangedImplantsAndAnchorPins()
        {
            string strChanged = string.Empty;

            // Only the request and confirm menus hold this text. In any other low-level state the
            // result is an empty string.
            switch (currentLowLvState)
            {
                case UILowLevelState.REQUEST_MENU:
                    strChanged = UICtrlOrderRequest.GetChangedImplantsAndAnchorPins;
                    break;
                case UILowLevelState.CONFIRM_MENU:
                    strChanged = UICtrlOrderConfirm.GetChangedImplantsAndAnchorPins;
                    break;
            }

            return strChanged;
        }

        public string GetUserComment()
        {
            string userComment = string.Empty;

            // Same routing as the method above. The comment typed in whichever order menu is open
            // is returned, and an empty string in any other state.
            switch (currentLowLvState)
            {
                case UILowLevelState.REQUEST_MENU:
                    userComment = UICtrlOrderRequest.GetUserComment;
                    break;
                case UILowLevelState.CONFIRM_MENU:
                    userComment = UICtrlOrderConfirm.GetUserComment;
                    break;
            }

            return userComment;
        }

        /// <summary>
        /// 이식물 각도에 따른 Circle UI를 현재 이식물의 각도에 맞춰 변경합니다.
        /// </summary>
        public void ChangeImplantDegree()
        {
            // Only the magnitudes reach the arrow UI, so a tilt of -12 and a tilt of 12 degrees
            // draw the same arrow angle.
            var sideDegree = Mathf.Abs(ImplantMgrInstance.DegreeSide);
            var frontDegree = Mathf.Abs(ImplantMgrInstance.DegreeFront);

            UICtrlAdjustArrow.SetAdjustArrowDegree(ViewKind.FRONT, frontDegree);
            UICtrlAdjustArrow.SetAdjustArrowDegree(ViewKind.SIDE, sideDegree);
        }

        /// <summary>
        /// 앵커핀 회전에 따른 Circle UI를 현재 앵커핀 회전에 맞춰 변경합니다.
        /// </summary>
        public void ChangeAnchorPinDegree()
        {
            // 앵커핀 UI는 실제 앵커핀과 회전 방향이 일치합니다.
            // 따라서 초기화만 0으로 설정해주면 됩니다.
            UICtrlAdjustArrow.InitAdjustArrowDegree(ViewKind.FRONT);
            // Both arrows are reset to 0, because anchor pins need no angle conversion.
            UICtrlAdjustArrow.InitAdjustArrowDegree(ViewKind.SIDE);
        }

        /// <summary>
        /// 메모 오픈 상태를 나타냅니다.
        /// </summary>
        public void NoteOpen(bool isVisible)
        {
            // 이벤트 발생
            toggleNote.isOn = isVisible;
            // This runs after any handler the toggle change triggered, so its isVisible decides
            // the note panel's final visibility.
            UICtrlNoteControl.SetMenuVisible(isVisible);
        }
        
        /// <summary>
        /// 각 각도에 대한 World Projection UI 카메라의 Visible
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="isVisible"></param>
        public void SetWorldUICameraVisible(ViewKind kind, bool isVisible)
        {
            // ViewKind values other than TOP, SIDE and FRONT fall through every case and change
            // nothing. The two methods below follow the same rule.
            switch (kind)
            {
                case ViewKind.TOP:
                    camWorldUITop.enabled = isVisible;
                    break;
                case ViewKind.SIDE:
                    camWorldUISide.enabled = isVisible;
                    break;
                case ViewKind.FRONT:
                    camWorldUIFront.enabled = isVisible;
                    break;
            }
        }

        public void SetWorldUICameraRect(ViewKind kind, Rect rect)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    // Camera.rect is a viewport rectangle in 0–1 screen fractions, not pixels.
                    camWorldUITop.rect = rect;
                    break;
                case ViewKind.SIDE:
                    camWorldUISide.rect = rect;
                    break;
                case ViewKind.FRONT:
                    camWorldUIFront.rect = rect;
                    break;
            }
        }

        public void SetWorldUICameraSize(ViewKind kind, float fSize)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    // orthographicSize is half the camera's vertical view height in world units,
                    // so doubling it halves the on-screen scale.
                    camWorldUITop.orthographicSize = fSize;
                    break;
                case ViewKind.SIDE:
                    camWorldUISide.orthographicSize = fSize;
                    break;
                case ViewKind.FRONT:
                    camWorldUIFront.orthographicSize = fSize;
                    break;
            }
        }

        public void SetWorldUIRotation(ViewKind kind, float fRotation)
        {    
            // The grid and the adjust arrows for one view always rotate by the same angle.
            UICtrlMeasureControl.SetGridRotation(kind, fRotation);
            UICtrlAdjustArrow.SetAdjustArrowRotation(kind, fRotation);
        }

        public void SetWorldUIFlip(bool isFlip)
        {
            UICtrlMeasureControl.SetGridSideViewFlip(isFlip);
            // The grid always flips, but the arrows flip only while section lines are shown.
            if (!UICtrlCBCTControl.IsHideSectionLine)
            {
                UICtrlAdjustArrow.SetAdjustArrowSideViewFlip(isFlip);
            }
        }

        /// <summary>
        /// ui 상위메뉴 상태를 설정합니다.
        /// </summary>
        public void SetHighLevelMenuState(UIHighLevelState highLvState)
        {
            // A repeated request for the current state is ignored. Pressing the same mode twice
            // therefore does not re-select or refresh anything.
            if (currentHighLvState == highLvState)
                return;

            // Stored before the switch, so the nested SetLowLevelMenuState and SetControlBarState
            // calls already see the new state.
            currentHighLvState = highLvState;
            switch (highLvState)
            {
                case UIHighLevelState.IMPLANT:
                    // Set before SetControlBarState below, which reads it to decide that implant
                    // arrows need updating.
                    currentObjectType = SelectedObjectType.IMPLANT;

                    UICtrlAnchorPinSelect.SetMenuVisible(false);
                    UICtrlCBCTControl.SetMenuVisible(false);
                    UICtrlSTLControl.SetMenuVisible(false);
                    UICtrlMeasureControl.SetMenuVisible(false);
                    UICtrlServiceControl.SetMenuVisible(false);
                    UICtrlImplantSelect.SetMenuVisible(true);
                    UICtrlFilterControl.SetMenuVisible(true);

                    // Re-applies the camera state the view already has, refreshing the views for
                    // implant mode.
                    ViewCtrlInstance.SetCameraState(ViewCtrlInstance.currentCameraState);
                    SetLowLevelMenuState(UILowLevelState.NONE);
                    SetControlBarState(ViewCtrlInstance.currentCameraState);

                    // The three arrows follow the section-line setting: hidden lines hide every
                    // arrow.
                    UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.TOP, !UICtrlCBCTControl.IsHideSectionLine);
                    UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.SIDE, !UICtrlCBCTControl.IsHideSectionLine);
                    UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, !UICtrlCBCTControl.IsHideSectionLine);

                    // The anchor pin selection is dropped so only the implant shows as selected.
                    AnchorPinMgrInstance.SelectAnchorPin(UICtrlAnchorPinSelect.GetSelectedPinNum, false);

                    var iKey = UICtrlImplantSelect.GetSelectedTeethNum;
                    // Tooth number 0 means nothing is selected. The first implant is then selected
                    // together with its button, and its arrows were already updated through
                    // SetControlBarState.
                    if(iKey == 0)
                    {                       
                        var iFirstNumber = ImplantMgrInstance.GetFirstNumber();
                        ImplantMgrInstance.SelectImplant(iFirstNumber, true);
                        UICtrlImplantSelect.SelectImplantButton(iFirstNumber);
                    }
                    else
                    {
                        ImplantMgrInstance.SelectImplant(iKey, true);
                        ChangeImplantDegree();
                    }
                    // The information text and the CT section lines are rebuilt for the newly
                    // selected implant.
                    ChangeInformationText();
                    CTMgrInstance.CreateAllSectionLines();
                    break;
                case UIHighLevelState.ANCHOR_PIN:
                // Mirrors the implant case with the roles of implants and anchor pins swapped.
                currentObjectType = SelectedObjectType.ANCHOR_PIN;

                UICtrlImplantSelect.SetMenuVisible(false);
                UICtrlCBCTControl.SetMenuVisible(false);
                UICtrlSTLControl.SetMenuVisible(false);
                UICtrlMeasureControl.SetMenuVisible(false);
                UICtrlServiceControl.SetMenuVisible(false);
                UICtrlAnchorPinSelect.SetMenuVisible(true);
                UICtrlFilterControl.SetMenuVisible(true);

                ViewCtrlInstance.SetCameraState(ViewCtrlInstance.currentCameraState);
                SetLowLevelMenuState(UILowLevelState.NONE);
                SetControlBarState(ViewCtrlInstance.currentCameraState);
                var anchorPins = FileManager.Instance.ProjAnchorPinDatas;
                // The top and side arrows appear only when the project has at least one anchor pin
                // and section lines are shown. The front arrow is always hidden in this mode.
                bool containAnchorPin = 0 < anchorPins.Count;
                if (UICtrlCBCTControl.IsHideSectionLine) containAnchorPin = false;

                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.TOP, containAnchorPin);
                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.SIDE, containAnchorPin);
                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, false);

                // The implant selection is dropped while keeping the selected tooth number, so
                // returning to implant mode re-selects the same tooth.
                ImplantMgrInstance.SelectImplant(UICtrlImplantSelect.GetSelectedTeethNum, false);
 
                var iAPKey = UICtrlAnchorPinSelect.GetSelectedPinNum;
                // Pin number 0 means no selection, so the first pin and its button are selected.
                if(iAPKey == 0)
                {
                    var iFirstNumber = AnchorPinMgrInstance.GetFirstNumber();
                    AnchorPinMgrInstance.SelectAnchorPin(iFirstNumber, true);
                    UICtrlAnchorPinSelect.SelectAnchorPinButton(iFirstNumber);
                }
                else
                {
                    AnchorPinMgrInstance.SelectAnchorPin(iAPKey, true);
                    ChangeAnchorPinDegree();
                }
                ChangeInformationText();
                CTMgrInstance.CreateAllSectionLines();
                break;
                case UIHighLevelState.CBCT_CONTROL:
            	 	// CT, STL and measure modes leave currentObjectType unchanged, so closing them
            	 	// returns to the previous object mode.
            	 	UICtrlImplantSelect.SetMenuVisible(false);
                    UICtrlAnchorPinSelect.SetMenuVisible(false);
                    UICtrlSTLControl.SetMenuVisible(false);
                    UICtrlFilterControl.SetMenuVisible(false);
                    UICtrlMeasureControl.SetMenuVisible(false);
                    UICtrlServiceControl.SetMenuVisible(false);
                    UICtrlCBCTControl.SetMenuVisible(true);

                    SetLowLevelMenuState(UILowLevelState.NONE);
                    break;
                case UIHighLevelState.STL_CONTROL:
			        UICtrlImplantSelect.SetMenuVisible(false);
                    UICtrlAnchorPinSelect.SetMenuVisible(false);
                    UICtrlCBCTControl.SetMenuVisible(false);
                    UICtrlFilterControl.SetMenuVisible(false);
                    UICtrlMeasureControl.SetMenuVisible(false);
                    UICtrlServiceControl.SetMenuVisible(false);
                    UICtrlSTLControl.SetMenuVisible(true);

                    SetLowLevelMenuState(UILowLevelState.NONE);
                    break;
                case UIHighLevelState.MEASURE_TOOL:
                    UICtrlImplantSelect.SetMenuVisible(false);
                    UICtrlAnchorPinSelect.SetMenuVisible(false);
                    UICtrlCBCTControl.SetMenuVisible(false);
                    UICtrlSTLControl.SetMenuVisible(false);
                    UICtrlFilterControl.SetMenuVisible(false);
                    UICtrlServiceControl.SetMenuVisible(false);
                    UICtrlMeasureControl.SetMenuVisible(true);

                SetLowLevelMenuState(UILowLevelState.NONE);
                    break;
                    case UIHighLevelState.REQUEST:
				        // The order modes hide only the filter and service panels. The low-level
				        // menu hides the scene, and it can refuse to open.
				        UICtrlFilterControl.SetMenuVisible(false);
                        UICtrlServiceControl.SetMenuVisible(false); 
                        SetLowLevelMenuState(UILowLevelState.REQUEST_MENU);
                        break;
                    case UIHighLevelState.CONFIRM:
				        UICtrlFilterControl.SetMenuVisible(false);
                        UICtrlServiceControl.SetMenuVisible(false); 
                        SetLowLevelMenuState(UILowLevelState.CONFIRM_MENU);
                        break;

                    case UIHighLevelState.NONE:
                    // NONE hides every side panel and closes any low-level menu.
                    UICtrlImplantSelect.SetMenuVisible(false);
                    UICtrlAnchorPinSelect.SetMenuVisible(false);
                    UICtrlCBCTControl.SetMenuVisible(false);
                    UICtrlSTLControl.SetMenuVisible(false);
                    UICtrlFilterControl.SetMenuVisible(false);
                    UICtrlMeasureControl.SetMenuVisible(false);
                    UICtrlServiceControl.SetMenuVisible(false);

                SetLowLevelMenuState(UILowLevelState.NONE);
                    break;
            }
        }

        /// <summary>
        /// ui 하위메뉴 상태를 설정합니다.
        /// </summary>
        public void SetLowLevelMenuState(UILowLevelState lowLvState)
        {
            // Re-entering the current low-level state is ignored, including NONE.
            if (currentLowLvState == lowLvState)
                return;

            // Any change of low-level state closes the note. Through the note handler, this also
            // hides the note panel.
            toggleNote.isOn = false;

            // All low-level menus are hidden before one is opened. They stay hidden even when the
            // request or confirm checks below refuse and return early.
            UICtrlImplantChange.SetMenuVisible(false);
            UICtrlAnchorPinChange.SetMenuVisible(false);
            UICtrlOrderConfirm.SetMenuVisible(false);
            UICtrlOrderRequest.SetMenuVisible(false);
            UICtrlServiceControl.SetMenuVisible(false);

            switch (lowLvState)
            {
                case UILowLevelState.IMPLANT_MENU:
                    // The implant and anchor-pin change menus hide the 3D scene behind them.
                    SurgeryCtrlInstance.SetSceneVisible(false);
                    UICtrlImplantChange.SetMenuVisible(true);
                    break;
                case UILowLevelState.ANCHOR_PIN_MENU:
                    SurgeryCtrlInstance.SetSceneVisible(false);
                    UICtrlAnchorPinChange.SetMenuVisible(true);
                    break;
                case UILowLevelState.REQUEST_MENU:
                    bool isOfflineMode = false;

                    StringBuilder offlineDescSb = new StringBuilder();
                    // In offline mode the explanation text is queued and the order checks are
                    // skipped, so the request menu still opens.
                    if (SceneControl.Instance.IsOffLineMode)
                    {
                        offlineDescSb.AppendLine(FileManager.Instance.GetLanguageData(91024));
                        offlineDescSb.AppendLine();
                        offlineDescSb.AppendLine(FileManager.Instance.GetLanguageData(91025));
                        isOfflineMode = true;
                    } 
                    else
                    {                        
                        // Local projects, and order numbers containing either of the two marker
                        // substrings, get a popup instead. Confirming the popup closes the
                        // low-level menu, and the early return leaves currentLowLvState unchanged.
                        if (SurgeryCtrlInstance.ProjectFileType == ProjectListType.LocalProj || orderNo.Contains("Not registered") || orderNo.Contains("Not regstered"))
                        {
                            // 로컬 프로젝트 or 미등록된 프로젝트일 경우 오류메시지처리.
                            var projItemString = $"{FileManager.Instance.GetLanguageData(30009)}\r\n\r\n{FileManager.Instance.GetLanguageData(91085)}";
                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, projItemString, (eventType) =>
                            {
                                if (eventType == PopupEvent.CHECK)
                                    CloseLowLevel();
                            });
                            return;
                        }

                        Dictionary<string, OrderInfoValue> dicTargetList = null;

                        // The same per-type list choice as Initialize. An unknown project type
                        // returns here without any popup.
                        switch (SurgeryCtrlInstance.ProjectFileType)
                        {
                            case ProjectListType.Project:
                                dicTargetList = FileManager.Instance.GetProjectList;
                                break;
                            case ProjectListType.SavedProj:
                                dicTargetList = FileManager.Instance.GetSavedProjectList;
                                break;
                            case ProjectListType.LocalProj:
                                dicTargetList = FileManager.Instance.GetLocalProjectList;
                                break;
                            default:
                                return;
                        }

                        OrderInfoValue ifOrderValue;
                        // An order number missing from its list opens a warning with the number as
                        // its argument. Confirming the warning closes the low-level menu as well.
                        if (dicTargetList.TryGetValue(orderNo, out ifOrderValue) == false)
                        {
                            // 주문내역이 미개봉 주문이면서 주문목록에 없다고 오류처리!
                            UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Order_For_Order_Number_From_Request_Menu, new string[] { orderNo }, (eventType) =>
                            {
                                if (eventType == PopupEvent.CHECK)
                                    CloseLowLevel();
                            });
                            return;
                        }
                    }

                    if (isOfflineMode)
                    {
                        // The offline popup has no callback, so the request menu opens behind it.
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, offlineDescSb.ToString());
                    }
  
                    // Hiding the scene and showing the request menu happen only once every check
                    // above has passed.
                    SurgeryCtrlInstance.SetSceneVisible(false);
                    UICtrlOrderRequest.SetMenuVisible(true);
                    break;
                case UILowLevelState.CONFIRM_MENU:
                    // Mirrors the request case with the confirm menu's text IDs and error code.
                    bool isOfflineConfirm = false;

                    StringBuilder offlineConfirmTextSb = new StringBuilder();
                    if (SceneControl.Instance.IsOffLineMode)
                    {
                        offlineConfirmTextSb.AppendLine(FileManager.Instance.GetLanguageData(91024));
                        offlineConfirmTextSb.AppendLine();
                        offlineConfirmTextSb.AppendLine(FileManager.Instance.GetLanguageData(91025));
                        isOfflineConfirm = true;
                    }
                    else
                    {
                        if (SurgeryCtrlInstance.ProjectFileType == ProjectListType.LocalProj || orderNo.Contains("Not registered") || orderNo.Contains("Not regstered"))
                        {
                            // 로컬 프로젝트 or 미등록된 프로젝트일 경우 오류메시지처리.
                            var projItemString = $"{FileManager.Instance.GetLanguageData(30008)}\r\n\r\n{FileManager.Instance.GetLanguageData(91085)}";
                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, projItemString, (eventType) =>
                            {
                                if (eventType == PopupEvent.CHECK)
                                    CloseLowLevel();
                            });
                            return;
                        }

                        Dictionary<string, OrderInfoValue> dicTargetList = null;

                        switch (SurgeryCtrlInstance.ProjectFileType)
                        {
                            case ProjectListType.Project:
                                dicTargetList = FileManager.Instance.GetProjectList;
                                break;
                            case ProjectListType.SavedProj:
                                dicTargetList = FileManager.Instance.GetSavedProjectList;
                                break;
                            case ProjectListType.LocalProj:
                                dicTargetList = FileManager.Instance.GetLocalProjectList;
                                break;
                            default:
                                return;
                        }

                        OrderInfoValue ifOrderValue;
                        if (dicTargetList.TryGetValue(orderNo, out ifOrderValue) == false)
                        {
                            // 주문내역이 미개봉 주문이면서 주문목록에 없다고 오류처리!
                            UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Order_For_Order_Number_From_Confirm_Menu, new string[] { orderNo }, (eventType) =>
                            {
                                if (eventType == PopupEvent.CHECK)
                                    CloseLowLevel();
                            });
                            return;
                        }
                    }

                    if (isOfflineConfirm)
                    {
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, offlineConfirmTextSb.ToString());
                    }

                        // Reached online only after the list check passes, or directly in offline
                        // mode.
                        SurgeryCtrlInstance.SetSceneVisible(false);
                        UICtrlOrderConfirm.SetMenuVisible(true);
                        break;
                case UILowLevelState.SERVICE_MENU:
                    //service 메뉴에서는 bg 보여줌
                    SurgeryCtrlInstance.SetSceneVisible(true);
                    // The service menu is the one low-level menu that keeps the 3D scene visible.
                    UICtrlServiceControl.SetMenuVisible(true);
                    break;

                case UILowLevelState.NONE:
                default:
                    // Closing every low-level menu brings the scene back.
                    SurgeryCtrlInstance.SetSceneVisible(true);
                    break;
            }
            // Updated only on paths that reach this line. A refused request or confirm returns
            // earlier and keeps the old state.
            currentLowLvState = lowLvState;
        }

        /// <summary>
        /// 현재 선택된 하위메뉴 버튼이 없는 상태의 ui로 설정합니다.<Para></Para>
        /// 즉, 이식물 메뉴가 선택된 상태라면 이식물 ui를 표시하고 앵커핀 메뉴가 선택된 상태라면 앵커핀의 ui를 표시합니다.
        /// </summary>
        public void ResetHighLevelState()
        {
            // Does nothing while currentObjectType is NONE, which holds until a mode has been
            // entered.
            if (currentObjectType == SelectedObjectType.IMPLANT)
                SetHighLevelMenuState(UIHighLevelState.IMPLANT);
            else if (currentObjectType == SelectedObjectType.ANCHOR_PIN)
                SetHighLevelMenuState(UIHighLevelState.ANCHOR_PIN);
        }

        /// <summary>
        /// 하위 메뉴들을 종료합니다.
        /// </summary>
        public void CloseLowLevel()
        {
            // Turning the toggle off runs OnChangeToggleEvent. When no toggle in its group remains
            // on, that handler already resets both levels, and the two calls below find their
            // guards already satisfied.
            selectedMainMenuToggle.isOn = false;
            // These calls still matter when LoadingDone is false, because the toggle handler then
            // returns without doing anything.
            SetLowLevelMenuState(UILowLevelState.NONE);
            ResetHighLevelState();
        }

        /// <summary>
        /// 2D View에 대한 상태 설정
        /// </summary>
        public void SetViewState(bool isEdit)
        {
            // Exactly one of the two panels is active. Edit mode shows the enlarged-view layout.
            panelNormalStateView.SetActive(!isEdit);
            panelEditStateView.SetActive(isEdit);
        }

        private void SetEditViewTitle(CameraState state)
        {
            // Each enlarged camera state assigns a different order of the same four title IDs to
            // the four labels. NORMAL, or any other state, leaves the previous titles in place.
            switch (state)
            {
                case CameraState.MODEL_BIG:
                    titleEditViewBig.SetIndex(30012);
                    titleEditViewTop.SetIndex(30015);
                    titleEditViewMid.SetIndex(30013);
                    titleEditViewBot.SetIndex(30014);
                    break;
                case CameraState.TOP_BIG:
                    titleEditViewBig.SetIndex(30015);
                    titleEditViewTop.SetIndex(30013);
                    titleEditViewMid.SetIndex(30014);
                    titleEditViewBot.SetIndex(30012);
                    break;
                case CameraState.SIDE_BIG:
                    titleEditViewBig.SetIndex(30013);
                    titleEditViewTop.SetIndex(30015);
                    titleEditViewMid.SetIndex(30014);
                    titleEditViewBot.SetIndex(30012);
                    break;
                case CameraState.FRONT_BIG:
                    titleEditViewBig.SetIndex(30014);
                    titleEditViewTop.SetIndex(30015);
                    titleEditViewMid.SetIndex(30013);
                    titleEditViewBot.SetIndex(30012);
                    break;
            }
        }

        /// <summary>
        /// 카메라의 상태값을 통해 View와 Control Bar 상태를 설정
        /// </summary>
        public void SetControlBarState(CameraState state)
        {
            // NORMAL일때 View들에 대한 (State Space) UI 표시
            SetViewState(state != CameraState.NORMAL);
            // Titles follow the camera state even in NORMAL, where their panel is hidden.
            SetEditViewTitle(state);

            // 항상 크기만큼 Active 상태를 표시하도록 변경 (이식물, 앵커핀, 뷰모드, STL에서 UI 변경 필요)
            UICtrlControlBar.SetControlBarState(currentObjectType, state);

            // The arrows are re-synced for the active object kind after a camera change. With no
            // object kind set, they are left alone.
            if (currentObjectType == SelectedObjectType.IMPLANT)
            {
                ChangeImplantDegree();
            }
            else if (currentObjectType == SelectedObjectType.ANCHOR_PIN)
            {
                ChangeAnchorPinDegree();
            }
        }

        // 컨트롤바 메뉴 (CT, STL 컨트롤, 측정, 서비스, 주문 요청, 주문 확인) - Toggle 객체
        private void OnChangeToggleEvent(Toggle item)
        {
            // Returning here still leaves the toggle in its new isOn state. Only the menu logic is
            // skipped.
            if (!LoadingDone)
                return;

            // Every turn-on plays the click sound, including the one that the control-move check
            // undoes right after.
            if (item.isOn)
            {
                // 클릭 사운드    
                SoundManager.Instance.PlayOneShotClick();

                // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                if (SurgeryCtrlInstance.IsControlMove)
                {
                    // Reverting isOn runs this handler again with isOn false, which may reset the
                    // menus if no other toggle is on.
                    item.isOn = false;
                    return;
                }

                // 선택된 버튼 갱신
                selectedMainMenuToggle = item;

                // 선택된 버튼을 표시하는 BG를 비활성화 합니다.
                goSwitchSelectedBG.SetActive(false);

                // Matched by GameObject name. The service toggle opens its low-level menu directly
                // and leaves the high-level state as it was.
                switch (item.name)
                {
                    case "toggleCTControl":
                        SetHighLevelMenuState(UIHighLevelState.CBCT_CONTROL);
                        break;
                    case "toggleSTLControl":
                        SetHighLevelMenuState(UIHighLevelState.STL_CONTROL);
                        break;
                    case "toggleMeasureTool":
                        SetHighLevelMenuState(UIHighLevelState.MEASURE_TOOL);
                        break;
                    case "toggleConfirm":
                        SetHighLevelMenuState(UIHighLevelState.CONFIRM);
                        break;
                    case "toggleRequest":
                        SetHighLevelMenuState(UIHighLevelState.REQUEST);
                        break;
                    case "toggleService":
                        SetLowLevelMenuState(UILowLevelState.SERVICE_MENU);
                        break;
                }
            }
            else
            {
                // 이벤트가 발생한 토글이 비활성화된 이후에 모든 토글이 비활성화 상태라면 기본 ui로 변경
                if (!item.group.AnyTogglesOn())
                {
                    // 선택된 버튼을 null로 설정                    
                    selectedMainMenuToggle = null;

                    // 선택된 버튼을 표시하는 BG를 활성화 합니다.
                    goSwitchSelectedBG.SetActive(true);
                    // Reached only when the last toggle turns off. Switching to another toggle in
                    // the same group still finds one toggle on, so no reset happens in between.
                    ResetHighLevelState();
                    SetLowLevelMenuState(UILowLevelState.NONE);
                }
            }
        }

        // 메모 토글
        private void OnChangeNoteEvent(Toggle item)
        {
            // Unlike the other handlers, the note click sound plays even when the toggle is then
            // forced back off.
            if (!LoadingDone)
                return;

            // 클릭 사운드
            SoundManager.Instance.PlayOneShotClick();

            // The note shows only while no low-level menu is open and a note exists. Otherwise the
            // toggle is forced off, which re-enters this handler with isOn false and hides the
            // panel again.
            if (currentLowLvState == UILowLevelState.NONE && UICtrlNoteControl.IsExistNote)
            {
                UICtrlNoteControl.SetMenuVisible(item.isOn);
            }
            else
            {
                UICtrlNoteControl.SetMenuVisible(false);
                item.isOn = false;
            }
        }

        // 이식물 <-> 앵커핀 변경 버튼
        private void OnChangeImplantAnchorPin(Button item)
        {
            // The switch is refused before loading finishes and while a control is moving, without
            // any sound.
            if (!LoadingDone)
                return;

            // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
            if (SurgeryCtrlInstance.IsControlMove)
            {
                return;
            }

            // 하위 메뉴가 열려있을 때 메뉴 버튼 활성화
            if (selectedMainMenuToggle != null && selectedMainMenuToggle.isOn)
            {
                // With a main-menu toggle open, the click only closes that menu. A second click is
                // needed to switch modes.
                selectedMainMenuToggle.isOn = false;
                return;
            }

            // 클릭 사운드
            SoundManager.Instance.PlayOneShotClick();

            switch (item.name)
            {
                // Entering implant mode shows the button that leads back to anchor pins. The grid
                // is then anchored at the selected implant's position, if an implant is selected.
                case "btnSwitchImplantToAnchorPin":
                    SetHighLevelMenuState(UIHighLevelState.IMPLANT);
                    btnSwitchImplantToAnchorPin.transform.gameObject.SetActive(false);
                    btnSwitchAnchorPinToImplant.transform.gameObject.SetActive(true);
                    var selectedImplant = ImplantMgrInstance.GetSelectedImplant;
                    if(selectedImplant !=null)
                    {
                        UICtrlMeasureControl.SetGridStartPos(selectedImplant.currentPosition);
                    }
                    break;
                case "btnSwitchAnchorPinToImplant":
                    // Anchor-pin mode mirrors this: the button layout flips and the grid is
                    // anchored at the selected pin, if any.
                    SetHighLevelMenuState(UIHighLevelState.ANCHOR_PIN);
                    btnSwitchImplantToAnchorPin.transform.gameObject.SetActive(true);
                    btnSwitchAnchorPinToImplant.transform.gameObject.SetActive(false);
                    var selectedAnchorPin = AnchorPinMgrInstance.GetSelectedAnchorPin;
                    if(selectedAnchorPin !=null)
                    {
                        UICtrlMeasureControl.SetGridStartPos(selectedAnchorPin.currentPosition);
                    }
                    break;
                default:
                    // 4 방향키 UI가 표시중 이식물 <-> 앵커핀 상호변경 버튼 클릭시 Active를 false로 되돌림
                    if(selectedMainMenuToggle != null && selectedMainMenuToggle.isOn)
                    {
                        selectedMainMenuToggle.isOn = false;
                    }
                    return;
            }
            
            // After either switch, the highlight returns, any local filter is turned off, and the
            // grid stays visible only in implant mode.
            goSwitchSelectedBG.SetActive(true);
            UICtrlFilterControl.LocalFilterOff();
            UICtrlMeasureControl.SetGridVisible(currentHighLvState == UIHighLevelState.IMPLANT);
        }

        // 하단 메뉴 (종료, 옵션, 설정) - Button 객체
        private void OnClickButtonEvent(Button item)
        {
            if (!LoadingDone)
                return;

            // 클릭 사운드    
            SoundManager.Instance.PlayOneShotClick();
            
            switch (item.name)
            {
                case "btnCameraReset":
                    // Camera reset needs no control-move check, unlike the option and exit
                    // buttons.
                    ViewCtrlInstance.ResetCamera(true);
                    break;
                case "btnOption":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    // Any open main-menu toggle is closed before the option window opens.
                    if (selectedMainMenuToggle != null)
                    {
                        selectedMainMenuToggle.isOn = false;
                    }

                    // The callback re-reads the saved option values and pushes them into the
                    // camera colour and speeds, the filter menu, the tooth numbering and the
                    // section lines.
                    OptionControl.Instance.OptionMenuOpen(() =>
                    {
                        // After the options are applied, quit and minimize follow the full-screen
                        // setting from OptionControl, not Screen.fullScreen.
                        Array.Find(mainMenuButtons, x => string.Equals(x.name, "btnQuit"))?.gameObject.SetActive(OptionControl.Instance.IsFullscreen);
                        Array.Find(mainMenuButtons, x => string.Equals(x.name, "btnMinimize"))?.gameObject.SetActive(OptionControl.Instance.IsFullscreen);

                        var optValue = FileManager.Instance.GetOptionValue;
                        ViewCtrlInstance.SetCameraBGColor(optValue.projectBGColor);
                        ViewCtrlInstance.CTZoomSpeed(optValue.ctCamZoomSpeed);
                        ViewCtrlInstance.CTMoveSpeed(optValue.ctCamMoveSpeed);
                        ViewCtrlInstance.STLZoomSpeed(optValue.stlCamZoomSpeed);
                        ViewCtrlInstance.STLMoveSpeed(optValue.stlCamMoveSpeed);
                        ViewCtrlInstance.STLRotateSpeed(optValue.stlCamRotateSpeed);
                        UICtrlFilterControl.ResetFilterMenu();
                        ViewCtrlInstance.ResetCamera(true);

                        UICtrlImplantSelect.ChangeDentalNumberingSystem(optValue.dentalType);

                        CTMgrInstance.CreateAllSectionLines();
                    });
                    break;
                case "btnExit":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    if (selectedMainMenuToggle != null)
                    {
                        selectedMainMenuToggle.isOn = false;
                    }

                    // The builder is captured by the popup callback below and reused there for the
                    // warning text.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(FileManager.Instance.GetLanguageData(93005));
                    sb.AppendLine();
                    sb.AppendLine(FileManager.Instance.GetLanguageData(93006));               

                    UIPopupManager.Instance.PopupOpen(PopupButtonType.EXIT, sb.ToString(),
                        (PopupEvent _type) =>
                        {
                            switch (_type)
                            {
                                case PopupEvent.SAVE_AND_EXIT:
                                    // With no implant button in the list, saving is refused. The
                                    // builder is cleared and refilled with a warning plus a
                                    // colour-tagged constraint line, and the screen stays open.
                                    if (UICtrlImplantSelect.GetImplantButtonCount <= 0)
                                    {
                                        // 삽입된 이식물이 하나도 없으므로 저장 불가 및 제약 사항 출력
                                        sb.Remove(0, sb.Length);

                                        // warning string            
                                        sb.AppendLine(FileManager.Instance.GetLanguageData(90004));
                                        sb.AppendLine();

                                        // constraint string
                                        sb.AppendFormat(@"<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(92014)); // constraint string

                                        // The constraint line relies on the popup text rendering
                                        // rich-text colour tags.
                                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString());
                                    }
                                    else
                                    {
                                        // ExitSurgery receives true to save before leaving and
                                        // false to leave without saving. Any other popup result
                                        // leaves the screen open.
                                        SurgeryCtrlInstance.ExitSurgery(true);
                                    }
                                    break;
                                case PopupEvent.EXIT_WITHOUT_SAVE:
                                    SurgeryCtrlInstance.ExitSurgery(false);
                                    break;
                            }
                        });
                    break;
                case "btnMinimize":
                    // Minimizing goes through the native Windows helper. No state of this class
                    // changes.
                    WindowsController.Minimize();
                    break;
                case "btnQuit":
                    var quitPopupDesc = FileManager.Instance.GetLanguageData(99019);
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, quitPopupDesc
                        , (PopupEvent eventData) =>
                        {
                            if (eventData == PopupEvent.CONFIRM)
                            {
                                // The flag is set before Application.Quit so other code can tell
                                // this is an immediate quit.
                                SceneControl.Instance.IsQuitImmediate = true;
                                Application.Quit();
                            }
                        
                    });
                    break;
            }
        }

        // 화면 버튼 (Edit, Normal) - Button 객체
        private void OnClickViewButtonEvent(Button item)
        {
            if (!LoadingDone)
                return;

            // 클릭 사운드    
            SoundManager.Instance.PlayOneShotClick();

            switch (item.name)
            {
                case "btnEditFirst":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    // The first edit-mode button always returns to the NORMAL layout.
                    ViewCtrlInstance.SetVisibleEdit(false, CameraState.NORMAL);
                    break;
                case "btnEditSecond":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    var editState2 = ViewCtrlInstance.currentCameraState;
                    var nextState2 = CameraState.NORMAL;
                    // The second button goes from TOP_BIG to SIDE_BIG and from any other state to
                    // TOP_BIG. From MODEL_BIG it therefore goes to TOP_BIG.
                    if (editState2 == CameraState.TOP_BIG)
                    {
                        nextState2 = CameraState.SIDE_BIG;
                    }
                    else
                    {
                        nextState2 = CameraState.TOP_BIG;
                    }
                    ViewCtrlInstance.SetVisibleEdit(true, nextState2);
                    break;
                case "btnEditThird":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    var editState3 = ViewCtrlInstance.currentCameraState;
                    var nextState3 = CameraState.NORMAL;
                    // The third button goes from TOP_BIG or SIDE_BIG to FRONT_BIG, and from
                    // MODEL_BIG or FRONT_BIG to SIDE_BIG.
                    if (editState3 == CameraState.TOP_BIG || editState3 == CameraState.SIDE_BIG)
                    {
                        nextState3 = CameraState.FRONT_BIG;
                    }
                    else
                    {
                        nextState3 = CameraState.SIDE_BIG;
                    }
                    ViewCtrlInstance.SetVisibleEdit(true, nextState3);
                    break;
                case "btnEditFourth":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    var editState4 = ViewCtrlInstance.currentCameraState;
                    var nextState4 = CameraState.NORMAL;
                    // The fourth button goes from any of the three view states to MODEL_BIG, and
                    // from MODEL_BIG to FRONT_BIG.
                    if (editState4 == CameraState.TOP_BIG || editState4 == CameraState.SIDE_BIG || editState4 == CameraState.FRONT_BIG)
                    {
                        nextState4 = CameraState.MODEL_BIG;
                    }
                    else
                    {
                        nextState4 = CameraState.FRONT_BIG;
                    }
                    ViewCtrlInstance.SetVisibleEdit(true, nextState4);
                    break;
                case "btnNormalFirst":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    // Each normal-mode button jumps straight to a fixed enlarged state, whatever
                    // the current state is.
                    ViewCtrlInstance.SetVisibleEdit(true, CameraState.MODEL_BIG);
                    break;
                case "btnNormalSecond":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    ViewCtrlInstance.SetVisibleEdit(true, CameraState.SIDE_BIG);
                    break;
                case "btnNormalThird":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    ViewCtrlInstance.SetVisibleEdit(true, CameraState.TOP_BIG);
                    break;
                case "btnNormalFourth":
                    // 컨트롤 이동 중인 경우 메뉴 버튼을 선택할 수 없도록 조정합니다.
                    if (SurgeryCtrlInstance.IsControlMove)
                    {
                        return;
                    }

                    ViewCtrlInstance.SetVisibleEdit(true, CameraState.FRONT_BIG);
                    break;
            }
        }

        // STL 프리셋 버튼 (상, 하, 좌, 우, 앞, 뒤) - Button 객체
        private void OnClickPresetButtonEvent(Button item)
        {
            if (!LoadingDone)
                return;

            // 클릭 사운드    
            SoundManager.Instance.PlayOneShotClick();

            // Each button name maps to one look direction. The button's named side is the opposite
            // of the vector passed: btnSTLRotDown uses Vector3.up, and btnSTLRotLeft uses
            // Vector3.right.
            switch (item.name)
            {
                case "btnSTLRotDown":
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.LookRotation(Vector3.up));
                    break;
                case "btnSTLRotUp":
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.LookRotation(Vector3.down));
                    break;
                case "btnSTLRotRight":
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.LookRotation(Vector3.left));
                    break;
                case "btnSTLRotLeft":
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.LookRotation(Vector3.right));
                    break;
                case "btnSTLRotBack":
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.LookRotation(Vector3.back));
                    break;
                case "btnSTLRotFront":
                    // Quaternion.identity is the same rotation as looking along Vector3.forward.
                    ViewCtrlInstance.SetPresetTransformRotateByDirection(Quaternion.identity);
                    break;
            }
        }
    }
}
