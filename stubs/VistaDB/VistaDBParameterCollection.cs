// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// Parameters are bound to SQLite's statement parameters of the same name.

using System;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// The parameters of one <see cref="VistaDBCommand"/>.
   /// </summary>
   public sealed class VistaDBParameterCollection : SqliteParameterCollection
   {
      internal VistaDBParameterCollection()
      {
      }

      /// <summary>Adds an input parameter; a null value is stored as NULL.</summary>
      public SqliteParameter Add(string parameterName, object value)
      {
         return AddWithValue(parameterName, value ?? DBNull.Value);
      }
   }
}
