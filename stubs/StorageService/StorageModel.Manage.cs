// Stand-in for the storage driver: the array and disk actions of the console's Manage page.
using System.Collections.Generic;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>How many ticks a port's disk shows where it is.</summary>
        private const int LocateTicks = 10;

        /// <summary>The ports whose disk shows where it is, with the ticks left.</summary>
        private readonly Dictionary<int, int> mLocating = new Dictionary<int, int>();

        private bool apply(ArrayEnableWriteCache action)
        {
            return setWriteCache(action.ArrayId, true);
        }

        private bool apply(ArrayDisableWriteCache action)
        {
            return setWriteCache(action.ArrayId, false);
        }

        private bool setWriteCache(int arrayId, bool enabled)
        {
            ArrayTable array = mData.GetArrayById(arrayId);
            if (array == null)
            {
                return false;
            }
            array.WriteCacheEnabled = enabled;
            return true;
        }

        /// <summary>
        /// Disks in no array join an array of RAID 0 and RAID 5 volumes on their controller, and
        /// lose their data; the volumes grow by the disks' share and migrate onto them. Busy or
        /// unhealthy volumes, and disks smaller than the members, are refused.
        /// </summary>
        private bool apply(ArrayAddDisk action)
        {
            ArrayTable array = mData.GetArrayById(action.ArrayId);
            List<DiskTable> members = mData.Disks.Where(d => array != null && d.ArrayId == array.Id).ToList();
            if (members.Count == 0 || action.DiskIds == null || action.DiskIds.Length == 0 ||
                action.DiskIds.Distinct().Count() != action.DiskIds.Length)
            {
                return false;
            }
            List<DiskTable> added = action.DiskIds.Select(id => mData.GetDiskById(id)).ToList();
            List<VolumeTable> volumes = mData.Volumes.Where(v => v.ArrayId == array.Id).ToList();
            long smallest = members.Min(d => d.TotalMB);
            if (added.Any(d => d == null || d.Usage != DiskUsage.Available || d.State != DiskState.Normal || d.SystemDisk ||
                               d.TotalMB < smallest || mData.GetPortById(d.PortId).ControllerId != array.ControllerId) ||
                volumes.Count == 0 || volumes.Any(v => v.State != VolumeState.Normal ||
                                                       (levelOf(v) != RaidType.Raid0 && levelOf(v) != RaidType.Raid5)))
            {
                return false;
            }

            int before = members.Count;
            int after = before + added.Count;
            foreach (VolumeTable volume in volumes)
            {
                volume.SizeMB = grown(volume.SizeMB, levelOf(volume), before, after);
                volume.State = VolumeState.Generalization;
                volume.PercentComplete = 0;
            }
            RaidType first = levelOf(volumes[0]);
            array.SizeMB = grown(array.SizeMB, first, before, after);
            array.FreeSize = grown(array.FreeSize, first, before, after);
            foreach (DiskTable disk in added)
            {
                disk.ArrayId = array.Id;
                disk.Usage = DiskUsage.ArrayMember;
                disk.HasData = false;
                array.DiskIds.Add(disk.Id);
            }
            return true;
        }

        private RaidType levelOf(VolumeTable volume)
        {
            return mData.GetRaidLevelById(volume.RaidLevelId).RaidLevel;
        }

        /// <summary>A size on <paramref name="before"/> disks, on <paramref name="after"/> disks: RAID 5 keeps one disk for parity.</summary>
        private static long grown(long size, RaidType level, int before, int after)
        {
            int parity = level == RaidType.Raid5 ? 1 : 0;
            return size * (after - parity) / (before - parity);
        }

        /// <summary>An available disk becomes a spare, but for the system disk.</summary>
        private bool apply(DiskMarkAsSpare action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            if (target == null || target.Usage != DiskUsage.Available || target.State != DiskState.Normal || target.SystemDisk)
            {
                return false;
            }
            target.Usage = DiskUsage.Spare;
            return true;
        }

        /// <summary>The disk on the port shows where it is for <see cref="LocateTicks"/> ticks; a port with no disk is refused.</summary>
        private bool apply(PortLocate action)
        {
            PortTable port = mData.GetPortById(action.PortId);
            if (port == null || !mData.Disks.Any(d => d.PortId == port.Id))
            {
                return false;
            }
            port.Locating = true;
            mLocating[port.Id] = LocateTicks;
            return true;
        }

        /// <summary>Counts the locating ports down a tick; true when one stopped.</summary>
        private bool tickLocating()
        {
            bool stopped = false;
            foreach (int portId in mLocating.Keys.ToList())
            {
                if (--mLocating[portId] > 0)
                {
                    continue;
                }
                mLocating.Remove(portId);
                PortTable port = mData.GetPortById(portId);
                if (port != null)
                {
                    port.Locating = false;
                }
                stopped = true;
            }
            return stopped;
        }
    }
}
