// Stand-in of Common.Enum_ImageView from the maker's Common library: which view of an image processor to render.
// 0 is the plain image; frames and overlays are counted from 1100 and 1200 (LiveActionClasses writes them so).
namespace Common
{
    public enum Enum_ImageView
    {
        PO_FILTERED_IMAGE = 1,
        PO_OVERLAY_IMAGE = 1200
    }
}
