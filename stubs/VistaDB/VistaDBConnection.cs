// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// A VistaDB database file is an SQLite database file here.

using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// A connection to one database file, named by "Data Source=&lt;file&gt;". Open never creates the
   /// file: that is CREATE DATABASE's job (run by a <see cref="VistaDBCommand"/>, which needs no open
   /// connection for it). Connections are not pooled, so Close really releases the file.
   /// </summary>
   public sealed class VistaDBConnection : DbConnection
   {
      /// <summary>"VDB4" in SQLite's application_id marks a file made by the stand-in's CREATE DATABASE.</summary>
      private const int StandInApplicationId = 0x56444234;
      /// <summary>Bit of SQLite's user_version: the database was created CASE SENSITIVE FALSE.</summary>
      private const int CaseInsensitiveFlag = 1;

      private string _connectionString = "";
      private SqliteConnection _inner;
      private bool _caseInsensitiveText;

      public VistaDBConnection()
      {
      }

      public VistaDBConnection(string connectionString)
      {
         ConnectionString = connectionString;
      }

      public override string ConnectionString
      {
         get { return _connectionString; }
         set
         {
            if (_inner != null)
               throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
            _connectionString = value ?? "";
         }
      }

      /// <summary>The database file.</summary>
      public override string DataSource
      {
         get { return ReadDataSource(_connectionString, false) ?? ""; }
      }

      public override string Database
      {
         get { return DataSource; }
      }

      public override string ServerVersion
      {
         get
         {
            if (_inner == null)
               throw new InvalidOperationException("The connection is not open.");
            return "SQLite " + _inner.ServerVersion + " (VistaDB stand-in)";
         }
      }

      public override ConnectionState State
      {
         get { return _inner == null ? ConnectionState.Closed : _inner.State; }
      }

      internal SqliteConnection Inner
      {
         get { return _inner; }
      }

      /// <summary>True for a database created with CASE SENSITIVE FALSE.</summary>
      internal bool CaseInsensitiveText
      {
         get { return _caseInsensitiveText; }
      }

      public override void Open()
      {
         if (_inner != null)
            throw new InvalidOperationException("The connection is already open.");
         string file = ReadDataSource(_connectionString, true);
         if (string.IsNullOrEmpty(file))
            throw new InvalidOperationException("VistaDB stand-in: the connection string names no Data Source.");

         SqliteEngine.EnsureInitialized();
         var inner = new SqliteConnection(SqliteConnectionString(file, SqliteOpenMode.ReadWrite));
         try
         {
            inner.Open();
            // Also makes SQLite read the file now, so that a file that is no database fails here.
            int applicationId = ReadInt(inner, "PRAGMA application_id;");
            int flags = ReadInt(inner, "PRAGMA user_version;");
            _caseInsensitiveText = applicationId == StandInApplicationId && (flags & CaseInsensitiveFlag) != 0;
         }
         catch (SqliteException ex)
         {
            inner.Dispose();
            throw new VistaDBException("VistaDB stand-in: cannot open database '" + file + "' (SQLite error " + ex.SqliteErrorCode + "): " + ex.Message, ex);
         }
         _inner = inner;
         OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
      }

      public override void Close()
      {
         if (_inner == null)
            return;
         _inner.Dispose();
         _inner = null;
         OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
            Close();
         base.Dispose(disposing);
      }

      public override void ChangeDatabase(string databaseName)
      {
         throw new NotSupportedException("VistaDB stand-in: ChangeDatabase is not provided.");
      }

      protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
      {
         throw new NotSupportedException("VistaDB stand-in: transactions are not provided.");
      }

      protected override DbCommand CreateDbCommand()
      {
         var command = new VistaDBCommand();
         command.Connection = this;
         return command;
      }

      /// <summary>
      /// Carries out CREATE DATABASE: makes a new, empty SQLite file. PAGE SIZE (KB) becomes SQLite's
      /// page size; CASE SENSITIVE FALSE is kept in the file and makes later CREATE TABLE statements
      /// declare text columns COLLATE NOCASE; LCID is accepted and has no effect (SQLite has no
      /// locale collations). An existing file is an error.
      /// </summary>
      internal static void CreateDatabase(SqlTranslator.CreateDatabaseStatement statement)
      {
         string file = statement.FileName;
         if (string.IsNullOrEmpty(file))
            throw new VistaDBException("VistaDB stand-in: CREATE DATABASE names no file.");
         if (File.Exists(file))
            throw new VistaDBException("VistaDB stand-in: database '" + file + "' already exists.");

         SqliteEngine.EnsureInitialized();
         var sql = new StringBuilder();
         if (statement.PageSizeKB.HasValue)
            sql.Append("PRAGMA page_size = ").Append((statement.PageSizeKB.Value * 1024).ToString(CultureInfo.InvariantCulture)).Append(";");
         sql.Append("PRAGMA application_id = ").Append(StandInApplicationId.ToString(CultureInfo.InvariantCulture)).Append(";");
         int flags = statement.CaseSensitive == false ? CaseInsensitiveFlag : 0;
         sql.Append("PRAGMA user_version = ").Append(flags.ToString(CultureInfo.InvariantCulture)).Append(";");

         try
         {
            using (var conn = new SqliteConnection(SqliteConnectionString(file, SqliteOpenMode.ReadWriteCreate)))
            {
               conn.Open();
               using (SqliteCommand command = conn.CreateCommand())
               {
                  command.CommandText = sql.ToString();
                  command.ExecuteNonQuery();
               }
            }
         }
         catch (SqliteException ex)
         {
            try
            {
               if (File.Exists(file))
                  File.Delete(file);
            }
            catch (IOException)
            {
            }
            throw new VistaDBException("VistaDB stand-in: cannot create database '" + file + "' (SQLite error " + ex.SqliteErrorCode + "): " + ex.Message, ex);
         }
      }

      private static string SqliteConnectionString(string file, SqliteOpenMode mode)
      {
         var builder = new SqliteConnectionStringBuilder();
         builder.DataSource = file;
         builder.Mode = mode;
         builder.Pooling = false;
         return builder.ToString();
      }

      private static int ReadInt(SqliteConnection conn, string sql)
      {
         using (SqliteCommand command = conn.CreateCommand())
         {
            command.CommandText = sql;
            return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// Reads "Data Source" (or "DataSource"). With strict set, any other keyword is refused, since
      /// the stand-in would otherwise ignore it silently.
      /// </summary>
      private static string ReadDataSource(string connectionString, bool strict)
      {
         if (string.IsNullOrEmpty(connectionString))
            return null;
         var builder = new DbConnectionStringBuilder();
         builder.ConnectionString = connectionString;
         string file = null;
         foreach (string key in builder.Keys)
         {
            string normalized = key.Replace(" ", "").ToLowerInvariant();
            if (normalized == "datasource")
               file = Convert.ToString(builder[key], CultureInfo.InvariantCulture);
            else if (strict)
               throw new NotSupportedException("VistaDB stand-in: connection string keyword '" + key + "' is not supported.");
         }
         return file;
      }
   }
}
