// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// Rows come from SQLite; values are turned into the .NET type of each column's declared type.

using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// Reads the result sets of one <see cref="VistaDBCommand"/>. SQLite keeps a value in one of
   /// five storage classes whatever the column's type; this reader gives each table column the
   /// .NET type that its declared SQL type has in VistaDB (BIGINT Int64, INT Int32, SMALLINT Int16,
   /// TINYINT Byte, BIT Boolean, DATETIME DateTime, DATETIMEOFFSET DateTimeOffset, DECIMAL Decimal,
   /// FLOAT Double, REAL Single, VARCHAR String, VARBINARY byte[], UNIQUEIDENTIFIER Guid, an
   /// IDENTITY column Int64), and converts every value to it. Expressions without a declared type
   /// (e.g. @@IDENTITY) keep SQLite's own type: Int64, Double, String or byte[].
   /// </summary>
   internal sealed class VistaDBDataReader : DbDataReader
   {
      private readonly SqliteDataReader _inner;
      private readonly SqliteCommand _command;
      private readonly string _sql;
      private readonly VistaDBConnection _closeWith;
      private Type[] _types;
      private bool _closed;

      internal VistaDBDataReader(SqliteDataReader inner, SqliteCommand command, string sql, VistaDBConnection closeWith)
      {
         _inner = inner;
         _command = command;
         _sql = sql;
         _closeWith = closeWith;
      }

      public override int Depth
      {
         get { return 0; }
      }

      public override int FieldCount
      {
         get { return _inner.FieldCount; }
      }

      public override bool HasRows
      {
         get { return _inner.HasRows; }
      }

      public override bool IsClosed
      {
         get { return _closed; }
      }

      public override int RecordsAffected
      {
         get { return _inner.RecordsAffected; }
      }

      public override object this[int ordinal]
      {
         get { return GetValue(ordinal); }
      }

      public override object this[string name]
      {
         get { return GetValue(GetOrdinal(name)); }
      }

      public override bool Read()
      {
         try
         {
            return _inner.Read();
         }
         catch (SqliteException ex)
         {
            throw VistaDBException.FromSqlite(ex, _sql);
         }
      }

      public override bool NextResult()
      {
         _types = null;
         try
         {
            return _inner.NextResult();
         }
         catch (SqliteException ex)
         {
            throw VistaDBException.FromSqlite(ex, _sql);
         }
      }

      public override void Close()
      {
         if (_closed)
            return;
         _closed = true;
         try
         {
            _inner.Dispose();
         }
         catch (SqliteException ex)
         {
            throw VistaDBException.FromSqlite(ex, _sql);
         }
         finally
         {
            _command.Dispose();
            if (_closeWith != null)
               _closeWith.Close();
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing)
            Close();
         base.Dispose(disposing);
      }

      public override string GetName(int ordinal)
      {
         return _inner.GetName(ordinal);
      }

      public override int GetOrdinal(string name)
      {
         return _inner.GetOrdinal(name);
      }

      /// <summary>The declared type as SQLite keeps it (without length), e.g. VARCHAR.</summary>
      public override string GetDataTypeName(int ordinal)
      {
         return _inner.GetDataTypeName(ordinal);
      }

      public override Type GetFieldType(int ordinal)
      {
         return ColumnType(ordinal) ?? _inner.GetFieldType(ordinal);
      }

      public override bool IsDBNull(int ordinal)
      {
         return _inner.IsDBNull(ordinal);
      }

      public override object GetValue(int ordinal)
      {
         if (_inner.IsDBNull(ordinal))
            return DBNull.Value;
         object raw = _inner.GetValue(ordinal);
         Type type = ColumnType(ordinal);
         return type == null ? raw : ConvertValue(raw, type, ordinal);
      }

      public override int GetValues(object[] values)
      {
         int n = Math.Min(values.Length, FieldCount);
         for (int i = 0; i < n; i++)
            values[i] = GetValue(i);
         return n;
      }

      public override bool GetBoolean(int ordinal) { return (bool)Get(ordinal, typeof(bool)); }
      public override byte GetByte(int ordinal) { return (byte)Get(ordinal, typeof(byte)); }
      public override char GetChar(int ordinal) { return (char)Get(ordinal, typeof(char)); }
      public override DateTime GetDateTime(int ordinal) { return (DateTime)Get(ordinal, typeof(DateTime)); }
      public override decimal GetDecimal(int ordinal) { return (decimal)Get(ordinal, typeof(decimal)); }
      public override double GetDouble(int ordinal) { return (double)Get(ordinal, typeof(double)); }
      public override float GetFloat(int ordinal) { return (float)Get(ordinal, typeof(float)); }
      public override Guid GetGuid(int ordinal) { return (Guid)Get(ordinal, typeof(Guid)); }
      public override short GetInt16(int ordinal) { return (short)Get(ordinal, typeof(short)); }
      public override int GetInt32(int ordinal) { return (int)Get(ordinal, typeof(int)); }
      public override long GetInt64(int ordinal) { return (long)Get(ordinal, typeof(long)); }
      public override string GetString(int ordinal) { return (string)Get(ordinal, typeof(string)); }

      public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
      {
         var data = (byte[])Get(ordinal, typeof(byte[]));
         if (buffer == null)
            return data.Length;
         long count = Math.Max(0, Math.Min(length, data.Length - dataOffset));
         if (count > 0)
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
         return count;
      }

      public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
      {
         string data = (string)Get(ordinal, typeof(string));
         if (buffer == null)
            return data.Length;
         long count = Math.Max(0, Math.Min(length, data.Length - dataOffset));
         if (count > 0)
            data.CopyTo((int)dataOffset, buffer, bufferOffset, (int)count);
         return count;
      }

      public override IEnumerator GetEnumerator()
      {
         return new DbEnumerator(this, false);
      }

      /// <summary>Microsoft.Data.Sqlite's schema, with DataType set to what this reader returns.</summary>
      public override DataTable GetSchemaTable()
      {
         DataTable schema = _inner.GetSchemaTable();
         if (schema != null && schema.Columns.Contains("DataType"))
         {
            DataColumn column = schema.Columns["DataType"];
            column.ReadOnly = false;
            for (int i = 0; i < schema.Rows.Count && i < FieldCount; i++)
               schema.Rows[i][column] = GetFieldType(i);
         }
         return schema;
      }

      private object Get(int ordinal, Type wanted)
      {
         if (_inner.IsDBNull(ordinal))
            throw new InvalidCastException("VistaDB stand-in: column '" + GetName(ordinal) + "' is NULL.");
         return ConvertValue(GetValue(ordinal), wanted, ordinal);
      }

      /// <summary>The .NET type of a column's declared type, null when it has none or an unknown one.</summary>
      private Type ColumnType(int ordinal)
      {
         if (_types == null || _types.Length != _inner.FieldCount)
         {
            var types = new Type[_inner.FieldCount];
            for (int i = 0; i < types.Length; i++)
               types[i] = TypeOfDeclared(_inner.GetDataTypeName(i));
            _types = types;
         }
         return _types[ordinal];
      }

      /// <summary>
      /// Microsoft.Data.Sqlite gives the declared type without its length, or, for an expression,
      /// the storage class of the value (INTEGER, REAL, TEXT, BLOB), which maps to the storage
      /// class's own type. INTEGER is, among declared types, only the identity column (see
      /// SqlTranslator), and a declared REAL was made FLOAT4.
      /// </summary>
      internal static Type TypeOfDeclared(string declared)
      {
         if (string.IsNullOrEmpty(declared))
            return null;
         string t = declared.Trim().ToUpperInvariant();
         int cut = t.IndexOfAny(new[] { '(', ' ' });
         if (cut >= 0)
            t = t.Substring(0, cut);
         switch (t)
         {
            case "BIGINT":
            case "INTEGER":
               return typeof(long);
            case "INT":
               return typeof(int);
            case "SMALLINT":
               return typeof(short);
            case "TINYINT":
               return typeof(byte);
            case "BIT":
               return typeof(bool);
            case "DATETIME":
            case "DATETIME2":
            case "SMALLDATETIME":
            case "DATE":
               return typeof(DateTime);
            case "DATETIMEOFFSET":
               return typeof(DateTimeOffset);
            case "DECIMAL":
            case "NUMERIC":
            case "MONEY":
            case "SMALLMONEY":
               return typeof(decimal);
            case "FLOAT":
            case "DOUBLE":
            case "REAL":
               return typeof(double);
            case "FLOAT4":
               return typeof(float);
            case "VARCHAR":
            case "NVARCHAR":
            case "CHAR":
            case "NCHAR":
            case "TEXT":
            case "NTEXT":
            case "XML":
               return typeof(string);
            case "VARBINARY":
            case "BINARY":
            case "IMAGE":
            case "BLOB":
            case "TIMESTAMP":
            case "ROWVERSION":
               return typeof(byte[]);
            case "UNIQUEIDENTIFIER":
               return typeof(Guid);
            default:
               return null;
         }
      }

      private object ConvertValue(object raw, Type type, int ordinal)
      {
         if (raw == null || raw is DBNull || type.IsInstanceOfType(raw))
            return raw;
         CultureInfo inv = CultureInfo.InvariantCulture;
         try
         {
            string text = raw as string;
            byte[] blob = raw as byte[];
            if (type == typeof(string))
               return blob != null ? Encoding.UTF8.GetString(blob) : Convert.ToString(raw, inv);
            if (type == typeof(byte[]))
            {
               if (text != null)
                  return Encoding.UTF8.GetBytes(text);
               if (raw is Guid)
                  return ((Guid)raw).ToByteArray();
               throw new InvalidCastException();
            }
            if (type == typeof(bool))
            {
               if (text != null)
               {
                  long n;
                  if (long.TryParse(text, NumberStyles.Integer, inv, out n))
                     return n != 0;
                  return bool.Parse(text);
               }
               return Convert.ToBoolean(raw, inv);
            }
            if (type == typeof(DateTime))
            {
               if (text != null)
                  return DateTime.Parse(text, inv, DateTimeStyles.AllowWhiteSpaces);
               if (raw is double)
                  return DateTime.FromOADate((double)raw - 2415018.5); // Julian day number
               if (raw is DateTimeOffset)
                  return ((DateTimeOffset)raw).DateTime;
               throw new InvalidCastException();
            }
            if (type == typeof(DateTimeOffset))
            {
               if (text != null)
                  return DateTimeOffset.Parse(text, inv, DateTimeStyles.AllowWhiteSpaces);
               if (raw is DateTime)
                  return new DateTimeOffset((DateTime)raw);
               throw new InvalidCastException();
            }
            if (type == typeof(Guid))
            {
               if (blob != null && blob.Length == 16)
                  return new Guid(blob);
               if (text != null)
                  return new Guid(text);
               throw new InvalidCastException();
            }
            if (type == typeof(decimal) && text != null)
               return decimal.Parse(text, NumberStyles.Float, inv);
            if (type == typeof(char) && text != null && text.Length == 1)
               return text[0];
            if (blob != null)
               throw new InvalidCastException();
            return Convert.ChangeType(raw, type, inv);
         }
         catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
         {
            throw new InvalidCastException("VistaDB stand-in: the value " + Describe(raw) + " of column '" + GetName(ordinal)
               + "' (declared " + GetDataTypeName(ordinal) + ") cannot be read as " + type.Name + ".", ex);
         }
      }

      private static string Describe(object raw)
      {
         var blob = raw as byte[];
         if (blob != null)
            return "BLOB(" + blob.Length + " bytes)";
         return "'" + Convert.ToString(raw, CultureInfo.InvariantCulture) + "' (" + raw.GetType().Name + ")";
      }
   }
}
