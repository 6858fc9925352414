using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using IAStorUtil;
using IAStorUtil.StorageAction;

namespace IAStorUIHelper.CreateVolume
{
    /// <summary>
    /// A volume being made: its level, the disks in no array it takes, the disk whose data it
    /// keeps, its name and how much of the disks it uses. It says "NewVolumeData" whenever the
    /// proposal changes.
    /// </summary>
    public class CreateVolumeData : INotifyPropertyChanged, IDisposable
    {
        private object mSelectedRaidLevelView;
        private string mVolumeName;
        private double mPercentage = 100;
        private UIDiskTable mKeepDataDisk;

        public CreateVolumeData()
        {
            UIHelper helper = UIHelper.TheHelper;
            RaidLevels = new ObservableCollection<UIRaidLevelTable>(
                helper.SysData.RaidLevels.Where(r => r.RaidLevel != RaidType.RaidUnknown).Select(r => new UIRaidLevelTable(r)));
            AvailableDisks = new ObservableCollection<UIDiskTable>(
                helper.AvailableDisks.Where(d => d.Disk.Usage == DiskUsage.Available && d.Disk.State == DiskState.Normal));
            SelectedDisks = new ObservableCollection<UIDiskTable>();
            SelectedDisks.CollectionChanged += (sender, e) => changed();
            mVolumeName = DataHelper.NewVolumeName(helper.SysData);
            mSelectedRaidLevelView = RaidLevels.FirstOrDefault();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The levels to choose from, as <see cref="UIRaidLevelTable"/>s.</summary>
        public ObservableCollection<UIRaidLevelTable> RaidLevels { get; private set; }

        public object SelectedRaidLevelView
        {
            get { return mSelectedRaidLevelView; }
            set
            {
                mSelectedRaidLevelView = value;
                changed();
            }
        }

        /// <summary>The disks in no array that can take part.</summary>
        public ObservableCollection<UIDiskTable> AvailableDisks { get; private set; }

        public ObservableCollection<UIDiskTable> SelectedDisks { get; private set; }

        /// <summary>The selected disk whose data the volume keeps, or null.</summary>
        public UIDiskTable KeepDataDisk
        {
            get { return mKeepDataDisk; }
            set
            {
                mKeepDataDisk = value;
                changed();
            }
        }

        public string VolumeName
        {
            get { return mVolumeName; }
            set
            {
                mVolumeName = value;
                changed();
            }
        }

        /// <summary>How much of the disks' space (percent) the volume takes.</summary>
        public double Percentage
        {
            get { return mPercentage; }
            set
            {
                mPercentage = Math.Max(MinPercentage, Math.Min(MaxPercentage, value));
                changed();
            }
        }

        /// <summary>The least the volume may take: all of a kept disk's data must fit.</summary>
        public double MinPercentage
        {
            get { return KeepDataDisk == null ? 1 : 100; }
        }

        public double MaxPercentage
        {
            get { return 100; }
        }

        /// <summary>Selected disks have data that creating the volume deletes.</summary>
        public bool DisplayDeleteDataDisks
        {
            get { return SelectedDisks.Any(d => d.Disk.HasData && d != KeepDataDisk); }
        }

        /// <summary>The volume keeps the data of one of its disks.</summary>
        public bool VolumeHasData()
        {
            return KeepDataDisk != null;
        }

        private RaidLevelTable level
        {
            get
            {
                var view = SelectedRaidLevelView as UIRaidLevelTable;
                return view == null ? null : view.RaidLevel;
            }
        }

        /// <summary>
        /// The choices make a volume: a level, the number of disks it takes, and a name; a kept
        /// disk among them, which a recovery volume (its master) and the system disk need.
        /// </summary>
        public bool CanCreate
        {
            get
            {
                RaidLevelTable chosen = level;
                return chosen != null && chosen.FitsDiskCount(SelectedDisks.Count) && !string.IsNullOrWhiteSpace(VolumeName) &&
                       (KeepDataDisk == null || SelectedDisks.Contains(KeepDataDisk)) &&
                       (KeepDataDisk != null || chosen.RaidLevel != RaidType.Recovery) &&
                       SelectedDisks.All(d => !d.Disk.SystemDisk || d == KeepDataDisk);
            }
        }

        /// <summary>Has the service create the volume; false when it refused.</summary>
        public bool Create()
        {
            if (!CanCreate)
            {
                return false;
            }
            long smallest = SelectedDisks.Min(d => d.Disk.TotalMB);
            BaseAction action = new VolumeCreate
            {
                Name = VolumeName,
                RaidType = level.RaidLevel,
                DiskIds = SelectedDisks.Select(d => d.Id).ToArray(),
                SizeMB = Percentage >= 100 ? 0 : (long)(level.Capacity(SelectedDisks.Count, smallest) * Percentage / 100),
                KeepDataDiskId = KeepDataDisk == null ? -1 : KeepDataDisk.Id
            };
            return UIHelper.TheHelper.ApplyAction(ref action);
        }

        private void changed()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NewVolumeData"));
        }

        public void Dispose()
        {
            SelectedDisks.Clear();
        }
    }
}
