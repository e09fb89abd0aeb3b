/*
 * An Entity Framework 6 code-first migration that adds an EmployeeDisplayFormat string column of
 * up to 4000 characters to Employees and EmployeeProjectDatas, and creates single-column indexes
 * across many tables. Most of these indexes are on IsDeleted, plus the Short and IsDisabled
 * columns of the company and employee tables. Up applies the change, and Down undoes it by
 * dropping the same indexes in exactly reverse order and then removing the two columns. The
 * IMigrationMetadata members give the migrations runner this migration's identity and the model
 * snapshot it leaves behind.
 */
using System.Data.Entity.Migrations;
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class migration_2 : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        /// <summary>
        /// Passing typeof(migration_2) makes the manager look for a resource set named after the
        /// class's full name, so the companion resource file must keep the same namespace and class
        /// name or the Target lookup fails.
        /// </summary>
        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(migration_2));
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
        {
            // The leading timestamp digits sort this migration after earlier ones, and this exact
            // string is recorded once the migration is applied. Changing it afterwards would make
            // the runner see it as a new pending migration.
            get { return "201607051241326_migration_2"; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
        {
            // No source model snapshot is kept for this migration; only Target is stored.
            get { return null; }
        }
        
        string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
        {
            // This reads the stored model snapshot each time the property is asked for, using the
            // "Target" key in the resource file. The runner uses it as the model state after this
            // migration when checking for pending model changes.
            get { return Resources.GetString("Target"); }
        }
        
        /// <summary>
        /// Every CreateIndex here passes no name, so each index gets the default name built from
        /// its column, for example IX_IsDeleted on dbo.Projects. Down relies on that same default
        /// naming when it drops by column list.
        /// </summary>
        public override void Up()
        {
            // A bounded length maps to nvarchar(4000) on SQL Server rather than nvarchar(max). The
            // same column is added to both tables so their rows carry the same field.
            AddColumn("dbo.Employees", "EmployeeDisplayFormat", c => c.String(maxLength: 4000));
            AddColumn("dbo.EmployeeProjectDatas", "EmployeeDisplayFormat", c => c.String(maxLength: 4000));
            // Each table gets its own IX_IsDeleted, so the same index name repeats across tables.
            // This works because index names only need to be unique within one table.
            CreateIndex("dbo.AttributeOptions", "IsDeleted");
            CreateIndex("dbo.Attributes", "IsDeleted");
            CreateIndex("dbo.Projects", "IsDeleted");
            // Company tables get two more indexes each, on CompanyShort and CompanyIsDisabled. The
            // same pair pattern is used for the employee tables further down.
            CreateIndex("dbo.CompanyProjectDatas", "CompanyShort");
            CreateIndex("dbo.CompanyProjectDatas", "CompanyIsDisabled");
            CreateIndex("dbo.CompanyProjectDatas", "IsDeleted");
            CreateIndex("dbo.Companies", "CompanyShort");
            CreateIndex("dbo.Companies", "CompanyIsDisabled");
            CreateIndex("dbo.Companies", "IsDeleted");
            CreateIndex("dbo.CompanyAttributeValues", "IsDeleted");
            CreateIndex("dbo.CompanyFunctions", "IsDeleted");
            CreateIndex("dbo.Functions", "IsDeleted");
            CreateIndex("dbo.EmployeeFunctions", "IsDeleted");
            // Employees and EmployeeProjectDatas each get three indexes; the new
            // EmployeeDisplayFormat column is left unindexed.
            CreateIndex("dbo.Employees", "EmployeeShort");
            CreateIndex("dbo.Employees", "EmployeeIsDisabled");
            CreateIndex("dbo.Employees", "IsDeleted");
            CreateIndex("dbo.Departments", "IsDeleted");
            CreateIndex("dbo.EmployeeAttributeValues", "IsDeleted");
            CreateIndex("dbo.EmployeeProjectDatas", "EmployeeShort");
            CreateIndex("dbo.EmployeeProjectDatas", "EmployeeIsDisabled");
            CreateIndex("dbo.EmployeeProjectDatas", "IsDeleted");
            CreateIndex("dbo.BinaryImages", "IsDeleted");
            CreateIndex("dbo.EmployeeProjectDataMailAddresses", "IsDeleted");
            CreateIndex("dbo.EmployeeProjectDataTelephones", "IsDeleted");
            CreateIndex("dbo.EmployeeMailAddresses", "IsDeleted");
            CreateIndex("dbo.EmployeeTelephones", "IsDeleted");
            CreateIndex("dbo.CompanyMailAddresses", "IsDeleted");
            CreateIndex("dbo.CompanyTelephones", "IsDeleted");
            CreateIndex("dbo.CompanyProjectDataMailAddresses", "IsDeleted");
            CreateIndex("dbo.CompanyProjectDataTelephones", "IsDeleted");
            CreateIndex("dbo.Folders", "IsDeleted");
            CreateIndex("dbo.FolderAttributeValues", "IsDeleted");
            CreateIndex("dbo.ImageCollections", "IsDeleted");
            CreateIndex("dbo.ImageCollectionAttributeValues", "IsDeleted");
            CreateIndex("dbo.Images", "IsDeleted");
            CreateIndex("dbo.ImageAttributeValues", "IsDeleted");
            CreateIndex("dbo.Plans", "IsDeleted");
            CreateIndex("dbo.PlanAttributeValues", "IsDeleted");
            CreateIndex("dbo.PlanCollections", "IsDeleted");
            CreateIndex("dbo.PlanCollectionAttributeValues", "IsDeleted");
            CreateIndex("dbo.PlanVersions", "IsDeleted");
            CreateIndex("dbo.Markers", "IsDeleted");
            CreateIndex("dbo.ReportCollections", "IsDeleted");
            CreateIndex("dbo.ReportCollectionAttributeValues", "IsDeleted");
            CreateIndex("dbo.Users", "IsDeleted");
            CreateIndex("dbo.Roles", "IsDeleted");
            CreateIndex("dbo.RightsAssignments", "IsDeleted");
            CreateIndex("dbo.ProjectAttributeValues", "IsDeleted");
            CreateIndex("dbo.QRCodes", "IsDeleted");
            CreateIndex("dbo.QRCodeAttributeValues", "IsDeleted");
            CreateIndex("dbo.MarkerAttributeValues", "IsDeleted");
            CreateIndex("dbo.Settings", "IsDeleted");
        }
        
        /// <summary>
        /// Steps run in exactly the reverse order of Up, so each table's indexes are removed before
        /// its columns are dropped. The Employees column, added first, is removed last.
        /// </summary>
        public override void Down()
        {
            // The column array rebuilds the default name IX_IsDeleted for this table. It must
            // match the name Up produced, or the drop fails at rollback.
            DropIndex("dbo.Settings", new[] {"IsDeleted"});
            DropIndex("dbo.MarkerAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.QRCodeAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.QRCodes", new[] {"IsDeleted"});
            DropIndex("dbo.ProjectAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.RightsAssignments", new[] {"IsDeleted"});
            DropIndex("dbo.Roles", new[] {"IsDeleted"});
            DropIndex("dbo.Users", new[] {"IsDeleted"});
            DropIndex("dbo.ReportCollectionAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.ReportCollections", new[] {"IsDeleted"});
            DropIndex("dbo.Markers", new[] {"IsDeleted"});
            DropIndex("dbo.PlanVersions", new[] {"IsDeleted"});
            DropIndex("dbo.PlanCollectionAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.PlanCollections", new[] {"IsDeleted"});
            DropIndex("dbo.PlanAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.Plans", new[] {"IsDeleted"});
            DropIndex("dbo.ImageAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.Images", new[] {"IsDeleted"});
            DropIndex("dbo.ImageCollectionAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.ImageCollections", new[] {"IsDeleted"});
            DropIndex("dbo.FolderAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.Folders", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyProjectDataTelephones", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyProjectDataMailAddresses", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyTelephones", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyMailAddresses", new[] {"IsDeleted"});
            DropIndex("dbo.EmployeeTelephones", new[] {"IsDeleted"});
            DropIndex("dbo.EmployeeMailAddresses", new[] {"IsDeleted"});
            DropIndex("dbo.EmployeeProjectDataTelephones", new[] {"IsDeleted"});
            DropIndex("dbo.EmployeeProjectDataMailAddresses", new[] {"IsDeleted"});
            DropIndex("dbo.BinaryImages", new[] {"IsDeleted"});
            DropIndex("dbo.EmployeeProjectDatas", new[] {"IsDeleted"});
            // For tables with three indexes, they are dropped in reverse of creation: IsDeleted
            // first, then IsDisabled, then Short.
            DropIndex("dbo.EmployeeProjectDatas", new[] {"EmployeeIsDisabled"});
            DropIndex("dbo.EmployeeProjectDatas", new[] {"EmployeeShort"});
            DropIndex("dbo.EmployeeAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.Departments", new[] {"IsDeleted"});
            DropIndex("dbo.Employees", new[] {"IsDeleted"});
            DropIndex("dbo.Employees", new[] {"EmployeeIsDisabled"});
            DropIndex("dbo.Employees", new[] {"EmployeeShort"});
            DropIndex("dbo.EmployeeFunctions", new[] {"IsDeleted"});
            DropIndex("dbo.Functions", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyFunctions", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyAttributeValues", new[] {"IsDeleted"});
            DropIndex("dbo.Companies", new[] {"IsDeleted"});
            DropIndex("dbo.Companies", new[] {"CompanyIsDisabled"});
            DropIndex("dbo.Companies", new[] {"CompanyShort"});
            DropIndex("dbo.CompanyProjectDatas", new[] {"IsDeleted"});
            DropIndex("dbo.CompanyProjectDatas", new[] {"CompanyIsDisabled"});
            DropIndex("dbo.CompanyProjectDatas", new[] {"CompanyShort"});
            DropIndex("dbo.Projects", new[] {"IsDeleted"});
            DropIndex("dbo.Attributes", new[] {"IsDeleted"});
            DropIndex("dbo.AttributeOptions", new[] {"IsDeleted"});
            // Dropping the columns discards every value stored in EmployeeDisplayFormat, so
            // rolling this migration back loses that data.
            DropColumn("dbo.EmployeeProjectDatas", "EmployeeDisplayFormat");
            DropColumn("dbo.Employees", "EmployeeDisplayFormat");
        }
    }
}
