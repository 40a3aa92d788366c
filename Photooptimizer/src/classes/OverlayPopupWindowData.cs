/*
 * Holds the overlay editor's values for WPF binding and raises PropertyChanged on every
 * assignment, whether the value changed or not, which the overlay panel uses to restart its
 * preview timer. FontColorWindowsMedia is a view of FontColor and UserUriNative one of UserUri, so
 * setting the stored property raises the change for both names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    class OverlayPopupWindowData : INotifyPropertyChanged
    {
        FontFamily m_selectedFontFamily;
        bool m_boldChecked;
        bool m_underlineChecked;
        bool m_italicChecked;
        String m_sUserText;
        Peru.Uri m_userUri;
        double m_fOpacity;
        System.Drawing.Color m_fontColor;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is null while nobody subscribes, so such changes go unreported.
        /// </summary>
        private void notifyPropertyChanged(String name)
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Converts channel by channel between a WPF Color and the stored System.Drawing.Color;
        /// setting goes through FontColor so both names are raised.
        /// </summary>
        public System.Windows.Media.Color FontColorWindowsMedia
        {
            get
            {
                return new System.Windows.Media.Color() { A = m_fontColor.A, R = m_fontColor.R, G = m_fontColor.G, B = m_fontColor.B };
            }
            set
            {
                this.FontColor = System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
            }
        }

        public System.Drawing.Color FontColor
        {
            get
            {
                return m_fontColor;
            }
            set
            {
                m_fontColor = value;
                notifyPropertyChanged("FontColor");
                notifyPropertyChanged("FontColorWindowsMedia");
            }
        }

        /// <summary>
        /// On the panel slider's 0 to 100 scale; the panel rounds it for the preview and casts it
        /// to int when storing.
        /// </summary>
        public double Opacity
        {
            get
            {
                return m_fOpacity;
            }
            set
            {
                m_fOpacity = value;
                notifyPropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Native path of UserUri, empty when no image is set; the setter discards its value, so
        /// only UserUri changes it.
        /// </summary>
        public String UserUriNative
        {
            get
            {
                if ( this.UserUri == null )
                {
                    return "";
                }
                return Peru.Pathes.UriToNativePath(this.UserUri);
            }
            set
            {
            }
        }

        public Peru.Uri UserUri
        {
            get
            {
                return m_userUri;
            }
            set
            {
                m_userUri = value;
                notifyPropertyChanged("UserUri");
                notifyPropertyChanged("UserUriNative");
            }
        }

        public String UserText
        {
            get
            {
                return m_sUserText;
            }
            set
            {
                m_sUserText = value;
                notifyPropertyChanged("UserText");
            }
        }

        /// <summary>
        /// Fetched from Common.FontUtil on each read rather than kept; the panel takes the first
        /// entry when no font was stored.
        /// </summary>
        public ICollection<FontFamily> AvailiableFontFamilies
        {
            get
            {
                return Common.FontUtil.GetAvailableFontFamilies();
            }
        }
        public FontFamily SelectedFontFamily
        {
            get
            {
                return m_selectedFontFamily;
            }
            // Besides its own name, also raises AvailiableTypefaces.
            set
            {
                m_selectedFontFamily = value;
                notifyPropertyChanged("SelectedFontFamily");

                // update styles
                notifyPropertyChanged("AvailiableTypefaces");
            }
        }
        public bool BoldChecked
        {
            get
            {
                return m_boldChecked;
            }
            set
            {
                m_boldChecked = value;
                notifyPropertyChanged("BoldChecked");
            }
        }
        public bool UnderlineChecked
        {
            get
            {
                return m_underlineChecked;
            }
            set
            {
                m_underlineChecked = value;
                notifyPropertyChanged("UnderlineChecked");
            }
        }
        public bool ItalicChecked
        {
            get
            {
                return m_italicChecked;
            }
            set
            {
                m_italicChecked = value;
                notifyPropertyChanged("ItalicChecked");
            }
        }
    }
}
