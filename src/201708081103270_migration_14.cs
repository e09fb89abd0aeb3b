/*
 * Entity Framework 6 schema migration that adds two tables and two nullable columns. Up applies
 * the change and Down reverses it. The partial class pairs with the generated metadata half, which
 * supplies the migration's Id and the stored target model read from resources. Up builds each new
 * table with its key, foreign keys and indexes in one fluent chain, then extends existing tables.
 * Down undoes these steps in reverse: constraints, indexes, columns, then tables.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class migration_14 : DbMigration
    {
        /// <summary>
        /// Each new table references existing tables (Users, TextBlockTemplates, ReportCollections,
        /// Projects and the two project-data tables), so those must already exist for the foreign
        /// keys to be created.
        /// </summary>
        public override void Up()
        {
            // The database generates the identity key. The audit user columns and DateDeleted are
            // nullable, so a row can exist before anyone modifies or deletes it. IsDeleted is
            // required and indexed, and the table carries a DynamicFilters annotation named after
            // that column. Every foreign-key column also gets its own index.
            CreateTable(
                "dbo.ReportCollectionDefaultMailTextblocks",
                c => new
                    {
                        ReportCollectionDefaultTextblockID = c.Int(nullable: false, identity: true),
                        TextBlockTemplateID = c.Int(nullable: false),
                        ReportCollectionID = c.Int(nullable: false),
                        OrderNo = c.Int(nullable: false),
                        DateCreated = c.DateTime(nullable: false),
                        DateLastModified = c.DateTime(nullable: false),
                        DateDeleted = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        FlagSendToEMail = c.Boolean(nullable: false),
                        FlagMainText = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionDefaultMailTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportCollectionDefaultTextblockID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.TextBlockTemplates", t => t.TextBlockTemplateID)
                .ForeignKey("dbo.ReportCollections", t => t.ReportCollectionID)
                .Index(t => t.TextBlockTemplateID)
                .Index(t => t.ReportCollectionID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // Uses the same audit and soft-delete columns as the table above. UserID and ProjectID
            // are required links, while the two project-data links are optional. Task and
            // Description are capped at 4000 characters, and Notes has no length limit.
            CreateTable(
                "dbo.Todoes",
                c => new
                    {
                        TodoID = c.Int(nullable: false, identity: true),
                        UserID = c.Int(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        Task = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        Notes = c.String(),
                        Priority = c.Int(nullable: false),
                        OrderNo = c.Int(nullable: false),
                        EmployeeProjectDataID = c.Int(),
                        CompanyProjectDataID = c.Int(),
                        DueDate = c.DateTime(nullable: false),
                        DateCreated = c.DateTime(nullable: false),
                        DateLastModified = c.DateTime(nullable: false),
                        DateDeleted = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        FlagShowInHome = c.Boolean(nullable: false),
                        FlagShowInXrm = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Todo_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.TodoID)
                .ForeignKey("dbo.CompanyProjectDatas", t => t.CompanyProjectDataID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.EmployeeProjectDatas", t => t.EmployeeProjectDataID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Projects", t => t.ProjectID)
                .ForeignKey("dbo.Users", t => t.UserID)
                .Index(t => t.UserID)
                .Index(t => t.ProjectID)
                .Index(t => t.EmployeeProjectDataID)
                .Index(t => t.CompanyProjectDataID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // Both added columns are nullable, so existing rows receive NULL and need no default
            // value. A non-nullable column added here would need a default for the rows already
            // present.
            AddColumn("dbo.ReportCollections", "DefaultEMailSubject", c => c.String(maxLength: 4000));
            AddColumn("dbo.InvolvedEntities", "ReminderDate", c => c.DateTime());
        }
        
        /// <summary>
        /// Foreign keys are dropped first, then the indexes on those columns, then the added
        /// columns, and finally the tables, undoing each change made in Up.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.Todoes", "UserID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.Todoes", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Todoes", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Todoes", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.ReportCollectionDefaultMailTextblocks", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionDefaultMailTextblocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportCollectionDefaultMailTextblocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultMailTextblocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionDefaultMailTextblocks", "CreatedByID", "dbo.Users");
            // Each index is removed by the single column it covers, one call per Index call in Up,
            // including the IsDeleted index.
            DropIndex("dbo.Todoes", new[] { "IsDeleted" });
            DropIndex("dbo.Todoes", new[] { "DeletedByID" });
            DropIndex("dbo.Todoes", new[] { "LastModifiedByID" });
            DropIndex("dbo.Todoes", new[] { "CreatedByID" });
            DropIndex("dbo.Todoes", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.Todoes", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.Todoes", new[] { "ProjectID" });
            DropIndex("dbo.Todoes", new[] { "UserID" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollectionDefaultMailTextblocks", new[] { "TextBlockTemplateID" });
            // Reverses the two AddColumn calls, so any data stored in these columns is lost.
            DropColumn("dbo.InvolvedEntities", "ReminderDate");
            DropColumn("dbo.ReportCollections", "DefaultEMailSubject");
            // removedAnnotations repeats the exact key and value from CreateTable, so the
            // DynamicFilters annotation is removed along with the table.
            DropTable("dbo.Todoes",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Todo_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // This table is dropped last, the reverse of its creation first in Up.
            DropTable("dbo.ReportCollectionDefaultMailTextblocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionDefaultMailTextblock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
