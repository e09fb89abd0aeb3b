/*
 * Upgrades the schema with Entity Framework 6 code-first migration calls, and also reverses it. Up
 * creates a WorkLogs table and gives the three lock tables (FolderLocks, ReportCollectionLocks,
 * ProjectLocks) the same set of creation, modification, soft-delete and laptop-mode columns. It
 * tags each lock table with an EntityFramework.DynamicFilters annotation for IsDeleted and
 * re-creates the PCName columns. It rebuilds ReportCollectionSettings.PrintTitleForFreeText
 * through a temporary column, then indexes the new user-id columns and links them to Users. Down
 * removes keys, then indexes, then columns, then annotations, and drops WorkLogs last, because
 * each step needs the objects that depend on it already gone.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class migration_8 : DbMigration
    {
        /// <summary>
        /// The order of operations matters: columns must exist before AlterTableAnnotations,
        /// CreateIndex or AddForeignKey can refer to them, and PCName is dropped before it is
        /// re-added under the same name.
        /// </summary>
        public override void Up()
        {
            // WorkLogs is a new table whose identity key is WorkLogId. Its three text columns are
            // capped at 4000 characters, and its CreatedByID is required, indexed and linked to
            // dbo.Users.
            CreateTable(
                "dbo.WorkLogs",
                c => new
                    {
                        WorkLogId = c.Int(nullable: false, identity: true),
                        ApplicationInitialFolder = c.String(maxLength: 4000),
                        TimeInApplication = c.String(maxLength: 4000),
                        TimeOutOfApplication = c.String(maxLength: 4000),
                        CreationDate = c.DateTime(nullable: false),
                        CreatedByID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.WorkLogId)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .Index(t => t.CreatedByID);
            
             // Schema prefix used only by the raw Sql statements below, because Sql sends its text
             // as written, while the table names in the other calls go through Entity Framework.
             // When OldProjectDatabaseType is 2 the statement reads "UPDATE
             // ReportCollectionSettings ..."; for any other value it reads "UPDATE
             // dbo.ReportCollectionSettings ...".
             var p = Coop.Coop.Instance.OldProjectDatabaseType == 2 ? "" : "dbo.";
            // Nine columns are added to FolderLocks. DeletionDate and DeletedByID are nullable and
            // stay empty until a row is soft-deleted. The rest are declared non-nullable.
            AddColumn("dbo.FolderLocks", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.FolderLocks", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.FolderLocks", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.FolderLocks", "CreatedByID", c => c.Int(nullable: false));
            AddColumn("dbo.FolderLocks", "LastModifiedByID", c => c.Int(nullable: false));
            AddColumn("dbo.FolderLocks", "DeletedByID", c => c.Int());
            AddColumn("dbo.FolderLocks", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.FolderLocks", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.FolderLocks", "ChangedInLaptopMode", c => c.Boolean(nullable: false));

               // Records a table annotation named DynamicFilter_FolderLock_IsDeleted, going from
               // null to the DynamicFilterDefinition type name, so the migration metadata knows a
               // dynamic filter on IsDeleted applies to this table. The column lambda repeats the
               // nine columns just added.
               AlterTableAnnotations(
    "dbo.FolderLocks",
    c => new
    {
        LastModifiedDate = c.DateTime(nullable: false),
        CreationDate = c.DateTime(nullable: false),
        DeletionDate = c.DateTime(),
        CreatedByID = c.Int(nullable: false),
        LastModifiedByID = c.Int(nullable: false),
        DeletedByID = c.Int(),
        IsDeleted = c.Boolean(nullable: false),
        CreatedInLaptopMode = c.Boolean(nullable: false),
        ChangedInLaptopMode = c.Boolean(nullable: false),
    },
    annotations: new Dictionary<string, AnnotationValues>
    {
        { "DynamicFilter_FolderLock_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
    });



            // ReportCollectionLocks gets the same nine columns, with the same nullability as
            // FolderLocks.
            AddColumn("dbo.ReportCollectionLocks", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.ReportCollectionLocks", "CreatedByID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "LastModifiedByID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "DeletedByID", c => c.Int());
            AddColumn("dbo.ReportCollectionLocks", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionLocks", "ChangedInLaptopMode", c => c.Boolean(nullable: false));

            
            // Same annotation pattern as FolderLocks, keyed
            // DynamicFilter_ReportCollectionLock_IsDeleted.
            AlterTableAnnotations(
    "dbo.ReportCollectionLocks",
    c => new
    {
        LastModifiedDate = c.DateTime(nullable: false),
        CreationDate = c.DateTime(nullable: false),
        DeletionDate = c.DateTime(),
        CreatedByID = c.Int(nullable: false),
        LastModifiedByID = c.Int(nullable: false),
        DeletedByID = c.Int(),
        IsDeleted = c.Boolean(nullable: false),
        CreatedInLaptopMode = c.Boolean(nullable: false),
        ChangedInLaptopMode = c.Boolean(nullable: false),
    },
    annotations: new Dictionary<string, AnnotationValues>
    {
        { "DynamicFilter_ReportCollectionLock_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
    });

            // ProjectLocks is the third lock table to get the identical nine columns.
            AddColumn("dbo.ProjectLocks", "LastModifiedDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.ProjectLocks", "CreationDate", c => c.DateTime(nullable: false));
            AddColumn("dbo.ProjectLocks", "DeletionDate", c => c.DateTime());
            AddColumn("dbo.ProjectLocks", "CreatedByID", c => c.Int(nullable: false));
            AddColumn("dbo.ProjectLocks", "LastModifiedByID", c => c.Int(nullable: false));
            AddColumn("dbo.ProjectLocks", "DeletedByID", c => c.Int());
            AddColumn("dbo.ProjectLocks", "IsDeleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.ProjectLocks", "CreatedInLaptopMode", c => c.Boolean(nullable: false));
            AddColumn("dbo.ProjectLocks", "ChangedInLaptopMode", c => c.Boolean(nullable: false));


          // Same annotation pattern again, keyed DynamicFilter_ProjectLock_IsDeleted.
          AlterTableAnnotations(
    "dbo.ProjectLocks",
    c => new
    {
        LastModifiedDate = c.DateTime(nullable: false),
        CreationDate = c.DateTime(nullable: false),
        DeletionDate = c.DateTime(),
        CreatedByID = c.Int(nullable: false),
        LastModifiedByID = c.Int(nullable: false),
        DeletedByID = c.Int(),
        IsDeleted = c.Boolean(nullable: false),
        CreatedInLaptopMode = c.Boolean(nullable: false),
        ChangedInLaptopMode = c.Boolean(nullable: false),
    },
    annotations: new Dictionary<string, AnnotationValues>
    {
        { "DynamicFilter_ProjectLock_IsDeleted", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
    });

            // PCName is removed from all three lock tables here and re-added further down with a
            // 4000-character limit. No UPDATE copies its contents in between, so the re-added
            // columns start out empty.
            DropColumn("dbo.FolderLocks", "PCName");
            DropColumn("dbo.ReportCollectionLocks", "PCName");
            DropColumn("dbo.ProjectLocks", "PCName");

                // Changes the column's definition to a 4000-character string by rebuilding it
                // instead of altering it. The data is copied into a temporary column, the original
                // is dropped and re-created, and then the data is copied back. A row holding
                // "Notes" therefore still holds "Notes" after the six steps.
                AddColumn("dbo.ReportCollectionSettings", "PrintTitleForFreeText_Temp", c => c.String(maxLength: 4000));
                // This step has to run before the drop on the next line, or the existing titles
                // would be lost. The p prefix decides whether the table is qualified with dbo.
                Sql("UPDATE " + p + "ReportCollectionSettings SET PrintTitleForFreeText_Temp = PrintTitleForFreeText");
                DropColumn("dbo.ReportCollectionSettings", "PrintTitleForFreeText");
                // The column is re-created under its original name, so the model and later code
                // see no rename, only the new 4000-character definition.
                AddColumn("dbo.ReportCollectionSettings", "PrintTitleForFreeText", c => c.String(maxLength: 4000));
                // The values are copied back from the temporary column. Values longer than 4000
                // characters would not fit the new definition.
                Sql("UPDATE " +p+ "ReportCollectionSettings SET PrintTitleForFreeText = PrintTitleForFreeText_Temp");
                // The temporary column is removed once its data has been restored, so
                // ReportCollectionSettings ends up with only PrintTitleForFreeText.
                DropColumn("dbo.ReportCollectionSettings", "PrintTitleForFreeText_Temp");

                // These calls re-create the PCName columns dropped above, now as 4000-character
                // strings.
                AddColumn("dbo.FolderLocks", "PCName", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollectionLocks", "PCName", c => c.String(maxLength: 4000));
            AddColumn("dbo.ProjectLocks", "PCName", c => c.String(maxLength: 4000));
            // Each lock table gets four indexes: the three user-id columns and IsDeleted. The
            // user-id indexes back the foreign keys created next.
            CreateIndex("dbo.FolderLocks", "CreatedByID");
            CreateIndex("dbo.FolderLocks", "LastModifiedByID");
            CreateIndex("dbo.FolderLocks", "DeletedByID");
            CreateIndex("dbo.FolderLocks", "IsDeleted");
            CreateIndex("dbo.ReportCollectionLocks", "CreatedByID");
            CreateIndex("dbo.ReportCollectionLocks", "LastModifiedByID");
            CreateIndex("dbo.ReportCollectionLocks", "DeletedByID");
            CreateIndex("dbo.ReportCollectionLocks", "IsDeleted");
            CreateIndex("dbo.ProjectLocks", "CreatedByID");
            CreateIndex("dbo.ProjectLocks", "LastModifiedByID");
            CreateIndex("dbo.ProjectLocks", "DeletedByID");
            CreateIndex("dbo.ProjectLocks", "IsDeleted");
            // Each lock table gets three foreign keys to dbo.Users.UserID, one for each of
            // creator, deleter and last modifier, making nine constraints in all. DeletedByID is
            // nullable, so rows that are not deleted pass the check with no user.
            AddForeignKey("dbo.FolderLocks", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.FolderLocks", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.FolderLocks", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionLocks", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionLocks", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionLocks", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ProjectLocks", "CreatedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ProjectLocks", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ProjectLocks", "LastModifiedByID", "dbo.Users", "UserID");
        }
        
        /// <summary>
        /// Undoes Up in dependency order: foreign keys first, then indexes, then columns, then
        /// annotations, and WorkLogs last. A column or table cannot be dropped while a constraint
        /// or index still refers to it.
        /// </summary>
        public override void Down()
        {
            // The WorkLogs key to Users is dropped here, with the lock-table keys, so the table
            // can be dropped at the end without a constraint blocking it.
            DropForeignKey("dbo.WorkLogs", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectLocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectLocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectLocks", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionLocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionLocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionLocks", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.FolderLocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.FolderLocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.FolderLocks", "CreatedByID", "dbo.Users");
            // Each index dropped here matches a CreateIndex in Up, or the index declared with the
            // WorkLogs table.
            DropIndex("dbo.WorkLogs", new[] { "CreatedByID" });
            DropIndex("dbo.ProjectLocks", new[] { "IsDeleted" });
            DropIndex("dbo.ProjectLocks", new[] { "DeletedByID" });
            DropIndex("dbo.ProjectLocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ProjectLocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "CreatedByID" });
            DropIndex("dbo.FolderLocks", new[] { "IsDeleted" });
            DropIndex("dbo.FolderLocks", new[] { "DeletedByID" });
            DropIndex("dbo.FolderLocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.FolderLocks", new[] { "CreatedByID" });
            // Here PCName and PrintTitleForFreeText are changed back to strings with no length
            // limit, not dropped, so the columns and their current data stay in place.
            AlterColumn("dbo.ProjectLocks", "PCName", c => c.String());
            AlterColumn("dbo.ReportCollectionSettings", "PrintTitleForFreeText", c => c.String());
            AlterColumn("dbo.ReportCollectionLocks", "PCName", c => c.String());
            AlterColumn("dbo.FolderLocks", "PCName", c => c.String());
            // This removes the nine columns Up added to each lock table, in reverse order of their
            // addition. Their foreign keys and indexes were already dropped above.
            DropColumn("dbo.ProjectLocks", "ChangedInLaptopMode");
            DropColumn("dbo.ProjectLocks", "CreatedInLaptopMode");
            DropColumn("dbo.ProjectLocks", "IsDeleted");
            DropColumn("dbo.ProjectLocks", "DeletedByID");
            DropColumn("dbo.ProjectLocks", "LastModifiedByID");
            DropColumn("dbo.ProjectLocks", "CreatedByID");
            DropColumn("dbo.ProjectLocks", "DeletionDate");
            DropColumn("dbo.ProjectLocks", "CreationDate");
            DropColumn("dbo.ProjectLocks", "LastModifiedDate");
            DropColumn("dbo.ReportCollectionLocks", "ChangedInLaptopMode");
            DropColumn("dbo.ReportCollectionLocks", "CreatedInLaptopMode");
            DropColumn("dbo.ReportCollectionLocks", "IsDeleted");
            DropColumn("dbo.ReportCollectionLocks", "DeletedByID");
            DropColumn("dbo.ReportCollectionLocks", "LastModifiedByID");
            DropColumn("dbo.ReportCollectionLocks", "CreatedByID");
            DropColumn("dbo.ReportCollectionLocks", "DeletionDate");
            DropColumn("dbo.ReportCollectionLocks", "CreationDate");
            DropColumn("dbo.ReportCollectionLocks", "LastModifiedDate");
            DropColumn("dbo.FolderLocks", "ChangedInLaptopMode");
            DropColumn("dbo.FolderLocks", "CreatedInLaptopMode");
            DropColumn("dbo.FolderLocks", "IsDeleted");
            DropColumn("dbo.FolderLocks", "DeletedByID");
            DropColumn("dbo.FolderLocks", "LastModifiedByID");
            DropColumn("dbo.FolderLocks", "CreatedByID");
            DropColumn("dbo.FolderLocks", "DeletionDate");
            DropColumn("dbo.FolderLocks", "CreationDate");
            DropColumn("dbo.FolderLocks", "LastModifiedDate");
            // Removes the DynamicFilter_ProjectLock_IsDeleted annotation by changing it from the
            // DynamicFilterDefinition name back to null. The lambda lists the whole table,
            // including ID, DatabaseName, Caption and Description, which Up did not touch.
            AlterTableAnnotations(
                "dbo.ProjectLocks",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        DatabaseName = c.String(),
                        PCName = c.String(),
                        Caption = c.String(),
                        Description = c.String(),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_ProjectLock_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            // Removes the DynamicFilter_ReportCollectionLock_IsDeleted annotation in the same way
            // as for ProjectLocks, with the same full column list.
            AlterTableAnnotations(
                "dbo.ReportCollectionLocks",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        DatabaseName = c.String(),
                        PCName = c.String(),
                        Caption = c.String(),
                        Description = c.String(),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_ReportCollectionLock_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            // Removes the DynamicFilter_FolderLock_IsDeleted annotation, the last of the three
            // tables to have its annotation taken away.
            AlterTableAnnotations(
                "dbo.FolderLocks",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        DatabaseName = c.String(),
                        PCName = c.String(),
                        Caption = c.String(),
                        Description = c.String(),
                        CreationDate = c.DateTime(nullable: false),
                        DeletionDate = c.DateTime(),
                        CreatedByID = c.Int(nullable: false),
                        LastModifiedByID = c.Int(nullable: false),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        CreatedInLaptopMode = c.Boolean(nullable: false),
                        ChangedInLaptopMode = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_FolderLock_IsDeleted", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
            
            // WorkLogs is dropped last, after its foreign key and index were removed at the start
            // of Down.
            DropTable("dbo.WorkLogs");
        }
    }
}
