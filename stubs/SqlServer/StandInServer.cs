// Part of the stand-in for SQL Server (used only for tests and the example).
// The TCP listener and one TDS session per client connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>A small server speaking SQL Server's TDS 7.4 on 127.0.0.1, running what it gets on SQLite.</summary>
    public sealed class StandInServer : IDisposable
    {
        /// <summary>
        /// Accepts loopback TCP connections on a background thread and gives each one a Session
        /// running on its own thread. Each Session reads TDS messages and answers prelogin, login,
        /// SQL batches, RPCs and transaction requests through the one shared Engine, then removes
        /// itself from the server's list when its connection ends. Start must run before clients
        /// connect. Dispose stops accepting, closes the sessions still listed and disposes the
        /// engine.
        /// </summary>
        readonly Engine engine;
        TcpListener listener;
        Thread acceptThread;
        readonly List<Session> sessions = new List<Session>();
        int nextSpid = 51;
        volatile bool stopping;

        /// <param name="root">Folder holding EncoreDB/ and EncoreWarehouse/; null = the application's base directory.</param>
        public StandInServer(string root = null)
        {
            engine = new Engine(root ?? AppDomain.CurrentDomain.BaseDirectory);
        }

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1 only; port 0 picks a free port.</summary>
        public void Start(int port = 0)
        {
            if (listener != null) throw new InvalidOperationException("already started");
            engine.Reset();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SqlServerStandIn accept" };
            acceptThread.Start();
        }

        /// <summary>Drops everything: fresh databases built from the Tables.sql files.</summary>
        public void Reset() => engine.Reset();

        void AcceptLoop()
        {
            while (!stopping)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch { if (stopping) return; continue; }
                var s = new Session(this, engine, c, Interlocked.Increment(ref nextSpid));
                lock (sessions) sessions.Add(s);
                new Thread(s.Run) { IsBackground = true, Name = "SqlServerStandIn session " + s.Spid }.Start();
            }
        }

        internal void Ended(Session s) { lock (sessions) sessions.Remove(s); }

        public void Dispose()
        {
            stopping = true;
            try { listener?.Stop(); } catch { }
            Session[] all; lock (sessions) all = sessions.ToArray();
            foreach (var s in all) s.Close();
            engine.Dispose();
        }
    }

    /// <summary>One client connection: reads TDS messages, answers them.</summary>
    internal sealed class Session
    {
        readonly StandInServer server; readonly Engine engine; readonly TcpClient client; Stream stream;
        public readonly int Spid;
        public string Catalog = "EncoreDB";
        string loginCatalog = "EncoreDB";
        public long TxDescriptor;     // non-zero while this session has a transaction open
        int packetSize = 4096;
        byte packetId;

        public Session(StandInServer server, Engine engine, TcpClient client, int spid)
        { this.server = server; this.engine = engine; this.client = client; Spid = spid; }

        public void Close() { try { client.Close(); } catch { } }

        public void Run()
        {
            try
            {
                client.NoDelay = true;
                stream = client.GetStream();
                while (true)
                {
                    var msg = ReadMessage(out byte type, out byte status);
                    if (msg == null) break;
                    Handle(type, status, msg);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("SqlServerStandIn session " + Spid + ": " + e); }
            finally
            {
                engine.SessionEnded(this);
                Close();
                server.Ended(this);
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            type = 0; status = 0;
            var ms = new MemoryStream(); var hdr = new byte[8]; bool first = true;
            while (true)
            {
                if (!ReadFull(hdr, 8)) return null;
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                int len = (hdr[2] << 8) | hdr[3];
                var body = new byte[len - 8];
                if (!ReadFull(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) return ms.ToArray();
            }
        }

        bool ReadFull(byte[] b, int n)
        {
            int o = 0;
            while (o < n) { int r = stream.Read(b, o, n - o); if (r <= 0) return false; o += r; }
            return true;
        }

        void Send(byte type, byte[] payload)
        {
            int max = packetSize - 8, o = 0;
            var buf = new MemoryStream();
            do
            {
                int n = Math.Min(max, payload.Length - o);
                bool last = o + n >= payload.Length;
                buf.WriteByte(type); buf.WriteByte((byte)(last ? 1 : 0));
                buf.WriteByte((byte)((n + 8) >> 8)); buf.WriteByte((byte)(n + 8));
                buf.WriteByte((byte)(Spid >> 8)); buf.WriteByte((byte)Spid);
                buf.WriteByte(++packetId); buf.WriteByte(0);
                buf.Write(payload, o, n);
                o += n;
            } while (o < payload.Length);
            var all = buf.ToArray();
            stream.Write(all, 0, all.Length);
        }

        void Handle(byte type, byte status, byte[] msg)
        {
            var w = new TdsWriter();
            if ((status & 0x08) != 0) { engine.SessionEnded(this); Catalog = loginCatalog; } // RESETCONNECTION (pooled reuse)
            switch (type)
            {
                case 18: PreLogin(w); break;
                case 16: Login(msg, w); break;
                case 1: // SQL batch
                    {
                        var r = new TdsReader(msg); r.AllHeaders();
                        string text = r.Ucs2(r.Remaining);
                        engine.RunBatch(this, text, w);
                        break;
                    }
                case 3: Rpc(msg, w); break;
                case 14: Transaction(msg, w); break;
                case 6: w.Done(0xFD, 0x0020, 0, 0); break;
                default:
                    w.Error(50000, 1, 16, "SQL Server stand-in: unsupported TDS packet type " + type);
                    w.Done(0xFD, 0x0002, 0, 0);
                    break;
            }
            Send(4, w.Ms.ToArray());
        }

        void PreLogin(TdsWriter w)
        {
            // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
            var opts = new List<(byte, byte[])> {
                (0, new byte[] { 13, 0, 0x0F, 0xA1, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
            int off = opts.Count * 5 + 1;
            foreach (var (t, d) in opts) { w.Byte(t); w.Byte(off >> 8); w.Byte(off); w.Byte(d.Length >> 8); w.Byte(d.Length); off += d.Length; }
            w.Byte(0xFF);
            foreach (var (_, d) in opts) w.Bytes(d);
        }

        void Login(byte[] msg, TdsWriter w)
        {
            int requested = BitConverter.ToInt32(msg, 8);
            string Field(int at) { int o = BitConverter.ToUInt16(msg, at), n = BitConverter.ToUInt16(msg, at + 2); return Encoding.Unicode.GetString(msg, o, n * 2); }
            string db = Field(68);
            if (db.Length > 0) Catalog = db;
            loginCatalog = Catalog;
            int newSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            w.EnvChange(1, Catalog, "master");
            w.EnvChangeBytes(7, Tds7.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            // LOGINACK
            var prog = "Microsoft SQL Server";
            w.Byte(0xAD); w.UShort(1 + 4 + 1 + prog.Length * 2 + 4);
            w.Byte(1); w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); w.BVarChar(prog);
            w.Bytes(new byte[] { 13, 0, 0x0F, 0xA1 }); // 13.0.4001
            w.EnvChange(4, newSize.ToString(), packetSize.ToString());
            w.Done(0xFD, 0, 0, 0);
            packetSize = newSize;
        }

        void Rpc(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg); r.AllHeaders();
            while (!r.Eof)
            {
                string name; int nlen = r.UShort();
                if (nlen == 0xFFFF)
                {
                    int id = r.UShort();
                    // Procedure ids other than 10 to 13 become names such as "proc#1". SQL Server
                    // maps each id from 1 to 15 to a system procedure, such as sp_cursoropen or
                    // sp_unprepare.
                    name = id == 10 ? "sp_executesql" : id == 11 ? "sp_prepare" : id == 12 ? "sp_execute" : id == 13 ? "sp_prepexec" : "proc#" + id;
                }
                else name = r.Ucs2(nlen * 2);
                r.UShort(); // option flags
                var ps = new List<RpcParam>();
                while (!r.Eof && r.Peek() != 0x80 && r.Peek() != 0xFF && r.Peek() != 0xFE)
                {
                    var p = new RpcParam { Name = r.BVarChar(), Status = r.Byte() };
                    p.Type = r.ReadTypeInfo();
                    p.Value = r.ReadValue(p.Type);
                    p.Ordinal = ps.Count;
                    ps.Add(p);
                }
                engine.RunRpc(this, name, ps, w);
                if (!r.Eof) r.Byte(); // batch separator
            }
        }

        void Transaction(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg); r.AllHeaders();
            int req = r.UShort();
            try
            {
                switch (req)
                {
                    case 5: engine.BeginTransaction(this, w); break;
                    case 7:
                    case 8:
                        {
                            if (!r.Eof) r.BVarChar();
                            byte flags = r.Eof ? (byte)0 : r.Byte();
                            if (req == 7) engine.Commit(this, w); else engine.Rollback(this, w);
                            if ((flags & 1) != 0) engine.BeginTransaction(this, w);
                            break;
                        }
                    case 9: break; // save transaction: accepted, not modelled
                    default: throw new SqlServerError(50000, "SQL Server stand-in: transaction request " + req + " not supported");
                }
                w.Done(0xFD, 0, 0, 0);
            }
            catch (SqlServerError e) { w.Error(e.Number, 1, e.Class, e.Message); w.Done(0xFD, 0x0002, 0, 0); }
        }
    }

    internal sealed class RpcParam
    {
        public string Name; public byte Status; public TypeInfo Type; public object Value; public int Ordinal;
        public bool IsOutput => (Status & 1) != 0;
    }

    /// <summary>An error sent to the client as a SQL Server ERROR token.</summary>
    internal sealed class SqlServerError : Exception
    {
        public readonly int Number; public readonly int Class;
        public SqlServerError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
    }
}
