namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class migration_31 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(migration_31));

        string IMigrationMetadata.Id
        {
            get { return "202009241418173_migration_31"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        /// <inheritdoc />
        public override void Up()
        {
            DropForeignKey("dbo.Todoes", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.Todoes", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Todoes", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.Todoes", "UserID", "dbo.Users");
            DropIndex("dbo.Todoes", new[] { "UserID" });
            DropIndex("dbo.Todoes", new[] { "ProjectID" });
            DropIndex("dbo.Todoes", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.Todoes", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.Todoes", new[] { "CreatedByID" });
            DropIndex("dbo.Todoes", new[] { "LastModifiedByID" });
            DropIndex("dbo.Todoes", new[] { "DeletedByID" });
            DropIndex("dbo.Todoes", new[] { "IsDeleted" });
            CreateTable(
                "dbo.LicenceUsages",
                c => new
                    {
                        LicenceUsageID = c.Int(nullable: false, identity: true),
                        UserID = c.Int(nullable: false),
                        UserGUID = c.String(maxLength: 4000),
                        LoginDateTime = c.DateTime(nullable: false),
                        LogoffDateTime = c.DateTime(nullable: false),
                        HostName = c.String(maxLength: 4000),
                        ConnectionString = c.String(maxLength: 4000),
                        ConnectionInformation = c.String(),
                        ExceptionWasEncountered = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.LicenceUsageID);
            
            AddColumn("dbo.ReportItems", "HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString", c => c.String());
            AddColumn("dbo.ReportCollectionSettings", "CrossThroughInvolvedDateTimeBlock", c => c.Int(nullable: false));
            DropTable("dbo.Todoes",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Todo_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        /// <inheritdoc />
        public override void Down()
        {
            CreateTable(
                "dbo.Todoes",
                c => new
                    {
                        TodoID = c.Int(nullable: false, identity: true),
                        UserID = c.Int(nullable: false),
                        Title = c.String(),
                        TargetBusinessActivityUId = c.Guid(nullable: false),
                        TargetBusinessActivityID = c.Int(nullable: false),
                        TargetBusinessActivity = c.Int(nullable: false),
                        StartDateTime = c.DateTime(nullable: false),
                        DueDateTime = c.DateTime(),
                        DoneDateTime = c.DateTime(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        EmployeeProjectDataID = c.Int(nullable: false),
                        CompanyProjectDataID = c.Int(nullable: false),
                        Description = c.String(),
                        ErrorOrException = c.Int(nullable: false),
                        CreatedByID = c.Int(nullable: false),
                        CreatedDateTime = c.DateTime(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        LastModifiedDateTime = c.DateTime(nullable: false),
                        DeletedByID = c.Int(nullable: false),
                        DeletedDateTime = c.DateTime(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Todo_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.TodoID);
            
            DropColumn("dbo.ReportCollectionSettings", "CrossThroughInvolvedDateTimeBlock");
            DropColumn("dbo.ReportItems", "HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString");
            DropTable("dbo.LicenceUsages");
            CreateIndex("dbo.Todoes", "IsDeleted");
            CreateIndex("dbo.Todoes", "DeletedByID");
            CreateIndex("dbo.Todoes", "LastModifiedByID");
            CreateIndex("dbo.Todoes", "CreatedByID");
            CreateIndex("dbo.Todoes", "CompanyProjectDataID");
            CreateIndex("dbo.Todoes", "EmployeeProjectDataID");
            CreateIndex("dbo.Todoes", "ProjectID");
            CreateIndex("dbo.Todoes", "UserID");
            AddForeignKey("dbo.Todoes", "UserID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Todoes", "ProjectID", "dbo.Projects", "ProjectID");
            AddForeignKey("dbo.Todoes", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Todoes", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas", "EmployeeProjectDataID");
            AddForeignKey("dbo.Todoes", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Todoes", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.Todoes", "CompanyProjectDataID", "dbo.CompanyProjectDatas", "CompanyProjectDataID");
        }
    }
}
