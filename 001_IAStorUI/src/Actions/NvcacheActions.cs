/*
 * Click handlers for NV cache rows in the UI, each receiving the clicked element as sender and
 * reading the UINvcacheTable bound to its DataContext. If either the cast to Control or the cast
 * of DataContext fails, the handler does nothing. Two handlers open the NVCacheEnableAcceleration
 * window, one with Full mode and one with Custom mode, and another opens the reset dialog. The
 * other four first ask for confirmation through a modal Yes/No SimplePopup, then call an action on
 * the table and show a generic failure message when that action returns false. The class is static
 * and holds no state, so handlers share nothing beyond the table object they are given.
 */
using System;
using System.Windows.Controls;
using IAStorUI.Pages.Dialogs;

namespace IAStorUI.Actions
{
    /// <summary>
    /// Container for button click events
    /// </summary>
    public static class NvcacheActions
    {
        #region NVCache, No Acceleration
        /// <summary>
        /// Launch EnableAcceleration window
        /// </summary>
        /// <param name="sender">MenuItem which was clicked</param>
        public static void EnableNVCache(object sender)
        {
            // The `as` cast yields null both for a null sender and for a sender that is not a
            // Control, so the method returns quietly instead of throwing.
            Control control = sender as Control;
            if (control != null)
            {
                // The row being acted on travels through the clicked element's DataContext; any
                // other bound type also yields null, and then no window opens.
                IAStorUIHelper.UINvcacheTable nvcache = control.DataContext as IAStorUIHelper.UINvcacheTable;

                if (nvcache != null)
                {
                    // Passing Full here and Custom in AccelerateDevice is the only difference
                    // between the two launchers; ShowDialog blocks until the window closes.
                    NVCacheEnableAcceleration win = new NVCacheEnableAcceleration(nvcache, AccelerationMode.Full);
                    win.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Launch ResetSsdToAvailable window
        /// </summary>
        /// <param name="sender">MenuItem which was clicked</param>
        public static void ResetSsdToAvailable(object sender)
        {
            Control control = sender as Control;
            // This is the same two-step cast as in EnableNVCache folded into one expression; a
            // null control short-circuits to a null table.
            IAStorUIHelper.UINvcacheTable nvcache = !object.ReferenceEquals(null, control) ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;
            if (nvcache != null)
            {
                // The table only decides whether this dialog opens, because the window is
                // constructed with no arguments.
                ResetSsdToAvailable win = new ResetSsdToAvailable();
                win.ShowDialog();
            }
        }
        #endregion

        #region NVCache, NVC_ACCELERATION Acceleration
        /// <summary>
        /// Launches warning message before disable acceleration
        /// </summary>
        /// <param name="sender">Button or MenuItem which was clicked</param>
        public static void DisableAcceleration(object sender)
        {
            Control control = sender as Control;
            IAStorUIHelper.UINvcacheTable nvcache = !object.ReferenceEquals(null, control) ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;

            if (nvcache != null)
            {
                // The third argument is a fixed key that differs per handler, except that
                // EnableEnhanced and EnableMaximized both pass the same value.
                SimplePopup popup = new SimplePopup(
                    IAStorUI.L10N.IAStorUI.U_10_5_36,
                    IAStorUI.L10N.IAStorUI.U_10_5_37,
                    "AccelerateDisableCache",
                    SimplePopupButton.YesNo);

                popup.AddContentItem(SimplePopupIcon.Info, IAStorUI.L10N.IAStorUI.U_10_5_38);
                // With an Info icon the prompt is informational, so Yes is made the default and
                // pressing Enter confirms.
                popup.YesButton.IsDefault = true;
                popup.ShowDialog();

                // Any result other than Yes, including closing the popup, leaves the cache
                // unchanged.
                if (popup.Result == SimplePopupResult.Yes)
                {
                    // The flag is cleared before the action runs, and this method does not set it
                    // back when the action returns false.
                    nvcache.CanClickDisableCache = false;

                    // A false return is the only failure this method handles; the failure message
                    // is shown with a null argument and no details.
                    if (!nvcache.DisableAccelerationAction())
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// Launches warning message before removing the caching association
        /// </summary>
        /// <param name="sender">Button or Menuitem which was clicked</param>
        public static void DisassociateCache(object sender)
        {
            Control control = sender as Control;
            IAStorUIHelper.UINvcacheTable nvcache = !object.ReferenceEquals(null, control) ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;

            if (nvcache != null)
            {
                SimplePopup popup = new SimplePopup(
                    IAStorUI.L10N.IAStorUI.U_10_5_46,
                    IAStorUI.L10N.IAStorUI.U_10_5_47,
                    "AccelerateDisassociate",
                    SimplePopupButton.YesNo);

                popup.AddContentItem(SimplePopupIcon.Warning, IAStorUI.L10N.IAStorUI.U_10_5_48);
                // Removing the association carries a Warning icon, so No is the default and
                // pressing Enter cancels.
                popup.NoButton.IsDefault = true;
                popup.ShowDialog();

                if (popup.Result == SimplePopupResult.Yes)
                {
                    if (!nvcache.DisassociateAction())
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// Action fired when Enhanced is clicked
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        public static void EnableEnhanced(object sender)
        {
            Control control = sender as Control;
            IAStorUIHelper.UINvcacheTable nvcache = !object.ReferenceEquals(null, control) ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;

            if (nvcache != null)
            {
                SimplePopup popup = new SimplePopup(
                    IAStorUI.L10N.IAStorUI.U_9_5_204,
                    IAStorUI.L10N.IAStorUI.U_10_5_44,
                    "AccelerateChangeMode",
                    SimplePopupButton.YesNo);

                popup.AddContentItem(SimplePopupIcon.Info, IAStorUI.L10N.IAStorUI.U_10_5_38);
                popup.YesButton.IsDefault = true;
                popup.ShowDialog();

                if (popup.Result == SimplePopupResult.Yes)
                {
                    // Enhanced is passed directly as the target mode; on Yes, a false return shows
                    // the same failure message used by the other handlers.
                    if (!nvcache.SwitchAccelerationModeAction(IAStorUtil.NVCacheMode.Enhanced))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }

        /// <summary>
        /// Action fired when Maximized is clicked
        /// </summary>
        /// <param name="sender">The button that was clicked</param>
        public static void EnableMaximized(object sender)
        {
            Control control = sender as Control;
            IAStorUIHelper.UINvcacheTable nvcache = !object.ReferenceEquals(null, control) ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;

            if (nvcache != null)
            {
                SimplePopup popup = new SimplePopup(
                    IAStorUI.L10N.IAStorUI.U_9_5_190,
                    IAStorUI.L10N.IAStorUI.U_10_5_45,
                    "AccelerateChangeMode",
                    SimplePopupButton.YesNo);

                popup.AddContentItem(SimplePopupIcon.Warning, IAStorUI.L10N.IAStorUI.U_9_5_186);
                // Like the disassociate prompt, this switch carries a Warning icon and defaults to
                // No, unlike the Enhanced switch which defaults to Yes.
                popup.NoButton.IsDefault = true;
                popup.ShowDialog();

                if (popup.Result == SimplePopupResult.Yes)
                {
                    // The Maximized button maps to NVCacheMode.Maximized, and the Enhanced button
                    // maps to NVCacheMode.Enhanced.
                    if (!nvcache.SwitchAccelerationModeAction(IAStorUtil.NVCacheMode.Maximized))
                    {
                        FailedAction.FailedActionMessage(null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Action fired when 'Accelerate Device' is clicked
        /// </summary>
        /// <param name="sender">the button that was clicked</param>
        public static void AccelerateDevice(object sender)
        {
            Control control = sender as Control;
            // A plain != null test stands in for ReferenceEquals here; otherwise the lookup
            // matches the other handlers.
            IAStorUIHelper.UINvcacheTable nvcache = control != null ? control.DataContext as IAStorUIHelper.UINvcacheTable : null;
            if (nvcache != null)
            {
                // Custom mode opens the same window as EnableNVCache, with the same table, only a
                // different AccelerationMode.
                NVCacheEnableAcceleration win = new NVCacheEnableAcceleration(nvcache, AccelerationMode.Custom);
                win.ShowDialog();
            }
        }
        #endregion
    }
}
