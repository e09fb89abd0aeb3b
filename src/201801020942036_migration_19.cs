/*
 * Adds a nullable text column to ReportItems on upgrade and drops it again on downgrade.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_19 : DbMigration
    {
        public override void Up()
        {
            // No column options are given, so the column is nullable and rows already in the table
            // hold null.
            AddColumn("dbo.ReportItems", "HistoricItemIdsToNotBePrintedAsString", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.ReportItems", "HistoricItemIdsToNotBePrintedAsString");
        }
    }
}
