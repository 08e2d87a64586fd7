using System;
using System.Runtime.InteropServices;

namespace BelneLia.TorroRex.ShellComponent
{
    /// <summary>
    /// This class encapsulates Win32 API calls for use in other .NET classes.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns a zero handle on failure; handles from this call should be released with
        /// FreeLibrary.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// Looks up an exported function in a module loaded by LoadLibrary; zero means not found.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
