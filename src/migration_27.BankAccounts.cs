namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class migration_27 : System.Data.Entity.Migrations.DbMigration, System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.BankAccountHistory",
                c => new
                    {
                        BankAccountHistoryId = c.Int(nullable: false, identity: true),
                        BankAccountId = c.Int(nullable: false),
                        UserId = c.Int(nullable: false),
                        RecordId = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 50),
                        TypeName = c.String(nullable: false, maxLength: 50),
                        AccountNumber = c.String(nullable: false, maxLength: 100),
                        BankAddress = c.String(nullable: false, maxLength: 255),
                        BankTown = c.String(nullable: false, maxLength: 50),
                        BankDistrictId = c.Int(nullable: false),
                        BankRegionId = c.Int(nullable: false),
                        BankCountryId = c.Int(nullable: false),
                        PostalCode = c.String(maxLength: 20),
                        Notes = c.String(nullable: false, maxLength: 255, defaultValue: ""),
                        PostingDate = c.DateTime(nullable: false),
                        CreatedDateTime = c.DateTime(nullable: false),
                        LastModifiedDateTime = c.DateTime(),
                        LastUploadedDateTime = c.DateTime(),
                        AccountTypeId = c.Int(nullable: false),
                        AccountStatusId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false),
                        UpdatedBy = c.String(),
                        UploadStatusId = c.String(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        IsDefault = c.Boolean(nullable: false),
                        IsDirty = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.BankAccountHistoryId);
            
            CreateTable(
                "dbo.BankAccountAssignment",
                c => new
                    {
                        BankAccountAssignmentId = c.Int(nullable: false, identity: true),
                        BankAccountId = c.Int(nullable: false),
                        CustomerId = c.Int(),
                        SupplierId = c.Int(),
                        EmployeeId = c.Int(),
                        UserId = c.Int(nullable: false),
                        RecordId = c.Guid(nullable: false),
                        PostingDate = c.DateTime(nullable: false),
                        CreatedDateTime = c.DateTime(nullable: false),
                        LastModifiedDateTime = c.DateTime(),
                        CreatedById = c.Int(),
                        UpdatedById = c.Int(),
                        UploadStatusId = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        IsDefault = c.Boolean(nullable: false),
                        IsDirty = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.BankAccountAssignmentId);
            
            CreateTable(
                "dbo.BankAccountNote",
                c => new
                    {
                        BankAccountNoteId = c.Int(nullable: false, identity: true),
                        BankAccountId = c.Int(nullable: false),
                        NoteTypeId = c.Int(nullable: false),
                        NoteStatusId = c.Int(nullable: false),
                        Subject = c.String(maxLength: 4000),
                        Body = c.String(maxLength: 4000),
                        Reference = c.String(maxLength: 4000),
                        UserId = c.Int(nullable: false),
                        RecordId = c.Guid(nullable: false),
                        PostingDate = c.DateTime(nullable: false),
                        CreatedDateTime = c.DateTime(nullable: false),
                        LastModifiedDateTime = c.DateTime(),
                        CreatedById = c.Int(),
                        UpdatedById = c.Int(),
                        UploadStatusId = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        IsDefault = c.Boolean(nullable: false),
                        IsDirty = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.BankAccountNoteId);
            
            CreateTable(
                "dbo.BankAccountSetting",
                c => new
                    {
                        BankAccountSettingId = c.Int(nullable: false, identity: true),
                        SettingKey = c.String(maxLength: 4000),
                        SettingValue = c.String(maxLength: 4000),
                        IsEncrypted = c.Boolean(nullable: false),
                        BankAccountId = c.Int(nullable: false),
                        UserId = c.Int(nullable: false),
                        RecordId = c.Guid(nullable: false),
                        PostingDate = c.DateTime(nullable: false),
                        CreatedDateTime = c.DateTime(nullable: false),
                        LastModifiedDateTime = c.DateTime(),
                        CreatedById = c.Int(),
                        UpdatedById = c.Int(),
                        UploadStatusId = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        IsDefault = c.Boolean(nullable: false),
                        IsDirty = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.BankAccountSettingId);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.BankAccountSetting");
            DropTable("dbo.BankAccountNote");
            DropTable("dbo.BankAccountAssignment");
            DropTable("dbo.BankAccountHistory");
        }
    }
}
