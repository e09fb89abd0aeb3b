/*
 * Prepares a report item and its related rows in an Entity Framework context for saving, and
 * collects change-log entries along the way. SaveBasicItemInformation cleans the item's involved
 * entities, adds ReportItemLog entries from HandleInvolvedReportItemLogs to the caller's list, and
 * then either adds the item as new or marks it modified. The two Check helpers compare a tracked
 * property's original and current value to build one log entry. HandleItemDocuments and
 * HandleNewItemDigits deal with deleted or missing documents and with code re-padding. Each of the
 * three bool methods writes a progress status first, and on an exception writes an error status,
 * logs it and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Notify;
namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// aOldChapter and aOldPrintOption are the values from before the edit. They are compared
        /// with the item's current values to decide whether the children must follow. The out
        /// status reaches the caller even when the method throws, because out parameters are passed
        /// by reference.
        /// </summary>
        private static bool SaveBasicItemInformation(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, List<ReportItemLog> aReportItemLogs, int? aOldChapter, bool aOldPrintOption, string aOldReportItemShort, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.SavingBasicInformation_ToPhenix;
            try
            {
                // A null short text skips this check. Longer text is cut, and the untrimmed and
                // trimmed strings are both written to the info log.
                if (aReportItem.ReportItemShort != null && aReportItem.ReportItemShort.Length > ReportItem.Restriction_ReportItemShort_MaxLength)
                {
                    var lToBeTrimmed = aReportItem.ReportItemShort;
                    aReportItem.ReportItemShort = aReportItem.ReportItemShort.Substring(0, ReportItem.Restriction_ReportItemShort_MaxLength - 1);
                    aEnvironment.Log(ErrorLogLevel.Info, "XControllerSave.SaveReportItemShort", String.Format("Provided Short exceeds Length {0} - Provided String: {1} - Trimmed String: {2}", ReportItem.Restriction_ReportItemShort_MaxLength, lToBeTrimmed, aReportItem.ReportItemShort));
                }
                // Every involved entity is cleaned and logged here, before the item is added or
                // marked modified, so its fixes are in place when the item state is set.
                foreach (var lInvolved in aReportItem.InvolvedEntities)
                {
                    // Entities flagged as deleted get the current user and the current local time
                    // as deletion stamp. They stay in the collection.
                    if (lInvolved.IsDeleted)
                    {
                        lInvolved.DeletedByID = aEnvironment.CurrentUserId;
                        lInvolved.DeletionDate = DateTime.Now;
                    }
                    // SQL Server datetime cannot hold dates before 1753, the year of
                    // SqlDateTime.MinValue. Any date with an earlier year, such as an unset
                    // DateTime (year 1), is cleared to null here, which stops the write from
                    // failing.
                    if (lInvolved.DueDateActual != null && lInvolved.DueDateActual.Value.Year < System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year) { lInvolved.DueDateActual = null; }
                    if (lInvolved.DueDateIsToBe != null && lInvolved.DueDateIsToBe.Value.Year < System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year) { lInvolved.DueDateIsToBe = null; }
                    if (lInvolved.StartDateActual != null && lInvolved.StartDateActual.Value.Year < System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year) { lInvolved.StartDateActual = null; }
                    if (lInvolved.StartDateIsToBe != null && lInvolved.StartDateIsToBe.Value.Year < System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year) { lInvolved.StartDateIsToBe = null; }
                    if (lInvolved.ReminderDate != null && lInvolved.ReminderDate.Value.Year < System.Data.SqlTypes.SqlDateTime.MinValue.Value.Year) { lInvolved.ReminderDate = null; }
                    // This is an else-if chain, so at most one missing navigation is loaded per
                    // entity: the employee data first, then the group, then the company data.
                    // Employee and Company are included so later log text can use them.
                    if (lInvolved.EmployeeProjectDataID != null && lInvolved.EmployeeProjectData == null)
                    {
                        lInvolved.EmployeeProjectData = aContext.EmployeeProjectData.Include(s => s.Employee).FirstOrDefault(s => s.EmployeeProjectDataID == lInvolved.EmployeeProjectDataID.Value);
                    }
                    else if (lInvolved.EmployeeProjectDataGroupID != null && lInvolved.EmployeeProjectDataGroup == null)
                    {
                        lInvolved.EmployeeProjectDataGroup = aContext.EmployeeProjectDataGroups.FirstOrDefault(s => s.EmployeeProjectDataGroupID == lInvolved.EmployeeProjectDataGroupID.Value);
                    }
                    else if (lInvolved.CompanyProjectDataID != null && lInvolved.CompanyProjectData == null)
                    {
                        lInvolved.CompanyProjectData = aContext.CompanyProjectData.Include(s => s.Company).FirstOrDefault(s => s.CompanyProjectDataID == lInvolved.CompanyProjectDataID.Value);
                    }
                    // The logs are built after the dates are cleared, so a cleared date is logged
                    // as null and not as year 1.
                    aReportItemLogs.AddRange(HandleInvolvedReportItemLogs(aEnvironment, lInvolved, aReportItem, aContext));
                }

                
                // An ID of zero or less means the item has never been stored. It is added, and not
                // attached as modified.
                if (aReportItem.ReportItemID <= 0)
                {
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.New, "Adding new reportitem", 0);

                    // The navigation properties are cleared before Add, because Add would also
                    // mark every reachable untracked entity as Added and try to insert it again.
                    // The foreign key IDs stay and still link the rows.
                    aReportItem.ItemStatus = null;
                    aReportItem.Report = null;
                    aReportItem.Chapter = null;
                    aReportItem.Root = null;
                    aReportItem.ParentReportItem = null;
                    
                    // Only top-level items (no parent) get a sorting number here. It is one past
                    // the largest number in the same report, or 0 if the report has no items yet.
                    // For example, existing numbers 0, 1 and 4 give 5.
                    if (aReportItem.ParentReportItemID == null)
                    {
                        int lSortingNo = 0;
                        // The Any check is needed because Max over an empty set of non-nullable
                        // ints throws.
                        if (aContext.ReportItems.Any(s => s.ReportID == aReportItem.ReportID))
                        {
                            lSortingNo = aContext.ReportItems.Where(s => s.ReportID == aReportItem.ReportID).Max(s => s.SortingNumber) + 1;
                        }
                        aReportItem.SortingNumber = lSortingNo;
                    }
                    aContext.ReportItems.Add(aReportItem);
                }
                else
                {
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, "Edited reportitem", aReportItem.ReportItemID);
                    // The parent, its root and the root's report are set to Unchanged. Marking the
                    // item Modified then writes only the item, with no insert or update of that
                    // chain. Each step is guarded so a null link at any level is skipped.
                    if (aReportItem.ParentReportItem != null)
                    {
                        if (aReportItem.ParentReportItem.Root != null)
                        {
                            if (aReportItem.ParentReportItem.Root.Report != null)
                            {
                                aContext.Entry(aReportItem.ParentReportItem.Root.Report).State = EntityState.Unchanged;
                            }
                            aContext.Entry(aReportItem.ParentReportItem.Root).State = EntityState.Unchanged;
                        }
                        aContext.Entry(aReportItem.ParentReportItem).State = EntityState.Unchanged;
                    }

                    // When the chapter changed, the children are updated through
                    // SaveParentChapterToChilds. A false result ends this method with that
                    // helper's status, and the item is not yet marked modified.
                    if (aOldChapter != aReportItem.ChapterID) //Chapter was changed
                    {
                        if (!SaveParentChapterToChilds(aEnvironment, aReportItem, aContext, out aStatus)) { return false; }
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, "Chapter changed to chapterID: " + aReportItem.ChapterID, aReportItem.ReportItemID);
                    }

                    // This is the same pattern as for the chapter, for the NotPrintWholeItem flag.
                    if(aOldPrintOption != aReportItem.NotPrintWholeItem) //NotPrintWholeItem-Option was changed
                    {
                        if (!SaveParentPrintOptionsToChilds(aEnvironment, aReportItem, aContext, out aStatus)) { return false; }
                        WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, "PrintOption changed to: " + aReportItem.NotPrintWholeItem, aReportItem.ReportItemID);
                    }

                    aReportItem.LastModifiedByID = aEnvironment.CurrentUserId;
                    aReportItem.LastModifiedDate = DateTime.Now;
                    // Setting Modified makes every scalar column of the item count as changed, not
                    // only the ones edited.
                    aContext.Entry(aReportItem).State = EntityState.Modified;
                }
            }
            catch (Exception)
            {
                // The error status is set and logged before the rethrow, so the caller has both
                // the exception and the status.
                aStatus = Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveBasicItemInformation(" + aReportItem.ReportItemID + ")", String.Format("Error while Saving ReportItem {0} Basic Information.", aReportItem.ReportAndReportItemCode));
                throw;
            }

            try
            {
                // This work-log entry sits in its own try block, so a failure in it is only logged
                // and the method still returns true.
                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Edit, "Status set to: " + aReportItem.ItemStatus.StatusType, aReportItem.ReportItemID);
            }
            catch (Exception lEx)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveBasicItemInformation(" + aReportItem.ReportItemID + ")", String.Format("Error while Saving Worklogs of BasicInformation.", lEx));
            }

            return true;
        }

        /// <summary>
        /// Three cases produce logs. A stored entity flagged deleted gives one Delete entry. A new
        /// (ID 0), not-deleted entity gives a New entry plus one per set field. A stored,
        /// not-deleted entity gives entries only for properties whose tracked value changed. A new
        /// entity that is already flagged deleted gives an empty list.
        /// </summary>
        private static List<ReportItemLog> HandleInvolvedReportItemLogs(CurrentUserEnvironment aEnvironment, InvolvedEntity aInvolved, ReportItem aReportItem, Entities aContext)
        {
            var lLogs = new List<ReportItemLog>();
            if (aInvolved.InvolvedEntityID > 0 && aInvolved.IsDeleted)
            {
                // The short name is the old value and the new value is empty, so the entry records
                // what was removed.
                lLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.Delete, LogType.AddressedEntity, aInvolved.InvolvedShortName, String.Empty, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
            }
            else if (aInvolved.InvolvedEntityID == 0 && !aInvolved.IsDeleted)
            {
                // For new entities every set field is logged as New, since there is no original to
                // compare with. The print flags are not logged in this branch.
                lLogs.Add(new ReportItemLog(aEnvironment, LogModule.ReportItem, LogMethod.New, LogType.AddressedEntity, String.Empty, aInvolved.InvolvedShortName, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                if (aInvolved.EntityIsResponsible)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.EntityIsResponsible, String.Empty, aInvolved.InvolvedShortName, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.DueDateIsToBe != null)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.DueDateIsToBe, String.Empty, aInvolved.DueDateIsToBe.Value.ToShortDateString(), aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.StartDateIsToBe != null)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.StartDateIsToBe, String.Empty, aInvolved.StartDateIsToBe.Value.ToShortDateString(), aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.DueDateActual != null)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.DueDateActual, String.Empty, aInvolved.DueDateActual.Value.ToShortDateString(), aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.StartDateActual != null)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.StartDateActual, String.Empty, aInvolved.StartDateActual.Value.ToShortDateString(), aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.ReminderDate != null)
                {
                    // Unlike the other dates, the reminder is logged as its tick count and not as
                    // a short date string.
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.ReminderDate, String.Empty, aInvolved.ReminderDate.Value.Ticks.ToString(), aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
                if (aInvolved.IsPostAppointment)
                {
                    lLogs.Add(new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, LogMethod.New, LogType.IsPostAppointment, String.Empty, String.Empty, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved.InvolvedShortName));
                }
            }
            else if (aInvolved.InvolvedEntityID > 0 && !aInvolved.IsDeleted)
            {
                // The change-tracker entry gives access to original and current values. The Check
                // helpers below read both by property name, so each name must match a mapped
                // property of the entity.
                var lEntry = aContext.Entry(aInvolved);

                var lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "EntityIsResponsible", LogType.EntityIsResponsible, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryDateForLog(aEnvironment, lEntry, "DueDateIsToBe", false, LogType.DueDateIsToBe, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryDateForLog(aEnvironment, lEntry, "StartDateIsToBe", false, LogType.StartDateIsToBe, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryDateForLog(aEnvironment, lEntry, "DueDateActual", false, LogType.DueDateActual, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryDateForLog(aEnvironment, lEntry, "StartDateActual", false, LogType.StartDateActual, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryDateForLog(aEnvironment, lEntry, "ReminderDate", true, LogType.ReminderDate, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "IsPostAppointment", LogType.IsPostAppointment, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }
                
                lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "PrintCompany", LogType.PrintCompany, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "PrintAbbreviation", LogType.PrintAbbreviation, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "PrintEmployee", LogType.PrintEmployee, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }

                lLog = CheckEntityEntryBoolForLog(aEnvironment, lEntry, "PrintFunction", LogType.PrintFunction, aReportItem, aInvolved, aContext);
                if (lLog != null) { lLogs.Add(lLog); }
            }

            return lLogs;
        }

        /// <summary>
        /// The result is null when the value is unchanged. Otherwise the method returns New (null
        /// to set), Update (set to set) or Delete (set to null), with the date text on the matching
        /// side. aLogTime appends " - " and the short time; only ReminderDate passes true.
        /// </summary>
        private static ReportItemLog CheckEntityEntryDateForLog(CurrentUserEnvironment aEnvironment, System.Data.Entity.Infrastructure.DbEntityEntry aContextEntry, string aPropertyName, bool aLogTime, LogType aType, ReportItem aReportItem, InvolvedEntity aInvolved, Entities aContext)
        {
            ReportItemLog lReportItemLog = null;
            // The cast works for both DateTime and DateTime? properties, because a boxed DateTime
            // unboxes into DateTime?.
            var lOldDate = (DateTime?)aContextEntry.Property(aPropertyName).OriginalValue;
            var lNewDate = (DateTime?)aContextEntry.Property(aPropertyName).CurrentValue;
            // The nullable comparison treats two nulls as equal. A change of only the time of day
            // still counts as a change, even when aLogTime is false and both texts show the same
            // date.
            if (lOldDate != lNewDate)
            {
                var lOld = String.Empty;
                var lNew = String.Empty;
                // One of the three branches below always applies when the values differ, so the
                // New default is never what remains.
                var lMethod = LogMethod.New;
                if (lOldDate == null && lNewDate != null)
                {
                    lNew = String.Format("{0}{1}{2}", lNewDate.Value.ToShortDateString(), aLogTime ? " - " : String.Empty, aLogTime ? lNewDate.Value.ToShortTimeString() : String.Empty);
                    lMethod = LogMethod.New;
                }
                else if (lOldDate != null && lNewDate != null)
                {
                    lOld = String.Format("{0}{1}{2}", lOldDate.Value.ToShortDateString(), aLogTime ? " - " : String.Empty, aLogTime ? lOldDate.Value.ToShortTimeString() : String.Empty);
                    lNew = String.Format("{0}{1}{2}", lNewDate.Value.ToShortDateString(), aLogTime ? " - " : String.Empty, aLogTime ? lNewDate.Value.ToShortTimeString() : String.Empty);
                    lMethod = LogMethod.Update;
                }
                else if (lOldDate != null && lNewDate == null)
                {
                    lOld = String.Format("{0}{1}{2}", lOldDate.Value.ToShortDateString(), aLogTime ? " - " : String.Empty, aLogTime ? lOldDate.Value.ToShortTimeString() : String.Empty);
                    lMethod = LogMethod.Delete;
                }

                lReportItemLog = new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, lMethod, aType, lOld, lNew, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved != null ? aInvolved.InvolvedShortName : String.Empty);
            }
            return lReportItemLog;
        }

        /// <summary>
        /// The property must hold a non-null bool, or the unboxing cast throws. A change from false
        /// to true gives a New entry and from true to false a Delete entry, both with empty text.
        /// No change gives null.
        /// </summary>
        private static ReportItemLog CheckEntityEntryBoolForLog(CurrentUserEnvironment aEnvironment, System.Data.Entity.Infrastructure.DbEntityEntry aContextEntry, string aPropertyName, LogType aType, ReportItem aReportItem, InvolvedEntity aInvolved, Entities aContext)
        {
            ReportItemLog lReportItemLog = null;            
            var lOldValue = (bool)aContextEntry.Property(aPropertyName).OriginalValue;
            var lNewValue = (bool)aContextEntry.Property(aPropertyName).CurrentValue;            
            if (lOldValue != lNewValue)
            {
                lReportItemLog = new ReportItemLog(aEnvironment, LogModule.InvolvedEntity, lNewValue ? LogMethod.New : LogMethod.Delete, aType, String.Empty, String.Empty, aReportItem.ReportID, aReportItem.Report != null ? aReportItem.Report.ReportCode : null, aContext, aInvolved != null ? aInvolved.InvolvedShortName : String.Empty);
            }
            return lReportItemLog;
        }

        private static bool HandleItemDocuments(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, List<ReportItemLog> aReportItemLogs, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            // Three passes run in order: drop unsaved documents flagged deleted, delete stored
            // documents flagged deleted, and check that stored binaries still exist.
            aStatus = Status_ReportItemSaving.HandlingItemDocuments_ToPhenix;
            try
            {
                //Delete Temp Files, that are marked as deleted.
                foreach (var lReportItemDocument in aReportItem.ReportItemDocuments.Where(s => s.IsDeleted && s.ReportItemDocumentID == 0).ToList())
                {
                    // The query is copied with ToList first, because removing from the collection
                    // while enumerating it would throw. The document is also detached so the
                    // context does not insert it.
                    aReportItem.ReportItemDocuments.Remove(lReportItemDocument);
                    aContext.Detach(lReportItemDocument);
                }

                bool lRemovedDocs = false;

                // Only documents with a database ID are visited here, so the inner ID check always
                // holds. The list is walked in reverse order.
                foreach (var lReportItemDocument in aReportItem.ReportItemDocuments.Where(s => s.IsDeleted && s.ReportItemDocumentID > 0).Reverse())
                {
                    if (lReportItemDocument.ReportItemDocumentID != 0) //Document was already saved to DB
                    {
                        // The database copy is read with AsNoTracking. This checks the stored
                        // IsDeleted value without touching the tracked document, whose IsDeleted
                        // is already true.
                        var lReportItemDocumentDB = aContext.ReportItemDocuments.AsNoTracking().FirstOrDefault(s => s.ReportItemDocumentID == lReportItemDocument.ReportItemDocumentID);
                        if (lReportItemDocumentDB != null)
                        {
                            if (!lReportItemDocumentDB.IsDeleted) //Was not deleted already
                            {
                                // The flag is set only when at least one document is deleted now.
                                // Documents already deleted in the database are skipped, so they
                                // get no second delete or work-log entry.
                                lRemovedDocs = true;
                                XControllerDelete.DeleteEntity(aEnvironment, lReportItemDocument, aContext, false, true, false);
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Delete, "Deleting document ID: " + lReportItemDocument.ReportItemDocumentID, aReportItem.ReportItemID);
                            }
                        }
                    }
                }

                // The second DeleteEntity call, with a null entity and the first flag true, runs
                // only once and only after at least one document was handled above.
                if (lRemovedDocs)
                {
                    //Save Changes to .Deletet implicit
                    XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
                }
                
                // Only active, database-stored documents without a linked binary are checked.
                // aStatus is passed to DocumentExists, so after this loop it holds whatever that
                // call last wrote.
                foreach (var lReportItemDocument in aReportItem.ActualReportItemDocuments.Where(s => !s.IsDeleted && s.StoredInDatabase).Reverse())
                {
                    if (lReportItemDocument.BinaryDocumentID != null)
                    {
                        continue;
                    }

                    if (!DocumentExists(aEnvironment, lReportItemDocument, out aStatus))
                    {
                        // A document whose data cannot be found is set to Unchanged, so none of
                        // its pending changes are written.
                        aContext.Entry(lReportItemDocument).State = EntityState.Unchanged;
                    }
                }
            }
            catch (Exception)
            {
                // This error status is used for any failure in the three passes, not only for
                // deletions.
                aStatus = Status_ReportItemSaving.Error_DeletingItemDocuments_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.HandleItemDocuments", String.Format("Error while deleting ReportItemDocuments for {0}.", aReportItem.ReportAndReportItemCode));
                throw;
            }

            return true;
        }

        /// <summary>
        /// aSetting is changed in place, and the other items' codes are rewritten on tracked
        /// entities. Nothing is saved in this method.
        /// </summary>
        private static bool HandleNewItemDigits(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, int aNewDigits, ReportCollectionSetting aSetting, Entities aContext, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.HandlingItemDigits_ToPhenix;
            try
            {
                //Change NumberOfDigits for all
                if (aNewDigits > 0 && aSetting.NumberOfDigitsForReportItemCode != aNewDigits)
                {
                    aSetting.NumberOfDigitsForReportItemCode = aNewDigits;
                    // The Include and ToList load all reports of the collection with their items,
                    // so the loop works in memory. The current item is left out, and its own code
                    // is not rewritten here.
                    var lReportsInCollection = aContext.Reports.Include(s => s.ReportItems).Where(s => s.ReportCollectionID == aSetting.ReportCollectionSettingID).ToList();

                    var lItemsInCollection = new List<ReportItem>();
                    foreach (var lReport in lReportsInCollection)
                    {
                        lItemsInCollection.AddRange(lReport.ReportItems.Where(s => s.ReportItemID != aReportItem.ReportItemID));
                    }

                    string lNewCode = string.Empty;
                    foreach (var lReportItem in lItemsInCollection)
                    {
                        lNewCode = string.Empty;
                        // Leading zeros are removed and the code is padded to the new width. For
                        // example, "0012" at 3 digits gives "12" and then "012", and "000" gives
                        // "" and then "000". PadLeft never cuts, so "1234" stays "1234" at 3
                        // digits.
                        lNewCode = lReportItem.ReportItemCode.TrimStart('0');
                        lNewCode = lNewCode.PadLeft(aSetting.NumberOfDigitsForReportItemCode, '0');
                        lReportItem.ReportItemCode = lNewCode;
                    }
                }
            }
            catch (Exception)
            {
                // The status and log include the requested digit count, so the failing change can
                // be seen.
                aStatus = Status_ReportItemSaving.Error_HandlingItemDigits_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.HandleNewItemDigits", String.Format("Error while handling new ItemDigits for item {0} to Digits {1}.", aReportItem.ReportAndReportItemCode, aNewDigits));
                throw;
            }
            return true;
        }
    }


}
