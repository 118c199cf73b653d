// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// A command's SQL runs in SQLite after SqlTranslator's rewrites of VistaDB-only syntax.

using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// Runs one command text, which may hold several statements separated by ';' (each runs in
   /// turn; every SELECT among them is one result set). Parameters are named "@Name" in the SQL.
   /// CREATE DATABASE is carried out by the stand-in itself and needs no open connection; every
   /// other statement needs the command's connection to be open.
   /// </summary>
   public sealed class VistaDBCommand : DbCommand
   {
      private readonly VistaDBParameterCollection _parameters = new VistaDBParameterCollection();
      private VistaDBConnection _connection;
      private string _commandText = "";
      private int _commandTimeout = 30;
      private bool _designTimeVisible = true;
      private UpdateRowSource _updatedRowSource = UpdateRowSource.None;

      public VistaDBCommand()
      {
      }

      public override string CommandText
      {
         get { return _commandText; }
         set { _commandText = value ?? ""; }
      }

      /// <summary>Seconds to wait for a database file locked by another connection.</summary>
      public override int CommandTimeout
      {
         get { return _commandTimeout; }
         set
         {
            if (value < 0)
               throw new ArgumentOutOfRangeException("value");
            _commandTimeout = value;
         }
      }

      public override CommandType CommandType
      {
         get { return CommandType.Text; }
         set
         {
            if (value != CommandType.Text)
               throw new NotSupportedException("VistaDB stand-in: only CommandType.Text is provided.");
         }
      }

      public override bool DesignTimeVisible
      {
         get { return _designTimeVisible; }
         set { _designTimeVisible = value; }
      }

      public override UpdateRowSource UpdatedRowSource
      {
         get { return _updatedRowSource; }
         set { _updatedRowSource = value; }
      }

      public new VistaDBConnection Connection
      {
         get { return _connection; }
         set { _connection = value; }
      }

      protected override DbConnection DbConnection
      {
         get { return _connection; }
         set
         {
            if (value != null && !(value is VistaDBConnection))
               throw new ArgumentException("VistaDB stand-in: a VistaDBCommand needs a VistaDBConnection.");
            _connection = (VistaDBConnection)value;
         }
      }

      public new VistaDBParameterCollection Parameters
      {
         get { return _parameters; }
      }

      protected override DbParameterCollection DbParameterCollection
      {
         get { return _parameters; }
      }

      protected override DbTransaction DbTransaction
      {
         get { return null; }
         set
         {
            if (value != null)
               throw new NotSupportedException("VistaDB stand-in: transactions are not provided.");
         }
      }

      public override void Cancel()
      {
      }

      public override void Prepare()
      {
      }

      protected override DbParameter CreateDbParameter()
      {
         return new VistaDBParameter();
      }

      /// <summary>
      /// Returns the rows changed by INSERT, UPDATE and DELETE statements, added up; -1 for
      /// CREATE DATABASE.
      /// </summary>
      public override int ExecuteNonQuery()
      {
         SqlTranslator.CreateDatabaseStatement create = SqlTranslator.ParseCreateDatabase(_commandText);
         if (create != null)
         {
            VistaDBConnection.CreateDatabase(create);
            return -1;
         }

         string sql;
         using (SqliteCommand inner = BuildInnerCommand(out sql))
         {
            try
            {
               return inner.ExecuteNonQuery();
            }
            catch (SqliteException ex)
            {
               throw VistaDBException.FromSqlite(ex, sql);
            }
         }
      }

      /// <summary>
      /// Runs every statement and returns the first column of the first row of the first result
      /// set (null when there is none); "INSERT ...; SELECT @@IDENTITY;" gives the new identity as
      /// an Int64.
      /// </summary>
      public override object ExecuteScalar()
      {
         using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
         {
            object value = reader.Read() ? reader.GetValue(0) : null;
            // Runs any statements left after the first result set.
            while (reader.NextResult())
            {
            }
            return value;
         }
      }

      protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
      {
         if (SqlTranslator.ParseCreateDatabase(_commandText) != null)
            throw new VistaDBException("VistaDB stand-in: CREATE DATABASE returns no rows; run it with ExecuteNonQuery.");

         string sql;
         SqliteCommand inner = BuildInnerCommand(out sql);
         SqliteDataReader reader;
         try
         {
            // KeyInfo and SchemaOnly are hints Microsoft.Data.Sqlite refuses; CloseConnection is
            // done by the stand-in's reader, since the inner connection is the stand-in's.
            reader = inner.ExecuteReader(behavior & (CommandBehavior.SequentialAccess | CommandBehavior.SingleResult | CommandBehavior.SingleRow));
         }
         catch (SqliteException ex)
         {
            inner.Dispose();
            throw VistaDBException.FromSqlite(ex, sql);
         }
         catch
         {
            inner.Dispose();
            throw;
         }
         return new VistaDBDataReader(reader, inner, sql, (behavior & CommandBehavior.CloseConnection) != 0 ? _connection : null);
      }

      private SqliteCommand BuildInnerCommand(out string sql)
      {
         if (_connection == null)
            throw new InvalidOperationException("VistaDB stand-in: the command has no connection.");
         if (_connection.State != ConnectionState.Open || _connection.Inner == null)
            throw new InvalidOperationException("VistaDB stand-in: the connection is not open.");

         sql = SqlTranslator.Translate(_commandText, _connection.CaseInsensitiveText);
         SqliteCommand inner = _connection.Inner.CreateCommand();
         inner.CommandText = sql;
         inner.CommandTimeout = _commandTimeout;
         foreach (VistaDBParameter parameter in _parameters)
            inner.Parameters.Add(parameter.ToSqlite());
         return inner;
      }
   }
}
