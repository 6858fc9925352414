using System.Windows;
using System.Windows.Controls;
using IAStorUI.Pages.Common;
using IntelVisualDesign;

namespace IAStorUI
{
    public partial class MainWindow
    {
        /// <summary>The Create page has been asked for from the Status page.</summary>
        public bool CreatePageOk { get; set; }

        /// <summary>Shows the help at a topic; a null topic shows its contents.</summary>
        public static void LaunchHelp(string topic)
        {
            HelpMediator.Launch(topic);
        }

        /// <summary>A page's menu entry: a page with a menu command runs it; any other page is shown.</summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var page = ((FrameworkElement)sender).DataContext as BasePage;
            if (page == null)
            {
                return;
            }
            if (page.MenuClickCmd != null)
            {
                if (page.MenuClickCmd.CanExecute(null))
                {
                    page.MenuClickCmd.Execute(null);
                }
            }
            else
            {
                SelectPage(page);
            }
        }
    }
}
