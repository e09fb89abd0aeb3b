/*
 * Forward, this schema migration first removes default constraints found on the primary key column
 * of each of three personnel tables that report a State column. It then drops the engineer tables
 * along with their foreign keys and indexes, renames the three state columns to State, drops some
 * transaction and personnel columns, and tightens column types and lengths. Down reverses these
 * steps in the opposite order. It recreates the engineer tables with only their key column,
 * loosens the altered columns, re-adds the dropped columns, renames State back, and rebuilds the
 * indexes and foreign keys. Schema calls queue operations that run in the order written.
 */
using GartetixXEntityLogging;
using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Linq;
using System.Resources;

namespace Gartetix.GartetixX.Data
{
    using System.Text;
    using Gartetix.Enums;

    using System;
    using System.Data.Entity.Migrations;
    
    [global::System.CodeDom.Compiler.GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class migration_43 : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Resource lookup bound to this migration's type; neither Up nor Down reads it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(migration_43));

        /// <summary>
        /// Runs the constraint cleanup, then the schema changes in dependency order: foreign keys,
        /// indexes, renames, column drops and alters, and finally the tables.
        /// </summary>
        public override void Up()
        {
            var columnstate = new[] { "PersonnelTransaction", "PersonnelWorkflow", "Personnel" };
            // Only tables that report a State column go through the cleanup; a table without one
            // is skipped without error.
            foreach (var c in columnstate)
            {
                if (this.ColumnExists(c, "State"))
                {
                    var table = this.GetTable(c);
                    // First throws InvalidOperationException when no column is flagged as primary
                    // key; with several flagged columns only the first one is used.
                    var pkcolumn = table.Columns.Where(s => s.IsPrimaryKey).First().Name;
                    // The query result is read right away to build the drop statements, unlike the
                    // queued schema calls. The filters on t.name and df.name discard unmatched
                    // rows from both left joins, so each returned row has a real table and
                    // constraint name. Single quotes are doubled so a name like a'b stays inside
                    // the string literal as 'a''b'.
                    var result = this.DataSet(@"
                    select t.name as 
	                    tablename, c.name as columnname, df.name as constraintname 
	                    from sys.columns c
		                    left join sys.tables t
			                    on t.object_id = c.object_id
		                    left join sys.default_constraints df
			                    on df.parent_object_id = t.object_id
			                    and df.object_id = c.default_object_id
		                    where t.name = '" + c.Replace("'", "''") + @"'
		                    and c.name = '" + pkcolumn.Replace("'", "''") + @"'
		                    and df.name is not null");
                    // Gathers one alter statement per returned constraint so they can be sent as a
                    // single Sql operation.
                    var builder = new StringBuilder();
                    for (var i = 0; i < result.Rows.Count; i++)
                    {
                        // Closing brackets are doubled so names stay valid inside bracketed
                        // identifiers, e.g. a constraint named DF]x is written as [DF]]x].
                        builder.AppendLine(@"alter table [" + result.Rows[i]["tablename"].ToString().Replace("]", "]]") +
                        "] drop constraint [" + result.Rows[i]["constraintname"].ToString().Replace("]", "]]") + "]");
                    }
                    // With no rows the builder stays empty and no Sql operation is queued for that
                    // table.
                    if (builder.Length > 0)
                    {
                        Sql(builder.ToString());
                    }
                }
            }
            // Foreign keys are removed first because SQL Server refuses to drop a table that a
            // foreign key still references. Each call names the dependent table, its column and
            // the referenced table.
            DropForeignKey("dbo.EngineerContractTypeLinear", "branch_id", "dbo.EngineerBranch");
            DropForeignKey("dbo.EngineerContractTypeLinear", "linear_id", "dbo.EngineerLinear");
            DropForeignKey("dbo.Engineer", "branch_id", "dbo.EngineerBranch");
            DropForeignKey("dbo.Engineer", "person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerContractBalance", "person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerContract", "branch_id", "dbo.EngineerBranch");
            DropForeignKey("dbo.EngineerContract", "linear_id", "dbo.EngineerLinear");
            DropForeignKey("dbo.EngineerContract", "uncollected_person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerContractPerson", "person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerContractPartnershipProposalPerson", "person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerQualificationExtract", "person_id", "dbo.Personnel");
            DropForeignKey("dbo.EngineerContractRules", "branch_id", "dbo.EngineerBranch");
            DropForeignKey("dbo.EngineerContractRules", "linear_id", "dbo.EngineerLinear");
            // Indexes on the former foreign key columns are dropped before their tables; these are
            // the same single-column indexes that Down recreates.
            DropIndex("dbo.EngineerContractTypeLinear", new[] { "branch_id" });
            DropIndex("dbo.EngineerContractTypeLinear", new[] { "linear_id" });
            DropIndex("dbo.Engineer", new[] { "branch_id" });
            DropIndex("dbo.Engineer", new[] { "person_id" });
            DropIndex("dbo.EngineerContractBalance", new[] { "person_id" });
            DropIndex("dbo.EngineerContract", new[] { "branch_id" });
            DropIndex("dbo.EngineerContract", new[] { "linear_id" });
            DropIndex("dbo.EngineerContract", new[] { "uncollected_person_id" });
            DropIndex("dbo.EngineerContractPerson", new[] { "person_id" });
            DropIndex("dbo.EngineerContractPartnershipProposalPerson", new[] { "person_id" });
            DropIndex("dbo.EngineerQualificationExtract", new[] { "person_id" });
            DropIndex("dbo.EngineerContractRules", new[] { "branch_id" });
            DropIndex("dbo.EngineerContractRules", new[] { "linear_id" });
            // The renames must come before the AlterColumn calls below, which address the columns
            // by the new name State; moving them later would make those alters target a column
            // that does not exist yet.
            RenameColumn(table: "dbo.PersonnelTransaction", name: "state_id", newName: "State");
            RenameColumn(table: "dbo.PersonnelWorkflow", name: "StateId", newName: "State");
            RenameColumn(table: "dbo.Personnel", name: "StateId", newName: "State");
            // Dropped columns lose their data; Down adds them back as new, empty columns rather
            // than restoring the old values.
            DropColumn("dbo.PersonnelTransaction", "CreditedEndDate");
            DropColumn("dbo.PersonnelTransaction", "CreditedStartDate");
            DropColumn("dbo.PersonnelTransaction", "DuplicateReference");
            DropColumn("dbo.PersonnelTransaction", "ArchiveReference");
            DropColumn("dbo.PersonnelTransaction", "DocumentReference");
            DropColumn("dbo.Personnel", "StateWork");
            // State becomes a non-nullable byte on all three tables, and Down turns each back into
            // a nullable byte.
            AlterColumn("dbo.PersonnelTransaction", "State", c => c.Byte(nullable: false));
            // These four reference columns get the same String() shape in Down, so only their
            // definitions are reissued.
            AlterColumn("dbo.PersonnelWorkflow", "AccountReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "SafeReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "AccountantReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "InternalReference", c => c.String());
            // EndedOn becomes nullable here, and Down makes it required again.
            AlterColumn("dbo.PersonnelWorkflow", "EndedOn", c => c.DateTime());
            AlterColumn("dbo.PersonnelWorkflow", "State", c => c.Byte(nullable: false));
            // FirstName and LastName become required. Most name columns are capped at 64
            // characters and Children at 512, while Down returns all of them to unbounded,
            // nullable strings.
            AlterColumn("dbo.Personnel", "FirstName", c => c.String(nullable: false, maxLength: 64));
            AlterColumn("dbo.Personnel", "LastName", c => c.String(nullable: false, maxLength: 64));
            AlterColumn("dbo.Personnel", "MaidenName", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "Father", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "Mother", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "MaidenMother", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "MaidenFather", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "Children", c => c.String(maxLength: 512));
            AlterColumn("dbo.Personnel", "Spouse", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "ExtraFirstName", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "ExtraLastName", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "ExtraForm", c => c.String(maxLength: 64));
            AlterColumn("dbo.Personnel", "State", c => c.Byte(nullable: false));
            // Dependents such as EngineerContractTypeLinear, Engineer and EngineerContract are
            // dropped before EngineerLinear and EngineerBranch, the tables they referenced.
            DropTable("dbo.EngineerContractTypeLinear");
            DropTable("dbo.Engineer");
            DropTable("dbo.EngineerContractBalance");
            DropTable("dbo.EngineerContract");
            DropTable("dbo.EngineerContractPerson");
            DropTable("dbo.EngineerContractPartnershipProposalPerson");
            DropTable("dbo.EngineerQualificationExtract");
            DropTable("dbo.EngineerQualification");
            DropTable("dbo.EngineerContractRules");
            DropTable("dbo.EngineerLinear");
            DropTable("dbo.EngineerContractType");
            DropTable("dbo.EngineerBranch");
            DropTable("dbo.EngineerContractReminder");
        }
        
        /// <summary>
        /// Recreates what Up removed in reverse order: tables first so that later index and foreign
        /// key calls have targets, then column changes, then indexes and foreign keys.
        /// </summary>
        public override void Down()
        {
            // Each table returns holding only its key column, with the precision and identity
            // settings shown; none of the rows deleted by Up come back.
            CreateTable(
                "dbo.EngineerContractReminder",
                c => new
                    {
                        id = c.Decimal(nullable: false, precision: 10, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.id);
            
            // The EngineerBranch key is a short without identity, so inserted rows must supply
            // their own id values.
            CreateTable(
                "dbo.EngineerBranch",
                c => new
                    {
                        id = c.Short(nullable: false),
                    })
                .PrimaryKey(t => t.id);
            
            CreateTable(
                "dbo.EngineerContractType",
                c => new
                    {
                        id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.id);
            
            CreateTable(
                "dbo.EngineerLinear",
                c => new
                    {
                        id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.id);
            
            // Unlike its neighbours, EngineerContractRules gets an int identity key named Id.
            CreateTable(
                "dbo.EngineerContractRules",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerQualification",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerQualificationExtract",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerContractPartnershipProposalPerson",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerContractPerson",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerContract",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.EngineerContractBalance",
                c => new
                    {
                        Id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.Engineer",
                c => new
                    {
                        id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.id);
            
            CreateTable(
                "dbo.EngineerContractTypeLinear",
                c => new
                    {
                        id = c.Decimal(nullable: false, precision: 18, scale: 0, identity: true),
                    })
                .PrimaryKey(t => t.id);
            
            // State is made nullable again before being renamed back, mirroring Up, where the
            // rename came before the alter.
            AlterColumn("dbo.Personnel", "State", c => c.Byte());
            AlterColumn("dbo.Personnel", "ExtraForm", c => c.String());
            AlterColumn("dbo.Personnel", "ExtraLastName", c => c.String());
            AlterColumn("dbo.Personnel", "ExtraFirstName", c => c.String());
            AlterColumn("dbo.Personnel", "Spouse", c => c.String());
            AlterColumn("dbo.Personnel", "Children", c => c.String());
            AlterColumn("dbo.Personnel", "MaidenFather", c => c.String());
            AlterColumn("dbo.Personnel", "MaidenMother", c => c.String());
            AlterColumn("dbo.Personnel", "Mother", c => c.String());
            AlterColumn("dbo.Personnel", "Father", c => c.String());
            AlterColumn("dbo.Personnel", "MaidenName", c => c.String());
            AlterColumn("dbo.Personnel", "LastName", c => c.String());
            AlterColumn("dbo.Personnel", "FirstName", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "State", c => c.Byte());
            // Making EndedOn required fails in SQL Server if any row still holds null in it.
            AlterColumn("dbo.PersonnelWorkflow", "EndedOn", c => c.DateTime(nullable: false));
            AlterColumn("dbo.PersonnelWorkflow", "InternalReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "AccountantReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "SafeReference", c => c.String());
            AlterColumn("dbo.PersonnelWorkflow", "AccountReference", c => c.String());
            AlterColumn("dbo.PersonnelTransaction", "State", c => c.Byte());
            // StateWork returns as a non-nullable byte.
            AddColumn("dbo.Personnel", "StateWork", c => c.Byte(nullable: false));
            // These five PersonnelTransaction columns come back nullable and empty.
            AddColumn("dbo.PersonnelTransaction", "DocumentReference", c => c.String());
            AddColumn("dbo.PersonnelTransaction", "ArchiveReference", c => c.String());
            AddColumn("dbo.PersonnelTransaction", "DuplicateReference", c => c.String());
            AddColumn("dbo.PersonnelTransaction", "CreditedStartDate", c => c.DateTime());
            AddColumn("dbo.PersonnelTransaction", "CreditedEndDate", c => c.DateTime());
            // Restores the pre-Up names: StateId on Personnel and PersonnelWorkflow, and state_id
            // on PersonnelTransaction.
            RenameColumn(table: "dbo.Personnel", name: "State", newName: "StateId");
            RenameColumn(table: "dbo.PersonnelWorkflow", name: "State", newName: "StateId");
            RenameColumn(table: "dbo.PersonnelTransaction", name: "State", newName: "state_id");
            // Indexes are queued after the tables are created and before the foreign keys that
            // reference those columns.
            CreateIndex("dbo.EngineerContractRules", "linear_id");
            CreateIndex("dbo.EngineerContractRules", "branch_id");
            CreateIndex("dbo.EngineerQualificationExtract", "person_id");
            CreateIndex("dbo.EngineerContractPartnershipProposalPerson", "person_id");
            CreateIndex("dbo.EngineerContractPerson", "person_id");
            CreateIndex("dbo.EngineerContract", "uncollected_person_id");
            CreateIndex("dbo.EngineerContract", "linear_id");
            CreateIndex("dbo.EngineerContract", "branch_id");
            CreateIndex("dbo.EngineerContractBalance", "person_id");
            CreateIndex("dbo.Engineer", "person_id");
            CreateIndex("dbo.Engineer", "branch_id");
            CreateIndex("dbo.EngineerContractTypeLinear", "linear_id");
            CreateIndex("dbo.EngineerContractTypeLinear", "branch_id");
            // Foreign keys are added last because both the referencing and the referenced tables
            // must exist by then. Keys on Personnel point at its Id column, while keys on the
            // engineer parent tables point at their lowercase id column.
            AddForeignKey("dbo.EngineerContractRules", "linear_id", "dbo.EngineerLinear", "id");
            AddForeignKey("dbo.EngineerContractRules", "branch_id", "dbo.EngineerBranch", "id");
            AddForeignKey("dbo.EngineerQualificationExtract", "person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.EngineerContractPartnershipProposalPerson", "person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.EngineerContractPerson", "person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.EngineerContract", "uncollected_person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.EngineerContract", "linear_id", "dbo.EngineerLinear", "id");
            AddForeignKey("dbo.EngineerContract", "branch_id", "dbo.EngineerBranch", "id");
            AddForeignKey("dbo.EngineerContractBalance", "person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.Engineer", "person_id", "dbo.Personnel", "Id");
            AddForeignKey("dbo.Engineer", "branch_id", "dbo.EngineerBranch", "id");
            AddForeignKey("dbo.EngineerContractTypeLinear", "linear_id", "dbo.EngineerLinear", "id");
            AddForeignKey("dbo.EngineerContractTypeLinear", "branch_id", "dbo.EngineerBranch", "id");
        }
    }
}
