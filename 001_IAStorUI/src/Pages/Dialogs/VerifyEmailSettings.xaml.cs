using IAStorUtil.Preferences;
using IAStorUtil.StorageAction;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>Has the service send a test message with the settings being edited, and tells how it went.</summary>
    public partial class VerifyEmailSettings : BasePopup
    {
        private VerifyEmailSettings(bool sent)
        {
            InitializeComponent();
            ResultText.Text = sent ? L10N.IAStorUI.TEST_EMAIL_SENT : L10N.IAStorUI.TEST_EMAIL_FAILED;
        }

        public static void ShowDialog(EmailSettings settings)
        {
            BaseAction action = new EmailTest { Settings = settings };
            bool sent = IAStorUIHelper.UIHelper.TheHelper.ApplyAction(ref action);
            new VerifyEmailSettings(sent).ShowDialog();
        }
    }
}
