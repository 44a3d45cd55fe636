/*
 * Drives a Unity list screen with three tabbed lists: online orders fetched page by page from the
 * server, temporarily saved projects, and locally imported projects. It also opens the project
 * scene when a row is chosen and imports a .mpack file named on the command line. Start loads the
 * FileLoader scene, captures the three project dictionaries from FileManager, wires listeners and
 * fills the lists, while server replies arrive through callbacks that rebuild rows with
 * CreateScrollViewItem. Choosing an online row asks the server for attached files and merges their
 * newest dates and URLs into serverOrderList; it then either downloads through ExecuteDownload or
 * calls StartProject, which checks the files on disk and hands the order number and list type to
 * SceneControl before switching scenes. Paging state lives in currentPage, prevPage and maxPage,
 * and isOpenOptionMenu stops focus events from refreshing while the option menu is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using OBRANOR.Mobile.API.Lite;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Content.Loader;
using SysaTix.Content.Option;
using SysaTix.Content.Popup;
using SysaTix.Core.Files;
using SysaTix.Core.Defines;
using SysaTix.Core.Language;
using SysaTix.Core.RalsaBex;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using SysaTix.Core.Version;
using SysaTix.Native.WINDOWS;

namespace SysaTix.Content.OrderList
{
	public class ListControl : MonoBehaviour
	{
		/// <summary>
		/// Height in pixels of one list row. Rows are stacked at multiples of it, and both the
		/// content height and the pull thresholds are derived from it: 3 rows = 126, half a row =
		/// 21.
		/// </summary>
		private readonly int ScrollRectItemHeight = 42;
		/// <summary>
		/// Page size sent with each order-list request and the divisor for maxPage, e.g. 25 orders
		/// give CeilToInt(25 / 12f) = 3 pages.
		/// </summary>
		private readonly int MaxListOnPage        = 12;

		/// <summary>
		/// Fixed part of the user info panel width, added to the measured text width; the panel
		/// height is set from UserInfoIconHeight.
		/// </summary>
		private readonly float UserInfoIconWidth  = 46f;
		private readonly float UserInfoIconHeight = 36f;

		/// <summary>
		/// Found in Start after the FileLoader scene is loaded; used only for the version check
		/// when the window regains focus.
		/// </summary>
		private VersionControl versionCtrlInstance;

		/// <summary>
		/// Component from the additively loaded FileLoader scene. It supplies the ID and date for
		/// imported packs, saves list entries, and through IsOpened blocks the focus refresh while
		/// it is open.
		/// </summary>
		private FileLoader FileLoaderInstance;

		/// <summary>
		/// Online orders seen since the last refresh, keyed by order number. Header fields come
		/// from the order list, and file dates and URLs come from attached-file replies. It is
		/// cleared only by SetOrderListRefresh, so entries from several pages accumulate.
		/// </summary>
		private Dictionary<string, OrderInfoValue> serverOrderList = new Dictionary<string, OrderInfoValue>();
		/// <summary>
		/// These three dictionaries are taken once in Start from FileManager and keyed by order
		/// number or ID. Later lookups, the download upsert and the list builders all use these
		/// same references without fetching them again.
		/// </summary>
		private Dictionary<string, OrderInfoValue> projectList;
		private Dictionary<string, OrderInfoValue> savedOrderList;
		private Dictionary<string, OrderInfoValue> localProjectList;

		/// <summary>
		/// Paging cursor. currentPage is the page requested last, and maxPage, derived from the
		/// server's total count, starts at 1, so Next does nothing until a reply arrives. prevPage
		/// stops a second request for the page already shown, and a refresh resets it to 0 so page
		/// 1 is fetched again.
		/// </summary>
		private int currentPage = 1;
		private int maxPage     = 1;

		private int prevPage = 0;
		/// <summary>
		/// True while the option menu is open; it suppresses the wait popup and the list refresh
		/// that OnApplicationFocus would otherwise perform.
		/// </summary>
		private bool isOpenOptionMenu = false;

		#region Editor Object
		[SerializeField]
		private Text textAppName;
		[SerializeField]
		private Text textVersion;
		[SerializeField]
		private GameObject panelUserInfo;
		[SerializeField]
		private GameObject panelOnlineOrderList;
		[SerializeField]
		private GameObject panelSavedOrderList;
		[SerializeField]
		private GameObject panelLocalProjectList;
		[SerializeField]
		private Text textUserMail;
		[SerializeField]
		private Toggle prefabOrderListItem;
		[SerializeField]
		private Toggle prefabProjectListItem;
		[SerializeField]
		private Toggle prefabLocalProjListItem;
		[SerializeField]
		private ScrollRect scrollViewOrderList;
		[SerializeField]
		private Text textTopLabel;
		[SerializeField]
		private Text textBotLabel;
		[SerializeField]
		private ScrollRect scrollViewSavedList;
		[SerializeField]
		private ScrollRect scrollViewLocalList;
		[SerializeField]
		private Toggle toggleOnlyDiagnose;
		/// <summary>
		/// Indexed by the numeric OrderStatusType value for ImgOrderState, with the last entry
		/// reserved for Rework; index 0 is the fallback for out-of-range states.
		/// </summary>
		[SerializeField]
		private Sprite[] orderStateSprites;
		/// <summary>
		/// Two-state icons: element 0 for the on state (downloaded, confirmed) and element 1 for
		/// off.
		/// </summary>
		[SerializeField]
		private Sprite[] downloadStateSprites;
		/// <summary>
		/// Top-bar buttons, told apart by GameObject name in OnClickButton, so renaming one in the
		/// editor disconnects its action.
		/// </summary>
		[SerializeField]
		private Button[] buttons;

		/// <summary>
		/// Each tab holds its toggle and an item-count label; the toggles are told apart by name in
		/// OnChangeTapEvent.
		/// </summary>
		[SerializeField]
		private ListTapInfo tapOnlineOrderList;
		[SerializeField]
		private ListTapInfo tapSavedOrderList;
		[SerializeField]
		private ListTapInfo tapLocalProjectList;
		#endregion

		/// <summary>
		/// Runs as a coroutine so the FileLoader scene is fully loaded before its components are
		/// searched for.
		/// </summary>
		private IEnumerator Start()
		{
			// Waiting here matters: FindObjectOfType below only finds the FileLoader once the
			// additive load has completed.
			yield return SceneManager.LoadSceneAsync("FileLoader", LoadSceneMode.Additive);

			FileLoaderInstance = FindObjectOfType<FileLoader>();
			versionCtrlInstance = FindObjectOfType<VersionControl>();

			// Initialize runs before the list getters below are read.
			FileManager.Instance.Initialize();

			projectList      = FileManager.Instance.GetProjectList;
			savedOrderList   = FileManager.Instance.GetSavedProjectList;
			localProjectList = FileManager.Instance.GetLocalProjectList;

			// 이벤트 리스너
			InitializeOrderPanel();

			// 버튼 등록
			InitializeOptionButtons();

			panelUserInfo.SetActive(false);

			// Listeners were added above, so if the stored value differs from the toggle's current
			// one, this assignment fires OnChangeOnlyDiagnoseToggle, which stores the value back
			// and starts a refresh.
			toggleOnlyDiagnose.isOn = SceneControl.Instance.IsOnlyDiagnose;

			// 언어 설정
			string language = FileManager.Instance.CurrentLanguage;
			LanguageControl.Instance.ChangeLanguage(language);

			textAppName.text = Application.productName;
			textAppName.gameObject.SetActive(true);

			// Quit and minimize are shown only in full-screen mode. Array.Find returns null when
			// no button has that name, and the ?. then skips the call.
			System.Array.Find<Button>(buttons, x => { return string.Equals(x.name, "btnQuit"); })?.gameObject.SetActive(Screen.fullScreen);
			System.Array.Find<Button>(buttons, x => { return string.Equals(x.name, "btnMinimize"); })?.gameObject.SetActive(Screen.fullScreen);

			// 버전 설정
			textVersion.text = SceneControl.Instance.GetApplicationVersionString;

			// Reloads the three list files with no completion callback; the lists are built
			// further down without waiting on one.
			FileManager.Instance.ProjectListFileLoadBytes(null);
			FileManager.Instance.SavedProjectListFileLoadBytes(null);
			FileManager.Instance.LocalProjectListFileLoadBytes(null);

			SceneControl.Instance.SceneChangeDone("List");

			// Offline mode skips the user info and the server order list; the saved and local
			// lists below are built either way.
			if ( SceneControl.Instance.IsOffLineMode == false )
			{
				SetUserInfo();       // 유저 정보를 등록 한다.
				SetOrderListRefresh();  // 온라인 발주 목록 갱신
			}

			// Each list is cleared before it is rebuilt, because rows are stacked by the parent's
			// current child count.
			RemoveSavedOrderList();
			CreateSavedOrderList(); // 임시 저장 목록은 오프라인에서도 보여진다.
			RemoveLocalProjList();
			CreateLocalProjList();

			// Picks the initial tab. A session-ID login always opens the online tab. Otherwise the
			// local tab chosen in InitializeOrderPanel stays, unless the local list is empty; then
			// the saved tab is used when it has entries and the online tab when it does not.
			// Setting isOn fires OnChangeTapEvent, which swaps the panels.
			if ( SceneControl.Instance.IsLoginWithSessionID == true )
			{
				tapOnlineOrderList.toggleTap.isOn = true;
			}
			else
			{
				if ( localProjectList.Count <= 0 )
				{
					if ( 0 < savedOrderList.Count )
					{
						tapSavedOrderList.toggleTap.isOn = true;
					}
					else
					{
						tapOnlineOrderList.toggleTap.isOn = true;
					}
				}
			}

			// Runs after the lists exist, because a confirmed import rebuilds the local list and
			// switches tabs.
			RegistMpack();
		}

		/// <summary>
		/// When the window regains focus while logged in, with no file dialog open and no server
		/// request active, the app version is checked; if the server is reachable, the online list
		/// is reloaded from page 1. Losing focus does nothing.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus)
		{
			// 윈도우 포커스
			if ( SceneControl.Instance.IsLogin == true )
			{
				if ( hasFocus == true                 &&
				     FileLoaderInstance.IsOpened == false          &&
				     RalsaBexEX.IsRequestInProgress == false )
				{
					if ( isOpenOptionMenu == false )
					{
						// The wait popup opens only when the option menu is closed; in the online
						// branch, CloseAll likewise runs only under that condition.
						UIPopupManager.Instance.WaitOpen();
					}

					var nowPgmVersion = SceneControl.Instance.ApplicationVersion;
					versionCtrlInstance.VersionCheck(nowPgmVersion, true,
						(status, version) =>
						{
							// An OFF_LINE result closes the wait popup and shows a message without
							// touching the list.
							if ( status == VersionCheckStatus.OFF_LINE )
							{
								UIPopupManager.Instance.WaitClose();
								UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006));
							}
							else
							{
								if ( isOpenOptionMenu == false )
								{
									if ( UIPopupManager.Instance.IsOpenedPopup() )
									{
										UIPopupManager.Instance.CloseAll();
									}
									
									SetOrderListRefresh(); // 리프레쉬는 항상 첫 페이지에서 !!!
								}
							}
						});
				}
			}
		}

		/// <summary>
		/// Drops the listeners registered in Start and releases assets no longer referenced.
		/// </summary>
		private void OnDestroy()
		{
			RemoveOrderPanel();
			RemoveOptionButtons();

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Offers to import each command-line argument containing .mpack, with one confirm popup
		/// per match. The flag is set only in SaveAndStartMpack after a pack passes validation, so
		/// a cancelled or rejected pack is offered again the next time this scene starts.
		/// </summary>
		private void RegistMpack()
		{
			if ( SceneControl.Instance.IsRegistMpackAtStart == true )
				return;

			string[] commandLineArgs = System.Environment.GetCommandLineArgs();
			if ( commandLineArgs != null && commandLineArgs.Length > 0 )
			{
				string filePath = string.Empty;
				for ( int i = 0; i < commandLineArgs.Length; i++ )
				{
					filePath = commandLineArgs[i];

					// A substring test, so an argument containing .mpack anywhere matches, not
					// only one ending with it.
					if ( filePath.Contains(".mpack") )
					{
						string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
						// Declared inside the loop body so each popup callback keeps its own path
						// and name; filePath is shared across iterations and is not captured.
						string packPath = filePath;

						StringBuilder message = new StringBuilder();
						message.AppendLine(FileManager.Instance.GetLanguageData(91096));
						message.AppendLine();
						message.AppendFormat(FileManager.Instance.GetLanguageData(91097), fileName);
						UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message.ToString(),
							(eventData) =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									// The file is read only after confirmation, so cancelling
									// writes nothing.
									byte[] bytes = FileManager.Instance.LoadLocalFileBytes(packPath);
									SaveAndStartMpack(bytes, fileName);
								}
							});
					}
				}
			}
		}

		/// <summary>
		/// Validates an unpacked mobile pack, writes its parts under the ID and date that
		/// FileLoader supplies, records it in the local project list and then opens it. Empty bytes
		/// or an empty name return at once.
		/// </summary>
		private void SaveAndStartMpack(byte[] bytes, string fileName)
		{
			if ( bytes == null || bytes.Length <= 0 || string.IsNullOrEmpty(fileName) )
				return;

			bool isProj = false;
			bool isCTD  = false;
			bool warningSA = false;
			// ReadMobilePack returns the pack's parts keyed by extension. Its callback only raises
			// warningSA, which is shown as a warning before the project opens.
			Dictionary<string, byte[]> packDict = FileManager.Instance.ReadMobilePack(bytes, () =>
			{
				warningSA = true;
			});
			// The first pass only validates. Any key outside the five known extensions returns at
			// once without a popup, and the pack must hold a .proj or .troj part and a .ctd part.
			// Example: {.proj, .smd} fails the second check and shows the popup, while {.proj,
			// .ctd, .xyz} leaves silently.
			foreach ( var info in packDict )
			{
				switch ( info.Key )
				{
					case ".proj":
						isProj = true;
						break;
					case ".troj":
						isProj = true;
						break;
					case ".ctd":
						isCTD = true;
						break;
					case ".smd":

						break;
					case ".std":

						break;
					default:
						return;
				}
			}

			if ( !isProj || !isCTD )
			{
				UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(91088));
				return;
			}

			// Set only once the pack is accepted, so RegistMpack does not prompt again in this
			// session.
			SceneControl.Instance.IsRegistMpackAtStart = true;
			// Both values are read once, so every saved part and the list entry share the same ID
			// and date.
			string dateString = FileLoaderInstance.CreateDate;
			string strID      = FileLoaderInstance.CreateID;
			// 파일 검증하고 세이브 처리
			foreach ( var info in packDict )
			{
				switch ( info.Key )
				{
					case ".proj":
						// A .proj part is converted to XML and saved under the .troj name. If it
						// cannot be parsed it is skipped without a message, and the remaining
						// parts are still written.
						System.Xml.XmlDocument projectXml = FileManager.Instance.GetXMLTempProjectFromByteProject(info.Value);
						if ( projectXml == null )
							continue;
								
						// Builds the persistent path PROJECT/<id>/<id>.troj, creating each folder
						// level that does not exist yet.
						StringBuilder sbPath = new StringBuilder();
						sbPath.Append(FilePath.GetPersistentPath());
						sbPath.Append("PROJECT/");
						if ( !Directory.Exists(sbPath.ToString()) )
						{
							Directory.CreateDirectory(sbPath.ToString());
						}
						sbPath.Append(strID);

						sbPath.Append("/");
						if ( !Directory.Exists(sbPath.ToString()) )
						{
							Directory.CreateDirectory(sbPath.ToString());
						}

						sbPath.Append(strID);
						sbPath.Append(".troj");
						
						FileManager.Instance.ProjectFileSave(
							projectXml, sbPath.ToString()); // strID를 파일명으로 통일해본다
						break;
					case ".troj" :
						// The other parts are passed as raw bytes, with the ID given as both of
						// the first two arguments.
						FileManager.Instance.MobileDataFileSave(
							strID, strID, ".troj", info.Value);
						break;
					case ".ctd":
						FileManager.Instance.MobileDataFileSave(
							strID, strID, ".ctd", info.Value);
						break;
					case ".smd":
						FileManager.Instance.MobileDataFileSave(
							strID, strID, ".smd", info.Value);
						break;
					case ".std":
						FileManager.Instance.MobileDataFileSave(
							strID, strID, ".std", info.Value);
						break;
				}
			}

			// The list callback switches to the local tab, rebuilds its rows and opens the
			// project; with warningSA it first shows the warning and opens only on confirm.
			// StartProject gets isNotice true here, so one more confirmation popup follows.
			FileLoaderInstance.SaveProjectList(strID, fileName, dateString, ProjectListType.LocalProj,
				() =>
				{
					tapLocalProjectList.toggleTap.isOn = true;

					RemoveLocalProjList();
					CreateLocalProjList();

					if ( warningSA)
					{
						StringBuilder message = new StringBuilder();
						message.AppendFormat("<color=\"orange\">{0}</color>\r\n", FileManager.Instance.GetLanguageData(90100));
						message.AppendLine();
						message.AppendLine(FileManager.Instance.GetLanguageData(90103));
						UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK,
							message.ToString(),
							(eventData) =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									StartProject(strID, fileName, ProjectListType.LocalProj, true);
								}
							});
					}
					else
					{
						StartProject(strID, fileName, ProjectListType.LocalProj, true);
					}
				});
		}

		/// <summary>
		/// Opens the Project scene for an entry after CheckFileExist finds its project file and its
		/// .ctd file. The project file is the order number plus .proj for online projects and plus
		/// .troj otherwise; the .ctd file is named m_ plus the order number. For order 1234 in the
		/// local list, the files are 1234.troj and m_1234.ctd. An empty orderNo or fileName returns
		/// at once.
		/// </summary>
		private void StartProject(string orderNo, string fileName, ProjectListType listType, bool isNotice = true)
		{
			if ( string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName) )
				return;

			string proj = orderNo;
			string ctd  = "m_" + orderNo;
			string fileType = listType == ProjectListType.Project ? ".proj" : ".troj";
			if ( !FileManager.Instance.CheckFileExist("PROJECT/", orderNo,
				    proj, fileType)
			     || !FileManager.Instance.CheckFileExist("PROJECT/", orderNo,
				     ctd, ".ctd") )
			{ // 파일 체크
				// Missing files never open anything. The warning's confirm removes the stale entry
				// for that list type and reloads it; saved and local rows are cleared first and
				// rebuilt only if the list file reloads with SUCCESS.
				switch ( listType )
				{
					case ProjectListType.Project:
						UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Project_File_For_Order_Number,
							new string[] { orderNo },
							eventData =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									FileManager.Instance.ProjectDelete(orderNo);
									SetOrderListRefresh();
								}
							});
						break;
					case ProjectListType.SavedProj:
						UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Saved_Project_File_For_Order_Number,
							new string[] { orderNo },
							eventData =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									RemoveSavedOrderList();
									FileManager.Instance.SavedProjectDelete(orderNo);
									FileManager.Instance.SavedProjectListFileLoadBytes(
										state =>
										{
											if ( state == FileLoadState.SUCCESS )
											{
												CreateSavedOrderList();
											}
										});
								}
							});
						break;
					case ProjectListType.LocalProj:
						UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Local_Project_File_For_Order_Number,
							new string[] { orderNo },
							eventData =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									RemoveLocalProjList();
									FileManager.Instance.LocalProjectDelete(orderNo);
									FileManager.Instance.LocalProjectListFileLoadBytes(
										state =>
										{
											if ( state == FileLoadState.SUCCESS )
											{
												CreateLocalProjList();
											}
										});
								}
							});
						break;
					default:
						break;
				}

				return;
			}

			// 실행
			if ( isNotice == true )
			{
				// With isNotice the user confirms first, and the message names local projects by
				// fileName and others by order number. Without it the scene switch happens at
				// once.
				StringBuilder text = new StringBuilder();
				text.AppendLine(FileManager.Instance.GetLanguageData(91008));
				text.AppendLine();
				text.AppendFormat(FileManager.Instance.GetLanguageData(91009),
					listType == ProjectListType.LocalProj ? fileName : orderNo);
				text.AppendLine();
				text.AppendLine();
				text.AppendFormat("<color={0}>{1}</color>", "#ffa500ff",
					FileManager.Instance.GetLanguageData(90101));
				UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, text.ToString(),
					popupEvent =>
					{
						if ( popupEvent == PopupEvent.CONFIRM )
						{
							// SceneControl carries the list type and order number into the Project
							// scene; both are set before SceneChangeBegin so they are in place
							// when the switch starts.
							SceneControl.Instance.ProjectFileType = listType;
							SceneControl.Instance.ProjectOrderInfo = orderNo;
							SceneControl.Instance.SceneChangeBegin("Project");
						}
					});
			}
			else
			{
				SceneControl.Instance.ProjectFileType = listType;
				SceneControl.Instance.ProjectOrderInfo = orderNo;
				SceneControl.Instance.SceneChangeBegin("Project");
			}
		}

		/// <summary>
		/// Merges one page of server orders into serverOrderList by order number. An existing entry
		/// keeps its file name, dates and URLs and only has its header fields overwritten. A new
		/// entry starts with every file field empty, so the first attached-file reply always counts
		/// as newer. Returns on null or empty input and in offline mode.
		/// </summary>
		private void SetOrderListFileInfo(IEnumerable<OrderInfo> orderInfos)
		{
			if ( orderInfos == null || orderInfos.Count() <= 0 )
				return;

			if ( SceneControl.Instance.IsOffLineMode == true )
				return;

			using ( var enumerator = orderInfos.GetEnumerator() )
			{
				while ( enumerator.MoveNext() )
				{
					var info = enumerator.Current;

					if ( serverOrderList.TryGetValue(info.OrderNo, out var value) )
					{
						value.Identifier = info.Identifier;
						value.OrderNo = info.OrderNo;
						value.PTName = info.PatientName;
						value.OrderDate = info.OrderDate;
						value.OperationDate = info.SurgeryDate;
						value.CurrentState = info.StatusType;
						serverOrderList[info.OrderNo] = value;
					}
					else
					{
						OrderInfoValue orderInfo = new OrderInfoValue();
						orderInfo.Identifier = info.Identifier;
						orderInfo.OrderNo = info.OrderNo;
						orderInfo.PTName = info.PatientName;
						orderInfo.OrderDate = info.OrderDate;
						orderInfo.OperationDate = info.SurgeryDate;
						orderInfo.CurrentState = info.StatusType;
						orderInfo.FileName = string.Empty;
						orderInfo.projDate = string.Empty;
						orderInfo.projUrl = string.Empty;
						orderInfo.ctdDate = string.Empty;
						orderInfo.ctdUrl = string.Empty;
						orderInfo.smdDate = string.Empty;
						orderInfo.smdUrl = string.Empty;
						orderInfo.mpackUrl = string.Empty;
						serverOrderList.Add(info.OrderNo, orderInfo);						
					}
				}
			}
		}

		/// <summary>
		/// 해당 발주 번호에 대한 서비스 파일 목록을 갱신
		/// </summary>
		private void UpdateServerOrderList(string orderNo, bool isDiagnosis, IEnumerable<AttachedFile> files)
		{
			// Callback for GetAttachedFiles. Each file's kind is picked by substring, tested in
			// the order .proj, .ctd, .smd, .mpack, .txt; for the first three, only a strictly
			// newer CreateDate replaces the stored date and URL. An empty file list warns and
			// stops, while an unknown order number is logged per file and then reported by
			// SetAttachedFiles.
			if ( string.IsNullOrEmpty(orderNo) )
				return;

			if ( files == null || files.Count() <= 0 )
			{
				UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_File_Path_For_Project_Files, new string[] { orderNo + "." }, null);
				return;
			}

			long lastDate = 0;
			long compareDate = 0;
			using ( var enumerator = files.GetEnumerator() )
			{
				while ( enumerator.MoveNext() )
				{
					var file = enumerator.Current;

					if ( !serverOrderList.TryGetValue(orderNo, out OrderInfoValue value) )
					{
						UnityEngine.Debug.Log($"등록 안된 주문 번호 : [{orderNo}]");
						continue;
					}

					if ( file.Name.Contains(".proj") )
					{
						// FileName follows the last .proj file seen, whether or not its date wins.
						value.FileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
						// Dates are compared as numbers after '-', ' ' and ':' are stripped, so a
						// yyyy-MM-dd HH:mm:ss value becomes yyyyMMddHHmmss. Numeric order then
						// matches time order as long as both sides use that format. An empty
						// stored date counts as 0, so any dated file replaces it, and equal dates
						// keep the first file.
						lastDate    = string.IsNullOrEmpty(value.projDate)  ? 0 : ConvertUnitEX.LongParse(string.Concat(value.projDate.Split(new char[] { '-', ' ', ':' })));
						compareDate = string.IsNullOrEmpty(file.CreateDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(file.CreateDate.Split(new char[] { '-', ' ', ':' })));
						if ( lastDate < compareDate )
						{
							value.projDate = file.CreateDate;
							value.projUrl = file.AccessUrl;
						}
					}
					else if ( file.Name.Contains(".ctd") )
					{
						lastDate    = string.IsNullOrEmpty(value.ctdDate)   ? 0 : ConvertUnitEX.LongParse(string.Concat(value.ctdDate.Split(new char[] { '-', ' ', ':' })));
						compareDate = string.IsNullOrEmpty(file.CreateDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(file.CreateDate.Split(new char[] { '-', ' ', ':' })));
						if ( lastDate < compareDate )
						{
							value.ctdDate = file.CreateDate;
							value.ctdUrl = file.AccessUrl;
						}
					}
					else if ( file.Name.Contains(".smd") )
					{
						lastDate    = string.IsNullOrEmpty(value.smdDate)   ? 0 : ConvertUnitEX.LongParse(string.Concat(value.smdDate.Split(new char[] { '-', ' ', ':' })));
						compareDate = string.IsNullOrEmpty(file.CreateDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(file.CreateDate.Split(new char[] { '-', ' ', ':' })));
						if ( lastDate < compareDate )
						{
							value.smdDate = file.CreateDate;
							value.smdUrl = file.AccessUrl;
						}
					}
					else if ( file.Name.Contains(".mpack") )
					{
						// .proj 파일은 mpack에 포함 되어있음
						if ( isDiagnosis == true )
						{
							// For an order in the Diagnose state, the pack replaces the proj
							// entry. When it is newer than projDate, its date is copied to all
							// three dates, so the comparison in SetAttachedFiles treats the pack
							// as the newest source.
							value.FileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
							lastDate    = string.IsNullOrEmpty(value.projDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(value.projDate.Split(new char[] { '-', ' ', ':' })));
							compareDate = string.IsNullOrEmpty(file.CreateDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(file.CreateDate.Split(new char[] { '-', ' ', ':' })));
							if ( lastDate < compareDate )
							{
								value.projDate = file.CreateDate;
								value.ctdDate  = file.CreateDate;
								value.smdDate  = file.CreateDate;
								value.mpackUrl = file.AccessUrl;
							}
						}
						else
						{
							// Otherwise the pack URL is taken as is, whatever its date.
							value.mpackUrl = file.AccessUrl;
						}
					}
					else if ( file.Name.Contains(".txt") )
					{
						value.noteUrl = file.AccessUrl;
					}

					// The entry is stored back after each file, so the next file compares against
					// the updated dates.
					serverOrderList[orderNo] = value;
				}
			}

			// Decides between download and direct start once all files are merged.
			SetAttachedFiles(orderNo);
		}

		/// <summary>
		/// 주문 정보에 대한 서비스 파일 유무 체크
		/// </summary>
		private void SetAttachedFiles(string orderNo)
		{
			// Chooses the next step for a server order, which needs either a pack URL or both proj
			// and ctd URLs. The download popup opens if the order is not in projectList, or if any
			// of the three server dates is newer than the local one. Otherwise the local copy
			// starts directly. Example: an empty local ctdDate gives 0, so any dated server .ctd
			// triggers the download.
			if ( string.IsNullOrEmpty(orderNo) )
				return;

			if ( !serverOrderList.TryGetValue(orderNo, out OrderInfoValue serverInfo) )
			{
				UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Order_Number_on_Online_Order_List, new string[] { orderNo }, null);
				return;
			}

			if ( string.IsNullOrEmpty(serverInfo.mpackUrl) )
			{
				if ( string.IsNullOrEmpty(serverInfo.projUrl) || string.IsNullOrEmpty(serverInfo.ctdUrl) )
				{
					UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_File_Path_For_Project_Files, new string[] { orderNo }, null);
					return;
				}
			}

			if ( projectList.TryGetValue(orderNo, out OrderInfoValue projInfo) )
			{
				long serverProjInfo = string.IsNullOrEmpty(serverInfo.projDate) ? 0 : ConvertUnitEX.LongParse(string.Concat(serverInfo.projDate.Split(new char[] { '-', ' ', ':' })));
				long serverCtdInfo  = string.IsNullOrEmpty(serverInfo.ctdDate)  ? 0 : ConvertUnitEX.LongParse(string.Concat(serverInfo.ctdDate.Split(new char[] { '-', ' ', ':' })));
				long serverSmdInfo  = string.IsNullOrEmpty(serverInfo.smdDate)  ? 0 : ConvertUnitEX.LongParse(string.Concat(serverInfo.smdDate.Split(new char[] { '-', ' ', ':' })));

				long clientProjInfo = string.IsNullOrEmpty(projInfo.projDate)   ? 0 : ConvertUnitEX.LongParse(string.Concat(projInfo.projDate.Split(new char[] { '-', ' ', ':' })));
				long clientCtdInfo  = string.IsNullOrEmpty(projInfo.ctdDate)    ? 0 : ConvertUnitEX.LongParse(string.Concat(projInfo.ctdDate.Split(new char[] { '-', ' ', ':' })));
				long clientSmdInfo  = string.IsNullOrEmpty(projInfo.smdDate)    ? 0 : ConvertUnitEX.LongParse(string.Concat(projInfo.smdDate.Split(new char[] { '-', ' ', ':' })));

				if ( clientProjInfo < serverProjInfo || clientCtdInfo < serverCtdInfo || clientSmdInfo < serverSmdInfo )
				{
					// 서버에 최신 데이터가 존재함 다운로드 하겠습니까?
					OpenDownloadPopup(serverInfo);
				}
				else
				{
					StartProject(serverInfo.OrderNo, serverInfo.FileName, ProjectListType.Project);
				}
			}
			else
			{
				// 로컬에 파일이 존재 하지 않음으로 다운로드 팝업 노출
				OpenDownloadPopup(serverInfo);
			}
		}

		/// <summary>
		/// Requests user details and, on success, shows "name (ID)" in a panel sized to the text: a
		/// preferred text width of 200 makes the panel 246 by 36. A failed request leaves the panel
		/// as it was.
		/// </summary>
		private void SetUserInfo()
		{
			// 로그인(아이디 저장 됨)
			RalsaBexEX.GetUserInfo(
				(isSuccess) =>
				{
					if ( isSuccess )
					{
						// [이름 (ID)]
						StringBuilder userInfo = new StringBuilder();
						userInfo.Append(SceneControl.Instance.NickName);
						userInfo.AppendFormat(" ({0})", SceneControl.Instance.UserID);
						textUserMail.text = userInfo.ToString();

						// 이미지 크기는 앱 시작시 설정 해주면 된다.
						float width = this.UserInfoIconWidth + textUserMail.preferredWidth;
						panelUserInfo.GetComponent<RectTransform>().sizeDelta = new Vector2(width, this.UserInfoIconHeight);
						panelUserInfo.SetActive(true);
					}
				});
		}

		/// <summary>
		/// Fills the online tab from one server page. Empty results return before maxPage or the
		/// count label change, so both keep their previous values. orderCount is the total across
		/// all pages, e.g. 30 orders give maxPage 3 and a label of 30.
		/// </summary>
		private void SetPages(IEnumerable<OrderInfo> orders, int orderCount)
		{
			// 오프라인 : orders == null, orderCount == 0
			// 온라인 결과 없음 : 빈 리스트, orderCount == 0
			// 온라인 갯수 존재 함 : 값이 있음 리스트 O, orderCount > 0
			if ( orders == null || orders.Count() <= 0 || orderCount <= 0 )
				return;

			maxPage = Mathf.CeilToInt((float)orderCount / this.MaxListOnPage);

			// 서버 파일 정보 세팅
			SetOrderListFileInfo(orders);

			// 주문 정보
			CreateOnlineOrderList(orders);

			tapOnlineOrderList.textItemCount.text = orderCount.ToString();

			// The user info is also filled here while its panel is still hidden, covering the case
			// where Start did not show it.
			if ( panelUserInfo.activeInHierarchy == false )
			{
				// 로그인(아이디 저장 안됨)
				// 자동 로그인이 안됬으면, 이미 로그인창이 활성화 되어있음
				SetUserInfo();
			}
		}

		/// <summary>
		/// 목록 리프레쉬
		/// </summary>
		private void SetOrderListRefresh()
		{
			// prevPage 0 and currentPage 1 make SetOrderListPagePrev compute page 1 (1 - 1 is
			// clamped to 1) and, since 1 differs from 0, fetch it. Clearing serverOrderList drops
			// file data gathered from earlier pages.
			prevPage = 0;
			currentPage = 1;
			serverOrderList.Clear();
			SetOrderListPagePrev();
		}

		/// <summary>
		/// 이전 페이지
		/// </summary>
		private void SetOrderListPagePrev()
		{
			// Requests the previous page, clamped at 1; this is also the fetch path for every
			// refresh. A dead network shows a message and returns before the page or prevPage
			// change, and offline mode returns silently. From page 3 this requests page 2, while
			// on page 1 it stops because the result equals prevPage.
			if ( !NetworkEX.IsAlive() )
			{
				UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006));
				return;
			}

			if ( SceneControl.Instance.IsOffLineMode == true )
				return;

			currentPage = (currentPage - 1) <= 1 ? 1 : (currentPage - 1);

			if ( currentPage == prevPage )
				return;

			prevPage = currentPage;

			// 로그인 옵션이 활성화 되어있으면 특정 주문번호 데이터 긁어와서 보여줌
			if ( SceneControl.Instance.IsLoginWithSessionID == true )
			{
				// 진단 보는 메뉴 일 경우 비활성 시킴
				toggleOnlyDiagnose.gameObject.SetActive(false);

				// Session-ID login. An argument of the form -orderNo:<value> limits the list to
				// that single order, shown as a one-item page; without it, the normal paged
				// request is used. The only-diagnose toggle is hidden either way.
				string[] commandLineArgs = System.Environment.GetCommandLineArgs();
				if ( commandLineArgs == null && commandLineArgs.Length <= 0 )
					return;

				string orderNo = string.Empty;
				for ( int i = 0; i < commandLineArgs.Length; i++ )
				{
					if ( commandLineArgs[i].Contains("-orderNo") )
					{
						// Takes the part after the first ':'; when several arguments match, the
						// last non-empty one wins.
						string[] value = commandLineArgs[i].Split(':');
						if ( !string.IsNullOrEmpty(value[1]) )
						{
							orderNo = value[1];
						}
					}
				}

				if ( !string.IsNullOrEmpty(orderNo) )
				{
					RalsaBexEX.GetOrderInfo(orderNo,
						(info) =>
						{
							// A null reply keeps the current rows.
							if ( info == null )
								return;

							RemoveOnlineOrderList();
							List<OrderInfo> tmp = new List<OrderInfo>();
							tmp.Add(info);
							SetPages(tmp, 1);
						});
				}
				else
				{
					RalsaBexEX.GetOrderInfos(
						currentPage, MaxListOnPage, toggleOnlyDiagnose.isOn,
						(info, count) =>
						{
							// Rows are removed only when the reply arrives, so the old list stays
							// visible while waiting.
							RemoveOnlineOrderList();
							SetPages(info, count);
						});
				}
			}
			else
			{
				RalsaBexEX.GetOrderInfos(
					currentPage, MaxListOnPage, toggleOnlyDiagnose.isOn,
					(info, count) =>
					{
						RemoveOnlineOrderList();
						SetPages(info, count);
					});
			}
		}

		/// <summary>
		/// 다음 페이지
		/// </summary>
		private void SetOrderListPageNext()
		{
			// Requests the next page, clamped at maxPage, and passes SetPages straight in as the
			// callback without clearing rows. The new page is therefore appended below the current
			// rows, and its orders join serverOrderList. With maxPage 3 and page 3 already shown,
			// the result is 3 again and nothing is sent.
			if ( !NetworkEX.IsAlive() )
			{
				UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006));
				return;
			}

			if ( SceneControl.Instance.IsOffLineMode == true )
				return;

			currentPage = maxPage <= (currentPage + 1) ? maxPage : (currentPage + 1);

			if ( currentPage == prevPage )
				return;

			prevPage = currentPage;

			RalsaBexEX.GetOrderInfos(
				currentPage, MaxListOnPage, toggleOnlyDiagnose.isOn, SetPages);
		}

		/// <summary>
		/// 해당 주문 번호의 상태 타입
		/// </summary>
		private int GetOrderStateIndex(OrderStatusType type)
		{
			// Maps a status to the text index that LanguageChanger.SetIndex uses for the row's
			// state label; unlisted values give -1.
			int returnValue = -1; // 주문 - 설계 라벨에 사용, GetTextData(int number) 정리된 자료구조 확인

			switch ( type )
			{
				case OrderStatusType.Order:       returnValue = 22001; break;
				case OrderStatusType.Model:       returnValue = 22002; break;
				case OrderStatusType.R2Tray:      returnValue = 22015; break;
				case OrderStatusType.Custom:      returnValue = 22016; break;
				case OrderStatusType.CT:          returnValue = 22003; break;
				case OrderStatusType.Scan:        returnValue = 22004; break;
				case OrderStatusType.Waxup:       returnValue = 22005; break;
				case OrderStatusType.Diagnose:    returnValue = 22006; break;
				case OrderStatusType.Confirm:     returnValue = 22007; break;
				case OrderStatusType.Report:      returnValue = 22009; break;
				case OrderStatusType.Orderfix:    returnValue = 22010; break;
				case OrderStatusType.Design:      returnValue = 22011; break;
				case OrderStatusType.Production:  returnValue = 22012; break;
				case OrderStatusType.Deilvery:    returnValue = 22013; break;
				case OrderStatusType.Complete:    returnValue = 22014; break;
				case OrderStatusType.Merging:     returnValue = 22017; break;
				case OrderStatusType.Rework:      returnValue = 22008; break;
				default:
					returnValue = -1;
					break;
			}

			return returnValue;
		}

		#region Event

		/// <summary>
		/// 버튼
		/// </summary>
		private void OnClickButton(Button btnObject)
		{
			// Every top-bar click plays the click sound first and then dispatches on the button's
			// GameObject name; unknown names do nothing after the sound.
			SoundManager.Instance.PlayOneShotClick();

			switch ( btnObject.name )
			{
				case "btnOption":
					// Raised before opening so focus changes while the menu is up do not refresh
					// the list; the close callback lowers it again as its last step.
					isOpenOptionMenu = true;
					OptionControl.Instance.OptionMenuOpen(
						() =>
						{
							// 옵션창에서 풀모드 체크후 닫기하면 혹시몰라 다시 세팅해준다.
							System.Array.Find<Button>(buttons, x => { return string.Equals(x.name, "btnQuit"); })?.gameObject.SetActive(OptionControl.Instance.IsFullscreen);
							System.Array.Find<Button>(buttons, x => { return string.Equals(x.name, "btnMinimize"); })?.gameObject.SetActive(OptionControl.Instance.IsFullscreen);

							// 옵션창에 대한 변경 처리
							RemoveSavedOrderList();
							// On close, the saved and local rows are cleared and rebuilt after
							// their list files reload; if a reload does not report SUCCESS, that
							// tab stays empty.
							FileManager.Instance.SavedProjectListFileLoadBytes(state =>	{ if ( state == FileLoadState.SUCCESS ) CreateSavedOrderList(); });

							RemoveLocalProjList();
							FileManager.Instance.LocalProjectListFileLoadBytes(state => { if ( state == FileLoadState.SUCCESS ) CreateLocalProjList(); });

							// 로그인 창에서 로그인 성공 했지만 옵션↔로그인화면 전환을 하는 경우 방어
							if ( SceneControl.Instance.IsLogin )
							{
								// Logged in: reload the project list, then refresh the online
								// list. Not logged in and not offline: go to the Login scene.
								FileManager.Instance.ProjectListFileLoadBytes(state => { if ( state == FileLoadState.SUCCESS ) SetOrderListRefresh(); });
							}
							else
							{
								if ( SceneControl.Instance.IsOffLineMode == false )
								{
									//로그인창 호출
									SceneControl.Instance.SceneChangeBegin("Login");
								}
							}

							isOpenOptionMenu = false;
						});
					break;
				case "btnVersion":
					UIPopupManager.Instance.HistoryOpen();
					break;
				case "btnLocalProjectLoad":
					// The file loader's callback rebuilds the local list after an import.
					this.FileLoaderInstance.Open(ProjectListType.LocalProj,
						() =>
						{
							RemoveLocalProjList();
							CreateLocalProjList();
						});
					break;
				case "btnMinimize":
					WindowsController.Minimize();
					break;
				case "btnQuit":
					string  message = FileManager.Instance.GetLanguageData(99019);
					UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, message,
						eventData =>
						{
							if ( eventData == PopupEvent.CONFIRM )
							{
								SceneControl.Instance.IsQuitImmediate = true;
								Application.Quit();
							}
						});
					break;
			}
		}

		/// <summary>
		/// Handles the share and delete buttons inside saved and local rows; orderNumber is the
		/// row's GameObject name, which CreateScrollViewItem set to the entry's key. Share names
		/// come from FileName for saved entries and from PTName for local ones, with _SHR.proj or
		/// .mpack replacing the extension; a local entry named Case.proj is shared as
		/// Case_SHR.proj.
		/// </summary>
		private void OnClickListSubButtonEvent(Button item, string orderNumber)
		{
			if ( string.IsNullOrEmpty(orderNumber) )
				return;

			SoundManager.Instance.PlayOneShotClick();
			switch ( item.name )
			{
				// 임시 저장 목록
				case "btnSavedProjShare":
					if ( savedOrderList.TryGetValue(orderNumber, out OrderInfoValue savedProj) )
					{
						string projFileName =
							Path.GetFileNameWithoutExtension(savedProj.FileName) + "_SHR.proj";
						FileManager.Instance.ShareFile(orderNumber, projFileName);
					}

					break;
				case "btnSavedMPackShare":
					if ( savedOrderList.TryGetValue(orderNumber, out OrderInfoValue savedMPack) )
					{
						byte[] data = null;
						// The pack is written into data through the ref parameter and shared only
						// when that call returns true.
						if ( FileManager.Instance.GetMobilePackToBinary(orderNumber, ref data) )
						{
							string name = Path.GetFileNameWithoutExtension(savedMPack.FileName) + ".mpack";
							FileManager.Instance.ShareBinary(data, name);
						}
					}
					break;

				case "btnSavedProjDelete":
					StringBuilder saveDel = new StringBuilder();
					saveDel.AppendLine(FileManager.Instance.GetLanguageData(91017));
					saveDel.AppendLine();
					saveDel.AppendFormat(FileManager.Instance.GetLanguageData(91018), orderNumber);
					UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, saveDel.ToString(),
						(eventData) =>
						{
							if ( eventData == PopupEvent.CONFIRM )
							{
								// The rows are cleared before the delete. After the result popup
								// the list file is reloaded, and the rows are rebuilt only on
								// SUCCESS.
								RemoveSavedOrderList();
								FileManager.Instance.SavedProjectDelete(orderNumber);
								
								// The same builder is emptied and reused for the result message.
								saveDel.Remove(0, saveDel.Length);
								saveDel.AppendLine(FileManager.Instance.GetLanguageData(91017));
								saveDel.AppendLine();
								saveDel.AppendLine(FileManager.Instance.GetLanguageData(91033));
								UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK,
									saveDel.ToString());
								FileManager.Instance.SavedProjectListFileLoadBytes(
									state =>
									{
										if ( state == FileLoadState.SUCCESS )
										{
											CreateSavedOrderList();
										}
									});
							}
						});
					break;

				// 사용자 불러오기(공유) 목록
				case "btnLocalProjShare":
					if ( localProjectList.TryGetValue(orderNumber, out OrderInfoValue localProj) )
					{
						string localFileName =
							Path.GetFileNameWithoutExtension(localProj.PTName) + "_SHR.proj";
						FileManager.Instance.ShareFile(orderNumber, localFileName);
					}
					break;
				case "btnLocalMPackShare":
					if ( localProjectList.TryGetValue(orderNumber, out OrderInfoValue localMPack) )
					{
						byte[] data = null;
						if ( FileManager.Instance.GetMobilePackToBinary(orderNumber, ref data) )
						{
							string name = Path.GetFileNameWithoutExtension(localMPack.PTName) + ".mpack";
							FileManager.Instance.ShareBinary(data, name);
						}
					}
					break;
				case "btnLocalProjDelete":
					// Unlike the saved delete, the local delete looks the entry up first so the
					// prompt can name it by PTName; an unknown key shows nothing.
					if ( localProjectList.TryGetValue(orderNumber, out OrderInfoValue localInfo) )
					{
						StringBuilder localDel = new StringBuilder();
						localDel.AppendLine(FileManager.Instance.GetLanguageData(91017));
						localDel.AppendLine();
						localDel.AppendFormat(FileManager.Instance.GetLanguageData(91018), localInfo.PTName);
						UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, localDel.ToString(),
							(eventData) =>
							{
								if ( eventData == PopupEvent.CONFIRM )
								{
									RemoveLocalProjList();
									FileManager.Instance.LocalProjectDelete(orderNumber);

									localDel.Remove(0, localDel.Length);
									localDel.AppendLine(FileManager.Instance.GetLanguageData(91017));
									localDel.AppendLine();
									localDel.AppendLine(FileManager.Instance.GetLanguageData(91033));
									UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK,
										localDel.ToString());
									FileManager.Instance.LocalProjectListFileLoadBytes(
										state =>
										{
											if ( state == FileLoadState.SUCCESS )
											{
												CreateLocalProjList();
											}
										});
								}
							});
					}
					break;
			}
		}

		/// <summary>
		/// 탭
		/// </summary>
		private void OnChangeTapEvent(Toggle item)
		{
			// Shows exactly one panel, chosen by the toggle's name. Listeners call this on changes
			// in both directions without passing the value, so whichever toggle fires last decides
			// the visible panel.
			switch ( item.name )
			{
				case "toggleOnlineOrder":
					panelOnlineOrderList.SetActive(true);
					panelSavedOrderList.SetActive(false);
					panelLocalProjectList.SetActive(false);
					break;
				case "toggleSavedOrder":
					panelOnlineOrderList.SetActive(false);
					panelSavedOrderList.SetActive(true);
					panelLocalProjectList.SetActive(false);
					break;
				case "toggleLocalProject":
					panelOnlineOrderList.SetActive(false);
					panelSavedOrderList.SetActive(false);
					panelLocalProjectList.SetActive(true);
					break;
			}
		}

		#endregion // Event

		private void InitializeOptionButtons()
		{
			// The button is copied into a loop-local variable so each click lambda captures its
			// own button rather than the shared loop index.
			for ( int i = 0; i < buttons.Length; i++ )
			{
				Button button = buttons[i];

				EventTriggerEX.Add(button.gameObject, EventTriggerType.PointerClick, (eventData) =>
				{
					OnClickButton(button);
				});
			}
		}

		private void RemoveOptionButtons()
		{
			// Removes the click triggers added above; null slots are skipped.
			for ( int i = 0; i < buttons.Length; i++ )
			{
				Button button = buttons[i];
				if ( button != null )
				{
					EventTriggerEX.Remove(button.gameObject);
				}
			}
		}

		private void InitializeOrderPanel()
		{
			// Each listener passes its own toggle regardless of the new value, so the handlers run
			// on every change in either direction.
			tapOnlineOrderList.toggleTap.onValueChanged.AddListener((eventData) => { OnChangeTapEvent(tapOnlineOrderList.toggleTap); });
			tapSavedOrderList.toggleTap.onValueChanged.AddListener((eventData) => { OnChangeTapEvent(tapSavedOrderList.toggleTap); });
			tapLocalProjectList.toggleTap.onValueChanged.AddListener((eventData) => { OnChangeTapEvent(tapLocalProjectList.toggleTap); });

			toggleOnlyDiagnose.onValueChanged.AddListener((eventData) => { OnChangeOnlyDiagnoseToggle(toggleOnlyDiagnose); });
			// The scroll listener drives the pull-to-refresh and pull-for-next-page labels.
			scrollViewOrderList.onValueChanged.AddListener((eventData) => { OnChangeOnlineOrderList(scrollViewOrderList); });

			// Both pull labels start fully transparent, and only the local panel is visible until
			// Start picks the initial tab.
			textTopLabel.color = new Color(1f, 1f, 1f, 0f);
			textBotLabel.color = new Color(1f, 1f, 1f, 0f);
			panelOnlineOrderList.SetActive(false);
			panelSavedOrderList.SetActive(false);
			panelLocalProjectList.SetActive(true);
		}

		private void RemoveOrderPanel()
		{
			// Clears the tab and filter listeners added in InitializeOrderPanel.
			tapOnlineOrderList.toggleTap.onValueChanged.RemoveAllListeners();
			tapSavedOrderList.toggleTap.onValueChanged.RemoveAllListeners();
			tapLocalProjectList.toggleTap.onValueChanged.RemoveAllListeners();

			toggleOnlyDiagnose.onValueChanged.RemoveAllListeners();
		}

		/// <summary>
		/// ScrollView Item 생성
		/// </summary>
		private Toggle CreateScrollViewItem(RectTransform parentTransform, Toggle prefabItem, ref OrderInfoValue orderInfo, bool isOn)
		{
			// Instantiates a row, fills it from orderInfo and stacks it under parentTransform;
			// returns null when no prefab is set. The row's GameObject name becomes the order
			// number, which the click handlers later use as the key into the lists.
			if ( prefabItem == null )
				return null;

			Toggle item = UnityEngine.Object.Instantiate<Toggle>(prefabItem);

			// Rows join the parent's ToggleGroup if the parent has one.
			item.group = parentTransform.GetComponent<ToggleGroup>();
			item.name = orderInfo.OrderNo;
			item.isOn = isOn;

			// 항목별 뿌려주기
			foreach ( Text txt in item.GetComponentsInChildren<Text>() )
			{
				// Texts are filled by child name so one method serves all three prefabs; file rows
				// reuse PTName, OrderDate and OperationDate as file name, creation date and change
				// date.
				switch ( txt.name )
				{
					case "textID"           : txt.text = orderInfo.OrderNo; break;
					case "textName"         : txt.text = orderInfo.PTName; break;
					case "textOrderDate"    : txt.text = orderInfo.OrderDate; break;
					case "textSurgicalDate" : txt.text = orderInfo.OperationDate; break;

					case "textFileName"     : txt.text = orderInfo.PTName; break;
					case "textCreateDate"   : txt.text = orderInfo.OrderDate; break;
					case "textChangeDate"   : txt.text = orderInfo.OperationDate; break;

					case "textOrderState":
						int idx = GetOrderStateIndex(orderInfo.CurrentState);
						LanguageChanger lang = txt.GetComponent<LanguageChanger>();
						if ( lang != null )
						{
							lang.SetIndex(idx);
						}
						break;
				}
			}
			// 항목별 뿌려주기 끝

			// 이미지 업로드
			Image[] images = item.GetComponentsInChildren<Image>();

			// 로컬 파일 체크 - 있으면 "로컬", 없으면 "다운로드" 준비 상태
			bool isDownload = false;
			// The download icon is on only when the order is in projectList and CheckFileExist
			// finds its .proj file.
			if ( projectList.TryGetValue(orderInfo.OrderNo, out var value) )
			{
				isDownload = FileManager.Instance.CheckFileExist("PROJECT/", orderInfo.OrderNo, 
					orderInfo.OrderNo, ".proj");
			}

			for ( int i = 0; i < images.Length; i++ )
			{
				Image image = images[i];

				switch ( image.name )
				{
					case "ImgIsConfirm":
						// 주문번호에서 체크로 대체
						image.sprite = orderInfo.CurrentState == OrderStatusType.Confirm ? downloadStateSprites[0] : downloadStateSprites[1];
						break;

					case "ImgOrderState":
						// Rework always takes the last sprite. Otherwise the enum's numeric value
						// is the index, with 0 used when it is negative or past the array. With 6
						// sprites, state value 4 uses sprite 4 and value 9 uses sprite 0.
						int index = orderInfo.CurrentState == OrderStatusType.Rework ? (orderStateSprites.Length - 1) : (int)((int)orderInfo.CurrentState < 0 || orderStateSprites.Length <= (int)orderInfo.CurrentState ? 0 : orderInfo.CurrentState);
						image.sprite = orderStateSprites[index];// 주문번호 안에 값체크 &&주문상태
						break;

					case "ImgDownloadState":
						image.sprite = isDownload == true ? downloadStateSprites[0] : downloadStateSprites[1];
						break;

					case "ImgLocalState":
						// 진단 확정 리스트는 무조건 로컬 ON
						image.sprite = orderInfo.CurrentState == OrderStatusType.Confirm ? downloadStateSprites[0] : downloadStateSprites[1];
						break;
				}
			}

			// 버튼
			Button[] buttons = item.GetComponentsInChildren<Button>();
			for ( int i = 0; i < buttons.Length; i++ )
			{
				Button button = buttons[i];

				// Sub-button clicks read item.name at click time and pass it on as the row's order
				// number.
				EventTriggerEX.Add(button.gameObject, EventTriggerType.PointerClick, (eventData) =>
				{
					OnClickListSubButtonEvent(button, item.name);
				});
			}

			// 스크롤뷰 아이템 등록
			float height = ScrollRectItemHeight * parentTransform.childCount;
			RectTransform itemRectTrans = item.GetComponent<RectTransform>();
			itemRectTrans.SetParent(parentTransform.transform);
			itemRectTrans.localPosition = new Vector3(0, -height, 0);
			itemRectTrans.localScale = Vector3.one;

			// 스크롤뷰 사이즈 조정
			parentTransform.sizeDelta = new Vector2(0, ScrollRectItemHeight + height);

			return item;
		}

		/// <summary>
		/// ScrollView Item 전체 제거
		/// </summary>
		private void RemoveScrollViewItem(RectTransform parentTransform)
		{
			// Clears every row under parentTransform, removing toggle listeners and button
			// triggers before destroying each one.
			Transform recTrans = null;
			Toggle toggle = null;
			Button[] buttons = null;

			for ( int i = 0; i < parentTransform.childCount; i++ )
			{
				recTrans = parentTransform.GetChild(i);

				// Toggle 리스트 제거
				toggle = recTrans.GetComponent<Toggle>();
				if ( toggle != null )
				{
					toggle.onValueChanged.RemoveAllListeners();
				}

				// Button 이벤트 제거
				buttons = recTrans.GetComponentsInChildren<Button>();
				for ( int j = 0; j < buttons.Length; j++ )
				{
					EventTriggerEX.Remove(buttons[j].gameObject);
				}

				// Destroy takes effect at the end of the frame, so childCount does not shrink
				// inside this loop and each index still reaches the next row. DetachChildren after
				// the loop unparents them at once, so a rebuild in the same frame sees an empty
				// parent and stacks from y = 0.
				UnityEngine.Object.Destroy(recTrans.gameObject);

				// 스크롤뷰 사이즈 조정 
				parentTransform.sizeDelta = new Vector2(parentTransform.sizeDelta.x, 0);
			}

			// 연결된 게임오브젝트 제거
			parentTransform.DetachChildren();
		}

		private void SetVerticalScrollPosition(ScrollRect scrollRect, float position)
		{
			// Converts a pixel offset into a normalized vertical position where 1 is the top:
			// offset -126 in content 504 high gives 1 - 126 / 504 = 0.75.
			float y = (1 - (Mathf.Abs(position) / scrollRect.content.sizeDelta.y));
			scrollRect.verticalNormalizedPosition = y;
		}

		private void SetImageToDownload(string orderNo, bool isDownloaded)
		{
			// Searches every image in the online list and updates the download icon whose direct
			// parent carries the order number as its name; an icon nested deeper does not match.
			Image[] images = scrollViewOrderList.content.GetComponentsInChildren<Image>();

			foreach ( var info in images )
			{
				if ( string.Equals(info.transform.parent.name, orderNo) && info.name == "ImgDownloadState" )
				{
					info.sprite = isDownloaded ? downloadStateSprites[0] : downloadStateSprites[1];
				}
			}
		}

		private void OpenDownloadPopup(OrderInfoValue orderinfo)
		{
			// Builds a confirmation message from language entries, with two parts tinted orange,
			// and runs ExecuteDownload for this order only on confirm.
			StringBuilder text = new StringBuilder();
			text.AppendLine(FileManager.Instance.GetLanguageData(91010));
			text.AppendLine();
			text.AppendLine(FileManager.Instance.GetLanguageData(91011));
			text.AppendLine(FileManager.Instance.GetLanguageData(91030));
			text.AppendLine();
			text.AppendFormat("<color={0}>{1}</color>", "#ffa500ff",
				FileManager.Instance.GetLanguageData(91050));
			text.AppendLine();
			text.AppendLine();
			text.AppendFormat("<color={0}>{1}</color>", "#ffa500ff",
				FileManager.Instance.GetLanguageData(90101));
			UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL, text.ToString(),
				(popupEvent) =>
				{
					if ( popupEvent == PopupEvent.CONFIRM )
					{
						ExecuteDownload(orderinfo);
					}
				});
		}

		#region Listener for ON/OFF 

		/// <summary>
		/// 발주 목록 - 온라인 OrderInfo 파일 정보 요청, 타 목록은 즉시 실행 
		/// </summary>
		private void OnChangeOrderListToggle(Toggle item)
		{
			// Only the switch-on is handled. The toggle is switched straight back off, which calls
			// this handler again with isOn false and does nothing, so the row can be chosen again
			// later; the UI selection is cleared too.
			if ( item.isOn ) // Off는 체크할 필요가 없음
			{
				EventSystem.current.SetSelectedGameObject(null);
				item.isOn = false;

				// 네트워크 상태 등록
				if ( !NetworkEX.IsAlive() )
				{
					UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(99006));
					return;
				}

				// 서버 파일 정보 있는지 체크
				if ( !serverOrderList.TryGetValue(item.name, out OrderInfoValue orderInfo) )
				{
					UnityEngine.Debug.Log("주문 목록에 없는 주문번호 실행 요청.");
					UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Order_Number_on_Online_Order_List, new string[] { item.name }, null);
					return;
				}

				// Orders before the Diagnose stage only get a message. The test compares enum
				// values, so it depends on their numeric order.
				if ( (int)orderInfo.CurrentState < (int)OrderStatusType.Diagnose )
				{
					// 진단 단계 전이므로 진단정보가 없다.
					StringBuilder text = new StringBuilder();
					text.AppendLine(FileManager.Instance.GetLanguageData(91008));
					text.AppendLine();
					text.AppendLine(FileManager.Instance.GetLanguageData(91058));
					UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, text.ToString());
					return;
				}

				// 서버에 요청하여 서비스 파일 정보 요청
				var isDiagnose = orderInfo.CurrentState == OrderStatusType.Diagnose;
				// Only the Diagnose state itself sets isDiagnose, which makes
				// UpdateServerOrderList treat a .mpack as the project source; later states pass
				// false.
				RalsaBexEX.GetAttachedFiles(item.name, isDiagnose, UpdateServerOrderList);
			}
		}

		/// <summary>
		/// 임시 저장 목록
		/// </summary>
		private void OnChangeSaveListToggle(Toggle item)
		{
			// The order number doubles as fileName here. An entry missing from savedOrderList
			// returns before the toggle is reset, leaving the row selected.
			if ( item.isOn )
			{
				if ( !savedOrderList.ContainsKey(item.name) )
					return;

				item.isOn = false;
				StartProject(item.name, item.name, ProjectListType.SavedProj);
			}
		}

		/// <summary>
		/// 사용자 불러오기(공유) 목록
		/// </summary>
		private void OnChangeLocalListToggle(Toggle item)
		{
			if ( item.isOn )
			{
				// Local entries are opened under their PTName, the same value the row and the
				// notice show.
				if ( !localProjectList.TryGetValue(item.name, out OrderInfoValue localInfo) )
					return;

				item.isOn = false;
				StartProject(item.name, localInfo.PTName, ProjectListType.LocalProj);
			}
		}

		/// <summary>
		/// 진단 이외 목록 보기 토글
		/// </summary>
		private void OnChangeOnlyDiagnoseToggle(Toggle item)
		{
			// The filter is stored in SceneControl, which Start reads back, and the list then
			// reloads from page 1.
			SceneControl.Instance.IsOnlyDiagnose = item.isOn;
			SetOrderListRefresh();
		}

		/// <summary>
		/// 스크롤이 이벤트가 끝이 났는지 체크
		/// </summary>
		private bool IsDragEnd()
		{
			// True only in the frame the drag is released: on Android and iOS when the first touch
			// ends, elsewhere when the left mouse button goes up. The scroll listener calls it
			// only while a pull label is armed.
			bool end = false;
			if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
			{
				if ( 0 < Input.touchCount )
				{
					if ( Input.GetTouch(0).phase == TouchPhase.Ended )
					{
						end = true;
					}
				}
			}
			else
			{
				if ( Input.GetMouseButtonUp(0) )
				{
					end = true;
				}
			}

			return end;
		}

		private void OnChangeOnlineOrderList(ScrollRect item)
		{
			// Runs on every scroll change. topBlank is the content's anchored y, negative while
			// the content is pulled down past the top. botBlank is min(view, content) - max(view,
			// content) + y, the distance the content has moved past its bottom. Example: view 500,
			// content 504 (12 rows) and y 130 give 500 - 504 + 130 = 126, which arms the next-page
			// action.
			RectTransform itemPanel = item.content;
			RectTransform contentPanel = item.GetComponent<RectTransform>();

			// 스크롤 실제 위치
			float contentPos = itemPanel.anchoredPosition.y;

			// 리스트에서 사용되지 않고 있는 빈 여유공간(끌어올리기)
			float topBlank = contentPos; // 음수
			// 리스트의 빈 공간(끌어내리기)
			float botBlank = System.Math.Min(contentPanel.sizeDelta.y, itemPanel.sizeDelta.y) - System.Math.Max(contentPanel.sizeDelta.y, itemPanel.sizeDelta.y) + contentPos;

			// Top 
			if ( topBlank <= this.ScrollRectItemHeight * -3 ) // 스크롤을 끌어올릴수 있는 최대 여유 공간
			{
				// Pulled down at least 3 rows (-126): the label is shown at full strength, and
				// releasing triggers a refresh.
				textTopLabel.color = Color.yellow;
				textTopLabel.text = FileManager.Instance.GetLanguageData(21004); // 리프레시
				textTopLabel.transform.localScale = Vector3.one * 1.5f;

				if ( IsDragEnd() ) // 드래그 끝
				{
					SetOrderListRefresh();
				}
			}
			else if ( topBlank <= this.ScrollRectItemHeight * -0.5f )
			{
				// Between half a row (-21) and three rows, the label's alpha and scale both equal
				// |topBlank| / 100, so -60 gives 0.6.
				float fade = Mathf.Abs(topBlank) / 100f;
				textTopLabel.color = new Color(1f, 1f, 1f, fade);
				textTopLabel.text = FileManager.Instance.GetLanguageData(21003); // 밑으로 끌어내리면 리프레시
				textTopLabel.transform.localScale = Vector3.one * fade;
			}
			else
			{
				textTopLabel.color = new Color(1f, 1f, 1f, 0f);
				textTopLabel.text = string.Empty;
				textTopLabel.transform.localScale = Vector3.one;
			}

			// Bot
			if ( this.ScrollRectItemHeight * 3 <= botBlank ) // 스크롤을 끌어내릴수 있는 최대 여유 공간
			{
				// The bottom mirrors the top: at 126 or more, releasing loads the next page; from
				// 21 up, the label fades in as botBlank / 100.
				textBotLabel.color = Color.yellow;
				textBotLabel.text = FileManager.Instance.GetLanguageData(21006);
				textBotLabel.transform.localScale = Vector3.one * 1.5f;

				if ( IsDragEnd() ) // 드래그 끝
				{
					SetOrderListPageNext();
				}
			}
			else if ( this.ScrollRectItemHeight * 0.5f <= botBlank )
			{
				float fade = botBlank / 100f;
				textBotLabel.color = new Color(1f, 1f, 1f, fade);
				textBotLabel.text = FileManager.Instance.GetLanguageData(21005);
				textBotLabel.transform.localScale = Vector3.one * fade;
			}
			else
			{
				textBotLabel.color = new Color(1f, 1f, 1f, 0f);
				textBotLabel.text = string.Empty;
				textBotLabel.transform.localScale = Vector3.one;
			}
		}

		#endregion // Listener for ON/OFF

		/// <summary>
		/// 온라인 발주 정보 목록 생성
		/// </summary>
		public void CreateOnlineOrderList(IEnumerable<OrderInfo> orderInfos)
		{
			// Builds one unselected row per server order. These display values are separate from
			// serverOrderList, which the row's toggle handler looks up by name. Afterwards the
			// list scrolls to the top; orderInfos must not be null because it is enumerated
			// directly.
			using ( var enumerator = orderInfos.GetEnumerator() )
			{
				while ( enumerator.MoveNext() )
				{
					var info = enumerator.Current;
					OrderInfoValue orderInfo = new OrderInfoValue();
					orderInfo.Identifier = string.Empty; // 서버에서 Identifier 값을 모름
					orderInfo.OrderNo = info.OrderNo;
					orderInfo.PTName = info.PatientName;
					orderInfo.OrderDate = info.OrderDate;
					orderInfo.OperationDate = info.SurgeryDate;
					orderInfo.CurrentState = info.StatusType;
					orderInfo.FileName = string.Empty;
					orderInfo.projDate = string.Empty;
					orderInfo.projUrl = string.Empty;
					orderInfo.smdDate = string.Empty;
					orderInfo.smdUrl = string.Empty;
					orderInfo.ctdDate = string.Empty;
					orderInfo.ctdUrl = string.Empty;
					orderInfo.mpackUrl = string.Empty;

					Toggle item = CreateScrollViewItem(this.scrollViewOrderList.content, this.prefabOrderListItem,
						ref orderInfo, false);
					if ( item != null )
					{
						item.onValueChanged.AddListener(eventData => { OnChangeOrderListToggle(item); });
					}
				}
			}

			// 스크롤 맨 위로 이동
			scrollViewOrderList.verticalNormalizedPosition = 1f;
		}

		/// <summary>
		/// 온라인 발주 정보 목록 제거
		/// </summary>
		public void RemoveOnlineOrderList()
		{
			if ( scrollViewOrderList != null && scrollViewOrderList.content != null )
			{
				RemoveScrollViewItem(scrollViewOrderList.content);
			}
		}

		/// <summary>
		/// 임시 저장 발주 정보 목록 생성
		/// </summary>
		public void CreateSavedOrderList()
		{
			// 로그인옵션 활성시 목록 갱신하지 않음
			if ( SceneControl.Instance.IsLoginWithSessionID == true )
			{
				// In session-ID login mode the tab shows 0 and no rows are built, whatever is
				// stored.
				tapSavedOrderList.textItemCount.text = "0";
				return;
			}

			if ( savedOrderList == null || savedOrderList.Count <= 0 )
			{
				tapSavedOrderList.textItemCount.text = "0";
				return;
			}

			// 위 코드로 인해 값이 0 이상 존재함
			tapSavedOrderList.textItemCount.text = savedOrderList.Count.ToString();

			OrderInfoValue orderInfo;
			// Rows are built from the last dictionary value to the first, so the last enumerated
			// entry ends up at the top; ElementAt walks the values again on each step.
			for ( int i = savedOrderList.Count - 1; 0 <= i; i-- )
			{
				orderInfo = savedOrderList.Values.ElementAt(i);
				Toggle item = CreateScrollViewItem(this.scrollViewSavedList.content, this.prefabProjectListItem, ref orderInfo, false);
				if ( item != null )
				{					
					item.onValueChanged.AddListener(eventData => { OnChangeSaveListToggle(item); });
				}
			}
		}

		/// <summary>
		/// 임시 저장 발주 정보 목록 제거
		/// </summary>
		public void RemoveSavedOrderList()
		{
			if ( scrollViewSavedList != null && scrollViewSavedList.content != null )
			{
				RemoveScrollViewItem(scrollViewSavedList.content);
			}
		}

		/// <summary>
		/// 저장 프로젝트 목록 생성
		/// </summary>
		public void CreateLocalProjList()
		{
			// 로그인옵션 활성시 목록 갱신하지 않음
			if ( SceneControl.Instance.IsLoginWithSessionID == true )
			{
				tapLocalProjectList.textItemCount.text = "0";
				return;
			}

			if ( localProjectList == null || localProjectList.Count <= 0 )
			{
				tapLocalProjectList.textItemCount.text = "0";
				return;
			}

			// The count label shows the full dictionary size before any row is built.
			tapLocalProjectList.textItemCount.text = localProjectList.Count.ToString();

			OrderInfoValue orderInfo;
			// Same reverse order as the saved list, using the local-project prefab.
			for ( int i = localProjectList.Count - 1; 0 <= i; i-- )
			{
				orderInfo = localProjectList.Values.ElementAt(i);
				Toggle item = CreateScrollViewItem(this.scrollViewLocalList.content, this.prefabLocalProjListItem, ref orderInfo, false);
				if ( item != null )
				{
					item.onValueChanged.AddListener(eventData => { OnChangeLocalListToggle(item); });
				}
			}
		}

		/// <summary>
		/// 저장 프로젝트 목록 제거
		/// </summary>
		public void RemoveLocalProjList()
		{
			if ( scrollViewLocalList != null && scrollViewLocalList.content != null )
			{
				RemoveScrollViewItem(scrollViewLocalList.content);
			}
		}

		private void ExecuteDownload(OrderInfoValue orderinfo)
		{
			// Runs FileManager.FileDownloadAll as a coroutine with three callbacks:
			// DownloadProgress for progress, a completion handler, and one that raises
			// isWarningSA. Because the lambdas capture the local itself, the completion handler
			// sees a flag raised earlier in the download. The progress popup is closed for every
			// outcome.
			bool isWarningSA = false;
			StartCoroutine(
				FileManager.Instance.FileDownloadAll(orderinfo,
					DownloadProgress,
					eventType =>
					{
						UIPopupManager.Instance.DownloadClose();

						switch ( eventType )
						{
							case NetworkFileState.FAIL:
								UIPopupManager.Instance.WarningOpen(ErrorCode.File_Download_Fail, new string[] { orderinfo.OrderNo }, null);
								break;
							case NetworkFileState.FAIL_FILESAVE:
								UIPopupManager.Instance.WarningOpen(ErrorCode.File_Save_Fail, new string[] { orderinfo.OrderNo }, null);
								break;
							case NetworkFileState.FAIL_FILESIZE:
								UIPopupManager.Instance.WarningOpen(ErrorCode.File_Size_Error, new string[] { orderinfo.OrderNo }, null);
								break;
							case NetworkFileState.FAIL_NO_NETWORK:
								UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, FileManager.Instance.GetLanguageData(91049));
								break;
							case NetworkFileState.CANCEL:
								StringBuilder text = new StringBuilder();
								text.AppendLine(FileManager.Instance.GetLanguageData(91010));
								text.AppendLine();
								text.AppendLine(FileManager.Instance.GetLanguageData(91031));
								UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, text.ToString());
								break;
							case NetworkFileState.OK:
								// On success the row's icon turns on and the one-time URLs are
								// cleared. The order is then stored in projectList, replacing an
								// existing entry or added as a new copy, and the list is saved, so
								// the next SetAttachedFiles compares against these dates.
								SetImageToDownload(orderinfo.OrderNo, true);

								orderinfo.projUrl = string.Empty;
								orderinfo.ctdUrl = string.Empty;
								orderinfo.smdUrl = string.Empty;
								orderinfo.mpackUrl = string.Empty;
								orderinfo.noteUrl = string.Empty;

								if ( projectList.ContainsKey(orderinfo.OrderNo) )
								{
									projectList[orderinfo.OrderNo] = orderinfo;
								}
								else
								{
									OrderInfoValue instance = new OrderInfoValue();
									instance.SetValue(orderinfo);
									projectList.Add(orderinfo.OrderNo, instance);
								}

								FileManager.Instance.ProjectListSave();

								if ( isWarningSA)
								{
									StringBuilder message = new StringBuilder();
									message.AppendFormat("<color=\"orange\">{0}</color>\r\n", FileManager.Instance.GetLanguageData(90100));
									message.AppendLine();
									message.AppendLine(FileManager.Instance.GetLanguageData(90103));
									UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK,
										message.ToString(),
										(eventData) =>
										{
											if ( eventData == PopupEvent.CONFIRM )
											{
												// Opened with isNotice false because the user
												// already confirmed the download; when the warning
												// popup is shown, the start waits for its confirm.
												StartProject(orderinfo.OrderNo, orderinfo.FileName, ProjectListType.Project, false);
											}
										});
								}
								else
								{
									StartProject(orderinfo.OrderNo, orderinfo.FileName, ProjectListType.Project, false);
								}
								break;
							default:
								// Any other state is logged and reported as a download failure.
								UnityEngine.Debug.Log("알수 없는 NetworkFileState");
								UIPopupManager.Instance.WarningOpen(ErrorCode.File_Download_Fail, new string[] { orderinfo.OrderNo }, null);
								break;
						}
					},
					() =>
					{
						isWarningSA = true;
					}));
		}

		/// <summary>
		/// Opens the download popup on the first progress report if it is not already open, then
		/// passes progress as a percentage: 0.42 becomes 42.
		/// </summary>
		private void DownloadProgress(string text, float progress)
		{
			// 다운로드 팝업창 갱신
			if ( !UIPopupManager.Instance.IsDownloadOpened() )
			{
				StringBuilder message = new StringBuilder();
				message.AppendLine(FileManager.Instance.GetLanguageData(91010));
				UIPopupManager.Instance.DownloadOpen(message.ToString());
			}

			UIPopupManager.Instance.DownloadProgress(text, progress * 100f);
		}
	}
}
