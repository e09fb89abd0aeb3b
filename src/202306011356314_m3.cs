/*
 * Entity Framework migration that adds a nullable CPassword string column of up to 64 characters
 * to dbo.Employee and removes it on rollback.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;

    public partial class migration_3 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Employee", "CPassword", c => c.String(maxLength: 64));
        }

        public override void Down()
        {
            // Rolling back loses any values stored in this column.
            DropColumn("dbo.Employee", "CPassword");
        }
    }
}
