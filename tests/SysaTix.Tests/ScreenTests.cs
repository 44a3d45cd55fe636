using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Sceen;
using SysaTix.Player;
using UnityEngine;
using Xunit;

namespace SysaTix.Tests
{
    /// <summary>The first screens as the Player starts them, driven by its console commands, against the server stand-in.</summary>
    public class ScreenTests : PlayerScreen
    {
        [Fact]
        public void StartShowsLoginWithAppNameVersionAndTheServersHistory()
        {
            // Start is given the server URL and a piece of screen text: the login button here, and
            // a popup button or message in other tests.
            Start(_server.Url, "btnLogin");
            string screen = Screen();

            // The dump lists each element as name: "text"; the 1.0.0 shown here is the version the
            // newer release in the update test is compared against.
            Assert.Contains("textAppName: \"SysaTix\"", screen);
            Assert.Contains("textVersion: \"revision: 1.0.0\"", screen);
            Assert.Contains("First release of SysaTix", screen);
            Assert.Contains("labelMail: \"E-mail\"", screen);
            // No exception escaped into the engine while the screen came up.
            Assert.Empty(Engine.UnhandledExceptions);
        }

        [Fact]
        public void StartWithoutServerOffersOfflineModeThenTheList()
        {
            // With nothing answering at the given address, startup shows a popup with a check
            // button, and after it the offline-mode question.
            Start(ClosedPort(), "btnPopupCheck");
            Do("click btnPopupCheck");
            Until("offline mode");

            // Confirming the offline question moves to the List scene with offline mode on.
            Do("click btnPopupConfirm");
            StepUntil(() => SceneControl.Instance.GetCurrentSceneName == "List", "the List scene change");
            Assert.True(SceneControl.Instance.IsOffLineMode);
        }

        [Fact]
        public void NewerVersionOnTheServerOpensTheUpdatePageAndQuits()
        {
            _server.Server.Release("Lite", "1.1.0");
            Start(_server.Url, "new version (1.1.0)");

            Do("click btnPopupCheck");
            // Checking that popup opens the server's update page, seen as an OpenURL line in the
            // log, and asks the engine to quit.
            StepUntil(() => Engine.QuitRequested, "the quit");
            Assert.Contains("OpenURL: " + _server.Url + "update", _log.ToString());
        }

        [Fact]
        public void LogInGoesThroughTheDeviceCheckToCouponAndIsRememberedAtTheNextStart()
        {
            LogIn(Password);
            Until("btnSubmit");
            Assert.True(SceneControl.Instance.IsLogin);

            // A second Start in the same test finds mail and password filled in, so the login from
            // the first start was remembered.
            Start(_server.Url, "btnLogin");
            Assert.Contains("inputMail: input \"" + Doctor + "\"", Screen());
            Assert.Contains("inputPW: input \"" + Password + "\"", Screen());
        }

        [Fact]
        public void WrongPasswordShowsTheLoginFailure()
        {
            LogIn("wrong");
            Until("Login failed.");
            Assert.DoesNotContain("btnSubmit", Screen());
        }

        [Fact]
        public void SessionIdOnTheCommandLineLogsIn()
        {
            // Running the Player's own assembly through dotnet sends the session id through the
            // real command-line path; the data folder and server URL reach it as environment
            // variables.
            string player = typeof(Program).Assembly.Location;
            var start = new ProcessStartInfo("dotnet", $"\"{player}\" -sessionId:session-doctor-0001")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["SYSATIX_DATA"] = _data, ["SYSATIX_SERVER"] = _server.Url },
            };
            using (Process process = Process.Start(start))
            {
                process.StandardInput.WriteLine("wait 8");
                process.StandardInput.WriteLine("screen");
                // Closing standard input ends the command stream, and ReadToEnd returns once the
                // Player's output ends; WaitForExit allows it up to 30000 ms, or 30 seconds.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(30000));
                Assert.Contains("btnSubmit: button", output);
            }
        }

        [Fact]
        public void CouponIsRefusedAndClearedOrWarnedWhenTooShort()
        {
            LogIn(Password);
            Until("btnSubmit");

            // A complete three-part code of four characters each is refused: the fields are
            // emptied and no check popup opens.
            Do("type inputCoupon0 ABCD", "type inputCoupon1 EFGH", "type inputCoupon2 IJKL", "click btnSubmit");
            Until("inputCoupon2: input \"\"");
            Assert.DoesNotContain("btnPopupCheck", Screen());

            // With only two characters in the first field, a warning asks for the whole code and
            // the scene stays on Coupon.
            Do("type inputCoupon0 AB", "click btnSubmit");
            Until("Please enter the whole coupon code.");
            Assert.Equal("Coupon", SceneControl.Instance.GetCurrentSceneName);
        }

        [Fact]
        public void LanguageChosenOnLoginChangesTheTextsAndIsSavedWhenLoggingIn()
        {
            Start(_server.Url, "btnHistoryExit");
            // The dropdown's index 1 switches the texts to Korean, and that choice lands in
            // OPTION/option.xml under the data folder once the login succeeds.
            Do("click btnHistoryExit", "select dropLanguage 1");
            Until("labelMail: \"이메일\"");

            Do("type inputMail " + Doctor, "type inputPW " + Password, "click btnLogin");
            Until("btnSubmit");
            Assert.Contains("language=\"한국어\"", File.ReadAllText(Path.Combine(_data, "OPTION", "option.xml")));
        }

        [Fact]
        public void VersionButtonShowsTheUpdateHistory()
        {
            Start(_server.Url, "btnHistoryExit");
            Do("click btnHistoryExit");
            // The first history must be gone, or the Until below would match the old text without
            // btnVersion having done anything.
            StepUntil(() => !Screen().Contains("First release"), "the history closing");

            Do("click btnVersion");
            Until("First release of SysaTix");
        }

        [Fact]
        public void QuitAsksFirstAndMinimiseCallsThePlatform()
        {
            Start(_server.Url, "btnHistoryExit");
            Do("click btnHistoryExit", "click btnMinimize");
            // Minimise is passed to the platform's window controller, which shows up as a log
            // line.
            Assert.Contains("[WindowsController] Minimize", _log.ToString());

            // The quit command only asks; QuitRequested stays false until the question is
            // confirmed.
            Do("quit");
            Until("Do you want to quit SysaTix?");
            Assert.False(Engine.QuitRequested);

            Do("click btnPopupConfirm");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void PopupsWaitTheirTurnAndAnswerWithTheButtonPressed()
        {
            Start(_server.Url, "btnHistoryExit");
            Do("click btnHistoryExit");
            UIPopupManager popup = UIPopupManager.Instance;
            var answers = new List<PopupEvent>();

            // Opening two popups at once shows only the first; the second waits its turn.
            popup.PopupOpen(PopupButtonType.CONFIRM_CANCEL, "first", answers.Add);
            popup.PopupOpen(PopupButtonType.CHECK, "second", answers.Add);
            Assert.Contains("textPopup: \"first\"", Screen());
            Assert.DoesNotContain("btnPopupCheck", Screen());

            // Cancel answers the first popup with CANCEL, and only then does the second one
            // appear.
            Do("click btnPopupCancel");
            Assert.Equal(new[] { PopupEvent.CANCEL }, answers);
            Assert.Contains("textPopup: \"second\"", Screen());

            Do("click btnPopupCheck");
            Assert.Equal(new[] { PopupEvent.CANCEL, PopupEvent.CHECK }, answers);
            Assert.False(popup.IsOpenedPopup());

            // A TIMER popup opened without a callback shows no check button and closes by itself
            // as frames are stepped.
            popup.PopupOpen(PopupButtonType.TIMER, "saved");
            Assert.DoesNotContain("btnPopupCheck", Screen());
            StepUntil(() => !popup.IsOpenedPopup(), "the timed popup closing");

            // The warning's code line joins the enum's numeric value and the extra argument "7"
            // with a dash.
            popup.WarningOpen(ErrorCode.Login_Fail, new[] { "7" });
            Until("Login failed.");
            Assert.Contains($"Error code: {(int)ErrorCode.Login_Fail}-7", Screen());
        }
    }
}
