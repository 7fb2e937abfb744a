using System.Diagnostics;
using System.Linq;

namespace BrilaVoBridge
{
    public static class ProcessHelper
    {
        public static Process GetRunningInstance()
        {
            return GetRunningInstance(Process.GetCurrentProcess().ProcessName);
        }

        // A process with that name other than this one, or null.
        public static Process GetRunningInstance(string name)
        {
            var currentId = Process.GetCurrentProcess().Id;
            return Process.GetProcessesByName(name).FirstOrDefault(process => process.Id != currentId);
        }
    }
}
