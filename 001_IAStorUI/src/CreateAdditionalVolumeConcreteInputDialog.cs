/*
 * Abstract base for the dialog that returns a name, RAID level and strip size; it only forwards
 * its data model, parent window and settings to InputDialog.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SSI_Managed;
using System;
using IAStorUI.Model;

namespace IAStorUI
{
    public abstract class CreateAdditionalVolumeConcreteInputDialog : InputDialog<Tuple<string, ssi_raid_level, ssi_strip_size>>
    {
        protected CreateAdditionalVolumeConcreteInputDialog(SystemDataViewModel dataModel,
            MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
        }
    }
}
