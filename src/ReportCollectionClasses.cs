/*
 * Maps a report collection for Entity Framework and adds the logic that fills in a new collection
 * and copies attribute values into it. Its navigation collections are created empty on first read,
 * so callers never see null. CreateNewCollectionSettings builds a fresh ReportCollectionSetting
 * with fixed defaults, the default item and report statuses, and the preferred templates, calling
 * MessageProgress.Step between groups of work. InheritAttributeValues copies inheritable attribute
 * values from the owning project or folder into this collection and reports progress through an
 * optional BackgroundWorker using a (done, total) tuple. Nested attribute classes look up property
 * grid captions and descriptions as localized resources at the time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using System.Data.Entity;
using System.Drawing;
using Gartetix.GartetixX.Localization;
using Newtonsoft.Json;
using System.ComponentModel.Design;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportCollection : CollectionBase, IUsableByPropertyGrid
    {
        /// <summary>
        /// Entity Framework builds entities through this parameterless constructor; no collection
        /// is created here, as each getter creates its own on first read.
        /// </summary>
        public ReportCollection()
        {
        }

        #region FromEntityFramework
        #region Properties

        /// <summary>
        /// The database assigns this identity value on insert, so it is 0 on a new instance until
        /// the context saves it; the methods below pass it on as it stands.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportCollectionID { get; set; }

        /// <summary>
        /// Read-only alias that is not stored in the database; JSON output carries it under the
        /// name "ReportCollectionId".
        /// </summary>
        [NotMapped]
        [JsonProperty("ReportCollectionId")]
        public override int ID { get { return ReportCollectionID; } }

        /// <summary>
        /// Stored as an nvarchar column.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string Description { get; set; }

        /// <summary>
        /// Included in JSON output through JsonProperty, unlike most other members of this class.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string GlobalReportTitle { get; set; }


        /// <summary>
        /// Enum-typed column, stored by Entity Framework as its underlying integer.
        /// </summary>
        public ProtocolType ProtocolType { get; set; }

        [Column(TypeName = "nvarchar")]
        public string CollectionDocumentPath { get; set; }

        /// <summary>
        /// Virtual so Entity Framework can lazy-load it; the getter creates an empty HashSet on
        /// first read, so the property never returns null unless a caller has set it to null.
        /// </summary>
        public virtual ICollection<Report> Reports
        {
            get
            {
                return _reports ?? (_reports = new HashSet<Report>());
            }
            set
            {
                _reports = value;
            }
        }
        /// <summary>
        /// Backing field for Reports; null until the getter or Entity Framework fills it.
        /// </summary>
        private ICollection<Report> _reports;



        /// <summary>
        /// Same lazy pattern as Reports: an empty HashSet is created on first read.
        /// </summary>
        public virtual ICollection<Chapter> Chapters
        {
            get
            {
                return _chapters ?? (_chapters = new HashSet<Chapter>());
            }
            set
            {
                _chapters = value;
            }
        }
        private ICollection<Chapter> _chapters;


        /// <summary>
        /// InverseProperty pairs this collection with the ReportCollection navigation on
        /// DocumentTag, so both ends describe one relationship.
        /// </summary>
        [InverseProperty("ReportCollection")]
        public virtual ICollection<DocumentTag> DocumentTags
        {
            get
            {
                return _documentTags ?? (_documentTags = new HashSet<DocumentTag>());
            }
            set
            {
                _documentTags = value;
            }
        }
        private ICollection<DocumentTag> _documentTags;


        /// <summary>
        /// Lazily created, like the other navigation collections.
        /// </summary>
        public virtual ICollection<NormalizedReportItem> NormalizedReportItems
        {
            get
            {
                return _normalizedReportItems ?? (_normalizedReportItems = new HashSet<NormalizedReportItem>());
            }
            set
            {
                _normalizedReportItems = value;
            }
        }
        private ICollection<NormalizedReportItem> _normalizedReportItems;


        /// <summary>
        /// Single related lock entity; it has no lazy default and may be null.
        /// </summary>
        public ReportCollectionLock Lock { get; set; }

        public bool LockedByExport { get; set; }

        /// <summary>
        /// Holds the print and layout options; CreateNewCollectionSettings replaces it with a
        /// freshly filled instance.
        /// </summary>
        public ReportCollectionSetting ReportCollectionSetting { get; set; }

        /// <summary>
        /// Unlike the other collections, this one is created as a List, so it keeps insertion order
        /// and accepts equal entries.
        /// </summary>
        public virtual ICollection<ReportCollectionAttributeValue> ReportCollectionAttributeValues
        {
            get
            {
                return _reportCollectionAttributeValues ?? (_reportCollectionAttributeValues = new List<ReportCollectionAttributeValue>());
            }

            set
            {
                _reportCollectionAttributeValues = value;
            }
        }
        /// <summary>
        /// Explicitly initialized to null; the getter creates the List on first read.
        /// </summary>
        private ICollection<ReportCollectionAttributeValue> _reportCollectionAttributeValues = null;
        /// <summary>
        /// Property for binding the relation to a dedicated PropertyGridControl
        /// </summary>
        [NotMapped]
        [LocalDisplayName("ReportCollectionAttributes")]
        [LocalDescription("DescriptReportCollectionAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            get
            {
                // A new AttributeValueCollection is built on every read, wrapping the current
                // attribute values together with this collection's ID and ProjectID, so it always
                // reflects the latest state of ReportCollectionAttributeValues.
                return new AttributeValueCollection(ReportCollectionAttributeValues, ReportCollectionID, ProjectID);
            }
        }


        /// <summary>
        /// Returns the largest SortingNumber among collections in the folder, plus one. The cast to
        /// int? makes Max yield null for an empty folder, so ?? 0 gives 1. Example: existing
        /// numbers 1, 2 and 5 give 6.
        /// </summary>
        public static int GetNextCollectionNumber(int aFolderID, Entities aContext)
        {
            return (aContext.ReportCollections.Where(p => p.FolderID == aFolderID).Max(p => (int?)p.SortingNumber) ?? 0) + 1;
        }

        /// <summary>
        /// Property for binding the relation to a dedicated PropertyGridControl
        /// </summary>
        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get
            {
                // Lets the property grid read the key without depending on the entity's mapped
                // name.
                return ReportCollectionID;
            }
        }

        /// <summary>
        /// Property for binding the relation to a dedicated PropertyGridControl
        /// </summary>
        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get
            {
                // Tells the property grid which owner kind the attribute values belong to.
                return AttributeValueCollectionType.ReportCollection;
            }
        }


        /// <summary>
        /// Nullable foreign key; ForeignKey on the navigation below ties it to this ID, which is
        /// needed because two properties point to TextBlockTemplate.
        /// </summary>
        public int? ReportItemTextblockForRootID { get; set; }

        /// <summary>
        /// Navigation resolved through ReportItemTextblockForRootID.
        /// </summary>
        [ForeignKey("ReportItemTextblockForRootID")]
        public TextBlockTemplate ReportItemTextblockForRoot { get; set; }

        /// <summary>
        /// Second nullable key to TextBlockTemplate, used for items that are not root items.
        /// </summary>
        public int? ReportItemTextblockForItemsThatAreNotRootID { get; set; }

        /// <summary>
        /// Navigation resolved through ReportItemTextblockForItemsThatAreNotRootID.
        /// </summary>
        [ForeignKey("ReportItemTextblockForItemsThatAreNotRootID")]
        public TextBlockTemplate ReportItemTextblockForItemsThatAreNotRoot { get; set; }

        /// <summary>
        /// InverseProperty links these default text blocks to their ReportCollection navigation;
        /// the collection is created on first read.
        /// </summary>
        [InverseProperty("ReportCollection")]
        public virtual ICollection<ReportCollectionDefaultTextblock> DefaultReportCollectionTextBlocks
        {
            get
            {
                return _defaultReportCollectionTextBlocks ?? (_defaultReportCollectionTextBlocks = new HashSet<ReportCollectionDefaultTextblock>());
            }
            set
            {
                _defaultReportCollectionTextBlocks = value;
            }
        }
        private ICollection<ReportCollectionDefaultTextblock> _defaultReportCollectionTextBlocks;



        /// <summary>
        /// Default mail text blocks, paired with their ReportCollection navigation.
        /// </summary>
        [InverseProperty("ReportCollection")]
        public virtual ICollection<ReportCollectionDefaultMailTextblock> DefaultReportCollectionMailTextBlocks
        {
            get
            {
                return _defaultReportCollectionMailTextBlocks ?? (_defaultReportCollectionMailTextBlocks = new HashSet<ReportCollectionDefaultMailTextblock>());
            }
            set
            {
                _defaultReportCollectionMailTextBlocks = value;
            }
        }
        private ICollection<ReportCollectionDefaultMailTextblock> _defaultReportCollectionMailTextBlocks;

        /// <summary>
        /// Default agenda text blocks; the backing field is named _defaultAgendaTextblock.
        /// </summary>
        [InverseProperty("ReportCollection")]
        public virtual ICollection<ReportCollectionDefaultAgendaTextblock> DefaultAgendaTextblocks
        {
            get
            {
                return _defaultAgendaTextblock ?? (_defaultAgendaTextblock = new HashSet<ReportCollectionDefaultAgendaTextblock>());
            }
            set
            {
                _defaultAgendaTextblock = value;
            }
        }
        private ICollection<ReportCollectionDefaultAgendaTextblock> _defaultAgendaTextblock;

        /// <summary>
        /// Agendas paired with Agenda.ReportCollection and created lazily like the other
        /// collections.
        /// </summary>
        [InverseProperty("ReportCollection")]
        public virtual ICollection<Agenda> Agendas
        {
            get { return _agendas ?? (_agendas = new HashSet<Agenda>()); }
            set
            {
                _agendas = value;
            }
        }
        private ICollection<Agenda> _agendas;


        /// <summary>
        /// DefaultValue is only metadata for designers and serializers; it does not set the
        /// property, so a new instance starts at the enum's zero value.
        /// </summary>
        [DefaultValue(FollowUpMeetingPrintPositionOrHide.DontPrint)]
        public FollowUpMeetingPrintPositionOrHide DefaultFollowUpMeetingPrintPosition { get; set; }



        public bool DefaultFollowUpMeetingAsTextBlock { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DefaultDocumentNumber { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DefaultEMailSubject { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DefaultAgendaEMailSubject { get; set; }

        [Column(TypeName = "nvarchar")]
        public string DefaultAgendaDocumentNumber { get; set; }

        public bool DefaultSetHistoricImagesToDoNotPrint { get; set; }

        public bool LinkLastReportToDefault { get; set; }

        #endregion

        /// <summary>
        /// Expresses "has chapters" as 1 or 0 for binding; reading it enumerates Chapters, which
        /// may trigger a lazy load.
        /// </summary>
        [NotMapped]
        public int HasChapters
        {
            get { return Chapters.Any() ? 1 : 0; }
        }

        /// <summary>
        /// In-memory flag for the UI, not stored in the database and backed by copyChapters, which
        /// starts as false.
        /// </summary>
        [NotMapped]
        public bool BindingCopyChapters { get { return copyChapters; } set { copyChapters = value; } }
        private bool copyChapters = false;

        #endregion

        #region Report collection Headers/Footers
        /// <summary>
        /// MaxLength without a length lets Entity Framework map the column to its maximum string
        /// size.
        /// </summary>
        [MaxLength]
        public string HeaderText { get; set; }

        [MaxLength]
        public string HeaderRTF { get; set; }

        [MaxLength]
        public string FooterText { get; set; }

        [MaxLength]
        public string FooterRTF { get; set; }

        /// <summary>
        /// Header and footer images, created empty on first read.
        /// </summary>
        public virtual ICollection<ReportCollectionHeaderFooterImage> HeaderFooterImages
        {
            get { return _headerFooterImages ?? (_headerFooterImages = new HashSet<ReportCollectionHeaderFooterImage>()); }
            set
            {
                _headerFooterImages = value;
            }
        }
        private ICollection<ReportCollectionHeaderFooterImage> _headerFooterImages;


        #endregion

        #region Report and Item statuses
        /// <summary>
        /// Item statuses for this collection; CreateNewCollectionSettings fills it with the default
        /// set.
        /// </summary>
        public virtual ICollection<ReportItemStatus> ItemStatus
        {
            get { return _itemStatus ?? (_itemStatus = new HashSet<ReportItemStatus>()); }
            set
            {
                _itemStatus = value;
            }
        }
        private ICollection<ReportItemStatus> _itemStatus;


        /// <summary>
        /// Report statuses; CreateNewCollectionSettings replaces this with twelve defaults.
        /// </summary>
        public virtual ICollection<ReportStatus> ReportStatus
        {
            get { return _reportStatus ?? (_reportStatus = new HashSet<ReportStatus>()); }
            set
            {
                _reportStatus = value;
            }
        }
        private ICollection<ReportStatus> _reportStatus;


        [NotMapped]
        public System.ComponentModel.BindingList<Report> BindingListReports
        {
            get
            {
                // Builds a new snapshot on each read holding the non-deleted reports ordered by
                // ReportCode; adding to or removing from the returned list does not change
                // Reports.
                return new System.ComponentModel.BindingList<Report>(Reports.Where(e => e.IsDeleted == false).OrderBy(e => e.ReportCode).ToList());
            }
        }



        #endregion

        #region CreateNewCollection

        /// <summary>
        /// Replaces any existing ReportCollectionSetting with a new one and fills in the defaults.
        /// It calls MessageProgress.Step 25 times between groups of assignments, so a progress
        /// display sized for this method should expect that count.
        /// </summary>
        public void CreateNewCollectionSettings(Entities aContext, CurrentUserEnvironment aEnvironment)
        {
            ReportCollectionSetting = new ReportCollectionSetting();

            ReportCollectionSetting.CreatedByID = aEnvironment.CurrentUserId;
            // Local time of the machine running the code.
            ReportCollectionSetting.CreationDate = DateTime.Now;

            MessageProgress.Step();
            ReportCollectionSetting.PrintAuthorAddressOnCover = true;
            ReportCollectionSetting.PrintCompanyNameOnEachPage = true;
            ReportCollectionSetting.PrintProjectShortOnCover = true;
            ReportCollectionSetting.PrintProjectDescriptionOnCover = true;
            ReportCollectionSetting.IncludeAllPreviousItems = true;
            ReportCollectionSetting.PrintOnlyItemsWithContentOrDifferencesInInvolvedEmployees = true;

            MessageProgress.Step();
            ReportCollectionSetting.InvolvedPrintUseItem = true;
            ReportCollectionSetting.PrintSettingsForItemContent = ItemExpansionForReport.Everything;
            ReportCollectionSetting.ItemSortingForReport = ItemSortingForReport.ByChapter;
            ReportCollectionSetting.CrossThroughInvolvedDateTimeBlock = AlwaysNeverReportItemDefined.AsDefinedInReportItem;

            MessageProgress.Step();
            ReportCollectionSetting.PrintItemStatusLabel_OneTimeInfo = true;
            ReportCollectionSetting.PrintItemStatusLabel_PermanentInfo = true;
            ReportCollectionSetting.PrintItemStatusPermanentInfoAsOneTimeInfo = true;
            ReportCollectionSetting.PrintItemStatusLabel_Open = false;
            ReportCollectionSetting.PrintItemStatusLabel_PermanentTemplate = false;
            ReportCollectionSetting.HyphenationActive = true;
            ReportCollectionSetting.PrintTitleForFreeText = "Result:";
            ReportCollectionSetting.PrintItemStatusLabel_InProgress = true;
            ReportCollectionSetting.PrintItemStatusLabel_Closed = true;
            ReportCollectionSetting.PrintItemStatusLabel_Canceled = true;
            ReportCollectionSetting.PrintItemStatusLabel_Deferred = true;
            ReportCollectionSetting.PrintItemStatusLabel_Resubmission = true;

            ReportCollectionSetting.ApplyScheduleColorFor_CurrentItems = true;
            MessageProgress.Step();
            ReportCollectionSetting.ApplyScheduleColorFor_OneTimeInfo = true;
            ReportCollectionSetting.ApplyScheduleColorFor_PermanentInfo = true;
            ReportCollectionSetting.ApplyScheduleColorFor_Open = true;
            ReportCollectionSetting.ApplyScheduleColorFor_InProgress = true;
            ReportCollectionSetting.ApplyScheduleColorFor_Completed = true;
            ReportCollectionSetting.ApplyScheduleColorFor_PermanentTemplate = true;

            MessageProgress.Step();
            // Report codes and report item codes both default to three digits.
            ReportCollectionSetting.NumberOfDigitsForReportCode = 3;
            ReportCollectionSetting.NumberOfDigitsForReportItemCode = 3;
            MessageProgress.Step();
            ReportCollectionSetting.Font_TextAndHeader_FontName = "Calibri";
            ReportCollectionSetting.Font_TextAndHeader_Size = 10f;
            ReportCollectionSetting.Font_TextAndHeader_Alignment = Alignment.Left;



            MessageProgress.Step();
            ReportCollectionSetting.Font_ShortAndCode_FontName = "Calibri";
            ReportCollectionSetting.Font_ShortAndCode_Size = 10f;
            ReportCollectionSetting.Font_ShortAndCode_Bold = true;
            ReportCollectionSetting.Font_ShortAndCode_Italic = false;
            ReportCollectionSetting.Font_ShortAndCode_Underline = false;
            ReportCollectionSetting.Font_ShortAndCode_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ShortAndCode_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_SubItem_ShortAndCode_FontName = "Calibri";
            ReportCollectionSetting.Font_SubItem_ShortAndCode_Size = 10f;
            ReportCollectionSetting.Font_SubItem_ShortAndCode_Bold = true;
            ReportCollectionSetting.Font_SubItem_ShortAndCode_Italic = false;
            ReportCollectionSetting.Font_SubItem_ShortAndCode_Underline = false;
            ReportCollectionSetting.Font_SubItem_ShortAndCode_ForeColor = Color.Black;
            ReportCollectionSetting.Font_SubItem_ShortAndCode_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_ItemReschedule_FontName = "Calibri";
            ReportCollectionSetting.Font_ItemReschedule_Size = 8f;
            ReportCollectionSetting.Font_ItemReschedule_Bold = false;
            ReportCollectionSetting.Font_ItemReschedule_Italic = false;
            ReportCollectionSetting.Font_ItemReschedule_Underline = false;
            ReportCollectionSetting.Font_ItemReschedule_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ItemReschedule_BackColor = Color.Transparent;

            MessageProgress.Step();
            // The closed-item, history-content and schedule font groups set no font name here, so
            // they keep whatever ReportCollectionSetting provides by default.
            ReportCollectionSetting.Font_ClosedItem_Size = 10f;
            ReportCollectionSetting.Font_ClosedItem_Bold = false;
            ReportCollectionSetting.Font_ClosedItem_Italic = false;
            ReportCollectionSetting.Font_ClosedItem_Underline = false;
            ReportCollectionSetting.Font_ClosedItem_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ClosedItem_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_ItemHistoryContent_Size = 8f;
            ReportCollectionSetting.Font_ItemHistoryContent_Bold = false;
            ReportCollectionSetting.Font_ItemHistoryContent_Italic = true;
            ReportCollectionSetting.Font_ItemHistoryContent_Underline = false;
            ReportCollectionSetting.Font_ItemHistoryContent_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ItemHistoryContent_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_Cover_FontName = "Calibri";

            ReportCollectionSetting.Font_ParticipantMailing_FontName = "Calibri";
            ReportCollectionSetting.Font_ParticipantMailing_Size = 8f;

            MessageProgress.Step();
            ReportCollectionSetting.Font_ScheduleOverDue_Bold = false;
            ReportCollectionSetting.Font_ScheduleOverDue_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ScheduleOverDue_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_ScheduleDue_Bold = false;
            ReportCollectionSetting.Font_ScheduleDue_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ScheduleDue_BackColor = Color.Transparent;

            MessageProgress.Step();
            ReportCollectionSetting.Font_ScheduleNotDue_Bold = false;
            ReportCollectionSetting.Font_ScheduleNotDue_ForeColor = Color.Black;
            ReportCollectionSetting.Font_ScheduleNotDue_BackColor = Color.Transparent;


            MessageProgress.Step();
            ReportCollectionSetting.Font_ToC_FontName = "Calibri";
            ReportCollectionSetting.Font_ToC_Size = 10f;
            ReportCollectionSetting.HyphenationFactor = 3;

            ReportCollectionSetting.UseOptionalPDFPrinting = false;

            MessageProgress.Step();
            ReportCollectionSetting.SalutationForGartetix7Participants = SalutationForGartetix.Nothing;
            ReportCollectionSetting.PageNumberPosition = PageCounterPositionForReport.LowerRight;

            ReportCollectionSetting.SalutationForGartetix7Involved = SalutationForGartetix.Nothing;
            ReportCollectionSetting.UseShortOrLongForInvolved = ShortOrLongForInvolved.ShortName;

            ReportCollectionSetting.ApplyScheduleColorFor_RelationDate = RelationDateForScheduleColor.TodayPrintDate;
            ReportCollectionSetting.PrintLanguage = PrintLanguage.German;

            // Stores the string returned by GetDescription for the enum value, not the enum value
            // itself.
            ReportCollectionSetting.DateFormatForColumns = ItemDateFormatForColumns.DateFormatOne.GetDescription();

            ReportCollectionSetting.PrintAttachments = PrintAttachmentRangeForPrint.CurrentReport;

            ReportCollectionSetting.ResponsibilitySign = ResponsibilitySign.ResponsibilitySignArrow;

            ReportCollectionSetting.LayoutForFooterPageCount = PrintLayoutForFooterPageCount.Default;

            ReportCollectionSetting.DefaultReportDateTime = DefaultReportDateTime.Today;

            ReportCollectionSetting.DefaultReportItemClosedDateTime = DefaultReportItemClosedDateTime.ReportDate;

            // This value is overwritten near the end of the method.
            ReportCollectionSetting.PrintReportItemImageCodes = PrintReportItemImageCodes.ContinuousNumerationPerEntry_Image;

            ReportCollectionSetting.DefaultReportItemImagesPerRow = ImageLayoutSetting.MultiImagePerRow_2;

            // Passes the current ReportCollectionID, which is still 0 if the collection has not
            // been saved yet.
            ItemStatus = ReportItemStatus.CreateOrGetDefaultStatusSet(ReportCollectionID, aContext);

            MessageProgress.Step();
            // Replaces the status collection with one new status per listed type, twelve in all,
            // in this order.
            ReportStatus = new List<ReportStatus>
            {
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Draft),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Concept),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Clearance),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.WorkingBasis),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Rework),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Sent),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Revision1),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Revision2),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.ComplementAndAdjustment),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Revision),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.DraftGerman),
                Data.ReportStatus.CreateStatusWithDefaultValue(Data.ReportStatusType.Final)
            };

            MessageProgress.Step();
            // Prefers a template marked DefaultTemplate; otherwise it takes any template, which is
            // whichever row the query returns first, since no ordering is applied. The same
            // fallback is repeated for the participant, chapter and item-chain templates.
            TemplateReportCoreData lTmplReportData = aContext.TemplateReportCoreData.FirstOrDefault(s => s.DefaultTemplate == true);
            if (lTmplReportData == null)
            {
                lTmplReportData = aContext.TemplateReportCoreData.FirstOrDefault();
            }
            // When no template of this kind exists, the null-conditional operator leaves the ID
            // null.
            int? lTemplateReportCoreDataID = lTmplReportData?.TemplateID;


            MessageProgress.Step();
            TemplateParticipant lTmplParticipant = aContext.TemplateParticipants.FirstOrDefault(s => s.DefaultTemplate == true);
            if (lTmplParticipant == null)
            {
                lTmplParticipant = aContext.TemplateParticipants.FirstOrDefault();
            }
            int? lTemplateParticipantsID = lTmplParticipant?.TemplateID;



            MessageProgress.Step();
            TemplateChapter lTmplChapter = aContext.TemplateChapters.FirstOrDefault(s => s.DefaultTemplate == true);
            if (lTmplChapter == null)
            {
                lTmplChapter = aContext.TemplateChapters.FirstOrDefault();
            }
            int? lTemplateChapterID = lTmplChapter?.TemplateID;


            MessageProgress.Step();

            TemplateReportItemChain lTmpllReportItemChain = aContext.TemplateReportItemChains.FirstOrDefault(s => s.DefaultTemplate == true);
            if (lTmpllReportItemChain == null)
            {
                lTmpllReportItemChain = aContext.TemplateReportItemChains.FirstOrDefault();
            }
            int? lTemplateReportItemChainsID = lTmpllReportItemChain?.TemplateID;

            MessageProgress.Step();

            // The four template IDs are assigned only after all lookups, and the header/footer
            // template is explicitly left unset.
            ReportCollectionSetting.TemplateReportCoreDataID = lTemplateReportCoreDataID;
            ReportCollectionSetting.TemplateParticipantsID = lTemplateParticipantsID;
            ReportCollectionSetting.TemplateChapterID = lTemplateChapterID;
            ReportCollectionSetting.TemplateReportItemChainsID = lTemplateReportItemChainsID;
            ReportCollectionSetting.TemplateHeaderFooterID = null;

            MessageProgress.Step();
            ReportCollectionSetting.AgendaDefaultHeadline = AgendaNameSuggestion.Invitation.GetDescription();
            // This replaces the value set earlier, so new settings end up with
            // PrintDefaultImageCode.
            ReportCollectionSetting.PrintReportItemImageCodes = PrintReportItemImageCodes.PrintDefaultImageCode;
            MessageProgress.Step();
        }

        /// <summary>
        /// Convenience overload that uses the environment held by RightsManager.
        /// </summary>
        public void CreateNewCollectionSettings(Entities aContext)
        {
            CreateNewCollectionSettings(aContext, RightsManager.UserEnvironment);
        }

        /// <summary>
        /// Copies inheritable attribute values into this collection and counts one job step.
        /// aJobSteps is (steps done, total steps) and the updated tuple is returned. New values are
        /// added to aContext and are saved here only when aSaveChangesImmediatly is true and
        /// something was added.
        /// </summary>
        public Tuple<int, int> InheritAttributeValues(CurrentUserEnvironment aEnvironment, Entities aContext, bool aSaveChangesImmediatly, Tuple<int, int> aJobSteps = null, BackgroundWorker aJobWorker = null)
        {
            try
            {
                // If cancellation is already pending, the method returns before doing any work and
                // without counting a step.
                if (aJobWorker?.CancellationPending == true)
                {
                    return aJobSteps;
                }

                Folder lFolder = null;
                Project lProject = null;
                // A null context skips inheritance entirely, but the step is still counted below.
                if (aContext is not null)
                {
                    // Inheritance runs only when a folder is known, either by ID or as a loaded
                    // navigation.
                    if (FolderID > 0 || Folder is not null)
                    {
                        lFolder = Folder;
                        if (lFolder is null)
                        {
                            // Loads the folder without tracking, together with its attribute
                            // values and their Attribute. An unknown FolderID leaves it null, and
                            // the next line then throws; the catch block logs the error and
                            // rethrows it.
                            lFolder = aContext.Folders.AsNoTracking().Include("FolderAttributeValues.Attribute").FirstOrDefault(x => x.FolderID == FolderID);
                        }
                        lProject = lFolder.Project;
                        if (lProject is null)
                        {
                            lProject = aContext.Projects.AsNoTracking().Include("ProjectAttributeValues.Attribute").FirstOrDefault(x => x.ProjectID == lFolder.ProjectID);
                        }
                        // The project decides the source: project values, folder values, or none.
                        // A null setting matches no case and leaves the source null.
                        AttributeProjectInheritance? lInheritance = lProject.AttributeProjectInheritance;

                        IEnumerable<AttributeValue> lAttributeValucesForInheritance = null;
                        switch (lInheritance)
                        {
                            case AttributeProjectInheritance.ProjectToCollection:
                                // Uses the loaded collection when present; only a null collection
                                // triggers the untracked query.
                                ICollection<ProjectAttributeValue> lEnumProject = lProject.ProjectAttributeValues ?? aContext.ProjectAttributeValues.AsNoTracking().Where(x => x.ProjectID == lProject.ProjectID).ToList();
                                lAttributeValucesForInheritance = lEnumProject;
                                break;
                            case AttributeProjectInheritance.FolderToCollection:
                                ICollection<FolderAttributeValue> lEnumFolder = lFolder.FolderAttributeValues ?? aContext.FolderAttributeValues.AsNoTracking().Where(x => x.FolderID == lFolder.FolderID).ToList();
                                lAttributeValucesForInheritance = lEnumFolder;
                                break;
                            case AttributeProjectInheritance.None:
                                break;
                        }
                        // The existing values serve as a duplicate filter. New values are appended
                        // to this list, so identical source entries are added only once.
                        List<ReportCollectionAttributeValue> lOldValues = aContext.ReportCollectionAttributeValues.AsNoTracking().Where(s => s.ReportCollectionID == ReportCollectionID).ToList();
                        bool lChanged = false;
                        if (lAttributeValucesForInheritance is not null)
                        {
                            foreach (AttributeValue lAttributeValue in lAttributeValucesForInheritance)
                            {
                                // Loads the attribute with its options when the value came without
                                // it.
                                if (lAttributeValue.Attribute is null)
                                {
                                    lAttributeValue.Attribute = aContext.Attributes.AsNoTracking().Include(s => s.AttributeOptions).FirstOrDefault(x => x.AttributeID == lAttributeValue.AttributeID);
                                }
                                // A value is copied only if its attribute is inheritable and
                                // applies to report collections, and if no existing value matches
                                // on AttributeID, Value and AttributeOptionID. An existing value
                                // for the same attribute with different content does not block the
                                // copy.
                                if (lAttributeValue.Attribute.Inheritable && lAttributeValue.Attribute.IsReportCollection &&
                                   !lOldValues.Any(x => x.AttributeID == lAttributeValue.AttributeID && x.Value == lAttributeValue.Value && x.AttributeOptionID == lAttributeValue.AttributeOptionID))
                                {
                                    string lIncrementalValue = null;
                                    string lOption;
                                    bool lValueIsAvailable = false;
                                    // For incremental attributes, the next available value is
                                    // requested; if none is available, the source value is copied
                                    // as it is.
                                    if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        lValueIsAvailable = lAttributeValue.CheckIncrementalValueAvailability(aEnvironment, aContext, AttributeValueCollectionType.ReportCollection, out lIncrementalValue, out lOption);
                                    }
                                    // The new value is marked Inherited and attributed to the
                                    // current user.
                                    ReportCollectionAttributeValue lReportCollAttVal = new ReportCollectionAttributeValue
                                    {
                                        AttributeID = lAttributeValue.AttributeID,
                                        AttributeOptionID = lAttributeValue.AttributeOptionID,
                                        CreatedByID = aEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now,
                                        Inherited = true,
                                        Value = ((lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental) && lValueIsAvailable) ? lIncrementalValue : lAttributeValue.Value,

                                        ReportCollectionID = ReportCollectionID
                                    };
                                    // For list and pair attributes that have no option but whose
                                    // value parses as an integer, that integer becomes the option
                                    // ID. Example: Value "42" with a null option sets
                                    // AttributeOptionID to 42.
                                    if ((lAttributeValue.Attribute.AttributeDataType == AttributeDataType.EditableList || lAttributeValue.Attribute.AttributeDataType == AttributeDataType.List || lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Pair))
                                    {
                                        int lOptionID;
                                        if (!lReportCollAttVal.AttributeOptionID.HasValue && lReportCollAttVal.Value is not null && int.TryParse(lReportCollAttVal.Value, out lOptionID))
                                        {
                                            lReportCollAttVal.AttributeOptionID = lOptionID;
                                        }
                                    }

                                    lChanged = true;
                                    lOldValues.Add(lReportCollAttVal);
                                    // Only staged in the context; unless it is saved below, the
                                    // caller has to call SaveChanges.
                                    aContext.ReportCollectionAttributeValues.Add(lReportCollAttVal);
                                }
                            }
                        }
                        if (aSaveChangesImmediatly && lChanged)
                        {
                            aContext.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Logs the collection ID at Fatal level, then rethrows with the original stack
                // trace.
                aEnvironment.Log(ErrorLogLevel.Fatal, "ReportCollection.InheritAttributeValues()", string.Format("Error inheriting AttributeValues for ReportCollectionID: {0}. ", ReportCollectionID));
                throw;
            }


            // Progress is counted only when both a worker and a step tuple are supplied.
            if (aJobWorker != null && aJobSteps != null)
            {
                if (aJobWorker.CancellationPending)
                {
                    return aJobSteps;
                }
                else
                {
                    // Counts this call as one completed step, keeping the total unchanged.
                    aJobSteps = new Tuple<int, int>(aJobSteps.Item1 + 1, aJobSteps.Item2);
                    // Rounding happens before the division, and the cast truncates. Example: step
                    // 2 of 3 gives 200 / 3 = 66.67, reported as 66.
                    int lPercentNumber = (int)(Math.Round(100.0 * (float)(aJobSteps.Item1)) / aJobSteps.Item2);
                    // A step that reaches 100 percent is not reported here.
                    if (lPercentNumber != 100)
                    {
                        aJobWorker?.ReportProgress(lPercentNumber);
                    }
                }
            }
            return aJobSteps;
        }

        /// <summary>
        /// Unlike DefaultFollowUpMeetingPrintPosition, the initializer actually gives new instances
        /// this value, in line with the DefaultValue metadata.
        /// </summary>
        [DefaultValue(AttributeInheritance.FromContainer)]
        public AttributeInheritance AttributeInheritance { get; set; } = AttributeInheritance.FromContainer;
        #endregion

        #region local classes

        //Completes the Localization for Displaynames and Descriptions of attributes which are shown in Attributes.propertygrid
        class LocalDisplayName : DisplayNameAttribute
        {
            /// <summary>
            /// Resolves the caption on every read by looking up the stored resource key through
            /// resMan, so the property grid shows the text for the current culture.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    return ProLocalization.resMan.GetString(DisplayNameValue);
                }
            }

            /// <summary>
            /// Stores the resource key, not the displayed text.
            /// </summary>
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }

        class LocalDescription : DescriptionAttribute
        {
            /// <summary>
            /// Resolves the description text from the stored key on every read, like
            /// LocalDisplayName.
            /// </summary>
            public override string Description
            {
                get
                {
                    return ProLocalization.resMan.GetString(DescriptionValue);
                }
            }

            /// <summary>
            /// Keeps the resource key in DescriptionValue for lookup when the description is read.
            /// </summary>
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }
        #endregion
    }
}
