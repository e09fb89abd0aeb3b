/*
 * Builds column definitions for an Entity Framework code-based migration. Each method of the
 * nested helper takes the ColumnBuilder that EF supplies to a column lambda and returns a
 * ColumnModel that describes one column's type and nullability. The helper keeps no state, so its
 * methods can be called in any order and each result depends only on the builder passed in. Most
 * definitions are integers: six forbid nulls and the rest leave nullability unset. Two definitions
 * are strings, and one of them is capped at 4000 characters.
 */
namespace Gartetix.GartetixX.Data
{
using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

public sealed partial class migration_3 : DbMigration, IMigrationMetadata
{
private sealed partial class gf
{
/// <summary>
/// Passing nullable: false sets IsNullable to false on the returned model, which asks for a NOT
/// NULL column. eev, eew and eex are identical, so they yield three integer columns of the same
/// shape.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel eev(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
internal System.Data.Entity.Migrations.Model.ColumnModel eew(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
internal System.Data.Entity.Migrations.Model.ColumnModel eex(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
/// <summary>
/// Calling Int with no arguments leaves IsNullable null rather than false, so no NOT NULL
/// constraint is requested. eey through efy all build this same integer shape. The only thing that
/// tells them apart is which method a caller picks.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel eey(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel eez(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efa(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efb(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efc(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efd(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efe(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel eff(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efg(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efh(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efi(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efj(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efk(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efl(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efm(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efn(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efo(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efp(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efq(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efr(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efs(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel eft(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efu(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efv(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efw(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efx(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel efy(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
/// <summary>
/// This string column sets no maxLength, so its length stays unset. ege below differs by recording
/// an explicit limit of 4000.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel efz(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.String(); }
/// <summary>
/// ega, egb and egc go back to the plain integer shape that leaves nullability unset.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel ega(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel egb(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
internal System.Data.Entity.Migrations.Model.ColumnModel egc(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
/// <summary>
/// This definition forbids nulls, like eev. egd, egf and egh repeat this non-nullable integer
/// shape, with the bounded string and one plain integer placed between them.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel egd(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
/// <summary>
/// This is the bounded string. The returned ColumnModel carries MaxLength 4000, so a longer value
/// cannot fit the column. Nullability is left unset here too.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel ege(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.String(maxLength: 4000); }
internal System.Data.Entity.Migrations.Model.ColumnModel egf(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
/// <summary>
/// egg is the one integer between the last two non-nullable definitions that leaves nullability
/// unset.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel egg(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(); }
/// <summary>
/// This is the last definition in the helper. Like egd and egf, it produces a non-nullable integer
/// column.
/// </summary>
internal System.Data.Entity.Migrations.Model.ColumnModel egh(System.Data.Entity.Migrations.Builders.ColumnBuilder c) { return c.Int(nullable: false); }
}
}
}
