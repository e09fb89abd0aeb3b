/*
 * Loads everything a protocol printout needs, either for a whole report or for a single report
 * item. It fills the Entity Framework context with involved entities, images, documents, attribute
 * values and history, then sets not-mapped Binding properties on the items. The report variant
 * takes an unsorted set of items from the caller, orders its top-level items by one of three sort
 * modes and places each parent's children directly after it. Both variants then fetch image
 * binaries, attributes with their options, parent and last-child flags and an unread-comment flag,
 * and can load the project's address book. The navigation collections read later are filled
 * because the related rows were loaded into the same context first, so the load steps must run
 * before those collections are read.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DevExpress.Utils.Extensions;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        /// <summary>
        /// Loads all items for Protocol-View print. So also..
        /// 1. Load the history until a current item.
        /// 2. Get assigned user, status.
        /// 3. Load binary image data.... 
        /// </summary>
        /// <param name="aEnvironment">Current environment</param>
        /// <param name="aReportId">The report ID where all items are loaded for.</param>
        /// <param name="aSorting">The way how the items should get sorted.</param>
        /// <param name="aIncludeHistory">If the historical itemn data should be loaded also.</param>
        /// <param name="aIncludeImageBinaries">If the image binary data should be loaded also.</param>
        /// <param name="aCheckForUnreadComments">If the comments should be checked if they are unread for the current user.</param>
        /// <param name="aIncludeAddressbook">If all addressbook scontent should be included. Only usefull together with historical informaiton</param>
        /// <param name="aLoadLinkedRootTask">If the linked RootTask should get loaded.</param>
        /// <param name="aContext">The db context.</param>
        /// <param name="aIncludeInvolved">If here are any involveds, set to false to reduce querycomplexity</param>
        /// <param name="aIncludeImages">If here are any images, set to false to reduce query complexibility</param>
        /// <param name="aIncludeDocuments">If here are any documents, set to false to reduce querycomplexibility</param>
        /// <param name="aIncludeAttributes">If here are any attributes, set to false to reduce querycomplexibility</param>
        /// <returns>The loaded and sorted items for the given report</returns>
        private static List<ReportItem> LoadReportItemsForProtocolView(CurrentUserEnvironment aEnvironment, int aReportId,
            ItemSortingForReport aSorting, bool aIncludeHistory, bool aIncludeImageBinaries, bool aCheckForUnreadComments,
            bool aIncludeAddressbook, bool aLoadLinkedRootTask,
            Entities aContext, bool aIncludeInvolved, bool aIncludeImages, bool aIncludeDocuments, bool aIncludeAttributes,
            List<ReportItem> lSortedItems, HashSet<ReportItem> lReportItemsUnsorted)
        {
            // The source report's ReportCode is the upper bound for every bulk load below. The
            // lambdas read it inside the query, so the report has to exist for these loads to
            // work.
            var lSourceReport = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);
            // When the caller passes an empty set, nothing is loaded or sorted and the caller's
            // lSortedItems list is returned as it came in.
            if (lReportItemsUnsorted.Any())
            {
                if (aIncludeInvolved)
                {
                    // Load() only brings the rows into the context; the tracked items then see
                    // them in their navigation collections. The filter keeps rows of every report
                    // whose ReportCode sorts at or before the source report's code, so earlier
                    // reports' rows are included for the history.
                    aContext.InvolvedEntities.Where(s => 
                        s.ReportItem.Report.ReportCode.CompareTo(lSourceReport.ReportCode) <= 0).Load();
                }

                if (aIncludeImages)
                {
                    aContext.ReportItemImages.Where(s => 
                        s.ReportItem.Report.ReportCode.CompareTo(lSourceReport.ReportCode) <= 0).Load();
                }

                if (aIncludeDocuments)
                {
                    aContext.ReportItemDocuments.Where(s =>
                        s.ReportItem.Report.ReportCode.CompareTo(lSourceReport.ReportCode) <= 0).Load();
                }

                if (aIncludeAttributes)
                {
                    aContext.ReportItemAttributeValues.Where(s =>
                        s.ReportItem.Report.ReportCode.CompareTo(lSourceReport.ReportCode) <= 0).Load();
                }

                if (aIncludeHistory)
                {
                    // The report is queried again by the same ID and handed to the history loader
                    // together with the full unsorted set, so history is built before any sorting.
                    var lSourceReportForHostory = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId);
                    LoadItemHistoryForPrint(aContext, lReportItemsUnsorted, lSourceReportForHostory, aIncludeImageBinaries,
                        aIncludeInvolved, aIncludeImages);
                }

                //---------------------------------------------------------------------------------
                // Fortsetzung:
                // Sortierung

                if (aSorting == ItemSortingForReport.ByItemNumber)
                {
                    // Only top-level items, those with no ParentReportItemID, are sorted here;
                    // children are added later. This branch assigns a new list, so anything in the
                    // caller's list is dropped, while the two chapter modes append to it instead.
                    lSortedItems = lReportItemsUnsorted.Where(s => s.ParentReportItemID == null)
                        .OrderBy(s => s.ReportAndReportItemCode).ToList();
                }
                else if (aSorting == ItemSortingForReport.ByChapter)
                {
                    // Items are split by whether a Chapter is attached. Items without a chapter
                    // are written first, so an item with no chapter always precedes every
                    // chaptered one regardless of codes.
                    var lToplevelItemsWithoutChapter = new List<ReportItem>(
                        lReportItemsUnsorted.Where(s => s.Chapter == null));
                    var lToplevelItemsWitChapter = new List<ReportItem>(
                        lReportItemsUnsorted.Where(s => s.Chapter != null));

                    if (lToplevelItemsWithoutChapter.Any())
                    {
                        // Unchaptered top-level items are ordered by their combined report and
                        // item code, for example "R2-003" before "R2-010" when compared as
                        // strings.
                        lSortedItems.AddRange(lToplevelItemsWithoutChapter.Where(s => s.ParentReportItemID == null)
                            .OrderBy(s => s.ReportAndReportItemCode));
                    }

                    if (lToplevelItemsWitChapter.Any())
                    {
                        // Chaptered items are grouped by chapter SortingNumber, and the code
                        // breaks ties inside a chapter. Chapter 1 items come before chapter 2
                        // items even when their codes are higher.
                        lSortedItems.AddRange(lToplevelItemsWitChapter.Where(s => s.ParentReportItemID == null)
                            .OrderBy(s => s.Chapter.SortingNumber)
                            .ThenBy(s => s.ReportAndReportItemCode));
                    }
                }
                else if (aSorting == ItemSortingForReport.FreeSortingInChapter)
                {
                    var lToplevelItemsWithoutChapter = new List<ReportItem>(
                        lReportItemsUnsorted.Where(s => s.Chapter == null));
                    var lToplevelItemsWitChapter = new List<ReportItem>(
                        lReportItemsUnsorted.Where(s => s.Chapter != null));

                    if (lToplevelItemsWithoutChapter.Any())
                    {
                        // Free sorting uses the item's own SortingNumber instead of its code, both
                        // here and inside each chapter below.
                        lSortedItems.AddRange(lToplevelItemsWithoutChapter.Where(s => s.ParentReportItemID == null)
                            .OrderBy(s => s.SortingNumber));
                    }

                    if (lToplevelItemsWitChapter.Any())
                    {
                        lSortedItems.AddRange(lToplevelItemsWitChapter.Where(s => s.ParentReportItemID == null)
                            .OrderBy(s => s.Chapter.SortingNumber)
                            .ThenBy(s => s.SortingNumber));
                    }
                }

                //---------------------------------------------------------------------------------
                // Nacharbeiten der Sortierung:

                // falls Child-Items vorhanden, von unsortierter Liste anfügen
                if (lSortedItems.Any())
                {
                    // Children only come from the caller's unsorted set. A child whose parent is
                    // not among the sorted top-level items is never placed in the result.
                    if (lReportItemsUnsorted.Any(s => s.ParentReportItemID != null))
                    {
                        // The set of parent IDs lets the loop below visit only items that actually
                        // have children in the set.
                        var lParentItemIds = new HashSet<int>(lReportItemsUnsorted.Where(s => s.ParentReportItemID != null).Select(s => s.ParentReportItemID.Value));
                        // ToList snapshots the parents before insertion, because InsertRange
                        // changes lSortedItems while the loop runs. Items inserted here are not in
                        // the snapshot, so only one level of children is placed.
                        foreach (var lParentItem in lSortedItems.Where(s => lParentItemIds.Contains(s.ReportItemID)).ToList())
                        {
                            var lChildren = lReportItemsUnsorted.Where(s => s.ParentReportItemID != null && s.ParentReportItemID.Value == lParentItem.ReportItemID)
                                .OrderBy(s => s.ReportAndReportItemCode).ToList();
                            // The children go right after their parent's current position, for
                            // example [A, B] with children A.1 and A.2 of A becomes [A, A.1, A.2,
                            // B]. FindIndex compares by reference.
                            lSortedItems.InsertRange(lSortedItems.FindIndex(s => s == lParentItem) + 1, lChildren);
                        }
                    }
                }

                // Collects each distinct attribute seen on any item, so its options can be loaded
                // once after the item loop.
                var lAttributesFromItems = new HashSet<Attribute>();

                foreach (var lReportItem in lSortedItems)
                {
                    // Each image costs one untracked query for its binary, which is stored in the
                    // not-mapped property and not attached to the context.
                    if (aIncludeImageBinaries)
                    {
                        if (lReportItem.ReportItemImages != null && lReportItem.ReportItemImages.Any())
                        {
                            foreach (var lImage in lReportItem.ReportItemImages)
                            {
                                lImage.BindingNotMappedBinaryImage = 
                                    aContext.BinaryImages.AsNoTracking().FirstOrDefault(s => s.BinaryImageID == lImage.BinaryImageID);
                            }
                        }
                    }
                    
                    
                    if (lReportItem.ReportItemAttributeValues != null && lReportItem.ReportItemAttributeValues.Any())
                    {
                        foreach (var lAttValue in lReportItem.ReportItemAttributeValues)
                        {
                            // When an attribute with the same AttributeID was already loaded for
                            // an earlier value, this value is skipped. The attribute is already
                            // tracked by the context at that point.
                            if (lAttributesFromItems.Any())
                            {
                                if (lAttributesFromItems.Select(s => s.AttributeID).Contains(lAttValue.AttributeID))
                                {
                                    continue;
                                }
                            }

                            // Loads the attribute of the first value seen for each AttributeID.
                            // Both the value and its attribute are then tracked by this context.
                            aContext.Entry(lAttValue)
                                .Reference(c => c.Attribute)
                                .Load();
                            lAttributesFromItems.Add(lAttValue.Attribute);
                        }
                    }

                    // Runs one database query per item against all report items, not just the
                    // loaded set, so the flag also holds for children outside this report's set.
                    lReportItem.BindingIsParentItem = aContext.ReportItems.Any(s => s.ParentReportItemID == lReportItem.ReportItemID);
                    if (lReportItem.ChildReportItems.Any())
                    {
                        // All children are first reset and then the last child in the collection's
                        // enumeration order is flagged. This keeps the flag unique when the same
                        // children are processed more than once.
                        lReportItem.ChildReportItems.ForEach(s => s.BindingIsLastChild = false);
                        lReportItem.ChildReportItems.Last().BindingIsLastChild = true;
                    }

                    if (aCheckForUnreadComments)
                    {
                        // Comments are checked on the root item of the chain. An item that is not
                        // a root relies on RootID holding a value.
                        var lRootId = lReportItem.IsRoot ? lReportItem.ReportItemID : lReportItem.RootID.Value;
                        var lBindingUnreadCommentsPresent = false;
                        if (aContext.ReportItemComments.Any(s => s.ReportItemID == lRootId))
                        {
                            // Unread means the root has at least one comment and the current user
                            // has no read marker for that root. For example, root 17 with comments
                            // and no marker for 17 gives true. A root with no comments always
                            // gives false.
                            lBindingUnreadCommentsPresent =
                                !aContext.Users.Any(s => s.UserID == aEnvironment.CurrentUser.UserID &&
                                                      s.AlreadyReadReportItemComments.Any(c => c.ReportItemID == lRootId));
                        }

                        lReportItem.BindingUnreadCommentsPresent = lBindingUnreadCommentsPresent;
                    }

                    if (aLoadLinkedRootTask)
                    {
                        lReportItem.LoadLinkedRootTask(aEnvironment, aContext, false);
                    }
                }

                // Ganz links hinterher noch die Attribut-Optionen laden, die braucht man.
                foreach (var lAttribute in lAttributesFromItems)
                {
                    // Options are loaded once per distinct attribute rather than once per
                    // attribute value.
                    aContext.Entry(lAttribute)
                        .Collection(c => c.AttributeOptions)
                        .Load();
                }

                // Adressbuch laden
                if (aIncludeAddressbook)
                {
                    // The first sorted item's report provides the project used for the address
                    // book. The path Report, ReportCollection, Folder must resolve for that item.
                    if (lSortedItems.Any())
                    {
                        // Book the Report from the one which is first in the sorted list
                        var lTargetReport = lSortedItems.First().Report;
                        // Collects the report IDs of the sorted items and of every historic item
                        // attached to them. The HashSet removes duplicates before the list is
                        // passed on.
                        var lAllReportIds = new HashSet<int>(lSortedItems.Select(s => s.ReportID));
                        foreach (var lItems in lSortedItems.Select(s => s.BindingListAllHistoricItemsForReport))
                        {
                            lAllReportIds.UnionWith(lItems.Select(s => s.ReportID));
                        }
                        // The final false argument and the collected report IDs are passed through
                        // to the address book loader unchanged.
                        LoadAllViableCompanyAndEmployeeProjectDatasFromContext(aEnvironment, lTargetReport.ReportCollection.Folder.ProjectID, aContext, false, lAllReportIds.ToList());
                    }
                }
            }

            // The items come back in print order: top-level items in the chosen sort order, each
            // followed by its direct children sorted by code.
            return lSortedItems;
        }

        #region ReportItem (einzeln)

        /// <summary>
        /// Lädt ein einzelnes ReportItem für die Print-View. So lädt man alle Daten dazu:
        /// 1. Load the history until a current item.
        /// 2. Get assigned user, status.
        /// 3. Load binary image data. 
        /// </summary>
        /// <param name="aEnvironment">Current environment</param>
        /// <param name="aReportItemId"></param>
        /// <param name="aIncludeHistory">If the historical itemn data should be loaded also.</param>
        /// <param name="aIncludeImageBinaries">If the image binary data should be loaded also.</param>
        /// <param name="aCheckForUnreadComments">If the comments should be checked if they are unread for the current user.</param>
        /// <param name="aIncludeAddressbook">If all addressbook scontent should be included. Only usefull together with historical informaiton</param>
        /// <param name="aContext">The db context.</param>
        /// <param name="aIncludeInvolved">If here are any involveds, set to false to reduce querycomplexity</param>
        /// <param name="aIncludeImages">If here are any images, set to false to reduce query complexibility</param>
        /// <param name="aIncludeDocuments">If here are any documents, set to false to reduce querycomplexibility</param>
        /// <param name="aIncludeAttributes">If here are any attributes, set to false to reduce querycomplexibility</param>
        /// <returns></returns>
        public static ReportItem LoadReportItemForProtocoll_Basic(CurrentUserEnvironment aEnvironment,
            int aReportItemId, bool aIncludeHistory, bool aIncludeImageBinaries, bool aCheckForUnreadComments,
            bool aIncludeAddressbook, Entities aContext,
            bool aIncludeInvolved = true, bool aIncludeImages = true, bool aIncludeDocuments = true,
            bool aIncludeAttributes = true)
        {
            // Stays null when no item has the ID, and the method then returns null without loading
            // anything else.
            ReportItem lReportItem = null;
            try
            {
                // Chapter, status, the report up to its folder, and the root's report are fetched
                // in one query. The later addressbook step reads Report.ReportCollection.Folder
                // from this item.
                lReportItem = aContext.ReportItems
                    .Include(s => s.Chapter)
                    .Include(s => s.ItemStatus)
                    .Include(s => s.Report.ReportCollection.Folder)
                    .Include(s => s.Root.Report)
                    .FirstOrDefault(s => s.ReportItemID == aReportItemId);

                if (lReportItem != null)
                {
                    // Copies the historic crossed-through involved string into the property used
                    // for the report, before the history load runs.
                    lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString_ForReport = lReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString;
                    //---- Neu: ParentChildInformation Laden, die braucht man im Protokoll
                    if (lReportItem.ParentReportItemID != null)
                    {
                        // For a child item, the parent is loaded, then either the parent's root
                        // with that root's report or, for a parent without a root, the parent's
                        // own report.
                        aContext.Entry(lReportItem).Reference(s => s.ParentReportItem).Load();
                        if (lReportItem.ParentReportItem != null)
                        {
                            if (lReportItem.ParentReportItem.RootID != null)
                            {
                                aContext.Entry(lReportItem.ParentReportItem).Reference(s => s.Root).Load();
                                if (lReportItem.ParentReportItem.Root != null)
                                {
                                    aContext.Entry(lReportItem.ParentReportItem.Root).Reference(s => s.Report).Load();
                                }
                            }
                            else
                            {
                                aContext.Entry(lReportItem.ParentReportItem).Reference(s => s.Report).Load();
                            }
                        }

                        // The last child is the sibling under the same parent with the highest
                        // ReportItemCode in descending string order. Siblings "001", "002" and
                        // "003" make "003" the last. The query is untracked, so it does not
                        // replace tracked entities.
                        var lLastChild = aContext.ReportItems.AsNoTracking()
                            .Where(s => s.ParentReportItemID == lReportItem.ParentReportItemID)
                            .OrderByDescending(s => s.ReportItemCode).FirstOrDefault();
                        // False when no sibling is found or when another sibling has the highest
                        // code.
                        lReportItem.BindingIsLastChild = lLastChild != null &&
                                                         lLastChild.ReportItemID ==
                                                         lReportItem.ReportItemID;
                    }
                    //-------

                    if (aIncludeInvolved)
                    { // assignedInvolveds are built for print protocol!
                        // The loads for a single item are limited to this item's ID, unlike the
                        // report variant, which loads by report-code range.
                        aContext.InvolvedEntities.Where(s => s.ReportItemID == lReportItem.ReportItemID).Load();
                    }

                    if (aIncludeImages)
                    {
                        aContext.ReportItemImages.Where(s => s.ReportItemID == lReportItem.ReportItemID).Load();
                    }

                    if (aIncludeDocuments)
                    {
                        aContext.ReportItemDocuments.Where(s => s.ReportItemID == lReportItem.ReportItemID).Load();
                    }
                    
                    if (aIncludeAttributes)
                    {
                        aContext.ReportItemAttributeValues.Where(s => s.ReportItemID == lReportItem.ReportItemID).Load();
                    }    

                    if (aIncludeHistory)
                    {
                        var lSourceReportForHostory = aContext.Reports.FirstOrDefault(s => s.ReportID == lReportItem.ReportID);
                        // The history loader gets a one-item set and this item's own report.
                        LoadItemHistoryForPrint(aContext, new HashSet<ReportItem> { lReportItem }, lSourceReportForHostory, aIncludeImageBinaries,
                            aIncludeInvolved, aIncludeImages);
                    }
  
                    if (aIncludeImageBinaries)
                    {
                        if (lReportItem.ReportItemImages != null && lReportItem.ReportItemImages.Any())
                        {
                            foreach (var lImage in lReportItem.ReportItemImages)
                            {
                                // The binary is fetched twice: once untracked into the not-mapped
                                // property, and once as the tracked BinaryImage navigation of the
                                // image.
                                lImage.BindingNotMappedBinaryImage = aContext.BinaryImages.AsNoTracking().FirstOrDefault(s => s.BinaryImageID == lImage.BinaryImageID);
                                aContext.Entry(lImage)
                                    .Reference(c => c.BinaryImage)
                                    .Load();
                            }
                        }
                    }

                    var lAttributesFromItem = new HashSet<Attribute>();
                    if (lReportItem.ReportItemAttributeValues != null && lReportItem.ReportItemAttributeValues.Any())
                    {
                        foreach (var lAttValue in lReportItem.ReportItemAttributeValues)
                        {
                            // Unlike the report variant, the attribute is loaded for every value
                            // without skipping duplicates. The HashSet still keeps each attribute
                            // once for the option load.
                            aContext.Entry(lAttValue)
                                .Reference(c => c.Attribute)
                                .Load();
                            lAttributesFromItem.Add(lAttValue.Attribute);
                        }
                    }

                   
                    // Ganz links das Laden der Attribut-Optionen
                    foreach (var lAttribute in lAttributesFromItem)
                    {
                        aContext.Entry(lAttribute)
                            .Collection(c => c.AttributeOptions)
                            .Load();
                    }

                    // The set is only a local helper for the option load and is cleared once the
                    // options are loaded.
                    lAttributesFromItem.Clear();
                    lAttributesFromItem = null;

                    // The document binaries are loaded whenever the collection holds entries,
                    // independent of aIncludeDocuments.
                    if (lReportItem.ReportItemDocuments != null && lReportItem.ReportItemDocuments.Any())
                    {
                        foreach (var lConnection in lReportItem.ReportItemDocuments)
                        {
                            aContext.Entry(lConnection)
                                .Reference(c => c.BinaryDocument)
                                .Load();
                        }
                    }

                    // Same parent and last-child marking as in the report variant: one query for
                    // the parent flag, then a single flag on the last entry of ChildReportItems.
                    lReportItem.BindingIsParentItem = aContext.ReportItems.Any(s => s.ParentReportItemID == lReportItem.ReportItemID);
                    if (lReportItem.ChildReportItems.Any())
                    {
                        lReportItem.ChildReportItems.ForEach(s => s.BindingIsLastChild = false);
                        lReportItem.ChildReportItems.Last().BindingIsLastChild = true;
                    }

                    if (aCheckForUnreadComments)
                    {
                        // The root ID and the read-marker check follow the same rule as the report
                        // variant.
                        var lRootId = lReportItem.IsRoot ? lReportItem.ReportItemID : lReportItem.RootID.Value;
                        var lBindingUnreadCommentsPresent = false;
                        if (aContext.ReportItemComments.Any(s => s.ReportItemID == lRootId))
                        {
                            lBindingUnreadCommentsPresent =
                                !aContext.Users.Any(s => s.UserID == aEnvironment.CurrentUser.UserID &&
                                                      s.AlreadyReadReportItemComments.Any(
                                                          c => c.ReportItemID == lRootId));
                        }

                        lReportItem.BindingUnreadCommentsPresent = lBindingUnreadCommentsPresent;
                    }

                    // Adressbuch laden
                    if (aIncludeAddressbook)
                    {
                        var lAllReportIds = new List<int>();
                        var lTargetReport = lReportItem.Report;
                        // Includes every report in the same collection whose ReportCode sorts at
                        // or before this item's report. The address book therefore covers the
                        // earlier reports as well.
                        lAllReportIds.AddRange(aContext.Reports.Where(s =>
                            s.ReportCollectionID == lTargetReport.ReportCollectionID &&
                            s.ReportCode.CompareTo(lTargetReport.ReportCode) <= 0).Select(s => s.ReportID));

                        // The address book is loaded only when an involved entry points to an
                        // EmployeeProjectData or group by ID whose navigation is still null,
                        // meaning it is not yet in the context.
                        var lLoadAdressbook = false;
                        // Falls bei einem Involved entEmployeeProjectData == null und entEmployeeProjectDataGroup == null ist
                        if (lReportItem.InvolvedEntities.Any(s =>
                            (s.EmployeeProjectDataID != null && s.EmployeeProjectData == null) ||
                            (s.EmployeeProjectDataGroupID != null && s.EmployeeProjectDataGroup == null)))
                        {
                            // The item's own involved entries are checked first. Only if none is
                            // missing are the historic items' involved entries checked.
                            lLoadAdressbook = true;
                        }
                        else if(lReportItem.BindingListAllHistoricItemsForReport.Any(s => s.InvolvedEntities.Any(i => 
                                    (i.EmployeeProjectDataID != null && i.EmployeeProjectData == null) ||
                                    (i.EmployeeProjectDataGroupID != null && i.EmployeeProjectDataGroup == null))))
                        {
                            lLoadAdressbook = true;
                        }
                        
                        if (lLoadAdressbook)
                        {
                            // The project ID comes from the item's report folder, which the
                            // initial Include made available.
                            LoadAllViableCompanyAndEmployeeProjectDatasFromContext(aEnvironment,
                                lTargetReport.ReportCollection.Folder.ProjectID, aContext, false, lAllReportIds);
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                // Any failure during the load is logged under this method's name with the
                // exception attached.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerDataLoad.LoadReportItemForProtocoll_Basic",
                    "Error while fetching ReportItem.", lException);
                // The exception is rethrown with its original stack, so callers still see the
                // failure after it has been logged.
                throw;
            }

            // A fully loaded item, or null when the ID did not match any report item.
            return lReportItem;
        }

        #endregion ReportItem (einzeln)
    }
}
