/*
 * Drives the panel where the user picks an implant for the tooth selected in
 * UIControl_ImplantSelect, using five linked lists: manufacturer, product, implant detail,
 * abutment base type and abutment subtype. When the panel is shown, the selection is seeded from
 * the tooth's stored project implant data or from the first catalog entries in FileManager. All
 * five lists are then built top-down and a preview model is loaded under the preview panel. Each
 * toggle handler changes one level, resets the levels below it, rebuilds only the downstream lists
 * and starts a new preview load. LateUpdate swings the preview back and forth, and the OK button
 * hands the final selection to SurgeryControl.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using SysaTix.Core.Files;
using SysaTix.Core.Defines;
using SysaTix.Core.Sound;

namespace SysaTix.Content.Project.UI
{
    /// <summary>
    /// Initialize fetches UIControl and UIControl_ImplantSelect with GetComponent, so both must sit
    /// on the same GameObject as this component.
    /// </summary>
    public class UIControl_ImplantChange : MonoBehaviour
    {
        /// <summary>
        /// These are filled only by Initialize and stay null until then, so Initialize must run
        /// before the menu is shown or any event fires.
        /// </summary>
        private SurgeryControl SurgeryCtrlInstance = null;
        private STLModelManager STLMgrInstance = null;
        private UIControl UICtrlMainInstance = null;
        private UIControl_ImplantSelect UICtrlImplantSelect = null;

        /// <summary>
        /// Holds the current selection as catalog code strings and integer abutment types. Zero is
        /// the reset value for both abutment levels.
        /// </summary>
        private string selectedManufacture = string.Empty;
        private string selectedProduct = string.Empty;
        private string selectedInformation = string.Empty;
        private int selectedBaseType = 0;
        private int selectedSubType = 0;

        /// <summary>
        /// The preview yaw swings between -30 and +30 degrees around Y.
        /// </summary>
        readonly private float RotateHalfRange = 30.0f;
        /// <summary>
        /// This is false only while CreateImplantUIModel runs. It starts true so the first load is
        /// not blocked, and LateUpdate leaves the preview alone while it is false.
        /// </summary>
        private bool isUIModelLoadingDone = true;
        /// <summary>
        /// Preview-only implant record owned by this panel, with teethNumber 0.
        /// RemoveImplantUIModel destroys its model and materials.
        /// </summary>
        private ProjectImplantData implantUIModel = null;

        /// <summary>
        /// OnClickButtonEvent tells these apart by GameObject name, so the names must match the
        /// cases in its switch.
        /// </summary>
        [SerializeField] private Button[] buttons;                  // 좌, 우 버튼
        /// <summary>
        /// Each list row is a clone of this toggle. The handlers read the selection back from the
        /// toggle's GameObject name and treat it as the key passed to CreateScrollViewItem.
        /// </summary>
        [SerializeField] private Toggle prefabScrollViewItem;
        /// <summary>
        /// Group title row, used only in the abutment base type list.
        /// </summary>
        [SerializeField] private GameObject prefabScrollViewGroupItem;
        [SerializeField] private ScrollRect scrollImplantManufactures;     // 제조사
        [SerializeField] private ScrollRect scrollImplantProducts;         // 제품
        [SerializeField] private ScrollRect scrollImplantInfomations;      // 종류
        [SerializeField] private ScrollRect scrollImplantBaseType;      // 클라운 기준정보
        [SerializeField] private ScrollRect scrollImplantSubType;      // 클라운 세분화 정보
        [SerializeField] private GameObject panelImplantChange;         // 이 UI
        /// <summary>
        /// Parent transform under which STLModelManager places the preview model.
        /// </summary>
        [SerializeField] private Transform trPreviewPanel;


        /// <summary>
        /// value = (sin(0.2π·t) + 1) / 2 moves between 0 and 1 with a 10 s period. At t = 0 it is
        /// 0.5 (yaw 0), at t = 2.5 s it is 1 (+30°) and at t = 7.5 s it is 0 (-30°). Setting
        /// eulerAngles each frame replaces the whole rotation, so only yaw is ever applied.
        /// </summary>
        private void LateUpdate()
        {
            // Skips the swing while a model is being built or when no preview exists yet.
            if (isUIModelLoadingDone == false || implantUIModel == null || implantUIModel.stlModel == null)
                return;

            Vector3 rotateMinValue = new Vector3(0f, -RotateHalfRange, 0f);
            Vector3 rotateMaxValue = new Vector3(0f, RotateHalfRange, 0f);
            float value = (Mathf.Sin(Time.time * 0.1f * Mathf.PI * 2f) + 1f) / 2f;
            implantUIModel.stlModel.transform.eulerAngles = Vector3.Lerp(rotateMinValue, rotateMaxValue, value);
        }

        // UI 컨트롤 초기화
        public void Initialize()
        {
            // FindObjectOfType returns the first active instance in the scene, or null if there is
            // none. The panel starts hidden.
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            STLMgrInstance = FindObjectOfType<STLModelManager>();
            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlImplantSelect = GetComponent<UIControl_ImplantSelect>();

            panelImplantChange.SetActive(false);
        }

        // 임플란트 버튼 좌, 우 이벤트 처리 등록
        public void AddImplantChangeEvent()
        {
            for (int i = 0; i < buttons.Length; ++i)
            {
                // Each lambda gets its own copy of the button. A lambda that captured the loop
                // index would read its final value, buttons.Length, once the loop had ended.
                Button item = buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, (eventData) => 
                {
                    OnClickButtonEvent(item);
                });
            }
        }

        // 임플란트 버튼 좌, 우 이벤트 처리 삭제
        public void RemoveImplantChangeEvent()
        {
            for (int i = 0; i < buttons.Length; ++i)
            {
                Button item = buttons[i];
                // Null entries, such as unassigned or destroyed buttons, are skipped rather than
                // throwing.
                if (item != null)
                    EventTriggerEX.Remove(item.gameObject);
            }
        }

        /// <summary>
        /// On show, the list builders must run in this top-down order because each one reads the
        /// selections above it. On hide, all selections, the preview and the list rows are cleared.
        /// </summary>
        public void SetMenuVisible(bool isVisible)
        {
            if (isVisible)
            {
                int teethNum = UICtrlImplantSelect.GetSelectedTeethNum;
                // If the tooth already has a project implant, its codes and abutment types are
                // reused as the starting selection.
                if (FileManager.Instance.ProjImplantDatas.TryGetValue(teethNum, out var projImplantData))
                {
                    selectedManufacture = projImplantData.currentCompanyCode;
                    selectedProduct = projImplantData.currentBrandCode;
                    selectedInformation = projImplantData.currentImplantCode;
                    selectedBaseType = projImplantData.currentAbutmentBaseType; // 클라운 기준 정보
                    selectedSubType = projImplantData.currentAbutmentSubType;    // 클라운 세분화 정보
                }
                else
                {
                    // Falls back to the first catalog entries chained together: the first brand of
                    // the first company, then the first implant of that brand, with both abutment
                    // types at 0.
                    selectedManufacture = FileManager.Instance.GetFirstCompanyCodeOfImplantList();
                    selectedProduct = FileManager.Instance.GetFirstBrandCodeOfImplantList(selectedManufacture);
                    selectedInformation = FileManager.Instance.GetFirstImplantCodeOfImplantList(selectedManufacture, selectedProduct);
                    selectedBaseType = 0;   // 클라운 기준 정보
                    selectedSubType = 0;    // 클라운 세분화 정보
                }

                CreateImplantCompanyItems();
                CreateImplantBrandItems();
                CreateImplantInformationItems();
                CreateAbutmentBaseTypeItems();
                CreateAbutmentSubTypeItems();

                // The preview is loaded through the coroutine instead of directly, so it waits for
                // any build already in progress.
                StartCoroutine(NextModelLoading());
            }
            else
            {
                // Forcing the flag to true keeps a coroutine started on the next show from waiting
                // on a stale false.
                isUIModelLoadingDone = true;
                selectedManufacture = string.Empty;
                selectedProduct = string.Empty;
                selectedInformation = string.Empty;
                selectedBaseType = 0;
                selectedSubType = 0;

                // 임플란트 리소스 제거
                RemoveImplantUIModel();

                // 임플란트 리스트 아이템 제거
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantManufactures.content);
                // Every list is emptied so that reopening rebuilds the rows from scratch and no
                // duplicates are left behind.
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantProducts.content);
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantInfomations.content);
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantBaseType.content);
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantSubType.content);
            }

            // 이 패널 Visible State 설정
            panelImplantChange.SetActive(isVisible);
        }

        /// <summary>
        /// The do-while always waits at least 0.1 s, then polls every 0.1 s until no build is
        /// running. Each coroutine started ends in its own rebuild, using whatever the selection is
        /// at that moment.
        /// </summary>
        IEnumerator NextModelLoading()
        {
            // 모델 Loading 이 끝날때까지 Wait
            do
            {
                yield return new WaitForSeconds(0.1f);
            }
            while (isUIModelLoadingDone == false);
            CreateImplantUIModel();
        }

        // 임플란트 UI 모델 생성
        void CreateImplantUIModel()
        {
            // CreateImplantUIModel runs synchronously, so this guard only blocks re-entry while
            // the STLModelManager call is in progress.
            if (isUIModelLoadingDone)
            {
                isUIModelLoadingDone = false;

                // The old preview is destroyed before the new record replaces the reference,
                // otherwise its model and materials would no longer be reachable.
                RemoveImplantUIModel();

                implantUIModel = new ProjectImplantData();
                implantUIModel.teethNumber = 0;
                // Display names are looked up from the same codes that are stored below, so the
                // names and codes in the record match.
                implantUIModel.currentCompanyName = FileManager.Instance.GetImplantCompanyName(selectedManufacture);
                implantUIModel.currentBrandName = FileManager.Instance.GetImplantBrandName(selectedManufacture, selectedProduct);
                implantUIModel.currentImplantName = FileManager.Instance.GetImplantFileName(selectedManufacture, selectedProduct, selectedInformation);
                implantUIModel.currentCompanyCode = selectedManufacture;
                implantUIModel.currentBrandCode = selectedProduct;
                implantUIModel.currentImplantCode = selectedInformation;
                implantUIModel.currentAbutmentBaseType = selectedBaseType;  // 클라운 기준 정보
                implantUIModel.currentAbutmentSubType = selectedSubType;     // 클라운 세분화 정보
                // The abutment offset height depends on both the base type and the subtype, so it
                // is looked up again for every preview.
                implantUIModel.currentAbutmentOffsetHeight = FileManager.Instance.GetAbutmentSubTypeOffsetHeight(selectedBaseType, selectedSubType);
                implantUIModel.currentPosition = Vector3.zero;
                implantUIModel.currentRotation = Quaternion.identity;
                implantUIModel.currentRotateYaw = 0f;
                implantUIModel.currentYawKeyInput = 0f;
                implantUIModel.originPosition = Vector3.zero;
                implantUIModel.originRotation = Quaternion.identity;
                implantUIModel.isGeneratedByProject = true;

                // Builds the actual STL model from the implant code and parents it under the
                // preview panel.
                STLMgrInstance.CreateImplantUIModel(selectedInformation, implantUIModel, trPreviewPanel);

                isUIModelLoadingDone = true;
            }
        }

        void RemoveImplantUIModel()
        {
            if (implantUIModel != null)
            {
                if (implantUIModel.stlModel != null)
                {
                    // DestroyImmediate removes the objects at once rather than at the end of the
                    // frame. The materials are destroyed only when a model exists.
                    DestroyImmediate(implantUIModel.stlModel);
                    DestroyImmediate(implantUIModel.fixtureMaterial);
                    DestroyImmediate(implantUIModel.abutmentMaterial);
                }

                implantUIModel = null;
            }
        }

        // 임플란트 제조사 리스트에 아이템 등록
        void CreateImplantCompanyItems()
        {
            // The manufacturer list shows the whole catalog and has no filter. An empty or null
            // catalog leaves the list empty.
            List<ImplantCompanyData> implantInfos = FileManager.Instance.ImplantInfoList;
            if (implantInfos == null || implantInfos.Count <= 0)
                return;

            float scrollImplantManufacturesVerticalPosition = 0f;
            // Sorts the returned list in place by index so the rows appear in catalog order.
            implantInfos.Sort((x, y) => x.index.CompareTo(y.index));
            foreach (var implantInfo in implantInfos)
            {
                string keyName = implantInfo.code;
                string valueName = implantInfo.name;
                bool isSelected = string.Equals(selectedManufacture, keyName);
                var item = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollImplantManufactures.content, keyName, valueName, isSelected);
                var itemToggle = item.GetComponent<Toggle>();
                if (itemToggle != null)
                {
                    itemToggle.onValueChanged.AddListener((eventData) =>
                    {
                        OnChangeToggleCompany(itemToggle);
                    });
                }
                // Records the local Y of the selected row so the list can scroll to it. If no row
                // matches, the position stays 0.
                if (isSelected)
                {
                    scrollImplantManufacturesVerticalPosition = itemToggle.transform.localPosition.y;
                }
            }

            ScrollViewItemEX.SetVerticalScrollPosition(scrollImplantManufactures, scrollImplantManufacturesVerticalPosition);
        }

        // 임플란트 제품 리스트에 아이템 등록
        void CreateImplantBrandItems()
        {
            // Only brands of the selected manufacturer are listed, and the same sort, toggle
            // wiring and scroll-to-selection pattern as the manufacturer list is applied.
            List<ImplantBrandData> implantBrands = FileManager.Instance.GetImplantBrandDatasByCode(selectedManufacture);
            if (implantBrands == null || implantBrands.Count <= 0)
                return;

            float scrollImplantProductsVerticalPosition = 0f;
            implantBrands.Sort((x, y) => x.index.CompareTo(y.index));
            foreach (var implantBrand in implantBrands)
            {
                string keyName = implantBrand.code;
                string valueName = implantBrand.name;
                bool isSelected = string.Equals(selectedProduct, keyName);
                var item = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollImplantProducts.content, keyName, valueName, isSelected);
                var itemToggle = item.GetComponent<Toggle>();
                if (itemToggle != null)
                {
                    itemToggle.onValueChanged.AddListener((eventData) =>
                    {
                        OnChangeToggleBrand(itemToggle);
                    });
                }
                if (isSelected)
                {
                    scrollImplantProductsVerticalPosition = itemToggle.transform.localPosition.y;
                }
            }

            ScrollViewItemEX.SetVerticalScrollPosition(scrollImplantProducts, scrollImplantProductsVerticalPosition);
        }

        // 임플란트 정보 리스트에 아이템 등록
        void CreateImplantInformationItems()
        {
            // Lists the implant details of the selected brand, labelled by title and keyed by
            // code. If the brand cannot be found or has no details, the list stays empty.
            var fileMgr = FileManager.Instance;

            // 임플란트 브랜드 데이타 조회
            ImplantBrandData implantBrand = fileMgr.GetImplantBrandDataByCode(selectedManufacture, selectedProduct);
            if (implantBrand == null)
                return;

            // 임플란트 브랜드에 속한 임플란트 상세 리스트
            List<ImplantDetail> implantDetails = implantBrand.details;
            if (implantDetails == null || implantDetails.Count <= 0)
                return;

            string keyName = string.Empty;
            string valueName = string.Empty;
            float scrollImplantDetailsVerticalPosition = 0f;
            // Sorts the brand's details list in place by index.
            implantDetails.Sort((x, y) => x.index.CompareTo(y.index));
            foreach (var implantDetail in implantDetails)
            {
                keyName = implantDetail.code;
                valueName = implantDetail.title;
                bool isSelected = string.Equals(selectedInformation, keyName);
                var item = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollImplantInfomations.content, keyName, valueName, isSelected);
                var itemToggle = item.GetComponent<Toggle>();
                if (itemToggle != null)
                {
                    itemToggle.onValueChanged.AddListener((eventData) =>
                    {
                        OnChangeToggleInformation(itemToggle);
                    });
                }
                if (isSelected)
                {
                    scrollImplantDetailsVerticalPosition = itemToggle.transform.localPosition.y;
                }
            }

            ScrollViewItemEX.SetVerticalScrollPosition(scrollImplantInfomations, scrollImplantDetailsVerticalPosition);
        }

        // 임플란트 클라운 기준 정보 리스트에 아이템 등록
        void CreateAbutmentBaseTypeItems()
        {
            var fileMgr = FileManager.Instance;

            // 어벗츠 리스트 조회
            var implantAbutmentList = fileMgr.AbutmentBaseList;
            if (implantAbutmentList == null || implantAbutmentList.Count <= 0)
                return;

            // 클라운 기준 정보 세팅
            float scrollImplantBaseTypeVerticalPosition = 0f;
            // Groups the abutment base entries first by classification and then by integer type.
            // Dictionary.Add throws if the same type appears twice within one classification.
            Dictionary<string, Dictionary<int, AbutmentBaseData>> dicAbutmentBase = new Dictionary<string, Dictionary<int, AbutmentBaseData>>();
            foreach (var abutmentItem in implantAbutmentList)
            {
                var key = abutmentItem.classification;
                if (dicAbutmentBase.TryGetValue(key, out var abutmentBaseItem))
                {
                    abutmentBaseItem.Add(abutmentItem.type, abutmentItem);
                }
                else
                {
                    var newTable = new Dictionary<int, AbutmentBaseData>();
                    newTable.Add(abutmentItem.type, abutmentItem);
                    dicAbutmentBase.Add(key, newTable);
                }
            }

            // 출력
            bool isCreateGroupObject = false;
            GameObject groupObject = null;
            // Groups are not sorted here; only the rows inside each group are sorted, by index.
            foreach (var dicItemGroup in dicAbutmentBase)
            {
                var sortBaseGroupItems = dicItemGroup.Value.ToList();
                sortBaseGroupItems.Sort((x, y) => x.Value.index.CompareTo(y.Value.index));

                // Resets per group so every classification can get its own title row.
                isCreateGroupObject = false;
                groupObject = null;

                // 클라운 기준 정보 세분화 타입 리스트 생성
                foreach (var item in sortBaseGroupItems)
                {
                    int baseType = item.Key;
                    AbutmentBaseData baseData = item.Value;
                    bool isSelected = (selectedBaseType == baseType);

                    // 클라운 기준 정보 필터링 처리
                    if (fileMgr.IsShowAbutmentList(baseData.type, selectedManufacture, selectedProduct) == false)
                        continue;

                    if (false == isCreateGroupObject)
                    {
                        // 기준 정보 그룹 타이틀 생성
                        groupObject = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewGroupItem, scrollImplantBaseType.content, dicItemGroup.Key, dicItemGroup.Key, false);
                        isCreateGroupObject = true;
                    }

                    var cloneItem = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollImplantBaseType.content, baseType.ToString(), baseData.typeName, isSelected);
                    var cloneItemToggle = cloneItem.GetComponent<Toggle>();
                    if (cloneItemToggle != null)
                    {
                        cloneItemToggle.onValueChanged.AddListener((eventData) =>
                        {
                            OnChangeToggleBaseType(cloneItemToggle);
                        });
                    }
                    // If the distance from the group title to the selected row is less than the
                    // scroll rect's sizeDelta.y, the list scrolls to the title so both show. With
                    // a height of 300 and a distance of 120, for example, it scrolls to the title;
                    // with a distance of 400 it scrolls to the row itself.
                    if (isSelected)
                    {
                        RectTransform scrollImplantBaseTypeRectTransform = scrollImplantBaseType.GetComponent<RectTransform>();
                        float height = Mathf.Abs(groupObject.transform.localPosition.y - cloneItemToggle.transform.localPosition.y);
                        scrollImplantBaseTypeVerticalPosition = scrollImplantBaseTypeRectTransform.sizeDelta.y <= height ?
                            cloneItemToggle.transform.localPosition.y : groupObject.transform.localPosition.y;
                    }
                }
            }
            dicAbutmentBase.Clear();

            ScrollViewItemEX.SetVerticalScrollPosition(scrollImplantBaseType, scrollImplantBaseTypeVerticalPosition);
        }

        // 임플란트 클라운 세분화 타입 리스트 생성
        void CreateAbutmentSubTypeItems()
        {
            // 클라운 기준 정보 데이터 조회
            AbutmentBaseData implantAbutmentBase = FileManager.Instance.GetAbutmentBaseData(selectedBaseType);
            if (implantAbutmentBase == null)
                return;

            var implantAbutmentSubTypes = implantAbutmentBase.subtypes;
            if (implantAbutmentSubTypes == null || implantAbutmentSubTypes.Count <= 0)
                return;

            // 클라운 세분화 정보 세팅
            AbutmentSubTypeData subTypeData;
            float scrollImplantSubTypeVerticalPosition = 0f;
            // ToList copies the subtypes, so sorting by index does not reorder the stored
            // collection.
            var sortSubTypeItems = implantAbutmentSubTypes.ToList();
            sortSubTypeItems.Sort((x, y) => x.index.CompareTo(y.index));
            foreach (var item in sortSubTypeItems)
            {
                int subType = item.type;
                subTypeData = item;
                // The rows are keyed by subtype number; after a reset the row whose type is 0 is
                // the one shown as selected.
                bool isSelected = (selectedSubType == subType);
                var cloneItem = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollImplantSubType.content, subType.ToString(), subTypeData.typeName, isSelected);
                var cloneItemToggle = cloneItem.GetComponent<Toggle>();
                if (cloneItemToggle != null)
                {
                    cloneItemToggle.onValueChanged.AddListener((eventData) =>
                    {
                        OnChangeToggleSubType(cloneItemToggle);
                    });
                }
                if (isSelected)
                {
                    scrollImplantSubTypeVerticalPosition = cloneItemToggle.transform.localPosition.y;
                }
            }

            ScrollViewItemEX.SetVerticalScrollPosition(scrollImplantSubType, scrollImplantSubTypeVerticalPosition);
        }

        // 임플란트 버튼(좌, 우) 클릭 이벤트 처리
        void OnClickButtonEvent(Button item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            SoundManager.Instance.PlayOneShotClick();

            // Buttons are told apart by GameObject name. A name that matches neither case only
            // plays the click sound.
            switch (item.name)
            {
                case "btnImplantChangeOk":
                    {
                        int teethNum = UICtrlImplantSelect.GetSelectedTeethNum;
                        // Commits the current selection for the selected tooth, then refreshes the
                        // info text, marks the tooth as changed and closes the panel through the
                        // main UI state.
                        SurgeryCtrlInstance.ChangeImplant(teethNum, selectedManufacture, selectedProduct, selectedInformation, selectedBaseType, selectedSubType);
                        UICtrlMainInstance.ChangeInformationText();                     // 변경된 임플란트 정보 갱신
                        UICtrlImplantSelect.SetChangeMarkOfImplant(teethNum, true);     // 치아번호 임플란트 변경 마크 표시
                        UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);  // 이 패널 닫음
                    }
                    break;

                case "btnImplantChangeClose":
                    {
                        UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);  // 이 패널 닫음
                    }
                    break;
            }
        }

        // 임플란트 제조사 클릭 이벤트 처리
        void OnChangeToggleCompany(Toggle item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            // onValueChanged also fires for a toggle that turns off, so only the toggle that turns
            // on is handled.
            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                // A new manufacturer invalidates everything below it, so product and implant jump
                // to that manufacturer's first entries and both abutment types reset to 0.
                selectedManufacture = item.name;
                selectedProduct = FileManager.Instance.GetFirstBrandCodeOfImplantList(selectedManufacture);
                selectedInformation = FileManager.Instance.GetFirstImplantCodeOfImplantList(selectedManufacture, selectedProduct);
                selectedBaseType = 0;   // 클라운 기준 정보
                selectedSubType = 0;    // 클라운 세분화 정보

                // Each downstream list is cleared and then rebuilt, in top-down order, because
                // each builder reads the selections above it.
                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantProducts.content);
                CreateImplantBrandItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantInfomations.content);
                CreateImplantInformationItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantBaseType.content);
                CreateAbutmentBaseTypeItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantSubType.content);
                CreateAbutmentSubTypeItems();

                StartCoroutine(NextModelLoading());
            }
        }

        // 임플란트 브랜드 클릭 이벤트 처리
        void OnChangeToggleBrand(Toggle item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                // A new product moves to that product's first implant. The abutment base type and
                // subtype are kept unless FileManager hides the current base type for the new
                // manufacturer and product, in which case both reset to 0.
                selectedProduct = item.name;
                selectedInformation = FileManager.Instance.GetFirstImplantCodeOfImplantList(selectedManufacture, selectedProduct);
                if (FileManager.Instance.IsShowAbutmentList(selectedBaseType, selectedManufacture, selectedProduct) == false)
                {
                    selectedBaseType = 0;   // 클라운 기준 정보
                    selectedSubType = 0;    // 클라운 세분화 정보
                }

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantInfomations.content);
                CreateImplantInformationItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantBaseType.content);
                CreateAbutmentBaseTypeItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantSubType.content);
                CreateAbutmentSubTypeItems();

                StartCoroutine(NextModelLoading());
            }
        }

        // 임플란트 상세 정보 클릭 이벤트 처리
        void OnChangeToggleInformation(Toggle item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                // Changing the implant detail keeps both abutment types but rebuilds their lists
                // and reloads the preview.
                selectedInformation = item.name;

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantBaseType.content);
                CreateAbutmentBaseTypeItems();

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantSubType.content);
                CreateAbutmentSubTypeItems();

                StartCoroutine(NextModelLoading());
            }
        }

        // 클라운 기준 정보 클릭 이벤트 처리
        void OnChangeToggleBaseType(Toggle item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                // The base type is parsed from the row's GameObject name. The subtype resets to 0
                // because subtypes belong to a base type, so only the subtype list is rebuilt.
                selectedBaseType = ConvertUnitEX.IntParse(item.name);
                selectedSubType = 0;

                ScrollViewItemEX.RemoveScrollViewItem(scrollImplantSubType.content);
                CreateAbutmentSubTypeItems();

                StartCoroutine(NextModelLoading());
            }
        }

        // 클라운 세분화 정보 클릭 이벤트 처리
        void OnChangeToggleSubType(Toggle item)
        {
            // Preview 상에서 UI 가 Loading 중이면 처리를 하지 않음
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                // The subtype is the last level, so no list needs rebuilding, only the preview
                // model.
                selectedSubType = ConvertUnitEX.IntParse(item.name);

                StartCoroutine(NextModelLoading());
            }
        }
    }
}
