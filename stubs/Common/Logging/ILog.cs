// Stand-in of Common.Logging.Interfaces.ILog from the maker's Common library: a per-class logger.
using System;

namespace Common.Logging.Interfaces
{
    public interface ILog
    {
        void Info(string message);
        void Warning(string message);
        void Error(string message);
        void Exception(Exception ex);
    }
}
