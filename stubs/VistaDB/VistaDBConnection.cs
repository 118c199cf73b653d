// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// A VistaDB database file is an SQLite database file here.

using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// A connection to one database file, named by "Data Source=&lt;file&gt;". Open never creates the
   /// file: that is CREATE DATABASE's job (run by a <see cref="VistaDBCommand"/>, which needs no open
   /// connection for it). Connections are not pooled, so Close really releases the file.
   /// </summary>
   public sealed class VistaDBConnection : SqliteConnection
   {
      public VistaDBConnection()
      {
      }

      public VistaDBConnection(string connectionString)
         : base(connectionString + ";Mode=ReadWrite;Pooling=False")
      {
      }

      public override void Open()
      {
         SqliteEngine.EnsureInitialized();
         base.Open();
      }

      /// <summary>
      /// Carries out CREATE DATABASE: makes a new, empty SQLite file. Its options (PAGE SIZE, LCID,
      /// CASE SENSITIVE) are not carried out.
      /// </summary>
      internal static void CreateDatabase(string file)
      {
         SqliteEngine.EnsureInitialized();
         var builder = new SqliteConnectionStringBuilder();
         builder.DataSource = file;
         builder.Pooling = false;
         using (var conn = new SqliteConnection(builder.ToString()))
            conn.Open();
      }
   }
}
