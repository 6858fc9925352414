using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Why the service refused to make a cache volume; 0 when it did not.</summary>
    public enum SdiError
    {
        SdiErrorNone = 0,
        SdiErrorVcmExcessUnformattedSpace
    }

    /// <summary>Makes the cache volume on a solid-state disk; the rest of the disk becomes a data volume.</summary>
    [Serializable]
    public class NVCacheAction : BaseAction
    {
        public int CacheDisk { get; set; }
        /// <summary>The cache's size in MB; 0 for the whole disk.</summary>
        public int CacheSize { get; set; }
        /// <summary>Filled by the service when it refuses.</summary>
        public SdiError Error { get; set; }
    }

    /// <summary>Accelerates a disk with the cache, or changes the mode of its acceleration.</summary>
    [Serializable]
    public class NVCacheAccelerateDisk : BaseAction
    {
        public int DiskId { get; set; }
        public NVCacheMode NewMode { get; set; }
    }

    /// <summary>Accelerates a volume with the cache, or changes the mode of its acceleration.</summary>
    [Serializable]
    public class NVCacheSetMode : BaseAction
    {
        public int VolumeId { get; set; }
        public NVCacheMode NewMode { get; set; }
    }

    /// <summary>Stops accelerating; the cache volume stays for another device.</summary>
    [Serializable]
    public class NVCacheDisassociate : BaseAction
    {
    }

    /// <summary>Stops accelerating and removes the cache volume.</summary>
    [Serializable]
    public class NVCacheDisable : BaseAction
    {
    }

    /// <summary>Removes the cache and data volumes from the cache disk, which becomes available.</summary>
    [Serializable]
    public class NVCacheResetDisk : BaseAction
    {
    }
}
