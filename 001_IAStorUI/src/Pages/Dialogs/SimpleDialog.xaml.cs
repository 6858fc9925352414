using System.Windows.Controls;
using System.Windows;

namespace IAStorUI.Pages.Dialogs
{
  /// <summary>
  /// Interaction logic for SimpleDialog.xaml
  /// </summary>
  public partial class SimpleDialog : BasePopup
  {
    /// <summary>
    /// The popup has no logic of its own; content and buttons come from the XAML layout.
    /// </summary>
    public SimpleDialog()
    {
      InitializeComponent();
    }
  }
}
