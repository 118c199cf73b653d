/*
 * Builds trace models, either from DataRows or from separate values. The DataRow overload reads
 * columns by name and follows the "Trace_TraceLookup" relation to collect lookups. The value
 * overload numbers the given key/value pairs itself. Each lookup gets its parent's TraceID and a
 * reference back to the parent TraceM.
 */
using BRIVOVEX.Core.Trace.Models;
using System;
using System.ComponentModel;
using System.Data;

namespace BRIVOVEX.Core.Trace
{
    public static class TraceHelper
    {
        public static TraceM ConvertToTrace(DataRow row)
        {
            var o = new TraceM();
            // Unboxing casts need the exact stored type, so a DBNull or an int in this column
            // throws InvalidCastException.
            o.TraceID = (long)row["TraceID"];
            // DBNull.ToString() returns an empty string, so null text columns come back as ""
            // rather than null.
            o.TraceTypeKey = row["TraceTypeKey"].ToString();
            o.ModuleKey = row["ModuleKey"].ToString();
            o.Title = row["Title"].ToString();
            o.Description = row["Description"].ToString();
            o.LoggedOn = (DateTime)row["LoggedOn"];
            o.CreatedOn = (DateTime)row["CreatedOn"];
            o.CreatedBy = row["CreatedBy"].ToString();
            o.ProfileID = (long)row["ProfileID"];
            o.DeploymentVersion = row["DeploymentVersion"].ToString();
            o.IsServer = (bool)row["IsServer"];
            // Data is the only column here that is checked for DBNull, which maps to a null array.
            o.Data = row["Data"] == DBNull.Value ? null : (byte[])row["Data"];

            // Needs the row's DataSet to define a relation with this name; child rows are added in
            // the order GetChildRows returns them.
            foreach (DataRow lookup in row.GetChildRows("Trace_TraceLookup"))
            {
                var l = new TraceLookupM();
                l.TraceLookupID = (long)lookup["TraceLookupID"];
                // The parent's id is used rather than a column read from the child row.
                l.TraceID = o.TraceID;
                l.LookupKey = lookup["LookupKey"].ToString();
                l.LookupValue = lookup["LookupValue"].ToString();
                l.Trace = o;

                o.TraceLookups.Add(l);
            }

            return o;
        }

        public static TraceM ConvertToTrace(long traceID, string traceTypeKey, string moduleKey, string title, string description, DateTime loggedOn, DateTime createdOn, string createdBy, long profileID, string deploymentVersion, bool isServer, byte[] data, params Tuple<string,string>[] lookups)
        {
            var o = new TraceM()
            {
                TraceID = traceID,
                TraceTypeKey = traceTypeKey,
                ModuleKey = moduleKey,
                Title = title,
                Description = description,
                LoggedOn = loggedOn,
                CreatedOn = createdOn,
                CreatedBy = createdBy,
                ProfileID = profileID,
                DeploymentVersion = deploymentVersion,
                IsServer = isServer,
                Data = data
            };

            // Ids restart at 1 on every call, so three tuples get 1, 2 and 3.
            var traceLookupID = 1L;
            // If no tuples are passed, TraceLookups is left as TraceM initialises it.
            foreach(var lookup in lookups) //(key, value)
            {
                o.TraceLookups.Add(new TraceLookupM()
                {
                    TraceLookupID = traceLookupID++,
                    TraceID = traceID,
                    LookupKey = lookup.Item1,
                    LookupValue = lookup.Item2,
                    Trace = o
                });
            }
            
            return o;
        }

        public static TraceTypeM ConvertToTraceType(DataRow row)
        {
            var o = new TraceTypeM();
            o.TraceTypeKey = row["TraceTypeKey"].ToString();
            o.Name= row["Name"].ToString();
            o.Description = row["Description"].ToString();
            o.IsEnabled = (bool)row["IsEnabled"];
            // As with the other casts, the column must hold a boxed int, not a long or DBNull.
            o.ExpireDays = (int)row["ExpireDays"];

            return o;
        }
    }
}
