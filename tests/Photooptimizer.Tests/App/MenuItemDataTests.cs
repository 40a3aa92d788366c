/*
 * Checks MenuItemData by reflection: GetEnablePropertyName maps a command to the name of a bool
 * property, and UpdateEnable sets those properties from its arguments.
 */
using System;
using Photooptimizer.classes;
using Xunit;

namespace Photooptimizer.Tests.App
{
    public class MenuItemDataTests
    {
        private static bool IsEnabled(MenuItemData data, MainCommands command)
        {
            // GetProperty gives null for an unknown name, which would throw here; the first test
            // makes sure every command's name exists.
            return (bool)typeof(MenuItemData).GetProperty(MenuItemData.GetEnablePropertyName(command)).GetValue(data);
        }

        [Fact]
        public void EveryCommandBindsToAnExistingProperty()
        {
            foreach (MainCommands command in Enum.GetValues(typeof(MainCommands)))
            {
                Assert.NotNull(typeof(MenuItemData).GetProperty(MenuItemData.GetEnablePropertyName(command)));
            }
        }

        [Fact]
        public void UpdateEnableFollowsTheImageAndTheSelection()
        {
            MenuItemData data = new MenuItemData();
            data.UpdateEnable(0, 3, false, false, false, false);
            Assert.False(IsEnabled(data, MainCommands.gamma));
            Assert.False(IsEnabled(data, MainCommands.delete));
            Assert.True(IsEnabled(data, MainCommands.selectall));

            // With the first argument 1 and the third and fifth flags set, gamma and delete turn
            // on while store and normalscreen stay off.
            data.UpdateEnable(1, 3, true, false, true, false);
            Assert.True(IsEnabled(data, MainCommands.gamma));
            Assert.True(IsEnabled(data, MainCommands.delete));
            Assert.False(IsEnabled(data, MainCommands.store));
            Assert.False(IsEnabled(data, MainCommands.normalscreen));
        }
    }
}
