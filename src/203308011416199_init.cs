/*
 * Removes the whole database schema for projects, companies, employees, folders, plans, images,
 * markers, QR codes, reports, roles, users and their attribute values. It works in three passes:
 * first the foreign key constraints, then the indexes on key columns, then the tables. The class
 * derives from Entity Framework's DbMigration, so each call only queues an operation. The
 * migrations runner turns the queued operations into SQL, in the order written, when the database
 * is moved back below this migration. Tables that carry an EntityFramework.DynamicFilters
 * annotation are dropped with that annotation listed as removed, so the operation matches the
 * model metadata. Running Down deletes every row in these tables along with their structure.
 */
namespace Gartetix.GartetixX.Data
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    

    public sealed partial class init : DbMigration
    {
        /// <summary>
        /// The migrations runner calls this when the target migration comes before this one.
        /// Nothing is returned and nothing runs at the point of each call; every helper appends one
        /// operation to the list, and the list runs top to bottom. Constraints must go before the
        /// tables they join, so moving a DropTable above a DropForeignKey that still points at its
        /// table would make the generated script fail at that statement.
        /// </summary>
        public override void Down()
        {
            // Each call names the dependent table, its foreign key column and the principal table,
            // in that order. Entity Framework builds the constraint name from these three parts,
            // so the strings must match the ones used when the constraint was created. Here
            // dbo.MarkerAttributeValues.MarkerID points at dbo.Markers.
            DropForeignKey("dbo.MarkerAttributeValues", "MarkerID", "dbo.Markers");
            DropForeignKey("dbo.MarkerAttributeValues", "AttributeID", "dbo.Attributes");
            // Attributes hangs off Projects, and most attribute-value tables point at Attributes:
            // Marker, QRCode, Project, ReportCollection, PlanCollection, Plan, Image,
            // ImageCollection, Folder, Employee and Company values, plus AttributeOptions. Each of
            // those constraints is dropped in this pass before dbo.Attributes goes near the end of
            // the method.
            DropForeignKey("dbo.Attributes", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.QRCodeAttributeValues", "QRCodeID", "dbo.QRCodes");
            DropForeignKey("dbo.QRCodeAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.QRCodes", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.ProjectAttributeValues", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.ProjectAttributeValues", "AttributeID", "dbo.Attributes");
            // Underscored column names such as Role_RoleID and User_UserID are the join-table
            // columns built from a navigation name and a key. They must be written exactly as they
            // appear in the database. The same form appears in ImageCollectionPlans,
            // CompanyProjectDataDepartments and CompanyDepartments.
            DropForeignKey("dbo.UserRoles", "Role_RoleID", "dbo.Roles");
            DropForeignKey("dbo.UserRoles", "User_UserID", "dbo.Users");
            // This column is spelled RoleId, unlike the ID suffix used elsewhere. The string is
            // passed as it stands and must keep this spelling to match the existing constraint and
            // index.
            DropForeignKey("dbo.RightsAssignments", "RoleId", "dbo.Roles");
            // Projects.OwnerID references Users. Removing this constraint is what later allows
            // dbo.Users to be dropped before dbo.Projects.
            DropForeignKey("dbo.Projects", "OwnerID", "dbo.Users");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "ReportCollectionID", "dbo.ReportCollections");
            DropForeignKey("dbo.ReportCollectionAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.ReportCollections", "FolderID", "dbo.Folders");
            DropForeignKey("dbo.Folders", "ProjectID", "dbo.Projects");
            // ImageCollectionPlans is a pure link table between ImageCollections and Plans. Both
            // of its constraints are removed here, and its table is among the first dropped in the
            // third pass.
            DropForeignKey("dbo.ImageCollectionPlans", "Plan_PlanID", "dbo.Plans");
            DropForeignKey("dbo.ImageCollectionPlans", "ImageCollection_ImageCollectionID", "dbo.ImageCollections");
            DropForeignKey("dbo.PlanVersions", "PlanID", "dbo.Plans");
            DropForeignKey("dbo.Markers", "PlanVersionID", "dbo.PlanVersions");
            // ImageAttributeValues has a Marker_MarkerID column referencing Markers, alongside its
            // ImageID and AttributeID constraints further down. All three must be gone before
            // Markers, Images or Attributes can be dropped.
            DropForeignKey("dbo.ImageAttributeValues", "Marker_MarkerID", "dbo.Markers");
            // BinaryImages is referenced from six places: PlanVersions, Images,
            // CompanyProjectDatas, Companies (CompanyImageID), Employees (EmployeeImageID) and
            // EmployeeProjectDatas. Each of these constraints appears in this pass, which is what
            // lets dbo.BinaryImages be dropped ahead of several of those tables.
            DropForeignKey("dbo.PlanVersions", "BinaryImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.Plans", "PlanCollectionID", "dbo.PlanCollections");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "PlanCollectionID", "dbo.PlanCollections");
            DropForeignKey("dbo.PlanCollectionAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.PlanCollections", "FolderID", "dbo.Folders");
            DropForeignKey("dbo.PlanAttributeValues", "PlanID", "dbo.Plans");
            DropForeignKey("dbo.PlanAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.Images", "ImageCollectionID", "dbo.ImageCollections");
            DropForeignKey("dbo.ImageAttributeValues", "ImageID", "dbo.Images");
            DropForeignKey("dbo.ImageAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.Images", "BinaryImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "ImageCollectionID", "dbo.ImageCollections");
            DropForeignKey("dbo.ImageCollectionAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.ImageCollections", "FolderID", "dbo.Folders");
            DropForeignKey("dbo.FolderAttributeValues", "FolderID", "dbo.Folders");
            DropForeignKey("dbo.FolderAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.CompanyProjectDatas", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.CompanyProjectDatas", "MotherCompanyID", "dbo.CompanyProjectDatas");
            // CompanyProjectDataDepartments links CompanyProjectDatas to Departments through two
            // underscored join columns. Both constraints are removed here, before either principal
            // table is touched.
            DropForeignKey("dbo.CompanyProjectDataDepartments", "Department_DepartmentID", "dbo.Departments");
            DropForeignKey("dbo.CompanyProjectDataDepartments", "CompanyProjectData_CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.CompanyProjectDataTelephones", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.CompanyProjectDataMailAddresses", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.CompanyProjectDatas", "BinaryImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.Companies", "MotherCompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyDepartments", "Department_DepartmentID", "dbo.Departments");
            DropForeignKey("dbo.CompanyDepartments", "Company_CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyTelephones", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyProjectDatas", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyMailAddresses", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.Companies", "CompanyImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.CompanyFunctions", "FunctionID", "dbo.Functions");
            DropForeignKey("dbo.Functions", "ProjectID", "dbo.Projects");
            // EmployeeFunctions references three tables: Functions, EmployeeProjectDatas and
            // Employees. All three constraints are dropped together here.
            DropForeignKey("dbo.EmployeeFunctions", "FunctionID", "dbo.Functions");
            DropForeignKey("dbo.EmployeeFunctions", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.EmployeeFunctions", "EmployeeID", "dbo.Employees");
            DropForeignKey("dbo.EmployeeTelephones", "EmployeeID", "dbo.Employees");
            DropForeignKey("dbo.EmployeeMailAddresses", "EmployeeID", "dbo.Employees");
            DropForeignKey("dbo.Employees", "EmployeeImageID", "dbo.BinaryImages");
            DropForeignKey("dbo.EmployeeAttributeValues", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.EmployeeProjectDatas", "ProjectID", "dbo.Projects");
            DropForeignKey("dbo.EmployeeProjectDataTelephones", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.EmployeeProjectDataMailAddresses", "EmployeeProjectDataID", "dbo.EmployeeProjectDatas");
            DropForeignKey("dbo.EmployeeProjectDatas", "BinaryImageID", "dbo.BinaryImages");
            // EmployeeProjectDatas has five outgoing constraints: Projects, BinaryImages,
            // Employees, Departments and CompanyProjectDatas. Each must be listed in this pass
            // before any of those principal tables is dropped.
            DropForeignKey("dbo.EmployeeProjectDatas", "EmployeeID", "dbo.Employees");
            DropForeignKey("dbo.EmployeeProjectDatas", "DepartmentID", "dbo.Departments");
            DropForeignKey("dbo.EmployeeProjectDatas", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.EmployeeAttributeValues", "EmployeeID", "dbo.Employees");
            DropForeignKey("dbo.EmployeeAttributeValues", "AttributeID", "dbo.Attributes");
            DropForeignKey("dbo.Employees", "DepartmentID", "dbo.Departments");
            DropForeignKey("dbo.Employees", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyFunctions", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.CompanyFunctions", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyAttributeValues", "CompanyProjectDataID", "dbo.CompanyProjectDatas");
            DropForeignKey("dbo.CompanyAttributeValues", "CompanyID", "dbo.Companies");
            DropForeignKey("dbo.CompanyAttributeValues", "AttributeID", "dbo.Attributes");
            // This is the last constraint: AttributeOptions.AttributeID pointing at Attributes.
            // After this line the table pass can proceed in any order among the tables whose
            // constraints all appear above.
            DropForeignKey("dbo.AttributeOptions", "AttributeID", "dbo.Attributes");
            // Second pass. DropIndex identifies each index by table and column list, and Entity
            // Framework derives the index name from those columns. Each single-element array here
            // therefore targets the index built on exactly that one column. Settings, ExcelHashes,
            // Roles, Users, Departments and BinaryImages have no index dropped here and appear
            // only in the table pass.
            DropIndex("dbo.UserRoles", new[] { "Role_RoleID" });
            DropIndex("dbo.UserRoles", new[] { "User_UserID" });
            DropIndex("dbo.ImageCollectionPlans", new[] { "Plan_PlanID" });
            DropIndex("dbo.ImageCollectionPlans", new[] { "ImageCollection_ImageCollectionID" });
            DropIndex("dbo.CompanyProjectDataDepartments", new[] { "Department_DepartmentID" });
            DropIndex("dbo.CompanyProjectDataDepartments", new[] { "CompanyProjectData_CompanyProjectDataID" });
            DropIndex("dbo.CompanyDepartments", new[] { "Department_DepartmentID" });
            DropIndex("dbo.CompanyDepartments", new[] { "Company_CompanyID" });
            // The attribute-value tables each carry one index per foreign key column, for example
            // AttributeID and MarkerID here. The column names match the constraints removed in the
            // first pass.
            DropIndex("dbo.MarkerAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.MarkerAttributeValues", new[] { "MarkerID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.QRCodeAttributeValues", new[] { "QRCodeID" });
            DropIndex("dbo.QRCodes", new[] { "ProjectID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ProjectAttributeValues", new[] { "ProjectID" });
            DropIndex("dbo.RightsAssignments", new[] { "RoleId" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ReportCollectionAttributeValues", new[] { "ReportCollectionID" });
            DropIndex("dbo.ReportCollections", new[] { "FolderID" });
            DropIndex("dbo.Markers", new[] { "PlanVersionID" });
            DropIndex("dbo.PlanVersions", new[] { "BinaryImageID" });
            DropIndex("dbo.PlanVersions", new[] { "PlanID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.PlanCollectionAttributeValues", new[] { "PlanCollectionID" });
            DropIndex("dbo.PlanCollections", new[] { "FolderID" });
            DropIndex("dbo.PlanAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.PlanAttributeValues", new[] { "PlanID" });
            DropIndex("dbo.Plans", new[] { "PlanCollectionID" });
            // ImageAttributeValues has three indexes, one for each of its three foreign key
            // columns: Marker_MarkerID, AttributeID and ImageID.
            DropIndex("dbo.ImageAttributeValues", new[] { "Marker_MarkerID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ImageAttributeValues", new[] { "ImageID" });
            DropIndex("dbo.Images", new[] { "ImageCollectionID" });
            DropIndex("dbo.Images", new[] { "BinaryImageID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.ImageCollectionAttributeValues", new[] { "ImageCollectionID" });
            DropIndex("dbo.ImageCollections", new[] { "FolderID" });
            DropIndex("dbo.FolderAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.FolderAttributeValues", new[] { "FolderID" });
            DropIndex("dbo.Folders", new[] { "ProjectID" });
            DropIndex("dbo.CompanyProjectDataTelephones", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.CompanyProjectDataMailAddresses", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.CompanyTelephones", new[] { "CompanyID" });
            DropIndex("dbo.CompanyMailAddresses", new[] { "CompanyID" });
            DropIndex("dbo.EmployeeTelephones", new[] { "EmployeeID" });
            DropIndex("dbo.EmployeeMailAddresses", new[] { "EmployeeID" });
            DropIndex("dbo.EmployeeProjectDataTelephones", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.EmployeeProjectDataMailAddresses", new[] { "EmployeeProjectDataID" });
            // EmployeeProjectDatas has five indexes, one for each outgoing constraint dropped in
            // the first pass.
            DropIndex("dbo.EmployeeProjectDatas", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "DepartmentID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "EmployeeID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "ProjectID" });
            DropIndex("dbo.EmployeeProjectDatas", new[] { "BinaryImageID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.EmployeeAttributeValues", new[] { "EmployeeID" });
            DropIndex("dbo.Employees", new[] { "CompanyID" });
            DropIndex("dbo.Employees", new[] { "DepartmentID" });
            DropIndex("dbo.Employees", new[] { "EmployeeImageID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "FunctionID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "EmployeeProjectDataID" });
            DropIndex("dbo.EmployeeFunctions", new[] { "EmployeeID" });
            DropIndex("dbo.Functions", new[] { "ProjectID" });
            DropIndex("dbo.CompanyFunctions", new[] { "FunctionID" });
            DropIndex("dbo.CompanyFunctions", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.CompanyFunctions", new[] { "CompanyID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "AttributeID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "CompanyProjectDataID" });
            DropIndex("dbo.CompanyAttributeValues", new[] { "CompanyID" });
            // Companies keeps indexes on MotherCompanyID, its self-reference, and on
            // CompanyImageID, its link to BinaryImages.
            DropIndex("dbo.Companies", new[] { "MotherCompanyID" });
            DropIndex("dbo.Companies", new[] { "CompanyImageID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "CompanyID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "ProjectID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "MotherCompanyID" });
            DropIndex("dbo.CompanyProjectDatas", new[] { "BinaryImageID" });
            // Projects has only its OwnerID index. Its child tables' indexes were all dropped
            // earlier in this pass.
            DropIndex("dbo.Projects", new[] { "OwnerID" });
            DropIndex("dbo.Attributes", new[] { "ProjectID" });
            DropIndex("dbo.AttributeOptions", new[] { "AttributeID" });
            // Third pass. The four join tables go first and are dropped without
            // removedAnnotations, since no dynamic filter is registered on them. With their
            // constraints already gone, nothing blocks these statements.
            DropTable("dbo.UserRoles");
            DropTable("dbo.ImageCollectionPlans");
            DropTable("dbo.CompanyProjectDataDepartments");
            DropTable("dbo.CompanyDepartments");
            // removedAnnotations maps an annotation name to its value. The key names a
            // DynamicFilters filter called IsDeleted for the Setting entity, and the value is the
            // filter definition type name. Listing it tells Entity Framework that the table
            // annotation leaves with the table. Each annotated table below follows the same
            // pattern with its own entity name.
            DropTable("dbo.Settings",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Setting_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.MarkerAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_MarkerAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // ExcelHashes is dropped plainly. It has no annotation and no constraint or index in
            // this method.
            DropTable("dbo.ExcelHashes");
            DropTable("dbo.QRCodeAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_QRCodeAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.QRCodes",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_QRCode_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ProjectAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ProjectAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.RightsAssignments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_RightsAssignment_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Roles",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Role_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Users",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_User_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollectionAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollectionAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ReportCollections",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ReportCollection_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Markers goes before PlanVersions, which it referenced through PlanVersionID. The
            // later plan tables follow in the same child-to-parent order.
            DropTable("dbo.Markers",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Marker_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.PlanVersions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PlanVersion_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.PlanCollectionAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PlanCollectionAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.PlanCollections",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PlanCollection_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.PlanAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_PlanAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Plans",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Plan_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ImageAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ImageAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Images",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Image_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ImageCollectionAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ImageCollectionAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.ImageCollections",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_ImageCollection_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.FolderAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_FolderAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Folders",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Folder_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyProjectDataTelephones",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyProjectDataTelephone_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyProjectDataMailAddresses",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyProjectDataMailAddress_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyTelephones",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyTelephone_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyMailAddresses",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyMailAddress_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeTelephones",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeTelephone_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeMailAddresses",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeMailAddress_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeProjectDataTelephones",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeProjectDataTelephone_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeProjectDataMailAddresses",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeProjectDataMailAddress_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.BinaryImages",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_BinaryImage_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeProjectDatas",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeProjectData_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Departments",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Department_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Employees",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Employee_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.EmployeeFunctions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_EmployeeFunction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.Functions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Function_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyFunctions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyFunction_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyAttributeValues",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyAttributeValue_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Companies and CompanyProjectDatas, each with a self-referencing MotherCompanyID, are
            // dropped back to back. Their self-links and their link to each other were removed in
            // the first pass.
            DropTable("dbo.Companies",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Company_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.CompanyProjectDatas",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_CompanyProjectData_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Projects comes near the end because almost every other table depended on it. By this
            // point all of those dependents have already been dropped.
            DropTable("dbo.Projects",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Project_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            // Attributes goes after every attribute-value table that referenced it.
            DropTable("dbo.Attributes",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_Attribute_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
            DropTable("dbo.AttributeOptions",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_AttributeOption_IsDeleted", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
