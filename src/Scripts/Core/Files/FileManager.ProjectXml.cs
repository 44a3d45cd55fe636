/*
 * Builds the project save file as an XmlDocument from the manager's stored project state.
 * GetXMLProject writes a version header and a prebuilt inner-XML string, then passes one shared
 * document and its Project element to each AddXxxToXML helper. Each helper checks its inputs,
 * builds a group element and appends it to that parent. The isTempProject flag decides how much is
 * written: temporary saves add original ("Orig") values, edit and creation flags, and the groups
 * for deleted items; normal saves omit them. All numbers are written with numberCulture, with
 * fixed digit counts per kind of value.
 */
using System.Collections.Generic;
using System.Xml;
using SysaTix.Core.Defines;
using UnityEngine;

namespace SysaTix.Core.Files
{
    public partial class FileManager: MonoBehaviour
    {
        #region 프로젝트 작업 내용 정보를 xml로 넣기
        /// <summary>
        /// 삭제한 임플란트 프로젝트 정보 XML에 넣기
        /// </summary>
        /// <param name="projDelImplants">임플란트 삭제 정보</param>
        /// <param name="xmlDoc">XML 문서</param>
        /// <param name="parentElement">XML 노드</param>
        /// <param name="isTempProject">임시 저장이면</param>
        private void AddDeletedImplantDataToXML(Dictionary<int, ProjectImplantData> projDelImplants, 
            XmlDocument xmlDoc, XmlElement parentElement, bool isTempProject)
        {
            // A missing document or parent makes the method return without output, so the caller's
            // XML is left unchanged.
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // Deleted implants are written only for temporary saves; a normal save keeps no record
            // of them.
            if (false == isTempProject)
            {
                return;
            }

            // An empty dictionary writes no DeletedImplantDataGroup element at all, not even an
            // empty one.
            if (0 >= projDelImplants.Count)
            {
                return;
            }


            // The group is filled inside the loop and attached to the parent only after it. If no
            // entry passes the isGeneratedByProject filter, an empty DeletedImplantDataGroup is
            // still appended.
            XmlElement deleteImplantGroupElement = xmlDoc.CreateElement("DeletedImplantDataGroup");

            // key and value are reused on each pass and are overwritten in the dictionary's
            // enumeration order, so entries are written in that order rather than sorted by key.
            int key = 0;
            ProjectImplantData value = null;
            foreach (var item in projDelImplants)
            {
                key = item.Key;
                value = item.Value;

                // 프로젝트에서 생성된 임플란트만 저장
                if (true == value.isGeneratedByProject)
                {
                    //XML > Project > DeletedImplantDataGroup > ImplantData > Num
                    XmlElement implantDataElement = xmlDoc.CreateElement("ImplantData");
                    // The dictionary key is kept as the Num attribute, so the implant's slot
                    // number is written with its data; for example, key 36 becomes Num="36".
                    implantDataElement.SetAttribute("Num", key.ToString(numberCulture));

                    XmlElement implantCompanyElement = xmlDoc.CreateElement("ImplantCompany");
                    // Names and codes are written as given; SetAttribute escapes characters such
                    // as quotes and ampersands when the document is saved.
                    implantCompanyElement.SetAttribute("Company", value.currentCompanyName);
                    implantCompanyElement.SetAttribute("Code", value.currentCompanyCode);

                    XmlElement brandNameElement = xmlDoc.CreateElement("BrandName");
                    brandNameElement.SetAttribute("Brand", value.currentBrandName);
                    brandNameElement.SetAttribute("Code", value.currentBrandCode);

                    XmlElement implantNameElement = xmlDoc.CreateElement("ImplantName");
                    implantNameElement.SetAttribute("Implant", value.currentImplantName);
                    implantNameElement.SetAttribute("Code", value.currentImplantCode);

                    XmlElement implantSizeElement = xmlDoc.CreateElement("ImplantSize");
                    // Sizes use two decimals, so a diameter of 4.5 is written as "4.50" and 3.456
                    // as "3.46". The value is rounded, so more precise values are lost.
                    implantSizeElement.SetAttribute("Diameter", value.currentDiameter.ToString("F2", numberCulture));
                    implantSizeElement.SetAttribute("Length", value.currentLength.ToString("F2", numberCulture));
                    implantSizeElement.SetAttribute("Cuff", value.currentCuff.ToString("F2", numberCulture));

                    XmlElement implantTypeElement = xmlDoc.CreateElement("ImplantType");
                    // The abutment type values are written with ToString(numberCulture) and no
                    // fixed digit count.
                    implantTypeElement.SetAttribute("AbtmentType", value.currentAbutmentBaseType.ToString(numberCulture));
                    implantTypeElement.SetAttribute("AbtmentSubType", value.currentAbutmentSubType.ToString(numberCulture));
                    implantTypeElement.SetAttribute("AbutmentOffsetHeight", value.currentAbutmentOffsetHeight.ToString("F2", numberCulture));

                    XmlElement implantRotateElement = xmlDoc.CreateElement("ImplantRotate");
                    // Quaternion components keep nine decimals so a reloaded rotation matches
                    // closely; for example, 0.7071068 is written as "0.707106800".
                    implantRotateElement.SetAttribute("x", value.currentRotation.x.ToString("F9", numberCulture));
                    implantRotateElement.SetAttribute("y", value.currentRotation.y.ToString("F9", numberCulture));
                    implantRotateElement.SetAttribute("z", value.currentRotation.z.ToString("F9", numberCulture));
                    implantRotateElement.SetAttribute("w", value.currentRotation.w.ToString("F9", numberCulture));
                    // Yaw and its key-input value keep one decimal, so 12.34 is written as "12.3".
                    implantRotateElement.SetAttribute("Yaw", value.currentRotateYaw.ToString("F1", numberCulture));
                    implantRotateElement.SetAttribute("YawKeyInput", value.currentYawKeyInput.ToString("F1", numberCulture));

                    XmlElement implantPosElement = xmlDoc.CreateElement("ImplantPos");
                    // Positions keep three decimals, so 1.23456 is written as "1.235".
                    implantPosElement.SetAttribute("x", value.currentPosition.x.ToString("F3", numberCulture));
                    implantPosElement.SetAttribute("y", value.currentPosition.y.ToString("F3", numberCulture));
                    implantPosElement.SetAttribute("z", value.currentPosition.z.ToString("F3", numberCulture));

                    // xml 노드 조합
                    implantDataElement.AppendChild(implantCompanyElement);
                    // Child order is fixed: the current-state elements come first, then the Orig
                    // elements and flags appended below.
                    implantDataElement.AppendChild(brandNameElement);
                    implantDataElement.AppendChild(implantNameElement);
                    implantDataElement.AppendChild(implantSizeElement);
                    implantDataElement.AppendChild(implantTypeElement);
                    implantDataElement.AppendChild(implantRotateElement);
                    implantDataElement.AppendChild(implantPosElement);


                    // The Orig block mirrors the current block element for element, with the
                    // origin* fields and the same attribute names and formats. This lets current
                    // and original values be compared or restored.
                    XmlElement implantCompanyOrigElement = xmlDoc.CreateElement("ImplantCompanyOrig");
                    implantCompanyOrigElement.SetAttribute("Company", value.originCompanyName);
                    implantCompanyOrigElement.SetAttribute("Code", value.originCompanyCode);

                    XmlElement brandNameOrigElement = xmlDoc.CreateElement("BrandNameOrig");
                    brandNameOrigElement.SetAttribute("Brand", value.originBrandName);
                    brandNameOrigElement.SetAttribute("Code", value.originBrandCode);

                    XmlElement implantNameOrigElement = xmlDoc.CreateElement("ImplantNameOrig");
                    implantNameOrigElement.SetAttribute("Implant", value.originImplantName);
                    implantNameOrigElement.SetAttribute("Code", value.originImplantCode);

                    XmlElement implantSizeOrigElement = xmlDoc.CreateElement("ImplantSizeOrig");
                    implantSizeOrigElement.SetAttribute("Diameter", value.originDiameter.ToString("F2", numberCulture));
                    implantSizeOrigElement.SetAttribute("Length", value.originLength.ToString("F2", numberCulture));
                    implantSizeOrigElement.SetAttribute("Cuff", value.originCuff.ToString("F2", numberCulture));

                    XmlElement implantTypeOrigElement = xmlDoc.CreateElement("ImplantTypeOrig");
                    implantTypeOrigElement.SetAttribute("AbtmentType", value.originAbutmentBaseType.ToString(numberCulture));
                    implantTypeOrigElement.SetAttribute("AbtmentSubType", value.originAbutmentSubType.ToString(numberCulture));
                    implantTypeOrigElement.SetAttribute("AbutmentOffsetHeight", value.originAbutmentOffsetHeight.ToString("F2", numberCulture));

                    XmlElement implantRotateOrigElement = xmlDoc.CreateElement("ImplantRotateOrig");
                    implantRotateOrigElement.SetAttribute("x", value.originRotation.x.ToString("F9", numberCulture));
                    implantRotateOrigElement.SetAttribute("y", value.originRotation.y.ToString("F9", numberCulture));
                    implantRotateOrigElement.SetAttribute("z", value.originRotation.z.ToString("F9", numberCulture));
                    implantRotateOrigElement.SetAttribute("w", value.originRotation.w.ToString("F9", numberCulture));
                    implantRotateOrigElement.SetAttribute("Yaw", value.originRotateYaw.ToString("F1", numberCulture));
                    implantRotateOrigElement.SetAttribute("YawKeyInput", value.originYawKeyInput.ToString("F1", numberCulture));

                    XmlElement implantPosOrigElement = xmlDoc.CreateElement("ImplantPosOrig");
                    implantPosOrigElement.SetAttribute("x", value.originPosition.x.ToString("F3", numberCulture));
                    implantPosOrigElement.SetAttribute("y", value.originPosition.y.ToString("F3", numberCulture));
                    implantPosOrigElement.SetAttribute("z", value.originPosition.z.ToString("F3", numberCulture));

                    XmlElement implantEditElement = xmlDoc.CreateElement("ImplantEdit");
                    // bool.ToString writes "True" or "False" with a capital letter, unlike the
                    // lower-cased flags in the EZWaxup section.
                    implantEditElement.SetAttribute("edit", value.isChanged.ToString(numberCulture));

                    XmlElement implantNewElement = xmlDoc.CreateElement("ImplantCreatedByProject");
                    // The "new" attribute holds the negation of isGeneratedByProject, not the flag
                    // itself.
                    implantNewElement.SetAttribute("new", (!value.isGeneratedByProject).ToString(numberCulture));

                    // xml 노드 조합
                    implantDataElement.AppendChild(implantCompanyOrigElement);
                    implantDataElement.AppendChild(brandNameOrigElement);
                    implantDataElement.AppendChild(implantNameOrigElement);
                    implantDataElement.AppendChild(implantSizeOrigElement);
                    implantDataElement.AppendChild(implantTypeOrigElement);
                    implantDataElement.AppendChild(implantRotateOrigElement);
                    implantDataElement.AppendChild(implantPosOrigElement);
                    implantDataElement.AppendChild(implantEditElement);
                    implantDataElement.AppendChild(implantNewElement);

                    // 프로젝트에 삭제한 임플란트 노드 추가
                    deleteImplantGroupElement.AppendChild(implantDataElement);
                } // end of if - 프로젝트에서 생성된 임플란트는 xml에 넣기
            } // end of foreach

            // The group is attached last, after the Orig and flag children of every written entry.
            parentElement.AppendChild(deleteImplantGroupElement);

        }

        /// <summary>
        /// 앵커핀 프로젝트 정보 XML에 넣기
        /// </summary>
        /// <param name="projAnchorPins">앵커핀 정보</param>
        /// <param name="xmlDoc">XML 문서</param>
        /// <param name="parentElement">XML 노드</param>
        /// <param name="isTempProject">임시 프로젝트</param>
        private void AddAnchorPinDataToXML(Dictionary<int, ProjectAnchorPinData> projAnchorPins, XmlDocument xmlDoc, XmlElement parentElement, bool isTempProject)
        {
            // Returns without output when the document or parent is missing.
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // With no anchor pins, no AnchorPinDataGroup element is written.
            if (0 >= projAnchorPins.Count)
            {
                return;
            }

            //XML > Project > AnchorPinDataGroup > AnchorPinData
            XmlElement anchorPinGroupElement = xmlDoc.CreateElement("AnchorPinDataGroup");
            // Unlike implants, the dictionary key is not written, so each pin is identified only
            // by its position among AnchorPinData elements.
            ProjectAnchorPinData value = null;
            foreach (var item in projAnchorPins)
            {
                value = item.Value;

                // Every pin is written, whether or not it was created by the project; only the
                // extra Orig data depends on isTempProject.
                XmlElement anchorPinDataElement = xmlDoc.CreateElement("AnchorPinData");
                //XML > Project > AnchorPinDataGroup > AnchorPinData > AnchorPinType
                XmlElement anchorPinTypeElement = xmlDoc.CreateElement("AnchorPinType");
                // The pin type is written with ToString(numberCulture) and no fixed digit count.
                anchorPinTypeElement.SetAttribute("Type", value.currentPinType.ToString(numberCulture));

                XmlElement anchorPinPosElement = xmlDoc.CreateElement("AnchorPinPos");
                // Positions use three decimals and rotations nine, the same as implants, so 2.0 is
                // written as "2.000".
                anchorPinPosElement.SetAttribute("x", value.currentPosition.x.ToString("F3", numberCulture));
                anchorPinPosElement.SetAttribute("y", value.currentPosition.y.ToString("F3", numberCulture));
                anchorPinPosElement.SetAttribute("z", value.currentPosition.z.ToString("F3", numberCulture));

                XmlElement anchorPinRotateElement = xmlDoc.CreateElement("AnchorPinRotate");
                anchorPinRotateElement.SetAttribute("x", value.currentRotation.x.ToString("F9", numberCulture));
                anchorPinRotateElement.SetAttribute("y", value.currentRotation.y.ToString("F9", numberCulture));
                anchorPinRotateElement.SetAttribute("z", value.currentRotation.z.ToString("F9", numberCulture));
                anchorPinRotateElement.SetAttribute("w", value.currentRotation.w.ToString("F9", numberCulture));

                // Element Child 조합
                anchorPinDataElement.AppendChild(anchorPinTypeElement);
                // The current-state children come first: type, position, rotation.
                anchorPinDataElement.AppendChild(anchorPinPosElement);
                anchorPinDataElement.AppendChild(anchorPinRotateElement);

                // 임시 저장이면 - xml 에 추가 정보 넣기
                if (true == isTempProject)
                {
                    // Only temporary saves append the original type, position and rotation plus
                    // the edit and creation flags. A normal save's AnchorPinData therefore has
                    // three children instead of eight.
                    XmlElement anchorPinTypeOrgElement = xmlDoc.CreateElement("AnchorPinTypeOrig");
                    anchorPinTypeOrgElement.SetAttribute("Type", value.originPinType.ToString(numberCulture));

                    XmlElement anchorPinPosOrigElement = xmlDoc.CreateElement("AnchorPinPosOrig");
                    anchorPinPosOrigElement.SetAttribute("x", value.originPosition.x.ToString("F3", numberCulture));
                    anchorPinPosOrigElement.SetAttribute("y", value.originPosition.y.ToString("F3", numberCulture));
                    anchorPinPosOrigElement.SetAttribute("z", value.originPosition.z.ToString("F3", numberCulture));

                    XmlElement anchorPinRotationOrigElement = xmlDoc.CreateElement("AnchorPinRotateOrig");
                    anchorPinRotationOrigElement.SetAttribute("x", value.originRotation.x.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("y", value.originRotation.y.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("z", value.originRotation.z.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("w", value.originRotation.w.ToString("F9", numberCulture));

                    // isChanged is written as "True" or "False".
                    XmlElement anchorPinEditElement = xmlDoc.CreateElement("AnchorPinEdit");
                    anchorPinEditElement.SetAttribute("edit", value.isChanged.ToString(numberCulture));

                    XmlElement anchorPinNewElement = xmlDoc.CreateElement("AnchorPinCreatedByProject");
                    // As for implants, the "new" attribute stores the negation of
                    // isGeneratedByProject.
                    anchorPinNewElement.SetAttribute("new", (!value.isGeneratedByProject).ToString(numberCulture));

                    anchorPinDataElement.AppendChild(anchorPinTypeOrgElement);
                    anchorPinDataElement.AppendChild(anchorPinPosOrigElement);
                    anchorPinDataElement.AppendChild(anchorPinRotationOrigElement);
                    anchorPinDataElement.AppendChild(anchorPinEditElement);
                    anchorPinDataElement.AppendChild(anchorPinNewElement);
                }

                // xml AnchorPinDataGroup에 앵커핀 노드 추가
                anchorPinGroupElement.AppendChild(anchorPinDataElement);
            } // end of foreach - 앵커핀 프로젝트 정보 XML에 넣기

            // The filled group is attached to the parent once, after all pins are written.
            parentElement.AppendChild(anchorPinGroupElement);
        }

        /// <summary>
        /// 삭제한 앵커핀 프로젝트 정보 XML에 넣기
        /// </summary>
        /// <param name="projDelAnchorPins">앵커핀 삭제 정보</param>
        /// <param name="xmlDoc">XML 문서</param>
        /// <param name="parentElement">XML 노드</param>
        /// <param name="isTempProject">임시 저장이면</param>
        private void AddDeletedAnchorPinDataToXML(Dictionary<int, ProjectAnchorPinData> projDelAnchorPins,
            XmlDocument xmlDoc, XmlElement parentElement, bool isTempProject)
        {
            // Returns without output when the document or parent is missing.
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // Deleted pins are written only for temporary saves.
            if (false == isTempProject)
            {
                return;
            }

            // An empty dictionary writes no DeletedAnchorPinDataGroup.
            if (0 >= projDelAnchorPins.Count)
            {
                return;
            }

            //XML > Project > DeletedAnchorPinDataGroup > AnchorPinData
            XmlElement anchorPinGroupElement = xmlDoc.CreateElement("DeletedAnchorPinDataGroup");
            // value is reassigned on each pass, and the dictionary key is not written.
            ProjectAnchorPinData value = null;
            foreach (var item in projDelAnchorPins)
            {
                value = item.Value;

                // 프로젝트에서 생성된 앵커핀 정보만 xml에 넣기
                if (value.isGeneratedByProject)
                {
                    // Only pins created by the project are kept. If none qualify, an empty
                    // DeletedAnchorPinDataGroup is still appended after the loop.
                    XmlElement anchorPinDataElement = xmlDoc.CreateElement("AnchorPinData");
                    //XML > Project > DeletedAnchorPinDataGroup > AnchorPinData > AnchorPinType
                    XmlElement anchorPinTypeElement = xmlDoc.CreateElement("AnchorPinType");
                    anchorPinTypeElement.SetAttribute("Type", value.currentPinType.ToString(numberCulture));

                    XmlElement anchorPinPosElement = xmlDoc.CreateElement("AnchorPinPos");
                    anchorPinPosElement.SetAttribute("x", value.currentPosition.x.ToString("F3", numberCulture));
                    anchorPinPosElement.SetAttribute("y", value.currentPosition.y.ToString("F3", numberCulture));
                    anchorPinPosElement.SetAttribute("z", value.currentPosition.z.ToString("F3", numberCulture));

                    XmlElement anchorPinRotateElement = xmlDoc.CreateElement("AnchorPinRotate");
                    anchorPinRotateElement.SetAttribute("x", value.currentRotation.x.ToString("F9", numberCulture));
                    anchorPinRotateElement.SetAttribute("y", value.currentRotation.y.ToString("F9", numberCulture));
                    anchorPinRotateElement.SetAttribute("z", value.currentRotation.z.ToString("F9", numberCulture));
                    anchorPinRotateElement.SetAttribute("w", value.currentRotation.w.ToString("F9", numberCulture));

                    // Element Child 조합
                    anchorPinDataElement.AppendChild(anchorPinTypeElement);
                    anchorPinDataElement.AppendChild(anchorPinPosElement);
                    anchorPinDataElement.AppendChild(anchorPinRotateElement);

                    // 임시 저장이면 - xml 에 추가 정보 넣기
                    XmlElement anchorPinTypeOrgElement = xmlDoc.CreateElement("AnchorPinTypeOrig");
                    // The Orig data is written unconditionally here, because the temporary-save
                    // check at the top already holds for the whole method.
                    anchorPinTypeOrgElement.SetAttribute("Type", value.originPinType.ToString(numberCulture));

                    XmlElement anchorPinPosOrigElement = xmlDoc.CreateElement("AnchorPinPosOrig");
                    anchorPinPosOrigElement.SetAttribute("x", value.originPosition.x.ToString("F3", numberCulture));
                    anchorPinPosOrigElement.SetAttribute("y", value.originPosition.y.ToString("F3", numberCulture));
                    anchorPinPosOrigElement.SetAttribute("z", value.originPosition.z.ToString("F3", numberCulture));

                    XmlElement anchorPinRotationOrigElement = xmlDoc.CreateElement("AnchorPinRotateOrig");
                    anchorPinRotationOrigElement.SetAttribute("x", value.originRotation.x.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("y", value.originRotation.y.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("z", value.originRotation.z.ToString("F9", numberCulture));
                    anchorPinRotationOrigElement.SetAttribute("w", value.originRotation.w.ToString("F9", numberCulture));

                    XmlElement anchorPinEditElement = xmlDoc.CreateElement("AnchorPinEdit");
                    anchorPinEditElement.SetAttribute("edit", value.isChanged.ToString(numberCulture));

                    XmlElement anchorPinNewElement = xmlDoc.CreateElement("AnchorPinCreatedByProject");
                    anchorPinNewElement.SetAttribute("new", (!value.isGeneratedByProject).ToString(numberCulture));

                    // The element order matches AddAnchorPinDataToXML's temporary-save layout, so
                    // deleted and live pins share one shape.
                    anchorPinDataElement.AppendChild(anchorPinTypeOrgElement);
                    anchorPinDataElement.AppendChild(anchorPinPosOrigElement);
                    anchorPinDataElement.AppendChild(anchorPinRotationOrigElement);
                    anchorPinDataElement.AppendChild(anchorPinEditElement);
                    anchorPinDataElement.AppendChild(anchorPinNewElement);

                    // xml DeletedAnchorPinDataGroup에 앵커핀 노드 추가
                    anchorPinGroupElement.AppendChild(anchorPinDataElement);
                }
            } // end of foreach - 삭제한 앵커핀 프로젝트 정보 XML에 넣기

            // The group element is attached to the parent after the loop.
            parentElement.AppendChild(anchorPinGroupElement);
        }
        #endregion

        #region 신경관 정보 XML에 넣기

        /// <summary>
        /// Appends one NerveCanal element per list entry directly under the given parent, with no
        /// group element of its own. The caller supplies the LeftNerveCanal or RightNerveCanal
        /// element to fill, and the list order is kept in the output.
        /// </summary>
        private void AddNerveCanalValue(List<NerveCanalValue> projNerves, 
            XmlDocument xmlDoc, XmlElement parentElement)
        {
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // A null or empty list adds nothing, leaving the parent element empty.
            if (null == projNerves)
            {
                return;
            }

            if (0 >= projNerves.Count)
            {
                return;
            }

            // Each NerveCanalValue becomes eight child elements in a fixed order: Pos,
            // PanoramaPos, PlanePos, SectionPos, AxisDir, Diameter, Radius, Angle.
            foreach (NerveCanalValue value in projNerves)
            {
                // XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal
                XmlElement nerveCanalElement = xmlDoc.CreateElement("NerveCanal");
                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > Pos
                XmlElement posElement = xmlDoc.CreateElement("Pos");
                // Unlike the implant and pin data, these values use ToString(numberCulture)
                // without a fixed digit count, so the number of decimals is not fixed as it is for
                // F3.
                posElement.SetAttribute("x", value.position.x.ToString(numberCulture));
                posElement.SetAttribute("y", value.position.y.ToString(numberCulture));
                posElement.SetAttribute("z", value.position.z.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > PanoramaPos
                XmlElement panoramaPosElement = xmlDoc.CreateElement("PanoramaPos");
                // The panorama and section positions are two-dimensional, so only x and y are
                // written.
                panoramaPosElement.SetAttribute("x", value.panoramaPos.x.ToString(numberCulture));
                panoramaPosElement.SetAttribute("y", value.panoramaPos.y.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > PlanePos
                XmlElement planePosElement = xmlDoc.CreateElement("PlanePos");
                planePosElement.SetAttribute("x", value.planePos.x.ToString(numberCulture));
                // The second component of planePos is stored under the attribute name "z", not
                // "y".
                planePosElement.SetAttribute("z", value.planePos.y.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > SectionPos
                XmlElement sectionPosElement = xmlDoc.CreateElement("SectionPos");
                sectionPosElement.SetAttribute("x", value.sectionPos.x.ToString(numberCulture));
                sectionPosElement.SetAttribute("y", value.sectionPos.y.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > AxisDir
                XmlElement axisDirElement = xmlDoc.CreateElement("AxisDir");
                axisDirElement.SetAttribute("x", value.axisDir.x.ToString(numberCulture));
                axisDirElement.SetAttribute("y", value.axisDir.y.ToString(numberCulture));
                axisDirElement.SetAttribute("z", value.axisDir.z.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > Diameter
                XmlElement diameterElement = xmlDoc.CreateElement("Diameter");
                // Diameter and Radius are written as separate elements, each with its value in an
                // attribute named "R".
                diameterElement.SetAttribute("R", value.diameter.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > Radius
                XmlElement radiusElement = xmlDoc.CreateElement("Radius");
                radiusElement.SetAttribute("R", value.radius.ToString(numberCulture));

                //XML > Project > NerveCanalData > LeftNerveCanal(RightNerveCanal) > NerveCanal > Angle
                XmlElement angleElement = xmlDoc.CreateElement("Angle");
                // The single angle value is stored in an attribute named "x".
                angleElement.SetAttribute("x", value.angle.ToString(numberCulture));

                // xml 노드 조합
                nerveCanalElement.AppendChild(posElement);
                // Appending children in this order fixes the element order inside each NerveCanal
                // node.
                nerveCanalElement.AppendChild(panoramaPosElement);
                nerveCanalElement.AppendChild(planePosElement);
                nerveCanalElement.AppendChild(sectionPosElement);
                nerveCanalElement.AppendChild(axisDirElement);
                nerveCanalElement.AppendChild(diameterElement);
                nerveCanalElement.AppendChild(radiusElement);
                nerveCanalElement.AppendChild(angleElement);

                // xml 부모 LeftNerveCanal(RightNerveCanal) 노드에 신경관 노드 추가
                parentElement.AppendChild(nerveCanalElement);
            } // end of foreach - 신경관 프로젝트 정보 XML에 넣기
        }

        /// <summary>
        /// 신경관 프로젝트 정보 XML에 넣기
        /// </summary>
        /// <param name="xmlDoc">XML 문서</param>
        /// <param name="parentElement">XML 노드</param>
        private void AddNerveCanalDataToXML(XmlDocument xmlDoc, XmlElement parentElement)
        {
            // Returns without output when the document or parent is missing.
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // 신경관 데이터들이 없으면 종료
            if (0 >= _projLeftNerveCanalDatas.nerveCanals.Count &&
                0 >= _projRightNerveCanalDatas.nerveCanals.Count)
            {
                // Reads the left and right lists from the manager's fields rather than from
                // parameters. NerveCanalData is written only if at least one side has entries, and
                // each side's element only if that side has entries. For example, with 3 left
                // points and 0 right points, the output has a LeftNerveCanal element with three
                // NerveCanal children and no RightNerveCanal element.
                return;
            }

            // XML > Project > NerveCanalData
            XmlElement nerveCanalDataElement = xmlDoc.CreateElement("NerveCanalData");

            // 좌측 신경관 데이터가 있으면
            if (0 < _projLeftNerveCanalDatas.nerveCanals.Count)
            {
                // XML > Project > NerveCanalData > LeftNerveCanal
                XmlElement leftNerveCanalElement = xmlDoc. 
                    CreateElement("LeftNerveCanal");

                // 좌측 신경관 만들기
                AddNerveCanalValue(_projLeftNerveCanalDatas.nerveCanals,
                    xmlDoc, leftNerveCanalElement);

                // xml NerveCanalData에 노드 추가
                nerveCanalDataElement.AppendChild(leftNerveCanalElement);
            } // end of 좌측 신경관 노드 만들기

            // 우측 신경관 데이터가 있으면
            if (0 < _projRightNerveCanalDatas.nerveCanals.Count)
            {
                // XML > Project > NerveCanalData > RightNerveCanal
                XmlElement rightNerveCanalElement = xmlDoc.
                    CreateElement("RightNerveCanal");

                // 우측 신경관 만들기
                AddNerveCanalValue(_projRightNerveCanalDatas.nerveCanals,
                    xmlDoc, rightNerveCanalElement);

                // xml NerveCanalData에 노드 추가
                nerveCanalDataElement.AppendChild(rightNerveCanalElement);
            } // end of 우측 신경관 노드 만들기

            // xml 프로젝트 노드에 NerveCanalData 추가
            parentElement.AppendChild(nerveCanalDataElement);
        }
        #endregion

        #region EZ웍스업 정보 XML에 넣기
        /// <summary>
        /// Writes the EZWaxupInfo element with its ParentList, ChildList and Antagonist sections.
        /// Each section appears only when it has data, but EZWaxupInfo itself is always appended
        /// once the inputs pass the null checks. isTempProject adds the origin_auto attributes.
        /// </summary>
        private void AddEZWaxupDataToXML(ProjectEZWaxupData ezWaxupInfo,
            XmlDocument xmlDoc, XmlElement parentElement
            , bool isTempProject
        )
        {
            // Returns without output when the document or parent is missing.
            if (null == xmlDoc || null == parentElement)
            {
                return;
            }

            // A null EZWaxup record writes nothing, so no EZWaxupInfo element appears.
            if (null == ezWaxupInfo)
            {
                return;
            }

            // XML > Project > EZWaxupInfo
            XmlElement ezInfoElement = xmlDoc.CreateElement("EZWaxupInfo");
            //XML > Project > EZWaxupInfo > ParentList
            if (0 < ezWaxupInfo.parent.Count)
            {
                // ParentList is created only when there is at least one parent entry.
                XmlElement ezParentListElement = xmlDoc.CreateElement("ParentList");

                // The dictionary keys are not written; each entry's own index and teethNumber
                // fields are written as attributes instead.
                foreach (KeyValuePair<int, ProjectEZWaxupParentInfo> parentInfo in ezWaxupInfo.parent)
                {
                    XmlElement ezParentElement = xmlDoc.CreateElement("Parent");
                    // The numeric attributes are written with numberCulture.
                    ezParentElement.SetAttribute("index", parentInfo.Value.index.ToString(numberCulture));
                    ezParentElement.SetAttribute("teethnum", parentInfo.Value.teethNumber.ToString(numberCulture));
                    ezParentElement.SetAttribute("name", parentInfo.Value.name);
                    // The group attribute is written only when true, so a missing attribute stands
                    // for false.
                    if (true == parentInfo.Value.group)
                    {
                        // Boolean flags here are lower-cased, so they are written as "true" or
                        // "false", unlike the "True"/"False" used for implants and pins.
                        ezParentElement.SetAttribute("group", parentInfo.Value.group.ToString(numberCulture).ToLower());
                    }
                    // chunk and auto are always written, whatever their value.
                    ezParentElement.SetAttribute("chunk", parentInfo.Value.chunk.ToString(numberCulture).ToLower());
                    ezParentElement.SetAttribute("auto", parentInfo.Value.auto.ToString(numberCulture).ToLower());
                    
                    if (true == isTempProject) // 임시 저장이면 원본 정보도 넣기
                    {
                        // origin_auto is added only for temporary saves.
                        ezParentElement.SetAttribute("origin_auto", parentInfo.Value.origin_auto.ToString(numberCulture).ToLower());
                    }

                    // parent 노드 텍스트 (정보들)
                    ezParentElement.InnerXml = parentInfo.Value.strInnerXml;

                    // Setting InnerXml parses strInnerXml as markup and replaces the element's
                    // children while keeping the attributes set above. Malformed text makes the
                    // XmlDocument throw an XmlException, which stops the whole build.
                    ezParentListElement.AppendChild(ezParentElement);
                } // end of foreach - 부모 정보 xml 만들기

                // xml EZWaxupInfo 노드에 ParentList 넣기
                ezInfoElement.AppendChild(ezParentListElement);
            }

            //XML > Project > EZWaxupInfo > ChildList
            if (0 < ezWaxupInfo.child.Count)
            {
                // ChildList is created only when there is at least one child entry.
                XmlElement ezChildListElement = xmlDoc.CreateElement("ChildList");

                foreach (KeyValuePair<int, ProjectEZWaxupChildInfo> childInfo in ezWaxupInfo.child)
                {
                    XmlElement ezChildElement = xmlDoc.CreateElement("Child");
                    // Each child's index and teethNumber are written as attributes, not the
                    // dictionary key.
                    ezChildElement.SetAttribute("index", childInfo.Value.index.ToString(numberCulture));
                    ezChildElement.SetAttribute("teethnum", childInfo.Value.teethNumber.ToString(numberCulture));
                    // The parent attribute links the child to a parent entry by the numeric value
                    // stored in the child.
                    ezChildElement.SetAttribute("parent", childInfo.Value.parent.ToString(numberCulture));
                    ezChildElement.SetAttribute("auto", childInfo.Value.auto.ToString(numberCulture).ToLower());

                    if (true == isTempProject) // 임시 저장이면 원본 정보도 넣기
                    {
                        // As for parents, origin_auto is added only for temporary saves, in lower
                        // case.
                        ezChildElement.SetAttribute("origin_auto", childInfo.Value.origin_auto.ToString(numberCulture).ToLower());
                    }

                    // child 노드 텍스트 (정보들)
                    ezChildElement.InnerXml = childInfo.Value.strInnerXml;

                    // The child's content comes from strInnerXml through InnerXml, with the same
                    // parsing rules as for parents.
                    ezChildListElement.AppendChild(ezChildElement);                    
                } // end of foreach - 자식 정보 xml 만들기

                // xml EZWaxupInfo 노드에 ChildList 넣기
                ezInfoElement.AppendChild(ezChildListElement);
            }

            //XML > Project > EZWaxupInfo > Antagonist
            if (false == string.IsNullOrEmpty(ezWaxupInfo.antagonist.stlName))
            {
                // 길항자 정보
                XmlElement ezAntagonistElement = xmlDoc.CreateElement("Antagonist");
                // The Antagonist element appears only when stlName is neither null nor empty, and
                // it carries only the file name.
                ezAntagonistElement.SetAttribute("file_name", ezWaxupInfo.antagonist.stlName);

                // When no section qualifies, EZWaxupInfo is still appended, as an empty element.
                ezInfoElement.AppendChild(ezAntagonistElement);
            }
            
            // xml 프로젝트 노드에 EZWaxupInfo 넣기
            parentElement.AppendChild(ezInfoElement);
        }
        #endregion

        /// <summary>
        /// Dental Project XML Doc으로 정보 만들기
        /// </summary>
        public XmlDocument GetXMLProject(bool isTempProject = false)
        {
            // Builds a new document on each call, so callers get an independent tree that they can
            // save or change.
            XmlDocument projectDoc = new XmlDocument();
            // Passing string.Empty for standalone leaves that attribute out of the declaration,
            // giving <?xml version="1.0" encoding="UTF-8"?>.
            XmlDeclaration xmlVersion = projectDoc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);

            // XML
            projectDoc.AppendChild(xmlVersion);

            //XML > Project
            XmlElement projectElement = projectDoc.CreateElement("Project");
            // The three version parts are stored as separate attributes on the root Project
            // element; for example, versions 2, 1 and 0 become HighVersion="2" MidVersion="1"
            // LowVersion="0".
            projectElement.SetAttribute("HighVersion", _projHeadInfo.verHigh.ToString(numberCulture));
            projectElement.SetAttribute("MidVersion", _projHeadInfo.verMid.ToString(numberCulture));
            projectElement.SetAttribute("LowVersion", _projHeadInfo.verLow.ToString(numberCulture));
            // InnerXml is assigned before any helper runs, because assigning it replaces all
            // existing children. Moving this line below the Add calls would erase their output.
            // The string form of _projOtherStrings must be well-formed XML content, or an
            // XmlException is thrown.
            projectElement.InnerXml = _projOtherStrings.ToString();
            // xml 에 추가
            AddEZWaxupDataToXML(_projectEZWaxupDataInfo, projectDoc, projectElement, isTempProject);
            // The helpers append in this order, so after the inner-XML content the sections appear
            // as EZWaxupInfo, then implants, deleted implants, anchor pins and deleted anchor
            // pins. Changing the call order changes the file layout.
            AddImplantDataToXML(_projImplantDatas, projectDoc, projectElement, isTempProject);
            // The two deleted-item groups are written only when isTempProject is true. The default
            // false gives a normal save without them.
            AddDeletedImplantDataToXML(_deleteImplantDatas, projectDoc, projectElement, isTempProject);
            AddAnchorPinDataToXML(_projAnchorPinDatas, projectDoc, projectElement, isTempProject);
            AddDeletedAnchorPinDataToXML(_deleteAnchorPinDatas, projectDoc, projectElement, isTempProject);
            // The finished Project element becomes the document element, after the XML declaration
            // added earlier.
            projectDoc.AppendChild(projectElement); // 본문 XML에 추가

            // The caller receives the document unsaved and is responsible for writing it out.
            return projectDoc;
        }
    }
}
