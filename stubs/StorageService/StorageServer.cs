// Stand-in for the storage service: serves the model of StorageModel to the tray and the console
// over ServiceConnection's protocol on loopback. It is not the real service.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IAStorUtil.Remoting;
using IAStorUtil.StorageAction;

namespace StorageService
{
    public sealed class StorageServer
    {
        private readonly StorageModel mModel;
        private readonly IPEndPoint mEndpoint;
        private readonly List<TcpClient> mClients = new List<TcpClient>();
        private TcpListener mListener;

        public StorageServer(StorageModel model, IPEndPoint endpoint)
        {
            mModel = model;
            mEndpoint = endpoint;
            mModel.Changed += broadcastData;
        }

        public bool Running
        {
            get { return mListener != null; }
        }

        /// <summary>Starts answering clients.</summary>
        public void Start()
        {
            if (mListener != null)
            {
                return;
            }
            var listener = new TcpListener(mEndpoint);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            mListener = listener;
            var accept = new Thread(() => acceptLoop(listener)) { IsBackground = true, Name = "accept" };
            accept.Start();
        }

        /// <summary>Stops answering and drops every client, as a stopped service does.</summary>
        public void Stop()
        {
            TcpListener listener = mListener;
            mListener = null;
            if (listener != null)
            {
                listener.Stop();
            }
            lock (mClients)
            {
                foreach (TcpClient client in mClients)
                {
                    client.Close();
                }
                mClients.Clear();
            }
        }

        private void acceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    var reader = new Thread(() => serve(client)) { IsBackground = true, Name = "client" };
                    reader.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void serve(TcpClient client)
        {
            try
            {
                lock (mClients)
                {
                    send(client, new ServiceMessage { Data = mModel.Snapshot() });
                    mClients.Add(client);
                }
                while (true)
                {
                    ServiceMessage message = ServiceMessage.ReadFrom(client.GetStream());
                    if (message.Action != null)
                    {
                        BaseAction action = message.Action;
                        bool result = mModel.Apply(action);
                        send(client, new ServiceMessage { Id = message.Id, Action = action, Result = result });
                    }
                    else if (message.User != null)
                    {
                        broadcast(new ServiceMessage { User = message.User });
                    }
                }
            }
            catch (Exception)
            {
                // the client went away
            }
            lock (mClients)
            {
                mClients.Remove(client);
            }
            client.Close();
        }

        private void broadcastData()
        {
            broadcast(new ServiceMessage { Data = mModel.Snapshot() });
        }

        private void broadcast(ServiceMessage message)
        {
            TcpClient[] clients;
            lock (mClients)
            {
                clients = mClients.ToArray();
            }
            foreach (TcpClient client in clients)
            {
                send(client, message);
            }
        }

        private static void send(TcpClient client, ServiceMessage message)
        {
            try
            {
                lock (client)
                {
                    message.WriteTo(client.GetStream());
                }
            }
            catch (Exception)
            {
                client.Close();
            }
        }
    }
}
