/*
 * Loads and reloads report items through an Entity Framework context, decides whether an item
 * differs in substance from its predecessor, attaches pending logs to an item's root, and builds
 * and saves new report items. The lines at the top are global usings that apply to every file in
 * the project. Most methods report failures through an out Status_ReportItemSaving value and a log
 * entry rather than an exception. SaveNewReportItem ties the rest together: it reloads the chosen
 * parent through LoadAndRefreshReportItemFromContext and hands the prepared item and its pending
 * Create log to SaveReportItem. The only shared static state that the code reads is a lazily
 * created rich text editor.
 */
global using System;
global using System.Collections.Generic;
global using System.Collections;
global using System.ComponentModel;
global using System.Data;
global using System.Drawing;
global using System.Linq;
global using System.Text;
global using System.Windows.Forms;
using System.Data.Entity;
using DevExpress.XtraRichEdit;
using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.API.Native.Implementation;

namespace Gartetix.GartetixX.Data {



    public static partial class XControllerSave
    {
        private static RichTextEditorRibbon? _richTextEditor;
        private static Dictionary<int, float> _cacheForNewEstimatedPanelHeights;
        private static bool _cacheForNewEstimatedPanelHeightsIsSaved;
        private static bool _timerForEstimatedPanelHeightUpdateIsSet;

        /// <summary>
        /// Created on the first read and then kept in the static field, so every caller of this
        /// static class shares one editor instance.
        /// </summary>
        private static RichTextEditorRibbon RichTextEditor
        {
            get
            {
                if (_richTextEditor == null)
                {
                    _richTextEditor = new RichTextEditorRibbon();
                }
                return _richTextEditor;
            }
        }


		/// <summary>
		/// Returns true and the item when it is found; returns false with a not-found or
		/// fetch-error status otherwise. The out values are reset first, so a false result always
		/// leaves aReportItem null or partly loaded.
		/// </summary>
		public static bool LoadAndRefreshReportItemFromContext( CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, out ReportItem? aReportItem, out Status_ReportItemSaving aStatus)
		{
			aStatus = Status_ReportItemSaving.NoErrors;
			aReportItem = null;
			try
			{
                // An entity already tracked by this context is reused rather than queried again,
                // so callers holding that same object see the refreshed values.
                if (aContext.ChangeTracker.Entries<ReportItem>().Any(s => s.Entity.ReportItemID == aReportItemId))
				{
					aReportItem = aContext.ChangeTracker.Entries<ReportItem>().FirstOrDefault(s => s.Entity.ReportItemID == aReportItemId)
						.Entity;
				}

				if (aReportItem == null)
				{
					aReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aReportItemId);
				}
				else
				{
					// Reload overwrites the tracked entity's current values with the database
					// values, so any unsaved edits on it are discarded.
					aContext.Entry(aReportItem).Reload();
				}

				if (aReportItem == null)
				{
					aStatus = Status_ReportItemSaving.Error_ItemNotFound_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportItemFromContext", string.Format("No item with ReportItemID {0} found. ", aReportItemId));
					return false;
				}

                // Each related entity already loaded on the item is reloaded as well, so stale
                // local copies do not survive the refresh.
                if (aReportItem.InvolvedEntities.Any())
                {
					foreach (var lInvolvedEntity in aReportItem.InvolvedEntities.Reverse())
					{
                        aContext.Entry(lInvolvedEntity).Reload();
                    }
				}

                
				// The status reference and the four collections are loaded explicitly, so later
				// code can read them without relying on lazy loading.
				aContext.Entry(aReportItem).Reference(s => s.ItemStatus).Load();
				aContext.Entry(aReportItem).Collection(s => s.InvolvedEntities).Load();
				aContext.Entry(aReportItem).Collection(s => s.ReportItemImages).Load();
				aContext.Entry(aReportItem).Collection(s => s.ReportItemDocuments).Load();
				aContext.Entry(aReportItem).Collection(s => s.ReportItemAttributeValues).Load();
			}
			catch (Exception e)
			{
				aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
				aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportItemFromContext", string.Format("Error while fetching and refreshing ReportItemID {0}. ", aReportItemId, e));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reloads only when the context tracks an item with the same ID. An untracked item is left
		/// unchanged, and the method still returns true.
		/// </summary>
		public static bool RefreshReportItemFromContext(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext, out Status_ReportItemSaving aStatus)
		{
			aStatus = Status_ReportItemSaving.NoErrors;
			try
			{
                if (aContext.ChangeTracker.Entries<ReportItem>().Any(s => s.Entity.ReportItemID == aReportItem.ReportItemID))
				{
					aContext.Entry(aReportItem).Reload();
				}
			}
			catch (Exception e)
			{
				aStatus = Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix;
				aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshReportItemFromContext", string.Format("Error while fetching and refreshing ReportItemID {0}. ", aReportItem.ReportItemID, e));
				return false;
			}

			return true;
		}

		



		/// <summary>
		/// Sets aValue to true when the item has content of its own or differs from its
		/// predecessor. The return value is true whenever no exception escapes. On success aStatus
		/// stays CheckForChangesWereMade_ToPhenix rather than NoErrors. Exceptions are logged,
		/// marked in aStatus and rethrown.
		/// </summary>
		public static bool CheckForChangesWereMade(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, Entities aContext, out bool aValue, out Status_ReportItemSaving aStatus)
        {
            aStatus = Status_ReportItemSaving.CheckForChangesWereMade_ToPhenix;
            aValue = false;
            try
            {
				// An item counts as empty only when all of these hold: the content and free text
				// are blank, there is no undeleted image of type ReportItem, there is no undeleted
				// actual document, and the history is neither completed nor dated.
				bool lItemHasNoContent = false;
				if (string.IsNullOrWhiteSpace(aReportItem.ReportItemContentText)
				    && string.IsNullOrWhiteSpace(aReportItem.ReportItemFreeText))
				{
					if (aReportItem.ReportItemImages == null 
					    || !aReportItem.ReportItemImages.Any(s => !s.IsDeleted && s.ImageType == ReportImageType.ReportItem))
					{
						if (aReportItem.ActualReportItemDocuments == null 
						    || !aReportItem.ActualReportItemDocuments.Any(s => !s.IsDeleted))
						{
							if (aReportItem.IsHistoryCompleted == false
							    && aReportItem.HistoryCompletedDate == null)
							{
                                lItemHasNoContent = true;
                            }
                        }
                    }
				}

                if (!lItemHasNoContent)
                {
                    aValue = true;
                }
                else if (aReportItem.Predecessor != null && (aReportItem.Predecessor.UseDayFormat != aReportItem.UseDayFormat || aReportItem.Predecessor.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString != aReportItem.HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString))
                {
                    aValue = true;
                }
                else
                {
                    // The predecessor's involved entities are read fresh from the database, with
                    // their groups included, while the current item's come from its loaded
                    // collection. Deleted rows are dropped on both sides.
                    List<InvolvedEntity> lInvolvedEntitiesOfPredecessor = aContext.InvolvedEntities.Include(s => s.EmployeeProjectDataGroup).Where(s => s.ReportItemID == aReportItem.PredecessorID && s.IsDeleted == false).ToList();
                    List<InvolvedEntity> lInvolvedEntities = aReportItem.InvolvedEntities.Where(s => s.IsDeleted == false).OrderBy(s => s.EmployeeProjectDataGroupID).ThenBy(s => s.EmployeeProjectDataID).ToList();

                    // A different number of undeleted involved entities is a change. For example,
                    // two on the predecessor and three on the item give true without any field
                    // comparison.
                    if (lInvolvedEntitiesOfPredecessor.Count != lInvolvedEntities.Count)
                    {
                        aValue = true;
                    }
                    else
                    {
                        // Both lists are sorted by group ID and then by data ID, so index j pairs
                        // up corresponding entities for the comparison below.
                        lInvolvedEntitiesOfPredecessor = lInvolvedEntitiesOfPredecessor.OrderBy(s => s.EmployeeProjectDataGroupID).ThenBy(s => s.EmployeeProjectDataID).ToList();
                        for (int j = 0; j < lInvolvedEntitiesOfPredecessor.Count; j++)
                        {
                            // Every listed date, week, year, responsibility and print flag must
                            // match pairwise. A single mismatch marks the item changed and ends
                            // the loop.
                            if (lInvolvedEntitiesOfPredecessor[j].EmployeeProjectDataID == lInvolvedEntities[j].EmployeeProjectDataID &&
                                lInvolvedEntitiesOfPredecessor[j].CalenderWeekDueDateActual == lInvolvedEntities[j].CalenderWeekDueDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].CalenderWeekDueDateIsToBe == lInvolvedEntities[j].CalenderWeekDueDateIsToBe &&
                                lInvolvedEntitiesOfPredecessor[j].CalenderWeekStartDateActual == lInvolvedEntities[j].CalenderWeekStartDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].CalenderWeekStartDateIsToBe == lInvolvedEntities[j].CalenderWeekStartDateIsToBe &&
                                lInvolvedEntitiesOfPredecessor[j].DueDateActual == lInvolvedEntities[j].DueDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].DueDateIsToBe == lInvolvedEntities[j].DueDateIsToBe &&
                                lInvolvedEntitiesOfPredecessor[j].EntityIsResponsible == lInvolvedEntities[j].EntityIsResponsible &&
                                lInvolvedEntitiesOfPredecessor[j].IsPostAppointment == lInvolvedEntities[j].IsPostAppointment &&
                                lInvolvedEntitiesOfPredecessor[j].PrintCompany == lInvolvedEntities[j].PrintCompany &&
                                lInvolvedEntitiesOfPredecessor[j].PrintAbbreviation == lInvolvedEntities[j].PrintAbbreviation &&
                                lInvolvedEntitiesOfPredecessor[j].PrintEmployee == lInvolvedEntities[j].PrintEmployee &&
                                lInvolvedEntitiesOfPredecessor[j].PrintFunction == lInvolvedEntities[j].PrintFunction &&
                                lInvolvedEntitiesOfPredecessor[j].StartDateActual == lInvolvedEntities[j].StartDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].StartDateIsToBe == lInvolvedEntities[j].StartDateIsToBe &&
                                lInvolvedEntitiesOfPredecessor[j].YearDueDateActual == lInvolvedEntities[j].YearDueDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].YearDueDateIsToBe == lInvolvedEntities[j].YearDueDateIsToBe &&
                                lInvolvedEntitiesOfPredecessor[j].YearStartDateActual == lInvolvedEntities[j].YearStartDateActual &&
                                lInvolvedEntitiesOfPredecessor[j].YearStartDateIsToBe == lInvolvedEntities[j].YearStartDateIsToBe)
                            {
                                // Groups are compared by GroupShortName, not by ID. A different
                                // group with the same short name therefore counts as unchanged.
                                if (lInvolvedEntitiesOfPredecessor[j].EmployeeProjectDataGroupID != null &&
                                    lInvolvedEntities[j].EmployeeProjectDataGroupID != null)
                                {
                                    var lGroup = lInvolvedEntities[j].EmployeeProjectDataGroup;
                                    // The current entity's group may not be loaded, so it is
                                    // fetched from the context by its ID.
                                    if (lGroup == null)
                                    {
                                        var lGroupId = lInvolvedEntities[j].EmployeeProjectDataGroupID;
                                        lGroup = aContext.EmployeeProjectDataGroups
                                            .FirstOrDefault(s => s.EmployeeProjectDataGroupID == lGroupId);
                                    }

                                    if (lInvolvedEntitiesOfPredecessor[j].EmployeeProjectDataGroup.GroupShortName !=
                                        lGroup.GroupShortName)
                                    {
                                        aValue = true;
                                        break;
                                    }
                                }
                                else if (lInvolvedEntitiesOfPredecessor[j].EmployeeProjectDataGroupID == null &&
                                    lInvolvedEntities[j].EmployeeProjectDataGroupID == null)
                                {
                                    aValue = false;
                                }
                                else
                                {
                                    aValue = true;
                                    break;
                                }
                            }
                            else
                            {
                                aValue = true;
                                break;
                            }
                        }
                    }

					// Reached only when the plain content text is blank and nothing else differs.
					// The RTF is parsed so that content the plain text does not show still counts.
					if (!aValue)
					{
						RichEditDocumentServer lRichText = new RichEditDocumentServer();
						lRichText.RtfText = aReportItem.ReportItemContentRTF;
						// Paragraphs are scanned from the last to the first. A paragraph with
						// visible text, an inline image, a shape, or a start or end inside a table
						// cell marks the item changed.
						for (int i = lRichText.Document.Paragraphs.Count - 1; i >= 0; i--)
						{
							DocumentRange thisParagraphsRange = lRichText.Document.Paragraphs[i].Range;
							string thisParagraphsText = lRichText.Document.GetText(thisParagraphsRange);
							var InLinePictures = ((NativeReadOnlyDocumentImageCollection)lRichText.Document.Images.Get(thisParagraphsRange));
							var InLinePictures2 = ((NativeReadOnlyShapeCollection)lRichText.Document.Shapes.Get(thisParagraphsRange));
							var lCellStart = lRichText.Document.Tables.GetTableCell(lRichText.Document.Paragraphs[i].Range.Start);
							var lCellEnd = lRichText.Document.Tables.GetTableCell(lRichText.Document.Paragraphs[i].Range.End);
							if (!string.IsNullOrWhiteSpace(thisParagraphsText) 
                                || InLinePictures.Any() 
                                || InLinePictures2.Any()
                                || lCellStart != null
                                || lCellEnd != null)
                            {
                                aValue = true;
                                break;
                            }
						}
					}
				
				}

                // A non-blank comment sets AdditionalChangesWereMade on the item regardless of
                // aValue.
                if (!string.IsNullOrWhiteSpace(aReportItem.ReportItemComment))
				{
					aReportItem.AdditionalChangesWereMade = true;
				}

			}
			catch (Exception)
			{
				aStatus = Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix;
				aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.CheckForChangesWereMade", string.Format("Error while checking for Changes for {0}.", aReportItem.ReportAndReportItemCode));
				throw;
			}
            
            return true;
        }

		/// <summary>
		/// Queues the given logs in the context under the item's root ID and returns true unless an
		/// exception is rethrown. A null or empty list adds nothing, but aStatus is still set to
		/// Handling_ItemLogs_ToPhenix.
		/// </summary>
		public static bool AddReportItemLogsToRoot(CurrentUserEnvironment aEnvironment, ReportItem aReportItem, List<ReportItemLog>? aReportItemLogs, Entities aContext, out Status_ReportItemSaving aStatus)
		{
            aStatus = Status_ReportItemSaving.Handling_ItemLogs_ToPhenix;
			bool lResult = true;
            if (aReportItemLogs != null && aReportItemLogs.Any())
			{
				try
				{
					// The item's own ID is used unless it is not a root and has a RootID. For
					// example, item 57 with RootID 12 and IsRoot false sends its logs to 12. With
					// IsRoot false and no RootID they go to 57.
					int lRootID = aReportItem.ReportItemID;
                    if (aReportItem.IsRoot == false)
					{
						if (aReportItem.RootID != null)
						{
							lRootID = (int) aReportItem.RootID;
						}
					}

					foreach (var lReportItemLog in aReportItemLogs)
					{
						lReportItemLog.ReportItemID = lRootID;
						// The logs are only added to the context here. They reach the database on
						// whatever later save runs on this context.
						aContext.ReportItemLogs.Add(lReportItemLog);
					}
				}
				catch (Exception)
				{
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.AddReportItemLogsToRoot", "Error while adding ReportItemLogs.");
					aStatus = Status_ReportItemSaving.Error_SavingItemLog_ToPhenix;
					throw;
				}
			}

			return lResult;
		}


		/// <summary>
		/// Returns the saved item, or null when preparation, parent loading or SaveReportItem
		/// fails. Exceptions from the inner steps are caught by the outer handler, logged, and
		/// turned into an Error_Unspecified_ToPhenix status.
		/// </summary>
		public static ReportItem? SaveNewReportItem(CurrentUserEnvironment aEnvironment, int aReportId, int? aChapterId, int? aParentItemId, UnsavedChanges_AttributeValues aUnsavedChangesAttributeValues, ReportCollectionSetting aSetting, Entities aContext, out Status_ReportItemSaving aStatus)
		{
            aStatus = Status_ReportItemSaving.NoErrors;
            ReportItem lNewReportItem = new ReportItem();
			List<ReportItemLog> lPendingReportItemLogs = new List<ReportItemLog>();
			
            try
            {
				aEnvironment.Log(ErrorLogLevel.Notice, "XControllerSave.SaveNewReportItem", string.Format("Preparing new ReportItem for ReportID: {0} with Chapter: {1} for saving (GartetixX).", aReportId, aChapterId ?? 0));
				// Starts as the collection setting's digit count and may be replaced by
				// GenerateItemCode before it is passed to SaveReportItem.
				int maxAmountOfDigits = 0; 
				try
                {
					// The Create log is kept in a local list instead of the context, so it is
					// written together with the item by SaveReportItem.
					lPendingReportItemLogs.Add(new ReportItemLog(aEnvironment, LogModule.Editor, LogMethod.Create, LogType.Info, string.Empty, string.Empty, aReportId, null, aContext, null));
					// The default open status is used unless a completed or canceled parent
					// replaces it below.
					var lItemStatus = ReportItemStatus.GetOrCreateDefaultOpenStatus(aSetting.ReportCollectionSettingID, aContext, false);
					var lReportCollectionID = aContext.Reports.FirstOrDefault(s => s.ReportID == aReportId).ReportCollectionID;
					maxAmountOfDigits = aContext.ReportCollectionSettings.FirstOrDefault(s => s.ReportCollectionSettingID == lReportCollectionID).NumberOfDigitsForReportItemCode;
					// The newest item in the same report and chapter, found by the highest ID,
					// supplies the day format for the new item.
					var lSampleReportItem = aContext.ReportItems.Where(s => s.ReportID == aReportId && s.ChapterID == aChapterId).OrderByDescending(s => s.ReportItemID).FirstOrDefault();

					ReportItem lSomeUsefulDirectParentItem = null;
					
                    if (aParentItemId != null)
					{
						ReportItem? lParentItem;
						lSomeUsefulDirectParentItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == (int)aParentItemId);

						if (lSomeUsefulDirectParentItem != null)
						{
							// For example, if the chosen parent 40 is a sub-item under 30 and 30
							// is not a sub-item, the new item is attached to 30.
							while (lSomeUsefulDirectParentItem != null && lSomeUsefulDirectParentItem._IsSubReportItem)
							{
								//im falle, ein parentreportitem, auf welches eine item  verweist, ebenfalls unterpunkt ist
								lSomeUsefulDirectParentItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lSomeUsefulDirectParentItem.ParentReportItemID);
							}
						}	

						// If the climb ends at a missing item, aParentItemId keeps the value the
						// caller passed in.
						if (lSomeUsefulDirectParentItem != null)
						{
							aParentItemId = lSomeUsefulDirectParentItem.ReportItemID;
						}
						

						// On failure the status from the load is replaced by the more specific
						// parent-loading error.
						if (!LoadAndRefreshReportItemFromContext(aEnvironment, (int) aParentItemId, aContext, out lParentItem, out aStatus))
						{
							aStatus = Status_ReportItemSaving.Error_LoadingParentItem_ToPhenix;
							return null;
						}

						// A new child of a completed or canceled parent takes that parent's status
						// instead of the default open one.
						var lItemStat = aContext.ReportItemStatus.FirstOrDefault(s => s.ItemStatusID == lParentItem.ItemStatusID);
						if (lItemStat != null)
						{
							if (lItemStat.StatusType == ReportItemStatusType.Completed
							    || lItemStat.StatusType == ReportItemStatusType.Canceled)
							{
								lItemStatus = lItemStat;
							}
						}

						lNewReportItem.ParentReportItemID = aParentItemId;
						// Sub-items get a code derived from the parent. Their SortingNumber is not
						// assigned in this branch.
						lNewReportItem.ReportItemCode = ReportItem.GenerateSubItemCode(aEnvironment, (int)aParentItemId, aContext);
					}
					else
					{
						// Top-level items get a report-wide code. maxAmountOfDigits is passed in
						// and may come back with a new value.
						lNewReportItem.ReportItemCode = ReportItemStaticMethods.GenerateItemCode(aEnvironment, aReportId, aSetting.ReportCollectionSettingID, aContext, maxAmountOfDigits, out maxAmountOfDigits);
						int lMaximumSortingNumber = 0;
						// The Any check keeps Max from running over an empty set. For example,
						// existing numbers 0, 1 and 4 give 5, and a report without items gives 0.
						if (aContext.ReportItems.Any(s => s.ReportID == aReportId))
						{
							lMaximumSortingNumber = aContext.ReportItems.Where(s => s.ReportID == aReportId).Max(s => s.SortingNumber) + 1;
						}
						lNewReportItem.SortingNumber = lMaximumSortingNumber;
					}

					lNewReportItem.ReportItemShort = string.Empty;
					// The collection's root text block, when present, supplies the initial RTF and
					// plain content. Otherwise both start as empty strings.
					var lTemplate = aContext.ReportCollections.Include(s => s.ReportItemTextblockForRoot).FirstOrDefault(s => s.ReportCollectionID == lReportCollectionID).ReportItemTextblockForRoot;

					if (lTemplate != null)
					{
						lNewReportItem.ReportItemContentRTF = lTemplate.ContentRTF;
						lNewReportItem.ReportItemContentText = lTemplate.ContentText;
					}
					else
					{
						lNewReportItem.ReportItemContentRTF = string.Empty;
						lNewReportItem.ReportItemContentText = string.Empty;
					}

					lNewReportItem.UseDayFormat = lSampleReportItem != null ? lSampleReportItem.UseDayFormat : true;

					lNewReportItem.ReportItemFreeTextRTF = string.Empty;
					lNewReportItem.ReportItemFreeText = string.Empty;
					lNewReportItem.ReportItemComment = string.Empty;
					lNewReportItem.ReportItemCommentRTF = string.Empty;
					// A chapter ID of 0 is stored as null, so 0 and null both mean no chapter.
					lNewReportItem.ChapterID = (aChapterId == 0) ? null : aChapterId;
					lNewReportItem.ReportID = aReportId;
					// Both the navigation property and the foreign key are set, so the status is
					// consistent before the save.
					lNewReportItem.ItemStatus = lItemStatus;
					lNewReportItem.ItemStatusID = lItemStatus.ItemStatusID;
					lNewReportItem.StatusText = lItemStatus.LocalizedItemStatusName;
					lNewReportItem.ChangesWereMade = true;
					lNewReportItem.CreatedInLaptopMode = true;
					lNewReportItem.CreationDate = DateTime.Now;
					lNewReportItem.CreatedByID = aEnvironment.CurrentUserId;
					// Every new item, including a sub-item, starts out marked as root with a fold
					// panel height estimate of 150.
					lNewReportItem.IsRoot = true;
					lNewReportItem.EstimatedFoldPanelHeight = 150;
					lNewReportItem.InheritAttributeValues(aEnvironment, aContext, false);
				}
				catch (Exception)
				{
					aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Notice, "XControllerSave.SaveNewReportItem", string.Format("Preparing new ReportItem for ReportID: {0} with ChapterID: {1} for saving (GartetixX).", aReportId, aChapterId ?? 0));
					throw;
				}

				// Passes the item's own chapter, NotPrintWholeItem and short text, the digit count
				// from code generation, and the pending Create log. A false result turns into a
				// null return with the status set by SaveReportItem.
				if (!SaveReportItem(aEnvironment, lNewReportItem, aUnsavedChangesAttributeValues, true, lNewReportItem.ChapterID, lNewReportItem.NotPrintWholeItem, lNewReportItem.ReportItemShort, aSetting, aContext, out aStatus, maxAmountOfDigits, false, lPendingReportItemLogs))
				{
                    aEnvironment.Log(ErrorLogLevel.Notice, "XControllerSave.SaveNewReportItem", string.Format("Saving new ReportItem via XControllerSave.SaveReportItem for ReportID: {0} with ChapterID: {1} for saving (GartetixX).", aReportId, aChapterId ?? 0));
                    return null;
				}
			}
			catch (Exception e)
            {
				aStatus = Status_ReportItemSaving.Error_Unspecified_ToPhenix;
				aEnvironment.Log(ErrorLogLevel.Notice, "XControllerSave.SaveNewReportItem", string.Format("Error while saving new item. {0}", e));
				return null;
			}

            return lNewReportItem;
        }
	}
}
