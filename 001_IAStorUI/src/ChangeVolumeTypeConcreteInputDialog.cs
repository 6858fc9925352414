namespace IAStorUI
{
    using System;
    using System.Collections.Generic;
    using IAStorUI.Model;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using SSI_Managed;
    using Guid = SSI_Managed.Guid;

    /// <summary>
    /// Change Volume Type Dialog
    /// Reports (RaidLevel, Array MemberEnum, StripeSize in KB)
    /// When a Volume does not exist, the Input Parameters are not Null; while if the Volume exists and Stripe Length is unchanged, the stripeSize value is Null
    /// In case of Any Error the result is set to Negative Result i.e. OldRaidLevel, MemberEnum.Empty, Null
    /// </summary>
    public abstract class ChangeVolumeTypeConcreteInputDialog : InputDialog<Tuple<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string>>
    {
        /// <summary>
        /// Constructor for Test Automation.
        /// </summary>
        /// <param name="dataModel">View model for system.</param>
        /// <param name="parentWindow">The owning MetroWindow.</param>
        /// <param name="settings">Dialog settings.</param>
        protected ChangeVolumeTypeConcreteInputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
        }
    }
}
