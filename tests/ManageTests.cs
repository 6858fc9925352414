using System.Collections.Generic;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;
using IAStorViewModel;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.PageViewModels;
using Xunit;

namespace Tests
{
    /// <summary>The Manage page (U5): its tree, the item it opens on, and the array and disk actions its details send.</summary>
    [Collection("service")]
    public class ManageTests
    {
        // a RAID 0 array (0) with free space, its volume 4 on disks 1 and 2, disk 3 available, port 4 empty
        private const string Layout = "controller SATA 3\nport 0 Port 0\nport 0 Port 1\nport 0 Port 2\nport 0 Port 3\nport 0 Port 4\n" +
                                      "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\ndisk 3 953869\nvolume Data Raid0 1,2 500000";

        private readonly ServiceFixture f;

        /// <summary>
        /// Each test gets its own instance, so the layout is loaded and synced afresh and no test
        /// sees another's changes to the shared fixture.
        /// </summary>
        public ManageTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(Layout);
            f.Sync();
        }

        private static SystemDataViewModel Storage
        {
            get { return SystemDataViewModel.SystemDataVMInstance; }
        }

        /// <summary>
        /// The kind and id of a tree item: for example, an ArrayDiskViewModel with id 1 gives
        /// "ArrayDisk1".
        /// </summary>
        private static string name(BaseDataViewModel item)
        {
            return item.GetType().Name.Replace("ViewModel", "") + item.Id;
        }

        /// <summary>
        /// Recursive: each item's tree children follow it in parentheses, and items with no
        /// children get no parentheses.
        /// </summary>
        private static string describe(IEnumerable<BaseDataViewModel> items)
        {
            return string.Join(",", items.Select(i => name(i) + (i.TreeChildren.Count > 0 ? "(" + describe(i.TreeChildren) + ")" : "")));
        }

        [Fact]
        public void U5_TheTreeHoldsControllersArraysVolumesPortsAndDisks()
        {
            // Disks 1 and 2 appear under the array as ArrayDisk items, so their ports 1 and 2 show
            // no disk. Disks 0 and 3 stay under their ports, and port 4 is empty.
            Assert.Equal("Controller0(Array0(Volume4,ArrayDisk1,ArrayDisk2),Port0(Disk0),Port1,Port2,Port3(Disk3),Port4)",
                         f.OnUi(() => describe(Storage.Controllers)));
        }

        /// <summary>Status marks a row of UIHelper and changes to Manage: the page opens on that item, matched by kind and id.</summary>
        [Theory]
        [InlineData("array", 0, "Array0")]
        [InlineData("disk", 0, "Disk0")]
        [InlineData("disk", 1, "ArrayDisk1")]
        [InlineData("volume", 4, "Volume4")]
        public void U5_ManageOpensOnTheItemThatStatusMarked(string kind, int id, string expected)
        {
            string[] seen = f.OnUi(() =>
            {
                UIHelper helper = UIHelper.TheHelper;
                // The cast gives the conditional one type, since the three rows differ.
                BaseUITable row = kind == "array" ? helper.GetArray(id) : kind == "volume" ? (BaseUITable)helper.GetVolume(id) : helper.GetDisk(id);
                // Setting IsCurrent is how Status hands an item to Manage; the page is expected to
                // clear the mark once it has opened on it.
                row.IsCurrent = true;
                var page = new MngPageViewModel();
                bool ready = page.InitializeViewModel();
                BaseDataViewModel item = page.SelectedItem;
                // the details' buttons carry the item's row, which the actions take
                object uiRow = item is ArrayViewModel ? ((ArrayViewModel)item).UIRow :
                               item is VolumeViewModel ? (object)((VolumeViewModel)item).UIRow : ((DiskViewModel)item).UIRow;
                return new[] { ready.ToString(), name(item), item.IsSelected.ToString(), row.IsCurrent.ToString(), (uiRow == row).ToString() };
            });
            // The page is ready, opens on and selects the expected item, clears the row's mark,
            // and its buttons carry that same row object.
            Assert.Equal(new[] { "True", expected, "True", "False", "True" }, seen);
        }

        [Fact]
        public void U5_ArrayActionsSetTheWriteCacheAddAVolumeAndAddADisk()
        {
            ArrayViewModel array = f.OnUi(() => Storage.Arrays.Single());
            UIArrayTable row = f.OnUi(() => array.UIRow);
            Assert.True(f.Apply(new ArrayEnableWriteCache(row.Array.Id)));
            Assert.True(f.OnUi(() => array.ArrayModel.WriteCacheEnabled));
            Assert.True(f.Apply(new ArrayDisableWriteCache(row.Array.Id)));
            Assert.False(f.OnUi(() => array.ArrayModel.WriteCacheEnabled));

            // CreateAnotherVolume: a volume in the array's free space
            Assert.True(f.Apply(new VolumeCreate { Name = "More", RaidType = RaidType.Raid0, ArrayId = row.Id }));
            // The new volume is filled into the array's free space, which leaves no free space
            // behind.
            Assert.Equal(new[] { "Data", "More" }, f.OnUi(() => array.ArrayVolumes.Select(v => v.Volume.VolumeName).ToArray()));
            Assert.Equal(0, f.OnUi(() => array.ArrayModel.FreeSize));

            // AddDisk: disk 3 joins, and both volumes migrate onto it with progress, then are larger
            Assert.True(f.Apply(new ArrayAddDisk { ArrayId = row.Id, DiskIds = new[] { 3 } }));
            Assert.Equal(new[] { 1, 2, 3 }, f.OnUi(() => array.ArrayDisks.Select(d => d.Id).ToArray()));
            // Generalization is the state a volume is in while it migrates onto the added disk.
            Assert.All(f.OnUi(() => array.ArrayVolumes.Select(v => v.Volume).ToList()), v => Assert.Equal(VolumeState.Generalization, v.State));
            f.Model.Tick();
            f.Sync();
            // After one tick the test expects 10 percent, so the nine further ticks below finish
            // the migration.
            Assert.Equal(10, f.OnUi(() => array.ArrayVolumes[0].Volume.PercentComplete));
            for (int i = 0; i < 9; i++)
            {
                f.Model.Tick();
            }
            f.Sync();
            Assert.Equal(VolumeState.Normal, f.OnUi(() => array.ArrayVolumes[0].Volume.State));
            // Worked through grown for RAID 0, which has no parity: 500000 × (3 − 0) / (2 − 0) =
            // 750000.
            Assert.Equal(750000, f.OnUi(() => array.ArrayVolumes[0].Volume.SizeMB));
        }

        [Fact]
        public void U5_DiskActionsMarkASpareResetItAndLocateIt()
        {
            DiskViewModel disk = f.OnUi(() => Storage.GetDisk(3));
            UIDiskTable row = f.OnUi(() => disk.UIRow);
            Assert.True(f.Apply(new DiskMarkAsSpare(row.Disk.Id)));
            Assert.Equal(DiskUsage.Spare, f.OnUi(() => disk.Disk.Usage));
            // Disk 3 is in no array, so resetting it is not refused, and the spare becomes
            // available again.
            Assert.True(f.Apply(new DiskReset(row.Disk.Id)));
            Assert.Equal(DiskUsage.Available, f.OnUi(() => disk.Disk.Usage));

            // ActivatePort: the disk's port locates for ten ticks
            Assert.True(f.Apply(new PortLocate(row.Port.Port.Id)));
            Assert.True(f.OnUi(() => disk.Port.Port.Locating));
            // The countdown starts at 10, so nine ticks leave 1 and the port is still locating.
            // The tenth tick takes it to 0, which removes the port and clears Locating.
            for (int i = 0; i < 9; i++)
            {
                f.Model.Tick();
            }
            f.Sync();
            Assert.True(f.OnUi(() => disk.Port.Port.Locating));
            f.Model.Tick();
            f.Sync();
            Assert.False(f.OnUi(() => disk.Port.Port.Locating));
        }

        [Theory]
        [InlineData("", "add 1")]                                       // a member of an array
        [InlineData("", "add 0")]                                       // the system disk
        [InlineData("controller NVMe 1;port 1 Port 5;disk 5 953869", "add 5")] // a disk on another controller
        [InlineData("disk 4 1000", "add 5")]                            // a disk smaller than the members
        [InlineData("migrate 4", "add 3")]                              // a volume that is busy
        [InlineData("delete-volume 4;volume Mirror Raid1 1,2", "add 3")] // a RAID 1 array
        [InlineData("", "spare 0")]                                     // the system disk
        [InlineData("", "spare 1")]                                     // a member of an array
        [InlineData("", "locate 4")]                                    // a port with no disk
        public void U5_TheStandInRefusesWhatTheSystemCannotDo(string setup, string action)
        {
            // InlineData gives a single string, so setup commands are joined by ';'. An empty
            // setup yields no commands because empty entries are dropped.
            foreach (string command in setup.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                f.Run(command);
            }
            f.Sync();
            string[] words = action.Split(' ');
            int id = int.Parse(words[1]);
            // Array 0 is the only array the layout creates, so every add targets it.
            BaseAction sent = words[0] == "add" ? new ArrayAddDisk { ArrayId = 0, DiskIds = new[] { id } } :
                              words[0] == "spare" ? (BaseAction)new DiskMarkAsSpare(id) : new PortLocate(id);
            Assert.False(f.Apply(sent));
        }
    }
}
