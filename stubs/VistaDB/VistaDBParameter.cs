// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// Parameters are bound to SQLite's statement parameters of the same name.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace VistaDB.Provider
{
   /// <summary>
   /// An input parameter. A null Value is stored as NULL. How SQLite keeps each value: integers
   /// and bool as INTEGER, floating numbers as REAL, decimal, DateTime (yyyy-MM-dd HH:mm:ss.FFFFFFF),
   /// DateTimeOffset and string as TEXT, byte[] and Guid as BLOB; VistaDBDataReader turns them
   /// back into the column's declared type.
   /// </summary>
   public sealed class VistaDBParameter : DbParameter
   {
      private string _name = "";
      private object _value;
      private DbType? _dbType;
      private ParameterDirection _direction = ParameterDirection.Input;
      private string _sourceColumn = "";

      public VistaDBParameter()
      {
      }

      public VistaDBParameter(string parameterName, object value)
      {
         ParameterName = parameterName;
         Value = value;
      }

      public override string ParameterName
      {
         get { return _name; }
         set { _name = value ?? ""; }
      }

      public override object Value
      {
         get { return _value; }
         set { _value = value; }
      }

      public override DbType DbType
      {
         get { return _dbType ?? InferDbType(_value); }
         set { _dbType = value; }
      }

      public override void ResetDbType()
      {
         _dbType = null;
      }

      public override ParameterDirection Direction
      {
         get { return _direction; }
         set
         {
            if (value != ParameterDirection.Input)
               throw new NotSupportedException("VistaDB stand-in: only input parameters are provided.");
            _direction = value;
         }
      }

      public override bool IsNullable { get; set; }

      public override int Size { get; set; }

      public override string SourceColumn
      {
         get { return _sourceColumn; }
         set { _sourceColumn = value ?? ""; }
      }

      public override bool SourceColumnNullMapping { get; set; }

      public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

      internal SqliteParameter ToSqlite()
      {
         var parameter = new SqliteParameter();
         parameter.ParameterName = _name;
         if (_dbType.HasValue)
            parameter.DbType = _dbType.Value;
         parameter.Value = _value ?? DBNull.Value;
         return parameter;
      }

      private static DbType InferDbType(object value)
      {
         if (value == null || value is DBNull)
            return DbType.Object;
         if (value is byte[])
            return DbType.Binary;
         if (value is Guid)
            return DbType.Guid;
         if (value is DateTimeOffset)
            return DbType.DateTimeOffset;
         switch (Type.GetTypeCode(value.GetType()))
         {
            case TypeCode.Boolean: return DbType.Boolean;
            case TypeCode.Byte: return DbType.Byte;
            case TypeCode.SByte: return DbType.SByte;
            case TypeCode.Int16: return DbType.Int16;
            case TypeCode.UInt16: return DbType.UInt16;
            case TypeCode.Int32: return DbType.Int32;
            case TypeCode.UInt32: return DbType.UInt32;
            case TypeCode.Int64: return DbType.Int64;
            case TypeCode.UInt64: return DbType.UInt64;
            case TypeCode.Single: return DbType.Single;
            case TypeCode.Double: return DbType.Double;
            case TypeCode.Decimal: return DbType.Decimal;
            case TypeCode.DateTime: return DbType.DateTime;
            case TypeCode.String: return DbType.String;
            case TypeCode.Char: return DbType.StringFixedLength;
            default: return DbType.Object;
         }
      }
   }

   /// <summary>
   /// The parameters of one <see cref="VistaDBCommand"/>.
   /// </summary>
   public sealed class VistaDBParameterCollection : DbParameterCollection
   {
      private readonly List<VistaDBParameter> _items = new List<VistaDBParameter>();
      private readonly object _syncRoot = new object();

      internal VistaDBParameterCollection()
      {
      }

      /// <summary>Adds an input parameter; a null value is stored as NULL.</summary>
      public VistaDBParameter Add(string parameterName, object value)
      {
         var parameter = new VistaDBParameter(parameterName, value);
         _items.Add(parameter);
         return parameter;
      }

      public override int Add(object value)
      {
         _items.Add(Cast(value));
         return _items.Count - 1;
      }

      public override void AddRange(Array values)
      {
         if (values == null)
            throw new ArgumentNullException("values");
         foreach (object value in values)
            Add(value);
      }

      public override void Clear()
      {
         _items.Clear();
      }

      public override bool Contains(object value)
      {
         return value is VistaDBParameter && _items.Contains((VistaDBParameter)value);
      }

      public override bool Contains(string value)
      {
         return IndexOf(value) >= 0;
      }

      public override void CopyTo(Array array, int index)
      {
         ((ICollection)_items).CopyTo(array, index);
      }

      public override int Count
      {
         get { return _items.Count; }
      }

      public override IEnumerator GetEnumerator()
      {
         return _items.GetEnumerator();
      }

      protected override DbParameter GetParameter(int index)
      {
         return _items[index];
      }

      protected override DbParameter GetParameter(string parameterName)
      {
         int index = IndexOf(parameterName);
         if (index < 0)
            throw new IndexOutOfRangeException("VistaDB stand-in: no parameter named '" + parameterName + "'.");
         return _items[index];
      }

      public override int IndexOf(object value)
      {
         return value is VistaDBParameter ? _items.IndexOf((VistaDBParameter)value) : -1;
      }

      public override int IndexOf(string parameterName)
      {
         for (int i = 0; i < _items.Count; i++)
            if (string.Equals(_items[i].ParameterName, parameterName, StringComparison.OrdinalIgnoreCase))
               return i;
         return -1;
      }

      public override void Insert(int index, object value)
      {
         _items.Insert(index, Cast(value));
      }

      public override bool IsFixedSize
      {
         get { return false; }
      }

      public override bool IsReadOnly
      {
         get { return false; }
      }

      public override bool IsSynchronized
      {
         get { return false; }
      }

      public override void Remove(object value)
      {
         int index = IndexOf(value);
         if (index >= 0)
            _items.RemoveAt(index);
      }

      public override void RemoveAt(int index)
      {
         _items.RemoveAt(index);
      }

      public override void RemoveAt(string parameterName)
      {
         int index = IndexOf(parameterName);
         if (index < 0)
            throw new IndexOutOfRangeException("VistaDB stand-in: no parameter named '" + parameterName + "'.");
         _items.RemoveAt(index);
      }

      protected override void SetParameter(int index, DbParameter value)
      {
         _items[index] = Cast(value);
      }

      protected override void SetParameter(string parameterName, DbParameter value)
      {
         int index = IndexOf(parameterName);
         if (index < 0)
            throw new IndexOutOfRangeException("VistaDB stand-in: no parameter named '" + parameterName + "'.");
         _items[index] = Cast(value);
      }

      public override object SyncRoot
      {
         get { return _syncRoot; }
      }

      private static VistaDBParameter Cast(object value)
      {
         var parameter = value as VistaDBParameter;
         if (parameter == null)
            throw new InvalidCastException("VistaDB stand-in: the collection holds only VistaDBParameter objects.");
         return parameter;
      }
   }
}
