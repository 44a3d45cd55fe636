/*
 * Lays out the three CT section cameras (top, side, front) and the model camera with its gizmo
 * camera in normalized viewport rectangles. In the NORMAL state they form a two-by-two grid; in
 * each *_BIG state one view is enlarged and the other three are stacked in a right-hand column.
 * Callers set target zoom sizes and a target rotation and position for the model pivot, and Update
 * eases the real cameras toward those targets each frame, passing the CT sizes on to UIControl's
 * world UI. CalculateScreen turns the screen size into the layout fractions that SetCameraState,
 * CheckCameraRange and IsEditModeSubView all read. Update does nothing until SurgeryControl
 * reports loading done, and it uses references that Initialize fills in, so Initialize has to run
 * before then.
 */
using System;
using UnityEngine;
using SysaTix.Core.Defines;
using SysaTix.Content.Project.UI;
using SysaTix.Core.Files;
using Debug = UnityEngine.Debug;

namespace SysaTix.Content.Project
{
    public class ViewControl : MonoBehaviour
    {
        //-------------------------------------------//
        //  Variable
        //-------------------------------------------//
        private readonly float cameraUnderY = 0.096f;
        /// <summary>
        /// These are the fixed bottom edges, as viewport fractions, of the three stacked small
        /// slots in the *_BIG layouts: cameraUnderY for the lowest slot, cameraSecondY for the
        /// middle one and cameraHighY for the top one. cameraUnderY is also the bottom of the big
        /// view and of the lower NORMAL row.
        /// </summary>
        private readonly float cameraSecondY = 0.39f;
        private readonly float cameraHighY = 0.683f;

        /// <summary>
        /// These set the upper NORMAL row: it starts at 0.536 and is 0.439 tall, so it reaches
        /// 0.975. The lower row spans 0.096 to 0.535, just under it. Unlike the X values, they do
        /// not change with screen size.
        /// </summary>
        private readonly float cameraNormalCenterY = 0.536f;
        private readonly float cameraNormalHeight = 0.439f;

        /// <summary>
        /// This is the local position the model pivot returns to on ResetCamera. Initialize
        /// captures it and SetModelCamOriginalPosition can replace it.
        /// </summary>
        private Vector3 resetCameraModelPos = Vector3.zero;
        /// <summary>
        /// These hold the last screen size seen, in pixels. Update compares them with Screen to
        /// detect a resize, and the range checks divide pointer positions by them.
        /// </summary>
        private int screenWidth = 1024;
        private int screenHeight = 768;

        /// <summary>
        /// These are the pivot rotation and position that Update eases modelCamPresetTransform
        /// toward.
        /// </summary>
        private Quaternion stlModelCamTargetRot = Quaternion.identity;
        private Vector3 stlModelCamTargetPos = Vector3.zero;
        //-------------------------------------------//
        //  Script Reference
        //-------------------------------------------//
        private SurgeryControl SurgeryCtrlInstance;
        /// <summary>
        /// Initialize fills these in, not Start, so they stay null until Initialize runs.
        /// </summary>
        private CTSectionManager CTMgrInstance;
        private STLModelManager STLMgrInstance;
        private UIControl UICtrlInstance;
        //-------------------------------------------//
        // Field
        //-------------------------------------------//
        private float cameraNormalX1; //  0.1560f~0.4951f
        private float cameraNormalX2; //  0.4951f~0.8343f
        private float cameraNormalWidth; //  0.3391f
        private float cameraSmallWidth;
        private float cameraSmallHeight;
        private float cameraSmallX;
        private float cameraBigWidth;
        private float cameraBigHeight;
        private float cameraBigX;

        /// <summary>
        /// These are the orthographic sizes the cameras had at Initialize. ResetCamera scales them
        /// by the CT pixel rate to get its targets.
        /// </summary>
        private float resetCameraTopSize;
        private float resetCameraSideSize;
        private float resetCameraFrontSize;
        private float resetCameraModelSize;

        /// <summary>
        /// This caches the side camera's transform for SetSideCameraFlip.
        /// </summary>
        private Transform sideCameraTransform;

        /// <summary>
        /// These are the effective input speeds: the inspector base speeds scaled by the user's
        /// option values in CTZoomSpeed and the methods that follow it.
        /// </summary>
        private float currentCTZoomSpeed;
        private float currentCTMoveSpeed;
        private float currentSTLZoomSpeed;
        private float currentSTLRotateSpeed;
        private float currentSTLMoveSpeed;

        /// <summary>
        /// Update lerps each camera's orthographic size toward these targets. SetCameraSize sets
        /// the size and its target together, so that change takes effect at once with no easing.
        /// </summary>
        private float ctTopCamTargetSize;
        private float ctSideCamTargetSize;
        private float ctFrontCamTargetSize;
        private float stlModelCamTargetSize;
        //-------------------------------------------//
        // Inspector Param
        //-------------------------------------------//
        [SerializeField] private Camera cameraTop;
        [SerializeField] private Camera cameraSide;
        [SerializeField] private Camera cameraFront;
        [SerializeField] private Camera cameraModel;
        [SerializeField] private Camera cameraGizmo;
        /// <summary>
        /// Model-view rotation and panning act on this transform, either directly or through the
        /// eased targets.
        /// </summary>
        [SerializeField] private Transform modelCamPresetTransform;

        /// <summary>
        /// These are the base speeds. The speed setters turn them into the current speeds as base *
        /// (1 + 0.1 * option value).
        /// </summary>
        [SerializeField] private float ctSectionZoomSpeed = 0.0001f;
        [SerializeField] private float ctSectionMoveSpeed = 0.005f;
        [SerializeField] private float modelZoomSpeed = 0.001f;
        [SerializeField] private float modelRotateSpeed = 0.1f;
        [SerializeField] private float modelMoveSpeed = 0.1f;

        /// <summary>
        /// SetCameraSize clamps to these ranges. The targets set by ResetCamera are eased to as
        /// they are given.
        /// </summary>
        [SerializeField] private float sectionCamSizeMin = 1.0f;
        [SerializeField] private float sectionCamSizeMax = 2.5f;
        [SerializeField] private float modelCamSizeMin = 70.0f;
        [SerializeField] private float modelCamSizeMax = 250.0f;

        //-------------------------------------------//
        //  MonoBehaviour
        //-------------------------------------------//
        void Start()
        {
            // SurgeryControl is looked up on the same GameObject. Update reads its LoadingDone
            // flag.
            SurgeryCtrlInstance = gameObject.GetComponent<SurgeryControl>();
        }

        void OnDestroy()
        {
            // This releases assets that no object references any more once this view is destroyed.
            Resources.UnloadUnusedAssets();
        }

        private void Update()
        {
            // Nothing eases or re-lays-out until loading is finished.
            if (SurgeryCtrlInstance.LoadingDone == false)
                return;

            // CalculateScreen stores the new size, so this block runs once per change.
            // SetCameraState then reapplies the current layout, and its shrink-then-enlarge step
            // leaves an enlarged view's size unchanged: 2.0 becomes 1.333 and then 2.0 again,
            // unless the 1.0 minimum clamp cuts in on the way down.
            if (screenWidth != Screen.width || screenHeight != Screen.height)
            {
                Debug.Log("screen size changed!!");
                CalculateScreen(Screen.width, Screen.height, Screen.safeArea);
                SetCameraState(currentCameraState);
            }

            // Easing uses t = deltaTime * 10, so at 60 fps each frame closes about a sixth of the
            // gap. Slerp clamps t, so a frame of 0.1 s or longer snaps straight to the target. The
            // check uses Equals rather than a tolerance. Lighting is redone on every frame in
            // which the pivot turns.
            if (!stlModelCamTargetRot.Equals(modelCamPresetTransform.localRotation))
            {
                modelCamPresetTransform.localRotation = Quaternion.Slerp(modelCamPresetTransform.localRotation, stlModelCamTargetRot, Time.deltaTime * 10f);
                STLMgrInstance.SetLightDirectionAll();
            }

            // Position easing uses the same rate as rotation and needs no lighting update.
            if (!stlModelCamTargetPos.Equals(modelCamPresetTransform.localPosition))
            {
                modelCamPresetTransform.localPosition = Vector3.Lerp(modelCamPresetTransform.localPosition, stlModelCamTargetPos, Time.deltaTime * 10f);
            }

            // The world UI for each CT view gets the new size on every easing step, so its overlay
            // keeps the same scale as the section.
            if (!ctTopCamTargetSize.Equals(cameraTop.orthographicSize))
            {
                cameraTop.orthographicSize = Mathf.Lerp(cameraTop.orthographicSize, ctTopCamTargetSize, Time.deltaTime * 10f);
                UICtrlInstance.SetWorldUICameraSize(ViewKind.TOP, cameraTop.orthographicSize);
            }

            if (!ctSideCamTargetSize.Equals(cameraSide.orthographicSize))
            {
                cameraSide.orthographicSize = Mathf.Lerp(cameraSide.orthographicSize, ctSideCamTargetSize, Time.deltaTime * 10f);
                UICtrlInstance.SetWorldUICameraSize(ViewKind.SIDE, cameraSide.orthographicSize);
            }

            if (!ctFrontCamTargetSize.Equals(cameraFront.orthographicSize))
            {
                cameraFront.orthographicSize = Mathf.Lerp(cameraFront.orthographicSize, ctFrontCamTargetSize, Time.deltaTime * 10f);
                UICtrlInstance.SetWorldUICameraSize(ViewKind.FRONT, cameraFront.orthographicSize);
            }
            // The model and gizmo cameras are eased together so the gizmo stays in step with the
            // model view. No world UI is updated for the model.
            if (!stlModelCamTargetSize.Equals(cameraModel.orthographicSize))
            {
                var size = Mathf.Lerp(cameraModel.orthographicSize, stlModelCamTargetSize, Time.deltaTime * 10f);
                cameraModel.orthographicSize = size;
                cameraGizmo.orthographicSize = size;
            }
        }

        //-------------------------------------------//
        //  Initialize
        //-------------------------------------------//
        public void Initialize()
        {
            // UIControl is searched for across the whole scene. The two managers must sit on this
            // GameObject.
            UICtrlInstance = UnityEngine.Object.FindObjectOfType<UIControl>();
            STLMgrInstance = gameObject.GetComponent<STLModelManager>();
            CTMgrInstance = gameObject.GetComponent<CTSectionManager>();

            sideCameraTransform = cameraSide.transform;

            // The inspector sizes become both the reset baseline and the current targets, so
            // Update starts with nothing to ease.
            resetCameraTopSize = cameraTop.orthographicSize;
            resetCameraSideSize = cameraSide.orthographicSize;
            resetCameraFrontSize = cameraFront.orthographicSize;
            resetCameraModelSize = cameraModel.orthographicSize;

            ctTopCamTargetSize = cameraTop.orthographicSize;
            ctSideCamTargetSize = cameraSide.orthographicSize;
            ctFrontCamTargetSize = cameraFront.orthographicSize;
            stlModelCamTargetSize = cameraModel.orthographicSize;

            // The targets are set to the pivot's current pose so Update does not move it at
            // startup.
            stlModelCamTargetRot = modelCamPresetTransform.localRotation;
            stlModelCamTargetPos = modelCamPresetTransform.localPosition;
            resetCameraModelPos = modelCamPresetTransform.localPosition;

            // Setting NORMAL first means the "before state" undo step in SetCameraState has no
            // enlarged view to shrink.
            currentCameraState = CameraState.NORMAL;

            // CalculateScreen has to come before SetCameraState, because the rects are built from
            // the fields it computes.
            CalculateScreen(Screen.width, Screen.height, Screen.safeArea);
            SetCameraState(CameraState.NORMAL);

            // The saved options set the background colour and the five speed factors.
            var option = FileManager.Instance.GetOptionValue;
            SetCameraBGColor(option.projectBGColor);

            CTZoomSpeed(option.ctCamZoomSpeed);
            CTMoveSpeed(option.ctCamMoveSpeed);
            STLZoomSpeed(option.stlCamZoomSpeed);
            STLMoveSpeed(option.stlCamMoveSpeed);
            STLRotateSpeed(option.stlCamRotateSpeed);
        }

        /// <summary>
        /// Both the reset position and the live target change, so the pivot eases to the new
        /// position now, and later resets come back to it as well.
        /// </summary>
        public void SetModelCamOriginalPosition(Vector3 vPos)
        {
            resetCameraModelPos = vPos;
            stlModelCamTargetPos = vPos;
        }

        /// <summary>
        /// This switches the layout and moves the UI control bar to the same state.
        /// </summary>
        public void SetVisibleEdit(bool isOn, CameraState state)
        {
            SetCameraState(state);
            UICtrlInstance.SetControlBarState(state);
        }

        /// <summary>
        /// Flipping puts the side camera on the other side of its parent's origin (z = +10 instead
        /// of -10) and turns it 180° about Y, so it still looks toward the origin and shows the
        /// section mirrored.
        /// </summary>
        public void SetSideCameraFlip(bool isFlip)
        {
            if (isFlip == true)
            {
                sideCameraTransform.localPosition = new Vector3(0.0f,0.0f,10.0f);
                sideCameraTransform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
            }
            else
            {
                sideCameraTransform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
                sideCameraTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Each target size is the stored baseline times a pixel rate derived from the CT header's
        /// pixel spacing. The view enlarged in the current state gets an extra factor of 1.5,
        /// matching SetCameraState. For example, a baseline of 1.2 with a pixel rate of 1.0 in
        /// TOP_BIG gives a top target of 1.8. Update then eases to these targets.
        /// </summary>
        public void ResetCamera(bool isModelReset = true)
        {
            var pixelRate = ConvertUnitEX.GetPixelRate(FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            switch (currentCameraState)
            {
                case CameraState.TOP_BIG:
                    ctTopCamTargetSize = resetCameraTopSize * pixelRate * 1.5f;
                    ctSideCamTargetSize = resetCameraSideSize * pixelRate;
                    ctFrontCamTargetSize = resetCameraFrontSize * pixelRate;
                    stlModelCamTargetSize = resetCameraModelSize * pixelRate;
                    break;
                case CameraState.SIDE_BIG:
                    ctTopCamTargetSize = resetCameraTopSize * pixelRate;
                    ctSideCamTargetSize = resetCameraSideSize * pixelRate * 1.5f;
                    ctFrontCamTargetSize = resetCameraFrontSize * pixelRate;
                    stlModelCamTargetSize = resetCameraModelSize * pixelRate;
                    break;
                case CameraState.FRONT_BIG:
                    ctTopCamTargetSize = resetCameraTopSize * pixelRate;
                    ctSideCamTargetSize = resetCameraSideSize * pixelRate;
                    ctFrontCamTargetSize = resetCameraFrontSize * pixelRate * 1.5f;
                    stlModelCamTargetSize = resetCameraModelSize * pixelRate;
                    break;
                case CameraState.MODEL_BIG:
                    ctTopCamTargetSize = resetCameraTopSize * pixelRate;
                    ctSideCamTargetSize = resetCameraSideSize * pixelRate;
                    ctFrontCamTargetSize = resetCameraFrontSize * pixelRate;
                    stlModelCamTargetSize = resetCameraModelSize * pixelRate * 1.5f;
                    break;
                case CameraState.NORMAL:
                default:
                    ctTopCamTargetSize = resetCameraTopSize * pixelRate;
                    ctSideCamTargetSize = resetCameraSideSize * pixelRate;
                    ctFrontCamTargetSize = resetCameraFrontSize * pixelRate;
                    stlModelCamTargetSize = resetCameraModelSize * pixelRate;
                    break;
            }

            // Passing false keeps the model's current orbit and pan, so only zoom and section
            // offsets are reset.
            if (isModelReset == true)
            {
                stlModelCamTargetRot = Quaternion.identity;
                stlModelCamTargetPos = resetCameraModelPos;
            }

            // Each CT section is panned back to zero offset in its own view.
            CTMgrInstance.SetSectionPosition(ViewKind.TOP, Vector2.zero);
            CTMgrInstance.SetSectionPosition(ViewKind.SIDE, Vector2.zero);
            CTMgrInstance.SetSectionPosition(ViewKind.FRONT, Vector2.zero);
        }

        /// <summary>
        /// This shows or hides all five cameras and the three CT world UIs together.
        /// </summary>
        public void SetCameraVisible(bool isVisible)
        {
            cameraTop.enabled = isVisible;
            cameraSide.enabled = isVisible;
            cameraFront.enabled = isVisible;
            cameraModel.enabled = isVisible;
            cameraGizmo.enabled = isVisible;

            UICtrlInstance.SetWorldUICameraVisible(ViewKind.TOP, isVisible);
            UICtrlInstance.SetWorldUICameraVisible(ViewKind.SIDE, isVisible);
            UICtrlInstance.SetWorldUICameraVisible(ViewKind.FRONT, isVisible);
        }

        /// <summary>
        /// Any enlargement from the previous state is undone first. Then the new rects are applied,
        /// and the new big view is enlarged by 1.5. SetCameraSize changes the size and its target
        /// together, so the zoom change happens at once rather than easing.
        /// </summary>
        public void SetCameraState(CameraState cameraState)
        {
            // Before State Size reset
            switch (currentCameraState)
            {
                case CameraState.TOP_BIG:
                {
                    // Adding size/1.5 - size divides the size by 1.5. For example, 2.4 gives a
                    // delta of -0.8 and a result of 1.6, which is then clamped.
                    float sizeValue = cameraTop.orthographicSize / 1.5f - cameraTop.orthographicSize;
                    SetCameraSize(ViewKind.TOP, sizeValue);
                    break;
                }

                case CameraState.SIDE_BIG:
                {
                    float sizeValue = cameraSide.orthographicSize / 1.5f - cameraSide.orthographicSize;
                    SetCameraSize(ViewKind.SIDE, sizeValue);
                    break;
                }

                case CameraState.FRONT_BIG:
                {
                    float sizeValue = cameraFront.orthographicSize / 1.5f - cameraFront.orthographicSize;
                    SetCameraSize(ViewKind.FRONT, sizeValue);
                    break;
                }

                case CameraState.MODEL_BIG:
                {
                    float sizeValue = cameraModel.orthographicSize / 1.5f - cameraModel.orthographicSize;
                    SetCameraSize(ViewKind.MODEL, sizeValue);
                    break;
                }
            }

            // The state is stored between the two switches so that CheckCameraRange and
            // ResetCamera see the new layout.
            currentCameraState = cameraState;

            switch (cameraState)
            {
                // The other three views fill the right column from top to bottom at cameraHighY,
                // cameraSecondY and cameraUnderY. The gizmo camera sits on top of the model
                // camera.
                case CameraState.TOP_BIG:
                {
                    cameraSide.rect = new Rect(cameraSmallX, cameraHighY, cameraSmallWidth, cameraSmallHeight);
                    cameraFront.rect = new Rect(cameraSmallX, cameraSecondY, cameraSmallWidth, cameraSmallHeight);
                    cameraModel.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);
                    cameraGizmo.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);

                    cameraTop.rect = new Rect(cameraBigX, cameraUnderY, cameraBigWidth, cameraBigHeight);

                    // Adding size*1.5 - size multiplies the size by 1.5. For example, 1.6 becomes
                    // 2.4, and sectionCamSizeMax (2.5) caps the result.
                    float sizeValue = cameraTop.orthographicSize * 1.5f - cameraTop.orthographicSize;
                    SetCameraSize(ViewKind.TOP, sizeValue);
                    
                    break;
                }

                case CameraState.SIDE_BIG:
                {
                    cameraTop.rect = new Rect(cameraSmallX, cameraHighY, cameraSmallWidth, cameraSmallHeight);
                    cameraFront.rect = new Rect(cameraSmallX, cameraSecondY, cameraSmallWidth, cameraSmallHeight);
                    cameraModel.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);
                    cameraGizmo.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);

                    cameraSide.rect = new Rect(cameraBigX, cameraUnderY, cameraBigWidth, cameraBigHeight);

                    float sizeValue = cameraSide.orthographicSize * 1.5f - cameraSide.orthographicSize;
                    SetCameraSize(ViewKind.SIDE, sizeValue);
                    
                    break;
                }

                case CameraState.FRONT_BIG:
                {
                    cameraTop.rect = new Rect(cameraSmallX, cameraHighY, cameraSmallWidth, cameraSmallHeight);
                    cameraSide.rect = new Rect(cameraSmallX, cameraSecondY, cameraSmallWidth, cameraSmallHeight);
                    cameraModel.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);
                    cameraGizmo.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);

                    cameraFront.rect = new Rect(cameraBigX, cameraUnderY, cameraBigWidth, cameraBigHeight);

                    float sizeValue = cameraFront.orthographicSize * 1.5f - cameraFront.orthographicSize;
                    SetCameraSize(ViewKind.FRONT, sizeValue);
                    
                    break;
                }

                case CameraState.MODEL_BIG:
                {
                    cameraTop.rect = new Rect(cameraSmallX, cameraHighY, cameraSmallWidth, cameraSmallHeight);
                    cameraSide.rect = new Rect(cameraSmallX, cameraSecondY, cameraSmallWidth, cameraSmallHeight);
                    cameraFront.rect = new Rect(cameraSmallX, cameraUnderY, cameraSmallWidth, cameraSmallHeight);

                    cameraModel.rect = new Rect(cameraBigX, cameraUnderY, cameraBigWidth, cameraBigHeight);
                    cameraGizmo.rect = new Rect(cameraBigX, cameraUnderY, cameraBigWidth, cameraBigHeight);
                    
                    float sizeValue = cameraModel.orthographicSize * 1.5f - cameraModel.orthographicSize;
                    SetCameraSize(ViewKind.MODEL, sizeValue);
                    
                    break;
                }

                // The grid places the model top-left, top bottom-left, side top-right and front
                // bottom-right. No size change applies in this layout.
                case CameraState.NORMAL:
                default:
                {
                    cameraModel.rect = new Rect(cameraNormalX1, cameraNormalCenterY, cameraNormalWidth, cameraNormalHeight);
                    cameraGizmo.rect = new Rect(cameraNormalX1, cameraNormalCenterY, cameraNormalWidth, cameraNormalHeight);
                    cameraTop.rect = new Rect(cameraNormalX1, cameraUnderY, cameraNormalWidth, cameraNormalHeight);

                    cameraSide.rect = new Rect(cameraNormalX2, cameraNormalCenterY, cameraNormalWidth, cameraNormalHeight);
                    cameraFront.rect = new Rect(cameraNormalX2, cameraUnderY, cameraNormalWidth, cameraNormalHeight);

                    break;
                }
            }

            // The world UI rects follow the three CT cameras after every layout change.
            UICtrlInstance.SetWorldUICameraRect(ViewKind.TOP, cameraTop.rect);
            UICtrlInstance.SetWorldUICameraRect(ViewKind.SIDE, cameraSide.rect);
            UICtrlInstance.SetWorldUICameraRect(ViewKind.FRONT, cameraFront.rect);
        }

        /// <summary>
        /// The gizmo camera's background is left unchanged.
        /// </summary>
        public void SetCameraBGColor(Color color)
        {
            cameraTop.backgroundColor = color;
            cameraSide.backgroundColor = color;
            cameraFront.backgroundColor = color;
            cameraModel.backgroundColor = color;
        }

        public void CalculateScreen(int width, int height, Rect safearea)
        {
            float uiPosMin = 0.0f;
            // uiPosMin is half the gap between the full screen width and the safe-area width, both
            // in UI units. A negative safe-area x leaves it at 0.
            if (0.0f <= safearea.x)
            {
                var screenRatio = ((float) (width) / (float) (height)) * UICtrlInstance.UIHeight;
                var safeWidth = safearea.width / height * UICtrlInstance.UIHeight;
                
                uiPosMin = (screenRatio - safeWidth) * 0.5f;     
            }
            var finalScreenWidth = 74;

            screenWidth = width;
            screenHeight = height;

            // ratio converts UI units to pixels, using the screen height against UIHeight.
            float ratio = (float)(screenHeight) / UICtrlInstance.UIHeight;

            // toSide adds both safe insets, 74 and two 50s, and converts the total to pixels.
            // willscale is that total as a fraction of the screen width, and the two NORMAL
            // columns share what is left equally.
            float toSide = (uiPosMin + uiPosMin + finalScreenWidth + 50 + 50) * ratio;
            float willscale = toSide / screenWidth;
            float toDown = finalScreenWidth * ratio / screenHeight;

            cameraNormalX1 = (uiPosMin + finalScreenWidth + 50) * ratio / screenWidth; // 0.156f
            cameraNormalWidth = (1.0f - willscale) / 2.0f;
            cameraNormalX2 = cameraNormalX1 + cameraNormalWidth;    // 0.4953f

            cameraSmallWidth = (299) * ratio / screenWidth;// 0.1255f;
            cameraSmallHeight = (1.0f - toDown) / 3.0f; // 0.3042f;
            // The small column is right-aligned, leaving the right safe inset free.
            cameraSmallX = 1.0f - (cameraSmallWidth + (uiPosMin * ratio / screenWidth));// 0.8345f;

            cameraBigX = (uiPosMin + finalScreenWidth + 50) * ratio / screenWidth;
            cameraBigWidth = 1.0f - (willscale + cameraSmallWidth);
            cameraBigHeight = 1.0f - toDown;
        }

        /// <summary>
        /// The value is a delta, not an absolute size. The result is clamped to the range for the
        /// kind of view, and the target is set to the same value so Update does not ease back.
        /// Passing NONE changes nothing.
        /// </summary>
        public void SetCameraSize(ViewKind kind, float value)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    cameraTop.orthographicSize = cameraTop.orthographicSize + value;
                    cameraTop.orthographicSize = Mathf.Clamp(cameraTop.orthographicSize, sectionCamSizeMin, sectionCamSizeMax);
                    ctTopCamTargetSize = cameraTop.orthographicSize;
                    UICtrlInstance.SetWorldUICameraSize(ViewKind.TOP, cameraTop.orthographicSize);
                    break;

                case ViewKind.SIDE:
                    cameraSide.orthographicSize = cameraSide.orthographicSize + value;
                    cameraSide.orthographicSize = Mathf.Clamp(cameraSide.orthographicSize, sectionCamSizeMin, sectionCamSizeMax);
                    ctSideCamTargetSize = cameraSide.orthographicSize;
                    UICtrlInstance.SetWorldUICameraSize(ViewKind.SIDE, cameraSide.orthographicSize);
                    break;

                case ViewKind.FRONT:
                    cameraFront.orthographicSize = cameraFront.orthographicSize + value;
                    cameraFront.orthographicSize = Mathf.Clamp(cameraFront.orthographicSize, sectionCamSizeMin, sectionCamSizeMax);
                    ctFrontCamTargetSize = cameraFront.orthographicSize;
                    UICtrlInstance.SetWorldUICameraSize(ViewKind.FRONT, cameraFront.orthographicSize);
                    break;

                case ViewKind.MODEL:
                    cameraModel.orthographicSize = cameraModel.orthographicSize + value;
                    cameraModel.orthographicSize = Mathf.Clamp(cameraModel.orthographicSize, modelCamSizeMin, modelCamSizeMax);
                    cameraGizmo.orthographicSize = cameraModel.orthographicSize;
                    stlModelCamTargetSize = cameraModel.orthographicSize;
                    break;
            }
        }

        /// <summary>
        /// NONE, or any other value not listed, returns the model camera.
        /// </summary>
        public Camera GetCamera(ViewKind kind)
        {
            Camera tmpCam = null;
            switch (kind)
            {
                case ViewKind.TOP:
                    tmpCam = this.cameraTop;
                    break;
                case ViewKind.SIDE:
                    tmpCam = this.cameraSide;
                    break;
                case ViewKind.FRONT:
                    tmpCam = this.cameraFront;
                    break;
                case ViewKind.MODEL:
                default:
                    tmpCam = this.cameraModel;
                    break;
            }
            return tmpCam;
        }

        /// <summary>
        /// The pointer position in pixels is turned into viewport fractions and tested against the
        /// rects for the current layout. The comparisons are strict, so a point exactly on an edge,
        /// or outside every view, returns NONE. For example, (300, 600) on 1024x768 with the sample
        /// layout gives (0.293, 0.781), which lies in the upper-left cell and so returns MODEL.
        /// </summary>
        public ViewKind CheckCameraRange(Vector2 inputPosition)
        {
            ViewKind getkind = ViewKind.NONE;

            float inputX = inputPosition.x / screenWidth;
            float inputY = inputPosition.y / screenHeight;

            if (currentCameraState == CameraState.NORMAL)
            {
                if ((cameraNormalX1 < inputX && inputX < cameraNormalX2) && (cameraNormalCenterY < inputY && inputY < (cameraNormalCenterY + cameraNormalHeight)))
                {
                    getkind = ViewKind.MODEL;
                }
                else if ((cameraNormalX2 < inputX && inputX < (cameraNormalX2 + cameraNormalWidth)) && (cameraNormalCenterY < inputY && inputY < (cameraNormalCenterY + cameraNormalHeight)))
                {
                    getkind = ViewKind.SIDE;
                }
                else if ((cameraNormalX2 < inputX && inputX < (cameraNormalX2 + cameraNormalWidth)) && (cameraUnderY < inputY && inputY < (cameraNormalCenterY)))
                {
                    getkind = ViewKind.FRONT;
                }
                else if ((cameraNormalX1 < inputX && inputX < cameraNormalX2) && (cameraUnderY < inputY && inputY < (cameraNormalCenterY)))
                {
                    getkind = ViewKind.TOP;
                }
            }
            else
            {
                // The big view is tested first. Then the small slots are tested from top to
                // bottom, and each slot maps to whichever view SetCameraState placed there for the
                // current state.
                if ((cameraBigX < inputX && inputX < (cameraBigX + cameraBigWidth)) && (cameraUnderY < inputY && inputY < (cameraUnderY + cameraBigHeight)))
                {
                    switch (currentCameraState)
                    {
                        case CameraState.TOP_BIG:
                            getkind = ViewKind.TOP;
                            break;

                        case CameraState.SIDE_BIG:
                            getkind = ViewKind.SIDE;
                            break;

                        case CameraState.FRONT_BIG:
                            getkind = ViewKind.FRONT;
                            break;

                        case CameraState.MODEL_BIG:
                            getkind = ViewKind.MODEL;
                            break;

                        default:
                            getkind = ViewKind.NONE;
                            break;
                    }
                }
                else if ((cameraSmallX < inputX && inputX < (cameraSmallX + cameraSmallWidth)) && (cameraHighY < inputY && inputY < (cameraHighY + cameraSmallHeight)))
                {
                    switch (currentCameraState)
                    {
                        case CameraState.TOP_BIG:
                            getkind = ViewKind.SIDE;
                            break;

                        case CameraState.SIDE_BIG:
                        case CameraState.FRONT_BIG:
                        case CameraState.MODEL_BIG:
                            getkind = ViewKind.TOP;
                            break;

                        default:
                            getkind = ViewKind.NONE;
                            break;
                    }
                }
                else if ((cameraSmallX < inputX && inputX < (cameraSmallX + cameraSmallWidth)) && (cameraSecondY < inputY && inputY < (cameraHighY)))
                {
                    switch (currentCameraState)
                    {
                        case CameraState.TOP_BIG:
                        case CameraState.SIDE_BIG:
                            getkind = ViewKind.FRONT;
                            break;

                        case CameraState.FRONT_BIG:
                        case CameraState.MODEL_BIG:
                            getkind = ViewKind.SIDE;
                            break;

                        default:
                            getkind = ViewKind.NONE;
                            break;
                    }
                }
                else if ((cameraSmallX < inputX && inputX < (cameraSmallX + cameraSmallWidth)) && (cameraUnderY < inputY && inputY < (cameraSecondY)))
                {
                    switch (currentCameraState)
                    {
                        case CameraState.TOP_BIG:
                        case CameraState.SIDE_BIG:
                        case CameraState.FRONT_BIG:
                            getkind = ViewKind.MODEL;
                            break;

                        case CameraState.MODEL_BIG:
                            getkind = ViewKind.FRONT;
                            break;

                        default:
                            getkind = ViewKind.NONE;
                            break;
                    }
                }
            }

            return getkind;
        }

        /// <summary>
        /// This returns true for any point in the right-hand small column, from the bottom of the
        /// lowest slot to the top of the highest one. It always returns false in NORMAL.
        /// </summary>
        public bool IsEditModeSubView(Vector2 inputPosition)
        {
            if (currentCameraState == CameraState.NORMAL)
            {
                return false;
            }

            bool isSub = false;

            float inputX = inputPosition.x / screenWidth;
            float inputY = inputPosition.y / screenHeight;
            if ((cameraSmallX < inputX && inputX < (cameraSmallX + cameraSmallWidth)) && (cameraUnderY < inputY && inputY < (cameraHighY + cameraSmallHeight)))
            {
                isSub = true;
            }

            return isSub;
        }

        #region Object Handler For Model

        /// <summary>
        /// The rotation is applied at once and the target is set to match it, so Update does not
        /// pull the pivot back. Lighting is refreshed straight away.
        /// </summary>
        public void SetPresetTransformRotateByAxis(Vector3 axis, float angle, Space relativeTo)
        {
            modelCamPresetTransform.Rotate(axis, angle, relativeTo);
            stlModelCamTargetRot = modelCamPresetTransform.localRotation;
            STLMgrInstance.SetLightDirectionAll();
        }

        /// <summary>
        /// Only the target changes here. Update turns the pivot toward it and refreshes lighting on
        /// every step of the way.
        /// </summary>
        public void SetPresetTransformRotateByDirection(Quaternion value)
        {
            stlModelCamTargetRot = value;
            STLMgrInstance.SetLightDirectionAll();
        }

        /// <summary>
        /// The pivot eases to this position in Update rather than jumping to it.
        /// </summary>
        public void SetPresetTransformPosition(Vector3 position)
        {
            stlModelCamTargetPos = position;
        }

        /// <summary>
        /// The pivot moves opposite to the given vector, with z = 0, and it moves at once. The
        /// target is then set to match so Update keeps the new position.
        /// </summary>
        public void SetPresetTransformTranslate(Vector2 position, Space relativeTo)
        {
            modelCamPresetTransform.Translate(-position, relativeTo);
            stlModelCamTargetPos = modelCamPresetTransform.localPosition;
        }

        #endregion

        #region Property
        /// <summary>
        /// SetCameraState sets this, and Initialize sets it to NORMAL. The layout, reset and
        /// range-check code all branch on it.
        /// </summary>
        public CameraState currentCameraState { get; private set; }

        public float GetCTZoomSpeed
        {
            get { return currentCTZoomSpeed; }
        }
        public float GetCTMoveSpeed
        {
            get { return currentCTMoveSpeed; }
        }
        public float GetSTLZoomSpeed
        {
            get { return currentSTLZoomSpeed; }
        }
        public float GetSTLRotateSpeed
        {
            get { return currentSTLRotateSpeed; }
        }

        public float GetSTLMoveSpeed
        {
            get { return currentSTLMoveSpeed; }
        }

        /// <summary>
        /// This is the width of one NORMAL cell as a fraction of the screen width.
        /// </summary>
        public float GetNormalViewWidthRate
        {
            get { return cameraNormalWidth; }
        }

        /// <summary>
        /// This is the width of the enlarged view as a fraction of the screen width.
        /// </summary>
        public float GetEditBigViewWidthRate
        {
            get { return cameraBigWidth; }
        }
        #endregion

        /// <summary>
        /// All five setters use speed = base * (1 + 0.1 * value). For example, the CT move base of
        /// 0.005 with value 5 gives 0.0075. A value of 0 keeps the base speed, and -10 gives 0.
        /// </summary>
        public void CTZoomSpeed(float value)
        {
            currentCTZoomSpeed = ctSectionZoomSpeed + (ctSectionZoomSpeed * 0.1f) * value;
        }

        public void CTMoveSpeed(float value)
        {
            currentCTMoveSpeed = ctSectionMoveSpeed + (ctSectionMoveSpeed * 0.1f) * value;
        }

        public void STLZoomSpeed(float value)
        {
            currentSTLZoomSpeed = modelZoomSpeed + (modelZoomSpeed * 0.1f) * value;
        }

        public void STLRotateSpeed(float value)
        {
            currentSTLRotateSpeed = modelRotateSpeed + (modelRotateSpeed * 0.1f) * value;
        }

        public void STLMoveSpeed(float value)
        {
            currentSTLMoveSpeed = modelMoveSpeed + (modelMoveSpeed * 0.1f) * value;
        }
    }
}
