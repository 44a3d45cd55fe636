/*
 * Parses the child elements of a saved project's XML into the data objects that FileManager holds
 * for deleted implants, the cast model, wax-ups, active and deleted anchor pins, and the left and
 * right nerve canals. Each method walks a list of sibling XmlNodes and switches on element names.
 * It reads attributes through the ConvertUnitEX parse helpers and writes into a dictionary, list
 * or object the caller supplies. Collection targets are cleared and rebuilt, but only after a null
 * or empty input list has already made the method return, so that case leaves earlier contents in
 * place. The isTempProject flag decides whether anchor pin readings set only current values or
 * both origin and current values.
 */
using System;
using UnityEngine.Networking;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.Xml;
using UnityEngine;

using System.Collections.Generic;
using SysaTix.Core.Defines;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        /// <summary>
        /// Copies one origin-describing child element of a deleted-implant record into the origin
        /// fields of implant. Names not listed fall through the switch and leave implant untouched,
        /// so the caller can hand it every child after the basic-info reader. A null node returns
        /// at once. GetNamedItem returns null for an absent attribute, so every attribute read
        /// without a check is required and reading its Value would throw.
        /// </summary>
        private void SetDeleteImplantProjectOriginInfo(XmlNode node, bool isTempProject, ref ProjectImplantData implant)
        {
            if (node == null)
                return;

            string name = node.Name;
            switch (name)
            {
                case "ImplantCompanyOrig":
                    // Company is required, while Code is optional. When Code is absent,
                    // originCompanyCode keeps whatever value it already had.
                    implant.originCompanyName = node.Attributes.GetNamedItem("Company").Value;

                    XmlNode companyCode = node.Attributes.GetNamedItem("Code");
                    if (companyCode != null)
                        implant.originCompanyCode = companyCode.Value;
                    break;
                case "BrandNameOrig":
                    // Same pattern as the company element: Brand is required, and a missing Code
                    // leaves originBrandCode unchanged.
                    implant.originBrandName = node.Attributes.GetNamedItem("Brand").Value;

                    XmlNode brandCode = node.Attributes.GetNamedItem("Code");
                    if (brandCode != null)
                        implant.originBrandCode = brandCode.Value;
                    break;
                case "ImplantNameOrig":
                    // Same pattern again: Implant is required, and a missing Code leaves
                    // originImplantCode unchanged.
                    implant.originImplantName = node.Attributes.GetNamedItem("Implant").Value;

                    XmlNode implantCode = node.Attributes.GetNamedItem("Code");
                    if (implantCode != null)
                        implant.originImplantCode = implantCode.Value;
                    break;
                case "ImplantTypeOrig":
                    // AbtmentType is required and parsed as an integer. The subtype starts at 0
                    // and is filled in by one of the two branches below.
                    int abType        = ConvertUnitEX.IntParse(node.Attributes.GetNamedItem("AbtmentType").Value);
                    int abSubType     = 0;

                    // Without an AbtmentSubType attribute, GetChangeSubType receives the read type
                    // and may rewrite both abType and abSubType by ref. With the attribute, the
                    // subtype is read directly and abType stays as parsed.
                    if (node.Attributes.GetNamedItem("AbtmentSubType") == null)
                        GetChangeSubType(abType, ref abType, ref abSubType);
                    else
                        abSubType = ConvertUnitEX.IntParse(node.Attributes.GetNamedItem("AbtmentSubType").Value);

                    XmlNode offsetHeightNode = node.Attributes.GetNamedItem("AbutmentOffsetHeight");
                    // A missing AbutmentOffsetHeight is stored as 0 rather than leaving the
                    // previous value.
                    float abOffsetHeight = offsetHeightNode != null ? ConvertUnitEX.FloatParse(offsetHeightNode.Value) : 0;

                    // The pair type 3 / subtype 2 is stored as subtype 0. This also applies to a
                    // pair produced by GetChangeSubType. Example: AbtmentType="3" with
                    // AbtmentSubType="2" gives originAbutmentBaseType 3 and originAbutmentSubType
                    // 0, while AbtmentSubType="1" would be kept as 1.
                    if (abType == 3 && abSubType == 2)
                        abSubType = 0;

                    // All three abutment values are assigned together, after the subtype has been
                    // settled.
                    implant.originAbutmentBaseType = abType;
                    implant.originAbutmentSubType = abSubType;
                    implant.originAbutmentOffsetHeight = abOffsetHeight;
                    break;
                case "ImplantRotateOrig":
                    // The four quaternion components are stored as read, with no normalisation. x,
                    // y, z, w and Yaw are all required.
                    implant.originRotation.x = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("x").Value);
                    implant.originRotation.y = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("y").Value);
                    implant.originRotation.z = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("z").Value);
                    implant.originRotation.w = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("w").Value);

                    implant.originRotateYaw = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Yaw").Value);

                    // YawKeyInput is optional. When it is absent, originYawKeyInput keeps its
                    // earlier value.
                    if (node.Attributes.GetNamedItem("YawKeyInput") != null)
                        implant.originYawKeyInput = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("YawKeyInput").Value);
                    break;
                case "ImplantSizeOrig":
                    // Diameter and Length are required, while Cuff falls back to 0 when missing.
                    implant.originDiameter = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Diameter").Value);

                    implant.originLength = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Length").Value);

                    XmlNode cuffNode = node.Attributes.GetNamedItem("Cuff");
                    implant.originCuff = cuffNode != null ? ConvertUnitEX.FloatParse(cuffNode.Value) : 0;
                    break;
                case "ImplantPosOrig":
                    // Only the three position components are read. All of them are required.
                    implant.originPosition.x = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("x").Value);
                    implant.originPosition.y = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("y").Value);
                    implant.originPosition.z = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("z").Value);
                    break;
                case "ImplantEdit":
                    // The edit flag is taken from the edit attribute as ConvertUnitEX.BoolParse
                    // interprets it.
                    implant.isChanged = ConvertUnitEX.BoolParse(node.Attributes.GetNamedItem("edit").Value);
                    break;
                case "ImplantCreatedByProject":
                    // The flag is inverted. A "new" value that BoolParse reads as true sets
                    // isGeneratedByProject to false, and one read as false sets it to true.
                    implant.isGeneratedByProject = !ConvertUnitEX.BoolParse(node.Attributes.GetNamedItem("new").Value);
                    break;
            }
        }

        /// <summary>
        /// 삭제된 임플란트 프로젝트 데이터 값 세팅
        /// </summary>
        private void SetProjectDeletedImplant(Dictionary<int, ProjectImplantData> projDelImplants, XmlNodeList xmlList, bool isTempProject)
        {
            // This guard returns before the Clear below. A null dictionary, null list or empty
            // list therefore leaves the dictionary's earlier entries untouched.
            if (projDelImplants == null || xmlList == null || xmlList.Count <= 0)
                return;

            XmlNode root = null;
            XmlNodeList nodeList = null;
            XmlNode implant = null;

            // The dictionary is emptied and rebuilt from the XML, so entries from a previous load
            // do not survive.
            projDelImplants.Clear();

            for (int nos = 0; nos < xmlList.Count; nos++)
            {
                root = xmlList[nos];
                nodeList = root.ChildNodes;
                // Only ImplantData elements produce an entry. Other sibling names are skipped
                // without error.
                if (root.Name.Equals("ImplantData"))
                {
                    // isGeneratedByProject starts true, and only an ImplantCreatedByProject child
                    // can change it. The Num attribute is required and becomes both teethNumber
                    // and the dictionary key.
                    ProjectImplantData deletedImplant = new ProjectImplantData()
                    {
                        isGeneratedByProject = true,
                        teethNumber = ConvertUnitEX.IntParse(root.Attributes.GetNamedItem("Num").Value),
                    };

                    for (int no = 0; no < nodeList.Count; no++)
                    {
                        implant = nodeList[no];
                        // Every child is passed to the basic-info reader first and then to the
                        // origin reader. Where both write the same field for one element name, the
                        // origin reader's value is the one that stays.
                        SetDeleteImplantProjectBasicInfo(implant, isTempProject, ref deletedImplant);
                        SetDeleteImplantProjectOriginInfo(implant, isTempProject, ref deletedImplant);
                    }

                    // Dictionary.Add throws ArgumentException on a repeated key. Two ImplantData
                    // elements with the same Num value would stop the load at the second one.
                    projDelImplants.Add(deletedImplant.teethNumber, deletedImplant);
                }
            }
        }

        /// <summary>
        /// Updates castData in place and never resets it. A field whose element is absent keeps its
        /// prior value, and a repeated element overwrites the earlier one, so the last one wins.
        /// Null inputs or an empty list return without changes.
        /// </summary>
        private void SetProjectCast(ProjectCastData castData, XmlNodeList xmlList)
        {
            if (castData == null || xmlList == null || xmlList.Count <= 0)
                return;

            XmlNode root = null;

            for (int no = 0; no < xmlList.Count; no++)
            {
                root = xmlList[no];

                switch (root.Name)
                {
                    case "TeethSTLDataPath":
                        // The path attribute is stored as given, with no check that the file
                        // exists.
                        castData.stlName = root.Attributes.GetNamedItem("path").Value;
                        break;
                    case "TeethSTLOffsetPos":
                        // offsetPos and position are separate fields filled from different element
                        // names, TeethSTLOffsetPos and TeethSTLPos.
                        castData.offsetPos.x = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("x").Value);
                        castData.offsetPos.y = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("y").Value);
                        castData.offsetPos.z = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("z").Value);
                        break;
                    case "TeethSTLPos":
                        castData.position.x = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("x").Value);
                        castData.position.y = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("y").Value);
                        castData.position.z = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("z").Value);
                        break;
                    case "TeethSTLRotate":
                        // Rotation is read as a quaternion with a w component and stored without
                        // normalisation.
                        castData.rotation.x = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("x").Value);
                        castData.rotation.y = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("y").Value);
                        castData.rotation.z = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("z").Value);
                        castData.rotation.w = ConvertUnitEX.FloatParse(root.Attributes.GetNamedItem("w").Value);
                        break;
                }
            }
        }

        private void SetProjectWaxup(Dictionary<string, ProjectWaxupData> projWaxups, XmlNodeList xmlList)
        {
            // Returns before clearing, so a null or empty list keeps earlier wax-up entries.
            if (projWaxups == null || xmlList == null || xmlList.Count <= 0)
                return;

            XmlNode root = null;
            XmlNodeList nodeList = null;
            XmlNode waxup = null;

            // Existing wax-ups are discarded before the XML entries are added.
            projWaxups.Clear();

            string waxName = string.Empty;
            for (int nos = 0; nos < xmlList.Count; nos++)
            {
                root = xmlList[nos];
                nodeList = root.ChildNodes;
                // Only Waxup elements create an entry. Other names at this level are ignored.
                if (root.Name.Equals("Waxup"))
                {
                    ProjectWaxupData waxData = new ProjectWaxupData();

                    // The path attribute is required and serves as the dictionary key.
                    waxName = root.Attributes.GetNamedItem("path").Value;

                    // Only WaxupPos and WaxupRotate children are read. A Waxup without them keeps
                    // whatever position and rotation a new ProjectWaxupData holds.
                    for (int no = 0; no < nodeList.Count; no++)
                    {
                        waxup = nodeList[no];
                        switch (waxup.Name)
                        {
                            case "WaxupPos":
                                waxData.position.x = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("x").Value);
                                waxData.position.y = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("y").Value);
                                waxData.position.z = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("z").Value);
                                break;
                            case "WaxupRotate":
                                waxData.rotation.x = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("x").Value);
                                waxData.rotation.y = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("y").Value);
                                waxData.rotation.z = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("z").Value);
                                waxData.rotation.w = ConvertUnitEX.FloatParse(waxup.Attributes.GetNamedItem("w").Value);
                                break;
                        }
                    }

                    // A second Waxup element with the same path makes Dictionary.Add throw
                    // ArgumentException.
                    projWaxups.Add(waxName, waxData);
                }
            }
        }

        /// <summary>
        /// 앵커핀 프로젝트 데이터 값 세팅
        /// </summary>
        private void SetProjectAnchorPin(Dictionary<int, ProjectAnchorPinData> projAnchorPins, XmlNodeList xmlList, bool isTempProject)
        {
            // Only the XML list is checked here. A null or empty list returns before the Clear,
            // leaving existing pins in place.
            if (xmlList == null || xmlList.Count <= 0)
                return;

            XmlNodeList nodeList = null;
            XmlNode anchorPin = null;

            int pinCnt = 0;

            // Pins are renumbered from scratch on every load because the dictionary is emptied
            // first.
            projAnchorPins.Clear();

            for (int no = 0; no < xmlList.Count; no++)
            {
                XmlNode childNode = xmlList[no];

                nodeList = childNode.ChildNodes;
                if (childNode.Name.Equals("AnchorPinData"))
                {
                    // isGeneratedByProject defaults to true until an AnchorPinCreatedByProject
                    // child says otherwise.
                    ProjectAnchorPinData projPinData = new ProjectAnchorPinData()
                    {
                        isGeneratedByProject = true,
                    };

                    for (int nos = 0; nos < nodeList.Count; nos++)
                    {
                        anchorPin = nodeList[nos];
                        switch (anchorPin.Name)
                        {
                            case "AnchorPinType":
                                int pinType = ConvertUnitEX.IntParse(anchorPin.Attributes.GetNamedItem("Type").Value);
                                // For a temporary project, the plain element sets only the current
                                // value, and origin must come from the Orig elements. Otherwise
                                // the same value seeds both origin and current.
                                if (isTempProject)
                                    projPinData.currentPinType = pinType;
                                else
                                {
                                    projPinData.originPinType = pinType;
                                    projPinData.currentPinType = pinType;
                                }
                                break;
                            case "AnchorPinPos":
                                // The position is built as a whole Vector3 so that origin and
                                // current can each receive it in the non-temporary branch.
                                Vector3 pinPos = new Vector3()
                                {
                                    x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value),
                                    y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value),
                                    z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value)
                                };

                                if (isTempProject)
                                    projPinData.currentPosition = pinPos;
                                else
                                {
                                    projPinData.originPosition = pinPos;
                                    projPinData.currentPosition = pinPos;
                                }
                                break;
                            case "AnchorPinRotate":
                                // The rotation is assembled the same way from required x, y, z and
                                // w attributes.
                                Quaternion pinRotate = new Quaternion()
                                {
                                    x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value),
                                    y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value),
                                    z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value),
                                    w = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("w").Value)
                                };

                                if (isTempProject)
                                    projPinData.currentRotation = pinRotate;
                                else
                                {
                                    projPinData.originRotation = pinRotate;
                                    projPinData.currentRotation = pinRotate;
                                }
                                break;
                            // The Orig elements always write origin, whatever isTempProject says,
                            // so element order matters in a non-temporary project. Example:
                            // AnchorPinPosOrig (1,2,3) followed by AnchorPinPos (4,5,6) leaves
                            // originPosition at (4,5,6), while the reverse order leaves (1,2,3).
                            case "AnchorPinTypeOrig":
                                projPinData.originPinType = ConvertUnitEX.IntParse(anchorPin.Attributes.GetNamedItem("Type").Value);
                                break;
                            case "AnchorPinPosOrig":
                                // Components are assigned one by one into the existing
                                // originPosition rather than replacing it with a new vector.
                                projPinData.originPosition.x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value);
                                projPinData.originPosition.y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value);
                                projPinData.originPosition.z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value);
                                break;
                            case "AnchorPinRotateOrig":
                                projPinData.originRotation.x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value);
                                projPinData.originRotation.y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value);
                                projPinData.originRotation.z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value);
                                projPinData.originRotation.w = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("w").Value);
                                break;
                            case "AnchorPinEdit":
                                // The edit attribute is required whenever the AnchorPinEdit
                                // element is present.
                                projPinData.isChanged = ConvertUnitEX.BoolParse(anchorPin.Attributes.GetNamedItem("edit").Value);
                                break;
                            case "AnchorPinCreatedByProject":
                                // Inverted as for implants: a "new" value read as true marks the
                                // pin as not generated by the project.
                                projPinData.isGeneratedByProject = !ConvertUnitEX.BoolParse(anchorPin.Attributes.GetNamedItem("new").Value);
                                break;
                        }
                    }

                    // The key is the current count plus one. Since the dictionary was cleared and
                    // each pin adds one entry, pins are numbered 1..N in document order. Example:
                    // three AnchorPinData elements separated by other elements get keys 1, 2 and
                    // 3, because the skipped elements use no number. pinNumber always equals the
                    // key.
                    pinCnt = projAnchorPins.Count + 1;
                    projPinData.pinNumber = pinCnt;
                    projAnchorPins.Add(pinCnt, projPinData);
                }
            }
        }

        /// <summary>
        /// 삭제된 앵커핀 프로젝트 데이터 값 세팅
        /// </summary>
        private void SetProjectDeletedAnchorPin(Dictionary<int, ProjectAnchorPinData> projDelAnchorPins, XmlNodeList xmlList, bool isTempProject)
        {
            // Parses deleted pins with the same rules as SetProjectAnchorPin, but into a separate
            // dictionary. Only the XML list is checked, and an empty list leaves existing entries
            // untouched.
            if (xmlList == null || xmlList.Count <= 0)
                return;

            XmlNodeList nodeList = null;
            XmlNode anchorPin = null;

            int pinCnt = 0;

            // Numbering restarts at 1 here, independent of the active pin dictionary. A deleted
            // pin's number therefore says nothing about its place among active pins.
            projDelAnchorPins.Clear();

            for (int no = 0; no < xmlList.Count; no++)
            {
                XmlNode childNode = xmlList[no];

                nodeList = childNode.ChildNodes;
                if (childNode.Name.Equals("AnchorPinData"))
                {
                    ProjectAnchorPinData projPinData = new ProjectAnchorPinData()
                    {
                        isGeneratedByProject = true,
                    };

                    for (int nos = 0; nos < nodeList.Count; nos++)
                    {
                        anchorPin = nodeList[nos];
                        switch (anchorPin.Name)
                        {
                            case "AnchorPinType":
                                int pinType = ConvertUnitEX.IntParse(anchorPin.Attributes.GetNamedItem("Type").Value);
                                // isTempProject splits current-only from origin-plus-current
                                // exactly as for active pins.
                                if (isTempProject)
                                    projPinData.currentPinType = pinType;
                                else
                                {
                                    projPinData.originPinType = pinType;
                                    projPinData.currentPinType = pinType;
                                }
                                break;
                            case "AnchorPinPos":
                                Vector3 pinPos = new Vector3()
                                {
                                    x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value),
                                    y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value),
                                    z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value)
                                };

                                if (isTempProject)
                                    projPinData.currentPosition = pinPos;
                                else
                                {
                                    projPinData.originPosition = pinPos;
                                    projPinData.currentPosition = pinPos;
                                }
                                break;
                            case "AnchorPinRotate":
                                Quaternion pinRotate = new Quaternion()
                                {
                                    x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value),
                                    y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value),
                                    z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value),
                                    w = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("w").Value)
                                };

                                if (isTempProject)
                                    projPinData.currentRotation = pinRotate;
                                else
                                {
                                    projPinData.originRotation = pinRotate;
                                    projPinData.currentRotation = pinRotate;
                                }
                                break;
                            // As with active pins, a plain element that follows its Orig
                            // counterpart in a non-temporary project overwrites the origin value
                            // the Orig element set.
                            case "AnchorPinTypeOrig":
                                projPinData.originPinType = ConvertUnitEX.IntParse(anchorPin.Attributes.GetNamedItem("Type").Value);
                                break;
                            case "AnchorPinPosOrig":
                                projPinData.originPosition.x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value);
                                projPinData.originPosition.y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value);
                                projPinData.originPosition.z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value);
                                break;
                            case "AnchorPinRotateOrig":
                                projPinData.originRotation.x = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("x").Value);
                                projPinData.originRotation.y = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("y").Value);
                                projPinData.originRotation.z = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("z").Value);
                                projPinData.originRotation.w = ConvertUnitEX.FloatParse(anchorPin.Attributes.GetNamedItem("w").Value);
                                break;
                            case "AnchorPinEdit":
                                projPinData.isChanged = ConvertUnitEX.BoolParse(anchorPin.Attributes.GetNamedItem("edit").Value);
                                break;
                            case "AnchorPinCreatedByProject":
                                // Same inversion of the new attribute as in the active pin parser.
                                projPinData.isGeneratedByProject = !ConvertUnitEX.BoolParse(anchorPin.Attributes.GetNamedItem("new").Value);
                                break;
                        }
                    }

                    // Keys run 1..N in document order among AnchorPinData elements only. The pin's
                    // own pinNumber is set to the same value.
                    pinCnt = projDelAnchorPins.Count + 1;
                    projPinData.pinNumber = pinCnt;
                    projDelAnchorPins.Add(pinCnt, projPinData);
                }
            }
        }

        private void SetProjectNerveCanal(ProjectNerveCanalData nerveRight, ProjectNerveCanalData nerveLeft, XmlNodeList xmlList)
        {
            // Both targets and a non-empty list are needed. Otherwise the method returns before
            // either list is cleared.
            if (nerveRight == null || nerveLeft == null || xmlList == null || xmlList.Count <= 0)
                return;

            XmlNode childNode = null;
            XmlNodeList nodeList = null;
            XmlNodeList valueList = null;
            XmlNode nerveValue = null;

            // Both sides are cleared even if the XML has only one side, so a side with no element
            // ends up empty rather than keeping old points.
            nerveLeft.nerveCanals.Clear();
            nerveRight.nerveCanals.Clear();

            List<NerveCanalValue> nerves = null;
            for (int no = 0; no < xmlList.Count; no++)
            {
                childNode = xmlList[no];
                nodeList = childNode.ChildNodes;

                // The element name picks the list that its NerveCanal children are appended to.
                // Repeated LeftNerveCanal or RightNerveCanal elements add to the same list rather
                // than replacing it.
                if (childNode.Name.Equals("LeftNerveCanal"))
                    nerves = nerveLeft.nerveCanals;
                else if(childNode.Name.Equals("RightNerveCanal"))
                    nerves = nerveRight.nerveCanals;
                else
                {
                    // An unrecognised element resets the target and skips its children entirely.
                    nerves = null;
                    continue;
                }

                for (int nos = 0; nos < nodeList.Count; nos++)
                {
                    XmlNode nerveNode = nodeList[nos];
                    valueList = nerveNode.ChildNodes;
                    // Each NerveCanal child becomes one point, appended in document order. Other
                    // child names are ignored.
                    if (nerveNode.Name.Equals("NerveCanal"))
                    {
                        NerveCanalValue nerve = new NerveCanalValue();
                        for (int nosd = 0; nosd < valueList.Count; nosd++)
                        {
                            nerveValue = valueList[nosd];
                            switch (nerveValue.Name)
                            {
                                case "Pos":
                                    // Pos fills a three-component position from required x, y and
                                    // z attributes.
                                    nerve.position.x = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    nerve.position.y = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("y").Value);
                                    nerve.position.z = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("z").Value);
                                    break;
                                case "PanoramaPos":
                                    // PanoramaPos and SectionPos read only x and y.
                                    nerve.panoramaPos.x = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    nerve.panoramaPos.y = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("y").Value);
                                    break;
                                case "PlanePos":
                                    nerve.planePos.x = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    // PlanePos stores the z attribute in planePos.y, so its second
                                    // component comes from z, not y.
                                    nerve.planePos.y = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("z").Value);
                                    break;
                                case "SectionPos":
                                    nerve.sectionPos.x = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    nerve.sectionPos.y = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("y").Value);
                                    break;
                                case "AxisDir":
                                    // AxisDir is read component by component, with no
                                    // normalisation.
                                    nerve.axisDir.x = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    nerve.axisDir.y = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("y").Value);
                                    nerve.axisDir.z = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("z").Value);
                                    break;
                                // Diameter and Radius both read an attribute named R. Which field
                                // is filled depends only on the element name.
                                case "Diameter":
                                    nerve.diameter = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("R").Value);
                                    break;
                                case "Radius":
                                    nerve.radius = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("R").Value);
                                    break;
                                case "Angle":
                                    // Angle is a single value taken from the x attribute.
                                    nerve.angle = ConvertUnitEX.FloatParse(nerveValue.Attributes.GetNamedItem("x").Value);
                                    break;
                            }
                        }

                        // When diameter is not above zero after parsing, the radius value is
                        // copied into it unchanged, not doubled. Example: a point with only Radius
                        // R="1.5", whose diameter was never set above zero, gets diameter 1.5. A
                        // point with Diameter R="2.0" keeps 2.0 whatever its radius is.
                        if (nerve.diameter <= 0)
                            nerve.diameter = nerve.radius;

                        // The point is added to whichever side's list was chosen above.
                        nerves.Add(nerve);
                    }
                }
            }
        }
    }
}
