namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class migration_7 : System.Data.Entity.Migrations.DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(migration_7));

        public override void Up()
        {

            this.DropForeignKey("dbo.ReportImages", "BinaryImageID", "dbo.BinaryImages");
            this.DropForeignKey("dbo.ReportImages", "CreatedByID", "dbo.Users");
            this.DropForeignKey("dbo.ReportImages", "DeletedByID", "dbo.Users");
            this.DropForeignKey("dbo.ReportImages", "LastModifiedByID", "dbo.Users");
            this.DropForeignKey("dbo.ReportImages", "ReportID", "dbo.Reports");
            this.DropIndex("dbo.ReportImages", new[] { "ReportID" });
            this.DropIndex("dbo.ReportImages", new[] { "BinaryImageID" });
            this.DropIndex("dbo.ReportImages", new[] { "CreatedByID" });
            this.DropIndex("dbo.ReportImages", new[] { "LastModifiedByID" });
            this.DropIndex("dbo.ReportImages", new[] { "DeletedByID" });
            this.DropIndex("dbo.ReportImages", new[] { "IsDeleted" });
            this.AddColumn("dbo.AttributeOptions", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Attributes", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Users", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Projects", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyProjectDatas", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Companies", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyFunctions", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Functions", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeFunctions", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Employees", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Departments", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeProjectDatas", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.BinaryImages", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeProjectDataGroups", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Reports", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ParticipantMailingItems", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportCollections", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Chapters", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportItems", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.InvolvedEntities", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportItemStatus", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportItemAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportItemDocuments", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.BinaryDocuments", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportItemImages", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Folders", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.FolderAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ImageCollections", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ImageCollectionAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Images", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ImageAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Plans", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.PlanAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.PlanCollections", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.PlanCollectionAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.PlanVersions", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Markers", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.MarkerAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportCollectionHeaderFooterImages", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportCollectionAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportCollectionSettings", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportCollectionTextBlocks", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.TextBlockTemplates", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ReportTextBlocks", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeProjectDataMailAddresses", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeProjectDataTelephones", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeMailAddresses", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.EmployeeTelephones", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyMailAddresses", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyTelephones", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyProjectDataMailAddresses", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.CompanyProjectDataTelephones", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ProjectHeaderFooterImages", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.ProjectAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.QRCodes", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.QRCodeAttributeValues", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Roles", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.RightsAssignments", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.AddColumn("dbo.Settings", "ChangedInLaptopMode", c => c.Boolean(nullable: false, defaultValue: false));
            this.DropTable("dbo.ReportImages",
                removedAnnotations: new System.Collections.Generic.Dictionary<string, object>
                {
                    { "DynamicFilter_ReportImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            this.DropTable("dbo.ExcelHashes");
        }

        public override void Down()
        {
            this.CreateTable("dbo.ExcelHashes",
                c => new
                    {
                        HashID = c.Int(nullable: false, identity: true),
                        NamedRange = c.String(nullable: false, maxLength: 4000),
                        CellIndex = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                        DataType = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.HashID);

            this.CreateTable(
                "dbo.ReportImages",
                c => new
                {
                    ReportImageID = c.Int(nullable: false, identity: true),
                    ReportID = c.Int(nullable: false),
                    X = c.Int(nullable: false),
                    Y = c.Int(nullable: false),
                    CreatedByID = c.Int(nullable: false),
                    LastModifiedByID = c.Int(nullable: false),
                    DeletedByID = c.Int(nullable: false),
                    BinaryImageID = c.Int(nullable: false),
                    Height = c.Int(nullable: false),
                    Width = c.Int(nullable: false),
                    CreationDate = c.DateTime(nullable: false),
                    LastModifyDate = c.DateTime(nullable: false),
                    DeletionDate = c.DateTime(),
                    IsDeleted = c.Boolean(nullable: false),
                    CreatedInLaptopMode = c.Boolean(nullable: false),
                    LastModifiedInLaptopMode = c.Boolean(nullable: false),
                    DeletedInLaptopMode = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.ReportImageID);

            this.DropColumn("dbo.Settings", "ChangedInLaptopMode");
            this.DropColumn("dbo.RightsAssignments", "ChangedInLaptopMode");
            this.DropColumn("dbo.Roles", "ChangedInLaptopMode");
            this.DropColumn("dbo.QRCodeAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.QRCodes", "ChangedInLaptopMode");
            this.DropColumn("dbo.ProjectAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.ProjectHeaderFooterImages", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyProjectDataTelephones", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyProjectDataMailAddresses", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyTelephones", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyMailAddresses", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeTelephones", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeMailAddresses", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeProjectDataTelephones", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeProjectDataMailAddresses", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportTextBlocks", "ChangedInLaptopMode");
            this.DropColumn("dbo.TextBlockTemplates", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportCollectionTextBlocks", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportCollectionSettings", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportCollectionAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportCollectionHeaderFooterImages", "ChangedInLaptopMode");
            this.DropColumn("dbo.MarkerAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Markers", "ChangedInLaptopMode");
            this.DropColumn("dbo.PlanVersions", "ChangedInLaptopMode");
            this.DropColumn("dbo.PlanCollectionAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.PlanCollections", "ChangedInLaptopMode");
            this.DropColumn("dbo.PlanAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Plans", "ChangedInLaptopMode");
            this.DropColumn("dbo.ImageAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Images", "ChangedInLaptopMode");
            this.DropColumn("dbo.ImageCollectionAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.ImageCollections", "ChangedInLaptopMode");
            this.DropColumn("dbo.FolderAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Folders", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportItemImages", "ChangedInLaptopMode");
            this.DropColumn("dbo.BinaryDocuments", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportItemDocuments", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportItemAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportItemStatus", "ChangedInLaptopMode");
            this.DropColumn("dbo.InvolvedEntities", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportItems", "ChangedInLaptopMode");
            this.DropColumn("dbo.Chapters", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportCollections", "ChangedInLaptopMode");
            this.DropColumn("dbo.ReportAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.ParticipantMailingItems", "ChangedInLaptopMode");
            this.DropColumn("dbo.Reports", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeProjectDataGroups", "ChangedInLaptopMode");
            this.DropColumn("dbo.BinaryImages", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeProjectDatas", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Departments", "ChangedInLaptopMode");
            this.DropColumn("dbo.Employees", "ChangedInLaptopMode");
            this.DropColumn("dbo.EmployeeFunctions", "ChangedInLaptopMode");
            this.DropColumn("dbo.Functions", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyFunctions", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyAttributeValues", "ChangedInLaptopMode");
            this.DropColumn("dbo.Companies", "ChangedInLaptopMode");
            this.DropColumn("dbo.CompanyProjectDatas", "ChangedInLaptopMode");
            this.DropColumn("dbo.Projects", "ChangedInLaptopMode");
            this.DropColumn("dbo.Users", "ChangedInLaptopMode");
            this.DropColumn("dbo.Attributes", "ChangedInLaptopMode");
            this.DropColumn("dbo.AttributeOptions", "ChangedInLaptopMode");
            this.CreateIndex("dbo.ReportImages", "IsDeleted");
            this.CreateIndex("dbo.ReportImages", "DeletedByID");
            this.CreateIndex("dbo.ReportImages", "LastModifiedByID");
            this.CreateIndex("dbo.ReportImages", "CreatedByID");
            this.CreateIndex("dbo.ReportImages", "BinaryImageID");
            this.CreateIndex("dbo.ReportImages", "ReportID");
            this.AddForeignKey("dbo.ReportImages", "ReportID", "dbo.Reports", "ReportID");
            this.AddForeignKey("dbo.ReportImages", "LastModifiedByID", "dbo.Users", "UserID");
            this.AddForeignKey("dbo.ReportImages", "DeletedByID", "dbo.Users", "UserID");
            this.AddForeignKey("dbo.ReportImages", "CreatedByID", "dbo.Users", "UserID");
            this.AddForeignKey("dbo.ReportImages", "BinaryImageID", "dbo.BinaryImages", "BinaryImageID");
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            get { return "201702140859394_migration_7"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            get { return this.Resources.GetString("Target"); }
        }
    }
}
