/*
 * Renders three orthogonal CT cross-sections (top, side and front) from a voxel volume as
 * grayscale textures, and draws two-point line segments on each plane where loaded meshes cross
 * it. Callers run Initialize to resolve sibling managers, colors and the CT header, set the slice
 * pose through SetPositionAndRotation or the SetCT setters, then call StartUpdate, which starts a
 * coroutine that checks the pose every 0.1 seconds. When the pose changes, the coroutine rebuilds
 * the textures quickly with point filtering and no interpolation. Once the pose has stopped
 * changing, it rebuilds one final time with interpolation and bilinear filtering. After each
 * rebuild the coroutine regenerates the section lines, reusing a hierarchy of LineRenderer objects
 * kept under each plane, while Update eases each plane's local position toward a target and
 * reports that position to the measure UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using SysaTix.Core.Math;
using SysaTix.Core.Files;
using SysaTix.Core.Defines;
using SysaTix.Core.Sceen;
using SysaTix.Content.Project.UI;

namespace SysaTix.Content.Project
{
    ///<summary>
    ///CTSection을 관리하는 Class.
    ///</summary>
    public class CTSectionManager : MonoBehaviour
    {
        /// <summary>
        /// The manager references below are filled by Start (SurgeryCtrlInstance) and Initialize
        /// (all others). Update, the coroutine and the drawing methods dereference them without
        /// null checks, so Initialize must run before StartUpdate or any section-line call.
        /// </summary>
        private SurgeryControl      SurgeryCtrlInstance;               // Surgery Manager
        private ImplantManager      ImplantMgrInstance;                // Implant Manager
        private AnchorPinManager    AnchorPinMgrInstance;              // AnchorPin Manager
        private STLModelManager     STLMgrInstance;                    // STL Manager
        private ViewControl         ViewCtrlInstance;                  // View Control Manager
        private UIControl           UICtrlInstance;                    // UI Control
        private UIControl_MeasureControl UICtrlMeasureCtrl;             // UI Measure Control
        /// <summary>
        /// Header of the loaded CT volume, copied from FileManager in Initialize. Its pixelSpacing
        /// sets every texture and line size here, and its width, height, depth and scale fields map
        /// plane points to voxel indices.
        /// </summary>
        private CTDataHead          ctDataHeadInfo;                    // CT Data head information
       
        /// <summary>
        /// Prefix of the per-view root object that holds all section lines. With kind.ToString()
        /// appended it gives the child name searched under each plane transform, for example
        /// SectionLine + ViewKind.TOP.
        /// </summary>
        private readonly string     SectionLineWord = "SectionLine";
        /// <summary>
        /// These colors are placeholders until Initialize overwrites each one from STLModelManager.
        /// DrawSectionLines picks one per LinePosType, and for implant, abutment and anchor-pin
        /// lines it uses the "selected" variant when the line is highlighted.
        /// </summary>
        private Color               castColor = Color.white;           // CastModel Color
        private Color               antagonistColor = Color.white;     // Antagonist Color
        private Color               waxupColor = Color.white;          // Waxup Color
        private Color               implantColor = Color.white;        // Implant Color
        private Color               abutmentColor = Color.white;       // Abutment Color
        private Color               anchorPinColor = Color.white;      // AnchorPin Color
        private Color               selectedFixtureColor = Color.red;  // Selected Fixture Color
        private Color               selectedAbutmentColor = Color.red; // Selected Abutment Color
        private Color               selectedAnchorPinColor = Color.red;// Selected Anchorpin Color
        private Color               nerveCanalColor = Color.red;       // NerveCanal Color

        /// <summary>
        /// The last* fields hold the pose of the most recent render, and the current* fields hold
        /// the requested pose. UpdateImage compares the two sets every tick to decide between a
        /// fast render and the final interpolated render.
        /// </summary>
        private Vector3             lastCTPosition = Vector3.zero;     // 전의 CT Position값
        [SerializeField]
        private Vector3             currentCTPosition = Vector3.zero;  // 현재 CT Position값
        /// <summary>
        /// Target local positions for the three planes. Update lerps each plane transform toward
        /// its target, SetSectionPosition changes the target, and SetSectionTranslate moves the
        /// plane and copies its new position here so Update does not pull it back.
        /// </summary>
        private Vector3             ctTopTargetPos = Vector3.zero;     // Top CT Target Position 값
        private Vector3             ctSideTargetPos = Vector3.zero;    // Side CT Target Position 값
        private Vector3             ctFrontTargetPos = Vector3.zero;   // Front CT Target Position 값

        /// <summary>
        /// One Material per line-group name and view, created in DrawSectionLines with the
        /// Sprites/Default shader and shared by all LineRenderers of that group. The Remove*
        /// methods delete entries so a later group with the same name can be added again.
        /// </summary>
        private Dictionary<string, Material>       dicTopLineMaterial = new(); // Top View Line Material
        private Dictionary<string, Material>       dicSideLineMaterial = new(); // Side View Line Material
        private Dictionary<string, Material>       dicFrontLineMaterial = new(); // Front View Line Material

        /// <summary>
        /// The yaw is never used in rendering here. It only takes part in the change test in
        /// UpdateImage, so changing the yaw alone still triggers a re-render.
        /// </summary>
        private Quaternion          lastCTRotation = Quaternion.identity;           // 전의 CT Quaternion값
        [SerializeField]
        private Quaternion          currentCTRotation = Quaternion.identity;        // 현재 CT Quaternion값
        private float               lastCTYaw = 0.0f;                      // 전의 CT Yaw
        [SerializeField]
        private float               currentCTYaw = 0.0f;                   // 현재 CT Yaw

        /// <summary>
        /// These write-only setters change the requested pose without rendering. The coroutine
        /// notices the difference from the last* fields at its next tick.
        /// </summary>
        public Vector3          SetCTPosition { set { currentCTPosition = value; } } // 현재 CT position 변경
        public Quaternion       SetCTRotation { set { currentCTRotation = value; } } // 현재 CT Quaternion 변경
        public float            SetCTYaw { set { currentCTYaw = value; } } // 현재 Yaw 변경
        /// <summary>
        /// Set by ManualUpdateImage after each render. While true, ManualUpdateImage flips the side
        /// camera and world UI, and SetSectionTranslate negates horizontal drags on the side plane
        /// so motion still follows the pointer.
        /// </summary>
        public bool             IsSideCTFlip { get; set; } // CT가 회전되었는지 유무

        [SerializeField]
        private Renderer        rendererFront;
        [SerializeField]
        private Renderer        rendererSide;
        [SerializeField]
        private Renderer        rendererTop;
        [SerializeField]
        private Transform       transformFront;
        [SerializeField]
        private Transform       transformSide;
        [SerializeField]
        private Transform       transformTop;
        
        /// <summary>
        /// Guards StartUpdate so only one UpdateImage coroutine runs. It also serves as the loop
        /// condition of that coroutine, so setting it false (as Initialize does) ends the loop
        /// after the current wait.
        /// </summary>
        private bool            isStartUpdateMPRModel = false; // 비동기로 인한 중복 실행 방지.
        private Texture2D       textureTop = null;             // Top CT Image
        private Texture2D       textureSide = null;            // Side CT Image
        private Texture2D       textureFront = null;           // Front CT Image
        /// <summary>
        /// True once the interpolated, bilinear image has been made for the current pose, so idle
        /// ticks skip re-rendering. It is cleared on every pose change.
        /// </summary>
        private bool            isLastImageCreate = false;     // 마지막 이미지 갱신 유무

        /// <summary>
        /// Accessing Renderer.material gives the renderer's own material instance. Callers of these
        /// getters therefore edit only that plane, and these are the same materials that receive
        /// the CT textures in CreateMPRModel.
        /// </summary>
        public Material         GetMPRMatTop { get{ return rendererTop.material; } } // Top MPR Material
        public Material         GetMPRMatFront { get { return rendererFront.material; } } // Front MPR Material
        public Material         GetMPRMatSide { get { return rendererSide.material; } } // Side MPR Material
        public Dictionary<string, Material> GetDicTopLineMat { get { return dicTopLineMaterial; } } // Top Line Material 반환
        public Dictionary<string, Material> GetDicSideLineMat { get { return dicSideLineMaterial; } } // Side Line Material 반환
        public Dictionary<string, Material> GetDicFrontLineMat { get { return dicFrontLineMaterial; } } // Front Line Material 반환

        /// <summary>
        /// Top View CT Image의 Size를 출력합니다.
        /// </summary>
        public float GetTopSize(float pixelRate)
        {
            // Side length in pixels of the square top texture, which is also the top plane's local
            // scale. For example, a pixelRate of 1.5 gives Round(300) = 300 pixels.
            return Mathf.Round(200 * pixelRate);
        }

        /// <summary>
        /// Front & Side View CT Image의 Height 길이를 출력합니다.
        /// </summary>
        public float GetHeightSize(float pixelRate)
        {
            // Height in pixels of the front and side textures, 1.5 times the width. With pixelRate
            // 1.5 this is 450, against a width of 300.
            return Mathf.Round(300 * pixelRate);
        }
        
        /// <summary>
        /// Front & Side View CT Image의 Width 길이를 출력합니다.
        /// </summary>
        public float GetWidthSize(float pixelRate)
        {
            return Mathf.Round(200 * pixelRate);
        }

        /// <summary>
        /// 클래스 초기화.
        /// </summary>
        private void Start() {
            // Only the surgery controller is fetched here. It gates Update, and every other
            // reference waits for Initialize.
            SurgeryCtrlInstance = GetComponent<SurgeryControl>();
        }

        /// <summary>
        /// Transform 위치 이동 업데이트.
        /// </summary>
        private void Update() {
            // Until loading is done the plane transforms are not animated, and the measure UI,
            // which is only resolved in Initialize, is not touched.
            if(!SurgeryCtrlInstance.LoadingDone) { return; }

            if ( transformTop.localPosition != ctTopTargetPos )
            {
                // Vector3's != operator is approximate, so easing stops once the plane is very
                // close to its target. Each frame covers deltaTime*10 of the remaining distance:
                // at 60 fps that is about 16% per frame, which gives an exponential approach that
                // depends on frame rate.
                transformTop.localPosition = Vector3.Lerp( transformTop.localPosition, ctTopTargetPos, Time.deltaTime * 10 );
                UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.TOP, transformTop.localPosition );
            }

            if ( transformSide.localPosition != ctSideTargetPos )
            {
                transformSide.localPosition = Vector3.Lerp( transformSide.localPosition, ctSideTargetPos, Time.deltaTime * 10 );
                UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.SIDE, transformSide.localPosition );
            }

            if ( transformFront.localPosition != ctFrontTargetPos )
            {
                transformFront.localPosition = Vector3.Lerp( transformFront.localPosition, ctFrontTargetPos, Time.deltaTime * 10 );
                UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.FRONT, transformFront.localPosition );
            }
        }

        /// <summary>
        /// 클래스 초기화..
        /// </summary>
        private void OnDestroy() {
            // Clearing the dictionaries only drops the references. The textures below are
            // destroyed explicitly because they were created with new Texture2D and are owned by
            // this component.
            dicTopLineMaterial.Clear();
            dicSideLineMaterial.Clear();
            dicFrontLineMaterial.Clear();

            StopCoroutine(UpdateImage());
            // Each texture is destroyed and its field set to null, so a later CreateMPRModel on a
            // live object would allocate fresh textures.
            if (textureTop != null) { Destroy(textureTop); textureTop = null; }
            if (textureSide != null) { Destroy(textureSide); textureSide = null; }
            if (textureFront != null) { Destroy(textureFront); textureFront = null; }
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// CT 업데이트 코루틴.
        /// </summary>
        private IEnumerator UpdateImage() {
            // Polls rather than reacting to the setters: every 0.1 seconds it compares the
            // requested pose with the last rendered one, so at most ten renders happen per second
            // no matter how often the pose is set.
            while (isStartUpdateMPRModel) {
                yield return new WaitForSeconds(0.1f);

                // Equals boxes each value and uses exact component comparison. Any tiny change in
                // position, rotation or yaw counts as movement.
                if (Equals(lastCTPosition, currentCTPosition) 
                    && Equals(lastCTRotation, currentCTRotation)
                    && Equals(lastCTYaw, currentCTYaw) )
                {
                    // In the unchanged branch the costly interpolated render runs only once per
                    // resting pose. The later idle ticks continue without touching the textures or
                    // the lines.
                    if(isLastImageCreate) { continue; }
                    SetFilterMode(FilterMode.Bilinear);
                    ManualUpdateImage(true);
                    isLastImageCreate = true;
                    CreateAllSectionLines();
                }
                else {
                    // While the pose is changing, each tick renders without interpolation and with
                    // point filtering for speed. It clears isLastImageCreate so the interpolated
                    // pass runs again once the pose settles, and it recomputes the measure grid
                    // because the slice moved.
                    SetFilterMode(FilterMode.Point);
                    ManualUpdateImage(false);
                    isLastImageCreate = false;
                    CreateAllSectionLines();
                    UICtrlMeasureCtrl.CalculateGridPosition();
                }
            }
        }

        /// <summary>
        /// CT 업데이트 강제 수행 함수.
        /// </summary>
        public void ManualUpdateImage(bool isInterpolation) {
            // The last* fields are updated before rendering, so the coroutine's next comparison
            // sees no change unless the pose moves again. A public call here therefore also counts
            // as the latest render for that test.
            lastCTPosition = currentCTPosition;
            lastCTRotation = currentCTRotation;
            lastCTYaw = currentCTYaw;
            CreateMPRModel(currentCTPosition, currentCTRotation, isInterpolation);

            // The side-view flip is chosen from the selected implant's number when an implant is
            // the current object type, and otherwise from the side of the origin the CT center
            // lies on.
            if (UICtrlInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT) {
                int teethNum = ImplantMgrInstance.GetSelectedImplantNumber;
                // The tens digit selects the branch and the units digit the side. For 24: quadrant
                // 2 falls in (1,4) and 4 > 3, so there is no flip. For 14: quadrant 1 uses the
                // else branch and 4 > 3, so the view flips. For 22: quadrant 2 and 2 <= 3, so it
                // flips.
                int quadrant = teethNum / 10;

                if (1 < quadrant && quadrant < 4) {
                    if (teethNum % 10 <= 3) { IsSideCTFlip = true; }
                    else { IsSideCTFlip = false; }
                }
                else {
                    if (teethNum % 10 <= 3) { IsSideCTFlip = false; }
                    else { IsSideCTFlip = true; }
                }
            }
            else {
                // Without a selected implant, a CT center with negative x flips the side view.
                // Zero or positive x leaves it unflipped.
                IsSideCTFlip = currentCTPosition.x < 0;
            }
            // The camera and the world-space UI are flipped together, so labels stay consistent
            // with the mirrored side image.
            ViewCtrlInstance.SetSideCameraFlip(IsSideCTFlip);
            UICtrlInstance.SetWorldUIFlip(IsSideCTFlip);
        }

        /// <summary>
        /// MPR CT 모델 생성 함수.
        /// </summary>
        private void CreateMPRModel( Vector3 position, Quaternion rotation, bool isInterpolation ) {
            // 전달받은 Quaternion의 정규화.
            MathEX.NormalizeQuaternion( ref rotation );

            // Matrix에 transform rotation 적용.
            Matrix4x4 matTransform = Matrix4x4.identity;
            // The matrix holds only the rotation, with no translation and unit scale. Applying it
            // to the unit axes back, right and up below gives each plane's normal direction for
            // the requested orientation.
            matTransform.SetTRS( Vector3.zero, rotation, Vector3.one );

            // All three sizes come from the CT pixel spacing. The textures are allocated only the
            // first time, so they keep the sizes from that first call even if the rate later
            // changes.
            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize = GetTopSize( fModelRate );
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );
          
            // Front Texture 갱신.
            {   // Front 기본 세팅
                // The front texture and plane are set up lazily on the first render. The plane's
                // local scale equals the texture size in pixels, so one texel spans one local
                // unit, which matches the pixel-centred sampling grid in CreateSectionTexture.
                if(textureFront == null) {
                    textureFront = new Texture2D( (int)fWidthCTSize, (int)fHeightCTSize );
                    textureFront.filterMode = FilterMode.Bilinear;
                    textureFront.anisoLevel = 0;
                    rendererFront.material.mainTexture = textureFront;
                    rendererFront.transform.localScale = new Vector2( fWidthCTSize, fHeightCTSize );
                }
                
                // The front plane samples along the rotated back axis, the side plane along the
                // rotated right axis and the top plane along the rotated up axis. All three pass
                // through the same CT center position.
                Vector3 dirFrontViewPos = matTransform.MultiplyPoint3x4( Vector3.back );
                CreateSectionTexture( ref textureFront, position, dirFrontViewPos, AxisDirection.DIR_Z_AXIS, isInterpolation );
            }

            // Side Texture 갱신.
            {   // side 기본세팅
                if ( textureSide == null ) {
                    textureSide = new Texture2D( (int)fWidthCTSize, (int)fHeightCTSize );
                    textureSide.filterMode = FilterMode.Bilinear;
                    textureSide.anisoLevel = 0;
                    rendererSide.material.mainTexture = textureSide;
                    rendererSide.transform.localScale = new Vector2( fWidthCTSize, fHeightCTSize );
                }

                // The side texture uses the same width and height as the front texture, only its
                // sampling axis differs.
                Vector3 dirSideViewPos = matTransform.MultiplyPoint3x4( Vector3.right );
                CreateSectionTexture( ref textureSide, position , dirSideViewPos, AxisDirection.DIR_X_AXIS, isInterpolation );
            }

            // Top Texture 갱신
            {   // Top View 기본세팅
                if ( textureTop == null ) {
                    textureTop = new Texture2D( (int)fTopCTSize, (int)fTopCTSize );
                    textureTop.filterMode = FilterMode.Bilinear;
                    textureTop.anisoLevel = 0;
                    rendererTop.material.mainTexture = textureTop;
                    rendererTop.transform.localScale = new Vector2( fTopCTSize, fTopCTSize );
                }

                // The top texture is square, sized from GetTopSize, while the other two use the
                // width and height sizes.
                Vector3 dirTopViewPos = matTransform.MultiplyPoint3x4( Vector3.up );
                CreateSectionTexture( ref textureTop, position, dirTopViewPos, AxisDirection.DIR_Y_AXIS, isInterpolation );
            }
        }

        /// <summary>
        /// FilterMode를 설정하는 함수.
        /// </summary>
        private void SetFilterMode(FilterMode mode) {
            // Each texture is checked for null because this can run before the first render has
            // created them, and a mode is only written when it differs from the current one.
            if (textureTop != null && textureTop.filterMode != mode) { textureTop.filterMode = mode; }
            if (textureSide != null && textureSide.filterMode != mode) { textureSide.filterMode = mode; }
            if (textureFront != null && textureFront.filterMode != mode) { textureFront.filterMode = mode; }
        }

        /// <summary>
        /// 매니저 초기화.
        /// </summary>
        public void Initialize()
        {
            // Sibling managers are taken from this GameObject, while the UI controllers are found
            // anywhere in the scene. The CT header is copied from the FileManager singleton, so
            // the volume must be loaded before this call.
            ImplantMgrInstance = GetComponent<ImplantManager>();
            AnchorPinMgrInstance = GetComponent<AnchorPinManager>();
			STLMgrInstance = GetComponent<STLModelManager>();
            ViewCtrlInstance = GetComponent<ViewControl>();
            UICtrlInstance = FindObjectOfType<UIControl>();
            UICtrlMeasureCtrl = FindObjectOfType<UIControl_MeasureControl>();
            ctDataHeadInfo = FileManager.Instance.CTDataHeadInfo;

            STLModelManager stlModelMng = this.gameObject.GetComponent<STLModelManager>();
            // The line colors are captured once here. Later color changes in STLModelManager do
            // not reach the section lines until Initialize runs again.
            castColor = stlModelMng.GetCastColor;
            antagonistColor = stlModelMng.GetAntagonistColor;
            waxupColor = stlModelMng.GetWaxupColor;
            implantColor = stlModelMng.GetImplantColor;
            abutmentColor = stlModelMng.GetAbutmentColor;
            anchorPinColor = stlModelMng.GetAnchorPinColor;
            selectedFixtureColor = stlModelMng.GetSelectedFixtureColor;
            selectedAbutmentColor = stlModelMng.GetSelectedAbutmentColor;
            selectedAnchorPinColor = stlModelMng.GetSelectedAnchorPinColor;
			nerveCanalColor = stlModelMng.GetNerveCanalColor;

            // Resets the render state, which also makes a running UpdateImage loop exit after its
            // current wait.
            IsSideCTFlip = false;
            isStartUpdateMPRModel = false;
            isLastImageCreate = false;
        }

        /// <summary>
        /// CT가 표시되는 위치를 설정하는 함수.
        /// </summary>
        public void SetPositionAndRotation( Vector3 position, Quaternion rotation, float yaw = 0f) {
            // Only stores the requested pose. The render happens at the coroutine's next tick, or
            // at once through ManualUpdateImage.
            currentCTPosition = position;
            currentCTRotation = rotation;
            currentCTYaw = yaw;
        }

        /// <summary>
        /// MPR Model 업데이트 시작 함수.
        /// </summary>
        public void StartUpdate() {
            // A repeated call returns early, so there is never more than one polling coroutine.
            // The planes are activated after the coroutine starts, and since the coroutine waits
            // 0.1 seconds before its first render, the planes show whatever texture they already
            // had until then.
            if (isStartUpdateMPRModel) { return; }
            isStartUpdateMPRModel = true;
            StartCoroutine(UpdateImage());
            rendererFront.gameObject.SetActive( true );
            rendererSide.gameObject.SetActive( true );
            rendererTop.gameObject.SetActive( true );
        }

        /// <summary>
        /// Section 위치 조정.
        /// </summary>
        public void SetSectionPosition( ViewKind kind, Vector2 position )
        {
            // Sets only the target and keeps each plane's current z, so the move stays within the
            // plane's own layer depth. Update then eases the plane there over the next frames, and
            // unknown kinds are ignored.
            switch ( kind )
            {
                case ViewKind.TOP:
                    ctTopTargetPos = new Vector3( position.x, position.y, transformTop.localPosition.z );
                    break;
                case ViewKind.SIDE:
                    ctSideTargetPos = new Vector3( position.x, position.y, transformSide.localPosition.z );
                    break;
                case ViewKind.FRONT:
                    ctFrontTargetPos = new Vector3( position.x, position.y, transformFront.localPosition.z );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Section 평면들의 Transform 반환.
        /// </summary>
        public Transform GetSectionPlanTransform( ViewKind kind )
        {
            // Returns null for ViewKind values other than TOP, SIDE and FRONT, so callers must
            // check the result.
            Transform _transform = null;

            switch ( kind )
            {
                case ViewKind.TOP:
                    _transform = transformTop;
                    break;
                case ViewKind.SIDE:
                    _transform = transformSide;
                    break;
                case ViewKind.FRONT:
                    _transform = transformFront;
                    break;
                default:
                    break;
            }

            return _transform;
        }

        /// <summary>
        /// Section 위치 조정.
        /// </summary>
        public void SetSectionTranslate( ViewKind kind, Vector2 position, UnityEngine.Space relativeTo )
        {
            // Unlike SetSectionPosition, this moves the plane at once by Translate in the given
            // space. The target is then set to the new position and the measure UI is told right
            // away, so Update has nothing to ease.
            switch ( kind )
            {
                case ViewKind.TOP:
                    transformTop.Translate( position, relativeTo );
                    ctTopTargetPos = transformTop.localPosition;
                    UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.TOP, transformTop.localPosition );
                    break;
                case ViewKind.SIDE:
                    // When the side view is flipped the horizontal delta is negated. For example,
                    // a drag of +5 on x moves the plane by -5, so the section follows the mirrored
                    // image.
                    transformSide.Translate( new Vector2( IsSideCTFlip ? -position.x : position.x, position.y ), relativeTo );
                    ctSideTargetPos = transformSide.localPosition;
                    UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.SIDE, transformSide.localPosition );
                    break;
                case ViewKind.FRONT:
                    transformFront.Translate( position, relativeTo );
                    ctFrontTargetPos = transformFront.localPosition;
                    UICtrlMeasureCtrl.SetMeasureControlPosition( ViewKind.FRONT, transformFront.localPosition );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// TOP & SIDE & FRONT CT 평판의 활성화 유무.
        /// </summary>
        public void SetCTSectionActive( bool isActive )
        {
            // Toggles only the three plane objects. The section lines are children of these
            // transforms, so they are hidden along with them.
            transformTop.gameObject.SetActive( isActive );
            transformSide.gameObject.SetActive( isActive );
            transformFront.gameObject.SetActive( isActive );
        }

        /// <summary>
        /// Toggles the per-model line groups (the direct children of SectionLine+kind) for one
        /// view. NONE and MODEL have no plane and return at once, and nothing happens if no lines
        /// were ever drawn for that view.
        /// </summary>
        public void SetCTSectionLinesActive( ViewKind kind, bool isActive )
        {
            if ( kind == ViewKind.NONE || kind == ViewKind.MODEL ) { return; }
            string strName = SectionLineWord + kind.ToString();
            Transform _transform = null;

            switch ( kind )
            {
                case ViewKind.TOP:
                    _transform = transformTop;
                    break;
                case ViewKind.SIDE:
                    _transform = transformSide;
                    break;
                case ViewKind.FRONT:
                    _transform = transformFront;
                    break;
                default:
                    break;
            }
            if ( _transform == null ) { return; }

            // Transform.Find searches only direct children by name, so it finds the line root that
            // DrawSectionLines creates directly under the plane.
            Transform sectionLinePosTrans = _transform.Find( strName );
            if ( sectionLinePosTrans == null ) { return; }
            for ( int i = 0; i < sectionLinePosTrans.childCount; i++ ) { sectionLinePosTrans.GetChild( i ).gameObject.SetActive( isActive ); }
        }

        /// <summary>
        /// Section 이미지를 이용하여 texture를 생성하는 함수.
        /// </summary>
        private void CreateSectionTexture( ref Texture2D texture2D, Vector3 centerPos, Vector3 directionAxis, AxisDirection directionType, bool isInterpolation )
        {
            // Builds the plane's world transform from its center and normal. Sample points in
            // plane coordinates (x along width, y along height) are mapped through it into CT
            // space.
            Matrix4x4 matTransform =
                MathEX.GetMatrixOfTransformationWorld( centerPos, directionAxis, directionType, true );            

            // 데이터 정보 확인.
            uint headerVersion  = FileManager.Instance.GetCTDHeaderVersion;
            // Every texture rebuild samples FileManager's volume directly, so the header and pixel
            // map must describe the same loaded CT.
            int CTWidth = ctDataHeadInfo.CTWidth;
            int CTHeight = ctDataHeadInfo.CTHeight;
            int CTDepth = ctDataHeadInfo.CTDepth;
            NativeParallelHashMap<uint, byte> CTPixels = FileManager.Instance.CTPixels;

            // MPR모델의 크기 비율(해상도에 따른)
            // 8.0 x 7.6 x 10.0 size : pixelSpacing  0.044
            // 8.0 x 7.6 x 10.0 size : pixelSpacing  0.080
            // 8.0 x 7.6 x 10.0 size : pixelSpacing  0.140

            // 평판 크기가 Main Camera 위치에 따라 조절됨으로, 해상도 비율로 나누어 준다.
            float fModelRate        = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize        = GetTopSize(fModelRate);
            float fHeightCTSize     = GetHeightSize( fModelRate );
            float fWidthCTSize      = GetWidthSize( fModelRate );
            // The top view is square, while front and side use height by width. rowCount and
            // columnCount are the truncated pixel sizes and must match the texture that was
            // allocated in CreateMPRModel, or SetPixels in the job path would receive the wrong
            // number of colors.
            float fHalfHeight       = directionType == AxisDirection.DIR_Y_AXIS ? fTopCTSize * 0.5f : fHeightCTSize * 0.5f;
            float fHalfWidth        = directionType == AxisDirection.DIR_Y_AXIS ? fTopCTSize * 0.5f : fWidthCTSize * 0.5f;
            int rowCount            = (int)( directionType == AxisDirection.DIR_Y_AXIS ? fTopCTSize : fHeightCTSize );
            int columnCount         = (int)( directionType == AxisDirection.DIR_Y_AXIS ? fTopCTSize : fWidthCTSize );

            // 현재 CT 영상의 로컬 스케일 비율
            Vector3  scale           = Vector3.zero;

            // 복셀 해상도에 대한 정규화 실제 length 값
            Vector3  CTvSize         = Vector3.zero;

            // 현재 CT크기에 대한 정규화 """크기비율""".
            if ( 10201u <= headerVersion ) {
                // From header version 10201 on, the depth scale is stored in the header. CTvSize
                // holds half-extents in world units, with x negated so it marks the volume's
                // minimum x edge. The axes are reordered so world y follows CT depth and world z
                // follows CT height.
                scale   = new Vector3( ctDataHeadInfo.CTWidthScale, ctDataHeadInfo.CTDepthScale, ctDataHeadInfo.CTHeightScale );
                CTvSize.x = -1 * CTWidth * 0.5f * ctDataHeadInfo.CTWidthScale;
                CTvSize.y = CTDepth * 0.5f * ctDataHeadInfo.CTDepthScale ;
                CTvSize.z = CTHeight * 0.5f * ctDataHeadInfo.CTHeightScale;
            }
            else {
                // Older headers carry no depth scale, so slice thickness divided by pixel spacing
                // is used instead. For example, a thickness of 0.2 with a spacing of 0.1 gives a
                // depth scale of 2.
                scale   = new Vector3( ctDataHeadInfo.CTWidthScale, ctDataHeadInfo.thickness / ctDataHeadInfo.pixelSpacing,
                    ctDataHeadInfo.CTHeightScale );
                CTvSize.x = -1 * CTWidth * 0.5f * ctDataHeadInfo.CTWidthScale;
                CTvSize.y = CTDepth * 0.5f * ( ctDataHeadInfo.thickness / ctDataHeadInfo.pixelSpacing );
                CTvSize.z = CTHeight * 0.5f * ctDataHeadInfo.CTHeightScale;
            }
            // The reciprocals are computed once so the per-pixel loops below multiply instead of
            // divide.
            float invScaleX        = 1f / scale.x;
            float invScaleY        = 1f / scale.y;
            float invScaleZ        = 1f / scale.z;

            Vector3 vPoint = Vector3.zero;
            Vector3 vPosition = Vector3.zero;
            // Two paths give the same image. With high memory, every sample point is gathered and
            // a parallel job fills a byte buffer. Otherwise the pixels are sampled one by one on
            // the main thread.
            if ( SceneControl.Instance.IsHighRAMMemory ) {

                // TempJob allocations must be disposed soon after use, and they are disposed at
                // the end of this block. Each buffer holds one entry per texel, in row-major order
                // with row 0 first.
                NativeArray<byte> pixels    = new NativeArray<byte>(rowCount * columnCount, Allocator.TempJob);

                // 복셀 테이블의 초기 인덱스.
                NativeList<Vector3> index   = new NativeList<Vector3>(rowCount * columnCount, Allocator.TempJob);
                NativeList<Vector3> vPos    = new NativeList<Vector3>(rowCount * columnCount, Allocator.TempJob);

                Vector3 vPosIndex           = Vector3.zero;
                for ( int row = 0; row < rowCount; row++ ) {
                    for ( int col = 0; col < columnCount; col++ ) {

                        // Samples sit at pixel centers around the plane center. With 300 columns,
                        // halfWidth is 150, so col 0 maps to -149.5 and col 299 to 149.5.
                        vPosition.x = col - fHalfWidth + 0.5f;
                        vPosition.y = row - fHalfHeight + 0.5f;

                        vPoint = matTransform.MultiplyPoint3x4( vPosition );

                        // 해당좌표의 복셀데이터를 찾기 위해서 특정 지점의 연산된 복셀 인덱스.
                        vPosIndex.x = (int)(( vPoint.x - CTvSize.x ) * invScaleX);
                        // Voxel index from world position. x = p.x/sx + W/2, so with W=400, sx=0.5
                        // and p.x=10 the index is 220. y and z are taken from the positive
                        // half-extent downward, so larger world y or z gives a smaller depth or
                        // height index.
                        vPosIndex.y = (int)(( CTvSize.y - vPoint.y ) * invScaleY);
                        vPosIndex.z = (int)(( CTvSize.z - vPoint.z ) * invScaleZ);

                        // 해당 인덱스의 값이 범위를 넘어서는지를 체크.
                        vPosIndex.x = MathEX.BoundaryCheckValue( (int)vPosIndex.x, 0, CTWidth - 1 );
                        // Indices are clamped to the volume, so points outside the CT repeat the
                        // nearest edge voxel instead of failing.
                        vPosIndex.y = MathEX.BoundaryCheckValue( (int)vPosIndex.y, 0, CTDepth - 1 );
                        vPosIndex.z = MathEX.BoundaryCheckValue( (int)vPosIndex.z, 0, CTHeight - 1 );

                        index.Add( vPosIndex );
                        vPos.Add( vPoint );
                    }
                }

                // The job receives both the clamped voxel index and the raw world point of each
                // texel. The raw point is needed for interpolation between voxels, and
                // isInterpolation chooses between that and a plain lookup.
                CTPixelJobSystem job = new()
                {
                    vCTSize             = new Vector3( CTWidth, CTDepth, CTHeight ),
                    vCTScale            = scale,
                    isInterpolation     = isInterpolation,
                    CTPixels            = CTPixels,
                    outPixel            = pixels,
                    listPixelIndex      = index,
                    listInterpolationPos = vPos,
                };

                // Schedules one iteration per texel, split into batches of 64 across worker
                // threads.
                JobHandle jobHandle = job.Schedule( job.listPixelIndex.Length, innerloopBatchCount: 64 );

                // Complete blocks the main thread until every batch has run. IsCompleted is then
                // always true, so the texture upload below follows in the same call.
                jobHandle.Complete();
                if ( jobHandle.IsCompleted ) {
                    // Each byte becomes an opaque gray color. SetPixels fills rows from the bottom
                    // of the texture, which matches the row order used when the lists were built.
                    Color[] textureColor    = new Color[pixels.Length];
                    for ( int i = 0; i < pixels.Length; i++ ) {
                        byte pixel = pixels[i];
                        textureColor[i] = new Color32( pixel, pixel, pixel, 255 );
                    }
                    // Apply uploads the new pixels to the GPU. Without it the plane keeps showing
                    // the previous slice.
                    texture2D.SetPixels( textureColor );
                    texture2D.Apply();
                }

                // All three native buffers are released on every call, because TempJob memory is
                // not reclaimed automatically.
                index.Dispose();
                vPos.Dispose();
                pixels.Dispose();
            }
            else {
                // The fallback path computes the same pixel-centred sample positions and clamped
                // indices. It interpolates each texel directly and writes it with SetPixel, so
                // there are no native buffers to dispose.
                lock ( texture2D ) {
                    Vector3 vIndex = Vector3.zero;
                    byte pixel = 0;

                    for ( int row = 0; row < rowCount; row++ ) {
                        for ( int col = 0; col < columnCount; col++ ) {

                            vPosition.x = col - fHalfWidth + 0.5f;
                            vPosition.y = row - fHalfHeight + 0.5f;

                            vPoint = matTransform.MultiplyPoint3x4( vPosition );

                            // 해당좌표의 복셀데이터를 찾기 위해서 특정 지점의 연산된 복셀 인덱스.
                            vIndex.x = (int)(( vPoint.x - CTvSize.x ) * invScaleX);
                            // Same mapping as in the job path: y and z are measured from the
                            // positive half-extent, so the image rows run from the top of the
                            // volume downward.
                            vIndex.y = (int)(( CTvSize.y - vPoint.y ) * invScaleY);
                            vIndex.z = (int)(( CTvSize.z - vPoint.z ) * invScaleZ);


                            // 해당 인덱스의 값이 범위를 넘어서는지를 체크.
                            vIndex.x = MathEX.BoundaryCheckValue( (int)vIndex.x, 0, CTWidth - 1 );
                            vIndex.y = MathEX.BoundaryCheckValue( (int)vIndex.y, 0, CTDepth - 1 );
                            vIndex.z = MathEX.BoundaryCheckValue( (int)vIndex.z, 0, CTHeight - 1 );

                            // 3차원 복셀 데이터를 삼선 보간을 통해 현재 위치에 해당되는 값 추출
                            Vector3 mpr3DVolumeSize = new Vector3( CTWidth, CTDepth, CTHeight );

                            // Returns one 8-bit gray value for the sample. vPoint is passed by
                            // reference so the helper can interpolate between voxels around the
                            // clamped index when isInterpolation is set.
                            pixel = InterpolationEX.CalculateTrilinearInterpolationPixelValue( ref vIndex, ref vPoint,
                                ref mpr3DVolumeSize, ref scale, ref CTPixels, isInterpolation );

                            // 위치와 노말을 이용해 mesh 데이터 입력.
                            texture2D.SetPixel( col, row, new Color32( pixel, pixel, pixel, 255 ) );
                        }
                    }
                }
                // One Apply after the whole loop uploads every SetPixel write at once.
                texture2D.Apply();
            }

        }
        /// <summary>
        /// Section 절단 선 그림
        /// </summary>
        private void DrawSectionLines( ViewKind kind, LinePosType type, string strName, List<SectionLinePosition> linePos, bool isHighLight )
        {

            // Returns without drawing for views that have no plane, a missing line list or an
            // empty group name. An empty but non-null list still runs, and it hides any existing
            // lines of the group.
            if ( kind == ViewKind.NONE || kind == ViewKind.MODEL ||
                linePos == null || string.IsNullOrEmpty( strName ) ) { return; }

            // Line width scales with the CT pixel rate in the same way as the plane sizes, 0.8
            // units per unit of rate, so lines look equally thick at any spacing.
            float fRatio    = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float size      = 0.8f * fRatio;

            // ViewKind 에 따른 그림 
            // Section Line 최상위 오브젝트 이름 설정
            // ***** SectionLine + "Top" or "Front" or "Side"
            string strSectionLineName = SectionLineWord + kind.ToString();
            
            // 각 절단 선들이 Layer 에 따라 각각 다르기 때문에 초기화
            // Material 또한 각 Dictionary 에 담는 것이기 때문에 초기화
            int nLayer      = 0;
            Color color     = Color.white;
            Vector3 vLocalPos = Vector3.zero;
            Transform _transform = null;
            Dictionary<string, Material> dicMaterial = null;

            // ViewKind 에 따라 Layer 를 결정
            // Model 절단 시, 어디에 그릴 것인지
            switch ( kind )
            {
                // Each view's lines take the plane's layer, its transform and its own material
                // dictionary. The same model name can therefore have separate materials in the
                // top, side and front views.
                case ViewKind.TOP:
                    nLayer      = LayerMask.NameToLayer( "CT_Top" );
                    _transform  = transformTop;
                    dicMaterial = dicTopLineMaterial;
                    break;
                case ViewKind.SIDE:
                    nLayer      = LayerMask.NameToLayer( "CT_Side");
                    _transform  = transformSide;
                    dicMaterial = dicSideLineMaterial;
                    break;
                case ViewKind.FRONT:
                    nLayer      = LayerMask.NameToLayer( "CT_Front" );
                    _transform = transformFront;
                    dicMaterial = dicFrontLineMaterial;
                    break;
                default:
                    return;
            }

            // LinePosType 에 따른 설정
            // 어떤 Model을 절단할 것인지와 같은 설정이기 때문에 아래와 같이 설정.
            switch ( type )
            {
                // Each type gets its color and a local z offset for its group. Implant groups sit
                // at z -1, abutment groups at -0.5 and anchor-pin groups at -0.2, while cast,
                // antagonist, wax-up and nerve groups stay at 0, so the types are layered at
                // different depths on the plane. Unknown types return without drawing.
                case LinePosType.CAST:
                    color = castColor;
                    vLocalPos = Vector3.zero;
                    break;
                case LinePosType.ANTAGONIST:
                    color = antagonistColor;
                    vLocalPos = Vector3.zero;
                    break;
                case LinePosType.WAXUP:
                    color = waxupColor;
                    vLocalPos = Vector3.zero;
                    break;
                case LinePosType.IMPLANT:
                    color = isHighLight ? selectedFixtureColor : implantColor;
                    vLocalPos = new Vector3( 0, 0, -1 );
                    break;
                case LinePosType.ABUTMENT:
                    color = isHighLight ? selectedAbutmentColor : abutmentColor;
                    vLocalPos = new Vector3( 0, 0, -0.5f );
                    break;
                case LinePosType.ANCHORPIN:
                    color = isHighLight ? selectedAnchorPinColor : anchorPinColor;
                    vLocalPos = new Vector3( 0, 0, -0.2f );
                    break;
                case LinePosType.NERVECANAL:
                    color = nerveCanalColor;
                    vLocalPos = Vector3.zero;
                    break;
                default:
                    return;
            }
    
            // Section Line 최상위 오브젝트가 없을 경우 새로 생성
            Transform sectionLinePosTrans = _transform.Find( strSectionLineName );
            // The line root is created on the first draw for a view, one unit toward -z in front
            // of the plane and on the plane's layer. All groups of that view hang under it.
            if ( sectionLinePosTrans == null ) {
                sectionLinePosTrans = new GameObject( strSectionLineName ).transform;
                sectionLinePosTrans.SetParent( _transform );

                // The offset is applied only when the root is created. Later draws reuse the root
                // wherever it is.
                sectionLinePosTrans.localPosition = new Vector3( 0, 0, -1 );

                sectionLinePosTrans.gameObject.layer = nLayer;

            }

            // 각 부위에 따른 커스텀 명칭으로 오브젝트를 생성해 그 안에 각자의 절단 선으로 표시되게
            // 각 경계면에 대해 Line 굵기나 View에 따른 Shift 를 조절 가능하며,
            //Damping 효과도 적용할 수 있게 구조 변경
            // ex ) Cast_0
            // ex ) Implant_16
            Transform sectionLineTrans = sectionLinePosTrans.Find( strName );
            // For an existing group, child i shows segment i. The loop runs to the larger of the
            // segment count and the child count, so it can both grow and shrink the visible set
            // without destroying objects.
            if (sectionLineTrans != null)
            {
                // For example, 5 existing children and 3 segments: children 0 to 2 are updated and
                // children 3 and 4 are hidden. With 3 children and 5 segments, children 3 and 4
                // are created.
                int nSectionCount = Mathf.Max(linePos.Count, sectionLineTrans.childCount);

                // 자식 개수 만큼 반복문 실행
                for (int i = 0; i < nSectionCount; i++)
                {
                    // 만약 SectionLineTrans 의 자식이 개수가 SectionLine 의 count 보다 낮은경우
                   Transform child = sectionLineTrans.childCount <= i ? null : sectionLineTrans.GetChild(i);

                    // 만약 SectionLinePoint 개수가 Child 개수 보다 낮은 경우
                    // Child 중 비활성화 하지 않은 오브젝트가 있는 경우 비활성화
                    if (linePos.Count <= i)
                    {
                        // Surplus children are deactivated, not destroyed, so they can be reused
                        // on the next draw that has more segments.
                        if( child != null )
                            child.gameObject.SetActive(false);
                        
                    } else
                    {
                        // New children get the full LineRenderer setup, including width. Existing
                        // children only get a new color, which is how the highlight state changes
                        // between draws.
                        LineRenderer lineRend = null;
                       // 만약 해당 인덱스의 자식 오브젝트가 없다면 새로 만들어서 LineRenderer Comp 등록
                       if(child == null)
                        {
                            // Dictionary 에 LineName 이 없을 경우 LineName 을 Key로 Material 을 생성
                            if(!dicMaterial.TryGetValue(strName, out Material material))
                            {
                                // The group's material is looked up or created only when a new
                                // child is needed, and all children of the group share the same
                                // instance.
                                material = new Material(Shader.Find("Sprites/Default"));
                                dicMaterial.Add(strName, material);
                            }

                            // Child Object Create
                            child = new GameObject(i.ToString()).transform;

                            // Layer 설정 및 부모 설정.
                            child.gameObject.layer = nLayer;
                            child.SetParent(sectionLineTrans);

                            // Local 설정
                            child.localPosition = Vector3.zero;
                            child.localRotation = Quaternion.identity;

                            //Line 세팅.
                            lineRend = child.gameObject.AddComponent<LineRenderer>();
                            lineRend.shadowCastingMode = ShadowCastingMode.Off;
                            lineRend.receiveShadows = false;
                            lineRend.material = material;
                            lineRend.startColor = color;
                            lineRend.endColor = color;
                            lineRend.useWorldSpace = false;
                            lineRend.startWidth = size;
                            lineRend.endWidth = size;
                        }
                       else
                        {
                            // Comp Find
                            lineRend = child.GetComponent<LineRenderer>();
                            lineRend.startColor = color;
                            lineRend.endColor = color;
                        }

                       // LineRenderer Position Count 2 & Current 의 linePos 리스트의 정보로 위치값 할당
                       lineRend.positionCount = 2;
                       // Local-space positions from the slice result are written as a two-point
                       // line. Because useWorldSpace is false, the segment moves with the plane.
                       lineRend.SetPosition(0, linePos[i].vStartPos);
                       lineRend.SetPosition(1, linePos[i].vEndPos);

                       // Child 오브젝트 활성화
                       child.gameObject.SetActive(true);
                    }
                }
            } else
            {
                // 만약 SectionLineTrans 가 없을 경우 새로 등록.

                Material material = new Material(Shader.Find("Sprites/Default"));
                // A new group always adds its material with Add, which throws if the name is still
                // a key. The Remove methods delete keys together with the groups for this reason.
                dicMaterial.Add(strName, material);


                // Group objects are named after the model (for example IMPLANT_16).
                // HideSectionLines and the Remove methods find them by that name.
                sectionLineTrans = new GameObject(strName).transform;
                sectionLineTrans.gameObject.layer = nLayer;

                sectionLineTrans.SetParent(sectionLinePosTrans.transform);
                // The per-type z offset chosen above is applied to the group only here, when it is
                // created.
                sectionLineTrans.localPosition = vLocalPos;
                sectionLineTrans.localRotation = Quaternion.identity;
                

                // For a new group, one child per segment is created under the group, named by its
                // index. This gives the same layout that the reuse branch expects on later draws.
                for (int i = 0; i < linePos.Count; i++)
                {
                    GameObject child = new GameObject(i.ToString())
                    {
                        layer = nLayer
                    };

                    child.transform.SetParent(sectionLineTrans);
                    child.transform.localPosition = Vector3.zero;
                    child.transform.localRotation = Quaternion.identity;

                    LineRenderer lineRend = child.AddComponent<LineRenderer>();

                    lineRend.shadowCastingMode = ShadowCastingMode.Off;
                    lineRend.receiveShadows = false;
                    lineRend.material = material;
                    lineRend.startColor = color;
                    lineRend.endColor = color;
                    lineRend.useWorldSpace = false;
                    lineRend.startWidth = size;
                    lineRend.endWidth = size;
                    // 2D Line 만들기
                    lineRend.positionCount = 2;
                    lineRend.SetPosition(0, linePos[i].vStartPos);
                    lineRend.SetPosition(1, linePos[i].vEndPos);
                }
            }

        }

        /// <summary>
        /// Section 절단 선 숨김.
        /// </summary>
        private void HideSectionLines(ViewKind kind, LinePosType type, int index)
        {
            // Hides the lines of a group named type_index, for example IMPLANT_16 for
            // LinePosType.IMPLANT and 16. Only groups named that way, such as implant, abutment
            // and anchor-pin groups, can be reached through this method.
            if(kind == ViewKind.NONE || kind == ViewKind.MODEL) { return; }
            // 절단 선 RootTransform 명 = SectionLine_ + ViewKind
            string strName      = SectionLineWord + kind.ToString();
            // 절단 선 명 = LintPosType + Index
            string childName    = type.ToString() + "_" + index.ToString();

            // 대상 Transform 결정.
            Transform _transform = null;
            switch (kind)
            {
                case ViewKind.TOP:
                    _transform = transformTop;
                    break;
                case ViewKind.SIDE:
                    _transform = transformSide;
                    break;
                case ViewKind.FRONT:
                    _transform = transformFront; 
                    break;
                default:
                    break;
            }

            if ( _transform == null ) { return; }

            // Returns quietly when no lines were ever drawn for the view or for that group. The
            // group and its children are kept, so the next DrawSectionLines reactivates them.
            Transform sectionLinePosTrans = _transform.Find( strName );
            if ( sectionLinePosTrans == null ) { return; }
            
            // The children are deactivated individually rather than the group object itself, so
            // the reuse loop in DrawSectionLines can turn them back on one by one.
            Transform sectionLineTrans = sectionLinePosTrans.Find( childName );
            if ( sectionLineTrans != null )
            {
                for ( int i = 0; i < sectionLineTrans.childCount; i++ ) { sectionLineTrans.GetChild( i ).gameObject.SetActive( false ); }
            }
        }

        /// <summary>
        /// 모든 섹션라인 생성.
        /// </summary>
        public void CreateAllSectionLines()
        {
            // The defaults are overwritten by the switch below. When neither an implant nor an
            // anchor pin is the current object type, the method returns and no section lines are
            // refreshed.
            GameObject selectedModel = null;
            Vector3 vCenterPos = Vector3.zero;
            Quaternion quat = Quaternion.identity;
            Vector3 vScale = Vector3.one;

            SelectedObjectType selectedObject = UICtrlInstance.GetCurrentObjectType;
            switch (selectedObject)
            {
                case SelectedObjectType.IMPLANT:
                    {
                        // With no usable selected implant the slice is centered at the world
                        // origin with identity rotation. Otherwise it uses the implant's current
                        // position and rotation and its model's local scale.
                        ProjectImplantData imp = ImplantMgrInstance.GetSelectedImplant;
                        // Implant 정보 == null OR 선택된 임플란트가 없는 경우
                        if (imp == null || imp.stlModel == null)
                        {
                            selectedModel = null;
                            vCenterPos = Vector3.zero;
                            quat = Quaternion.identity;
                            vScale = Vector3.one;
                        }
                        else
                        {
                            selectedModel = imp.stlModel;
                            vCenterPos = imp.currentPosition;
                            quat = imp.currentRotation;
                            vScale = selectedModel.transform.localScale;
                        }

                        break;
                    }
                case SelectedObjectType.ANCHOR_PIN:
                    {
                        ProjectAnchorPinData pin = AnchorPinMgrInstance.GetSelectedAnchorPin;

                        if (pin == null || pin.stlModel == null)
                        {
                            selectedModel = null;
                            // Unlike the implant branch, a missing anchor pin falls back to the
                            // current CT pose, so the lines still follow the displayed slice.
                            vCenterPos = currentCTPosition;
                            quat = currentCTRotation;
                            vScale = Vector3.one;
                        }
                        else
                        {
                            selectedModel = pin.stlModel;
                            vCenterPos = pin.currentPosition;
                            quat = pin.currentRotation;
                            vScale = selectedModel.transform.localScale;
                        }
                    }
                    break;
                default:
                    return;
            }

            // Quat 정규화
            MathEX.NormalizeQuaternion(ref quat);
            // Scale is included in the matrix, but the axes are normalized afterwards, so a
            // uniform scale has no effect on the plane normals.
            Matrix4x4 matModelTransform = Matrix4x4.identity;
            matModelTransform.SetTRS(Vector3.zero, quat, vScale);

            Vector3 vPosition = vCenterPos;
            // These normals come from the selected model's orientation, not from the CT rotation
            // used for the textures, so the lines follow the model's pose directly.
            Vector3 dirTopViewPos = matModelTransform.MultiplyPoint3x4(Vector3.up).normalized;
            Vector3 dirFrontViewPos = matModelTransform.MultiplyPoint3x4(Vector3.back).normalized;
            Vector3 dirSideViewPos = matModelTransform.MultiplyPoint3x4(Vector3.right).normalized;

            // 임플란트 / 앵커핀 / 정밀치료 절단선 그리기.
            CreateImplantSectionLines(selectedModel, vPosition, dirTopViewPos, dirFrontViewPos, dirSideViewPos);
            // Implant and anchor-pin lines are drawn first with highlight information, then the
            // other mesh types. All of them share the same center and normals.
            CreateAnchorPinSectionLines(selectedModel, vPosition, dirTopViewPos, dirFrontViewPos, dirSideViewPos);

            // 그 외 화면에 출력되는 모든 임플란트/인접치아/WaxUp 정보들에 대한 생성
            CreateSectionLines(vPosition, dirTopViewPos, dirFrontViewPos, dirSideViewPos);

        }

        /// <summary>
        /// 섹션라인 생성.
        /// </summary>
        private void CreateSectionLines(Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide)
        {
            // 새롭게 종속적인 함수 생성 통해 오류 및 버그 발생 방지
            CreateCastSectionLines(vCenterPos, vNormalTop, vNormalFront, vNormalSide);

            // Each helper returns early when its model is missing, so a missing cast does not stop
            // the antagonist, wax-up or nerve lines from being drawn.
            CreateAntagonistSectionLines(vCenterPos, vNormalTop, vNormalFront, vNormalSide);

            CreateWaxupSectionLines(vCenterPos, vNormalTop, vNormalFront, vNormalSide);

            CreateNerveSectionLines(vCenterPos, vNormalTop, vNormalFront, vNormalSide);
        }

        /// <summary>
        /// Cast 모델에 대한 절단 선 생성
        /// </summary>
        private void CreateCastSectionLines( Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide )
        {
            // 절단 선 정보 초기화
            List<SectionLinePosition> tableInfo = new();
            // Cast 모델을 갖고와서 nullcheck
            ProjectCastData cast = STLMgrInstance.GetCastInfo;
            // Without a cast model nothing is drawn and earlier cast lines stay as they were. The
            // group is named after the cast object's name, so renaming the model creates a new
            // group.
            if ( cast == null || cast.castModel == null ) { return; }

            // MRP Model Pixel 크기 Value 0.044
            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            // Top MPR 크기
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // 해당 Cast 의 Top제한 절단선 그림
            STLMgrInstance.GetSliceCastModel(vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS, true,
                ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
            // The same list is passed to every slice call. Each DrawSectionLines uses whatever
            // GetSliceCastModel has placed in it, so each slice and draw pair must stay together
            // in this order.
            DrawSectionLines(ViewKind.TOP, LinePosType.CAST, cast.castModel.name, tableInfo, false);

            // 해당 Cast 의  Back 제한 절단선 그림
            STLMgrInstance.GetSliceCastModel(vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS, true,
                ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.FRONT, LinePosType.CAST, cast.castModel.name, tableInfo, false);

            // 해당 Cast 의 Side 제한 절단선 그림
            STLMgrInstance.GetSliceCastModel(vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS, true,
                ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.SIDE, LinePosType.CAST, cast.castModel.name, tableInfo, false);

            // temp list 초기화
            tableInfo.Clear();
            // The list is local, so clearing it and dropping the reference only ends its use here.
            tableInfo = null;
        }

        /// <summary>
        /// Antagonist 모델에 대한 절단 선 생성.
        /// </summary>
        private void CreateAntagonistSectionLines(Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide)
        {
            // 절단 선 정보 초기화.
            List<SectionLinePosition> tableInfo = new();
            // antagonist 모델을 갖고와서 nullcheck
            ProjectCastData antagonist = STLMgrInstance.GetAntagonistInfo;
            // Same pattern as the cast: three slices with the plane size for each view, with lines
            // grouped under the antagonist model's name.
            if ( antagonist == null || antagonist.castModel == null ) {
                return;
            }
            // 해상도 비율 체크
            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // 해당 Antagonist 의 Top제한 절단선 그림
            STLMgrInstance.GetSliceAntagonistModel(vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
            DrawSectionLines(ViewKind.TOP, LinePosType.ANTAGONIST, antagonist.castModel.name, tableInfo, false);

            // 해당 Antagonist 의 Back 제한 절단선 그림
            STLMgrInstance.GetSliceAntagonistModel(vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.FRONT, LinePosType.ANTAGONIST, antagonist.castModel.name, tableInfo, false);

            // 해당 Antagonist 의 Side 제한 절단선 그림
            STLMgrInstance.GetSliceAntagonistModel(vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.SIDE, LinePosType.ANTAGONIST, antagonist.castModel.name, tableInfo, false);

            // 절단 선 정보 초기화.
            tableInfo.Clear();
            tableInfo = null;
        }

        /// <summary>
        /// WaxUp 모델에 대한 절단 선 생성.
        /// </summary>
        private void CreateWaxupSectionLines(Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide)
        {
            // 고정된 모델 크기에 따른 비율 계산
            // MPR Model Pixel 크기, TopV MPR 크기
            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // 절단 선 정보, List 초기화
            List<SectionLinePosition> tableInfo = new();
            // An empty or null array returns before any drawing. Each wax-up is sliced by its
            // model name and drawn in its own group, so several wax-ups can be shown side by side.
            ProjectWaxupData[] waxups = STLMgrInstance.GetWaxupInfos;
            //waxup 목록이 없으면 반환
            if ( waxups == null || waxups.Length == 0 ) { return; }

            // for 문으로 모든 waxup masking line까지 라인 생성
            for (int i = 0; i < waxups.Length; i++)
            {
                // 해당 Waxup 의 Top제한 절단선 그림
                STLMgrInstance.GetSliceWaxupModel(waxups[i].waxupModel.name, vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                    true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
                // The plane size passed to each slice matches that view's texture: square for the
                // top, width by height for front and side.
                DrawSectionLines(ViewKind.TOP, LinePosType.WAXUP, waxups[i].waxupModel.name, tableInfo, false);

                // 해당 Waxup 의 Back 제한 절단선 그림
                STLMgrInstance.GetSliceWaxupModel(waxups[i].waxupModel.name, vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                    true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                DrawSectionLines(ViewKind.FRONT, LinePosType.WAXUP, waxups[i].waxupModel.name, tableInfo, false);

                // 해당 Waxup 의 Side 제한 절단선 그림
                STLMgrInstance.GetSliceWaxupModel(waxups[i].waxupModel.name, vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                    true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                DrawSectionLines(ViewKind.SIDE, LinePosType.WAXUP, waxups[i].waxupModel.name, tableInfo, false);
            }

            // 선 정보 초기화
            tableInfo.Clear();
            tableInfo = null;
        }

        /// <summary>
        /// Implant 모델에 대한 절단 선 생성.
        /// </summary>
        private void CreateImplantSectionLines(GameObject selectedModel, Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide)
        {
            // List의 모든 매니저들 갖고옴
             ProjectImplantData[] implants = FileManager.Instance.ProjImplantDatas.Values.ToArray ();
            // Every project implant is drawn, not only the selected one. Highlighting needs a
            // selected model, an implant model, and a current object type of IMPLANT.
            for (int i = 0; i < implants.Length; ++i)
            {
                // 위에서 받은 모델 정보에 Null Check
                // 선택되어 있는 모델 이름과 index의 Implant stlModel 성의 이름이 같은 경우 하이라이트 = true, else false
                bool bIsHighLight = selectedModel != null && implants[i].stlModel != null && UICtrlInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT ?
                                    string.Equals(selectedModel.name, implants[i].stlModel.name) : false;

                // 절단선 생성
                CreateImplantSectionLine(implants[i], bIsHighLight, vCenterPos, vNormalTop, vNormalFront, vNormalSide);
            }
        }

        /// <summary>
        /// AnchorPin 모델에 대한 절단 선 생성.
        /// </summary>
        private void CreateAnchorPinSectionLines(GameObject selectedModel, Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront,
        Vector3 vNormalSide)
        {
            // List의 모든 매니저들 갖고옴 IReadOnlyDictionary 는 array 가 없기 때문에 따로 선언
            ProjectAnchorPinData[] pins = FileManager.Instance.ProjAnchorPinDatas.Values.ToArray();
            // Highlighting matches by model name, so two pins whose models share a name would both
            // be highlighted.
            for (int i = 0; i < pins.Length; ++i)
            {
                // 위 과정과 마찬가지로 진행
                bool bIsHighLight = selectedModel != null && pins[i].stlModel != null && UICtrlInstance.GetCurrentObjectType == SelectedObjectType.ANCHOR_PIN ?
                                    string.Equals(selectedModel.name, pins[i].stlModel.name) : false;
                CreateAnchorPinSectionLine(pins[i], bIsHighLight, vCenterPos, vNormalTop, vNormalFront, vNormalSide);
            }
        }

        /// <summary>
        /// NerveCanel 모델에 대한 절단 선 생성.
        /// </summary>
        private void CreateNerveSectionLines(Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront, Vector3 vNormalSide)
        {
            // temp List 해당 함수 파라미터 전송 용. 선 데이터 전반적으로 갖고있음.
            List<SectionLinePosition> tableInfo = new();

            // Right and left nerve canals are drawn under fixed group names, so each view holds at
            // most one group per side.
            float fModelRate = ConvertUnitEX.GetPixelRate(ctDataHeadInfo.pixelSpacing);
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // 우측 치조를 Top, Front, Side 순서로 Check
            STLMgrInstance.GetSliceRNerveCanelModel(vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
            // The top view uses a square size, and front and side use width by height, as for the
            // textures.
            DrawSectionLines(ViewKind.TOP, LinePosType.NERVECANAL, "RIGHT_NERVECANAL", tableInfo, false);

            STLMgrInstance.GetSliceRNerveCanelModel(vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.FRONT, LinePosType.NERVECANAL, "RIGHT_NERVECANAL", tableInfo, false);

            STLMgrInstance.GetSliceRNerveCanelModel(vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.SIDE, LinePosType.NERVECANAL, "RIGHT_NERVECANAL", tableInfo, false);

            // 좌측 치조를 Top, Front, Side 순서로 Check
            STLMgrInstance.GetSliceLNerveCanelModel(vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
            DrawSectionLines(ViewKind.TOP, LinePosType.NERVECANAL, "LEFT_NERVECANAL", tableInfo, false);

            STLMgrInstance.GetSliceLNerveCanelModel(vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.FRONT, LinePosType.NERVECANAL, "LEFT_NERVECANAL", tableInfo, false);

            STLMgrInstance.GetSliceLNerveCanelModel(vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.SIDE, LinePosType.NERVECANAL, "LEFT_NERVECANAL", tableInfo, false);

            tableInfo.Clear();
            tableInfo = null;
        }

        /// <summary>
        /// Implant 섹션라인 생성.
        /// </summary>
        public void CreateImplantSectionLine(ProjectImplantData implantInfo,
            bool isHighLight, Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront, Vector3 vNormalSide)
        {
            // Draws the fixture and the abutment of one implant separately, each in its own named
            // group, so hiding or removing by tooth number can handle both.
            if (implantInfo == null || implantInfo.stlModel == null) { return; }

            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // 잦은 Garbage Collection을 방지하기 위해 List 미리 선언, 해당 함수에서만 사용 가능
            List<SectionLinePosition> tableInfo = new();

            // 식립체 절단선 생성
            {

                // 식립체 모델 검증 통해 없을 경우 Break
                Transform implants = implantInfo.stlModel.transform.Find("IMPLANT");
                // Only a direct child named IMPLANT is sliced. Without it no fixture lines are
                // drawn, but the abutment is still processed.
                if (implants != null)
                {
                    // 식립체의 경우 Local View 로 표시되기 때문에 implants 의 Matrix 를 월드 매트릭스 기반으로 변경
                    // 해당 메쉬 정보를 MPR 방식으로 Mesh.vertices, Mesh.normals, Mesh.indices 기입
                    // 이 후 Window Width에 대한 x축, Window Hieght 에 대한 y축으로 변경
                    Matrix4x4 matImplant = implants.localToWorldMatrix;
                    // The slice uses this child's world matrix and every MeshFilter below it, so
                    // nested meshes of the fixture are included.
                    MeshFilter[] meshFilter = implants.gameObject.GetComponentsInChildren<MeshFilter>();

                    // The name follows the pattern type_number, which HideSectionLines and
                    // RemoveImplantSectionLine rebuild from LinePosType.IMPLANT and the tooth
                    // number.
                    string strName = "IMPLANT_" + implantInfo.teethNumber.ToString();

                    // 방향 별 Check temp List 초기화 후 Z, Y, X 순서 별 인덱스 별 Check
                    STLMgrInstance.GetSliceModel(matImplant, meshFilter, vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                        true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
                    DrawSectionLines(ViewKind.TOP, LinePosType.IMPLANT, strName, tableInfo, isHighLight);

                    STLMgrInstance.GetSliceModel(matImplant, meshFilter, vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                        true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                    DrawSectionLines(ViewKind.FRONT, LinePosType.IMPLANT, strName, tableInfo, isHighLight);

                    STLMgrInstance.GetSliceModel(matImplant, meshFilter, vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                        true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                    DrawSectionLines(ViewKind.SIDE, LinePosType.IMPLANT, strName, tableInfo, isHighLight);

                }
            }
            // The list is cleared between fixture and abutment so abutment drawing never starts
            // with fixture segments left over.
            tableInfo.Clear();

            // Abutment
            {
                // only implant node child Find
                Transform abutment = implantInfo.stlModel.transform.Find("ABUTMENT");
                if (abutment != null)
                {
                    // Same procedure for a direct child named ABUTMENT, drawn with the abutment
                    // colors and the smaller z offset.
                    Matrix4x4 matAbutment = abutment.localToWorldMatrix;
                    // implant node의 childrens에 있는 meshfilter Get
                    MeshFilter[] meshFilter = abutment.gameObject.GetComponentsInChildren<MeshFilter>();

                    string strName = "ABUTMENT_" + implantInfo.teethNumber.ToString();

                    // Top, front, back ~ 방향 별 선 그림.
                    // GetSliceModel List<SectionLinePosition> atble = info의 선 정보 를 반환
                    STLMgrInstance.GetSliceModel(matAbutment, meshFilter, vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                        true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
                    DrawSectionLines(ViewKind.TOP, LinePosType.ABUTMENT, strName, tableInfo, isHighLight);

                    STLMgrInstance.GetSliceModel(matAbutment, meshFilter, vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                        true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                    DrawSectionLines(ViewKind.FRONT, LinePosType.ABUTMENT, strName, tableInfo, isHighLight);

                    STLMgrInstance.GetSliceModel(matAbutment, meshFilter, vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                        true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
                    DrawSectionLines(ViewKind.SIDE, LinePosType.ABUTMENT, strName, tableInfo, isHighLight);
                }
            }

            tableInfo.Clear();
            tableInfo = null;
        }

        /// <summary>
        /// AnchorPin 섹션라인 생성.
        /// </summary>
        public void CreateAnchorPinSectionLine(ProjectAnchorPinData anchorPinInfo,
            bool isHighLight, Vector3 vCenterPos, Vector3 vNormalTop, Vector3 vNormalFront, Vector3 vNormalSide)
        {
            // The whole pin model's world matrix and meshes are sliced, with no child lookup as
            // for implants.
            if (anchorPinInfo == null || anchorPinInfo.stlModel == null) { return; }

            float fModelRate = ConvertUnitEX.GetPixelRate( ctDataHeadInfo.pixelSpacing );
            float fTopCTSize = GetTopSize(fModelRate);
            float fHeightCTSize = GetHeightSize( fModelRate );
            float fWidthCTSize = GetWidthSize( fModelRate );

            // The group name matches what HideAnchorPinSectionLine and RemoveAnchorPinSectionLine
            // rebuild from LinePosType.ANCHORPIN and the pin number.
            string strName = "ANCHORPIN_" + anchorPinInfo.pinNumber.ToString();

            // List Garbage Collection 초기화 및 최적화
            List<SectionLinePosition> tableInfo = new();

            // Model에 대한 Matrix 동적으로 받기
            Matrix4x4 matModel = anchorPinInfo.stlModel.transform.localToWorldMatrix;
            // GetComponentsInChildren includes the root object's own MeshFilter, so a mesh on the
            // pin root is sliced too.
            MeshFilter[] meshFilter = anchorPinInfo.stlModel.GetComponentsInChildren<MeshFilter>();

            // 방향 별 Check temp List 초기화 후 Z, Y, X 순서 별 인덱스 별 Check
            STLMgrInstance.GetSliceModel(matModel, meshFilter, vCenterPos, vNormalTop, AxisDirection.DIR_Y_AXIS,
                true, ref tableInfo, new Vector2(fTopCTSize, fTopCTSize));
            DrawSectionLines(ViewKind.TOP, LinePosType.ANCHORPIN, strName, tableInfo, isHighLight);

            STLMgrInstance.GetSliceModel(matModel, meshFilter, vCenterPos, vNormalFront, AxisDirection.DIR_Z_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.FRONT, LinePosType.ANCHORPIN, strName, tableInfo, isHighLight);

            STLMgrInstance.GetSliceModel(matModel, meshFilter, vCenterPos, vNormalSide, AxisDirection.DIR_X_AXIS,
                true, ref tableInfo, new Vector2(fWidthCTSize, fHeightCTSize));
            DrawSectionLines(ViewKind.SIDE, LinePosType.ANCHORPIN, strName, tableInfo, isHighLight);

            tableInfo.Clear();
            tableInfo = null;
        }

        /// <summary>
        /// 특정 번호를 가진 Implant 섹션라인 숨김.
        /// </summary>
        public void HideImplantSectionLine(int teethNum)
        {
            // Fixture and abutment groups are hidden in all three views, and the objects stay in
            // place for reuse.
            HideSectionLines(ViewKind.TOP, LinePosType.IMPLANT, teethNum);
            HideSectionLines(ViewKind.FRONT, LinePosType.IMPLANT, teethNum);
            HideSectionLines(ViewKind.SIDE, LinePosType.IMPLANT, teethNum);

            HideSectionLines(ViewKind.TOP, LinePosType.ABUTMENT, teethNum);
            HideSectionLines(ViewKind.FRONT, LinePosType.ABUTMENT, teethNum);
            HideSectionLines(ViewKind.SIDE, LinePosType.ABUTMENT, teethNum);
        }

        /// <summary>
        /// 특정 번호를 가진 AnchorPin 섹션라인 숨김.
        /// </summary>
        public void HideAnchorPinSectionLine(int pinNum)
        {
            // Only deactivates the pin's lines in each view. RemoveAnchorPinSectionLine is the
            // method that destroys them.
            HideSectionLines(ViewKind.TOP, LinePosType.ANCHORPIN, pinNum);
            HideSectionLines(ViewKind.FRONT, LinePosType.ANCHORPIN, pinNum);
            HideSectionLines(ViewKind.SIDE, LinePosType.ANCHORPIN, pinNum);
        }

        /// <summary>
        /// 특정 번호를 가진 Implant 섹션라인 삭제.
        /// </summary>
        public void RemoveImplantSectionLine(int teethNum)
        {
            // Names rebuilt from the enum member names, for example IMPLANT_16 and ABUTMENT_16,
            // which match the names set in CreateImplantSectionLine.
            string strName      = LinePosType.IMPLANT.ToString() + "_" + teethNum.ToString();
            string abutmentName = LinePosType.ABUTMENT.ToString() + "_" + teethNum.ToString();

            // 절단 선 제거.
            Transform sectionLinePosTransT  = transformTop.Find(SectionLineWord + ViewKind.TOP.ToString());
            Transform sectionLineTransT     = sectionLinePosTransT?.Find(strName);
            // DestroyImmediate removes the group at once. A Find later in the same frame will not
            // return the dead object, and the next DrawSectionLines for this name takes its create
            // branch.
            if (sectionLineTransT != null) { DestroyImmediate(sectionLineTransT.gameObject); }

            Transform abutmentLineTransT    = sectionLinePosTransT?.Find(abutmentName);
            if (abutmentLineTransT != null) { DestroyImmediate(abutmentLineTransT.gameObject); }

            Transform sectionLinePosTransF  = transformFront.Find(SectionLineWord + ViewKind.FRONT.ToString());
            Transform sectionLineTransF     = sectionLinePosTransF?.Find(strName);
            if (sectionLineTransF != null) { DestroyImmediate(sectionLineTransF.gameObject); }

            Transform abutmentLineTransF    = sectionLinePosTransF?.Find(abutmentName);
            if (abutmentLineTransF != null) { DestroyImmediate(abutmentLineTransF.gameObject); }

            Transform sectionLinePosTransS  = transformSide.Find(SectionLineWord + ViewKind.SIDE.ToString());
            Transform sectionLineTransS     = sectionLinePosTransS?.Find(strName);
            if (sectionLineTransS != null) { DestroyImmediate(sectionLineTransS.gameObject); }

            Transform abutmentLineTransS    = sectionLinePosTransS?.Find(abutmentName);
            if (abutmentLineTransS != null) { DestroyImmediate(abutmentLineTransS.gameObject); }


            // 딕셔너리 제거.
            dicTopLineMaterial.Remove(strName);
            // The material entries are removed in every view, so a later draw under the same name
            // can Add a new material without a duplicate key.
            dicFrontLineMaterial.Remove(strName);
            dicSideLineMaterial.Remove(strName);

            dicTopLineMaterial.Remove(abutmentName);
            dicFrontLineMaterial.Remove(abutmentName);
            dicSideLineMaterial.Remove(abutmentName);
        }

        /// <summary>
        /// 특정 번호를 가진 AnchorPin 섹션라인 삭제.
        /// </summary>
        public void RemoveAnchorPinSectionLine(int pinNum)
        {
            // Same removal as for implants, with only one group per view because pins have no
            // abutment.
            string strName      = LinePosType.ANCHORPIN.ToString() + "_" + pinNum.ToString();

            // 절단 선 제거.
            Transform sectionLinePosTransT  = transformTop.Find(SectionLineWord + ViewKind.TOP.ToString());
            Transform sectionLineTransT     = sectionLinePosTransT?.Find(strName);
            // The ?. operator covers views where no line root exists yet, and in that case nothing
            // is destroyed.
            if (sectionLineTransT != null) { DestroyImmediate(sectionLineTransT.gameObject); }

            Transform sectionLinePosTransF  = transformFront.Find(SectionLineWord + ViewKind.FRONT.ToString());
            Transform sectionLineTransF     = sectionLinePosTransF?.Find(strName);
            if (sectionLineTransF != null) { DestroyImmediate(sectionLineTransF.gameObject); }

            Transform sectionLinePosTransS  = transformSide.Find(SectionLineWord + ViewKind.SIDE.ToString());
            Transform sectionLineTransS     = sectionLinePosTransS?.Find(strName);
            if (sectionLineTransS != null) { DestroyImmediate(sectionLineTransS.gameObject); }

            // 딕셔너리 제거.
            dicTopLineMaterial.Remove(strName);
            // Dictionary.Remove returns false for a missing key and does not throw, so this is
            // harmless for views where the pin was never drawn.
            dicFrontLineMaterial.Remove(strName);
            dicSideLineMaterial.Remove(strName);

        }

    }
}
