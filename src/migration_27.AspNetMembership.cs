using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;

namespace Gartetix.GartetixX.Data
{
    [GeneratedCode("EntityFramework.Migrations", "6.4.0")]
    public sealed partial class migration_27 : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            this.CreateTable(
                "dbo.aspnet_Membership",
                c => new
                {
                    ApplicationId = c.Int(nullable: false, identity: true),
                    Password = c.String(maxLength: 4000),
                    PasswordSalt = c.String(maxLength: 4000),
                    Comment = c.String(),
                    Email = c.String(maxLength: 4000),
                    LoweredEmail = c.String(maxLength: 4000),
                    IsApproved = c.Boolean(nullable: false),
                    CreateDate = c.DateTime(nullable: false),
                    LastLoginDate = c.DateTime(nullable: false),
                    PasswordQuestion = c.String(maxLength: 4000),
                    PasswordAnswer = c.String(maxLength: 4000),
                    MobilePIN = c.Long(),
                    IsLockedOut = c.Boolean(nullable: false),
                    PasswordFormat = c.Int(nullable: false),
                    FailedPasswordAttemptCount = c.Int(nullable: false),
                    FailedPasswordAnswerAttemptCount = c.Int(nullable: false),
                    Language = c.Int(nullable: false),
                    UserId = c.Guid(nullable: false),
                    LastPasswordChangedDate = c.DateTime(nullable: false),
                    LastActivityDate = c.DateTime(nullable: false),
                    LastLockoutDate = c.DateTime(),
                    LanguageLink1 = c.Int(),
                    LanguageLink2 = c.Int(),
                    LanguageLink3 = c.Int(),
                    IsActive = c.Boolean(nullable: false),
                    IsDeleted = c.Boolean(nullable: false),
                    IsSystem = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.ApplicationId);

            this.CreateTable(
                "dbo.aspnet_Applications",
                c => new
                {
                    ApplicationId = c.Int(nullable: false, identity: true),
                    CustomerId = c.Int(nullable: false),
                    ApplicationName = c.String(),
                    Description = c.String(maxLength: 4000),
                    ProductId = c.Guid(nullable: false),
                    ApplicationDate = c.DateTime(nullable: false),
                    MasterLicenseDate = c.DateTime(nullable: false),
                    BaseLicenseDate = c.DateTime(),
                    LanguageLink1 = c.Int(),
                    LanguageLink2 = c.Int(),
                    LanguageLink3 = c.Int(),
                    IsApproved = c.Boolean(nullable: false),
                    IsActive = c.Boolean(nullable: false),
                    IsDeleted = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.ApplicationId);

        }
    }
}
