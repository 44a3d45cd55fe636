/*
 * Compares the running app version with the version in remote app metadata and reports the outcome
 * through a callback that carries a status and the history link. An empty version reports TEST,
 * and a missing network or missing metadata reports OFF_LINE. An equal or older remote version
 * passes at once. A newer remote version opens a one-button popup. In warning-only mode,
 * confirming it passes the check. Otherwise, confirming clears local data, opens the update link
 * and quits the app.
 */
using OBRANOR.Mobile.API.Common.Utility;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sceen;
using SysaTix.Core.RalsaBex;
using System;
using System.Text;
using UnityEngine;

namespace SysaTix.Core.Version
{
    /// <summary>
    /// 버전 체크 클래스
    /// </summary>
    /// 
    public class VersionControl : MonoBehaviour
    {
        private void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 버전 체크
        /// </summary>
        /// <param name="AppVersion"></param>
        /// <param name="isWarningOnly"></param>
        /// <param name="call"></param>
        public void VersionCheck(string AppVersion, bool isWarningOnly, Action<VersionCheckStatus, string> call)
        {
            // A null or empty version string skips all network work, and callers get TEST with an
            // empty link.
            if (string.IsNullOrEmpty(AppVersion))
            {
                call?.Invoke(VersionCheckStatus.TEST, string.Empty);
                return;
            }

            //Network Check..
            if (!NetworkEX.IsAlive())
            {
                call?.Invoke(VersionCheckStatus.OFF_LINE, string.Empty);
                return;
            }

            // The metadata callback fires asynchronously, and a null metaInfo is reported the same
            // way as having no network.
            RalsaBexEX.GetAppMetaInfo((AppMetaInfo metaInfo) =>
            {
                if (metaInfo != null)
                {
                    Debug.Log("revision : " + AppVersion + " / " + metaInfo.Version);

                    int currentVersion = ConvertUnitEX.Version2Int(AppVersion);
                    int nextVersion = ConvertUnitEX.Version2Int(metaInfo.Version);

                    // Both version strings go through Version2Int before comparing, and only a
                    // strictly greater remote value opens the update popup; equal results pass
                    // directly.
                    if (currentVersion < nextVersion)
                    {
                        VersionUpdate(true, metaInfo.Version, metaInfo.Url, isWarningOnly, () => call?.Invoke(VersionCheckStatus.PASS, metaInfo.HistoryUrl));
                    }
                    else
                    {
                        call?.Invoke(VersionCheckStatus.PASS, metaInfo.HistoryUrl);
                    }
                }
                else
                {
                    call?.Invoke(VersionCheckStatus.OFF_LINE, string.Empty);
                }
            });
        }

        /// <summary>
        /// Builds the popup text from language table entries, choosing a different pair of message
        /// keys for warning-only and forced modes. NextVersion is inserted into the formatted line
        /// only when isUp is set.
        /// </summary>
        private void VersionUpdate(bool isUp, string NextVersion, string UpdateURL, bool isWarningOnly, Action warned)
        {
            StringBuilder sb = new StringBuilder();

            if (isWarningOnly)
            {
                sb.AppendLine(FileManager.Instance.GetLanguageData(91034));
                sb.AppendLine();
                if (isUp)
                {
                    sb.AppendFormat(FileManager.Instance.GetLanguageData(91080), NextVersion);
                    sb.AppendLine();
                    sb.AppendLine();
                }
                sb.AppendLine(FileManager.Instance.GetLanguageData(99004));
            }
            else
            {
                sb.AppendLine(FileManager.Instance.GetLanguageData(91034));
                sb.AppendLine();
                if (isUp)
                {
                    sb.AppendFormat(FileManager.Instance.GetLanguageData(91035), NextVersion);
                    sb.AppendLine();
                    sb.AppendLine();
                }
                sb.AppendLine(FileManager.Instance.GetLanguageData(91004));
            }

            UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString(), (PopupEvent eventData) =>
            {
                // Any popup event other than Ok does nothing, so the caller's callback is not
                // invoked in that case.
                if (eventData == PopupEvent.Ok)
                {
                    if (!isWarningOnly)
                    {
                        //업데이트를 하는 경우 History 화면을 보는 기능 활성화
                        if (!string.IsNullOrEmpty(UpdateURL))
                        {
                            // The history flag is written to disk first. The history file,
                            // imported files and all projects are then removed before the update
                            // link opens. With an empty UpdateURL, confirming does nothing.
                            FileManager.Instance.GetOptionValue.showHistory = true;
                            FileManager.Instance.OptionSave();

                            FileManager.Instance.UpdateHistoryDelete(); //History File Remove

                            FileManager.Instance.PersistentListFolderDelete(); //외부에서 가져온 파일 삭제
                                                                               //project를 지우는 사실을 모르고 있음..
                            FileManager.Instance.ProjectDeleteAll();

                            Application.OpenURL(UpdateURL);
                            // IsQuitImmediate is set before Application.Quit. In this branch the
                            // VersionCheck callback is never invoked.
                            SceneControl.Instance.IsQuitImmediate = true;
                            Application.Quit();
                        }
                    }
                    else
                    {
                        warned?.Invoke();
                    }
                }
            });
        }
    }
}
