namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.0")]
    public sealed class migration_28 : DbMigration, IMigrationMetadata
    {

        public override void Up()
        {
            CreateTable(
                "dbo.ReportItemUsers",
                c => new
                    {
                        ReportItem_ReportItemID = c.Int(nullable: false),
                        User_UserID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.ReportItem_ReportItemID, t.User_UserID })
                .ForeignKey("dbo.ReportItems", t => t.ReportItem_ReportItemID, cascadeDelete: false)
                .ForeignKey("dbo.Users", t => t.User_UserID, cascadeDelete: false)
                .Index(t => t.ReportItem_ReportItemID)
                .Index(t => t.User_UserID);
            
            CreateTable(
                "dbo.TaskItemUsers",
                c => new
                    {
                        TaskItem_TaskItemID = c.Int(nullable: false),
                        User_UserID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.TaskItem_TaskItemID, t.User_UserID })
                .ForeignKey("dbo.TaskItems", t => t.TaskItem_TaskItemID, cascadeDelete: false)
                .ForeignKey("dbo.Users", t => t.User_UserID, cascadeDelete: false)
                .Index(t => t.TaskItem_TaskItemID)
                .Index(t => t.User_UserID);
            
            AddColumn("dbo.TaskItems", "ReadByInvolved", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "ReverseReportItemEntriesSequence", c => c.Boolean(nullable: false));
            DropColumn("dbo.TaskItems", "ReadByUser");
        }
        
        public override void Down()
        {
            AddColumn("dbo.TaskItems", "ReadByUser", c => c.Boolean(nullable: false));
            DropForeignKey("dbo.TaskItemUsers", "User_UserID", "dbo.Users");
            DropForeignKey("dbo.TaskItemUsers", "TaskItem_TaskItemID", "dbo.TaskItems");
            DropForeignKey("dbo.ReportItemUsers", "User_UserID", "dbo.Users");
            DropForeignKey("dbo.ReportItemUsers", "ReportItem_ReportItemID", "dbo.ReportItems");
            DropIndex("dbo.TaskItemUsers", new[] { "User_UserID" });
            DropIndex("dbo.TaskItemUsers", new[] { "TaskItem_TaskItemID" });
            DropIndex("dbo.ReportItemUsers", new[] { "User_UserID" });
            DropIndex("dbo.ReportItemUsers", new[] { "ReportItem_ReportItemID" });
            DropColumn("dbo.ReportCollectionSettings", "ReverseReportItemEntriesSequence");
            DropColumn("dbo.TaskItems", "ReadByInvolved");
            DropTable("dbo.TaskItemUsers");
            DropTable("dbo.ReportItemUsers");
        }

        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id {
            get { return @"202002130954118_migration_28"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }

        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(@Gartetix.GartetixX.Data.migration_28));
    }
}
