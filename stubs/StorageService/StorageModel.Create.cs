// Stand-in for the storage driver: creating volumes.
using System.Collections.Generic;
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
        /// data in. A RAID 5 volume initializes in the background. Refused: a name that is taken,
        /// a controller with no free volume slot, a number of disks that does not suit the level,
        /// disks on two controllers, a recovery volume without its master (the kept disk), a
        /// recovery volume or a kept disk in an array's free space, a system disk whose data is not
        /// kept, a kept disk larger than another member or a volume smaller than it, and an array
        /// with a disk that is not normal.
        /// </summary>
        private bool apply(VolumeCreate action)
        {
            RaidLevelTable level = mData.RaidLevels.FirstOrDefault(r => r.RaidLevel == action.RaidType);
            if (level == null || string.IsNullOrWhiteSpace(action.Name) || mData.Volumes.Any(v => v.VolumeName == action.Name))
            {
                return false;
            }

            VolumeTable volume;
            if (action.ArrayId >= 0)
            {
                ArrayTable array = mData.GetArrayById(action.ArrayId);
                if (array == null || array.FreeSize <= 0 || !hasFreeSlot(array.ControllerId) ||
                    action.RaidType == RaidType.Recovery || action.KeepDataDiskId >= 0 ||
                    !level.FitsDiskCount(array.DiskIds.Count) || array.DiskIds.Any(id => mData.GetDiskById(id).State != DiskState.Normal))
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
                    RaidLevelId = level.Id,
                    SizeMB = size,
                    SystemVolume = false
                };
                mData.Volumes.Add(volume);
            }
            else
            {
                if (action.DiskIds == null || !level.FitsDiskCount(action.DiskIds.Length))
                {
                    return false;
                }
                List<DiskTable> disks = action.DiskIds.Select(id => disk(id.ToString(CultureInfo.InvariantCulture))).ToList();
                DiskTable kept = disks.FirstOrDefault(d => d.Id == action.KeepDataDiskId);
                if (disks.Select(d => mData.GetPortById(d.PortId).ControllerId).Distinct().Count() != 1 ||
                    !hasFreeSlot(mData.GetPortById(disks[0].PortId).ControllerId) ||
                    (action.KeepDataDiskId >= 0 && kept == null) ||
                    (action.RaidType == RaidType.Recovery && kept == null) ||
                    disks.Any(d => d.SystemDisk && d != kept) ||
                    (kept != null && (disks.Any(d => d.TotalMB < kept.TotalMB) || (action.SizeMB > 0 && action.SizeMB < kept.TotalMB))))
                {
                    return false;
                }
                volume = createVolume(action.Name, action.RaidType, action.DiskIds, action.SizeMB);
                foreach (DiskTable member in disks.Where(d => d != kept))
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
