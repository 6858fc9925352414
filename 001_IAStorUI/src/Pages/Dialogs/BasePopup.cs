using System.Windows;
using IAStorUIHelper;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>The base of the console's dialogs: shown over the main window, with the view of the storage system at hand.</summary>
    public class BasePopup : Window
    {
        public BasePopup()
        {
            Helper = UIHelper.TheHelper;
            Window main = Application.Current == null ? null : Application.Current.MainWindow;
            if (main != null && main != this && main.IsLoaded)
            {
                Owner = main;
            }
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The view of the storage system.</summary>
        protected UIHelper Helper { get; private set; }

        /// <summary>Shows the dialog until it closes; true when it closed with a yes.</summary>
        public new bool ShowDialog()
        {
            return base.ShowDialog() == true;
        }
    }
}
