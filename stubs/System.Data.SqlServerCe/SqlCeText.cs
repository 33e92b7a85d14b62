// Stand-in for SQL Server Compact (System.Data.SqlServerCe) that hands the work to SQLite: turns the
// SQL Server Compact forms that the project and LINQ to SQL send (TOP, @@IDENTITY, CONVERT, GETDATE,
// DATEADD, LEN, N'..', INFORMATION_SCHEMA views, IDENTITY columns, the ALTER TABLE forms) into
// SQLite's. Everything else goes to SQLite as it is.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeText
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private const string Now = "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')";

        // SQL Server Compact compares names without regard to case.
        private static readonly Dictionary<string, string> Views = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["TABLES"] = "(SELECT name COLLATE NOCASE AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite~_%' ESCAPE '~')",
            ["COLUMNS"] = "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS c WHERE m.type = 'table')",
            ["INDEXES"] = "(SELECT tbl_name COLLATE NOCASE AS TABLE_NAME, name COLLATE NOCASE AS INDEX_NAME FROM sqlite_master WHERE type = 'index')",
            ["TABLE_CONSTRAINTS"] = "(SELECT tbl_name COLLATE NOCASE AS TABLE_NAME, name COLLATE NOCASE AS CONSTRAINT_NAME FROM sqlite_master WHERE type = 'index' AND sql LIKE 'CREATE UNIQUE INDEX %')",
        };

        internal static List<string> Translate(string sql)
        {
            var text = string.Concat(Rewrite(Tokens(sql.Trim().TrimEnd(';').Trim())));
            return Statements(text);
        }

        // Words, numbers, strings, bracketed names, runs of blanks and single signs. N'..' loses its N.
        private static List<string> Tokens(string sql)
        {
            var tokens = new List<string>();
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                var start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    if (c != '\'') start = ++i;
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'' && (i + 1 >= sql.Length || sql[i + 1] != '\'')) { i++; break; }
                        i += sql[i] == '\'' ? 2 : 1;
                    }
                }
                else if (c == '[' || c == '"')
                {
                    var end = sql.IndexOf(c == '[' ? ']' : '"', i + 1);
                    i = end < 0 ? sql.Length : end + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                }
                else
                {
                    i++;
                }
                tokens.Add(sql.Substring(start, i - start));
            }
            return tokens;
        }

        private static List<string> Rewrite(List<string> t)
        {
            var o = new List<string>();
            var outer = new Stack<string>();
            string limit = null;
            for (var i = 0; i < t.Count; i++)
            {
                var w = t[i];
                var u = w.ToUpperInvariant();
                var open = Next(t, i + 1);
                var call = open < t.Count && t[open] == "(";
                string view;
                if (call && (u == "CONVERT" || u == "DATEADD"))
                {
                    var close = Close(t, open);
                    var args = Args(t, open, close).Select(a => string.Concat(Rewrite(a)).Trim()).ToList();
                    o.Add(u == "CONVERT" ? Cast(args) : DateAdd(args));
                    i = close;
                }
                else if (call && (u == "GETDATE" || u == "SCOPE_IDENTITY"))
                {
                    o.Add(u == "GETDATE" ? Now : "last_insert_rowid()");
                    i = Close(t, open);
                }
                else if (u == "@@IDENTITY")
                {
                    o.Add("last_insert_rowid()");
                }
                else if (call && u == "LEN")
                {
                    // LEN becomes LENGTH, which also counts trailing blanks. LEN('ab  ') is 2 in
                    // SQL Server Compact, but LENGTH('ab  ') is 4 here.
                    o.Add("LENGTH");
                }
                else if (u == "INFORMATION_SCHEMA" && open < t.Count && t[open] == "." && Next(t, open + 1) < t.Count
                         && Views.TryGetValue(Unquote(t[Next(t, open + 1)]), out view))
                {
                    // Each view gives only the name columns listed in Views. A query for
                    // DATA_TYPE, ORDINAL_POSITION, CONSTRAINT_TYPE or other columns of SQL Server
                    // Compact's INFORMATION_SCHEMA views fails here, and TABLE_CONSTRAINTS lists
                    // only unique indexes.
                    o.Add(view);
                    i = Next(t, open + 1);
                }
                else if (u == "TOP" && o.Count > 0 && new[] { "SELECT", "DISTINCT" }.Contains(o.Last(x => x.Trim() != "").ToUpperInvariant()))
                {
                    // SELECT TOP (n) becomes LIMIT n at the end of the same SELECT.
                    if (call)
                    {
                        var close = Close(t, open);
                        limit = string.Concat(Rewrite(t.GetRange(open + 1, close - open - 1)));
                        i = close;
                    }
                    else
                    {
                        i = Next(t, i + 1);
                        limit = t[i];
                    }
                }
                else if (w == "(")
                {
                    outer.Push(limit);
                    limit = null;
                    o.Add(w);
                }
                else if (w == ")")
                {
                    if (limit != null) o.Add(" LIMIT " + limit);
                    limit = outer.Count > 0 ? outer.Pop() : null;
                    o.Add(w);
                }
                else
                {
                    o.Add(w);
                }
            }
            if (limit != null) o.Add(" LIMIT " + limit);
            return o;
        }

        private static int Next(List<string> t, int i)
        {
            while (i < t.Count && t[i].Trim() == "") i++;
            return i;
        }

        private static int Close(List<string> t, int open)
        {
            var depth = 0;
            for (var i = open; i < t.Count; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")" && --depth == 0) return i;
            }
            throw new SqlCeException("There was an error parsing the query: unbalanced parentheses");
        }

        private static List<List<string>> Args(List<string> t, int open, int close)
        {
            var args = new List<List<string>> { new List<string>() };
            var depth = 0;
            for (var i = open + 1; i < close; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")") depth--;
                if (t[i] == "," && depth == 0) args.Add(new List<string>());
                else args[args.Count - 1].Add(t[i]);
            }
            return args;
        }

        private static List<string> Split(string text)
        {
            var t = Tokens("(" + text + ")");
            return Args(t, 0, t.Count - 1).Select(a => string.Concat(a)).ToList();
        }

        private static string Unquote(string name)
        {
            return name.Trim().Trim('[', ']', '"');
        }

        // CONVERT(type, value[, style]) becomes CAST(value AS type). Dates and Guids are kept as
        // text here, so they pass unchanged.
        private static string Cast(List<string> args)
        {
            var type = Regex.Match(args[0], @"^\w+").Value.ToUpperInvariant();
            // The third argument, the style, is ignored, so CONVERT(NVARCHAR, date, 103) gives the
            // date text as stored rather than SQL Server Compact's dd/mm/yyyy form.
            var value = args[1];
            switch (type)
            {
                // BIT and the small integer types all become a plain INTEGER. CONVERT(BIT, 5)
                // yields 5 here where SQL Server Compact gives 1, and CONVERT(TINYINT, 300) yields
                // 300 instead of an overflow error.
                case "INT": case "BIGINT": case "SMALLINT": case "TINYINT": case "BIT":
                    return "CAST(" + value + " AS INTEGER)";
                case "FLOAT": case "REAL":
                    return "CAST(" + value + " AS REAL)";
                // Precision and scale are dropped. CONVERT(DECIMAL(5,2), 1.005) stays 1.005 as
                // NUMERIC here, while SQL Server Compact rounds it to 1.01.
                case "DECIMAL": case "NUMERIC": case "MONEY":
                    return "CAST(" + value + " AS NUMERIC)";
                case "NVARCHAR": case "NCHAR": case "NTEXT": case "VARCHAR": case "CHAR": case "TEXT":
                    return "CAST(" + value + " AS TEXT)";
                case "VARBINARY": case "BINARY": case "IMAGE":
                    return "CAST(" + value + " AS BLOB)";
                default:
                    return "(" + value + ")";
            }
        }

        // DATEADD(unit, number, date) becomes SQLite's date modifiers.
        private static string DateAdd(List<string> args)
        {
            // The number is passed on whole, so DATEADD(day, 1.5, d) adds a day and a half here,
            // whereas SQL Server Compact truncates the number and adds one day.
            var n = "(" + args[1] + ")";
            string amount;
            switch (args[0].ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": amount = n + " || ' years'"; break;
                // SQLite's month modifier rolls over instead of clamping. Adding 1 month to
                // 2001-01-31 gives 2001-03-03 here, where SQL Server Compact gives 2001-02-28.
                case "month": case "mm": case "m": amount = n + " || ' months'"; break;
                case "week": case "wk": case "ww": amount = "(" + n + " * 7) || ' days'"; break;
                case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": amount = n + " || ' days'"; break;
                case "hour": case "hh": amount = n + " || ' hours'"; break;
                case "minute": case "mi": case "n": amount = n + " || ' minutes'"; break;
                case "second": case "ss": case "s": amount = n + " || ' seconds'"; break;
                case "millisecond": case "ms": amount = "(" + n + " / 1000.0) || ' seconds'"; break;
                default: throw new SqlCeException("DATEADD does not take the unit " + args[0]);
            }
            return "strftime('%Y-%m-%d %H:%M:%f', " + args[2] + ", " + amount + ")";
        }

        private static List<string> Statements(string s)
        {
            Match m;
            if ((m = Regex.Match(s, @"^CREATE\s+TABLE\s+(?<t>\S+?)\s*\((?<body>.*)\)$", Options)).Success)
            {
                return new List<string> { "CREATE TABLE " + m.Groups["t"].Value + " (" + TableBody(m.Groups["body"].Value) + ")" };
            }
            if ((m = Regex.Match(s, @"^ALTER\s+TABLE\s+(?<t>\S+)\s+ADD\s+CONSTRAINT\s+(?<n>\S+)\s+(UNIQUE|PRIMARY\s+KEY)\s*(?<c>\(.*\))$", Options)).Success)
            {
                // A PRIMARY KEY added this way becomes only a unique index. Unlike SQL Server
                // Compact, its columns still accept NULL, and SQLite lets several rows hold NULL
                // there.
                return new List<string> { "CREATE UNIQUE INDEX " + m.Groups["n"].Value + " ON " + m.Groups["t"].Value + " " + m.Groups["c"].Value };
            }
            if ((m = Regex.Match(s, @"^ALTER\s+TABLE\s+(?<t>\S+)\s+ADD\s+(?!CONSTRAINT\s)(COLUMN\s+)?(?<c>.*)$", Options)).Success)
            {
                return Split(m.Groups["c"].Value).Select(c => "ALTER TABLE " + m.Groups["t"].Value + " ADD COLUMN " + Column(c.Trim())).ToList();
            }
            if ((m = Regex.Match(s, @"^DROP\s+INDEX\s+\S+?\.(?<n>\S+)$", Options)).Success)
            {
                return new List<string> { "DROP INDEX " + m.Groups["n"].Value };
            }
            return new List<string> { s };
        }

        // An IDENTITY column becomes SQLite's own row id, which then is the whole primary key.
        private static string TableBody(string body)
        {
            var parts = Split(body);
            var identity = parts.Select(p => p.Trim()).Where(p => Regex.IsMatch(p, @"\bIDENTITY\b", Options))
                .Select(p => Unquote(Regex.Match(p, @"^\S+").Value)).FirstOrDefault();
            return string.Join(",", parts
                .Where(p => identity == null || !Regex.IsMatch(p, @"^\s*(CONSTRAINT\s+\S+\s+)?PRIMARY\s+KEY\s*\(\s*\[?" + Regex.Escape(identity) + @"\]?\s*\)\s*$", Options))
                .Select(p => Regex.IsMatch(p, @"^\s*(CONSTRAINT|PRIMARY|FOREIGN|UNIQUE|CHECK)\s", Options) ? p : " " + Column(p.Trim())));
        }

        // One column definition: text and Guid columns compare without regard to case (as in SQL
        // Server Compact), bracketed defaults lose their brackets (SQLite's ADD COLUMN takes none),
        // and a number as a datetime default counts days from 1900-01-01.
        private static string Column(string def)
        {
            if (Regex.IsMatch(def, @"\bIDENTITY\b", Options))
            {
                // The IDENTITY seed and increment are dropped. IDENTITY(100,5) still numbers rows
                // 1, 2, 3 through SQLite's AUTOINCREMENT, where SQL Server Compact would give 100,
                // 105, 110.
                return Regex.Match(def, @"^\S+").Value + " INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL";
            }
            if (!Regex.IsMatch(def, @"\bCOLLATE\b", Options))
            {
                def = Regex.Replace(def, @"^(\S+\s+(N?VARCHAR|N?CHAR|NTEXT|TEXT|UNIQUEIDENTIFIER)\b(\s*\([^)]*\))?)", "$1 COLLATE NOCASE", Options);
            }
            def = Regex.Replace(def, @"\bDEFAULT\s*\(\s*('(?:[^']|'')*'|[-+]?[\d.]+)\s*\)", "DEFAULT $1", Options);
            if (Regex.IsMatch(def, @"^\S+\s+DATETIME\b", Options))
            {
                def = Regex.Replace(def, @"\bDEFAULT\s+0\b", "DEFAULT '1900-01-01 00:00:00'", Options);
            }
            return def;
        }

        // ALTER TABLE forms SQLite lacks: constraints added or dropped, and ALTER COLUMN. Returns
        // false for every other statement.
        internal static bool Alter(string s, SqliteCommand via)
        {
            var m = Regex.Match(s, @"^ALTER\s+TABLE\s+(?<t>\S+)\s+(?<op>ADD|DROP)\s+CONSTRAINT\s+(?<n>\S+)(?<rest>.*)$", Options);
            var c = Regex.Match(s, @"^ALTER\s+TABLE\s+(?<t>\S+)\s+ALTER\s+COLUMN\s+(?<c>(?<n>\S+).*)$", Options);
            if (!m.Success && !c.Success) return false;
            var table = Unquote((m.Success ? m : c).Groups["t"].Value);
            var name = Unquote((m.Success ? m : c).Groups["n"].Value);
            if (c.Success)
            {
                EditTable(via, table, parts => parts.Select(p => Unquote(Regex.Match(p.Trim(), @"^\S+").Value).Equals(name, StringComparison.OrdinalIgnoreCase)
                    ? " " + Column(c.Groups["c"].Value.Trim()) : p));
            }
            else if (m.Groups["op"].Value.ToUpperInvariant() == "ADD")
            {
                EditTable(via, table, parts => parts.Concat(new[] { " CONSTRAINT " + m.Groups["n"].Value + m.Groups["rest"].Value }));
            }
            else if (Convert.ToInt64(Run(via, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'index' AND name = @p0 COLLATE NOCASE", name)) > 0)
            {
                Run(via, "DROP INDEX [" + name + "]");
            }
            else
            {
                var key = @"^\s*CONSTRAINT\s+\[?" + Regex.Escape(name) + @"\]?\s+FOREIGN\s+KEY\b";
                EditTable(via, table, parts =>
                {
                    if (!parts.Any(p => Regex.IsMatch(p, key, Options)))
                    {
                        throw new SqlCeException("The constraint " + name + " cannot be dropped here: only foreign keys and unique constraints can");
                    }
                    return parts.Where(p => !Regex.IsMatch(p, key, Options));
                });
            }
            return true;
        }

        // Changes the table's definition in place, SQLite's own way for changes that leave the
        // stored rows as they are (lang_altertable.html, section 7).
        private static void EditTable(SqliteCommand via, string table, Func<List<string>, IEnumerable<string>> edit)
        {
            var sql = Run(via, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", table) as string;
            if (sql == null) throw new SqlCeException("The specified table does not exist. [ " + table + " ]");
            var open = sql.IndexOf('(');
            var close = sql.LastIndexOf(')');
            var changed = sql.Substring(0, open + 1) + string.Join(",", edit(Split(sql.Substring(open + 1, close - open - 1)))) + sql.Substring(close);
            var own = via.Transaction == null ? via.Connection.BeginTransaction() : null;
            var version = Convert.ToInt64(Run(via, "PRAGMA schema_version"));
            Run(via, "PRAGMA writable_schema = ON");
            Run(via, "UPDATE sqlite_master SET sql = @p0 WHERE type = 'table' AND name = @p1 COLLATE NOCASE", changed, table);
            Run(via, "PRAGMA schema_version = " + (version + 1));
            Run(via, "PRAGMA writable_schema = OFF");
            own?.Commit();
        }

        // SQL Server Compact turns '' and numbers written to a datetime column into dates (days from
        // 1900-01-01) as it stores them; SQLite keeps them as given, so they are turned here.
        internal static void FixDates(string s, SqliteCommand via)
        {
            var m = Regex.Match(s, @"^(INSERT\s+INTO|UPDATE)\s+(?<t>\[[^\]]+\]|\w+)", Options);
            if (!m.Success) return;
            var table = Unquote(m.Groups["t"].Value);
            var columns = new List<string>();
            using (var command = via.Connection.CreateCommand())
            {
                command.Transaction = via.Transaction;
                command.CommandText = "SELECT name FROM pragma_table_info(@p0) WHERE type LIKE 'DATETIME%'";
                command.Parameters.Add(new SqliteParameter("@p0", table));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read()) columns.Add(reader.GetString(0));
                }
            }
            foreach (var column in columns.Select(x => "[" + x + "]"))
            {
                Run(via, "UPDATE [" + table + "] SET " + column + " = CASE WHEN " + column + " = '' THEN '1900-01-01 00:00:00' ELSE datetime('1900-01-01', " + column + " || ' days') END WHERE "
                         + column + " = '' OR typeof(" + column + ") IN ('integer', 'real')");
            }
        }

        private static object Run(SqliteCommand via, string sql, params object[] values)
        {
            using (var command = via.Connection.CreateCommand())
            {
                command.Transaction = via.Transaction;
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++) command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
                return command.ExecuteScalar();
            }
        }
    }
}
