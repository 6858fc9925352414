/*
 * Specializes the generic input dialog so its result is a pair of booleans, and passes the view
 * model, parent window and settings straight to the base.
 */
using IAStorUI.Model;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using System;
using System.Windows;

namespace IAStorUI
{
    public abstract class VerifyRepairConcreteInputDialog : InputDialog<Tuple<bool, bool>>
    {
        protected VerifyRepairConcreteInputDialog(
            SystemDataViewModel dataModel,
            MetroWindow parentWindow,
            MetroDialogSettings settings)
            : base(dataModel, parentWindow, settings)
        {
        }
    }
}
