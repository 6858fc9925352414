/*
 * Runs the tray's StorageIcon against the service and checks what a user sees: icon and tooltip,
 * event and summary balloons, menu checks, settings followed from elsewhere, console launch and
 * loss of service. Text builds expected strings from the tray assembly's own resources, and
 * private icons, menu items, flags and handlers are reached by reflection. Each test starts from
 * the protected system with the normal icon shown and balloons cleared. Tests that change settings
 * or stop the server put them back afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Principal;
using System.Windows.Forms;
using IAStorIcon;
using IAStorUtil;
using IAStorUtil.Events;
using IAStorUtil.Preferences;
using IAStorUtil.Remoting;
using Xunit;

namespace Tests
{
    /// <summary>The tray's jobs (T1-T7), run against the stand-in.</summary>
    [Collection("service")]
    public class TrayTests
    {
        private static readonly ResourceManager Texts = new ResourceManager("IAStorIcon.L10N.IAStorIcon", typeof(StorageIcon).Assembly);
        private readonly ServiceFixture f;

        public TrayTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(ServiceFixture.Protected);
            f.Sync();
            // Waiting for the normal text and icon lets the tray catch up with the reload, so that
            // the clear below also drops balloons left over from the previous test.
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_1") && shows("mNormalIcon")));
            f.ClearBalloons();
        }

        internal static string Text(string key, object arg = null)
        {
            // Keys without a placeholder ignore the argument, so it can stay null.
            return string.Format(CultureInfo.CurrentCulture, Texts.GetString(key), arg);
        }

        private bool shows(string icon)
        {
            // The icon is compared by reference with the tray's private static icon of that name,
            // so the tray must show that very object.
            object expected = typeof(StorageIcon).GetField(icon, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return f.OnUi(() => f.Icon.Icon) == expected;
        }

        private static void announce(TrayIconSettings settings)
        {
            // The settings are written first and then announced for the current user, as a change
            // made elsewhere would be.
            settings.Write();
            ServiceConnection.OnUserSettingsChange(WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void T1_IconAndTooltipFollowTheStorageHealth()
        {
            f.Run("verify 3");
            // One tick puts the verify at 10 percent, which the busy tooltip shows.
            f.Model.Tick();
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_9", 10) && shows("mBusyIcon")));

            // The verify is cancelled so that busy no longer outranks health. One failed disk then
            // gives the warning icon, and a second gives the error icon.
            f.Run("cancel 3");
            f.Run("fail-disk 1");
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_18") && shows("mWarningIcon")));

            f.Run("fail-disk 2");
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_17") && shows("mErrorIcon")));
        }

        [Fact]
        public void T2_EventBalloonsShowOneAtATimeForTheAllowedSeverities()
        {
            f.Run("smart 0");
            f.Run("fail-disk 1");
            f.Sync();
            Assert.Equal(new[] { Text("I_1_0_14", "Port 0"), Text("I_1_0_22", "Data") }, f.Balloons());

            f.ClearBalloons();
            announce(new TrayIconSettings { ShowWarning = false });
            // Waiting for the menu check to clear ensures the tray has applied the setting before
            // events arrive.
            Assert.True(ServiceFixture.WaitFor(() => !f.OnUi(() => ServiceFixture.ReadField<ToolStripMenuItem>(f.Tray, "mMenuShowWarning").Checked)));
            f.Run("smart 2");
            f.Run("fail-disk 2");
            f.Run("disk 0 100000");
            f.Sync();
            // The SMART warning is dropped. The volume-failed error and the disk-attached info
            // still show, in that order.
            Assert.Equal(new[] { Text("I_1_0_23", "Data"), Text("I_1_0_11", "Port 0") }, f.Balloons());
            announce(new TrayIconSettings());
        }

        [Fact]
        public void T3_OneSummaryBalloonWhenTheTrayFirstConnects()
        {
            Assert.Equal(new[] { Text("I_1_0_42") }, f.StartupBalloons);

            // a failed system at the first connection gives the failed summary, and only once
            f.Run("fail-disk 1");
            f.Run("fail-disk 2");
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_17")));
            f.ClearBalloons();
            // Clearing the private flag lets the next connection show a logon balloon again. Two
            // connections in a row must still give only one balloon.
            typeof(StorageIcon).GetField("mDisplayedLogonBalloon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f.Tray, false);
            MethodInfo connected = typeof(StorageIcon).GetMethod("ServiceConnection_ConnectionChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            f.OnUi(() => connected.Invoke(f.Tray, new object[] { true }));
            f.OnUi(() => connected.Invoke(f.Tray, new object[] { true }));
            Assert.Equal(new[] { Text("I_1_0_44") }, f.Balloons());
        }

        [Fact]
        public void T4_MenuChecksTurnBalloonsOnAndOffAndAnnounceIt()
        {
            string heard = null;
            EventHandler<UserSettingsEventArgs> listener = (s, e) => heard = e.User;
            ServiceConnection.EventSink.UserSettingsChanged += listener;
            try
            {
                var info = ServiceFixture.ReadField<ToolStripMenuItem>(f.Tray, "mMenuShowInfo");
                Assert.True(f.OnUi(() => info.Checked));
                // The click both stores the setting and announces it for the current user.
                f.OnUi(() => { info.PerformClick(); return 0; });

                Assert.False(TrayIconSettings.Create().ShowInfo);
                Assert.True(ServiceFixture.WaitFor(() => heard == WindowsIdentity.GetCurrent().Name));
                // The info-level disk attach is dropped, while the SMART warning still shows.
                f.Run("disk 0 100000");
                f.Run("smart 4");
                f.Sync();
                Assert.Equal(new[] { Text("I_1_0_14", "Port 0") }, f.Balloons());

                f.OnUi(() => { info.PerformClick(); return 0; });
                Assert.True(TrayIconSettings.Create().ShowInfo);
            }
            finally
            {
                ServiceConnection.EventSink.UserSettingsChanged -= listener;
                announce(new TrayIconSettings());
            }
        }

        [Fact]
        public void T5_SettingsChangedElsewhereAreFollowed()
        {
            // Hiding the icon and error balloons from elsewhere must reach both the icon and the
            // menu check.
            announce(new TrayIconSettings { ShowIcon = false, ShowError = false });
            var error = ServiceFixture.ReadField<ToolStripMenuItem>(f.Tray, "mMenuShowError");
            Assert.True(ServiceFixture.WaitFor(() => !f.OnUi(() => f.Icon.Visible) && !f.OnUi(() => error.Checked)));

            announce(new TrayIconSettings());
            Assert.True(ServiceFixture.WaitFor(() => f.OnUi(() => f.Icon.Visible) && f.OnUi(() => error.Checked)));
        }

        [Fact]
        public void T6_TheMenuADoubleClickAndABalloonClickStartTheConsoleBesideTheTray()
        {
            // the tray starts StartupPath\IAStorUI, the console in the tray's own folder; here a
            // script of that name stands in for it and leaves a mark
            string marker = Path.Combine(Path.GetTempPath(), "iastor-console-started");
            string console = Path.Combine(Application.StartupPath, "IAStorUI");
            // The script needs a shell and an executable bit, set with chmod before the tray
            // starts it.
            File.WriteAllText(console, "#!/bin/sh\necho started >> '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + console).WaitForExit();
            File.Delete(marker);
            try
            {
                var open = ServiceFixture.ReadField<ToolStripMenuItem>(f.Tray, "mOpenUIConsole");
                f.OnUi(() => { open.PerformClick(); return 0; });
                // The protected double-click and balloon-click handlers are raised by reflection,
                // as a user's clicks would raise them.
                foreach (string handler in new[] { "OnDoubleClick", "OnBalloonTipClicked" })
                {
                    MethodInfo raise = typeof(NotifyIcon).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
                    f.OnUi(() => raise.Invoke(f.Icon, new object[] { EventArgs.Empty }));
                }
                // Three starts, from the menu, the double click and the balloon click, leave three
                // lines in the marker.
                Assert.True(ServiceFixture.WaitFor(() => File.Exists(marker) && File.ReadAllLines(marker).Length == 3));
            }
            finally
            {
                File.Delete(console);
            }
        }

        [Fact]
        public void T7_TheTrayShowsNoServiceAndReconnects()
        {
            f.Server.Stop();
            try
            {
                // Without the service, the tray shows its no-service text and icon instead of a
                // storage state.
                Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_50") && shows("mNoServiceWarningIcon")));
            }
            finally
            {
                f.Server.Start();
            }
            f.Run("fail-disk 1");
            // After the restart, the degraded state shows, given the longer 15000 timeout for
            // reconnecting.
            Assert.True(ServiceFixture.WaitFor(() => f.IconText == Text("I_1_0_18") && shows("mWarningIcon"), 15000));
            f.Sync();
            // Reconnecting must not repeat the logon summary; I_1_0_43 is a summary key seen for a
            // degraded system.
            Assert.DoesNotContain(Text("I_1_0_43"), f.Balloons());
        }
    }
}
