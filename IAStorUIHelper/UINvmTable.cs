using System.Collections.ObjectModel;
using System.Linq;
using IAStorUtil;

namespace IAStorUIHelper
{
    /// <summary>A memory cache: its state, the device it accelerates, and the devices it could accelerate.</summary>
    public class UINvmTable : BaseUITable
    {
        private readonly UIHelper mHelper;

        internal UINvmTable(UIHelper helper)
        {
            mHelper = helper;
        }

        public NvmTable Nvm { get; private set; }

        public override int Id
        {
            get { return Nvm.Id; }
        }

        /// <summary>Whether the accelerated device is a disk or a volume.</summary>
        public NvmCachedTableType CachedTableType
        {
            get { return Nvm.CachedTableType; }
        }

        /// <summary>The volumes and the disks in no array that the cache can accelerate, system ones first.</summary>
        public Collection<BaseUITable> AccelerationItems
        {
            get
            {
                var volumes = mHelper.Arrays.SelectMany(a => a.ArrayVolumes).Select(v => new { Item = (BaseUITable)v, System = v.Volume.SystemVolume });
                var disks = mHelper.AvailableDisks.Where(d => d.Disk.Usage == DiskUsage.Available && d.Disk.State == DiskState.Normal)
                                                  .Select(d => new { Item = (BaseUITable)d, System = d.Disk.SystemDisk });
                return new Collection<BaseUITable>(volumes.Concat(disks).OrderBy(i => !i.System).Select(i => i.Item).ToList());
            }
        }

        public bool IsItemARecoveryVolume(int id)
        {
            return mHelper.GetVolume(id) is UIRecoveryVolumeTable;
        }

        internal UINvmTable Refresh(NvmTable nvm)
        {
            Nvm = nvm;
            OnPropertyChanged("Nvm");
            OnPropertyChanged("CachedTableType");
            OnPropertyChanged("AccelerationItems");
            return this;
        }
    }
}
