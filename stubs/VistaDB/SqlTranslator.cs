// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// This file rewrites the VistaDB-specific SQL that SQLite does not accept; everything else is
// passed to SQLite as written.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace VistaDB.Provider
{
   /// <summary>
   /// What is rewritten (only outside string literals, quoted names and comments):
   /// <list type="bullet">
   /// <item>CREATE DATABASE '&lt;file&gt;' [, PAGE SIZE n] [, LCID n] [, CASE SENSITIVE TRUE|FALSE]: not SQL
   /// for SQLite at all; parsed here and carried out by <see cref="VistaDBConnection"/>.</item>
   /// <item>@@IDENTITY becomes last_insert_rowid().</item>
   /// <item>VARCHAR(MAX), NVARCHAR(MAX), VARBINARY(MAX), ... lose the "(MAX)" (SQLite wants a number there).</item>
   /// <item>In CREATE TABLE column definitions: "&lt;integer type&gt; IDENTITY(1,1) ... PRIMARY KEY" becomes
   /// "INTEGER PRIMARY KEY AUTOINCREMENT" (SQLite's identity: values are never reused, even after
   /// DELETE); a column typed INTEGER becomes INT and one typed REAL becomes FLOAT4, so that
   /// <see cref="VistaDBDataReader"/> can tell them apart by their declared type (INTEGER is then
   /// only the identity column, read as Int64; FLOAT4 is read as Single); in a database created
   /// with CASE SENSITIVE FALSE, text columns get COLLATE NOCASE.</item>
   /// </list>
   /// Any other IDENTITY form is refused with a <see cref="VistaDBException"/> rather than run wrongly.
   /// </summary>
   internal static class SqlTranslator
   {
      internal sealed class CreateDatabaseStatement
      {
         public string FileName;
         public int? PageSizeKB;
         public int? Lcid;
         public bool? CaseSensitive;
      }

      private const char MaskOpen = '\uE000';
      private const char MaskClose = '\uE001';
      private const RegexOptions Opts = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline;

      private static readonly Regex MaskRx = new Regex("\uE000(\\d+)\uE001", RegexOptions.CultureInvariant);
      private static readonly Regex CreateDatabaseStartRx = new Regex(@"^\s*CREATE\s+DATABASE\b", Opts);
      private static readonly Regex CreateDatabaseRx = new Regex("^\\s*CREATE\\s+DATABASE\\s+\uE000(?<lit>\\d+)\uE001(?<options>[^;]*?)\\s*;?\\s*$", Opts);
      private static readonly Regex PageSizeRx = new Regex(@"^PAGE\s+SIZE\s+(?<n>\d+)$", Opts);
      private static readonly Regex LcidRx = new Regex(@"^LCID\s+(?<n>\d+)$", Opts);
      private static readonly Regex CaseSensitiveRx = new Regex(@"^CASE\s+SENSITIVE\s+(?<b>TRUE|FALSE)$", Opts);

      private static readonly Regex AtAtIdentityRx = new Regex(@"@@IDENTITY\b", Opts);
      private static readonly Regex MaxLengthRx = new Regex(@"\b(?<type>N?VARCHAR|N?CHAR|VARBINARY|BINARY)\s*\(\s*MAX\s*\)", Opts);
      private static readonly Regex CreateTableRx = new Regex(@"^(?<head>\s*CREATE\s+(?:TEMP(?:ORARY)?\s+)?TABLE\s+[^(]+?\()(?<body>.*)(?<tail>\)[^)]*)$", Opts);
      private static readonly Regex AlterTableRx = new Regex(@"^\s*ALTER\s+TABLE\b", Opts);
      private static readonly Regex TableConstraintRx = new Regex(@"^\s*(?:CONSTRAINT|PRIMARY|UNIQUE|CHECK|FOREIGN)\b", Opts);
      private static readonly Regex ColumnRx = new Regex(@"^(?<lead>\s*)(?<name>\S+)(?<ws>\s+)(?<type>[A-Za-z_][A-Za-z0-9_]*)(?<len>\s*\(\s*[+-]?\d+\s*(?:,\s*[+-]?\d+\s*)?\))?(?<rest>.*)$", Opts);
      private static readonly Regex IdentityRx = new Regex(@"\bIDENTITY\b(?:\s*\(\s*(?<seed>[+-]?\d+)\s*,\s*(?<inc>[+-]?\d+)\s*\))?", Opts);
      private static readonly Regex PrimaryKeyRx = new Regex(@"\bPRIMARY\s+KEY\b(?:\s+(?:ASC|DESC)\b)?", Opts);
      private static readonly Regex CollateRx = new Regex(@"\bCOLLATE\b", Opts);

      /// <summary>
      /// Returns null when the command is not a CREATE DATABASE statement.
      /// </summary>
      internal static CreateDatabaseStatement ParseCreateDatabase(string sql)
      {
         var pieces = new List<string>();
         string masked = Mask(sql ?? "", pieces);
         if (!CreateDatabaseStartRx.IsMatch(masked))
            return null;

         Match m = CreateDatabaseRx.Match(masked);
         string literal = m.Success ? pieces[int.Parse(m.Groups["lit"].Value, CultureInfo.InvariantCulture)] : null;
         if (literal == null || literal.Length < 2 || literal[0] != '\'' || literal[literal.Length - 1] != '\'')
            throw new VistaDBException("VistaDB stand-in: CREATE DATABASE must be the only statement and name the file as a quoted string: " + sql);

         var st = new CreateDatabaseStatement();
         st.FileName = literal.Substring(1, literal.Length - 2).Replace("''", "'");

         string options = m.Groups["options"].Value;
         string[] parts = options.Split(',');
         if (parts[0].Trim().Length != 0)
            throw new VistaDBException("VistaDB stand-in: CREATE DATABASE options must follow the file name after commas: " + sql);
         for (int i = 1; i < parts.Length; i++)
         {
            string option = Regex.Replace(parts[i].Trim(), @"\s+", " ");
            Match o;
            if ((o = PageSizeRx.Match(option)).Success)
            {
               int kb = int.Parse(o.Groups["n"].Value, CultureInfo.InvariantCulture);
               // SQLite pages are a power of two from 512 bytes to 64 KB.
               if (kb < 1 || kb > 64 || (kb & (kb - 1)) != 0)
                  throw new VistaDBException("VistaDB stand-in: PAGE SIZE " + kb + " is not a power of two from 1 to 64 (KB).");
               st.PageSizeKB = kb;
            }
            else if ((o = LcidRx.Match(option)).Success)
               st.Lcid = int.Parse(o.Groups["n"].Value, CultureInfo.InvariantCulture);
            else if ((o = CaseSensitiveRx.Match(option)).Success)
               st.CaseSensitive = string.Equals(o.Groups["b"].Value, "TRUE", StringComparison.OrdinalIgnoreCase);
            else
               throw new VistaDBException("VistaDB stand-in: CREATE DATABASE option not supported: " + Unmask(option, pieces));
         }
         return st;
      }

      /// <summary>
      /// Rewrites one command text (one or more statements) for SQLite.
      /// </summary>
      internal static string Translate(string sql, bool caseInsensitiveText)
      {
         if (string.IsNullOrEmpty(sql))
            return sql;

         var pieces = new List<string>();
         string masked = Mask(sql, pieces);

         masked = AtAtIdentityRx.Replace(masked, "last_insert_rowid()");
         masked = MaxLengthRx.Replace(masked, "${type}");

         string[] statements = masked.Split(';');
         for (int i = 0; i < statements.Length; i++)
         {
            Match m = CreateTableRx.Match(statements[i]);
            if (m.Success)
               statements[i] = m.Groups["head"].Value + TranslateColumns(m.Groups["body"].Value, caseInsensitiveText, sql) + m.Groups["tail"].Value;
            else if (AlterTableRx.IsMatch(statements[i]) && IdentityRx.IsMatch(statements[i]))
               throw new VistaDBException("VistaDB stand-in: IDENTITY is supported only in a CREATE TABLE column definition: " + sql);
         }
         masked = string.Join(";", statements);

         return Unmask(masked, pieces);
      }

      private static string TranslateColumns(string body, bool caseInsensitiveText, string sql)
      {
         List<string> elements = SplitTopLevel(body);
         for (int i = 0; i < elements.Count; i++)
         {
            string e = elements[i];
            if (TableConstraintRx.IsMatch(e))
            {
               if (IdentityRx.IsMatch(e))
                  throw new VistaDBException("VistaDB stand-in: IDENTITY in a table constraint is not supported: " + sql);
               continue;
            }

            Match c = ColumnRx.Match(e);
            if (!c.Success)
            {
               if (IdentityRx.IsMatch(e))
                  throw new VistaDBException("VistaDB stand-in: an IDENTITY column needs a type: " + sql);
               continue;
            }

            string type = c.Groups["type"].Value.ToUpperInvariant();
            string len = c.Groups["len"].Value;
            string rest = c.Groups["rest"].Value;
            string head = c.Groups["lead"].Value + c.Groups["name"].Value + c.Groups["ws"].Value;

            Match id = IdentityRx.Match(rest);
            if (id.Success)
            {
               if (type != "BIGINT" && type != "INT" && type != "INTEGER" && type != "SMALLINT" && type != "TINYINT")
                  throw new VistaDBException("VistaDB stand-in: IDENTITY on a " + type + " column is not supported: " + sql);
               string seed = id.Groups["seed"].Success ? id.Groups["seed"].Value.TrimStart('+') : "1";
               string inc = id.Groups["inc"].Success ? id.Groups["inc"].Value.TrimStart('+') : "1";
               if (seed != "1" || inc != "1")
                  throw new VistaDBException("VistaDB stand-in: only IDENTITY(1,1) is supported (SQLite's AUTOINCREMENT starts at 1 and steps by 1): " + sql);
               string without = IdentityRx.Replace(rest, "", 1);
               if (IdentityRx.IsMatch(without) || !PrimaryKeyRx.IsMatch(without))
                  throw new VistaDBException("VistaDB stand-in: an IDENTITY column must also be declared PRIMARY KEY in its own definition: " + sql);
               without = Regex.Replace(PrimaryKeyRx.Replace(without, "", 1), @"\s+", " ").TrimEnd();
               elements[i] = head + "INTEGER PRIMARY KEY AUTOINCREMENT" + without;
               continue;
            }

            if (type == "INTEGER")
               type = "INT";
            else if (type == "REAL")
               type = "FLOAT4";
            else
               type = c.Groups["type"].Value;

            string collate = "";
            if (caseInsensitiveText && IsTextType(type) && !CollateRx.IsMatch(rest))
               collate = " COLLATE NOCASE";

            elements[i] = head + type + len + collate + rest;
         }
         return string.Join(",", elements.ToArray());
      }

      private static bool IsTextType(string type)
      {
         switch (type.ToUpperInvariant())
         {
            case "VARCHAR":
            case "NVARCHAR":
            case "CHAR":
            case "NCHAR":
            case "TEXT":
            case "NTEXT":
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Splits at the commas that are not inside parentheses.
      /// </summary>
      private static List<string> SplitTopLevel(string body)
      {
         var parts = new List<string>();
         int depth = 0, start = 0;
         for (int i = 0; i < body.Length; i++)
         {
            char ch = body[i];
            if (ch == '(')
               depth++;
            else if (ch == ')')
               depth--;
            else if (ch == ',' && depth == 0)
            {
               parts.Add(body.Substring(start, i - start));
               start = i + 1;
            }
         }
         parts.Add(body.Substring(start));
         return parts;
      }

      /// <summary>
      /// Replaces string literals, quoted names ("x", [x]) and comments by numbered marks so that
      /// the rewrites above never touch them.
      /// </summary>
      private static string Mask(string sql, List<string> pieces)
      {
         var sb = new StringBuilder(sql.Length);
         int i = 0;
         while (i < sql.Length)
         {
            char ch = sql[i];
            char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
            int end = -1;
            if (ch == '\'' || ch == '"')
               end = EndOfQuoted(sql, i, ch);
            else if (ch == '[')
            {
               int close = sql.IndexOf(']', i + 1);
               end = close < 0 ? sql.Length : close + 1;
            }
            else if (ch == '-' && next == '-')
            {
               int eol = sql.IndexOf('\n', i);
               end = eol < 0 ? sql.Length : eol;
            }
            else if (ch == '/' && next == '*')
            {
               int close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
               end = close < 0 ? sql.Length : close + 2;
            }

            if (end < 0)
            {
               sb.Append(ch);
               i++;
            }
            else
            {
               pieces.Add(sql.Substring(i, end - i));
               sb.Append(MaskOpen).Append((pieces.Count - 1).ToString(CultureInfo.InvariantCulture)).Append(MaskClose);
               i = end;
            }
         }
         return sb.ToString();
      }

      private static int EndOfQuoted(string sql, int start, char quote)
      {
         int j = start + 1;
         while (j < sql.Length)
         {
            if (sql[j] == quote)
            {
               if (j + 1 < sql.Length && sql[j + 1] == quote)
               {
                  j += 2;
                  continue;
               }
               return j + 1;
            }
            j++;
         }
         return sql.Length;
      }

      private static string Unmask(string masked, List<string> pieces)
      {
         return MaskRx.Replace(masked, m => pieces[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]);
      }
   }
}
