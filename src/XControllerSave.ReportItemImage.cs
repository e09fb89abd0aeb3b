/*
 * Persists two kinds of report edits through Entity Framework, each inside its own database
 * transaction: the four print flags of an involved entity's display name, and a batch of images
 * attached to a report item. Both save methods follow the same sequence. They load and refresh the
 * tracked entity, apply the incoming values, queue change logs, recompute the report item's
 * ChangesWereMade flag, call SaveChanges, write the work log and then commit. They roll back and
 * return false with a status code when preparing, saving or committing fails, while a failing
 * work-log write only sets an error status. RefreshReportItemImageFromContext is a separate lookup
 * that prefers the instance the context already tracks, reloads it from the database and can also
 * fetch its BinaryImage.
 */
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.IO;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region InvolvedSettings      
        #region SaveInvolvedNameSettings
        /// <summary>
        /// Returns true after committing, or false with aStatus naming the step that failed. Each
        /// flag is compared with the stored value first, so only flags that actually differ are
        /// written and logged. A call with the current values still stamps LastModifiedByID and
        /// LastModifiedDate and still goes through save and commit.
        /// </summary>
        public static Boolean SaveInvolvedDisplayNameSettings(CurrentUserEnvironment aEnvironment, Int32 aInvolvedId, Boolean aPrintAbbreviation, Boolean aPrintEmployee, Boolean aPrintCompany, Boolean aPrintFunction,
                                                              Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            InvolvedEntity lInvolved;
            // The entity is loaded before any transaction is opened, so a missing entity returns
            // with the helper's status and there is nothing to roll back.
            if (!RefreshInvolvedFromContext(aEnvironment, aInvolvedId, aContext, out lInvolved, out aStatus)) { return false; }

            // Everything up to the commit runs in this one transaction, and the using block
            // disposes it on every return path inside.
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // The Report is included because every change log below reads
                    // ReportItem.Report.ReportCode. If no report item matches, the later
                    // ReportItem accesses in the change check throw, and the catch turns that into
                    // a rollback.
                    lInvolved.ReportItem = aContext.ReportItems.Include(s => s.Report).FirstOrDefault(s => s.ReportItemID == lInvolved.ReportItemID);

                    List<ReportItemLog> lReportItemLogs = new List<ReportItemLog>();

                    // All four blocks follow one pattern. The log method encodes the new value:
                    // Create when the flag is switched on, Delete when it is switched off. The
                    // work-log entry is only queued with LogBulkAppend and is written later by
                    // LogBulkCommit, after SaveChanges.
                    if (lInvolved.PrintAbbreviation != aPrintAbbreviation)
                    {
                        lInvolved.PrintAbbreviation = aPrintAbbreviation;
                        lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, lInvolved.PrintAbbreviation ? LogMethod.Create : LogMethod.Delete, LogType.InvolvedDisplayPrintAbbreviation,
                                                              string.Empty, string.Empty, lInvolved.ReportID, lInvolved.ReportItem.Report.ReportCode, aContext, (lInvolved != null) ? lInvolved.InvolvedShortName : string.Empty));
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportImage, WorkLogMethod.Edit, $"Updating Involved DisplayName PrintAbbreviation: {lInvolved.PrintAbbreviation.ToString()}", lInvolved.InvolvedEntityID);
                    }

                    if (lInvolved.PrintEmployee != aPrintEmployee)
                    {
                        lInvolved.PrintEmployee = aPrintEmployee;
                        lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, lInvolved.PrintEmployee ? LogMethod.Create : LogMethod.Delete, LogType.InvolvedDisplayPrintEmployee,
                                                              string.Empty, string.Empty, lInvolved.ReportID, lInvolved.ReportItem.Report.ReportCode, aContext, (lInvolved != null) ? lInvolved.InvolvedShortName : string.Empty));
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportImage, WorkLogMethod.Edit, $"Updating Involved DisplayName PrintEmployee: {lInvolved.PrintEmployee.ToString()}", lInvolved.InvolvedEntityID);
                    }

                    if (lInvolved.PrintCompany != aPrintCompany)
                    {
                        lInvolved.PrintCompany = aPrintCompany;
                        lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, lInvolved.PrintCompany ? LogMethod.Create : LogMethod.Delete, LogType.InvolvedDisplayPrintCompany,
                                                              string.Empty, string.Empty, lInvolved.ReportID, lInvolved.ReportItem.Report.ReportCode, aContext, (lInvolved != null) ? lInvolved.InvolvedShortName : string.Empty));
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportImage, WorkLogMethod.Edit, $"Updating Involved DisplayName PrintCompany: {lInvolved.PrintCompany.ToString()}", lInvolved.InvolvedEntityID);
                    }

                    if (lInvolved.PrintFunction != aPrintFunction)
                    {
                        lInvolved.PrintFunction = aPrintFunction;
                        lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, lInvolved.PrintFunction ? LogMethod.Create : LogMethod.Delete, LogType.InvolvedDisplayPrintFunction,
                                                              string.Empty, string.Empty, lInvolved.ReportID, lInvolved.ReportItem.Report.ReportCode, aContext, (lInvolved != null) ? lInvolved.InvolvedShortName : string.Empty));
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportImage, WorkLogMethod.Edit, $"Updating Involved DisplayName PrintFunction: {lInvolved.PrintFunction.ToString()}", lInvolved.InvolvedEntityID);
                    }

                    // Set on every call, even when no flag changed.
                    lInvolved.LastModifiedByID = aEnvironment.CurrentUserId;
                    lInvolved.LastModifiedDate = DateTime.Now;

                    Boolean lChangesWereMade;
                    // Runs after the flags have been applied. A false return rolls back and
                    // replaces whatever status the helper set with
                    // Error_CheckForChangesWereMade_ToPhenix.
                    if (!CheckForChangesWereMade(aEnvironment, lInvolved.ReportItem, aContext, out lChangesWereMade, out aStatus))
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveInvolvedDisplayNameSettings", $"Error while checking for Changes for {lInvolved.ReportItem.ReportAndReportItemCode}.", null);
                        return false;
                    }
                    // Stored on the report item, not on the involved entity, and written by the
                    // SaveChanges below.
                    lInvolved.ReportItem.ChangesWereMade = lChangesWereMade;

                    // Called before SaveChanges, so anything it adds to the context is saved in
                    // the same transaction. Its out status is not checked here.
                    AddReportItemLogsToRoot(aEnvironment, lInvolved.ReportItem, lReportItemLogs, aContext, out aStatus);
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), $"Error preparing InvolvedEntity with Id: {lInvolved.InvolvedEntityID}. ", lException);
                    return false;
                }

                try
                {
                    // Writes the flag changes. A failure rolls back and returns before the queued
                    // work-log entries are committed.
                    aContext.SaveChanges();
                }
                catch (Exception lException)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), $"Could not save InvolvedEntityID: {lInvolved.InvolvedEntityID} ", lException);
                    return false;
                }

                try
                {
                    // Flushes the entries queued by LogBulkAppend above. A failure only sets
                    // Error_SavingWorkLog_ToPhenix and logs it. Execution still continues to the
                    // commit, and a successful run ends with aStatus set to Successfull.
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), "Error while commit Involved-WorkLog.", lException);
                }

                try
                {
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), "Committing to GartetixX.");
                    // CommitAndDispose ends the transaction. If it throws, the status is set and a
                    // rollback is attempted before returning false.
                    aContext.CommitAndDispose(lTransaction);
                    aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), "Committed to GartetixX");
                }
                catch (Exception lException)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveInvolvedDisplayNameSettings for: " + lInvolved.InvolvedEntityID.ToString(), "Error while commit ReportItem Transaction to GartetixX.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // After the commit, if the context still tracks this involved entity, it is refreshed
            // again through the helper so callers sharing aContext see the stored values. A
            // refresh failure here returns false even though the data is already committed.
            if (aContext.ChangeTracker.Entries<InvolvedEntity>().Any(s => s.Entity.InvolvedEntityID == aInvolvedId))
            {
                if (!RefreshInvolvedFromContext(aEnvironment, aInvolvedId, aContext, out lInvolved, out aStatus)) { return false; }
            }

            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        #endregion

        #endregion
        #region SaveReportItemImages
        /// <summary>
        /// Returns the image with aReportItemImageId in aReportItemImage, with its BinaryImage
        /// attached when aIncludeBinary is true. A tracked instance is reused and reloaded rather
        /// than queried anew, so unsaved edits on it are replaced by database values. On failure it
        /// returns false with an ImageNotFound, BinaryNotFound or FetchingItemFromDatabase status,
        /// and on a BinaryNotFound return aReportItemImage is already set.
        /// </summary>
        public static Boolean RefreshReportItemImageFromContext(CurrentUserEnvironment aEnvironment, Int32 aReportItemImageId, Entities aContext, out ReportItemImage aReportItemImage, out Status_ReportItemSaving aStatus, Boolean aIncludeBinary = true)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            aReportItemImage = null;
            Int32? lBinaryImageId = null;

            try
            {
                // Checks the change tracker first so a tracked instance can be reloaded
                // explicitly. A plain query would hand back that same tracked instance without
                // refreshing its values.
                if (aContext.ChangeTracker.Entries<ReportItemImage>().Any(s => s.Entity.ReportItemImageID == aReportItemImageId))
                {
                    aReportItemImage = aContext.ChangeTracker.Entries<ReportItemImage>().FirstOrDefault(s => s.Entity.ReportItemImageID == aReportItemImageId).Entity;
                }
                if (aReportItemImage == null)
                {
                    // Not tracked: a single query, which eager-loads BinaryImage only when it is
                    // requested.
                    if (aIncludeBinary)
                    {
                        aReportItemImage = aContext.ReportItemImages.Include(s => s.BinaryImage).FirstOrDefault(s => s.ReportItemImageID == aReportItemImageId);
                    }
                    else
                    {
                        aReportItemImage = aContext.ReportItemImages.FirstOrDefault(s => s.ReportItemImageID == aReportItemImageId);
                    }
                }
                else
                {
                    // Overwrites the tracked values with the database row, then reads
                    // BinaryImageID from the reloaded row so the binary matches what is stored.
                    aContext.Entry(aReportItemImage).Reload();
                    lBinaryImageId = aReportItemImage.BinaryImageID;

                    // With no BinaryImageID nothing is looked up here, and the check further down
                    // decides from whatever BinaryImage already holds.
                    if (aIncludeBinary && lBinaryImageId.HasValue)
                    {
                        // Same pattern for the binary: a tracked instance is reused and reloaded,
                        // otherwise the binary is queried by its ID.
                        aReportItemImage.BinaryImage = aContext.ChangeTracker.Entries<BinaryImage>().FirstOrDefault(s => s.Entity.BinaryImageID == lBinaryImageId)?.Entity;
                        if (aReportItemImage.BinaryImage == null)
                        {
                            aReportItemImage.BinaryImage = aContext.BinaryImages.FirstOrDefault(s => s.BinaryImageID == lBinaryImageId);
                        }
                        else
                        {
                            aContext.Entry<BinaryImage>(aReportItemImage.BinaryImage).Reload();
                        }
                    }
                }

                // Covers both paths: an ID that is neither tracked nor found in the database.
                if (aReportItemImage == null)
                {
                    aStatus = Status_ReportItemSaving.Error_ImageNotFound_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportItemImageFromContext", $"No item with ReportItemImageID {aReportItemImageId} found. ");
                    return false;
                }
                // When binaries are not requested, a missing BinaryImage is accepted.
                if (aIncludeBinary)
                {
                    if (aReportItemImage.BinaryImage == null)
                    {
                        aStatus = Status_ReportItemSaving.Error_BinaryNotFound_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportItemImageFromContext", $"No BinaryImage with ID: {(lBinaryImageId.HasValue ? lBinaryImageId.Value.ToString() : "NULL")} for ReportItemImageID {aReportItemImageId} found. ");
                        return false;
                    }
                }
            }
            catch (Exception lException)
            {
                // Any exception during lookup or reload is reported as a fetch error.
                aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshInvolvedFromContext", $"Error while fetching and refreshing ReportItemImageID {aReportItemImageId}. ", lException);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Merges aReportItemImages into the report item's image collection and saves them in one
        /// transaction. Images with an ID of zero or less are treated as new and added. Images with
        /// a positive ID already in the collection have selected fields copied onto the tracked
        /// instance. When aUseMessageProgress is true, MessageProgress.Step marks each stage and
        /// MessageProgress.Hide runs on the failure and exit paths. aHandleImageLayout decides
        /// whether each incoming image's layout setting is recomputed.
        /// </summary>
        public static Boolean SaveReportItemImages(CurrentUserEnvironment aEnvironment, Int32 aReportItemId, List<ReportItemImage> aReportItemImages, Boolean aHandleImageLayout, Entities aContext, Boolean aUseMessageProgress, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            ReportItem lReportItem;
            // The item is loaded twice. The refresh helper fails fast with its own status, and
            // LoadReportItemCodeComplete then replaces lReportItem with its result. Both early
            // returns hide the progress display themselves because the finally block below is not
            // yet in effect.
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus)) { if (aUseMessageProgress) { MessageProgress.Hide(); } return false; }
            if (!XControllerDataLoad.LoadReportItemCodeComplete(aEnvironment, aReportItemId, aContext, true, out lReportItem)) { if (aUseMessageProgress) { MessageProgress.Hide(); } return false; }
            if (aUseMessageProgress) { MessageProgress.Step(); }

            // Report, ReportCollection and ReportCollectionSetting are loaded explicitly because
            // the layout fallback below reads
            // ReportCollectionSetting.DefaultReportItemImagesPerRow. These loads run outside the
            // transaction and outside any try, so an exception here propagates to the caller.
            aContext.Entry(lReportItem).Reference(s => s.Report).Load();
            if (aUseMessageProgress) { MessageProgress.Step(); }

            aContext.Entry(lReportItem.Report).Reference(s => s.ReportCollection).Load();
            if (aUseMessageProgress) { MessageProgress.Step(); }

            aContext.Entry(lReportItem.Report.ReportCollection).Reference(s => s.ReportCollectionSetting).Load();
            if (aUseMessageProgress) { MessageProgress.Step(); }

            // The stored images are needed for the width propagation, the sort numbers, the layout
            // lookup and the merge below.
            aContext.Entry(lReportItem).Collection(s => s.ReportItemImages).Load();
            if (aUseMessageProgress) { MessageProgress.Step(); }

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    if (aUseMessageProgress) { MessageProgress.Step(); }
                    List<ReportItemLog> lReportItemLogs = new List<ReportItemLog>();

                    try
                    {
                        // Only saved images, with an ID above zero, can act as reference or
                        // receive the width, so new images keep their own ImageStandardWidth. The
                        // first match in aReportItemImages wins: with several edited images in a
                        // group, only the first one's width spreads.
                        ReportItemImage lReferenceImage = aReportItemImages.FirstOrDefault(s => !s.IsDeleted && s.ReportItemImageID > 0 && s.ImagePositionIsHeaderOrBeforeText); //Wenn sich das Standardformat beim bearbeiteten Bild verändert hat, muss dieses bei allen anderen Bildern ebenfalls angepasst werden.
                        if (lReferenceImage != null)
                        {
                            lReportItem.ReportItemImages.Where(s => s.ImagePositionIsHeaderOrBeforeText && s.ReportItemImageID > 0 && !s.IsDeleted && s.ImageType == ReportImageType.ReportItem).ToList().ForEach(s => s.ImageStandardWidth = lReferenceImage.ImageStandardWidth);
                        }
                        if (aUseMessageProgress) { MessageProgress.Step(); }
                        // The same rule again, applied independently to the group that is not in
                        // the header or before the text.
                        lReferenceImage = aReportItemImages.FirstOrDefault(s => !s.IsDeleted && s.ReportItemImageID > 0 && !s.ImagePositionIsHeaderOrBeforeText); //Wenn sich das Standardformat beim bearbeiteten Bild verändert hat, muss dieses bei allen anderen Bildern ebenfalls angepasst werden.
                        if (lReferenceImage != null)
                        {
                            lReportItem.ReportItemImages.Where(s => !s.ImagePositionIsHeaderOrBeforeText && s.ReportItemImageID > 0 && !s.IsDeleted && s.ImageType == ReportImageType.ReportItem).ToList().ForEach(s => s.ImageStandardWidth = lReferenceImage.ImageStandardWidth);
                        }
                        if (aUseMessageProgress) { MessageProgress.Step(); }

                        foreach (ReportItemImage lReportItemImage in aReportItemImages)
                        {
                            lReportItemImage.LastModifiedByID = aEnvironment.CurrentUserId;
                            lReportItemImage.LastModifiedDate = DateTime.Now;

                            // New images get creator fields and a Create log entry whose new value
                            // is the formatted image name.
                            if (lReportItemImage.ReportItemImageID <= 0)
                            {
                                lReportItemImage.CreatedByID = aEnvironment.CurrentUserId;
                                lReportItemImage.CreationDate = DateTime.Now;
                                lReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportImage, LogMethod.Create, LogType.ReportImageAdded,
                                                                          string.Empty, lReportItemImage.ImageNameFormatted, lReportItem.ReportID, lReportItem.Report != null ? lReportItem.Report.ReportCode : null, aContext));

                                // A zero sorting number is replaced by one past the highest
                                // ReportItem-type image in the collection. For example, existing
                                // numbers 1, 2 and 5 give 6. New images are added to the
                                // collection later in this loop, so if that image is also of
                                // ReportItem type, a second new one in the same batch gets 7. With
                                // no ReportItem-type image in the collection the number stays 0.
                                if (lReportItemImage.SortingNumber == 0)
                                {
                                    if (lReportItem.ReportItemImages.Any(s => s.ImageType == ReportImageType.ReportItem))
                                    {
                                        Int32 lMaxSortimgNumber = lReportItem.ReportItemImages.Where(s => s.ImageType == ReportImageType.ReportItem).Max(s => s.SortingNumber) + 1;
                                        lReportItemImage.SortingNumber = lMaxSortimgNumber;
                                    }
                                }
                            }
                            if (aUseMessageProgress) { MessageProgress.Step(); }

                            // The layout follows the first saved, non-deleted ReportItem image in
                            // the same position group, so a group keeps one layout. A group with
                            // no such image falls back to the collection's default images per row.
                            // New images from this batch never count here because their ID is not
                            // yet positive.
                            if (aHandleImageLayout)
                            {
                                ImageLayoutSetting lImageLayoutSetting = ImageLayoutSetting.MultiImagePerRow_2;
                                if (lReportItem.ReportItemImages.Any(s => !s.IsDeleted && s.ImageType == ReportImageType.ReportItem && s.ReportItemImageID > 0 && s.ImagePositionIsHeaderOrBeforeText == lReportItemImage.ImagePositionIsHeaderOrBeforeText))
                                {
                                    lImageLayoutSetting = lReportItem.ReportItemImages.First(s => !s.IsDeleted && s.ImageType == ReportImageType.ReportItem && s.ReportItemImageID > 0 && s.ImagePositionIsHeaderOrBeforeText == lReportItemImage.ImagePositionIsHeaderOrBeforeText).ImageLayoutSetting;
                                }
                                else
                                {
                                    lImageLayoutSetting = lReportItem.Report.ReportCollection.ReportCollectionSetting.DefaultReportItemImagesPerRow;
                                }
                                lReportItemImage.ImageLayoutSetting = lImageLayoutSetting;
                            }
                            if (aUseMessageProgress) { MessageProgress.Step(); }

                            // An existing image is updated through the instance the collection
                            // already holds, so the context keeps one object per key.
                            if (lReportItemImage.ReportItemImageID > 0 && lReportItem.ReportItemImages.Any(s => s.ReportItemImageID == lReportItemImage.ReportItemImageID))
                            {
                                ReportItemImage lCurrentReportItemImage = lReportItem.ReportItemImages.FirstOrDefault(s => s.ReportItemImageID == lReportItemImage.ReportItemImageID);
                                // The binary fields copied below need the tracked BinaryImage, so
                                // it is loaded on demand. The incoming image must carry a
                                // BinaryImage too, otherwise the copy throws and the whole save
                                // rolls back.
                                if (lCurrentReportItemImage.BinaryImage == null)
                                {
                                    aContext.Entry(lCurrentReportItemImage).Reference(s => s.BinaryImage).Load();
                                }
                                // Only the fields listed here are transferred. Others on the
                                // incoming object, such as IsDeleted, ImageType or
                                // ImageStandardWidth, are not copied onto the tracked image.
                                lCurrentReportItemImage.LastModifiedBy = lReportItemImage.LastModifiedBy;
                                lCurrentReportItemImage.LastModifiedDate = lReportItemImage.LastModifiedDate;
                                lCurrentReportItemImage.ImageLayoutSetting = lReportItemImage.ImageLayoutSetting;
                                lCurrentReportItemImage.ImageNameCustomized = lReportItemImage.ImageNameCustomized;
                                lCurrentReportItemImage.ImagePositionIsHeaderOrBeforeText = lReportItemImage.ImagePositionIsHeaderOrBeforeText;
                                lCurrentReportItemImage.SortingNumber = lReportItemImage.SortingNumber;

                                lCurrentReportItemImage.BinaryImage.LastModifiedBy = lReportItemImage.BinaryImage.LastModifiedBy;
                                lCurrentReportItemImage.BinaryImage.LastModifiedDate = lReportItemImage.BinaryImage.LastModifiedDate;
                                lCurrentReportItemImage.BinaryImage.OriginalImage = lReportItemImage.BinaryImage.OriginalImage;
                                lCurrentReportItemImage.BinaryImage.ModifiedImage = lReportItemImage.BinaryImage.ModifiedImage;
                                lCurrentReportItemImage.BinaryImage.ThumbnailImage = lReportItemImage.BinaryImage.ThumbnailImage;
                                lCurrentReportItemImage.BinaryImage.ImageState = lReportItemImage.BinaryImage.ImageState;
                            }
                            else
                            {
                                // Reached for new images and for positive IDs that are not in this
                                // report item's collection. Both are added to the collection and
                                // saved with the item.
                                lReportItem.ReportItemImages.Add(lReportItemImage);
                            }
                            if (aUseMessageProgress) { MessageProgress.Step(); }
                        }

                        // Runs once after the merge, so codes are generated from the complete
                        // collection, including the images just added.
                        ReportItemStaticMethods.GenerateImageCodes(lReportItem, lReportItem.ReportItemImages);
                        if (aUseMessageProgress) { MessageProgress.Step(); }

                        // The queued Create logs, one per new image, are handed over before
                        // SaveChanges. The out status is not checked here.
                        AddReportItemLogsToRoot(aEnvironment, lReportItem, lReportItemLogs, aContext, out aStatus);
                        if (aUseMessageProgress) { MessageProgress.Step(); }

                        lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                        lReportItem.LastModifiedDate = DateTime.Now;
                        if (aUseMessageProgress) { MessageProgress.Step(); }

                        Boolean lChangesWereMade;
                        // Evaluated after all merges and stamps. A false return rolls back with
                        // Error_CheckForChangesWereMade_ToPhenix, and the finally block still
                        // hides the progress display.
                        if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out lChangesWereMade, out aStatus))
                        {
                            RollbackTransactions(lTransaction);
                            aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages", $"Error while checking for Changes for {lReportItem.ReportAndReportItemCode}.", null);
                            return false;
                        }
                        lReportItem.ChangesWereMade = lChangesWereMade;
                        if (aUseMessageProgress) { MessageProgress.Step(); }
                    }
                    catch (Exception lException)
                    {
                        // Any exception while preparing the changes rolls back before anything has
                        // been saved.
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), $"Error preparing ReportItem with Id: {lReportItem.ReportItemID}. ", lException);
                        return false;
                    }

                    try
                    {
                        // Saves the merged images, binaries, logs and report item together.
                        aContext.SaveChanges();
                        if (aUseMessageProgress) { MessageProgress.Step(); }
                    }
                    catch (Exception lException)
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), $"Could not save ReportItem {lReportItem.ReportAndReportItemCode} and add new ReportItemImages ", lException);
                        return false;
                    }

                    try
                    {
                        // Written after SaveChanges, so the joined list shows the IDs as they
                        // stand after the save. A failure only sets Error_SavingWorkLog_ToPhenix,
                        // and the commit still runs.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportItem, WorkLogMethod.Edit, $"Adding new ReportItemImages: {string.Join(", ", aReportItemImages.Select(s => s.ReportItemImageID).ToArray())}", lReportItem.ReportItemID);
                    }
                    catch (Exception lException)
                    {
                        aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lException);
                    }
                    if (aUseMessageProgress) { MessageProgress.Step(); }

                    try
                    {
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");
                        // A failed commit sets its own status and attempts a rollback before
                        // returning false.
                        aContext.CommitAndDispose(lTransaction);
                        aEnvironment.Log(ErrorLogLevel.Trace, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");
                    }
                    catch (Exception lException)
                    {
                        aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItemImages Transaction to GartetixX.", lException);
                        RollbackTransactions(lTransaction);
                        return false;
                    }
                    if (aUseMessageProgress) { MessageProgress.Step(); }
                }
                catch (Exception lException)
                {
                    // Catches exceptions raised outside the inner try blocks, such as those from
                    // progress updates, and reports them as unspecified errors.
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveNewReportItemImages for: " + lReportItem.ReportItemID.ToString(), "Error in Method.", lException);
                    RollbackTransactions(lTransaction);
                    return false;
                }
                finally
                {
                    // Runs on every exit from the transaction block, including the early returns
                    // inside it, so those paths don't hide the progress display themselves.
                    if (aUseMessageProgress) { MessageProgress.Hide(); }
                }
            }
            // Reached only after a successful commit, and it replaces any work-log error status
            // set above.
            aStatus = Status_ReportItemSaving.Successfull;

            return true;
        }
        #endregion
    }
}
