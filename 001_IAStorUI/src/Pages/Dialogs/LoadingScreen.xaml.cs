/*
 * Shows a loading window that sizes itself to its content and centres on its owner; both
 * constructors go through Initialize, so the XAML is loaded before any custom text is applied.
 */
using System.Windows.Controls;
using System.Windows;
using IAStorUtil;

namespace IAStorUI.Pages.Dialogs
{
  /// <summary>
  /// Interaction logic for LoadingScreen.xaml
  /// </summary>
  public partial class LoadingScreen : Window
  {
    public LoadingScreen()
    {
      Initialize(null);
    }

    public LoadingScreen(string text)
    {
      Initialize(text);
    }

    private void Initialize(string text)
    {
      InitializeComponent();

      // Null or empty text keeps the text defined in the XAML.
      if (!string.IsNullOrEmpty(text))
      {
        LoadingText.Text = text;
      }

      this.SizeToContent = SizeToContent.WidthAndHeight;
      this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
  }
}
