/*
 * UI tests drive the Project screen only through the Player's console commands sent by Do, such as
 * click, toggle, slide, mouse, wheel, button, down, up, tap, type, select and file. They read the
 * outcome from the Screen() text dump, from scene objects and from the managers. Until waits for a
 * piece of text to appear, and Frames advances time in 0.1 s steps so that animations and held
 * buttons can run. Most tests open the sample order online; the note and share test loads it
 * offline as a local project instead.
 */
using System.IO;
using System.Linq;
using SysaTix.Content.Project;
using SysaTix.Content.Project.UI;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>
    /// The Project screen's own controls (the ProjectUI scene over the Project scene) on the sample mandible case (implant 36,
    /// anchor pin 1, CT at 0.5 mm), driven by the Player's console commands; online behind the licence check by the test's
    /// own scene change, or offline as a local project loaded from the sample .mpack.
    /// </summary>
    public class ProjectUITests : PlayerScreen
    {
        private const string Order = "R-24050109";

        #region Helpers
        private void OpenSample()
        {
            // The online list is shown for the order and its row is opened, as in ProjectTests.
            OnlineList(Order);
            OpenRow(Order);
        }

        /// <summary>Starts offline, loads the sample .mpack as a local project and opens it.</summary>
        private void OpenLocal()
        {
            OfflineList();
            // LoadLocal returns the row name of the local project it loaded, and that row is
            // opened.
            OpenRow(LoadLocal());
        }

        /// <summary>
        /// FindObjectOfType returns the first active object of the type it finds, or null.
        /// </summary>
        private static T Get<T>() where T : Component => Object.FindObjectOfType<T>();

        /// <summary>
        /// The indexer throws for a tooth with no implant.
        /// </summary>
        private static ProjectImplantData Implant(int teeth) => FileManager.Instance.ProjImplantDatas[teeth];

        private static void Frames(int count)
        {
            // Each frame is 0.1 s of engine time.
            for (int i = 0; i < count; i++)
                Engine.Step(0.1f);
        }

        /// <summary>Answers the popup that shows the text with one of its buttons.</summary>
        private void Answer(string text, string button)
        {
            Until(text);
            Do("click " + button);
            // Two frames let the popup close and its action run before the caller checks anything.
            Frames(2);
        }
        #endregion

        [Fact]
        public void MenuTogglesViewButtonsPresetsCameraResetAndOptionMenu()
        {
            OpenSample();
            Do("toggle toggleCTControl on");
            // The CT control panel shows its brightness slider, and closing the service menu
            // brings the implant buttons back.
            Assert.Contains("sliderBrightness", Screen());
            Do("toggle toggleService on");
            Assert.Contains("btnServiceShare", Screen());
            Do("toggle toggleService off");
            Assert.Contains("btnImplantChange", Screen());

            Do("click btnNormalFirst", "click btnSTLRotUp");
            Frames(10);
            // The first normal button turns to the enlarged 3D view, and the rotate-up button
            // turns the camera preset.
            Assert.Contains("titleEditViewBig: \"3D View\"", Screen());
            Transform preset = GameObject.Find("ModelCamPreset").transform;
            Assert.NotEqual(Quaternion.identity, preset.localRotation);
            Do("click btnCameraReset");
            // 20 frames is 2 s of engine time, enough for the reset's animation to reach identity.
            Frames(20);
            Assert.Equal(Quaternion.identity, preset.localRotation);

            Do("click btnOption");
            Until("btnOptionConfirm");
            Do("click toggleBG_Black", "click btnOptionConfirm");
            // Picking the black background in the options sets it on the section cameras.
            Assert.Equal(Color.black, GameObject.Find("cameraTop").GetComponent<Camera>().backgroundColor);
        }

        [Fact]
        public void TheWheelZoomsTheViewUnderThePointerDragsPanAndTurnTheModelOrTheImplantAndTheCameraResetRestoresTheViews()
        {
            OpenSample();
            Camera top = GameObject.Find("cameraTop").GetComponent<Camera>(), model = GameObject.Find("cameraModel").GetComponent<Camera>();
            Transform preset = GameObject.Find("ModelCamPreset").transform;
            Vector3 home = preset.localPosition;
            // The pointer at (630, 345) is over the top view, so the wheel zooms that camera: +0.1
            // brings it below its default of 1.2, and two -0.1 steps take it above.
            Do("mouse 630 345", "wheel 0.1");
            Frames(1);
            Assert.InRange(top.orthographicSize, 1f, 1.199f);
            Do("wheel -0.1");
            Frames(1);
            Do("wheel -0.1");
            Frames(1);
            Assert.InRange(top.orthographicSize, 1.201f, 2.5f);
            // At (630, 800) the pointer is over the 3D view, so only the model camera's size, 100
            // by default, shrinks.
            Do("mouse 630 800", "wheel 0.1");
            Frames(1);
            Assert.InRange(model.orthographicSize, 70f, 99.99f);

            // Dragging with the right button pans the preset, while the left button turns it.
            Do("button 1 down", "mouse 680 800");
            Frames(1);
            Do("button 1 up");
            Assert.True(Vector3.Distance(home, preset.localPosition) > 1f, "panned");
            Do("button 0 down", "mouse 680 850");
            Frames(1);
            Do("button 0 up");
            Frames(1);
            Assert.NotEqual(Quaternion.identity, preset.localRotation);
            Do("toggle toggleLock off");
            Frames(1);
            // With the lock off, a left drag starting over the top view turns implant 36 instead
            // of the camera.
            Do("mouse 700 400", "button 0 down");
            Frames(1);
            Do("mouse 760 345");
            Frames(1);
            Do("button 0 up");
            Assert.NotEqual(Quaternion.identity, Implant(36).currentRotation);

            Do("click btnCameraReset");
            Frames(20);
            Assert.Equal(1.2f, top.orthographicSize, 2);
            Assert.Equal(100f, model.orthographicSize, 1);
            Assert.Equal(Quaternion.identity, preset.localRotation);
            // The reset restores both camera sizes and the preset's exact position.
            Assert.True(preset.localPosition == home);
        }

        [Fact]
        public void ToothButtonsAddSelectChangeRemoveAndLockImplants()
        {
            OpenSample();
            Do("click 46");
            // A tooth button with no implant asks for confirmation, then adds the implant, selects
            // it and marks its button as changed.
            Answer("Add an implant at tooth 46?", "btnPopupConfirm");
            Assert.Same(Implant(46), Get<ImplantManager>().GetSelectedImplant);
            Assert.NotNull(GameObject.Find("46/img_isChanged"));

            Do("click 36", "click btnImplantChange", "toggle STD4511 on");
            Frames(3);
            // The change panel previews the chosen type as IMPLANT_0.
            Assert.Equal("IMPLANT_0", GameObject.Find("panelImplantChange/trPreviewPanel").transform.GetChild(0).name);
            Do("click btnImplantChangeOk");
            Assert.Equal("STD4511", Implant(36).currentImplantCode);
            // The panel shows the new diameter, 4.5 mm for STD4511.
            Assert.Contains("D : 4.5mm", Screen());

            Do("click btnImplantRemove");
            Answer("Remove the implant at tooth 36?", "btnPopupConfirm");
            Assert.False(FileManager.Instance.ProjImplantDatas.ContainsKey(36));

            // Implants stay locked until the lock toggle is turned off, which shows its own
            // message.
            Assert.True(Get<ImplantManager>().IsLock);
            Do("toggle toggleLock off");
            Until("Implants can be moved.");
            Assert.False(Get<ImplantManager>().IsLock);
        }

        [Fact]
        public void PinButtonsAddSelectChangeRemoveAndLockAnchorPins()
        {
            OpenSample();
            // The switch button brings up the pin buttons before pin 2 is tapped.
            Do("click btnSwitchAnchorPinToImplant", "click 2");
            Answer("Add anchor pin 2?", "btnPopupConfirm");
            Assert.Contains("Anchor Pin 2", Screen());

            Do("click 1", "click btnAnchorPinChange");
            Frames(3);
            Assert.Equal("ANCHORPIN_0", GameObject.Find("panelAnchorPinChange/trPreviewPanel").transform.GetChild(0).name);
            Do("click btnAnchorPinChangeOk");
            Assert.Contains("Anchor Pin 1", Screen());
            Assert.NotNull(GameObject.Find("1/img_isChanged"));

            Do("click btnAnchorPinRemove");
            Answer("Remove anchor pin 1?", "btnPopupConfirm");
            // Only pin 2 is left after pin 1 is removed.
            Assert.Equal(new[] { 2 }, FileManager.Instance.ProjAnchorPinDatas.Keys);

            Do("toggle toggleLock off");
            Until("Anchor pins can be moved.");
            Assert.False(Get<AnchorPinManager>().IsLock);
        }

        [Fact]
        public void ControlBarRepeatsWhileHeldYawsResetsAndTheArrowsMoveFreely()
        {
            OpenSample();
            Do("toggle toggleLock off", "down btnSecondMoveUp");
            Frames(3);
            Do("up btnSecondMoveUp");
            Frames(3);
            // Each step is 0.1 mm, so ending above 4.3 from 4 means the button repeated while it
            // was held.
            Assert.True(Implant(36).currentPosition.y > 4.3f, "0.1 mm steps repeat while held");
            // A yaw button press shows +15.0°, but the slider sets currentRotateYaw to 3 on its
            // own.
            Do("click btnYawRotateRight", "slide sliderEditYaw 3");
            Assert.Contains("Y Axis Rotation : +15.0˚", Screen());
            Assert.Equal(3f, Implant(36).currentRotateYaw);

            Do("click btnSecondReset");
            Answer("Reset the implant at tooth 36?", "btnPopupConfirm");
            Assert.True(Implant(36).currentPosition == new Vector3(18f, 4f, 14f));
            Assert.Contains("Y Axis Rotation : +0.0˚", Screen());

            Do("mouse 630 345");
            Frames(1);
            Do("down btnArrowTop", "mouse 680 395");
            Frames(1);
            // IsControlMove is true only while the arrow is held down.
            Assert.True(Surgery.IsControlMove);
            Do("up btnArrowTop");
            Assert.False(Surgery.IsControlMove);
            // A 50 × 50 pixel drag in the top view moves the implant by 25 on both x and z, from
            // (18, 4, 14) to (43, 4, 39).
            Assert.True(Implant(36).currentPosition == new Vector3(43f, 4f, 39f), "moved with the pointer in the top view");

            Do("down btnSecondFreeMove", "mouse 630 345");
            Frames(1);
            Do("up btnSecondFreeMove");
            Assert.False(Surgery.IsControlMove);
            // The free-move drag back to (630, 345) returns the implant exactly to its start.
            Assert.True(Implant(36).currentPosition == new Vector3(18f, 4f, 14f), "dragged back with the free-move button");
        }

        [Fact]
        public void CBCTAndModelSlidersAndTheFilterSetTheShadersAndHideTheCutLines()
        {
            OpenSample();
            Material mpr = GameObject.Find("MPRTop").GetComponent<Renderer>().material;
            Do("toggle toggleCTControl on", "slide sliderBrightness 0.5");
            Assert.Equal(0.5f, mpr.GetFloat("_Brightness"));
            // The brightness label reads 75% for a value of 0.5, and the CBCT reset sets it back
            // to 0.
            Assert.Contains("textBrightnessPercentage: \"75%\"", Screen());
            Do("click btnCBCTReset");
            Assert.Equal(0f, mpr.GetFloat("_Brightness"));
            Do("toggle toggleHideSectionLine on");
            Transform[] lines = GameObject.Find("SectionLineTOP").transform.Cast<Transform>().ToArray();
            Assert.NotEmpty(lines);
            // Hiding section lines deactivates every child of the top view's line group and hides
            // the top view's arrow.
            Assert.DoesNotContain(lines, l => l.gameObject.activeSelf);
            Assert.DoesNotContain("btnArrowTop", Screen());

            Do("toggle toggleSTLControl on", "slide sliderCastAlpha 0.4");
            Assert.Equal(0.4f, FileManager.Instance.ProjCastDataInfo.castMaterial.GetFloat("_Alpha"));
            Assert.Contains("textCastAlphaPercentage: \"40%\"", Screen());

            Do("toggle toggleSTLControl off", "select dropdownFilter 2", "toggle toggleLocalFilter on");
            // Filter 2 with the local toggle gives the same shader as ChangeShader(2, true).
            Assert.Equal("SysaTix/CTGrayScaleLocal", mpr.shader.name);
        }

        [Fact]
        public void ARulerIsTappedDraggedShownAndDeletedAndTheGridFollowsItsUnit()
        {
            OpenSample();
            Do("toggle toggleMeasureTool on", "toggle toggleCreateRuler on");
            Answer("Tap two points to make a ruler.", "btnPopupCheck");
            Do("tap 630 345");
            Frames(1);
            // A single tap already gives a 10.00 mm ruler at 0.0°.
            Assert.Contains("textDistance: \"10.00mm 0.0˚\"", Screen());
            Do("down btnRulerEnd", "mouse 630 395");
            Frames(1);
            Do("up btnRulerEnd");
            // Dragging the ruler's end changes the distance it shows.
            Assert.DoesNotContain("10.00mm 0.0˚", Screen());
            Assert.Contains("textDistance", Screen());

            Do("toggle toggleRulerShow off");
            Assert.DoesNotContain("textDistance", Screen());
            Do("toggle toggleRulerShow on", "click btnDeleteRuler");
            Answer("Delete the selected ruler?", "btnPopupConfirm");
            Assert.DoesNotContain("btnRulerLine", Screen());

            Do("toggle toggleGridUnit3 on", "toggle toggleGridVerticalShow on");
            // Grid unit 3 gives a 2.0 mm grid.
            Assert.Contains("Grid : 2.0mm", Screen());
        }

        [Fact]
        public void NoteTogglesAndTheServiceMenuSharesTheLocalProjectAndRestoresItsGreyedButtons()
        {
            OpenLocal();
            Assert.Contains("textNote: \"Sample case: mandible", Screen());
            Do("toggle toggleNote off");
            Assert.DoesNotContain("textNote", Screen());

            string shared = Path.Combine(_data, "shared.proj");
            // The file command picks the target path, and then the share button writes the project
            // to it.
            Do("toggle toggleService on", "file " + shared, "down btnServiceShare");
            Assert.Contains("<Project ", File.ReadAllText(shared));
            Image request = GameObject.Find("btnServiceRequest/Image").GetComponent<Image>();
            // Opening the service menu greys the request button's image, and closing the menu
            // restores it to white.
            Assert.Equal(new Color32(72, 79, 92, 255), (Color32)request.color);
            Do("toggle toggleService off");
            Assert.Equal(Color.white, request.color);
        }

        [Theory]
        [InlineData("Request", "Rework")]
        [InlineData("Confirm", "ConfirmButModified")]
        public void RequestAndConfirmUploadTheProjectWithTheComment(string menu, string modifyType)
        {
            OpenSample();
            Do("toggle toggleLock off", "down btnSecondMoveUp", "up btnSecondMoveUp", "toggle toggle" + menu + " on");
            // The comment box opens with a list of the changes made since the order was opened,
            // here the implant moved by one step.
            Assert.Contains("International ( Universal )\r\nImplant 36(19): position changed", Screen());
            Do("type inputUserComment Move 36 distally.", "down btn" + menu + "Ok");
            Answer("Do you want to continue?", "btnPopupConfirm");
            Until("The upload is complete.");
            // The upload changes the order with a modifyType that depends on the menu used, and
            // sends the comment as a .txt file.
            Assert.Contains("PUT /api/me/orders?modifyType=" + modifyType + " 200", _server.Server.Requests);
            Assert.Contains(_server.Server.Requests, r => r.StartsWith("POST /uploads/" + Order + "/") && r.Contains(".txt"));
        }

        [Theory]
        [InlineData("btnSaveAndExit", true)]
        [InlineData("btnExitWithoutSave", false)]
        public void ExitGoesBackToTheListSavingTheChangesOrNot(string button, bool saved)
        {
            OpenSample();
            Do("toggle toggleLock off", "down btnSecondMoveUp", "up btnSecondMoveUp", "click btnExit");
            Answer("Do you want to save the changes?", button);
            Until("toggleOnlyDiagnose");
            // Only the save button puts the order into the saved-project list.
            Assert.Equal(saved, FileManager.Instance.GetSavedProjectList.ContainsKey(Order));
        }

        [Fact]
        public void ARequestNeedsAComment()
        {
            OpenSample();
            Do("toggle toggleRequest on", "down btnRequestOk");
            Until("Please write a comment.");
            // Without a comment the warning appears and no confirm popup follows.
            Assert.DoesNotContain("btnPopupConfirm", Screen());
        }

        [Fact]
        public void MenuPanelsReplaceTheSelectPanelAndClosingReturnsToTheSelectedObjectsPanel()
        {
            OpenSample();
            UIControl ui = Get<UIControl>();
            Do("click btnSwitchAnchorPinToImplant", "toggle toggleSTLControl on");
            // A menu panel replaces the select panel, and closing it returns to the panel of
            // whatever was selected before.
            Assert.Equal(UIHighLevelState.STL_CONTROL, ui.GetCurrentHighLvState);
            Assert.DoesNotContain("btnAnchorPinChange", Screen());
            Do("toggle toggleSTLControl off");
            Assert.Equal(UIHighLevelState.ANCHOR_PIN, ui.GetCurrentHighLvState);
            Assert.Contains("btnAnchorPinChange", Screen());

            Do("click btnAnchorPinChange");
            Assert.Equal(UILowLevelState.ANCHOR_PIN_MENU, ui.GetCurrentLowLvState);
            // While the change panel is open the section cameras are off and the note does not
            // show.
            Assert.False(GameObject.Find("cameraTop").GetComponent<Camera>().enabled);
            Do("toggle toggleNote on");
            Assert.DoesNotContain("textNote", Screen());
            Do("click btnAnchorPinChangeClose");
            Assert.Equal(UILowLevelState.NONE, ui.GetCurrentLowLvState);
            Assert.True(GameObject.Find("cameraTop").GetComponent<Camera>().enabled);
        }

        [Fact]
        public void ARulerShowsItsLengthInMillimetresAndItsAngle()
        {
            OpenSample();
            var measure = Get<UIControl_MeasureControl>();
            measure.CreateRuler(ViewKind.SIDE, new Vector3(-3f, 2f, 0f), new Vector3(-3f, 42f, 0f));
            // A 40-unit vertical line reads as 20.00 mm (0.5 mm per unit) and 90°.
            Assert.Contains("textDistance: \"20.00mm 90.0˚\"", Screen());
            measure.CreateRuler(ViewKind.FRONT, Vector3.zero, new Vector3(-30f, -40f, 0f));
            // (0, 0) to (-30, -40) is 50 units, so 25.00 mm, and atan2(-40, -30) gives 233.1°.
            Assert.Contains("textDistance: \"25.00mm 233.1˚\"", Screen());
        }
    }
}
