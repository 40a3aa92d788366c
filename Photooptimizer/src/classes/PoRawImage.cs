namespace Photooptimizer.classes
{
    /// <summary>
    /// Image kinds the image processor copies into a buffer (PutImageInBuffer), each scaled to the
    /// width and height asked for.
    /// </summary>
    public static class PoRawImage
    {
        public enum ImageType
        {
            imageScaled = 0,
            imageOriginalScaled = 1
        }
    }
}
