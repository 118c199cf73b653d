// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// This file rewrites the VistaDB-specific SQL of Trace.cs that SQLite does not accept; everything
// else is passed to SQLite as written.

using System.Text.RegularExpressions;

namespace VistaDB.Provider
{
   /// <summary>
   /// CREATE DATABASE '&lt;file&gt;', ... is not SQL for SQLite: its file name is read here and the file
   /// made by <see cref="VistaDBConnection"/>. In other commands @@IDENTITY becomes
   /// last_insert_rowid(), "(MAX)" is dropped (SQLite wants a number there) and
   /// "BIGINT IDENTITY(1,1) PRIMARY KEY" becomes "INTEGER PRIMARY KEY AUTOINCREMENT" (SQLite's
   /// identity: values are never reused, even after DELETE).
   /// </summary>
   internal static class SqlTranslator
   {
      private static readonly Regex CreateDatabaseRx = new Regex(@"^\s*CREATE\s+DATABASE\s+'(?<file>[^']*)'", RegexOptions.IgnoreCase);

      /// <summary>
      /// Returns null when the command is not a CREATE DATABASE statement.
      /// </summary>
      internal static string CreateDatabaseFile(string sql)
      {
         Match m = CreateDatabaseRx.Match(sql);
         return m.Success ? m.Groups["file"].Value : null;
      }

      internal static string Translate(string sql)
      {
         return sql.Replace("@@IDENTITY", "last_insert_rowid()").Replace("(MAX)", "")
            .Replace("BIGINT IDENTITY(1,1) PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT");
      }
   }
}
