/*
 * Runs one Entity Framework migration step: it gives three email diagnostic tables a shared set of
 * audit and soft-delete columns, and adds print and font options to two report tables. Up first
 * drops the ReportID index so that column can be altered. It then records a dynamic-filter
 * annotation on each diagnostic table, adds the columns, makes ReportID nullable, builds indexes
 * and finally adds foreign keys to dbo.Users and dbo.Agenda. The order matters: a column must
 * exist before it is indexed or constrained, and the index must be gone before its column changes.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    public sealed partial class migration_22 : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Applies the schema changes in sequence. Each call depends on the columns and indexes
        /// left by the calls before it, so moving a line can make the generated SQL fail partway.
        /// </summary>
        public override void Up()
        {
            // SQL Server will not alter a column that an index depends on. This index is dropped
            // before the ReportID AlterColumn near the end of Up and is recreated right after it
            // under the same column.
            DropIndex("dbo.EmailDiagnostics", new[] { "ReportID" });
            // The column list describes the table's shape that the annotation is attached to; it
            // creates and changes no columns, which is left to the AddColumn calls below. With
            // oldValue null, the table had no annotation under this key before, and the key names
            // an IsDeleted filter for this entity.
            AlterTableAnnotations(
                "dbo.EmailDiagnosticRecipients",
                c => new
                    {
                        EmailDiagnosticRecipientIDX = c.Int(nullable: false, identity: true),
                        EmailDiagnosticrecipientID = c.Int(nullable: false),
                        EmailDiagnosticID = c.Int(),
                        EmailAddress = c.String(maxLength: 4000),
                        IsSent = c.Boolean(nullable: false),
                        RecipientName = c.String(maxLength: 4000),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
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
                    { "DynamicFilter_EmailDiagnosticRecipient_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
            // Same pattern as the recipients table. ReportID appears here as nullable, which
            // matches the AlterColumn applied later in Up rather than the column's current
            // definition.
            AlterTableAnnotations(
                "dbo.EmailDiagnostics",
                c => new
                    {
                        EmailDiagnosticIDX = c.Int(nullable: false, identity: true),
                        EmailDiagnosticID = c.Int(nullable: false),
                        ReportID = c.Int(),
                        AgendaID = c.Int(),
                        DiagnosticTypeID = c.Int(),
                        SendDate = c.DateTime(),
                        MessageSubject = c.String(maxLength: 4000),
                        MessageContent = c.String(),
                        FileGenerationMessage = c.String(),
                        GeneratedFilePath = c.String(maxLength: 4000),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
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
                    { "DynamicFilter_EmailDiagnostic_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
            // Third and last annotation. Its key follows the same DynamicFilter_<entity>_IsDeleted
            // shape, so a renamed entity would need a matching key.
            AlterTableAnnotations(
                "dbo.EmailDiagnosticDocumentAttachments",
                c => new
                    {
                        EmailDiagnosticDocumentAttachmentIDX = c.Int(nullable: false, identity: true),
                        EmailDiagnosticDocumentAttachmentID = c.Int(nullable: false),
                        EmailDiagnosticID = c.Int(),
                        DocumentPath = c.String(maxLength: 4000),
                        IsGenerated = c.Boolean(nullable: false),
                        IsSent = c.Boolean(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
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
                    { "DynamicFilter_EmailDiagnosticDocumentAttachment_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
            
            // These tables may already hold rows, and the columns are added without a default
            // value. Entity Framework's SQL Server generator supplies the type's default for
            // non-nullable columns so that existing rows get a value. The nullable ones, such as
            // DeletionDate and the three user ID columns, stay NULL.
            AddColumn("dbo.EmailDiagnosticRecipients", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnosticRecipients", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnosticRecipients", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.EmailDiagnosticRecipients", "CreatedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnosticRecipients", "LastModifiedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnosticRecipients", "DeletedByID", c => c.Int());
            // Existing recipient rows receive false here, so every row present before this
            // migration counts as not deleted.
            AddColumn("dbo.EmailDiagnosticRecipients", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnosticRecipients", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnosticRecipients", "ChangedInLaptopMode", c => c.Boolean(nullable: false));
            // Nullable, so existing diagnostic rows hold NULL. That lets the foreign key to
            // dbo.Agenda at the end of Up validate without matching rows.
            AddColumn("dbo.EmailDiagnostics", "AgendaID", c => c.Int());
            AddColumn("dbo.EmailDiagnostics", "DiagnosticTypeID", c => c.Int());
            AddColumn("dbo.EmailDiagnostics", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnostics", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnostics", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.EmailDiagnostics", "CreatedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnostics", "LastModifiedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnostics", "DeletedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnostics", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnostics", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnostics", "ChangedInLaptopMode", c => c.Boolean(nullable: false));
            // Same audit and soft-delete set as the other two diagnostic tables, keeping the three
            // tables column-for-column alike for these fields.
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "CreatedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "DeletedByID", c => c.Int());
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "ChangedInLaptopMode", c => c.Boolean(nullable: false));
            // Both flags are non-nullable booleans, so existing report items start with false for
            // each.
            AddColumn("dbo.ReportItems", "NotPrintImages", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportItems", "NotPrintAttachements", c => c.Boolean(nullable: false));
            // Every non-nullable numeric column added to the settings table starts at zero on
            // existing rows. For example, Font_NewItemContent_Size reads back as 0 and each
            // ColorArgb column as 0 until the application writes other values.
            AddColumn("dbo.ReportCollectionSettings", "WhiteSpacePrintingOptionForItems", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "DoNotPrintProjectImage", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_ReportItemFontUsage", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Italic", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Bold", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Underline", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_Size", c => c.Single(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_ForeColorArgb", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_NewItemContent_BackColorArgb", c => c.Int(nullable: false));
            // The ClosedItem and ItemHistoryContent groups add usage, bold, underline and back
            // color only, unlike the NewItemContent group, which also adds italic, size and fore
            // color.
            AddColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_ReportItemFontUsage", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_Bold", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_Underline", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ClosedItem_BackColorArgb", c => c.Int(nullable: false));
            // The only string in this group. It is nullable with a 4000-character limit, so
            // existing settings rows hold NULL rather than an empty name.
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_FontName", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Size", c => c.Single(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Bold", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Italic", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_Underline", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_ForeColorArgb", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_SubItem_ShortAndCode_BackColorArgb", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_ReportItemFontUsage", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_Bold", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_Underline", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ItemHistoryContent_BackColorArgb", c => c.Int(nullable: false));
            // Runs after the index drop at the top of Up and before the index is rebuilt two lines
            // below. Existing ReportID values are kept; the change allows NULL for rows with no
            // report.
            AlterColumn("dbo.EmailDiagnostics", "ReportID", c => c.Int());
            // Indexes go on each new foreign-key column and on IsDeleted. They must come after the
            // AddColumn calls, since an index cannot reference a column that does not exist yet.
            CreateIndex("dbo.EmailDiagnosticRecipients", "CreatedByID");
            CreateIndex("dbo.EmailDiagnosticRecipients", "LastModifiedByID");
            CreateIndex("dbo.EmailDiagnosticRecipients", "DeletedByID");
            CreateIndex("dbo.EmailDiagnosticRecipients", "IsDeleted");
            // Recreates the index dropped at the start of Up, now over the nullable ReportID
            // column.
            CreateIndex("dbo.EmailDiagnostics", "ReportID");
            CreateIndex("dbo.EmailDiagnostics", "AgendaID");
            CreateIndex("dbo.EmailDiagnostics", "CreatedByID");
            CreateIndex("dbo.EmailDiagnostics", "LastModifiedByID");
            CreateIndex("dbo.EmailDiagnostics", "DeletedByID");
            CreateIndex("dbo.EmailDiagnostics", "IsDeleted");
            CreateIndex("dbo.EmailDiagnosticDocumentAttachments", "CreatedByID");
            CreateIndex("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedByID");
            CreateIndex("dbo.EmailDiagnosticDocumentAttachments", "DeletedByID");
            CreateIndex("dbo.EmailDiagnosticDocumentAttachments", "IsDeleted");
            // Foreign keys are added last, after the columns and their indexes exist. Because
            // every constrained column was just added as nullable, existing rows hold NULL and
            // pass the constraint check against dbo.Users.
            AddForeignKey("dbo.EmailDiagnosticRecipients", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnosticRecipients", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnostics", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnostics", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnosticDocumentAttachments", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnosticDocumentAttachments", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnosticDocumentAttachments", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnostics", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.EmailDiagnosticRecipients", "LastModifiedByID", "dbo.Users", "UserID");
            // AgendaID was added earlier as a nullable column and indexed above, so this
            // constraint to dbo.Agenda closes the sequence without needing any data changes.
            AddForeignKey("dbo.EmailDiagnostics", "AgendaID", "dbo.Agenda", "AgendaID");
        }
    }
}
