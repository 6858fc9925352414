/*
 * Handles a double-click in the control's list: the list's selected item, if it is a
 * PinItemViewModel, is passed to EnterFolder on the view model bound to the file pinning panel,
 * after the list's selection is cleared.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IAStorViewModel.Pinning;

namespace IAStorUI.Pages.Client.Ngsa
{
    /// <summary>
    /// Interaction logic for DisableNgsaView.xaml
    /// </summary>
    public partial class DisableNgsaView : UserControl
    {
        public DisableNgsaView()
        {
            InitializeComponent();
        }

        private void PinItemsList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The view model comes from the panel's DataContext rather than the list's, so a
            // missing one on either side makes the double-click do nothing.
            var viewModel = FilePinningStackPanel.DataContext as OptanePinningFileViewModel;
            var listView = sender as ListView;
            if (listView == null || viewModel == null)
            {
                return;
            }

            var item = listView.SelectedItem as PinItemViewModel;
            if (item == null)
            {
                return;
            }

            listView.UnselectAll();
            viewModel.EnterFolder(item);
        }
    }
}
