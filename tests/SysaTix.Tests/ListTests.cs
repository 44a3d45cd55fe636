/*
 * These tests drive the Player's List and FileLoader screens through console commands, then check
 * three things: the screen dump, the files written under the per-test data folder, and the request
 * log kept by the test server. Online tests go through OnlineList, which logs in and then changes
 * to the List scene directly. Offline tests boot against a closed port and usually import the
 * sample .mpack with LoadLocal first. Rows, Pull and OrderRequests let a test wait for pages to
 * arrive, drag the list, and count order fetches.
 */
using System.IO;
using System.Linq;
using SysaTix.Content.Loader;
using SysaTix.Core.Defines;
using SysaTix.Core.Sceen;
using SysaTix.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>
    /// The List and FileLoader screens: online orders behind a login (the test passes the device licence check by its
    /// own scene change), saved and local projects also offline.
    /// </summary>
    public class ListTests : PlayerScreen
    {
        #region Helpers
        private static int Rows()
        {
            // Counts the row objects under the scroll view's content, so a test can tell how many
            // orders the list has built so far.
            return GameObject.Find("scrollViewOrderList").GetComponent<ScrollRect>().content.childCount;
        }

        /// <summary>Drags the online list (up if positive) with the pointer held on it, as a finger pulling past its end, and lets go.</summary>
        private static void Pull(float y)
        {
            // Invariant culture keeps a dot as the decimal separator whatever the machine locale.
            // For example, y = 340 sends "mouse 400 640". The frame step after it lets the
            // ScrollRect take in the drag before the release.
            Do("mouse 400 300", "down scrollViewOrderList", "mouse 400 " + (300f + y).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Engine.Step(TestServer.Frame);
            // The release comes only after that frame, so the list sees the end of a drag. Pulling
            // up past the end loads the next page, and pulling down refreshes the first page.
            Do("up scrollViewOrderList");
            Engine.Step(TestServer.Frame);
        }

        private int OrderRequests()
        {
            // Each page fetch is one GET request with this prefix. The count shows whether a pull
            // asked the server for more.
            return _server.Server.Requests.Count(r => r.StartsWith("GET /api/me/orders?"));
        }
        #endregion

        [Fact]
        public void OnlineListShowsUserOrdersTabsAndPages()
        {
            // By default the list shows only orders at the diagnosis stage, which is four rows
            // here.
            OnlineList("R-24050109");
            string screen = Screen();
            Assert.Contains("textUserMail: \"Kim Minjun (doctor@sysatix.example)\"", screen);
            Assert.Contains("textOrderState: \"Diagnosis\"", screen);
            Assert.Contains("toggleOnlineOrder: toggle on", screen);
            Assert.Equal(4, Rows());

            // Turning the diagnosis filter off reloads the list from the first page: 12 rows out
            // of 15 orders in all.
            Do("toggle toggleOnlyDiagnose off");
            StepUntil(() => Rows() == 12, "the first page of all orders");
            Assert.Contains("textItemCount: \"15\"", Screen());
            // In a Unity ScrollRect, a vertical position of 1 means the top, so the reload also
            // scrolls the list back up.
            Assert.Equal(1f, GameObject.Find("scrollViewOrderList").GetComponent<ScrollRect>().verticalNormalizedPosition);

            // Pulling up by 340 brings the remaining 3 orders (12 + 3 = 15). Pulling down by 140
            // then replaces them with the first page again.
            Pull(340f);
            StepUntil(() => Rows() == 15, "the next page");
            Pull(-140f);
            StepUntil(() => Rows() == 12, "the refreshed first page");

            Do("click toggleSavedOrder");
            // The saved-orders tab lists nothing downloaded yet, so the online order R-24050101
            // must not appear.
            Assert.DoesNotContain("R-24050101", Screen());
        }

        [Fact]
        public void PickingAnOnlineOrderDownloadsItsFilesAndOpensTheProject()
        {
            OnlineList("R-24050109");
            // An order at the diagnosis stage asks for confirmation first. After confirming, the
            // download slider shows and the scene changes to Project.
            Do("click R-24050106");
            Until("The order files will be downloaded from the server.");
            Do("click btnPopupConfirm");
            Until("sliderDownload");
            StepUntil(() => SceneControl.Instance.GetCurrentSceneName == "Project", "the Project scene change");

            // The downloaded files go into PROJECT/<order>, and the order is entered in
            // _ProjectList.lob. SceneControl carries the list type and the order id into the
            // Project scene.
            string folder = Path.Combine(_data, "PROJECT", "R-24050106");
            foreach (string file in new[] { "R-24050106.proj", "m_R-24050106.ctd", "m_R-24050106.smd" })
                Assert.True(File.Exists(Path.Combine(folder, file)), file);
            Assert.Contains("fileName=\"R-24050106\"", File.ReadAllText(Path.Combine(_data, "PROJECT", "_ProjectList.lob")));
            Assert.Equal(ProjectListType.Project, SceneControl.Instance.ProjectFileType);
            Assert.Equal("R-24050106", SceneControl.Instance.ProjectOrderInfo);
        }

        [Fact]
        public void PagingStopsAtTheLastPageAndOrdersBeforeDiagnosisDoNotOpen()
        {
            OnlineList("R-24050109");
            Do("toggle toggleOnlyDiagnose off");
            StepUntil(() => Rows() == 12, "the first page of all orders");
            Pull(340f);
            StepUntil(() => Rows() == 15, "the next page");
            // Taken after the last page has arrived. A further pull of 500 plus a whole second of
            // frames must add no order request and no row, since all 15 orders are already shown.
            int requests = OrderRequests();

            Pull(500f);
            Engine.Step(1f);
            Assert.Equal(requests, OrderRequests());
            Assert.Equal(15, Rows());

            // R-24050101 is not at the diagnosis stage, so clicking it gives a message instead of
            // a download.
            Do("click R-24050101");
            Until("This order is not at the diagnosis stage.");
        }

        [Fact]
        public void OptionsFromTheListAreSavedAndAppliedAndLogoutLeadsToLogin()
        {
            OnlineList("R-24050109");
            // Each choice here shows up in option.xml below. The black background gives bg 0/0/0,
            // sound off gives sound False, toggleUniversal gives dental_type 2, and resolution
            // index 0 gives 1920 x 1080. The five sliders set values 1 to 5 in turn.
            Do("click btnOption", "click toggleBG_Black", "toggle toggleSound off", "click toggleUniversal", "toggle toggleFullscreen off", "select dropResolution 0");
            Do("slide sliderCTZoom 1", "slide sliderCTMove 2", "slide sliderSTLZoom 3", "slide sliderSTLMove 4", "slide sliderSTLRotate 5");
            // Opening the path writes "[OpenInFileBrowser] <data folder>" to the console log.
            // Deleting order files needs a confirmation and ends with "Deleted.".
            Do("click btnPathOpen", "click btnPopupConfirm", "click btnDeleteOrderFiles", "click btnPopupConfirm");
            Until("Deleted.");
            // Confirming the option dialog writes option.xml and applies the settings, which is
            // why fullscreen is already off on the Unity screen.
            Do("click btnPopupCheck", "click btnOptionConfirm");

            string options = File.ReadAllText(Path.Combine(_data, "OPTION", "option.xml"));
            Assert.Contains("bg_r=\"0\" bg_g=\"0\" bg_b=\"0\" ct_zoom=\"1\" ct_move=\"2\" stl_zoom=\"3\" stl_move=\"4\" stl_rotate=\"5\" sound=\"False\"", options);
            Assert.Contains("dental_type=\"2\" resolution_w=\"1920\" resolution_h=\"1080\" fullscreen=\"False\"", options);
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Contains("[OpenInFileBrowser] " + _data, _log.ToString());

            // Logging out takes a confirmation and then an acknowledgement. After that, the login
            // screen returns and SceneControl no longer counts the user as logged in.
            Do("click btnOption", "click btnLogout", "click btnPopupConfirm");
            Until("textPopup: \"Log out");
            Do("click btnPopupCheck", "click btnOptionConfirm");
            Until("btnLogin");
            Assert.False(SceneControl.Instance.IsLogin);
        }

        [Fact]
        public void FileLoaderSavesTheFilesOfAnMpackAsALocalProject()
        {
            OfflineList();
            // The "file" command gives the path that the next button's file choice uses, here the
            // sample package.
            Do("file " + Path.Combine(AppServer.DataPath, "sample.mpack"), "click btnLocalProjectLoad");
            // The loader's toggles report which parts it found in the package: CT data, project
            // and SMD.
            Until("toggleFindedCTD: toggle on");
            string screen = Screen();
            Assert.Contains("toggleFindedProj: toggle on", screen);
            Assert.Contains("toggleFindedSMD: toggle on", screen);
            Assert.Contains("textFileName: \"sample\"", screen);

            // Confirming saves the package as a local project. With no order id, the folder name
            // starts with "Not registered ". It holds a .troj and an m_<id>.ctd and is listed in
            // _LocalProjectList.lob.
            Do("click btnLoaderOk", "click toggleLocalProject");
            Until("textFileName: \"sample\"");
            // Single also checks that the fresh data folder holds exactly this one project.
            string folder = Directory.GetDirectories(Path.Combine(_data, "PROJECT")).Single();
            string id = Path.GetFileName(folder);
            Assert.StartsWith("Not registered ", id);
            Assert.True(File.Exists(Path.Combine(folder, id + ".troj")));
            Assert.True(File.Exists(Path.Combine(folder, "m_" + id + ".ctd")));
            Assert.Contains("fileName=\"" + id + "\"", File.ReadAllText(Path.Combine(_data, "PROJECT", "_LocalProjectList.lob")));
        }

        [Fact]
        public void LocalRowsShareOpenAndDelete()
        {
            OfflineList();
            string id = LoadLocal();
            string shared = Path.Combine(_data, "shared");
            // The project share writes a copy byte-equal to the stored .troj. The mpack share
            // writes a package larger than the CT file alone.
            Do("file " + shared + ".proj", "click btnLocalProjShare", "file " + shared + ".mpack", "click btnLocalMPackShare");
            Assert.Equal(File.ReadAllBytes(Path.Combine(_data, "PROJECT", id, id + ".troj")), File.ReadAllBytes(shared + ".proj"));
            Assert.True(new FileInfo(shared + ".mpack").Length > new FileInfo(Path.Combine(_data, "PROJECT", id, "m_" + id + ".ctd")).Length);

            // Delete and a row click each open their own confirmation. Cancel must leave the
            // project untouched before the real delete goes ahead.
            Do("click btnLocalProjDelete");
            Until("Delete the project sample?");
            Do("click btnPopupCancel", "click " + id);
            Until("Open the project sample?");
            Do("click btnPopupCancel", "click btnLocalProjDelete", "click btnPopupConfirm");
            Until("Deleted.");
            // One frame lets the list rebuild after the delete. The local tab then stays selected
            // with no row left.
            Engine.Step(TestServer.Frame);
            Assert.False(Directory.Exists(Path.Combine(_data, "PROJECT", id)));
            Assert.Contains("toggleLocalProject: toggle on", Screen());
            Assert.DoesNotContain("textFileName", Screen());
        }

        [Fact]
        public void BackupAndRestoreBringTheProjectsBack()
        {
            OfflineList();
            string id = LoadLocal();
            // The backup writes a single *_backup.r2lb file under BACKUP and opens its folder,
            // which the log records.
            Do("click btnOption", "click btnBackup", "click btnPopupConfirm");
            StepUntil(() => _log.ToString().Contains("[OpenInFileBrowser]"), "the backup's folder");
            string backup = Directory.GetFiles(Path.Combine(_data, "BACKUP")).Single();
            Assert.EndsWith("_backup.r2lb", backup);

            // The whole PROJECT folder is removed, so only the restore can bring back the CT file
            // and the row.
            Directory.Delete(Path.Combine(_data, "PROJECT"), true);
            Do("file " + backup, "click btnRestore", "click btnPopupConfirm");
            Until("Completed.");
            Assert.True(File.Exists(Path.Combine(_data, "PROJECT", id, "m_" + id + ".ctd")));
            Do("click btnPopupCheck", "click btnOptionConfirm", "click toggleLocalProject");
            Until("textFileName: \"sample\"");
        }

        [Fact]
        public void OfflineStartListsTheLocalAndSavedProjects()
        {
            OfflineList();
            string id = LoadLocal();
            // This registers the local project as a saved project straight through FileLoader,
            // skipping the UI.
            UnityEngine.Object.FindObjectOfType<FileLoader>().SaveProjectList(id, "saved sample", "2026-12-10", ProjectListType.SavedProj, null);

            // Booting again on the same data folder shows that both lists are read back from disk
            // at start.
            OfflineList();
            Assert.Contains("toggleLocalProject: toggle on", Screen());
            Assert.Contains("textFileName: \"sample\"", Screen());
            Do("click toggleSavedOrder");
            Until("textFileName: \"saved sample\"");
            // Sharing writes saved.proj outside PROJECT. Deleting the saved entry drops it from
            // _TempProjectList.lob but leaves that shared copy alone.
            Do("file " + Path.Combine(_data, "saved.proj"), "click btnSavedProjShare", "click btnSavedProjDelete", "click btnPopupConfirm");
            Until("Deleted.");
            Assert.True(File.Exists(Path.Combine(_data, "saved.proj")));
            Assert.DoesNotContain(id, File.ReadAllText(Path.Combine(_data, "PROJECT", "_TempProjectList.lob")));
        }
    }
}
