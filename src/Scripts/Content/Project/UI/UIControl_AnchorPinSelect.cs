/*
 * Drives the anchor pin panel: a row of pin buttons whose colours and change markers follow the
 * project's anchor pin data in FileManager, plus action buttons and a lock toggle. Initialize must
 * run first to cache the scene managers and sibling UI components, then AddAnchorPinSelectEvent
 * wires the click and toggle handlers, and RemoveAnchorPinSelectEvent unwires them and empties the
 * button table. InitButtonAnchorPins rebuilds pinButtons from the data, and CreateAnchorPin and
 * RemoveAnchorPin keep it in step as pins come and go. Clicking a pin either selects a registered
 * pin or offers, through a confirm popup, to create it. selectedPinNumber holds the current pin,
 * with 0 meaning none.
 */
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_AnchorPinSelect : MonoBehaviour
    {

        #region PRIVATE_PARAM
        /// <summary>
        /// Child object under each pin button that is shown while the pin's isChanged flag is set;
        /// Transform.Find is given no path, so it must be a direct child with exactly this name.
        /// </summary>
        private readonly string ChangedMarkerName = "img_isChanged";
        #endregion

        #region HIDE_PARAM
        // INSTANCE
        private SurgeryControl SurgeryCtrlInstance;
        /// <summary>
        /// Scene objects filled by Initialize; every handler below dereferences them, so Initialize
        /// must run before any events are added.
        /// </summary>
        private AnchorPinManager AnchorPinMgrInstance;
        private ViewControl ViewCtrlInstance;

        // LINKED_SCRIPT
        private UIControl UICtrlMainInstance;
        /// <summary>
        /// Sibling components on this same GameObject, cached by Initialize with GetComponent; a
        /// missing sibling leaves its field null.
        /// </summary>
        private UIControl_CBCTControl UICtrlCBCTControl;
        private UIControl_AdjustArrowControl UICtrlAdjustArrow;
        private UIControl_MeasureControl UICtrlMeasureCtrl;
        
        // SELECTED_INFORMATION
        private int selectedPinNumber;

        // BUTTON_INFORMATION
        private Dictionary<int, UIButtonInfo> pinButtons = new Dictionary<int, UIButtonInfo>();

        #endregion

        #region SERIALIZE_PROPERTY
        /// <summary>
        /// Index i stands for pin i + 1 in InitButtonAnchorPins, while CreateAnchorPin and
        /// OnClickAnchorPinEvent take the pin number from the button's name, so each name must be
        /// the decimal pin number that matches its position.
        /// </summary>
        [SerializeField]
        private Button[] btnAnchorPins;
        /// <summary>
        /// A registered pin uses existButtonColor when its data has isGeneratedByProject and
        /// newButtonColor otherwise; selectedButtonColor replaces either while the pin is selected,
        /// and slots without data use Color.clear.
        /// </summary>
        [SerializeField]
        private Color existButtonColor = Color.white;
        [SerializeField]
        private Color newButtonColor = Color.white;
        [SerializeField]
        private Color selectedButtonColor = Color.white;

        /// <summary>
        /// Action buttons, dispatched by GameObject name in OnClickButtonEvent; any name other than
        /// the two handled cases only plays the click sound.
        /// </summary>
        [SerializeField]
        private Button[] buttons;
        /// <summary>
        /// Only a toggle named "toggleLock" has an effect; null entries are skipped both when
        /// listeners are added and when they are removed.
        /// </summary>
        [SerializeField]
        private Toggle[] toggles;

        // Panel
        [SerializeField]
        private GameObject panelAnchorPinSelect;
        #endregion

        #region GET_PROPERTY
        /// <summary>
        /// Pin number of the current selection, or 0 after ResetAnchorPinSelect and before the
        /// first selection.
        /// </summary>
        public int GetSelectedPinNum { get { return selectedPinNumber; } }
        #endregion

        public void Initialize()
        {
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            AnchorPinMgrInstance = FindObjectOfType<AnchorPinManager>();
            ViewCtrlInstance = FindObjectOfType<ViewControl>();

            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlCBCTControl = GetComponent<UIControl_CBCTControl>();
            UICtrlAdjustArrow = GetComponent<UIControl_AdjustArrowControl>();
            UICtrlMeasureCtrl = GetComponent<UIControl_MeasureControl>();
        }

        /// <summary>
        /// Only the number is cleared and no button is repainted, so the last selected button keeps
        /// selectedButtonColor until InitButtonAnchorPins runs.
        /// </summary>
        public void ResetAnchorPinSelect()
        {
            selectedPinNumber = 0;
        }

        /// <summary>
        /// Each lambda captures a local copied inside its iteration, so every handler gets its own
        /// control; capturing the shared loop variable i would instead hand each handler the final
        /// index.
        /// </summary>
        public void AddAnchorPinSelectEvent()
        {
            for (int i = 0; i < btnAnchorPins.Length; i++)
            {
                Button item = btnAnchorPins[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, (eventData) => OnClickAnchorPinEvent(item));
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, (eventData) => OnClickButtonEvent(item));
            }

            for (int i = 0; i < toggles.Length; i++)
            {
                Toggle item = toggles[i];
                // The toggle's new value is ignored here; OnChangeToggleEvent reads item.isOn
                // itself.
                item?.onValueChanged.AddListener((eventData) => OnChangeToggleEvent(item));
            }
        }

        /// <summary>
        /// Removes pointer triggers for each whole button object and every runtime listener on the
        /// toggles, then empties pinButtons, so no pin counts as registered until
        /// InitButtonAnchorPins rebuilds the table.
        /// </summary>
        public void RemoveAnchorPinSelectEvent()
        {
            for (int i = 0; i < btnAnchorPins.Length; i++)
            {
                Button item = btnAnchorPins[i];

                if (item != null)
                { 
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];

                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            for (int i = 0; i < toggles.Length; i++)
            {
                Toggle item = toggles[i];

                if (item != null)
                {
                    item.onValueChanged.RemoveAllListeners();
                }
            }

            if (pinButtons.Count > 0)
            {
                pinButtons.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch. For example, with four buttons and data only for pins 1
        /// and 3, buttons 0 and 2 are registered under keys 1 and 3 and coloured by
        /// isGeneratedByProject, while buttons 1 and 3 turn transparent with their markers hidden.
        /// </summary>
        public void InitButtonAnchorPins()
        {
            if(btnAnchorPins.Length == 0)
            {
                return;
            }

            pinButtons.Clear();

            Dictionary<int, ProjectAnchorPinData> datas = FileManager.Instance.ProjAnchorPinDatas;
            for (int i = 0; i < btnAnchorPins.Length; i++)
            {
                Button btnPin = btnAnchorPins[i];
                ProjectAnchorPinData data = null;
                // Data keys are 1-based, so button index i looks up pin i + 1.
                if (datas.TryGetValue(i + 1, out data))
                {
                    UIButtonInfo btnInfo = new UIButtonInfo();
                    btnInfo.button = btnPin;
                    btnInfo.image = btnPin.image;
                    btnInfo.image.color = data.isGeneratedByProject ? existButtonColor : newButtonColor;
                    // The change marker starts out matching the stored flag, so changes loaded
                    // with the project show immediately.
                    btnInfo.isChanged = data.isChanged;

                    Transform tr = btnPin.transform.Find(ChangedMarkerName);
                    if (tr != null)
                    {
                        btnInfo.changedMark = tr.gameObject;
                        btnInfo.changedMark.SetActive(btnInfo.isChanged);
                    }

                    pinButtons.Add(i + 1, btnInfo);
                }
                else
                {
                    // A transparent image still takes raycasts, so an empty slot stays clickable
                    // and a click on it reaches the create prompt in OnClickAnchorPinEvent.
                    btnPin.image.color = Color.clear;
                    Transform tr = btnPin.transform.Find(ChangedMarkerName);
                    if (tr != null)
                    {
                        tr.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a pin that was just added to the data. The button is found by name, so pin 7
        /// needs a button named "7". The method returns silently when the pin is already
        /// registered, when no button matches or when the data lacks the pin, so the data entry
        /// must exist before this call. A new pin always gets newButtonColor with its change marker
        /// on.
        /// </summary>
        public void CreateAnchorPin(int pinNumber)
        {
            if (btnAnchorPins.Length == 0)
            {
                return;
            }

            if ( pinButtons.ContainsKey(pinNumber) == true)
            {
                return;
            }

            Button targetBtnPin = null;
            for (int i = 0; i < btnAnchorPins.Length; i++)
            {
                if(string.Equals(btnAnchorPins[i].name, pinNumber.ToString()))
                {
                    targetBtnPin = btnAnchorPins[i];
                    break;
                }
            }

            if (targetBtnPin == null)
            {
                return;
            }

            if (FileManager.Instance.ProjAnchorPinDatas.ContainsKey(pinNumber) == false)
            {
                return;
            }

            UIButtonInfo btnInfo = new UIButtonInfo();
            btnInfo.button = targetBtnPin;
            btnInfo.image = targetBtnPin.image;
            btnInfo.image.color = newButtonColor;
            btnInfo.isChanged = true;

            Transform tr = targetBtnPin.transform.Find(ChangedMarkerName);
            if (tr != null)
            {
                btnInfo.changedMark = tr.gameObject;
                btnInfo.changedMark.SetActive(true);
            }

            pinButtons.Add(pinNumber, btnInfo);
        }

        /// <summary>
        /// Unregisters the button only once the pin is gone from FileManager data, so callers must
        /// delete the data first; while the data still holds the pin, the button is left unchanged.
        /// </summary>
        public void RemoveAnchorPin(int pinNumber)
        {
            if (btnAnchorPins.Length == 0)
            {
                return;
            }

            UIButtonInfo pinInfo = null;
            if (pinButtons.TryGetValue(pinNumber, out pinInfo) == false)
            {
                return;
            }

            if (FileManager.Instance.ProjAnchorPinDatas.ContainsKey(pinNumber) == false)
            {
                pinInfo.image.color = Color.clear;

                if (pinInfo.changedMark != null)
                {
                    pinInfo.changedMark.SetActive(false);
                }

                pinInfo = null;
                pinButtons.Remove(pinNumber);
            }
        }

        /// <summary>
        /// Moves the measure grid start to the pin's currentPosition on every call, even for the
        /// pin that is already selected; repainting and the main UI refresh happen only when the
        /// selection changes.
        /// </summary>
        public void SelectAnchorPinButton(int pinNumber)
        {
            Dictionary<int, ProjectAnchorPinData> datas =  FileManager.Instance.ProjAnchorPinDatas;
            ProjectAnchorPinData nextdata;
            if (datas.TryGetValue(pinNumber, out nextdata))
            {
                UICtrlMeasureCtrl.SetGridStartPos(nextdata.currentPosition);
            }
       
            // Example: with pin 2 selected, selecting pin 5 repaints button 2 from its own data,
            // paints button 5 with selectedButtonColor, stores 5 and then refreshes the
            // information text and degree.
            if (selectedPinNumber != pinNumber)
            {
                bool isGenerated = false;
                ProjectAnchorPinData data = null;
                // When the previous pin has no data entry, isGenerated stays false and
                // newButtonColor would be used; with 0 selected neither lookup finds a pin, so
                // nothing is repainted.
                if (datas.TryGetValue(selectedPinNumber, out data))
                {
                    isGenerated = data.isGeneratedByProject;
                }

                UIButtonInfo btnInfo = null;
                if (pinButtons.TryGetValue(selectedPinNumber, out btnInfo))
                {
                    btnInfo.image.color = isGenerated ? existButtonColor : newButtonColor;
                }

                // The new number is stored before the main UI refresh calls below run.
                selectedPinNumber = pinNumber;

                if (pinButtons.TryGetValue(pinNumber, out btnInfo))
                {
                    btnInfo.image.color = selectedButtonColor;
                }

                UICtrlMainInstance.ChangeInformationText();
                UICtrlMainInstance.ChangeAnchorPinDegree();
            }
        }

        public void SetMenuVisible(bool isVisible)
        {
            panelAnchorPinSelect.SetActive(isVisible);
        }

        /// <summary>
        /// Returns false for any pin that has no registered button, including pins without data.
        /// </summary>
        public bool IsChangedAnchorPin(int pinNumber)
        {
            UIButtonInfo pinInfo = null;
            if(pinButtons.TryGetValue(pinNumber, out pinInfo) == false)
            {
                return false;
            }

            return pinInfo.isChanged;
        }

        /// <summary>
        /// Does nothing for unregistered pins or when the flag already has the requested value, so
        /// the marker object is toggled only on a real change.
        /// </summary>
        public void SetChangeMarkOfAnchorPin(int pinNumber, bool isChange = true)
        {
            UIButtonInfo pinInfo = null;
            if (pinButtons.TryGetValue(pinNumber, out pinInfo))
            {
                if (pinInfo.isChanged == isChange)
                {
                    return;
                }

                pinInfo.isChanged = isChange;

                if (pinInfo.changedMark != null)
                {
                    pinInfo.changedMark.SetActive(isChange);
                }
            }
        }

        /// <summary>
        /// Ignored until the main UI reports LoadingDone; the click sound plays before the per-case
        /// guards, so a refused action still clicks.
        /// </summary>
        private void OnClickButtonEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();

            switch (btnObject.name)
            {
                case "btnAnchorPinChange":
                    {
                        // Both actions are refused while SurgeryControl reports IsControlMove.
                        if(SurgeryCtrlInstance.IsControlMove)
                        {
                            return;
                        }

                        // Turning section lines on goes through the CBCT panel, which clears its
                        // hide toggle and shows the lines and adjust arrows.
                        UICtrlCBCTControl.SetVisibleSectionLines(true);
                        UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.ANCHOR_PIN_MENU);
                    }
                    break;

                case "btnAnchorPinRemove":
                    {
                        if (SurgeryCtrlInstance.IsControlMove)
                        {
                            return;
                        }

                        if (selectedPinNumber == 0)
                        {
                            return;
                        }

                        // Removal is refused while the low-level menu is in ANCHOR_PIN_MENU, the
                        // state that the change button enters.
                        if (UICtrlMainInstance.GetCurrentLowLvState == UILowLevelState.ANCHOR_PIN_MENU)
                        {
                            return;
                        }

                        UICtrlCBCTControl.SetVisibleSectionLines(true);

                        // The prompt is two language entries separated by a blank line, and the
                        // second is a format string filled with the selected pin number.
                        StringBuilder builder = new StringBuilder();
                        builder.AppendLine(FileManager.Instance.GetLanguageData(92009));
                        builder.AppendLine();
                        builder.AppendFormat(FileManager.Instance.GetLanguageData(92010), selectedPinNumber);

                        // The callback reads selectedPinNumber only when the user confirms; after
                        // removal, the top and side arrows stay visible only while some pin data
                        // remains, and the front arrow is always hidden.
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, builder.ToString(), (_type)=>
                        {
                            if(_type == PopupEvent.CONFIRM)
                            {
                                SurgeryCtrlInstance.RemoveAnchorPin(selectedPinNumber);

                                Dictionary<int, ProjectAnchorPinData> datas = FileManager.Instance.ProjAnchorPinDatas;

                                // For example, removing the last remaining pin leaves Count at 0,
                                // so the top and side arrows are hidden too.
                                bool isAnchorPinMenuVisible = 0 < datas.Count;

                                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.TOP, isAnchorPinMenuVisible);
                                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.SIDE, isAnchorPinMenuVisible);
                                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, false);
                            }
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Loading, empty-name and IsControlMove checks all run before the click sound, so a
        /// refused pin click is silent. A registered pin is selected directly; any other pin leads
        /// to a confirm popup that offers to create it.
        /// </summary>
        private void OnClickAnchorPinEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(btnObject.name))
            {
                return;
            }

            if (SurgeryCtrlInstance.IsControlMove)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();

            // The camera is reset before the selection or the popup either way.
            ViewCtrlInstance.ResetCamera(true);

            int pinNumber = ConvertUnitEX.IntParse(btnObject.name);

            if (pinButtons.ContainsKey(pinNumber))
            {
                // The low-level menu is cleared first, then the pin is selected in
                // AnchorPinManager, and then this panel repaints its buttons.
                UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);

                AnchorPinMgrInstance.SelectAnchorPin(pinNumber, true);
                SelectAnchorPinButton(pinNumber);
            }
            else
            {
                UICtrlCBCTControl.SetVisibleSectionLines(true);

                StringBuilder builder = new StringBuilder();
                builder.AppendLine(FileManager.Instance.GetLanguageData(92007));
                builder.AppendLine();
                builder.AppendFormat(FileManager.Instance.GetLanguageData(92008), pinNumber);

                // pinNumber is captured at click time, so confirming creates the pin that was
                // clicked.
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, builder.ToString(), (_type) =>
                {
                    if(_type == PopupEvent.CONFIRM)
                    {
                        SurgeryCtrlInstance.CreateAnchorPin(pinNumber, 0);

                        // A new pin shows the top and side adjust arrows and keeps the front arrow
                        // hidden.
                        UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.TOP, true);
                        UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.SIDE, true);
                        UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, false);
                    }
                });
            }
        }

        /// <summary>
        /// Only "toggleLock" acts: the new state goes straight to AnchorPinManager.IsLock, then a
        /// timed popup with no callback shows the lock or unlock text chosen by isOn.
        /// </summary>
        private void OnChangeToggleEvent(Toggle item)
        {
            if(UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();
            if (item.name == "toggleLock")
            {
                AnchorPinMgrInstance.IsLock = item.isOn;
            
                StringBuilder builder = new StringBuilder();
                if(item.isOn)
                {
                    builder.AppendLine(FileManager.Instance.GetLanguageData(31020));
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.AppendLine(FileManager.Instance.GetLanguageData(92019));
                }
                else
                {
                    builder.AppendLine(FileManager.Instance.GetLanguageData(31019));
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.AppendLine();
                    builder.AppendLine(FileManager.Instance.GetLanguageData(92020));
                }

                UIPopupManager.Instance.PopupOpen(PopupButtonType.TIMER, builder.ToString(), null);
            }
        }
    }
}
