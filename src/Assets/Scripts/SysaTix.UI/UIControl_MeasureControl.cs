/*
 * Drives the measuring tools drawn over the top, side and front views: a millimetre grid of
 * horizontal or vertical lines, and draggable rulers that show length and angle. Initialize caches
 * the scene managers and the three world-UI cameras, AddMeasureControlEvent wires the buttons and
 * toggles, and Start builds the grid line objects once and hides them. Each frame, once loading is
 * done and while the panel is active, Update places a new ruler if creation is armed and then
 * moves whichever ruler handle is held. The handle pointer events fill the shared rulerMove state
 * that the per-frame drag reads. Rulers are stored per view in dictionaries keyed by their
 * generated object name, and whether any ruler or grid is shown decides if the control bar's move
 * button appears.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SysaTix.Core.Defines;
using System.Linq;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;
using SysaTix.Content.Popup;

namespace SysaTix.Content.Project.UI
{
    /// <summary>
    /// 측정 컨트롤 관리 Class.
    /// </summary>
    public class UIControl_MeasureControl : MonoBehaviour
    {
        #region 상수

        /// <summary>
        /// 세로줄 Max 수량
        /// </summary>
        private const int MaxGridVerticalLines = 6;

        /// <summary>
        /// 가로줄 Max 수량
        /// </summary>
        private const int MaxGridHorizontalLines = 16;

        /// <summary>
        /// Default grid spacing in millimetres. It seeds gridUnitValue and is the value
        /// toggleGridUnit1 applies, against 1.5 and 2.0 for the other two unit toggles.
        /// </summary>
        private const float BasicGridUnit = 1.0f;

        /// <summary>
        /// Thickness of every grid line and of each ruler's end ticks; the other dimension of those
        /// rects is a length.
        /// </summary>
        private const float GridLineWidth = 0.5f;

        /// <summary>
        /// Gap between a ruler end and its start or end handle, before scaling by the CT pixel
        /// rate. The same gap lifts the distance label off the line, and the handle overload of
        /// SetRulerPosition subtracts it again to recover the end point.
        /// </summary>
        private const float RulerBtnPointInterval = 15.0f;

        /// <summary>
        /// Extra gap that places the move handle beyond the start handle, so it sits (15 + 22) *
        /// pixelRate behind the start of the line.
        /// </summary>
        private const float RulerBtnMoveInterval = 22.0f;

        /// <summary>
        /// Object names given to the three handle instances. OnClickRulerMoveEvent switches on the
        /// pressed button's name, so these names decide which drag type is chosen.
        /// </summary>
        private const string RulerStartButtonName = "btnRulerStart";

        private const string RulerEndButtonName = "btnRulerEnd";

        private const string RulerMoveButtonName = "btnRulerMove";

        #endregion 상수

        #region 변수

        ///Core/////////////////////////////////////////////////////
        private SurgeryControl SurgeryCtrlInstance;
        private CTSectionManager CTMgrInstance;

        private ImplantManager ImplantMgrInstance;

        private AnchorPinManager AnchorPinMgrInstance;

        /// <summary>
        /// Reference point for the grid, set by SetGridStartPos and compared with the selected
        /// implant or anchor pin position in CalculateGridPosition.
        /// </summary>
        private Vector3 vGridStartPos = Vector3.zero;

        /// <summary>
        /// Current grid spacing in millimetres, exposed through GetGridUnitMillimetor and changed
        /// only by SetGrids.
        /// </summary>
        private float gridUnitValue = BasicGridUnit;

        /// <summary>
        /// Drag state shared between the handle pointer events and RulerMoveControl. Pointer-down
        /// fills it, Update moves the ruler while isPressed is set, and pointer-up resets it.
        /// </summary>
        private RulerMove rulerMove = new RulerMove();

        private ViewControl ViewCtrlInstance;
        private UIControl UICtrlMainInstance;
        private UIControl_ControlBar UICtrlControlBar;

        /// <summary>
        /// One world-UI camera per view, taken from the main UI control in Initialize. A pointer
        /// position is converted with the camera of the view the ruler belongs to.
        /// </summary>
        private Camera camWorldUITop;
        private Camera camWorldUISide;
        private Camera camWorldUIFront;

        /// <summary>
        /// Which measuring tools are shown. While any of these is true and the panel is open, the
        /// control bar's move button is hidden.
        /// </summary>
        private bool isRulerVisible;
        private bool isVGridVisible;
        private bool isHGridVisible;
        ///main/////////////////////////////////////////////////////
        [Header("Main")]

        [SerializeField]
        private Transform trWorldUITop;
        [SerializeField]
        private Transform trWorldUISide;
        [SerializeField]
        private Transform trWorldUIFront;

        [SerializeField]
        private Button[] buttons;
        [SerializeField]
        private Toggle[] toggles;

        [SerializeField]
        private Toggle toggleGridVerticalShow;
        [SerializeField]
        private Toggle toggleGridHorizontalShow;

        [SerializeField]
        private GameObject panelMeasureControl;
        ///grid/////////////////////////////////////////////////////
        private GridUnitGroup gridObjectTop;
        private GridUnitGroup gridObjectSide;
        private GridUnitGroup gridObjectFront;

        [Header("Grid")]
        [SerializeField]
        private GameObject prefabHorizontalLine;
        [SerializeField]
        private GameObject prefabVerticalLine;

        [SerializeField]
        private Transform trGridParentTopHorizontal;
        [SerializeField]
        private Transform trGridParentSideHorizontal;
        [SerializeField]
        private Transform trGridParentFrontHorizontal;

        [SerializeField]
        private Transform trGridParentTopVertical;
        [SerializeField]
        private Transform trGridParentSideVertical;
        [SerializeField]
        private Transform trGridParentFrontVertical;

        [SerializeField]
        private Color colorGridAxisX = Color.yellow;
        [SerializeField]
        private Color colorGridAxisY = Color.blue;
        [SerializeField]
        private Color colorGridAxisZ = Color.red;
        [SerializeField]
        private Color colorGridLine1 = Color.gray;
        [SerializeField]
        private Color colorGridLine2 = Color.white;
        ///ruler/////////////////////////////////////////////////////
        private Dictionary<string, RulerUnit> dicRulerTop = new Dictionary<string, RulerUnit>();
        private Dictionary<string, RulerUnit> dicRulerSide = new Dictionary<string, RulerUnit>();
        private Dictionary<string, RulerUnit> dicRulerFront = new Dictionary<string, RulerUnit>();

        /// <summary>
        /// Limits the ruler tip popup to the first time creation mode is switched on during this
        /// component's lifetime.
        /// </summary>
        private bool isFirstCreateRule = true;

        /// <summary>
        /// The highlighted ruler whose handles are shown, or null when none is selected.
        /// </summary>
        private RulerUnit selectedRulerUnit;
        /// <summary>
        /// Set while ruler creation is armed. The next single touch or left click on a view places
        /// a ruler and clears the flag.
        /// </summary>
        private bool isCreateRuler;

        [Header("Ruler")]
        [SerializeField]
        private GameObject prefabRulerPointButton;
        [SerializeField]
        private GameObject prefabRulerMoveButton;
        [SerializeField]
        private GameObject prefabRulerLineObject;
        [SerializeField]
        private GameObject prefabRulerDistanceText;
        [SerializeField]
        private GameObject prefabRulerSubLineObject;

        [SerializeField]
        private Transform trRulerParentTop;
        [SerializeField]
        private Transform trRulerParentSide;
        [SerializeField]
        private Transform trRulerParentFront;

        [SerializeField]
        private Color selectedRulerColor = Color.white;
        [SerializeField]
        private Color normalRulerColor = Color.magenta;

        [SerializeField]
        private Toggle toggleCreateRuler;
        [SerializeField]
        private Toggle toggleRulerShow;

        #endregion 변수

        #region 프로퍼티

        /// <summary>
        /// True only while the panel is active in the hierarchy and at least one of the ruler,
        /// vertical grid or horizontal grid flags is set.
        /// </summary>
        public bool GetMeasureToolVisible
        {
            get
            {
                return panelMeasureControl.activeInHierarchy && (isRulerVisible || isVGridVisible || isHGridVisible);
            }
        }

        public bool GetGridVisible
        {
            get
            {
                // Reads the toggle states rather than the visibility flags, so it reports what the
                // user has switched on.
                return toggleGridVerticalShow.isOn || toggleGridHorizontalShow.isOn;
            }
        }

        public float GetGridUnitMillimetor
        {
            get
            {
                return gridUnitValue;
            }
        }

        #endregion 프로퍼티

        #region 유니티 함수

        /// <summary>
        /// 초기화
        /// </summary>
        private void Start()
        {
            // The groups must exist before InitGrid fills them. The grid parents are then
            // deactivated, so nothing shows until SetGridVisible is called.
            this.gridObjectTop = new GridUnitGroup();
            this.gridObjectSide = new GridUnitGroup();
            this.gridObjectFront = new GridUnitGroup();

            InitGrid(ViewKind.TOP);
            InitGrid(ViewKind.SIDE);
            InitGrid(ViewKind.FRONT);

            this.trGridParentTopHorizontal.gameObject.SetActive(false);
            this.trGridParentSideHorizontal.gameObject.SetActive(false);
            this.trGridParentFrontHorizontal.gameObject.SetActive(false);

            this.trGridParentTopVertical.gameObject.SetActive(false);
            this.trGridParentSideVertical.gameObject.SetActive(false);
            this.trGridParentFrontVertical.gameObject.SetActive(false);
        }

        /// <summary>
        /// 등록 해제,
        /// </summary>
        private void OnDestroy()
        {
            // Tears down the grid line objects, then every ruler together with its event triggers,
            // and then asks Unity to unload assets that are no longer referenced.
            DestroyGrid(this.gridObjectTop);
            DestroyGrid(this.gridObjectSide);
            DestroyGrid(this.gridObjectFront);

            DeleteRulers();

            Resources.UnloadUnusedAssets();
        }

        private void Update()
        {
            // UICtrlMainInstance is dereferenced here, so Initialize must already have run. Both
            // ruler steps are skipped while loading or while the measure panel is hidden.
            if (!UICtrlMainInstance.LoadingDone || !panelMeasureControl.activeInHierarchy)
                return;

            // Creation runs first. Dragging acts only after a handle's pointer-down has filled
            // rulerMove.
            RulerCreateControl();
            RulerMoveControl();
        }

        private void RulerCreateControl()
        {
            if (isCreateRuler)
            {
                // While any popup is open, input is ignored and creation stays armed.
                if (UIPopupManager.Instance.IsOpenedPopup())
                    return;

                Vector3 vTouchPos = Vector3.zero;

                // On mobile, only a single touch in its first frame counts, so multi-touch and
                // ongoing touches return without placing a ruler. On other platforms, only the
                // frame in which the left button goes down counts.
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    if (UnityEngine.Input.touchCount != 1)
                        return;

                    Touch tc = UnityEngine.Input.GetTouch(0);
                    if (tc.phase != TouchPhase.Began)
                        return;

                    vTouchPos = tc.position;
                }
                else
                {
                    if (!Input.GetMouseButtonDown(0))
                        return;

                    vTouchPos = Input.mousePosition;
                }

                // CheckCameraRange picks the view under the pointer. A pointer outside the top,
                // side and front views leaves creation armed.
                ViewKind kind = ViewCtrlInstance.CheckCameraRange(vTouchPos);
                Camera cam = null;

                switch (kind)
                {
                    case ViewKind.TOP:
                        cam = camWorldUITop;
                        break;
                    case ViewKind.SIDE:
                        cam = camWorldUISide;
                        break;
                    case ViewKind.FRONT:
                        cam = camWorldUIFront;
                        break;
                    default:
                        return;
                }

                // Default ruler length of 10 mm, converted to pixels with the CT pixel spacing.
                float pixelValue = ConvertUnitEX.Millimeter2Pixel(10.0f, FileManager.Instance.CTDataHeadInfo.pixelSpacing);

                // The pointer is converted to world space and made relative to the view camera,
                // and z is dropped so the ruler lies flat in its view. The new ruler runs from
                // that point to the right by the default length.
                Vector3 vPosition = cam.ScreenToWorldPoint(vTouchPos) - cam.transform.position;
                Vector3 vStart = new Vector3(vPosition.x, vPosition.y, 0.0f);
                Vector3 vEnd = new Vector3(vPosition.x + pixelValue, vPosition.y, 0.0f);

                // The returned key is the new ruler's name. Selecting it right away shows its
                // handles.
                string key = CreateRuler(kind, vStart, vEnd);
                SelectRuler(true, kind, key);

                // Turning the toggle off also runs OnChangeToggleEvent, which sets isCreateRuler
                // from the toggle, so each arming places exactly one ruler.
                toggleCreateRuler.isOn = false;
                isCreateRuler = false;
            }
        }

        private void RulerMoveControl()
        {
            // Acts only while a handle is held; parent is the ruler being dragged.
            if (rulerMove.isPressed && rulerMove.parent != null)
            {
                Camera cam = null;

                switch (rulerMove.kind)
                {
                    case ViewKind.TOP:
                        cam = camWorldUITop;
                        break;
                    case ViewKind.SIDE:
                        cam = camWorldUISide;
                        break;
                    case ViewKind.FRONT:
                        cam = camWorldUIFront;
                        break;
                    default:
                        return;
                }

                Vector3 vTouchPos = Vector3.zero;

                // On mobile, the first touch is read every frame as the drag position.
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    vTouchPos = UnityEngine.Input.GetTouch(0).position;
                }
                else
                {
                    vTouchPos = Input.mousePosition;
                }

                if (cam == null)
                    return;

                // Adding back the offset captured at pointer-down keeps the grab point under the
                // pointer instead of snapping the handle centre to it. The stored type decides
                // whether one end moves or the whole ruler moves.
                Vector3 vPosition = cam.ScreenToWorldPoint(vTouchPos) - cam.transform.position;
                SetRulerPosition(rulerMove.parent, vPosition + rulerMove.offset, rulerMove.type);
            }
        }

        #endregion 유니티 함수

        #region 커스텀 함수

        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        public void Initialize()
        {
            // Looks up scene objects by type and sibling UI components on this GameObject. Update,
            // the event handlers and several public setters dereference these fields, so this must
            // run before any of them.
            this.SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            this.CTMgrInstance = FindObjectOfType<CTSectionManager>();
            this.ImplantMgrInstance = FindObjectOfType<ImplantManager>();
            this.AnchorPinMgrInstance = FindObjectOfType<AnchorPinManager>();
            this.ViewCtrlInstance = FindObjectOfType<ViewControl>();
            this.UICtrlMainInstance = GetComponent<UIControl>();
            this.UICtrlControlBar = GetComponent<UIControl_ControlBar>();
            this.camWorldUITop = this.UICtrlMainInstance.GetCamWorldUITop;
            this.camWorldUISide = this.UICtrlMainInstance.GetCamWorldUISide;
            this.camWorldUIFront = this.UICtrlMainInstance.GetCamWorldUIFront;
        }

        /// <summary>
        /// 이벤트 등록
        /// </summary>
        public void AddMeasureControlEvent()
        {
            // Each lambda captures its own loop-local item, so each handler receives the button or
            // toggle it was added to. The handlers then dispatch on the object name.
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, (_) => OnClickButtonEvent(item));
            }

            for (int i = 0; i < toggles.Length; i++)
            {
                Toggle item = toggles[i];
                item.onValueChanged.AddListener((_) => OnChangeToggleEvent(item));
            }

            // These four toggles are wired separately from the toggles array, and
            // RemoveMeasureControlEvent clears them the same way.
            toggleGridVerticalShow.onValueChanged.AddListener((_) => OnChangeToggleEvent(toggleGridVerticalShow));
            toggleGridHorizontalShow.onValueChanged.AddListener((_) => OnChangeToggleEvent(toggleGridHorizontalShow));
            toggleCreateRuler.onValueChanged.AddListener((_) => OnChangeToggleEvent(toggleCreateRuler));
            toggleRulerShow.onValueChanged.AddListener((_) => OnChangeToggleEvent(toggleRulerShow));
        }

        /// <summary>
        /// 이벤트 해제
        /// </summary>
        public void RemoveMeasureControlEvent()
        {
            // Null entries are skipped. All runtime listeners on the toggles are removed, not only
            // the ones added by AddMeasureControlEvent.
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                if (item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            for (int i = 0; i < toggles.Length; i++)
            {
                Toggle item = toggles[i];
                if (item != null)
                {
                    item.onValueChanged.RemoveAllListeners();
                }
            }

            this.toggleGridVerticalShow.onValueChanged.RemoveAllListeners();
            this.toggleGridHorizontalShow.onValueChanged.RemoveAllListeners();
            this.toggleCreateRuler.onValueChanged.RemoveAllListeners();
            this.toggleRulerShow.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// 측정 컨트롤 활성화
        /// </summary>
        public void SetMenuVisible(bool isVisible)
        {
            // Opening or closing the panel always disarms ruler creation. The selected ruler keeps
            // its reference: it is re-highlighted when the panel opens and dimmed when it closes.
            this.isCreateRuler = false;
            this.toggleCreateRuler.isOn = false;
            SelectedRulerEnable(isVisible);

            this.panelMeasureControl.SetActive(isVisible);

            // 측정 도구가 비활성 시 View 하단의 이동 버튼 활성화
            if (!isVisible)
            {
                // With the panel closed, the move button always returns. With it open, the button
                // shows only when no ruler or grid is visible.
                UICtrlControlBar.SetControlMoveButtonVisible(true);
            }
            else
            {
                var isActive = !isRulerVisible && !isVGridVisible && !isHGridVisible;
                UICtrlControlBar.SetControlMoveButtonVisible(isActive);
            }
        }

        /// <summary>
        /// World-UI-Object 카메라 위치 초기화
        /// </summary>
        public void SetMeasureControlPosition(ViewKind kind, Vector3 vPos)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    this.trWorldUITop.localPosition = vPos;
                    break;
                case ViewKind.SIDE:
                    // When the side CT image is flipped, x is mirrored so the side world-UI layer
                    // lines up with the flipped image.
                    this.trWorldUISide.localPosition = CTMgrInstance.IsSideCTFlip ? new Vector3(-vPos.x, vPos.y, vPos.z) : vPos;
                    break;
                case ViewKind.FRONT:
                    this.trWorldUIFront.localPosition = vPos;
                    break;
            }
        }

        /// <summary>
        /// Grid 삭제
        /// </summary>
        private void DestroyGrid(GridUnitGroup grid)
        {
            // Destroying an axis line also destroys its centre line, which InitGrid parents under
            // it. The lists are cleared so InitGrid can refill the same group.
            if (grid == null)
                return;

            if (grid.horizontalAxisGrid.trGrid != null)
                GameObject.Destroy(grid.horizontalAxisGrid.trGrid.gameObject);

            if (grid.verticalAxisGrid.trGrid != null)
                GameObject.Destroy(grid.verticalAxisGrid.trGrid.gameObject);

            for (int i = 0; i < grid.horizontalMinusGrids.Count; i++)
            {
                if (grid.horizontalMinusGrids[i].trGrid != null)
                    GameObject.Destroy(grid.horizontalMinusGrids[i].trGrid.gameObject);
            }

            for (int i = 0; i < grid.horizontalPlusGrids.Count; i++)
            {
                if (grid.horizontalPlusGrids[i].trGrid != null)
                    GameObject.Destroy(grid.horizontalPlusGrids[i].trGrid.gameObject);
            }

            for (int i = 0; i < grid.verticalMinusGrids.Count; i++)
            {
                if (grid.verticalMinusGrids[i].trGrid != null)
                    GameObject.Destroy(grid.verticalMinusGrids[i].trGrid.gameObject);
            }

            for (int i = 0; i < grid.verticalPlusGrids.Count; i++)
            {
                if (grid.verticalPlusGrids[i].trGrid != null)
                    GameObject.Destroy(grid.verticalPlusGrids[i].trGrid.gameObject);
            }

            grid.horizontalMinusGrids.Clear();
            grid.horizontalPlusGrids.Clear();
            grid.verticalMinusGrids.Clear();
            grid.verticalPlusGrids.Clear();

            grid = null;
        }

        /// <summary>
        /// Grid 초기화
        /// </summary>
        private void InitGrid(ViewKind kind)
        {
            // Only the three 2D views have grids. NONE and MODEL return here, and any other kind
            // returns through the default case.
            if (kind == ViewKind.NONE || kind == ViewKind.MODEL)
                return;

            GridUnitGroup grid = null;
            Transform trH = null;
            Transform trV = null;

            int maxV = 0;
            int maxH = 0;

            switch (kind)
            {
                case ViewKind.TOP:
                    grid = this.gridObjectTop;
                    maxV = MaxGridVerticalLines;
                    maxH = MaxGridVerticalLines;
                    trV = this.trGridParentTopVertical;
                    trH = this.trGridParentTopHorizontal;
                    break;
                case ViewKind.SIDE:
                    grid = this.gridObjectSide;
                    maxV = MaxGridVerticalLines;
                    maxH = MaxGridHorizontalLines;
                    trV = this.trGridParentSideVertical;
                    trH = this.trGridParentSideHorizontal;
                    break;
                case ViewKind.FRONT:
                    grid = this.gridObjectFront;
                    maxV = MaxGridVerticalLines;
                    maxH = MaxGridHorizontalLines;
                    trV = this.trGridParentFrontVertical;
                    trH = this.trGridParentFrontHorizontal;
                    break;
                default:
                    return;
            }

            // Existing lines are destroyed first, so calling InitGrid again replaces them rather
            // than duplicating them.
            DestroyGrid(grid);

            // The horizontal axis line is created under the horizontal parent with a perpendicular
            // centre line as its child, and the vertical parent gets the mirror pair. Each copies
            // the parent's layer, because Instantiate does not change a prefab's layer to match
            // its parent.
            GameObject h = GameObject.Instantiate(prefabHorizontalLine, trH) as GameObject;
            if (h != null)
            {
                grid.horizontalAxisGrid.trGrid = h.GetComponent<RectTransform>();
                grid.horizontalAxisGrid.trGrid.gameObject.layer = trH.gameObject.layer;
                grid.horizontalAxisGrid.imgGrid = h.GetComponent<Image>();
                grid.horizontalAxisGrid.imgGrid.color = colorGridLine2;

                GameObject v = GameObject.Instantiate(prefabVerticalLine, h.transform) as GameObject;
                if (v != null)
                {
                    grid.horizontalCenterGrid.trGrid = v.GetComponent<RectTransform>();
                    grid.horizontalCenterGrid.trGrid.gameObject.layer = trH.gameObject.layer;
                    grid.horizontalCenterGrid.imgGrid = v.GetComponent<Image>();
                    grid.horizontalCenterGrid.imgGrid.color = colorGridLine2;
                }
            }

            GameObject v2 = GameObject.Instantiate(prefabVerticalLine, trV) as GameObject;
            if (v2 != null)
            {
                grid.verticalAxisGrid.trGrid = v2.GetComponent<RectTransform>();
                grid.verticalAxisGrid.trGrid.gameObject.layer = trV.gameObject.layer;
                grid.verticalAxisGrid.imgGrid = v2.GetComponent<Image>();
                grid.verticalAxisGrid.imgGrid.color = colorGridLine2;

                GameObject h2 = GameObject.Instantiate(prefabHorizontalLine, v2.transform) as GameObject;
                if (h2 != null)
                {
                    grid.verticalCenterGrid.trGrid = h2.GetComponent<RectTransform>();
                    grid.verticalCenterGrid.trGrid.gameObject.layer = trV.gameObject.layer;
                    grid.verticalCenterGrid.imgGrid = h2.GetComponent<Image>();
                    grid.verticalCenterGrid.imgGrid.color = colorGridLine2;
                }
            }

            // Creates maxH lines on each side of the axis under the horizontal parent and maxV on
            // each side under the vertical parent. SetGrid later decides how many of them are
            // shown.
            for (int g = 0; g < maxH; g++)
            {
                GameObject h3 = GameObject.Instantiate(prefabHorizontalLine, trH) as GameObject;
                if (h3 != null)
                {
                    GridUnitValue guv = new GridUnitValue();
                    guv.trGrid = h3.GetComponent<RectTransform>();
                    guv.trGrid.gameObject.layer = trH.gameObject.layer;
                    guv.imgGrid = h3.GetComponent<Image>();
                    guv.imgGrid.color = colorGridLine2;
                    grid.horizontalMinusGrids.Add(guv);
                }
            }

            /////////////////////////////////////////////////////////////////////// horizontal

            for (int k = 0; k < maxH; k++)
            {
                GameObject h4 = GameObject.Instantiate(prefabHorizontalLine, trH) as GameObject;
                if (h4 != null)
                {
                    GridUnitValue guv = new GridUnitValue();
                    guv.trGrid = h4.GetComponent<RectTransform>();
                    guv.trGrid.gameObject.layer = trH.gameObject.layer;
                    guv.imgGrid = h4.GetComponent<Image>();
                    guv.imgGrid.color = colorGridLine2;
                    grid.horizontalPlusGrids.Add(guv);
                }
            }

            for (int v = 0; v < maxV; v++)
            {
                GameObject v3 = GameObject.Instantiate(prefabVerticalLine, trV) as GameObject;
                if (v3 != null)
                {
                    GridUnitValue guv = new GridUnitValue();
                    guv.trGrid = v3.GetComponent<RectTransform>();
                    guv.trGrid.gameObject.layer = trV.gameObject.layer;
                    guv.imgGrid = v3.GetComponent<Image>();
                    guv.imgGrid.color = colorGridLine2;
                    grid.verticalMinusGrids.Add(guv);
                }
            }
            /////////////////////////////////////////////////////////////////////// vertical

            for (int w = 0; w < maxV; w++)
            {
                GameObject v4 = GameObject.Instantiate(prefabVerticalLine, trV) as GameObject;
                if (v4 != null)
                {
                    GridUnitValue guv = new GridUnitValue();
                    guv.trGrid = v4.GetComponent<RectTransform>();
                    guv.trGrid.gameObject.layer = trV.gameObject.layer;
                    guv.imgGrid = v4.GetComponent<Image>();
                    guv.imgGrid.color = colorGridLine2;
                    grid.verticalPlusGrids.Add(guv);
                }
            }
        }

        /// <summary>
        /// Grid 설정
        /// Unit 길이(mm), Pixel Spacing 비율
        /// </summary>
        private void SetGrid(ViewKind kind, float millimetor, float pixelSpacing)
        {
            GridUnitGroup grid = null;
            Color colorAxisH = Color.gray;
            Color colorAxisV = Color.gray;
            float finalGridVLength = 0.0f;
            float finalGridHLength = 0.0f;

            switch (kind)
            {
                case ViewKind.TOP:
                    grid = this.gridObjectTop;
                    colorAxisH = colorGridAxisX;
                    colorAxisV = colorGridAxisZ;
                    // Visible extent of each grid, converted to pixels: 12 mm across on one axis
                    // for every view, and 32 mm on the other axis for side and front. Axis colours
                    // follow the axes the view shows, such as X and Z for top.
                    finalGridVLength = ConvertUnitEX.Millimeter2Pixel(12.0f, pixelSpacing);
                    finalGridHLength = ConvertUnitEX.Millimeter2Pixel(12.0f, pixelSpacing);
                    break;
                case ViewKind.SIDE:
                    grid = this.gridObjectSide;
                    colorAxisH = colorGridAxisZ;
                    colorAxisV = colorGridAxisY;
                    finalGridVLength = ConvertUnitEX.Millimeter2Pixel(12.0f, pixelSpacing);
                    finalGridHLength = ConvertUnitEX.Millimeter2Pixel(32.0f, pixelSpacing);
                    break;
                case ViewKind.FRONT:
                    grid = this.gridObjectFront;
                    colorAxisH = colorGridAxisX;
                    colorAxisV = colorGridAxisY;
                    finalGridVLength = ConvertUnitEX.Millimeter2Pixel(12.0f, pixelSpacing);
                    finalGridHLength = ConvertUnitEX.Millimeter2Pixel(32.0f, pixelSpacing);
                    break;
            }

            // Any kind other than the three views leaves grid null and does nothing.
            if (grid == null)
                return;

            RectTransform rtGrid = null;
            // pixelRate scales each tick line along its thickness axis. unitPixel is the gap
            // between neighbouring lines, and only lines within half the extent on either side of
            // the axis are kept.
            float pixelRate = ConvertUnitEX.GetPixelRate(pixelSpacing);
            float val = 0.0f;
            float unitPixel = ConvertUnitEX.Millimeter2Pixel(millimetor, pixelSpacing);
            float gridVActualLength = finalGridVLength * 0.5f;
            float gridHActualLength = finalGridHLength * 0.5f;

            // Axis and centre lines are reset to the origin and stretched to 300 units, forming a
            // cross through the grid origin coloured by axis.
            grid.horizontalAxisGrid.trGrid.localPosition = Vector3.zero;
            grid.horizontalAxisGrid.trGrid.localScale = Vector3.one;
            grid.horizontalAxisGrid.trGrid.sizeDelta = new Vector2(300.0f, GridLineWidth);
            grid.horizontalAxisGrid.imgGrid.color = colorAxisH;

            grid.horizontalCenterGrid.trGrid.localPosition = Vector3.zero;
            grid.horizontalCenterGrid.trGrid.localScale = Vector3.one;
            grid.horizontalCenterGrid.trGrid.sizeDelta = new Vector2(GridLineWidth, 300.0f);
            grid.horizontalCenterGrid.imgGrid.color = colorAxisV;

            grid.verticalAxisGrid.trGrid.localPosition = Vector3.zero;
            grid.verticalAxisGrid.trGrid.localScale = Vector3.one;
            grid.verticalAxisGrid.trGrid.sizeDelta = new Vector2(GridLineWidth, 300.0f);
            grid.verticalAxisGrid.imgGrid.color = colorAxisV;

            grid.verticalCenterGrid.trGrid.localPosition = Vector3.zero;
            grid.verticalCenterGrid.trGrid.localScale = Vector3.one;
            grid.verticalCenterGrid.trGrid.sizeDelta = new Vector2(300.0f, GridLineWidth);
            grid.verticalCenterGrid.imgGrid.color = colorAxisH;

            // Line i sits (i + 1) unit steps below the axis, and lines beyond half the extent are
            // hidden. For example, with unitPixel 15 and a half-length of 160, k * 15 stays within
            // 160 up to k = 10, so entries 10 to 15 of a 16-line list are hidden.
            for (int i = 0; i < grid.horizontalMinusGrids.Count; i++)
            {
                val = unitPixel * (i + 1) * -1.0f;
                rtGrid = grid.horizontalMinusGrids[i].trGrid;

                if (gridHActualLength < Mathf.Abs(val))
                {
                    rtGrid.gameObject.SetActive(false);
                }
                else
                {
                    rtGrid.gameObject.SetActive(true);
                    rtGrid.localPosition = new Vector3(0.0f, val, 0.0f);
                    rtGrid.localScale = new Vector3(1.0f, pixelRate, 1.0f);
                    // Even indices (the first, third and so on) are 5 shorter and use
                    // colorGridLine1. Odd indices are full length in colorGridLine2, so every
                    // second line stands out.
                    rtGrid.sizeDelta = new Vector2(i % 2 == 0 ? finalGridVLength - 5.0f : finalGridVLength, GridLineWidth);

                    grid.horizontalMinusGrids[i].imgGrid.color = i % 2 == 0 ? this.colorGridLine1 : this.colorGridLine2;
                }
            }

            // Same rule, mirrored above the axis.
            for (int i = 0; i < grid.horizontalPlusGrids.Count; i++)
            {
                val = unitPixel * (i + 1);
                rtGrid = grid.horizontalPlusGrids[i].trGrid;

                if (gridHActualLength < Mathf.Abs(val))
                {
                    rtGrid.gameObject.SetActive(false);
                }
                else
                {
                    rtGrid.gameObject.SetActive(true);
                    rtGrid.localPosition = new Vector3(0.0f, val, 0.0f);
                    rtGrid.localScale = new Vector3(1.0f, pixelRate, 1.0f);
                    rtGrid.sizeDelta = new Vector2(i % 2 == 0 ? finalGridVLength - 5.0f : finalGridVLength, GridLineWidth);

                    grid.horizontalPlusGrids[i].imgGrid.color = i % 2 == 0 ? this.colorGridLine1 : this.colorGridLine2;
                }
            }

            // Vertical lines repeat the rule along x, limited by gridVActualLength and scaled in x
            // by pixelRate.
            for (int i = 0; i < grid.verticalMinusGrids.Count; i++)
            {
                val = unitPixel * (i + 1) * -1.0f;
                rtGrid = grid.verticalMinusGrids[i].trGrid;

                if (gridVActualLength < Mathf.Abs(val))
                {
                    rtGrid.gameObject.SetActive(false);
                }
                else
                {
                    rtGrid.gameObject.SetActive(true);
                    rtGrid.localPosition = new Vector3(val, 0.0f, 0.0f);
                    rtGrid.localScale = new Vector3(pixelRate, 1.0f, 1.0f);
                    rtGrid.sizeDelta = new Vector2(GridLineWidth, i % 2 == 0 ? finalGridHLength - 5.0f : finalGridHLength);

                    grid.verticalMinusGrids[i].imgGrid.color = i % 2 == 0 ? this.colorGridLine1 : this.colorGridLine2;
                }
            }

            for (int i = 0; i < grid.verticalPlusGrids.Count; i++)
            {
                val = unitPixel * (i + 1);
                rtGrid = grid.verticalPlusGrids[i].trGrid;

                if (gridVActualLength < Mathf.Abs(val))
                {
                    rtGrid.gameObject.SetActive(false);
                }
                else
                {
                    rtGrid.gameObject.SetActive(true);
                    rtGrid.localPosition = new Vector3(val, 0.0f, 0.0f);
                    rtGrid.localScale = new Vector3(pixelRate, 1.0f, 1.0f);
                    rtGrid.sizeDelta = new Vector2(GridLineWidth, i % 2 == 0 ? finalGridHLength - 5.0f : finalGridHLength);

                    grid.verticalPlusGrids[i].imgGrid.color = i % 2 == 0 ? this.colorGridLine1 : this.colorGridLine2;
                }
            }
        }

        /// <summary>
        /// Grid 설정
        /// Unit 길이(mm), Pixel Spacing 비율
        /// </summary>
        public void SetGrids(float millimetor, float pixelSpacing)
        {
            // Stores the unit for GetGridUnitMillimetor and applies the same spacing to all three
            // views.
            this.gridUnitValue = millimetor;

            SetGrid(ViewKind.TOP, millimetor, pixelSpacing);
            SetGrid(ViewKind.SIDE, millimetor, pixelSpacing);
            SetGrid(ViewKind.FRONT, millimetor, pixelSpacing);
        }

        /// <summary>
        /// Grid 회전
        /// </summary>
        public void SetGridRotation(ViewKind kind, float fRotation)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    // Both parents of a view turn together, so horizontal and vertical lines stay
                    // aligned. The side view adds a 180 degree turn about y when its CT is
                    // flipped, which mirrors the grid.
                    Quaternion qrot = Quaternion.Euler(0, 0, fRotation);

                    this.trGridParentTopHorizontal.localRotation = qrot;
                    this.trGridParentTopVertical.localRotation = qrot;
                    break;
                case ViewKind.SIDE:
                    Quaternion qrot2 = Quaternion.Euler(0, CTMgrInstance.IsSideCTFlip ? 180 : 0, fRotation);

                    this.trGridParentSideHorizontal.localRotation = qrot2;
                    this.trGridParentSideVertical.localRotation = qrot2;
                    break;
                case ViewKind.FRONT:
                    Quaternion qrot3 = Quaternion.Euler(0, 0, fRotation);

                    this.trGridParentFrontHorizontal.localRotation = qrot3;
                    this.trGridParentFrontVertical.localRotation = qrot3;
                    break;
            }
        }

        /// <summary>
        /// Grid 보여질지 결정
        /// </summary>
        public void SetGridVisible(bool isImplant, bool isVisible, bool isHorizontal)
        {
            // Horizontal and vertical grids are exclusive: showing one kind deactivates every
            // parent of the other. The front grid appears only when isImplant is true.
            if (isHorizontal)
            {
                this.trGridParentTopHorizontal.gameObject.SetActive(isVisible);
                this.trGridParentSideHorizontal.gameObject.SetActive(isVisible);
                this.trGridParentFrontHorizontal.gameObject.SetActive(isImplant & isVisible);

                this.trGridParentTopVertical.gameObject.SetActive(false);
                this.trGridParentSideVertical.gameObject.SetActive(false);
                this.trGridParentFrontVertical.gameObject.SetActive(false);
                this.isHGridVisible = isVisible;
            }
            else
            {
                this.trGridParentTopHorizontal.gameObject.SetActive(false);
                this.trGridParentSideHorizontal.gameObject.SetActive(false);
                this.trGridParentFrontHorizontal.gameObject.SetActive(false);

                this.trGridParentTopVertical.gameObject.SetActive(isVisible);
                this.trGridParentSideVertical.gameObject.SetActive(isVisible);
                this.trGridParentFrontVertical.gameObject.SetActive(isImplant & isVisible);
                this.isVGridVisible = isVisible;
            }

            // 측정 도구와 mpr inf 설정 종류를 위해, 현재 모드에서 mpr inf 보려줄 지 결정.
            if (panelMeasureControl.activeInHierarchy)
            {
                // Refreshes the control bar's move button with the same rule SetMenuVisible uses.
                var isActive = !isRulerVisible && !isVGridVisible && !isHGridVisible;
                UICtrlControlBar.SetControlMoveButtonVisible(isActive);
            }
            else
            {
                UICtrlControlBar.SetControlMoveButtonVisible(true);
            }
        }

        /// <summary>
        /// Grid 보여질지 결정
        /// </summary>
        public void SetGridVisible(bool isImplant)
        {
            // Reapplies the toggle state. When both toggles are on, the horizontal grid wins,
            // because isHorizontal comes from its toggle.
            SetGridVisible(isImplant, GetGridVisible, toggleGridHorizontalShow.isOn);
        }

        /// <summary>
        /// Grid SideView 회전 결정
        /// </summary>
        public void SetGridSideViewFlip(bool isFlip)
        {
            // Keeps the current z rotation and only switches the y flip; both side parents get the
            // same rotation.
            Vector3 vRotation = this.trGridParentSideHorizontal.localRotation.eulerAngles;
            Quaternion qrot = Quaternion.Euler(0, isFlip ? 180 : 0, vRotation.z);

            this.trGridParentSideHorizontal.localRotation = qrot;
            this.trGridParentSideVertical.localRotation = qrot;
        }

        /// <summary>
        /// Grid 시작 위치 설정
        /// </summary>
        public void SetGridStartPos(Vector3 vPos)
        {
            // Stores the reference point and returns all six grid parents to their anchors, which
            // undoes any offset from CalculateGridPosition.
            vGridStartPos = vPos;

            (this.trGridParentSideHorizontal as RectTransform).anchoredPosition = Vector2.zero;
            (this.trGridParentSideVertical as RectTransform).anchoredPosition = Vector2.zero;
            (this.trGridParentFrontHorizontal as RectTransform).anchoredPosition = Vector2.zero;
            (this.trGridParentFrontVertical as RectTransform).anchoredPosition = Vector2.zero;
            (this.trGridParentTopHorizontal as RectTransform).anchoredPosition = Vector2.zero;
            (this.trGridParentTopVertical as RectTransform).anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// Shifts each view's grid so it follows the selected implant or anchor pin. The stored
        /// start point and the target position are both rotated into the target's own axes by the
        /// inverse rotation, so result is their difference in object space; with identity rotation,
        /// start (10,5,0) and target (4,5,0) give (6,0,0). Each view takes two components (side z
        /// and y, front x and y, top x and z) and rotates them by its grid parent's rotation before
        /// using them as the anchored position.
        /// </summary>
        public void CalculateGridPosition()
        {
            // Does nothing while no grid is shown.
            if (!isVGridVisible && !isHGridVisible)
                return;

            // 위치, 회전 변수 선언
            Vector3 vPosition = Vector3.zero;
            Quaternion qRotation = Quaternion.identity;

            // 타겟 오브젝트의 타입이 임플란트 / 파일럿홀 인지 확인
            SelectedObjectType type = UICtrlMainInstance.GetCurrentObjectType;

            // 임플란트 타입일 때
            if(type == SelectedObjectType.IMPLANT)
            {
                // 선택된 임플란트의 정보를 가져옴
                ProjectImplantData target = ImplantMgrInstance.GetSelectedImplant;
                // With no selected implant, the grid positions stay as they were.
                if (target == null)
                    return;

                // 가져온 정보에서 위치와 회전을 가져옴
                vPosition = target.currentPosition;
                qRotation = target.currentRotation;
            }
            // 파일럿홀 타입일 때
            else if(type == SelectedObjectType.ANCHOR_PIN)
            {
                // 선택된 파일럿홀의 정보를 가져옴
                ProjectAnchorPinData target = AnchorPinMgrInstance.GetSelectedAnchorPin;
                // With no selected anchor pin, the grid positions stay as they were.
                if (target == null)
                    return;

                // 가져온 정보에서 위치와 회전을 가져옴
                vPosition = target.currentPosition;
                qRotation = target.currentRotation;
            }
            else
            {
                // Other object types leave the grids untouched.
                return;
            }

            // 회전 정보를 가지고 Rotation Matrix 생성
            Matrix4x4 objectMatrix = Matrix4x4.Rotate(qRotation);

            // Grid 기준 위치에서 타겟의 위치를 뺌, 이 때, 각각 회전 행렬의 역행렬을 곱하여 변환해줌
            Vector3 result = objectMatrix.inverse.MultiplyPoint3x4(vGridStartPos) -
                             objectMatrix.inverse.MultiplyPoint3x4(vPosition);

            // Grid 오브젝트의 가져와진 회전 X, Y, Z 값
            Vector3 localRotation = this.trGridParentSideHorizontal.localRotation.eulerAngles;
            // Rotation Matrix 생성
            Matrix4x4 gridSideMatrix = Matrix4x4.Rotate(CTMgrInstance.IsSideCTFlip ? Quaternion.Euler(localRotation.x, 0, -localRotation.z) : this.trGridParentSideHorizontal.localRotation);

            // 결과값에 Grid의 Rotation Matrix를 곱함
            Vector3 vGridPosition = gridSideMatrix.MultiplyPoint3x4(new Vector2(CTMgrInstance.IsSideCTFlip ? -result.z : result.z, result.y));

            // Grid 가로, 세로선 위치 설정
            {
                (this.trGridParentSideHorizontal as RectTransform).anchoredPosition = vGridPosition;
                (this.trGridParentSideVertical as RectTransform).anchoredPosition = vGridPosition;
            }

            // Unlike the side view above, which negates z and removes the y flip from its rotation
            // because its parents carry a 180 degree y turn when flipped, the front view uses its
            // parent rotation as is.
            gridSideMatrix = Matrix4x4.Rotate(this.trGridParentFrontHorizontal.localRotation);

            // 결과값에 Grid의 Rotation Matrix를 곱함
            vGridPosition = gridSideMatrix.MultiplyPoint3x4(new Vector2(result.x, result.y));

            // Grid 가로, 세로선 위치 설정
            {
                (this.trGridParentFrontHorizontal as RectTransform).anchoredPosition = vGridPosition;
                (this.trGridParentFrontVertical as RectTransform).anchoredPosition = vGridPosition;
            }

            // The top view takes x and z of the offset.
            gridSideMatrix = Matrix4x4.Rotate(this.trGridParentTopHorizontal.localRotation);

            // 결과값에 Grid의 Rotation Matrix를 곱함
            vGridPosition = gridSideMatrix.MultiplyPoint3x4(new Vector2(result.x, result.z));

            // Grid 가로, 세로선 위치 설정
            {
                (this.trGridParentTopHorizontal as RectTransform).anchoredPosition = vGridPosition;
                (this.trGridParentTopVertical as RectTransform).anchoredPosition = vGridPosition;
            }
        }


        /// <summary>
        /// 눈금자 생성
        /// </summary>
        public string CreateRuler(ViewKind kind, Vector3 vStartPos, Vector3 vEndPos)
        {
            // Returns the new ruler's key, or an empty string for a view other than the three. The
            // parent's layer is applied later to the whole ruler hierarchy.
            int layer = 0;
            Transform trRulerParent = null;
            Dictionary<string, RulerUnit> dic = null;

            switch (kind)
            {
                case ViewKind.TOP:
                    trRulerParent = this.trRulerParentTop;
                    dic = this.dicRulerTop;
                    layer = trRulerParent.gameObject.layer;
                    break;
                case ViewKind.SIDE:
                    trRulerParent = this.trRulerParentSide;
                    dic = this.dicRulerSide;
                    layer = trRulerParent.gameObject.layer;
                    break;
                case ViewKind.FRONT:
                    trRulerParent = this.trRulerParentFront;
                    dic = this.dicRulerFront;
                    layer = trRulerParent.gameObject.layer;
                    break;
                default:
                    return string.Empty;
            }

            string rulerName = string.Empty;

            float pixelRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            // Reuses the first ruler in this view whose isLive is false. On an empty dictionary,
            // FirstOrDefault yields a default pair whose Value is null, so a new ruler is built.
            RulerUnit ruler = dic.FirstOrDefault(t => !t.Value.isLive).Value;

            // 새로 생성 해야 할 시 
            if (ruler == null)
            {
                ruler = new RulerUnit();
                ruler.isLive = true;
                ruler.eViewKind = kind;
                // The key is the tick count at creation, and it also names the GameObject.
                // Selection and deletion rely on the key and the name being equal.
                rulerName = "Ruler_" + System.Environment.TickCount;

                ruler.trRuler = new GameObject(rulerName).transform;
                ruler.trRuler.SetParent(trRulerParent);
                // New rulers sit at their parent's origin, offset by -2 in local z.
                ruler.trRuler.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
                ruler.trRuler.localRotation = Quaternion.identity;
                ruler.trRuler.localScale = Vector3.one;
                /////////////////////////////////////////////////////////////////////// start

                GameObject o1 = GameObject.Instantiate(prefabRulerSubLineObject);
                o1.name = prefabRulerSubLineObject.name + "Start";
                o1.transform.SetParent(ruler.trRuler);

                ruler.trStartSideLine = o1.GetComponent<RectTransform>();
                // End ticks and handles are scaled by pixelRate, and the line only along its
                // thickness axis. Their size follows the CT pixel spacing, while SetRulerPosition
                // sets the line's length in pixels.
                ruler.trStartSideLine.localScale = new Vector3(pixelRate, pixelRate, 1.0f);

                ruler.imgStartSideLine = o1.GetComponent<Image>();

                /////////////////////////////////////////////////////////////////////// end

                GameObject o2 = GameObject.Instantiate(prefabRulerSubLineObject);
                o2.name = prefabRulerSubLineObject.name + "End";
                o2.transform.SetParent(ruler.trRuler);

                ruler.trEndSideLine = o2.GetComponent<RectTransform>();
                ruler.trEndSideLine.localScale = new Vector3(pixelRate, pixelRate, 1.0f);

                ruler.imgEndSideLine = o2.GetComponent<Image>();

                /////////////////////////////////////////////////////////////////////// line

                GameObject o3 = GameObject.Instantiate(prefabRulerLineObject);
                o3.name = prefabRulerLineObject.name;
                o3.transform.SetParent(ruler.trRuler);

                ruler.trLine = o3.GetComponent<RectTransform>();
                ruler.btnLine = o3.GetComponent<Button>();
                ruler.btnLine.transform.localScale = new Vector3(1.0f, pixelRate, 1.0f);

                // The coloured image is a child named imgRulerLine inside the line prefab. Find
                // returns null if no such child exists.
                Transform trLine = o3.transform.Find("imgRulerLine");
                ruler.imgLine = trLine.GetComponent<Image>();

                // Clicking the line or the label selects the ruler through
                // OnClickRulerButtonEvent. rulerName is already assigned at this point, so the
                // closure sees the final key.
                EventTriggerEX.Add(ruler.btnLine.gameObject, EventTriggerType.PointerClick, (_) => OnClickRulerButtonEvent(ruler.btnLine, kind, rulerName));

                /////////////////////////////////////////////////////////////////////// start point

                GameObject o4 = GameObject.Instantiate(prefabRulerPointButton);
                o4.name = RulerStartButtonName;
                o4.transform.SetParent(ruler.trRuler);

                ruler.btnStartPoint = o4.GetComponent<Button>();
                ruler.btnStartPoint.transform.localScale = Vector3.one * pixelRate;

                // Each handle reports both pointer-down and pointer-up, which start and end a drag
                // through OnClickRulerMoveEvent.
                EventTriggerEX.Add(ruler.btnStartPoint.gameObject, EventTriggerType.PointerDown, (_) => OnClickRulerMoveEvent(ruler.btnStartPoint, kind, ruler, true));
                EventTriggerEX.Add(ruler.btnStartPoint.gameObject, EventTriggerType.PointerUp, (_) => OnClickRulerMoveEvent(ruler.btnStartPoint, kind, ruler, false));

                /////////////////////////////////////////////////////////////////////// end point

                GameObject o5 = GameObject.Instantiate(prefabRulerPointButton);
                o5.name = RulerEndButtonName;
                o5.transform.SetParent(ruler.trRuler);

                ruler.btnEndPoint = o5.GetComponent<Button>();
                ruler.btnEndPoint.transform.localScale = Vector3.one * pixelRate;
                EventTriggerEX.Add(ruler.btnEndPoint.gameObject, EventTriggerType.PointerDown, (_) => OnClickRulerMoveEvent(ruler.btnEndPoint, kind, ruler, true));
                EventTriggerEX.Add(ruler.btnEndPoint.gameObject, EventTriggerType.PointerUp, (_) => OnClickRulerMoveEvent(ruler.btnEndPoint, kind, ruler, false));

                /////////////////////////////////////////////////////////////////////// Move Button

                GameObject o6 = GameObject.Instantiate(prefabRulerMoveButton);
                o6.name = RulerMoveButtonName;
                o6.transform.SetParent(ruler.trRuler);

                ruler.btnMove = o6.GetComponent<Button>();
                ruler.btnMove.transform.localScale = Vector3.one * pixelRate;
                EventTriggerEX.Add(ruler.btnMove.gameObject, EventTriggerType.PointerDown, (_) => OnClickRulerMoveEvent(ruler.btnMove, kind, ruler, true));
                EventTriggerEX.Add(ruler.btnMove.gameObject, EventTriggerType.PointerUp, (_) => OnClickRulerMoveEvent(ruler.btnMove, kind, ruler, false));

                /////////////////////////////////////////////////////////////////////// text

                GameObject o7 = GameObject.Instantiate(prefabRulerDistanceText);
                o7.name = prefabRulerDistanceText.name;
                o7.transform.SetParent(ruler.trRuler);

                ruler.btnDistance = o7.GetComponent<Button>();

                ruler.trDistance = o7.GetComponent<RectTransform>();
                // The label prefab is scaled to a tenth and then by pixelRate. SetRulerPosition
                // sets its size from the text length.
                ruler.trDistance.localScale = new Vector3(0.1f, 0.1f, 0.1f) * pixelRate;

                ruler.imgDistance = o7.GetComponent<Image>();
                ruler.textDistance = o7.GetComponentInChildren<Text>();

                // The prefab's background alpha and text colour are kept so SelectedRulerEnable
                // can restore them after dimming.
                ruler.fAlphaDistBG = ruler.imgDistance.color.a;
                ruler.colorDistText = ruler.textDistance.color;

                EventTriggerEX.Add(ruler.btnDistance.gameObject, EventTriggerType.PointerClick, (_) => OnClickRulerButtonEvent(ruler.btnDistance, kind, rulerName));

                // Layers are changed for the whole ruler once all its children are attached. The
                // ruler is then laid out and registered under its key.
                LayerEX.ChangeLayers(ruler.trRuler.gameObject, layer);
                SetRulerPosition(ruler, vStartPos, vEndPos);
                dic.Add(rulerName, ruler);
            }
            else
            {
                // A reused ruler keeps its old name and key, and it is reset to its parent's
                // origin before layout.
                rulerName = ruler.trRuler.name;
                
                ruler.isLive = true;
                ruler.eViewKind = kind;
                ruler.trRuler.localPosition = Vector3.zero;
                ruler.trRuler.localRotation = Quaternion.identity;
                ruler.trRuler.localScale = Vector3.one;

                SetRulerPosition(ruler, vStartPos, vEndPos);
            }

            // If the show toggle was off, switching it on runs its handler, which shows all rulers
            // together with the new one.
            toggleRulerShow.isOn = true;
            return rulerName;
        }

        /// <summary>
        /// 눈금자 삭제
        /// 
        /// 이벤트는 키값으로 판단!
        /// </summary>
        public void DeleteRuler(RulerUnit value)
        {
            // Clears the selection first if it names the same ruler, removes the event triggers
            // from every button, then destroys the whole ruler hierarchy. The dictionaries are not
            // touched; callers remove the key themselves.
            if (value == null)
                return;

            if (value.trRuler == null)
                return;

            if (selectedRulerUnit != null && selectedRulerUnit.trRuler != null)
            {
                if (string.Equals(selectedRulerUnit.trRuler.name, value.trRuler.name))
                    selectedRulerUnit = null;
            }

            if (value.btnStartPoint != null)
                EventTriggerEX.Remove(value.btnStartPoint.gameObject);

            if (value.btnEndPoint != null)
                EventTriggerEX.Remove(value.btnEndPoint.gameObject);

            if (value.btnMove != null)
                EventTriggerEX.Remove(value.btnMove.gameObject);

            if (value.btnLine != null)
                EventTriggerEX.Remove(value.btnLine.gameObject);

            if (value.btnDistance != null)
                EventTriggerEX.Remove(value.btnDistance.gameObject);

            // DestroyImmediate removes the objects at once rather than at the end of the frame, so
            // the ruler is gone before the confirmation callback or DeleteRulers continues.
            GameObject.DestroyImmediate(value.trRuler.gameObject);
            value = null;
        }

        /// <summary>
        /// An empty key or a view other than the three does nothing. Otherwise the key is removed
        /// even when no ruler was found under it.
        /// </summary>
        public void DeleteRuler(ViewKind kind, string key)
        {
            if (string.IsNullOrEmpty(key))
                return;

            Dictionary<string, RulerUnit> dic = null;

            switch (kind)
            {
                case ViewKind.TOP:
                    dic = this.dicRulerTop;
                    break;
                case ViewKind.SIDE:
                    dic = this.dicRulerSide;
                    break;
                case ViewKind.FRONT:
                    dic = this.dicRulerFront;
                    break;
                default:
                    return;
            }

            RulerUnit ruler = null;

            if (dic.TryGetValue(key, out ruler))
            {
                DeleteRuler(ruler);
            }

            dic.Remove(key);
        }

        /// <summary>
        /// Deletes every ruler in all three views. Each dictionary is cleared after its loop rather
        /// than inside it, because removing entries while enumerating a Dictionary throws.
        /// </summary>
        public void DeleteRulers()
        {
            foreach (var item in dicRulerTop)
            {
                DeleteRuler(item.Value);
            }
            dicRulerTop.Clear();

            foreach (var item in dicRulerSide)
            {
                DeleteRuler(item.Value);
            }
            dicRulerSide.Clear();

            foreach (var item in dicRulerFront)
            {
                DeleteRuler(item.Value);
            }
            dicRulerFront.Clear();
        }

        /// <summary>
        /// 눈금자 위치 설정
        /// </summary>
        public void SetRulerPosition(RulerUnit ruler, Vector3 vStartPos, Vector3 vEndPos)
        {
            if (ruler == null)
                return;

            // Lays out every part from two end points in the ruler's local space. direction is the
            // unit vector from start to end, and perpendicular is that vector turned 90 degrees,
            // used to lift the label off the line.
            Vector3 direction = (vEndPos - vStartPos).normalized;                       // 방향전환 벡터
            Vector3 perpendicular = new Vector3(-direction.y, direction.x, direction.z); // 수직방향 벡터

            float cosAngle = Vector3.Dot(Vector3.right, direction);                     // 각도 계산 용도 변수
            // Acos only yields 0 to 180 degrees, so a downward direction maps to 360 minus that
            // value. For direction (0.6, -0.8), acos gives about 53.1, so the angle becomes about
            // 306.9.
            float angle = direction.y < 0.0f ? 360.0f - (Mathf.Acos(cosAngle) * Mathf.Rad2Deg) : (Mathf.Acos(cosAngle) * Mathf.Rad2Deg); // 라인 각도 계산

            float distance = Vector3.Distance(vStartPos, vEndPos);
            // The label shows the length in millimetres to two places and the angle to one, such
            // as 12.34mm 45.0˚.
            float realDist = ConvertUnitEX.Pixel2Millimeter(distance, FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            string distanceText = string.Format("{0}mm {1}˚", realDist.ToString("F2"), angle.ToString("F1"));

            float pixelRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);

            ruler.vStartPos = vStartPos;
            ruler.vEndPos = vEndPos;

            // Handles sit past each end by RulerBtnPointInterval * pixelRate, and the move handle
            // a further RulerBtnMoveInterval * pixelRate beyond the start handle.
            ruler.btnStartPoint.transform.localPosition = vStartPos + (-direction * RulerBtnPointInterval * pixelRate); // 라인의 시작점
            ruler.btnEndPoint.transform.localPosition = vEndPos + (direction * RulerBtnPointInterval * pixelRate);       // 라인의 끝점

            ruler.btnMove.transform.localPosition = ruler.btnStartPoint.transform.localPosition + (-direction * RulerBtnMoveInterval * pixelRate);      // 오브젝트 이동 버튼

            // The line rect is placed at the start and later rotated by angle, with a length of
            // distance pixels.
            ruler.btnLine.transform.localPosition = vStartPos;                          // 버튼의 위치지정

            ruler.trLine.sizeDelta = new Vector2(distance, 5.0f);                       // 눈금자 사이즈

            ruler.trStartSideLine.localPosition = vStartPos;                            // SubLine 위치 지정
            ruler.trStartSideLine.sizeDelta = new Vector2(GridLineWidth, 5.0f);         // 사이즈

            ruler.trEndSideLine.localPosition = vEndPos;                                // SubLine 위치 지정
            ruler.trEndSideLine.sizeDelta = new Vector2(GridLineWidth, 5.0f);           // 사이즈

            // The label sits midway along the line, lifted sideways by the handle gap.
            ruler.trDistance.localPosition = vStartPos + (direction * distance * 0.5f) +
                (perpendicular * RulerBtnPointInterval * pixelRate);                    // 거리 텍스트 위치
            // Label width is 60 per character after subtracting two characters. The 13-character
            // text 12.34mm 45.0˚ gives (13 - 2) * 60 = 660, with a height of 100.
            ruler.trDistance.sizeDelta = new Vector2((distanceText.Length - 2) * 60.0f, 100.0f); // 사이즈

            ruler.textDistance.text = distanceText;                                     // 텍스트 내용 출력

            ruler.trLine.localRotation = Quaternion.Euler(0, 0, angle);                 // 라인 각도 조절
            ruler.trStartSideLine.localRotation = Quaternion.Euler(0, 0, angle);        // 라인 각도 조절
            ruler.trEndSideLine.localRotation = Quaternion.Euler(0, 0, angle);          // 라인 각도 조절
            ruler.trDistance.localRotation = Quaternion.Euler(0, 0, angle);             // 거리 텍스트 각도 조절
        }

        /// <summary>
        /// 눈금자의 시작점, 도착점을 지정할 수 있음.
        /// </summary>
        public void SetRulerPosition(RulerUnit ruler, Vector3 vPos, RulerButtonType type)
        {
            // Turns a dragged handle position back into line ends by undoing the offsets the other
            // overload applied. For START, dir points from the handle to the fixed end, and the
            // start is the handle moved RulerBtnPointInterval * pixelRate toward it; END mirrors
            // this. MOVE keeps length and direction: with pixelRate 1 and line (100,0,0), a handle
            // at (-37,0,0) gives start (0,0,0) and end (100,0,0).
            if (ruler == null)
                return;

            Vector3 start = Vector3.zero;
            Vector3 end = Vector3.zero;
            Vector3 line = Vector3.zero;
            Vector3 dir = Vector3.zero;

            float pixelRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);

            switch (type)
            {
                case RulerButtonType.START:
                    dir = (ruler.vEndPos - vPos).normalized;
                    start = vPos + (dir * RulerBtnPointInterval * pixelRate);
                    end = ruler.vEndPos;
                    break;
                case RulerButtonType.END:
                    dir = (vPos - ruler.vStartPos).normalized;
                    start = ruler.vStartPos;
                    end = vPos + (-dir * RulerBtnPointInterval * pixelRate);
                    break;
                case RulerButtonType.MOVE:
                    line = ruler.vEndPos - ruler.vStartPos;
                    dir = line.normalized;
                    start = vPos + (dir * (RulerBtnPointInterval + RulerBtnMoveInterval) * pixelRate);
                    end = start + line;
                    break;
                // NONE returns with the ruler unchanged.
                default:
                    return;
            }

            SetRulerPosition(ruler, start, end);
        }

        public void SelectRuler(bool isSelect, ViewKind kind, string key)
        {
            if (isSelect)
            {
                // Reselecting the ruler that is already selected does nothing. The check compares
                // names only, not the view.
                if (selectedRulerUnit != null && string.Equals(selectedRulerUnit.trRuler.name, key))
                    return;

                // The previous ruler is dimmed before the reference changes, since
                // SelectedRulerEnable only acts on selectedRulerUnit.
                if(selectedRulerUnit != null)
                {
                    SelectedRulerEnable(false);
                    selectedRulerUnit = null;
                }

                Dictionary<string, RulerUnit> dic = null;

                switch (kind)
                {
                    case ViewKind.TOP:
                        dic = this.dicRulerTop;
                        break;
                    case ViewKind.SIDE:
                        dic = this.dicRulerSide;
                        break;
                    case ViewKind.FRONT:
                        dic = this.dicRulerFront;
                        break;
                    default:
                        return;
                }

                RulerUnit ruler = null;

                // An unknown key leaves nothing selected.
                if (dic.TryGetValue(key, out ruler))
                {
                    selectedRulerUnit = ruler;
                    this.SelectedRulerEnable(true);
                }
            }
            else
            {
                SelectedRulerEnable(false);
                selectedRulerUnit = null;
            }
        }

        /// <summary>
        /// Highlights or dims selectedRulerUnit. Lines take selectedRulerColor or normalRulerColor,
        /// and the label keeps its stored alpha when enabled but drops to 30 percent of it in white
        /// when not. The three handles appear only when enabled, and a null selection does nothing.
        /// </summary>
        private void SelectedRulerEnable(bool isEnable)
        {
            if (selectedRulerUnit == null)
                return;

            selectedRulerUnit.imgLine.color = isEnable ? selectedRulerColor : normalRulerColor;
            selectedRulerUnit.imgStartSideLine.color = isEnable ? selectedRulerColor : normalRulerColor;
            selectedRulerUnit.imgEndSideLine.color = isEnable ? selectedRulerColor : normalRulerColor;

            // For example, a stored background alpha of 0.5 becomes 0.15 when dimmed.
            Color distBGColor = isEnable ? new Color(1.0f, 1.0f, 1.0f, selectedRulerUnit.fAlphaDistBG) : new Color(1.0f, 1.0f, 1.0f, selectedRulerUnit.fAlphaDistBG * 0.3f);
            Color distTextColor = isEnable ? selectedRulerUnit.colorDistText : new Color(1.0f, 1.0f, 1.0f, selectedRulerUnit.colorDistText.a * 0.3f);

            selectedRulerUnit.imgDistance.color = distBGColor;
            selectedRulerUnit.textDistance.color = distTextColor;

            selectedRulerUnit.btnStartPoint.gameObject.SetActive(isEnable);
            selectedRulerUnit.btnEndPoint.gameObject.SetActive(isEnable);
            selectedRulerUnit.btnMove.gameObject.SetActive(isEnable);
        }

        /// <summary>
        /// Shows or hides every ruler in all views at once, then updates the move button from the
        /// three visibility flags.
        /// </summary>
        public void SetRulerVisible(bool isVisible)
        {
            foreach (var item in dicRulerTop)
            {
                item.Value.trRuler.gameObject.SetActive(isVisible);
            }

            foreach (var item in dicRulerSide)
            {
                item.Value.trRuler.gameObject.SetActive(isVisible);
            }

            foreach (var item in dicRulerFront)
            {
                item.Value.trRuler.gameObject.SetActive(isVisible);
            }

            this.isRulerVisible = isVisible;
            UICtrlControlBar.SetControlMoveButtonVisible(!isRulerVisible && !isVGridVisible && !isHGridVisible);
        }
        #endregion 커스텀 함수

        #region 이벤트 함수

        /// <summary>
        /// Starts or ends a drag. Pointer-down records the view, the handle type from its object
        /// name, and the offset from the pointer to the handle's local position, which
        /// RulerMoveControl adds back each frame.
        /// </summary>
        private void OnClickRulerMoveEvent(Button item, ViewKind kind, RulerUnit ruler, bool isPressed)
        {
            // Resetting first means a release leaves isPressed false and parent null, which stops
            // RulerMoveControl even though type and offset are filled in again below.
            rulerMove.Clear();
            rulerMove.kind = kind;
            rulerMove.parent = isPressed ? ruler : null;
            rulerMove.isPressed = isPressed;

            Camera cam = null;

            switch (kind)
            {
                case ViewKind.TOP:
                    cam = camWorldUITop;
                    break;
                case ViewKind.SIDE:
                    cam = camWorldUISide;
                    break;
                case ViewKind.FRONT:
                    cam = camWorldUIFront;
                    break;
                default:
                    return;
            }

            Vector3 vTouchPos = Vector3.zero;

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                Touch tc = UnityEngine.Input.GetTouch(0);
                vTouchPos = tc.position;
            }
            else
            {
                vTouchPos = Input.mousePosition;
            }

            if (cam == null)
                return;

            // Uses the same pointer conversion as RulerMoveControl, so the offset and later
            // positions are in the same space.
            Vector3 vPosition = cam.ScreenToWorldPoint(vTouchPos) - cam.transform.position;
            // The offset is handle minus pointer, so pointer plus offset later puts the handle
            // back where it was grabbed.
            Vector3 result = item.transform.localPosition - vPosition;

            switch (item.name)
            {
                case RulerStartButtonName:
                    rulerMove.type = RulerButtonType.START;
                    rulerMove.offset = result;
                    break;
                case RulerEndButtonName:
                    rulerMove.type = RulerButtonType.END;
                    rulerMove.offset = result;
                    break;
                case RulerMoveButtonName:
                    rulerMove.type = RulerButtonType.MOVE;
                    rulerMove.offset = result;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Line and label objects carry their prefab names, so the btnRulerLine and
        /// btnRulerDistance cases fire only if the prefabs have those names. Selection is allowed
        /// only while the panel is open, and delete asks for confirmation first.
        /// </summary>
        private void OnClickRulerButtonEvent(Button item, ViewKind kind, string parentName)
        {
            switch (item.name)
            {
                case "btnRulerDelete":
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL,
                        FileManager.Instance.GetLanguageData(95002), (responsePopup) =>
                            {
                                if(responsePopup == PopupEvent.CONFIRM){
                                    DeleteRuler(kind, parentName);
                                }
                            });
                    break;
                case "btnRulerLine":
                case "btnRulerDistance":

                    if (panelMeasureControl.activeInHierarchy)
                    {
                        SelectRuler(true, kind, parentName);
                    }

                    break;
            }
        }

        /// <summary>
        /// 버튼 이벤트 처리
        /// </summary>
        private void OnClickButtonEvent(Button btnObject)
        {
            // Ignored until loading is done. Both delete actions are refused while
            // SurgeryCtrlInstance reports control move.
            if (!UICtrlMainInstance.LoadingDone)
                return;

            // 클릭시 소리 
            SoundManager.Instance.PlayOneShotClick();

            switch (btnObject.name)
            {
                case "btnDeleteRuler":

                    if (SurgeryCtrlInstance.IsControlMove)
                        return;

                    // Nothing happens when no ruler is selected. The confirmation closure reads
                    // selectedRulerUnit when the user confirms, not when the button was clicked.
                    if (this.selectedRulerUnit != null)
                    {
                        UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL,
                            FileManager.Instance.GetLanguageData(95002), (responsePopup) =>
                            {
                                if (responsePopup == PopupEvent.CONFIRM)
                                {
                                    DeleteRuler(this.selectedRulerUnit.eViewKind, this.selectedRulerUnit.trRuler.name);
                                }
                            });
                    }
                    break;
                case "btnDeleteRulerAll":

                    if (SurgeryCtrlInstance.IsControlMove)
                        return;

                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CONFIRM_CANCEL,
                        FileManager.Instance.GetLanguageData(95003), (responsePopup) =>
                        {
                            if (responsePopup == PopupEvent.CONFIRM)
                            {
                                // After all rulers are deleted, the show toggle is turned off,
                                // which runs its handler for the now empty set.
                                DeleteRulers();
                                this.toggleRulerShow.isOn = false;
                            }
                        });
                    break;
            }
        }

        /// <summary>
        /// 토글 이벤트 처리
        /// </summary>
        private void OnChangeToggleEvent(Toggle item)
        {
            // Dispatches on the toggle's object name. Turning a tool on while control move is
            // active forces the toggle back off; that assignment re-enters this handler with isOn
            // false, so the off path runs before the outer call returns.
            if (!UICtrlMainInstance.LoadingDone)
                return;

            switch (item.name)
            {
                case "toggleCreateRuler":

                    if (item.isOn)
                    {
                        if (SurgeryCtrlInstance.IsControlMove)
                        {
                            item.isOn = false;
                            return;
                        }

                        // Arming creation dims the current selection without clearing it.
                        SelectedRulerEnable(false);

                        // 눈금자 툴 팁 팝업 오픈
                        if (isFirstCreateRule)
                        {
                            isFirstCreateRule = false;

                            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK,
                                FileManager.Instance.GetLanguageData(95001), null);
                        }
                    }

                    // Runs for both on and off, so unchecking the toggle also disarms creation.
                    isCreateRuler = item.isOn;

                    break;
                case "toggleRulerShow":
                    if (item.isOn)
                    {
                        if (SurgeryCtrlInstance.IsControlMove)
                        {
                            item.isOn = false;
                            return;
                        }
                    }

                    SetRulerVisible(item.isOn);
                    break;
                case "toggleGridHorizontalShow":

                    if (item.isOn)
                    {
                        if (SurgeryCtrlInstance.IsControlMove)
                        {
                            item.isOn = false;
                            return;
                        }
                    }

                    // The front grid is shown only when the current object is an implant, and the
                    // main UI then refreshes its information text.
                    SetGridVisible(UICtrlMainInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT, item.isOn, true);
                    this.UICtrlMainInstance.ChangeInformationText();
                    break;
                case "toggleGridVerticalShow":

                    if (item.isOn)
                    {
                        if (SurgeryCtrlInstance.IsControlMove)
                        {
                            item.isOn = false;
                            return;
                        }                   
                    }

                    SetGridVisible(UICtrlMainInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT, item.isOn, false);
                    this.UICtrlMainInstance.ChangeInformationText();
                    break;
                // Unit toggles act only when switched on and ignore the off event. They apply 1,
                // 1.5 and 2 mm spacing with the current CT pixel spacing.
                case "toggleGridUnit1":

                    if (!item.isOn)
                        return;

                    SetGrids(BasicGridUnit, FileManager.Instance.CTDataHeadInfo.pixelSpacing);
                    this.UICtrlMainInstance.ChangeInformationText();
                    break;
                case "toggleGridUnit2":

                    if (!item.isOn)
                        return;

                    SetGrids(1.5f, FileManager.Instance.CTDataHeadInfo.pixelSpacing);
                    this.UICtrlMainInstance.ChangeInformationText();
                    break;
                case "toggleGridUnit3":

                    if (item.isOn)
                    {
                        SetGrids(2.0f, FileManager.Instance.CTDataHeadInfo.pixelSpacing);
                        this.UICtrlMainInstance.ChangeInformationText();
                    }

                    break;
            }
        }
        #endregion 이벤트 함수

        /// <summary>
        /// Everything one ruler owns: its root transform, line, end ticks, label, the five buttons
        /// with event triggers, and its end points in local space.
        /// </summary>
        public class RulerUnit
        {
            /// <summary>
            /// CreateRuler reuses the first ruler of a view whose flag is false instead of building
            /// a new one.
            /// </summary>
            public bool isLive;

            public float fAlphaDistBG;//백그라운드 알파

            public Transform trRuler;

            public RectTransform trLine;
            public RectTransform trStartSideLine;   // start point side line
            public RectTransform trEndSideLine;     // end point side line
            public RectTransform trDistance;

            public Text textDistance;

            public Button btnStartPoint;
            public Button btnEndPoint;
            public Button btnMove;
            public Button btnLine;
            public Button btnDistance;

            public Image imgLine;
            public Image imgStartSideLine;
            public Image imgEndSideLine;

            public Image imgDistance;

            public ViewKind eViewKind;

            /// <summary>
            /// Line ends in the ruler's local space, written only by SetRulerPosition. Dragging
            /// reads them to keep the fixed end or the length.
            /// </summary>
            public Vector3 vStartPos = Vector3.zero;
            public Vector3 vEndPos = Vector3.zero;

            /// <summary>
            /// Label text colour, taken from the prefab at creation and restored on selection.
            /// </summary>
            public Color colorDistText = Color.black;
        }

        /// <summary>
        /// Which handle is being dragged; NONE means no drag.
        /// </summary>
        public enum RulerButtonType
        {
            NONE,
            START,
            END,
            MOVE
        }

        /// <summary>
        /// Drag state for one handle at a time, filled by OnClickRulerMoveEvent and read each frame
        /// by RulerMoveControl.
        /// </summary>
        public class RulerMove
        {
            public RulerButtonType type = RulerButtonType.NONE;
            public ViewKind kind = ViewKind.NONE;
            public RulerUnit parent = null;
            /// <summary>
            /// Handle position minus pointer position at pointer-down, in the camera-relative space
            /// RulerMoveControl uses.
            /// </summary>
            public Vector3 offset = Vector3.zero;

            public bool isPressed = false;

            public void Clear()
            {
                type = RulerButtonType.NONE;
                kind = ViewKind.NONE;
                parent = null;
                isPressed = false;
                offset = Vector3.zero;
            }
        }

        /// <summary>
        /// One grid line: its rect for layout and its image for colour.
        /// </summary>
        public class GridUnitValue
        {
            public RectTransform trGrid;
            public Image imgGrid;
        }

        /// <summary>
        /// Lines of one view. The two axis lines cross at the origin, each with a perpendicular
        /// centre line as its child. The lists hold the lines on the negative and positive sides,
        /// with index 0 nearest the axis.
        /// </summary>
        public class GridUnitGroup
        {
            public GridUnitValue horizontalAxisGrid = new GridUnitValue();
            public GridUnitValue verticalAxisGrid = new GridUnitValue();
            public GridUnitValue horizontalCenterGrid = new GridUnitValue();
            public GridUnitValue verticalCenterGrid = new GridUnitValue();

            public List<GridUnitValue> horizontalMinusGrids = new List<GridUnitValue>();
            public List<GridUnitValue> horizontalPlusGrids = new List<GridUnitValue>();

            public List<GridUnitValue> verticalMinusGrids = new List<GridUnitValue>();
            public List<GridUnitValue> verticalPlusGrids = new List<GridUnitValue>();
        }
    }
}
