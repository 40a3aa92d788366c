using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;
using Photooptimizer.classes;
using System.Windows.Threading;
using Ash_Lang2.Interop;
using Peru;
using Uri = Peru.Uri;

namespace Photooptimizer
{
    public partial class MainWindow : IMainWindow, IRedEyeActionHandler
    {
        private CWatermarkImageEditor m_WatermarkEditor;
        private CTextEditor m_TextEditor;

        /// <summary>
        /// Fits the zoom before the editor starts, so its overlay is placed against the whole
        /// image.
        /// </summary>
        private void handleStartWatermarkAction()
        {
            mainView.handleMoveCommand(MainCommands.zoom_fit, false);
            HandleGCCollect();
            if (m_WatermarkEditor == null)
            {
                m_WatermarkEditor = new CWatermarkImageEditor(mainView, mainView);
            }

            m_WatermarkEditor.Init();

            mainScrollViewer.inputEventListener = m_WatermarkEditor;
            mainView.outputEventListener        = m_WatermarkEditor;
            mainView.InvalidateVisual();

            // The panel gets the same editor instance that now receives input and paints the
            // overlay.
            mainToolMenu.getItem(MainCommands.watermark).setWatermarkActionHandler(m_WatermarkEditor);
        }

        private void handleStartTextAction()
        {
            mainView.handleMoveCommand(MainCommands.zoom_fit, false);
            HandleGCCollect();
            if (m_TextEditor == null)
            {
                m_TextEditor = new CTextEditor(mainView, mainView);
            }

            m_TextEditor.Init();

            mainScrollViewer.inputEventListener = m_TextEditor;
            mainView.outputEventListener        = m_TextEditor;
            mainView.InvalidateVisual();

            // The tool menu has no entry for text; the watermark entry, whose panel the text tool
            // shares, holds its panel, so closing the tools also ends the text action.
            mainToolMenu.getItem(MainCommands.watermark).setTextActionHandler(m_TextEditor);
        }

        /// <summary>
        /// Order matters: the editor applies or discards while the darken effect is shown, and only
        /// then is input returned to the main view. With bBreak the tool panels stay open.
        /// </summary>
        public void handleWatermarkEndAction(bool bBreak, bool bUpdateImages)
        {
            HandleDarkenEffect(true);

            if (m_WatermarkEditor != null)
            {
                // The editor is dropped after EndInit, so the next start builds a fresh one.
                m_WatermarkEditor.EndInit(bBreak);
                m_WatermarkEditor = null;
            }

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if(bUpdateImages)
                updateImages(true, true);

            if (!bBreak) mainToolMenu.closeAllActions(bUpdateImages);
        }

        public void handleTextEndAction(bool bBreak, bool bUpdateImages)
        {
            HandleDarkenEffect(true);

            if (m_TextEditor != null)
            {
                m_TextEditor.EndInit(bBreak);
                m_TextEditor = null;
            }

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak) mainToolMenu.closeAllActions(bUpdateImages);
        }

        /// <summary>
        /// Callers may be on a worker thread; Invoke runs the end handler on the UI thread and
        /// waits for it.
        /// </summary>
        public void onEndWatermarkAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleWatermarkEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        public void onEndTextAction(bool bBreak, bool bUpdateImages)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleTextEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        #region Image effects actions
        private CSingleImageEffectsEditor m_SingleImageEffectsEditor;
        private CMultiImageEffectsEditor m_MultiImageEffectsEditor;

        /// <summary>
        /// Start live action with the param infos from the image processor
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartSingleImageEffectsAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            // The command is recorded before InitLiveAction, so end handlers can tell which live
            // action is active.
            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();

            // The processor gets the command and this process id.
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            if (m_SingleImageEffectsEditor == null)
                m_SingleImageEffectsEditor = new CSingleImageEffectsEditor(mainView, mainView);

            mainScrollViewer.inputEventListener = m_SingleImageEffectsEditor;
            mainView.outputEventListener        = m_SingleImageEffectsEditor;
            mainView.InvalidateVisual();

            mainToolMenu.getItem(command).startPanelHandler(command, m_SingleImageEffectsEditor, m_SelectedImageUri, false);
        }

        /// <summary>
        /// Callers may be on another thread, so the work is marshalled onto the UI thread. Invoke
        /// blocks until it is done. The selection flag decides between the batch path and the
        /// single-picture live action.
        /// </summary>
        public void onEndImageEffectsAction(MainCommands command, bool bMultiplePicturesSelected, string sSelectedEffectUri, bool bBreak, bool bUpdateImages)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (bMultiplePicturesSelected)
                        handleMultiImageEffectsStartOrEndBatchProcessing(command, sSelectedEffectUri, bBreak, bUpdateImages);
                    else
                        handleSingleImageEffectsEndAction(command, bBreak, bUpdateImages);
                }
            ));
        }

        /// <summary>
        /// Live action has ended, handle the live settings
        /// </summary>
        /// <param name="bBreak">abort the actual settings, or set the done and restart</param>
        private void handleSingleImageEffectsEndAction(MainCommands command, bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            //turn on effect inside image
            HandleDarkenEffect(true);

            try
            {
                if (m_ActualImageProcessor != null)
                    m_ActualImageProcessor.EndLiveAction(false);

                if (m_SingleImageEffectsEditor != null)
                {
                    nRes = m_SingleImageEffectsEditor.EndInit(command, bBreak);
                    //set effects editor to null to avoid problems by undo/redo
                    m_SingleImageEffectsEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            // nRes stays 0 when the editor was already null or threw before returning, so
            // HandleShowError then gets 0.
            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            // Input goes back to the main view and the overlay painter is removed. Without this,
            // mouse events would still reach the discarded editor.
            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            // After an accepted change all tool panels close; after a break the panels are left
            // open.
            if (!bBreak)
                mainToolMenu.closeAllActions(true);
        }
        /// <summary>
        /// Live action with multiple image selection
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartMultiImageEffectsAction(MainCommands command)
        {
            if (m_ActualImageProcessor != null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            if (m_MultiImageEffectsEditor == null)
                m_MultiImageEffectsEditor = new CMultiImageEffectsEditor(multiPictureViewer, mainToolMenu);

            m_MultiImageEffectsEditor.Init(command);
        }

        /// <summary>
        /// One entry point serves both outcomes of the multi-image panel. If the action was not
        /// broken and the editor still exists, a batch is run. Otherwise the editor is closed and
        /// the tool state reset. A null editor therefore means the batch already ran and finished,
        /// even when bBreak is false.
        /// </summary>
        public void handleMultiImageEffectsStartOrEndBatchProcessing(MainCommands command, string sEffectUri, bool bBreak, bool bUpdateImages)
        {
            // The file list becomes null when the window is closing; both the batch and the
            // refresh depend on it.
            if (m_fileListBox == null)
                return;

            //check if operation was fully aborted
            // if multi image editor is null then the batch process ran and everything else is finished
            if (!bBreak && m_MultiImageEffectsEditor != null)
            {
                doBatchProcessingImageEffects(command, sEffectUri);
            }
            else
            {
                if (m_MultiImageEffectsEditor != null)
                    m_MultiImageEffectsEditor.EndInit(bBreak);

                m_MultiImageEffectsEditor = null;

                mainToolMenu.closeAllActions(true);

                HandleDarkenEffect(false);

                HandleCheckMode(MainCommands.none);

                m_lastActionCommand = MainCommands.none;

                // The multi-picture viewer is rebuilt from the current selection, so it shows the
                // files as written by the batch.
                if (bUpdateImages)
                {
                    List<BitmapSource> aSelectedItemsBitmaps   = m_fileListBox.GetSelectedItemImages();
                    List<Uri> aSelectedItemsImageUris         = m_fileListBox.GetSelectedItemUris();
                    multiPictureViewer.refreshMultipictureBitmaps(aSelectedItemsBitmaps, aSelectedItemsImageUris);
                }
            }
        }

        /// <summary>
        /// Runs one batch of the selected effect over all selected pictures. m_bBlockInputs is the
        /// guard against re-entry: it stays true from here until the completion handler clears it.
        /// Every branch that does not start an asynchronous batch must clear it again, or all later
        /// input stays blocked.
        /// </summary>
        private void doBatchProcessingImageEffects(MainCommands command, string sEffectUri)
        {
            // We cannot put this into the dispatcher because it returns immediately when we do
            // that and the next windows input handler tries to call this function again.
            // We rely on updating the whole UI in batch processing so we better not return here.
            if (m_bBlockInputs)
                return;

            m_bBlockInputs = true;

            m_BatchCommand = command;

            // check if batch command was started using a preset effect
            // or if all the params must be set up, and execute the batch command
            CBatchProcessing bp = new CBatchProcessing();
            int nBatchRes = bp.Init(command, sEffectUri);

            // A result of 0 means the command needs its parameters set up, so the guard is
            // released first and the normal command path runs. That path may call back into this
            // method, and the guard must not still be set when it does.
            if (nBatchRes == 0) //starts with no params -> execute command for each image
            {
                m_bBlockInputs = false;
                doMainCommand(command);
            }
            else if (nBatchRes == 1) //the command is preset -> does not need a params dialog
            {
                try
                {
                    // Before starting batch processing, be sure changes are saved/discarded
                    if( !ensureChangesSaved() )
                    {
                        m_bBlockInputs = false;
                        return;
                    }
                    
                    m_fileListBox.PrepareBatchProcessing();

                    List<Uri> aImageUris = m_fileListBox.GetSelectedItemUris();

                    // Handlers are attached before DoBatch, so a batch that completes at once
                    // still reaches the completion handler.
                    bp.BatchProcessingStatus    += bp_BatchProcessingStatus;
                    bp.BatchProcessingCompleted += bp_BatchProcessingImageEffectsCompleted;

                    // The abort flag is reset per batch, so an abort requested during an earlier
                    // batch does not cancel this one.
                    m_bAbortBatchProcessing = false;

                    log.Info("DoBatch");
                    // The progress indicator is shown only after DoBatch returns true. On false
                    // the completion handler is not waited for, and the batch preparation and
                    // the guard are undone here instead.
                    if (bp.DoBatch(aImageUris.ToArray()))
                        ShowMainProgress(true, ProgressBarMode.circle, true);
                    else
                    {
                        m_fileListBox.FinalizeBatchProcessing();
                        m_bBlockInputs = false;
                    }
                }
                catch (Exception fx)
                {
                    log.Exception(fx);
                    ShowMainProgress(false, ProgressBarMode.none, true);
                    m_fileListBox.FinalizeBatchProcessing();
                    m_bBlockInputs = false;
                }
            }
            else if (nBatchRes == -1)
            {
                m_bBlockInputs = false;
                // abort operation was chosen...
                return;
            }
            else
            {
                m_bBlockInputs = false;
                throw new Exception("Internal error in doBatchProcessingImageEffects");
            }
        }

        /// <summary>
        /// Completion callback of the batch; it may arrive on a worker thread. It undoes what was
        /// set up before DoBatch: progress, batch preparation and watchers. Then it updates the
        /// file list and clears the input guard and batch command last.
        /// </summary>
        private void bp_BatchProcessingImageEffectsCompleted(CBatchProcessing sender, List<Uri> aChangedUris, List<CBatchProcessing.RenamedInfo> aRenamedUris, int OptimizingFeedbackLevel, int nErrorCode, string sErrorMessage)
        {
            // We could have been closed when some batch process is still running
            if (m_fileListBox == null)
                return;

            // Dispatcher.Invoke marshals onto the UI thread. This is needed because the file list
            // and viewer are touched from the batch callback.
            Dispatcher.Invoke(new Action(() =>
            {
                ShowMainProgress(false, ProgressBarMode.circle, true);
                m_fileListBox.FinalizeBatchProcessing();

                // Watchers are turned back on before the renamed and changed files are reported,
                // so the list handles those notifications in its normal state.
                m_fileListBox.EnableWatchers();

                // Update file watchers
                foreach (CBatchProcessing.RenamedInfo renamedInfo in aRenamedUris)
                { 
                    m_fileListBox.HandleFileRenamed( renamedInfo.oldName, renamedInfo.newName );
                }

                // Update before updating file list because we could be browsing a FTS folder and
                // don't want our changes to be overwritten by the new image.
                foreach (Uri changedUri in aChangedUris)
                {
                    m_fileListBox.HandleFileChanged(changedUri);
                }

                // Update after refreshing the file list because the change will be saved in the folder
                // where we got moved to
                foreach (CBatchProcessing.RenamedInfo renamedInfo in aRenamedUris)
                {
                    m_fileListBox.HandleFileChanged( renamedInfo.newName );
                }

                if (m_bMultipleImagesSelected)
                {
                    List<BitmapSource> aSelectedItemsBitmaps = m_fileListBox.GetSelectedItemImages();
                    List<Uri> aSelectedItemsImageUris        = m_fileListBox.GetSelectedItemUris();
                    multiPictureViewer.refreshMultipictureBitmaps(aSelectedItemsBitmaps, aSelectedItemsImageUris);

                    // ReInit keeps the multi-image editor open after a batch, so another effect
                    // can be applied to the refreshed selection.
                    if (m_MultiImageEffectsEditor != null)
                        m_MultiImageEffectsEditor.ReInit();
                }

                // Any nonzero error code shows the read-only message, whatever the error was.
                if (nErrorCode != 0)
                {
                    String sMessage = Lang._("Photooptimizer.BatchProcessing.WriteProtectedFolder.Message", "The selected files are read-only and cannot be processed.");
                    new POMessagebox(Lang._("Photooptimizer.BatchProcessing.WriteProtectedFolder.Caption", "Cannot proceed"), sMessage, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
                }

                // The guard is cleared only after all list updates and any modal message have
                // finished. Input therefore cannot start a new batch while this one is still being
                // folded into the UI.
                m_bBlockInputs = false;
                m_BatchCommand = MainCommands.none;
            }));
        }
        #endregion Image effects actions

        #region Image overlay actions
        private CImageOverlayEditor m_ImageOverlayEditor;

        /// <summary>
        /// Start image overlay action
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartImageOverlayAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            
            if (m_ImageOverlayEditor == null)
                m_ImageOverlayEditor = new CImageOverlayEditor( mainView, mainView );

            mainScrollViewer.inputEventListener = m_ImageOverlayEditor;
            mainView.outputEventListener        = m_ImageOverlayEditor;
            mainView.InvalidateVisual();

            // The parameter info object is disposed as soon as the panel has been started, so the
            // panel must copy what it needs.
            using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command) )
                mainToolMenu.getItem(command).startPanelHandler(command, param, m_ImageOverlayEditor, m_SelectedImageUri );
        }

        /// <summary>
        /// Live action has ended, handle the live settings
        /// </summary>
        /// <param name="bBreak">abort the actual settings, or set the done and restart</param>
        public void handleImageOverlayEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_ActualImageProcessor != null)
                    m_ActualImageProcessor.EndLiveAction(false);

                if (m_ImageOverlayEditor != null)
                {
                    nRes = m_ImageOverlayEditor.EndInit(bBreak);
                    //set effects editor to null to avoid problems by undo/redo
                    m_ImageOverlayEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak)
                mainToolMenu.closeAllActions(true);
        }

        public void onEndImageOverlayAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleImageOverlayEndAction(bBreak, bUpdateImages);
                }
            ));
        }
        #endregion Image overlay actions

        #region Image age actions
        private CImageAgeEditor m_ImageAgeEditor;

        /// <summary>
        /// Start live action with the param infos from the image processor
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartImageAgeLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            if (m_ImageAgeEditor == null)
                m_ImageAgeEditor = new CImageAgeEditor( mainView, mainView );

            mainScrollViewer.inputEventListener = m_ImageAgeEditor;
            mainView.outputEventListener        = m_ImageAgeEditor;
            mainView.InvalidateVisual();

            using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command) )
                mainToolMenu.getItem(command).startPanelHandler(param, m_ImageAgeEditor, m_SelectedImageUri);
        }

        /// <summary>
        /// Live action has ended, handle the live settings
        /// </summary>
        /// <param name="bBreak">abort the actual settings, or set the done and restart</param>
        public void handleImageAgeEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            //turn on effect inside image
            HandleDarkenEffect(true);

            try
            {
                if (m_ActualImageProcessor != null)
                    m_ActualImageProcessor.EndLiveAction(false);

                if (m_ImageAgeEditor != null)
                {
                    nRes = m_ImageAgeEditor.EndInit(bBreak);
                    //set effects editor to null to avoid problems by undo/redo
                    m_ImageAgeEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak)
                mainToolMenu.closeAllActions(true);
        }

        public void onEndImageAgeAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleImageAgeEndAction(bBreak, bUpdateImages);
                }
            ));
        }


        /// <summary>
        /// Loads an editable preview. It returns null when the processor is missing or invalid, so
        /// callers must check the result.
        /// </summary>
        public PO_ImageProcessorObject LoadEditImagePreviewMaxSize(Uri uri, int nMaxSize, bool bAllowUndo)
        {
            PO_ImageProcessorObject objImageProcessor = PoApp.Instance.POSAPP_LoadEditImagePreview(uri, nMaxSize, bAllowUndo);
            if (objImageProcessor == null || !objImageProcessor.IsValid())
                return null;

            // Scaling is applied only for a positive nMaxSize; zero or a negative value keeps the
            // loaded preview size.
            if (nMaxSize > 0)
                objImageProcessor.DoCommand_6i((ulong)MainCommands.resize, 1, nMaxSize, 0, 0, 0, 0, 0);

            return objImageProcessor;
        }

        private CImageFrameEditor m_ImageFrameEditor;

        /// <summary>
        /// Start image frame live action
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartImageFrameLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            
            if (m_ImageFrameEditor == null)
                m_ImageFrameEditor = new CImageFrameEditor( mainView, mainView );

            mainScrollViewer.inputEventListener = m_ImageFrameEditor;
            mainView.outputEventListener        = m_ImageFrameEditor;
            mainView.InvalidateVisual();

            using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                mainToolMenu.getItem(command).startPanelHandler(command, param, m_ImageFrameEditor, m_SelectedImageUri);
        }

        /// <summary>
        /// Live action has ended, handle the live settings
        /// </summary>
        /// <param name="bBreak">abort the actual settings, or set the done and restart</param>
        public void handleImageFrameEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_ActualImageProcessor != null)
                    m_ActualImageProcessor.EndLiveAction(false);

                if (m_ImageFrameEditor != null)
                {
                    nRes = m_ImageFrameEditor.EndInit(bBreak);
                    //set effects editor to null to avoid problems by undo/redo
                    m_ImageFrameEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak)
                mainToolMenu.closeAllActions(true);
        }

        public void onEndImageFrameAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleImageFrameEndAction(bBreak, bUpdateImages);
                }
            ));
        }
        #endregion Image frame actions

        /// <summary>
        /// Shared by swirl, implode, wave and shear.
        /// </summary>
        private CResizableImageEditor m_ResizableImageEditor;

        /// <summary>
        /// start the swirl live action
        /// </summary>
        /// <param name="command">the command swirl</param>
        private void handleStartSwirlLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            
            //activate the action in the image processor
            if (m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0) >= 0)
            {
                if (m_ResizableImageEditor == null)
                    m_ResizableImageEditor = new CResizableImageEditor( mainView, mainView, Globals.HelpIDSwirl, 2, viemodedarkenrect );

                //init the overlay
                m_ResizableImageEditor.Init();

                mainScrollViewer.inputEventListener = m_ResizableImageEditor;
                mainView.outputEventListener        = m_ResizableImageEditor;
                mainView.InvalidateVisual();

                //load the resource string and the image and create the window...
                using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                    mainToolMenu.getItem(command).startPanelHandler(command, param, m_ResizableImageEditor);
            }
        }
        /// <summary>
        /// start the implode live action
        /// </summary>
        /// <param name="command">the command implode</param>
        private void handleStartImplodeLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            
            //activate the action in the image processor
            if (m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0) >= 0)
            {
                if (m_ResizableImageEditor == null)
                    m_ResizableImageEditor = new CResizableImageEditor( mainView, mainView, Globals.HelpIDImplode, 2, viemodedarkenrect );

                //init the overlay
                m_ResizableImageEditor.Init();

                mainScrollViewer.inputEventListener = m_ResizableImageEditor;
                mainView.outputEventListener        = m_ResizableImageEditor;
                mainView.InvalidateVisual();

                //load the resource string and the image and create the window...
                using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                    mainToolMenu.getItem(command).startPanelHandler(command, param, m_ResizableImageEditor);
            }
        }

        /// <summary>
        /// Start the wave live action
        /// </summary>
        /// <param name="command">The wave-command</param>
        private void handleStartWaveLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            
            //activate the action in the image processor
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            // One resizable editor instance is shared by swirl, implode, wave and shear. Its help
            // ID is fixed when it is created, and an existing instance is reused.
            if (m_ResizableImageEditor == null)
                m_ResizableImageEditor = new CResizableImageEditor( mainView, mainView, Globals.HelpIDWave, 2, viemodedarkenrect );

            //init the overlay
            m_ResizableImageEditor.Init();

            mainScrollViewer.inputEventListener = m_ResizableImageEditor;
            mainView.outputEventListener        = m_ResizableImageEditor;
            mainView.InvalidateVisual();

            //load the resource string and the image and create the window...
            using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                mainToolMenu.getItem(command).startPanelHandler(command, param, m_ResizableImageEditor);
        }

        /// <summary>
        /// Start the shear live action
        /// </summary>
        /// <param name="command">The shear-command</param>
        private void handleStartShearLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;

            HandleGCCollect();
            
            //activate the action in the image processor
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            if (m_ResizableImageEditor == null)
                m_ResizableImageEditor = new CResizableImageEditor( mainView, mainView, Globals.HelpIDShear, 2, viemodedarkenrect );

            //init the overlay
            m_ResizableImageEditor.Init();

            mainScrollViewer.inputEventListener = m_ResizableImageEditor;
            mainView.outputEventListener        = m_ResizableImageEditor;
            mainView.InvalidateVisual();

            //load the resource string and the image and create the window...
            using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                mainToolMenu.getItem(command).startPanelHandler(command, param, m_ResizableImageEditor);
        }

        /// <summary>
        /// Start live action, the start method is set in the window class with the event OnStartAction or
        /// can call the start method of the tool menu: "public void start(eCommand);"
        /// </summary>
        /// <param name="command">the command of the action</param>
        private void handleStartLiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;


            HandleGCCollect();
            //activate the action in the image processor
            if (m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0) >= 0)
            {
                using( PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command) )
                   mainToolMenu.getItem(command).startPanelHandler(command, param);
            }
        }

        /// <summary>
        /// Start light curves
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartLightCurvesAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            m_ActualLiveActionCommand = command;
            m_lastActionCommand = m_ActualLiveActionCommand;


            HandleGCCollect();
            if (m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0) >= 0)
            {
                using (PO_CommandParamInfoObject param = m_ActualImageProcessor.getLiveActionParamInfos((UInt64)command))
                    mainToolMenu.getItem(command).startPanelHandler_LightCurves(command, param);
            }
        }

        /// <summary>
        /// Free rotation and eye colour: both popups end through the rotation end.
        /// </summary>
        private CBaseImageEditor m_RotateEditor;
        private CCutImageEditor m_CutEditor;
        private CHorizontalAlignImageEditor m_HorizontalAlignEditor;
        private CPerspectiveImageEditor m_PerspectiveEditor;
        private CRedEyeImageEditor m_RedEyeEditor;

        /// <summary>
        /// Start the free rotation: the popup sends angle, mode and colour to the editor, which
        /// drives the live action of the processor.
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartRotateAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            CRotateImageEditor rotateEditor = new CRotateImageEditor(mainView, mainView);
            m_RotateEditor = rotateEditor;

            mainScrollViewer.inputEventListener = rotateEditor;
            mainView.outputEventListener        = rotateEditor;
            mainView.InvalidateVisual();

            RotatePopupWindow rotatePopupWindow = new RotatePopupWindow();
            mainToolMenu.getItem(command).setActionWindow(rotatePopupWindow, rotatePopupWindow);
            rotateEditor.Init(rotatePopupWindow);
            rotatePopupWindow.HandleShowModal(rotateEditor);
        }

        /// <summary>
        /// Start the eye colour tool: a circle drawn on the eye gets the colour of the popup.
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartEyeColorAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_ActualImageProcessor.InitLiveAction((UInt64)command, (UInt32)Process.GetCurrentProcess().Id, 0);

            CEyeColorImageEditor eyeColorEditor = new CEyeColorImageEditor(mainView, mainView);
            m_RotateEditor = eyeColorEditor;

            mainScrollViewer.inputEventListener = eyeColorEditor;
            mainView.outputEventListener        = eyeColorEditor;
            mainView.InvalidateVisual();

            EyeColorPopupWindow eyeColorPopupWindow = new EyeColorPopupWindow();
            mainToolMenu.getItem(command).setActionWindow(eyeColorPopupWindow, eyeColorPopupWindow);
            eyeColorEditor.Init(eyeColorPopupWindow);
            eyeColorPopupWindow.HandleShowModal(eyeColorEditor, command);
        }

        /// <summary>
        /// Start the cut: the popup chooses the aspect ratio of the selection the editor shows.
        /// </summary>
        /// <param name="command">command of the action</param>
        private void handleStartCutAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_CutEditor = new CCutImageEditor(mainView, mainView, command);

            mainScrollViewer.inputEventListener = m_CutEditor;
            mainView.outputEventListener        = m_CutEditor;
            mainView.InvalidateVisual();

            CutPopupWindow cutPopupWindow = new CutPopupWindow();
            mainToolMenu.getItem(command).setActionWindow(cutPopupWindow, cutPopupWindow);
            cutPopupWindow.HandleShowModal(m_CutEditor);
        }

        private void handleStartHorizontalAlignAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_HorizontalAlignEditor = new CHorizontalAlignImageEditor(mainView, mainView, command);
            m_HorizontalAlignEditor.Init();

            mainScrollViewer.inputEventListener = m_HorizontalAlignEditor;
            mainView.outputEventListener        = m_HorizontalAlignEditor;
            mainView.InvalidateVisual();

            HorizontalAlignPopupWindow horizontalAlignPopupWindow = new HorizontalAlignPopupWindow();
            mainToolMenu.getItem(command).setActionWindow(horizontalAlignPopupWindow, horizontalAlignPopupWindow);
            horizontalAlignPopupWindow.HandleShowModal();
        }

        /// <summary>
        /// The perspective tool has no popup; its editor ends it by the keyboard, and closing the
        /// tools cancels it through the editor.
        /// </summary>
        private void handleStartPerspectiveAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_PerspectiveEditor = new CPerspectiveImageEditor(mainView, mainView, command);
            m_PerspectiveEditor.Init();

            mainScrollViewer.inputEventListener = m_PerspectiveEditor;
            mainView.outputEventListener        = m_PerspectiveEditor;
            mainView.InvalidateVisual();
            // Return and Escape reach the editor through the focused scroll viewer.
            mainScrollViewer.Focus();
            mainToolMenu.getItem(command).setCancelAction(m_PerspectiveEditor);
        }

        private void handleStartRedEyeAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null)
                return;

            HandleGCCollect();
            m_RedEyeEditor = new CRedEyeImageEditor(mainView, mainView);

            mainScrollViewer.inputEventListener = m_RedEyeEditor;
            mainView.outputEventListener        = m_RedEyeEditor;
            mainView.InvalidateVisual();

            RedEyePopupWindow redEyePopupWindow = new RedEyePopupWindow();
            mainToolMenu.getItem(command).setActionWindow(redEyePopupWindow, redEyePopupWindow);
            m_RedEyeEditor.Init(redEyePopupWindow);
            redEyePopupWindow.HandleShowModal();
        }

        /// <summary>
        /// Called by the popups when the action ends; they may be on another thread.
        /// </summary>
        public void onEndRotateAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleRotateEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        public void onEndCutAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleCutEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        public void onEndHorizontalAlignAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleHorizontalAlignEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        public void onEndPerspectiveAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handlePerspectiveEndAction(bBreak, bUpdateImages);
                }
            ));
        }

        public void onEndRedEyeAction(bool bBreak)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleRedEyeEndAction(bBreak, true);
                }
            ));
        }

        /// <summary>
        /// The red-eye popup's remove button, with the index of the selected circle.
        /// </summary>
        public void onRemoveButtonClick(int nTag)
        {
            if (m_RedEyeEditor != null && nTag >= 0)
                m_RedEyeEditor.RemoveIndex(nTag);
        }

        /// <summary>
        /// Ends the red-eye removal; with bBreak false the corrected eyes stay in the image.
        /// </summary>
        public void handleRedEyeEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_RedEyeEditor != null)
                {
                    nRes = m_RedEyeEditor.EndInit(bBreak);
                    m_RedEyeEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            mainToolMenu.closeAllActions(bUpdateImages);
        }

        /// <summary>
        /// called by tool menue when the action must end, this method is already set in xaml with the event property: OnRotateEnd
        /// </summary>
        /// <param name="bBreak">true if the rotation should be aborted, false, the rotation is done and restarts</param>
        public void handleRotateEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_RotateEditor != null)
                {
                    nRes = m_RotateEditor.EndInit(bBreak);
                    // Reset runs before the editor is dropped, so the next rotation starts from a
                    // fresh editor.
                    m_RotateEditor.Reset();
                    //set rotate editor to null to avoid problems by undo/redo
                    m_RotateEditor = null;
                }
                else
                {
                    HandleDarkenEffect(false);
                    return;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);
            HandleCheckMode(MainCommands.none);

            m_lastActionCommand = MainCommands.none;

            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener        = null;
            mainView.InvalidateVisual();

            if (bUpdateImages)
                updateImages(true, true);

            // Closes the panels on break as well, unlike the other single-picture handlers.
            mainToolMenu.closeAllActions(bUpdateImages);
        }

        /// <summary>
        /// ends the cut action and sets the actual cutting area in the image
        /// </summary>
        /// <param name="bBreak">if true reset the cutting area to its default</param>
        public void handleCutEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_CutEditor != null)
                {
                    nRes = m_CutEditor.EndInit(bBreak);
                    if (bBreak)
                        m_CutEditor = null;
                }

            }
            catch(Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);

            if (bBreak)
            {
                HandleCheckMode(MainCommands.none);
                mainScrollViewer.inputEventListener = mainView;
                mainView.outputEventListener        = null;
                mainView.InvalidateVisual();
            }

            if (bUpdateImages)
                updateImages(true, true);

            // After an accepted cut the same-aspect setting is reset for the next cut on the
            // changed image.
            if (!bBreak && m_CutEditor != null)
                m_CutEditor.ResetSameAspect();
        }

        /// <summary>
        /// called by tool menu when the align action should end, this method is already set up in xaml with the event property: OnHorizontalAlignEnd
        /// </summary>
        /// <param name="bBreak">true if align should be aborted, false the align step is done, and restarts</param>
        public void handleHorizontalAlignEndAction(bool bBreak, bool bUpdateImages)
        {
            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_HorizontalAlignEditor != null)
                {
                    nRes = m_HorizontalAlignEditor.EndInit(bBreak);
                    if (bBreak)
                        m_HorizontalAlignEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);

            if (bBreak)
            {
                HandleCheckMode(MainCommands.none);
                mainScrollViewer.inputEventListener = mainView;
                mainView.outputEventListener        = null;
                mainView.InvalidateVisual();
            }

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak && m_HorizontalAlignEditor != null)
                m_HorizontalAlignEditor.Init();
        }

        /// <summary>
        /// called by tool menu when the distort action should end, this method is already set up in xaml with the event property: OnDistortEnd
        /// </summary>
        /// <param name="bBreak">true if distort should be aborted, false the distort step is done, and restarts</param>
        public void handlePerspectiveEndAction(bool bBreak, bool bUpdateImages)
        {
            // Ended by Escape already: the tool menu's later cancel finds nothing to end.
            if (m_PerspectiveEditor == null)
                return;

            int nRes = 0;

            HandleDarkenEffect(true);

            try
            {
                if (m_PerspectiveEditor != null)
                {
                    nRes = m_PerspectiveEditor.EndInit(bBreak);
                    if (bBreak)
                        m_PerspectiveEditor = null;
                }
            }
            catch (Exception fx)
            {
                log.Exception(fx);
            }

            HandleShowError(nRes);

            HandleDarkenEffect(false);

            if (bBreak)
            {
                HandleCheckMode(MainCommands.none);
                mainScrollViewer.inputEventListener = mainView;
                mainView.outputEventListener        = null;
                mainView.InvalidateVisual();
            }

            if (bUpdateImages)
                updateImages(true, true);

            if (!bBreak && m_PerspectiveEditor != null)
                m_PerspectiveEditor.Init();
        }

        public void onResizableLiveActionEndAction(bool bBreak, bool bUpdateImages = true)
        {
            // If we are called from a separate thread we need to invoke ourselves
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    handleResizableLiveActionEndAction(bBreak, bUpdateImages);
                }
            ));
        }
        


        /// <summary>
        /// Ends the processor's live action, adding it to the picture unless bBreak, while the
        /// progress is shown. Returns the processor's result.
        /// </summary>
        private int handleResizableLiveActionEndActionEndlessProgress(bool bBreak)
        {
            ShowMainProgress(true, ProgressBarMode.none, false);
            int nRes = m_ActualImageProcessor.EndLiveAction(!bBreak);
            ShowMainProgress(false, ProgressBarMode.none, false);
            return nRes;
        }

        /// <summary>
        /// called by tool menue when the action must end, this method is already set in xaml with the event property: OnWaveEnd
        /// </summary>
        /// <param name="bBreak">true if the rotation should be aborted, false, the action is done and restarts</param>
        public void handleResizableLiveActionEndAction(bool bBreak, bool bUpdateImages)
        {
            try
            {
                int nRes = 0;

                HandleDarkenEffect(true);

                if (m_ActualImageProcessor != null)
                {
                    // The processor's live action is ended here, not by the editor. The editor is
                    // only de-initialised afterwards.
                    nRes = handleResizableLiveActionEndActionEndlessProgress(bBreak);
                }

                HandleShowError(nRes);

                HandleDarkenEffect(false);

                if (m_ResizableImageEditor != null)
                {
                    m_ResizableImageEditor.DeInit();
                }
                //set wave editor to null to avoid problems by undo/redo
                m_ResizableImageEditor = null;

                HandleCheckMode(MainCommands.none);

                mainScrollViewer.inputEventListener = mainView;
                mainView.outputEventListener        = null;
                mainView.InvalidateVisual();

                // On break the live command is cleared. On accept it is kept, so the same tool can
                // restart below.
                if (bBreak)
                {
                    m_ActualLiveActionCommand = MainCommands.none;
                    m_lastActionCommand = m_ActualLiveActionCommand;
                }

                if (bUpdateImages)
                    updateImages(true, true);

                // After an accepted step, commands flagged by Globals.IsCloseLiveAction close all
                // panels; others stay checked for another pass.
                if (!bBreak)
                {
                    if (Globals.IsCloseLiveAction(m_ActualLiveActionCommand))
                    {
                        mainToolMenu.closeAllActions(true);
                    }
                    else
                    {
                        HandleCheckMode(m_ActualLiveActionCommand);
                    }
                }

                // Enable states are refreshed last, after the command state above is final.
                HandleUpdateEnable();
            }
            catch (Exception fx)
            {
                log.Exception(fx);
                m_ActualLiveActionCommand = MainCommands.none;
                m_lastActionCommand = m_ActualLiveActionCommand;
                updateImages(true, true);
            }
        }
    }
}
