/*
 * Ties the file list, folder tree and breadcrumb to the one image shown for editing. That image's
 * processor is held in m_ActualImageProcessor and its uri in m_SelectedImageUri. A list selection
 * change runs through FilesListBox_SelectionChanged into UpdateSelectionChange, which first
 * settles unsaved changes. It then either fills the multi-picture view or loads a single file with
 * reloadActualImageObjectByUri, and deleteActualImageObject detaches and disposes the processor.
 * Save and Save As pause the list's file watchers around their own writes, and the retouch tools
 * route the view's input to an editor object until their end handlers restore mainView and rebuild
 * the view through updateImages.
 */
using System;
using System.IO;
using System.Windows;
using Peru;
using Common;
using System.Drawing.Printing;
using System.Windows.Controls.Primitives;
using Ash_Lang2;
using Ash_Lang2.Interop;
using Ash_Inet;
using static Ash_Inet.Ash_Inet2;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;
using Photooptimizer.wizard.classes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Photooptimizer.ToolMenuPanels;
using Photooptimizer.Dialogs;
using static Photooptimizer.wizard.classes.UploadWizardRunner;
using System.Windows.Interop;
using Uri = Peru.Uri;

namespace Photooptimizer
{	
	public partial class MainWindow : Window, Interop.classes.IMainWindow, IFileListInfoProvider, IRotationActionHandler, IBreadcrumbItemSelected, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns true only when the view was refreshed without an exception. On failure the error
		/// is logged, error -100 is shown and false is returned. bOriginal and bModified are not
		/// read here; only bSizeChanged picks the refresh path. Callers that leave it out, such as
		/// the ends of tools that may change the size, get the full rebuild.
		/// </summary>
		public bool updateImages(bool bOriginal, bool bModified, bool bSizeChanged = true)
		{
			try {
				// The snapshot is taken before the view changes, so mainViewCachedImage still
				// holds the old picture when the ImageChangedTransition storyboard is started
				// below.
				updateCachedImageForTransition();
				
				if (bSizeChanged) {
					mainView.updateImagesAndSize(0, 1);
				} else {
					mainView.updateModifiedImage(false, true);
				}
				// The storyboard comes from the window's resources; a missing key gives null,
				// BeginStoryboard then throws into the catch below and the method returns false.
				BeginStoryboard((Storyboard)Resources["ImageChangedTransition"]);
				mainView.InvalidateVisual();
				// HandleUpdateEnable runs after the redraw so the enabled states match the
				// refreshed image.
				HandleUpdateEnable();
				return true;
			} catch (Exception ex) {
                log.Exception(ex);
				HandleShowError(-100);
			}
			return false;
		}
		
		/// <summary>
		/// Renders the scroll viewer as it looks now into a bitmap for mainViewCachedImage. At 96
		/// dpi one device-independent unit is one pixel, so an 800 by 600 viewer gives an 800 by
		/// 600 Pbgra32 bitmap of 800 × 600 × 4 = 1,920,000 bytes. Errors are only logged, so a
		/// missing snapshot does not stop the refresh that follows.
		/// </summary>
		private void updateCachedImageForTransition()
		{
			try {
				int w = (int)mainScrollViewer.ActualWidth;
				int h = (int)mainScrollViewer.ActualHeight;
				// Before the first layout, or while hidden, the actual size is 0;
				// RenderTargetBitmap does not accept a zero width or height, so the previous
				// snapshot is kept instead.
				if (w <= 0 || h <= 0) {
					return;
				}

				// The layout transform is set to null only while Render runs, and the saved value
				// is put back right after, so the viewer keeps its transform for normal display.
				Transform saveTransform = mainScrollViewer.LayoutTransform;
				mainScrollViewer.LayoutTransform = null;
				
				// Render to a bitmap
				RenderTargetBitmap rtb = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
				rtb.Render(mainScrollViewer);

				// updateImages and reloadActualImageObjectByUri both call this before they change
				// the view, so the source set here is always the picture being left.
				mainViewCachedImage.Source = rtb;

				// Restore transform
				mainScrollViewer.LayoutTransform = saveTransform;

			} catch (Exception ex) {
				log.Exception(ex);
			}
		}

        /// <summary>
        /// Drops the shown image: the running tool is closed, the view lets go of the processor,
        /// and the processor is disposed and set to null. With bClearActualImageUri false the uri
        /// is kept, which reloadActualImageObjectByUri needs because it sets the new uri before the
        /// old processor goes. Exceptions are logged, and the final collection still runs.
        /// </summary>
        private void deleteActualImageObject(bool bClearActualImageUri)
        {
            // The running tool ends first, while its processor is still there: another image,
            // several images, a saved copy reloaded, or the program's end.
            mainToolMenu.closeAllActions(false);
            HandleGCCollect();

            try
            {
                // The view is detached before Dispose so no later redraw finds a disposed
                // processor in it.
                mainView.setImageProcessor(null);
                mainView.InvalidateVisual();
                if (m_ActualImageProcessor != null)
                {
                    m_ActualImageProcessor.Dispose();
                }
                m_ActualImageProcessor = null;

                // Clearing the uri also lets a later reload of the same file get past the same-uri
                // check in reloadActualImageObjectByUri.
                if (bClearActualImageUri)
                {
                    m_SelectedImageUri = null;
                }
                // The enabled states are updated for the now empty view.
                HandleUpdateEnable();
            }
            catch (Exception ex)
            {
                log.Exception(ex);
            }

            HandleGCCollect();
        }

        /// <summary>
        /// Loads uri as the shown image. A null uri releases the image and clears the uri; a
        /// missing file or the uri already shown leaves everything as it is. Otherwise the old
        /// processor goes and PoApp.Instance.POS_LoadEditImage builds a new one, which reaches
        /// mainView only when it has no loading error text and IsValid holds. bQuiet suppresses the
        /// message boxes, as after a save that just wrote the file. All exceptions are logged.
        /// </summary>
        private void reloadActualImageObjectByUri(Uri uri, bool bQuiet)
        {
            HandleGCCollect();
            try
            {  // start try
                if (uri == null)
                {
                    deleteActualImageObject(true);
                    return;
                }
                if (!Peru.System.FileExists(uri))
                {
                    return;
                }
                // Reselecting the file already shown does nothing, which keeps its edits; Save and
                // Save As clear m_SelectedImageUri first so their reload of the same file passes
                // here.
                if (m_SelectedImageUri != null && m_SelectedImageUri.Equals(uri))
                {
                    return;
                }

                // The uri is set before loading and kept by deleteActualImageObject(false) below,
                // so it stays set even when the load fails.
                m_SelectedImageUri = uri;

                if (uri != null)
                {
                    // The snapshot is taken while the old image is still in the view.
                    updateCachedImageForTransition();
                    deleteActualImageObject(false);
                    // A null result gets the unsupported format message below, unless bQuiet.
                    m_ActualImageProcessor = PoApp.Instance.POS_LoadEditImage(uri);

                    if (m_ActualImageProcessor == null)
                    {
                        if (!bQuiet)
                        {
                            // Dispatcher.Invoke runs the message on the window's thread and
                            // returns only after the delegate, including the modal box, has
                            // finished.
                            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                log.Info("error loading image - file format not supported");
                                string errtxt = Lang._("pop.loadImageInfo", "Could not load the image. It is possible that the file format is not supported.");
                                new POMessagebox(Lang._("Photooptimizer.Information.Title", "Information"), errtxt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();

                            }));

                        }
                    }
                    else
                    {
                        String txt = m_ActualImageProcessor.GetLoadingError();
                        string id = m_ActualImageProcessor.GetLoadingErrorId();
                        // A non-empty loading error text wins over the validity check. The error
                        // is shown, unless bQuiet, and the half-loaded processor is dropped.
                        if (txt.Length > 0)
                        {
                            // An id containing loadImageError.ErrorSize gets its own key with txt
                            // appended to the second argument; any other id goes to Lang._ as the
                            // first argument with txt as the second.
                            if (id.Contains("loadImageError.ErrorSize"))
                            {
                                // Dimensions were too large to process
                                txt = Lang._("pop.loadImageError.ErrorSize.Text", "Assuming load error because the image is too big: " + txt);
                            }
                            else
                            {
                                txt = Lang._(id, txt);
                            }

                            if (!bQuiet)
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    log.Info("error loading image: " + txt);
                                    string show = Lang._("Photooptimizer.Information.Text", "Information:\n\n%TEXT%");
                                    show = show.Replace("%TEXT%", txt);
                                    new POMessagebox(Lang._("Photooptimizer.Information.Title", "Information"), show, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
                                }));
                            // Only the processor is dropped, so after a load error the view shows
                            // no image.
                            deleteActualImageObject(false);
                        }
                        else if (!m_ActualImageProcessor.IsValid())
                        {
                            if (!bQuiet)
                                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    log.Info("error loading image - file format not supported");
                                    string errtxt = Lang._("pop.loadImageInfo", "Could not load the image. It is possible that the file format is not supported.");
                                    new POMessagebox(Lang._("Photooptimizer.Information.Title", "Information"), errtxt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();

                                }));
                            deleteActualImageObject(false);
                        }
                        else
                        {
                            try
                            {
                                // Only a processor that passed both checks is handed to the view.
                                mainView.setImageProcessor(m_ActualImageProcessor);
                                BeginStoryboard((Storyboard)Resources["ImageChangedTransition"]);
                            }
                            catch (Exception ex)
                            {
                                // This message is shown even with bQuiet and is not routed through
                                // Dispatcher.Invoke.
                                log.Exception(ex);
                                // Could not load the image. It is possible that the file format is not supported.
                                string show = Lang._("pop.loadImageInfo", "Could not load the image. It is possible that the file format is not supported.");
                                new POMessagebox(Lang._("Photooptimizer.Information.Title", "Information"), show, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();

                            }
                        }
                    }
                    HandleGCCollect();
                }
                else
                {
                    clearImages();
                }
                // The redraw and enabled-state update run for every uri that got this far, whether
                // it loaded or not.
                mainView.InvalidateVisual();

                HandleUpdateEnable();
            } // End of try
            catch (Exception ex)
            {
                log.Exception(ex);
            } // End of catch

        }

        /// <summary>
        /// Sets up the single-image view chain: mainScrollViewer and mainView are initialised, the
        /// view mode selector and auto-optimize button get their popup windows, and the zoom
        /// control is bound to mainView. The multi-picture view starts hidden, so one image is
        /// shown until UpdateSelectionChange sees several selected files.
        /// </summary>
        private void InitPictureViewers()
        {
            multiPictureViewer.Visibility = Visibility.Hidden;

            mainScrollViewer.Init();
            
            mainView.Init(mainScrollViewer, zoomControl);
            
            viewModeSelectorCtrl.ViewModeSelectionWindow = viewmodeSelectionWindow;
            viewModeSelectorCtrl.Init();
            // The selector starts with the mode the view already has.
            viewModeSelectorCtrl.SetViewMode(mainView.GetViewMode());

            autoOptimizeButton.OptimizeSelectionWindow = optimizeSelectionWindow;

            // By default the scroll viewer's input goes to mainView and the view has no output
            // listener; the retouch tools replace both with their editor, and their end handlers
            // restore exactly these two values.
            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener = null;
            mainView.InvalidateVisual();

            zoomControl.Init(mainView);

        }

        /// <summary>
        /// Darkens the view while a tool's result is applied or dropped. Switched on, it is drawn
        /// before the work that follows on this thread starts.
        /// </summary>
        private void HandleDarkenEffect(bool bOn)
        {
            viemodedarkenrect.Visibility = (bOn ? Visibility.Visible : Visibility.Hidden);
            if (bOn)
                Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }
        
        /// <summary>
        /// m_bBlockSelectionChange makes FilesListBox_SelectionChanged ignore the events the list
        /// raises during the change; a single UpdateSelectionChange afterwards handles the end
        /// state, so the view is rebuilt once.
        /// </summary>
        private void handleSelectAllFiles()
		{
            if (m_fileListBox == null) { return; }
            m_bBlockSelectionChange = true;
            // Errors are swallowed so the flag is reset in every case before
            // UpdateSelectionChange.
            try
            {
                m_fileListBox.SelectAllItems();
            }
            catch (Exception)
            {
                // do nothing                
            }
            m_bBlockSelectionChange = false;
            UpdateSelectionChange();
        }

        /// <summary>
        /// Works like handleSelectAllFiles, but the shown image and the thumbnails are released
        /// first by clearImages.
        /// </summary>
        private void handleUnselectAllFiles()
        {
            if (m_fileListBox == null) { return; }
            m_bBlockSelectionChange = true;
            clearImages();
            try
            {
                m_fileListBox.UnSelectAllItems();
            }
            catch (Exception)
            {
                // do nothing                
            }
            m_bBlockSelectionChange = false;
            UpdateSelectionChange();
        }

        /// <summary>
        /// Releases the shown image and the multi-picture view's pictures.
        /// </summary>
        private void clearImages()
        {
            deleteActualImageObject(true);
            multiPictureViewer.ClearAll();
        }

        /// <summary>
        /// Before the shown image is left: when it has unsaved changes the user is asked whether to
        /// save them. Yes saves them; No discards them with the image. Returns false when the user
        /// cancels or the save fails, so the caller stays on the image.
        /// </summary>
        private bool ensureChangesSaved()
        {
            if (!HasUnsavedChanges())
            {
                return true;
            }
            string caption = Lang._("Photooptimizer.Mainwindow.SaveChanges.Caption", "Save changes");
            string msg = Lang._("Photooptimizer.Mainwindow.SaveChanges.Message", "The image has been changed. Do you want to save the changes?");
            bool? answer = new POMessagebox(caption, msg, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.YesNoCancel, "").ShowDialog();
            // A null answer, as when the box closes without a result, is read as Cancel.
            if (answer == null)
            {
                return false;
            }
            if (answer == false)
            {
                // No releases the image with its changes and clears the uri, so the following load
                // is not stopped by the same-uri check.
                deleteActualImageObject(true);
                return true;
            }
            // Yes saves without reloading, since the caller moves on to the new selection.
            return handleSaveChanges(false);
        }

        /// <summary>
        /// Brings the view in line with the list's selection. Unsaved changes are settled first; a
        /// cancel returns before anything changes, including m_LastSelectedUris. Several selected
        /// files switch to the multi-picture view and release the single image; one file is loaded;
        /// none releases the image. For example, going from one selected file to three flips
        /// m_bMultipleImagesSelected, hides the scroll viewer, zoom and navigation controls, and
        /// fills the multi-picture view with three thumbnails.
        /// </summary>
        private void UpdateSelectionChange()
        {
            if (m_fileListBox == null) { return; }
            if (!ensureChangesSaved()) { return; }

            // The previous selection is kept so the thumbnails are rebuilt only when the selection
            // changed.
            List<Uri> previousUris = m_LastSelectedUris;
            m_LastSelectedUris = m_fileListBox.GetSelectedItemUris();
            bool bMultiple = m_LastSelectedUris.Count > 1;
            // The controls are switched only when the mode flips, so going from three selected
            // files to two leaves their visibility as it is.
            if (bMultiple != m_bMultipleImagesSelected)
            {
                m_bMultipleImagesSelected = bMultiple;
                multiPictureViewer.Visibility = (m_bMultipleImagesSelected ? Visibility.Visible : Visibility.Hidden);
                if (!m_bMultipleImagesSelected)
                {
                    multiPictureViewer.ClearAll();
                }

                mainScrollViewer.Visibility = (m_bMultipleImagesSelected ? Visibility.Hidden : Visibility.Visible);
                zoomControl.Visibility = (m_bMultipleImagesSelected ? Visibility.Hidden : Visibility.Visible);
                prevfileControl.Visibility = (m_bMultipleImagesSelected ? Visibility.Hidden : Visibility.Visible);
                nextfileControl.Visibility = (m_bMultipleImagesSelected ? Visibility.Hidden : Visibility.Visible);
                viewModeGridControl.Visibility = (m_bMultipleImagesSelected ? Visibility.Hidden : Visibility.Visible);
                viewModeSelectorCtrl.IsEnabled = !m_bMultipleImagesSelected;
                // Without batch optimizing, the auto-optimize button is disabled and
                // RectHideAutoOptimize shown during a multi-selection; with the feature both stay
                // as they are.
                if (!PoApp.Instance.Features.bAllowBatchProcessingOptimize)
                {
                    autoOptimizeButton.IsEnabled = !m_bMultipleImagesSelected;
                    RectHideAutoOptimize.Visibility = m_bMultipleImagesSelected ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
            if (m_bMultipleImagesSelected)
            {
                // The single image is released whenever several files are selected.
                deleteActualImageObject(true);
                List<BitmapSource> images = m_fileListBox.GetSelectedItemImages();
                // The thumbnails are rebuilt only when the selection or the count differs, so an
                // unchanged selection keeps its scatter.
                if (multiPictureViewer.Count() != images.Count || !System.Linq.Enumerable.SequenceEqual(m_LastSelectedUris, previousUris))
                {
                    // clearImages also empties the multi-picture view before the new bitmaps and
                    // their uris are set; for example, a selection a, b followed by a, c keeps the
                    // count at 2 but fails SequenceEqual, so it is rebuilt.
                    clearImages();
                    List<Uri> selectedUris = m_fileListBox.GetSelectedItemUris();
                    multiPictureViewer.setMultipictureBitmaps(images, selectedUris);
                }
            }
            else
            {
                if (m_LastSelectedUris.Count > 0)
                {
                    // The first selected uri is loaded; if it is the uri already shown,
                    // reloadActualImageObjectByUri returns early.
                    reloadActualImageObjectByUri(m_LastSelectedUris[0], false);
                }
                else
                {
                    // With no selection, the null uri releases the image and clears its uri.
                    reloadActualImageObjectByUri(null, false);
                }
                HandleUpdateEnable();
            }
        }

        /// <summary>
        /// Every selection change that is not blocked ends the running tool with
        /// closeAllActions(true) and resets the check mode before the view follows. Select all and
        /// unselect all set m_bBlockSelectionChange and call UpdateSelectionChange themselves, so
        /// their events are skipped here.
        /// </summary>
        private void FilesListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (m_bBlockSelectionChange) { return; }
			mainToolMenu.closeAllActions(true);
			HandleCheckMode(MainCommands.none);
			// m_bClearFilelist is read inside the callback, so a list being cleared does not load
			// a selection.
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
				if (!m_bClearFilelist) {
					UpdateSelectionChange();
				}
			}));
			// The clear and select buttons are updated even when the reload was skipped.
			UpdateUsability();
		}

        /// <summary>
        /// Clear list and the select buttons are enabled only when the list holds at least one
        /// item; with 0 items both are disabled.
        /// </summary>
        private void UpdateUsability()
        {
            ClearFileListButton.IsEnabled = (m_fileListBox.GetItemCount() > 0);
            FileListStateControl.SelectButtonsIsEnabled(m_fileListBox.GetItemCount() > 0);
        }

        /// <summary>
        /// The list's items or selection changed, so the commands' enabled states follow them.
        /// </summary>
        private void m_fileListBox_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateUsability();
            HandleUpdateEnable();
        }

        /// <summary>
        /// The folder tree holding the current folder; setCurrentFolderUri,
        /// HandleBrowseActiveFolder and HandleBrowseFile read or set its selection.
        /// </summary>
        private FolderTreeControl m_FolderTreeControl;
        /// <summary>
        /// Shows the current folder's path; onTreenodeSelected sets its folder.
        /// </summary>
        private CBreadCrumbManager m_BreadCrumbManager;

        /// <summary>
        /// A folder was picked in the tree or in the breadcrumb. A breadcrumb pick is selected in the
        /// tree first, which reports it here again. The breadcrumb then shows the folder's path and
        /// the list is filled with the folder's images.
        /// </summary>
        public void onTreenodeSelected(TreeViewItemEx item)
        {
            if (item == null || item.uri == null || m_fileListBox == null) { return; }
            // If SelectTreeNode returns false the node is not reselected in the tree, and the
            // folder is loaded right here instead.
            if (!item.uri.Equals(m_FolderTreeControl.GetSelectedFolder()) && m_FolderTreeControl.SelectTreeNode(item))
            {
                return;
            }
            m_BreadCrumbManager.SetCurrentFolder(item);
            // The folder is also recorded in PoApp.Instance.
            PoApp.Instance.SetCurrentFolderUri(item.uri);
            // A fill still running for the previous folder is stopped before the list is emptied
            // and the new folder added.
            m_fileListBox.BreakLoading();
            ((IFileListBox)m_fileListBox).ClearFileList();
            // m_bAllowedAddSubfolder comes from the REG_ADDSUBFOLDER setting, which defaults to 1,
            // and is passed with the folder's native path.
            m_fileListBox.AddFolder(Pathes.UriToNativePath(item.uri), m_bAllowedAddSubfolder);
        }

        /// <summary>
        /// Makes the folder of uri (a file's folder for a file) the current one: the tree selects
        /// it, which fills the list.
        /// </summary>
        private void setCurrentFolderUri(Uri uri)
        {
            m_FolderTreeControl.SelectFolder(uri);
        }

        /// <summary>
        /// Pairs with onFileListViewFillCompleted, which hides the progress display again.
        /// </summary>
        public void onStartFileListBoxProgressIndicator()
        {
            ShowMainProgress(true, ProgressBarMode.none, true);
        }

        /// <summary>
        /// After a fill the item count may have changed, so both the list buttons and the commands'
        /// enabled states are updated.
        /// </summary>
        public void onFileListViewFillCompleted(int nFileCount)
        {
            ShowMainProgress(false, ProgressBarMode.none, true);
            UpdateUsability();
            HandleUpdateEnable();
        }

        /// <summary>
        /// These lookups forward their arguments to PoApp.Instance unchanged.
        /// </summary>
        public bool GuessCanHandleFile(Uri uri)
        {
            return PoApp.Instance.GuessCanHandleFile(uri);
        }

        /// <summary>
        /// nError is passed by reference so the error code set by PoApp reaches this method's
        /// caller.
        /// </summary>
        public BitmapSource LoadThumbnail(Uri uri, int nMaxSize, ref int nError)
        {
            return PoApp.Instance.LoadThumbnail(uri, nMaxSize, ref nError);
        }

        public string GetSupportedFileExtensionsLoad()
        {
            return PoApp.Instance.GetSupportedFileExtensionsLoad();
        }

        /// <summary>
        /// Null when no resource has the key.
        /// </summary>
        public object loadResource(string sKey)
        {
            return TryFindResource(sKey);
        }

        /// <summary>
        /// Uploads the selected files with the given type through UploadWizardRunner, passing the
        /// window as both of its first two arguments. With nothing selected the user is told to
        /// select an image and nothing starts.
        /// </summary>
        private void HandleUpload(UploadWizardRunner.UploadType uploadType)
		{
			if (m_fileListBox == null) { return; }

            List<Uri> uris = m_fileListBox.GetSelectedItemUris();
			if (uris.Count > 0)
			{
                UploadWizardRunner.doFileUpload(this, this, uploadType, uris.ToArray(), "Testalbum");
			}
            else
            {
                string txt = Lang._("Photooptimizer.Mainwindow.NoImageSelected.Message", "Please select at least one image to be uploaded.");
                new Photooptimizer.Dialogs.POMessagebox(Lang._("Photooptimizer.Mainwindow.NoImageSelected.Caption", "No image selected"), txt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
            }
		}
        
        /// <summary>
        /// Deletes the selected files after a Yes. Only the first file's medium is tested for
        /// read-only, and that result stands for the whole selection. The shown image is released
        /// first, the item to select afterwards is found while the selected items are still in the
        /// list, the entries are removed, and only then are the files deleted through PoApp. A
        /// non-negative id is selected after the removal; a negative id selects nothing.
        /// </summary>
        private void handleDeleteFiles()
		{
			if (m_fileListBox == null) { return; }
			// The recorded last tool action is reset to none.
			m_lastActionCommand = MainCommands.none;

            List<Uri> uris = m_fileListBox.GetSelectedItemUris();
            if (uris.Count > 0) {
                if (PoApp.Instance.IsFileOnReadOnlyMedium(uris[0]))
                {
                    string txt = Lang._("Photooptimizer.Mainwindow.DeleteReadOnly.Message", "The selected images cannot be deleted. They are either being used by another program or read-only.");
                    new POMessagebox(Lang._("Photooptimizer.Mainwindow.DeleteReadOnly.Caption", "Read-Only Error"), txt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
                    return;
                }
                string msg = Lang._("Photooptimizer.Mainwindow.Delete.Message", "Permanently delete the selected image files?");
                if (new Photooptimizer.Dialogs.POMessagebox(Lang._("Photooptimizer.Mainwindow.Delete.Caption", "Delete Images"), msg, POMessagebox.MessageImage.Delete, POMessagebox.MessageButton.YesNo, "").HandleShowModal())
                {
                    // clearImages runs first so the shown image is disposed before its file is
                    // deleted.
                    clearImages();
                    // The id is taken before the removal, while the selected items still mark
                    // which entries go.
                    int itemId = m_fileListBox.GetBestFitUnselectedItemId();
                    if (m_fileListBox != null && m_fileListBox.GetSelectedCount() > 0)
                    {
                        // A running fill is stopped before entries are removed.
                        m_fileListBox.BreakLoading();
                        m_fileListBox.RemoveSelectedFiles();
                    }
                    if (itemId >= 0)
                    {
                        m_fileListBox.SelectItem(itemId, true);
                    }
                    // The uris were read before the removal, so every selected file is deleted
                    // even though the list no longer holds them.
                    foreach (Uri uri in uris)
                    {
                        PoApp.Instance.DeleteFile(uri);
                    }
                }
            }
		}

        /// <summary>
        /// Empties the list and stops its watchers; the emptied selection releases the shown image.
        /// </summary>
        private void HandleClearImageList()
        {
            if (m_fileListBox == null) { return; }
            ((IFileListBox)m_fileListBox).ClearFileList();
            UpdateSelectionChange();
            UpdateUsability();
        }

        /// <summary>
        /// The native side deletes every backup of the image database, so no edited image can be
        /// restored to its original any more.
        /// </summary>
        private void HandleDeleteAllBackups()
        {
            PoApp.Instance.ForceDeleteAllBackups(m_ActualImageProcessor);
            // HandleUpdateEnable follows so the enabled states reflect the removed backups.
            HandleUpdateEnable();
        }

        /// <summary>
        /// With the user cube folders feature the effects folder dialog opens; without it the
        /// default folder for the user filter command is opened through the shell.
        /// </summary>
        private void handleOpenEffectsFolderDialog()
        {
            if (PoApp.Instance.Features.bUserCubeFolders)
            {
                Photooptimizer.Dialogs.EffectsFolderDialog efd = new Photooptimizer.Dialogs.EffectsFolderDialog();
                efd.HandleShowModal();
            }
            else
            {
                // A folder opens only through the shell; a folder that doesn't exist (yet) fails.
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Globals.GetDefaultLutFolder(MainCommands.filter_user)) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    log.Exception(ex);
                }
            }
        }	
        
        /// <summary>
        /// When the settings dialog returns a positive result, a loaded image takes the new
        /// metadata, original date and JPEG quality settings. m_bAllowedAddSubfolder then follows
        /// the subfolder setting for the next folder fill. A result of 0 or less changes nothing.
        /// </summary>
        private void handleEditSettings()
		{
			Photooptimizer.Dialogs.SettingsDialog dlg = new Photooptimizer.Dialogs.SettingsDialog();
            if (dlg.HandleShowModal(m_ActualImageProcessor) > 0)
            {
                if (m_ActualImageProcessor != null)
                {
                    // Defaults when unset are original date 0, metadata 1 and quality 100;
                    // UpdateParams takes them as metadata, original date, quality, so a fresh
                    // setup sends (1, 0, 100).
                    int bOriginal = Instance.LoadInt(Globals.REG_USEORIGINALFILEDATE, 0);
                    int bMetaData = Instance.LoadInt(Globals.REG_STOREMETADATA, 1);
                    int nQuality = Instance.LoadInt(Globals.REG_JPEGQUALITY, 100);

                    m_ActualImageProcessor.UpdateParams(bMetaData, bOriginal, nQuality);

                }
                // Read even without an image; the flag is true only when the setting holds 1,
                // which is its default, so a stored 0 makes it false.
                m_bAllowedAddSubfolder = (Instance.LoadInt(Globals.REG_ADDSUBFOLDER, 1) == 1);
            }
		}

		/// <summary>
		/// The running tool is closed and the window darkened while the toolbar editor is open, and
		/// the user tool row is rebuilt from the stored slots afterwards. An exception is logged,
		/// and the darkening is still removed.
		/// </summary>
		private void handleUserToolsEdit()
		{
			mainToolMenu.closeAllActions(true);
			HandleDarkenEffect(true);
			
			try {
				toolbarEditor dlg = new toolbarEditor();
				dlg.CenterOnParent(this);
				dlg.HandleShowModal();
				updateUserToolControl();
			} catch (Exception ex) {
				log.Exception(ex);
			}
			HandleDarkenEffect(false);
		}

        /// <summary>
        /// The toolbar has as many user tool slots as the toolbar editor; below m_nUserToolMin an
        /// empty slot still gets its button.
        /// </summary>
        private int m_nUserToolMax = 6;
        /// <summary>
        /// With 0, the first slot set to usertoolsnone ends the row; with 2, slots 0 and 1 would
        /// get a button even when empty.
        /// </summary>
        private int m_nUserToolMin = 0;

        /// <summary>
        /// Rebuilds the user tool row from the settings. Slot i reads its value under
        /// REG_BUTTONCOMMAND_PREF followed by i, with GetDefaultUserTool(i, features) as the
        /// default, and the value goes through GetValidMainCommand before it becomes the button's
        /// command. The loop stops at the first empty slot at or above m_nUserToolMin, so later
        /// slots are not shown even when set. For example, stored slots a, none, b with the minimum
        /// 0 show only a.
        /// </summary>
        private void updateUserToolControl()
        {
            // Fill the user tools panel
            Photooptimizer.Interop.classes.PoApp.AppFeatures features = Photooptimizer.Interop.classes.PoApp.Instance.Features;
            UserToolCtrl.ItemsPanel.Children.Clear();
            for (int i = 0; i < m_nUserToolMax; i++)
            {
                var button = new ToolBarMenuItemSmall();
                button.MainCommand = Globals.GetValidMainCommand(LoadInt64(Globals.REG_BUTTONCOMMAND_PREF + i, (long)Globals.GetDefaultUserTool(i, features)));
                // Every button except the first gets a left margin of 2.
                if (i > 0)
                {
                    button.Margin = new Thickness(2, 0, 0, 0);
                }
                if (i >= m_nUserToolMin && button.MainCommand == MainCommands.usertoolsnone)
                {
                    // Do not add 'None' buttons unless stated in the minimum count
                    break;
                }
                UserToolCtrl.ItemsPanel.Children.Add(button);
            }
            // UpdateLayout measures the new buttons first, so anything that reads
            // UserToolCtrlActualWidth after the notification gets the new width.
            UpdateLayout();
            propertyChanged("UserToolCtrlActualWidth");
        }

        #region Settings

        /// <summary>
        /// The main window; the constructor sets it.
        /// </summary>
        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// The typed Load and Store methods pass the name, default or value to PoApp.Instance
        /// unchanged.
        /// </summary>
        public int LoadInt(string sName, int nDefault)
        {
            return PoApp.Instance.LoadInt(sName, nDefault);
        }

        public void StoreInt(string sName, int nValue)
        {
            PoApp.Instance.StoreInt(sName, nValue);
        }

        public long LoadInt64(string sName, long nDefault)
        {
            return PoApp.Instance.LoadInt64(sName, nDefault);
        }

        public void StoreInt64(string sName, long nValue)
        {
            PoApp.Instance.StoreInt64(sName, nValue);
        }

        public string LoadString(string sName, string sDefault)
        {
            return PoApp.Instance.LoadString(sName, sDefault);
        }

        public void StoreString(string sName, string sValue)
        {
            PoApp.Instance.StoreString(sName, sValue);
        }

        /// <summary>
        /// Stored as 1 or 0 and read back with LoadInt(...) != 0; an unset checkbox stores 0.
        /// </summary>
        public void StoreBool(string sName, bool? bValue)
        {
            StoreInt(sName, bValue == true ? 1 : 0);
        }

        #endregion

        
        
        #region Language & Help

        /// <summary>
        /// After the language dialog closes, the current language's FullID is stored and handed to
        /// ainet_SetProductLang. The main menu and the context menu entry are then rebuilt in that
        /// language. These steps run however the dialog was closed, so an unchanged language is
        /// simply stored again.
        /// </summary>
        private void OnChangeLanguage()
		 {
			LanguageDialog dlg = new LanguageDialog("PhotooptimizerCS", "", "");
			dlg.CenterOnParent(this);
			dlg.Header = new HeaderUserControl();
			dlg.HandleShowModal();

			StoreString(Globals.REG_CURRENT_LANGUAGE, AshLangManager.CurrentLanguage.FullID);
            ainet_SetProductLang(AshLangManager.CurrentLanguage.FullID);

            InitMainMenu();
			UpdateContextMenu();
		 } // OnChangeLanguage

        /// <summary>
        /// Builds the main menu in the current language: each entry runs its command through
        /// HandleMainCommands and is enabled like the other menu items of that command.
        /// </summary>
        private void InitMainMenu()
        {
            mainMenu.Items.Clear();
            mainMenu.Items.Add(CreateMainMenu(Lang._("Photooptimizer.MainMenu.File", "File"), MainCommands.openfolder, MainCommands.openfile, MainCommands.store, MainCommands.saveas, MainCommands.print, MainCommands.clear_list, MainCommands.deleteallbackups, MainCommands.exitprogram));
            mainMenu.Items.Add(CreateMainMenu(Lang._("Photooptimizer.MainMenu.View", "View"), MainCommands.refresh, MainCommands.zoom_fit, MainCommands.zoom_fitwidth, MainCommands.zoom_fitheight, MainCommands.scroll_left, MainCommands.scroll_right));
            mainMenu.Items.Add(CreateMainMenu(Lang._("Photooptimizer.MainMenu.Extras", "Extras"), MainCommands.settings, MainCommands.usertoolsedit, MainCommands.effectsfolder, MainCommands.language));
            System.Windows.Controls.MenuItem help = CreateMainMenu(Lang._("Photooptimizer.MainMenu.Help", "Help"), MainCommands.helpcontents, MainCommands.about);
            // Item 17 of the internet module sends a report (see handleDoMainCommand).
            help.Items.Insert(1, CreateMainMenuItem(Lang._("Photooptimizer.MainMenu.SendReport", "Send report..."), (MainCommands)(17ul + Globals.ainetprefix)));
            mainMenu.Items.Add(help);
        }

        /// <summary>
        /// One top-level menu whose items follow the given commands in order, each labelled with
        /// Globals.GetCommandTranslation.
        /// </summary>
        private System.Windows.Controls.MenuItem CreateMainMenu(string sHeader, params MainCommands[] commands)
        {
            System.Windows.Controls.MenuItem menu = new System.Windows.Controls.MenuItem();
            menu.Header = sHeader;
            foreach (MainCommands command in commands)
            {
                menu.Items.Add(CreateMainMenuItem(Globals.GetCommandTranslation(command), command));
            }
            return menu;
        }

        /// <summary>
        /// The click handler captures this item's command, and IsEnabled uses the binding
        /// getBindingFromCommand returns for it.
        /// </summary>
        private System.Windows.Controls.MenuItem CreateMainMenuItem(string sHeader, MainCommands command)
        {
            System.Windows.Controls.MenuItem item = new System.Windows.Controls.MenuItem();
            item.Header = sHeader;
            item.SetBinding(System.Windows.Controls.MenuItem.IsEnabledProperty, getBindingFromCommand(command));
            item.Click += (s, e) => HandleMainCommands(command);
            return item;
        }

        /// <summary>
        /// Writes the Explorer context menu entry in the current language.
        /// </summary>
        private void UpdateContextMenu()
        {
            PoApp.Instance.UpdateContextMenuEntries(Lang._("Photooptimizer.ContextMenu.Caption", "Edit with Photooptimizer"));
        }

        /// <summary>
        /// Opens the help topic in the current language.
        /// </summary>
        public void ShowHelp(string sHelpId)
        {
            PoApp.Instance.ShowHelp(AshLangManager.CurrentLanguage.FullID, sHelpId);
        }

        /// <summary>
        /// Name and version come from the running assembly and replace %NAME% and %VERSION%;
        /// Version.ToString gives major, minor, build and revision.
        /// </summary>
        private void HandleShowAboutDialog()
        {
            System.Reflection.AssemblyName name = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            string txt = Lang._("Photooptimizer.About.Message", "%NAME%\nVersion %VERSION%").Replace("%NAME%", name.Name).Replace("%VERSION%", name.Version.ToString());
            new POMessagebox(Lang._("Photooptimizer.About.Caption", "About"), txt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
        }
        
        #endregion
        
        #region Some Actions		

		/// <summary>
		/// Saves the shown image under a name the user picks, then shows the new file. The dialog
		/// starts in the last Save As folder while it exists, else in the image's folder. The
		/// proposed name keeps its extension when saving supports it and otherwise gets the
		/// preferred save extension. After a write the processor is disposed and the new file
		/// loaded quietly; a save error or a read-only target shows the cannot-save message.
		/// </summary>
		private void HandleSaveAs()
		{
			bool bCanSave = false;
			string fileExt = "";
			
			if (Pathes.HasFileExtension(m_SelectedImageUri))
			{
				fileExt = Pathes.GetFileExtension(m_SelectedImageUri);
				// bCanSave stays false for an image without an extension or with one that saving
				// does not support.
				bCanSave = PoApp.Instance.IsSaveSupportedOnFileExtension(fileExt);
			}
			// fileExt becomes the preferred save extension for the current one, which may be
			// empty; it then sets the filter, the default extension and, when needed, the proposed
			// name.
			fileExt = PoApp.Instance.GetPreferredFileExtensionSave(fileExt);
			
			System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
			saveDlg.Filter = PoApp.Instance.GetSupportedFileExtensionsSave(fileExt);
			saveDlg.FilterIndex = 0;
			
			Uri startingUri = m_SelectedImageUri;
			if (Pathes.HasParentFolder(startingUri)) {
				startingUri = Pathes.GetParentFolderUri(startingUri);
			}
			

			// A stored last folder wins over the image's folder, but only while that folder still
			// exists.
			string sLastSaveAsDir = LoadString(Globals.REG_LAST_SAVEAS_DIRECTORY, string.Empty);
			if (!string.IsNullOrEmpty(sLastSaveAsDir)) {
				Uri newStartingUri = new Uri(sLastSaveAsDir);
				
				if (Peru.System.FolderExists(newStartingUri)) {
					startingUri = newStartingUri;
				}
			}

			saveDlg.InitialDirectory = Pathes.UriToNativePath(startingUri);
			if (Pathes.HasFilename(m_SelectedImageUri))
			{
				// With a supported extension the file name is kept as it is; otherwise the name
				// without its extension is followed by fileExt.
				if (bCanSave) {
					saveDlg.FileName = Pathes.GetFilename(m_SelectedImageUri);
				} else {
					// add correct file ext
                    saveDlg.FileName = Pathes.GetFileNameWithoutExtension(m_SelectedImageUri) + fileExt;
				}
			}
			
			saveDlg.DefaultExt = fileExt;

            Uri createdUri = null;

			// File watchers are paused so writing the copy is not picked up as an outside change.
			// They are re-enabled on every path; only a created file is added to the list.
			DisableFileWatchers();
			if(saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
                // If the dialog is closed with OK but no image is loaded, the watchers are only
                // turned back on.
                if (m_ActualImageProcessor == null)
                {
                    EnableFileWatchersByCreatedUri(null);
                    return;
                }
                createdUri = Pathes.NativePathToUri(saveDlg.FileName);
                // The chosen folder is remembered for the next Save As before the write, so it is
                // kept even when the write fails.
                StoreString(Globals.REG_LAST_SAVEAS_DIRECTORY, createdUri.ParentFolderURI.ToString());
                bool readOnly = PoApp.Instance.IsFileOnReadOnlyMedium(createdUri);
				if (!readOnly)
                {
                    int saveResult = 0;
                    // saveResult stays 0 on success; any other value is handled like a read-only
                    // target below.
                    m_ActualImageProcessor.SaveAs(createdUri, ref saveResult);
					// delete image processor to release the file
					// the image processor will be restored in reloadActualImageObjectByUri
					deleteActualImageObject(true);
                    // bQuiet is true, so a load problem with the new file shows no message.
                    reloadActualImageObjectByUri(createdUri, true);
                    if (saveResult != 0)
                    {
                        readOnly = true;
                    }
                    else
                    {
                        // make to parent folder the current non-safe browse folder
                        string newImageLocation = System.IO.Path.GetFullPath(saveDlg.FileName);
                        // setCurrentFolderUri selects that folder in the tree, which refills the
                        // list through onTreenodeSelected.
                        setCurrentFolderUri(Pathes.NativePathToUri(newImageLocation));
                    }
				}

                if (readOnly)
                {
                    string errtxt = Lang._("Photooptimizer.Mainwindow.SaveAsReadOnly.text", "The file '%NAME%' cannot be saved because it is on a read-only medium. \n\nPlease save to another location.");
                    errtxt = errtxt.Replace("%NAME%", createdUri.Filename);
                    string caption = Lang._("Photooptimizer.Mainwindow.SaveAsReadOnly.title", "Cannot save");
                    // Clearing createdUri keeps a file that was not written out of the list.
                    createdUri = null;
                    new POMessagebox(caption, errtxt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
                }
			}
			EnableFileWatchersByCreatedUri(createdUri);
		}

		/// <summary>
		/// Stops the list's file watchers while the program itself writes a file.
		/// </summary>
		private void DisableFileWatchers()
		{
			if (m_fileListBox != null)
			{
				m_fileListBox.DisableWatchers();
			}
		}

		/// <summary>
		/// Starts the watchers again and adds the file written meanwhile to the list when it lies in
		/// a listed folder. A null uri only starts the watchers.
		/// </summary>
		private void EnableFileWatchersByCreatedUri(Uri createdUri)
		{
			if (m_fileListBox != null)
			{
				m_fileListBox.EnableWatchers();
				m_fileListBox.HandleFileCreated(createdUri);
			}
		}

		/// <summary>
		/// Starts the watchers again and reloads the thumbnail of the file changed meanwhile.
		/// </summary>
		private void EnableFileWatchersByChangedUri(Uri changedUri)
		{
			if (m_fileListBox != null)
			{
				m_fileListBox.EnableWatchers();
				m_fileListBox.HandleFileChanged(changedUri);
			}
		}

		/// <summary>
		/// The folder dialog starts at the tree's selected folder, if there is one; Cancel leaves
		/// everything unchanged.
		/// </summary>
		private void HandleBrowseActiveFolder()
		{
			System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
			Uri folder = m_FolderTreeControl.GetSelectedFolder();
			if (folder != null)
			{
				folderDlg.SelectedPath = Pathes.UriToNativePath(folder);
			}
			if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Selecting the folder in the tree fills the list through onTreenodeSelected.
				m_FolderTreeControl.SelectFolder(Pathes.NativePathToUri(folderDlg.SelectedPath));
			}
		}

		/// <summary>
		/// The list then holds just the opened files; the first one is selected and loaded.
		/// </summary>
		private void HandleBrowseFile()
		{
			if (m_fileListBox == null) { return; }
			System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
			// The filter comes from the supported load extensions, and several files can be picked
			// at once.
			openDlg.Filter = GetSupportedFileExtensionsLoad();
			openDlg.Multiselect = true;
			Uri folder = m_FolderTreeControl.GetSelectedFolder();
			if (folder != null)
			{
				openDlg.InitialDirectory = Pathes.UriToNativePath(folder);
			}
			if (openDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				List<Uri> files = new List<Uri>();
				foreach (string sFile in openDlg.FileNames)
				{
					files.Add(Pathes.NativePathToUri(sFile));
				}
				// A running folder fill is stopped before the list is emptied, so its entries do
				// not mix with the opened files.
				m_fileListBox.BreakLoading();
				((IFileListBox)m_fileListBox).ClearFileList();
				m_fileListBox.AddFiles(files);
			}
		}

        /// <summary>
        /// Saves the edited image over its own file. Returns false when no image is loaded or the
        /// save failed, which is shown with the Save As message. With bReloadImage the saved file
        /// is loaded again, as Save As does; callers that load another image next pass false.
        /// </summary>
        private bool handleSaveChanges(bool bReloadImage)
        {
            if (m_ActualImageProcessor == null)
            {
                return false;
            }
            // The uri is copied first because deleteActualImageObject(true) below clears
            // m_SelectedImageUri.
            Uri savedUri = m_SelectedImageUri;
            int saveResult = 0;
            // File watchers are paused so our own write is not taken as an outside change.
            DisableFileWatchers();
            // A read-only medium skips the write; it and a nonzero saveResult both count as
            // failure.
            bool readOnly = PoApp.Instance.IsFileOnReadOnlyMedium(savedUri);
            if (!readOnly)
            {
                m_ActualImageProcessor.saveChanges(ref saveResult);
            }
            bool bSaved = (!readOnly && saveResult == 0);
            if (bSaved && bReloadImage)
            {
                // delete image processor to release the file, then load the saved file again
                deleteActualImageObject(true);
                reloadActualImageObjectByUri(savedUri, true);
            }
            // The watchers are turned back on in both outcomes, before any failure message is
            // shown.
            EnableFileWatchersByChangedUri(savedUri);
            if (!bSaved)
            {
                string errtxt = Lang._("Photooptimizer.Mainwindow.SaveAsReadOnly.text", "The file '%NAME%' cannot be saved because it is on a read-only medium. \n\nPlease save to another location.");
                errtxt = errtxt.Replace("%NAME%", savedUri.Filename);
                new POMessagebox(Lang._("Photooptimizer.Mainwindow.SaveAsReadOnly.title", "Cannot save"), errtxt, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
                return false;
            }
            // Enabled states are updated only after a successful save, since a failure returns in
            // the branch above.
            HandleUpdateEnable();
            return true;
        }

		private void HandleSaveAsWallpaper()
		{
            UploadWizardRunner.doBackgroundExport(this, this);
        }

        /// <summary>
        /// nMode is handed to the processor, and its result 0 means success; without a loaded
        /// image, false is returned.
        /// </summary>
        public bool ExportImageAsWallpaper(int nMode)
        {
            if (m_ActualImageProcessor == null) { return false; }
            return (m_ActualImageProcessor.exportImageAsWallpaper(nMode) == 0);
        }

        /// <summary>
        /// Each UpdateLiveAction method returns -1 when no image is loaded and otherwise the
        /// processor's own result for the call.
        /// </summary>
        public int UpdateLiveAction_3i_1b(int nParamCount, int nValue1, int nValue2, int nValue3, bool bValue1)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_3i_1b(nParamCount, nValue1, nValue2, nValue3, bValue1);
        }

        public int UpdateLiveAction_2i_1b(int nParamCount, int nValue1, int nValue2, bool bValue1)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_2i_1b(nParamCount, nValue1, nValue2, bValue1);
        }

        public int UpdateLiveAction_1i_1s(int nValue1, string sValue1)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_1i_1s(nValue1, sValue1);
        }

        public int UpdateLiveAction_5i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_5i(nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5);
        }

        public int UpdateLiveAction_6i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_6i(nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6);
        }

        public int UpdateLiveAction_8i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6, int nValue7, int nValue8)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_8i(nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6, nValue7, nValue8);
        }

        /// <summary>
        /// The count 3 is fixed, matching the three doubles passed on.
        /// </summary>
        public int UpdateLiveAction_3f(double f1, double f2, double f3)
        {
            if (m_ActualImageProcessor == null) return -1;
            return m_ActualImageProcessor.UpdateLiveAction_3f(3, f1, f2, f3);
        }

        /// <summary>
        /// Each editor exists only between its tool's start and end handlers: the end handler
        /// resets it and sets the field back to null, and a start reuses an editor that is still
        /// set.
        /// </summary>
        private CBleachingImageEditor m_BleachingEditor;
        private CRemoveSpotImageEditor m_RemoveSpotEditor;
        private CCloneAreaImageEditor m_CloneAreaEditor;

        /// <summary>
        /// Starts the bleaching tool: the editor takes over the scroll viewer's input and the
        /// view's output, and the tool menu item's panel is started with the parameter info for the
        /// command. A CircleActionPanel found there is handed to the editor. Without a loaded image
        /// nothing changes, and the tool ends through onEndBleachingAction.
        /// </summary>
        private void handleStartBleachingAction(MainCommands command)
		{
			HandleGCCollect();
			if (m_ActualImageProcessor == null) { return; }
			
			if (m_BleachingEditor == null)
			{
				m_BleachingEditor = new CBleachingImageEditor(mainView, mainView);
			}
			mainScrollViewer.inputEventListener = m_BleachingEditor;
			mainView.outputEventListener = m_BleachingEditor;
			mainView.InvalidateVisual();
			// The parameter info object is disposed when the block ends, so it is used only while
			// the panel is set up.
			using (var paramInfo = m_ActualImageProcessor.getLiveActionParamInfos((ulong)command))
			{
				var item = mainToolMenu.getItem(command);
				item.startPanelHandler(command, paramInfo, m_BleachingEditor);
				// A null panel passes the cast and only skips Init; a panel of another type makes
				// the cast throw.
				ToolMenuPanels.CircleActionPanel panel = (ToolMenuPanels.CircleActionPanel)item.getSubMenuPanel();
				if (panel != null)
				{
					m_BleachingEditor.Init(panel);
				}
			}
		}

		/// <summary>
		/// Dispatcher.Invoke runs the end on the window's thread and returns only after it has
		/// finished; bUpdateImages defaults to true.
		/// </summary>
		public void onEndBleachingAction(bool bBreak, bool bUpdateImages = true)
		{
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
				handleBleachingEndAction(bBreak, bUpdateImages);
			}));
		}

		/// <summary>
		/// Ends the bleaching tool with the window darkened: EndInit gets bBreak, the editor is
		/// reset and dropped, the default listeners come back and the view is rebuilt. An exception
		/// from the editor is logged, and the darkening is still removed. Only an end without
		/// bBreak leaves bleaching_tooth checked and records it in m_lastActionCommand.
		/// </summary>
		public void handleBleachingEndAction(bool bBreak, bool bUpdateImages)
		{
			HandleDarkenEffect(true);
			
			try {
				if (m_BleachingEditor != null)
				{
					m_BleachingEditor.EndInit(bBreak);
					m_BleachingEditor.Reset();
					m_BleachingEditor = null;
				}
			} catch (Exception ex) {
				log.Exception(ex);
			}
			HandleDarkenEffect(false);
			
			// The mode is cleared first and set again below when the tool ended without bBreak.
			HandleCheckMode(MainCommands.none);
			mainScrollViewer.inputEventListener = mainView;
			mainView.outputEventListener = null;
			mainView.InvalidateVisual();

			// bSizeChanged true asks updateImages for the full rebuild.
			if (bUpdateImages) { updateImages(true, true, true); }
			if (!bBreak) {
				HandleCheckMode(MainCommands.bleaching_tooth);
				m_lastActionCommand = MainCommands.bleaching_tooth;
			}
		}



        /// <summary>
        /// Same flow as handleStartBleachingAction for the remove spot tool, except that the null
        /// check comes before the collection; the tool ends through onEndRemoveSpotAction.
        /// </summary>
        private void handleStartRemoveSpotAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null) { return; }
            HandleGCCollect();
            if (m_RemoveSpotEditor == null)
            {
                m_RemoveSpotEditor = new CRemoveSpotImageEditor(mainView, mainView);
            }
            mainScrollViewer.inputEventListener = m_RemoveSpotEditor;
            mainView.outputEventListener = m_RemoveSpotEditor;
            mainView.InvalidateVisual();
            using (var paramInfo = m_ActualImageProcessor.getLiveActionParamInfos((ulong)command))
            {
                var item = mainToolMenu.getItem(command);
                item.startPanelHandler(command, paramInfo, m_RemoveSpotEditor);
                CircleActionPanel panel = (CircleActionPanel)item.getSubMenuPanel();
                if (panel != null)
                {
                    m_RemoveSpotEditor.Init(panel);
                }
            }
        }

        /// <summary>
        /// Runs the end handler on the window's thread and waits for it.
        /// </summary>
        public void onEndRemoveSpotAction(bool bBreak, bool bUpdateImages = true)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                handleRemoveSpotEndAction(bBreak, bUpdateImages);
            }));
        }

        /// <summary>
        /// Same steps as handleBleachingEndAction for the remove spot tool; an end without bBreak
        /// keeps removespot checked and records it as the last action.
        /// </summary>
        public void handleRemoveSpotEndAction(bool bBreak, bool bUpdateImages)
        {
            HandleDarkenEffect(true);
            if (m_RemoveSpotEditor != null)
            {
                m_RemoveSpotEditor.EndInit(bBreak);
                m_RemoveSpotEditor.Reset();
                m_RemoveSpotEditor = null;
            }
            HandleDarkenEffect(false);

            HandleCheckMode(MainCommands.none);
            // The default listeners set in InitPictureViewers come back.
            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener = null;
            mainView.InvalidateVisual();

            if (bUpdateImages) { updateImages(true, true, true); }
            if (!bBreak) {
                HandleCheckMode(MainCommands.removespot);
                m_lastActionCommand = MainCommands.removespot;
            }
        }

        /// <summary>
        /// Same flow as handleStartRemoveSpotAction for the clone area tool; the tool ends through
        /// onEndCloneAreaAction.
        /// </summary>
        private void handleStartCloneAreaAction(MainCommands command)
        {
            if (m_ActualImageProcessor == null) { return; }
            HandleGCCollect();

            if (m_CloneAreaEditor == null)
            {
                m_CloneAreaEditor = new CCloneAreaImageEditor(mainView, mainView);
            }
            mainScrollViewer.inputEventListener = m_CloneAreaEditor;
            mainView.outputEventListener = m_CloneAreaEditor;
            mainView.InvalidateVisual();
            using (var paramInfo = m_ActualImageProcessor.getLiveActionParamInfos((ulong)command))
            {
                var item = mainToolMenu.getItem(command);
                item.startPanelHandler(command, paramInfo, m_CloneAreaEditor);
                CircleActionPanel panel = (CircleActionPanel)item.getSubMenuPanel();
                if (panel != null)
                {
                    m_CloneAreaEditor.Init(panel);
                }
            }
        }

        /// <summary>
        /// Runs the end handler on the window's thread and waits for it.
        /// </summary>
        public void onEndCloneAreaAction(bool bBreak, bool bUpdateImages = true)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                handleCloneAreaEndAction(bBreak, bUpdateImages);
            }));
        }

        /// <summary>
        /// Ends the clone area tool like handleRemoveSpotEndAction; without bBreak, clonearea stays
        /// checked and is recorded as the last action.
        /// </summary>
        public void handleCloneAreaEndAction(bool bBreak, bool bUpdateImages)
        {
            HandleDarkenEffect(true);
            if (m_CloneAreaEditor != null)
            {
                m_CloneAreaEditor.EndInit(bBreak);
                m_CloneAreaEditor.Reset();
                m_CloneAreaEditor = null;
            }
            HandleDarkenEffect(false);

            HandleCheckMode(MainCommands.none);
            mainScrollViewer.inputEventListener = mainView;
            mainView.outputEventListener = null;
            mainView.InvalidateVisual();

            if (bUpdateImages) { updateImages(true, true, true); }
            if (!bBreak) {
                HandleCheckMode(MainCommands.clonearea);
                m_lastActionCommand = MainCommands.clonearea;
            }
        }

        #endregion

	}
}
