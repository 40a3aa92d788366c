/*
 * Draws a progress bar as two star-sized grid columns whose widths split the bar by a fraction
 * kept between 0 and 1, with a thumbnail of the image being processed shown behind it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Photooptimizer {
	public partial class Progressbar : UserControl {

		private double m_fProgress;

		public Progressbar() {
			this.InitializeComponent();
            m_fProgress = 0;
		}

        public double Progress {
            get { return m_fProgress; }
            set {
                // The value is clamped first, so 1.3 becomes 1 and -0.2 becomes 0. For 0.25 the
                // columns are 0.25* and 0.75*, filling a quarter of the bar.
                m_fProgress =Math.Max(0, Math.Min(1, value));
                this.thumbColumn1.Width = new GridLength(m_fProgress, GridUnitType.Star);
                this.thumbColumn2.Width = new GridLength(1 - m_fProgress, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Batch progress, from 0 to 1.
        /// </summary>
        public void setNewProgress(double fProgress) {
            Progress = fProgress;
        }

        /// <summary>
        /// Shows a thumbnail of the image in work behind the bar.
        /// </summary>
        public void setBackgroundImage(Peru.Uri uri) {
            int nError = 0;
            backgroundImage.Source = MainWindow.Instance.LoadThumbnail(uri, 160, ref nError);
        }


	}
}
