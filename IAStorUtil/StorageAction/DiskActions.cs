using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Clears the SMART event of a disk.</summary>
    [Serializable]
    public class DiskResetSmart : BaseAction
    {
        public DiskResetSmart(int diskId)
        {
            DiskId = diskId;
        }

        public int DiskId { get; set; }
    }

    /// <summary>Returns a failed or missing disk of an array to normal.</summary>
    [Serializable]
    public class DiskMarkAsNormal : BaseAction
    {
        public DiskMarkAsNormal(int diskId)
        {
            DiskId = diskId;
        }

        public int DiskId { get; set; }
    }

    /// <summary>Clears a disk's metadata so that it is available again; its data is lost.</summary>
    [Serializable]
    public class DiskReset : BaseAction
    {
        public DiskReset(int diskId)
        {
            DiskId = diskId;
        }

        public int DiskId { get; set; }
    }

    /// <summary>Makes an available disk a spare that rebuilds degraded volumes.</summary>
    [Serializable]
    public class DiskMarkAsSpare : BaseAction
    {
        public DiskMarkAsSpare(int diskId)
        {
            DiskId = diskId;
        }

        public int DiskId { get; set; }
    }

    /// <summary>Makes the disk on a port show where it is (its activity light blinks).</summary>
    [Serializable]
    public class PortLocate : BaseAction
    {
        public PortLocate(int portId)
        {
            PortId = portId;
        }

        public int PortId { get; set; }
    }

    /// <summary>Unlocks a locked (encrypted) disk with its password.</summary>
    [Serializable]
    public class DiskUnlock : BaseAction
    {
        public int DiskId { get; set; }
        public string Password { get; set; }
    }
}
