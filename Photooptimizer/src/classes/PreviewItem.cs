using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Photooptimizer.classes
{
    /// <summary>
    /// One entry of the file list: the file's uri, its thumbnail and whether it is selected. The
    /// list's item template binds imageObject and Selected.
    /// </summary>
    public class PreviewItem : INotifyPropertyChanged
    {
        private Peru.Uri m_Uri;
        private bool m_bSelected = false;
        private BitmapSource m_Thumbnail;

        /// <summary>
        /// The thumbnail is loaded here, on the thread that fills the list.
        /// </summary>
        public PreviewItem(Peru.Uri uri)
        {
            m_Uri = uri;
            m_Thumbnail = loadThumbnail();
        }

        public Peru.Uri uri
        {
            get { return m_Uri; }
            set
            {
                m_Uri = value;
                notifyPropertyChanged("uri");
            }
        }

        public bool Selected
        {
            get { return m_bSelected; }
            set
            {
                if (m_bSelected == value)
                {
                    return;
                }
                m_bSelected = value;
                notifyPropertyChanged("Selected");
            }
        }

        /// <summary>
        /// Position in the list when the item was added.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Null when the file gave no thumbnail.
        /// </summary>
        public BitmapSource imageObject
        {
            get { return m_Thumbnail; }
        }

        /// <summary>
        /// Loads the thumbnail again from the file, after the file changed on disk.
        /// </summary>
        public void ReloadThumbnail()
        {
            m_Thumbnail = loadThumbnail();
            notifyPropertyChanged("imageObject");
        }

        /// <summary>
        /// Makes the list measure the item again, for example after its picture changed size.
        /// </summary>
        public void RefreshSize()
        {
            notifyPropertyChanged("imageObject");
        }

        private BitmapSource loadThumbnail()
        {
            int nError = 0;
            return MainWindow.Instance.LoadThumbnail(m_Uri, Globals.PreviewThumbnailSize, ref nError);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void notifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
