/*
 * Adds a DefaultValue text column and a required IsMandatory flag to Attributes, and an
 * EmployeePostTitle to Employees. Down removes them in reverse order.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlTypes;
    
    public partial class migration_1 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Attributes", "DefaultValue", c => c.String(maxLength: 4000));
            // The column is non-nullable, so every existing Attributes row must end up holding a
            // flag value.
            AddColumn("dbo.Attributes", "IsMandatory", c => c.Boolean(nullable: false));
            AddColumn("dbo.Employees", "EmployeePostTitle", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Employees", "EmployeePostTitle");
            DropColumn("dbo.Attributes", "IsMandatory");
            DropColumn("dbo.Attributes", "DefaultValue");
        }
    }
}
