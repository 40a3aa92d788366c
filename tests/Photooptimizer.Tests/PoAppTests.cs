/*
 * Checks the PoApp singleton in three ways. It verifies the feature flags the edition reports and
 * that stored string and integer settings round-trip, with defaults for missing keys. It also
 * verifies that loading a null or missing image yields null instead of a processor.
 */
using System.IO;
using Photooptimizer.Interop.classes;
using Xunit;

namespace Photooptimizer.Tests
{
    public class PoAppTests
    {
        [Fact]
        public void FeaturesReportTheFreeEditionWithItsLocks()
        {
            PoApp.AppFeatures features = PoApp.Instance.Features;

            Assert.True(features.bLockNon2022Commands);
            Assert.True(features.bAllowOnlyFreeCommandsToolbar);
            Assert.True(features.bShowFavorites);
            Assert.True(features.bMultipleTabMenus);
            Assert.False(features.bAllowBatchProcessingOptimize);
            Assert.False(features.bEnableLutFiles);
            Assert.False(features.bExtendedExportDialog);
            Assert.False(features.bAllowOnly20XXCommandsToolbar);
        }

        [Fact]
        public void SettingsKeepWhatIsStored()
        {
            PoApp app = PoApp.Instance;
            // Umlauts and CJK characters check that the string store keeps non-ASCII text
            // unchanged.
            app.StoreString("test_string_key", "Fotos äöü 日本");
            // A negative value checks that the sign survives storage.
            app.StoreInt("test_int_key", -42);

            Assert.Equal("Fotos äöü 日本", app.LoadString("test_string_key", "x"));
            // A key that was never stored returns the given default.
            Assert.Equal("default", app.LoadString("test_missing_key", "default"));
            Assert.Equal(-42, app.LoadInt("test_int_key", 0));
            // A 32-bit value is read back by the 64-bit reader (toolbar slots).
            Assert.Equal(-42L, app.LoadInt64("test_int_key", 0));
            Assert.Equal(7, app.LoadInt("test_missing_int", 7));
        }

        [Fact]
        public void LoadingNoImageGivesNoProcessor()
        {
            PoApp app = PoApp.Instance;
            // A fresh GUID in the file name ensures that no file exists at this path.
            string sMissing = Path.Combine(Path.GetTempPath(), "po_missing_" + System.Guid.NewGuid() + ".jpg");

            // Both loaders return null for a null uri and for a path with no file, so callers must
            // check the result.
            Assert.Null(app.POS_LoadEditImage(null));
            Assert.Null(app.POS_LoadEditImage(new Peru.Uri(sMissing)));
            Assert.Null(app.POSAPP_LoadEditImagePreview(null, 160));
            Assert.Null(app.POSAPP_LoadEditImagePreview(new Peru.Uri(sMissing), 160));
        }
    }
}
