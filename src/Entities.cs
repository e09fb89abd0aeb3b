/*
 * Entity Framework context for the application's data. It exposes one DbSet per mapped entity
 * type, hides soft-deleted rows through a global filter and turns off cascade deletes. SaveChanges
 * first scans tracked changes and queues history rows for report item status changes and for
 * list-type attribute value changes, then saves. On SQL Server Compact it commits at once when it
 * opened the transaction itself, and it retries once after a SQL Server command failure. Detach
 * helpers drop entities from the change tracker, and CommitAndDispose ends transactions that
 * callers opened, which SaveChanges joins instead of committing.
 */
using Gartetix.GartetixX.Log;
using EntityFramework.DynamicFilters;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Linq;

namespace Gartetix.GartetixX.Data {
    public class Entities : DbContext {
        /// <summary>
        /// Uses a fixed connection string with integrated security and multiple active result sets,
        /// so several readers can stay open on one connection, for example while lazy loading
        /// inside a loop over query results.
        /// </summary>
        public Entities() : base("Data Source=dbserver.example\\SQLDEV; Integrated Security=True; MultipleActiveResultSets=True; Database=MigrationDB;") { }
        /// <summary>
        /// With the default contextOwnsConnection of true, disposing the context also disposes the
        /// passed connection. Pass false when the caller keeps using the connection afterwards.
        /// </summary>
        public Entities(System.Data.Common.DbConnection dbConnection, bool contextOwnsConnection = true) : base(dbConnection, contextOwnsConnection) { }

        /// <summary>
        /// Each DbSet property gives queries and inserts for one mapped entity type. Rows of types
        /// deriving from ModelBase are filtered by the IsDeleted rule set up in OnModelCreating.
        /// </summary>
        public DbSet<LicenceUsage> LicenceUsages { get; set; }
        /// <summary>
        /// The namespace-qualified name selects the entity type. Because of the using System
        /// directive, a bare Attribute would resolve to System.Attribute.
        /// </summary>
        public DbSet<LinqManagers.Attribute> Attributes { get; set; }
        public DbSet<AttributeOption> AttributeOptions { get; set; }
        public DbSet<ImageCollection> ImageCollections { get; set; }
        public DbSet<ReportCollection> ReportCollections { get; set; }
        public DbSet<Chapter> Chapters { get; set; }
        public DbSet<Report> Reports { get; set; }
        public DbSet<ReportStatus> ReportStatus { get; set; }
        public DbSet<FinalizedReport> FinalizedReports { get; set; }
        public DbSet<ReportItem> ReportItems { get; set; }
        public DbSet<NormalizedReportItem> NormalizedReportItems { get; set; }
        public DbSet<ReportItemImage> ReportItemImages { get; set; }
        public DbSet<ReportItemStatus> ReportItemStatus { get; set; }
        public DbSet<Agenda> Agendas { get; set; }
        public DbSet<AgendaProjectData> AgendaProjectDatas { get; set; }
        public DbSet<ReportingSetting> ReportingSettings { get; set; }
        public DbSet<ReportItemDocument> ReportItemDocuments { get; set; }
        public DbSet<PlanCollection> PlanCollections { get; set; }
        public DbSet<ImageCollectionAttributeValue> ImageCollectionAttributeValues { get; set; }
        public DbSet<PlanCollectionAttributeValue> PlanCollectionAttributeValues { get; set; }
        public DbSet<ReportCollectionAttributeValue> ReportCollectionAttributeValues { get; set; }
        public DbSet<ReportAttributeValue> ReportAttributeValues { get; set; }
        public DbSet<ReportItemAttributeValue> ReportItemAttributeValues { get; set; }
        public DbSet<TextBlockTemplate> TextBlockTemplates { get; set; }
        public DbSet<ReportCollectionDefaultTextblock> ReportCollectionDefaultTextblocks { get; set; }
        public DbSet<ReportCollectionDefaultMailTextblock> ReportCollectionDefaultMailTextblocks { get; set; }
        public DbSet<ReportTextBlock> ReportTextBlocks { get; set; }
        public DbSet<ReportCollectionDefaultAgendaTextblock> ReportCollectionDefaultAgendaTextblocks { get; set; }
        public DbSet<AgendaTextBlock> AgendaTextBlocks { get; set; }
        public DbSet<InvolvedEntity> InvolvedEntities { get; set; }
        public DbSet<ParticipantMailingItem> ParticipantMailingItems { get; set; }
        public DbSet<Folder> Folders { get; set; }
        public DbSet<FolderAttributeValue> FolderAttributeValues { get; set; }
        public DbSet<Image> Images { get; set; }
        public DbSet<ImageAttributeValue> ImageAttributeValues { get; set; }
        public DbSet<Project> Projects { get; set; }
        public DbSet<ProjectAttributeValue> ProjectAttributeValues { get; set; }
        public DbSet<Plan> Plans { get; set; }
        public DbSet<PlanVersion> PlanVersions { get; set; }
        public DbSet<PlanAttributeValue> PlanAttributeValues { get; set; }
        public DbSet<Setting> Settings { get; set; }
        public DbSet<UserSetting> UserSettings { get; set; }
        public DbSet<Marker> Markers { get; set; }
        public DbSet<MarkerAttributeValue> MarkerAttributeValues { get; set; }
        public DbSet<QRCode> QRCodes { get; set; }
        public DbSet<QRCodeAttributeValue> QRCodeAttributeValues { get; set; }
        public DbSet<BinaryDocument> BinaryDocuments { get; set; }
        public DbSet<BinaryImage> BinaryImages { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<UserRightsSet> UserRightsSets { get; set; }
        public DbSet<Company> Companies { get; set; }
        public DbSet<Department> Departments { get; set; }
        public DbSet<CompanyMailAddress> CompanyMailAddresses { get; set; }
        public DbSet<CompanyTelephone> CompanyTelephones { get; set; }
        public DbSet<CompanyProjectData> CompanyProjectData { get; set; }
        public DbSet<CompanyProjectDataMailAddress> CompanyProjectDataMailAddresses { get; set; }
        public DbSet<CompanyProjectDataTelephone> CompanyProjectDataTelephones { get; set; }
        public DbSet<Employee> Employees { get; set; }
        public DbSet<EmployeeMailAddress> EmployeeMailAddresses { get; set; }
        public DbSet<EmployeeTelephone> EmployeeTelephones { get; set; }
        public DbSet<EmployeeProjectData> EmployeeProjectData { get; set; }
        public DbSet<EmployeeProjectDataMailAddress> EmployeeProjectDataMailAddresses { get; set; }
        public DbSet<EmployeeProjectDataTelephone> EmployeeProjectDataTelephones { get; set; }
        public DbSet<EmployeeProjectDataGroup> EmployeeProjectDataGroups { get; set; }
        public DbSet<EmployeeFunction> EmployeeFunctions { get; set; }
        public DbSet<CompanyFunction> CompanyFunctions { get; set; }
        public DbSet<Function> Functions { get; set; }
        public DbSet<CompanyAttributeValue> CompanyAttributeValues { get; set; }
        public DbSet<EmployeeAttributeValue> EmployeeAttributeValues { get; set; }
        public DbSet<ReportCollectionHeaderFooterImage> ReportCollectionHeaderFooterImages { get; set; }
        public DbSet<ReportCollectionSetting> ReportCollectionSettings { get; set; }
        public DbSet<ProjectHeaderFooterImage> ProjectHeaderFooterImages { get; set; }
        public DbSet<FolderLock> FolderLocks { get; set; }
        public DbSet<ProjectLock> ProjectLocks { get; set; }
        public DbSet<ReportCollectionLock> ReportCollectionLocks { get; set; }
        public DbSet<WorkLog> WorkLogs { get; set; }
        public DbSet<SearchValue> SearchValues { get; set; }
        public DbSet<TableUpgrade> TableUpgrades { get; set; }
        public DbSet<EmailDiagnostic> EmailDiagnostics { get; set; }
        public DbSet<EmailDiagnosticRecipient> EmailDiagnosticRecipients { get; set; }
        public DbSet<EmailDiagnosticDocumentAttachment> EmailDiagnosticDocumentAttachments { get; set; }
        public DbSet<TemplateChapter> TemplateChapters { get; set; }
        public DbSet<TemplateInvolved> TemplateInvolved { get; set; }
        public DbSet<TemplateParticipant> TemplateParticipants { get; set; }
        public DbSet<TemplateReportCoreData> TemplateReportCoreData { get; set; }
        public DbSet<TemplateControlDependency> TemplateControlDependencies { get; set; }
        public DbSet<TemplateReportItem> TemplateReportItems { get; set; }
        public DbSet<TemplateReportItemChain> TemplateReportItemChains { get; set; }
        public DbSet<TemplateHeaderFooter> TemplateHeaderFooter { get; set; }
        public DbSet<TaskItemInvolved> TaskInvolveds { get; set; }
        public DbSet<TaskItemLog> TaskLogs { get; set; }
        public DbSet<TaskItemImage> TaskImages { get; set; }
        public DbSet<TaskItemDocument> TaskDocuments { get; set; }
        public DbSet<TaskItemComment> TaskComments { get; set; }
        public DbSet<TaskItem> TaskItems { get; set; }
        public DbSet<TaskItemPriority> TaskItemPriorities { get; set; }
        public DbSet<TaskItemStatus> TaskItemStatus { get; set; }
        public DbSet<TaskItemType> TaskItemTypes { get; set; }
        public DbSet<TaskWatchItem> TaskWatchItems { get; set; }
        public DbSet<TaskItemAttributeValue> TaskItemAttributeValues { get; set; }
        public DbSet<ReportItemComment> ReportItemComments { get; set; }
        public DbSet<ReportItemLog> ReportItemLogs { get; set; }
        public DbSet<TaskItemReviewRequest> TaskItemReviewRequests { get; set; }
        public DbSet<LicenceLog> LicenceLogs { get; set; }
        public DbSet<DocumentTag> DocumentTags { get; set; }
        public DbSet<StoredDocument> StoredDocuments { get; set; }
        /// <summary>
        /// SaveChanges fills this set with ReportItemAttributeValue changes, before the actual
        /// save.
        /// </summary>
        public DbSet<AttributeValueHistory> AttributeValueHistory { get; set; }
        /// <summary>
        /// SaveChanges fills this set with ReportItem status transitions, before the actual save.
        /// </summary>
        public DbSet<StatusHistory> StatusHistory { get; set; }
        public DbSet<MeasurementPoint> MeasurementPoints { get; set; }


        /// <summary>
        /// Runs once when the model is built, so these rules apply to every query and every delete
        /// made through this context type.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            base.OnModelCreating(modelBuilder);
            // Registers a dynamic filter named IsDeleted that adds "IsDeleted = false" to queries
            // on every ModelBase-derived entity, so soft-deleted rows stay hidden unless the
            // filter is switched off by name.
            modelBuilder.Filter("IsDeleted", (Gartetix.GartetixX.Data.ModelBase d) => d.IsDeleted, false);
            // With both cascade-delete conventions removed, deleting a principal no longer deletes
            // its dependents. Dependent rows must be removed or reassigned explicitly first, or
            // the database rejects the delete because of the foreign key.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.ManyToManyCascadeDeleteConvention>();
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.OneToManyCascadeDeleteConvention>();
        }

        /// <summary>
        /// Works in three steps whose order matters. First it records status history, then
        /// attribute value history, and only then saves. Because of this order, the history rows
        /// added in the first two steps are written in the same save as the changes they describe.
        /// </summary>
        public override int SaveChanges() {
            #region Status History - Report Items
            try {
                // GetDatabaseValues runs a query per modified entry, so the cost grows with the
                // number of modified report items. A null result means the row no longer exists in
                // the database, and that entry is skipped.
                foreach (var itemEntry in this.ChangeTracker.Entries<ReportItem>().Where(s => s.State == EntityState.Modified)) {
                    if (itemEntry.GetDatabaseValues() != null) { 
                        if (itemEntry.Entity != null) {
                            // Compares the pending value with the value stored in the database,
                            // not with the value first loaded. Example: loaded with 3, set to 5
                            // and then back to 3 gives equal values, and no history is written.
                            int aNewStatus = (Int32)itemEntry.CurrentValues["ItemStatusID"];
                            int aOldStatus = (Int32)itemEntry.GetDatabaseValues()["ItemStatusID"];
                            // Example: status 3 in the database and 5 pending adds one
                            // StatusHistory row with ChangedFromID 3 and ChangedToID 5 for this
                            // report item.
                            if (aNewStatus != aOldStatus) {
                                int lReportItemID = itemEntry.Entity.ReportItemID;
                                StatusHistory lStatusHistory = new StatusHistory() {
                                    ChangedByID = itemEntry.Entity.LastModifiedByID.Value, 
                                    ChangeDate = DateTime.Now, 
                                    ChangedFromID = aOldStatus,
                                    ChangedToID = aNewStatus,
                                    ReportItemID = lReportItemID
                                };
                                this.StatusHistory.Add(lStatusHistory);
                            }
                        }
                    }
                }
            }
            catch (Exception exc) {
                // Logs at Severe level and rethrows, so the caller sees the original exception and
                // base.SaveChanges is never reached.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Severe, this, $"Caught exception while trying to add status history", exc);
                throw;
            }
            #endregion
            #region AttributeValueHistory
            try {
                foreach (var entityEntryReportItemAttributeValue in this.ChangeTracker.Entries<ReportItemAttributeValue>().Where(s => s.State == EntityState.Modified)) {
                    if (entityEntryReportItemAttributeValue.GetDatabaseValues() != null) {
                        if (entityEntryReportItemAttributeValue.Entity != null)
                        {
                            int lAttributeID = entityEntryReportItemAttributeValue.Entity.AttributeID;
                            // AsNoTracking loads the attribute definition without adding it to the
                            // change tracker, so the lookup itself creates no tracked entry.
                            var lAttribute = this.Attributes.AsNoTracking().FirstOrDefault(s => s.AttributeID == lAttributeID);
                            if (lAttribute != null) {
                                // Only List, EditableList and Pair attributes are recorded,
                                // because their Value holds an integer id that can fill the
                                // integer ChangedFromID and ChangedToID fields.
                                if (lAttribute.AttributeDataType == AttributeDataType.List || lAttribute.AttributeDataType == AttributeDataType.EditableList || lAttribute.AttributeDataType == AttributeDataType.Pair) {
                                    int aNewValue = 0;
                                    int aOldValue = 0;
                                    // The cast to string fails when the column holds another type.
                                    // A value that is null, empty or not numeric makes TryParse
                                    // return false, and the database value is then not read at
                                    // all.
                                    bool lOK = Int32.TryParse((string)entityEntryReportItemAttributeValue.CurrentValues["Value"], out aNewValue);
                                    if (lOK)
                                    {
                                        lOK = Int32.TryParse((string)entityEntryReportItemAttributeValue.GetDatabaseValues()["Value"], out aOldValue);
                                    }
                                    // History is written only when both values parse and differ.
                                    // Example: "7" in the database and "12" pending records 7 to
                                    // 12. A change from "7" to "" records nothing.
                                    if (lOK && aNewValue != aOldValue) {
                                        int lReportItemID = entityEntryReportItemAttributeValue.Entity.ReportItemID;
                                        int lReportItemAttributeValueID = entityEntryReportItemAttributeValue.Entity.ReportItemAttributeValueID;
                                        // AttributeValueID takes the ReportItemAttributeValueID,
                                        // and AttributeValueType marks it as a report item value,
                                        // so readers must filter on both fields to find its
                                        // history.
                                        AttributeValueHistory lHistory = new AttributeValueHistory() {
                                            ChangedByID = entityEntryReportItemAttributeValue.Entity.LastModifiedByID.Value, 
                                            ChangeDate = DateTime.Now,
                                            ChangedFromID = aOldValue,
                                            ChangedToID = aNewValue,
                                            AttributeValueID = lReportItemAttributeValueID,
                                            AttributeValueType = AttributeValueCollectionType.ReportItem
                                        };
                                        this.AttributeValueHistory.Add(lHistory);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc) {
                // Same policy as the status pass: log at Severe level, rethrow and skip the save.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Severe, this, $"Caught exception while trying to add attribute history", exc);
                throw;
            }
            #endregion
            #region try to save with additional debug info!
            try {
                int lResult = -1;
                // On SQL Server Compact, a save without an outer transaction is wrapped in its own
                // transaction and committed with CommitMode.Immediate, which flushes the data to
                // the file at commit time and does not wait for a background flush.
                if (this.Database.Connection is SqlCeConnection) {
                    // When the caller already opened a transaction, this save joins it and does
                    // not commit. The caller must commit it, for example with CommitAndDispose.
                    if (this.Database.CurrentTransaction == null) {
                        using (var trans = this.Database.BeginTransaction()) {
                            // If this save throws, Commit is skipped and the using block disposes
                            // the uncommitted transaction.
                            lResult = base.SaveChanges();
                            ((SqlCeTransaction)trans.UnderlyingTransaction).Commit(CommitMode.Immediate);
                        }
                    }
                    else {
                        lResult = base.SaveChanges();
                    }
                }
                else {
                    lResult = base.SaveChanges();
                }
                return lResult;
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException exc) {
                // Only a command failure caused by SqlException is retried, and only once. The
                // retry calls base.SaveChanges directly, so the history passes do not run again.
                // History rows queued earlier are still pending and are saved with it, not added
                // twice. A second failure propagates.
                if (exc.InnerException is System.Data.SqlClient.SqlException) {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, this, $"Caught EntityCommandExecutionException, trying again to save", exc);
                    return base.SaveChanges();
                }
                else {
                    // Any other inner exception is rethrown without logging here.
                    throw;
                }
            }
            #endregion
        }

        /// <summary>
        /// Removes the entity from the change tracker, so later changes to it are not saved unless
        /// it is attached again.
        /// </summary>
        public void Detach(object entity) {
            ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.Detach(entity);
        }

        /// <summary>
        /// Brute force detach all tracked entities
        /// </summary>
        /// <param name="aUnchangedOnly"><c>true</c> to detach only unchanged entities</param>
        public void DetachAll(bool aUnchangedOnly = true) {
            // Use this to free memory or drop stale state after large reads. With aUnchangedOnly
            // true, pending inserts, updates and deletes stay tracked and are still saved later.
            try {
                List<object> lObjectList = null;
                // The entries are copied into a list first, because detaching changes the
                // tracker's contents and cannot be done while it is still being enumerated.
                if (aUnchangedOnly) lObjectList = ChangeTracker.Entries().Where(x => x.State == EntityState.Unchanged).Select(x => x.Entity).ToList();
                else lObjectList = ChangeTracker.Entries().Select(x => x.Entity).ToList();
                foreach (var item in lObjectList) {
                    ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.Detach(item);
                }
                // Forces a full garbage collection so the memory of the detached entities can be
                // reclaimed right away. This can pause the calling thread.
                System.GC.Collect();
            }
            catch (Exception exc) {
                // Errors are logged at Severe level and rethrown. Entities detached before the
                // failure stay detached.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Severe, this, $"Error detaching all entities", exc);
                throw;
            }
        }

        /// <summary>
        /// Brute force detach all tracked entities
        /// </summary>
        /// <param name="aType">Type to detach</param>
        /// <param name="aUnchangedOnly"><c>true</c>to detach only unchanged entities, all if <c>false</c></param>
        public void DetachEntityType(Type aType, bool aUnchangedOnly = true) {
            try {
                List<object> lObjectList = null;
                // Collects the candidates the same way as DetachAll, then filters them by type
                // inside the loop.
                if (aUnchangedOnly) lObjectList = ChangeTracker.Entries().Where(x => x.State == EntityState.Unchanged).Select(x => x.Entity).ToList();
                else lObjectList = ChangeTracker.Entries().Select(x => x.Entity).ToList();

                foreach (var item in lObjectList) {
                    // Compares the exact runtime type, so instances of a derived runtime type do
                    // not match aType and stay attached.
                    if (item.GetType() == aType) {
                        ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.Detach(item);
                    }
                }
                System.GC.Collect();
            }
            catch (Exception exc) {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Severe, this, $"Error detaching all entities of a specific type: {aType.Name}", exc);
                throw;
            }
        }
        /// <summary>
        /// Commits and disposes a transaction that the caller got from Database.BeginTransaction,
        /// after any number of SaveChanges calls that joined it. A null transaction is ignored.
        /// </summary>
        public void CommitAndDispose(System.Data.Entity.DbContextTransaction aTransaction) {
            if (aTransaction != null) {
                // SQL Server Compact transactions get an immediate commit, matching the commit
                // SaveChanges makes on its own transaction. Any other provider uses the normal
                // DbContextTransaction commit.
                if (aTransaction.UnderlyingTransaction is SqlCeTransaction) {
                    ((SqlCeTransaction)aTransaction.UnderlyingTransaction).Commit(CommitMode.Immediate);
                }
                else {
                    aTransaction.Commit();
                }
                // Dispose runs only after a successful commit. If the commit throws, the
                // transaction is left to the caller.
                aTransaction.Dispose();
            }
        }
        /// <summary>
        /// Calls the base disposal first, then sets the DbSet properties to null, so a property
        /// cleared here returns null rather than a set when used after disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            LicenceUsages = null;
            Attributes = null;
            AttributeOptions = null;
            ImageCollections = null;
            ReportCollections = null;
            Chapters = null;
            Reports = null;
            FinalizedReports = null;
            ReportItems = null;
            ReportItemImages = null;
            ReportItemStatus = null;
            Agendas = null;
            AgendaProjectDatas = null;
            ReportingSettings = null;
            ReportItemDocuments = null;
            PlanCollections = null;
            ImageCollectionAttributeValues = null;
            PlanCollectionAttributeValues = null;
            ReportCollectionAttributeValues = null;
            ReportAttributeValues = null;
            ReportItemAttributeValues = null;
            TextBlockTemplates = null;
            ReportCollectionDefaultTextblocks = null;
            ReportCollectionDefaultMailTextblocks = null;
            ReportTextBlocks = null;
            ReportCollectionDefaultAgendaTextblocks = null;
            AgendaTextBlocks = null;
            InvolvedEntities = null;
            ParticipantMailingItems = null;
            Folders = null;
            FolderAttributeValues = null;
            Images = null;
            ImageAttributeValues = null;
            Projects = null;
            ProjectAttributeValues = null;
            Plans = null;
            PlanVersions = null;
            PlanAttributeValues = null;
            Settings = null;
            UserSettings = null;
            Markers = null;
            MarkerAttributeValues = null;
            QRCodes = null;
            QRCodeAttributeValues = null;
            BinaryDocuments = null;
            BinaryImages = null;
            Users = null;
            UserRightsSets = null;
            Companies = null;
            Departments = null;
            CompanyMailAddresses = null;
            CompanyTelephones = null;
            CompanyProjectData = null;
            CompanyProjectDataMailAddresses = null;
            CompanyProjectDataTelephones = null;
            Employees = null;
            EmployeeMailAddresses = null;
            EmployeeTelephones = null;
            EmployeeProjectData = null;
            EmployeeProjectDataMailAddresses = null;
            EmployeeProjectDataTelephones = null;
            EmployeeProjectDataGroups = null;
            EmployeeFunctions = null;
            CompanyFunctions = null;
            Functions = null;
            CompanyAttributeValues = null;
            EmployeeAttributeValues = null;
            ReportCollectionHeaderFooterImages = null;
            ReportCollectionSettings = null;
            ProjectHeaderFooterImages = null;
            FolderLocks = null;
            ProjectLocks = null;
            ReportCollectionLocks = null;
            WorkLogs = null;
            SearchValues = null;
            TableUpgrades = null;
            EmailDiagnostics = null;
            EmailDiagnosticRecipients = null;
            EmailDiagnosticDocumentAttachments = null;
            TemplateChapters = null;
            TemplateInvolved = null;
            TemplateParticipants = null;
            TemplateReportCoreData = null;
            TemplateControlDependencies = null;
            TemplateReportItems = null;
            TemplateReportItemChains = null;
            TemplateHeaderFooter = null;
            TaskInvolveds = null;
            TaskLogs = null;
            TaskImages = null;
            TaskDocuments = null;
            TaskComments = null;
            TaskItems = null;
            TaskItemPriorities = null;
            TaskItemStatus = null;
            TaskItemTypes = null;
            TaskWatchItems = null;
            TaskItemAttributeValues = null;
            ReportItemComments = null;
            ReportItemLogs = null;
            TaskItemReviewRequests = null;
            LicenceLogs = null;
            DocumentTags = null;
        }
    }
}
