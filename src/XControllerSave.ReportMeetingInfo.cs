/*
 * Applies single, focused edits to one Report row: its document number, a person assigned to one
 * of several roles, the meeting company, the follow-up company, the follow-up meeting details, and
 * the meeting place and subject. Every public method starts with RefreshReportFromContext, which
 * finds the report in the shared Entities context and reloads it from the database. Each method
 * then opens a database transaction, sets the new values plus LastModifiedByID and
 * LastModifiedDate, calls SaveChanges, writes a work-log entry and commits. Results come back as a
 * bool plus a Status_ReportSaving out value, and failures are also written to the environment log.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;
using System.Data.Entity;
using System.Linq.Expressions;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Finds the report for aReportId and brings it in line with the database. The instance
        /// already tracked by aContext is reused, and otherwise it is queried. Returns false with
        /// Error_ReportNotFound_ToPhenix when no row exists, or
        /// Error_FetchingReportFromDatabase_ToPhenix when any step throws. On the exception path
        /// aReport may still hold the report found before the failure. With aIncludeEmployees set,
        /// the five related employee entities are reloaded as well.
        /// </summary>
        public static bool RefreshReportFromContext(CurrentUserEnvironment aEnvironment, int aReportId, bool aIncludeEmployees, Entities aContext, out Report aReport, out Status_ReportSaving aStatus)
        {
            aStatus = Status_ReportSaving.NoErrors;
            aReport = null;
            try
            {
                // Checks the change tracker first, so a report this context already holds is
                // reused as the same instance rather than fetched again.
                if (aContext.ChangeTracker.Entries<Report>().Any(s => s.Entity.ReportID == aReportId))
                {
                    aReport = aContext.ChangeTracker.Entries<Report>().FirstOrDefault(s => s.Entity.ReportID == aReportId).Entity;
                }
                if (aReport == null)
                {
                    // The report is not tracked yet, so it is queried. The result stays null when
                    // no row has this ReportID.
                    aReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);
                }
                else
                {
                    // Reload overwrites the tracked instance's values with the current database
                    // values and discards its unsaved in-memory edits. Callers therefore start
                    // their single change from the stored state.
                    aContext.Entry(aReport).Reload();
                }
                // Only reached with null when the database query found nothing, because the
                // tracked path always yields an entity.
                if (aReport == null)
                {
                    aStatus = Status_ReportSaving.Error_ReportNotFound_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportFromContext", String.Format("No Report with ReportID {0} found. ", aReportId));
                    return false;
                }
                // Only roles whose foreign key has a value are reloaded. If any reload throws, for
                // example because a navigation property is null, the catch below turns that into a
                // fetch error.
                if (aIncludeEmployees)
                {
                    if (aReport.AuthorID.HasValue)
                    { aContext.Entry(aReport.Author).Reload(); }
                    if (aReport.MeetingLeaderID.HasValue)
                    { aContext.Entry(aReport.MeetingLeader).Reload(); }
                    if (aReport.ITAuthorID.HasValue)
                    { aContext.Entry(aReport.ITAuthor).Reload(); }
                    if (aReport.ITReleasedByID.HasValue)
                    { aContext.Entry(aReport.ITReleasedBy).Reload(); }
                    if (aReport.ITSentByID.HasValue)
                    { aContext.Entry(aReport.ITSentBy).Reload(); }
                }
            }
            catch (Exception e)
            {
                // Covers both the lookups and the reloads. The caller sees false and this status,
                // whichever step failed.
                aStatus = Status_ReportSaving.Error_FetchingReportFromDatabase_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportFromContext", String.Format("Error while fetching and refreshing ReportID {0}. ", aReportId), e);
                return false;
            }
            // True means aReport is non-null and reflects the database. aStatus is still NoErrors
            // at this point.
            return true;
        }

        /// <summary>
        ///  Update Report-Information Document-Number
        /// </summary>
        public static bool SaveReportDocumentNumber(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, string aDocumentNumber, out Status_ReportSaving aStatus)
        {
            // The refresh call below replaces this status. It is only an initial value for the out
            // parameter.
            aStatus = Status_ReportSaving.NoErrors;
            Report lReport;
            // Set only when the collection's DefaultDocumentNumber is also changed. It decides
            // whether a second work-log entry is written for the collection.
            bool lLinkedToDefaults = false;
            // The refresh runs before the transaction is opened, so its read is not part of the
            // transaction. Its failure status is passed straight back to the caller.
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            // The transaction wraps SaveChanges and the work-log writes up to the explicit commit.
            // Every early return first calls RollbackTransactions.
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Assigning to the tracked report only marks it modified. Nothing reaches the
                    // database until SaveChanges runs below.
                    lReport.DocumentNumber = aDocumentNumber;
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    // This catch only guards the three property assignments. Errors there end the
                    // method before any database write.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0}. ", lReport.ReportID), e);
                    return false;
                }
                try
                {
                    // Set DocumentNumber also at ReportCollection if last Report.
                    if (aContext.ReportCollections.AsNoTracking().FirstOrDefault(s => s.ReportCollectionID == lReport.ReportCollectionID).LinkLastReportToDefault)
                    {
                        // The collection is read with AsNoTracking, so this read-only check adds
                        // nothing to the change tracker. The report counts as last when no other
                        // report names it as PredecessorID. For example, with report 11 having
                        // PredecessorID 10, saving on 11 updates the default but saving on 10 does
                        // not. If no collection matches, reading LinkLastReportToDefault throws
                        // and the catch below handles it.
                        if (!aContext.Reports.AsNoTracking().Any(s => s.PredecessorID == lReport.ReportID))
                        {
                            ReportCollection lReportCollection;
                            Status_ReportCollectionSaving lStatus;
                            // The collection is fetched through its own refresh helper rather than
                            // reused from the AsNoTracking query above, because that instance
                            // would not be tracked. A failure rolls back and returns a
                            // collection-fetch status.
                            if (!RefreshReportCollectionFromContext(aEnvironment, lReport.ReportCollectionID, aContext, out lReportCollection, out lStatus))
                            {
                                RollbackTransactions(lTransaction);
                                aStatus = Status_ReportSaving.Error_FetchingReportCollectionFromDatabase_ToPhenix;
                                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), String.Format("Error getting ReportCollectionID: {0} for updating Default-DocumentNumber. ", lReport.ReportID));
                                return false;
                            }
                            // The collection's default gets the same value just written to the
                            // report, so both are saved together by the single SaveChanges below.
                            lReportCollection.DefaultDocumentNumber = aDocumentNumber;
                            lReportCollection.LastModifiedByID = aEnvironment.CurrentUserId;
                            lReportCollection.LastModifiedDate = DateTime.Now;
                            lLinkedToDefaults = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the collection checks or the default update lands here.
                    // That includes a missing collection for the report's ReportCollectionID.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_UpdatingReportCollectionDefaultDocumentNumber_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), String.Format("Error updating ReportCollectionID: {0} with new Default-DocumentNumber. ", lReport.ReportID), e);
                    return false;
                }
                try
                {
                    // SaveChanges writes every pending change in aContext, not only the report and
                    // collection, inside the open transaction.
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1} ", lReport.ReportCode, lReport.ReportID), e);
                    return false;
                }
                try
                {
                    // The work log is written only after SaveChanges succeeded and before the
                    // commit. It takes the same context and the report's ID.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating DocumentNumber-Macro to {0}", lReport.DocumentNumber), lReport.ReportID);
                    if (lLinkedToDefaults)
                    {
                        // The collection entry is keyed by ReportCollectionID, so the change
                        // appears in the collection's history too.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportCollection, WorkLogMethod.Edit, String.Format("Updating Default-DocumentNumber-Macro to {0}, by linked defaults", lReport.DocumentNumber), lReport.ReportCollectionID);
                    }
                }
                catch (Exception e)
                {
                    // A work-log failure is logged and recorded in aStatus but does not abort. The
                    // method goes on to commit, and on success aStatus is replaced by Successfull.
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    // The Transaction-level log lines before and after the commit show in the
                    // environment log whether the commit was reached and whether it finished.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportDocumentNumber for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    // Rollback is called after the failed commit attempt, and the method returns
                    // false with the commit status.
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }
            // Reached only after a commit that did not throw.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }

        /// <summary>
        ///  Update Report-EmployeeProjectData
        /// </summary>
        public static bool SetReportEmployeeProjectData(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, int? aEmployeeProjectDataId, ReportEmployeeProjectDataType aEmployeeType, out Status_ReportSaving aStatus)
        {
            // Same flow as the document-number save: refresh, set, SaveChanges, work log, commit.
            aStatus = Status_ReportSaving.NoErrors;
            Report lReport = null;
            // The report is refreshed without employees, since only a foreign-key value is changed
            // here.
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // aEmployeeType chooses which of five foreign keys receives
                    // aEmployeeProjectDataId. A null ID clears that role. An enum value outside
                    // these cases changes no foreign key, but the modification stamp below is
                    // still set and saved.
                    switch (aEmployeeType)
                    {
                        case ReportEmployeeProjectDataType.Author:
                            {
                                // Only the ID is assigned. The Author navigation property is not
                                // touched here.
                                lReport.AuthorID = aEmployeeProjectDataId;
                            }
                            break;
                        case ReportEmployeeProjectDataType.MeetingLeader:
                            {
                                lReport.MeetingLeaderID = aEmployeeProjectDataId;
                            }
                            break;
                        case ReportEmployeeProjectDataType.ITAuthor:
                            {
                                lReport.ITAuthorID = aEmployeeProjectDataId;
                            }
                            break;
                        case ReportEmployeeProjectDataType.ITReleasedByID:
                            {
                                lReport.ITReleasedByID = aEmployeeProjectDataId;
                            }
                            break;
                        case ReportEmployeeProjectDataType.ITSentByID:
                            {
                                lReport.ITSentByID = aEmployeeProjectDataId;
                            }
                            break;
                    }
                    // The stamp is set whatever case ran, so every call records the current user
                    // as the last modifier.
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    // The log text prints "NULL" for a cleared role, so a cleared assignment can
                    // be told apart from a failed one.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0}. Setting {1} to EmployeeProjectDataID: {2}", lReport.ReportID, aEmployeeType.ToString(), aEmployeeProjectDataId.HasValue ? aEmployeeProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // A failure here, such as a foreign-key violation for an unknown ID, rolls
                    // back and returns Error_Unspecified_ToPhenix.
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1}. Setting {2} to EmployeeProjectDataID: {3}", lReport.ReportCode, lReport.ReportID, aEmployeeType.ToString(), aEmployeeProjectDataId.HasValue ? aEmployeeProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // String.Format renders a null int? as an empty string. For example, ID 42 for
                    // Author gives "Updating Author to 42", while clearing it gives "Updating
                    // Author to ".
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating {0} to {1}", aEmployeeType.ToString(), aEmployeeProjectDataId), lReport.ReportID);
                }
                catch (Exception e)
                {
                    // As in the other setters, a work-log failure does not stop the commit that
                    // follows.
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetReportEmployeeProjectData for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }
            // A successful commit ends with true and Successfull.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }

        /// <summary>
        ///  Update Report-MeetingCompany
        /// </summary>
        public static bool SetMeetingCompany(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, int? aCompanyProjectDataId, out Status_ReportSaving aStatus)
        {
            // Besides changing the company, this may also move MeetingPlace to the new company's
            // address when it still showed the old one.
            aStatus = Status_ReportSaving.NoErrors;
            Report lReport = null;
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                // Decided before the company is swapped, because the test needs the old company's
                // address.
                bool lSynchronizeMeetingPlace = false;
                // Placeholder used in the work-log text when the resulting MeetingPlace is blank.
                string lAddressForLog = "[Nothing]";
                try
                {
                    // Check if MeetingPlace is the same as CompanyAddress, if so set to NEW Company address finally.
                    CompanyProjectData lOldCompany = null;
                    // When the foreign key is set but the navigation property is not populated,
                    // the old company is queried by ID. Otherwise the navigation value is used,
                    // which is null when CompanyID has no value.
                    if (lReport.CompanyID.HasValue && lReport.Company == null)
                    {
                        lOldCompany = aContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == lReport.CompanyID);
                    }
                    else
                    {
                        lOldCompany = lReport.Company;
                    }
                    // MeetingPlace follows the company when it is blank, or when it still equals
                    // the old company's address. For example, with the old address "Main St 1", a
                    // MeetingPlace of "Main St 1" is replaced and "Room 4" is kept.
                    if (String.IsNullOrWhiteSpace(lReport.MeetingPlace) || ((lOldCompany != null) && (lReport.MeetingPlace == lOldCompany.CompanyAddress)))
                    {
                        lSynchronizeMeetingPlace = true;
                    }

                    // Both the navigation property and the foreign key are set so they agree on
                    // the tracked entity. When the lookup finds no company, the navigation becomes
                    // null.
                    lReport.Company = aContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == aCompanyProjectDataId);
                    lReport.CompanyID = aCompanyProjectDataId;
                    if (lSynchronizeMeetingPlace)
                    {
                        // With no company found, a synchronised MeetingPlace becomes null rather
                        // than keeping the old company's address.
                        lReport.MeetingPlace = lReport.Company != null ? lReport.Company.CompanyAddress : null;
                    }
                    // Runs whether or not the place was synchronised, but the value is only
                    // written to the work log on the synchronised path.
                    if (!String.IsNullOrWhiteSpace(lReport.MeetingPlace))
                    {
                        lAddressForLog = lReport.MeetingPlace;
                    }
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0}. Setting MeetingCompany to CompanyProjectDataID: {1}", lReport.ReportID, aCompanyProjectDataId.HasValue ? aCompanyProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // Saves the report with its new company and, when synchronised, its new
                    // MeetingPlace in one statement batch within the transaction.
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1}.  Setting MeetingCompany to CompanyProjectDataID: {2}", lReport.ReportCode, lReport.ReportID, aCompanyProjectDataId.HasValue ? aCompanyProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // The work-log text names the new place only when it was synchronised.
                    // Otherwise just the company ID is logged.
                    if (lSynchronizeMeetingPlace)
                    {
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating MeetingCompany to {0} and MeetingPlace to {1}", aCompanyProjectDataId, lAddressForLog), lReport.ReportID);
                    }
                    else
                    {
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating MeetingCompany to {0}", aCompanyProjectDataId), lReport.ReportID);
                    }
                }
                catch (Exception e)
                {
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                try
                {
                    // After the commit, the company entity is replaced with the result of
                    // XControllerRefreshEntity using the flag set shown. This step runs outside
                    // any rollback path.
                    lReport.Company = XControllerRefreshEntity.CompanyProjectDataRefreshLayers(lReport.Company, aContext, false, false, true, false, false, false, false, true, false, null);
                }
                catch (Exception e)
                {
                    // A refresh failure is logged with a fetch status, yet the method still ends
                    // below with Successfull and true, since the data is already committed.
                    aStatus = Status_ReportSaving.Error_FetchingReportFromDatabase_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetMeetingCompany for: " + lReport.ReportID.ToString(), "Error while refreshing Company.", e);
                }
            }
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }

        /// <summary>
        ///  Update Next Report-MeetingCompany
        /// </summary>
        public static bool SetNextMeetingCompany(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, int? aCompanyProjectDataId, out Status_ReportSaving aStatus)
        {
            // Changes only the follow-up meeting company's foreign key. Unlike SetMeetingCompany,
            // no navigation property or meeting place is adjusted.
            aStatus = Status_ReportSaving.NoErrors;
            Report lReport = null;
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // A null aCompanyProjectDataId clears the follow-up company.
                    lReport.FollowUpMeetingCompanyID = aCompanyProjectDataId;
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0}. Setting FollowUpMeetingCompany to EmployeeProjectDataID: {1}", lReport.ReportID, aCompanyProjectDataId.HasValue ? aCompanyProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // Any database error here, including an unknown company ID, rolls back and
                    // returns Error_Unspecified_ToPhenix.
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1}.  Setting FollowUpMeetingCompany to EmployeeProjectDataID: {2}", lReport.ReportCode, lReport.ReportID, aCompanyProjectDataId.HasValue ? aCompanyProjectDataId.Value.ToString() : "NULL"), e);
                    return false;
                }
                try
                {
                    // As in the other setters, a null ID appears as an empty value in the log
                    // text.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating NextMeetingCompany to {0}", aCompanyProjectDataId), lReport.ReportID);
                }
                catch (Exception e)
                {
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetNextMeetingCompany for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }
            // Reached only after the commit succeeded, or after the commit ran despite an earlier
            // work-log failure.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Save the Report-FollowUpMeeting Information
        /// </summary>
        public static bool SaveReportFollowUpMeetingInformation(CurrentUserEnvironment aEnvironment, int aReportId, Report aReportForFollowUpInformation, Entities aContext, out Status_ReportSaving aStatus)
        {
            // The new values are copied out of aReportForFollowUpInformation before the refresh.
            // If the caller passes the very instance the context tracks for aReportId, the Reload
            // inside RefreshReportFromContext would overwrite its edits with database values.
            // Capturing them first keeps the caller's input.
            aStatus = Status_ReportSaving.NoErrors;
            string lNewFollowUpMeetingReportCode = aReportForFollowUpInformation.FollowUpMeetingReportCode;
            DateTime? lNewFollowUpMeetingDate = aReportForFollowUpInformation.FollowUpMeetingDate;
            FollowUpMeetingPrintPositionOrHide lNewFollowUpMeetingPrintPositionOrHide = aReportForFollowUpInformation.FollowUpMeetingPrintPositionOrHide;
            DateTime? lNewFollowUpMeetingDateHourFrom = aReportForFollowUpInformation.FollowUpMeetingDateHourFrom;
            DateTime? lNewFollowUpMeetingDateHourTill = aReportForFollowUpInformation.FollowUpMeetingDateHourTill;
            bool lNewFollowUpMeetingAsTextBlock = aReportForFollowUpInformation.FollowUpMeetingAsTextBlock;
            string lNewFollowUpMeetingMeetingPlace = aReportForFollowUpInformation.FollowUpMeetingMeetingPlace;
            string lNewFollowUpMeetingReportSubject = aReportForFollowUpInformation.FollowUpMeetingReportSubject;
            int? lNewFollowUpMeetingCompanyID = aReportForFollowUpInformation.FollowUpMeetingCompanyID;
            Report lReport;
            // The refresh happens after the values were captured, so the order of these steps
            // matters.
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // All nine follow-up fields are overwritten together, including nulls. A field
                    // left empty on the source report is cleared here too.
                    lReport.FollowUpMeetingReportCode = lNewFollowUpMeetingReportCode;
                    lReport.FollowUpMeetingDate = lNewFollowUpMeetingDate;
                    lReport.FollowUpMeetingPrintPositionOrHide = lNewFollowUpMeetingPrintPositionOrHide;
                    lReport.FollowUpMeetingDateHourFrom = lNewFollowUpMeetingDateHourFrom;
                    lReport.FollowUpMeetingDateHourTill = lNewFollowUpMeetingDateHourTill;
                    lReport.FollowUpMeetingAsTextBlock = lNewFollowUpMeetingAsTextBlock;
                    lReport.FollowUpMeetingMeetingPlace = lNewFollowUpMeetingMeetingPlace;
                    lReport.FollowUpMeetingReportSubject = lNewFollowUpMeetingReportSubject;
                    lReport.FollowUpMeetingCompanyID = lNewFollowUpMeetingCompanyID;
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0}. Setting new FollowUpMeeting-Information.", lReport.ReportID), e);
                    return false;
                }
                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1}.  Setting new FollowUpMeeting-Information.", lReport.ReportCode, lReport.ReportID), e);
                    return false;
                }
                try
                {
                    // One generic entry is written for the whole group, without listing the
                    // individual values.
                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating NextMeetingInformation."), lReport.ReportID);
                }
                catch (Exception e)
                {
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportFollowUpMeetingInformation for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }
            // Same ending as the other setters: true with Successfull once the commit succeeded.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }
        
        /// <summary>
        /// Save the Report-MeetingPlace and/or the Subject
        /// </summary>
        public static bool SaveReportMeetingAndSubjectPlace(CurrentUserEnvironment aEnvironment, int aReportId, string aNewMeetingPlace, string aNewSubject, Entities aContext, out Status_ReportSaving aStatus)
        {
            // Each of the two values is only written when it differs from the stored one, and the
            // flags below record which of them changed for the work log.
            aStatus = Status_ReportSaving.NoErrors;
            bool lMeetingPlaceChanged = false;
            bool lSubjectChanged = false;
            Report lReport = null;
            if (!RefreshReportFromContext(aEnvironment, aReportId, false, aContext, out lReport, out aStatus))
            {
                return false;
            }
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // String comparison with != is ordinal and treats null and "" as different. A
                    // null stored place with an empty new place therefore counts as changed and is
                    // logged.
                    if (lReport.MeetingPlace != aNewMeetingPlace)
                    {
                        lReport.MeetingPlace = aNewMeetingPlace;
                        lMeetingPlaceChanged = true;
                    }
                    // Checked independently of the place, so either, both or neither may change in
                    // one call.
                    if (lReport.ReportSubject != aNewSubject)
                    {
                        lReport.ReportSubject = aNewSubject;
                        lSubjectChanged = true;
                    }
                    // The modification stamp is set even when neither value differed, so a call
                    // with unchanged values still saves a new LastModifiedDate.
                    lReport.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReport.LastModifiedDate = DateTime.Now;
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), String.Format("Error preparing ReportID: {0} with new MeetingPlace {1} and Subject {2}.", lReport.ReportID, aNewMeetingPlace, aNewSubject), e);
                    return false;
                }
                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), String.Format("Could not save Report {0} - ID: {1} with new MeetingPlace {2} and Subject {3}", lReport.ReportCode, lReport.ReportID, aNewMeetingPlace, aNewSubject), e);
                    return false;
                }
                try
                {
                    if (lMeetingPlaceChanged)
                    {
                        // Entries are only appended here. Nothing is written until LogBulkCommit
                        // runs.
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating MeetingPlace to {0}", aNewMeetingPlace), lReport.ReportID);
                    }
                    if (lSubjectChanged)
                    {
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Edit, String.Format("Updating ReportSubject to {0}", aNewSubject), lReport.ReportID);
                    }
                    // Writes the appended entries with the environment and context. It is called
                    // even when neither flag is set and nothing was appended.
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception e)
                {
                    // As elsewhere, a work-log failure is recorded but the commit below still
                    // runs.
                    aStatus = Status_ReportSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), "Error while commit Report-WorkLog.", e);
                }
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Transaction, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), "Committed to GartetixX");
                }
                catch (Exception dat)
                {
                    aStatus = Status_ReportSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportMeetingAndSubjectPlace for: " + lReport.ReportID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", dat);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }
            // Ends like the other setters, with true and Successfull after a commit that did not
            // throw.
            aStatus = Status_ReportSaving.Successfull;
            return true;
        }
    }
}
