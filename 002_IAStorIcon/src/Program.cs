using System;
using System.Windows.Forms;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.L10N;

namespace IAStorIcon
{
    /// <summary>
    /// This is the main class for the tray icon program.  It creates instances
    /// of the required classes and handles cleanup and thread termination when
    /// the user wants to exit the application.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Kept in a static field so the ApplicationExit handler can reach the instance.
        /// </summary>
        private static StorageIcon storeIcon;

        /// <summary>The main entry point for the IAStorIcon component.</summary>
        [STAThread]
        static void Main()
        {
            // Culture is set before any window or resource string is created, so menu text and
            // icons load localized.
            L10NUtil.SetCulture();
            //
            // Register a last chance handler for any unhandled exceptions.
            //
            // The handler is empty, so unhandled exceptions are observed but still end the
            // process.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(domain_UnhandledException);
            
            // This runs forever, so we need to take cognizance of this and
            // provide all termination code in the application exit event
            // handler.  This message pump is correct for this type of
            // application since WinForms marshalls all method calls to the
            // STA thread that created the visual.  Since we use the NotifyIcon
            // component, this thread is the thread that some callbacks are
            // called on.
            storeIcon = new StorageIcon(); //iconMonitor allocation point
            storeIcon.Start();
            // The exit handler is registered after Start, so Stop runs on exit once startup has
            // finished.
            Application.ApplicationExit += new EventHandler( Application_ApplicationExit );
            // Run has no main form; the loop ends only when Application.Exit is called.
            Application.Run();
        }

        /// <summary>
        /// This event handler is called when the tray icon application exits to prevent any
        /// leaks in the DLLMonitor and to ensure the incomming event thread is stopped appropriately.
        /// </summary>
        public static void Application_ApplicationExit(object sender, EventArgs e)
        {
            storeIcon.Stop();
        }

        /// <summary>
        /// This event handler is called by the CLR when the last chance to handle an unhandled
        /// thread exception occurs.
        /// </summary>
        /// <param name="sender">Parent class.</param>
        /// <param name="e">Exception data.</param>
        private static void domain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
    }
}
