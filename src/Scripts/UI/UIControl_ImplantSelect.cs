/*
 * Drives the panel of tooth buttons used to pick, create and remove implants for the current jaw.
 * Initialize must run first, because every other method uses the collaborators it looks up.
 * InitButtonImplants then links each tooth button, keyed by the number parsed from its name, to an
 * entry in FileManager's project implant data, and colours and marks it. Clicks and toggles wired
 * by AddImplantSelectEvent either select an existing implant or open popups that ask
 * SurgeryControl to create or remove one. CreateImplant and RemoveImplant keep teethButtons in
 * step with that data, and SelectImplantButton moves the highlight between buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SysaTix.Core.Defines;
using SysaTix.Core.Sound;
using SysaTix.Core.Files;
using SysaTix.Content.Popup;
using System.Text;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_ImplantSelect : MonoBehaviour
    {
        /// <summary>
        /// Name of an optional child object under a tooth button that shows the changed marker; a
        /// button without such a child simply gets no marker.
        /// </summary>
        private readonly string ChangedMarkerName = "img_isChanged";

        /// <summary>
        /// Resolved in Initialize: the scene-wide controllers through FindObjectOfType, and the UI
        /// controllers through GetComponent on this same GameObject.
        /// </summary>
        private SurgeryControl SurgeryCtrlInstance = null;
        private ImplantManager ImplantMgrInstance = null;
        private ViewControl ViewCtrlInstance = null;
        private UIControl UICtrlMainInstance = null;
        private UIControl_CBCTControl UICtrlCBCTControl = null;
        private UIControl_MeasureControl UICtrlMeasureCtrl = null;


        // PARAM
        private Dictionary<int, UIButtonInfo> teethButtons = new Dictionary<int, UIButtonInfo>(); // 임플란트버튼 목록
        /// <summary>
        /// Stored tooth number, not the display label; ResetImplantSelect sets it back to 0, and
        /// SelectImplantButton treats 0 like any other key, so nothing is recoloured unless an
        /// entry with key 0 exists.
        /// </summary>
        private int selectedTeethNumber = 0;




        #region UNITY_UI
        /// <summary>
        /// Chosen by GetImplantButtonsByJawType. Each button's name must be its tooth number in
        /// plain decimal form, because InitButtonImplants parses the name and CreateImplant
        /// compares it as a string with teethNumber.ToString().
        /// </summary>
        [SerializeField] private Button[] btnMaxillaTeeths = null; // 상악치아들
        [SerializeField] private Button[] btnMandibleTeeths = null; // 하악치아들
        /// <summary>
        /// Handled by name in OnClickButtonEvent; only "btnImplantChange" and "btnImplantRemove" do
        /// anything beyond the click sound.
        /// </summary>
        [SerializeField] private Button[] buttons = null;
        /// <summary>
        /// Handled by name in OnChangeToggleEvent; only "toggleLock" has an effect.
        /// </summary>
        [SerializeField] private Toggle[] toggles = null;
        [SerializeField] private GameObject panelImplantSelect = null;
        /// <summary>
        /// Implants whose data has isGeneratedByProject get this colour, the others get
        /// newButtonColor, the selected tooth gets selectedButtonColor, and teeth without an
        /// implant are set to Color.clear.
        /// </summary>
        [SerializeField] private Color existButtonColor = Color.white; // if designed or saved Pre-planning Project.
        [SerializeField] private Color newButtonColor = Color.white; // if new Project.
        [SerializeField] private Color selectedButtonColor = Color.white;
        #endregion
        #region PROPERTY         
        public int GetSelectedTeethNum { get { return selectedTeethNumber; } }
        /// <summary>
        /// OnClickButtonEvent uses this count to refuse removing the last registered implant.
        /// </summary>
        public int GetImplantButtonCount { get { return teethButtons.Count; } }
        #endregion


        
        public void Initialize()
        {
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            ImplantMgrInstance = FindObjectOfType<ImplantManager>();
            ViewCtrlInstance = FindObjectOfType<ViewControl>();
            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlCBCTControl = GetComponent<UIControl_CBCTControl>();
            UICtrlMeasureCtrl = GetComponent<UIControl_MeasureControl>();
        }


        public void ResetImplantSelect()
        {
            selectedTeethNumber = 0;
        }

        /// <summary>
        /// Copying each element into a local inside the loop gives every lambda its own button or
        /// toggle to capture. The toggle listener ignores the bool it receives, and the handler
        /// reads the toggle's isOn instead.
        /// </summary>
        public void AddImplantSelectEvent()
        {
            for(int i= 0; i < btnMaxillaTeeths.Length; ++i)
            {
                Button button = btnMaxillaTeeths[i];
                EventTriggerEX.Add(button.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) => { OnClickImplantEvent(button); });
            }
            for(int i= 0; i < btnMandibleTeeths.Length; ++i)
            {
                Button button = btnMandibleTeeths[i];
                EventTriggerEX.Add(button.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) => { OnClickImplantEvent(button); });
            }
            for(int i= 0; i < buttons.Length; ++i)
            {
                Button button = buttons[i];
                EventTriggerEX.Add(button.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, (eventData) => { OnClickButtonEvent(button); });
            }
            for(int i= 0; i < toggles.Length; ++i)
            {
                Toggle toggle = toggles[i];
                if (toggle != null)
                    toggle.onValueChanged.AddListener((eventData) => { OnChangeToggleEvent(toggle); });
            }
        }

        /// <summary>
        /// Removes all event triggers from each button's GameObject and all toggle listeners, then
        /// empties teethButtons. InitButtonImplants must run again before the buttons reflect any
        /// implants.
        /// </summary>
        public void RemoveImplantSelectEvent()
        {
            for(int i= 0; i < btnMaxillaTeeths.Length; ++i)
            {
                var button = btnMaxillaTeeths[i];
                if (button != null)
                    EventTriggerEX.Remove(button.gameObject);
            }
            for(int i= 0; i < btnMandibleTeeths.Length; ++i)
            {
                var button = btnMandibleTeeths[i];
                if (button != null)
                    EventTriggerEX.Remove(button.gameObject);
            }
            for(int i= 0; i < buttons.Length; ++i)
            {
                var button = buttons[i];
                if (button != null)
                    EventTriggerEX.Remove(button.gameObject);
            }
            for(int i= 0; i < toggles.Length; ++i)
            {
                var toggle = toggles[i];
                if (toggle != null)
                    toggle.onValueChanged.RemoveAllListeners();
            }
            if (teethButtons.Count > 0)
                teethButtons.Clear();
        }

        /// <summary>
        /// Any jaw type other than MAXILLA or MANDIBLE logs a message and returns null.
        /// CreateImplant and ChangeDentalNumberingSystem return early on that null.
        /// </summary>
        private Button[] GetImplantButtonsByJawType()
        {
            Button[] buttons = null;
            switch (SurgeryCtrlInstance.CurrentJawType)
            {
                case JawType.MAXILLA:
                    buttons = btnMaxillaTeeths;
                    break;

                case JawType.MANDIBLE:
                    buttons = btnMandibleTeeths;
                    break;

                default:
                    Debug.Log("JawType error !!");
                    break;
            }
            return buttons;
        }

        /// <summary>
        /// Rebuilds teethButtons from scratch for the current jaw only. Each button of that jaw is
        /// activated and relabelled. For example, a button named "16" with data whose
        /// isGeneratedByProject is true gets existButtonColor and shows its marker if
        /// data.isChanged; a button with no data becomes transparent and its marker is hidden. No
        /// button is highlighted here; SelectImplantButton does that.
        /// </summary>
        public void InitButtonImplants()
        {
            teethButtons.Clear();
            var projImplantDatas = FileManager.Instance.ProjImplantDatas;
            var buttons = GetImplantButtonsByJawType();

            ProjectImplantData data = null;
            Button button = null;
            int teethNumber = 0;
            for (int i = 0; i < buttons.Length; ++i)
            {
                button = buttons[i];
                button.gameObject.SetActive(true);
                teethNumber = ConvertUnitEX.IntParse(button.name);
                // Change dental numbering system
                Text txt = button.GetComponentInChildren<Text>();
                if (txt != null)
                    txt.text = GetDentalNumber(teethNumber, FileManager.Instance.GetOptionValue.dentalType);

                // Only teeth that have project implant data are registered. Because the dictionary
                // was cleared at the start, Add can only throw if two buttons of the same jaw
                // share a name.
                if (projImplantDatas.TryGetValue(teethNumber, out data))
                {
                    UIButtonInfo btnInfo = new UIButtonInfo();
                    btnInfo.button = button;
                    btnInfo.image = button.image;
                    btnInfo.image.color = data.isGeneratedByProject ? existButtonColor : newButtonColor;
                    btnInfo.isChanged = data.isChanged;

                    var marker = button.transform.Find(ChangedMarkerName);
                    if (marker != null)
                    {
                        btnInfo.changedMark = marker.gameObject;
                        btnInfo.changedMark.SetActive(btnInfo.isChanged);
                    }

                    teethButtons.Add(teethNumber, btnInfo);
                }
                else
                {
                    button.image.color = Color.clear;

                    var marker = button.transform.Find(ChangedMarkerName);
                    if (marker != null) marker.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Registers a button only if FileManager already holds data for this tooth, so that data
        /// must be added before this call. Already registered teeth, unknown jaw types and teeth
        /// with no matching button name are ignored. A newly created implant is always coloured
        /// newButtonColor and marked as changed.
        /// </summary>
        public void CreateImplant(int teethNumber)
        {
            // 생성된 치아 존재 여부 체크
            if (teethButtons.ContainsKey(teethNumber)) return;

            // 현재 치아 교정방향에 맞는 임플란트 버튼 리스트 가져오기
            Button[] buttons = GetImplantButtonsByJawType();
            if (buttons == null) return;

            // 선택된 임플란트 버튼 체크
            Button button = null;
            for (int i = 0; i < buttons.Length; ++i)
                if (string.Equals(buttons[i].name, teethNumber.ToString()))
                {
                    button = buttons[i];
                    break;
                }

            // 선택된 임플란트 버튼 체크
            if (button == null) return;

            var projImplantDatas = FileManager.Instance.ProjImplantDatas;
            // Without a data entry, nothing is registered and no error is raised.
            if (projImplantDatas.ContainsKey(teethNumber))
            {
                UIButtonInfo btnInfo = new UIButtonInfo();
                btnInfo.button = button;
                btnInfo.image = button.image;
                btnInfo.image.color = newButtonColor;
                btnInfo.isChanged = true;

                var marker = button.transform.Find(ChangedMarkerName);
                if (marker != null)
                {
                    btnInfo.changedMark = marker.gameObject;
                    btnInfo.changedMark.SetActive(true);
                }

                teethButtons.Add(teethNumber, btnInfo);
            }
        }

        /// <summary>
        /// Unregisters the button only once the tooth's data has left FileManager's
        /// ProjImplantDatas; while the data is still there, the button is left as it is.
        /// selectedTeethNumber is not reset here.
        /// </summary>
        public void RemoveImplant(int teethNumber)
        {
            UIButtonInfo btnInfo = null;
            if (teethButtons.TryGetValue(teethNumber, out btnInfo) == false) return;

            var projImplantDatas = FileManager.Instance.ProjImplantDatas;
            if (projImplantDatas.ContainsKey(teethNumber) == false)
            {
                btnInfo.image.color = Color.clear;
                if (btnInfo.changedMark != null) btnInfo.changedMark.SetActive(false);
                btnInfo = null;
                teethButtons.Remove(teethNumber);
            }
        }

        /// <summary>
        /// The measure grid start is set before the same-tooth check, so clicking the selected
        /// tooth again still moves the grid to that implant's current position. For example, with
        /// 16 selected (project-generated) and 26 clicked, 16 goes back to existButtonColor, 26
        /// gets selectedButtonColor, and the main UI refreshes its information text and implant
        /// degree.
        /// </summary>
        public void SelectImplantButton(int teethNumber)
        {
            var projImplantDatas = FileManager.Instance.ProjImplantDatas;

            // Set MeasureCtrl grid start pos
            ProjectImplantData currData = null;
            if (projImplantDatas.TryGetValue(teethNumber, out currData)) UICtrlMeasureCtrl.SetGridStartPos(currData.currentPosition);

            if (selectedTeethNumber == teethNumber) return;

            bool isExist = false;
            ProjectImplantData prevData = null;
            // If the previous tooth has no data, isExist stays false and a button still registered
            // for it falls back to newButtonColor.
            if (projImplantDatas.TryGetValue(selectedTeethNumber, out prevData)) isExist = prevData.isGeneratedByProject;

            UIButtonInfo info = null;
            if (teethButtons.TryGetValue(selectedTeethNumber, out info)) info.image.color = (isExist) ? existButtonColor : newButtonColor;
            selectedTeethNumber = teethNumber;
            
            if (teethButtons.TryGetValue(teethNumber, out info)) info.image.color = selectedButtonColor;

            UICtrlMainInstance.ChangeInformationText();
            UICtrlMainInstance.ChangeImplantDegree();
        }

        public void SetMenuVisible(bool isVisible)
        {
            panelImplantSelect.SetActive(isVisible);
        }

        /// <summary>
        /// Teeth without a registered button report false.
        /// </summary>
        public bool IsChangedImplant(int teethNumber)
        {
            UIButtonInfo btnInfo = null;
            if (teethButtons.TryGetValue(teethNumber, out btnInfo) == false)
                return false;

            return btnInfo.isChanged;
        }

        /// <summary>
        /// Acts only on registered teeth. Returning when the flag is unchanged leaves the marker
        /// alone.
        /// </summary>
        public void SetChangeMarkOfImplant(int teethNumber, bool isChange = true)
        {
            UIButtonInfo btnInfo = null;
            if (teethButtons.TryGetValue(teethNumber, out btnInfo))
            {
                if (btnInfo.isChanged == isChange) return;

                btnInfo.isChanged = isChange;

                if (btnInfo.changedMark != null)
                    btnInfo.changedMark.SetActive(isChange);
            }
            
        }

        /// <summary>
        /// For Universal, maps the two-digit stored numbers to the display label: 16 becomes "3"
        /// and 46 becomes "30". Numbers outside 11–17, 21–27, 31–37 and 41–47 (such as 18) become
        /// an empty string, which leaves the label blank. Any other DentalType returns the number
        /// unchanged.
        /// </summary>
        public string GetDentalNumber(int teethNumber, DentalType toDentalType)
        {
            if (toDentalType == DentalType.Universal)
            {
                switch (teethNumber)
                {
                    case 17: return "2"; case 16: return "3"; case 15: return "4"; case 14: return "5";
                    case 13: return "6"; case 12: return "7"; case 11: return "8";

                    case 21: return "9"; case 22: return "10"; case 23: return "11"; case 24: return "12";
                    case 25: return "13"; case 26: return "14"; case 27: return "15";

                    case 37: return "18"; case 36: return "19"; case 35: return "20"; case 34: return "21";
                    case 33: return "22"; case 32: return "23"; case 31: return "24";

                    case 41: return "25"; case 42: return "26"; case 43: return "27"; case 44: return "28";
                    case 45: return "29"; case 46: return "30"; case 47: return "31";

                    default: return string.Empty;
                }
            }

            return teethNumber.ToString();
        }

        /// <summary>
        /// Relabels only the current jaw's buttons and leaves colours, markers and registration
        /// untouched.
        /// </summary>
        public void ChangeDentalNumberingSystem(DentalType toDentalType)
        {
            var buttons = GetImplantButtonsByJawType();
            if (buttons == null) return;

            Button button = null;
            int teethNumber= 0;
            for(int i = 0; i < buttons.Length; ++i)
            {
                button = buttons[i];
                teethNumber = ConvertUnitEX.IntParse(button.name);
                // Change dental numbering system
                Text txt = button.GetComponentInChildren<Text>();
                if (txt != null)
                    txt.text = GetDentalNumber(teethNumber, toDentalType);
            }

        }


        #region EVENTS
        /// <summary>
        /// Ignored until loading is done. The click sound plays before the name is checked, so
        /// unhandled button names still make a sound.
        /// </summary>
        private void OnClickButtonEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false) return;

            SoundManager.Instance.PlayOneShotClick();

            switch (btnObject.name)
            {
                case "btnImplantChange":
                    if (SurgeryCtrlInstance.IsControlMove)
                        return;

                    UICtrlCBCTControl.SetVisibleSectionLines(true);

                    UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.IMPLANT_MENU);
                    break;

                // Does nothing while the low-level menu is already IMPLANT_MENU, and, like the
                // change button, does nothing while a control move is in progress.
                case "btnImplantRemove":
                    if (SurgeryCtrlInstance.IsControlMove) return;
                    if (UICtrlMainInstance.GetCurrentLowLvState != UILowLevelState.IMPLANT_MENU)
                    {
                        StringBuilder message;
                        // With one or no registered implants, an information popup is shown
                        // instead, and break skips the removal confirmation.
                        if (teethButtons.Count <= 1)
                        {
                            message = new StringBuilder();
                            message.AppendLine(FileManager.Instance.GetLanguageData(92013));
                            message.AppendLine();
                            message.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(92014));

                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, message.ToString(), null);
                            break;
                        }

                        UICtrlCBCTControl.SetVisibleSectionLines(true);

                        // The popup shows the label in the chosen numbering system, but removal
                        // uses the stored tooth number.
                        string dentalNumber = GetDentalNumber(selectedTeethNumber, FileManager.Instance.GetOptionValue.dentalType);

                        message = new StringBuilder();
                        message.AppendLine(FileManager.Instance.GetLanguageData(92003));
                        message.AppendLine();
                        message.AppendFormat(FileManager.Instance.GetLanguageData(92004), dentalNumber);

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message.ToString(),
                            (_type) =>
                            {
                                if(_type == PopupEvent.CONFIRM)
                                {
                                    // selectedTeethNumber is read when the user confirms, not when
                                    // the popup opens, so a selection change in between decides
                                    // which implant is removed.
                                    SurgeryCtrlInstance.RemoveImplant(selectedTeethNumber);
                                }
                            });
                    }
                    
                    break;
            }

        }

        /// <summary>
        /// The empty-name check runs before the name is parsed as a tooth number. Clicks are
        /// ignored during loading and while a control move is in progress. The camera is reset
        /// before the branch, so it resets whether the click selects an implant or opens the
        /// creation prompt.
        /// </summary>
        private void OnClickImplantEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false) return;

            if (string.IsNullOrEmpty(btnObject.name)) return;
            if (SurgeryCtrlInstance.IsControlMove) return;

            SoundManager.Instance.PlayOneShotClick();

            ViewCtrlInstance.ResetCamera(true);

            int teethNumber = ConvertUnitEX.IntParse(btnObject.name);

            bool isExist = teethButtons.ContainsKey(teethNumber);

            // An existing implant is selected both in ImplantManager and on the button, after the
            // low-level menu is cleared. Other teeth get a confirmation popup.
            if(isExist)
            {
                UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);
                ImplantMgrInstance.SelectImplant(teethNumber, true);
                SelectImplantButton(teethNumber);
            }
            else
            {
                UICtrlCBCTControl.SetVisibleSectionLines(true);
                string dentalNumber = GetDentalNumber(teethNumber, FileManager.Instance.GetOptionValue.dentalType);


                StringBuilder message = new StringBuilder();
                message.AppendLine(FileManager.Instance.GetLanguageData(92001));
                message.AppendLine();
                message.AppendFormat(FileManager.Instance.GetLanguageData(92002), dentalNumber);

                UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message.ToString(),
                (_type) =>
                {
                    if (_type == PopupEvent.CONFIRM)
                    {
                        // The codes are chained: the brand is the first one under the first
                        // company, and the implant is the first one under that brand.
                        string companyCode = FileManager.Instance.GetFirstCompanyCodeOfImplantList();
                        string brandCode = FileManager.Instance.GetFirstBrandCodeOfImplantList(companyCode);
                        string implantCode = FileManager.Instance.GetFirstImplantCodeOfImplantList(companyCode, brandCode);

                        SurgeryCtrlInstance.CreateImplantNew(teethNumber, companyCode, brandCode, implantCode, 0, 0);
                    }
                });
            }
        }

        /// <summary>
        /// Only "toggleLock" has an effect. It sets ImplantManager.IsLock straight from isOn, then
        /// shows a timed popup whose text depends on the new state.
        /// </summary>
        private void OnChangeToggleEvent(Toggle item)
        {
            if (UICtrlMainInstance.LoadingDone == false) return;

            SoundManager.Instance.PlayOneShotClick();

            if (item.name == "toggleLock")
            {
                ImplantMgrInstance.IsLock = item.isOn;

                StringBuilder message = new StringBuilder();
                if (item.isOn)
                {
                    message.AppendLine(FileManager.Instance.GetLanguageData(31020));
                    message.AppendLine();
                    message.AppendLine();
                    message.AppendLine();
                    message.AppendLine(FileManager.Instance.GetLanguageData(92017));
                }
                else
                {
                    message.AppendLine(FileManager.Instance.GetLanguageData(31019));
                    message.AppendLine();
                    message.AppendLine();
                    message.AppendLine();
                    message.AppendLine(FileManager.Instance.GetLanguageData(92018));
                }

                UIPopupManager.Instance.PopupOpen(PopupButtonType.TIMER, message.ToString(), null);

            }
        }

        #endregion


    } // End of class UIControl_ImplantSelect
} // End of namespace Project.UI
