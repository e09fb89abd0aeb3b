/*
 * Provides static helpers that write and remove batches of scratch rows in the SearchValues table,
 * on either SQL Server or SQL Server Compact. A caller picks one Guid for a batch and writes
 * integers, strings or a prepared DataTable under it through InsertData. It later removes that
 * batch with DeleteData using the same Guid, while DeleteDataOlderThan clears leftover batches by
 * CreationDate. Every method opens the given connection if needed, leaves it open afterwards, and
 * joins the caller's Entity Framework transaction when one is passed. Insert and single-batch
 * delete failures are logged and rethrown; failures in the age-based cleanup are logged and
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Localization;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data;
using System.Data.Common;
using Gartetix.GartetixX.Log;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Small table used as memory storage within queries
    /// Stores values temporarily, like queried ids.
    /// </summary>
    public class SearchValue
    {
        /// <summary>
        /// Guid, IntValue and StringValue together form the composite key, so each value may appear
        /// only once within one batch. The insert code writes columns by position in this same
        /// order.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public Guid Guid { get; set; }

        [Key]
        [Column(Order = 1)]
        public int IntValue { get; set; }

        /// <summary>
        /// Because StringValue is part of the key, the integer inserts store an empty string here
        /// rather than null.
        /// </summary>
        [Key]
        [Column(Order = 2, TypeName = "nvarchar")]
        public string StringValue { get; set; }

        /// <summary>
        /// Set once per InsertData call, so all rows of a batch share one timestamp, which
        /// DeleteDataOlderThan compares against.
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Writes each distinct integer once under the given Guid. Duplicates are dropped first
        /// because they would collide on the composite key; for example, [5, 5, 7] yields two rows.
        /// </summary>
        public static void InsertData(Guid guid, IEnumerable<int> list, IDbConnection connection, DbContextTransaction aTransaction = null)
        {
            try
            {
                var currentDate = DateTime.Now;
                // The connection is opened here when needed and is not closed afterwards, so its
                // state after the call may differ from its state before.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                // Any connection that is not a SqlConnection is treated as SQL Server Compact, so
                // a connection from another provider fails the cast in the else branch.
                if (connection is SqlConnection)
                {
                    // Columns are added in the table's column order because SqlBulkCopy without
                    // column mappings matches source columns to destination columns by position.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Guid", typeof(Guid));
                    dt.Columns.Add("IntValue", typeof(Int32));
                    dt.Columns.Add("StringValue", typeof(string));
                    dt.Columns.Add("CreationDate", typeof(DateTime));
                    foreach (var item in list.Distinct())
                    {
                        DataRow r = dt.NewRow();
                        r["Guid"] = guid;
                        r["IntValue"] = item;
                        r["StringValue"] = string.Empty;
                        r["CreationDate"] = currentDate;
                        dt.Rows.Add(r);
                    }

                    // Passing the underlying transaction makes the bulk copy part of the caller's
                    // transaction, so it commits or rolls back with the rest of that work.
                    using (var copy = new SqlBulkCopy((SqlConnection)connection, SqlBulkCopyOptions.Default, (aTransaction != null ? (SqlTransaction)aTransaction.UnderlyingTransaction : null)) { DestinationTableName = "SearchValues" })
                    {
                        copy.WriteToServer(dt);
                    }
                }
                else
                {
                    // TableDirect opens the SearchValues table itself as an updatable result set,
                    // so rows are inserted without building an INSERT statement per value.
                    using (SqlCeCommand aCommand = new SqlCeCommand())
                    {
                        if (aTransaction != null)
                        {
                            aCommand.Transaction = (SqlCeTransaction)aTransaction.UnderlyingTransaction;
                        }
                        aCommand.Connection = (SqlCeConnection)connection;
                        aCommand.CommandText = "SearchValues";
                        aCommand.CommandType = CommandType.TableDirect;
                        using (SqlCeResultSet resultSet = aCommand.ExecuteResultSet(ResultSetOptions.Updatable | ResultSetOptions.Scrollable))
                        {
                            // A single record is created and refilled for each value. The SetValue
                            // indexes follow the table's column order: Guid, IntValue,
                            // StringValue, CreationDate.
                            SqlCeUpdatableRecord updatableRecord = resultSet.CreateRecord();
                            foreach (var item in list.Distinct())
                            {
                                updatableRecord.SetValue(0, guid);
                                updatableRecord.SetValue(1, item);
                                updatableRecord.SetValue(2, string.Empty);
                                updatableRecord.SetValue(3, currentDate);
                                resultSet.Insert(updatableRecord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "Gartetix.GartetixX.Data.SearchValue.InsertData()", "Error while inserting data to database [0](Exception Message possibly duplicated)", ex);
                // Rethrows with the original stack trace after logging, so callers still see the
                // failure.
                throw;
            }
        }
        /// <summary>
        /// Works like the integer overload but for strings: each distinct string is stored with
        /// IntValue 0, because IntValue is part of the key and needs a value. Distinct compares
        /// case-sensitively, so "Abc" and "abc" are both kept.
        /// </summary>
        public static void InsertData(Guid guid, IEnumerable<string> list, IDbConnection connection, DbContextTransaction aTransaction = null)
        {
            try
            {
                var currentDate = DateTime.Now;
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                if (connection is SqlConnection)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Guid", typeof(Guid));
                    dt.Columns.Add("IntValue", typeof(Int32));
                    dt.Columns.Add("StringValue", typeof(string));
                    dt.Columns.Add("CreationDate", typeof(DateTime));
                    foreach (var item in list.Distinct())
                    {
                        DataRow r = dt.NewRow();
                        r["Guid"] = guid;
                        r["IntValue"] = 0;
                        r["StringValue"] = item;
                        r["CreationDate"] = currentDate;
                        dt.Rows.Add(r);
                    }

                    using (var copy = new SqlBulkCopy((SqlConnection)connection, SqlBulkCopyOptions.Default, (aTransaction != null ? (SqlTransaction)aTransaction.UnderlyingTransaction : null)) { DestinationTableName = "SearchValues" })
                    {
                        copy.WriteToServer(dt);
                    }
                }
                else
                {
                    using (SqlCeCommand aCommand = new SqlCeCommand())
                    {
                        if (aTransaction != null)
                        {
                            aCommand.Transaction = (SqlCeTransaction)aTransaction.UnderlyingTransaction;
                        }
                        aCommand.Connection = (SqlCeConnection)connection;
                        aCommand.CommandText = "SearchValues";
                        aCommand.CommandType = CommandType.TableDirect;
                        using (SqlCeResultSet resultSet = aCommand.ExecuteResultSet(ResultSetOptions.Updatable | ResultSetOptions.Scrollable))
                        {
                            SqlCeUpdatableRecord updatableRecord = resultSet.CreateRecord();
                            foreach (var item in list.Distinct())
                            {
                                updatableRecord.SetValue(0, guid);
                                updatableRecord.SetValue(1, 0);
                                updatableRecord.SetValue(2, item);
                                updatableRecord.SetValue(3, currentDate);
                                resultSet.Insert(updatableRecord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "Gartetix.GartetixX.Data.SearchValue.InsertData()", "Error while inserting data to database [1](Exception Message possibly duplicated)", ex);
                throw;
            }
        }
        /// <summary>
        /// Takes a DataTable that must already have IntValue and StringValue columns. On SQL Server
        /// it changes that table in place by adding Guid and CreationDate columns, so passing the
        /// same table a second time fails because those columns already exist.
        /// </summary>
        public static void InsertData(Guid guid, DataTable dt, IDbConnection connection, DbContextTransaction aTransaction = null)
        {

            try
            {
                var currentDate = DateTime.Now;
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                if (connection is SqlConnection)
                {
                    dt.Columns.Add("CreationDate", typeof(DateTime));
                    dt.Columns.Add("Guid", typeof(Guid));
                    foreach (DataRow r in dt.Rows)
                    {
                        r["Guid"] = guid;
                        r["CreationDate"] = currentDate;
                    }
                    // Reorders the columns to Guid, IntValue, StringValue, CreationDate so that
                    // the position-based bulk copy puts each value in the right column.
                    dt.Columns["Guid"].SetOrdinal(0);
                    dt.Columns["IntValue"].SetOrdinal(1);
                    dt.Columns["StringValue"].SetOrdinal(2);
                    dt.Columns["CreationDate"].SetOrdinal(3);

                    // After reordering, index 1 is IntValue, and rows without one are removed.
                    // ToList takes a snapshot first because removing rows while enumerating the
                    // table directly would throw.
                    dt.AsEnumerable().ToList().ForEach(x =>
                    {
                        if (x[1] == null || x[1] == DBNull.Value)
                        {
                            dt.Rows.Remove(x);
                        }
                    });

                    using (var copy = new SqlBulkCopy((SqlConnection)connection, SqlBulkCopyOptions.Default, (aTransaction != null ? (SqlTransaction)aTransaction.UnderlyingTransaction : null)) { DestinationTableName = "SearchValues" })
                    {
                        copy.WriteToServer(dt);
                    }

                }
                else
                {
                    using (SqlCeCommand aCommand = new SqlCeCommand())
                    {
                        if (aTransaction != null)
                        {
                            aCommand.Transaction = (SqlCeTransaction)aTransaction.UnderlyingTransaction;
                        }
                        aCommand.Connection = (SqlCeConnection)connection;
                        aCommand.CommandText = "SearchValues";
                        aCommand.CommandType = CommandType.TableDirect;
                        using (SqlCeResultSet resultSet = aCommand.ExecuteResultSet(ResultSetOptions.Updatable | ResultSetOptions.Scrollable))
                        {
                            SqlCeUpdatableRecord updatableRecord = resultSet.CreateRecord();

                            // This branch leaves the caller's table unchanged. Rows without
                            // IntValue are stored with IntValue 0 instead of being dropped.
                            // Neither branch of this overload removes duplicates.
                            foreach (DataRow item in dt.AsEnumerable())
                            {
                                updatableRecord.SetValue(0, guid);
                                updatableRecord.SetValue(1, item.IsNull("IntValue") ? 0 : item["IntValue"]);
                                updatableRecord.SetValue(2, item["StringValue"]);
                                updatableRecord.SetValue(3, currentDate);
                                resultSet.Insert(updatableRecord);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "Gartetix.GartetixX.Data.SearchValue.InsertData()", "Error while inserting data to database [2](Exception Message possibly duplicated)", ex);
                throw;
            }
        }

        /// <summary>
        /// Removes every row of one batch. The Guid is passed as a command parameter rather than
        /// embedded in the SQL text.
        /// </summary>
        public static void DeleteData(Guid guid, IDbConnection connection, DbContextTransaction aTransaction = null)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                if (connection is SqlConnection)
                {
                    using (SqlCommand command = new SqlCommand())
                    {
                        if (aTransaction != null)
                        {
                            // A command on a connection with an open transaction must be given
                            // that transaction, so it is assigned before the command runs.
                            command.Transaction = (SqlTransaction)aTransaction.UnderlyingTransaction;
                        }
                        command.Connection = (SqlConnection)connection;
                        command.CommandText = "DELETE FROM SearchValues WHERE Guid = @guid";
                        command.Parameters.AddWithValue("@guid", guid);
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (SqlCeCommand command = new SqlCeCommand())
                    {
                        if (aTransaction != null)
                        {
                            command.Transaction = (SqlCeTransaction)aTransaction.UnderlyingTransaction;
                        }
                        command.Connection = (SqlCeConnection)connection;
                        command.CommandText = "DELETE FROM SearchValues WHERE Guid = @guid";
                        command.Parameters.AddWithValue("@guid", guid);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "Gartetix.GartetixX.Data.SearchValue.InsertData()", "Error while deleting data from database (Exception Message possibly duplicated)", ex);
                throw;
            }
        }

        /// <summary>
        /// Cleans up batches that were never deleted. Only the date part of aDateTime is used, so a
        /// value of 15:30 on some day deletes rows created before midnight at the start of that
        /// day, and rows from earlier that same day stay.
        /// </summary>
        public static void DeleteDataOlderThan(DateTime aDateTime, IDbConnection connection, DbContextTransaction aTransaction = null)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
                if (connection is SqlConnection)
                {
                    using (SqlCommand command = new SqlCommand())
                    {
                        if (aTransaction != null)
                        {
                            command.Transaction = (SqlTransaction)aTransaction.UnderlyingTransaction;
                        }
                        command.Connection = (SqlConnection)connection;
                        command.CommandText = "DELETE FROM SearchValues WHERE CreationDate < @olderThan";
                        command.Parameters.AddWithValue("@olderThan", aDateTime.Date);
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (SqlCeCommand command = new SqlCeCommand())
                    {
                        if (aTransaction != null)
                        {
                            command.Transaction = (SqlCeTransaction)aTransaction.UnderlyingTransaction;
                        }
                        command.Connection = (SqlCeConnection)connection;
                        command.CommandText = "DELETE FROM SearchValues WHERE CreationDate < @olderThan";
                        command.Parameters.AddWithValue("@olderThan", aDateTime.Date);
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a cleanup problem does not interrupt
                // the caller; leftover rows stay until a later cleanup succeeds.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "Gartetix.GartetixX.Data.SearchValue.DeleteData()", "Error is not critical, SearchValues will be cleared eventually.", null);
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "Gartetix.GartetixX.Data.SearchValue.DeleteData()", "Error while deleting data from database (No critical Error)", ex);
            }
        }
    }
}
