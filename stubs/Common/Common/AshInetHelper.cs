// Stand-in of Common.AshInetHelper from the maker's Common library: starts the internet module's upgrade process,
// which here does nothing (no network).
namespace Common
{
    public static class AshInetHelper
    {
        public static void ExecuteAshInetProcessUpgrades()
        {
        }
    }
}
