/*
 * Makes ReportItemImages.BinaryImageID required on upgrade and nullable on downgrade, rebuilding
 * its index around each change.
 */
namespace Gartetix.GartetixX.Data
{
    using System.Data.Entity.Migrations;
    
    public partial class migration_17 : DbMigration
    {
        public override void Up()
        {
            // The index is dropped first so the column can change.
            DropIndex("dbo.ReportItemImages", new[] { "BinaryImageID" });
            // Existing null values here make this step fail.
            AlterColumn("dbo.ReportItemImages", "BinaryImageID", c => c.Int(nullable: false));
            CreateIndex("dbo.ReportItemImages", "BinaryImageID");
        }
        
        public override void Down()
        {
            DropIndex("dbo.ReportItemImages", new[] { "BinaryImageID" });
            AlterColumn("dbo.ReportItemImages", "BinaryImageID", c => c.Int());
            CreateIndex("dbo.ReportItemImages", "BinaryImageID");
        }
    }
}
