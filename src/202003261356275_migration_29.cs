namespace Gartetix.GartetixX.Data {
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    /// <inheritdoc />
    [GeneratedCode("EntityFramework.Migrations", "6.4.0")]
    public sealed class migration_29 : DbMigration, IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_29));

        string IMigrationMetadata.Id {
            get { return "202003261356275_migration_29"; }
        }

        string IMigrationMetadata.Source {
            get { return null; }
        }

        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }

        /// <inheritdoc />
        public override void Up() {
            CreateTable(
                                    "dbo.TaskItemAttributeValues",
                                    c => new
                                              {
                                                  TaskItemAttributeValueID = c.Int(nullable: false, identity: true),
                                                  AttributeID = c.Int(nullable: false),
                                                  AttributeValueString = c.String(),
                                                  TaskItemID = c.Int(nullable: false),
                                                  RecordGuid = c.Guid(nullable: false),
                                                  Timestamp = c.DateTime(nullable: false),
                                                  LastActionDate = c.DateTime(nullable: false),
                                                  DeletedDate = c.DateTime(),
                                                  CreatedByID = c.Int(),
                                                  LastModifiedByID = c.Int(),
                                                  DeletedByID = c.Int(),
                                                  AttributeValueBool = c.Boolean(nullable: false),
                                                  IsVisible = c.Boolean(nullable: false),
                                                  IsDeleted = c.Boolean(nullable: false),
                                              },
                                    annotations: new Dictionary<string, object>
                                              {
                                                  { "DynamicFilter_TaskItemAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                                              })
                            .PrimaryKey(t => t.TaskItemAttributeValueID)
                            .ForeignKey("dbo.Attributes", t => t.AttributeID)
                            .ForeignKey("dbo.Users", t => t.CreatedByID)
                            .ForeignKey("dbo.Users", t => t.DeletedByID)
                            .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                            .ForeignKey("dbo.TaskItems", t => t.TaskItemID)
                            .Index(t => t.TaskItemID)
                            .Index(t => t.AttributeID)
                            .Index(t => t.CreatedByID)
                            .Index(t => t.LastModifiedByID)
                            .Index(t => t.DeletedByID)
                            .Index(t => t.IsDeleted);
            
            AddColumn("dbo.Attributes", "IsTaskItem", c => c.Boolean(nullable: false));
        }

        /// <inheritdoc />
        public override void Down() {
            DropForeignKey("dbo.TaskItemAttributeValues", "TaskItemID", "dbo.TaskItems");
            DropForeignKey("dbo.TaskItemAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemAttributeValues", "AttributeID", "dbo.Attributes");
            DropIndex("dbo.TaskItemAttributeValues", new[] { "IsDeleted" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "TaskItemID" });
            DropColumn("dbo.Attributes", "IsTaskItem");
            DropTable("dbo.TaskItemAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TaskItemAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
