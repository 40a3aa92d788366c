// Stand-in of Common.Logging.Classes.LogfileManager from the maker's Common library: hands out per-class
// loggers that append Info/Warning/Error/Exception lines to one log file.
using System;
using System.Diagnostics;
using System.IO;
using Common.Logging.Interfaces;

namespace Common.Logging.Classes
{
    public class LogfileManager
    {
        private static readonly LogfileManager s_Instance = new LogfileManager();
        private readonly object m_Lock = new object();

        public static LogfileManager Instance
        {
            get { return s_Instance; }
        }

        /// <summary>The file the loggers write to.</summary>
        public string LogFile { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Photooptimizer", "Photooptimizer.log");

        /// <summary>A logger named after the class whose field initializer or method calls this.</summary>
        public ILog GetCurrentClassLogger()
        {
            Type caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
            return new ClassLogger(this, caller?.FullName ?? "unknown");
        }

        internal void Write(string sLevel, string sClass, string sMessage)
        {
            try
            {
                lock (m_Lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}",
                        DateTime.Now, sLevel, sClass, sMessage, Environment.NewLine));
                }
            }
            catch (IOException)
            {
                // logging never stops the program
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private class ClassLogger : ILog
        {
            private readonly LogfileManager m_Manager;
            private readonly string m_sClass;

            public ClassLogger(LogfileManager manager, string sClass)
            {
                m_Manager = manager;
                m_sClass = sClass;
            }

            public void Info(string message) { m_Manager.Write("INFO", m_sClass, message); }
            public void Warning(string message) { m_Manager.Write("WARN", m_sClass, message); }
            public void Error(string message) { m_Manager.Write("ERROR", m_sClass, message); }
            public void Exception(Exception ex) { m_Manager.Write("EXCEPTION", m_sClass, ex?.ToString()); }
        }
    }
}
