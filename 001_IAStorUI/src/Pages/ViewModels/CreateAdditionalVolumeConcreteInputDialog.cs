/*
 * Abstract input dialog whose result is a tuple of name, RAID level and strip size; its
 * constructor only passes the data model, parent window and settings to InputDialog.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using DynamicData;
using DynamicData.Binding;
using QuadaNix.Data;
using QuadaNix.Helpers;
using QuadaNix.Model.Helpers;
using QuadaNix.Validation;
using L10N;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ReactiveUI;
using SSI_Managed;

namespace QuadaNix.Pages.ViewModels
{
    public abstract class CreateAdditionalVolumeConcreteInputDialog : InputDialog<Tuple<string, ssi_raid_level, ssi_strip_size>>
    {
        protected CreateAdditionalVolumeConcreteInputDialog(SystemDataViewModel dataModel, MetroWindow parentWindow, MetroDialogSettings settings) :
            base(dataModel, parentWindow, settings)
        {
        }
    }
}
