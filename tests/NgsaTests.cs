/*
 * Checks the pinning page view model that SystemDataViewModel exposes, and the folder browsing of
 * pinned files. The first test changes the fixture's pinning with commands, syncs the tray, and
 * reads the statistics, the pinned items and the menu flag on the UI thread. The second builds an
 * OptanePinningFileViewModel alone and feeds it PinnedFileTable lists made by files.
 */
using System.Collections.Generic;
using System.Linq;
using IAStorUtil;
using IAStorViewModel;
using IAStorViewModel.PageViewModels.Ngsa;
using IAStorViewModel.Pinning;
using Xunit;

namespace Tests
{
    /// <summary>The pinning page (U6): its menu entry, the cache's statistics and the pinned files by folder.</summary>
    [Collection("service")]
    public class NgsaTests
    {
        private readonly ServiceFixture f;

        public NgsaTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(ServiceFixture.Protected);
            f.Sync();
        }

        [Fact]
        public void U6_ThePageShowsTheCacheAndItsMenuEntryFollowsTheSystemsSupport()
        {
            // as MainWindow builds the page: the view model is there, its entry hidden without support
            SystemDataViewModel system = f.OnUi(() => SystemDataViewModel.SystemDataVMInstance);
            NgsaPageViewModel ngsa = f.OnUi(() => system.Ngsa);
            Assert.NotNull(ngsa);
            // The Protected system sets no pinning, so the entry starts hidden.
            Assert.False(f.OnUi(() => system.ShowNgsaOptionInMenu));
            var menu = new List<bool>();
            system.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "ShowNgsaOptionInMenu")
                {
                    menu.Add(system.ShowNgsaOptionInMenu);
                }
            };

            f.Run("pinning 16384 3072 5120");
            f.Run(@"pin 1200 C:\Games\Adventure\data.pak");
            f.Run(@"pin 40 C:\Users\User\report.docx");
            f.Sync();
            CacheDataStatisticsModel stats = f.OnUi(() => ngsa.Statistics);
            Assert.True(stats.CacheDataValid);
            // Worked numbers: 16384 total, 3072 system files, 1200 + 40 = 1240 hard pinned, 5120
            // top accessed, and 16384 - 3072 - 5120 - 1240 = 6952 unallocated.
            Assert.Equal(new long[] { 3072, 1240, 5120, 16384 - 3072 - 5120 - 1240 },
                         new[] { stats.SystemFileSizeMB, stats.HardPinnedSizeMB, stats.TopAccessedMB, stats.UnallocatedMB });
            // Both pinned paths start with C:, so the top level holds that one item.
            Assert.Equal(new[] { "C:" }, f.OnUi(() => ngsa.PinningFiles.PinItems.Select(i => i.Name).ToArray()));

            // a cache switched off keeps its entry, but its statistics no longer hold
            f.Run("pinning 16384 3072 5120 disabled");
            f.Sync();
            Assert.False(f.OnUi(() => ngsa.Statistics.CacheDataValid));
            f.Run("pinning off");
            f.Sync();
            // The disabled cache raised no menu change; only switching pinning on gave true and
            // switching it off gave false.
            Assert.Equal(new[] { true, false }, f.OnUi(() => menu.ToArray()));
            // The page's view model survives support going away; the same instance is kept.
            Assert.Same(ngsa, f.OnUi(() => system.Ngsa));
            Assert.Empty(f.OnUi(() => ngsa.PinningFiles.PinItems));
        }

        [Fact]
        public void PinnedFilesAreBrowsedByFolderAndAFolderLeftEmptyGivesWay()
        {
            // Used alone, this view model needs neither the fixture nor the UI thread.
            var view = new OptanePinningFileViewModel();
            view.Update(files(@"C:\Games\Adventure\data.pak", @"C:\Games\Adventure\game.exe", @"C:\Games\setup.exe", @"C:\Users\report.docx"));
            view.EnterFolder(view.PinItems.Single());
            Assert.Equal(new[] { "..", "Games", "Users" }, names(view));
            PinItemViewModel games = view.PinItems[1];
            Assert.True(games.IsFolder);
            // files gives sizes 10, 11, 12 and 13 in order; Games holds the first three, so 10 +
            // 11 + 12 = 33.
            Assert.Equal(33, games.SizeMB);

            view.EnterFolder(games);
            Assert.Equal(@"C:\Games", view.CurrentFolder);
            Assert.Equal(new[] { "..", "Adventure", "setup.exe" }, names(view));
            // Entering a file, setup.exe here, leaves the current folder unchanged.
            view.EnterFolder(view.PinItems[2]);
            Assert.Equal(@"C:\Games", view.CurrentFolder);
            view.EnterFolder(view.PinItems[1]);
            Assert.Equal(new[] { "..", "data.pak", "game.exe" }, names(view));

            // the folder's files are unpinned: the view goes up to the nearest folder that still has some
            view.Update(files(@"C:\Users\report.docx"));
            // Adventure and Games hold no files any more, so the view climbs to C:, the nearest
            // folder that still has one.
            Assert.Equal("C:", view.CurrentFolder);
            Assert.Equal(new[] { "..", "Users" }, names(view));
            view.EnterFolder(view.PinItems[0]);
            // Going up from C: reaches the top, whose folder name is empty and which lists the
            // drives.
            Assert.Equal("", view.CurrentFolder);
            Assert.Equal(new[] { "C:" }, names(view));
        }

        private static IEnumerable<PinnedFileTable> files(params string[] paths)
        {
            // Sizes are the index plus 10, so each file's size differs and folder sums can be
            // checked.
            return paths.Select((p, i) => new PinnedFileTable { Path = p, SizeMB = i + 10 });
        }

        private static string[] names(OptanePinningFileViewModel view)
        {
            return view.PinItems.Select(i => i.Name).ToArray();
        }
    }
}
