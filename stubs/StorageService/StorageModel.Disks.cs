// Stand-in for the storage driver: the disk actions that more than one page of the console sends.
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>
        /// Clears a disk's metadata: it leaves its array, loses its data and is available. The
        /// system disk, and a member of an array whose volumes still need it, are refused.
        /// </summary>
        private bool apply(DiskReset action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            if (target == null || target.SystemDisk ||
                (target.ArrayId >= 0 && target.State == DiskState.Normal &&
                 mData.Volumes.Exists(v => v.ArrayId == target.ArrayId && v.State != VolumeState.Failed)))
            {
                return false;
            }
            leaveArray(target);
            target.State = DiskState.Normal;
            target.HasData = false;
            target.SmartEvent = false;
            return true;
        }
    }
}
