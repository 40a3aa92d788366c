namespace Photooptimizer.Interop
{
    /// <summary>
    /// Command numbers of the image processor that are not MainCommands, for DoCommand and
    /// DoCommand_5i.
    /// </summary>
    public static class Commands
    {
        public enum Enum_ImageProcessor_Commands
        {
            // Puts the unfiltered image back, so the next preview starts from the original.
            PO_UNFILTERED_IMAGE_GETWHOLE
        }

        public enum Enum_ImageProcessor_UserDefined
        {
            // Colours the preview in one colour mode of the image age tool.
            PO_UD_PREVIEW_CHROMIUM_COLOR
        }
    }
}
