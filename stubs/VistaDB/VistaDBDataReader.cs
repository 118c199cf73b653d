// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// Rows come from SQLite; values are turned into the .NET type of each column's declared type.

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// Reads the result sets of one <see cref="VistaDBCommand"/>. SQLite keeps a value in one of
   /// five storage classes whatever the column's type; this reader gives the column types of the
   /// trace store their .NET type in VistaDB (BIGINT and the IDENTITY column Int64, VARCHAR String,
   /// DATETIME DateTime, BIT Boolean, VARBINARY byte[]). Other columns and expressions (e.g.
   /// @@IDENTITY) keep SQLite's own type: Int64, Double, String or byte[].
   /// </summary>
   internal sealed class VistaDBDataReader : DbDataReader
   {
      private readonly SqliteDataReader _inner;

      internal VistaDBDataReader(SqliteDataReader inner)
      {
         _inner = inner;
      }

      public override int Depth { get { return _inner.Depth; } }
      public override int FieldCount { get { return _inner.FieldCount; } }
      public override bool HasRows { get { return _inner.HasRows; } }
      public override bool IsClosed { get { return _inner.IsClosed; } }
      public override int RecordsAffected { get { return _inner.RecordsAffected; } }
      public override object this[int ordinal] { get { return GetValue(ordinal); } }
      public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

      public override bool Read() { return _inner.Read(); }
      public override bool NextResult() { return _inner.NextResult(); }
      public override void Close() { _inner.Close(); }
      public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
      public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
      public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
      public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
      public override DataTable GetSchemaTable() { return _inner.GetSchemaTable(); }
      public override IEnumerator GetEnumerator() { return new DbEnumerator(this, false); }

      public override bool GetBoolean(int ordinal) { return _inner.GetBoolean(ordinal); }
      public override byte GetByte(int ordinal) { return _inner.GetByte(ordinal); }
      public override char GetChar(int ordinal) { return _inner.GetChar(ordinal); }
      public override DateTime GetDateTime(int ordinal) { return _inner.GetDateTime(ordinal); }
      public override decimal GetDecimal(int ordinal) { return _inner.GetDecimal(ordinal); }
      public override double GetDouble(int ordinal) { return _inner.GetDouble(ordinal); }
      public override float GetFloat(int ordinal) { return _inner.GetFloat(ordinal); }
      public override Guid GetGuid(int ordinal) { return _inner.GetGuid(ordinal); }
      public override short GetInt16(int ordinal) { return _inner.GetInt16(ordinal); }
      public override int GetInt32(int ordinal) { return _inner.GetInt32(ordinal); }
      public override long GetInt64(int ordinal) { return _inner.GetInt64(ordinal); }
      public override string GetString(int ordinal) { return _inner.GetString(ordinal); }
      public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
      public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }

      public override Type GetFieldType(int ordinal)
      {
         switch (_inner.GetDataTypeName(ordinal))
         {
            case "BIGINT":
            case "INTEGER":
               return typeof(long);
            case "VARCHAR":
               return typeof(string);
            case "DATETIME":
               return typeof(DateTime);
            case "BIT":
               return typeof(bool);
            case "VARBINARY":
               return typeof(byte[]);
            default:
               return _inner.GetFieldType(ordinal);
         }
      }

      public override object GetValue(int ordinal)
      {
         if (_inner.IsDBNull(ordinal))
            return DBNull.Value;
         switch (_inner.GetDataTypeName(ordinal))
         {
            case "DATETIME":
               return _inner.GetDateTime(ordinal);
            case "BIT":
               return _inner.GetBoolean(ordinal);
            default:
               return _inner.GetValue(ordinal);
         }
      }

      public override int GetValues(object[] values)
      {
         int n = Math.Min(values.Length, FieldCount);
         for (int i = 0; i < n; i++)
            values[i] = GetValue(i);
         return n;
      }
   }
}
