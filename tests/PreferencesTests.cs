/*
 * Tests the Preferences pages against the fixture's Protected system with e-mail notification
 * switched on. The tray test sets ShowIcon through TrayIconView, waits for the tray's icon to
 * hide, then writes default settings and announces the change so the icon is shown again for later
 * tests. The e-mail tests edit EmailNotificationView, write it on the UI thread and compare with
 * the model's snapshot; the test-message theory starts a Python smtpd debugging server on a free
 * port and watches its output for the message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using IAStorUIHelper;
using IAStorUtil.Preferences;
using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;
using Xunit;

namespace Tests
{
    /// <summary>The Preferences pages (U8): the tray icon shown or hidden, and e-mail notification.</summary>
    [Collection("service")]
    public class PreferencesTests
    {
        private readonly ServiceFixture f;

        public PreferencesTests(ServiceFixture fixture)
        {
            f = fixture;
            f.Load(ServiceFixture.Protected + "\nemail on");
            f.Sync();
        }

        private static int freePort()
        {
            // Binding to port 0 lets the system pick an unused port; stopping the listener frees
            // it for the caller to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static EmailSettings mailTo(int port)
        {
            // Only the second recipient is filled in; the no-recipient case blanks it to leave
            // none.
            return new EmailSettings { SmtpServer = "127.0.0.1", SmtpPort = port, Sender = "storage@example.com", Recipient2 = "admin@example.com" };
        }

        [Fact]
        public void U8_HidingTheIconOnTheSystemPageHidesItInTheTray()
        {
            var view = new TrayIconView();
            var raised = new List<string>();
            view.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            try
            {
                // as the page's check box does
                view.ShowIcon = false;
                // Create reads the persisted settings, so the page's change must already be
                // written.
                Assert.False(TrayIconSettings.Create().ShowIcon);
                // The tray learns of the change asynchronously, so its icon is polled on the UI
                // thread.
                Assert.True(ServiceFixture.WaitFor(() => !f.OnUi(() => f.Icon.Visible)));
            }
            finally
            {
                // Writing default settings and announcing the change runs even after a failed
                // assertion, so later tests find the icon shown.
                new TrayIconSettings().Write();
                ServiceConnection.OnUserSettingsChange(WindowsIdentity.GetCurrent().Name);
            }
            Assert.True(ServiceFixture.WaitFor(() => f.OnUi(() => f.Icon.Visible)));

            // shown again elsewhere: the page reads it back, which is no change of the user's to confirm
            view.LoadPersistedSettings();
            Assert.True(view.ShowIcon);
            // Loading raised an empty property name, which tells bindings that every property may
            // have changed, rather than a ShowIcon change for the user to confirm.
            Assert.Equal(new[] { "ShowIcon", "" }, raised);
        }

        [Fact]
        public void U8_EmailSettingsAreEditedAppliedAndDiscarded()
        {
            var view = f.OnUi(() => new EmailNotificationView());
            Assert.False(view.Dirty);
            view.EmailSettings.SmtpServer = "mail.example.com";
            view.EmailSettings.Recipient1 = "admin@example.com";
            Assert.True(view.Dirty);
            Assert.True(f.OnUi(() => view.WritePersistedSettings()));
            Assert.False(view.Dirty);
            // The written settings must match both the model's copy and what a fresh page reads
            // back.
            Assert.Equal(view.EmailSettings, f.Model.Snapshot().EmailSettings);
            Assert.Equal(view.EmailSettings, f.OnUi(() => new EmailNotificationView()).EmailSettings);

            // an emptied field is no change; another edit is dropped, and the page told
            string replaced = null;
            view.PropertyChanged += (s, e) => replaced = e.PropertyName;
            // Emptying the sender is expected to leave the page clean.
            view.EmailSettings.Sender = "";
            Assert.False(view.Dirty);
            view.EmailSettings.NotifyInfo = true;
            Assert.True(view.Dirty);
            f.OnUi(() => { view.LoadPersistedSettings(); return 0; });
            Assert.False(view.Dirty || view.EmailSettings.NotifyInfo);
            // Reloading replaces the EmailSettings object, which the page announces by that
            // property's name.
            Assert.Equal("EmailSettings", replaced);

            // a system without e-mail notification keeps no settings
            f.Run("email off");
            f.Sync();
            view.EmailSettings.NotifyInfo = true;
            // With e-mail off the write fails, and the edit stays pending.
            Assert.False(f.OnUi(() => view.WritePersistedSettings()));
            Assert.True(view.Dirty);
        }

        /// <summary>
        /// The test message as VerifyEmailSettings has it sent, with a mail server on this machine
        /// that prints what it receives; only the first case can send it.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("no recipient")]
        [InlineData("no support")]
        [InlineData("no server")]
        public void U8_TheTestMessageReachesTheMailServerWhenItCan(string fault)
        {
            int port = freePort();
            var received = new StringBuilder();
            // -u keeps the server's output unbuffered so each line arrives as it is printed;
            // DebuggingServer prints each received message instead of delivering it.
            var start = new ProcessStartInfo("python3", "-u -m smtpd -n -c DebuggingServer 127.0.0.1:" + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process server = Process.Start(start))
            {
                server.OutputDataReceived += (s, e) => { lock (received) received.AppendLine(e.Data); };
                server.BeginOutputReadLine();
                // Standard error is read too, so a full pipe cannot stall the server.
                server.BeginErrorReadLine();
                try
                {
                    // The action is sent only once the server accepts connections on its port.
                    Assert.True(ServiceFixture.WaitFor(() =>
                    {
                        try
                        {
                            new TcpClient("127.0.0.1", port).Close();
                            return true;
                        }
                        catch (SocketException)
                        {
                            return false;
                        }
                    }));
                    // For the no-server case a second free port is picked, where nothing listens.
                    EmailSettings settings = mailTo(fault == "no server" ? freePort() : port);
                    if (fault == "no recipient")
                    {
                        settings.Recipient2 = " ";
                    }
                    if (fault == "no support")
                    {
                        f.Run("email off");
                    }
                    // Apply reports acceptance only for the clean case; each fault must be
                    // refused.
                    Assert.Equal(fault == "", f.Apply(new EmailTest { Settings = settings }));
                    // The clean case waits up to ten seconds for the message; the faults wait half
                    // a second to confirm none arrived.
                    Assert.Equal(fault == "", ServiceFixture.WaitFor(() =>
                    {
                        lock (received)
                        {
                            return received.ToString().Contains("To: admin@example.com");
                        }
                    }, fault == "" ? 10000 : 500));
                }
                finally
                {
                    // Killing the server in finally stops it even when an assertion above fails.
                    server.Kill();
                }
            }
        }
    }
}
