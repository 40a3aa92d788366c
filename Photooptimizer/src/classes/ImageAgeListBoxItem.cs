using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Photooptimizer.classes
{
    /// <summary>
    /// One entry of the image age, frame and overlay lists: the colour and effect mode it stands
    /// for, and the picture preview with the effect layer drawn over it. The previews arrive from
    /// a background thread, so their changes are announced to the bindings.
    /// </summary>
    public class ImageAgeListBoxItem : INotifyPropertyChanged
    {
        private BitmapSource m_PreviewImage;
        private BitmapSource m_EffectImage;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ColorMode { get; set; }
        public int EffectMode { get; set; }

        public BitmapSource PreviewImage
        {
            get { return m_PreviewImage; }
            set
            {
                m_PreviewImage = value;
                firePropertyChanged("PreviewImage");
            }
        }

        public BitmapSource EffectImage
        {
            get { return m_EffectImage; }
            set
            {
                m_EffectImage = value;
                firePropertyChanged("EffectImage");
            }
        }

        private void firePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Entries for the same colour and effect mode are equal; the image age popup finds the
        /// stored choice in its lists this way.
        /// </summary>
        public override bool Equals(object obj)
        {
            ImageAgeListBoxItem item = obj as ImageAgeListBoxItem;
            return item != null && item.ColorMode == ColorMode && item.EffectMode == EffectMode;
        }

        /// <summary>
        /// The modes change while an entry is shown in a list, so the hash must not follow them.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
