using System;
using System.Collections.Generic;
using System.Linq;

namespace IAStorUtil
{
    /// <summary>
    /// A snapshot of the storage system as the service reports it: controllers, ports, disks,
    /// arrays, volumes, RAID levels and caches. Rows refer to each other by id.
    /// </summary>
    [Serializable]
    public class SystemData
    {
        public SystemData()
        {
            Controllers = new List<ControllerTable>();
            Ports = new List<PortTable>();
            Disks = new List<DiskTable>();
            Arrays = new List<ArrayTable>();
            Volumes = new List<VolumeTable>();
            RaidLevels = new List<RaidLevelTable>();
            Nvms = new List<NvmTable>();
            Nvcaches = new List<NvcacheTable>();
            EmailSettings = new IAStorUtil.Preferences.EmailSettings();
        }

        public StorageStatus Status { get; set; }
        public bool ServerPlatform { get; set; }
        public bool EmailNotificationSupport { get; set; }
        /// <summary>The service's e-mail notification settings.</summary>
        public IAStorUtil.Preferences.EmailSettings EmailSettings { get; set; }

        public List<ControllerTable> Controllers { get; set; }
        public List<PortTable> Ports { get; set; }
        public List<DiskTable> Disks { get; set; }
        public List<ArrayTable> Arrays { get; set; }
        public List<VolumeTable> Volumes { get; set; }
        public List<RaidLevelTable> RaidLevels { get; set; }
        public List<NvmTable> Nvms { get; set; }
        /// <summary>The solid-state disk cache of each controller that can cache; empty where none can.</summary>
        public List<NvcacheTable> Nvcaches { get; set; }
        /// <summary>The pinning cache; null where the service reports none.</summary>
        public PinningTable Pinning { get; set; }

        /// <summary>True while a volume operation runs or a cache is being built or flushed.</summary>
        public bool IsBusy()
        {
            return Volumes.Any(v => v.Busy) ||
                   Nvms.Any(n => n.State == NvmState.Partial || n.State == NvmState.CreateFlush);
        }

        /// <summary>The level with this id; an unknown id reads as an unknown, non-redundant level.</summary>
        public RaidLevelTable GetRaidLevelById(int id)
        {
            return RaidLevels.FirstOrDefault(r => r.Id == id) ??
                   new RaidLevelTable { Id = id, RaidLevel = RaidType.RaidUnknown };
        }

        public PortTable GetPortById(int id)
        {
            return Ports.FirstOrDefault(p => p.Id == id);
        }

        public DiskTable GetDiskById(int id)
        {
            return Disks.FirstOrDefault(d => d.Id == id);
        }

        public ArrayTable GetArrayById(int id)
        {
            return Arrays.FirstOrDefault(a => a.Id == id);
        }
    }

    [Serializable]
    public class ControllerTable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int MaxVolumes { get; set; }
    }

    [Serializable]
    public class PortTable
    {
        public int Id { get; set; }
        public int ControllerId { get; set; }
        public string Name { get; set; }
        public bool Locating { get; set; }
    }

    [Serializable]
    public class DiskTable
    {
        public DiskTable()
        {
            ArrayId = -1;
            PathCount = 1;
        }

        public int Id { get; set; }
        public int PortId { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public long TotalMB { get; set; }
        public bool SolidState { get; set; }
        public DiskState State { get; set; }
        public DiskUsage Usage { get; set; }
        /// <summary>The array the disk is a member of, or -1.</summary>
        public int ArrayId { get; set; }
        public bool SystemDisk { get; set; }
        /// <summary>The disk holds partitions with data.</summary>
        public bool HasData { get; set; }
        public bool IsAccelerated { get; set; }
        /// <summary>SMART predicts that the disk will fail.</summary>
        public bool SmartEvent { get; set; }
        public int PathCount { get; set; }
    }

    [Serializable]
    public class ArrayTable
    {
        public ArrayTable()
        {
            DiskIds = new List<int>();
        }

        public int Id { get; set; }
        public int ControllerId { get; set; }
        public string Name { get; set; }
        public List<int> DiskIds { get; set; }
        public long SizeMB { get; set; }
        public long FreeSize { get; set; }
        public bool WriteCacheEnabled { get; set; }
    }

    [Serializable]
    public class VolumeTable
    {
        public int Id { get; set; }
        public int ArrayId { get; set; }
        public string VolumeName { get; set; }
        public int RaidLevelId { get; set; }
        public VolumeState State { get; set; }
        public int PercentComplete { get; set; }
        public long SizeMB { get; set; }
        public bool SystemVolume { get; set; }
        public bool IsAccelerated { get; set; }
        /// <summary>The running rebuild was started by the service onto a spare, not by the user.</summary>
        public bool AutoRebuild { get; set; }
        /// <summary>Errors found by the last verify.</summary>
        public int VerifyErrors { get; set; }
        /// <summary>A recovery volume's recovery disk shows its files.</summary>
        public bool MountPartner { get; set; }

        /// <summary>True while an operation runs on the volume or waits to finish.</summary>
        public bool Busy
        {
            get
            {
                switch (State)
                {
                    case VolumeState.Rebuilding:
                    case VolumeState.BgInit:
                    case VolumeState.BgInitFailed:
                    case VolumeState.Initializing:
                    case VolumeState.Generalization:
                    case VolumeState.GeneralizationFailed:
                    case VolumeState.GeneralizationOriginalFailed:
                    case VolumeState.MigrationFailed:
                    case VolumeState.MigrationOriginalFailed:
                    case VolumeState.Verifying:
                    case VolumeState.VerifyingRepairing:
                    case VolumeState.RepairPending:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }

    [Serializable]
    public class RaidLevelTable
    {
        public int Id { get; set; }
        public RaidType RaidLevel { get; set; }
        public bool IsRedundant { get; set; }
        public int MinDisks { get; set; }

        /// <summary>
        /// The number of disks suits the level: at least its fewest, and exactly two for RAID 1 and
        /// a recovery volume, four for RAID 10.
        /// </summary>
        public bool FitsDiskCount(int disks)
        {
            switch (RaidLevel)
            {
                case RaidType.Raid1:
                case RaidType.Recovery:
                    return disks == 2;
                case RaidType.Raid10:
                    return disks == 4;
                default:
                    return disks >= MinDisks;
            }
        }

        /// <summary>The most (MB) that a volume of this level holds on this many disks, of which the smallest has this size.</summary>
        public long Capacity(int disks, long smallestMB)
        {
            switch (RaidLevel)
            {
                case RaidType.Raid0:
                    return smallestMB * disks;
                case RaidType.Raid5:
                    return smallestMB * (disks - 1);
                default:
                    return smallestMB * (disks / 2);
            }
        }
    }

    [Serializable]
    public class NvmTable
    {
        public NvmTable()
        {
            AssociatedDeviceId = -1;
        }

        public int Id { get; set; }
        public NvmState State { get; set; }
        /// <summary>The volume the cache belongs to is gone.</summary>
        public bool MissingVolume { get; set; }
        /// <summary>The cache holds data not yet written to the device.</summary>
        public bool DirtyData { get; set; }
        /// <summary>The disk or volume the cache accelerates, or -1.</summary>
        public int AssociatedDeviceId { get; set; }
        public NvmCachedTableType CachedTableType { get; set; }
        public long SizeMB { get; set; }
    }

    /// <summary>
    /// The cache on a solid-state disk: the disk it is on, its cache volume, the data volume made
    /// of the rest of the disk, and the disk or volume it accelerates, in which mode.
    /// </summary>
    [Serializable]
    public class NvcacheTable
    {
        public NvcacheTable()
        {
            CacheDiskId = -1;
            CacheVolumeId = -1;
            DataVolumeId = -1;
            AcceleratedDeviceId = -1;
        }

        public int Id { get; set; }
        public NVCacheMode NvcacheMode { get; set; }
        public int CacheDiskId { get; set; }
        public int CacheVolumeId { get; set; }
        public int DataVolumeId { get; set; }
        public int AcceleratedDeviceId { get; set; }
        public NvmCachedTableType AcceleratedDeviceType { get; set; }
    }
}
