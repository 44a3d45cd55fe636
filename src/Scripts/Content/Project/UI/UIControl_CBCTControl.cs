/*
 * Runs the CBCT image panel: three sliders pass their raw values to ShaderControl and show each
 * value as a percentage of its range, a reset button sets them to zero, and a toggle hides or
 * shows the CT section lines together with the adjust arrows. Initialize caches the scene and
 * sibling components and must precede AddCBCTControlEvent, which RemoveCBCTControlEvent undoes.
 * Other panels can force the lines on through SetVisibleSectionLines, which runs the same toggle
 * handler, and IsHideSectionLine reports the state that handler last applied.
 */
using SysaTix.Core.Defines;
using SysaTix.Core.Sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_CBCTControl : MonoBehaviour
    {
        #region HIDE_PARAM
        private UIControl UICtrlMainInstance;
        private UIControl_AdjustArrowControl UICtrlAdjustArrow;

        private CTSectionManager CTMgrInstance;
        private ShaderControl ShaderCtrlInstance;
        #endregion

        #region SERIALIZE_PROPERTY

        [SerializeField]
        private Slider sliderBrightness;
        [SerializeField]
        private Slider sliderContrast;
        [SerializeField]
        private Slider sliderSharpness;

        [SerializeField]
        private Text textBrightnessPercentage;
        [SerializeField]
        private Text textContrastPercentage;
        [SerializeField]
        private Text textSharpnessPercentage;

        [SerializeField]
        private Button[] buttons;
        [SerializeField]
        private Toggle toggleHideSectionLine;
        #endregion

        [SerializeField]
        private GameObject panelCBCTControl;

        #region GET_PROPERTY
        /// <summary>
        /// Updated only inside OnClickToggleEvent, so it keeps its old value when the toggle
        /// changes before loading is done.
        /// </summary>
        public bool IsHideSectionLine { get; private set; }
        #endregion


        /// <summary>
        /// Resets IsHideSectionLine to false but leaves the toggle itself untouched.
        /// </summary>
        public void Initialize()
        {
            CTMgrInstance = FindObjectOfType<CTSectionManager>();
            ShaderCtrlInstance = FindObjectOfType<ShaderControl>();

            UICtrlMainInstance = GetComponent<UIControl>();
            UICtrlAdjustArrow = GetComponent<UIControl_AdjustArrowControl>();

            IsHideSectionLine = false;
        }

        public void AddCBCTControlEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                EventTriggerEX.Add(item.gameObject, EventTriggerType.PointerClick, (eventData) => OnClickButtonEvent(item));
            }

            // Each handler is passed the control itself and ignores the value argument.
            toggleHideSectionLine.onValueChanged.AddListener((eventData) => OnClickToggleEvent(toggleHideSectionLine));

            sliderBrightness.onValueChanged.AddListener((eventData) => OnChangeSliderEvent(sliderBrightness));
            sliderContrast.onValueChanged.AddListener((eventData) => OnChangeSliderEvent(sliderContrast));
            sliderSharpness.onValueChanged.AddListener((eventData) => OnChangeSliderEvent(sliderSharpness));
        }

        public void RemoveCBCTControlEvent()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button item = buttons[i];
                if(item != null)
                {
                    EventTriggerEX.Remove(item.gameObject);
                }
            }

            // RemoveAllListeners also drops any other runtime listeners on these controls.
            toggleHideSectionLine.onValueChanged.RemoveAllListeners();

            sliderBrightness.onValueChanged.RemoveAllListeners();
            sliderContrast.onValueChanged.RemoveAllListeners();
            sliderSharpness.onValueChanged.RemoveAllListeners();
        }

        public void SetMenuVisible(bool isVisible)
        {
            panelCBCTControl.SetActive(isVisible);
        }

        /// <summary>
        /// The direct call applies the lines and arrows even when isOn already had this value,
        /// since the toggle raises no onValueChanged in that case.
        /// </summary>
        public void SetVisibleSectionLines(bool isVisible)
        {
            toggleHideSectionLine.isOn = !isVisible;
            OnClickToggleEvent(toggleHideSectionLine);
        }

        private void OnClickButtonEvent(Button btnObject)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();

            switch (btnObject.name)
            {
                // Setting each value raises the slider's onValueChanged when the value actually
                // changes, so the shader and labels update through OnChangeSliderEvent; Slider
                // clamps 0 into its range.
                case "btnCBCTReset":
                    {
                        sliderBrightness.value = 0.0f;
                        sliderContrast.value = 0.0f;
                        sliderSharpness.value = 0.0f;
                    }
                    break;
            }
        }

        private void OnClickToggleEvent(Toggle item)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            SoundManager.Instance.PlayOneShotClick();

            if (string.Equals(item.name, "toggleHideSectionLine"))
            {
                IsHideSectionLine = item.isOn;

                // Section lines in all three views follow the toggle, and so do the top and side
                // arrows; the front arrow is shown only while an implant is the selected object.
                CTMgrInstance.SetCTSectionLinesActive(ViewKind.TOP, !item.isOn);
                CTMgrInstance.SetCTSectionLinesActive(ViewKind.SIDE, !item.isOn);
                CTMgrInstance.SetCTSectionLinesActive(ViewKind.FRONT, !item.isOn);

                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.TOP, !item.isOn);
                UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.SIDE, !item.isOn);

                if (UICtrlMainInstance.GetCurrentObjectType == SelectedObjectType.IMPLANT)
                {
                    UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, !item.isOn);
                }
                else
                {
                    UICtrlAdjustArrow.SetAdjustArrowVisible(ViewKind.FRONT, false);
                }

                // The side arrow's flip is synced with the side CT flip whenever the lines are
                // shown again.
                if (item.isOn == false)
                {
                    UICtrlAdjustArrow.SetAdjustArrowSideViewFlip(CTMgrInstance.IsSideCTFlip);
                }
            }
        }

        private void OnChangeSliderEvent(Slider slider)
        {
            if (UICtrlMainInstance.LoadingDone == false)
            {
                return;
            }

            // The label is the slider's position within its range, truncated. For example, with
            // min -1 and max 1 a value of 0.5 gives 1.5 / 2 = 0.75, shown as "75%".
            float range = slider.maxValue - slider.minValue;

            int percentage = (int)(((slider.value - slider.minValue) / range) * 100);
            string text = string.Format("{0}%", percentage.ToString());

            switch (slider.name)
            {
                case "sliderBrightness":
                    {
                        // The shader receives the raw slider value, not the percentage shown in
                        // the label.
                        ShaderCtrlInstance.ChangeBrightness(slider.value);
                        textBrightnessPercentage.text = text;
                    }
                    break;

                case "sliderContrast":
                    {
                        ShaderCtrlInstance.ChangeContrast(slider.value);
                        textContrastPercentage.text = text;
                    }
                    break;

                case "sliderSharpness":
                    {
                        ShaderCtrlInstance.ChangeSharpness(slider.value);
                        textSharpnessPercentage.text = text;
                    }
                    break;
            }
        }
    }
}
