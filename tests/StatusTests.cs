/*
 * Tests the Status page's model and its disk and volume actions. Each test starts from the system
 * text below, changes it with fixture commands or applied actions, and reads disks and volumes
 * back on the UI thread through the volume and disk helpers. tick advances running operations so
 * that progress can be checked. The Refused theory checks that each impossible action is rejected
 * and leaves the model's 'show' output untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.StorageAction;
using Xunit;

namespace Tests
{
    /// <summary>The Status page (U3): its graphic and its disk and volume actions, through UIHelper to the stand-in.</summary>
    [Collection("service")]
    public class StatusTests
    {
        // disks 0 (system), 1, 2 make volume 3 (Data, RAID 1); disks 4 (master), 5 (recovery) make
        // volume 6 (Backup, a recovery volume); disk 7 is in no array
        private const string System = "controller SATA 4\nport 0 P0\nport 0 P1\nport 0 P2\nport 0 P3\nport 0 P4\nport 0 P5\nport 0 P6\n" +
                                      "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\nvolume Data Raid1 1,2\n" +
                                      "disk 3 953869\ndisk 4 953869\nvolume Backup Recovery 4,5\ndisk 5 953869";

        private readonly ServiceFixture f;

        /// <summary>
        /// Each test gets a fresh copy of the seven-port system, so the ids in the field comment
        /// hold at the start of every test.
        /// </summary>
        public StatusTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(System);
            f.Sync();
        }

        /// <summary>
        /// The helper hands back its own row object, so repeated calls can be compared by
        /// reference.
        /// </summary>
        private UIVolumeTable volume(int id)
        {
            return f.OnUi(() => UIHelper.TheHelper.GetVolume(id));
        }

        private DiskTable disk(int id)
        {
            // Returns the underlying DiskTable rather than the helper's row.
            return f.OnUi(() => UIHelper.TheHelper.GetDisk(id).Disk);
        }

        /// <summary>Moves running operations by a number of steps of 10%.</summary>
        private void tick(int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Each Tick advances every running operation by one step, so three ticks read as
                // 30 percent.
                f.Model.Tick();
            }
            // One sync after all the steps is enough before reading progress.
            f.Sync();
        }

        [Fact]
        public void U3_TheGraphicShowsArraysWithTheirVolumesAndDisksThenTheDisksInNoArray()
        {
            // Items lists the two arrays first and then the disks in no array, which are disk 0
            // and disk 7.
            UIHelper helper = f.OnUi(() => UIHelper.TheHelper);
            Assert.Equal(new[] { "Array_0000", "Array_0001", "Disk 465 GB", "Disk 931 GB" },
                         f.OnUi(() => helper.Items.Select(i => i is UIArrayTable ? ((UIArrayTable)i).Array.Name : ((UIDiskTable)i).Disk.Model).ToArray()));
            UIArrayTable data = f.OnUi(() => helper.Arrays[0]);
            Assert.Equal(new[] { 1, 2 }, f.OnUi(() => data.ArrayDisks.Select(d => d.Id).ToArray()));
            // Only volume 6 comes back as the recovery subtype. Data stays a plain volume row.
            Assert.IsNotType<UIRecoveryVolumeTable>(volume(3));
            Assert.IsType<UIRecoveryVolumeTable>(volume(6));

            // the row clicked is marked for Manage and stays the same row as the system changes
            UIVolumeTable clicked = volume(3);
            clicked.IsCurrent = true;
            // Adding a disk on port 6 adds one loose disk, taking Items from four to five.
            f.Run("disk 6 953869");
            f.Sync();
            // Assert.Same proves that the helper updates its rows in place instead of rebuilding
            // them.
            Assert.Same(clicked, volume(3));
            Assert.True(clicked.IsCurrent);
            Assert.Equal(5, f.OnUi(() => helper.Items.Count));
        }

        [Fact]
        public void U3_UnlockTakesTheDisksPassword()
        {
            // Disk 7 is locked with a different password, so the test can show that unlocking disk
            // 1 leaves disk 7 locked.
            f.Run("lock 1 secret");
            f.Run("lock 7 other");
            f.Sync();
            Assert.Equal(VolumeState.Locked, volume(3).Volume.State);
            // A wrong password is refused and changes nothing.
            Assert.False(f.Apply(new DiskUnlock { DiskId = 1, Password = "other" }));
            Assert.True(f.Apply(new DiskUnlock { DiskId = 1, Password = "secret" }));
            Assert.Equal(DiskState.Normal, disk(1).State);
            Assert.Equal(VolumeState.Normal, volume(3).Volume.State);
            Assert.Equal(DiskState.Locked, disk(7).State);
        }

        [Fact]
        public void U3_ResetSmartClearsTheWarning()
        {
            // A SMART event on a disk outside any array is enough to raise the whole system's
            // status to Warning.
            f.Run("smart 7");
            f.Sync();
            Assert.Equal(StorageStatus.Warning, f.OnUi(() => UIHelper.TheHelper.SysData.Status));
            Assert.True(f.Apply(new DiskResetSmart(7)));
            Assert.False(disk(7).SmartEvent);
            Assert.Equal(StorageStatus.Normal, f.OnUi(() => UIHelper.TheHelper.SysData.Status));
        }

        [Fact]
        public void U3_ResetDisksThenVolumeToNormal()
        {
            f.Run("fail-disk 1");
            f.Run("fail-disk 2");
            f.Sync();
            Assert.Equal(VolumeState.Failed, volume(3).Volume.State);
            Assert.True(f.Apply(new DiskMarkAsNormal(1)));
            // The volume reset is refused while disk 2 is still failed. Even after both disks are
            // back, the volume stays Failed until its own reset.
            Assert.False(f.Apply(new VolumeMarkAsNormal(3)));
            Assert.True(f.Apply(new DiskMarkAsNormal(2)));
            Assert.Equal(VolumeState.Failed, volume(3).Volume.State);
            Assert.True(f.Apply(new VolumeMarkAsNormal(3)));
            Assert.Equal(VolumeState.Normal, volume(3).Volume.State);

            // a degraded volume rebuilds onto its disk once the disk is back
            f.Run("fail-disk 2");
            Assert.True(f.Apply(new DiskMarkAsNormal(2)));
            Assert.Equal(VolumeState.Rebuilding, volume(3).Volume.State);
        }

        [Fact]
        public void U3_ClearAndResetMakesAFailedDiskAvailable()
        {
            f.Run("fail-disk 2");
            // Clearing a failed disk takes it out of its array, leaving Data with disk 1 only.
            Assert.True(f.Apply(new DiskReset(2)));
            Assert.Equal(DiskUsage.Available, disk(2).Usage);
            Assert.Equal(DiskState.Normal, disk(2).State);
            Assert.Equal(new[] { 1 }, f.OnUi(() => UIHelper.TheHelper.Arrays[0].ArrayDisks.Select(d => d.Id).ToArray()));
        }

        [Fact]
        public void U3_RebuildRunsToNormalWithProgress()
        {
            f.Run("fail-disk 2");
            // Rebuilding onto loose disk 7 puts it in the array in place of disk 2.
            Assert.True(f.Apply(new VolumeRebuild { VolumeId = 3, DiskId = 7 }));
            Assert.Equal(new[] { 1, 7 }, f.OnUi(() => volume(3).ParentArray.ArrayDisks.Select(d => d.Id).ToArray()));
            // Three ticks give 30 percent. Seven more reach 100 percent, and the volume then
            // returns to Normal.
            tick(3);
            Assert.Equal(30, volume(3).Volume.PercentComplete);
            Assert.Equal(VolumeState.Rebuilding, volume(3).Volume.State);
            Assert.True(f.OnUi(() => UIHelper.TheHelper.SysData.IsBusy()));
            tick(7);
            Assert.Equal(VolumeState.Normal, volume(3).Volume.State);
        }

        [Fact]
        public void U3_CancelStopsAVerify()
        {
            f.Run("verify 3");
            tick(2);
            // Cancelling keeps the progress reached, 20 percent after two ticks, and returns the
            // volume to Normal.
            Assert.True(f.Apply(new VolumeCancelOperation(3)));
            Assert.Equal(VolumeState.Normal, volume(3).Volume.State);
            Assert.Equal(20, volume(3).Volume.PercentComplete);
        }

        [Fact]
        public void U3_RecoveryVolumeFilesUpdateAndReverseSync()
        {
            // While the partner is mounted, a sync is refused. Toggling the partner a second time
            // unmounts it again.
            Assert.True(f.Apply(new VolumeIrrtToggleMountPartner(6)));
            Assert.True(volume(6).Volume.MountPartner);
            Assert.False(f.Apply(new VolumeSync(6)));
            Assert.True(f.Apply(new VolumeIrrtToggleMountPartner(6)));
            Assert.False(volume(6).Volume.MountPartner);

            // A sync shows as Rebuilding until it is cancelled or runs out.
            Assert.True(f.Apply(new VolumeSync(6)));
            Assert.Equal(VolumeState.Rebuilding, volume(6).Volume.State);
            Assert.True(f.Apply(new VolumeCancelOperation(6)));
            Assert.Equal(VolumeState.Normal, volume(6).Volume.State);

            // The reverse sync runs to Normal after ten ticks of 10 percent.
            Assert.True(f.Apply(new VolumeReverseSync(6)));
            tick(10);
            Assert.Equal(VolumeState.Normal, volume(6).Volume.State);
        }

        /// <summary>
        /// Each row pairs setup commands, separated by newlines, with an action the service must
        /// refuse in that state. c only packs the pair into the object array MemberData expects.
        /// </summary>
        public static IEnumerable<object[]> Refused()
        {
            Func<string, BaseAction, object[]> c = (setup, action) => new object[] { setup, action };
            yield return c("", new DiskUnlock { DiskId = 7, Password = "" });
            yield return c("", new DiskResetSmart(7));
            yield return c("", new DiskMarkAsNormal(1));
            yield return c("fail-disk 7", new DiskMarkAsNormal(7));
            yield return c("", new DiskReset(1));
            yield return c("", new VolumeMarkAsNormal(3));
            yield return c("", new VolumeRebuild { VolumeId = 3, DiskId = 7 });
            yield return c("fail-disk 2", new VolumeRebuild { VolumeId = 3, DiskId = 0 });
            yield return c("fail-disk 2\ndisk 6 1000", new VolumeRebuild { VolumeId = 3, DiskId = 8 });
            yield return c("fail-disk 2\nrebuild 3 7", new VolumeCancelOperation(3));
            yield return c("init 3", new VolumeCancelOperation(3));
            yield return c("", new VolumeSync(3));
            yield return c("", new VolumeIrrtToggleMountPartner(3));
            yield return c("state 6 Rebuilding", new VolumeIrrtToggleMountPartner(6));
            yield return c("fail-disk 5", new VolumeReverseSync(6));
        }

        [Theory]
        [MemberData(nameof(Refused))]
        public void U3_TheServiceRefusesWhatCannotBeDone(string setup, BaseAction action)
        {
            // Empty entries are dropped, so a row with an empty setup runs no commands.
            foreach (string line in setup.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                f.Run(line);
            }
            f.Sync();
            // Comparing the full 'show' output proves the refusal changed nothing, not just that
            // Apply returned false.
            string before = f.Model.Execute("show");
            Assert.False(f.Apply(action));
            Assert.Equal(before, f.Model.Execute("show"));
        }
    }
}
