using IAStorUI.Model;
using IAStorUI.Model.Properties;
using L10N;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IAStorUI
{
    /// <summary>
    /// Interaction logic for SystemReport.xaml
    /// </summary>
    public partial class SystemReport : IPageViewModel
    {
        /// <summary>
        /// The view model is stored before InitializeComponent, so the flow direction read below
        /// comes from it once the XAML has loaded.
        /// </summary>
        public SystemReport(WindowViewModel windowViewModel)
        {
            WindowViewModel = windowViewModel;
            InitializeComponent();

            // Set the flow direction of the panel depending on the selected culture.
            FlowDirection = WindowViewModel.FlowDirection;
        }

        public bool IsActivated { get; set; } = false;

        public WindowViewModel WindowViewModel { get; }

        Page IPageViewModel.Name => Page.SystemReport;

        public void Activate()
        {
            // IsReady is cleared on the UI thread before the background fill starts, so the page
            // never shows stale data as ready. It becomes true only after FillSystemReportData
            // returns, so if the fill throws, IsReady stays false.
            WindowViewModel.SystemData.SystemReport.IsReady = false;
            Task.Run(() =>
            {
                WindowViewModel.SystemData.SystemReport.FillSystemReportData();
                WindowViewModel.SystemData.SystemReport.IsReady = true;
            });
        }

        public void Deactivate()
        {
        }

        private async void SaveReport_OnClick(object sender, RoutedEventArgs e)
        {
            using System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog
                                                                       {
                                                                           ShowHelp = true, 
                                                                           RestoreDirectory = true,
                                                                           Filter = Resources.SystemReportSaveFileFilter,
                                                                           FileName = "SystemReport", 
                                                                       };

            // Show the saveFile dialog, and proceed only on OK.
            if (saveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // A cancelled dialog leaves no file and writes nothing.
                return;
            }

            // The writer takes over the stream, so disposing or closing the writer also closes the
            // file.
            await using var writer = new StreamWriter(saveFile.OpenFile());

            // First write the info in the current culture.
            var systemReport = await WindowViewModel.SystemData.SystemReport.GatherSystemReport(System.Globalization.CultureInfo.CurrentCulture)
                                      .ConfigureAwait(false);
            // Because of ConfigureAwait(false), the code from here on may run off the UI thread,
            // so it must not touch UI elements.
            foreach (StringBuilder entry in systemReport)
            {
                await writer.WriteLineAsync(entry).ConfigureAwait(false);
            }

            // Then write the info in English if it's not the current culture.
            if (!CultureSupport.IsEnglishCulture(System.Globalization.CultureInfo.CurrentUICulture))
            {
                // The separator and the English copy are written only when the UI culture is not
                // English. For an English UI, the file holds a single section.
                await writer.WriteLineAsync("-------------------------------------------------").ConfigureAwait(false);
                systemReport = await WindowViewModel.SystemData.SystemReport.GatherSystemReport(CultureSupport.EnglishCulture).ConfigureAwait(false);
                foreach (StringBuilder entry in systemReport)
                {
                    await writer.WriteLineAsync(entry.ToString()).ConfigureAwait(false);
                }

                await writer.FlushAsync().ConfigureAwait(false);
            }

            // Close flushes any remaining text in both branches and releases the file before the
            // handler returns.
            writer.Close();
        }

        private void SystemReport_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set the data context to the DataContext property to the window
            // view model.
            this.DataContext = WindowViewModel;
        }

        /// <summary>
        /// When the user scrolls on the Expanders, the ScrollViewer catches the MouseWheel event and scrolls as well which causes 
        /// both windows to be scrolled. The best way to prevent this behavior is to listen to the PreviewMouseWheel event on 
        /// the ScrollViwer, call e.Handled = true and raise the MouseWheel event on the visible child element which will basically  
        /// be the TextBox which is inside the Expander. Since the TextBox handles its own scroll events, the ScrollViewer will 
        /// never see that event and it will never scroll.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemReportContent_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A new MouseWheel (not Preview) event is built from the original's device, timestamp
            // and delta, so the text boxes scroll just as they would for a real wheel turn.
            var newEventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                               {
                                   RoutedEvent = MouseWheelEvent
                               };
            // The same arguments are raised on every report view, whether or not its expander is
            // open.
            SystemInfoView.RaiseEvent(newEventArgs);
            SoftwareInfoView.RaiseEvent(newEventArgs);
            DevicesInfoView.RaiseEvent(newEventArgs);
            e.Handled = true;
        }
    }
}
