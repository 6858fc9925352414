using System;

namespace IAStorUtil
{
    /// <summary>Overall health of the storage system. The second set of names reads the same states.</summary>
    public enum StorageStatus
    {
        Normal,
        Warning,
        Error,
        Ok = Normal,
        Degraded = Warning,
        Failed = Error
    }

    /// <summary>How serious an event is; the tray shows a balloon per severity as the user allows.</summary>
    public enum EventSeverity
    {
        Info,
        Warning,
        Error,
        NoAction,
        Critical
    }

    /// <summary>The RAID level of a volume.</summary>
    public enum RaidType
    {
        RaidUnknown,
        Raid0,
        Raid1,
        Raid5,
        Raid10,
        Recovery
    }

    /// <summary>The state of a volume, including the background operations that run on it.</summary>
    public enum VolumeState
    {
        Normal,
        Degraded,
        Failed,
        Rebuilding,
        BgInit,
        BgInitFailed,
        Initializing,
        Generalization,
        GeneralizationFailed,
        GeneralizationOriginalFailed,
        MigrationFailed,
        MigrationOriginalFailed,
        Verifying,
        VerifyPaused,
        VerifyPending,
        VerifyingRepairing,
        RepairPending,
        Locked
    }

    /// <summary>The state of a disk.</summary>
    public enum DiskState
    {
        Normal,
        Failed,
        Locked
    }

    /// <summary>What a disk is used for.</summary>
    public enum DiskUsage
    {
        Available,
        ArrayMember,
        Spare,
        Cache
    }

    /// <summary>The state of a memory (NVM) cache and of the device it accelerates.</summary>
    public enum NvmState
    {
        Normal,
        Pinned,
        UnPinned,
        Offline,
        PinnedNotEnough,
        PricesslyPinned,
        Partial,
        CreateFlush,
        DirtyShutdown,
        PeerDamagedSmrtStats,
        PeerDamagedQuiescent,
        Broken,
        AccelUnavailable
    }

    /// <summary>How the cache accelerates a device: enhanced writes through to the device, maximized keeps writes in the cache.</summary>
    public enum NVCacheMode
    {
        Off,
        Enhanced,
        Maximized
    }

    /// <summary>What kind of device a cache accelerates.</summary>
    public enum NvmCachedTableType
    {
        Volume,
        Disk
    }
}
