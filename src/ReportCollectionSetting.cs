/*
 * Holds the print and layout options for one report collection as a persisted entity mapped by
 * data annotations. The key is also the foreign key to ReportCollection, so a collection and its
 * settings share one key value. Most members are plain columns. Each colour is stored through an
 * int ARGB property that packs and unpacks a NotMapped Color, so code works with the Color while
 * the database holds the int. Members marked NotMapped, including the Prepare_ and Reporting_
 * ones, are not stored and carry state only while the object lives. CultureInfoForPrinting is
 * built from PrintLanguage on first read and then cached, so PrintLanguage must be set before that
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportCollectionSetting : ModelBase
    {
        /// <summary>
        /// The key is not generated by the database; it must be set to the key of the owning
        /// ReportCollection, which makes the relation one-to-one: a second settings row for the
        /// same collection would collide on the primary key.
        /// </summary>
        [Key]
        [ForeignKey(nameof(ReportCollection))]
        public int ReportCollectionSettingID { get; set; }

        /// <summary>
        /// Exposes the key under the ModelBase ID name; NotMapped keeps it from becoming a second
        /// column, and with only a getter the key can be changed only through
        /// ReportCollectionSettingID.
        /// </summary>
        [NotMapped]
        public override int ID
        {
            get => ReportCollectionSettingID;
        }



        /// <summary>
        /// Navigation to the owning collection, resolved through the key above rather than through
        /// a separate foreign key column.
        /// </summary>
        public ReportCollection ReportCollection { get; set; }



        public bool PrintAuthorAddressOnCover { get; set; }
        public bool PrintCompanyNameOnEachPage { get; set; }
        public bool PrintProjectShortOnCover { get; set; }
        public bool PrintProjectDescriptionOnCover { get; set; }
        public bool PrintFilterSettings { get; set; }

        /// <summary>
        /// Both salutation settings use the same SalutationForGartetix type but are stored as
        /// separate columns, so each can be set on its own.
        /// </summary>
        public SalutationForGartetix SalutationForGartetix7Participants { get; set; }
        public SalutationForGartetix SalutationForGartetix7Involved { get; set; }


        public bool PrintNoLineBetweenFooterAndGartetixLicence { get; set; }



        /// <summary>
        /// The false initializers below match the default of bool, so every ApplyScheduleColorFor_
        /// flag starts off on a new instance whether it has an initializer or not.
        /// </summary>
        public bool ApplyScheduleColorFor_OneTimeInfo { get; set; }
        public bool ApplyScheduleColorFor_PermanentInfo { get; set; } = false;

        public bool ApplyScheduleColorFor_Open { get; set; }
        public bool ApplyScheduleColorFor_InProgress { get; set; } = false;
        public bool ApplyScheduleColorFor_Completed { get; set; } = false;
        public bool ApplyScheduleColorFor_PermanentTemplate { get; set; } = false;
        public bool ApplyScheduleColorFor_CurrentItems { get; set; }
        public bool ApplyScheduleColorFor_HistoryItems { get; set; } = false;
        public RelationDateForScheduleColor ApplyScheduleColorFor_RelationDate { get; set; }
        /// <summary>
        /// Nullable, so a row can hold no deadline at all; null is distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? DeadLineDate { get; set; }


        public PageCounterPositionForReport PageNumberPosition { get; set; }


        public PrintAttachmentRangeForPrint PrintAttachments { get; set; }


        public bool OnlyPrintItemsWithContent { get; set; }
        public bool PrintOnlyItemShort { get; set; }
        /// <summary>
        /// Not stored; being nullable, these two have a third state, null, besides true and false,
        /// and callers must handle it.
        /// </summary>
        [NotMapped]
        public bool? PrintInternalNote_ForReport { get; set; }
        [NotMapped]
        public bool? PrintFreeText_ForReport { get; set; }

        public bool DoNotPrintItemContent { get; set; }
        public bool DoNotPrintItemShort { get; set; }


        public bool PrintItemStatusLabel_OneTimeInfo { get; set; }
        public bool PrintItemStatusLabel_PermanentInfo { get; set; }
        public bool PrintItemStatusLabel_Open { get; set; }
        public bool PrintItemStatusLabel_InProgress { get; set; }
        public bool PrintItemStatusLabel_Closed { get; set; }
        public bool PrintItemStatusLabel_Canceled { get; set; }
        public bool PrintItemStatusLabel_Deferred { get; set; }
        public bool PrintItemStatusLabel_Resubmission { get; set; }
        public bool PrintItemStatusLabel_PermanentTemplate { get; set; }

        public bool PrintReportStatusLabel_Draft { get; set; }
        public bool PrintReportStatusLabel_DraftGerman { get; set; }
        public bool PrintReportStatusLabel_Concept { get; set; }
        public bool PrintReportStatusLabel_Clearance { get; set; }
        public bool PrintReportStatusLabel_WorkingBasis { get; set; }
        public bool PrintReportStatusLabel_Rework { get; set; }
        public bool PrintReportStatusLabel_Sent { get; set; }
        public bool PrintReportStatusLabel_ComplementAndAdjustment { get; set; }
        public bool PrintReportStatusLabel_Revision { get; set; }
        public bool PrintReportStatusLabel_Revision1 { get; set; }
        public bool PrintReportStatusLabel_Revision2 { get; set; }
        public bool PrintReportStatusLabel_Final { get; set; }




        public bool PrintItemStatusPermanentInfoAsOneTimeInfo { get; set; }

        public bool HighlightNewInvolved { get; set; }

        public bool PrintFooterOnlyOnFirstPage { get; set; }

        public bool HyphenationActive { get; set; } = false;

        public bool PrintNoProjectInHeader { get; set; }

        public bool PrintParticipantMailingListAtEndOfProtocol { get; set; }

        /// <summary>
        /// Stored as an nvarchar column; the attribute gives no length.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string PrintTitleForFreeText { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PrintTitleForProjectShort { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PrintTitleForProjectLong { get; set; }


        [Column(TypeName = "nvarchar")]
        public string PrintTitleForAttachements { get; set; }

        /// <summary>
        /// Enum-typed settings like these are stored as their underlying integer value, so
        /// renumbering an enum member changes the meaning of rows already saved.
        /// </summary>
        public ChapterLinePrintSetting ChapterLinePrintSetting { get; set; }
        public DefaultReportDateTime DefaultReportDateTime { get; set; }
        public DefaultReportItemClosedDateTime DefaultReportItemClosedDateTime { get; set; }


        public WhiteSpacePrintingOption WhiteSpacePrintingOptionForItems { get; set; }
        public bool PageBreakAfterProjectImage { get; set; }
        public bool PageBreakAfterTOC { get; set; }
        public bool DoNotPrintProjectImage { get; set; }
        public bool PunchHolesOnLeftEdge { get; set; }
        public bool PrintHeaderRepeatedlyOnEachSide { get; set; }
        public bool PrintLicenceBelowFooter { get; set; }
        public bool ChapterListAtTheBeginning { get; set; }
        public bool ItemListAtTheBeginning { get; set; }
        public bool ItemsWithContentPrintedBold { get; set; }
        public bool PrintChapterWithoutContent { get; set; }
        public bool DoNotPrintChapterTitle { get; set; }
        [NotMapped]
        public bool AddFilteredByUserAutomaticTextblock { get; set; }
        public bool StartNewPageForEachChapter { get; set; }
        /// <summary>
        /// DefaultValue is metadata only and does not assign ByChapter at construction, so a new
        /// instance holds the enum's zero value until the property is set or loaded.
        /// </summary>
        [DefaultValue(ItemSortingForReport.ByChapter)]
        public ItemSortingForReport ItemSortingForReport { get; set; }
        public bool IncludeAllPreviousItems { get; set; }
        public bool PrintOnlyItemsWithContentOrDifferencesInInvolvedEmployees { get; set; }
        public bool IfPermanentInfoPrintOnlyLastEntry { get; set; }
        public ItemExpansionForReport PrintSettingsForItemContent { get; set; }
        public int N_entriesForPrintSettingsForItemContent { get; set; }
        public bool StartPrintingItemsOnCover { get; set; }
        public bool PrintItemFreeText { get; set; }
        public bool PrintAttributes { get; set; }
        public int SpaceBetweenItemsInMM { get; set; }
        public int SpaceToNextItemInMM { get; set; }
        public int SpaceToLineBeneathItemInMM { get; set; }
        public bool NoLineBetweenItems { get; set; }
        public bool UseOptionalPDFPrinting { get; set; }

        /// <summary>
        /// Raw format as stored; DateFormatForColumns_Formatted gives the adjusted form.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string DateFormatForColumns { get; set; }

        /// <summary>
        /// Returns the stored format with every lowercase m turned into M; for example, dd.mm.yyyy
        /// becomes dd.MM.yyyy, and in .NET custom date formats M means month while m means minute.
        /// A null format, or one containing [, yields an empty string rather than null, so callers
        /// need no null check but must treat empty as no usable format.
        /// </summary>
        [NotMapped]
        public string DateFormatForColumns_Formatted
        {
            get
            {
                var formattedDate = string.Empty;
                if (DateFormatForColumns != null && !DateFormatForColumns.Contains("["))
                {
                    formattedDate = DateFormatForColumns.Replace('m', 'M');
                }

                return formattedDate;

            }
        }

        public bool InvolvedPrintUseItem { get; set; }
        public bool InvolvedPrintCompany { get; set; }
        public bool InvolvedPrintEmployee { get; set; }
        public bool InvolvedPrintFunction { get; set; }
        public bool InvolvedPrintAbbreviation { get; set; }

        /// <summary>
        /// As with ItemSortingForReport, DefaultValue(3) does not set the property; the int starts
        /// at 0 on a new instance unless it is assigned or loaded.
        /// </summary>
        [DefaultValue(3)]
        public int HyphenationFactor { get; set; }
        public ShortOrLongForInvolved UseShortOrLongForInvolved { get; set; }
        public int NumberOfDigitsForReportCode { get; set; }
        public int NumberOfDigitsForReportItemCode { get; set; }
        public int NumberOfDigitsForSubReportItemCode { get; set; }
        public bool PrintDateOfReportForEachItem { get; set; }
        public ItemCodeDesign ItemCodeDesignForReport { get; set; }
        public bool HighlightNewContentEvenIfItsTheFirstReport { get; set; }
        public ResponsibilitySign ResponsibilitySign { get; set; }

        public PrintLanguage PrintLanguage { get; set; }

        public bool ShowReportItemEditorWidthByTemplateSetting { get; set; }


        public PrintLayoutForFooterPageCount LayoutForFooterPageCount { get; set; }


        public PrintReportItemImageCodes PrintReportItemImageCodes { get; set; }
        public bool PrintToCForReportItemImages { get; set; }
        public bool PrintToCForReportItemDocuments { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Font_ToC_FontName { get; set; }
        public float Font_ToC_Size { get; set; }
        public bool Font_ToC_Bold { get; set; }
        public bool Font_ToC_Italic { get; set; }
        public bool Font_ToC_Underline { get; set; }
        /// <summary>
        /// Mapped int column standing in for Font_ToC_ForeColor: the getter packs the Color with
        /// ToArgb and the setter rebuilds it with Color.FromArgb, so loading a row restores the
        /// colour. Only the ARGB value survives the round trip: Color.Red comes back with the same
        /// value but not as a named colour, and Color.Empty, which packs to 0, comes back as
        /// transparent black rather than Empty. Every other ...Argb property in this class follows
        /// the same pattern.
        /// </summary>
        public int Font_ToC_ForeColorArgb { get => this.Font_ToC_ForeColor.ToArgb(); set => this.Font_ToC_ForeColor = Color.FromArgb(value); }
        /// <summary>
        /// Not stored directly; its value reaches the database only through Font_ToC_ForeColorArgb
        /// above.
        /// </summary>
        [NotMapped]
        public Color Font_ToC_ForeColor { get; set; }
        public int Font_ToC_BackColorArgb { get => this.Font_ToC_BackColor.ToArgb(); set => this.Font_ToC_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ToC_BackColor { get; set; }


        [Column(TypeName = "nvarchar")]
        public string AgendaDefaultHeadline { get; set; }

        public bool AgendaDefaultSuggestionList_CreateWithChapters { get; set; }
        public bool AgendaDefaultSuggestionList_CreateWithReportItems { get; set; }
        public bool AgendaDefaultSuggestionList_CreateWithInvolved { get; set; }


        /// <summary>
        /// A public field rather than a property, marked NotMapped and not stored; it is null until
        /// code assigns it.
        /// </summary>
        [NotMapped]
        public string CreatorName;

        public int? Template_ReportID { get; set; }
        /// <summary>
        /// Unlike TemplateParticipantsID below, which the TemplateParticipants navigation names as
        /// its foreign key, these underscore IDs carry no ForeignKey attribute and are separate
        /// columns.
        /// </summary>
        public int? Template_ParticipantsID { get; set; }
        public int? Template_ColumnWidthID { get; set; }
        public int? Template_ChapterHeaderID { get; set; }

        /// <summary>
        /// Nullable keys make each template link optional: a null leaves the navigation below
        /// empty, and the ForeignKey attribute on the navigation ties it to this column by name.
        /// </summary>
        public int? TemplateHeaderFooterID { get; set; }

        [ForeignKey(nameof(TemplateHeaderFooterID))]
        public TemplateHeaderFooter TemplateHeaderFooter { get; set; }

        public int? TemplateReportCoreDataID { get; set; }

        [ForeignKey(nameof(TemplateReportCoreDataID))]
        public TemplateReportCoreData TemplateReportCoreData { get; set; }

        public int? TemplateParticipantsID { get; set; }

        /// <summary>
        /// Bound to TemplateParticipantsID, not to Template_ParticipantsID above; the two hold
        /// independent values.
        /// </summary>
        [ForeignKey(nameof(TemplateParticipantsID))]
        public TemplateParticipant TemplateParticipants { get; set; }

        public int? TemplateReportItemChainsID { get; set; }

        [ForeignKey(nameof(TemplateReportItemChainsID))]
        public TemplateReportItemChain TemplateReportItemChains { get; set; }

        public int? TemplateChapterID { get; set; }

        [ForeignKey(nameof(TemplateChapterID))]
        public TemplateChapter TemplateChapter { get; set; }



        public bool RecognizeCoverPageAsSection { get; set; }



        public bool PrintRootCreationDateInShort { get; set; }

        public ReportItemFontUsage Font_NewItemContent_ReportItemFontUsage { get; set; }
        public bool Font_NewItemContent_Italic { get; set; }
        public bool Font_NewItemContent_Bold { get; set; }
        public bool Font_NewItemContent_Underline { get; set; }
        public float Font_NewItemContent_Size { get; set; }
        /// <summary>
        /// Same ARGB pairing as the table-of-contents colours, here for
        /// Font_NewItemContent_ForeColor and its background.
        /// </summary>
        public int Font_NewItemContent_ForeColorArgb { get => this.Font_NewItemContent_ForeColor.ToArgb(); set => this.Font_NewItemContent_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_NewItemContent_ForeColor { get; set; }
        public int Font_NewItemContent_BackColorArgb { get => this.Font_NewItemContent_BackColor.ToArgb(); set => this.Font_NewItemContent_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_NewItemContent_BackColor { get; set; }


        public ReportItemFontUsage Font_ClosedItem_ReportItemFontUsage { get; set; }
        public bool Font_ClosedItem_Italic { get; set; }
        public bool Font_ClosedItem_Bold { get; set; }
        public bool Font_ClosedItem_Underline { get; set; }
        public float Font_ClosedItem_Size { get; set; }
        public int Font_ClosedItem_ForeColorArgb { get => this.Font_ClosedItem_ForeColor.ToArgb(); set => this.Font_ClosedItem_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ClosedItem_ForeColor { get; set; }
        public int Font_ClosedItem_BackColorArgb { get => this.Font_ClosedItem_BackColor.ToArgb(); set => this.Font_ClosedItem_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ClosedItem_BackColor { get; set; }

        /// <summary>
        /// Unlike the new-content and closed-item styles, which take a ReportItemFontUsage, the
        /// reschedule, short-and-code and sub-item styles store an explicit font name.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string Font_ItemReschedule_FontName { get; set; }
        public float Font_ItemReschedule_Size { get; set; }
        public bool Font_ItemReschedule_Bold { get; set; }
        public bool Font_ItemReschedule_Italic { get; set; }
        public bool Font_ItemReschedule_Underline { get; set; }
        public int Font_ItemReschedule_ForeColorArgb { get => this.Font_ItemReschedule_ForeColor.ToArgb(); set => this.Font_ItemReschedule_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ItemReschedule_ForeColor { get; set; }
        public int Font_ItemReschedule_BackColorArgb { get => this.Font_ItemReschedule_BackColor.ToArgb(); set => this.Font_ItemReschedule_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ItemReschedule_BackColor { get; set; }


        [Column(TypeName = "nvarchar")]
        public string Font_ShortAndCode_FontName { get; set; }
        public float Font_ShortAndCode_Size { get; set; }
        public bool Font_ShortAndCode_Bold { get; set; }
        public bool Font_ShortAndCode_Italic { get; set; }
        public bool Font_ShortAndCode_Underline { get; set; }
        public int Font_ShortAndCode_ForeColorArgb { get => this.Font_ShortAndCode_ForeColor.ToArgb(); set => this.Font_ShortAndCode_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ShortAndCode_ForeColor { get; set; }
        public int Font_ShortAndCode_BackColorArgb { get => this.Font_ShortAndCode_BackColor.ToArgb(); set => this.Font_ShortAndCode_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ShortAndCode_BackColor { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Font_SubItem_ShortAndCode_FontName { get; set; }
        public float Font_SubItem_ShortAndCode_Size { get; set; }
        public bool Font_SubItem_ShortAndCode_Bold { get; set; }
        public bool Font_SubItem_ShortAndCode_Italic { get; set; }
        public bool Font_SubItem_ShortAndCode_Underline { get; set; }
        public int Font_SubItem_ShortAndCode_ForeColorArgb { get => this.Font_SubItem_ShortAndCode_ForeColor.ToArgb(); set => this.Font_SubItem_ShortAndCode_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_SubItem_ShortAndCode_ForeColor { get; set; }
        public int Font_SubItem_ShortAndCode_BackColorArgb { get => this.Font_SubItem_ShortAndCode_BackColor.ToArgb(); set => this.Font_SubItem_ShortAndCode_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_SubItem_ShortAndCode_BackColor { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Font_TextAndHeader_FontName { get; set; }
        public Alignment Font_TextAndHeader_Alignment { get; set; }
        public float Font_TextAndHeader_Size { get; set; }



        [Column(TypeName = "nvarchar")]
        public string Font_Cover_FontName { get; set; }



        public ReportItemFontUsage Font_ItemHistoryContent_ReportItemFontUsage { get; set; }
        public bool Font_ItemHistoryContent_Bold { get; set; }
        public bool Font_ItemHistoryContent_Underline { get; set; }
        public float Font_ItemHistoryContent_Size { get; set; }
        public bool Font_ItemHistoryContent_Italic { get; set; }
        public int Font_ItemHistoryContent_ForeColorArgb { get => this.Font_ItemHistoryContent_ForeColor.ToArgb(); set => this.Font_ItemHistoryContent_ForeColor = Color.FromArgb(value); }
        public int Font_ItemHistoryContent_BackColorArgb { get => this.Font_ItemHistoryContent_BackColor.ToArgb(); set => this.Font_ItemHistoryContent_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ItemHistoryContent_BackColor { get; set; }
        [NotMapped]
        public Color Font_ItemHistoryContent_ForeColor { get; set; }


        [Column(TypeName = "nvarchar")]
        public string Font_ParticipantMailing_FontName { get; set; }
        public float Font_ParticipantMailing_Size { get; set; }


        public bool Font_ScheduleDue_Bold { get; set; }
        /// <summary>
        /// The due, not-due and overdue schedule styles each consist of a bold flag and two colours
        /// stored through the same ARGB pairing.
        /// </summary>
        public int Font_ScheduleDue_ForeColorArgb { get => this.Font_ScheduleDue_ForeColor.ToArgb(); set => this.Font_ScheduleDue_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleDue_ForeColor { get; set; }
        public int Font_ScheduleDue_BackColorArgb { get => this.Font_ScheduleDue_BackColor.ToArgb(); set => this.Font_ScheduleDue_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleDue_BackColor { get; set; }
        public bool Font_ScheduleNotDue_Bold { get; set; }
        public int Font_ScheduleNotDue_ForeColorArgb { get => this.Font_ScheduleNotDue_ForeColor.ToArgb(); set => this.Font_ScheduleNotDue_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleNotDue_ForeColor { get; set; }
        public int Font_ScheduleNotDue_BackColorArgb { get => this.Font_ScheduleNotDue_BackColor.ToArgb(); set => this.Font_ScheduleNotDue_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleNotDue_BackColor { get; set; }
        public bool Font_ScheduleOverDue_Bold { get; set; }
        public int Font_ScheduleOverDue_ForeColorArgb { get => this.Font_ScheduleOverDue_ForeColor.ToArgb(); set => this.Font_ScheduleOverDue_ForeColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleOverDue_ForeColor { get; set; }
        public int Font_ScheduleOverDue_BackColorArgb { get => this.Font_ScheduleOverDue_BackColor.ToArgb(); set => this.Font_ScheduleOverDue_BackColor = Color.FromArgb(value); }
        [NotMapped]
        public Color Font_ScheduleOverDue_BackColor { get; set; }

        /// <summary>
        /// Prepare_ members are not stored, so their values are lost when the entity is reloaded;
        /// the nullable ones use null as a state distinct from false.
        /// </summary>
        [NotMapped]
        public bool? Prepare_PrintOnlyOpenItems { get; set; }
        [NotMapped]
        public bool? Prepare_IgnoreDoNotPrintHistory { get; set; }
        [NotMapped]
        public bool? Prepare_IgnoreDoNotPrintItem { get; set; }
        [NotMapped]
        public int? Prepare_SpacingAfterItems { get; set; }
        [NotMapped]
        public bool Prepare_SpacingEditable { get; set; }
        /// <summary>
        /// Cache for CultureInfoForPrinting; it is null until the first read, and the getter never
        /// resets it.
        /// </summary>
        [NotMapped]
        private CultureInfo _cultureInfoForPrinting;
        /// <summary>
        /// Picks the culture from PrintLanguage only while the cache is empty: German gives de,
        /// English en, Italian it, French fr, and any other value falls back to en. Because the
        /// result is cached, changing PrintLanguage after the first read leaves the old culture in
        /// place; for example, reading with English and then switching to French still returns en.
        /// </summary>
        [NotMapped]
        public CultureInfo CultureInfoForPrinting
        {
            get
            {
                if (this._cultureInfoForPrinting == null)
                    switch (this.PrintLanguage)
                    {
                        case PrintLanguage.German:
                            this._cultureInfoForPrinting = new CultureInfo("de");
                            break;
                        case PrintLanguage.English:
                            this._cultureInfoForPrinting = new CultureInfo("en");
                            break;
                        case PrintLanguage.Italian:
                            this._cultureInfoForPrinting = new CultureInfo("it");
                            break;
                        case PrintLanguage.French:
                            this._cultureInfoForPrinting = new CultureInfo("fr");
                            break;
                        default:
                            this._cultureInfoForPrinting = new CultureInfo("en");
                            break;
                    }


                return this._cultureInfoForPrinting;
            }
        }

        [NotMapped]
        public bool AnyElementsForToC { get; set; }

        public bool ApplyNewStyleToCompleted { get; set; }
        public bool ApplyNewStyleToComment { get; set; }
        public bool ApplyNewStyleToFreeText { get; set; }
        public bool ApplyNewStyleToItemVersion { get; set; }
        public ImageLayoutSetting DefaultReportItemImagesPerRow { get; set; }
        public bool ReverseReportItemEntriesSequence { get; set; }

        /// <summary>
        /// A public field, neither stored nor initialized, so it is null until assigned; each entry
        /// pairs an int with an AttachmentType.
        /// </summary>
        [NotMapped]
        public List<Tuple<int, AttachmentType>> EMailAttachmentTypeList;

        /// <summary>
        /// Plain public fields, not stored; they start false on every new or reloaded instance.
        /// </summary>
        [NotMapped]
        public bool Reporting_StartItemsOnCover;
        [NotMapped]
        public bool Reporting_NewPageForEachCollection;
        [NotMapped]
        public bool KeepPageBreakBeforeCoverToC;


        public AlwaysNeverAskeverytime RenumerateItemsByChapterOnPrint { get; set; }

        public AlwaysNeverReportItemDefined CrossThroughInvolvedDateTimeBlock { get; set; }
    }
}
