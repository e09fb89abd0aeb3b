/*
 * Finds and removes data that is no longer referenced or that is marked deleted in an Entities
 * context. RemoveEmptyOrphanedBinaryImages collects the binary image IDs referenced by eight kinds
 * of rows and treats each BinaryImageAsset whose ID is not among them as invalid. When a log model
 * type is available, it adds and saves a log entry with the count before passing the list to
 * RunStaleImageRemoval. RemoveDeletedItems calls RemoveAll on many sets in a fixed order, matching
 * rows flagged IsDeleted or rows whose parent entry is already tracked as Deleted. Midway it
 * clears list-valued properties of business model types found by reflection on the context.
 */
using System.Collections;
using System.Reflection;
using System.Data.Entity;
using System.Security.Cryptography;
// ReSharper disable LoopCanBeConvertedToQuery
// ReSharper disable ForCanBeConvertedToForeach

// ReSharper disable MergeSequentialChecks
// ReSharper disable CollectionNeverUpdated.Local
#pragma warning disable 612

namespace Gartetix.GartetixX.Data;

public static partial class XControllerCleanDatabase
{
    #region local
    /// <summary>
    /// Builds the set of referenced image IDs first, then selects the unreferenced assets from it,
    /// so the order of these two steps cannot be swapped.
    /// </summary>
    public static void RemoveEmptyOrphanedBinaryImages(Entities lContext) {
        LOG.Trace("Starting stale image removal");

        // DistinctBy keeps one row per image ID within each source. The same ID can still come
        // from several sources, which only repeats it in the combined list and does not change the
        // Contains test below.
        var lImages = lContext.Companies.Where(s => s.CompanyImageID != null).DistinctBy(s => s.CompanyImageID.Value);
        var lEmployeeImages = lContext.Employees.Where(s => s.EmployeeImageID != null).DistinctBy(s => s.EmployeeImageID.Value);
        var lCompanyProjectDataImages = lContext.CompanyProjectDatas.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);
        var lEmployeeProjectDataImages = lContext.EmployeeProjectDatas.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);
        // Images, plan versions and the two header/footer image sets all hold the reference in
        // BinaryImageID, while companies and employees use their own image ID columns.
        var lImageImages = lContext.Images.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);
        var lPlanImages = lContext.PlanVersions.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);
        var lProjectImages = lContext.ProjectHeaderFooterImages.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);
        var lReportCollectionImages = lContext.ReportCollectionHeaderFooterImages.Where(s => s.BinaryImageID != null).DistinctBy(s => s.BinaryImageID.Value);

        // Each source is projected to the non-null ID value its Where clause guaranteed. The
        // concatenation is materialised with ToList so that the asset query below tests against
        // one fixed list.
        var lIDs =
            lImages.Select(s => s.CompanyImageID.Value)
                  .Concat(lEmployeeImages.Select(s => s.EmployeeImageID.Value))
                  .Concat(lCompanyProjectDataImages.Select(s => s.BinaryImageID.Value))
                  .Concat(lEmployeeProjectDataImages.Select(s => s.BinaryImageID.Value))
                  .Concat(lImageImages.Select(s => s.BinaryImageID.Value))
                  .Concat(lPlanImages.Select(s => s.BinaryImageID.Value))
                  .Concat(lProjectImages.Select(s => s.BinaryImageID.Value))
                  .Concat(lReportCollectionImages.Select(s => s.BinaryImageID.Value))
                  .ToList();

        // An asset is invalid when no source references it. For example, two companies pointing at
        // 5 and an employee pointing at 5 and 7 give lIDs [5, 5, 7], so assets 5, 7 and 9 yield
        // only 9 as invalid.
        var lInvalidImages = lContext.BinaryImageAssets.Where(s => !lIDs.Contains(s.BinaryImageAssetID)).ToList();
        // When GetModelType reports Unknown for the log type, the removal runs without writing a
        // log entry and the method returns early.
        var lType = GetModelType("LogType", DataModelType.Log);
        if (lType == DataModelType.Unknown)
        {
            RunStaleImageRemoval(lContext, lInvalidImages);
            return;
        }

        // The entry is added through the non-generic set for the resolved type and records how
        // many invalid assets were found, for example "3 invalid entries found".
        lContext.Set(lType).Add(new BaseLog
        {
            EntityType = EntityName.BinaryImageAsset,
            Action = "Started stale image removal process",
            Message = $"{lInvalidImages.Count} invalid entries found"
        });
        // The log entry is saved by AttemptSave before RunStaleImageRemoval starts, so it is
        // written ahead of any removal work.
        AttemptSave(lContext);
        RunStaleImageRemoval(lContext, lInvalidImages);
    }

    /// <summary>
    /// Each call below matches rows in one of two ways: the row's own IsDeleted flag is set, or a
    /// parent entry with the matching ID is already in the Deleted state in the change tracker when
    /// the predicate runs. That makes the call order matter: a child is only caught through its
    /// parent if the parent was marked Deleted by an earlier call or by the caller. Project and
    /// Company rows are not removed here, so cascading through them covers only entries that are
    /// already Deleted.
    /// </summary>
    public static void RemoveDeletedItems(Entities lContext) {
        // The Actioner built on the same context writes the progress messages for this run,
        // including one for each model type cleared by the reflection loop.
        Actioner actioner = new(lContext);
        actioner.InvokeLog("Starting deleted item removal", "External Call");
        // In the calls from here down to the Folders call, the first condition skips rows that are
        // already Deleted in the tracker. Project locks are tied to their project through LockID
        // rather than a ProjectID column.
        lContext.ProjectLocks.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.LockID)));
        lContext.TextBlockTemplates.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID)));
        // Functions are removed here, before CompanyFunctions and EmployeeFunctions, so those
        // calls can match functions this call has just marked Deleted.
        lContext.Functions.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID)));
        lContext.ProjectHeaderFooterImages.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID)));
        // Company contact rows cascade only from companies that are already Deleted, because no
        // Company rows are removed in this method.
        lContext.CompanyTelephones.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID)));
        lContext.CompanyMailAddresses.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID)));
        // Attribute values match on either parent. Attributes are removed further down, so this
        // call only sees attributes that were already Deleted before it runs; the later passes
        // over these sets key on ProjectID instead.
        lContext.CompanyAttributeValues.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID) || lContext.ChangeTracker.Entries<Attribute>().Any(s => s.State == EntityState.Deleted && s.Entity.AttributeID == x.AttributeID)));
        lContext.CompanyFunctions.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID) || lContext.ChangeTracker.Entries<Function>().Any(s => s.State == EntityState.Deleted && s.Entity.FunctionID == x.FunctionID)));
        // Employees are removed before their mail addresses, telephones, attribute values and
        // functions, so those calls can match employees that this call marks Deleted.
        lContext.Employees.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID)));
        lContext.EmployeeMailAddresses.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID)));
        lContext.EmployeeTelephones.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID)));
        lContext.EmployeeAttributeValues.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID) || lContext.ChangeTracker.Entries<Attribute>().Any(s => s.State == EntityState.Deleted && s.Entity.AttributeID == x.AttributeID)));
        lContext.EmployeeFunctions.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID) || lContext.ChangeTracker.Entries<Function>().Any(s => s.State == EntityState.Deleted && s.Entity.FunctionID == x.FunctionID)));
        // Attributes are removed here so that AttributeOptions and ProjectAttributeValues just
        // after can match them as deleted parents.
        lContext.Attributes.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID)));
        lContext.AttributeOptions.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Attribute>().Any(s => s.State == EntityState.Deleted && s.Entity.AttributeID == x.AttributeID)));
        lContext.ProjectAttributeValues.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID) || lContext.ChangeTracker.Entries<Attribute>().Any(s => s.State == EntityState.Deleted && s.Entity.AttributeID == x.AttributeID)));
        // Folders are removed ahead of Images, PlanVersions and Markers, which are matched by
        // FolderID further down.
        lContext.Folders.RemoveAll(x => lContext.Entry(x).State != EntityState.Deleted && (x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID)));
        // From here on, the predicates no longer check the row's own tracker state. They test only
        // the IsDeleted flag and, where present, the parent lookup.
        lContext.FolderAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        // Folder and report collection locks are matched by their own IsDeleted flag only, with no
        // parent lookup.
        lContext.FolderLocks.RemoveAll(x => x.IsDeleted);
        lContext.ReportCollections.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionLocks.RemoveAll(x => x.IsDeleted);
        lContext.ReportCollectionSettings.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionHeaderFooterImages.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultMailTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.Chapters.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.Reports.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportTextBlocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItems.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItemAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItemImages.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TaskItemImages.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItemStatuses.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItemDocuments.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.NormalizedReportItems.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.StoredDocuments.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TaskItemDocuments.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.PlanCollections.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ImageCollectionAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.PlanCollectionAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        // Several sets are passed through RemoveAll more than once below with the same predicate.
        // A repeated call runs its predicate again against the set as it stands at that point.
        lContext.ReportCollectionAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportItemAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TextBlockTemplates.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultMailTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportTextBlocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.InvolvedEntities.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ParticipantMailingItems.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Documents cascade from a deleted project in the same way as the report item and stored
        // document sets above.
        lContext.Documents.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Images and PlanVersions cascade from a deleted folder by FolderID rather than from the
        // project. For example, a folder flagged IsDeleted in the Folders call above takes its
        // images with it here.
        lContext.Images.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Folder>().Any(s => s.State == EntityState.Deleted && s.Entity.FolderID == x.FolderID));
        lContext.ImageAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        lContext.ProjectAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Plans cascade from the project, while their versions on the next line cascade from the
        // folder, so a version can be matched through either its own flag or a deleted folder.
        lContext.Plans.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.PlanVersions.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Folder>().Any(s => s.State == EntityState.Deleted && s.Entity.FolderID == x.FolderID));
        lContext.PlanAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.Markers.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.MarkerAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        lContext.QRCodes.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.QRCodeAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // This second pass over company contacts repeats the company-based cascade without the
        // tracker-state guard used in the first pass.
        lContext.CompanyMailAddresses.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID));
        lContext.CompanyTelephones.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID));

        // Project-specific company data and its mail addresses and telephones cascade from the
        // project by ProjectID.
        lContext.CompanyProjectDatas.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.CompanyProjectDataMailAddresses.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.CompanyProjectDataTelephones.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        // Unlike the first pass, which keyed on the company, attribute or function, this pass over
        // company attribute values and company functions keys on ProjectID.
        lContext.CompanyAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.CompanyFunctions.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // The employee sets are passed through again, so employees of a company that became
        // Deleted between the two passes are also matched, and their contact rows follow on the
        // next two lines.
        lContext.Employees.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Company>().Any(s => s.State == EntityState.Deleted && s.Entity.CompanyID == x.CompanyID));
        lContext.EmployeeMailAddresses.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID));
        lContext.EmployeeTelephones.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Employee>().Any(s => s.State == EntityState.Deleted && s.Entity.EmployeeID == x.EmployeeID));

        // Project-specific employee data, including its groups, cascades from the project;
        // employee functions and attribute values then get a further project-keyed pass.
        lContext.EmployeeProjectDatas.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.EmployeeProjectDataMailAddresses.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.EmployeeProjectDataTelephones.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.EmployeeProjectDataGroups.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.EmployeeFunctions.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.EmployeeAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Markers were already matched by project above; this pass also catches markers in folders
        // that are tracked as Deleted.
        lContext.Markers.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Folder>().Any(s => s.State == EntityState.Deleted && s.Entity.FolderID == x.FolderID));
        lContext.MarkerAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        lContext.Departments.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Department>().Any(s => s.State == EntityState.Deleted && s.Entity.DepartmentID == x.DepartmentID));

        // Collection sets are the last project-keyed set removed before the reflection loop.
        lContext.CollectionSets.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Every public instance member of the context's runtime type is scanned, and only
        // properties survive the type checks below.
        var models = lContext.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
        foreach (MemberInfo modelInfo in models)
        {
            // The as cast yields null for members that are not properties, such as methods, which
            // the pattern check then skips.
            var model = modelInfo as PropertyInfo;
            // The property pattern rejects null and any property whose type is not generic, so
            // only generic collection-like properties go on.
            if (model is not { PropertyType.IsGenericType: true }) continue;
            // A generic type always has at least one type argument, so index 0 exists. It is taken
            // as the model type held by the property.
            Type modelType = model.PropertyType.GetGenericArguments()[0];
            // Types with no base type, such as interfaces, are skipped before the base type
            // comparison.
            if (modelType.BaseType == null) continue;
            // Only the direct base type is compared, so a model type that derives from
            // BaseModelBusiness through an intermediate class is not matched.
            if (modelType.BaseType != typeof(BaseModelBusiness)) continue;
            // Every matched model type is logged before any attempt to clear it, including types
            // whose property value is skipped just below.
            actioner.InvokeLog($"Removing {modelType.Name}");
            // Only a property value that implements IList is cleared. For other values the as cast
            // gives null, and the null-conditional call skips them. Clearing removes every element
            // regardless of IsDeleted.
            IList? dataList = model.GetValue(lContext) as IList;
            dataList?.Clear();
        }

        // These removals run after the reflection loop, so they see the sets as left by the
        // clearing above. Folders and image collections cascade from a deleted project.
        lContext.Folders.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ImageCollections.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Report collections and all their dependent sets get a final pass here, including the
        // default agenda text blocks, which the earlier passes did not cover.
        lContext.ReportCollectionLocks.RemoveAll(x => x.IsDeleted);
        lContext.ReportCollections.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionAttributeValues.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionSettings.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionHeaderFooterImages.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultMailTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.ReportCollectionDefaultAgendaTextblocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Chapters and reports are matched again after the reflection loop, using the same
        // flag-or-deleted-project rule.
        lContext.Chapters.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.Reports.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Agendas and their project data and text blocks are removed only in this final section.
        // Each matches on its own flag or a deleted project.
        lContext.Agendas.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.AgendaProjectDatas.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.AgendaTextBlocks.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // The template sets are matched by IsDeleted or a deleted project.
        // TemplateControlDependencies is passed three times in this group, and each call runs its
        // predicate again.
        lContext.TemplateControlDependencies.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TemplateControlDependencies.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TemplateReportItemChains.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TemplateInvolveds.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TemplateReportItems.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
        lContext.TemplateControlDependencies.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Finalized reports follow the same flag-or-deleted-project rule as the other
        // project-owned sets.
        lContext.FinalizedReports.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));

        // Reporting settings are the last set handled. Nothing after this call saves, so the
        // removals stay pending in the context the caller passed in.
        lContext.ReportingSettings.RemoveAll(x => x.IsDeleted || lContext.ChangeTracker.Entries<Project>().Any(s => s.State == EntityState.Deleted && s.Entity.ProjectID == x.ProjectID));
    }
    #endregion
}
