/*
 * Tests the rules under the tray's jobs directly on StorageModel snapshots: the event translator,
 * the balloon texts, and the check for a simple create. TrayRulesTests builds its models from
 * command text and needs no running service. TrayQueueTests joins the service collection for the
 * UI thread and the settings file, and checks the balloon queue and stored tray settings. Expected
 * texts come from TrayTests.Text, so they follow the tray's own resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IAStorIcon;
using IAStorUIHelper;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.Preferences;
using StorageService;
using Xunit;

namespace Tests
{
    /// <summary>The rules under the tray's jobs: events from changes, balloon texts, simple create.</summary>
    public class TrayRulesTests
    {
        /// <summary>
        /// Three ports named Port 0 to Port 2 carry system disk 0 and disks 1 and 2. Volume Data,
        /// id 3, mirrors disks 1 and 2.
        /// </summary>
        private const string OneVolume = "controller SATA 2\nport 0 Port 0\nport 0 Port 1\nport 0 Port 2\n" +
                                         "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\nvolume Data Raid1 1,2";

        /// <summary>
        /// Every command must reply "ok", so a mistyped setup line fails here rather than in a
        /// later assertion.
        /// </summary>
        private static StorageModel model(string commands)
        {
            var m = new StorageModel();
            // The split keeps empty entries, so callers must not pass a trailing or empty line.
            foreach (string line in commands.Split('\n'))
            {
                Assert.StartsWith("ok", m.Execute(line));
            }
            return m;
        }

        [Theory]
        [InlineData("", "disk 0 1000", "DiskAttached:Info:Port 0")]
        [InlineData("", "remove-disk 0", "DiskDetached:Warning:Port 0")]
        [InlineData("", "path-lost 1", "PathDetached:Warning:Port 1")]
        [InlineData("path-lost 1", "path-added 1", "PathAdded:Info:Port 1")]
        [InlineData("", "smart 2", "PredictedFailure:Warning:Port 2")]
        [InlineData("", "port 0 Port 7", "PortCreated:Info:Port 7")]
        [InlineData("", "fail-disk 1", "VolumeDegraded:Warning:Data")]
        [InlineData("fail-disk 1", "fail-disk 2", "VolumeFailed:Error:Data")]
        [InlineData("", "delete-volume 3", "VolumeDeleted:Info:Data")]
        [InlineData("fail-disk 1\ndisk 0 953869", "rebuild 3 4", "VolumeRebuilding:Info:Data")]
        [InlineData("fail-disk 1\ndisk 0 953869 spare", "rebuild 3 auto", "VolumeAutorebuild:Info:Data")]
        [InlineData("fail-disk 1\ndisk 0 953869\nrebuild 3 4", "fail-disk 2", "VolumeRebuildFailedUpdate:Error:Data")]
        [InlineData("fail-disk 1\ndisk 0 953869\nrebuild 3 4", "state 3 Failed", "VolumeRebuildFailed:Error:Data")]
        [InlineData("", "init 3", "VolumeInitializeStarted:Info:Data")]
        [InlineData("state 3 BgInit", "init 3", "VolumeInitializing:NoAction:Data")]
        [InlineData("init 3", "state 3 Normal", "VolumeInitializeCompleted:Info:Data")]
        [InlineData("", "migrate 3", "VolumeExpanding:Info:Data")]
        [InlineData("migrate 3", "state 3 MigrationFailed", "VolumeAborted:Error:Data")]
        [InlineData("", "verify 3", "VolumeVerifyStarted:Info:Data")]
        [InlineData("state 3 VerifyPaused", "verify 3", "VolumeVerifying:NoAction:Data")]
        [InlineData("verify 3", "state 3 VerifyPaused", "VolumeVerifyPaused:Info:Data")]
        [InlineData("", "state 3 VerifyPending", "VolumeVerifyPending:Info:Data")]
        [InlineData("verify 3\nerrors 3 3", "state 3 Normal 100", "VolumeVerifyAndRepairFound:Warning:Data")]
        [InlineData("", "verify 3 repair", "VolumeVerifyAndRepairStarted:Info:Data")]
        [InlineData("state 3 RepairPending", "verify 3 repair", "VolumeVerifyAndRepairRunning:NoAction:Data")]
        [InlineData("", "state 3 RepairPending", "VolumeVerifyAndRepairPending:Info:Data")]
        [InlineData("verify 3 repair", "state 3 Normal 100", "VolumeVerifyAndRepairCompleted:Info:Data")]
        [InlineData("verify 3 repair", "cancel 3", "VolumeVerifyAndRepairCanceled:Info:Data")]
        [InlineData("verify 3 repair", "state 3 Failed", "VolumeVerifyAndRepairFailed:Error:Data")]
        [InlineData("nvm 1", "nvm-state 0 AccelUnavailable", "NvmAccelUnavailable:Warning")]
        [InlineData("nvm 1", "nvm-state 0 Broken", "NvmCacheBroken:Error")]
        [InlineData("nvm 1", "nvm-state 0 PeerDamagedQuiescent", "NvmCachePeerDamagedQuiescent:Warning")]
        [InlineData("nvm 1", "nvm-state 0 PeerDamagedSmrtStats", "NvmCachePeerDamagedSmrtStats:Warning")]
        [InlineData("nvm 1", "nvm-state 0 DirtyShutdown", "NvmCacheDirtyShutdown:Warning")]
        [InlineData("nvm 1\nnvm-state 0 PeerDamagedSmrtStats", "nvm-state 0 Normal", "NvmCachePeerPresentCleared:Info")]
        [InlineData("nvm 1", "nvm-missing 0", "NvmCacheVolMissing:Warning")]
        [InlineData("nvm 1", "nvm-dirty 0", "NvmCacheDirtyData:Warning")]
        [InlineData("", "errors 3 2", "")]
        public void TheTranslatorNamesEachChangeWithItsSeverity(string setup, string change, string expected)
        {
            // The newline is added only for a non-empty setup, because an empty command would be
            // executed and fail the "ok" check.
            StorageModel m = model(OneVolume + (setup.Length > 0 ? "\n" + setup : ""));
            // Each handler flattens its event to "type:severity:name". Cache events carry no name,
            // so theirs has two parts.
            var translator = new EventTranslator(null);
            var seen = new List<string>();
            translator.DiskHandler += (s, e) => seen.Add(e.EventType + ":" + e.Severity + ":" + e.PortName);
            translator.VolumeHandler += (s, e) => seen.Add(e.EventType + ":" + e.Severity + ":" + e.Volume.VolumeName);
            translator.NvmHandler += (s, e) => seen.Add(e.EventType + ":" + e.Severity);

            // The first snapshot sets the baseline, and the null snapshot in between must not
            // disturb it. The expected strings name only the one change, for example "fail-disk 1"
            // giving "VolumeDegraded:Warning:Data".
            translator.TranslateEvent(null, new StorageEventArgs(m.Snapshot()));
            translator.TranslateEvent(null, new StorageEventArgs(null));
            Assert.StartsWith("ok", m.Execute(change));
            translator.TranslateEvent(null, new StorageEventArgs(m.Snapshot()));

            // Events are joined with spaces, so an empty expectation, as for "errors 3 2", means
            // the change raised no event.
            Assert.Equal(expected, string.Join(" ", seen));
        }

        [Theory]
        [InlineData("fail-disk 1\nfail-disk 2", "I_1_0_44", EventSeverity.Critical)]
        [InlineData("fail-disk 1\nnvm 1\nnvm-state 0 DirtyShutdown", "I_1_0_43", EventSeverity.Warning)]
        [InlineData("nvm 1\nnvm-state 0 PeerDamagedQuiescent", "I_9_5_7", EventSeverity.Warning)]
        [InlineData("nvm 1\nnvm-missing 0", "I_9_5_7", EventSeverity.Warning)]
        [InlineData("delete-volume 3", "I_1_0_45", EventSeverity.Info)]
        [InlineData("", "I_1_0_42", EventSeverity.Info)]
        [InlineData("delete-volume 3\nvolume Fast Raid0 1,2", null, EventSeverity.Info)]
        public void TheLogonBalloonNamesTheWorstState(string setup, string key, EventSeverity severity)
        {
            // A null key means no logon balloon is expected at all, as with a system whose only
            // volume is Raid0.
            BalloonInfo info = BalloonInfoFactory.GetLogOnBalloonInfo(model(OneVolume + (setup.Length > 0 ? "\n" + setup : "")).Snapshot());
            // Severity is compared only when a balloon exists. With both disks failed, the key is
            // I_1_0_44 at Critical.
            Assert.Equal(key == null ? null : TrayTests.Text(key), info == null ? null : info.Description);
            if (info != null)
            {
                Assert.Equal(severity, info.Severity);
            }
        }

        [Theory]
        [InlineData("state 3 Verifying 20", "I_1_0_9")]
        [InlineData("state 3 RepairPending 20", "I_1_0_9")]
        [InlineData("state 3 BgInit 20", "I_1_0_6")]
        [InlineData("state 3 Initializing 20", "I_1_0_8")]
        [InlineData("state 3 MigrationFailed 20", "I_1_0_47")]
        [InlineData("state 3 GeneralizationOriginalFailed 20", "I_1_0_48")]
        [InlineData("state 3 Generalization 20", "I_1_0_49")]
        [InlineData("nvm 1\nnvm-state 0 Partial", "I_9_5_8")]
        [InlineData("nvm 1\nnvm-state 0 CreateFlush\nstate 3 Verifying 20", "I_1_0_9")]
        public void TheBusyTextShowsTheRunningOperation(string setup, string key)
        {
            // Every case puts the operation at 20 percent, so the expected text is formatted with
            // 20. In the last case, the volume's verify wins over the cache flush.
            StorageModel m = model(OneVolume + "\n" + setup);
            Assert.Equal(TrayTests.Text(key, 20), BalloonInfoFactory.FormatBusyText(m.Snapshot()));
        }

        [Fact]
        public void ARemovedDiskThatLeavesEnoughForAVolumeSaysSo()
        {
            // After Data is deleted, disks 1 and 2 are free, and a detach still leaves enough
            // disks for a volume. The event is built directly, not taken from the translator.
            StorageModel m = model(OneVolume + "\ndelete-volume 3");
            SystemData data = m.Snapshot();
            Assert.Equal(TrayTests.Text("I_1_0_46"),
                         BalloonInfoFactory.GetBalloonInfo(new DiskEventArgs(data, DiskEventType.DiskDetached, EventSeverity.Warning, "Port 0")).Description);
            // With disk 1 removed, too few free disks remain, and the text switches to I_1_0_10,
            // which names the port.
            m.Execute("remove-disk 1");
            data = m.Snapshot();
            Assert.Equal(TrayTests.Text("I_1_0_10", "Port 0"),
                         BalloonInfoFactory.GetBalloonInfo(new DiskEventArgs(data, DiskEventType.DiskDetached, EventSeverity.Warning, "Port 0")).Description);
        }

        [Theory]
        [InlineData("", RaidType.Raid1, false)]
        [InlineData("disk 0 1000", RaidType.Raid1, false)]
        [InlineData("disk 0 1000\ndisk 0 1000", RaidType.Raid1, true)]
        [InlineData("disk 0 1000\ndisk 0 1000", RaidType.Raid5, false)]
        [InlineData("disk 0 1000\ndisk 0 1000\ndisk 0 1000", RaidType.Raid5, true)]
        [InlineData("disk 0 1000\ndisk 0 1000\ndisk 0 1000\ndisk 0 1000\nvolume Second Raid1 4,5", RaidType.Raid1, false)]
        [InlineData("disk 0 1000\ndisk 0 1000\nfail-disk 4", RaidType.Raid1, false)]
        public void ASimpleCreateNeedsALevelASlotAndFreeDisks(string setup, RaidType type, bool expected)
        {
            // Data holds disks 1 and 2; disk 0 is the system disk and does not count
            StorageModel m = model(OneVolume + (setup.Length > 0 ? "\n" + setup : ""));
            // Raid1 needs two free disks and Raid5 three. A failed disk does not count as free.
            // With disks 6 and 7 still free, Raid1 is refused once a second volume already exists.
            Assert.Equal(expected, DataHelper.CanSimpleCreateVolumeOfType(m.Snapshot(), type));
        }
    }

    [Collection("service")]
    public class TrayQueueTests
    {
        private readonly ServiceFixture f;

        public TrayQueueTests(ServiceFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void TheQueueShowsOneBalloonAtATimeAndMovesOnWhenItCloses()
        {
            // The NotifyIcon and queue are built on the UI thread. state reads the queue's private
            // current balloon and waiting queue by reflection as "title+count".
            var steps = f.OnUi(() =>
            {
                var icon = new NotifyIcon { Icon = System.Drawing.SystemIcons.Information, Visible = true };
                var queue = new BalloonQueue(icon);
                Func<string> state = () => ServiceFixture.ReadField<BalloonInfo>(queue, "mCurrentDisplayInfo")?.Title + "+" +
                                           ServiceFixture.ReadField<Queue<BalloonInfo>>(queue, "mQueue").Count;
                queue.Post(new BalloonInfo { Title = "first", Description = "1" });
                queue.Post(new BalloonInfo { Title = "second", Description = "2" });
                // After two posts, the first balloon is showing and one is waiting: "first+1".
                string waiting = state();
                // hiding the icon closes its balloon
                icon.Visible = false;
                // Closing the first balloon moves the queue on to the second with none left
                // waiting: "second+0".
                string moved = state();
                icon.Dispose();
                return waiting + " " + moved;
            });
            Assert.Equal("first+1 second+0", steps);
        }

        [Fact]
        public void SettingsReadAsShownUntilStoredAndThenAsStored()
        {
            // Without a stored file, Create falls back to showing everything.
            File.Delete(TrayIconSettings.SettingsFile);
            TrayIconSettings settings = TrayIconSettings.Create();
            Assert.True(settings.ShowError && settings.ShowWarning && settings.ShowInfo && settings.ShowIcon);
            settings.ShowWarning = false;
            settings.Write();
            settings = TrayIconSettings.Create();
            Assert.True(settings.ShowError && !settings.ShowWarning && settings.ShowInfo && settings.ShowIcon);
            // Writing a default settings object leaves everything shown for the tests that follow.
            new TrayIconSettings().Write();
        }
    }
}
