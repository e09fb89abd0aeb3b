/*
 * Loads report items and their related data through Entity Framework into a caller-supplied
 * context. The main loader takes every item in a root item's chain up to the current report's code
 * and loads their active images. It then keeps only the documents that the print-attachment
 * setting selects and loads involved-entity data into the same context. Two deferral methods share
 * a chain filter on root ID, status and deferral date, while the remaining helpers check file
 * sizes, list addable employees and bulk-load companies and employees. Most methods catch
 * exceptions, log them through the environment and return whatever result they had so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using DevExpress.Utils.Extensions;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.API.Native;
using Gartetix.GartetixX.Log;
using System.Security.Cryptography;
using System.Data.Entity.Core.Objects;
using System.Data.Entity;
using Gartetix.GartetixX.Message;
using System.Data.Entity.Infrastructure;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// XController Data Load Partial
    /// </summary>
    public static partial class XControllerDataLoad
    {
        /// <summary>
        /// Returns the root item and every item under the same root whose report code sorts at or
        /// before this item's report code. The related images, documents and involved entities are
        /// loaded into aContext as a side effect. aDifferingSetting overrides the setting found
        /// through the report's collection.
        /// </summary>
        public static List<ReportItem> LoadBindingListAllHistoricItemsForReport(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext, Boolean aLoadVisibleDocuments = true, ReportCollectionSetting aDifferingSetting = null)
        {
            // For a non-root item, RootID.Value throws if RootID is null. This line runs before
            // the try, so that exception reaches the caller instead of being logged.
            Int32 lRootID = aReportItem.IsRoot ? aReportItem.ReportItemID : aReportItem.RootID.Value;
            List<ReportItem> lAllIncludedItems = new List<ReportItem>();
            try
            {
                // If no report matches, FirstOrDefault yields null and reading ReportCode throws.
                // The catch logs it and the method returns the empty list.
                String lReportCode = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportItem.ReportID).ReportCode;
                // The code comparison runs in SQL and keeps the current report and the ones that
                // sort before it. For example, with current code "003", items from "001", "002"
                // and "003" are kept and "004" is dropped.
                lAllIncludedItems = aContext.ReportItems
                                            .Include(s => s.Report)
                                            .Include(s => s.ReportItemImages)
                                            .Where(s => (s.RootID == lRootID || s.ReportItemID == lRootID) &&
                                                         s.Report.ReportCode.CompareTo(lReportCode) <= 0
                                                    )
                                            .ToList();

                //active has to loaded manually
                foreach (ReportItem lRI in lAllIncludedItems.Where(s => (s.ReportItemImages != null && s.ReportItemImages.Any(rii => rii.ImageType == ReportImageType.ReportItem && !rii.IsDeleted && !rii.ReportItemCommentID.HasValue))))
                {
                    // Only item-level images that are not deleted and not tied to a comment get
                    // their binary content loaded. Other images keep an unloaded BinaryImage
                    // reference.
                    foreach (ReportItemImage lCurrentImage in lRI.ReportItemImages.Where(s => (s.ImageType == ReportImageType.ReportItem && !s.IsDeleted && !s.ReportItemCommentID.HasValue)))
                    {
                        aContext.Entry(lCurrentImage).Reference(ri => ri.BinaryImage).Load();
                    }
                }

                #region *documents*
                // When this is false, no documents are loaded or trimmed, and only the employee
                // project data below is added.
                if (aLoadVisibleDocuments)
                {
                    //get which documents to show
                    //find target file type of the setting
                    ReportCollectionSetting lTargetSetting = aDifferingSetting;
                    // Without an override, the setting is looked up by the report's
                    // ReportCollectionID. A missing report makes the lambda throw, which is caught
                    // and logged.
                    if (lTargetSetting == null)
                    {
                        Report lTargetReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportItem.ReportID);
                        lTargetSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == lTargetReport.ReportCollectionID);
                    }
                    // If no setting is found, only the current item's documents are considered.
                    PrintAttachmentRangeForPrint lPrintAttachmentRange = PrintAttachmentRangeForPrint.CurrentReport;
                    if (lTargetSetting != null)
                    {
                        lPrintAttachmentRange = lTargetSetting.PrintAttachments;
                    }

                    // Every case seeds the set with the current item's ID. An enum value not
                    // listed here leaves the set null, and the whole document step is skipped.
                    HashSet<Int32> lItemsWithDocumentToLoad = null;
                    switch (lPrintAttachmentRange)
                    {
                        case PrintAttachmentRangeForPrint.CurrentReport:
                            lItemsWithDocumentToLoad = new HashSet<Int32>() { aReportItem.ReportItemID };
                            break;
                        case PrintAttachmentRangeForPrint.FromAllReports:
                            lItemsWithDocumentToLoad = new HashSet<Int32>() { aReportItem.ReportItemID };
                            if (lAllIncludedItems != null && lAllIncludedItems.Any())
                            {
                                // The HashSet drops the duplicate of the current item's ID that
                                // AddRange brings in, so the set holds exactly the chain's item
                                // IDs.
                                lItemsWithDocumentToLoad.AddRange(lAllIncludedItems.Select(s => s.ReportItemID)); //Include!
                            }
                            break;
                        case PrintAttachmentRangeForPrint.LastAttachment:
                            // This ID list is translated into an IN filter by the two queries
                            // below.
                            List<int> lAllViableReportItemIds = lAllIncludedItems.Select(s => s.ReportItemID).ToList(); //Include!
                            lItemsWithDocumentToLoad = new HashSet<Int32>() { aReportItem.ReportItemID };
                            // This check also counts comment documents. If those are the only
                            // ones, the list below comes back empty and only the current item is
                            // added.
                            if (aContext.ReportItemDocuments.Any(s => lAllViableReportItemIds.Contains(s.ReportItemID)))
                            {
                                //need to find out which reportitem was the last one with a document
                                List<ReportItem> lDocumentContainingItems = aContext.ReportItemDocuments.Where(s => (lAllViableReportItemIds.Contains(s.ReportItemID) && !s.ReportItemCommentID.HasValue))
                                                                                                         .Select(s => s.ReportItem)
                                                                                                         .OrderBy(s => s.Report.ReportCode)
                                                                                                         .ToList();
                                // Items are ordered by report code ascending, so Last picks the
                                // item from the latest report that has a non-comment document.
                                // Several items from that same report have no defined order among
                                // themselves.
                                if (lDocumentContainingItems != null && lDocumentContainingItems.Any())
                                {
                                    lItemsWithDocumentToLoad.Add(lDocumentContainingItems.Last().ReportItemID);
                                }
                            }
                            break;
                        case PrintAttachmentRangeForPrint.FromSelectedReport:
                            lItemsWithDocumentToLoad = new HashSet<Int32>() { aReportItem.ReportItemID };
                            break;
                    }

                    // IMPORTANT!
                    // "Omit documents with a status that requires no distribution" is actually not enough
                    // We need to load the ActiveReportItemDocuments propertly as well
                    // However, we can't directly do it with Entity, because we can't say .Include(s => ActiveReportItemDocuments) and load .Where("NoDistribution")
                    // So instead, we load the DistributionRequired documents, and then load the ActiveReportItemDocument manually
                    if (lItemsWithDocumentToLoad != null && lItemsWithDocumentToLoad.Any())
                    {
                        // This holds document IDs (Item1) that the setting marks as DoNotSend.
                        // These are matched against ReportItemDocumentID both in the load query
                        // and in the trimming loop.
                        List<Int32> lIdListToIgnore = new List<Int32>();
                        if (lTargetSetting != null && lTargetSetting.EMailAttachmentTypeList != null)
                        {
                            if (lTargetSetting.EMailAttachmentTypeList.Any(s => s.Item2 == AttachmentType.DoNotSend))
                            {
                                lIdListToIgnore = lTargetSetting.EMailAttachmentTypeList.Where(s => s.Item2 == AttachmentType.DoNotSend).Select(s => s.Item1).ToList();
                            }
                        }
                        
                        // Load only brings the matching documents into the context. They appear in
                        // the tracked items' ReportItemDocuments collections through Entity
                        // Framework relationship fixup, which the loop below then trims.
                        aContext.ReportItemDocuments.Where(s => (lItemsWithDocumentToLoad.Contains(s.ReportItemID) && !lIdListToIgnore.Contains(s.ReportItemDocumentID) && !s.ReportItemCommentID.HasValue)).Load(); //Added CHECK FOR COMMENTS
                        //Sync
                        foreach(ReportItem lCurrentReportItem in lAllIncludedItems.Where(s => s.ReportItemDocuments != null && s.ReportItemDocuments.Any(rd => !rd.IsDeleted)))
                        {
                            // The set always contains the current item's ID, so this condition
                            // amounts to "the item is in the selected set".
                            if((lCurrentReportItem.ReportItemID != aReportItem.ReportItemID && lItemsWithDocumentToLoad.Contains(lCurrentReportItem.ReportItemID)) ||
                                lCurrentReportItem.ReportItemID == aReportItem.ReportItemID)
                            {
                                //First, the one in this context (Report item) is not null, we already sync everything up, so won't break all the references if we remove from the observable collection
                                List<ReportItemDocument> lAllDocumentsToRemove = new List<ReportItemDocument>();
                                // Documents are removed from the collection inside this loop, so
                                // the loop walks a reversed sequence of ActualReportItemDocuments
                                // instead of the live collection.
                                foreach(ReportItemDocument lCurrentDocument in lCurrentReportItem.ActualReportItemDocuments.Reverse())
                                {
                                    // A document stays attached only if it is not in the ignore
                                    // list and is not tied to a comment. Anything else falls
                                    // through to removal.
                                    if(!lIdListToIgnore.Contains(lCurrentDocument.ReportItemDocumentID))
                                    {
                                        if(!lCurrentDocument.ReportItemCommentID.HasValue)
                                        {
                                            continue;
                                        }
                                    }
                                    // The document is detached from the context first and then
                                    // removed from the item's collection, which keeps both in step
                                    // as the comment above requires.
                                    aContext.Detach(lCurrentDocument);
                                    lCurrentReportItem.ReportItemDocuments.Remove(lCurrentDocument);
                                }
                            }
                            else 
                            {
                                //Clearly, we don't need all documents. Detach all of them and remove them from the reportitem observable collection
                                foreach(ReportItemDocument lCurrentDocument in lCurrentReportItem.ActualReportItemDocuments.Reverse())
                                {
                                    // Items outside the selected set lose every document, whatever
                                    // its ignore or comment status.
                                    aContext.Detach(lCurrentDocument);
                                    lCurrentReportItem.ReportItemDocuments.Remove(lCurrentDocument);
                                }   
                            }
                        }
                    }

                }
                #endregion

                #region *Load all employee project data*
                // This query is deferred and is only evaluated when the next line's query is
                // translated. By then the list is final, even if trimming happened above.
                IEnumerable<Int32> lIdList = lAllIncludedItems.Select(ri => ri.ReportItemID);
                // Involved entities for every chain item are loaded with their employee project
                // data and groups, whether or not documents were loaded.
                aContext.InvolvedEntities.Include(ie => ie.EmployeeProjectData).Include(ie => ie.EmployeeProjectDataGroup).Where(ie => lIdList.Contains(ie.ReportItemID)).Load();
                #endregion
            }
            catch (Exception e)
            {
                // Items loaded before the failure are still returned, so the caller can receive a
                // partial result that has no documents or involved entities.
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.LoadBindingListAllHistoricItemsForReport", "Error while getting all included items: " + lRootID.ToString() + " from database.", e);
            }
            return lAllIncludedItems;
        }

        /// <summary>
        /// Returns true when another report under the same root holds a deferred or resubmission
        /// item that is not reactivated and whose DeferredUntil is at or before the meeting date.
        /// Root reports and reports without a meeting date always return false.
        /// </summary>
        public static Boolean CheckForDeferredOrResubmissionItemsInReportChain(CurrentUserEnvironment aEnvironment, Entities aContext, Report aCurrentReport)
        {
            Boolean lCheckResult = false;

            if (!aCurrentReport.IsRoot)
            {
                //Only root report check can return something, normal case is a report that is not the root
                if (aCurrentReport.MeetingDate != null)
                {
                    try
                    {
                        // Unlike GetDeferredOrResubmissionItemsInReportChain, this check compares
                        // against the exact meeting time and excludes only the current report, not
                        // later ones. For example, with a meeting at 10:00, an item deferred to
                        // 15:00 on the same day is not counted here but is returned there.
                        if (aContext.ReportItems.Any(s => (s.ItemStatus.StatusType == ReportItemStatusType.Deferred || s.ItemStatus.StatusType == ReportItemStatusType.Resubmission) && !s.Reactivated && s.DeferredUntil <= aCurrentReport.MeetingDate && s.ReportID != aCurrentReport.ReportID && (s.Report.ReportID == aCurrentReport.RootID || s.Report.RootID == aCurrentReport.RootID)))
                        {
                            lCheckResult = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The logged ID falls back to the text "NULL" when there is no report.
                        String lReportIDString = "NULL";
                        if (aCurrentReport != null)
                        {
                            lReportIDString = aCurrentReport.ReportID.ToString();
                        }
                        aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.CheckForDeferredOrResubmissionItemsInReportChain", "Error checking for deferred and resubmission items for ReportID: " + lReportIDString, ex);
                    }
                }
            }
            return lCheckResult;
        }

        /// <summary>
        /// Lists deferred or resubmission items that are not reactivated, come from earlier reports
        /// in the same root chain, and are due by the end of the meeting day. Root reports, reports
        /// without a meeting date and failed queries all yield an empty list.
        /// </summary>
        public static List<ReportItem> GetDeferredOrResubmissionItemsInReportChain(CurrentUserEnvironment aEnvironment, Entities aContext, Report aCurrentReport, Boolean aLoadFullReportItemCode)
        {
            List<ReportItem> lAllDeferredResubmissionItems = new List<ReportItem>();

            if (!aCurrentReport.IsRoot)
            {
                //Only root report check can return something, normal case is a report that is not the root
                if (aCurrentReport.MeetingDate != null)
                {
                    try
                    {
                        // This is the last millisecond of the meeting day. A meeting at 09:30
                        // gives 23:59:59.999 on that day, so anything deferred to any time that
                        // day qualifies.
                        DateTime lTargetDate = ((DateTime)aCurrentReport.MeetingDate).Date.AddDays(1).AddMilliseconds(-1); //Up until the end of the day
                        // The full variant also loads the item's report, root report, parent item
                        // and the parent's root report. This lets callers read related report
                        // codes without further queries. Both variants use the same filter.
                        if (aLoadFullReportItemCode)
                        {
                            //Slightly shitter performance
                            lAllDeferredResubmissionItems = aContext.ReportItems
                                                                                .Include(s => s.ItemStatus)
                                                                                .Include(s => s.InvolvedEntities)
                                                                                .Include(s => s.Report)
                                                                                .Include(s => s.Root.Report)
                                                                                .Include(s => s.ParentReportItem.Report)
                                                                                .Include(s => s.ParentReportItem.Root.Report)
                                                                                .Where(s => (s.ItemStatus.StatusType == ReportItemStatusType.Deferred || s.ItemStatus.StatusType == ReportItemStatusType.Resubmission) &&
                                                                                            !s.Reactivated &&
                                                                                            s.DeferredUntil <= lTargetDate &&
                                                                                            ((s.Report.ReportID == aCurrentReport.RootID || s.Report.RootID == aCurrentReport.RootID) && s.Report.ReportCode.CompareTo(aCurrentReport.ReportCode) < 0)
                                                                                    )
                                                                                .ToList();
                        }
                        else
                        {
                            //Slightly better performance
                            lAllDeferredResubmissionItems = aContext.ReportItems
                                                                                .Include(s => s.ItemStatus)
                                                                                .Include(s => s.InvolvedEntities)
                                                                                .Where(s => (s.ItemStatus.StatusType == ReportItemStatusType.Deferred || s.ItemStatus.StatusType == ReportItemStatusType.Resubmission) &&
                                                                                            !s.Reactivated &&
                                                                                            s.DeferredUntil <= lTargetDate &&
                                                                                            ((s.Report.ReportID == aCurrentReport.RootID || s.Report.RootID == aCurrentReport.RootID) && s.Report.ReportCode.CompareTo(aCurrentReport.ReportCode) < 0)
                                                                                    )
                                                                                .ToList();
                        }                        
                    }
                    catch (Exception ex)
                    {
                        String lReportIDString = "NULL";
                        if (aCurrentReport != null)
                        {
                            lReportIDString = aCurrentReport.ReportID.ToString();
                        }
                        aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.GetDeferredOrResubmissionItemsInReportChain", "Error loading all deferred and resubmission items for ReportID: " + lReportIDString, ex);
                    }
                }
            }
            return lAllDeferredResubmissionItems;
        }

        /// <summary>
        /// Returns the full paths of the files that are larger than aMaxAttachmentSize bytes. No
        /// file is checked when attachments are not saved to the database or the limit is zero or
        /// negative. Blank and missing paths are skipped, while a null array throws.
        /// </summary>
        public static List<String> CheckForMaxFileSize(String[] aFileNames, Boolean aSaveToDatabase, Int32 aMaxAttachmentSize)
        {
            //Check all given filepaths to see if any exceed the maximum allowed size of attachments
            List<String> lTooLargeFileList = new List<String>();
            if (aSaveToDatabase && aMaxAttachmentSize > 0)
            {
                foreach (String lFileName in aFileNames)
                {
                    if (!String.IsNullOrWhiteSpace(lFileName) && File.Exists(lFileName))
                    {
                        FileInfo lFileInfo = new FileInfo(lFileName);
                        // The comparison is strict, so a file exactly at the limit passes. With a
                        // limit of 1048576, a file of 1048577 bytes is listed.
                        if (lFileInfo.Length > aMaxAttachmentSize)
                        {
                            lTooLargeFileList.Add(lFileInfo.FullName);
                        }
                    }
                }
            }
            return lTooLargeFileList;
        }

        /// <summary>
        /// Wraps GridItemAddress.GetEntitiesForAddingToReportItem and casts each returned Entity to
        /// EmployeeProjectData. Any other entity type would throw an InvalidCastException here.
        /// </summary>
        public static List<EmployeeProjectData> GetAllViableEmployeesForInvolved(CurrentUserEnvironment aEnvironment, Int32 aProject, Int32 aReportItem, Entities aContext)
        {
            List<EmployeeProjectData> lEmployeeProjectLinkList = new List<EmployeeProjectData>();
            // Personen des Projekts, die am Punkt noch nicht beteiligt sind (wie die Auswahl sie findet, ohne Gruppen)
            lEmployeeProjectLinkList.AddRange(GridItemAddress.GetEntitiesForAddingToReportItem(aEnvironment, aContext, aProject, aReportItem, null, false).Select(s => (EmployeeProjectData)s.Entity));
            return lEmployeeProjectLinkList;
        }

        /// <summary>
        /// Loads Companies, Employees and related data
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aContext"></param>
        /// <param name="aUseProgress"></param>
        public static void LoadAllViableCompanyAndEmployeesFromContext(CurrentUserEnvironment aEnvironment, Entities aContext, Boolean aUseProgress)
        {
            // Companies, then employees, then function links are loaded into aContext so that
            // later code can read them from the context without separate queries. A failure in any
            // step is logged, and the steps that already ran stay loaded.
            try
            {
                if (aContext != null)
                {
                    // Companies come with their parent company, addresses, phones, employees and
                    // functions. Employees loaded through this include are only those linked to a
                    // company, which is why the next step loads all employees.
                    aContext.Companies.Include(s => s.MotherCompany).Include(s => s.CompanyMailAddresses).Include(s => s.CompanyTelephones).Include(s => s.Employees).Include(s => s.CompanyFunctions).Load();
                    if (aUseProgress)
                    {
                        // With progress enabled, the method advances MessageProgress exactly
                        // twice, so the caller's progress range has to allow for both steps.
                        MessageProgress.Step();
                    }
                    aContext.Employees.Include(s => s.EmployeeMailAddresses).Include(s => s.EmployeeTelephones).Include(s => s.EmployeeFunctions).Load();
                    if (aUseProgress)
                    {
                        MessageProgress.Step();
                    }
                    // Only function rows that have an owning employee or company are loaded, each
                    // with its Function.
                    aContext.EmployeeFunctions.Where(s => s.EmployeeID != null).Include(s => s.Function).Load();
                    aContext.CompanyFunctions.Where(s => s.CompanyID != null).Include(s => s.Function).Load();
                }
                else
                {
                    // A null context only logs a warning, and nothing is loaded.
                    aEnvironment.Log(ErrorLogLevel.WARNING, "XControllerDataLoad.LoadAllViableCompanyAndEmployeesFromContext()", "CONTEXT NULL!", null);
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.LoadAllViableCompanyAndEmployeesFromContext()", "Error loading all viable Companies", ex);
            }
        }
    }
}
