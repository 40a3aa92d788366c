// Stand-in of Ash_Inet.Ash_Inet2, the maker's internet and registration module: it does nothing (no network) and
// never asks to close the program.
using System;

namespace Ash_Inet
{
    public static class Ash_Inet2
    {
        public enum AinetResult
        {
            ainet_ok,
            ainet_closeapp
        }

        public static AinetResult ainet_ProcessMenuItem(IntPtr hwnd, int nItem)
        {
            return AinetResult.ainet_ok;
        }

        public static void ainet_SetProductLang(string langId)
        {
        }

        /// <summary>Sends nothing: there is no report server here.</summary>
        public static void ainet_SendReport(IntPtr hwnd, string sMessage, string sCaption, bool bAttachLogFiles)
        {
        }
    }
}
