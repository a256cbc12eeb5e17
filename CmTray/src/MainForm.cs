/*
 * Runs a hidden tray application whose only visible parts are the NotifyIcon, its context menu and
 * the secondary windows it opens. WndProc receives custom window messages: WM_CMCONTENTUPDATE
 * codes are turned into shared static UpdatesManager state (percent, seconds left, completion
 * flags) and into calls to the On* handlers, which move each task through download, unzip, install
 * and script completion, then chain to the next task that is not yet installed. WM_CMNOTIFY
 * device, error, login and registration events are routed to CheckDeviceConnection and to the
 * tray-tip helpers. UpdatesManager.bGetNow gates most of this flow: it is raised when an install
 * run starts and cleared on errors or when every task is installed, and RefreshTrayMenuEnableState
 * reads it to enable or disable menu items. Secondary windows are kept in static fields and reused
 * while they are open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using ContentMgrLib;

namespace CmTray
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set in the constructor to the single running instance, so that static code can reach the
        /// tray icon; showLoginMessage and showRegMessage show their tips through this reference.
        /// </summary>
        public static MainForm ThisForm;
        /// <summary>
        /// Each of these static fields holds the open instance of one secondary window, or null
        /// when that window is not open. The menu handlers reuse a non-null instance by restoring
        /// and activating it instead of creating a second window.
        /// </summary>
        public static LoginForm xLoginForm = null;
        public static BackupsForm xBackupsForm = null;
        public static DevicesForm xDevicesForm = null;
        public static PreferencesForm xPreferencesForm = null;
        public static UpdatesForm xUpdatesForm = null;
        /// <summary>
        /// The update-progress window. Several On* handlers close it and reset this field to null,
        /// so that the next ShowUpdatingForm call builds a fresh window; OnDownloadCompleted only
        /// hides it, which keeps the reference for later handlers.
        /// </summary>
        public static UpdatingForm xUpdatingForm = null;
        public static AboutForm xAboutForm = null;
        /// <summary>
        /// The checked entry of the language submenu. UpdateLanguageMenu reassigns it each time it
        /// rebuilds the submenu, and tsmiChooseALanguage_DropDownItemClicked compares the clicked
        /// item against it to skip a re-selection of the current language.
        /// </summary>
        private ToolStripMenuItem m_oCurrentLanguageItem;
        /// <summary>
        /// A re-entrancy guard for DetectBackup. Its modal MessageBox pumps window messages, so a
        /// device-change message that arrives while the question is open would run DetectBackup
        /// again. The flag stops a second, stacked backup question from appearing.
        /// </summary>
        private static bool bShowingBackupTip = false;
        /// <summary>
        /// InitializeComponent has to run before InitTray, because InitTray writes to niTray and to
        /// the menu items that it creates. The splash window is shown modally, so the constructor
        /// does not return, and the Load event cannot fire, until the splash window closes.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // ThisForm is assigned before the splash window's modal loop starts, so message
            // handlers that run during the splash can already reach this instance.
            ThisForm = this;
            InitTray();
            SplashForm xSplashForm = new SplashForm();
            xSplashForm.WindowState = FormWindowState.Normal;
            xSplashForm.ShowDialog();
        }
        /// <summary>
        /// Runs after the constructor and the splash. It hides the form, clears the stored CMAP
        /// updating info, starts the reminder timer and performs the first-run device check. The
        /// order matters because CheckDeviceConnection can open modal dialogs and run an update
        /// check, and timerRemind's ticks are dispatched only while those dialogs pump messages.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            MxLog.Info("MainForm_Load");
            // The designer already sets the form to minimized with no taskbar entry and no icon.
            // Setting Visible to false here also keeps the empty dialog frame from ever appearing,
            // which leaves the tray icon as the only user interface.
            Visible = false;
            UpdatesRegistry.ClearCmapUpdatingInfo();
            timerRemind.Start();
            // With bFirstRun set to true, CheckDeviceConnection skips the connected/disconnected
            // tip and clears leftover updating info. It also prompts for login and checks for new
            // data no matter what value bConnecting has.
            CheckDeviceConnection(true, false);
        }
        /// <summary>
        /// niTray_BalloonTipClicked opens the updates window only when the balloon text equals
        /// New_updates_available_click_to_detail. For that reason this method is the one that must
        /// be used whenever a click on the tip should lead to the updates list.
        /// </summary>
        private void ShowUpdatesAvailableTip()
        {
            ShowTrayTip(3000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.New_updates_available_click_to_detail, ToolTipIcon.Info);
        }
        /// <summary>
        /// Recomputes the Enabled state of the menu items from global state, and has to be called
        /// again after any change to bGetNow, bCheckNewData, the login state or the form fields.
        /// Rules: the update-check items are off while a check runs or the updates window is open;
        /// Activate needs a connected device, no install run and a login; Backups needs a connected
        /// device and no install run; Devices is off during a run; Language is off while
        /// preferences are open. Example: connected device, bGetNow false, not logged in: Activate
        /// is disabled and Backups is enabled.
        /// </summary>
        public void RefreshTrayMenuEnableState()
        {
            bool bDeviceConnected = false;
            bDeviceConnected = GlobalManager.IsDeviceConnected();
            // While bCheckNewData is set, CheckNewData is inside its DoEvents loop. Disabling both
            // check items keeps a menu click during that loop from starting a second check;
            // CheckNewData would only return false in that case.
            if (GlobalManager.bCheckNewData || xUpdatesForm != null)
            {
                tsmiCheckForUpdatesAutomatically.Enabled = false;
                tsmiCheckForUpdatesNow.Enabled = false;
            }
            else
            {
                tsmiCheckForUpdatesAutomatically.Enabled = true;
                tsmiCheckForUpdatesNow.Enabled = true;
            }
            if (bDeviceConnected)
            {
                // During an install run the device content is being changed, so activation and
                // backups are blocked even though the device is connected.
                if (UpdatesManager.bGetNow)
                {
                    tsmiActivateNewFeature.Enabled = false;
                    tsmiBackups.Enabled = false;
                }
                else
                {
                    if (GlobalManager.IsLogined())
                    {
                        tsmiActivateNewFeature.Enabled = true;
                    }
                    else
                    {
                        tsmiActivateNewFeature.Enabled = false;
                    }
                    tsmiBackups.Enabled = true;
                }
            }
            else
            {
                tsmiActivateNewFeature.Enabled = false;
                tsmiBackups.Enabled = false;
            }
            // The Devices item depends only on whether an install run is active, and does not
            // depend on whether a device is connected.
            if (UpdatesManager.bGetNow)
            {
                tsmiDevices.Enabled = false;
            }
            else
            {
                tsmiDevices.Enabled = true;
            }
            // Language switching stays locked while the preferences window exists. It unlocks only
            // after xPreferencesForm becomes null again and this method runs once more, for
            // example on the next tray click.
            if (xPreferencesForm != null)
            {
                tsmiChooseALanguage.Enabled = false;
            }
            else
            {
                tsmiChooseALanguage.Enabled = true;
            }
        }

        /// <summary>
        /// Handles three groups of custom messages. Apart from the WM_DEVICEFORMCLOSED early
        /// return, every path falls through to base.WndProc at the end, so default processing still
        /// runs for the messages handled here.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            int wParam, lParam;
            bool bConnecting;
            int nDllMessage;
            switch (m.Msg)
            {
                // For this message WParam carries a DLLM_* code. For the *_STATUS and
                // *_SECONDS_LEFT codes, LParam carries the numeric value (a percent or a number of
                // seconds).
                case GlobalConstants.WM_CMCONTENTUPDATE:
                    nDllMessage = (int)m.WParam;
                    lParam = (int)m.LParam;
                    switch (nDllMessage)
                    {
                        // Most of the INITDLL, CONNECT, DISCONNECT and GET_* cases only write a
                        // log line here. For the failure codes among them, ShowDllMessage, which
                        // is called after this switch, shows the user-visible tip.
                        case GlobalConstants.DLLM_INITDLL_PASS:
                            {
                                MxLog.Info("WndProc - DLLM_INITDLL_PASS");
                                break;
                            }
                        case GlobalConstants.DLLM_INITDLL_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_INITDLL_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_DISPOSE_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_DISPOSE_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_CONNECT_PASS:
                            {
                                MxLog.Info("WndProc - DLLM_CONNECT_PASS");
                                break;
                            }
                        case GlobalConstants.DLLM_CONNECT_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_CONNECT_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_DISCONNECT_PASS:
                            {
                                MxLog.Info("WndProc - DLLM_DISCONNECT_PASS");
                                break;
                            }
                        case GlobalConstants.DLLM_DISCONNECT_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_DISCONNECT_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_GET_SERIAL_NUMBER_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_GET_SERIAL_NUMBER_FAIL");
                                break;
                            }
                        // The authorization and SD-card cases show their own tip directly here, in
                        // addition to the log line.
                        case GlobalConstants.DLLM_AUTHORIZE_MAP_FAILURE:
                            {
                                MxLog.Warning("WndProc - DLLM_AUTHORIZE_MAP_FAILURE");
                                ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Authorize_map_failure, ToolTipIcon.Info);
                                break;
                            }
                        // This case only raises a flag. OnScriptCompleted later consumes the flag
                        // and hands control to CheckPndNeedsToBeUpdated, which asks the user what
                        // to do.
                        case GlobalConstants.DLLM_PND_NEEDS_TO_BE_UPDATED:
                            {
                                MxLog.Warning("WndProc - DLLM_PND_NEEDS_TO_BE_UPDATED");
                                UpdatesManager.bPndNeedsToBeUpdated = true;
                                break;
                            }
                        case GlobalConstants.DLLM_SD_CARD_NEEDS_TO_BE_INSERTED:
                            {
                                MxLog.Warning("WndProc - DLLM_SD_CARD_NEEDS_TO_BE_INSERTED");
                                ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.SD_card_needs_to_be_inserted, ToolTipIcon.Info);
                                break;
                            }
                        case GlobalConstants.DLLM_GET_POWER_STATUS_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_GET_POWER_STATUS_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_GET_FIRMWARE_VERSION_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_GET_FIRMWARE_VERSION_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_RESET_TFF_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_RESET_TFF_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_GET_ALL_CONTENT_INFO_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_GET_ALL_CONTENT_INFO_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_GET_MAP_PATH_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_GET_MAP_PATH_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_SAVE_BACKUP_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_SAVE_BACKUP_FAIL");
                                break;
                            }
                        case GlobalConstants.DLLM_RESTORE_BACKUP_FAIL:
                            {
                                MxLog.Warning("WndProc - DLLM_RESTORE_BACKUP_FAIL");
                                break;
                            }
                        // OnDownloadStart resets the percent to -1 and marks the current task as
                        // Downloading before any DLLM_DOWNLOAD_STATUS message arrives.
                        case GlobalConstants.DLLM_DOWNLOAD_START:
                            {
                                MxLog.Info("WndProc - DLLM_DOWNLOAD_START");
                                OnDownloadStart();
                                break;
                            }
                        case GlobalConstants.DLLM_DOWNLOAD_STATUS:
                            {
                                // The progress value is capped at 99, so that only the COMPLETE
                                // message sets 100. Example: an LParam of 100 arriving in a status
                                // message is stored as 99.
                                if (lParam > 99) lParam = 99;
                                UpdatesManager.nUpdatePercent = lParam;
                                // If the user closed the progress window during a run, the next
                                // status message reopens it. The window is not reopened while no
                                // run is active.
                                if (UpdatesManager.bGetNow)
                                {
                                    if (xUpdatingForm == null)
                                    {
                                        ShowUpdatingForm();
                                    }
                                }
                                break;
                            }
                        case GlobalConstants.DLLM_DOWNLOAD_STATUS_SECONDS_LEFT:
                            {
                                // The seconds-left value is stored without any clamping, unlike
                                // the percent values.
                                UpdatesManager.nUpdateSecondsLeft = lParam;
                                break;
                            }
                        case GlobalConstants.DLLM_DOWNLOAD_COMPLETE:
                            {
                                MxLog.Info("WndProc - DLLM_DOWNLOAD_COMPLETE");
                                // The status is set to Downloaded here for every key.
                                // OnDownloadCompleted then repeats this only for CmApp tasks or
                                // for keys that exist in the current list, and runs the CmApp
                                // install handshake.
                                CurrentUpdatesManager.UpdateStatus(UpdatesManager.strCurrentDownloadKey, UpdatesManager.UpdatingStatus.Downloaded);
                                UpdatesManager.nUpdatePercent = 100;
                                OnDownloadCompleted();
                                break;
                            }
                        case GlobalConstants.DLLM_UNZIP_START:
                            {
                                MxLog.Info("WndProc - DLLM_UNZIP_START");
                                // At the start of each phase (download, unzip, update) the percent
                                // is reset to -1, so a value of 100 left over from the previous
                                // phase is not shown for the new one. The next STATUS message
                                // replaces it.
                                UpdatesManager.nUpdatePercent = -1;
                                OnUnzipStart();
                                break;
                            }
                        case GlobalConstants.DLLM_UNZIP_STATUS:
                            {
                                if (lParam > 99) lParam = 99;
                                UpdatesManager.nUpdatePercent = lParam;
                                break;
                            }
                        case GlobalConstants.DLLM_UNZIP_STATUS_SECONDS_LEFT:
                            {
                                UpdatesManager.nUpdateSecondsLeft = lParam;
                                break;
                            }
                        case GlobalConstants.DLLM_UNZIP_COMPLETE:
                            {
                                MxLog.Info("WndProc - DLLM_UNZIP_COMPLETE");
                                UpdatesManager.nUpdatePercent = 100;
                                OnUnzipCompleted();
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_START:
                            {
                                MxLog.Info("WndProc - DLLM_UPDATE_START");
                                UpdatesManager.nUpdatePercent = -1;
                                OnUpdateStart();
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_STATUS:
                            {
                                if (lParam > 99) lParam = 99;
                                UpdatesManager.nUpdatePercent = lParam;
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_STATUS_SECONDS_LEFT:
                            {
                                UpdatesManager.nUpdateSecondsLeft = lParam;
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_COMPLETE:
                            {
                                MxLog.Info("WndProc - DLLM_UPDATE_COMPLETE (0x02E2)");
                                // UPDATE_COMPLETE and MAP_UPDATE_COMPLETE only record flags. The
                                // installed-marking and the chaining to the next task wait for
                                // DLLM_SCRIPT_COMPLETE, where OnScriptCompleted checks which of
                                // the two flags the task's group needs.
                                OnUpdateCompleted();
                                break;
                            }
                        case GlobalConstants.DLLM_MAP_UPDATE_COMPLETE:
                            {
                                MxLog.Info("WndProc - DLLM_MAP_UPDATE_COMPLETE (0x02E4)");
                                OnMapUpdateCompleted();
                                break;
                            }
                        case GlobalConstants.DLLM_NEW_CM_DOWNLOAD_COMPLETED:
                            {
                                MxLog.Info("WndProc - DLLM_NEW_CM_DOWNLOAD_COMPLETED");
                                break;
                            }
                        case GlobalConstants.DLLM_SCRIPT_COMPLETE:
                            {
                                MxLog.Info("WndProc - DLLM_SCRIPT_COMPLETE (0x02FF)");
                                // The percent is set to 100 before OnScriptCompleted runs, so the
                                // progress window shows a full bar while any modal prompt from
                                // that handler is open.
                                UpdatesManager.nUpdatePercent = 100;
                                OnScriptCompleted();
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_FORMATING_PND:
                            {
                                MxLog.Info("WndProc - DLLM_UPDATE_FORMATING_PND");
                                break;
                            }
                        case GlobalConstants.DLLM_UPDATE_VALIDATING_DOWNLOADED_FILE:
                            {
                                MxLog.Info("WndProc - DLLM_UPDATE_VALIDATING_DOWNLOADED_FILE");
                                break;
                            }
                        case GlobalConstants.DLLM_DOWNLOAD_ERROR:
                            {
                                MxLog.Error("WndProc - DLLM_DOWNLOAD_ERROR");
                                OnDownloadError();
                                break;
                            }
                        case GlobalConstants.DLLM_LOW_DISK_ERROR:
                            {
                                MxLog.Error("WndProc - DLLM_LOW_DISK_ERROR");
                                OnLowDiskError();
                                break;
                            }
                        case GlobalConstants.DLLM_UNZIP_ERROR:
                            {
                                MxLog.Error("WndProc - DLLM_UNZIP_ERROR");
                                OnUnzipError();
                                break;
                            }
                        // These four error codes share one handler. The log line includes the
                        // numeric code so that the entries can be told apart.
                        case GlobalConstants.DLLM_UPDATE_ERROR:
                        case GlobalConstants.DLLM_REMOVE_DATA_PARTITION_ERROR:
                        case GlobalConstants.DLLM_CONVERT_PND_ERROR:
                        case GlobalConstants.DLLM_UPDATE_PARTITION_ERROR:
                            {
                                MxLog.Error(String.Format("WndProc - DLLM_UPDATE_[xxx]_ERROR ({0})", nDllMessage));
                                OnUpdateError();
                                break;
                            }
                        default: break;
                    }
                    // Runs for every DLLM code, including the progress codes. ShowDllMessage picks
                    // a tip only for failure codes and returns silently for the others. As a
                    // result, DLLM_DOWNLOAD_ERROR both closes the progress window and shows a tip.
                    ShowDllMessage(nDllMessage);
                    break;
                // When WParam is 0 and an install run is active, the reply value is written to
                // m.Result and the method returns before base.WndProc. In every other case the
                // message falls through, and the result is whatever the base sets.
                case (int)DevicesRegistry.MessageValue.WM_DEVICEFORMCLOSED:
                    if (((int)m.WParam == 0) && UpdatesManager.bGetNow)
                    {
                        m.Result = (IntPtr)DevicesRegistry.MessageExit.WM_DEVICEFORMCLOSED_UPDATING;
                        return;
                    }
                    break;
                // For this message WParam selects the notification kind and LParam carries its
                // value: a connection state, an error code or a success flag.
                case GlobalConstants.WM_CMNOTIFY:
                    wParam = (int)m.WParam;
                    lParam = (int)m.LParam;
                    switch (wParam)
                    {
                        case GlobalConstants.CM_DEVCHANGE:
                            // A positive LParam means a device was plugged in. Zero or a negative
                            // value means it was removed.
                            bConnecting = (lParam > 0) ? true : false;

                            MxLog.Info("WndProc - WM_CMNOTIFY(WParam:CM_DEVCHANE) " + 
                                bConnecting.ToString());

                            // Unplugging clears bPndNeedsToRestart. This is what ends the restart
                            // prompt loop in OnScriptCompleted: that loop's MessageBox pumps
                            // messages, so this handler runs while the box is open, and after the
                            // user presses OK the loop sees the cleared flag and exits.
                            if ((bConnecting == false) && (UpdatesManager.bPndNeedsToRestart))
                            {
                                UpdatesManager.bPndNeedsToRestart = false;
                            }

                            // With bFirstRun set to false, this shows a connected or disconnected
                            // tip. Login and the update check run only when bConnecting is true.
                            CheckDeviceConnection(false, bConnecting);

                            break;
                        case GlobalConstants.CM_ERRORMSG:
                            MxLog.Info("WndProc - WM_CMNOTIFY(WParam:CM_ERRORMSG)");
                            // LParam is a numeric server error code; ShowErrorMessage groups the
                            // known values into tips.
                            ShowErrorMessage(lParam);
                            break;
                        case GlobalConstants.CM_LOGINMSG:
                            // The handlers treat an LParam of exactly 1 as success and any other
                            // value as failure.
                            showLoginMessage(lParam);
                            break;
                        case GlobalConstants.CM_REGISTERMSG:
                            showRegMessage(lParam);
                            break;
                    }
                    break;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// This only records the error. OnScriptCompleted handles it when the script for the
        /// current task finishes, by stopping the run and showing the low-disk message.
        /// </summary>
        private void OnLowDiskError()
        {
            UpdatesManager.bLowDiskError = true;
        }

        /// <summary>
        /// Reached from OnScriptCompleted when the device reported DLLM_PND_NEEDS_TO_BE_UPDATED
        /// during a run. On Yes it tries to queue the device software for the default serial and
        /// starts it. If that cannot be queued, or if the user answers No, it calls the purchased
        /// or free maps variant of SetInstalledTask* depending on bActivate, then starts the
        /// remaining tasks. When StartNotInstalledUpdates fails in any branch, the run is ended and
        /// the menu is refreshed.
        /// </summary>
        private void CheckPndNeedsToBeUpdated()
        {
            if (UpdatesManager.bGetNow)
            {
                DialogResult iResult;
                iResult = System.Windows.Forms.MessageBox.Show(
                    CmTray.Properties.Resources.Update_is_required_when_update_maps
                    , CmTray.Properties.Resources.Valnotix_Content_Manager_Updates
                    , MessageBoxButtons.YesNo);
                if (iResult == DialogResult.Yes)
                {
                    // bGetNow is cleared before the add and set again only when
                    // AddPndSoftwareForNeedsToBeUpdated reports that it added the task.
                    UpdatesManager.bGetNow = false;
                    string strSerialNo = GlobalManager.strDefaultSerialNo;
                    bool bAdded = CurrentUpdatesManager.AddPndSoftwareForNeedsToBeUpdated(strSerialNo);

                    if (bAdded)
                    {
                        UpdatesManager.bGetNow = true;
                        MxLog.Info("call StartNotInstalledUpdates()");
                        bool bStarted = CurrentUpdatesManager.StartNotInstalledUpdates();
                        if (bStarted == false)
                        {
                            UpdatesManager.bGetNow = false;
                            RefreshTrayMenuEnableState();
                            return;
                        }
                    }
                    else
                    {
                        // bActivate is true only for runs started from the Activate menu item,
                        // which is how the purchased and free maps variants are chosen here.
                        if (UpdatesManager.bActivate)
                        {
                            CurrentUpdatesManager.SetInstalledTaskPurchasedMapsRelated();
                        }
                        else
                        {
                            CurrentUpdatesManager.SetInstalledTaskFreeMapsRelated();
                        }
                        MxLog.Info("call StartNotInstalledUpdates()");
                        bool bStarted = CurrentUpdatesManager.StartNotInstalledUpdates();
                        if (bStarted == false)
                        {
                            UpdatesManager.bGetNow = false;
                            RefreshTrayMenuEnableState();
                            return;
                        }
                    }
                }
                else
                {
                    if (UpdatesManager.bActivate)
                    {
                        CurrentUpdatesManager.SetInstalledTaskPurchasedMapsRelated();
                    }
                    else
                    {
                        CurrentUpdatesManager.SetInstalledTaskFreeMapsRelated();
                    }
                    MxLog.Info("call StartNotInstalledUpdates()");
                    bool bStarted = CurrentUpdatesManager.StartNotInstalledUpdates();
                    if (bStarted == false)
                    {
                        UpdatesManager.bGetNow = false;
                        RefreshTrayMenuEnableState();
                        return;
                    }
                }
            }
            else
            {
                // Without an active run there is nothing to continue, so this uses the
                // download-error path: the progress window closes and the menu is refreshed.
                OnDownloadError();
            }
        }
        /// <summary>
        /// The public entry point for starting an install run of the tasks that are not yet
        /// installed. A call made while a run is active does nothing. bActivate is cleared so that
        /// later branches treat the run as a free-maps run. bGetNow is set before the menu refresh
        /// so that the items are locked while the start is attempted; if the start fails, both are
        /// rolled back.
        /// </summary>
        public void OnGetNow()
        {
            if (UpdatesManager.bGetNow == false)
            {
                UpdatesManager.bActivate = false;
                UpdatesManager.bGetNow = true;
                RefreshTrayMenuEnableState();
                bool bStarted = CurrentUpdatesManager.StartNotInstalledUpdates();
                if (bStarted == false)
                {
                    UpdatesManager.bGetNow = false;
                    RefreshTrayMenuEnableState();
                }
            }
        }
        private void OnDownloadStart()
        {
            // The percent goes to -1 until the first status message. The Downloading status is set
            // only for keys that exist in the current device's update list.
            bool bExist = false;
            UpdatesManager.nUpdatePercent = -1;

            string strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
            bExist = CurrentUpdatesManager.IsExist(strUpdatingKey);
            if (bExist)
            {
                CurrentUpdatesManager.UpdateStatus(strUpdatingKey, UpdatesManager.UpdatingStatus.Downloading);
            }
            // The progress window is shown only during a user-started run. Downloads that happen
            // outside a run get no window here.
            if (UpdatesManager.bGetNow)
            {
                ShowUpdatingForm();
            }
        }
        /// <summary>
        /// Handles the end of a download. CmApp tasks and keys found in the current list are marked
        /// Downloaded. For a CmApp download during a run, on the first pass only (tracked by
        /// bCmapInstallConfirmed), it sets bPrepareUpdateCm, cancels the remaining updates and
        /// hides the progress window. The SCRIPT_COMPLETE that follows then takes the
        /// bPrepareUpdateCm branch of OnScriptCompleted, which shows the UpdatingTipForm.
        /// </summary>
        private void OnDownloadCompleted()
        {
            MxLog.Info("[MainForm.OnDownloadCompleted()]");
            string strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
            bool bExist;
            int nGroupId;
            bExist = CurrentUpdatesManager.IsExist(strUpdatingKey);
            nGroupId = CurrentUpdatesManager.GetGroupId(strUpdatingKey);
            MxLog.Info("Prepare - close xUpdatingForm");
            if ((nGroupId == (int)UpdatesManager.UpdatingGroup.CmApp) || bExist)
            {
                MxLog.Info("CMAP or Current connected device software");
                CurrentUpdatesManager.UpdateStatus(strUpdatingKey, UpdatesManager.UpdatingStatus.Downloaded);
                if ((UpdatesManager.bGetNow) && (nGroupId == (int)UpdatesManager.UpdatingGroup.CmApp))
                {
                    if (UpdatesManager.bCmapInstallConfirmed == false)
                    {
                        UpdatesManager.bCmapInstallConfirmed = true;
                        RefreshTrayMenuEnableState();
                        if (UpdatesManager.bGetNow)
                        {
                            UpdatesManager.bPrepareUpdateCm = true;
                            MxLog.Info("CancelUpdates and show UpdatingTipForm");
                            UpdatesManager.CancelUpdates();
                            if (xUpdatingForm != null)
                            {
                                // Hide is used rather than Close, so xUpdatingForm stays non-null.
                                // Later handlers can still close it, and a left click on the tray
                                // icon can bring it back through ShowUpdatingForm.
                                xUpdatingForm.Hide();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ends the current run after a download failure. The progress window is closed and
        /// released, bGetNow is cleared, and the menu is refreshed so that the update-check and
        /// activation items are enabled again. OnUnzipError and OnUpdateError do the same.
        /// </summary>
        private void OnDownloadError()
        {
            MxLog.Info("Prepare - close xUpdatingForm");
            if (xUpdatingForm != null)
            {
                xUpdatingForm.Close();
                xUpdatingForm = null;
            }
            MxLog.Info("Stop current, Continue next task");
            UpdatesManager.bGetNow = false;
            RefreshTrayMenuEnableState();
        }
        /// <summary>
        /// Marks the current key as Unzipping. CmApp tasks unzip without any window change. For
        /// other groups, an open backups window is closed when the device is connected and the key
        /// is in the current list, and then the progress window is shown.
        /// </summary>
        private void OnUnzipStart()
        {
            bool bConnected = false;
            bool bExist = false;

            string strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
            CurrentUpdatesManager.UpdateStatus(strUpdatingKey, UpdatesManager.UpdatingStatus.Unzipping);
            bConnected = GlobalManager.IsDeviceConnected();
            bExist = CurrentUpdatesManager.IsExist(strUpdatingKey);
            int nGroupId = CurrentUpdatesManager.GetGroupId(strUpdatingKey);
            if (nGroupId != (int)UpdatesManager.UpdatingGroup.CmApp)
            {
                RefreshTrayMenuEnableState();
                if (bConnected)
                {
                    if (bExist && (xBackupsForm != null))
                    {
                        xBackupsForm.Close();
                        xBackupsForm = null;
                    }
                }
                ShowUpdatingForm();
            }
        }
        /// <summary>
        /// Marks the key as Unzipped. For a CmApp task the progress window is closed. During a run,
        /// if the installer file exists, the installer is started and this form closes, which ends
        /// the tray application. If the file is missing, nothing further happens here.
        /// </summary>
        private void OnUnzipCompleted()
        {
            string strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
            CurrentUpdatesManager.UpdateStatus(strUpdatingKey, UpdatesManager.UpdatingStatus.Unzipped);
            int nGroupId;
            nGroupId = CurrentUpdatesManager.GetGroupId(strUpdatingKey);
            if (nGroupId == (int)UpdatesManager.UpdatingGroup.CmApp)
            {
                MxLog.Info("Prepare - close xUpdatingForm");
                if (xUpdatingForm != null)
                {
                    xUpdatingForm.Close();
                    xUpdatingForm = null;
                }
                if (UpdatesManager.bGetNow)
                {
                    MxLog.Info("Prepare - exit CMAP");
                    string strFileName = "Cm_Setup.exe";
                    // Path.GetTempPath returns a path ending with a separator, so the result looks
                    // like <temp>\ContentManager\Update\Cm_Setup.exe.
                    string strPath = Path.GetTempPath() + @"ContentManager\Update\" + strFileName;
                    if (System.IO.File.Exists(strPath))
                    {
                        System.Diagnostics.Process.Start(strPath, "/z\"CmTray\"");
                        // The tray icon is hidden before Close, so it disappears at once instead
                        // of staying in the notification area until the shell notices that the
                        // process has ended.
                        niTray.Visible = false;
                        Close();
                        MxLog.Info("MainForm closed");
                    }
                }
            }
        }
        private void OnUnzipError()
        {
            MxLog.Info("Prepare - close xUpdatingForm");
            if (xUpdatingForm != null)
            {
                xUpdatingForm.Close();
                xUpdatingForm = null;
            }
            MxLog.Info("Stop current, Continue next task");
            UpdatesManager.bGetNow = false;
            RefreshTrayMenuEnableState();
        }
        /// <summary>
        /// Marks the key as Installing and brings up the progress window, whether or not a run is
        /// active.
        /// </summary>
        private void OnUpdateStart()
        {
            string strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
            CurrentUpdatesManager.UpdateStatus(strUpdatingKey, UpdatesManager.UpdatingStatus.Installing);
            ShowUpdatingForm();
        }
        private void OnUpdateCompleted()
        {
            UpdatesManager.bUpdateCompleted = true;
        }
        /// <summary>
        /// Along with the flag, this shows a completion tip as soon as the map part finishes,
        /// before the script-complete processing in OnScriptCompleted.
        /// </summary>
        private void OnMapUpdateCompleted()
        {
            UpdatesManager.bMapUpdateCompleted = true;
            ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Map_update_has_completed, ToolTipIcon.Info);
        }
        /// <summary>
        /// Decides what follows a finished script, in this order. If an exit is pending, close
        /// everything. If no run is active, ignore the message. If the device software must be
        /// updated, defer to CheckPndNeedsToBeUpdated. If a CM update is prepared, show its tip
        /// dialog. If the disk is low, stop the run. Otherwise, finish the task normally: wait
        /// until the completion flags that the task's group needs are set, mark the task installed,
        /// prompt for a device restart, make sure the selected device is plugged in, and start the
        /// next task.
        /// </summary>
        private void OnScriptCompleted()
        {
            // bPrepareExit is set by the Exit menu item, which also cancels the updates. A script
            // completion that arrives after that only tears down the windows and the icon.
            if (UpdatesManager.bPrepareExit)
            {
                MxLog.Info("Prepare - close xUpdatingForm");
                if (xUpdatingForm != null)
                {
                    xUpdatingForm.Close();
                    xUpdatingForm = null;
                }
                niTray.Visible = false;
                MxLog.Info("Prepare - close MainForm");
                Close();
                return;
            }
            else if (UpdatesManager.bGetNow == false)
            {
                return;
            }

            // This flag is checked before the CM-update and low-disk branches, so a device that
            // needs a software update takes priority over them.
            if (UpdatesManager.bPndNeedsToBeUpdated)
            {
                UpdatesManager.bPndNeedsToBeUpdated = false;
                CheckPndNeedsToBeUpdated();
                return;
            }
            else if (UpdatesManager.bPrepareUpdateCm)
            {
                // Modal dialog; the code continues only after the user closes it. If nothing
                // remains to install, the run ends; otherwise the next task starts straight away.
                UpdatingTipForm xUpdatingTipForm = new UpdatingTipForm(UpdatesManager.strLatestDownloadKey);
                xUpdatingTipForm.WindowState = FormWindowState.Normal;
                xUpdatingTipForm.ShowDialog();
                if (CurrentUpdatesManager.IsAllInstalled())
                {
                    UpdatesManager.bGetNow = false;
                    MxLog.Info("Prepare - close xUpdatingForm");
                    if (xUpdatingForm != null)
                    {
                        xUpdatingForm.Close();
                        xUpdatingForm = null;
                    }
                }
                else
                {
                    MxLog.Info("Continue updating CM");
                    CurrentUpdatesManager.StartNotInstalledUpdates();
                }
                // bPrepareUpdateCm is reset here so that the next SCRIPT_COMPLETE goes through the
                // normal completion branch. bCmapInstallConfirmed is not reset.
                UpdatesManager.bPrepareUpdateCm = false;
                RefreshTrayMenuEnableState();
                return;
            }
            else if (UpdatesManager.bLowDiskError)
            {
                if (UpdatesManager.bGetNow)
                {
                    MxLog.Info("Prepare - close xUpdatingForm");
                    if (xUpdatingForm != null)
                    {
                        xUpdatingForm.Close();
                        xUpdatingForm = null;
                    }
                    MxLog.Info("Stop current, Continue next task");
                    UpdatesManager.bGetNow = false;
                }
                // The error flag is reset and the menu is refreshed before the modal message, so
                // the menu already reflects the stopped run while the message box is open.
                UpdatesManager.bLowDiskError = false;
                RefreshTrayMenuEnableState();
                System.Windows.Forms.MessageBox.Show(
                    CmTray.Properties.Resources.Disk_low
                    , CmTray.Properties.Resources.Valnotix_Content_Manager
                    );
                return;
            }
            else
            {
                string strUpdatingKey;
                int nGroupId;
                bool bDelayShowRestartTipFlg = false;
                strUpdatingKey = UpdatesManager.strCurrentDownloadKey;
                nGroupId = CurrentUpdatesManager.GetGroupId(strUpdatingKey);
                // Map groups need MAP_UPDATE_COMPLETE. If UPDATE_COMPLETE has not arrived yet, the
                // task completes anyway, but the restart prompt is skipped. Other groups need
                // UPDATE_COMPLETE. Example: a PurchasedMaps task with map done and update not
                // done: processing continues with bDelayShowRestartTipFlg set. Same task with map
                // not done: return and wait for the next SCRIPT_COMPLETE.
                if ((nGroupId == (int)UpdatesManager.UpdatingGroup.DisplayableFreeMaps)
                    || (nGroupId == (int)UpdatesManager.UpdatingGroup.PurchasedMaps))
                {
                    if (!UpdatesManager.bMapUpdateCompleted)
                    {
                        return;
                    }
                    else if (!UpdatesManager.bUpdateCompleted)
                    {
                        bDelayShowRestartTipFlg = true;
                    }
                }
                else
                {
                    if (!UpdatesManager.bUpdateCompleted)
                    {
                        return;
                    }
                }

                // Both flags are cleared so that the next task's completion waits for its own
                // fresh completion messages.
                UpdatesManager.bMapUpdateCompleted = false;
                UpdatesManager.bUpdateCompleted = false;
                // The success tip appears only for positive group ids other than CmApp.
                if ((nGroupId > 0) && (nGroupId != (int)UpdatesManager.UpdatingGroup.CmApp))
                {
                    ShowUpdatingTip(1000, UpdatesManager.UpdatingStatus.Installed);
                }
                // With a null or empty key the method returns at this point. The flags are already
                // cleared, but the progress window stays open and no next task is started.
                if (strUpdatingKey != null && strUpdatingKey.Length > 0)
                {
                    CurrentUpdatesManager.UpdateInstalled(strUpdatingKey, true);
                    MxLog.Info("Prepare - close xUpdatingForm");
                    if (xUpdatingForm != null)
                    {
                        xUpdatingForm.Close();
                        xUpdatingForm = null;
                    }
                }
                else
                {
                    return;
                }

                // Once every task is installed, the run ends. Otherwise bGetNow stays true, so the
                // next task runs under the same run.
                if (CurrentUpdatesManager.IsAllInstalled())
                {
                    UpdatesManager.bGetNow = false;
                }
                RefreshTrayMenuEnableState();     
                if ((nGroupId > 0) && (nGroupId != (int)UpdatesManager.UpdatingGroup.CmApp)
                        && (!bDelayShowRestartTipFlg))
                {
                    // The prompt repeats until bPndNeedsToRestart becomes false. The only code
                    // shown that clears it is the WM_CMNOTIFY device-removal branch of WndProc,
                    // which runs while this MessageBox pumps messages. So the user has to unplug
                    // the device and then press OK to leave the loop.
                    UpdatesManager.bPndNeedsToRestart = true;
                    while (UpdatesManager.bPndNeedsToRestart)
                    {
                        System.Windows.Forms.MessageBox.Show(
                            CmTray.Properties.Resources.Update_successful_and_restart_device
                            , CmTray.Properties.Resources.Valnotix_Content_Manager_Updates
                            );
                    }
                }

                MxLog.Info("Prepare - next update");
                DevicesRegistry.UpdatingInfo oInfo;
                // When the next pending task targets a device rather than CmApp, the selected
                // device has to be connected and has to be the current default. Each pass of the
                // loop reloads the registry and asks the user to plug in the device named by its
                // profile. Cancel, or a serial number missing from the registry, returns without
                // starting the next task.
                bool bExist = CurrentUpdatesManager.GetFirstNotInstalled(out oInfo);
                if (bExist && (oInfo.nGroupId != (int)UpdatesManager.UpdatingGroup.CmApp))
                {
                    string strSelSerialNo = CurrentUpdatesManager.strSelSerialNo;
                    while (!(GlobalManager.IsDeviceConnected() && (strSelSerialNo == GlobalManager.strDefaultSerialNo)))
                    {
                        MxLog.Info("call DevicesRegistry.Reload()");
                        DevicesRegistry.Reload();
                        MxLog.Info(string.Format("DevicesRegistry.GetDevice(strSelSerialNo={0},...)", strSelSerialNo));
                        DevicesRegistry.DeviceProfileInfo oDeviceProfileInfo;
                        bool bR = DevicesRegistry.GetDevice(strSelSerialNo, out oDeviceProfileInfo); 
                        if (bR)
                        {
                            string strTipPlugInDevice = CmTray.Properties.Resources.Please_Plug_In_Device + ": "
                                + oDeviceProfileInfo.strProfileName;
                            DialogResult iResult;
                            iResult = System.Windows.Forms.MessageBox.Show(
                                strTipPlugInDevice
                                , CmTray.Properties.Resources.Valnotix_Content_Manager_Updates
                                , MessageBoxButtons.RetryCancel);
                            if (iResult != DialogResult.Retry)
                            {
                                return;
                            }
                        }
                        else
                        {
                            MxLog.Info("DevicesRegistry.GetDevice(strSelSerialNo) return false");
                            return;
                        }
                    }
                    // A final OK/Cancel warning before the next device task starts. Cancel returns
                    // without starting it.
                    DialogResult iResult2;
                    iResult2 = System.Windows.Forms.MessageBox.Show(
                        CmTray.Properties.Resources.Update_warning
                        , CmTray.Properties.Resources.Valnotix_Content_Manager_Updates
                        , MessageBoxButtons.OKCancel);
                    if (iResult2 != DialogResult.OK)
                    {
                        return;
                    }
                }
                // This is also reached when the next pending task is CmApp, in which case the
                // device checks above are skipped.
                if (CurrentUpdatesManager.IsAllInstalled() == false)
                {
                    CurrentUpdatesManager.StartNotInstalledUpdates();
                }
                RefreshTrayMenuEnableState();
            }
        }
        private void OnUpdateError()
        {
            MxLog.Info("Prepare - close xUpdatingForm");
            if (xUpdatingForm != null)
            {
                xUpdatingForm.Close();
                xUpdatingForm = null;
            }
            MxLog.Info("Stop current, Continue next task");
            UpdatesManager.bGetNow = false;
            RefreshTrayMenuEnableState();
        }
        /// <summary>
        /// Reloads the device registry and resolves the default device. If that device is
        /// registered, the method reports connect or disconnect changes (or, on the first run,
        /// clears stale updating info), shows the new-device dialog once per device and offers a
        /// backup. On the first run or on a connect event it also prompts for login and, outside a
        /// run, checks for new data and may show the updates tip. It finishes by refreshing the
        /// menu and any open device list.
        /// </summary>
        private void CheckDeviceConnection(bool bFirstRun, bool bConnecting)
        {
            DevicesRegistry.Reload();
            bool bConnected = false;
            bool bRegistered = false;

            // CheckChoiceDevice receives the current default serial number and writes the chosen
            // one back into the same static field. Its return value tells whether a registered
            // device was found.
            bRegistered = GlobalManager.CheckChoiceDevice(GlobalManager.strDefaultSerialNo, out GlobalManager.strDefaultSerialNo);

            if (bRegistered)
            {
                DevicesRegistry.DeviceProfileInfo item = new DevicesRegistry.DeviceProfileInfo();
                DevicesRegistry.GetDevice(GlobalManager.strDefaultSerialNo, out item);
                // A registered device counts as connected when its nIsConnected value is positive.
                bConnected = (item.nIsConnected > 0) ? true : false;
                if (!bFirstRun)
                {
                    string strTipText = null;
                    if (bConnected)
                    {
                        strTipText = CmTray.Properties.Resources.Device_connected;
                    }
                    else
                    {
                        strTipText = CmTray.Properties.Resources.Device_disconnected;
                    }
                    ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, strTipText, ToolTipIcon.Info);
                }
                else // First run 
                {
                    // The operation-type flags are combined with a bitwise OR into one mask. On
                    // the first run all four kinds of stored updating info are cleared, so state
                    // left over from a previous session is not resumed.
                    DevicesRegistry.ClearAllUpdatingInfo((int)(DevicesRegistry.OperationType.Update
                        | DevicesRegistry.OperationType.NewContent
                        | DevicesRegistry.OperationType.NewUpdate
                        | DevicesRegistry.OperationType.PurchasedContent));
                }

                if (bConnected)
                {
                    // A positive nIsNew shows the device dialog modally, then clears the mark and
                    // reloads the registry, so the dialog appears only once per device.
                    if (item.nIsNew > 0)
                    {
                        DeviceForm xDeviceForm = new DeviceForm(item);
                        xDeviceForm.WindowState = FormWindowState.Normal;
                        xDeviceForm.ShowDialog();
                        DevicesRegistry.ClearNewMark(GlobalManager.strDefaultSerialNo);
                        DevicesRegistry.Reload();
                    }
                    // A backup is offered only while the default device is connected.
                    DetectBackup();
                }
            }

            // The condition is equivalent to bFirstRun || bConnecting. Example: a removal event
            // has bFirstRun false and bConnecting false, so login and the update check are
            // skipped.
            if (bFirstRun || ((bFirstRun == false) && bConnecting))
            {
                if (GlobalManager.IsLogined() == false)
                {
                    ShowLoginForm();
                }
                // The check is skipped while an install run is active, because it reloads the
                // update lists that the run is working through.
                if (UpdatesManager.bGetNow == false)
                {
                    CheckNewData(false);
                    bool bRemindMe = AllUpdatesManager.IsRemindMe();
                    if (bRemindMe && (AllUpdatesManager.Count() > 0))
                    {
                        if (xUpdatesForm == null)
                        {
                            ShowUpdatesAvailableTip();
                        }
                    }
                    // Storing the time restarts the interval, so timerRemind_Tick waits a full
                    // configured interval after this check before checking again.
                    SaveLatestCheckingTime();
                }
            }
            RefreshTrayMenuEnableState();
            // The open device list is refreshed so that it shows the new connection state.
            if (xDevicesForm != null)
            {
                xDevicesForm.RefreshListView();
            }
        }
        /// <summary>
        /// Checks the server for updates for all devices. It returns false at once if a check (this
        /// one or CheckActivateNewData) is already running. The network work runs on
        /// oGetUpdatesBgWorker while this thread keeps pumping messages through DoEvents, so the
        /// tray stays responsive but the caller still waits for the result. After the worker
        /// finishes, the registries are reloaded and true is returned.
        /// </summary>
        public bool CheckNewData(bool bShowTip)
        {
            MxLog.Info("[MainForm.CheckNewData()] BEGIN");
            if (GlobalManager.bCheckNewData)
            {
                return false;
            }
            // Set before the DoEvents loop, because window messages and menu clicks processed
            // inside the loop can call back into this method. The flag also disables the check
            // items through RefreshTrayMenuEnableState.
            GlobalManager.bCheckNewData = true;
            if (bShowTip)
            {
                ShowTrayTip(1000
                    , Properties.Resources.Valnotix_Content_Manager_Updates
                    , Properties.Resources.Update_check_now
                    , ToolTipIcon.Info
                    );
            }

            MxLog.Info("GetUpdates() for all devices BEGIN");

            // BackgroundWorker.RunWorkerAsync throws when the worker is already busy, and the
            // bCheckNewData guard above keeps that case from arising.
            oGetUpdatesBgWorker.RunWorkerAsync();
            while (oGetUpdatesBgWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            MxLog.Info("GetUpdates() for all devices END");

            DevicesRegistry.Reload();
            // The update list is rebuilt from the server and device updating data and from
            // purchasable items. Callers read AllUpdatesManager.Count after this method returns.
            AllUpdatesManager.Reload((int)(AllUpdatesManager.UpdateMask.ServerUpdatingMask | AllUpdatesManager.UpdateMask.DevicesUpdatingMask 
                | AllUpdatesManager.UpdateMask.ServerPurchasableMask
                ));
            GlobalManager.bCheckNewData = false;

            MxLog.Info("[MainForm.CheckNewData()] END");

            return true;
        }
        /// <summary>
        /// Uses the same pattern as CheckNewData, but runs GetActivateUpdates on its own worker and
        /// reloads with the purchased mask instead of the devices and purchasable masks. Both
        /// methods share bCheckNewData, so the two checks cannot overlap.
        /// </summary>
        public bool CheckActivateNewData(bool bShowTip)
        {
            MxLog.Info("[MainForm.CheckActivateNewData()] BEGIN");
            if (GlobalManager.bCheckNewData)
            {
                return false;
            }
            GlobalManager.bCheckNewData = true;
            if (bShowTip)
            {
                ShowTrayTip(1000
                    , Properties.Resources.Valnotix_Content_Manager_Updates
                    , Properties.Resources.Update_check_now
                    , ToolTipIcon.Info
                    );
            }

            MxLog.Info("GetActivateUpdates() for default devices BEGIN");

            oGetActivateUpdatesBgWorker.RunWorkerAsync();
            while (oGetActivateUpdatesBgWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            MxLog.Info("GetActivateUpdates() for default devices END");

            DevicesRegistry.Reload();
            AllUpdatesManager.Reload((int)(AllUpdatesManager.UpdateMask.ServerUpdatingMask |
                 AllUpdatesManager.UpdateMask.ServerPurchasedMask));
            GlobalManager.bCheckNewData = false;

            MxLog.Info("[MainForm.CheckActivateNewData()] END");
            return true;
        }
        /// <summary>
        /// Called on every tray click, so the two menu texts follow the current login state even
        /// when the login changes elsewhere.
        /// </summary>
        public void UpdateTrayMenuName()
        {
            if (GlobalManager.IsLogined())
            {
                tsmiLoginout.Text = Properties.Resources.Logout;
                tsmiVisitValnotix.Text = Properties.Resources.MyAccount;
            }
            else
            {
                tsmiLoginout.Text = Properties.Resources.Login;
                tsmiVisitValnotix.Text = Properties.Resources.Visit_Valnotix;
            }
        }
        /// <summary>
        /// All tips share the one NotifyIcon, so a new tip replaces the current one. BalloonTipText
        /// keeps the last text, and niTray_BalloonTipClicked reads it to work out which tip was
        /// clicked.
        /// </summary>
        public void ShowTrayTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            niTray.BalloonTipTitle = tipTitle;
            niTray.BalloonTipText = tipText;
            niTray.BalloonTipIcon = tipIcon;
            niTray.ShowBalloonTip(timeout);
        }
        /// <summary>
        /// Only the Downloading, Unzipping, Installing and Installed statuses produce a tip; any
        /// other status returns without showing anything.
        /// </summary>
        public void ShowUpdatingTip(int timeout, UpdatesManager.UpdatingStatus nStatus)
        {
            string strTipTitle = Properties.Resources.Valnotix_Content_Manager;
            string strTipText = null;
            switch (nStatus)
            {
                case UpdatesManager.UpdatingStatus.Downloading:
                    strTipText = Properties.Resources.Downloading_Updates;
                    break;
                case UpdatesManager.UpdatingStatus.Unzipping:
                    strTipText = Properties.Resources.Unzipping_Updates;
                    break;
                case UpdatesManager.UpdatingStatus.Installing:
                    strTipText = Properties.Resources.Installing_Updates;
                    break;
                case UpdatesManager.UpdatingStatus.Installed:
                    strTipText = Properties.Resources.Update_completed_success;
                    break;
                default: return;
            }
            if (strTipText != null)
            {
                ShowTrayTip(timeout, strTipTitle, strTipText, ToolTipIcon.Info);
            }
        }
        /// <summary>
        /// Maps server error codes onto a small set of warning texts; several codes share each
        /// text. Example: 7204 gives the unexpected-error text and 7207 gives the
        /// already-registered text. An unknown code only writes a warning to the log and shows no
        /// tip.
        /// </summary>
        public void ShowErrorMessage(int nErrorCode)
        {
            string strTipTitle = Properties.Resources.Alert;
            string strTipText = null;
            string strLogTip;
            StringBuilder sDisplay;
            switch (nErrorCode)
            {
                case 7101:
                case 7201:
                case 7301:
                case 7302:
                case 7401:
                case 7501:
                    strTipText = Properties.Resources.Error_Invalid_partner_key;
                    break;
                case 7102:
                case 7402:
                    strTipText = Properties.Resources.Error_Incorrect_XML_format;
                    break;
                case 7103:
                    strTipText = Properties.Resources.Error_An_unexpected_error_during_auth;
                    break;
                case 7104:
                case 7105:
                case 7202:
                    strTipText = Properties.Resources.Error_Authentication_Failed;
                    break;
                case 7203:
                case 7204:
                case 7205:
                case 7206:
                case 7208:
                case 7303:
                case 7304:
                case 7305:
                case 7403:
                case 7404:
                case 7405:
                case 7406:
                case 7601:
                    strTipText = Properties.Resources.Error_An_unexpected_error_encounter;
                    break;
                case 7207:
                    strTipText = Properties.Resources.Error_Serial_number_already_register;
                    break;
                case 7502:
                    strTipText = Properties.Resources.Error_A_login_error_encounter;
                    break;
                case 7503:
                case 7504:
                case 7505:
                case 7506:
                case 7602:
                case 7603:
                case 7604:
                case 7605:
                case 7606:
                    strTipText = Properties.Resources.Error_A_server_error_encounter;
                    break;
                default:
                    strLogTip = "MainForm.ShowErrorMessage() - Unknown error.";
                    // The log text that includes the code is built only when MxLog.OnOff is set.
                    // Otherwise the fixed text without the code is passed to MxLog.Warning.
                    if (MxLog.OnOff)
                    {
                        sDisplay = new StringBuilder();
                        sDisplay.AppendFormat("MainForm.ShowErrorMessage() - Unknown error [Code: {0}].", nErrorCode);
                        strLogTip = sDisplay.ToString();
                    }
                    MxLog.Warning(strLogTip);
                    return;
            }
            if (strTipText != null)
            {
                ShowTrayTip(2000, strTipTitle, strTipText, ToolTipIcon.Warning);
            }
        }
        /// <summary>
        /// Called from WndProc for every DLLM code, so progress codes such as DLLM_DOWNLOAD_STATUS
        /// reach the default case and return quietly. Communication failures that have no case of
        /// their own in WndProc share one tip. DLLM_URL_CONNECTION, DLLM_UPDATE_ID_ERROR and
        /// DLLM_UPDATE_POWER_ERROR have a case only here, so for them this tip is the only
        /// reaction.
        /// </summary>
        public void ShowDllMessage(int nCode)
        {
            string strTipTitle = Properties.Resources.Alert;
            string strTipText = null;
            switch (nCode)
            {
                case GlobalConstants.DLLM_INITDLL_FAIL:
                    strTipText = Properties.Resources.BelnotiaPND_dll_failed_to_init;
                    break;
                case GlobalConstants.DLLM_CONNECT_FAIL:
                    strTipText = Properties.Resources.BelnotiaPND_Receiver_not_detected;
                    break;
                case GlobalConstants.DLLM_DISCONNECT_FAIL:
                    strTipText = Properties.Resources.BelnotiaPND_Error_removing_receiver;
                    break;
                case GlobalConstants.DLLM_GET_SERIAL_NUMBER_FAIL:
                case GlobalConstants.DLLM_GET_POWER_STATUS_FAIL:
                case GlobalConstants.DLLM_GET_FIRMWARE_VERSION_FAIL:
                case GlobalConstants.DLLM_RESET_TFF_FAIL:
                case GlobalConstants.DLLM_GET_ALL_CONTENT_INFO_FAIL:
                case GlobalConstants.DLLM_GET_MAP_PATH_FAIL:
                case GlobalConstants.DLLM_SAVE_BACKUP_FAIL:
                case GlobalConstants.DLLM_RESTORE_BACKUP_FAIL:
                    strTipText = Properties.Resources.BelnotiaPND_Error_communicating_with_receiver;
                    break;
                case GlobalConstants.DLLM_DOWNLOAD_ERROR:
                case GlobalConstants.DLLM_URL_CONNECTION:
                    strTipText = Properties.Resources.BelnotiaPND_Not_connected_to_internet;
                    break;
                case GlobalConstants.DLLM_LOW_DISK_ERROR:
                    strTipText = Properties.Resources.BelnotiaPND_Insufficient_hard_drive_space;
                    break;
                case GlobalConstants.DLLM_UNZIP_ERROR:
                    strTipText = Properties.Resources.BelnotiaPND_Error_unzipping_files;
                    break;
                case GlobalConstants.DLLM_UPDATE_ID_ERROR:
                    strTipText = Properties.Resources.BelnotiaPND_Incorrect_receiver;
                    break;
                case GlobalConstants.DLLM_UPDATE_ERROR:
                    strTipText = Properties.Resources.BelnotiaPND_Update_fail;
                    break;
                case GlobalConstants.DLLM_UPDATE_POWER_ERROR:
                    strTipText = Properties.Resources.BelnotiaPND_Low_power;
                    break;
                default: return;
            }
            if (strTipText != null)
            {
                ShowTrayTip(2000, strTipTitle, strTipText, ToolTipIcon.Warning);
            }
        }
        /// <summary>
        /// Rebuilds the language submenu from LanguagesManager.LangInfos each time, with the
        /// language id kept in each item's Tag. The item whose id matches the stored preference is
        /// checked. If none matches, the first item is checked and its id is assigned to
        /// PreferencesRegistry.strCurrentLanguage in memory; Save is not called here. An empty list
        /// leaves the menu empty and m_oCurrentLanguageItem unchanged.
        /// </summary>
        private void UpdateLanguageMenu()
        {
            MxLog.Info("[MainForm.UpdateLanguageMenu()] BEGIN");
            // Clearing discards the previous items, so m_oCurrentLanguageItem refers to a removed
            // item until the loop or the fallback below assigns it again.
            tsmiChooseALanguage.DropDownItems.Clear();
            bool bLoaded = false;
            foreach (LanguagesManager.LanguageInfo language in LanguagesManager.LangInfos)
            {
                ToolStripMenuItem xLanguageItem = new ToolStripMenuItem();
                xLanguageItem.Tag = language.strId;
                xLanguageItem.Text = language.strDescription;
                tsmiChooseALanguage.DropDownItems.Add(xLanguageItem);
                if (PreferencesRegistry.strCurrentLanguage == language.strId)
                {
                    bLoaded = true;
                    xLanguageItem.Checked = true;
                    m_oCurrentLanguageItem = xLanguageItem;
                }
            }
            if (!bLoaded)
            {
                if (tsmiChooseALanguage.DropDownItems.Count > 0)
                {
                    ToolStripMenuItem xLanguageItem = (ToolStripMenuItem)tsmiChooseALanguage.DropDownItems[0];
                    xLanguageItem.Checked = true;
                    m_oCurrentLanguageItem = xLanguageItem;
                    PreferencesRegistry.strCurrentLanguage = (string)xLanguageItem.Tag;
                }
            }
            MxLog.Info("[MainForm.UpdateLanguageMenu()] END");
        }
        /// <summary>
        /// Sets the icon's hover text and image, builds the language submenu, and copies the two
        /// stored preferences into the check marks of their menu items.
        /// </summary>
        private void InitTray()
        {
            niTray.Text = Properties.Resources.Valnotix_Content_Manager;
            niTray.Icon = Properties.Resources.CmTray;
            UpdateLanguageMenu();
            // Run at system startup

            tsmiRunAtStartup.Checked = PreferencesRegistry.bRunAtStartup;

            // Automatically checking for updates
            tsmiCheckForUpdatesAutomatically.Checked = PreferencesRegistry.bAutoCheckUpdates;
        }
        /// <summary>
        /// Every click, with any button, refreshes the menu texts and enabled states before the
        /// context menu opens. A left click during a run also brings back a hidden progress window,
        /// but only if one exists.
        /// </summary>
        private void niTray_MouseClick(object sender, MouseEventArgs e)
        {
            UpdateTrayMenuName();
            RefreshTrayMenuEnableState();
            if (e.Button != MouseButtons.Left) return;
            if (UpdatesManager.bGetNow)
            {
                if (xUpdatingForm != null)
                {
                    ShowUpdatingForm();
                }
            }
        }
        private void DetectBackup()
        {
            // Returns at once while a backup question is already open; see the comment on
            // bShowingBackupTip.
            if (bShowingBackupTip) return;
            // The question is asked only when the user has not turned it off, a current device
            // exists, and no backup is recorded yet for the default serial number.
            if (PreferencesRegistry.bAskMeBackup && GlobalManager.IsExistCurrentDevice()
                && (!BackupsRegistry.IsExistBackup(GlobalManager.strDefaultSerialNo)))
            {
                bShowingBackupTip = true;
                DialogResult iResult = System.Windows.Forms.MessageBox.Show(Properties.Resources.Backup_tip, Properties.Resources.Valnotix_Content_Manager
                , MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                bShowingBackupTip = false;
                if (iResult == DialogResult.Yes)
                {
                    // The connection is checked again after the modal question, because the device
                    // may have been unplugged while the dialog was open.
                    if (GlobalManager.IsDeviceConnected())
                    {
                        // The saved backup is added to the in-memory list and to the registry only
                        // when File.Exists reports the returned strFolder path.
                        BackupsRegistry.BackupInfo save = BackupsRegistry.Save();
                        if (File.Exists(save.strFolder))
                        {
                            BackupsRegistry.Backups.Add(save);
                            BackupsRegistry.Add(ref save);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Properties.Resources.Backup_failed, Properties.Resources.Valnotix_Content_Manager);
                    }
                }
            }
        }
        /// <summary>
        /// Restores and activates the existing login window, or creates one if none is open. The
        /// menu handlers for the backups, devices, preferences and about windows follow the same
        /// pattern with their own static fields.
        /// </summary>
        public void ShowLoginForm()
        {
            MxLog.Info("ShowLoginForm()");
            if (xLoginForm != null)
            {
                xLoginForm.WindowState = FormWindowState.Normal;
                xLoginForm.Visible = true;
                xLoginForm.Activate();
            }
            else
            {
                xLoginForm = new LoginForm();
                xLoginForm.WindowState = FormWindowState.Normal;
                xLoginForm.Visible = true;
                xLoginForm.Show();
            }
        }
        /// <summary>
        /// Only the "new updates available" tip opens the updates window. Clicks on any other tip
        /// are ignored, because the match is made on the exact resource text.
        /// </summary>
        private void niTray_BalloonTipClicked(object sender, EventArgs e)
        {
            if (niTray.BalloonTipText == Properties.Resources.New_updates_available_click_to_detail)
            {
                if (xUpdatesForm != null)
                {
                    xUpdatesForm.WindowState = FormWindowState.Normal;
                    xUpdatesForm.Visible = true;
                    xUpdatesForm.Activate();
                }
                else
                {
                    xUpdatesForm = new UpdatesForm();
                    xUpdatesForm.WindowState = FormWindowState.Normal;
                    xUpdatesForm.Visible = true;
                    xUpdatesForm.Show();
                }
            }
        }
        /// <summary>
        /// The submenu is rebuilt every time it opens, so its check mark follows the stored
        /// preference even if another part of the program has changed it.
        /// </summary>
        private void tsmiChooseALanguage_DropDownOpening(object sender, EventArgs e)
        {
            UpdateLanguageMenu();
        }
        /// <summary>
        /// Clicking the language that is already checked does nothing. Otherwise the previous check
        /// mark moves to the clicked item, the new id is stored and saved, LanguagesManager
        /// switches the language, and every open window reloads its resources.
        /// </summary>
        private void tsmiChooseALanguage_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem xLanguageItem = (ToolStripMenuItem)e.ClickedItem;
            if (xLanguageItem == m_oCurrentLanguageItem)
            {
                return;
            }
            m_oCurrentLanguageItem.Checked = false;
            PreferencesRegistry.strCurrentLanguage = (string)xLanguageItem.Tag;
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiCurrentLanguage);
            xLanguageItem.Checked = true;
            m_oCurrentLanguageItem = xLanguageItem;
            LanguagesManager.SetLanguage(PreferencesRegistry.strCurrentLanguage);
            // This runs after SetLanguage, so the resources reapplied to the open windows are read
            // once the new language is in effect.
            RefreshFormsResources();
        }
        /// <summary>
        /// Refreshes this form and then each secondary window that is open; windows whose static
        /// field is null are skipped.
        /// </summary>
        public void RefreshFormsResources()
        {
            RefreshResources();
            if (xLoginForm != null)
            {
                xLoginForm.RefreshResources();
            }
            if (xBackupsForm != null)
            {
                xBackupsForm.RefreshResources();
            }
            if (xDevicesForm != null)
            {
                xDevicesForm.RefreshResources();
            }
            if (xPreferencesForm != null)
            {
                xPreferencesForm.RefreshResources();
            }
            if (xUpdatesForm != null)
            {
                xUpdatesForm.RefreshResources();
            }
            if (xUpdatingForm != null)
            {
                xUpdatingForm.RefreshResources();
            }
            if (xAboutForm != null)
            {
                xAboutForm.RefreshResources();
            }
        }
        /// <summary>
        /// Reapplies the localized resources by control Name: the form's controls, then each
        /// top-level menu item and one level of its dropdown items. Separators are skipped by the
        /// type check. The tray hover text is taken from Properties.Resources, as in InitTray, and
        /// the form's own properties are applied last under "$this".
        /// </summary>
        public void RefreshResources()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(GetType());
            foreach (Control ctrl in this.Controls)
            {
                resources.ApplyResources(ctrl, ctrl.Name);
            }
            foreach (ToolStripItem ctrl in cmsTray.Items)
            {
                if (ctrl.GetType() == typeof(ToolStripMenuItem))
                {
                    ToolStripMenuItem ctrlEx = (ToolStripMenuItem)ctrl;
                    resources.ApplyResources(ctrlEx, ctrlEx.Name);
                    foreach (ToolStripMenuItem menu in ctrlEx.DropDownItems)
                    {
                        resources.ApplyResources(menu, menu.Name);
                    }
                }
            }
            niTray.Text = Properties.Resources.Valnotix_Content_Manager;
            resources.ApplyResources(this, "$this");
        }
        /// <summary>
        /// Flips the stored preference, mirrors it in the check mark, applies it through
        /// GlobalRegistry.SetRunAtStartup, and then persists the preference.
        /// </summary>
        private void tsmiRunAtStartup_Click(object sender, EventArgs e)
        {
            PreferencesRegistry.bRunAtStartup = !PreferencesRegistry.bRunAtStartup;
            tsmiRunAtStartup.Checked = PreferencesRegistry.bRunAtStartup;
            GlobalRegistry.SetRunAtStartup(tsmiRunAtStartup.Checked);
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiRunAtStartup);
        }
        /// <summary>
        /// Toggles and saves the preference. When auto checking is switched on while no run is
        /// active and the updates window is closed, it checks immediately and reports either the
        /// updates tip or a no-updates tip. Switching it off only saves the preference.
        /// </summary>
        private void tsmiCheckForUpdatesAutomatically_Click(object sender, EventArgs e)
        {
            PreferencesRegistry.bAutoCheckUpdates = !PreferencesRegistry.bAutoCheckUpdates;
            tsmiCheckForUpdatesAutomatically.Checked = PreferencesRegistry.bAutoCheckUpdates;
            PreferencesRegistry.Save(PreferencesRegistry.PreferenceItem.PiAutoCheckUpdates);
            if (PreferencesRegistry.bAutoCheckUpdates)
            {
                if (UpdatesManager.bGetNow == false)
                {
                    if (xUpdatesForm == null)
                    {
                        CheckNewData(false);
                        RefreshTrayMenuEnableState();
                        if (AllUpdatesManager.Count() > 0)
                        {
                            ShowUpdatesAvailableTip();
                        }
                        else
                        {
                            ShowTrayTip(500, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.No_updates_available, ToolTipIcon.Info);
                        }
                    }
                }
            }
        }
        private void tsmiCheckForUpdatesNow_Click(object sender, EventArgs e)
        {
            MxLog.Info(" ...... ## Click Check For Updates Now ## ......");
            // Unlike the first run in CheckDeviceConnection, this clears only three operation
            // types; PurchasedContent info is kept.
            DevicesRegistry.ClearAllUpdatingInfo((int)(DevicesRegistry.OperationType.Update
                | DevicesRegistry.OperationType.NewContent
                | DevicesRegistry.OperationType.NewUpdate));
            // If another check is already running, CheckNewData returns false right away, and the
            // tip below is based on whatever count the list currently holds.
            CheckNewData(true);
            RefreshTrayMenuEnableState();
            if (AllUpdatesManager.Count() > 0)
            {
                ShowUpdatesAvailableTip();
            }
            else
            {
                ShowTrayTip(1000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.No_updates_available, ToolTipIcon.Info);
            }
        }
        /// <summary>
        /// When logged in, the menu item opens the auto-auth page with the user token added by
        /// WebLinkUtility; otherwise it opens the home page.
        /// </summary>
        private void tsmiVisitValnotix_Click(object sender, EventArgs e)
        {
            string strWebUrl = null;
            if (GlobalManager.IsLogined())
            {
                strWebUrl = WebLinkUtility.WebWithUserToken(RedirectConfig.strAutoAuthWeb, PreferencesRegistry.strUserToken);
            }
            else
            {
                strWebUrl = RedirectConfig.strHomeWeb;
            }
            GlobalManager.StartUrl(strWebUrl);
        }
        /// <summary>
        /// Does nothing during a run. GetUnlocksInfo returns strings of the form id|description.
        /// Each id is authorized, and a summary with one line per unlock is shown. The
        /// purchased-map updating info for the default device is then cleared, activation data is
        /// fetched, and the current update list is rebuilt. If any tasks result, the user confirms
        /// and an activation run starts with bActivate set.
        /// </summary>
        private void tsmiActivateNewFeature_Click(object sender, EventArgs e)
        {
            MxLog.Info("## tsmiActivateNewFeature_Click() ##");
            if (UpdatesManager.bGetNow)
			{
				MxLog.Error("## Installing ... (return) ##");
				return;
            }
            Object result = new object();
            int status = 0;
            // Any status other than ERR_NOERROR ends the handler silently, without a message or a
            // menu change.
            status = GlobalManager.cmc.GetUnlocksInfo(out result);
            if (status != CMErrorCode.ERR_NOERROR)
            {
                return;
            }
            string[] unlockInfos = (string[])result;
            string strTipTextInfo = Properties.Resources.Activation_Activating_purchased;
            for (int i = 0; i < unlockInfos.Length; ++i)
            {
                string strTipText;
                char[] delimiters = new char[] { '|' };
                // Split with a limit of 2 cuts only at the first '|', so a description that itself
                // contains '|' stays whole. Example: "abc|City pack" authorizes "abc" and reports
                // "City pack".
                string[] unlockInfo = unlockInfos[i].Split(delimiters, 2);
                strTipText = Properties.Resources.Activation_successful;
                if (GlobalManager.cmc.AuthorizeFeature(unlockInfo[0]) != CMErrorCode.ERR_NOERROR)
                {
                    strTipText = Properties.Resources.Activation_failed;
                }
                // The success or failure resource text is used as a format string, with the
                // description at {0}, and a CR LF is added after each line.
                strTipTextInfo += string.Format(strTipText + "\r\n", unlockInfo[1]);
            }
            MxLog.Info(strTipTextInfo);
            if (unlockInfos.Length > 0)
            {
                System.Windows.Forms.MessageBox.Show(
                    strTipTextInfo
                    , CmTray.Properties.Resources.Valnotix_Content_Manager
                    );
            }
            // The default device becomes the selected device, and the clear, fetch and rebuild
            // steps below all act on that serial number.
            CurrentUpdatesManager.strSelSerialNo = GlobalManager.strDefaultSerialNo;
            MxLog.Info("call ClearAllPurchasedMapUpdatingInfo() to clear registry");
            DevicesRegistry.ClearAllPurchasedMapUpdatingInfo(CurrentUpdatesManager.strSelSerialNo);
            CheckActivateNewData(false);
            CurrentUpdatesManager.Init();
            CurrentUpdatesManager.AddDevicePurchasedMaps(CurrentUpdatesManager.strSelSerialNo);
            bool bR = (CurrentUpdatesManager.GetNotInstalledTaskCount() > 0) ? true : false;
            if (bR)
            {
                DialogResult iResult;
                iResult = System.Windows.Forms.MessageBox.Show(
                    CmTray.Properties.Resources.Update_warning
                    , CmTray.Properties.Resources.Valnotix_Content_Manager_Updates
                    , MessageBoxButtons.OKCancel);
                if (iResult != DialogResult.OK)
                {
                    return;
                }
                // bActivate makes CheckPndNeedsToBeUpdated choose the purchased-maps variant, and
                // makes timerRemind_Tick skip its checks while this run lasts.
                UpdatesManager.bActivate = true;
                UpdatesManager.bGetNow = true;
                MxLog.Info("call StartNotInstalledUpdates()");
                bool bStarted = CurrentUpdatesManager.StartNotInstalledUpdates();
                if (bStarted == false)
                {
                    UpdatesManager.bGetNow = false;
                    RefreshTrayMenuEnableState();
                    return;
                }
            }
            else
            {
                // The "nothing purchased" message appears only when there were no unlocks at all.
                // When there were unlocks but no tasks resulted, the earlier summary is the only
                // feedback.
                if (unlockInfos.Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show(
                        CmTray.Properties.Resources.Activation_No_purchased
                        , CmTray.Properties.Resources.Valnotix_Content_Manager
                        );
                }
            }
        }
        private void tsmiBackup_Click(object sender, EventArgs e)
        {
            if (xBackupsForm != null)
            {
                xBackupsForm.WindowState = FormWindowState.Normal;
                xBackupsForm.Visible = true;
                xBackupsForm.Activate();
            }
            else
            {
                xBackupsForm = new BackupsForm();
                xBackupsForm.WindowState = FormWindowState.Normal;
                xBackupsForm.Visible = true;
                xBackupsForm.Show();
            }
        }
        private void tsmiDeviceProfile_Click(object sender, EventArgs e)
        {
            if (xDevicesForm != null)
            {
                xDevicesForm.WindowState = FormWindowState.Normal;
                xDevicesForm.Visible = true;
                xDevicesForm.Activate();
            }
            else
            {
                xDevicesForm = new DevicesForm();
                xDevicesForm.WindowState = FormWindowState.Normal;
                xDevicesForm.Visible = true;
                xDevicesForm.Show();
            }
        }
        private void tsmiPreferences_Click(object sender, EventArgs e)
        {
            if (xPreferencesForm != null)
            {
                xPreferencesForm.WindowState = FormWindowState.Normal;
                xPreferencesForm.Visible = true;
                xPreferencesForm.Activate();
            }
            else
            {
                xPreferencesForm = new PreferencesForm();
                xPreferencesForm.WindowState = FormWindowState.Normal;
                xPreferencesForm.Visible = true;
                xPreferencesForm.Show();
            }
            // Opening preferences disables the language submenu, so the menu is refreshed straight
            // away.
            RefreshTrayMenuEnableState();
        }
        private void tsmiLoginout_Click(object sender, EventArgs e)
        {
            if (GlobalManager.IsLogined())
            {
                try
                {
                    // Any exception from Logout is logged and swallowed, so a failed logout cannot
                    // end the tray process. The menu text updates on the next tray click through
                    // UpdateTrayMenuName.
                    GlobalManager.cmc.Logout();
                }
                catch (COMException ex)
                {
                    MxLog.Error(ex.Message);
                }
                catch (Exception ex)
                {
                    MxLog.Error(ex.Message);
                }
            }
            else
            {
                ShowLoginForm();
            }
        }
        private void tsmiAbout_Click(object sender, EventArgs e)
        {
            if (xAboutForm != null)
            {
                xAboutForm.WindowState = FormWindowState.Normal;
                xAboutForm.Visible = true;
                xAboutForm.Activate();
            }
            else
            {
                xAboutForm = new AboutForm();
                xAboutForm.WindowState = FormWindowState.Normal;
                xAboutForm.Visible = true;
                xAboutForm.Show();
            }
        }
        /// <summary>
        /// bPrepareExit is set before CancelUpdates, so that a SCRIPT_COMPLETE message handled
        /// afterwards takes the exit branch of OnScriptCompleted instead of starting another task.
        /// </summary>
        private void tsmiExit_Click(object sender, EventArgs e)
        {
            UpdatesManager.bPrepareExit = true;
            UpdatesManager.CancelUpdates();
            niTray.Visible = false;
            MxLog.Info("Prepare - close MainForm");
            Close();
        }
        /// <summary>
        /// Runs every 60000 ms, as set in InitializeComponent, and does nothing during an
        /// activation run. When no time is stored, the current time is saved and no check is made.
        /// Otherwise the time elapsed since the stored check is compared with
        /// RedirectConfig.strCheckInterval, read as minutes. Example: interval "1440" and 1500
        /// minutes elapsed gives 1500 ≥ 1440, so a check is due.
        /// </summary>
        private void timerRemind_Tick(object sender, EventArgs e)
        {
            if (UpdatesManager.bGetNow && UpdatesManager.bActivate)
            {
                MxLog.Info("[MainForm.timerRemind_Tick] Installing, return.");
                return;
            }
            bool bIsIntervalTime = false;
            string strLatestCheckTime = UpdatesRegistry.GetLatestCheckTime();
            if ((strLatestCheckTime == null) || (strLatestCheckTime == ""))
            {
                SaveLatestCheckingTime();
            }
            else
            {
                // DateTime.Parse reads the "s" format written by SaveLatestCheckingTime. Both
                // sides use local time, so the difference is in local clock time.
                DateTime oLatestCheckTime = DateTime.Parse(strLatestCheckTime);
                DateTime oNow = DateTime.Now;
                TimeSpan oDiff = oNow - oLatestCheckTime;
                double intervalMinutes = Convert.ToDouble(RedirectConfig.strCheckInterval);
                TimeSpan intervalSpan = TimeSpan.FromMinutes(intervalMinutes);
                if (oDiff >= intervalSpan)
                {
                    bIsIntervalTime = true;
                    if (MxLog.OnOff)
                    {
                        // Hours and Minutes are the components of the TimeSpan, not totals.
                        // Example: 25 h 10 min elapsed logs Hours=1 and Minutes=10, because the
                        // whole day is not included.
                        MxLog.Info(String.Format("Interval: Hours={0} or Minutes={1}", oDiff.Hours, oDiff.Minutes));
                    }
                }
            }
            if (bIsIntervalTime)
            {
                // The time is saved only when a check actually runs. While auto checking is off,
                // or the updates window is open, the interval stays elapsed, so the first tick
                // after those conditions change checks at once.
                if (PreferencesRegistry.bAutoCheckUpdates)
                {
                    if (UpdatesManager.bGetNow == false)
                    {
                        if (xUpdatesForm == null)
                        {
                            CheckNewData(false);
                            RefreshTrayMenuEnableState();
                            bool bRemindMe = AllUpdatesManager.IsRemindMe();
                            if (bRemindMe && (AllUpdatesManager.Count() > 0))
                            {
                                ShowUpdatesAvailableTip();
                            }
                            SaveLatestCheckingTime();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The "s" format gives a sortable local time of the form yyyy-MM-ddTHH:mm:ss with no
        /// offset; timerRemind_Tick parses it back.
        /// </summary>
        private static void SaveLatestCheckingTime()
        {
            DateTime currentTime = DateTime.Now;
            string strCurrentTime = currentTime.ToString("s");
            UpdatesRegistry.SetLatestCheckTime(strCurrentTime);
            MxLog.Info(String.Format("[MainForm.SaveLatestCheckingTime] {0}", strCurrentTime));
        }
        /// <summary>
        /// Static, so it works only through the static xUpdatingForm field: it restores and
        /// activates an existing progress window, or creates and shows a new one.
        /// </summary>
        private static void ShowUpdatingForm()
        {
            if (xUpdatingForm != null)
            {
                xUpdatingForm.WindowState = FormWindowState.Normal;
                xUpdatingForm.Visible = true;
                xUpdatingForm.Activate();
            }
            else
            {
                xUpdatingForm = new UpdatingForm();
                xUpdatingForm.WindowState = FormWindowState.Normal;
                xUpdatingForm.Visible = true;
                xUpdatingForm.Show();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread and touches no controls. CheckNewData waits for it and then
        /// reloads the registries on the UI thread to pick up the results.
        /// </summary>
        private void oGetUpdatesBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            AllUpdatesManager.GetUpdates();
        }
        /// <summary>
        /// Same arrangement as oGetUpdatesBgWorker_DoWork: CheckActivateNewData waits for this and
        /// then reloads with the purchased mask.
        /// </summary>
        private void oGetActivateUpdatesBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            AllUpdatesManager.GetActivateUpdates();
        }
        /// <summary>
        /// A value of exactly 1 shows the success tip; any other value shows the failure tip.
        /// ThisForm and this refer to the same single instance here.
        /// </summary>
        private void showLoginMessage(int success)
        {
            if (success == 1)
            {
                ThisForm.ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Login_successful, ToolTipIcon.Info);
                MxLog.Info("Register successfully.");
            }
            else
            {
                ThisForm.ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Login_failed, ToolTipIcon.Info);
                MxLog.Info("Login failed.");

            }
        }
        /// <summary>
        /// Same rule as showLoginMessage: 1 means the registration succeeded, and any other value
        /// means it failed.
        /// </summary>
        private void showRegMessage(int success)
        {
            if (success == 1)
            {
                ThisForm.ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Registration_successful, ToolTipIcon.Info);
                MxLog.Info("Register successfully.");
            }
            else
            {
                ThisForm.ShowTrayTip(2000, Properties.Resources.Valnotix_Content_Manager, Properties.Resources.Registration_fail, ToolTipIcon.Info);
                MxLog.Info("Login failed.");
            }
        }
    }
}
