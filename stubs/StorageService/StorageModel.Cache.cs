// Stand-in for the storage driver: the cache on a solid-state disk and the flash memory caches.
using System.Globalization;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed partial class StorageModel
    {
        /// <summary>
        /// Makes the cache volume on an available solid-state disk: of the given size, the rest of
        /// the disk a data volume, or the whole disk. A disk that holds data is refused for its
        /// space, and so is a controller without a free volume slot for each new volume.
        /// </summary>
        private bool apply(NVCacheAction action)
        {
            NvcacheTable cache = theCache();
            DiskTable ssd = mData.GetDiskById(action.CacheDisk);
            if (cache.CacheDiskId >= 0 || ssd == null || !ssd.SolidState || ssd.ArrayId >= 0 ||
                ssd.Usage != DiskUsage.Available || ssd.State != DiskState.Normal)
            {
                return false;
            }
            if (ssd.HasData)
            {
                action.Error = SdiError.SdiErrorVcmExcessUnformattedSpace;
                return false;
            }
            long cacheMB = action.CacheSize > 0 && action.CacheSize < ssd.TotalMB ? action.CacheSize : ssd.TotalMB;
            int controllerId = mData.GetPortById(ssd.PortId).ControllerId;
            int used = mData.Volumes.Count(v => mData.GetArrayById(v.ArrayId).ControllerId == controllerId);
            if (used + (cacheMB < ssd.TotalMB ? 2 : 1) > mData.Controllers.First(c => c.Id == controllerId).MaxVolumes)
            {
                return false;
            }

            var array = new ArrayTable { Id = nextId(mData.Arrays, a => a.Id), ControllerId = controllerId, SizeMB = ssd.TotalMB };
            array.Name = "Array_" + array.Id.ToString("0000", CultureInfo.InvariantCulture);
            array.DiskIds.Add(ssd.Id);
            mData.Arrays.Add(array);
            ssd.ArrayId = array.Id;
            ssd.Usage = DiskUsage.Cache;
            cache.CacheDiskId = ssd.Id;
            cache.CacheVolumeId = addCacheVolume(array, "Cache_Volume", cacheMB);
            if (cacheMB < ssd.TotalMB)
            {
                cache.DataVolumeId = addCacheVolume(array, "Cache_Data_Volume", ssd.TotalMB - cacheMB);
            }
            return true;
        }

        /// <summary>Accelerates a disk in no array in a mode, or changes the mode of the disk accelerated.</summary>
        private bool apply(NVCacheAccelerateDisk action)
        {
            DiskTable target = mData.GetDiskById(action.DiskId);
            if (target == null || target.Usage != DiskUsage.Available || target.State != DiskState.Normal ||
                !canAccelerate(action.DiskId, action.NewMode))
            {
                return false;
            }
            accelerate(target.Id, NvmCachedTableType.Disk, action.NewMode);
            target.IsAccelerated = true;
            return true;
        }

        /// <summary>
        /// Accelerates a volume in a mode, or changes the mode of the volume accelerated. The
        /// cache's own volumes are refused, and so is a recovery volume in maximized mode.
        /// </summary>
        private bool apply(NVCacheSetMode action)
        {
            VolumeTable target = mData.Volumes.FirstOrDefault(v => v.Id == action.VolumeId);
            if (target == null || target.State == VolumeState.Failed || mData.GetArrayById(target.ArrayId).DiskIds.Contains(theCache().CacheDiskId) ||
                (action.NewMode == NVCacheMode.Maximized && mData.GetRaidLevelById(target.RaidLevelId).RaidLevel == RaidType.Recovery) ||
                !canAccelerate(action.VolumeId, action.NewMode))
            {
                return false;
            }
            accelerate(target.Id, NvmCachedTableType.Volume, action.NewMode);
            target.IsAccelerated = true;
            return true;
        }

        /// <summary>Stops accelerating; the cache volume stays.</summary>
        private bool apply(NVCacheDisassociate action)
        {
            return disassociate(theCache());
        }

        /// <summary>Stops accelerating and removes the cache volume; a data volume stays on the disk.</summary>
        private bool apply(NVCacheDisable action)
        {
            NvcacheTable cache = theCache();
            if (cache.CacheVolumeId < 0)
            {
                return false;
            }
            disassociate(cache);
            removeCacheVolume(cache, cache.CacheVolumeId);
            cache.CacheVolumeId = -1;
            return true;
        }

        /// <summary>Stops accelerating and removes the cache and data volumes: the disk is available.</summary>
        private bool apply(NVCacheResetDisk action)
        {
            NvcacheTable cache = theCache();
            if (cache.CacheDiskId < 0)
            {
                return false;
            }
            disassociate(cache);
            removeCacheVolume(cache, cache.CacheVolumeId);
            removeCacheVolume(cache, cache.DataVolumeId);
            cache.CacheVolumeId = -1;
            cache.DataVolumeId = -1;
            return true;
        }

        /// <summary>
        /// Sets a flash memory cache pinned, unpinned or offline for a disk or volume; pinned or
        /// unpinned associates it with the device. A device that another cache accelerates is
        /// refused, and so is a recovery volume pinned.
        /// </summary>
        private bool apply(NvmStateChange action)
        {
            NvmTable cache = nvm(action.NvmId.ToString(CultureInfo.InvariantCulture));
            DiskTable disk = mData.GetDiskById(action.VolumeId);
            VolumeTable volume = mData.Volumes.FirstOrDefault(v => v.Id == action.VolumeId);
            if ((disk == null && volume == null) || mData.Nvms.Any(n => n != cache && n.AssociatedDeviceId == action.VolumeId) ||
                (action.NewState == NvmState.Offline && cache.AssociatedDeviceId != action.VolumeId) ||
                (action.NewState == NvmState.Pinned && volume != null && mData.GetRaidLevelById(volume.RaidLevelId).RaidLevel == RaidType.Recovery) ||
                (action.NewState != NvmState.Pinned && action.NewState != NvmState.UnPinned && action.NewState != NvmState.Offline))
            {
                return false;
            }
            cache.AssociatedDeviceId = action.VolumeId;
            cache.CachedTableType = disk != null ? NvmCachedTableType.Disk : NvmCachedTableType.Volume;
            cache.MissingVolume = false;
            cache.State = action.NewState;
            return true;
        }

        /// <summary>Ends a flash memory cache's use, also when its volume is gone.</summary>
        private bool apply(NvmDisassociate action)
        {
            return disassociate(mData.Nvms.FirstOrDefault(n => n.Id == action.NvmId));
        }

        private bool apply(DiskDisassociateNvm action)
        {
            return disassociate(mData.Nvms.FirstOrDefault(n => n.AssociatedDeviceId == action.DiskId && n.CachedTableType == NvmCachedTableType.Disk));
        }

        private bool apply(VolumeDisassociateNvm action)
        {
            return disassociate(mData.Nvms.FirstOrDefault(n => n.AssociatedDeviceId == action.VolumeId && n.CachedTableType == NvmCachedTableType.Volume));
        }

        /// <summary>The system's cache on a solid-state disk; an action on it where there is none is refused.</summary>
        private NvcacheTable theCache()
        {
            return mData.Nvcaches.First();
        }

        /// <summary>A device can be accelerated in a mode when the cache volume is there and accelerates no other device.</summary>
        private bool canAccelerate(int deviceId, NVCacheMode mode)
        {
            NvcacheTable cache = theCache();
            return mode != NVCacheMode.Off && cache.CacheVolumeId >= 0 && deviceId != cache.CacheDiskId &&
                   (cache.AcceleratedDeviceId < 0 || cache.AcceleratedDeviceId == deviceId);
        }

        private void accelerate(int deviceId, NvmCachedTableType type, NVCacheMode mode)
        {
            NvcacheTable cache = theCache();
            cache.AcceleratedDeviceId = deviceId;
            cache.AcceleratedDeviceType = type;
            cache.NvcacheMode = mode;
        }

        private int addCacheVolume(ArrayTable array, string name, long sizeMB)
        {
            var volume = new VolumeTable { Id = nextDeviceId(), ArrayId = array.Id, VolumeName = name, SizeMB = sizeMB, RaidLevelId = 0 };
            mData.Volumes.Add(volume);
            return volume.Id;
        }

        /// <summary>Removes a volume of the cache disk, if there; the disk is available once it holds none.</summary>
        private void removeCacheVolume(NvcacheTable cache, int volumeId)
        {
            VolumeTable volume = mData.Volumes.FirstOrDefault(v => v.Id == volumeId);
            if (volume == null)
            {
                return;
            }
            DiskTable ssd = mData.GetDiskById(cache.CacheDiskId);
            ArrayTable array = mData.GetArrayById(ssd.ArrayId);
            mData.Volumes.Remove(volume);
            array.FreeSize += volume.SizeMB;
            if (!mData.Volumes.Any(v => v.ArrayId == array.Id))
            {
                leaveArray(ssd);
                mData.Arrays.Remove(array);
                cache.CacheDiskId = -1;
            }
        }

        /// <summary>The cache accelerates nothing; false when it accelerated nothing.</summary>
        private bool disassociate(NvcacheTable cache)
        {
            if (cache.AcceleratedDeviceId < 0)
            {
                return false;
            }
            DiskTable disk = mData.GetDiskById(cache.AcceleratedDeviceId);
            VolumeTable volume = mData.Volumes.FirstOrDefault(v => v.Id == cache.AcceleratedDeviceId);
            if (disk != null)
            {
                disk.IsAccelerated = false;
            }
            if (volume != null)
            {
                volume.IsAccelerated = false;
            }
            cache.AcceleratedDeviceId = -1;
            cache.NvcacheMode = NVCacheMode.Off;
            return true;
        }

        /// <summary>A flash memory cache accelerates nothing; false when there is no such cache.</summary>
        private bool disassociate(NvmTable cache)
        {
            if (cache == null)
            {
                return false;
            }
            cache.AssociatedDeviceId = -1;
            cache.MissingVolume = false;
            cache.DirtyData = false;
            cache.State = NvmState.Offline;
            return true;
        }
    }
}
