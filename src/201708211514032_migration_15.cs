/*
 * Adds storage for email diagnostics: one parent row per diagnostic, tied to a report and a user,
 * with child rows for recipients and for document attachments that both point back to it. Up
 * creates the three tables with their primary keys, foreign keys and one index per foreign-key
 * column. Down undoes this in the reverse order: foreign keys first, then indexes, then tables.
 * The partial class's metadata supplies the migration Id and reads the Target model snapshot from
 * resources.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_15 : DbMigration
    {
        public override void Up()
        {
            // Each recipient must belong to a diagnostic, but EmployeeProjectDataID is nullable,
            // so a recipient row can exist without a linked project-data record.
            CreateTable(
                "dbo.EmailDiagnosticRecipients",
                c => new
                    {
                        EmailDiagnosticRecipientID = c.Int(nullable: false, identity: true),
                        EmailDiagnosticID = c.Int(nullable: false),
                        EmployeeProjectDataID = c.Int(),
                        ErrorMessage = c.String(maxLength: 4000),
                        IsSent = c.Boolean(nullable: false),
                        ProcessRemarks = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.EmailDiagnosticRecipientID)
                .ForeignKey("dbo.EmailDiagnostics", t => t.EmailDiagnosticID)
                .ForeignKey("dbo.EmployeeProjectDatas", t => t.EmployeeProjectDataID)
                .Index(t => t.EmailDiagnosticID)
                .Index(t => t.EmployeeProjectDataID);
            
            // ReportID and UserID are required, while SentDate may be null, so a diagnostic row
            // can exist with no send date. ProcessRemarks and ErrorDeveloperRemarks have no length
            // limit, unlike the other string columns, which are capped at 4000.
            CreateTable(
                "dbo.EmailDiagnostics",
                c => new
                    {
                        EmailDiagnosticID = c.Int(nullable: false, identity: true),
                        ReportID = c.Int(nullable: false),
                        UserID = c.Int(nullable: false),
                        SentDate = c.DateTime(),
                        ErrorMessage = c.String(maxLength: 4000),
                        ProcessRemarks = c.String(),
                        ErrorDeveloperRemarks = c.String(),
                        Subject = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.EmailDiagnosticID)
                .ForeignKey("dbo.Reports", t => t.ReportID)
                .ForeignKey("dbo.Users", t => t.UserID)
                .Index(t => t.UserID)
                .Index(t => t.ReportID);
            
            // Every attachment needs a parent diagnostic, but ReportItemDocumentID is optional, so
            // a row can record a FileName with no linked document. Include and Exists are required
            // flags.
            CreateTable(
                "dbo.EmailDiagnosticDocumentAttachments",
                c => new
                    {
                        EmailDiagnosticDocumentAttachmentID = c.Int(nullable: false, identity: true),
                        EmailDiagnosticID = c.Int(nullable: false),
                        ReportItemDocumentID = c.Int(),
                        FileName = c.String(maxLength: 4000),
                        Include = c.Boolean(nullable: false),
                        Exists = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.EmailDiagnosticDocumentAttachmentID)
                .ForeignKey("dbo.ReportItemDocuments", t => t.ReportItemDocumentID)
                .ForeignKey("dbo.EmailDiagnostics", t => t.EmailDiagnosticID)
                .Index(t => t.EmailDiagnosticID)
                .Index(t => t.ReportItemDocumentID);
            
        }
        
        /// <summary>
        /// Every foreign key is dropped before any table, because a table can't be dropped while
        /// another table's constraint still references it.
        /// </summary>
        public override void Down()
        {
            DropForeignKey("dbo.EmailDiagnosticRecipients", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.EmailDiagnostics", "UserID", "dbo.Users");
            // These two constraints are the ones that reference EmailDiagnostics. Removing them
            // here is what lets the later DropTable on EmailDiagnostics succeed.
            DropForeignKey("dbo.EmailDiagnosticRecipients", "EmailDiagnosticID", "dbo.EmailDiagnostics");
            DropForeignKey("dbo.EmailDiagnosticDocumentAttachments", "EmailDiagnosticID", "dbo.EmailDiagnostics");
            DropForeignKey("dbo.EmailDiagnosticDocumentAttachments", "ReportItemDocumentID", "dbo.ReportItemDocuments");
            DropForeignKey("dbo.EmailDiagnostics", "ReportID", "dbo.Reports");
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "ReportItemDocumentID" });
            DropIndex("dbo.EmailDiagnosticDocumentAttachments", new[] { "EmailDiagnosticID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "ReportID" });
            DropIndex("dbo.EmailDiagnostics", new[] { "UserID" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.EmailDiagnosticRecipients", new[] { "EmailDiagnosticID" });
            // No constraints remain at this point, so these three tables can be dropped in any
            // order.
            DropTable("dbo.EmailDiagnosticDocumentAttachments");
            DropTable("dbo.EmailDiagnostics");
            DropTable("dbo.EmailDiagnosticRecipients");
        }
    }
}
