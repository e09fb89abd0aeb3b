/*
 * Extends ReportItem with attribute inheritance, restructuring of item chains, and unmapped
 * display properties for binding and printing. InheritAttributeValues picks a source list of
 * attribute values from the mode set on the report's collection. It copies the inheritable
 * report-item values that the item lacks into the context, then optionally saves and advances a
 * job-step progress tuple. RemoveSubReportItemStatus and SwitchParentItem load tracked items,
 * change parent links and codes along a chain, and save once at the end. On any exception they log
 * and return false. The NotMapped properties build fresh lists and strings on each read and are
 * never persisted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportItem : ModelBase, IUsableByPropertyGrid
    {
        /// <summary>
        /// Returns the job-step tuple, advanced by one if a worker and steps are given. When
        /// aContext is null, no attributes are touched and only the progress step runs. Each
        /// related entity is taken from its navigation property when loaded, and otherwise queried
        /// with AsNoTracking. New values are added to aContext, and are saved here only when
        /// aSaveChangesImmediatly is true.
        /// </summary>
        public Tuple<int, int> InheritAttributeValues(CurrentUserEnvironment aEnvironment, Entities aContext, bool aSaveChangesImmediatly, Tuple<int, int> aJobSteps = null, System.ComponentModel.BackgroundWorker aJobWorker = null)
        {
            try
            {
                // A cancelled job returns the steps unchanged, without inheriting anything or
                // counting this item as a finished step.
                if (aJobWorker != null && aJobWorker.CancellationPending)
                {
                    return aJobSteps;
                }
                Report lReport = null;
                ReportCollection lReportCollection = null;
                Folder lFolder = null;
                Project lProject = null;
                if (aContext != null)
                {
                    // Work is done only for an item whose report has a positive ID or is already
                    // attached as a navigation object.
                    if (this.ReportID > 0 || Report != null)
                    {
                        // Loads the report with its attribute values and their attributes. If no
                        // row matches the ID, as for an unsaved report, it falls back to the
                        // attached Report object.
                        lReport = aContext.Reports.AsNoTracking().Include(a => a.ReportAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.ReportID == this.ReportID) ?? Report;
                        // The collection decides the inheritance mode. It is queried by ID only
                        // when the navigation property is not loaded.
                        lReportCollection = lReport.ReportCollection;
                        if (lReportCollection == null)
                        {
                            lReportCollection = aContext.ReportCollections.AsNoTracking().Include(a => a.ReportCollectionAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.ReportCollectionID == lReport.ReportCollectionID);
                        }
                        IEnumerable<AttributeValue> lInheritableAttributeValues = null;
                        // Each case only chooses lInheritableAttributeValues. If it stays null
                        // (None, or FromPredecessor without a predecessor), nothing is added
                        // below.
                        switch (lReportCollection.AttributeInheritance)
                        {
                            // Walks collection, then folder, then project, loading each level by
                            // its foreign key when the navigation is empty.
                            case AttributeInheritance.FromProject:
                                lFolder = lReportCollection.Folder;
                                if (lFolder == null)
                                {
                                    lFolder = aContext.Folders.AsNoTracking().Include(a => a.FolderAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.FolderID == lReportCollection.FolderID);
                                }
                                lProject = lFolder.Project;
                                if (lProject == null)
                                {
                                    lProject = aContext.Projects.AsNoTracking().Include(a => a.ProjectAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.ProjectID == lFolder.ProjectID);
                                }
                                // The fallback query does not include Attribute, so those
                                // attributes are loaded one by one in the loop below.
                                ICollection<ProjectAttributeValue> lProjectAttributeValue = lProject.ProjectAttributeValues;
                                if (lProjectAttributeValue == null)
                                {
                                    lProjectAttributeValue = aContext.ProjectAttributeValues.AsNoTracking().Where(x => x.ProjectID == lProject.ProjectID).ToList();
                                }
                                lInheritableAttributeValues = lProjectAttributeValue;
                                break;
                            // FromContainer takes the values stored on the item's own report.
                            case AttributeInheritance.FromContainer:
                                ICollection<ReportAttributeValue> lReportAttributeValues = lReport.ReportAttributeValues;
                                if (lReportAttributeValues == null)
                                {
                                    lReportAttributeValues = aContext.ReportAttributeValues.AsNoTracking().Where(x => x.ReportID == lReport.ReportID).ToList();
                                }
                                lInheritableAttributeValues = lReportAttributeValues;
                                break;
                            // With a parent item, the parent's values are used. A root item falls
                            // back to the report's values, as FromContainer does.
                            case AttributeInheritance.FromParent:
                                if (this.ParentReportItemID.HasValue)
                                {
                                    ReportItem lParent = ParentReportItem;
                                    if (lParent == null)
                                    {
                                        lParent = aContext.ReportItems.AsNoTracking().Include(a => a.ReportItemAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.ReportItemID == this.ParentReportItemID);
                                    }
                                    ICollection<ReportItemAttributeValue> lParentReportItemAttributeValues = lParent.ReportItemAttributeValues;
                                    if (lParentReportItemAttributeValues == null)
                                    {
                                        lParentReportItemAttributeValues = aContext.ReportItemAttributeValues.AsNoTracking().Where(x => x.ReportItemID == lParent.ReportItemID).ToList();
                                    }
                                    lInheritableAttributeValues = lParentReportItemAttributeValues;
                                }
                                else
                                {
                                    ICollection<ReportAttributeValue> lReportAttributeValues2 = lReport.ReportAttributeValues;
                                    if (lReportAttributeValues2 == null)
                                    {
                                        lReportAttributeValues2 = aContext.ReportAttributeValues.AsNoTracking().Where(x => x.ReportID == lReport.ReportID).ToList();
                                    }
                                    lInheritableAttributeValues = lReportAttributeValues2;
                                }
                                break;
                            // Copies from the predecessor item in the chain. With no
                            // PredecessorID, nothing is inherited.
                            case AttributeInheritance.FromPredecessor:
                                if (this.PredecessorID.HasValue)
                                {
                                    ReportItem lPredecessor = Predecessor;
                                    if (lPredecessor == null)
                                    {
                                        lPredecessor = aContext.ReportItems.AsNoTracking().Include(a => a.ReportItemAttributeValues.Select(b => b.Attribute)).FirstOrDefault(x => x.ReportItemID == this.PredecessorID);
                                    }
                                    ICollection<ReportItemAttributeValue> lPredecessorReportItemAttributeValues = lPredecessor.ReportItemAttributeValues;
                                    if (lPredecessorReportItemAttributeValues == null)
                                    {
                                        lPredecessorReportItemAttributeValues = aContext.ReportItemAttributeValues.AsNoTracking().Where(x => x.ReportItemID == lPredecessor.ReportItemID).ToList();
                                    }
                                    lInheritableAttributeValues = lPredecessorReportItemAttributeValues;
                                }
                                break;
                            case AttributeInheritance.None:
                                // No inheritance
                                break;
                        }
                        // Reads the item's stored values fresh from the database. Each value added
                        // below is appended to this list, so a duplicate in the source list is
                        // added only once. Example: a source holding attribute 5 with "A" twice
                        // adds one row.
                        var lCurrentValues = aContext.ReportItemAttributeValues.AsNoTracking().Where(s => s.ReportItemID == this.ReportItemID).ToList();
                        bool lNewValuesAdded = false;
                        if (lInheritableAttributeValues != null)
                        {
                            foreach (AttributeValue lAttributeValue in lInheritableAttributeValues)
                            {
                                // Loads a missing Attribute together with its options, because the
                                // Inheritable, IsReportItem and data-type checks need it.
                                if (lAttributeValue.Attribute == null)
                                {
                                    lAttributeValue.Attribute = aContext.Attributes.AsNoTracking().Include(s => s.AttributeOptions).FirstOrDefault(x => x.AttributeID == lAttributeValue.AttributeID);
                                }
                                // A value is copied only when its attribute is inheritable and
                                // applies to report items, and no current value matches on
                                // AttributeID, Value and AttributeOptionID together. The same
                                // attribute with a different value therefore still adds a row.
                                if (lAttributeValue.Attribute.Inheritable && lAttributeValue.Attribute.IsReportItem && !lCurrentValues.Any(x => x.AttributeID == lAttributeValue.AttributeID && x.Value == lAttributeValue.Value && x.AttributeOptionID == lAttributeValue.AttributeOptionID))
                                {
                                    string lIncrementedValue = null;
                                    string lNewerValue;
                                    bool lIncrementalValuesHaveBeenCreatedSinceInheritance = false;
                                    // For Incremental attributes,
                                    // CheckIncrementalValueAvailability reports whether values
                                    // were created since inheritance, and returns the next value
                                    // through lIncrementedValue.
                                    if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        lIncrementalValuesHaveBeenCreatedSinceInheritance = lAttributeValue.CheckIncrementalValueAvailability(aEnvironment, aContext, AttributeValueCollectionType.ReportItem, out lIncrementedValue, out lNewerValue);
                                    }
                                    // The new row is flagged Inherited and stamped with the
                                    // current user and local time. An incremental value is
                                    // replaced by the incremented one only when the check above
                                    // returned true.
                                    ReportItemAttributeValue lReportItemAttributeValue = new ReportItemAttributeValue
                                    {
                                        AttributeID = lAttributeValue.AttributeID,
                                        AttributeOptionID = lAttributeValue.AttributeOptionID,
                                        CreatedByID = aEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now,
                                        Inherited = true,
                                        Value = lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental && lIncrementalValuesHaveBeenCreatedSinceInheritance ? lIncrementedValue : lAttributeValue.Value /* Fixing incremental if values created since inheritance*/,
                                        ReportItemID = this.ReportItemID
                                    };
                                    // For list and pair types, a value with no option ID that
                                    // parses as an integer becomes the option ID. Example: Value
                                    // "42" and AttributeOptionID null give AttributeOptionID 42.
                                    if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.EditableList || lAttributeValue.Attribute.AttributeDataType == AttributeDataType.StaticList || lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Pair)
                                    {
                                        int lOptionID;
                                        if (lReportItemAttributeValue.AttributeOptionID == null && lReportItemAttributeValue.Value != null && Int32.TryParse(lReportItemAttributeValue.Value, out lOptionID))
                                        {
                                            lReportItemAttributeValue.AttributeOptionID = lOptionID;
                                        }
                                    }
                                    lNewValuesAdded = true;
                                    lCurrentValues.Add(lReportItemAttributeValue);
                                    aContext.ReportItemAttributeValues.Add(lReportItemAttributeValue);
                                }
                            }
                        }
                        // Without an immediate save, the added rows stay pending in aContext until
                        // the caller saves.
                        if (aSaveChangesImmediatly && lNewValuesAdded)
                        {
                            aContext.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Logs at Debug level and rethrows. The progress step below is then skipped.
                aEnvironment.Log(ErrorLogLevel.Debug, "ReportItem.InheritAttributeValues()", $"Error inheriting AttributeValues for ReportItemID: {this.ReportItemID}. ");
                throw;
            }

            // Progress is tracked only when both the worker and the step tuple are supplied. Item1
            // is the finished count and Item2 the total.
            if (aJobWorker != null && aJobSteps != null)
            {
                if (aJobWorker.CancellationPending)
                {
                    return aJobSteps;
                }
                aJobSteps = new Tuple<int, int>(aJobSteps.Item1 + 1, aJobSteps.Item2);
                // The cast applies to the rounded numerator, so this is integer division. Example:
                // Item1 3 and Item2 8 give 300 / 8 = 37. Item2 must not be zero.
                int lPercent = (int)Math.Round(100d * aJobSteps.Item1) / aJobSteps.Item2;
                // Report any progress to GUI
                if (lPercent != 100)
                {
                    // A value of exactly 100 is not reported from here, so the final step sends no
                    // progress update.
                    aJobWorker?.ReportProgress(lPercent);
                }
            }
            return aJobSteps;

        }

        /// <summary>
        /// Counts the given item plus every item reached through Successor links. Example: A→B→C
        /// gives 3, and a null argument gives 0. Only Successor objects already loaded are
        /// followed.
        /// </summary>
        public static int CountSuccessors(ReportItem lItemToCount)
        {
            int lNumberOfSuccessors = 0;
            ReportItem lItemToSearchFor = lItemToCount;
            while (lItemToSearchFor != null)
            {
                lNumberOfSuccessors++;
                lItemToSearchFor = lItemToSearchFor.Successor;
            }
            return lNumberOfSuccessors;
        }

        /// <summary>
        /// Turns the given item and each item in its successor chain into root items and saves
        /// once. It returns false after logging if any step throws, in which case nothing from the
        /// loop is saved.
        /// </summary>
        public static bool RemoveSubReportItemStatus(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities context)
        {
            bool lSuccess = true;
            // Loads the Successor links so the loop can follow the chain from aReportItem to its
            // end.
            aReportItem.LoadSuccessors(context);
            ReportItem lReportItemToConvert = aReportItem;
            try
            {
                List<ReportItem> lNewReportItems = new List<ReportItem>();
                while (lReportItemToConvert != null)
                {
                    // Fetches a tracked copy that includes the collection setting, which is needed
                    // for the code width.
                    ReportItem lReportItemFromContext = context.ReportItems.Include(s => s.ItemStatus).Include(s => s.Report.ReportCollection.ReportCollectionSetting).FirstOrDefault(s => s.ReportItemID == lReportItemToConvert.ReportItemID);
                    lReportItemFromContext.ParentReportItem = null;
                    lReportItemFromContext.ParentReportItemID = null;
                    lReportItemFromContext.LastModifiedDate = DateTime.Now;
                    lReportItemFromContext.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                    // Clears the parent link and marks the entity Modified, so the update is
                    // written on save.
                    context.Entry(lReportItemFromContext).State = System.Data.Entity.EntityState.Modified;
                    // Generate code for this item as new root
                    if (lReportItemFromContext.ReportItemCode.Contains('.'))
                    {
                        string lNewCode = "";
                        // Only dotted (sub-item) codes are regenerated. Items whose code has no
                        // dot keep it.
                        int lNumberOfDigitsForReportItemCode = lReportItemFromContext.Report.ReportCollection.ReportCollectionSetting.NumberOfDigitsForReportItemCode;
                        // The new code follows the last item code found for the same report.
                        string lLastCode = GetCurrentLastItemCode(lReportItemFromContext.ReportID, context);
                        if (string.IsNullOrWhiteSpace(lLastCode))
                        {
                            // No other item exist -> Return 1
                            lNewCode = "1";
                            // The first code is "1" padded to the configured width. Example: a
                            // width of 3 gives "001".
                            lNewCode = lNewCode.PadLeft(lNumberOfDigitsForReportItemCode, '0');
                        }
                        else
                        {
                            // Other item exist -> Return LastCode+1.
                            lNewCode = StringTools.IncreaseNumericStringByOne(lLastCode);
                            if (lNewCode.Count() < 4 &&
                                lNewCode.Count() > lNumberOfDigitsForReportItemCode)
                            {
                                lNumberOfDigitsForReportItemCode = lNewCode.Count();
                            }
                        }
                        lReportItemFromContext.ReportItemCode = lNewCode;
                    }
                    // Advances along the original chain objects, not the tracked copies fetched
                    // above.
                    lReportItemToConvert = lReportItemToConvert.Successor;
                    lNewReportItems.Add(lReportItemFromContext);
                }
                // One SaveChanges writes all re-parented items of the chain together.
                context.SaveChanges();
            }
            catch (Exception error)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "RemoveSubReportItemStatus", "Could not convert to ReportItem from SubReportItem.", error);
                lSuccess = false;
            }
            return lSuccess;
        }

        /// <summary>
        /// Re-parents the source root's chain under the target's chain, pairing items by position.
        /// Source items beyond the target's length are deleted. It returns true without changes
        /// when either argument is null, and false after logging on an exception.
        /// </summary>
        public static bool SwitchParentItem(CurrentUserEnvironment aEnvironment, ReportItem aReportItemSource, ReportItem aReportItemTarget, Entities aContext)
        {
            bool lSuccess = true;
            if (aReportItemSource != null && aReportItemTarget != null)
            {
                List<ReportItem> lTargetReportItems = new List<ReportItem>();
                List<ReportItem> lSourceReportItems = new List<ReportItem>();
                try
                {
                    // The source set is the source item plus every item whose RootID points to it.
                    lSourceReportItems = aContext.ReportItems.Include(s => s.Report).Where(s => s.RootID == aReportItemSource.ReportItemID || s.ReportItemID == aReportItemSource.ReportItemID).ToList();
                    if(lSourceReportItems.Any())
                    {
                        // Source items are ordered by report ID to line them up with the target
                        // items by position.
                        lSourceReportItems = lSourceReportItems.OrderBy(s => s.Report.ReportID).ToList();
                        ReportItem lReportItemTargetContext = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aReportItemTarget.ReportItemID);
                        if(lReportItemTargetContext != null)
                        {
                            // A root target gathers its own chain, while a non-root target gathers
                            // the chain of its root. Either way the target itself is included.
                            if(lReportItemTargetContext.IsRoot)
                            {
                                lTargetReportItems = aContext.ReportItems.Include(s => s.Report).Where(s => s.RootID == lReportItemTargetContext.ReportItemID || s.ReportItemID == lReportItemTargetContext.ReportItemID).ToList();
                            }
                            else
                            {
                                lTargetReportItems = aContext.ReportItems.Include(s => s.Report).Where(s => s.RootID == lReportItemTargetContext.RootID || s.ReportItemID == lReportItemTargetContext.RootID).ToList();
                            }
                            // Sorts descending by ReportCode and drops entries after the target,
                            // which removes items from reports with lower codes. Example: codes
                            // R1, R2, R3 with the target in R2 leave R2 and R3, re-sorted
                            // ascending.
                            lTargetReportItems = lTargetReportItems.OrderBy(s => s.Report.ReportCode).Reverse().ToList();
                            int lTargetReportItemIndex = lTargetReportItems.FindIndex(s => s.ReportItemID == lReportItemTargetContext.ReportItemID);
                            // The range is removed only when the target is not already the last
                            // entry, which avoids a zero-length removal.
                            if(lTargetReportItemIndex != lTargetReportItems.Count()-1)
                            {
                                lTargetReportItems.RemoveRange(lTargetReportItemIndex + 1, lTargetReportItems.Count() - lTargetReportItemIndex - 1);
                            }
                            lTargetReportItems = lTargetReportItems.OrderBy(s => s.Report.ReportCode).ToList();
                        }
                    }
                    // Nothing changes when no target chain was found, for example when the source
                    // set or target item was empty.
                    if(lTargetReportItems.Any())
                    {
                        bool lNeedForDelete = false;
                        for (int i = 0; i<lSourceReportItems.Count(); i++)
                        {
                            // Pairs by index. Example: three source items and two targets
                            // re-parent items 0 and 1, and delete item 2.
                            if(i<=lTargetReportItems.Count()-1)
                            {
                                int lId = lSourceReportItems[i].ReportItemID;
                                int lTargetId = lTargetReportItems[i].ReportItemID;
                                ReportItem lReportItemContext = aContext.ReportItems.Include(s => s.ItemStatus).FirstOrDefault(s => s.ReportItemID == lId);
                                lReportItemContext.ParentReportItem = aContext.ReportItems.Include(s => s.ItemStatus).FirstOrDefault(s => s.ReportItemID == lTargetId);
                                lReportItemContext.ParentReportItemID = lTargetId;
                                aContext.Entry(lReportItemContext).State = System.Data.Entity.EntityState.Modified;
                                // The new code is derived from the target parent, so each moved
                                // item gets a sub-code under its new parent.
                                string lGeneratedCode = GenerateSubItemCode(aEnvironment, lTargetReportItems[i].ReportItemID, aContext);
                                lReportItemContext.LastModifiedDate = DateTime.Now;
                                lReportItemContext.ReportItemCode = lGeneratedCode;
                            }
                            else
                            {
                                lNeedForDelete = true;
                                // Surplus source items go to the delete helper one by one with the
                                // same flags.
                                XControllerDelete.DeleteEntity(aEnvironment, lSourceReportItems[i], aContext, false, true, false);
                            }
                        }
                        if(lNeedForDelete)
                        {
                            // After any surplus item, the helper is called once more with a null
                            // entity and a different first flag, before the single save.
                            XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
                        }                        
                        // All re-parenting and deletions are saved together.
                        aContext.SaveChanges();
                    }
                }
                catch (Exception error)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "SwitchParentItem", "Could not switch parent item.", error);
                    lSuccess = false;
                }
            }
            return lSuccess;
        }

        /// <summary>
        /// Not stored in the database. It marks this item to be left out of HistoricItemsForReport.
        /// </summary>
        [NotMapped]
        public bool DoNotPrintAsHistoricItem { get => _doNotPrintAsHistoricItem; set => _doNotPrintAsHistoricItem = value; }
        [NotMapped]
        public List<ReportItem> HistoricItemsForReport
        {
            get
            {
                // Builds a new list on each read, containing only the historic items not flagged
                // DoNotPrintAsHistoricItem.
                return BindingListAllHistoricItemsForReport.Where(s => s.DoNotPrintAsHistoricItem == false).ToList();
            }
        }

        [NotMapped]
        public List<ReportItem> BindingListAllHistoricItemsForReport
        {

            // When unset, each read returns a new empty list, so items added to that returned list
            // are not kept.
            get => _bindingListAllHistoricItemsForReport ?? new List<ReportItem>();
            set => _bindingListAllHistoricItemsForReport = value;
        }
        [NotMapped]
        public List<ReportItem> CurrentItemForReport
        {
            get
            {
                // Wraps this item in a one-element list so it can be bound like the historic
                // lists.
                return new List<ReportItem>() { this };
            }
        }
        [NotMapped]
        public string CompletedString
        {
            get
            {
                string lCompletedString = String.Empty; ;
                // Empty unless the history is completed. The localized "Completed" text gets the
                // short date in the current culture when a date exists.
                if (IsHistoryCompleted)
                {
                    if (HistoryCompletedDate.HasValue)
                    {
                        lCompletedString = string.Format("{0} {1}", ProLocalization.resMan.GetString("Completed"), HistoryCompletedDate.Value.ToShortDateString());
                    }
                    else
                    {
                        lCompletedString = ProLocalization.resMan.GetString("Completed");
                    }
                }
                return lCompletedString;
            }
        }
        /// <summary>
        /// Unmapped sort number with no logic of its own.
        /// </summary>
        [NotMapped]
        public int BindingSortingNumber { get; set; }

        [NotMapped]
        public BindingList<ReportItem> BindingListChildReportItems
        {
            get
            {
                // Children are ordered by their code as strings, so "1.10" sorts before "1.2".
                return new BindingList<ReportItem>(ChildReportItems.OrderBy(s => s.ReportItemCode).ToList());
            }
        }
        [NotMapped]
        public BindingList<ReportItem> BindingListHistoricItems
        {
            get
            {
                // Wraps the filtered historic list in a new BindingList on every read.
                return new BindingList<ReportItem>((IList<ReportItem>)HistoricItemsForReport);
            }
        }
        [NotMapped]
        public BindingList<ReportItemImage> BindingListReportItemImages
        {
            get
            {
                // Only images of type ReportItem are shown, in SortingNumber order.
                return new BindingList<ReportItemImage>(ReportItemImages.Where(s => s.ImageType == ReportImageType.ReportItem).OrderBy(s => s.SortingNumber).ToList());
            }
        }

        [NotMapped]
        public BindingList<CommentBase> BindingListComments
        {
            get
            {
                // Shows comments not flagged deleted, oldest first.
                return new BindingList<CommentBase>(CommentsToDisplay.Where(e => !e.IsDeleted).OrderBy(e => e.CreationDate).ToList());
            }
        }
        [NotMapped]
        public string AllInvolved_String
        {
            get
            {
                string lAllInvolved;
                if (this.InvolvedEntities != null && this.InvolvedEntities.Any())
                {
                    // Entities are sorted by short name, and their display texts are joined with
                    // no separator. A single trailing "\r\n" is then trimmed.
                    IEnumerable<InvolvedEntity> lSortedInvolvedEntities = this.InvolvedEntities.OrderBy(s => s.InvolvedShortName);
                    lAllInvolved = string.Join(string.Empty, lSortedInvolvedEntities.Select(s => s.DisplayNameAndDueDate));
                    if (lAllInvolved.EndsWith("\r\n"))
                    {
                        lAllInvolved = lAllInvolved.Substring(0, lAllInvolved.Length - 2);
                    }
                }
                else
                {
                    lAllInvolved = string.Empty;
                }

                return lAllInvolved;
            }
        }
        [NotMapped]
        public string AllInvolvedShort_String
        {
            get
            {
                string lAllInvolvedShort;
                if (this.InvolvedEntities != null && this.InvolvedEntities.Any())
                {
                    // Joins the short names with no separator and trims one trailing "\r\n" if
                    // present.
                    IEnumerable<InvolvedEntity> lSortedInvolvedEntities = this.InvolvedEntities.OrderBy(s => s.InvolvedShortName);
                    lAllInvolvedShort = string.Join(string.Empty, lSortedInvolvedEntities.Select(s => s.InvolvedShortName));
                    if (lAllInvolvedShort.EndsWith("\r\n"))
                    {
                        lAllInvolvedShort = lAllInvolvedShort.Substring(0, lAllInvolvedShort.Length - 2);
                    }
                }
                else
                {
                    lAllInvolvedShort = string.Empty;
                }

                return lAllInvolvedShort;
            }
        }
        [NotMapped]
        public string AllInvolvedLong_String
        {
            get
            {
                string lAllInvolvedLong;
                if (this.InvolvedEntities != null && this.InvolvedEntities.Any())
                {
                    // Joins the long names, still ordered by short name, and trims one trailing
                    // "\r\n" if present.
                    IEnumerable<InvolvedEntity> lSortedInvolvedEntities = this.InvolvedEntities.OrderBy(s => s.InvolvedShortName);
                    lAllInvolvedLong = string.Join(string.Empty, lSortedInvolvedEntities.Select(s => s.InvolvedLongName));
                    if (lAllInvolvedLong.EndsWith("\r\n"))
                    {
                        lAllInvolvedLong = lAllInvolvedLong.Substring(0, lAllInvolvedLong.Length - 2);
                    }
                }
                else
                {
                    lAllInvolvedLong = string.Empty;
                }

                return lAllInvolvedLong;
            }
        }
        [NotMapped]
        public string AllDocuments_String
        {
            get
            {
                string lAllDocuments;
                if (this.ActualReportItemDocuments != null && this.ActualReportItemDocuments.Any())
                {
                    IEnumerable<ReportItemDocument> lSortedActualReportItemDocuments = this.ActualReportItemDocuments.OrderBy(s => s.Code);
                    // Documents are ordered by Code and joined with Environment.NewLine, so no
                    // trailing break is produced.
                    lAllDocuments = string.Join(Environment.NewLine, lSortedActualReportItemDocuments.Select(s => s.DocumentCodeAndNameFormatted));
                }
                else
                {
                    lAllDocuments = string.Empty;
                }

                return lAllDocuments;
            }
        }

    }
}
