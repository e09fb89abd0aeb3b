/*
 * Builds the EF model of Entities for a SQL Server provider without connecting to a database. It
 * checks that the model compiles and that the EDMX written from it contains the project and report
 * item sets and the soft-delete filter.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    public class ModelTests
    {
        // Baut das Modell von Entities wie EF es tut: jede DbSet-Eigenschaft registriert, dann OnModelCreating
        [DbConfigurationType(typeof(SqlServerConfig))]
        private class ModelProbe : Entities
        {
            public DbModel Build(string aProvider, string aManifestToken)
            {
                var lBuilder = new DbModelBuilder();
                // Each DbSet<T> property contributes its T, so every entity is registered before
                // the mapping code runs.
                foreach (var lProperty in typeof(Entities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                    lBuilder.RegisterEntityType(lProperty.PropertyType.GetGenericArguments()[0]);
                OnModelCreating(lBuilder);
                return lBuilder.Build(new DbProviderInfo(aProvider, aManifestToken));
            }
        }

        [Fact]
        public void EntitiesModel_BuildsAndValidatesForSqlServer()
        {
            DbModel lModel = new ModelProbe().Build("System.Data.SqlClient", "2008");
            // Compile throws on an invalid mapping, so reaching WriteEdmx means the model
            // validated.
            lModel.Compile();
            var lWriter = new StringWriter();
            using (var lXml = XmlWriter.Create(lWriter)) EdmxWriter.WriteEdmx(lModel, lXml);
            string lEdmx = lWriter.ToString();
            Assert.Contains("EntitySet Name=\"Projects\"", lEdmx);
            Assert.Contains("EntitySet Name=\"ReportItems\"", lEdmx);
            // der Soft-Delete-Filter markiert die Tabellen
            Assert.Contains("DynamicFilter_Project_IsDeleted", lEdmx);
        }
    }
}
