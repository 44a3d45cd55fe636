namespace SysaTix.Content.Project
{
    using SysaTix.Core.Defines;
    using SysaTix.Core.Files;
    using SysaTix.Core.Language;
    using SysaTix.Core.Sceen;
    using SysaTix.Core.Version;
    using SysaTix.Content.Option;
    using SysaTix.Content.Popup;
    using SysaTix.Content.Project.UI;

    using UnityEngine;
    using UnityEngine.SceneManagement;
	
    using System;
    using System.Collections;

    /// <summary>
    /// 오더 수정을 위한 클래스
    /// </summary>
	public class SurgeryControl : MonoBehaviour
	{
        private VersionControl versionCtrlInstance = null;                          // 버전 컨트롤 인스턴스

        private ProjectControl ProjectCtrlInstance = null;                          // 프로젝트 컨트롤 인스턴스
        private ViewControl ViewCtrlInstance = null;                                // 씬 카메라, 뷰 설정 관리 인스턴스
        private ShaderControl ShaderCtrlInstance = null;                            // 쉐이더 관리 인스턴스
        private OrderManager OrderMgrInstance = null;                               // 오더 관리 인스턴스
        private CTSectionManager CTMgrInstance = null;                              // CT 단면 관리 인스턴스
        private STLModelManager STLMgrInstance = null;                              // Model 관리 인스턴스
        private ImplantManager ImplantMgrInstance = null;                           // 식립체(Fixture) 관리 인스턴스
        private AnchorPinManager AnchorPinMgrInstance = null;                       // 앵커핀(Anchor Pin) 관리 인스턴스

        private UIControl UICtrlInstance = null;                                    // UI 컨트롤 인스턴스
        private UIControl_ImplantSelect UICtrlImplantSelect = null;                 // ## UI Implant Select 컨트롤 인스턴스
        private UIControl_AnchorPinSelect UICtrlAnchorPinSelect = null;             // ## UI Anchorpin Select 컨트롤 인스턴스
        private UIControl_MeasureControl UICtrlMeasureCtrl = null;                  // ## UI Measure Tool 컨트롤 인스턴스
        private UIControl_CBCTControl UICtrlCBCTControl = null;                     // ## UI CBCT 컨트롤 인스턴스

        private float currentImplantSpeed = 0.1f;                                   // Control -> Free Move 상태에서의 식립체(임플란트, 앵커핀) 이동 속도값
        [SerializeField]
        private float ctImplantMoveSpeed = 0.1f;                                    // Control -> Free Move -> CT 뷰에서의 식립체(임플란트, 앵커핀) 이동 속도값

        [SerializeField]
		private CTShaderInfo[] ctShaderInfos = null;                                // CT 셰이더 설정 정보
        /// <summary>
        /// This returns the serialized array itself, so changing its elements changes this
        /// component's settings.
        /// </summary>
        public CTShaderInfo[] GetCTShaderInfos { get { return ctShaderInfos; } }    // CT 쉐이더 설정정보 획득
        public ProjectListType ProjectFileType = ProjectListType.Project;           // 로드된 프로젝트 파일 타입

        public String OrderNo = string.Empty;                                         // 오더 번호

        public bool LoadingDone { get; private set; }                               // 로딩 완료 여부값

        public JawType CurrentJawType { get; private set; }                         // 악궁 타입 인식 정보

        private Vector2 inputStartPos = Vector2.zero;                               // 식립체(임플란트, 앵커핀) 이동 및 카메라 줌인&아웃을 위한 화면 터치 시작 위치값
        private ViewKind viewKind = ViewKind.NONE;                                  // 터치 중인 뷰종류

        private bool isTouch = false;                                               // 터치 여부값

        private float inputAngle = 0.0f;                                            // 팬(Pan) 회전을 위한 화면 위치 각도 계산용 값
        private bool inputStartFlip = false;                                        // 식립체(임플란트, 앵커핀) 회전 이동시 Side 뷰의 CT 이미지 Flip 여부에 따른 변화 체크용 값

        /// <summary>
        /// This is the plane Z = 0, with its normal along +Z. Rotation drags are projected onto it.
        /// </summary>
        private Plane rayCheckZeroPlane = new Plane(Vector3.forward, Vector3.zero); // 식립체(임플란트, 앵커핀) 회전 이동을 위한 RayCheck 평면 값                                                                                                                    
        private Vector3 rotateStartPos = Vector3.zero;                              // 식립체(임플란트, 앵커핀) 회전 이동을 위한 RayCheck 평면 충돌위치 값

        public bool IsControlMove { get; private set; }                             // 식립체(임플란트, 앵커핀) Free Move 상태값

        /// <summary>
        /// 게임 오브젝트 초기화, 프로젝트 열기, 모델 생성 설정 함수
        /// Order 번호에 해당하는 모델들을 Load, Create
        /// UI Load, Create, 각 상태별 UI State 구분
        /// </summary>
        private IEnumerator Start()
        {
            // The callback is set before any loading. A reset from the options can therefore reach
            // ResetSurgery even when loading fails.
            OptionControl.Instance.resetCallback = ResetSurgery;    // 전체 설정 초기화 콜백함수 설정

            // Initialize looks up the UI controls with FindObjectOfType, which only sees objects
            // in loaded scenes. The additive load is therefore awaited first.
            yield return SceneManager.LoadSceneAsync("ProjectUI", LoadSceneMode.Additive);
            Initialize();                                           // 화면 해상도에 비율 조정, 게임 오브젝트 컴포넌트 캐싱, 초기화 설정

            // 언어 설정 값 갱신
            if (LanguageControl.Instance != null)
            {
                string currentLanguage = FileManager.Instance.CurrentLanguage;
                LanguageControl.Instance.ChangeLanguage(currentLanguage);
            }

            // 오더 정보 확인
            if (SceneControl.Instance != null)                                              // 씬 컨트롤이 있을때 오더 번호 획득(시리얼(NON)넘버), 파일 타입 획득
            {
                OrderNo = SceneControl.Instance.ProjectOrderInfo;
                ProjectFileType = SceneControl.Instance.ProjectFileType;
            }
            OrderMgrInstance.SetOrderNo = OrderNo;

            // 프로젝트 열기
            bool isProjLoadSuccess = false;
            bool isCTDLoadSuccess = false;
            // Any file type other than Project is opened as local.
            bool isLocal = (ProjectFileType != ProjectListType.Project);
            // The success flags are read right after this call returns, so they reflect the result
            // only if OpenProject runs the callback before returning. If it has not run by then,
            // both flags are still false and the failure branch below is taken.
            ProjectCtrlInstance.OpenProject(OrderNo, OrderNo, isLocal, (isProj, isSMD, isCTD) =>
            {
                isProjLoadSuccess = isProj;
                isCTDLoadSuccess = isCTD;
                STLMgrInstance.IsRunWithoutSMD = !isSMD;
            });

            // 파일 로딩 실패
            if (!isProjLoadSuccess || !isCTDLoadSuccess)
            {
                // On this path LoadingDone becomes true, so Update stops returning early.
                LoadingDone = true;
                if (SceneControl.Instance != null)                                          // 씬 컨트롤이 있을때
                    SceneControl.Instance.SceneChangeDone("Project");                       // 씬 변경 완료 설정(리스트 화면과 프로젝트 화면간의 변경)

                // CloseScene goes back to the list only when the popup answers Confirm.
                UIPopupManager.Instance.WarningOpen(ErrorCode.Project_Files_Loading_Fail, null, CloseScene);
                yield break;
            }

            // 악궁 타입 확인
            CurrentJawType = ProjectCtrlInstance.GetJawType();

            // 식립체(임플란트, 앵커핀) 정보 확인
            if (ProjectCtrlInstance.IsNotExistImplantInfo(isLocal))
            {
                // LoadingDone keeps the false value set in Initialize on this path, so Update
                // keeps ignoring input while the warning is shown.
                if (SceneControl.Instance != null)                                          // 씬 컨트롤이 있을때
                    SceneControl.Instance.SceneChangeDone("Project");                       // 씬 변경 완료 설정(리스트 화면과 프로젝트 화면간의 변경)

                UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_Implant_Information, null, CloseScene);
                yield break;
            }
            if (ProjectCtrlInstance.IsNotExistAnchorPinInfo(isLocal))
            {
                if (SceneControl.Instance != null)                                          // 씬 컨트롤이 있을때
                    SceneControl.Instance.SceneChangeDone("Project");                       // 씬 변경 완료 설정(리스트 화면과 프로젝트 화면간의 변경)

                UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Exist_AnchorPin_Information, null, CloseScene);
                yield break;
            }

            // Models are built before the shader reset, the CT section update and the UI setup, so
            // those steps see the created implants and anchor pins.
            CreateAllModels(OrderNo);
            ShaderCtrlInstance.ResetShader();                                               // CT 쉐이더 속성값 초기화(기본값 설정)
            CTMgrInstance.StartUpdate();                                                    // CT 이미지 영역 생성
            yield return new WaitForEndOfFrame();                                           // 한 프레임 지연 (모델 갱신 시간)

            UISetting();                                                                    // UI 초기화 설정

            // Input handling in Update starts only from here, after the models and the UI are
            // ready.
            LoadingDone = true;

            // The camera reset comes after CreateAllModels has stored the model camera's original
            // position.
            ViewCtrlInstance.ResetCamera(false);                                            // 씬 카메라 초기화

            if (SceneControl.Instance != null)                                              // 씬 컨트롤이 있을때
                SceneControl.Instance.SceneChangeDone("Project");                           // 씬 변경 완료 설정(리스트 화면과 프로젝트 화면간의 변경)
        }

        /// <summary>
        /// App Focus 를 얻거나 잃었을때 호출됨 (TRUE : Focus를 얻은후 , FALSE : Focus를 잃기전)
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            // Version checks run only while logged in, and only when focus returns.
            if (SceneControl.Instance.IsLogin == true)   // 로그인 상태일때
            {
                if (hasFocus == true)
                {
                    versionCtrlInstance.VersionCheck(SceneControl.Instance.ApplicationVersion, true, null);     // 버전 확인 요청
                }
            }
        }

        /// <summary>
        /// 게임 오브젝트 사용이 해제(삭제) 될때 호출됨
        /// 연산에 의해 로드된 에셋번들 에셋들을 일괄 해제
        /// </summary>
        private void OnDestroy()
        {
            // Only assets no longer referenced anywhere are released.
            Resources.UnloadUnusedAssets();                                                 // 연산에 의해 로드된 불필요한 리소스(임시 에셋번들) 해제
        }

        /// <summary>
        /// 로드 오류 확인창에서 변경된 씬 전환 명령
        /// </summary>
        private void CloseScene(PopupEvent confirmType)
        {
            if (confirmType == PopupEvent.Confirm && SceneControl.Instance != null)         // 컨펌 타입이고 씬 컨트롤이 있을때
                SceneControl.Instance.SceneChangeBegin("List");                             // 리스트 화면으로 씬 변경 시작(리스트 화면과 프로젝트 화면간의 변경)
        }

        /// <summary>
        /// Order 번호에 해당하는 모델 파일들을 생성, 로드
        /// </summary>
        private void CreateAllModels(string orderNo)
        {
            // With an empty or null order number, nothing is created, LoadingDone keeps its
            // current value, and the model camera position is not set.
            if (string.IsNullOrEmpty(orderNo) == true)
                return;

            // LoadingDone is false while the models are built, so Update ignores input in the
            // meantime.
            LoadingDone = false;

            STLMgrInstance.CreateCastModel(orderNo, orderNo);                               // 치아 / 치은
            STLMgrInstance.CreateAntagonistModel(orderNo, orderNo);                         // 교합치
            STLMgrInstance.CreateAllWaxupModel(orderNo, orderNo);                           // Waxup 치아 / 치은

            // 신경관의 경우 프로젝트 파일의 악궁판별 값이 JawType.MANDIBLE 일때만 사용가능
			if (CurrentJawType == JawType.MANDIBLE)
				STLMgrInstance.CreateNerveCanalModel();

            ImplantMgrInstance.CreateAllImplants();                                         // 식립체(Fixture) 리스트 생성
            AnchorPinMgrInstance.CreateAllAnchorPins();                                     // 앵커핀(Anchor Pin) 리스트 생성

            // 치아 / 치은 모델의 Bounding 박스의 중점 위치값
            ProjectCastData castInfo = STLMgrInstance.GetCastInfo;
            // This is the midpoint of the bounds. For example, a min of (0, -10, 4) and a max of
            // (20, 10, 8) give (10, 0, 6).
            Vector3 vCenter = castInfo.vBoundMin + (castInfo.vBoundMax - castInfo.vBoundMin) * 0.5f;
            
            // 프로젝트 헤더 버전에 따른 픽셀 간격 보정
            uint currentVersion = FileManager.Instance.GetProjectHeaderVersion;
            // Header versions 10007 and 10008 or later rescale the center by 1 / pixelSpacing, and
            // older headers keep the raw value. For example, a pixelSpacing of 0.25 multiplies by
            // 4, so (10, 0, 6) becomes (40, 0, 24). pixelSpacing must be non-zero here.
            if (10008u <= currentVersion)
            {
                vCenter *= (1f / FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            }
            else if (10007u == currentVersion)
            {
                vCenter *= (1f / FileManager.Instance.CTDataHeadInfo.pixelSpacing);
            }


            // Z is negated after scaling, which turns (40, 0, 24) into (40, 0, -24). The camera
            // origin set next uses this flipped value.
            vCenter.z *= -1f;   // STL Z값 반전
            ViewCtrlInstance.SetModelCamOriginalPosition(vCenter);

            STLMgrInstance.CreateVertexListForCast();                                       // 치아 / 치은 측정을 위한 정점 정보 리스트
            STLMgrInstance.CreateVertexListForAntagonist();                                 // 교합치 측정을 위한 정점 정보 리스트
            STLMgrInstance.CreateVertexListForWaxup();                                      // Waxup 측정을 위한 정점 정보 리스트
            STLMgrInstance.CreateVertexListForNerveCanal();                                 // 신경관 측정을 위한 정점 정보 리스트

            LoadingDone = true;
        }

        /// <summary>
        /// UI 초기화 (변경, 텍스트 변경, 텍스처 변경, 슬라이더, 애니메이션 설정)
        /// </summary>
        private void UISetting()
        {
            // With no UIControl found, the UI is not initialised.
            if (UICtrlInstance == null)
                return;

            UICtrlInstance.LoadingDone = true;
            UICtrlInstance.Initialize(OrderNo);
        }

        /// <summary>
        /// 게임 오브젝트가 활성화 일때 매프레임마다 호출됨
        /// 마우스, 터치 이벤트 체크
        /// </summary>
        private void Update()
        {
            if (LoadingDone == false)                                                       // 로딩 대기
                return;

            // touch check
			if (Application.platform == RuntimePlatform.Android
			   || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                TouchControl();                                                              // iOS, Android
            }
            else
            {
                MouseControl();                                                              // iOS, Android 를 제외한 모든 플랫폼
            }
        }
        #region control function
        /// <summary>
        /// Raycast 를 이용해 모델 선택 충돌 체크 후 터치된 모델에대한 Implant, Anchorpin 선택 처리
        /// </summary>
        private void PickModel4ImplantOrAnchorPin()
		{
			RaycastHit[] hits = null;
            Camera pickCam = ViewCtrlInstance.GetCamera(viewKind);
            if (pickCam == null)
                return;

            // RaycastAll does not order its hits by distance. The first IMPLANT or ANCHORPIN hit
            // in array order is the one selected.
            hits = Physics.RaycastAll(pickCam.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
			for (int index = 0; index<hits.Length; ++index)
			{
				Transform hitTransform = hits[index].transform;
				string hitTag = hitTransform.tag;
				string hitName = hitTransform.name;

				switch(hitTag)
				{
				case "IMPLANT":					// 식립체(Fixture) 선택
				{
					// The object name is expected to be "IMPLANT_" followed by the tooth number,
					// and the prefix is stripped before parsing.
					hitName = hitName.Replace("IMPLANT_", "");
					// The high-level menu switches only when another object type is active, so
					// picking within the same type keeps the current menu.
					if (UICtrlInstance.GetCurrentObjectType != SelectedObjectType.IMPLANT)
						UICtrlInstance.SetHighLevelMenuState(UIHighLevelState.IMPLANT);

					int teethNumber = ConvertUnitEX.IntParse(hitName);
                    SelectImplant(teethNumber);                                             // 식립체 선택
					// The method returns after the first match, so one pick selects at most one
					// object.
					return;
				}
				case "ANCHORPIN":				// 앵커핀 선택
				{
					// The object name is expected to be "ANCHORPIN_" followed by the pin number.
					hitName = hitName.Replace("ANCHORPIN_", "");
					if (UICtrlInstance.GetCurrentObjectType != SelectedObjectType.ANCHOR_PIN)
						UICtrlInstance.SetHighLevelMenuState(UIHighLevelState.ANCHOR_PIN);

					int pinNumber = ConvertUnitEX.IntParse(hitName);
                    SelectAnchorPin(pinNumber);                                             // 앵커핀 선택
					return;
				}
				default :
					break;
				}
			}
		}

        /// <summary>
        /// 식립체(임플란트, 앵커핀) 이동 컨트롤 (수평, 수직, 상하)
        /// </summary>
        private void SetImplantOrAnchorPinMove(ViewKind kind, Vector2 inputPosition)
        {
            switch (kind)
            {
                case ViewKind.TOP:
                    {
                        // In the top view, screen X maps to world X and screen Y to world Z. An
                        // input of (2, 3) becomes (2, 0, 3).
                        Vector3 translate3D = new Vector3(inputPosition.x, 0f, inputPosition.y); // 상단 뷰에서의 식립체(임플란트, 앵커핀) Drag 이동은 Y 축이 고정된 상태
                        switch (UICtrlInstance.GetCurrentObjectType)                              // 수평 이동, 수직 이동을 제외한 수치 제한은 코드에서 처리됨
                        {
                            case SelectedObjectType.IMPLANT:    // 식립체 이동
                                ImplantMgrInstance.SetImplantTranslate(translate3D, AxisDirection.DIR_Y_AXIS);
                                UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);
                                break;
                            case SelectedObjectType.ANCHOR_PIN: // 앵커핀 이동
                                AnchorPinMgrInstance.SetAnchorPinTranslate(translate3D, AxisDirection.DIR_Y_AXIS);
                                UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(AnchorPinMgrInstance.GetSelectedAnchorPinNumber);
                                break;
                        }
                    }
                    break;
                case ViewKind.SIDE:
                    {
                        // Side 뷰에서는 Flip 상태가 변경될때 식립체(임플란트, 앵커핀) 회전 정보를 초기화 한다.
                        bool isFlip = CTMgrInstance.IsSideCTFlip;
                        // A flip since the press resets the rotation of both the implant and the
                        // anchor pin to identity, whichever one is selected. inputStartFlip is
                        // then updated, so this happens once per flip.
                        if (this.inputStartFlip != isFlip)
                        {
                            this.inputStartFlip = isFlip;
                            ImplantMgrInstance.SetImplantRotate(Quaternion.identity);
                            AnchorPinMgrInstance.SetAnchorPinRotate(Quaternion.identity);
                        }

                        // 평면 좌표계 -> 3D 좌표 행렬 x,z 변환
                        Vector3 trans3D = new Vector3(0f, inputPosition.y, isFlip ? -inputPosition.x : inputPosition.x);
                        // Screen Y maps to world Y and screen X to world Z, negated while the side
                        // CT is flipped. An input of (2, 3) becomes (0, 3, 2), or (0, 3, -2) when
                        // flipped.
                        switch (UICtrlInstance.GetCurrentObjectType)                        // 수평 이동, 수직 이동을 제외한 수치 제한은 코드에서 처리됨
                        {
                            case SelectedObjectType.IMPLANT:    // 식립체 이동
                                ImplantMgrInstance.SetImplantTranslate(trans3D, AxisDirection.DIR_X_AXIS);
                                UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);                               
                                break;
                            case SelectedObjectType.ANCHOR_PIN: // 앵커핀 이동
                                AnchorPinMgrInstance.SetAnchorPinTranslate(trans3D, AxisDirection.DIR_X_AXIS);
                                UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(AnchorPinMgrInstance.GetSelectedAnchorPinNumber);
                                break;
                        }
                    }
                    break;
                case ViewKind.FRONT:
                    {
                        switch (UICtrlInstance.GetCurrentObjectType)
                        {
                            // 전방 뷰에서의 앵커핀 이동은 없음
                            case SelectedObjectType.IMPLANT:    // 식립체 이동
                                // In the front view, screen X and Y map straight to world X and Y,
                                // with Z left at 0. Anchor pins do not move in this view.
                                Vector3 trans3D = new Vector3(inputPosition.x, inputPosition.y, 0f);
                                ImplantMgrInstance.SetImplantTranslate(trans3D, AxisDirection.DIR_Z_AXIS);
                                UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 식립체(임플란트, 앵커핀) 회전 이동 컨트롤 (상, 좌, 우)
        /// Model 회전상태를 고려하여 식립체(임플란트, 앵커핀) 정방향 회전 축 보정 처리
        /// </summary>
        private void SetImplantOrAnchorPinRotate(ViewKind kind, Vector3 inputPosition)
        {
            switch (UICtrlInstance.GetCurrentObjectType)
            {
                case SelectedObjectType.IMPLANT:    // 식립체 회전
                    // The rotation goes ahead only when the selected object is unlocked. A locked
                    // object, or no implant or anchor pin selected, returns here.
                    if (false == ImplantMgrInstance.IsLock) 	// 식립체(Fixture) 잠금상태에서는 회전 방지
                        break;
                    return;
                case SelectedObjectType.ANCHOR_PIN: // 앵커핀 회전
                    if (false == AnchorPinMgrInstance.IsLock)   // 앵커핀(Anchor pin) 잠금상태에서는 회전 방지
                        break;
                    return;
                default:
                    return;
            }
            
            // The section plane of the view is the pivot that both direction vectors are measured
            // from. Without it, nothing rotates.
            Transform cameraStandardPosition = CTMgrInstance.GetSectionPlanTransform(kind);
            if (cameraStandardPosition == null)
                return;
            
            Vector3 rotate = Vector3.zero;                                                  // 식립체(임플란트, 앵커핀) 회전값
            
            // The camera comes from the viewKind field while the pivot plane comes from kind. Both
            // callers pass viewKind, so the two belong to the same view.
            Camera camera = ViewCtrlInstance.GetCamera(viewKind);                           // JAW 종류와 관계없이 카메라 앵글은 동일하다(악궁 -> 상악 변경시)
            if (camera == null)                                                             // 모델에 대한 Offset 이 적용되어 있음.
                return;
            
            ImplantMgrInstance.ClearImplantColorCode();                                     // 식립체(임플란트, 앵커핀) 색상 지정값 초기화(하이라이트값)
			float distance = 0f;                                                            // 식립체(임플란트, 앵커핀) 회전값 계산시 realworld ray 충돌거리값

			Ray rayCheck = camera.ScreenPointToRay(inputPosition);                          // ray 정보 확인
            // The ray is tested against the Z = 0 plane. A ray that runs parallel to it or points
            // away from it fails the test, and then nothing rotates and rotateStartPos stays as it
            // was.
            if (rayCheckZeroPlane.Raycast(rayCheck, out distance))                          // rayCheckZeroPlane 을 이용해 충돌 거리 확인 => distance 값 채워짐
			{
                // Each vector points from the pivot to a hit on the Z = 0 plane. After
                // normalising, only the direction counts.
                Vector3 cameraStandardPointA = (this.rotateStartPos - cameraStandardPosition.position).normalized;
                Vector3 cameraStandardPointB = (rayCheck.GetPoint(distance) - cameraStandardPosition.position).normalized;

                // The dot product is clamped into [0, 1] before Acos, because rounding can push it
                // slightly past 1, and Acos would then give NaN. The lower clamp caps a single
                // step at 90 degrees. For example, a dot of 0.996 gives about 5.1 degrees.
                float m = Vector3.Dot(cameraStandardPointA, cameraStandardPointB);
                if (m < 0f)
                    m = 0f;
                else if (m > 1f)
                    m = 1f;

                float angle = Mathf.Acos(m) * Mathf.Rad2Deg;
                // A zero angle returns before rotateStartPos is advanced. Tiny drags therefore
                // keep measuring from the older start point and add up until they produce a
                // non-zero angle.
                if (angle <= 0f)
                    return;

				// Only the sign of the cross product's Z component is kept. Positive gives -1,
				// negative gives +1, and parallel vectors give 0, which makes the rotation zero.
				float dirNumber = Vector3.Dot(Vector3.Cross(cameraStandardPointA, cameraStandardPointB), Vector3.forward);
				
				if(dirNumber > 0f)
				{
					dirNumber = -1f;
				}
				else if(dirNumber < 0f)
				{
					dirNumber = 1f;
				}
				else
				{
					dirNumber = 0f;
				}

                switch (kind)
                {
                    case ViewKind.TOP:                                                      // 상단 뷰 카메라 위치에서의 카메라 앵글에서 회전축은 Y 축임
                        {
                            // In the top view, the rotation is about the Y axis.
                            rotate = Vector3.up * dirNumber * angle;                        // Y 축 오른쪽 수직 회전방향 정방향 축 벡터 계산
                            switch (UICtrlInstance.GetCurrentObjectType)
                            {
                                case SelectedObjectType.IMPLANT:    // 식립체 회전 Y
                                    ImplantMgrInstance.SetImplantAddEulerRotate(rotate, AxisDirection.DIR_Y_AXIS);
                                    UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);
                                    UICtrlInstance.ChangeImplantDegree(); // 식립체 회전값 변화 표시용 인디케이션
                                    break;
                                case SelectedObjectType.ANCHOR_PIN: // 앵커핀 회전 Y
                                    AnchorPinMgrInstance.SetAnchorPinAddEulerRotate(rotate, AxisDirection.DIR_Y_AXIS);
                                    UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(AnchorPinMgrInstance.GetSelectedAnchorPinNumber);
                                    break;
                            }
                        }
                        break;
                    case ViewKind.SIDE:                                             // 측면 뷰 카메라 위치에서의 카메라 앵글에서 회전축은 X 축임
                        {
                            // In the side view, the rotation is about the X axis.
                            rotate = Vector3.right * dirNumber * angle;
                            switch (UICtrlInstance.GetCurrentObjectType)
                            {
                                case SelectedObjectType.IMPLANT:    // 식립체 회전 X
                                    ImplantMgrInstance.SetImplantAddEulerRotate(rotate, AxisDirection.DIR_X_AXIS);
                                    UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);
                                    UICtrlInstance.ChangeImplantDegree();
                                    break;
                                case SelectedObjectType.ANCHOR_PIN: // 앵커핀 회전 X
                                    AnchorPinMgrInstance.SetAnchorPinAddEulerRotate(rotate, AxisDirection.DIR_X_AXIS);
                                    UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(AnchorPinMgrInstance.GetSelectedAnchorPinNumber);
                                    break;
                            }
                        }
                        break;
                    case ViewKind.FRONT:                                            // 전면 뷰 카메라 위치에서의 카메라 앵글에서 회전축은 Z 축임
                        {
                            switch (UICtrlInstance.GetCurrentObjectType)
                            {
                                // 전면 뷰에서의 앵커핀 회전은 없음
                                case SelectedObjectType.IMPLANT:    // 식립체 회전 Z
                                    // Vector3.back flips the sign compared with the forward axis.
                                    // Anchor pins are not rotated in the front view.
                                    rotate = Vector3.back * dirNumber * angle;
                                    ImplantMgrInstance.SetImplantAddEulerRotate(rotate, AxisDirection.DIR_Z_AXIS);
                                    UICtrlImplantSelect.SetChangeMarkOfImplant(ImplantMgrInstance.GetSelectedImplantNumber);
                                    UICtrlInstance.ChangeImplantDegree();
                                    break;
                            }
                        }
                        break;
                }
                // The start point moves to the current hit, so each call applies only the angle
                // swept since the previous call, not the total since the press.
                this.rotateStartPos = rayCheck.GetPoint(distance);
            }
        }
        #endregion

        #region common function
        /// <summary>
        /// 화면 해상도에 비율 조정, 게임 오브젝트 컴포넌트 캐싱, 초기화 설정
        /// </summary>
        public void Initialize()
        {
            // FindObjectOfType returns null when no object of that type is loaded.
            versionCtrlInstance = FindObjectOfType<VersionControl>();

            UICtrlInstance             = FindObjectOfType<UIControl>();
            UICtrlImplantSelect        = FindObjectOfType<UIControl_ImplantSelect>();
            UICtrlAnchorPinSelect      = FindObjectOfType<UIControl_AnchorPinSelect>();
            UICtrlMeasureCtrl          = FindObjectOfType<UIControl_MeasureControl>();
            UICtrlCBCTControl          = FindObjectOfType<UIControl_CBCTControl>();
            
            // GetComponent only searches this GameObject, so every manager must be attached
            // alongside this component.
            ProjectCtrlInstance = GetComponent<ProjectControl>();
            ViewCtrlInstance = GetComponent<ViewControl>();
            ShaderCtrlInstance = GetComponent<ShaderControl>();
            OrderMgrInstance = GetComponent<OrderManager>();
            CTMgrInstance = GetComponent<CTSectionManager>();
            STLMgrInstance = GetComponent<STLModelManager>();
            ImplantMgrInstance = GetComponent<ImplantManager>();
            AnchorPinMgrInstance = GetComponent<AnchorPinManager>();

            CTMgrInstance.Initialize();
            STLMgrInstance.Initialize();
			ImplantMgrInstance.Initialize();
			AnchorPinMgrInstance.Initialize();

            ViewCtrlInstance.Initialize();
            OrderMgrInstance.Initialize();
            ShaderCtrlInstance.Initialize();

            // Start sets LoadingDone to true again only after the models and the UI are ready.
            LoadingDone = false;
            CurrentJawType = JawType.NONE;

            IsControlMove = false;
            // The free move speed starts from the serialized CT move speed.
            currentImplantSpeed = ctImplantMoveSpeed;
        }

        /// <summary>
        /// 관련정보(카메라, ct 단면뷰, 모델들)에 대한 활성화 상태를 설정한다.
        /// </summary>
        public void SetSceneVisible(bool isVisible)
        {
            ViewCtrlInstance.SetCameraVisible(isVisible);
            STLMgrInstance.ModelBaseActive = isVisible;
            CTMgrInstance.SetCTSectionActive(isVisible);
        }

        /// <summary>
        /// 작업(식립체(임플란트, 앵커핀), UI) 초기화.
        /// </summary>
        public void ResetSurgery()
        {
            // The colour codes are cleared and the implants and pins reset before the UI buttons
            // and the project UI are rebuilt from them.
            ImplantMgrInstance.ClearImplantColorCode();
            ImplantMgrInstance.ResetAllImplants();
            AnchorPinMgrInstance.ResetAllAnchorPins();

            UICtrlImplantSelect.InitButtonImplants();
            UICtrlAnchorPinSelect.InitButtonAnchorPins();
            UICtrlInstance.ResetProject();
        }

        /// <summary>
        /// Surgery 수정 화면 종료 로직, Inspector Order UI 의 Exit 버튼에 적용됨
        /// </summary>
        /// <param name="isSave"> 오더 수정화면 수정사항 저장 여부 </param>
        public void ExitSurgery(bool isSave)
        {
            // 저장하고 리스트 화면으로 이동
            if (isSave == true)
            {
                // The project is saved before the upload check, so an upload in progress still
                // deletes the project files afterwards.
                ProjectCtrlInstance.SaveProject(OrderNo, OrderNo, ProjectFileType);

                // 업로드 진행중인 경우 프로젝트 삭제 및 업로드 타입 초기화
                if (OrderMgrInstance.IsUploadingInProgress == true)
                {
                    // Both exit paths delete the project and clear the upload type while an upload
                    // is in progress.
                    FileManager.Instance.ProjectDelete(OrderNo);
                    OrderMgrInstance.InitUploadSubmitType();
                }

                // The scene goes to the list when logged in or in offline mode, and to the login
                // screen otherwise.
                if (SceneControl.Instance.IsLogin == true || SceneControl.Instance.IsOffLineMode)       // 로그인 또는 오프라인 모드일때
                    SceneControl.Instance.SceneChangeBegin("List");
                else                                                            // 그 외에는 로그인 화면으로 이동
                    SceneControl.Instance.SceneChangeBegin("Login");
            }
            // 저장하지 않고 나가기
            else
            {
                if (OrderMgrInstance.IsUploadingInProgress == true)
                {
                    FileManager.Instance.ProjectDelete(OrderNo);
                    OrderMgrInstance.InitUploadSubmitType();
                }

                if (SceneControl.Instance.IsLogin == true || SceneControl.Instance.IsOffLineMode)       // 로그인 또는 오프라인 모드일때
                    SceneControl.Instance.SceneChangeBegin("List");
                else                                                            // 그 외에는 로그인 화면으로 이동
                    SceneControl.Instance.SceneChangeBegin("Login");
            }
        }
        #endregion

        #region Touch Event
        /// <summary>
        /// 터치 입력시 로직
        /// </summary>
        private void TouchControl()
        {
            if (Input.touchCount <= 0)
                return;

            Vector2 deltaPosition;
            if (IsControlMove)      // Free Move 라면 터치 무브 이벤트 발생시 식립체(임플란트, 앵커핀) 이동 컨트롤
            {
                // Free move uses only the first touch, with no UI-area or phase check.
                deltaPosition = TouchEX.FixTouchDelta(Input.GetTouch(0)) * currentImplantSpeed;
                SetImplantOrAnchorPinMove(viewKind, deltaPosition);
            }
            else                    // 일반 정방향 뷰
            {
                if (Input.touchCount == 1) // 터치 1회
                {
                    Touch touch = Input.GetTouch(0);
                    // UI 영역 체크
                    if (TouchEX.IsPointerOverUIObject(touch.position))
                        return;

                    if (touch.phase == TouchPhase.Began) // 터치 시작
                    {
                        // The press records where it started, which view it is in, and the side
                        // flip state. The flip state is compared again in
                        // SetImplantOrAnchorPinMove.
                        inputStartPos = touch.position;
                        viewKind = ViewCtrlInstance.CheckCameraRange(touch.position);
                        inputStartFlip = CTMgrInstance.IsSideCTFlip;

                        // 에디트 하지 않는 3D 뷰의 터치 무시를 위한 3D 뷰인지 확인
                        bool isEditViewTouch = ViewCtrlInstance.IsEditModeSubView(touch.position);

                        // 에디트 하지 않는 3D View 를 제외한 모든 뷰에 대한 터치 시작
                        if (viewKind == ViewKind.MODEL || isEditViewTouch == false)
                        {
                            // isTouch stays false for a non-edit 3D sub view, so the moves and
                            // releases that follow are ignored.
                            isTouch = true;
                        }

                        if (ShaderCtrlInstance.IsLocalFilter == false)
                        {
                            float distance = 0f;
                            // Rotate 처리를 위해 미리 받아둠
                            Vector2 deltaStartPos = touch.position - touch.deltaPosition; // 이전 프레임의 터치 위치값
                            Transform cameraStandardPosition = CTMgrInstance.GetSectionPlanTransform(viewKind);
                            Camera camera = ViewCtrlInstance.GetCamera(viewKind);           // JAW 종류와 관계없이 카메라 앵글은 동일하다(악궁 -> 상악 변경시)
                            if (camera != null)                                             // 모델에 대한 Offset 이 적용되어 있음.
                            {
                                Ray rayCheck = camera.ScreenPointToRay(deltaStartPos);      // 모니터 구동영역 내에서의 터치위치
                                if (cameraStandardPosition != null && rayCheckZeroPlane.Raycast(rayCheck, out distance))  // 만약 가상 제로 평면에 rayCheck 가 충돌했다면(화면상 레이캐스트가 닿아 있다면)
                                {
                                    rotateStartPos = rayCheck.GetPoint(distance);           // distance 는 입력좌표가 제로평면에 닿은 거리, 해당 거리에 대한 WorldSpace 좌표를 획득
                                    return;
                                }
                            }
                        }
                    }
                    else if (isTouch == true && touch.phase == TouchPhase.Moved) // 터치 중
                    {
                        if (viewKind == ViewKind.MODEL) // Model 회전
                        {
                            Vector2 rotateDelta = TouchEX.FixTouchDelta(touch) * ViewCtrlInstance.GetSTLRotateSpeed;
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.up, rotateDelta.x, Space.Self);
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.right, -rotateDelta.y, Space.Self);
                        }
                        else
                        {
                            if (ShaderCtrlInstance.IsLocalFilter)
                            {
                                Vector2 localFilterDelta = TouchEX.FixTouchDelta(touch) * ShaderCtrlInstance.GetLocalFilterSpeed;
                                ShaderCtrlInstance.SetLocalFilterPosition(viewKind, localFilterDelta);
                            }
                            else
                            {
                                if (UICtrlMeasureCtrl.GetMeasureToolVisible || UICtrlCBCTControl.IsHideSectionLine)  // Control Measurement or HideSectionLine 상태에서는 터치 이벤트 구현 방지
                                    return;

                                // The previous-frame position is passed, matching the start point
                                // captured on Began.
                                Vector2 deltaPosition4Rotate = touch.position - touch.deltaPosition; // 이전 프레임의 터치 위치값
                                SetImplantOrAnchorPinRotate(viewKind, deltaPosition4Rotate);    // 임플란트 또는 앵커핀 회전
                            }
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended) // 터치 업
                    {
                        // A tap selects only when the squared movement is under 5, which is about
                        // 2.2 pixels. A movement of (1, 1) gives 2 and picks. A movement of (1, 2)
                        // gives 5 and does not.
                        Vector2 moveTouch = touch.position - inputStartPos; // Object 충돌 체크를 위한 터치 시작 값
                        float tempDistanceVec2 = moveTouch.sqrMagnitude;    // single touch 에서 이동하지 않았을 경우 UI 클릭 이벤트 방지를 위한 홀딩 체크

                        if (viewKind == ViewKind.MODEL && tempDistanceVec2 < 5f)    // Model 3D View 를 공전시킬때 발생한 ray 충돌체크 방지, 5f 이내 움직임은 정지 입력으로 판단
                        {
                            PickModel4ImplantOrAnchorPin(); // 임플란트, 앵커핀 선택
                        }

                        if (ShaderCtrlInstance.IsLocalFilter == false)
                        {
                            // 식립체(임플란트, 앵커핀) 색상 지정값 초기화(식립체(임플란트, 앵커핀)가 각 터치의 시작 타입(ViewKind)에서 하이라이트된 표시 삭제)
                            if (viewKind == ViewKind.TOP || viewKind == ViewKind.SIDE || viewKind == ViewKind.FRONT)
                                ImplantMgrInstance.ResetImplantColorCode();
                        }

                        // The state is cleared so the next Began starts fresh.
                        viewKind = ViewKind.NONE;
                        inputStartPos = Vector2.zero;
                        isTouch = false;
                    }
                }
                else if (Input.touchCount == 2) // 터치 2회
                {
                    Touch touch0 = Input.GetTouch(0);
                    Touch touch1 = Input.GetTouch(1);

                    // UI 영역 체크
                    if (TouchEX.IsPointerOverUIObject(touch0.position)
                        || TouchEX.IsPointerOverUIObject(touch1.position))
                        return;

                    // A second finger landing counts as a new start. The angle is measured from
                    // touch0 to touch1.
                    if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began) // 터치 시작
                    {
                        viewKind = ViewCtrlInstance.CheckCameraRange(touch0.position);
                        isTouch = true;

                        Vector2 moveInputStartPos = touch1.position - touch0.position;
                        inputAngle = Mathf.Atan2(moveInputStartPos.y, moveInputStartPos.x) * Mathf.Rad2Deg;
                    }
                    else if (isTouch == true && (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved)) // 터치 중
                    {
                        Vector2 prevTouchPos0 = touch0.position - touch0.deltaPosition;
                        Vector2 prevTouchPos1 = touch1.position - touch1.deltaPosition;

                        // This equals the average of the two finger deltas. Deltas of (4, 0) and
                        // (0, 2) give (2, 1).
                        Vector2 deltaSum = (TouchEX.FixTouchDelta(touch0) + (TouchEX.FixTouchDelta(touch1) - TouchEX.FixTouchDelta(touch0)) * 0.5f);
                        Vector2 moveCurrent = touch1.position - touch0.position;
                        float angle = Mathf.Atan2(moveCurrent.y, moveCurrent.x) * Mathf.Rad2Deg;
                        // DeltaAngle wraps across ±180. Going from a previous angle of 179 to -179
                        // gives -2, not 358.
                        float angleDelta = Mathf.DeltaAngle(angle, this.inputAngle);
                        this.inputAngle = angle;

                        // Squared distances are compared, so the zoom amount grows with finger
                        // spread. Going from 100 to 90 pixels apart gives 10000 - 8100 = 1900,
                        // which becomes 1.9 times the zoom speed.
                        Vector2 delta = prevTouchPos0 - prevTouchPos1;
                        float prevTouchDeltaMag = delta.sqrMagnitude;
                        delta = touch0.position - touch1.position;
                        float touchDeltaMag = delta.sqrMagnitude;
                        float deltaMagnitudeDiffCT = (prevTouchDeltaMag - touchDeltaMag) * ViewCtrlInstance.GetCTZoomSpeed * 0.001f;
                        float deltaMagnitudeDiff3D = (prevTouchDeltaMag - touchDeltaMag) * ViewCtrlInstance.GetSTLZoomSpeed * 0.001f;

                        if (viewKind == ViewKind.MODEL)
                        {
                            Vector2 moveSTLDelta = deltaSum * ViewCtrlInstance.GetSTLMoveSpeed;
                            ViewCtrlInstance.SetPresetTransformTranslate(moveSTLDelta, Space.Self);
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.forward, angleDelta, Space.Self);
                        }
                        else
                        {
                            Vector2 moveCTDelta = deltaSum * ViewCtrlInstance.GetCTMoveSpeed;
                            CTMgrInstance.SetSectionTranslate(viewKind, moveCTDelta, Space.Self);
                        }
                        // Pinching in gives a positive amount, the same sign as scrolling back.
                        ViewCtrlInstance.SetCameraSize(viewKind, viewKind != ViewKind.MODEL ? deltaMagnitudeDiffCT : deltaMagnitudeDiff3D);
                    }
                    else if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended) // 터치 업
                    {
                        viewKind = ViewKind.NONE;
                        isTouch = false;
                    }
                }
                else if (Input.touchCount == 3) // 터치 3회 : 현재는 모델회전만
                {
                    // Three fingers only roll the model view about its forward axis, using
                    // touch0's horizontal delta.
                    Touch touch0 = Input.GetTouch(0);
                    Touch touch1 = Input.GetTouch(1);
                    Touch touch2 = Input.GetTouch(2);

                    // UI 영역 체크
                    if (TouchEX.IsPointerOverUIObject(touch0.position)
                        || TouchEX.IsPointerOverUIObject(touch1.position)
                        || TouchEX.IsPointerOverUIObject(touch2.position))
                        return;

                    if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began) // 터치 시작
                    {
                        viewKind = ViewCtrlInstance.CheckCameraRange(touch0.position);
                        isTouch = true;
                    }
                    else if (isTouch == true && (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)) // 터치 중
                    {
                        if (viewKind == ViewKind.MODEL)                         // Model 회전
                        {
                            Vector2 rotateDelta = TouchEX.FixTouchDelta(touch0) * ViewCtrlInstance.GetSTLRotateSpeed;
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.forward, rotateDelta.x, Space.Self);
                        }
                    }
                }
            }
        }
        #endregion

        #region Mouse Event
        /// <summary>
        /// 마우스 입력시 로직
        /// </summary>
        private void MouseControl()
        {
            if (IsControlMove)      // Free Move 라면 터치 무브 이벤트 발생시 식립체(임플란트, 앵커핀) 이동 컨트롤
            {
                // UI 이벤트에 의한 식립체(임플란트, 앵커핀) 이동
                Vector2 mouseMoveDelta = new Vector2(Input.GetAxis("Mouse X") * currentImplantSpeed * 50, Input.GetAxis("Mouse Y") * currentImplantSpeed * 50);
                // For example, a currentImplantSpeed of 0.1 and a Mouse X of 0.2 give 0.2 × 0.1 ×
                // 50 = 1.0.
                SetImplantOrAnchorPinMove(viewKind, mouseMoveDelta);
            }
            else                    // 일반 정방향 뷰
            {
                #region Scroll event
                // UI 영역 체크
                if (TouchEX.IsPointerOverUIObject(Input.mousePosition) == false)
                {
                    // 스크롤 줌 아웃
                    if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
                    {
                        // Scrolling back passes a positive size change and scrolling forward a
                        // negative one. This matches the sign a pinch-in and pinch-out produce in
                        // TouchControl.
                        ViewKind detectKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                        float deltaMagnitudeDiff = detectKind == ViewKind.MODEL ? ViewCtrlInstance.GetSTLZoomSpeed * 40 : ViewCtrlInstance.GetCTZoomSpeed * 100; // 3D 40 배, CT 100 배 적용
                        ViewCtrlInstance.SetCameraSize(detectKind, deltaMagnitudeDiff);
                    }
                    // 스크롤 줌 인
                    if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
                    {
                        ViewKind detectKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                        float deltaMagnitudeDiff = detectKind == ViewKind.MODEL ? ViewCtrlInstance.GetSTLZoomSpeed * 40 : ViewCtrlInstance.GetCTZoomSpeed * 100; // 3D 40 배, CT 100 배 적용
                        ViewCtrlInstance.SetCameraSize(detectKind, -deltaMagnitudeDiff);
                    }

                    // 마우스 좌클릭 다운시
                    if (Input.GetMouseButtonDown(0))
                    {
                        // A mouse has no previous-frame value, so the rotation start is taken at
                        // the current pointer position.
                        inputStartPos = Input.mousePosition;
                        viewKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                        inputStartFlip = CTMgrInstance.IsSideCTFlip;

                        float distance = 0f;
                        // Rotate 처리를 위해 미리 받아둠
                        Transform cameraStandardPosition = CTMgrInstance.GetSectionPlanTransform(viewKind);
                        Camera camera = ViewCtrlInstance.GetCamera(viewKind);           // JAW 종류와 관계없이 카메라 앵글은 동일하다(악궁 -> 상악 변경시)
                        if (camera != null)                                             // 모델에 대한 Offset 이 적용되어 있음.
                        {
                            Ray rayCheck = camera.ScreenPointToRay(Input.mousePosition);// 모니터 구동영역 내에서의 터치(마우스 입력값)
                            if (cameraStandardPosition != null && rayCheckZeroPlane.Raycast(rayCheck, out distance))  // 만약 가상 제로 평면에 rayCheck 가 충돌했다면(화면상 레이캐스트가 닿아 있다면)
                                rotateStartPos = rayCheck.GetPoint(distance);           // distance 는 입력좌표가 제로평면에 닿은 거리, 해당 거리에 대한 WorldSpace 좌표를 획득
                        }
                    }
                    // 마우스 우클릭 다운시
                    if (Input.GetMouseButtonDown(1))
                    {
                        viewKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                    }
                    // 마우스 휠클릭 다운시
                    if (Input.GetMouseButtonDown(2))
                    {
                        viewKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                    }
                }

                // 마우스 좌클릭
                if (Input.GetMouseButton(0))
                {
                    // 에디트 하지 않는 3D 뷰의 터치 무시를 위한 3D 뷰인지 확인
                    bool isEditViewTouch = ViewCtrlInstance.IsEditModeSubView(Input.mousePosition);

                    // A press over the UI does not update viewKind, so the drag acts on whatever
                    // view the last release left, normally NONE.
                    if (viewKind == ViewKind.MODEL || isEditViewTouch == false)
                    {
                        if (viewKind == ViewKind.MODEL) // Model 회전
                        {
                            float rotateSpeed = ViewCtrlInstance.GetSTLRotateSpeed * 20;
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.up, Input.GetAxis("Mouse X") * rotateSpeed, Space.Self);
                            ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.right, -Input.GetAxis("Mouse Y") * rotateSpeed, Space.Self);
                        }
                        else
                        {
                            if (ShaderCtrlInstance.IsLocalFilter)
                            {
                                Vector2 localFilterDelta = new Vector2(Input.GetAxis("Mouse X") * 0.05f, Input.GetAxis("Mouse Y") * 0.05f);
                                ShaderCtrlInstance.SetLocalFilterPosition(viewKind, localFilterDelta);
                            }
                            else
                            {
                                if (UICtrlMeasureCtrl.GetMeasureToolVisible == false && UICtrlCBCTControl.IsHideSectionLine == false)  // Control Measurement or HideSectionLine 상태에서는 회전 방지
                                    SetImplantOrAnchorPinRotate(viewKind, Input.mousePosition);     // 임플란트 또는 앵커핀 회전
                            }
                        }
                    }
                }
                // Holding and releasing are handled even over the UI, so a drag started in a view
                // can end over a panel.
                if (Input.GetMouseButtonUp(0))
                {
                    Vector2 endTouch = new Vector2(Input.mousePosition.x, Input.mousePosition.y);   // Model 회전시 ray 충돌 체크를 원하지 않으므로 체크하는 방식
                    Vector2 moveTouch = endTouch - inputStartPos;       // Object 충돌 체크를 위한 터치 시작 값
                    float tempDistanceVec2 = moveTouch.sqrMagnitude;    // single touch 에서 이동하지 않았을 경우 UI 클릭 이벤트 방지를 위한 홀딩 체크

                    if (viewKind == ViewKind.MODEL && tempDistanceVec2 < 5f)    // Model 3D View 를 공전시킬때 발생한 ray 충돌체크 방지, 5f 이내 움직임은 정지 입력으로 판단
                    {
                        PickModel4ImplantOrAnchorPin(); // 임플란트, 앵커핀 선택
                    }

                    if (ShaderCtrlInstance.IsLocalFilter == false)
                    {
                        // 식립체(임플란트, 앵커핀) 색상 지정값 초기화(식립체(임플란트, 앵커핀)가 각 터치의 시작 타입(ViewKind)에서 하이라이트된 표시 삭제)
                        if (viewKind == ViewKind.TOP || viewKind == ViewKind.SIDE || viewKind == ViewKind.FRONT)
                            ImplantMgrInstance.ResetImplantColorCode();
                    }

                    // Only the left button clears inputStartPos. isTouch is not used by the mouse.
                    viewKind = ViewKind.NONE;
                    inputStartPos = Vector2.zero;
                }

                // 마우스 우클릭
                if (Input.GetMouseButton(1))
                {
                    float moveSpeed;

                    if (viewKind == ViewKind.MODEL) // 모델 상 하 이동
                    {
                        // This is the same ×20 scale as the rotation speed. Mouse axis values are
                        // per frame.
                        moveSpeed = ViewCtrlInstance.GetSTLMoveSpeed * 20;
                        Vector2 moveDelta = new Vector2(Input.GetAxis("Mouse X") * moveSpeed, Input.GetAxis("Mouse Y") * moveSpeed);
                        ViewCtrlInstance.SetPresetTransformTranslate(moveDelta, Space.Self);
                    }
                    else        // CT 뷰어 이동
                    {
                        moveSpeed = ViewCtrlInstance.GetCTMoveSpeed * 20;
                        Vector2 moveCTDelta = new Vector2(Input.GetAxis("Mouse X") * moveSpeed, Input.GetAxis("Mouse Y") * moveSpeed);
                        CTMgrInstance.SetSectionTranslate(viewKind, moveCTDelta, Space.Self);
                    }
                }
                if (Input.GetMouseButtonUp(1))
                {
                    // Releasing the right or middle button only clears the view.
                    viewKind = ViewKind.NONE;
                }

                // 마우스 휠클릭
                if (Input.GetMouseButton(2)) // Model 회전
                {
                    if (viewKind == ViewKind.MODEL)
                    {
                        float rotateSpeed = ViewCtrlInstance.GetSTLRotateSpeed * 20;
                        ViewCtrlInstance.SetPresetTransformRotateByAxis(Vector3.forward, Input.GetAxis("Mouse X") * rotateSpeed, Space.Self);
                    }
                }
                if (Input.GetMouseButtonUp(2))
                {
                    viewKind = ViewKind.NONE;
                }
                #endregion
            }
        }
        #endregion

        #region Free Move
        /// <summary>
        /// 식립체(Free move) 풀림(true), 일반(false) 상태 설정
        /// </summary>
        public void SetFreeMoveButton(bool isMoveStart)
        {
            // 필터 적용중에는 Free Move 막기
            if (ShaderCtrlInstance.IsLocalFilter)
                return;

            IsControlMove = isMoveStart;

            if (isMoveStart)    // Free Move 상태
            {
                if (Application.platform == RuntimePlatform.Android ||
                    Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // On mobile this needs at least one active touch when called.
                    Touch touch = Input.GetTouch(0);
                    viewKind = ViewCtrlInstance.CheckCameraRange(touch.position);
                }
                else
                {
                    // On desktop, the view under the mouse pointer becomes the free move target.
                    viewKind = ViewCtrlInstance.CheckCameraRange(Input.mousePosition);
                }
                // Recording the flip state here stops the first free move in the side view from
                // resetting the rotation.
                inputStartFlip = CTMgrInstance.IsSideCTFlip;
            }
            else                // 일반 상태
            {
                viewKind = ViewKind.NONE;
            }
        }
        #endregion

        #region 식립체(Fixture)
        /// <summary>
        /// 식립체 선택
        /// </summary>
        private void SelectImplant(int teethNumber)
        {
            ImplantMgrInstance.SelectImplant(teethNumber, true);
            UICtrlImplantSelect.SelectImplantButton(teethNumber);
        }

        /// <summary>
        /// 식립체 생성
        /// </summary>
        public void CreateImplantNew(int teethNumber, string companyCode, string brandCode, string implantCode,
            int abutmentBaseType, int abutmentSubType)
        {
            // Section lines are rebuilt only when the callback reports success. The UI button and
            // the selection below are updated whatever the result.
            ImplantMgrInstance.CreateImplantNew(teethNumber, companyCode, brandCode, implantCode, abutmentBaseType,
                abutmentSubType, (isSuccess) =>
                {
                    if (isSuccess == true)
                        CTMgrInstance.CreateAllSectionLines();      // 단면선 갱신
                });
            UICtrlImplantSelect.CreateImplant(teethNumber);         // UI 갱신
            SelectImplant(teethNumber);                             // 식립체 선택
        }

        /// <summary>
        /// 식립체 Edit
        /// </summary>
        public void ChangeImplant(int teethNumber, string companyCode, string brandCode, string implantCode,
            int abutmentBaseType, int abutmentSubType)
        {
            // A change with any empty or null code is ignored.
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode) || string.IsNullOrEmpty(implantCode))
                return;

            ImplantMgrInstance.ChangeImplant(teethNumber, companyCode, brandCode, implantCode, abutmentBaseType,
                abutmentSubType, (isSuccess) =>
                {
                    if (isSuccess == true)
                        CTMgrInstance.CreateAllSectionLines();
                });
            // Reselecting refreshes the selection after the change.
            ImplantMgrInstance.SelectImplant(teethNumber, true);
        }

        /// <summary>
        /// 식립체 삭제
        /// </summary>
        public void RemoveImplant(int teethNumber)
        {
            ImplantMgrInstance.RemoveImplant(teethNumber);
            CTMgrInstance.HideImplantSectionLine(teethNumber);
            UICtrlImplantSelect.RemoveImplant(teethNumber);
            // After removal, the selection moves to whatever number the manager reports as first.
            SelectImplant(ImplantMgrInstance.GetFirstNumber()); // 첫번째 식립체 선택
        }

        /// <summary>
        /// 식립체 초기화
        /// </summary>
        public void ResetSelectedImplant()
        {
            ImplantMgrInstance.ResetSelectedImplant((isSuccess) =>
            {
                if (isSuccess == true)
                    CTMgrInstance.CreateAllSectionLines();
            });
        }
        #endregion

        #region Anchor Pin
        /// <summary>
		/// 앵커핀 선택
		/// </summary>
		private void SelectAnchorPin(int pinNumber)
        {
            AnchorPinMgrInstance.SelectAnchorPin(pinNumber, true);
            UICtrlAnchorPinSelect.SelectAnchorPinButton(pinNumber);
        }

        /// <summary>
        /// 앵커핀 생성
        /// </summary>
        public void CreateAnchorPin(int pinNumber, int pinType)
        {
            AnchorPinMgrInstance.CreateAnchorPin(pinNumber, pinType, (isSuccess) =>
            {
                if (isSuccess == true)
                    CTMgrInstance.CreateAllSectionLines();
            });
            UICtrlAnchorPinSelect.CreateAnchorPin(pinNumber);
            SelectAnchorPin(pinNumber);
        }

        /// <summary>
        /// 앵커핀 Edit
        /// </summary>
        public void ChangeAnchorPin(int pinNumber, int pinType)
        {
            // Section lines are rebuilt whatever the callback reports.
            AnchorPinMgrInstance.ChangeAnchorPin(pinNumber, pinType, (isSuccess) => { CTMgrInstance.CreateAllSectionLines(); });
        }

        /// <summary>
        /// 앵커핀 삭제
        /// </summary>
        public void RemoveAnchorPin(int pinNumber)
        {
            AnchorPinMgrInstance.RemoveAnchorPin(pinNumber);
            CTMgrInstance.HideAnchorPinSectionLine(pinNumber);
            UICtrlAnchorPinSelect.RemoveAnchorPin(pinNumber);
            // After removal, the selection moves to whatever number the manager reports as first.
            SelectAnchorPin(AnchorPinMgrInstance.GetFirstNumber());     // 첫번째 앵커핀 선택
        }

        /// <summary>
        /// 앵커핀 초기화
        /// </summary>
        public void ResetSelectedAnchorPin()
        {
            AnchorPinMgrInstance.ResetSelectedAnchorPin((isSuccess) =>
            {
                if (isSuccess == true)
                    CTMgrInstance.CreateAllSectionLines();
            });
        }
        #endregion
    }
}
