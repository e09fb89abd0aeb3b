/*
 * Subclasses the Entity Framework SQL Server migration SQL generator without overriding anything,
 * so it generates exactly as the base does.
 */
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using System.Data.Entity.SqlServer;

namespace Gartetix.GartetixX.Data
{
    public class CustomSqlServerMigrationSqlGenerator : SqlServerMigrationSqlGenerator
    {
    }
}
