// The List and FileLoader scenes' builders (see Scenes.cs): the order list with its three tabs, scroll views and
// row prefabs, and the local data loader it loads additively.
using System;
using System.Linq;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Content.Loader;
using SysaTix.Content.OrderList;
using SysaTix.Core.GuiTweener;
using SysaTix.Core.Language;
using UnityEngine;
using UnityEngine.UI;

namespace SysaTix.Player
{
    public static partial class Scenes
    {
        private static void List()
        {
            // Unity loads a scene's objects from its scene file; here the List scene's objects are
            // created in code each time the scene is built.
            var list = Root("List").AddComponent<ListControl>();
            GameObject go = list.gameObject;
            GameObject prefabs = Child(go, "prefabs");
            // Unity keeps prefabs as assets outside any scene; here the row templates are inactive
            // children of the list, so the screen command skips them.
            prefabs.SetActive(false);
            Set(list, "prefabOrderListItem", Row(prefabs, "prefabOrderListItem", new[] { "textID", "textName", "textOrderDate", "textSurgicalDate", "textOrderState" },
                new[] { "ImgIsConfirm", "ImgOrderState", "ImgDownloadState" }));
            Set(list, "prefabProjectListItem", Row(prefabs, "prefabProjectListItem", new[] { "textID", "textFileName", "textCreateDate" },
                new[] { "ImgLocalState" }, "btnSavedProjShare", "btnSavedMPackShare", "btnSavedProjDelete"));
            Set(list, "prefabLocalProjListItem", Row(prefabs, "prefabLocalProjListItem", new[] { "textFileName", "textCreateDate" },
                new[] { "ImgLocalState" }, "btnLocalProjShare", "btnLocalMPackShare", "btnLocalProjDelete"));
            Set(list, "scrollViewOrderList", ScrollView(Child(go, "panelOnlineOrderList"), "scrollViewOrderList"));
            Set(list, "scrollViewSavedList", ScrollView(Child(go, "panelSavedOrderList"), "scrollViewSavedList"));
            Set(list, "scrollViewLocalList", ScrollView(Child(go, "panelLocalProjectList"), "scrollViewLocalList"));
            foreach (string panel in new[] { "panelOnlineOrderList", "panelSavedOrderList", "panelLocalProjectList" })
                Set(list, panel, go.transform.Find(panel).gameObject);
            Set(list, "toggleOnlyDiagnose", Labelled(Child<Toggle>(go.transform.Find("panelOnlineOrderList").gameObject, "toggleOnlyDiagnose"), 21008));
            // These sprites are made from a name, whereas Unity's Sprite has no public constructor
            // and is created with Sprite.Create from a texture.
            Set(list, "orderStateSprites", Enum.GetValues(typeof(OrderStatusType)).Cast<object>().Select(s => new Sprite(s.ToString())).ToArray());
            Set(list, "downloadStateSprites", new[] { new Sprite("downloaded"), new Sprite("not downloaded") });
            Set(list, "buttons", new[] { Child<Button>(go, "btnOption"), Child<Button>(go, "btnVersion"), Labelled(Child<Button>(go, "btnLocalProjectLoad"), 21017),
                Child<Button>(go, "btnMinimize"), Child<Button>(go, "btnQuit") });
            GameObject tabs = Child(go, "tabs");
            var tabGroup = tabs.AddComponent<ToggleGroup>();
            Set(list, "tapOnlineOrderList", Tab(tabs, tabGroup, "toggleOnlineOrder", 21001));
            Set(list, "tapSavedOrderList", Tab(tabs, tabGroup, "toggleSavedOrder", 21002));
            ListTapInfo local = Tab(tabs, tabGroup, "toggleLocalProject", 21007);
            local.toggleTap.isOn = true;
            Set(list, "tapLocalProjectList", local);
        }

        private static void FileLoader()
        {
            var loader = Root("FileLoader").AddComponent<FileLoader>();
            GameObject background = Child(loader.gameObject, "goBackground");
            Set(loader, "goBackground", background);
            GuiTween tween = Tween(Child(background, "tweenLoader"), EndTweenType.Nothing);
            GameObject p = tween.gameObject;
            Set(loader, "tweenLoader", tween);
            Label(p, "labelTitle", 23001);
            loader.textFileName = Child<Text>(p, "textFileName");
            loader.textCreateDate = Child<Text>(p, "textCreateDate");
            string[] found = { "toggleFindedProj", "toggleFindedCTD", "toggleFindedSMD", "toggleFindedSTD" };
            for (int i = 0; i < found.Length; i++)
                Set(loader, found[i], Labelled(Child<Toggle>(p, found[i]), 23002 + i));
            loader.buttons = new[] { Labelled(Child<Button>(p, "btnFindData"), 23006), Child<Button>(p, "btnLoaderOk"), Child<Button>(p, "btnLoaderCancel"),
                Labelled(Child<Button>(p, "btnIntergratedFileCreate"), 23007) };
        }

        private static Toggle Row(GameObject parent, string name, string[] texts, string[] images, params string[] buttons)
        {
            var row = Child<Toggle>(parent, name);
            foreach (string text in texts)
                Child<Text>(row.gameObject, text);
            if (texts.Contains("textOrderState"))
                row.transform.Find("textOrderState").gameObject.AddComponent<LanguageChanger>();
            foreach (string image in images)
                Child<Image>(row.gameObject, image);
            foreach (string button in buttons)
                Child<Button>(row.gameObject, button);
            return row;
        }

        private static ScrollRect ScrollView(GameObject panel, string name)
        {
            var view = Child<ScrollRect>(panel, name);
            ((RectTransform)view.transform).sizeDelta = new Vector2(800f, 300f);
            var content = (RectTransform)Child(view.gameObject, "content").transform;
            content.gameObject.AddComponent<ToggleGroup>().allowSwitchOff = true;
            view.content = content;
            return view;
        }

        private static ListTapInfo Tab(GameObject tabs, ToggleGroup group, string name, int languageIndex)
        {
            var toggle = Grouped(Labelled(Child<Toggle>(tabs, name), languageIndex), group);
            return new ListTapInfo { toggleTap = toggle, textItemCount = Child<Text>(toggle.gameObject, "textItemCount") };
        }
    }
}
