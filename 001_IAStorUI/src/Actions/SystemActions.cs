using IAStorUI.Pages.Dialogs;
using IAStorUtil.StorageAction;

namespace IAStorUI.Actions
{
    public static class SystemActions
    {
        /// <summary>Has the service look for changed hardware while a progress dialog shows.</summary>
        public static void SystemRescan()
        {
            if (!ProgressDialog.ShowDialog(L10N.IAStorUI.RESCAN_TEXT, new SystemRescan()))
            {
                FailedAction.FailedActionMessage();
            }
        }
    }
}
