// Stand-in for the storage driver: creating volumes.
using System.Globalization;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>
        /// A volume on a new array of disks in no array, or in an array's free space. The disks'
        /// data is lost but for the disk whose data the volume keeps: the volume then migrates that
        /// data in. A RAID 5 volume initializes in the background.
        /// </summary>
        private bool apply(VolumeCreate action)
        {
            if (string.IsNullOrWhiteSpace(action.Name) || mData.Volumes.Any(v => v.VolumeName == action.Name))
            {
                return false;
            }

            VolumeTable volume;
            if (action.ArrayId >= 0)
            {
                ArrayTable array = mData.GetArrayById(action.ArrayId);
                if (array == null || array.FreeSize <= 0 || !hasFreeSlot(array.ControllerId) ||
                    array.DiskIds.Count < mData.RaidLevels.First(r => r.RaidLevel == action.RaidType).MinDisks)
                {
                    return false;
                }
                long size = action.SizeMB <= 0 || action.SizeMB > array.FreeSize ? array.FreeSize : action.SizeMB;
                array.FreeSize -= size;
                volume = new VolumeTable
                {
                    Id = nextDeviceId(),
                    ArrayId = array.Id,
                    VolumeName = action.Name,
                    RaidLevelId = mData.RaidLevels.First(r => r.RaidLevel == action.RaidType).Id,
                    SizeMB = size,
                    SystemVolume = false
                };
                mData.Volumes.Add(volume);
            }
            else
            {
                if (action.DiskIds == null || action.DiskIds.Length == 0 ||
                    !hasFreeSlot(mData.GetPortById(disk(action.DiskIds[0].ToString(CultureInfo.InvariantCulture)).PortId).ControllerId) ||
                    (action.KeepDataDiskId >= 0 && !action.DiskIds.Contains(action.KeepDataDiskId)))
                {
                    return false;
                }
                volume = createVolume(action.Name, action.RaidType, action.DiskIds, action.SizeMB);
                foreach (DiskTable member in mData.Disks.Where(d => d.ArrayId == volume.ArrayId && d.Id != action.KeepDataDiskId))
                {
                    member.HasData = false;
                }
            }

            volume.State = action.KeepDataDiskId >= 0 ? VolumeState.Generalization :
                           action.RaidType == RaidType.Raid5 ? VolumeState.BgInit : VolumeState.Normal;
            action.VolumeId = volume.Id;
            return true;
        }

        /// <summary>The controller takes another volume.</summary>
        private bool hasFreeSlot(int controllerId)
        {
            ControllerTable controller = mData.Controllers.First(c => c.Id == controllerId);
            return mData.Volumes.Count(v => mData.GetArrayById(v.ArrayId).ControllerId == controllerId) < controller.MaxVolumes;
        }
    }
}
