/*
 * Hooks a Recorder to the tables of a DataSet and keeps it in a shared dictionary under a fresh
 * GUID string key. The Recorder appends one timestamped line per added row, deleted row, changed
 * column or cleared table. GetLogs reads that text by key, and StopRecordingChanges removes the
 * key and unhooks the handlers. Calls go in the order RecordChanges, then GetLogs while recording,
 * then StopRecordingChanges; after the stop, GetLogs returns "".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Records the changes made to a data set (rows added and deleted, columns changed, tables
    /// cleared) so that an error report can show what the user did; each recording has its own key.
    /// </summary>
    public static class DataSetLogger
    {
        /// <summary>
        /// Shared across threads, so every lookup, add and remove takes a lock on it.
        /// </summary>
        private static readonly Dictionary<string, Recorder> _recorders = new Dictionary<string, Recorder>();

        /// <summary>Starts recording the changes of data and returns the key of the recording.</summary>
        public static string RecordChanges(DataSet data)
        {
            // Handlers attach to the tables present now, so a table added to the set later is not
            // recorded.
            Recorder recorder = new Recorder(data);
            string key = Guid.NewGuid().ToString();
            lock (_recorders) _recorders.Add(key, recorder);
            return key;
        }

        /// <summary>Stops the recording and forgets what it held.</summary>
        public static void StopRecordingChanges(string key)
        {
            Recorder recorder;
            lock (_recorders)
            {
                if (!_recorders.TryGetValue(key, out recorder))
                    return;
                // Only the caller that finds and removes the key goes on to unhook, so a second
                // stop with the same key returns at once.
                _recorders.Remove(key);
            }
            recorder.Stop();
        }

        /// <summary>The recorded changes, one line each; "" for an unknown key.</summary>
        public static string GetLogs(string key)
        {
            Recorder recorder;
            lock (_recorders)
            {
                if (!_recorders.TryGetValue(key, out recorder))
                    return "";
            }
            // Read outside the dictionary lock; the recorder locks its own builder.
            return recorder.GetLog();
        }

        private class Recorder
        {
            private readonly DataSet _data;
            private readonly StringBuilder _log = new StringBuilder();

            public Recorder(DataSet data)
            {
                _data = data;
                foreach (DataTable table in _data.Tables)
                {
                    table.RowChanged += Table_RowChanged;
                    table.RowDeleted += Table_RowDeleted;
                    table.ColumnChanged += Table_ColumnChanged;
                    table.TableCleared += Table_TableCleared;
                }
            }

            public void Stop()
            {
                foreach (DataTable table in _data.Tables)
                {
                    table.RowChanged -= Table_RowChanged;
                    table.RowDeleted -= Table_RowDeleted;
                    table.ColumnChanged -= Table_ColumnChanged;
                    table.TableCleared -= Table_TableCleared;
                }
            }

            public string GetLog()
            {
                lock (_log) return _log.ToString();
            }

            private void Add(LogCategories category, string text)
            {
                // Each line holds the local time to the second, the category name and the text,
                // and ends with CRLF.
                lock (_log) _log.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}\r\n", DateTime.Now, category, text);
            }

            private void Table_RowChanged(object sender, DataRowChangeEventArgs e)
            {
                // Only additions are logged here. The values are joined with ", ", and DBNull
                // prints as empty, so a row (1, "A", DBNull) in table Orders gives "Orders 1, A,
                // ".
                if (e.Action == DataRowAction.Add)
                    Add(LogCategories.RowAdded, e.Row.Table.TableName + " " + string.Join(", ", e.Row.ItemArray));
            }

            private void Table_RowDeleted(object sender, DataRowChangeEventArgs e)
            {
                Add(LogCategories.RowDeleted, e.Row.Table.TableName);
            }

            private void Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
            {
                // Writes one line per column set, even when the value is unchanged; a null
                // proposed value prints as empty.
                Add(LogCategories.ColChanged, e.Row.Table.TableName + "." + e.Column.ColumnName + " = " + e.ProposedValue);
            }

            private void Table_TableCleared(object sender, DataTableClearEventArgs e)
            {
                Add(LogCategories.TableCleared, e.TableName);
            }
        }
    }
}
