// Eigener Code, im ersten Commit fehlend: Provider-Registrierung für net48 (DbProviderFactories.RegisterFactory gibt es erst ab .NET Core).
using System.Data.Entity;
using System.Data.Entity.SqlServer;
using System.Data.Entity.SqlServerCompact;
using System.Data.SqlServerCe;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Wird von EF6 im Assembly des Kontextes <see cref="Entities"/> gefunden und registriert die Provider für SQL Server und SQL Server Compact.
    /// </summary>
    public class GartetixDbConfiguration : DbConfiguration
    {
        public GartetixDbConfiguration()
        {
            SetProviderServices("System.Data.SqlClient", SqlProviderServices.Instance);
            SetProviderFactory("System.Data.SqlServerCe.4.0", SqlCeProviderFactory.Instance);
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
        }
    }
}
