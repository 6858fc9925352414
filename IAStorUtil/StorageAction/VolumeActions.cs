using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Shows or hides the files of a recovery volume's recovery disk.</summary>
    [Serializable]
    public class VolumeIrrtToggleMountPartner : BaseAction
    {
        public VolumeIrrtToggleMountPartner(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Returns a failed volume whose disks are back to normal.</summary>
    [Serializable]
    public class VolumeMarkAsNormal : BaseAction
    {
        public VolumeMarkAsNormal(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Stops the operation running on a volume.</summary>
    [Serializable]
    public class VolumeCancelOperation : BaseAction
    {
        public VolumeCancelOperation(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Copies a recovery volume's master disk to its recovery disk.</summary>
    [Serializable]
    public class VolumeSync : BaseAction
    {
        public VolumeSync(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Copies a recovery volume's recovery disk back to its master disk.</summary>
    [Serializable]
    public class VolumeReverseSync : BaseAction
    {
        public VolumeReverseSync(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Rebuilds a degraded volume onto a disk that takes the failed member's place.</summary>
    [Serializable]
    public class VolumeRebuild : BaseAction
    {
        public int VolumeId { get; set; }
        public int DiskId { get; set; }
    }

    /// <summary>
    /// Creates a volume: on a new array of the given disks, or in the free space of an existing
    /// array. With a disk whose data is kept, that disk's data moves into the volume.
    /// </summary>
    [Serializable]
    public class VolumeCreate : BaseAction
    {
        public VolumeCreate()
        {
            ArrayId = -1;
            KeepDataDiskId = -1;
        }

        public string Name { get; set; }
        public RaidType RaidType { get; set; }
        /// <summary>The existing array to use, or -1 for a new one of <see cref="DiskIds"/>.</summary>
        public int ArrayId { get; set; }
        public int[] DiskIds { get; set; }
        /// <summary>The volume's size in MB; 0 for all the space.</summary>
        public long SizeMB { get; set; }
        public int StripSizeKB { get; set; }
        public int KeepDataDiskId { get; set; }
        /// <summary>Filled by the service: the new volume's id.</summary>
        public int VolumeId { get; set; }
    }
}
