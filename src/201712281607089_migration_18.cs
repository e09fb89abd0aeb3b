namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class migration_18 : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.ReportInvitations",
                c => new
                    {
                        ReportInvitationID = c.Int(nullable: false, identity: true),
                        ReportID = c.Int(),
                        ReportCollectionID = c.Int(nullable: false),
                        Subject = c.String(),
                        Body = c.String(),
                        CreatedOnDT = c.DateTime(nullable: false),
                        LastModifiedOnDT = c.DateTime(nullable: false),
                        DeletedOnDT = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsLocked = c.Boolean(nullable: false),
                        IsArchived = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportInvitationID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Reports", t => t.ReportID)
                .ForeignKey("dbo.ReportCollections", t => t.ReportCollectionID)
                .Index(t => t.ReportID)
                .Index(t => t.ReportCollectionID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            CreateTable(
                "dbo.ReportInvitationTextblocks",
                c => new
                    {
                        ReportInvitationTextblockID = c.Int(nullable: false, identity: true),
                        TextBlockTemplateID = c.Int(nullable: false),
                        ReportInvitationID = c.Int(nullable: false),
                        SortOrder = c.Int(nullable: false),
                        BlockType = c.Int(nullable: false),
                        CreatedOnDT = c.DateTime(nullable: false),
                        LastModifiedOnDT = c.DateTime(nullable: false),
                        DeletedOnDT = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsLocked = c.Boolean(nullable: false),
                        IsArchived = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitationTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportInvitationTextblockID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.ReportInvitations", t => t.ReportInvitationID)
                .ForeignKey("dbo.TextBlockTemplates", t => t.TextBlockTemplateID)
                .Index(t => t.TextBlockTemplateID)
                .Index(t => t.ReportInvitationID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            AddColumn("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", c => c.Int());
            CreateIndex("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID");
            AddForeignKey("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", "dbo.ReportInvitations", "ReportInvitationID");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.ReportInvitationTextblocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportInvitationTextblocks", "ReportInvitationID", "dbo.ReportInvitations");
            DropForeignKey("dbo.ReportInvitationTextblocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportInvitationTextblocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportInvitationTextblocks", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportInvitations", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportInvitations", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportInvitations", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", "dbo.ReportInvitations");
            DropForeignKey("dbo.ReportInvitations", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportInvitations", "CreatedByID", "dbo.Users");
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "ReportInvitationID" });
            DropIndex("dbo.ReportInvitationTextblocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.ReportInvitations", new[] { "IsDeleted" });
            DropIndex("dbo.ReportInvitations", new[] { "DeletedByID" });
            DropIndex("dbo.ReportInvitations", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportInvitations", new[] { "CreatedByID" });
            DropIndex("dbo.ReportInvitations", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportInvitations", new[] { "ReportID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "ReportInvitation_ReportInvitationID" });
            DropColumn("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID");
            DropTable("dbo.ReportInvitationTextblocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitationTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportInvitations",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportInvitation_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
