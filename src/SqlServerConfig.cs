/*
 * Registers SqlClient as the default connection factory and provider services, plus the SQL
 * Compact 4.0 provider factory and services, under the invariant name DataStore uses.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Data.Entity.SqlServerCompact;
using System.Data.SqlServerCe;

namespace Gartetix.GartetixX.Data
{
    public class SqlServerConfig : DbConfiguration
    {
        public SqlServerConfig()
        {
            SetDefaultConnectionFactory(new SqlConnectionFactory());
            SetProviderServices("System.Data.SqlClient", SqlProviderServices.Instance);
            SetProviderFactory("System.Data.SqlServerCe.4.0", SqlCeProviderFactory.Instance);
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }
}
