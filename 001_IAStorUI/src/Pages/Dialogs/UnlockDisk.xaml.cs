/*
 * Shows which disk is locked and sends its typed password in one unlock action. It then closes and
 * reports a failed unlock with its own message.
 */
using System.Globalization;
using System.Windows;
using IAStorUI.Actions;
using IAStorUIHelper;
using IAStorUtil.StorageAction;

namespace IAStorUI.Pages.Dialogs
{
    /// <summary>Asks for a locked disk's password and unlocks it.</summary>
    public partial class UnlockDisk : BasePopup
    {
        private readonly UIDiskTable mDisk;

        public UnlockDisk(UIDiskTable disk)
        {
            mDisk = disk;
            InitializeComponent();
            UnlockText.Text = string.Format(CultureInfo.CurrentCulture, L10N.IAStorUI.UNLOCK_TEXT, disk);
        }

        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            BaseAction action = new DiskUnlock { DiskId = mDisk.Id, Password = PasswordInput.Password };
            bool done = Helper.ApplyAction(ref action);
            // The dialog closes before the result is shown, whether or not the password was
            // accepted.
            Close();
            if (!done)
            {
                FailedAction.FailedActionMessage(sender, L10N.IAStorUI.UNLOCK_FAILED);
            }
        }
    }
}
