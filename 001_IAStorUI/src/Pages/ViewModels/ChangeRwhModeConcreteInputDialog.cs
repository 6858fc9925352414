/*
 * Fixes the input dialog's result type for changing the write-hole mode to a pair of an optional
 * policy and a drive id, and passes construction straight to the base dialog.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SSI_Managed;
using Tuple = System.Tuple;

namespace IAStorUI.Pages.ViewModels
{
    public abstract class ChangeRwhModeConcreteInputDialog : InputDialog<System.Tuple<ssi_rwh_policy?, Guid>>
    {
        protected ChangeRwhModeConcreteInputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
        : base(dataModel, parentWindow, settings)
        {
        }
    }
}
