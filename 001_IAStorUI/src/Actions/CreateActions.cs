using IAStorUI.Pages.Dialogs;
using IAStorUtil;
using IAStorViewModel.CreateVolume;

namespace IAStorUI.Actions
{
    /// <summary>What the user is told after a volume was created, or refused, by the Status page's simple create or the Create wizard.</summary>
    public static class CreateActions
    {
        /// <summary>
        /// A created volume says what to do next: one that keeps a disk's data on RAID 0, 5 or 10
        /// needs its partition extended, one with no data needs partitioning and formatting. A
        /// refused one shows the failure.
        /// </summary>
        public static void ShowResult(bool done, ProposedArrayViewModel proposal)
        {
            if (!done)
            {
                SimplePopup failed = new SimplePopup(L10N.IAStorUI.U_1_0_1, null, "TroubleshootSoftwareErrors", SimplePopupButton.Close);
                failed.AddContentItem(SimplePopupIcon.Error, L10N.IAStorUI.U_9_5_251);
                failed.AddContentItem(SimplePopupIcon.None, L10N.IAStorUI.U_9_5_252);
                failed.CloseButton.IsDefault = true;
                failed.ShowDialog();
                return;
            }

            RaidType type = proposal.ProposedVolume.RaidLevel.RaidLevel;
            string warningText = null;
            if (proposal.KeepDataDisk == null)
            {
                warningText = L10N.IAStorUI.U_1_0_402;
            }
            else if (type == RaidType.Raid0 || type == RaidType.Raid5 || type == RaidType.Raid10)
            {
                warningText = L10N.IAStorUI.U_10_0_2;
            }

            SimplePopup popup = new SimplePopup(L10N.IAStorUI.U_1_0_400, L10N.IAStorUI.U_1_0_401, "CreateCompleteProcess", SimplePopupButton.Ok);
            if (warningText != null)
            {
                popup.AddContentItem(SimplePopupIcon.Info, warningText);
            }
            popup.OkButton.IsDefault = true;
            popup.ShowDialog();
        }
    }
}
