/*
 * Drives the order-confirm panel. Opening it asks the main UI controller for a summary of changed
 * implants and anchor pins, shows that text beside seven change toggles, and restores the last
 * stored comment. Button presses arrive through pointer-down triggers and are ignored until
 * loading is done. The OK path checks the network and the implant count, asks for confirmation,
 * then re-reads the order's server status before uploading. Initialize must run before events are
 * added or the menu is shown, because every handler uses the instances it finds.
 */
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sound;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_OrderConfirm : MonoBehaviour
    {
        private SurgeryControl SurgeryCtrlInstance;

        private OrderManager OrderMgrInstance;

        private UIControl UICtrlMainInstance;

        private UIControl_ImplantSelect UICtrlImplantSelect;

        /// <summary>
        /// Written by reference in SetMenuVisible and copied straight into the matching toggles.
        /// </summary>
        private bool isFixture;
        private bool isAbutment;
        private bool isAnchorPin;
        private bool isImplantPos;
        private bool isImplantRot;
        private bool isPinPos;
        private bool isPinRot;

        [SerializeField]
        private Button[] buttons;

        [SerializeField]
        private GameObject panelOrderConfirmMenu;

        [SerializeField]
        private Text textConfirmMenuTitle;

        [SerializeField]
        private Text textSystemCheckInfo;

        [SerializeField]
        private Text textUserCheckMent;

        [SerializeField]
        private Toggle toggleFixtureChange;

        [SerializeField]
        private Toggle toggleAbutmentChange;

        [SerializeField]
        private Toggle toggleImplantPositionChange;

        [SerializeField]
        private Toggle toggleImplantRotationChange;

        [SerializeField]
        private Toggle toggleAnchorPinChange;

        [SerializeField]
        private Toggle togglePinPositionChange;

        [SerializeField]
        private Toggle togglePinRotationChange;

        [SerializeField]
        private InputField inputUserComment;

        [SerializeField]
        private Scrollbar sbUserComment;

        /// <summary>
        /// Last comment committed through onEndEdit; it is written back into the field on every
        /// open, so an unsent comment survives closing and reopening.
        /// </summary>
        private string confirmComment = string.Empty;

        public string GetChangedImplantsAndAnchorPins => textSystemCheckInfo.text;

        public string GetUserComment => inputUserComment.text;

        /// <summary>
        /// Finds the order manager and surgery control anywhere in the scene, and expects UIControl
        /// and UIControl_ImplantSelect on this same GameObject; a missing one stays null and any
        /// handler that uses it throws.
        /// </summary>
        public void Initialize()
        {
            OrderMgrInstance = FindObjectOfType<OrderManager>();
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlImplantSelect = GetComponent<UIControl_ImplantSelect>();

            // 1 is the upper end of a scrollbar's 0–1 range.
            sbUserComment.value = 1.0f;
        }

        public void AddOrderConfirmEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Copied into a local so each lambda captures its own button; capturing the shared
                // loop index would make every handler read buttons[buttons.Length] once the loop
                // ends.
                Button btnEvent = buttons[i];
                EventTriggerEX.Add(btnEvent.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerDown, eventData => OnClickButtonEvent(btnEvent));
            }

            // onEndEdit fires when editing finishes, not on each keystroke, so confirmComment
            // changes only then.
            inputUserComment.onEndEdit.AddListener((eventDat) => OnChangeInputFieldEvent(inputUserComment));
        }

        /// <summary>
        /// Skips null entries, and RemoveAllListeners drops every runtime onEndEdit listener,
        /// including any added by other code.
        /// </summary>
        public void RemoveOrderConfirmEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button btnEvent = buttons[i];
                if (btnEvent != null)
                {
                    EventTriggerEX.Remove(btnEvent.gameObject);
                }
            }

            inputUserComment.onEndEdit.RemoveAllListeners();
        }

        public void SetMenuVisible(bool isVisible)
        {
            if (isVisible)
            {
                textConfirmMenuTitle.text = FileManager.Instance.GetLanguageData(33001);
                // Must come before the toggles are set: the call returns the summary text and
                // writes the seven flags through ref.
                textSystemCheckInfo.text = UICtrlMainInstance.CheckChangedImplantsAndAnchorPins(ref isFixture, ref isAbutment, ref isAnchorPin, ref isImplantPos, ref isImplantRot, ref isPinPos, ref isPinRot);

                textUserCheckMent.text = FileManager.Instance.GetLanguageData(33006);
                toggleFixtureChange.isOn = isFixture;
                toggleAbutmentChange.isOn = isAbutment;
                toggleImplantPositionChange.isOn = isImplantPos;
                toggleImplantRotationChange.isOn = isImplantRot;
                toggleAnchorPinChange.isOn = isAnchorPin;
                togglePinPositionChange.isOn = isPinPos;
                togglePinRotationChange.isOn = isPinRot;

                inputUserComment.text = confirmComment;
            }

            panelOrderConfirmMenu.SetActive(isVisible);
        }

        /// <summary>
        /// Fetches the order again before uploading so a status changed elsewhere is caught; the
        /// upload starts only while the order is in Diagnose, and a null result ends the flow with
        /// no popup.
        /// </summary>
        private void ReadyToUploadOrder()
        {
            RalsaBexEX.GetOrderInfo(UICtrlMainInstance.GetOrderNo, (orderResult) =>
            {
                if (orderResult != null)
                {
                    if (orderResult.StatusType == OrderStatusType.Diagnose)
                    {
                        // Example: IsProjectChanged true sends ConfirmButModified, false sends
                        // Confirm, both with the current project file type.
                        OrderProcessType orderProcessType = UICtrlMainInstance.IsProjectChanged ? OrderProcessType.ConfirmButModified : OrderProcessType.Confirm;

                        OrderMgrInstance.UploadProject(orderProcessType, SurgeryCtrlInstance.ProjectFileType);
                    }
                    else
                    {
                        // Any other status shows a notice of two messages separated by a blank
                        // line, and nothing is uploaded.
                        StringBuilder sbPopupText = new StringBuilder();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(91019));
                        sbPopupText.AppendLine();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(91058));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sbPopupText.ToString(), null);
                    }
                }
            });
        }

        private void OnClickButtonEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();

            // Dispatch is by GameObject name, so renaming a button unbinds it; unmatched names
            // only play the click sound.
            switch (btnObject.name)
            {
                case "btnConfirmOk":
                    // Checks run in this order: network, then implant count, then confirmation;
                    // each failing check shows a CHECK popup and returns.
                    if (NetworkEX.IsAlive() == false)
                    {
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006));
                        return;
                    }

                    // Example: with zero implant buttons the warning's second line is wrapped in a
                    // rich-text color tag and no upload happens.
                    if (UICtrlImplantSelect.GetImplantButtonCount <= 0)
                    {
                        StringBuilder sbPopupText = new StringBuilder();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(94005));
                        sbPopupText.AppendLine();
                        sbPopupText.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(92014));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sbPopupText.ToString());

                        return;
                    }

                    {
                        // No user comment is required here; only the popup's CONFIRM result leads
                        // to ReadyToUploadOrder, anything else leaves the panel as it is.
                        StringBuilder sbPopupText = new StringBuilder();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(94005));
                        sbPopupText.AppendLine();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(94006));
                        sbPopupText.AppendLine();
                        sbPopupText.AppendFormat("<color={0}>{1}</color>", "#ffa500ff", FileManager.Instance.GetLanguageData(94007));
                        sbPopupText.AppendLine();
                        sbPopupText.AppendLine();
                        sbPopupText.AppendLine(FileManager.Instance.GetLanguageData(94003));

                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, sbPopupText.ToString(), (popupEvent) =>
                        {
                            if (popupEvent == PopupEvent.CONFIRM)
                            {
                                ReadyToUploadOrder();
                            }
                        });
                    }
                    break;

                case "btnConfirmCancel":
                    // 확인 메시지 종료
                    UICtrlMainInstance.CloseLowLevel();
                    break;
            }
        }

        /// <summary>
        /// An edit committed before loading is done is not stored, so the field and confirmComment
        /// can differ until the next commit.
        /// </summary>
        private void OnChangeInputFieldEvent(InputField item)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            switch (item.name)
            {
                case "inputUserComment":
                    confirmComment = item.text;
                    break;
            }
        }
    }
}
