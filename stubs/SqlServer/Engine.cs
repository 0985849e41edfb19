// Part of the stand-in for SQL Server (used only for tests and the example).
// The SQLite side: schema loading, running procedures / batches / sp_executesql, result typing, errors.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class Engine : IDisposable
    {
        const RegexOptions RX = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline;
        const string Savepoint = "standin_request";
        readonly string root;
        readonly object gate = new object();
        SqliteConnection db;
        // CREATE TYPE ... AS TABLE: type name (no schema, lower case) -> columns
        readonly Dictionary<string, List<(string Name, string Type)>> tableTypes = new Dictionary<string, List<(string, string)>>(StringComparer.OrdinalIgnoreCase);
        // "table.column" of IDENTITY columns made INTEGER PRIMARY KEY -> declared SQL Server type
        readonly Dictionary<string, string> identityTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // view columns declared as CAST(expr AS numeric type) AS name: SQLite keeps no type for them, so results get it by name
        readonly Dictionary<string, string> viewCastTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // "table(col1,col2)" -> name of a CREATE UNIQUE INDEX
        readonly Dictionary<string, string> uniqueIndexes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Session txOwner;
        long txCounter;

        /// <summary>Set SQLSERVER_STANDIN_TRACE=1 to print every statement run on SQLite to stderr.</summary>
        static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";

        public Engine(string root) { this.root = root; }

        public void Dispose() { lock (gate) { db?.Dispose(); db = null; } }

        // ---- databases -----------------------------------------------------------------------------

        public void Reset()
        {
            lock (gate)
            {
                Rewrites.RegisterFunctions();
                db?.Dispose();
                tableTypes.Clear(); identityTypes.Clear(); uniqueIndexes.Clear(); viewCastTypes.Clear();
                if (txOwner != null) txOwner.TxDescriptor = 0;
                txOwner = null;
                System.Threading.Monitor.PulseAll(gate);
                // Each Reset starts from empty in-memory databases rebuilt from Tables.sql, so all
                // rows vanish, unlike a SQL Server database, which keeps its data across
                // connections and restarts.
                db = new SqliteConnection("Data Source=:memory:;Version=3;BinaryGUID=False;DateTimeFormat=ISO8601");
                db.Open();
                Exec("ATTACH ':memory:' AS EncoreWarehouse");
                LoadSchema("EncoreDB", null);
                LoadSchema("EncoreWarehouse", "EncoreWarehouse");
                Exec("PRAGMA foreign_keys = ON");
            }
        }

        void Exec(string sql) { using (var c = new SqliteCommand(sql, db)) c.ExecuteNonQuery(); }

        static string Unquote(string name) => Regex.Replace(name, @"[\[\]""`]", "");
        static string LastPart(string name) { var n = Unquote(name); return n.Substring(n.LastIndexOf('.') + 1); }

        void LoadSchema(string catalog, string schema)
        {
            var path = Path.Combine(root, catalog, "Tables.sql");
            if (!File.Exists(path)) return;
            foreach (var raw in Rewrites.SplitStatements(Rewrites.StripComments(File.ReadAllText(path))))
            {
                var stmt = Rewrites.Rx(raw, @"(?:\[dbo\]|(?<![\w\]\.])dbo)\s*\.\s*(?=[\[\w""])", "");
                var ty = Regex.Match(stmt, @"^\s*CREATE\s+TYPE\s+([\w\.\[\]""]+)\s+AS\s+TABLE\s*\((.*)\)\s*$", RX);
                if (ty.Success)
                {
                    tableTypes[LastPart(ty.Groups[1].Value)] = Rewrites.SplitTopLevel(ty.Groups[2].Value, ',')
                        .Select(c => Regex.Match(c.Trim(), @"^(\[[^\]]+\]|""[^""]+""|\S+)\s+(.*)$", RX))
                        .Where(m => m.Success).Select(m => (Unquote(m.Groups[1].Value), m.Groups[2].Value.Trim())).ToList();
                    continue;
                }
                var tbl = Regex.Match(stmt, @"^(\s*CREATE\s+TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?)([\w\.\[\]""]+)\s*\((.*)\)(\s*(?:WITHOUT\s+ROWID)?\s*)$", RX);
                if (tbl.Success)
                    stmt = tbl.Groups[1].Value + Qualify(tbl.Groups[2].Value, schema) + " (" + TableBody(LastPart(tbl.Groups[2].Value), tbl.Groups[3].Value) + ")" + tbl.Groups[4].Value;
                else
                {
                    var ix = Regex.Match(stmt, @"^(\s*CREATE\s+(UNIQUE\s+)?INDEX\s+(?:IF\s+NOT\s+EXISTS\s+)?)([\w\.\[\]""]+)(\s+ON\s+([\w\.\[\]""]+)\s*\((.*)\).*)$", RX);
                    if (ix.Success)
                    {
                        if (ix.Groups[2].Success)
                        {
                            var cols = string.Join(",", ix.Groups[6].Value.Split(',').Select(c => Unquote(c.Trim().Split(' ')[0])));
                            uniqueIndexes[LastPart(ix.Groups[5].Value) + "(" + cols + ")"] = LastPart(ix.Groups[3].Value);
                        }
                        stmt = ix.Groups[1].Value + Qualify(ix.Groups[3].Value, schema) + ix.Groups[4].Value;
                    }
                    else if (schema != null)
                        stmt = Regex.Replace(stmt, @"^(\s*CREATE\s+(?:TEMP\w*\s+)?(?:VIEW|TRIGGER)\s+(?:IF\s+NOT\s+EXISTS\s+)?)([\w\[\]""]+)(?=\s)", m => m.Groups[1].Value + Qualify(m.Groups[2].Value, schema), RX);
                }
                if (Regex.IsMatch(stmt, @"^\s*CREATE\s+VIEW\b", RX))
                    foreach (Match c in Regex.Matches(stmt, @"\bCAST\s*\((?:[^()]|\((?<d>)|\)(?<-d>))*?(?(d)(?!))\s+AS\s+(\w+(?:\s*\([\d\s,]+\))?)\s*\)\s+AS\s+\[?(\w+)\]?", RX))
                        if (!Regex.IsMatch(c.Groups[1].Value, @"CHAR|TEXT", RX)) viewCastTypes[c.Groups[2].Value] = c.Groups[1].Value;
                try { Exec(stmt); }
                catch (Exception e) { throw new InvalidDataException(path + ": " + e.Message + "\n" + stmt, e); }
            }
        }

        /// <summary>SQLite type names take numbers only: NVARCHAR(MAX) is kept as NVARCHAR(-1).</summary>
        static string MaxToMinus1(string type) => Regex.Replace(type, @"\(\s*MAX\s*\)", "(-1)", RX);

        static string Qualify(string name, string schema) => schema == null || name.Contains(".") ? name : schema + "." + name;

        static readonly Regex TextType = new Regex(@"^(N?VARCHAR|N?CHAR|N?TEXT|XML|SYSNAME|UNIQUEIDENTIFIER)\b", RX);

        /// <summary>Adds COLLATE NOCASE to text columns and turns an INT IDENTITY primary key into INTEGER PRIMARY KEY AUTOINCREMENT.</summary>
        string TableBody(string table, string body)
        {
            var parts = Rewrites.SplitTopLevel(body, ',').Select(p => p.Trim()).ToList();
            parts = parts.Select(p => Regex.Replace(p, @"\s+(?:NON)?CLUSTERED\b", "", RX)).ToList();
            for (int i = 0; i < parts.Count; i++)
            {
                var p = parts[i];
                if (Regex.IsMatch(p, @"^(CONSTRAINT|PRIMARY|UNIQUE|FOREIGN|CHECK)\b", RX)) continue;
                var m = Regex.Match(p, @"^(\[[^\]]+\]|""[^""]+""|\w+)\s+(\w+(?:\s*\(\s*-?\w+\s*(?:,\s*\d+\s*)?\))?)(.*)$", RX);
                if (!m.Success) continue;
                string col = Unquote(m.Groups[1].Value), type = MaxToMinus1(m.Groups[2].Value), rest = m.Groups[3].Value;
                if (TextType.IsMatch(type) && !Regex.IsMatch(rest, @"\bCOLLATE\b", RX)) rest = " COLLATE NOCASE" + rest;
                if (Regex.IsMatch(rest, @"\bIDENTITY\b", RX))
                {
                    // The seed and increment are dropped: AUTOINCREMENT numbers from 1 in steps of
                    // 1, whatever values SQL Server would have been given.
                    rest = Regex.Replace(rest, @"\s*\bIDENTITY\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?", "", RX);
                    bool pk = Regex.IsMatch(rest, @"\bPRIMARY\s+KEY\b", RX);
                    if (!pk)
                    {
                        int c = parts.FindIndex(x => Regex.IsMatch(x, @"^(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*\(\s*[\[""]?" + Regex.Escape(col) + @"[\]""]?\s*\)\s*$", RX));
                        if (c >= 0) { parts.RemoveAt(c); if (c < i) i--; pk = true; }
                    }
                    if (pk)
                    {
                        identityTypes[table + "." + col] = type;
                        rest = Regex.Replace(rest, @"\s*\bPRIMARY\s+KEY\b(\s+(ASC|DESC))?", "", RX);
                        p = m.Groups[1].Value + " INTEGER PRIMARY KEY AUTOINCREMENT" + rest;
                    }
                    else p = m.Groups[1].Value + " " + type + rest;
                    parts[i] = p;
                    continue;
                }
                parts[i] = m.Groups[1].Value + " " + type + rest;
            }
            return string.Join(",\n  ", parts);
        }

        // ---- transactions --------------------------------------------------------------------------

        public void BeginTransaction(Session s, TdsWriter w)
        {
            lock (gate)
            {
                // one SQLite connection holds one transaction: wait a little for another connection's to end
                var until = DateTime.UtcNow.AddSeconds(10);
                while (txOwner != null && txOwner != s && DateTime.UtcNow < until) System.Threading.Monitor.Wait(gate, 200);
                // A waiting session gives up with error 50000, while SQL Server would let both
                // connections hold their own transactions at once.
                if (txOwner != null)
                    throw new SqlServerError(50000, "SQL Server stand-in: another connection already holds the (single) transaction");
                // A second BEGIN from the owning session reaches SQLite, which does not nest
                // transactions and fails, where SQL Server would nest it and raise @@TRANCOUNT.
                Exec("BEGIN");
                txOwner = s; s.TxDescriptor = ++txCounter;
                w.EnvChangeBytes(8, BitConverter.GetBytes(s.TxDescriptor), new byte[0]);
            }
        }

        public void Commit(Session s, TdsWriter w) => EndTransaction(s, w, "COMMIT", 9);
        public void Rollback(Session s, TdsWriter w) => EndTransaction(s, w, "ROLLBACK", 10);

        void EndTransaction(Session s, TdsWriter w, string sql, int env)
        {
            lock (gate)
            {
                if (txOwner != s) throw new SqlServerError(3902, "The " + sql + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                try { Exec(sql); } catch (SqliteException e) { throw Map(e); }
                w.EnvChangeBytes(env, new byte[0], BitConverter.GetBytes(s.TxDescriptor));
                txOwner = null; s.TxDescriptor = 0;
                System.Threading.Monitor.PulseAll(gate);
            }
        }

        /// <summary>Connection closed or reset (pooling): its open transaction is rolled back.</summary>
        public void SessionEnded(Session s)
        {
            lock (gate)
            {
                if (txOwner != s || db == null) return;
                try { Exec("ROLLBACK"); } catch { }
                txOwner = null; s.TxDescriptor = 0;
                System.Threading.Monitor.PulseAll(gate);
            }
        }

        // ---- requests ------------------------------------------------------------------------------

        sealed class Ctx
        {
            public Session S; public TdsWriter W; public bool InProc; public bool NoCount; public int Return;
            public readonly Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            public readonly List<string> Tvps = new List<string>();
        }

        string CatalogFolder(Session s) =>
            s.Catalog.Equals("EncoreWarehouse", StringComparison.OrdinalIgnoreCase) ? "EncoreWarehouse" : "EncoreDB";

        /// <summary>The procedure's file in the session's catalog (the name in any case); error 2812 when there is none.</summary>
        string ProcedureFile(Session s, string name)
        {
            var dir = Path.Combine(root, CatalogFolder(s), "Procedures");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.sql").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase)) : null;
            if (file == null) throw new SqlServerError(2812, "Could not find stored procedure '" + name + "'.");
            return file;
        }

        public void RunBatch(Session s, string text, TdsWriter w)
        {
            var ctx = new Ctx { S = s, W = w };
            Run(ctx, () => ExecAll(ctx, Rewrites.SplitTsql(Rewrites.StripComments(text)), true), null);
        }

        public void RunRpc(Session s, string name, List<RpcParam> ps, TdsWriter w)
        {
            var ctx = new Ctx { S = s, W = w, InProc = true };
            string bare = Unquote(name);
            // The catalog prefix is dropped and the procedure is looked up in the session's
            // current catalog folder, so EncoreWarehouse.dbo.X called from EncoreDB runs
            // EncoreDB's X, unlike SQL Server.
            bare = Regex.Replace(bare, @"^(?:Encore(?:DB|Cache|Warehouse)\.)?(?:dbo)?\.", "", RX);
            foreach (var p in ps) if (p.Type.Tds != 0xF3) ctx.Vars[p.Name] = p.Value;
            if (bare.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string text = ps.Count > 0 ? Convert.ToString(ps[0].Value) : "";
                Run(ctx, () =>
                {
                    var stmts = Rewrites.SplitTsql(Rewrites.StripComments(text));
                    CreateTvps(ctx, ps.Skip(2));
                    ExecAll(ctx, stmts, true);
                }, ps);
                return;
            }
            if (bare.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase)) { Run(ctx, () => { }, ps); return; }
            Run(ctx, () =>
            {
                string procText = File.ReadAllText(ProcedureFile(s, bare));
                CreateTvps(ctx, ps, procText);
                ExecAll(ctx, Rewrites.SplitStatements(Rewrites.StripComments(procText)), false);
            }, ps);
        }

        /// <summary>Runs a request under a savepoint; on error rolls it back and sends the error.</summary>
        void Run(Ctx ctx, Action body, List<RpcParam> rpcParams)
        {
            var w = ctx.W;
            lock (gate)
            {
                Exec("SAVEPOINT " + Savepoint);
                try
                {
                    body();
                    Exec("RELEASE " + Savepoint);
                    if (rpcParams == null) { w.Done(0xFD, 0, 0, 0); return; }
                    var tail = new TdsWriter();
                    tail.Byte(0x79); tail.Int(ctx.Return);
                    foreach (var p in rpcParams.Where(p => p.IsOutput))
                    {
                        var t = OutputType(p.Type);
                        tail.Byte(0xAC); tail.UShort(p.Ordinal); tail.BVarChar(p.Name); tail.Byte(1); tail.Int(0); tail.UShort(1);
                        tail.TypeInfo(t);
                        ctx.Vars.TryGetValue(p.Name, out var v);
                        try { tail.Value(t, v); }
                        catch (Exception e) when (!(e is SqlServerError)) { throw new SqlServerError(8114, "Error converting output parameter " + p.Name + " value '" + v + "': " + e.Message); }
                    }
                    tail.Done(0xFE, 0, 0, 0);
                    w.Bytes(tail.Ms.ToArray());
                }
                catch (Exception e)
                {
                    var err = e as SqlServerError ?? Map(e);
                    // An error undoes every statement of the request, while SQL Server with
                    // XACT_ABORT off undoes only the failing statement and, for many errors, goes
                    // on with the batch.
                    try { Exec("ROLLBACK TO " + Savepoint); Exec("RELEASE " + Savepoint); } catch { }
                    w.Error(err.Number, 1, err.Class, err.Message);
                    w.Done(rpcParams == null ? 0xFD : 0xFE, 0x0002, 0, 0);
                }
                finally
                {
                    foreach (var t in ctx.Tvps) try { Exec("DROP TABLE IF EXISTS temp.\"" + t + "\""); } catch { }
                }
            }
        }

        static TypeInfo OutputType(TypeInfo t)
        {
            switch (t.Tds)
            {
                case 0x30: return TypeInfo.Int(1);
                case 0x34: return TypeInfo.Int(2);
                case 0x38: return TypeInfo.Int(4);
                case 0x7F: return TypeInfo.Int(8);
                case 0x32: return TypeInfo.Bit();
                case 0x3B: return TypeInfo.Float(4);
                case 0x3E: return TypeInfo.Float(8);
                case 0x3D: case 0x3A: return TypeInfo.DateTime();
                case 0x3C: case 0x7A: return TypeInfo.Money();
                case 0x63: case 0x23: case 0x29: case 0x2B: case 0x62: return TypeInfo.NVarChar(-1);
                case 0x22: return TypeInfo.VarBinary(-1);
                default: return t;
            }
        }

        void CreateTvps(Ctx ctx, IEnumerable<RpcParam> ps, string procText = null)
        {
            foreach (var p in ps.Where(p => p.Type.Tds == 0xF3))
            {
                string tn = LastPart(p.Type.TvpTypeName ?? "");
                if (tn.Length == 0 && procText != null)
                {
                    // Sent without a type name: SQL Server takes the type from the procedure's declaration "@Name dbo.udtX READONLY".
                    var decl = Regex.Match(procText, Regex.Escape(p.Name) + @"\s+(?:\w+\.)?(\w+)\s+READONLY", RX);
                    if (decl.Success) tn = decl.Groups[1].Value;
                }
                if (!tableTypes.TryGetValue(tn, out var cols))
                    throw new SqlServerError(50000, "SQL Server stand-in: table type '" + p.Type.TvpTypeName + "' has no CREATE TYPE in Tables.sql");
                string table = "\"" + p.Name + "\"";
                Exec("DROP TABLE IF EXISTS temp." + table);
                Exec("CREATE TEMP TABLE " + table + " (" + string.Join(", ", cols.Select(c =>
                    "\"" + c.Name + "\" " + MaxToMinus1(c.Type) + (TextType.IsMatch(c.Type) && !c.Type.ToUpperInvariant().Contains("COLLATE") ? " COLLATE NOCASE" : ""))) + ")");
                ctx.Tvps.Add(p.Name);
                var rows = p.Value as List<object[]> ?? new List<object[]>();
                using (var cmd = new SqliteCommand("INSERT INTO temp." + table + " VALUES (" + string.Join(",", cols.Select((c, i) => "@c" + i)) + ")", db))
                    foreach (var row in rows)
                    {
                        cmd.Parameters.Clear();
                        for (int i = 0; i < cols.Count; i++) cmd.Parameters.Add(new SqliteParameter("@c" + i, ToDb(i < row.Length ? row[i] : null)));
                        cmd.ExecuteNonQuery();
                    }
            }
        }

        // ---- statements ----------------------------------------------------------------------------

        void ExecAll(Ctx ctx, List<string> stmts, bool tsql)
        {
            for (int i = 0; i < stmts.Count; i++)
            {
                var st = stmts[i].Trim();
                Match m;
                if (tsql && (m = Regex.Match(st, @"^IF\s+(.+)$", RX)).Success)
                {
                    int thenEnd = BlockEnd(stmts, i + 1), elseEnd = thenEnd;
                    bool hasElse = thenEnd < stmts.Count && stmts[thenEnd].Trim().Equals("ELSE", StringComparison.OrdinalIgnoreCase);
                    if (hasElse) elseEnd = BlockEnd(stmts, thenEnd + 1);
                    bool cond = Convert.ToInt64(Scalar(ctx, "SELECT CASE WHEN " + Rewrites.Apply(m.Groups[1].Value) + " THEN 1 ELSE 0 END") ?? 0L) == 1;
                    if (cond) ExecAll(ctx, stmts.GetRange(i + 1, thenEnd - i - 1), tsql);
                    else if (hasElse) ExecAll(ctx, stmts.GetRange(thenEnd + 1, elseEnd - thenEnd - 1), tsql);
                    i = elseEnd - 1;
                    continue;
                }
                if (tsql && Regex.IsMatch(st, @"^(BEGIN|END)$", RX)) continue;
                if ((m = Regex.Match(st, @"^SET\s+NOCOUNT\s+(ON|OFF)\b", RX)).Success) { ctx.NoCount = m.Groups[1].Value.ToUpperInvariant() == "ON"; continue; }
                if (!tsql && ExecProcedure(ctx, st)) continue;     // a procedure file may run another one: EXEC Proc @P = @P, ...
                if (tsql)
                {
                    if ((m = Regex.Match(st, @"^SET\s+(@\w+)\s*([-+*/]?)=\s*(.+)$", RX)).Success)
                    {
                        var expr = m.Groups[2].Value == "" ? m.Groups[3].Value : m.Groups[1].Value + " " + m.Groups[2].Value + " (" + m.Groups[3].Value + ")";
                        ctx.Vars[m.Groups[1].Value] = Scalar(ctx, "SELECT " + Rewrites.Apply(expr));
                        continue;
                    }
                    if ((m = Regex.Match(st, @"^USE\s+\[?(\w+)\]?\s*$", RX)).Success)
                    {
                        ctx.W.EnvChange(1, m.Groups[1].Value, ctx.S.Catalog); ctx.S.Catalog = m.Groups[1].Value; continue;
                    }
                    // BEGIN TRAN and COMMIT inside T-SQL text are skipped, so they neither open
                    // nor end a transaction as they would on SQL Server; only BeginTransaction,
                    // Commit and Rollback do.
                    if (Regex.IsMatch(st, @"^(SET|PRINT|GO)\b", RX) || Regex.IsMatch(st, @"^(BEGIN\s+TRAN(SACTION)?|COMMIT)\b", RX)) continue;
                    // ROLLBACK only returns to the request's savepoint and execution goes on,
                    // while SQL Server rolls back the whole open transaction.
                    if (Regex.IsMatch(st, @"^ROLLBACK\b", RX)) { Exec("ROLLBACK TO " + Savepoint); continue; }
                    if ((m = Regex.Match(st, @"^DECLARE\s+(@\w+)\s+(?:AS\s+)?TABLE\s*\((.*)\)\s*$", RX)).Success)
                    {
                        // a table variable: a temporary table named after it, dropped after the request
                        string table = "\"" + m.Groups[1].Value + "\"";
                        Exec("DROP TABLE IF EXISTS temp." + table);
                        Exec("CREATE TEMP TABLE " + table + " (" + MaxToMinus1(m.Groups[2].Value) + ")");
                        ctx.Tvps.Add(m.Groups[1].Value);
                        continue;
                    }
                    if ((m = Regex.Match(st, @"^DECLARE\s+(.*)$", RX)).Success)
                    {
                        foreach (var d in Rewrites.SplitTopLevel(m.Groups[1].Value, ','))
                        {
                            var dm = Regex.Match(d.Trim(), @"^(@\w+)\s+(?:AS\s+)?(\w+(?:\s*\([^)]*\))?)\s*(?:=\s*(.+))?$", RX);
                            if (!dm.Success) throw new SqlServerError(102, "Incorrect syntax near '" + d.Trim() + "' (stand-in: DECLARE supports scalar variables only).");
                            ctx.Vars[dm.Groups[1].Value] = dm.Groups[3].Success ? Scalar(ctx, "SELECT " + Rewrites.Apply(dm.Groups[3].Value)) : null;
                        }
                        continue;
                    }
                    st = NamePositionalArguments(ctx, st);
                    if (ExecProcedure(ctx, st)) continue;
                    if (Regex.IsMatch(st, @"^SELECT\s+@\w+\s*=", RX)) st = Rewrites.AssignmentSelect(st);
                    st = Rewrites.Apply(st);
                }
                foreach (var t in ctx.Tvps)
                    st = Rewrites.Rx(st, @"(?<![""\w@])" + Regex.Escape(t) + @"\b", "\"" + t + "\"");
                ExecOne(ctx, st);
            }
        }

        /// <summary>
        /// The statements of one block starting at index i: BEGIN ... END (nested blocks counted), an IF with its
        /// branches, or a single statement. Returns the index after it.
        /// </summary>
        static int BlockEnd(List<string> stmts, int i)
        {
            if (i >= stmts.Count) return i;
            var st = stmts[i].Trim();
            if (st.Equals("BEGIN", StringComparison.OrdinalIgnoreCase))
            {
                int depth = 0;
                for (int k = i; k < stmts.Count; k++)
                {
                    var t = stmts[k].Trim();
                    if (t.Equals("BEGIN", StringComparison.OrdinalIgnoreCase)) depth++;
                    else if (t.Equals("END", StringComparison.OrdinalIgnoreCase) && --depth == 0) return k + 1;
                }
                return stmts.Count;
            }
            if (Regex.IsMatch(st, @"^IF\s", RX))
            {
                int end = BlockEnd(stmts, i + 1);
                if (end < stmts.Count && stmts[end].Trim().Equals("ELSE", StringComparison.OrdinalIgnoreCase)) end = BlockEnd(stmts, end + 1);
                return end;
            }
            return i + 1;
        }

        /// <summary>
        /// EXEC Proc value, @var OUTPUT, ... (positional arguments): names them from the procedure file's
        /// "-- Parameters: @A, @B" line, so ExecProcedure can run it.
        /// </summary>
        string NamePositionalArguments(Ctx ctx, string st)
        {
            var m = Regex.Match(st, @"^(EXEC(?:UTE)?\s+(?:@\w+\s*=\s*)?((?:\[?\w+\]?\.)*\[?\w+\]?))\s+(.*)$", RX);
            if (!m.Success) return st;
            var args = Rewrites.SplitTopLevel(m.Groups[3].Value, ',').Select(a => a.Trim()).ToList();
            if (args.All(a => Regex.IsMatch(a, @"^@\w+\s*=", RX))) return st;
            // Positional arguments are named only from a -- Parameters: comment in the procedure
            // file, not from its declared parameters as SQL Server does; without that line the
            // EXEC stays positional and ExecProcedure rejects it with error 102.
            var decl = Regex.Match(File.ReadAllText(ProcedureFile(ctx.S, LastPart(m.Groups[2].Value))), @"^--\s*Parameters:\s*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            if (!decl.Success) return st;
            var names = Regex.Matches(decl.Groups[1].Value, @"@\w+").Cast<Match>().Select(x => x.Value).ToList();
            for (int k = 0; k < args.Count && k < names.Count; k++)
                if (!Regex.IsMatch(args[k], @"^@\w+\s*=", RX)) args[k] = names[k] + " = " + args[k];
            return m.Groups[1].Value + " " + string.Join(", ", args);
        }

        /// <summary>
        /// EXEC [@ret =] [dbo].[Proc] @Param = value|@var [OUTPUT], ... inside T-SQL text (as LINQ to SQL sends a
        /// procedure call): runs the procedure file with those parameters, then copies OUTPUT parameters and the
        /// return status back to the caller's variables.
        /// </summary>
        bool ExecProcedure(Ctx ctx, string st)
        {
            var m = Regex.Match(st, @"^EXEC(?:UTE)?\s+(?:(@\w+)\s*=\s*)?((?:\[?\w+\]?\.)*\[?\w+\]?)\s*(.*)$", RX | RegexOptions.Singleline);
            if (!m.Success || m.Groups[2].Value.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) return false;
            string file = ProcedureFile(ctx.S, LastPart(m.Groups[2].Value));
            var inner = new Ctx { S = ctx.S, W = ctx.W, InProc = true, NoCount = ctx.NoCount };
            var outputs = new List<KeyValuePair<string, string>>();
            foreach (var arg in Rewrites.SplitTopLevel(m.Groups[3].Value, ',').Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                var am = Regex.Match(arg, @"^(@\w+)\s*=\s*(.+?)(\s+OUT(?:PUT)?)?$", RX | RegexOptions.Singleline);
                if (!am.Success) throw new SqlServerError(102, "Incorrect syntax near '" + arg + "' (stand-in: EXEC takes named parameters only).");
                string value = am.Groups[2].Value.Trim();
                inner.Vars[am.Groups[1].Value] = Regex.IsMatch(value, @"^@\w+$") ? (ctx.Vars.TryGetValue(value, out var v) ? v : null) : Scalar(ctx, "SELECT " + Rewrites.Apply(value));
                if (am.Groups[3].Success && Regex.IsMatch(value, @"^@\w+$")) outputs.Add(new KeyValuePair<string, string>(am.Groups[1].Value, value));
            }
            ExecAll(inner, Rewrites.SplitStatements(Rewrites.StripComments(File.ReadAllText(file))), false);
            foreach (var o in outputs) ctx.Vars[o.Value] = inner.Vars.TryGetValue(o.Key, out var v) ? v : null;
            if (m.Groups[1].Success) ctx.Vars[m.Groups[1].Value] = inner.Return;
            return true;
        }

        SqliteCommand Command(Ctx ctx, string sql)
        {
            var cmd = new SqliteCommand(sql, db);
            foreach (var name in Rewrites.ParamNames(sql))
            {
                object v;
                if (name.StartsWith("@__")) v = SystemVariable(ctx, name.Substring(3));
                else if (name.EndsWith("__sent", StringComparison.OrdinalIgnoreCase)) v = ctx.Vars.ContainsKey(name.Substring(0, name.Length - 6)) ? 1L : 0L;
                else ctx.Vars.TryGetValue(name, out v);
                cmd.Parameters.Add(new SqliteParameter(name, ToDb(v)));
            }
            return cmd;
        }

        object SystemVariable(Ctx ctx, string name)
        {
            switch (name.ToUpperInvariant())
            {
                // @@VERSION and @@SERVERNAME are fixed texts, not read from any server.
                case "VERSION": return "Microsoft SQL Server 2016 (SP1) - 13.0.4001.0 (X64) \n\tDeveloper Edition (64-bit) (SQL Server stand-in on SQLite)";
                case "SPID": return (long)ctx.S.Spid;
                // @@TRANCOUNT is only 0 or 1 and follows BeginTransaction alone, while SQL Server
                // counts nested BEGIN TRAN.
                case "TRANCOUNT": return ctx.S.TxDescriptor != 0 ? 1L : 0L;
                case "SERVERNAME": return "STANDIN";
                case "LANGUAGE": return "us_english";
                case "DBNAME": return ctx.S.Catalog;
                default: return null;
            }
        }

        object Scalar(Ctx ctx, string sql)
        {
            try
            {
                using (var cmd = Command(ctx, sql))
                using (var r = cmd.ExecuteReader())
                    return r.Read() && r.FieldCount > 0 && !r.IsDBNull(0) ? r.GetValue(0) : null;
            }
            catch (SqliteException e) { throw Map(e); }
        }

        static object ToDb(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case bool b: return b ? 1L : 0L;
                case byte _: case short _: case int _: case long _: case sbyte _: case ushort _: case uint _: return Convert.ToInt64(v);
                case decimal d: return (double)d;
                case float f: return (double)f;
                case DateTime d: return Rewrites.DateText(d);
                case TimeSpan t: return t.ToString("c");
                case Guid g: return g.ToString("D");
                default: return v;
            }
        }

        void ExecOne(Ctx ctx, string sql)
        {
            var w = ctx.W;
            int done = ctx.InProc ? 0xFF : 0xFD;
            if (Trace) Console.Error.WriteLine("[stand-in " + ctx.S.Spid + "] " + sql);
            var dml = Regex.Match(sql, @"^\s*(?:WITH\b.*?\)\s*)?(INSERT|UPDATE|DELETE|REPLACE)\b", RX);
            try
            {
                using (var cmd = Command(ctx, sql))
                using (var r = cmd.ExecuteReader())
                {
                    if (r.FieldCount == 0)
                    {
                        r.Close();
                        if (dml.Success && !ctx.NoCount)
                        {
                            int cur = dml.Groups[1].Value.ToUpperInvariant() == "DELETE" ? 0xC4 : dml.Groups[1].Value.ToUpperInvariant() == "UPDATE" ? 0xC5 : 0xC3;
                            w.Done(done, 0x0011, cur, Math.Max(0, r.RecordsAffected));
                        }
                        return;
                    }
                    int n = r.FieldCount;
                    var names = new string[n]; var decl = new string[n];
                    for (int i = 0; i < n; i++) { names[i] = r.GetName(i); decl[i] = r.GetDataTypeName(i); }
                    for (int i = 0; i < n; i++)
                        if (string.IsNullOrEmpty(decl[i]) && viewCastTypes.TryGetValue(names[i], out var cast)) decl[i] = cast;
                    if (decl.Any(d => string.Equals(d, "INTEGER", StringComparison.OrdinalIgnoreCase)) && identityTypes.Count > 0)
                    {
                        var schema = r.GetSchemaTable();
                        for (int i = 0; i < n; i++)
                            if (string.Equals(decl[i], "INTEGER", StringComparison.OrdinalIgnoreCase)
                                && identityTypes.TryGetValue(schema.Rows[i]["BaseTableName"] + "." + schema.Rows[i]["BaseColumnName"], out var real))
                                decl[i] = real;
                    }
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[n];
                        for (int i = 0; i < n; i++)
                        {
                            if (r.IsDBNull(i)) continue;
                            try { row[i] = r.GetValue(i); }
                            catch (Exception e) { throw new SqlServerError(245, "Conversion failed for column '" + names[i] + "' (declared " + decl[i] + "): " + e.Message); }
                        }
                        rows.Add(row);
                    }
                    if (names.All(x => x.StartsWith("@") && (sql.Contains("\"" + x + "\"") || sql.Contains("[" + x + "]"))))
                    {
                        AtRow(ctx, names, rows.FirstOrDefault());
                        return;
                    }
                    WriteResult(ctx, names, decl, rows, done);
                }
            }
            catch (SqliteException e) { throw Map(e); }
        }

        /// <summary>An @-row: its values become the values of those parameters/variables.</summary>
        void AtRow(Ctx ctx, string[] names, object[] row)
        {
            if (row == null) return;
            for (int i = 0; i < names.Length; i++)
            {
                var v = row[i];
                if (names[i].Equals("@ERROR", StringComparison.OrdinalIgnoreCase))
                {
                    if (v != null) throw new SqlServerError(50000, TdsWriter.ToText(v));
                    continue;
                }
                if (names[i].Equals("@RETURN_VALUE", StringComparison.OrdinalIgnoreCase)) { ctx.Return = v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); continue; }
                ctx.Vars[names[i]] = v;
            }
        }

        void WriteResult(Ctx ctx, string[] names, string[] decl, List<object[]> rows, int done)
        {
            int n = names.Length;
            var types = new TypeInfo[n];
            for (int i = 0; i < n; i++)
            {
                TypeInfo t = null;
                int k = names[i].IndexOf("::", StringComparison.Ordinal);
                if (k > 0) { t = TypeInfo.FromSqlName(names[i].Substring(k + 2)); names[i] = names[i].Substring(0, k); }
                if (t == null) t = TypeInfo.FromSqlName(decl[i]);
                var values = rows.Select(r => r[i]).Where(v => v != null).ToList();
                if (t == null) t = Infer(values);
                if (t.Tds == 0x62) // a value stored without a base type (not made by SQL_VARIANT) goes as the type it has
                    foreach (var r in rows) if (r[i] != null && !(r[i] is byte[])) r[i] = TdsWriter.Variant(Infer(new List<object> { r[i] }), r[i]);
                if (t.Tds == 0x26 && t.MaxLen == 4 && values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) t = TypeInfo.Int(8);
                if (t.Tds == 0xE7 && t.MaxLen != 0xFFFF)
                {
                    int max = values.Select(v => TdsWriter.ToText(v).Length).DefaultIfEmpty(0).Max();
                    if (max * 2 > t.MaxLen) t = TypeInfo.NVarChar(max <= 4000 ? 4000 : -1);
                }
                if (t.Tds == 0xA5 && t.MaxLen != 0xFFFF)
                {
                    int max = values.Select(v => TdsWriter.ToBytes(v).Length).DefaultIfEmpty(0).Max();
                    if (max > t.MaxLen) t = TypeInfo.VarBinary(max <= 8000 ? 8000 : -1);
                }
                types[i] = t;
            }
            var o = new TdsWriter();
            o.Byte(0x81); o.UShort(n);
            for (int i = 0; i < n; i++) { o.Int(0); o.UShort(0x0001); o.TypeInfo(types[i]); o.BVarChar(names[i]); }
            foreach (var row in rows)
            {
                o.Byte(0xD1);
                for (int i = 0; i < n; i++)
                {
                    try { o.Value(types[i], row[i]); }
                    catch (Exception e) { throw new SqlServerError(245, "Conversion failed when converting the value '" + row[i] + "' of column '" + names[i] + "': " + e.Message); }
                }
            }
            o.Done(done, 0x0011, 0xC1, rows.Count);
            ctx.W.Bytes(o.Ms.ToArray());
        }

        static TypeInfo Infer(List<object> values)
        {
            // A column with no declared type and no non-null values is typed NVARCHAR(4000), where
            // SQL Server would report the column's real type.
            if (values.Count == 0) return TypeInfo.NVarChar(4000);
            if (values.All(v => v is long || v is int || v is short || v is byte))
                return values.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? TypeInfo.Int(4) : TypeInfo.Int(8);
            if (values.All(v => v is long || v is int || v is double || v is float)) return TypeInfo.Float(8);
            if (values.All(v => v is decimal || v is long || v is int)) return TypeInfo.Decimal(38, Math.Min(18, values.OfType<decimal>().Select(d => (decimal.GetBits(d)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max()));
            if (values.All(v => v is bool)) return TypeInfo.Bit();
            if (values.All(v => v is DateTime)) return TypeInfo.DateTime();
            if (values.All(v => v is Guid)) return TypeInfo.Guid();
            if (values.All(v => v is byte[])) return TypeInfo.VarBinary(8000);
            return TypeInfo.NVarChar(4000);
        }

        // ---- errors --------------------------------------------------------------------------------

        SqlServerError Map(Exception e)
        {
            if (e is SqlServerError se) return se;
            string msg = e.Message ?? ""; Match m;
            if ((m = Regex.Match(msg, @"UNIQUE constraint failed: ([\w\.]+(?:, [\w\.]+)*)")).Success)
            {
                var cols = m.Groups[1].Value.Split(new[] { ", " }, StringSplitOptions.None);
                string table = cols[0].Split('.')[0];
                var colNames = cols.Select(c => c.Substring(c.IndexOf('.') + 1)).ToList();
                if (uniqueIndexes.TryGetValue(table + "(" + string.Join(",", colNames) + ")", out var idx))
                    return new SqlServerError(2601, "Cannot insert duplicate key row in object 'dbo." + table + "' with unique index '" + idx + "'.");
                bool pk = false;
                try
                {
                    var pkCols = new List<string>();
                    using (var c = new SqliteCommand("PRAGMA table_info(\"" + table + "\")", db))
                    using (var r = c.ExecuteReader())
                        while (r.Read()) if (Convert.ToInt64(r["pk"]) > 0) pkCols.Add(Convert.ToString(r["name"]));
                    pk = pkCols.Count == colNames.Count && pkCols.All(p => colNames.Contains(p, StringComparer.OrdinalIgnoreCase));
                }
                catch { }
                // Constraint names are made up as PK_ or UQ_ plus the table name, not the names
                // SQL Server would report.
                return new SqlServerError(2627, "Violation of " + (pk ? "PRIMARY KEY constraint 'PK_" : "UNIQUE KEY constraint 'UQ_") + table + "'. Cannot insert duplicate key in object 'dbo." + table + "'.");
            }
            if ((m = Regex.Match(msg, @"NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
                return new SqlServerError(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table 'dbo." + m.Groups[1].Value + "'; column does not allow nulls. INSERT fails.");
            if (msg.Contains("FOREIGN KEY constraint failed"))
                return new SqlServerError(547, "The statement conflicted with a FOREIGN KEY constraint.");
            if ((m = Regex.Match(msg, @"CHECK constraint failed: (\S+)")).Success)
                return new SqlServerError(547, "The statement conflicted with the CHECK constraint \"" + m.Groups[1].Value + "\".");
            if ((m = Regex.Match(msg, @"no such table: (\S+)")).Success) return new SqlServerError(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"no such column: (\S+)")).Success) return new SqlServerError(207, "Invalid column name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"no such function: (\S+)")).Success) return new SqlServerError(195, "'" + m.Groups[1].Value + "' is not a recognized built-in function name.");
            if ((m = Regex.Match(msg, @"near ""(.*?)"": syntax error")).Success) return new SqlServerError(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.");
            if (msg.Contains("incomplete input") || msg.Contains("syntax error")) return new SqlServerError(102, "Incorrect syntax near the end of the statement.");
            // Other SQLite messages go out as error 50000 with SQLite's own wording, rather than a
            // SQL Server error number and text.
            var text = msg.Replace("\r", "").Split('\n').Last(l => l.Trim().Length > 0 || true).Trim();
            return new SqlServerError(50000, text.Length > 0 ? text : msg);
        }
    }
}
