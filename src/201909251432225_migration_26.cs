using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace Gartetix.GartetixX.Data
{
    [GeneratedCode("EntityFramework.Migrations", "6.3.0")]
    public sealed class migration_26 : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.AgendaProjectDatas", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Agenda", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyProjectDatas", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Companies", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Attributes", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.AttributeOptions", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Users", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Projects", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeProjectDatas", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Departments", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmailDiagnosticRecipients", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmailDiagnostics", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmailDiagnosticDocumentAttachments", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportItemDocuments", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.BinaryDocuments", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportItems", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Chapters", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollections", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionDefaultAgendaTextblocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TextBlockTemplates", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionDefaultMailTextblocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionDefaultTextblocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Folders", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.FolderAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ImageCollections", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ImageCollectionAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Images", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.BinaryImages", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ImageAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Plans", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.PlanAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.PlanCollections", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.PlanCollectionAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.PlanVersions", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Markers", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.MarkerAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionHeaderFooterImages", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportItemStatus", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportCollectionSettings", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateChapters", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateParticipants", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateReportCoreDatas", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateControlDependencies", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateReportItemChains", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateInvolveds", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.TemplateReportItems", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Reports", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.FinalizedReports", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ParticipantMailingItems", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportTextBlocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.InvolvedEntities", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeProjectDataGroups", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportItemAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportItemImages", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Employees", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeFunctions", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Functions", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyFunctions", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeMailAddresses", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeTelephones", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeProjectDataMailAddresses", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.EmployeeProjectDataTelephones", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ProjectHeaderFooterImages", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ProjectAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.QRCodes", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.QRCodeAttributeValues", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.ReportingSettings", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Roles", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.RightsAssignments", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Todoes", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyMailAddresses", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyTelephones", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyProjectDataMailAddresses", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.CompanyProjectDataTelephones", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.AgendaTextBlocks", "Guid", c => c.Guid(nullable: false));
            AddColumn("dbo.Settings", "Guid", c => c.Guid(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Settings", "Guid");
            DropColumn("dbo.AgendaTextBlocks", "Guid");
            DropColumn("dbo.CompanyProjectDataTelephones", "Guid");
            DropColumn("dbo.CompanyProjectDataMailAddresses", "Guid");
            DropColumn("dbo.CompanyTelephones", "Guid");
            DropColumn("dbo.CompanyMailAddresses", "Guid");
            DropColumn("dbo.Todoes", "Guid");
            DropColumn("dbo.RightsAssignments", "Guid");
            DropColumn("dbo.Roles", "Guid");
            DropColumn("dbo.ReportingSettings", "Guid");
            DropColumn("dbo.QRCodeAttributeValues", "Guid");
            DropColumn("dbo.QRCodes", "Guid");
            DropColumn("dbo.ProjectAttributeValues", "Guid");
            DropColumn("dbo.ProjectHeaderFooterImages", "Guid");
            DropColumn("dbo.EmployeeProjectDataTelephones", "Guid");
            DropColumn("dbo.EmployeeProjectDataMailAddresses", "Guid");
            DropColumn("dbo.EmployeeTelephones", "Guid");
            DropColumn("dbo.EmployeeMailAddresses", "Guid");
            DropColumn("dbo.CompanyFunctions", "Guid");
            DropColumn("dbo.Functions", "Guid");
            DropColumn("dbo.EmployeeFunctions", "Guid");
            DropColumn("dbo.EmployeeAttributeValues", "Guid");
            DropColumn("dbo.Employees", "Guid");
            DropColumn("dbo.ReportItemImages", "Guid");
            DropColumn("dbo.ReportItemAttributeValues", "Guid");
            DropColumn("dbo.EmployeeProjectDataGroups", "Guid");
            DropColumn("dbo.InvolvedEntities", "Guid");
            DropColumn("dbo.ReportTextBlocks", "Guid");
            DropColumn("dbo.ReportAttributeValues", "Guid");
            DropColumn("dbo.ParticipantMailingItems", "Guid");
            DropColumn("dbo.FinalizedReports", "Guid");
            DropColumn("dbo.Reports", "Guid");
            DropColumn("dbo.TemplateReportItems", "Guid");
            DropColumn("dbo.TemplateInvolveds", "Guid");
            DropColumn("dbo.TemplateReportItemChains", "Guid");
            DropColumn("dbo.TemplateControlDependencies", "Guid");
            DropColumn("dbo.TemplateReportCoreDatas", "Guid");
            DropColumn("dbo.TemplateParticipants", "Guid");
            DropColumn("dbo.TemplateChapters", "Guid");
            DropColumn("dbo.ReportCollectionSettings", "Guid");
            DropColumn("dbo.ReportCollectionAttributeValues", "Guid");
            DropColumn("dbo.ReportItemStatus", "Guid");
            DropColumn("dbo.ReportCollectionHeaderFooterImages", "Guid");
            DropColumn("dbo.MarkerAttributeValues", "Guid");
            DropColumn("dbo.Markers", "Guid");
            DropColumn("dbo.PlanVersions", "Guid");
            DropColumn("dbo.PlanCollectionAttributeValues", "Guid");
            DropColumn("dbo.PlanCollections", "Guid");
            DropColumn("dbo.PlanAttributeValues", "Guid");
            DropColumn("dbo.Plans", "Guid");
            DropColumn("dbo.ImageAttributeValues", "Guid");
            DropColumn("dbo.BinaryImages", "Guid");
            DropColumn("dbo.Images", "Guid");
            DropColumn("dbo.ImageCollectionAttributeValues", "Guid");
            DropColumn("dbo.ImageCollections", "Guid");
            DropColumn("dbo.FolderAttributeValues", "Guid");
            DropColumn("dbo.Folders", "Guid");
            DropColumn("dbo.ReportCollectionDefaultTextblocks", "Guid");
            DropColumn("dbo.ReportCollectionDefaultMailTextblocks", "Guid");
            DropColumn("dbo.TextBlockTemplates", "Guid");
            DropColumn("dbo.ReportCollectionDefaultAgendaTextblocks", "Guid");
            DropColumn("dbo.ReportCollections", "Guid");
            DropColumn("dbo.Chapters", "Guid");
            DropColumn("dbo.ReportItems", "Guid");
            DropColumn("dbo.BinaryDocuments", "Guid");
            DropColumn("dbo.ReportItemDocuments", "Guid");
            DropColumn("dbo.EmailDiagnosticDocumentAttachments", "Guid");
            DropColumn("dbo.EmailDiagnostics", "Guid");
            DropColumn("dbo.EmailDiagnosticRecipients", "Guid");
            DropColumn("dbo.Departments", "Guid");
            DropColumn("dbo.EmployeeProjectDatas", "Guid");
            DropColumn("dbo.Projects", "Guid");
            DropColumn("dbo.Users", "Guid");
            DropColumn("dbo.AttributeOptions", "Guid");
            DropColumn("dbo.Attributes", "Guid");
            DropColumn("dbo.CompanyAttributeValues", "Guid");
            DropColumn("dbo.Companies", "Guid");
            DropColumn("dbo.CompanyProjectDatas", "Guid");
            DropColumn("dbo.Agenda", "Guid");
            DropColumn("dbo.AgendaProjectDatas", "Guid");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909251432225_migration_26"; }
        }
        
         string IMigrationMetadata.Source
         {
            get { return null; }
         }
        
         string IMigrationMetadata.Target
         {
            get { return Resources.GetString("Target"); }
         }

         private readonly ResourceManager Resources = new ResourceManager(typeof(migration_26));
     }
}
