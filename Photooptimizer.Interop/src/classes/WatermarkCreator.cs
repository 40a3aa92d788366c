using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;
using System.Linq;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// The values must stay in this order, because they match nState, where 0 is an image watermark
    /// and 1 is a text watermark.
    /// </summary>
    public enum watermarkMode
    {
        wm_image = 0, wm_text
    };

    /// <summary>
    /// Callback contract through which the native side asks the editor to build watermark images.
    /// </summary>
    public interface IWatermarkCreator
    {
        /// <summary>
        /// create a preview watermark image used for the overlay of the imagepresenter
        /// </summary>
        /// <param name="nState">0 image as watermark, 1 text as watermark</param>
        /// <param name="imageUri">uri of the image watermark</param>
        /// <param name="sUsertext">provided by the user</param>
        /// <param name="sFontName">font name for the text</param>
        /// <param name="nFontStyle">fontstyle</param>
        /// <param name="nTextColor">text color</param>
        /// <param name="nOpacity">opacity</param>
        /// <returns>source image</returns>
        // POS_CreatePic2Object_CreateCurrentWatermarkImage
        PO_ImageObject CreateWatermarkImage(int nState, Peru.Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColor, int nOpacity, double fDestinationWidth, double fDestinationHeight, ref double fOriginalImageHeight, ref double fOriginalImageWidth);

        /// <summary>
        /// create a new image with watermark...
        /// </summary>
        /// <param name="nState">0 image as watermark, 1 text as watermark</param>
        /// <param name="imageUri">uri of the image watermark</param>
        /// <param name="sUsertext">provided by the user</param>
        /// <param name="sFontName">font name for the text</param>
        /// <param name="nFontStyle">fontstyle</param>
        /// <param name="nTextColor">text color</param>
        /// <param name="nOpacity">opacity</param>
        /// <param name="fPositionX">position of the watermark</param>
        /// <param name="fPositionY">new position Y</param>
        /// <param name="fWidth">width of the image (from the target image)</param>
        /// <param name="fHeight">height of the image (from the target image)</param>
        // POS_CreatePic2Object_CreateWatermarkImage
        int AddWatermark(int nState, Peru.Uri imageUri, string sUsertext, string sFontName, int nFontStyle, Int32 nTextColor, int nOpacity, double fPositionX, double fPositionY, double fWidth, double fHeight);
    }
}
