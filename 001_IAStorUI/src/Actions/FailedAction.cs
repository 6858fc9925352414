using IAStorUI.Pages.Dialogs;

namespace IAStorUI.Actions
{
    /// <summary>Tells the user that the service refused or failed an action.</summary>
    public static class FailedAction
    {
        /// <param name="sender">The control that asked for the action; not used.</param>
        /// <param name="message">What went wrong; null for the general message.</param>
        public static void FailedActionMessage(object sender = null, string message = null)
        {
            var popup = new SimplePopup(L10N.IAStorUI.U_1_0_1, null, "TroubleshootSoftwareErrors", SimplePopupButton.Close);
            popup.AddContentItem(SimplePopupIcon.Error, message ?? L10N.IAStorUI.ACTION_FAILED);
            popup.CloseButton.IsDefault = true;
            popup.ShowDialog();
        }
    }
}
