using System.Collections.ObjectModel;
using System.ComponentModel;
using IAStorUIHelper;
using IAStorUtil;
using StorageCommon;

namespace IAStorViewModel.DataViewModels
{
    /// <summary>
    /// A view model of one part of the storage system. It stays the same object from one snapshot
    /// to the next; the service's row inside is replaced and announced.
    /// </summary>
    public abstract class BaseDataViewModel : INotifyPropertyChanged
    {
        private bool mIsCurrent;
        private bool mIsRelated;
        private bool mAllRelatedItemsHaveBeenSet;
        private bool mIsSelected;

        protected BaseDataViewModel()
        {
            TreeChildren = new ObservableCollection<BaseDataViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract int Id { get; }

        /// <summary>The item is the one the user chose.</summary>
        public bool IsCurrent
        {
            get { return mIsCurrent; }
            set { set(ref mIsCurrent, value, "IsCurrent"); }
        }

        /// <summary>The item belongs with the one chosen (the disks of a chosen volume, say).</summary>
        public bool IsRelated
        {
            get { return mIsRelated; }
            set { set(ref mIsRelated, value, "IsRelated"); }
        }

        /// <summary>The item is the one selected in the Manage page's tree.</summary>
        public bool IsSelected
        {
            get { return mIsSelected; }
            set { set(ref mIsSelected, value, "IsSelected"); }
        }

        /// <summary>The items under this one in the Manage page's tree.</summary>
        public ObservableCollection<BaseDataViewModel> TreeChildren { get; private set; }

        /// <summary>Every item related to this one has been marked, so views can lay them out.</summary>
        public bool AllRelatedItemsHaveBeenSet
        {
            get { return mAllRelatedItemsHaveBeenSet; }
            set
            {
                mAllRelatedItemsHaveBeenSet = value;
                OnPropertyChanged("AllRelatedItemsHaveBeenSet");
            }
        }

        protected void set(ref bool field, bool value, string name)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(name);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ControllerViewModel : BaseDataViewModel
    {
        private ControllerTable mController;
        private DiskTypeDomain mControllerType;

        public ControllerViewModel()
        {
            Ports = new ObservableCollection<PortViewModel>();
            Arrays = new ObservableCollection<ArrayViewModel>();
            ArrayDisks = new ObservableCollection<DiskViewModel>();
            NonArrayDisks = new ObservableCollection<DiskViewModel>();
            Disks = new ObservableCollection<DiskViewModel>();
        }

        public ControllerTable Controller
        {
            get { return mController; }
            internal set
            {
                mController = value;
                OnPropertyChanged("Controller");
            }
        }

        /// <summary>The kind of disks that a volume being proposed on this controller uses; None when there is no proposal.</summary>
        public DiskTypeDomain ControllerType
        {
            get { return mControllerType; }
            set
            {
                mControllerType = value;
                OnPropertyChanged("ControllerType");
            }
        }

        public ObservableCollection<PortViewModel> Ports { get; private set; }
        public ObservableCollection<ArrayViewModel> Arrays { get; private set; }

        /// <summary>The disks of the controller's arrays.</summary>
        public ObservableCollection<DiskViewModel> ArrayDisks { get; private set; }

        /// <summary>The controller's disks in no array.</summary>
        public ObservableCollection<DiskViewModel> NonArrayDisks { get; private set; }

        /// <summary>Every disk of the controller, those of its arrays first: the server's tree of disks.</summary>
        public ObservableCollection<DiskViewModel> Disks { get; private set; }

        public override int Id
        {
            get { return Controller.Id; }
        }

        public override string ToString()
        {
            return Controller.Name;
        }
    }

    public class PortViewModel : BaseDataViewModel
    {
        private PortTable mPort;
        private DiskViewModel mDisk;

        public PortTable Port
        {
            get { return mPort; }
            internal set
            {
                mPort = value;
                OnPropertyChanged("Port");
            }
        }

        /// <summary>The disk on the port, or null.</summary>
        public DiskViewModel Disk
        {
            get { return mDisk; }
            internal set
            {
                mDisk = value;
                OnPropertyChanged("Disk");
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

    public class DiskViewModel : BaseDataViewModel
    {
        private DiskTable mDisk;
        private bool mCreatePageContext;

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
        public PortViewModel Port { get; internal set; }

        /// <summary>The disk is part of the volume that the Create wizard proposes.</summary>
        public bool CreatePageContext
        {
            get { return mCreatePageContext; }
            set { set(ref mCreatePageContext, value, "CreatePageContext"); }
        }

        /// <summary>The console's row of the disk, which the disk actions take; null when it has none.</summary>
        public UIDiskTable UIRow
        {
            get { return UIHelper.TheHelper == null ? null : UIHelper.TheHelper.GetDisk(Id); }
        }

        public override int Id
        {
            get { return Disk.Id; }
        }

        public override string ToString()
        {
            return Disk.Model;
        }
    }

    public class ArrayDiskViewModel : DiskViewModel
    {
        public ArrayViewModel ParentArray { get; internal set; }
    }

    /// <summary>A CD or DVD drive; the service reports none that take part in storage.</summary>
    public class AtapiDeviceViewModel : DiskViewModel
    {
    }

    public class ArrayViewModel : BaseDataViewModel
    {
        private ArrayTable mArrayModel;

        public ArrayViewModel()
        {
            ArrayVolumes = new ObservableCollection<VolumeViewModel>();
            ArrayDisks = new ObservableCollection<ArrayDiskViewModel>();
        }

        public ArrayTable ArrayModel
        {
            get { return mArrayModel; }
            internal set
            {
                mArrayModel = value;
                OnPropertyChanged("ArrayModel");
            }
        }

        public ObservableCollection<VolumeViewModel> ArrayVolumes { get; private set; }
        public ObservableCollection<ArrayDiskViewModel> ArrayDisks { get; private set; }

        public ControllerViewModel Controller { get; internal set; }

        /// <summary>The console's row of the array, which the array actions take; null when it has none.</summary>
        public UIArrayTable UIRow
        {
            get { return UIHelper.TheHelper == null ? null : UIHelper.TheHelper.GetArray(Id); }
        }

        public override int Id
        {
            get { return ArrayModel.Id; }
        }

        public override string ToString()
        {
            return ArrayModel.Name;
        }
    }

    public class VolumeViewModel : BaseDataViewModel
    {
        private VolumeTable mVolume;
        private RaidLevelTable mRaidLevel;
        private bool mCreatePageContext;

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

        public ArrayViewModel ParentArray { get; internal set; }

        /// <summary>The volume is the one that the Create wizard adds to, or stands beside the proposal.</summary>
        public bool CreatePageContext
        {
            get { return mCreatePageContext; }
            set { set(ref mCreatePageContext, value, "CreatePageContext"); }
        }

        /// <summary>The console's row of the volume, which the volume and array actions take; null when it has none.</summary>
        public UIVolumeTable UIRow
        {
            get { return UIHelper.TheHelper == null ? null : UIHelper.TheHelper.GetVolume(Id); }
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
    public class RecoveryVolumeViewModel : VolumeViewModel
    {
    }
}
