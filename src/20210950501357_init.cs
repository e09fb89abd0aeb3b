namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class init : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.AccessDataPro",
                c => new
                    {
                        AccessDataProID = c.Guid(nullable: false),
                        AccessDataID = c.Guid(nullable: false),
                        AccessGroupID = c.Guid(nullable: false),
                        CanView = c.Boolean(nullable: false),
                        CanCreate = c.Boolean(nullable: false),
                        CanUpdate = c.Boolean(nullable: false),
                        CanDelete = c.Boolean(nullable: false),
                        RoleID = c.Long(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AccessDataProID);
            
            CreateTable(
                "dbo.AccessData",
                c => new
                    {
                        AccessDataID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 255),
                        CanView = c.Boolean(nullable: false),
                        CanCreate = c.Boolean(nullable: false),
                        CanUpdate = c.Boolean(nullable: false),
                        CanDelete = c.Boolean(nullable: false),
                        Active = c.Boolean(nullable: false),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        LockedBy = c.Long(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AccessDataID);
            
            CreateTable(
                "dbo.AccessGroup",
                c => new
                    {
                        AccessGroupID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 255),
                        MenuID = c.Guid(nullable: false),
                        FormID = c.Guid(nullable: false),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AccessGroupID);
            
            CreateTable(
                "dbo.AccessGroupPro",
                c => new
                    {
                        AccessGroupProID = c.Guid(nullable: false),
                        AccessGroupID = c.Guid(nullable: false),
                        CompanyGroupID = c.Guid(nullable: false),
                        UserGroupID = c.Guid(nullable: false),
                        CanView = c.Boolean(nullable: false),
                        CanCreate = c.Boolean(nullable: false),
                        CanUpdate = c.Boolean(nullable: false),
                        CanDelete = c.Boolean(nullable: false),
                        CanPrint = c.Boolean(nullable: false),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AccessGroupProID);
            
            CreateTable(
                "dbo.ApiUri",
                c => new
                    {
                        ApiURIID = c.Guid(nullable: false),
                        Category = c.Short(nullable: false),
                        Name = c.String(maxLength: 255),
                        URI = c.String(maxLength: 2000),
                        MaxAllowed = c.Int(nullable: false),
                        Active = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.ApiURIID);
            
            CreateTable(
                "dbo.AppResource",
                c => new
                    {
                        AppResourceID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 255),
                        Description = c.String(maxLength: 255),
                        Category = c.Int(nullable: false),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AppResourceID);
            
            CreateTable(
                "dbo.AppResourcePro",
                c => new
                    {
                        AppResourceProID = c.Guid(nullable: false),
                        AppResourceID = c.Guid(nullable: false),
                        Category = c.Int(nullable: false),
                        Language = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 15),
                        Value = c.String(maxLength: 255),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.AppResourceProID);
            
            CreateTable(
                "dbo.CommonConstant",
                c => new
                    {
                        CommonConstantID = c.Guid(nullable: false),
                        Category = c.Int(nullable: false),
                        Code = c.String(maxLength: 255),
                        Name = c.String(maxLength: 255),
                        Description = c.String(maxLength: 255),
                        Value = c.String(maxLength: 255),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CommonConstantID);
            
            CreateTable(
                "dbo.Company",
                c => new
                    {
                        CompanyID = c.Guid(nullable: false),
                        Code = c.String(maxLength: 15),
                        Value = c.String(maxLength: 255),
                        RootPath = c.String(maxLength: 255),
                        Active = c.Boolean(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CompanyID);
            
            CreateTable(
                "dbo.CompanyGroup",
                c => new
                    {
                        CompanyGroupID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 255),
                        SuperPassword = c.String(maxLength: 255),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CompanyGroupID);
            
            CreateTable(
                "dbo.CompanyLogo",
                c => new
                    {
                        CompanyLogoID = c.Guid(nullable: false),
                        CompanyID = c.Guid(nullable: false),
                        Category = c.Short(nullable: false),
                        Logo = c.Binary(),
                        LogoMaxHeight = c.Int(nullable: false),
                        LogoMaxWidth = c.Int(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CompanyLogoID);
            
            CreateTable(
                "dbo.CompanyObjectNo",
                c => new
                    {
                        ObjectNoID = c.Guid(nullable: false),
                        CompanyID = c.Guid(nullable: false),
                        CompanyObject = c.Int(nullable: false),
                        Length = c.Int(nullable: false),
                        Prefix = c.String(maxLength: 10),
                        SufFix = c.String(maxLength: 10),
                        Start = c.Long(nullable: false),
                        Increment = c.Long(nullable: false),
                        Current = c.Long(nullable: false),
                        MinValue = c.Int(nullable: false),
                        MaxValue = c.Int(nullable: false),
                        Sample = c.String(maxLength: 50),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.ObjectNoID);
            
            CreateTable(
                "dbo.CompanyObjectNoHistory",
                c => new
                    {
                        CompanyObjectNoHistoryID = c.Guid(nullable: false),
                        ObjectNoID = c.Guid(nullable: false),
                        TransactionID = c.Guid(nullable: false),
                        Id = c.Int(nullable: false),
                        Length = c.Int(nullable: false),
                        Prefix = c.String(maxLength: 10),
                        SufFix = c.String(maxLength: 10),
                        ObjectNo = c.String(nullable: false, maxLength: 50),
                    })
                .PrimaryKey(t => t.CompanyObjectNoHistoryID);
            
            CreateTable(
                "dbo.CompanySetting",
                c => new
                    {
                        CompanySettingID = c.Guid(nullable: false),
                        CompanyID = c.Guid(nullable: false),
                        Category = c.Short(nullable: false),
                        Key = c.String(maxLength: 50),
                        Description = c.String(maxLength: 255),
                        Value = c.String(maxLength: 255),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CompanySettingID);
            
            CreateTable(
                "dbo.CountryCode",
                c => new
                    {
                        CountryCodeID = c.Guid(nullable: false),
                        Code = c.Int(nullable: false),
                        Country = c.String(maxLength: 255),
                        Category = c.Int(nullable: false),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.CountryCodeID);
            
            CreateTable(
                "dbo.DLL",
                c => new
                    {
                        DLLID = c.Long(nullable: false),
                        Drive = c.String(nullable: false, maxLength: 10),
                        Location = c.String(nullable: false, maxLength: 255),
                        Name = c.String(nullable: false, maxLength: 255),
                        FileName = c.String(nullable: false, maxLength: 255),
                    })
                .PrimaryKey(t => t.DLLID);
            
            CreateTable(
                "dbo.Form",
                c => new
                    {
                        FormID = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        DLLID = c.Long(nullable: false),
                        Namespace = c.String(nullable: false, maxLength: 255),
                        Form = c.String(maxLength: 255),
                        CreatedBy = c.Long(nullable: false),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        CreatedAt = c.DateTime(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.FormID);
            
            CreateTable(
                "dbo.Machine",
                c => new
                    {
                        MachineID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 255),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.MachineID);
            
            CreateTable(
                "dbo.MachineHistory",
                c => new
                    {
                        MachineHistoryID = c.Guid(nullable: false),
                        MachineID = c.Guid(nullable: false),
                        CoopUserName = c.String(maxLength: 255),
                        LoggedIN = c.DateTime(nullable: false),
                        LoggedOUT = c.DateTime(nullable: false),
                        Active = c.Boolean(nullable: false),
                        Forced = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.MachineHistoryID);
            
            CreateTable(
                "dbo.MenuLevel1",
                c => new
                    {
                        Menu1ID = c.Guid(nullable: false),
                        Code = c.Decimal(nullable: false, precision: 38, scale: 2),
                        Name = c.String(nullable: false, maxLength: 255),
                        FormID = c.Guid(nullable: false),
                        Remarks = c.String(maxLength: 255),
                        Discontinued = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Menu1ID);
            
            CreateTable(
                "dbo.MenuLevel2",
                c => new
                    {
                        Menu2ID = c.Guid(nullable: false),
                        Code = c.Decimal(nullable: false, precision: 38, scale: 2),
                        Menu1ID = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        FormID = c.Guid(nullable: false),
                        Remarks = c.String(maxLength: 255),
                        Discontinued = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Menu2ID);
            
            CreateTable(
                "dbo.MenuLevel3",
                c => new
                    {
                        Menu3ID = c.Guid(nullable: false),
                        Code = c.Decimal(nullable: false, precision: 38, scale: 2),
                        Menu2ID = c.Guid(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        FormID = c.Guid(nullable: false),
                        Remarks = c.String(maxLength: 255),
                        Discontinued = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Menu3ID);
            
            CreateTable(
                "dbo.PrintTemplateDoc",
                c => new
                    {
                        PrintTemplateDocID = c.Guid(nullable: false),
                        PrintTemplateID = c.Guid(nullable: false),
                        FileType = c.String(maxLength: 10),
                        Document = c.Binary(),
                        CompanyID = c.Guid(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.PrintTemplateDocID);
            
            CreateTable(
                "dbo.PrintTemplate",
                c => new
                    {
                        PrintTemplateID = c.Guid(nullable: false),
                        AppResourceID = c.Guid(nullable: false),
                        CompanyID = c.Guid(nullable: false),
                        PageSize = c.Int(nullable: false),
                        Custom = c.Boolean(nullable: false),
                        Header = c.Boolean(nullable: false),
                        Footer = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.PrintTemplateID);
            
            CreateTable(
                "dbo.TextReplacement",
                c => new
                    {
                        TextReplacementID = c.Guid(nullable: false),
                        ResourceID = c.Guid(nullable: false),
                        Language = c.Int(nullable: false),
                        SourceText = c.String(maxLength: 100),
                        TargetText = c.String(maxLength: 100),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.TextReplacementID);
            
            CreateTable(
                "dbo.UserCategory",
                c => new
                    {
                        UserCategoryID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 50),
                        Description = c.String(maxLength: 255),
                        Category = c.Short(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserCategoryID);
            
            CreateTable(
                "dbo.UserGroup",
                c => new
                    {
                        UserGroupID = c.Guid(nullable: false),
                        CompanyGroupID = c.Guid(nullable: false),
                        Name = c.String(maxLength: 50),
                        Category = c.Short(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserGroupID);
            
            CreateTable(
                "dbo.UserGroupAccess",
                c => new
                    {
                        UserGroupAccessID = c.Guid(nullable: false),
                        UserGroupID = c.Guid(nullable: false),
                        CompanyID = c.Guid(nullable: false),
                        Active = c.Boolean(nullable: false),
                        Expiry = c.DateTime(),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserGroupAccessID);
            
            CreateTable(
                "dbo.UserRightPro",
                c => new
                    {
                        UserRightProID = c.Guid(nullable: false),
                        UserID = c.Long(nullable: false),
                        Menu1ID = c.Guid(nullable: false),
                        Menu2ID = c.Guid(nullable: false),
                        Menu3ID = c.Guid(nullable: false),
                        FormID = c.Guid(nullable: false),
                        Granted = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserRightProID);
            
            CreateTable(
                "dbo.UserSession",
                c => new
                    {
                        UserSessionID = c.Guid(nullable: false),
                        UserID = c.Long(nullable: false),
                        Category = c.Short(nullable: false),
                        Application = c.String(maxLength: 50),
                        Version = c.String(maxLength: 255),
                        Transaction = c.String(maxLength: 255),
                        TransactionObjectNo = c.String(maxLength: 255),
                        LoggedIN = c.DateTime(nullable: false),
                        LoggedOUT = c.DateTime(nullable: false),
                        Active = c.Boolean(nullable: false),
                        Forced = c.Boolean(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserSessionID);
            
            CreateTable(
                "dbo.User",
                c => new
                    {
                        UserID = c.Long(nullable: false, identity: true),
                        Code = c.String(maxLength: 20),
                        FirstName = c.String(nullable: false, maxLength: 100),
                        MiddleName = c.String(),
                        LastName = c.String(maxLength: 100),
                        Designation = c.String(maxLength: 100),
                        PositionLevel = c.Int(nullable: false),
                        CountryCodeID = c.Guid(),
                        MobileNo = c.String(maxLength: 20),
                        TelNo = c.String(maxLength: 20),
                        EmailAddress = c.String(maxLength: 255),
                        Password = c.String(maxLength: 255),
                        Photo = c.Binary(),
                        SignIN = c.Boolean(nullable: false),
                        FirstTime = c.Boolean(nullable: false),
                        MachineCode = c.String(maxLength: 255),
                        MachineCheck = c.DateTime(nullable: false),
                        MachineForceLogOUT = c.Boolean(nullable: false),
                        MachineForceLogOUTMode = c.Boolean(nullable: false),
                        Alert = c.Boolean(nullable: false),
                        AlertInterval = c.Int(nullable: false),
                        AlertIntervalUnit = c.String(maxLength: 10),
                        LastPasswordChangeDate = c.DateTime(),
                        PasswordExpires = c.Boolean(nullable: false),
                        PasswordExpiryInterval = c.Int(nullable: false),
                        PasswordExpiryIntervalUnit = c.String(maxLength: 10),
                        Suspended = c.Boolean(nullable: false),
                        Discontinued = c.Boolean(nullable: false),
                        SupervisorUserID = c.Long(),
                        RuleHierarchyLevel = c.Int(nullable: false),
                        Remarks = c.String(maxLength: 255),
                        CreatedByWhom = c.String(maxLength: 255),
                        CreatedByMachine = c.String(maxLength: 255),
                        CreatedByIP = c.String(maxLength: 15),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.UserID);
            
            CreateTable(
                "dbo.UserWhoAmI",
                c => new
                    {
                        WhoAmI = c.Long(nullable: false, identity: true),
                        TransactionObjectNo = c.String(maxLength: 255),
                        UserID = c.Long(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.WhoAmI);
            
            CreateTable(
                "dbo.VoucherType",
                c => new
                    {
                        VoucherTypeID = c.Guid(nullable: false),
                        Code = c.String(maxLength: 15),
                        Name = c.String(maxLength: 255),
                        Description = c.String(maxLength: 255),
                        Category = c.Int(nullable: false),
                        Locked = c.String(maxLength: 15),
                        LockedBy = c.Long(nullable: false),
                        LockedTime = c.DateTime(),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.VoucherTypeID);
            
            CreateTable(
                "dbo.ApplicationTable",
                c => new
                    {
                        ApplicationTableID = c.Guid(nullable: false),
                        LockedIN = c.String(maxLength: 10),
                        ExecutedAt = c.DateTime(nullable: false),
                        RowVersion = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.ApplicationTableID);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.ApplicationTable");
            DropTable("dbo.VoucherType");
            DropTable("dbo.UserWhoAmI");
            DropTable("dbo.User");
            DropTable("dbo.UserSession");
            DropTable("dbo.UserRightPro");
            DropTable("dbo.UserGroupAccess");
            DropTable("dbo.UserGroup");
            DropTable("dbo.UserCategory");
            DropTable("dbo.TextReplacement");
            DropTable("dbo.PrintTemplate");
            DropTable("dbo.PrintTemplateDoc");
            DropTable("dbo.MenuLevel3");
            DropTable("dbo.MenuLevel2");
            DropTable("dbo.MenuLevel1");
            DropTable("dbo.MachineHistory");
            DropTable("dbo.Machine");
            DropTable("dbo.Form");
            DropTable("dbo.DLL");
            DropTable("dbo.CountryCode");
            DropTable("dbo.CompanySetting");
            DropTable("dbo.CompanyObjectNoHistory");
            DropTable("dbo.CompanyObjectNo");
            DropTable("dbo.CompanyLogo");
            DropTable("dbo.CompanyGroup");
            DropTable("dbo.Company");
            DropTable("dbo.CommonConstant");
            DropTable("dbo.AppResourcePro");
            DropTable("dbo.AppResource");
            DropTable("dbo.ApiUri");
            DropTable("dbo.AccessGroupPro");
            DropTable("dbo.AccessGroup");
            DropTable("dbo.AccessData");
            DropTable("dbo.AccessDataPro");
        }
    }
}
