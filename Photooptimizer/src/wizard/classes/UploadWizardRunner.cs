/*
 * Exports images by mail, to a web portal or as the desktop background. doFileUpload sends Mail
 * requests to sendMail; otherwise the user picks a portal through showChoice, and each image is
 * converted to that portal's maximum size, uploaded into the album from getOrCreateAlbum, and its
 * converted copy deleted. sendMail converts the images, copies their file descriptions into
 * unmanaged memory for MAPISendMailW and frees that memory after the call. doBackgroundExport uses
 * showChoice for the mode and hands the index to MainWindow. Failures are written to the class
 * logger and shown in a POMessagebox.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Ash_Lang2.Interop;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using Photooptimizer.classes;
using Photooptimizer.Dialogs;
using Photooptimizer.Interop.classes;
using Uri = Peru.Uri;

namespace Photooptimizer.wizard.classes
{
    /// <summary>
    /// The export wizards: the selected images by e-mail or to a web portal, and the current
    /// image as the desktop background.
    /// </summary>
    public static class UploadWizardRunner
    {
        /// <summary>
        /// One logger is shared by all calls of this static class.
        /// </summary>
        private static ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        public enum UploadType
        {
            Mail,
            /// <summary>
            /// Any type other than Mail leads to the portal choice.
            /// </summary>
            Ashupload
        }

        // largest image edge of the mail attachments
        private const int MailMaxImageSize = 1024;

        public static void doFileUpload(Window owner, IFileListInfoProvider infoProvider, UploadType type, Uri[] uris, string albumName)
        {
            if (type == UploadType.Mail)
            {
                sendMail(owner, uris);
                return;
            }
            // The uploader and portal arrays are parallel: nPortal picks an entry from both, so
            // their orders must match; it is also the order of the buttons in showChoice.
            IUploader[] aUploaders = { new FacebookUploader(), new PicasaUploader() };
            Portal.Portal[] aPortals = { new Portal.Facebook.Facebook(), new Portal.Picasa.Picasa() };
            string[] aNames = Array.ConvertAll(aUploaders, u => u.PortalName);
            int nPortal = showChoice(owner, Lang._("Photooptimizer.Upload.Caption", "Upload images to"), aNames);
            // showChoice gives -1 when the window is closed without a choice.
            if (nPortal < 0)
            {
                return;
            }
            IUploader uploader = aUploaders[nPortal];
            try
            {
                // An exception here or in any upload ends the loop: the images already uploaded
                // stay, the rest are skipped, and only the error message is shown.
                Portal.Album album = uploader.getOrCreateAlbum(aPortals[nPortal], albumName);
                int nUploaded = 0;
                foreach (Uri uri in uris)
                {
                    int nResult = 0;
                    // The portal's MaxImageSize limits the image edge; a null result skips the
                    // image and does not count it.
                    Uri converted = PoApp.Instance.ConvertAndResizeImage(uri, uploader.MaxImageSize, true, true, true, ref nResult);
                    if (converted == null)
                    {
                        continue;
                    }
                    uploader.UploadPhoto(aPortals[nPortal], converted, uri.Filename, "", album.Name);
                    // only the copy made for the upload, never the user's file
                    if (!converted.Equals(uri))
                        File.Delete(Pathes.UriToNativePath(converted));
                    nUploaded++;
                }
                // The count holds only the images that were converted and uploaded, e.g. 5
                // selected with one failed conversion report 4.
                string sMessage = Lang._("Photooptimizer.Upload.Done.Message", "%COUNT% images were uploaded to %PORTAL%.").Replace("%COUNT%", nUploaded.ToString()).Replace("%PORTAL%", uploader.PortalName);
                new POMessagebox(Lang._("Photooptimizer.Upload.Caption", "Upload images to"), sMessage, POMessagebox.MessageImage.Information, POMessagebox.MessageButton.OK, "").HandleShowModal();
            }
            catch (Exception ex)
            {
                log.Exception(ex);
                new POMessagebox(Lang._("Photooptimizer.Error.Caption", "Error detected"), Lang._("Photooptimizer.Upload.Error.Message", "The images could not be uploaded."), POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "").HandleShowModal();
            }
        }

        /// <summary>
        /// The current image becomes the desktop background in the way the user picks.
        /// </summary>
        public static void doBackgroundExport(Window owner, IFileListInfoProvider infoProvider)
        {
            // The index of each mode is what ExportImageAsWallpaper receives: 0 centred, 1 tiled,
            // 2 stretched.
            string[] aModes = { Lang._("Photooptimizer.Wallpaper.Centered", "Centered"), Lang._("Photooptimizer.Wallpaper.Tiled", "Tiled"), Lang._("Photooptimizer.Wallpaper.Stretched", "Stretched") };
            int nMode = showChoice(owner, Lang._("Photooptimizer.Wallpaper.Caption", "Set as desktop background"), aModes);
            // A closed window (-1) does nothing; only a failed export shows the error.
            if (nMode >= 0 && !MainWindow.Instance.ExportImageAsWallpaper(nMode))
            {
                new POMessagebox(Lang._("Photooptimizer.Error.Caption", "Error detected"), Lang._("Photooptimizer.Wallpaper.Error.Message", "The image could not be set as desktop background."), POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "").HandleShowModal();
            }
        }

        /// <summary>
        /// A small modal window with one button per item; the index of the clicked item, -1 when
        /// it is closed.
        /// </summary>
        private static int showChoice(Window owner, string sCaption, string[] aItems)
        {
            // It stays -1 unless a button sets it before closing the window, so closing by the
            // title bar reports no choice.
            int nChoice = -1;
            Window dlg = new Window();
            dlg.Title = sCaption;
            dlg.Owner = owner;
            dlg.SizeToContent = SizeToContent.WidthAndHeight;
            dlg.ResizeMode = ResizeMode.NoResize;
            dlg.ShowInTaskbar = false;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            for (int i = 0; i < aItems.Length; i++)
            {
                // A copy per iteration, because the loop variable i is shared by all the lambdas;
                // without it every button would report aItems.Length.
                int nIndex = i;
                Button button = new Button();
                button.Content = aItems[i];
                button.MinWidth = 200;
                button.Margin = new Thickness(4);
                button.Padding = new Thickness(8, 4, 8, 4);
                button.Click += (s, e) => { nChoice = nIndex; dlg.Close(); };
                panel.Children.Add(button);
            }
            dlg.Content = panel;
            // ShowDialog blocks until the window closes, so nChoice is read after the click
            // handler has run.
            dlg.ShowDialog();
            return nChoice;
        }

        #region Mail

        /// <summary>
        /// Converts the images to JPEG copies of a mail-friendly size and opens a new mail of the
        /// system's mail program with them attached (Simple MAPI).
        /// </summary>
        private static void sendMail(Window owner, Uri[] uris)
        {
            List<MapiFileDesc> aFiles = new List<MapiFileDesc>();
            foreach (Uri uri in uris)
            {
                int nResult = 0;
                Uri converted = PoApp.Instance.ConvertAndResizeImage(uri, MailMaxImageSize, true, true, true, ref nResult);
                if (converted != null)
                {
                    MapiFileDesc file = new MapiFileDesc();
                    // In Simple MAPI, a position of -1 means the attachment is not placed in the
                    // body text.
                    file.position = -1;
                    file.path = Pathes.UriToNativePath(converted);
                    // The attachment keeps the original base name with the converted file's
                    // extension, e.g. beach.png converted to a .jpg file is attached as beach.jpg.
                    file.name = Path.GetFileNameWithoutExtension(uri.Filename) + Path.GetExtension(file.path);
                    aFiles.Add(file);
                }
            }
            // Without any attachment no mail window is opened.
            if (aFiles.Count == 0)
            {
                return;
            }
            int nSize = Marshal.SizeOf(typeof(MapiFileDesc));
            MapiMessage message = new MapiMessage();
            message.subject = Lang._("Photooptimizer.Mail.Subject", "Photos");
            message.fileCount = aFiles.Count;
            // One unmanaged block of nSize bytes per file, filled in order, forms the array of
            // file descriptions MAPI reads.
            message.files = Marshal.AllocHGlobal(nSize * aFiles.Count);
            for (int i = 0; i < aFiles.Count; i++)
            {
                // fDeleteOld is false because the block is freshly allocated and holds no earlier
                // structures to free.
                Marshal.StructureToPtr(aFiles[i], message.files + i * nSize, false);
            }
            // MapiMessage is a class, so it is marshalled as a pointer; MAPI_LOGON_UI allows a
            // logon prompt and MAPI_DIALOG shows the compose window, where the user adds the
            // recipients.
            int nMapiResult = MAPISendMailW(IntPtr.Zero, new WindowInteropHelper(owner).Handle, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            for (int i = 0; i < aFiles.Count; i++)
            {
                // DestroyStructure frees the strings StructureToPtr allocated for each entry; this
                // must happen before FreeHGlobal releases the block that holds their pointers.
                Marshal.DestroyStructure(message.files + i * nSize, typeof(MapiFileDesc));
            }
            Marshal.FreeHGlobal(message.files);
            // 0 sent, 1 cancelled by the user
            if (nMapiResult > 1)
            {
                log.Info("MAPISendMail: " + nMapiResult);
                new POMessagebox(Lang._("Photooptimizer.Error.Caption", "Error detected"), Lang._("Photooptimizer.Mail.Error.Message", "No e-mail program could be opened."), POMessagebox.MessageImage.Error, POMessagebox.MessageButton.OK, "").HandleShowModal();
            }
        }

        /// <summary>
        /// Flag values as defined by Simple MAPI.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        /// <summary>
        /// The field order and types must match the native MapiMessage layout, since the marshaller
        /// copies them in sequence.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// As with MapiMessage, the field order follows the native MapiFileDesc; type is left zero
        /// here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Unicode)]
        private static extern int MAPISendMailW(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        #endregion
    }
}
