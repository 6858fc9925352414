/*
 * Exercises volume creation from the Status page's proposal and from the Create wizard against the
 * shared fixture's StorageModel, then reads the model's snapshot to see what was actually
 * recorded. Each test instance reloads a five-disk SATA system and pushes the tray's last snapshot
 * into SystemDataViewModel through refresh, so the view models start from that system. Every
 * view-model call goes through ui, which runs it on the fixture's UI thread and rethrows any
 * failure on the test thread. The last two theories build their own StorageModel and never touch
 * the fixture or the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;
using IAStorViewModel;
using IAStorViewModel.CreateVolume;
using IAStorViewModel.DialogViewModels;
using StorageService;
using Xunit;

namespace Tests
{
    /// <summary>Volume creation (U4): the Status page's simple create and the Create wizard, against the stand-in.</summary>
    [Collection("service")]
    public class CreateTests
    {
        // disk 0 is the system disk, disk 1 holds data, disk 4 is as small as the system disk
        private const string Disks = "controller SATA 3\nport 0 P0\nport 0 P1\nport 0 P2\nport 0 P3\nport 0 P4\n" +
                                     "disk 0 476940 system\ndisk 1 953869 data\ndisk 2 953869\ndisk 3 953869\ndisk 4 476940";

        private readonly ServiceFixture f;

        /// <summary>
        /// xUnit makes a new instance for each test, so this constructor runs before every test:
        /// Load resets the model before replaying Disks, and volumes made by an earlier test do not
        /// carry over.
        /// </summary>
        public CreateTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(Disks);
            refresh();
        }

        /// <summary>The view models follow the service's last snapshot (the tests' dispatcher does not run queued work).</summary>
        private void refresh()
        {
            // Sync must come first: it returns only after the tray has handled every snapshot sent
            // so far, so the DataModel copied below is not older than the commands just run.
            f.Sync();
            ui(() =>
            {
                SystemDataViewModel.SystemDataVMInstance.Update(ServiceConnection.DataModel);
                // The value is discarded; ui only accepts a Func, so work with no result returns
                // 0.
                return 0;
            });
        }

        /// <summary>Runs on the UI thread, where the view models live; what it throws is thrown here.</summary>
        private T ui<T>(Func<T> work)
        {
            // The exception is caught inside the delegate, so OnUi never sees a failure and the
            // error is rethrown below as an InvalidOperationException whose inner exception is the
            // original.
            Exception error = null;
            T result = f.OnUi(() =>
            {
                try
                {
                    return work();
                }
                catch (Exception ex)
                {
                    error = ex;
                    return default(T);
                }
            });
            if (error != null)
            {
                throw new InvalidOperationException("on the UI thread", error);
            }
            return result;
        }

        private static void check(CreateVolumeDataViewModel data, string level)
        {
            // First throws when no level's Text matches exactly, so a misspelt label such as
            // "RAID5" fails the test here.
            data.RaidLevels.First(c => c.Text == level).IsChecked = true;
        }

        private static void checkDisk(CreateVolumeDataViewModel data, int id)
        {
            // Disk choices are found through their AssociatedObject's Id; First throws if that
            // disk is not offered.
            data.Disks.First(c => ((IAStorViewModel.DataViewModels.DiskViewModel)c.AssociatedObject).Id == id).IsChecked = true;
        }

        /// <summary>
        /// Raid1 is expected to propose disks 2 and 3, and Recovery the system disk 0 with disk 4,
        /// whose 476940 MB matches it; the Recovery volume then reports Generalization rather than
        /// Normal.
        /// </summary>
        [Theory]
        [InlineData(RaidType.Raid1, new[] { 2, 3 }, VolumeState.Normal)]
        [InlineData(RaidType.Recovery, new[] { 0, 4 }, VolumeState.Generalization)]
        public void U4_SimpleCreateMakesTheProposedVolume(RaidType type, int[] disks, VolumeState state)
        {
            var proposal = ui(() => new ProposedNewArrayViewModel(type));
            Assert.Equal(disks, proposal.Disks.Select(d => d.Id).ToArray());
            Assert.True(ui(() => proposal.Create()));
            ui(() =>
            {
                proposal.Dispose();
                return 0;
            });
            // Once the proposal is disposed, no disk it used may still carry the create page's
            // mark.
            Assert.All(proposal.Disks, d => Assert.False(d.CreatePageContext));

            SystemData data = f.Model.Snapshot();
            VolumeTable volume = data.Volumes.Single();
            Assert.Equal(type, data.GetRaidLevelById(volume.RaidLevelId).RaidLevel);
            Assert.Equal(state, volume.State);
            // The disks of the new volume's array must match the proposal, in the same order.
            Assert.Equal(disks, data.Disks.Where(d => d.ArrayId == volume.ArrayId).Select(d => d.Id).ToArray());
        }

        [Fact]
        public void U4_TheWizardChecksEachStepAndCreatesTheVolume()
        {
            var wizard = ui(() => new CreateWizardViewModel());
            CreateVolumeDataViewModel data = wizard.CreateVolumeData;
            string told = null;
            wizard.PropertyChanged += (s, e) => told = e.PropertyName;
            // The expected steps trace as: initialized true, Raid5 configurable true, two disks
            // fit false, confirmable false, three disks at 50% confirmable true, data loss true,
            // creatable false, creatable after the yes true.
            bool[] steps = ui(() =>
            {
                var seen = new List<bool> { wizard.InitializeViewModel() };
                check(data, "Raid5");
                seen.Add(data.CanConfigure);
                checkDisk(data, 1);
                checkDisk(data, 2);
                // two disks do not make RAID 5
                seen.Add(data.DiskCountFits);
                seen.Add(data.CanConfirm);
                checkDisk(data, 3);
                data.Percentage = 50;
                seen.Add(data.CanConfirm);
                // disk 1's data is lost: the create waits for the user's yes
                seen.Add(data.DeletesData);
                seen.Add(data.CanCreate);
                data.DataLossConfirmed = true;
                seen.Add(data.CanCreate);
                // the Create button's click closes the wizard, whose closing clears the marks, before its command runs
                data.ProposedArray.ClearMarks();
                wizard.CreateCommand.Execute(null);
                return seen.ToArray();
            });
            Assert.Equal(new[] { true, true, false, false, true, true, false, true }, steps);
            // Three 953869 MB disks in RAID 5 give two disks' worth, 1907738 MB; at 50% the volume
            // made is 953869 MB, checked below.
            Assert.Equal(953869L * 2, data.CapacityMB);
            // told keeps only the last property raised, so VolumeCreated must be the final notice
            // from the create.
            Assert.Equal("VolumeCreated", told);
            Assert.True(wizard.VolumeCreated);

            SystemData system = f.Model.Snapshot();
            VolumeTable volume = system.Volumes.Single();
            Assert.Equal(VolumeState.BgInit, volume.State);
            Assert.Equal(953869L, volume.SizeMB);
            Assert.Equal(new[] { 1, 2, 3 }, system.Disks.Where(d => d.ArrayId == volume.ArrayId).Select(d => d.Id).ToArray());
            Assert.False(system.GetDiskById(1).HasData);
            // One Tick advances the background initialization from its start to 10%.
            f.Model.Tick();
            Assert.Equal(10, f.Model.Snapshot().Volumes.Single().PercentComplete);
        }

        [Fact]
        public void TheWizardPutsAVolumeIntoAnArraysFreeSpace()
        {
            // The Raid1 array on disks 2 and 3 holds a 400000 MB volume, leaving 953869 - 400000 =
            // 553869 MB free on it.
            f.Run("volume Data Raid1 2,3 400000");
            refresh();
            var wizard = ui(() => new CreateWizardViewModel());
            CreateVolumeDataViewModel data = wizard.CreateVolumeData;
            bool[] steps = ui(() =>
            {
                check(data, "Raid0");
                checkDisk(data, 1);
                // one disk of the array takes the whole array, in place of the disk in no array
                checkDisk(data, 2);
                data.VolumeName = "Data";
                // taken is read while the name is "Data", which the existing volume already has.
                bool taken = data.CanCreate;
                data.VolumeName = "Fast";
                var seen = new[] { data.IsMatrix, data.DeletesData, taken, data.CanCreate };
                wizard.CreateCommand.Execute(null);
                return seen;
            });
            // the name of a volume that exists is refused
            Assert.Equal(new[] { true, false, false, true }, steps);
            // Checking disk 2 replaced disk 1 with both disks of the array, so the proposal is
            // disks 2 and 3.
            Assert.Equal(new[] { 2, 3 }, data.ProposedArray.Disks.Select(d => d.Id).ToArray());
            Assert.Equal(553869L, data.CapacityMB);
            // The new volume fills the array's free space, leaving none.
            Assert.Equal(0L, data.ProposedArray.ArrayModel.FreeSize);
            Assert.True(wizard.VolumeCreated);
            SystemData system = f.Model.Snapshot();
            Assert.Equal(new[] { "Data", "Fast" }, system.Volumes.Select(v => v.VolumeName).ToArray());
            Assert.Equal(0L, system.Arrays.Single().FreeSize);
        }

        [Fact]
        public void ARefusedCreateIsReported()
        {
            var wizard = ui(() => new CreateWizardViewModel());
            CreateVolumeDataViewModel data = wizard.CreateVolumeData;
            ui(() =>
            {
                check(data, "Raid1");
                checkDisk(data, 2);
                checkDisk(data, 3);
                return 0;
            });
            // the disks are taken while the wizard is open
            f.Run("volume Other Raid1 2,3");
            ui(() =>
            {
                wizard.CreateCommand.Execute(null);
                return 0;
            });
            Assert.False(wizard.VolumeCreated);
            // Only the volume made by the command exists; the wizard added nothing.
            Assert.Single(f.Model.Snapshot().Volumes);
        }

        /// <summary>
        /// Rows: a system disk with an equal disk allows Recovery; a smaller second disk (500
        /// against 1000) does not; no system disk does not; disks already used by a volume do not.
        /// </summary>
        [Theory]
        [InlineData("disk 0 1000 system\ndisk 0 1000", true)]
        [InlineData("disk 0 1000 system\ndisk 0 500", false)]
        [InlineData("disk 0 1000\ndisk 0 1000", false)]
        [InlineData("disk 0 1000 system\ndisk 0 1000\ndisk 0 1000\nvolume V Raid1 0,1", false)]
        public void ARecoveryVolumeNeedsTheSystemDiskAndOneAsLarge(string disks, bool expected)
        {
            var m = new StorageModel();
            foreach (string line in ("controller SATA 2\nport 0 P0\n" + disks).Split('\n'))
            {
                // Each setup line must answer "ok", so a mistyped command fails here instead of
                // skewing the result.
                Assert.StartsWith("ok", m.Execute(line));
            }
            Assert.Equal(expected, DataHelper.CanSimpleCreateVolumeOfType(m.Snapshot(), RaidType.Recovery));
        }

        /// <summary>
        /// Rows pass -1 where no disk's data is kept or no array is named, and null disks when the
        /// volume goes into the free space of array 0.
        /// </summary>
        [Theory]
        [InlineData(RaidType.Raid1, new[] { 1, 2 }, -1, -1, true)]
        [InlineData(RaidType.Raid1, new[] { 1, 2, 3 }, -1, -1, false)]
        [InlineData(RaidType.Recovery, new[] { 0, 1 }, -1, -1, false)]
        [InlineData(RaidType.Recovery, new[] { 0, 1 }, 0, -1, true)]
        [InlineData(RaidType.Raid0, new[] { 0, 1 }, -1, -1, false)]
        [InlineData(RaidType.Raid0, new[] { 1, 3 }, 1, -1, false)]
        [InlineData(RaidType.Raid0, new[] { 1, 4 }, -1, -1, false)]
        [InlineData(RaidType.Raid1, null, -1, 0, true)]
        [InlineData(RaidType.Raid5, null, -1, 0, false)]
        [InlineData(RaidType.Recovery, null, -1, 0, false)]
        public void TheStandInRefusesWhatTheLevelCannotTake(RaidType type, int[] disks, int keep, int array, bool expected)
        {
            // disk 4 is on another controller; array 0 (disks 5 and 6) has free space
            var m = new StorageModel();
            foreach (string line in ("controller A 4\ncontroller B 4\nport 0 P0\nport 0 P1\nport 0 P2\nport 0 P3\nport 1 Q0\nport 0 P5\nport 0 P6\n" +
                                     "disk 0 1000 system\ndisk 1 2000\ndisk 2 2000\ndisk 3 500\ndisk 4 2000\ndisk 5 2000\ndisk 6 2000\n" +
                                     "volume V Raid1 5,6 500").Split('\n'))
            {
                Assert.StartsWith("ok", m.Execute(line));
            }
            var action = new VolumeCreate { Name = "New", RaidType = type, DiskIds = disks, KeepDataDiskId = keep, ArrayId = array };
            // Apply returns whether the model accepted the action; the expected value is that
            // answer.
            Assert.Equal(expected, m.Apply(action));
        }
    }
}
