/*
 * Creates fifteen tables in the dbo schema when applied and drops the same fifteen when reverted,
 * alongside the Employees and EmployeeProjectDatas tables made by the init migration. Every table
 * gets an int identity primary key. The other int ID columns, such as CompanyID, ProgramID or
 * EmployeeID, are plain integers: no foreign keys or indexes are declared, so the database does
 * not check that those IDs exist. Most string columns are capped at 4000 characters and a few have
 * no length given. Up and Down must stay mirror images so the migration can be applied and rolled
 * back cleanly.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.SqlTypes;
    
    public partial class migration_0 : DbMigration
    {
        /// <summary>
        /// Each CreateTable call names the table, lists columns whose builder arguments set type,
        /// nullability, identity and length, then marks the key. No table here references another
        /// through a constraint, so the order of these calls only matters for keeping Down as its
        /// exact reverse.
        /// </summary>
        public override void Up()
        {
            // ReferenceTableName stores a table name as text rather than as a key, so the database
            // cannot check it against real tables. AttributeDataType is a required int with no
            // check constraint, so any int value is accepted. The deleted timestamp is the only
            // nullable date.
            CreateTable(
                "dbo.Attributes",
                c => new
                    {
                        AttributeID = c.Int(nullable: false, identity: true),
                        AttributeName = c.String(nullable: false, maxLength: 4000),
                        AttributeMetaID = c.Int(nullable: false),
                        ReferenceTableName = c.String(nullable: false, maxLength: 4000),
                        AttributeDataType = c.Int(nullable: false),
                        AttributeCreatedDateTime = c.DateTime(nullable: false),
                        AttributeModifiedDateTime = c.DateTime(nullable: false),
                        AttributeDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.AttributeID);
            
            // AuditTrailDateTime uses storeType date with precision 0, so only the calendar day is
            // kept. An entry written in the morning and one written in the evening of the same day
            // carry identical values and cannot be ordered by this column. PrimaryKeyID paired
            // with AuditTrailTableName points at the affected row, which fits the single int keys
            // used by every table in this migration.
            CreateTable(
                "dbo.AuditTrails",
                c => new
                    {
                        AuditTrailID = c.Int(nullable: false, identity: true),
                        AuditTrailTableName = c.String(nullable: false, maxLength: 4000),
                        AuditTrailActivityType = c.Int(nullable: false),
                        AuditTrailDateTime = c.DateTime(nullable: false, storeType: "date", precision: 0),
                        CompanyID = c.Int(nullable: false),
                        PrimaryKeyID = c.Int(nullable: false),
                        UserLogID = c.Int(nullable: false),
                        SessionID = c.Int(nullable: false),
                        ProgramID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.AuditTrailID);
            
            // All ten descriptive strings, including CompanyUserAccessCode and the contact fields,
            // are required, so a company row cannot be inserted with any of them null. No unique
            // constraint is declared on CompanyCode or CompanyName, so the database accepts
            // duplicates.
            CreateTable(
                "dbo.Companies",
                c => new
                    {
                        CompanyID = c.Int(nullable: false, identity: true),
                        CompanyCode = c.String(nullable: false, maxLength: 4000),
                        CompanyName = c.String(nullable: false, maxLength: 4000),
                        CompanyProfile = c.String(nullable: false, maxLength: 4000),
                        CompanyUserAccessCode = c.String(nullable: false, maxLength: 4000),
                        CompanyAddress = c.String(nullable: false, maxLength: 4000),
                        CompanyCountry = c.String(nullable: false, maxLength: 4000),
                        CompanyContactPerson = c.String(nullable: false, maxLength: 4000),
                        CompanyContactEmail = c.String(nullable: false, maxLength: 4000),
                        CompanyContactMobileNumber = c.String(nullable: false, maxLength: 4000),
                        CompanyContactOfficePhoneNumber = c.String(nullable: false, maxLength: 4000),
                        CompanyCreatedDateTime = c.DateTime(nullable: false),
                        CompanyModifiedDateTime = c.DateTime(nullable: false),
                        CompanyDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.CompanyID);
            
            // ConfigurationValue is stored as text, with ConfigurationDataType as a separate
            // required int, so any typed reading of the value has to convert it. Nothing in the
            // schema keeps ConfigurationLabel unique, so the same label can appear on several
            // rows.
            CreateTable(
                "dbo.Configurations",
                c => new
                    {
                        ConfigurationID = c.Int(nullable: false, identity: true),
                        ConfigurationLabel = c.String(nullable: false, maxLength: 4000),
                        ConfigurationValue = c.String(nullable: false, maxLength: 4000),
                        ConfigurationDataType = c.Int(nullable: false),
                        ConfigurationCreatedDateTime = c.DateTime(nullable: false),
                        ConfigurationModifiedDateTime = c.DateTime(nullable: false),
                        ConfigurationDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.ConfigurationID);
            
            // Cost codes need a ProgramID and a name, but no constraint ties ProgramID to another
            // table or makes a name unique within a program.
            CreateTable(
                "dbo.CostCodes",
                c => new
                    {
                        CostCodeID = c.Int(nullable: false, identity: true),
                        ProgramID = c.Int(nullable: false),
                        CostCodeName = c.String(nullable: false, maxLength: 4000),
                        CostCodeCreatedDateTime = c.DateTime(nullable: false),
                        CostCodeModifiedDateTime = c.DateTime(nullable: false),
                        CostCodeDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.CostCodeID);
            
            // A row attaches a value to a row of another table, identified by ReferenceTableName
            // plus ReferenceID. Value, MinValue and MaxValue are all strings, so comparing them in
            // SQL follows text order: '9' sorts after '10'. AttributeOrder is text as well, with
            // the same effect. Every string column is required, including AttributeArray, even on
            // rows where IsMultiple is false.
            CreateTable(
                "dbo.EntityAttributes",
                c => new
                    {
                        EntityAttributeID = c.Int(nullable: false, identity: true),
                        ReferenceTableName = c.String(nullable: false, maxLength: 4000),
                        ReferenceID = c.Int(nullable: false),
                        Text = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(nullable: false, maxLength: 4000),
                        DataType = c.String(nullable: false, maxLength: 4000),
                        MinValue = c.String(nullable: false, maxLength: 4000),
                        MaxValue = c.String(nullable: false, maxLength: 4000),
                        IsMultiple = c.Boolean(nullable: false),
                        AttributeOrder = c.String(nullable: false, maxLength: 4000),
                        AttributeArray = c.String(nullable: false, maxLength: 4000),
                        AttributeDateTime = c.DateTime(nullable: false),
                        EntityAttributeCreatedDateTime = c.DateTime(nullable: false),
                        EntityAttributeModifiedDateTime = c.DateTime(nullable: false),
                        EntityAttributeDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.EntityAttributeID);
            
            // Has the same columns as EntityAttributes except that it has no ReferenceTableName,
            // its key is TempID, and AttributeOrder comes before IsMultiple. Because a row holds
            // only ReferenceID, the table it belongs to cannot be told from the row itself.
            CreateTable(
                "dbo.EntityTempAttributes",
                c => new
                    {
                        TempID = c.Int(nullable: false, identity: true),
                        ReferenceID = c.Int(nullable: false),
                        Text = c.String(nullable: false, maxLength: 4000),
                        Value = c.String(nullable: false, maxLength: 4000),
                        DataType = c.String(nullable: false, maxLength: 4000),
                        MinValue = c.String(nullable: false, maxLength: 4000),
                        MaxValue = c.String(nullable: false, maxLength: 4000),
                        AttributeOrder = c.String(nullable: false, maxLength: 4000),
                        IsMultiple = c.Boolean(nullable: false),
                        AttributeArray = c.String(nullable: false, maxLength: 4000),
                        AttributeDateTime = c.DateTime(nullable: false),
                        EntityAttributeCreatedDateTime = c.DateTime(nullable: false),
                        EntityAttributeModifiedDateTime = c.DateTime(nullable: false),
                        EntityAttributeDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.TempID);
            
            // Page name, code, message and description are each required and limited to 4000
            // characters, so text longer than that does not fit. ErrorOccurrenceDateTime is
            // separate from ErrorCreatedDateTime, so the time of the failure can differ from the
            // time the row was written. CreatedBy is a plain int with no constraint.
            CreateTable(
                "dbo.Errors",
                c => new
                    {
                        ErrorID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        ErrorPageName = c.String(nullable: false, maxLength: 4000),
                        ErrorCode = c.String(nullable: false, maxLength: 4000),
                        ErrorMessage = c.String(nullable: false, maxLength: 4000),
                        ErrorDescription = c.String(nullable: false, maxLength: 4000),
                        ErrorOccurrenceDateTime = c.DateTime(nullable: false),
                        ErrorCreatedDateTime = c.DateTime(nullable: false),
                        ErrorModifiedDateTime = c.DateTime(nullable: false),
                        ErrorDeletedDateTime = c.DateTime(),
                        CreatedBy = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ErrorID);
            
            // Has the same shape as NotificationLogs below, but with a receiver address in place
            // of the sender address and DetailOutput in place of Output. The address is the only
            // optional string, so a row may have no address at all.
            CreateTable(
                "dbo.NotificationLogDetails",
                c => new
                    {
                        NotificationLogDetailID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        ProgramID = c.Int(nullable: false),
                        NotificationLogDetailReceiverAddress = c.String(maxLength: 4000),
                        NotificationType = c.String(nullable: false, maxLength: 4000),
                        NotificationLogSubject = c.String(nullable: false, maxLength: 4000),
                        NotificationLogBody = c.String(nullable: false, maxLength: 4000),
                        NotificationLogDetailOutput = c.String(nullable: false, maxLength: 4000),
                        NotificationLogStatus = c.String(nullable: false, maxLength: 4000),
                        NotificationLogDetailCreatedDateTime = c.DateTime(nullable: false),
                        NotificationLogDetailModifiedDateTime = c.DateTime(nullable: false),
                        NotificationLogDetailDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.NotificationLogDetailID);
            
            // No column in this table or in NotificationLogDetails references the other's key.
            // Rows in the two tables can only be related through values they share, such as
            // CompanyID and ProgramID.
            CreateTable(
                "dbo.NotificationLogs",
                c => new
                    {
                        NotificationLogID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        ProgramID = c.Int(nullable: false),
                        NotificationLogSenderAddress = c.String(maxLength: 4000),
                        NotificationType = c.String(nullable: false, maxLength: 4000),
                        NotificationLogSubject = c.String(nullable: false, maxLength: 4000),
                        NotificationLogBody = c.String(nullable: false, maxLength: 4000),
                        NotificationLogOutput = c.String(nullable: false, maxLength: 4000),
                        NotificationLogStatus = c.String(nullable: false, maxLength: 4000),
                        NotificationLogCreatedDateTime = c.DateTime(nullable: false),
                        NotificationLogModifiedDateTime = c.DateTime(nullable: false),
                        NotificationLogDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.NotificationLogID);
            
            // Each row combines CompanyID, ProgramID, ProfileID and EmployeeID with a
            // NotificationType string. No unique constraint covers that combination, so
            // subscribing the same employee to the same type twice stores two rows. Remarks is the
            // only optional string.
            CreateTable(
                "dbo.NotificationSubscriptions",
                c => new
                    {
                        NotificationSubscriptionID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        ProgramID = c.Int(nullable: false),
                        ProfileID = c.Int(nullable: false),
                        EmployeeID = c.Int(nullable: false),
                        NotificationType = c.String(nullable: false, maxLength: 4000),
                        NotificationSubscriptionStatus = c.String(nullable: false, maxLength: 4000),
                        NotificationSubscriptionRemarks = c.String(maxLength: 4000),
                        NotificationSubscriptionCreatedDateTime = c.DateTime(nullable: false),
                        NotificationSubscriptionModifiedDateTime = c.DateTime(nullable: false),
                        NotificationSubscriptionDeletedDateTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.NotificationSubscriptionID);
            
            // Only the key is required. Fucn and Link are capped at 4000 characters, while Data
            // and Return have no maxLength, so they take the provider's unbounded string type and
            // can hold text longer than 4000 characters.
            CreateTable(
                "dbo.PromisPxData",
                c => new
                    {
                        PromisPxDataID = c.Int(nullable: false, identity: true),
                        Fucn = c.String(maxLength: 4000),
                        Link = c.String(maxLength: 4000),
                        Data = c.String(),
                        Return = c.String(),
                    })
                .PrimaryKey(t => t.PromisPxDataID);
            
            // Attributes are stored as ten fixed pairs of type and name columns rather than one
            // row per attribute, so an eleventh attribute needs a new migration. All twenty
            // columns are required, so unused slots still need a non-null value. ReferenceName
            // with ReferenceID locates the owning row the same way ReferenceTableName does in
            // EntityAttributes, and Remarks is required too.
            CreateTable(
                "dbo.PromisPxProjectAttributes",
                c => new
                    {
                        ProjectAttributeID = c.Int(nullable: false, identity: true),
                        CompanyProjectID = c.Int(nullable: false),
                        ReferenceName = c.String(nullable: false, maxLength: 4000),
                        ReferenceID = c.Int(nullable: false),
                        ProjectAttribute1Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute1Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute2Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute2Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute3Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute3Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute4Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute4Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute5Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute5Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute6Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute6Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute7Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute7Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute8Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute8Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute9Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute9Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute10Type = c.String(nullable: false, maxLength: 4000),
                        ProjectAttribute10Name = c.String(nullable: false, maxLength: 4000),
                        ProjectAttributeCreatedDateTime = c.DateTime(nullable: false),
                        ProjectAttributeModifiedDateTime = c.DateTime(nullable: false),
                        ProjectAttributeDeletedDateTime = c.DateTime(),
                        Remarks = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.ProjectAttributeID);
            
            // Each row ties CompanyID, CompanyProjectID, ProfileID and EmployeeID to fifteen
            // separate non-null flags. Nothing stops several flags from being true at once, so one
            // row can mark the same person as both IsZOwner and IsZViewer. Nothing stops a row
            // with every flag false either.
            CreateTable(
                "dbo.PromisPxProjectRoles",
                c => new
                    {
                        ProjectRoleID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        CompanyProjectID = c.Int(nullable: false),
                        ProfileID = c.Int(nullable: false),
                        EmployeeID = c.Int(nullable: false),
                        IsZOwner = c.Boolean(nullable: false),
                        IsZSubOwner = c.Boolean(nullable: false),
                        IsZProjectManager = c.Boolean(nullable: false),
                        IsZLeadEngineer = c.Boolean(nullable: false),
                        IsZSqModerator = c.Boolean(nullable: false),
                        IsZSupplier = c.Boolean(nullable: false),
                        IsZAssessor = c.Boolean(nullable: false),
                        IsZEnforcer = c.Boolean(nullable: false),
                        IsZCoordinator = c.Boolean(nullable: false),
                        IsZEmployee = c.Boolean(nullable: false),
                        IsZEquipment = c.Boolean(nullable: false),
                        IsZContractor = c.Boolean(nullable: false),
                        IsZSubcontractor = c.Boolean(nullable: false),
                        IsZConsultant = c.Boolean(nullable: false),
                        IsZViewer = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ProjectRoleID);
            
            // CompanyProjectID is the identity key here and appears as a plain int in the
            // attribute and role tables. CompanyProjectParentID is non-nullable, so a project
            // without a parent still stores an int there. CompanyProjectAccessCode is the only
            // access code that is required and capped at 4000; the eleven role-specific codes are
            // optional and unbounded. Start and end are both required, and nothing checks that the
            // end comes after the start.
            CreateTable(
                "dbo.PromisPxProjects",
                c => new
                    {
                        CompanyProjectID = c.Int(nullable: false, identity: true),
                        CompanyID = c.Int(nullable: false),
                        CompanyProjectParentID = c.Int(nullable: false),
                        ProjectName = c.String(nullable: false, maxLength: 4000),
                        ProjectDescription = c.String(nullable: false, maxLength: 4000),
                        ProjectLocation = c.String(nullable: false, maxLength: 4000),
                        ProjectStatus = c.String(maxLength: 4000),
                        ProjectStartDateTime = c.DateTime(nullable: false),
                        ProjectEndDateTime = c.DateTime(nullable: false),
                        ProjectCreatedDateTime = c.DateTime(nullable: false),
                        ProjectModifiedDateTime = c.DateTime(nullable: false),
                        ProjectDeletedDateTime = c.DateTime(),
                        CompanyProjectAccessCode = c.String(nullable: false, maxLength: 4000),
                        CompanyProjectAdminAccessCode = c.String(),
                        CompanyProjectContractorAccessCode = c.String(),
                        CompanyProjectConsultantAccessCode = c.String(),
                        CompanyProjectSubcontractorAccessCode = c.String(),
                        CompanyProjectViewerAccessCode = c.String(),
                        CompanyProjectEmployeeAccessCode = c.String(),
                        CompanyProjectSupplierAccessCode = c.String(),
                        CompanyProjectEquipmentAccessCode = c.String(),
                        CompanyProjectAssessorAccessCode = c.String(),
                        CompanyProjectEnforcerAccessCode = c.String(),
                        CompanyProjectCoordinatorAccessCode = c.String(),
                        Remarks = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.CompanyProjectID);
            
        }
        
        /// <summary>
        /// Drops the tables in exact reverse order of Up. Since no foreign keys join them, no drop
        /// depends on another having run first. Dropping removes every row, so rolling back past
        /// this migration loses all data in these tables.
        /// </summary>
        public override void Down()
        {
            // PromisPxProjects was created last in Up, so it is dropped first.
            DropTable("dbo.PromisPxProjects");
            DropTable("dbo.PromisPxProjectRoles");
            DropTable("dbo.PromisPxProjectAttributes");
            DropTable("dbo.PromisPxData");
            DropTable("dbo.NotificationSubscriptions");
            DropTable("dbo.NotificationLogs");
            DropTable("dbo.NotificationLogDetails");
            DropTable("dbo.Errors");
            DropTable("dbo.EntityTempAttributes");
            DropTable("dbo.EntityAttributes");
            DropTable("dbo.CostCodes");
            DropTable("dbo.Configurations");
            DropTable("dbo.Companies");
            DropTable("dbo.AuditTrails");
            // Attributes was created first in Up, so it is dropped last. The two tables made by
            // the init migration are left in place.
            DropTable("dbo.Attributes");
        }
    }
}
