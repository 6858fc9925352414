using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IAStorViewModel;
using IAStorViewModel.DataViewModels;
using IAStorViewModel.PageViewModels;
using Xunit;

namespace Tests
{
    /// <summary>The server's Home page (U10): the item chosen marks those related to it, which its views lay out and scroll to.</summary>
    [Collection("service")]
    public class HomeTests
    {
        // volume 6 (Data) on disks 1 and 2, 7 (Scratch) on disks 3 and 4, disks 0 and 5 in no array
        private const string Server = "controller SATA 4\nport 0 P0\nport 0 P1\nport 0 P2\nport 0 P3\nport 0 P4\nport 0 P5\n" +
                                      "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\ndisk 3 953869\ndisk 4 953869\ndisk 5 953869\n" +
                                      "volume Data Raid1 1,2\nvolume Scratch Raid0 3,4\nserver on";

        private readonly ServiceFixture f;

        public HomeTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(Server);
            f.Sync();
        }

        private static SystemDataViewModel Storage
        {
            get { return SystemDataViewModel.SystemDataVMInstance; }
        }

        /// <summary>The related volumes by name, then the related disks by id, in the order the views show them.</summary>
        private static string related()
        {
            return string.Join(",", Storage.Arrays.SelectMany(a => a.ArrayVolumes).Where(v => v.IsRelated).Select(v => v.Volume.VolumeName)
                .Concat(Storage.Controllers.SelectMany(c => c.Disks).Where(d => d.IsRelated).Select(d => d.Id.ToString(CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void U10_ChoosingAVolumeMarksTheDisksItSitsOnForTheViewsToLayOut()
        {
            f.OnUi(() =>
            {
                // the disks' view: the arrays' disks first, then the others
                Assert.Equal(new[] { 1, 2, 3, 4, 0, 5 }, Storage.Controllers.Single().Disks.Select(d => d.Id));
                var home = new HomePageViewModel();
                VolumeViewModel data = Storage.Arrays.SelectMany(a => a.ArrayVolumes).Single(v => v.Volume.VolumeName == "Data");
                var told = new List<string>();
                Storage.GetDisk(1).PropertyChanged += (s, e) => told.Add(e.PropertyName + "=" + (e.PropertyName == "IsRelated" ? Storage.GetDisk(1).IsRelated : Storage.GetDisk(1).AllRelatedItemsHaveBeenSet));

                home.ChooseItem(data);
                Assert.Equal("1,2", related());
                Assert.True(data.IsCurrent);
                // the views drop their last layout, and lay out again once the marks are set
                Assert.Equal(new[] { "AllRelatedItemsHaveBeenSet=False", "IsRelated=True", "AllRelatedItemsHaveBeenSet=True" }, told);

                // a disk of an array marks the volumes on it; a disk in no array marks nothing
                home.ChooseItem(Storage.GetDisk(3));
                Assert.Equal("Scratch", related());
                Assert.False(data.IsCurrent);
                home.ChooseItem(Storage.GetDisk(5));
                Assert.Equal("", related());
                home.ChooseItem(data);
                return 0;
            });

            // the marks follow the system: the disk the volume is rebuilt onto is related too
            f.Run("fail-disk 2");
            f.Run("rebuild 6 5");
            f.Sync();
            Assert.Equal("1,5", f.OnUi(related));
            // a chosen volume that is gone leaves nothing chosen
            f.Run("delete-volume 6");
            f.Sync();
            Assert.Equal("", f.OnUi(related));
        }
    }
}
