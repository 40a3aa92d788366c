/*
 * Declares the selection contract that FolderTreeControl implements: selecting a folder by URI or
 * by tree node, and reading the selected folder's URI.
 */
using System;
using Peru;
using Uri = Peru.Uri;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    public interface IFolderTreeControl : ITreeviewActionHandler
    {

        bool SelectFolder(Uri uri);
        bool SelectTreeNode(TreeViewItemEx treeNode);

        /// <summary>
        /// FolderTreeControl returns null when no tree item is selected.
        /// </summary>
        Uri GetSelectedFolder();

    }   
}
