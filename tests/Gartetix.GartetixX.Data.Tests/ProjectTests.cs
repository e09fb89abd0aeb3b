/*
 * Runs project, report-collection, soft-delete and lock behaviour end to end against the store
 * through the library's controller entry points. Most tests write through one Store.Context(),
 * dispose it, and then open a fresh context to check what was persisted, so entities still tracked
 * by the writing context cannot hide a missing save. Controller calls return either a tuple
 * (success, message, new ID) or a bool plus an out status, and the tests assert both parts.
 * Soft-deleted rows are hidden by dynamic filters, and some tests switch these off to read
 * IsDeleted. The lock test changes static own-lock sets and undoes them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Xunit;
using GAttribute = Gartetix.GartetixX.Data.Attribute;

namespace Gartetix.GartetixX.Data.Tests
{
    // Projekte, Berichtssammlungen, Soft-Delete und Sperren über die Einstiegspunkte der Bibliothek
    public class ProjectTests
    {
        #region Projekt anlegen und speichern

        /// <summary>
        /// Adds a project with two folders. It then checks folders, the owner right, folder
        /// numbering and a later info change, each against a fresh context.
        /// </summary>
        [Fact]
        public void AddProject_SavesProjectFoldersAndOwnerRight_StoreProjectInfoChangesIt()
        {
            var lUser = Graph.NewUser();
            var lEnvironment = new CurrentUserEnvironment(lUser);
            var lInput = new Project { ProjectShort = Graph.Unique("P"), ProjectLong = "Neubau", Guid = Guid.NewGuid() };
            lInput.Folders.Add(new Folder { FolderShort = "F1", FolderLong = "Ordner 1" });
            lInput.Folders.Add(new Folder { FolderShort = "F2", FolderLong = "Ordner 2" });
            int lProjectId;
            using (var lContext = Store.Context())
            {
                // AddProject returns (success, message, new project ID). The message is passed as
                // the assertion text so a failure shows why, and it is expected to be empty on
                // success.
                var lResult = XControllerProject.AddProject(lEnvironment, lContext, lInput);
                Assert.True(lResult.Item1, lResult.Item2);
                Assert.Equal("", lResult.Item2);
                lProjectId = lResult.Item3;
            }
            // The owner right checked further down exists only in the store and is not in this
            // collection.
            Assert.Empty(lInput.UserRightsProject);     // das Eingabeobjekt bleibt unverändert

            using (var lContext = Store.Context())
            {
                var lProject = XControllerProject.LoadProject(lContext, lProjectId);
                Assert.Equal("Neubau", lProject.ProjectLong);
                Assert.Equal(new[] { "F1", "F2" }, lContext.Folders.Where(f => f.ProjectID == lProjectId).Select(f => f.FolderShort).OrderBy(s => s).ToArray());
                // The owner right is project-wide: no ReportCollectionID, with IsOwner and
                // IsVisible set. Single also proves that exactly one such right was written.
                Assert.Single(lContext.UserRightsSets.Where(r => r.ProjectID == lProjectId && r.UserID == lUser.UserID && r.IsOwner && r.IsVisible && r.ReportCollectionID == null));

                // GetNextFolderNumber takes no context, so the new number must be saved before it
                // can see it. The expected 5 is one above the 4 stored here.
                lContext.Folders.First(f => f.ProjectID == lProjectId).FolderNumber = 4;
                lContext.SaveChanges();
                Assert.Equal(5, Folder.GetNextFolderNumber(lProjectId));

                // Only the fields to change are filled in, together with the ProjectID key. Fields
                // left at their defaults are not asserted afterwards.
                var lChanges = new UnsavedChanges_Project { ProjectID = lProjectId, ProjectLong = "Umbau", ProjectNumber = 42 };
                Assert.True(XControllerSave.StoreProjectInfo(lEnvironment, lChanges, lContext, out Status_ProjectSaving lStatus));
                Assert.Equal(Status_ProjectSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lProject = lContext.Projects.Find(lProjectId);
                Assert.Equal("Umbau", lProject.ProjectLong);
                Assert.Equal(42, lProject.ProjectNumber);
                // Each changed field leaves a work log row for the project. Only the end of the
                // text is fixed, so any prefix the log adds is allowed.
                Assert.Contains(lContext.WorkLogs.Where(w => w.ItemId == lProjectId).ToList(), w => w.LogText.EndsWith("ProjectLong changed from Neubau to Umbau"));
            }
        }

        /// <summary>
        /// Two refusals: an ID that matches no project, and a client record that belongs to a
        /// different project.
        /// </summary>
        [Fact]
        public void StoreProjectInfo_RefusesUnknownProjectAndForeignClient()
        {
            var lGraph = Graph.NewProject();
            var lOther = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // int.MaxValue serves as an ID that no project row has, which gives the not-found
                // status.
                var lUnknown = new UnsavedChanges_Project { ProjectID = int.MaxValue, ProjectLong = "x" };
                Assert.False(XControllerSave.StoreProjectInfo(lGraph.Environment, lUnknown, lContext, out Status_ProjectSaving lStatus));
                Assert.Equal(Status_ProjectSaving.Error_ProjectNotFound, lStatus);

                // Auftraggeber muss zu diesem Projekt gehören
                var lForeign = new CompanyProjectData { ProjectID = lOther.ProjectID, CompanyShort = Graph.Unique("C"), CompanyLong = "Fremdfirma" };
                // The company data is attached to lOther's project and saved, so it has a real ID
                // that is foreign to lGraph's project.
                lContext.CompanyProjectData.Add(lForeign);
                lContext.SaveChanges();
                var lClient = new UnsavedChanges_Project { ProjectID = lGraph.ProjectID, ProjectLong = "geändert", ClientId = lForeign.CompanyProjectDataID };
                // Only the false result is asserted here; the status for a foreign client is left
                // unchecked.
                Assert.False(XControllerSave.StoreProjectInfo(lGraph.Environment, lClient, lContext, out lStatus));
            }
            using (var lContext = Store.Context())
            {
                // Neither the client nor the ProjectLong sent with it reached the store, so a
                // refused call writes none of its fields.
                var lProject = lContext.Projects.Find(lGraph.ProjectID);
                Assert.Null(lProject.ClientID);
                Assert.Equal("Testprojekt", lProject.ProjectLong);
            }
        }

        #endregion

        #region sichtbare Projekte und ihre Ebenen

        /// <summary>
        /// A user sees their own project but not a project where their right is invisible. The
        /// layer loaders return the Graph collection, its report and its item.
        /// </summary>
        [Fact]
        public void ProjectsByRights_ListOwnProjectNotInvisibleOne_AndLoadTheLayers()
        {
            var lGraph = Graph.NewReportItem();
            var lOther = Graph.NewProject();
            int lUserId = lGraph.User.UserID, lHiddenCollectionId;
            using (var lContext = Store.Context())
            {
                // This is an invisible, disabled right on the other project. It must keep that
                // project out of the lists below.
                lContext.UserRightsSets.Add(new UserRightsSet { UserID = lUserId, ProjectID = lOther.ProjectID, IsVisible = false, IsEnabled = false });
                // Item3 of the returned tuple is the new collection's ID. The collection then gets
                // its own invisible right for this user.
                lHiddenCollectionId = XControllerReportCollection.AddReportCollection(lGraph.Environment, lContext,
                    new ReportCollection { CollectionShort = "AB", CollectionLong = "Abnahme", FolderID = lGraph.FolderID }).Item3;
                lContext.UserRightsSets.Add(new UserRightsSet { UserID = lUserId, ProjectID = lGraph.ProjectID, ReportCollectionID = lHiddenCollectionId, IsVisible = false });
                lContext.SaveChanges();
            }

            var lEnvironment = new CurrentUserEnvironment(lGraph.User);
            // Rights are loaded into a fresh environment after they have been saved, so the rows
            // added above are included.
            RightsManager.LoadCurrentUserRights(lEnvironment, false, true);
            using (var lContext = Store.Context())
            {
                // The type argument picks the shape of the result: IDs, ProjectCoreData or full
                // Project entities. The result is cast to a List of that type.
                var lIds = (List<int>)XControllerDataLoad.GetProjectComponentsByRightsAsList<int>(lEnvironment, lContext, lUserId, false);
                Assert.Contains(lGraph.ProjectID, lIds);
                Assert.DoesNotContain(lOther.ProjectID, lIds);
                var lCore = (List<ProjectCoreData>)XControllerDataLoad.GetProjectComponentsByRightsAsList<ProjectCoreData>(lEnvironment, lContext, lUserId, false);
                Assert.Equal("Testprojekt", lCore.Single(p => p.ProjectID == lGraph.ProjectID).ProjectLong);
                var lProjects = (List<Project>)XControllerDataLoad.GetProjectComponentsByRightsAsList<Project>(lEnvironment, lContext, lUserId, false);
                Assert.Contains(lProjects, p => p.ProjectID == lGraph.ProjectID);
                // An unsupported element type such as string returns null, and so does user ID 0.
                Assert.Null(XControllerDataLoad.GetProjectComponentsByRightsAsList<string>(lEnvironment, lContext, lUserId, false));
                Assert.Null(XControllerDataLoad.GetProjectComponentsByRightsAsList<int>(lEnvironment, lContext, 0, false));

                var lProject = XControllerDataLoad.LoadInitalLayerProject(lEnvironment, lContext, lGraph.ProjectID);
                // The initial layer holds only the Graph collection. The collection with the
                // invisible right is left out.
                Assert.Equal(new[] { lGraph.ReportCollectionID }, lProject.Folders.Single().ReportCollections.Select(c => c.ReportCollectionID).ToArray());

                Assert.True(XControllerDataLoad.GetProjectWithAllLayers(lEnvironment, lGraph.ProjectID, lContext, out Project lAllLayers));
                Assert.Equal(lGraph.ProjectID, lAllLayers.ProjectID);
                var lCollections = XControllerDataLoad.GetReportCollections(lGraph.ProjectID, lContext, true, true);
                // GetReportCollections returns both collections, the hidden one included, each
                // with its ReportCollectionSetting loaded.
                Assert.Equal(2, lCollections.Count);
                Assert.All(lCollections, c => Assert.NotNull(c.ReportCollectionSetting));

                var lReport = XControllerDataLoad.LoadLayerReports(lContext, lGraph.ReportCollectionID).Single();
                Assert.Equal(lGraph.ReportID, lReport.ReportID);
                var lItem = XControllerDataLoad.LoadLayerReportItems(lContext, lGraph.ReportID, false).Single();
                Assert.Equal(lGraph.ReportItemID, lItem.ReportItemID);
                // The item comes back with its ItemStatus navigation filled in.
                Assert.NotNull(lItem.ItemStatus);
            }
        }

        #endregion

        #region Berichtssammlungen

        /// <summary>
        /// Checks the defaults that creating a collection sets up. Then it saves changes to the
        /// collection, its setting and one report status, and reads them back in a fresh context.
        /// </summary>
        [Fact]
        public void AddReportCollection_CreatesSettingAndStatusesOnce_SettingAndStatusChangesAreSaved()
        {
            var lGraph = Graph.NewProject();
            int lId = lGraph.ReportCollectionID;
            using (var lContext = Store.Context())
            {
                // The setting is found by the collection's own ID, so the two share the same key.
                var lSetting = lContext.ReportCollectionSettings.Find(lId);
                Assert.Equal(ItemSortingForReport.ByChapter, lSetting.ItemSortingForReport);
                int lItemStatusCount = Enum.GetValues(typeof(ReportItemStatusType)).Length;
                // One item status exists per ReportItemStatusType value, so this count follows the
                // enum.
                Assert.Equal(lItemStatusCount, lContext.ReportItemStatus.Count(s => s.ReportCollectionID == lId));
                Assert.Equal(12, lContext.ReportStatus.Count(s => s.ReportCollectionID == lId));

                // Calling the default-set creation again on an existing collection must not add
                // rows. The count below stays the same even after SaveChanges.
                var lAgain = ReportItemStatus.CreateOrGetDefaultStatusSet(lId, lContext);
                lContext.SaveChanges();
                Assert.All(lAgain, s => Assert.Equal(lId, s.ReportCollectionID));
                Assert.Equal(lItemStatusCount, lContext.ReportItemStatus.Count(s => s.ReportCollectionID == lId));
                Assert.Equal(ReportItemStatusType.Open, ReportItemStatus.GetOrCreateDefaultOpenStatus(lId, lContext).StatusType);
                Assert.Equal(1, ReportCollection.GetNextCollectionNumber(lGraph.FolderID, lContext));

                // The name fields are copied from a detached template onto the existing collection
                // lId.
                var lUpdate = XControllerReportCollection.UpdateReportCollection(lGraph.Environment, lContext, lId,
                    new ReportCollection { CollectionShort = "BS2", CollectionLong = "Baubesprechung 2" });
                Assert.True(lUpdate.Item1, lUpdate.Item2);

                // The setting is addressed by the collection ID, because both share one key.
                var lSettingChanges = new UnsavedChanges_ReportCollectionSetting { ReportCollectionSettingID = lId, ItemSortingForReports = ItemSortingForReport.ByItemNumber };
                Assert.True(XControllerSave.SaveReportCollectionSettingUnsavedChanges(lGraph.Environment, lSettingChanges, lContext, out var lSettingStatus));
                Assert.Equal(Status_ReportCollectionSettingSaving.Successfull, lSettingStatus);

                var lDraft = lContext.ReportStatus.First(s => s.ReportCollectionID == lId && s.StatusType == ReportStatusType.Draft);
                // The Draft status is renamed and disabled, which feeds the counts checked in the
                // next context.
                var lStatusChanges = new UnsavedChanges_ReportStatus { ReportStatusID = lDraft.ReportStatusID, ReportCollectionID = lId, ItemStatusName = "Entwurf intern", StatusIsDisabled = true };
                Assert.True(XControllerSave.SaveReportStatusUnsavedChanges(lGraph.Environment, new List<UnsavedChanges_ReportStatus> { lStatusChanges }, lContext, out var lStatus));
                Assert.Equal(Status_ReportStatusSaving.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lCollection = XControllerReportCollection.LoadReportCollectionForTree(lGraph.Environment, lId, lContext);
                Assert.Equal("BS2", lCollection.CollectionShort);
                Assert.Equal(ItemSortingForReport.ByItemNumber, lCollection.ReportCollectionSetting.ItemSortingForReport);
                Assert.True(XControllerDataLoad.GetReportStatusListByCollection(lGraph.Environment, lId, lContext, 0, out var lEnabled));
                // By default only enabled statuses are listed: 12 created minus the disabled Draft
                // gives 11.
                Assert.Equal(11, lEnabled.Count);
                // The trailing true also returns disabled statuses, so the renamed Draft can be
                // found.
                Assert.True(XControllerDataLoad.GetReportStatusListByCollection(lGraph.Environment, lId, lContext, 0, out var lAll, true));
                Assert.Contains(lAll, s => s.ItemStatusName == "Entwurf intern" && s.StatusIsDisabled);
                Assert.True(XControllerDataLoad.GetItemStatusListByCollection(lGraph.Environment, lId, lContext, 0, true, out var lItemStatus));
                // With this call the item status list leaves out Deferred and Resubmission.
                Assert.DoesNotContain(lItemStatus, s => s.StatusType == ReportItemStatusType.Deferred || s.StatusType == ReportItemStatusType.Resubmission);
                Assert.True(XControllerDataLoad.GetChapterListByCollection(lGraph.Environment, lId, lContext, true, out var lChapters));
                Assert.Single(lChapters);   // nur das „kein Kapitel“-Element
            }
        }

        /// <summary>
        /// IDs that match no setting or status row make both savers return false with a status
        /// other than Successfull.
        /// </summary>
        [Fact]
        public void SaveSettingOrStatus_ForUnknownId_FailsWithErrorStatus()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lSetting = new UnsavedChanges_ReportCollectionSetting { ReportCollectionSettingID = int.MaxValue, ItemSortingForReports = ItemSortingForReport.ByItemNumber };
                Assert.False(XControllerSave.SaveReportCollectionSettingUnsavedChanges(lGraph.Environment, lSetting, lContext, out var lSettingStatus));
                Assert.NotEqual(Status_ReportCollectionSettingSaving.Successfull, lSettingStatus);

                // Here a single UnsavedChanges_ReportStatus is passed instead of a list like the
                // one used in the test above.
                var lStatus = new UnsavedChanges_ReportStatus { ReportStatusID = int.MaxValue, ReportCollectionID = lGraph.ReportCollectionID, ItemStatusName = "x" };
                Assert.False(XControllerSave.SaveReportStatusUnsavedChanges(lGraph.Environment, lStatus, lContext, out var lStatusStatus));
                Assert.NotEqual(Status_ReportStatusSaving.Successfull, lStatusStatus);
            }
        }

        #endregion

        #region Soft-Delete

        /// <summary>
        /// Deleting a report soft-deletes the report and both of its items. A separate delete
        /// removes an attribute value row for good.
        /// </summary>
        [Fact]
        public void DeleteEntity_Report_MarksReportAndItemsDeleted_AttributeValueIsRemoved()
        {
            var lGraph = Graph.NewReportItem();
            ReportItemAttributeValue lValue;
            using (var lContext = Store.Context())
            {
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(lGraph.ReportCollectionID, lContext);
                // This second item makes the cascade cover more than one item, giving the count of
                // 2 asserted below.
                lContext.ReportItems.Add(new ReportItem { ReportID = lGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ReportItemCode = "2", LastModifiedDate = DateTime.Now });
                var lAttribute = new GAttribute { ProjectID = lGraph.ProjectID, AttributeShort = "Gewerk", AttributeDataType = AttributeDataType.String, IsReportItem = true };
                lContext.Attributes.Add(lAttribute);
                // The value is linked through the Attribute navigation, so one SaveChanges inserts
                // both rows.
                lValue = new ReportItemAttributeValue { ReportItemID = lGraph.ReportItemID, Attribute = lAttribute, Value = "Rohbau" };
                lContext.ReportItemAttributeValues.Add(lValue);
                lContext.SaveChanges();

                Assert.True(XControllerDelete.DeleteEntity(lGraph.Environment, lContext.Reports.Find(lGraph.ReportID), lContext, false, true));
            }
            using (var lContext = Store.Context())
            {
                // ein losgelöster Attributwert wird gefunden und physisch gelöscht
                Assert.True(XControllerDelete.DeleteEntities(lGraph.Environment, new ModelBase[] { lValue }, lContext, false));
                lContext.SaveChanges();
            }
            using (var lContext = Store.Context())
            {
                // With filters on, the soft-deleted report no longer shows up, so FirstOrDefault
                // yields null.
                Assert.Null(lContext.Reports.FirstOrDefault(r => r.ReportID == lGraph.ReportID));
                // DisableAllFilters turns off the dynamic filters for this context only, so
                // soft-deleted rows can be read and their IsDeleted checked.
                lContext.DisableAllFilters();
                Assert.True(lContext.Reports.Find(lGraph.ReportID).IsDeleted);
                var lItems = lContext.ReportItems.Where(i => i.ReportID == lGraph.ReportID).ToList();
                Assert.Equal(2, lItems.Count);
                Assert.All(lItems, i => Assert.True(i.IsDeleted));
                // The value row is missing even with filters off, so it was removed rather than
                // flagged.
                Assert.False(lContext.ReportItemAttributeValues.Any(v => v.ReportItemAttributeValueID == lValue.ReportItemAttributeValueID));
            }
        }

        /// <summary>
        /// Items chained by PredecessorID (first ← second ← third) stay linked when a link is
        /// deleted. Deleting the tail clears the first item's Reactivated flag.
        /// </summary>
        [Fact]
        public void DeleteReportItem_RelinksTheItemChain()
        {
            var lGraph = Graph.NewReportItem();
            int lFirst = lGraph.ReportItemID, lSecond, lThird;
            using (var lContext = Store.Context())
            {
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(lGraph.ReportCollectionID, lContext);
                // The chain is built one step at a time, because each item needs its predecessor's
                // generated ID.
                var lItem2 = new ReportItem { ReportID = lGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ReportItemCode = "1", PredecessorID = lFirst, LastModifiedDate = DateTime.Now };
                lContext.ReportItems.Add(lItem2);
                lContext.SaveChanges();
                var lItem3 = new ReportItem { ReportID = lGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ReportItemCode = "1", PredecessorID = lItem2.ReportItemID, LastModifiedDate = DateTime.Now };
                lContext.ReportItems.Add(lItem3);
                // Reactivated is set on the first item so the tail deletion below can be seen
                // clearing it.
                lContext.ReportItems.Find(lFirst).Reactivated = true;
                lContext.SaveChanges();
                lSecond = lItem2.ReportItemID;
                lThird = lItem3.ReportItemID;

                // mittleres Glied: der Nachfolger rückt an den Vorgänger
                Assert.True(XControllerDelete.DeleteReportItem(lGraph.Environment, lContext.ReportItems.Find(lSecond), lContext, false, true, false));
                Assert.Equal(lFirst, lContext.ReportItems.Find(lThird).PredecessorID);
                // letztes Glied: der Vorgänger ist nicht mehr reaktiviert
                Assert.True(XControllerDelete.DeleteReportItem(lGraph.Environment, lContext.ReportItems.Find(lThird), lContext, false, true, false));
                // A null item returns false instead of throwing.
                Assert.False(XControllerDelete.DeleteReportItem(lGraph.Environment, null, lContext, false, true, false));
            }
            using (var lContext = Store.Context())
            {
                // This read uses filters still on, which works because the first item itself was
                // never deleted.
                Assert.False(lContext.ReportItems.Find(lFirst).Reactivated);
                lContext.DisableAllFilters();
                Assert.True(lContext.ReportItems.Find(lSecond).IsDeleted);
                Assert.True(lContext.ReportItems.Find(lThird).IsDeleted);
                // The soft-deleted tail keeps the predecessor it was relinked to.
                Assert.Equal(lFirst, lContext.ReportItems.Find(lThird).PredecessorID);
            }
        }

        #endregion

        #region Sperren

        /// <summary>
        /// Edit rights on project, folder and collection need the user's own lock: lock rows in the
        /// store plus the IDs in the static own-lock sets. Releasing both takes the right away
        /// again.
        /// </summary>
        [Fact]
        public void ProjectFolderAndCollectionLocks_GrantLockedRights_UntilReleased()
        {
            var lGraph = Graph.NewProject();
            var lEnvironment = new CurrentUserEnvironment(lGraph.User);
            RightsManager.LoadCurrentUserRights(lEnvironment, false, true);
            int lProjectId = lGraph.ProjectID, lCollectionId = lGraph.ReportCollectionID;
            // Lock.MyProjectLocks and MyReportCollectionLocks are static, so the finally block
            // must clear the IDs even when an assertion throws. Otherwise later tests would
            // inherit these locks.
            try
            {
                using (var lContext = Store.Context())
                {
                    var lFolder = lContext.Folders.Find(lGraph.FolderID);
                    var lCollection = lContext.ReportCollections.Find(lCollectionId);
                    lCollection.Folder = lFolder;
                    // Each LockSet is built from one entity, so rights can be asked at project,
                    // folder and collection level.
                    var lProjectSet = new LockSet(lContext.Projects.Find(lProjectId));
                    var lFolderSet = new LockSet(lFolder);
                    var lCollectionSet = new LockSet(lCollection);

                    // ohne eigene Sperre kein Recht
                    Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lProjectId, EntityForRights.Project, UserProjectRight.AllowEdit, lProjectId, lProjectSet));
                    Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lCollectionId, EntityForRights.ReportCollection, UserProjectRight.AllowEdit, lProjectId, lCollectionSet));

                    // sperren
                    lContext.ProjectLocks.Add(new ProjectLock { LockID = lProjectId, UserID = lGraph.User.UserID, LockDate = DateTime.Now, PCName = Environment.MachineName });
                    lContext.FolderLocks.Add(new FolderLock { LockID = lGraph.FolderID, UserID = lGraph.User.UserID, LockDate = DateTime.Now, PCName = Environment.MachineName });
                    lContext.ReportCollectionLocks.Add(new ReportCollectionLock { LockID = lCollectionId, UserID = lGraph.User.UserID, LockDate = DateTime.Now, PCName = Environment.MachineName });
                    // Besides the rows, the IDs go into the in-memory own-lock sets: the
                    // collection through the helper and the project directly.
                    Lock.AddToMyReportCollectionLaptopLocks(new[] { lCollectionId }, lContext, true);
                    Lock.MyProjectLocks.Add(lProjectId);

                    Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lProjectId, EntityForRights.Project, UserProjectRight.AllowEdit, lProjectId, lProjectSet));
                    // The project-level right is also granted when asked with the folder's
                    // LockSet.
                    Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lProjectId, EntityForRights.Project, UserProjectRight.AllowEdit, lProjectId, lFolderSet));
                    Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lCollectionId, EntityForRights.ReportCollection, UserProjectRight.AllowEdit, lProjectId, lCollectionSet));
                }
                using (var lContext = Store.Context())
                {
                    // A fresh context finds all three lock rows for this user, and the folder's
                    // Lock navigation can be loaded.
                    Assert.Equal(lGraph.User.UserID, lContext.ProjectLocks.Find(lProjectId).UserID);
                    Assert.NotNull(lContext.Folders.Include("Lock").Single(f => f.FolderID == lGraph.FolderID).Lock);
                    Assert.NotNull(lContext.ReportCollectionLocks.Find(lCollectionId));

                    // freigeben: Sperren weich löschen und aus den eigenen Sperren nehmen
                    Assert.True(XControllerDelete.DeleteEntities(lGraph.Environment, new ModelBase[] { lContext.ProjectLocks.Find(lProjectId), lContext.FolderLocks.Find(lGraph.FolderID), lContext.ReportCollectionLocks.Find(lCollectionId) }, lContext, false));
                    lContext.SaveChanges();
                    Lock.MyProjectLocks.Remove(lProjectId);
                    Lock.MyReportCollectionLocks.Remove(lCollectionId);
                    // With the own-lock entries removed, a LockSet built from the project ID alone
                    // refuses edit again.
                    Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lProjectId, EntityForRights.Project, UserProjectRight.AllowEdit, lProjectId, new LockSet(lProjectId)));
                }
                using (var lContext = Store.Context())
                {
                    // With the default filters on, none of the released locks shows up anymore.
                    Assert.False(lContext.ProjectLocks.Any(l => l.LockID == lProjectId));
                    Assert.False(lContext.FolderLocks.Any(l => l.LockID == lGraph.FolderID));
                    Assert.False(lContext.ReportCollectionLocks.Any(l => l.LockID == lCollectionId));
                }
            }
            finally
            {
                // Runs even if an assertion failed, so the static sets never keep these IDs.
                Lock.MyProjectLocks.Remove(lProjectId);
                Lock.MyReportCollectionLocks.Remove(lCollectionId);
            }
        }

        #endregion
    }
}
