namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using System.Resources;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class migration_43 : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropColumn("dbo.r_boat_checklist_report", "int_boat_status_id");
            DropColumn("dbo.r_boat_checklist_report", "int_dischage_port_id");
            DropColumn("dbo.r_boat_checklist_report", "int_load_port_id");
            DropColumn("dbo.r_boat_checklist_report", "str_booking_ref");
            DropColumn("dbo.r_boat_checklist_report", "str_origin_shipper");
            DropColumn("dbo.r_boat_checklist_report", "str_dest_consignee");
            DropColumn("dbo.r_boat_checklist_report", "dt_shipment_start");
            DropColumn("dbo.r_boat_checklist_report", "dt_shipment_end");
            DropColumn("dbo.r_boat_checklist_report", "int_pattern_id");
        }
        
        public override void Down()
        {
            AddColumn("dbo.r_boat_checklist_report", "int_pattern_id", c => c.Int());
            AddColumn("dbo.r_boat_checklist_report", "dt_shipment_end", c => c.DateTime());
            AddColumn("dbo.r_boat_checklist_report", "dt_shipment_start", c => c.DateTime());
            AddColumn("dbo.r_boat_checklist_report", "str_dest_consignee", c => c.String(maxLength: 50));
            AddColumn("dbo.r_boat_checklist_report", "str_origin_shipper", c => c.String(maxLength: 50));
            AddColumn("dbo.r_boat_checklist_report", "str_booking_ref", c => c.String(maxLength: 50));
            AddColumn("dbo.r_boat_checklist_report", "int_load_port_id", c => c.Int());
            AddColumn("dbo.r_boat_checklist_report", "int_dischage_port_id", c => c.Int());
            AddColumn("dbo.r_boat_checklist_report", "int_boat_status_id", c => c.Int());
        }
    }
}
