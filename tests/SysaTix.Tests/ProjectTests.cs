/*
 * These tests open the sample order in the Project scene and work its implants, anchor pins, CT
 * display, saving and uploads through the managers' public methods. Results are checked on
 * transforms, materials, section cut lines and MPR pixels; the lines and pixels are read from
 * private engine fields through reflection. SectionModelTests instead builds an STLModelManager
 * alone on a reset engine with its own persistent folder. It then feeds that manager hand-made
 * meshes and a tiny CT file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OBRANOR.Mobile.API.Lite.Services.Order;
using SysaTix.Content.Project;
using SysaTix.Content.Project.UI;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace SysaTix.Tests
{
    /// <summary>
    /// The Project scene on the sample mandible case (implant 36, anchor pin 1, both nerve canals; CT 64^3 at 0.5 mm), opened
    /// from the online list behind the licence check; the jobs are driven through the managers' methods that the UI calls.
    /// </summary>
    public class ProjectTests : PlayerScreen
    {
        /// <summary>
        /// The sample order. It must be in the diagnosis list, since OnlineList waits for its row
        /// and OpenRow clicks it.
        /// </summary>
        private const string Order = "R-24050109";

        #region Helpers
        private void OpenSample()
        {
            OnlineList(Order);
            OpenRow(Order);
        }

        /// <summary>
        /// The managers are components on the SurgeryControl object, so each lookup finds the one
        /// instance of that type there.
        /// </summary>
        private static T Manager<T>() where T : Component => Surgery.GetComponent<T>();

        /// <summary>Runs frames until the CT update has drawn the last (interpolated) images and lines.</summary>
        private static void Settle()
        {
            // Ten steps of 0.2 s give two seconds of engine time, enough for the CT update to draw
            // its last images and lines.
            for (int i = 0; i < 10; i++)
                Engine.Step(0.2f);
        }

        private static Color[] Pixels(string view)
        {
            // The MPR view is a quad named "MPR" + view, and its main texture is a Texture2D. The
            // pixel array comes from the private m_Pixels field, so a test reads exactly what was
            // written into the texture.
            var texture = (Texture2D)GameObject.Find("MPR" + view).GetComponent<Renderer>().material.mainTexture;
            return (Color[])typeof(Texture2D).GetField("m_Pixels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(texture);
        }

        /// <summary>The active cut lines named so on a view's section, as (start, end) in the section's pixels.</summary>
        private static List<Vector3[]> Lines(string view, string name)
        {
            // Cut lines sit under Section<view>/SectionLine<VIEW in upper case>/<name>. For
            // example, "Front" gives SectionFront/SectionLineFRONT. Each child there carries one
            // LineRenderer segment.
            Transform lines = GameObject.Find("Section" + view).transform.Find("SectionLine" + view.ToUpper()).Find(name);
            FieldInfo positions = typeof(LineRenderer).GetField("m_Positions", BindingFlags.NonPublic | BindingFlags.Instance);
            // Only lines active in the hierarchy count. Hidden lines, as after
            // SetCTSectionLinesActive(false), leave the list empty.
            return lines.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy)
                .Select(t => ((List<Vector3>)positions.GetValue(t.GetComponent<LineRenderer>())).ToArray()).ToList();
        }

        /// <summary>Taps the 3D view where it shows a world point (the model camera's orthographic projection).</summary>
        private static void TapModelView(Vector3 point)
        {
            Camera camera = GameObject.Find("cameraModel").GetComponent<Camera>();
            Rect rect = camera.rect;
            // This is the pixel width of the camera's viewport divided by its pixel height. An
            // orthographic camera shows orthographicSize * aspect on each side horizontally.
            float aspect = rect.width * UnityEngine.Screen.width / (rect.height * UnityEngine.Screen.height);
            // This puts the point in camera space, where x and y map straight onto the view for an
            // orthographic projection.
            Vector3 local = Quaternion.Inverse(camera.transform.rotation) * (point - camera.transform.position);
            // Maps local x from [-size*aspect, size*aspect] onto the viewport rect and then into
            // screen pixels. For example, with rect (0, 0, 0.5, 1) on a 1920-wide screen, local.x
            // = 0 gives (0 + 0.5 * 0.5) * 1920 = 480.
            float x = (rect.x + (local.x / (camera.orthographicSize * aspect) + 1f) * 0.5f * rect.width) * UnityEngine.Screen.width;
            float y = (rect.y + (local.y / camera.orthographicSize + 1f) * 0.5f * rect.height) * UnityEngine.Screen.height;
            // Invariant formatting keeps the decimal point a dot for the console parser. One frame
            // then lets the tap be handled.
            Do(FormattableString.Invariant($"tap {x} {y}"));
            Engine.Step(TestServer.Frame);
        }

        /// <summary>The centre of the left nerve canal's ring cut by the front section, in the section's pixels.</summary>
        private static Vector2 NerveCentre()
        {
            List<Vector3[]> ring = Lines("Front", "LEFT_NERVECANAL");
            Assert.NotEmpty(ring);
            // Averages the start points of the ring's segments. Each segment starts at a vertex of
            // the cut polygon, so this gives its centre.
            return new Vector2(ring.Average(l => l[0].x), ring.Average(l => l[0].y));
        }

        /// <summary>The CT value shown at a point of a side or front section (80 x 120 pixels).</summary>
        private static float Pixel(string view, Vector2 point)
        {
            // Section points are centred on the 80 x 120 texture. Adding 39.5 and 59.5 and
            // rounding gives a column and a row. For example, (0, 0) gives row 60 and column 40
            // (Math.Round rounds a half to even), so the index is 60 * 80 + 40 = 4840. Only the
            // red channel is read as the CT value.
            return Pixels(view)[(int)System.Math.Round(point.y + 59.5f) * 80 + (int)System.Math.Round(point.x + 39.5f)].r;
        }

        private static int MeshVertices(GameObject model)
        {
            // Sums the vertices of every mesh under the model. More than zero shows that the mesh
            // data was built.
            return model.GetComponentsInChildren<MeshFilter>().Sum(f => f.sharedMesh.vertices.Length);
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            // Compares by distance, not per component, and puts both vectors in the failure
            // message.
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected ({expected.x}, {expected.y}, {expected.z}), was ({actual.x}, {actual.y}, {actual.z})");
        }
        #endregion

        [Fact]
        public void OpeningTheSampleBuildsItsModelsLoadsCTAndNoteAndPlacesTheCameras()
        {
            OpenSample();

            FileManager files = FileManager.Instance;
            // The cast model is placed at scale 2. Each model below must have vertices, which
            // shows its part of the project was read.
            Assert.Equal(Vector3.one * 2f, files.ProjCastDataInfo.castModel.transform.localScale);
            Assert.True(MeshVertices(files.ProjCastDataInfo.castModel) > 0);
            Assert.True(MeshVertices(files.ProjEZWaxupDataInfo.antagonist.castModel) > 0);
            Assert.True(MeshVertices(files.ProjWaxupDatas["Waxup_36"].waxupModel) > 0);
            Assert.True(MeshVertices(files.ProjRightNerveCanalDatas.model) > 0 && MeshVertices(files.ProjLeftNerveCanalDatas.model) > 0);
            GameObject implant = files.ProjImplantDatas[36].stlModel;
            Assert.Equal("IMPLANT_36", implant.name);
            AssertNear(new Vector3(18f, 4f, 14f), implant.transform.position);
            Assert.True(MeshVertices(implant.transform.Find("IMPLANT").gameObject) > 0 && MeshVertices(implant.transform.Find("ABUTMENT").gameObject) > 0);
            AssertNear(new Vector3(-6f, -12f, -29f), files.ProjAnchorPinDatas[1].stlModel.transform.position);
            Assert.Equal(64, files.CTDataHeadInfo.CTDepth);
            Assert.StartsWith("Sample case: mandible", files.GetProjectNote);
            Assert.Contains("mandible / 0.500mm", Screen());

            // The camera preset is checked to 0.05. The two orthographic sizes are checked to two
            // decimal places.
            AssertNear(new Vector3(0f, 9f, 1.02f), GameObject.Find("ModelCamPreset").transform.localPosition, 0.05f);
            Assert.Equal(1.2f, GameObject.Find("cameraTop").GetComponent<Camera>().orthographicSize, 2);
            Assert.Equal(1.6f, GameObject.Find("cameraFront").GetComponent<Camera>().orthographicSize, 2);
            Assert.Empty(Engine.UnhandledExceptions);
        }

        [Fact]
        public void SectionsFollowTheVolumeAndCarryTheCutLinesWhereverTheSectionMoves()
        {
            OpenSample();
            // 80 x 120 = 9600 pixels, the section size that Pixel assumes.
            Assert.Equal(80 * 120, Pixels("Front").Length);
            List<Vector3[]> implant = Lines("Front", "IMPLANT_36");
            // The implant's cut on the front section runs from -20 to 0 in y, checked to one
            // decimal place.
            Assert.Equal(-20f, implant.Min(l => Mathf.Min(l[0].y, l[1].y)), 1);
            Assert.Equal(0f, implant.Max(l => Mathf.Max(l[0].y, l[1].y)), 1);

            Vector2 nerve = NerveCentre();
            // The canal centre is dark, below 0.15. Five pixels above it lies bright bone, above
            // 0.4. This shows the section samples the real volume.
            Assert.True(Pixel("Front", nerve) < 0.15f && Pixel("Front", nerve + new Vector2(0f, 5f)) > 0.4f, "the nerve canal is dark in bone");

            ImplantManager implants = Manager<ImplantManager>();
            // A true X step adds 0.2 to the implant's x (18.000 becomes 18.200 in the saved files
            // below). After ten false steps, the fixed canal shows 2 pixels further along x, so
            // the front section has moved with the implant. The implant's own line count stays the
            // same.
            for (int i = 0; i < 10; i++)
                implants.SetImplantMoveXAxis(false);
            Settle();

            Vector2 moved = NerveCentre();
            AssertNear(nerve + new Vector2(2f, 0f), moved, 0.05f);
            Assert.True(Pixel("Front", moved) < 0.15f);
            Assert.Equal(implant.Count, Lines("Front", "IMPLANT_36").Count);
        }

        [Fact]
        public void ImplantsAreAddedPickedMovedRotatedChangedLockedRemovedResetAndShowTheirDensity()
        {
            OpenSample();
            SurgeryControl surgery = Surgery;
            ImplantManager implants = Manager<ImplantManager>();
            FileManager files = FileManager.Instance;

            // The new implant on tooth 46 becomes the selection. Tapping where implant 36 is drawn
            // selects it again: the selected fixture turns red and the others white.
            surgery.CreateImplantNew(46, "CTS", "STD", "STD4511", 0, 0);
            ProjectImplantData added = files.ProjImplantDatas[46];
            Assert.Same(added, implants.GetSelectedImplant);
            TapModelView(new Vector3(18f, -6f, 14f));
            Assert.Same(files.ProjImplantDatas[36], implants.GetSelectedImplant);
            Assert.Equal((Color.red, Color.white), (files.ProjImplantDatas[36].fixtureMaterial.color, added.fixtureMaterial.color));
            implants.SelectImplant(46);

            // Tooth 46 starts at (-128, 0, 13) (see GetDefaultPosition below). One true step of
            // 0.2 on each axis gives (-127.8, 0.2, 13.2).
            implants.SetImplantMoveXAxis(true);
            implants.SetImplantMoveYAxis(true);
            implants.SetImplantMoveZAxis(true, false);
            AssertNear(new Vector3(-127.8f, 0.2f, 13.2f), added.stlModel.transform.localPosition, 0.001f);
            implants.SetImplantRotateXAxis(true, false);
            implants.SetImplantAddEulerRotate(new Vector3(100f, 0f, 0f), AxisDirection.DIR_X_AXIS);
            // Only one 0.25° X step is left in localRotation. The 100° Euler add, made in this
            // state, does not change it.
            Assert.Equal(Quaternion.AngleAxis(0.25f, Vector3.right), added.stlModel.transform.localRotation);
            implants.SetImplantYaw(true);
            implants.SetImplantYawKeyInput(true);
            // Yaw is applied to the IMPLANT child, not the root. Here 16° is one yaw step plus one
            // 15° key step.
            Assert.Equal(Quaternion.Euler(0f, 16f, 0f), added.stlModel.transform.Find("IMPLANT").localRotation);
            Settle();
            Assert.NotEmpty(Lines("Top", "ABUTMENT_46"));

            GameObject before = added.stlModel;
            // Changing the type builds a new model object with the new diameter but keeps the pose
            // it had.
            surgery.ChangeImplant(46, "CTS", "STD", "STD4010", 0, 0);
            Assert.True(added.stlModel != before && added.currentDiameter == 4.0f);
            AssertNear(new Vector3(-127.8f, 0.2f, 13.2f), added.stlModel.transform.localPosition, 0.001f);
            Do("toggle toggleLock on", "toggle toggleLock off");
            Assert.False(implants.IsLock);

            // Removing the implant deletes its data and every cut line of its parts in all three
            // views. The selection falls back to implant 36.
            surgery.RemoveImplant(46);
            Settle();
            Assert.False(files.ProjImplantDatas.ContainsKey(46));
            Assert.Empty(Lines("Top", "ABUTMENT_46").Concat(Lines("Side", "IMPLANT_46")).Concat(Lines("Front", "ABUTMENT_46")));

            ProjectImplantData sample = files.ProjImplantDatas[36];
            Assert.Same(sample, implants.GetSelectedImplant);
            implants.SetImplantMoveXAxis(true);
            surgery.ChangeImplant(36, "CTS", "STD", "STD4511", 0, 0);
            // The reset undoes both the move and the type change: the sample position, code
            // STD4010, and isChanged false.
            surgery.ResetSelectedImplant();
            AssertNear(new Vector3(18f, 4f, 14f), sample.stlModel.transform.localPosition, 0.001f);
            Assert.Equal("STD4010", sample.currentImplantCode);
            Assert.False(sample.isChanged);

            MeshFilter fixture = sample.stlModel.transform.Find("IMPLANT").GetComponentInChildren<MeshFilter>();
            // The density code swaps in the vertex-colour shader and fills colors32 from the CT,
            // so green varies over the fixture. Clearing it restores the plain implant shader.
            implants.ResetImplantColorCode();
            Color32[] density = fixture.sharedMesh.colors32;
            Assert.Equal("SysaTix/ImplantVertexColor", fixture.GetComponent<Renderer>().material.shader.name);
            Assert.True(density.Length > 0 && density.Min(c => c.g) < density.Max(c => c.g), "the density code varies with the bone");
            implants.ClearImplantColorCode();
            Assert.Equal("SysaTix/Implant", fixture.GetComponent<Renderer>().material.shader.name);

            surgery.ChangeImplant(36, "CTS", "STD", "STD4511", 0, 0);
            // A surgery reset also reverts the type change, and the implant's model stays active.
            surgery.ResetSurgery();
            Assert.Equal("STD4010", sample.currentImplantCode);
            Assert.True(sample.stlModel.activeSelf);
        }

        [Fact]
        public void AnchorPinsAreAddedSelectedMovedRotatedChangedRemovedAndReset()
        {
            OpenSample();
            SurgeryControl surgery = Surgery;
            AnchorPinManager pins = Manager<AnchorPinManager>();
            FileManager files = FileManager.Instance;

            // The anchor pin is created while the menu is in its anchor pin state.
            Object.FindObjectOfType<UIControl>().SetHighLevelMenuState(UIHighLevelState.ANCHOR_PIN);
            surgery.CreateAnchorPin(2, 0);
            ProjectAnchorPinData added = files.ProjAnchorPinDatas[2];
            Assert.Same(added, pins.GetSelectedAnchorPin);
            // A new pin appears at (0, 0, -150). The selected pin is drawn red and the others
            // white.
            AssertNear(new Vector3(0f, 0f, -150f), added.stlModel.transform.position);
            pins.SelectAnchorPin(1);
            Assert.Equal(Color.red, files.ProjAnchorPinDatas[1].anchorPinMaterial.color);
            Assert.Equal(Color.white, added.anchorPinMaterial.color);
            pins.SelectAnchorPin(2);

            pins.SetAnchorPinMoveXAxis(true);
            pins.SetAnchorPinMoveYAxis(true);
            pins.SetAnchorPinMoveZAxis(true, false);
            pins.SetAnchorPinRotateZAxis(true);
            // One step of 0.2 on each axis moves the pin to (0.2, 0.2, -149.8). One Z rotate step
            // turns it 0.25° about Vector3.back.
            AssertNear(new Vector3(0.2f, 0.2f, -149.8f), added.stlModel.transform.localPosition, 0.001f);
            Assert.Equal(Quaternion.AngleAxis(0.25f, Vector3.back), added.stlModel.transform.localRotation);

            GameObject before = added.stlModel;
            // Changing the pin builds a new model but keeps its rotation. Its cut lines then
            // appear on the front section.
            surgery.ChangeAnchorPin(2, 0);
            Assert.True(added.stlModel != before);
            Assert.Equal(Quaternion.AngleAxis(0.25f, Vector3.back), added.stlModel.transform.localRotation);
            Settle();
            Assert.NotEmpty(Lines("Front", "ANCHORPIN_2"));

            surgery.RemoveAnchorPin(2);
            Settle();
            Assert.False(files.ProjAnchorPinDatas.ContainsKey(2));
            Assert.Empty(Lines("Front", "ANCHORPIN_2"));

            ProjectAnchorPinData sample = files.ProjAnchorPinDatas[1];
            Assert.Same(sample, pins.GetSelectedAnchorPin);
            pins.SetAnchorPinMoveYAxis(true);
            // After pin 2 is removed, pin 1 is selected again. The reset returns it to (-6, -12,
            // -29).
            surgery.ResetSelectedAnchorPin();
            AssertNear(new Vector3(-6f, -12f, -29f), sample.stlModel.transform.localPosition, 0.001f);
        }

        [Fact]
        public void ImplantPoseRules_NewImplantsSitPerToothSide_StepsFollowTheImplantAxis_TiltStopsAt90_KeyYawTurnsIn15()
        {
            OpenSample();
            ImplantManager implants = Manager<ImplantManager>();
            // Default positions mirror across x for teeth on the other side: 11 and 21, and
            // likewise 36 and 46. Tooth 18 gives the zero vector.
            Assert.Equal(new[] { new Vector3(-16f, 0f, -102f), new Vector3(16f, 0f, -102f), new Vector3(128f, 0f, 13f), new Vector3(-128f, 0f, 13f), Vector3.zero },
                new[] { 11, 21, 36, 46, 18 }.Select(implants.GetDefaultPosition));

            ProjectImplantData sample = implants.GetSelectedImplant;
            // 400 steps of 0.25° would add up to 100°, but the implant axis stops within 89.7° to
            // 90.01° of up.
            for (int i = 0; i < 400; i++)
                implants.SetImplantRotateXAxis(true, false);
            Vector3 axis = sample.currentRotation * Vector3.up;
            Assert.InRange(Mathf.Acos(axis.y) * Mathf.Rad2Deg, 89.7f, 90.01f);
            implants.SetImplantMoveYAxis(true);
            // After the tilt, a Y step moves the implant 0.2 along its own tilted axis instead of
            // world up.
            AssertNear(new Vector3(18f, 4f, 14f) + axis * 0.2f, sample.stlModel.transform.localPosition, 0.001f);

            // 25 presses of 15° steps leave the key yaw at 15, not 375. The abutment shows the
            // same turn.
            for (int i = 0; i < 25; i++)
                implants.SetImplantYawKeyInput(true);
            Assert.Equal(15f, sample.currentYawKeyInput);
            Assert.Equal(Quaternion.Euler(0f, 15f, 0f), sample.stlModel.transform.Find("ABUTMENT").localRotation);
        }

        [Fact]
        public void CTAndModelDisplaySettingsChangeTheMaterials()
        {
            OpenSample();
            ShaderControl shader = Manager<ShaderControl>();
            CTSectionManager ct = Manager<CTSectionManager>();
            STLModelManager models = Manager<STLModelManager>();

            // These values go to all three MPR materials; one shader property is checked on each.
            shader.ChangeBrightness(0.3f);
            shader.ChangeContrast(1.5f);
            shader.ChangeSharpness(0.7f);
            Material top = ct.GetMPRMatTop;
            Assert.Equal(new[] { 0.3f, 1.5f, 0.7f }, new[] { top.GetFloat("_Brightness"), ct.GetMPRMatSide.GetFloat("_Contrast"), ct.GetMPRMatFront.GetFloat("_Sharpness") });

            // Shader index 1 gives the bone shader. Index 2 with the local filter gives the local
            // grey-scale shader and sets IsLocalFilter.
            shader.ChangeShader(1, false);
            Assert.Equal("SysaTix/CTBone", ct.GetMPRMatSide.shader.name);
            shader.ChangeShader(2, true);
            Assert.True(shader.IsLocalFilter);
            Assert.Equal("SysaTix/CTGrayScaleLocal", top.shader.name);

            // Each alpha sets both the model's material and that model's cut-line colour in the
            // views.
            shader.ChangeCastAlpha(0.5f);
            shader.ChangeAntagonistAlpha(0.2f);
            shader.ChangeWaxupAlpha(0.7f);
            Assert.Equal(0.5f, models.GetCastInfo.castMaterial.GetFloat("_Alpha"));
            Assert.Equal(0.5f, ct.GetDicTopLineMat["CAST"].color.a);
            Assert.Equal(0.2f, ct.GetDicSideLineMat["ANTAGONIST"].color.a);
            Assert.Equal(0.7f, shader.GetWaxupAlpha("Waxup_36"));

            Assert.NotEmpty(Lines("Top", "CAST"));
            // Hiding the top view's lines deactivates them, so Lines no longer finds any.
            ct.SetCTSectionLinesActive(ViewKind.TOP, false);
            Assert.Empty(Lines("Top", "CAST"));
        }

        [Fact]
        public void ExitWithoutSavingLeavesTheFilesAndSaveAndExitWritesTheTempProject()
        {
            OpenSample();
            string folder = Path.Combine(_data, "PROJECT", Order);
            // A snapshot of each file's name plus its contents. Leaving without saving must leave
            // the folder exactly as it was after the move.
            string[] before = Directory.GetFiles(folder).Select(f => Path.GetFileName(f) + File.ReadAllText(f)).ToArray();
            Manager<ImplantManager>().SetImplantMoveXAxis(true);
            Surgery.ExitSurgery(false);
            Until("textID: \"" + Order + "\"");
            Assert.Equal(before, Directory.GetFiles(folder).Select(f => Path.GetFileName(f) + File.ReadAllText(f)).ToArray());

            Do("click " + Order);
            Until("btnPopupConfirm");
            Do("click btnPopupConfirm");
            StepUntil(() => Surgery != null && Surgery.LoadingDone, "the project opened again");
            // After reopening, one X step and exit with saving write x 18.200 into the .troj and
            // put the order in the saved project list.
            Manager<ImplantManager>().SetImplantMoveXAxis(true);
            Surgery.ExitSurgery(true);
            Until("textID: \"" + Order + "\"");
            Assert.Contains("<ImplantPos x=\"18.200\" y=\"4.000\" z=\"14.000\" />", File.ReadAllText(Path.Combine(folder, Order + ".troj")));
            Assert.True(FileManager.Instance.GetSavedProjectList.ContainsKey(Order));
        }

        [Theory]
        [InlineData(OrderProcessType.Rework, "toggleRequest", "Rework")]
        [InlineData(OrderProcessType.Confirm, "toggleConfirm", "Confirmed")]
        public void AnOrderRequestOrConfirmUploadsTheProjectAndChangesListAndTheOrderState(OrderProcessType type, string menu, string state)
        {
            OpenSample();
            Manager<ImplantManager>().SetImplantMoveXAxis(true);
            Do("toggle " + menu + " on");
            // Uploading sends the project as .proj, with the moved position, and a .txt that
            // reports the change.
            Manager<OrderManager>().UploadProject(type, ProjectListType.Project);
            Until("The upload is complete.");
            Assert.Contains("<ImplantPos x=\"18.200\" y=\"4.000\" z=\"14.000\" />", Uploaded(".proj"));
            Assert.Contains("position changed", Uploaded(".txt"));

            Do("click btnPopupCheck");
            Surgery.ExitSurgery(true);
            // Exit with saving returns to the saved tab. The one-second steps let each tab switch
            // finish before the next command.
            Until("toggleSavedOrder: toggle on");
            Engine.Step(1f);
            Do("click toggleOnlineOrder");
            Engine.Step(1f);
            Do("toggle toggleOnlyDiagnose off");
            StepUntil(() => GameObject.Find(Order)?.transform.Find("textOrderState") != null, "the order in the list of all orders");
            // The order's state text in the list of all orders must show the state that this
            // request or confirmation set.
            Assert.Equal(state, GameObject.Find(Order).transform.Find("textOrderState").GetComponent<UnityEngine.UI.Text>().text);

            Do("click " + Order);
            // Clicking the order again offers a fresh download from the server.
            Until("The order files will be downloaded from the server.");
        }

        [Fact]
        public void AnUploadWithoutImplantsWarnsAndClosesAndExitKeepsTheProject()
        {
            OpenSample();
            // With its only implant removed, the upload stops at a warning and never reaches the
            // uploading step.
            Manager<ImplantManager>().RemoveImplant(36);
            Manager<OrderManager>().UploadProject(OrderProcessType.Rework, ProjectListType.Project);
            Until("has no implant to upload.");
            Assert.DoesNotContain("Uploading the project", Screen());

            Do("click btnPopupCheck");
            Surgery.ExitSurgery(false);
            Until("textID: \"" + Order + "\"");
            // Exiting without saving keeps the downloaded .proj.
            Assert.True(File.Exists(Path.Combine(_data, "PROJECT", Order, Order + ".proj")));
        }

        /// <summary>The file of that kind the server got for the order, read back from the server.</summary>
        private string Uploaded(string extension)
        {
            // The server's log lines read "POST /uploads/<order>/<name> ... 200". Single requires
            // exactly one successful upload of this kind.
            string upload = _server.Server.Requests.Single(r => r.StartsWith("POST /uploads/" + Order + "/") && r.EndsWith(extension + " 200"));
            // The file name is the path token after the upload prefix. The same name is then read
            // back under files/<order>/.
            string name = upload.Split(' ')[1].Substring(("/uploads/" + Order + "/").Length);
            using var client = new System.Net.Http.HttpClient();
            return client.GetStringAsync(_server.Url + "files/" + Order + "/" + name).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// STLModelManager's rules under the section views: the cut of a model by a CT plane, and the density code from the CT.
    /// </summary>
    public sealed class SectionModelTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own persistent folder, which Dispose removes.
        /// </summary>
        private readonly string persistent = Path.Combine(Path.GetTempPath(), "sysatix-stl-" + Guid.NewGuid().ToString("N"));
        private readonly STLModelManager models;

        public SectionModelTests()
        {
            // Resetting the engine clears objects left by earlier tests, so FileManager.Instance
            // and the managers found here are the ones made below.
            Engine.Reset();
            Application.persistentDataPath = persistent;
            new GameObject("FileManager").AddComponent<FileManager>();
            models = new GameObject("SurgeryControl").AddComponent<STLModelManager>();
            // Initialize needs modelBase, a private field that the scene would fill, so reflection
            // sets it here.
            typeof(STLModelManager).GetField("modelBase", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(models, new GameObject("ModelBase").transform);
            models.Initialize();
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(persistent))
                Directory.Delete(persistent, true);
        }

        private static MeshFilter Mesh(Transform parent, params Vector3[] vertices)
        {
            // Each vertex is used once, in order, so three vertices make one triangle.
            var filter = new GameObject("0").AddComponent<MeshFilter>();
            filter.gameObject.AddComponent<MeshRenderer>();
            filter.transform.SetParent(parent);
            filter.sharedMesh = new Mesh { vertices = vertices, triangles = Enumerable.Range(0, vertices.Length).ToArray() };
            return filter;
        }

        private static void AssertSegment(Vector3 start, Vector3 end, List<SectionLinePosition> lines)
        {
            // Exact equality is used: the list must hold exactly one segment with these ends.
            Assert.True(lines.Single().vStartPos == start && lines.Single().vEndPos == end, "the segment from start to end");
        }

        [Fact]
        public void ATriangleCutByATopSectionGivesItsSegmentInTheSectionsPixelsClippedToTheSection()
        {
            MeshFilter[] triangle = { Mesh(null, new Vector3(-10f, -5f, 4f), new Vector3(10f, -5f, 4f), new Vector3(0f, 5f, 4f)) };
            // The list starts with one leftover entry, so the checks also show that GetSliceModel
            // rebuilds it instead of appending.
            var lines = new List<SectionLinePosition> { new SectionLinePosition() };

            models.GetSliceModel(Matrix4x4.identity, triangle, new Vector3(0f, 0f, 1f), Vector3.up, AxisDirection.DIR_Y_AXIS, true, ref lines, new Vector2(20f, 20f));
            // The y = 0 plane cuts the edges at x = 5 and x = -5, at z = 4. Section y is z minus
            // the section point's z, 4 - 1 = 3, giving (5, 3, 0) to (-5, 3, 0).
            AssertSegment(new Vector3(5f, 3f, 0f), new Vector3(-5f, 3f, 0f), lines);

            models.GetSliceModel(Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * 2f), triangle, Vector3.zero, Vector3.up, AxisDirection.DIR_Y_AXIS, true, ref lines, new Vector2(12f, 20f));
            // At scale 2 the cut lies at x = ±10 and z = 8. The 12-wide section clips it to ±6,
            // giving (6, 8, 0) to (-6, 8, 0).
            AssertSegment(new Vector3(6f, 8f, 0f), new Vector3(-6f, 8f, 0f), lines);

            models.GetSliceModel(Matrix4x4.identity, triangle, new Vector3(0f, 6f, 0f), Vector3.up, AxisDirection.DIR_Y_AXIS, true, ref lines, new Vector2(20f, 20f));
            // A plane at y = 6 passes above the triangle's top at y = 5, so it cuts nothing. With
            // no cast loaded, the cast slice is also empty.
            Assert.Empty(lines);
            models.GetSliceCastModel(Vector3.zero, Vector3.up, AxisDirection.DIR_Y_AXIS, true, ref lines, new Vector2(20f, 20f));
            Assert.Empty(lines);
        }

        [Fact]
        public void TheDensityCodeIsTheCTValueAtEachFixtureVertex()
        {
            // a 4 x 4 x 4 volume at 0.5 mm, voxel key k = slice * 16 + row * 4 + col holding 10 + 3k
            string folder = Path.Combine(persistent, "PROJECT", "CT");
            Directory.CreateDirectory(folder);
            // Writes a minimal m_CT.ctd: a header of integers and floats, then the 64 voxel bytes,
            // where key k holds 10 + 3k.
            using (var w = new BinaryWriter(File.Create(Path.Combine(folder, "m_CT.ctd"))))
            {
                foreach (int i in new[] { 1, 2, 1, 4, 4, 4 })
                    w.Write(i);
                foreach (float f in new[] { 1f, 1f, 1f, 0.5f, 0.5f })
                    w.Write(f);
                w.Write(0);
                w.Write(64);
                w.Write(Enumerable.Range(0, 64).Select(k => (byte)(10 + 3 * k)).ToArray());
            }
            // Loads that file through FileManager, from which the density code later reads.
            FileManager.Instance.CTDataFileLoadBytes("CT", "CT", null);

            // The fixture mesh sits under a child named IMPLANT of the implant model, the same
            // layout as the sample's implants.
            var implant = new ProjectImplantData { stlModel = new GameObject("IMPLANT_36"), fixColorMaterial = new Material(Shader.Find("SysaTix/ImplantVertexColor")) };
            var fixture = new GameObject("IMPLANT").transform;
            fixture.SetParent(implant.stlModel.transform);
            // voxel centres (col, row, slice) = (1, 2, 0), (3, 0, 2), (2, 1, 3): x = col - 1.5, y = 1.5 - slice, z = 1.5 - row
            MeshFilter mesh = Mesh(fixture, new Vector3(-0.5f, 1.5f, -0.5f), new Vector3(1.5f, -0.5f, 1.5f), new Vector3(0.5f, -1.5f, 0.5f));

            models.DisplayDensityOfSelectedImplant(implant);
            // The vertices hit keys 0*16 + 2*4 + 1 = 9, 2*16 + 0 + 3 = 35 and 3*16 + 4 + 2 = 54.
            // These give 10 + 27 = 37, 10 + 105 = 115 and 10 + 162 = 172 as green.
            Assert.Equal(new byte[] { 37, 115, 172 }, mesh.sharedMesh.colors32.Select(c => c.g));
            // Red is always 255 minus green, so the colour runs from red to green with the CT
            // value.
            Assert.All(mesh.sharedMesh.colors32, c => Assert.Equal(255, c.r + c.g));
            Assert.True(implant.isDensityOn);
        }
    }
}
