/*
 * Adds seven required Boolean columns to dbo.ReportCollectionSettings, and Down drops the same
 * seven in reverse order.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_24 : DbMigration
    {
        public override void Up()
        {
            // Unlike the columns in migration_23, these give no defaultValue, so existing rows
            // depend on whatever default the provider's SQL generator adds for a non-nullable
            // column.
            AddColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Canceled", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Deferred", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Resubmission", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToCompleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToComment", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToFreeText", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToItemVersion", c => c.Boolean(nullable: false));
        }
        
        /// <summary>
        /// Dropping a column discards its stored flags, so running Down and then Up leaves every
        /// row with the add-time default, not its earlier setting.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToItemVersion");
            DropColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToFreeText");
            DropColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToComment");
            DropColumn("dbo.ReportCollectionSettings", "ApplyNewStyleToCompleted");
            DropColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Resubmission");
            DropColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Deferred");
            DropColumn("dbo.ReportCollectionSettings", "PrintItemStatusLabel_Canceled");
        }
    }
}
