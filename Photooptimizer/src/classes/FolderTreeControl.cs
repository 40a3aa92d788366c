using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using Peru;
using Uri = Peru.Uri;

using Photooptimizer.Interop.classes;
using Photooptimizer.classes.utils;
using Photooptimizer.classes;

namespace Photooptimizer.classes {
    public class TreeViewItemTemplateSelector : DataTemplateSelector
    {
        public TreeViewItemTemplateSelector()
        {
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = (FrameworkElement)container;

            // The placeholder class derives from TreeViewItemEx, so it must be tested first;
            // otherwise it would get the normal data template.
            if (item is TreeViewItemLoading)
                return (DataTemplate)element.FindResource("loadingTemplate");
            if (item is TreeViewItemEx)
                return (DataTemplate)element.FindResource("dataTemplate");
            return base.SelectTemplate(item, container);
        }
    }


    /// <summary>
    /// Placeholder child with no uri or icon. It makes a node expandable before its real children
    /// are loaded, and it is never reported as a selection.
    /// </summary>
    public class TreeViewItemLoading : TreeViewItemEx {
        public TreeViewItemLoading() : base(null,null, "") {}
    }

    public class FolderTreeControl : IFolderTreeControl, ITreeviewActionHandler
	{
        private static readonly ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        private myTreeview m_TreeView;
		
        private ObservableCollection<TreeViewItemEx> rootItems;
        
        public FolderTreeControl(myTreeview TreeView) {

            m_TreeView = TreeView;
            m_TreeView.DataContext = this;   //connect data context of Folder Tree COntrol to the TreeView?
            // The last argument is true, so a selection is still reported when an inner handler
            // has already marked the event handled.
            m_TreeView.TreeView.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(TreeItemSelected), true);

        }

        public ObservableCollection<TreeViewItemEx> RootItems
        {
            get
            {
                // Roots are filled on first access, so binding to RootItems is enough to populate
                // the tree.
                if (rootItems == null)
                {
                    InitRootItems();
                }
                return rootItems;
            }
        }
		
		protected void InitRootItems()	{
			
            if (rootItems == null) {
                rootItems = new ObservableCollection<TreeViewItemEx>();
            }
			
			// Appends without clearing, so a second call on a filled collection would add the
			// roots again.
			InitRootEntries();
		}

        private void TreeItemSelected(object sender, RoutedEventArgs e)
        {

            TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;  //get the tree view item.
            if (treeViewItem == null)  //not found? should not really happen.
                return;
            // Selecting the loading placeholder must not reach the main window, because it carries
            // no uri.
            if (treeViewItem.Header is TreeViewItemLoading)  //is a fake item that is inserted for expandability?
                return;
            TreeViewItemEx ItemEx = treeViewItem.Header as TreeViewItemEx; //get the custom tree view item from the treeviewitem
            if (ItemEx == null)  //not found? return
                return;

            MainWindow.Instance.onTreenodeSelected(ItemEx); //inform the main what was selected.

 		}



        /// <summary>
		/// Get folder selected at treeview
		/// </summary>
		/// <returns></returns>
		private Uri GetSelectedFolderURI( bool bAllowVirtual )
		{
            Photooptimizer.classes.TreeViewItemEx SelectedItem = (TreeViewItemEx)m_TreeView.TreeView.SelectedItem;
			
			Uri uri = null;
			
			if ( SelectedItem != null ) {
                uri = SelectedItem.uri;
            }
			
			// A virtual item is any item whose uri is not file-scheme. Such items give null unless
			// bAllowVirtual is set.
			if ( ( uri != null ) && ( ! bAllowVirtual ) ) {
                if (!Photooptimizer.classes.utils.common.uriHasScheme(uri, "file"))
                    uri = null;
            }
			
			return uri;			
		}
		
		private bool	IsSelectedFolderURI( Uri uri )	{
            Photooptimizer.classes.TreeViewItemEx SelectedItem =  m_TreeView.TreeView.SelectedItem as TreeViewItemEx;
			
			if ( SelectedItem == null ) return false;
			
            if (SelectedItem.uri.Equals(uri)) return true;
			
			return false;
		}

        /// <summary>
		/// Get folder selected at treeview
		/// </summary>
		/// <returns></returns>
		public Uri GetSelectedFolder()
		{
            Photooptimizer.classes.TreeViewItemEx selectedItem = m_TreeView.TreeView.SelectedItem as TreeViewItemEx;   
            if (selectedItem == null)
                return null;
            return selectedItem.uri;
		}

        /// <summary>
        /// selects a folder in the directory tree
        /// </summary>
        /// <param name="uri">uri of the folder to be selected</param>
        /// <returns></returns>
        public bool SelectFolder(Uri uri)
        {
            if (uri == null)   //no uri given?
                return false;
            // A file path is turned into its containing folder, so selecting a file shows its
            // folder.
            if (Peru.System.FileExists(uri) && Pathes.HasParentFolder(uri))
            {
                uri = Pathes.GetParentFolderUri(uri);
            }

            if (!Peru.System.FolderExists(uri))  //not a folder? (should not really happen)
                return false;

            // Tree uris end in '/', and Uri.Equals would treat "C:/x" and "C:/x/" as different and
            // fail to match.
            String s = uri.ToString();  //workaround: make sure there is a / at the end, because some Windows Folder Ids do not contain it, but this will break Nero Scout
            if (!s.EndsWith("/"))  //if its not there, append it.
                uri = new Uri(s + '/');

            if (!common.uriHasScheme(uri, "file")) //only allow file schemes
                return false;

            Uri selecteduri = GetSelectedFolder();  //query the treeview for current selection
            if ((selecteduri != null) && (selecteduri.Equals(uri)))   //already selected? return true.
                return true;

            if (m_TreeView.TreeView.Items.Count == 0)  //no items in treeview? init it!
                InitRootItems();

            // Lays out the tree first so item containers exist for the recursive search.
            m_TreeView.UpdateLayout(); 
            TreeViewItem TreeItem;
            m_TreeView.FindItemWithUri(uri, out TreeItem);  //search the tree item, is done with helper method that recurses thourgh the tree
            if (TreeItem != null) //if found:
            {
                TreeItem.IsSelected = true;  //select the tree folder, this will trigger the onTreenodeSelected() method of the main window.
                m_TreeView.TreeView.UpdateLayout();
                TreeItem.BringIntoView();  //and bring it into view! (the treeview might scroll in that case). 
            }
            // Returns true even when no tree item matched, as long as the uri is an existing
            // file-scheme folder.
            return true;
        }

        /// <summary>
        /// Selects a tree node (function used by virtual folder root item, to select a single entry and all its subentries)
        /// </summary>
        /// <param name="treeNode">the tree node to be selected</param>
        /// <returns></returns>
        public bool SelectTreeNode(TreeViewItemEx treeNode)
        {
            TreeViewItem TreeItem = m_TreeView.FindItem(treeNode);   //search the tree item using a helper function which recurses through the tree.
            if (TreeItem != null)
            {
                TreeItem.IsSelected = true;
                TreeItem.IsExpanded = true;
                m_TreeView.TreeView.UpdateLayout();
                TreeItem.BringIntoView();
            }
            // True only if a container was found for the node.
            return !(TreeItem == null);
        }




		/// <summary>
		/// to be called by to fill with root item entries
		/// </summary>
		private void InitRootEntries()		{

            // A null enumeration leaves rootItems empty. rootItems must already exist, which
            // InitRootItems ensures.
            Peru.Enum roots = FileSystemManager.GetRootURIEnum();  //get the windows root folder contents

			
			if (roots != null)   //ok?
			{
				while (roots.HasMore())  //for each entry...
				{
					Uri RootUri = FileSystemManager.GetNextRootURI(roots);  //get uri of next entry
					if ( RootUri != null )   //ok?
					{
                        // Skips one third-party shell root, matched by this fixed id inside its
                        // uri.
                        if (RootUri.ToString().Contains("2e8002e86b3d0dfc9545a304e611f97089dc"))  {
                            log.Info("nero scout detected in rootitems - ignoring");
                            continue;                            
                        }
						FileObject oFile = FileSystemManager.GetFileObject( RootUri );  //get the file object

						if ( oFile != null ) //get the associated fileobject:
						{
                            rootItems.Add(new TreeViewItemEx(oFile.GetURI(), oFile.GetIconURI(false), oFile.GetName()) );  //and add it as a root item!
						}
					}
				}
			}
		}

		/// <summary>
		/// to be called by IO to refresh the folder structure
		/// </summary>
		/// <returns>0 on success</returns>
		public int Refresh()				
		{
			// store last selection
			Uri LastSelected = GetSelectedFolder();
			
			// Remove all items and fill again

            rootItems.Clear();
			// The previous selection was captured before the clear, since clearing the items drops
			// the selection.
			InitRootEntries();

			// If a folder was selected previously select this again
			
			if ( ( LastSelected != null ) && ( Peru.System.FolderExists( LastSelected ) ) )
				SelectFolder( LastSelected );
			else
			{
				// otherwise select user folder
				Uri startfolder = Peru.System.GetUserFilesFolder( Peru.System.UserFilesFolderTypes.favorites );

                // If the previous folder no longer exists, the favorites folder is used instead.
                SelectFolder(startfolder);
			}


            // Always reports success.
            return 0;
		}
		
	}
}
