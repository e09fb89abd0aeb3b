using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Gartetix.GartetixX.Data
{
    [System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class migration_25:DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_25));

        string IMigrationMetadata.Id
        {
            get { return "201908291146481_migration_25"; }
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
            AddColumn("dbo.Agenda", "AgendaDocumentNumber", c => c.String(maxLength: 4000));
            AddColumn("dbo.Agenda", "AgendaMeetingPlace", c => c.String(maxLength: 4000));
            AddColumn("dbo.Agenda", "AgendaCompanyID", c => c.Int());
            AddColumn("dbo.ReportCollections", "DefaultAgendaDocumentNumber", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_FontName", c => c.String(maxLength: 4000));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_Size", c => c.Single(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_Bold", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_Italic", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_Underline", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_ForeColorArgb", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Font_ToC_BackColorArgb", c => c.Int(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "RecognizeCoverPageAsSection", c => c.Boolean(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "PrintRootCreationDateInShort", c => c.Boolean(nullable: false));
            CreateIndex("dbo.Agenda", "AgendaCompanyID");
            AddForeignKey("dbo.Agenda", "AgendaCompanyID", "dbo.CompanyProjectDatas", "CompanyProjectDataID");
        }
        public override void Down()
        {
            DropForeignKey("dbo.Agenda", "AgendaCompanyID", "dbo.CompanyProjectDatas");
            DropIndex("dbo.Agenda", new[] { "AgendaCompanyID" });
            DropColumn("dbo.ReportCollectionSettings", "PrintRootCreationDateInShort");
            DropColumn("dbo.ReportCollectionSettings", "RecognizeCoverPageAsSection");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_BackColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_ForeColorArgb");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_Underline");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_Italic");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_Bold");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_Size");
            DropColumn("dbo.ReportCollectionSettings", "Font_ToC_FontName");
            DropColumn("dbo.ReportCollections", "DefaultAgendaDocumentNumber");
            DropColumn("dbo.Agenda", "AgendaCompanyID");
            DropColumn("dbo.Agenda", "AgendaMeetingPlace");
            DropColumn("dbo.Agenda", "AgendaDocumentNumber");
        }
    }
}
