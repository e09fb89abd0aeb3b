/*
 * Copies the open deferred and resubmission items of a report chain into the last report of that
 * chain, inside a single database transaction. It first drops candidates that already have a
 * successor, and optionally narrows the rest to the requested ids. It then builds an ordered load
 * list, pulling in parent items the target report lacks so that sub-items can be attached. Each
 * item on that list becomes a new report item with copied fields, involved entities and attribute
 * values, is linked to its source and is saved at once. All errors are caught and reported through
 * the return value and aStatus, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using System.Runtime.Serialization.Json;
using System.Data.SqlClient;
using System.Data.SqlClient;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        /// <summary>
        /// Handles Deferred Items and ResubmissionItems and adds them to the Report if its the last Report in the Chain.
        /// </summary>
        public static bool HandleDeferredAndResubmissionReportItems(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, out List<ReportItem> aReportItemsAdded, 
            out Status_ReportItemSaving aStatus, List<int> aReportItemIdsToLoad = null, System.Data.Entity.DbContextTransaction aDbtransaction = null)
        {
            // Starts as true and turns false in every catch that runs, so the method returns true
            // only if nothing threw.
            bool No_Error = true;
            aStatus = Status_ReportItemSaving.NoErrors;
            // Collects each copy created in this run. Later sub-items also search this list for
            // their parent, so its content matters during the loop, not just as the result.
            aReportItemsAdded = new List<ReportItem>();

            // A transaction passed by the caller is reused and left to the caller to commit or
            // roll back. Otherwise the method opens its own, which it alone commits, rolls back
            // and disposes below.
            System.Data.Entity.DbContextTransaction eTransaction = (aDbtransaction != null) ? aDbtransaction : aContext.Database.BeginTransaction();

            try
            {
                // Runs only when no report names this one as its predecessor, which means it is
                // the last report in the chain. Otherwise nothing is loaded, the method returns
                // true and aReportItemsAdded stays empty.
                if (!aContext.Reports.Any(s => s.PredecessorID == aReportId))
                {
                    aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Preparing Deferred/Resubmission Items for ReportID: {0}.", aReportId));
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Flow, "Starting to handle Deferred/Resubmission Items.", aReportId);
                    // The target report supplies the collection id for statuses and text blocks,
                    // and it receives every new item.
                    var lTargetReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);

                    List<ReportItem> lDeferredAndResubmissionItems = XControllerDataLoad.GetDeferredOrResubmissionItemsInReportChain(aEnvironment, aContext, lTargetReport, true);

                    // Iterates over a ToList copy so that items can be removed from the original
                    // list inside the loop without breaking the enumerator.
                    foreach (ReportItem lReportItem in lDeferredAndResubmissionItems.ToList())
                    {
                        if (aContext.ReportItems.Any(s => s.PredecessorID == lReportItem.ReportItemID))
                        {
                            lReportItem.Reactivated = true;
                            lDeferredAndResubmissionItems.Remove(lReportItem);
                            WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Flow, "Deferred/Resubmission Item not loaded due to already existing Successor - Reactivated set true.", lReportItem.ReportItemID);
                        }
                    }

                    #region Determine ReportItems to be loaded

                    if (lDeferredAndResubmissionItems != null)
                    {
                        if (lDeferredAndResubmissionItems.Any())
                        {
                            // A null or empty id list means every remaining candidate is loaded.
                            // Otherwise the candidates are intersected with it: candidates {5, 7,
                            // 9} with ids {7, 11} leave only item 7.
                            if (aReportItemIdsToLoad != null && aReportItemIdsToLoad.Any())
                            {
                                lDeferredAndResubmissionItems = lDeferredAndResubmissionItems.Where(s => aReportItemIdsToLoad.Contains(s.ReportItemID)).ToList();
                            }


                            // Despite its name, this is the whole ordered load list. It takes the
                            // non-root items sorted by code first, then any missing parents
                            // fetched below, then the remaining parentless items. The copy loop
                            // follows this order.
                            List <ReportItem> lChildItems = new List<ReportItem>();

                            //Parent of Child Items are Deferred/Resubmission, loaded(original) or in report(not loaded)
                            if (lDeferredAndResubmissionItems.Any(s => s.ParentReportItemID != null))
                            {
                                try
                                {
                                    #region Handle ChildItems

                                    lChildItems.AddRange(lDeferredAndResubmissionItems.Where(s => s.IsRoot == false).OrderBy(s => s.ReportItemCode).ToList());

                                    // Root ids that count as already present: the parents and
                                    // roots of the items to load, plus the chain roots of the
                                    // top-level items already in the target report.
                                    List<int> lAllParentItemIds = new List<int>();

                                    if (lChildItems.Any(s => s.ParentReportItemID != null))
                                    {
                                        lAllParentItemIds.AddRange(lChildItems.Where(s => s.ParentReportItemID != null).Select(s => s.ParentReportItemID.Value).ToList());
                                    }

                                    if (lChildItems.Any(s => s.IsRoot == false))
                                    {
                                        // Relies on every non-root item having a RootID. A null
                                        // would throw, and the outer catch would abort the whole
                                        // run.
                                        lAllParentItemIds.AddRange(lChildItems.Where(s => s.IsRoot == false).Select(s => s.RootID.Value).ToList());

                                    }

                                    //Non-Deferred/Resubmission items - ChildItems with no parents in Deferred/Resubmission
                                    //Find all Root items of non-Deferred/Resubmission items
                                    if (aContext.ReportItems.Any(s => s.ReportID == aReportId && s.ParentReportItemID == null))
                                    {
                                        // For a top-level item in the target report that is itself
                                        // a root, the item's own id is the chain root.
                                        if (aContext.ReportItems.Any(s => s.ReportID == aReportId && s.ParentReportItemID == null && s.IsRoot))
                                        {
                                            lAllParentItemIds.AddRange(aContext.ReportItems.Where(s => s.ReportID == aReportId && s.ParentReportItemID == null && s.IsRoot).Select(s => s.ReportItemID).ToList());
                                        }

                                        if (aContext.ReportItems.Any(s => s.ReportID == aReportId && s.ParentReportItemID == null && s.IsRoot == false))
                                        {
                                            // Copies made by this method have IsRoot false, so
                                            // their RootID identifies the chain they belong to.
                                            lAllParentItemIds.AddRange(aContext.ReportItems.Where(s => s.ReportID == aReportId && s.ParentReportItemID == null && s.IsRoot == false).Select(s => s.RootID.Value));
                                        }
                                    }

                                    // Holds the chain root of each parent of an item to load.
                                    // These are the roots that must be present before the children
                                    // can be attached.
                                    List<int> lParentIdsOfItemsToLoad = new List<int>();

                                    if (lDeferredAndResubmissionItems.Any(s => s.ParentReportItemID != null))
                                    {
                                        // Uses the ParentReportItem navigation of each item. Null
                                        // entries are skipped by the filters below.
                                        IEnumerable<ReportItem> lParentItemsOfItemsToLoad = lDeferredAndResubmissionItems.Where(s => s.ParentReportItemID != null).Select(s => s.ParentReportItem);

                                        if (lParentItemsOfItemsToLoad.Any(s => s != null && s.IsRoot))
                                        {
                                            lParentIdsOfItemsToLoad.AddRange(lParentItemsOfItemsToLoad.Where(s => s != null && s.IsRoot).Select(s => s.ReportItemID));
                                        }

                                        if (lParentItemsOfItemsToLoad.Any(s => s != null && s.IsRoot == false))
                                        {
                                            // A parent that is not a root contributes its RootID.
                                            // A parent 12 with RootID 4, for example, contributes
                                            // 4.
                                            lParentIdsOfItemsToLoad.AddRange(lParentItemsOfItemsToLoad.Where(s => s != null && s.IsRoot == false).Select(s => s.RootID.Value));
                                        }
                                    }

                                    List<int> lChildItemParentIdsToBeOrphaned = new List<int>();

                                    // A needed root missing from lAllParentItemIds means the
                                    // target report and the loaded items have nothing to attach
                                    // those children to. Example: a child whose parent's root is
                                    // 40, when no collected id equals 40, leads to item 40 being
                                    // fetched.
                                    if (lParentIdsOfItemsToLoad.Any(s => !lAllParentItemIds.Contains(s)))
                                    {
                                        foreach (int lOrphanedParentId in lParentIdsOfItemsToLoad.Where(s => !lAllParentItemIds.Contains(s)))
                                        {
                                            // Eager-loads the status, involved entities, report
                                            // and the parent and root chains, because the copy
                                            // loop reads ItemStatus and InvolvedEntities from
                                            // every item on the load list.
                                            ReportItem lOrphanedParentReportItem = aContext.ReportItems.Include(s => s.ItemStatus).Include(s => s.InvolvedEntities).Include(w => w.Report)
                                                .Include(x => x.Root.Report).Include(x => x.ParentReportItem.Report).Include(x => x.ParentReportItem.Root.Report).FirstOrDefault(t => t.ReportItemID == lOrphanedParentId);

                                            if(lOrphanedParentReportItem != null)
                                            {
                                                aEnvironment.Log(ErrorLogLevel.WARNING, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Resubmission/Deferred Item was missing parent, added ReportItemID: {0} to be loaded.", lOrphanedParentId));
                                                // The fetched root is appended after the sorted
                                                // non-root items and is copied like any other loaded
                                                // item.
                                                lChildItems.Add(lOrphanedParentReportItem);
                                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Flow,
                                                    "Deferred/Resubmission Item without Parent found, added ReportItem with Id: " + lOrphanedParentReportItem.ReportItemID.ToString(), aReportId);
                                            }
                                            else
                                            {
                                                aEnvironment.Log(ErrorLogLevel.WARNING, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Resubmission/Deferred Item is missing Parent, Items with ParentItemID {0} removed from loading to prevent orphaning.", lOrphanedParentId));
                                                lChildItemParentIdsToBeOrphaned.Add(lOrphanedParentId);
                                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Flow,
                                                    "Deferred/Resubmission Item without Parent found, no matching ParentId found: " + lOrphanedParentId, aReportId);
                                            }
                                        }
                                    }
                                    // Adds the parentless candidates after everything else,
                                    // skipping those already on the list so that none is copied
                                    // twice.
                                    lChildItems.AddRange(lDeferredAndResubmissionItems.Where(s => s.ParentReportItemID == null && !lChildItems.Contains(s)).OrderBy(s => s.ReportItemCode).ToList());
                                    #endregion
                                }
                                catch (Exception)
                                {
                                    aEnvironment.Log(ErrorLogLevel.WARNING, "XControllerSave.HandleDeferredAndResubmissionReportItems", "Error while handling ChildItems.");
                                    throw;
                                }
                            }
                            //Only original RootItems - all children are also in Deferred/Resubmission and lChildItems need to be added before
                            else
                            {
                                // None of the items to load has a parent here, so only root items
                                // are taken, ordered by code.
                                lChildItems.AddRange(lDeferredAndResubmissionItems.Where(s => s.IsRoot).OrderBy(s => s.ReportItemCode).ToList());
                            }
                            #endregion

                            #region Prepare addition and handle origin items for ParentRootHierarchy
                            // Fetched once per run. It is the status given to every copied item
                            // whose source is not a resubmission item.
                            ReportItemStatus lDefaultDeferredStatus = ReportItemStatus.GetOrCreateDefaultOpenStatus(lTargetReport.ReportCollectionID, aContext, false);

                            foreach (var lItemToLoad in lChildItems)
                            {
                                try
                                {
                                    ReportItem lDirectParent = null;

                                    // A sub-item needs a parent inside the target report.
                                    // Top-level copies keep lDirectParent null and get no
                                    // ParentReportItemID.
                                    if (lItemToLoad._IsSubReportItem)
                                    {
                                        int lDirectParentId = lItemToLoad.ParentReportItemID.Value;
                                        int lRootId = 0;

                                        var lParentItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lDirectParentId);

                                        if (lParentItem != null)
                                        {
                                            // Resolves the chain root of the source parent. A root
                                            // parent gives its own id; parent 12 with RootID 4
                                            // gives 4. If the parent is not found, lRootId stays
                                            // 0.
                                            lRootId = (lParentItem.IsRoot) ? lParentItem.ReportItemID : lParentItem.RootID.Value;
                                        }
                                        // Looks first among this run's copies. Copies keep the
                                        // original chain root as RootID, so an earlier copy from
                                        // root 4 matches through RootID == 4 and becomes the new
                                        // parent.
                                        lDirectParent = aReportItemsAdded.FirstOrDefault(s => s.ReportItemID == lDirectParentId || s.ReportItemID == lRootId || s.RootID == lRootId);

                                        if (lDirectParent == null)
                                        {
                                            // Falls back to items already stored in the target
                                            // report from the same chain. Copies saved in earlier
                                            // iterations are included here too, because each one
                                            // is saved right away.
                                            lDirectParent = aContext.ReportItems.FirstOrDefault(s => (s.ReportItemID == lRootId || s.RootID == lRootId) && s.ReportID == lTargetReport.ReportID);
                                        }
                                        if (lDirectParent == null)
                                        {
                                            // Aborts the whole run. The outer catch sets the error
                                            // status and rolls back the transaction if the method
                                            // opened it.
                                            throw new Exception("ChildItems found which have no ParentItems in target Report");
                                        }

                                    }

                                    LogType lLogType = LogType.RESUBMISSION_ITEM_ADDED_TO_REPORT;
                                    // A resubmission item keeps its DeferredUntil date and gets
                                    // the resubmission log type. A deferred item instead gets the
                                    // deferred log type and a cleared date, because it returns as
                                    // an open item.
                                    DateTime? lDeferredUntilValue = lItemToLoad.DeferredUntil;

                                    if (lItemToLoad.ItemStatus.StatusType == ReportItemStatusType.Deferred)
                                    {
                                        lLogType = LogType.DEFERRED_TO_A_ITEM_ADDED_TO_REPORT;
                                        lDeferredUntilValue = null;
                                    }

                                    // The log entry refers to the target report id, so the source
                                    // chain records where the item went.
                                    var eReportItemLog = new ReportItemLog(aEnvironment, LogModule.REPORT_ITEM, LogMethod.SAVE, lLogType, string.Empty, string.Empty,
                                        aReportId, null, aContext);

                                    // The log is attached to the chain of the source item. aStatus
                                    // takes whatever this call reports, and a later exception
                                    // still overwrites it with the error status.
                                    AddReportItemLogsToRoot(aEnvironment, lItemToLoad, new List<ReportItemLog> { eReportItemLog }, aContext, out aStatus);

                                    // Builds the copy as a non-root member of the source's chain.
                                    // RootID is the source's own id if the source is a root,
                                    // otherwise its RootID. PredecessorID points at the source.
                                    // Text fields are reset below, not copied.
                                    var lReportItem = new ReportItem
                                    {
                                        CreationDate = DateTime.Now,
                                        CreatedByID = aEnvironment.CurrentUserId,
                                        LastModifiedByID = aEnvironment.CurrentUserId,
                                        ReportItemCode = lItemToLoad.ReportItemCode,
                                        ReportItemShort = lItemToLoad.ReportItemShort,
                                        ChapterID = lItemToLoad.ChapterID,
                                        DeferredUntil = lDeferredUntilValue,
                                        HistoricItemIdsToNotBePrintedAsString = lItemToLoad.HistoricItemIdsToNotBePrintedAsString,
                                        HistoricItemIdsToNotPrintImagesAsString = lItemToLoad.HistoricItemIdsToNotPrintImagesAsString,
                                        HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString = lItemToLoad.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString,
                                        NotPrintWholeItem = lItemToLoad.NotPrintWholeItem,
                                        IsRoot = false,
                                        RootID = (lItemToLoad.IsRoot) ? lItemToLoad.ReportItemID : lItemToLoad.RootID,
                                        PredecessorID = lItemToLoad.ReportItemID,
                                        UseDayFormat = lItemToLoad.UseDayFormat,
                                        ChangesWereMade = false,
                                        EstimatedFoldPanelHeight = 150f,
                                        ParentReportItemID = (lDirectParent != null) ? lDirectParent.ReportItemID : (int?)null
                                    };

                                    //if ResubmissionItem status is not changed - otherwise push back to Open
                                    if (lItemToLoad.ItemStatus.StatusType == ReportItemStatusType.Resubmission)
                                    {
                                        // A resubmission item keeps its status and its localized
                                        // status text unchanged.
                                        lReportItem.ItemStatusID = lItemToLoad.ItemStatus.ItemStatusID;
                                        lReportItem.StatusText = lItemToLoad.ItemStatus.LocalizedItemStatusName;
                                    }
                                    else
                                    {
                                        // A deferred item, or any other status, is set back to the
                                        // collection's default open status.
                                        lReportItem.ItemStatusID = lDefaultDeferredStatus.ItemStatusID;
                                        lReportItem.StatusText = lDefaultDeferredStatus.LocalizedItemStatusName;
                                    }

                                    // Queried once per item. The collection's root text block, if
                                    // one exists, becomes the starting content of every copy.
                                    var lReportItemTextblockForRoot = aContext.ReportCollections.Include(s => s.ReportItemTextblockForRoot)
                                        .FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID).ReportItemTextblockForRoot;

                                    if (lReportItemTextblockForRoot != null)
                                    {
                                        lReportItem.ReportItemContentRTF = lReportItemTextblockForRoot.ContentRTF;
                                        lReportItem.ReportItemContentText = lReportItemTextblockForRoot.ContentText;
                                    }
                                    else
                                    {
                                        lReportItem.ReportItemContentRTF = String.Empty;
                                        lReportItem.ReportItemContentText = String.Empty;
                                    }

                                    // Free text and comments begin empty on the copy. Only code,
                                    // short text, chapter, print settings and the historic id
                                    // strings carry over.
                                    lReportItem.ReportItemFreeTextRTF = String.Empty;
                                    lReportItem.ReportItemFreeText = String.Empty;
                                    lReportItem.ReportItemComment = String.Empty;
                                    lReportItem.ReportItemCommentRTF = String.Empty;

                                    // The copy is only tracked at this point. It gets its id at
                                    // the SaveChanges call at the end of this iteration.
                                    lTargetReport.ReportItems.Add(lReportItem);
                                    #region Involved Handling
                                    // Each involved entity becomes a new row owned by the copy.
                                    // Dates, print flags and sort order are copied, and creator
                                    // and modifier are set to the current user.
                                    foreach (var lInvolved in lItemToLoad.InvolvedEntities)
                                    {
                                        try
                                        {
                                            InvolvedEntity lOriginalInvolved = new InvolvedEntity();
                                            lOriginalInvolved.CreatedByID = aEnvironment.CurrentUserId;
                                            lOriginalInvolved.CreationDate = DateTime.Now;
                                            lOriginalInvolved.DueDateActual = lInvolved.DueDateActual;
                                            lOriginalInvolved.DueDateIsToBe = lInvolved.DueDateIsToBe;
                                            lOriginalInvolved.EmployeeProjectDataGroupID = lInvolved.EmployeeProjectDataGroupID;
                                            lOriginalInvolved.EmployeeProjectDataID = lInvolved.EmployeeProjectDataID;
                                            lOriginalInvolved.EntityIsResponsible = lInvolved.EntityIsResponsible;
                                            lOriginalInvolved.IsPostAppointment = lInvolved.IsPostAppointment;
                                            lOriginalInvolved.LastModifiedByID = aEnvironment.CurrentUserId;
                                            lOriginalInvolved.PrintCompany = lInvolved.PrintCompany;
                                            lOriginalInvolved.PrintAbbreviation = lInvolved.PrintAbbreviation;
                                            lOriginalInvolved.PrintEmployee = lInvolved.PrintEmployee;
                                            lOriginalInvolved.PrintFunction = lInvolved.PrintFunction;
                                            lOriginalInvolved.SortingNumber = lInvolved.SortingNumber;
                                            lOriginalInvolved.StartDateActual = lInvolved.StartDateActual;
                                            lOriginalInvolved.StartDateIsToBe = lInvolved.StartDateIsToBe;

                                            lReportItem.InvolvedEntities.Add(lOriginalInvolved);
                                        }
                                        catch (Exception)
                                        {
                                            No_Error = false;
                                            aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Error while handling Involved InvolvedID: {0}.", lInvolved.InvolvedEntityID));
                                            throw;
                                        }
                                    }
                                    #endregion Involved Handling
                                    #region ReportItemAttributeValue Handling and removal of Planning Values
                                    foreach (ReportItemAttributeValue lReportItemAttributeValue in lItemToLoad.ReportItemAttributeValues)
                                    {
                                        try
                                        {
                                            // Unlike involved entities, attribute values keep
                                            // their original creation and modification dates and
                                            // users.
                                            var lNewReportItemAttributeValue = new ReportItemAttributeValue()
                                            {
                                                Value = lReportItemAttributeValue.Value,
                                                AttributeID = lReportItemAttributeValue.AttributeID,
                                                CreationDate = lReportItemAttributeValue.CreationDate,
                                                LastModifiedDate = lReportItemAttributeValue.LastModifiedDate,
                                                CreatedByID = lReportItemAttributeValue.CreatedByID,
                                                LastModifiedByID = lReportItemAttributeValue.LastModifiedByID,
                                            };

                                            lReportItem.ReportItemAttributeValues.Add(lNewReportItemAttributeValue);
                                        }
                                        catch (Exception)
                                        {
                                            No_Error = false;
                                            aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Error while handling ReportItemAttributeValue ValueId: {0}.", lReportItemAttributeValue.AttributeValueID));
                                            throw;
                                        }
                                    }
                                    #endregion
                                    // The source is marked reactivated and time-stamped, and this
                                    // is saved in the same SaveChanges as its copy.
                                    lItemToLoad.Reactivated = true;
                                    lItemToLoad.ReactivationDate = DateTime.Now;

                                    aReportItemsAdded.Add(lReportItem);
                                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.ReportItem, WorkLogMethod.Flow, string.Format("Deferred/Resubmission Item added to ReportId: {0}", aReportId), lItemToLoad.ReportItemID);

                                    try
                                    {                                        
                                        // Saves once per item, inside the same transaction, so the
                                        // copy's id exists before the next item looks for its
                                        // parent. A failure is logged and rethrown to the outer
                                        // catch.
                                        aContext.SaveChanges();
                                    }
                                    catch (Exception)
                                    {
                                        aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", "Error during save changes for ItemToLoadID: " + lItemToLoad.ReportItemID.ToString());
                                        throw;
                                    }
                                }
                                catch (Exception)
                                {
                                    No_Error = false;
                                    aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Error while handling Deferred/Resubmission ReportItemID: {0}.", lItemToLoad.ReportItemID));
                                    throw;
                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    aEnvironment.Log(ErrorLogLevel.INFO, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Started from ReportID: {0}. Report is not last in chain, no items loaded.", aReportId));
                    WorkLogger.Instance.LogBulkAppend(WorkLogModule.Report, WorkLogMethod.Flow, "Report is not last in Chain, no items loaded.", aReportId);
                }

                // Flushes the bulk work-log entries in both branches, before the transaction is
                // committed.
                WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                // Commits only a transaction this method opened. A transaction supplied by the
                // caller stays open for the caller.
                if (aDbtransaction == null)
                {
                    try
                    {
                        aContext.CommitAndDispose(eTransaction);
                    }
                    catch (Exception)
                    {
                        aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", "Error during commit.");
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here and is not rethrown. The caller learns of it only from
                // the false return value and the error status.
                No_Error = false;
                aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
                aEnvironment.Log(ErrorLogLevel.DEBUG, "XControllerSave.HandleDeferredAndResubmissionReportItems", string.Format("Error while saving new items. {0}", ex));
                // With a caller's transaction, nothing is rolled back here, so the caller must
                // check the return value and decide what to do.
                if (aDbtransaction == null)
                {
                    RollbackTransactions(eTransaction);
                }
            }
            finally
            {
                // Disposes a transaction opened here after it has been committed or rolled back. A
                // transaction supplied by the caller is never disposed here.
                if (aDbtransaction == null && eTransaction != null)
                {
                    eTransaction.Dispose();
                }
            }
            // True when the run completed, including when the report is not last in the chain and
            // nothing was loaded.
            return No_Error;
        }
    }
}
