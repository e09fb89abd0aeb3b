/*
 * Entity Framework migrations configuration for the Entities context. Schema changes are applied
 * automatically, even when they drop data, and seeding adds nothing.
 */
using System.Data.Entity.Migrations;

namespace Gartetix.GartetixX.Data
{
    internal sealed class Configuration : DbMigrationsConfiguration<Entities>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = true;
        }

        protected override void Seed(Entities context)
        {
        }
    }
}
