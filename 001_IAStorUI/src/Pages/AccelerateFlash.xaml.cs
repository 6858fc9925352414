/*
 * Code-behind for the flash-acceleration page. It binds the page to the first entry of Helper.Nvms
 * when that entry exists, and it sends each button click, with its sender, to the matching static
 * method in NvmActions. The page itself holds no state beyond its DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using IAStorUI.Pages.Dialogs;

using IAStorUIHelper;

using StorageAction = IAStorUtil.StorageAction;

namespace IAStorUI.Pages
{
	/// <summary>
	/// Interaction logic for AccelerateFlash.xaml
	/// </summary>
    public partial class AccelerateFlash : BasePage
    {
        public AccelerateFlash()
		{
            InitializeComponent();
            // When the first entry is null, DataContext is not set here, so the page keeps
            // whatever data context WPF would otherwise give it.
            if (Helper.Nvms[0] != null)
            {
                this.DataContext = Helper.Nvms[0];
            }
        }

        public override bool CanChangePage()
        {
            // Returns true unconditionally, so this page never blocks navigation away from itself.
            return true;
        }

        #region Events Handling

        private void HelpLink_Click(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // launch topic based on link name
            MainWindow.LaunchHelp(e.Parameter as string);
        }

        private void Disable_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.DisableNvm(sender);
        }

        private void Enable_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.EnableNvm(sender);
        }

        private void EnableSafeMode_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.EnableSafeMode(sender);
        }

        private void EnablePerformanceMode_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.EnablePerformanceMode(sender);
        }

        private void Disassociate_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.DisassociateNvm(sender);
        }

        private void AssocaiteAnotherVolume_Click(object sender, RoutedEventArgs e)
        {
            IAStorUI.Actions.NvmActions.AssociateAnotherVolume(sender);
        }

        #endregion Events Handling

	}
}
