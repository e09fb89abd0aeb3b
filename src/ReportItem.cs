/*
 * Extends the report item entity with values that are computed rather than stored, plus helpers
 * that copy an item's attached documents and images. Most computed properties read loaded
 * navigation properties such as Report, Root, ParentReportItem, ItemStatus and InvolvedEntities,
 * and fall back to empty strings, null, zero or marker strings when links are absent. The
 * involved-entity date properties fold every entity's dates into one range: earliest start and
 * reminder, latest due. The copy helpers build new unsaved rows with zero IDs, fresh audit fields
 * and item-scoped codes. The static SQL templates take an item or chain ID and a timestamp, and
 * match when related rows were redrawn after it.
 */
using DevExpress.Utils;
using DevExpress.XtraRichEdit.Fields;
using Newtonsoft.Json;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportItem : ModelBase, IUsableByPropertyGrid
    {
        #region fields
        /// <summary>
        /// Max length for columns with restriction.
        /// </summary>
        private static int _reportItemShort_MaxLength = 850;
        #endregion
        #region properties
        /// <summary>
        /// Reads through the loaded Report, so it is null when the item has no Report attached,
        /// even if a foreign key exists.
        /// </summary>
        [NotMapped]
        [JsonProperty]
        public int? ReportCollectionID
        {
            get
            {
                int? result = null;
                if (Report != null)
                {
                    result = Report.ReportCollectionID;
                }
                return result;
            }
        }

        [NotMapped]
        [JsonProperty]
        public string ReportCode
        {
            get {
                // Resolution order: an item with a parent defers to that parent, recursing up the
                // ParentReportItem chain; a parentless root reads its own Report; a parentless
                // non-root reads its Root's Report. For example, a sub-item under a root whose
                // Report code is R7 yields R7.
                if (!ParentReportItemID.HasValue)
                {
                    if (IsRoot)
                    {
                        try
                        {
                            if (Report != null)
                            {
                                return Report.ReportCode;
                            }
                            // "<NOT_FOUND>" means the needed navigation was missing, which is
                            // distinct from "NULL" further down.
                            return "<NOT_FOUND>";
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.ERROR, this, "Error while getting ReportCode for Root-Item (ID): " + ReportItemID.ToString(), ex);
                        }
                    }
                    else
                    {
                        try
                        {
                            if (Root != null && Root.Report != null)
                            {
                                return Root.Report.ReportCode;
                            }
                            return "<NOT_FOUND>";
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.ERROR, this, "Error while getting ReportCode for Non-Root-Item (ID): " + ReportItemID.ToString(), ex);
                        }
                    }
                }
                else
                {
                    try
                    {
                        if (ParentReportItem != null)
                        {
                            return ParentReportItem.ReportCode;
                        }
                        return "<NOT_FOUND>";
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.ERROR, this, "Error while getting ReportCode for SubReport-Item (ID): " + ReportItemID.ToString(), ex);
                    }
                }
                // Only reached when one of the branches threw and the exception was logged, so
                // "NULL" marks a failed lookup rather than a missing link.
                return "NULL";
            }
        }

        public bool ValidReminder
        {
            get
            {
                // True as soon as any involved entity has a reminder date; false for an empty
                // collection or when all reminders are null.
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.ReminderDate != null)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public DateTime? Reminder
        {
            get
            {
                DateTime? result = null;
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.ReminderDate != null)
                        {
                            // Keeps the earliest non-null reminder. Reminders of day 5, none and
                            // day 2 yield day 2; with no reminders the result stays null.
                            if (result == null || lInvolvedEntity.ReminderDate < result)
                            {
                                result = lInvolvedEntity.ReminderDate;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// To be Start Date with the lowest date
        /// </summary>
        public DateTime? StartDateIsToBe
        {
            get
            {
                DateTime? result = null;
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.StartDateIsToBe != null)
                        {
                            // Keeps the minimum planned start across entities, skipping nulls, so
                            // one entity with a start is enough to give a value.
                            if (result == null || lInvolvedEntity.StartDateIsToBe < result)
                            {
                                result = lInvolvedEntity.StartDateIsToBe;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Actual Start Date with the lowest date
        /// </summary>
        public DateTime? StartDateActual
        {
            get
            {
                DateTime? result = null;
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.StartDateActual != null)
                        {
                            // Same minimum fold as the planned start, applied to the actual start
                            // dates.
                            if (result == null || lInvolvedEntity.StartDateActual < result)
                            {
                                result = lInvolvedEntity.StartDateActual;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// To be Due Date with the highest date
        /// </summary>
        public DateTime? DueDateIsToBe
        {
            get
            {
                DateTime? result = null;
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.DueDateIsToBe != null)
                        {
                            // The comparison is reversed here: due dates keep the latest value, so
                            // the range spans from the earliest start to the latest due.
                            if (result == null || lInvolvedEntity.DueDateIsToBe > result)
                            {
                                result = lInvolvedEntity.DueDateIsToBe;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Actual Due Date with the highest date
        /// </summary>
        public DateTime? DueDateActual
        {
            get
            {
                DateTime? result = null;
                if (InvolvedEntities.Any())
                {
                    foreach (InvolvedEntity lInvolvedEntity in InvolvedEntities)
                    {
                        if (lInvolvedEntity.DueDateActual != null)
                        {
                            // Latest actual due date across entities; null only when no entity has
                            // one.
                            if (result == null || lInvolvedEntity.DueDateActual > result)
                            {
                                result = lInvolvedEntity.DueDateActual;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Selection state kept in a field only, never persisted.
        /// </summary>
        [NotMapped]
        public bool ItemSelected
        {
            get
            {
                return _itemSelected;
            }
            set
            {
                _itemSelected = value;
            }
        }

        [NotMapped]
        public bool ThisItemIsPrinted
        {
            get
            {
                // All three conditions must pass: whole-item print not suppressed, history allows
                // printing, and changes exist. Any single failure returns false.
                if (NotPrintWholeItem)
                {
                    return false;
                }
                if (!PrintThisItemByHistory)
                {
                    return false;
                }
                if (!ChangesWereMade)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Not persisted, and nothing shown here assigns it, so it stays null unless a caller sets
        /// it.
        /// </summary>
        [NotMapped]
        public IEnumerable<int> ReportItemIdsToBePrintedFromThisItem { get; set; }

        [NotMapped]
        public bool HasDocuments
        {
            get
            {
                // Checks the backing field directly, so it reports false whenever that field is
                // null, whatever the database holds.
                return _reportItemDocuments != null && _reportItemDocuments.Any();
            }
        }

        [NotMapped]
        public int ReportItemStatusType_ForReport
        {
            get
            {
                // Defaults to Open when no status is attached, then casts the enum to int for
                // report output.
                ReportItemStatusType lStatus = ReportItemStatusType.Open;
                if (ItemStatus != null)
                {
                    lStatus = ItemStatus.StatusType;
                }
                return (int)lStatus;
            }
        }

        /// <summary>
        /// Can be used to parent orphaned item in tree list - will be moved to 
        /// report collection's observations
        /// </summary>
        [NotMapped]
        public bool ParentForOrphanedItem
        {
            // Plain field wrapper. The flag itself does not move anything; it only marks this item
            // for that role.
            get
            {
                return _parentForOrphanedItem;
            }
            set
            {
                _parentForOrphanedItem = value;
            }
        }

        [NotMapped]
        public string CollectionAndProjectShort
        {
            get
            {
                string lCollectionShort = string.Empty;
                string lProjectShort = string.Empty;
                // Missing links leave the matching part empty. With a collection short of C1 and
                // no project the result is ".C1", and with neither it is "."; string.Format also
                // renders a null short as empty.
                if (Report != null && Report.ReportCollection != null)
                {
                    lCollectionShort = Report.ReportCollection.CollectionShort;
                    if (Report.ReportCollection.Folder != null &&
                        Report.ReportCollection.Folder.Project != null)
                    {
                        lProjectShort = Report.ReportCollection.Folder.Project.ProjectShort;
                    }
                }
                return string.Format("{0}.{1}", lProjectShort, lCollectionShort);
            }
        }

        [NotMapped]
        public string CollectionShort
        {
            get
            {
                string lCollectionShort = string.Empty;
                // Empty string when Report or its collection is not loaded.
                if (Report != null && Report.ReportCollection != null)
                {
                    lCollectionShort = Report.ReportCollection.CollectionShort;
                }
                return lCollectionShort;
            }
        }
        [NotMapped]
        public string ProjectShort
        {
            get
            {
                string lProjectShort = string.Empty;
                // Every link in the chain from Report to Project must be present, otherwise the
                // result is empty.
                if (Report != null && Report.ReportCollection != null && Report.ReportCollection.Folder != null &&
                    Report.ReportCollection.Folder.Project != null)
                {
                    lProjectShort = Report.ReportCollection.Folder.Project.ProjectShort;
                }
                return lProjectShort;
            }
        }

        /// <summary>
        /// Not persisted; set from outside for rendering.
        /// </summary>
        [NotMapped]
        public bool RenderChapter
        {
            get;
            set;
        }
        /// <summary>
        /// Decides which branch CollectionOrNoRights takes.
        /// </summary>
        [NotMapped]
        public bool BindingLockedByCollectionRights
        {
            get;
            set;
        }

        [NotMapped]
        public string CollectionOrNoRights
        {
            get
            {
                string lCollectionShort = string.Empty;
                // When binding is locked, the localized no-rights text replaces the collection
                // short, so the link target is not shown.
                if (!BindingLockedByCollectionRights)
                {
                    if (Report != null && Report.ReportCollection != null)
                    {
                        lCollectionShort = Report.ReportCollection.CollectionShort;
                    }
                }
                else
                {
                    lCollectionShort = ProLocalization.resMan.GetString("NotSufficientRightsToSeeLink");
                }
                return lCollectionShort;
            }
        }

        [NotMapped]
        public string DisplayContentText_Shortened
        {
            get
            {
                string retVal = ReportItemContentText;
                // Texts longer than 150 characters are cut to 150 and get "..." appended, so a
                // 200-character text becomes 153 characters. Null, whitespace-only and texts of up
                // to 150 characters are returned unchanged.
                if (!string.IsNullOrWhiteSpace(retVal) && retVal.Length > 150)
                {
                    retVal = retVal.Substring(0, 150) + "...";
                }
                return retVal;
            }
        }

        /// <summary>
        /// Stores a resource key in DisplayNameValue and resolves it on every read, so the shown
        /// name follows the current localization.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            #region Properties
            public override string DisplayName
            {
                // Looks the key up at read time; the result depends on what the resource manager
                // returns for that key.
                get { return ProLocalization.resMan.GetString(DisplayNameValue); }
            }
            #endregion

            #region Constructor
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
            #endregion

        }

        /// <summary>
        /// Description counterpart of LocalDisplayName: the stored value is a resource key,
        /// resolved each time Description is read.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            #region Properties
            public override string Description
            {
                get { return ProLocalization.resMan.GetString(DescriptionValue); }
            }
            #endregion
            #region Constructor
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
            #endregion
        }

        /// <summary>
        /// Three SQL templates with {0} as the report item ID and {1} as a timestamp. Each returns
        /// rows only when some related record's CacheLastRedrawDate is later than {1}. The first
        /// covers the item, history items sharing its RootID, its root item, the collection, the
        /// settings, the templates and the status. The second covers involved entities with their
        /// employee and company data, and uses inner joins, so it returns nothing for an item
        /// without involved entities. The third covers images, documents and attribute values.
        /// </summary>
        [NotMapped]
        public static readonly string[] CacheRelevancyStatements =
                {
                    @"SELECT * FROM Reportitems 
	                    LEFT JOIN ReportItems AS HistoryItems ON Reportitems.RootID = HistoryItems.RootID
	                    LEFT JOIN ReportItems AS RootItem ON Reportitems.RootID = RootItem.ReportItemID
	                    JOIN Reports ON Reports.ReportID = ReportItems.ReportID
	                    JOIN ReportCollections ON ReportCollections.ReportCollectionID = Reports.ReportCollectionID
	                    JOIN ReportCollectionSettings ON ReportCollectionSettings.ReportCollectionSettingID = ReportCollections.ReportCollectionID
	                    JOIN TemplateReportItemChains ON TemplateReportItemChains.TemplateReportItemChainID = ReportCollectionSettings.TemplateReportItemChainsID
	                    JOIN TemplateReportItems ON TemplateReportItems.TemplateReportItemChainID = TemplateReportItemChains.TemplateReportItemChainID
	                    JOIN TemplateInvolveds ON TemplateInvolveds.TemplateReportItemChainID = TemplateReportItemChains.TemplateReportItemChainID
		                JOIN ReportItemStatus ON ReportItemStatus.ItemSTatusID = ReportItems.ItemStatusID
                    WHERE ReportItems.ReportItemID = {0} AND (
	                    ReportItems.CacheLastRedrawDate > {1} OR
	                    HistoryItems.CacheLastRedrawDate > {1} OR
	                    RootItem.CacheLastRedrawDate > {1} OR	
	                    ReportCollections.CacheLastRedrawDate > {1} OR
	                    ReportCollectionSettings.CacheLastRedrawDate > {1} OR
	                    TemplateReportItemChains.CacheLastRedrawDate > {1} OR
	                    TemplateReportItems.CacheLastRedrawDate > {1} OR
	                    TemplateInvolveds.CacheLastRedrawDate > {1} OR
	                    ReportItemStatus.CacheLastRedrawDate > {1});",
                    @"SELECT * FROM Reportitems 
	                    JOIN InvolvedEntities ON InvolvedEntities.ReportItemID = ReportItems.ReportItemID
	                    JOIN EmployeeProjectDatas ON EmployeeProjectDatas.EmployeeProjectDataID = InvolvedEntities.EmployeeProjectDataID
	                    LEFT JOIN Employees ON Employees.EmployeeID = EmployeeProjectDatas.EmployeeID
	                    JOIN CompanyProjectDatas ON CompanyProjectDatas.CompanyProjectDataID = EmployeeProjectDatas.CompanyProjectDataID
                        LEFT JOIN Companies ON Companies.CompanyID = CompanyProjectDatas.CompanyID
                    WHERE ReportItems.ReportItemID = {0} AND (
	                    EmployeeProjectDatas.CacheLastRedrawDate > {1} OR
	                    Employees.CacheLastRedrawDate > {1} OR
	                    CompanyProjectDatas.CacheLastRedrawDate > {1} OR
	                    Companies.CacheLastRedrawDate > {1} OR
	                    InvolvedEntities.CacheLastRedrawDate > {1});",
                    @"SELECT * FROM Reportitems 
	                    LEFT JOIN ReportItemImages ON ReportItemImages.ReportItemID = ReportItems.ReportItemID
	                    LEFT JOIN ReportItemDocuments ON ReportItemDocuments.ReportItemID = ReportItems.ReportItemID
	                    LEFT JOIN ReportItemAttributeValues ON ReportItemAttributeValues.ReportItemID = ReportItems.ReportItemID
                    WHERE ReportItems.ReportItemID = {0} AND (
	                    ReportItemImages.CacheLastRedrawDate > {1} OR
	                    ReportItemDocuments.CacheLastRedrawDate > {1} OR
	                    ReportItemAttributeValues.CacheLastRedrawDate > {1});"
        };

        /// <summary>
        /// Single template where {0} is a template chain ID, not an item ID, and {1} is the
        /// timestamp to compare CacheLastRedrawDate against.
        /// </summary>
        [NotMapped]
        public static readonly string[] CacheRelevancyStatements_ItemHeader =
                {
                    @"SELECT * FROM TemplateReportItemChains
                WHERE TemplateReportItemChains.TemplateReportItemChainID = {0} AND (
	                TemplateReportItemChains.CacheLastRedrawDate > {1});"
        };
        #endregion
        #region commands


        #endregion
        #region methods
        /// <summary>
        /// Builds unsaved copies of the documents in source Code order. Each copy gets ID 0 and no
        /// owning item, a fresh BinaryDocument when the source has one, the current user as
        /// creator, the current offline flag, and a new code numbered from 1.
        /// </summary>
        private static ICollection<ReportItemDocument> ReportItemDocumentsDeepCopy(CurrentUserEnvironment aEnvironment,
            ICollection<ReportItemDocument> aCollection, Entities context,
            string aReportCode, string aReportItemCode)
        {
            ICollection<ReportItemDocument> lNewCollection = new List<ReportItemDocument>();
            int lonterId = 1;
            foreach (ReportItemDocument lSourceDocument in aCollection.OrderBy(s=>s.Code))
            {
                // Loads a binary that is referenced but not yet loaded, without tracking, and
                // assigns it onto the source document, so the source entity is changed as a side
                // effect.
                if (lSourceDocument.BinaryDocumentID != null && lSourceDocument.BinaryDocument == null)
                {
                    lSourceDocument.BinaryDocument = context.BinaryDocuments.AsNoTracking().FirstOrDefault(s => s.BinaryDocumentID == lSourceDocument.BinaryDocumentID);
                }
                ReportItemDocument lNewDocument;
                lNewDocument = new ReportItemDocument
                {
                    BinaryDocumentID = null,
                };
                if (lSourceDocument.BinaryDocument != null)
                {
                    lNewDocument.BinaryDocument = new BinaryDocument
                    {
                        OriginalDocument = lSourceDocument.BinaryDocument.OriginalDocument,
                        ModifiedDocument = lSourceDocument.BinaryDocument.ModifiedDocument,
                        ChangedInLaptopMode = RightsManager.IsInOfflineMode,
                        CreatedInLaptopMode = RightsManager.IsInOfflineMode,
                        CreatedBy = null,
                        CreatedByID = aEnvironment.CurrentUser.UserID,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = null,
                        LastModifiedDate = DateTime.Now
                    };
                }
                lNewDocument.DocumentFullPath = lSourceDocument.DocumentFullPath;
                lNewDocument.DocumentNameCustomized = lSourceDocument.DocumentNameCustomized;
                lNewDocument.Description = lSourceDocument.Description;
                lNewDocument.DocumentType = lSourceDocument.DocumentType;
                lNewDocument.DocumentFileSize = lSourceDocument.DocumentFileSize;
                lNewDocument.StoredInDatabase = lSourceDocument.StoredInDatabase;
                lNewDocument.Imported = lSourceDocument.Imported;
                lNewDocument.ExportedReadOnly = lSourceDocument.ExportedReadOnly;
                lNewDocument.AddPDFDocumentsToProtocoll = lSourceDocument.AddPDFDocumentsToProtocoll;
                lNewDocument.FileDateTime = lSourceDocument.FileDateTime;
                lNewDocument.SerialNumber = lSourceDocument.SerialNumber;
                lNewDocument.SortingNumber = lSourceDocument.SortingNumber;
                lNewDocument.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewDocument.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewDocument.CreatedByID = aEnvironment.CurrentUser.UserID;
                lNewDocument.CreationDate = DateTime.Now;
                lNewDocument.LastModifiedByID = null;
                lNewDocument.LastModifiedDate = DateTime.Now;

                // Zero IDs and a null ReportItem detach the copy, so the caller must attach it to
                // the target item.
                lNewDocument.ReportItemDocumentID = 0;
                lNewDocument.ReportItem = null;
                lNewDocument.ReportItemID = 0;
                // With report code R1 and item code 3, three documents get R1.3/1, R1.3/2 and
                // R1.3/3, in the order of their original codes.
                lNewDocument.Code = String.Format("{0}.{1}/{2}", aReportCode, aReportItemCode,lonterId);
                lonterId++;
                lNewCollection.Add(lNewDocument);
            }
            return lNewCollection;
        }

        /// <summary>
        /// Image counterpart of the document copy: same ordering, loading of unloaded binaries,
        /// fresh audit fields, detachment and code numbering, with image layout fields carried
        /// over.
        /// </summary>
        private static ICollection<ReportItemImage> ReportItemImagesDeepCopy(CurrentUserEnvironment aEnvironment,
            ICollection<ReportItemImage> aCollection,Entities context,
            string aReportCode, string aReportItemCode)
        {
            ICollection<ReportItemImage> lNewCollection = new List<ReportItemImage>();
            int lonterId = 1;
            foreach (ReportItemImage lSourceImage in aCollection.OrderBy(s => s.Code))
            {
                if (lSourceImage.BinaryImageID != null && lSourceImage.BinaryImage == null)
                {
                    // As with documents, the loaded binary is assigned onto the source image
                    // before copying.
                    lSourceImage.BinaryImage = context.BinaryImages.AsNoTracking().FirstOrDefault(s => s.BinaryImageID == lSourceImage.BinaryImageID);
                }
                ReportItemImage lNewImage;
                lNewImage = new ReportItemImage();
                if (lSourceImage.BinaryImage != null)
                {
                    // BinaryImageID 0 makes the image binary a new row; the original, modified and
                    // thumbnail content are taken from the source.
                    lNewImage.BinaryImage = new BinaryImage
                    {
                        BinaryImageID = 0,
                        ChangedInLaptopMode = RightsManager.IsInOfflineMode,
                        CreatedInLaptopMode = RightsManager.IsInOfflineMode,
                        CreatedBy = null,
                        CreatedByID = aEnvironment.CurrentUser.UserID,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = null,
                        LastModifiedDate = DateTime.Now,
                        OriginalImage = lSourceImage.BinaryImage.OriginalImage,
                        ModifiedImage = lSourceImage.BinaryImage.ModifiedImage,
                        ThumbnailImage = lSourceImage.BinaryImage.ThumbnailImage
                    };
                }
                lNewImage.ImagePositionIsHeaderOrBeforeText = lSourceImage.ImagePositionIsHeaderOrBeforeText;
                lNewImage.SortingNumber = lSourceImage.SortingNumber;
                lNewImage.ImageFullPath = lSourceImage.ImageFullPath;
                lNewImage.ImageNameCustomized = lSourceImage.ImageNameCustomized;
                lNewImage.ImageFileSize = lSourceImage.ImageFileSize;
                lNewImage.ImageWidthPrintInMM = lSourceImage.ImageWidthPrintInMM;
                lNewImage.ImageHeightPrintInMM = lSourceImage.ImageHeightPrintInMM;
                lNewImage.ImageLeftPositionStartsWithText = lSourceImage.ImageLeftPositionStartsWithText;
                lNewImage.ImageStandardWidth = lSourceImage.ImageStandardWidth;
                lNewImage.HorizontalAlignment = lSourceImage.HorizontalAlignment;
                lNewImage.ImageDescription = lSourceImage.ImageDescription;
                lNewImage.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewImage.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewImage.CreatedByID = aEnvironment.CurrentUser.UserID;
                lNewImage.CreationDate = DateTime.Now;
                lNewImage.LastModifiedByID = null;
                lNewImage.LastModifiedDate = DateTime.Now;

                // Zero IDs and a null owner detach the copy; codes are numbered from 1 exactly as
                // for documents.
                lNewImage.ReportItemImageID = 0;
                lNewImage.ReportItem = null;
                lNewImage.ReportItemID = 0;
                lNewImage.Code = String.Format("{0}.{1}/{2}", aReportCode, aReportItemCode,lonterId);
                lonterId++;
                lNewCollection.Add(lNewImage);
            }
            return lNewCollection;
        }
        #endregion
        #region delegates

        #endregion
        #region events

        #endregion
        #region constructors

        #endregion
        #region Overrides
        /// <summary>
        /// Only sets the disposed flag the first time; later calls find it set and do nothing.
        /// </summary>
        protected override void Dispose(bool aDisposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        public static int Restriction_ReportItemShort_MaxLength
        {
            get
            {
                return _reportItemShort_MaxLength;
            }
        }
        #endregion
        #region properties
        [NotMapped]
        public int ActualRootId
        {
            get
            {
                // Zero is the fallback when neither case applies, so callers receive 0 together
                // with a logged error rather than an exception.
                int lReportTreeItemRootId = 0;

                // A root is its own root and returns its own ID; other items use RootID. For
                // example, a root with ID 12 yields 12, and its child with RootID 12 also yields
                // 12.
                if (IsRoot)
                {
                    lReportTreeItemRootId = ReportItemID;
                }
                else if (RootID != null)
                {
                    lReportTreeItemRootId = (int)RootID;
                }
                else
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.ERROR, this, "Actual RootID could not be found for Item: " + this.ReportItemID.ToString());
                }
                return lReportTreeItemRootId;
            }
        }
        #endregion
    }
}
