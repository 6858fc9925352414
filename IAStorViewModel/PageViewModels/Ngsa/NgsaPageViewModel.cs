using IAStorUtil;
using IAStorViewModel.Pinning;

namespace IAStorViewModel.PageViewModels.Ngsa
{
    /// <summary>The pinning page: what the cache holds, and the files pinned to it.</summary>
    public class NgsaPageViewModel : BasePageViewModel
    {
        private CacheDataStatisticsModel mStatistics = new CacheDataStatisticsModel();

        public NgsaPageViewModel()
        {
            PinningFiles = new OptanePinningFileViewModel();
        }

        /// <summary>How the cache's space is used; a new model for each report, since the view redraws its bar only when the model is replaced.</summary>
        public CacheDataStatisticsModel Statistics
        {
            get { return mStatistics; }
            private set
            {
                mStatistics = value;
                OnPropertyChanged("Statistics");
            }
        }

        /// <summary>The files pinned to the cache, by folder.</summary>
        public OptanePinningFileViewModel PinningFiles { get; private set; }

        /// <summary>Follows the service's report of the pinning cache.</summary>
        public void Update(PinningTable pinning)
        {
            Statistics = new CacheDataStatisticsModel
            {
                CacheDataValid = pinning.Enabled,
                SystemFileSizeMB = pinning.SystemFilesMB,
                HardPinnedSizeMB = pinning.UserPinnedMB,
                TopAccessedMB = pinning.TopAccessedMB,
                UnallocatedMB = pinning.UnallocatedMB
            };
            PinningFiles.Update(pinning.PinnedFiles);
        }
    }
}
