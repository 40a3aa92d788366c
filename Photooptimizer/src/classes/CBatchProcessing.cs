using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ash_Lang2.Interop;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;
using Uri = Peru.Uri;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Runs one command over several image files: each file is loaded into its own image
    /// processor on a worker thread, the command is applied and the file is saved. Init decides
    /// whether a command runs like that, on the current image only, or not at all.
    /// </summary>
    public class CBatchProcessing
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Error code of the completion when a file is read-only or could not be written.
        /// </summary>
        public const int BATCH_ERROR_READONLY = -1;

        public class RenamedInfo
        {
            public Uri oldName;
            public Uri newName;

            public RenamedInfo(Uri oldUri, Uri newUri)
            {
                oldName = oldUri;
                newName = newUri;
            }
        }

        /// <summary>
        /// Called on the worker before each file; returning false stops the batch.
        /// </summary>
        public delegate bool BatchProcessingStatusHandler(CBatchProcessing sender, Uri currentUri, double fProgress);
        public delegate void BatchProcessingCompletedHandler(CBatchProcessing sender, List<Uri> aChangedUris, List<RenamedInfo> aRenamedUris, int nOptimizingFeedbackLevel, int nErrorCode, string sErrorMessage);

        public event BatchProcessingStatusHandler BatchProcessingStatus;
        public event BatchProcessingCompletedHandler BatchProcessingCompleted;

        private MainCommands m_Command = MainCommands.none;
        private string m_sEffectUri = "";

        /// <summary>
        /// 1: the command runs over every selected file (an effect chosen in the effects editor,
        /// a one-click command the user confirms, auto-optimize where the edition allows it);
        /// 0: it is not a batch command and runs as usual; -1: the batch is refused or cancelled.
        /// </summary>
        public int Init(MainCommands command, string sEffectUri)
        {
            m_Command = command;
            m_sEffectUri = (sEffectUri != null ? sEffectUri : "");
            if (m_sEffectUri.Length > 0)
            {
                return 1;
            }
            // The commands handleDoMainCommand runs through DoCommand, and auto-optimize
            bool bBatchCommand = (command == MainCommands.autooptimize) || (command == MainCommands.rotate_l) || (command == MainCommands.rotate_r) || (command == MainCommands.autolevel) || (command == MainCommands.autodespeckle) || (((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix);
            if (!bBatchCommand)
            {
                return 0;
            }
            if (IsRefusedByEdition(command))
            {
                return -1;
            }
            return ConfirmBatch(command) ? 1 : -1;
        }

        /// <summary>
        /// The edition allows no batch auto-optimize.
        /// </summary>
        public static bool IsRefusedByEdition(MainCommands command)
        {
            return command == MainCommands.autooptimize && !PoApp.Instance.Features.bAllowBatchProcessingOptimize;
        }

        /// <summary>
        /// Asks whether the command may change and save all selected files.
        /// </summary>
        protected virtual bool ConfirmBatch(MainCommands command)
        {
            string sMessage = Lang._("Photooptimizer.BatchProcessing.Confirm.Message", "'%COMMAND%' is applied to all selected images, and the images are saved.\n\nDo you want to continue?").Replace("%COMMAND%", Globals.GetCommandTranslation(command));
            return new POMessagebox(Lang._("Photooptimizer.BatchProcessing.Confirm.Caption", "Batch processing"), sMessage, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.YesNo, "").HandleShowModal();
        }

        /// <summary>
        /// Starts the batch on a worker thread; false if there is nothing to do. The completion
        /// is raised on the worker.
        /// </summary>
        public bool DoBatch(Uri[] aUris)
        {
            if (aUris == null || aUris.Length == 0)
            {
                return false;
            }
            Thread worker = new Thread(() => runBatch(aUris));
            worker.IsBackground = true;
            worker.Start();
            return true;
        }

        private void runBatch(Uri[] aUris)
        {
            List<Uri> aChangedUris = new List<Uri>();
            List<RenamedInfo> aRenamedUris = new List<RenamedInfo>();
            int nOptimizingFeedbackLevel = 0;
            int nErrorCode = 0;
            string sErrorMessage = "";

            for (int i = 0; i < aUris.Length; i++)
            {
                Uri uri = aUris[i];
                if (BatchProcessingStatus != null && !BatchProcessingStatus(this, uri, (double)i / aUris.Length))
                {
                    break;
                }
                try
                {
                    // A read-only file is left as it is
                    string sPath = Pathes.UriToNativePath(uri);
                    if (PoApp.Instance.IsFileOnReadOnlyMedium(uri) || (sPath != null && File.Exists(sPath) && new FileInfo(sPath).IsReadOnly))
                    {
                        nErrorCode = BATCH_ERROR_READONLY;
                        sErrorMessage = uri.ToString();
                        continue;
                    }
                    using (PO_ImageProcessorObject processor = PoApp.Instance.POS_LoadEditImage(uri))
                    {
                        if (processor == null)
                        {
                            log.Info("batch: could not load " + uri);
                            continue;
                        }
                        if (m_sEffectUri.Length > 0)
                        {
                            using (processor.ImageEffect_Apply(m_sEffectUri)) { }
                        }
                        else if (m_Command == MainCommands.autooptimize)
                        {
                            nOptimizingFeedbackLevel = Math.Max(nOptimizingFeedbackLevel, processor.DoAICOptimization());
                        }
                        else
                        {
                            processor.DoCommand((ulong)m_Command);
                        }
                        if (!processor.HasUnsavedChanges())
                        {
                            continue;
                        }
                        int nSaveResult = 0;
                        Uri savedUri = processor.saveChanges(ref nSaveResult);
                        if (savedUri == null || nSaveResult != 0)
                        {
                            nErrorCode = BATCH_ERROR_READONLY;
                            sErrorMessage = uri.ToString();
                        }
                        else if (savedUri.Equals(uri))
                        {
                            aChangedUris.Add(uri);
                        }
                        else
                        {
                            // saved under another name (e.g. another file type)
                            aRenamedUris.Add(new RenamedInfo(uri, savedUri));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Exception(ex);
                }
            }
            if (BatchProcessingCompleted != null)
            {
                BatchProcessingCompleted(this, aChangedUris, aRenamedUris, nOptimizingFeedbackLevel, nErrorCode, sErrorMessage);
            }
        }
    }
}
