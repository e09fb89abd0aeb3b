namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class migration_16 : DbMigration
    {
        public override void Up()
        {
            // The default gives existing rows false.
            AddColumn("dbo.Todoes", "Finished", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Todoes", "Finished");
        }
    }
}
