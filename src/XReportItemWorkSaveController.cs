/*
 * Saves changes to the images of a report item and reloads report item documents, always through
 * one Entity Framework context that the caller passes in. Moving an image to the other position
 * builds a new row that reuses the same binary image and saves it through SaveReportItemImages. It
 * then marks the original deleted through SaveReportItemImageSetDeleted. The name/description save
 * and the deletion save share one pattern: load and refresh the report item, open a transaction,
 * apply values to refreshed entities, recompute ChangesWereMade, call SaveChanges, append work-log
 * entries, then commit, rolling back when a step before the commit fails. Layout changes are
 * written to the tracked image rows and stored with a plain SaveChanges, without an explicit
 * transaction. Each method returns a bool and reports details through a Status_ReportItemSaving
 * out value.
 */
using Newtonsoft.Json.Linq;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region ReportItemImages

        /// <summary>
        /// Moves one image between the header/before-text position and the other position by
        /// inserting a new image row at the target position and then marking the given one deleted.
        /// The report item loaded by LoadAndRefreshReportItemFromContext is used here only to find
        /// the report for the default layout. Failing steps return false with their status, but a
        /// missing binary image throws instead.
        /// </summary>
        public static bool SwitchReportItemImagePosition(CurrentUserEnvironment aEnvironment, int aReportItemId, ReportItemImage aReportItemImage, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            ReportItem lReportItem;
            aStatus = Status_ReportItemSaving.NoErrors;
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus))
            {
                return false;
            }

            ReportItemImage lImageToSwitch = new ReportItemImage();
            // The target position is the inverse of the original's, so true becomes false and
            // false becomes true; every lookup below uses this target position.
            lImageToSwitch.ImagePositionIsHeaderOrBeforeText = !aReportItemImage.ImagePositionIsHeaderOrBeforeText;

            //Neues Sortierungsindex nachdem der Position geändert wird
            int lNewSortingNumber = aContext.ReportItemImages.Where(s => s.ReportItemID == aReportItemId && s.ImagePositionIsHeaderOrBeforeText == lImageToSwitch.ImagePositionIsHeaderOrBeforeText && !s.IsDeleted).Count() + 1;
            // The count covers only non-deleted images of this report item that are already at the
            // target position, so with three such images the new row gets sorting number 4 and
            // lands at the end, and an empty target position gives 1.
            lImageToSwitch.SortingNumber = lNewSortingNumber;

            // Name, description and file path carry over unchanged from the original image.
            lImageToSwitch.ImageNameCustomized = aReportItemImage.ImageNameCustomized;
            lImageToSwitch.ImageDescription = aReportItemImage.ImageDescription;
            lImageToSwitch.ImageFullPath = aReportItemImage.ImageFullPath;

            // The layout is taken from whichever non-deleted image at the target position the
            // query returns first, so the moved image matches the images it joins.
            ReportItemImage lExistingRegularImage = aContext.ReportItemImages.FirstOrDefault(s => s.ReportItemID == aReportItemId && s.ImagePositionIsHeaderOrBeforeText == lImageToSwitch.ImagePositionIsHeaderOrBeforeText && !s.IsDeleted);
            if (lExistingRegularImage != null)
            {
                lImageToSwitch.ImageLayoutSetting = lExistingRegularImage.ImageLayoutSetting;
            }
            else
            {
                // With no image at the target position, MultiImagePerRow_2 is the fallback unless
                // the report's collection setting can be found, in which case its
                // DefaultReportItemImagesPerRow is used.
                lImageToSwitch.ImageLayoutSetting = ImageLayoutSetting.MultiImagePerRow_2;

                if (lReportItem != null)
                {
                    Report lReport = aContext.Reports.FirstOrDefault(s => s.ReportID == lReportItem.ReportID);
                    if (lReport != null)
                    {
                        // The collection setting is matched by comparing its
                        // ReportCollectionSettingID with the report's ReportCollectionID; a null
                        // result at any of these lookups keeps the fallback layout.
                        ReportCollectionSetting lReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == lReport.ReportCollectionID);
                        if(lReportCollectionSetting != null)
                        {
                            lImageToSwitch.ImageLayoutSetting = lReportCollectionSetting.DefaultReportItemImagesPerRow;
                        }
                    }
                }
            }

            // The binary data is reused, not duplicated: the loaded navigation property is used
            // when present, otherwise the BinaryImage is fetched by BinaryImageID.
            BinaryImage lExistingBinaryImage = aReportItemImage.BinaryImage;
            if (lExistingBinaryImage == null)
            {
                if (aReportItemImage.BinaryImageID.HasValue)
                {
                    lExistingBinaryImage = aContext.BinaryImages.FirstOrDefault(s => s.BinaryImageID == aReportItemImage.BinaryImageID);
                }
            }
            if (lExistingBinaryImage == null)
            {
                // This exception is not caught in this method, so it reaches the caller instead of
                // producing a false result with a status.
                throw new Exception(string.Format("BinaryImage not found. ReportItemImageId: {0} BinaryImageID: {1}", aReportItemImage.ReportItemImageID, aReportItemImage.BinaryImageID.HasValue ? aReportItemImage.BinaryImageID.Value.ToString() : "NULL"));
            }

            lImageToSwitch.BinaryImage = lExistingBinaryImage;
            // Creator and creation date are written onto the same BinaryImage object the original
            // image points to, not onto a separate instance.
            lImageToSwitch.BinaryImage.CreatedByID = aEnvironment.CurrentUserId;
            lImageToSwitch.BinaryImage.CreationDate = DateTime.Now;

            List<ReportItemImage> lToSaveList = new List<ReportItemImage>() { lImageToSwitch };
            // The two false arguments are passed as they stand; if this save fails, the method
            // returns before any deletion is attempted and the original image is left untouched.
            if (!SaveReportItemImages(aEnvironment, aReportItemId, lToSaveList, false, aContext, false, out aStatus))
            {
                return false;
            }

            // erst nach dem Speichern an der neuen Position löschen: das Löschen räumt unbenutzte Binärdaten sofort auf
            List<ReportItemImage> lToBeRomovedReportItemImages = new List<ReportItemImage>() { aReportItemImage };
            // The original's own position flag is passed with it; a failure here returns false
            // even though the save of the new row has already reported success.
            if (!SaveReportItemImageSetDeleted(aEnvironment, aReportItemId, aReportItemImage.ImagePositionIsHeaderOrBeforeText, lToBeRomovedReportItemImages, aContext, out aStatus))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets ImageLayoutSetting on a report item's images: only those at the given position when
        /// aPositionHeaderOrBeforeText has a value, or all of them when it is null. Neither query
        /// filters on IsDeleted, so deleted rows are updated as well. Any exception is logged and
        /// turned into false with Error_Unspecified_ToPhenix.
        /// </summary>
        public static bool SwitchReportItemImageLayoutSetting(CurrentUserEnvironment aEnvironment, int aReportItemId, bool? aPositionHeaderOrBeforeText, ImageLayoutSetting aLayoutSetting, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;

            try
            {
                List<ReportItemImage> lNeededImages = null;
                if (aPositionHeaderOrBeforeText != null)
                {
                    // Comparing the bool column with the nullable parameter matches only the
                    // requested position, because this branch runs only when the parameter has a
                    // value.
                    lNeededImages = aContext.ReportItemImages.Where(s => s.ReportItemID == aReportItemId && s.ImagePositionIsHeaderOrBeforeText == aPositionHeaderOrBeforeText).ToList();
                }
                else
                {
                    lNeededImages = aContext.ReportItemImages.Where(s => s.ReportItemID == aReportItemId).ToList();
                }

                if (lNeededImages != null)
                {
                    // Only images whose layout actually differs are changed and stamped. After the
                    // loop this holds the previous layout of the last changed image; if it is
                    // still null, nothing changed and no log entries are written.
                    ImageLayoutSetting? lOldFirstsetting = null;
                    foreach (ReportItemImage lImage in lNeededImages)
                    {
                        if (lImage.ImageLayoutSetting != aLayoutSetting)
                        {
                            lOldFirstsetting = lImage.ImageLayoutSetting;
                            lImage.ImageLayoutSetting = aLayoutSetting;
                            lImage.LastModifiedByID = aEnvironment.CurrentUserId;
                            lImage.LastModifiedDate = DateTime.Now;
                        }
                    }
                    if (lOldFirstsetting != null)
                    {
                        //Logging für DB-Root
                        ReportItem lReportItem = aContext.ReportItems.Include(s => s.Report).FirstOrDefault(s => s.ReportItemID == aReportItemId);
                        // The work-log entry records the new layout and the position, writing
                        // 'All' when the position is null; the report item above is loaded with
                        // its Report because the entries below read ReportID and
                        // Report.ReportCode.
                        WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.ReportFact, WorkLogMethod.Edit, string.Format("Setting ImageLayout to {0} for Images at position: {1}", aLayoutSetting, aPositionHeaderOrBeforeText == null ? "All" : aPositionHeaderOrBeforeText.Value.ToString()), aReportItemId);

                        #region xLogging

                        List<ReportItemLog> lLogging = new List<ReportItemLog>();
                        // A null position covers both groups, so both branches run and two entries
                        // are written with the same old value; true writes only the header entry
                        // and false only the content-before entry.
                        if(aPositionHeaderOrBeforeText == null || aPositionHeaderOrBeforeText == true)
                        {
                            lLogging.Add(
                                new ReportItemLog(
                                    aEnvironment,
                                    LogModule.ReportFact,
                                    LogMethod.Edit,
                                    LogType.ImageLayoutSettingOfHeaderImagesChanged,
                                    lOldFirstsetting.ToString(),
                                    aLayoutSetting.ToString(),
                                    lReportItem.ReportID,
                                    lReportItem.Report.ReportCode
                                ));
                        }
                        if (aPositionHeaderOrBeforeText == null || aPositionHeaderOrBeforeText == false)
                        {
                            lLogging.Add(
                                new ReportItemLog(
                                    aEnvironment,
                                    LogModule.ReportFact,
                                    LogMethod.Edit,
                                    LogType.ImageLayoutSettingOfContentBeforeImagesChanged,
                                    lOldFirstsetting.ToString(),
                                    aLayoutSetting.ToString(),
                                    lReportItem.ReportID,
                                    lReportItem.Report.ReportCode
                                ));
                        }

                        // The status this call reports lands in aStatus and is not checked here,
                        // so if the save below succeeds, that value is what the caller receives.
                        AddReportItemLogsToRoot(aEnvironment, lReportItem, lLogging, aContext, out aStatus);
                        #endregion
                    }
                }
                try
                {
                    // Nothing above saves, so this single call stores the layout changes, audit
                    // fields and any log entries added to the context together.
                    aContext.SaveChanges();
                }
                catch (Exception)
                {
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SwitchReportItemImageLayoutSetting for: " + aReportItemId.ToString(), "Could not save Changes.");
                    // Rethrowing hands the exception to the outer catch, which logs it again with
                    // the exception attached and returns false.
                    throw;
                }
            }
            catch (Exception ex)
            {
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SwitchReportItemImageLayoutSetting for: " + aReportItemId.ToString(), "Could not change ImageLayout for images.", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the customized names of the images and the texts (description) for the images
        /// </summary>
        public static bool SaveReportItemImageCustomizedNameAndDescription(CurrentUserEnvironment aEnvironment, int aReportItemId, List<ReportItemImage> aReportItemImages, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            ReportItem lReportItem;
            // Only ImageNameCustomized and ImageDescription are taken from the passed images;
            // every other value comes from the refreshed entities. The work runs in one database
            // transaction, and the failure paths that follow call RollbackTransactions and return
            // false with their own status.
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus))
            {
                return false;
            }

            // The transaction is opened on the same context that SaveChanges and the work-log
            // commit receive, and it is committed only at the very end.
            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    ReportItemImage lRefreshedReportItemImage = null;
                    //Save ReportItemImages
                    foreach (ReportItemImage lReportItemImage in aReportItemImages)
                    {
                        //Save the current customized name - could be overwritten from the context
                        string lCurrentCustomizedName = lReportItemImage.ImageNameCustomized;
                        string lCurrentDescription = lReportItemImage.ImageDescription;

                        // Refreshing reloads the entity from the context, which is why the
                        // incoming name and description are copied into locals first. A failed
                        // refresh returns false at once, leaving the using block without calling
                        // RollbackTransactions or committing.
                        if (!RefreshReportItemImageFromContext(aEnvironment, lReportItemImage.ReportItemImageID, aContext, out lRefreshedReportItemImage, out aStatus, false))
                        {
                            return false;
                        }
                        lRefreshedReportItemImage.ImageNameCustomized = lCurrentCustomizedName;
                        lRefreshedReportItemImage.ImageDescription = lCurrentDescription;
                        lRefreshedReportItemImage.LastModifiedByID = aEnvironment.CurrentUserId;
                        lRefreshedReportItemImage.LastModifiedDate = DateTime.Now;
                    }

                    //Save ReportItem
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;

                    //Set ChangesWereMade
                    bool lWereChanges = false;
                    // ChangesWereMade is recomputed after the new values and modification stamps
                    // are applied to the tracked entities.
                    if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out lWereChanges, out aStatus))
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName", string.Format("Error while checking for Changes for {0}.", lReportItem.ReportAndReportItemCode));
                        return false;
                    }
                    lReportItem.ChangesWereMade = lWereChanges;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), string.Format("Error preparing ReportItem with Id: {0}. ", lReportItem.ReportItemID), ex);
                    return false;
                }

                try
                {
                    // Saved inside the open transaction; the rows are committed only when
                    // CommitAndDispose succeeds further down.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), string.Format("Could not save ReportItem {0} with ReportItemImages. ", lReportItem.ReportAndReportItemCode), ex);
                    return false;
                }

                //'Union' all the customized names
                string lCustomizedNames = string.Empty; 
                try
                {
                    //First replace the default entry
                    string[] lAllCustomizedNamesWithEmptyValues = aContext.ReportItemImages.Where(s => s.ReportItemID == aReportItemId).Select(s => s.ImageNameCustomized).ToArray();
                    for(int i = 0; i < lAllCustomizedNamesWithEmptyValues.Length; i++)
                    {
                        // The localized placeholder text for an unnamed image is blanked, so such
                        // an image contributes an empty slot to the joined text.
                        if (lAllCustomizedNamesWithEmptyValues[i] == ProLocalization.resMan.GetString("NoImageNameSelected"))
                        {
                            lAllCustomizedNamesWithEmptyValues[i] = string.Empty;
                        }
                    }

                    if (lAllCustomizedNamesWithEmptyValues.Any(s => !string.IsNullOrWhiteSpace(s) || s != ProLocalization.resMan.GetString("NoImageNameSelected")))
                    {
                        // Names are joined in the order the query returns them; for example
                        // 'Front', the placeholder and 'Back' become 'Front ||  || Back'.
                        lCustomizedNames = string.Join(" || ", lAllCustomizedNamesWithEmptyValues);
                    }
                }
                catch(Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_MergingCustomizedNames_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), string.Format("Could merge CustomizedNames for ReportItemImages for ReportItemId: {0}.", lReportItem.ReportItemID), ex);
                    return false;
                }

                #region xLogging - xxPopulation

                try
                {
                    // These entries use the names from the passed images. A failure here only sets
                    // Error_SavingWorkLog_ToPhenix and logs, and the commit still runs.
                    foreach (ReportItemImage lChangedImage in aReportItemImages)
                    {
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, string.Format("Editing ReportItemImage {0}: New CustomizedName: {1}", lChangedImage.ReportItemImageID, lChangedImage.ImageNameCustomized), lReportItem.ReportItemID);
                    }
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception lEx)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lEx);
                }

                #endregion

                try
                {
                    #region WorkLog

                    aEnvironment.Log(ErrorLogLevel.TraceAllX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");

                    // A failing commit is logged, rolled back and reported as
                    // Error_CommittingTransaction_ToPhenix.
                    aContext.CommitAndDispose(lTransaction);

                    aEnvironment.Log(ErrorLogLevel.TraceAllX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");

                    #endregion
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageCustomizedName for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItemImages Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // Reached only after a successful commit; this replaces any work-log error status set
            // above.
            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        /// <summary>
        /// Marks the given images of a report item as deleted in one transaction, adding one
        /// ReportItemLog entry and one work-log entry per image, then commits and calls
        /// XControllerDelete.DeleteEntity. An image whose binary is missing is still marked
        /// deleted, while any other refresh failure ends the method with false. The
        /// aIsBeforeContent argument is not read in this body.
        /// </summary>
        public static bool SaveReportItemImageSetDeleted(CurrentUserEnvironment aEnvironment, int aReportItemId, bool aIsBeforeContent, List<ReportItemImage> aReportItemImages, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.NoErrors;
            ReportItem lReportItem;
            if (!LoadAndRefreshReportItemFromContext(aEnvironment, aReportItemId, aContext, out lReportItem, out aStatus))
            {
                return false;
            }

            using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
            {
                ReportItemImage lRefreshedReportItemImage = null;
                try
                {
                    List<ReportItemLog> lLoggingEntries = new List<ReportItemLog>();

                    //Save ReportItemImages
                    foreach (ReportItemImage lReportItemImage in aReportItemImages)
                    {
                        // The final true argument is passed here, where the name/description save
                        // passes false. Error_BinaryNotFound_ToPhenix is tolerated so the row can
                        // still be flagged when its binary data is gone; the loop then carries on
                        // with the refreshed image.
                        if (!RefreshReportItemImageFromContext(aEnvironment, lReportItemImage.ReportItemImageID, aContext, out lRefreshedReportItemImage, out aStatus, true))
                        {
                            if (aStatus != Status_ReportItemSaving.Error_BinaryNotFound_ToPhenix)
                            {
                                return false;
                            }
                        }

                        // The row is flagged rather than removed; the current user and time go
                        // into the modification fields and the deletion fields alike.
                        lRefreshedReportItemImage.IsDeleted = true;
                        lRefreshedReportItemImage.LastModifiedByID = aEnvironment.CurrentUserId;
                        lRefreshedReportItemImage.LastModifiedDate = DateTime.Now;
                        lRefreshedReportItemImage.DeletedByID = aEnvironment.CurrentUserId;//added 27.06.2022
                        lRefreshedReportItemImage.DeletionDate = DateTime.Now;//added 27.06.2022

                        //Adding some values that are not exsiting befor
                        lRefreshedReportItemImage.CreatedByID = aEnvironment.CurrentUserId;
                        lRefreshedReportItemImage.CreationDate = DateTime.Now;

                        // Each removed image gets its own entry, with its formatted name as the
                        // old value and an empty new value; the report code is null when the
                        // report item's Report is null.
                        lLoggingEntries.Add(
                            new ReportItemLog(
                                aEnvironment, 
                                LogModule.ReportFact,
                                LogMethod.Delete,
                                LogType.ImageOfReportItemRemoved,
                                lRefreshedReportItemImage.ImageNameFormatted,
                                string.Empty,
                                lReportItem.ReportID,
                                lReportItem.Report != null ? lReportItem.Report.ReportCode : null,
                                aContext
                            ));
                    }

                    //Save ReportItem
                    lReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportItem.LastModifiedDate = DateTime.Now;
                    // The collected entries are attached to the report item before ChangesWereMade
                    // is computed; the status this call sets is overwritten by the check that
                    // follows.
                    AddReportItemLogsToRoot(aEnvironment, lReportItem, lLoggingEntries, aContext, out aStatus);

                    //Set ChangesWereMade
                    bool lWereChanges = false;
                    if (!CheckForChangesWereMade(aEnvironment, lReportItem, aContext, out lWereChanges, out aStatus))
                    {
                        RollbackTransactions(lTransaction);
                        aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
                        aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageSetDeleted", string.Format("Error while checking for Changes for {0}.", lReportItem.ReportAndReportItemCode));
                        return false;
                    }
                    lReportItem.ChangesWereMade = lWereChanges;
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), string.Format("Error preparing ReportItem with Id: {0} for ReportItemImages for deletion. ", lReportItem.ReportItemID), ex);
                    return false;
                }

                try
                {
                    // Stores the deletion flags, stamps and log entries inside the open
                    // transaction.
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    RollbackTransactions(lTransaction);
                    aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), string.Format("Could not save ReportItem {0} and delete ReportItemImages. ", lReportItem.ReportAndReportItemCode), ex);
                    return false;
                }

                //Logging xxPopulation
                #region xLogging - xxPopulation

                try
                {
                    foreach (ReportItemImage lChangedImage in aReportItemImages)
                    {
                        // A work-log failure here is only logged: the commit below still runs, and
                        // the final status becomes Successfull.
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, string.Format("Deleting ReportItemImage {0}.", lChangedImage.ReportItemImageID), lReportItem.ReportItemID);
                    }
                    WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                }
                catch (Exception lEx)
                {
                    aStatus = Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItem-WorkLog.", lEx);
                }

                #endregion

                try
                {

                    #region 'Debug' Logging

                    aEnvironment.Log(ErrorLogLevel.TraceAllX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), "Committing to GartetixX.");

                    // Only after this commit are the deletion flags final; a failure rolls back
                    // and returns Error_CommittingTransaction_ToPhenix.
                    aContext.CommitAndDispose(lTransaction);

                    aEnvironment.Log(ErrorLogLevel.TraceAllX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), "Committed to GartetixX");

                    #endregion
                }
                catch (Exception ex)
                {
                    aStatus = Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix;
                    aEnvironment.Log(ErrorLogLevel.ErrorDebugX, "XControllerSave.SaveReportItemImageSetDeleted for: " + lReportItem.ReportItemID.ToString(), "Error while commit ReportItemImages Transaction to GartetixX.", ex);
                    RollbackTransactions(lTransaction);
                    return false;
                }
            }

            // Called only after the transaction has been committed and disposed, so the deletion
            // flags are already stored when it runs; null and the three flags are passed as they
            // stand.
            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);

            aStatus = Status_ReportItemSaving.Successfull;
            return true;
        }

        #endregion

        #region ReportItemDocument

        /// <summary>
        /// Returns the report item document for an ID, preferring the instance the context already
        /// tracks over a new query. A tracked instance is reloaded, which discards any unsaved
        /// edits on it, and its binary is replaced by a tracked BinaryDocument with the same ID
        /// when one exists. An untracked document is queried with its BinaryDocument included.
        /// Returns false when no document exists or on any exception, but a missing binary only
        /// sets Error_BinaryNotFound_ToPhenix and still returns true.
        /// </summary>
        public static bool RefreshReportItemDocumentFromContext(CurrentUserEnvironment aEnvironment, int aReportItemDocumentId, Entities aContext, out ReportItemDocument aReportItemDocument, out Status_ReportItemSaving aStatus)
        {
            //This will be returned as out-parameter, otherwise will the savechanged-method try to 'override' the entity in the context
            aStatus = Status_ReportItemSaving.NoErrors;
            aReportItemDocument = null;
            int? lBinaryDocumentId = null;

            try
            {
                //Using the current entity in the context
                if (aContext.ChangeTracker.Entries<ReportItemDocument>().Any(s => s.Entity.ReportItemDocumentID == aReportItemDocumentId))
                {
                    aReportItemDocument = aContext.ChangeTracker.Entries<ReportItemDocument>().FirstOrDefault(s => s.Entity.ReportItemDocumentID == aReportItemDocumentId).Entity;
                }
                //Creating a new instance of the ReportItemDocument if none exsits in the context.
                //This will happen if a ReportItemDocument is not changed (no properties were updated)
                if (aReportItemDocument == null)
                {
                    // In the untracked case the binary comes with the same query; an unknown ID
                    // gives null, which the check further down reports as
                    // Error_DocumentNotFound_ToPhenix.
                    aReportItemDocument = aContext.ReportItemDocuments.Include(s => s.BinaryDocument).FirstOrDefault(s => s.ReportItemDocumentID == aReportItemDocumentId);
                }
                //Otherwise reload everything and store binary-id for later use
                else
                {
                    //ReportItemDocument
                    aContext.Entry(aReportItemDocument).Reload();

                    //BinaryDocument
                    lBinaryDocumentId = aReportItemDocument.BinaryDocumentID;
                    // The binary is swapped and reloaded only when the context tracks a
                    // BinaryDocument with that ID; otherwise whatever the reloaded document
                    // already references is kept.
                    if (lBinaryDocumentId.HasValue && aContext.ChangeTracker.Entries<BinaryDocument>().FirstOrDefault(s => s.Entity != null && s.Entity.BinaryDocumentID == lBinaryDocumentId) != null)
                    {
                        aReportItemDocument.BinaryDocument = aContext.ChangeTracker.Entries<BinaryDocument>().FirstOrDefault(s => s.Entity != null && s.Entity.BinaryDocumentID == lBinaryDocumentId).Entity;
                        if (aReportItemDocument.BinaryDocument == null)
                        {
                            aReportItemDocument.BinaryDocument = aContext.BinaryDocuments.FirstOrDefault(s => s.BinaryDocumentID == lBinaryDocumentId);
                        }
                        else
                        {
                            aContext.Entry(aReportItemDocument.BinaryDocument).Reload();
                        }
                    }
                }

                if (aReportItemDocument == null)
                {
                    aStatus = Status_ReportItemSaving.Error_DocumentNotFound_ToPhenix;
                    aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ErrorDebugX, "XControllerSave.RefreshReportItemDocumentFromContext", string.Format("No item with ReportItemDocumentID {0} found. ", aReportItemDocumentId));
                    return false;
                }

                // A document that has a binary ID but no loaded binary is logged and flagged, yet
                // the method goes on to return true, so callers need to check aStatus as well as
                // the result.
                if (aReportItemDocument.BinaryDocumentID.HasValue && aReportItemDocument.BinaryDocument == null)
                {
                    aStatus = Status_ReportItemSaving.Error_BinaryNotFound_ToPhenix;
                    aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ErrorDebugX, "XControllerSave.RefreshReportItemDocumentFromContext", string.Format("No BinaryDocument with ID: {0} for ReportItemDocumentID {1} found. ", aReportItemDocument.BinaryDocumentID.HasValue ? aReportItemDocument.BinaryDocumentID.Value.ToString() : "NULL", aReportItemDocumentId));
                }
            }
            catch (Exception ex)
            {
                // Any exception during lookup or reload is reported as
                // Error_FetchingItemFromDatabase_ToPhenix, with aReportItemDocument left as
                // whatever was assigned before the failure.
                aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
                aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ErrorDebugX, "XControllerSave.RefreshReportItemDocumentFromContext", string.Format("Error while fetching and refreshing ReportItemDocumentID {0}. ", aReportItemDocumentId), ex);
                return false;
            }
            return true;
        }

        #endregion
    }
}
