using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using IAStorUtil.StorageAction;

namespace IAStorUtil.Remoting
{
    /// <summary>
    /// One message between a client and the storage service. A client sends an action (with an
    /// id), a user-settings notice or an empty keep-alive; the service sends snapshots of the
    /// storage system, relays user-settings notices to every client and answers each action with
    /// the same id.
    /// </summary>
    [Serializable]
    public sealed class ServiceMessage
    {
        public int Id { get; set; }
        public SystemData Data { get; set; }
        public BaseAction Action { get; set; }
        public bool Result { get; set; }
        public string User { get; set; }

        /// <summary>Writes the message as one frame: its length, then its serialized form.</summary>
        public void WriteTo(Stream stream)
        {
            var body = new MemoryStream();
            new BinaryFormatter().Serialize(body, this);
            byte[] frame = new byte[body.Length + 4];
            BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
            body.ToArray().CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one frame written by <see cref="WriteTo"/>; throws at the end of the stream.</summary>
        public static ServiceMessage ReadFrom(Stream stream)
        {
            int length = BitConverter.ToInt32(readExactly(stream, 4), 0);
            return (ServiceMessage)new BinaryFormatter().Deserialize(new MemoryStream(readExactly(stream, length)));
        }

        private static byte[] readExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }
    }
}
