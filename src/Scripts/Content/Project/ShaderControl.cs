/*
 * Drives the shader settings of the three CT section materials (top, side and front) and the
 * transparency and light direction of scan model materials. Start caches SurgeryControl, and
 * Initialize must follow it: it reads the CT shader list from SurgeryControl and takes the
 * materials and colors from sibling managers. Most methods use these references without null
 * checks. ChangeShader swaps all three section materials to one shader variant and computes local
 * filter centers that are offset along the selected implant. It then calls ResetShader, which
 * pushes image sizes, centers, radius and colors into each material. SetLocalFilterPosition moves
 * a center by a delta. The alpha methods update a model material and its matching per-view line
 * materials, which are looked up by model name.
 */
using UnityEngine;
using SysaTix.Core.Defines;
using SysaTix.Content.Project.UI;
using SysaTix.Core.Files;

namespace SysaTix.Content.Project
{
    public class ShaderControl : MonoBehaviour
    {



        #region Field
        /// <summary>
        /// Assigned in Start from the same GameObject; Initialize reads the CT shader list through
        /// it, so Start must have run first.
        /// </summary>
        private SurgeryControl SurgeryCtrlInstance = null;
        private ImplantManager ImplantMgrInstance = null;
        private CTSectionManager CTMgrInstance = null;
        private STLModelManager STLMgrInstance = null;
        /// <summary>
        /// Found in the scene by Initialize; ChangeShader asks it which kind of object is selected.
        /// </summary>
        private UIControl UICtrlInstance = null;

        /// <summary>
        /// Fixture length in normalized image units; ChangeShader scales it by 2/3, so with an
        /// implant selected the filter center sits 0.15 × 2/3 = 0.1 away from the image center.
        /// </summary>
        private readonly float localFilterFixtureLength = 0.15f;                /// <summary>로컬 필터</summary>
        /// <summary>
        /// Written to _Radius on every material write in ResetShader and SetLocalFilterPosition.
        /// </summary>
        private readonly float shaderRadius = 0.22f;                            /// <summary>스캔물 셰이더의 반경</summary>
        /// <summary>
        /// Overwritten in Initialize with the colors held by STLModelManager; ResetShader sends
        /// both to every section material.
        /// </summary>
        private Color castColor = Color.white;                                  /// <summary>캐스트 컬러</summary>
        private Color waxupColor = Color.white;                                 /// <summary>웍스업 컬러</summary>
        /// <summary>
        /// Filter centers in normalized texture coordinates, where (0.5, 0.5) is the image middle;
        /// SetLocalFilterPosition adds deltas to them.
        /// </summary>
        private Vector2 localFilterPosTop = new Vector2(0.5f, 0.5f);
        private Vector2 localFilterPosSide = new Vector2(0.5f, 0.5f);
        private Vector2 localFilterPosFront = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Side and front centers as computed by ChangeShader; ResetShader restores the side and
        /// front centers from these, so a reset keeps the implant offset. Both stay (0, 0) until a
        /// local-filter ChangeShader runs.
        /// </summary>
        private Vector2 backupPosSide = Vector2.zero;
        private Vector2 backupPosFront = Vector2.zero;

        /// <summary>
        /// Copied into currentLocalFilterSpeed by Initialize and exposed through
        /// GetLocalFilterSpeed; it is not applied anywhere in this class.
        /// </summary>
        [SerializeField] private float localFilterMoveSpeed = 0.001f;           /// <summary>임플란트 움직임에 따른 로컬 필터 속도</summary>
        private float currentLocalFilterSpeed = 0;


        /// <summary>
        /// Null until Initialize, which makes ChangeShader and SetLocalFilterPosition return
        /// without doing anything.
        /// </summary>
        private CTShaderInfo[] ctShaders = null;
        /// <summary>
        /// Material objects taken from CTSectionManager; every setting below is written straight
        /// onto them.
        /// </summary>
        private Material matMPRTop = null;
        private Material matMPRFront = null;
        private Material matMPRSide = null;

        /// <summary>
        /// Set only at the end of a ChangeShader call that passed the bounds check.
        /// </summary>
        public bool IsLocalFilter { get; private set; }
        #endregion

        #region Properties
        /// <summary>임플란트 움직임에 따른 로컬 필터 속도</summary>
        public float GetLocalFilterSpeed { get => currentLocalFilterSpeed; }
        #endregion

        #region MonoBehaviour Function
        /// <summary>
        /// Only SurgeryControl is fetched here; everything else waits for Initialize.
        /// </summary>
        void Start()
        {
            SurgeryCtrlInstance = gameObject.GetComponent<SurgeryControl>();
            IsLocalFilter      = false;
        }

        void OnDestroy()
        {
            // Frees assets that are no longer referenced once this component is gone.
            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region Custom Function
        #region Init
        /// <summary>초기화</summary>
        public void Initialize()
        {
            UICtrlInstance = FindObjectOfType<UIControl>();

            ImplantMgrInstance = gameObject.GetComponent<ImplantManager>();
            // Throws if Start has not run yet, because SurgeryCtrlInstance would still be null.
            ctShaders = SurgeryCtrlInstance.GetCTShaderInfos;

            CTMgrInstance = gameObject.GetComponent<CTSectionManager>();
            STLMgrInstance = gameObject.GetComponent<STLModelManager>();

            castColor   = STLMgrInstance.GetCastColor;
            waxupColor  = STLMgrInstance.GetWaxupColor;

            matMPRTop = CTMgrInstance.GetMPRMatTop;
            matMPRFront = CTMgrInstance.GetMPRMatFront;
            matMPRSide = CTMgrInstance.GetMPRMatSide;

            // Each Initialize resets the active speed to the serialized default.
            currentLocalFilterSpeed = localFilterMoveSpeed;
        }
        #endregion

        #region Property
        #endregion

        #region Method
        /// <summary>셰이더를 변경함</summary>
        /// <param name="index">적용하려는 셰이더의 인덱스</param>
        /// <param name="isLocalFilterOn">로컬 필터를 적용하려는지</param>
        public void ChangeShader(int index, bool isLocalFilterOn)
        {
            // An index at or past the end leaves the shaders, the centers and IsLocalFilter
            // unchanged.
            if (ctShaders == null || ctShaders.Length <= index)
            {
                return;
            }

            if (isLocalFilterOn)
            {
                Vector2 fixturePosSide = Vector2.zero;
                Vector2 fixturePosFront = Vector2.zero;

                // Only an implant selection shifts the filter; for anything else both offsets stay
                // zero and the backups equal the image center.
                if (UICtrlInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT)
                {
                    float tmpFixtureLength = 2f / 3f;

                    // Before rotation, the offset points down for MANDIBLE and up for any other
                    // jaw type.
                    Vector3 dir = (SurgeryCtrlInstance.CurrentJawType == JawType.MANDIBLE ? Vector3.down : Vector3.up);


                    // The side angle's sign follows whether the side CT image is flipped; the
                    // front angle is always negated.
                    float implantDegreeSideTemp     = CTMgrInstance.IsSideCTFlip ? ImplantMgrInstance.DegreeSide : -ImplantMgrInstance.DegreeSide;

                    Matrix4x4 sideMatrix            = Matrix4x4.identity;
                    // The matrix rotates about z only, with zero translation and unit scale, so
                    // MultiplyPoint3x4 acts as a pure rotation. Example: mandible, DegreeSide 30
                    // and no flip give a -30° rotation, which turns (0, -0.1) into about (-0.05,
                    // -0.087).
                    sideMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, implantDegreeSideTemp), Vector3.one);
                    // The cast to Vector2 drops z, which is zero here anyway.
                    fixturePosSide = (Vector2)sideMatrix.MultiplyPoint3x4(dir * localFilterFixtureLength * tmpFixtureLength);

                    Matrix4x4 frontMatrix           = Matrix4x4.identity;
                    frontMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, -ImplantMgrInstance.DegreeFront), Vector3.one);
                    fixturePosFront = (Vector2)frontMatrix.MultiplyPoint3x4(dir * localFilterFixtureLength * tmpFixtureLength);
                }

                // Centers go back to the middle before offsets are added, so repeated calls do not
                // pile up earlier offsets.
                localFilterPosTop   = new Vector2(0.5f, 0.5f);
                localFilterPosSide  = new Vector2(0.5f, 0.5f);
                localFilterPosFront = new Vector2(0.5f, 0.5f);
                // Stored as center plus offset so that ResetShader can restore them.
                backupPosSide       = localFilterPosSide + fixturePosSide;
                backupPosFront      = localFilterPosFront + fixturePosFront;

                // These calls write the offset centers to the side and front materials;
                // ResetShader below then replaces those centers with the backups.
                SetLocalFilterPosition(ViewKind.SIDE, fixturePosSide);
                SetLocalFilterPosition(ViewKind.FRONT, fixturePosFront);
            }

            // Both variants come from the same entry, so toggling the filter keeps the chosen CT
            // shader.
            Shader curShader = isLocalFilterOn ? ctShaders[index].ctLocalFilter : ctShaders[index].ctShaderNormal;
            matMPRTop.shader    = curShader;
            matMPRSide.shader   = curShader;
            matMPRFront.shader  = curShader;

            // Reapplies sizes, centers, radius and colors after the shader swap.
            ResetShader();

            IsLocalFilter = isLocalFilterOn;
        }

        /// <summary>셰이더를 초기화함</summary>

        public void ResetShader()
        {
            // The top center always returns to the middle because it has no backup.
            localFilterPosTop = new Vector2(0.5f, 0.5f);
            localFilterPosSide = backupPosSide;
            localFilterPosFront = backupPosFront;

            // The CT header's pixel spacing becomes a rate, which scales all three image sizes.
            float pixelRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);

            float top       = CTMgrInstance.GetTopSize(pixelRate);
            float height    = CTMgrInstance.GetHeightSize(pixelRate);
            float width     = CTMgrInstance.GetWidthSize(pixelRate);

            // The top view is treated as square, so its width and height both use the top size.
            matMPRTop.SetFloat("_ImageWidth", top);
            matMPRTop.SetFloat("_ImageHeight", top);
            matMPRTop.SetFloat("_ImagePosX", localFilterPosTop.x);
            matMPRTop.SetFloat("_ImagePosY", localFilterPosTop.y);
            matMPRTop.SetFloat("_Radius", shaderRadius);
            matMPRTop.SetColor("_CastColor", castColor);
            matMPRTop.SetColor("_WaxupColor", waxupColor);

            // Side and front use the same width and height values.
            matMPRSide.SetFloat("_ImageWidth", width);
            matMPRSide.SetFloat("_ImageHeight", height);
            matMPRSide.SetFloat("_ImagePosX", localFilterPosSide.x);
            matMPRSide.SetFloat("_ImagePosY", localFilterPosSide.y);
            matMPRSide.SetFloat("_Radius", shaderRadius);
            matMPRSide.SetColor("_CastColor", castColor);
            matMPRSide.SetColor("_WaxupColor", waxupColor);

            matMPRFront.SetFloat("_ImageWidth", width);
            matMPRFront.SetFloat("_ImageHeight", height);
            matMPRFront.SetFloat("_ImagePosX", localFilterPosFront.x);
            matMPRFront.SetFloat("_ImagePosY", localFilterPosFront.y);
            matMPRFront.SetFloat("_Radius", shaderRadius);
            matMPRFront.SetColor("_CastColor", castColor);
            matMPRFront.SetColor("_WaxupColor", waxupColor);
        }


        /// <summary>
        /// Adds inputPosition as a delta instead of setting a position, and does nothing before
        /// Initialize. Example: with the side image flipped, input (0.02, 0.01) moves the side
        /// center from (0.5, 0.5) to (0.48, 0.51).
        /// </summary>
        public void SetLocalFilterPosition(ViewKind kind, Vector2 inputPosition)
        {
            if (ctShaders == null)
            {
                return;
            }

            // A ViewKind other than these three changes nothing.
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        localFilterPosTop.x += inputPosition.x;
                        localFilterPosTop.y += inputPosition.y;
                        matMPRTop.SetFloat("_ImagePosX", localFilterPosTop.x);
                        matMPRTop.SetFloat("_ImagePosY", localFilterPosTop.y);
                        matMPRTop.SetFloat("_Radius", shaderRadius);
                    }
                    break;
                case ViewKind.SIDE:
                    {
                        bool isSideCTFlip = CTMgrInstance.IsSideCTFlip;
                        localFilterPosSide.x += 
                        isSideCTFlip ? -inputPosition.x : inputPosition.x;
                        localFilterPosSide.y += inputPosition.y;
                        matMPRSide.SetFloat("_ImagePosX", localFilterPosSide.x);
                        matMPRSide.SetFloat("_ImagePosY", localFilterPosSide.y);
                        matMPRSide.SetFloat("_Radius", shaderRadius);
                    }
                    break;
                case ViewKind.FRONT:
                    {
                        localFilterPosFront.x += inputPosition.x;
                        localFilterPosFront.y += inputPosition.y;
                        matMPRFront.SetFloat("_ImagePosX", localFilterPosFront.x);
                        matMPRFront.SetFloat("_ImagePosY", localFilterPosFront.y);
                        matMPRFront.SetFloat("_Radius", shaderRadius);
                    }
                    break;
            }
        }

        /// <summary>밝기 설정</summary>
        /// <param name="value">밝기</param>
        public void ChangeBrightness(float value)
        {
            // The same value goes to all three section materials, with no range check here.
            matMPRTop.SetFloat("_Brightness", value);
            matMPRSide.SetFloat("_Brightness", value);
            matMPRFront.SetFloat("_Brightness", value);
        }

        /// <summary>대비 설정</summary>
        /// <param name="value">대비</param>
        public void ChangeContrast(float value)
        {
            matMPRTop.SetFloat("_Contrast", value);
            matMPRSide.SetFloat("_Contrast", value);
            matMPRFront.SetFloat("_Contrast", value);
        }

        /// <summary>선명도 설정</summary>
        /// <param name="value">선명도</param>
        public void ChangeSharpness(float value)
        {
            matMPRTop.SetFloat("_Sharpness", value);
            matMPRSide.SetFloat("_Sharpness", value);
            matMPRFront.SetFloat("_Sharpness", value);
        }

        /// <summary>캐스트 알파값</summary>
        /// <param name="value">알파값</param>
        public void ChangeCastAlpha(float value)
        {
            // Returns quietly when there is no cast or it has no material.
            ProjectCastData cast = STLMgrInstance.GetCastInfo;
            if (cast == null || cast.castMaterial == null)
            {
                return;
            }

            cast.castMaterial.SetFloat("_Alpha", value);

            // Line materials are keyed by model name; a view with no entry for the model is
            // skipped, while the other views still update.
            if (CTMgrInstance.GetDicTopLineMat.TryGetValue(cast.castModel.name, out Material topMat))
            {
                topMat.SetAlpha(value);
            }
            
            if (CTMgrInstance.GetDicSideLineMat.TryGetValue(cast.castModel.name, out Material sideMat))
            {
                sideMat.SetAlpha(value);
            }
            
            if (CTMgrInstance.GetDicFrontLineMat.TryGetValue(cast.castModel.name, out Material frontMat))
            {
                frontMat.SetAlpha(value);
            }
        }

        /// <summary>대합치 알파값</summary>
        /// <param name="value">알파값</param>
        public void ChangeAntagonistAlpha(float value)
        {
            // Same steps as ChangeCastAlpha, applied to the antagonist model data.
            ProjectCastData cast = STLMgrInstance.GetAntagonistInfo;
            if (cast == null || cast.castMaterial == null)
            {
                return;
            }

            cast.castMaterial.SetFloat("_Alpha", value);

            if (CTMgrInstance.GetDicTopLineMat.TryGetValue(cast.castModel.name, out Material topMat))
            {
                topMat.SetAlpha(value);
            }

            if (CTMgrInstance.GetDicSideLineMat.TryGetValue(cast.castModel.name, out Material sideMat))
            {
                sideMat.SetAlpha(value);
            }

            if (CTMgrInstance.GetDicFrontLineMat.TryGetValue(cast.castModel.name, out Material frontMat))
            {
                frontMat.SetAlpha(value);
            }
        }

        /// <summary>웍스업 알파값</summary>
        /// <param name="value">알파값</param>
        public void ChangeWaxupAlpha(float value)
        {
            // Waxups without a material are skipped, and so are their line materials.
            ProjectWaxupData[] waxups = STLMgrInstance.GetWaxupInfos;
            for (int i = 0; i < waxups.Length; i++)
            {
                Material waxupMat = waxups[i].waxupMaterial;
                if (waxupMat == null)
                {
                    continue;
                }
                waxupMat.SetFloat("_Alpha", value);

                if (CTMgrInstance.GetDicTopLineMat.TryGetValue(waxups[i].waxupModel.name, out Material topMat))
                {
                    topMat.SetAlpha(value);
                }

                if (CTMgrInstance.GetDicSideLineMat.TryGetValue(waxups[i].waxupModel.name, out Material sideMat))
                {
                    sideMat.SetAlpha(value);
                }

                if (CTMgrInstance.GetDicFrontLineMat.TryGetValue(waxups[i].waxupModel.name, out Material frontMat))
                {
                    frontMat.SetAlpha(value);
                }
            }
        }

        /// <summary>웍스업 알파값</summary>
        /// <param name="key">이름</param>
        /// <param name="value">알파값</param>
        public void ChangeWaxupAlpha(string key, float value)
        {
            // Affects only the waxup found for key; an unknown key or a missing material changes
            // nothing.
            ProjectWaxupData waxup = STLMgrInstance.GetWaxupInfo(key);
            if (waxup == null || waxup.waxupMaterial == null)
            {
                return;
            }

            waxup.waxupMaterial.SetFloat("_Alpha", value);

            if (CTMgrInstance.GetDicTopLineMat.TryGetValue(waxup.waxupModel.name, out Material topMat))
            {
                topMat.SetAlpha(value);
            }

            if (CTMgrInstance.GetDicSideLineMat.TryGetValue(waxup.waxupModel.name, out Material sideMat))
            {
                sideMat.SetAlpha(value);
            }

            if (CTMgrInstance.GetDicFrontLineMat.TryGetValue(waxup.waxupModel.name, out Material frontMat))
            {
                frontMat.SetAlpha(value);
            }
        }

        /// <summary>웍스업 알파값</summary>
        /// <returns>가장 투명한 웍스업의 알파값</returns>
        public float GetWaxupAlpha()
        {
            // Starts at float.MaxValue so that the first alpha found replaces it; with no waxup
            // materials the result is float.MaxValue. Example: alphas 0.8 and 0.3 return 0.3.
            float retValue = float.MaxValue;

            ProjectWaxupData[] waxups = STLMgrInstance.GetWaxupInfos;
            for (int i = 0; i < waxups.Length; i++)
            {
                Material waxupMat = waxups[i].waxupMaterial;
                if (waxupMat == null)
                {
                    continue;
                }

                float alphaValue = waxupMat.GetFloat("_Alpha");

                if (alphaValue < retValue)
                {
                    retValue = alphaValue;
                }
            }

            return retValue;
        }

        /// <summary>웍스업 알파값</summary>
        /// <param name="key">이름</param>
        /// <returns>해당하는 웍스업의 알파값</returns>
        public float GetWaxupAlpha(string key)
        {
            ProjectWaxupData waxup = STLMgrInstance.GetWaxupInfo(key);
            if (waxup == null || waxup.waxupMaterial == null)
            {
                // A missing waxup or material returns 0, the same value as a fully transparent
                // one.
                return 0;
            }

            return  waxup.waxupMaterial.GetFloat("_Alpha");
        }

        /// <summary>광원 방향</summary>
        /// <param name="sourceTr">광원 기준 좌표계</param>
        /// <param name="targetRot">텍스쳐가 뿌려진 오브젝트의 회전</param>
        /// <returns>광원 방향</returns>
        public Vector4 GetLightDirection(Transform sourceTr, Quaternion targetRot)
        {
            // A null source gives an all-zero vector, including w.
            if (sourceTr == null)
            {
                return Vector4.zero;
            }

            // 리턴 처리할 벡터
            Vector4 normalizedLightDirection;

            // 입력 값을 통해 4X4 행렬 생성
            Matrix4x4 rotationMatrix = Matrix4x4.Rotate(Quaternion.Inverse(targetRot) * sourceTr.rotation);

            // 월드 좌표에서 방향벡터로 사용할 float3를 4X4 행렬과의 곱으로 좌표 변환 필요
            // 하지만 현재 입력 벡터는 direction에 있는 1,0,0 단위 벡터이므로 이동대신 회전 연산만 가능한 상황
            // 따라서 필요한 방향벡터를 얻기위해 1,0,0 단위 벡터를 사용
            // 이후 좌표 변환의 반대로 1,0,0 벡터의 변환을 위해 4X4 행렬에서 inverse를 해준 상태 input값에 직관적으로 방향 벡터임이 적용되지 않음
            normalizedLightDirection = rotationMatrix.inverse.MultiplyPoint3x4(Vector3.forward).normalized;

            // The matrix is built from inverse(targetRot) × source rotation, and its inverse is
            // applied to forward (0, 0, 1). So equal rotations give (0, 0, 1), and a 90° source
            // yaw with an identity target gives about (-1, 0, 0).
            normalizedLightDirection.w = 1f;

            // The returned vector always has w = 1, whatever the line above wrote.
            return new Vector4(normalizedLightDirection.x, normalizedLightDirection.y, normalizedLightDirection.z, 1f);
        }

        /// <summary>광원 방향(Cast, Crown, Antagonist)</summary>
        /// <param name="sourceTr">광원 기준 좌표계</param>
        /// <param name="targetRot">텍스쳐가 뿌려진 오브젝트의 회전</param>
        /// <param name="mat">광원 방향을 적용할 오브젝트의 메테리얼</param>
        public void SetLightDirection(Transform sourceTr, Quaternion targetRot, Material mat)
        {
            // Nothing is written if either argument is null.
            if (sourceTr == null || mat == null)
            {
                return;
            }

            // 광원 방향
            Vector4 lightDir = GetLightDirection(sourceTr, targetRot);

            // Writes the vector to the material's _LightDir property.
            mat.SetVector("_LightDir", lightDir);
        }

        /// <summary>광원 방향(Implant)</summary>
        /// <param name="sourceTr">광원 기준 좌표계</param>
        /// <param name="targetRot">텍스쳐가 뿌려진 오브젝트의 회전</param>
        /// <param name="matFixture">광원 방향을 적용할 픽스쳐 메테리얼</param>
        /// <param name="matColorFix">광원 방향을 적용할 픽스쳐 컬러 메테리얼</param>
        /// <param name="matAbutment">광원 방향을 적용할 어버트먼트 메테리얼</param>
        public void SetLightDirectionImplant(Transform sourceTr, Quaternion targetRot, Material matFixture, Material matColorFix, Material matAbutment)
        {
            // If any argument is null, neither the fixture nor the abutment is updated.
            if (sourceTr == null || matFixture == null || matColorFix == null || matAbutment == null)
            {
                return;
            }

            // Transform.Find with a plain name searches only direct children; the fixture and
            // color materials share the direction from the "IMPLANT" child, and a missing child
            // leaves them unchanged.
            Transform fixtureTr = sourceTr.Find("IMPLANT");
            if (fixtureTr != null)
            {
                Vector4 lightDir = GetLightDirection(fixtureTr, targetRot);

                matFixture.SetVector("_LightDir", lightDir);
                matColorFix.SetVector("_LightDir", lightDir);
            }

            // The abutment gets its own direction from its own child transform, which is
            // independent of the fixture's.
            Transform abTr = sourceTr.Find("ABUTMENT");
            if (abTr != null)
            {
                Vector4 lightDir = GetLightDirection(abTr, targetRot);
                
                matAbutment.SetVector("_LightDir", lightDir);
            }
        }
        #endregion
        #endregion
    }
}
