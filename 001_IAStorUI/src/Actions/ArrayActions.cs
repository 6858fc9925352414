namespace IAStorUI.Actions
{
    using System;
    using IAStorUIHelper;
    using IAStorUtil.StorageAction;

    /// <summary>
    /// Contains all logic relegated to the various context menu options for Array.
    /// </summary>
    public static class ArrayActions
    {
        /// <summary>
        /// Processes EnableDiskDataCache action for array
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void EnableDiskDataCache(object sender)
        {
            // Only a Control has a DataContext. Any other sender, including null, is ignored
            // without doing anything.
            if (sender as System.Windows.Controls.Control != null)
            {
                // The context menu's DataContext must be an array row. For any other row type the
                // handler does nothing.
                UIArrayTable array = (sender as System.Windows.Controls.Control).DataContext as UIArrayTable;
                if (array != null)
                {
                    // Show pop-up dialog box with warning messages
                    Pages.Dialogs.SimplePopup popUp = new IAStorUI.Pages.Dialogs.SimplePopup(
                        L10N.IAStorUI.U_1_0_320, L10N.IAStorUI.U_1_0_321, "ManageArrayDiskCache", IAStorUI.Pages.Dialogs.SimplePopupButton.YesNo);

                    // The warning line goes under the title and message, before the dialog is
                    // shown.
                    popUp.AddContentItem(Pages.Dialogs.SimplePopupIcon.Warning, L10N.IAStorUI.U_1_0_322);
                    //// Default to Yes
                    popUp.YesButton.IsDefault = true;
                    // Modal, so Result is final by the time the next line reads it.
                    popUp.ShowDialog();

                    // If Yes is the result finish Enabling the write cache on PDD
                    if (popUp.Result == Pages.Dialogs.SimplePopupResult.Yes)
                    {
                        // The action targets the array by id, so write caching changes for every
                        // disk in that array.
                        IAStorUtil.StorageAction.BaseAction action = new ArrayEnableWriteCache(array.Array.Id);
                        // ApplyAction takes the base type by ref, which is why the action is first
                        // assigned to a BaseAction variable.
                        if (!UIHelper.TheHelper.ApplyAction(ref action))
                        {
                            // A false return shows the generic failure message. Nothing is
                            // retried.
                            FailedAction.FailedActionMessage(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes DisableDiskDataCache action for array
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void DisableDiskDataCache(object sender)
        {
            // Mirrors EnableDiskDataCache. Only a Control sender bound to a UIArrayTable goes
            // further.
            if (sender as System.Windows.Controls.Control != null)
            {
                UIArrayTable array = (sender as System.Windows.Controls.Control).DataContext as UIArrayTable;
                if (array != null)
                {
                    // Show pop-up dialog box with warning messages
                    Pages.Dialogs.SimplePopup popUp = new IAStorUI.Pages.Dialogs.SimplePopup(
                        L10N.IAStorUI.U_1_0_323, L10N.IAStorUI.U_1_0_324, "ManageArrayDiskCache", IAStorUI.Pages.Dialogs.SimplePopupButton.YesNo);

                    popUp.AddContentItem(Pages.Dialogs.SimplePopupIcon.Warning, L10N.IAStorUI.U_1_0_325);
                    //// Default to Yes
                    popUp.YesButton.IsDefault = true;
                    // Modal. Result is read only after the user closes the dialog.
                    popUp.ShowDialog();

                    // If Yes is the result finish Disabling the write cache on PDD
                    if (popUp.Result == Pages.Dialogs.SimplePopupResult.Yes)
                    {
                        // Disables write caching across the whole array, identified by its id.
                        IAStorUtil.StorageAction.BaseAction action = new ArrayDisableWriteCache(array.Array.Id);
                        if (!UIHelper.TheHelper.ApplyAction(ref action))
                        {
                            FailedAction.FailedActionMessage(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes AddDisk action for array
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void AddDisk(object sender)
        {
            // Stays null unless the DataContext resolves to an array, either directly or through a
            // volume's parent.
            UIArrayTable arrTbl = null;
            if (sender as System.Windows.Controls.Control != null)
            {
                arrTbl = (sender as System.Windows.Controls.Control).DataContext as UIArrayTable;

                //// If this is null assume the caller passed in a UIVolumeTable
                if (arrTbl == null)
                {
                    // Volume rows reuse this menu item, so the parent array of the volume is the
                    // one that gets the disk.
                    UIVolumeTable volume = (sender as System.Windows.Controls.Control).DataContext as UIVolumeTable;
                    if (volume != null)
                    {
                        // ParentArray may itself be null. The check below then skips the dialog.
                        arrTbl = volume.ParentArray;
                    }
                }

                if (arrTbl != null)
                {
                    // The AddDisk dialog takes care of disk selection and applying the change.
                    Pages.Dialogs.AddDisk dlg = new Pages.Dialogs.AddDisk(arrTbl);
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Processes CreateAnotherVolume for array
        /// </summary>
        /// <param name="sender">The menu item or context menu.</param>
        public static void CreateAnotherVolume(object sender)
        {
            if (sender as System.Windows.Controls.Control != null)
            {
                // Only array rows open this dialog. Other DataContext types are ignored.
                UIArrayTable arrTbl = (sender as System.Windows.Controls.Control).DataContext as UIArrayTable;
                if (arrTbl != null)
                {
                    Pages.Dialogs.CreateAnotherVolume dlg = new Pages.Dialogs.CreateAnotherVolume(arrTbl);
                    dlg.ShowDialog();
                }
            }
        }
    }
}
