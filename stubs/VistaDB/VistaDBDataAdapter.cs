// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// Fill runs the select command in SQLite and loads its result sets with System.Data's DbDataAdapter.

using System.Data.Common;

namespace VistaDB.Provider
{
   /// <summary>
   /// Fills a DataSet from a <see cref="VistaDBCommand"/>. A command with several SELECT statements
   /// gives the result sets "Table", "Table1", ... which TableMappings can route to named tables.
   /// Column types are those of VistaDBDataReader.
   /// </summary>
   public sealed class VistaDBDataAdapter : DbDataAdapter
   {
   }
}
