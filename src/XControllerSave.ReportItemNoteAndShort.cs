/*
 * Saves single text fields of a report item, namely the internal note (rich text plus plain text)
 * and the short text, and batches estimated fold-panel heights into deferred bulk updates. The two
 * field savers follow the same sequence inside one database transaction: reload the item, set the
 * fields and the modifier stamp, SaveChanges, rebuild the normalized item data and save again,
 * write a work-log entry, then commit. A failure in any step except the work log rolls back and
 * returns false with a matching status. Panel heights are gathered in a shared static dictionary
 * and written by UpdateReportItemEstimatedPanelHeight once more than ten items are cached or when
 * a ten-second timer runs out, with two static flags coordinating the callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using ErrorLogLevel = Gartetix.GartetixX.Log.ErrorLogLevel;

namespace Gartetix.GartetixX.Data;

public static partial class XControllerSave
{
    #region InternalNote

    /// <summary>
    /// Stores both the RTF and the plain form of the internal note. A change-log entry is written
    /// only when the plain text differs, and success is reported only after the transaction
    /// commits.
    /// </summary>
    public static bool SaveReportItemInternalNote(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, string aCommentRtf, string aCommentPlain, out Status_ReportItemSaving aStatus)
    {
        aStatus = Status_ReportItemSaving.NoErrors;

        // If the item cannot be loaded, the loader's status is passed back and no transaction is
        // opened.
        if(!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out var lCurrentRi, out aStatus)) return false;

        using(var lTransaction = aContext.Database.BeginTransaction())
        {
            #region Collect and Prepare data

            try
            {
                var lNewRiLogs = new List<ReportItemLog>();

                // Only the plain text is compared, so a change to the RTF alone writes no log
                // entry. Null or whitespace-only old and new values are logged as empty strings.
                if(lCurrentRi.ReportItemComment != aCommentPlain)
                {
                    lNewRiLogs.Add(new(aEnvironment, LogModule.ReportItem, LogMethod.Edit, LogType.ReportItem_InternalNote_Changed,
                            string.IsNullOrWhiteSpace(lCurrentRi.ReportItemComment) ? string.Empty : lCurrentRi.ReportItemComment,
                            string.IsNullOrWhiteSpace(aCommentPlain) ? string.Empty : aCommentPlain,
                            lCurrentRi.ReportID,
                            lCurrentRi.Report != null ? lCurrentRi.Report.ReportCode : null, aContext));
                }

                lCurrentRi.ReportItemCommentRTF = aCommentRtf;
                lCurrentRi.ReportItemComment = aCommentPlain;
                lCurrentRi.LastModifiedByID = aEnvironment.CurrentUserId;
                lCurrentRi.LastModifiedDate = DateTime.Now;

                // The status set by this call is overwritten by the CheckForChangesWereMade call
                // that follows, so only that check can end the method at this point.
                AddReportItemLogsToRoot(aEnvironment, lCurrentRi, lNewRiLogs, aContext, out aStatus);

                if(!CheckForChangesWereMade(aEnvironment, lCurrentRi, aContext, out var lChangesWereMade, out aStatus))
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment", $"Error while checking for Changes for {lCurrentRi.ReportAndReportItemCode}.");
                    return false;
                }

                // Set on the item before the first SaveChanges, so the flag is persisted together
                // with the edited note.
                lCurrentRi.ChangesWereMade = lChangesWereMade;
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, $"Error preparing {nameof(lCurrentRi.ReportItemID)}: {lCurrentRi.ReportItemID}. ", e);
                return false;
            }

            #endregion

            #region Save ReportItem

            try
            {
                // This write happens inside the open transaction, so a later failure during
                // normalization or commit can still undo it through the rollback in those catch
                // blocks.
                aContext.SaveChanges();
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, $"Could not save ReportItem {lCurrentRi.ReportAndReportItemCode} - ID: {lCurrentRi.ReportItemID} ", e);
                return false;
            }

            #endregion

            #region Normalize

            try
            {
                // A false result is turned into an exception so the same catch block logs it, sets
                // the status and rolls back the already saved note.
                if(!CreateNormalizedItemData(aEnvironment, lCurrentRi.ReportItemID, aContext))
                    throw new Exception("Error while Normalizing Item");

                aContext.SaveChanges();
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, "Error while Normalizing ReportItem.", e);
                RollbackTransactions(lTransaction);
                return false;
            }

            #endregion

            #region WorkLog

            // A work-log failure is only logged and recorded in aStatus. The method still goes on
            // to commit, and if the commit succeeds it returns true with Successfull.
            try
            {
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Updating ReportItem-Comment", lCurrentRi.ReportItemID);
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, "Error while commit ReportItem-WorkLog.", e);
            }

            #endregion

            #region Commit it all!

            try
            {
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, "Committing to GartetixX.");
                // Earlier steps only wrote inside the transaction, so a failure here rolls back
                // the note, the logs and the normalized data together.
                aContext.CommitAndDispose(lTransaction);
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, "Committed to GartetixX");
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.SaveReportItemComment for: " + lCurrentRi.ReportItemID, "Error while commit ReportItem Transaction to GartetixX.", e);
                RollbackTransactions(lTransaction);
                return false;
            }

            #endregion
        }
        aStatus = Status_ReportItemSaving.Successfull;
        return true;
    }

    /// <summary>
    /// Caches the height part of aSizeF per report item, with the last value for an id winning. The
    /// cache is flushed at once when it holds more than ten entries; otherwise the ten-second timer
    /// flushes it. Being async void, the caller cannot await it and returns at the first await.
    /// </summary>
    public static async void CollectReportItemEstimatedPanelHeight(CurrentUserEnvironment aEnvironment, int aReportItemId, SizeF aSizeF)
    {
        while(_cacheForNewEstimatedPanelHeightsIsSaved) await Task.Delay(500);

        // The cache is set to null after every flush and recreated here on the next call.
        _cacheForNewEstimatedPanelHeights ??= new Dictionary<int, float>();

        // Removing and then re-adding keeps one entry per id, so a repeated id does not grow the
        // count toward the flush threshold.
        if(_cacheForNewEstimatedPanelHeights.TryGetValue(aReportItemId, out _))
            _cacheForNewEstimatedPanelHeights.Remove(aReportItemId);
        _cacheForNewEstimatedPanelHeights.Add(aReportItemId, aSizeF.Height);

        // Example: with ten distinct ids cached, a call for an eleventh id makes Count 11 and
        // triggers the flush; a further call for one of the ten existing ids leaves Count at 10.
        if(_cacheForNewEstimatedPanelHeights.Count > 10)
        {
            _cacheForNewEstimatedPanelHeightsIsSaved = true;
            // The cache is copied and then released, so calls made after the flag clears start a
            // fresh dictionary. The database update runs synchronously on the copy.
            var lSet = new Dictionary<int, float>(_cacheForNewEstimatedPanelHeights);
            _cacheForNewEstimatedPanelHeights = null;
            UpdateReportItemEstimatedPanelHeight(aEnvironment, lSet, out var lStatus);
            _cacheForNewEstimatedPanelHeightsIsSaved = false;
        }

        // Starts the delayed flush only if none is pending, so the entries cached here are written
        // within about ten seconds even if the count threshold is never reached.
        DelayTimerForUpdatingReportItemEstimatedPanelHeight(aEnvironment);
    }

    /// <summary>
    /// Only one delayed flush is active at a time. The first call sets the flag, waits ten seconds
    /// and flushes whatever is cached; calls made during the wait find the flag set and return at
    /// once.
    /// </summary>
    public static async void DelayTimerForUpdatingReportItemEstimatedPanelHeight(CurrentUserEnvironment aEnvironment)
    {
        if(!_timerForEstimatedPanelHeightUpdateIsSet)
        {
            _timerForEstimatedPanelHeightUpdateIsSet = true;
            await Task.Delay(10000);
            // Blocks CollectReportItemEstimatedPanelHeight callers during the copy and write, in
            // the same way as the count-triggered flush.
            _cacheForNewEstimatedPanelHeightsIsSaved = true;
            if(_cacheForNewEstimatedPanelHeights is {Count: > 0})
            {
                var lSet = new Dictionary<int, float>(_cacheForNewEstimatedPanelHeights);
                _cacheForNewEstimatedPanelHeights = null;
                UpdateReportItemEstimatedPanelHeight(aEnvironment, lSet, out var lStatus);
            }

            _cacheForNewEstimatedPanelHeightsIsSaved = false;
            _timerForEstimatedPanelHeightUpdateIsSet = false;
        }
    }

    /// <summary>
    /// Writes each new height to its report item and commits in one transaction. An empty
    /// dictionary commits nothing and still returns true with Successfull.
    /// </summary>
    public static bool UpdateReportItemEstimatedPanelHeight(CurrentUserEnvironment aEnvironment, Dictionary<int, float> aReportItemIDAndNewHeight, out Status_ReportItemSaving aStatus,
        Entities aContext = null)
    {
        aStatus = Status_ReportItemSaving.NoErrors;
        // Callers that pass no context use the shared _specialContext.
        var lContext = aContext ?? _specialContext;
        using(var lTransaction = lContext.Database.BeginTransaction())
        {
            try
            {
                foreach(var lSet in aReportItemIDAndNewHeight)
                {
                    // Runs one query per id. Ids with no matching report item are skipped without
                    // any status or log entry.
                    var lRiToUpdate = lContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lSet.Key);
                    if(lRiToUpdate != null)
                    {
                        lRiToUpdate.EstimatedFoldPanelHeight = lSet.Value;
                    }
                }
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(UpdateReportItemEstimatedPanelHeight)}.", $"Error preparing ReportItems.", e);
                return false;
            }

            #region Save ReportItem

            try
            {
                // All heights are saved in one call, so a failure here rolls back every item of
                // the batch, not just one.
                lContext.SaveChanges();
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(UpdateReportItemEstimatedPanelHeight)}", $"Could not save ReportItems new PanelHeight.", e);
                return false;
            }

            #region Commit it all!

            try
            {
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.{nameof(UpdateReportItemEstimatedPanelHeight)}.", "Committing to GartetixX.");
                lContext.CommitAndDispose(lTransaction);
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.{nameof(UpdateReportItemEstimatedPanelHeight)}", "Committed to GartetixX");
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(UpdateReportItemEstimatedPanelHeight)}", "Error while commit ReportItem Transaction to GartetixX.", e);
                RollbackTransactions(lTransaction);
                return false;
            }

            #endregion

            #endregion
        }
        aStatus = Status_ReportItemSaving.Successfull;
        return true;
    }

    #endregion

    /// <summary>
    /// Saves the short text, cutting it when it is too long. Unlike the internal note, it writes no
    /// change-log entry and does not set ChangesWereMade.
    /// </summary>
    public static bool SaveReportItemShort(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, string aReportItemShort, out Status_ReportItemSaving aStatus)
    {
        aStatus = Status_ReportItemSaving.NoErrors;

        if(!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out var lCurrentRi, out aStatus)) return false;

        using(var lTransaction = aContext.Database.BeginTransaction())
        {
            #region Collect and Prepare data

            try
            {
                // Input longer than the limit keeps only its first MaxLength - 1 characters. With
                // a limit of 10, a 12-character text keeps 9 characters, while a 10-character text
                // is stored unchanged.
                if(aReportItemShort != null && aReportItemShort.Length > ReportItem.Restriction_ReportItemShort_MaxLength)
                {
                    var lTempString = aReportItemShort;
                    aReportItemShort = aReportItemShort.Substring(0, ReportItem.Restriction_ReportItemShort_MaxLength - 1);
                    // The warning includes both the provided and the trimmed string, so the lost
                    // part can be seen in the log.
                    aEnvironment.Log(ErrorLogLevel.Warning, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)}",
                        $"Provided Short exceeds Length {ReportItem.Restriction_ReportItemShort_MaxLength} - Provided String: {lTempString} - Trimmed String: {aReportItemShort}");
                }

                // A null short text is stored as null; only the length check above skips it.
                lCurrentRi.ReportItemShort = aReportItemShort;
                lCurrentRi.LastModifiedByID = aEnvironment.CurrentUserId;
                lCurrentRi.LastModifiedDate = DateTime.Now;
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, $"Error preparing {nameof(lCurrentRi.ReportItemID)}: {lCurrentRi.ReportItemID}. ", e);
                return false;
            }

            #endregion

            #region Save ReportItem

            try
            {
                aContext.SaveChanges();
            }
            catch(Exception e)
            {
                RollbackTransactions(lTransaction);
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, $"Could not save ReportItem {lCurrentRi.ReportAndReportItemCode} - ID: {lCurrentRi.ReportItemID} ", e);
                return false;
            }

            #endregion

            #region Normalize

            try
            {
                // As in the internal-note save, a false result becomes an exception so the catch
                // block rolls back the saved short text.
                if(!CreateNormalizedItemData(aEnvironment, lCurrentRi.ReportItemID, aContext))
                    throw new Exception("Error while Normalizing Item");

                aContext.SaveChanges();
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, "Error while Normalizing ReportItem.", e);
                RollbackTransactions(lTransaction);
                return false;
            }

            #endregion

            #region WorkLog

            try
            {
                // A failure here is logged only, and the method still continues to the commit
                // below.
                WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, "Updating ReportItem-Short", lCurrentRi.ReportItemID);
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, "Error while commit ReportItem-WorkLog.", e);
            }

            #endregion

            #region Commit it all!

            try
            {
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, "Committing to GartetixX.");
                // If the commit throws, the status is set and the rollback in the catch block
                // undoes the short text together with the normalized data.
                aContext.CommitAndDispose(lTransaction);
                aEnvironment.Log(ErrorLogLevel.Trace, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, "Committed to GartetixX");
            }
            catch(Exception e)
            {
                aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(XControllerSave)}.{nameof(SaveReportItemShort)} for: " + lCurrentRi.ReportItemID, "Error while commit ReportItem Transaction to GartetixX.", e);
                RollbackTransactions(lTransaction);
                return false;
            }

            #endregion
        }
        aStatus = Status_ReportItemSaving.Successfull;
        return true;
    }
}
