/*
 * Replaces each DataSet passing through a WCF data contract with a CompressedDataSet and rebuilds
 * the DataSet on the other side. GetDataContractType tells the serializer to use CompressedDataSet
 * in place of DataSet types. GetObjectToSerialize writes the DataSet in binary remoting format
 * through BinaryFormatter into a GZip stream and keeps the bytes. GetDeserializedObject reverses
 * this through a restricting binder, then reseeds auto-increment columns. A receiver without this
 * surrogate sees only a CompressedDataSet.
 */
using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Diagnostics;
using System.ServiceModel.Channels;

namespace BRIVOVEX.Core.Utility.Surrogates
{
    public class CompressDataSetSurrogate : IDataContractSurrogate
    {

        // Converts DataSet to CompressedDataSet on export
        public Type GetDataContractType(Type type)
        {
            // IsAssignableFrom also matches typed DataSets derived from DataSet, so they travel as
            // CompressedDataSet too.
            if (typeof(DataSet).IsAssignableFrom(type))
            {
                // Return the CompressedDataSet type
                return typeof(CompressedDataSet);
            }
            return type; // For non-DataSet types, return the incoming type
        }

        public object GetObjectToSerialize(object obj, Type targetType)
        {

            // The timing is logged in finally, so it is written even when serialization throws;
            // Debug output appears only in builds with DEBUG defined.
            Stopwatch _sp = new Stopwatch();
            try
            {
                _sp.Start();
                // Requires System.IO.Compression.GZipStream
                if (obj is DataSet)
                {
                    // The two settings below change the caller's DataSet itself and stay set after
                    // the call. A plain DataSet's base type is not DataSet, so only typed DataSets
                    // derived directly from DataSet drop their schema.
                    DataSet ds = (DataSet)obj;

                    // Serialize the dataset binary
                    ds.RemotingFormat = SerializationFormat.Binary;

                    // If Typed Dataset, do not serialize the schema because recipient will have schema
                    if (ds.GetType().BaseType == typeof(System.Data.DataSet))
                        ds.SchemaSerializationMode = System.Data.SchemaSerializationMode.ExcludeSchema;

                    //  Compress the dataset to be transported
                    CompressedDataSet compressed = new CompressedDataSet();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // leaveOpen is true so the MemoryStream survives closing the GZip stream;
                        // closing writes the final compressed block and footer, so ms.Length is
                        // complete only after this block ends.
                        using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress, true))
                        {
                            BinaryFormatter binaryFormatter = new BinaryFormatter();
                            binaryFormatter.Serialize(zipStream, ds);
                            zipStream.Flush();
                            zipStream.Close();
                        }
                        // The buffer is sized from the finished compressed length, and Position
                        // must go back to 0 because the writes left it at the end, where Read
                        // would copy nothing.
                        compressed.Data = new byte[ms.Length];
                        Debug.Write(String.Format("{0} Serialize DataSet Size: {1}", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffff"), ms.Length));

                        ms.Position = 0;
                        ms.Read(compressed.Data, 0, (int)ms.Length);
                    }
                    return compressed;
                }
                return obj;
            }
            finally
            {
                _sp.Stop();
                Debug.WriteLine(string.Format(" Elap: {0}", _sp.ElapsedMilliseconds));
            }
        }


        public object GetDeserializedObject(object obj, Type targetType)
        {
            Stopwatch _sp = new Stopwatch();
            try
            {
                _sp.Start();

                Debug.Write(String.Format("{0} DeSerialize DataSet", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss:ffff")));
                if (obj is CompressedDataSet)
                {
                    CompressedDataSet compressed = (CompressedDataSet)obj;

                    // Null Data gives back a null DataSet rather than an error.
                    if (compressed.Data == null)
                        return null;

                    // Decompress the incoming data
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    // The binder must be set before Deserialize so each type named in the stream
                    // is checked; a refused type ends the whole read with SerializationException.
                    binaryFormatter.Binder = new DataSetBinder();
                    using (MemoryStream ms = new MemoryStream(compressed.Data))
                    {
                        using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Decompress))
                        {
                            DataSet newDs = (DataSet)binaryFormatter.Deserialize(zipStream);
                            // Each non-empty table's auto-increment columns are reseeded just
                            // beyond their existing keys so rows added after transfer do not reuse
                            // them. Ascending columns take the largest key plus one, so keys 1, 5
                            // and 9 with step 1 give seed 10; descending ones take the smallest
                            // key minus one, so -1 and -3 with step -1 give -4.
                            foreach (DataTable t in newDs.Tables)
                            {
                                if (t.Rows.Count > 0)
                                {
                                    foreach (DataColumn c in t.Columns)
                                    {
                                        if (c.AutoIncrement)
                                        {
                                            DataView v;
                                            // The view's row-state filter includes Deleted rows,
                                            // so a key still held by a deleted row is also passed
                                            // over.
                                            if (c.AutoIncrementStep < 0)
                                            {
                                                // Decending primay key
                                                v = new DataView(t, "", "[" + c.ColumnName + "] ASC", DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged | DataViewRowState.Deleted);
                                                if (v.Count > 0)
                                                    c.AutoIncrementSeed = Convert.ToInt64(v[0][c.ColumnName]) - 1;
                                            }
                                            else
                                            {
                                                // Ascending primay key
                                                v = new DataView(t, "", "[" + c.ColumnName + "] DESC", DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged | DataViewRowState.Deleted);
                                                if (v.Count > 0)
                                                    c.AutoIncrementSeed = Convert.ToInt64(v[0][c.ColumnName]) + 1;
                                            }
                                        }
                                    }
                                }
                            }
                            return newDs;
                        }
                    }
                }
                return obj;
            }
            finally
            {
                _sp.Stop();
                Debug.WriteLine(string.Format(" Elap: {0}", _sp.ElapsedMilliseconds));
            }
        }


        /// <summary>
        /// No special processing is required. This method does not need to do anything.
        /// </summary>
        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            return null;
        }

        /// <summary>
        /// No special processing is required. This method does not need to do anything.
        /// </summary>
        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }

        /// <summary>
        /// No custom data is attached to exported contracts by either overload.
        /// </summary>
        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
        }

        // Restricts the types that may be created while reading a compressed DataSet. A DataSet
        // writes its remoting version as a Version, and each Hashtable it holds (extended
        // properties, row and column errors) names the IComparer and IHashCodeProvider types of
        // its members, which .NET Framework binds too.
        private sealed class DataSetBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is false, so a name whose type or assembly cannot be resolved
                // yields null and is refused below rather than thrown from here.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                Type t = type;
                // Arrays are judged by their innermost element type, so int[][] passes as int,
                // while object[] is refused as object.
                while (t != null && t.IsArray)
                    t = t.GetElementType();
                // Primitives, enums, the listed framework types, anything from the System.Data
                // assembly and any DataSet or DataTable subclass are allowed; everything else
                // throws, failing the Deserialize call.
                if (t == null || !(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)
                    || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(DateTimeOffset) || t == typeof(Guid)
                    || t == typeof(DBNull) || t.FullName == "System.UnitySerializationHolder" || t == typeof(Version)
                    || t == typeof(System.Collections.IComparer) || t.FullName == "System.Collections.IHashCodeProvider"
                    || t.Assembly == typeof(DataSet).Assembly || typeof(DataSet).IsAssignableFrom(t) || typeof(DataTable).IsAssignableFrom(t)
                    || t == typeof(System.Collections.BitArray) || t == typeof(System.Collections.ArrayList) || t == typeof(System.Collections.Hashtable)))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
        }
    }

    /// <summary>
    /// The wire contract that DataSets are swapped for; its Name and Namespace must match on both
    /// ends for it to be read back.
    /// </summary>
    [DataContract(Name = "CompressedDataSet", Namespace = "http://cds.example")]
    public class CompressedDataSet
    {
        /// <summary>
        /// Holds the GZip-compressed BinaryFormatter image of the DataSet; null here deserializes
        /// to a null DataSet.
        /// </summary>
        [DataMember]
        public byte[] Data;

        [DataMember]
        public byte CompressionType = 0;
    }
}
