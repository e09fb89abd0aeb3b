namespace Gartetix.GartetixX.Data
{
    using Gartetix.Base;
    using Gartetix.Base.Attributes;
    using Gartetix.Base.Crypto;
    using Gartetix.Base.Data;
    using Gartetix.GartetixX.Constants;
    using Gartetix.GartetixX.Constants.Columns;
    using Gartetix.GartetixX.Data;
    using Gartetix.Search;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.History;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Drawing.Imaging;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class init : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                TableNames.ApplicationLog,
                c => new
                    {
                        ApplicationLogId = c.Int(nullable: false, identity: true),
                        EntityType = c.Int(nullable: false),
                        EntityGuid = c.String(maxLength: 4000),
                        ActionTypeId = c.Int(nullable: false),
                        ApplicationSessionId = c.Int(nullable: false),
                        Narrative1 = c.String(maxLength: 4000),
                        Narrative2 = c.String(maxLength: 4000),
                        IPAddress = c.Int(nullable: false),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        AccessCount = c.Int(nullable: false),
                        Processed = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ApplicationLogId);
            
            CreateTable(
                TableNames.ApplicationSession,
                c => new
                    {
                        ApplicationSessionId = c.Int(nullable: false, identity: true),
                        ApplicationLogId = c.Int(nullable: false),
                        ApplicationUserId = c.Int(nullable: false),
                        SessionStart = c.DateTime(),
                        SessionEnd = c.DateTime(),
                        IPAddress = c.Int(nullable: false),
                        LogonSucceeded = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ApplicationSessionId);
            
            CreateTable(
                TableNames.API,
                c => new
                    {
                        APIID = c.Int(nullable: false, identity: true),
                        VenueAppAccountID = c.Int(nullable: false),
                        ApplicationAccountId = c.Int(nullable: false),
                        CalendarId = c.Int(nullable: false),
                        PropertyId = c.Int(nullable: false),
                        OrganizationalUnitId = c.Int(),
                        Description = c.String(maxLength: 250),
                        ServiceURL = c.String(maxLength: 250),
                        Status = c.Int(nullable: false),
                        LastValidateUTC = c.DateTime(nullable: false),
                        InHoldingDays = c.Int(),
                        OutHoldingDays = c.Int(),
                        APITokenExpireDate = c.DateTime(nullable: false),
                        BatchID = c.Int(),
                    })
                .PrimaryKey(t => t.APIID);
            
            CreateTable(
                TableNames.APIBatch,
                c => new
                    {
                        APIBatchID = c.Int(nullable: false, identity: true),
                        Description = c.String(nullable: false, maxLength: 250),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        AccessCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.APIBatchID);
            
            CreateTable(
                TableNames.APIToken,
                c => new
                    {
                        APITokenID = c.Int(nullable: false, identity: true),
                        APIID = c.Int(nullable: false),
                        AccessToken = c.String(maxLength: 40),
                        RefreshToken = c.String(maxLength: 40),
                        AccessTokenState = c.Int(nullable: false),
                        RefreshTokenState = c.Int(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        LastRequest = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.APITokenID);
            
            CreateTable(
                TableNames.PermissionRole,
                c => new
                    {
                        PermissionRoleId = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        RoleType = c.Int(nullable: false),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        DeletedDateTime = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.PermissionRoleId);
            
            CreateTable(
                TableNames.PermissionFunction,
                c => new
                    {
                        PermissionFunctionId = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                        Description = c.String(maxLength: 4000),
                        IsMenuItem = c.Boolean(nullable: false),
                        ParentFunctionId = c.Int(nullable: false),
                        AllowInsert = c.Boolean(nullable: false),
                        AllowUpdate = c.Boolean(nullable: false),
                        AllowDelete = c.Boolean(nullable: false),
                        AllowReview = c.Boolean(nullable: false),
                        AllowManageMenu = c.Boolean(nullable: false),
                        AllowPrint = c.Boolean(nullable: false),
                        AllowExport = c.Boolean(nullable: false),
                        AllowImport = c.Boolean(nullable: false),
                        AllowApprove = c.Boolean(nullable: false),
                        AllowAdminister = c.Boolean(nullable: false),
                        ListOrder = c.Int(),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        DeletedDateTime = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.PermissionFunctionId);
            
            CreateTable(
                TableNames.ApplicationUser,
                c => new
                    {
                        ApplicationUserId = c.Int(nullable: false, identity: true),
                        IsActive = c.Boolean(nullable: false),
                        ApplicationAccountId = c.Int(nullable: false),
                        LogonName = c.String(maxLength: 4000),
                        FirstName = c.String(maxLength: 4000),
                        LastName = c.String(maxLength: 4000),
                        DisplayName = c.String(maxLength: 4000),
                        Email = c.String(maxLength: 4000),
                        Phone = c.String(maxLength: 4000),
                        Domain = c.String(maxLength: 4000),
                        WindowsSid = c.String(maxLength: 4000),
                        PermissionRoleId = c.Int(nullable: false),
                        LanguageId = c.Int(nullable: false),
                        WindowsAuthentication = c.Boolean(nullable: false),
                        MustChangeCredentials = c.Boolean(nullable: false),
                        Culture = c.String(maxLength: 4000),
                        Locked = c.Boolean(nullable: false),
                        Settings = c.String(),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        DeletedDateTime = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.ApplicationUserId);
            
            CreateTable(
                TableNames.PermissionRoleFunction,
                c => new
                    {
                        PermissionRoleFunctionId = c.Int(nullable: false, identity: true),
                        PermissionRoleId = c.Int(nullable: false),
                        PermissionFunctionId = c.Int(nullable: false),
                        PermissionFunctionName = c.String(maxLength: 4000),
                        Insert = c.Boolean(nullable: false),
                        Update = c.Boolean(nullable: false),
                        Delete = c.Boolean(nullable: false),
                        Review = c.Boolean(nullable: false),
                        ManageMenu = c.Boolean(nullable: false),
                        ItemID = c.Int(nullable: false),
                        ListOrder = c.Int(),
                        Reserved = c.String(maxLength: 4000),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        AccessCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.PermissionRoleFunctionId);
            
            CreateTable(
                TableNames.GartetixAPI,
                c => new
                    {
                        GartetixAPIID = c.Int(nullable: false, identity: true),
                        Name = c.String(nullable: false, maxLength: 40),
                        Description = c.String(maxLength: 255),
                        Access = c.Int(nullable: false),
                        Simulation = c.Boolean(nullable: false),
                        Status = c.Int(nullable: false),
                        CorrelationGuid = c.Guid(nullable: false),
                        CreateDateTime = c.DateTime(nullable: false),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        AccessCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.GartetixAPIID);
            
            CreateTable(
                TableNames.Timeslot,
                c => new
                    {
                        TimeslotId = c.Int(nullable: false, identity: true),
                        CreateDateTime = c.DateTime(nullable: false),
                        BeginDateTimeUTC = c.DateTime(nullable: false),
                        EndDateTimeUTC = c.DateTime(nullable: false),
                        Duration = c.Int(nullable: false),
                        TimeslotTypeId = c.Int(nullable: false),
                        TimeslotSkeletonId = c.Int(nullable: false),
                        DayOfWeek = c.Int(nullable: false),
                        Week = c.Int(nullable: false),
                        Week53 = c.Boolean(nullable: false),
                        Month = c.Int(nullable: false),
                        Quarter = c.Int(nullable: false),
                        Year = c.Int(nullable: false),
                        OwnerPropertyId = c.Int(nullable: false),
                        OwnerPropertyTypeId = c.Int(nullable: false),
                        Reason1 = c.String(maxLength: 4000),
                        Reason2 = c.String(maxLength: 4000),
                        TimeslotTriggerId = c.Int(nullable: false),
                        Status = c.Int(nullable: false),
                        TransactionId = c.Int(),
                        LockCount = c.Int(),
                        LastAccessDateTime = c.DateTime(nullable: false),
                        AccessCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.TimeslotId);
            
            CreateTable(
                TableNames.TransactionEvent,
                c => new
                    {
                        TransactionEventId = c.Int(nullable: false, identity: true),
                        TransactionId = c.Int(nullable: false),
                        OriginatingPropertyId = c.Int(nullable: false),
                        OriginatingPropertyType = c.Int(nullable: false),
                        ApplicationAccountId = c.Int(nullable: false),
                        CalendarId = c.Int(),
                        TimeslotId = c.Int(),
                        EventGuid = c.Guid(nullable: false),
                        EventType = c.Int(nullable: false),
                        EventTypeReferenceId = c.Int(nullable: false),
                        EventTypeReferenceDescription = c.String(nullable: false, maxLength: 50, unicode: false),
                        ParentEventGuid = c.Guid(),
                        ParentEventTypeReferenceId = c.Int(),
                        ParentEventTypeReferenceDescription = c.String(maxLength: 50, unicode: false),
                        EventBody = c.String(),
                        EventCreateDateTime = c.DateTime(),
                        EventPostedDateTime = c.DateTime(),
                        APITokenID = c.Int(),
                        APISyncDateTime = c.DateTime(),
                        APITransactionEventPolicy = c.Int(),
                        APITransactionCGN = c.String(maxLength: 40, unicode: false),
                        APIAccountCGN = c.String(maxLength: 40, unicode: false),
                        CreatedBy = c.String(maxLength: 80, unicode: false),
                        CreateUtcDate = c.DateTime(nullable: false),
                        UpdatedBy = c.String(maxLength: 80, unicode: false),
                        CooperativeTermsId = c.Int(),
                        TimezoneId = c.Int(nullable: false),
                        InMaximumPeriod = c.Int(),
                        OutMaximumPeriod = c.Int(),
                        ReservationFees = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.TransactionEventId);
            
            CreateTable(
                TableNames.TransactionEventAddendum,
                c => new
                    {
                        TransactionEventAddendumId = c.Int(nullable: false, identity: true),
                        TransactionEventId = c.Int(nullable: false),
                        AddendumType = c.Int(nullable: false),
                        EventStart = c.DateTime(),
                        EventEnd = c.DateTime(),
                        Text = c.String(unicode: false),
                        AdditionalData = c.String(unicode: false),
                        ValueId = c.Int(),
                        Value = c.Decimal(precision: 18, scale: 2),
                        ValueString = c.String(maxLength: 250, unicode: false),
                        ValueQualifierId = c.Int(),
                    })
                .PrimaryKey(t => t.TransactionEventAddendumId);
            
            CreateTable(
                TableNames.TransactionEventQueue,
                c => new
                    {
                        TransactionEventQueueId = c.Int(nullable: false, identity: true),
                        TransactionEventId = c.Int(nullable: false),
                        QueuePriority = c.Int(nullable: false),
                        Queued = c.DateTime(nullable: false),
                        LastTry = c.DateTime(nullable: false),
                        TryCount = c.Int(nullable: false),
                        NextTry = c.DateTime(nullable: false),
                        GUID = c.Guid(nullable: false),
                        Aborted = c.Boolean(nullable: false),
                        AbortReason = c.String(unicode: false),
                        Failed = c.Boolean(nullable: false),
                        FailReason = c.String(unicode: false),
                        Inbound = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.TransactionEventQueueId);
            
            CreateIndex(TableNames.ApplicationLog, "ApplicationLogId", unique: true, name: "LogIndex");
            CreateIndex(
                TableNames.ApplicationSession,
                "ApplicationSessionId",
                unique: true,
                name: "ApplicationSessionIndex");
            CreateIndex(
                TableNames.APIToken,
                new[] { "AccessToken", "RefreshToken" },
                unique: true,
                name: "APIAuthenticationToken");
            CreateIndex(
                TableNames.PermissionRoleFunction,
                "PermissionRoleFunctionId",
                unique: true);
            CreateIndex(
                TableNames.GartetixAPI,
                "GartetixAPIId",
                unique: true);
            CreateIndex(
                TableNames.Timeslot,
                "TimeslotId",
                unique: true,
                name: "TimeslotIndex");
            CreateIndex(
                TableNames.TransactionEvent,
                new[] { "EventGuid", "EventType" },
                unique: true,
                name: "EventGuidIndex");
            CreateIndex(
                TableNames.TransactionEvent,
                new[] { "TransactionId", "OriginatingPropertyId" },
                name: "TransactionIndex");
            CreateIndex(
                TableNames.TransactionEventAddendum,
                new[] { "TransactionEventId", "AddendumType", "Value", "ValueString" },
                unique: true,
                name: "TransactionEventIndex");
            CreateIndex(
                TableNames.TransactionEventQueue,
                "NextTry",
                name: "NextTryIndex");
            
        }
        
        public override void Down()
        {
            DropIndex(TableNames.TransactionEventQueue, "NextTryIndex");
            DropIndex(TableNames.TransactionEventAddendum, "TransactionEventIndex");
            DropIndex(TableNames.TransactionEvent, "TransactionIndex");
            DropIndex(TableNames.TransactionEvent, "EventGuidIndex");
            DropIndex(TableNames.Timeslot, "TimeslotIndex");
            DropIndex(TableNames.GartetixAPI, "IX_GartetixAPIId");
            DropIndex(TableNames.PermissionRoleFunction, "IX_PermissionRoleFunctionId");
            DropIndex(TableNames.APIToken, "APIAuthenticationToken");
            DropIndex(TableNames.ApplicationSession, "ApplicationSessionIndex");
            DropIndex(TableNames.ApplicationLog, "LogIndex");
            DropTable(TableNames.TransactionEventQueue);
            DropTable(TableNames.TransactionEventAddendum);
            DropTable(TableNames.TransactionEvent);
            DropTable(TableNames.Timeslot);
            DropTable(TableNames.GartetixAPI);
            DropTable(TableNames.PermissionRoleFunction);
            DropTable(TableNames.ApplicationUser);
            DropTable(TableNames.PermissionFunction);
            DropTable(TableNames.PermissionRole);
            DropTable(TableNames.APIToken);
            DropTable(TableNames.APIBatch);
            DropTable(TableNames.API);
            DropTable(TableNames.ApplicationSession);
            DropTable(TableNames.ApplicationLog);
        }
    }
}
