using System.Windows.Controls;
using IAStorUI.Pages.ViewModels;

namespace IAStorUI.Pages.Views
{
/// <summary>
/// Interaction logic for Scheduler.xaml
/// </summary>
public partial class Scheduler : Page, IPageViewModel
{
    // Main constructor for new tab initialization
    public Scheduler(WindowViewModel model)
    {
        // Initialize the data model of the View
        Model = model;

        InitializeComponent();

        // Set the user interface to have the correct flow direction for the language.
        FlowDirection = WindowViewModel.FlowDirection;
    }

    #region Public Behavior
    public bool IsActivated { get; set; }
    public WindowViewModel Model { get; }
    IAStorUI.Helpers.Page IPageViewModel.Name => IAStorUI.Helpers.Page.Scheduler;
    #endregion

    #region IPageViewModel methods
    /// <summary>
    /// Each activation reloads the scheduler settings, so the page shows current values whenever it
    /// is shown again.
    /// </summary>
    public void Activate() => Model.SystemData.Scheduler.InitializeSettings();
    /// <summary>
    /// Nothing needs releasing when the page is hidden.
    /// </summary>
    public void Deactivate()
    {
    }
    #endregion

    /// <summary>
    /// DataContext is set on Loaded, not in the constructor, so the page's bindings only attach
    /// once it is in the visual tree.
    /// </summary>
    private void Scheduler_OnLoaded(object sender, System.Windows.RoutedEventArgs e) => DataContext = Model;
}
}
