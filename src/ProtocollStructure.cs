/*
 * Builds and keeps up to date an ordered list of ProtocolStructureElement entries that lays out
 * one report. Cover elements come first, then chapters with their report items, then end-of-report
 * elements and the footer. CreateStructureByReport fills Structure from an Entities context and
 * records the collection ID, project ID and lock flag that every element created afterwards
 * copies. The other public methods patch that same list in place when items or chapters are added,
 * removed, replaced or re-sorted, mostly by scanning Structure for an insert position rather than
 * rebuilding it. Nearly every member reads Structure, so it must be built before use, and it is
 * null after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using Gartetix.GartetixX.Data.Models.Interceptors;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Structure is flat at the top level: list position is the layout order, and the chapter a
    /// report item belongs to is shown only by which Chapter element precedes it. Child report
    /// items can also be held in a parent element's SubElements. Several methods look only at the
    /// top level, so they do not see an item that lives only in a SubElements list.
    /// </summary>
    public class ProtocollStructure
    {
        /// <summary>
        /// Set by Dispose(bool) so that a second call does nothing.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Top-level elements in layout order. ElementId values repeat across types (Header,
        /// ReportCoreData and Footer all carry the report ID), so a match on ElementId alone can
        /// hit an element of another type.
        /// </summary>
        public List<ProtocolStructureElement> Structure { get; set; }
        /// <summary>
        /// Copied from the report in CreateStructureByReport and written into CollectionId of each
        /// element made later. It is also the key for ReportCollectionSettings lookups, since those
        /// settings share the collection's ID.
        /// </summary>
        public int ReportCollectionId { get; set; }
        /// <summary>
        /// Project of the report's folder, copied into each element's ProjectId.
        /// </summary>
        public int ProjectId { get; set; }
        /// <summary>
        /// Number of reports sharing this report's RootID whose ReportCode sorts at or before its
        /// own; stays 0 for a root report.
        /// </summary>
        public int StructureHasHistoryCount { get; set; }
        /// <summary>
        /// True when some report names this one as PredecessorID. Every element built in this class
        /// copies it into ElementIsLocked or the constructor's lock argument.
        /// </summary>
        public bool LockedDueToSuccessorReports { get; set; }
        /// <summary>
        /// Cover-area element types. Participants appears here and in _endStructureElements because
        /// CreateStructureByReport places it at either end, depending on
        /// PrintParticipantMailingListAtEndOfProtocol.
        /// </summary>
        private static StructureElementType[] _coverStructureElements = { StructureElementType.Participants, StructureElementType.Header, StructureElementType.ReportCoreData, StructureElementType.TextBlockOnCover };
        private static StructureElementType[] _bodyStructureElements = { StructureElementType.ReportItemHeader, StructureElementType.ReportItem, StructureElementType.TextBlockBeforeItems, StructureElementType.Chapter };
        /// <summary>
        /// Once AddReportItemToStructure is inside the target chapter, it stops searching for an
        /// insert position at any of these types, so a new item does not land after the end text,
        /// the trailing participants or the footer.
        /// </summary>
        private static StructureElementType[] _endStructureElements = { StructureElementType.Participants, StructureElementType.TextBlockEndOfReport, StructureElementType.Footer };

        /// <summary>
        /// These views are deferred LINQ queries. Each enumeration re-filters the current
        /// Structure, so they reflect later inserts and removals, and they throw once Dispose has
        /// set Structure to null. MainBodyStructure keeps chapter and item elements in their list
        /// order.
        /// </summary>
        public IEnumerable<ProtocolStructureElement> MainBodyStructure => Structure.Where(s => s.Type == StructureElementType.Chapter || s.Type == StructureElementType.ReportItem);
        public IEnumerable<ProtocolStructureElement> ChapterStructure => Structure.Where(s => s.Type == StructureElementType.Chapter);
        public IEnumerable<ProtocolStructureElement> ReportItemStructure => Structure.Where(s => s.Type == StructureElementType.ReportItem);

        /// <summary>
        /// Leaves Structure null; callers must assign it or call CreateStructureByReport before
        /// using any other member.
        /// </summary>
        public ProtocollStructure() { }
        /// <summary>
        /// Builds the structure immediately; the flags have the same meaning as in
        /// CreateStructureByReport.
        /// </summary>
        public ProtocollStructure(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, bool aAddEmptyElements, bool aOverrideAddEmptyChapters = false)
        {
            CreateStructureByReport(aEnvironment, aReportId, aContext, aAddEmptyElements, aOverrideAddEmptyChapters);
        }

        /// <summary>
        /// Replaces Structure with a fresh list built from the database. aAddEmptyElements forces
        /// the optional cover text, before-items text, end text and participant elements even when
        /// they have no content. aOverrideAddEmptyChapters adds chapter elements regardless of
        /// content and title settings; under item-number sorting it adds a single chapter element
        /// with ID 0. The resulting order is Header, ReportCoreData, optional Participants,
        /// optional cover text, optional before-items text, ReportItemHeader, the chapter and item
        /// block, optional end text, optional Participants, Footer.
        /// </summary>
        public void CreateStructureByReport(CurrentUserEnvironment aEnvironment, int aReportId, Entities aContext, bool aAddEmptyElements, bool aOverrideAddEmptyChapters = false)
        {
            Structure = new List<ProtocolStructureElement>();
            RtfColumnRemovingInterceptor lInterceptor = null;

            // The interceptor is registered through DbInterception, which in Entity Framework 6
            // applies process-wide to every context, and only when the connection is a
            // SqlConnection. The finally block removes it under the same test, so it does not stay
            // registered after an exception.
            if (aContext.Database.Connection is System.Data.SqlClient.SqlConnection)
            {
                lInterceptor = new RtfColumnRemovingInterceptor();
                DbInterception.Add(lInterceptor);
            }
            try
            {
            //folder has to be included as well
            Report lReport = aContext.Reports.Include(s => s.ReportTextBlocks).Include(s => s.ParticipantMailingItems).Include(s => s.ReportCollection.Folder).FirstOrDefault(s => s.ReportID == aReportId);
            // If no report has aReportId, lReport is null and the following lines fail. The
            // finally block still unregisters the interceptor before the exception propagates.
            LockedDueToSuccessorReports = aContext.Reports.AsNoTracking().Any(s => s.PredecessorID == lReport.ReportID);
            ReportCollectionId = lReport.ReportCollectionID;
            // Needs ReportCollection.Folder to be loaded, which the Include chain in the query
            // above provides.
            ProjectId = lReport.ReportCollection.Folder.ProjectID;
            StructureHasHistoryCount = 0;

            if (!lReport.IsRoot)
            {
                // Counts the reports sharing this report's RootID whose ReportCode is less than or
                // equal to its own, this report included. For example, reports coded "1", "2" and
                // "3" under one RootID give 3 for the report coded "3".
                StructureHasHistoryCount = aContext.Reports.AsNoTracking().Where(s => s.RootID == lReport.RootID && s.ReportCode.CompareTo(lReport.ReportCode) <= 0).Count();
            }
            ReportCollectionSetting lReportCollectionSetting;

            // Loads TextBlockTemplate for each text block with one query per block, since the
            // Include chain above stops at ReportTextBlocks.
            lReport.ReportTextBlocks.ToList().ForEach(s => aContext.Entry(s).Reference(c => c.TextBlockTemplate).Load());
            // Settings are keyed by the collection ID itself. A missing settings row leaves
            // lReportCollectionSetting null, and the next line throws.
            lReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == lReport.ReportCollectionID);

            // NoneAssigned is treated as ByChapter for the rest of the build. The value is changed
            // on the entity object, so later code reading this same instance also sees ByChapter.
            if (lReportCollectionSetting.ItemSortingForReport == ItemSortingForReport.NoneAssigned)
            {
                lReportCollectionSetting.ItemSortingForReport = ItemSortingForReport.ByChapter;
            }

            //protocol header
            Structure.Add(new ProtocolStructureElement(StructureElementType.Header, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));
            // ReportCoreData carries 200 in the slot that report items fill with
            // EstimatedFoldPanelHeight, plus the report's RootID. The collection's ProtocolType
            // goes in the final slot, which items use for ChangesWereMade.
            Structure.Add(new ProtocolStructureElement(StructureElementType.ReportCoreData, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, 200, null, lReport.RootID, null, null, lReport.ReportCollection.ProtocolType));

            // Participants go on the cover only when the setting does not move them to the end.
            // The end-of-report block below uses the opposite test, so they appear at most once.
            if (!lReportCollectionSetting.PrintParticipantMailingListAtEndOfProtocol)
            {
                if (aAddEmptyElements || lReport.ParticipantMailingItems.Any())
                {
                    Structure.Add(new ProtocolStructureElement(StructureElementType.Participants, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, 200, null, lReport.RootID));
                }
            }

            // The cover text element exists when it is forced, when any text block is positioned
            // OnCover, or when IndividualTextOneText has non-blank content. Its last argument
            // tells the element whether the follow-up meeting prints on the cover.
            if (aAddEmptyElements || lReport.ReportTextBlocks.Any(s => s.ReportTextBlockPosition == TextblockPosition.OnCover) || !string.IsNullOrWhiteSpace(lReport.IndividualTextOneText))
            {
                Structure.Add(new ProtocolStructureElement(StructureElementType.TextBlockOnCover, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, 200, null, aReportId, null, null, lReport.FollowUpMeetingPrintPositionOrHide == FollowUpMeetingPrintPositionOrHide.OnCover));
            }

            // Same rule as the cover text, using BeforeFirstItem text blocks and
            // IndividualTextTwoText.
            if (aAddEmptyElements || lReport.ReportTextBlocks.Any(s => s.ReportTextBlockPosition == TextblockPosition.BeforeFirstItem) || !string.IsNullOrWhiteSpace(lReport.IndividualTextTwoText))
            {
                Structure.Add(new ProtocolStructureElement(StructureElementType.TextBlockBeforeItems, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));
            }

            // ReportItemHeader is always added, so the chapter and item block always follows it.
            Structure.Add(new ProtocolStructureElement(StructureElementType.ReportItemHeader, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));


            List<Chapter> lChapterListAdd = null;

            // Chapters are loaded only for chapter-based sortings. With ByItemNumber the list
            // holds only the placeholder inserted below, and the switch does not read it.
            if (lReportCollectionSetting.ItemSortingForReport == ItemSortingForReport.ByChapter | lReportCollectionSetting.ItemSortingForReport == ItemSortingForReport.FreeSortingInChapter)
            {
                lChapterListAdd = aContext.Chapters.Where(s => s.ReportCollectionID == lReport.ReportCollectionID).ToList();
            }
            else
            {
                lChapterListAdd = new List<Chapter>();
            }

            if (lChapterListAdd.Any())
            {
                // Chapters are laid out in SortingNumber order; GetChapterLevel is then called on
                // each one with the context.
                lChapterListAdd = lChapterListAdd.OrderBy(s => s.SortingNumber).ToList();

                foreach (Chapter lChapter in lChapterListAdd)
                {
                    lChapter.GetChapterLevel(aContext);
                }
            }
            // A placeholder chapter with ID 0 and SortingNumber -1 goes first, so items without a
            // chapter are emitted before all real chapters.
            lChapterListAdd.Insert(0, new Chapter() { ChapterID = 0, SortingNumber = -1 });

            // The items come back as one flat list that is appended below in the order returned.
            // Both switch branches use this same list and differ only in how they group it.
            List<ReportItem> lReportItemListAdd = XControllerDataLoad.LoadReportItemsForProtocoll_Basic(aEnvironment,
                aReportId,
                lReportCollectionSetting.ItemSortingForReport,
                false,
                false,
                false,
                false,
                true,
                aContext,
                true,
                true,
                true,
                true);

            // Any value other than ByItemNumber falls into the default label, which shares the
            // ByChapter body, so FreeSortingInChapter items are grouped by chapter too.
            switch (lReportCollectionSetting.ItemSortingForReport)
            {
                case ItemSortingForReport.ByItemNumber:
                    // With item-number sorting no real chapters are listed. The override only adds
                    // one chapter element with ID 0 ahead of the flat item list.
                    if (aOverrideAddEmptyChapters)
                    {
                        Structure.Add(new ProtocolStructureElement(StructureElementType.Chapter, 0, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));
                    }

                    foreach (ReportItem lReportItem in lReportItemListAdd)
                    {
                        // Each item element gets its estimated panel height, parent item ID, root
                        // ID, linked task ID and display name, and its ChangesWereMade flag.
                        Structure.Add(new ProtocolStructureElement(StructureElementType.ReportItem, lReportItem.ReportItemID, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, lReportItem.EstimatedFoldPanelHeight, lReportItem.ParentReportItemID, lReportItem.RootID, lReportItem.LinkedRootTaskItemID, lReportItem.LinkedTaskDisplayName, lReportItem.ChangesWereMade));
                    }
                    break;
                // Chapter with no chapterID contains all ReportItems without a ChapterID
                default:
                case ItemSortingForReport.ByChapter:
                    foreach (Chapter lChapter in lChapterListAdd)
                    {
                        // The content flag is stored on the Chapter object as well as being used
                        // for the decision below.
                        lChapter.ChapterHasContent = lChapter.CheckIfChapterHasReportItemContentInReport(aContext, aReportId, true);

                        // && binds tighter than ||, so a chapter element is added when it has
                        // content and titles are printed, or when empty chapters are forced by the
                        // override or by PrintChapterWithoutContent. The chapter's items are added
                        // below whether or not the chapter element itself is.
                        if (lChapter.ChapterHasContent && !lReportCollectionSetting.DoNotPrintChapterTitle || aOverrideAddEmptyChapters || lReportCollectionSetting.PrintChapterWithoutContent)
                        {
                            Structure.Add(new ProtocolStructureElement(StructureElementType.Chapter, lChapter.ChapterID, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));
                        }

                        // Maps the placeholder chapter 0 to a null ChapterID. For chapter 0 the
                        // filter picks items whose ChapterID is null, and for chapter 7 it picks
                        // items with ChapterID 7. An item whose ChapterID matches no loaded
                        // chapter is not added in this branch.
                        int? lTargetChapterId = null;

                        if (lChapter.ChapterID > 0)
                        {
                            lTargetChapterId = lChapter.ChapterID;
                        }

                        // Within each chapter, items keep the relative order they have in
                        // lReportItemListAdd.
                        foreach (ReportItem lReportItem in lReportItemListAdd.Where(s => s.ChapterID == lTargetChapterId))
                        {
                            Structure.Add(new ProtocolStructureElement(StructureElementType.ReportItem, lReportItem.ReportItemID, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, lReportItem.EstimatedFoldPanelHeight, lReportItem.ParentReportItemID, lReportItem.RootID, lReportItem.LinkedRootTaskItemID, lReportItem.LinkedTaskDisplayName, lReportItem.ChangesWereMade));
                        }
                    }
                    break;
            }

            // End text follows the same rule as the cover text, using EndOfReport text blocks and
            // IndividualTextEndText. Its last argument flags whether the follow-up meeting prints
            // at the end.
            if (aAddEmptyElements | lReport.ReportTextBlocks.Any(s => s.ReportTextBlockPosition == TextblockPosition.EndOfReport) || !string.IsNullOrWhiteSpace(lReport.IndividualTextEndText))
            {
                Structure.Add(new ProtocolStructureElement(StructureElementType.TextBlockEndOfReport, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports, 200, null, aReportId, null, null, lReport.FollowUpMeetingPrintPositionOrHide == FollowUpMeetingPrintPositionOrHide.EndOfReport));
            }

            // Participants go here, after the end text and before the footer, only when the
            // setting moves them to the end.
            if (lReportCollectionSetting.PrintParticipantMailingListAtEndOfProtocol)
            {
                if (aAddEmptyElements || lReport.ParticipantMailingItems.Any())
                {
                    Structure.Add(new ProtocolStructureElement(StructureElementType.Participants, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));
                }
            }

            // Footer is always the last element; later scans such as AddItemsBySorting stop when
            // they reach it.
            Structure.Add(new ProtocolStructureElement(StructureElementType.Footer, aReportId, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports));

            }
            finally
            {
                // lInterceptor is non-null here because the same connection test created it.
                if (aContext.Database.Connection is System.Data.SqlClient.SqlConnection)
                {
                    DbInterception.Remove(lInterceptor);
                }
            }
        }



        /// <summary>
        /// Builds a fresh element for aReportItem and puts it where the old element with the same
        /// ElementId sat, either in Structure or in the SubElements of the item's parent. With
        /// aSubRepReplace the new element also gets one sub-element per child in
        /// BindingListChildReportItems, and the BindingIsLastChild flags are set again so that only
        /// the last child is marked. aReadOnly is copied to the new element and to its children.
        /// </summary>
        public void ReplaceReportItemInStructure(ReportItem aReportItem, bool aSubRepReplace, bool aReadOnly = false)
        {
            ProtocolStructureElement lChangedProtocolStructureElement = new ProtocolStructureElement();
            lChangedProtocolStructureElement.Type = StructureElementType.ReportItem;
            lChangedProtocolStructureElement.ElementId = aReportItem.ReportItemID;
            lChangedProtocolStructureElement.Element = aReportItem;
            lChangedProtocolStructureElement.CacheFolderId = aReportItem.ReportID;
            lChangedProtocolStructureElement.ReportId = aReportItem.ReportID;
            lChangedProtocolStructureElement.CollectionId = ReportCollectionId;
            lChangedProtocolStructureElement.ProjectId = ProjectId;
            lChangedProtocolStructureElement.ParentElementId = aReportItem.ParentReportItemID;
            lChangedProtocolStructureElement.LinkedTaskId = aReportItem.LinkedRootTaskItemID;
            lChangedProtocolStructureElement.TaskDisplayName = aReportItem.LinkedTaskDisplayName;
            lChangedProtocolStructureElement.RootId = aReportItem.RootID;
            lChangedProtocolStructureElement.ReadOnly = aReadOnly;
            lChangedProtocolStructureElement.ElementIsLocked = LockedDueToSuccessorReports;
            lChangedProtocolStructureElement.AdditionalMetaData = aReportItem.ChangesWereMade;


            if (aSubRepReplace)
            {
                // Each child is first marked as not last; the block below then marks only the last
                // sub-element of the list it looks at.
                foreach (ReportItem lChildReportItem in ((ReportItem)lChangedProtocolStructureElement.Element).BindingListChildReportItems)
                {
                    lChildReportItem.BindingIsLastChild = false;
                    ProtocolStructureElement lChildProtElement = new ProtocolStructureElement();
                    lChildProtElement.Type = StructureElementType.ReportItem;
                    lChildProtElement.ElementId = lChildReportItem.ReportItemID;
                    lChildProtElement.Element = lChildReportItem;
                    lChildProtElement.CacheFolderId = lChildReportItem.ReportID;
                    lChildProtElement.ReportId = lChildReportItem.ReportID;
                    lChildProtElement.CollectionId = ReportCollectionId;
                    lChildProtElement.ProjectId = ProjectId;
                    lChildProtElement.ParentElementId = lChildReportItem.ParentReportItemID;
                    lChildProtElement.LinkedTaskId = aReportItem.LinkedRootTaskItemID;
                    lChildProtElement.TaskDisplayName = aReportItem.LinkedTaskDisplayName;
                    lChildProtElement.RootId = lChildReportItem.RootID;
                    lChildProtElement.ReadOnly = aReadOnly;
                    lChildProtElement.ElementIsLocked = LockedDueToSuccessorReports;
                    lChildProtElement.AdditionalMetaData = lChildReportItem.ChangesWereMade;
                    lChangedProtocolStructureElement.SubElements.Add(lChildProtElement);
                }

                // For a sub item, the last child is read from the parent's existing SubElements in
                // Structure. If that last child is this item, the new wrapped ReportItem is
                // flagged as well, because the parent's sub-element still holds the earlier
                // object. The lookup expects the parent to be a top-level report item element.
                if (((ReportItem)lChangedProtocolStructureElement.Element).BindingIsSubReportItem)
                {
                    ProtocolStructureElement lParentElementList = Structure.FirstOrDefault(s => s.Type == StructureElementType.ReportItem && s.ElementId == ((ReportItem)lChangedProtocolStructureElement.Element).ParentReportItemID).SubElements.LastOrDefault();
                    if (lParentElementList != null)
                    {
                        ((ReportItem)lParentElementList.Element).BindingIsLastChild = true;
                        if (lChangedProtocolStructureElement.ElementId == lParentElementList.ElementId)
                        {
                            ((ReportItem)lChangedProtocolStructureElement.Element).BindingIsLastChild = true;
                        }
                    }
                }
                else
                {
                    // For a top-level item, the flag goes on the last of the sub-elements just
                    // built.
                    ProtocolStructureElement lParentElementList = lChangedProtocolStructureElement.SubElements.LastOrDefault();
                    if (lParentElementList != null)
                    {
                        ((ReportItem)lParentElementList.Element).BindingIsLastChild = true;
                        if (lChangedProtocolStructureElement.ElementId == lParentElementList.ElementId)
                        {
                            ((ReportItem)lChangedProtocolStructureElement.Element).BindingIsLastChild = true;
                        }
                    }
                }
            }

            // Matches on ElementId only, whatever the element Type, and only among top-level
            // elements.
            ProtocolStructureElement lStructureToReplace = Structure.Find(s => s.ElementId == aReportItem.ReportItemID);

            if (lStructureToReplace != null)
            {
                // The index is taken before removal, so reinserting at it puts the new element
                // exactly where the old one was. In a structure built by CreateStructureByReport,
                // Header sits at index 0, so a report item is never at the index that
                // InsertElementAtIndex treats as an append.
                int lChangedStructureIndex = Structure.IndexOf(lStructureToReplace);
                RemoveElement(lStructureToReplace);
                InsertElementAtIndex(lChangedStructureIndex, lChangedProtocolStructureElement);
            }
            else
            {
                // The item is not at the top level, so it is expected among the SubElements of its
                // parent. The parent must be a top-level element whose ElementId equals
                // ParentReportItemID.
                ProtocolStructureElement lProtocolStructureketParent = Structure.Find(s => s.ElementId == aReportItem.ParentReportItemID);
                ProtocolStructureElement lStructureToReplaceKetParent = lProtocolStructureketParent.SubElements.Find(s => s.ElementId == aReportItem.ReportItemID);

                // If no sub-element matches, each sub-element's ElementId is refreshed from its
                // wrapped ReportItem's current ReportItemID and the search runs again. This finds
                // a child whose item ID changed after it was wrapped.
                if (lStructureToReplaceKetParent == null)
                {
                    foreach (ProtocolStructureElement lChildItem in lProtocolStructureketParent.SubElements)
                    {
                        lChildItem.ElementId = ((ReportItem)lChildItem.Element).ReportItemID;
                    }
                    lStructureToReplaceKetParent = lProtocolStructureketParent.SubElements.Find(s => s.ElementId == aReportItem.ReportItemID);
                }

                // Removing and then inserting at the captured index keeps the child's position
                // among its siblings.
                int lChangedStructureIndex = lProtocolStructureketParent.SubElements.IndexOf(lStructureToReplaceKetParent);

                lProtocolStructureketParent.SubElements.Remove(lStructureToReplaceKetParent);
                lProtocolStructureketParent.SubElements.Insert(lChangedStructureIndex, lChangedProtocolStructureElement);
            }


        }
        /// <summary>
        /// Collects the chapter elements that enclose aReportItem's current position and those that
        /// enclose the element of the chapter its ChapterID names. This covers both the chapter it
        /// sits under and the chapter it now belongs to. The HashSet drops chapters found by both
        /// walks. Failures are logged, and the set gathered so far is returned instead of throwing.
        /// </summary>
        public HashSet<ProtocolStructureElement> GetChaptersForUpdateByReportItem(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext)
        {
            HashSet<ProtocolStructureElement> lUpdateChapterList = new HashSet<ProtocolStructureElement>();
            try
            {
                int lReportItemIndex = 0;
                // Only a top-level report item element counts. If the item sits only in
                // SubElements, just the chapter walk below runs.
                ProtocolStructureElement lReportItemStructure = Structure.FirstOrDefault(s => s.Type == StructureElementType.ReportItem && s.ElementId == aReportItem.ReportItemID);

                if (lReportItemStructure != null)
                {
                    lReportItemIndex = Structure.IndexOf(lReportItemStructure);
                    // The walk starts at the item's own index, which is not a chapter, so
                    // collection begins with the chapter above it.
                    lUpdateChapterList.UnionWith(GetAllParentChaptersFromIndex(lReportItemIndex, aContext));
                }

                // A null ChapterID becomes 0, the placeholder chapter.
                // GetAllParentChaptersFromIndex skips ID 0, so starting there yields only real
                // chapters above it.
                int lChapterId = 0;

                if (aReportItem.ChapterID != null)
                {
                    lChapterId = aReportItem.ChapterID.Value;
                }

                lReportItemStructure = Structure.FirstOrDefault(s => s.Type == StructureElementType.Chapter && s.ElementId == lChapterId);

                if (lReportItemStructure != null)
                {
                    lReportItemIndex = Structure.IndexOf(lReportItemStructure);
                    lUpdateChapterList.UnionWith(GetAllParentChaptersFromIndex(lReportItemIndex, aContext));
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could not detect ChapterElements in need of refresh", ex);
            }

            return lUpdateChapterList;
        }

        /// <summary>
        /// Walks backwards from aIndex, collecting chapter elements with positive IDs nearest
        /// first, and stops after the first chapter that is not a sub-chapter. Example: for
        /// top-level Chapter 4, sub-chapter 9, sub-chapter 12 and then the item, starting at the
        /// item returns 12, 9 and 4. Index 0 is never checked. If aIndex itself holds a chapter,
        /// that chapter is included.
        /// </summary>
        private List<ProtocolStructureElement> GetAllParentChaptersFromIndex(int aIndex, Entities aContext)
        {
            List<ProtocolStructureElement> lChapterList = new List<ProtocolStructureElement>();

            for (int x = aIndex; x > 0; x--)
            {
                if (Structure[x].Type == StructureElementType.Chapter && Structure[x].ElementId > 0)
                {
                    Chapter lChapter = (Chapter)Structure[x].Element;

                    // A chapter element whose Element was never set is resolved from the database
                    // by ID. If no row matches, lChapter is null and the IsSubChapter check
                    // throws.
                    if (lChapter == null)
                    {
                        int lChapterId = Structure[x].ElementId;
                        lChapter = aContext.Chapters.FirstOrDefault(s => s.ChapterID == lChapterId);
                    }

                    lChapterList.Add(Structure[x]);

                    if (!lChapter.IsSubChapter)
                    {
                        break;
                    }
                }
            }

            return lChapterList;
        }

        /// <summary>
        /// Only chapter-based sortings place items by chapter, so only then is the item removed and
        /// re-added under its current ChapterID; with ByItemNumber nothing changes. Errors are
        /// logged and rethrown.
        /// </summary>
        public void UpdateReportItemChapter(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext)
        {
            try
            {
                ReportCollectionSetting lReportCollectionSetting;
                lReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == ReportCollectionId);

                if (lReportCollectionSetting.ItemSortingForReport == ItemSortingForReport.ByChapter | lReportCollectionSetting.ItemSortingForReport == ItemSortingForReport.FreeSortingInChapter)
                {
                    AddReportItemToStructure(aEnvironment, aReportItem, aContext, true);
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could not Update ReportItems Chapter");
                throw;
            }
        }

        /// <summary>
        /// Wraps aReportItem in a new element and inserts it at the position its chapter and code
        /// call for. With aRemoveReportItem, the item's existing top-level element and every
        /// top-level element whose ParentElementId is this item are removed first. Those children
        /// are put back right after the new element at the end. If the item's parent is found as a
        /// top-level element, the parent's children are added to its SubElements instead, and the
        /// new element is not inserted. The element is returned in either case; failures are logged
        /// and rethrown.
        /// </summary>
        public ProtocolStructureElement AddReportItemToStructure(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext, bool aRemoveReportItem = false, bool aReadOnly = false)
        {
            ProtocolStructureElement lElementToAdd = null;
            try
            {
                lElementToAdd = new ProtocolStructureElement();
                lElementToAdd.Type = StructureElementType.ReportItem;
                lElementToAdd.ElementId = aReportItem.ReportItemID;
                lElementToAdd.Element = aReportItem;
                lElementToAdd.CacheFolderId = aReportItem.ReportID;
                lElementToAdd.ReportId = aReportItem.ReportID;
                lElementToAdd.CollectionId = ReportCollectionId;
                lElementToAdd.ProjectId = ProjectId;
                lElementToAdd.ParentElementId = aReportItem.ParentReportItemID;
                lElementToAdd.LinkedTaskId = aReportItem.LinkedRootTaskItemID;
                lElementToAdd.TaskDisplayName = aReportItem.LinkedTaskDisplayName;
                lElementToAdd.RootId = aReportItem.RootID;
                lElementToAdd.ElementIsLocked = LockedDueToSuccessorReports;
                lElementToAdd.AdditionalMetaData = aReportItem.ChangesWereMade;
                lElementToAdd.ReadOnly = aReadOnly;
                // Items without a chapter map to 0, matching the placeholder chapter element's ID.
                int lChapterId = aReportItem.ChapterID ?? 0;
                bool lShouldBeChildByChapter = false;
                bool lParentWasFound = false;
                ProtocolStructureElement lParentReportItem = null;
                int lIndex = 0;
                List<ProtocolStructureElement> lSubReportItems = null;




                // The removed children are kept in lSubReportItems so they can be reinserted after
                // the item's new position.
                if (aRemoveReportItem)
                {
                    foreach (ProtocolStructureElement s in Structure)
                    {
                        if (s.Type == StructureElementType.ReportItem && s.ElementId == aReportItem.ReportItemID)
                        {
                            lParentReportItem = s;
                            break;
                        }
                    }

                    if (lParentReportItem != null)
                    {
                        RemoveElement(lParentReportItem);
                    }

                    if (Structure.Any(s => s.Type == StructureElementType.ReportItem && s.ParentElementId == aReportItem.ReportItemID))
                    {
                        lSubReportItems = Structure.Where(s => s.Type == StructureElementType.ReportItem && s.ParentElementId == aReportItem.ReportItemID).ToList();

                        foreach (ProtocolStructureElement lSubRepItem in lSubReportItems)
                        {
                            RemoveElement(lSubRepItem);
                        }
                    }
                }

                if (lElementToAdd.Type != StructureElementType.ReportItem && lElementToAdd.ParentElementId != null)
                {

                    var lNewReferenceCodes = ((ReportItem)lElementToAdd.Element).ReportAndReportItemCode.Split('.');

                    foreach (ProtocolStructureElement lStructureElement in Structure)
                    {
                        if (lStructureElement.ElementId == lElementToAdd.ParentElementId.Value || lParentWasFound)
                        {
                            if (lParentWasFound)
                            {
                                if (lStructureElement.ParentElementId != lElementToAdd.ParentElementId.Value)
                                {
                                    break;
                                }

                                if (lStructureElement.Element == null)
                                {
                                    lStructureElement.Element = XControllerDataLoad.LoadReportItemForProtocoll_Basic(RightsManager.UserEnvironment, lStructureElement.ElementId, true, false, true, true, aContext, true, true, true, true);
                                }

                                var lIterationReferenceCodes = ((ReportItem)lStructureElement.Element).ReportAndReportItemCode.Split('.');
                                if (lNewReferenceCodes.Last().CompareTo(lIterationReferenceCodes.Last()) <= 0)
                                {
                                    break;
                                }
                            }
                            lParentWasFound = true;

                        }

                        lIndex++;
                    }

                    if (lParentWasFound)
                    {
                        InsertElementAtIndex(lIndex, lElementToAdd);
                    }
                }
                else
                {
                    // The setting decides below whether any chapter element opens the search
                    // region (ByItemNumber) or only the item's own chapter does. The element's
                    // Element is replaced by a freshly loaded copy. Its ReportAndReportItemCode is
                    // split at '.' into parts that are compared as strings.
                    ReportCollectionSetting lSortByChapter = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == ReportCollectionId);
                    lElementToAdd.Element = XControllerDataLoad.LoadReportItemForProtocoll_Basic(RightsManager.UserEnvironment, lElementToAdd.ElementId, true, false, true, true, aContext, true, true, true, true);
                    var lNewReferenceCodes = ((ReportItem)lElementToAdd.Element).ReportAndReportItemCode.Split('.');

                    // lIndex counts the elements passed. When the loop breaks, it is the index of
                    // the element that stopped it. When the loop runs to the end, it equals
                    // Structure.Count, which List.Insert accepts as an append.
                    foreach (ProtocolStructureElement lStructureElement in Structure)
                    {
                        // Inside the target chapter, elements whose Element was not loaded are
                        // loaded now, because the code comparison below reads their
                        // ReportAndReportItemCode.
                        if (lShouldBeChildByChapter && lStructureElement.Type == StructureElementType.ReportItem && lStructureElement.Element == null && aContext != null)
                        {
                            lStructureElement.Element = XControllerDataLoad.LoadReportItemForProtocoll_Basic(RightsManager.UserEnvironment, lStructureElement.ElementId, true, false, true, true, aContext, true, true, true, true);
                        }

                        // Reaching the next chapter or an end-of-report element while inside the
                        // target chapter ends the search, so the item goes last in its chapter
                        // when no larger code was found.
                        if (lShouldBeChildByChapter && (lStructureElement.Type == StructureElementType.Chapter || _endStructureElements.Contains(lStructureElement.Type)))
                        {
                            break;
                        }

                        // The first chapter element whose ID equals the item's chapter opens the
                        // region where the item may be placed. Under ByItemNumber, the first
                        // chapter element of any ID opens it.
                        if (lStructureElement.Type == StructureElementType.Chapter)
                        {
                            if (lStructureElement.ElementId == lChapterId || lSortByChapter.ItemSortingForReport == ItemSortingForReport.ByItemNumber)
                            {
                                lShouldBeChildByChapter = true;
                            }
                        }
                        if (lShouldBeChildByChapter && lStructureElement.Type == StructureElementType.ReportItem)
                        {
                            var lIterationReferenceCodes = ((ReportItem)lStructureElement.Element).ReportAndReportItemCode.Split('.');

                            // The item goes before the first item in its region whose first code
                            // part is greater, or whose first part is equal and second part
                            // greater. A new 3.2 stops at 3.5 or at 4.1 but passes 3.1. The second
                            // part is read only when the first parts are equal, and then both
                            // codes must contain a '.'.
                            if (lNewReferenceCodes[0].CompareTo(lIterationReferenceCodes[0]) <= 0)
                            {
                                if (lNewReferenceCodes[0].CompareTo(lIterationReferenceCodes[0]) < 0 || lNewReferenceCodes[1].CompareTo(lIterationReferenceCodes[1]) < 0)
                                {
                                    break;
                                }
                            }

                        }
                        else if (lStructureElement.Type == StructureElementType.ReportItem)
                        {
                            // Outside the target region, a top-level element that is the new
                            // item's parent takes the item as a child. The parent's children are
                            // wrapped and appended to its SubElements, taken from
                            // BindingListChildReportItems or else from the database ordered by
                            // ReportItemCode. The last one is flagged BindingIsLastChild, and the
                            // scan stops with lParentWasFound set so the new element itself is not
                            // inserted.
                            if (((ReportItem)lElementToAdd.Element).ParentReportItemID != null && ((ReportItem)lElementToAdd.Element).ParentReportItemID == lStructureElement.ElementId)
                            {
                                lParentWasFound = true;
                                List<ReportItem> lChilds = new List<ReportItem>();
                                if (lStructureElement.Element != null)
                                {
                                    lChilds = ((ReportItem)lStructureElement.Element).BindingListChildReportItems.ToList();
                                }

                                if (!lChilds.Any() && aContext.ReportItems.Any(s => s.ParentReportItemID == lStructureElement.ElementId))
                                {
                                    lChilds = aContext.ReportItems.Where(s => s.ParentReportItemID == lStructureElement.ElementId).OrderBy(s => s.ReportItemCode).ToList();
                                }

                                foreach (ReportItem lChildRepItem in lChilds)
                                {
                                    // Every child starts unflagged, so only the sub-element
                                    // flagged after this loop counts as last.
                                    lChildRepItem.BindingIsLastChild = false;
                                    ProtocolStructureElement lChildProtElement = new ProtocolStructureElement();
                                    lChildProtElement.Type = StructureElementType.ReportItem;
                                    lChildProtElement.ElementId = lChildRepItem.ReportItemID;
                                    lChildProtElement.Element = lChildRepItem;
                                    lChildProtElement.CacheFolderId = lChildRepItem.ReportID;
                                    lChildProtElement.ReportId = lChildRepItem.ReportID;
                                    lChildProtElement.CollectionId = ReportCollectionId;
                                    lChildProtElement.ProjectId = ProjectId;
                                    lChildProtElement.ParentElementId = lChildRepItem.ParentReportItemID;
                                    lChildProtElement.LinkedTaskId = aReportItem.LinkedRootTaskItemID;
                                    lChildProtElement.TaskDisplayName = aReportItem.LinkedTaskDisplayName;
                                    lChildProtElement.RootId = lChildRepItem.RootID;
                                    lChildProtElement.ReadOnly = aReadOnly;
                                    lChildProtElement.ElementIsLocked = LockedDueToSuccessorReports;
                                    lChildProtElement.AdditionalMetaData = lChildRepItem.ChangesWereMade;
                                    lStructureElement.SubElements.Add(lChildProtElement);
                                }

                                ProtocolStructureElement lParentElementList = lStructureElement.SubElements.LastOrDefault();

                                if (lParentElementList == null)
                                {
                                    break;
                                }
                                else
                                {
                                    ((ReportItem)lParentElementList.Element).BindingIsLastChild = true;
                                    break;
                                }

                            }
                        }

                        lIndex++;
                    }
                }

                if (!lParentWasFound)
                {
                    InsertElementAtIndex(lIndex, lElementToAdd);
                }

                // Children removed earlier are reinserted at lIndex + 1 in reverse order, so they
                // end up directly after the new element in their original order. For children c1
                // and c2, c2 and then c1 are inserted at the same index, leaving item, c1, c2.
                if (lSubReportItems != null && lSubReportItems.Any())
                {
                    foreach (var s in lSubReportItems.Where(s => s != null).Reverse())
                    {
                        InsertElementAtIndex(lIndex + 1, s);
                    }
                }


            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could not add ReportItem to Structure");
                throw;
            }
            return lElementToAdd;
        }
        /// <summary>
        /// Swaps in aReportItem as the Element of the matching report item element. It searches the
        /// top-level elements and, recursively, their SubElements.
        /// </summary>
        public void UpdateReportItem(ReportItem aReportItem)
        {
            UpdateReportItemInStructure(Structure, aReportItem);
        }

        /// <summary>
        /// Only report item elements are matched or descended into. The return ends only the
        /// current level: after a match inside a sub-list, the caller's loop goes on with the next
        /// sibling. An element whose ID matches is not searched further.
        /// </summary>
        private void UpdateReportItemInStructure(List<ProtocolStructureElement> aParentNode, ReportItem aReportItem)
        {
            foreach (ProtocolStructureElement lStructureElement in aParentNode)
            {
                if (lStructureElement.Type == StructureElementType.ReportItem)
                {
                    if (lStructureElement.ElementId == aReportItem.ReportItemID)
                    {
                        lStructureElement.Element = aReportItem;
                        return;
                    }
                    else if (lStructureElement.SubElements.Count > 0)
                    {
                        UpdateReportItemInStructure(lStructureElement.SubElements, aReportItem);
                    }
                }
            }
        }
        /// <summary>
        /// Removes only the first top-level report item element with this ID, together with
        /// whatever its SubElements hold. Separate top-level elements of its children stay in
        /// place, and an item held only in a SubElements list is not found.
        /// </summary>
        public void RemoveReportItemFromStructure(ReportItem aReportItem)
        {
            ProtocolStructureElement lStructureElement = null;
            foreach (ProtocolStructureElement s in Structure)
            {
                if (s.Type == StructureElementType.ReportItem && s.ElementId == aReportItem.ReportItemID)
                {
                    lStructureElement = s;
                    break;
                }
            }

            if (lStructureElement != null)
            {
                RemoveElement(lStructureElement);
            }
        }
        /// <summary>
        /// Brings the report items in Structure in line with aUpdatedReportItemList. Top-level
        /// items missing from the list are removed first, so the position search that follows does
        /// not see them; then list items not yet at the top level are added at their sorted
        /// positions. Both lists are returned through the out parameters. The return value is true
        /// even when an exception was logged, and the out lists then hold what was collected before
        /// the failure.
        /// </summary>
        public bool UpdateProtocolStructureOnReportItemList(CurrentUserEnvironment aEnvironment, List<ReportItem> aUpdatedReportItemList, int aReportId, Entities aContext, out List<ProtocolStructureElement> aRemovedElements, out List<ProtocolStructureElement> aAddedElements)
        {
            bool lResult = true;
            aAddedElements = new List<ProtocolStructureElement>();
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                RemoveReportItemsNotInList(aEnvironment, aUpdatedReportItemList, out aRemovedElements);
                AddReportItemsNotInList(aEnvironment, aUpdatedReportItemList, aReportId, aContext, out aAddedElements);




            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Error while updating ProtocollStructure on Updated ReportItemList", ex);
            }
            return lResult;
        }
        /// <summary>
        /// Runs only when Structure holds at least one report item with a positive ID. Elements are
        /// collected first and removed afterwards, because removing from a List&lt;T&gt; inside its
        /// own foreach throws. Only top-level report items are checked, each against every ID in
        /// the list. Returns true when something was removed.
        /// </summary>
        private bool RemoveReportItemsNotInList(CurrentUserEnvironment aEnvironment, List<ReportItem> aUpdatedItemList,
                                                            out List<ProtocolStructureElement> aRemovedElements)
        {
            bool lResult = false;
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                if (ReportItemStructure.Any(s => s.ElementId > 0))
                {
                    foreach (ProtocolStructureElement s in Structure)
                    {
                        if (s.Type == StructureElementType.ReportItem)
                        {
                            if (!aUpdatedItemList.Select(s => s.ReportItemID).Contains(s.ElementId))
                            {
                                aRemovedElements.Add(s);
                                lResult = true;
                            }
                        }
                    }
                    foreach (ProtocolStructureElement s in aRemovedElements)
                    {
                        Structure.Remove(s);
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated ReportItemList to remove obsolete ReportItems");
                throw;
            }
            return lResult;
        }
        /// <summary>
        /// Adds every list item that has no top-level report item element yet, with one
        /// AddReportItemToStructure call each and no prior removal. An item already held only in a
        /// parent's SubElements counts as missing. Each returned element is listed, including one
        /// that was not inserted because its parent was found.
        /// </summary>
        private bool AddReportItemsNotInList(CurrentUserEnvironment aEnvironment, List<ReportItem> aUpdatedItemList, int aReportId, Entities aContext,
                                                            out List<ProtocolStructureElement> aAddedElements)
        {
            bool lResult = false;
            aAddedElements = new List<ProtocolStructureElement>();
            try
            {
                if (aUpdatedItemList.Any())
                {
                    foreach (ReportItem lReportItem in aUpdatedItemList)
                    {
                        if (!Structure.Any(s => s.Type == StructureElementType.ReportItem && s.ElementId == lReportItem.ReportItemID))
                        {
                            aAddedElements.Add(AddReportItemToStructure(aEnvironment, lReportItem, aContext));
                            lResult = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated ReportItemList to add missing ReportItem");
                throw;
            }
            return lResult;
        }
        /// <summary>
        /// Re-sorts items in two passes. RemoveItemsSortedIncorrectly takes out every item that
        /// breaks the collection's current sorting, then AddItemsBySorting reinserts those same
        /// elements one by one where the sorting requires. Returns whether anything was removed, or
        /// false after a logged exception; the out list names the moved elements.
        /// </summary>
        public bool UpdateProtocollStructureItemSorting(CurrentUserEnvironment aEnvironment, Entities aContext, out List<ProtocolStructureElement> aRemovedElements)
        {
            bool lResult = true;
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                ReportCollectionSetting lReportCollectionSetting;
                lReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == ReportCollectionId);
                lResult = RemoveItemsSortedIncorrectly(aEnvironment, lReportCollectionSetting.ItemSortingForReport, aContext, out aRemovedElements);

                if (aRemovedElements.Any())
                {
                    AddItemsBySorting(aEnvironment, lReportCollectionSetting.ItemSortingForReport, lReportCollectionSetting.PrintParticipantMailingListAtEndOfProtocol, aContext, aRemovedElements);
                }
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Error while updating ProtocollStructure on Item Sorting", ex);
                lResult = false;
            }
            return lResult;
        }

        /// <summary>
        /// Reinsertion runs parents before sub items so that a sub item's parent is already back in
        /// place when its position is searched. Each element's ReportItem is read fresh from the
        /// database with its Report and Root.Report, and every report item passed during the scan
        /// triggers another such query.
        /// </summary>
        private bool AddItemsBySorting(CurrentUserEnvironment aEnvironment, ItemSortingForReport aSortingType, bool aPrintParticipantsAtEnd, Entities aContext,
                                                            List<ProtocolStructureElement> aToBeAddedElements)
        {
            bool lResult = true;
            if (aToBeAddedElements.Any())
            {
                try
                {
                    //AddReportItem to Structure in the correct order by readding them to the Structure
                    List<ProtocolStructureElement>[] lBindings = new List<ProtocolStructureElement>[2];
                    //first all parents
                    lBindings[0] = aToBeAddedElements.Where(s => s.ParentElementId == null).ToList();
                    //then all subItems
                    if (aToBeAddedElements.Any(s => s.ParentElementId != null))
                    {
                        lBindings[1] = aToBeAddedElements.Where(s => s.ParentElementId != null).ToList();
                    }

                    for (int x = 0; x < lBindings.Length; x++)
                    {

                        if (lBindings[x] != null)
                        {
                            foreach (ProtocolStructureElement lItemElement in lBindings[x])
                            {
                                // lStructCount ends as the insert index. It is the index where the
                                // scan broke, or Structure.Count - 1 when the scan ran to the end,
                                // which inserts before the last element. These trackers start
                                // fresh for each element.
                                int lStructCount = 0;
                                int lBackupIndex = -1;
                                string[] lLastProtocolCode = new string[] { "0", "0" };
                                int? lCurrentChapterId = null;
                                int lRootItemId = 0;
                                ReportItem lCurrentItem = aContext.ReportItems.Include(s => s.Report).Include(s => s.Root.Report).FirstOrDefault(s => s.ReportItemID == lItemElement.ElementId);

                                //##############
                                //loop to find the correct position of the new element in the structure
                                for (int y = 0; y < Structure.Count; y++)
                                {
                                    lStructCount = y;

                                    /*
                                     * by ProtocolCode
                                     * In the array lLastProtocolCode the last saved Code (report code + report item code(subchapterCode)) or chapter index will be stored
                                     * starting with the next element not already arranged.
                                     * For example a report item with the code 1.3.some sub chapter is to be compared with 3.1 and 3.3 but not 3.20 so searching the correct position isnt required from the very start of a protocol.  
                                     */
                                    if (aSortingType == ItemSortingForReport.ByChapter || aSortingType == ItemSortingForReport.FreeSortingInChapter)
                                    {
                                        // Under chapter sortings, a real chapter either ends the
                                        // search or opens a new section. It ends the search when
                                        // the item's own chapter was the one just scanned.
                                        // Otherwise it opens a new section, with the code tracker
                                        // reset to 0.0. Because lCurrentChapterId starts as null,
                                        // an item without a ChapterID belongs to the region before
                                        // the first real chapter. With Chapter 0, its items and
                                        // then Chapter 5, such an item breaks at Chapter 5 and is
                                        // inserted just before it.
                                        if (Structure[y].Type == StructureElementType.Chapter && Structure[y].ElementId > 0)
                                        {
                                            if (lCurrentItem.ChapterID == lCurrentChapterId && Structure[y].ElementId != lCurrentChapterId)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                lLastProtocolCode[0] = "0";
                                                lLastProtocolCode[1] = "0";
                                                lCurrentChapterId = Structure[y].ElementId;
                                                continue;
                                            }
                                        }
                                    }
                                    if (Structure[y].Type == StructureElementType.ReportItem)
                                    {
                                        //itteratingItem is the item held in the current index position in the structure
                                        int lElementId = Structure[y].ElementId;
                                        ReportItem lItteratingItem = aContext.ReportItems.Include(s => s.Report).Include(s => s.Root.Report).FirstOrDefault(s => s.ReportItemID == lElementId);

                                        //if they are not in the same chapter continue.
                                        if ((lCurrentItem.ChapterID != lCurrentChapterId) && aSortingType != ItemSortingForReport.ByItemNumber)
                                        {
                                            continue;
                                        }

                                        //handling of subID reportItems
                                        if (lCurrentItem.ParentReportItemID != null)
                                        {
                                            if (lItteratingItem.ParentReportItemID == null)
                                            {
                                                if (lRootItemId == lCurrentItem.ParentReportItemID)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    lRootItemId = lItteratingItem.ReportItemID;
                                                }
                                            }
                                            else if (lItteratingItem.ParentReportItemID.Value == lCurrentItem.ParentReportItemID && AddItemsBySortingCodeCheck(lCurrentItem, lItteratingItem, lLastProtocolCode))
                                            {
                                                break;
                                            }
                                            lLastProtocolCode[0] = lCurrentItem.ReportCode;
                                            lLastProtocolCode[1] = lCurrentItem.ReportItemCode;
                                            continue;
                                        }

                                        //Sorting
                                        if (aSortingType == ItemSortingForReport.FreeSortingInChapter)
                                        {
                                            if (lCurrentItem.ChapterID == lItteratingItem.ChapterID && lCurrentItem.SortingNumber > lBackupIndex && lCurrentItem.SortingNumber < lItteratingItem.SortingNumber)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                lBackupIndex = lItteratingItem.SortingNumber;
                                            }
                                        }
                                        else if (aSortingType == ItemSortingForReport.ByChapter || aSortingType == ItemSortingForReport.ByItemNumber)
                                        {
                                            if (AddItemsBySortingCodeCheck(lCurrentItem, lItteratingItem, lLastProtocolCode))
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else if (Structure[y].Type == StructureElementType.TextBlockEndOfReport || Structure[y].Type == StructureElementType.Footer
                                        || aPrintParticipantsAtEnd && Structure[y].Type == StructureElementType.Participants)
                                    {
                                        break;
                                    }
                                }
                                lLastProtocolCode[0] = lCurrentItem.ReportCode;
                                lLastProtocolCode[1] = lCurrentItem.ReportItemCode;
                                // List.Insert shifts the element at lStructCount and everything
                                // after it one place down.
                                Structure.Insert(lStructCount, lItemElement);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated itemsorting to readding moved items");
                    throw;
                }
            }
            return lResult;
        }

        /// <summary>
        /// Returns true when aReportItem's code belongs after aLastCode and before
        /// aCurrentReportItem. Its ReportCode must lie between aLastCode[0] and the current item's
        /// ReportCode inclusive. It must then either equal aLastCode[0] with a larger
        /// ReportItemCode, equal the current ReportCode with a smaller ReportItemCode, or be
        /// smaller than the current ReportCode. Example: last {"0","0"}, new 2.4 and current 3.1
        /// give true by the third test; new 3.2 with last {"3","1"} and current 3.5 gives true by
        /// the first. string.Compare here is culture-sensitive.
        /// </summary>
        private bool AddItemsBySortingCodeCheck(ReportItem aReportItem, ReportItem aCurrentReportItem, string[] aLastCode)
        {
            bool lResult = false;
            //lower
            if (string.Compare(aReportItem.ReportCode, aLastCode[0]) >= 0 && string.Compare(aReportItem.ReportCode, aCurrentReportItem.ReportCode) <= 0)
            {
                //higher
                if (string.Compare(aReportItem.ReportCode, aLastCode[0]) == 0 && string.Compare(aReportItem.ReportItemCode, aLastCode[1]) > 0)
                {
                    lResult = true;
                }
                //lower
                else if (string.Compare(aReportItem.ReportCode, aCurrentReportItem.ReportCode) == 0 && string.Compare(aReportItem.ReportItemCode, aCurrentReportItem.ReportItemCode) < 0)
                {
                    lResult = true;
                }
                else if (string.Compare(aReportItem.ReportCode, aCurrentReportItem.ReportCode) < 0)
                {
                    lResult = true;
                }
            }

            return lResult;
        }

        /// <summary>
        /// Walks Structure once, flags items that break the given sorting, then removes them all;
        /// returns true when anything was flagged. A top-level item is flagged when its database
        /// ChapterID differs from the nearest real chapter above it (null before the first one), or
        /// when it is out of order under the sorting rule. A sub item is flagged only when its
        /// parent was flagged, so a moved parent takes its sub items with it. Sub items do not
        /// change the sorting trackers.
        /// </summary>
        private bool RemoveItemsSortedIncorrectly(CurrentUserEnvironment aEnvironment, ItemSortingForReport aSortingType, Entities aContext,
                                                            out List<ProtocolStructureElement> aRemovedElements)
        {
            bool lResult = false;
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                int lBackupSortingNumber = 0;
                List<int> lBackupSortNumbers = new List<int>();
                List<int> lBackupParentIds = new List<int>();
                string[] lLastProtocolCode = null;
                int? lCurrentChapterId = null;


                foreach (ProtocolStructureElement lElementToCheck in Structure)
                {
                    if (lElementToCheck.Type == StructureElementType.Chapter && lElementToCheck.ElementId > 0)
                    {
                        lCurrentChapterId = lElementToCheck.ElementId;
                        // Under chapter sortings the code tracker restarts at each real chapter,
                        // so codes are compared only within a chapter. Under ByItemNumber it runs
                        // across the whole list.
                        if (aSortingType == ItemSortingForReport.ByChapter | aSortingType == ItemSortingForReport.FreeSortingInChapter)
                        {
                            lLastProtocolCode = null;
                        }
                    }
                    else if (lElementToCheck.Type == StructureElementType.ReportItem)
                    {
                        bool lIsBreakCondition = false;

                        if (lElementToCheck.ParentElementId != null)
                        {
                            // lBackupParentIds holds the IDs of flagged top-level items, so only
                            // parents flagged earlier in this pass count.
                            if (lBackupParentIds.Contains(lElementToCheck.ParentElementId.Value))
                            {
                                lIsBreakCondition = true;
                            }
                        }
                        else
                        {
                            //current item
                            ReportItem lItteratingItem = aContext.ReportItems.Include(s => s.Report).Include(s => s.Root.Report).FirstOrDefault(s => s.ReportItemID == lElementToCheck.ElementId);

                            if (lItteratingItem.ChapterID != lCurrentChapterId)
                            {
                                lIsBreakCondition = true;
                            }
                            //sorted by itemrow (1 to ...) manipulated by the users
                            else if (aSortingType == ItemSortingForReport.FreeSortingInChapter)
                            {
                                // An item whose SortingNumber is above the counter is flagged and
                                // its number remembered; otherwise the counter advances by one.
                                // The counter then moves past any remembered numbers that directly
                                // follow it, treating them as already used.
                                if (lItteratingItem.SortingNumber > lBackupSortingNumber)
                                {
                                    lBackupSortNumbers.Add(lItteratingItem.SortingNumber);
                                    lIsBreakCondition = true;
                                }
                                else
                                {
                                    lBackupSortingNumber++;
                                }
                                while (lBackupSortNumbers.Contains(lBackupSortingNumber + 1))
                                {
                                    lBackupSortingNumber++;
                                }
                            }
                            //sorted by the entered ProtocolCode consisting of the reportCode and the assigned reportItemCode
                            else if (aSortingType == ItemSortingForReport.ByItemNumber || aSortingType == ItemSortingForReport.ByChapter)
                            {
                                // lLastProtocolCode holds the largest ReportCode and
                                // ReportItemCode seen so far in the current run; the first item
                                // only seeds it. An item with a smaller ReportCode, or the same
                                // ReportCode and a smaller ReportItemCode, is flagged, and a
                                // larger code raises the tracker. Example: with the tracker at
                                // 11.3, item 11.2 is flagged and the tracker stays 11.3; item 12.1
                                // then moves it to 12.1.
                                if (lLastProtocolCode == null)
                                {
                                    lLastProtocolCode = new string[] { lItteratingItem.ReportCode, lItteratingItem.ReportItemCode };
                                }
                                else
                                {
                                    //check if its a greater report code (11.1 to 12.1)
                                    if (string.Compare(lLastProtocolCode[0], lItteratingItem.ReportCode) > 0)
                                    {
                                        lIsBreakCondition = true;
                                    }
                                    //check first if the code is equal (11.1 to 11.1.$NEXT_SUB_CODE)
                                    else if (string.Compare(lItteratingItem.ReportCode, lLastProtocolCode[0]) == 0)
                                    {
                                        if (string.Compare(lLastProtocolCode[1], lItteratingItem.ReportItemCode) > 0)
                                        {
                                            lIsBreakCondition = true;
                                        }
                                    }
                                    if (string.Compare(lItteratingItem.ReportCode, lLastProtocolCode[0]) >= 0)//Last Protocol Code 11.0 with RepCode 12.0
                                    {
                                        if (string.Compare(lItteratingItem.ReportCode, lLastProtocolCode[0]) > 0)
                                        {
                                            lLastProtocolCode[0] = lItteratingItem.ReportCode;
                                            lLastProtocolCode[1] = lItteratingItem.ReportItemCode;
                                        }
                                        else if (string.Compare(lItteratingItem.ReportCode, lLastProtocolCode[0]) == 0 && string.Compare(lItteratingItem.ReportItemCode, lLastProtocolCode[1]) > 0)
                                        {
                                            lLastProtocolCode[1] = lItteratingItem.ReportItemCode;
                                        }
                                    }
                                }
                            }
                        }

                        // Only top-level IDs are recorded, since sub items are removed through
                        // their parent's ID.
                        if (lIsBreakCondition)
                        {
                            aRemovedElements.Add(lElementToCheck);
                            if (lElementToCheck.ParentElementId == null)
                            {
                                lBackupParentIds.Add(lElementToCheck.ElementId);
                            }
                        }
                    }
                }

                if (aRemovedElements.Any())
                {
                    lResult = true;
                }

                // Removal happens after the loop because the list is enumerated by the foreach
                // above.
                foreach (ProtocolStructureElement lElement in aRemovedElements)
                {
                    Structure.Remove(lElement);
                }

            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated itemsorting to remove moved items");
                throw;
            }
            return lResult;
        }
        /// <summary>
        /// Syncs chapter elements with aUpdatedChapterList in three steps. Chapters not in the list
        /// are removed, list chapters not yet present are appended at the end of Structure, and
        /// then chapters are moved, with the items that follow them, into the list's order. The
        /// resort looks up each list chapter in Structure, so the first two steps must run before
        /// it. Returns true; exceptions are logged, not rethrown.
        /// </summary>
        public bool UpdateProtocollStructureOnChapterList(CurrentUserEnvironment aEnvironment, List<Chapter> aUpdatedChapterList, int aReportId, bool aOverrideAddEmptyChapters, Entities aContext,
                                                            out List<ProtocolStructureElement> aRemovedElements, out List<ProtocolStructureElement> aAddedElements)
        {
            bool lResult = true;
            aAddedElements = new List<ProtocolStructureElement>();
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                RemoveChaptersNotInList(aEnvironment, aUpdatedChapterList, out aRemovedElements);
                AddChaptersNotInList(aEnvironment, aUpdatedChapterList, aReportId, aContext, out aAddedElements);
                ResortStructureByChapterList(aEnvironment, aUpdatedChapterList);
            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Error while updating ProtocollStructure on Updated ChapterList", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Appends a chapter element at the very end of Structure, after the footer, when it passes
        /// the same content and settings test that CreateStructureByReport uses; otherwise returns
        /// null. The ChapterHasContent flag is written onto aChapter. ResortStructureByChapterList
        /// then moves the element into place.
        /// </summary>
        private ProtocolStructureElement AddChapterToStructureUnsorted(CurrentUserEnvironment aEnvironment, Chapter aChapter, int aReportId, Entities aContext, bool aOverrideAddEmptyChapters)
        {
            ProtocolStructureElement lElementToAdd = null;
            try
            {
                ReportCollectionSetting lReportCollectionSetting;
                lReportCollectionSetting = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == ReportCollectionId);
                aChapter.ChapterHasContent = aChapter.CheckIfChapterHasReportItemContentInReport(aContext, aReportId, true);
                if (aChapter.ChapterHasContent && !lReportCollectionSetting.DoNotPrintChapterTitle || aOverrideAddEmptyChapters || lReportCollectionSetting.PrintChapterWithoutContent)
                {
                    lElementToAdd = new ProtocolStructureElement(StructureElementType.Chapter, aChapter.ChapterID, aReportId, aReportId, ReportCollectionId, ProjectId, LockedDueToSuccessorReports);
                    Structure.Add(lElementToAdd);
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could not add Chapter to Structure");
                throw;
            }
            return lElementToAdd;
        }

        /// <summary>
        /// Runs only if the list holds a chapter with a positive ID. Every list chapter without a
        /// matching chapter element is then appended, including an entry with ID 0 if the list has
        /// one. Because the override is passed as true, each such call adds an element.
        /// </summary>
        private bool AddChaptersNotInList(CurrentUserEnvironment aEnvironment, List<Chapter> aUpdatedChapterList, int aReportId, Entities aContext,
                                                            out List<ProtocolStructureElement> aAddedElements)
        {
            bool lResult = false;
            aAddedElements = new List<ProtocolStructureElement>();
            try
            {
                if (aUpdatedChapterList.Any(s => s.ChapterID > 0))
                {

                    foreach (Chapter lChapter in aUpdatedChapterList)
                    {
                        if (!Structure.Any(s => s.Type == StructureElementType.Chapter && s.ElementId == lChapter.ChapterID))
                        {
                            aAddedElements.Add(AddChapterToStructureUnsorted(aEnvironment, lChapter, aReportId, aContext, true));
                            lResult = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated ChapterList to add missing Chapter");
                throw;
            }
            return lResult;
        }
        /// <summary>
        /// Runs only when Structure has a real chapter element. Every chapter element whose ID is
        /// not in the list is removed, including the placeholder chapter 0 unless the list contains
        /// ID 0. The items under a removed chapter stay where they are and so fall under the
        /// preceding chapter element.
        /// </summary>
        private bool RemoveChaptersNotInList(CurrentUserEnvironment aEnvironment, List<Chapter> aUpdatedChapterList,
                                                            out List<ProtocolStructureElement> aRemovedElements)
        {
            bool lResult = false;
            aRemovedElements = new List<ProtocolStructureElement>();
            try
            {
                if (ChapterStructure.Any(s => s.ElementId > 0))
                {
                    foreach (ProtocolStructureElement s in Structure)
                    {
                        if (s.Type == StructureElementType.Chapter)
                        {
                            if (!aUpdatedChapterList.Select(s => s.ChapterID).Contains(s.ElementId))
                            {
                                aRemovedElements.Add(s);
                                lResult = true;
                            }
                        }
                    }
                    foreach (ProtocolStructureElement s in aRemovedElements)
                    {
                        Structure.Remove(s);
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated ChapterList to remove obsolete Chapter");
                throw;
            }
            return lResult;
        }
        /// <summary>
        /// Moves chapter blocks so chapter elements follow the list order, starting at the first
        /// chapter or item element. For list position x, the element at x + lFirstItemIndex should
        /// be that chapter. If it is not, the chapter element is taken out with the run of
        /// ReportItem elements directly after it, and the block is reinserted at that slot.
        /// Example: list [B, A] with A, a1, B, b1, Footer becomes B, b1, A, a1, Footer.
        /// </summary>
        private void ResortStructureByChapterList(CurrentUserEnvironment aEnvironment, List<Chapter> aUpdatedChapterList)
        {
            try
            {
                int lFirstItemIndex = 0;
                bool lOverrideSorting = false;

                ProtocolStructureElement lFirstChapterOrItem = Structure.FirstOrDefault(s => s.Type == StructureElementType.Chapter || s.Type == StructureElementType.ReportItem);
                if (lFirstChapterOrItem != null)
                {
                    lFirstItemIndex = Structure.IndexOf(lFirstChapterOrItem);
                }


                for (int x = 0; x < aUpdatedChapterList.Count; x++)
                {
                    // Indexing past the end of Structure throws ArgumentOutOfRangeException, which
                    // the catch below logs and rethrows.
                    ProtocolStructureElement lNextElement = Structure[x + lFirstItemIndex];

                    // After a chapter was matched or moved, the item elements at the slot belong
                    // to that chapter, so the offset is raised past them until the slot reaches a
                    // non-item element.
                    while (lOverrideSorting && (lNextElement.Type == StructureElementType.Chapter || lNextElement.Type == StructureElementType.ReportItem) && (lNextElement.Type != StructureElementType.Chapter && aUpdatedChapterList[x].ChapterID != lNextElement.ElementId))
                    {
                        lFirstItemIndex++;
                        lNextElement = Structure[x + lFirstItemIndex];
                    }

                    lOverrideSorting = false;

                    // Moves the block unless the slot already holds this list chapter.
                    if ((lNextElement.Type == StructureElementType.Chapter && lNextElement.ElementId != aUpdatedChapterList[x].ChapterID) || lNextElement.Type != StructureElementType.Chapter)
                    {
                        List<ProtocolStructureElement> lProtocolStructureElementList = new List<ProtocolStructureElement>();

                        ProtocolStructureElement lChangedStructureElement = Structure.FirstOrDefault(s => s.Type == StructureElementType.Chapter && s.ElementId == aUpdatedChapterList[x].ChapterID);
                        lProtocolStructureElementList.Add(lChangedStructureElement);

                        int lBackupChapterIndex = Structure.IndexOf(lChangedStructureElement);

                        Structure.Remove(lChangedStructureElement);

                        //Move all chapterContentItems with the changed chapter
                        if ((Structure.Count - 1) >= lBackupChapterIndex && Structure[lBackupChapterIndex].Type == StructureElementType.ReportItem)
                        {
                            while (Structure[lBackupChapterIndex].Type == StructureElementType.ReportItem)
                            {
                                lProtocolStructureElementList.Add(Structure[lBackupChapterIndex]);
                                Structure.Remove(Structure[lBackupChapterIndex]);
                            }
                        }

                        // Inserting the block in reverse at one index leaves the chapter first and
                        // its items in their original order.
                        foreach (ProtocolStructureElement lProtocolStructureElement in lProtocolStructureElementList.Where(s => s != null).Reverse())
                        {
                            Structure.Insert(x + lFirstItemIndex, lProtocolStructureElement);
                        }

                        lOverrideSorting = true;
                    }
                    // A chapter already in place also sets the flag, so its items are skipped at
                    // the next position.
                    if (lNextElement.Type == StructureElementType.Chapter && aUpdatedChapterList[x].ChapterID == lNextElement.ElementId)
                    {
                        lOverrideSorting = true;
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could handle updated ChapterList to resort Structure");
                throw;
            }
        }
        /// <summary>
        /// Index 0 appends to the end instead of inserting at the front. Any other index inserts
        /// before the element now at that position, and Structure.Count appends.
        /// </summary>
        public void InsertElementAtIndex(int aIndex, ProtocolStructureElement lElement)
        {
            if (aIndex == 0)
            {
                Structure.Add(lElement);
            }
            else
            {
                Structure.Insert(aIndex, lElement);
            }
        }
        /// <summary>
        /// List.Remove removes the first equal element and does nothing when it is absent.
        /// </summary>
        public void RemoveElement(ProtocolStructureElement lElement)
        {
            Structure.Remove(lElement);
        }

        /// <summary>
        /// Sets Visible on each top-level report item to whether any of its InvolvedEntities has an
        /// ID in aInvolvedEntityIds. An empty ID list hides every item with a non-null collection,
        /// and items whose collection is null keep their current visibility. Every top-level report
        /// item element needs a loaded Element, since it is cast and read directly.
        /// </summary>
        public void FilterByInvolvedEntityIds(List<int> aInvolvedEntityIds)
        {
            foreach (ProtocolStructureElement lStructureElement in Structure)
            {
                if (lStructureElement.Type == StructureElementType.ReportItem)
                {
                    ICollection<InvolvedEntity> lReportItemInvolvedEntities = ((ReportItem)lStructureElement.Element).InvolvedEntities;
                    if (lReportItemInvolvedEntities != null)
                    {
                        lStructureElement.Visible = lReportItemInvolvedEntities.Any(i => aInvolvedEntityIds.Contains(i.InvolvedEntityID));
                    }
                }
            }
        }

        /// <summary>
        /// Disposes every element and clears Structure. Afterwards Structure is null, so the query
        /// properties and most methods throw.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Structure is cleared and set to null even when disposing is false; only the disposal of
        /// each element depends on it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    if (Structure != null)
                    {
                        foreach (ProtocolStructureElement lElement in Structure)
                        {
                            lElement.Dispose();
                        }
                    }
                }

                if (Structure != null)
                {
                    Structure.Clear();
                }
                Structure = null;

                this._disposed = true;
            }
        }
    }
}
