using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Turns the disks' data cache of an array on.</summary>
    [Serializable]
    public class ArrayEnableWriteCache : BaseAction
    {
        public ArrayEnableWriteCache(int arrayId)
        {
            ArrayId = arrayId;
        }

        public int ArrayId { get; set; }
    }

    /// <summary>Turns the disks' data cache of an array off.</summary>
    [Serializable]
    public class ArrayDisableWriteCache : BaseAction
    {
        public ArrayDisableWriteCache(int arrayId)
        {
            ArrayId = arrayId;
        }

        public int ArrayId { get; set; }
    }

    /// <summary>Adds disks in no array to an array, growing its volumes.</summary>
    [Serializable]
    public class ArrayAddDisk : BaseAction
    {
        public int ArrayId { get; set; }
        public int[] DiskIds { get; set; }
    }
}
