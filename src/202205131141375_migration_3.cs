/*
 * Reverts one schema step of an Entity Framework 6 code-first model when the database is migrated
 * back below it; DbMigrator turns each call into SQL and runs them in the order written. The
 * single Down method first restores a few columns, then removes the foreign keys it names, then
 * the indexes, then columns on tables that stay, then seventeen whole tables, and finally links
 * ImageAttributeValues.Marker_MarkerID to Markers again. The order matters because SQL Server will
 * not drop a column still covered by an index or constraint, nor a table that another table's
 * foreign key still references. Every dropped table and column takes its data with it, so running
 * Down against a populated database loses data.
 */
namespace Gartetix.GartetixX.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public sealed partial class migration_3 : DbMigration
    {
        /// <summary>
        /// Runs only when the migrator targets a migration older than this one. The calls are
        /// grouped by kind rather than by table: column restores, foreign key drops, index drops,
        /// column drops, table drops, then the one index and foreign key that are rebuilt. Moving a
        /// call into an earlier group can make the generated SQL fail, for example a DropColumn
        /// placed before the DropIndex or DropForeignKey that covers the same column. Nothing here
        /// reads or moves row data, so values in dropped columns and tables are not copied anywhere
        /// first.
        /// </summary>
        public override void Down()
        {
            // The five column restores come first and touch only tables that remain afterwards
            // (ReportCollections, PlanCollections, ImageAttributeValues, ImageCollections), so no
            // later drop affects them. CollectionNumber is a non-nullable int. On a table that
            // already has rows, SQL Server can add such a column only if the rows get a value, so
            // existing rows end up with the generator-supplied default rather than any earlier
            // number.
            AddColumn("dbo.ReportCollections", "CollectionNumber", c => c.Int(nullable: false));
            // maxLength 4000 with no nullable argument gives a nullable Unicode string column, so
            // existing ReportCollections rows simply get NULL here. Anything that relies on
            // ReportName being filled must set it after the rollback.
            AddColumn("dbo.ReportCollections", "ReportName", c => c.String(maxLength: 4000));
            // Same shape as the ReportCollections restore above: a non-nullable int on
            // PlanCollections, so any rows already present receive a default value, not a
            // meaningful collection number.
            AddColumn("dbo.PlanCollections", "CollectionNumber", c => c.Int(nullable: false));
            // Marker_MarkerID is a nullable int and is the only restored column that gets a
            // foreign key again, at the very end of Down. Because every existing row starts as
            // NULL, that later foreign key cannot fail on existing data: a NULL key is not checked
            // against Markers. The index and the key are not added here because they are rebuilt
            // only after all the drops have run.
            AddColumn("dbo.ImageAttributeValues", "Marker_MarkerID", c => c.Int());
            // Restores CollectionNumber on ImageCollections as a non-nullable int, the third table
            // to get this column back; existing rows again get a default value.
            AddColumn("dbo.ImageCollections", "CollectionNumber", c => c.Int(nullable: false));
            // Foreign key drops start here. Each call names the dependent table, the dependent
            // column and the principal table, and together these must match an existing constraint
            // or the generated SQL fails. Most pairs point at dbo.Users through the three audit
            // columns CreatedByID, LastModifiedByID and DeletedByID. Those columns are dropped
            // further down, and SQL Server refuses to drop a column that a constraint still uses.
            DropForeignKey("dbo.Settings", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Settings", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Settings", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.AttributeOptions", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.AttributeOptions", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.AttributeOptions", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Attributes", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Attributes", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Attributes", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.RightsAssignments", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Roles", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Roles", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Roles", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodeAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodeAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodeAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodes", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodes", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.QRCodes", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ProjectAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Projects", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Projects", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Projects", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDatas", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDatas", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDatas", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataTelephones", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataTelephones", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataTelephones", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataMailAddresses", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataMailAddresses", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyProjectDataMailAddresses", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Companies", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Companies", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Companies", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyTelephones", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyTelephones", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyTelephones", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyMailAddresses", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyMailAddresses", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyMailAddresses", "CreatedByID", "dbo.Users");
            // From here to EmployeeAttributeValues only the LastModifiedByID keys of
            // CompanyFunctions, Functions, EmployeeFunctions, Employees, EmployeeAttributeValues
            // and EmployeeProjectDatas are dropped. Their DeletedByID and CreatedByID keys follow
            // much later in the list. All three must be gone before those tables' audit columns
            // are dropped, and they are.
            DropForeignKey("dbo.CompanyFunctions", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Functions", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeFunctions", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Employees", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeTelephones", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeTelephones", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeTelephones", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeMailAddresses", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeMailAddresses", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeMailAddresses", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDatas", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataTelephones", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataTelephones", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataTelephones", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataMailAddresses", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataMailAddresses", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataMailAddresses", "CreatedByID", "dbo.Users");
            // These two keys belong to the many-to-many link table between EmployeeProjectDatas
            // and EmployeeProjectDataGroups. Its column names follow the Navigation_KeyName
            // pattern. The link table itself is the first table dropped. EmployeeProjectDatas
            // survives the rollback, so this key must be removed while both tables still exist.
            DropForeignKey("dbo.EmployeeProjectDataEmployeeProjectDataGroups", "EmployeeProjectDataGroup_EmployeeProjectDataGroupID", "dbo.EmployeeProjectDataGroups");
            DropForeignKey("dbo.EmployeeProjectDataEmployeeProjectDataGroups", "EmployeeProjectData_EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            // EmployeeProjectDataGroups and Reports are both dropped later, but the key is still
            // dropped explicitly. Once every key among the dropped tables is gone, the DropTable
            // calls at the end can run in any order without hitting a reference.
            DropForeignKey("dbo.EmployeeProjectDataGroups", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportTextBlocks", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportTextBlocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            DropForeignKey("dbo.ReportTextBlocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportTextBlocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportTextBlocks", "CreatedByID", "dbo.Users");
            // ReportItems has two separate keys to Reports, MarkedAsCompledtedInReportID and
            // ReportID, and each one is dropped by its own name. The column name is used exactly
            // as it appears in the schema, because the call must match the existing constraint.
            DropForeignKey("dbo.ReportItems", "MarkedAsCompledtedInReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportItems", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportImages", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportImages", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportImages", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportImages", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportImages", "BinaryImageID", "dbo.BinaryImages");
            // ReportCollections stays in the database but FontStyles is dropped. This key, and the
            // ItemHeaderFontStyleID and ItemFontStyleID keys dropped a few calls later, must be
            // gone before FontStyles can be dropped. SQL Server rejects dropping a table that a
            // surviving table still references.
            DropForeignKey("dbo.ReportCollections", "RescheduledMarkerFontStyleID", "dbo.FontStyles");
            // Reports points at ReportCollections, a table that survives. The key goes now so that
            // the ReportCollectionID index and the Reports table can be removed without depending
            // on it.
            DropForeignKey("dbo.Reports", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "TextBlockTemplateID", "dbo.TextBlockTemplates");
            // TextBlockTemplates references Projects, which remains; only its audit columns and
            // its ProjectShort index are removed later. This drop lets TextBlockTemplates be
            // removed while Projects keeps its rows.
            DropForeignKey("dbo.TextBlockTemplates", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.TextBlockTemplates", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TextBlockTemplates", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TextBlockTemplates", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionTextBlocks", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollections", "LastModifiedByID", "dbo.Users");
            // With the RescheduledMarkerFontStyleID key dropped above, these two calls remove the
            // other two links from ReportCollections to FontStyles. After them the three
            // FontStyleID columns on ReportCollections no longer take part in any constraint, and
            // their indexes and the columns themselves are dropped further down.
            DropForeignKey("dbo.ReportCollections", "ItemHeaderFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.ReportCollections", "ItemFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.Folders", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.MarkerAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.MarkerAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.MarkerAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Markers", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Markers", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Markers", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.PlanVersions", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.PlanVersions", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.PlanVersions", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollections", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollections", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.PlanCollections", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.PlanAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.PlanAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.PlanAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Plans", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Plans", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Plans", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollections", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Images", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ImageAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ImageAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ImageAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Images", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Images", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollections", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ImageCollections", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.FolderAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.FolderAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.FolderAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Folders", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Folders", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollections", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportCollections", "CreatedByID", "dbo.Users");
            // The keys of ReportItems are split across the list: ChapterID and
            // StatusTextFontStyleID here, then PredecessorID, RootID and ParentReportItemID
            // further on. Three of these point back at ReportItems itself. All of them, and the
            // keys from ReportItemImages, ReportItemDocuments, ReportItemAttributeValues and
            // InvolvedEntities that point at ReportItems, are gone before ReportItems is dropped.
            DropForeignKey("dbo.ReportItems", "ChapterID", "dbo.Chapters");
            DropForeignKey("dbo.ReportItems", "StatusTextFontStyleID", "dbo.FontStyles");
            DropForeignKey("dbo.ReportItemImages", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItemImages", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemImages", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemImages", "CreatedByID", "dbo.Users");
            // BinaryImages stays (only its audit columns and ThumbnailImage are dropped), so this
            // key from the dropped ReportItemImages table to it is removed explicitly. The same
            // applies to ReportImages.BinaryImageID above.
            DropForeignKey("dbo.ReportItemImages", "BinaryImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.ReportItemDocuments", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItemDocuments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemDocuments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemDocuments", "CreatedByID", "dbo.Users");
            // BinaryDocuments is dropped too, but it is listed after ReportItemDocuments among the
            // table drops. Removing the key here means that order does not matter.
            DropForeignKey("dbo.ReportItemDocuments", "BinaryDocumentID", "dbo.BinaryDocuments");
            DropForeignKey("dbo.BinaryDocuments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.BinaryDocuments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.BinaryDocuments", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemAttributeValues", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItemAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemAttributeValues", "AttributeID", "dbo.Attributes");
            // PredecessorID, RootID and ParentReportItemID are self-references on ReportItems, a
            // row pointing at another row of the same table. They are dropped like any other key.
            DropForeignKey("dbo.ReportItems", "PredecessorID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItems", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.InvolvedEntities", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.InvolvedEntities", "LastModifiedByID", "dbo.Users");
            // InvolvedEntities links a report item to either an EmployeeProjectData or an
            // EmployeeProjectDataGroup through two separate nullable-looking keys.
            // EmployeeProjectDatas survives and EmployeeProjectDataGroups does not, so both keys
            // must go before any table drop.
            DropForeignKey("dbo.InvolvedEntities", "EmployeeProjectDataGroupID", "dbo.EmployeeProjectDataGroups");
            DropForeignKey("dbo.InvolvedEntities", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.InvolvedEntities", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.InvolvedEntities", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItems", "RootID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItems", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItems", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItems", "ParentReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.Chapters", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.Chapters", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Chapters", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Chapters", "CreatedByID", "dbo.Users");
            // Chapters points at itself through ParentChapterID and at the surviving
            // ReportCollections through ReportCollectionID. Both keys are removed so Chapters can
            // be dropped without touching ReportCollections.
            DropForeignKey("dbo.Chapters", "ParentChapterID", "dbo.Chapters");
            DropForeignKey("dbo.ReportAttributeValues", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportAttributeValues", "AttributeID", "dbo.Attributes");
            // Reports carries its own self-references, PredecessorID here and RootID a few calls
            // below. Like the ReportItems self-references, they are dropped individually.
            DropForeignKey("dbo.Reports", "PredecessorID", "dbo.Reports");
            DropForeignKey("dbo.ParticipantMailingItems", "ReportID", "dbo.Reports");
            // ParticipantMailingItems has two keys into EmployeeProjectDatas,
            // SubstituteEmployeeProjectDataID and EmployeeProjectDataID. EmployeeProjectDatas
            // survives, so both must be removed before ParticipantMailingItems is dropped.
            DropForeignKey("dbo.ParticipantMailingItems", "SubstituteEmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.ParticipantMailingItems", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ParticipantMailingItems", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.ParticipantMailingItems", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ParticipantMailingItems", "CreatedByID", "dbo.Users");
            // Reports references EmployeeProjectDatas through five columns (MeetingLeaderID,
            // ITSentByID, ITReleasedByID, ITAuthorID, AuthorID) and CompanyProjectDatas through
            // two (FollowUpMeetingCompanyID, CompanyID). All of these principal tables survive the
            // rollback, so every one of these keys must be dropped for Reports to go.
            DropForeignKey("dbo.Reports", "MeetingLeaderID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Reports", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Reports", "ITSentByID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Reports", "ITReleasedByID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Reports", "ITAuthorID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.Reports", "InviteTextFontStyleID", "dbo.FontStyles");
            // FontStyles references Projects and Users, both of which remain. These keys are
            // dropped before FontStyles itself, which is removed near the end together with the
            // other report tables.
            DropForeignKey("dbo.FontStyles", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.FontStyles", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.FontStyles", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.FontStyles", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Reports", "RootID", "dbo.Reports");
            DropForeignKey("dbo.Reports", "FollowUpMeetingCompanyID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.Reports", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Reports", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Reports", "CompanyID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.Reports", "AuthorID", "dbo.EmployeeProjectDatas");
            // EmployeeProjectDataGroups is tied to Projects and to Users through its audit
            // columns. Along with the ReportID key dropped earlier, these are its last outgoing
            // keys.
            DropForeignKey("dbo.EmployeeProjectDataGroups", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.EmployeeProjectDataGroups", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataGroups", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDataGroups", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.BinaryImages", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.BinaryImages", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.BinaryImages", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDatas", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeProjectDatas", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeAttributeValues", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Departments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Departments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Departments", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Employees", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Employees", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeFunctions", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.EmployeeFunctions", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.Functions", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Functions", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyFunctions", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyFunctions", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyAttributeValues", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyAttributeValues", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.CompanyAttributeValues", "CreatedByID", "dbo.Users");
            // The three audit keys of Users point back at Users itself and are dropped last among
            // the foreign keys. Every other table's audit key into Users is already gone at this
            // point. Only after this can the audit columns on Users be dropped.
            DropForeignKey("dbo.Users", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.Users", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.Users", "CreatedByID", "dbo.Users");
            // Index drops start here, after all the foreign key drops. Each call names the table
            // and the column list of one index, and the scaffolded index name is derived from
            // those columns, so the list must match the existing index exactly. The two indexes on
            // the link table go first.
            DropIndex("dbo.EmployeeProjectDataEmployeeProjectDataGroups", new[] { "EmployeeProjectDataGroup_EmployeeProjectDataGroupID" });
            DropIndex("dbo.EmployeeProjectDataEmployeeProjectDataGroups", new[] { "EmployeeProjectData_EmployeeProjectDataID" });
            // Indexes on the audit columns are removed table by table because SQL Server does not
            // allow dropping a column while an index still covers it. For each table the three
            // DeletedByID, LastModifiedByID and CreatedByID indexes are dropped before its
            // matching DropColumn calls.
            DropIndex("dbo.Settings", new[] { "DeletedByID" });
            DropIndex("dbo.Settings", new[] { "LastModifiedByID" });
            DropIndex("dbo.Settings", new[] { "CreatedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "DeletedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "LastModifiedByID" });
            DropIndex("dbo.RightsAssignments", new[] { "CreatedByID" });
            DropIndex("dbo.Roles", new[] { "DeletedByID" });
            DropIndex("dbo.Roles", new[] { "LastModifiedByID" });
            DropIndex("dbo.Roles", new[] { "CreatedByID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.QRCodes", new[] { "DeletedByID" });
            DropIndex("dbo.QRCodes", new[] { "LastModifiedByID" });
            DropIndex("dbo.QRCodes", new[] { "CreatedByID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyProjectDataTelephones", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyProjectDataTelephones", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyProjectDataTelephones", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyProjectDataMailAddresses", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyProjectDataMailAddresses", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyProjectDataMailAddresses", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyTelephones", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyTelephones", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyTelephones", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyMailAddresses", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyMailAddresses", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyMailAddresses", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeTelephones", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeTelephones", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeTelephones", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeMailAddresses", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeMailAddresses", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeMailAddresses", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeProjectDataTelephones", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeProjectDataTelephones", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeProjectDataTelephones", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeProjectDataMailAddresses", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeProjectDataMailAddresses", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeProjectDataMailAddresses", new[] { "CreatedByID" });
            // Every table that gets an IsDeleted index dropped here is one of the sixteen tables
            // removed with a DynamicFilter annotation at the end. The IsDeleted column belongs to
            // those tables and disappears with them, so no DropColumn call names it.
            DropIndex("dbo.ReportTextBlocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportTextBlocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportTextBlocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportTextBlocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportTextBlocks", new[] { "ReportID" });
            DropIndex("dbo.ReportTextBlocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.ReportImages", new[] { "IsDeleted" });
            DropIndex("dbo.ReportImages", new[] { "DeletedByID" });
            DropIndex("dbo.ReportImages", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportImages", new[] { "CreatedByID" });
            DropIndex("dbo.ReportImages", new[] { "BinaryImageID" });
            DropIndex("dbo.ReportImages", new[] { "ReportID" });
            DropIndex("dbo.TextBlockTemplates", new[] { "IsDeleted" });
            DropIndex("dbo.TextBlockTemplates", new[] { "DeletedByID" });
            DropIndex("dbo.TextBlockTemplates", new[] { "LastModifiedByID" });
            DropIndex("dbo.TextBlockTemplates", new[] { "CreatedByID" });
            // TextBlockTemplateName has an index only on TextBlockTemplates, which is dropped
            // anyway. The index still goes in this phase, with the others.
            DropIndex("dbo.TextBlockTemplates", new[] { "TextBlockTemplateName" });
            DropIndex("dbo.TextBlockTemplates", new[] { "ProjectID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "IsDeleted" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "CreatedByID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollectionTextBlocks", new[] { "TextBlockTemplateID" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.MarkerAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.MarkerAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.MarkerAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Markers", new[] { "DeletedByID" });
            DropIndex("dbo.Markers", new[] { "LastModifiedByID" });
            DropIndex("dbo.Markers", new[] { "CreatedByID" });
            DropIndex("dbo.PlanVersions", new[] { "DeletedByID" });
            DropIndex("dbo.PlanVersions", new[] { "LastModifiedByID" });
            DropIndex("dbo.PlanVersions", new[] { "CreatedByID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.PlanCollections", new[] { "DeletedByID" });
            DropIndex("dbo.PlanCollections", new[] { "LastModifiedByID" });
            DropIndex("dbo.PlanCollections", new[] { "CreatedByID" });
            // CollectionShort is indexed on PlanCollections, and the same happens for
            // ImageCollections, ReportCollections, Folders (FolderShort) and Projects
            // (ProjectShort). Only the index is dropped, not the column, so after the rollback
            // these columns still hold their values but are no longer indexed.
            DropIndex("dbo.PlanCollections", new[] { "CollectionShort" });
            DropIndex("dbo.PlanAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.PlanAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.PlanAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Plans", new[] { "DeletedByID" });
            DropIndex("dbo.Plans", new[] { "LastModifiedByID" });
            DropIndex("dbo.Plans", new[] { "CreatedByID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Images", new[] { "DeletedByID" });
            DropIndex("dbo.Images", new[] { "LastModifiedByID" });
            DropIndex("dbo.Images", new[] { "CreatedByID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.ImageCollections", new[] { "DeletedByID" });
            DropIndex("dbo.ImageCollections", new[] { "LastModifiedByID" });
            DropIndex("dbo.ImageCollections", new[] { "CreatedByID" });
            DropIndex("dbo.ImageCollections", new[] { "CollectionShort" });
            DropIndex("dbo.FolderAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.FolderAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.FolderAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Folders", new[] { "DeletedByID" });
            DropIndex("dbo.Folders", new[] { "LastModifiedByID" });
            DropIndex("dbo.Folders", new[] { "CreatedByID" });
            // Folders keeps the FolderShort column but loses its index here. Folders also loses
            // the three audit indexes just above, which its audit columns being dropped later
            // require.
            DropIndex("dbo.Folders", new[] { "FolderShort" });
            DropIndex("dbo.ReportItemImages", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemImages", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemImages", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemImages", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemImages", new[] { "BinaryImageID" });
            DropIndex("dbo.ReportItemImages", new[] { "ReportItemID" });
            DropIndex("dbo.BinaryDocuments", new[] { "IsDeleted" });
            DropIndex("dbo.BinaryDocuments", new[] { "DeletedByID" });
            DropIndex("dbo.BinaryDocuments", new[] { "LastModifiedByID" });
            DropIndex("dbo.BinaryDocuments", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemDocuments", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "BinaryDocumentID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "ReportItemID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "ReportItemID" });
            DropIndex("dbo.InvolvedEntities", new[] { "IsDeleted" });
            DropIndex("dbo.InvolvedEntities", new[] { "DeletedByID" });
            DropIndex("dbo.InvolvedEntities", new[] { "LastModifiedByID" });
            DropIndex("dbo.InvolvedEntities", new[] { "CreatedByID" });
            DropIndex("dbo.InvolvedEntities", new[] { "ReportItemID" });
            DropIndex("dbo.InvolvedEntities", new[] { "EmployeeProjectDataGroupID" });
            DropIndex("dbo.InvolvedEntities", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.ReportItems", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItems", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItems", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItems", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItems", new[] { "ChapterID" });
            // ReportItems has twelve indexes, one per key column plus IsDeleted and
            // ReportItemShort. All of them are listed so the table carries none of them when it is
            // dropped.
            DropIndex("dbo.ReportItems", new[] { "MarkedAsCompledtedInReportID" });
            DropIndex("dbo.ReportItems", new[] { "ParentReportItemID" });
            DropIndex("dbo.ReportItems", new[] { "StatusTextFontStyleID" });
            DropIndex("dbo.ReportItems", new[] { "PredecessorID" });
            DropIndex("dbo.ReportItems", new[] { "RootID" });
            DropIndex("dbo.ReportItems", new[] { "ReportID" });
            // ReportItemShort is the only plain data column on ReportItems whose index is named
            // here. It is dropped together with the table, since no DropColumn targets it.
            DropIndex("dbo.ReportItems", new[] { "ReportItemShort" });
            DropIndex("dbo.Chapters", new[] { "IsDeleted" });
            DropIndex("dbo.Chapters", new[] { "DeletedByID" });
            DropIndex("dbo.Chapters", new[] { "LastModifiedByID" });
            DropIndex("dbo.Chapters", new[] { "CreatedByID" });
            DropIndex("dbo.Chapters", new[] { "ReportCollectionID" });
            DropIndex("dbo.Chapters", new[] { "ParentChapterID" });
            // The ChapterShort index on Chapters, like the ReportItemShort index, goes away along
            // with a table that is itself dropped later.
            DropIndex("dbo.Chapters", new[] { "ChapterShort" });
            DropIndex("dbo.ReportCollections", new[] { "DeletedByID" });
            DropIndex("dbo.ReportCollections", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportCollections", new[] { "CreatedByID" });
            // Among the seven ReportCollections indexes, the three FontStyleID indexes and the
            // three audit indexes cover columns that are dropped below. CollectionShort is the one
            // covering a column that stays.
            DropIndex("dbo.ReportCollections", new[] { "CollectionShort" });
            DropIndex("dbo.ReportCollections", new[] { "ItemFontStyleID" });
            DropIndex("dbo.ReportCollections", new[] { "ItemHeaderFontStyleID" });
            DropIndex("dbo.ReportCollections", new[] { "RescheduledMarkerFontStyleID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "IsDeleted" });
            DropIndex("dbo.ReportAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "ReportID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "IsDeleted" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "DeletedByID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "LastModifiedByID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "CreatedByID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "SubstituteEmployeeProjectDataID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "ReportID" });
            DropIndex("dbo.ParticipantMailingItems", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.FontStyles", new[] { "IsDeleted" });
            DropIndex("dbo.FontStyles", new[] { "DeletedByID" });
            DropIndex("dbo.FontStyles", new[] { "LastModifiedByID" });
            DropIndex("dbo.FontStyles", new[] { "CreatedByID" });
            DropIndex("dbo.FontStyles", new[] { "ProjectID" });
            DropIndex("dbo.Reports", new[] { "IsDeleted" });
            DropIndex("dbo.Reports", new[] { "DeletedByID" });
            DropIndex("dbo.Reports", new[] { "LastModifiedByID" });
            DropIndex("dbo.Reports", new[] { "CreatedByID" });
            DropIndex("dbo.Reports", new[] { "ReportCollectionID" });
            // Reports has sixteen indexes, one for each of its key columns plus IsDeleted,
            // AuthorSign and ReportCode. All of them are removed here, before the Reports table is
            // dropped.
            DropIndex("dbo.Reports", new[] { "InviteTextFontStyleID" });
            DropIndex("dbo.Reports", new[] { "FollowUpMeetingCompanyID" });
            DropIndex("dbo.Reports", new[] { "CompanyID" });
            DropIndex("dbo.Reports", new[] { "ITSentByID" });
            DropIndex("dbo.Reports", new[] { "ITReleasedByID" });
            DropIndex("dbo.Reports", new[] { "ITAuthorID" });
            DropIndex("dbo.Reports", new[] { "PredecessorID" });
            DropIndex("dbo.Reports", new[] { "RootID" });
            DropIndex("dbo.Reports", new[] { "AuthorID" });
            DropIndex("dbo.Reports", new[] { "MeetingLeaderID" });
            // AuthorSign and ReportCode are the two non-key columns of Reports that are indexed.
            // They have no DropColumn of their own because the whole table goes.
            DropIndex("dbo.Reports", new[] { "AuthorSign" });
            DropIndex("dbo.Reports", new[] { "ReportCode" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "IsDeleted" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "ReportID" });
            DropIndex("dbo.EmployeeProjectDataGroups", new[] { "ProjectID" });
            DropIndex("dbo.BinaryImages", new[] { "DeletedByID" });
            DropIndex("dbo.BinaryImages", new[] { "LastModifiedByID" });
            DropIndex("dbo.BinaryImages", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Departments", new[] { "DeletedByID" });
            DropIndex("dbo.Departments", new[] { "LastModifiedByID" });
            DropIndex("dbo.Departments", new[] { "CreatedByID" });
            DropIndex("dbo.Employees", new[] { "DeletedByID" });
            DropIndex("dbo.Employees", new[] { "LastModifiedByID" });
            DropIndex("dbo.Employees", new[] { "CreatedByID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "DeletedByID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "LastModifiedByID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "CreatedByID" });
            DropIndex("dbo.Functions", new[] { "DeletedByID" });
            DropIndex("dbo.Functions", new[] { "LastModifiedByID" });
            DropIndex("dbo.Functions", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyFunctions", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyFunctions", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyFunctions", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "CreatedByID" });
            DropIndex("dbo.Companies", new[] { "DeletedByID" });
            DropIndex("dbo.Companies", new[] { "LastModifiedByID" });
            DropIndex("dbo.Companies", new[] { "CreatedByID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "DeletedByID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "LastModifiedByID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "CreatedByID" });
            DropIndex("dbo.Projects", new[] { "DeletedByID" });
            DropIndex("dbo.Projects", new[] { "LastModifiedByID" });
            DropIndex("dbo.Projects", new[] { "CreatedByID" });
            // Projects keeps its rows and its ProjectShort column, but loses this index and its
            // three audit indexes. Other surviving tables still point at Projects through keys
            // this method does not touch.
            DropIndex("dbo.Projects", new[] { "ProjectShort" });
            DropIndex("dbo.Users", new[] { "DeletedByID" });
            DropIndex("dbo.Users", new[] { "LastModifiedByID" });
            // The audit indexes on Users are dropped only now, after the self-referencing keys on
            // the same columns were removed in the foreign key phase.
            DropIndex("dbo.Users", new[] { "CreatedByID" });
            DropIndex("dbo.Attributes", new[] { "DeletedByID" });
            DropIndex("dbo.Attributes", new[] { "LastModifiedByID" });
            DropIndex("dbo.Attributes", new[] { "CreatedByID" });
            DropIndex("dbo.AttributeOptions", new[] { "DeletedByID" });
            DropIndex("dbo.AttributeOptions", new[] { "LastModifiedByID" });
            DropIndex("dbo.AttributeOptions", new[] { "CreatedByID" });
            // Column drops start here, once every index and key on these columns is gone. Each
            // DropColumn runs against a table that survives. The stored values are lost for good,
            // and restoring the schema later does not bring them back.
            DropColumn("dbo.Settings", "DeletedByID");
            DropColumn("dbo.Settings", "LastModifiedByID");
            DropColumn("dbo.Settings", "CreatedByID");
            // BinaryValue on Settings has no index or key in this method, so it can be dropped
            // directly. Any binary data stored in it is discarded.
            DropColumn("dbo.Settings", "BinaryValue");
            DropColumn("dbo.MarkerAttributeValues", "DeletedByID");
            DropColumn("dbo.MarkerAttributeValues", "LastModifiedByID");
            DropColumn("dbo.MarkerAttributeValues", "CreatedByID");
            DropColumn("dbo.QRCodeAttributeValues", "DeletedByID");
            DropColumn("dbo.QRCodeAttributeValues", "LastModifiedByID");
            DropColumn("dbo.QRCodeAttributeValues", "CreatedByID");
            DropColumn("dbo.QRCodes", "DeletedByID");
            DropColumn("dbo.QRCodes", "LastModifiedByID");
            DropColumn("dbo.QRCodes", "CreatedByID");
            DropColumn("dbo.ProjectAttributeValues", "DeletedByID");
            DropColumn("dbo.ProjectAttributeValues", "LastModifiedByID");
            DropColumn("dbo.ProjectAttributeValues", "CreatedByID");
            DropColumn("dbo.RightsAssignments", "DeletedByID");
            DropColumn("dbo.RightsAssignments", "LastModifiedByID");
            DropColumn("dbo.RightsAssignments", "CreatedByID");
            DropColumn("dbo.Roles", "DeletedByID");
            DropColumn("dbo.Roles", "LastModifiedByID");
            DropColumn("dbo.Roles", "CreatedByID");
            // The audit columns of Users are dropped after their self-referencing keys and
            // indexes. They sit among the other tables' column drops because none of those still
            // depends on them at this point.
            DropColumn("dbo.Users", "DeletedByID");
            DropColumn("dbo.Users", "LastModifiedByID");
            DropColumn("dbo.Users", "CreatedByID");
            DropColumn("dbo.ReportCollectionAttributeValues", "DeletedByID");
            DropColumn("dbo.ReportCollectionAttributeValues", "LastModifiedByID");
            DropColumn("dbo.ReportCollectionAttributeValues", "CreatedByID");
            DropColumn("dbo.ReportCollections", "DeletedByID");
            DropColumn("dbo.ReportCollections", "LastModifiedByID");
            DropColumn("dbo.ReportCollections", "CreatedByID");
            // ReportCollections loses its audit columns plus SortingNumber, the three FontStyleID
            // columns and Description. The FontStyleID columns could only be dropped because their
            // keys and indexes were removed earlier. ReportName and CollectionNumber, restored at
            // the top, remain.
            DropColumn("dbo.ReportCollections", "SortingNumber");
            DropColumn("dbo.ReportCollections", "ItemFontStyleID");
            DropColumn("dbo.ReportCollections", "ItemHeaderFontStyleID");
            DropColumn("dbo.ReportCollections", "RescheduledMarkerFontStyleID");
            DropColumn("dbo.ReportCollections", "Description");
            DropColumn("dbo.Markers", "DeletedByID");
            DropColumn("dbo.Markers", "LastModifiedByID");
            DropColumn("dbo.Markers", "CreatedByID");
            DropColumn("dbo.PlanVersions", "DeletedByID");
            DropColumn("dbo.PlanVersions", "LastModifiedByID");
            DropColumn("dbo.PlanVersions", "CreatedByID");
            DropColumn("dbo.PlanCollectionAttributeValues", "DeletedByID");
            DropColumn("dbo.PlanCollectionAttributeValues", "LastModifiedByID");
            DropColumn("dbo.PlanCollectionAttributeValues", "CreatedByID");
            DropColumn("dbo.PlanCollections", "DeletedByID");
            DropColumn("dbo.PlanCollections", "LastModifiedByID");
            DropColumn("dbo.PlanCollections", "CreatedByID");
            // PlanCollections and ImageCollections each lose SortingNumber here, while keeping the
            // CollectionNumber column restored at the start of Down.
            DropColumn("dbo.PlanCollections", "SortingNumber");
            DropColumn("dbo.PlanAttributeValues", "DeletedByID");
            DropColumn("dbo.PlanAttributeValues", "LastModifiedByID");
            DropColumn("dbo.PlanAttributeValues", "CreatedByID");
            DropColumn("dbo.Plans", "DeletedByID");
            DropColumn("dbo.Plans", "LastModifiedByID");
            DropColumn("dbo.Plans", "CreatedByID");
            DropColumn("dbo.ImageAttributeValues", "DeletedByID");
            DropColumn("dbo.ImageAttributeValues", "LastModifiedByID");
            DropColumn("dbo.ImageAttributeValues", "CreatedByID");
            DropColumn("dbo.Images", "DeletedByID");
            DropColumn("dbo.Images", "LastModifiedByID");
            DropColumn("dbo.Images", "CreatedByID");
            DropColumn("dbo.ImageCollectionAttributeValues", "DeletedByID");
            DropColumn("dbo.ImageCollectionAttributeValues", "LastModifiedByID");
            DropColumn("dbo.ImageCollectionAttributeValues", "CreatedByID");
            DropColumn("dbo.ImageCollections", "DeletedByID");
            DropColumn("dbo.ImageCollections", "LastModifiedByID");
            DropColumn("dbo.ImageCollections", "CreatedByID");
            DropColumn("dbo.ImageCollections", "SortingNumber");
            DropColumn("dbo.FolderAttributeValues", "DeletedByID");
            DropColumn("dbo.FolderAttributeValues", "LastModifiedByID");
            DropColumn("dbo.FolderAttributeValues", "CreatedByID");
            DropColumn("dbo.Folders", "DeletedByID");
            DropColumn("dbo.Folders", "LastModifiedByID");
            DropColumn("dbo.Folders", "CreatedByID");
            DropColumn("dbo.CompanyProjectDataTelephones", "DeletedByID");
            DropColumn("dbo.CompanyProjectDataTelephones", "LastModifiedByID");
            DropColumn("dbo.CompanyProjectDataTelephones", "CreatedByID");
            DropColumn("dbo.CompanyProjectDataMailAddresses", "DeletedByID");
            DropColumn("dbo.CompanyProjectDataMailAddresses", "LastModifiedByID");
            DropColumn("dbo.CompanyProjectDataMailAddresses", "CreatedByID");
            DropColumn("dbo.CompanyTelephones", "DeletedByID");
            DropColumn("dbo.CompanyTelephones", "LastModifiedByID");
            DropColumn("dbo.CompanyTelephones", "CreatedByID");
            DropColumn("dbo.CompanyMailAddresses", "DeletedByID");
            DropColumn("dbo.CompanyMailAddresses", "LastModifiedByID");
            DropColumn("dbo.CompanyMailAddresses", "CreatedByID");
            DropColumn("dbo.EmployeeTelephones", "DeletedByID");
            DropColumn("dbo.EmployeeTelephones", "LastModifiedByID");
            DropColumn("dbo.EmployeeTelephones", "CreatedByID");
            DropColumn("dbo.EmployeeMailAddresses", "DeletedByID");
            DropColumn("dbo.EmployeeMailAddresses", "LastModifiedByID");
            DropColumn("dbo.EmployeeMailAddresses", "CreatedByID");
            DropColumn("dbo.EmployeeProjectDataTelephones", "DeletedByID");
            DropColumn("dbo.EmployeeProjectDataTelephones", "LastModifiedByID");
            DropColumn("dbo.EmployeeProjectDataTelephones", "CreatedByID");
            DropColumn("dbo.EmployeeProjectDataMailAddresses", "DeletedByID");
            DropColumn("dbo.EmployeeProjectDataMailAddresses", "LastModifiedByID");
            DropColumn("dbo.EmployeeProjectDataMailAddresses", "CreatedByID");
            DropColumn("dbo.BinaryImages", "DeletedByID");
            DropColumn("dbo.BinaryImages", "LastModifiedByID");
            DropColumn("dbo.BinaryImages", "CreatedByID");
            // ThumbnailImage holds image data on the surviving BinaryImages table. Dropping it
            // discards every stored thumbnail, while the rest of each BinaryImages row remains.
            DropColumn("dbo.BinaryImages", "ThumbnailImage");
            DropColumn("dbo.EmployeeProjectDatas", "DeletedByID");
            DropColumn("dbo.EmployeeProjectDatas", "LastModifiedByID");
            DropColumn("dbo.EmployeeProjectDatas", "CreatedByID");
            DropColumn("dbo.EmployeeAttributeValues", "DeletedByID");
            DropColumn("dbo.EmployeeAttributeValues", "LastModifiedByID");
            DropColumn("dbo.EmployeeAttributeValues", "CreatedByID");
            DropColumn("dbo.Departments", "DeletedByID");
            DropColumn("dbo.Departments", "LastModifiedByID");
            DropColumn("dbo.Departments", "CreatedByID");
            DropColumn("dbo.Employees", "DeletedByID");
            DropColumn("dbo.Employees", "LastModifiedByID");
            DropColumn("dbo.Employees", "CreatedByID");
            DropColumn("dbo.EmployeeFunctions", "DeletedByID");
            DropColumn("dbo.EmployeeFunctions", "LastModifiedByID");
            DropColumn("dbo.EmployeeFunctions", "CreatedByID");
            DropColumn("dbo.Functions", "DeletedByID");
            DropColumn("dbo.Functions", "LastModifiedByID");
            DropColumn("dbo.Functions", "CreatedByID");
            DropColumn("dbo.CompanyFunctions", "DeletedByID");
            DropColumn("dbo.CompanyFunctions", "LastModifiedByID");
            DropColumn("dbo.CompanyFunctions", "CreatedByID");
            DropColumn("dbo.CompanyAttributeValues", "DeletedByID");
            DropColumn("dbo.CompanyAttributeValues", "LastModifiedByID");
            DropColumn("dbo.CompanyAttributeValues", "CreatedByID");
            DropColumn("dbo.Companies", "DeletedByID");
            DropColumn("dbo.Companies", "LastModifiedByID");
            DropColumn("dbo.Companies", "CreatedByID");
            DropColumn("dbo.CompanyProjectDatas", "DeletedByID");
            DropColumn("dbo.CompanyProjectDatas", "LastModifiedByID");
            DropColumn("dbo.CompanyProjectDatas", "CreatedByID");
            DropColumn("dbo.Projects", "DeletedByID");
            DropColumn("dbo.Projects", "LastModifiedByID");
            DropColumn("dbo.Projects", "CreatedByID");
            DropColumn("dbo.Attributes", "DeletedByID");
            DropColumn("dbo.Attributes", "LastModifiedByID");
            DropColumn("dbo.Attributes", "CreatedByID");
            // Attributes loses its audit columns and seven more: SortingNumber, four Print*
            // columns, IsReportItem and IsReport. None of these seven had an index or key in this
            // method, so they are dropped straight away.
            DropColumn("dbo.Attributes", "SortingNumber");
            DropColumn("dbo.Attributes", "PrintOptionLong");
            DropColumn("dbo.Attributes", "PrintOptionShort");
            DropColumn("dbo.Attributes", "PrintAttributeLong");
            DropColumn("dbo.Attributes", "PrintAttributeShort");
            DropColumn("dbo.Attributes", "IsReportItem");
            DropColumn("dbo.Attributes", "IsReport");
            DropColumn("dbo.AttributeOptions", "DeletedByID");
            DropColumn("dbo.AttributeOptions", "LastModifiedByID");
            DropColumn("dbo.AttributeOptions", "CreatedByID");
            // AttributeOptions keeps its rows but loses SortingNumber and its audit columns. This
            // is the last DropColumn before the table drops.
            DropColumn("dbo.AttributeOptions", "SortingNumber");
            // Table drops start here. By now no foreign key among the listed tables remains, so
            // they could go in any order. The link table comes first and is the only table dropped
            // without a removed annotation.
            DropTable("dbo.EmployeeProjectDataEmployeeProjectDataGroups");
            // removedAnnotations tells the migration pipeline that the table-level annotation
            // under this key, naming an EntityFramework.DynamicFilters filter definition on
            // IsDeleted, goes away with the table. The dictionary carries only the annotation key
            // and value, not any column definition. The same pattern repeats for each of the
            // following fifteen table drops.
            DropTable("dbo.ReportTextBlocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportTextBlock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportImages",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.TextBlockTemplates",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TextBlockTemplate_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollectionTextBlocks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionTextBlock_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportItemImages",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // BinaryDocuments is dropped before ReportItemDocuments even though
            // ReportItemDocuments referenced it. This only works because the BinaryDocumentID key
            // was already removed in the foreign key phase.
            DropTable("dbo.BinaryDocuments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_BinaryDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportItemDocuments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemDocument_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportItemAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.InvolvedEntities",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_InvolvedEntity_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // ReportItems goes after every table that pointed at it (ReportItemImages,
            // ReportItemDocuments, ReportItemAttributeValues, InvolvedEntities). Its own keys into
            // Chapters, FontStyles and Reports were dropped earlier, so neither side blocks the
            // drop.
            DropTable("dbo.ReportItems",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Chapters",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Chapter_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ParticipantMailingItems",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ParticipantMailingItem_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // FontStyles can be dropped while ReportCollections survives only because the three
            // FontStyleID keys from ReportCollections were removed in the foreign key phase.
            // Reports, which also pointed at FontStyles, is dropped right after.
            DropTable("dbo.FontStyles",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_FontStyle_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Reports is dropped late in the list, after the tables that referenced it. Its many
            // keys into EmployeeProjectDatas, CompanyProjectDatas, FontStyles, ReportCollections
            // and itself were all removed earlier.
            DropTable("dbo.Reports",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Report_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // EmployeeProjectDataGroups is the last table dropped. The link table and
            // InvolvedEntities, which referenced it, are already gone.
            DropTable("dbo.EmployeeProjectDataGroups",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeProjectDataGroup_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // This index is built only after all drops, on the Marker_MarkerID column added at the
            // start of Down. Creating it before the AddColumn would fail because the column would
            // not exist yet. It gives the foreign key below an index on its dependent column, in
            // line with how every other key column in this schema is indexed.
            CreateIndex("dbo.ImageAttributeValues", "Marker_MarkerID");
            // Points the restored Marker_MarkerID at Markers.MarkerID. Markers survives the
            // rollback, losing only its audit columns. AddForeignKey defaults to no cascade
            // delete, so deleting a Marker that an ImageAttributeValues row still references is
            // rejected rather than removing that row. Existing rows hold NULL in this column, so
            // adding the constraint does not conflict with current data.
            AddForeignKey("dbo.ImageAttributeValues", "Marker_MarkerID", "dbo.Markers", "MarkerID");
        }
    }
}
