/*
 * Prints a list of image URIs in one of two ways. printImagesSystemDialog fills a WIA print object
 * from PoApp with the files, converting those Windows cannot print itself, and disposes it after
 * DoPrint. printImagesOwnDialog opens a modal window with one layout button per entry of
 * m_aLayouts above a DocumentViewer. Each click rebuilds a FixedDocument through createDocument,
 * which splits the files into pages with GroupImagesOnPages and fills one layout control per page
 * with thumbnails. The page size is read once from a PrintDialog's printable area and reused for
 * every layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Ash_Lang2.Interop;
using Photooptimizer.Interop.classes;
using Uri = Peru.Uri;

namespace Photooptimizer.printing.classes
{
    /// <summary>
    /// Prints the selected images, either through the system's photo printing wizard or through
    /// the program's own dialog: a preview of the pages in one of the layouts Image1, Image2,
    /// Image4 or Image16, printed with the print dialog of its document viewer.
    /// </summary>
    public static class PrintController
    {
        // the images a page of each layout holds
        private static readonly int[] m_aLayouts = { 1, 2, 4, 16 };
        /// <summary>
        /// WPF units of 1/96 inch, so 48 is half an inch; createDocument takes it off each side,
        /// e.g. a printable width of 816 leaves a 720 wide layout.
        /// </summary>
        private const double PageMargin = 48;

        public static void printImagesSystemDialog(Window owner, Uri[] files)
        {
            // An empty list returns before any print object is created.
            if (files.Length == 0)
            {
                return;
            }
            // The using block disposes the print object after DoPrint, and also when adding or
            // printing throws.
            using (PO_WIAPRintObject printer = PoApp.Instance.POS_Create_WIAPrinter())
            {
                // Without a print object nothing is printed and no message is shown.
                if (printer == null)
                {
                    return;
                }
                foreach (Uri uri in files)
                {
                    // A file Windows cannot print itself is handed over as a JPEG copy
                    if (PoApp.Instance.GuessWindowsCanPrintFile(uri))
                    {
                        printer.AddImage(uri);
                    }
                    else
                    {
                        int nResult = 0;
                        Uri converted = PoApp.Instance.ConvertAndResizeImage(uri, 0, false, true, true, ref nResult);
                        // A file whose conversion gives null is left out; the other files still
                        // print.
                        if (converted != null)
                        {
                            printer.AddImage(converted);
                        }
                    }
                }
                printer.DoPrint(owner);
            }
        }

        public static void printImagesOwnDialog(Window owner, Uri[] files)
        {
            if (files.Length == 0)
            {
                return;
            }
            PrintDialog printDialog = new PrintDialog();
            Size pageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);

            DocumentViewer viewer = new DocumentViewer();
            StackPanel layoutButtons = new StackPanel();
            layoutButtons.Orientation = Orientation.Horizontal;
            foreach (int nImagesPerPage in m_aLayouts)
            {
                Button button = new Button();
                button.Content = Lang._("Photooptimizer.Print.Layout" + nImagesPerPage, "%COUNT% per page").Replace("%COUNT%", nImagesPerPage.ToString());
                button.Margin = new Thickness(4);
                button.Padding = new Thickness(8, 2, 8, 2);
                // Each iteration of foreach has its own nImagesPerPage, so each button keeps its
                // own count; every click builds a new document and reloads all thumbnails.
                button.Click += (s, e) => viewer.Document = createDocument(files, nImagesPerPage, pageSize);
                layoutButtons.Children.Add(button);
            }
            // The dock is set on the buttons only; the viewer, added last, fills the rest of the
            // DockPanel.
            DockPanel.SetDock(layoutButtons, Dock.Top);
            DockPanel panel = new DockPanel();
            panel.Children.Add(layoutButtons);
            panel.Children.Add(viewer);
            // The first layout, one image per page, is shown before any button is clicked.
            viewer.Document = createDocument(files, m_aLayouts[0], pageSize);

            Window dlg = new Window();
            dlg.Title = Lang._("Photooptimizer.Print.Caption", "Print");
            dlg.Owner = owner;
            dlg.Width = 800;
            dlg.Height = 700;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.Content = panel;
            dlg.ShowDialog();
        }

        /// <summary>
        /// The files in their order, nImagesPerPage to a page; the last page may hold fewer.
        /// </summary>
        public static List<Uri[]> GroupImagesOnPages(Uri[] files, int nImagesPerPage)
        {
            // nImagesPerPage must be above zero, or i never advances; an empty file list gives no
            // pages. Example: 5 files at 2 per page give i = 0, 2, 4 and pages of 2, 2 and 1 file.
            List<Uri[]> aPages = new List<Uri[]>();
            for (int i = 0; i < files.Length; i += nImagesPerPage)
            {
                aPages.Add(files.Skip(i).Take(nImagesPerPage).ToArray());
            }
            return aPages;
        }

        private static FixedDocument createDocument(Uri[] files, int nImagesPerPage, Size pageSize)
        {
            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;
            // the more images a page holds, the smaller they are loaded
            int nMaxSize = 2048 / (int)Math.Sqrt(nImagesPerPage);
            foreach (Uri[] aPageFiles in GroupImagesOnPages(files, nImagesPerPage))
            {
                // Any count other than 1, 2 or 4 gets Image16; the cast gives the conditional
                // chain a common type.
                UserControl layout = (nImagesPerPage == 1) ? new Image1() : (nImagesPerPage == 2) ? new Image2() : (nImagesPerPage == 4) ? (UserControl)new Image4() : new Image16();
                for (int i = 0; i < aPageFiles.Length; i++)
                {
                    int nErrorCode = 0;
                    ((Image)layout.FindName("image" + i)).Source = PoApp.Instance.LoadThumbnail(aPageFiles[i], nMaxSize, ref nErrorCode);
                }
                layout.Width = pageSize.Width - 2 * PageMargin;
                layout.Height = pageSize.Height - 2 * PageMargin;
                FixedPage.SetLeft(layout, PageMargin);
                FixedPage.SetTop(layout, PageMargin);

                FixedPage page = new FixedPage();
                page.Width = pageSize.Width;
                page.Height = pageSize.Height;
                page.Children.Add(layout);
                PageContent content = new PageContent();
                ((IAddChild)content).AddChild(page);
                document.Pages.Add(content);
            }
            return document;
        }
    }
}
