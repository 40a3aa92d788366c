/*
 * Sets up the native library through the PoApp singleton when the program starts, in a fixed
 * order: logging first, then the GUI part, then the language stored in the settings.
 * CleanupLastCrashes later removes crash dumps from the log folder. Both use the same log folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Ash_Lang2;
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer
{
    /// <summary>
    /// Starts the native library before the main window is created.
    /// </summary>
    public partial class App : Application
    {
        private const string ApplicationName = "Photooptimizer";
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// The directory of the current log file; the three library logs are written here and the
        /// crash dumps are deleted from here.
        /// </summary>
        private static string LogFolder
        {
            get { return Path.GetDirectoryName(LogfileManager.Instance.LogFile); }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            PoApp app = PoApp.Instance;
            // The arguments are joined with single spaces, so a and b become "a b".
            app.BeforeStartup(0, string.Join(" ", e.Args));
            app.Init_LogFiles(true, ApplicationName, Path.Combine(LogFolder, "shared.log"),
                Path.Combine(LogFolder, "imageprocessor.log"), Path.Combine(LogFolder, "converter.log"));
            app.AddProxyLogManager(IntPtr.Zero);

            // The settings can be read only once the GUI part of the library is initialized.
            string sVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(2);
            // ToString(2) keeps only the major and minor parts of the assembly version.
            app.Init_GUI(ApplicationName, "", sVersion, ApplicationName, AshLangManager.CurrentLanguage.FullID);
            // Uses the current language when no language is stored.
            string sLanguage = app.LoadString(Globals.REG_CURRENT_LANGUAGE, AshLangManager.CurrentLanguage.FullID);
            AshLangManager.SetLanguage(sLanguage);
            Ash_Inet.Ash_Inet2.ainet_SetProductLang(AshLangManager.CurrentLanguage.FullID);
            log.Info("started " + ApplicationName + " " + sVersion);

            // Called last, so the base startup runs only after the library is set up.
            base.OnStartup(e);
        }

        /// <summary>
        /// Deletes the crash logs of earlier runs once they have been reported.
        /// </summary>
        public void CleanupLastCrashes()
        {
            try
            {
                if (!Directory.Exists(LogFolder))
                    return;
                foreach (string sFile in Directory.GetFiles(LogFolder, "*.dmp"))
                    File.Delete(sFile);
            }
            catch (Exception ex)
            {
                // A failed delete is logged and ends the loop, so any remaining dumps stay.
                log.Exception(ex);
            }
        }
    }
}
