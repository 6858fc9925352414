using IAStorUI.Model;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace IAStorUI;

/// <summary>
/// Interaction logic for VolumeInfoTooltip.xaml
/// </summary>
public partial class VolumeInfoTooltip : UserControl
{
    /// <summary>
    /// The Volume dependency property.
    /// </summary>
    public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(
        nameof(Volume), typeof(VolumeViewModel), typeof(VolumeInfoTooltip), new PropertyMetadata(default(VolumeViewModel)));

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeInfoTooltip"/> class.
    /// </summary>
    public VolumeInfoTooltip()
    {
        // The Volume default is null, so bindings in the tooltip must allow for no volume being
        // set.
        this.InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the <see cref="VolumeViewModel"/> to display tooltip for.
    /// </summary>
    public VolumeViewModel Volume
    {
        get => (VolumeViewModel)this.GetValue(VolumeProperty);
        // XAML bindings call SetValue directly, so this wrapper must not do anything more than
        // that.
        set => this.SetValue(VolumeProperty, value);
    }
}
