/*
 * Entity Framework migration that adds a non-nullable LockedByExport flag to ReportCollections and
 * a nullable PCName string column to each of three lock tables, with Down removing them again.
 */
namespace Gartetix.GartetixX.Data
{
	using System;
	using System.Data.Entity.Migrations;
	using System.Data.SqlServerCe;

	public partial class migration_6 : DbMigration
	{
		public override void Up()
        {
            // The false default gives existing rows a value, which the non-nullable column
            // requires.
            AddColumn("dbo.ReportCollections", "LockedByExport", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.FolderLocks", "PCName", c => c.String());
            AddColumn("dbo.ReportCollectionLocks", "PCName", c => c.String());
            AddColumn("dbo.ProjectLocks", "PCName", c => c.String());
        }
        
        public override void Down()
        {
            // Columns are dropped in the reverse order that Up adds them.
            DropColumn("dbo.ProjectLocks", "PCName");
            DropColumn("dbo.ReportCollectionLocks", "PCName");
            DropColumn("dbo.FolderLocks", "PCName");
            DropColumn("dbo.ReportCollections", "LockedByExport");
        }
	}
}
