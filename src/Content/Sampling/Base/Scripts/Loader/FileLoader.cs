/*
 * Runs a modal loader panel that imports a packed data file into a new local project. Open resets
 * the panel, makes a placeholder order number and plays the opening tween. When the tween ends, a
 * one-shot listener opens a file picker (LoadMobileData). The chosen file's bytes are split by
 * FileManager into entries keyed by extension. SaveMobileFiles writes each entry under the order
 * number and sets the matching "found" toggle from the result. OK needs the project and CT
 * toggles, then records the order in the list chosen at Open and closes; Cancel deletes the local
 * project and closes. The order number, toggles and the two text fields are the state these steps
 * share.
 */
using System;
using System.IO;
using System.Text;
using Crosstales.FB;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Content.Loader
{
	public class FileLoader : MonoBehaviour
	{
		/// <summary>
		/// The panel counts as open while its background is active in the hierarchy; Open turns it
		/// on and Close turns it off.
		/// </summary>
		public bool IsOpened
		{
			get { return this.goBackground.activeInHierarchy; }
		}

		/// <summary>
		/// Builds "Not registered " plus a 14-digit yyyyMMddHHmmss local timestamp, so two Opens in
		/// the same second get the same ID. The ID names the folders and files SaveMobileFiles
		/// writes.
		/// </summary>
		public string CreateID
		{
			get { return string.Format("{0} {1}", "Not registered", DateTime.Now.ToString("yyyyMMddHHmmss")); }
		}

		/// <summary>
		/// Shown once a file has loaded, and later passed as createDate to SaveProjectList.
		/// </summary>
		public string CreateDate
		{
			get { return DateTime.Now.ToString("yyyy-MM-dd(HH:mm:ss)"); }
		}

		private void Start()
		{
			// Only packExtInfo feeds the file picker here. The panel and tween start hidden until
			// Open.
			this.projExtInfo = new FileLoader.ExtensionInfo("Project File", new[] { "public.item" }, ConstFileValue.ProjFileExts);
			this.smdExtInfo = new FileLoader.ExtensionInfo("3D Model Data File", new[] { "public.item" }, ConstFileValue.SMDFileExts);
			this.ctdExtInfo = new FileLoader.ExtensionInfo("CT Data File", new[] { "public.item" }, ConstFileValue.CTDFileExts);
			this.packExtInfo = new FileLoader.ExtensionInfo("Data File", new[] { "public.item" }, ConstFileValue.PackFileExts);
			this.goBackground.SetActive(false);
			this.tweenLoader.gameObject.SetActive(false);
			this.AddEvent();
		}

		private void OnDestroy()
		{
			this.RemoveEvent();
			Resources.UnloadUnusedAssets();
		}

		private void AddEvent()
		{
			// Each handler captures its own button, because foreach variables are per-iteration in
			// C# 5 and later. OnEventButton dispatches on the button's name. The
			// integrated-file-create button is hidden right after its handler is attached.
			foreach (var button in this.buttons)
			{
				EventTriggerEX.Add(button.gameObject, EventTriggerType.PointerClick, delegate { this.OnEventButton(button); });
				if (button.name.Equals("btnIntergratedFileCreate"))
				{
					button.gameObject.SetActive(false);
				}
			}
		}

		private void RemoveEvent()
		{
			foreach (var button in this.buttons)
			{
				if (button != null)
				{
					EventTriggerEX.Remove(button.gameObject);
				}
			}
		}

		public void SaveProjectList(string orderNo, string ptName, string createDate, ProjectListType listType, Action onNext)
		{
			// Does nothing, not even calling onNext, when orderNo or createDate is null or empty;
			// called from btnLoaderOk, this leaves the panel open.
			if (!string.IsNullOrEmpty(orderNo) && !string.IsNullOrEmpty(createDate))
			{
				// This first value is replaced in every named case; any other listType returns
				// without saving or calling onNext.
				var orderInfo = FileManager.Instance.GetSavedProjectList;
				switch (listType)
				{
					case ProjectListType.Project:
						orderInfo = FileManager.Instance.GetProjectList;
						break;
					case ProjectListType.SavedProj:
						orderInfo = FileManager.Instance.GetSavedProjectList;
						break;
					case ProjectListType.LocalProj:
						orderInfo = FileManager.Instance.GetLocalProjectList;
						break;
					default:
						return;
				}
				OrderInfoValue orderInfoValue;
				// An existing entry for this order number is overwritten in place and written back
				// under the same key. Identity, names and dates are reset, while CurrentState and
				// the URL fields keep their stored values.
				if (orderInfo.TryGetValue(orderNo, out orderInfoValue))
				{
					Debug.Log("Already order number : " + orderNo);
					orderInfoValue.Identifier = string.Empty;
					orderInfoValue.OrderNo = orderNo;
					orderInfoValue.PTName = ptName;
					orderInfoValue.OrderDate = createDate;
					orderInfoValue.OperationDate = string.Empty;
					orderInfoValue.FileName = orderNo;
					// A date is set to createDate only when its toggle is on, meaning that file
					// type was found and saved, and is empty otherwise. No date field here takes
					// the STD toggle.
					orderInfoValue.projDate = (this.toggleFindedProj.isOn ? createDate : string.Empty);
					orderInfoValue.smdDate = (this.toggleFindedSMD.isOn ? createDate : string.Empty);
					orderInfoValue.ctdDate = (this.toggleFindedCTD.isOn ? createDate : string.Empty);
					orderInfo[orderNo] = orderInfoValue;
				}
				else
				{
					// A new entry starts in OrderStatusType.Order with every URL empty.
					orderInfoValue = new OrderInfoValue
					{
						Identifier = string.Empty,
						OrderNo = orderNo,
						PTName = ptName,
						OrderDate = createDate,
						OperationDate = string.Empty,
						CurrentState = OrderStatusType.Order,
						FileName = orderNo,
						projDate = (this.toggleFindedProj.isOn ? createDate : string.Empty),
						projUrl = string.Empty,
						smdDate = (this.toggleFindedSMD.isOn ? createDate : string.Empty),
						smdUrl = string.Empty,
						ctdDate = (this.toggleFindedCTD.isOn ? createDate : string.Empty),
						ctdUrl = string.Empty,
						mpackUrl = string.Empty
					};
					orderInfo.Add(orderNo, orderInfoValue);
				}
				// Persists only the list that was changed, matching the first switch.
				switch (listType)
				{
					case ProjectListType.Project:
						FileManager.Instance.ProjectListSave();
						break;
					case ProjectListType.SavedProj:
						FileManager.Instance.SavedProjectListSave();
						break;
					case ProjectListType.LocalProj:
						FileManager.Instance.LocalProjectListSave();
						break;
				}
				if (onNext != null)
				{
					onNext();
				}
			}
		}

		private void SaveMobileFiles(byte[] bytes)
		{
			// Null or empty input returns at once, leaving the toggles as LoadMobileData last set
			// them.
			if (bytes == null || bytes.Length == 0)
			{
				return;
			}
			// ReadMobilePack splits the pack into entries keyed by extension. The delegate, which
			// ReadMobilePack can invoke, shows a two-part warning popup with an orange first line
			// built from language entries. A null result ends the import here.
			var packFiles = FileManager.Instance.ReadMobilePack(bytes, delegate
			{
				var stringBuilder = new StringBuilder();
				stringBuilder.AppendFormat("<color=\"orange\">{0}</color>\r\n", FileManager.Instance.GetLanguageData(90100));
				stringBuilder.AppendLine();
				stringBuilder.AppendLine(FileManager.Instance.GetLanguageData(90103));
				UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, stringBuilder.ToString(), null);
			});
			if (packFiles == null)
			{
				return;
			}
			using (var enumerator = packFiles.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// Each toggle is turned on as soon as its extension appears, then replaced by
					// the save result when there is a payload. An entry with an empty payload
					// therefore still counts as found.
					switch (enumerator.Current.Key)
					{
						case ".proj":
							this.toggleFindedProj.isOn = true;
							if (enumerator.Current.Value != null && enumerator.Current.Value.Length != 0)
							{
								// A ".proj" entry is converted to project XML and saved as
								// <persistent>/PROJECT/<order>/<order>.troj, creating both folder
								// levels if needed. If the conversion returns null, the toggle
								// stays on.
								var tempProjectXml = FileManager.Instance.GetXMLTempProjectFromByteProject(enumerator.Current.Value);
								if (tempProjectXml != null)
								{
									var projectPath = new StringBuilder();
									projectPath.Append(FilePath.GetPersistentPath());
									projectPath.Append("PROJECT/");
									if (!Directory.Exists(projectPath.ToString()))
									{
										Directory.CreateDirectory(projectPath.ToString());
									}
									projectPath.Append(this.strOrderNo);
									projectPath.Append("/");
									if (!Directory.Exists(projectPath.ToString()))
									{
										Directory.CreateDirectory(projectPath.ToString());
									}
									projectPath.Append(this.strOrderNo);
									projectPath.Append(".troj");
									this.toggleFindedProj.isOn = FileManager.Instance.ProjectFileSave(tempProjectXml, projectPath.ToString());
								}
							}
							break;
						case ".troj":
							this.toggleFindedProj.isOn = true;
							if (enumerator.Current.Value != null && enumerator.Current.Value.Length != 0)
							{
								// These four extensions go to MobileDataFileSave with the order
								// number passed as both of its first two arguments.
								this.toggleFindedProj.isOn = FileManager.Instance.MobileDataFileSave(this.strOrderNo, this.strOrderNo, ".troj", enumerator.Current.Value);
							}
							break;
						case ".ctd":
							this.toggleFindedCTD.isOn = true;
							if (enumerator.Current.Value != null && enumerator.Current.Value.Length != 0)
							{
								this.toggleFindedCTD.isOn = FileManager.Instance.MobileDataFileSave(this.strOrderNo, this.strOrderNo, ".ctd", enumerator.Current.Value);
							}
							break;
						case ".smd":
							this.toggleFindedSMD.isOn = true;
							if (enumerator.Current.Value != null && enumerator.Current.Value.Length != 0)
							{
								this.toggleFindedSMD.isOn = FileManager.Instance.MobileDataFileSave(this.strOrderNo, this.strOrderNo, ".smd", enumerator.Current.Value);
							}
							break;
						case ".std":
							this.toggleFindedSTD.isOn = true;
							if (enumerator.Current.Value != null && enumerator.Current.Value.Length != 0)
							{
								this.toggleFindedSTD.isOn = FileManager.Instance.MobileDataFileSave(this.strOrderNo, this.strOrderNo, ".std", enumerator.Current.Value);
							}
							break;
						default:
							// Any other extension resets the panel to its empty state, closes the
							// wait popup and returns. Later entries are not processed and Clear is
							// not reached.
							this.textFileName.text = string.Empty;
							this.textCreateDate.text = string.Empty;
							this.toggleFindedProj.isOn = false;
							this.toggleFindedCTD.isOn = false;
							this.toggleFindedSMD.isOn = false;
							this.toggleFindedSTD.isOn = false;
							UIPopupManager.Instance.WaitClose();
							Debug.Log("LoadLocalFile - Error 00008");
							return;
					}
				}
			}
			packFiles.Clear();
		}

		private void LoadMobileData()
		{
			// The picker opens in the persistent data folder, filtered to pack extensions; an
			// empty path means nothing was chosen.
			var filters = new[] { new ExtensionFilter(this.packExtInfo.title, this.packExtInfo.extends) };
			var filePath = FileBrowser.Instance.OpenSingleFile(this.packExtInfo.title, FilePath.GetPersistentPath(), string.Empty, filters);
			if (string.IsNullOrEmpty(filePath))
			{
				// Resets the panel and closes the wait popup that OnEventButton opens before
				// calling this.
				this.textFileName.text = string.Empty;
				this.textCreateDate.text = string.Empty;
				this.toggleFindedProj.isOn = false;
				this.toggleFindedCTD.isOn = false;
				this.toggleFindedSMD.isOn = false;
				this.toggleFindedSTD.isOn = false;
				UIPopupManager.Instance.WaitClose();
				Debug.Log("LoadLocalFile - Error 00005");
			}
			else
			{
				var stringBuilder = new StringBuilder();
				for (var i = 0; i < filePath.Length; i++)
				{
					stringBuilder.Append(filePath[i]);
				}
				var fileBytes = FileManager.Instance.LoadLocalFileBytes(stringBuilder.ToString());
				// The wait popup is closed right after the bytes are read, before they are
				// unpacked.
				UIPopupManager.Instance.WaitClose();
				if (fileBytes != null && fileBytes.Length != 0)
				{
					// Clears the toggles first, so only entries in this pack can turn them on.
					this.toggleFindedProj.isOn = false;
					this.toggleFindedCTD.isOn = false;
					this.toggleFindedSMD.isOn = false;
					this.toggleFindedSTD.isOn = false;
					this.SaveMobileFiles(fileBytes);
					// Shows the file name without folder or extension, normalized to Unicode
					// composed form ("e" plus a combining accent becomes one "é"); on OK it
					// becomes PTName.
					this.textFileName.text = Path.GetFileNameWithoutExtension(stringBuilder.ToString()).Normalize(NormalizationForm.FormC);
					this.textCreateDate.text = this.CreateDate;
				}
				else
				{
					this.textFileName.text = string.Empty;
					this.textCreateDate.text = string.Empty;
					this.toggleFindedProj.isOn = false;
					this.toggleFindedCTD.isOn = false;
					this.toggleFindedSMD.isOn = false;
					this.toggleFindedSTD.isOn = false;
					Debug.Log("LoadLocalFile - Error 00006");
				}
			}
		}

		private void OnEventButton(Button btnObject)
		{
			SoundManager.Instance.PlayOneShotClick();
			var name = btnObject.name;
			// Dispatches on the button name: btnFindData reopens the picker, btnLoaderOk saves,
			// btnLoaderCancel discards, and any other name is ignored.
			if (!(name == "btnFindData"))
			{
				if (name == "btnLoaderOk")
				{
					// The project and CT files are both required; SMD and STD are optional.
					// Otherwise the popup shows language entry 91088.
					if (!this.toggleFindedProj.isOn || !this.toggleFindedCTD.isOn)
					{
						UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(91088), null);
					}
					else
					{
						// Records the order number, displayed name and date in the list chosen at
						// Open; Close runs only if SaveProjectList reaches onNext.
						this.SaveProjectList(this.strOrderNo, this.textFileName.text, this.textCreateDate.text, this.fileSaveListType, delegate { this.Close(); });
					}
				}
				else
				{
					if (name != "btnLoaderCancel")
					{
						return;
					}
					// Asks FileManager to delete the local project for the current order number,
					// then closes.
					FileManager.Instance.LocalProjectDelete(this.strOrderNo);
					this.Close();
				}
			}
			else
			{
				// Every branch of LoadMobileData closes this wait popup.
				UIPopupManager.Instance.WaitOpen();
				this.LoadMobileData();
			}
		}

		public void Open(ProjectListType listType, Action onNext)
		{
			// Order matters: the state and a fresh order ID are set first, then the panel is
			// shown, and the tween's end opens the picker.
			this.fileSaveListType = listType;
			this.actionClosedCallback = onNext;
			this.strOrderNo = this.CreateID;
			this.textFileName.text = string.Empty;
			this.textCreateDate.text = string.Empty;
			this.toggleFindedProj.isOn = false;
			this.toggleFindedCTD.isOn = false;
			this.toggleFindedSMD.isOn = false;
			this.toggleFindedSTD.isOn = false;
			this.goBackground.SetActive(true);
			this.tweenLoader.tweenerData.FinalEndEvents.AddListener(delegate
			{
				// The listener removes all listeners, itself included, so the picker opens once
				// per Open and not on later tween ends.
				this.tweenLoader.tweenerData.FinalEndEvents.RemoveAllListeners();
				this.LoadMobileData();
			});
			this.tweenLoader.PlayForwardAnimation();
		}

		public void Close()
		{
			// The callback runs once and is then nulled, so a second Close does not run it again.
			this.strOrderNo = string.Empty;
			this.goBackground.SetActive(false);
			this.tweenLoader.gameObject.SetActive(false);
			if (this.actionClosedCallback != null)
			{
				this.actionClosedCallback();
				this.actionClosedCallback = null;
			}
		}

		/// <summary>
		/// The current order number is shared by file saving, list registration and the cancel
		/// delete; it is empty while the panel is closed.
		/// </summary>
		private string strOrderNo = string.Empty;

		private FileLoader.ExtensionInfo projExtInfo;

		private FileLoader.ExtensionInfo smdExtInfo;

		private FileLoader.ExtensionInfo ctdExtInfo;

		private FileLoader.ExtensionInfo packExtInfo;

		private ProjectListType fileSaveListType;

		private Action actionClosedCallback;

		[SerializeField]
		private GameObject goBackground;

		[SerializeField]
		private GuiTween tweenLoader;

		[SerializeField]
		public Text textFileName;

		[SerializeField]
		public Text textCreateDate;

		[SerializeField]
		public Button[] buttons;

		[SerializeField]
		private Toggle toggleFindedProj;

		[SerializeField]
		private Toggle toggleFindedCTD;

		[SerializeField]
		private Toggle toggleFindedSMD;

		[SerializeField]
		private Toggle toggleFindedSTD;

		/// <summary>
		/// title becomes the picker's title and filter name, and extends becomes the filter's
		/// extension list; utis is only stored.
		/// </summary>
		public struct ExtensionInfo
		{
			public string title;

			public string[] utis;

			public string[] extends;

			public ExtensionInfo(string title, string[] utis, string[] extends)
			{
				this.title = title;
				this.utis = utis;
				this.extends = extends;
			}
		}
	}
}
