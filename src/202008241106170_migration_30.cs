/*
 * Adds tables for report item comments, task item review requests, report item change logs and a
 * report-item-to-user link, and gives a set of attribute-value tables an optional
 * AttributeOptionID reference plus several new flag columns. Entity Framework 6 runs Up when
 * migrating forward past this migration's Id and Down when rolling it back, each as a sequence of
 * schema operations executed in the order written. Up creates tables, then columns, then indexes,
 * then foreign keys, so every object exists before anything refers to it. Down removes the same
 * objects in the opposite dependency order.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;

namespace Gartetix.GartetixX.Data
{
    public partial class migration_30 : DbMigration
    {
        /// <summary>
        /// Order matters here: ReportItemComments must exist before ReportItemDocuments and
        /// ReportItemImages get a foreign key to it, and each added AttributeOptionID column must
        /// exist before its index and constraint. Tables that appear only as foreign-key targets,
        /// such as dbo.Users, dbo.ReportItems and dbo.AttributeOptions, are not created here and
        /// must already exist, or the constraint statements fail.
        /// </summary>
        public override void Up()
        {
            // Each comment row belongs to one report item because ReportItemID is required.
            // Finding has no maxLength, so it is unbounded (nvarchar(max) on SQL Server), while
            // Recommendation is capped at 4000 characters. CreatedByID, LastModifiedByID and
            // DeletedByID are nullable references to dbo.Users. RowGUID and the two dates are
            // required and get no database default here. The annotation attaches a dynamic filter
            // named for IsDeleted, and IsDeleted gets its own index. ForeignKey defaults to no
            // cascade delete, so a referenced user or report item cannot be deleted while comments
            // point to it.
            CreateTable(
                "dbo.ReportItemComments",
                c => new
                    {
                        ReportItemCommentID = c.Int(nullable: false, identity: true),
                        ReportItemID = c.Int(nullable: false),
                        Finding = c.String(),
                        Recommendation = c.String(maxLength: 4000),
                        RowGUID = c.Guid(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsPublic = c.Boolean(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemComment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportItemCommentID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.ReportItems", t => t.ReportItemID)
                .Index(t => t.ReportItemID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // TaskItemID and RequesterEmployeeID are required. The requesting company and both
            // reviewer references, employee project data and company project data, are nullable,
            // and nothing in the schema requires one reviewer to be set or forbids setting both.
            // ReviewStatus is a nullable int kept alongside the separate IsReviewed and IsApproved
            // flags; the schema does not tie these three together. Every referencing column gets
            // both a non-cascading foreign key and an index.
            CreateTable(
                "dbo.TaskItemReviewRequests",
                c => new
                    {
                        TaskItemReviewRequestID = c.Int(nullable: false, identity: true),
                        TaskItemID = c.Int(nullable: false),
                        RequesterEmployeeID = c.Int(nullable: false),
                        RequesterCompanyID = c.Int(),
                        ReviewerEmployeeProjectDataID = c.Int(),
                        ReviewerCompanyProjectDataID = c.Int(),
                        ReviewStatus = c.Int(),
                        IsReviewed = c.Boolean(nullable: false),
                        IsApproved = c.Boolean(nullable: false),
                        Comment = c.String(maxLength: 4000),
                        RequestDate = c.DateTime(nullable: false),
                        RowGUID = c.Guid(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsPublic = c.Boolean(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TaskItemReviewRequest_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.TaskItemReviewRequestID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Companies", t => t.RequesterCompanyID)
                .ForeignKey("dbo.Employees", t => t.RequesterEmployeeID)
                .ForeignKey("dbo.CompanyProjectDatas", t => t.ReviewerCompanyProjectDataID)
                .ForeignKey("dbo.EmployeeProjectDatas", t => t.ReviewerEmployeeProjectDataID)
                .ForeignKey("dbo.TaskItems", t => t.TaskItemID)
                .Index(t => t.TaskItemID)
                .Index(t => t.RequesterEmployeeID)
                .Index(t => t.RequesterCompanyID)
                .Index(t => t.ReviewerEmployeeProjectDataID)
                .Index(t => t.ReviewerCompanyProjectDataID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // Each log row references both a report item and a report, and both are required; the
            // schema does not check that the item belongs to that report. AffectedProperty,
            // OldValue, NewValue and ChangedSubEntity are capped at 4000 characters, so the
            // database rejects longer values on insert, whereas Title is unbounded. Action,
            // ReportItemVersion and Version are required ints with no range check. Like the other
            // new tables, it carries an IsDeleted filter annotation, which Down removes using the
            // same key and value.
            CreateTable(
                "dbo.ReportItemLogs",
                c => new
                    {
                        ReportItemLogID = c.Int(nullable: false, identity: true),
                        ReportItemID = c.Int(nullable: false),
                        ReportID = c.Int(nullable: false),
                        Action = c.Int(nullable: false),
                        Title = c.String(),
                        ReportItemVersion = c.Int(nullable: false),
                        Version = c.Int(nullable: false),
                        AffectedProperty = c.String(maxLength: 4000),
                        OldValue = c.String(maxLength: 4000),
                        NewValue = c.String(maxLength: 4000),
                        ChangedSubEntity = c.String(maxLength: 4000),
                        RowGUID = c.Guid(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                        LastModifiedDate = c.DateTime(nullable: false),
                        DeletedDate = c.DateTime(),
                        CreatedByID = c.Int(),
                        LastModifiedByID = c.Int(),
                        DeletedByID = c.Int(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsPublic = c.Boolean(nullable: false),
                        IsLocked = c.Boolean(nullable: false),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemLog_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.ReportItemLogID)
                .ForeignKey("dbo.Users", t => t.CreatedByID)
                .ForeignKey("dbo.Users", t => t.DeletedByID)
                .ForeignKey("dbo.Users", t => t.LastModifiedByID)
                .ForeignKey("dbo.Reports", t => t.ReportID)
                .ForeignKey("dbo.ReportItems", t => t.ReportItemID)
                .Index(t => t.ReportItemID)
                .Index(t => t.ReportID)
                .Index(t => t.CreatedByID)
                .Index(t => t.LastModifiedByID)
                .Index(t => t.DeletedByID)
                .Index(t => t.IsDeleted);
            
            // The composite primary key on (ReportItem_ReportItemID, User_UserID) allows each pair
            // only once, so inserting item 5 with user 9 a second time violates the key. Neither
            // column is nullable and neither foreign key cascades. The separate index on
            // User_UserID covers lookups by user, which the key's column order does not lead with.
            CreateTable(
                "dbo.ReportItemUser1",
                c => new
                    {
                        ReportItem_ReportItemID = c.Int(nullable: false),
                        User_UserID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.ReportItem_ReportItemID, t.User_UserID })
                .ForeignKey("dbo.ReportItems", t => t.ReportItem_ReportItemID)
                .ForeignKey("dbo.Users", t => t.User_UserID)
                .Index(t => t.ReportItem_ReportItemID)
                .Index(t => t.User_UserID);
            
            // The AttributeOptionID column is nullable, so existing rows keep NULL and need no
            // backfill. Its index and foreign key are created further down, after all columns have
            // been added.
            AddColumn("dbo.CompanyAttributeValues", "AttributeOptionID", c => c.Int());
            // This column is added as non-nullable to a table that may already hold rows. With
            // EF6's SQL Server generator and no explicit default, existing rows receive the type's
            // default: false for the Boolean columns here and 0 for
            // RenumerateItemsByChapterOnPrint.
            AddColumn("dbo.ReportItems", "AdditionalChangesWereMade", c => c.Boolean(nullable: false));
            AddColumn("dbo.Chapters", "IsArchived", c => c.Boolean(nullable: false));
            // ReportItemDocuments here and ReportItemImages further down each get a nullable link
            // to the new comments table, so a row may reference one comment or none.
            AddColumn("dbo.ReportItemDocuments", "ReportItemCommentID", c => c.Int());
            AddColumn("dbo.ReportAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.TaskItems", "LockedForInvolved", c => c.Boolean(nullable: false));
            AddColumn("dbo.TaskItemAttributeValues", "AttributeOptionID", c => c.Int());
            // This uses the same 4000-character cap as the ChangedSubEntity column in the new
            // ReportItemLogs table.
            AddColumn("dbo.TaskItemLogs", "ChangedSubEntity", c => c.String(maxLength: 4000));
            AddColumn("dbo.EmployeeAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.FolderAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.ImageCollectionAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.ImageAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.PlanAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.PlanCollectionAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.MarkerAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.ProjectAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.QRCodeAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.ReportCollectionAttributeValues", "AttributeOptionID", c => c.Int());
            // This column is declared as a required Int. Existing rows get 0 under the default
            // rule described above.
            AddColumn("dbo.ReportCollectionSettings", "RenumerateItemsByChapterOnPrint", c => c.Int(nullable: false));
            AddColumn("dbo.ReportItemAttributeValues", "AttributeOptionID", c => c.Int());
            AddColumn("dbo.ReportItemImages", "ReportItemCommentID", c => c.Int());
            // CreateIndex with a single column name produces an index named IX_ followed by that
            // column name. Down's DropIndex rebuilds the same name from the same column array.
            CreateIndex("dbo.CompanyAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ReportItemDocuments", "ReportItemCommentID");
            CreateIndex("dbo.ReportItemImages", "ReportItemCommentID");
            CreateIndex("dbo.ReportAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.TaskItemAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.EmployeeAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.FolderAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ImageCollectionAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ImageAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.PlanAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.PlanCollectionAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.MarkerAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ProjectAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.QRCodeAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ReportCollectionAttributeValues", "AttributeOptionID");
            CreateIndex("dbo.ReportItemAttributeValues", "AttributeOptionID");
            // These two foreign keys point at dbo.ReportItemComments, which Up created first;
            // moving them above that CreateTable would fail because the target table would not yet
            // exist. AddForeignKey defaults to no cascade delete, so a comment still referenced by
            // a document or image cannot be deleted.
            AddForeignKey("dbo.ReportItemDocuments", "ReportItemCommentID", "dbo.ReportItemComments", "ReportItemCommentID");
            AddForeignKey("dbo.ReportItemImages", "ReportItemCommentID", "dbo.ReportItemComments", "ReportItemCommentID");
            // Each AttributeOptionID constraint requires a non-NULL value to match an existing
            // AttributeOptionID in dbo.AttributeOptions. NULL is always accepted because the
            // column is nullable.
            AddForeignKey("dbo.ReportAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.TaskItemAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.EmployeeAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.FolderAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.ImageCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.ImageAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.PlanAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.PlanCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.MarkerAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.ProjectAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.QRCodeAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.ReportCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.ReportItemAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
            AddForeignKey("dbo.CompanyAttributeValues", "AttributeOptionID", "dbo.AttributeOptions", "AttributeOptionID");
        }
        
        /// <summary>
        /// Rolling back discards every comment, review request, report item log and user link,
        /// along with the values held in the added columns. For example, Up added
        /// ReportItemImages.ReportItemCommentID, then indexed it, then constrained it. Here the
        /// constraint is dropped first, then the index, then the column, because SQL Server will
        /// not drop a column that an index or constraint still uses.
        /// </summary>
        public override void Down()
        {
            // EF derives the constraint name from the dependent table, its column and the
            // principal table. Each triple must therefore match the one used when the key was
            // created in Up, or the drop targets a constraint that does not exist.
            DropForeignKey("dbo.CompanyAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ReportItemLogs", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItemLogs", "ReportID", "dbo.Reports");
            DropForeignKey("dbo.ReportItemLogs", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemLogs", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemLogs", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemComments", "ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportItemAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ReportItemUser1", "User_UserID", "dbo.Users");
            DropForeignKey("dbo.ReportItemUser1", "ReportItem_ReportItemID", "dbo.ReportItems");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.QRCodeAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ProjectAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.MarkerAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.PlanAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ImageAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.FolderAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            // All eight foreign keys of TaskItemReviewRequests are dropped here, interleaved with
            // the AttributeOptions drops. Their order among themselves does not matter, as long as
            // each precedes the index, column and table drops below.
            DropForeignKey("dbo.TaskItemReviewRequests", "TaskItemID", "dbo.TaskItems");
            DropForeignKey("dbo.TaskItemReviewRequests", "ReviewerEmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.TaskItemReviewRequests", "ReviewerCompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.TaskItemReviewRequests", "RequesterEmployeeID", "dbo.Employees");
            DropForeignKey("dbo.EmployeeAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.TaskItemReviewRequests", "RequesterCompanyID", "dbo.Companies");
            DropForeignKey("dbo.TaskItemReviewRequests", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemReviewRequests", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemReviewRequests", "CreatedByID", "dbo.Users");
            DropForeignKey("dbo.TaskItemAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ReportAttributeValues", "AttributeOptionID", "dbo.AttributeOptions");
            DropForeignKey("dbo.ReportItemComments", "LastModifiedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemComments", "DeletedByID", "dbo.Users");
            DropForeignKey("dbo.ReportItemComments", "CreatedByID", "dbo.Users");
            // These two must be gone before ReportItemComments is dropped at the end, since SQL
            // Server refuses to drop a table that a foreign key still references.
            DropForeignKey("dbo.ReportItemImages", "ReportItemCommentID", "dbo.ReportItemComments");
            DropForeignKey("dbo.ReportItemDocuments", "ReportItemCommentID", "dbo.ReportItemComments");
            // Each index on an added column must be dropped before that column can be dropped.
            // Passing the same column array as Up yields the matching IX_ name.
            DropIndex("dbo.ReportItemUser1", new[] { "User_UserID" });
            DropIndex("dbo.ReportItemUser1", new[] { "ReportItem_ReportItemID" });
            DropIndex("dbo.ReportItemLogs", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemLogs", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemLogs", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemLogs", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemLogs", new[] { "ReportID" });
            DropIndex("dbo.ReportItemLogs", new[] { "ReportItemID" });
            DropIndex("dbo.ReportItemAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.MarkerAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.PlanAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.FolderAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "IsDeleted" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "DeletedByID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "LastModifiedByID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "CreatedByID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "ReviewerCompanyProjectDataID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "ReviewerEmployeeProjectDataID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "RequesterCompanyID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "RequesterEmployeeID" });
            DropIndex("dbo.TaskItemReviewRequests", new[] { "TaskItemID" });
            DropIndex("dbo.TaskItemAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ReportAttributeValues", new[] { "AttributeOptionID" });
            DropIndex("dbo.ReportItemImages", new[] { "ReportItemCommentID" });
            DropIndex("dbo.ReportItemComments", new[] { "IsDeleted" });
            DropIndex("dbo.ReportItemComments", new[] { "DeletedByID" });
            DropIndex("dbo.ReportItemComments", new[] { "LastModifiedByID" });
            DropIndex("dbo.ReportItemComments", new[] { "CreatedByID" });
            DropIndex("dbo.ReportItemComments", new[] { "ReportItemID" });
            DropIndex("dbo.ReportItemDocuments", new[] { "ReportItemCommentID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "AttributeOptionID" });
            // Columns are dropped only after their indexes and constraints are gone. Values in the
            // required flag columns and in RenumerateItemsByChapterOnPrint are lost together with
            // the nullable reference columns.
            DropColumn("dbo.ReportItemImages", "ReportItemCommentID");
            DropColumn("dbo.ReportItemAttributeValues", "AttributeOptionID");
            DropColumn("dbo.ReportCollectionSettings", "RenumerateItemsByChapterOnPrint");
            DropColumn("dbo.ReportCollectionAttributeValues", "AttributeOptionID");
            DropColumn("dbo.QRCodeAttributeValues", "AttributeOptionID");
            DropColumn("dbo.ProjectAttributeValues", "AttributeOptionID");
            DropColumn("dbo.MarkerAttributeValues", "AttributeOptionID");
            DropColumn("dbo.PlanCollectionAttributeValues", "AttributeOptionID");
            DropColumn("dbo.PlanAttributeValues", "AttributeOptionID");
            DropColumn("dbo.ImageAttributeValues", "AttributeOptionID");
            DropColumn("dbo.ImageCollectionAttributeValues", "AttributeOptionID");
            DropColumn("dbo.FolderAttributeValues", "AttributeOptionID");
            DropColumn("dbo.EmployeeAttributeValues", "AttributeOptionID");
            DropColumn("dbo.TaskItemLogs", "ChangedSubEntity");
            DropColumn("dbo.TaskItemAttributeValues", "AttributeOptionID");
            DropColumn("dbo.TaskItems", "LockedForInvolved");
            DropColumn("dbo.ReportAttributeValues", "AttributeOptionID");
            DropColumn("dbo.ReportItemDocuments", "ReportItemCommentID");
            DropColumn("dbo.Chapters", "IsArchived");
            DropColumn("dbo.ReportItems", "AdditionalChangesWereMade");
            DropColumn("dbo.CompanyAttributeValues", "AttributeOptionID");
            // Tables go last. No constraint created in Up points at ReportItemUser1,
            // ReportItemLogs or TaskItemReviewRequests, so their drop order among themselves is
            // free.
            DropTable("dbo.ReportItemUser1");
            // The removed annotation repeats the exact key and value that CreateTable attached in
            // Up, so the drop operation describes the table with the same filter annotation.
            DropTable("dbo.ReportItemLogs",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemLog_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // The review-request table follows the same pattern with its own IsDeleted filter
            // annotation. Its eight foreign keys were removed above, so nothing blocks the drop.
            DropTable("dbo.TaskItemReviewRequests",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_TaskItemReviewRequest_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // ReportItemComments is dropped last because ReportItemDocuments and ReportItemImages
            // referenced it. Both of those constraints were removed earlier in Down, as were its
            // own four foreign keys to Users and ReportItems.
            DropTable("dbo.ReportItemComments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportItemComment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
