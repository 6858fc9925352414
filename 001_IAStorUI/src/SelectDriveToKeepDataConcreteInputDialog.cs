using IAStorUI.Model;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SSI_Managed;

#pragma warning disable CA1000 // Do not declare static members on generic types

namespace IAStorUI
{
    // hack to get around DynamicData not supporting PagedCollection and the need to dynamically acquire it
    // code for dialog constructed by code-behind, subclass parameter created by XAML breaking the parameter design
    // this eliminates the need for copy-pasting the existing concrete
    public abstract class SelectDriveToKeepDataConcreteInputDialog : InputDialog<DriveViewModel>
    {
        /// <summary>
        /// Non-generic base with a protected constructor that only forwards to InputDialog, so a
        /// XAML-declared subclass needs no type arguments.
        /// </summary>
        protected SelectDriveToKeepDataConcreteInputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        { }
    }
}
