using System;
using System.Runtime.InteropServices;

namespace IAStorUtil
{
    public static class WindowsHelpers
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr window, int command);

        private const int SW_RESTORE = 9;

        /// <summary>
        /// Brings the window with this title to the front; false when there is none, so the
        /// caller opens it.
        /// </summary>
        public static bool FindWindowAndSetToForeground(string windowTitle)
        {
            try
            {
                IntPtr window = FindWindow(null, windowTitle);
                if (window == IntPtr.Zero)
                {
                    return false;
                }
                ShowWindow(window, SW_RESTORE);
                return SetForegroundWindow(window);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // no window system to ask
                return false;
            }
        }
    }
}
