/*
 * Integration tests that drive task saving, review requests, user watch items and the task cockpit
 * through the controller classes against the store, then open a fresh context to check what was
 * persisted and logged. Each test starts with NewTaskGraph, which builds a project graph with an
 * address-book employee and puts its user into the static RightsManager state; Dispose clears that
 * state again, and xUnit disposes the instance after each test. Tasks are created through NewTask,
 * so codes, involved rows and logs come from the real SaveTaskItem path. Writes and checks use
 * separate contexts, so assertions read stored rows rather than entities still tracked in memory.
 * Cockpit repeats the main application's order of refreshing the filter before building the data
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.EntityLogging;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Aufgaben, Prüfanfragen, Beobachtungslisten und Aufgaben-Cockpit auf dem SqlCE-Speicher
    public class TaskTests : IDisposable
    {
        // Abmelden wie LoginManager: angemeldeter Benutzer zurückgesetzt
        public void Dispose()
        {
            // Both properties are cleared because NewTaskGraph sets both; otherwise the signed-in
            // user would stay in static state after the test.
            RightsManager.UserEnvironment.CurrentUser = null;
            RightsManager.CurrentUser = null;
        }

        #region Hilfen
        /// <summary>
        /// Carries the ids a test needs to reload entities in its own contexts, because entities
        /// from the helper contexts are no longer attached once those contexts are disposed.
        /// </summary>
        private class TaskGraph
        {
            public Graph.Ids Ids;
            /// <summary>
            /// Id of the project address-book row, used as the task's involved employee and as the
            /// review-request reviewer; EmployeeID is its linked central Employee, used as the
            /// requester and for Employee-type watches.
            /// </summary>
            public int EmployeeProjectDataID;
            public int EmployeeID;
        }

        /// <summary>Projekt mit angemeldetem Benutzer, Aufgaben-Stammdaten und einem Mitarbeiter im Projektadressbuch</summary>
        private static TaskGraph NewTaskGraph()
        {
            // Graph.NewReportItem supplies the project, report, report item, report collection,
            // user and environment that the helpers and tests read from Ids.
            var lGraph = new TaskGraph { Ids = Graph.NewReportItem() };
            // Anmeldung wie in der Hauptanwendung (LoginManager): Logs und Cockpit lesen den angemeldeten Benutzer
            RightsManager.UserEnvironment.CurrentUser = lGraph.Ids.User;
            // The user is set before any save, because later assertions match WorkLogs by
            // CreatedByID against this user's id.
            RightsManager.CurrentUser = lGraph.Ids.User;
            using (var lContext = Store.Context())
            {
                // Runs before any task is saved for this graph; later lookups by status and type
                // name (StatusOpen, StatusCompleted, FromAttributeTask, FromInvolvedDue) expect
                // those rows to be in the store.
                XControllerFixes.PrepareTaskItemData(lContext);
                // One Department instance is assigned to both the central and the project
                // employee, so both rows point to the same department.
                var lDepartment = new Department { DepartmentShort = "A", DepartmentLong = "Abteilung" };
                var lCompany = new CompanyProjectData { CompanyShort = Graph.Unique("C"), CompanyLong = "Firma", ProjectID = lGraph.Ids.ProjectID, Guid = Guid.NewGuid() };
                // zentrales Adressbuch: Firma und Mitarbeiter, im Projekt als Projektdaten
                var lCentral = new Employee { EmployeeShort = Graph.Unique("Z"), EmployeeLastName = "Zentral", Department = lDepartment, Guid = Guid.NewGuid(),
                                              Company = new Company { CompanyShort = Graph.Unique("ZC"), CompanyLong = "Zentralfirma", Guid = Guid.NewGuid() } };
                // The project employee links to its project company and to the central employee
                // lCentral, which carries its own central Company.
                var lEmployee = new EmployeeProjectData { EmployeeShort = Graph.Unique("E"), EmployeeLastName = "Muster", ProjectID = lGraph.Ids.ProjectID, Department = lDepartment, CompanyProjectData = lCompany, Employee = lCentral, Guid = Guid.NewGuid() };
                // Only the project employee is added, but Entity Framework also adds every new
                // entity reachable from it: the project company, the central employee, its company
                // and the department.
                lContext.EmployeeProjectData.Add(lEmployee);
                lContext.SaveChanges();
                // The ids are read after SaveChanges because the store generates them during the
                // insert.
                lGraph.EmployeeProjectDataID = lEmployee.EmployeeProjectDataID;
                lGraph.EmployeeID = lCentral.EmployeeID;
            }
            return lGraph;
        }

        /// <summary>
        /// The employee is loaded with Find from the same context that will save the task, so the
        /// involved row refers to an entity tracked by that context; both the navigation and the
        /// foreign key are set.
        /// </summary>
        private static TaskItemInvolved Involved(Entities aContext, int aEmployeeProjectDataId) =>
            new TaskItemInvolved { EmployeeProjectData = aContext.EmployeeProjectData.Find(aEmployeeProjectDataId), EmployeeProjectDataID = aEmployeeProjectDataId };

        /// <summary>Neue Aufgabe über SaveTaskItem</summary>
        private static TaskItem NewTask(TaskGraph aGraph, string aSubject, Action<UnsavedChanges_TaskItem> aMore = null)
        {
            using (var lContext = Store.Context())
            {
                // A new task must have an involved employee;
                // SaveTaskItem_NewTaskWithoutInvolved_IsRefused shows the save is refused without
                // one. For that reason this helper always supplies the graph's employee.
                var lChanges = new UnsavedChanges_TaskItem { SubjectChanged = aSubject, InvolvedChanged = Involved(lContext, aGraph.EmployeeProjectDataID), AllPropertiesChanged = true };
                // Lets a caller add a comment, a read flag or images to the same change set before
                // the single save.
                aMore?.Invoke(lChanges);
                // A new TaskItem with id 0 goes in. The returned entity comes from a context that
                // is disposed on return, so callers use only its TaskItemID and reload it
                // elsewhere.
                var lTask = XControllerSave.SaveTaskItem(aGraph.Ids.Environment, new TaskItem(), lChanges, lContext, false, out Status_TaskItemSaving lStatus);
                // The status is checked here so that a failing setup fails inside the helper,
                // before the test's own assertions run.
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
                return lTask;
            }
        }

        /// <summary>Beteiligter des Berichtspunkts mit Termin (fälliger Punkt im Cockpit)</summary>
        private static int NewDueInvolved(TaskGraph aGraph)
        {
            using (var lContext = Store.Context())
            {
                // The due date is three days ahead and the employee is responsible. The cockpit
                // tests expect this row to appear as a FromInvolvedDue entry whose
                // AdditionalMappingID is the returned InvolvedEntityID.
                var lInvolved = new InvolvedEntity { ReportItemID = aGraph.Ids.ReportItemID, ReportID = aGraph.Ids.ReportID, EmployeeProjectDataID = aGraph.EmployeeProjectDataID,
                                                     EntityIsResponsible = true, DueDateIsToBe = DateTime.Today.AddDays(3), CreationDate = DateTime.Now };
                lContext.InvolvedEntities.Add(lInvolved);
                lContext.SaveChanges();
                return lInvolved.InvolvedEntityID;
            }
        }

        /// <summary>
        /// Loads all statuses and priorities plus the two generated task types by name; First
        /// throws InvalidOperationException if either type name is missing from TaskItemTypes.
        /// </summary>
        private static TaskItemResources Resources(Entities aContext)
        {
            var lTypes = aContext.TaskItemTypes.ToList();
            return new TaskItemResources { Status = aContext.TaskItemStatus.ToList(), Priorities = aContext.TaskItemPriorities.ToList(),
                                           TypeAttribute = lTypes.First(t => t.Name == "FromAttributeTask"), TypeInvolved = lTypes.First(t => t.Name == "FromInvolvedDue") };
        }

        /// <summary>Cockpit wie die Hauptanwendung: Filter aus den Beobachtungen des Benutzers, dann die Datenquelle</summary>
        private static async Task<List<TaskItem>> Cockpit(TaskGraph aGraph)
        {
            // The await happens inside both using blocks, so the data source finishes before the
            // context and the filter are disposed.
            using (var lContext = Store.Context())
            using (var lFilter = new TaskSchedulerFilter(aGraph.Ids.Environment, new List<int> { aGraph.Ids.ProjectID }))
            {
                // RefreshFilter reads the user's watch items into the filter; it has to run before
                // the data source is built from that filter.
                lFilter.RefreshFilter(aGraph.Ids.Environment, aGraph.Ids.User, lContext);
                return await TaskItemStaticMethods.CreateTaskItemDataSourceByFilter(aGraph.Ids.Environment, lFilter, new List<int> { aGraph.Ids.ProjectID }, Resources(lContext), null, lContext);
            }
        }

        private static string TempFile(string aName, string aText)
        {
            // Each call gets its own directory named by Graph.Unique below a shared temp folder,
            // so two tests can write files with the same name.
            string lFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gartetix-tests", Graph.Unique("d"), aName);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(lFile));
            // File.WriteAllText writes UTF-8 without a byte-order mark, so the imported bytes
            // match Encoding.UTF8.GetBytes("Inhalt") exactly in the document test.
            System.IO.File.WriteAllText(lFile, aText);
            return lFile;
        }
        #endregion

        [Fact]
        public void SaveTaskItem_NewTaskThenStatusChange_WritesTaskInvolvedAndLogs()
        {
            var lGraph = NewTaskGraph();
            var lTask = NewTask(lGraph, "Fenster prüfen");
            using (var lContext = Store.Context())
            {
                var lSaved = lContext.TaskItems.Single(t => t.TaskItemID == lTask.TaskItemID);
                Assert.Equal("Fenster prüfen", lSaved.Subject);
                Assert.Equal(lGraph.Ids.ProjectID, lSaved.ProjectID);
                // The first task in a fresh project is expected to get the three-digit code "001".
                Assert.Equal("001", lSaved.TaskItemCode);
                Assert.Equal("StatusOpen", lContext.TaskItemStatus.Find(lSaved.TaskItemStatusID).Name);
                Assert.Contains(lContext.TaskInvolveds.ToList(), i => i.TaskItemID == lTask.TaskItemID && i.EmployeeProjectDataID == lGraph.EmployeeProjectDataID);
                Assert.Contains(lContext.TaskLogs.ToList(), l => l.TaskItemID == lTask.TaskItemID && l.TypeChange == LogType.TaskItemInitialCreation);
                // The whole WorkLogs table is loaded, so the match is narrowed to this graph's
                // user and the save message.
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.Contains("Saving new TaskItem") && w.CreatedByID == lGraph.Ids.User.UserID);
                Assert.True(XControllerDataLoad.GetTaskListByProject(lGraph.Ids.Environment, lGraph.Ids.ProjectID, true, lContext, out List<TaskItem> lTasks));
                // Single also checks that the new project holds exactly one task.
                Assert.Equal(lTask.TaskItemID, lTasks.Single().TaskItemID);

                // Status ändern
                int lDone = lContext.TaskItemStatus.Single(s => s.Name == "StatusCompleted").TaskItemStatusID;
                // lSaved is tracked by lContext, and only the status id is in the change set;
                // there is no AllPropertiesChanged as there is when a task is created.
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, lSaved, new UnsavedChanges_TaskItem { TaskStatusIdChanged = lDone }, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);

                // Speichern, während der Aufrufer schon eine Transaktion offen hat: läuft in ihr mit und hängt nicht
                using (var lOpen = lContext.Database.BeginTransaction())
                {
                    // The save runs on a worker thread while the caller's transaction is open.
                    // Wait returns false if it has not finished within one minute, which fails the
                    // assertion instead of hanging the test. The commit afterwards is what makes
                    // the new subject visible to the context below.
                    Assert.True(Task.Run(() => XControllerSave.SaveTaskItem(lGraph.Ids.Environment, lSaved, new UnsavedChanges_TaskItem { SubjectChanged = "Fenster geprüft" }, lContext, false, out lStatus)).Wait(TimeSpan.FromMinutes(1)));
                    lOpen.Commit();
                }
                // lStatus is read only after Wait returned true, so the lambda has already written
                // it.
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                // The string Include loads the TaskItemStatus navigation so its name can be
                // compared.
                Assert.Equal("StatusCompleted", lContext.TaskItems.Include("TaskItemStatus").Single(t => t.TaskItemID == lTask.TaskItemID).TaskItemStatus.Name);
                Assert.Equal("Fenster geprüft", lContext.TaskItems.Find(lTask.TaskItemID).Subject);
                Assert.Contains(lContext.TaskLogs.ToList(), l => l.TaskItemID == lTask.TaskItemID && l.TypeChange == LogType.PrimaryTaskItemStatus && l.ChangeToEntity != "");
            }
        }

        [Fact]
        public void SaveTaskItem_NewTasksPastCode999_CountOnNumerically()
        {
            var lGraph = NewTaskGraph();
            var lFirst = NewTask(lGraph, "Erste");
            using (var lContext = Store.Context())
            {
                // The code is set directly in the store, outside SaveTaskItem, to put the project
                // at the three-digit limit.
                lContext.TaskItems.Find(lFirst.TaskItemID).TaskItemCode = "999";
                lContext.SaveChanges();
            }
            NewTask(lGraph, "Tausendste");
            // Traced: after "999" the next task gets "1000" and this one "1001". If codes were
            // compared as text, "999" would still rank above "1000", so the expected value shows
            // the counting is numeric.
            var lNext = NewTask(lGraph, "Danach");
            using (var lContext = Store.Context())
                Assert.Equal("1001", lContext.TaskItems.Find(lNext.TaskItemID).TaskItemCode);
        }

        [Fact]
        public void SaveTaskItem_WithLinkedItemImageDocumentCommentAndRead_StoresEverything()
        {
            var lGraph = NewTaskGraph();
            var lTask = NewTask(lGraph, "Mängel");
            string lFile = TempFile("protokoll.txt", "Inhalt");
            using (var lContext = Store.Context())
            {
                var lChanges = new UnsavedChanges_TaskItem();
                // Each added list is paired with its ChangeTo_ flag set to true, here for report
                // items, images, documents and attribute values.
                lChanges.ReportItemsAdded.Add(lContext.ReportItems.Find(lGraph.Ids.ReportItemID));
                lChanges.ChangeTo_ReportItems = true;
                // The image is given no code; the refresh below expects "001" after the save.
                lChanges.ImagesAdded.Add(new TaskItemImage { ImageNameCustomized = "Foto", BinaryImage = new BinaryImage { OriginalImage = new byte[] { 1, 2, 3 } } });
                lChanges.ChangeTo_Images = true;
                // An empty list of existing documents is passed. The import is expected to carry
                // the file's bytes unchanged in BinaryDocument.OriginalDocument.
                var lDocument = TaskItemStaticMethods.ImportTaskItemDocumentFromFile(lFile, new List<DocumentBase>());
                Assert.Equal(System.Text.Encoding.UTF8.GetBytes("Inhalt"), lDocument.BinaryDocument.OriginalDocument);
                lChanges.DocumentsAdded.Add(lDocument);
                lChanges.ChangeTo_Documents = true;
                // The type name is fully qualified because `using System` would otherwise make
                // Attribute refer to System.Attribute.
                var lAttribute = new Gartetix.GartetixX.Data.Attribute { AttributeShort = "GW", AttributeLong = "Gewerk", AttributeDataType = AttributeDataType.FixedList, IsTaskItem = true, ProjectID = lGraph.Ids.ProjectID };
                var lOption = new AttributeOption { AttributeOptionShort = "EL", AttributeOptionLong = "Elektro" };
                lAttribute.AttributeOptions.Add(lOption);
                lContext.Attributes.Add(lAttribute);
                // The attribute and its option are saved first, so AttributeID and
                // AttributeOptionID have store values before they are used in the attribute value.
                lContext.SaveChanges();
                // For a FixedList attribute, the value holds the option's id as a string, and the
                // refresh resolves it back to the option "EL".
                lChanges.AttributeValuesAdded.Add(new TaskItemAttributeValue { AttributeID = lAttribute.AttributeID, Attribute = lAttribute, Value = lOption.AttributeOptionID.ToString() });
                lChanges.ChangeTo_AttributeValues = true;
                lChanges.CommentTextChanged = "Bitte bis Freitag";
                // ReadByUserChanged is expected to add a TaskItemUsers row for the signed-in user;
                // that row is checked with raw SQL below.
                lChanges.ReadByUserChanged = true;
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, lContext.TaskItems.Find(lTask.TaskItemID), lChanges, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                // The refresh runs in a new context, so every child collection checked below comes
                // from the store.
                XControllerRefreshEntity.RefreshTaskItemFromContext(lGraph.Ids.Environment, lTask.TaskItemID, lContext, out TaskItem lSaved, out Status_TaskItemRefresh lRefresh);
                Assert.Equal(Status_TaskItemRefresh.Successfull, lRefresh);
                Assert.Equal(lGraph.Ids.ReportItemID, lSaved.ReportItems.Single().ReportItemID);
                Assert.Equal("001", lSaved.TaskItemImages.Single().Code);
                Assert.Equal(new byte[] { 1, 2, 3 }, lSaved.TaskItemImages.Single().BinaryImage.OriginalImage);
                // With one image coded "001", the next image code is expected to be "002".
                Assert.Equal("002", TaskItemStaticMethods.GetNextTaskItemImageCode(lSaved.TaskItemImages));
                Assert.Equal("001", lSaved.TaskItemDocuments.Single().Code);
                Assert.NotNull(lSaved.TaskItemDocuments.Single().BinaryDocument);
                Assert.Equal("Bitte bis Freitag", lSaved.TaskItemComments.Single().Comment);
                Assert.Equal("EL", lSaved.TaskItemAttributeValues.Single().AttributeOption.AttributeOptionShort);
                // TaskItemUsers is queried with parameterized SQL ({0}, {1}), and the count must
                // be exactly one row for this task and user.
                Assert.Equal(1, lContext.Database.SqlQuery<int>("SELECT COUNT(*) FROM TaskItemUsers WHERE TaskItem_TaskItemID = {0} AND User_UserID = {1}", lTask.TaskItemID, lGraph.Ids.User.UserID).Single());
                var lLogs = lContext.TaskLogs.Where(l => l.TaskItemID == lTask.TaskItemID).ToList();
                Assert.Contains(lLogs, l => l.MethodName == LogMethod.Link && l.TypeChange == LogType.LinkedReport);
                Assert.Contains(lLogs, l => l.MethodName == LogMethod.Add && l.TypeChange == LogType.Image);
                Assert.Contains(lLogs, l => l.MethodName == LogMethod.Add && l.TypeChange == LogType.Document);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReadHistory);
                // The attribute log text is expected to start with the short name in parentheses,
                // then the long name and '#'.
                Assert.Contains(lLogs, l => l.MethodName == LogMethod.Add && l.TypeChange == LogType.TaskItemAttribute && l.ChangeToEntity.StartsWith("(GW) Gewerk#"));
            }
        }

        [Fact]
        public void SetDeletedForTaskItem_MarksTaskAndChildrenDeleted()
        {
            var lGraph = NewTaskGraph();
            // The task is created with a comment, so the deletion has a child row of another kind
            // to mark.
            var lTask = NewTask(lGraph, "Wegwerfen", c => c.CommentTextChanged = "Kommentar");
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerSave.SetDeletedForTaskItem(lGraph.Ids.Environment, lContext.TaskItems.Find(lTask.TaskItemID), lContext, out Status_TaskItemSaving lStatus));
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                // The deleted task is expected to be missing from the project's task list, and its
                // involved rows and comments are expected to be missing from their sets.
                Assert.True(XControllerDataLoad.GetTaskListByProject(lGraph.Ids.Environment, lGraph.Ids.ProjectID, false, lContext, out List<TaskItem> lTasks));
                Assert.Empty(lTasks);
                Assert.Empty(lContext.TaskInvolveds.Where(i => i.TaskItemID == lTask.TaskItemID).ToList());
                Assert.Empty(lContext.TaskComments.Where(i => i.TaskItemID == lTask.TaskItemID).ToList());
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.Contains("Deleted TaskItem") && w.CreatedByID == lGraph.Ids.User.UserID);
            }
        }

        [Fact]
        public void TaskItem_UnknownId_RefreshAndSaveReportNotFound()
        {
            var lGraph = NewTaskGraph();
            using (var lContext = Store.Context())
            {
                // int.MaxValue is used as an id that no row has. The refresh returns a null task
                // together with the not-found status.
                XControllerRefreshEntity.RefreshTaskItemFromContext(lGraph.Ids.Environment, int.MaxValue, lContext, out TaskItem lTask, out Status_TaskItemRefresh lRefresh);
                Assert.Null(lTask);
                Assert.Equal(Status_TaskItemRefresh.Error_TaskItemNotFoundInDataBase, lRefresh);
                // Saving a detached TaskItem with an unknown id is expected to report it as
                // already deleted rather than as not found.
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, new TaskItem { TaskItemID = int.MaxValue }, new UnsavedChanges_TaskItem { SubjectChanged = "x" }, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.Error_SavingTaskItemAlreadyDeleted, lStatus);
            }
        }

        [Fact]
        public void SaveTaskItem_NewTaskWithoutInvolved_IsRefused()
        {
            var lGraph = NewTaskGraph();
            using (var lContext = Store.Context())
            {
                // The change set has no InvolvedChanged, and the save reports
                // Error_ApplyingSaveAllUnchangedValues; the next context confirms that no task
                // with this subject was stored.
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, new TaskItem(), new UnsavedChanges_TaskItem { SubjectChanged = "ohne", AllPropertiesChanged = true }, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.Error_ApplyingSaveAllUnchangedValues, lStatus);
            }
            using (var lContext = Store.Context())
                Assert.DoesNotContain(lContext.TaskItems.ToList(), t => t.Subject == "ohne");
        }

        [Fact]
        public void SaveRequest_NewThenConfirmed_WritesRequestAndTaskLogs()
        {
            var lGraph = NewTaskGraph();
            var lTask = NewTask(lGraph, "Prüfen lassen");
            int lRequestId;
            using (var lContext = Store.Context())
            {
                // The requester is the central Employee loaded with its Company, and the reviewer
                // is the project-data employee loaded with its CompanyProjectData.
                var lChanges = new UnsavedChanges_ReviewRequest(EntityModelType.TaskItem, lTask.TaskItemID, true)
                {
                    InfoTextChanged = "Bitte prüfen",
                    RequesterEmployeeChanged = lContext.Employees.Include("Company").Single(e => e.EmployeeID == lGraph.EmployeeID),
                    ReviewerEmployeeChanged = lContext.EmployeeProjectData.Include("CompanyProjectData").Single(e => e.EmployeeProjectDataID == lGraph.EmployeeProjectDataID)
                };
                // A null existing request makes SaveRequest create a new one for the task named in
                // the change set.
                var lRequest = XControllerSave.SaveRequest(lGraph.Ids.Environment, null, lChanges, lContext, false, out Status_ReviewRequestSaving lStatus);
                Assert.Equal(Status_ReviewRequestSaving.NoErrors, lStatus);
                lRequestId = lRequest.ID;
            }
            using (var lContext = Store.Context())
            {
                XControllerRefreshEntity.RefreshReviewRequest(lGraph.Ids.Environment, lRequestId, EntityModelType.TaskItem, lContext, out ReviewRequest lRequest);
                // The first request on the task is expected to get review code 1, which also
                // appears in the WorkLogs text checked at the end.
                Assert.Equal(1, lRequest.ReviewCode);
                Assert.Equal("Bitte prüfen", lRequest.InfoText);
                // Pins the requester to the central employee id and the reviewer to the
                // project-data employee id, together with the three flags this call returns for
                // that pairing.
                Assert.Equal(Tuple.Create(true, lGraph.EmployeeID, false, lGraph.EmployeeProjectDataID, false), lRequest.GetRequesterAndReviewerIdAndType());
                var lLogs = lContext.TaskLogs.Where(l => l.TaskItemID == lTask.TaskItemID).ToList();
                Assert.Contains(lLogs, l => l.TypeChange == LogType.RequestNew && l.MethodName == LogMethod.New);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.RequestReviewer && l.MethodName == LogMethod.New);

                // bestehende Anfrage bestätigen
                var lConfirm = new UnsavedChanges_ReviewRequest(EntityModelType.TaskItem, lTask.TaskItemID) { IsConfirmedChanged = true };
                // The loaded request is passed back in and only IsConfirmedChanged is set, so this
                // call updates the request and adds a RequestIsConfirmed task log.
                XControllerSave.SaveRequest(lGraph.Ids.Environment, lRequest, lConfirm, lContext, false, out Status_ReviewRequestSaving lStatus);
                Assert.Equal(Status_ReviewRequestSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                Assert.True(lContext.TaskItemReviewRequests.Single(r => r.TaskItemReviewRequestID == lRequestId).IsConfirmed);
                Assert.Contains(lContext.TaskLogs.ToList(), l => l.TaskItemID == lTask.TaskItemID && l.TypeChange == LogType.RequestIsConfirmed);
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.Contains("Sending new ReviewRequest 1"));
            }
        }

        [Fact]
        public void ReviewRequest_Unknown_And_Incomplete_AreReported()
        {
            var lGraph = NewTaskGraph();
            using (var lContext = Store.Context())
            {
                // An unknown request id returns a null request.
                XControllerRefreshEntity.RefreshReviewRequest(lGraph.Ids.Environment, int.MaxValue, EntityModelType.TaskItem, lContext, out ReviewRequest lRequest);
                Assert.Null(lRequest);
                var lChanges = new UnsavedChanges_ReviewRequest(EntityModelType.TaskItem, lGraph.EmployeeID) { IsConfirmedChanged = true };
                // Saving a detached request with an unknown id reports Error_RefreshingRequest.
                XControllerSave.SaveRequest(lGraph.Ids.Environment, new TaskItemReviewRequest { TaskItemReviewRequestID = int.MaxValue }, lChanges, lContext, false, out Status_ReviewRequestSaving lStatus);
                Assert.Equal(Status_ReviewRequestSaving.Error_RefreshingRequest, lStatus);
                // Protokolle ohne Aufgabe
                Assert.False(new TaskItemReviewRequest().AddItemLogsToEntity(new List<ItemLog>(), lContext));
            }
            // ohne Anfragenden und Prüfer
            Assert.False(new TaskItemReviewRequest().GetRequesterAndReviewerIdAndType().Item1);
        }

        [Fact]
        public async Task Cockpit_WatchedEmployee_ListsOpenTasksAndDueItems()
        {
            var lGraph = NewTaskGraph();
            var lTask = NewTask(lGraph, "Offen");
            int lInvolvedId = NewDueInvolved(lGraph);
            using (var lContext = Store.Context())
            {
                // The watch is on the project-data employee, stored for the graph's user.
                Assert.True(XControllerSave.SaveUserTaskWatchItem(lGraph.Ids.Environment, lGraph.Ids.User.UserID, lGraph.EmployeeProjectDataID, TaskWatchType.EmployeeProjectData, false, false, lContext, false, out Status_UserSaving lStatus));
                Assert.Equal(Status_UserSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                // Single also checks that saving the watch created exactly one watch item for this
                // user.
                var lWatch = lContext.TaskWatchItems.Single(w => w.UserID == lGraph.Ids.User.UserID);
                XControllerRefreshEntity.RefreshTaskWatchItemFromContext(lGraph.Ids.Environment, lWatch.TaskWatchItemID, lContext, out TaskWatchItem lRefreshed, out Status_UserRefresh lRefresh);
                Assert.Equal(lGraph.EmployeeProjectDataID, lRefreshed.EmployeeProjectData.EmployeeProjectDataID);
            }
            // Rechte des Benutzers an der Berichtssammlung, wie sie die Anmeldung lädt
            lGraph.Ids.User.UserRightsSets.Add(new UserRightsSet { ProjectID = lGraph.Ids.ProjectID, ReportCollectionID = lGraph.Ids.ReportCollectionID, IsVisible = true, IsEnabled = true });

            // The collection right above is added only to the in-memory user object, which
            // RightsManager holds too, and is never saved to the store. The cockpit then lists
            // both the open task and the due involved row.
            var lList = await Cockpit(lGraph);
            Assert.Contains(lList, t => t.TaskItemID == lTask.TaskItemID);
            // The due item is a generated task entry: its mapping type is Involved, its mapping id
            // is the InvolvedEntityID, and its type is FromInvolvedDue.
            Assert.Contains(lList, t => t.AdditionalMappingType == TaskItemEntityType.Involved && t.AdditionalMappingID == lInvolvedId && t.TaskItemType.Name == "FromInvolvedDue");
        }

        [Fact]
        public async Task Cockpit_DueItemsWithoutCollectionRight_OnlyWhenUserIsTheEmployee()
        {
            var lGraph = NewTaskGraph();
            int lInvolvedId = NewDueInvolved(lGraph);
            using (var lContext = Store.Context())
                XControllerSave.SaveUserTaskWatchItem(lGraph.Ids.Environment, lGraph.Ids.User.UserID, lGraph.EmployeeProjectDataID, TaskWatchType.EmployeeProjectData, false, false, lContext, false, out _);
            // ohne Recht an der Berichtssammlung fällt der Punkt heraus
            Assert.DoesNotContain(await Cockpit(lGraph), t => t.AdditionalMappingID == lInvolvedId);

            // der Benutzer ist selbst der (zentrale) Mitarbeiter: der Punkt bleibt
            using (var lContext = Store.Context())
                XControllerSave.SaveUserTaskWatchItem(lGraph.Ids.Environment, lGraph.Ids.User.UserID, lGraph.EmployeeID, TaskWatchType.Employee, true, false, lContext, false, out _);
            // After a second watch on the central employee is saved, the due item is listed even
            // though the user still has no collection right.
            Assert.Contains(await Cockpit(lGraph), t => t.AdditionalMappingType == TaskItemEntityType.Involved && t.AdditionalMappingID == lInvolvedId);
        }

        [Fact]
        public void TaskSchedulerFilter_ProjectWatch_ReadStateAdjustAndChanges()
        {
            var lGraph = NewTaskGraph();
            // The task is marked as read when it is created, so the filter below finds it in its
            // read list.
            var lTask = NewTask(lGraph, "Gelesen", c => c.ReadByUserChanged = true);
            int lInvolvedId = NewDueInvolved(lGraph);
            using (var lContext = Store.Context())
                XControllerSave.SaveUserTaskWatchItem(lGraph.Ids.Environment, lGraph.Ids.User.UserID, lGraph.Ids.ProjectID, TaskWatchType.Project, false, false, lContext, false, out _);
            using (var lContext = Store.Context())
            using (var lFilter = new TaskSchedulerFilter(lGraph.Ids.Environment, new List<int> { lGraph.Ids.ProjectID }))
            {
                // RefreshFilter is expected to write SearchValues rows. ClearSearchValues at the
                // end is expected to bring the count back to this value.
                int lSearchValuesBefore = lContext.SearchValues.Count();
                lFilter.RefreshFilter(lGraph.Ids.Environment, lGraph.Ids.User, lContext);
                Assert.True(lContext.SearchValues.Count() > lSearchValuesBefore);
                var lLoaded = lContext.TaskItems.Include("TaskItemInvolvedEntities").Single(t => t.TaskItemID == lTask.TaskItemID);

                // fällige Punkte im beobachteten Projekt, abschaltbar
                Assert.Contains(lInvolvedId, lFilter.InvolvedEntityIds);
                // The first toggle removes the due involved ids and the second one restores them.
                lFilter.ToggleShowAllDueProjects(lGraph.Ids.Environment);
                Assert.Empty(lFilter.InvolvedEntityIds);
                lFilter.ToggleShowAllDueProjects(lGraph.Ids.Environment);
                Assert.Contains(lInvolvedId, lFilter.InvolvedEntityIds);

                // gelesen (TaskItemUsers): ausgeblendet, bis es aus der Liste genommen wird
                Assert.True(lFilter.CheckIfItemIsMarkedAsRead(lLoaded));
                // An item marked as read fails the watch filter until RemoveIdFromMarkedAsReadList
                // takes it out; after that it passes.
                Assert.False(lFilter.CheckForWatchItemFilter(lGraph.Ids.Environment, lLoaded, false));
                lFilter.RemoveIdFromMarkedAsReadList(lTask.TaskItemID, TaskItemEntity.TaskItem);
                Assert.False(lFilter.CheckIfItemIsMarkedAsRead(lLoaded));
                Assert.True(lFilter.CheckForWatchItemFilter(lGraph.Ids.Environment, lLoaded, false));

                // Änderungen seit der letzten Aktualisierung (eigene Beobachtung)
                Assert.True(lFilter.CheckForChanges(lGraph.Ids.Environment, new List<int> { lGraph.Ids.ProjectID }, DateTime.Now.AddHours(-1), lContext, out _));
                Assert.False(lFilter.CheckForChanges(lGraph.Ids.Environment, new List<int> { lGraph.Ids.ProjectID }, DateTime.Now.AddMinutes(5), lContext, out _));

                // Projektbeobachtung entfernt
                Assert.True(lFilter.AdjustEntityFilter(lGraph.Ids.Environment, lGraph.Ids.ProjectID, TaskWatchType.Project, false, true, new List<TaskWatchItem>()));
                Assert.False(lFilter.CheckForWatchItemFilter(lGraph.Ids.Environment, lLoaded, false));

                lFilter.ClearSearchValues(lGraph.Ids.Environment, lContext);
                Assert.Equal(lSearchValuesBefore, lContext.SearchValues.Count());
            }
        }

        [Fact]
        public void SaveTaskItemComment_EditExistingCommentAndAttachDocument()
        {
            var lGraph = NewTaskGraph();
            var lTask = NewTask(lGraph, "Kommentiert", c => c.CommentTextChanged = "alt");
            string lFile = TempFile("anhang.txt", "Anhang");
            using (var lContext = Store.Context())
            {
                // NewTask stored exactly one comment ("alt"), and its id is needed for the edit.
                int lCommentId = lContext.TaskComments.Single(c => c.TaskItemID == lTask.TaskItemID).TaskItemCommentID;
                // ExistingCommentIdChanged points the text at that comment, so the save is
                // expected to edit it rather than add a second one.
                var lChanges = new UnsavedChanges_TaskItem { ExistingCommentIdChanged = lCommentId, CommentTextChanged = "neu" };
                lChanges.CommentDocumentsAdded.Add(TaskItemStaticMethods.ImportTaskItemDocumentFromFile(lFile, new List<DocumentBase>()));
                lChanges.ChangeTo_CommentDocuments = true;
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, lContext.TaskItems.Find(lTask.TaskItemID), lChanges, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lComment = lContext.TaskComments.Include("CommentDocuments").Single(c => c.TaskItemID == lTask.TaskItemID);
                Assert.Equal("neu", lComment.Comment);
                // The comment's document is expected to get code "001" and to carry the task's id.
                Assert.Equal("001", lComment.CommentDocuments.Single().Code);
                Assert.Equal(lTask.TaskItemID, lComment.CommentDocuments.Single().TaskItemID);
                var lLogs = lContext.TaskLogs.Where(l => l.TaskItemID == lTask.TaskItemID).ToList();
                // The text log records both the old and the new text.
                Assert.Contains(lLogs, l => l.TypeChange == LogType.TaskItemCommentText && l.ChangeFromEntity == "alt" && l.ChangeToEntity == "neu");
                Assert.Contains(lLogs, l => l.MethodName == LogMethod.Create && l.TypeChange == LogType.TaskItemDocument);
            }

            // nur der Text ändert sich, keine Dokumente: die Änderung wird trotzdem protokolliert
            using (var lContext = Store.Context())
            {
                // The second edit changes only the text, with no document lists or ChangeTo_ flags
                // set.
                var lChanges = new UnsavedChanges_TaskItem { ExistingCommentIdChanged = lContext.TaskComments.Single(c => c.TaskItemID == lTask.TaskItemID).TaskItemCommentID, CommentTextChanged = "neuer" };
                XControllerSave.SaveTaskItem(lGraph.Ids.Environment, lContext.TaskItems.Find(lTask.TaskItemID), lChanges, lContext, false, out Status_TaskItemSaving lStatus);
                Assert.Equal(Status_TaskItemSaving.NoErrors, lStatus);
            }
            // The log pairs the previous text "neu" with the new text "neuer".
            using (var lContext = Store.Context())
                Assert.Contains(lContext.TaskLogs.Where(l => l.TaskItemID == lTask.TaskItemID).ToList(), l => l.TypeChange == LogType.TaskItemCommentText && l.ChangeFromEntity == "neu" && l.ChangeToEntity == "neuer");
        }
    
        [Fact]
        public void FixDoubledBinaryImages_KeepsTheBinariesOfTaskImages()
        {
            var lGraph = NewTaskGraph();
            // ImagesAdded is replaced with a new list and no ChangeTo_Images flag is set; the
            // image is saved under the AllPropertiesChanged that NewTask sets.
            var lTask = NewTask(lGraph, "Mit Bild", c => c.ImagesAdded = new List<TaskItemImage> { new TaskItemImage { ImageNameCustomized = "Foto", BinaryImage = new BinaryImage { OriginalImage = new byte[] { 9 } } } });
            using (var lContext = Store.Context())
            {
                // The call is expected to return true with both flags false.
                Assert.True(XControllerFixes.FixDoubledBinaryImages(lContext, false, false));
                // BinaryImageID is nullable, and .Value throws if the image row has lost its
                // binary link.
                int lBinaryId = lContext.TaskImages.Single(i => i.TaskItemID == lTask.TaskItemID).BinaryImageID.Value;
                // The binary still holds the single byte 9 after the fix has run.
                Assert.Equal(new byte[] { 9 }, lContext.BinaryImages.Single(b => b.BinaryImageID == lBinaryId).OriginalImage);
            }
        }
    }
}
