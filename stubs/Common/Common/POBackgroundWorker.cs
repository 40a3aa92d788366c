// Stand-in of Common.POBackgroundWorker from the maker's Common library: a BackgroundWorker.
using System.ComponentModel;

namespace Common
{
    public class POBackgroundWorker : BackgroundWorker
    {
        public POBackgroundWorker(bool bReportsProgress)
        {
            WorkerReportsProgress = bReportsProgress;
        }
    }
}
