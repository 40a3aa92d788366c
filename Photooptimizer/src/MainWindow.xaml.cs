/*
 * Code-behind of the main window: it routes every command from the menus, tool tabs and toolbar to
 * the image editor, the file list or the program itself. HandleMainCommands is the entry point. It
 * closes open tools, checks the edition's features and opens toolbar panels, then lets
 * HandleCheckMode start an interactive tool, and otherwise doCommand picks between the batch
 * processing (several images selected) and handleDoMainCommand (one image). Direct image commands
 * run on a background worker against m_ActualImageProcessor, with the wait cursor, a darkened view
 * and an error dialog that ends the program. Batch runs report back through two callbacks and hold
 * m_bBlockInputs until they complete, and CloseApp is the single path that ends the program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Common;
using Photooptimizer.classes;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;
using Photooptimizer.printing.classes;
using Uri = Peru.Uri;

namespace Photooptimizer
{
    /// <summary>
    /// Interaktionslogik fr MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindow, IFileListInfoProvider, IRotationActionHandler, INotifyPropertyChanged
    {
        /// <summary>
        /// Logger for this class, used for command tracing and for exceptions that are caught and
        /// logged rather than shown.
        /// </summary>
        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// Editor of the image shown in single view; null while no image is loaded, and every use
        /// checks for that first.
        /// </summary>
        private PO_ImageProcessorObject m_ActualImageProcessor = null;
        private FileListBox m_fileListBox = null;
        /// <summary>
        /// Command most recently run through handleDoMainCommand; HandleMainCommands compares it
        /// with a toolbar command to know which tool menu to reopen afterwards.
        /// </summary>
        private MainCommands m_lastActionCommand = MainCommands.none;
        private MainCommands m_ActualLiveActionCommand = MainCommands.none;
        private Uri m_SelectedImageUri = null;
        private List<Uri> m_LastSelectedUris = new List<Uri>();
        /// <summary>
        /// Read from the stored settings in the constructor; true unless the stored value differs
        /// from 1.
        /// </summary>
        private bool m_bAllowedAddSubfolder = true;
        private bool m_bBlockSelectionChange = false;
        private bool m_bClearFilelist = false;
        /// <summary>
        /// True while several files are selected; doCommand and HandleCheckMode read it to choose
        /// batch processing over single-image editing.
        /// </summary>
        private bool m_bMultipleImagesSelected = false;
        /// <summary>
        /// Set once CloseApp has committed to ending, so Window_Closing lets the close through and
        /// a second CloseApp call returns at once.
        /// </summary>
        private bool m_bClosing = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public MainWindow()
        {
            // The menu items ask Instance for their bindings while InitializeComponent creates them.
            Instance = this;
            InitializeComponent();

            // The default 1 makes adding subfolders allowed when no value is stored yet.
            m_bAllowedAddSubfolder = (LoadInt(Globals.REG_ADDSUBFOLDER, 1) == 1);
            m_fileListBox = new FileListBox(FilesListBox);
            // The handler runs whenever the list's items change, so it must be attached before
            // anything can fill the list.
            m_fileListBox.CollectionChanged += m_fileListBox_CollectionChanged;
            FileListStateControl.Init(m_fileListBox);
            m_FolderTreeControl = new FolderTreeControl(folderTreeView);
            m_BreadCrumbManager = new CBreadCrumbManager(breadCrumbControl, null);
            multiPictureViewer.Init();
            InitPictureViewers();
            mainToolMenu.Init();
            // Each tab's caption is the translated name of the command it stands for.
            foreach (TabMenuItem tab in toolTabMenuPanel.Children)
                tab.Text = Globals.GetCommandTranslation(tab.MainCommand);
            InitMainMenu();
            UpdateContextMenu();
            updateUserToolControl();
            // Sets the enabled state of every menu entry for the starting state: an empty list and
            // no image.
            HandleUpdateEnable();
        }

        /// <summary>
        /// The width of the user tools, which the tool bar's layout binds to.
        /// </summary>
        public double UserToolCtrlActualWidth
        {
            get { return UserToolCtrl.ActualWidth; }
        }

        /// <summary>
        /// Raises PropertyChanged for one property name so bindings such as the tool bar's width
        /// binding read the value again.
        /// </summary>
        private void propertyChanged(string sPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sPropertyName));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the folder tree is refreshed, so the application is told about the
            // window before the file list starts filling.
            PoApp.Instance.OnWindowShown(this);
            // Nothing is selected yet, so the favourites folder is selected, which fills the file list.
            m_FolderTreeControl.Refresh();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The first close request is cancelled and handed to CloseApp, which can refuse it
            // when the user does not confirm leaving unsaved changes; once m_bClosing is set the
            // close goes through.
            if (!m_bClosing)
            {
                e.Cancel = true;
                CloseApp();
            }
        }

        /// <summary>
        /// Ends the open tool and asks to save the changes, then shuts the native library down and
        /// ends the program.
        /// </summary>
        private void CloseApp()
        {
            // Open tools are ended first so their pending edits are part of what
            // ensureChangesSaved asks about.
            mainToolMenu.closeAllActions(false);
            // Returning here leaves the program running: either closing is already under way, or
            // the user kept the unsaved changes.
            if (m_bClosing || !ensureChangesSaved())
                return;
            m_bClosing = true;
            try
            {
                // Callbacks are broken before the image object is deleted, so the native side no
                // longer calls back into this window while it is being torn down.
                PoApp.Instance.BreakCallbacks();
                deleteActualImageObject(true);
                PoApp.Instance.OnBeforeEnd();
                // Backups made during this session are removed only on a regular end; an exception
                // in these steps is logged and the program still shuts down.
                if (PoApp.Instance.HasSessionBackups())
                    PoApp.Instance.DeleteSessionBackups();
                PoApp.Instance.RemoveProxyLogManager(IntPtr.Zero);
                PoApp.Instance.DeInit();
            }
            catch (Exception ex)
            {
                log.Exception(ex);
            }
            Application.Current.Shutdown();
        }

        private void handleDoMainCommand(MainCommands command)
        {
            // Recorded before any branch, so even commands that do nothing here count as the last
            // action.
            m_lastActionCommand = command;
            log.Info("MainCommand : " + command);
            // Commands carry group prefixes as bits of their ulong value; a command belongs to a
            // group when all of the group's prefix bits are set. The internet group is tested
            // first, then direct image commands, then view modes, and the switch handles the rest.
            if (((ulong)command & Globals.ainetprefix) == Globals.ainetprefix)
            {
                // One internet command sends a report with the log files attached; every other
                // internet command is handed over with the prefix removed, so ainetprefix + 5
                // reaches the internet module as item 5.
                if ((ulong)command == 17ul + Globals.ainetprefix)
                {
                    SendReport("", "", true);
                }
                else
                {
                    var windowHelper = new WindowInteropHelper(this);
                    var nResult = Ash_Inet.Ash_Inet2.ainet_ProcessMenuItem(windowHelper.EnsureHandle(), (int)((ulong)command - Globals.ainetprefix));
                    // The internet module can ask for the program to end, in which case it shuts
                    // down at once without CloseApp's save prompt.
                    if (nResult == Ash_Inet.Ash_Inet2.AinetResult.ainet_closeapp)
                    {
                        Application.Current.Shutdown();
                    }
                }
            }
            else if ((command == MainCommands.rotate_l) || (command == MainCommands.rotate_r) || (command == MainCommands.autolevel) || (command == MainCommands.autodespeckle) || (((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix))
            {              
                // A full collection runs before the image work starts, so memory held by earlier
                // image data is freed first.
                HandleGCCollect();

                // Without a loaded image a direct command does nothing, and no progress display is
                // shown.
                if (m_ActualImageProcessor != null)
                {
                    POBackgroundWorker bw = new POBackgroundWorker(false);
                    bw.DoWork += (s, e) =>
                    {
                        try
                        {
                            // Checked again on the worker because the field can be cleared between
                            // the start of the worker and its run.
                            if (m_ActualImageProcessor != null)
                            {
                                // The processor's integer result is passed to the completion
                                // handler through e.Result; an exception leaves e.Result unset.
                                e.Result = m_ActualImageProcessor.DoCommand((ulong)command);
                            }
                        }
                        catch (Exception err)
                        {
                            log.Exception(err);
                        }
                    };
                    bw.RunWorkerCompleted += (s, e) =>
                    {
                        // Handle Image Error dialog

                        // A worker that left no result failed, so it counts as an error.
                        Int32 result = (e.Result is Int32) ? (Int32)e.Result : -1;
                        // Negative results show the error dialog, which also closes the program a
                        // second later.
                        HandleShowError(result);

                        // The result picks how the views are refreshed: 2 or more gives
                        // updateImages(true, true, true), 1 gives (true, true, false), and 0 or an
                        // error gives (false, true, false).
                        updateImages(result > 0, true, result > 1);

                        handleResetViewMode();
                        // Only results above 7 with a selected file turn that file's watchers back
                        // on.
                        if (result > 7 && m_SelectedImageUri != null)
                        {
                            EnableFileWatchersByChangedUri(m_SelectedImageUri);
                        }
                        ShowMainProgress(false, ProgressBarMode.none, true);

                        HandleForceRefresh();
                    };
                    // The wait cursor and darkened view are shown before the worker starts and are
                    // removed in the completion handler, which runs on the UI thread.
                    ShowMainProgress(true, ProgressBarMode.none, true);
                    bw.RunWorkerAsync();
                }
            }
            else if (((ulong)command & Globals.viewModePrefix) == Globals.viewModePrefix)
            {
                // The main view and the selector control are both set, so the selector shows the
                // mode the view uses.
                mainView.SetViewMode(command);
                viewModeSelectorCtrl.SetViewMode(command);
            }
            else
            {
                switch (command)
                {
                    case MainCommands.zoom_100:
                        zoomControl.Zoom_Plus();
                        break;
                    case MainCommands.zoom_out:
                        zoomControl.Zoom_Minus();
                        break;
                    case MainCommands.email:
                        HandleUpload(Photooptimizer.wizard.classes.UploadWizardRunner.UploadType.Mail);
                        break;
                    case MainCommands.ashwebupload:
                        HandleUpload(Photooptimizer.wizard.classes.UploadWizardRunner.UploadType.Ashupload);
                        break;
                    case MainCommands.wallpaper:
                        HandleSaveAsWallpaper();
                        break;
                    case MainCommands.saveas:
                        HandleSaveAs();
                        break;
                    case MainCommands.resize:
                        HandleResize();
                        break;
                    case MainCommands.print:
                        HandlePrint();
                        break;
                    case MainCommands.openfolder:
                        HandleBrowseActiveFolder();
                        break;
                    case MainCommands.openfile:
                        HandleBrowseFile();
                        break;
                    case MainCommands.clear_list:
                        HandleClearImageList();
                        break;
                    case MainCommands.deleteallbackups:
                        HandleDeleteAllBackups();
                        break;
                    case MainCommands.exitprogram:
                        CloseApp();
                        break;
                    case MainCommands.normalscreen:
                        normalscreenbutton_Click(null, null);
                        break;
                    case MainCommands.fullscreen:
                        fullscreenbutton_Click(null, null);
                        break;
                    case MainCommands.language:
                        OnChangeLanguage();
                        break;
                    case MainCommands.helpcontents:
                        ShowHelp(Globals.HelpIDContents);
                        break;
                    case MainCommands.about:
                        HandleShowAboutDialog();
                        break;
                    case MainCommands.refresh:
                        HandleForceRefresh();
                        break;
                    case MainCommands.store:
                        handleSaveChanges(true);
                        break;
                    case MainCommands.optimizeall:
                        // Selects all files, then sends autooptimize back through
                        // HandleMainCommands, so the edition check applies and, when several files
                        // end up selected, doCommand hands it to the batch processing.
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                            () =>
                            {
                                handleSelectAllFiles();
                                HandleMainCommands(MainCommands.autooptimize, false);
                            }
                            ));
                        break;
                    case MainCommands.autooptimize:
                        handleAutoOptimize();
                        break;
                    case MainCommands.selectall:
                        handleSelectAllFiles();
                        break;
                    case MainCommands.unselectall:
                        handleUnselectAllFiles();
                        break;
                    case MainCommands.delete:
                        handleDeleteFiles();
                        break;
                    case MainCommands.settings:
                        handleEditSettings();
                        break;
                    case MainCommands.nextfile:
                        // Next and previous wrap around the ends of the list; see
                        // moveFileSelection.
                        moveFileSelection(+1);
                        break;
                    case MainCommands.prevfile:
                        moveFileSelection(-1);
                        break;
                    case MainCommands.effectsfolder:
                        handleOpenEffectsFolderDialog();
                        break;
                    case MainCommands.usertoolsedit:
                        handleUserToolsEdit();
                        break;
                    case MainCommands.mix_noise:
                    case MainCommands.mix_rotate_mirror:
                    case MainCommands.mix_color:
                        HandleMixAction(command);
                        break;
                    case MainCommands.zoom_fit:
                    case MainCommands.zoom_fitwidth:
                    case MainCommands.zoom_fitheight:
                    case MainCommands.scroll_left:
                    case MainCommands.scroll_right:
                        // Fitting and scrolling are passed to the view, with true as the flag that
                        // the MainWindow's own callers such as HandleMixAction and HandleResize
                        // pass as false.
                        mainView.handleMoveCommand(command, true);
                        break;
                    case MainCommands.charcoal:
                    case MainCommands.mn_filter_lutfiles:
                    case MainCommands.rotate:
                    case MainCommands.bright_contr:
                    case MainCommands.gamma:
                    case MainCommands.filter_pelmerel:
                    case MainCommands.red_eye:
                    case MainCommands.shear:
                    case MainCommands.blueshift:
                    case MainCommands.shade:
                    case MainCommands.wave:
                    case MainCommands.image_age:
                    case MainCommands.watermark:
                    case MainCommands.color_correction:
                        break;
                }
            }
        }

        /// <summary>
        /// Back to the plain view of the edited image, so the result of a direct command is seen
        /// whole.
        /// </summary>
        private void handleResetViewMode()
        {
            // Both the view and the selector control are set, as in the view-mode branch of
            // handleDoMainCommand.
            mainView.SetViewMode(MainCommands.viewmode_single);
            viewModeSelectorCtrl.SetViewMode(MainCommands.viewmode_single);
        }

        private WindowState m_NormalWindowState = WindowState.Normal;
        private WindowStyle m_NormalWindowStyle = WindowStyle.SingleBorderWindow;

        /// <summary>
        /// Full screen is a maximized window without border; normalscreenbutton is shown to leave
        /// it again.
        /// </summary>
        private void fullscreenbutton_Click(object sender, RoutedEventArgs e)
        {
            // The state and style from before full screen are kept here, and
            // normalscreenbutton_Click restores them.
            m_NormalWindowState = WindowState;
            m_NormalWindowStyle = WindowStyle;
            // Normal first, so the maximized window without border also covers the task bar.
            WindowState = WindowState.Normal;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            fullscreenbutton.Visibility = Visibility.Collapsed;
            normalscreenbutton.Visibility = Visibility.Visible;
            HandleUpdateEnable();
        }

        private void normalscreenbutton_Click(object sender, RoutedEventArgs e)
        {
            // Style is restored before state, which reverses the order in which
            // fullscreenbutton_Click changed them.
            WindowStyle = m_NormalWindowStyle;
            WindowState = m_NormalWindowState;
            normalscreenbutton.Visibility = Visibility.Collapsed;
            fullscreenbutton.Visibility = Visibility.Visible;
            HandleUpdateEnable();
        }

        private void doMainCommand(MainCommands command)
        {
            // Runs the command at once on the single image, with no check for several selected
            // files; doCommand is the path that makes that check.
            handleDoMainCommand(command);
        }

        /// <summary>
        /// Auto-optimize of the current image on a worker, shown like a direct command.
        /// </summary>
        private void handleAutoOptimize()
        {
            // Nothing happens without a loaded image.
            if (m_ActualImageProcessor == null)
            {
                return;
            }
            HandleGCCollect();
            POBackgroundWorker bw = new POBackgroundWorker(false);
            bw.DoWork += (s, e) =>
            {
                try
                {
                    if (m_ActualImageProcessor != null)
                    {
                        // Unlike direct commands, the completion below always redraws the image,
                        // and it neither resets the view mode nor turns file watchers back on.
                        e.Result = m_ActualImageProcessor.DoAICOptimization();
                    }
                }
                catch (Exception err)
                {
                    log.Exception(err);
                }
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                // A worker that threw or produced no int counts as -1, so the error dialog is
                // shown.
                HandleShowError(e.Result is int ? (int)e.Result : -1);
                updateImages(true, true, false);
                ShowMainProgress(false, ProgressBarMode.none, true);
                HandleForceRefresh();
            };
            ShowMainProgress(true, ProgressBarMode.none, true);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// True from the start of a batch until bp_BatchProcessingCompleted runs, or until a batch
        /// fails to start; a second doBatchProcessing call in that time returns at once.
        /// </summary>
        private bool m_bBlockInputs = false;
        /// <summary>
        /// Command of the running batch, reset to none when the batch completes.
        /// </summary>
        private MainCommands m_BatchCommand = MainCommands.none;
        /// <summary>
        /// Cleared when a batch starts and set by AbortBatchProcessing; the status callback returns
        /// its negation to the batch.
        /// </summary>
        private bool m_bAbortBatchProcessing = false;
        // feedback level of the last batch auto-optimize, -1 after an error
        private int m_nBatchProcessingOptimizingLevel = 0;

        /// <summary>
        /// Only sets the flag; the batch stops when it next reports status and reads false back.
        /// </summary>
        public void AbortBatchProcessing()
        {
            m_bAbortBatchProcessing = true;
        }

        /// <summary>
        /// A click on the progress display of a running batch cancels it.
        /// </summary>
        private void circleProgressBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AbortBatchProcessing();
        }
        /// <summary>
        /// Status callback of the batch. Its UI work is marshalled with Dispatcher.Invoke, so it
        /// can be called from another thread. A non-null URI becomes the progress bar's background
        /// image, and a negative fProgress updates nothing but the image. Returning false asks the
        /// batch to stop.
        /// </summary>
        private bool bp_BatchProcessingStatus(CBatchProcessing sender, Uri currentUri, double fProgress)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (currentUri != null)
                {
                    circleProgressBar.setBackgroundImage(currentUri);
                }
                if (fProgress >= 0.0d)
                {
                    circleProgressBar.setNewProgress(fProgress);
                }
            }));
            return !m_bAbortBatchProcessing;
        }

        /// <summary>
        /// Completion callback of the batch. It records the feedback level, then on the UI thread
        /// brings the file list up to date, refreshes the multi-image view and unblocks input.
        /// </summary>
        private void bp_BatchProcessingCompleted(CBatchProcessing sender, List<Uri> aChangedUris, List<CBatchProcessing.RenamedInfo> aRenamedUris, int OptimizingFeedbackLevel, int nErrorCode, string sErrorMessage)
        {
            if (m_fileListBox == null)
            {
                return;
            }
            // The level is kept only for a batch without error; any non-zero error code overwrites
            // it with -1.
            m_nBatchProcessingOptimizingLevel = OptimizingFeedbackLevel;
            if (nErrorCode != 0)
            {
                m_nBatchProcessingOptimizingLevel = -1;
            }
            Dispatcher.Invoke(new Action(() =>
                {
                    // Hides the circle progress bar and restores the cursor and view that
                    // doBatchProcessing changed when the batch started.
                    ShowMainProgress(false, ProgressBarMode.circle, true);
                    // Update FileListBox
                    m_fileListBox.FinalizeBatchProcessing();
                    // Watchers come back on after the batch, and the batch's own changes are then
                    // applied explicitly below.
                    m_fileListBox.EnableWatchers();
                    // Renames are applied before the changes, so the list holds the new names when
                    // those files are marked changed in the last loop.
                    foreach (var it in aRenamedUris)
                    {
                        m_fileListBox.HandleFileRenamed(it.oldName, it.newName);
                    }
                    
                    foreach (var it in aChangedUris)
                    {
                        m_fileListBox.HandleFileChanged(it);
                    }
                    foreach (var it in aRenamedUris)
                    {
                        m_fileListBox.HandleFileChanged(it.newName);
                    }

                    // With several images selected, their thumbnails are drawn again from the
                    // updated list items.
                    if (m_bMultipleImagesSelected)
                    {
                        var images = m_fileListBox.GetSelectedItemImages();
                        var uris = m_fileListBox.GetSelectedItemUris();
                        multiPictureViewer.refreshMultipictureBitmaps(images, uris);
                    }
                    // Any non-zero error code shows the read-only message.
                    if (nErrorCode != 0)
                    {
                        string caption = Ash_Lang2.Interop.Lang.@_("Photooptimizer.BatchProcessing.WriteProtectedFolder.Caption", "Cannot proceed");
                        string message = Ash_Lang2.Interop.Lang.@_("Photooptimizer.BatchProcessing.WriteProtectedFolder.Message", "The selected files are read-only and cannot be processed.");
                        POMessagebox msgbox = new POMessagebox(caption, message, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "");
                        msgbox.HandleShowModal();
                    }
                    // Input is unblocked only after the list has been updated and any message has
                    // been closed, since HandleShowModal is a modal call.
                    m_bBlockInputs = false;
                    m_BatchCommand = MainCommands.none;
                }));
        }

        /// <summary>
        /// Runs a command on every selected file. Init decides how: 0 runs it at once as a single
        /// command, 1 starts a batch, -1 refuses it, and any other value throws. The input block is
        /// released on every path except a batch that has started.
        /// </summary>
        private void doBatchProcessing(MainCommands command)
        {
            if (m_bBlockInputs)
                return;

            m_bBlockInputs = true;
            m_BatchCommand = command;

            var batch = new CBatchProcessing();
            int initRet = batch.Init(command, "");
            if (initRet == 0)
            {
                // Immediately
                m_bBlockInputs = false;
                // Inputs are unblocked before the command runs, and doMainCommand is used so the
                // command is not sent back to the batch processing.
                doMainCommand(command);
                return;
            }
            else if (initRet == 1)
            {
                try
                {
                    // Unsaved edits of the current image are settled before the batch touches the
                    // files; if the user cancels, nothing is prepared.
                    if (!ensureChangesSaved())
                    {
                        m_bBlockInputs = false;
                        return;
                    }
                    // Every PrepareBatchProcessing is matched by a FinalizeBatchProcessing: in the
                    // completion callback, on a failed start, or in the catch below.
                    m_fileListBox.PrepareBatchProcessing();

                    // The batch processes the files selected at this moment; later selection
                    // changes do not affect it.
                    List<Uri> oFilesToProcess = m_fileListBox.GetSelectedItemUris();

                    // Setup the callbacks
                    batch.BatchProcessingStatus += bp_BatchProcessingStatus;
                    batch.BatchProcessingCompleted += bp_BatchProcessingCompleted;
                    // Reset right before the start, so an abort left over from an earlier batch
                    // does not stop this one.
                    m_bAbortBatchProcessing = false;
                    log.Info("DoBatch");
                    // If DoBatch does not start, no completion callback follows, so the batch
                    // preparation is undone and inputs are unblocked here. If it starts, that is
                    // done by bp_BatchProcessingCompleted.
                    if (batch.DoBatch(oFilesToProcess.ToArray()))
                    {
                        ShowMainProgress(true, ProgressBarMode.circle, true);
                    }
                    else
                    {
                        m_fileListBox.FinalizeBatchProcessing();
                        m_bBlockInputs = false;
                    }
                }
                catch (Exception e)
                {
                    log.Exception(e);
                    ShowMainProgress(false, ProgressBarMode.none, true);
                    m_fileListBox.FinalizeBatchProcessing();
                    m_bBlockInputs = false;
                }
            }
            else if (initRet == -1)
            {
                // Input is unblocked first, so the dialog below does not leave input blocked.
                m_bBlockInputs = false;
                // Not declined by the user but refused by this edition: say so.
                if (CBatchProcessing.IsRefusedByEdition(command))
                    new UpgradeDialogPro(command).ShowDialog();
                return;
            }
            else
            {
                m_bBlockInputs = false;
                // Input is unblocked before the exception, so later commands still run.
                throw new Exception("Internal error in doBatchProcessing");
            }
            return;
        }

        /// <summary>
        /// Non-negative results pass silently. Any negative result asks whether to send a report;
        /// the answer only decides the report, and the program then closes a second later in both
        /// cases.
        /// </summary>
        public void HandleShowError(int nResult)
        {
            if (nResult >= 0)
                return;

            string str = Ash_Lang2.Interop.Lang.@_("Photooptimizer.Mainwindow.Error.ImageProcessing.Message", "The image could not be processed correctly. Please restart %APPNAME% and try again.");
            str = Ash_Lang2.Interop.Lang.@_("Photooptimizer.Mainwindow.Error.ImageProcessingSendReport.Message", "The image could not be processed correctly.\n\nTo help us diagnose and fix the problem, you can send us a crash report.\n\nDo you want to send a report now?");
            var opt = new POMessagebox(Ash_Lang2.Interop.Lang.@_("Photooptimizer.Error.Caption", "Error detected"), str, POMessagebox.MessageImage.Error, POMessagebox.MessageButton.YesNo, "");
            if (opt.HandleShowModal())
            {
                // After the report is handed over, the application's record of earlier crashes is
                // cleaned up.
                SendReport("error detected during image processing", "Crash Report %APPNAME%", true);
                ((App)Application.Current).CleanupLastCrashes();
            }
            StartCloseTimer(1000);
        }

        /// <summary>
        /// Hands a report (message, caption and, with bAttachLogFiles, the program's log files) to
        /// the internet module, which sends it.
        /// </summary>
        private void SendReport(string sMessage, string sCaption, bool bAttachLogFiles)
        {
            // EnsureHandle gives the native module a window handle even when the window has not
            // been shown yet.
            var windowHelper = new WindowInteropHelper(this);
            Ash_Inet.Ash_Inet2.ainet_SendReport(windowHelper.EnsureHandle(), sMessage, sCaption, bAttachLogFiles);
        }

        /// <summary>
        /// Closes the program once nMilliseconds have passed.
        /// </summary>
        private void StartCloseTimer(int nMilliseconds)
        {
            // A DispatcherTimer ticks on the UI thread, so CloseApp runs there. Stopping it in the
            // first tick makes CloseApp run once.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(nMilliseconds);
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                CloseApp();
            };
            timer.Start();
        }

        /// <summary>
        /// False without a loaded image; otherwise the editor's answer. HandleUpdateEnable passes
        /// it and HasUnsavedChanges to the menu state separately.
        /// </summary>
        private bool HasChanges()
        {
            if (m_ActualImageProcessor == null)
            {
                return false;
            }
            return m_ActualImageProcessor.HasChanges();
        }

        private bool HasUnsavedChanges()
        {
            if (m_ActualImageProcessor == null)
            {
                return false;
            }
            return m_ActualImageProcessor.HasUnsavedChanges();
        }

        /// <summary>
        /// Enabled states of the menu entries; each entry binds its IsEnabled to one of them.
        /// </summary>
        private MenuItemData m_MenuItemData = new MenuItemData();

        /// <summary>
        /// The binding's path is the enable property that MenuItemData names for the command. Since
        /// m_MenuItemData is a field initializer, it already exists when InitializeComponent asks
        /// for bindings from the constructor.
        /// </summary>
        public System.Windows.Data.Binding getBindingFromCommand(MainCommands command)
        {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding(MenuItemData.GetEnablePropertyName(command));
            binding.Source = m_MenuItemData;
            return binding;
        }

        /// <summary>
        /// Nothing happens before the file list exists, which is also the case during
        /// InitializeComponent.
        /// </summary>
        public void HandleUpdateEnable()
        {
            if (m_fileListBox == null)
            {
                return;
            }
            try
            {
                // The enabled states follow from the selected count, item count, change flags,
                // whether an image is loaded, and whether full screen is on, which is read from
                // normalscreenbutton being visible.
                if (m_MenuItemData != null)
                    m_MenuItemData.UpdateEnable(m_fileListBox.GetSelectedItemUris().Count(), m_fileListBox.GetItemCount(), HasChanges(), HasUnsavedChanges(), m_ActualImageProcessor != null, normalscreenbutton.Visibility == Visibility.Visible);
                else
                    log.Info("m_MenuItemData is null!!");
            }
            catch (Exception error)
            {
                log.Exception(error);
            }
        }

        public void HandleMainCommands(MainCommands command, bool isToolbarAction = false)
        {
            // Stays none unless a toolbar action runs a direct command that differs from the last
            // one; it then names the tool whose menu may be reopened after the command.
            MainCommands lastCommand = MainCommands.none;
            // Direct commands that are not toolbar-allowed, and every toolbar action, close the
            // open tools first.
            if (((((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix) && (((ulong)command & Globals.toolbarAllowedPrefix) != Globals.toolbarAllowedPrefix)) || isToolbarAction)
            {
                if (((((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix) && (((ulong)command & Globals.toolbarAllowedPrefix) == Globals.toolbarAllowedPrefix) && m_lastActionCommand != command))
                {
                    lastCommand = m_lastActionCommand;
                }
                mainToolMenu.closeAllActions(false);
            }

            // Exit skips the edition check and all tool handling.
            if (command == MainCommands.exitprogram)
            {
                CloseApp();
                return;
            }

            var features = PoApp.Instance.Features;
            //Check Feature "Free/Demo Version"
            if (!Globals.isCommandAllowedFreeVersion(command, features))
            {
                UpgradeDialogPro w = new UpgradeDialogPro(command);
                w.ShowDialog();
                //Abort command
                return;
            }
            // A toolbar command first opens its tab and panel: the tab is the one whose command is
            // the command's parent tab menu.
            if (isToolbarAction)
            {
                var parentCmd = mainToolMenu.getMainTabMenuFromCommand(command);
                TabMenuItem tabItem = null;
                foreach (var item in this.toolTabMenuPanel.Children)
                {
                    if (((TabMenuItem)item).MainCommand == parentCmd)
                    {
                        tabItem = ((TabMenuItem)item);
                        break;
                    }
                }
                if (tabItem != null)
                {
                    // The tab is marked, the panel's own tool is started through HandleCheckMode,
                    // and the panel is opened if it was closed. A direct command then runs only
                    // when the panel had to be opened, and the method returns in both cases.
                    handleToolTabMenuItem(parentCmd, tabItem);
                    var panelcommand = mainToolMenu.getSubPanelFromCommand(command);
                    HandleCheckMode(panelcommand);
                    var panelItem = mainToolMenu.getItem(panelcommand);
                    if (panelItem != null)
                    {
                        if (!panelItem.getState())
                        {
                            mainToolMenu.closeAllActions(true);
                            panelItem.openSubMenu(true);
                            if (((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix)
                            {
                                doCommand(command);
                            }
                        }
                        return;
                    }
                }
                else if (lastCommand != MainCommands.none)
                {
                    // With no matching tab the command runs first. The last tool's menu is
                    // reopened only when that tool's tab command carries all the stay-open-on-undo
                    // prefix bits.
                    doCommand(command);
                    var lastMenuCommand = mainToolMenu.getMainTabMenuFromCommand(lastCommand);
                    if (((ulong)lastMenuCommand & Globals.stayopenUndoPrefix) != Globals.stayopenUndoPrefix)
                    {
                        return;
                    }
                    HandleCheckMode(lastMenuCommand);
                    var lastItem = mainToolMenu.getItem(lastMenuCommand);
                    if (lastItem != null)
                    {
                        if (!lastItem.getState())
                        {
                            lastItem.openSubMenu(true);
                        }
                        return;
                    }
                }
            }

            // A command that started a tool ends here; only commands without a tool go on to
            // doCommand.
            if (!HandleCheckMode(command))
            {
                return;
            }
            // Before clearing, list loading and the multi-picture threads are stopped and item 0
            // is selected. The selection and usability are updated while m_bClearFilelist is true,
            // and the flag is cleared again before doCommand runs the clear.
            if (command == MainCommands.clear_list)
            {
                if (m_fileListBox != null)
                {
                    m_bClearFilelist = true;
                    m_fileListBox.BreakLoading();
                    multiPictureViewer.CancelThreads();
                    m_fileListBox.SelectItem(0, true);
                    UpdateSelectionChange();
                    UpdateUsability();
                    m_bClearFilelist = false;
                }
            }

            // The menu states are updated after the command, because the command can change the
            // selection, the image or its changes.
            doCommand(command);
            HandleUpdateEnable();
        }

        /// <summary>
        /// Starts the tool of a command: the running tool is closed, then the tool's start method
        /// sets up its editor and opens its window. Returns true when the command starts no tool
        /// and goes on to doCommand. With several images selected only the image effects start a
        /// tool; every other command goes on to the batch processing.
        /// </summary>
        private bool HandleCheckMode(MainCommands command)
        {
            // The effect commands are matched first because they have both a single-image and a
            // multi-image tool. The other tools exist only for a single image. For example, rotate
            // with one image selected starts the rotate tool and returns false, while with several
            // selected it returns true and doCommand sends it to the batch processing.
            Action start = null;
            switch (command)
            {
                case MainCommands.filter_pelmerel:
                case MainCommands.mn_filter_lutfiles:
                case MainCommands.filter_user:
                    if (m_bMultipleImagesSelected)
                        start = () => handleStartMultiImageEffectsAction(command);
                    else
                        start = () => handleStartSingleImageEffectsAction(command);
                    break;
            }
            if (start == null && !m_bMultipleImagesSelected)
            {
                switch (command)
                {
                    case MainCommands.cut: start = () => handleStartCutAction(command); break;
                    case MainCommands.rotate: start = () => handleStartRotateAction(command); break;
                    case MainCommands.horizontal_align: start = () => handleStartHorizontalAlignAction(command); break;
                    case MainCommands.perspective: start = () => handleStartPerspectiveAction(command); break;
                    case MainCommands.red_eye: start = () => handleStartRedEyeAction(command); break;
                    case MainCommands.eye_color: start = () => handleStartEyeColorAction(command); break;
                    case MainCommands.bleaching_tooth: start = () => handleStartBleachingAction(command); break;
                    case MainCommands.removespot: start = () => handleStartRemoveSpotAction(command); break;
                    case MainCommands.clonearea: start = () => handleStartCloneAreaAction(command); break;
                    case MainCommands.watermark: start = () => handleStartWatermarkAction(); break;
                    case MainCommands.text: start = () => handleStartTextAction(); break;
                    case MainCommands.image_overlay: start = () => handleStartImageOverlayAction(command); break;
                    case MainCommands.image_age: start = () => handleStartImageAgeLiveAction(command); break;
                    case MainCommands.image_frame: start = () => handleStartImageFrameLiveAction(command); break;
                    case MainCommands.swirl: start = () => handleStartSwirlLiveAction(command); break;
                    case MainCommands.implode: start = () => handleStartImplodeLiveAction(command); break;
                    case MainCommands.wave: start = () => handleStartWaveLiveAction(command); break;
                    case MainCommands.shear: start = () => handleStartShearLiveAction(command); break;
                    case MainCommands.light_curves: start = () => handleStartLightCurvesAction(command); break;
                    // Slider tools
                    case MainCommands.bright_contr:
                    case MainCommands.color_correction:
                    case MainCommands.gamma:
                    case MainCommands.charcoal:
                    case MainCommands.emboss:
                    case MainCommands.blueshift:
                    case MainCommands.shade:
                    case MainCommands.threshold:
                    case MainCommands.thresholdadaptive:
                    case MainCommands.oilpaint:
                    case MainCommands.sketch:
                    case MainCommands.posterize:
                    case MainCommands.solarize:
                    case MainCommands.sharpen:
                    case MainCommands.sharpenadaptive:
                    case MainCommands.blur:
                    case MainCommands.blurmotion:
                    case MainCommands.bluradaptive:
                    case MainCommands.median:
                    case MainCommands.spread:
                        start = () => handleStartLiveAction(command);
                        break;
                }
            }
            if (start == null)
            {
                return true;
            }
            // The running tool is closed before the new one starts, so only one tool is open at a
            // time.
            mainToolMenu.closeAllActions(true);
            start();
            return false;
        }

        /// <summary>
        /// Marks the tab of a tool menu as the open one.
        /// </summary>
        private void handleToolTabMenuItem(MainCommands command, TabMenuItem item)
        {
            // Each tab is set to true only when it is the given item, so at most one tab shows as
            // open.
            foreach (TabMenuItem tab in toolTabMenuPanel.Children)
            {
                tab.SetState(tab == item);
            }
        }

        /// <summary>
        /// Sends the command to the batch processing while several images are selected, and
        /// otherwise runs it on the single image.
        /// </summary>
        private void doCommand(MainCommands command)
        {
            if (m_bMultipleImagesSelected)
                doBatchProcessing(command);
            else
                doMainCommand(command);
        }

        private void HandleGCCollect()
        {
            // WaitForPendingFinalizers blocks until the finalizers of collected objects have run,
            // so the resources they hold are released before the next image work.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void HandleMixAction(MainCommands command)
        {
            // The image is fitted to the view without the flag handleDoMainCommand passes for its
            // own fit command, then the mix panel gets up to four action buttons, with none
            // filling the unused slots.
            mainView.handleMoveCommand(MainCommands.zoom_fit, false);
            if (command == MainCommands.mix_rotate_mirror)
            {
                mainToolMenu.getItem(command).setActionButtonValues(MainCommands.rotate_l, MainCommands.rotate_r, MainCommands.mirror_v, MainCommands.mirror_h);
            }
            if (command == MainCommands.mix_noise)
            {
                mainToolMenu.getItem(command).setActionButtonValues(MainCommands.addnoise, MainCommands.autoreducenoise, MainCommands.none, MainCommands.none);
            }
            if (command == MainCommands.mix_color)
            {
                mainToolMenu.getItem(command).setActionButtonValues(MainCommands.sepia, MainCommands.greyscale, MainCommands.invert, MainCommands.none);
            }
        }
        //automatic rotation action handler interface
        public Size GetRealImageSize()
        {
            // The editor's real width and height; (-1, -1) without a loaded image, so callers must
            // check for negative sizes.
            if (m_ActualImageProcessor != null)
            {
                return new Size(m_ActualImageProcessor.GetRealWidth(), m_ActualImageProcessor.GetRealHeight());
            }
            else
            {
                return new Size(-1, -1);
            }
        }
        private void HandleResize()
        {
            // The image is fitted first; the resize handler is set on the resize entry only when
            // an image is loaded.
            mainView.handleMoveCommand(MainCommands.zoom_fit, false);

            if (m_ActualImageProcessor != null)
            {
                mainToolMenu.getItem(MainCommands.resize).setResizeHandler();
            }
        }

        /// <summary>
        /// Called by the resize entry with the longer side the user chose; the image is scaled so
        /// that its longer side gets that size.
        /// </summary>
        public void onEndResizeAction(bool bBreak, int nMaxSize)
        {
            // Nothing happens when the entry was cancelled or no image is loaded.
            if (bBreak || m_ActualImageProcessor == null)
            {
                return;
            }
            // The resize runs synchronously on the UI thread; the remaining integer arguments are
            // passed as the command expects them.
            int nRes = m_ActualImageProcessor.DoCommand_6i((ulong)MainCommands.resize, 1, nMaxSize, 0, 0, 0, 0, 0);
            HandleShowError(nRes);
            // The views are redrawn only for a non-negative result; a negative result has already
            // shown the error dialog.
            if (nRes >= 0)
            {
                updateImages(true, true, true);
            }
        }

        /// <summary>
        /// Shows or hides the progress of a running command: the circle progress bar in circle
        /// mode, otherwise only the wait cursor. With bDarken the view is darkened meanwhile.
        /// </summary>
        private void ShowMainProgress(bool bShow, ProgressBarMode mode, bool bDarken)
        {
            // The circle progress bar is reset to 0 before it is shown, so the value of an earlier
            // batch does not appear.
            if (bShow && mode == ProgressBarMode.circle)
            {
                circleProgressBar.setNewProgress(0.0);
            }
            circleProgressBar.Visibility = (bShow && mode == ProgressBarMode.circle) ? Visibility.Visible : Visibility.Collapsed;
            // OverrideCursor sets the wait cursor for the whole application, not just this window,
            // until it is reset to null.
            System.Windows.Input.Mouse.OverrideCursor = bShow ? System.Windows.Input.Cursors.Wait : null;
            if (bDarken)
            {
                HandleDarkenEffect(bShow);
            }
        }

        private void HandlePrint()
        {
            if (m_fileListBox == null)
            {
                return;
            }
            List<Uri> oFilesToProcess = m_fileListBox.GetSelectedItemUris();
            // The system print dialog is used unless the stored setting is 0; with no stored value
            // the default 1 picks it.
            int nSysPrintDialog = MainWindow.Instance.LoadInt(Globals.REG_USESYSTEMPRINTDIALOG, 1);

            if (nSysPrintDialog != 0)
            {
                // Both print paths receive every selected file, not only the file shown.
                PrintController.printImagesSystemDialog(this, oFilesToProcess.ToArray());
            }
            else
            {
                PrintController.printImagesOwnDialog(this, oFilesToProcess.ToArray());
            }
        }

        private void moveFileSelection(int delta)
        {
            if (m_fileListBox == null)
            {
                return;
            }
            HandleGCCollect();

            // An empty list or a list without a current item leaves the selection as it is.
            var count = m_fileListBox.GetItemCount();
            if (count==0)
            {
                return;
            }

            var index = m_fileListBox.GetActualItemIndex();
            if (index == -1)
            {
                return;
            }
            // The new index wraps around the list: with 5 items, index 4 plus 1 gives 5, which
            // wraps to 0; index 0 minus 1 gives -1, which wraps to 4.
            index = index + delta;
            while (index < 0)
            {
                index += count;
            }
            while (index >= count)
            {
                index -= count;
            }
            // Unsaved edits are settled before the switch; if the user cancels, the current image
            // stays selected.
            if (!ensureChangesSaved())
            {
                return;
            }
            setCurrFileIndex(index);
        }

        private void setCurrFileIndex(int index)
        {
            if (m_fileListBox == null)
            {
                return;
            }

            // The selection change itself loads the new image, through the list box's handlers.
            m_fileListBox.SelectItem(index, true);
        }

        /// <summary>
        /// Redraws the image and the list's thumbnails and updates the commands' states. The folder
        /// is not read again: the file watchers keep the list in step with the disk.
        /// </summary>
        private void HandleForceRefresh()
        {
            if (m_fileListBox != null)
            {
                // Item sizes are recalculated so the thumbnails are redrawn at the current size,
                // then the main view repaints and the menu states are updated.
                m_fileListBox.HandleUpdateItemSizes();
            }
            mainView.InvalidateVisual();
            HandleUpdateEnable();
        }
    }
}
