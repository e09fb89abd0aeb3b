/*
 * Defines, inside an Entity Framework DbMigration class, a nested helper whose 65 methods each
 * turn a ColumnBuilder into one ColumnModel. The methods follow a fixed five-step cycle of
 * DateTime, String, DateTime, String and non-nullable Int, and that cycle repeats thirteen times
 * from hug to hws. Each method has the Func<ColumnBuilder, ColumnModel> shape that DbMigration's
 * column lambdas accept. None reads or writes shared state, so the methods can run in any order
 * and any number of times.
 */
namespace Gartetix.GartetixX.Data
{
	using System;
	using System.Data.Entity.Migrations;
	using System.Data.Entity.Migrations.Builders;
	using System.Data.Entity.Migrations.Infrastructure;
	using System.Data.Entity.Migrations.Model;
	public sealed partial class migration_43 : DbMigration, IMigrationMetadata
	{
		private sealed partial class ht
		{
			/// <summary>
			/// Calls DateTime with no arguments, so nullability, precision and default value are
			/// left to the builder's own defaults. This opens each five-method cycle, and the same
			/// shape recurs at hul, huq, huv and every fifth method after.
			/// </summary>
			internal ColumnModel hug(ColumnBuilder c) {
				return c.DateTime();
			}
			
			/// <summary>
			/// Caps the string at 4000 characters and passes no fixedLength, unicode or nullable
			/// argument, so those follow the builder's defaults. Each string slot has its own
			/// method, so changing the cap here alters only this column.
			/// </summary>
			internal ColumnModel huh(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			/// <summary>
			/// Identical to hug. The third slot of every cycle repeats the first, giving two
			/// DateTime columns per cycle.
			/// </summary>
			internal ColumnModel hui(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel huj(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			/// <summary>
			/// Passing nullable false makes the column require a value, and identity false keeps
			/// the database from generating it. Every insert must therefore supply it. This closes
			/// the first cycle, and the pattern returns at hup, huu and each fifth method after.
			/// </summary>
			internal ColumnModel huk(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hul(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hum(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hun(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel huo(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hup(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel huq(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hur(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hus(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hut(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel huu(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel huv(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel huw(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hux(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel huy(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel huz(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hva(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvb(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvc(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvd(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			/// <summary>
			/// Ends the fifth cycle with the same Int settings as huk. Editing any one Int slot
			/// leaves the other twelve unchanged, because no method calls another.
			/// </summary>
			internal ColumnModel hve(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hvf(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvg(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvh(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvi(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvj(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hvk(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvl(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvm(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvn(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvo(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hvp(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvq(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvr(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvs(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvt(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hvu(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvv(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvw(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hvx(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hvy(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hvz(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwa(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwb(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwc(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			/// <summary>
			/// Tenth Int slot, counting huk as the first. Method positions map to cycle slots by
			/// index: position 45, counted from hug as 1, is 45 mod 5 = 0, which is the Int slot.
			/// </summary>
			internal ColumnModel hwd(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hwe(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwf(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwg(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwh(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwi(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hwj(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwk(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwl(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwm(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwn(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
			
			internal ColumnModel hwo(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwp(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			internal ColumnModel hwq(ColumnBuilder c) {
				return c.DateTime();
			}
			
			internal ColumnModel hwr(ColumnBuilder c) {
				return c.String(maxLength : 4000);
			}
			
			/// <summary>
			/// Last method, closing the thirteenth cycle. With 13 cycles of 5, the class yields 26
			/// DateTime, 26 String and 13 Int column models.
			/// </summary>
			internal ColumnModel hws(ColumnBuilder c) {
				return c.Int(nullable : false, identity : false);
			}
		}
	}
}
