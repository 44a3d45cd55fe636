/*
 * Runs the service menu with confirm, request and share buttons. Showing the menu tints the
 * request and confirm buttons when the project is local or its order number holds either
 * not-registered marker, and hiding resets both to white before deactivating the menu. Confirm and
 * request switch the main UI controller's high-level state; share picks a file name by project
 * type, serializes the current project XML to UTF-8 bytes and hands them to the file manager's
 * share call. Initialize must run first, since both the visibility and click code read the
 * instances it stores.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Sound;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_ServiceControl : MonoBehaviour
    {
        private SurgeryControl SurgeryCtrlInstance;

        private UIControl UICtrlMainInstance;

        [SerializeField]
        private GuiTween tweenServiceMenu;

        [SerializeField]
        private Button[] buttons;

        public void Initialize()
        {
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            // UIControl must be on this GameObject; SurgeryControl may be anywhere in the scene.
            UICtrlMainInstance = GetComponent<UIControl>();
        }

        public void AddServiceControlEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button btnEvent = buttons[i];
                // Each iteration's local copy is what its lambda captures, so every trigger
                // reports its own button.
                EventTriggerEX.Add(btnEvent.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerDown, eventData => OnClickButtonEvent(btnEvent));
            }
        }

        public void RemoveServiceControlEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button btnEvent = buttons[i];
                if (btnEvent != null)
                {
                    EventTriggerEX.Remove(btnEvent.gameObject);
                }
            }
        }

        public void SetMenuVisible(bool isVisible)
        {
            // Array.Find returns the first button with an exact, case-sensitive name match, or
            // null, which the callers below skip.
            Func<string, Button> FindButton = (btnName) => Array.Find(buttons, x => string.Equals(x.name, btnName));

            if (isVisible)
            {
                // Only colors change here; the click handler further down does not test these
                // conditions, so both buttons still switch the state when pressed.
                if (SurgeryCtrlInstance.ProjectFileType == ProjectListType.LocalProj ||
                    UICtrlMainInstance.GetOrderNo.Contains("Not registered") ||
                    UICtrlMainInstance.GetOrderNo.Contains("Not regstered"))
                {
                    var btnRequest = FindButton("btnServiceRequest");
                    if (btnRequest != null)
                    {
                        // The ?. keeps a missing "Image" or "Text" child from throwing; that part
                        // is then simply left untinted.
                        Image btnImage = btnRequest.transform.Find("Image")?.GetComponent<Image>();
                        if (btnImage != null)
                        {
                            btnImage.color = new Color32(72, 79, 92, 255);
                        }

                        Text btnText = btnRequest.transform.Find("Text")?.GetComponent<Text>();
                        if (btnText != null)
                        {
                            btnText.color = new Color32(72, 79, 92, 255);
                        }
                    }

                    var btnConfirm = FindButton("btnServiceConfirm");
                    if (btnConfirm != null)
                    {
                        Image btnImage = btnConfirm.transform.Find("Image")?.GetComponent<Image>();
                        if (btnImage != null)
                        {
                            btnImage.color = new Color32(72, 79, 92, 255);
                        }

                        Text btnText = btnConfirm.transform.Find("Text")?.GetComponent<Text>();
                        if (btnText != null)
                        {
                            btnText.color = new Color32(72, 79, 92, 255);
                        }
                    }
                }

                tweenServiceMenu.PlayForwardAnimation();
            }
            else
            {
                // Reset runs on every hide, whether or not the buttons were tinted, so the next
                // show starts from white.
                var btnRequest = FindButton("btnServiceRequest");
                if (btnRequest != null)
                {
                    Image btnImage = btnRequest.transform.Find("Image")?.GetComponent<Image>();
                    if (btnImage != null)
                    {
                        btnImage.color = Color.white;
                    }

                    // Here the text is found with GetComponentInChildren, which takes the first
                    // Text on the button or its children rather than the child named "Text".
                    Text btnText = btnRequest.GetComponentInChildren<Text>();
                    if (btnText != null)
                    {
                        btnText.color = Color.white;
                    }
                }

                var btnConfirm = FindButton("btnServiceConfirm");
                if (btnConfirm != null)
                {
                    Image btnImage = btnConfirm.transform.Find("Image")?.GetComponent<Image>();
                    if (btnImage != null)
                    {
                        btnImage.color = Color.white;
                    }

                    Text btnText = btnConfirm.GetComponentInChildren<Text>();
                    if (btnText != null)
                    {
                        btnText.color = Color.white;
                    }
                }

                // Hiding deactivates the menu at once; only showing plays the tween.
                tweenServiceMenu.gameObject.SetActive(false);
            }
        }

        private void OnClickButtonEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();
            switch (btnObject.name)
            {
                case "btnServiceConfirm":
                    UICtrlMainInstance.SetHighLevelMenuState(UIHighLevelState.CONFIRM);
                    break;

                case "btnServiceRequest":
                    UICtrlMainInstance.SetHighLevelMenuState(UIHighLevelState.REQUEST);
                    break;

                case "btnServiceShare":
                    {
						// Default name is the order number plus "_SHR.proj"; each branch replaces
						// it only when the order number is a key in that type's list.
						string createFileName = UICtrlMainInstance.GetOrderNo + "_SHR.proj";
                        switch (SurgeryCtrlInstance.ProjectFileType)
						{
						    case ProjectListType.LocalProj:
								// Local projects are named after PTName, while saved and regular
								// projects use FileName.
								if (FileManager.Instance.GetLocalProjectList.TryGetValue(UICtrlMainInstance.GetOrderNo, out var localData))
								{
									createFileName = localData.PTName + "_SHR.proj";
								}
								break;

							case ProjectListType.SavedProj:
								// Example: SavedProj with order number "A1" found and FileName
								// "case" yields "case_SHR.proj"; if "A1" is absent, the name stays
								// "A1_SHR.proj".
								if (FileManager.Instance.GetSavedProjectList.TryGetValue(UICtrlMainInstance.GetOrderNo, out var savedData))
								{
									createFileName = savedData.FileName + "_SHR.proj";
								}
								break;

							case ProjectListType.Project:
								if (FileManager.Instance.GetProjectList.TryGetValue(UICtrlMainInstance.GetOrderNo, out var projContent))
								{
									createFileName = projContent.FileName + "_SHR.proj";
								}
								break;

							default:
								// Any other project type leaves without sharing anything.
								return;
						}

						// The XML is written to a string first and then encoded as UTF-8, so
						// ShareBinary receives the whole document as one byte array.
						using (StringWriter writer = new StringWriter())
                        {
                            FileManager.Instance.GetXMLProject(false).Save(writer);
                            byte[] byteArrayData = Encoding.UTF8.GetBytes(writer.ToString());

                            FileManager.Instance.ShareBinary(byteArrayData, createFileName);
                        }
                    }
                    break;
            }
        }
    }
}
