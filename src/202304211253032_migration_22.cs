/*
 * Reverses a schema change using Entity Framework 6 code-first migrations. Down removes the audit
 * and soft-delete columns from the three EmailDiagnostic tables, plus the AgendaID link on
 * EmailDiagnostics. It also drops a set of columns from ReportCollectionSettings and ReportItems.
 * The work runs in dependency order: foreign keys first, then the indexes on the affected columns,
 * then the columns, then the table annotations, and last a rebuilt index on ReportID. EF records
 * each call as an operation and turns the operations into SQL in the order they were called.
 */
namespace Gartetix.GartetixX.Data {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public sealed partial class migration_22 : DbMigration
    {
        /// <summary>
        /// Runs when the database is migrated back to a target before this migration. Nothing here
        /// copies data, so whatever the dropped columns hold is discarded along with them.
        /// </summary>
        public override void Down()
        {
            // Foreign keys must go first, because SQL Server will not drop an indexed or
            // referenced column while a constraint still points at it. EF derives each constraint
            // name from the three arguments, for example
            // FK_dbo.EmailDiagnostics_dbo.Agenda_AgendaID, so the database name must follow that
            // convention.
            DropForeignKey("dbo.EmailDiagnostics", "AgendaID", "dbo.Agenda");
            // The remaining keys tie each table's CreatedByID, LastModifiedByID and DeletedByID to
            // dbo.Users. Their order among themselves does not matter, only that all of them
            // precede the index and column drops.
            DropForeignKey("dbo.EmailDiagnosticRecipients", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnostics", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnosticDocumentAttachments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnosticDocumentAttachments", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnostics", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnostics", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnosticRecipients", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmailDiagnosticRecipients", "CreatedByID", "dbo.Users");
            // Indexes are identified by their column list, and EF builds the name as IX_ plus the
            // column names joined by underscores, here IX_IsDeleted. Each one must exist under
            // that name, or the drop fails.
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "IsDeleted" });
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "DeletedByID" });
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "CreatedByID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "IsDeleted" });
            DropIndex("dbo.EmailDiagnostics", new[] { "DeletedByID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "CreatedByID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "AgendaID" });
            // The ReportID index has to go before the AlterColumn below, because SQL Server will
            // not change the nullability of a column an index covers. It is recreated at the end
            // of Down.
            DropIndex("dbo.EmailDiagnostics", new[] { "ReportID" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "IsDeleted" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "DeletedByID" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "CreatedByID" });
            // The positional false is the nullable argument, so ReportID becomes required again.
            // The ALTER fails if any EmailDiagnostics row still holds a null ReportID, which stops
            // the migration at this step.
            AlterColumn("dbo.EmailDiagnostics", "ReportID", c => c.Int(false));
            // Columns here follow a Font_<group>_<property> pattern, and only some properties of
            // each group are dropped. For example, ClosedItem loses BackColorArgb, Underline, Bold
            // and ReportItemFontUsage, while ShortAndCode loses seven properties including
            // FontName and Size.
            DropColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_BackColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_Underline");
            DropColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_Bold");
            DropColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_ReportItemFontUsage");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_BackColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_ForeColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Underline");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Italic");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Bold");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Size");
            DropColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_FontName");
            DropColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_BackColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_Underline");
            DropColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_Bold");
            DropColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_ReportItemFontUsage");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_BackColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_ForeColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Size");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Underline");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Bold");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Italic");
            DropColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_ReportItemFontUsage");
            // Two non-font columns leave ReportCollectionSettings as well.
            DropColumn("dbo.ReportCollectionSettings", "DoNotPrintProjectImage");
            DropColumn("dbo.ReportCollectionSettings", "WhiteSpacePrintingOptionForItems");
            // The names must match the database columns character for character, including the
            // spelling of NotPrintAttachements.
            DropColumn("dbo.ReportItems", "NotPrintAttachements");
            DropColumn("dbo.ReportItems", "NotPrintImages");
            // The same nine audit and soft-delete columns leave each of the three EmailDiagnostic
            // tables. The three ...ByID columns and IsDeleted already lost their keys and indexes
            // above, so SQL Server permits these drops.
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "ChangedInLaptopMode");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "CreatedInLaptopMode");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "IsDeleted");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "DeletedByID");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedByID");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "CreatedByID");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "DeletionDate");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "CreationDate");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedDate");
            DropColumn("dbo.EmailDiagnostics", "ChangedInLaptopMode");
            DropColumn("dbo.EmailDiagnostics", "CreatedInLaptopMode");
            DropColumn("dbo.EmailDiagnostics", "IsDeleted");
            DropColumn("dbo.EmailDiagnostics", "DeletedByID");
            DropColumn("dbo.EmailDiagnostics", "LastModifiedByID");
            DropColumn("dbo.EmailDiagnostics", "CreatedByID");
            DropColumn("dbo.EmailDiagnostics", "DeletionDate");
            DropColumn("dbo.EmailDiagnostics", "CreationDate");
            DropColumn("dbo.EmailDiagnostics", "LastModifiedDate");
            // DiagnosticTypeID has no key or index removed in this method. AgendaID lost both its
            // foreign key and its index in the first steps.
            DropColumn("dbo.EmailDiagnostics", "DiagnosticTypeID");
            DropColumn("dbo.EmailDiagnostics", "AgendaID");
            DropColumn("dbo.EmailDiagnosticRecipients", "ChangedInLaptopMode");
            DropColumn("dbo.EmailDiagnosticRecipients", "CreatedInLaptopMode");
            DropColumn("dbo.EmailDiagnosticRecipients", "IsDeleted");
            DropColumn("dbo.EmailDiagnosticRecipients", "DeletedByID");
            DropColumn("dbo.EmailDiagnosticRecipients", "LastModifiedByID");
            DropColumn("dbo.EmailDiagnosticRecipients", "CreatedByID");
            DropColumn("dbo.EmailDiagnosticRecipients", "DeletionDate");
            DropColumn("dbo.EmailDiagnosticRecipients", "CreationDate");
            DropColumn("dbo.EmailDiagnosticRecipients", "LastModifiedDate");
            // The annotation change records that the table no longer carries the DynamicFilters
            // IsDeleted filter. oldValue names the filter definition type, and newValue null means
            // no annotation remains afterwards. The lambda restates the table's column model,
            // which EF carries with the operation; it does not add or alter columns itself.
            AlterTableAnnotations(
                "dbo.EmailDiagnosticDocumentAttachments",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        EmailDiagnosticID = c.Int(nullable: false),
                        FileType = c.Int(),
                        Title = c.String(maxLength: 4000),
                        Internal = c.Boolean(nullable: false),
                        DoNotPrint = c.Boolean(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_EmailDiagnosticDocumentAttachment_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            // Same removal for EmailDiagnostics. The annotation key follows the
            // DynamicFilter_<entity>_IsDeleted pattern, matching the IsDeleted column dropped
            // above.
            AlterTableAnnotations(
                "dbo.EmailDiagnostics",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        ReportID = c.Int(nullable: false),
                        UserID = c.Int(),
                        DiagnosticTypeID = c.Int(),
                        AgendaID = c.Int(),
                        EmailSendingDate = c.DateTime(),
                        Text = c.String(maxLength: 4000),
                        Subject = c.String(),
                        Content = c.String(),
                        ContentPlainText = c.String(maxLength: 4000),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_EmailDiagnostic_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            // Same removal for EmailDiagnosticRecipients; only the annotation key and column model
            // differ from the two calls above.
            AlterTableAnnotations(
                "dbo.EmailDiagnosticRecipients",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        EmailDiagnosticID = c.Int(nullable: false),
                        UserID = c.Int(),
                        MailAddress = c.String(maxLength: 4000),
                        Sent = c.Boolean(nullable: false),
                        MessageID = c.String(maxLength: 4000),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_EmailDiagnosticRecipient_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            // Recreates the index dropped before the AlterColumn, now on the non-nullable
            // ReportID. EF names it IX_ReportID again by the same convention used for the drops.
            CreateIndex("dbo.EmailDiagnostics", "ReportID");
        }
    }
}
