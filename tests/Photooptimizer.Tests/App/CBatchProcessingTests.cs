/*
 * Tests CBatchProcessing through a subclass that answers its confirmation without a dialog: Init
 * decides per command whether a batch runs, DoBatch starts it on a list of file URIs, and Run
 * waits on BatchProcessingCompleted for the changed files and the error code. Each batch test
 * writes its own files to a fresh temporary folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Peru;
using Photooptimizer.classes;
using Xunit;
using Uri = Peru.Uri;

namespace Photooptimizer.Tests.App
{
    public class CBatchProcessingTests
    {
        // answers the confirmation as the user would, without a dialog
        private class Batch : CBatchProcessing
        {
            /// <summary>
            /// What ConfirmBatch answers; false acts as a user who declines the batch.
            /// </summary>
            public bool bConfirm = true;

            protected override bool ConfirmBatch(MainCommands command)
            {
                return bConfirm;
            }
        }

        private static Uri[] TempImages(int nCount)
        {
            // A new folder per call, named by a GUID, so files left by earlier runs or other tests
            // never mix in.
            string sFolder = Path.Combine(Path.GetTempPath(), "po_batch_" + System.Guid.NewGuid());
            Directory.CreateDirectory(sFolder);
            Uri[] aUris = new Uri[nCount];
            for (int i = 0; i < nCount; i++)
            {
                string sPath = Path.Combine(sFolder, "image" + i + ".jpg");
                File.WriteAllBytes(sPath, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                aUris[i] = Pathes.NativePathToUri(sPath);
            }
            return aUris;
        }

        // runs the batch and waits for its completion: the changed files and the error code
        private static (List<Uri> changed, int nErrorCode) Run(CBatchProcessing batch, Uri[] aUris)
        {
            List<Uri> changed = null;
            int nErrorCode = 0;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // The handler keeps only the changed list and the error code, then releases the wait
            // below.
            batch.BatchProcessingCompleted += (sender, aChanged, aRenamed, nLevel, nError, sMessage) =>
            {
                changed = aChanged;
                nErrorCode = nError;
                done.Set();
            };
            Assert.True(batch.DoBatch(aUris));
            // Wait gives false after ten seconds, so a batch that never completes fails here
            // instead of hanging the test run.
            Assert.True(done.Wait(10000));
            return (changed, nErrorCode);
        }

        [Fact]
        public void InitRunsOtherCommandsDirectlyAndBatchesImageCommandsOnConfirmation()
        {
            // Init gives 0 for a command run at once, 1 for a confirmed batch and -1 for a refused
            // one.
            Assert.Equal(0, new Batch().Init(MainCommands.print, ""));
            Assert.Equal(1, new Batch().Init(MainCommands.rotate_l, ""));
            Assert.Equal(-1, new Batch { bConfirm = false }.Init(MainCommands.rotate_l, ""));
            // an effect chosen in the effects editor needs no further answer
            Assert.Equal(1, new Batch { bConfirm = false }.Init(MainCommands.mn_filter_lutfiles, "file:///effects/warm.cube"));
            // the free edition optimizes no batches
            Assert.Equal(-1, new Batch().Init(MainCommands.autooptimize, ""));
        }

        [Fact]
        public void BatchChangesEveryFileAndReportsIt()
        {
            Uri[] aUris = TempImages(2);
            Batch batch = new Batch();
            batch.Init(MainCommands.rotate_l, "");

            var result = Run(batch, aUris);

            Assert.Equal(0, result.nErrorCode);
            Assert.Equal(aUris, result.changed);
        }

        [Fact]
        public void StatusAnswerFalseStopsTheBatch()
        {
            Uri[] aUris = TempImages(2);
            Batch batch = new Batch();
            batch.Init(MainCommands.rotate_l, "");
            int nCalls = 0;
            // Returning false answers stop: ++nCalls < 1 is false on the first call (1 < 1), so
            // the batch halts before any file is changed.
            batch.BatchProcessingStatus += (sender, currentUri, fProgress) => ++nCalls < 1;

            var result = Run(batch, aUris);

            Assert.Equal(1, nCalls);
            Assert.Empty(result.changed);
        }

        [Fact]
        public void ReadOnlyFileGivesTheReadOnlyError()
        {
            Uri[] aUris = TempImages(2);
            string sReadOnly = Pathes.UriToNativePath(aUris[0]);
            File.SetAttributes(sReadOnly, FileAttributes.ReadOnly);
            Batch batch = new Batch();
            batch.Init(MainCommands.rotate_l, "");

            var result = Run(batch, aUris);

            // The attribute is cleared before the asserts, so the file is writable again even when
            // one of them fails.
            File.SetAttributes(sReadOnly, FileAttributes.Normal);
            Assert.Equal(CBatchProcessing.BATCH_ERROR_READONLY, result.nErrorCode);
            // The read-only error doesn't end the batch: the second file is still changed and
            // reported.
            Assert.Equal(new[] { aUris[1] }, result.changed);
        }
    }
}
