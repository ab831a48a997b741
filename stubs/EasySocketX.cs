// Stand-in for the EasySocketX socket component, which no registry here serves: a small TCP
// server with only the members that DXWindow uses. Every event runs synchronously on the
// SynchronizationContext of the thread that created the object (the UI thread), or on the
// socket's own thread where there is none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EasySocketX
{
    public delegate void SConnectEventHandler(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize);
    public delegate void SConnectionEventHandler(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint);
    public delegate void SDataReceiveStringEventHandler(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut);

    public class EasySocketXX
    {
        class Client
        {
            public TcpClient Tcp;
            public string PeerIP, PeerPort, IP, Port;
            public int UserDataSize;
        }

        readonly SynchronizationContext _context = SynchronizationContext.Current;
        readonly Dictionary<string, Client> _clients = new Dictionary<string, Client>();
        TcpListener _listener;

        public int Port { get; set; }

        public event SConnectEventHandler OnSConnect;
        public event SConnectionEventHandler OnSConnected;
        public event SConnectionEventHandler OnSDisconnect;
        public event SDataReceiveStringEventHandler OnSDataReceiveString;

        public bool ServerActive
        {
            get { return _listener != null; }
            set
            {
                if (value && _listener == null)
                {
                    try
                    {
                        var listener = new TcpListener(IPAddress.Any, Port);
                        listener.Start();
                        _listener = listener;
                        new Thread(() => Accept(listener)) { IsBackground = true }.Start();
                    }
                    catch (SocketException) { }
                }
                else if (!value && _listener != null)
                {
                    _listener.Stop();
                    _listener = null;
                    foreach (var id in Ids())
                        SDisconnectID(id);
                }
            }
        }

        public int SConnectedCount
        {
            get { lock (_clients) return _clients.Count; }
        }

        public int SSendString(string DataID, string DataString)
        {
            Client c;
            lock (_clients)
                if (!_clients.TryGetValue(DataID, out c))
                    return 0;
            try
            {
                var bytes = Encoding.ASCII.GetBytes(DataString);
                c.Tcp.GetStream().Write(bytes, 0, bytes.Length);
                return 1;
            }
            catch { return 0; }
        }

        public int SBrodcastMsg(string DataString)
        {
            return Ids().Sum(id => SSendString(id, DataString));
        }

        public int SDisconnectID(string DataID)
        {
            return Drop(DataID, null) ? 1 : 0;
        }

        string[] Ids()
        {
            lock (_clients) return _clients.Keys.ToArray();
        }

        // Whoever takes the client out of the list closes it and raises OnSDisconnect, so it is raised once.
        bool Drop(string id, Client only)
        {
            Client c;
            lock (_clients)
            {
                if (!_clients.TryGetValue(id, out c) || (only != null && c != only))
                    return false;
                _clients.Remove(id);
            }
            c.Tcp.Close();
            Raise(() => OnSDisconnect?.Invoke(id, Environment.MachineName, c.PeerIP, c.PeerPort, c.IP, c.Port, c.UserDataSize, 0));
            return true;
        }

        void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient tcp)
        {
            var peer = (IPEndPoint)tcp.Client.RemoteEndPoint;
            var local = (IPEndPoint)tcp.Client.LocalEndPoint;
            var c = new Client { Tcp = tcp, PeerIP = peer.Address.ToString(), PeerPort = peer.Port.ToString(), IP = local.Address.ToString(), Port = local.Port.ToString() };
            string id = c.PeerIP + "," + c.PeerPort;
            try
            {
                bool connected = true;
                Raise(() => OnSConnect?.Invoke(Environment.MachineName, c.PeerIP, c.PeerPort, c.IP, c.Port, ref connected, ref id, ref c.UserDataSize));
                if (!connected || _listener == null)
                {
                    tcp.Close();
                    return;
                }
                lock (_clients)
                    _clients[id] = c;
                Raise(() => OnSConnected?.Invoke(id, Environment.MachineName, c.PeerIP, c.PeerPort, c.IP, c.Port, c.UserDataSize, 0));

                var stream = tcp.GetStream();
                var buffer = new byte[4096];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    string text = Encoding.ASCII.GetString(buffer, 0, n);
                    Raise(() => OnSDataReceiveString?.Invoke(id, text, text.Length, c.UserDataSize, 0, false));
                }
            }
            catch { }
            Drop(id, c);
        }

        void Raise(Action handler)
        {
            if (_context == null)
                handler();
            else
                _context.Send(_ => handler(), null);
        }
    }
}
