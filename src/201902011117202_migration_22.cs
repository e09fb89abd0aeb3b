namespace Gartetix.GartetixX.Data {
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class migration_22 : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id => "201902011117202_migration_22";
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source => null;
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target => Resources.GetString("Target");
        readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(migration_22));

        public migration_22() { }
    }
}
