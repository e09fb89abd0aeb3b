/*
 * Reverses the link between EmployeeProjectDatas and ReportInvitations. Up removes the
 * ReportInvitation_ReportInvitationID foreign key column from EmployeeProjectDatas and gives
 * ReportInvitations a required EmployeeProjectDataID foreign key, plus invitation period, comment,
 * sorting and type columns. Down restores the earlier shape, undoing each step in mirror order.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_20 : DbMigration
    {
        public override void Up()
        {
            // The index and foreign key on the old column are removed first, because the column
            // cannot be dropped while they still depend on it.
            DropIndex("dbo.EmployeeProjectDatas", new[] { "ReportInvitation_ReportInvitationID" });
            DropForeignKey("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", "dbo.ReportInvitations");
            AddColumn("dbo.ReportInvitations", "EmployeeProjectDataID", c => c.Int(nullable: false));
            AddColumn("dbo.ReportInvitations", "InvitationDateTimeFrom", c => c.DateTime());
            AddColumn("dbo.ReportInvitations", "InvitationDateTimeTill", c => c.DateTime());
            AddColumn("dbo.ReportInvitations", "Comment", c => c.String());
            AddColumn("dbo.ReportInvitations", "SortingNumber", c => c.Int(nullable: false));
            AddColumn("dbo.ReportInvitations", "InvitationType", c => c.Int(nullable: false));
            // The constraint and index are created only after the column they cover has been added
            // above.
            AddForeignKey("dbo.ReportInvitations", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas", "EmployeeProjectDataID");
            CreateIndex("dbo.ReportInvitations", "EmployeeProjectDataID");
            DropColumn("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID");
        }
        
        public override void Down()
        {
            // The old column comes back as nullable, so existing rows need no value; its foreign
            // key and index are re-added last.
            AddColumn("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", c => c.Int());
            // The constraint and index go before the column drop below, which would fail while
            // they still reference it.
            DropForeignKey("dbo.ReportInvitations", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropIndex("dbo.ReportInvitations", new[] { "EmployeeProjectDataID" });
            DropColumn("dbo.ReportInvitations", "InvitationType");
            DropColumn("dbo.ReportInvitations", "SortingNumber");
            DropColumn("dbo.ReportInvitations", "Comment");
            DropColumn("dbo.ReportInvitations", "InvitationDateTimeTill");
            DropColumn("dbo.ReportInvitations", "InvitationDateTimeFrom");
            DropColumn("dbo.ReportInvitations", "EmployeeProjectDataID");
            AddForeignKey("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID", "dbo.ReportInvitations", "ReportInvitationID");
            CreateIndex("dbo.EmployeeProjectDatas", "ReportInvitation_ReportInvitationID");
        }
    }
}
