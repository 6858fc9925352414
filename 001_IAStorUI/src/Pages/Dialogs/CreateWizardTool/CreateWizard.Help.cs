using System.Windows.Input;

namespace IAStorUI.Pages.Dialogs.CreateWizardTool
{
    public partial class CreateWizard
    {
        /// <summary>The steps' help buttons and F1: the help at the topic the command carries.</summary>
        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow.LaunchHelp(e.Parameter as string);
        }
    }
}
