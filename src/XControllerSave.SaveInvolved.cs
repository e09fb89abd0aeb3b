/*
 * Copies the editable fields of an incoming InvolvedEntity onto the tracked entity with the given
 * ID, and sets a flag for each field whose value actually changed. Dates earlier than the database
 * minimum become null before comparison. Changing the planned due date without changing the
 * reminder clears a stored reminder. The stages run in order: prepare, save, normalize, work log
 * and final save, and a failure in any stage except the work log returns false. Afterwards the
 * entity is refreshed from the context if it is tracked.
 */
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data;

public static partial class XControllerSave
{
    #region SaveInvolvedBaseInformation
    /// <summary>
    /// aInvolvedEntity only supplies values, and aInvolvedId selects the row to update. aStatus
    /// becomes Successfull only after the final save.
    /// </summary>
    public static bool SaveInvolvedBaseInformation(CurrentUserEnvironment aEnvironment, int aReportItemId, int aInvolvedId, InvolvedEntity aInvolvedEntity, Entities aContext, out Status_ReportItemSaving aStatus)
    {
        aStatus = Status_ReportItemSaving.NoErrors;

        #region Undo date if it is below db min value
        //Because Non nullable date has set DateTime.MinDate, we can't set it to null anymore and therefore that date would stay forever!
        DateTime? dueDateIsToBe = aInvolvedEntity.DueDateIsToBe;
        DateTime? dueDateActual = aInvolvedEntity.DueDateActual;
        DateTime? startDateIsToBe = aInvolvedEntity.StartDateIsToBe;
        DateTime? startDateActual = aInvolvedEntity.StartDateActual;
        DateTime? reminderDate = aInvolvedEntity.ReminderDate;
        // All five dates use the same rule: only values strictly earlier than the constant become
        // null, and a value equal to it is kept.
        if (dueDateIsToBe.HasValue && dueDateIsToBe.Value < GartetixConstant.DateTimeDbMinValue)
        {
            dueDateIsToBe = null;
        }
        if (dueDateActual.HasValue && dueDateActual.Value < GartetixConstant.DateTimeDbMinValue)
        {
            dueDateActual = null;
        }
        if (startDateIsToBe.HasValue && startDateIsToBe.Value < GartetixConstant.DateTimeDbMinValue)
        {
            startDateIsToBe = null;
        }
        if (startDateActual.HasValue && startDateActual.Value < GartetixConstant.DateTimeDbMinValue)
        {
            startDateActual = null;
        }
        if (reminderDate.HasValue && reminderDate.Value < GartetixConstant.DateTimeDbMinValue)
        {
            reminderDate = null;
        }
        #endregion

        // These incoming flags are compared below against the stored values.
        bool lEntityIsResponsible = aInvolvedEntity.EntityIsResponsible;
        bool lIsPostAppointment = aInvolvedEntity.IsPostAppointment;
        bool lIsDeleted = aInvolvedEntity.IsDeleted;

        // Each flag records one changed field; after saving, the flags decide which work-log
        // entries are written.
        bool _LogDueDateIsToBe = false;
        bool _LogDueDateActual = false;
        bool _LogBeginDateToBe = false;
        bool _LogBeginDateActual = false;
        bool _LogReminderDate = false;
        bool _LogIsResponsible = false;
        bool _LogIsPostAppointment = false;
        bool _LogDelete = false;

        //Get Report/ReportItem
        if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out ReportItem lReportItem, out aStatus))
        {
            return false;
        }

        // lInvolvedEntity is the tracked instance that gets modified; aInvolvedEntity is only
        // read.
        if (!RefreshInvolvedFromContext(aEnvironment, aInvolvedId, aContext, out InvolvedEntity lInvolvedEntity, out aStatus))
        {
            return false;
        }

        try
        {
            #region Log Handling / Values
            // Two nulls compare equal, so a date that stays empty is neither logged nor written.
            if (lInvolvedEntity.DueDateIsToBe != dueDateIsToBe)
            {
                _LogDueDateIsToBe = true;
                lInvolvedEntity.DueDateIsToBe = dueDateIsToBe;
            }
            if (lInvolvedEntity.DueDateActual != dueDateActual)
            {
                _LogDueDateActual = true;
                lInvolvedEntity.DueDateActual = dueDateActual;
            }
            if (lInvolvedEntity.StartDateIsToBe != startDateIsToBe)
            {
                _LogBeginDateToBe = true;
                lInvolvedEntity.StartDateIsToBe = startDateIsToBe;
            }
            if (lInvolvedEntity.StartDateActual != startDateActual)
            {
                _LogBeginDateActual = true;
                lInvolvedEntity.StartDateActual = startDateActual;
            }
            if (lInvolvedEntity.ReminderDate != reminderDate)
            {
                _LogReminderDate = true;
                lInvolvedEntity.ReminderDate = reminderDate;
            }
            // If the due date changed but the reminder did not, a stored reminder is cleared. For
            // example, changing the due date while resending the same reminder R sets the reminder
            // to null and flags it for logging.
            if (_LogDueDateIsToBe && !_LogReminderDate && lInvolvedEntity.ReminderDate != null)
            {
                _LogReminderDate = true;
                lInvolvedEntity.ReminderDate = null;
            }
            if (lInvolvedEntity.EntityIsResponsible != lEntityIsResponsible)
            {
                _LogIsResponsible = true;
                lInvolvedEntity.EntityIsResponsible = lEntityIsResponsible;
            }
            if (lInvolvedEntity.IsPostAppointment != lIsPostAppointment)
            {
                _LogIsPostAppointment = true;
                lInvolvedEntity.IsPostAppointment = lIsPostAppointment;
            }
            // The deletion stamps are set whenever the flag changes, in either direction.
            if (lInvolvedEntity.IsDeleted != lIsDeleted)
            {
                _LogDelete = true;
                lInvolvedEntity.DeletedByID = aEnvironment.CurrentUserId;
                lInvolvedEntity.DeletionDate = DateTime.Now;
                lInvolvedEntity.IsDeleted = lIsDeleted;
            }
            #endregion

            // These stamps are set even when no field changed.
            lInvolvedEntity.LastModifiedByID = aEnvironment.CurrentUserId;
            lInvolvedEntity.LastModifiedDate = DateTime.Now;


            #region ReportItemLog
            var lInvolvedReportItemLog = new List<ReportItemLog>();
            // The entries are built from the tracked entity after all the field updates above.
            lInvolvedReportItemLog.AddRange(HandleInvolvedReportItemLogs(aEnvironment, lInvolvedEntity, lReportItem, aContext));
            AddReportItemLogsToRoot(aEnvironment, lReportItem, lInvolvedReportItemLog, aContext, out aStatus);
            #endregion

            #region ChangesWereMade
            // If the check fails, the method returns false; otherwise the result is stored on the
            // report item.
            if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out var _changesWereMade1, out aStatus))
            {
                aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerSave) + ".SaveInvolvedFromProtocollView", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.");
                return false;
            }
            lReportItem.ChangesWereMade = _changesWereMade1;
            #endregion
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", $"Error preparing InvolvedEntity with Id: {lInvolvedEntity.InvolvedEntityID}. ", ex);
            return false;
        }

        //Save to Db
        try
        {
            aContext.SaveChanges();
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} - InvolvedEntityID: {lInvolvedEntity.InvolvedEntityID} ", ex);
            return false;
        }

        //Normalize
        try
        {
            // The entity's own ReportItemID is used here, not aReportItemId.
            if (!CreateNormalizedItemData(aEnvironment, lInvolvedEntity.ReportItemID, aContext))
            {
                throw new Exception("Error while Normalizing Item");
            }

            aContext.SaveChanges();
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", "Error while Normalizing ReportItem", ex);
            return false;
        }

        //WorkLog
        try
        {
            if (_LogDueDateIsToBe)
            {
                // Dates are written in the current culture's short date format; the reminder below
                // uses ToString, which includes the time.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved DueDateToBe: {(dueDateIsToBe.HasValue ? dueDateIsToBe.Value.ToShortDateString() : "NULL")}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogDueDateActual)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved DueDateActual: {(dueDateActual.HasValue ? dueDateActual.Value.ToShortDateString() : "NULL")}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogBeginDateToBe)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved BeginDateToBe: {(startDateIsToBe.HasValue ? startDateIsToBe.Value.ToShortDateString() : "NULL")}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogBeginDateActual)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved BeginDateActual: {(startDateActual.HasValue ? startDateActual.Value.ToShortDateString() : "NULL")}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogReminderDate)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved ReminderDate: {(reminderDate.HasValue ? reminderDate.Value.ToString() : "NULL")}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogIsResponsible)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved IsResponsible to: {lEntityIsResponsible.ToString()}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogIsPostAppointment)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Edit, $"Updating Involved IsPostAppointment to: {lIsPostAppointment.ToString()}", lInvolvedEntity.InvolvedEntityID, true);
            }
            if (_LogDelete)
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Involved, WorkLogMethod.Delete, $"Deleting Involved", lInvolvedEntity.InvolvedEntityID, true);
            }
        }
        catch (Exception ex)
        {
            // The method goes on after this, and the status is replaced at the end if the later
            // stages succeed.
            aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", "Error while commit ReportItem-WorkLog.", ex);
            //Do not leave due to Worklog!
        }

        //Commit
        try
        {
            aEnvironment.Log(ErrorLogLevel.Verbose, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", $"Committing to GartetixX.");
            // The last SaveChanges on the shared context; a failure is reported as a commit error.
            aContext.SaveChanges();
            aEnvironment.Log(ErrorLogLevel.Verbose, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", $"Committed to GartetixX");
        }
        catch (Exception ex)
        {
            aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
            aEnvironment.Log(ErrorLogLevel.Error, $"XControllerSave.SaveInvolvedFromProtocollView for: {lInvolvedEntity.InvolvedEntityID}", "Error while commit ReportItem Transaction to GartetixX.", ex);
            return false;
        }


        //Load for ProtocolView
        if (aContext.ChangeTracker.Entries<InvolvedEntity>().Any(s => s.Entity.InvolvedEntityID == aInvolvedId))
        {
            if (!RefreshInvolvedFromContext(aEnvironment, aInvolvedId, aContext, out lInvolvedEntity, out aStatus))
            {
                return false;
            }
        }

        aStatus = Status_ReportItemSaving.Successfull;
        return true;
    }

    #endregion
}
