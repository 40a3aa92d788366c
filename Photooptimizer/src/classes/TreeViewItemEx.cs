/*
 * Represents one folder node of a lazily loaded tree bound to WPF. A node starts without children,
 * and EnsureChildrenLoaded or EnsureChildrenInitialized starts a BackgroundWorker that walks a
 * FileSystemManager cursor and publishes the folder entries as a new child collection. Until that
 * happens, Children returns a one-item list holding a TreeViewItemLoading placeholder. After each
 * load, a FileSystemWatcher on the node's native path is set up on the UI thread, and its rename,
 * create and delete events edit the child list through the dispatcher. _childrenLock guards
 * _children and the worker start, and PropertyChanged tells bindings about replaced lists and
 * renamed entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.IO;
using Photooptimizer.Interop.classes;
using Photooptimizer.classes.utils;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using System.Threading;
using Peru;
using Uri = Peru.Uri;

namespace Photooptimizer.classes
{
    /// <summary>
    /// A node holds its children strongly and its parent only weakly, so a subtree stays alive only
    /// while something above it still references it.
    /// </summary>
    public class TreeViewItemEx : INotifyPropertyChanged
    {
        private static ILog log = LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// The constructor sets this to -1; EnumIndex reads and writes it without further rules.
        /// </summary>
        private int enumIndex;
        private bool bUpdated;
        /// <summary>
        /// Shared by all instances: after n constructions it holds n, and the ids handed out so far
        /// are 0 to n-1.
        /// </summary>
        static int globalId = 0;
        int id;
        /// <summary>
        /// Any argument may be null. A null uri makes the node a leaf, because Children then
        /// returns null and EnsureChildrenLoaded returns at once.
        /// </summary>
        public TreeViewItemEx(Uri _uri, Uri _iconUri, string _name)
        {
            // Each instance takes the next value of a static counter, so ids follow creation
            // order, also for nodes created on several workers at once. The Id setter can
            // overwrite it.
            this.id = Interlocked.Increment(ref TreeViewItemEx.globalId) - 1;
            uri = _uri;
            iconUri = _iconUri;
            Header = _name;
            enumIndex = -1;
            bUpdated = false;
        }

        /// <summary>
        /// When the node is collected, its icon is dropped and each loaded child's parent link is
        /// cleared.
        /// </summary>
        ~TreeViewItemEx()
        {
            _icon = null;

            if (_children != null)
            {
                foreach (TreeViewItemEx child in _children)
                {
                    child._parent = null;
                }
            }
        }

        /// <summary>
        /// Stays null until a load publishes a list, and stays null if that load throws or is
        /// skipped. It is replaced only under _childrenLock.
        /// </summary>
        private ObservableCollection<TreeViewItemEx> _children;
        private object _childrenLock = new object();
        /// <summary>
        /// Non-null while a load is pending. worker_DoWork clears it on every exit path, and
        /// WorkerRunning reports exactly this.
        /// </summary>
        private BackgroundWorker worker;
        private ImageSource _icon;
        /// <summary>
        /// Set up at most once per node, after a load completes. Its events arrive on thread-pool
        /// threads, not on the UI thread.
        /// </summary>
        private FileSystemWatcher watcher;
        /// <summary>
        /// Weak, so a child never keeps its parent alive; Parent turns a collected target into
        /// null.
        /// </summary>
        private WeakReference _parent;
        public bool WorkerRunning { get { return worker != null; } }

        /// <summary>
        /// Returns null both when no parent was ever set and when the parent has since been
        /// collected.
        /// </summary>
        public TreeViewItemEx Parent
        {
            get
            {
                if (_parent == null)
                    return null;
                return (TreeViewItemEx)_parent.Target;
            }
            set
            {
                _parent = new WeakReference(value);
            }
        }

        /// <summary>
        /// Both callers hold _childrenLock and have checked that worker is null, so only one load
        /// per node runs at a time. The handlers are attached before RunWorkerAsync, so completion
        /// cannot be missed.
        /// </summary>
        private void startWorker()
        {
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Turns shellid URIs into file URIs through FileSystemWin32, so child URIs can be compared
        /// with the file URIs built from watcher paths. URIs with any other scheme are returned
        /// unchanged.
        /// </summary>
        private Uri convertUri(Uri uri)
        {
            if (common.uriHasScheme(uri, "shellid"))
            {
                return new FileSystemWin32().ToFileUri(uri);
            }

            return uri;
        }

        /// <summary>
        /// Runs after every load, failed or skipped ones too. The watcher null check means later
        /// loads never attach a second watcher. Dispatcher.Invoke runs the setup on the
        /// application's UI thread.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { 
                    if (watcher == null && this.uri != null)
                    {
                        if (common.uriHasScheme(this.uri, "file") || common.uriHasScheme(this.uri, "shellid"))
                        {
                            Uri _uri = convertUri(this.uri);
 
                            if (_uri != null)
                            {
                                try
                                {
                                    // If mapping the URI or creating the watcher throws, the error
                                    // is logged and the node simply stays unwatched. An empty path
                                    // also leaves it unwatched.
                                    string path = Pathes.UriToNativePath(_uri);

                                    if (!String.IsNullOrWhiteSpace(path))
                                    {
                                        watcher = new FileSystemWatcher(path);
                                        if (watcher != null)
                                        {
                                            // With no subdirectories and only DirectoryName
                                            // changes, events fire just for folders created,
                                            // deleted or renamed directly inside this node's
                                            // folder. This matches the folder-only child list.
                                            watcher.IncludeSubdirectories = false;
                                            watcher.EnableRaisingEvents = true;
                                            watcher.NotifyFilter = NotifyFilters.DirectoryName;
                                            watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                                            watcher.Created += new FileSystemEventHandler(watcher_Created);
                                            watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Exception(ex);
                                }
                            }
                        }
                    }
                }), null);
            }
        }

        /// <summary>
        /// Finds the child whose converted URI equals the old path, then points it at the new path
        /// and name.
        /// </summary>
        void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (e == null || e.FullPath == null)
                return;

            string path = e.FullPath;
            // Each path gets a trailing backslash before it is turned into a URI for the
            // comparison with child URIs, so C:\a\b becomes C:\a\b\.
            if (!path.EndsWith("\\"))
                path = path + "\\";

            string oldPath = e.OldFullPath;
            if (!oldPath.EndsWith("\\"))
                oldPath = oldPath + "\\";

            Uri oldUri = Pathes.NativePathToUri(oldPath);
            Uri newUri = Pathes.NativePathToUri(path);

            if (oldUri == null || newUri == null)
                return;

            // The display name is the text after the last backslash of the unpadded path, so
            // C:\a\new gives "new".
            string newFilename = e.FullPath.Substring(e.FullPath.LastIndexOf("\\") + 1);

            Action del = null;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_childrenLock, ref lockTaken);

                // A node whose children failed to load or were skipped has no list to update.
                if (this._children == null)
                    return;

                for (int i = 0; i < this._children.Count; i++)
                {
                    // Each child URI is converted first, so a shellid child can still match the
                    // file URI built from the event path.
                    Uri childUri = convertUri(_children[i].uri);
                    if (childUri != null && childUri.Equals(oldUri))
                    {
                        if (del == null)
                        {
                            TreeViewItemEx child = _children[i];
                            del = new Action(() =>
                            {
                                // uri and Header are plain auto-properties, so bindings learn of
                                // the change only through the two explicit notifications below.
                                child.uri = newUri;
                                child.Header = newFilename;

                                child.notifyPropertyChanged("uri");
                                child.notifyPropertyChanged("Header");
                            });
                        }

                        // Only the first match is updated.
                        break;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_childrenLock);
                }
            }

            // The change is applied on the UI thread to the matched child, and waited for with the
            // lock released, since the UI thread takes it to read Children.
            if (del != null)
                Application.Current.Dispatcher.Invoke(del, null);
        }

        /// <summary>
        /// Removes the first child whose converted URI equals the deleted folder's URI.
        /// </summary>
        void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e == null || e.FullPath == null)
                return;

            string path = e.FullPath;
            if (!path.EndsWith("\\"))
                path = path + "\\";

            Uri uri = Pathes.NativePathToUri(path);

            if (uri == null)
                return;

            Action del = null;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_childrenLock, ref lockTaken);

                // A node whose children failed to load or were skipped has no list to update.
                if (this._children == null)
                    return;

                for (int i = 0; i < this._children.Count; i++)
                {
                    Uri childUri = convertUri(_children[i].uri);
                    if (childUri != null && childUri.Equals(uri))
                    {
                        if (del == null)
                        {
                            TreeViewItemEx child = _children[i];
                            // The lambda captures the child instance, not its index. The removal
                            // therefore still hits the right entry if the list changes before the
                            // UI thread runs it.
                            del = new Action(() => { lock (_childrenLock) { _children.Remove(child); } });
                        }

                        break;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_childrenLock);
                }
            }

            // Removed on the UI thread, which is waited for with the lock released, since the UI
            // thread takes it to read Children; the removal takes it there.
            if (del != null)
                Application.Current.Dispatcher.Invoke(del, null);
        }

        /// <summary>
        /// Adds a node for a new folder only when FileSystemManager returns an object for its URI.
        /// The icon URI and the name are worked out on the watcher thread, and the node itself is
        /// built on the UI thread.
        /// </summary>
        void watcher_Created(object sender, FileSystemEventArgs e)
        {
            if (e == null || e.FullPath == null)
                return;

            string path = e.FullPath;
            if (!path.EndsWith("\\"))
                path = path + "\\";

            Uri newUri = Pathes.NativePathToUri(path);

            FileObject fileObject = FileSystemManager.GetFileObject(newUri);

            if (fileObject != null)
            {
                Uri iconUri = fileObject.GetIconURI(false);
                string filename = e.FullPath.Substring(e.FullPath.LastIndexOf("\\") + 1);

                Action del = new Action(() =>
                {
                    // The new node starts unloaded, like any other, and loads its own children
                    // only when asked to.
                    TreeViewItemEx tmpChild = new TreeViewItemEx(newUri, iconUri, filename);
                    tmpChild.Parent = this;

                    lock (_childrenLock)
                    {
                        // The new child is added at the end and is not re-sorted, even for
                        // file locations. A node whose children failed to load or were
                        // skipped has no list to add to.
                        if (_children != null)
                            _children.Add(tmpChild);
                    }
                });

                // Added on the UI thread, which is waited for without holding the lock, since the
                // UI thread takes it to read Children; the insert takes it there.
                Application.Current.Dispatcher.Invoke(del, null);
            }
        }

        /// <summary>
        /// Uses string.CompareTo, which compares with the current culture's rules, so the order
        /// follows the display name as the user's culture sorts it.
        /// </summary>
        static int compareByHeader(TreeViewItemEx a, TreeViewItemEx b)
        {
            return a.Header.CompareTo(b.Header);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It builds the whole child list locally and publishes it
        /// with one Children assignment, so readers never see a half-filled collection.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (uri == null )
            {
                this.worker = null;
                return;
            }

            List<TreeViewItemEx> childItems = new List<TreeViewItemEx>();
            try
            {
                // A node whose URI contains this marker string is not enumerated, so its _children
                // stays null.
                if (this.uri.ToString().Contains("2e8002e86b3d0dfc9545a304e611f97089dc"))
                {
                    // nero scout - wird nicht angezeigt
                    log.Warning("nero scout detected - but should not happen here...");
                    this.worker = null;
                    return;
                }


                var cursor = FileSystemManager.CreateVirtualFolderContentsCursor(uri);
                if (cursor != null)
                {
                    while (cursor.Next())
                    {
                        if (cursor == null)
                            break;
                        
                        // Only entries that are folders and might contain non-virtual items become
                        // nodes; plain files never appear in the tree.
                        if (cursor.IsFolder() && cursor.MightContainNonVirtualItems())
                        {
                            Uri subitemuri = cursor.GetURI();
                            if (subitemuri != null)
                            {
                                if (subitemuri.ToString().Contains("2e8002e86b3d0dfc9545a304e611f97089dc"))
                                {
                                    // nero scout - wird nicht angezeigt
                                    log.Info("nero scout detected in subfolders - ignoring");
                                    continue;
                                }

                            }
                            TreeViewItemEx tmpItem = new TreeViewItemEx(cursor.GetURI(), cursor.GetIconURI(false), cursor.GetName());
                            tmpItem.Parent = this;
                            childItems.Add(tmpItem);
                        }
                    }
                }

                // Only file locations are sorted by Header; other locations keep the order the
                // cursor returned.
                if (common.uriHasScheme(this.uri, "file"))
                    childItems.Sort(compareByHeader);

                ObservableCollection<TreeViewItemEx> loadedChildren = new ObservableCollection<TreeViewItemEx>();
                foreach (TreeViewItemEx t in childItems)
                    loadedChildren.Add(t);

                // The setter takes the lock and raises PropertyChanged on this worker thread.
                this.Children = loadedChildren;

            }
            catch (Exception ex)
            {
                log.Exception(ex);
            }
            // Cleared only after the assignment, so anyone polling WorkerRunning sees the new
            // children before the worker counts as done. If loading threw, _children stays null
            // and a later call can start a fresh load.
            this.worker = null;

        }

        /// <summary>
        /// Blocking variant. It starts a load if one is needed, then polls WorkerRunning every 50
        /// ms until worker_DoWork has finished. On return, _children is set unless the load failed
        /// or was skipped. Unlike EnsureChildrenLoaded it does not check uri; with a null uri,
        /// worker_DoWork simply ends at once.
        /// </summary>
        internal void EnsureChildrenInitialized()
        {
            // This fast path reads without the lock; once a list is published it is never set back
            // to null here.
            if (_children != null) return;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(_childrenLock, ref lockTaken);

                // Checked again under the lock, so two callers racing past the fast path cannot
                // both start a worker.
                if (_children == null && worker == null)
                {
                    startWorker();
                }

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_childrenLock);
                }
            }

            while (this.WorkerRunning == true)
            {
                Thread.Sleep (50);
            }
            return;
        }

        /// <summary>
        /// Non-blocking variant that returns at once. Bindings see the result through the Children
        /// notification raised when the worker publishes the list.
        /// </summary>
        public void EnsureChildrenLoaded()
        {
            if (this.uri == null)
                return;

            bool lockTaken = false;

            try
            {
                Monitor.Enter(_childrenLock, ref lockTaken);

                if (_children == null && worker == null)
                {
                    startWorker();
                }

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_childrenLock);
                }
            }


        }

        /// <summary>
        /// Returns null for a node without a uri, a fresh placeholder list while unloaded, and
        /// otherwise the live collection. The placeholder is built anew on every read, so anything
        /// done to it is lost.
        /// </summary>
        public ObservableCollection<TreeViewItemEx> Children
        {
            get
            { 
                if (this.uri == null)
                    return null;

                bool lockTaken = false;	

                try
                {
                    Monitor.Enter(_childrenLock, ref lockTaken);

                    if (this._children == null)
                    {
                        return new ObservableCollection<TreeViewItemEx>
                        {
                            new TreeViewItemLoading()
                        };
                    }
                    else
                        return this._children;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_childrenLock);	
                    }
                }
            }

            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_childrenLock, ref lockTaken);

                    this._children = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_childrenLock);
                    }
                }

                // Raised outside the lock, on whichever thread assigned the value.
                notifyPropertyChanged("Children");
            }
        }

        public ImageSource Icon
        {
            get
            {
                // Loaded on first read and cached from then on.
                if (_icon == null)
                {
                    PO_ImageObject tmp = PoApp.Instance.LoadIcon(iconUri);
                    // If no icon loads, a 2x2 transparent bitmap is used. Each row of two 1-bit
                    // pixels fits in one byte, hence the stride of 1, and every zero bit selects
                    // palette entry 0, which is transparent.
                    if (tmp != null)
                    {
                        _icon = new ImageProcessorBitmapSource(tmp);
                    }
                    else
                    {
                        // at least something transparent...
                        _icon = BitmapSource.Create(2, 2, 96, 96, PixelFormats.Indexed1,
                            new BitmapPalette(new List<Color> { Colors.Transparent }),
                            new byte[] { 0, 0, 0, 0 }, 1);
                    }
                     
                    // Freezing makes the image read-only, so it can be used from threads other
                    // than the one that created it.
                    _icon.Freeze();
                } 

                return _icon;
            }
        }
        

        public string Header { get; set; }

        public Uri uri { get; set; }

        public Uri iconUri { get; set; }

        /// <summary>
        /// True for file locations. This is the same test worker_DoWork uses to decide whether to
        /// sort children by Header.
        /// </summary>
        public bool SortByText { get { return common.uriHasScheme(this.uri, "file"); } }

        public int EnumIndex
        {
            get
            {
                return this.enumIndex;
            }
            set
            {
                this.enumIndex = value;
            }
        }

        public bool Updated
        {
            get
            {
                return this.bUpdated;
            }
            set
            {
                this.bUpdated = value;
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Notifications for "Children", "uri" and "Header" are raised on the thread that made the
        /// change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises on the calling thread: the UI thread for watcher updates sent through
        /// Dispatcher.Invoke, and a worker thread when worker_DoWork publishes children.
        /// </summary>
        void notifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
