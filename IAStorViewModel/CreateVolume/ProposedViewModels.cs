using System;
using System.Collections.ObjectModel;
using IAStorViewModel.DataViewModels;

namespace IAStorViewModel.CreateVolume
{
    /// <summary>The array that a volume being created will be on, with the disks chosen for it.</summary>
    public abstract class ProposedArrayViewModel : ArrayViewModel
    {
        protected ProposedArrayViewModel()
        {
            Disks = new ObservableCollection<DiskViewModel>();
        }

        /// <summary>The disks that the array will have.</summary>
        public ObservableCollection<DiskViewModel> Disks { get; private set; }
    }

    /// <summary>A new array made of disks that are in no array.</summary>
    public class ProposedNewArrayViewModel : ProposedArrayViewModel, IDisposable
    {
        public void Dispose()
        {
            foreach (DiskViewModel disk in Disks)
            {
                disk.CreatePageContext = false;
            }
        }
    }

    /// <summary>An existing array whose free space takes another volume.</summary>
    public class ProposedMatrixArrayViewModel : ProposedArrayViewModel
    {
    }

    /// <summary>The volume being created.</summary>
    public class ProposedVolumeViewModel : VolumeViewModel
    {
        /// <summary>The space (MB) the volume takes on its array.</summary>
        public long Footprint { get; set; }
    }
}
