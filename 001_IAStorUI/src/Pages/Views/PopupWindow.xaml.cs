/*
 * Code-behind for a Metro popup window that keeps its image and message in a PopupWindowViewModel
 * behind pass-through properties. At construction it sets the reading direction from the current
 * UI culture and assigns a localized title.
 */
using System.Globalization;
using IAStorUI.Helpers;
using IAStorUI.Pages.ViewModels;
using MahApps.Metro.Controls;

namespace IAStorUI.Pages.Views
{
/// <summary>
/// Interaction logic for PopupWindow.xaml
/// </summary>
public partial class PopupWindow : MetroWindow
{
    public PopupWindow()
    {
        Model = new PopupWindowViewModel();

        InitializeComponent();
        FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
        Title = L10N.IAStorUI.U_1_0_1;
    }

    public MessageImageType Image { get => Model.Image; set => Model.Image = value; }
    public string? Message { get => Model.Message; set => Model.Message = value; }
    public PopupWindowViewModel Model { get; }
}
}
