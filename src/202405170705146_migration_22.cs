namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class migration_22 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(migration_22));
        
        string IMigrationMetadata.Id
        {
            get { return "202405170705146_migration_22"; }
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
                "dbo.STHs",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Reference = c.String(),
                        RunQC = c.Boolean(nullable: false, defaultValue: false),
                        ReportPath = c.String(maxLength: 4000),
                        NoPrintReport = c.Boolean(nullable: false, defaultValue: false),
                        PrintReportFileName = c.String(maxLength: 4000),
                        UpdateDate = c.DateTime(nullable: false),
                        InsertDate = c.DateTime(nullable: false),
                        ReportInsert = c.DateTime(nullable: false),
                        PackageID = c.Int(nullable: false),
                        UserForAuthorizationID = c.Int(nullable: false),
                        ModuleID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.STSections",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Reference = c.String(),
                        SectionName = c.String(),
                        UpdateDate = c.DateTime(nullable: false),
                        InsertDate = c.DateTime(nullable: false),
                        STHeadingID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID)
                .ForeignKey("dbo.STHs", t => t.STHeadingID)
                .Index(t => t.STHeadingID);
            
            CreateTable(
                "dbo.STPackages",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Reference = c.String(),
                        Description = c.String(),
                        UpdateDate = c.DateTime(nullable: false),
                        InsertDate = c.DateTime(nullable: false),
                        ModuleID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            CreateTable(
                "dbo.STSubSections",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Reference = c.String(),
                        SubSectionName = c.String(),
                        ChildSetCode = c.String(),
                        UpdateDate = c.DateTime(nullable: false),
                        InsertDate = c.DateTime(nullable: false),
                        STSectionID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ID)
                .ForeignKey("dbo.STSections", t => t.STSectionID)
                .Index(t => t.STSectionID);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.STSections", "STHeadingID", "dbo.STHs");
            DropForeignKey("dbo.STSubSections", "STSectionID", "dbo.STSections");
            DropIndex("dbo.STSubSections", new[] { "STSectionID" });
            DropIndex("dbo.STSections", new[] { "STHeadingID" });
            DropTable("dbo.STSubSections");
            DropTable("dbo.STPackages");
            DropTable("dbo.STSections");
            DropTable("dbo.STHs");
        }
    }
}
