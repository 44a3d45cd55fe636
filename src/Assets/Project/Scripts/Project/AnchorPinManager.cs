/*
 * Manages the anchor pins of a CT project: which pin is selected, where it sits, how it is turned,
 * and what type it is. Pin data lives in two dictionaries keyed by pin number, one for live pins
 * and one for deleted pins, both shared with FileManager. Selecting, moving or rotating a pin
 * sends the same pose to three places: the CT section manager, the STL model manager that draws
 * the pin, and the top and side world UI angles. Initialize must run before any other call. Move
 * and rotate calls can preview a change temporarily and commit it later through the matching Apply
 * method.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using SysaTix.Core;
using SysaTix.Core.Defines;
using SysaTix.Core.Math;
using SysaTix.Content.Project.UI;
using SysaTix.Core.Files;

namespace SysaTix.Content.Project
{
	public class AnchorPinManager : MonoBehaviour
	{
		/// <summary>
		/// Starting pose for pins made by CreateAnchorPin: the origin shifted 150 units along -Z,
		/// with identity rotation.
		/// </summary>
		private readonly Vector3 DefaultPosition = new Vector3(0f, 0f, -150f);
		
		private CTSectionManager CTMgrInstance;
		private STLModelManager STLMgrInstance;
		private UIControl UICtrlMainInstance;
		
		private CTDataHead ctHeadInfo;

		/// <summary>
		/// This is the same dictionary instance as FileManager.Instance.ProjAnchorPinDatas, so
		/// adding or removing pins here also changes what FileManager holds.
		/// </summary>
		private Dictionary<int, ProjectAnchorPinData> anchorPinDatas;
		private Dictionary<int, ProjectAnchorPinData> deleteAnchorPinDatas; // 프로젝트에서 삭제한 Anchor Pin 데이터들 저장
		[SerializeField]
		private ProjectAnchorPinData selectedAnchorPinData; // 현재 선택된 Anchor Pin 데이터

		public bool IsLock { get; set; } = true;
		public Dictionary<int, ProjectAnchorPinData> GetDeleteAnchorPinDatas => deleteAnchorPinDatas;
		/// <summary>
		/// Tilt of the selected pin's rotation in degrees, as seen by the top view (Y axis) and the
		/// side view (X axis); set only by SetRotationAnchorPinOnCTSection.
		/// </summary>
		public float DegreeTop { get; private set; }
		public float DegreeSide { get; private set; }

		// 2023-06-21 : Slider Control Variable
		private Vector3 tempMoveXAxis = Vector3.zero;
		/// <summary>
		/// Each preview pose holds the last result of a temporary move or rotate on its axis, until
		/// the matching Apply method commits it and resets it.
		/// </summary>
		private Vector3 tempMoveYAxis = Vector3.zero;
		private Vector3 tempMoveZAxis = Vector3.zero;
		private Quaternion tempRotateXAxis = Quaternion.identity;
		private Quaternion tempRotateYAxis = Quaternion.identity;
		private Quaternion tempRotateZAxis = Quaternion.identity;

		// property
		public ProjectAnchorPinData GetSelectedAnchorPin => selectedAnchorPinData;
		/// <summary>
		/// Returns 0 when no pin is selected; the three getters below have no such null check.
		/// </summary>
		public int GetSelectedAnchorPinNumber => selectedAnchorPinData != null ? selectedAnchorPinData.pinNumber : 0;
		public Quaternion GetSelectedAnchorPinRotate => selectedAnchorPinData.currentRotation;
		public Vector3 GetSelectedAnchorPinPosition => selectedAnchorPinData.currentPosition;
		public bool GetSelectedAnchorPinChanged => selectedAnchorPinData.isChanged;
		
		/// <summary>
		/// Destroys the model and material of each pin still in the delete dictionary, then unloads
		/// unused assets so their resources can be freed.
		/// </summary>
		void OnDestroy()
		{
			// 1. 프로젝트에서 삭제했던 Anchor Pin 정보 리소스를 해제
			if(deleteAnchorPinDatas != null && deleteAnchorPinDatas.Count > 0)
			{
				Dictionary<int, ProjectAnchorPinData>.Enumerator anchorPinEnumerator = deleteAnchorPinDatas.GetEnumerator();
				while (anchorPinEnumerator.MoveNext())
				{
					var anchorPin = anchorPinEnumerator.Current.Value;
					Destroy(anchorPin.stlModel);		// 등록했던 Anchor Pin Model Object를 삭제
					Destroy(anchorPin.anchorPinMaterial);       // 등록했던 Anchor Pin Model의 Material 삭제!
				}
				deleteAnchorPinDatas.Clear();
			}

			// 3. 사용안하는 에셋 해제
			Resources.UnloadUnusedAssets();
		}

		public void Initialize()
		{
			// Fills the fields that every other method relies on; the two managers are taken from
			// this same GameObject.
			ctHeadInfo = FileManager.Instance.CTDataHeadInfo;
			CTMgrInstance = GetComponent<CTSectionManager>();
			STLMgrInstance = GetComponent<STLModelManager>();
			UICtrlMainInstance = FindObjectOfType<UIControl>();

			anchorPinDatas = FileManager.Instance.ProjAnchorPinDatas;
			deleteAnchorPinDatas = FileManager.Instance.DelAnchorPinDatas;
			// The shared delete dictionary is emptied, so each session starts with no pins marked
			// as deleted.
			deleteAnchorPinDatas.Clear();
		}

		// 2024-03-06 : 맨 위에서 가장 작은 Pin Number의 Anchor Pin을 선택하기 위한 함수
		public int GetFirstNumber()
		{
			// Returns the key that the dictionary enumerates first, or 0 when there are no pins.
			if (anchorPinDatas.Count <= 0)
				return 0;

			Dictionary<int, ProjectAnchorPinData>.Enumerator pinEnumerator = anchorPinDatas.GetEnumerator();
			pinEnumerator.MoveNext();
			return pinEnumerator.Current.Key;
		}
		#region ANCHOR PIN INFO CONTROL SCOPE
		// public methods
		public void SelectAnchorPin(int pinNumber, bool isSelect = true)
		{
			// With isSelect false, pinNumber is ignored: whatever pin is currently selected loses
			// its highlight, and the selection becomes null.
			if(isSelect == false)
			{
				if (selectedAnchorPinData != null)
					STLMgrInstance.SelectingAnchorPinModel(selectedAnchorPinData.pinNumber, false);

				selectedAnchorPinData = null;
				return;
			}

			// 1. AnchorPin Number에 맞는 Database 데이터 찾기
			ProjectAnchorPinData pinData = null;
			// An unknown pin number returns early, leaving the previous selection and the CT pose
			// as they were.
			if (anchorPinDatas.TryGetValue(pinNumber, out pinData) == false)
				return;

			// CT 단면을 찾은 Pin의 위치와 회전으로 이동
			CTMgrInstance.SetPositionAndRotation(pinData.currentPosition, pinData.currentRotation);
			// The CT section and the view angles follow the pin first; the old pin is
			// unhighlighted next, and last the selection becomes the object that
			// SelectingAnchorPinModel returns.
			SetRotationAnchorPinOnCTSection(pinData.currentRotation);

			// 2. Database에서 찾은 Pin 데이터가 이전과 다르다면 이전 Pin 리소스(Model, Material) 해제
			if (selectedAnchorPinData != null && selectedAnchorPinData.pinNumber != pinNumber)
				STLMgrInstance.SelectingAnchorPinModel(selectedAnchorPinData.pinNumber, false);

			// 3. 현재 선택된 핀을 등록, 리소스(Model, Material)도 활성화!
			selectedAnchorPinData = STLMgrInstance.SelectingAnchorPinModel(pinNumber, true);
		}

		/// <summary>
		/// Builds a pure rotation matrix from the rotation and asks MathEX for its gradient about Y
		/// and about X, in radians, then converts both to degrees. The world UI of the top and side
		/// views is turned by the negated angles, so a tilt of 10 degrees turns that UI by -10.
		/// </summary>
		public void SetRotationAnchorPinOnCTSection(Quaternion rotation)
		{
			Matrix4x4 tempMatrixTRS = Matrix4x4.identity;
			tempMatrixTRS.SetTRS(Vector3.zero, rotation, Vector3.one);

			DegreeTop =  Mathf.Rad2Deg * MathEX.GetGradientPlaneAxis(tempMatrixTRS, AxisDirection.DIR_Y_AXIS);
			DegreeSide = Mathf.Rad2Deg * MathEX.GetGradientPlaneAxis(tempMatrixTRS, AxisDirection.DIR_X_AXIS);

			UICtrlMainInstance.SetWorldUIRotation(ViewKind.TOP, -DegreeTop);
			UICtrlMainInstance.SetWorldUIRotation(ViewKind.SIDE, -DegreeSide);
		}

		public void ResetSelectedAnchorPin(System.Action<bool> onNext)
		{
			if (selectedAnchorPinData == null)
			{
				onNext?.Invoke(false);
				return;
			}
			// The selected pin's pose and type go back to their origin values, and the CT section,
			// view angles and model are updated to match.
			selectedAnchorPinData.currentPosition = selectedAnchorPinData.originPosition;
			selectedAnchorPinData.currentRotation = selectedAnchorPinData.originRotation;

			CTMgrInstance.SetPositionAndRotation(selectedAnchorPinData.originPosition, selectedAnchorPinData.originRotation);
			SetRotationAnchorPinOnCTSection(selectedAnchorPinData.originRotation);
			STLMgrInstance.SetPositionAnchorPin(selectedAnchorPinData, selectedAnchorPinData.originPosition);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, selectedAnchorPinData.originRotation);
			ChangeAnchorPin(selectedAnchorPinData.pinNumber, selectedAnchorPinData.originPinType, onNext);
			// Runs after ChangeAnchorPin, which always marks the pin as changed. A pin whose
			// isGeneratedByProject is true ends up unchanged; any other pin stays marked as
			// changed.
			selectedAnchorPinData.isChanged = (!selectedAnchorPinData.isGeneratedByProject);
		}

		/// <summary>
		/// Afterwards the live set holds exactly the pins flagged isGeneratedByProject, whether
		/// they were live or deleted before, each set back to its origin pose and type. Pins
		/// without the flag are destroyed.
		/// </summary>
		public void ResetAllAnchorPins()
		{
			// 1. 현재 선택된 AnchorPin이 있었다면 해제
			if (selectedAnchorPinData != null)
				SelectAnchorPin(selectedAnchorPinData.pinNumber, false);

			// 2. (1) Project의 Anchor Pin Dictionary의 데이터를 Delete 혹은 초기 상태로 변경
			int pinNumber = 0;
			ProjectAnchorPinData pinData = null;
			// The dictionary is not changed inside this loop; it is cleared only after the loop,
			// because changing it during enumeration would break the enumerator.
			Dictionary<int, ProjectAnchorPinData>.Enumerator anchorPinEnumerator = anchorPinDatas.GetEnumerator();
			while (anchorPinEnumerator.MoveNext())
			{
				pinNumber = anchorPinEnumerator.Current.Key;
				pinData = anchorPinEnumerator.Current.Value;

				// Anchor Pin Section Point 지우기
				CTMgrInstance.RemoveAnchorPinSectionLine(pinNumber);

				// 2-1. 프로젝트에서 생성한 Anchor Pin은 비활성화, 기본 파일에서 생성된 Anchor Pin은 리소스 해제
				if(pinData.isGeneratedByProject == true)
				{
					pinData.stlModel.SetActive(false);
					// Flagged pins are hidden and moved to the delete dictionary, so the second
					// loop can bring them back.
					deleteAnchorPinDatas.Add(pinNumber, pinData);
				}
				else
				{
					Destroy(pinData.stlModel);
					Destroy(pinData.anchorPinMaterial);
					pinData = null;
				}
			}
			anchorPinDatas.Clear();

			// 2-2. 프로젝트에서 삭제했던 Anchor Pin을 다시 데이터 베이스에 등록
			//					변경된 Pin인경우 기본으로 돌려준다.
			Dictionary<int, ProjectAnchorPinData>.Enumerator deleteAnchorPinEnumerator = deleteAnchorPinDatas.GetEnumerator();
			while (deleteAnchorPinEnumerator.MoveNext())
			{
				pinNumber = deleteAnchorPinEnumerator.Current.Key;
				pinData = deleteAnchorPinEnumerator.Current.Value;

				// The second loop only enumerates the delete dictionary while it adds to
				// anchorPinDatas, so no enumerator is affected.
				anchorPinDatas.Add(pinNumber, pinData);

				if (pinData.isChanged == true)
				{
					pinData.currentPosition = pinData.originPosition;
					pinData.currentRotation = pinData.originRotation;
					STLMgrInstance.SetPositionAnchorPin(pinData, pinData.originPosition);
					STLMgrInstance.SetRotationAnchorPin(pinData, pinData.originRotation);
					// A null callback is passed, so no result is reported for these model
					// rebuilds.
					ChangeAnchorPin(pinNumber, pinData.originPinType, null);
					pinData.isChanged = false;
				}

				// A restored pin gets a new model if it has none; otherwise its hidden model is
				// shown again.
				if (pinData.stlModel == null)
					STLMgrInstance.CreateAnchorPinModel(pinData);
				else
					pinData.stlModel.SetActive(true);
			}
			deleteAnchorPinDatas.Clear();
		}
		
		/// <summary>
		/// Asks STLModelManager to build a model for every live pin; does nothing when there are
		/// none.
		/// </summary>
		public void CreateAllAnchorPins()
		{
			// 1. 0개면 return
			if (anchorPinDatas.Count <= 0)
				return;

			// 2. ModelObject 생성
			ProjectAnchorPinData data = null;
			Dictionary<int, ProjectAnchorPinData>.Enumerator enumerator = anchorPinDatas.GetEnumerator();
			while(enumerator.MoveNext()){
			    data = enumerator.Current.Value;
			    STLMgrInstance.CreateAnchorPinModel(data);
			}
		}

		/// <summary>
		/// Moves the selected pin along its own local X axis, in steps of 0.1 mm converted to pixel
		/// units using the CT pixel spacing. With isTemporary true, the pin is moved count steps
		/// from its stored position without changing that position, and the result is kept in
		/// tempMoveXAxis for SetAnchorPinMoveXApply. Otherwise count is forced to 1 and the new
		/// position is stored. For example, count 3 previews a move of 0.3 mm.
		/// </summary>
		public void SetAnchorPinMoveXAxis(bool isPlus, bool isTemporary = false, int count = 1)
		{
			if (selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			Matrix4x4 rotMat = Matrix4x4.identity;
			Vector3 axisDirection = Vector3.zero;
			rotMat.SetTRS(Vector3.zero, selectedAnchorPinData.currentRotation, Vector3.one);		// Anchor pin이 생성됐던 방향구하기

			axisDirection = rotMat.MultiplyPoint3x4(Vector3.right);									// 이동할 축 방향에 rotMat을 곱해준다

			// The rotated unit axis is scaled to one 0.1 mm step, so count steps move the pin
			// count × 0.1 mm.
			axisDirection *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);         // pixelspacing을 곱해줘서 mm, pixel을 알맞게 Converstion 시킨다
			if (isPlus)
				tempMoveXAxis = selectedAnchorPinData.currentPosition + axisDirection * count;
			else
				tempMoveXAxis = selectedAnchorPinData.currentPosition - axisDirection * count;
			if (isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentPosition = tempMoveXAxis;
			}
			// The CT section and the pin model always follow, even in preview mode, so what is
			// shown can differ from the stored position until Apply is called.
			CTMgrInstance.SetCTPosition = tempMoveXAxis;
			STLMgrInstance.SetPositionAnchorPin(selectedAnchorPinData, tempMoveXAxis);
		}

		/// <summary>
		/// Works like SetAnchorPinMoveXAxis, but along the pin's local up (Y) axis, and keeps the
		/// preview in tempMoveYAxis.
		/// </summary>
		public void SetAnchorPinMoveYAxis(bool isPlus, bool isTemporary = false, int count = 1)
		{
			if(selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			Matrix4x4 rotMat = Matrix4x4.identity;
			Vector3 axisDirection = Vector3.zero;
			rotMat.SetTRS(Vector3.zero, selectedAnchorPinData.currentRotation, Vector3.one);		// Anchor pin이 생성됐던 방향구하기

			axisDirection = rotMat.MultiplyPoint3x4(Vector3.up);									// 이동할 축 방향에 rotMat을 곱해준다

			axisDirection *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);			// pixelspacing을 곱해줘서 mm, pixel을 알맞게 Converstion 시킨다
			if (isPlus)
				tempMoveYAxis = selectedAnchorPinData.currentPosition + axisDirection * count;
			else
				tempMoveYAxis = selectedAnchorPinData.currentPosition - axisDirection * count;
			if (isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentPosition = tempMoveYAxis;
			}
			CTMgrInstance.SetCTPosition = tempMoveYAxis;
			STLMgrInstance.SetPositionAnchorPin(selectedAnchorPinData, tempMoveYAxis);
		}

		/// <summary>
		/// Works like the X move, but along the pin's local forward (Z) axis. In the side view,
		/// with the side CT flipped, the local back axis is used instead, which swaps the direction
		/// of plus and minus.
		/// </summary>
		public void SetAnchorPinMoveZAxis(bool isPlus, bool isSideView, bool isTemporary = false, int count = 1)
		{
			if(selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			Matrix4x4 rotMat = Matrix4x4.identity;
			Vector3 axisDirection = Vector3.zero;
			rotMat.SetTRS(Vector3.zero, selectedAnchorPinData.currentRotation, Vector3.one);		// Anchor pin이 생성됐던 방향구하기

			if (isSideView && CTMgrInstance.IsSideCTFlip)
			{
				axisDirection = rotMat.MultiplyPoint3x4(Vector3.back);								// 이동할 축 방향에 rotMat을 곱해준다
			}
			else
			{
				axisDirection = rotMat.MultiplyPoint3x4(Vector3.forward);							// 이동할 축 방향에 rotMat을 곱해준다
			}

			axisDirection *= ConvertUnitEX.Millimeter2Pixel(0.1f, ctHeadInfo.pixelSpacing);         // pixelspacing을 곱해줘서 mm, pixel을 알맞게 Converstion 시킨다
			if (isPlus)
				tempMoveZAxis = selectedAnchorPinData.currentPosition + axisDirection * count;
			else
				tempMoveZAxis = selectedAnchorPinData.currentPosition - axisDirection * count;
			if (isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentPosition = tempMoveZAxis;
			}
			CTMgrInstance.SetCTPosition = tempMoveZAxis;
			STLMgrInstance.SetPositionAnchorPin(selectedAnchorPinData, tempMoveZAxis);
		}

		/// <summary>
		/// Commits the last preview from SetAnchorPinMoveXAxis and resets it to zero, so it must
		/// follow a temporary X move of the same selected pin.
		/// </summary>
		public void SetAnchorPinMoveXApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentPosition = tempMoveXAxis;

			tempMoveXAxis = Vector3.zero;
		}

		public void SetAnchorPinMoveYApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentPosition = tempMoveYAxis;
			tempMoveYAxis = Vector3.zero;
		}

		public void SetAnchorPinMoveZApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentPosition = tempMoveZAxis;
			tempMoveZAxis = Vector3.zero;
		}

		/// <summary>
		/// Rotates the given offset by the pin's Euler rotation with one component zeroed, then
		/// adds it to the stored position. For example, with DIR_Y_AXIS and Euler angles (10, 30,
		/// 0), the offset is rotated by (10, 0, 0). A zero offset, or an axis other than X, Y or Z,
		/// changes nothing.
		/// </summary>
		public void SetAnchorPinTranslate(Vector3 position, AxisDirection axisDir)
		{
			if (selectedAnchorPinData == null || position == Vector3.zero)
				return;

			// Rotation에서 기울어지는 것을 막기위해 x, y, z축 중에서 떼온 축만 0의 값을 가지게된다
			Vector3 eulerAngle = selectedAnchorPinData.currentRotation.eulerAngles;

			switch (axisDir)
			{
				case AxisDirection.DIR_Y_AXIS:
					eulerAngle.y = 0;
				break;
				case AxisDirection.DIR_X_AXIS:
					eulerAngle.x = 0;
				break;
				case AxisDirection.DIR_Z_AXIS:
					eulerAngle.z = 0;
				break;
				default:
					return;
			}

			Matrix4x4 rotMat = Matrix4x4.identity;
			Vector3 axisDirection = Vector3.zero;
			rotMat.SetTRS(Vector3.zero, Quaternion.Euler(eulerAngle), Vector3.one);					// Anchor pin이 생성됐던 방향구하기

			axisDirection = rotMat.MultiplyPoint3x4(position);
			//Tran 값에 axisDirection을 더해준다
			selectedAnchorPinData.currentPosition += axisDirection;
			selectedAnchorPinData.isChanged = true;
			CTMgrInstance.SetCTPosition = selectedAnchorPinData.currentPosition;
			STLMgrInstance.SetPositionAnchorPin(selectedAnchorPinData, selectedAnchorPinData.currentPosition);
		}

		/// <summary>
		/// Turns the selected pin about its own X axis by 0.25 degrees per step. Count 4 in preview
		/// mode gives 1 degree, and a committed call always turns 0.25 degrees. In the side view,
		/// with the side CT flipped, the axis is reversed. Right-multiplying the current rotation
		/// makes the turn about the pin's local axis.
		/// </summary>
		public void SetAnchorPinRotateXAxis(bool isPlus, bool isSideView, bool isTemporary = false, int count = 1)
		{
			if (selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			Vector3 rotAxis = (isSideView && CTMgrInstance.IsSideCTFlip) ? Vector3.left : Vector3.right;
			float rotateDegree = 0.25f * count;
			if (isPlus)
			{
				tempRotateXAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(rotateDegree, rotAxis);
			}
			else
			{
				tempRotateXAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(-rotateDegree, rotAxis);
			}

			if(isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentRotation = tempRotateXAxis;
			}
			// The CT section, the view angles and the model all take the rotation, previewed or
			// committed; only the stored rotation depends on isTemporary.
			CTMgrInstance.SetCTRotation = tempRotateXAxis;
			SetRotationAnchorPinOnCTSection(tempRotateXAxis);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, tempRotateXAxis);
		}

		/// <summary>
		/// Same preview and commit rules as the X rotation, about the pin's local up axis, with the
		/// preview kept in tempRotateYAxis.
		/// </summary>
		public void SetAnchorPinRotateYAxis(bool isPlus, bool isTemporary = false, int count = 1)
		{
			if (selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			float rotateDegree = 0.25f * count;
			if (isPlus)
			{
				tempRotateYAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(rotateDegree, Vector3.up);
			}
			else
			{
				tempRotateYAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(-rotateDegree, Vector3.up);
			}
			if(isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentRotation = tempRotateYAxis;
			}
			CTMgrInstance.SetCTRotation = tempRotateYAxis;
			SetRotationAnchorPinOnCTSection(tempRotateYAxis);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, tempRotateYAxis);
		}

		/// <summary>
		/// Same rules again, about the pin's local back axis, so a plus turn goes the opposite way
		/// to a turn about forward.
		/// </summary>
		public void SetAnchorPinRotateZAxis(bool isPlus, bool isTemporary = false, int count = 1)
		{
			if (selectedAnchorPinData == null)
				return;

			if (isTemporary == false)
				count = 1;

			float rotateDegree = 0.25f * count;
			if (isPlus)
			{
				tempRotateZAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(rotateDegree, Vector3.back);
			}
			else
			{
				tempRotateZAxis = selectedAnchorPinData.currentRotation * Quaternion.AngleAxis(-rotateDegree, Vector3.back);
			}
			if (isTemporary == false)
			{
				selectedAnchorPinData.isChanged = true;
				selectedAnchorPinData.currentRotation = tempRotateZAxis;
			}
			CTMgrInstance.SetCTRotation = tempRotateZAxis;
			SetRotationAnchorPinOnCTSection(tempRotateZAxis);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, tempRotateZAxis);
		}

		/// <summary>
		/// Commits the last preview from SetAnchorPinRotateXAxis and resets it to identity, so it
		/// must follow a temporary X rotation.
		/// </summary>
		public void SetAnchorPinRotateXApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentRotation = tempRotateXAxis;

			tempRotateXAxis = Quaternion.identity;
		}

		public void SetAnchorPinRotateYApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentRotation = tempRotateYAxis;
			tempRotateYAxis = Quaternion.identity;
		}

		public void SetAnchorPinRotateZApply()
		{
			if (selectedAnchorPinData == null)
				return;
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentRotation = tempRotateZAxis;
			tempRotateZAxis = Quaternion.identity;
		}

		/// <summary>
		/// Replaces the selected pin's rotation outright and marks the pin as changed.
		/// </summary>
		public void SetAnchorPinRotate(Quaternion rotate)
		{
			if (selectedAnchorPinData == null)
				return;
			
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentRotation = rotate;
			CTMgrInstance.SetCTRotation = selectedAnchorPinData.currentRotation;
			SetRotationAnchorPinOnCTSection(selectedAnchorPinData.currentRotation);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, selectedAnchorPinData.currentRotation);
		}

		// 2024-08-26 : Anchor Pin의 Eulur 회전값을 더해주는 함수
		public void SetAnchorPinAddEulerRotate(Vector3 euler, AxisDirection axisDir)
		{
			if (selectedAnchorPinData == null)
				return;
			
			// 1. Euler 값을 Quaternion 값으로 변환하여 곱해준다.
			Quaternion newRotation = selectedAnchorPinData.currentRotation * Quaternion.Euler(euler);

			// 2. 회전 값을 세팅한다.
			selectedAnchorPinData.isChanged = true;
			selectedAnchorPinData.currentRotation = newRotation;
			CTMgrInstance.SetCTRotation = newRotation;
			SetRotationAnchorPinOnCTSection(newRotation);
			STLMgrInstance.SetRotationAnchorPin(selectedAnchorPinData, newRotation);
		}

		// 2023-09-14 Anchor Pin Change Add Type Function
		public void CreateAnchorPin(int pinNumber, int pinType, System.Action<bool> onNext)
		{
			// A new pin starts at the default pose and is marked as changed. pinNumber must not be
			// in the dictionary yet, since Dictionary.Add throws on a duplicate key.
			ProjectAnchorPinData pinData = new ProjectAnchorPinData
			{
				pinNumber = pinNumber,
				originPinType = pinType,
				currentPinType = pinType,
				originPosition = DefaultPosition,
				currentPosition = DefaultPosition,
				originRotation = Quaternion.identity,
				currentRotation = Quaternion.identity,
				isChanged = true
			};
			anchorPinDatas.Add(pinNumber, pinData);
			// onNext is passed on to the model creation, which reports the result to the caller.
			STLMgrInstance.CreateAnchorPinModel(pinData, onNext);
		}

		// 2023-09-14 Anchor Pin Remove Function
		public void RemoveAnchorPin(int pinNumber)
		{
			// Clears whatever pin is currently selected, not only pinNumber; an unknown number
			// then does nothing more.
			SelectAnchorPin(pinNumber, false);
			ProjectAnchorPinData pinData = null;
			if (anchorPinDatas.TryGetValue(pinNumber, out pinData))
			{
				// 1. 프로젝트에서 생성했던 Anchor Pin은 비활성 후 Delete Dictionary에 보관
				//    기본 파일에서 존재하던 Anchor Pin은 리소스를 해제한다  
				if(pinData.isGeneratedByProject == true)
				{
					// A pin whose isGeneratedByProject is true is unhighlighted and hidden, and
					// kept in the delete dictionary so ResetAllAnchorPins can restore it; other
					// pins lose their model and material for good.
					STLMgrInstance.SelectingAnchorPinModel(pinNumber, false);
					pinData.stlModel.SetActive(false);
					deleteAnchorPinDatas.Add(pinNumber, pinData);
				}
				else
				{
					Destroy(pinData.stlModel);
					Destroy(pinData.anchorPinMaterial);
					pinData = null;
				}

				anchorPinDatas.Remove(pinNumber);
			}
		}

		// 2023-09-14 Anchor Pin Value Change Function
		public void ChangeAnchorPin(int pinNumber, int pinType, System.Action<bool> onNext)
		{
			ProjectAnchorPinData pinData = null;
			// An unknown pin reports false through onNext and changes nothing.
			if(!anchorPinDatas.TryGetValue(pinNumber, out pinData))
			{
				onNext?.Invoke(false);
				return;
			}
			pinData.isChanged = true; // 수정 표시
			pinData.currentPinType = pinType;
			// The pin's type is changed and its model rebuilt to match; the original type stays in
			// originPinType for the reset methods.
			STLMgrInstance.CreateAnchorPinModel(pinData, onNext);
		}
		#endregion
	}
}
