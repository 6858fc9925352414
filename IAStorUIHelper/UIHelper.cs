using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;

namespace IAStorUIHelper
{
    /// <summary>
    /// The console's view of the storage system: rows for its arrays, volumes, disks and caches,
    /// what the user can do with them, and the way to ask the service to do it. It follows every
    /// snapshot that the service sends, on the thread that set it up (the UI thread).
    /// </summary>
    public class UIHelper : INotifyPropertyChanged
    {
        private static UIHelper sHelper;
        private readonly SynchronizationContext mContext = SynchronizationContext.Current;
        private readonly Dictionary<int, UIPortTable> mPorts = new Dictionary<int, UIPortTable>();
        private readonly Dictionary<int, UIDiskTable> mDisks = new Dictionary<int, UIDiskTable>();
        private readonly Dictionary<int, UIArrayTable> mArrays = new Dictionary<int, UIArrayTable>();
        private readonly Dictionary<int, UIVolumeTable> mVolumes = new Dictionary<int, UIVolumeTable>();
        private bool mCanCreateVolume;
        private bool mCanSupportNVCaching;
        private bool mCanSupportNvmCaching;
        private bool mCanChangeEmailSettings;

        private UIHelper()
        {
            Items = new ObservableCollection<BaseUITable>();
            Arrays = new ObservableCollection<UIArrayTable>();
            AvailableDisks = new ObservableCollection<UIDiskTable>();
            Nvcs = new ObservableCollection<UINvcacheTable>();
            Nvms = new ObservableCollection<UINvmTable>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The one view of the storage system; null until <see cref="Init"/> has reached the service.</summary>
        public static UIHelper TheHelper
        {
            get { return sHelper; }
        }

        /// <summary>Reaches the service and builds the view; false when the service cannot be reached.</summary>
        public static bool Init()
        {
            SystemData data = ServiceConnection.DataModel;
            if (data == null)
            {
                return false;
            }
            if (sHelper == null)
            {
                sHelper = new UIHelper();
                ServiceConnection.EventSink.StorageDataChanged += sHelper.storageDataChanged;
            }
            sHelper.Update(data);
            return true;
        }

        /// <summary>The last snapshot of the storage system.</summary>
        public SystemData SysData { get; private set; }

        /// <summary>What the status graphic shows: the arrays, then the disks in no array.</summary>
        public ObservableCollection<BaseUITable> Items { get; private set; }

        public ObservableCollection<UIArrayTable> Arrays { get; private set; }

        /// <summary>The disks in no array.</summary>
        public ObservableCollection<UIDiskTable> AvailableDisks { get; private set; }

        /// <summary>The solid-state disk caches; empty where the system cannot cache.</summary>
        public ObservableCollection<UINvcacheTable> Nvcs { get; private set; }

        /// <summary>The memory caches.</summary>
        public ObservableCollection<UINvmTable> Nvms { get; private set; }

        public bool CanCreateVolume
        {
            get { return mCanCreateVolume; }
            private set { setFlag(ref mCanCreateVolume, value, "CanCreateVolume"); }
        }

        public bool CanSupportNVCaching
        {
            get { return mCanSupportNVCaching; }
            private set { setFlag(ref mCanSupportNVCaching, value, "CanSupportNVCaching"); }
        }

        /// <summary>The system has flash memory caches.</summary>
        public bool CanSupportNvmCaching
        {
            get { return mCanSupportNvmCaching; }
            private set { setFlag(ref mCanSupportNvmCaching, value, "CanSupportNvmCaching"); }
        }

        /// <summary>The system offers a cache to accelerate with: on a solid-state disk, or in flash memory.</summary>
        public bool CanAccelerate
        {
            get { return CanSupportNVCaching || CanSupportNvmCaching; }
        }

        public bool CanChangeEmailSettings
        {
            get { return mCanChangeEmailSettings; }
            private set { setFlag(ref mCanChangeEmailSettings, value, "CanChangeEmailSettings"); }
        }

        /// <summary>
        /// Sends an action to the service; the action comes back with what the service filled in,
        /// and the view follows the system that it left. False when the service refused it.
        /// </summary>
        public bool ApplyAction(ref BaseAction action)
        {
            bool done = ServiceConnection.ApplyAction(ref action);
            SystemData data = ServiceConnection.DataModel;
            if (data != null)
            {
                if (mContext == null || mContext == SynchronizationContext.Current)
                {
                    Update(data);
                }
                else
                {
                    mContext.Post(state => Update(data), null);
                }
            }
            return done;
        }

        /// <summary>The volume row of this id, or null.</summary>
        public UIVolumeTable GetVolume(int id)
        {
            UIVolumeTable volume;
            return mVolumes.TryGetValue(id, out volume) ? volume : null;
        }

        /// <summary>The array row of this id, or null.</summary>
        public UIArrayTable GetArray(int id)
        {
            UIArrayTable array;
            return mArrays.TryGetValue(id, out array) ? array : null;
        }

        /// <summary>The disk row of this id, or null.</summary>
        public UIDiskTable GetDisk(int id)
        {
            UIDiskTable disk;
            return mDisks.TryGetValue(id, out disk) ? disk : null;
        }

        private void storageDataChanged(object sender, StorageEventArgs e)
        {
            if (e.Data != null)
            {
                Update(e.Data);
            }
        }

        /// <summary>Brings every row in step with a snapshot of the service.</summary>
        public void Update(SystemData data)
        {
            SysData = data;
            foreach (PortTable port in data.Ports)
            {
                Row(mPorts, port.Id, () => new UIPortTable()).Port = port;
            }
            Prune(mPorts, data.Ports.Select(p => p.Id));
            Prune(mVolumes, data.Volumes.Select(v => v.Id));
            Prune(mArrays, data.Arrays.Select(a => a.Id));
            Prune(mDisks, data.Disks.Select(d => d.Id));

            var arrays = new List<UIArrayTable>();
            foreach (ArrayTable array in data.Arrays)
            {
                UIArrayTable uiArray = Row(mArrays, array.Id, () => new UIArrayTable());
                uiArray.Array = array;
                var disks = new List<UIArrayDiskTable>();
                foreach (DiskTable disk in data.Disks.Where(d => d.ArrayId == array.Id))
                {
                    UIArrayDiskTable uiDisk = Row(mDisks, disk.Id, () => new UIArrayDiskTable()) as UIArrayDiskTable;
                    if (uiDisk == null)
                    {
                        mDisks[disk.Id] = uiDisk = new UIArrayDiskTable();
                    }
                    uiDisk.ParentArray = uiArray;
                    setDisk(uiDisk, disk);
                    disks.Add(uiDisk);
                }
                Sync(uiArray.ArrayDisks, disks);

                var volumes = new List<UIVolumeTable>();
                foreach (VolumeTable volume in data.Volumes.Where(v => v.ArrayId == array.Id))
                {
                    RaidLevelTable level = data.GetRaidLevelById(volume.RaidLevelId);
                    bool recovery = level.RaidLevel == RaidType.Recovery;
                    UIVolumeTable uiVolume = Row(mVolumes, volume.Id, () => recovery ? new UIRecoveryVolumeTable() : new UIVolumeTable());
                    if ((uiVolume is UIRecoveryVolumeTable) != recovery)
                    {
                        mVolumes[volume.Id] = uiVolume = recovery ? new UIRecoveryVolumeTable() : new UIVolumeTable();
                    }
                    uiVolume.ParentArray = uiArray;
                    uiVolume.RaidLevel = level;
                    uiVolume.Volume = volume;
                    volumes.Add(uiVolume);
                }
                Sync(uiArray.ArrayVolumes, volumes);
                arrays.Add(uiArray);
            }
            Sync(Arrays, arrays);

            var available = new List<UIDiskTable>();
            foreach (DiskTable disk in data.Disks.Where(d => d.ArrayId < 0))
            {
                UIDiskTable uiDisk = Row(mDisks, disk.Id, () => new UIDiskTable());
                if (uiDisk is UIArrayDiskTable)
                {
                    mDisks[disk.Id] = uiDisk = new UIDiskTable();
                }
                setDisk(uiDisk, disk);
                available.Add(uiDisk);
            }
            Sync(AvailableDisks, available);
            Sync(Items, arrays.Cast<BaseUITable>().Concat(available).ToList());

            Sync(Nvcs, data.Nvcaches.Select(n => (Nvcs.FirstOrDefault(u => u.Id == n.Id) ?? new UINvcacheTable(this)).Refresh(n)).ToList());
            Sync(Nvms, data.Nvms.Select(n => (Nvms.FirstOrDefault(u => u.Id == n.Id) ?? new UINvmTable(this)).Refresh(n)).ToList());

            CanCreateVolume = DataHelper.CanCreateVolume(data);
            // flash memory first, so that CanAccelerate is current when the solid-state disk's
            // cache is told, on which the cache page leaves a hidden Accelerate entry
            CanSupportNvmCaching = data.Nvms.Count > 0;
            CanSupportNVCaching = data.Nvcaches.Count > 0;
            CanChangeEmailSettings = data.EmailNotificationSupport;
            OnPropertyChanged("SysData");
        }

        private void setDisk(UIDiskTable uiDisk, DiskTable disk)
        {
            UIPortTable port;
            mPorts.TryGetValue(disk.PortId, out port);
            uiDisk.Port = port;
            uiDisk.Disk = disk;
        }

        /// <summary>The row of this id, made by <paramref name="create"/> when there is none yet.</summary>
        public static T Row<T>(Dictionary<int, T> rows, int id, Func<T> create)
        {
            T found;
            if (!rows.TryGetValue(id, out found))
            {
                rows[id] = found = create();
            }
            return found;
        }

        /// <summary>Forgets the rows whose ids are not among these.</summary>
        public static void Prune<T>(Dictionary<int, T> rows, IEnumerable<int> ids)
        {
            foreach (int gone in rows.Keys.Except(ids).ToList())
            {
                rows.Remove(gone);
            }
        }

        /// <summary>Makes a collection hold these items in this order, moving what it can.</summary>
        public static void Sync<T>(ObservableCollection<T> target, IList<T> wanted)
        {
            for (int i = 0; i < wanted.Count; i++)
            {
                if (i < target.Count && Equals(target[i], wanted[i]))
                {
                    continue;
                }
                int at = target.IndexOf(wanted[i]);
                if (at > i)
                {
                    target.Move(at, i);
                }
                else
                {
                    target.Insert(i, wanted[i]);
                }
            }
            while (target.Count > wanted.Count)
            {
                target.RemoveAt(target.Count - 1);
            }
        }

        private void setFlag(ref bool field, bool value, string name)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(name);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
