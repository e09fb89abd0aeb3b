namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class migration_34 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_34));
        
        public override void Up()
        {
            DropForeignKey("dbo.Projects", "OwnerID", "dbo.Users");
            DropForeignKey("dbo.Roles", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Roles", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Roles", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "RoleId", "dbo.Roles");
            DropForeignKey("dbo.UserRoles", "User_UserID", "dbo.Users");
            DropForeignKey("dbo.UserRoles", "Role_RoleID", "dbo.Roles");
            DropIndex("dbo.Projects", new[] { "OwnerID" });
            DropIndex("dbo.Roles", new[] { "CreatedByID" });
            DropIndex("dbo.Roles", new[] { "LastModifiedByID" });
            DropIndex("dbo.Roles", new[] { "DeletedByID" });
            DropIndex("dbo.Roles", new[] { "IsDeleted" });
            DropIndex("dbo.RightsAssignments", new[] { "RoleId" });
            DropIndex("dbo.RightsAssignments", new[] { "CreatedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "LastModifiedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "DeletedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "IsDeleted" });
            DropIndex("dbo.UserRoles", new[] { "User_UserID" });
            DropIndex("dbo.UserRoles", new[] { "Role_RoleID" });
            CreateTable(
                "dbo.UserRightsSets",
                c => new
                    {
                        UserRightsSetID = c.Int(nullable: false, identity: true),
                        UserID = c.Int(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        ReportCollectionID = c.Int(nullable: false),
                        RightsIsCentralRightsAdmin = c.Boolean(nullable: false),
                        RightsCreateProjects = c.Boolean(nullable: false),
                        RightsDeleteProjects = c.Boolean(nullable: false),
                        RightsModifyLayout = c.Boolean(nullable: false),
                        RightsAssignLayout = c.Boolean(nullable: false),
                        RightsCentralAddressBook = c.Boolean(nullable: false),
                        RightsIsCollab = c.Boolean(nullable: false),
                        InUse = c.Int(nullable: false),
                        LibraryID = c.Guid(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(),
                        SynchronizationID = c.Int(nullable: false),
                        SynchronizationNumber = c.Int(nullable: false),
                        SynchronizationInfo = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        IsFromImport = c.Boolean(nullable: false),
                        IsFromImportUpdated = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.UserRightsSetID)
                .ForeignKey("dbo.Users", t => t.UserID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Projects", t => t.ProjectID, cascadeDelete: true)
                .ForeignKey("dbo.ReportCollections", t => t.ReportCollectionID)
                .Index(t => t.UserID)
                .Index(t => t.ProjectID)
                .Index(t => t.ReportCollectionID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            CreateTable(
                "dbo.UserUsers",
                c => new
                    {
                        User_UserID = c.Int(nullable: false),
                        User_UserID1 = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.User_UserID, t.User_UserID1 })
                .ForeignKey("dbo.Users", t => t.User_UserID)
                .ForeignKey("dbo.Users", t => t.User_UserID1)
                .Index(t => t.User_UserID)
                .Index(t => t.User_UserID1);
            
            AddColumn("dbo.Users", "WindowsUserSID", c => c.String(maxLength: 4000));
            AddColumn("dbo.Users", "DomainName", c => c.String(maxLength: 4000));
            AddColumn("dbo.Users", "FullName", c => c.String(maxLength: 4000));
            AddColumn("dbo.Users", "IsDefault", c => c.Boolean(nullable: false));
            AddColumn("dbo.Users", "IsGroup", c => c.Boolean(nullable: false));
            AddColumn("dbo.Users", "IsSystemUser", c => c.Boolean(nullable: false));
            AddColumn("dbo.Users", "RightsIsCentralRightsAdmin", c => c.Boolean());
            AddColumn("dbo.Users", "RightsCreateProjects", c => c.Boolean());
            AddColumn("dbo.Users", "RightsDeleteProjects", c => c.Boolean());
            AddColumn("dbo.Users", "RightsModifyLayout", c => c.Boolean());
            AddColumn("dbo.Users", "RightsAssignLayout", c => c.Boolean());
            AddColumn("dbo.Users", "RightsCentralAddressBook", c => c.Boolean());
            AddColumn("dbo.Users", "RightsIsCollab", c => c.Boolean());
            AddColumn("dbo.Projects", "ProjectIsRightsRestricted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "InvolvedPrintUseItem", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "InvolvedPrintCompany", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "InvolvedPrintEmployee", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "InvolvedPrintFunction", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "InvolvedPrintAbbreviation", c => c.Boolean(nullable: false));
            AddColumn("dbo.InvolvedEntities", "PrintAbbreviation", c => c.Boolean(nullable: false));
            AddColumn("dbo.UserSettings", "isVisibleLaptop", c => c.Boolean(nullable: false));
            AddColumn("dbo.UserSettings", "isVisibleCollab", c => c.Boolean(nullable: false));
            AddColumn("dbo.LicenceLogs", "Unsuccessful", c => c.Boolean(nullable: false));
            AddColumn("dbo.Settings", "AdminSetting", c => c.Boolean(nullable: false));
            AddColumn("dbo.Settings", "isVisibleLaptop", c => c.Boolean(nullable: false));
            AddColumn("dbo.Settings", "isVisibleCollab", c => c.Boolean(nullable: false));
            DropColumn("dbo.Users", "WindowsId");
            DropColumn("dbo.Users", "IsAdmin");
            DropColumn("dbo.ReportItems", "ReportItemImagesPerRow");
            DropColumn("dbo.Projects", "OwnerID");
            DropTable("dbo.Roles",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Role_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.RightsAssignments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_RightsAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.UserRoles");
        }
        
        public override void Down()
        {
            CreateTable(
                "dbo.UserRoles",
                c => new
                    {
                        User_UserID = c.Int(nullable: false),
                        Role_RoleID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.User_UserID, t.Role_RoleID });
            
            CreateTable(
                "dbo.RightsAssignments",
                c => new
                    {
                        RightsAssignmentID = c.Int(nullable: false, identity: true),
                        RoleId = c.Int(nullable: false),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(nullable: false),
                        RightsCode = c.Guid(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        SynchronizationID = c.Int(nullable: false),
                        SynchronizationNumber = c.Int(nullable: false),
                        SynchronizationInfo = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        IsFromImport = c.Boolean(nullable: false),
                        IsFromImportUpdated = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.RightsAssignmentID);
            
            CreateTable(
                "dbo.Roles",
                c => new
                    {
                        RoleID = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        RightCode = c.Guid(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(nullable: false),
                        SynchronizationID = c.Int(nullable: false),
                        SynchronizationNumber = c.Int(nullable: false),
                        SynchronizationInfo = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        IsFromImport = c.Boolean(nullable: false),
                        IsFromImportUpdated = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.RoleID);
            
            AddColumn("dbo.Projects", "OwnerID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportItems", "ReportItemImagesPerRow", c => c.Int(nullable: false));
            AddColumn("dbo.Users", "IsAdmin", c => c.Boolean(nullable: false));
            AddColumn("dbo.Users", "WindowsId", c => c.String(maxLength: 4000));
            DropForeignKey("dbo.UserUsers", "User_UserID1", "dbo.Users");
            DropForeignKey("dbo.UserUsers", "User_UserID", "dbo.Users");
            DropForeignKey("dbo.UserRightsSets", "UserID", "dbo.Users");
            DropForeignKey("dbo.UserRightsSets", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.UserRightsSets", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.UserRightsSets", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.UserRightsSets", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.UserRightsSets", "CreatedByID", "dbo.Users");
            DropIndex("dbo.UserUsers", new[] { "User_UserID1" });
            DropIndex("dbo.UserUsers", new[] { "User_UserID" });
            DropIndex("dbo.UserRightsSets", new[] { "IsDeleted" });
            DropIndex("dbo.UserRightsSets", new[] { "DeletedByID" });
            DropIndex("dbo.UserRightsSets", new[] { "LastModifiedByID" });
            DropIndex("dbo.UserRightsSets", new[] { "CreatedByID" });
            DropIndex("dbo.UserRightsSets", new[] { "ReportCollectionID" });
            DropIndex("dbo.UserRightsSets", new[] { "ProjectID" });
            DropIndex("dbo.UserRightsSets", new[] { "UserID" });
            DropColumn("dbo.Settings", "isVisibleCollab");
            DropColumn("dbo.Settings", "isVisibleLaptop");
            DropColumn("dbo.Settings", "AdminSetting");
            DropColumn("dbo.LicenceLogs", "Unsuccessful");
            DropColumn("dbo.UserSettings", "isVisibleCollab");
            DropColumn("dbo.UserSettings", "isVisibleLaptop");
            DropColumn("dbo.InvolvedEntities", "PrintAbbreviation");
            DropColumn("dbo.ReportCollectionSettings", "InvolvedPrintAbbreviation");
            DropColumn("dbo.ReportCollectionSettings", "InvolvedPrintFunction");
            DropColumn("dbo.ReportCollectionSettings", "InvolvedPrintEmployee");
            DropColumn("dbo.ReportCollectionSettings", "InvolvedPrintCompany");
            DropColumn("dbo.ReportCollectionSettings", "InvolvedPrintUseItem");
            DropColumn("dbo.Projects", "ProjectIsRightsRestricted");
            DropColumn("dbo.Users", "RightsIsCollab");
            DropColumn("dbo.Users", "RightsCentralAddressBook");
            DropColumn("dbo.Users", "RightsAssignLayout");
            DropColumn("dbo.Users", "RightsModifyLayout");
            DropColumn("dbo.Users", "RightsDeleteProjects");
            DropColumn("dbo.Users", "RightsCreateProjects");
            DropColumn("dbo.Users", "RightsIsCentralRightsAdmin");
            DropColumn("dbo.Users", "IsSystemUser");
            DropColumn("dbo.Users", "IsGroup");
            DropColumn("dbo.Users", "IsDefault");
            DropColumn("dbo.Users", "FullName");
            DropColumn("dbo.Users", "DomainName");
            DropColumn("dbo.Users", "WindowsUserSID");
            DropTable("dbo.UserUsers");
            DropTable("dbo.UserRightsSets",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UserRightsSet_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            CreateIndex("dbo.UserRoles", "Role_RoleID");
            CreateIndex("dbo.UserRoles", "User_UserID");
            CreateIndex("dbo.RightsAssignments", "IsDeleted");
            CreateIndex("dbo.RightsAssignments", "DeletedByID");
            CreateIndex("dbo.RightsAssignments", "LastModifiedByID");
            CreateIndex("dbo.RightsAssignments", "CreatedByID");
            CreateIndex("dbo.RightsAssignments", "RoleId");
            CreateIndex("dbo.Roles", "IsDeleted");
            CreateIndex("dbo.Roles", "DeletedByID");
            CreateIndex("dbo.Roles", "LastModifiedByID");
            CreateIndex("dbo.Roles", "CreatedByID");
            CreateIndex("dbo.Projects", "OwnerID");
            AddForeignKey("dbo.UserRoles", "Role_RoleID", "dbo.Roles", "RoleID");
            AddForeignKey("dbo.UserRoles", "User_UserID", "dbo.Users", "UserID");
            AddForeignKey("dbo.RightsAssignments", "RoleId", "dbo.Roles", "RoleID");
            AddForeignKey("dbo.RightsAssignments", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.RightsAssignments", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.RightsAssignments", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Roles", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Roles", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Roles", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Projects", "OwnerID", "dbo.Users", "UserID");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202102171555256_migration_34"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
