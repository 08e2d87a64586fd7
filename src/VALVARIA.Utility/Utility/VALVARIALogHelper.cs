using System;
using System.Diagnostics;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Writes timed progress lines to the trace listeners.
    /// </summary>
    public static class VALVARIALogHelper
    {
        public static void AddLog(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message, "VALVARIA");
        }
    }
}
