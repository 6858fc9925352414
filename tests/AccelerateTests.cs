/*
 * Drives the Accelerate page's cache helpers against the running service and checks what the UI
 * reads back. Each test starts from the Storage layout, then builds caches through
 * UINvcacheTable's actions or applies NVM actions straight through the fixture. Work that touches
 * the UI helper goes through f.OnUi, and f.Sync follows each service change before the UI state is
 * checked. Tests share one collection, so xUnit runs them one at a time against the one service.
 */
using System;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;
using Xunit;

namespace Tests
{
    /// <summary>The Accelerate page's jobs (U7): the cache on a solid-state disk and the flash memory caches, as its actions send them.</summary>
    [Collection("service")]
    public class AccelerateTests
    {
        // disks 0 (system), 1, 2 and the solid-state disk 3; the volume Data is 4
        private const string Storage = "controller SATA 3\nport 0 Port 0\nport 0 Port 1\nport 0 Port 2\nport 0 Port 3\n" +
                                      "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\ndisk 3 61057 ssd\nvolume Data Raid1 1,2\nnvcache on";
        /// <summary>
        /// The recovery case expects the volume these lines add to be addressed as 7.
        /// </summary>
        private const string Recovery = "disk 0 953869\ndisk 0 953869\nvolume Rec Recovery 5,6";
        private readonly ServiceFixture f;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins right after this Load
        /// and Sync of the same layout.
        /// </summary>
        public AccelerateTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(Storage);
            f.Sync();
        }

        /// <summary>
        /// Single throws unless the helper holds exactly one cache table, so this also asserts that
        /// there is one.
        /// </summary>
        private UINvcacheTable Cache
        {
            get { return f.OnUi(() => UIHelper.TheHelper.Nvcs.Single()); }
        }

        /// <summary>
        /// Returns what CreateCacheVolume reports, and also asserts the error it leaves on the
        /// action, which defaults to none.
        /// </summary>
        private bool Create(int disk, int sizeMB, SdiError error = SdiError.SdiErrorNone)
        {
            var action = new NVCacheAction { CacheDisk = disk, CacheSize = sizeMB };
            bool done = f.OnUi(() => UINvcacheTable.CreateCacheVolume(action));
            Assert.Equal(error, action.Error);
            // Sync after the call so the reads that follow see the cache the service made.
            f.Sync();
            return done;
        }

        /// <summary>As the enable dialog does: a disk by the disk action, a volume by the volume action.</summary>
        private bool Accelerate(int device, NVCacheMode mode)
        {
            // An id with no disk behind it, such as the volume 4, goes by the volume action; ids
            // of disks 0 to 3 go by the disk action.
            bool done = f.OnUi(() => UIHelper.TheHelper.GetDisk(device) != null ?
                UINvcacheTable.AccelerateDiskAction(new NVCacheAccelerateDisk { DiskId = device, NewMode = mode }) :
                UINvcacheTable.AccelerateVolumeAction(new NVCacheSetMode { VolumeId = device, NewMode = mode }));
            f.Sync();
            return done;
        }

        /// <summary>
        /// Fetches the table first with its own UI call, then runs the read on the UI thread
        /// against that object.
        /// </summary>
        private T Read<T>(Func<UINvcacheTable, T> read)
        {
            UINvcacheTable cache = Cache;
            return f.OnUi(() => read(cache));
        }

        [Fact]
        public void U7_EnableAcceleration_CachesOnTheSsdAndAcceleratesTheChosenDevice()
        {
            Assert.True(f.OnUi(() => UIHelper.TheHelper.CanSupportNVCaching));
            // The disks 1 and 2 are in the Data volume and 0 is the system disk, so only the
            // solid-state disk 3 is offered for caching.
            Assert.Equal(new[] { 3 }, Read(c => c.AvailableCachingDevices.Select(d => d.Id).ToArray()));
            Assert.True(Read(c => c.CanEnableCache));
            // With 19046 MB of cache on the 61057 MB disk, the rest becomes a data volume of 61057
            // - 19046 = 42011 MB, checked below.
            Assert.True(Create(3, 19046));
            Assert.False(Read(c => c.CanEnableCache));
            // The system disk 0 and the volume Data 4 are offered for acceleration; the disks in
            // the volume and the cache disk are not.
            Assert.Equal(new[] { 0, 4 }, Read(c => c.AccelerationItems.Select(i => i.Id).ToArray()));
            Assert.True(Accelerate(Read(c => c.AccelerationItems[1].Id), NVCacheMode.Enhanced));

            Assert.Equal(3, Read(c => c.CacheDisk.Id));
            Assert.Equal(61057 - 19046, Read(c => c.CacheDataVolume.Volume.SizeMB));
            Assert.Equal("Data", Read(c => c.AcceleratedDevice.ToString()));
            Assert.Equal(NVCacheMode.Enhanced, Read(c => c.Nvcache.NvcacheMode));
            Assert.True(f.OnUi(() => UIHelper.TheHelper.GetVolume(4).Volume.IsAccelerated));
        }

        [Fact]
        public void U7_ChangeMode_SwitchesTheAcceleratedDevicesMode()
        {
            // A size of 0 is accepted here, and the mode switch keeps the same accelerated disk.
            Assert.True(Create(3, 0));
            Assert.True(Accelerate(0, NVCacheMode.Enhanced));
            Assert.True(Read(c => c.SwitchAccelerationModeAction(NVCacheMode.Maximized)));
            f.Sync();
            Assert.Equal(NVCacheMode.Maximized, Read(c => c.Nvcache.NvcacheMode));
            Assert.Equal(0, Read(c => c.AcceleratedDevice.Id));
        }

        [Fact]
        public void U7_DisassociateThenAssociate_TheCacheMovesToAnotherDevice()
        {
            Assert.True(Create(3, 0));
            Assert.True(Accelerate(4, NVCacheMode.Maximized));
            // While the cache accelerates volume 4, accelerating disk 0 as well is refused.
            Assert.False(Accelerate(0, NVCacheMode.Enhanced));
            Assert.True(Read(c => c.DisassociateAction()));
            f.Sync();
            Assert.Null(Read(c => c.AcceleratedDevice));
            Assert.False(f.OnUi(() => UIHelper.TheHelper.GetVolume(4).Volume.IsAccelerated));
            // A second disassociate with nothing accelerated is refused.
            Assert.False(Read(c => c.DisassociateAction()));
            // the cache volume stays, so acceleration is enabled by associating, not by a new cache
            Assert.False(Read(c => c.CanEnableCache));

            Assert.True(Accelerate(0, NVCacheMode.Enhanced));
            Assert.True(f.OnUi(() => UIHelper.TheHelper.GetDisk(0).Disk.IsAccelerated));
        }

        [Fact]
        public void U7_Disable_RemovesTheCacheVolumeAndKeepsTheDataVolume()
        {
            Assert.True(Create(3, 19046));
            Assert.True(Accelerate(4, NVCacheMode.Enhanced));
            Assert.True(Read(c => c.DisableAccelerationAction()));
            f.Sync();
            // Disabling takes away the cache volume, giving -1, while the cache disk and its data
            // volume remain.
            Assert.Equal(-1, Read(c => c.Nvcache.CacheVolumeId));
            Assert.Null(Read(c => c.AcceleratedDevice));
            Assert.NotNull(Read(c => c.CacheDataVolume));
            Assert.Equal(3, Read(c => c.CacheDisk.Id));
            Assert.False(Read(c => c.DisableAccelerationAction()));
            // The disk is still the cache disk, so no new cache can be enabled until it is reset.
            Assert.False(Read(c => c.CanEnableCache));
        }

        [Theory]
        [InlineData(19046)]
        [InlineData(0)]
        public void U7_ResetSsdToAvailable_TheDiskCanCacheAgain(int sizeMB)
        {
            Assert.True(Create(3, sizeMB));
            Assert.True(Accelerate(0, NVCacheMode.Enhanced));
            Assert.True(Read(c => c.ResetCacheDiskToAvailableAction()));
            f.Sync();
            Assert.Null(Read(c => c.CacheDisk));
            Assert.Null(Read(c => c.CacheDataVolume));
            // Only the volume Data is left in any array, so the reset also removes the cache's
            // data volume.
            Assert.Equal(new[] { "Data" }, f.OnUi(() => UIHelper.TheHelper.Arrays.SelectMany(a => a.ArrayVolumes).Select(v => v.ToString()).ToArray()));
            Assert.Equal(new[] { 3 }, Read(c => c.AvailableCachingDevices.Select(d => d.Id).ToArray()));
            Assert.True(Read(c => c.CanEnableCache));
            Assert.False(Read(c => c.ResetCacheDiskToAvailableAction()));
        }

        /// <summary>The cache is made only on a clean solid-state disk, with a volume slot for each volume.</summary>
        [Theory]
        [InlineData("disk 3 61057 ssd data", 19046, false, SdiError.SdiErrorVcmExcessUnformattedSpace)]
        [InlineData("disk 3 953869", 19046, false, SdiError.SdiErrorNone)]
        [InlineData("controller Other 1\nport 1 Port 4\ndisk 4 61057 ssd", 19046, false, SdiError.SdiErrorNone)]
        [InlineData("controller Other 1\nport 1 Port 4\ndisk 4 61057 ssd", 0, true, SdiError.SdiErrorNone)]
        public void U7_CreatingTheCache_IsRefusedForItsReason(string commands, int sizeMB, bool done, SdiError error)
        {
            // Each line is one fixture command, run before the cache is created.
            foreach (string command in commands.Split('\n'))
            {
                f.Run(command);
            }
            // The cases expect the disk their commands add to be 5. The last two cases differ only
            // in size: 19046 MB is refused on the second controller and 0 MB is accepted.
            Assert.Equal(done, Create(5, sizeMB, error));
            // A refused creation leaves no cache disk, reported as -1.
            Assert.Equal(done ? 5 : -1, Read(c => c.Nvcache.CacheDiskId));
        }

        /// <summary>A device is accelerated in a mode by an existing cache; never the cache itself, nor a recovery volume maximized.</summary>
        [Theory]
        [InlineData("", 4, NVCacheMode.Off, false)]
        [InlineData("", 3, NVCacheMode.Enhanced, false)]
        [InlineData("", 5, NVCacheMode.Enhanced, false)]
        [InlineData(Recovery, 7, NVCacheMode.Maximized, false)]
        [InlineData(Recovery, 7, NVCacheMode.Enhanced, true)]
        public void U7_Accelerating_FollowsTheRules(string commands, int device, NVCacheMode mode, bool done)
        {
            // Before any cache exists, accelerating is refused.
            Assert.False(Accelerate(4, NVCacheMode.Enhanced));
            // Empty pieces from an empty command string are skipped.
            foreach (string command in commands.Split('\n').Where(c => c.Length > 0))
            {
                f.Run(command);
            }
            Assert.True(Create(3, 0));
            // Refused cases: the mode Off, the cache disk 3, the id 5, and the recovery volume
            // maximized. The recovery volume is accepted in Enhanced.
            Assert.Equal(done, Accelerate(device, mode));
        }

        private UINvmTable Nvm
        {
            get { return f.OnUi(() => UIHelper.TheHelper.Nvms.Single()); }
        }

        /// <summary>
        /// Sends the change for the NVM cache 0 straight through the fixture, not through a UI
        /// helper, and returns the service's result.
        /// </summary>
        private bool ChangeState(int device, NvmState state)
        {
            BaseAction action = new NvmStateChange { VolumeId = device, NvmId = 0, NewState = state };
            return f.Apply(action);
        }

        [Fact]
        public void U7_NvmAssociate_TheCacheAcceleratesTheChosenDevice()
        {
            // NVM caching is reported only once the fixture adds an NVM cache and the UI has
            // synced.
            Assert.False(f.OnUi(() => UIHelper.TheHelper.CanSupportNvmCaching));
            f.Run("nvm 0");
            f.Sync();
            Assert.True(f.OnUi(() => UIHelper.TheHelper.CanSupportNvmCaching));
            UINvmTable nvm = Nvm;
            // Unlike the solid-state cache, the NVM cache also offers the disk 3, listed after the
            // volume 4.
            Assert.Equal(new[] { 0, 4, 3 }, f.OnUi(() => nvm.AccelerationItems.Select(i => i.Id).ToArray()));
            // Changing the state for device 4 also moves the association there, as the next
            // asserts check.
            Assert.True(ChangeState(4, NvmState.UnPinned));
            // The same table object is read after the change, so these asserts expect it to be
            // updated in place.
            Assert.Equal(4, f.OnUi(() => nvm.Nvm.AssociatedDeviceId));
            Assert.Equal(NvmCachedTableType.Volume, f.OnUi(() => nvm.CachedTableType));
            Assert.Equal(NvmState.UnPinned, f.OnUi(() => nvm.Nvm.State));
        }

        [Fact]
        public void U7_NvmStateChange_PinsAndTakesTheCacheOffline()
        {
            f.Run("nvm 4");
            // With the cache made for device 4, it can be pinned and then taken offline.
            Assert.True(ChangeState(4, NvmState.Pinned));
            UINvmTable nvm = Nvm;
            Assert.Equal(NvmState.Pinned, f.OnUi(() => nvm.Nvm.State));
            Assert.True(ChangeState(4, NvmState.Offline));
            Assert.Equal(NvmState.Offline, f.OnUi(() => nvm.Nvm.State));
        }

        /// <summary>As the page's disassociate does: by the cache when its volume is gone, else by its disk or volume.</summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(4, false)]
        [InlineData(4, true)]
        public void U7_NvmDisassociate_TheCacheAcceleratesNothing(int device, bool missing)
        {
            f.Run("nvm " + device);
            f.Run("nvm-missing 0 " + (missing ? "on" : "off"));
            f.Sync();
            UINvmTable nvm = Nvm;
            // The choice follows the missing volume flag first, then whether the cache's device is
            // a disk or a volume.
            BaseAction action = f.OnUi(() => nvm.Nvm.MissingVolume ? new NvmDisassociate(nvm.Id) :
                                             nvm.CachedTableType == NvmCachedTableType.Disk ? (BaseAction)new DiskDisassociateNvm(nvm.Nvm.AssociatedDeviceId) :
                                             new VolumeDisassociateNvm(nvm.Nvm.AssociatedDeviceId));
            Assert.True(f.Apply(action));
            Assert.Equal(-1, f.OnUi(() => nvm.Nvm.AssociatedDeviceId));
            Assert.False(f.OnUi(() => nvm.Nvm.MissingVolume));
            // The second Apply runs only if the first is refused, so the assert needs both actions
            // refused once nothing is associated.
            Assert.False(f.Apply(new DiskDisassociateNvm(device)) || f.Apply(new VolumeDisassociateNvm(device)));
        }

        /// <summary>A state the console sets, for a device that no other cache accelerates; never a recovery volume pinned.</summary>
        [Theory]
        [InlineData("", 4, NvmState.Offline, false)]
        [InlineData("", 0, NvmState.Partial, false)]
        [InlineData("nvm 4", 4, NvmState.UnPinned, false)]
        [InlineData(Recovery, 7, NvmState.Pinned, false)]
        [InlineData(Recovery, 7, NvmState.UnPinned, true)]
        public void U7_NvmStateChange_FollowsTheRules(string commands, int device, NvmState state, bool done)
        {
            // Every case starts with a cache on device 0. The "nvm 4" case adds a second cache,
            // which already accelerates 4.
            f.Run("nvm 0");
            foreach (string command in commands.Split('\n').Where(c => c.Length > 0))
            {
                f.Run(command);
            }
            // Refused cases: Offline and Partial for these devices, a device that another cache
            // accelerates, and the recovery volume pinned. The recovery volume is accepted
            // unpinned.
            Assert.Equal(done, ChangeState(device, state));
        }
    }
}
