// Part of the stand-in for SQL Server (used only for tests and the example).
// T-SQL -> SQLite: statement splitting and a list of general rewrite rules, plus the SQL functions
// the rewritten text relies on. To add a rule: add one method (string -> string) to Rules below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal static class Rewrites
    {
        const RegexOptions RX = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        const char M = '\u0001';

        /// <summary>The rules, applied in order to each T-SQL statement (after comments are stripped).</summary>
        static readonly Func<string, string>[] Rules =
        {
            ThreePartNames,
            s => Rx(s, @"(?:\[dbo\]|(?<![\w\]\.])dbo)\s*\.\s*(?=[\[\w""])", ""),                   // dbo. schema
            s => Rx(s, @"\s+WITH\s*\(\s*(?:NOLOCK|READUNCOMMITTED|ROWLOCK|UPDLOCK|HOLDLOCK|READPAST|NOWAIT|TABLOCKX?|PAGLOCK|XLOCK|INDEX\s*\(\s*[\w\[\]]+\s*\))(?:\s*,\s*(?:NOLOCK|READUNCOMMITTED|ROWLOCK|UPDLOCK|HOLDLOCK|READPAST|NOWAIT|TABLOCKX?|PAGLOCK|XLOCK|INDEX\s*\(\s*[\w\[\]]+\s*\)))*\s*\)", " "),
            s => Rx(s, @"\s*\(\s*NOLOCK\s*\)", ""),
            s => Rx(s, @"(?<![\w@#$])N(?=')", ""),                                                  // N'..' -> '..'
            s => Rx(s, @"\bISNULL\s*\(", "IFNULL("),
            s => Rx(s, @"\bLEN\s*\(", "LENGTH("),
            s => Rx(s, @"\b(?:GETDATE|SYSDATETIME|CURRENT_TIMESTAMP)\s*\(\s*\)|\bCURRENT_TIMESTAMP\b", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"),
            s => Rx(s, @"\b(?:GETUTCDATE|SYSUTCDATETIME)\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now')"),
            s => Rx(s, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()"),
            s => Rx(s, @"@@ROWCOUNT\b", "changes()"),
            s => Rx(s, @"@@ERROR\b", "0"),
            s => Rx(s, @"@@(VERSION|SPID|TRANCOUNT|SERVERNAME|LANGUAGE)\b", "@__$1"),              // bound by the engine
            s => Rx(s, @"\bDB_NAME\s*\(\s*\)", "@__DBNAME"),
            s => Rx(s, @"\b(DATEADD|DATEDIFF|DATEPART|DATENAME)\s*\(\s*(\w+)\s*,", "$1('$2',"),      // datepart keyword -> text
            s => Rx(s, @"(?<=')(\s*)\+(?!=)", "$1||"),                                             // 'lit' + x
            s => Rx(s, @"\+(?=\s*')", "||"),                                                       // x + 'lit'
            TypedAlias,
            Convert_,
            Cast_,
            CharIndex,
            Top,
            TableFunctions,
            TempTables,
            SysColumns,
            SelectAliasAssignment,
            Pivot,
            UsDateLiterals,
            ZeroDates,
        };

        public static string Apply(string stmt)
        {
            foreach (var r in Rules) stmt = r(stmt);
            return stmt;
        }

        // ---- rules --------------------------------------------------------------------------------

        static string ThreePartNames(string s)
        {
            s = Rx(s, @"\[?EncoreWarehouse\]?\s*\.\s*(?:\[?dbo\]?)?\s*\.\s*", "EncoreWarehouse.");
            return Rx(s, @"\[?Encore(?:DB|Cache)\]?\s*\.\s*(?:\[?dbo\]?)?\s*\.\s*", "main.");
        }

        /// <summary>A top-level CONVERT(type, ..) AS [x] / CAST(.. AS type) AS [x] keeps its SQL Server type: alias [x::type].</summary>
        static string TypedAlias(string s)
        {
            var mask = Mask(s, true);
            var starts = Regex.Matches(mask, @"(?<![\w.])(CONVERT|CAST)\s*\(", RX).Cast<Match>().Reverse().ToList();
            foreach (var m in starts)
            {
                mask = Mask(s, true);
                int depth = 0;
                for (int i = 0; i < m.Index; i++) { if (mask[i] == '(') depth++; else if (mask[i] == ')') depth--; }
                int open = m.Index + m.Length - 1, close = MatchParen(mask, open);
                if (depth != 0 || close < 0) continue;
                var alias = Regex.Match(s.Substring(close + 1), @"^\s+AS\s+(\[[^\]]*\]|""[^""]*""|\w+)", RX);
                if (!alias.Success || alias.Groups[1].Value.Contains("::")) continue;
                var args = SplitTopLevel(s.Substring(open + 1, close - open - 1), ',');
                string type;
                if (m.Groups[1].Value.ToUpperInvariant() == "CONVERT") type = args[0].Trim();
                else
                {
                    var am = Regex.Matches(Mask(args[0], true), @"\bAS\b", RX);
                    if (am.Count == 0) continue;
                    type = args[0].Substring(am[am.Count - 1].Index + 2).Trim();
                }
                string name = alias.Groups[1].Value.Trim('[', ']', '"');
                int at = close + 1 + alias.Groups[1].Index;
                s = s.Substring(0, at) + "[" + name + "::" + type + "]" + s.Substring(at + alias.Groups[1].Length);
            }
            return s;
        }

        /// <summary>CONVERT(type, expr [, style]) -> CAST(expr AS affinity) (or expr for date/guid types).</summary>
        static string Convert_(string s) => EachCall(s, "CONVERT", (args, orig) =>
            args.Count < 2 ? orig : CastTo(args[1], args[0]));

        /// <summary>CAST(expr AS sqlservertype) -> CAST(expr AS affinity).</summary>
        static string Cast_(string s) => EachCall(s, "CAST", (args, orig) =>
        {
            if (args.Count != 1) return orig;
            var inner = args[0]; var mask = Mask(inner, true);
            var ms = Regex.Matches(mask, @"\bAS\b", RX);
            if (ms.Count == 0) return orig;
            var last = ms[ms.Count - 1];
            return CastTo(inner.Substring(0, last.Index), inner.Substring(last.Index + 2));
        });

        /// <summary>
        /// Only the type name's first word is used, so a length such as VARCHAR(3) is ignored and
        /// text is not cut to that length as SQL Server does. CONVERT's style argument is never
        /// passed in, so styled conversions are not formatted the way SQL Server formats them.
        /// </summary>
        static string CastTo(string expr, string type)
        {
            var m = Regex.Match(type.Trim(), @"^\[?(\w+)", RX);
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                case "INT": case "BIGINT": case "SMALLINT": case "TINYINT": case "BIT": case "INTEGER": return "CAST(" + expr.Trim() + " AS INTEGER)";
                case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return "CAST(" + expr.Trim() + " AS NUMERIC)";
                case "FLOAT": case "REAL": return "CAST(" + expr.Trim() + " AS REAL)";
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME": case "XML": return "CAST(" + expr.Trim() + " AS TEXT)";
                case "VARBINARY": case "BINARY": case "IMAGE": case "BLOB": return "CAST(" + expr.Trim() + " AS BLOB)";
                case "DATE": return "date(" + expr.Trim() + ")";
                default: return "(" + expr.Trim() + ")"; // datetime, uniqueidentifier, ...: value kept as it is
            }
        }

        /// <summary>CHARINDEX(find, text) -> INSTR(text, find).</summary>
        static string CharIndex(string s) => EachCall(s, "CHARINDEX", (a, orig) => a.Count == 2 ? "INSTR(" + a[1] + "," + a[0] + ")" : orig);

        /// <summary>SELECT [DISTINCT] TOP (n) ... -> SELECT [DISTINCT] ... LIMIT n, LIMIT placed at the end of that SELECT.</summary>
        static string Top(string s)
        {
            var re = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*([^()]+?)\s*\)|(\d+|@\w+))(\s+PERCENT)?(\s+WITH\s+TIES)?", RX);
            for (int guard = 0; guard < 100; guard++)
            {
                var mask = Mask(s, true);
                var m = re.Match(mask);
                if (!m.Success) return s;
                string n = m.Groups[2].Success ? s.Substring(m.Groups[2].Index, m.Groups[2].Length) : m.Groups[3].Value;
                int depth = 0;
                for (int i = 0; i < m.Index; i++) { if (mask[i] == '(') depth++; else if (mask[i] == ')') depth--; }
                int end = s.Length, d = depth;
                for (int i = m.Index + m.Length; i < mask.Length; i++)
                {
                    if (mask[i] == '(') d++;
                    else if (mask[i] == ')') { if (--d < depth) { end = i; break; } }
                }
                string body = s.Substring(m.Index + m.Length, end - (m.Index + m.Length)).TrimEnd();
                // TOP ... PERCENT and WITH TIES are matched but dropped, so the statement always
                // ends in LIMIT n rows; SQL Server instead returns n percent of the rows, or extra
                // rows that tie on the ORDER BY values.
                s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + body + " LIMIT " + n + (end < s.Length ? s.Substring(end) : "");
            }
            return s;
        }

        // ---- rules for T-SQL batches (temp tables, catalog probes, PIVOT, ...) ---------------------

        /// <summary>#temp tables: #name -> "#name"; CREATE TABLE #x -> CREATE TEMP TABLE; DROP TABLE #x -> DROP TABLE IF EXISTS.</summary>
        static string TempTables(string s)
        {
            s = Rx(s, @"(?<![\w""@#$])(##?[A-Za-z_]\w*)", "\"$1\"");
            // Global ##name tables become connection-local SQLite TEMP tables just like #name
            // ones, so unlike SQL Server another session cannot see them.
            s = Rx(s, @"\bCREATE\s+TABLE\s+(?=""#)", "CREATE TEMP TABLE ");
            return Rx(s, @"\bDROP\s+TABLE\s+(?=""#)", "DROP TABLE IF EXISTS temp.");
        }

        /// <summary>sys.columns -> the columns of the tables (object_id is the table's name; OBJECT_NAME gives it back).</summary>
        static string SysColumns(string s) =>
            Rx(s, @"\bsys\s*\.\s*columns\b", "(SELECT m.name AS object_id, c.name AS name, c.cid + 1 AS column_id FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type IN ('table', 'view'))");

        /// <summary>SELECT name = expr, ... -> SELECT expr AS name, ... (the T-SQL alias form, not @variables).</summary>
        static string SelectAliasAssignment(string s)
        {
            var mask = Mask(s, true);
            var starts = Regex.Matches(mask, @"\bSELECT\s+(?:DISTINCT\s+)?", RX).Cast<Match>().Reverse().ToList();
            foreach (var m in starts)
            {
                mask = Mask(s, true);
                int from = m.Index + m.Length, end = mask.Length, d = 0;
                for (int i = from; i < mask.Length; i++)
                {
                    if (mask[i] == '(') d++;
                    else if (mask[i] == ')') { if (--d < 0) { end = i; break; } }
                    else if (d == 0 && (i == 0 || !char.IsLetterOrDigit(mask[i - 1])) && Regex.IsMatch(mask.Substring(i, Math.Min(8, mask.Length - i)), @"^(FROM|INTO|WHERE|UNION|ORDER|GROUP)\b", RX)) { end = i; break; }
                }
                var items = SplitTopLevel(s.Substring(from, end - from), ',');
                bool changed = false;
                for (int k = 0; k < items.Count; k++)
                {
                    var im = Regex.Match(items[k], @"^(\s*)(\[[^\]]+\]|[A-Za-z_]\w*)\s*=(?!=)\s*(.+?)(\s*)$", RX | RegexOptions.Singleline);
                    if (!im.Success) continue;
                    items[k] = im.Groups[1].Value + im.Groups[3].Value + " AS " + im.Groups[2].Value + im.Groups[4].Value;
                    changed = true;
                }
                if (changed) s = s.Substring(0, from) + string.Join(",", items) + s.Substring(end);
            }
            return s;
        }

        /// <summary>
        /// FROM (subquery) a PIVOT (AGG(v) FOR k IN ([x], [y])) AS b -> FROM (SELECT other columns, AGG(CASE WHEN k = x THEN v END) AS [x], ...
        /// FROM (subquery) a GROUP BY other columns) AS b; the other columns are the subquery's output columns but v and k.
        /// </summary>
        static string Pivot(string s)
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var mask = Mask(s, true);
                var pm = Regex.Match(mask, @"\)\s*(?:AS\s+)?(\w+)\s+PIVOT\s*\(", RX);
                if (!pm.Success) return s;
                int subClose = pm.Index, subOpen = -1, d = 0;
                for (int i = subClose; i >= 0; i--) { if (mask[i] == ')') d++; else if (mask[i] == '(' && --d == 0) { subOpen = i; break; } }
                int pivOpen = pm.Index + pm.Length - 1, pivClose = MatchParen(mask, pivOpen);
                if (subOpen < 0 || pivClose < 0) return s;
                string sub = s.Substring(subOpen, subClose - subOpen + 1), subAlias = pm.Groups[1].Value;
                var spec = Regex.Match(s.Substring(pivOpen + 1, pivClose - pivOpen - 1), @"^\s*(\w+)\s*\(\s*(.+?)\s*\)\s*FOR\s+(\[?\w+\]?)\s+IN\s*\((.*)\)\s*$", RX | RegexOptions.Singleline);
                if (!spec.Success) return s;
                string agg = spec.Groups[1].Value, valueCol = spec.Groups[2].Value.Trim('[', ']'), keyCol = spec.Groups[3].Value.Trim('[', ']');
                var outer = Regex.Match(Mask(sub, true), @"^\(\s*SELECT\s+(?:DISTINCT\s+)?", RX);
                int listEnd = sub.Length - 1; d = 0;
                var subMask = Mask(sub, true);
                for (int i = outer.Length; i < subMask.Length - 1; i++)
                {
                    if (subMask[i] == '(') d++; else if (subMask[i] == ')') d--;
                    else if (d == 0 && !char.IsLetterOrDigit(subMask[i - 1]) && Regex.IsMatch(subMask.Substring(i, Math.Min(5, subMask.Length - i)), @"^FROM\b", RX)) { listEnd = i; break; }
                }
                var names = SplitTopLevel(sub.Substring(outer.Length, listEnd - outer.Length), ',').Select(it =>
                {
                    var t = it.Trim();
                    var a = Regex.Match(t, @"\bAS\s+(\[[^\]]+\]|\w+)\s*$", RX);
                    if (a.Success) return a.Groups[1].Value.Trim('[', ']');
                    var e = Regex.Match(t, @"^(\[[^\]]+\]|\w+)\s*=", RX);
                    if (e.Success) return e.Groups[1].Value.Trim('[', ']');
                    return Regex.Match(t, @"(\[[^\]]+\]|\w+)\s*$").Groups[1].Value.Trim('[', ']');
                }).Where(n => !n.Equals(valueCol, StringComparison.OrdinalIgnoreCase) && !n.Equals(keyCol, StringComparison.OrdinalIgnoreCase)).ToList();
                var cols = SplitTopLevel(spec.Groups[4].Value, ',').Select(v => v.Trim()).Select(v =>
                {
                    string raw = v.Trim('[', ']');
                    string lit = Regex.IsMatch(raw, @"^-?\d+(\.\d+)?$") ? raw : "'" + raw.Replace("'", "''") + "'";
                    return agg + "(CASE WHEN " + subAlias + ".[" + keyCol + "] = " + lit + " THEN " + subAlias + ".[" + valueCol + "] END) AS [" + raw + "]";
                });
                var tail = Regex.Match(s.Substring(pivClose + 1), @"^\s*(?:AS\s+)?(\w+)", RX);
                string outAlias = tail.Success && !Regex.IsMatch(tail.Groups[1].Value, @"^(WHERE|ORDER|GROUP|UNION|INNER|LEFT|JOIN|ON)$", RX) ? tail.Groups[1].Value : "pvt";
                int after = pivClose + 1 + (tail.Success && outAlias == tail.Groups[1].Value ? tail.Length : 0);
                string grouped = string.Join(", ", names.Select(n => subAlias + ".[" + n + "]"));
                string repl = "(SELECT " + (grouped.Length > 0 ? grouped + ", " : "") + string.Join(", ", cols) + " FROM " + sub + " " + subAlias
                              + (grouped.Length > 0 ? " GROUP BY " + grouped : "") + ") AS " + outAlias;
                s = s.Substring(0, subOpen) + repl + s.Substring(after);
            }
            return s;
        }

        /// <summary>'MM/DD/YYYY' date literals -> 'YYYY-MM-DD' (the text form dates are stored and compared in).</summary>
        static string UsDateLiterals(string s) =>
            Regex.Replace(s, @"'(\d{1,2})/(\d{1,2})/(\d{4})'", m => "'" + m.Groups[3].Value + "-" + m.Groups[1].Value.PadLeft(2, '0') + "-" + m.Groups[2].Value.PadLeft(2, '0') + "'");

        /// <summary>The number 0 as a date in DATEADD/DATEDIFF means 1900-01-01.</summary>
        static string ZeroDates(string s)
        {
            const string Zero = "'1900-01-01 00:00:00.000'";
            s = EachCall(s, "DATEDIFF", (a, orig) => a.Count == 3 ? "DATEDIFF(" + a[0] + "," + (a[1].Trim() == "0" ? Zero : a[1]) + "," + (a[2].Trim() == "0" ? Zero : a[2]) + ")" : orig);
            return EachCall(s, "DATEADD", (a, orig) => a.Count == 3 && a[2].Trim() == "0" ? "DATEADD(" + a[0] + "," + a[1] + "," + Zero + ")" : orig);
        }

        /// <summary>A table-valued function in a FROM/JOIN, [dbo.]fnX(a, b, ..), is read from the view fnX (in the catalog's
        /// Tables.sql) restricted to those arguments: (SELECT * FROM fnX WHERE Arg1 = a AND Arg2 = b ..).</summary>
        static string TableFunctions(string s)
        {
            var starts = Regex.Matches(Mask(s, false), @"\b(?:FROM|JOIN)\s+(\[?[A-Za-z_]\w*\]?)\s*\(", RX).Cast<Match>().Reverse().ToList();
            foreach (Match m in starts)
            {
                int open = m.Index + m.Length - 1, close = MatchParen(Mask(s, true), open);
                if (close < 0) continue;
                var args = SplitTopLevel(s.Substring(open + 1, close - open - 1), ',').Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
                string name = m.Groups[1].Value;
                string where = string.Join(" AND ", args.Select((a, i) => "Arg" + (i + 1) + " = " + a));
                string source = args.Count == 0 ? name : "(SELECT * FROM " + name + " WHERE " + where + ")";
                s = s.Substring(0, m.Groups[1].Index) + source + s.Substring(close + 1);
            }
            return s;
        }

        // ---- helpers for rules ----------------------------------------------------------------------

        /// <summary>Regex replace, matching only outside string literals.</summary>
        public static string Rx(string s, string pattern, string replacement)
        {
            var mask = Mask(s, false);
            var ms = Regex.Matches(mask, pattern, RX);
            if (ms.Count == 0) return s;
            var sb = new StringBuilder(); int last = 0;
            foreach (Match m in ms)
            {
                sb.Append(s, last, m.Index - last);
                // groups are taken from the original text
                sb.Append(Regex.Replace(replacement, @"\$(\d)", g => { var grp = m.Groups[int.Parse(g.Groups[1].Value)]; return grp.Success ? s.Substring(grp.Index, grp.Length) : ""; }));
                last = m.Index + m.Length;
            }
            sb.Append(s, last, s.Length - last);
            return sb.ToString();
        }

        /// <summary>Rewrites every call NAME(args...) (innermost last-first), giving the rewriter the top-level arguments.</summary>
        static string EachCall(string s, string name, Func<List<string>, string, string> rewrite)
        {
            var starts = Regex.Matches(Mask(s, true), @"(?<![\w.])" + name + @"\s*\(", RX).Cast<Match>().Select(m => (m.Index, m.Length)).Reverse().ToList();
            foreach (var (start, len) in starts)
            {
                var mask = Mask(s, true);
                int open = start + len - 1, close = MatchParen(mask, open);
                if (close < 0) continue;
                var args = SplitTopLevel(s.Substring(open + 1, close - open - 1), ',');
                string orig = s.Substring(start, close + 1 - start);
                s = s.Substring(0, start) + rewrite(args, orig) + s.Substring(close + 1);
            }
            return s;
        }

        static int MatchParen(string mask, int open)
        {
            int d = 0;
            for (int i = open; i < mask.Length; i++)
            {
                if (mask[i] == '(') d++;
                else if (mask[i] == ')' && --d == 0) return i;
            }
            return -1;
        }

        public static List<string> SplitTopLevel(string s, char sep)
        {
            var mask = Mask(s, true); var r = new List<string>(); int d = 0, start = 0;
            for (int i = 0; i < mask.Length; i++)
            {
                if (mask[i] == '(') d++; else if (mask[i] == ')') d--;
                else if (mask[i] == sep && d == 0) { r.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            r.Add(s.Substring(start));
            return r;
        }

        /// <summary>Same length as s, with the contents of '..' literals (and, if idents, of ".." and [..]) replaced by \u0001.</summary>
        public static string Mask(string s, bool idents)
        {
            var c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                char q = c[i], close;
                if (q == '\'') close = '\'';
                else if (idents && q == '"') close = '"';
                else if (idents && q == '[') close = ']';
                else continue;
                int j = i + 1;
                while (j < c.Length)
                {
                    if (c[j] == close) { if (close != ']' && j + 1 < c.Length && c[j + 1] == close) { c[j] = c[j + 1] = M; j += 2; continue; } break; }
                    c[j++] = M;
                }
                i = j;
            }
            return new string(c);
        }

        public static string StripComments(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\'' || ch == '"' || ch == '[')
                {
                    char close = ch == '[' ? ']' : ch; int j = i + 1;
                    while (j < s.Length && !(s[j] == close && !(close != ']' && j + 1 < s.Length && s[j + 1] == close))) j += (close != ']' && s[j] == close) ? 2 : 1;
                    j = Math.Min(j, s.Length - 1);
                    sb.Append(s, i, j - i + 1); i = j;
                }
                else if (ch == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; sb.Append('\n'); }
                else if (ch == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = end < 0 ? s.Length : end + 1; sb.Append(' ');
                }
                else sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>Splits SQLite SQL (comments stripped) at ';', keeping CREATE TRIGGER ... BEGIN ... END; together.</summary>
        public static List<string> SplitStatements(string s)
        {
            var mask = Mask(s, true); var r = new List<string>(); int start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i < s.Length && mask[i] != ';') continue;
                string stmt = s.Substring(start, i - start);
                if (i < s.Length && Regex.IsMatch(stmt, @"^\s*CREATE\s+(?:TEMP\w*\s+)?TRIGGER\b", RX) && !Regex.IsMatch(Mask(stmt, true), @"\bEND\s*$", RX)) continue;
                if (stmt.Trim().Length > 0) r.Add(stmt.Trim());
                start = i + 1;
            }
            return r;
        }

        static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "INSERT", "DELETE", "UPDATE", "SELECT", "SET", "DECLARE", "EXEC", "EXECUTE", "PRINT", "IF", "WHILE", "RETURN", "TRUNCATE",
            "USE", "CREATE", "DROP", "ALTER", "BEGIN", "COMMIT", "ROLLBACK", "WITH", "MERGE" };

        /// <summary>Splits T-SQL (comments stripped) into statements: at ';', GO lines, and where a new statement keyword begins.</summary>
        public static List<string> SplitTsql(string s)
        {
            var r = new List<string>();
            foreach (var part in SplitStatements(Regex.Replace(s, @"^\s*GO\s*$", ";", RX | RegexOptions.Multiline)))
            {
                var mask = Mask(part, true);
                var toks = Regex.Matches(mask, @"[A-Za-z_@#][\w@#$]*|\S").Cast<Match>().ToList();
                int depth = 0, start = 0, cases = 0; string first = null, prev = null; bool sawBody = false;
                for (int k = 0; k < toks.Count; k++)
                {
                    string t = toks[k].Value.ToUpperInvariant();
                    if (t == "(") { depth++; prev = t; continue; }
                    if (t == ")") { depth--; prev = t; continue; }
                    if (depth == 0 && t == "CASE") cases++;
                    else if (depth == 0 && t == "END" && cases > 0) cases--;
                    else if (depth == 0 && cases == 0 && (t == "END" || t == "ELSE") && first != "CREATE")
                    {
                        // control-of-flow: END and ELSE stand alone, so IF ... BEGIN ... END ELSE ... can be run block by block
                        var before = part.Substring(start, toks[k].Index - start).Trim();
                        if (before.Length > 0) r.Add(before);
                        r.Add(t);
                        start = toks[k].Index + toks[k].Length; first = null; sawBody = false; prev = t; continue;
                    }
                    if (depth == 0 && first != null && StatementStarts.Contains(t))
                    {
                        bool brk;
                        switch (t)
                        {
                            case "SELECT":
                                brk = prev != "UNION" && prev != "ALL" && prev != "EXCEPT" && prev != "INTERSECT" && prev != "AS"
                                      && !((first == "INSERT" || first == "WITH") && !sawBody) && first != "CREATE";
                                break;
                            case "UPDATE": case "DELETE": case "INSERT":
                                brk = prev != "ON" && prev != "FOR" && prev != "OF" && prev != "THEN" && prev != "AFTER" && prev != "," && first != "MERGE"; break;
                            case "SET": brk = first != "UPDATE" && first != "MERGE"; break;
                            case "WITH": brk = k + 2 < toks.Count && Regex.IsMatch(toks[k + 1].Value, @"^\w") && (toks[k + 2].Value.ToUpperInvariant() == "AS" || toks[k + 2].Value == "("); break;
                            case "BEGIN": brk = first != "CREATE"; break;
                            default: brk = first != "CREATE" && !(first == "ALTER" && (t == "DROP" || t == "ALTER")); break;
                        }
                        if (brk)
                        {
                            var stmt = part.Substring(start, toks[k].Index - start).Trim();
                            if (stmt.Length > 0) r.Add(stmt);
                            start = toks[k].Index; first = t; sawBody = false; prev = t; continue;
                        }
                    }
                    if (first == null) first = t;
                    else if (first == "CREATE" && prev == "CREATE" && t == "TABLE") first = "CREATE TABLE"; // a table ends at its ")": the batch goes on
                    else if (depth == 0 && (t == "VALUES" || t == "SELECT" || t == "DEFAULT" || t == "EXEC")) sawBody = true;
                    prev = t;
                }
                var last = part.Substring(start).Trim();
                if (last.Length > 0) r.Add(last);
            }
            return r;
        }

        /// <summary>The distinct @names a statement uses as parameters (outside literals and quoted identifiers).</summary>
        public static List<string> ParamNames(string sql)
        {
            var r = new List<string>();
            foreach (Match m in Regex.Matches(Mask(sql, true), @"(?<![@\w$#])@[A-Za-z_#][\w#$]*"))
                if (!r.Contains(m.Value)) r.Add(m.Value);
            return r;
        }

        /// <summary>SELECT @a = e1, @b = e2 [FROM ...] -> SELECT e1 AS "@a", e2 AS "@b" [FROM ...] (an @-row).</summary>
        public static string AssignmentSelect(string stmt)
        {
            var mask = Mask(stmt, true);
            var sel = Regex.Match(mask, @"^\s*SELECT\s+", RX);
            int d = 0, end = stmt.Length;
            for (int i = sel.Length; i < mask.Length; i++)
            {
                if (mask[i] == '(') d++; else if (mask[i] == ')') d--;
                else if (d == 0 && Regex.IsMatch(mask.Substring(i), @"^\b(FROM|WHERE|GROUP|ORDER|HAVING|UNION)\b", RX) && (i == 0 || !char.IsLetterOrDigit(mask[i - 1]))) { end = i; break; }
            }
            var items = SplitTopLevel(stmt.Substring(sel.Length, end - sel.Length), ',').Select(it =>
            {
                var m = Regex.Match(it, @"^\s*(@\w+)\s*=\s*(.*?)\s*$", RX | RegexOptions.Singleline);
                return m.Success ? m.Groups[2].Value + " AS \"" + m.Groups[1].Value + "\"" : it;
            });
            return "SELECT " + string.Join(", ", items) + " " + stmt.Substring(end);
        }

        // ---- SQL functions the rewrites rely on (registered once for every connection) ---------------

        static bool registered;
        public static void RegisterFunctions()
        {
            if (registered) return;
            registered = true;
            foreach (var t in new[] { typeof(NewIdFunction), typeof(ServerPropertyFunction), typeof(DateAddFunction), typeof(DateDiffFunction), typeof(DatePartFunction), typeof(ObjectNameFunction), typeof(SqlVariantFunction) })
                SqliteFunction.RegisterFunction(t);
        }

        internal static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>
        /// Dateparts that SQL Server also accepts but that are not listed here, such as
        /// microsecond, nanosecond, iso_week and tzoffset, throw an ArgumentException in this stub.
        /// </summary>
        internal static string Part(object p)
        {
            switch (Convert.ToString(p, CultureInfo.InvariantCulture).ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "y";
                case "quarter": case "qq": case "q": return "q";
                case "month": case "mm": case "m": return "M";
                case "dayofyear": case "dy": case "y": return "dy";
                case "day": case "dd": case "d": return "d";
                case "week": case "wk": case "ww": return "w";
                case "weekday": case "dw": return "dw";
                case "hour": case "hh": return "h";
                case "minute": case "mi": case "n": return "mi";
                case "second": case "ss": case "s": return "s";
                case "millisecond": case "ms": return "ms";
                default: throw new ArgumentException("unknown datepart " + p);
            }
        }
    }

    /// <summary>
    /// The new GUID is returned as text, not as a uniqueidentifier value.
    /// </summary>
    [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
    internal sealed class NewIdFunction : SqliteFunction { public override object Invoke(object[] a) => Guid.NewGuid().ToString(); }

    [SqliteFunction(Name = "SERVERPROPERTY", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class ServerPropertyFunction : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            switch (Convert.ToString(a[0]).ToLowerInvariant())
            {
                // Each known property gives a fixed value rather than one read from a running
                // server. Names outside this list give null, as SQL Server does for a property it
                // does not know.
                case "productversion": return "13.0.4001.0";
                case "productlevel": return "SP1";
                case "edition": return "Developer Edition (64-bit)";
                case "engineedition": return 3L;
                case "servername": case "machinename": return "STANDIN";
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                default: return null;
            }
        }
    }

    [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class DateAddFunction : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[1] is DBNull || a[2] is DBNull || a[1] == null || a[2] == null) return null;
            var d = TdsWriter.ToDateTime(a[2]); var n = Convert.ToDouble(a[1], CultureInfo.InvariantCulture); int i = (int)n;
            switch (Rewrites.Part(a[0]))
            {
                case "y": d = d.AddYears(i); break;
                case "q": d = d.AddMonths(3 * i); break;
                case "M": d = d.AddMonths(i); break;
                case "w": d = d.AddDays(7 * i); break;
                case "h": d = d.AddHours(i); break;
                case "mi": d = d.AddMinutes(i); break;
                case "s": d = d.AddSeconds(i); break;
                case "ms": d = d.AddMilliseconds(i); break;
                default: d = d.AddDays(i); break;
            }
            // The result is text in the yyyy-MM-dd HH:mm:ss.fff form, not a datetime value as SQL
            // Server's DATEADD returns.
            return Rewrites.DateText(d);
        }
    }

    [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
    internal sealed class DateDiffFunction : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[1] is DBNull || a[2] is DBNull || a[1] == null || a[2] == null) return null;
            var x = TdsWriter.ToDateTime(a[1]); var y = TdsWriter.ToDateTime(a[2]);
            switch (Rewrites.Part(a[0]))
            {
                // Results are 64-bit numbers, so spans that overflow int, for which SQL Server's
                // DATEDIFF raises an error, come back here as plain values.
                case "y": return (long)(y.Year - x.Year);
                case "q": return (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3);
                case "M": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                case "w": return (long)Math.Floor(((y.Date.AddDays(-(int)y.DayOfWeek)) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7);
                case "h": return (long)(new DateTime(y.Year, y.Month, y.Day, y.Hour, 0, 0) - new DateTime(x.Year, x.Month, x.Day, x.Hour, 0, 0)).TotalHours;
                case "mi": return (long)Math.Round((y.AddSeconds(-y.Second).AddMilliseconds(-y.Millisecond) - x.AddSeconds(-x.Second).AddMilliseconds(-x.Millisecond)).TotalMinutes);
                case "s": return (long)Math.Round((y.AddMilliseconds(-y.Millisecond) - x.AddMilliseconds(-x.Millisecond)).TotalSeconds);
                case "ms": return (long)(y - x).TotalMilliseconds;
                default: return (long)(y.Date - x.Date).TotalDays;
            }
        }
    }

    [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class DatePartFunction : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            if (a[1] is DBNull || a[1] == null) return null;
            var d = TdsWriter.ToDateTime(a[1]);
            switch (Rewrites.Part(a[0]))
            {
                case "y": return (long)d.Year;
                case "q": return (long)((d.Month - 1) / 3 + 1);
                case "M": return (long)d.Month;
                case "dy": return (long)d.DayOfYear;
                // Weeks always start on Sunday and weekday numbers always count Sunday as 1. In
                // SQL Server both depend on SET DATEFIRST, whose us_english default of 7 gives the
                // same numbering.
                case "w": return (long)(CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
                case "dw": return (long)d.DayOfWeek + 1;
                case "h": return (long)d.Hour;
                case "mi": return (long)d.Minute;
                case "s": return (long)d.Second;
                case "ms": return (long)d.Millisecond;
                default: return (long)d.Day;
            }
        }
    }

    /// <summary>
    /// OBJECT_NAME returns a text argument unchanged and null for anything else, because the
    /// rewritten sys.columns puts the table name in object_id. SQL Server looks up an integer
    /// object id in the catalog and also accepts an optional database id, which this one-argument
    /// registration does not.
    /// </summary>
    [SqliteFunction(Name = "OBJECT_NAME", Arguments = 1, FuncType = FunctionType.Scalar)]
    internal sealed class ObjectNameFunction : SqliteFunction { public override object Invoke(object[] a) => a[0] is string ? a[0] : null; }

    /// <summary>SQL_VARIANT(value, 'type'): the value as a sql_variant of that base type (a blob the engine sends as it is).</summary>
    [SqliteFunction(Name = "SQL_VARIANT", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class SqlVariantFunction : SqliteFunction
    {
        public override object Invoke(object[] a) => a[0] == null || a[0] is DBNull ? null : TdsWriter.Variant(TypeInfo.FromSqlName(Convert.ToString(a[1])), a[0]);
    }
}
