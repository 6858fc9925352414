using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using IAStorUtil;

namespace IAStorUIHelper
{
    /// <summary>
    /// A row of the console's view of the storage system. Rows stay the same objects from one
    /// snapshot of the service to the next, so what the user marked (<see cref="IsCurrent"/>)
    /// stays marked; the service's table inside is replaced and announced.
    /// </summary>
    public abstract class BaseUITable : INotifyPropertyChanged
    {
        private bool mIsCurrent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The id of the service's row.</summary>
        public abstract int Id { get; }

        /// <summary>The row is the one the user chose, for the page that shows it next.</summary>
        public bool IsCurrent
        {
            get { return mIsCurrent; }
            set
            {
                if (mIsCurrent != value)
                {
                    mIsCurrent = value;
                    OnPropertyChanged("IsCurrent");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class UIPortTable : BaseUITable
    {
        private PortTable mPort;

        public PortTable Port
        {
            get { return mPort; }
            internal set
            {
                mPort = value;
                OnPropertyChanged("Port");
            }
        }

        public override int Id
        {
            get { return Port.Id; }
        }

        public override string ToString()
        {
            return Port.Name;
        }
    }

    /// <summary>A disk that is in no array: available, spare, or failed.</summary>
    public class UIDiskTable : BaseUITable
    {
        private DiskTable mDisk;
        private UIPortTable mPort;

        public DiskTable Disk
        {
            get { return mDisk; }
            internal set
            {
                mDisk = value;
                OnPropertyChanged("Disk");
            }
        }

        /// <summary>The port the disk is on.</summary>
        public UIPortTable Port
        {
            get { return mPort; }
            internal set
            {
                mPort = value;
                OnPropertyChanged("Port");
            }
        }

        public override int Id
        {
            get { return Disk.Id; }
        }

        public override string ToString()
        {
            return Disk.Model + " (" + (Port == null ? string.Empty : Port.ToString()) + ")";
        }
    }

    /// <summary>A disk that is a member of an array.</summary>
    public class UIArrayDiskTable : UIDiskTable
    {
        public UIArrayTable ParentArray { get; internal set; }
    }

    /// <summary>A CD or DVD drive on a port; it takes no part in arrays or volumes.</summary>
    public class UIAtapiDeviceTable : BaseUITable
    {
        public DiskTable Device { get; internal set; }

        public override int Id
        {
            get { return Device.Id; }
        }
    }

    public class UIArrayTable : BaseUITable
    {
        private ArrayTable mArray;

        public UIArrayTable()
        {
            ArrayVolumes = new ObservableCollection<UIVolumeTable>();
            ArrayDisks = new ObservableCollection<UIArrayDiskTable>();
        }

        public ArrayTable Array
        {
            get { return mArray; }
            internal set
            {
                mArray = value;
                OnPropertyChanged("Array");
            }
        }

        public ObservableCollection<UIVolumeTable> ArrayVolumes { get; private set; }
        public ObservableCollection<UIArrayDiskTable> ArrayDisks { get; private set; }

        public override int Id
        {
            get { return Array.Id; }
        }

        public override string ToString()
        {
            return Array.Name;
        }
    }

    public class UIVolumeTable : BaseUITable
    {
        private VolumeTable mVolume;
        private RaidLevelTable mRaidLevel;

        public VolumeTable Volume
        {
            get { return mVolume; }
            internal set
            {
                mVolume = value;
                OnPropertyChanged("Volume");
            }
        }

        public RaidLevelTable RaidLevel
        {
            get { return mRaidLevel; }
            internal set
            {
                mRaidLevel = value;
                OnPropertyChanged("RaidLevel");
            }
        }

        public UIArrayTable ParentArray { get; internal set; }

        /// <summary>The volume's array is one disk: a disk that holds only this volume.</summary>
        public bool IsSingleDiskVolume
        {
            get { return ParentArray != null && ParentArray.ArrayDisks.Count == 1; }
        }

        public override int Id
        {
            get { return Volume.Id; }
        }

        public override string ToString()
        {
            return Volume.VolumeName;
        }
    }

    /// <summary>A recovery volume: a master disk copied to a recovery disk.</summary>
    public class UIRecoveryVolumeTable : UIVolumeTable
    {
    }

    /// <summary>A RAID level that a new volume can have.</summary>
    public class UIRaidLevelTable : BaseUITable
    {
        public UIRaidLevelTable(RaidLevelTable raidLevel)
        {
            RaidLevel = raidLevel;
        }

        public RaidLevelTable RaidLevel { get; private set; }

        public override int Id
        {
            get { return RaidLevel.Id; }
        }

        public override string ToString()
        {
            return RaidLevel.RaidLevel.ToString();
        }
    }
}
