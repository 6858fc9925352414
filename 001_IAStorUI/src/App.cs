using System;
using System.Windows;
using IAStorUI.Pages.Dialogs;
using IAStorUtil;
using IAStorUtil.L10N;
using IAStorUtil.Remoting;

namespace IAStorUI
{
    /// <summary>
    /// The console's start: it reaches the storage service while a loading screen shows, then
    /// opens the main window for a client or a server system, or tells that the service cannot
    /// be reached.
    /// </summary>
    public class App : Application
    {
        /// <summary>The storage system is a server's, so the console shows the server's pages.</summary>
        public static bool IsServerPlatform { get; private set; }

        public static bool IsClientPlatform
        {
            get { return !IsServerPlatform; }
        }

        [STAThread]
        public static void Main()
        {
            L10NUtil.SetCulture();
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // the program ends with its main window, which is the console's window or the error
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            var loading = new LoadingScreen(L10N.IAStorUI.LOADING_TEXT);
            loading.Show();
            try
            {
                SystemData data = ServiceConnection.DataModel;
                IsServerPlatform = data != null && data.ServerPlatform;
                var window = new MainWindow(IsServerPlatform);
                MainWindow = window;
                loading.Close();
                window.Show();
            }
            catch (CoreException)
            {
                var error = new ServiceError();
                MainWindow = error;
                loading.Close();
                // a dialog, since its Close button sets DialogResult
                error.ShowDialog();
            }
        }
    }
}
