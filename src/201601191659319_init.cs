namespace Gartetix.GartetixX.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.SqlTypes;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class init : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "dbo.Employees",
                c => new
                    {
                        EmployeeID = c.Int(nullable: false, identity: true),
                        EmployeeName = c.String(nullable: false, maxLength: 4000),
                        EmployeeMobileNumber = c.String(maxLength: 4000),
                        EmployeeOfficePhoneNumber = c.String(maxLength: 4000),
                        EmployeeEmailAddress = c.String(nullable: false, maxLength: 4000),
                        EmployeeDlNumber = c.String(maxLength: 4000),
                        EmployeeDlIssueDate = c.DateTime(nullable: false),
                        EmployeeDlExpiryDate = c.DateTime(nullable: false),
                        EmployeeDlVehicleType = c.String(maxLength: 4000),
                        EmployeePassport = c.String(maxLength: 4000),
                        EmployeeIsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.EmployeeID);
            
            CreateTable(
                "dbo.EmployeeProjectDatas",
                c => new
                    {
                        EmployeeProjectDataID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        ProjectID = c.Int(nullable: false),
                        EmployeeID = c.Int(nullable: false),
                        EmployeeDesignation = c.String(maxLength: 4000),
                        EmployeeCode = c.String(maxLength: 4000),
                        EmployeeCreatedDateTime = c.DateTime(nullable: false),
                        EmployeeModifiedDateTime = c.DateTime(nullable: false),
                        EmployeeDeletedDateTime = c.DateTime(),
                        ZaggrID = c.Int(nullable: false),
                        EmployeeStatus = c.String(maxLength: 4000),
                        EmployeeLDDate = c.DateTime(nullable: false),
                        ProfessionalCertifyingAgencyInitials = c.String(maxLength: 4000),
                        ProfessionalCertifyingAgency = c.String(maxLength: 4000),
                        EmployeeProfessionalRegistered = c.String(maxLength: 4000),
                        EmployeeProfessionalID = c.String(maxLength: 4000),
                        EmployeeProfessionalCode = c.String(maxLength: 4000),
                        EmployeeProfessionalExpiryDate = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.EmployeeProjectDataID);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.EmployeeProjectDatas");
            DropTable("dbo.Employees");
        }
    }
}
