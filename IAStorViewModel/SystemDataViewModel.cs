/*
 * Builds one tree of view models that mirrors the storage service's snapshots and keeps it
 * current. Init fetches the first snapshot, creates the single instance and subscribes it to the
 * service's change event. Each later snapshot comes through storageDataChanged, which moves it
 * onto the dispatcher's thread before Update runs. Update keeps view models by table id in one
 * dictionary per kind and reuses them across snapshots, replacing one only when its kind must
 * change. It then rebuilds each controller's lists and tree children, and finally sets the
 * volume-creation, pinning and menu state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.Remoting;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.PageViewModels.Ngsa;

namespace IAStorViewModel
{
    /// <summary>
    /// The view models of the storage system: its controllers with their ports, arrays and disks,
    /// kept in step with every snapshot of the service on the dispatcher of the console's window.
    /// </summary>
    public class SystemDataViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the first successful Init; later calls reuse it, so a dispatcher passed to those
        /// calls is never stored.
        /// </summary>
        private static SystemDataViewModel sInstance;
        /// <summary>
        /// May be null; snapshots are then applied on whichever thread raised the change event.
        /// </summary>
        private readonly Dispatcher mDispatcher;
        /// <summary>
        /// These dictionaries are kept across snapshots, so a row present in consecutive snapshots
        /// keeps the same view model object and the bindings on it.
        /// </summary>
        private readonly Dictionary<int, ControllerViewModel> mControllers = new Dictionary<int, ControllerViewModel>();
        private readonly Dictionary<int, PortViewModel> mPorts = new Dictionary<int, PortViewModel>();
        /// <summary>
        /// Holds plain disk view models and array disk view models side by side; Update swaps one
        /// kind for the other when a disk joins or leaves an array.
        /// </summary>
        private readonly Dictionary<int, DiskViewModel> mDisks = new Dictionary<int, DiskViewModel>();
        private readonly Dictionary<int, ArrayViewModel> mArrays = new Dictionary<int, ArrayViewModel>();
        private readonly Dictionary<int, VolumeViewModel> mVolumes = new Dictionary<int, VolumeViewModel>();
        private bool mCanCreateVolume;
        private bool mShowNgsaOptionInMenu;

        private SystemDataViewModel(Dispatcher dispatcher)
        {
            mDispatcher = dispatcher;
            Controllers = new ObservableCollection<ControllerViewModel>();
            Arrays = new ObservableCollection<ArrayViewModel>();
        }

        /// <summary>Reaches the service and builds the view models; false when the service cannot be reached.</summary>
        public static bool Init(Dispatcher dispatcher)
        {
            SystemData data = ServiceConnection.DataModel;
            if (data == null)
            {
                return false;
            }
            // Only the first successful call subscribes, so the handler is attached once however
            // often Init runs.
            if (sInstance == null)
            {
                sInstance = new SystemDataViewModel(dispatcher);
                ServiceConnection.EventSink.StorageDataChanged += sInstance.storageDataChanged;
            }
            sInstance.Update(data);
            return true;
        }

        /// <summary>The one instance; null until <see cref="Init"/> has reached the service.</summary>
        public static SystemDataViewModel SystemDataVMInstance
        {
            get { return sInstance; }
        }

        /// <summary>The last snapshot of the storage system.</summary>
        public SystemData SystemData { get; private set; }

        public ObservableCollection<ControllerViewModel> Controllers { get; private set; }

        /// <summary>Every array of every controller.</summary>
        public ObservableCollection<ArrayViewModel> Arrays { get; private set; }

        public bool CanCreateVolume
        {
            get { return mCanCreateVolume; }
            private set
            {
                if (mCanCreateVolume != value)
                {
                    mCanCreateVolume = value;
                    OnPropertyChanged("CanCreateVolume");
                }
            }
        }

        /// <summary>The pinning page's view model, once the service has reported the pinning cache; else null.</summary>
        public NgsaPageViewModel Ngsa { get; private set; }

        /// <summary>The pinning page belongs in the menu now: the system offers pinning.</summary>
        public bool ShowNgsaOptionInMenu
        {
            get { return mShowNgsaOptionInMenu; }
            private set
            {
                if (mShowNgsaOptionInMenu != value)
                {
                    mShowNgsaOptionInMenu = value;
                    OnPropertyChanged("ShowNgsaOptionInMenu");
                }
            }
        }

        public VolumeViewModel GetVolume(int id)
        {
            VolumeViewModel volume;
            return mVolumes.TryGetValue(id, out volume) ? volume : null;
        }

        public DiskViewModel GetDisk(int id)
        {
            DiskViewModel disk;
            return mDisks.TryGetValue(id, out disk) ? disk : null;
        }

        /// <summary>
        /// Runs on the thread that raised the event and ignores a null snapshot. Off the
        /// dispatcher's thread the update is queued with BeginInvoke, which returns without waiting
        /// for it to run.
        /// </summary>
        private void storageDataChanged(object sender, StorageEventArgs e)
        {
            SystemData data = e.Data;
            if (data == null)
            {
                return;
            }
            if (mDispatcher == null || mDispatcher.CheckAccess())
            {
                Update(data);
            }
            else
            {
                mDispatcher.BeginInvoke(new Action(() => Update(data)));
            }
        }

        /// <summary>Brings every view model in step with a snapshot of the service.</summary>
        public void Update(SystemData data)
        {
            // Every dictionary is pruned against this snapshot's ids before any row is looked up
            // or created below.
            SystemData = data;
            UIHelper.Prune(mControllers, data.Controllers.Select(c => c.Id));
            UIHelper.Prune(mPorts, data.Ports.Select(p => p.Id));
            UIHelper.Prune(mDisks, data.Disks.Select(d => d.Id));
            UIHelper.Prune(mArrays, data.Arrays.Select(a => a.Id));
            UIHelper.Prune(mVolumes, data.Volumes.Select(v => v.Id));

            var controllers = new List<ControllerViewModel>();
            var allArrays = new List<ArrayViewModel>();
            foreach (ControllerTable controller in data.Controllers)
            {
                ControllerViewModel uiController = UIHelper.Row(mControllers, controller.Id, () => new ControllerViewModel());
                uiController.Controller = controller;

                var ports = new List<PortViewModel>();
                // Ports belong to the controller whose Id matches their ControllerId; this list
                // later decides which disks outside arrays belong to the controller.
                foreach (PortTable port in data.Ports.Where(p => p.ControllerId == controller.Id))
                {
                    PortViewModel uiPort = UIHelper.Row(mPorts, port.Id, () => new PortViewModel());
                    uiPort.Port = port;
                    ports.Add(uiPort);
                }
                UIHelper.Sync(uiController.Ports, ports);

                var arrays = new List<ArrayViewModel>();
                var arrayDisks = new List<DiskViewModel>();
                foreach (ArrayTable array in data.Arrays.Where(a => a.ControllerId == controller.Id))
                {
                    ArrayViewModel uiArray = UIHelper.Row(mArrays, array.Id, () => new ArrayViewModel());
                    uiArray.ArrayModel = array;
                    uiArray.Controller = uiController;
                    var members = new List<ArrayDiskViewModel>();
                    foreach (DiskTable disk in data.Disks.Where(d => d.ArrayId == array.Id))
                    {
                        // A disk stored earlier as a plain DiskViewModel, while it was outside any
                        // array, fails this cast; it is then replaced by an array disk view model
                        // under the same id.
                        var uiDisk = UIHelper.Row(mDisks, disk.Id, () => new ArrayDiskViewModel()) as ArrayDiskViewModel;
                        if (uiDisk == null)
                        {
                            mDisks[disk.Id] = uiDisk = new ArrayDiskViewModel();
                        }
                        uiDisk.ParentArray = uiArray;
                        members.Add(uiDisk);
                    }
                    UIHelper.Sync(uiArray.ArrayDisks, members);
                    arrayDisks.AddRange(members);

                    var volumes = new List<VolumeViewModel>();
                    foreach (VolumeTable volume in data.Volumes.Where(v => v.ArrayId == array.Id))
                    {
                        RaidLevelTable level = data.GetRaidLevelById(volume.RaidLevelId);
                        bool recovery = level.RaidLevel == RaidType.Recovery;
                        // If the RAID level has turned to or from Recovery, the stored view model
                        // has the wrong type and is replaced. Example: volume 5 is stored as a
                        // VolumeViewModel and its level is now Recovery, so a new
                        // RecoveryVolumeViewModel takes its place.
                        VolumeViewModel uiVolume = UIHelper.Row(mVolumes, volume.Id, () => recovery ? new RecoveryVolumeViewModel() : new VolumeViewModel());
                        if ((uiVolume is RecoveryVolumeViewModel) != recovery)
                        {
                            mVolumes[volume.Id] = uiVolume = recovery ? new RecoveryVolumeViewModel() : new VolumeViewModel();
                        }
                        uiVolume.ParentArray = uiArray;
                        uiVolume.RaidLevel = level;
                        uiVolume.Volume = volume;
                        volumes.Add(uiVolume);
                    }
                    UIHelper.Sync(uiArray.ArrayVolumes, volumes);
                    // Tree order under an array: its volumes first, then its member disks.
                    UIHelper.Sync(uiArray.TreeChildren, volumes.Cast<BaseDataViewModel>().Concat(members).ToList());
                    arrays.Add(uiArray);
                }
                UIHelper.Sync(uiController.Arrays, arrays);
                UIHelper.Sync(uiController.ArrayDisks, arrayDisks);
                // Tree order under a controller: arrays, then ports; disks outside arrays hang
                // under their port instead.
                UIHelper.Sync(uiController.TreeChildren, arrays.Cast<BaseDataViewModel>().Concat(ports).ToList());
                allArrays.AddRange(arrays);

                var nonArrayDisks = new List<DiskViewModel>();
                // ArrayId below zero marks a disk outside any array. Such a disk counts for this
                // controller only when its PortId is one of this controller's ports.
                foreach (DiskTable disk in data.Disks.Where(d => d.ArrayId < 0 && ports.Any(p => p.Id == d.PortId)))
                {
                    DiskViewModel uiDisk = UIHelper.Row(mDisks, disk.Id, () => new DiskViewModel());
                    // The reverse of the array case: a disk that has left its array gets a plain
                    // view model in place of its array disk view model.
                    if (uiDisk is ArrayDiskViewModel)
                    {
                        mDisks[disk.Id] = uiDisk = new DiskViewModel();
                    }
                    nonArrayDisks.Add(uiDisk);
                }
                UIHelper.Sync(uiController.NonArrayDisks, nonArrayDisks);
                // Array members come first, then disks outside arrays.
                UIHelper.Sync(uiController.Disks, arrayDisks.Concat(nonArrayDisks).ToList());

                // Port and Disk are set here, for array members and other disks alike, from the
                // first disk the snapshot lists on the port.
                foreach (PortViewModel port in ports)
                {
                    DiskTable disk = data.Disks.FirstOrDefault(d => d.PortId == port.Id);
                    DiskViewModel uiDisk = disk == null ? null : mDisks[disk.Id];
                    if (uiDisk != null)
                    {
                        uiDisk.Port = port;
                        uiDisk.Disk = disk;
                    }
                    port.Disk = uiDisk;
                    // a disk in an array shows under its array, any other under its port
                    UIHelper.Sync(port.TreeChildren, uiDisk == null || uiDisk is ArrayDiskViewModel ?
                                                     new List<BaseDataViewModel>() : new List<BaseDataViewModel> { uiDisk });
                }
                controllers.Add(uiController);
            }
            UIHelper.Sync(Controllers, controllers);
            UIHelper.Sync(Arrays, allArrays);

            // Set after all controllers are synced.
            CanCreateVolume = DataHelper.CanCreateVolume(data);
            if (data.Pinning != null)
            {
                // Created on the first snapshot that carries pinning data and kept afterwards,
                // even when later snapshots carry none; in that case only the menu flag below
                // turns false.
                Ngsa = Ngsa ?? new NgsaPageViewModel();
                Ngsa.Update(data.Pinning);
            }
            ShowNgsaOptionInMenu = data.Pinning != null && data.Pinning.Supported;
            // SystemData was assigned at the start without a notification. Raising it here means
            // listeners see the new snapshot only after every view model matches it.
            OnPropertyChanged("SystemData");
            // Called last, once every view model and property reflects the snapshot.
            MenuRelayCommand.RequeryAll();
        }
    }
}
