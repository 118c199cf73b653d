// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// A command's SQL runs in SQLite after SqlTranslator's rewrites of VistaDB-only syntax.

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
      public override string CommandText { get; set; }

      public override int CommandTimeout { get; set; }

      public override CommandType CommandType { get; set; } = CommandType.Text;

      public override bool DesignTimeVisible { get; set; }

      public override UpdateRowSource UpdatedRowSource { get; set; }

      public new VistaDBConnection Connection { get; set; }

      protected override DbConnection DbConnection
      {
         get { return Connection; }
         set { Connection = (VistaDBConnection)value; }
      }

      public new VistaDBParameterCollection Parameters { get; } = new VistaDBParameterCollection();

      protected override DbParameterCollection DbParameterCollection
      {
         get { return Parameters; }
      }

      protected override DbTransaction DbTransaction { get; set; }

      public override void Cancel()
      {
      }

      public override void Prepare()
      {
      }

      protected override DbParameter CreateDbParameter()
      {
         return new SqliteParameter();
      }

      /// <summary>
      /// Returns the rows changed by INSERT, UPDATE and DELETE statements, added up; -1 for
      /// CREATE DATABASE.
      /// </summary>
      public override int ExecuteNonQuery()
      {
         string file = SqlTranslator.CreateDatabaseFile(CommandText);
         if (file != null)
         {
            VistaDBConnection.CreateDatabase(file);
            return -1;
         }
         using (SqliteCommand inner = BuildInnerCommand())
            return inner.ExecuteNonQuery();
      }

      /// <summary>
      /// "INSERT ...; SELECT @@IDENTITY;" gives the new identity as an Int64.
      /// </summary>
      public override object ExecuteScalar()
      {
         using (SqliteCommand inner = BuildInnerCommand())
            return inner.ExecuteScalar();
      }

      protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
      {
         return new VistaDBDataReader(BuildInnerCommand().ExecuteReader(behavior));
      }

      private SqliteCommand BuildInnerCommand()
      {
         SqliteCommand inner = Connection.CreateCommand();
         inner.CommandText = SqlTranslator.Translate(CommandText);
         foreach (SqliteParameter parameter in Parameters)
            inner.Parameters.Add(parameter);
         return inner;
      }
   }
}
