/*
 * Reads a saved project XML file into the FileManager's project fields, and builds XML elements
 * that write that data back out. ProjectFileLoadBytes resolves the .proj or .troj path, reads the
 * bytes and hands them to IsProjectParsing. IsProjectParsing walks the children of the Project
 * root and passes each known section to a SetProject* parser, which fills a shared field; the
 * outcome is reported through a FileLoadState callback. Several sections are also kept verbatim,
 * as OuterXml, in _projOtherStrings. RemoveProjectFile destroys the Unity objects held by loaded
 * cast, waxup, implant and anchor-pin data, and the Add*ToXML methods rebuild cast, waxup and
 * implant elements under a parent element supplied by the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using SysaTix.Core.Defines;
using Unity.Collections;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        #region Private Methods
        /// <summary>
        /// Fills ezWaxupData from the children of an EZWaxupInfo element. ParentList and ChildList
        /// entries go into dictionaries keyed by tooth number, and an Antagonist element supplies
        /// the antagonist file name. Element names this switch does not know are ignored.
        /// </summary>
        private void SetProjectEZWaxup(ProjectEZWaxupData ezWaxupData, XmlNodeList xmlList)
        {
            // The guard runs before Clear, so a null or empty node list returns with ezWaxupData
            // unchanged rather than emptied.
            if (ezWaxupData == null || xmlList == null || xmlList.Count <= 0) { return; }
            // Clearing first means parents and children from a previous project do not mix with
            // the entries parsed here.
            ezWaxupData.Clear();

            XmlNode node = null;
            for (int index = 0; index < xmlList.Count; ++index)
            {
                node = xmlList[index];
                switch (node.Name)
                {
                    case "ParentList":
                        foreach (XmlNode parentNode in node.ChildNodes)
                        {
                            if (string.Equals(parentNode.Name, "Parent"))
                            {
                                ProjectEZWaxupParentInfo parentInfo = new ProjectEZWaxupParentInfo();
                                parentInfo.index = ConvertUnitEX.IntParse(parentNode.Attributes.GetNamedItem("index").Value);
                                parentInfo.teethNumber = ConvertUnitEX.IntParse(parentNode.Attributes.GetNamedItem("teethnum").Value);
                                parentInfo.name = parentNode.Attributes.GetNamedItem("name").Value;
                                // group, auto and origin_auto are optional attributes, while
                                // index, teethnum, name and chunk are read directly. A missing
                                // required attribute makes GetNamedItem return null, so reading
                                // Value throws, and the load fails in IsProjectParsing's catch.
                                XmlNode groupNode = parentNode.Attributes.GetNamedItem("group");
                                parentInfo.group = (groupNode != null) ? ConvertUnitEX.BoolParse(groupNode.Value) : false;
                                parentInfo.chunk = ConvertUnitEX.BoolParse(parentNode.Attributes.GetNamedItem("chunk").Value);
                                XmlNode autoNode = parentNode.Attributes.GetNamedItem("auto");
                                parentInfo.auto = (autoNode != null) ? ConvertUnitEX.BoolParse(autoNode.Value) : false;
                                XmlNode originAutoNode = parentNode.Attributes.GetNamedItem("origin_auto");
                                // A missing origin_auto takes the value already parsed for auto.
                                // For example, auto="true" with no origin_auto gives origin_auto
                                // true, and with neither attribute both are false.
                                parentInfo.origin_auto = (originAutoNode != null) ? ConvertUnitEX.BoolParse(originAutoNode.Value) : parentInfo.auto;
                                // The full inner XML of the Parent element is kept as text
                                // alongside the parsed attributes.
                                parentInfo.strInnerXml = parentNode.InnerXml;
                                // Dictionary.Add throws on a repeated key, so two Parent elements
                                // with the same teethnum make the whole project load fail instead
                                // of one replacing the other.
                                ezWaxupData.parent.Add(parentInfo.teethNumber, parentInfo);
                            }
                        }
                        break;

                    case "ChildList":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (string.Equals(childNode.Name, "Child"))
                            {
                                ProjectEZWaxupChildInfo childInfo = new ProjectEZWaxupChildInfo();
                                childInfo.index = ConvertUnitEX.IntParse(childNode.Attributes.GetNamedItem("index").Value);
                                childInfo.teethNumber = ConvertUnitEX.IntParse(childNode.Attributes.GetNamedItem("teethnum").Value);
                                // parent holds the integer from the child's parent attribute, read
                                // the same way as teethnum.
                                childInfo.parent = ConvertUnitEX.IntParse(childNode.Attributes.GetNamedItem("parent").Value);
                                XmlNode autoNode = childNode.Attributes.GetNamedItem("auto");
                                childInfo.auto = (autoNode != null) ? ConvertUnitEX.BoolParse(autoNode.Value) : false;
                                XmlNode originAutoNode = childNode.Attributes.GetNamedItem("origin_auto");
                                // As for parents, a missing origin_auto falls back to the parsed
                                // auto value.
                                childInfo.origin_auto = (originAutoNode != null) ? ConvertUnitEX.BoolParse(originAutoNode.Value) : childInfo.auto;
                                childInfo.strInnerXml = childNode.InnerXml;
                                // Children are keyed by their own teethnum, so a duplicate tooth
                                // number among children also throws on Add.
                                ezWaxupData.child.Add(childInfo.teethNumber, childInfo);
                            }
                        }
                        break;

                    case "Antagonist":
                        // The file_name attribute is required here, and the antagonist object is
                        // expected to exist already on ezWaxupData.
                        ezWaxupData.antagonist.stlName = node.Attributes.GetNamedItem("file_name").Value;
                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Parses a whole project document from raw bytes into the FileManager fields and returns
        /// true on success. Any exception, including a missing attribute or a duplicate dictionary
        /// key in a section parser, is caught and turned into false. Sections parsed before the
        /// failure keep the values they were given.
        /// </summary>
        private bool IsProjectParsing(byte[] xmlBytes, bool isTempProject)
        {
            // Null or empty input returns false before _projOtherStrings is cleared, so the
            // previously collected section text survives.
            if (xmlBytes == null || xmlBytes.Length == 0) { return false; }
            XmlNode tempNode = null;
            XmlNodeList tempList = null;
            XmlNode subNode = null;
            XmlNodeList subList = null;
            // _projOtherStrings is emptied at the start so that the OuterXml appended below
            // belongs to this document alone.
            _projOtherStrings.Remove(0, _projOtherStrings.Length);

            try
            {
                var xdoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                // A document that could not be loaded or has no children is reported as failure
                // without touching any project field.
                if (xdoc == null || xdoc.HasChildNodes == false) { return false; }

                tempList = xdoc.SelectNodes("Project");
                // Item(0) returns null when the root is not named Project. The attribute read on
                // the next line then throws and lands in the catch, giving false.
                tempNode = tempList.Item(0);      // root(list) node
                // The three version parts come from required attributes on the root, HighVersion,
                // MidVersion and LowVersion.
                _projHeadInfo.verHigh = ConvertUnitEX.IntParse(tempNode.Attributes.GetNamedItem("HighVersion").Value);
                _projHeadInfo.verMid = ConvertUnitEX.IntParse(tempNode.Attributes.GetNamedItem("MidVersion").Value);
                _projHeadInfo.verLow = ConvertUnitEX.IntParse(tempNode.Attributes.GetNamedItem("LowVersion").Value);

                // List
                tempList = tempNode.ChildNodes;
                // Sections are handled in document order. If a section name repeats, the later one
                // runs its parser again on the same target field.
                for (int index = 0; index < tempList.Count; ++index)
                {
                    tempNode = tempList[index];
                    subList = tempNode.ChildNodes;
                    switch (tempNode.Name)
                    {
                        case "Sheet":
                            // Id becomes the order number and SeriesInstanceUID the series UID in
                            // the header info.
                            _projHeadInfo.OrderNo = tempNode.Attributes.GetNamedItem("Id").Value;
                            _projHeadInfo.SeriesUID = tempNode.Attributes.GetNamedItem("SeriesInstanceUID").Value;
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;

                        case "TeethSTLData":
                            // The Matching flag is read from the section element itself before its
                            // children go to SetProjectCast.
                            _projCastDataInfo.isMatching = ConvertUnitEX.BoolParse(tempNode.Attributes.GetNamedItem("Matching").Value);
                            SetProjectCast(_projCastDataInfo, subList);
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;

                        case "WaxupDataList":
                            SetProjectWaxup(_projWaxupDatas, subList);
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;

                        // This case and the four implant and anchor-pin cases below do not append
                        // their XML to _projOtherStrings. The other cases, including unknown
                        // sections, do.
                        case "EZWaxupInfo":
                            SetProjectEZWaxup(_projectEZWaxupDataInfo, subList);
                            break;

                        case "ImplantDataGroup":
                            // isTempProject is passed on so that the implant and anchor-pin
                            // parsers can treat .troj files differently from .proj files.
                            SetProjectImplant(_projImplantDatas, subList, isTempProject);
                            break;

                        case "DeletedImplantDataGroup":
                            SetProjectDeletedImplant(_deleteImplantDatas, subList, isTempProject);
                            break;

                        case "AnchorPinDataGroup":
                            SetProjectAnchorPin(_projAnchorPinDatas, subList, isTempProject);
                            break;

                        case "DeletedAnchorPinDataGroup":
                            SetProjectDeletedAnchorPin(_deleteAnchorPinDatas, subList, isTempProject);
                            break;

                        case "NerveCanalData":
                            // Right and left nerve canal data are filled from the same child list
                            // in one call.
                            SetProjectNerveCanal(_projRightNerveCanalDatas, _projLeftNerveCanalDatas, subList);
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;

                        case "NoteInfo":
                            _projNote = string.Empty;
                            _projNote = tempNode.Attributes.GetNamedItem("message").Value;
                            // The message stores line breaks as escaped two-character sequences. A
                            // stored backslash followed by n becomes a real newline, and backslash
                            // r becomes a carriage return.
                            _projNote = _projNote.Replace("\\r", "\r");
                            _projNote = _projNote.Replace("\\n", "\n");
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;

                        default:
                            // Unrecognised sections are not parsed, but their XML is still
                            // collected into _projOtherStrings.
                            _projOtherStrings.Append(tempNode.OuterXml);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Environment.TickCount adds a millisecond counter to the log line so that
                // failures can be told apart.
                Debug.Log("project load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Releases what a loaded project holds: the section text buffer, the cast model, every
        /// waxup model, and the models and materials of implants and anchor pins. The waxup,
        /// implant and anchor-pin dictionaries are then emptied.
        /// </summary>
        private void RemoveProjectFile()
        {
            if (_projOtherStrings.Length > 0) { _projOtherStrings.Remove(0, _projOtherStrings.Length); }
            // The cast model is destroyed without a null check, unlike the dictionaries below.
            Destroy(_projCastDataInfo.castModel);

            if (_projWaxupDatas != null && _projWaxupDatas.Count > 0)
            {
                foreach (var waxupInfo in _projWaxupDatas)
                {
                    Destroy(waxupInfo.Value.waxupModel);
                }
                // Entries are cleared after their objects are destroyed, so that no entry keeps a
                // reference to a destroyed object.
                _projWaxupDatas.Clear();
            }
            if (_projImplantDatas != null && _projImplantDatas.Count > 0)
            {
                foreach (var implantInfo in _projImplantDatas)
                {
                    ProjectImplantData data = implantInfo.Value;
                    // Each implant owns one mesh model and two materials, and all three are
                    // destroyed.
                    Destroy(data.stlModel);
                    Destroy(data.fixtureMaterial);
                    Destroy(data.abutmentMaterial);
                }
                _projImplantDatas.Clear();
            }
            if (_projAnchorPinDatas != null && _projAnchorPinDatas.Count > 0)
            {
                foreach (var anchorPinInfo in _projAnchorPinDatas)
                {
                    ProjectAnchorPinData data = anchorPinInfo.Value;
                    Destroy(data.stlModel);
                    Destroy(data.anchorPinMaterial);
                }
                // Anchor pins own one model and one material each, handled the same way as
                // implants.
                _projAnchorPinDatas.Clear();
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads orderNo/fileName from the PROJECT folder, with the extension .troj when
        /// isTempProject is true and .proj otherwise. It reports LOAD_SUCCESS or LOAD_FAIL through
        /// call, which may be null. The call is made synchronously, before this method returns.
        /// </summary>
        public void ProjectFileLoadBytes(string orderNo, string fileName, bool isTempProject, Action<FileLoadState> call)
        {
            // Both names are required to build a path. Without them the callback gets LOAD_FAIL at
            // once.
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
            {
                if (call != null) call.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentPath());
            path.Append("PROJECT/");
            path.Append(orderNo);
            path.Append("/");
            path.Append(fileName);
            // For example, orderNo "A1", fileName "case" and isTempProject true give <persistent
            // path>PROJECT/A1/case.troj.
            path.Append(isTempProject ? ".troj" : ".proj");

            // When the file is absent from the persistent path, the same relative path is tried
            // under streaming assets. That second path is not checked, so a missing file throws in
            // ReadAllBytes and is reported as LOAD_FAIL.
            if (File.Exists(path.ToString()) == false)
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("PROJECT/");
                path.Append(orderNo);
                path.Append("/");
                path.Append(fileName);
                path.Append(isTempProject ? ".troj" : ".proj");
            }

            bool ret = false;
            try
            {
                // Read or parse errors are caught here, which leaves ret false.
                byte[] xmlBytes = File.ReadAllBytes(path.ToString());
                ret = IsProjectParsing(xmlBytes, isTempProject);
            }
            catch (Exception e)
            {
                Debug.Log("ProjectFileLoadBytes fail ! : " + e.Message);
            }
            if (call != null) call.Invoke(ret ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);
            // Unused assets are unloaded after the callback has run, so work done in the callback
            // happens before the unload starts.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Appends a TeethSTLData element holding the cast file path, offset position, position and
        /// rotation. It does nothing when any argument is null.
        /// </summary>
        private void AddCastDataToXML(ProjectCastData projCast, XmlDocument xmlDoc, XmlElement parentElement)
        {
            if (projCast == null || xmlDoc == null || parentElement == null) { return; }

            XmlElement castElement = xmlDoc.CreateElement("TeethSTLData");
            // The bool is upper-cased, so the attribute reads TRUE or FALSE, the same Matching
            // attribute that IsProjectParsing reads back.
            castElement.SetAttribute("Matching", projCast.isMatching.ToString(numberCulture).ToUpper());

            XmlElement castPathElement = xmlDoc.CreateElement("TeethSTLDataPath");
            castPathElement.SetAttribute("path", projCast.stlName);

            XmlElement castOffsetPosElement = xmlDoc.CreateElement("TeethSTLOffsetPos");
            castOffsetPosElement.SetAttribute("x", projCast.offsetPos.x.ToString(numberCulture));
            castOffsetPosElement.SetAttribute("y", projCast.offsetPos.y.ToString(numberCulture));
            castOffsetPosElement.SetAttribute("z", projCast.offsetPos.z.ToString(numberCulture));

            XmlElement castPosElement = xmlDoc.CreateElement("TeethSTLPos");
            castPosElement.SetAttribute("x", projCast.position.x.ToString(numberCulture));
            castPosElement.SetAttribute("y", projCast.position.y.ToString(numberCulture));
            castPosElement.SetAttribute("z", projCast.position.z.ToString(numberCulture));

            XmlElement castRotElement = xmlDoc.CreateElement("TeethSTLRotate");
            castRotElement.SetAttribute("x", projCast.rotation.x.ToString(numberCulture));
            castRotElement.SetAttribute("y", projCast.rotation.y.ToString(numberCulture));
            castRotElement.SetAttribute("z", projCast.rotation.z.ToString(numberCulture));
            castRotElement.SetAttribute("w", projCast.rotation.w.ToString(numberCulture));

            // The children are appended in a fixed order: path, offset position, position and
            // rotation.
            castElement.AppendChild(castPathElement);
            castElement.AppendChild(castOffsetPosElement);
            castElement.AppendChild(castPosElement);
            castElement.AppendChild(castRotElement);

            parentElement.AppendChild(castElement);
        }

        /// <summary>
        /// Appends one WaxupDataList element with a Waxup child for each dictionary entry. The key
        /// is written as the path attribute. An empty dictionary still writes an empty
        /// WaxupDataList.
        /// </summary>
        private void AddWaxupDataToXML(Dictionary<string, ProjectWaxupData> projWaxups, XmlDocument xmlDoc, XmlElement parentElement)
        {
            if (projWaxups == null || xmlDoc == null || parentElement == null) { return; }

            XmlElement waxupDataElement = xmlDoc.CreateElement("WaxupDataList");

            string waxupPath = string.Empty;
            ProjectWaxupData waxupData = null;
            foreach (var iter in projWaxups)
            {
                waxupPath = iter.Key;
                waxupData = iter.Value;

                XmlElement waxupElement = xmlDoc.CreateElement("Waxup");
                waxupElement.SetAttribute("path", waxupPath);
                // subfolder is written as an empty value for every waxup.
                waxupElement.SetAttribute("subfolder", "");

                XmlElement waxupPosElement = xmlDoc.CreateElement("WaxupPos");
                waxupPosElement.SetAttribute("x", waxupData.position.x.ToString(numberCulture));
                waxupPosElement.SetAttribute("y", waxupData.position.y.ToString(numberCulture));
                waxupPosElement.SetAttribute("z", waxupData.position.z.ToString(numberCulture));

                XmlElement waxupRotElement = xmlDoc.CreateElement("WaxupRotate");
                waxupRotElement.SetAttribute("x", waxupData.rotation.x.ToString(numberCulture));
                waxupRotElement.SetAttribute("y", waxupData.rotation.y.ToString(numberCulture));
                waxupRotElement.SetAttribute("z", waxupData.rotation.z.ToString(numberCulture));
                waxupRotElement.SetAttribute("w", waxupData.rotation.w.ToString(numberCulture));

                waxupElement.AppendChild(waxupPosElement);
                waxupElement.AppendChild(waxupRotElement);

                waxupDataElement.AppendChild(waxupElement);
            }
            // The list is attached to the parent only after all Waxup children have been built.
            parentElement.AppendChild(waxupDataElement);
        }

        /// <summary>
        /// Appends an ImplantDataGroup with one ImplantData element for each entry, numbered by the
        /// dictionary key. Temporary projects also get the origin values and the edit flags.
        /// </summary>
        private void AddImplantDataToXML(Dictionary<int, ProjectImplantData> projImplants, XmlDocument xmlDoc, XmlElement parentElement, bool isTempProject)
        {
            // Unlike the other Add methods, projImplants itself is not part of this guard.
            if (xmlDoc == null || parentElement == null) { return; }

            XmlElement implantDataGrpElement = xmlDoc.CreateElement("ImplantDataGroup");

            int displayIndex = 0;
            ProjectImplantData implantData = null;
            foreach (var iter in projImplants)
            {
                displayIndex = iter.Key;
                implantData = iter.Value;

                XmlElement implantDataElement = xmlDoc.CreateElement("ImplantData");
                // The dictionary key is written as the Num attribute.
                implantDataElement.SetAttribute("Num", displayIndex.ToString(numberCulture));

                XmlElement implantCompanyElement = xmlDoc.CreateElement("ImplantCompany");
                implantCompanyElement.SetAttribute("Company", implantData.currentCompanyName);
                implantCompanyElement.SetAttribute("Code", implantData.currentCompanyCode);

                XmlElement implantBrandNameElement = xmlDoc.CreateElement("BrandName");
                implantBrandNameElement.SetAttribute("Brand", implantData.currentBrandName);
                implantBrandNameElement.SetAttribute("Code", implantData.currentBrandCode);

                XmlElement implantNameElement = xmlDoc.CreateElement("ImplantName");
                implantNameElement.SetAttribute("Implant", implantData.currentImplantName);
                implantNameElement.SetAttribute("Code", implantData.currentImplantCode);

                XmlElement implantSizeElement = xmlDoc.CreateElement("ImplantSize");
                // Sizes and the abutment offset height are written with two decimals, so a
                // diameter of 4.5 is written as "4.50".
                implantSizeElement.SetAttribute("Diameter", implantData.currentDiameter.ToString("F2", numberCulture));
                implantSizeElement.SetAttribute("Length", implantData.currentLength.ToString("F2", numberCulture));
                implantSizeElement.SetAttribute("Cuff", implantData.currentCuff.ToString("F2", numberCulture));

                XmlElement implantTypeElement = xmlDoc.CreateElement("ImplantType");
                implantTypeElement.SetAttribute("AbtmentType", implantData.currentAbutmentBaseType.ToString(numberCulture));
                implantTypeElement.SetAttribute("AbtmentSubType", implantData.currentAbutmentSubType.ToString(numberCulture));
                implantTypeElement.SetAttribute("AbutmentOffsetHeight", implantData.currentAbutmentOffsetHeight.ToString("F2", numberCulture));

                XmlElement implantRotElement = xmlDoc.CreateElement("ImplantRotate");
                // Rotation components get nine decimals, yaw values one decimal, and positions
                // three decimals, so a position x of 12.3456 is written as "12.346".
                implantRotElement.SetAttribute("x", implantData.currentRotation.x.ToString("F9", numberCulture));
                implantRotElement.SetAttribute("y", implantData.currentRotation.y.ToString("F9", numberCulture));
                implantRotElement.SetAttribute("z", implantData.currentRotation.z.ToString("F9", numberCulture));
                implantRotElement.SetAttribute("w", implantData.currentRotation.w.ToString("F9", numberCulture));
                implantRotElement.SetAttribute("Yaw", implantData.currentRotateYaw.ToString("F1", numberCulture));
                implantRotElement.SetAttribute("YawKeyInput", implantData.currentYawKeyInput.ToString("F1", numberCulture));

                XmlElement implantPosElement = xmlDoc.CreateElement("ImplantPos");
                implantPosElement.SetAttribute("x", implantData.currentPosition.x.ToString("F3", numberCulture));
                implantPosElement.SetAttribute("y", implantData.currentPosition.y.ToString("F3", numberCulture));
                implantPosElement.SetAttribute("z", implantData.currentPosition.z.ToString("F3", numberCulture));

                implantDataElement.AppendChild(implantCompanyElement);
                implantDataElement.AppendChild(implantBrandNameElement);
                implantDataElement.AppendChild(implantNameElement);
                implantDataElement.AppendChild(implantSizeElement);
                implantDataElement.AppendChild(implantTypeElement);
                implantDataElement.AppendChild(implantRotElement);
                implantDataElement.AppendChild(implantPosElement);

                // Only .troj output records the origin state next to the current state, together
                // with whether the implant was edited.
                if (isTempProject)
                {
                    XmlElement implantCompanyOrigElement = xmlDoc.CreateElement("ImplantCompanyOrig");
                    implantCompanyOrigElement.SetAttribute("Company", implantData.originCompanyName);
                    implantCompanyOrigElement.SetAttribute("Code", implantData.originCompanyCode);

                    XmlElement implantBrandNameOrigElement = xmlDoc.CreateElement("BrandNameOrig");
                    implantBrandNameOrigElement.SetAttribute("Brand", implantData.originBrandName);
                    implantBrandNameOrigElement.SetAttribute("Code", implantData.originBrandCode);

                    XmlElement implantNameOrigElement = xmlDoc.CreateElement("ImplantNameOrig");
                    implantNameOrigElement.SetAttribute("Implant", implantData.originImplantName);
                    implantNameOrigElement.SetAttribute("Code", implantData.originImplantCode);

                    XmlElement implantSizeOrigElement = xmlDoc.CreateElement("ImplantSizeOrig");
                    implantSizeOrigElement.SetAttribute("Diameter", implantData.originDiameter.ToString("F2", numberCulture));
                    implantSizeOrigElement.SetAttribute("Length", implantData.originLength.ToString("F2", numberCulture));
                    implantSizeOrigElement.SetAttribute("Cuff", implantData.originCuff.ToString("F2", numberCulture));

                    XmlElement implantTypeOrigElement = xmlDoc.CreateElement("ImplantTypeOrig");
                    implantTypeOrigElement.SetAttribute("AbtmentType", implantData.originAbutmentBaseType.ToString(numberCulture));
                    implantTypeOrigElement.SetAttribute("AbtmentSubType", implantData.originAbutmentSubType.ToString(numberCulture));
                    implantTypeOrigElement.SetAttribute("AbutmentOffsetHeight", implantData.originAbutmentOffsetHeight.ToString("F2", numberCulture));

                    XmlElement implantRotOrigElement = xmlDoc.CreateElement("ImplantRotateOrig");
                    implantRotOrigElement.SetAttribute("x", implantData.originRotation.x.ToString("F9", numberCulture));
                    implantRotOrigElement.SetAttribute("y", implantData.originRotation.y.ToString("F9", numberCulture));
                    implantRotOrigElement.SetAttribute("z", implantData.originRotation.z.ToString("F9", numberCulture));
                    implantRotOrigElement.SetAttribute("w", implantData.originRotation.w.ToString("F9", numberCulture));
                    implantRotOrigElement.SetAttribute("Yaw", implantData.originRotateYaw.ToString("F1", numberCulture));
                    implantRotOrigElement.SetAttribute("YawKeyInput", implantData.originYawKeyInput.ToString("F1", numberCulture));

                    XmlElement implantPosOrigElement = xmlDoc.CreateElement("ImplantPosOrig");
                    implantPosOrigElement.SetAttribute("x", implantData.originPosition.x.ToString("F3", numberCulture));
                    implantPosOrigElement.SetAttribute("y", implantData.originPosition.y.ToString("F3", numberCulture));
                    implantPosOrigElement.SetAttribute("z", implantData.originPosition.z.ToString("F3", numberCulture));

                    XmlElement implantEditElement = xmlDoc.CreateElement("ImplantEdit");
                    // bool.ToString gives "True" or "False" here, not upper case as with Matching.
                    implantEditElement.SetAttribute("edit", implantData.isChanged.ToString(numberCulture));

                    XmlElement implantCreatedByProjectElement = xmlDoc.CreateElement("ImplantCreatedByProject");
                    // The new attribute is the inverse of isGeneratedByProject. An implant
                    // generated by the project is written as new="False".
                    implantCreatedByProjectElement.SetAttribute("new", (!implantData.isGeneratedByProject).ToString(numberCulture));

                    implantDataElement.AppendChild(implantCompanyOrigElement);
                    implantDataElement.AppendChild(implantBrandNameOrigElement);
                    implantDataElement.AppendChild(implantNameOrigElement);
                    implantDataElement.AppendChild(implantSizeOrigElement);
                    implantDataElement.AppendChild(implantTypeOrigElement);
                    implantDataElement.AppendChild(implantRotOrigElement);
                    implantDataElement.AppendChild(implantPosOrigElement);
                    implantDataElement.AppendChild(implantEditElement);
                    implantDataElement.AppendChild(implantCreatedByProjectElement);
                }

                // Each ImplantData is added to the group, and the group is attached to the parent
                // after the loop.
                implantDataGrpElement.AppendChild(implantDataElement);
            }
            parentElement.AppendChild(implantDataGrpElement);
        }
        #endregion
    }
}
