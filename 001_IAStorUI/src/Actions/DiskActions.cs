/*
 * Context-menu handlers for disk rows. Each method takes the control that raised the command,
 * reads its DataContext as a UI table, and then either opens a dialog or builds a storage action
 * keyed by an id and passes it to UIHelper.TheHelper.ApplyAction. When ApplyAction returns false,
 * a generic failure message is shown. The methods share no state and can be called in any order. A
 * sender that is not a Control, or whose DataContext is of another type, makes the handler return
 * without doing anything.
 */
namespace IAStorUI.Actions
{
    using IAStorUIHelper;
    using IAStorUtil;
    using IAStorUtil.StorageAction;

    /// <summary>
    /// Contains all logic relegated to the various context menu options for the disk.
    /// </summary>
    public static class DiskActions
    {
        /// <summary>
        /// Unlock Disk
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void UnlockDisk(object sender)
        {
            // The 'as' cast turns a null or non-Control sender into a silent no-op rather than an
            // exception. The handlers below use the same guard.
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    // Unlocking is delegated entirely to the modal UnlockDisk dialog; this handler
                    // applies no storage action of its own.
                    Pages.Dialogs.UnlockDisk unlockDisk = new Pages.Dialogs.UnlockDisk(disk);
                    unlockDisk.ShowDialog();
                }
            }
        }

        /// <summary>
        /// ResetDiskSmart on Disk
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ResetDiskSmart(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    // The action is passed by ref, so ApplyAction may replace the local reference.
                    // Success is judged only by its bool return, which decides whether the failure
                    // message appears.
                    IAStorUtil.StorageAction.BaseAction action = new DiskResetSmart(disk.Disk.Id);
                    if (!UIHelper.TheHelper.ApplyAction(ref action))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// ResetDiskToNormal on Disk
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ResetDiskToNormal(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    // Marking as normal is applied at once, with no confirmation popup, keyed by
                    // the disk's own id.
                    IAStorUtil.StorageAction.BaseAction action = new DiskMarkAsNormal(disk.Disk.Id);
                    if (!UIHelper.TheHelper.ApplyAction(ref action))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// ClearAndResetDisk on Disk
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ClearAndResetDisk(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    Pages.Dialogs.SimplePopup popup = new Pages.Dialogs.SimplePopup(
                        L10N.IAStorUI.U_1_0_311, L10N.IAStorUI.U_1_0_312, "TroubleshootDisks", Pages.Dialogs.SimplePopupButton.YesNo);
                    popup.AddContentItem(IAStorUI.Pages.Dialogs.SimplePopupIcon.Warning, L10N.IAStorUI.U_1_0_313);
                    // No is made the default button, so pressing Enter closes the popup without
                    // acting; only an explicit Yes reaches the reset.
                    popup.NoButton.IsDefault = true;
                    popup.ShowDialog();

                    if (popup.Result == Pages.Dialogs.SimplePopupResult.Yes)
                    {
                        // This is the same DiskReset action that ResetDiskToAvailable applies. The
                        // only difference on this path is the warning popup in front of it.
                        IAStorUtil.StorageAction.BaseAction action = new DiskReset(disk.Disk.Id);
                        if (!UIHelper.TheHelper.ApplyAction(ref action))
                        {
                            FailedAction.FailedActionMessage(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Active Port
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ActivatePort(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                // A disk whose port wrapper holds no port object is skipped. PortLocate is keyed
                // by the port's id, not the disk's.
                if (disk != null && disk.Port.Port != null)
                {
                    IAStorUtil.StorageAction.BaseAction action = new PortLocate(disk.Port.Port.Id);
                    if (!UIHelper.TheHelper.ApplyAction(ref action))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// Mark Disk as Spare
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void MarkDiskAsSpare(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    // The two strings and the help topic "ManageDiskMarkSpare" configure the
                    // popup; the warning text is added as a separate content item below it.
                    Pages.Dialogs.SimplePopup popUp = new IAStorUI.Pages.Dialogs.SimplePopup(L10N.IAStorUI.U_1_0_86, L10N.IAStorUI.U_1_0_87, "ManageDiskMarkSpare", IAStorUI.Pages.Dialogs.SimplePopupButton.YesNo);
                    popUp.AddContentItem(IAStorUI.Pages.Dialogs.SimplePopupIcon.Warning, L10N.IAStorUI.U_1_0_88);

                    //// Default to No
                    popUp.NoButton.IsDefault = true;

                    // ShowDialog blocks until the popup closes, so Result is read only after the
                    // user has answered.
                    popUp.ShowDialog();

                    //// If Yes is the result finish the DiskMarkAsSpare
                    if (popUp.Result == Pages.Dialogs.SimplePopupResult.Yes)
                    {
                        // Reached only on Yes; closing the popup any other way leaves the disk
                        // unchanged.
                        IAStorUtil.StorageAction.BaseAction action = new DiskMarkAsSpare(disk.Disk.Id);
                        if (!UIHelper.TheHelper.ApplyAction(ref action))
                        {
                            FailedAction.FailedActionMessage(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ResetDiskToAvailable on Disk
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ResetDiskToAvailable(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                UIDiskTable disk = (sender as System.Windows.Controls.Control).DataContext as UIDiskTable;
                if (disk != null)
                {
                    // Same DiskReset as ClearAndResetDisk, but applied immediately without asking
                    // the user.
                    IAStorUtil.StorageAction.BaseAction action = new DiskReset(disk.Disk.Id);
                    if (!UIHelper.TheHelper.ApplyAction(ref action))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        #region UI Name Switching For The Recovery Volume.

        /// <summary>
        /// Toggle RecoveryVolume (data, recovery names) in GUI only
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void ToggleRecoveryVolumeFiles(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                // Stays null if neither lookup below finds a recovery volume, in which case the
                // handler applies nothing.
                UIRecoveryVolumeTable theTable = null;

                // The command can come from two kinds of rows: a member disk of an array, or the
                // recovery volume row itself. The disk case is tried first.
                UIArrayDiskTable diskTable = (sender as System.Windows.Controls.Control).DataContext as UIArrayDiskTable;
                if (diskTable != null)
                {
                    UIArrayTable array = diskTable.ParentArray;
                    // Takes the first volume in the parent array that is a UIRecoveryVolumeTable.
                    // For example, with volumes [plain, recovery, recovery], the second one is
                    // used and the scan stops there.
                    foreach (UIVolumeTable volume in array.ArrayVolumes)
                    {
                        UIRecoveryVolumeTable volTable = volume as UIRecoveryVolumeTable;
                        if (volTable != null)
                        {
                            theTable = volTable;
                            break;
                        }
                    }
                }
                else
                {
                    // Fallback for when the row is not an array disk; any other DataContext type
                    // leaves theTable null.
                    UIRecoveryVolumeTable voll = (sender as System.Windows.Controls.Control).DataContext as UIRecoveryVolumeTable;
                    if (voll != null)
                    {
                        theTable = voll;
                    }
                }

                if (theTable != null)
                {
                    // The toggle is keyed by the recovery volume's id, whichever row the command
                    // came from.
                    IAStorUtil.StorageAction.BaseAction action = new VolumeIrrtToggleMountPartner(theTable.Volume.Id);
                    if (!UIHelper.TheHelper.ApplyAction(ref action))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        #endregion
    }
}
