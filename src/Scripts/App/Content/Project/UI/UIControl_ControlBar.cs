/*
 * Turns presses on the control-bar buttons and yaw sliders into move, rotate, yaw and reset calls
 * on the implant and anchor-pin managers, and switches which button panels show for each camera
 * state. Initialize must run before anything else, because Update and every handler read the
 * references it caches. AddControlBarEvent registers the pointer handlers. A press on a move/roll
 * button sets isDetailControlPressed and starts a coroutine that repeats the action every 0.1
 * seconds through four name-based dispatchers until the release clears the flag. A free-move drag
 * shows the button's arrow, which Update turns toward the pointer each frame and closes once no
 * input is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Scripting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;
using SysaTix.Content.Popup;

namespace SysaTix.Content.Project.UI
{
    /// <summary>
    /// UI Control Bar Containor
    /// </summary>
    public class UIControl_ControlBar : MonoBehaviour
    {
        /// <summary> Containor of <see cref="SurgeryControl"/> object </summary>
        private SurgeryControl SurgeryCtrlInstance = null;
        /// <summary> Containor of <see cref="ViewControl"/> object </summary>
        private ViewControl ViewCtrlInstance = null;
        /// <summary> Containor of <see cref="ImplantManager"/> object </summary>
        private ImplantManager ImplantMgrInstance = null;
        /// <summary> Containor of <see cref="AnchorPinManager"/> object </summary>
        private AnchorPinManager AnchorPinMgrInstance = null;
        /// <summary> Containor of <see cref="UIControl"/> object </summary>
        private UIControl UICtrlMainInstance = null;
        /// <summary> Containor of <see cref="UIControl_ImplantSelect"/> object </summary>
        private UIControl_ImplantSelect UICtrlImplantSelect = null;
        /// <summary> Containor of <see cref="UIControl_AnchorPinSelect"/> object </summary>
        private UIControl_AnchorPinSelect UICtrlAnchorPinSelect = null;
        /// <summary> Containor of <see cref="UIControl_CBCTControl"/> object </summary>
        private UIControl_CBCTControl UICtrlCBCTControl = null;
        /// <summary> Containor of <see cref="UIControl_MeasureControl"/> object </summary>
        private UIControl_MeasureControl UICtrlMeasureCtrl = null;

        /// <summary> Store detailed button touch press state </summary>
        private bool isDetailControlPressed = false;
        /// <summary> Store detailed button touch press event object </summary>
        private Coroutine controlPressEvent = null;

        /// <summary> Store container of arrow object for move </summary>
        private Transform updateMoveArrow = null;
        /// <summary> Store free move button drag state </summary>
        private bool isFreeMoveDragging = false;
        /// <summary> Store Main UI Camera </summary>
        private Camera uiMainCamera = null;

        #region Unity Components
        /// <summary>
        /// Edit-mode button panel. SetControlBarState shows it for FRONT_BIG, SIDE_BIG and TOP_BIG
        /// (for FRONT_BIG only when the selection is not an anchor pin) and hides it in NORMAL and
        /// MODEL_BIG.
        /// </summary>
        [SerializeField]
        private GameObject editButtonPanel = null;
        /// <summary>
        /// Second edit-mode panel. SetControlBarState always gives it the same active state as
        /// editButtonPanel.
        /// </summary>
        [SerializeField]
        private GameObject editButtonPanelSub = null;

        /// <summary>
        /// Normal-mode panels two and three are visible only in CameraState.NORMAL, for any object
        /// type, and hidden in every zoomed state.
        /// </summary>
        [SerializeField]
        private GameObject normalButtonPanelSecond = null;
        [SerializeField]
        private GameObject normalButtonPanelThird = null;
        /// <summary>
        /// Fourth normal panel. In NORMAL it shows only while an implant is selected; otherwise it
        /// is hidden.
        /// </summary>
        [SerializeField]
        private GameObject normalButtonPanelFourth = null;

        /// <summary>
        /// Free-move buttons. Each is expected to hold children named rect_arrow and imgHighLight,
        /// which OnEventControlMoveButton shows and hides. SetControlMoveButtonVisible toggles all
        /// of them together.
        /// </summary>
        [SerializeField]
        private Button[] controlFreeMoveButtons = null;
        /// <summary>
        /// Reset buttons. OnClickControlResetButton acts only for buttons named btnSecondReset,
        /// btnThirdReset, btnFourthReset or btnEditReset; any other name just plays the click
        /// sound.
        /// </summary>
        [SerializeField]
        private Button[] controlResetButtons = null;
        /// <summary>
        /// Move/roll buttons. The GameObject name picks the action in the OnPressedEvent*
        /// dispatchers, for example btnThirdMoveUp or btnEditRollLeft. A name that no dispatcher
        /// knows repeats without effect while held.
        /// </summary>
        [SerializeField]
        private Button[] controlButtons = null;
        /// <summary>
        /// Yaw step buttons. Only the names btnYawRotateLeft and btnYawRotateRight do anything.
        /// </summary>
        [SerializeField]
        private Button[] controlYawButtons = null;

        /// <summary>
        /// Main yaw slider. Its value is read as a signed step count around 0, and only a slider
        /// named sliderEditYaw changes the implant.
        /// </summary>
        [SerializeField]
        private Slider sliderControlEditYaw = null;
        /// <summary>
        /// Second yaw slider. It shares the main slider's callback and goes through the same
        /// guards, which reset it to 0. Unless it is also named sliderEditYaw, its value never
        /// reaches the implant manager.
        /// </summary>
        [SerializeField]
        private Slider sliderControlEditYawSub = null;

        /// <summary>
        /// Model-camera preset panels. MODEL_BIG shows the main one; FRONT_BIG, SIDE_BIG and
        /// TOP_BIG show the sub one; NORMAL leaves both as they were.
        /// </summary>
        [SerializeField]
        private GameObject panelEditModeModelCamPresetMain = null;
        [SerializeField]
        private GameObject panelEditModeModelCamPresetSub = null;
        #endregion

        #region Unity Callback methods
        /// <summary>
        /// The callback method that periodically called by Unity engine.
        /// </summary>
        private void Update()
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // Detect
            if (updateMoveArrow != null && updateMoveArrow.gameObject.activeInHierarchy == true && Input.anyKey == false)
            {
                // The arrow is a child of the dragged button, so its parent carries the Button.
                // When Input.anyKey is false, no key or mouse button is reported held, and the
                // drag is closed here even if no EndDrag event arrived.
                var btnObj = updateMoveArrow.parent.gameObject.GetComponent<Button>();
                if (btnObj != null)
                {
                    // The release path hides the arrow but keeps updateMoveArrow pointing at it.
                    // activeInHierarchy then turns false, so neither block runs again until the
                    // next press. If the release is turned away by its loading or section-line
                    // guard, the arrow stays active and this retry repeats every frame.
                    OnEventControlMoveButton(false, btnObj);
                }
            }

            // Move arrow toward that touch direction
            if (updateMoveArrow != null && updateMoveArrow.gameObject.activeInHierarchy == true)
            {
                // Pointer position in world space, through the UI camera. Android and iOS use the
                // first touch; every other platform uses the mouse position.
                var worldPosition = Vector3.zero;
                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // GetTouch(0) reads the first finger in Unity's touch list; other fingers do
                    // not steer the arrow.
                    var touch = Input.GetTouch(0);
                    worldPosition = uiMainCamera.ScreenToWorldPoint(touch.position);
                }
                else
                {
                    worldPosition = uiMainCamera.ScreenToWorldPoint(Input.mousePosition);
                }

                // Direction from the pointer to the arrow. LookRotation uses world forward as its
                // up vector, and only the resulting z Euler angle is written back. The arrow
                // therefore spins within the UI plane, with x and y kept at 0.
                var lookdir = updateMoveArrow.position - worldPosition;
                var lookRot = Quaternion.LookRotation(lookdir, Vector3.forward);
                updateMoveArrow.eulerAngles = new Vector3(0, 0, lookRot.eulerAngles.z);
            }
        }
        #endregion

        #region User Define methodes
        /// <summary>
        /// Initialize the component of <see cref="UIControl_ControlBar"/>
        /// </summary>
        public void Initialize()
        {
            // Managers are looked up anywhere in the scene; the UI parts are looked up only on
            // this GameObject. The handlers below use these fields directly, so each of these
            // components is expected to exist before the bar is used.
            this.SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            this.ViewCtrlInstance = FindObjectOfType<ViewControl>();
            this.ImplantMgrInstance = FindObjectOfType<ImplantManager>();
            this.AnchorPinMgrInstance = FindObjectOfType<AnchorPinManager>();
            // UIControl supplies LoadingDone, the current object type, the UI camera and the
            // information-panel refreshes. The other UI parts supply selection numbers, change
            // marks, the section-line state and the measure grid.
            this.UICtrlMainInstance = gameObject.GetComponent<UIControl>();
            this.UICtrlImplantSelect = gameObject.GetComponent<UIControl_ImplantSelect>();
            this.UICtrlAnchorPinSelect = gameObject.GetComponent<UIControl_AnchorPinSelect>();
            this.UICtrlCBCTControl = gameObject.GetComponent<UIControl_CBCTControl>();
            this.UICtrlMeasureCtrl = gameObject.GetComponent<UIControl_MeasureControl>();
            // Camera that Update uses to turn the pointer's screen position into world space for
            // the arrow.
            this.uiMainCamera = UICtrlMainInstance.GetCamUIMain;

            // Starting layout: every edit panel and extra normal panel is hidden, and only the
            // main yaw slider is shown. SetControlBarState replaces this with the layout for each
            // camera state.
            this.editButtonPanel.SetActive(false);
            this.editButtonPanelSub.SetActive(false);

            this.normalButtonPanelSecond.SetActive(false);
            this.normalButtonPanelThird.SetActive(false);
            this.normalButtonPanelFourth.SetActive(false);

            this.sliderControlEditYaw.gameObject.SetActive(true);
            this.sliderControlEditYawSub.gameObject.SetActive(false);
        }

        /// <summary>
        /// Add control bar event
        /// </summary>
        public void AddControlBarEvent()
        {
            //-----------------------------------
            // set control free move button
            for (int i = 0; i < controlFreeMoveButtons.Length; ++i)
            {
                // item is declared inside the loop, so each delegate captures its own button
                // rather than a shared index. Drag fires on every pointer movement;
                // OnEventControlMoveButton treats only the first call as the press, and EndDrag as
                // the release.
                var item = controlFreeMoveButtons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.Drag, delegate (BaseEventData eventData)
                {
                    OnEventControlMoveButton(true, item);
                });
                EventTriggerEX.Add(item.gameObject, EventTriggerType.EndDrag, delegate (BaseEventData eventData)
                {
                    OnEventControlMoveButton(false, item);
                });
            }

            //-----------------------------------
            // set reset button
            for (int i = 0; i < controlResetButtons.Length; ++i)
            {
                // Reset acts on a full click, not on pointer down, so the confirmation popup opens
                // once per click.
                var item = controlResetButtons[i];

                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, delegate (BaseEventData eventData)
                {
                    OnClickControlResetButton(item);
                });
            }

            //-----------------------------------
            // set control button move / roll
            for (int i = 0; i < controlButtons.Length; ++i)
            {
                // PointerDown starts the repeating action and PointerUp stops it. The two must
                // stay paired, or the coroutine keeps stepping while isDetailControlPressed
                // remains true.
                var item = controlButtons[i];

                // Button Down event
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerDown, delegate (BaseEventData eventData)
                {
                    OnEventControlButton(true, item);
                });

                // Button Up event
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerUp, delegate (BaseEventData eventData)
                {
                    OnEventControlButton(false, item);
                });
            }

            //-----------------------------------
            // set control button for yaw
            for (int i = 0; i < controlYawButtons.Length; ++i)
            {
                // Each click applies exactly one yaw step; holding a yaw button does not repeat.
                var item = controlYawButtons[i];

                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, delegate (BaseEventData eventData)
                {
                    OnEventControlYawButton(item);
                });
            }

            //-----------------------------------
            // set control YAW.

            // Slider drag callback method.
            EventTriggerEX.Add(sliderControlEditYaw.gameObject, EventTriggerType.Drag, delegate (BaseEventData eventData)
            {
                // Drag and PointerDown both apply the slider's current value as yaw steps.
                // PointerUp commits the yaw and snaps the slider back to 0.
                OnChangeSliderEditMode(true, sliderControlEditYaw);
            });

            // Slider touch begin callback method.
            EventTriggerEX.Add(sliderControlEditYaw.gameObject, EventTriggerType.PointerDown, delegate (BaseEventData eventData)
            {
                OnChangeSliderEditMode(true, sliderControlEditYaw);
            });

            // Slider touch end callback method.
            EventTriggerEX.Add(sliderControlEditYaw.gameObject, EventTriggerType.PointerUp, delegate (BaseEventData eventData)
            {
                OnChangeSliderEditMode(false, sliderControlEditYaw);
            });

            // Slider drag callback method.
            EventTriggerEX.Add(sliderControlEditYawSub.gameObject, EventTriggerType.Drag, delegate (BaseEventData eventData)
            {
                // The sub slider gets the same three handlers; OnChangeSliderEditMode decides by
                // slider name whether its value is used.
                OnChangeSliderEditMode(true, sliderControlEditYawSub);
            });

            // Slider touch begin callback method.
            EventTriggerEX.Add(sliderControlEditYawSub.gameObject, EventTriggerType.PointerDown, delegate (BaseEventData eventData)
            {
                OnChangeSliderEditMode(true, sliderControlEditYawSub);
            });

            // Slider touch end callback method.
            EventTriggerEX.Add(sliderControlEditYawSub.gameObject, EventTriggerType.PointerUp, delegate (BaseEventData eventData)
            {
                OnChangeSliderEditMode(false, sliderControlEditYawSub);
            });
        }

        /// <summary>
        /// Remove control bar event
        /// </summary>
        public void RemoveControlBarEvent()
        {
            // free move control buttons
            for (int i = 0; i < controlFreeMoveButtons.Length; ++i)
            {
                // EventTriggerEX.Remove is given the whole GameObject, so every handler added for
                // that object is removed. Null entries are skipped, but each array must itself be
                // assigned, because its Length is read.
                var item = controlFreeMoveButtons[i];
                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            // control buttons
            for (int i = 0; i < controlResetButtons.Length; ++i)
            {
                var item = controlResetButtons[i];
                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            // control buttons
            for (int i = 0; i < controlButtons.Length; ++i)
            {
                var item = controlButtons[i];
                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            // control yaw buttons
            for (int i = 0; i < controlYawButtons.Length; ++i)
            {
                var item = controlYawButtons[i];
                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            // control yaw slider
            if (sliderControlEditYaw != null)
            {
                // Each slider had three triggers added (Drag, PointerDown, PointerUp); one Remove
                // call per GameObject covers all three.
                EventTriggerEX.Remove(sliderControlEditYaw.gameObject);
            }

            // control yaw slider
            if (sliderControlEditYawSub != null)
            {
                EventTriggerEX.Remove(sliderControlEditYawSub.gameObject);
            }
        }

        /// <summary>
        /// Set Edit Mode Control Bar State
        /// </summary>
        /// <param name="objType"> Target Object Type </param>
        /// <param name="state"> Target object camera state </param>
        public void SetControlBarState(SelectedObjectType objType, CameraState state)
        {
            // Each case sets every panel it touches explicitly, so the result depends only on the
            // two arguments. The exception is NORMAL, which leaves the two model-camera preset
            // panels unchanged. A camera state not listed returns with the whole bar left as it
            // was.
            switch (state)
            {
                // Normal Mode
                case CameraState.NORMAL:
                    {
                        // Example: NORMAL with an anchor pin selected shows panels two and three,
                        // and hides panel four and both yaw sliders. With an implant selected,
                        // panel four and the main yaw slider also show.
                        bool isBtnPanel4Active = true;
                        if (objType == SelectedObjectType.IMPLANT)
                        {
                            //-----------------------------------
                            // set control YAW slider.
                            sliderControlEditYaw.gameObject.SetActive(true);
                            sliderControlEditYawSub.gameObject.SetActive(false);
                        }
                        else
                        {
                            //-----------------------------------
                            // set control YAW slider.
                            sliderControlEditYaw.gameObject.SetActive(false);
                            sliderControlEditYawSub.gameObject.SetActive(false);

                            isBtnPanel4Active = false;
                        }

                        normalButtonPanelSecond.SetActive(true);
                        normalButtonPanelThird.SetActive(true);
                        normalButtonPanelFourth.SetActive(isBtnPanel4Active);

                        editButtonPanel.SetActive(false);
                        editButtonPanelSub.SetActive(false);
                        break;
                    }

                // free move mode
                case CameraState.MODEL_BIG:
                    {
                        // In MODEL_BIG both edit panels end up hidden for every object type,
                        // because both branches set them false. Only the yaw sliders depend on the
                        // type: both show for an implant, and neither shows otherwise.
                        bool isYawSliderActive = false;
                        bool isYawSliderSubActive = false;
                        bool is1stEditPanelActive = true;
                        bool is2ndEditPanelActive = true;
                        if (objType == SelectedObjectType.IMPLANT)
                        {
                            isYawSliderActive = true;
                            isYawSliderSubActive = true;
                            is1stEditPanelActive = false;
                            is2ndEditPanelActive = false;
                        }
                        else
                        {
                            is1stEditPanelActive = false;
                            is2ndEditPanelActive = false;
                        }

                        normalButtonPanelSecond.SetActive(false);
                        normalButtonPanelThird.SetActive(false);
                        normalButtonPanelFourth.SetActive(false);

                        //-----------------------------------
                        // set control YAW slider.
                        sliderControlEditYaw.gameObject.SetActive(isYawSliderActive);
                        sliderControlEditYawSub.gameObject.SetActive(isYawSliderSubActive);

                        editButtonPanel.SetActive(is1stEditPanelActive);
                        editButtonPanelSub.SetActive(is2ndEditPanelActive);
                        // The main preset panel for the model camera is shown and the sub panel
                        // hidden; the three single-view states below do the reverse.
                        this.panelEditModeModelCamPresetMain.SetActive(true);
                        this.panelEditModeModelCamPresetSub.SetActive(false);
                        break;
                    }

                case CameraState.FRONT_BIG:
                    {
                        // In FRONT_BIG the yaw sliders stay hidden, and the edit panels show
                        // unless an anchor pin is selected.
                        bool isYawSliderActive = false;
                        bool isYawSliderSubActive = false;
                        bool is1stEditPanelActive = true;
                        bool is2ndEditPanelActive = true;
                        if (objType == SelectedObjectType.ANCHOR_PIN)
                        {
                            is1stEditPanelActive = false;
                            is2ndEditPanelActive = false;
                        }

                        normalButtonPanelSecond.SetActive(false);
                        normalButtonPanelThird.SetActive(false);
                        normalButtonPanelFourth.SetActive(false);

                        //-----------------------------------
                        // set control YAW slider.
                        sliderControlEditYaw.gameObject.SetActive(isYawSliderActive);
                        sliderControlEditYawSub.gameObject.SetActive(isYawSliderSubActive);

                        editButtonPanel.SetActive(is1stEditPanelActive);
                        editButtonPanelSub.SetActive(is2ndEditPanelActive);
                        this.panelEditModeModelCamPresetMain.SetActive(false);
                        this.panelEditModeModelCamPresetSub.SetActive(true);
                        break;
                    }

                case CameraState.SIDE_BIG:
                    {
                        // SIDE_BIG, and TOP_BIG below, ignore objType. The edit panels are shown,
                        // and the yaw sliders and normal panels are hidden.
                        bool isYawSliderActive = false;
                        bool isYawSliderSubActive = false;
                        bool is1stEditPanelActive = true;
                        bool is2ndEditPanelActive = true;

                        normalButtonPanelSecond.SetActive(false);
                        normalButtonPanelThird.SetActive(false);
                        normalButtonPanelFourth.SetActive(false);

                        //-----------------------------------
                        // set control YAW slider.
                        sliderControlEditYaw.gameObject.SetActive(isYawSliderActive);
                        sliderControlEditYawSub.gameObject.SetActive(isYawSliderSubActive);

                        editButtonPanel.SetActive(is1stEditPanelActive);
                        editButtonPanelSub.SetActive(is2ndEditPanelActive);
                        this.panelEditModeModelCamPresetMain.SetActive(false);
                        this.panelEditModeModelCamPresetSub.SetActive(true);
                        break;
                    }

                case CameraState.TOP_BIG:
                    {
                        bool isYawSliderActive = false;
                        bool isYawSliderSubActive = false;
                        bool is1stEditPanelActive = true;
                        bool is2ndEditPanelActive = true;

                        normalButtonPanelSecond.SetActive(false);
                        normalButtonPanelThird.SetActive(false);
                        normalButtonPanelFourth.SetActive(false);

                        //-----------------------------------
                        // set control YAW slider.
                        sliderControlEditYaw.gameObject.SetActive(isYawSliderActive);
                        sliderControlEditYawSub.gameObject.SetActive(isYawSliderSubActive);

                        editButtonPanel.SetActive(is1stEditPanelActive);
                        editButtonPanelSub.SetActive(is2ndEditPanelActive);

                        this.panelEditModeModelCamPresetMain.SetActive(false);
                        this.panelEditModeModelCamPresetSub.SetActive(true);
                        break;
                    }

                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Set control button
        /// </summary>
        /// <param name="isVisible"> visible value </param>
        public void SetControlMoveButtonVisible(bool isVisible)
        {
            // Hiding these buttons during a drag also makes the held arrow inactive in the
            // hierarchy, so Update stops turning it. isFreeMoveDragging keeps its value until a
            // release comes through.
            for (int i = 0; i < controlFreeMoveButtons.Length; ++i)
            {
                controlFreeMoveButtons[i].gameObject.SetActive(isVisible);
            }
        }

        /// <summary>
        /// Set Implant Editing X Axis Control Node
        /// </summary>
        /// <param name="kind"> View Type </param>
        /// <param name="isPlus"> Use Positive? </param>
        /// <param name="count"> Count Number </param>
        private void SetImplantEditMoveX(ViewKind kind, bool isPlus, int count = 1)
        {
            // Maps a horizontal screen step to a world axis per view: TOP and FRONT move along X,
            // SIDE along Z. count > 1 is passed as a flag beside count; with the default count of
            // 1 the flag is false. ViewKind values other than these three do nothing.
            switch (kind)
            {
                // set implant top view x axis move control
                case ViewKind.TOP:
                case ViewKind.FRONT:
                    ImplantMgrInstance.SetImplantMoveXAxis(isPlus, count > 1, count);
                    break;

                // set implant side view x axis move control
                case ViewKind.SIDE:
                    // The extra argument is true for this SIDE horizontal mapping and false for
                    // the TOP vertical mapping in SetImplantEditMoveY. Both mappings land on the Z
                    // axis.
                    ImplantMgrInstance.SetImplantMoveZAxis(isPlus, true, count > 1, count);
                    break;
            }
        }

        /// <summary>
        /// Set Implant Editing Y Axis Control Node
        /// </summary>
        /// <param name="kind"> View Type </param>
        /// <param name="isPlus"> Use Positive? </param>
        /// <param name="count"> Count Number </param>
        private void SetImplantEditMoveY(ViewKind kind, bool isPlus, int count = 1)
        {
            // Vertical screen step: in TOP view up/down runs along Z; in FRONT and SIDE it runs
            // along Y. For example, btnThirdMoveUp on an implant ends here as
            // SetImplantMoveZAxis(true, false, false, 1).
            switch (kind)
            {
                // set implant top view x axis move control
                case ViewKind.TOP:
                    ImplantMgrInstance.SetImplantMoveZAxis(isPlus, false, count > 1, count);
                    break;

                // set implant side view x axis move control
                case ViewKind.FRONT:
                case ViewKind.SIDE:
                    ImplantMgrInstance.SetImplantMoveYAxis(isPlus, count > 1, count);
                    break;
            }
        }

        /// <summary>
        /// Set Implant Editing Rotate Node
        /// </summary>
        /// <param name="isWorking"> Use excute immdediately </param>
        /// <param name="kind"> View type </param>
        /// <param name="isPlus"> Use positive </param>
        /// <param name="count"> Rotate count </param>
        private void SetImplantEditRotate(bool isWorking, ViewKind kind, bool isPlus, int count = 1)
        {
            // When isWorking is true, one step is applied around the view's axis; when it is
            // false, the matching Apply method is called instead, with no direction or count. TOP
            // turns around Y, FRONT around Z, SIDE around X.
            switch (kind)
            {
                // set implant top view x axis rotate control
                case ViewKind.TOP:
                    if (isWorking == true)
                    {
                        ImplantMgrInstance.SetImplantRotateYAxis(isPlus, count > 1, count);
                    }
                    else
                    {
                        ImplantMgrInstance.SetImplantRotateYApply();
                    }
                    break;

                // set implant front view x axis rotate control
                case ViewKind.FRONT:
                    if (isWorking == true)
                    {
                        ImplantMgrInstance.SetImplantRotateZAxis(isPlus, count > 1, count);
                    }
                    else
                    {
                        ImplantMgrInstance.SetImplantRotateZApply();
                    }
                    break;

                // set implant side view x axis rotate control
                case ViewKind.SIDE:
                    if (isWorking == true)
                    {
                        // The X-axis rotate takes one more boolean than the Y and Z rotates, and
                        // this path passes true for it.
                        ImplantMgrInstance.SetImplantRotateXAxis(isPlus, true, count > 1, count);
                    }
                    else
                    {
                        ImplantMgrInstance.SetImplantRotateXApply();
                    }
                    break;
            }
        }

        /// <summary>
        /// Set AnchorPin Editing X Axis Control Node
        /// </summary>
        /// <param name="kind"> View Type </param>
        /// <param name="isPlus"> Use Positive? </param>
        /// <param name="count"> Count Number </param>
        private void SetAnchorPinEditMoveX(ViewKind kind, bool isPlus, int count = 1)
        {
            // Same view-to-axis mapping as SetImplantEditMoveX, applied to the anchor pin manager:
            // TOP and FRONT use X, and SIDE uses Z with the extra flag true.
            switch (kind)
            {
                // set anchor pin top view x axis move control
                case ViewKind.TOP:
                case ViewKind.FRONT:
                    AnchorPinMgrInstance.SetAnchorPinMoveXAxis(isPlus, count > 1, count);
                    break;

                // set anchor pin side view x axis move control
                case ViewKind.SIDE:
                    AnchorPinMgrInstance.SetAnchorPinMoveZAxis(isPlus, true, count > 1, count);
                    break;
            }
        }

        /// <summary>
        /// Set AnchorPin Editing Y Axis Control Node
        /// </summary>
        /// <param name="kind"> View Type </param>
        /// <param name="isPlus"> Use Positive? </param>
        /// <param name="count"> Count Number </param>
        private void SetAnchorPinEditMoveY(ViewKind kind, bool isPlus, int count = 1)
        {
            // Same mapping as SetImplantEditMoveY for the anchor pin: TOP uses Z with the extra
            // flag false, and FRONT and SIDE use Y.
            switch (kind)
            {
                // set anchor pin top view x axis move control
                case ViewKind.TOP:
                    AnchorPinMgrInstance.SetAnchorPinMoveZAxis(isPlus, false, count > 1, count);
                    break;

                // set anchor pin side view x axis move control
                case ViewKind.FRONT:
                case ViewKind.SIDE:
                    AnchorPinMgrInstance.SetAnchorPinMoveYAxis(isPlus, count > 1, count);
                    break;
            }
        }

        /// <summary>
        /// Set AnchorPin Editing Rotate Node
        /// </summary>
        /// <param name="isWorking"> Use excute immdediately </param>
        /// <param name="kind"> View type </param>
        /// <param name="isPlus"> Use positive </param>
        /// <param name="count"> Rotate count </param>
        private void SetAnchorPinEditRotate(bool isWorking, ViewKind kind, bool isPlus, int count = 1)
        {
            // Mirrors SetImplantEditRotate for the anchor pin: TOP turns around Y, FRONT around Z
            // and SIDE around X, or the matching Apply call runs when isWorking is false.
            switch (kind)
            {
                // set anchor pin top view x axis rotate control
                case ViewKind.TOP:
                    if (isWorking == true)
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateYAxis(isPlus, count > 1, count);
                    }
                    else
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateYApply();
                    }
                    break;

                // set anchor pin front view x axis rotate control
                case ViewKind.FRONT:
                    if (isWorking == true)
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateZAxis(isPlus, count > 1, count);
                    }
                    else
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateZApply();
                    }
                    break;

                // set anchor pin side view x axis rotate control
                case ViewKind.SIDE:
                    if (isWorking == true)
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateXAxis(isPlus, true, count > 1, count);
                    }
                    else
                    {
                        AnchorPinMgrInstance.SetAnchorPinRotateXApply();
                    }
                    break;
            }
        }

        /// <summary>
        /// Callback method when pressed event has happened on free move button.
        /// </summary>
        /// <param name="isDown"> button touch state. </param>
        /// <param name="btnObject"> button object. </param>
        private void OnEventControlMoveButton(bool isDown, Button btnObject)
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // A button without a name is ignored entirely: no sound plays and no state changes.
            if (string.IsNullOrEmpty(btnObject.name) == true)
            {
                return;
            }

            // Drag event repeats every frame; handle only its first call.
            if (isDown == true && isFreeMoveDragging == true)
            {
                // While isFreeMoveDragging is true, further Drag calls stop here. A release
                // (isDown false) always gets past this check, so a release is handled even when no
                // press was.
                return;
            }
            // The flag is set before the lock and type checks below. Example: a press on a locked
            // implant sets the flag to true and then returns. Later Drag events are dropped at the
            // check above, and EndDrag still runs the full release branch.
            isFreeMoveDragging = isDown;

            //-----------------------------------
            // Play click sound.
            SoundManager.Instance.PlayOneShotClick();

            // The click sound above plays once on press and once on release.
            if (isDown == true)
            {
                // The press continues only for an implant or anchor pin whose manager is not
                // locked. Any other selection type returns with the flag already set to true.
                switch (UICtrlMainInstance.GetCurrentObjectType)
                {
                    case SelectedObjectType.IMPLANT:
                        {
                            if (ImplantMgrInstance.IsLock == true)
                            {
                                return;
                            }

                            break;
                        }

                    case SelectedObjectType.ANCHOR_PIN:
                        {
                            if (AnchorPinMgrInstance.IsLock == true)
                            {
                                return;
                            }

                            break;
                        }

                    default:
                        {
                            return;
                        }
                }

                // Lock touch event handler of SurgeryControl class
                this.SurgeryCtrlInstance.SetFreeMoveButton(true);

                //-----------------------------------
                // Save the transform of arrow object for updating position.
                var rectArrow = btnObject.transform.Find("rect_arrow");
                // Transform.Find looks up a direct child by name. Storing the arrow in
                // updateMoveArrow is what makes Update start turning it toward the pointer.
                if (rectArrow != null)
                {
                    this.updateMoveArrow = rectArrow;
                    this.updateMoveArrow.gameObject.SetActive(true);
                }

                // The highlight child is optional; a button without it still drives the free move.
                Transform buttonHighlight = btnObject.transform.Find("imgHighLight");
                if (buttonHighlight != null)
                {
                    buttonHighlight.gameObject.SetActive(true);
                }

                // The implant colour code is cleared for the whole drag, whichever object type is
                // selected, and restored on release.
                ImplantMgrInstance.ClearImplantColorCode();
            }
            else
            {
                // Release touch lock event handler of SurgeryControl class
                this.SurgeryCtrlInstance.SetFreeMoveButton(false);

                // The release branch checks no lock, so a drag that began before a lock was set
                // can still be closed.
                if (this.updateMoveArrow != null)
                {
                    this.updateMoveArrow = null;
                }

                // updateMoveArrow is pointed back at this button's arrow only so it can be hidden.
                // Once the arrow is inactive, Update's activeInHierarchy checks skip it, so it can
                // stay assigned without being turned.
                var rectArrow = btnObject.transform.Find("rect_arrow");
                if (rectArrow != null)
                {
                    this.updateMoveArrow = rectArrow;
                    this.updateMoveArrow.gameObject.SetActive(false);
                }

                Transform buttonHighlight = btnObject.transform.Find("imgHighLight");
                if (buttonHighlight != null)
                {
                    buttonHighlight.gameObject.SetActive(false);
                }

                ImplantMgrInstance.ResetImplantColorCode();
            }
        }

        /// <summary>
        /// Callback method when click event has happened on reset button.
        /// </summary>
        /// <param name="btnObject"> button object. </param>
        private void OnClickControlResetButton(Button btnObject)
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // now surgery control is using.
            if (SurgeryCtrlInstance.IsControlMove == true)
            {
                return;
            }

            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            //-----------------------------------
            // Play click sound.
            SoundManager.Instance.PlayOneShotClick();

            // Only these four names reset anything. Any other button in controlResetButtons gets
            // only the click sound, which has already played by this point.
            if (string.Equals(btnObject.name, "btnSecondReset") ||
                string.Equals(btnObject.name, "btnThirdReset") ||
                string.Equals(btnObject.name, "btnFourthReset") ||
                string.Equals(btnObject.name, "btnEditReset"))
            {
                // The reset applies to whatever is currently selected, not to the view whose panel
                // holds the button.
                var objType = UICtrlMainInstance.GetCurrentObjectType;

                // for implant
                if (objType == SelectedObjectType.IMPLANT)
                {
                    // If the selected tooth's implant has no change recorded, nothing happens and
                    // no popup opens.
                    var teethNumber = UICtrlImplantSelect.GetSelectedTeethNum;
                    if (UICtrlImplantSelect.IsChangedImplant(teethNumber) == false)
                    {
                        return;
                    }

                    // Reset Confirmation Popup
                    var builder = new StringBuilder();
                    // The popup text is two localized strings looked up by id from FileManager,
                    // with a blank line between them. The second string is used as a format string
                    // and given the tooth number.
                    builder.AppendLine(FileManager.Instance.GetLanguageData(92005));
                    builder.AppendLine();
                    builder.AppendFormat(FileManager.Instance.GetLanguageData(92006), teethNumber);

                    // The callback runs later, when the user answers. teethNumber is captured now,
                    // so the change mark and reselect use this tooth. Any answer other than
                    // CONFIRM leaves the implant unchanged.
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, builder.ToString(), (PopupEvent _type) =>
                    {
                        if (_type == PopupEvent.CONFIRM)
                        {
                            // The reset runs first so that the change mark, degree and information
                            // text, grid start and colour below all read the reset state. The mark
                            // takes the manager's changed flag rather than a fixed false.
                            SurgeryCtrlInstance.ResetSelectedImplant();

                            UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, ImplantMgrInstance.GetSelectedImplantChanged);

                            //-----------------------------------
                            // Information Panel Degree Value Changed.
                            UICtrlMainInstance.ChangeImplantDegree();

                            //-----------------------------------
                            // Information Panel Value Changed.
                            UICtrlMainInstance.ChangeInformationText();

                            // Sync. grid starting position.
                            UICtrlMeasureCtrl.SetGridStartPos(ImplantMgrInstance.GetSelectedImplantPosition);

                            //-----------------------------------
                            // for update implant color
                            ImplantMgrInstance.SelectImplant(teethNumber, true);
                        }
                    });
                }

                // for anchor pin
                else if (objType == SelectedObjectType.ANCHOR_PIN)
                {
                    // Same flow for an anchor pin, with its own string ids and pin number. It
                    // refreshes the change mark and grid start, but not the implant degree or
                    // information text.
                    var pinNumber = UICtrlAnchorPinSelect.GetSelectedPinNum;
                    if (UICtrlAnchorPinSelect.IsChangedAnchorPin(pinNumber) == false)
                    {
                        return;
                    }

                    // Reset Confirmation Popup
                    var builder = new StringBuilder();
                    builder.AppendLine(FileManager.Instance.GetLanguageData(92011));
                    builder.AppendLine();
                    builder.AppendFormat(FileManager.Instance.GetLanguageData(92012), pinNumber);

                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, builder.ToString(), (PopupEvent _type) =>
                    {
                        if (_type == PopupEvent.CONFIRM)
                        {
                            // The reset runs first so that SetChangeMarkOfAnchorPin and
                            // SetGridStartPos read the pin's reset values.
                            SurgeryCtrlInstance.ResetSelectedAnchorPin();

                            UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(pinNumber, AnchorPinMgrInstance.GetSelectedAnchorPinChanged);

                            //-----------------------------------
                            // Sync. grid starting position.
                            UICtrlMeasureCtrl.SetGridStartPos(AnchorPinMgrInstance.GetSelectedAnchorPinPosition);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Callback method when pressed event has happened on basic control button.
        /// </summary>
        /// <param name="isDown"> button touch state. </param>
        /// <param name="btnObject"> button object. </param>
        private void OnEventControlButton(bool isDown, Button btnObject)
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // Press and release pass different guards. A release needs only loading done and the
            // section line shown; if either check fails, the release returns early and leaves
            // isDetailControlPressed and the coroutine as they were.
            if (isDown == true)
            {
                // aleady button is pressed.
                if (isDetailControlPressed == true)
                {
                    return;
                }

                // now surgery control is using.
                if (SurgeryCtrlInstance.IsControlMove == true)
                {
                    // A press is refused while SurgeryControl reports a control move in progress,
                    // and also while another control button is already held.
                    return;
                }

                //-----------------------------------
                // Play click sound.
                SoundManager.Instance.PlayOneShotClick();

                // Only an unlocked implant or anchor-pin selection lets the press through. Unlike
                // the free-move handler, isDetailControlPressed is set after these checks, so a
                // refused press leaves it false.
                SelectedObjectType objType = UICtrlMainInstance.GetCurrentObjectType;
                switch (objType)
                {
                    case SelectedObjectType.IMPLANT:
                        {
                            if (ImplantMgrInstance.IsLock == true)
                            {
                                return;
                            }

                            break;
                        }

                    case SelectedObjectType.ANCHOR_PIN:
                        {
                            if (AnchorPinMgrInstance.IsLock == true)
                            {
                                return;
                            }

                            break;
                        }

                    default:
                        {
                            return;
                        }
                }

                // lock the touch press event
                isDetailControlPressed = true;

                //-----------------------------------
                // for implant
                if (objType == SelectedObjectType.IMPLANT)
                {
                    // The selected tooth is marked as changed on press, before the coroutine has
                    // moved anything.
                    var teethNumber = UICtrlImplantSelect.GetSelectedTeethNum;
                    UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, true);
                }

                //-----------------------------------
                // for anchor pin
                else if (objType == SelectedObjectType.ANCHOR_PIN)
                {
                    var pinNumber = UICtrlAnchorPinSelect.GetSelectedPinNum;
                    UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(pinNumber, true);
                }

                // The implant colour code is cleared while the button is held and restored on
                // release, whichever object type is selected.
                ImplantMgrInstance.ClearImplantColorCode();

                // Event exceute
                controlPressEvent = StartCoroutine(this.ControlPressedEvent(btnObject.name));
            }
            else
            {
                // unlock the touch press event
                isDetailControlPressed = false;

                // StopCoroutine ends the repeat at once. Even without it, the loop would stop at
                // its next check of isDetailControlPressed, within 0.1 seconds.
                if (controlPressEvent != null)
                {
                    StopCoroutine(controlPressEvent);
                }

                ImplantMgrInstance.ResetImplantColorCode();
            }
        }

        /// <summary>
        /// Control YAW Callback function [Create Data : 2018-12-12]
        /// </summary>
        /// <param name="item"> Target button object </param>
        private void OnEventControlYawButton(Button item)
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // A yaw click is refused while SurgeryControl reports a control move in progress.
            if (SurgeryCtrlInstance.IsControlMove == true)
            {
                return;
            }

            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // Play click sound.
            SoundManager.Instance.PlayOneShotClick();

            // The click sound has already played, so a click with an anchor pin selected, or with
            // a locked implant, is heard but changes nothing.
            if (UICtrlMainInstance.GetCurrentObjectType != SelectedObjectType.IMPLANT)
            {
                return;
            }

            if (ImplantMgrInstance.IsLock == true)
            {
                return;
            }

            // Left turns yaw by one negative step and right by one positive step. Each click then
            // marks the tooth changed, refreshes the information text and restores the colour
            // code. Unlike the slider, no ChangeImplantDegree call follows.
            switch (item.name)
            {
                // Yaw -
                case "btnYawRotateLeft":
                    {
                        int teethNumber = UICtrlImplantSelect.GetSelectedTeethNum;
                        ImplantMgrInstance.SetImplantYawKeyInput(false);
                        UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, true);

                        //-----------------------------------
                        // Information Panel Value Changed.
                        UICtrlMainInstance.ChangeInformationText();
                        ImplantMgrInstance.ResetImplantColorCode();
                        break;
                    }

                // Yaw +
                case "btnYawRotateRight":
                    {
                        int teethNumber = UICtrlImplantSelect.GetSelectedTeethNum;
                        ImplantMgrInstance.SetImplantYawKeyInput(true);
                        UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, true);

                        //-----------------------------------
                        // Information Panel Value Changed.
                        UICtrlMainInstance.ChangeInformationText();
                        ImplantMgrInstance.ResetImplantColorCode();
                        break;
                    }
            }
        }

        /// <summary>
        /// order of Pressed Event on second button(Left View) cotnrol was happened.
        /// </summary>
        /// <param name="selectedType"> Selected type </param>
        /// <param name="btnName"> button name </param>
        private void OnPressedEventSecondControl(SelectedObjectType selectedType, string btnName)
        {
            //-----------------------------------
            // Check button name
            if (string.IsNullOrEmpty(btnName))
            {
                return;
            }

            //-----------------------------------
            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // order of button name
            if (string.Equals(btnName, "btnSecondRollLeft"))
            {
                // Buttons of the second panel use the SIDE view mapping: roll turns around X,
                // left/right moves along Z, and down/up along Y. Implant rolls also refresh the
                // degree display; anchor-pin rolls do not.
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    // Worked example: SetImplantEditRotate(true, SIDE, false) becomes
                    // SetImplantRotateXAxis(false, true, false, 1), which is one negative step
                    // around X.
                    this.SetImplantEditRotate(true, ViewKind.SIDE, false);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.SIDE, false);
                }
            }
            else if (string.Equals(btnName, "btnSecondRollRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditRotate(true, ViewKind.SIDE, true);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.SIDE, true);
                }
            }
            else if (string.Equals(btnName, "btnSecondMoveLeft"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveX(ViewKind.SIDE, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.SIDE, false);
                }
            }
            else if (string.Equals(btnName, "btnSecondMoveRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveX(ViewKind.SIDE, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.SIDE, true);
                }
            }
            else if (string.Equals(btnName, "btnSecondMoveDown"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.SIDE, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.SIDE, false);
                }
            }
            else if (string.Equals(btnName, "btnSecondMoveUp"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.SIDE, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.SIDE, true);
                }
            }
        }

        /// <summary>
        /// order of Pressed Event on third button(Top View) cotnrol was happened.
        /// </summary>
        /// <param name="selectedType"> Selected type </param>
        /// <param name="btnName"> button name </param>
        private void OnPressedEventThirdControl(SelectedObjectType selectedType, string btnName)
        {
            //-----------------------------------
            // Check button name
            if (string.IsNullOrEmpty(btnName))
            {
                return;
            }

            //-----------------------------------
            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // order of button name
            if (string.Equals(btnName, "btnThirdRollLeft"))
            {
                // The third panel uses the TOP view mapping: roll turns around Y, left/right moves
                // along X, and down/up along Z.
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    // Worked example: btnThirdRollLeft on an implant ends as
                    // SetImplantRotateYAxis(false, false, 1).
                    this.SetImplantEditRotate(true, ViewKind.TOP, false);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.TOP, false);
                }
            }
            else if (string.Equals(btnName, "btnThirdRollRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditRotate(true, ViewKind.TOP, true);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.TOP, true);
                }
            }
            else if (string.Equals(btnName, "btnThirdMoveLeft"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveX(ViewKind.TOP, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.TOP, false);
                }
            }
            else if (string.Equals(btnName, "btnThirdMoveRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveX(ViewKind.TOP, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.TOP, true);
                }
            }
            else if (string.Equals(btnName, "btnThirdMoveDown"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.TOP, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.TOP, false);
                }
            }
            else if (string.Equals(btnName, "btnThirdMoveUp"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.TOP, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.TOP, true);
                }
            }
        }

        /// <summary>
        /// order of Pressed Event on fourth button(Front View) cotnrol was happened.
        /// </summary>
        /// <param name="selectedType"> Selected type </param>
        /// <param name="btnName"> button name </param>
        private void OnPressedEventFourthControl(SelectedObjectType selectedType, string btnName)
        {
            //-----------------------------------
            // Check button name
            if (string.IsNullOrEmpty(btnName))
            {
                return;
            }

            //-----------------------------------
            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // order of button name
            if (string.Equals(btnName, "btnFourthRollLeft"))
            {
                // The fourth panel uses the FRONT view mapping: roll turns around Z, left/right
                // moves along X, and down/up along Y.
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditRotate(true, ViewKind.FRONT, false);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.FRONT, false);
                }
            }
            else if (string.Equals(btnName, "btnFourthRollRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditRotate(true, ViewKind.FRONT, true);
                    this.UICtrlMainInstance.ChangeImplantDegree();
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditRotate(true, ViewKind.FRONT, true);
                }
            }
            else if (string.Equals(btnName, "btnFourthMoveLeft"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    // Worked example: btnFourthMoveLeft on an implant ends as
                    // SetImplantMoveXAxis(false, false, 1).
                    this.SetImplantEditMoveX(ViewKind.FRONT, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.FRONT, false);
                }
            }
            else if (string.Equals(btnName, "btnFourthMoveRight"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveX(ViewKind.FRONT, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveX(ViewKind.FRONT, true);
                }
            }
            else if (string.Equals(btnName, "btnFourthMoveDown"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.FRONT, false);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.FRONT, false);
                }
            }
            else if (string.Equals(btnName, "btnFourthMoveUp"))
            {
                if (selectedType == SelectedObjectType.IMPLANT)
                {
                    this.SetImplantEditMoveY(ViewKind.FRONT, true);
                }
                else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                {
                    this.SetAnchorPinEditMoveY(ViewKind.FRONT, true);
                }
            }
        }

        /// <summary>
        /// order of Pressed Event on edit mode control was happened.
        /// </summary>
        /// <param name="selectedType"> Selected type </param>
        /// <param name="btnName"> button name </param>
        private void OnPressedEventEditControl(SelectedObjectType selectedType, string btnName)
        {
            //-----------------------------------
            // Check button name
            if (string.IsNullOrEmpty(btnName))
            {
                return;
            }

            //-----------------------------------
            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                return;
            }

            // The edit buttons follow the current camera. currentCameraState is cast to ViewKind
            // by numeric value, so the axis a button drives depends on those values lining up. A
            // value that matches no TOP, FRONT or SIDE case in the helpers moves nothing.
            var viewKind = (ViewKind)ViewCtrlInstance.currentCameraState;
            // order of button name
            switch (btnName)
            {
                // Rotate -
                case "btnEditRollLeft":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditRotate(true, viewKind, false);
                            this.UICtrlMainInstance.ChangeImplantDegree();
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditRotate(true, viewKind, false);
                        }
                        break;
                    }

                // Rotate +
                case "btnEditRollRight":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditRotate(true, viewKind, true);
                            this.UICtrlMainInstance.ChangeImplantDegree();
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditRotate(true, viewKind, true);
                        }
                        break;
                    }

                // Move -
                case "btnEditMoveLeft":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditMoveX(viewKind, false);
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditMoveX(viewKind, false);
                        }
                        break;
                    }

                // Move +
                case "btnEditMoveRight":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditMoveX(viewKind, true);
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditMoveX(viewKind, true);
                        }
                        break;
                    }

                // Move -
                case "btnEditMoveDown":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditMoveY(viewKind, false);
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditMoveY(viewKind, false);
                        }
                        break;
                    }

                // Move +
                case "btnEditMoveUp":
                    {
                        if (selectedType == SelectedObjectType.IMPLANT)
                        {
                            this.SetImplantEditMoveY(viewKind, true);
                        }
                        else if (selectedType == SelectedObjectType.ANCHOR_PIN)
                        {
                            this.SetAnchorPinEditMoveY(viewKind, true);
                        }
                        break;
                    }

                // Yaw -
                case "btnEditYawMinus":
                    {
                        // The edit yaw buttons call the implant manager whatever selectedType is,
                        // one step per tick, and then refresh the degree display.
                        ImplantMgrInstance.SetImplantYaw(false);
                        this.UICtrlMainInstance.ChangeImplantDegree();
                        break;
                    }

                // Yaw +
                case "btnEditYawPlus":
                    {
                        ImplantMgrInstance.SetImplantYaw(true);
                        this.UICtrlMainInstance.ChangeImplantDegree();
                        break;
                    }
            }
        }

        /// <summary>
        /// Coroutine : Control UI pressed event.
        /// </summary>
        /// <param name="btnName"> name for handler </param>
        /// <returns></returns>
        private IEnumerator ControlPressedEvent(string btnName)
        {
            // StartCoroutine runs the body up to the first yield at once, so the first step
            // happens on the press itself, then one step per 0.1 s. Example: a hold of 0.35 s
            // gives steps at about 0, 0.1, 0.2 and 0.3 s, four in all.
            while (isDetailControlPressed == true)
            {
                // The selection type is read again on every tick, so changing the selection while
                // the button is held switches which manager the next step drives.
                SelectedObjectType selectedType = UICtrlMainInstance.GetCurrentObjectType;
                this.OnPressedEventSecondControl(selectedType, btnName);
                this.OnPressedEventThirdControl(selectedType, btnName);
                this.OnPressedEventFourthControl(selectedType, btnName);
                // All four dispatchers receive the same name. Each matches only its own btnSecond,
                // btnThird, btnFourth or btnEdit names, so at most one of them acts per tick.
                this.OnPressedEventEditControl(selectedType, btnName);

                // WaitForSeconds counts scaled time, so the repeat pauses while Time.timeScale is
                // 0.
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// [YAW] Callback function [Create Date : 2018-12-12]
        /// </summary>
        /// <param name="isDrag"> is dragging event </param>
        /// <param name="slider"> slider object </param>
        private void OnChangeSliderEditMode(bool isDrag, Slider slider)
        {
            // Wait to finish loading
            if (UICtrlMainInstance.LoadingDone == false)
            {
                // Every refusal path snaps the slider back to 0, so a refused drag leaves no
                // offset to be applied later.
                slider.value = 0;
                return;
            }

            if (SurgeryCtrlInstance.IsControlMove == true)
            {
                slider.value = 0;
                return;
            }

            // Abort now working UI.
            if (UICtrlCBCTControl.IsHideSectionLine == true)
            {
                slider.value = 0;
                return;
            }

            // The implant lock is checked here because this slider drives only implant yaw.
            if (ImplantMgrInstance.IsLock == true)
            {
                slider.value = 0;
                return;
            }

            // The tooth number is read before the name check and is used for the change mark in
            // both branches below.
            int teethNumber = UICtrlImplantSelect.GetSelectedTeethNum;

            // Only the slider named sliderEditYaw drives the implant. Any other slider that passes
            // the guards is left untouched.
            if (slider.name == "sliderEditYaw")
            {
                if (isDrag == true)
                {
                    // object.Equals boxes both floats and compares them exactly, so only a value
                    // of exactly 0 skips the step.
                    if (object.Equals(slider.value, 0f) == false)
                    {
                        bool isPlus = ((slider.value > 0) ? true : false);
                        // The cast truncates toward zero. For example, 2.7 gives isPlus true and
                        // count 2, with count > 1 true. A value of -0.4 gives isPlus false and
                        // count 0, so SetImplantYaw(false, false, 0) is called.
                        int count = Mathf.Abs((int)slider.value);
                        ImplantMgrInstance.SetImplantYaw(isPlus, count > 1, count);
                        UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, true);
                        ImplantMgrInstance.ClearImplantColorCode();
                    }
                }
                else
                {
                    // Pointer up commits the accumulated yaw, marks the tooth changed, returns the
                    // slider to 0 and restores the colour code.
                    ImplantMgrInstance.SetImplantYawApply();
                    UICtrlImplantSelect.SetChangeMarkOfImplant(teethNumber, true);
                    slider.value = 0;
                    ImplantMgrInstance.ResetImplantColorCode();
                }

                // The degree display is refreshed after both the drag step and the commit.
                this.UICtrlMainInstance.ChangeImplantDegree();
            }
        }
        #endregion
    }
}
