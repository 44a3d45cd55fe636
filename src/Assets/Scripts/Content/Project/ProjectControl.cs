/*
 * Loads, checks and saves the files of one project order through FileManager. OpenProject loads
 * the project, cast/model headers, CT data and notes, and reports three success flags. The
 * IsNotExist checks confirm that every implant and anchor pin in the loaded project matches the
 * catalog data FileManager holds. SaveProject records the order in the local or saved project list
 * and writes the project file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Core.Files;
using SysaTix.Core.Defines;

namespace SysaTix.Content.Project
{
    /// <summary>
    /// Project 데이터(임플란트, 어벗, anchor pin) 관련한 동작들을 관리
    /// </summary>
    public class ProjectControl : MonoBehaviour
    {
        /// <summary>
        /// The null check guards against FileManager.Instance already being gone when this
        /// component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (FileManager.Instance != null)
                FileManager.Instance.RemoveProjectDatas();
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Each flag starts as true and is cleared only by a failing load. The callback receives
        /// them in the order project, STL pack header, CT data.
        /// </summary>
        public void OpenProject(string orderNo, string fileName, bool isTempProject, Action<bool, bool, bool> callback)
        {
            bool isProjLoadSuccess = true;
            bool isSTLPackHeaderSuccess = true;
            bool isCTDLoadSuccess = true;

            // The flags are read when callback runs at the end, so they only reflect load
            // callbacks that have already fired by then.
            FileManager.Instance.ProjectFileLoadBytes(orderNo, fileName, isTempProject, (FileLoadState loadState) =>
            {
                if (loadState != FileLoadState.SUCCESS)
                {
                    Debug.Log($"----- open proj - proj load failed : {loadState.ToString()}");
                    isProjLoadSuccess = false;
                }
            });
            FileManager.Instance.STDPackHeaderLoadBytes(orderNo, fileName);
            // The STL name comes from the cast data loaded just before. When it is empty, the STL
            // flag is cleared and the SMD header is not loaded.
            string stlName = FileManager.Instance.ProjCastDataInfo.stlName;
            if (string.IsNullOrEmpty(stlName))
            {
                isSTLPackHeaderSuccess = false;
            }
            else
            {
                FileManager.Instance.SMDPackHeaderLoadBytes(orderNo, fileName, (loadState) =>
                {
                    if (loadState != FileLoadState.SUCCESS)
                    {
                        Debug.Log($"----- open proj - smd load failed : {loadState.ToString()}");
                        isSTLPackHeaderSuccess = false;
                    }
                    else
                    {
                        // A successful SMD load still fails unless a header with that STL name
                        // exists.
                        isSTLPackHeaderSuccess = FileManager.Instance.IsExistSMDPackHeader(stlName);
                    }
                });
            }

            FileManager.Instance.CTDataFileLoadBytes(orderNo, fileName, (loadState) =>
            {
                if (loadState != FileLoadState.SUCCESS)
                {
                    Debug.Log($"----- open proj - ctd load failed : {loadState.ToString()}");
                    isCTDLoadSuccess = false;
                }
            });

            // The note load has no result, so it does not affect any flag.
            FileManager.Instance.ProjectNoteLoadBytes(orderNo, fileName);

            if (callback != null)
                callback(isProjLoadSuccess, isSTLPackHeaderSuccess, isCTDLoadSuccess);
        }

        /// <summary>
        /// Looks only at the first implant in the dictionary's enumeration order. A tooth number
        /// below 30 gives MAXILLA, so 26 is MAXILLA and 36 is MANDIBLE. An empty dictionary gives
        /// NONE.
        /// </summary>
        public JawType GetJawType()
        {
            var implantDic = FileManager.Instance.ProjImplantDatas;

            if (implantDic.Count <= 0)
                return JawType.NONE;

            var itor = implantDic.GetEnumerator();
            itor.MoveNext();

            if (30 > itor.Current.Value.teethNumber)
                return JawType.MAXILLA;
            return JawType.MANDIBLE;
        }

        /// <summary>
        /// Returns true at the first implant whose brand or abutment cannot be found, and false
        /// when every implant passes, including when there are none. It also assigns the resolved
        /// company and brand names and codes to each implant's fields.
        /// </summary>
        public bool IsNotExistImplantInfo(bool isTempProj)
        {
            // 현재 ProjectControl.cs에서 로드해서 FileManager.cs에 저장된 데이터
            var itor = FileManager.Instance.ProjImplantDatas.GetEnumerator();
            
            while (itor.MoveNext())
            {
                var data = itor.Current.Value;

                // temp proj
                if (isTempProj)
                {
                    // check origin company name
                    var companyCode = data.originCompanyCode;
                    var companyName = FileManager.Instance.GetImplantCompanyName(companyCode);

                    // check origin brand
                    var brandInfo = FileManager.Instance.GetImplantBrandDataByCode(companyCode, data.originBrandCode);
                    // A brand counts as missing when it is not found or has no detail entries.
                    if (brandInfo == null || brandInfo.details.Count <= 0) return true;

                    // set origin brand code
                    data.originCompanyCode = companyCode;
                    data.originCompanyName = companyName;
                    
                    data.originBrandCode = brandInfo.code;
                    data.originBrandName = brandInfo.name;
                }

                // check current company name
                var curCompanyCode = data.currentCompanyCode;
                var curCompanyName = FileManager.Instance.GetImplantCompanyName(curCompanyCode);

                var curBrandInfo = FileManager.Instance.GetImplantBrandDataByCode(curCompanyCode, data.currentBrandCode);
                if (curBrandInfo == null || curBrandInfo.details.Count <= 0) return true;

                // set currnet brand code
                data.currentCompanyCode = curCompanyCode;
                data.currentCompanyName = curCompanyName;

                data.currentBrandCode = curBrandInfo.code;
                data.currentBrandName = curBrandInfo.name;

                // check abutment for current
                string stlName = string.Empty;

                float height = 0;
                ModelPackHeader header = null;

                // The abutment header is looked up by name when either current code is empty, and
                // by code otherwise.
                if (string.IsNullOrEmpty(data.currentCompanyCode) || string.IsNullOrEmpty(data.currentBrandCode))
                {
                    header =
                        FileManager.Instance.GetAbutmentModelHeaderByName(
                            data.currentAbutmentBaseType,
                            data.currentAbutmentSubType,
                            data.currentCompanyName,
                            data.currentBrandName,
                            data.currentDiameter, ref stlName, ref height);
                }
                else
                {
					header =
						FileManager.Instance.GetAbutmentModelHeaderByCode(
							data.currentAbutmentBaseType,
							data.currentAbutmentSubType,
							data.currentCompanyCode,
							data.currentBrandCode,
							data.currentDiameter, ref stlName, ref height);
				}
				
                // Without an abutment model header, the implant cannot be shown, so the check
                // fails.
                if (header == null)
                    return true;

            }
            return false;
        }

        /// <summary>
        /// Returns true at the first anchor pin whose pin type has no name. An empty pin table
        /// returns false.
        /// </summary>
        public bool IsNotExistAnchorPinInfo(bool isTempProj)
        {
            var itor = FileManager.Instance.ProjAnchorPinDatas.GetEnumerator();

            while (itor.MoveNext())
            {
                var data = itor.Current.Value;

                // The origin check rejects only a null name, while the current check below also
                // rejects an empty one.
                if (isTempProj && FileManager.Instance.GetAnchorPinName(data.originPinType) == null)
                {
                    return true;
                }

                if (string.IsNullOrEmpty(FileManager.Instance.GetAnchorPinName(data.currentPinType)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// SaveProject
        /// </summary>
        /// <param name="fileName">orderNo</param>
        public void SaveProject(string orderNo, string fileName, ProjectListType listType)
        {
            // The fileName argument is the name passed to ProjectFileSave. A local list type
            // chooses the local list, and any other type chooses the saved list.
            if (string.IsNullOrEmpty(fileName) ||
                string.IsNullOrEmpty(orderNo)) return;

            Dictionary<string, OrderInfoValue> dicOrder = null;
            if (listType == ProjectListType.LocalProj)
                dicOrder = FileManager.Instance.GetLocalProjectList;
            else
                dicOrder = FileManager.Instance.GetSavedProjectList;

            OrderInfoValue findOrder;
            // When the order is not yet in the chosen list, it is copied from the main project
            // list. If the order is in neither list, nothing is saved.
            if (!dicOrder.TryGetValue(orderNo, out findOrder))
            {
                if (!FileManager.Instance.GetProjectList.TryGetValue(orderNo, out findOrder))
                {
                    Debug.Log("OrderInfo is missing!!");
                    return;
                }

                // Local entries are stamped with the current time in "yyyy-MM-dd(HH:mm:ss)"
                // format.
                if (listType == ProjectListType.LocalProj)
                    findOrder.OperationDate = DateTime.Now.ToString("yyyy-MM-dd(HH:mm:ss)");
                dicOrder.Add(orderNo, findOrder);
            }
            else
            {
                if (listType == ProjectListType.LocalProj)
                {
                    findOrder.OperationDate = DateTime.Now.ToString("yyyy-MM-dd(HH:mm:ss)");
                }
                else
                {
                    // A saved-list entry takes its FileName from the main project list when the
                    // order is present there.
                    OrderInfoValue tempOrder;
                    if (FileManager.Instance.GetProjectList.TryGetValue(orderNo, out tempOrder))
                        findOrder.FileName = tempOrder.FileName;
                }
                // The updated entry is assigned back through the indexer so the dictionary holds
                // the changes.
                dicOrder[orderNo] = findOrder;
            }

            // The list is saved before the project file, so its entry exists whether or not the
            // file write succeeds.
            if (listType == ProjectListType.LocalProj)
                FileManager.Instance.LocalProjectListSave();
            else
                FileManager.Instance.SavedProjectListSave();

            FileManager.Instance.ProjectFileSave(orderNo, fileName);
        }
    }
}
