/*
 * Runs the PoApp singleton against a temporary file to check feature locks, preview sizing and a
 * live action update. xUnit builds a new instance for each test, so every test gets its own file
 * from the field initializer, and Dispose deletes it afterwards.
 */
using System;
using System.IO;
using Photooptimizer.Interop.classes;
using Xunit;

namespace Photooptimizer.Tests
{
    /// <summary>
    /// The wrapper forms the program's tool menu, toolbar editor, previews and value slider call.
    /// </summary>
    public class InteropCallersTests : IDisposable
    {
        // The resize command MainWindow sends with DoCommand_6i: one value, the longest side.
        private const ulong ResizeCommand = 0x1000000000000810UL;

        private readonly string m_sImage = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_sImage);
        }

        [Fact]
        public void FreeEditionLocksTheToolsOfMenuAndToolbarEditor()
        {
            PoApp.AppFeatures features = PoApp.Instance.Features;

            // A zero in these fields means that tool group is locked.
            Assert.Equal(0, features.bEnableFaceEffects);
            Assert.Equal(0, features.bEnableEffectOverlays);
            Assert.Equal(0, features.bEnableColorEffects);
            Assert.Equal(0, features.bEnableAshWebUpload);
            Assert.False(features.bUserCubeFolders);
            // an edition that was not reported unlocks nothing either
            Assert.Equal(0, default(PoApp.AppFeatures).bEnableColorEffects);
        }

        [Fact]
        public void PreviewWithUndoIsLoadedWholeWithoutUndoFitted()
        {
            Peru.Uri uri = new Peru.Uri(m_sImage);
            using PO_ImageProcessorObject preview = PoApp.Instance.POSAPP_LoadEditImagePreview(uri, 160, false);
            using PO_ImageProcessorObject undoable = PoApp.Instance.POSAPP_LoadEditImagePreview(uri, 160, true);

            // Without undo the preview is fitted to 160 pixels wide; with undo the image is loaded
            // whole, so it comes back wider than 160.
            Assert.Equal(160, preview.GetWidth());
            Assert.True(undoable.GetWidth() > 160);
        }

        [Fact]
        public void FiveValueLiveUpdateReachesTheProcessor()
        {
            using PO_ImageProcessorObject processor = PoApp.Instance.POS_LoadEditImage(new Peru.Uri(m_sImage));
            // The live action is started with the resize command before any values are sent to it.
            processor.InitLiveAction(ResizeCommand, (uint)Environment.ProcessId, 0);

            // In this call, 320 is the value the test expects the resize to apply.
            processor.UpdateLiveAction_5i(1, 320, 0, 0, 0, 0);

            // The width changes as soon as the update is sent, before any separate commit call.
            Assert.Equal(320, processor.GetWidth());
        }
    }
}
