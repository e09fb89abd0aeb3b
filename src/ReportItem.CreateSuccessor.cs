/*
 * Carries a report item forward into a target report and saves the result to the passed context.
 * The method first resolves the newest version of the source item's chain and decides, by
 * comparing report codes, whether the target report is still behind that version. With new-report
 * rules on, it either deep-clones permanent items or skips certain statuses. Sub-items get their
 * parent carried into the target report first, through a recursive call. The new item is then
 * built with its status, sorting number, logs, text block, involveds and attribute values, and
 * saved before normalization. aStatus gates every stage, so once a stage sets a skip status the
 * later stages do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Xml.Serialization;
using System.Data.Entity.Validation;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Entity class describing the entity ReportItem
    /// </summary>
    public partial class ReportItem : ModelBase, IUsableByPropertyGrid
    {
        /// <summary>
        /// Creates a successor of the latest version of the source item in the target report and saves it to the passed context.
        /// </summary>
        public static bool CreateSuccessor(CurrentUserEnvironment aEnvironment, int aSourceItemId, int aTargetReportId, Entities aContext, bool aObserveNewReportRules, out ReportItem aSuccessorItem, out Status_ReportItemLoading aStatus, ProtocolType aProtocolType = ProtocolType.Continuous)
        {
            // Out parameters must be assigned before any return path, including the early
            // one-time-report exit. A null successor with NoErrors is therefore what callers see
            // when nothing was attempted.
            aSuccessorItem = null;
            aStatus = Status_ReportItemLoading.NoErrors;

            // lResult becomes false only in the outer catch. Skip outcomes such as
            // SuccessorPresent or AlreadyExistent still return true, so callers must read aStatus,
            // or check aSuccessorItem for null, to know whether an item was actually created.
            bool lResult = true;
            string lSqlStatement = string.Empty;

            // One-time reports carry nothing forward. The method returns true with NoErrors and a
            // null successor, without touching the database.
            if (aProtocolType == ProtocolType.OneTimeReport)
            {
                return lResult;
            }

            try
            {
                aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor", "Begin CreateSuccessor for aSourceItemId: " + aSourceItemId, null);

                #region variable definition
                // The shared state across all stages is held here. lNewSucessorItem is filled
                // either by the permanent-item clone or by the normal successor build.
                // lSourceStatus and lParentReportItemIdInTargetReport feed the later stages.
                ReportItem lNewSucessorItem = null;

                Report lSourceReport = null;
                ReportItemStatus lSourceStatus = null;
                int? lParentReportItemIdInTargetReport = null;
                #endregion

                // Either lookup can yield null. A missing item or report ends in an exception
                // somewhere below, and the outer catch turns it into a false return.
                ReportItem lSourceItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aSourceItemId);
                Report lTargetReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aTargetReportId); ;
                try 
                {
                    // The raw query returns the tail of the item's version chain. These are the
                    // non-deleted rows belonging to the chain, meaning the root itself or rows
                    // whose RootID is the root, that no non-deleted row names as its
                    // PredecessorID. Exactly one such row is expected.
                    lSqlStatement = "SELECT ri1.ReportItemID FROM ReportItems AS ri1 LEFT JOIN " +
                                    " ReportItems AS ri2 ON ri1.ReportItemID = ri2.PredecessorID AND ri1.IsDeleted = 0 AND ri2.IsDeleted = 0 " +
                                    "WHERE (ri1.RootID = @p0 or ri1.ReportItemID =  @p0) AND ri1.IsDeleted = 0 AND ri2.ReportItemID IS NULL";
                    // For example, with root 10 and versions 10 to 11 to 12, passing source 11
                    // resolves ActualRootId to 10. The query yields 12, and lSourceItem is
                    // replaced by item 12 with its Report included, so the successor always
                    // follows the newest version rather than the one passed in.
                    var lResultList = aContext.Database.SqlQuery<int>(lSqlStatement, lSourceItem.ActualRootId);
                    // Anything other than exactly one tail row takes the else branch. That
                    // includes zero rows, even though the message names only the multiple case.
                    if (lResultList != null && lResultList.Any() && lResultList.Count() == 1)
                    {
                        int lResultId = lResultList.FirstOrDefault();
                        if (lSourceItem.ReportItemID != lResultId)
                        {
                            lSourceItem = aContext.ReportItems.Include(nameof(ReportItem.Report)).FirstOrDefault(s => s.ReportItemID == lResultId);
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("Multiple last successors identified for ReportItemID: {0}", lSourceItem.ReportItemID));
                    }

                    // The Report navigation may be unloaded when the item came from the plain
                    // lookup above, which has no Include. In that case the report is fetched by
                    // ReportID.
                    lSourceReport = lSourceItem.Report;
                    if (lSourceReport == null)
                    {
                        lSourceReport = aContext.Reports.FirstOrDefault(s => s.ReportID == lSourceItem.ReportID); ;
                    }

                    if (lSourceReport != null)
                    {
                        // Reports are ordered by ReportCode through string.Compare, which is
                        // culture-sensitive. For example, if the newest version sits in report "B"
                        // and the target is "A", the compare is positive, the chain has already
                        // moved past the target, and nothing is created.
                        if (string.Compare(lSourceReport.ReportCode, lTargetReport.ReportCode) > 0)
                        {
                            aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor()",
                                string.Format("ReportItemID: {0} not latest successor in TargetReportID: {1} but instead ReportID: {2}. Item not Created!",
                                    lSourceItem.ReportItemID, aTargetReportId, lSourceReport.ReportID), null);
                            aStatus = Status_ReportItemLoading.ItemNotLoaded_SuccessorPresent;
                        }
                        else if (lSourceReport.ReportID == aTargetReportId)
                        {
                            aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor()",
                                string.Format("ReportItemID: {0} already present in TargetReportID: {1}. Item not Created!",
                                    lSourceItem.ReportItemID, aTargetReportId), null);
                            aStatus = Status_ReportItemLoading.ItemNotLoaded_AlreadyExistent;
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("SourceReportID: {0} not found for ReportItemID: {1}", lSourceItem.ReportID, lSourceItem.ReportItemID));
                    }
                }
                catch (Exception)
                {
                    // Logs which item failed during chain resolution, then rethrows so the outer
                    // catch sets the false result.
                    aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error identifying the last successor for ReportItemID: {0}. ", lSourceItem.ReportItemID), null);
                    throw;
                }

                // This status stage runs only while no skip status has been set, meaning the
                // target report is still behind the newest version.
                if (aStatus == Status_ReportItemLoading.NoErrors)
                {
                    lSourceStatus = lSourceItem.ItemStatus;
                    // The ItemStatus navigation may be unloaded, so the status is fetched by
                    // ItemStatusID. The status must exist because later rules depend on its type.
                    if (lSourceStatus == null)
                    {
                        lSourceStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lSourceItem.ItemStatusID);
                    }
                    if (lSourceStatus == null)
                    {
                        throw new Exception(string.Format("SourceReportItemID: {0} StatusID not found: {1}", lSourceItem.ReportID, lSourceItem.ItemStatusID));
                    }

                    // With new-report rules on, two kinds of item are deep-cloned as independent
                    // new items instead of being chained as successors: permanent items in
                    // OneTimeInfo status, and items in PermanentTemplate status.
                    if (aObserveNewReportRules)
                    {
                        if ((lSourceItem.PermanentReportItem && lSourceItem.ItemStatus.StatusType == ReportItemStatusType.OneTimeInfo) ||
                            (lSourceItem.ItemStatus.StatusType == ReportItemStatusType.PermanentTemplate))
                        {
                            try
                            {
                                // ReportItemDeepCopy copies the source item into aTargetReportId
                                // using the flag pattern as given and the LikeSource import
                                // status. The clone is saved later in the COPY stage together with
                                // the normal path.
                                lNewSucessorItem = ReportItemDeepCopy(aEnvironment, lSourceItem.ReportItemID, null, aTargetReportId, false, false, false, false, false,
                                    false, true, true, false, false, true, true,
                                    true, true, ReportItemImportStatus.LikeSource, aContext, false);

                                if (lNewSucessorItem != null)
                                {
                                    // Clone codes are cut at the first dot, so a code such as
                                    // "12.3" becomes "12".
                                    if (lNewSucessorItem.ReportItemCode.Contains('.'))
                                    {
                                        lNewSucessorItem.ReportItemCode = lNewSucessorItem.ReportItemCode.Split('.').First();
                                    }
                                    // Only top-level clones need a code that is unique in the
                                    // target report. The loop keeps generating new codes with the
                                    // collection's digit setting until no root item in that report
                                    // carries the code. The generated id out value is not used.
                                    if (lNewSucessorItem.ParentReportItemID == null)
                                    {
                                        if (aContext.ReportItems.Any(s => s.ReportID == lNewSucessorItem.ReportID && s.ReportItemCode == lNewSucessorItem.ReportItemCode))
                                        {
                                            var lCollection = aContext.ReportCollections.Include(nameof(ReportCollection.ReportCollectionSetting)).FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID);
                                            while (aContext.ReportItems.Any(s => s.ReportID == lNewSucessorItem.ReportID && s.IsRoot && s.ReportItemCode == lNewSucessorItem.ReportItemCode))
                                            {
                                                lNewSucessorItem.ReportItemCode = ReportItemStaticMethods.GenerateItemCode(aEnvironment, lNewSucessorItem.ReportID, lCollection.ReportCollectionID, aContext, lCollection.ReportCollectionSetting.NumberOfDigitsForReportCode, out int lGeneratedItemId);
                                            }
                                        }
                                    }
                                    // The clone gets a Create log entry addressed to the target
                                    // report, and a work log records which report it came from.
                                    ReportItemLog lReportItemLog = new ReportItemLog(aEnvironment, LogModule.Report, LogMethod.Create, LogType.None, string.Empty, string.Empty, lTargetReport.ReportID, null, aContext);
                                    // Add Note about Create
                                    lNewSucessorItem.ReportItemLogs.Add(lReportItemLog);
                                    WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.ReportItemLoaded, 
                                        string.Format("Permanent ReportItem from ReportItem {0} Created from Report {1} to {2}", lSourceItem.ReportAndReportItemCode, lSourceReport.ReportCode, lTargetReport.ReportCode), null, false);
                                    // This status keeps the parent and successor stages from
                                    // running, but it is one of the two statuses the COPY stage
                                    // accepts, so the clone is still saved.
                                    aStatus = Status_ReportItemLoading.ItemCloned_NewPermanentItem;
                                }
                                else
                                {
                                    throw new Exception(string.Format("Cloned PermanentItem was null."));
                                }

                            }
                            catch (Exception)
                            {
                                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error Handling PermanentItem with 'Successor': {0}. ", lSourceItem.ReportItemID), null);
                                throw;
                            }
                        }
                        else if (aProtocolType == ProtocolType.Memo || 
                            lSourceItem.ItemStatus.StatusType == ReportItemStatusType.OneTimeInfo || 
                            lSourceItem.ItemStatus.StatusType == ReportItemStatusType.Canceled || 
                            lSourceItem.ItemStatus.StatusType == ReportItemStatusType.Completed ||
                            lSourceItem.ItemStatus.StatusType == ReportItemStatusType.Deferred ||
                            lSourceItem.ItemStatus.StatusType == ReportItemStatusType.Resubmission)
                        {
                            aStatus = Status_ReportItemLoading.ItemNotLoaded_NewReportConsideratedStatus;
                        }
                    }
                }
   
                // check and handle Parent
                if (aStatus == Status_ReportItemLoading.NoErrors)
                {
                    try
                    {
                        if (lSourceItem.ParentReportItemID != null && lSourceItem.ParentReportItemID > 0)
                        {
                            ReportItem lCurrentParentItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lSourceItem.ParentReportItemID.Value);

                            // Looks in the target report for any item belonging to the parent's
                            // chain, matched by RootID against the parent's ActualRootId.
                            ReportItem lParentReportItemInTargetReport = aContext.ReportItems.FirstOrDefault(s => s.ReportID == aTargetReportId && s.RootID == lCurrentParentItem.ActualRootId);

                            if (lParentReportItemInTargetReport == null)
                            {
                                // If no item of the parent's chain is found in the target report,
                                // the same tail query resolves the parent's newest version.
                                lSqlStatement = "SELECT ri1.ReportItemID FROM ReportItems AS ri1 LEFT JOIN " +
                                                " ReportItems AS ri2 ON ri1.ReportItemID = ri2.PredecessorID AND ri1.IsDeleted = 0 AND ri2.IsDeleted = 0 " +
                                                "WHERE (ri1.RootID = @p0 or ri1.ReportItemID =  @p0) AND ri1.IsDeleted = 0 AND ri2.ReportItemID IS NULL";
                                var lResultList = aContext.Database.SqlQuery<int>(lSqlStatement, lCurrentParentItem.ActualRootId);
                                if (lResultList != null && lResultList.Any() && lResultList.Count() == 1)
                                {
                                    int lResultParentId = lResultList.FirstOrDefault();
                                    lParentReportItemInTargetReport = aContext.ReportItems.Include(nameof(ReportItem.Report)).FirstOrDefault(s => s.ReportItemID == lResultParentId);
                                }
                                else
                                {
                                    throw new Exception(string.Format("Multiple last successors identified for ParentReportItemID: {0}", lSourceItem.ParentReportItemID.Value));
                                }

                                // The parent's newest version already sits in a report that sorts
                                // after the target. The child cannot be placed under it in the
                                // target, so creation is skipped.
                                if (string.Compare(lParentReportItemInTargetReport.Report.ReportCode, lTargetReport.ReportCode) > 0)
                                {
                                    aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor()",
                                        string.Format("ParentItemID: {0} gor ReportItemID: {1} exists already in later Reports than ReportID: {2}. Item not Created!",
                                            lParentReportItemInTargetReport.ReportItemID, lSourceItem.ReportID, aTargetReportId), null);
                                    aStatus = Status_ReportItemLoading.ItemNotLoaded_ParentSuccessorPresent;
                                }
                                else if (lParentReportItemInTargetReport.ReportID == aTargetReportId)
                                {
                                    throw new Exception(string.Format("ParentItem for ReportItemID: {0} not found then found int TargetReportID {1}",
                                            lSourceItem.ReportItemID, aTargetReportId));
                                }
                                else
                                {
                                    // create Parent Successor
                                    if (CreateSuccessor(aEnvironment, lParentReportItemInTargetReport.ReportItemID, aTargetReportId, aContext, false, out lParentReportItemInTargetReport, out Status_ReportItemLoading lParentStatus, ProtocolType.Continuous))
                                    {
                                        // A true return with a null successor means the recursive
                                        // call only hit a skip status, because skip paths still
                                        // return true. This case is treated as a parent that could
                                        // not be loaded.
                                        if (lParentReportItemInTargetReport != null)
                                        {
                                            lParentReportItemIdInTargetReport = lParentReportItemInTargetReport.ReportItemID;
                                        }
                                        else
                                        {
                                            aStatus = Status_ReportItemLoading.ItemNotLoaded_ParentCouldNotBeLoaded;
                                            throw new Exception(string.Format(string.Format("ParentItem for ReportItemID: {0} found but could not be created. ParentItemID: {1}",
                                                lSourceItem.ReportItemID, lParentReportItemInTargetReport.ReportItemID)));
                                        }
                                    }
                                    else
                                    {
                                        // A false return means the recursive call caught an
                                        // exception. Its reported status decides whether the child
                                        // is skipped or whether this call throws too.
                                        switch (lParentStatus)
                                        {
                                            case Status_ReportItemLoading.ItemNotLoaded_SuccessorPresent:
                                            case Status_ReportItemLoading.ItemNotLoaded_AlreadyExistent:
                                                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()",
                                                    string.Format("ParentItemID: {0} already present after TargetReportID: {1}. Could not create Successor for ChildReportItemID: {2} ",
                                                        lParentReportItemInTargetReport.ReportItemID, aTargetReportId, lSourceItem.ReportItemID), null);
                                                aStatus = Status_ReportItemLoading.ItemNotLoaded_ParentSuccessorPresent;
                                                break;
                                            default:
                                                throw new Exception(string.Format("Could not create ParentSuccessor for ChildItemID: {0} - TargetParentItemID: {1}",
                                                    lSourceItem.ReportItemID, lParentReportItemInTargetReport.ReportItemID));
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // The parent's chain already has an item in the target report, so
                                // the new child simply points to it.
                                lParentReportItemIdInTargetReport = lParentReportItemInTargetReport.ReportItemID;
                            }
                        }

                    }
                    catch (Exception)
                    {
                        // Logs the parent-handling failure for this item and rethrows to the outer
                        // catch.
                        aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error Handling ParentItem for TargetReportItemID: {0}. ", lSourceItem.ReportItemID), null);
                        throw;
                    }

                }
                
                // ---------------------- need status? -------------------------
                if (aStatus == Status_ReportItemLoading.NoErrors)
                {
                    bool lRuleConformElseSkip = true;
                    // Deferred and Resubmission items are not carried forward under new-report
                    // rules. Because of this, the post-item handling further down only sees those
                    // statuses when aObserveNewReportRules is false.
                    if (((lSourceStatus != null && (lSourceStatus.StatusType == ReportItemStatusType.Resubmission || lSourceStatus.StatusType == ReportItemStatusType.Deferred)) ) && aObserveNewReportRules)
                    {
                        lRuleConformElseSkip = false;
                        aStatus = Status_ReportItemLoading.ItemNotLoaded_NewReportConsideratedStatus;
                    }

                    if (lRuleConformElseSkip)
                    {
                        // The new entity is built in memory only. It is added to the context in
                        // the COPY stage.
                        lNewSucessorItem = new ReportItem();
                        try
                        {
                            aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor()", string.Format("Creating new SuccessorItem for ReportItemID: {0}", lSourceItem.ReportItemID), null);

                            // Descriptive and print settings are copied from the newest source
                            // version. The fold panel height always starts at 150.
                            lNewSucessorItem.ReportItemCode = lSourceItem.ReportItemCode;
                            lNewSucessorItem.ReportItemShort = lSourceItem.ReportItemShort;
                            lNewSucessorItem.ChapterID = lSourceItem.ChapterID;
                            lNewSucessorItem.HistoricItemIdsNotToBePrinted = lSourceItem.HistoricItemIdsNotToBePrinted;
                            lNewSucessorItem.HistoricItemIdsToNotPrintImages = lSourceItem.HistoricItemIdsToNotPrintImages;
                            lNewSucessorItem.HistoricInvolvedIdsToBeCrossedThroughDateTime = lSourceItem.HistoricInvolvedIdsToBeCrossedThroughDateTime;
                            lNewSucessorItem.NotPrintWholeItem = lSourceItem.NotPrintWholeItem;
                            lNewSucessorItem.UseDayFormat = lSourceItem.UseDayFormat;
                            lNewSucessorItem.EstimatedFoldPanelHeight = 150;

                            // Chain links: RootID keeps the source's root, and PredecessorID names
                            // the source. Once saved, the new item becomes the tail that the query
                            // above finds, and the source stops being a tail.
                            lNewSucessorItem.IsRoot = false;
                            lNewSucessorItem.RootID = lSourceItem.ActualRootId;
                            lNewSucessorItem.PredecessorID = lSourceItem.ReportItemID;
                            lNewSucessorItem.ReportID = aTargetReportId;
                            lNewSucessorItem.ParentReportItemID = lParentReportItemIdInTargetReport;
                            // A sub-item under a Canceled or Completed parent in the target report
                            // takes over the parent's status text, status id and completed date
                            // instead of its own.
                            if (lNewSucessorItem.ParentReportItemID != null)
                            {
                                // The navigation is normally empty on a fresh entity, so the
                                // parent is loaded by id with its status included.
                                ReportItem lParentItemInTargetReport = lNewSucessorItem.ParentReportItem;
                                if (lParentItemInTargetReport == null)
                                {
                                    lParentItemInTargetReport = aContext.ReportItems.Include(nameof(ReportItem.ItemStatus)).FirstOrDefault(s => s.ReportItemID == lNewSucessorItem.ParentReportItemID.Value);
                                }

                                if (lParentItemInTargetReport != null)
                                {
                                    var lParentStatus = lParentItemInTargetReport.ItemStatus;
                                    if (lParentStatus == null)
                                    {
                                         lParentStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lParentItemInTargetReport.ItemStatusID);
                                    }

                                    if (lParentStatus != null)
                                    {
                                        if (lParentStatus.StatusType == ReportItemStatusType.Canceled || lParentStatus.StatusType == ReportItemStatusType.Completed)
                                        {
                                            lNewSucessorItem.StatusText = lParentItemInTargetReport.StatusText;
                                            lNewSucessorItem.ItemStatusID = lParentItemInTargetReport.ItemStatusID;
                                            lNewSucessorItem.StatusCompletedDate = lParentItemInTargetReport.StatusCompletedDate;

                                            aEnvironment.Log(ErrorLogLevel.Verbose, "ReportItem.CreateSuccessor()", "ParentItem of SubItem was Cancelled/Closed. SubItem got ParentStatus assigned.", null);
                                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.ReportItemLoaded,
                                                string.Format("ReportItem {0} loaded from Report {1} to {2} - ChildItem took Status of Parent due to Cancelled/Completed Parent", 
                                                    lSourceItem.ReportItemCode, lSourceReport.ReportCode, lTargetReport.ReportCode), null, false);
                                        }
                                    }
                                }
                            }
                            // ItemStatusID ist im Modell int (nicht int?): "noch kein Status" ist 0
                            if (lNewSucessorItem.ItemStatusID == 0)
                            {
                                lNewSucessorItem.StatusText = lSourceItem.StatusText;
                                lNewSucessorItem.ItemStatusID = lSourceItem.ItemStatusID;
                            }
                            lNewSucessorItem.SortingNumber = lSourceItem.SortingNumber;

                            // Bedingung nur true, wenn der Master auch in den Ziel-Report aufgenommen werden soll
                            if (lNewSucessorItem.ParentReportItemID == null && aContext.ReportItems.Any(s => s.ReportID == lNewSucessorItem.ReportID && s.SortingNumber == lNewSucessorItem.SortingNumber))
                            {
                                // check for unique Number and update if necessary
                                int lProposedNumber = lNewSucessorItem.SortingNumber;
                                // calculate new Sorting Number if there are items in the report
                                if (aContext.ReportItems.Any(s => s.ReportID == lNewSucessorItem.ReportID))
                                {
                                    lProposedNumber = aContext.ReportItems.Where(s => s.ReportID == lNewSucessorItem.ReportID).Max(s => s.SortingNumber) + 1;
                                }

                                lNewSucessorItem.SortingNumber = lProposedNumber;
                            }

                            // Audit fields use local time and the current user of the environment.
                            lNewSucessorItem.CreationDate = DateTime.Now;
                            lNewSucessorItem.CreatedByID = aEnvironment.CurrentUser.UserID;
                            lNewSucessorItem.LastModifiedDate = DateTime.Now;
                            lNewSucessorItem.LastModifiedByID = aEnvironment.CurrentUser.UserID;

                            // The load log records the source and target report codes. It is
                            // passed to XControllerSave.AddReportItemLogsToRoot with the new item,
                            // and a false return aborts the build.
                            List<ReportItemLog> lItemLogs = new List<ReportItemLog>();
                            lItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.Report, LogMethod.Load, LogType.ReportItemLoaded,
                                lSourceReport.ReportCode, lTargetReport.ReportCode, lTargetReport.ReportID, lTargetReport.ReportCode) );

                            if (!XControllerSave.AddReportItemLogsToRoot(aEnvironment, lNewSucessorItem, lItemLogs, aContext, out Status_ReportItemSaving sReportItemSaving))
                            {
                                throw new Exception(string.Format("Could not add ReportItemLogs to RootItemID: {0}", lSourceItem.ActualRootId));
                            }

                            WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Report, WorkLogMethod.ReportItemLoaded, 
                                string.Format("ReportItem {0} loaded from Report {1} to {2}", lSourceItem.ReportItemCode, lSourceReport.ReportCode, lTargetReport.ReportCode), null, false);

                            // The target collection may define a text block for non-root items. If
                            // it does, its RTF and plain text become the successor's content. If
                            // it does not, both content fields stay as they are on the new entity.
                            TextBlockTemplate lReportItemTextblock = null;
                            try
                            {
                                if (lTargetReport != null)
                                {
                                    var lReportCollection = aContext.ReportCollections.Include(nameof(ReportCollection.ReportItemTextblockForItemsThatAreNotRoot))
                                      .FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID);
                                    if (lReportCollection != null)
                                    {
                                        if (lReportCollection.ReportItemTextblockForItemsThatAreNotRoot != null)
                                        {
                                            lReportItemTextblock = lReportCollection.ReportItemTextblockForItemsThatAreNotRoot;
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Target ReportCollection with ReportCollectionID: {0} not found in Database.", lTargetReport.ReportCollectionID));
                                    }
                                }
                                else
                                {
                                    throw new Exception(string.Format("Target Report with ReportID: {0} not found in Database.", aTargetReportId));
                                }

                            }
                            catch (System.Exception)
                            {
                                // The log writes collection id 0 when the target report is null.
                                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error while loading ReportItemTextblockForItemsThatAreNotRoot from CollectionID: {0} from database. ", lTargetReport?.ReportCollectionID ?? 0), null);
                                throw;
                            }

                            if (lReportItemTextblock != null)
                            {
                                lNewSucessorItem.ReportItemContentRTF = lReportItemTextblock.ContentRTF;
                                lNewSucessorItem.ReportItemContentText = lReportItemTextblock.ContentText;
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure while filling the new item is logged against the source
                            // item id and rethrown.
                            aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error creating SuccessorItem and applying Data for TargetItemID: {0}. ", lSourceItem.ReportItemID), null);
                            throw;
                        }

                

                        // ---- INVOLVEDS ----
                        foreach (var lSourceInvolved in aContext.InvolvedEntities.Where(ri => ri.ReportItemID == lSourceItem.ReportItemID).ToList())
                        {
                            try
                            {
                                InvolvedEntity lNewInvolvedEntity = new InvolvedEntity();

                                lNewInvolvedEntity.DueDateActual = lSourceInvolved.DueDateActual;
                                lNewInvolvedEntity.DueDateIsToBe = lSourceInvolved.DueDateIsToBe;
                                lNewInvolvedEntity.EntityIsResponsible = lSourceInvolved.EntityIsResponsible;
                                lNewInvolvedEntity.IsPostAppointment = lSourceInvolved.IsPostAppointment;
                                lNewInvolvedEntity.PrintCompany = lSourceInvolved.PrintCompany;
                                lNewInvolvedEntity.PrintEmployee = lSourceInvolved.PrintEmployee;
                                lNewInvolvedEntity.PrintFunction = lSourceInvolved.PrintFunction;
                                lNewInvolvedEntity.ReportID = lSourceInvolved.ReportID;
                                lNewInvolvedEntity.SortingNumber = lSourceInvolved.SortingNumber;
                                lNewInvolvedEntity.StartDateActual = lSourceInvolved.StartDateActual;
                                lNewInvolvedEntity.StartDateIsToBe = lSourceInvolved.StartDateIsToBe;

                                // Every involved must reference either an employee-project-data
                                // entry or a group. A direct entry is kept as it is, a group is
                                // mapped, and an involved with neither throws.
                                if (lSourceInvolved.EmployeeProjectDataID != null)
                                {
                                    lNewInvolvedEntity.EmployeeProjectDataID = lSourceInvolved.EmployeeProjectDataID;
                                }
                                else if (lSourceInvolved.EmployeeProjectDataGroupID != null)
                                {
                                    // has to be mapped to target Group
                                    EmployeeProjectDataGroup? lSourceGruppe = aContext.EmployeeProjectDataGroups.FirstOrDefault(s => s.EmployeeProjectDataGroupID == lSourceInvolved.EmployeeProjectDataGroupID.Value);
                                    bool? lIsAllEmployeeProjectData = null;
                                    if (lSourceGruppe != null)
                                    {
                                        lIsAllEmployeeProjectData = lSourceGruppe.IsAllEmployeeProjectData;
                                        // An all-participants group belongs to one report, so it
                                        // is replaced by the target report's all-participants
                                        // group. Any other group is reused unchanged.
                                        if (lSourceGruppe.IsAllParticipants)
                                        {
                                            lSourceGruppe = aContext.EmployeeProjectDataGroups.FirstOrDefault(s => s.IsAllParticipants && s.ReportID == aTargetReportId);
                                        }
                                    }

                                    // This branch is reached only when the source group was an
                                    // all-participants group and the target report has none.
                                    // Unless the source group is flagged
                                    // all-employee-project-data, which throws, a new
                                    // all-participants group is created for the target report. It
                                    // is saved at once so its id exists.
                                    if (lSourceGruppe == null && lIsAllEmployeeProjectData != null)
                                    {
                                        // DO NOT REMOVE THIS BRANCH. GROUP MUST BE CREATED ON INVOLVED ADD TO ITEM.
                                        int? lProjectId = null;
                                        int? lTargetReportId = null;

                                        if (lIsAllEmployeeProjectData.Value)
                                        {
                                            throw new System.Exception(string.Format("GroupID: {0} in TargetReportID: {1} is AllEmployeeProjectDatas and NULL.", lSourceInvolved.EmployeeProjectDataGroupID.Value, aTargetReportId));
                                        }

                                        lTargetReportId = aTargetReportId;

                                        EmployeeProjectDataGroup lNewEmployeeProjectDataGroup = new EmployeeProjectDataGroup();
                                        //Daten kopieren
                                        lNewEmployeeProjectDataGroup.ProjectID = lProjectId;
                                        lNewEmployeeProjectDataGroup.IsAllEmployeeProjectData = lIsAllEmployeeProjectData.Value;
                                        lNewEmployeeProjectDataGroup.ReportID = lTargetReportId;
                                        lNewEmployeeProjectDataGroup.IsAllParticipants = !lIsAllEmployeeProjectData.Value;
                                        lNewEmployeeProjectDataGroup.CreatedByID = aEnvironment.CurrentUser.UserID;
                                        lNewEmployeeProjectDataGroup.CreationDate = DateTime.Now;
                                        lNewEmployeeProjectDataGroup.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                                        lNewEmployeeProjectDataGroup.LastModifiedDate = DateTime.Now;

                                        aContext.EmployeeProjectDataGroups.Add(lNewEmployeeProjectDataGroup);
                                        // SaveChanges here also commits anything else already
                                        // pending in the shared context.
                                        aContext.SaveChanges();

                                        lSourceGruppe = lNewEmployeeProjectDataGroup;
                                    }

                                    if (lSourceGruppe != null)
                                    {
                                        // this involved has a EmployeeProjectDateGorup

                                        lNewInvolvedEntity.EmployeeProjectDataGroupID = lSourceGruppe.EmployeeProjectDataGroupID;
                                    }
                                    else
                                    {
                                        // A group id that resolves to no group at all ends here.
                                        throw new Exception(string.Format("No matching group found for GroupID: {0} in TargetReportID: {1}", lSourceInvolved.EmployeeProjectDataGroupID.Value, aTargetReportId));
                                    }
                                }
                                else
                                {
                                    throw new Exception(string.Format("Involved with ID {0} is nobody! No EmployeeProjectData or EmployeeProjectDataGroup attached!", lSourceInvolved.InvolvedEntityID));
                                }

                                lNewInvolvedEntity.CreationDate = DateTime.Now;
                                lNewInvolvedEntity.CreatedByID = aEnvironment.CurrentUser.UserID;

                                lNewInvolvedEntity.LastModifiedDate = DateTime.Now;
                                lNewInvolvedEntity.LastModifiedByID = aEnvironment.CurrentUser.UserID;


                                // Involveds are attached through the navigation collection and are
                                // saved with the item in the COPY stage.
                                lNewSucessorItem.InvolvedEntities.Add(lNewInvolvedEntity);
                            }
                            catch (Exception)
                            {
                                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error handling Involved for ReportItemID: {0} - InvolvedID: {1}. ", lSourceItem.ReportItemID, lSourceInvolved.InvolvedEntityID), null);
                                throw;
                            }
                        }

                        // ------- ATTRIBUTES --------
                        foreach (var lSourceAttributeValue in aContext.ReportItemAttributeValues.Where(ri => ri.ReportItemID == lSourceItem.ReportItemID).Include(ri => ri.Attribute).ToList())
                        {
                            try
                            {
                                ReportItemAttributeValue lNewAttributeValue = new ReportItemAttributeValue();

                                lNewAttributeValue.Value = lSourceAttributeValue.Value;

                                #region handle Incremental values

                                // Incremental attributes take a newly issued value when
                                // CheckIncrementalValueAvailability succeeds. Otherwise they keep
                                // the source value.
                                if (lSourceAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    string lNewIncrementalValue = null;
                                    string lSkippedValue;

                                    if (lSourceAttributeValue.CheckIncrementalValueAvailability(aEnvironment, aContext, AttributeValueCollectionType.ReportItem, out lNewIncrementalValue, out lSkippedValue))
                                    {
                                        lNewAttributeValue.Value = lNewIncrementalValue;
                                    }

                                }

                                #endregion

                                lNewAttributeValue.AttributeID = lSourceAttributeValue.AttributeID;
                                lNewAttributeValue.CreationDate = DateTime.Now;
                                lNewAttributeValue.CreatedByID = aEnvironment.CurrentUser.UserID;
                                lNewAttributeValue.LastModifiedDate = DateTime.Now;
                                lNewAttributeValue.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                                
                                lNewSucessorItem.ReportItemAttributeValues.Add(lNewAttributeValue);
                            }
                            catch (Exception)
                            {
                                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error handling ReportItemAttributeValue for ReportItemID: {0} - AttributeValueID: {1}. ", lSourceItem.ReportItemID, lSourceAttributeValue.AttributeValueID), null);
                                throw;
                            }
                        }

                        // Runs after the item's own copied values are attached.
                        lNewSucessorItem.InheritAttributeValues(aEnvironment, aContext);

                        #region Post items
                        // Post-item handling: a Deferred successor is reset to the target
                        // collection's default Open status, falling back to any Open status, and
                        // its DeferredUntil date is cleared. For both Deferred and Resubmission,
                        // the source version is marked reactivated.
                        if (lSourceItem.ItemStatusID != null)
                        {
                            var lStatus = lSourceItem.ItemStatus;
                            // The navigation may be unloaded, so the status is fetched by id.
                            if (lStatus == null)
                            {
                                  lStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lSourceItem.ItemStatusID);
                            }

                            if (lStatus.StatusType == ReportItemStatusType.Deferred || lStatus.StatusType == ReportItemStatusType.Resubmission)
                            {
                                try
                                {
                                    //Deferred Items are reset to open
                                    //Deferred Date is reset
                                    if (lStatus.StatusType == ReportItemStatusType.Deferred)
                                    {
                                        ReportItemStatus lDefaultOpenStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.StatusType == ReportItemStatusType.Open && s.IsDefaultType == true);
                                        if (lDefaultOpenStatus == null)
                                        {
                                            aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Default OpenStatus not found in CollectionID: {0}", lTargetReport.ReportCollectionID), null);
                                            lDefaultOpenStatus = aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.StatusType == ReportItemStatusType.Open);
                                            if (lDefaultOpenStatus == null)
                                            {
                                                throw new Exception("No OpenStatus not found in CollectionID: {0}");
                                            }
                                        }
                                        lNewSucessorItem.ItemStatusID = lDefaultOpenStatus.ItemStatusID;
                                        lNewSucessorItem.DeferredUntil = null;
                                    }

                                    //adjust in source version
                                    lSourceItem.Reactivated = true;
                                    // These source changes are tracked only. They are written by
                                    // the COPY stage's SaveChanges, and the modifying user is the
                                    // environment's default user.
                                    lSourceItem.ReactivationDate = DateTime.Now;
                                    lSourceItem.LastModifiedDate = DateTime.Now;
                                    lSourceItem.LastModifiedByID = aEnvironment.DefaultUser.UserID;
                                }
                                catch (Exception)
                                {
                                    // Logs the failure in the status handling for this item and
                                    // rethrows.
                                    aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error handling DeferrredItemStatus for Successor of ReportItemID: {0}. ", lSourceItem.ReportItemID), null);
                                    throw;
                                }
                            }
                        }
                        #endregion
                    }
                }
                
                // ---- COPY ----
                if (((aStatus == Status_ReportItemLoading.NoErrors || aStatus == Status_ReportItemLoading.ItemCloned_NewPermanentItem ) && lResult && lNewSucessorItem != null))
                {
                    try
                    {
                        aContext.ReportItems.Add(lNewSucessorItem);
                        // The first save assigns ReportItemID, which CreateNormalizedItemData
                        // needs. The second save writes whatever normalization changed.
                        aContext.SaveChanges();
                        if (!XControllerSave.CreateNormalizedItemData(aEnvironment, lNewSucessorItem.ReportItemID, aContext))
                        {
                            throw new Exception("Error while Normalizing Item");
                        }
                        
                        aContext.SaveChanges();
                        // Successfull and the out successor are set only after both saves succeed.
                        aStatus = Status_ReportItemLoading.Successfull;
                        aSuccessorItem = lNewSucessorItem;
                    }
                    catch (Exception)
                    {
                        // Logs the save failure for this item and rethrows to the outer catch.
                        aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error Adding Entity to Context and SaveChanges for ReportItemID: {0}. ", lSourceItem.ReportItemID), null);
                        throw;
                    }
                }

            }
            catch (Exception ec)
            {
                // Every exception ends here and is not rethrown. A specific status already set,
                // such as ItemNotLoaded_ParentCouldNotBeLoaded, is kept, otherwise it becomes
                // UnspecifiedError. Earlier SaveChanges calls, for example a recursively created
                // parent or a new group, are not undone, and unsaved changes stay tracked in the
                // caller's context.
                aEnvironment.Log(ErrorLogLevel.Error, "ReportItem.CreateSuccessor()", string.Format("Error creating Successor for (Parameter)ReportItemID: {0} in ReportID {1}", aSourceItemId, aTargetReportId), ec);
                aStatus = aStatus == Status_ReportItemLoading.NoErrors ? Status_ReportItemLoading.UnspecifiedError : aStatus;
                lResult = false;
            }

            // True means no exception occurred. Whether an item was created is shown by aStatus
            // being Successfull with a non-null aSuccessorItem.
            return lResult;
        }

    }
}
