using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorViewModel.ControlViewModels;
using IAStorViewModel.CreateVolume;
using IAStorViewModel.DataViewModels;
using StorageCommon;

namespace IAStorViewModel.DialogViewModels
{
    /// <summary>
    /// What the Create wizard proposes: the controller, the level, the disks (usable disks in no
    /// array, or all the disks of an array with free space), the disk whose data the volume keeps,
    /// its name and size; and the checks that let each step of the wizard go on. Every change
    /// makes a new proposal and is announced for all properties at once.
    /// </summary>
    public class CreateVolumeDataViewModel : BaseViewModel
    {
        private readonly SystemDataViewModel mSystem;
        private string mVolumeName;
        private double mPercentage = 100;
        private bool mDataLossConfirmed;
        private bool mChoosing;

        public CreateVolumeDataViewModel(SystemDataViewModel system)
        {
            mSystem = system;
            Controllers = new ObservableCollection<RadioButtonView>();
            RaidLevels = new ObservableCollection<RadioButtonView>();
            Disks = new ObservableCollection<RadioButtonView>();
            KeepDataChoices = new ObservableCollection<RadioButtonView>();
            mVolumeName = DataHelper.NewVolumeName(system.SystemData);
            foreach (ControllerViewModel controller in system.Controllers.Where(hasFreeSlot))
            {
                Controllers.Add(choice(controller, controller.ToString(), false, controllerChosen));
            }
            foreach (RaidLevelTable level in system.SystemData.RaidLevels.Where(r => r.RaidLevel != RaidType.RaidUnknown))
            {
                RaidLevels.Add(choice(level, level.RaidLevel.ToString(), false, levelChosen));
            }
            if (Controllers.Count > 0)
            {
                Controllers[0].IsChecked = true;
            }
            RadioButtonView first = RaidLevels.FirstOrDefault(r => levelPossible((RaidLevelTable)r.AssociatedObject)) ?? RaidLevels.FirstOrDefault();
            if (first != null)
            {
                first.IsChecked = true;
            }
            if (ProposedArray == null)
            {
                propose();
            }
        }

        /// <summary>The array proposed, with its disks; its volumes end with the proposed one.</summary>
        public ProposedArrayViewModel ProposedArray { get; private set; }

        /// <summary>The volume proposed; null while no level is chosen.</summary>
        public ProposedVolumeViewModel ProposedVolume { get; private set; }

        /// <summary>The controllers that can take the volume, as choices.</summary>
        public ObservableCollection<RadioButtonView> Controllers { get; private set; }

        /// <summary>The levels, as choices.</summary>
        public ObservableCollection<RadioButtonView> RaidLevels { get; private set; }

        /// <summary>The chosen controller's disks that can take part, as check box choices.</summary>
        public ObservableCollection<RadioButtonView> Disks { get; private set; }

        /// <summary>The chosen disks whose data the volume can keep, and the choice of none where it may keep none.</summary>
        public ObservableCollection<RadioButtonView> KeepDataChoices { get; private set; }

        public ControllerViewModel Controller
        {
            get { return chosen(Controllers) as ControllerViewModel; }
        }

        public RaidLevelTable Level
        {
            get { return chosen(RaidLevels) as RaidLevelTable; }
        }

        public string VolumeName
        {
            get { return mVolumeName; }
            set
            {
                mVolumeName = value;
                propose();
            }
        }

        /// <summary>How much of the space the proposal offers (percent) the volume takes.</summary>
        public double Percentage
        {
            get { return mPercentage; }
            set
            {
                mPercentage = value;
                propose();
            }
        }

        /// <summary>The least the volume may take: all of it where it keeps a disk's data.</summary>
        public double MinPercentage
        {
            get { return ProposedArray != null && ProposedArray.KeepDataDisk != null ? 100 : 1; }
        }

        public double MaxPercentage
        {
            get { return 100; }
        }

        /// <summary>The most (MB) the volume can take: the new array's space, or the array's free space.</summary>
        public long CapacityMB { get; private set; }

        public double VolumeSizeGB
        {
            get { return ProposedVolume == null ? 0 : Math.Round(ProposedVolume.Volume.SizeMB / 1024.0, 1); }
        }

        /// <summary>The volume goes into the free space of an existing array, on all of its disks.</summary>
        public bool IsMatrix
        {
            get { return ProposedArray is ProposedMatrixArrayViewModel; }
        }

        /// <summary>The new array's disks differ in size: each gives only as much as the smallest.</summary>
        public bool DiskSizesDiffer
        {
            get { return !IsMatrix && ProposedArray.Disks.Select(d => d.Disk.TotalMB).Distinct().Count() > 1; }
        }

        /// <summary>The chosen controller has the disks, or an array with free space, for the chosen level.</summary>
        public bool CanConfigure
        {
            get { return Level != null && levelPossible(Level); }
        }

        public bool DiskCountFits
        {
            get { return Level != null && Level.FitsDiskCount(ProposedArray.Disks.Count); }
        }

        /// <summary>The volume has a size, and a kept disk's data fits on each of the other disks.</summary>
        public bool SizeFits
        {
            get
            {
                DiskViewModel keep = ProposedArray.KeepDataDisk;
                return ProposedVolume != null && ProposedVolume.Volume.SizeMB > 0 &&
                       (keep == null || ProposedArray.Disks.All(d => d.Disk.TotalMB >= keep.Disk.TotalMB));
            }
        }

        /// <summary>The name is given and no volume has it.</summary>
        public bool NameFits
        {
            get { return !string.IsNullOrWhiteSpace(VolumeName) && mSystem.SystemData.Volumes.All(v => v.VolumeName != VolumeName); }
        }

        /// <summary>A recovery volume has its master: the disk whose data it keeps.</summary>
        public bool KeepFits
        {
            get { return Level == null || Level.RaidLevel != RaidType.Recovery || ProposedArray.KeepDataDisk != null; }
        }

        /// <summary>The configuration makes a volume: the wizard may go on to confirm it.</summary>
        public bool CanConfirm
        {
            get { return CanConfigure && DiskCountFits && SizeFits && NameFits && KeepFits; }
        }

        /// <summary>Creating the volume deletes data on chosen disks.</summary>
        public bool DeletesData
        {
            get { return ProposedArray != null && ProposedArray.DeletesData; }
        }

        /// <summary>The user agrees that the data is deleted; asked again after every change.</summary>
        public bool DataLossConfirmed
        {
            get { return mDataLossConfirmed; }
            set
            {
                mDataLossConfirmed = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public bool CanCreate
        {
            get { return CanConfirm && (!DeletesData || DataLossConfirmed); }
        }

        private RadioButtonView choice(object associated, string text, bool isChecked, Action<RadioButtonView> chosen)
        {
            var view = new RadioButtonView(associated, text) { IsChecked = isChecked };
            view.PropertyChanged += (sender, e) =>
            {
                if (!mChoosing)
                {
                    chosen(view);
                }
            };
            return view;
        }

        private static object chosen(IEnumerable<RadioButtonView> choices)
        {
            RadioButtonView view = choices.FirstOrDefault(c => c.IsChecked);
            return view == null ? null : view.AssociatedObject;
        }

        /// <summary>A radio choice: the others of its list go off. False when the choice went off itself.</summary>
        private bool only(RadioButtonView view, IEnumerable<RadioButtonView> choices)
        {
            if (!view.IsChecked)
            {
                return false;
            }
            mChoosing = true;
            foreach (RadioButtonView other in choices.Where(c => c != view))
            {
                other.IsChecked = false;
            }
            mChoosing = false;
            return true;
        }

        private void controllerChosen(RadioButtonView view)
        {
            if (only(view, Controllers))
            {
                foreach (RadioButtonView controller in Controllers)
                {
                    ((ControllerViewModel)controller.AssociatedObject).ControllerType = controller.IsChecked ? DiskTypeDomain.Sata : DiskTypeDomain.None;
                }
                fillDisks();
            }
        }

        private void levelChosen(RadioButtonView view)
        {
            if (only(view, RaidLevels))
            {
                fillDisks();
            }
        }

        private void keepChosen(RadioButtonView view)
        {
            if (only(view, KeepDataChoices))
            {
                propose();
            }
        }

        /// <summary>
        /// A disk of an array takes all of its array's disks, and only them; a disk in no array
        /// takes the place of an array's disks.
        /// </summary>
        private void diskChosen(RadioButtonView view)
        {
            var member = view.AssociatedObject as ArrayDiskViewModel;
            mChoosing = true;
            foreach (RadioButtonView other in Disks)
            {
                var otherMember = other.AssociatedObject as ArrayDiskViewModel;
                if (member != null)
                {
                    other.IsChecked = view.IsChecked && otherMember != null && otherMember.ParentArray == member.ParentArray;
                }
                else if (view.IsChecked && otherMember != null)
                {
                    other.IsChecked = false;
                }
            }
            mChoosing = false;
            propose();
        }

        /// <summary>
        /// The chosen controller's usable disks in no array, and but for a recovery volume the disks
        /// of its arrays whose free space can take a volume of the level; disks chosen before stay chosen.
        /// </summary>
        private void fillDisks()
        {
            var before = new HashSet<object>(Disks.Where(c => c.IsChecked).Select(c => c.AssociatedObject));
            Disks.Clear();
            ControllerViewModel controller = Controller;
            RaidLevelTable level = Level;
            if (controller != null)
            {
                foreach (DiskViewModel disk in controller.NonArrayDisks.Where(usable))
                {
                    Disks.Add(choice(disk, disk.ToString(), before.Contains(disk), diskChosen));
                }
                foreach (ArrayViewModel array in controller.Arrays.Where(a => level == null || arrayFits(a, level)))
                {
                    foreach (ArrayDiskViewModel disk in array.ArrayDisks)
                    {
                        Disks.Add(choice(disk, disk + " (" + array + ")", before.Contains(disk), diskChosen));
                    }
                }
            }
            propose();
        }

        /// <summary>Makes the proposal of the choices, and tells the views.</summary>
        private void propose()
        {
            RaidLevelTable level = Level;
            List<DiskViewModel> disks = Disks.Where(c => c.IsChecked).Select(c => (DiskViewModel)c.AssociatedObject).ToList();
            ArrayDiskViewModel member = disks.OfType<ArrayDiskViewModel>().FirstOrDefault();
            if (ProposedArray != null)
            {
                ProposedArray.ClearMarks();
            }

            ProposedArrayViewModel array;
            if (member != null)
            {
                array = new ProposedMatrixArrayViewModel(member.ParentArray);
            }
            else
            {
                array = new ProposedNewArrayViewModel(Controller);
                foreach (DiskViewModel disk in disks)
                {
                    disk.CreatePageContext = true;
                    array.Disks.Add(disk);
                }
                array.ArrayModel.SizeMB = array.ArrayModel.FreeSize = level == null || disks.Count == 0 ? 0 :
                    level.Capacity(disks.Count, disks.Min(d => d.Disk.TotalMB));
            }
            fillKeepChoices(array, level);
            ProposedArray = array;
            CapacityMB = array.ArrayModel.FreeSize;
            mPercentage = Math.Max(MinPercentage, Math.Min(MaxPercentage, mPercentage));
            ProposedVolume = level == null ? null : array.Propose(level, VolumeName, (long)(CapacityMB * mPercentage / 100));
            mDataLossConfirmed = false;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// A new array may keep the data of one chosen disk that has data, or of none; a recovery
        /// volume must keep one (its master), and the system disk is always kept.
        /// </summary>
        private void fillKeepChoices(ProposedArrayViewModel array, RaidLevelTable level)
        {
            var before = chosen(KeepDataChoices) as DiskViewModel;
            KeepDataChoices.Clear();
            if (array is ProposedMatrixArrayViewModel)
            {
                return;
            }
            bool recovery = level != null && level.RaidLevel == RaidType.Recovery;
            DiskViewModel system = array.Disks.FirstOrDefault(d => d.Disk.SystemDisk);
            array.KeepDataDisk = system ?? (array.Disks.Contains(before) ? before : null);
            if (!recovery && system == null)
            {
                KeepDataChoices.Add(choice(null, null, array.KeepDataDisk == null, keepChosen));
            }
            foreach (DiskViewModel disk in array.Disks.Where(d => (recovery || d.Disk.HasData) && (system == null || d == system)))
            {
                KeepDataChoices.Add(choice(disk, disk.ToString(), disk == array.KeepDataDisk, keepChosen));
            }
        }

        /// <summary>A disk in no array that a volume can take.</summary>
        private static bool usable(DiskViewModel disk)
        {
            return disk.Disk.Usage == DiskUsage.Available && disk.Disk.State == DiskState.Normal;
        }

        private bool hasFreeSlot(ControllerViewModel controller)
        {
            return controller.Arrays.Sum(a => a.ArrayVolumes.Count) < controller.Controller.MaxVolumes;
        }

        /// <summary>The array's free space can take a volume of the level, on all of its disks.</summary>
        private static bool arrayFits(ArrayViewModel array, RaidLevelTable level)
        {
            return level.RaidLevel != RaidType.Recovery && array.ArrayModel.FreeSize > 0 &&
                   level.FitsDiskCount(array.ArrayDisks.Count) &&
                   array.ArrayDisks.All(d => d.Disk.State == DiskState.Normal);
        }

        private bool levelPossible(RaidLevelTable level)
        {
            ControllerViewModel controller = Controller;
            return controller != null &&
                   (controller.NonArrayDisks.Count(usable) >= level.MinDisks ||
                    controller.Arrays.Any(a => arrayFits(a, level)));
        }
    }

    /// <summary>
    /// The Create wizard's view model: the proposal, and the create that its Create button sends.
    /// The outcome is announced as "VolumeCreated".
    /// </summary>
    public class CreateWizardViewModel : BaseViewModel
    {
        private MenuRelayCommand mCreateCommand;

        public CreateWizardViewModel()
        {
            CreateVolumeData = new CreateVolumeDataViewModel(SystemDataViewModel.SystemDataVMInstance);
        }

        public CreateVolumeDataViewModel CreateVolumeData { get; private set; }

        /// <summary>Null until the create is sent; then whether the service created the volume.</summary>
        public bool? VolumeCreated { get; private set; }

        /// <summary>
        /// Sends the create when the proposal passes every check. The wizard has closed by then
        /// (the button's click closes it first), which leaves the proposal as it is.
        /// </summary>
        public MenuRelayCommand CreateCommand
        {
            get { return mCreateCommand ?? (mCreateCommand = new MenuRelayCommand(create, null)); }
        }

        /// <summary>False when no controller can take a volume: there is nothing to propose.</summary>
        public override bool InitializeViewModel()
        {
            return CreateVolumeData.Controllers.Count > 0;
        }

        private void create(object parameter)
        {
            if (CreateVolumeData.CanCreate)
            {
                VolumeCreated = CreateVolumeData.ProposedArray.Create();
                OnPropertyChanged("VolumeCreated");
            }
        }
    }
}
