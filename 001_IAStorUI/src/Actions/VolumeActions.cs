using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using IAStorUI.Pages.Dialogs;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace IAStorUI.Actions
{
    /// <summary>What the Status page's volume buttons do; the sender's data is the volume's row.</summary>
    public static class VolumeActions
    {
        /// <summary>Rebuilds a degraded volume onto a spare, else onto the first disk in no array that is big enough.</summary>
        public static void RebuildVolume(object sender)
        {
            UIVolumeTable volume = volumeOf(sender);
            if (volume == null)
            {
                return;
            }
            long needed = volume.ParentArray.ArrayDisks.Select(d => d.Disk.TotalMB).DefaultIfEmpty(0).Min();
            UIDiskTable target = UIHelper.TheHelper.AvailableDisks
                .Where(d => d.Disk.State == DiskState.Normal && !d.Disk.SystemDisk && d.Disk.TotalMB >= needed &&
                            (d.Disk.Usage == DiskUsage.Spare || d.Disk.Usage == DiskUsage.Available))
                .OrderBy(d => d.Disk.Usage == DiskUsage.Spare ? 0 : 1)
                .FirstOrDefault();
            if (target == null)
            {
                FailedAction.FailedActionMessage(sender, L10N.IAStorUI.REBUILD_NO_DISK);
                return;
            }

            var popup = new SimplePopup(L10N.IAStorUI.REBUILD_TITLE,
                                        string.Format(CultureInfo.CurrentCulture, L10N.IAStorUI.REBUILD_TEXT, volume, target),
                                        "TroubleshootDisks", SimplePopupButton.YesNo);
            popup.AddContentItem(SimplePopupIcon.Warning, L10N.IAStorUI.REBUILD_WARNING);
            popup.NoButton.IsDefault = true;
            popup.ShowDialog();
            if (popup.Result == SimplePopupResult.Yes)
            {
                apply(sender, new VolumeRebuild { VolumeId = volume.Id, DiskId = target.Id });
            }
        }

        /// <summary>Returns a failed volume whose disks are all back to normal.</summary>
        public static void ResetToNormal(object sender)
        {
            UIVolumeTable volume = volumeOf(sender);
            if (volume != null)
            {
                apply(sender, new VolumeMarkAsNormal(volume.Id));
            }
        }

        /// <summary>Stops the operation running on the volume.</summary>
        public static void CancelOperation(object sender)
        {
            UIVolumeTable volume = volumeOf(sender);
            if (volume != null)
            {
                apply(sender, new VolumeCancelOperation(volume.Id));
            }
        }

        /// <summary>Copies a recovery volume's master disk to its recovery disk now.</summary>
        public static void Sync(object sender)
        {
            UIVolumeTable volume = volumeOf(sender);
            if (volume != null)
            {
                apply(sender, new VolumeSync(volume.Id));
            }
        }

        /// <summary>Copies a recovery volume's recovery disk back to its master disk.</summary>
        public static void ReverseSync(object sender)
        {
            UIVolumeTable volume = volumeOf(sender);
            if (volume != null)
            {
                apply(sender, new VolumeReverseSync(volume.Id));
            }
        }

        private static UIVolumeTable volumeOf(object sender)
        {
            var control = sender as Control;
            return control == null ? null : control.DataContext as UIVolumeTable;
        }

        private static void apply(object sender, BaseAction action)
        {
            if (!UIHelper.TheHelper.ApplyAction(ref action))
            {
                FailedAction.FailedActionMessage(sender);
            }
        }
    }
}
