using System.ComponentModel;

namespace Photooptimizer.classes
{
    /// <summary>
    /// The enabled states of the menu entries. Each entry binds its IsEnabled to the property that
    /// GetEnablePropertyName names for its command (MainWindow.getBindingFromCommand);
    /// UpdateEnable sets them from the file list and the image.
    /// </summary>
    public class MenuItemData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Commands that need neither files nor an image.
        /// </summary>
        public bool Always { get { return true; } }

        /// <summary>
        /// The file list holds files.
        /// </summary>
        public bool HasItems { get; private set; }

        /// <summary>
        /// At least one file is selected.
        /// </summary>
        public bool HasSelection { get; private set; }

        /// <summary>
        /// One image is loaded for editing.
        /// </summary>
        public bool HasImage { get; private set; }

        public bool HasUnsavedChanges { get; private set; }

        /// <summary>
        /// The window shows full screen, so the normal screen button is shown.
        /// </summary>
        public bool IsFullScreen { get; private set; }

        public bool IsNormalScreen { get { return !IsFullScreen; } }

        /// <summary>
        /// The property an entry of this command binds its IsEnabled to. One-click commands run on
        /// one or several selected images; tools and the other image commands need the loaded
        /// image.
        /// </summary>
        public static string GetEnablePropertyName(MainCommands command)
        {
            switch (command)
            {
                case MainCommands.none:
                case MainCommands.openfolder:
                case MainCommands.openfile:
                case MainCommands.refresh:
                case MainCommands.settings:
                case MainCommands.language:
                case MainCommands.helpcontents:
                case MainCommands.about:
                case MainCommands.usertoolsedit:
                case MainCommands.effectsfolder:
                case MainCommands.deleteallbackups:
                case MainCommands.exitprogram:
                    return "Always";
                case MainCommands.selectall:
                case MainCommands.unselectall:
                case MainCommands.clear_list:
                case MainCommands.nextfile:
                case MainCommands.prevfile:
                case MainCommands.optimizeall:
                    return "HasItems";
                case MainCommands.delete:
                case MainCommands.print:
                case MainCommands.email:
                case MainCommands.ashwebupload:
                case MainCommands.autooptimize:
                case MainCommands.filter_pelmerel:
                case MainCommands.mn_filter_lutfiles:
                case MainCommands.filter_user:
                    return "HasSelection";
                case MainCommands.store:
                    return "HasUnsavedChanges";
                case MainCommands.normalscreen:
                    return "IsFullScreen";
                case MainCommands.fullscreen:
                    return "IsNormalScreen";
            }
            if (((ulong)command & Globals.ainetprefix) == Globals.ainetprefix)
            {
                return "Always";
            }
            if (((ulong)command & Globals.directCommandprefix) == Globals.directCommandprefix)
            {
                return "HasSelection";
            }
            return "HasImage";
        }

        /// <summary>
        /// bHasChanges is not needed by any entry: saving follows the unsaved changes.
        /// </summary>
        public void UpdateEnable(int nSelectedCount, int nItemCount, bool bHasChanges, bool bHasUnsavedChanges, bool bHasImage, bool bFullScreen)
        {
            HasItems = nItemCount > 0;
            HasSelection = nSelectedCount > 0;
            HasImage = bHasImage;
            HasUnsavedChanges = bHasUnsavedChanges;
            IsFullScreen = bFullScreen;
            // An empty name tells the bindings that every property may have changed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
