using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using IAStorIcon;
using IAStorUIHelper;
using IAStorViewModel;
using IAStorUtil.Events;
using IAStorUtil.Remoting;
using StorageService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in service on a free loopback port, a settings folder of the tests' own, and the
    /// tray running on a UI thread of its own, shared by every test that reaches the service:
    /// ServiceConnection is one per process.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const string Protected = "controller SATA 2\nport 0 Port 0\nport 0 Port 1\nport 0 Port 2\n" +
                                        "disk 0 476940 system\ndisk 1 953869\ndisk 2 953869\nvolume Data Raid1 1,2";

        public readonly StorageModel Model = new StorageModel();
        public readonly StorageServer Server;
        private readonly SynchronizationContext mUi;
        private readonly List<string> mShown = new List<string>();

        public StorageIcon Tray { get; private set; }

        /// <summary>The balloons that the tray showed when it first connected.</summary>
        public List<string> StartupBalloons { get; private set; }

        public ServiceFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable(ServiceConnection.EndpointVariable, "localhost:" + port);
            string settings = Path.Combine(Path.GetTempPath(), "iastor-tests-" + port);
            Directory.CreateDirectory(settings);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);

            Load(Protected);
            Server = new StorageServer(Model, ServiceConnection.GetEndpoint());
            Server.Start();

            var ready = new ManualResetEvent(false);
            SynchronizationContext context = null;
            var ui = new Thread(() =>
            {
                context = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(context);
                Tray = new StorageIcon();
                var queue = ReadField<BalloonQueue>(Tray, "mBalloonQueue");
                // each balloon shown is noted
                ReadField<NotifyIcon>(Tray, "mIcon").BalloonTipShown += (s, e) =>
                {
                    BalloonInfo shown = ReadField<BalloonInfo>(queue, "mCurrentDisplayInfo");
                    mShown.Add(shown == null ? null : shown.Description);
                };
                Application.ThreadException += (s, e) => mShown.Add(e.Exception.ToString());
                Tray.Start();
                // the console's view of the storage lives on this thread too, as on its window's
                Assert.True(UIHelper.Init());
                Assert.True(SystemDataViewModel.Init(Dispatcher.CurrentDispatcher));
                ready.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            mUi = context;
            StartupBalloons = Balloons();
        }

        /// <summary>Replaces the stand-in's system by the one the commands make.</summary>
        public void Load(string commands)
        {
            Run("reset");
            foreach (string line in commands.Split('\n'))
            {
                Run(line);
            }
        }

        /// <summary>
        /// Returns once the tray has handled every snapshot that the stand-in has sent so far: a
        /// settings notice sent now comes back after them.
        /// </summary>
        public void Sync()
        {
            string marker = Guid.NewGuid().ToString();
            bool back = false;
            EventHandler<UserSettingsEventArgs> listener = (s, e) => back |= e.User == marker;
            ServiceConnection.EventSink.UserSettingsChanged += listener;
            ServiceConnection.OnUserSettingsChange(marker);
            Assert.True(WaitFor(() => back));
            ServiceConnection.EventSink.UserSettingsChanged -= listener;
        }

        /// <summary>Sends an action as the console does, from the UI thread; false when the service refused it.</summary>
        public bool Apply(IAStorUtil.StorageAction.BaseAction action)
        {
            bool done = OnUi(() => UIHelper.TheHelper.ApplyAction(ref action));
            Sync();
            return done;
        }

        public void Run(string command)
        {
            string reply = Model.Execute(command);
            Assert.StartsWith("ok", reply);
        }

        /// <summary>Runs on the tray's UI thread.</summary>
        public T OnUi<T>(Func<T> read)
        {
            T result = default(T);
            Exception failure = null;
            mUi.Send(state =>
            {
                try
                {
                    result = read();
                }
                catch (Exception ex)
                {
                    // the test learns of it on its own thread
                    failure = ex;
                }
            }, null);
            if (failure != null)
            {
                throw new AggregateException(failure);
            }
            return result;
        }

        public NotifyIcon Icon
        {
            get { return ReadField<NotifyIcon>(Tray, "mIcon"); }
        }

        public string IconText
        {
            get { return OnUi(() => Icon.Text); }
        }

        /// <summary>The balloons shown since the last <see cref="ClearBalloons"/>, then those waiting.</summary>
        public List<string> Balloons()
        {
            var queue = ReadField<BalloonQueue>(Tray, "mBalloonQueue");
            return OnUi(() => mShown.Concat(ReadField<Queue<BalloonInfo>>(queue, "mQueue").Select(b => b.Description)).ToList());
        }

        /// <summary>Drops the waiting balloons and closes the one shown, as hiding the icon does.</summary>
        public void ClearBalloons()
        {
            var queue = ReadField<BalloonQueue>(Tray, "mBalloonQueue");
            OnUi(() =>
            {
                queue.Flush();
                Icon.Visible = false;
                Icon.Visible = true;
                mShown.Clear();
                return 0;
            });
        }

        public static T ReadField<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Waits up to ten seconds for a condition.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            OnUi(() =>
            {
                Tray.Dispose();
                return 0;
            });
            Server.Stop();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
