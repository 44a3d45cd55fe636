// Stand-in for the app's Unity scenes (scene files can't be had here): one builder a scene, data only —
// which objects and components a scene holds and the values its scene file would set. References a
// builder leaves null are filled by the engine with a child named after the field (stubs/Unity SceneWiring).
using System;
using System.Reflection;
using OBRANOR.Mobile.API.Lite;
using SysaTix.Content.Coupon;
using SysaTix.Content.Loading;
using SysaTix.Content.Login;
using SysaTix.Content.Logo;
using SysaTix.Content.Option;
using SysaTix.Content.Popup;
using SysaTix.Core.Files;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using SysaTix.Core.Version;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SysaTix.Player
{
    public static partial class Scenes
    {
        public const string ApplicationVersion = "1.0.0";

        public static void Register(string server)
        {
            Engine.RegisterScene("Main", () => MainScene(server));
            Engine.RegisterScene("Logo", Logo);
            Engine.RegisterScene("UIPopup", UIPopup);
            Engine.RegisterScene("Loading", Loading);
            Engine.RegisterScene("Option", Option);
            Engine.RegisterScene("Login", Login);
            Engine.RegisterScene("Coupon", Coupon);
            Engine.RegisterScene("List", List);
            Engine.RegisterScene("FileLoader", FileLoader);
            Engine.RegisterScene("Project", Project);
            Engine.RegisterScene("ProjectUI", ProjectUI);
        }

        #region Scenes
        private static void MainScene(string server)
        {
            var root = new GameObject("SceneControl");
            var scene = root.AddComponent<SceneControl>();
            scene.ApplicationVersion = ApplicationVersion;
            scene.UpdateMonth = "2026.12";
            scene.SignUpUrl = server + "signup";
            scene.HomePageUrl = server;
            scene.ManualURL = server + "manual";
            root.AddComponent<FileManager>();
            root.AddComponent<LanguageControl>();
            root.AddComponent<SoundManager>();
            root.AddComponent<VersionControl>();
            var configuration = root.AddComponent<Configuration>();
            configuration.IsTestMode = false;
            configuration.APIServiceEndPoint = server;
            configuration.AuthServiceEndPoint = server;
            root.AddComponent<EventSystem>();
        }

        private static void Logo()
        {
            var logo = Root("Logo").AddComponent<LogoControl>();
            GuiTween tween = Tween(Child(logo.gameObject, "logoSysaTix"), EndTweenType.Disable);
            tween.gameObject.AddComponent<Image>();
            Set(logo, "logos", new[] { new LogoPage { tweenLogo = tween, displayTime = 1.0f } });
        }

        private static void Loading()
        {
            var loading = Root("Loading").AddComponent<LoadingControl>();
            GuiTween tween = Tween(Child(loading.gameObject, "panelLoading"), EndTweenType.Nothing);
            tween.gameObject.SetActive(false);
            Set(loading, "LoadingTween", tween);
        }

        private static void UIPopup()
        {
            var popup = Root("UIPopup").AddComponent<UIPopupManager>();
            GameObject bg = Child(popup.gameObject, "popupBG");
            Set(popup, "popupBG", bg);
            Set(popup, "btnPopupBG", Child<Button>(bg, "btnPopupBG"));
            Set(popup, "panelPopup", Panel(popup, "panelPopup", new[] { Child<Text>(null, "textPopup").gameObject },
                "btnPopupCheck", "btnPopupConfirm", "btnPopupCancel", "btnExitCancel", "btnExitWithoutSave", "btnSaveAndExit"));
            UIPopupManager.PanelObject login = Panel(popup, "panelLogin", new[] { Child<Text>(null, "textLogin").gameObject }, "btnLogin");
            login.inputFields = new[] { Child<InputField>(login.tweenPanel.gameObject, "inputLoginMail"), Child<InputField>(login.tweenPanel.gameObject, "inputLoginPW") };
            Set(popup, "panelLogin", login);
            Set(popup, "panelHistory", Panel(popup, "panelHistory", new[] { Child<Text>(null, "textHistory").gameObject, Child<Toggle>(null, "toggleHistoryHide").gameObject }, "btnHistoryExit"));
            UIPopupManager.PanelObject download = Panel(popup, "panelDownload",
                new[] { Child<Text>(null, "textDownload").gameObject, Child<Text>(null, "textDownloadProgress").gameObject, Child<Slider>(null, "sliderDownload").gameObject }, "btnDownCancel");
            download.objs[2].GetComponent<Slider>().maxValue = 100f;
            Set(popup, "panelDownload", download);
            Set(popup, "panelUpload", Panel(popup, "panelUpload", new[] { Child<Text>(null, "textUpload").gameObject }, "btnUploadCancel"));
        }

        private static void Option()
        {
            var option = Root("Option").AddComponent<OptionControl>();
            GuiTween panel = Tween(Child(option.gameObject, "panelOptionTween"), EndTweenType.Nothing);
            GameObject p = panel.gameObject;
            Set(option, "panelOptionTween", panel);
            Set(option, "textAppName", Child<Text>(p, "textAppName"));
            Set(option, "textVersion", Child<Text>(p, "textVersion"));
            Set(option, "projectOtions", Child(p, "projectOtions"));
            Set(option, "dropLanguage", Child<Dropdown>(p, "dropLanguage"));
            GameObject dataPath = Child(p, "panelOpenDataPath");
            Set(option, "panelOpenDataPath", dataPath);
            GameObject resolution = Child(p, "goResolution");
            Set(option, "goResolution", resolution);
            Set(option, "dropResolution", Child<Dropdown>(resolution, "dropResolution"));
            Set(option, "toggleFullscreen", Child<Toggle>(resolution, "toggleFullscreen"));
            GameObject label = Child(option.gameObject, "panelProductLabel");
            Set(option, "panelProductLabel", label);
            Set(option, "textProductValue", Child<Text>(label, "textProductValue"));
            Set(option, "textIdentificationValue", Child<Text>(label, "textIdentificationValue"));

            Set(option, "buttonOptions", new[]
            {
                Child<Button>(p, "btnLogout"), Child<Button>(p, "btnDeleteOrderFiles"), Child<Button>(p, "btnBackup"), Child<Button>(p, "btnRestore"),
                Child<Button>(p, "btnQuit"), Child<Button>(p, "btnMinimize"), Child<Button>(p, "btnProductLabel"), Child<Button>(label, "btnProductLabelClose"),
                Child<Button>(p, "btnOptionConfirm"), Child<Button>(p, "btnVersion"), Child<Button>(dataPath, "btnPathOpen"), Child<Button>(p, "btnManualLink"),
            });
            GameObject projectOptions = (GameObject)Get(option, "projectOtions");
            Set(option, "btnProjOptions", new[] { Child<Button>(projectOptions, "btnCamReset"), Child<Button>(projectOptions, "btnProjReset") });

            GameObject background = Child(p, "groupBG");
            var backgroundGroup = background.AddComponent<ToggleGroup>();
            backgroundGroup.allowSwitchOff = true;
            GameObject numbering = Child(p, "groupDental");
            var numberingGroup = numbering.AddComponent<ToggleGroup>();
            numberingGroup.allowSwitchOff = true;
            Set(option, "toggleOptions", new[]
            {
                ColorToggle(background, "toggleBG_Gray", OptionColor.Gray), ColorToggle(background, "toggleBG_Black", Color.black),
                ColorToggle(background, "toggleBG_Green", OptionColor.Green), Child<Toggle>(p, "toggleSound"),
                Grouped(Child<Toggle>(numbering, "toggleInternational"), numberingGroup), Grouped(Child<Toggle>(numbering, "toggleUniversal"), numberingGroup),
            });

            Type sliderData = typeof(OptionControl).GetNestedType("SliderData", BindingFlags.NonPublic);
            string[] sliders = { "sliderCTZoom", "sliderCTMove", "sliderSTLZoom", "sliderSTLMove", "sliderSTLRotate" };
            Array speeds = Array.CreateInstance(sliderData, sliders.Length);
            for (int i = 0; i < sliders.Length; i++)
            {
                var slider = Child<Slider>(p, sliders[i]);
                slider.minValue = -4f;
                slider.maxValue = 5f;
                slider.wholeNumbers = true;
                object data = Activator.CreateInstance(sliderData, true);
                Set(data, "slider", slider);
                Set(data, "text", Child<Text>(slider.gameObject, "textValue"));
                speeds.SetValue(data, i);
            }
            Set(option, "sliderSpeeds", speeds);
        }

        private static void Login()
        {
            var login = Root("Login").AddComponent<LoginControl>();
            GameObject go = login.gameObject;
            Label(go, "labelMail", 10001);
            Set(login, "inputMail", Child<InputField>(go, "inputMail"));
            Label(go, "labelPW", 10003);
            Set(login, "inputPW", Child<InputField>(go, "inputPW"));
            Set(login, "btnLogIn", Labelled(Child<Button>(go, "btnLogin"), 10002));
            Set(login, "btnSignUp", Labelled(Child<Button>(go, "btnSignUp"), 10004));
            Label(go, "labelLanguage", 10005);
        }

        private static void Coupon()
        {
            var coupon = Root("Coupon").AddComponent<CouponControl>();
            GameObject go = coupon.gameObject;
            Label(go, "labelTitle", 11001);
            Label(go, "labelGuide", 11002);
            Set(coupon, "inputFields", new[] { Child<InputField>(go, "inputCoupon0"), Child<InputField>(go, "inputCoupon1"), Child<InputField>(go, "inputCoupon2") });
            Set(coupon, "btnSubmit", Labelled(Child<Button>(go, "btnSubmit"), 11003));
        }
        #endregion

        #region Scene data helpers
        private static class OptionColor
        {
            public static readonly Color Gray = new Color(0.282353f, 0.282353f, 0.282353f, 1.0f);
            public static readonly Color Green = new Color(0.2f, 0.4f, 0.3f, 1.0f);
        }

        private static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>A text whose words come from the language pack.</summary>
        private static Text Label(GameObject parent, string name, int languageIndex)
        {
            var text = Child<Text>(parent, name);
            text.gameObject.AddComponent<LanguageChanger>().LanguageIndex = languageIndex;
            return text;
        }

        private static T Labelled<T>(T selectable, int languageIndex) where T : Component
        {
            Label(selectable.gameObject, "Text", languageIndex);
            return selectable;
        }

        private static GuiTween Tween(GameObject go, EndTweenType end)
        {
            var tween = go.AddComponent<GuiTween>();
            tween.tweenerData.TerminateType = end;
            tween.tweenerData.SetTweenDuration(0.3f);
            return tween;
        }

        private static UIPopupManager.PanelObject Panel(UIPopupManager popup, string name, GameObject[] objs, params string[] buttons)
        {
            GuiTween tween = Tween(Child(popup.gameObject, name), EndTweenType.Nothing);
            foreach (GameObject obj in objs)
                obj.transform.SetParent(tween.transform, false);
            var panel = new UIPopupManager.PanelObject { tweenPanel = tween, textPanel = objs[0].GetComponent<Text>(), objs = objs, inputFields = new InputField[0], buttons = new Button[buttons.Length] };
            for (int i = 0; i < buttons.Length; i++)
                panel.buttons[i] = Child<Button>(tween.gameObject, buttons[i]);
            return panel;
        }

        private static Toggle ColorToggle(GameObject group, string name, Color color)
        {
            var toggle = Grouped(Child<Toggle>(group, name), group.GetComponent<ToggleGroup>());
            Child<Image>(toggle.gameObject, "Color").color = color;
            return toggle;
        }

        private static Toggle Grouped(Toggle toggle, ToggleGroup group)
        {
            toggle.group = group;
            return toggle;
        }

        private static FieldInfo Field(Type type, string field)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(type.Name, field);
        }

        /// <summary>Sets a serialized field as the scene file holds it.</summary>
        private static void Set(object target, string field, object value)
        {
            Field(target.GetType(), field).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return Field(target.GetType(), field).GetValue(target);
        }
        #endregion
    }
}
