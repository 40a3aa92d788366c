/*
 * Shows a modal settings dialog that loads stored preferences into checkboxes and a JPEG quality
 * slider, and writes them back only when OK passes the quality check. HandleShowModal sets the
 * order: it records the image processor and whether it has unsaved changes, loads the values,
 * blocks in ShowDialog, then stores the values if m_bOk was set. The database folder is handled
 * separately and takes effect at once. Browse and reset call HandleMoveDatabase, which asks PoApp
 * to move the database, maps the result code to a message box and refreshes the folder text. While
 * the image has unsaved changes, the folder text stays empty and browsing is refused.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Ash_Lang2.Interop;
using Common;
using System.Windows.Controls;
using System.Windows.Forms;
using Photooptimizer.Interop.classes;
using Peru;
using Photooptimizer.classes;
using Photooptimizer.classes.utils;
using Common.Logging.Classes;
using Common.Logging.Interfaces;

namespace Photooptimizer.Dialogs
{
    /// <summary>
    /// Dialog for configuration of PhotoOptimizer settings.
    /// </summary>
    public partial class SettingsDialog : ChromelessWindow
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// Set to true only by OKButton_Click after CheckValues succeeds, and HandleShowModal
        /// stores settings only in that case.
        /// </summary>
        bool m_bOk;
        /// <summary>
        /// Snapshot taken in HandleShowModal; it is not rechecked while the dialog is open.
        /// </summary>
        bool m_bHasUnsavedChanges;
        /// <summary>
        /// The image being edited; the database calls run against it. May be null.
        /// </summary>
        PO_ImageProcessorObject m_ImageProcessor;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public SettingsDialog()
        {
            this.m_bHasUnsavedChanges = false;
            this.m_bOk = false;

            this.InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.Init();
            this.ResizeBorderSize = 17.0;

            // The checkbox label is set in code from a localized key, not from the XAML.
            alphanumericsort.Content = Lang._("Photooptimizer.SettingsDlg.Alphanumericsort", "Use alphanumeric sort (1, 10, 11, 2, 20, a, b, ...) in file list.");
 
            this.Resizable = false;
        }

        public int HandleShowModal(PO_ImageProcessorObject imageProcessor)
        {
            this.m_ImageProcessor = imageProcessor;
            // A null processor counts as having no unsaved changes, so the database folder is
            // shown and can be changed.
            this.m_bHasUnsavedChanges = (imageProcessor != null && imageProcessor.HasUnsavedChanges());
            this.m_bOk = false;
            // Controls must be filled before ShowDialog, because StoreSettings later reads them
            // back as they stand.
            LoadSettings();
            // Blocks until one of the buttons or the close button calls Close.
            this.ShowDialog();
            if (m_bOk)
                StoreSettings();
            // Returns 1 for OK and 0 for every other way of closing.
            return m_bOk ? 1 : 0;
        }

        /// <summary>
        /// Returns false only when the quality is below 70 and the user answers No. For example, 69
        /// prompts the user, while 70 passes silently.
        /// </summary>
        bool CheckValues()
        {
            if (qualitySlider.Value < 70)
            {
                string caption = Lang._("Photooptimizer.SettingsDialog.QualityWarning.Caption", "Quality warning");
                string text = Lang._("Photooptimizer.SettingsDialog.QualityWarning.Text", "You are using a low-quality setting that may cause noticeable degradation in the quality of JPEG images.\nWould you like to proceed?");
                if (System.Windows.MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
                    return true;
                return false;
            }           
            return true;
        }
        /// <summary>
        /// Loads the current settings from the settings container and sets the controls accordingly.
        /// Not to be confused with retrieval of the (semi-standard) Peru settings container.
        /// </summary>
        void LoadSettings()
        {
            // Flags are stored as ints where any nonzero value means checked. Defaults: EXIF
            // orientation on, original file date off, metadata on, inverted wheel off.
            exiforientation.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_USEEXIVORIENTATION, 1) != 0);
            originaldate.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_USEORIGINALFILEDATE, 0) != 0);
            savemetadata.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_STOREMETADATA, 1) != 0);
            invertmousewheel.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_INVERTMOUSEWHEEL, 0) != 0);
            // Only the value 2 leaves the box unchecked, so a stored 1, or any other value, shows
            // as checked. StoreSettings only ever writes 1 or 2.
            alphanumericsort.IsChecked = (MainWindow.Instance.LoadInt(Globals.REG_FILELIST_SORTMETHOD, 2/*Windows Sort*/) != 2);

            // Defaults to 92 when nothing is stored.
            qualitySlider.Value = MainWindow.Instance.LoadInt(Globals.REG_JPEGQUALITY, 92);

            UpdateDatabaseFolderText();
        }

        void UpdateDatabaseFolderText()
        {
            string sPath = "";
            // With unsaved changes, the box is left empty rather than asking PoApp for the folder.
            if (!this.m_bHasUnsavedChanges)
            {
                Peru.Uri folder = PoApp.Instance.GetDatabaseFolder(m_ImageProcessor);
                // A null folder also leaves the text empty.
                if (folder != null)
                    sPath = Pathes.UriToNativePath(folder);
            }
            databaseFolderTextBox.Text = sPath;

        }
        /// <summary>
        /// Writes the controls' settings to the settings container.
        /// </summary>
        void StoreSettings()
        {
            MainWindow.Instance.StoreBool(Globals.REG_USEEXIVORIENTATION, exiforientation.IsChecked);
            MainWindow.Instance.StoreBool(Globals.REG_USEORIGINALFILEDATE, originaldate.IsChecked);
            MainWindow.Instance.StoreBool(Globals.REG_STOREMETADATA, savemetadata.IsChecked);
            MainWindow.Instance.StoreBool(Globals.REG_INVERTMOUSEWHEEL, invertmousewheel.IsChecked);

            // Maps the checkbox back to the two stored codes: checked writes 1, and unchecked or
            // indeterminate writes 2.
            MainWindow.Instance.StoreInt(Globals.REG_FILELIST_SORTMETHOD, alphanumericsort.IsChecked == true ? 1/*AlphaNumericSort*/ : 2/*Default: Windows Sort*/);

            // Clamps to the slider range, then truncates to int. For example, 92.6 is stored as
            // 92.
            MainWindow.Instance.StoreInt(Globals.REG_JPEGQUALITY, (int)Math.Max(qualitySlider.Minimum, Math.Min(qualitySlider.Maximum, qualitySlider.Value)));
        }

        #region Event handlers
        /// <summary>
        /// Closes without storing, the same as Cancel.
        /// </summary>
        void ImageButton_Click(object sender, EventArgs e)
        {
            this.m_bOk = false;
            this.Close();
        }

        void OKButton_Click(object sender, EventArgs e)
        {
			// A declined low-quality warning returns here and leaves the dialog open.
			if (!CheckValues()) return;

            this.m_bOk = true;
            this.Close();
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.m_bOk = false;
            this.Close();
        }
        void ImageButtonHelp_Click(object sender, EventArgs e)
        {
            MainWindow.Instance.ShowHelp(Globals.HelpIDSettings);
        }

        void OnBrowse_Click(object sender, EventArgs e)
        {			
			// Refused before the folder browser opens, so no move is attempted while the image has
			// unsaved edits.
			if (m_bHasUnsavedChanges)
			{
				string title = Lang._("Photooptimizer.MoveDatabase.Information.Title", "Information");
				string sMsg = Lang._("Photooptimizer.MoveDatabase.Error.UnsavedChanges", "Currently the database folder can't be changed. Please save the changes in the opened image.");
				System.Windows.MessageBox.Show(sMsg, title, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            Peru.Uri database = PoApp.Instance.GetDatabaseFolder(m_ImageProcessor);
            // Preselects the current database folder when PoApp reports one.
            if (database != null)
                folderBrowserDialog.SelectedPath = Pathes.UriToNativePath(database);

            string sNewFolder = "";
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                sNewFolder = folderBrowserDialog.SelectedPath;
                // Normalizes a null selection so the length check below can't throw.
                if (sNewFolder == null)
                    sNewFolder = "";
            }

            // Cancelling the browser, or an empty selection, does nothing.
            if (sNewFolder.Length > 0)
            {
                HandleMoveDatabase(sNewFolder, false);
            }
        }

        void OnResetClick(object sender, EventArgs e)
        {
            // Passes an empty path; HandleMoveDatabase then ignores the path and sends a null
            // folder.
            HandleMoveDatabase("", true);
        }

        void HandleMoveDatabase(string sPath, bool bResetToDefault)
        {
            string progressTitle =  Lang._("Photooptimizer.MoveDatabase.progress.title", "Moving files...");
            string progresstext  =  Lang._("Photooptimizer.MoveDatabase.progress.text", "Moving backup files to the new destination...");
            string sErrorDelOld  = Lang._("Photooptimizer.MoveDatabase.Error.DeleteOldDataBaseFolder", "An error occurred while deleting the old database.");
           
            // Stays -30 when no reset is requested and the path is empty, which leads to the
            // generic error message.
            int nResult = -30;
            if (bResetToDefault)
            {
                nResult = PoApp.Instance.HandleChangeDatabaseFolder(m_ImageProcessor, bResetToDefault, null);
            }
            else if (sPath.Length > 0)
            {
                // A trailing backslash is appended before both the application-folder check and
                // the conversion to a Uri.
                if (!sPath.EndsWith(@"\"))
                    sPath += @"\";

                //error if dest is a subfolder of the photooptimizer application (relative path)
                Peru.Uri appFolder = Peru.System.GetMainExecutableFile().ParentFolderURI;
                string sAppFolder = Pathes.UriToNativePath(appFolder);
                // A folder inside the application's own folder is rejected with -70, which has no
                // case of its own and shows the generic error.
                if (sPath.isChildOf(sAppFolder))
                {
                    nResult = -70;
                }
                else
                {                                                                       
                    Peru.Uri newFolder = Pathes.NativePathToUri(sPath);
                    nResult = PoApp.Instance.HandleChangeDatabaseFolder(m_ImageProcessor, bResetToDefault, newFolder);
                }
            }


            string sTitle =  Lang._("Photooptimizer.MoveDatabase.Error.Title", "Error");
            string sMsgText = "";
            // Only 0 counts as success. The other listed codes get specific messages, and any
            // other code gets the generic move error.
            switch (nResult)
            {
                case 0: sTitle = Lang._("Photooptimizer.MoveDatabase.Info.Title", "Information");
                    sMsgText = Lang._("Photooptimizer.MoveDatabase.Success", "The database was successfully moved to the selected folder.");
                    break;

                case -10: sMsgText = Lang._("Photooptimizer.MoveDatabase.SameDir.Title", "The database is already located in the selected folder.");
                    break;

                case -20: sMsgText = Lang._("Photooptimizer.MoveDatabase.Error.NotEnoughSpace", "There is not enough free disc space for the database at the selected destination.\n\nNeeded space: %NEEDEDSPACE%.");
                    // The size is divided by 1024*1024 and one is added. For example, a database
                    // of exactly 3,145,728 bytes shows "4 MB".
                    sMsgText = sMsgText.Replace("%NEEDEDSPACE%", (PoApp.Instance.GetDataBaseSize(m_ImageProcessor) / (1024 * 1024) + 1).ToString() + " MB");
                    break;

                case -50: sMsgText = Lang._("Photooptimizer.MoveDatabase.Error.OtherInstanceIsRunning", "Currently the database folder can't be changed. Another photo optimizer is running.");
                    break;
					
				case -60: sMsgText = Lang._("Photooptimizer.MoveDatabase.Error.UnsavedChanges", "Currently the database folder can't be changed. Please save the changes in the opened image.");
                    break;

                default: sMsgText = Lang._("Photooptimizer.MoveDatabase.Error.ChangeDataBaseFolder", "An error occurred while moving the database. The application continues with the old database.");
                    break;
            }

            // Logs the result code and message for every outcome.
            log.Error("HandleMoveDatabase:: " + nResult.ToString() + " " + sMsgText);

            MessageBoxImage mbi = (nResult == 0) ? MessageBoxImage.Information : MessageBoxImage.Error;
            System.Windows.MessageBox.Show(sMsgText, sTitle, MessageBoxButton.OK, mbi);

            // Refreshes the folder box so it shows wherever the database now is, whether the move
            // succeeded or failed.
            UpdateDatabaseFolderText();
        }
        #endregion
    }
}
