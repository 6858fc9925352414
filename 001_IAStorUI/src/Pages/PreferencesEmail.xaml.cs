/*
 * Email notification preferences page whose controls bind to one EmailNotificationView. Apply
 * saves the view's settings, discard reloads the saved ones, and test hands the current settings
 * to a verification dialog. When navigating away, unsaved edits trigger a Yes/No prompt, and
 * leaving also discards them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IAStorUIHelper;
using IAStorUI.L10N;
using IAStorUI.Pages.Dialogs;

namespace IAStorUI.Pages
{
    public partial class PreferencesEmail : BasePage
    {
        private EmailNotificationView mEmailView = new EmailNotificationView();

        public PreferencesEmail()
        {
            InitializeComponent();

            // constructor binds data to xaml
            DataContext = mEmailView;   
        }


        public override bool CanChangePage()
        {
            // Short-circuiting means the prompt appears only when the view reports unsaved edits.
            return !mEmailView.Dirty || canLeaveEmailTab();
        }


        private void TestEmailButton_Click(object sender, RoutedEventArgs e)
        {
            VerifyEmailSettings.ShowDialog(mEmailView.EmailSettings);
        }


        private void EmailApplyChangesButton_Click(object sender, RoutedEventArgs e)
        {
            mEmailView.WritePersistedSettings();
        }


        private void EmailDiscardChangesButton_Click(object sender, RoutedEventArgs e)
        {
            mEmailView.LoadPersistedSettings();
        }

        
        private bool canLeaveEmailTab()
        {
            bool leavePage = true;
            SimplePopup popup = new SimplePopup(IAStorUI.L10N.IAStorUI.U_1_0_98, IAStorUI.L10N.IAStorUI.U_1_0_99, null, SimplePopupButton.YesNo);

            // must set this first so the default button is highlited!
            popup.NoButton.IsDefault = true;

            popup.ShowDialog();

            if (popup.Result == SimplePopupResult.Yes)
            {                      
                // Both arguments may be null because the discard handler never reads them; this
                // reloads persisted settings so abandoned edits are dropped.
                EmailDiscardChangesButton_Click(null, null);
            }
            else
            {
                // Answering No keeps the user on the page with their edits intact.
                leavePage = false;
            }

            return leavePage;
        }


        /******************************************************************************************/
        // Event Handlers

        private void HelpLink_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string command parameter becomes null here.
            MainWindow.LaunchHelp(e.Parameter as string);
        }

    }   // End PreferencesEmail Class

}   // End namespace IAStorUI.Pages
