namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class migration_9 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_9));
        
        string IMigrationMetadata.Id
        {
            get { return "201703230844420_migration_9"; }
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
            AddColumn("dbo.Reports", "MeetingDate", c => c.DateTime());
            AddColumn("dbo.Reports", "FollowUpMeetingDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Reports", "FollowUpMeetingDate");
            DropColumn("dbo.Reports", "MeetingDate");
        }
    }
}
