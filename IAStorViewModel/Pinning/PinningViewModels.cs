using IAStorViewModel.DataViewModels;

namespace IAStorViewModel.Pinning
{
    /// <summary>How the cache's space is used.</summary>
    public class CacheDataStatisticsModel
    {
        public bool CacheDataValid { get; set; }
        public long SystemFileSizeMB { get; set; }
        public long HardPinnedSizeMB { get; set; }
        public long TopAccessedMB { get; set; }
        public long UnallocatedMB { get; set; }
    }

    /// <summary>A file or folder that can be pinned to the cache.</summary>
    public class PinItemViewModel : BaseViewModel
    {
    }

    /// <summary>The files and folders of the pinning view, one folder at a time.</summary>
    public class OptanePinningFileViewModel : BaseViewModel
    {
        public void EnterFolder(PinItemViewModel item)
        {
        }
    }
}
