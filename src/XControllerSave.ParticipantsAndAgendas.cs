/*
 * Static save operations for participant mailing items and agenda project data that share one
 * Entity Framework context passed in by the caller. Each operation loads or refreshes its entity
 * first, opens a database transaction (or reuses one the caller passes), changes the tracked
 * entities, calls SaveChanges, writes a work-log entry and then commits through CommitAndDispose.
 * A failure in the change, save or commit step rolls the transaction back, logs, sets the out
 * Status_ParticipantSaving and returns false. A failing work-log entry only logs and sets an error
 * status, and a successful commit then replaces that status with Successfull.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Linq;
using System.Data.SqlTypes;
using Gartetix.GartetixX.Log;
using System.Data.SqlServerCe;
using System.Data.Entity;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using Gartetix.GartetixX.Controls;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Sets IsDefault on one participant to aValue and stamps the last-modified date and user.
        /// If loading the participant fails, aStatus keeps the value that
        /// RefreshParticipantFromContext wrote.
        /// </summary>
        public static bool SaveParticipantRecurringAppointment(CurrentUserEnvironment aEnvironment, int aParticipantId, bool aValue,
        Entities aContext, out Status_ParticipantSaving aStatus)
        {
            // This initial value is overwritten at once by the out argument of the refresh call
            // below.
            aStatus = Status_ParticipantSaving.NoErrors;

            ParticipantMailingItem lParticipant = null;
            // The participant is loaded before the transaction opens, so this read happens outside
            // it.
            if (!RefreshParticipantFromContext(aEnvironment, aParticipantId, aContext, out lParticipant, out aStatus))
            {
                return false;
            }

            // The using block disposes the transaction on every early return, including the
            // rollback paths below.
            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                #region ParticipantMailingItem prepare for saving
                try
                {
                    lParticipant.IsDefault = aValue;

                    lParticipant.LastModifiedDate = DateTime.Now;
                    lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveParticipantRecurringAppointment for {aParticipantId}", $"Error preparing Participant with ParticipantMailingItemID: {lParticipant.ParticipantMailingItemID}.", ex);
                    return false;
                }
                #endregion

                #region ParticipantMailingItem save to context
                try
                {
                    // SaveChanges writes inside the open transaction, so nothing is durable until
                    // the commit step succeeds.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);

                    aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveParticipantRecurringAppointment for {lParticipant.ParticipantMailingItemID}", $"Could not save new Participants with ParticipantMailingItemID: {lParticipant.ParticipantMailingItemID}.", ex);
                    return false;
                }
                #endregion

                #region Worklog: ParticipantMailingItem save to context                
                // A failing work-log entry does not abort the save: it sets an error status and
                // logs, and the commit below still runs.
                try
                {
                    WorkLogger.Instance.Log(aEnvironment, aContext, Log.WorkLogModule.Participant,
                        Log.WorkLogMethod.Edit, $"Set Recurring Appointment(IsDefault) to {aValue.ToString()}", lParticipant.ParticipantMailingItemID, true);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveParticipantRecurringAppointment for: {lParticipant.ParticipantMailingItemID}", "Error while commit Participant-WorkLog.", ex);
                }
                #endregion

                #region ParticipantMailingItem Transaction
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SaveParticipantRecurringAppointment for: {lParticipant.ParticipantMailingItemID}", "Committing to GartetixX.");

                    // A failure anywhere in this try, including the info log before it, sets the
                    // commit error status and rolls back.
                    aContext.CommitAndDispose(lTransaction);

                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SaveParticipantRecurringAppointment for: {lParticipant.ParticipantMailingItemID}", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveParticipantRecurringAppointment for: {lParticipant.ParticipantMailingItemID}", $"Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);

                    RollbackTransactions(lTransaction);
                    return false;
                }
                #endregion
            }
            // Any work-log error status set above is replaced here once the commit has succeeded.
            aStatus = Status_ParticipantSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Marks one participant as deleted instead of removing its row: it sets IsDeleted,
        /// DeletionDate and DeletedByID. It leaves the LastModified fields unchanged.
        /// </summary>
        public static bool SetParticipantIsDeleted(CurrentUserEnvironment aEnvironment, int aParticipantId,
            Entities aContext, out Status_ParticipantSaving aStatus)
        {
            aStatus = Status_ParticipantSaving.NoErrors;

            ParticipantMailingItem lParticipant = null;
            // On failure aStatus holds the value from the refresh call and no transaction has been
            // opened yet.
            if (!RefreshParticipantFromContext(aEnvironment, aParticipantId, aContext, out lParticipant, out aStatus))
            {
                return false;
            }

            #region ParticipantMailingItem-Transaction
            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                #region ParticipantMailingItem prepare for saving
                try
                {
                    lParticipant.IsDeleted = true;
                    lParticipant.DeletionDate = DateTime.Now;
                    lParticipant.DeletedByID = aEnvironment.CurrentUserId;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SetParticipantIsDeleted for {lParticipant.ParticipantMailingItemID}", "Error updating ParticipantMailingItem with IsDeleted-Status.", ex);
                    return false;
                }
                #endregion

                #region ParticipantMailingItem save to context
                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SetParticipantIsDeleted for {lParticipant.ParticipantMailingItemID}", "Could not save IsDeleted-Status to GartetixX.", ex);
                    return false;
                }
                #endregion

                #region Worklog: ParticipantMailingItem save to context                
                try
                {
                    // The log text records the participant's ReportID so the deletion can be
                    // traced to its report.
                    WorkLogger.Instance.Log(aEnvironment, aContext, Log.WorkLogModule.Participant,
                        Log.WorkLogMethod.Delete, $"Deleting Participant from ReportId: {lParticipant.ReportID}", lParticipant.ParticipantMailingItemID, true);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SetParticipantIsDeleted for: {lParticipant.ParticipantMailingItemID}", "Error while commit Participant-WorkLog.", ex);
                }
                #endregion

                #region ParticipantMailingItem Transaction
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SetParticipantIsDeleted for: {lParticipant.ParticipantMailingItemID}", "Committing to GartetixX.");

                    aContext.CommitAndDispose(lTransaction);

                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SetParticipantIsDeleted for: {lParticipant.ParticipantMailingItemID}", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SetParticipantIsDeleted for: {lParticipant.ParticipantMailingItemID}", $"Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);

                    RollbackTransactions(lTransaction);
                    return false;
                }
                #endregion
            }
            #region ParticipantMailingItem refresh
            // Reloads the participant after the commit so the context holds the stored state. If
            // this reload fails, the method returns false even though the deletion is already
            // committed.
            if (!RefreshParticipantFromContext(aEnvironment, aParticipantId, aContext, out lParticipant, out aStatus))
            {
                return false;
            }
            #endregion
            #endregion   
            aStatus = Status_ParticipantSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Moves the source participant to a new sorting position and lets SetOrderOfSortingNumbers
        /// renumber the others. It then logs one work-log entry per participant it changed and
        /// commits everything in one transaction.
        /// </summary>
        public static bool MoveParticipantSortingNumbers(CurrentUserEnvironment aEnvironment, int aSourceParticipantId, int aTargetParticipantId, int aReportId,
            Entities aContext, out Status_ParticipantSaving aStatus)
        {
            aStatus = Status_ParticipantSaving.NoErrors;

            // This empty set is replaced by the out argument of SetOrderOfSortingNumbers. It stays
            // empty only if that call is never reached.
            var lChangedParticipants = new HashSet<ParticipantMailingItem>();

            #region fetch ParticipantObject
            ParticipantMailingItem lSourceParticipant = null;
            if (!RefreshParticipantFromContext(aEnvironment, aSourceParticipantId, aContext, out lSourceParticipant, out aStatus))
            {
                return false;
            }
            #endregion

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The target id starts out as the position. A positive id is then swapped for
                    // the target's SortingNumber, and zero or a negative id means append at the
                    // end.
                    int lNewPosition = aTargetParticipantId;

                    //set SortingNUmbers
                    if (lNewPosition > 0)
                    {
                        // If no participant with this id exists, lNewPosition keeps the raw target
                        // id value.
                        var lMoveOldParticipant = aContext.ParticipantMailingItems.Where(s => s.ParticipantMailingItemID == aTargetParticipantId).FirstOrDefault();
                        if (lMoveOldParticipant != null)
                        {
                            lNewPosition = lMoveOldParticipant.SortingNumber;
                        }
                    }
                    else
                    {
                        //append
                        if (lSourceParticipant != null)
                        {
                            // Append case: only non-deleted participants of the source
                            // participant's report count. For example, with sorting numbers 1, 2
                            // and 5, the new position is 6.
                            var lSortingNumbers = aContext.ParticipantMailingItems
                                                .Where(s => s.ReportID == lSourceParticipant.ReportID
                                                         && !s.IsDeleted)
                                                .Select(s => s.SortingNumber)
                                                .ToList();
                            // With no other participants, lNewPosition stays at the non-positive
                            // target id.
                            if (lSortingNumbers.Any())
                            {
                                lNewPosition = lSortingNumbers.Max() + 1;
                            }
                        }
                    }

                    // The append lookup uses the source participant's ReportID, but aReportId is
                    // what goes to the renumbering.
                    if (!SetOrderOfSortingNumbers(aEnvironment, lSourceParticipant, lNewPosition, aReportId, aContext, out lChangedParticipants, out aStatus))
                    {
                        RollbackTransactions(lTransaction);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // This catch leaves aStatus at the value from the earlier refresh or
                    // renumbering call rather than setting an error status.
                    RollbackTransactions(lTransaction);                    
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.MoveParticipantSortingNumbers", "Could not set new SortingNumbers.", ex);
                    return false;
                }

                #region save to context
                try
                {
                    // One SaveChanges writes the sorting numbers of every participant that the
                    // renumbering changed.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.MoveParticipantSortingNumbers", "Could not save IsDeleted-Status to GartetixX.", ex);
                    return false;
                }
                #endregion

                #region Worklog: ParticipantMailingItem save to context                
                try
                {
                    // If one entry throws, the loop stops and the remaining participants get no
                    // work-log entry. The commit still runs.
                    foreach (var lItem in lChangedParticipants)
                    {
                        // Each entry records the participant's sorting number as it is after
                        // SaveChanges.
                        WorkLogger.Instance.Log(
                            aEnvironment, 
                            aContext, 
                            Log.WorkLogModule.Participant,
                            Log.WorkLogMethod.Edit, 
                            $"Setting new SortingNumber: {lItem.SortingNumber}", 
                            lItem.ParticipantMailingItemID, 
                            true);
                    }
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.MoveParticipantSortingNumbers", "Error while commit Participant-WorkLog.", ex);
                }
                #endregion

                #region ParticipantMailingItem Transaction
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.MoveParticipantSortingNumbers", "Committing to GartetixX.");
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.MoveParticipantSortingNumbers", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.MoveParticipantSortingNumbers", $"Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                #endregion
            }
            aStatus = Status_ParticipantSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Returns an AgendaProjectData with its EmployeeProjectData, taken fresh from the
        /// database. It still returns true when no row has the id, with aAgendaProjectData left
        /// null.
        /// </summary>
        public static bool RefreshAgendaProjectDataFromContext(CurrentUserEnvironment aEnvironment, int aAgendaProjectDataID,
            Entities aContext, out AgendaProjectData aAgendaProjectData, out Status_ParticipantSaving aStatus)
        {
            aStatus = Status_ParticipantSaving.NoErrors;

            aAgendaProjectData = null;
            try
            {
                // The change tracker is searched first, so an entity the context already holds is
                // refreshed in place instead of being loaded a second time.
                if (aContext.ChangeTracker.Entries<AgendaProjectData>().Any(s => s.Entity.AgendaProjectDataID == aAgendaProjectDataID))
                {
                    aAgendaProjectData = aContext.ChangeTracker.Entries<AgendaProjectData>().FirstOrDefault(s => s.Entity.AgendaProjectDataID == aAgendaProjectDataID).Entity;
                }

                // This branch is taken when the entity was not tracked. The query loads the entity
                // together with EmployeeProjectData and its CompanyProjectData.
                if (aAgendaProjectData == null)
                {
                    aAgendaProjectData = aContext.AgendaProjectDatas.Include(s => s.EmployeeProjectData.CompanyProjectData).FirstOrDefault(s => s.AgendaProjectDataID == aAgendaProjectDataID);
                }
                else
                {
                    // Reload overwrites any unsaved changes on the tracked entity with the stored
                    // values.
                    aContext.Entry(aAgendaProjectData).Reload();
                    // In this tracked path only EmployeeProjectData is reloaded or fetched.
                    // CompanyProjectData is not touched here.
                    if (aAgendaProjectData.EmployeeProjectData != null)
                    {
                        aContext.Entry(aAgendaProjectData.EmployeeProjectData).Reload();
                    }
                    else
                    {
                        // The id is copied to a local first, and the query filters on that value.
                        var lEmployeeProjectDataId = aAgendaProjectData.EmployeeProjectDataID;
                        aAgendaProjectData.EmployeeProjectData = aContext.EmployeeProjectData.FirstOrDefault(s => s.EmployeeProjectDataID == lEmployeeProjectDataId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading or reloading is mapped to this status, and
                // aAgendaProjectData may then be null or only partly refreshed.
                aStatus = Status_ParticipantSaving.Error_FetchingParticipantFromDatabase_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.RefreshAgendaProjectDataFromContext", $"Error while fetching and refreshing AgendaProjectData with AgendaProjectDataID: {aAgendaProjectDataID}. ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a new AgendaProjectData for one employee project data entry to the report's agenda
        /// of type aType. The agenda is created first when the report has no agenda of that type
        /// yet.
        /// </summary>
        public static bool SaveNewEmployeProjectDataAgenda(CurrentUserEnvironment aEnvironment, int aEmployeeProjectDataId, int aSortingNumber,
            DateTime? aTimeFrom, DateTime? aTimeTill, string aComment, int aReportId, AgendaType aType,
            Entities aContext, out Status_ParticipantSaving aStatus)
        {
            aStatus = Status_ParticipantSaving.NoErrors;

            Agenda lNewAgenda = null;
            AgendaProjectData lNewAgendaProjectData = null;
            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                Report lReport = null;
                ReportCollection lReportCollection = null;

                #region Fetch/Create Agendas and add EmployeProjectDataAgenda
                try
                {                    
                    // The report is loaded with its Agendas so an existing agenda of the requested
                    // type can be found in memory.
                    lReport = aContext.Reports
                        .Include(s => s.Agendas)
                        .FirstOrDefault(s => s.ReportID == aReportId);

                    var lTmpReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);

                    // If no report matched aReportId, lReport is null, this line throws, and the
                    // catch below reports an agenda loading error.
                    lReportCollection = aContext.ReportCollections
                        .Include(rc => rc.ReportCollectionSetting)
                        .Include(rc => rc.DefaultAgendaTextblocks)
                        .FirstOrDefault(rc => rc.ReportCollectionID == lReport.ReportCollectionID);                                               
                    // Only the first agenda of the requested type is used, so one
                    // AgendaProjectData is added to at most one agenda.
                    lNewAgenda = lReport.Agendas.FirstOrDefault(s => s.InvitationType == aType);
                    if (lNewAgenda == null)
                    {
                        //Create new:
                        lNewAgenda = new Agenda();
                        // A new agenda takes its date and time range from the report's meeting
                        // date and times.
                        lNewAgenda.AgendaDate = lReport.MeetingDate;
                        lNewAgenda.AgendaDateTimeFrom = lReport.MeetingDateTimeFrom;
                        lNewAgenda.AgendaDateTimeTill = lReport.MeetingDateTimeTill;
                        lNewAgenda.InvitationType = aType;
                        lNewAgenda.ReportID = lReport.ReportID;
                        lNewAgenda.ReportCollectionID = lReport.ReportCollectionID;                                                
                        lNewAgenda.CreationDate = DateTime.Now;
                        lNewAgenda.CreatedByID = aEnvironment.CurrentUserId;

                        // A new agenda needs both the report collection and its setting, because
                        // its headline and default text blocks come from them. Without them the
                        // whole operation is rolled back.
                        if (lReportCollection != null 
                            && lReportCollection.ReportCollectionSetting != null)
                        {
                            lNewAgenda.AgendaHeadline = lReportCollection.ReportCollectionSetting.AgendaDefaultHeadline;
                            // BodyBefore
                            RichTextEditor.Document.RtfText = string.Empty;
                            // Text blocks marked BeforeFirstItem are appended in the order the
                            // collection returns them. Each template is loaded explicitly because
                            // it is not part of the Include above.
                            foreach (var lDefaulttextblock in lReportCollection.DefaultAgendaTextblocks.Where(dat => dat.AgendaTextblockPosition == TextblockPosition.BeforeFirstItem))
                            {
                                aContext.Entry(lDefaulttextblock).Reference(e => e.TextBlockTemplate).Load();
                                RichTextEditor.Document.InsertRtfText(RichTextEditor.Document.Range.End, lDefaulttextblock.TextBlockTemplate.ContentRTF);
                            }

                            // The before-body fields are set only when the combined blocks contain
                            // text. Otherwise they keep their default values.
                            if (!string.IsNullOrEmpty(RichTextEditor.Document.Text))
                            {
                                lNewAgenda.AgendaBeforeContentRTF = RichTextEditor.Document.RtfText;
                                lNewAgenda.AgendaBeforeContentText = RichTextEditor.Document.Text;
                            }

                            // BodyAfter
                            RichTextEditor.Document.RtfText = string.Empty;
                            // The same steps build the after-body from the blocks marked
                            // EndOfReport.
                            foreach (var lDefaulttextblock in lReportCollection.DefaultAgendaTextblocks.Where(dat => dat.AgendaTextblockPosition == TextblockPosition.EndOfReport))
                            {
                                aContext.Entry(lDefaulttextblock).Reference(e => e.TextBlockTemplate).Load();
                                RichTextEditor.Document.InsertRtfText(RichTextEditor.Document.Range.End, lDefaulttextblock.TextBlockTemplate.ContentRTF);
                            }

                            if (!string.IsNullOrEmpty(RichTextEditor.Document.Text))
                            {
                                lNewAgenda.AgendaAfterContentRTF = RichTextEditor.Document.RtfText;
                                lNewAgenda.AgendaAfterContentText = RichTextEditor.Document.Text;
                            }

                            // Only a newly created agenda is added to the context, because an
                            // existing one is already tracked from the query above.
                            aContext.Agendas.Add(lNewAgenda);
                        }
                        else
                        {
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ParticipantSaving.Error_ReportCollectionOrSettingNotFound_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda", $"Couldn't load ReportCollection or Setting from ReportID: {aReportId} with Type: {aType} and add new Participant with ParticipantMailingItemID: {aEmployeeProjectDataId}.", null);
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_LoadingAgendaFromContext_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda", $"Couldn't load or create new Agenda for ReportID: {aReportId} with Type: {aType} and add new Participant with ParticipantMailingItemID: {aEmployeeProjectDataId}.", ex);
                    return false;
                }

                try
                {
                    // The new entry is attached through the agenda's AgendaProjectDatas collection
                    // instead of an explicit foreign key. SaveChanges then inserts it along with a
                    // new agenda, if one was created.
                    lNewAgendaProjectData = new AgendaProjectData();
                    lNewAgendaProjectData.EmployeeProjectDataID = aEmployeeProjectDataId;
                    lNewAgendaProjectData.AgendaProjectDataDateTimeFrom = aTimeFrom;
                    lNewAgendaProjectData.AgendaProjectDataDateTimeTill = aTimeTill;
                    lNewAgendaProjectData.Comment = aComment;
                    lNewAgendaProjectData.SortingNumber = aSortingNumber;
                    lNewAgendaProjectData.CreationDate = DateTime.Now;
                    lNewAgendaProjectData.CreatedByID = aEnvironment.CurrentUserId;
                    lNewAgenda.AgendaProjectDatas.Add(lNewAgendaProjectData);
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_CreatingNewAgendaProjectData_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda", $"Could not create new AgendaProjectData for ReportID: {aReportId} with Type: {aType} and add new EmployeeProjectata with EmployeeProjectDataID: {aEmployeeProjectDataId}.", ex);
                    return false;
                }
                #endregion

                #region Save
                try
                {
                    // After SaveChanges succeeds, the generated AgendaProjectDataID is read for
                    // the work-log entry and the log messages below.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_SavingNewAgendaProjectData_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda", $"Could not save new AgendaProjectData for ReportID: {aReportId} with Type: {aType} and add new EmployeeProjectata with EmployeeProjectDataID: {aEmployeeProjectDataId}.", ex);
                    return false;
                }
                #endregion

                #region Worklog
                // As in the other methods, a work-log failure only sets an error status, and a
                // successful commit then replaces it.
                try
                {
                    WorkLogger.Instance.Log(
                            aEnvironment,
                            aContext,
                            Log.WorkLogModule.Agenda,
                            Log.WorkLogMethod.New,
                            $"New {aType.ToString()}-AgendaProjectData for EmployeeProjectDataID {aEmployeeProjectDataId} for ReportID: {aReportId}",
                            lNewAgendaProjectData.AgendaProjectDataID,
                            true);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda for: {lNewAgendaProjectData.AgendaProjectDataID}", "Error while commit Agenda-WorkLog.", ex);
                }
                #endregion

                #region Commit To GartetixX
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SaveNewEmployeProjectDataAgenda for: {lNewAgendaProjectData.AgendaProjectDataID}", "Committing to GartetixX.");

                    aContext.CommitAndDispose(lTransaction);

                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.SaveNewEmployeProjectDataAgenda for: {lNewAgendaProjectData.AgendaProjectDataID}", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveNewEmployeProjectDataAgenda for: {lNewAgendaProjectData.AgendaProjectDataID}", $"Error while commit agendaProjectData Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                #endregion
            }
            aStatus = Status_ParticipantSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Marks one AgendaProjectData as deleted and stamps the last-modified date and user. It
        /// can run inside a transaction supplied by the caller.
        /// </summary>
        public static bool RemoveEmployeProjectDataAgendaFromReport(CurrentUserEnvironment aEnvironment, int aAgendaProjectDataID, Entities aContext,
            out Status_ParticipantSaving aStatus, DbContextTransaction aDbContextTransaction = null, System.Data.Common.DbTransaction aBBtrans = null)
        {
            aStatus = Status_ParticipantSaving.NoErrors;
            AgendaProjectData lAgendaProjectData = null;
            // If the refresh finds no row, it still returns true with a null entity. The
            // assignment below then throws, and the catch reports a removal error.
            if (!RefreshAgendaProjectDataFromContext(aEnvironment, aAgendaProjectDataID, aContext, out lAgendaProjectData, out aStatus))
            {
                return false;
            }

            // When the caller supplies aDbContextTransaction, this method works inside it.
            // Otherwise it opens and owns its own transaction.
            var lTransaction = aDbContextTransaction == null ? aContext.Database.BeginTransaction() : aDbContextTransaction;
            // The using expression is null when the caller owns the transaction, so only a
            // transaction opened here is disposed.
            using (aDbContextTransaction == null ? lTransaction : null)
            {
                try
                {
                    lAgendaProjectData.IsDeleted = true;
                    lAgendaProjectData.LastModifiedDate = DateTime.Now;
                    lAgendaProjectData.LastModifiedByID = aEnvironment.CurrentUserId;
                }
                catch (Exception ex)
                {
                    // Failures roll back lTransaction even when it is the caller's transaction, so
                    // the caller's earlier work in it is rolled back too.
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_RemovingEmployeeFromAgendaProjectData_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport", $"Could not remove AgendaProjectData with AgendaProjectDataID.", ex);
                    return false;
                }

                #region Save
                try
                {
                    // With a caller-supplied transaction, these changes stay pending until the
                    // caller commits.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ParticipantSaving.Error_SavingRemovedEmployeeFromAgendaProjectData_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport", $"Could not save removed with AgendaProjectDataID {lAgendaProjectData.AgendaProjectDataID} .", ex);
                    return false;
                }
                #endregion

                #region Worklog: ParticipantMailingItem save to context                
                try
                {
                    WorkLogger.Instance.Log(aEnvironment, aContext, Log.WorkLogModule.Agenda,
                        Log.WorkLogMethod.Delete, $"Deleting AgendaProjectData.", lAgendaProjectData.AgendaProjectDataID, true);
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport for: {lAgendaProjectData.AgendaProjectDataID}", "Error while commit Agenda-WorkLog.", ex);
                }
                #endregion

                #region Commit To GartetixX
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport for: {lAgendaProjectData.AgendaProjectDataID}", "Committing to GartetixX.");

                    // The commit is left to the caller when the caller supplied the transaction.
                    // The log line after it is written in both cases.
                    if (aDbContextTransaction == null)
                    {
                        aContext.CommitAndDispose(lTransaction);
                    }

                    aEnvironment.Log(ErrorLogLevel.Info, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport for: {lAgendaProjectData.AgendaProjectDataID}", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.RemoveEmployeProjectDataAgendaFromReport for: {lAgendaProjectData.AgendaProjectDataID}", $"Error while commit AgendaProjectData Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                #endregion
            }
            // A work-log error status is replaced here. With a caller-supplied transaction,
            // Successfull means saved but not yet committed.
            aStatus = Status_ParticipantSaving.Successfull;
            return true;
        }
    }
}
