// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// This file holds the exception the stand-in throws for database errors.

using System;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace VistaDB
{
   /// <summary>
   /// Raised for every error of the database engine (SQLite's error text and code are kept) and for
   /// VistaDB SQL the stand-in cannot translate.
   /// </summary>
   [Serializable]
   public class VistaDBException : DbException
   {
      public VistaDBException(string message)
         : base(message)
      {
      }

      public VistaDBException(string message, Exception inner)
         : base(message, inner)
      {
      }

      protected VistaDBException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
         : base(info, context)
      {
      }

      internal static VistaDBException FromSqlite(SqliteException ex, string sql)
      {
         string message = "VistaDB stand-in (SQLite error " + ex.SqliteErrorCode + "): " + ex.Message;
         if (!string.IsNullOrEmpty(sql))
            message += Environment.NewLine + "SQL as run by SQLite: " + sql;
         return new VistaDBException(message, ex);
      }
   }
}
