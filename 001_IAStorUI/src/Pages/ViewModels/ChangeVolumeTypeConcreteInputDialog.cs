/*
 * Fixes the input dialog's result type for changing a volume's type to an optional RAID level, a
 * sequence of drive ids, an optional strip size and a string, and passes construction to the base
 * dialog.
 */
using System;
using System.Collections.Generic;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SSI_Managed;
using Tuple = System.Tuple;
using Guid = SSI_Managed.Guid;

namespace IAStorUI.Pages.ViewModels
{
    public abstract class ChangeVolumeTypeConcreteInputDialog : InputDialog<Tuple<ssi_raid_level?, IEnumerable<Guid>, ssi_strip_size?, string>>
    {
        protected ChangeVolumeTypeConcreteInputDialog(
            SystemDataViewModel dataModel,
            MetroWindow parentWindow,
            MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
        }
    }
}
