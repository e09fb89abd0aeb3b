/*
 * Reverts a schema change for an Entity Framework 6 code-first model. Down rebuilds the FontStyles
 * table and the font-style and other columns that point at it. It removes the lock tables, the
 * header/footer image tables, the report collection settings and item status tables, and several
 * columns. Migrations calls Down when the database is moved back to a migration earlier than this
 * one. Steps run in dependency order: foreign keys go before the indexes, columns and tables they
 * touch, and tables and columns are created before the indexes and keys that need them.
 */
using System;
using System.Data.Entity.Migrations;

namespace Gartetix.GartetixX.Data
{
    public sealed partial class migration_4 : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        
        /// <summary>
        /// Down makes no copy of the data it removes. Dropped columns and tables lose their
        /// contents, and restored columns and tables start without their earlier values.
        /// </summary>
        public override void Down()
        {
            // FontStyles is created first so that the foreign keys added at the end of Down have a
            // target table. The annotation links the table's IsDeleted column to an
            // EntityFramework.DynamicFilters filter definition, which matches the soft-delete
            // columns DeletedOn, DeletedByID and IsDeleted. Its indexes are not declared inline;
            // they are created separately near the end.
            CreateTable(
                "dbo.FontStyles",
                c => new
                    {
                        FontStyleID = c.Int(nullable: false, identity: true),
                        FontStyleName = c.String(maxLength: 4000),
                        FontStyleDescription = c.String(maxLength: 4000),
                        FontStyleDefinition = c.String(maxLength: 4000),
                        FontSize = c.Single(nullable: false),
                        FontBold = c.Boolean(nullable: false),
                        FontItalic = c.Boolean(nullable: false),
                        AltColour = c.Boolean(nullable: false),
                        NumericFormatCode = c.Int(nullable: false),
                        AlignmentCode = c.Int(nullable: false),
                        FontFamily = c.Int(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        LastModifiedOn = c.DateTime(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        DeletedOn = c.DateTime(),
                        LastModifiedByID = c.Int(),
                        CreatedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_FontStyle_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.FontStyleID);
            
            // Columns are restored before their indexes and foreign keys are created below,
            // because CreateIndex and AddForeignKey need the column to exist.
            AddColumn("dbo.InvolvedEntities", "PrintSelection", c => c.Int(nullable: false));
            AddColumn("dbo.ReportItems", "ReportItemResumeeRTF", c => c.String());
            AddColumn("dbo.ReportItems", "ReportItemResumee", c => c.String(maxLength: 4000));
            // These four font-style reference columns on ReportItems, ReportCollections and
            // Reports are non-nullable ints. At the end of Down, each one gets a foreign key to
            // FontStyles.FontStyleID.
            AddColumn("dbo.ReportItems", "StatusTextFontStyleID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportItems", "StatusType", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollections", "ItemFontStyleID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollections", "ItemHeaderFontStyleID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollections", "RescheduledMarkerFontStyleID", c => c.Int(nullable: false));
            AddColumn("dbo.Reports", "InviteTextFontStyleID", c => c.Int(nullable: false));
            // ProjectCategory is nullable and has no foreign key, so nothing later in Down depends
            // on it.
            AddColumn("dbo.Projects", "ProjectCategory", c => c.String(maxLength: 4000));
            // Every foreign key is dropped before any index, column or table it uses is removed.
            // The database would reject dropping a referenced table, or a column that a constraint
            // still uses.
            DropForeignKey("dbo.CompanyProjectDatas", "Project_ProjectID", "dbo.Projects");
            DropForeignKey("dbo.ProjectLocks", "UserID", "dbo.Users");
            DropForeignKey("dbo.ProjectLocks", "LockID", "dbo.Projects");
            DropForeignKey("dbo.ProjectHeaderFooterImages", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.ProjectHeaderFooterImages", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectHeaderFooterImages", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectHeaderFooterImages", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectHeaderFooterImages", "BinaryImageID", "dbo.BinaryImages");
            // Projects and CompanyProjectDatas reference each other: Projects has three columns
            // pointing at CompanyProjectDatas, and CompanyProjectDatas.Project_ProjectID points
            // back at Projects. Both directions must be dropped before either side's columns can
            // go.
            DropForeignKey("dbo.Projects", "ProjectAuthorID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.Projects", "ProjectAddressID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.Projects", "ClientID", "dbo.CompanyProjectDatas");
            // In ReportCollectionSettings, the ReportCollectionSettingID column itself references
            // ReportCollections, so that key is removed together with the table's user audit keys.
            DropForeignKey("dbo.ReportCollectionSettings", "ReportCollectionSettingID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionSettings", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionSettings", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionSettings", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionLocks", "UserID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionLocks", "LockID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionHeaderFooterImages", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionHeaderFooterImages", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionHeaderFooterImages", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionHeaderFooterImages", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionHeaderFooterImages", "BinaryImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.FolderLocks", "UserID", "dbo.Users");
            DropForeignKey("dbo.FolderLocks", "LockID", "dbo.Folders");
            // The ReportItems to ReportItemStatus key is dropped here, ahead of DropTable on
            // ReportItemStatus. A table that is still referenced by another table's foreign key
            // cannot be dropped.
            DropForeignKey("dbo.ReportItems", "ItemStatusID", "dbo.ReportItemStatus");
            DropForeignKey("dbo.ReportItemStatus", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportItemStatus", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemStatus", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemStatus", "CreatedByID", "dbo.Users");
            // Indexes are dropped only after their foreign keys are gone. Each column index that
            // backs a constraint is removed before its column or table is dropped.
            DropIndex("dbo.ProjectLocks", new[] { "UserID" });
            DropIndex("dbo.ProjectLocks", new[] { "LockID" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "IsDeleted" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "DeletedByID" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "LastModifiedByID" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "CreatedByID" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "BinaryImageID" });
            DropIndex("dbo.ProjectHeaderFooterImages", new[] { "ProjectID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionSettings", new[] { "ReportCollectionSettingID" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "UserID" });
            DropIndex("dbo.ReportCollectionLocks", new[] { "LockID" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "BinaryImageID" });
            DropIndex("dbo.ReportCollectionHeaderFooterImages", new[] { "ReportCollectionID" });
            DropIndex("dbo.FolderLocks", new[] { "UserID" });
            DropIndex("dbo.FolderLocks", new[] { "LockID" });
            DropIndex("dbo.ReportItemStatus", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemStatus", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemStatus", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemStatus", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemStatus", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportItems", new[] { "ItemStatusID" });
            // The three Projects indexes and the Project_ProjectID index are dropped before their
            // columns are removed at the end of the DropColumn run.
            DropIndex("dbo.CompanyProjectDatas", new[] { "Project_ProjectID" });
            DropIndex("dbo.Projects", new[] { "ProjectAddressID" });
            DropIndex("dbo.Projects", new[] { "ProjectAuthorID" });
            DropIndex("dbo.Projects", new[] { "ClientID" });
            // The three IndividualText columns become String() with no maxLength, which means an
            // unbounded text column. No existing values are cut off by this change.
            AlterColumn("dbo.Reports", "IndividualTextEndText", c => c.String());
            AlterColumn("dbo.Reports", "IndividualTextTwoText", c => c.String());
            AlterColumn("dbo.Reports", "IndividualTextOneText", c => c.String());
            // PrintFunction, PrintEmployee and PrintCompany are removed, and PrintSelection, added
            // above, is the only print column of InvolvedEntities that remains.
            DropColumn("dbo.InvolvedEntities", "PrintFunction");
            DropColumn("dbo.InvolvedEntities", "PrintEmployee");
            DropColumn("dbo.InvolvedEntities", "PrintCompany");
            // ItemStatusID can be dropped only because its index and its foreign key to
            // ReportItemStatus were removed earlier.
            DropColumn("dbo.ReportItems", "ItemStatusID");
            DropColumn("dbo.ReportItems", "ReportItemFreeTextRTF");
            DropColumn("dbo.ReportItems", "ReportItemFreeText");
            DropColumn("dbo.ReportCollections", "FooterRTF");
            DropColumn("dbo.ReportCollections", "FooterText");
            DropColumn("dbo.ReportCollections", "HeaderRTF");
            DropColumn("dbo.ReportCollections", "HeaderText");
            DropColumn("dbo.ReportCollections", "CollectionDocumentPath");
            DropColumn("dbo.ReportCollections", "HideCollection");
            DropColumn("dbo.ReportCollections", "EndlessProtocol");
            DropColumn("dbo.ReportCollections", "GlobalReportTitle");
            DropColumn("dbo.Reports", "InviteTextFontSize");
            // Project_ProjectID is dropped here, but CompanyProjectDatas is indexed and keyed to
            // Projects again below through its ProjectID column, which Down does not add.
            DropColumn("dbo.CompanyProjectDatas", "Project_ProjectID");
            DropColumn("dbo.Projects", "FooterRTF");
            DropColumn("dbo.Projects", "FooterText");
            DropColumn("dbo.Projects", "HeaderRTF");
            DropColumn("dbo.Projects", "HeaderText");
            DropColumn("dbo.Projects", "ProjectCodeOfClient");
            DropColumn("dbo.Projects", "ProjectAddressID");
            DropColumn("dbo.Projects", "ProjectAuthorID");
            DropColumn("dbo.Projects", "ClientID");
            // The tables are dropped only after every foreign key into or out of them has been
            // removed above.
            DropTable("dbo.ProjectLocks");
            // removedAnnotations lists the IsDeleted dynamic filter annotation, so the migration
            // records that the annotation is dropped along with the table.
            DropTable("dbo.ProjectHeaderFooterImages",
                removedAnnotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ProjectHeaderFooterImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollectionSettings",
                removedAnnotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportCollectionSetting_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollectionLocks");
            DropTable("dbo.ReportCollectionHeaderFooterImages",
                removedAnnotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportCollectionHeaderFooterImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.FolderLocks");
            // ReportItemStatus is dropped last among these tables. Its incoming key from
            // ReportItems and its outgoing keys to ReportCollections and Users were all removed
            // earlier.
            DropTable("dbo.ReportItemStatus",
                removedAnnotations: new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "DynamicFilter_ReportItemStatus_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // The indexes for the restored font-style columns are created after AddColumn, and
            // before the foreign keys that use those columns.
            CreateIndex("dbo.ReportItems", "StatusTextFontStyleID");
            CreateIndex("dbo.ReportCollections", "ItemFontStyleID");
            CreateIndex("dbo.ReportCollections", "ItemHeaderFontStyleID");
            CreateIndex("dbo.ReportCollections", "RescheduledMarkerFontStyleID");
            // These five indexes on FontStyles cover the soft-delete flag and the four reference
            // columns. The reference columns get foreign keys to Users and Projects below.
            CreateIndex("dbo.FontStyles", "IsDeleted");
            CreateIndex("dbo.FontStyles", "DeletedByID");
            CreateIndex("dbo.FontStyles", "LastModifiedByID");
            CreateIndex("dbo.FontStyles", "CreatedByID");
            CreateIndex("dbo.FontStyles", "ProjectID");
            CreateIndex("dbo.Reports", "InviteTextFontStyleID");
            // The CompanyProjectDatas link to Projects moves from Project_ProjectID to ProjectID,
            // with a new index and a new foreign key.
            CreateIndex("dbo.CompanyProjectDatas", "ProjectID");
            // AddForeignKey calls come last because they need both the referenced table, such as
            // FontStyles or Projects, and the indexed referencing column in place. Rows already
            // present must hold values that match an existing key, or the constraint cannot be
            // created.
            AddForeignKey("dbo.CompanyProjectDatas", "ProjectID", "dbo.Projects", "ProjectID");
            AddForeignKey("dbo.ReportCollections", "RescheduledMarkerFontStyleID", "dbo.FontStyles", "FontStyleID");
            AddForeignKey("dbo.ReportCollections", "ItemHeaderFontStyleID", "dbo.FontStyles", "FontStyleID");
            AddForeignKey("dbo.ReportCollections", "ItemFontStyleID", "dbo.FontStyles", "FontStyleID");
            AddForeignKey("dbo.ReportItems", "StatusTextFontStyleID", "dbo.FontStyles", "FontStyleID");
            AddForeignKey("dbo.Reports", "InviteTextFontStyleID", "dbo.FontStyles", "FontStyleID");
            // The FontStyles foreign keys to Projects and Users are created after the table and
            // its indexes exist. This restores the project and audit links for every font style.
            AddForeignKey("dbo.FontStyles", "ProjectID", "dbo.Projects", "ProjectID");
            AddForeignKey("dbo.FontStyles", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.FontStyles", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.FontStyles", "CreatedByID", "dbo.Users", "UserID");
        }
    }
}
