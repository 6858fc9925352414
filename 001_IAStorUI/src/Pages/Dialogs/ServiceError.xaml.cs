/*
 * Shows a service-error window that sizes itself to its content and centres on its owner, with a
 * close button and a help button that opens the help topic named by helpLink. A two-second
 * DispatcherTimer is created disabled, enabled when the window loads, and disabled again on close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IntelVisualDesign;
using IAStorUtil;

namespace IAStorUI.Pages.Dialogs
{
  /// <summary>
  /// Interaction logic for ServiceError.xaml
  /// </summary>
  public partial class ServiceError : BaseWindow
  {
    DispatcherTimer timer;

    const int timerInterval = 2;
    const string helpLink = "TroubleshootSoftwareErrors";

    public ServiceError()
    {
      InitializeComponent();
      this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
      this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      timer = new DispatcherTimer();
      // The arguments are hours, minutes and seconds, so the interval is timerInterval seconds.
      timer.Interval = new TimeSpan(0, 0, timerInterval);
      timer.IsEnabled = false;
      timer.Tick += timer_Tick;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      this.timer.IsEnabled = true;
    }

    private void timer_Tick(object sender, EventArgs e)
    {
    }

    void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      timer.IsEnabled = false;
      this.Close();
    }

    void HelpButton_Click(object sender, RoutedEventArgs e)
    {
      HelpMediator.Launch(helpLink);
    }
  }
}
