/*
 * Rolls the database schema back one step. It recreates the ReportInvitations and
 * ReportInvitationTextblocks tables. It removes the agenda, template, finalized-report and
 * reporting-setting tables along with the columns added to tables that stay, then restores indexes
 * and foreign keys for the two recreated tables. Entity Framework 6 calls Down when the database
 * is migrated to a target below this migration and runs the queued operations in the order they
 * are listed here. Rows in the dropped tables and columns are discarded, and the two recreated
 * tables start out empty.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class migration_21 : System.Data.Entity.Migrations.DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Every call below only queues an operation, and the SQL runs strictly in call order. Each
        /// step depends on the steps before it. Foreign keys are removed before the indexes,
        /// columns and tables they touch, and tables and indexes exist before any foreign key is
        /// added. Moving a call above the step it depends on makes the generated script fail
        /// partway.
        /// </summary>
        public override void Down()
        {
            // Recreates the text-block table with a database-generated identity key, so inserts
            // leave ReportInvitationTextblockID out. The audit user columns are nullable, so a row
            // needs no recorded user. The annotation attaches the EntityFramework.DynamicFilters
            // definition keyed to IsDeleted to this table. The link to ReportInvitations is added
            // at the end of the method, which is why this child table can be created before its
            // parent.
            CreateTable(
                "dbo.ReportInvitationTextblocks",
                c => new
                    {
                        ReportInvitationTextblockID = c.Int(nullable: false, identity: true),
                        ItemOrder = c.Int(nullable: false),
                        TextBlockTemplateID = c.Int(nullable: false),
                        ReportInvitationID = c.Int(nullable: false),
                        TextBlockType = c.Int(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsArchived = c.Boolean(nullable: false),
                        IsReadOnly = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitationTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportInvitationTextblockID);
            
            // ReportCollectionID is the only nullable reference here, so an invitation may exist
            // without a report collection, while ReportID and EmployeeProjectDataID are required.
            // Non-nullable columns such as State and InvitationType have no default value. That
            // causes no trouble because the table is new and empty, but every later insert must
            // supply them.
            CreateTable(
                "dbo.ReportInvitations",
                c => new
                    {
                        ReportInvitationID = c.Int(nullable: false, identity: true),
                        ReportCollectionID = c.Int(),
                        ReportID = c.Int(nullable: false),
                        EmployeeProjectDataID = c.Int(nullable: false),
                        InvitationDate = c.DateTime(),
                        SentDate = c.DateTime(),
                        Subject = c.String(),
                        InvitationType = c.Int(nullable: false),
                        MailText = c.String(),
                        Location = c.String(),
                        State = c.Int(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsArchived = c.Boolean(nullable: false),
                        IsReadOnly = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportInvitationID);
            
            // Foreign keys come first. SQL Server refuses to drop a table that is still referenced
            // by another table's constraint, and refuses to drop a column that a constraint still
            // uses. The order among these calls does not matter, as long as all of them run before
            // the index, column and table drops below.
            DropForeignKey("dbo.AgendaProjectDatas", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.AgendaProjectDatas", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.AgendaProjectDatas", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.AgendaProjectDatas", "CreatedByID", "dbo.Users");
            // ReportCollections itself stays, and only Agenda's link to it is removed so Agenda
            // can be dropped later.
            DropForeignKey("dbo.Agenda", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.Agenda", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Agenda", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Agenda", "CreatedByID", "dbo.Users");
            // AgendaTextBlocks points at Agenda, so this constraint has to go before either table
            // is dropped.
            DropForeignKey("dbo.AgendaTextBlocks", "AgendaID", "dbo.Agenda");
            DropForeignKey("dbo.AgendaTextBlocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.AgendaTextBlocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.AgendaTextBlocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.AgendaTextBlocks", "CreatedByID", "dbo.Users");
            // Users and Projects remain. Removing these links is needed only because
            // ReportingSettings itself is dropped below.
            DropForeignKey("dbo.ReportingSettings", "UserID", "dbo.Users");
            DropForeignKey("dbo.ReportingSettings", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.ReportingSettings", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportingSettings", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportingSettings", "CreatedByID", "dbo.Users");
            // FinalizedReports depends on Reports, which stays. Only the dependent side is
            // dropped.
            DropForeignKey("dbo.FinalizedReports", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.FinalizedReports", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.FinalizedReports", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.FinalizedReports", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Agenda", "ReportID", "dbo.Reports");
            // TemplateReportItemChains is referenced from three tables: TemplateReportItems,
            // TemplateInvolveds and ReportCollectionSettings. All three links are removed here so
            // the chain table can be dropped.
            DropForeignKey("dbo.TemplateReportItems", "TemplateReportItemChainID", "dbo.TemplateReportItemChains");
            DropForeignKey("dbo.TemplateReportItems", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportItems", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportItems", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateInvolveds", "TemplateReportItemChainID", "dbo.TemplateReportItemChains");
            DropForeignKey("dbo.TemplateInvolveds", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateInvolveds", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateInvolveds", "CreatedByID", "dbo.Users");
            // ReportCollectionSettings stays, but its TemplateReportItemChainsID column is dropped
            // further down. That drop fails while this constraint still exists.
            DropForeignKey("dbo.ReportCollectionSettings", "TemplateReportItemChainsID", "dbo.TemplateReportItemChains");
            DropForeignKey("dbo.TemplateReportItemChains", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportItemChains", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportItemChains", "CreatedByID", "dbo.Users");
            // TemplateControlDependencies and ReportCollectionSettings both reference
            // TemplateReportCoreDatas, so both links go before that table is dropped.
            DropForeignKey("dbo.TemplateControlDependencies", "TemplateReportCoreDataID", "dbo.TemplateReportCoreDatas");
            DropForeignKey("dbo.TemplateControlDependencies", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateControlDependencies", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateControlDependencies", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionSettings", "TemplateReportCoreDataID", "dbo.TemplateReportCoreDatas");
            DropForeignKey("dbo.TemplateReportCoreDatas", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportCoreDatas", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateReportCoreDatas", "CreatedByID", "dbo.Users");
            // Same pattern for TemplateParticipants and TemplateChapters. The settings link goes
            // first, so both the settings column and the template table can be dropped afterwards.
            DropForeignKey("dbo.ReportCollectionSettings", "TemplateParticipantsID", "dbo.TemplateParticipants");
            DropForeignKey("dbo.TemplateParticipants", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateParticipants", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateParticipants", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionSettings", "TemplateChapterID", "dbo.TemplateChapters");
            DropForeignKey("dbo.TemplateChapters", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateChapters", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TemplateChapters", "CreatedByID", "dbo.Users");
            // The default agenda text blocks reference ReportCollections and TextBlockTemplates,
            // which both remain, so only this dependent table's constraints are removed.
            DropForeignKey("dbo.ReportCollectionDefaultAgendaTextblocks", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionDefaultAgendaTextblocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportCollectionDefaultAgendaTextblocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultAgendaTextblocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultAgendaTextblocks", "CreatedByID", "dbo.Users");
            // After this drop, no constraint references Agenda any more, so its DropTable below
            // can succeed.
            DropForeignKey("dbo.AgendaProjectDatas", "AgendaID", "dbo.Agenda");
            // DropIndex identifies each index by its column list, and Entity Framework builds the
            // default index name from it. For example, new[] { "UserID" } on ReportingSettings
            // resolves to IX_UserID.
            DropIndex("dbo.ReportingSettings", new[] { "IsDeleted" });
            DropIndex("dbo.ReportingSettings", new[] { "DeletedByID" });
            DropIndex("dbo.ReportingSettings", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportingSettings", new[] { "CreatedByID" });
            DropIndex("dbo.ReportingSettings", new[] { "UserID" });
            DropIndex("dbo.ReportingSettings", new[] { "ProjectID" });
            DropIndex("dbo.FinalizedReports", new[] { "IsDeleted" });
            DropIndex("dbo.FinalizedReports", new[] { "DeletedByID" });
            DropIndex("dbo.FinalizedReports", new[] { "LastModifiedByID" });
            DropIndex("dbo.FinalizedReports", new[] { "CreatedByID" });
            DropIndex("dbo.FinalizedReports", new[] { "ReportID" });
            DropIndex("dbo.TemplateReportItems", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateReportItems", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateReportItems", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateReportItems", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateReportItems", new[] { "TemplateReportItemChainID" });
            DropIndex("dbo.TemplateInvolveds", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateInvolveds", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateInvolveds", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateInvolveds", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateInvolveds", new[] { "TemplateReportItemChainID" });
            DropIndex("dbo.TemplateReportItemChains", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateReportItemChains", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateReportItemChains", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateReportItemChains", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateControlDependencies", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateControlDependencies", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateControlDependencies", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateControlDependencies", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateControlDependencies", new[] { "TemplateReportCoreDataID" });
            DropIndex("dbo.TemplateReportCoreDatas", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateReportCoreDatas", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateReportCoreDatas", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateReportCoreDatas", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateParticipants", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateParticipants", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateParticipants", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateParticipants", new[] { "CreatedByID" });
            DropIndex("dbo.TemplateChapters", new[] { "IsDeleted" });
            DropIndex("dbo.TemplateChapters", new[] { "DeletedByID" });
            DropIndex("dbo.TemplateChapters", new[] { "LastModifiedByID" });
            DropIndex("dbo.TemplateChapters", new[] { "CreatedByID" });
            // ReportCollectionSettings keeps existing. These four indexes are dropped only because
            // their columns are removed below, and SQL Server will not drop a column that an index
            // covers.
            DropIndex("dbo.ReportCollectionSettings", new[] { "TemplateChapterID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "TemplateReportItemChainsID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "TemplateParticipantsID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "TemplateReportCoreDataID" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollectionDefaultAgendaTextblocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "IsDeleted" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "DeletedByID" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "CreatedByID" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "AgendaID" });
            DropIndex("dbo.AgendaTextBlocks", new[] { "TextBlockTemplateID" });
            // The Agenda indexes cover its two report references plus the shared audit and
            // IsDeleted columns that every table in this migration carries.
            DropIndex("dbo.Agenda", new[] { "IsDeleted" });
            DropIndex("dbo.Agenda", new[] { "DeletedByID" });
            DropIndex("dbo.Agenda", new[] { "LastModifiedByID" });
            DropIndex("dbo.Agenda", new[] { "CreatedByID" });
            DropIndex("dbo.Agenda", new[] { "ReportCollectionID" });
            DropIndex("dbo.Agenda", new[] { "ReportID" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "IsDeleted" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "DeletedByID" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "LastModifiedByID" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "CreatedByID" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.AgendaProjectDatas", new[] { "AgendaID" });
            // Column drops affect tables that remain in the schema. Any values stored in these
            // columns are lost and are not restored by a later Up.
            DropColumn("dbo.Reports", "ChaptersIdsToNotBePrintedAsString");
            // Twenty consecutive drops remove ReportCollectionSettings columns, from
            // UseGartetixXPrinting down to PrintTitleForProjectShort.
            DropColumn("dbo.ReportCollectionSettings", "UseGartetixXPrinting");
            // These four template ID columns can only be dropped because their foreign keys and
            // indexes were removed above. Reordering them ahead of those calls makes the script
            // fail.
            DropColumn("dbo.ReportCollectionSettings", "TemplateChapterID");
            DropColumn("dbo.ReportCollectionSettings", "TemplateReportItemChainsID");
            DropColumn("dbo.ReportCollectionSettings", "TemplateParticipantsID");
            DropColumn("dbo.ReportCollectionSettings", "TemplateReportCoreDataID");
            DropColumn("dbo.ReportCollectionSettings", "AgendaDefaultSuggestionList_CreateWithInvolved");
            DropColumn("dbo.ReportCollectionSettings", "AgendaDefaultSuggestionList_CreateWithReportItems");
            DropColumn("dbo.ReportCollectionSettings", "AgendaDefaultSuggestionList_CreateWithChapters");
            DropColumn("dbo.ReportCollectionSettings", "AgendaDefaultHeadline");
            DropColumn("dbo.ReportCollectionSettings", "PrintToCForReportItemDocuments");
            DropColumn("dbo.ReportCollectionSettings", "PrintToCForReportItemImages");
            DropColumn("dbo.ReportCollectionSettings", "PrintReportItemImageCodes");
            DropColumn("dbo.ReportCollectionSettings", "NumberOfDigitsForSubReportItemCode");
            DropColumn("dbo.ReportCollectionSettings", "PageBreakAfterProjectImage");
            DropColumn("dbo.ReportCollectionSettings", "DefaultReportItemClosedDateTime");
            DropColumn("dbo.ReportCollectionSettings", "DefaultReportDateTime");
            DropColumn("dbo.ReportCollectionSettings", "ChapterLinePrintSetting");
            DropColumn("dbo.ReportCollectionSettings", "PrintTitleForAttachements");
            DropColumn("dbo.ReportCollectionSettings", "PrintTitleForProjectLong");
            DropColumn("dbo.ReportCollectionSettings", "PrintTitleForProjectShort");
            // The remaining single-column drops touch three other kept tables:
            // ReportCollectionDefaultMailTextblocks, ReportCollections and ReportItems.
            DropColumn("dbo.ReportCollectionDefaultMailTextblocks", "EmailTextBlockType");
            DropColumn("dbo.ReportCollections", "DefaultAgendaEMailSubject");
            DropColumn("dbo.ReportItems", "EstimatedFoldPanelHeight");
            // removedAnnotations names the DynamicFilters annotation the table carried, so that
            // the table annotation is removed along with the table. The same pattern repeats for
            // every DropTable below.
            DropTable("dbo.ReportingSettings",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportingSetting_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.FinalizedReports",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_FinalizedReport_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // TemplateReportItems and TemplateInvolveds are dropped before the chain table they
            // referenced. Their constraints are already gone, so this order is not strictly
            // required.
            DropTable("dbo.TemplateReportItems",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateReportItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.TemplateInvolveds",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateInvolved_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Nothing references TemplateReportItemChains by this point, because the three
            // incoming foreign keys were dropped first.
            DropTable("dbo.TemplateReportItemChains",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateReportItemChain_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.TemplateControlDependencies",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateControlDependency_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // TemplateReportCoreDatas goes after TemplateControlDependencies, and both of its
            // incoming links were removed earlier.
            DropTable("dbo.TemplateReportCoreDatas",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateReportCoreData_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.TemplateParticipants",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateParticipant_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // TemplateChapters and TemplateParticipants lost their ReportCollectionSettings links
            // earlier, so dropping them leaves no dangling reference.
            DropTable("dbo.TemplateChapters",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TemplateChapter_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollectionDefaultAgendaTextblocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionDefaultAgendaTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // AgendaTextBlocks goes before Agenda. Because every foreign key to Agenda is already
            // removed, AgendaProjectDatas can still follow Agenda without error.
            DropTable("dbo.AgendaTextBlocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AgendaTextBlock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Agenda",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Agenda_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.AgendaProjectDatas",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AgendaProjectData_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Indexes for the recreated tables are built only now, after both CreateTable calls at
            // the top have run. CreateIndex without options produces a non-unique index named IX_
            // followed by the column, for example IX_ReportInvitationID.
            CreateIndex("dbo.ReportInvitationTextblocks", "IsDeleted");
            CreateIndex("dbo.ReportInvitationTextblocks", "DeletedByID");
            CreateIndex("dbo.ReportInvitationTextblocks", "LastModifiedByID");
            CreateIndex("dbo.ReportInvitationTextblocks", "CreatedByID");
            CreateIndex("dbo.ReportInvitationTextblocks", "ReportInvitationID");
            CreateIndex("dbo.ReportInvitationTextblocks", "TextBlockTemplateID");
            // ReportInvitations gets one index per reference column plus IsDeleted. That matches
            // the set created for the text-block table above, with three reference columns instead
            // of two.
            CreateIndex("dbo.ReportInvitations", "IsDeleted");
            CreateIndex("dbo.ReportInvitations", "DeletedByID");
            CreateIndex("dbo.ReportInvitations", "LastModifiedByID");
            CreateIndex("dbo.ReportInvitations", "CreatedByID");
            CreateIndex("dbo.ReportInvitations", "EmployeeProjectDataID");
            CreateIndex("dbo.ReportInvitations", "ReportCollectionID");
            CreateIndex("dbo.ReportInvitations", "ReportID");
            // Foreign keys are added last because both sides of each link must already exist.
            // cascadeDelete is left at its false default, so deleting a referenced row is refused
            // while an invitation still points at it.
            AddForeignKey("dbo.ReportInvitations", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas", "EmployeeProjectDataID");
            // ReportCollectionID is nullable, so invitations with a null collection pass this
            // constraint unchecked.
            AddForeignKey("dbo.ReportInvitations", "ReportCollectionID", "dbo.ReportCollections", "ReportCollectionID");
            // Both tables were created at the start of the method, so this parent-child link
            // between them can finally be added.
            AddForeignKey("dbo.ReportInvitationTextblocks", "ReportInvitationID", "dbo.ReportInvitations", "ReportInvitationID");
            AddForeignKey("dbo.ReportInvitationTextblocks", "TextBlockTemplateID", "dbo.TextBlockTemplates", "TextBlockTemplateID");
            // The audit columns reference Users.UserID rather than a column named like themselves.
            // Because the columns are nullable, rows without a recorded user are accepted.
            AddForeignKey("dbo.ReportInvitationTextblocks", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportInvitationTextblocks", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportInvitationTextblocks", "CreatedByID", "dbo.Users", "UserID");
            // ReportID is required on ReportInvitations, so every invitation row must point at an
            // existing report once this constraint is in place.
            AddForeignKey("dbo.ReportInvitations", "ReportID", "dbo.Reports", "ReportID");
            AddForeignKey("dbo.ReportInvitations", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportInvitations", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportInvitations", "CreatedByID", "dbo.Users", "UserID");
        }
    }
}
