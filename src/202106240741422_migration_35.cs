namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.3.0")]
    public sealed class migration_35 : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_35));
        
        string IMigrationMetadata.Id
        {
            get { return "202106240741422_migration_35"; }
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
            AddColumn("dbo.TaskItems", "InternalAnnotation", c => c.String(maxLength: 4000, unicode: true));
            AddColumn("dbo.TaskItems", "InternalAnnotationRTF", c => c.String(unicode: true));
        }
        
        public override void Down()
        {
            DropColumn("dbo.TaskItems", "InternalAnnotationRTF");
            DropColumn("dbo.TaskItems", "InternalAnnotation");
        }
    }
}
