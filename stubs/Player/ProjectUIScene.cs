// The ProjectUI scene's builder (see Scenes.cs).
using System.Collections.Generic;
using System.Linq;
using SysaTix.Content.Project.UI;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Player
{
    public static partial class Scenes
    {
        private static void ProjectUI()
        {
            GameObject go = Root("ProjectUI");
            var ui = go.AddComponent<UIControl>();
            var implantSelect = go.AddComponent<UIControl_ImplantSelect>();
            var pinSelect = go.AddComponent<UIControl_AnchorPinSelect>();
            var cbct = go.AddComponent<UIControl_CBCTControl>();
            var stl = go.AddComponent<UIControl_STLControl>();
            var filter = go.AddComponent<UIControl_FilterControl>();
            var measure = go.AddComponent<UIControl_MeasureControl>();
            var confirm = go.AddComponent<UIControl_OrderConfirm>();
            var request = go.AddComponent<UIControl_OrderRequest>();
            var bar = go.AddComponent<UIControl_ControlBar>();
            var implantChange = go.AddComponent<UIControl_ImplantChange>();
            var pinChange = go.AddComponent<UIControl_AnchorPinChange>();
            var note = go.AddComponent<UIControl_NoteControl>();
            var service = go.AddComponent<UIControl_ServiceControl>();
            var arrows = go.AddComponent<UIControl_AdjustArrowControl>();
            GameObject prefabs = Child(go, "prefabs");
            prefabs.SetActive(false);

            // main menu, views and model presets
            GameObject menu = Child(go, "panelMainMenu");
            var menuGroup = menu.AddComponent<ToggleGroup>();
            menuGroup.allowSwitchOff = true;
            Set(ui, "mainMenuButtons", new[] { UiButton(menu, "btnCameraReset"), UiButton(menu, "btnOption"), UiButton(menu, "btnExit", 30011), UiButton(menu, "btnMinimize"), UiButton(menu, "btnQuit") });
            Set(ui, "mainMenuToggles", new[] { ("toggleCTControl", 30003), ("toggleSTLControl", 30004), ("toggleMeasureTool", 30005), ("toggleConfirm", 30008), ("toggleRequest", 30009), ("toggleService", 30006) }
                .Select(t => UiToggle(menu, t.Item1, t.Item2, menuGroup)).ToArray());
            Set(ui, "btnSwitchImplantToAnchorPin", UiButton(menu, "btnSwitchImplantToAnchorPin", 30001));
            Set(ui, "btnSwitchAnchorPinToImplant", UiButton(menu, "btnSwitchAnchorPinToImplant", 30002));
            Set(ui, "toggleNote", UiToggle(menu, "toggleNote", 30007));
            GameObject normal = Child(go, "panelNormalStateView"), edit = Child(go, "panelEditStateView");
            Set(ui, "panelNormalStateView", normal);
            Set(ui, "panelEditStateView", edit);
            string[] ordinals = { "First", "Second", "Third", "Fourth" };
            Set(ui, "viewChangeButtons", ordinals.Select(o => UiButton(edit, "btnEdit" + o)).Concat(ordinals.Select(o => UiButton(normal, "btnNormal" + o))).ToArray());
            foreach (var (field, index) in new[] { ("titleEditViewBig", 30012), ("titleEditViewTop", 30015), ("titleEditViewMid", 30013), ("titleEditViewBot", 30014) })
                Set(ui, field, Label(edit, field, index).GetComponent<LanguageChanger>());
            GameObject presets = Child(edit, "panelEditModeModelCamPresetMain");
            Set(bar, "panelEditModeModelCamPresetMain", presets);
            Set(bar, "panelEditModeModelCamPresetSub", Child(edit, "panelEditModeModelCamPresetSub"));
            Set(ui, "modelPresetButtons", new[] { "Down", "Up", "Right", "Left", "Back", "Front" }.Select(d => UiButton(presets, "btnSTLRot" + d)).ToArray());

            // implant and anchor pin select
            GameObject implants = Child(go, "panelImplantSelect"), pins = Child(go, "panelAnchorPinSelect");
            Set(implantSelect, "panelImplantSelect", implants);
            Set(implantSelect, "btnMaxillaTeeths", new[] { 10, 20 }.SelectMany(q => Enumerable.Range(q + 1, 7)).Select(n => UiMarked(implants, n, false)).ToArray());
            Set(implantSelect, "btnMandibleTeeths", new[] { 30, 40 }.SelectMany(q => Enumerable.Range(q + 1, 7)).Select(n => UiMarked(implants, n, false)).ToArray());
            Set(implantSelect, "buttons", new[] { UiButton(implants, "btnImplantChange", 31001), UiButton(implants, "btnImplantRemove", 31002) });
            Set(implantSelect, "toggles", new[] { UiToggle(implants, "toggleLock", 31020, null, true) });
            Set(pinSelect, "panelAnchorPinSelect", pins);
            Set(pinSelect, "btnAnchorPins", Enumerable.Range(1, 8).Select(n => UiMarked(pins, n, true)).ToArray());
            Set(pinSelect, "buttons", new[] { UiButton(pins, "btnAnchorPinChange", 31001), UiButton(pins, "btnAnchorPinRemove", 31002) });
            Set(pinSelect, "toggles", new[] { UiToggle(pins, "toggleLock", 31020, null, true) });
            foreach (MonoBehaviour select in new MonoBehaviour[] { implantSelect, pinSelect })
            {
                Set(select, "existButtonColor", new Color(0.55f, 0.75f, 1f, 1f));
                Set(select, "newButtonColor", new Color(1f, 0.75f, 0.3f, 1f));
                Set(select, "selectedButtonColor", new Color(0.3f, 0.9f, 0.5f, 1f));
            }

            // implant and anchor pin change: lists of toggles and the preview
            Toggle item = Child<Toggle>(prefabs, "prefabScrollViewItem");
            Child<Text>(item.gameObject, "Label");
            GameObject groupItem = Child(prefabs, "prefabScrollViewGroupItem");
            Child<Text>(groupItem, "Label");
            GameObject implantPanel = Child(go, "panelImplantChange"), pinPanel = Child(go, "panelAnchorPinChange");
            Set(implantChange, "panelImplantChange", implantPanel);
            Set(implantChange, "buttons", new[] { UiButton(implantPanel, "btnImplantChangeOk", 31001), UiButton(implantPanel, "btnImplantChangeClose") });
            Set(implantChange, "prefabScrollViewItem", item);
            Set(implantChange, "prefabScrollViewGroupItem", groupItem);
            foreach (var (field, index) in new[] { ("scrollImplantManufactures", 31005), ("scrollImplantProducts", 31006), ("scrollImplantInfomations", 31007), ("scrollImplantBaseType", 31004), ("scrollImplantSubType", 31008) })
                Set(implantChange, field, UiScroll(implantPanel, field, index));
            Set(implantChange, "trPreviewPanel", Child(implantPanel, "trPreviewPanel").transform);
            Set(pinChange, "panelAnchorPinChange", pinPanel);
            Set(pinChange, "buttons", new[] { UiButton(pinPanel, "btnAnchorPinChangeOk", 31001), UiButton(pinPanel, "btnAnchorPinChangeClose") });
            Set(pinChange, "prefabScrollViewItem", item);
            Set(pinChange, "scrollAnchorPinTypeSelections", UiScroll(pinPanel, "scrollAnchorPinTypeSelections", 31008));
            Set(pinChange, "trPreviewPanel", Child(pinPanel, "trPreviewPanel").transform);

            // CBCT, STL and filter panels
            GameObject cbctPanel = Child(go, "panelCBCTControl"), stlPanel = Child(go, "panelSTLControl"), filterPanel = Child(go, "panelFilterControl");
            Set(cbct, "panelCBCTControl", cbctPanel);
            UiSliders(cbct, cbctPanel, -1f, 0f, ("Brightness", 32001), ("Contrast", 32002), ("Sharpness", 32003));
            Set(cbct, "buttons", new[] { UiButton(cbctPanel, "btnCBCTReset") });
            Set(cbct, "toggleHideSectionLine", UiToggle(cbctPanel, "toggleHideSectionLine", 32004));
            Set(stl, "panelSTLControl", stlPanel);
            UiSliders(stl, stlPanel, 0f, 1f, ("CastAlpha", 32005), ("WaxupAlpha", 32006), ("AntagonistAlpha", 32007));
            Set(stl, "dropWaxupList", Child<Dropdown>(stlPanel, "dropWaxupList"));
            Set(filter, "panelFilterControl", filterPanel);
            Set(filter, "dropdownFilter", Child<Dropdown>(filterPanel, "dropdownFilter"));
            Set(filter, "toggleLocalFilter", UiToggle(filterPanel, "toggleLocalFilter", 0));

            // measure: rulers, grids and their prefabs
            GameObject measurePanel = Child(go, "panelMeasureControl");
            var unitGroup = measurePanel.AddComponent<ToggleGroup>();
            Set(measure, "panelMeasureControl", measurePanel);
            Set(measure, "buttons", new[] { UiButton(measurePanel, "btnDeleteRuler"), UiButton(measurePanel, "btnDeleteRulerAll") });
            Set(measure, "toggles", new[] { "toggleGridUnit1", "toggleGridUnit2", "toggleGridUnit3" }.Select((n, i) => UiToggle(measurePanel, n, 0, unitGroup, i == 0)).ToArray());
            foreach (var (field, index) in new[] { ("toggleGridVerticalShow", 0), ("toggleGridHorizontalShow", 32009), ("toggleCreateRuler", 32008), ("toggleRulerShow", 0) })
                Set(measure, field, UiToggle(measurePanel, field, index));
            Set(measure, "prefabHorizontalLine", Child<Image>(prefabs, "imgGridHorizontal").gameObject);
            Set(measure, "prefabVerticalLine", Child<Image>(prefabs, "imgGridVertical").gameObject);
            Set(measure, "prefabRulerPointButton", UiButton(prefabs, "btnRulerPoint").gameObject);
            Set(measure, "prefabRulerMoveButton", UiButton(prefabs, "btnRulerMove").gameObject);
            Button line = UiButton(prefabs, "btnRulerLine"), distance = UiButton(prefabs, "btnRulerDistance");
            Child<Image>(line.gameObject, "imgRulerLine");
            Child<Text>(distance.gameObject, "textDistance");
            Set(measure, "prefabRulerLineObject", line.gameObject);
            Set(measure, "prefabRulerDistanceText", distance.gameObject);
            Set(measure, "prefabRulerSubLineObject", Child<Image>(prefabs, "imgRulerSubLine").gameObject);

            // request and confirm
            foreach (var (order, kind, okIndex) in new (MonoBehaviour, string, int)[] { (request, "Request", 30009), (confirm, "Confirm", 30008) })
            {
                GameObject panel = Child(go, "panelOrder" + kind + "Menu");
                panel.SetActive(false);
                Set(order, "panelOrder" + kind + "Menu", panel);
                Set(order, "buttons", new[] { UiButton(panel, "btn" + kind + "Ok", okIndex), UiButton(panel, "btn" + kind + "Cancel") });
                foreach (string field in new[] { "text" + kind + "MenuTitle", "textSystemCheckInfo", "textUserCheckMent" })
                    Set(order, field, Child<Text>(panel, field));
                foreach (var (field, index) in new[] { ("toggleFixtureChange", 33003), ("toggleAbutmentChange", 33004), ("toggleImplantPositionChange", 33007), ("toggleImplantRotationChange", 33008), ("toggleAnchorPinChange", 0), ("togglePinPositionChange", 0), ("togglePinRotationChange", 0) })
                    Set(order, field, UiToggle(panel, field, index));
                Label(panel, "labelComment", 33005);
                Set(order, "inputUserComment", Child<InputField>(panel, "inputUserComment"));
            }

            // service menu and note
            GuiTween serviceMenu = Tween(Child(go, "panelServiceMenu"), EndTweenType.Nothing), noteWindow = Tween(Child(go, "panelNote"), EndTweenType.Nothing);
            serviceMenu.gameObject.SetActive(false);
            noteWindow.gameObject.SetActive(false);
            Set(service, "tweenServiceMenu", serviceMenu);
            Set(service, "buttons", new[] { ("btnServiceConfirm", 30008), ("btnServiceRequest", 30009), ("btnServiceShare", 30010) }.Select(b =>
            {
                Button button = UiButton(serviceMenu.gameObject, b.Item1, b.Item2);
                Child<Image>(button.gameObject, "Image");
                return button;
            }).ToArray());
            Set(note, "tweenNoteWindow", noteWindow);
            Set(note, "textNote", Child<Text>(noteWindow.gameObject, "textNote"));

            // control bar: hold-to-repeat move/roll per view, resets, free move, yaw
            GameObject controls = Child(go, "panelControlBar");
            GameObject[] views = { Child(normal, "normalButtonPanelSecond"), Child(normal, "normalButtonPanelThird"), Child(normal, "normalButtonPanelFourth"), Child(edit, "editButtonPanel") };
            string[] viewNames = { "Second", "Third", "Fourth", "Edit" };
            var moves = new List<Button>();
            for (int i = 0; i < views.Length; i++)
            {
                Set(bar, views[i].name, views[i]);
                moves.AddRange(new[] { "RollLeft", "RollRight", "MoveLeft", "MoveRight", "MoveDown", "MoveUp" }.Select(m => UiButton(views[i], "btn" + viewNames[i] + m)));
            }
            Set(bar, "editButtonPanelSub", Child(edit, "editButtonPanelSub"));
            Set(bar, "controlButtons", moves.Concat(new[] { UiButton(views[3], "btnEditYawMinus"), UiButton(views[3], "btnEditYawPlus") }).ToArray());
            Set(bar, "controlResetButtons", views.Select((v, i) => UiButton(v, "btn" + viewNames[i] + "Reset")).ToArray());
            Set(bar, "controlFreeMoveButtons", views.Take(3).Select((v, i) =>
            {
                Button button = UiButton(v, "btn" + viewNames[i] + "FreeMove");
                Child(button.gameObject, "rect_arrow").SetActive(false);
                Child<Image>(button.gameObject, "imgHighLight").gameObject.SetActive(false);
                return button;
            }).ToArray());
            Set(bar, "controlYawButtons", new[] { UiButton(controls, "btnYawRotateLeft"), UiButton(controls, "btnYawRotateRight") });
            foreach (string field in new[] { "sliderControlEditYaw", "sliderControlEditYawSub" })
            {
                var yaw = Child<Slider>(controls, "sliderEditYaw");
                yaw.minValue = -5f;
                yaw.maxValue = 5f;
                yaw.wholeNumbers = true;
                Set(bar, field, yaw);
            }

            // adjust arrows in the CT views
            foreach (string view in new[] { "Top", "Front", "Side", "SideFlip" })
            {
                GameObject arrow = Child(go, "arrow" + view);
                Set(arrows, "arrow" + view, new UIControl_AdjustArrowControl.AdjustValue
                {
                    transform = arrow.GetComponent<RectTransform>(),
                    degree = Child<Text>(arrow, "textDegree"),
                    buttons = new[] { UiButton(arrow, "btnArrow" + view) },
                });
            }
        }

        #region ProjectUI data helpers
        private static Button UiButton(GameObject parent, string name, int languageIndex = 0)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            return languageIndex > 0 ? Labelled(button, languageIndex) : button;
        }

        private static Toggle UiToggle(GameObject parent, string name, int languageIndex, ToggleGroup group = null, bool isOn = false)
        {
            var toggle = Child<Toggle>(parent, name);
            toggle.isOn = isOn;
            toggle.group = group;
            if (languageIndex > 0)
                Label(toggle.gameObject, "Label", languageIndex);
            return toggle;
        }

        /// <summary>A tooth or pin button named by its number, with its number and the changed mark.</summary>
        private static Button UiMarked(GameObject parent, int number, bool isActive)
        {
            Button button = UiButton(parent, number.ToString());
            Child<Text>(button.gameObject, "Text").text = number.ToString();
            Child<Image>(button.gameObject, "img_isChanged");
            button.gameObject.SetActive(isActive);
            return button;
        }

        /// <summary>A titled list whose content holds the toggle group of its items.</summary>
        private static ScrollRect UiScroll(GameObject parent, string name, int languageIndex)
        {
            var scroll = Child<ScrollRect>(parent, name);
            Label(scroll.gameObject, "Title", languageIndex);
            GameObject content = Child(scroll.gameObject, "Content");
            content.AddComponent<ToggleGroup>();
            scroll.content = content.GetComponent<RectTransform>();
            return scroll;
        }

        /// <summary>Sliders "slider" + name (minValue..1) with their "text" + name + "Percentage" labels.</summary>
        private static void UiSliders(MonoBehaviour control, GameObject panel, float minValue, float value, params (string name, int languageIndex)[] sliders)
        {
            foreach (var (name, languageIndex) in sliders)
            {
                var slider = Child<Slider>(panel, "slider" + name);
                slider.minValue = minValue;
                slider.value = value;
                Label(slider.gameObject, "Label", languageIndex);
                Set(control, "slider" + name, slider);
                Set(control, "text" + name + "Percentage", Child<Text>(panel, "text" + name + "Percentage"));
                ((Text)Get(control, "text" + name + "Percentage")).text = (int)((value - minValue) / (1f - minValue) * 100) + "%";
            }
        }
        #endregion
    }
}
