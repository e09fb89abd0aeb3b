/*
 * Decides, entity type by entity type, whether a tracked row should now be marked for deletion: it
 * qualifies when its entry is not already Deleted and it either has its own IsDeleted flag set or
 * points at a parent that the context's change tracker already holds in the Deleted state. Two
 * generic helpers carry every check: IsNotDeleted reads one entry's state, and AnyDeleted scans
 * the tracked entries of a type for a Deleted one that matches a key. Only parents already marked
 * Deleted in the same context count. A child checked before its parent is marked is therefore not
 * caught by that check.
 */
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data;

public static partial class XControllerCleanDatabase {
   /// <summary>
   /// Entry on an untracked entity yields a Detached entry, which is not Deleted, so such an entity
   /// counts as not deleted here.
   /// </summary>
   private static bool IsNotDeleted<T>(Entities lContext, T r) where T : class {
      return lContext.Entry(r).State != EntityState.Deleted;
   }

   /// <summary>
   /// Walks every tracked entry of T on each call, so cost grows with the tracker's size. It
   /// returns false when none are tracked. The &amp;&amp; short-circuits, so match only runs on
   /// entries already in the Deleted state.
   /// </summary>
   private static bool AnyDeleted<T>(Entities lContext, System.Func<T, bool> match) where T : class {
      return lContext.ChangeTracker.Entries<T>().Any(s => s.State == EntityState.Deleted && match(s.Entity));
   }

   /// <summary>
   /// The leading IsNotDeleted guard makes every MustBeDeleted return false for a row already
   /// marked, so repeated passes do not report it again. Example: IsDeleted false and FolderID 5,
   /// with Folder 5 tracked as Deleted, gives true through the second clause.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, FolderAttributeValue r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Folder>(lContext, e => e.FolderID == r.FolderID)
         || AnyDeleted<Attribute>(lContext, e => e.AttributeID == r.AttributeID));
   }

   /// <summary>
   /// The lock is tied to its folder by comparing LockID with FolderID; there is no separate folder
   /// key on the lock.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, FolderLock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Folder>(lContext, e => e.FolderID == r.LockID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollection r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Folder>(lContext, e => e.FolderID == r.FolderID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionAttributeValue r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || AnyDeleted<Attribute>(lContext, e => e.AttributeID == r.AttributeID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionLock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.LockID));
   }

   /// <summary>
   /// The setting's own ReportCollectionSettingID is compared with ReportCollectionID to find its
   /// collection.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, ReportCollectionSetting r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionSettingID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionHeaderFooterImage r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionDefaultTextblock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || AnyDeleted<TextBlockTemplate>(lContext, e => e.TextBlockTemplateID == r.TextBlockTemplateID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionDefaultMailTextblock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || AnyDeleted<TextBlockTemplate>(lContext, e => e.TextBlockTemplateID == r.TextBlockTemplateID));
   }

   /// <summary>
   /// Only the direct parent chapter is tested. A nested chapter follows once the chapter above it
   /// has itself been marked Deleted.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, Chapter r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || AnyDeleted<Chapter>(lContext, e => e.ChapterID == r.ParentChapterID));
   }

   /// <summary>
   /// &amp;&amp; binds tighter than ||, so the RootID lookup runs only for non-root reports. A root
   /// report follows only its own flag and its collection.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, Report r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || !r.IsRoot && AnyDeleted<Report>(lContext, e => e.ReportID == r.RootID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportAttributeValue r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Report>(lContext, e => e.ReportID == r.ReportID)
         || AnyDeleted<Attribute>(lContext, e => e.AttributeID == r.AttributeID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportTextBlock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Report>(lContext, e => e.ReportID == r.ReportID)
         || AnyDeleted<TextBlockTemplate>(lContext, e => e.TextBlockTemplateID == r.TextBlockTemplateID));
   }

   /// <summary>
   /// Status rows hang off the report collection, not an individual report, so deleting a single
   /// report leaves them in place.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, ReportItemStatus r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID));
   }

   /// <summary>
   /// An agenda goes when either its report or its report collection is Deleted.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, Agenda r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Report>(lContext, e => e.ReportID == r.ReportID)
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID));
   }

   /// <summary>
   /// Either the agenda or the linked EmployeeProjectData being Deleted is enough.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, AgendaProjectData r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Agenda>(lContext, e => e.AgendaID == r.AgendaID)
         || AnyDeleted<EmployeeProjectData>(lContext, e => e.EmployeeProjectDataID == r.EmployeeProjectDataID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportCollectionDefaultAgendaTextblock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportCollection>(lContext, e => e.ReportCollectionID == r.ReportCollectionID)
         || AnyDeleted<TextBlockTemplate>(lContext, e => e.TextBlockTemplateID == r.TextBlockTemplateID));
   }

   private static bool MustBeDeleted(Entities lContext, AgendaTextBlock r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Agenda>(lContext, e => e.AgendaID == r.AgendaID)
         || AnyDeleted<TextBlockTemplate>(lContext, e => e.TextBlockTemplateID == r.TextBlockTemplateID));
   }

   private static bool MustBeDeleted(Entities lContext, TemplateControlDependency r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<TemplateReportCoreData>(lContext, e => e.TemplateReportCoreDataID == r.TemplateReportCoreDataID));
   }

   private static bool MustBeDeleted(Entities lContext, TemplateInvolved r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<TemplateReportItemChain>(lContext, e => e.TemplateReportItemChainID == r.TemplateReportItemChainID));
   }

   private static bool MustBeDeleted(Entities lContext, TemplateReportItem r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<TemplateReportItemChain>(lContext, e => e.TemplateReportItemChainID == r.TemplateReportItemChainID));
   }

   private static bool MustBeDeleted(Entities lContext, FinalizedReport r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Report>(lContext, e => e.ReportID == r.ReportID));
   }

   private static bool MustBeDeleted(Entities lContext, StoredDocument r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Report>(lContext, e => e.ReportID == r.ReportID));
   }

   /// <summary>
   /// A reporting setting depends on both its user and its project; losing either one removes it.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, ReportingSetting r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<User>(lContext, e => e.UserID == r.UserID)
         || AnyDeleted<Project>(lContext, e => e.ProjectID == r.ProjectID));
   }

   /// <summary>
   /// Checks both the direct parent and the tree root. Example: item 3 with parent 2 and root 1; if
   /// item 1 is Deleted, item 3 returns true through the root clause even while item 2 is still
   /// live. Root items skip the RootID clause.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, ReportItem r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.ParentReportItemID)
         || !r.IsRoot && AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.RootID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportItemAttributeValue r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.ReportItemID)
         || AnyDeleted<Attribute>(lContext, e => e.AttributeID == r.AttributeID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportItemImage r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.ReportItemID));
   }

   private static bool MustBeDeleted(Entities lContext, ReportItemDocument r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.ReportItemID));
   }

   /// <summary>
   /// NormalizedReportItemID is compared with ReportItemID, so the row is matched to the report
   /// item with the same key.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, NormalizedReportItem r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ReportItem>(lContext, e => e.ReportItemID == r.NormalizedReportItemID));
   }

   /// <summary>
   /// Image collections follow their folder, and their attribute values and images in turn follow
   /// the collection.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, ImageCollection r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<Folder>(lContext, e => e.FolderID == r.FolderID));
   }

   private static bool MustBeDeleted(Entities lContext, ImageCollectionAttributeValue r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ImageCollection>(lContext, e => e.ImageCollectionID == r.ImageCollectionID)
         || AnyDeleted<Attribute>(lContext, e => e.AttributeID == r.AttributeID));
   }

   /// <summary>
   /// An image is caught through its collection only after that collection's entry is Deleted. A
   /// folder deletion therefore reaches images in a later check, once the collection has been
   /// marked.
   /// </summary>
   private static bool MustBeDeleted(Entities lContext, Image r) {
      return IsNotDeleted(lContext, r) && (r.IsDeleted
         || AnyDeleted<ImageCollection>(lContext, e => e.ImageCollectionID == r.ImageCollectionID));
   }
}
