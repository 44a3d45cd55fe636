/*
 * Runs the panel that changes the type of the anchor pin selected in UIControl_AnchorPinSelect.
 * Opening it reads that pin's current type from FileManager.Instance.ProjAnchorPinDatas and fills
 * a scroll list with one toggle per known pin type. It also loads a preview model of the chosen
 * type under trPreviewPanel. Turning a toggle on selects its type and reloads the preview. OK
 * applies the type through SurgeryControl.ChangeAnchorPin and marks the pin as changed, and both
 * OK and Close leave the panel by setting the low-level menu state to NONE. The
 * isUIModelLoadingDone flag makes preview rebuilds take turns.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sound;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_AnchorPinChange : MonoBehaviour
    {
        private SurgeryControl SurgeryCtrlInstance;
        private STLModelManager STLMgrInstance;
        private UIControl UICtrlMainInstance;
        private UIControl_AnchorPinSelect UICtrlAnchorPinSelect;

        /// <summary>
        /// Pin type currently chosen in the list; set from the pin's saved type on open and from
        /// the toggle name on selection.
        /// </summary>
        private int selectedTypeSelection = 0;

        /// <summary>
        /// Data for the preview pin only: number 0, zero position and identity rotation. Its
        /// stlModel and material are destroyed by RemoveAnchorPinUIModel.
        /// </summary>
        private ProjectAnchorPinData anchorPinUIModel = null;
        /// <summary>
        /// True while no preview build is running; NextModelLoading polls it before building.
        /// </summary>
        private bool isUIModelLoadingDone = true;

        [SerializeField]
        private Button[] buttons;
        [SerializeField]
        private Toggle prefabScrollViewItem;
        [SerializeField]
        private ScrollRect scrollAnchorPinTypeSelections;
        [SerializeField]
        private GameObject panelAnchorPinChange;
        [SerializeField]
        private Transform trPreviewPanel;

        public void Initialize()
        {
            SurgeryCtrlInstance = FindObjectOfType<SurgeryControl>();
            STLMgrInstance = FindObjectOfType<STLModelManager>();
            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlAnchorPinSelect = GetComponent<UIControl_AnchorPinSelect>();

            panelAnchorPinChange.SetActive(false);
        }

        public void AddAnchorPinChangeEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick,
                    (_) => OnClickButtonEvent(item));
            }
        }

        public void RemoveAnchorPinChangeEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                if (item == null)
                    continue;

                EventTriggerEX.Remove(item.gameObject);
            }
        }

        /// <summary>
        /// Opening seeds the selection, builds the list and schedules the preview. Closing resets
        /// the flag and selection, destroys the preview and removes the list items.
        /// </summary>
        public void SetMenuVisible(bool isVisible)
        {
            if (isVisible)
            {
                int nSelectedPinNum = UICtrlAnchorPinSelect.GetSelectedPinNum;

                ProjectAnchorPinData originAnchorPin = null;

                // A pin number with no saved data falls back to type 0.
                if (FileManager.Instance.ProjAnchorPinDatas.TryGetValue(nSelectedPinNum, out originAnchorPin))
                {
                    selectedTypeSelection = originAnchorPin.currentPinType;
                }
                else
                {
                    selectedTypeSelection = 0;
                }

                CreateAnchorPinTypeSelectionItems();

                StartCoroutine(NextModelLoading());
            }
            else
            {
                isUIModelLoadingDone = true;
                selectedTypeSelection = 0;
                RemoveAnchorPinUIModel();

                ScrollViewItemEX.RemoveScrollViewItem(scrollAnchorPinTypeSelections.content);
            }

            panelAnchorPinChange.SetActive(isVisible);
        }

        /// <summary>
        /// The do-while waits at least 0.1 s even when no build is running, then polls every 0.1 s.
        /// Each started coroutine rebuilds the preview once, using whatever type is selected when
        /// it resumes.
        /// </summary>
        private IEnumerator NextModelLoading()
        {
            do
            {
                yield return new WaitForSeconds(0.1f);
            } while (isUIModelLoadingDone == false);

            CreateAnchorPinUIModel();
        }

        /// <summary>
        /// Only builds when no other build is in progress. It clears the flag, drops the previous
        /// preview, then has STLModelManager create the model keyed by the type number as a string.
        /// </summary>
        private void CreateAnchorPinUIModel()
        {
            if (isUIModelLoadingDone)
            {
                isUIModelLoadingDone = false;

                RemoveAnchorPinUIModel();

                anchorPinUIModel = new ProjectAnchorPinData();
                anchorPinUIModel.pinNumber = 0;
                anchorPinUIModel.originPinType = selectedTypeSelection;
                anchorPinUIModel.currentPinType = selectedTypeSelection;
                anchorPinUIModel.originPosition = Vector3.zero;
                anchorPinUIModel.currentPosition = Vector3.zero;
                anchorPinUIModel.originRotation = Quaternion.identity;
                anchorPinUIModel.currentRotation = Quaternion.identity;
                anchorPinUIModel.isGeneratedByProject = true;

                STLMgrInstance.CreateAnchorPinUIModel(selectedTypeSelection.ToString(), anchorPinUIModel, trPreviewPanel);

                isUIModelLoadingDone = true;
            }
        }

        private void RemoveAnchorPinUIModel()
        {
            // Nothing to remove before the first preview or after closing.
            if (anchorPinUIModel == null)
                return;

            if (anchorPinUIModel.stlModel != null)
            {
                DestroyImmediate(anchorPinUIModel.stlModel);
                DestroyImmediate(anchorPinUIModel.anchorPinMaterial);
            }

            anchorPinUIModel = null;
        }

        /// <summary>
        /// Builds one toggle per entry of AnchorPinInfoList, titled from the model pack found by
        /// the entry's fileName, or empty if none is found. OnChangeToggleTypeSelection parses the
        /// type from the toggle's name, so items are created with the pin type string.
        /// </summary>
        private void CreateAnchorPinTypeSelectionItems()
        {
            var models = FileManager.Instance.AnchorPinModelList;
            var pinList = FileManager.Instance.AnchorPinInfoList;

            // With no pin info the list stays empty and the scroll position is not touched.
            if (pinList == null || pinList.Count <= 0)
                return;

            float fScrollPositionY = 0;
            ModelPackHeader modelPack = null;

            foreach (var pin in pinList)
            {
                int nPinType = pin.type;
                bool isSelected = (selectedTypeSelection == nPinType);

                ModelPackHeader modelInfo = (models != null && models.TryGetValue(pin.fileName, out modelPack)) ? modelPack : null;

                var strTitle = modelInfo == null ? string.Empty : modelInfo.title;

                var newItem = ScrollViewItemEX.CreateScrollViewItem(prefabScrollViewItem.gameObject, scrollAnchorPinTypeSelections.content, nPinType.ToString(), strTitle, isSelected);
                var comp = newItem.GetComponent<Toggle>();
                if (comp != null)
                    comp.onValueChanged.AddListener((eventData) => OnChangeToggleTypeSelection(comp));

                // The selected item's local Y becomes the scroll target; if no item matches, the
                // list scrolls to 0.
                if (isSelected)
                {
                    fScrollPositionY = comp.transform.localPosition.y;
                }
            }

            ScrollViewItemEX.SetVerticalScrollPosition(scrollAnchorPinTypeSelections, fScrollPositionY);
        }

        void OnClickButtonEvent(Button item)
        {
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            SoundManager.Instance.PlayOneShotClick();

            // Exact name match; any other button name only plays the click sound.
            switch (item.name)
            {
                case "btnAnchorPinChangeOk":
                    {
                        int nSelectedPinNum = UICtrlAnchorPinSelect.GetSelectedPinNum;

                        // Applies the type to the real pin, then refreshes the information text,
                        // flags the pin as changed and closes the panel.
                        SurgeryCtrlInstance.ChangeAnchorPin(nSelectedPinNum, selectedTypeSelection);
                        UICtrlMainInstance.ChangeInformationText();
                        UICtrlAnchorPinSelect.SetChangeMarkOfAnchorPin(nSelectedPinNum, true);

                        UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);
                        return;
                    }
                case "btnAnchorPinChangeClose":
                    {
                        UICtrlMainInstance.SetLowLevelMenuState(UILowLevelState.NONE);
                        return;
                    }
            }
        }

        /// <summary>
        /// Reacts only to a toggle turning on, so the matching turn-off of the previously selected
        /// toggle does not trigger a second reload.
        /// </summary>
        void OnChangeToggleTypeSelection(Toggle item)
        {
            if (UICtrlMainInstance.LoadingDone == false)
                return;

            if (item.isOn)
            {
                SoundManager.Instance.PlayOneShotClick();

                selectedTypeSelection = ConvertUnitEX.IntParse(item.name);

                StartCoroutine(NextModelLoading());
            }
        }
    }
}
