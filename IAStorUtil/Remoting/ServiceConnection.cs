using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IAStorUtil.Events;
using IAStorUtil.StorageAction;

namespace IAStorUtil.Remoting
{
    /// <summary>The events that a client receives from the storage service.</summary>
    public class StorageEventSink
    {
        /// <summary>A new snapshot of the storage system; its data is null when the service is gone.</summary>
        public event EventHandler<StorageEventArgs> StorageDataChanged;

        /// <summary>A user's preferences were changed by one of the user's processes.</summary>
        public event EventHandler<UserSettingsEventArgs> UserSettingsChanged;

        internal void OnStorageDataChanged(SystemData data)
        {
            StorageDataChanged?.Invoke(this, new StorageEventArgs(data));
        }

        internal void OnUserSettingsChanged(string user)
        {
            UserSettingsChanged?.Invoke(this, new UserSettingsEventArgs(user));
        }
    }

    /// <summary>
    /// The connection of this process to the storage service. The first use connects; while the
    /// service is away it tries again every polling period, and while connected it checks the
    /// connection at the same period. The service pushes a snapshot on every change. Events are
    /// raised on the synchronization context of the thread that first used the connection (the
    /// UI thread), or on the connection's own thread where there is none.
    /// </summary>
    public static class ServiceConnection
    {
        public delegate void ConnectionChangedHandler(bool connected);

        /// <summary>Raised with true when the service is reached and with false when it is lost.</summary>
        public static event ConnectionChangedHandler ConnectionChanged;

        /// <summary>The setting that names the service's address as host:port.</summary>
        public const string EndpointVariable = "IASTOR_SERVICE";
        private const string DefaultEndpoint = "localhost:18563";
        private const int ActionTimeout = 60000;

        private static readonly object sLock = new object();
        private static readonly object sWriteLock = new object();
        private static readonly StorageEventSink sSink = new StorageEventSink();
        private static readonly Dictionary<int, Pending> sPending = new Dictionary<int, Pending>();
        private static SynchronizationContext sContext;
        private static Timer sTimer;
        private static int sTimerBusy;
        private static bool sStarted;
        private static bool sClosed;
        private static TcpClient sClient;
        private static NetworkStream sStream;
        private static SystemData sDataModel;
        private static int sPeriod = 5000;
        private static int sNextId;

        private sealed class Pending
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public ServiceMessage Reply;
        }

        /// <summary>The last snapshot of the storage system, or null when the service is not reached.</summary>
        public static SystemData DataModel
        {
            get
            {
                ensureStarted();
                return sDataModel;
            }
        }

        public static StorageEventSink EventSink
        {
            get { return sSink; }
        }

        /// <summary>The service's address, from the setting, else this machine's default.</summary>
        public static IPEndPoint GetEndpoint()
        {
            string setting = Environment.GetEnvironmentVariable(EndpointVariable);
            string[] parts = (string.IsNullOrEmpty(setting) ? DefaultEndpoint : setting).Split(':');
            IPAddress address = Dns.GetHostAddresses(parts[0]).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            return new IPEndPoint(address, int.Parse(parts[1]));
        }

        /// <summary>Sets how often (ms) the connection is tried or checked.</summary>
        public static void SetPollingPeriod(int milliseconds)
        {
            ensureStarted();
            sPeriod = milliseconds;
            Timer timer = sTimer;
            if (timer != null)
            {
                timer.Change(milliseconds, milliseconds);
            }
        }

        /// <summary>
        /// Tells every process of the service's clients that this user's preferences changed; with
        /// no service, only this process hears it.
        /// </summary>
        public static void OnUserSettingsChange(string user)
        {
            try
            {
                ensureStarted();
                if (!send(new ServiceMessage { User = user }))
                {
                    raise(() => sSink.OnUserSettingsChanged(user));
                }
            }
            catch (Exception)
            {
                // a settings notice is never worth a crash
            }
        }

        /// <summary>
        /// Sends an action to the service and waits for its answer. The action comes back with what
        /// the service filled in. False when the service refused it or could not be reached.
        /// </summary>
        public static bool ApplyAction(ref BaseAction action)
        {
            ensureStarted();
            var pending = new Pending();
            int id;
            lock (sLock)
            {
                if (sStream == null)
                {
                    return false;
                }
                id = ++sNextId;
                sPending[id] = pending;
            }

            bool answered = send(new ServiceMessage { Id = id, Action = action }) && pending.Done.WaitOne(ActionTimeout);
            lock (sLock)
            {
                sPending.Remove(id);
            }
            if (!answered || pending.Reply == null)
            {
                return false;
            }
            action = pending.Reply.Action ?? action;
            return pending.Reply.Result;
        }

        /// <summary>Ends the connection for good; later calls do nothing.</summary>
        public static void Close()
        {
            TcpClient client;
            lock (sLock)
            {
                sClosed = true;
                client = sClient;
                sClient = null;
                sStream = null;
                sDataModel = null;
            }
            if (sTimer != null)
            {
                sTimer.Dispose();
            }
            if (client != null)
            {
                client.Close();
            }
        }

        private static void ensureStarted()
        {
            lock (sLock)
            {
                if (sStarted)
                {
                    return;
                }
                sStarted = true;
                sContext = SynchronizationContext.Current;
            }
            connect();
            sTimer = new Timer(onTimer, null, sPeriod, sPeriod);
        }

        private static void onTimer(object state)
        {
            if (Interlocked.Exchange(ref sTimerBusy, 1) == 1)
            {
                return;
            }
            try
            {
                if (sClosed)
                {
                    return;
                }
                if (sStream == null)
                {
                    connect();
                }
                else
                {
                    send(new ServiceMessage());
                }
            }
            finally
            {
                sTimerBusy = 0;
            }
        }

        private static void connect()
        {
            var client = new TcpClient();
            try
            {
                client.Connect(GetEndpoint());
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                // the service greets every client with its current snapshot
                ServiceMessage first = ServiceMessage.ReadFrom(stream);
                stream.ReadTimeout = Timeout.Infinite;
                lock (sLock)
                {
                    if (sClosed)
                    {
                        client.Close();
                        return;
                    }
                    sClient = client;
                    sStream = stream;
                    sDataModel = first.Data;
                }
                var reader = new Thread(() => readLoop(client, stream));
                reader.IsBackground = true;
                reader.Name = "ServiceConnection";
                reader.Start();
                raise(() =>
                {
                    ConnectionChanged?.Invoke(true);
                    sSink.OnStorageDataChanged(first.Data);
                });
            }
            catch (Exception)
            {
                client.Close();
            }
        }

        private static void readLoop(TcpClient client, NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    ServiceMessage message = ServiceMessage.ReadFrom(stream);
                    if (message.Id != 0)
                    {
                        Pending pending;
                        lock (sLock)
                        {
                            sPending.TryGetValue(message.Id, out pending);
                        }
                        if (pending != null)
                        {
                            pending.Reply = message;
                            pending.Done.Set();
                        }
                    }
                    else if (message.Data != null)
                    {
                        SystemData data = message.Data;
                        lock (sLock)
                        {
                            if (sClient != client)
                            {
                                return;
                            }
                            sDataModel = data;
                        }
                        raise(() => sSink.OnStorageDataChanged(data));
                    }
                    else if (message.User != null)
                    {
                        string user = message.User;
                        raise(() => sSink.OnUserSettingsChanged(user));
                    }
                }
            }
            catch (Exception)
            {
                drop(client);
            }
        }

        private static bool send(ServiceMessage message)
        {
            TcpClient client;
            NetworkStream stream;
            lock (sLock)
            {
                client = sClient;
                stream = sStream;
            }
            if (stream == null)
            {
                return false;
            }
            try
            {
                lock (sWriteLock)
                {
                    message.WriteTo(stream);
                }
                return true;
            }
            catch (Exception)
            {
                drop(client);
                return false;
            }
        }

        /// <summary>Forgets a lost connection and tells the clients that the service is gone.</summary>
        private static void drop(TcpClient client)
        {
            bool tell;
            lock (sLock)
            {
                if (sClient != client)
                {
                    return;
                }
                sClient = null;
                sStream = null;
                sDataModel = null;
                tell = !sClosed;
                foreach (Pending pending in sPending.Values)
                {
                    pending.Done.Set();
                }
            }
            client.Close();
            if (tell)
            {
                raise(() =>
                {
                    sSink.OnStorageDataChanged(null);
                    ConnectionChanged?.Invoke(false);
                });
            }
        }

        private static void raise(Action action)
        {
            SynchronizationContext context = sContext;
            if (context != null)
            {
                context.Post(state => action(), null);
            }
            else
            {
                action();
            }
        }
    }
}
