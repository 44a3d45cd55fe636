/*
 * Drives the transparency panel for the cast, waxup and antagonist models. Sliders and a waxup
 * dropdown forward their values to the scene's ShaderControl and show each value as a percentage.
 * Initialize must run first so the shader and UIControl references exist, and handlers do nothing
 * until UIControl reports LoadingDone. The dropdown is filled from FileManager's waxup data, with
 * index 0 standing for all waxups.
 */
using UnityEngine;
using UnityEngine.UI;
using SysaTix.Core.Files;

namespace SysaTix.Content.Project.UI
{
    public class UIControl_STLControl : MonoBehaviour
    {
        private UIControl UICtrlMainInstance;
        private ShaderControl ShaderCtrlInstance;

        [SerializeField]
        private Slider sliderCastAlpha;

        [SerializeField]
        private Slider sliderWaxupAlpha;

        [SerializeField]
        private Slider sliderAntagonistAlpha;

        [SerializeField]
        private Text textCastAlphaPercentage;

        [SerializeField]
        private Text textWaxupAlphaPercentage;

        [SerializeField]
        private Text textAntagonistAlphaPercentage;

        [SerializeField]
        private Dropdown dropWaxupList;

        [SerializeField]
        private GameObject panelSTLControl;

        /// <summary>
        /// UIControl must sit on this same GameObject; a missing one leaves the handlers failing on
        /// a null reference.
        /// </summary>
        public void Initialize()
        {
            ShaderCtrlInstance = GameObject.FindObjectOfType<ShaderControl>();
            UICtrlMainInstance = GetComponent<UIControl>();
        }

        public void InitializeWaxupList()
        {
            dropWaxupList.options.Clear();

            FileManager instance = FileManager.Instance;
            var projWaxupDatas = instance.ProjWaxupDatas;

            // The combined entry is only added for two or more waxups, so index 0 is either "All
            // Waxup" or the single waxup, and both cases route to the whole-waxup shader calls.
            if (2 <= projWaxupDatas.Count)
            {
                dropWaxupList.options.Add(new Dropdown.OptionData("All Waxup"));
            }

            foreach (var item in projWaxupDatas)
            {
                dropWaxupList.options.Add(new Dropdown.OptionData(item.Key));
            }

            dropWaxupList.RefreshShownValue();
        }

        /// <summary>
        /// Each call adds another set of listeners, so pair it with RemoveSTLControlEvent to avoid
        /// duplicate handling.
        /// </summary>
        public void AddSTLControlEvent()
        {
            sliderCastAlpha.onValueChanged.AddListener((eventData) => { OnChangeSliderEvent(sliderCastAlpha); });
            sliderWaxupAlpha.onValueChanged.AddListener((eventData) => { OnChangeSliderEvent(sliderWaxupAlpha); });
            sliderAntagonistAlpha.onValueChanged.AddListener((eventData) => { OnChangeSliderEvent(sliderAntagonistAlpha); });

            dropWaxupList.onValueChanged.AddListener((eventData) => { OnChangeDropdownEvent(dropWaxupList); });
        }

        public void RemoveSTLControlEvent()
        {
            sliderCastAlpha.onValueChanged.RemoveAllListeners();
            sliderWaxupAlpha.onValueChanged.RemoveAllListeners();
            sliderAntagonistAlpha.onValueChanged.RemoveAllListeners();

            dropWaxupList.onValueChanged.RemoveAllListeners();
        }

        public void SetMenuVisible(bool isVisible)
        {
            panelSTLControl.SetActive(isVisible);

            // The list is built lazily, only while it is empty; later waxup changes need an
            // explicit InitializeWaxupList call.
            if (0 < dropWaxupList.options.Count)
                return;

            InitializeWaxupList();
        }

        private void OnChangeSliderEvent(Slider slider)
        {
            if (!UICtrlMainInstance.LoadingDone)
                return;

            // Maps the value into 0–100 and truncates it, for example min 0, max 1, value 0.456
            // gives 45%.
            float range = slider.maxValue - slider.minValue;
            int percentage = (int)((slider.value - slider.minValue) / range * 100);

            string percentageStr = $"{percentage.ToString()}%";

            // Dispatches on the slider GameObject's name, so these strings must match the scene
            // object names.
            switch (slider.name)
            {
                case "sliderCastAlpha":
                    ShaderCtrlInstance.ChangeCastAlpha(slider.value);
                    textCastAlphaPercentage.text = percentageStr;

                    break;

                case "sliderWaxupAlpha":
                    if (dropWaxupList.value == 0)
                    {
                        ShaderCtrlInstance.ChangeWaxupAlpha(slider.value);
                        textWaxupAlphaPercentage.text = percentageStr;
                    }
                    else
                    {
                        ShaderCtrlInstance.ChangeWaxupAlpha(dropWaxupList.options[dropWaxupList.value].text, slider.value);
                        textWaxupAlphaPercentage.text = percentageStr;
                    }

                    break;

                case "sliderAntagonistAlpha":
                    ShaderCtrlInstance.ChangeAntagonistAlpha(slider.value);
                    textAntagonistAlphaPercentage.text = percentageStr;

                    break;
            }
        }

        private void OnChangeDropdownEvent(Dropdown item)
        {
            if (!UICtrlMainInstance.LoadingDone)
                return;

            // Reads the stored alpha back into the slider. A changed value fires the slider
            // listener, which pushes it to the shader again for the current selection.
            if (item.value == 0)
            {
                sliderWaxupAlpha.value = ShaderCtrlInstance.GetWaxupAlpha();
            }
            else
            {
                sliderWaxupAlpha.value = ShaderCtrlInstance.GetWaxupAlpha(item.options[item.value].text);
            }

            // Recomputed here because an unchanged slider value fires no event, which would leave
            // the label stale.
            float range = sliderWaxupAlpha.maxValue - sliderWaxupAlpha.minValue;
            int percentage = (int)((sliderWaxupAlpha.value - sliderWaxupAlpha.minValue) / range * 100);

            textWaxupAlphaPercentage.text = $"{percentage.ToString()}%";
        }
    }
}
