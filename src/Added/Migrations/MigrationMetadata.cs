// Eigener Code, im ersten Commit fehlend: die Metadaten der Migrationen, deren .Designer.cs dort fehlt.
namespace Gartetix.GartetixX.Data
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    // Target: Modell-Snapshot aus Added/Migrations/Model.restext, eingebettet unter dem Namen jeder Migration (siehe csproj)

    public sealed partial class init : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(init));

        string IMigrationMetadata.Id => "201601191659319_init";

        // Die Migrationen des ersten Commits legen das Grundschema (Users, Projects, ReportItems …) nirgends an:
        // als Quelle von init steht das Modell, so dass EF es vor init automatisch anlegt (AutomaticMigrationsEnabled)
        string IMigrationMetadata.Source => Resources.GetString("Target");

        string IMigrationMetadata.Target => Resources.GetString("Target");
    }

    public partial class migration_0 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_0));

        string IMigrationMetadata.Id => "201602081209271_migration_0";

        string IMigrationMetadata.Source => null;

        string IMigrationMetadata.Target => Resources.GetString("Target");
    }

    public sealed partial class migration_4
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_4));

        // Zeitstempel unbekannt: zwischen migration_2 (201607051241326) und migration_5 (201702030730064) eingeordnet
        string IMigrationMetadata.Id => "201612010000000_migration_4";

        string IMigrationMetadata.Source => null;

        string IMigrationMetadata.Target => Resources.GetString("Target");
    }
}
