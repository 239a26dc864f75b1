using System.Diagnostics;
using System.Linq;

namespace JP_LPR_Server.Base
{
    public static class VisualStudioChecker
    {
        /// <summary>
        /// True when a running Visual Studio (devenv) window's title holds the project name.
        /// </summary>
        public static bool IsProjectOpenInVisualStudio(string project)
        {
            return Process.GetProcessesByName("devenv").Any(x => x.MainWindowTitle.Contains(project));
        }
    }
}
