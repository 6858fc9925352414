using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Ends a memory cache's use for the device it accelerates.</summary>
    [Serializable]
    public class NvmDisassociate : BaseAction
    {
        public NvmDisassociate(int nvmId)
        {
            NvmId = nvmId;
        }

        public int NvmId { get; set; }
    }

    /// <summary>Ends the acceleration of a disk by the memory cache.</summary>
    [Serializable]
    public class DiskDisassociateNvm : BaseAction
    {
        public DiskDisassociateNvm(int diskId)
        {
            DiskId = diskId;
        }

        public int DiskId { get; set; }
    }

    /// <summary>Ends the acceleration of a volume by the memory cache.</summary>
    [Serializable]
    public class VolumeDisassociateNvm : BaseAction
    {
        public VolumeDisassociateNvm(int volumeId)
        {
            VolumeId = volumeId;
        }

        public int VolumeId { get; set; }
    }

    /// <summary>Sets the state of a memory cache for the device it accelerates (associating it when it had none).</summary>
    [Serializable]
    public class NvmStateChange : BaseAction
    {
        public int VolumeId { get; set; }
        public int NvmId { get; set; }
        public NvmState NewState { get; set; }
    }
}
