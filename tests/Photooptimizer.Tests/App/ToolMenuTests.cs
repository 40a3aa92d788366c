using System;
using System.IO;
using System.Text.RegularExpressions;
using Photooptimizer.classes;
using Xunit;

namespace Photooptimizer.Tests.App
{
    public class ToolMenuTests
    {
        /// <summary>
        /// A MainCommand value in XAML is parsed only when the menu loads, so a name the enum lacks
        /// would stop the main window at start.
        /// </summary>
        [Fact]
        public void EveryEntryOfTheToolMenuNamesACommand()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Photooptimizer", "src", "ToolMenu.xaml")))
            {
                dir = dir.Parent;
            }
            string xaml = File.ReadAllText(Path.Combine(dir.FullName, "Photooptimizer", "src", "ToolMenu.xaml"));

            MatchCollection entries = Regex.Matches(xaml, "<local:menuItemSub [^>]*/>");
            Assert.Equal(50, entries.Count);
            foreach (Match entry in entries)
            {
                Match command = Regex.Match(entry.Value, "MainCommand=\"(\\w+)\"");
                Assert.True(command.Success, entry.Value);
                Assert.True(Enum.IsDefined(typeof(MainCommands), command.Groups[1].Value), entry.Value);
            }
        }
    }
}
