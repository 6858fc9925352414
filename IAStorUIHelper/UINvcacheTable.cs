using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace IAStorUIHelper
{
    /// <summary>The solid-state disk cache: the disk it is on, what it accelerates, and what can be done with it.</summary>
    public class UINvcacheTable : BaseUITable
    {
        private readonly UIHelper mHelper;
        private bool mCanClickDisableCache = true;

        internal UINvcacheTable(UIHelper helper)
        {
            mHelper = helper;
        }

        public NvcacheTable Nvcache { get; private set; }

        public override int Id
        {
            get { return Nvcache.Id; }
        }

        /// <summary>The volume made of the cache disk's space beyond the cache, or null.</summary>
        public UIVolumeTable CacheDataVolume
        {
            get { return mHelper.GetVolume(Nvcache.DataVolumeId); }
        }

        /// <summary>The disk that holds the cache, or null while there is no cache.</summary>
        public UIDiskTable CacheDisk
        {
            get { return mHelper.GetDisk(Nvcache.CacheDiskId); }
        }

        /// <summary>The disk or volume being accelerated, or null.</summary>
        public BaseUITable AcceleratedDevice
        {
            get
            {
                return Nvcache.AcceleratedDeviceType == NvmCachedTableType.Disk ?
                       (BaseUITable)mHelper.GetDisk(Nvcache.AcceleratedDeviceId) : mHelper.GetVolume(Nvcache.AcceleratedDeviceId);
            }
        }

        /// <summary>The solid-state disks that can become the cache.</summary>
        public IEnumerable<UIDiskTable> AvailableCachingDevices
        {
            get
            {
                return mHelper.AvailableDisks.Where(d => d.Disk.SolidState && d.Disk.Usage == DiskUsage.Available &&
                                                         d.Disk.State == DiskState.Normal).ToList();
            }
        }

        /// <summary>
        /// A cache can be set up: there is none on a disk yet, and a solid-state disk is free for
        /// it. The cache is then available, and acceleration can be enabled.
        /// </summary>
        public bool CanEnableCache
        {
            get { return CacheDisk == null && AvailableCachingDevices.Any(); }
        }

        /// <summary>
        /// The volumes, and the hard disks in no array, that the cache can accelerate, system ones
        /// first; the volumes on the cache disk are left out.
        /// </summary>
        public Collection<BaseUITable> AccelerationItems
        {
            get
            {
                var volumes = mHelper.Arrays.Where(a => a.ArrayDisks.All(d => d.Id != Nvcache.CacheDiskId)).SelectMany(a => a.ArrayVolumes)
                                     .Select(v => new { Item = (BaseUITable)v, System = v.Volume.SystemVolume });
                var disks = mHelper.AvailableDisks.Where(d => !d.Disk.SolidState && d.Disk.Usage == DiskUsage.Available && d.Disk.State == DiskState.Normal)
                                   .Select(d => new { Item = (BaseUITable)d, System = d.Disk.SystemDisk });
                return new Collection<BaseUITable>(volumes.Concat(disks).OrderBy(i => !i.System).Select(i => i.Item).ToList());
            }
        }

        /// <summary>False while a disable runs, so that it is not asked twice.</summary>
        public bool CanClickDisableCache
        {
            get { return mCanClickDisableCache; }
            set
            {
                mCanClickDisableCache = value;
                OnPropertyChanged("CanClickDisableCache");
            }
        }

        public bool IsItemARecoveryVolume(int id)
        {
            return mHelper.GetVolume(id) is UIRecoveryVolumeTable;
        }

        internal UINvcacheTable Refresh(NvcacheTable nvcache)
        {
            Nvcache = nvcache;
            mCanClickDisableCache = true;
            OnPropertyChanged("Nvcache");
            OnPropertyChanged("CacheDataVolume");
            OnPropertyChanged("CacheDisk");
            OnPropertyChanged("CanEnableCache");
            OnPropertyChanged("AcceleratedDevice");
            OnPropertyChanged("CanClickDisableCache");
            return this;
        }

        public bool ResetCacheDiskToAvailableAction()
        {
            return apply(new NVCacheResetDisk());
        }

        public bool DisableAccelerationAction()
        {
            return apply(new NVCacheDisable());
        }

        public bool DisassociateAction()
        {
            return apply(new NVCacheDisassociate());
        }

        /// <summary>Changes the mode in which the accelerated device is cached.</summary>
        public bool SwitchAccelerationModeAction(NVCacheMode mode)
        {
            if (Nvcache.AcceleratedDeviceType == NvmCachedTableType.Disk)
            {
                return AccelerateDiskAction(new NVCacheAccelerateDisk { DiskId = Nvcache.AcceleratedDeviceId, NewMode = mode });
            }
            return AccelerateVolumeAction(new NVCacheSetMode { VolumeId = Nvcache.AcceleratedDeviceId, NewMode = mode });
        }

        /// <summary>Makes the cache; a refusal's reason comes back in the action's Error.</summary>
        public static bool CreateCacheVolume(NVCacheAction action)
        {
            BaseAction sent = action;
            bool done = UIHelper.TheHelper.ApplyAction(ref sent);
            action.Error = ((NVCacheAction)sent).Error;
            return done;
        }

        public static bool AccelerateDiskAction(NVCacheAccelerateDisk action)
        {
            return apply(action);
        }

        public static bool AccelerateVolumeAction(NVCacheSetMode action)
        {
            return apply(action);
        }

        private static bool apply(BaseAction action)
        {
            return UIHelper.TheHelper.ApplyAction(ref action);
        }
    }
}
