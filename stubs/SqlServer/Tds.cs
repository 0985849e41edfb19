// Part of the stand-in for SQL Server (used only for tests and the example).
// TDS 7.4 building blocks: reading a request message, writing tokens, TYPE_INFO and value encoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A SQL Server type as TDS describes it (TYPE_INFO).</summary>
    internal sealed class TypeInfo
    {
        /// <summary>
        /// Decodes the parameter part of client requests and encodes the token stream the server
        /// sends back, in TDS 7.4 form. TypeInfo holds a column or parameter type. TdsReader walks
        /// a message payload through ALL_HEADERS, TYPE_INFO and values, turning them into CLR
        /// objects. TdsWriter appends tokens and values to its MemoryStream, converting loose CLR
        /// values such as strings, numbers and dates into the type being written.
        /// </summary>
        public byte Tds;          // TDS type byte
        public int MaxLen;        // bytes; 0xFFFF for PLP (max) types
        public byte Prec, Scale;
        public byte[] Collation = Tds7.Collation;
        public string TvpTypeName; // for TVPs (0xF3)
        public List<TypeInfo> TvpColumns;
        public List<object[]> TvpRows;

        public bool IsPlp => MaxLen == 0xFFFF && (Tds == 0xE7 || Tds == 0xA5 || Tds == 0xA7) || Tds == 0xF1;

        public static TypeInfo Int(int len) => new TypeInfo { Tds = 0x26, MaxLen = len };
        public static TypeInfo Bit() => new TypeInfo { Tds = 0x68, MaxLen = 1 };
        public static TypeInfo Float(int len) => new TypeInfo { Tds = 0x6D, MaxLen = len };
        public static TypeInfo DateTime() => new TypeInfo { Tds = 0x6F, MaxLen = 8 };
        public static TypeInfo Guid() => new TypeInfo { Tds = 0x24, MaxLen = 16 };
        public static TypeInfo Money() => new TypeInfo { Tds = 0x6E, MaxLen = 8 };
        public static TypeInfo Decimal(int p, int s) => new TypeInfo { Tds = 0x6A, MaxLen = 17, Prec = (byte)p, Scale = (byte)s };
        /// <summary>chars: 1..4000, or -1 for NVARCHAR(MAX).</summary>
        public static TypeInfo NVarChar(int chars) => new TypeInfo { Tds = 0xE7, MaxLen = chars < 0 || chars > 4000 ? 0xFFFF : Math.Max(1, chars) * 2 };
        public static TypeInfo VarBinary(int len) => new TypeInfo { Tds = 0xA5, MaxLen = len < 0 || len > 8000 ? 0xFFFF : Math.Max(1, len) };

        /// <summary>Parses a SQL Server type name such as "int", "NVARCHAR(50)", "decimal(10,2)"; null when unknown.</summary>
        public static TypeInfo FromSqlName(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) return null;
            var m = System.Text.RegularExpressions.Regex.Match(decl.Trim(), @"^\[?(\w+)\]?\s*(?:\(\s*(-?\w+)\s*(?:,\s*(\d+)\s*)?\))?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            string n = m.Groups[1].Value.ToUpperInvariant();
            string a = m.Groups[2].Value; int size = a.Equals("MAX", StringComparison.OrdinalIgnoreCase) || a == "-1" ? -1 : (int.TryParse(a, out var v) ? v : 0);
            int scale = int.TryParse(m.Groups[3].Value, out var sc) ? sc : 0;
            switch (n)
            {
                case "INT": return Int(4);
                case "BIGINT": return Int(8);
                case "SMALLINT": return Int(2);
                case "TINYINT": return Int(1);
                case "BIT": case "BOOLEAN": return Bit();
                // Date, datetime2, smalldatetime and datetimeoffset all become the 8-byte datetime
                // type here. Their values therefore go out with datetime's range and 1/300-second
                // resolution, and any offset is dropped when a value is written. SQL Server keeps
                // each of these as its own type.
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATE": case "DATETIMEOFFSET": return DateTime();
                case "UNIQUEIDENTIFIER": case "GUID": return Guid();
                case "DECIMAL": case "NUMERIC": return Decimal(size > 0 ? Math.Min(size, 38) : 18, scale);
                case "MONEY": case "SMALLMONEY": return Money();
                case "FLOAT": case "DOUBLE": return Float(8);
                case "REAL": return Float(4);
                // Char, varchar, nchar and sysname all become nvarchar, so text is always sent as
                // Unicode. Fixed-length char values are not padded with spaces, as SQL Server pads
                // them. A sysname with no length gets 4000 characters, where SQL Server's sysname
                // is nvarchar(128).
                case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR": case "SYSNAME":
                    return NVarChar(a == "" ? 4000 : size);
                // Text, ntext and xml are reported as nvarchar(max) rather than as their own
                // types, and image likewise becomes varbinary(max) below.
                case "NTEXT": case "TEXT": case "XML": return NVarChar(-1);
                case "VARBINARY": case "BINARY": return VarBinary(a == "" ? 8000 : size);
                case "IMAGE": return VarBinary(-1);
                case "TIMESTAMP": case "ROWVERSION": return VarBinary(8);
                case "SQL_VARIANT": return new TypeInfo { Tds = 0x62, MaxLen = 8016 };
                default: return null;
            }
        }
    }

    internal static class Tds7
    {
        // SQL_Latin1_General_CP1_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
        static Encoding ansi;
        public static Encoding Ansi
        {
            get
            {
                if (ansi == null) { try { ansi = Encoding.GetEncoding(1252); } catch { ansi = Encoding.GetEncoding(28591); } }
                return ansi;
            }
        }
    }

    /// <summary>Reads the payload of one TDS message.</summary>
    internal sealed class TdsReader
    {
        readonly byte[] b; public int Pos;
        public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
        public bool Eof => Pos >= b.Length;
        public int Remaining => b.Length - Pos;
        public byte Byte() => b[Pos++];
        public byte Peek() => b[Pos];
        public ushort UShort() { var v = BitConverter.ToUInt16(b, Pos); Pos += 2; return v; }
        public int Int() { var v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
        public uint UInt() { var v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
        public long Long() { var v = BitConverter.ToInt64(b, Pos); Pos += 8; return v; }
        public ulong ULong() { var v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Ucs2(int bytes) { var s = Encoding.Unicode.GetString(b, Pos, bytes); Pos += bytes; return s; }
        public string BVarChar() => Ucs2(Byte() * 2);
        public string UsVarChar() => Ucs2(UShort() * 2);

        /// <summary>Skips ALL_HEADERS, returning the transaction descriptor if present.</summary>
        public long AllHeaders()
        {
            long tx = 0;
            int start = Pos, total = Int();
            while (Pos < start + total)
            {
                int hstart = Pos, len = Int(); ushort type = UShort();
                if (type == 2) tx = Long();
                Pos = hstart + len;
            }
            Pos = start + total;
            return tx;
        }

        public TypeInfo ReadTypeInfo()
        {
            var t = new TypeInfo { Tds = Byte() };
            switch (t.Tds)
            {
                case 0x30: case 0x32: t.MaxLen = 1; break;
                case 0x34: t.MaxLen = 2; break;
                case 0x38: case 0x3A: case 0x3B: case 0x7A: t.MaxLen = 4; break;
                case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.MaxLen = 8; break;
                case 0x1F: break;
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: t.MaxLen = Byte(); break;
                case 0x37: case 0x3F: case 0x6A: case 0x6C: t.MaxLen = Byte(); t.Prec = Byte(); t.Scale = Byte(); break;
                case 0x28: t.MaxLen = 3; break;
                case 0x29: case 0x2A: case 0x2B: t.Scale = Byte(); break;
                case 0xA5: case 0xAD: t.MaxLen = UShort(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.MaxLen = UShort(); t.Collation = Bytes(5); break;
                case 0x22: t.MaxLen = Int(); break;
                case 0x23: case 0x63: t.MaxLen = Int(); t.Collation = Bytes(5); break;
                case 0x62: t.MaxLen = Int(); break;
                case 0xF1:
                    if (Byte() != 0) { BVarChar(); BVarChar(); UsVarChar(); }
                    break;
                case 0xF3:
                    {
                        BVarChar(); string schema = BVarChar(), name = BVarChar();
                        t.TvpTypeName = schema.Length > 0 ? schema + "." + name : name;
                        t.TvpColumns = new List<TypeInfo>();
                        int n = UShort();
                        if (n != 0xFFFF)
                            for (int i = 0; i < n; i++) { UInt(); UShort(); t.TvpColumns.Add(ReadTypeInfo()); BVarChar(); }
                        while (true)
                        {
                            byte tok = Byte();
                            if (tok == 0) break;
                            if (tok == 0x10) { int c = UShort(); Pos += c * 2; }
                            else if (tok == 0x11) { int c = UShort(); Pos += c * 3; }
                            else throw new InvalidDataException("TVP metadata token " + tok);
                        }
                        break;
                    }
                default: throw new NotSupportedException("TDS type 0x" + t.Tds.ToString("X2"));
            }
            return t;
        }

        byte[] Plp()
        {
            ulong total = ULong();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true) { int n = Int(); if (n == 0) break; ms.Write(b, Pos, n); Pos += n; }
            return ms.ToArray();
        }

        /// <summary>Reads a parameter (or TVP cell) value of the given type as a CLR value, null for NULL.</summary>
        public object ReadValue(TypeInfo t)
        {
            switch (t.Tds)
            {
                case 0x1F: return null;
                case 0x30: return Byte();
                case 0x32: return Byte() != 0;
                case 0x34: return (short)UShort();
                case 0x38: return Int();
                case 0x7F: return Long();
                case 0x3B: { var v = BitConverter.ToSingle(b, Pos); Pos += 4; return v; }
                case 0x3E: { var v = BitConverter.ToDouble(b, Pos); Pos += 8; return v; }
                case 0x3A: case 0x3D: case 0x3C: case 0x7A: return Fixed(t.Tds, t.MaxLen);
                case 0xF3:
                    {
                        t.TvpRows = new List<object[]>();
                        while (Byte() == 0x01)
                        {
                            var row = new object[t.TvpColumns.Count];
                            for (int i = 0; i < row.Length; i++) row[i] = ReadValue(t.TvpColumns[i]);
                            t.TvpRows.Add(row);
                        }
                        return t.TvpRows;
                    }
            }
            byte[] data;
            switch (t.Tds)
            {
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    if (t.MaxLen == 0xFFFF) data = Plp();
                    else { int n = UShort(); data = n == 0xFFFF ? null : Bytes(n); }
                    break;
                case 0xF1: data = Plp(); break;
                case 0x22: case 0x23: case 0x63: case 0x62:
                    { int n = Int(); data = n == -1 ? null : Bytes(n); if (t.Tds == 0x62 && n == 0) data = null; break; }
                default: { int n = Byte(); data = n == 0 ? null : Bytes(n); break; }
            }
            if (data == null) return null;
            return Decode(t, data);
        }

        object Fixed(byte tds, int len) { var d = Bytes(len); return Decode(new TypeInfo { Tds = tds, MaxLen = len }, d); }

        static object Decode(TypeInfo t, byte[] d)
        {
            switch (t.Tds)
            {
                case 0x26:
                    switch (d.Length) { case 1: return d[0]; case 2: return BitConverter.ToInt16(d, 0); case 4: return BitConverter.ToInt32(d, 0); default: return BitConverter.ToInt64(d, 0); }
                case 0x68: return d[0] != 0;
                case 0x6D: return d.Length == 4 ? (object)BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
                case 0x6E: case 0x3C: case 0x7A:
                    if (d.Length == 4) return BitConverter.ToInt32(d, 0) / 10000m;
                    return (((long)BitConverter.ToInt32(d, 0) << 32) | BitConverter.ToUInt32(d, 4)) / 10000m;
                case 0x6F: case 0x3D: case 0x3A:
                    if (d.Length == 4) return Tds7.Base1900.AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2));
                    return Tds7.Base1900.AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) / 0.3));
                case 0x24: return new Guid(d);
                case 0x37: case 0x3F: case 0x6A: case 0x6C:
                    {
                        var bits = new int[4];
                        for (int i = 0; i < (d.Length - 1) / 4; i++) bits[i] = BitConverter.ToInt32(d, 1 + i * 4);
                        if (bits[3] != 0 || t.Scale > 28) // beyond System.Decimal: approximate as double
                        {
                            double dv = 0; for (int i = 3; i >= 0; i--) dv = dv * 4294967296.0 + (uint)bits[i];
                            return (d[0] == 0 ? -dv : dv) / Math.Pow(10, t.Scale);
                        }
                        return new decimal(bits[0], bits[1], bits[2], d[0] == 0, t.Scale);
                    }
                case 0x28: return DateFrom3(d, 0);
                case 0x29: return new DateTime(TimeTicks(d, 0, d.Length, t.Scale)).TimeOfDay;
                case 0x2A: { int tl = d.Length - 3; return DateFrom3(d, tl).AddTicks(TimeTicks(d, 0, tl, t.Scale)); }
                case 0x2B:
                    {
                        int tl = d.Length - 5; var utc = DateFrom3(d, tl).AddTicks(TimeTicks(d, 0, tl, t.Scale));
                        return utc.AddMinutes(BitConverter.ToInt16(d, d.Length - 2));
                    }
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(d);
                case 0xF1: return Encoding.Unicode.GetString(d).TrimStart('\uFEFF'); // xml keeps no byte-order mark
                case 0xA7: case 0xAF: case 0x23: return Tds7.Ansi.GetString(d);
                case 0x62: return DecodeVariant(d);
                default: return d;
            }
        }

        /// <summary>A sql_variant value: base type, property bytes, then the value in that base type's form.</summary>
        static object DecodeVariant(byte[] d)
        {
            if (d.Length < 2) return null;
            var data = new byte[d.Length - 2 - d[1]];
            Array.Copy(d, 2 + d[1], data, 0, data.Length);
            TypeInfo t;
            switch (d[0])
            {
                case 0x30: case 0x34: case 0x38: case 0x7F: t = TypeInfo.Int(data.Length); break;
                case 0x32: t = TypeInfo.Bit(); break;
                case 0x3B: case 0x3E: t = TypeInfo.Float(data.Length); break;
                case 0x3D: t = TypeInfo.DateTime(); break;
                default: t = new TypeInfo { Tds = d[0] }; break;
            }
            return Decode(t, data);
        }

        static DateTime DateFrom3(byte[] d, int o) => new DateTime(1, 1, 1).AddDays(d[o] | d[o + 1] << 8 | d[o + 2] << 16);
        static long TimeTicks(byte[] d, int o, int len, int scale)
        {
            long v = 0; for (int i = len - 1; i >= 0; i--) v = (v << 8) | d[o + i];
            for (int i = scale; i < 7; i++) v *= 10;
            return v;
        }
    }

    /// <summary>Builds a token stream (the payload of a tabular-result message).</summary>
    internal sealed class TdsWriter
    {
        public readonly MemoryStream Ms = new MemoryStream();
        public void Byte(int v) => Ms.WriteByte((byte)v);
        public void Bytes(byte[] b) => Ms.Write(b, 0, b.Length);
        public void UShort(int v) { Byte(v); Byte(v >> 8); }
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));
        public void BVarChar(string s) { s = s ?? ""; Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s = s ?? ""; UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            var nb = Encoding.Unicode.GetBytes(newValue); var ob = Encoding.Unicode.GetBytes(oldValue);
            Byte(0xE3); UShort(3 + nb.Length + ob.Length); Byte(type);
            Byte(newValue.Length); Bytes(nb); Byte(oldValue.Length); Bytes(ob);
        }
        public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length); Byte(type);
            Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue);
        }
        public void Done(int token, int status, int curCmd, long count)
        {
            Byte(token); UShort(status); UShort(curCmd); Long(count);
        }
        public void Error(int number, int state, int cls, string message, string proc = "", int line = 1)
        {
            var body = new TdsWriter();
            // The server name in each error is the fixed text STANDIN, where SQL Server sends its
            // own instance name.
            body.Int(number); body.Byte(state); body.Byte(cls); body.UsVarChar(message); body.BVarChar("STANDIN"); body.BVarChar(proc ?? ""); body.Int(line);
            Byte(0xAA); UShort((int)body.Ms.Length); Bytes(body.Ms.ToArray());
        }

        public void TypeInfo(TypeInfo t)
        {
            Byte(t.Tds);
            switch (t.Tds)
            {
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: Byte(t.MaxLen); break;
                case 0x37: case 0x3F: case 0x6A: case 0x6C: Byte(t.MaxLen); Byte(t.Prec); Byte(t.Scale); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: Byte(t.Scale); break;
                case 0xA5: case 0xAD: UShort(t.MaxLen); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: UShort(t.MaxLen); Bytes(t.Collation); break;
                case 0xF1: Byte(0); break;
                case 0x62: Int(t.MaxLen); break;
                default: throw new NotSupportedException("writing TDS type 0x" + t.Tds.ToString("X2"));
            }
        }

        /// <summary>Writes a value (already any CLR value; converted here) in the form of the given TYPE_INFO.</summary>
        public void Value(TypeInfo t, object v)
        {
            if (v is DBNull) v = null;
            switch (t.Tds)
            {
                case 0x26:
                    if (v == null) { Byte(0); return; }
                    Byte(t.MaxLen);
                    switch (t.MaxLen)
                    {
                        case 1: Byte(Convert.ToByte(Num(v), CultureInfo.InvariantCulture)); break;
                        case 2: UShort(Convert.ToInt16(Num(v), CultureInfo.InvariantCulture)); break;
                        case 4: Int(Convert.ToInt32(Num(v), CultureInfo.InvariantCulture)); break;
                        default: Long(Convert.ToInt64(Num(v), CultureInfo.InvariantCulture)); break;
                    }
                    return;
                case 0x68:
                    if (v == null) { Byte(0); return; }
                    Byte(1); Byte(ToBool(v) ? 1 : 0); return;
                case 0x6D:
                    if (v == null) { Byte(0); return; }
                    var dbl = Convert.ToDouble(Num(v), CultureInfo.InvariantCulture);
                    if (t.MaxLen == 4) { Byte(4); Bytes(BitConverter.GetBytes((float)dbl)); } else { Byte(8); Bytes(BitConverter.GetBytes(dbl)); }
                    return;
                case 0x6E:
                    {
                        if (v == null) { Byte(0); return; }
                        long m = (long)Math.Round(Convert.ToDecimal(Num(v), CultureInfo.InvariantCulture) * 10000m);
                        if (t.MaxLen == 4) { Byte(4); Int((int)m); } else { Byte(8); Int((int)(m >> 32)); Int((int)m); }
                        return;
                    }
                case 0x6F:
                    {
                        if (v == null) { Byte(0); return; }
                        var d = ToDateTime(v);
                        if (t.MaxLen == 4)
                        {
                            var mins = (int)Math.Round((d - Tds7.Base1900).TotalMinutes);
                            Byte(4); UShort(mins / 1440); UShort(mins % 1440); return;
                        }
                        int days = (int)Math.Floor((d - Tds7.Base1900).TotalDays);
                        long ticks = (long)Math.Round((d - Tds7.Base1900.AddDays(days)).TotalMilliseconds * 0.3);
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        Byte(8); Int(days); Int((int)ticks); return;
                    }
                case 0x28: case 0x2A:
                    {
                        if (v == null) { Byte(0); return; }
                        var d = ToDateTime(v);
                        int tl = t.Tds == 0x28 ? 0 : (t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5);
                        Byte(tl + 3);
                        if (tl > 0)
                        {
                            long units = d.TimeOfDay.Ticks; for (int i = t.Scale; i < 7; i++) units /= 10;
                            for (int i = 0; i < tl; i++) { Byte((int)(units & 0xFF)); units >>= 8; }
                        }
                        int dd = (int)(d.Date - new DateTime(1, 1, 1)).TotalDays;
                        Byte(dd); Byte(dd >> 8); Byte(dd >> 16); return;
                    }
                case 0x24:
                    if (v == null) { Byte(0); return; }
                    Byte(16); Bytes(ToGuid(v).ToByteArray()); return;
                case 0x37: case 0x3F: case 0x6A: case 0x6C:
                    {
                        if (v == null) { Byte(0); return; }
                        decimal dec = Math.Round(Convert.ToDecimal(Num(v), CultureInfo.InvariantCulture), Math.Min((int)t.Scale, 28), MidpointRounding.AwayFromZero);
                        decimal scaled = decimal.Truncate(dec * Pow10(t.Scale));
                        var bits = decimal.GetBits(scaled);
                        // Every decimal is written as 17 bytes, with the top 32 bits zero. SQL
                        // Server sends 5, 9, 13 or 17 bytes, depending on the column's precision.
                        Byte(17); Byte(scaled >= 0 ? 1 : 0); Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                        return;
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: case 0xF1:
                    {
                        byte[] data = null;
                        if (v != null)
                        {
                            if (t.Tds == 0xA5 || t.Tds == 0xAD) data = ToBytes(v);
                            else
                            {
                                string s = ToText(v);
                                data = (t.Tds == 0xA7 || t.Tds == 0xAF) ? Tds7.Ansi.GetBytes(s) : Encoding.Unicode.GetBytes(s);
                            }
                        }
                        if (t.IsPlp)
                        {
                            if (data == null) { Long(-1); return; }
                            Long(data.Length);
                            for (int o = 0; o < data.Length; o += 8000) { int n = Math.Min(8000, data.Length - o); Int(n); Ms.Write(data, o, n); }
                            Int(0); return;
                        }
                        if (data == null) { UShort(0xFFFF); return; }
                        int len = Math.Min(data.Length, t.MaxLen);
                        if (t.Tds == 0xE7 || t.Tds == 0xEF) len &= ~1;
                        UShort(len); Ms.Write(data, 0, len); return;
                    }
                case 0x62:
                    if (v == null) { Int(0); return; }
                    Int(((byte[])v).Length); Bytes((byte[])v); return;
                default: throw new NotSupportedException("value of TDS type 0x" + t.Tds.ToString("X2"));
            }
        }

        /// <summary>A value as a sql_variant of base type t (as DecodeVariant reads it): base type, property bytes, then the value.</summary>
        public static byte[] Variant(TypeInfo t, object v)
        {
            var o = new TdsWriter();
            switch (t.Tds)
            {
                case 0x26: o.Byte(t.MaxLen == 1 ? 0x30 : t.MaxLen == 2 ? 0x34 : t.MaxLen == 4 ? 0x38 : 0x7F); o.Byte(0); break;
                case 0x68: o.Byte(0x32); o.Byte(0); break;
                case 0x6D: o.Byte(t.MaxLen == 4 ? 0x3B : 0x3E); o.Byte(0); break;
                case 0x6F: o.Byte(0x3D); o.Byte(0); break;
                case 0x24: o.Byte(0x24); o.Byte(0); break;
                case 0xE7: o.Byte(0xE7); o.Byte(7); o.Bytes(t.Collation); o.UShort(t.MaxLen); break;
                default: throw new NotSupportedException("sql_variant of TDS type 0x" + t.Tds.ToString("X2"));
            }
            var value = new TdsWriter(); value.Value(t, v);
            int skip = t.Tds == 0xE7 ? 2 : 1; // the value's length prefix
            o.Ms.Write(value.Ms.ToArray(), skip, (int)value.Ms.Length - skip);
            return o.Ms.ToArray();
        }

        static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }
        static object Num(object v)
        {
            if (v is bool b) return b ? 1 : 0;
            if (v is string s) return decimal.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return v;
        }

        public static bool ToBool(object v)
        {
            if (v is bool b) return b;
            if (v is string s)
            {
                s = s.Trim();
                if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                return decimal.Parse(s, CultureInfo.InvariantCulture) != 0;
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
        }

        static readonly string[] DateFormats = {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm",
            "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss.FFFFFFFK", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK", "yyyyMMdd HH:mm:ss.FFFFFFF" };
        public static DateTime ToDateTime(object v)
        {
            if (v is DateTime d) return d;
            if (v is DateTimeOffset o) return o.DateTime;
            if (v is string s)
            {
                if (DateTime.TryParseExact(s.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
                return DateTime.Parse(s, CultureInfo.InvariantCulture);
            }
            if (v is double || v is float) return DateTime.FromOADate(Convert.ToDouble(v) - 2415018.5); // julian day number
            if (v is long || v is int) return DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(v)).UtcDateTime;
            throw new InvalidCastException("not a date: " + v);
        }

        public static Guid ToGuid(object v)
        {
            if (v is Guid g) return g;
            if (v is byte[] b && b.Length == 16) return new Guid(b);
            return new Guid(ToText(v).Trim());
        }

        public static byte[] ToBytes(object v)
        {
            if (v is byte[] b) return b;
            if (v is Guid g) return g.ToByteArray();
            if (v is string s) return Encoding.UTF8.GetBytes(s);
            if (v is long l) return BitConverter.GetBytes(l);
            return Encoding.UTF8.GetBytes(ToText(v));
        }

        public static string ToText(object v)
        {
            switch (v)
            {
                case string s: return s;
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case bool b: return b ? "1" : "0";
                case byte[] bytes: return Encoding.UTF8.GetString(bytes);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return v.ToString();
            }
        }
    }
}
