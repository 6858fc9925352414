// Stand-in for the storage driver: the system-wide actions of the console.
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>A rescan finds the hardware as the model holds it, and reports it anew.</summary>
        private bool apply(SystemRescan action)
        {
            return true;
        }

        /// <summary>The partitions are as the model holds them.</summary>
        private bool apply(SystemRefreshPartitionInfo action)
        {
            return true;
        }
    }
}
