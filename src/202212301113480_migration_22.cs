namespace Gartetix.GartetixX.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class migration_22 : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "gl.Field",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 4000, unicode: false),
                        Alignment = c.Byte(nullable: false),
                        PropertyID = c.Int(nullable: false),
                        ManufacturerID = c.Int(nullable: false),
                        IsAlterable = c.Boolean(nullable: false),
                        IsExtra = c.Boolean(nullable: false),
                        NumericTypeID = c.Byte(nullable: false),
                        DateTypeID = c.Byte(nullable: false),
                        Unit = c.String(maxLength: 4000, unicode: false),
                        MinTemperatureLimit = c.Single(nullable: false),
                        MaxTemperatureLimit = c.Single(nullable: false),
                        LimitTypeID = c.Byte(nullable: false),
                        LimitCheckTypeID = c.Byte(nullable: false),
                        Tolerance = c.Single(nullable: false),
                        DateFrom = c.Int(nullable: false),
                        DateTo = c.Int(nullable: false),
                        IsEnabled = c.Boolean(nullable: false),
                        IsLatin = c.Boolean(nullable: false),
                        BooleanValue = c.Boolean(nullable: false),
                        LetterCaseTypeID = c.Byte(nullable: false),
                        Precision = c.Int(nullable: false),
                        IndexOrder = c.Int(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        InstanceID = c.Int(nullable: false),
                        Instance = c.Int(nullable: false),
                        IsStandalone = c.Boolean(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                        LastUpdatedTime = c.DateTime(nullable: false),
                        LastUpdatedBy = c.Int(nullable: false),
                        ToBeSkipped = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ID)
                .ForeignKey("nsm.Brand", t => t.ManufacturerID)
                .ForeignKey("mm.Property", t => t.PropertyID)
                .Index(t => t.PropertyID)
                .Index(t => t.ManufacturerID);
            
            CreateTable(
                "gl.MetadataField",
                c => new
                    {
                        ID = c.Int(nullable: false, identity: true),
                        Metadata = c.Int(nullable: false),
                        FieldID = c.Int(nullable: false),
                        Value = c.String(maxLength: 4000, unicode: false),
                        UserID = c.Int(nullable: false),
                        SubmittedTime = c.DateTime(nullable: false),
                        RequestedTime = c.DateTime(nullable: false),
                        CreatedTime = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.ID)
                .ForeignKey("gl.Field", t => t.FieldID)
                .Index(t => t.FieldID);
            
        }
        
        public override void Down()
        {
            DropForeignKey("gl.MetadataField", "FieldID", "gl.Field");
            DropForeignKey("gl.Field", "PropertyID", "mm.Property");
            DropForeignKey("gl.Field", "ManufacturerID", "nsm.Brand");
            DropIndex("gl.MetadataField", new[] { "FieldID" });
            DropIndex("gl.Field", new[] { "ManufacturerID" });
            DropIndex("gl.Field", new[] { "PropertyID" });
            DropTable("gl.MetadataField");
            DropTable("gl.Field");
        }
    }
}
