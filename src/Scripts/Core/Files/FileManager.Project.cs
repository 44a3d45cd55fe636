/*
 * Keeps project data under the persistent "PROJECT/" folder in step with three in-memory order
 * lists: _projectList, _savedProjectList and _localProjectList. It rebuilds project XML so that
 * implant and anchor pin groups are rewritten as blocks after all other content. It saves project
 * and recovery files to PROJECT/<orderNo>/ and writes or reloads each list as a .lob XML file.
 * Delete methods change the folders, remove the dictionary entry and then rewrite the matching
 * .lob file, while load methods clear and refill a dictionary. Other methods append order notes,
 * copy files out through a save dialog, and back up the whole folder as a zip or a serialized
 * archive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using UnityEngine;
using SysaTix.Core.Zip;
using SysaTix.Core.Defines;
using SysaTix.Content.Popup;
using OBRANOR.Mobile.API.Lite.Services.Order;
using Crosstales.FB;

namespace SysaTix.Core.Files
{
	public partial class FileManager : MonoBehaviour
	{
		// 프로젝트 파일 임시 저장[불러오기 문자열로 변경 후 XmlDocument 형식으로 최종 변환]
		public XmlDocument GetXMLTempProjectFromByteProject(byte[] bytes)
		{
			// Null or empty input returns null before any XML work.
			if (bytes == null || bytes.Length <= 0)
				return null;

			XmlNode n = null;
			XmlNodeList nl = null;
			int highVer = 0;
			int midVer = 0;
			int lowVer = 0;
			StringBuilder sb_temp = new StringBuilder();
			// The four dictionaries collect the grouped entries read by the SetProject* helpers,
			// and the AddXXToXML calls below write them back.
			Dictionary<int, ProjectImplantData> dic_implant = new Dictionary<int, ProjectImplantData>();
			Dictionary<int, ProjectImplantData> dic_deleted_implant = new Dictionary<int, ProjectImplantData>();
			Dictionary<int, ProjectAnchorPinData> dic_anchorPin = new Dictionary<int, ProjectAnchorPinData>();
			Dictionary<int, ProjectAnchorPinData> dic_deleted_anchorPin = new Dictionary<int, ProjectAnchorPinData>();

			XmlDocument xmlDoc = null;
			try
			{
				// A null document, or one with no child nodes, is treated as unreadable.
				xmlDoc = XmlDocumentEX.LoadXmlDocument(bytes);
				if (xmlDoc == null || xmlDoc.HasChildNodes == false)
				{
					return null;
				}
				// Only the first "Project" node is read. If that node or any of its three version
				// attributes is missing, the null dereference throws, and the catch below returns
				// null.
				XmlNode xmlElement = xmlDoc.SelectNodes("Project").Item(0);
				highVer = ConvertUnitEX.IntParse(xmlElement.Attributes.GetNamedItem("HighVersion").Value);
				midVer = ConvertUnitEX.IntParse(xmlElement.Attributes.GetNamedItem("MidVersion").Value);
				lowVer = ConvertUnitEX.IntParse(xmlElement.Attributes.GetNamedItem("LowVersion").Value);

				XmlNodeList xmlChildNodes = xmlElement.ChildNodes;

				// Children named after the four groups go into their dictionaries. Every other
				// child is copied as raw OuterXml in its original order.
				for (int i = 0; i < xmlChildNodes.Count; i++)
				{
					n = xmlChildNodes[i];
					nl = n.ChildNodes;

					/// 임플란트 일괄 입력 정보
					if (string.Equals("ImplantDataGroup", n.Name))
						SetProjectImplant(dic_implant, nl, false);
					/// 삭제 임플란트 일괄 입력 정보
					else if (string.Equals("DeletedImplantDataGroup", n.Name))
						SetProjectDeletedImplant(dic_deleted_implant, nl, false);
					/// 앵커핀 일괄 입력 정보
					else if (string.Equals("AnchorPinDataGroup", n.Name))
						SetProjectAnchorPin(dic_anchorPin, nl, false);
					/// 삭제 앵커핀 일괄 입력 정보
					else if (string.Equals("DeletedAnchorPinDataGroup", n.Name))
						SetProjectDeletedAnchorPin(dic_deleted_anchorPin, nl, false);
					/// 나머지 파일 내용중 기존에 입력되어있지 않은 내용
					else
						sb_temp.Append(n.OuterXml);
				}
			}
			catch (Exception e)
			{
				// Any parse failure returns null. Environment.TickCount is the millisecond count
				// since system start and is logged only to tell log lines apart.
				Debug.Log("GetXMLTempProjectFromProjBytes - project load fail : " + Environment.TickCount + " / " + e.Message);
				return null;
			}

			// The output document is built fresh: an XML declaration, then a "Project" root
			// carrying the same three version numbers formatted with numberCulture.
			XmlDocument xmlDoc_t = new XmlDocument();
			try
			{
				XmlDeclaration xmldecl = xmlDoc_t.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
				xmlDoc_t.AppendChild(xmldecl);
				XmlElement root = xmlDoc_t.CreateElement("Project");
				root.SetAttribute("HighVersion", highVer.ToString(numberCulture));
				root.SetAttribute("MidVersion", midVer.ToString(numberCulture));
				root.SetAttribute("LowVersion", lowVer.ToString(numberCulture));
				/// 일괄적으로 넣는거에 대한 기존 내용들에 대해 넣어주기
				root.InnerXml = sb_temp.ToString();

				// The groups are appended after the preserved content in a fixed order: implants,
				// deleted implants, anchor pins, deleted anchor pins. Their original position in
				// the file is therefore not kept.
				AddImplantDataToXML(dic_implant, xmlDoc_t, root, true);
				AddDeletedImplantDataToXML(dic_deleted_implant, xmlDoc_t, root, true);
				AddAnchorPinDataToXML(dic_anchorPin, xmlDoc_t, root, true);
				AddDeletedAnchorPinDataToXML(dic_deleted_anchorPin, xmlDoc_t, root, true);

				// The root is attached last, so the declaration stays the document's first child.
				xmlDoc_t.AppendChild(root);
			}
			catch (Exception e)
			{
				Debug.Log("GetXMLTempProjectFromProjBytes - project change fail : " + Environment.TickCount + " / " + e.Message);
				return null;
			}

			// The dictionaries are cleared only on the success path; both failure paths return
			// before this.
			dic_implant.Clear();
			dic_deleted_implant.Clear();
			dic_anchorPin.Clear();
			dic_deleted_anchorPin.Clear();

			dic_implant = null;
			dic_deleted_implant = null;
			dic_anchorPin = null;
			dic_deleted_anchorPin = null;
			sb_temp = null;

			return xmlDoc_t;
		}

		// 프로젝트 파일 저장
		public bool ProjectFileSave(string orderNo, string fileName)
		{
			// Returns false without writing when _projOtherStrings is empty or either name is null
			// or empty.
			if (_projOtherStrings.Length <= 0 || string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
				return false;

			// GetXMLProject runs outside the try, so an exception from it reaches the caller
			// instead of returning false.
			XmlDocument xmlDoc = GetXMLProject(true);
			try
			{
				StringBuilder strPath = new StringBuilder();
				strPath.Append(FilePath.GetPersistentPath());
				strPath.Append("PROJECT/");

				// Each folder level is created if missing. For example, orderNo "A1" and fileName
				// "A1" give <persistent>PROJECT/A1/A1.troj.
				if (!Directory.Exists(strPath.ToString()))
					Directory.CreateDirectory(strPath.ToString());

				strPath.Append(orderNo);	// "PROJECT/" + order number
				strPath.Append("/");

				if (!Directory.Exists(strPath.ToString()))
					Directory.CreateDirectory(strPath.ToString());

				strPath.Append(fileName);	// "PROJECT/" + order number + "/" + file name
				strPath.Append(".troj");

				// Save overwrites any existing file of the same name. Any I/O error is logged and
				// reported as false.
				xmlDoc.Save(strPath.ToString());
			}
			catch (Exception e)
			{
				Debug.Log("project save fail : " + Environment.TickCount + " / " + e.Message);
				return false;
			}

			return true;
		}

		// 다운로드 시 프로젝트 파일 저장
		public bool ProjectFileSave(byte[] xmlBytes, string fullpath)
		{
			if (xmlBytes == null || xmlBytes.Length <= 0 || string.IsNullOrEmpty(fullpath))
				return false;

			// If the bytes do not load, the null document makes the overload below return false.
			XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
			
			return ProjectFileSave(xmlDoc, fullpath);
		}

		// 다운로드 시 프로젝트 파일 저장
		public bool ProjectFileSave(XmlDocument xmlDoc, string fullpath)
		{
			// The caller's document is emptied with RemoveAll after a successful save, so it
			// cannot be reused afterwards. On a failed save FileAssetInitialize is called before
			// returning false.
			if (xmlDoc == null || string.IsNullOrEmpty(fullpath))
				return false;

			try
			{
				xmlDoc.Save(fullpath);

				xmlDoc.RemoveAll();
				xmlDoc = null;
			}
			catch (Exception e)
			{
				Debug.Log("download project save fail : " + Environment.TickCount + " / " + e.Message);
				FileAssetInitialize();
				return false;
			}

			return true;
		}

		// 프로젝트 리스트 저장
		private bool ProjectListSave(ProjectListType listType)
		{
			// Builds a "ProjectFiles" document with one "Info" element per entry of the selected
			// dictionary.
			XmlDocument xmlDoc = new XmlDocument();
			XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
			xmlDoc.AppendChild(xmldecl);
			XmlElement root = xmlDoc.CreateElement("ProjectFiles");

			OrderInfoValue info;
			Dictionary<string, OrderInfoValue> dic_tempProj = null;
			// An unrecognized list type returns false before anything is written.
			switch (listType)
			{
				case ProjectListType.Project:
					dic_tempProj = _projectList;
					break;

				case ProjectListType.SavedProj:
					dic_tempProj = _savedProjectList;
					break;

				case ProjectListType.LocalProj:
					dic_tempProj = _localProjectList;
					break;

				default:
					return false;
			}

			Dictionary<string, OrderInfoValue>.Enumerator pEnum = dic_tempProj.GetEnumerator();
			while (pEnum.MoveNext())
			{
				info = pEnum.Current.Value;

				/// Project List 는 물리적 파일이 있는 것만 넣기
				if (listType != ProjectListType.Project || CheckFileExist("PROJECT/", info.OrderNo, info.OrderNo, ".proj"))
				{
					// For the Project list, an entry is written only when CheckFileExist, given
					// the order number as both folder and file name with ".proj", finds the file.
					// Saved and local lists write every entry.
					XmlElement item = xmlDoc.CreateElement("Info");
					item.SetAttribute("id", info.Identifier);
					item.SetAttribute("number", info.OrderNo);
					item.SetAttribute("name", info.PTName);
					item.SetAttribute("order", info.OrderDate);
					item.SetAttribute("operation", info.OperationDate);
					// The state is stored as the enum's integer value, and IsProjectListParsing
					// casts it back.
					item.SetAttribute("state", ((int)info.CurrentState).ToString());
					item.SetAttribute("fileName", info.FileName);

					// The URL fields are not stored, so reloaded entries get empty URLs.
					item.SetAttribute("projDate", info.projDate);
					item.SetAttribute("ctdDate", info.ctdDate);
					item.SetAttribute("smdDate", info.smdDate);

					root.AppendChild(item);
				}
			}

			xmlDoc.AppendChild(root);

			try
			{
				StringBuilder strPath = new StringBuilder();
				strPath.Append(FilePath.GetPersistentPath());
				strPath.Append("PROJECT/");

				if (!Directory.Exists(strPath.ToString()))
					Directory.CreateDirectory(strPath.ToString());

				// The builder is reset after making sure PROJECT/ exists, then rebuilt with the
				// list's file name: _ProjectList.lob, _TempProjectList.lob or
				// _LocalProjectList.lob.
				strPath.Remove(0, strPath.Length);
				strPath.Append(FilePath.GetPersistentPath());

				switch (listType)
				{
					case ProjectListType.Project:
						strPath.Append("PROJECT/_ProjectList.lob");
						break;

					case ProjectListType.SavedProj:
						strPath.Append("PROJECT/_TempProjectList.lob");
						break;
					case ProjectListType.LocalProj:
						strPath.Append("PROJECT/_LocalProjectList.lob");
						break;
					default:
						return false;
				}

				// The whole list file is overwritten on every save.
				xmlDoc.Save(strPath.ToString());
			}
			catch (Exception e)
			{
				Debug.Log("project list save fail : " + Environment.TickCount + " / " + e.Message);
				return false;
			}

			return true;
		}
		/// <summary>
		/// These three wrappers select the list type. Each call rewrites the corresponding .lob
		/// file from its dictionary.
		/// </summary>
		public bool ProjectListSave()
		{
			return ProjectListSave(ProjectListType.Project);
		}
		public bool SavedProjectListSave()
		{
			return ProjectListSave(ProjectListType.SavedProj);
		}
		public bool LocalProjectListSave()
		{
			return ProjectListSave(ProjectListType.LocalProj);
		}

		// 프로젝트 리스트 불러오기(바이트로 받아옴)
		public void ProjectListFileLoadBytes(Action<FileLoadState> call)
		{
			// When the list file is missing, it is first written from the current dictionary, so a
			// first run reads back a valid file instead of failing.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/_ProjectList.lob");

			if (!File.Exists(strPath.ToString()))
			{
				ProjectListSave();
			}

			bool isSuccess = false;
			try
			{
				byte[] data = File.ReadAllBytes(strPath.ToString());
				// IsProjectListParsing replaces the contents of _projectList. The callback always
				// runs once with success or failure, and Resources.UnloadUnusedAssets runs
				// afterwards.
				isSuccess = IsProjectListParsing(data, ProjectListType.Project);
			}
			catch (Exception e)
			{
				Debug.Log("ProjectListFileLoadBytes fail ! : " + e.Message);
			}

			if (call != null)
				call(isSuccess ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);

			Resources.UnloadUnusedAssets();

		}

		// 프로젝트 리스트 불러오기(바이트로 받아옴)
		public void SavedProjectListFileLoadBytes(Action<FileLoadState> call)
		{
			// Same flow as ProjectListFileLoadBytes, for _savedProjectList and
			// _TempProjectList.lob.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/_TempProjectList.lob");

			if (!File.Exists(strPath.ToString()))
			{
				SavedProjectListSave();
			}

			bool isSuccess = false;
			try
			{
				byte[] data = File.ReadAllBytes(strPath.ToString());
				isSuccess = IsProjectListParsing(data, ProjectListType.SavedProj);
			}
			catch (Exception e)
			{
				Debug.Log("SavedProjectListFileLoadBytes fail ! : " + e.Message);
			}

			if (call != null)
				call(isSuccess ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);

			Resources.UnloadUnusedAssets();

		}

		// 프로젝트 리스트 불러오기(바이트로 받아옴)
		public void LocalProjectListFileLoadBytes(Action<FileLoadState> call)
		{
			// Same flow again, for _localProjectList and _LocalProjectList.lob.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/_LocalProjectList.lob");

			if (!File.Exists(strPath.ToString()))
			{
				LocalProjectListSave();
			}

			bool isSuccess = false;
			try
			{
				byte[] data = File.ReadAllBytes(strPath.ToString());
				isSuccess = IsProjectListParsing(data, ProjectListType.LocalProj);
			}
			catch (Exception e)
			{
				Debug.Log("LocalProjectListFileLoadBytes fail ! : " + e.Message);
			}

			if (call != null)
				call(isSuccess ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);

			Resources.UnloadUnusedAssets();
		}

		// 프로젝트 리스트 분석
		private bool IsProjectListParsing(byte[] xmlBytes, ProjectListType listType)
		{
			// Empty input returns false and leaves the dictionary untouched.
			if (xmlBytes == null || xmlBytes.Length <= 0)
				return false;

			XmlNodeList nList = null;
			XmlNode node = null;
			Dictionary<string, OrderInfoValue> dic_tempProj = null;
			switch (listType)
			{
				case ProjectListType.Project:
					dic_tempProj = _projectList;
					break;

				case ProjectListType.SavedProj:
					dic_tempProj = _savedProjectList;
					break;

				case ProjectListType.LocalProj:
					dic_tempProj = _localProjectList;
					break;

				default:
					return false;
			}
			// The dictionary is cleared before parsing. A failure later in this method leaves it
			// empty or holding only the entries added before the error.
			dic_tempProj.Clear();

			try
			{
				XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
				if (xmlDoc == null || xmlDoc.HasChildNodes == false)
					return false;

				// Only the first "ProjectFiles" node is read, and children not named "Info" are
				// skipped.
				nList = xmlDoc.SelectNodes("ProjectFiles").Item(0).ChildNodes;

				for (int i = 0; i < nList.Count; i++)
				{
					node = nList[i];

					if (String.Equals("Info", node.Name))
					{
						// Every attribute is required. One missing attribute throws and aborts the
						// whole load with false. URL fields start empty.
						OrderInfoValue info = new OrderInfoValue()
						{
							Identifier = node.Attributes.GetNamedItem("id").Value,
							OrderNo = node.Attributes.GetNamedItem("number").Value,
							PTName = node.Attributes.GetNamedItem("name").Value,
							OrderDate = node.Attributes.GetNamedItem("order").Value,
							OperationDate = node.Attributes.GetNamedItem("operation").Value,
							CurrentState = (OrderStatusType)ConvertUnitEX.IntParse(node.Attributes.GetNamedItem("state").Value),
							FileName = node.Attributes.GetNamedItem("fileName").Value,
							projDate = node.Attributes.GetNamedItem("projDate").Value,
							ctdDate = node.Attributes.GetNamedItem("ctdDate").Value,
							smdDate = node.Attributes.GetNamedItem("smdDate").Value,
							projUrl = string.Empty,
							ctdUrl = string.Empty,
							smdUrl = string.Empty,
							mpackUrl = string.Empty,
						};

						// Dictionary.Add throws on a repeated order number, which also fails the
						// whole load.
						dic_tempProj.Add(info.OrderNo, info);
					}
				}

			}
			catch (Exception e)
			{
				Debug.Log("project file list load fail : " + Environment.TickCount + " / " + e.Message);
				return false;
			}

			return true;
		}

		// 프로젝트 삭제
		public void ProjectDelete(string orderNo)
		{
			// Null or empty order numbers are logged and ignored.
			if (string.IsNullOrEmpty(orderNo))
			{
				Debug.Log("Order number is null or empty!!");
				return;
			}

			// Nothing happens unless the order is in _projectList, and exceptions from the file
			// deletes are not caught here.
			if (_projectList.ContainsKey(orderNo))
			{
				StringBuilder strPath = new StringBuilder();
				strPath.Remove(0, strPath.Length);
				strPath.Append(FilePath.GetPersistentPath());
				strPath.Append("PROJECT/");
				strPath.Append(orderNo);
				strPath.Append("/");

				DirectoryInfo di = new DirectoryInfo(strPath.ToString());
				// If the order also has a recovery entry in _savedProjectList, only the *.proj
				// files are removed so the .troj files survive. Otherwise the folder is deleted
				// recursively.
				if (di.Exists)
				{
					// 완전 로컬에 프로젝트 파일이 없는 경우만 폴더 삭제 아닐 경우 프로젝트 파일만 삭제
					if (!_savedProjectList.ContainsKey(orderNo))
						di.Delete(true);
					else
					{
						FileInfo[] files = di.GetFiles("*.proj");
						foreach (FileInfo file in files)
							file.Delete();
					}
				}

				// The entry is removed and the list file is rewritten for every single deletion.
				_projectList.Remove(orderNo);
				ProjectListSave();
			}

		}

		/// 삭제된 오더의 경우 온라인상에서는 주문취소 되었기 때문에 로컬에서도 삭제되게끔
		public void ProjectsDeleteNotExistOnOnlineList(List<string> onlineOrderNums)
		{
			// A null or empty online list returns at once, so an empty server reply never wipes
			// local projects.
			if (onlineOrderNums == null || onlineOrderNums.Count <= 0)
				return;
			List<string> deletedOrders = new List<string>();
			// Missing order numbers are collected first because removing keys while enumerating
			// the dictionary would invalidate the enumerator.
			Dictionary<string, OrderInfoValue>.Enumerator pEnum = _projectList.GetEnumerator();
			while (pEnum.MoveNext())
			{
				string key = pEnum.Current.Key;
				if (!onlineOrderNums.Contains(key))
					deletedOrders.Add(key);
			}
			List<string>.Enumerator listEnum = deletedOrders.GetEnumerator();
			while (listEnum.MoveNext())
			{
				string orderNo = listEnum.Current;
				StringBuilder strPath = new StringBuilder();
				strPath.Remove(0, strPath.Length);
				strPath.Append(FilePath.GetPersistentPath());
				strPath.Append("PROJECT/");
				strPath.Append(orderNo);
				strPath.Append("/");

				DirectoryInfo di = new DirectoryInfo(strPath.ToString());
				// The folder rule matches ProjectDelete: keep .troj files when a recovery entry
				// exists, otherwise delete the whole folder.
				if (di.Exists)
				{
					// 완전 로컬에 프로젝트 파일이 없는 경우만 폴더 삭제 아닐 경우 프로젝트 파일만 삭제
					if (!_savedProjectList.ContainsKey(orderNo))
						di.Delete(true);
					else
					{
						FileInfo[] files = di.GetFiles("*.proj");
						foreach (FileInfo file in files)
							file.Delete();
					}
				}
				_projectList.Remove(orderNo);
			}
			deletedOrders.Clear();
			// The list file is written once after all removals, not once per order.
			ProjectListSave();
		}

		// 로컬 프로젝트 중 지워야 할 프로젝트가 있다면...
		public void ProjectDeleteAll()
		{
			// Keys are copied first because ProjectDelete removes entries from _projectList. Each
			// call also rewrites the list file.
			string[] keys = new string[_projectList.Count];
			_projectList.Keys.CopyTo(keys, 0);

			for (int i = 0; i < keys.Length; i++)
				ProjectDelete(keys[i]);
		}

		// 복구 프로젝트 삭제
		public void SavedProjectDelete(string orderNo)
		{
			if (string.IsNullOrEmpty(orderNo))
			{
				Debug.Log("Order number is null or empty!!");
				return;
			}

			// The folder is handled even when the order is not in _savedProjectList. Only the list
			// update below depends on that entry.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/");
			strPath.Append(orderNo);
			strPath.Append("/");

			DirectoryInfo di = new DirectoryInfo(strPath.ToString());
			if (di.Exists)
			{
				// 완전 로컬에 프로젝트 파일이 없는 경우만 폴더 삭제 아닐 경우 프로젝트 복구본 파일만 삭제
				FileInfo[] fis = di.GetFiles("*.proj");
				// With no .proj file left, the whole folder goes; otherwise only the *.troj
				// recovery files are deleted.
				if (fis == null || fis.Length == 0)
					di.Delete(true);
				else
				{
					FileInfo[] files = di.GetFiles("*.troj");
					foreach (FileInfo file in files)
						file.Delete();
				}
			}
			// The list file is rewritten only when an entry was actually removed.
			if (_savedProjectList.ContainsKey(orderNo))
			{
				_savedProjectList.Remove(orderNo);
				SavedProjectListSave();
			}
		}

		// 로컬 프로젝트 중 지워야 할 프로젝트(복구)가 있다면...
		public void SavedProjectDeleteAll()
		{
			// Keys are copied because SavedProjectDelete removes entries during the loop.
			string[] keys = new string[_savedProjectList.Count];
			_savedProjectList.Keys.CopyTo(keys, 0);

			for (int i = 0; i < keys.Length; i++)
				SavedProjectDelete(keys[i]);
		}

		// 프로젝트 삭제
		public void LocalProjectDelete(string orderNo)
		{
			if (string.IsNullOrEmpty(orderNo))
			{
				Debug.Log("Order number is null or empty!!");
				return;
			}

			// Unlike the other deletes, the whole order folder is removed whatever it holds,
			// without checking the other two lists.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/");
			strPath.Append(orderNo);
			strPath.Append("/");

			DirectoryInfo di = new DirectoryInfo(strPath.ToString());
			if (di.Exists)
			{
				di.Delete(true);
			}

			if (_localProjectList.ContainsKey(orderNo))
			{
				_localProjectList.Remove(orderNo);
				LocalProjectListSave();
			}
		}

		// 로컬 프로젝트 중 지워야 할 프로젝트가 있다면...
		public void LocalProjectDeleteAll()
		{
			// Keys are copied because LocalProjectDelete removes entries during the loop.
			string[] keys = new string[_localProjectList.Count];
			_localProjectList.Keys.CopyTo(keys, 0);

			for (int i = 0; i < keys.Length; i++)
				LocalProjectDelete(keys[i]);
		}
		#region 주문서에 대한 메모 기능
		/// <summary>
		/// Reads the note file PROJECT/&lt;orderNo&gt;/m_&lt;fileName&gt;.txt from the persistent
		/// path. For example, orderNo "A1" and fileName "B" give m_B.txt.
		/// </summary>
		public void ProjectNoteLoadBytes(string orderNo, string fileName, Action<FileLoadState> call = null)
		{
			if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
			{
				if (call != null)
					call(FileLoadState.LOAD_FAIL);
				return;
			}

			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/");
			strPath.Append(orderNo);
			strPath.Append("/");
			strPath.Append("m_");
			strPath.Append(fileName);
			strPath.Append(".txt");

			// If the note is missing there, the same relative path under the streaming assets
			// folder is tried.
			if (!File.Exists(strPath.ToString()))
			{
				strPath.Remove(0, strPath.Length);
				strPath.Append(FilePath.GetStreamingAssetsPath());
				strPath.Append("PROJECT/");
				strPath.Append(orderNo);
				strPath.Append("/");
				strPath.Append("m_");
				strPath.Append(fileName);
				strPath.Append(".txt");
			}

			// Missing input or a missing file both report LOAD_FAIL through the callback.
			if (!File.Exists(strPath.ToString()))
			{
				if (call != null)
					call(FileLoadState.LOAD_FAIL);
				return;
			}

			bool isSuccess = false;
			try
			{
				byte[] data = File.ReadAllBytes(strPath.ToString());
				// The text is appended after a blank line, and _projNote is never cleared here, so
				// repeated calls pile up notes.
				this._projNote += "\r\n\r\n";
				this._projNote += XmlDocumentEX.ReadText(data);
				isSuccess = true;
			}
			catch (Exception e)
			{
				Debug.Log("ProjectNoteLoadBytes fail ! : " + e.Message);
			}

			if (call != null)
				call(isSuccess ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);

			Resources.UnloadUnusedAssets();
		}
		#endregion
		// projectFile Share
		public bool ShareFile(string orderNo, string fileName)
		{
			if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
				return false;

			// The source is always PROJECT/<orderNo>/<orderNo>.troj. fileName only supplies the
			// name and extension suggested in the save dialog.
			StringBuilder strPath = new StringBuilder();
			strPath.Append(FilePath.GetPersistentPath());
			strPath.Append("PROJECT/");
			strPath.AppendFormat("{0}/", orderNo);
			strPath.Append(orderNo);
			strPath.Append(".troj");

			try
			{
				string baseFileName = Path.GetFileNameWithoutExtension(fileName);
				// For example, "case.troj" gives base name "case" and extension "troj", passed
				// without the dot.
				string extension = Path.GetExtension(fileName).Replace(".", "");
				string path = FileBrowser.Instance.SaveFile(baseFileName, extension);

				// An empty path from the dialog returns false with nothing copied.
				if (string.IsNullOrEmpty(path))
				{
					Debug.Log("file save - Error 00001");
					return false;
				}

				// File.Copy overwrites an existing file at the chosen path.
				File.Copy(strPath.ToString(), path, true);
			}
			catch (Exception e)
			{
				Debug.Log("Fail create share project file : " + Environment.TickCount + " / " + e.Message);
				return false;
			}

			return true;
		}

		// mpack Share
		public bool ShareBinary(byte[] bytes, string fileName)
		{
			// Writes the given bytes to a path chosen in the save dialog, overwriting any file
			// there.
			if (bytes == null || bytes.Length <= 0 || string.IsNullOrEmpty(fileName))
				return false;

			try
			{
				string baseFileName = Path.GetFileNameWithoutExtension(fileName);
				string extension = Path.GetExtension(fileName).Replace(".", "");
				string path = FileBrowser.Instance.SaveFile(baseFileName, extension);

				if (string.IsNullOrEmpty(path))
				{
					Debug.Log("file save - Error 00001");
					return false;
				}

				File.WriteAllBytes(path, bytes);
			}
			catch (Exception e)
			{
				Debug.Log("Fail create share mpack file : " + Environment.TickCount + " / " + e.Message);
				return false;
			}

			return true;
		}

		// 일반 백업(옛날 버전)
		public void BackupProject()
		{
			// Zips PROJECT/ into BACKUP/SysaTix_<yyyyMMdd_HHmmss>_backup with the first backup
			// extension. The method returns before compression finishes.
			string strPath = FilePath.GetPersistentPath();
			string strSubPath = "PROJECT/";
			string strBackUpPath = "BACKUP/";
			string fileName = string.Format("{0}{1}_backup.{2}", "SysaTix_", DateTime.Now.ToString("yyyyMMdd_HHmmss"), ConstFileValue.BackFileExts[0]);

			UIPopupManager.Instance.DownloadOpen(GetLanguageData((int)LanguageID.DOWNLOAD_017), null);
			ZipFileLoaderEX.CompressFolderAsync(this, strPath + strBackUpPath + fileName, null, strPath + strSubPath, (current, maxCount) =>
			{
				// Progress as a percentage: 3 of 12 entries gives 25.
				float progressValue = ((float)current / (float)maxCount) * 100;
				UIPopupManager.Instance.DownloadProgress(string.Format("{0} / {1}", current, maxCount), progressValue);
			},
			isSuccess =>
			{
				// The popup closes whether or not compression succeeded, and the backup folder
				// opens only on success.
				UIPopupManager.Instance.DownloadClose();
				if (isSuccess)
				{
					OpenInFileBrowser.Open(strPath + strBackUpPath);
				}
			});

			
		}

		// 바이너리 백업(신버전)
		public IEnumerator BackupProjectToBinary()
		{
			// Coroutine version that stores PROJECT/ as a binary archive using the third backup
			// extension. It must be run with StartCoroutine.
			string strPath = FilePath.GetPersistentPath();
			string strSubPath = "PROJECT/";
			string strBackUpPath = "BACKUP/";
			string fileName = string.Format("{0}{1}_backup.{2}", "SysaTix_", DateTime.Now.ToString("yyyyMMdd_HHmmss"), ConstFileValue.BackFileExts[2]);

			UIPopupManager.Instance.DownloadOpen(GetLanguageData((int)LanguageID.DOWNLOAD_017), null);
			// The short wait gives the popup a frame to appear before file reading starts.
			yield return new WaitForSeconds(0.1f);

			DirectoryInfo di = new DirectoryInfo (strPath + strSubPath);
			// Every file under PROJECT/, at any depth, is read into memory only when the folder
			// exists.
			if (di.Exists)
			{
				Dictionary<string, byte[]> dicFiles = new Dictionary<string, byte[]>();

				FileInfo[] fis = di.GetFiles("*", SearchOption.AllDirectories);
				for (int i = 0; i < fis.Length; i++)
				{
					try
					{
						byte[] bytes = File.ReadAllBytes(fis[i].FullName);
						// The key is the path after "PROJECT\" or "PROJECT/". For example,
						// ".../PROJECT/A1/A1.proj" gives "A1/A1.proj", and a Windows path keeps
						// its backslashes.
						string[] splitRelativeName = fis[i].FullName.Split(new string[] { Path.GetDirectoryName("PROJECT/") + "\\", "PROJECT/" }, StringSplitOptions.None);
						dicFiles.Add(splitRelativeName[splitRelativeName.Length - 1], bytes);
					}
					catch (Exception e)
					{
						// One unreadable file aborts the backup, and nothing is written.
						Debug.Log("backup folder read failed " + e.Message);
						UIPopupManager.Instance.DownloadClose();
						dicFiles.Clear();
						di = null;
						yield break;
					}

					// Progress updates per file with a 0.1 s wait each, so 50 files take at least
					// 5 seconds.
					float progressValue = ((float)(i + 1) / (float)fis.Length) * 100;
					UIPopupManager.Instance.DownloadProgress(string.Format("{0} / {1}", i + 1, fis.Length), progressValue);
					yield return new WaitForSeconds(0.1f);
				}

				try
				{
					if (!Directory.Exists(strPath + strBackUpPath))
						Directory.CreateDirectory(strPath + strBackUpPath);

					// The whole path-to-bytes dictionary is serialized with BinaryFormatter into
					// memory, then written to the file. FileMode.Create overwrites an existing
					// file, and a restore must deserialize the same dictionary type.
					var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					using (var stream = new MemoryStream())
					{
						binFormatter.Serialize(stream, dicFiles);

						using (var file = new FileStream(strPath + strBackUpPath + fileName, FileMode.Create, FileAccess.Write))
						{
							stream.WriteTo(file);
						}
					}
					// The popup closes and the backup folder opens only after the archive is
					// written; the catch below closes the popup on failure.
					UIPopupManager.Instance.DownloadClose();
					OpenInFileBrowser.Open(strPath + strBackUpPath);
					dicFiles.Clear();
					binFormatter = null;
					di = null;
				}
				catch (Exception e)
				{
					Debug.Log("backup file create failed " + e.Message);
					UIPopupManager.Instance.DownloadClose();
					dicFiles.Clear();
					di = null;
				}
			}
		}
	}
}
