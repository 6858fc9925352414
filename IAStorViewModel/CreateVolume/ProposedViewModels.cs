using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.StorageActionHelper;

namespace IAStorViewModel.CreateVolume
{
    /// <summary>
    /// The array that a volume being created will be on: the disks chosen for it, and in
    /// ArrayVolumes the volumes it will hold, the proposed one last.
    /// </summary>
    public abstract class ProposedArrayViewModel : ArrayViewModel
    {
        protected ProposedArrayViewModel(ArrayTable model)
        {
            Disks = new ObservableCollection<DiskViewModel>();
            ArrayModel = model;
        }

        /// <summary>The disks that the array will have.</summary>
        public ObservableCollection<DiskViewModel> Disks { get; private set; }

        /// <summary>The chosen disk whose data the volume keeps (a recovery volume's master), or null.</summary>
        public DiskViewModel KeepDataDisk { get; set; }

        /// <summary>The volume proposed, or null while there is none.</summary>
        public ProposedVolumeViewModel ProposedVolume
        {
            get { return ArrayVolumes.OfType<ProposedVolumeViewModel>().FirstOrDefault(); }
        }

        /// <summary>Chosen disks hold data that creating the volume deletes.</summary>
        public virtual bool DeletesData
        {
            get { return Disks.Any(d => d.Disk.HasData && d != KeepDataDisk); }
        }

        /// <summary>
        /// Puts a volume of this level, name and size on the array in place of the one proposed
        /// before; the array's free space gives way to it.
        /// </summary>
        public ProposedVolumeViewModel Propose(RaidLevelTable level, string name, long sizeMB)
        {
            ProposedVolumeViewModel old = ProposedVolume;
            if (old != null)
            {
                ArrayVolumes.Remove(old);
                ArrayModel.FreeSize += old.Footprint;
            }
            var volume = new ProposedVolumeViewModel { Footprint = sizeMB, CreatePageContext = true, ParentArray = this };
            volume.RaidLevel = level;
            volume.Volume = new VolumeTable { Id = -1, ArrayId = ArrayModel.Id, VolumeName = name, RaidLevelId = level.Id, SizeMB = sizeMB };
            ArrayModel.FreeSize -= sizeMB;
            ArrayVolumes.Add(volume);
            return volume;
        }

        /// <summary>Has the service create the proposed volume; false when it refused.</summary>
        public bool Create()
        {
            ProposedVolumeViewModel volume = ProposedVolume;
            if (volume == null)
            {
                return false;
            }
            BaseAction action = new VolumeCreate
            {
                Name = volume.Volume.VolumeName,
                RaidType = volume.RaidLevel.RaidLevel,
                ArrayId = ArrayModel.Id,
                DiskIds = Disks.Select(d => d.Id).ToArray(),
                SizeMB = volume.Volume.SizeMB,
                KeepDataDiskId = KeepDataDisk == null ? -1 : KeepDataDisk.Id
            };
            return ActionHelper.ApplyAction(action);
        }

        /// <summary>Takes the create-page marks off the disks and volumes of the proposal.</summary>
        public void ClearMarks()
        {
            foreach (VolumeViewModel volume in ArrayVolumes)
            {
                volume.CreatePageContext = false;
            }
            foreach (DiskViewModel disk in Disks)
            {
                disk.CreatePageContext = false;
            }
        }
    }

    /// <summary>A new array made of disks that are in no array.</summary>
    public class ProposedNewArrayViewModel : ProposedArrayViewModel, IDisposable
    {
        /// <summary>A new array with no disks yet, on this controller.</summary>
        public ProposedNewArrayViewModel(ControllerViewModel controller)
            : base(new ArrayTable { Id = -1, Name = string.Empty, ControllerId = controller == null ? -1 : controller.Id })
        {
            Controller = controller;
        }

        /// <summary>
        /// The one-step proposal of a volume of this level on the disks that
        /// <see cref="DataHelper.SimpleCreateDisks"/> picks, all of their space, keeping a
        /// recovery volume's master; no disks and no volume where none can be made.
        /// </summary>
        public ProposedNewArrayViewModel(RaidType type) : this((ControllerViewModel)null)
        {
            SystemDataViewModel system = SystemDataViewModel.SystemDataVMInstance;
            List<DiskTable> disks = DataHelper.SimpleCreateDisks(system.SystemData, type);
            if (disks == null)
            {
                return;
            }
            foreach (DiskTable disk in disks)
            {
                DiskViewModel chosen = system.GetDisk(disk.Id);
                chosen.CreatePageContext = true;
                Disks.Add(chosen);
            }
            ArrayModel.ControllerId = system.SystemData.GetPortById(disks[0].PortId).ControllerId;
            Controller = system.Controllers.First(c => c.Id == ArrayModel.ControllerId);
            KeepDataDisk = type == RaidType.Recovery ? Disks[0] : null;
            RaidLevelTable level = system.SystemData.RaidLevels.First(r => r.RaidLevel == type);
            ArrayModel.SizeMB = ArrayModel.FreeSize = level.Capacity(disks.Count, disks.Min(d => d.TotalMB));
            Propose(level, DataHelper.NewVolumeName(system.SystemData), ArrayModel.SizeMB);
        }

        public void Dispose()
        {
            ClearMarks();
        }
    }

    /// <summary>
    /// An existing array whose free space takes another volume: a copy of the array, whose free
    /// space shows what the proposed volume leaves, with all of its disks and volumes.
    /// </summary>
    public class ProposedMatrixArrayViewModel : ProposedArrayViewModel
    {
        public ProposedMatrixArrayViewModel(ArrayViewModel array)
            : base(new ArrayTable
            {
                Id = array.ArrayModel.Id,
                ControllerId = array.ArrayModel.ControllerId,
                Name = array.ArrayModel.Name,
                DiskIds = new List<int>(array.ArrayModel.DiskIds),
                SizeMB = array.ArrayModel.SizeMB,
                FreeSize = array.ArrayModel.FreeSize,
                WriteCacheEnabled = array.ArrayModel.WriteCacheEnabled
            })
        {
            Controller = array.Controller;
            foreach (ArrayDiskViewModel disk in array.ArrayDisks)
            {
                disk.CreatePageContext = true;
                Disks.Add(disk);
            }
            foreach (VolumeViewModel volume in array.ArrayVolumes)
            {
                volume.CreatePageContext = true;
                ArrayVolumes.Add(volume);
            }
        }

        /// <summary>The array's disks keep its volumes: nothing is deleted.</summary>
        public override bool DeletesData
        {
            get { return false; }
        }
    }

    /// <summary>The volume being created.</summary>
    public class ProposedVolumeViewModel : VolumeViewModel
    {
        /// <summary>The space (MB) the volume takes on its array.</summary>
        public long Footprint { get; set; }
    }
}
