namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.3.0")]
    public sealed class migration_36 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_36));
        
        string IMigrationMetadata.Id
        {
            get { return "202106281329574_migration_36"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "dbo.StoredDocuments",
                c => new
                    {
                        StoredDocumentID = c.Int(nullable: false, identity: true),
                        StoredDocumentBinaryID = c.Int(),
                        CreatedByID = c.Int(),
                        DeletedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        ContainerID = c.Int(nullable: false),
                        IndexID = c.Int(nullable: false),
                        StoredDocumentName = c.String(),
                        StoredDocumentVersion = c.Single(nullable: false),
                        StoredDocumentPath = c.String(),
                        StoredDocumentTypeDescription = c.String(),
                        StoredDocumentMimeType = c.String(),
                        StoredDocumentGuid = c.Guid(nullable: false),
                        CreatedDate = c.DateTime(nullable: false),
                        ModifiedDate = c.DateTime(nullable: false),
                        Deleted = c.DateTime(),
                        ProjectID = c.Int(),
                        ReportID = c.Int(),
                        ReportCollectionID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsDistributed = c.Boolean(nullable: false),
                        IsNew = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StoredDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.StoredDocumentID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Projects", t => t.ProjectID)
                .ForeignKey("dbo.Reports", t => t.ReportID)
                .ForeignKey("dbo.ReportCollections", t => t.ReportCollectionID)
                .ForeignKey("dbo.BinaryDocuments", t => t.StoredDocumentBinaryID)
                .Index(t => t.StoredDocumentBinaryID)
                .Index(t => t.ReportCollectionID)
                .Index(t => t.ReportID)
                .Index(t => t.ProjectID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.StoredDocuments", "StoredDocumentBinaryID", "dbo.BinaryDocuments");
            DropForeignKey("dbo.StoredDocuments", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.StoredDocuments", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.StoredDocuments", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.StoredDocuments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.StoredDocuments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.StoredDocuments", "CreatedByID", "dbo.Users");
            DropIndex("dbo.StoredDocuments", new[] { "IsDeleted" });
            DropIndex("dbo.StoredDocuments", new[] { "DeletedByID" });
            DropIndex("dbo.StoredDocuments", new[] { "LastModifiedByID" });
            DropIndex("dbo.StoredDocuments", new[] { "CreatedByID" });
            DropIndex("dbo.StoredDocuments", new[] { "ProjectID" });
            DropIndex("dbo.StoredDocuments", new[] { "ReportID" });
            DropIndex("dbo.StoredDocuments", new[] { "ReportCollectionID" });
            DropIndex("dbo.StoredDocuments", new[] { "StoredDocumentBinaryID" });
            DropTable("dbo.StoredDocuments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_StoredDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            
        }
    }
}
