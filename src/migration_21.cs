/*
 * Creates five document-related tables when the migration is applied and drops them again when it
 * is rolled back. Entity Framework's migrator calls Up to move the database forward and Down to
 * move it back, while the other half of this partial class supplies the migration's Id and its
 * Target model resource through IMigrationMetadata. No table declares a foreign key or any index
 * beyond its identity primary key, so the tables do not depend on one another.
 */
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;

namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;

    public sealed partial class migration_21 : DbMigration
    {
        /// <summary>
        /// Each CreateTable call invokes its lambda with a column builder, and every property of
        /// the returned anonymous object becomes a column named after that property. Because all
        /// five tables are new, columns marked nullable: false need no default value for existing
        /// rows.
        /// </summary>
        public override void Up()
        {
            // ID is an identity column, so the database assigns each row's key, and PrimaryKey
            // makes it the table's key. The SORT, CODE and TEXT columns are capped at 4000
            // characters, but LCODE has no maximum length and so gets the provider's unbounded
            // string type. EMPID, RYEAR, INT1, INT2 and MASKEDON may hold null, while the flags
            // and the CREATEDON and MODIFIEDON timestamps may not.
            CreateTable(
                "dbo.DocumentPerspectives",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        SORT = c.String(maxLength: 4000),
                        CODE = c.String(maxLength: 4000),
                        TEXT = c.String(maxLength: 4000),
                        ACTIVE = c.Boolean(nullable: false),
                        LCODE = c.String(),
                        CLOSED = c.Boolean(nullable: false),
                        EMPID = c.Int(),
                        CREATEDON = c.DateTime(nullable: false),
                        MODIFIEDON = c.DateTime(nullable: false),
                        MASKEDON = c.DateTime(),
                        RYEAR = c.Int(),
                        INT1 = c.Int(),
                        INT2 = c.Int(),
                        WEIGHTING = c.Boolean(nullable: false),
                        WEIGHTINGMIN = c.Boolean(nullable: false),
                        WEIGHTINGMAX = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            // The column list matches DocumentPerspectives column for column, including lengths
            // and nullability. A change to one definition without the same change to the other
            // makes the two tables diverge.
            CreateTable(
                "dbo.DocumentPerspectiveLogs",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        SORT = c.String(maxLength: 4000),
                        CODE = c.String(maxLength: 4000),
                        TEXT = c.String(maxLength: 4000),
                        ACTIVE = c.Boolean(nullable: false),
                        LCODE = c.String(),
                        CLOSED = c.Boolean(nullable: false),
                        EMPID = c.Int(),
                        CREATEDON = c.DateTime(nullable: false),
                        MODIFIEDON = c.DateTime(nullable: false),
                        MASKEDON = c.DateTime(),
                        RYEAR = c.Int(),
                        INT1 = c.Int(),
                        INT2 = c.Int(),
                        WEIGHTING = c.Boolean(nullable: false),
                        WEIGHTINGMIN = c.Boolean(nullable: false),
                        WEIGHTINGMAX = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            // DOUBLE1 to DOUBLE3 are built with c.Single, so they are stored as single-precision
            // floats, and UNITPRICE is an integer. FROM and TO are SQL keywords, so any
            // hand-written SQL against these columns must quote them. Unlike the other tables,
            // this one has no SORT, ACTIVE or LCODE columns.
            CreateTable(
                "dbo.DocumentProductLogs",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        CODE = c.String(maxLength: 4000),
                        TEXT = c.String(maxLength: 4000),
                        DOUBLE1 = c.Single(),
                        DOUBLE2 = c.Single(),
                        DOUBLE3 = c.Single(),
                        ADD1 = c.Int(nullable: false),
                        ADD2 = c.Int(nullable: false),
                        FROM = c.DateTime(nullable: false),
                        TO = c.DateTime(nullable: false),
                        SORTORDER = c.DateTime(),
                        QTY = c.Int(),
                        UNITPRICE = c.Int(),
                        INT1 = c.Int(),
                        WEIGHTING = c.Boolean(nullable: false),
                        WEIGHTINGMIN = c.Boolean(nullable: false),
                        WEIGHTINGMAX = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            // Most numeric and date columns here are non-nullable, unlike in the perspective
            // tables. Every insert therefore needs values for EMPID, RYEAR, INT1, INT2, the three
            // float columns, ADD1, ADD2, QTY, UNITPRICE, FROM, TO, DATETIME1 and DATETIME2. Only
            // MASKEDON and SORTORDER may be null among the date columns, and LCODE is again the
            // only string column without a length cap.
            CreateTable(
                "dbo.DocumentProductPerspectiveLogs",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        SORT = c.String(maxLength: 4000),
                        CODE = c.String(maxLength: 4000),
                        TEXT = c.String(maxLength: 4000),
                        ACTIVE = c.Boolean(nullable: false),
                        LCODE = c.String(),
                        REFERENCE = c.String(maxLength: 4000),
                        EMPID = c.Int(nullable: false),
                        RYEAR = c.Int(nullable: false),
                        CREATEDBY = c.String(maxLength: 4000),
                        CREATEDON = c.DateTime(nullable: false),
                        MODIFIEDBY = c.String(maxLength: 4000),
                        MODIFIEDON = c.DateTime(nullable: false),
                        MASKEDON = c.DateTime(),
                        INT1 = c.Int(nullable: false),
                        INT2 = c.Int(nullable: false),
                        DOUBLE1 = c.Single(nullable: false),
                        DOUBLE2 = c.Single(nullable: false),
                        DOUBLE3 = c.Single(nullable: false),
                        ADD1 = c.Int(nullable: false),
                        ADD2 = c.Int(nullable: false),
                        IQIN = c.Boolean(nullable: false),
                        BT = c.Boolean(nullable: false),
                        FROM = c.DateTime(nullable: false),
                        TO = c.DateTime(nullable: false),
                        DATETIME1 = c.DateTime(nullable: false),
                        DATETIME2 = c.DateTime(nullable: false),
                        SORTORDER = c.DateTime(),
                        QTY = c.Int(nullable: false),
                        UNITPRICE = c.Int(nullable: false),
                        WEIGHTING = c.Boolean(nullable: false),
                        WEIGHTINGMIN = c.Boolean(nullable: false),
                        WEIGHTINGMAX = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
            // The column list is identical to DocumentProductPerspectiveLogs, including every
            // nullability setting. As with the perspective pair, any change has to be made in both
            // places to keep the tables alike.
            CreateTable(
                "dbo.DocumentRunningCostLogs",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        SORT = c.String(maxLength: 4000),
                        CODE = c.String(maxLength: 4000),
                        TEXT = c.String(maxLength: 4000),
                        ACTIVE = c.Boolean(nullable: false),
                        LCODE = c.String(),
                        REFERENCE = c.String(maxLength: 4000),
                        EMPID = c.Int(nullable: false),
                        RYEAR = c.Int(nullable: false),
                        CREATEDBY = c.String(maxLength: 4000),
                        CREATEDON = c.DateTime(nullable: false),
                        MODIFIEDBY = c.String(maxLength: 4000),
                        MODIFIEDON = c.DateTime(nullable: false),
                        MASKEDON = c.DateTime(),
                        INT1 = c.Int(nullable: false),
                        INT2 = c.Int(nullable: false),
                        DOUBLE1 = c.Single(nullable: false),
                        DOUBLE2 = c.Single(nullable: false),
                        DOUBLE3 = c.Single(nullable: false),
                        ADD1 = c.Int(nullable: false),
                        ADD2 = c.Int(nullable: false),
                        IQIN = c.Boolean(nullable: false),
                        BT = c.Boolean(nullable: false),
                        FROM = c.DateTime(nullable: false),
                        TO = c.DateTime(nullable: false),
                        DATETIME1 = c.DateTime(nullable: false),
                        DATETIME2 = c.DateTime(nullable: false),
                        SORTORDER = c.DateTime(),
                        QTY = c.Int(nullable: false),
                        UNITPRICE = c.Int(nullable: false),
                        WEIGHTING = c.Boolean(nullable: false),
                        WEIGHTINGMIN = c.Boolean(nullable: false),
                        WEIGHTINGMAX = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
        }
        
        /// <summary>
        /// Rolling back drops the tables in the reverse of the order in which Up creates them. No
        /// foreign keys link the tables, so the drops would also succeed in any other order.
        /// </summary>
        public override void Down()
        {
            // Dropping a table deletes all of its rows along with it, so rolling back past this
            // migration loses every log entry these tables hold.
            DropTable("dbo.DocumentRunningCostLogs");
            DropTable("dbo.DocumentProductPerspectiveLogs");
            DropTable("dbo.DocumentProductLogs");
            DropTable("dbo.DocumentPerspectiveLogs");
            // DocumentPerspectives is created first in Up and is dropped last here, which keeps
            // the rollback an exact mirror of Up.
            DropTable("dbo.DocumentPerspectives");
        }
    }
}
