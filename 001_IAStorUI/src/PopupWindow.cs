/*
 * A message window whose Image and Message properties forward to a PopupWindowViewModel created in
 * the constructor. The layout direction follows the current UI culture, and the title comes from a
 * localized resource string.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IAStorUI.Model;
using L10N;
using MahApps.Metro.Controls;

namespace IAStorUI;

/// <summary>
/// PopupWindow.xaml 的交互逻辑
/// </summary>
public partial class PopupWindow : MetroWindow
{
    public PopupWindow()
    {
        Model = new PopupWindowViewModel();

        InitializeComponent();
        // Switches to right-to-left layout when the current UI culture writes right to left.
        FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
            ? FlowDirection.RightToLeft
            : FlowDirection.LeftToRight;
        Title = L10N.IAStorUI.U_1_0_1;
    }

    /// <summary>
    /// Holds no value of its own; reads and writes go to the view model.
    /// </summary>
    public MessageImageType Image
    {
        get => Model.Image;
        set => Model.Image = value;
    }

    public string Message
    {
        get => Model.Message;
        set => Model.Message = value;
    }

    public PopupWindowViewModel Model { get; }
}
