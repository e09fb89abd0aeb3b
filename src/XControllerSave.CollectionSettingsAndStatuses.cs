/*
 * Writes edited report collection settings, report statuses and company sorting numbers from their
 * change-tracking objects into the Entities context and the database. The settings and status save
 * methods follow the same sequence inside one database transaction. They load or create the
 * entity, copy each flagged field whose value differs, append work-log text, call SaveChanges,
 * commit the work logs, then commit. Failures while preparing, saving or committing return false
 * with a status naming the stage. Status saving first reloads an already tracked entity through
 * RefreshReportStatusFromContext; sorting numbers are saved without an explicit transaction and
 * rethrow on failure.
 */
#pragma warning disable CS1591 // Fehlendes XML-Kommentar für öffentliche sichtbare Type oder Element

using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Log;
using System.Data.Entity.Validation;

namespace Gartetix.GartetixX.Data

{
    //-------------------------------------------------------------------------
    // XControllerSave
    //-------------------------------------------------------------------------
    public static partial class XControllerSave
    {

        #region Save ReportCollectionSetting UnsavedChanges

        /// <summary>
        /// Returns true without opening a transaction when ReportCollectionSettingChanged is false.
        /// Otherwise an ID above zero loads the existing row, and an ID of zero or less creates and
        /// adds a new row stamped with the current user. The flagged fields are then copied, saved
        /// and committed. A work-log failure is only logged and does not change the return value.
        /// </summary>
        public static bool SaveReportCollectionSettingUnsavedChanges(CurrentUserEnvironment aEnvironment, UnsavedChanges_ReportCollectionSetting aUnsavedChanges, Entities aContext, out Status_ReportCollectionSettingSaving aStatus)
        {
            // NoErrors is the in-progress value; every return path below assigns a final status
            // before leaving.
            aStatus = Status_ReportCollectionSettingSaving.NoErrors;
            if (aUnsavedChanges.ReportCollectionSettingChanged)
            {
                // The transaction covers everything from the entity save to the final commit, and
                // each catch below that returns false rolls it back before leaving.
                using (var lDbTransactionGartetixX = aContext.Database.BeginTransaction())
                {
                    ReportCollectionSetting lExistingReportCollectionSetting = null;
                    try
                    {
                        // Starts as true and is only ever set to true again, so the last-modified
                        // stamp at the end of this block is written whenever the block runs,
                        // whether or not any field differed.
                        bool lAnyChange = true;
                        if (aUnsavedChanges.ReportCollectionSettingID > 0)
                        {
                            // FirstOrDefault yields null when no row has this ID; the property
                            // access when stamping last-modified then throws at the latest, and
                            // the catch reports Error_PreparingSettings.
                            lExistingReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == aUnsavedChanges.ReportCollectionSettingID);
                        }
                        else
                        {
                            // A new row gets its creation stamp and is added to the context here,
                            // so the SaveChanges call below inserts it.
                            lExistingReportCollectionSetting = new ReportCollectionSetting();
                            lExistingReportCollectionSetting.CreationDate = DateTime.Now;
                            lExistingReportCollectionSetting.CreatedByID = aEnvironment.CurrentUserId;
                            aContext.ReportCollectionSettings.Add(lExistingReportCollectionSetting);
                        }

                        // The label block runs only if at least one of the twelve print-label
                        // flags is set; inside, each label is handled on its own, and only labels
                        // that actually change add text to lChangedInfo.
                        if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Draft ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_DraftGerman ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Concept ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Clearance ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_WorkingBasis ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Rework ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Sent ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_ComplementAndAdjustment ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision1 ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision2 ||
                            aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Final)
                        {
                            // Holds one text per label that really changed, so the work log gets a
                            // single combined entry instead of one per label.
                            List<string> lChangedInfo = new List<string>();
                            // A set flag alone is not enough: when the new value equals the stored
                            // one, nothing is assigned or logged, which keeps unchanged labels out
                            // of the log text.
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Draft && lExistingReportCollectionSetting.PrintReportStatusLabel_Draft != aUnsavedChanges.PrintReportStatusLabel_Draft)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Draft = aUnsavedChanges.PrintReportStatusLabel_Draft;
                                lChangedInfo.Add($"DraftLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Draft}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_DraftGerman && lExistingReportCollectionSetting.PrintReportStatusLabel_DraftGerman != aUnsavedChanges.PrintReportStatusLabel_DraftGerman)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_DraftGerman = aUnsavedChanges.PrintReportStatusLabel_DraftGerman;
                                lChangedInfo.Add($"DraftGermanLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_DraftGerman}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Concept && lExistingReportCollectionSetting.PrintReportStatusLabel_Concept != aUnsavedChanges.PrintReportStatusLabel_Concept)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Concept = aUnsavedChanges.PrintReportStatusLabel_Concept;
                                lChangedInfo.Add($"ConceptLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Concept}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Clearance && lExistingReportCollectionSetting.PrintReportStatusLabel_Clearance != aUnsavedChanges.PrintReportStatusLabel_Clearance)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Clearance = aUnsavedChanges.PrintReportStatusLabel_Clearance;
                                lChangedInfo.Add($"ClearanceLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Clearance}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_WorkingBasis && lExistingReportCollectionSetting.PrintReportStatusLabel_WorkingBasis != aUnsavedChanges.PrintReportStatusLabel_WorkingBasis)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_WorkingBasis = aUnsavedChanges.PrintReportStatusLabel_WorkingBasis;
                                lChangedInfo.Add($"WorkingBasisLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_WorkingBasis}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Rework && lExistingReportCollectionSetting.PrintReportStatusLabel_Rework != aUnsavedChanges.PrintReportStatusLabel_Rework)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Rework = aUnsavedChanges.PrintReportStatusLabel_Rework;
                                lChangedInfo.Add($"ReworkLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Rework}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Sent && lExistingReportCollectionSetting.PrintReportStatusLabel_Sent != aUnsavedChanges.PrintReportStatusLabel_Sent)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Sent = aUnsavedChanges.PrintReportStatusLabel_Sent;
                                lChangedInfo.Add($"SentLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Sent}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_ComplementAndAdjustment && lExistingReportCollectionSetting.PrintReportStatusLabel_ComplementAndAdjustment != aUnsavedChanges.PrintReportStatusLabel_ComplementAndAdjustment)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_ComplementAndAdjustment = aUnsavedChanges.PrintReportStatusLabel_ComplementAndAdjustment;
                                lChangedInfo.Add($"ComplementAndAdjustmentLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_ComplementAndAdjustment}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision && lExistingReportCollectionSetting.PrintReportStatusLabel_Revision != aUnsavedChanges.PrintReportStatusLabel_Revision)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Revision = aUnsavedChanges.PrintReportStatusLabel_Revision;
                                lChangedInfo.Add($"RevisionLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Revision}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision1 && lExistingReportCollectionSetting.PrintReportStatusLabel_Revision1 != aUnsavedChanges.PrintReportStatusLabel_Revision1)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Revision1 = aUnsavedChanges.PrintReportStatusLabel_Revision1;
                                lChangedInfo.Add($"Revision1Label Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Revision1}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Revision2 && lExistingReportCollectionSetting.PrintReportStatusLabel_Revision2 != aUnsavedChanges.PrintReportStatusLabel_Revision2)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Revision2 = aUnsavedChanges.PrintReportStatusLabel_Revision2;
                                lChangedInfo.Add($"Revision2Label Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Revision2}");
                            }
                            if (aUnsavedChanges.ChangeTo_PrintReportStatusLabel_Final && lExistingReportCollectionSetting.PrintReportStatusLabel_Final != aUnsavedChanges.PrintReportStatusLabel_Final)
                            {
                                lExistingReportCollectionSetting.PrintReportStatusLabel_Final = aUnsavedChanges.PrintReportStatusLabel_Final;
                                lChangedInfo.Add($"FinalLabel Print: {lExistingReportCollectionSetting.PrintReportStatusLabel_Final}");
                            }

                            // Only rows that already had an ID get a work-log entry, so creating a
                            // new setting records no label changes; the entry is keyed by the ID
                            // taken from the unsaved changes.
                            if (lChangedInfo.Any() && lExistingReportCollectionSetting.ReportCollectionSettingID > 0)
                            {
                                // For example, if only the Draft and Final labels differ, the list
                                // holds two texts and the entry reads "Print ReportStatusLabels
                                // set to: DraftLabel Print: a | FinalLabel Print: b" with the new
                                // values in place of a and b.
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportCollection, WorkLogMethod.Edit, $"Print ReportStatusLabels set to: {string.Join(" | ", lChangedInfo)}", aUnsavedChanges.ReportCollectionSettingID);
                                lAnyChange = true;
                            }
                        }

                        // Sorting is checked outside the label block, so it is applied even when
                        // no label flag is set; unlike the label entry, its log entry is appended
                        // with no ID argument and also for new rows.
                        if (aUnsavedChanges.ChangeTo_ItemSortingForReport && lExistingReportCollectionSetting.ItemSortingForReport != aUnsavedChanges.ItemSortingForReports)
                        {
                            lExistingReportCollectionSetting.ItemSortingForReport = aUnsavedChanges.ItemSortingForReports;
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportCollection, WorkLogMethod.Edit, $"ItemSorting in Reports set to: {lExistingReportCollectionSetting.ItemSortingForReport}");
                            lAnyChange = true;
                        }

                        if (lAnyChange)
                        {
                            // Runs on every pass through this block because lAnyChange is never
                            // false here; a new row therefore gets both creation and modification
                            // stamps.
                            lExistingReportCollectionSetting.LastModifiedDate = DateTime.Now;
                            lExistingReportCollectionSetting.LastModifiedByID = aEnvironment.CurrentUserId;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception before SaveChanges ends the method here, so nothing is
                        // written and the transaction is rolled back.
                        RollbackTransactions(lDbTransactionGartetixX);
                        aStatus = Status_ReportCollectionSettingSaving.Error_PreparingSettings;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()",
                            "Error saving changes to Settings.", ex);
                        return false;
                    }

                    //Save
                    try
                    {
                        // Writes the new or modified row inside the open transaction; validation
                        // or database errors land in the catch below and end the method with
                        // Error_ContextSaving.
                        aContext.SaveChanges();
                    }
                    catch (Exception Ex)
                    {
                        RollbackTransactions(lDbTransactionGartetixX);
                        aStatus = Status_ReportCollectionSettingSaving.Error_ContextSaving;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()", "Could not save ReportCollectionSettings.", Ex);
                        return false;
                    }

                    //WorkLogger
                    try
                    {
                        // Runs after SaveChanges and before the commit, using the same context; a
                        // failure here is logged and sets Error_SavingWorkLogs, but the method
                        // still goes on to commit the saved settings.
                        WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                    }
                    catch (Exception Ex)
                    {
                        aStatus = Status_ReportCollectionSettingSaving.Error_SavingWorkLogs;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()", "Error while BulkCommit ReportCollectionSetting-WorkLogs.", Ex);
                    }

                    //Commit
                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()", "Committing to GartetixX.");
                        // CommitAndDispose receives both the context and the transaction; if it
                        // throws, the transaction is rolled back and false is returned with
                        // Error_CommittingTransaction.
                        aContext.CommitAndDispose(lDbTransactionGartetixX);
                        aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()", "Committed to GartetixX");
                    }
                    catch (Exception ex)
                    {
                        aStatus = Status_ReportCollectionSettingSaving.Error_CommittingTransaction;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportCollectionSettingUnsavedChanges()", "Error while commit ReportCollectionSetting Transaction to GartetixX.", ex);
                        RollbackTransactions(lDbTransactionGartetixX);
                        return false;
                    }
                }
            }

            // Reached either when nothing was flagged as changed, so no transaction was opened, or
            // after a successful commit.
            aStatus = Status_ReportCollectionSettingSaving.Successfull;

            return true;
        }

        #endregion Save ReportCollectionSetting UnsavedChanges

        #region Save ReportCollection UnsavedChanges

        #region RefreshReportStatusFromContext
        /// <summary>
        /// Returns the report status with the given ID, refreshed from the database. If the context
        /// already tracks an entity with that ID, that same instance is reloaded in place, so any
        /// unsaved edits on it are discarded; otherwise the row is queried. Returns true with a
        /// null aReportStatus when no row matches. It returns false only when an exception occurs.
        /// </summary>
        public static bool RefreshReportStatusFromContext(
            CurrentUserEnvironment aEnvironment,
            int aReportStatusId,
            Entities aContext, out ReportStatus aReportStatus, out Status_ReportStatusSaving aStatus)
        {
            aStatus = Status_ReportStatusSaving.NoErrors;
            // Cleared first so both out parameters have a value on every path, including the early
            // false return.
            aReportStatus = null;
            try
            {
                // The tracker is searched first because a plain query would hand back the tracked
                // instance without overwriting its current values, whereas Reload below replaces
                // them with the stored ones.
                if (aContext.ChangeTracker.Entries<ReportStatus>().Any(s => s.Entity.ReportStatusID == aReportStatusId))
                {
                    aReportStatus = aContext.ChangeTracker.Entries<ReportStatus>().FirstOrDefault(s => s.Entity.ReportStatusID == aReportStatusId).Entity;
                }
                
                if (aReportStatus == null)
                {
                    aReportStatus = aContext.ReportStatus.FirstOrDefault(s => s.ReportStatusID == aReportStatusId);
                }
                else
                {
                    // Reload copies the stored values into the tracked instance and marks it
                    // unchanged, so callers see database state even if the entity was edited
                    // earlier in the same context.
                    aContext.Entry(aReportStatus).Reload();
                }
            }
            catch (Exception ex)
            {
                // Failures in the tracker lookup, the query or the reload all map to this status;
                // if Reload was the step that failed, aReportStatus still holds the tracked
                // instance.
                aStatus = Status_ReportStatusSaving.Error_FetchingReportStatusFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportStatusFromContext",
                    $"Error while fetching and refreshing ReportStatus {aReportStatusId}. ");
                return false;
            }

            return true;
        }
        #endregion RefreshReportStatusFromContext

        #region Status Saving
        //-------------------------------------------------------------------------
        // SaveReportStatusUnsavedChanges
        //
        ///<summary>
        /// Saving Changes from ReportCollection.
        ///</summary>
        //-------------------------------------------------------------------------
        public static bool SaveReportStatusUnsavedChanges(CurrentUserEnvironment aEnvironment, List<UnsavedChanges_ReportStatus> aUnsavedChangesList, Entities aContext, out Status_ReportStatusSaving aStatus)
        {
            // Saves each item through the single-item overload, each in its own transaction, so
            // items before a failed one stay committed. The loop stops at the first failure and
            // leaves aStatus as that call's status; an empty list returns true with NoErrors. For
            // three items where the second fails, the first is committed, the third is never
            // tried, and false is returned.
            aStatus = Status_ReportStatusSaving.NoErrors;
            bool lSuccessfulSaving = true;
            foreach (UnsavedChanges_ReportStatus lUnsavedChanges in aUnsavedChangesList)
            {

                if (!SaveReportStatusUnsavedChanges(aEnvironment, lUnsavedChanges, aContext, out aStatus))
                {
                    lSuccessfulSaving = false;
                    break;
                }
            }

            return lSuccessfulSaving;
        }


        //-------------------------------------------------------------------------
        // SaveReportStatusUnsavedChanges
        //
        ///<summary>
        /// Saving Changes from ReportCollection.
        ///</summary>
        //-------------------------------------------------------------------------
        public static bool SaveReportStatusUnsavedChanges(CurrentUserEnvironment aEnvironment, UnsavedChanges_ReportStatus aUnsavedChanges, Entities aContext, out Status_ReportStatusSaving aStatus)
        {
            // Loads the status through RefreshReportStatusFromContext when ReportStatusID is above
            // zero, or creates one for ReportCollectionID otherwise, then saves, commits work logs
            // and commits. Fields are only copied when ReportStatusChanged is set. A new status is
            // still added and inserted even when that flag is false.
            aStatus = Status_ReportStatusSaving.NoErrors;
            using (var lDbTransactionGartetixX = aContext.Database.BeginTransaction())
            {
                ReportStatus lExistingReportStatus = null;
                try
                {
                    if (aUnsavedChanges.ReportStatusID > 0)
                    {
                        // A failed refresh returns here with the refresh's error status, and the
                        // using block disposes the transaction without committing it. A refresh
                        // that finds no row returns true with a null entity; if
                        // ReportStatusChanged is set, the first property access below then throws
                        // into the catch.
                        if (!RefreshReportStatusFromContext(aEnvironment, aUnsavedChanges.ReportStatusID, aContext, out lExistingReportStatus, out aStatus))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        lExistingReportStatus = new ReportStatus();
                        lExistingReportStatus.CreationDate = DateTime.Now;
                        lExistingReportStatus.CreatedByID = aEnvironment.CurrentUserId;
                        // The new status is tied to its collection only through this ID, and
                        // adding it to the context makes the SaveChanges call below insert it.
                        lExistingReportStatus.ReportCollectionID = aUnsavedChanges.ReportCollectionID;
                        aContext.ReportStatus.Add(lExistingReportStatus);
                    }

                    if (aUnsavedChanges.ReportStatusChanged)
                    {
                        List<string> lChangedInfo = new List<string>();

                        // Name, display name, type and font are grouped so that their changes
                        // produce one combined work-log entry.
                        if (aUnsavedChanges.ChangeTo_ItemStatusName || aUnsavedChanges.ChangeTo_ItemStatusDisplayName ||
                            aUnsavedChanges.ChangeTo_StatusType || aUnsavedChanges.ChangeTo_StatusFont)
                        {
                            if (aUnsavedChanges.ChangeTo_ItemStatusName && lExistingReportStatus.ItemStatusName != aUnsavedChanges.ItemStatusName)
                            {
                                lExistingReportStatus.ItemStatusName = aUnsavedChanges.ItemStatusName;
                                lChangedInfo.Add($"StatusName: {lExistingReportStatus.ItemStatusName}");
                            }
                            if (aUnsavedChanges.ChangeTo_ItemStatusDisplayName && lExistingReportStatus.DisplayName != aUnsavedChanges.ItemStatusDisplayName)
                            {
                                lExistingReportStatus.ItemStatusDisplayName = aUnsavedChanges.ItemStatusDisplayName;
                                lChangedInfo.Add($"StatusDisplayName: {lExistingReportStatus.ItemStatusDisplayName}");
                            }
                            if (aUnsavedChanges.ChangeTo_StatusType && lExistingReportStatus.StatusType != aUnsavedChanges.StatusType)
                            {
                                lExistingReportStatus.StatusType = aUnsavedChanges.StatusType;
                                lChangedInfo.Add($"StatusType: {lExistingReportStatus.StatusType}");
                            }
                            // Unlike the other fields, the font values are copied without
                            // comparing them to the stored ones, so a set flag always adds "Font
                            // changed"; StatusFont must then be non-null, or the catch reports
                            // Error_PreparingProperties.
                            if (aUnsavedChanges.ChangeTo_StatusFont)
                            {
                                lExistingReportStatus.FontName = aUnsavedChanges.StatusFont.FontName;
                                lExistingReportStatus.FontSize = aUnsavedChanges.StatusFont.Size;
                                lExistingReportStatus.FontBold = aUnsavedChanges.StatusFont.Bold;
                                lExistingReportStatus.FontItalic = aUnsavedChanges.StatusFont.Italic;
                                lExistingReportStatus.FontUnderline = aUnsavedChanges.StatusFont.Underline;
                                lExistingReportStatus.FontForeColorArgb = aUnsavedChanges.StatusFont.ForeColorArgb;
                                lExistingReportStatus.FontBackColorArgb = aUnsavedChanges.StatusFont.BackColorArgb;
                                lChangedInfo.Add("Font changed");
                            }

                            // Logged only for statuses that already had an ID, and keyed by
                            // ReportCollectionID so the entry is filed under the collection; new
                            // statuses get no entry.
                            if (lChangedInfo.Any() && lExistingReportStatus.ReportStatusID > 0)
                            {
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportCollection, WorkLogMethod.Edit, $"ReportStatus properties changed: {string.Join(" | ", lChangedInfo)}", aUnsavedChanges.ReportCollectionID);
                            }
                        }

                        // The disable and delete flags sit outside the grouped block, and each
                        // gets its own entry naming the status ID, again only for existing
                        // statuses.
                        if (aUnsavedChanges.ChangeTo_StatusIsDisabled && lExistingReportStatus.StatusIsDisabled != aUnsavedChanges.StatusIsDisabled)
                        {
                            lExistingReportStatus.StatusIsDisabled = aUnsavedChanges.StatusIsDisabled;
                            
                            if (lExistingReportStatus.ReportStatusID > 0)
                            {
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportCollection, WorkLogMethod.Edit, $"ReportStatus ID: {lExistingReportStatus.ReportStatusID} - IsDisabled: {lExistingReportStatus.StatusIsDisabled}", aUnsavedChanges.ReportCollectionID);
                            }
                        }

                        if (aUnsavedChanges.ChangeTo_IsDeleted && lExistingReportStatus.IsDeleted != aUnsavedChanges.IsDeleted)
                        {
                            // Deletion only sets the IsDeleted flag on the row; the entity is not
                            // removed from the context.
                            lExistingReportStatus.IsDeleted = aUnsavedChanges.IsDeleted;

                            if (lExistingReportStatus.ReportStatusID > 0)
                            {
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportCollection, WorkLogMethod.Edit, $"ReportStatus ID: {lExistingReportStatus.ReportStatusID} - Deleted: {lExistingReportStatus.IsDeleted}", aUnsavedChanges.ReportCollectionID);
                            }
                        }

                        // Stamped whenever ReportStatusChanged is set, even if every flagged value
                        // matched the stored one.
                        lExistingReportStatus.LastModifiedDate = DateTime.Now;
                        lExistingReportStatus.LastModifiedByID = aEnvironment.CurrentUserId;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions while copying values roll back the transaction and return
                    // Error_PreparingProperties before SaveChanges is reached.
                    RollbackTransactions(lDbTransactionGartetixX);
                    aStatus = Status_ReportStatusSaving.Error_PreparingProperties;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportStatusUnsavedChanges()",
                        "Error saving changes to ReportStatus.", ex);
                    return false;
                }

                //Save
                try
                {
                    // Writes the inserted or modified status within the open transaction; any
                    // failure rolls back and returns Error_ContextSaving.
                    aContext.SaveChanges();
                }
                catch (Exception Ex)
                {
                    RollbackTransactions(lDbTransactionGartetixX);
                    aStatus = Status_ReportStatusSaving.Error_ContextSaving;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportStatusUnsavedChanges()", "Could not save ReportStatus.", Ex);
                    return false;
                }

                //WorkLogger
                try
                {
                    // A work-log failure is recorded in aStatus and logged, but it does not stop
                    // the commit below.
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception Ex)
                {
                    aStatus = Status_ReportStatusSaving.Error_SavingWorkLogs;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportStatusUnsavedChanges()", "Error while BulkCommit ReportStatus-WorkLogs.", Ex);
                }

                //Commit
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveReportStatusUnsavedChanges()", "Committing to GartetixX.");
                    // Commit failures set Error_CommittingTransaction, roll back and return false,
                    // so the caller knows the saved values did not persist.
                    aContext.CommitAndDispose(lDbTransactionGartetixX);
                    aEnvironment.Log(ErrorLogLevel.Detail, "XControllerSave.SaveReportStatusUnsavedChanges()", "Committed to GartetixX");
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportStatusSaving.Error_CommittingTransaction;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveReportStatusUnsavedChanges()", "Error while commit ReportStatus Transaction to GartetixX.", ex);
                    RollbackTransactions(lDbTransactionGartetixX);
                    return false;
                }
            }

            aStatus = Status_ReportStatusSaving.Successfull;

            return true;
        }
        #endregion Status Saving

        #endregion Save ReportCollection UnsavedChanges

        #region Company ProjectData Sortings

        /// <summary>
        /// Applies new sorting numbers to company project data, where Item1 of each tuple is the
        /// CompanyProjectDataID and Item2 the new number. Null or empty input returns true without
        /// touching the database. The method returns true whenever it completes; failures are
        /// logged and rethrown instead. No explicit transaction is opened, so the work-log write
        /// after SaveChanges is separate from the sorting save.
        /// </summary>
        public static bool SaveCompanyProjectDataSortingNumbers(CurrentUserEnvironment aEnvironment, List<Tuple<int, int>> aCompanySortings, Entities aContext)
        {
            bool successfulSaving = true;
            if (aCompanySortings != null && aCompanySortings.Any())
            {
                try
                {
                    List<string> lChangedLog = new List<string>();
                    // All matching rows are loaded in one query; IDs with no matching row are
                    // skipped without any message.
                    List<int> lCompanyProjectDataIds = aCompanySortings.Select(s => s.Item1).ToList();
                    foreach (var lCompanyProjectData in aContext.CompanyProjectData.Where(s => lCompanyProjectDataIds.Contains(s.CompanyProjectDataID)).ToList())
                    {
                        // With duplicate IDs in the input, the first tuple for an ID wins. For
                        // example, input (5,10),(7,3) with stored numbers 10 and 2 changes only ID
                        // 7 and logs "<CompanyShort> ID:7 NewSortingNumber: 3".
                        var lSort = aCompanySortings.FirstOrDefault(s => s.Item1 == lCompanyProjectData.CompanyProjectDataID);
                        if (lCompanyProjectData != null && lCompanyProjectData.SortingNumber != lSort.Item2)
                        {
                            lCompanyProjectData.SortingNumber = lSort.Item2;
                            lChangedLog.Add($"{lCompanyProjectData.CompanyShort} ID:{lSort.Item1} NewSortingNumber: {lSort.Item2}\n");
                        }
                    }
                    // SaveChanges is called even when no number changed, and it writes every
                    // pending change in the context, not only the sorting numbers.
                    aContext.SaveChanges();

                    // The work log and the following message are written only when at least one
                    // number actually changed.
                    if (lChangedLog.Any())
                    {
                        //workLog
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Addressbook, WorkLogMethod.Edit, "CompanySortingNumbers were changed:\n" + String.Join("", lChangedLog));

                        // This message lists every requested ID, including those whose number was
                        // already equal, and is logged at Error level.
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveCompanyProjectDataSortingNumbers",
                            "CompanyProjectDatas with ID:" + string.Join(",", aCompanySortings.Select(s => s.Item1)) + " changed");
                    }
                }
                catch (Exception)
                {
                    // Logs and rethrows, so callers get the original exception rather than a false
                    // return; anything SaveChanges already wrote stays saved.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveCompanyProjectDataSortingNumbers",
                                string.Format("Could not set new CompanyProjectData SortingNumbers."));
                    throw;
                }
            }

            return successfulSaving;
        }
        #endregion
    }
}
