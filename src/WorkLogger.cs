/*
 * Writes work-log rows through a database context, either one at a time with an optional immediate
 * save, or by queuing entries in a static buffer and writing them together in one commit. Callers
 * reach the single instance through Instance, which also reads the machine name once, and that
 * name is put in front of every stored text. Queued entries are added with LogBulkAppend or
 * LogBulkPrepend. Entries queued with a placeholder id of 0 can be given their real id with
 * UpdateIdForModule. The queue is then written by LogBulkCommit or discarded by
 * ClearWorkLogEntries. Failures are reported to ErrorLogger instead of being thrown, and
 * CleanUpOldEntries also returns false.
 */
using Gartetix.GartetixX.Log;
using System.Runtime.CompilerServices;

namespace Gartetix.GartetixX.Data
{
    public sealed class WorkLogger
    {
        //we are simply using a volatile Singleton, other possibilities would be Lazy constructions..
        private static volatile WorkLogger _instance;
        private static object _syncRoot = new object();
        /// <summary>
        /// Set inside the lock when Instance first creates the object, or "Unknown" if reading the
        /// name throws; LogIntern puts it in front of every log text.
        /// </summary>
        private static string MachineName;

        /// <summary>
        /// Shared queue for bulk logging: being static, every caller on every thread feeds the same
        /// list, so each access locks on the list itself.
        /// </summary>
        private static List<WorkLogEntry> _workLogEntries = new List<WorkLogEntry>();
        private class WorkLogEntry
        {
            public WorkLogModule ModuleName { get; set; }
            public WorkLogMethod MethodName { get; set; }
            public string LogText { get; set; }
            public int? Id { get; set; }
        }

        public static WorkLogger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // Second check inside the lock keeps two threads that both passed the
                        // outer check from each creating an instance.
                        if (_instance == null)
                            _instance = new WorkLogger();

                        if (string.IsNullOrWhiteSpace(MachineName))
                        {
                            try
                            {
                                MachineName = Environment.MachineName;
                            }
                            catch (Exception ex)
                            {
                                MachineName = "Unknown";
                                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, nameof(WorkLogger), "Error while reading ComputerName.", ex);
                            }
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Adds one row through LogIntern and saves at once unless aSaveInMethod is false, in which
        /// case the row stays pending and is written by the caller's next SaveChanges along with
        /// its other changes.
        /// </summary>
        public void Log(CurrentUserEnvironment aEnvironment, Entities aContext, WorkLogModule aModule, WorkLogMethod aMethod, string aWorkText, int? aId = null, bool aSaveInMethod = true)
        {
            try
            {
                LogIntern(aEnvironment, aContext, aModule, aMethod, aWorkText, aId);
                if (aSaveInMethod)
                {
                    aContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Cannot log to worklogs table", ex);
            }
        }



        /// <summary>
        /// Inserts at the front, so later prepends come out first: prepending A then B commits B,
        /// A, then any appended entries.
        /// </summary>
        public void LogBulkPrepend(WorkLogModule aModule, WorkLogMethod aMethod, string aWorkText, int? aId = null)
        {
            WorkLogEntry newentry = new WorkLogEntry()
                                        {
                                            ModuleName = aModule,
                                            MethodName = aMethod,
                                            LogText = aWorkText,
                                            Id = aId
                                        };

            lock (_workLogEntries)
            {
                _workLogEntries.Insert(0, newentry);
            }
        }

        public void LogBulkAppend(WorkLogModule aModule, WorkLogMethod aMethod, string aWorkText, int? aId = null)
        {
            WorkLogEntry newentry = new WorkLogEntry()
            {
                ModuleName = aModule,
                MethodName = aMethod,
                LogText = aWorkText,
                Id = aId
            };

            lock (_workLogEntries)
            {
                _workLogEntries.Add(newentry);
            }
        }

        /// <summary>
        /// Holds the queue lock for the whole write so no entry slips in or out mid-commit; the
        /// queue is cleared even when writing failed, because LogBulkIntern catches its own errors.
        /// </summary>
        public void LogBulkCommit(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            lock (_workLogEntries)
            {
                LogBulkIntern(aEnvironment, aContext);
                _workLogEntries.Clear();
            }
        }

        public bool CleanUpOldEntries(Entities aContext)
        {
            try
            {
                // Removes a row once its CreationDate plus one year lies before the server's
                // current time, e.g. a row created a year and a day ago.
                const string astringCommand = "DELETE FROM WorkLogs WHERE DATEADD(year, 1, CreationDate) < getdate()";
                aContext.Database.ExecuteSqlCommand(astringCommand);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Cannot cleanup worklogs table", ex);
                return false;
            }

            return true;
        }

        private void LogIntern(CurrentUserEnvironment aEnvironment, Entities aContext, WorkLogModule aModule, WorkLogMethod aMethod, string aWorkText, int? aId = null)
        {
            try
            {
                string newModulename = aModule.ToString();
                string newMethodname = aMethod.ToString();
                // The Unknown method is stored as an empty string, not as its enum name.
                if (aMethod == WorkLogMethod.Unknown)
                    newMethodname = "";

                string newText = @$"[{MachineName}] {aWorkText}";

                WorkLog newworklog = new WorkLog()
                {
                    CreatedByID = null,
                    ModuleName = newModulename,
                    MethodName = newMethodname,
                    LogText = newText,
                    ItemId = aId,
                };

                // A user ID of 0 or below leaves CreatedByID null.
                if (aEnvironment.CurrentUser.UserID > 0)
                    newworklog.CreatedByID = aEnvironment.CurrentUser.UserID;

                // Only adds the row to the context; saving is left to Log or LogBulkIntern.
                aContext.WorkLogs.Add(newworklog);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Cannot add entry to worklogs table", ex);
            }
        }

        private void LogBulkIntern(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            // With a transaction already open, rows are saved inside it and commit or rollback
            // stays with the caller; otherwise a dedicated transaction wraps the batch and is
            // rolled back on failure.
            if (aContext.Database.CurrentTransaction is not null)
            {
                try
                {
                    foreach (WorkLogEntry entry in _workLogEntries)
                    {
                        LogIntern(aEnvironment, aContext, entry.ModuleName, entry.MethodName, entry.LogText, entry.Id);
                    }
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Cannot log to worklogs table", ex);
                }
            }
            else
            {

                using (var transaction = aContext.Database.BeginTransaction())
                {
                    try
                    {
                        foreach (WorkLogEntry entry in _workLogEntries)
                        {
                            LogIntern(aEnvironment, aContext, entry.ModuleName, entry.MethodName, entry.LogText, entry.Id);
                        }
                        aContext.SaveChanges();
                        aContext.CommitAndDispose(transaction);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, this, "Cannot log to worklogs table", ex);
                        transaction.Rollback();
                    }
                }
            }

        }

        public void UpdateIdForModule(WorkLogModule aModule, int aNewId)
        {
            lock (_workLogEntries)
            {
                // Only entries whose Id is exactly 0 are patched, while null Ids stay untouched,
                // so 0 marks an item whose id is not yet known, e.g. before its insert is saved.
                foreach (WorkLogEntry entry in _workLogEntries.Where(e => e.ModuleName == aModule && e.Id == 0))
                {
                    entry.Id = aNewId;
                }
            }
        }

        /// <summary>
        /// Drops all queued entries without writing them.
        /// </summary>
        public void ClearWorkLogEntries()
        {
            lock (_workLogEntries)
            {
                _workLogEntries.Clear();
            }
        }

    }
}
