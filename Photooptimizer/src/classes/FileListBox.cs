/*
 * Keeps a WPF ListBox of PreviewItem thumbnails in step with files on disk. Background workers
 * load either a list of files or a folder tree, and each found file is inserted on the UI thread
 * under m_ListLock at the position getIndex picks, with fileListDictionary rejecting any URI
 * already listed. Loading stops at m_nPicturesMax items. The shared completion handler reports the
 * item count, shows a notice if the limit was hit and, on success, rebuilds one FileSystemWatcher
 * per folder collected during loading. Watcher events and the public Handle* methods then remove,
 * reload, rename or add items, while the selection snapshot from PrepareBatchProcessing keeps
 * files under processing from being dropped.
 */
using Common.Logging.Classes;
using Photooptimizer.classes.utils;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;
using Peru;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Ash_Lang2.Interop;

namespace Photooptimizer.classes
{
	class FileListBox : IFileListBox
	{
		private ListBox m_ListBox;
		/// <summary>
		/// Bound as the ListBox ItemsSource, so the fill and watcher paths insert and remove
		/// through the ListBox dispatcher rather than from worker threads.
		/// </summary>
		private ObservableCollection<PreviewItem> listBoxItems = new ObservableCollection<PreviewItem>();
		/// <summary>
		/// Maps each listed URI to the Index its item got when created, which is not its current
		/// position. Here only the keys matter, as the guard against listing a file twice.
		/// </summary>
		private Dictionary<Peru.Uri, int> fileListDictionary = new Dictionary<Peru.Uri, int>();
		private BackgroundWorker m_ListFillWorker;
		private BackgroundWorker m_FolderListFillWorker;

		private object m_WatcherLock = new object();
		private object m_ListLock = new object();
		private object m_BatchSelectionLock = new object();
		/// <summary>
		/// Folders found while loading. Watchers are built from this list only after a fill
		/// completes without error, and entries are removed only by ClearFileList.
		/// </summary>
		private List<Peru.Uri> m_aWatchedDirectories = new List<Peru.Uri>();
		private List<FileSystemWatcher> m_aWatchers = new List<FileSystemWatcher>();
		/// <summary>
		/// URIs that were selected when PrepareBatchProcessing ran. Watcher deletes for these are
		/// ignored, and re-creates only refresh the existing item.
		/// </summary>
		private List<Peru.Uri> m_SelectedUrisBeforeBatch = new List<Peru.Uri>();
		/// <summary>
		/// Each fill loop checks this against listBoxItems.Count before every file, sets
		/// m_bMaxReached and cancels its worker once the count is reached.
		/// </summary>
		private Int32 m_nPicturesMax = 1000;
		/// <summary>
		/// 0 selects the vertical wrap style and turns the mouse wheel into horizontal scrolling;
		/// any other value selects the horizontal style.
		/// </summary>
		private int m_nMode = 0;
		private static readonly Common.Logging.Interfaces.ILog log = LogfileManager.Instance.GetCurrentClassLogger();
		/// <summary>
		/// Set by a fill worker and read by the completion handler, which shows the limit notice.
		/// </summary>
		private bool m_bMaxReached = false;
		private Peru.StringComparer numericBasedStringComparer;
		/// <summary>
		/// 0 keeps insertion order; any other value sorts new items with the numeric-aware comparer
		/// in getIndex.
		/// </summary>
		private int m_nSortMethod;

		public FileListBox(ListBox listBox)
		{
			m_ListBox = listBox;
			m_ListBox.PreviewMouseWheel += new MouseWheelEventHandler(m_ListBox_PreviewMouseWheel);
			m_ListBox.ItemsSource = listBoxItems;
			// Defaults to 1, so lists are sorted unless the stored setting is 0.
			m_nSortMethod = MainWindow.Instance.LoadInt(Globals.REG_FILELIST_SORTMETHOD, 1);
			listBoxItems.CollectionChanged += new NotifyCollectionChangedEventHandler(listBoxItems_CollectionChanged);
			// Registered with handledEventsToo set to true, so selection changes still arrive
			// after something else has marked the event handled.
			m_ListBox.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(ListBoxItemSelected), true);
			m_ListBox.AddHandler(ListBoxItem.UnselectedEvent, new RoutedEventHandler(ListBoxItemUnSelected), true);
			try
			{
				// If creation throws, the field stays null. NumericBasedStringComparer then
				// returns 0 for every pair, and getIndex appends every new item at the end.
				numericBasedStringComparer = Peru.StringComparer.CreateStringComparer(Peru.StringComparer.ComparerTypes.NumberCombined);
			}
			catch (Exception ex)
			{
				numericBasedStringComparer = null;
				log.Exception(ex);
			}
		}
		/// <summary>
		/// Each list owns its comparer, so disposing it here leaves other lists' comparers intact.
		/// </summary>
		~FileListBox()
		{
			if(numericBasedStringComparer != null)
			{
				numericBasedStringComparer.Dispose();
			}
		}
		/// <summary>
		/// Forwards changes of listBoxItems to this object's CollectionChanged subscribers, passing
		/// on the collection as sender.
		/// </summary>
		private void listBoxItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if(CollectionChanged != null)
			{
				CollectionChanged(sender, e);
			}
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;
	
		/// <summary>
		/// Detaches each watcher's handlers and stops its events, then swaps in an empty list.
		/// Every watcher handler treats an empty list as the signal to drop incoming events.
		/// </summary>
		public void DisableWatchers()
		{
			lock (m_WatcherLock)
			{
				for (int i = 0; i < m_aWatchers.Count; i++)
				{
				
					FileSystemWatcher w = m_aWatchers[i];
					m_aWatchers[i] = null;
					w.Renamed -= onFileRenamed;
					w.Deleted -= onFileDeleted;
					w.Changed -= onFileChanged;
					w.EnableRaisingEvents = false;
				}
				m_aWatchers = new List<FileSystemWatcher>();
			}
		}

		/// <summary>
		/// Returns early when there is already one watcher per folder. Otherwise it rebuilds all
		/// watchers, calling DisableWatchers under the same lock, which works because Monitor locks
		/// are reentrant.
		/// </summary>
		public void EnableWatchers()
		{
			lock(m_WatcherLock)
			{
				if (m_aWatchers.Count == m_aWatchedDirectories.Count)
				{
					return;
				}
				DisableWatchers();
				for (int i = 0; i < m_aWatchedDirectories.Count; i++)
				{
					FileSystemWatcher fsWatcher = null;
					try
					{
						// A folder that cannot be watched is logged and skipped. The watcher count
						// then stays below the folder count, so the next call rebuilds everything
						// again.
						fsWatcher = new FileSystemWatcher(Pathes.UriToNativePath(m_aWatchedDirectories[i]));
						if (fsWatcher != null)
						{
							fsWatcher.IncludeSubdirectories = false;
							fsWatcher.EnableRaisingEvents = true;
							// FileName covers deletes and renames and LastWrite covers content
							// changes. No Created handler is attached, so new files arrive only
							// through HandleFileCreated or a rename into the list.
							fsWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
							fsWatcher.Renamed += new RenamedEventHandler(onFileRenamed);
							fsWatcher.Deleted += new FileSystemEventHandler(onFileDeleted);
							fsWatcher.Changed += new FileSystemEventHandler(onFileChanged);
							m_aWatchers.Add(fsWatcher);
						}
					}
					catch (Exception ex)
					{
						log.Exception(ex);
						fsWatcher = null;
					}

				}
			}
		}

		/// <summary>
		/// Folders are matched by their string form, so a folder reached twice during one fill is
		/// listed once.
		/// </summary>
		private void CheckAndAddFolderToWatchers(Peru.Uri newFolder)
		{
			lock(m_WatcherLock)
			{
				bool bFound = false;
				foreach(Peru.Uri uri in m_aWatchedDirectories)
				{
					if(uri.ToString().CompareTo(newFolder.ToString()) == 0)
					{
						bFound = true;
						break;
					}
				}
				if(!bFound)
				{
					m_aWatchedDirectories.Add(newFolder);
				}
			}
		}

		/// <summary>
		/// Only 0 chooses the vertical style; every other mode gets the horizontal one.
		/// </summary>
		public void ChangeVisualMode(int nMode)
		{
			m_nMode = nMode;
			if (nMode == 0)
			{
				// Vertical
				m_ListBox.Style = (Style)MainWindow.Instance.loadResource("ListBoxVerticalWrapStyle");
			}
			else
			{
				// Horizontal
				m_ListBox.Style = (Style)MainWindow.Instance.loadResource("ListBoxHorizontalWrapStyle");
			}
		}

		/// <summary>
		/// In mode 0 the wheel scrolls the first ScrollViewer in the list's visual tree one line
		/// left on a positive delta and one line right otherwise. Marking the event handled
		/// suppresses the default scrolling.
		/// </summary>
		private void m_ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (m_nMode != 0)
			{
				return;
			}
			// Make horizontal scrolling
			ListBox _sender = sender as ListBox;
			ScrollViewer sv = GetDescendantByType(_sender, typeof(ScrollViewer)) as ScrollViewer;

			if (e.Delta > 0)
				sv.LineLeft();
			else
				sv.LineRight();
			e.Handled = true;
		}

		/// <summary>
		/// Depth-first search that returns the first element whose runtime type equals the given
		/// type exactly, so subclasses do not match. Templates are applied first, so templated
		/// children exist before they are walked.
		/// </summary>
		public Visual GetDescendantByType(Visual element, Type type)
		{
			if (element == null)
			{
				return null;
			}
			if (element.GetType() == type)
			{
				return element;
			}
			Visual foundElement = null;
			if (element is FrameworkElement)
			{
				(element as FrameworkElement).ApplyTemplate();
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
			{
				Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
				foundElement = GetDescendantByType(visual, type);
				if (foundElement != null)
					break;
			}
			return foundElement;
		}

		/// <summary>
		/// Asks every listed item to recompute its size, for example after the thumbnail size
		/// setting changes.
		/// </summary>
		public void HandleUpdateItemSizes()
		{
			foreach(PreviewItem item in m_ListBox.Items)
			{
				item.RefreshSize();
			}
		}

		/// <summary>
		/// Copies PreviewItem.Selected into ListBox.SelectedItems and raises a Reset through
		/// CollectionChanged. An item that is set to selected and is already in SelectedItems
		/// produces neither an add nor a Reset.
		/// </summary>
		void previewItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("Selected"))
			{
				PreviewItem selectedItem = sender as PreviewItem;
				if(selectedItem.Selected)
				{
					if (!m_ListBox.SelectedItems.Contains(selectedItem))
					{
						m_ListBox.SelectedItems.Add(selectedItem);
						this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
					}
				}
				else
				{
					m_ListBox.SelectedItems.Remove(selectedItem);
					this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				}
			}
		}

		/// <summary>
		/// Setting Selected here triggers previewItem_PropertyChanged, which finds the item already
		/// in SelectedItems and so adds nothing.
		/// </summary>
		private void ListBoxItemSelected(object sender, RoutedEventArgs e)
		{
			// workaround for a problem: when pressing ctrl for selection - thumbnail checkbox is not set ...
			ListBoxItem originalItem = e.OriginalSource as ListBoxItem;
			if(originalItem != null)
			{
				PreviewItem item = originalItem.Content as PreviewItem;
				if (item != null)
				{
					item.Selected = true;
				}
			}
		}

		private void ListBoxItemUnSelected(object sender, RoutedEventArgs e)
		{
			ListBoxItem originalItem = e.OriginalSource as ListBoxItem;
			if (originalItem  != null)
			{
				PreviewItem item = originalItem.Content as PreviewItem;
				if (item != null)
				{
					item.Selected = false;
				}
			}
		}

		//---------------------------------------------------------------------------------
		// PUBLIC API
		//---------------------------------------------------------------------------------

		public bool AddFiles(List<Peru.Uri> aFiles)
		{
			// Cancels any earlier file worker without waiting for it. Its pending UI-thread
			// inserts check CancellationPending and drop their item. Always returns true.
			if (m_ListFillWorker != null)
			{
				m_ListFillWorker.CancelAsync();
			}
			m_bMaxReached = false;
			MainWindow.Instance.onStartFileListBoxProgressIndicator();
			m_ListFillWorker = new Common.POBackgroundWorker(false);
			m_ListFillWorker.DoWork += new DoWorkEventHandler(FillFileListThread);
			m_ListFillWorker.WorkerSupportsCancellation = true;
			m_ListFillWorker.RunWorkerAsync(aFiles);
			// Both fill workers share this completion handler.
			m_ListFillWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_ListFillWorker_RunWorkerCompleted);
			return true;
		}

		public bool AddFolder(string folderPath, bool bAllowedAddSubfolder)
		{
			// Only a running folder fill is cancelled here; a file-list fill from AddFiles keeps
			// running alongside the new one.
			if (m_FolderListFillWorker != null)
			{
				m_FolderListFillWorker.CancelAsync();
			}
			m_bMaxReached = false;
			MainWindow.Instance.onStartFileListBoxProgressIndicator();
			m_FolderListFillWorker = new Common.POBackgroundWorker(false);
			m_FolderListFillWorker.DoWork += new DoWorkEventHandler(FolderFillFileListThread);
			m_FolderListFillWorker.WorkerSupportsCancellation = true;
			startParams param;
			param.folder = folderPath;
			param.allowedAddSubfolder = bAllowedAddSubfolder;
			m_FolderListFillWorker.RunWorkerAsync(param);
			m_FolderListFillWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_ListFillWorker_RunWorkerCompleted);
			return true;
		}

		public void RemoveSelectedFiles()
		{
			// Copies the selected URIs first, because each removal changes SelectedItems while the
			// loop is running.
			List<Peru.Uri> selectedItemUris = GetSelectedItemUris();
			foreach (Peru.Uri uri in selectedItemUris)
			{
				RemoveFileFromUri(uri);
			}
		}
		/// <summary>
		/// Stops enumerating right after the removal, because continuing over the modified
		/// collection would throw. Afterwards, if nothing is selected and items remain, it selects
		/// the first item.
		/// </summary>
		public void RemoveFileFromUri(Peru.Uri uri)
		{
			foreach (PreviewItem item in listBoxItems)
			{
				if (item.uri.Equals(uri))
				{
					lock (m_ListLock)
					{
						this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
							delegate()
							{
								fileListDictionary.Remove(item.uri);
								listBoxItems.Remove(item);
							}
						)
						);
						break;
					}
				}
			}
			if (GetSelectedItemUris().Count < 1 && listBoxItems.Count > 0)
			{
				SelectItem(0, true);
			}

		}

		/// <summary>
		/// Stops and forgets all watchers first, so events still in flight see an empty watcher
		/// list and are dropped. Then it empties the items and the duplicate guard.
		/// </summary>
		void IFileListBox.ClearFileList()
		{
			try
			{
				lock (m_WatcherLock)
				{
					DisableWatchers();
					m_aWatchedDirectories.Clear();
				}
				lock (m_ListLock)
				{
					listBoxItems.Clear();
				}
				fileListDictionary.Clear();
			}
			catch (Exception ex)
			{
				log.Exception(ex);
			}
		}

		/// <summary>
		/// Runs after either fill worker finishes, including after cancellation. It reports the
		/// final item count to the main window and shows the limit notice if a worker hit
		/// m_nPicturesMax.
		/// </summary>
		private void m_ListFillWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				Int32 nFileCount = 0;
				if (m_ListBox.Items != null)
				{
					nFileCount = m_ListBox.Items.Count;
				}
				MainWindow.Instance.onFileListViewFillCompleted(nFileCount);
				if (m_bMaxReached)
				{
					MaxPicturesReached();
				}
				if (e == null)
				{
					return;
				}
				if (e.Error == null)
				{
					// enable the watchers only when the list has been completely/successfully done
					DisableWatchers();
					// EnableWatchers returns early when the counts already match. Emptying the
					// watcher list first forces a rebuild, so folders added by this fill get
					// watched.
					EnableWatchers();
				}
			}
			catch(Exception ex)
			{
				log.Exception(ex);
			}
		}

		/// <summary>
		/// Dropped when watchers are disabled. Otherwise it looks up the item under the list lock
		/// and removes both the item and its guard entry on the UI thread.
		/// </summary>
		private void onFileDeleted(object sender, FileSystemEventArgs e)
		{
            lock(m_WatcherLock)
			{
				if (m_aWatchers.Count == 0)
				{
					return;
				}
			}
            PreviewItem deletedItem = null;
            lock (m_ListLock)
            {
                // The native path is turned into the same URI form the items store, so Equals can
                // match them.
                Peru.Uri deletedUri = Pathes.NativePathToUri(e.FullPath);
                lock (m_BatchSelectionLock)
				{
					foreach (Peru.Uri uri in m_SelectedUrisBeforeBatch)
					{
						if (deletedUri.Equals(uri))
						{
							// ignore all deleted files during batch processing, because we process theses files and 
							// after we process the first, we will be act erorr "DELETE THE FILE?"
							return;
						}
					}
				}
                foreach (PreviewItem item in listBoxItems)
                {
                    if (item.uri.Equals(deletedUri))
                    {
                        deletedItem = item;
                        break;
                    }
                }
            }
            // Removed on the UI thread, which is waited for with the list lock released: a fill
            // insert on the UI thread may be waiting for that lock. The removal takes it there.
            if (deletedItem != null)
            {
                this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        lock (m_ListLock)
                        {
                            fileListDictionary.Remove(deletedItem.uri);
                            listBoxItems.Remove(deletedItem);
                        }
                    }
                ));
            }
        }

		/// <summary>
		/// Returns early while watchers are off. A file that was in the batch snapshot only has its
		/// thumbnail and size refreshed. Any other file is added only if the main window guesses it
		/// can handle it and its parent folder is already watched.
		/// </summary>
		private void handleOnFileCreated(Peru.Uri newUri)
		{
            PreviewItem newItem;

			lock (m_WatcherLock)
			{
				if (m_aWatchers.Count == 0)
				{
					return;
				}
			}
            lock (m_ListLock)
            {
				bool bIsSelectedFile = false;
				lock (m_BatchSelectionLock)
				{
					foreach (Peru.Uri u in m_SelectedUrisBeforeBatch)
					{
						if (u.Equals(newUri))
						{
							bIsSelectedFile = true;
							break;
						}
					}
				}
				// if this is a file we selected before, just update the visuals!
				if (bIsSelectedFile)
				{
					foreach (PreviewItem item in listBoxItems)
					{
						if (item.uri.Equals(newUri))
						{
							item.ReloadThumbnail();
							item.RefreshSize();
							break;
						}
					}
					return;
				}
            }

			// The insert below runs on the UI thread and is waited for with the list lock released:
			// it takes that lock itself, and a fill insert on the UI thread may be waiting for it.
			if (MainWindow.Instance.GuessCanHandleFile(newUri))
			{
				try
				{
					// Files created in folders that were not loaded are ignored.
					Peru.Uri parentFolder = Pathes.NativePathToUri(Pathes.GetParentFolder(newUri));
					bool bFound = false;
					lock (m_WatcherLock)
					{
						foreach (Peru.Uri uri in m_aWatchedDirectories)
						{
							if (uri.ToString().CompareTo(parentFolder.ToString()) == 0)
							{
								bFound = true;
								break;
							}
						}
					}
					if (bFound)
					{
						newItem = new PreviewItem(newUri);
						// Index is read from the count before the UI-thread insert, so it only
						// serves as the duplicate-guard value and not as the final position.
						newItem.Index = listBoxItems.Count();
						newItem.PropertyChanged += new PropertyChangedEventHandler(previewItem_PropertyChanged);
						this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
							delegate()
							{
								lock (m_ListLock)
								{
									Int32 nIndex = getIndex(newItem);
									if (!fileListDictionary.ContainsKey(newItem.uri))
									{
										fileListDictionary.Add(newItem.uri, newItem.Index);
										listBoxItems.Insert(nIndex, newItem);
                                    }
									else
									{
										log.Info("existed uri: " + newItem.uri.ToString());
									}
								}

								bool bAnyItemSelected = false;
								foreach (PreviewItem item in listBoxItems)
								{
									if (item.Selected)
									{
										bAnyItemSelected = true;
										break;
									}
								}

								// Selects the new item only when nothing is selected and it is the
								// sole item, so an empty list gets a first selection.
								if (!bAnyItemSelected)
								{
									if(m_ListBox.Items.Count == 1)
									{
										SelectItem(0, true);
									}
								}
							}
						));
					}
				}
				catch (Exception e)
				{
					log.Exception(e);
				}

			}
        }
		/// <summary>
		/// Null URIs are ignored. Otherwise this is the same path a watcher create would take.
		/// </summary>
		public void HandleFileCreated(Peru.Uri createdUri)
		{
			if (createdUri == null)
			{
				return;
			}
			handleOnFileCreated(createdUri);
		}

		/// <summary>
		/// Reloads the thumbnail of the matching item under the list lock on the calling thread; it
		/// does nothing if no item matches.
		/// </summary>
		public void HandleFileChanged(Peru.Uri changedUri)
		{
			if (changedUri == null)
			{
				return;
			}
            if (MainWindow.Instance.GuessCanHandleFile(changedUri))
            {
                lock (m_ListLock)
                {
                    foreach (PreviewItem item in listBoxItems)
                    {
                        if (item.uri.Equals(changedUri))
                        {
                            item.ReloadThumbnail();
                            break;
                        }
                    }
                }
            }
        }
		/// <summary>
		/// If the old name is listed, the item keeps its place and takes the new URI. If it is not
		/// listed, the new name is handled like a newly created file.
		/// </summary>
		public void HandleFileRenamed(Peru.Uri oldUri, Peru.Uri newUri)
		{
			if(oldUri == null || newUri == null)
			{
				return;
			}
			lock (m_WatcherLock)
			{
				if (m_aWatchers.Count == 0)
				{
					return;
				}
			}
            PreviewItem renamedItem = null;
            lock (m_ListLock)
            {
                foreach (PreviewItem item in listBoxItems)
                {
                    if (item.uri.Equals(oldUri))
                    {
                        renamedItem = item;
                        break;
                    }
                }
            }
            // The rename is applied on the UI thread and Invoke waits for it, with the list lock
            // released: a fill insert on the UI thread may be waiting for that lock.
            if (renamedItem != null)
            {
                this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        // The duplicate guard follows the new name.
                        fileListDictionary.Remove(renamedItem.uri);
                        fileListDictionary[newUri] = renamedItem.Index;
                        renamedItem.uri = newUri;
                    }
                )
                );
            }
			else
			{
				handleOnFileCreated(newUri);
			}
		}

		//---------------------------------------------------------------------------------
		// File watcher events
		//---------------------------------------------------------------------------------

		private void onFileRenamed(object sender, RenamedEventArgs e)
		{
			// Converts both native paths to URIs; the watcher-enabled check happens in
			// HandleFileRenamed.
			Peru.Uri oldUri = Pathes.NativePathToUri(e.OldFullPath);
			Peru.Uri newUri = Pathes.NativePathToUri(e.FullPath);
			HandleFileRenamed(oldUri, newUri);
		}

		private void onFileChanged(object sender, FileSystemEventArgs e)
		{
			lock(m_WatcherLock)
			{
				if (m_aWatchers.Count == 0)
				{
					return;
				}
			}
			HandleFileChanged(Pathes.NativePathToUri(e.FullPath));
		}

		/// <summary>
		/// Linear search by URI over the displayed items; returns -1 when the file is not listed.
		/// </summary>
		public int GetItemIndex(Peru.Uri file)
		{
			for (int i = 0; i < m_ListBox.Items.Count; i++)
			{
				if (((PreviewItem)m_ListBox.Items[i]).uri.Equals(file))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Every item's flag is set, so items not in the list are unselected. Each change reaches
		/// SelectedItems through previewItem_PropertyChanged.
		/// </summary>
		public void SelectItems(List<Peru.Uri> items)
		{
			foreach (PreviewItem item in m_ListBox.Items)
			{
				item.Selected = items.Contains(item.uri);
			}
		}

		/// <summary>
		/// Clearing SelectedIndex first when it already equals nIndex makes the reassignment count
		/// as a real selection change. The selected item is then flagged and scrolled into view.
		/// </summary>
		public void SelectItem(int nIndex, bool bEnsureItemVisible)
		{
			if (m_ListBox.SelectedIndex == nIndex && nIndex >= 0)
			{
				m_ListBox.SelectedIndex = -1;
			}
			m_ListBox.SelectedIndex = nIndex;
			if (m_ListBox.SelectedItem != null)
			{
				PreviewItem selectedItem = m_ListBox.SelectedItem as PreviewItem;
				if (selectedItem != null)
				{
					selectedItem.Selected = true;
				}
				this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
					delegate ()
					{
						m_ListBox.ScrollIntoView(this.m_ListBox.SelectedItem);
					}
				));
			}

		}

		/// <summary>
		/// Returns a new list, so callers may keep it while the selection changes.
		/// </summary>
		public List<Peru.Uri> GetSelectedItemUris()
		{
			List<Peru.Uri> aRet = new List<Peru.Uri>();
			foreach (PreviewItem item in m_ListBox.SelectedItems)
			{
				aRet.Add(item.uri);
			}
			return aRet;
		}

		/// <summary>
		/// Items whose image is not loaded yet are skipped, so the result can be shorter than
		/// GetSelectedCount.
		/// </summary>
		public List<BitmapSource> GetSelectedItemImages()
		{
			List<BitmapSource> aRet = new List<BitmapSource>();
			foreach (PreviewItem item in m_ListBox.SelectedItems)
			{
				if (item != null && item.imageObject != null)
				{
					aRet.Add(item.imageObject);
				}
			}
			return aRet;
		}

		public Int32 GetSelectedCount()
		{
			return m_ListBox.SelectedItems.Count;
		}
		public Int32 GetItemCount()
		{
			return m_ListBox.Items.Count;
		}

		public void SelectAllItems()
		{
			foreach (PreviewItem item in m_ListBox.Items)
			{
				item.Selected = true;
			}
		}

		public void UnSelectAllItems()
		{
			foreach (PreviewItem item in m_ListBox.Items)
			{
				item.Selected = false;
			}
		}

		/// <summary>
		/// Example: flags [F,F,T,T,F] return 1, [T,T,F] returns 0, and all-selected or
		/// none-selected lists return -1.
		/// </summary>
		public int GetBestFitUnselectedItemId()
		{
			if (m_ListBox.Items.Count == 0)
			{
				return -1;
			}
			// When the first item is selected, the first unselected item is the best fit; every item
			// before it is selected, so once the selected items are removed it is at index 0.
			// Otherwise it is the item just before the first selected one, which keeps its index,
			// or -1 when none is selected.
			if (((PreviewItem)m_ListBox.Items[0]).Selected == true)
			{
				return (GetFirstUnselectedItemId() < 0) ? -1 : 0;
			}
			for (int i = 1; i < m_ListBox.Items.Count; i++)
			{
				if (((PreviewItem)m_ListBox.Items[i]).Selected == true)
				{
					return i - 1;
				}
			}
			return -1;

		}
		public int GetFirstUnselectedItemId()
		{
			for (int i = 0; i < m_ListBox.Items.Count; i++)
			{
				if (((PreviewItem)m_ListBox.Items[i]).Selected == false)
				{
					return i;
				}
			}
			return -1;
		}
		public int GetActualItemIndex()
		{
			return m_ListBox.SelectedIndex;
		}

		/// <summary>
		/// Must run before batch processing starts, so that watcher deletes and re-creates of the
		/// files being processed are recognised.
		/// </summary>
		public void PrepareBatchProcessing()
		{
			lock(m_BatchSelectionLock)
			{
				m_SelectedUrisBeforeBatch = GetSelectedItemUris();
			}
		}
		/// <summary>
		/// Clears the snapshot, so later deletes of those files remove their items again.
		/// </summary>
		public void FinalizeBatchProcessing()
		{
			lock(m_BatchSelectionLock)
			{
				m_SelectedUrisBeforeBatch.Clear();
			}
		}

		/// <summary>
		/// Cancels both fill workers without waiting; inserts already queued on the UI thread drop
		/// their item when they see the cancellation.
		/// </summary>
		public void BreakLoading()
		{
			if (m_ListFillWorker != null)
			{
				m_ListFillWorker.CancelAsync();
			}
			if (m_FolderListFillWorker != null)
			{
				m_FolderListFillWorker.CancelAsync();
			}
		}

		/// <summary>
		/// Worker body for AddFiles. For each file it registers the parent folder for watching,
		/// builds the PreviewItem off the UI thread and then inserts it synchronously through the
		/// dispatcher, so the count check sees every earlier insert.
		/// </summary>
		private void FillFileListThread(Object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			List<Peru.Uri> aFiles = (List<Peru.Uri>)e.Argument;
			for (int i = 0; i < aFiles.Count(); i++)
			{
				if (listBoxItems.Count >= m_nPicturesMax)
				{
					m_bMaxReached = true;
					worker.CancelAsync();
					return;
				}
				try
				{
					Peru.Uri parentFolder = Pathes.NativePathToUri(Pathes.GetParentFolder(aFiles[i]));
					CheckAndAddFolderToWatchers(parentFolder);
					PreviewItem item = new PreviewItem(aFiles[i]);
					item.Index = listBoxItems.Count();
					// Checked before dispatching and again inside the UI-thread delegate, because
					// cancellation can arrive in between.
					if (worker.CancellationPending)
					{
						break;
					}
					this.m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
						delegate()
						{
							if(worker.CancellationPending)
							{
								return;
							}
							item.PropertyChanged += new PropertyChangedEventHandler(previewItem_PropertyChanged);
							lock(m_ListLock)
							{
								Int32 nIndex = getIndex(item);
								if (!fileListDictionary.ContainsKey(item.uri))
								{
									fileListDictionary.Add(item.uri, item.Index);
									listBoxItems.Insert(nIndex, item);
								}
								else
								{
									log.Info("existed uri: " + item.uri.ToString());
								}
							}
							// The first item to arrive becomes the selection.
							if (m_ListBox.Items.Count == 1)
							{
								SelectItem(0, true);
							}
						}
					));
				}
				catch(Exception ex)
				{
					log.Exception(ex);
				}
			}
		}
		struct startParams
		{
			public string folder;
			public bool allowedAddSubfolder;
		}
		/// <summary>
		/// Worker body for AddFolder; it unpacks the folder and subfolder flag boxed by AddFolder.
		/// </summary>
		private void FolderFillFileListThread(Object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			startParams param = (startParams)e.Argument;
			AddFilesFromFolder(worker, param.folder, param.allowedAddSubfolder);
		}

		/// <summary>
		/// Walks the folder depth-first on the worker thread, inserting each supported file:-scheme
		/// file through the dispatcher exactly as the file-list fill does. It recurses into
		/// file:-scheme subfolders when allowed, with the limit checked before each folder and each
		/// entry.
		/// </summary>
		private void AddFilesFromFolder(BackgroundWorker w, string folderPath, bool allowedAddSubfolder)
		{
			if (listBoxItems.Count >= m_nPicturesMax)
			{
				m_bMaxReached = true;
				w.CancelAsync();
				return;
			}

			Peru.Uri uriFolderPath = Pathes.NativePathToUri(folderPath);

			// A null, empty or missing folder adds nothing and is not registered for watching.
			if (folderPath == null || folderPath.Length == 0 || !Peru.System.FolderExists(uriFolderPath))
			{
				return;
			}
			using (FileObjectCursor cursor = FileSystemManager.CreateVirtualFolderContentsCursor(uriFolderPath))
			{
				if (cursor == null)
				{
					return;
				}
				// The folder is registered before its contents are read, so it is watched even if
				// it holds no supported files.
				CheckAndAddFolderToWatchers(uriFolderPath);
				try
				{
					while (cursor.Next())
					{
						if (listBoxItems.Count >= m_nPicturesMax)
						{
							m_bMaxReached = true;
							w.CancelAsync();
							return;
						}
						if (cursor.IsFile())
						{
							Peru.Uri fileUri = cursor.GetURI();
							// Only local files that the main window guesses it can open become
							// items.
							if (common.uriHasScheme(fileUri, "file") && MainWindow.Instance.GuessCanHandleFile(fileUri))
							{
								PreviewItem item = new PreviewItem(fileUri);
								item.Index = listBoxItems.Count();
								if (w.CancellationPending)
								{
									return;
								}
								m_ListBox.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
									delegate()
									{
										if (w.CancellationPending)
										{
											return;
										}
										item.PropertyChanged += new PropertyChangedEventHandler(previewItem_PropertyChanged);
										lock (m_ListLock)
										{
											Int32 nIndex = getIndex(item);
											if (!fileListDictionary.ContainsKey(item.uri))
											{
												fileListDictionary.Add(item.uri, item.Index);
												listBoxItems.Insert(nIndex, item);
											}
											else
											{
												log.Info("existed uri: " + item.uri.ToString());
											}
										}
										if (m_ListBox.Items.Count == 1)
										{
											SelectItem(0, true);
										}
									}
								));
							}

						}

						if (cursor.IsFolder() && allowedAddSubfolder)
						{
							Peru.Uri folderUri = cursor.GetURI();
							if (common.uriHasScheme(folderUri, "file"))
							{
								AddFilesFromFolder(w, Pathes.UriToNativePath(folderUri), allowedAddSubfolder);
							}
						}
					}
				}
				catch (Exception e)
				{
					log.Exception(e);
				}
			}
		}

		/// <summary>
		/// Fills the localised message's placeholder with the limit and shows it modally with an OK
		/// button.
		/// </summary>
		private void MaxPicturesReached()
		{
			string strMsg = Lang._("Photooptimizer.FileList.MaxPicture.Message", "The maximum number of %MAXPICTURES% images has been reached.");
			strMsg = strMsg.Replace("%MAXPICTURES%", m_nPicturesMax.ToString());
			POMessagebox dlg = new POMessagebox(Lang._("Photooptimizer.ToolbarEditor.ReachMaxCount.Title", "Maximum reached"), strMsg, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, Globals.HelpIDMaxImages);
			dlg.HandleShowModal();

		}

		/// <summary>
		/// Compares the string forms of two URIs. A null URI or a missing comparer yields 0, which
		/// getIndex treats as equal.
		/// </summary>
		int NumericBasedStringComparer(Peru.Uri uri1, Peru.Uri uri2)
		{
			if (uri1 == null || uri2 == null || numericBasedStringComparer == null)
			{
				return 0;
			}
			return numericBasedStringComparer.CompareStrings(uri1.ToString(), uri2.ToString());
		}

		/// <summary>
		/// Returns the insert position that keeps listBoxItems sorted, placing a new item after any
		/// equal ones. Lists of more than 10 items are first narrowed by a bisection, and a linear
		/// scan then finds the first greater item.
		/// </summary>
		private int getIndex(PreviewItem item)
		{
			// Sort method 0 means insertion order, so every new item is appended and no
			// comparisons are made.
			if(m_nSortMethod == 0)
			{
				// Regardless of the order put the new element to the end of the list
				return listBoxItems.Count;
			}
			// first use heuristic to speed up the process
			if (listBoxItems.Count == 0)
			{
				return 0;
			}
			int found = -1;
			bool exit = false;
			int loIndex = 0;
			int hiIndex = listBoxItems.Count - 1;
			int nMiddle = listBoxItems.Count - 1;
			Peru.Uri compareToUri = item.uri;
			// Example with 100 items and a new item belonging at 30: middle 99 is greater, so it
			// moves to 50, then to 25, which is less. The window becomes 25 to 50, middle moves to
			// 38, which is greater, and the step (38-25)/2=6 is too small. The scan from 25 to 38
			// returns 30.
			if (listBoxItems.Count > 10)
			{
				// only usefull with long lists
				do
				{
					int nCompareResult = NumericBasedStringComparer(listBoxItems[nMiddle].uri, compareToUri);
					if (nCompareResult < 0)
					{
						// A smaller item raises the low bound, and the search restarts from the
						// high bound. When the last item is smaller, both bounds are 99 and the
						// scan returns 100, an append.
						loIndex = nMiddle;
						nMiddle = hiIndex;
						int diff = (nMiddle - loIndex) / 2;
						if (diff > 10)
						{
							nMiddle = nMiddle - diff;
						}
						else
						{
							break;// to heuristic
						}
					}
					if (nCompareResult > 0)
					{
						hiIndex = nMiddle;
						int diff = (nMiddle - loIndex) / 2;
						if (diff > 10)
						{
							nMiddle = nMiddle - diff;
						}
						else
						{
							break;// to heuristic
						}
					}
					if (nCompareResult == 0)
					{
						// An equal item ends the search and the new item goes right after it.
						found = nMiddle = nMiddle + 1;
						exit = true;
					}

				} while (exit == false);
			}

			if (found < 0)
			{
				// The scan covers loIndex to nMiddle; the first item greater than the new one
				// gives the position.
				for (int i = loIndex; i <= nMiddle; i++)
				{
					if (NumericBasedStringComparer(listBoxItems[i].uri, item.uri) > 0)
					{
						found = i;
						break;
					}
				}
			}
			if (found < 0)
			{
				// No greater item in the window, so the item goes just past it; for a list ending
				// before the new item this is Count.
				return nMiddle + 1;
			}
			else
			{
				return found;
			}

		}
	}
}
