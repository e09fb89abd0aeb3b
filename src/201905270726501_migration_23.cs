/*
 * Adds one nullable string column to dbo.ReportItems and three required columns to
 * dbo.ReportCollectionSettings; Down removes the same four columns in the reverse order.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_23 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.ReportItems", "HistoricItemIdsToNotPrintImagesAsString", c => c.String());
            // The default value fills rows that already exist, so this non-nullable column can be
            // added to a table that already holds data.
            AddColumn("dbo.ReportCollectionSettings", "PageBreakAfterTOC", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.ReportCollectionSettings", "UseOptionalPDFPrinting", c => c.Boolean(nullable: false, defaultValue: false));
            // Existing rows get 3.
            AddColumn("dbo.ReportCollectionSettings", "HyphenationFactor", c => c.Int(nullable: false, defaultValue: 3));
        }
        
        public override void Down()
        {
            DropColumn("dbo.ReportCollectionSettings", "HyphenationFactor");
            DropColumn("dbo.ReportCollectionSettings", "UseOptionalPDFPrinting");
            DropColumn("dbo.ReportCollectionSettings", "PageBreakAfterTOC");
            DropColumn("dbo.ReportItems", "HistoricItemIdsToNotPrintImagesAsString");
        }
    }
}
