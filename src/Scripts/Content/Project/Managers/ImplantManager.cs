/*
 * Keeps the implant records for each tooth and tracks one selected implant. It mirrors every edit
 * onto the CT section view (CTSectionManager), the STL model view (STLModelManager) and the angle
 * indicators in the UI (UIControl). Initialize must run first, because it looks up these
 * collaborators and fetches the record dictionaries from FileManager. Move, rotate and yaw edits
 * follow a preview-then-commit pattern: step calls with isTemporary push a value into a temp field
 * and onto the views without storing it, and the matching Apply call copies that temp value into
 * the selected record. Each record holds current and origin values, and the reset methods copy
 * origin into current. A removed record flagged isGeneratedByProject is hidden and parked rather
 * than destroyed, so that ResetAllImplants can bring it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Math;
using SysaTix.Content.Project.UI;

namespace SysaTix.Content.Project
{
    /// <summary>
    /// Expects CTSectionManager and STLModelManager components on the same GameObject, and a
    /// UIControl somewhere in the scene, all resolved in Initialize.
    /// </summary>
    public class ImplantManager : MonoBehaviour
    {
        /// <summary>
        /// Collaborators and CT header info stay null until Initialize runs, so any other public
        /// method called before it throws on first use.
        /// </summary>
        private CTSectionManager                                CTMgrInstance       = null;
        private STLModelManager                                 STLMgrInstance      = null;
        private UIControl                                       UICtrlMainInstance  = null;
        private CTDataHead                                      ctHeadInfo          = null;

        /// <summary>
        /// Records keyed by tooth number (for example 23 or 47), taken from FileManager in
        /// Initialize; every lookup, add and remove in this class goes through this key.
        /// </summary>
        private Dictionary<int, ProjectImplantData>             implantDatas        = null;
        /// <summary>
        /// Records removed while flagged isGeneratedByProject are parked here with their model
        /// hidden. ResetAllImplants moves them back into implantDatas, and OnDestroy destroys their
        /// objects.
        /// </summary>
        private Dictionary<int, ProjectImplantData>             deleteImplantDatas  = null;
        /// <summary>
        /// The record every edit method acts on; null means nothing is selected, and most edit
        /// methods then return without doing anything.
        /// </summary>
        [SerializeField]
        private ProjectImplantData                              selectedImplantData = null;

        public Dictionary<int, ProjectImplantData> GetDeleteImplantDatas => deleteImplantDatas;
        /// <summary>
        /// Angles in degrees, written by SetRotationImplantOnCTSection from the current rotation
        /// and zeroed by RemoveImplant.
        /// </summary>
        public float DegreeTop                                  { get; private set; }
        public float DegreeSide                                 { get; private set; }
        public float DegreeFront                                { get; private set; }
        /// <summary>
        /// Holds the stepped yaw only; the 15 degree key-input yaw is never added into this value.
        /// </summary>
        public float DegreeYaw                                  { get; private set; }

        public ProjectImplantData GetSelectedImplant => selectedImplantData;
        /// <summary>
        /// Returns 0 when nothing is selected, so 0 works as a "no tooth" value for callers.
        /// </summary>
        public int GetSelectedImplantNumber => (selectedImplantData != null) ? selectedImplantData.teethNumber : 0;

        /// <summary>
        /// These three getters read selectedImplantData without a null check, so they throw when
        /// nothing is selected.
        /// </summary>
        public Quaternion GetSelectedImplantRotate => selectedImplantData.currentRotation;
        public Vector3 GetSelectedImplantPosition => selectedImplantData.currentPosition;
        public bool GetSelectedImplantChanged => selectedImplantData.isChanged;

        /// <summary>
        /// Seven default positions for one side of the jaw, indexed by the last digit of the tooth
        /// number minus one. GetDefaultPosition mirrors X for the quadrants listed below.
        /// </summary>
        private readonly Vector3[] RightJawDefaultPosition      = new Vector3[]
        {
            new Vector3(-16f , 0, -102f),
            new Vector3(-43f , 0, -85f),
            new Vector3(-70f , 0, -75f),
            new Vector3(-95f , 0, -50f),
            new Vector3(-113f, 0, -25f),
            new Vector3(-128f, 0, 13f),
            new Vector3(-150f, 0, 60f)
        };

        /// <summary>
        /// Tens values of the tooth-number quadrants whose default position has its X negated.
        /// </summary>
        private readonly int LeftMaxillaLeftNumber              = 20;
        private readonly int LeftMandibleLeftNumber             = 30;

        /// <summary>
        /// Yaw step in degrees per count for SetImplantYaw, and the fixed step applied by
        /// SetImplantYawKeyInput.
        /// </summary>
        private readonly float RotateYawUnit                    = 1.0f;
        private readonly float RotateYawKeyInputUnit            = 15.0f;
        /// <summary>
        /// Limits passed to IsRotateLimit: the top limit guards the Y axis, and the side limit
        /// guards the X and Z axes.
        /// </summary>
        private readonly float RotateLimitTop                   = 90.0f;
        private readonly float RotateLimitSide                  = 90.0f;

        #region Temporary input variables for axis unity
        public bool IsLock                                      { get; set; } = true;

        /// <summary>
        /// Preview positions written by the move step methods. The matching Apply call commits
        /// whatever is stored here and then resets it to zero, so Apply is only meaningful right
        /// after a step call.
        /// </summary>
        private Vector3 tempMoveXAxis                           = Vector3.zero;
        private Vector3 tempMoveYAxis                           = Vector3.zero;
        private Vector3 tempMoveZAxis                           = Vector3.zero;

        /// <summary>
        /// Preview rotations written by the rotate step methods. After a step hits the limit, the
        /// field is set back to the stored rotation. The Apply calls reset it to identity.
        /// </summary>
        private Quaternion tempRotateXAxis                      = Quaternion.identity;
        private Quaternion tempRotateYAxis                      = Quaternion.identity;
        private Quaternion tempRotateZAxis                      = Quaternion.identity;

        // Yaw Rotation의 값을 imgSelectedImplantYawRotation.rotation 또는 imgSelectedImplantPreviewYawRotation.rotation에 직접 대입 할 경우 CTMgr의 radius 갱신 문제때문인지 이상현상 발생
        // 따라서 이와 같은 임시 변수 방식을 사용 함.
        // 또 다른 이유로 rotation.eulerAngles로 프로퍼티 구할 경우 결과값이 0 ~ 360도 사이긴 하지만 360도에 가까운 180도, -180도를 넘는 값이 섞여 나옴.. 이를 통제 하기 위함
        private float tempYaw                                   = 0;
        #endregion

        /// <summary>
        /// Destroys the model and both materials of every parked record. Records still in
        /// implantDatas are not destroyed here.
        /// </summary>
        private void OnDestroy()
        {
            if (deleteImplantDatas != null && deleteImplantDatas.Count > 0)
            {
                foreach (var deleteImplantData in deleteImplantDatas)
                {
                    ProjectImplantData data = deleteImplantData.Value;

                    Destroy(data.stlModel);
                    Destroy(data.fixtureMaterial);
                    Destroy(data.abutmentMaterial);
                }

                deleteImplantDatas.Clear();
            }

            // Runs even when nothing was parked, letting Unity release assets that no longer have
            // any reference.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Must be called before any other member is used. Clearing the parked dictionary means
        /// ResetAllImplants restores only records removed after this call.
        /// </summary>
        public void Initialize()
        {
            ctHeadInfo          = FileManager.Instance.CTDataHeadInfo;
            CTMgrInstance       = GetComponent<CTSectionManager>();
            STLMgrInstance      = GetComponent<STLModelManager>();
            UICtrlMainInstance  = FindObjectOfType<UIControl>();
            implantDatas        = FileManager.Instance.ProjImplantDatas;
            deleteImplantDatas  = FileManager.Instance.DelImplantDatas;
            deleteImplantDatas.Clear();
        }

        /// <summary>
        /// 전체 보철 데이터에서 첫번째 치식 참조
        /// </summary>
        public int GetFirstNumber()
        {
            // Returns 0 for an empty set. Otherwise it returns the key of the first entry in
            // Dictionary enumeration order, which is not guaranteed to be the smallest tooth
            // number.
            if (implantDatas.Count <= 0)
            {
                return 0;
            }

            // Reads only the first entry through a raw enumerator, with no LINQ copy of the
            // dictionary.
            var             enumerator      = implantDatas.GetEnumerator();
            enumerator.MoveNext();

            return enumerator.Current.Key;
        }

        /// <summary>
        /// 전체 보철의 첫번째 현재 제품을 참조
        /// </summary>
        public string GetProjectFirstCompanyCode()
        {
            // An empty set gives string.Empty rather than null.
            if (implantDatas.Count <= 0)
            {
                return string.Empty;
            }

            // ToList copies every pair just to read the first one. The order matches
            // GetFirstNumber because both enumerate the same dictionary.
            ProjectImplantData      implantData     = implantDatas.ToList().FirstOrDefault().Value;

            return implantData.currentCompanyCode;
        }

        /// <summary>
        /// 전체 보철의 첫번째 현재 브랜드를 참조
        /// </summary>
        public string GetProjectFirstBrandCode()
        {
            if (implantDatas.Count <= 0)
            {
                return string.Empty;
            }

            // Same first-entry rule as GetProjectFirstCompanyCode, but reads the brand code.
            ProjectImplantData      implantData = implantDatas.ToList().FirstOrDefault().Value;

            return implantData.currentBrandCode;
        }

        #region Implant Section
        /// <summary>
        /// 보철 생성시 초기 위치 좌표 참조
        /// </summary>
        public Vector3 GetDefaultPosition(int teethNumber)
        {
            Vector3 position        = Vector3.zero;

            // The last digit picks the table slot and the tens part picks the quadrant. Tooth 23
            // gives slot 2 and quadrant 20, so (-70,0,-75) is mirrored to (70,0,-75). Tooth 47
            // gives slot 6 and quadrant 40, so (-150,0,60) is used unchanged. Tooth 18 gives slot
            // 7, which is past the table, so the result is Vector3.zero. A last digit of 0 gives
            // slot -1, which also yields zero.
            int     adjacentNumber  = teethNumber % 10 - 1;
            int     quadrant        = teethNumber - teethNumber % 10;

            if (adjacentNumber < 0 ||
                RightJawDefaultPosition.Length <= adjacentNumber)
            {
                position = Vector3.zero;
            }
            else
            {
                // Vector3 is a struct, so negating position.x below changes only the local copy,
                // not the table entry.
                position                        = RightJawDefaultPosition[adjacentNumber];
                if (quadrant == LeftMaxillaLeftNumber ||
                    quadrant == LeftMandibleLeftNumber)
                {
                    position.x                  *= -1;
                }
            }                          
            return position;
        }

        /// <summary>
        /// 내부에서 관리 중인 보철 정보 선택, 치식 버튼 클릭시 호출
        /// </summary>
        public void SelectImplant(int teethNumber, bool isSelect = true)
        {
            // The deselect path ignores teethNumber: it un-highlights whatever is selected and
            // clears the selection.
            if (isSelect == false)
            {
                if (selectedImplantData != null)
                {
                    STLMgrInstance.SelectingImplantModel(selectedImplantData.teethNumber, false);
                }

                selectedImplantData = null;
                return;
            }

            ProjectImplantData      data        = null;

            // An unknown tooth returns early and keeps the current selection as it is.
            if (implantDatas.TryGetValue(teethNumber, out data) == false)
            {
                return;
            }

            // The yaw shown in the views is always the stepped yaw plus the key-input yaw. The
            // same sum is pushed everywhere yaw reaches CT or STL.
            float                   newYaw      = data.currentRotateYaw + data.currentYawKeyInput;
            CTMgrInstance.SetPositionAndRotation(data.currentPosition, data.currentRotation, newYaw);
            SetRotationImplantOnCTSection(data.currentRotation);

            // The previous implant is un-highlighted only when it differs from the new one, so
            // selecting the same tooth again keeps its highlight.
            if (selectedImplantData != null && selectedImplantData.teethNumber != teethNumber)
            {
                STLMgrInstance.SelectingImplantModel(selectedImplantData.teethNumber, false);
            }

            // The new selection is whatever SelectingImplantModel returns, not the dictionary
            // value looked up above.
            selectedImplantData = STLMgrInstance.SelectingImplantModel(teethNumber, true);
        }

        /// <summary>
        /// 보철 좌표 상태를 CT 단면에 적용
        /// </summary>
        public void SetRotationImplantOnCTSection(Quaternion rotation)
        {
            rotation.NormalizeQuaternion();

            // The matrix carries rotation only, so GetGradientPlaneAxis sees just the orientation.
            // Its result is converted with Rad2Deg, which means it comes back in radians.
            Matrix4x4               matrix      = Matrix4x4.identity;
            matrix.SetTRS(Vector3.zero, rotation, Vector3.one);

            DegreeTop                           = Mathf.Rad2Deg * matrix.GetGradientPlaneAxis(AxisDirection.DIR_Y_AXIS);
            DegreeSide                          = Mathf.Rad2Deg * matrix.GetGradientPlaneAxis(AxisDirection.DIR_X_AXIS);
            DegreeFront                         = Mathf.Rad2Deg * matrix.GetGradientPlaneAxis(AxisDirection.DIR_Z_AXIS);

            // Each world UI view is turned by the negated angle of its axis.
            UICtrlMainInstance.SetWorldUIRotation(ViewKind.TOP, -DegreeTop);
            UICtrlMainInstance.SetWorldUIRotation(ViewKind.SIDE, -DegreeSide);
            UICtrlMainInstance.SetWorldUIRotation(ViewKind.FRONT, -DegreeFront);
        }

        /// <summary>
        /// 내부에서 보철 초기 좌표 정보 적용, 모든 보철의 CT단면 위치 상태 초기화
        /// </summary>
        public void ResetSelectedImplant(Action<bool> onNext)
        {
            // With no selection, the callback gets false and nothing is reset.
            if (selectedImplantData == null)
            {
                onNext?.Invoke(false);
                return;
            }

            // Copies every origin pose value into current, then pushes the same values to CT, the
            // UI angles and the STL model, in that order.
            selectedImplantData.currentPosition     = selectedImplantData.originPosition;
            selectedImplantData.currentRotation     = selectedImplantData.originRotation;
            selectedImplantData.currentRotateYaw    = selectedImplantData.originRotateYaw;
            selectedImplantData.currentYawKeyInput  = selectedImplantData.originYawKeyInput;

            DegreeYaw                               = selectedImplantData.originRotateYaw;

            float                   newYaw          = selectedImplantData.originRotateYaw + selectedImplantData.originYawKeyInput;

            CTMgrInstance.SetPositionAndRotation(selectedImplantData.originPosition, selectedImplantData.originRotation, newYaw);
            SetRotationImplantOnCTSection(selectedImplantData.originRotation);
            STLMgrInstance.SetPositionImplant(selectedImplantData, selectedImplantData.originPosition);
            STLMgrInstance.SetRotationImplant(selectedImplantData, selectedImplantData.originRotation);
            STLMgrInstance.SetYawImplant(selectedImplantData, newYaw);

            // Restores the original product. ChangeImplant receives onNext, so the callback result
            // comes from that path, and ChangeImplant also sets isChanged to true.
            ChangeImplant(selectedImplantData.teethNumber,
                          selectedImplantData.originCompanyCode,
                          selectedImplantData.originBrandCode,
                          selectedImplantData.originImplantCode,
                          selectedImplantData.originAbutmentBaseType,
                          selectedImplantData.originAbutmentSubType,
                          onNext);

            // Overrides the true set by ChangeImplant: after a reset, flagged records count as
            // unchanged and other records still count as changed.
            selectedImplantData.isChanged           = !selectedImplantData.isGeneratedByProject;
        }

        /// <summary>
        /// 전체 보철 초기 좌표 정보 적용
        /// </summary>
        public void ResetAllImplants()
        {
            if (implantDatas == null)
            {
                return;
            }

            // Deselects first so the highlight and the selection reference are dropped before
            // records are removed.
            if (selectedImplantData != null)
            {
                SelectImplant(selectedImplantData.teethNumber, false);
            }

            int                     teethNumber     = 0;
            ProjectImplantData      implantData     = null;

            // First pass: removes every section line, then hides and parks flagged records and
            // destroys the objects of the rest.
            foreach (var tempImplant in implantDatas)
            {
                teethNumber                         = tempImplant.Key;
                implantData                         = tempImplant.Value;
                CTMgrInstance.RemoveImplantSectionLine(teethNumber);

                if (implantData.isGeneratedByProject)
                {
                    implantData.stlModel.SetActive(false);
                    // Dictionary.Add throws if this tooth is already parked.
                    deleteImplantDatas.Add(teethNumber, implantData);
                }
                else
                {
                    Destroy(implantData.stlModel);
                    Destroy(implantData.fixtureMaterial);
                    Destroy(implantData.abutmentMaterial);
                    implantData                     = null;
                }
            }
            // Cleared after the loop because a Dictionary cannot be modified while it is being
            // enumerated.
            implantDatas.Clear();

            // Second pass: every parked record goes back into implantDatas. Afterwards
            // implantDatas holds exactly the flagged records, each in its origin state.
            foreach (var tempDelImplant in deleteImplantDatas)
            {
                teethNumber                                         = tempDelImplant.Key;
                implantData                                         = tempDelImplant.Value;

                // The parent waxup entry takes priority; the child entry is checked only when the
                // tooth has no parent entry.
                ProjectEZWaxupData          ezWaxupDatas            = FileManager.Instance.ProjEZWaxupDataInfo;
                if (ezWaxupDatas.parent.TryGetValue(teethNumber, out ProjectEZWaxupParentInfo parentInfo))
                    parentInfo.auto                                 = parentInfo.origin_auto;
                else
                if (ezWaxupDatas.child.TryGetValue(teethNumber, out ProjectEZWaxupChildInfo childInfo))
                    childInfo.auto                                  = childInfo.origin_auto;

                implantDatas.Add(teethNumber, implantData);

                // Only changed records get their pose and product restored; unchanged ones just
                // get their model shown again or rebuilt.
                if (implantData.isChanged)
                {
                    implantData.currentPosition                     = implantData.originPosition;
                    implantData.currentRotation                     = implantData.originRotation;
                    implantData.currentRotateYaw                    = implantData.originRotateYaw;
                    implantData.currentYawKeyInput                  = implantData.originYawKeyInput;

                    // When several records are restored, DegreeYaw ends with the origin yaw of the
                    // last changed record in enumeration order.
                    DegreeYaw                                       = implantData.originRotateYaw;
                   
                    STLMgrInstance.SetPositionImplant(implantData, implantData.originPosition);
                    STLMgrInstance.SetRotationImplant(implantData, implantData.originRotation);
                    float                                           originNewYaw = implantData.originRotateYaw + implantData.originYawKeyInput;
                    STLMgrInstance.SetYawImplant(implantData, originNewYaw);
                    // Passes no callback, so nothing reports when this model rebuild finishes.
                    ChangeImplant(teethNumber,
                                  implantData.originCompanyCode,
                                  implantData.originBrandCode,
                                  implantData.originImplantCode,
                                  implantData.originAbutmentBaseType,
                                  implantData.originAbutmentSubType,
                                  null);

                    // Reset after ChangeImplant, because ChangeImplant sets isChanged to true.
                    implantData.isChanged                           = false;
                }

                // A record whose model is gone gets a new model; otherwise the hidden model is
                // simply shown again.
                if (implantData.stlModel == null)
                {
                    STLMgrInstance.CreateImplantModel(implantData);
                }
                else
                {
                    implantData.stlModel.SetActive(true);
                }
            }
            deleteImplantDatas.Clear();
        }

        /// <summary>
        /// Builds an STL model for every record, with no callback, selection or CT update.
        /// </summary>
        public void CreateAllImplants()
        {
            ProjectImplantData      implantData     = null;

            foreach (var tempImplant in implantDatas)
            {
                implantData                         = tempImplant.Value;

                STLMgrInstance.CreateImplantModel(implantData);
            }
        }

        /// <summary>
        /// Moves the selected implant along its own local X axis in steps of 0.1 mm, converted to
        /// pixels using the CT pixel spacing.
        /// </summary>
        public void SetImplantMoveXAxis(bool isPlus, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            // count applies only to previews; a committed step always moves exactly one unit.
            if (isTemporary == false)
            {
                count                               = 1;
            }

            Matrix4x4               matrix              = Matrix4x4.identity;
            Vector3                 plusMoveVector      = Vector3.zero;
            // With a rotation-only matrix, MultiplyPoint3x4(Vector3.right) yields the implant's
            // rotated X axis as a unit vector.
            matrix.SetTRS(Vector3.zero, selectedImplantData.currentRotation, Vector3.one);
            plusMoveVector                              = matrix.MultiplyPoint3x4(Vector3.right);
            plusMoveVector                              *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);
            if (isPlus)
            {
                // The preview is measured from the stored position, not from the last preview.
                // With count 3 it lies 0.3 mm from where the drag began, so repeated previews do
                // not add up.
                tempMoveXAxis                       = selectedImplantData.currentPosition + plusMoveVector * count;
            }
            else
            {
                tempMoveXAxis                       = selectedImplantData.currentPosition - plusMoveVector * count;
            }

            // Only a committed step marks the record changed and stores the position.
            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentPosition = tempMoveXAxis;
            }

            // CT and STL follow the new position in both cases, so a preview is visible before it
            // is applied.
            CTMgrInstance.SetCTPosition           = tempMoveXAxis;
            STLMgrInstance.SetPositionImplant(selectedImplantData, tempMoveXAxis);
        }

        /// <summary>
        /// Same scheme as the X move, but along the implant's local up axis.
        /// </summary>
        public void SetImplantMoveYAxis(bool isPlus, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            Matrix4x4               matrix              = Matrix4x4.identity;
            Vector3                 plusMoveVector      = Vector3.zero;
            matrix.SetTRS(Vector3.zero, selectedImplantData.currentRotation, Vector3.one);
            plusMoveVector                              = matrix.MultiplyPoint3x4(Vector3.up);
            plusMoveVector                              *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);
            if (isPlus)
            {
                tempMoveYAxis                       = selectedImplantData.currentPosition + plusMoveVector * count;
            }
            else
            {
                tempMoveYAxis                       = selectedImplantData.currentPosition - plusMoveVector * count;
            }

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentPosition = tempMoveYAxis;
            }
            
            CTMgrInstance.SetCTPosition           = tempMoveYAxis;
            STLMgrInstance.SetPositionImplant(selectedImplantData, tempMoveYAxis);
        }

        /// <summary>
        /// Same scheme as the X move, but along the implant's local forward axis.
        /// </summary>
        public void SetImplantMoveZAxis(bool isPlus, bool isSideView, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            Matrix4x4               matrix              = Matrix4x4.identity;
            Vector3                 plusMoveVector      = Vector3.zero;
            matrix.SetTRS(Vector3.zero, selectedImplantData.currentRotation, Vector3.one);
            // When isSideView is set and the side CT is flipped, the back axis is used instead, so
            // the step direction is reversed.
            if (isSideView == true && CTMgrInstance.IsSideCTFlip == true)
            {
                plusMoveVector                          = matrix.MultiplyPoint3x4(Vector3.back);
            }
            else
            {
                plusMoveVector                          = matrix.MultiplyPoint3x4(Vector3.forward);
            }


            plusMoveVector                              *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);
            
            if (isPlus)
            {
                tempMoveZAxis                       = selectedImplantData.currentPosition + plusMoveVector * count;
            }
            else
            {
                tempMoveZAxis                       = selectedImplantData.currentPosition - plusMoveVector * count;
            }

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentPosition = tempMoveZAxis;
            }

            CTMgrInstance.SetCTPosition           = tempMoveZAxis;
            STLMgrInstance.SetPositionImplant(selectedImplantData, tempMoveZAxis);
        }

        /// <summary>
        /// Commits the last X preview and zeroes it. With no preview since the last Apply, the
        /// stored value is Vector3.zero.
        /// </summary>
        public void SetImplantMoveXApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentPosition     = tempMoveXAxis;
            tempMoveXAxis                           = Vector3.zero;
        }

        /// <summary>
        /// Commits the last Y preview and zeroes it, under the same rule as the X Apply.
        /// </summary>
        public void SetImplantMoveYApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentPosition     = tempMoveYAxis;
            tempMoveYAxis                           = Vector3.zero;
        }

        /// <summary>
        /// Commits the last Z preview and zeroes it, under the same rule as the X Apply.
        /// </summary>
        public void SetImplantMoveZApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentPosition     = tempMoveZAxis;
            tempMoveZAxis                           = Vector3.zero;
        }

        /// <summary>
        /// Adds a relative offset and commits it at once, with no preview stage. A zero offset is
        /// ignored.
        /// </summary>
        public void SetImplantTranslate(Vector3 position, AxisDirection axisDir)
        {
            if (selectedImplantData == null ||
                position == Vector3.zero)
            {
                return;
            }

            //아래 코드블럭 삭제시 현재 축 회전 값 소멸 발생
            Vector3                 currentRotation     = selectedImplantData.currentRotation.eulerAngles;
            // Zeroes the Euler component of the chosen axis before rotating the offset. For
            // example, Euler (10,30,0) with DIR_Y_AXIS becomes (10,0,0). Any other axis value
            // returns without moving.
            switch (axisDir)
            {
                case AxisDirection.DIR_Y_AXIS:
                    currentRotation.y = 0;
                    break;
                case AxisDirection.DIR_X_AXIS:
                    currentRotation.x = 0;
                    break;
                case AxisDirection.DIR_Z_AXIS:
                    currentRotation.z = 0;
                    break;
                default:
                    return;
            }

            Matrix4x4               matrix              = Matrix4x4.identity;
            matrix.SetTRS(Vector3.zero, Quaternion.Euler(currentRotation), Vector3.one);
            Vector3                 newPosition         = matrix.MultiplyPoint3x4(position);

            // The offset is added to the stored position, so calls build on each other.
            selectedImplantData.currentPosition         += newPosition;
            selectedImplantData.isChanged               = true;

            CTMgrInstance.SetCTPosition                 = selectedImplantData.currentPosition;
            STLMgrInstance.SetPositionImplant(selectedImplantData, selectedImplantData.currentPosition);
        }

        /// <summary>
        /// Rotates about the implant's local X axis in steps of 0.25 degrees per count; count 4
        /// gives 1 degree. The left axis is used when isSideView is set and the side CT is flipped.
        /// </summary>
        public void SetImplantRotateXAxis(bool isPlus, bool isSideView, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            Vector3                 axis                = isSideView && CTMgrInstance.IsSideCTFlip ? Vector3.left : Vector3.right;
            float                   angleUnit           = 0.25f * count;

            if (isPlus)
            {
                // Multiplying on the right applies the step in the implant's own frame, not in
                // world space.
                tempRotateXAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(angleUnit, axis);
            }
            else
            {
                tempRotateXAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(-angleUnit, axis);
            }

            // A step past the side limit is dropped: temp goes back to the stored rotation and the
            // views are not updated.
            if (tempRotateXAxis.IsRotateLimit(AxisDirection.DIR_X_AXIS, RotateLimitSide))
            {
                tempRotateXAxis                     = selectedImplantData.currentRotation;
                return;
            }

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentRotation = tempRotateXAxis;
            }

            // Updates the CT rotation, the UI angle indicators and the STL model, for previews as
            // well as commits.
            CTMgrInstance.SetCTRotation           = tempRotateXAxis;
            SetRotationImplantOnCTSection(tempRotateXAxis);
            STLMgrInstance.SetRotationImplant(selectedImplantData, tempRotateXAxis);
        }

        /// <summary>
        /// Same scheme as the X rotation, about the local up axis and bounded by the top limit.
        /// </summary>
        public void SetImplantRotateYAxis(bool isPlus, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            // 0.25 degrees per count, as for the X axis.
            float                   angleUnit           = 0.25f * count;

            if (isPlus)
            {
                tempRotateYAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(angleUnit, Vector3.up);
            }
            else
            {
                tempRotateYAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(-angleUnit, Vector3.up);
            }

            // A step past the top limit is dropped and leaves the views as they were.
            if (tempRotateYAxis.IsRotateLimit(AxisDirection.DIR_Y_AXIS, RotateLimitTop))
            {
                tempRotateYAxis                     = selectedImplantData.currentRotation;
                return;
            }

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentRotation = tempRotateYAxis;
            }

            CTMgrInstance.SetCTRotation             = tempRotateYAxis;
            SetRotationImplantOnCTSection(tempRotateYAxis);
            STLMgrInstance.SetRotationImplant(selectedImplantData, tempRotateYAxis);
        }

        /// <summary>
        /// Same scheme as the X rotation, about Vector3.back and bounded by the side limit.
        /// </summary>
        public void SetImplantRotateZAxis(bool isPlus, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            float angleUnit                         = 0.25f * count;

            if (isPlus)
            {
                tempRotateZAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(angleUnit, Vector3.back);
            }
            else
            {
                tempRotateZAxis                     = selectedImplantData.currentRotation * Quaternion.AngleAxis(-angleUnit, Vector3.back);
            }

            // A step past the side limit is dropped and leaves the views as they were.
            if (tempRotateZAxis.IsRotateLimit(AxisDirection.DIR_Z_AXIS, RotateLimitSide))
            {
                tempRotateZAxis                     = selectedImplantData.currentRotation;
                return;
            }

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentRotation = tempRotateZAxis;
            }

            CTMgrInstance.SetCTRotation             = tempRotateZAxis;
            SetRotationImplantOnCTSection(tempRotateZAxis);
            STLMgrInstance.SetRotationImplant(selectedImplantData, tempRotateZAxis);
        }

        /// <summary>
        /// Commits the last X rotation preview and resets it to identity. If the last step hit the
        /// limit, temp holds the stored rotation, so nothing changes.
        /// </summary>
        public void SetImplantRotateXApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentRotation     = tempRotateXAxis;
            tempRotateXAxis                         = Quaternion.identity;
        }

        /// <summary>
        /// Commits the last Y rotation preview and resets it to identity.
        /// </summary>
        public void SetImplantRotateYApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentRotation     = tempRotateYAxis;
            tempRotateYAxis                         = Quaternion.identity;
        }

        /// <summary>
        /// Commits the last Z rotation preview and resets it to identity.
        /// </summary>
        public void SetImplantRotateZApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentRotation     = tempRotateZAxis;
            tempRotateZAxis                         = Quaternion.identity;
        }

        /// <summary>
        /// Sets an absolute rotation and commits it at once, with no limit check.
        /// </summary>
        public void SetImplantRotate(Quaternion rotate)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentRotation     = rotate;
            CTMgrInstance.SetCTRotation             = selectedImplantData.currentRotation;
            SetRotationImplantOnCTSection(selectedImplantData.currentRotation);
            STLMgrInstance.SetRotationImplant(selectedImplantData, selectedImplantData.currentRotation);
        }

        /// <summary>
        /// Applies a relative Euler rotation in the implant's local frame. The Y axis is checked
        /// against the top limit and the other axes against the side limit. A result past the limit
        /// is silently ignored.
        /// </summary>
        public void SetImplantAddEulerRotate(Vector3 euler, AxisDirection axisDir)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            var                     newDegreesQuaternion    = selectedImplantData.currentRotation * Quaternion.Euler(euler);

            float                   rotateLimit             = axisDir == AxisDirection.DIR_Y_AXIS ? RotateLimitTop : RotateLimitSide;
            if (newDegreesQuaternion.IsRotateLimit(axisDir, rotateLimit))
            {
                return;
            }

            selectedImplantData.isChanged                   = true;
            selectedImplantData.currentRotation             = newDegreesQuaternion;
            CTMgrInstance.SetCTRotation                     = newDegreesQuaternion;
            SetRotationImplantOnCTSection(newDegreesQuaternion);
            STLMgrInstance.SetRotationImplant(selectedImplantData, newDegreesQuaternion);
        }

        /// <summary>
        /// Steps the yaw by 1 degree per count, measured from the stored yaw. There is no limit and
        /// no wrap.
        /// </summary>
        public void SetImplantYaw(bool isPlus, bool isTemporary = false, int count = 1)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            if (isTemporary == false)
            {
                count                               = 1;
            }

            float                   angleUnit           = RotateYawUnit * count;
            
            if (isPlus)
            {
                tempYaw                             = selectedImplantData.currentRotateYaw + angleUnit;
            }
            else
            {
                tempYaw                             = selectedImplantData.currentRotateYaw - angleUnit;
            }

            // DegreeYaw follows previews too, not just committed steps.
            DegreeYaw                               = tempYaw;

            if (isTemporary == false)
            {
                selectedImplantData.isChanged       = true;
                selectedImplantData.currentRotateYaw = tempYaw;
            }

            // Example: stored yaw 10, a plus preview with count 5, and key-input yaw 30. tempYaw
            // becomes 15 and the views get 45.
            float                   newYaw              = tempYaw + selectedImplantData.currentYawKeyInput;
            CTMgrInstance.SetCTYaw                      = newYaw;
            STLMgrInstance.SetYawImplant(selectedImplantData, newYaw);
        }

        /// <summary>
        /// Commits the yaw preview and resets tempYaw to 0.
        /// </summary>
        public void SetImplantYawApply()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            selectedImplantData.isChanged           = true;
            selectedImplantData.currentRotateYaw    = tempYaw;
            tempYaw                                 = 0;
        }

        /// <summary>
        /// Turns the yaw by a fixed 15 degrees and commits at once, with no preview. The value is
        /// kept separately from the stepped yaw.
        /// </summary>
        public void SetImplantYawKeyInput(bool isPlus)
        {
            if (selectedImplantData == null)
            {
                return;
            }

            float                   angleUnit       = RotateYawKeyInputUnit;

            if (isPlus)
            {
                selectedImplantData.currentYawKeyInput  += angleUnit;
            }
            else
            {
                selectedImplantData.currentYawKeyInput  -= angleUnit;
            }

            // C# % keeps the sign, so the value stays within (-360, 360). 345 plus 15 wraps to 0,
            // while 0 minus 15 stays at -15.
            selectedImplantData.currentYawKeyInput %= 360.0f;

            selectedImplantData.isChanged   = true;

            float                   newYaw  = selectedImplantData.currentRotateYaw + selectedImplantData.currentYawKeyInput;
            CTMgrInstance.SetCTYaw          = newYaw;
            STLMgrInstance.SetYawImplant(selectedImplantData, newYaw);
        }
        #endregion

        #region Implant CRUD & Properties
        /// <summary>
        /// Unlike ChangeImplant, the early returns here never invoke onNext.
        /// </summary>
        public void CreateImplantNew(int teethNumber, string companyCode, string brandCode, string implantCode, int abutmentBaseType, int abutmentSubType, Action<bool> onNext)
        {
            if (string.IsNullOrEmpty(companyCode) ||
                string.IsNullOrEmpty(brandCode) ||
                string.IsNullOrEmpty(implantCode))
            {
                return;
            }

            Vector3                 defaultPos          = GetDefaultPosition(teethNumber);

            // A code set with no catalogue entry aborts before any record is created.
            ImplantDetail           implantDetail       = FileManager.Instance.GetImplantBrandDetailDataByCode(companyCode, brandCode, implantCode);
            if (implantDetail == null)
            {
                return;
            }

            string                  companyName         = FileManager.Instance.GetImplantCompanyName(companyCode);
            string                  brandName           = FileManager.Instance.GetImplantBrandName(companyCode, brandCode);

            // Current and origin fields get identical values, so a later reset returns the implant
            // to this starting state.
            var                     implantData         = new ProjectImplantData();
            implantData.teethNumber                     = teethNumber;
            implantData.currentCompanyName              = companyName;
            implantData.currentBrandName                = brandName;
            implantData.currentImplantName              = implantDetail.name;
            implantData.currentCompanyCode              = companyCode;
            implantData.currentBrandCode                = brandCode;
            implantData.currentImplantCode              = implantCode;
            implantData.currentAbutmentBaseType         = abutmentBaseType;
            implantData.currentAbutmentSubType          = abutmentSubType;
            implantData.currentAbutmentOffsetHeight     = FileManager.Instance.GetAbutmentSubTypeOffsetHeight(abutmentBaseType, abutmentSubType);
            implantData.currentPosition                 = defaultPos;
            implantData.currentRotation                 = Quaternion.identity;
            implantData.currentRotateYaw                = 0.0f;
            implantData.currentYawKeyInput              = 0.0f;
            implantData.currentDiameter                 = implantDetail.diameter;
            implantData.currentLength                   = implantDetail.length;
            implantData.currentCuff                     = implantDetail.cuff;
            implantData.isChanged                       = true;

            implantData.originCompanyName               = companyName;
            implantData.originBrandName                 = brandName;
            implantData.originImplantName               = implantDetail.name;
            implantData.originCompanyCode               = companyCode;
            implantData.originBrandCode                 = brandCode;
            implantData.originImplantCode               = implantCode;
            implantData.originAbutmentBaseType          = abutmentBaseType;
            implantData.originAbutmentSubType           = abutmentSubType;
            implantData.originAbutmentOffsetHeight      = FileManager.Instance.GetAbutmentSubTypeOffsetHeight(abutmentBaseType, abutmentSubType);
            implantData.originPosition                  = defaultPos;
            implantData.originRotation                  = Quaternion.identity;
            implantData.originRotateYaw                 = 0.0f;
            implantData.originYawKeyInput               = 0.0f;
            implantData.originDiameter                  = implantDetail.diameter;
            implantData.originLength                    = implantDetail.length;
            implantData.originCuff                      = implantDetail.cuff;

            // Dictionary.Add throws if the tooth already has a record. This happens before any
            // model is created.
            implantDatas.Add(teethNumber, implantData);
            STLMgrInstance.CreateImplantModel(implantData, onNext);
        }

        /// <summary>
        /// Clears the waxup auto flag for the tooth, preferring the parent entry. ResetAllImplants
        /// later restores that flag from origin_auto.
        /// </summary>
        public void RemoveImplant(int teethNumber)
        {
            ProjectEZWaxupData      ezWaxupDatas        = FileManager.Instance.ProjEZWaxupDataInfo;
            if (ezWaxupDatas.parent.TryGetValue(teethNumber, out ProjectEZWaxupParentInfo parentInfo))
                parentInfo.auto                         = false;
            else
            if (ezWaxupDatas.child.TryGetValue(teethNumber, out ProjectEZWaxupChildInfo childInfo))
                childInfo.auto                          = false;

            // Clears the selection whatever tooth is selected, even a different one.
            SelectImplant(teethNumber, false);

            if (implantDatas.TryGetValue(teethNumber, out ProjectImplantData implantData))
            {
                // A flagged record is un-highlighted, hidden and parked for ResetAllImplants. Any
                // other record has its model and materials destroyed.
                if (implantData.isGeneratedByProject)
                {
                    STLMgrInstance.SelectingImplantModel(teethNumber, false);
                    implantData.stlModel.SetActive(false);
                    // Dictionary.Add throws if this tooth is already parked.
                    deleteImplantDatas.Add(teethNumber, implantData);
                }
                else
                {
                    Destroy(implantData.stlModel);
                    Destroy(implantData.fixtureMaterial);
                    Destroy(implantData.abutmentMaterial);
                    implantData                         = null;
                }
                implantDatas.Remove(teethNumber);

                // All angle readouts are zeroed, but only when a record was actually removed.
                DegreeTop                               = 0.0f;
                DegreeSide                              = 0.0f;
                DegreeFront                             = 0.0f;
                DegreeYaw                               = 0.0f;
            }
        }

        /// <summary>
        /// Each failed check reports false through onNext. A success hands onNext to
        /// CreateImplantModel.
        /// </summary>
        public void ChangeImplant(int teethNumber, string companyCode, string brandCode, string implantCode, int abutmentBaseType, int abutmentSubType, Action<bool> onNext)
        {
            if (string.IsNullOrEmpty(companyCode) ||
                string.IsNullOrEmpty(brandCode) ||
                string.IsNullOrEmpty(implantCode))
            {
                onNext?.Invoke(false);
                return;
            }

            if (implantDatas.TryGetValue(teethNumber, out ProjectImplantData implantData) == false)
            {
                onNext?.Invoke(false);
                return;
            }

            ImplantDetail               implantDetail           = FileManager.Instance.GetImplantBrandDetailDataByCode(companyCode, brandCode, implantCode);
            if (implantDetail == null)
            {
                onNext?.Invoke(false);
                return;
            }

            // Updates only the current product fields. Position, rotation and all origin values
            // stay as they are.
            implantData.isChanged                               = true;
            implantData.currentCompanyName                      = FileManager.Instance.GetImplantCompanyName(companyCode);
            implantData.currentBrandName                        = FileManager.Instance.GetImplantBrandName(companyCode, brandCode);
            implantData.currentImplantName                      = implantDetail.name;
            implantData.currentCompanyCode                      = companyCode;
            implantData.currentBrandCode                        = brandCode;
            implantData.currentImplantCode                      = implantCode;
            implantData.currentAbutmentBaseType                 = abutmentBaseType;
            implantData.currentAbutmentSubType                  = abutmentSubType;
            implantData.currentAbutmentOffsetHeight             = FileManager.Instance.GetAbutmentSubTypeOffsetHeight(abutmentBaseType, abutmentSubType);
            implantData.currentDiameter                         = implantDetail.diameter;
            implantData.currentLength                           = implantDetail.length;
            implantData.currentCuff                             = implantDetail.cuff;

            // Rebuilds the model so that it shows the new product.
            STLMgrInstance.CreateImplantModel(implantData, onNext);
        }
        #endregion

        #region Implant color code
        /// <summary>
        /// Shows the density colouring on the selected implant; does nothing with no selection.
        /// </summary>
        public void ResetImplantColorCode()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            STLMgrInstance.DisplayDensityOfSelectedImplant(selectedImplantData);
        }

        /// <summary>
        /// Removes the density colouring from the selected implant; does nothing with no selection.
        /// </summary>
        public void ClearImplantColorCode()
        {
            if (selectedImplantData == null)
            {
                return;
            }

            STLMgrInstance.ClearDensityOfSelectedImplant(selectedImplantData);
        }
        #endregion
    }
}
