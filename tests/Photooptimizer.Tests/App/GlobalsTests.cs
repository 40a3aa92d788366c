using System;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;
using Xunit;

namespace Photooptimizer.Tests.App
{
    public class GlobalsTests
    {
        // The flags PoApp.Features sets for the free edition.
        private static PoApp.AppFeatures FreeEdition()
        {
            return new PoApp.AppFeatures { bShowFavorites = true, bMultipleTabMenus = true, bLockNon2022Commands = true, bAllowOnlyFreeCommandsToolbar = true };
        }

        private static bool Has(MainCommands command, ulong prefix)
        {
            return ((ulong)command & prefix) == prefix;
        }

        [Fact]
        public void DirectAndToolbarBitsRouteTheCommands()
        {
            // a one-click command runs directly and may stay on the toolbar with a panel open
            Assert.True(Has(MainCommands.sepia, Globals.directCommandprefix));
            Assert.True(Has(MainCommands.sepia, Globals.toolbarAllowedPrefix));
            // resize, which the edit preview applies: a toolbar tool with a panel, not direct
            Assert.Equal(0x1000000000000810UL, (ulong)MainCommands.resize);
            Assert.False(Has(MainCommands.resize, Globals.directCommandprefix));
            // the toolbar editor tests the low 32 bits, MainWindow all 64: both agree on every command
            foreach (MainCommands command in Enum.GetValues(typeof(MainCommands)))
            {
                Assert.Equal(Has(command, Globals.toolbarAllowedPrefix), ((uint)(int)command & Globals.toolbarAllowedPrefix) == Globals.toolbarAllowedPrefix);
            }
        }

        [Fact]
        public void InternetItemsAndViewModesAreTheirOwnRoutes()
        {
            MainCommands sendReport = (MainCommands)(17ul + Globals.ainetprefix);
            Assert.True(Has(sendReport, Globals.ainetprefix));
            Assert.False(Has(sendReport, Globals.directCommandprefix));
            Assert.False(Has(sendReport, Globals.viewModePrefix));
            MainCommands viewMode = MainCommands.viewmode_sidebyside;
            Assert.True(Has(viewMode, Globals.viewModePrefix));
            Assert.False(Has(viewMode, Globals.ainetprefix));
            Assert.False(Has(viewMode, Globals.directCommandprefix));
            // no named command is taken for an internet item
            foreach (MainCommands command in Enum.GetValues(typeof(MainCommands)))
            {
                Assert.False(Has(command, Globals.ainetprefix), command.ToString());
            }
        }

        [Fact]
        public void FreeEditionRefusesLockedToolsOnly()
        {
            PoApp.AppFeatures features = FreeEdition();
            Assert.False(Globals.isCommandAllowedFreeVersion(MainCommands.clonearea, features));
            Assert.True(Globals.isCommandAllowedFreeVersion(MainCommands.rotate_l, features));
            Assert.True(Globals.isCommandAllowedFreeVersion((MainCommands)(17ul + Globals.ainetprefix), features));
        }

        [Fact]
        public void StoredToolbarSlotGivesItsCommand()
        {
            Assert.Equal(MainCommands.usertoolsnone, Globals.GetValidMainCommand(0x7777));
            // the toolbar editor stores a slot with StoreInt((int)command)
            Assert.Equal(MainCommands.resize, Globals.GetValidMainCommand(unchecked((int)MainCommands.resize)));
        }

        [Fact]
        public void FreeEditionToolbarHoldsOnlyFreeTools()
        {
            PoApp.AppFeatures features = FreeEdition();
            for (int i = 0; i < 6; i++)
            {
                MainCommands command = Globals.GetDefaultUserTool(i, features);
                Assert.True(command == MainCommands.usertoolsnone || Globals.isCommandAllowedFreeVersion(command, features), command.ToString());
            }
            Assert.Equal(MainCommands.rotate_l, Globals.GetDefaultUserTool(0, features));
            Assert.Equal(MainCommands.usertoolsnone, Globals.GetDefaultUserTool(6, features));
        }

        [Fact]
        public void ProgramFiltersShipBesideTheProgram()
        {
            // the effects panel lists this folder; the build copies it to the output
            Assert.NotEmpty(System.IO.Directory.GetFiles(Globals.GetDefaultLutFolder(MainCommands.mn_filter_lutfiles)));
        }

        [Fact]
        public void EveryCommandHasACaptionOtherThanItsName()
        {
            // captions, tooltips and the view-mode list show this text
            foreach (MainCommands command in Enum.GetValues(typeof(MainCommands)))
            {
                if (command != MainCommands.none)
                    Assert.NotEqual(command.ToString(), Globals.GetCommandTranslation(command));
            }
        }
    }
}
