/*
 * Adds an optional EmployeePostTitle to EmployeeProjectDatas, matching the column migration_1
 * added to Employees. Down drops it, discarding the stored titles.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlTypes;
    
    public partial class migration_1_1 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.EmployeeProjectDatas", "EmployeePostTitle", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EmployeeProjectDatas", "EmployeePostTitle");
        }
    }
}
