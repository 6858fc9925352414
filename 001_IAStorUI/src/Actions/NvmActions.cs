/*
 * Static command handlers for an NVM cache. Each one takes the control that raised the command and
 * reads a UINvmTable from its DataContext. If either cast fails, the handler does nothing. Two
 * handlers only open an NvmAssociate dialog. The others first ask for confirmation in a
 * SimplePopup, and only when its Result is Yes do they build an action and pass it to
 * UIHelper.TheHelper.ApplyAction. When that call returns false, FailedAction's message is shown.
 * The handlers share no state.
 */
namespace IAStorUI.Actions
{
 using IAStorUI.Pages.Dialogs;
 using IAStorUIHelper;
 using IAStorUtil;
 using IAStorUtil.StorageAction;
 using System.Windows.Controls;

 public static class NvmActions
 {
 /// <summary>
 /// The command action for EnableNvm.
 /// </summary>
 /// <param name="sender">The source object.</param>
 public static void EnableNvm(object sender)
 {
 // The as-cast yields null for a sender that is not a Control, so the handler returns quietly
 // instead of throwing.
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 // EnableNvm passes only the table; AssociateAnotherVolume passes true as an extra argument, which
 // is the only difference between the two.
 NvmAssociate dlg = new NvmAssociate(uiNvmTable);

 dlg.ShowDialog();
 }
 }
 }

 /// <summary>
 ///	The command action for EnableSafeMode.
 /// </summary>
 /// <param name="sender">The source object.</param>
 public static void EnableSafeMode(object sender)
 {
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 SimplePopup dlg = new SimplePopup(
 L10N.IAStorUI.U_9_5_204,
 L10N.IAStorUI.U_9_5_205,
 "AccelerateFlashMemoryEnable",
 SimplePopupButton.YesNo);

 // Yes is the default button here, so pressing Enter confirms.
 dlg.YesButton.IsDefault = true;

 // The extra info item appears only when the cache is currently Pinned.
 if (uiNvmTable.Nvm.State == NvmState.Pinned)
 {
 dlg.AddContentItem(SimplePopupIcon.Info, L10N.IAStorUI.U_9_5_202);
 }

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 NvmStateChange action = new NvmStateChange();

 // VolumeId is the cache's associated device and NvmId is the cache itself. Both come from the
 // same Nvm object.
 action.VolumeId = uiNvmTable.Nvm.AssociatedDeviceId;
 action.NewState = NvmState.UnPinned;

 action.NvmId = uiNvmTable.Nvm.Id;

 // ApplyAction takes its argument by ref, and a ref argument must match the parameter type
 // exactly, so the action is first stored in a BaseAction local.
 BaseAction baseAction = action;

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 }
 }
 }
 }
 }

 /// <summary>
 ///	The command action for EnablePerformanceMode.
 /// </summary>
 /// <param name="sender">The source object.</param>
 public static void EnablePerformanceMode(object sender)
 {
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 SimplePopup dlg = new SimplePopup(
 L10N.IAStorUI.U_9_5_190,
 L10N.IAStorUI.U_9_5_191,
 "AccelerateFlashMemoryEnable",
 SimplePopupButton.YesNo);

 dlg.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.U_9_5_186);
 // Unlike EnableSafeMode, No is the default here, so Enter declines. A warning item is also shown
 // before the question.
 dlg.NoButton.IsDefault = true;

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 NvmStateChange action = new NvmStateChange();

 action.VolumeId = uiNvmTable.Nvm.AssociatedDeviceId;
 action.NewState = NvmState.Pinned;

 action.NvmId = uiNvmTable.Nvm.Id;

 BaseAction baseAction = action;

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 }
 }
 }
 }
 }

 /// <summary>
 ///	The command action for DisableNvm.
 /// </summary>
 /// <param name="sender">The source object.</param>
 public static void DisableNvm(object sender)
 {
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 SimplePopup dlg = new SimplePopup(
 L10N.IAStorUI.U_9_5_200,
 L10N.IAStorUI.U_9_5_201,
 "AccelerateFlashMemoryDisable",
 SimplePopupButton.YesNo);

 // The info item is always shown; the second item is added only in the Pinned state.
 dlg.AddContentItem(SimplePopupIcon.Info, L10N.IAStorUI.U_9_5_203);
 if (uiNvmTable.Nvm.State == NvmState.Pinned)
 {
 dlg.AddContentItem(SimplePopupIcon.None, L10N.IAStorUI.U_9_5_202);
 }

 dlg.YesButton.IsDefault = true;

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 NvmStateChange action = new NvmStateChange();

 action.VolumeId = uiNvmTable.Nvm.AssociatedDeviceId;
 action.NewState = NvmState.Offline;

 action.NvmId = uiNvmTable.Nvm.Id;

 BaseAction baseAction = action;

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 }
 }
 }
 }
 }

 public static void DisassociateNvm(object sender)
 {
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 // Any of the three pinned-like states selects the warning text below, and every other state
 // selects the info text. For example, PinnedNotEnough gives a warning.
 bool pinned = false;
 if (uiNvmTable.Nvm.State == NvmState.PinnedNotEnough
 || uiNvmTable.Nvm.State == NvmState.PricesslyPinned
 || uiNvmTable.Nvm.State == NvmState.Pinned)
 {
 pinned = true;
 }

 SimplePopup dlg = new SimplePopup(
 L10N.IAStorUI.U_9_5_215,
 L10N.IAStorUI.U_9_5_212,
 "TroubleshootingFlashMemory",
 SimplePopupButton.YesNo);

 // No is the default in all three branches below.
 dlg.NoButton.IsDefault = true;
 // MissingVolume is checked before CachedTableType. So a Disk table with a missing volume still
 // takes this branch and is disassociated by the NVM's own Id rather than by its associated
 // device.
 if (uiNvmTable.Nvm.MissingVolume == true)
 {
 if (pinned == true)
 {
 dlg.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.U_9_5_214);
 }
 else
 {
 dlg.AddContentItem(SimplePopupIcon.Info, L10N.IAStorUI.U_9_5_217);
 }

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 BaseAction baseAction = new NvmDisassociate(uiNvmTable.Nvm.Id);

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 return;
 }
 }
 }
 else if (uiNvmTable.CachedTableType == NvmCachedTableType.Disk)
 {
 if (pinned == true)
 {
 dlg.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.U_9_5_211);
 }
 else
 {
 dlg.AddContentItem(SimplePopupIcon.Info, L10N.IAStorUI.U_9_5_218);
 }

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 // For a Disk table, the action targets the associated device id rather than the NVM Id.
 BaseAction baseAction = new DiskDisassociateNvm(uiNvmTable.Nvm.AssociatedDeviceId);

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 return;
 }
 }
 }
 else
 {
 // This branch shows the same texts as the missing-volume branch, but it uses
 // VolumeDisassociateNvm on the associated device id.
 if (pinned == true)
 {
 dlg.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.U_9_5_214);
 }
 else
 {
 dlg.AddContentItem(SimplePopupIcon.Info, L10N.IAStorUI.U_9_5_217);
 }

 dlg.ShowDialog();

 if (dlg.Result == SimplePopupResult.Yes)
 {
 BaseAction baseAction = new VolumeDisassociateNvm(uiNvmTable.Nvm.AssociatedDeviceId);

 if (UIHelper.TheHelper.ApplyAction(ref baseAction) == false)
 {
 FailedAction.FailedActionMessage();
 }
 }
 }
 }
 }
 }

 /// <summary>
 ///	The command action for AssociateAnotherVolume.
 /// </summary>
 /// <param name="sender">The source object.</param>
 public static void AssociateAnotherVolume(object sender)
 {
 Control sourceControl = sender as Control;

 if (sourceControl != null)
 {
 UINvmTable uiNvmTable = sourceControl.DataContext as UINvmTable;

 if (uiNvmTable != null)
 {
 NvmAssociate dlg = new NvmAssociate(uiNvmTable, true);

 dlg.ShowDialog();
 }
 }
 }
 }
}
