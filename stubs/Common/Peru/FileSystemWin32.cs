// Stand-in of Peru.FileSystemWin32 from the maker's Peru library: turns a shell location into a file URI. Here every
// location is a file URI already, so one is returned as it is and anything else has none.
namespace Peru
{
    public class FileSystemWin32
    {
        public Uri ToFileUri(Uri uri)
        {
            if (uri == null || !uri.ToString().StartsWith("file:", global::System.StringComparison.OrdinalIgnoreCase))
                return null;
            return uri;
        }
    }
}
