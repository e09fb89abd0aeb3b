/*
 * Entity Framework schema migration. Up gives ReportCollections two optional links to
 * TextBlockTemplates, replaces the IsLocked flag on the three lock tables with a required Guid
 * column, and adds two required columns to ReportCollectionSettings. Down undoes each of these
 * steps.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_13 : DbMigration
    {
        public override void Up()
        {
            // Both columns are nullable ints, so existing rows remain valid with no template
            // assigned.
            AddColumn("dbo.ReportCollections", "ReportItemTextblockForRootID", c => c.Int());
            AddColumn("dbo.ReportCollections", "ReportItemTextblockForItemsThatAreNotRootID", c => c.Int());
            // The Guid columns are non-nullable, so each existing lock row must receive a value
            // when they are added.
            AddColumn("dbo.FolderLocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ShowReportItemEditorWidthByTemplateSetting", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "LayoutForFooterPageCount", c => c.Int(nullable: false));
            AddColumn("dbo.ProjectLocks", "Guid", c => c.Guid(nullable: false));
            // Each index is created before the foreign key on the same column.
            CreateIndex("dbo.ReportCollections", "ReportItemTextblockForRootID");
            CreateIndex("dbo.ReportCollections", "ReportItemTextblockForItemsThatAreNotRootID");
            AddForeignKey("dbo.ReportCollections", "ReportItemTextblockForItemsThatAreNotRootID", "dbo.TextBlockTemplates", "TextBlockTemplateID");
            AddForeignKey("dbo.ReportCollections", "ReportItemTextblockForRootID", "dbo.TextBlockTemplates", "TextBlockTemplateID");
            // The IsLocked columns are dropped only after the new Guid columns exist, and their
            // values are lost.
            DropColumn("dbo.FolderLocks", "IsLocked");
            DropColumn("dbo.ReportCollectionLocks", "IsLocked");
            DropColumn("dbo.ProjectLocks", "IsLocked");
        }
        
        public override void Down()
        {
            // Down re-adds IsLocked, but it cannot restore the values discarded by Up.
            AddColumn("dbo.ProjectLocks", "IsLocked", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "IsLocked", c => c.Boolean(nullable: false));
            AddColumn("dbo.FolderLocks", "IsLocked", c => c.Boolean(nullable: false));
            // Constraints go first, then indexes, then columns, because a column cannot be dropped
            // while a key or index still refers to it.
            DropForeignKey("dbo.ReportCollections", "ReportItemTextblockForRootID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportCollections", "ReportItemTextblockForItemsThatAreNotRootID", "dbo.TextBlockTemplates");
            DropIndex("dbo.ReportCollections", new[] { "ReportItemTextblockForItemsThatAreNotRootID" });
            DropIndex("dbo.ReportCollections", new[] { "ReportItemTextblockForRootID" });
            DropColumn("dbo.ProjectLocks", "Guid");
            DropColumn("dbo.ReportCollectionSettings", "LayoutForFooterPageCount");
            DropColumn("dbo.ReportCollectionSettings", "ShowReportItemEditorWidthByTemplateSetting");
            DropColumn("dbo.ReportCollectionLocks", "Guid");
            DropColumn("dbo.FolderLocks", "Guid");
            DropColumn("dbo.ReportCollections", "ReportItemTextblockForItemsThatAreNotRootID");
            DropColumn("dbo.ReportCollections", "ReportItemTextblockForRootID");
        }
    }
}
