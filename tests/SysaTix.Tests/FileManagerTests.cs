using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Language;
using SysaTix.Core.Sceen;
using SysaTix.Core.Sound;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>FileManager's own public methods on a fresh persistent folder and the shipped StreamingAssets.</summary>
    public sealed class FileManagerTests : IDisposable
    {
        /// <summary>
        /// Seconds of engine time passed to each Engine.Step.
        /// </summary>
        private const float Frame = 0.02f;
        /// <summary>
        /// A new GUID per test instance keeps tests from seeing each other's files even though the
        /// engine paths are static.
        /// </summary>
        private readonly string persistent = Path.Combine(Path.GetTempPath(), "sysatix-fm-" + Guid.NewGuid().ToString("N"));

        public FileManagerTests()
        {
            Directory.CreateDirectory(persistent);
            // Both paths are static on Application and must be set before any FileManager is
            // created, since the files each test writes under them are what the loaders read.
            Application.persistentDataPath = persistent;
            Application.streamingAssetsPath = StreamingAssets();
        }

        public void Dispose()
        {
            // The engine is reset first, then the folder is deleted recursively with everything
            // the test wrote.
            Engine.Reset();
            Directory.Delete(persistent, true);
        }

        [Fact]
        public void LanguagePack_ListsLanguages_GivesTexts_IgnoresMissingLanguage()
        {
            FileManager fm = NewFileManager();
            var state = FileLoadState.NONE;
            // Only the header is loaded here; the state is read on the next line, so the callback
            // has already run by then.
            fm.LanguagePackHeaderLoadBytes(s => state = s);
            Assert.Equal(FileLoadState.SUCCESS, state);
            // The shipped pack lists exactly two languages, in this order.
            Assert.Equal(new[] { "English", "한국어" }, fm.GetLanguages());

            foreach (string language in fm.GetLanguages())
            {
                // Loading a language's data makes it current, and every int constant of
                // LanguageDataType must then have a non-empty text in it.
                fm.LanguagePackDataLoadBytes(language);
                Assert.Equal(language, fm.CurrentLanguage);
                foreach (FieldInfo key in typeof(LanguageDataType).GetFields())
                    Assert.NotEmpty(fm.GetLanguageData((int)key.GetValue(null)));
            }
            // The loop ends on the last listed language, so the Korean pack is current, and key
            // 99001 is a format string taking the error code 2005.
            Assert.Equal("오류 코드: 2005", string.Format(fm.GetLanguageData(99001), 2005));

            // An unknown language leaves the current one, Korean, unchanged, and an unknown key
            // gives an empty string rather than null or an exception.
            fm.LanguagePackDataLoadBytes("Deutsch");
            Assert.Equal("한국어", fm.CurrentLanguage);
            Assert.Equal(string.Empty, fm.GetLanguageData(12345));

            // Only the first 20 bytes of the shipped pack are copied into the persistent folder,
            // and the header load then reports LOAD_FAIL, so the persistent copy is read in place
            // of the untouched shipped file.
            Write("LANGUAGE/language.lng", File.ReadAllBytes(Shipped("LANGUAGE/language.lng"))[..20]);
            fm.LanguagePackHeaderLoadBytes(s => state = s);
            Assert.Equal(FileLoadState.LOAD_FAIL, state);
        }

        [Fact]
        public void ShippedListsAndPacks_Load_DamagedPackFails()
        {
            FileManager fm = NewFileManager();
            var failures = new List<ErrorCode>();
            // The callback is called once for each failure with its ErrorCode; with the shipped
            // files none are reported.
            fm.ListFilesLoadBytes((code, state) => failures.Add(code));
            Assert.Empty(failures);

            // Lookups go by company, brand and implant code; STD4511 has diameter 4.5 and length
            // 11.5, and its model has 32 faces.
            ImplantDetail implant = fm.GetImplantBrandDetailDataByCode("CTS", "STD", "STD4511");
            Assert.Equal((4.5f, 11.5f), (implant.diameter, implant.length));
            Assert.Equal(32, fm.GetImplantBrandModelDataByCode("CTS", "STD", implant).faceCount);
            string baseTypeName = null;
            float offsetHeight = -1f;
            // The abutment header for type 0, subtype 0 at that diameter is found, and its base
            // type name and offset height come back through the ref arguments; only the name is
            // checked.
            Assert.NotNull(fm.GetAbutmentModelHeaderByCode(0, 0, "CTS", "STD", implant.diameter, ref baseTypeName, ref offsetHeight));
            Assert.Equal("Straight", baseTypeName);

            Transform pin = new GameObject("pin").transform;
            var loaded = FileLoadState.NONE;
            // The pin model is loaded as the first child of the given transform with the given
            // material, and its mesh must have 72 vertices.
            fm.AnchorPinModelLoadBytes(new ProjectAnchorPinData { anchorPinMaterial = new Material(Shader.Find("Standard")) }, pin, s => loaded = s);
            Assert.Equal(FileLoadState.SUCCESS, loaded);
            Assert.Equal(24 * 3, pin.GetChild(0).GetComponent<MeshFilter>().mesh.vertices.Length);

            // Dropping the last 50 bytes of a copy of this pack makes the next list load report
            // exactly one failure, the failure list having been empty before.
            Write("IMPLANT/Contoso/Standard.pack", File.ReadAllBytes(Shipped("IMPLANT/Contoso/Standard.pack"))[..^50]);
            fm.ListFilesLoadBytes((code, state) => failures.Add(code));
            Assert.Equal(new[] { ErrorCode.Implant_Model_Pack_Loading_Fail }, failures);
        }

        [Fact]
        public void Options_SaveThenLoad()
        {
            FileManager fm = NewFileManager();
            // The returned object is changed in place and then saved, so the test relies on
            // GetOptionValue handing out the manager's own option object.
            OptionValue option = fm.GetOptionValue;
            option.language = "한국어";
            option.projectBGColor = new Color(0f, 0.2f, 0.1f, 1f);
            option.stlCamRotateSpeed = -2.5f;
            option.useEffectSound = true;
            option.showHistory = false;
            option.dentalType = DentalType.Universal;
            option.resolution_w = 1280;
            option.resolution_h = 720;
            option.fullscreen = true;
            Assert.True(fm.OptionSave());

            // A second manager loads the saved file, and every field set above must come back
            // unchanged, the Korean language name and the negative speed included.
            fm = NewFileManager();
            fm.OptionLoadBytes();
            option = fm.GetOptionValue;
            Assert.Equal(("한국어", new Color(0f, 0.2f, 0.1f, 1f), -2.5f, true, false, DentalType.Universal, 1280, 720, true),
                (option.language, option.projectBGColor, option.stlCamRotateSpeed, option.useEffectSound, option.showHistory, option.dentalType, option.resolution_w, option.resolution_h, option.fullscreen));

            // A white background does not survive: after saving and reloading it reads as
            // OptionValue.DefaultBGColor.
            option.projectBGColor = Color.white;
            fm.OptionSave();
            fm = NewFileManager();
            fm.OptionLoadBytes();
            Assert.Equal(OptionValue.DefaultBGColor, fm.GetOptionValue.projectBGColor);
        }

        [Fact]
        public void LoginInfo_SaveThenLoad_EncryptedOnDisk()
        {
            FileManager fm = NewFileManager();
            // The non-ASCII ö checks that the text round-trips as Unicode.
            Assert.True(fm.LoginInfoSave("doctor@example.com", "pa55wörd"));
            // The saved file, read as UTF-8, must hold neither the address nor the password in
            // plain form.
            string disk = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(persistent, "OPTION/loginEncInfo.opt")));
            Assert.DoesNotContain("doctor", disk);
            Assert.DoesNotContain("pa55", disk);

            fm = NewFileManager();
            // A new manager loads the file back and recovers both values exactly.
            fm.LoginInfoLoadBytes();
            Assert.Equal(("doctor@example.com", "pa55wörd"), (fm.GetLoginEMail, fm.GetLoginPW));
        }

        [Fact]
        public void ProjectFile_LoadThenSave_KeepsImplantsPinsAndUnknownElements()
        {
            // A version 1.2.1 project with one implant under tooth number 16, one anchor pin, and
            // a Custom element with a child Part that belongs to neither the implant nor the pin
            // data, which must survive a save.
            Write("PROJECT/ORD1/ORD1.proj", Encoding.UTF8.GetBytes(
                "<Project HighVersion=\"1\" MidVersion=\"2\" LowVersion=\"1\"><Sheet Id=\"ORD1\" SeriesInstanceUID=\"1.2\"/>" +
                "<ImplantDataGroup><ImplantData Num=\"16\"><ImplantCompany Company=\"Contoso\" Code=\"CTS\"/><BrandName Brand=\"Standard\" Code=\"STD\"/>" +
                "<ImplantName Implant=\"Standard_D4.0_L10.0\" Code=\"STD4010\"/><ImplantSize Diameter=\"4.00\" Length=\"10.00\"/>" +
                "<ImplantType AbtmentType=\"0\" AbtmentSubType=\"0\"/><ImplantRotate x=\"0\" y=\"0\" z=\"0\" w=\"1\" Yaw=\"15\"/>" +
                "<ImplantPos x=\"10.5\" y=\"-3.25\" z=\"7\"/></ImplantData></ImplantDataGroup>" +
                "<AnchorPinDataGroup><AnchorPinData><AnchorPinType Type=\"0\"/><AnchorPinPos x=\"1\" y=\"2\" z=\"3\"/>" +
                "<AnchorPinRotate x=\"0\" y=\"0\" z=\"0\" w=\"1\"/></AnchorPinData></AnchorPinDataGroup>" +
                "<Custom note=\"kept\"><Part/></Custom></Project>"));
            FileManager fm = NewFileManager();
            var state = FileLoadState.NONE;
            // The first load, with false, reads ORD1.proj; the implant is then moved so the save
            // records a position different from the file's ImplantPos.
            fm.ProjectFileLoadBytes("ORD1", "ORD1", false, s => state = s);
            Assert.Equal(FileLoadState.SUCCESS, state);
            fm.ProjImplantDatas[16].currentPosition = new Vector3(1f, 2f, 3f);
            // The save is read back below from ORD1.troj in the same folder.
            Assert.True(fm.ProjectFileSave("ORD1", "ORD1"));

            fm = NewFileManager();
            // Loading again with true gives the position set before saving as currentPosition
            // while originPosition stays the file's ImplantPos (10.5, -3.25, 7), so the saved data
            // is what is read.
            fm.ProjectFileLoadBytes("ORD1", "ORD1", true, s => state = s);
            Assert.Equal(FileLoadState.SUCCESS, state);
            ProjectImplantData implant = fm.ProjImplantDatas[16];
            // Implants are keyed by tooth number and anchor pins from 1; code, length and yaw come
            // through as written.
            Assert.Equal(("CTS", "STD4010", 10f, 15f), (implant.currentCompanyCode, implant.currentImplantCode, implant.currentLength, implant.currentRotateYaw));
            Assert.Equal((new Vector3(1f, 2f, 3f), new Vector3(10.5f, -3.25f, 7f)), (implant.currentPosition, implant.originPosition));
            Assert.Equal((0, new Vector3(1f, 2f, 3f)), (fm.ProjAnchorPinDatas[1].currentPinType, fm.ProjAnchorPinDatas[1].currentPosition));
            var saved = new XmlDocument();
            saved.Load(Path.Combine(persistent, "PROJECT/ORD1/ORD1.troj"));
            // The Custom element with its child and the Sheet element are both written back into
            // the saved XML.
            Assert.NotNull(saved.SelectSingleNode("Project/Custom[@note='kept']/Part"));
            Assert.NotNull(saved.SelectSingleNode("Project/Sheet[@Id='ORD1']"));
        }

        [Fact]
        public void MobilePack_ReadsEncryptedAndPlain_RefusesTampered()
        {
            // A minimal project, a version 1.2.1 CT file with one single-pixel run, and an .smd
            // body; only the hashed form of the body after its first four bytes goes to disk.
            byte[] proj = Encoding.UTF8.GetBytes("<Project HighVersion=\"1\" MidVersion=\"0\" LowVersion=\"0\"/>");
            byte[] ctd = Ct(1, 2, 1, (5, new byte[] { 7 }));
            byte[] smdBody = Bytes(w =>
            {
                w.Write(new byte[4]);
                w.Write(1); w.Write(1); w.Write(0); w.Write(1);
                w.Write(new byte[204]); w.Write(1); w.Write(236); w.Write(0);
                w.Write(new byte[50]);
            });
            Write("PROJECT/ORD2/ORD2.troj", proj);
            Write("PROJECT/ORD2/m_ORD2.ctd", ctd);
            // Hashed puts four zero bytes and a 16-byte MD5 before the payload; smdBody's own
            // first four bytes are zero, so reading the pack gives back smdBody, the payload
            // behind four zero bytes with the hash gone.
            Write("PROJECT/ORD2/m_ORD2.smd", Hashed(smdBody[4..]));
            FileManager fm = NewFileManager();
            byte[] mpack = null;
            // The pack is built from ORD2's project, CT and hashed .smd files and begins with the
            // ASCII bytes "AES".
            Assert.True(fm.GetMobilePackToBinary("ORD2", ref mpack));
            Assert.Equal("AES", Encoding.ASCII.GetString(mpack, 0, 3));

            // ReadMobilePack returns the contained files keyed by extension, and the .proj bytes
            // are those of the .troj written above.
            Dictionary<string, byte[]> files = fm.ReadMobilePack(mpack, null);
            Assert.Equal(proj, files[".proj"]);
            Assert.Equal(ctd, files[".ctd"]);
            Assert.Equal(smdBody, files[".smd"]);

            bool isNewer = false;
            // A plain pack opens with three int32 values, then four int32 lengths, only the first
            // two non-zero, then those two payloads in order; reading this one calls the callback.
            byte[] plain = Bytes(w =>
            {
                w.Write(1); w.Write(3); w.Write(0);
                w.Write(proj.Length); w.Write(ctd.Length); w.Write(0); w.Write(0);
                w.Write(proj); w.Write(ctd);
            });
            files = fm.ReadMobilePack(plain, () => isNewer = true);
            Assert.True(isNewer);
            // Entries of length zero give no key, so only .ctd and .proj are present.
            Assert.Equal(new[] { ".ctd", ".proj" }, files.Keys.OrderBy(k => k));
            Assert.Equal(ctd, files[".ctd"]);

            // Flipping one bit 40 bytes from the end of the encrypted pack makes ReadMobilePack
            // return null instead of files.
            mpack[^40] ^= 1;
            Assert.Null(fm.ReadMobilePack(mpack, null));
        }

        [Fact]
        public void CtData_ReadsHeaderAndRuns_PlainOrHashed()
        {
            // Runs start at indexes 5 and 20 and fill consecutive indexes, so 5, 6, 7 hold 10, 20,
            // 30 and 20, 21 hold 40, 50.
            Write("PROJECT/ORD3/m_ORD3.ctd", Ct(1, 2, 1, (5, new byte[] { 10, 20, 30 }), (20, new byte[] { 40, 50 })));
            FileManager fm = NewFileManager();
            var state = FileLoadState.NONE;
            fm.CTDataFileLoadBytes("ORD3", "ORD3", s => state = s);
            Assert.Equal(FileLoadState.SUCCESS, state);
            CTDataHead head = fm.CTDataHeadInfo;
            // Version 1.2.1 reads as 10201 (1 × 10000 + 2 × 100 + 1); the volume is 4 by 3 by 2,
            // with depth scale 0.5 and pixel spacing 0.3.
            Assert.Equal((10201u, 4, 3, 2, 0.5f, 0.3f), (fm.GetCTDHeaderVersion, head.CTWidth, head.CTHeight, head.CTDepth, head.CTDepthScale, head.pixelSpacing));
            Assert.Equal(new byte[] { 10, 20, 30, 40, 50 }, new uint[] { 5, 6, 7, 20, 21 }.Select(i => fm.CTPixels.TryGetValue(i, out byte p) ? p : (byte)0));
            // Pixels are kept only at run indexes, so index 8, between the runs, has no entry.
            Assert.False(fm.CTPixels.TryGetValue(8, out _));

            // Version 1.0.0 in the hashed form, the older layout with no depth scale and a type
            // byte before each pixel, still loads, giving version 10000 and pixel 10 at index 5.
            byte[] hashed = Hashed(Ct(1, 0, 0, (5, new byte[] { 10 })));
            Write("PROJECT/ORD3/m_ORD3.ctd", hashed);
            fm = NewFileManager();
            fm.CTDataFileLoadBytes("ORD3", "ORD3", s => state = s);
            Assert.Equal((FileLoadState.SUCCESS, 10000u, 0.3f), (state, fm.GetCTDHeaderVersion, fm.CTDataHeadInfo.pixelSpacing));
            Assert.True(fm.CTPixels.TryGetValue(5, out byte pixel) && pixel == 10);

            // Flipping a bit of the last payload byte leaves the stored MD5 no longer matching the
            // payload, and the load reports LOAD_FAIL.
            hashed[^1] ^= 1;
            Write("PROJECT/ORD3/m_ORD3.ctd", hashed);
            fm = NewFileManager();
            fm.CTDataFileLoadBytes("ORD3", "ORD3", s => state = s);
            Assert.Equal(FileLoadState.LOAD_FAIL, state);
        }

        [Fact]
        public void ProjectFolder_BackupThenRestore()
        {
            // A project list, a project file and a CT file are written under PROJECT before the
            // backup.
            Write("PROJECT/_ProjectList.lob", Encoding.UTF8.GetBytes("<ProjectFiles />"));
            Write("PROJECT/ORD1/ORD1.proj", Encoding.UTF8.GetBytes("<Project/>"));
            Write("PROJECT/ORD1/m_ORD1.ctd", new byte[] { 1, 2, 3 });
            // The popup scene must exist first, since the backup reports to its popup and
            // FileManager.Instance is the manager that scene creates.
            UIPopupManager popup = PopupScene();
            // The download popup opens at once and closes when the backup finishes, in
            // continuations that run only as frames are stepped.
            FileManager.Instance.StartBackup();
            Assert.True(popup.IsDownloadOpened());
            RunUntil(() => !popup.IsDownloadOpened());
            // Exactly one archive named SysaTix_*_backup.r2lb must exist in BACKUP.
            string backup = Directory.GetFiles(Path.Combine(persistent, "BACKUP"), "SysaTix_*_backup.r2lb").Single();

            Directory.Delete(Path.Combine(persistent, "PROJECT"), true);
            // The whole PROJECT folder is removed and restored from the archive; the restore is
            // done when a popup is open with the download popup closed, and every file must come
            // back byte for byte with no unhandled exception.
            FileManager.Instance.StartRestore(backup, FilePath.GetPersistentPath() + "PROJECT/");
            RunUntil(() => popup.IsOpenedPopup() && !popup.IsDownloadOpened());
            Assert.Equal("<ProjectFiles />", File.ReadAllText(Path.Combine(persistent, "PROJECT/_ProjectList.lob")));
            Assert.Equal("<Project/>", File.ReadAllText(Path.Combine(persistent, "PROJECT/ORD1/ORD1.proj")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(persistent, "PROJECT/ORD1/m_ORD1.ctd")));
            Assert.Empty(Engine.UnhandledExceptions);

            // Popups are closed between cases so the wait sees the new result popup; the English
            // pack is loaded so the result text can be checked for its English ending.
            popup.CloseAll();
            FileManager.Instance.LanguagePackHeaderLoadBytes(null);
            FileManager.Instance.LanguagePackDataLoadBytes("English");
            // Cutting the archive's last byte makes the restore fail, and the popup text ends with
            // "Failed.".
            File.WriteAllBytes(backup, File.ReadAllBytes(backup)[..^1]);
            FileManager.Instance.StartRestore(backup, FilePath.GetPersistentPath() + "PROJECT/");
            RunUntil(() => popup.IsOpenedPopup() && !popup.IsDownloadOpened());
            Assert.EndsWith("Failed.", GameObject.Find("textPopup").GetComponent<Text>().text.TrimEnd());

            popup.CloseAll();
            // A file that starts with "PK" but is not a zip, given straight to
            // RestoreProjectToZip, must also end in the failure text.
            File.WriteAllBytes(backup, Encoding.UTF8.GetBytes("PK not a zip"));
            FileManager.Instance.RestoreProjectToZip(backup, FilePath.GetPersistentPath() + "PROJECT/");
            RunUntil(() => popup.IsOpenedPopup() && !popup.IsDownloadOpened());
            Assert.EndsWith("Failed.", GameObject.Find("textPopup").GetComponent<Text>().text.TrimEnd());
        }

        #region Helpers

        private static string StreamingAssets([CallerFilePath] string here = "")
        {
            // CallerFilePath fills in this file's path at build time; two levels above its folder
            // is the repository root, where src/Assets/StreamingAssets holds the shipped files, so
            // the source tree must be present where the tests run.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "src", "Assets", "StreamingAssets"));
        }

        private static string Shipped(string relativePath)
        {
            // Depends on the constructor having set Application.streamingAssetsPath.
            return Path.Combine(Application.streamingAssetsPath, relativePath);
        }

        private static FileManager NewFileManager()
        {
            // Each call resets the engine before adding the component, which is how a test gets a
            // second manager to read back what the first saved.
            Engine.Reset();
            return new GameObject("FileManager").AddComponent<FileManager>();
        }

        private void Write(string relativePath, byte[] bytes)
        {
            string path = Path.Combine(persistent, relativePath);
            // Parent folders are created first, so nested paths such as PROJECT/ORD1/ORD1.proj
            // work on an empty folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }

        private static byte[] Bytes(Action<BinaryWriter> write)
        {
            using (var ms = new MemoryStream())
            {
                // Disposing the writer closes the MemoryStream, but ToArray still works on a
                // closed MemoryStream, so the bytes are taken after every write has been flushed.
                using (var w = new BinaryWriter(ms))
                    write(w);
                return ms.ToArray();
            }
        }

        /// <summary>A .smd/.ctd as the hashed form: int32 0, MD5 of the payload, payload.</summary>
        private static byte[] Hashed(byte[] payload)
        {
            // The result is 20 bytes longer than the payload: four zero bytes and a 16-byte hash
            // in front.
            return new byte[4].Concat(MD5.HashData(payload)).Concat(payload).ToArray();
        }

        /// <summary>A 4x3x2 CT volume with the given runs; version 1.2.1 on stores one byte a pixel, before it type and pixel.</summary>
        private static byte[] Ct(int high, int mid, int low, params (int index, byte[] pixels)[] runs)
        {
            // Versions are compared as high × 10000 + mid × 100 + low, so 1.2.1 gives 10201 and
            // the new layout, while 1.0.0 gives 10000 and the old one.
            bool isPixelOnly = 10201 <= high * 10000 + mid * 100 + low;
            return Bytes(w =>
            {
                // Three int32 version parts, three int32 dimensions, two floats, the depth scale
                // only in the new layout, two more floats, then each run as an int32 start index,
                // an int32 count and its pixels.
                w.Write(high); w.Write(mid); w.Write(low);
                w.Write(4); w.Write(3); w.Write(2);
                w.Write(1f); w.Write(1f);
                if (isPixelOnly)
                    w.Write(0.5f);
                w.Write(0.3f); w.Write(0.3f);
                foreach (var run in runs)
                {
                    w.Write(run.index); w.Write(run.pixels.Length);
                    foreach (byte pixel in run.pixels)
                    {
                        if (!isPixelOnly)
                            w.Write((byte)1);
                        w.Write(pixel);
                    }
                }
            });
        }

        /// <summary>
        /// The popup scene the backup and restore report to, with FileManager and SoundManager beside it. SceneControl is
        /// only looked up (SoundManager asks it for the scene's name), so its start sequence is kept from running.
        /// </summary>
        private static UIPopupManager PopupScene()
        {
            // The popup is captured by the builder and stays null until the scene loads, which
            // happens in the first frame stepped after LoadSceneAsync.
            UIPopupManager popup = null;
            Engine.Reset();
            Engine.RegisterScene("UIPopup", () =>
            {
                new GameObject("FileManager").AddComponent<FileManager>();
                new GameObject("SoundManager").AddComponent<SoundManager>();
                new GameObject("SceneControl").AddComponent<SceneControl>();
                SceneControl.Instance.enabled = false;
                popup = new GameObject("UIPopup").AddComponent<UIPopupManager>();
                // Panels are set inside the builder, before scene wiring fills in the fields still
                // null.
                SetPanel(popup, "panelPopup", Child<Text>("textPopup"));
                SetPanel(popup, "panelDownload", Child<Text>("textDownload"), Child<Text>("textProgress"), Child<Slider>("sliderProgress"));
            });
            SceneManager.LoadSceneAsync("UIPopup");
            Engine.Step(Frame);
            return popup;
        }

        /// <summary>The panel's objects, as the scene holds them; the scene fills in the rest of the panel.</summary>
        private static void SetPanel(UIPopupManager popup, string field, params GameObject[] objs)
        {
            // The private field must be named exactly as given, since GetField returns null for a
            // wrong name and SetValue then throws; each call replaces the whole PanelObject.
            typeof(UIPopupManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, new UIPopupManager.PanelObject { objs = objs });
        }

        private static GameObject Child<T>(string name) where T : Component
        {
            // Returns the GameObject rather than the component; its name is what GameObject.Find
            // looks up in the backup test.
            return new GameObject(name).AddComponent<T>().gameObject;
        }

        /// <summary>Steps frames until done; FileManager's awaited continuations run in them, as in Unity.</summary>
        private static void RunUntil(Func<bool> done, double timeoutSeconds = 10)
        {
            // The timeout is real wall-clock time, not engine time, and is checked before each
            // frame, so a condition never met fails with "timed out" after about ten seconds.
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < timeoutSeconds, "timed out");
                Engine.Step(Frame);
                // The 5 ms real pause after each frame means ten seconds allow at most about 2000
                // frames.
                Thread.Sleep(5);
            }
        }

        #endregion
    }
}
