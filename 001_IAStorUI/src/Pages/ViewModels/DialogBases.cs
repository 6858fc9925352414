/*
 * Fixes the result type of the generic input dialog for two dialog families: a pair of booleans
 * and a sequence of SSI_Managed.Guid values. Their constructors only forward their arguments to
 * the base. A third abstract class adds nothing to ReactiveObject.
 */
using System;
using System.Collections.Generic;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;

namespace IAStorUI.Pages.ViewModels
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

public abstract class AddDrivesConcreteInputDialog : InputDialog<IEnumerable<SSI_Managed.Guid>>
{
    protected AddDrivesConcreteInputDialog(
        SystemDataViewModel dataModel,
        MetroWindow parentWindow,
        MetroDialogSettings settings)
        : base(dataModel, parentWindow, settings)
    {
    }
}

public abstract class ReactiveBaseMetroDialog : ReactiveObject
{
    protected ReactiveBaseMetroDialog()
    {
    }
}
}
