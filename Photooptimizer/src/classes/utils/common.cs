using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Photooptimizer.classes.utils
{
    /// <summary>
    /// Small helpers shared by the controls and tool windows.
    /// </summary>
    public static class common
    {
        /// <summary>
        /// True when the uri has the given scheme, e.g. "file" or "shellid".
        /// </summary>
        public static bool uriHasScheme(Peru.Uri uri, string sScheme)
        {
            return uri != null && uri.ToString().StartsWith(sScheme + ":", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A frozen copy with its own pixels: it stays valid when the source's image processor is
        /// gone and may be handed to another thread.
        /// </summary>
        public static BitmapSource copyImage(BitmapSource source)
        {
            WriteableBitmap copy = new WriteableBitmap(source);
            copy.Freeze();
            return copy;
        }

        public static int roundToInt(double fValue)
        {
            return (int)Math.Round(fValue, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The relative uri of an icon for the screen the visual is shown on: screens scaled above
        /// 125 % take the larger icons in Resources/HighDpi.
        /// </summary>
        public static string getResourceUriDpiDependent(string sFileName, Visual visual)
        {
            if (VisualTreeHelper.GetDpi(visual).DpiScaleX > 1.25)
            {
                return "Resources/HighDpi/" + sFileName;
            }
            return "Resources/" + sFileName;
        }
    }
}
