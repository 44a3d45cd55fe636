/*
 * Uploads the currently open project as an order to a remote order service and records the result
 * locally. Control passes through a chain of asynchronous callbacks. UploadProject checks login
 * and the order entry, builds an Order from the implant data and calls RunOrderProcess. On server
 * success that names two attachments, RunRegisterAttachmentCandidates builds their contents and
 * starts the upload coroutine, and NotifyAttachmentsUploadComplete reports completion and updates
 * the stored order status. The orderNo and UploadSubmitType fields carry one upload's order and
 * submit type from its start to its last callback, and Initialize must run first to resolve the
 * collaborating components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SysaTix.Content.Project.UI;
using SysaTix.Content.Popup;
using SysaTix.Core.RalsaBex;
using UnityEngine;

using OBRANOR.Mobile.API;
using OBRANOR.Mobile.API.Lite;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Core.Files;
using SysaTix.Core.Defines;
using SysaTix.Core.Sceen;

namespace SysaTix.Content.Project
{
    /// <summary>
    /// Manage proj data received online
    /// </summary>
    public class OrderManager : MonoBehaviour
    {
        /// <summary>
        /// Component references are null until Initialize assigns them, so every upload path
        /// depends on Initialize having run.
        /// </summary>
        SurgeryControl SurgeryCtrlInstance;
        ProjectControl ProjectCtrlInstance;
        UIControl UICtrlInstance;
        ImplantManager ImplantMgrInstance;

        /// <summary>
        /// Key used to look the order up in the project dictionaries and sent as the order number;
        /// an empty value makes UploadProject return without doing anything.
        /// </summary>
        string orderNo = string.Empty;
        /// <summary>
        /// Remembered so that NotifyAttachmentsUploadComplete, which receives no submit type, knows
        /// whether to mark the order Confirm or Rework; every reset path puts it back to Confirm.
        /// </summary>
        OrderProcessType UploadSubmitType = OrderProcessType.Confirm;
        /// <summary>
        /// Set when an upload actually begins and cleared by the reset paths, so callers can see
        /// that an upload chain is running.
        /// </summary>
        public bool IsUploadingInProgress { get; private set; }
        /// <summary>
        /// Write-only property that replaces the order number read from SurgeryControl in
        /// Initialize, changing which order the next upload uses.
        /// </summary>
        public string SetOrderNo { set { this.orderNo = value; } }
        /// <summary>
        /// Frees assets that are no longer referenced when this component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Entry point for an upload: runs checks that may stop it, sets up the progress UI and
        /// hands a complete Order to RunOrderProcess.
        /// </summary>
        public void UploadProject(OrderProcessType type, ProjectListType listType)
        {
            if (string.IsNullOrEmpty(orderNo)) return;

            // A logged-out user gets an informational popup, and no flags or submit type are
            // changed.
            if (!SceneControl.Instance.IsLogin)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(FileManager.Instance.GetLanguageData(91024));
                sb.AppendLine();
                sb.AppendLine(FileManager.Instance.GetLanguageData(91025));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString());
                return;
            }

            // The list type chooses which stored dictionary must contain the order; an
            // unrecognised list type returns silently without any popup.
            Dictionary<string, OrderInfoValue> dicOrder = null;
            switch (listType)
            {
                case ProjectListType.Project:
                    dicOrder = FileManager.Instance.GetProjectList;
                    break;
                case ProjectListType.SavedProj:
                    dicOrder = FileManager.Instance.GetSavedProjectList;
                    break;
                case ProjectListType.LocalProj:
                    dicOrder = FileManager.Instance.GetLocalProjectList;
                    break;
                default:
                    return;
            }

            OrderInfoValue findOrder;
            // A null dictionary and a missing key are handled the same way, by a warning that
            // names the order number.
            if (dicOrder == null || !dicOrder.TryGetValue(orderNo, out findOrder))
            {
                UIPopupManager.Instance.WarningOpen(ErrorCode.File_Upload_Order_Error, new string[] { orderNo }, null);
                return; // Do not process of no order information found
            }

            // These two fields are set only after all lookups succeed, so an early return above
            // leaves the previous state untouched.
            IsUploadingInProgress = true;
            this.UploadSubmitType = type;

            // 서버에 파일첨부 요청전에 UI Text 변경시점 변경 => 업로드 하기전에 프로그래스바 Text 변경
            var sb2 = new StringBuilder();
            sb2.AppendLine(FileManager.Instance.GetLanguageData(91019));
            sb2.AppendLine();
            sb2.AppendLine(FileManager.Instance.GetLanguageData(91020));
            UIPopupManager.Instance.UploadOpen(sb2.ToString());

            // Order-level fields come from the stored entry and the session; the per-tooth items
            // are added below.
            Order order = new Order();
            order.OrderNo = orderNo;
            order.Identifier = findOrder.Identifier;
            order.PatientName = findOrder.PTName;
            order.UserId = SceneControl.Instance.UserID;

            // The order-level manufacturer and brand codes come from ImplantManager, while each
            // item carries its own codes.
            order.ImplantManufactureCode = ImplantMgrInstance.GetProjectFirstCompanyCode();
            order.ImplantBrandCode = ImplantMgrInstance.GetProjectFirstBrandCode();

            // Builds one OrderItem for each entry in the project's implant data. Diameter and
            // length use two decimals, so a diameter of 4.5 is sent as "4.50".
            var itor = FileManager.Instance.ProjImplantDatas.GetEnumerator();
            List<OrderItem> items = new List<OrderItem>();
            while (itor.MoveNext())
            {
                var data = itor.Current.Value;
                var orderItem = new OrderItem
                {
                    ToothNumber = data.teethNumber.ToString(),
                    ImplantDiameter = data.currentDiameter.ToString("F2"),
                    ImplantLength = data.currentLength.ToString("F2"),
                    ImplantManufactureCode = data.currentCompanyCode,
                    ImplantBrandCode = data.currentBrandCode,
                    ImplantSizeCode = data.currentImplantCode
                };
                items.Add(orderItem);
            }

            // With no implants there is nothing to order, so the state is reset and the progress
            // popup closed before the warning appears.
            if (items.Count <= 0)
            {
                InitUploadSubmitType();
                UIPopupManager.Instance.UploadClose();
                UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Implant_Info_To_Upload, new string[] { orderNo }, null);
                return;
            }
            order.Items = items;
            RunOrderProcess(type, order, findOrder.FileName);
        }
        /// <summary>
        /// Submits the order. On success it derives the attachment names from the submit type; on
        /// failure it resets the state and closes the progress popup.
        /// </summary>
        private void RunOrderProcess(OrderProcessType type, Order order, string fileName)
        {
            RalsaBexEX.OrderProcess(type, order, (isSuccess) =>
            {
                if (isSuccess)
                {
                    string tagName = string.Empty;
                    // The tag suffix tells the submit types apart in the uploaded file names:
                    // Rework gives "_UR", Confirm gives "_C" and ConfirmButModified gives "_UC".
                    switch (type)
                    {
                        case OrderProcessType.Rework:
                            tagName = "_UR";
                            break;
                        case OrderProcessType.Confirm:
                            tagName = "_C";
                            break;
                        case OrderProcessType.ConfirmButModified:
                            tagName = "_UC";
                            break;
                        // Any other type shows a warning and registers no attachments.
                        default:
                            UIPopupManager.Instance.WarningOpen(ErrorCode.File_Upload_Submit_Type_Error, new string[] { orderNo }, null);
                            return;
                    }

                    // Only the text file name carries the local timestamp. For a file name "P1"
                    // with tag "_C", the project attachment becomes "P1_C.proj" and the text one
                    // becomes "P1" plus "_yyyyMMdd_HHmm" plus "_C.txt".
                    string time = DateTime.Now.ToString("_yyyyMMdd_HHmm");
                    AttachmentCandidate[] uploadFiles = new AttachmentCandidate[2];
                    uploadFiles[0] = new AttachmentCandidate();
                    uploadFiles[0].Name = fileName + time + tagName + ".txt";
                    uploadFiles[0].Type = AttachType.Project;

                    uploadFiles[1] = new AttachmentCandidate();
                    uploadFiles[1].Name = fileName + tagName + ".proj";
                    uploadFiles[1].Type = AttachType.Project;

                    RunRegisterAttachmentCandidates(orderNo, type, uploadFiles);
                    uploadFiles = null;
                }
                else
                {
                    IsUploadingInProgress = false;
                    UploadSubmitType = OrderProcessType.Confirm;
                    UIPopupManager.Instance.UploadClose();
                }
            });
        }
        /// <summary>
        /// The orderNo parameter hides the field of the same name; the warnings below use
        /// this.orderNo, while the attachment registration uses the parameter.
        /// </summary>
        private void RunRegisterAttachmentCandidates(string orderNo, OrderProcessType type, IEnumerable<AttachmentCandidate> uploadFiles)
        {
            RalsaBexEX.RegisterAttachmentCandidates(orderNo, type, uploadFiles, (attachResponse) =>
            {
                // A null response is treated as failure and resets the state. An empty response
                // shows a warning instead.
                if (attachResponse != null)
                {
                    if (attachResponse.Count() <= 0)
                    {
                        UIPopupManager.Instance.WarningOpen(ErrorCode.Upload_Address_Not_Receive, new string[] { this.orderNo }, null);
                        return;
                    }

                    List<UploadInfoValue> uploadList = new List<UploadInfoValue>();
                    foreach (var item in attachResponse)
                    {
                        // Response entries are matched to content by a substring of their
                        // FileName. The text file holds the changed implants and anchor pins, a
                        // blank line and the user comment, and the project file holds the
                        // serialized XML project, both encoded as UTF-8.
                        if (item.FileName.Contains(".txt"))
                        {
                            StringBuilder sbTxt = new StringBuilder();
                            sbTxt.AppendLine(UICtrlInstance.GetChangedImplantsAndAnchorPins());
                            sbTxt.AppendLine();
                            sbTxt.AppendLine(UICtrlInstance.GetUserComment());

                            UploadInfoValue uploadinfo = new UploadInfoValue
                            {
                                bytes = Encoding.UTF8.GetBytes(sbTxt.ToString()),
                                fileName = item.FileName,
                                uploadName = item.ChangedFileName,
                                url = item.UploadUrl
                            };
                            uploadList.Add(uploadinfo);
                        }
                        else if (item.FileName.Contains(".proj"))
                        {
                            // The XML project is written to a StringWriter so that its text can be
                            // encoded as UTF-8 bytes for the upload.
                            StringWriter sw = new StringWriter();
                            FileManager.Instance.GetXMLProject().Save(sw);
                            UploadInfoValue uploadinfo = new UploadInfoValue
                            {
                                bytes = Encoding.UTF8.GetBytes(sw.ToString()),
                                fileName = item.FileName,
                                uploadName = item.ChangedFileName,
                                url = item.UploadUrl
                            };
                            uploadList.Add(uploadinfo);
                        }
                    }
                    // Exactly two entries are required. A response with a missing file type, an
                    // extra matching entry, or a name that matches neither extension fails here.
                    if (uploadList.Count != 2)
                    {
                        UIPopupManager.Instance.WarningOpen(ErrorCode.Upload_List_Creation_Fail, new string[] { this.orderNo }, null);
                        return;
                    }

                    // The upload runs as a coroutine on this MonoBehaviour, so it stops if this
                    // component's GameObject is deactivated or destroyed.
                    StartCoroutine(FileManager.Instance.FileUploadAll(uploadList, (eventType) =>
                    {
                        bool isSuccess = false;

                        // FAIL, FAIL_NO_NETWORK and CANCEL close the progress popup and show their
                        // own message; SUCCESS and any state not listed here count as success.
                        switch (eventType)
                        {
                            case NetworkFileState.FAIL:
                                isSuccess = false;
                                UIPopupManager.Instance.UploadClose();
                                UIPopupManager.Instance.WarningOpen(ErrorCode.File_Upload_Fail, new string[] { this.orderNo }, null);
                                break;
                            case NetworkFileState.FAIL_NO_NETWORK:
                                isSuccess = false;
                                UIPopupManager.Instance.UploadClose();
                                UIPopupManager.Instance.WarningOpen(ErrorCode.Disable_Network);
                                break;
                            case NetworkFileState.CANCEL:
                                isSuccess = false;
                                UIPopupManager.Instance.UploadClose();
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine(FileManager.Instance.GetLanguageData(91019));
                                sb.AppendLine();
                                sb.AppendLine(FileManager.Instance.GetLanguageData(91032));
                                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString());
                                break;

                            case NetworkFileState.SUCCESS:
                            default:
                                isSuccess = true;
                                break;
                        }

                        // Completion is reported to the server only after a successful upload, and
                        // always with isUploaded set to true.
                        if (isSuccess)
                        {
                            // 파일첨부 마무리 요청
                            NotifyAttachmentsUploadComplete(this.orderNo, isSuccess);
                        }

                        // The list is released after the first callback, so it is not meant to be
                        // reused once the upload callback has run.
                        uploadList.Clear();
                        uploadList = null;
                    }));

                }
                else
                {
                    // A null attachment response ends the chain with the same reset used
                    // elsewhere.
                    IsUploadingInProgress = false;
                    UploadSubmitType = OrderProcessType.Confirm;
                    UIPopupManager.Instance.UploadClose();
                }
            });
        }
        /// <summary>
        /// Confirms the finished upload with the server. On success it updates the stored order
        /// status, saves the project and shows a completion popup.
        /// </summary>
        private void NotifyAttachmentsUploadComplete(string orderNo, bool isUploaded)
        {
            RalsaBexEX.NotifyAttachmentsUploadComplete(orderNo, isUploaded, (isSuccess) =>
            {
                // The progress popup is closed whatever the server answers.
                UIPopupManager.Instance.UploadClose();

                if (isSuccess)
                {
                    var dicProjectOrder = FileManager.Instance.GetProjectList;
                    var dicSaveProjOrder = FileManager.Instance.GetSavedProjectList;

                    OrderInfoValue tempValue;
                    // Each dictionary that holds the order gets the same status mapping: Confirm
                    // and ConfirmButModified become Confirm, Rework becomes Rework, and anything
                    // else falls back to Order with a log line. The updated value is written back
                    // under the same key, and that list is saved.
                    if (dicProjectOrder.TryGetValue(this.orderNo, out tempValue))
                    {
                        switch (UploadSubmitType)
                        {
                            case OrderProcessType.Confirm:
                            case OrderProcessType.ConfirmButModified:
                                tempValue.CurrentState = OrderStatusType.Confirm;
                                break;
                            case OrderProcessType.Rework:
                                tempValue.CurrentState = OrderStatusType.Rework;
                                break;
                            default:
                                Debug.Log("Upload submit type error - 001");
                                tempValue.CurrentState = OrderStatusType.Order;
                                break;
                        }
                        dicProjectOrder[this.orderNo] = tempValue;
                        FileManager.Instance.ProjectListSave();
                    }
                    if (dicSaveProjOrder.TryGetValue(this.orderNo, out tempValue))
                    {
                        switch (UploadSubmitType)
                        {
                            case OrderProcessType.Confirm:
                            case OrderProcessType.ConfirmButModified:
                                tempValue.CurrentState = OrderStatusType.Confirm;
                                break;
                            case OrderProcessType.Rework:
                                tempValue.CurrentState = OrderStatusType.Rework;
                                break;
                            default:
                                Debug.Log("Upload submit type error - 002");
                                tempValue.CurrentState = OrderStatusType.Order;
                                break;
                        }
                        dicSaveProjOrder[this.orderNo] = tempValue;
                        FileManager.Instance.SavedProjectListSave();
                    }

                    // The project is saved locally under the order number after the status update,
                    // using the file type from SurgeryControl.
                    ProjectCtrlInstance.SaveProject(this.orderNo, this.orderNo, SurgeryCtrlInstance.ProjectFileType);
                    // The low-level menu is closed only when it is the request or confirm menu, so
                    // other open menus are left alone.
                    if (UICtrlInstance.GetCurrentLowLvState == UILowLevelState.REQUEST_MENU ||
                        UICtrlInstance.GetCurrentLowLvState == UILowLevelState.CONFIRM_MENU)
                        UICtrlInstance.CloseLowLevel();

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(FileManager.Instance.GetLanguageData(91019));
                    sb.AppendLine();
                    sb.AppendLine(FileManager.Instance.GetLanguageData(91021));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString());
                }
                else
                {
                    // When the server rejects completion, the state is reset and no message is
                    // shown, since the popup was already closed above.
                    IsUploadingInProgress = false;
                    UploadSubmitType = OrderProcessType.Confirm;
                }
            });
        }

        /// <summary>
        /// Must be called before UploadProject. UIControl is searched for across the scene, while
        /// the other components must sit on this same GameObject.
        /// </summary>
        public void Initialize()
        {
            UICtrlInstance = FindObjectOfType<UIControl>();
            SurgeryCtrlInstance = this.gameObject.GetComponent<SurgeryControl>();
            ProjectCtrlInstance = this.gameObject.GetComponent<ProjectControl>();
            ImplantMgrInstance = this.gameObject.GetComponent<ImplantManager>();

            // The order number is taken from SurgeryControl at this point and can be replaced
            // later through SetOrderNo.
            orderNo = SurgeryCtrlInstance.OrderNo;
            IsUploadingInProgress = false;
            UploadSubmitType = OrderProcessType.Confirm;
        }

        /// <summary>
        /// Public reset that UploadProject also uses when an order has no implants, so it can run
        /// before any upload has started.
        /// </summary>
        public void InitUploadSubmitType()
        {
            IsUploadingInProgress = false;
            UploadSubmitType = OrderProcessType.Confirm;
        }
    }
}
