// Stand-in for Focas1, FANUC's FOCAS library, which needs FANUC's native library and a CNC:
// only the members that DXWindow calls. It talks to the CNC at ip:port over TCP, one text line
// a request and one a reply, so that a small listener can play the CNC:
//   STATINFO                 ->  <run> <emergency>
//   SYSINFO                  ->  <axes>
//   RDPARAM <number> <axis>  ->  <value>
// A link that fails, or a reply that can't be read, gives EW_SOCKET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

public class Focas1
{
    public const short EW_OK = 0;
    public const short EW_SOCKET = -16;

    public class ODBST
    {
        public short run;
        public short emergency;
    }

    public class ODBSYS
    {
        public char[] axes;
    }

    public class IODBPSD
    {
        public Data u = new Data();

        public class Data
        {
            public int cdata;
        }
    }

    class Link
    {
        public TcpClient Tcp;
        public StreamReader Reader;
        public StreamWriter Writer;
    }

    static readonly Dictionary<ushort, Link> _links = new Dictionary<ushort, Link>();
    static ushort _lastHandle;

    public static short cnc_allclibhndl3(string ip, ushort port, int timeout, out ushort FlibHndl)
    {
        FlibHndl = 0;
        var tcp = new TcpClient();
        try
        {
            if (!tcp.ConnectAsync(ip, port).Wait(timeout * 1000))
                throw new TimeoutException();
            tcp.ReceiveTimeout = timeout * 1000;
            var stream = tcp.GetStream();
            var link = new Link { Tcp = tcp, Reader = new StreamReader(stream), Writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" } };
            lock (_links)
            {
                do { _lastHandle++; } while (_lastHandle == 0 || _links.ContainsKey(_lastHandle));
                _links[_lastHandle] = link;
                FlibHndl = _lastHandle;
            }
            return EW_OK;
        }
        catch
        {
            tcp.Close();
            return EW_SOCKET;
        }
    }

    public static short cnc_freelibhndl(ushort FlibHndl)
    {
        Link link;
        lock (_links)
        {
            if (!_links.TryGetValue(FlibHndl, out link))
                return EW_SOCKET;
            _links.Remove(FlibHndl);
        }
        link.Tcp.Close();
        return EW_OK;
    }

    public static short cnc_statinfo(ushort FlibHndl, ODBST a)
    {
        return Ask(FlibHndl, "STATINFO", r => { a.run = short.Parse(r[0]); a.emergency = short.Parse(r[1]); });
    }

    public static short cnc_sysinfo(ushort FlibHndl, ODBSYS a)
    {
        return Ask(FlibHndl, "SYSINFO", r => a.axes = r[0].ToCharArray());
    }

    public static short cnc_rdparam(ushort FlibHndl, short number, short axis, short length, IODBPSD param)
    {
        return Ask(FlibHndl, $"RDPARAM {number} {axis}", r => param.u.cdata = int.Parse(r[0]));
    }

    static short Ask(ushort FlibHndl, string request, Action<string[]> fill)
    {
        try
        {
            Link link;
            lock (_links)
                link = _links[FlibHndl];
            link.Writer.WriteLine(request);
            fill(link.Reader.ReadLine().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return EW_OK;
        }
        catch
        {
            return EW_SOCKET;
        }
    }
}
