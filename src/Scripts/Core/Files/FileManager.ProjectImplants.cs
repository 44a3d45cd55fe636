/*
 * Saves the user's option settings to an XML file and rebuilds a project's implant list from
 * project XML. OptionSave writes every option as an attribute of one root element and stores the
 * file in an OPTION folder under the persistent path. SetProjectImplant clears the target
 * dictionary and creates one ProjectImplantData per "ImplantData" element, keyed by its tooth
 * number. Each child node of that element goes first to SetImplantProjectBasicInfo and then to
 * SetImplantProjectOriginInfo. The flag isTempProject decides which values a node fills. For a
 * temp project, plain nodes fill only the current values and nodes ending in "Orig" fill the
 * origin values; otherwise plain nodes fill both and the "Orig" nodes are ignored. Abutment type
 * codes saved without a sub type are split into a base type and a sub type by GetChangeSubType.
 */
namespace SysaTix.Core.Files
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Defines;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class FileManager : MonoBehaviour
    {
        /// <summary>
        /// Builds the XML document in memory, creates the folder if needed, then saves the file. It
        /// returns false only when XmlDocument.Save throws, and the exception message is logged.
        /// Any exception from the directory check or from creating the folder is outside the try
        /// block, so it reaches the caller instead of producing false.
        /// </summary>
        public bool OptionSave()
        {
            XmlDocument _xml = new XmlDocument();
            XmlDeclaration _declaration = _xml.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
            _xml.AppendChild(_declaration);
            XmlElement _element = _xml.CreateElement("Options");
            _element.SetAttribute("language", this._optionValue.language);
            // Each colour channel is stored as its own attribute (bg_a, bg_r, bg_g, bg_b), not as
            // one packed value. All numbers are formatted with numberCulture rather than the
            // thread's current culture, so a reader must parse them with a matching culture.
            _element.SetAttribute("bg_a", this._optionValue.projectBGColor.a.ToString(this.numberCulture));
            _element.SetAttribute("bg_r", this._optionValue.projectBGColor.r.ToString(this.numberCulture));
            _element.SetAttribute("bg_g", this._optionValue.projectBGColor.g.ToString(this.numberCulture));
            _element.SetAttribute("bg_b", this._optionValue.projectBGColor.b.ToString(this.numberCulture));
            _element.SetAttribute("ct_zoom", this._optionValue.ctCamZoomSpeed.ToString(this.numberCulture));
            _element.SetAttribute("ct_move", this._optionValue.ctCamMoveSpeed.ToString(this.numberCulture));
            _element.SetAttribute("stl_zoom", this._optionValue.stlCamZoomSpeed.ToString(this.numberCulture));
            _element.SetAttribute("stl_move", this._optionValue.stlCamMoveSpeed.ToString(this.numberCulture));
            _element.SetAttribute("stl_rotate", this._optionValue.stlCamRotateSpeed.ToString(this.numberCulture));
            // bool.ToString ignores the format provider and writes "True" or "False", so these
            // three boolean attributes hold text and not numbers.
            _element.SetAttribute("sound", this._optionValue.useEffectSound.ToString(this.numberCulture));
            _element.SetAttribute("history", this._optionValue.showHistory.ToString(this.numberCulture));
            // The enum is cast to int first, so the file stores its numeric value rather than its
            // member name.
            _element.SetAttribute("dental_type", ((int)this._optionValue.dentalType).ToString(this.numberCulture));
            _element.SetAttribute("resolution_w", this._optionValue.resolution_w.ToString(this.numberCulture));
            _element.SetAttribute("resolution_h", this._optionValue.resolution_h.ToString(this.numberCulture));
            _element.SetAttribute("fullscreen", this._optionValue.fullscreen.ToString(this.numberCulture));

            // The root element is appended after the declaration, and it is the only element
            // appended, because an XmlDocument allows just one root element.
            _xml.AppendChild(_element);

            // The path is built in two steps so that the folder can be checked and created before
            // the file name is added. For example, if the persistent path is P, the folder is P +
            // "OPTION/" and the file is P + "OPTION/option.xml".
            StringBuilder _sb = new StringBuilder();
            _sb.Append(FilePath.GetPersistentPath());
            _sb.Append("OPTION/");

            if (!System.IO.Directory.Exists(_sb.ToString()))
            {
                System.IO.Directory.CreateDirectory(_sb.ToString());
            }

            _sb.Append("option.xml");
            
            try
            {
                // XmlDocument.Save overwrites an existing file at this path, so only the latest
                // options are kept.
                _xml.Save(_sb.ToString());
            }
            catch (Exception e)
            {

                // Environment.TickCount is included so that separate failures can be told apart in
                // the log.
                Debug.Log("option xml save fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }


            return true;

        }

        /// <summary>
        /// Converts an abutment type saved as a single code from 0 to 8 into a pair of base type
        /// and sub type. For example, type 6 gives base 2 and sub 1, and type 0 gives base 3 and
        /// sub 0. Callers pass the same variable as both type and baseType. This is safe because
        /// type is a by-value copy, so the switch still reads the original code. For a code outside
        /// 0 to 8, neither ref argument is assigned: the base type keeps the code unchanged and the
        /// sub type keeps the caller's 0.
        /// </summary>
        private static void GetChangeSubType(int type, ref int baseType, ref int subType)
        {
            switch (type)
            {
                case 0:
                    baseType = 3;
                    subType = 0;
                    break;
                case 1:
                    baseType = 0;
                    subType = 1;
                    break;
                case 2:
                    baseType = 0;
                    subType = 2;
                    break;
                case 3:
                    baseType = 0;
                    subType = 0;
                    break;
                case 4:
                    baseType = 1;
                    subType = 0;
                    break;
                case 5:
                    baseType = 2;
                    subType = 0;
                    break;
                case 6:
                    baseType = 2;
                    subType = 1;
                    break;
                case 7:
                    baseType = 2;
                    subType = 2;
                    break;
                case 8:
                    baseType = 3;
                    subType = 1;
                    break;
            }
        }

        /// <summary>
        /// Reads one child node of an ImplantData element and dispatches on its element name; any
        /// other name is ignored. For a temp project it writes only the current fields. Otherwise
        /// it writes the same value into both the origin and the current fields, so the loaded
        /// state also becomes the origin baseline. Attributes read through GetNamedItem(...).Value
        /// are required: GetNamedItem returns null for a missing attribute, and reading Value then
        /// throws. Attributes that are null-checked first are optional.
        /// </summary>
        private void SetImplantProjectBasicInfo(XmlNode xmlNode, bool isTempProject, ref ProjectImplantData implant)
        {
            if (xmlNode == null)
                return;

            switch (xmlNode.Name)
            {
                case "ImplantCompany":
                    string companyName = xmlNode.Attributes.GetNamedItem("Company").Value;
                    if (isTempProject)
                        implant.currentCompanyName = companyName;
                    else
                    {
                        implant.originCompanyName = companyName;
                        implant.currentCompanyName = companyName;
                    }

                    // The Code attribute is optional. When it is absent, the code fields keep
                    // whatever value the implant already holds.
                    XmlNode CompanyCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (CompanyCode != null)
                    {
                        if (isTempProject)
                            implant.currentCompanyCode = CompanyCode.Value;
                        else
                        {
                            implant.originCompanyCode = CompanyCode.Value;
                            implant.currentCompanyCode = CompanyCode.Value;
                        }
                    }
                    break;
                case "BrandName":
                    string brandName = xmlNode.Attributes.GetNamedItem("Brand").Value;
                    if (isTempProject)
                        implant.currentBrandName = brandName;
                    else
                    {
                        implant.originBrandName = brandName;
                        implant.currentBrandName = brandName;
                    }
                    XmlNode brandCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (brandCode != null)
                    {
                        if (isTempProject)
                            implant.currentBrandCode = brandCode.Value;
                        else
                        {
                            implant.originBrandCode = brandCode.Value;
                            implant.currentBrandCode = brandCode.Value;
                        }
                    }
                    break;
                case "ImplantName":
                    string implantName = xmlNode.Attributes.GetNamedItem("Implant").Value;
                    if (isTempProject)
                        implant.currentImplantName = implantName;
                    else
                    {
                        implant.originImplantName = implantName;
                        implant.currentImplantName = implantName;
                    }
                    XmlNode implantCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (implantCode != null)
                    {
                        if (isTempProject)
                            implant.currentImplantCode = implantCode.Value;
                        else
                        {
                            implant.originImplantCode = implantCode.Value;
                            implant.currentImplantCode = implantCode.Value;
                        }
                    }
                    break;
                case "ImplantType":
                    // When AbtmentSubType is missing, AbtmentType is treated as the older single
                    // code and split by GetChangeSubType. For example, AbtmentType="0" with no sub
                    // type gives base 3 and sub 0. When the attribute is present, AbtmentType is
                    // used directly as the base type.
                    int abutmentBaseType = ConvertUnitEX.IntParse(xmlNode.Attributes.GetNamedItem("AbtmentType").Value);
                    int abutmentSubType = 0;
                    if (xmlNode.Attributes.GetNamedItem("AbtmentSubType") == null)
                    {
                        GetChangeSubType(abutmentBaseType, ref abutmentBaseType, ref abutmentSubType);
                    }
                    else
                    {
                        abutmentSubType = ConvertUnitEX.IntParse(xmlNode.Attributes.GetNamedItem("AbtmentSubType").Value);
                    }

                    XmlNode abutmentOffsetHeightNode = xmlNode.Attributes.GetNamedItem("AbutmentOffsetHeight");
                    // AbutmentOffsetHeight is optional and defaults to 0 when the attribute is
                    // absent.
                    float abutmentOffsetHeight = abutmentOffsetHeightNode != null ? ConvertUnitEX.FloatParse(abutmentOffsetHeightNode.Value) : 0f;

                    // The pair base 3 with sub 2 is always stored as base 3 with sub 0. For
                    // example, AbtmentType="3" with AbtmentSubType="2" ends up with a sub type of
                    // 0. GetChangeSubType never produces this pair, so this check only affects
                    // files that store the sub type explicitly.
                    if (abutmentBaseType == 3 && abutmentSubType == 2)
                        abutmentSubType = 0;

                    if (isTempProject)
                    {
                        implant.currentAbutmentBaseType = abutmentBaseType;
                        implant.currentAbutmentSubType = abutmentSubType;
                        implant.currentAbutmentOffsetHeight = abutmentOffsetHeight;
                    }
                    else
                    {
                        implant.originAbutmentBaseType = abutmentBaseType;
                        implant.originAbutmentSubType = abutmentSubType;
                        implant.originAbutmentOffsetHeight = abutmentOffsetHeight;
                        implant.currentAbutmentBaseType = abutmentBaseType;
                        implant.currentAbutmentSubType = abutmentSubType;
                        implant.currentAbutmentOffsetHeight = abutmentOffsetHeight;
                    }
                    break;
                case "ImplantRotate":
                    // All four quaternion components are taken as stored and the result is not
                    // normalized, so it keeps whatever precision the file has.
                    Quaternion rotation = new Quaternion()
                    {
                        x = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("x").Value),
                        y = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("y").Value),
                        z = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("z").Value),
                        w = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("w").Value)
                    };

                    float rotateYaw = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Yaw").Value);
                    // YawKeyInput is optional and defaults to 0, while Yaw is required.
                    float yawKeyInput = 0;
                    if (xmlNode.Attributes.GetNamedItem("YawKeyInput") != null)
                    {
                        yawKeyInput = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("YawKeyInput").Value);
                    }

                    if (isTempProject)
                    {
                        implant.currentRotation = rotation;
                        implant.currentRotateYaw = rotateYaw;
                        implant.currentYawKeyInput = yawKeyInput;
                    }
                    else
                    {
                        implant.originRotation = rotation;
                        implant.originRotateYaw = rotateYaw;
                        implant.originYawKeyInput = yawKeyInput;
                        implant.currentRotation = rotation;
                        implant.currentRotateYaw = rotateYaw;
                        implant.currentYawKeyInput = yawKeyInput;
                    }
                    break;
                case "ImplantSize":
                    // Diameter and Length are required, while Cuff is optional and defaults to 0.
                    float diameter = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Diameter").Value);
                    float length = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Length").Value);
                    XmlNode cuffNode = xmlNode.Attributes.GetNamedItem("Cuff");
                    float cuff = cuffNode != null ? ConvertUnitEX.FloatParse(cuffNode.Value) : 0f;
                    if (isTempProject)
                    {
                        implant.currentDiameter = diameter;
                        implant.currentLength = length;
                        implant.currentCuff = cuff;
                    }
                    else
                    {
                        implant.originDiameter = diameter;
                        implant.originLength = length;
                        implant.originCuff = cuff;
                        implant.currentDiameter = diameter;
                        implant.currentLength = length;
                        implant.currentCuff = cuff;
                    }
                    break;
                case "ImplantPos":
                    // All three coordinates are required. The position is taken as it is stored,
                    // with no conversion.
                    Vector3 position = new Vector3()
                    {
                        x = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("x").Value),
                        y = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("y").Value),
                        z = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("z").Value)
                    };

                    if (isTempProject)
                    {
                        implant.currentPosition = position;
                    }
                    else
                    {
                        implant.originPosition = position;
                        implant.currentPosition = position;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles only the origin-related nodes and the two status flags, and only for temp
        /// projects. For a non-temp project it returns at once, because there
        /// SetImplantProjectBasicInfo has already filled the origin fields from the plain nodes.
        /// The node names here all differ from those in the basic-info method, so each node is
        /// handled by at most one of the two methods.
        /// </summary>
        private void SetImplantProjectOriginInfo(XmlNode xmlNode, bool isTempProject, ref ProjectImplantData implant)
        {
            if (xmlNode == null || !isTempProject)
                return;

            switch (xmlNode.Name)
            {
                case "ImplantCompanyOrig":
                    // This writes only the origin field. For a temp project, the current company
                    // name comes from the plain ImplantCompany node instead.
                    implant.originCompanyName = xmlNode.Attributes.GetNamedItem("Company").Value;
                    var CompanyCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (CompanyCode != null)
                        implant.originCompanyCode = CompanyCode.Value;
                    break;
                case "BrandNameOrig":
                    implant.originBrandName = xmlNode.Attributes.GetNamedItem("Brand").Value;
                    var brandCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (brandCode != null)
                        implant.originBrandCode = brandCode.Value;
                    break;
                case "ImplantNameOrig":
                    implant.originImplantName = xmlNode.Attributes.GetNamedItem("Implant").Value;
                    var implantCode = xmlNode.Attributes.GetNamedItem("Code");
                    if (implantCode != null)
                        implant.originImplantCode = implantCode.Value;
                    break;
                case "ImplantTypeOrig":
                    // The legacy type mapping and the folding of base 3 with sub 2 follow the same
                    // steps as the plain ImplantType node, so the origin and current abutment
                    // values are read with identical rules.
                    int abutmentBaseType = ConvertUnitEX.IntParse(xmlNode.Attributes.GetNamedItem("AbtmentType").Value);
                    int abutmentSubType = 0;
                    if (xmlNode.Attributes.GetNamedItem("AbtmentSubType") == null)
                    {
                        GetChangeSubType(abutmentBaseType, ref abutmentBaseType, ref abutmentSubType);
                    }
                    else
                    {
                        abutmentSubType = ConvertUnitEX.IntParse(xmlNode.Attributes.GetNamedItem("AbtmentSubType").Value);
                    }

                    var abutmentOffsetHeightNode = xmlNode.Attributes.GetNamedItem("AbutmentOffsetHeight");
                    float abutmentOffsetHeight = abutmentOffsetHeightNode != null ? ConvertUnitEX.FloatParse(abutmentOffsetHeightNode.Value) : 0f;
                    if (abutmentBaseType == 3 && abutmentSubType == 2)
                        abutmentSubType = 0;

                    implant.originAbutmentBaseType = abutmentBaseType;
                    implant.originAbutmentSubType = abutmentSubType;
                    implant.originAbutmentOffsetHeight = abutmentOffsetHeight;
                    break;
                case "ImplantRotateOrig":
                    // The origin rotation is written one component at a time into the existing
                    // field, not replaced with a newly built quaternion. All four components are
                    // still required.
                    implant.originRotation.x = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("x").Value);
                    implant.originRotation.y = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("y").Value);
                    implant.originRotation.z = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("z").Value);
                    implant.originRotation.w = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("w").Value);
                    implant.originRotateYaw = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Yaw").Value);
                    // When YawKeyInput is absent, originYawKeyInput is not assigned and keeps its
                    // existing value.
                    if (xmlNode.Attributes.GetNamedItem("YawKeyInput") != null)
                    {
                        implant.originYawKeyInput = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("YawKeyInput").Value);
                    }
                    break;
                case "ImplantSizeOrig":
                    implant.originDiameter = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Diameter").Value);
                    implant.originLength = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("Length").Value);
                    var cuffNode = xmlNode.Attributes.GetNamedItem("Cuff");
                    // Cuff is optional here as well; when it is missing the origin cuff becomes 0.
                    implant.originCuff = cuffNode != null ? ConvertUnitEX.FloatParse(cuffNode.Value) : 0f;
                    break;
                case "ImplantPosOrig":
                    implant.originPosition.x = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("x").Value);
                    implant.originPosition.y = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("y").Value);
                    implant.originPosition.z = ConvertUnitEX.FloatParse(xmlNode.Attributes.GetNamedItem("z").Value);
                    break;
                case "ImplantEdit":
                    // The edit flag is read only from temp-project files, because the method
                    // returns earlier for any other project.
                    implant.isChanged = ConvertUnitEX.BoolParse(xmlNode.Attributes.GetNamedItem("edit").Value);
                    break;
                case "ImplantCreatedByProject":
                    // The flag is the inverse of the "new" attribute: when BoolParse yields true,
                    // isGeneratedByProject becomes false. This overrides the default of true that
                    // SetProjectImplant sets before reading the child nodes.
                    implant.isGeneratedByProject = !ConvertUnitEX.BoolParse(xmlNode.Attributes.GetNamedItem("new").Value);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds projImplants from the given element list. If the dictionary is null or the list
        /// is null or empty, it returns before clearing, so the existing entries stay untouched.
        /// Otherwise every earlier entry is removed before parsing starts.
        /// </summary>
        private void SetProjectImplant(Dictionary<int, ProjectImplantData> projImplants, XmlNodeList xmlList, bool isTempProject)
        {
            if (projImplants == null || xmlList == null || xmlList.Count <= 0)
                return;

            XmlNode xmlNode = null;
            XmlNodeList xmlSubNodeList = null;
            XmlNode xmlSubNode = null;

            projImplants.Clear();
            for (int i = 0; i < xmlList.Count; ++i)
            {
                xmlNode = xmlList[i];
                xmlSubNodeList = xmlNode.ChildNodes;
                // Only elements named ImplantData become implants; any other element in the list
                // is skipped.
                if (xmlNode.Name.Equals("ImplantData"))
                {
                    ProjectImplantData implant = new ProjectImplantData();
                    // The implant starts with this flag set to true. Only an
                    // ImplantCreatedByProject node, read for a temp project, can change it.
                    implant.isGeneratedByProject = true;
                    // Num is required and becomes the dictionary key. Dictionary.Add throws if two
                    // ImplantData elements have the same tooth number.
                    implant.teethNumber = ConvertUnitEX.IntParse(xmlNode.Attributes.GetNamedItem("Num").Value);

                    for (int j = 0; j < xmlSubNodeList.Count; ++j)
                    {
                        xmlSubNode = xmlSubNodeList[j];
                        // Every child node is passed to both methods. The basic-info method sets
                        // the current fields, and for a non-temp project also the origin fields.
                        // The origin-info method acts only for temp projects and only on the
                        // "Orig" nodes and the flag nodes.
                        SetImplantProjectBasicInfo(xmlSubNode, isTempProject, ref implant);
                        SetImplantProjectOriginInfo(xmlSubNode, isTempProject, ref implant);
                    }

                    projImplants.Add(implant.teethNumber, implant);
                }
            }
        }

        /// <summary>
        /// Reads one implant child node with the same rules as SetImplantProjectBasicInfo. It
        /// matches the same element names, checks the same required and optional attributes, and
        /// splits values between origin and current fields in the same way. The two methods handle
        /// the node format identically, so a change to that format needs the same edit in both.
        /// </summary>
        private void SetDeleteImplantProjectBasicInfo(XmlNode node, bool isTempProject, ref ProjectImplantData implant)
        {
            if (node == null)
                return;

            switch (node.Name)
            {
                case "ImplantCompany":
                    // Company is required, and reading its value throws when the attribute is
                    // missing. The Code attribute below is optional.
                    string companyName = node.Attributes.GetNamedItem("Company").Value;
                    if (isTempProject)
                        implant.currentCompanyName = companyName;
                    else
                    {
                        implant.originCompanyName = companyName;
                        implant.currentCompanyName = companyName;
                    }

                    XmlNode CompanyCode = node.Attributes.GetNamedItem("Code");
                    if (CompanyCode != null)
                    {
                        if (isTempProject)
                            implant.currentCompanyCode = CompanyCode.Value;
                        else
                        {
                            implant.originCompanyCode = CompanyCode.Value;
                            implant.currentCompanyCode = CompanyCode.Value;
                        }
                    }
                    break;
                case "BrandName":
                    // For a temp project only the current brand is set. Any origin brand comes
                    // from elsewhere.
                    string brandName = node.Attributes.GetNamedItem("Brand").Value;
                    if (isTempProject) 
                        implant.currentBrandName = brandName;
                    else
                    {
                        implant.originBrandName = brandName;
                        implant.currentBrandName = brandName;
                    }
                    XmlNode brandCode = node.Attributes.GetNamedItem("Code");
                    if (brandCode != null)
                    {
                        if (isTempProject)
                            implant.currentBrandCode = brandCode.Value;
                        else
                        {

                            implant.originBrandCode = brandCode.Value;
                            implant.currentBrandCode = brandCode.Value;
                        }
                    }
                    break;
                case "ImplantName":
                    // Implant is required here too. The optional Code attribute updates only the
                    // fields chosen by isTempProject.
                    string implantName = node.Attributes.GetNamedItem("Implant").Value;
                    if (isTempProject)
                        implant.currentImplantName = implantName;
                    else
                    {
                        implant.originImplantName = implantName;
                        implant.currentImplantName = implantName;
                    }
                    XmlNode implantCode = node.Attributes.GetNamedItem("Code");
                    if (implantCode != null)
                    {
                        if (isTempProject)
                            implant.currentImplantCode = implantCode.Value;
                        else
                        {
                            implant.originImplantCode = implantCode.Value;
                            implant.currentImplantCode = implantCode.Value;
                        }
                    }
                    break;
                case "ImplantType":
                    // A missing AbtmentSubType means the older single code is split by
                    // GetChangeSubType. For example, AbtmentType="8" gives base 3 and sub 1.
                    int abutmentBaseType = ConvertUnitEX.IntParse(node.Attributes.GetNamedItem("AbtmentType").Value);
                    int abutmentSubType = 0;
                    if (node.Attributes.GetNamedItem("AbtmentSubType") == null)
                    {
                        GetChangeSubType(abutmentBaseType, ref abutmentBaseType, ref abutmentSubType);
                    }
                    else
                    {
                        abutmentSubType = ConvertUnitEX.IntParse(node.Attributes.GetNamedItem("AbtmentSubType").Value);
                    }

                    XmlNode abutmentOffsetHeightNode = node.Attributes.GetNamedItem("AbutmentOffsetHeight");
                    float abutmentOffsetHeight = abutmentOffsetHeightNode != null ? ConvertUnitEX.FloatParse(abutmentOffsetHeightNode.Value) : 0f;

                    // As in the other reader, base 3 with sub 2 is folded to sub 0 before the
                    // values are stored.
                    if (abutmentBaseType == 3 && abutmentSubType == 2)
                        abutmentSubType = 0;

                    if (isTempProject)
                    {
                        implant.currentAbutmentBaseType = abutmentBaseType;
                        implant.currentAbutmentSubType = abutmentSubType;
                        implant.currentAbutmentOffsetHeight = abutmentOffsetHeight;
                    }
                    else
                    {
                        implant.originAbutmentBaseType = abutmentBaseType;
                        implant.originAbutmentSubType = abutmentSubType;
                        implant.originAbutmentOffsetHeight = abutmentOffsetHeight;
                        implant.currentAbutmentBaseType = abutmentBaseType;
                        implant.currentAbutmentSubType = abutmentSubType;
                        implant.currentAbutmentOffsetHeight = abutmentOffsetHeight;
                    }
                    break;
                case "ImplantRotate":
                    // All four quaternion components and Yaw are required; YawKeyInput defaults to
                    // 0.
                    Quaternion rotation = new Quaternion()
                    {
                        x = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("x").Value),
                        y = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("y").Value),
                        z = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("z").Value),
                        w = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("w").Value)
                    };

                    float rotateYaw = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Yaw").Value);
                    float yawKeyInput = 0;
                    if (node.Attributes.GetNamedItem("YawKeyInput") != null)
                    {
                        yawKeyInput = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("YawKeyInput").Value);
                    }

                    if (isTempProject) 
                    {
                        implant.currentRotation = rotation;
                        implant.currentRotateYaw = rotateYaw;
                        implant.currentYawKeyInput = yawKeyInput;
                    }
                    else
                    {
                        implant.originRotation = rotation;
                        implant.originRotateYaw = rotateYaw;
                        implant.originYawKeyInput = yawKeyInput;
                        implant.currentRotation = rotation;
                        implant.currentRotateYaw = rotateYaw;
                        implant.currentYawKeyInput = yawKeyInput;
                    }
                    break;
                case "ImplantSize":
                    float diameter = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Diameter").Value);
                    float length = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("Length").Value);
                    XmlNode cuffNode = node.Attributes.GetNamedItem("Cuff");
                    // A missing Cuff attribute gives 0, while a missing Diameter or Length throws.
                    float cuff = cuffNode != null ? ConvertUnitEX.FloatParse(cuffNode.Value) : 0f;
                    if (isTempProject)
                    {
                        implant.currentDiameter = diameter;
                        implant.currentLength = length;
                        implant.currentCuff = cuff;
                    }
                    else
                    {
                        implant.originDiameter = diameter;
                        implant.originLength = length;
                        implant.originCuff = cuff;
                        implant.currentDiameter = diameter;
                        implant.currentLength = length;
                        implant.currentCuff = cuff;
                    }
                    break;
                case "ImplantPos":
                    // The position is built from three required coordinates. It goes to the
                    // current position only for a temp project, and to both the origin and the
                    // current position otherwise.
                    Vector3 position = new Vector3()
                    {
                        x = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("x").Value),
                        y = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("y").Value),
                        z = ConvertUnitEX.FloatParse(node.Attributes.GetNamedItem("z").Value)
                    };

                    if (isTempProject)
                    {
                        implant.currentPosition = position;
                    }
                    else
                    {
                        implant.originPosition = position;
                        implant.currentPosition = position;
                    }
                    break;
            }
        }
    }
}
