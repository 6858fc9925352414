using System;

namespace IAStorUtil.StorageAction
{
    /// <summary>Asks the service to look for changed hardware and report the system anew.</summary>
    [Serializable]
    public class SystemRescan : BaseAction
    {
    }

    /// <summary>Asks the service to read the disks' partitions again.</summary>
    [Serializable]
    public class SystemRefreshPartitionInfo : BaseAction
    {
    }
}
