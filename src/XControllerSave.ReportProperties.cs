/*
 * Persists single-property edits to a Report entity, with one public method per editable field or
 * field group. Every method follows the same sequence on the caller's Entities context. It loads
 * the report through RefreshReportFromContext, opens a database transaction, and assigns the new
 * value together with the last-modified user and time. It then calls SaveChanges, writes a
 * work-log entry, and commits through CommitAndDispose. The bool result and the
 * Status_ReportSaving out value tell the caller whether it succeeded and, if not, which stage
 * failed. Failures before the work-log stage roll back and return false, while a work-log failure
 * is only logged and the commit still runs.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data;

public static partial class XControllerSave
{
    /// <summary>
    /// Writes one of three nullable date/time fields, chosen by aType, and sets a matching flag.
    /// The flag makes the work-log stage append an entry only for the field that was written. A
    /// null aDateTime clears the chosen field. Returns true with Successfull after the commit,
    /// otherwise false with the failing stage in aStatus.
    /// </summary>
    public static bool SaveReportMeetingDateAndTime(CurrentUserEnvironment aEnvironment, int aReportId, DateTime? aDateTime, FoldPanelControlType aType, Entities aContext, out Status_ReportSaving aStatus)
    {
        // Initial value only: RefreshReportFromContext below assigns aStatus through its own out
        // parameter, so this is overwritten before any return.
        aStatus = Status_ReportSaving.NoErrors;
        // At most one of these three flags becomes true, because each switch case assigns exactly
        // one field and sets exactly one flag.
        bool _updateMeetingDate = false;
        bool _updateMeetingTimeFrom = false;
        bool _updateMeetingTimeTill = false;

        Report _report;
        // Loads the report into aContext before any transaction exists. On failure, the status
        // produced by the loader is handed straight back and nothing is written.
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }

        // The using block disposes the transaction on every exit path, including the early returns
        // inside the catch blocks below.
        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // Only the three meeting cases are handled. Any other aType changes no field and
                // sets no flag, so only the modification stamp below is saved and no work-log
                // entry is appended.
                switch (aType)
                {
                    case FoldPanelControlType.CoreData_MeetingSchedule:
                        _report.MeetingDate = aDateTime;
                        _updateMeetingDate = true;
                        break;
                    case FoldPanelControlType.CoreData_MeetingTimeFrom:
                        _report.MeetingDateTimeFrom = aDateTime;
                        _updateMeetingTimeFrom = true;
                        break;
                    case FoldPanelControlType.CoreData_MeetingTimeTill:
                        _report.MeetingDateTimeTill = aDateTime;
                        _updateMeetingTimeTill = true;
                        break;
                }

                // Stamped on every call, even when the new value equals the old one. DateTime.Now
                // gives the server's local time.
                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                // Rolls back before setting the status so the transaction is not left open.
                // SaveChanges has not run yet at this point, so nothing from this method has
                // reached the database.
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // The date in the message comes from ToShortDateString, which uses the current
                // culture and leaves out the time of day; a missing value prints as NULL.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with {1} to {2}.", _report.ReportID, aType.ToString(), aDateTime.HasValue ? aDateTime.Value.ToShortDateString() : "NULL"), _ex);
                return false;
            }

            try
            {
                // Sends the tracked changes inside the open transaction. They only become
                // permanent when CommitAndDispose runs further down.
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                // A save failure rolls back and reports Error_Unspecified_ToPhenix. This separates
                // it from a failure while assigning values, which reports
                // Error_SavingBasicInformation_ToPhenix.
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with with {2} to {3}.", _report.ReportCode, _report.ReportID, aType.ToString(), aDateTime.HasValue ? aDateTime.Value.ToShortDateString() : "NULL"), _ex);
                return false;
            }

            try
            {
                // Each flag maps to one work-log text. Entries are only appended here and are
                // written together by LogBulkCommit afterwards.
                if (_updateMeetingDate)
                {
                    // The check reads the field just assigned, which equals aDateTime, so
                    // aDateTime.Value is only read when a value exists. Example: a null aDateTime
                    // cleared MeetingDate, so the entry reads "MeetingDate set to: NULL".
                    string _newValue = _report.MeetingDate.HasValue ? aDateTime.Value.ToShortDateString() : "NULL";
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, string.Format("MeetingDate set to: {0}", _newValue.ToString()), _report.ReportID);
                }

                if (_updateMeetingTimeFrom)
                {
                    // Same pattern for the start time. The text uses the short date form of
                    // aDateTime, so the time of day is not part of the logged value.
                    string _newValue = _report.MeetingDateTimeFrom.HasValue ? aDateTime.Value.ToShortDateString() : "NULL";
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, string.Format("MeetingTime From set to: {0}", _newValue.ToString()), _report.ReportID);
                }

                if (_updateMeetingTimeTill)
                {
                    // Same pattern for the end time, with the same short date formatting.
                    string _newValue = _report.MeetingDateTimeTill.HasValue ? aDateTime.Value.ToShortDateString() : "NULL";
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, string.Format("MeetingTime Till set to: {0}", _newValue.ToString()), _report.ReportID);
                }

                // Writes all appended entries using aEnvironment and aContext. It is called even
                // when no flag was set and nothing was appended.
                WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
            }
            catch (Exception _ex)
            {
                // A work-log failure neither rolls back nor returns; execution continues to the
                // commit. When the commit then succeeds, the status set here is replaced by
                // Successfull at the end.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                // The PROCESS entries before and after CommitAndDispose bracket the commit, so the
                // log shows whether the commit was reached and whether it finished.
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                // The commit is the last stage that can return false. The rollback runs after the
                // error is logged, on the same transaction the commit call was handling.
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingDateAndTime for: {0}", _report.ReportID), "Error while commit ReportItem Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit, and overwrites any Error_SavingWorkLog_ToPhenix
        // set earlier.
        aStatus = Status_ReportSaving.Successfull;
        return true;
    }

    /// <summary>
    /// Sets either the meeting leader or the author, chosen by aType, to the employee record whose
    /// ID matches aEmployee, then logs that employee's long name. Uses the same stages and status
    /// values as the date method above.
    /// </summary>
    public static bool SaveReportLeaderAndAuthor(CurrentUserEnvironment aEnvironment, int aReportId, EmployeeProjectData aEmployee, FoldPanelControlType aType, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;
        bool _updateMeetingLeader = false;
        // At most one of these flags becomes true; each switch case sets one.
        bool _updateAuthor = false;

        Report _report;
        // As in every method here, the loader's status is returned unchanged when the report
        // cannot be loaded.
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }

        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // Looks up the employee through aContext by ID rather than assigning aEmployee
                // directly, so the reference given to the report is an entity tracked by this
                // context. FirstOrDefault yields null when no row has that ID.
                EmployeeProjectData _projectDataEmployee = aContext.EmployeeProjectData.FirstOrDefault(p => p.EmployeeProjectDataID == aEmployee.EmployeeProjectDataID);

                // Any aType other than leader or author changes no reference and sets no flag;
                // only the modification stamp is saved.
                switch (aType)
                {
                    case FoldPanelControlType.CoreData_MeetingLeader:
                        _report.MeetingLeader = _projectDataEmployee;
                        _updateMeetingLeader = true;
                        break;
                    case FoldPanelControlType.CoreData_MeetingAuthor:
                        _report.Author = _projectDataEmployee;
                        _updateAuthor = true;
                        break;
                }

                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // The error text takes the name from the passed aEmployee, not from the record
                // loaded from the context.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with {1} to {2}.", _report.ReportID, aType.ToString(), aEmployee.EmployeeLongName), _ex);
                return false;
            }

            try
            {
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                // A save failure rolls back, mirroring the date method.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with with {2} to {3}.", _report.ReportCode, _report.ReportID, aType.ToString(), aEmployee.EmployeeLongName), _ex);
                return false;
            }

            try
            {
                // Reads the name from the entity the report now references, which is the record
                // fetched by ID above.
                if (_updateMeetingLeader)
                {
                    string _newValue = "";

                    // A null long name is logged as an empty string, not as NULL as in the date
                    // entries.
                    if (_report.MeetingLeader.EmployeeLongName != null)
                    {
                        _newValue = _report.MeetingLeader.EmployeeLongName;
                    }

                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, string.Format("MeetingLeader set to: {0}", _newValue), _report.ReportID);
                }

                if (_updateAuthor)
                {
                    string _newValue = "";

                    if (_report.Author.EmployeeLongName != null)
                    {
                        _newValue = _report.Author.EmployeeLongName;
                    }

                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, string.Format("MeetingAuthor set to: {0}", _newValue), _report.ReportID);
                }

                // Writes the appended entries, even if neither flag was set.
                WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
            }
            catch (Exception _ex)
            {
                // As in the date method, the work-log failure is recorded but the transaction
                // still commits.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                // Makes the report change permanent; SaveChanges has already run inside this
                // transaction.
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportLeaderAndAuthor for: {0}", _report.ReportID), "Error while commit ReportItem Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit.
        aStatus = Status_ReportSaving.Successfull;
        return true;
    }

    /// <summary>
    /// Replaces the report's company with aCompany and writes one work-log entry naming its
    /// CompanyID. The stages, status values and rollback rules match the methods above.
    /// </summary>
    public static bool SaveReportMeetingCompany(CurrentUserEnvironment aEnvironment, int aReportId, CompanyProjectData aCompany, int aOldProjectId, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }


        // Transaction opened after the report is loaded, as in the other methods.
        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // The caller's aCompany object is assigned as given; unlike the leader/author
                // method, it is not looked up in aContext first.
                _report.Company = aCompany;

                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // The error messages identify the new company by aCompany.CompanyID.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new Meeting Company ID {1}.", _report.ReportID, aCompany.CompanyID), _ex);
                return false;
            }

            try
            {
                // Sends the company change and the modification stamp inside the transaction.
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with new Meeting Company ID {2}.", _report.ReportCode, _report.ReportID, aCompany.CompanyID), _ex);
                return false;
            }

            try
            {
                // Instead of bulk append plus commit, this writes a single entry in one call with
                // aEnvironment and aContext. The last argument is passed as true.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating Meeting Company to ID: {0}", aCompany.CompanyID), _report.ReportID, true);
            }
            catch (Exception _ex)
            {
                // Failure here is only logged; the commit below still runs and, if it succeeds,
                // the final status is Successfull.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                // Commits, and on failure falls into the rollback below.
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportMeetingCompany for: {0}", _report.ReportID), "Error while commit ReportItem Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit.
        aStatus = Status_ReportSaving.Successfull;
        return true;

    }

    /// <summary>
    /// Stores a new author sign string on the report. Null, empty or whitespace values are stored
    /// as given; no check is made before assignment.
    /// </summary>
    public static bool SaveReportAuthorSign(CurrentUserEnvironment aEnvironment, int aReportId, string aAuthorSign, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }


        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // Plain assignment; nothing compares the new sign with the old one, so an
                // unchanged value still stamps the modification fields and writes a work-log
                // entry.
                _report.AuthorSign = aAuthorSign;

                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // Null, empty or whitespace-only signs appear as NULL in the error text. The
                // work-log text below prints the value as given instead.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new AuthorSign {1}.", _report.ReportID, !string.IsNullOrWhiteSpace(aAuthorSign) ? aAuthorSign : "NULL"), _ex);
                return false;
            }

            try
            {
                // Sends the sign and the modification stamp inside the transaction.
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with new AuthorSign {2}.", _report.ReportCode, _report.ReportID, !string.IsNullOrWhiteSpace(aAuthorSign) ? aAuthorSign : "NULL"), _ex);
                return false;
            }

            try
            {
                // string.Format turns a null aAuthorSign into an empty string, so the entry then
                // reads "Updating AuthorSign to " with nothing after it.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating AuthorSign to {0}", aAuthorSign), _report.ReportID, true);
            }
            catch (Exception _ex)
            {
                // Logged only; the commit still proceeds.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                // Commit failure below is the only failure after SaveChanges that returns false.
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportAuthorSign for: {0}", _report.ReportID), "Error while commit Report Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit.
        aStatus = Status_ReportSaving.Successfull;
        return true;

    }

    /// <summary>
    /// Stores a new outgoing mail code on the report using the same sequence as the author sign.
    /// Any string, including null or whitespace, is stored as given.
    /// </summary>
    public static bool SaveReportOutgoingMailCode(CurrentUserEnvironment aEnvironment, int aReportId, string aOutgoingMailCode, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }


        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // No comparison with the current code is made, so every call writes and logs.
                _report.OutgoingMailCode = aOutgoingMailCode;

                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // Whitespace-only and null codes both print as NULL here, while the work-log entry
                // below prints them as given.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new OutgoingMailCode {1}.", _report.ReportID, !string.IsNullOrWhiteSpace(aOutgoingMailCode) ? aOutgoingMailCode : "NULL"), _ex);
                return false;
            }

            try
            {
                // Sends the new code inside the open transaction.
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with new OutgoingMailCode {2}.", _report.ReportCode, _report.ReportID, !string.IsNullOrWhiteSpace(aOutgoingMailCode) ? aOutgoingMailCode : "NULL"), _ex);
                return false;
            }

            try
            {
                // A null code becomes an empty string in this text through string.Format.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating OutgoingMailCode to {0}", aOutgoingMailCode), _report.ReportID, true);
            }
            catch (Exception _ex)
            {
                // Logged only; the commit still proceeds.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                // Commits the report change; on failure, the block below rolls back and returns
                // false.
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportOutgoingMailCode for: {0}", _report.ReportID), "Error while commit ReportItem Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit.
        aStatus = Status_ReportSaving.Successfull;
        return true;

    }

    /// <summary>
    /// Sets or clears the report's creation date. A null aReportCreationDate clears it, and every
    /// call writes regardless of the current value.
    /// </summary>
    public static bool SaveReportCreationDate(CurrentUserEnvironment aEnvironment, int aReportId, DateTime? aReportCreationDate, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }


        using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
        {
            try
            {
                // Stores the full DateTime value, including any time of day, although the messages
                // below show only the date.
                _report.ReportCreationDate = aReportCreationDate;

                _report.LastModifiedByID = aEnvironment.CurrentUserId;
                _report.LastModifiedDate = DateTime.Now;
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                // Short date format per the current culture, or NULL when no date is given.
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new ReportCreationDate {1}.", _report.ReportID, aReportCreationDate.HasValue ? aReportCreationDate.Value.ToShortDateString() : "NULL"), _ex);
                return false;
            }

            try
            {
                // Sends the new date inside the open transaction.
                aContext.SaveChanges();
            }
            catch (Exception _ex)
            {
                RollbackTransactions(_transaction);
                aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with new ReportCreationDate {2}.", _report.ReportCode, _report.ReportID, aReportCreationDate.HasValue ? aReportCreationDate.Value.ToShortDateString() : "NULL"), _ex);
                return false;
            }

            try
            {
                // The work-log text uses the same NULL fallback and short date format as the error
                // messages.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating ReportCreationDate to {0}", aReportCreationDate.HasValue ? aReportCreationDate.Value.ToShortDateString() : "NULL"), _report.ReportID, true);
            }
            catch (Exception _ex)
            {
                // Logged only; the commit still proceeds.
                aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                // Commits the report change; on failure, the block below rolls back and returns
                // false.
                aContext.CommitAndDispose(_transaction);
                aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
            }
            catch (Exception _ex)
            {
                aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportCreationDate for: {0}", _report.ReportID), "Error while commit Report Transaction to GartetixX.", _ex);
                RollbackTransactions(_transaction);
                return false;
            }
        }

        // Reached only after a successful commit.
        aStatus = Status_ReportSaving.Successfull;
        return true;

    }

    /// <summary>
    /// Sets ReportStatusID only when it differs from the current value. An unchanged status returns
    /// true with Successfull without opening a transaction, stamping the modification fields or
    /// writing a work-log entry.
    /// </summary>
    public static bool SaveReportStatus(CurrentUserEnvironment aEnvironment, int aReportId, int? aStatusId, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }

        // Nullable comparison: null equals null, and null differs from any value. Example: current
        // 3 with aStatusId 3 skips the block. Current null with aStatusId 5 enters it, and current
        // 5 with aStatusId null enters it and clears the status.
        if (_report.ReportStatusID != aStatusId)
        {
            using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The status is stored as an ID only; no navigation property is set here.
                    _report.ReportStatusID = aStatusId;

                    _report.LastModifiedByID = aEnvironment.CurrentUserId;
                    _report.LastModifiedDate = DateTime.Now;
                }
                catch (Exception _ex)
                {
                    RollbackTransactions(_transaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    // The ID prints as NULL when the status is being cleared.
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new ReportStatusID {1}.", _report.ReportID, aStatusId.HasValue ? aStatusId.Value.ToString() : "NULL"), _ex);
                    return false;
                }

                try
                {
                    // Sends the new status ID inside the transaction; a database rejection of the
                    // ID lands in the catch below.
                    aContext.SaveChanges();
                }
                catch (Exception _ex)
                {
                    RollbackTransactions(_transaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with ReportStatus {2}.", _report.ReportCode, _report.ReportID, aStatusId.HasValue ? aStatusId.Value.ToString() : "NULL"), _ex);
                    return false;
                }

                try
                {
                    // Logs the new ID, or NULL when the status was cleared.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating ReportStatus to ID {0}", aStatusId.HasValue ? aStatusId.Value.ToString() : "NULL"), _report.ReportID, true);
                }
                catch (Exception _ex)
                {
                    // Logged only; the commit still proceeds.
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                    //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                    // Commits the report change; on failure, the block below rolls back and
                    // returns false.
                    aContext.CommitAndDispose(_transaction);
                    aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
                }
                catch (Exception _ex)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveReportStatus for: {0}", _report.ReportID), "Error while commit Report Transaction to GartetixX.", _ex);
                    RollbackTransactions(_transaction);
                    return false;
                }
            }
        }

        // Also reached when the status was unchanged, so the result alone does not show whether a
        // write happened.
        aStatus = Status_ReportSaving.Successfull;
        return true;
    }

    /// <summary>
    /// Sets the report's technical status only when it differs from the current one, using the same
    /// skip-if-equal rule as SaveReportStatus.
    /// </summary>
    public static bool SaveTechnicalReportStatus(CurrentUserEnvironment aEnvironment, int aReportId, ReportTechnicalStatus aTechnicalStatus, Entities aContext, out Status_ReportSaving aStatus)
    {
        aStatus = Status_ReportSaving.NoErrors;

        Report _report;
        if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out _report, out aStatus))
        {
            return false;
        }

        // Compared with the != operator. When the values are equal, nothing is written or logged
        // and the method still returns true with Successfull.
        if (_report.ReportTechnicalStatus != aTechnicalStatus)
        {
            using (DbContextTransaction _transaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Assigns the new value and stamps the modifying user and local time together,
                    // so they are saved in the same SaveChanges call.
                    _report.ReportTechnicalStatus = aTechnicalStatus;
                    _report.LastModifiedByID = aEnvironment.CurrentUserId;
                    _report.LastModifiedDate = DateTime.Now;
                }
                catch (Exception _ex)
                {
                    RollbackTransactions(_transaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    // aTechnicalStatus appears in the messages through its ToString result.
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), string.Format("Error preparing ReportID: {0} with new TechnicalStatus {1}.", _report.ReportID, aTechnicalStatus), _ex);
                    return false;
                }

                try
                {
                    // Sends the change inside the transaction; failure rolls back and returns
                    // Error_Unspecified_ToPhenix.
                    aContext.SaveChanges();
                }
                catch (Exception _ex)
                {
                    RollbackTransactions(_transaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), string.Format("Could not save Report {0} - ID: {1} with TechnicalStatus {2}.", _report.ReportCode, _report.ReportID, aTechnicalStatus), _ex);
                    return false;
                }

                try
                {
                    // The entry uses the same ToString text as the error messages.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, string.Format("Updating TechnicalStatus to {0}", aTechnicalStatus), _report.ReportID, true);
                }
                catch (Exception _ex)
                {
                    // Logged only; the commit still proceeds.
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), "Error while commit Report-WorkLog.", _ex);
                    //Nicht zwingend das WorkLog zu commiten, wenn dieser nicht funktioniert
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), string.Format("Committing to GartetixX."), null);
                    // Commits the report change; on failure, the block below rolls back and
                    // returns false.
                    aContext.CommitAndDispose(_transaction);
                    aEnvironment.Log(ErrorLogLevel.PROCESS, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), string.Format("Committed to GartetixX"), null);
                }
                catch (Exception _ex)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ERROR, string.Format("XControllerSave.SaveTechnicalReportStatus for: {0}", _report.ReportID), "Error while commit Report Transaction to GartetixX.", _ex);
                    RollbackTransactions(_transaction);
                    return false;
                }
            }
        }
        // Reached after a successful commit or when the technical status was already equal.
        aStatus = Status_ReportSaving.Successfull;
        return true;

    }

}
