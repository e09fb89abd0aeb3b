/*
 * Defines one Entity Framework 6 schema migration: Up creates a ReportCollectionDefaultTextblocks
 * link table tied to report collections, text block templates and users, adds a TableUpgrades
 * table, adds four columns to ReportCollections and adds an indexed flag to ReportItemStatus. Down
 * undoes each of these steps. The migrations framework calls Up or Down and takes the Id and model
 * snapshot from the partial metadata class.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;

    public partial class migration_11 : DbMigration
    {
        public override void Up()
        {
            // Three foreign keys point at dbo.Users for the audit columns. Only CreatedByID is
            // non-nullable, so LastModifiedByID and DeletedByID may stay null until a row is
            // modified or deleted. Every foreign key column also gets its own index.
            CreateTable(
                "dbo.ReportCollectionDefaultTextblocks",
                c => new
                    {
                        ReportCollectionDefaultTextblockID = c.Int(nullable: false, identity: true),
                        TextBlockTemplateID = c.Int(nullable: false),
                        ReportCollectionID = c.Int(nullable: false),
                        SortOrder = c.Int(nullable: false),
                        CreatedByID = c.Int(nullable: false),
                        CreatedOnDate = c.DateTime(nullable: false),
                        LastModifiedOnDate = c.DateTime(nullable: false),
                        DeletedOnDate = c.DateTime(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        TableUpgradeID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsModified = c.Boolean(nullable: false),
                        IsRecordLocked = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionDefaultTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportCollectionDefaultTextblockID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.TextBlockTemplates", t => t.TextBlockTemplateID)
                .ForeignKey("dbo.ReportCollections", t => t.ReportCollectionID)
                .Index(t => t.TextBlockTemplateID)
                .Index(t => t.ReportCollectionID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // TableUpgrades has no foreign keys. The TableUpgradeID column in
            // ReportCollectionDefaultTextblocks is a plain nullable int with no constraint to this
            // table.
            CreateTable(
                "dbo.TableUpgrades",
                c => new
                    {
                        TableUpgradeID = c.Int(nullable: false, identity: true),
                        TableName = c.String(maxLength: 4000),
                        ColumnCount = c.Int(),
                    })
                .PrimaryKey(t => t.TableUpgradeID);
            
            // Three of the four new ReportCollections columns are non-nullable and given no
            // defaultValue here. DefaultDocumentNumber is the only nullable one.
            AddColumn("dbo.ReportCollections", "DefaultFollowUpMeetingPrintPosition", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollections", "DefaultFollowUpMeetingAsTextBlock", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollections", "DefaultDocumentNumber", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollections", "LinkLastReportToDefault", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportItemStatus", "StatusIsDisabled", c => c.Boolean(nullable: false));
            // The index is created after AddColumn because it needs the column to exist. Down
            // drops it before dropping the column.
            CreateIndex("dbo.ReportItemStatus", "StatusIsDisabled");
        }
        
        public override void Down()
        {
            // Foreign keys are dropped first, because the indexes and tables they depend on cannot
            // be removed while the constraints remain.
            DropForeignKey("dbo.ReportCollectionDefaultTextblocks", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionDefaultTextblocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportCollectionDefaultTextblocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultTextblocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultTextblocks", "CreatedByID", "dbo.Users");
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollectionDefaultTextblocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.ReportItemStatus", new[] { "StatusIsDisabled" });
            DropColumn("dbo.ReportItemStatus", "StatusIsDisabled");
            DropColumn("dbo.ReportCollections", "LinkLastReportToDefault");
            DropColumn("dbo.ReportCollections", "DefaultDocumentNumber");
            DropColumn("dbo.ReportCollections", "DefaultFollowUpMeetingAsTextBlock");
            DropColumn("dbo.ReportCollections", "DefaultFollowUpMeetingPrintPosition");
            // TableUpgrades can be dropped in any order relative to the other table, since no
            // constraint references it.
            DropTable("dbo.TableUpgrades");
            DropTable("dbo.ReportCollectionDefaultTextblocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionDefaultTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
