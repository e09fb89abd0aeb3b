namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class migration_27 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_27));
        
        string IMigrationMetadata.Id
        {
            get { return "202110010853140_migration_27"; }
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
                        "dbo.Document",
                        c => new
                            {
                                DocumentID = c.Int(nullable: false, identity: true),
                                ParentID = c.Int(nullable: false),
                                Name = c.String(maxLength: 4000),
                                Description = c.String(maxLength: 4000),
                                Remark = c.String(maxLength: 4000),
                                CategoryID = c.Int(),
                                StatusID = c.Int(nullable: false),
                                RowGuid = c.Guid(nullable: false),
                                CreatedDate = c.DateTime(nullable: false),
                                ModifiedDate = c.DateTime(nullable: false),
                                DeletedDate = c.DateTime(),
                                CreatedByID = c.Int(),
                                ModifiedByID = c.Int(),
                                DeletedByID = c.Int(),
                                Active = c.Boolean(nullable: false),
                                Locked = c.Boolean(nullable: false),
                                Deleted = c.Boolean(nullable: false),
                            })
                .PrimaryKey(t => t.DocumentID);
            
            CreateTable(
                        "dbo.TestReport",
                        c => new
                            {
                                TestReportID = c.Int(nullable: false),
                                SpecTest = c.Boolean(nullable: false),
                                SpecRemark = c.String(maxLength: 4000),
                                BatchTest = c.Boolean(nullable: false),
                                BatchIndividual = c.Boolean(nullable: false),
                                BatchAverage = c.Boolean(nullable: false),
                                BatchRemark = c.String(maxLength: 4000),
                                Revision = c.String(maxLength: 4000),
                                Notes = c.String(maxLength: 4000),
                                RevisionDate = c.DateTime(nullable: false),
                                IssueDate = c.DateTime(nullable: false),
                                IssueDateInvert = c.DateTime(nullable: false),
                                IssuedByID = c.Int(nullable: false),
                                ApprovedByID = c.Int(nullable: false),
                                RevisedByID = c.Int(nullable: false),
                                Approved = c.Boolean(nullable: false),
                                Issued = c.Boolean(nullable: false),
                                Control = c.Boolean(nullable: false),
                            })
                .PrimaryKey(t => t.TestReportID)
                .ForeignKey("dbo.Employee", t => t.ApprovedByID)
                .ForeignKey("dbo.Employee", t => t.IssuedByID)
                .ForeignKey("dbo.Employee", t => t.RevisedByID)
                .ForeignKey("dbo.Order", t => t.TestReportID)
                .Index(t => t.TestReportID)
                .Index(t => t.IssuedByID)
                .Index(t => t.ApprovedByID)
                .Index(t => t.RevisedByID);
            
        }
    }
}
