using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Gartetix.GartetixX.Constants;

namespace Gartetix.GartetixX.Data
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.4")]
	public sealed class migration_33 : DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
	{

		public override void Up()
		{
			CreateTable(
				"dbo.LicenceUsages",
				c => new
					{
						LicenceUsageID = c.Int(nullable: false, identity: true),
						LicenceTag = c.String(maxLength: 4000),
						AcquisitionDate = c.DateTime(nullable: false),
						ExpiryDate = c.DateTime(nullable: false),
						AppName = c.String(maxLength: 4000),
						IsExpired = c.Boolean(nullable: false),
						LastConsumption = c.Int(nullable: false),
						LastSyncDate = c.String(maxLength: 4000),
						LastRead = c.String(maxLength: 4000),
						LastChecksum = c.String(maxLength: 4000),
						IsShared = c.Boolean(nullable: false),
					})
				.PrimaryKey(t => t.LicenceUsageID);
			
		}
		
		public override void Down()
		{
			DropTable("dbo.LicenceUsages");
		}

		#region IMigrationMetadata

		string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get { return "202012141353593_migration_33"; }
		}
		
		string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
		{
			get { return null; }
		}
		
		string System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
		{
			get { return Resources.GetString("Target"); }
		}
		
		private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(migration_33));

		#endregion
	}
}
