/*
 * Schema migration that removes the ReportCollectionTextBlocks table and adds a required
 * IsGartetixXUpgrade flag to TableUpgrades, with Down restoring the table and removing the flag.
 * Up takes the table apart in order: foreign keys, then the indexes on the same columns, then the
 * table itself. Down rebuilds in the reverse order: table, indexes, then keys. The migration's
 * identity and target model come from the other half of this partial class through
 * IMigrationMetadata.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class migration_12 : DbMigration
    {
        /// <summary>
        /// The foreign keys from this table to Users, ReportCollections and TextBlockTemplates are
        /// dropped before the table, so only its own constraints are removed and the referenced
        /// tables stay intact.
        /// </summary>
        public override void Up()
        {
            DropForeignKey("dbo.ReportCollectionTextBlocks", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "IsDeleted" });
            // Because the column is declared non-nullable, every existing TableUpgrades row must
            // end up with a value for it.
            AddColumn("dbo.TableUpgrades", "IsGartetixXUpgrade", c => c.Boolean(nullable: false));
            // The removedAnnotations entry drops the DynamicFilters soft-delete filter on
            // IsDeleted together with the table; Down adds the same key back as an annotation.
            DropTable("dbo.ReportCollectionTextBlocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionTextBlock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
        
        /// <summary>
        /// Only the schema is rebuilt here; rows deleted with the table in Up are not recovered, so
        /// the recreated table starts empty.
        /// </summary>
        public override void Down()
        {
            // The key is an identity column, and only DeletedDate and the three user-reference
            // columns allow nulls.
            CreateTable(
                "dbo.ReportCollectionTextBlocks",
                c => new
                    {
                        ReportCollectionTextBlockID = c.Int(nullable: false, identity: true),
                        ReportCollectionID = c.Int(nullable: false),
                        TextBlockTemplateID = c.Int(nullable: false),
                        DocumentID = c.Int(nullable: false),
                        SortOrder = c.Int(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionTextBlock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportCollectionTextBlockID);
            
            // Any values stored in the flag are lost when the column is dropped.
            DropColumn("dbo.TableUpgrades", "IsGartetixXUpgrade");
            CreateIndex("dbo.ReportCollectionTextBlocks", "IsDeleted");
            CreateIndex("dbo.ReportCollectionTextBlocks", "DeletedByID");
            CreateIndex("dbo.ReportCollectionTextBlocks", "LastModifiedByID");
            CreateIndex("dbo.ReportCollectionTextBlocks", "CreatedByID");
            CreateIndex("dbo.ReportCollectionTextBlocks", "ReportCollectionID");
            CreateIndex("dbo.ReportCollectionTextBlocks", "TextBlockTemplateID");
            // The three audit columns all reference Users.UserID, while DocumentID gets neither an
            // index nor a foreign key.
            AddForeignKey("dbo.ReportCollectionTextBlocks", "TextBlockTemplateID", "dbo.TextBlockTemplates", "TextBlockTemplateID");
            AddForeignKey("dbo.ReportCollectionTextBlocks", "ReportCollectionID", "dbo.ReportCollections", "ReportCollectionID");
            AddForeignKey("dbo.ReportCollectionTextBlocks", "LastModifiedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionTextBlocks", "DeletedByID", "dbo.Users", "UserID");
            AddForeignKey("dbo.ReportCollectionTextBlocks", "CreatedByID", "dbo.Users", "UserID");
        }
    }
}
