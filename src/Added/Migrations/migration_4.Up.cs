// Eigener Projektcode: ergänzt, weil der erste Commit zu migration_4 nur Down() enthielt und Up() fehlte.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Up() von migration_4 als genaue Umkehrung von Down() (migration_4.cs):
    /// entfernt die Tabelle FontStyles samt der Schrift-Verweise und legt die Sperr-, Kopf-/Fußzeilenbild-,
    /// Einstellungs- und Status-Tabellen sowie die Kopf-/Fußzeilen- und Adressspalten an.
    /// Spalten, die eine spätere Migration per AddColumn ergänzt (CreatedInLaptopMode, ChangedInLaptopMode, Guid,
    /// PCName, die ModelBase-Spalten der Sperrtabellen, die Font_*-Ergänzungen …), fehlen hier absichtlich;
    /// Spalten, die eine spätere Migration entfernt (IsLocked, PrintTitleForFreeText), sind enthalten.
    /// </summary>
    public sealed partial class migration_4
    {
        /// <summary>
        /// Runs as one ordered list of schema operations, and the order matters. Every foreign key
        /// and index that points at FontStyles, or at a column dropped later, is removed first. New
        /// tables and columns come next, then indexes, then foreign keys, with two Sql data updates
        /// placed just before the constraints they must satisfy. The old columns follow, and
        /// FontStyles itself goes last. If a column or table drop moves ahead of its constraint
        /// removal, or a foreign key moves ahead of its data update, SQL Server rejects that step.
        /// </summary>
        public override void Up()
        {
            // Fremdschlüssel, die Down() wieder anlegt, zuerst lösen
            DropForeignKey("dbo.FontStyles", "CreatedByID", "dbo.Users");
            // Entity Framework derives each constraint name from the dependent table, the
            // principal table and the column. These calls therefore hit exactly the constraints
            // that Down() creates by the same convention. A misspelled table or column here would
            // name a constraint that does not exist, and the step would fail.
            DropForeignKey("dbo.FontStyles", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.FontStyles", "LastModifiedByID", "dbo.Users");
            // The last outgoing key of FontStyles. Its ProjectID column has no further use in
            // Up(), because the whole table is dropped at the end.
            DropForeignKey("dbo.FontStyles", "ProjectID", "dbo.Projects");
            // From here on, the keys point into FontStyles from other tables. SQL Server refuses
            // to drop a table that a foreign key still references, so all five must be gone before
            // the final DropTable. Their columns can only be dropped once both the key and the
            // index on them are removed.
            DropForeignKey("dbo.Reports", "InviteTextFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.ReportItems", "StatusTextFontStyleID", "dbo.FontStyles");
            // ReportCollections holds three separate style references (item, item header,
            // rescheduled marker), and each has its own constraint and index to remove.
            DropForeignKey("dbo.ReportCollections", "ItemFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.ReportCollections", "ItemHeaderFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.ReportCollections", "RescheduledMarkerFontStyleID", "dbo.FontStyles");
            // Only the constraint goes, not the column. CompanyProjectDatas.ProjectID stays in
            // place without a key or index, and the copy into Project_ProjectID further down still
            // reads it.
            DropForeignKey("dbo.CompanyProjectDatas", "ProjectID", "dbo.Projects");

            // Indizes, die Down() wieder anlegt
            DropIndex("dbo.CompanyProjectDatas", new[] { "ProjectID" });
            // DropIndex with a column array resolves to the conventional name IX_ followed by the
            // column names joined by underscores, here IX_InviteTextFontStyleID. SQL Server will
            // not drop a column that an index still covers, so these drops precede the DropColumn
            // calls at the end.
            DropIndex("dbo.Reports", new[] { "InviteTextFontStyleID" });
            // SQL Server removes a table's indexes together with the table, so the five FontStyles
            // indexes are not needed for the DropTable to succeed. The three ReportCollections
            // indexes and the one ReportItems index that follow are needed, because those columns
            // are dropped while their tables remain.
            DropIndex("dbo.FontStyles", new[] { "ProjectID" });
            DropIndex("dbo.FontStyles", new[] { "CreatedByID" });
            DropIndex("dbo.FontStyles", new[] { "LastModifiedByID" });
            DropIndex("dbo.FontStyles", new[] { "DeletedByID" });
            DropIndex("dbo.FontStyles", new[] { "IsDeleted" });
            // Each of the three ReportCollections style columns has its own single-column index.
            // All three must go before their columns are dropped.
            DropIndex("dbo.ReportCollections", new[] { "RescheduledMarkerFontStyleID" });
            DropIndex("dbo.ReportCollections", new[] { "ItemHeaderFontStyleID" });
            DropIndex("dbo.ReportCollections", new[] { "ItemFontStyleID" });
            // The last index removal. The StatusTextFontStyleID column it covers is dropped
            // together with StatusType near the end of Up().
            DropIndex("dbo.ReportItems", new[] { "StatusTextFontStyleID" });

            // Status der Protokollpunkte je ReportCollection (ReportItemStatus : StatusBase : ModelBase);
            // StatusIsDisabled ergänzt erst migration_11.
            CreateTable(
                "dbo.ReportItemStatus",
                c => new
                    {
                        ItemStatusID = c.Int(nullable: false, identity: true),
                        StatusType = c.Int(nullable: false),
                        ItemStatusName = c.String(maxLength: 4000),
                        ItemStatusDisplayName = c.String(maxLength: 4000),
                        FontName = c.String(maxLength: 4000),
                        FontSize = c.Single(nullable: false),
                        FontItalic = c.Boolean(nullable: false),
                        FontUnderline = c.Boolean(nullable: false),
                        FontBold = c.Boolean(nullable: false),
                        IsDefaultType = c.Boolean(nullable: false),
                        Alignment = c.Int(nullable: false),
                        FontForeColorArgb = c.Int(nullable: false),
                        FontBackColorArgb = c.Int(nullable: false),
                        ReportCollectionID = c.Int(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportItemStatus_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ItemStatusID);

            // Ordnersperre: LockID = FolderID (1:0..1). ModelBase-Spalten ergänzt erst migration_8, PCName migration_6,
            // Guid migration_13; IsLocked entfernt migration_13.
            CreateTable(
                "dbo.FolderLocks",
                c => new
                    {
                        LockID = c.Int(nullable: false),
                        UserID = c.Int(nullable: false),
                        LockDate = c.DateTime(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.LockID);

            // Kopf-/Fußzeilenbilder einer ReportCollection (HeaderFooterImageBase : ModelBase)
            CreateTable(
                "dbo.ReportCollectionHeaderFooterImages",
                c => new
                    {
                        ReportCollectionHeaderFooterImageID = c.Int(nullable: false, identity: true),
                        ReportCollectionID = c.Int(nullable: false),
                        BinaryImageID = c.Int(),
                        ImagePositionIsHeaderOrFooter = c.Int(nullable: false),
                        ImageFullPath = c.String(maxLength: 4000),
                        ImageFileSize = c.Int(nullable: false),
                        ImageWidthPrintInMM = c.Double(nullable: false),
                        ImageHeightPrintInMM = c.Double(nullable: false),
                        ImagePaddingLeftPrintInMM = c.Double(nullable: false),
                        PrintToEdge = c.Boolean(nullable: false),
                        HorizontalAlignment = c.Int(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportCollectionHeaderFooterImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportCollectionHeaderFooterImageID);

            // Sperre einer ReportCollection: LockID = ReportCollectionID (1:0..1)
            CreateTable(
                "dbo.ReportCollectionLocks",
                c => new
                    {
                        LockID = c.Int(nullable: false),
                        UserID = c.Int(nullable: false),
                        LockDate = c.DateTime(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.LockID);

            // Druckeinstellungen einer ReportCollection: ReportCollectionSettingID = ReportCollectionID (1:1, kein Identity).
            // Ohne die Spalten, die migration_5/7/13/22/23/24/25/26/28/30/31/34 per AddColumn ergänzen;
            // PrintTitleForFreeText noch als nvarchar(max), migration_8 legt es mit maxLength 4000 neu an.
            CreateTable(
                "dbo.ReportCollectionSettings",
                c => new
                    {
                        ReportCollectionSettingID = c.Int(nullable: false),
                        PrintAuthorAddressOnCover = c.Boolean(nullable: false),
                        PrintCompanyNameOnEachPage = c.Boolean(nullable: false),
                        PrintProjectShortOnCover = c.Boolean(nullable: false),
                        PrintProjectDescriptionOnCover = c.Boolean(nullable: false),
                        PrintFilterSettings = c.Boolean(nullable: false),
                        SalutationForGartetix7Participants = c.Int(nullable: false),
                        SalutationForGartetix7Involved = c.Int(nullable: false),
                        PrintNoLineBetweenFooterAndGartetixLicence = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_OneTimeInfo = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_PermanentInfo = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_Open = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_InProgress = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_Completed = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_PermanentTemplate = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_CurrentItems = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_HistoryItems = c.Boolean(nullable: false),
                        ApplyScheduleColorFor_RelationDate = c.Int(nullable: false),
                        DeadLineDate = c.DateTime(),
                        PageNumberPosition = c.Int(nullable: false),
                        PrintAttachments = c.Int(nullable: false),
                        OnlyPrintItemsWithContent = c.Boolean(nullable: false),
                        PrintOnlyItemShort = c.Boolean(nullable: false),
                        DoNotPrintItemContent = c.Boolean(nullable: false),
                        DoNotPrintItemShort = c.Boolean(nullable: false),
                        PrintItemStatusLabel_OneTimeInfo = c.Boolean(nullable: false),
                        PrintItemStatusLabel_PermanentInfo = c.Boolean(nullable: false),
                        PrintItemStatusLabel_Open = c.Boolean(nullable: false),
                        PrintItemStatusLabel_InProgress = c.Boolean(nullable: false),
                        PrintItemStatusLabel_Closed = c.Boolean(nullable: false),
                        PrintItemStatusLabel_PermanentTemplate = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Draft = c.Boolean(nullable: false),
                        PrintReportStatusLabel_DraftGerman = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Concept = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Clearance = c.Boolean(nullable: false),
                        PrintReportStatusLabel_WorkingBasis = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Rework = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Sent = c.Boolean(nullable: false),
                        PrintReportStatusLabel_ComplementAndAdjustment = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Revision = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Revision1 = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Revision2 = c.Boolean(nullable: false),
                        PrintReportStatusLabel_Final = c.Boolean(nullable: false),
                        PrintItemStatusPermanentInfoAsOneTimeInfo = c.Boolean(nullable: false),
                        HighlightNewInvolved = c.Boolean(nullable: false),
                        PrintFooterOnlyOnFirstPage = c.Boolean(nullable: false),
                        HyphenationActive = c.Boolean(nullable: false),
                        PrintNoProjectInHeader = c.Boolean(nullable: false),
                        PrintParticipantMailingListAtEndOfProtocol = c.Boolean(nullable: false),
                        PrintTitleForFreeText = c.String(),
                        PrintTitleForProjectShort = c.String(maxLength: 4000),
                        PrintTitleForProjectLong = c.String(maxLength: 4000),
                        PrintTitleForAttachements = c.String(maxLength: 4000),
                        ChapterLinePrintSetting = c.Int(nullable: false),
                        DefaultReportDateTime = c.Int(nullable: false),
                        DefaultReportItemClosedDateTime = c.Int(nullable: false),
                        PageBreakAfterProjectImage = c.Boolean(nullable: false),
                        PunchHolesOnLeftEdge = c.Boolean(nullable: false),
                        PrintHeaderRepeatedlyOnEachSide = c.Boolean(nullable: false),
                        PrintLicenceBelowFooter = c.Boolean(nullable: false),
                        ChapterListAtTheBeginning = c.Boolean(nullable: false),
                        ItemListAtTheBeginning = c.Boolean(nullable: false),
                        ItemsWithContentPrintedBold = c.Boolean(nullable: false),
                        PrintChapterWithoutContent = c.Boolean(nullable: false),
                        DoNotPrintChapterTitle = c.Boolean(nullable: false),
                        StartNewPageForEachChapter = c.Boolean(nullable: false),
                        ItemSortingForReport = c.Int(nullable: false),
                        IncludeAllPreviousItems = c.Boolean(nullable: false),
                        PrintOnlyItemsWithContentOrDifferencesInInvolvedEmployees = c.Boolean(nullable: false),
                        IfPermanentInfoPrintOnlyLastEntry = c.Boolean(nullable: false),
                        PrintSettingsForItemContent = c.Int(nullable: false),
                        N_entriesForPrintSettingsForItemContent = c.Int(nullable: false),
                        StartPrintingItemsOnCover = c.Boolean(nullable: false),
                        PrintItemFreeText = c.Boolean(nullable: false),
                        PrintAttributes = c.Boolean(nullable: false),
                        SpaceBetweenItemsInMM = c.Int(nullable: false),
                        SpaceToNextItemInMM = c.Int(nullable: false),
                        SpaceToLineBeneathItemInMM = c.Int(nullable: false),
                        NoLineBetweenItems = c.Boolean(nullable: false),
                        DateFormatForColumns = c.String(maxLength: 4000),
                        UseShortOrLongForInvolved = c.Int(nullable: false),
                        NumberOfDigitsForReportCode = c.Int(nullable: false),
                        NumberOfDigitsForReportItemCode = c.Int(nullable: false),
                        NumberOfDigitsForSubReportItemCode = c.Int(nullable: false),
                        PrintDateOfReportForEachItem = c.Boolean(nullable: false),
                        ItemCodeDesignForReport = c.Int(nullable: false),
                        HighlightNewContentEvenIfItsTheFirstReport = c.Boolean(nullable: false),
                        ResponsibilitySign = c.Int(nullable: false),
                        PrintLanguage = c.Int(nullable: false),
                        PrintReportItemImageCodes = c.Int(nullable: false),
                        PrintToCForReportItemImages = c.Boolean(nullable: false),
                        PrintToCForReportItemDocuments = c.Boolean(nullable: false),
                        AgendaDefaultHeadline = c.String(maxLength: 4000),
                        AgendaDefaultSuggestionList_CreateWithChapters = c.Boolean(nullable: false),
                        AgendaDefaultSuggestionList_CreateWithReportItems = c.Boolean(nullable: false),
                        AgendaDefaultSuggestionList_CreateWithInvolved = c.Boolean(nullable: false),
                        Template_ReportID = c.Int(),
                        Template_ParticipantsID = c.Int(),
                        Template_ColumnWidthID = c.Int(),
                        Template_ChapterHeaderID = c.Int(),
                        TemplateHeaderFooterID = c.Int(),
                        TemplateReportCoreDataID = c.Int(),
                        TemplateParticipantsID = c.Int(),
                        TemplateReportItemChainsID = c.Int(),
                        TemplateChapterID = c.Int(),
                        Font_ClosedItem_Italic = c.Boolean(nullable: false),
                        Font_ClosedItem_Size = c.Single(nullable: false),
                        Font_ClosedItem_ForeColorArgb = c.Int(nullable: false),
                        Font_ItemReschedule_FontName = c.String(maxLength: 4000),
                        Font_ItemReschedule_Size = c.Single(nullable: false),
                        Font_ItemReschedule_Bold = c.Boolean(nullable: false),
                        Font_ItemReschedule_Italic = c.Boolean(nullable: false),
                        Font_ItemReschedule_Underline = c.Boolean(nullable: false),
                        Font_ItemReschedule_ForeColorArgb = c.Int(nullable: false),
                        Font_ItemReschedule_BackColorArgb = c.Int(nullable: false),
                        Font_ShortAndCode_FontName = c.String(maxLength: 4000),
                        Font_ShortAndCode_Size = c.Single(nullable: false),
                        Font_ShortAndCode_Bold = c.Boolean(nullable: false),
                        Font_ShortAndCode_Italic = c.Boolean(nullable: false),
                        Font_ShortAndCode_Underline = c.Boolean(nullable: false),
                        Font_ShortAndCode_ForeColorArgb = c.Int(nullable: false),
                        Font_ShortAndCode_BackColorArgb = c.Int(nullable: false),
                        Font_TextAndHeader_FontName = c.String(maxLength: 4000),
                        Font_TextAndHeader_Alignment = c.Int(nullable: false),
                        Font_TextAndHeader_Size = c.Single(nullable: false),
                        Font_Cover_FontName = c.String(maxLength: 4000),
                        Font_ItemHistoryContent_Size = c.Single(nullable: false),
                        Font_ItemHistoryContent_Italic = c.Boolean(nullable: false),
                        Font_ItemHistoryContent_ForeColorArgb = c.Int(nullable: false),
                        Font_ParticipantMailing_FontName = c.String(maxLength: 4000),
                        Font_ParticipantMailing_Size = c.Single(nullable: false),
                        Font_ScheduleDue_Bold = c.Boolean(nullable: false),
                        Font_ScheduleDue_ForeColorArgb = c.Int(nullable: false),
                        Font_ScheduleDue_BackColorArgb = c.Int(nullable: false),
                        Font_ScheduleNotDue_Bold = c.Boolean(nullable: false),
                        Font_ScheduleNotDue_ForeColorArgb = c.Int(nullable: false),
                        Font_ScheduleNotDue_BackColorArgb = c.Int(nullable: false),
                        Font_ScheduleOverDue_Bold = c.Boolean(nullable: false),
                        Font_ScheduleOverDue_ForeColorArgb = c.Int(nullable: false),
                        Font_ScheduleOverDue_BackColorArgb = c.Int(nullable: false),
                        DefaultReportItemImagesPerRow = c.Int(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportCollectionSetting_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportCollectionSettingID);

            // Kopf-/Fußzeilenbilder eines Projekts (HeaderFooterImageBase : ModelBase)
            CreateTable(
                "dbo.ProjectHeaderFooterImages",
                c => new
                    {
                        ProjectHeaderFooterImageID = c.Int(nullable: false, identity: true),
                        ProjectID = c.Int(nullable: false),
                        BinaryImageID = c.Int(),
                        ImagePositionIsHeaderOrFooter = c.Int(nullable: false),
                        ImageFullPath = c.String(maxLength: 4000),
                        ImageFileSize = c.Int(nullable: false),
                        ImageWidthPrintInMM = c.Double(nullable: false),
                        ImageHeightPrintInMM = c.Double(nullable: false),
                        ImagePaddingLeftPrintInMM = c.Double(nullable: false),
                        PrintToEdge = c.Boolean(nullable: false),
                        HorizontalAlignment = c.Int(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ProjectHeaderFooterImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ProjectHeaderFooterImageID);

            // Projektsperre: LockID = ProjectID (1:0..1)
            CreateTable(
                "dbo.ProjectLocks",
                c => new
                    {
                        LockID = c.Int(nullable: false),
                        UserID = c.Int(nullable: false),
                        LockDate = c.DateTime(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.LockID);

            // Spalten, die Down() entfernt
            AddColumn("dbo.Projects", "ClientID", c => c.Int());
            // Every Projects column added here is nullable, so existing projects get NULL without
            // needing a default. The three ID columns therefore pass the foreign keys to
            // CompanyProjectDatas added further down, even though no project is linked yet.
            AddColumn("dbo.Projects", "ProjectAuthorID", c => c.Int());
            AddColumn("dbo.Projects", "ProjectAddressID", c => c.Int());
            AddColumn("dbo.Projects", "ProjectCodeOfClient", c => c.String(maxLength: 4000));
            AddColumn("dbo.Projects", "HeaderText", c => c.String(maxLength: 4000));
            // c.String() without maxLength maps to nvarchar(max). The RTF variants therefore have
            // no length cap, while the plain text columns beside them stop at 4000 characters.
            AddColumn("dbo.Projects", "HeaderRTF", c => c.String());
            AddColumn("dbo.Projects", "FooterText", c => c.String(maxLength: 4000));
            // Projects now carries a header/footer text and RTF pair, the same four-column shape
            // that ReportCollections receives below.
            AddColumn("dbo.Projects", "FooterRTF", c => c.String());
            // Typ wie in migration_5.Down(); migration_5.Up() entfernt die Spalte wieder
            AddColumn("dbo.CompanyProjectDatas", "Project_ProjectID", c => c.Int(nullable: false));
            // Project_ProjectID was just added as a non-nullable int without a default value,
            // which the Entity Framework 6 SQL Server generator fills with 0 for every existing
            // row. Copying ProjectID over replaces that 0 before the foreign key on
            // Project_ProjectID is added. For example, a row with ProjectID 12 ends up with
            // Project_ProjectID 12.
            Sql("UPDATE dbo.CompanyProjectDatas SET Project_ProjectID = ProjectID");
            // Non-nullable and without a defaultValue, so existing reports start with a size of 0
            // through the same generated default.
            AddColumn("dbo.Reports", "InviteTextFontSize", c => c.Single(nullable: false));
            AddColumn("dbo.ReportCollections", "GlobalReportTitle", c => c.String(maxLength: 4000));
            // EndlessProtocol and HideCollection are non-nullable booleans, so every existing
            // collection starts with both set to false.
            AddColumn("dbo.ReportCollections", "EndlessProtocol", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollections", "HideCollection", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollections", "CollectionDocumentPath", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollections", "HeaderText", c => c.String(maxLength: 4000));
            // Same text/RTF pairing as on Projects: the plain header and footer text is capped at
            // 4000 characters, while the RTF form is nvarchar(max).
            AddColumn("dbo.ReportCollections", "HeaderRTF", c => c.String());
            AddColumn("dbo.ReportCollections", "FooterText", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollections", "FooterRTF", c => c.String());
            // ReportItemFreeText and its RTF twin start as NULL for every existing item, because
            // both are nullable strings.
            AddColumn("dbo.ReportItems", "ReportItemFreeText", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportItems", "ReportItemFreeTextRTF", c => c.String());
            // ItemStatusID is non-nullable, so existing items receive 0 here. A default IDENTITY
            // column starts counting at 1, so no status row can have ID 0. That is why the status
            // rows are created and assigned before the foreign key on this column is added.
            AddColumn("dbo.ReportItems", "ItemStatusID", c => c.Int(nullable: false));
            // The three Print* flags are non-nullable booleans and start as false for every
            // existing involved entity.
            AddColumn("dbo.InvolvedEntities", "PrintCompany", c => c.Boolean(nullable: false));
            AddColumn("dbo.InvolvedEntities", "PrintEmployee", c => c.Boolean(nullable: false));
            AddColumn("dbo.InvolvedEntities", "PrintFunction", c => c.Boolean(nullable: false));

            // Vor migration_4 nvarchar(max); bis migration_10 (AlterColumn auf c.String()) maxLength 4000
            AlterColumn("dbo.Reports", "IndividualTextOneText", c => c.String(maxLength: 4000));
            // Narrowing from nvarchar(max) to nvarchar(4000) makes SQL Server check the existing
            // data. A report whose text is longer than 4000 characters makes this ALTER fail
            // instead of being truncated.
            AlterColumn("dbo.Reports", "IndividualTextTwoText", c => c.String(maxLength: 4000));
            AlterColumn("dbo.Reports", "IndividualTextEndText", c => c.String(maxLength: 4000));

            // Indizes, die Down() entfernt
            CreateIndex("dbo.Projects", "ClientID");
            // Each CreateIndex builds a non-unique single-column index named IX_ plus the column
            // name, which is the same name Down() derives when dropping it. Most columns indexed
            // here are the ones the foreign keys below attach to.
            CreateIndex("dbo.Projects", "ProjectAuthorID");
            CreateIndex("dbo.Projects", "ProjectAddressID");
            // Indexes the new Project_ProjectID column. The ProjectID index was dropped at the
            // start, so after Up() only the new column is indexed on CompanyProjectDatas.
            CreateIndex("dbo.CompanyProjectDatas", "Project_ProjectID");
            CreateIndex("dbo.ReportItems", "ItemStatusID");
            // The ReportCollectionID index exists before the status rows are inserted and then
            // looked up per collection further down.
            CreateIndex("dbo.ReportItemStatus", "ReportCollectionID");
            CreateIndex("dbo.ReportItemStatus", "CreatedByID");
            CreateIndex("dbo.ReportItemStatus", "LastModifiedByID");
            CreateIndex("dbo.ReportItemStatus", "DeletedByID");
            // IsDeleted is indexed on each of the four tables that carry the DynamicFilters
            // annotation for IsDeleted. The three lock tables have neither the column nor the
            // annotation, so their rows are not filtered by it.
            CreateIndex("dbo.ReportItemStatus", "IsDeleted");
            // LockID is both the primary key and, through the foreign key to Folders.FolderID, the
            // folder's own ID, so a folder can hold at most one lock row. ReportCollectionLocks,
            // ProjectLocks and ReportCollectionSettings use the same shared-key pattern against
            // their parent tables.
            CreateIndex("dbo.FolderLocks", "LockID");
            CreateIndex("dbo.FolderLocks", "UserID");
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "ReportCollectionID");
            // BinaryImageID is nullable, so an image row does not need a BinaryImages entry. SQL
            // Server checks the foreign key only for non-NULL values.
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "BinaryImageID");
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "CreatedByID");
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "LastModifiedByID");
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "DeletedByID");
            CreateIndex("dbo.ReportCollectionHeaderFooterImages", "IsDeleted");
            CreateIndex("dbo.ReportCollectionLocks", "LockID");
            CreateIndex("dbo.ReportCollectionLocks", "UserID");
            // ReportCollectionSettings is indexed on its key column and its audit columns, the
            // same audit set as the two image tables.
            CreateIndex("dbo.ReportCollectionSettings", "ReportCollectionSettingID");
            CreateIndex("dbo.ReportCollectionSettings", "CreatedByID");
            CreateIndex("dbo.ReportCollectionSettings", "LastModifiedByID");
            CreateIndex("dbo.ReportCollectionSettings", "DeletedByID");
            CreateIndex("dbo.ReportCollectionSettings", "IsDeleted");
            // The project image table gets the same six indexes as the collection image table,
            // with ProjectID in place of ReportCollectionID.
            CreateIndex("dbo.ProjectHeaderFooterImages", "ProjectID");
            CreateIndex("dbo.ProjectHeaderFooterImages", "BinaryImageID");
            CreateIndex("dbo.ProjectHeaderFooterImages", "CreatedByID");
            CreateIndex("dbo.ProjectHeaderFooterImages", "LastModifiedByID");
            CreateIndex("dbo.ProjectHeaderFooterImages", "DeletedByID");
            CreateIndex("dbo.ProjectHeaderFooterImages", "IsDeleted");
            // ProjectLocks follows the folder lock layout: its key column is also the project's
            // ID, and UserID is indexed for its foreign key to Users.
            CreateIndex("dbo.ProjectLocks", "LockID");
            CreateIndex("dbo.ProjectLocks", "UserID");

            // Fremdschlüssel, die Down() entfernt (Zielspalte jeweils ausdrücklich angegeben)
            AddForeignKey("dbo.ReportItemStatus", "CreatedByID", "dbo.Users", "UserID");
            // CreatedByID, DeletedByID and LastModifiedByID are nullable. The status rows inserted
            // below leave them out, so they stay NULL and pass these keys.
            AddForeignKey("dbo.ReportItemStatus", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportItemStatus", "LastModifiedByID", "dbo.Users", "UserID");
            // This key is added before the status rows are inserted. The insert takes its
            // ReportCollectionID values straight from ReportCollections, so every inserted row
            // already satisfies it.
            AddForeignKey("dbo.ReportItemStatus", "ReportCollectionID", "dbo.ReportCollections", "ReportCollectionID");
            // Vorhandene Punkte bekommen den offenen Standardstatus ihrer Sammlung (wie ReportItemStatus.GetOrCreateDefaultOpenStatus);
            // mit ItemStatusID 0 verletzten sie den Fremdschlüssel auf die noch leere Statustabelle
            Sql(string.Format("INSERT INTO dbo.ReportItemStatus (StatusType, ItemStatusName, FontName, FontSize, FontItalic, FontUnderline, FontBold, IsDefaultType, Alignment, FontForeColorArgb, FontBackColorArgb, ReportCollectionID, LastModifiedDate, CreationDate, IsDeleted) " +
                "SELECT 7, '{0}', 'Calibri', 12, 0, 0, 0, 1, 1, -16777216, 16777215, ReportCollectionID, GETDATE(), GETDATE(), 0 FROM dbo.ReportCollections " +
                "WHERE ReportCollectionID IN (SELECT Reports.ReportCollectionID FROM dbo.ReportItems JOIN dbo.Reports ON Reports.ReportID = ReportItems.ReportID)",
                (Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("StatusOpen") + "_" + Gartetix.GartetixX.Localization.ProLocalization.resMan.GetString("Default")).Replace("'", "''")));
            // The INSERT above selects at most once per ReportCollections row, filtered by IN, so
            // it creates one status row per collection that has items through its reports. Because
            // the table is new, that row is the only one for its collection. This UPDATE then
            // gives each item still at 0 the lowest ItemStatusID of its report's collection. For
            // example, collection 3 owns reports 20 and 21; status 1 is inserted for it, and every
            // item of both reports becomes 1. The status name comes from the resource lookups in
            // the current UI culture, with quotes doubled.
            Sql("UPDATE dbo.ReportItems SET ItemStatusID = (SELECT MIN(ReportItemStatus.ItemStatusID) FROM dbo.ReportItemStatus JOIN dbo.Reports ON Reports.ReportCollectionID = ReportItemStatus.ReportCollectionID WHERE Reports.ReportID = ReportItems.ReportID) WHERE ItemStatusID = 0");
            // Added only now. With every item moved off 0, SQL Server's check of the existing rows
            // finds a matching ReportItemStatus row for each item.
            AddForeignKey("dbo.ReportItems", "ItemStatusID", "dbo.ReportItemStatus", "ItemStatusID");
            AddForeignKey("dbo.FolderLocks", "LockID", "dbo.Folders", "FolderID");
            // UserID is non-nullable, so every folder lock row references an existing user, and
            // likewise on the other two lock tables.
            AddForeignKey("dbo.FolderLocks", "UserID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionHeaderFooterImages", "BinaryImageID", "dbo.BinaryImages", "BinaryImageID");
            AddForeignKey("dbo.ReportCollectionHeaderFooterImages", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionHeaderFooterImages", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionHeaderFooterImages", "LastModifiedByID", "dbo.Users", "UserID");
            // ReportCollectionID is non-nullable here, so each collection image belongs to exactly
            // one existing collection.
            AddForeignKey("dbo.ReportCollectionHeaderFooterImages", "ReportCollectionID", "dbo.ReportCollections", "ReportCollectionID");
            // Shared key: the lock row's ID must equal an existing ReportCollectionID, which
            // allows at most one lock per collection.
            AddForeignKey("dbo.ReportCollectionLocks", "LockID", "dbo.ReportCollections", "ReportCollectionID");
            AddForeignKey("dbo.ReportCollectionLocks", "UserID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionSettings", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionSettings", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionSettings", "LastModifiedByID", "dbo.Users", "UserID");
            // This is a shared primary key with ReportCollections. The settings row's ID must
            // equal an existing ReportCollectionID, and since it is not an identity column, it has
            // to be supplied on insert. Up() inserts no settings rows, so existing collections
            // start without one.
            AddForeignKey("dbo.ReportCollectionSettings", "ReportCollectionSettingID", "dbo.ReportCollections", "ReportCollectionID");
            // Projects and CompanyProjectDatas now reference each other. Three nullable Projects
            // columns point at CompanyProjectDatas, and Project_ProjectID points back. The
            // Projects side is nullable, so existing projects pass with NULL.
            AddForeignKey("dbo.Projects", "ClientID", "dbo.CompanyProjectDatas", "CompanyProjectDataID");
            AddForeignKey("dbo.Projects", "ProjectAddressID", "dbo.CompanyProjectDatas", "CompanyProjectDataID");
            AddForeignKey("dbo.Projects", "ProjectAuthorID", "dbo.CompanyProjectDatas", "CompanyProjectDataID");
            AddForeignKey("dbo.ProjectHeaderFooterImages", "BinaryImageID", "dbo.BinaryImages", "BinaryImageID");
            AddForeignKey("dbo.ProjectHeaderFooterImages", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ProjectHeaderFooterImages", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ProjectHeaderFooterImages", "LastModifiedByID", "dbo.Users", "UserID");
            // ProjectID is non-nullable, so each project image belongs to exactly one existing
            // project.
            AddForeignKey("dbo.ProjectHeaderFooterImages", "ProjectID", "dbo.Projects", "ProjectID");
            // Shared key, as for folders: at most one lock row per project, with its ID equal to
            // the project's ID.
            AddForeignKey("dbo.ProjectLocks", "LockID", "dbo.Projects", "ProjectID");
            AddForeignKey("dbo.ProjectLocks", "UserID", "dbo.Users", "UserID");
            // Comes after the ProjectID copy. The existing rows are checked when the key is added,
            // so it fails if any CompanyProjectDatas row holds a ProjectID with no matching
            // project.
            AddForeignKey("dbo.CompanyProjectDatas", "Project_ProjectID", "dbo.Projects", "ProjectID");

            // Spalten der FontStyle-Zeit, die Down() wieder anlegt
            DropColumn("dbo.Projects", "ProjectCategory");
            // This drop and the ones after it wait until the end because the related foreign keys
            // and indexes had to go first; SQL Server refuses to drop a column that a constraint
            // or index still references. InviteTextFontStyleID lost both at the start.
            DropColumn("dbo.Reports", "InviteTextFontStyleID");
            DropColumn("dbo.ReportCollections", "RescheduledMarkerFontStyleID");
            // ItemHeaderFontStyleID and the two neighbouring style columns on ReportCollections
            // can go now that their keys and indexes are gone.
            DropColumn("dbo.ReportCollections", "ItemHeaderFontStyleID");
            DropColumn("dbo.ReportCollections", "ItemFontStyleID");
            // After Up(), the only status information left on ReportItems is ItemStatusID. The
            // update above set it to the collection's default row, whatever StatusType held.
            DropColumn("dbo.ReportItems", "StatusType");
            // The last style reference on ReportItems. Its key and index were removed at the
            // start.
            DropColumn("dbo.ReportItems", "StatusTextFontStyleID");
            DropColumn("dbo.ReportItems", "ReportItemResumee");
            DropColumn("dbo.ReportItems", "ReportItemResumeeRTF");
            // InvolvedEntities keeps only the three Print* booleans added above as its print
            // options.
            DropColumn("dbo.InvolvedEntities", "PrintSelection");

            // The last step. The five incoming foreign keys and their columns are gone, and the
            // table's own outgoing keys were removed at the start, so SQL Server accepts the drop.
            // removedAnnotations names the DynamicFilters annotation on IsDeleted, so the drop
            // operation records that this annotation leaves together with the table.
            DropTable("dbo.FontStyles",
                removedAnnotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_FontStyle_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
