using System.Windows;
using System.Windows.Navigation;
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

        /// <summary>
        /// The menu chooses the page, so the frame keeps no history to go back or forward through
        /// around SelectPage and its leave check.
        /// </summary>
        private void PageContentFrame_Navigated(object sender, NavigationEventArgs e)
        {
            while (PageContentFrame.RemoveBackEntry() != null)
            {
            }
        }

        /// <summary>A page's menu entry chooses the page.</summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var page = ((FrameworkElement)sender).DataContext as BasePage;
            if (page != null)
            {
                SelectPage(page);
            }
        }
    }
}
