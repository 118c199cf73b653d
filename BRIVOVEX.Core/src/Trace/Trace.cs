/*
 * Buffers trace events in a VistaDB file beside the executing assembly and forwards them to the
 * server in batches. The static Record overloads reach a lazily built singleton whose private
 * Record drops events of disabled types and reports unknown types as HandledException traces;
 * otherwise Save writes the event and its lookup pairs to the local tables. A BackgroundWorker
 * repeats a sleep-then-Flush pass, and each pass sends every row in one call and clears them on
 * success. Cleanup runs the same flush on the caller's thread.
 */
using BRIVOVEX.Core.Prop;
using BRIVOVEX.Core.Trace.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using VistaDB.Provider;

namespace BRIVOVEX.Core.Trace
{

   public sealed class Trace
   {
      private const string DB_NAME = "TRACE.VDB4";

      /// <summary>
      /// The first Record or Cleanup call builds the instance. The constructor then creates the
      /// database, loads the server's type list and starts the worker. A constructor that throws
      /// leaves no instance, so the next call tries again.
      /// </summary>
      private static Trace _instance;
      private static readonly object _instanceLock = new object();
      private static readonly object _flushLock = new object();

      private static Trace Instance
      {
         get
         {
            // The check and the construction both run under the lock, so concurrent first callers
            // build one instance; the constructor's server call also runs inside the lock and
            // blocks other callers until it returns.
            lock (_instanceLock)
            {
               if (_instance == null)
                  _instance = new Trace();
               return _instance;
            }
         }
      }

      /// <summary>
      /// Empty until CreateDatabase sets it to the assembly's directory with a trailing separator,
      /// so DB_NAME can be appended directly.
      /// </summary>
      private string _rootPath = "";
      private int _flushDelay;

      private BackgroundWorker _worker = new BackgroundWorker();
      /// <summary>
      /// False until the database file is known to exist. While it is false, Record, Flush and
      /// Clear return at once, and a failed flush sets it back to false for the rest of the
      /// process.
      /// </summary>
      private bool _initialized = false;
      /// <summary>
      /// Holds the enabled flag for each trace type key loaded from the server; keys absent here
      /// count as unknown types in Record.
      /// </summary>
      private Dictionary<string, bool> _typeEnabldeDict = new Dictionary<string, bool>();

      private string RootPath
      {
         get { return _rootPath; }
      }

      private int FlushDelay
      {
         get { return _flushDelay; }
      }

      private bool Initialized
      {
         get { return _initialized; }
      }

      private Dictionary<string, bool> TypeEnabledDict
      {
         get { return _typeEnabldeDict; }
      }

      private Trace()
      {
         try
         {
            // A missing, empty or non-numeric property makes Parse throw, and the catch then falls
            // back to one second.
            _flushDelay = int.Parse(PropCache.GetProfileProperty("DG35Audit_Trace_FlushDelayTime_Milliseconds"));
         }
         catch
         {
            _flushDelay = 1000;
         }

         // CreateDatabase must run first because it sets RootPath and Initialized, which Record,
         // Flush and the worker start below depend on.
         CreateDatabase();
         InitTypeEnabling();

         // Start Server Flush Worker
         if (Initialized && !_worker.IsBusy)
            ActivateWorker();
      }

      /// <summary>
      /// Only requests cancellation. A pass that is already sleeping notices the flag once its
      /// delay ends. An instance whose constructor threw never started its worker.
      /// </summary>
      ~Trace()
      {
         if (Initialized && _worker.WorkerSupportsCancellation)
            _worker.CancelAsync();
      }

      /// <summary>
      /// Passes a null profile, so the private Record takes the ProfileID of the session's first
      /// user.
      /// </summary>
      public static void Record(string traceTypeKey, string moduleKey, string title, string description, byte[] data, params Tuple<string, string>[] lookups)
      {
         Instance.Record(traceTypeKey, moduleKey, title, description, null, data, lookups);
      }

      public static void Record(string traceTypeKey, string moduleKey, string title, string description, long profileID, byte[] data, params Tuple<string, string>[] lookups)
      {
         Instance.Record(traceTypeKey, moduleKey, title, description, profileID, data, lookups);
      }

      /// <summary>
      /// Records an event that carries no data.
      /// </summary>
      public static void Record(string traceTypeKey, string moduleKey, string title, string description)
      {
         // Binds to the first overload with null data and an empty lookups array.
         Record(traceTypeKey, moduleKey, title, description, null);
      }

      public static void Cleanup()
      {
         // Flush takes the static flush lock, so this call waits for any pass the worker is
         // running before it sends.
         Instance.Flush();
      }

      /// <summary>
      /// Inserts the event row, then one TraceLookup row per pair over the same connection, tying
      /// each lookup to the new identity. No type check happens here, and database errors reach the
      /// caller of the public overload.
      /// </summary>
      private void Save(string traceTypeKey, string moduleKey, string title, string description, long profileID, byte[] data, params Tuple<string, string>[] lookups)
      {
         using (VistaDBConnection conn = new VistaDBConnection(string.Format("Data Source={0}{1}", RootPath, DB_NAME)))
         {
            conn.Open();
            try
            {
               using (VistaDBCommand comm = new VistaDBCommand())
               {
                  comm.Connection = conn;
                  comm.CommandText = "INSERT INTO Trace (TraceTypeKey, ModuleKey, Title, Description, LoggedOn, CreatedOn, CreatedBy, ProfileID, DeploymentVersion, IsServer, Data) VALUES (@TraceTypeKey, @ModuleKey, @Title, @Description, @LoggedOn, @CreatedOn, @CreatedBy, @ProfileID, @DeploymentVersion, @IsServer, @Data); SELECT @@IDENTITY;";
                  comm.Parameters.Add("@TraceTypeKey", traceTypeKey.ToString());
                  comm.Parameters.Add("@ModuleKey", moduleKey);
                  comm.Parameters.Add("@Title", title);
                  comm.Parameters.Add("@Description", description);
                  comm.Parameters.Add("@LoggedOn", DateTime.Now);
                  comm.Parameters.Add("@CreatedOn", DateTime.Now);
                  comm.Parameters.Add("@CreatedBy", GetUsername());
                  comm.Parameters.Add("@ProfileID", profileID);
                  comm.Parameters.Add("@DeploymentVersion", "");
                  comm.Parameters.Add("@IsServer", false);
                  comm.Parameters.Add("@Data", data);
                  // The INSERT yields no rows, so the scalar is the new TraceID from SELECT
                  // @@IDENTITY, which every lookup below reuses.
                  object traceID = comm.ExecuteScalar();

                  foreach (Tuple<string, string> lookup in lookups)
                  {
                     // The reused command still holds the previous parameters, including the event
                     // insert's on the first pass.
                     comm.Parameters.Clear();
                     comm.CommandText = "INSERT INTO TraceLookup (TraceID, LookupKey, LookupValue) VALUES (@TraceID, @LookupKey, @LookupValue)";
                     comm.Parameters.Add("@TraceID", traceID);
                     comm.Parameters.Add("@LookupKey", lookup.Item1);
                     comm.Parameters.Add("@LookupValue", lookup.Item2);
                     comm.ExecuteNonQuery();
                  }
               }
            }
            finally
            {
               conn.Close();
            }
         }
      }

      private void CreateDatabase()
      {

         if (string.IsNullOrEmpty(_rootPath))
         {
            System.Reflection.Assembly thing = System.Reflection.Assembly.GetExecutingAssembly();
            _rootPath = Path.GetDirectoryName(thing.Location) + Path.DirectorySeparatorChar;
         }

         // An existing file is used as it is, with no check of its tables.
         if (File.Exists(string.Format("{0}{1}", RootPath, DB_NAME)))
         {
            _initialized = true;
            return;
         }

         try
         {
            using (VistaDBConnection conn = new VistaDBConnection())
            {
               using (VistaDBCommand comm = new VistaDBCommand())
               {
                  comm.Connection = conn;
                  comm.CommandText = string.Format("CREATE DATABASE '{0}{1}', PAGE SIZE 4, LCID 1033, CASE SENSITIVE FALSE;", RootPath, DB_NAME);
                  comm.ExecuteNonQuery();
               }
            }

            using (VistaDBConnection conn = new VistaDBConnection(string.Format("Data Source={0}{1}", RootPath, DB_NAME)))
            {
               conn.Open();
               try
               {
                  // Schemas come from the models' Column fields. Adding a Column field therefore
                  // affects only newly created files, because existing files skip this step.
                  CreateTable<TraceM>(conn, "Trace");
                  CreateTable<TraceLookupM>(conn, "TraceLookup");
               }
               finally
               {
                  conn.Close();
               }
            }

            _initialized = true;
         }
         catch (Exception ex)
         {
            // Deletes the partly built file so that a later construction does not find it and take
            // it as ready.
            File.Delete(string.Format("{0}{1}", RootPath, DB_NAME));
            // Reports straight to the server; if that call also throws, the exception escapes the
            // constructor and no instance is kept.
            SaveExceptionTrace(ex, "Trace::CreateDatabase - Client Database Init Error");
         }
      }

      /// <summary>
      /// Builds CREATE TABLE from the public instance fields of T that carry ColumnAttribute,
      /// skipping navigation fields; an Identity field becomes IDENTITY(1,1) PRIMARY KEY. For
      /// TraceLookupM this gives TraceLookupID BIGINT IDENTITY(1,1) PRIMARY KEY, TraceID BIGINT,
      /// LookupKey VARCHAR(250) and LookupValue VARCHAR(MAX).
      /// </summary>
      private void CreateTable<T>(VistaDBConnection conn, string tableName) where T : class
      {
         List<string> columns = new List<string>();
         FieldInfo[] fieldinfos = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public);
         foreach (FieldInfo fieldinfo in fieldinfos)
         {
            if (fieldinfo.GetCustomAttribute<ColumnAttribute>() != null)
            {
               DatabaseGeneratedAttribute attr = fieldinfo.GetCustomAttribute<DatabaseGeneratedAttribute>();
               if (attr != null && attr.DatabaseGeneratedOption.Equals(DatabaseGeneratedOption.Identity))
                  columns.Add(string.Format("{0} {1} IDENTITY(1,1) PRIMARY KEY", fieldinfo.Name, GetSqlType(fieldinfo)));
               else
                  columns.Add(string.Format("{0} {1}", fieldinfo.Name, GetSqlType(fieldinfo)));
            }
         }
         if (columns.Count > 0)
         {
            using (VistaDBCommand comm = new VistaDBCommand())
            {
               comm.Connection = conn;
               comm.CommandText = string.Format("CREATE TABLE {0} ({1});", tableName, string.Join(", ", columns.ToArray()));
               comm.ExecuteNonQuery();
            }
         }
      }

      /// <summary>
      /// Asks the server for every trace type under the current session token. A failed call or a
      /// repeated key makes this throw out of the constructor.
      /// </summary>
      private void InitTypeEnabling()
      {
         ITrace trace = Utility.WCF.Create<ITrace>();
         List<TraceTypeM> types = trace.LoadTypes(Utility.Cache.SessionToken);
         foreach (TraceTypeM data in types)
         {
            _typeEnabldeDict.Add(data.TraceTypeKey, data.IsEnabled);
         }
      }

      /// <summary>
      /// Reads every local row and sends them in one call. The rows sent are deleted only when the
      /// server reports success; rows recorded during the call stay for the next pass. One flush
      /// runs at a time, so Cleanup never sends the rows the worker is sending.
      /// </summary>
      private void Flush()
      {
         if (!Initialized)
            return;

         lock (_flushLock)
         using (VistaDBConnection conn = new VistaDBConnection(string.Format("Data Source={0}{1}", RootPath, DB_NAME)))
         {
            conn.Open();
            List<TraceM> sendTraces = new List<TraceM>();
            try
            {
               #region Get Data
               DataSet results = new DataSet();
               results.Tables.Add(new DataTable("Trace"));
               results.Tables.Add(new DataTable("TraceLookup"));

               using (VistaDBCommand comm = new VistaDBCommand())
               {
                  comm.Connection = conn;
                  comm.CommandText = "SELECT * FROM Trace; SELECT * FROM TraceLookup;";

                  using (VistaDBDataAdapter adp = new VistaDBDataAdapter())
                  {
                     adp.SelectCommand = comm;
                     // The adapter names the batch's result sets Table and Table1, and these
                     // mappings route each set into its named table.
                     adp.TableMappings.Add("Table", "Trace");
                     adp.TableMappings.Add("Table1", "TraceLookup");
                     adp.Fill(results);
                     // Links lookup rows to their Trace row by TraceID; with the default
                     // constraint, adding the relation throws if a lookup row has no matching
                     // Trace row.
                     results.Relations.Add("Trace_TraceLookup", results.Tables["Trace"].Columns["TraceID"], results.Tables["TraceLookup"].Columns["TraceID"]);
                  }
               }
               #endregion // Get Data

               foreach (DataRow row in results.Tables["Trace"].Rows)
                  sendTraces.Add(TraceHelper.ConvertToTrace(row));
            }
            finally
            {
               conn.Close();

               // Runs in finally after the connection closes. If conversion throws part way, the
               // rows converted so far are still sent before the exception moves on.
               if (sendTraces.Count > 0)
               {
                  ITrace trace = BRIVOVEX.Core.Utility.WCF.Create<ITrace>();
                  // Clears by highest ID rather than by list, because every sent row has an
                  // identity ID at or below the maximum. For example, sending IDs 3, 4 and 7
                  // clears with 7. A false result keeps every row for the next pass.
                  if (trace.Save(Utility.Cache.SessionToken, sendTraces))
                     Clear(sendTraces.Max(x => x.TraceID));
               }
            }
         }

      }

      /// <summary>
      /// Deletes the rows in both tables at or below maxTraceID in one batch, so lookups leave with
      /// their events. It takes no lock itself and is called only from Flush, inside the flush
      /// lock.
      /// </summary>
      private void Clear(long maxTraceID)
      {
         if (!Initialized)
            return;

         using (VistaDBConnection conn = new VistaDBConnection(string.Format("Data Source={0}{1}", RootPath, DB_NAME)))
         {
            conn.Open();
            try
            {
               using (VistaDBCommand comm = new VistaDBCommand())
               {
                  comm.Connection = conn;
                  comm.CommandText = "DELETE FROM Trace WHERE TraceID <= @TraceID; DELETE FROM TraceLookup WHERE TraceID <= @TraceID;";
                  comm.Parameters.Add("@TraceID", maxTraceID);
                  comm.ExecuteNonQuery();
               }
            }
            finally
            {
               conn.Close();
            }
         }
      }

      /// <summary>
      /// Common path for every public overload. It returns silently when storage is off or the type
      /// is known and disabled, and it turns an unknown type into a HandledException record.
      /// </summary>
      private void Record(string traceTypeKey, string moduleKey, string title, string description, long? profileID, byte[] data, params Tuple<string, string>[] lookups)
      {
         // && binds tighter than ||, so this reads as not initialized, or known and disabled. Once
         // storage is initialized, a null key makes ContainsKey throw.
         if (!Initialized || TypeEnabledDict.ContainsKey(traceTypeKey) && !TypeEnabledDict[traceTypeKey])
            return;

         if (!profileID.HasValue)
            profileID = Utility.Cache.GetSessionInfo().User[0].ProfileID;

         try
         {
            if (!TypeEnabledDict.ContainsKey(traceTypeKey))
            {
               // Frame 0 is this method and frame 1 is the public overload, so frame 2 is normally
               // that overload's caller; for the four-argument overload it is that overload
               // itself. File and line are returned only when symbol files are present.
               StackFrame frame = new StackTrace(true).GetFrame(2);
               string msg = String.Format("Invalid Trace Type: {1}{0}{0}File: {2}{0}Function Name: {3}{0}Line Number: {4}{0}",
                  Environment.NewLine,
                  traceTypeKey,
                  frame.GetFileName(), frame.GetMethod().Name, frame.GetFileLineNumber());
               throw new BadTypeException(msg);
            }
            Instance.Save(traceTypeKey, moduleKey, title, description, profileID.Value, data, lookups);
         }
         catch (BadTypeException bte)
         {
            // Packs the rejected event and its lookups into bytes, which are attached as data to
            // the HandledException record.
            TraceM trace = TraceHelper.ConvertToTrace(1, traceTypeKey, moduleKey, title, description, DateTime.Now, DateTime.Now, GetUsername(), profileID.Value, "", false, data, lookups);
            // The record goes through Save, which skips the type check, so reporting works even
            // when HandledException is not a loaded type, and it cannot loop back here.
            bte.Record(this, "Trace::Save - Invalid Trace Type", Utility.ByteConversions.ConvertObjectToBytes(trace, false));
         }
      }
      private class BadTypeException : Exception
      {
         public BadTypeException()
         {
         }
         public BadTypeException(string message)
            : base(message)
         {
         }
         public BadTypeException(string message, Exception inner)
            : base(message, inner)
         {
         }
         public void Record(Trace instance, string title, byte[] data)
         {
            try
            {
               // Stores the report locally with this exception's stack as the description. Any
               // failure is swallowed, so an unknown type never surfaces to the caller.
               instance.Save("HandledException", "BRIVOVEX", title, GetStackInfo(this), Utility.Cache.GetSessionInfo().User[0].ProfileID, data);
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Sends one HandledException trace straight to the server, bypassing the local file; both
      /// callers use it after local storage has failed. Server errors are not caught here.
      /// </summary>
      private static void SaveExceptionTrace(Exception ex, string title)
      {
         List<TraceM> traces = new List<TraceM>();
         traces.Add(TraceHelper.ConvertToTrace(1, "HandledException", "BRIVOVEX", title, GetStackInfo(ex), DateTime.Now, DateTime.Now, GetUsername(), Utility.Cache.GetSessionInfo().User[0].ProfileID, "", false, null));
         ITrace trace = Utility.WCF.Create<ITrace>();
         trace.Save(Utility.Cache.SessionToken, traces);
      }

      private static string GetStackInfo(Exception ex)
      {
         string msg = Utility.StackTraceHelper.GetStackTrace(ex, true);

         if (ex.InnerException != null)
            msg += string.Format("{0}{0}{0}INNER EXCEPTION:{0}{0}{1}", Environment.NewLine, Utility.StackTraceHelper.GetStackTrace(ex.InnerException, true));

         return msg;
      }

      private static string GetUsername()
      {
         string username;
         //Fast user switching 
         string user;
         string primary;
         // When the active user has changed, the name reads as user as primary, for example A as
         // B; otherwise it is the user alone.
         if (Utility.Cache.IsActiveUserChanged(out user, out primary))
            username = string.Format("{0} as {1}", user, primary);
         else
            username = user;
         return username;
      }

      private static string GetSqlType(DataColumn column)
      {
         return GetSqlType(column.DataType, column.MaxLength);
      }
      private static string GetSqlType(FieldInfo fieldinfo)
      {
         StringLengthAttribute attr = fieldinfo.GetCustomAttribute<StringLengthAttribute>();
         // A string field without StringLength passes -1, which the string case maps to
         // VARCHAR(MAX).
         return GetSqlType(fieldinfo.FieldType, attr == null ? -1 : attr.MaximumLength);
      }
      /// <summary>
      /// Maps a CLR type by its lower-cased Name to a column type. Precision and scale matter only
      /// for decimal, where they default to DECIMAL(10,2). A nullable type, or any other unlisted
      /// type, reaches the default case and throws.
      /// </summary>
      private static string GetSqlType(Type type, int columnSize, int numericPrecision = 10, int numericScale = 2)
      {
         string t = type.Name.ToLower();
         switch (t)
         {
            // byte[]
            case "byte[]":
               return "VARBINARY(MAX)";
            // bool
            case "boolean":
               return "BIT";
            // date and time one word 
            case "datetime":
               return "DATETIME";
            // date and time with zone+hh:mm
            case "datetimeoffset":
               return "DATETIMEOFFSET";
            // to 28 decimal digits
            case "decimal":
               if (numericPrecision == -1 || numericScale == -1)
                  return "DECIMAL";
               return "DECIMAL(" + numericPrecision + "," + numericScale + ")";
            // to 15 decimal digits 5.0E-324 to 1.7E308 
            case "double":
               return "FLOAT";
            // to 10 decimal digits -3.4E38 to 3.4E38
            case "single":
               return "REAL";
            // to 20 decimal digits
            case "int64":
               return "BIGINT";
            // to 10 decimal digits
            case "int32":
               return "INT";
            // to 5 decimal digits
            case "int16":
               return "SMALLINT";
            // unicode characters
            case "string":
               // StringLength(250) gives VARCHAR(250); no length, or a length above 8000, gives
               // VARCHAR(MAX).
               return "VARCHAR(" + ((columnSize == -1 || columnSize > 8000) ? "MAX" : columnSize.ToString()) + ")";
            // unsigned 8-bit integer
            case "byte":
               return "TINYINT";
            // globally unique identifier
            case "guid":
               return "UNIQUEIDENTIFIER";
            default:
               throw new Exception(type.ToString() + " not implemented.");
         }
      }

      #region Session Flushing

      /// <summary>
      /// Handlers are attached once here, and each completion restarts the same worker, so only one
      /// pass runs at a time.
      /// </summary>
      private void ActivateWorker()
      {
         _worker.WorkerSupportsCancellation = true;
         _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
         _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
         _worker.RunWorkerAsync();
      }

      private void worker_DoWork(object sender, DoWorkEventArgs e)
      {
         // Because each pass sleeps first, the first flush comes FlushDelay after construction,
         // and cancellation is checked only after the sleep.
         Thread.Sleep(FlushDelay);
         if (_worker.CancellationPending)
         {
            e.Cancel = true;
         }
         else
            Flush();
      }

      private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         // Restarting from the completion event forms the loop. A cancelled pass or a pending
         // cancellation ends the loop quietly, and only an error reaches the branch below.
         if (!_worker.CancellationPending && !e.Cancelled && e.Error == null)
            _worker.RunWorkerAsync();
         else if (e.Error != null)
         {
            // Any flush error disables local storage for the rest of the process, and the error
            // goes straight to the server. That server may be the one that just failed, so a
            // failed report is dropped rather than thrown out of this callback.
            _initialized = false;
            try
            {
               SaveExceptionTrace(e.Error, "Trace::worker_RunWorkerCompleted - Client Database Flush Error.  Cancelling Client Storage");
            }
            catch
            {
            }
         }
      }

      #endregion // Session Flushing

   }
}
