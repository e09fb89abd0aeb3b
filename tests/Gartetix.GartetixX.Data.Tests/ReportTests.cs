/*
 * Tests report handling within a collection: creating a follow-up report, saving header fields,
 * carrying deferred items forward, building the protocol structure and resolving document number
 * macros. Fixtures come from Graph.NewReportItem or Graph.NewProject. The helpers insert rows
 * directly with SaveChanges in the caller's context, so setup does not go through the save methods
 * under test. Most tests arrange in one context, act in a second and check in a third, so results
 * are read from the database rather than from a change tracker. The first document number test
 * uses only unsaved objects and no context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Tools;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Protokolle: Folgeprotokoll anlegen, Kopfdaten, zurückgestellte Punkte, Protokollstruktur, Dokumentnummern
    public class ReportTests
    {
        #region Hilfen
        /// <summary>Legt Firma, Abteilung und Mitarbeiter im Projekt-Adressbuch an und gibt die EmployeeProjectDataID zurück.</summary>
        internal static int NewEmployee(Entities aContext, int aProjectId, string aShort)
        {
            // Each employee gets its own new company, named "F" plus the short name, and its own
            // new department, so calls share no rows.
            int lCompanyId = NewCompany(aContext, aProjectId, "F" + aShort, "Weg 1");
            var lDepartment = new Department { DepartmentShort = "A", DepartmentLong = "Abteilung" };
            aContext.Departments.Add(lDepartment);
            var lEmployee = new EmployeeProjectData { ProjectID = aProjectId, CompanyProjectDataID = lCompanyId, Department = lDepartment, EmployeeShort = aShort, EmployeeFirstName = aShort, EmployeeLastName = "Test" };
            aContext.EmployeeProjectData.Add(lEmployee);
            aContext.SaveChanges();
            return lEmployee.EmployeeProjectDataID;
        }

        internal static int NewCompany(Entities aContext, int aProjectId, string aShort, string aAddress)
        {
            // The address is stored because the meeting-company test expects it to be copied into
            // the meeting place.
            var lCompany = new CompanyProjectData { ProjectID = aProjectId, CompanyShort = aShort, CompanyLong = aShort, CompanyAddress = aAddress };
            aContext.CompanyProjectData.Add(lCompany);
            aContext.SaveChanges();
            return lCompany.CompanyProjectDataID;
        }

        internal static int NewItem(Entities aContext, Graph.Ids aIds, int aReportId, string aCode, ReportItemStatusType aType, int? aChapterId = null)
        {
            // Takes the first status of the requested type in the graph's collection. First throws
            // if the collection has no status of that type.
            var lStatus = aContext.ReportItemStatus.First(s => s.ReportCollectionID == aIds.ReportCollectionID && s.StatusType == aType);
            // Items are created as roots with ChangesWereMade set. When no chapter ID is given,
            // ChapterID is null and the item belongs to no chapter.
            var lItem = new ReportItem { ReportID = aReportId, ItemStatusID = lStatus.ItemStatusID, ReportItemCode = aCode, IsRoot = true, ChapterID = aChapterId, ChangesWereMade = true,
                                         LastModifiedByID = aIds.User.UserID, LastModifiedDate = DateTime.Now };
            aContext.ReportItems.Add(lItem);
            aContext.SaveChanges();
            return lItem.ReportItemID;
        }

        internal static int NewParticipant(Entities aContext, int aReportId, int aEmployeeProjectDataId, bool aIsDefault, int aSortingNumber)
        {
            // IsDefault is the flag the successor test varies. Only participants with true are
            // expected in the new report.
            var lParticipant = new ParticipantMailingItem { ReportID = aReportId, EmployeeProjectDataID = aEmployeeProjectDataId, IsDefault = aIsDefault, ReceivesMail = true, SortingNumber = aSortingNumber };
            aContext.ParticipantMailingItems.Add(lParticipant);
            aContext.SaveChanges();
            return lParticipant.ParticipantMailingItemID;
        }

        /// <summary>Zweites Protokoll der Reihe (Nachfolger von aIds.ReportID) mit Sitzungsdatum.</summary>
        internal static int NewFollowUpReport(Entities aContext, Graph.Ids aIds, DateTime aMeetingDate)
        {
            // The follow-up report uses code "2" and sequence 2, with the graph's report as both
            // root and predecessor. It is created last, which the deferred-item tests rely on when
            // they treat it as the newest report in the chain.
            var lReport = new Report { ReportCollectionID = aIds.ReportCollectionID, ReportCode = "2", Sequence = 2, MeetingDate = aMeetingDate, IsRoot = false,
                                       RootID = aIds.ReportID, PredecessorID = aIds.ReportID, LastModifiedByID = aIds.User.UserID, LastModifiedDate = DateTime.Now };
            aContext.Reports.Add(lReport);
            aContext.SaveChanges();
            return lReport.ReportID;
        }
        #endregion

        #region Folgeprotokoll
        [Fact]
        public void CreateSuccessor_CarriesOpenItemsAndDefaultParticipants()
        {
            var lIds = Graph.NewReportItem();
            int lDefault1, lDefault2, lDone;
            using (var lContext = Store.Context())
            {
                lDefault1 = NewEmployee(lContext, lIds.ProjectID, "AA");
                lDefault2 = NewEmployee(lContext, lIds.ProjectID, "BB");
                NewParticipant(lContext, lIds.ReportID, lDefault1, true, 1);
                NewParticipant(lContext, lIds.ReportID, lDefault2, true, 2);
                // A third participant is not a default one, so it must not be carried over.
                NewParticipant(lContext, lIds.ReportID, NewEmployee(lContext, lIds.ProjectID, "CC"), false, 3);
                // A completed item in the same report must not get a successor.
                lDone = NewItem(lContext, lIds, lIds.ReportID, "2", ReportItemStatusType.Completed);
            }

            Report lNewReport;
            using (var lContext = Store.Context())
            {
                // The successor is created from the collection ID alone. The checks below expect
                // it to follow the graph's report.
                Assert.True(Report.CreateSuccessorTransaction(lIds.Environment, lIds.ReportCollectionID, lContext, out lNewReport));
            }

            using (var lContext = Store.Context())
            {
                var lReport = lContext.Reports.Find(lNewReport.ReportID);
                Assert.Equal(lIds.ReportID, lReport.PredecessorID);
                Assert.Equal(lIds.ReportID, lReport.RootID);
                Assert.Equal("2", lReport.ReportCode);
                // Only the two default participants are carried over, in their original sort
                // order.
                Assert.Equal(new[] { lDefault1, lDefault2 }, lContext.ParticipantMailingItems.Where(p => p.ReportID == lReport.ReportID).OrderBy(p => p.SortingNumber).Select(p => p.EmployeeProjectDataID).ToArray());
                // Nur der offene Punkt kommt als Nachfolger herüber, der erledigte nicht
                var lItems = lContext.ReportItems.Where(ri => ri.ReportID == lReport.ReportID).ToList();
                var lSuccessor = Assert.Single(lItems);
                // The carried item points to the fixture item as both predecessor and root.
                Assert.Equal(lIds.ReportItemID, lSuccessor.PredecessorID);
                Assert.Equal(lIds.ReportItemID, lSuccessor.RootID);
                // No item anywhere has the completed item as its predecessor.
                Assert.False(lContext.ReportItems.Any(ri => ri.PredecessorID == lDone));

                // Kette der Protokolle in beide Richtungen
                lReport.LoadAllPredecessors(lContext);
                // LoadAllPredecessors fills the Predecessor navigation. LoadSuccessors on the
                // first report fills Successor, so the chain can be walked both ways.
                Assert.Equal(lIds.ReportID, lReport.Predecessor.ReportID);
                var lFirst = lContext.Reports.Find(lIds.ReportID);
                lFirst.LoadSuccessors(lContext);
                Assert.Equal(lReport.ReportID, lFirst.Successor.ReportID);
            }
        }

        [Fact]
        public void CreateSuccessor_PermanentTemplateItemIsCopiedFresh()
        {
            var lIds = Graph.NewReportItem();
            int lTemplate;
            using (var lContext = Store.Context())
            {
                lTemplate = NewItem(lContext, lIds, lIds.ReportID, "2", ReportItemStatusType.PermanentTemplate);
            }

            Report lNewReport;
            using (var lContext = Store.Context())
            {
                Assert.True(Report.CreateSuccessorTransaction(lIds.Environment, lIds.ReportCollectionID, lContext, out lNewReport));
            }

            using (var lContext = Store.Context())
            {
                var lItems = lContext.ReportItems.Where(ri => ri.ReportID == lNewReport.ReportID).ToList();
                // The new report holds two items: the carried fixture item and a fresh copy of the
                // permanent template.
                Assert.Equal(2, lItems.Count);
                // Vorlage: neue Wurzel ohne Vorgänger, Code frei im neuen Protokoll
                var lCopy = Assert.Single(lItems, ri => ri.PredecessorID == null);
                Assert.True(lCopy.IsRoot);
                // The carried item is found by its predecessor, and its code is compared with the
                // copy's code.
                Assert.NotEqual(lContext.ReportItems.Single(ri => ri.PredecessorID == lIds.ReportItemID).ReportItemCode, lCopy.ReportItemCode);
            }
        }

        [Fact]
        public void CreateSuccessor_UnknownCollection_FailsAndWritesNothing()
        {
            var lIds = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                int lReports = lContext.Reports.Count();
                // int.MaxValue is used as a collection ID that no row has. The report count in the
                // same context shows that nothing was saved.
                Assert.False(Report.CreateSuccessorTransaction(lIds.Environment, int.MaxValue, lContext, out Report lNewReport));
                Assert.Equal(lReports, lContext.Reports.Count());
            }
        }

        [Fact]
        public void ReportItemCreateSuccessor_ItemAlreadyInTargetReport_IsNotCopiedAgain()
        {
            var lIds = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                // The target report is the item's own report. CreateSuccessor still returns true,
                // but with a null successor and ItemNotLoaded_AlreadyExistent, and the report
                // keeps its single item.
                Assert.True(ReportItem.CreateSuccessor(lIds.Environment, lIds.ReportItemID, lIds.ReportID, lContext, true, out ReportItem lSuccessor, out Status_ReportItemLoading lStatus));
                Assert.Null(lSuccessor);
                Assert.Equal(Status_ReportItemLoading.ItemNotLoaded_AlreadyExistent, lStatus);
                Assert.Equal(1, lContext.ReportItems.Count(ri => ri.ReportID == lIds.ReportID));
            }
        }
        #endregion

        #region Kopfdaten
        [Fact]
        public void ReportHeaderFields_AreSaved()
        {
            var lIds = Graph.NewReportItem();
            int lAuthor, lCompany, lNextCompany;
            using (var lContext = Store.Context())
            {
                lAuthor = NewEmployee(lContext, lIds.ProjectID, "AU");
                lCompany = NewCompany(lContext, lIds.ProjectID, "BH", "Hauptstraße 1");
                lNextCompany = NewCompany(lContext, lIds.ProjectID, "AR", "Nebenweg 2");
            }

            using (var lContext = Store.Context())
            {
                // The author sign is stored as given, and the status is Successfull.
                Assert.True(XControllerSave.SaveReportAuthorSign(lIds.Environment, lIds.ReportID, "AB", lContext, out Status_ReportSaving lStatus));
                Assert.Equal(Status_ReportSaving.Successfull, lStatus);
                // With ReportEmployeeProjectDataType.Author, the employee ID is written to
                // AuthorID.
                Assert.True(XControllerSave.SetReportEmployeeProjectData(lIds.Environment, lIds.ReportID, lContext, lAuthor, ReportEmployeeProjectDataType.Author, out lStatus));
                // The meeting company goes to CompanyID and the next meeting company to
                // FollowUpMeetingCompanyID.
                Assert.True(XControllerSave.SetMeetingCompany(lIds.Environment, lIds.ReportID, lContext, lCompany, out lStatus));
                Assert.True(XControllerSave.SetNextMeetingCompany(lIds.Environment, lIds.ReportID, lContext, lNextCompany, out lStatus));
                // By argument order, "Baubüro" becomes MeetingPlace and "Rohbau" becomes
                // ReportSubject.
                Assert.True(XControllerSave.SaveReportMeetingAndSubjectPlace(lIds.Environment, lIds.ReportID, "Baubüro", "Rohbau", lContext, out lStatus));
            }

            using (var lContext = Store.Context())
            {
                var lReport = lContext.Reports.Find(lIds.ReportID);
                Assert.Equal("AB", lReport.AuthorSign);
                Assert.Equal(lAuthor, lReport.AuthorID);
                Assert.Equal(lCompany, lReport.CompanyID);
                Assert.Equal(lNextCompany, lReport.FollowUpMeetingCompanyID);
                Assert.Equal("Baubüro", lReport.MeetingPlace);
                Assert.Equal("Rohbau", lReport.ReportSubject);
            }
        }

        [Fact]
        public void SetMeetingCompany_EmptyMeetingPlace_TakesTheCompanyAddress()
        {
            var lIds = Graph.NewReportItem();
            int lCompany;
            using (var lContext = Store.Context())
            {
                lCompany = NewCompany(lContext, lIds.ProjectID, "BH", "Hauptstraße 1");
            }

            using (var lContext = Store.Context())
            {
                // The report has no meeting place yet, so setting the company copies the company
                // address into MeetingPlace.
                Assert.True(XControllerSave.SetMeetingCompany(lIds.Environment, lIds.ReportID, lContext, lCompany, out Status_ReportSaving lStatus));
            }

            using (var lContext = Store.Context())
            {
                Assert.Equal("Hauptstraße 1", lContext.Reports.Find(lIds.ReportID).MeetingPlace);
                // Firma wieder entfernt: der Ort folgte der Firmenadresse und wird geleert
                Assert.True(XControllerSave.SetMeetingCompany(lIds.Environment, lIds.ReportID, lContext, null, out Status_ReportSaving lStatus), lStatus.ToString());
            }
            // The second call in the previous context passed null as the company. Because the
            // place still equaled the address, MeetingPlace is cleared to null, which this fresh
            // context confirms.
            using (var lContext = Store.Context())
                Assert.Null(lContext.Reports.Find(lIds.ReportID).MeetingPlace);
        }

        [Fact]
        public void ReportHeaderFields_UnknownReport_GiveReportNotFound()
        {
            // The project has no report, so int.MaxValue matches nothing. Each setter returns
            // false with Error_ReportNotFound_ToPhenix.
            var lIds = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                Status_ReportSaving lStatus;
                Assert.False(XControllerSave.SaveReportAuthorSign(lIds.Environment, int.MaxValue, "AB", lContext, out lStatus));
                Assert.Equal(Status_ReportSaving.Error_ReportNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SetMeetingCompany(lIds.Environment, int.MaxValue, lContext, null, out lStatus));
                Assert.Equal(Status_ReportSaving.Error_ReportNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SetNextMeetingCompany(lIds.Environment, int.MaxValue, lContext, null, out lStatus));
                Assert.Equal(Status_ReportSaving.Error_ReportNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SetReportEmployeeProjectData(lIds.Environment, int.MaxValue, lContext, null, ReportEmployeeProjectDataType.Author, out lStatus));
                Assert.Equal(Status_ReportSaving.Error_ReportNotFound_ToPhenix, lStatus);
                // The refresh returns false and sets the out report to null. Its status is not
                // checked.
                Assert.False(XControllerSave.RefreshReportFromContext(lIds.Environment, int.MaxValue, false, lContext, out Report lReport, out lStatus));
                Assert.Null(lReport);
            }
        }
        #endregion

        #region Zurückgestellte Punkte
        [Fact]
        public void DeferredItem_IsCarriedIntoTheNewestReport()
        {
            var lIds = Graph.NewReportItem();
            int lNewest;
            using (var lContext = Store.Context())
            {
                var lItem = lContext.ReportItems.Find(lIds.ReportItemID);
                // The fixture item is moved to the collection's Deferred status and made due
                // today.
                lItem.ItemStatusID = lContext.ReportItemStatus.First(s => s.ReportCollectionID == lIds.ReportCollectionID && s.StatusType == ReportItemStatusType.Deferred).ItemStatusID;
                lItem.DeferredUntil = DateTime.Today;
                // The collection gets a root text block template. The carried item's content text
                // is expected to come from it.
                lContext.ReportCollections.Find(lIds.ReportCollectionID).ReportItemTextblockForRoot = new TextBlockTemplate { ProjectID = lIds.ProjectID, TextBlockTemplateName = "Wurzel", ContentText = "Vorlage" };
                lContext.SaveChanges();
                // The follow-up report is created after the item change, so it is the newest
                // report in the chain.
                lNewest = NewFollowUpReport(lContext, lIds, DateTime.Today);
            }

            using (var lContext = Store.Context())
            {
                var lReport = lContext.Reports.Find(lNewest);
                Assert.True(XControllerDataLoad.CheckForDeferredOrResubmissionItemsInReportChain(lIds.Environment, lContext, lReport));
                // Handling the newest report adds one item whose predecessor is the deferred item.
                Assert.True(XControllerSave.HandleDeferredAndResubmissionReportItems(lIds.Environment, lNewest, lContext, out List<ReportItem> lAdded, out Status_ReportItemSaving lStatus));
                var lNew = Assert.Single(lAdded);
                Assert.Equal(lIds.ReportItemID, lNew.PredecessorID);
            }

            using (var lContext = Store.Context())
            {
                var lNew = lContext.ReportItems.Single(ri => ri.ReportID == lNewest);
                Assert.Equal(lIds.ReportItemID, lNew.RootID);
                Assert.Equal("Vorlage", lNew.ReportItemContentText);    // Textbaustein der Sammlung für Wurzelpunkte
                // The new item is Open, and the deferred item is flagged Reactivated. The check
                // then returns false, so the same item is not offered again.
                Assert.Equal(ReportItemStatusType.Open, lContext.ReportItemStatus.Find(lNew.ItemStatusID).StatusType);
                Assert.True(lContext.ReportItems.Find(lIds.ReportItemID).Reactivated);
                Assert.False(XControllerDataLoad.CheckForDeferredOrResubmissionItemsInReportChain(lIds.Environment, lContext, lContext.Reports.Find(lNewest)));
            }
        }

        [Fact]
        public void DeferredItem_NotYetDueOrReportNotLast_IsNotCarried()
        {
            var lIds = Graph.NewReportItem();
            int lNewest;
            using (var lContext = Store.Context())
            {
                var lItem = lContext.ReportItems.Find(lIds.ReportItemID);
                lItem.ItemStatusID = lContext.ReportItemStatus.First(s => s.ReportCollectionID == lIds.ReportCollectionID && s.StatusType == ReportItemStatusType.Deferred).ItemStatusID;
                // The item is due only in 14 days, after the follow-up's meeting date of today.
                lItem.DeferredUntil = DateTime.Today.AddDays(14);
                lContext.SaveChanges();
                lNewest = NewFollowUpReport(lContext, lIds, DateTime.Today);
            }

            using (var lContext = Store.Context())
            {
                Assert.False(XControllerDataLoad.CheckForDeferredOrResubmissionItemsInReportChain(lIds.Environment, lContext, lContext.Reports.Find(lNewest)));
                // A true result with an empty list means the call succeeded but nothing was due.
                Assert.True(XControllerSave.HandleDeferredAndResubmissionReportItems(lIds.Environment, lNewest, lContext, out List<ReportItem> lAdded, out Status_ReportItemSaving lStatus));
                Assert.Empty(lAdded);
                // R1 hat einen Nachfolger: dort wird nichts geladen
                Assert.True(XControllerSave.HandleDeferredAndResubmissionReportItems(lIds.Environment, lIds.ReportID, lContext, out lAdded, out lStatus));
                // Handling the first report, which already has a successor, adds nothing either,
                // and the newest report stays empty.
                Assert.Empty(lAdded);
                Assert.Equal(0, lContext.ReportItems.Count(ri => ri.ReportID == lNewest));
            }
        }
        #endregion

        #region Protokollstruktur
        [Fact]
        public void ProtocolStructure_ListsChaptersAndItemsInSortOrder()
        {
            var lIds = Graph.NewReportItem();
            int lChapterA, lChapterB, lItemInB, lItemInA;
            using (var lContext = Store.Context())
            {
                // Chapters A and B have sort numbers 1 and 2. The item in B is created first, so
                // the expected order is not creation order.
                var lA = new Chapter { ChapterShort = "A", ChapterLong = "Rohbau", SortingNumber = 1, ReportCollectionID = lIds.ReportCollectionID };
                var lB = new Chapter { ChapterShort = "B", ChapterLong = "Ausbau", SortingNumber = 2, ReportCollectionID = lIds.ReportCollectionID };
                lContext.Chapters.Add(lA);
                lContext.Chapters.Add(lB);
                lContext.SaveChanges();
                lChapterA = lA.ChapterID;
                lChapterB = lB.ChapterID;
                lItemInB = NewItem(lContext, lIds, lIds.ReportID, "2", ReportItemStatusType.Open, lChapterB);
                lItemInA = NewItem(lContext, lIds, lIds.ReportID, "3", ReportItemStatusType.Open, lChapterA);
                // eine andere ID, die die eigene als Teil enthält, schließt den Punkt nicht vom Druck aus
                lContext.ReportItems.Find(lItemInA).HistoricItemIdsToNotBePrintedAsString = lItemInA + "0";
                // The exclusion string is the item's own ID with a 0 appended, so it names a
                // different ID. The expected body below still contains the item.
                lContext.SaveChanges();
            }

            using (var lContext = Store.Context())
            {
                var lStructure = new ProtocollStructure(lIds.Environment, lIds.ReportID, lContext, false);
                Assert.Equal(lIds.ReportCollectionID, lStructure.ReportCollectionId);
                Assert.Equal(lIds.ProjectID, lStructure.ProjectId);
                // The full structure starts with a Header element and ends with a Footer element.
                // The body is checked separately through MainBodyStructure.
                Assert.Equal(StructureElementType.Header, lStructure.Structure.First().Type);
                Assert.Equal(StructureElementType.Footer, lStructure.Structure.Last().Type);
                // Punkte ohne Kapitel zuerst, dann die Kapitel nach Sortiernummer mit ihren Punkten
                var lBody = lStructure.MainBodyStructure.Select(s => s.Type + ":" + s.ElementId).ToArray();
                // Each element is written as "Type:ElementId". The item without a chapter comes
                // first, then chapter A with its item, then chapter B with its item.
                Assert.Equal(new[] { "ReportItem:" + lIds.ReportItemID, "Chapter:" + lChapterA, "ReportItem:" + lItemInA, "Chapter:" + lChapterB, "ReportItem:" + lItemInB }, lBody);
            }
        }

        [Fact]
        public void ProtocolStructure_FilterByInvolved_HidesItemsOfOthers()
        {
            var lIds = Graph.NewReportItem();
            int lOther, lInvolvedId;
            using (var lContext = Store.Context())
            {
                lOther = NewItem(lContext, lIds, lIds.ReportID, "2", ReportItemStatusType.Open);
                // The involved row is inserted directly for the fixture item only and marked
                // responsible.
                var lInvolved = new InvolvedEntity { ReportItemID = lIds.ReportItemID, ReportID = lIds.ReportID, EmployeeProjectDataID = NewEmployee(lContext, lIds.ProjectID, "IN"), EntityIsResponsible = true };
                lContext.InvolvedEntities.Add(lInvolved);
                lContext.SaveChanges();
                lInvolvedId = lInvolved.InvolvedEntityID;
            }

            using (var lContext = Store.Context())
            {
                var lStructure = new ProtocollStructure(lIds.Environment, lIds.ReportID, lContext, false);
                // Die Ansicht lädt die Punkte nach und hängt sie in die Struktur
                var lItems = XControllerDataLoad.LoadReportItemsForProtocoll_Basic(lIds.Environment, lIds.ReportID, ItemSortingForReport.ByChapter, true, false, true, false, false, lContext);
                Assert.Equal(new[] { lIds.ReportItemID, lOther }, lItems.Select(ri => ri.ReportItemID).ToArray());
                // Each loaded item is put into the structure before filtering. Filtering by the
                // involved row's ID then leaves only the fixture item visible.
                lItems.ForEach(lStructure.UpdateReportItem);
                lStructure.FilterByInvolvedEntityIds(new List<int> { lInvolvedId });
                Assert.True(lStructure.ReportItemStructure.Single(s => s.ElementId == lIds.ReportItemID).Visible);
                Assert.False(lStructure.ReportItemStructure.Single(s => s.ElementId == lOther).Visible);
            }
        }

        [Fact]
        public void LoadReportForProtocollView_LoadsCollectionSettingAndProject()
        {
            var lIds = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                // The view load brings in the collection's setting and reaches the project through
                // the folder.
                var lReport = XControllerDataLoad.LoadReportForProtocollView(lIds.Environment, lIds.ReportID, lContext);
                Assert.NotNull(lReport);
                Assert.NotNull(lReport.ReportCollection.ReportCollectionSetting);
                Assert.Equal(lIds.ProjectID, lReport.ReportCollection.Folder.Project.ProjectID);
                // Assert.Throws checks the exact type, so an unknown report ID must raise a plain
                // Exception.
                Assert.Throws<Exception>(() => XControllerDataLoad.LoadReportForProtocollView(lIds.Environment, int.MaxValue, lContext));

                // The single-item load includes the Report and ItemStatus navigations.
                var lItem = XControllerDataLoad.LoadReportItemForProtocoll_Basic(lIds.Environment, lIds.ReportItemID, true, false, true, false, lContext);
                Assert.Equal(lIds.ReportID, lItem.Report.ReportID);
                Assert.NotNull(lItem.ItemStatus);
            }
        }
        #endregion

        #region Dokumentnummer
        [Fact]
        public void DocumentNumber_MacrosAreReplaced()
        {
            var lProject = new Project { ProjectShort = "P1", ProjectLong = "Neubau" };
            var lCollection = new ReportCollection { CollectionShort = "BP", CollectionLong = "Baubesprechung", Folder = new Folder { Project = lProject } };
            // The three macros are replaced by the project short name, the collection short name
            // and the report code, joined by the literal dashes.
            var lReport = new Report { ReportCode = "03", ReportCollection = lCollection, DocumentNumber = "<<ProjectShort>>-<<CollectionShort>>-<<ReportCode>>" };
            Assert.Equal("P1-BP-03", lReport.DocumentNumberInPlainText());
            // This macro gives the project long name in capitals, and the no-padding code turns
            // "03" into "3".
            lReport.DocumentNumber = "<<PROJECTLONGC>>/<<ReportCodeNoPadding>>";
            Assert.Equal("NEUBAU/3", lReport.DocumentNumberInPlainText());
            // Dateiname: unzulässige Zeichen ersetzt, ohne Nummer "print"
            Assert.Equal("NEUBAU_3", lReport.FileNameFromDocumentNumber());
            lReport.DocumentNumber = null;
            Assert.Equal("print", lReport.FileNameFromDocumentNumber());
        }

        [Fact]
        public void DocumentNumberMacroList_FromDatabase_HasPredecessorCode()
        {
            var lIds = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                int lSecond = NewFollowUpReport(lContext, lIds, DateTime.Today);
                var lReport = lContext.Reports.Find(lSecond);
                // The macro list is built from the database for the follow-up report, as pairs
                // with the macro in Item1 and its value in Item2.
                var lMacros = lReport.CreateDocumentNumberMacroList(lIds.ProjectID, null, lIds.ReportCollectionID, 0, lContext);
                // The predecessor code is the first report's code, which the test expects to be
                // "1".
                Assert.Contains(lMacros, m => m.Item1 == "<<PredecessorReportCode>>" && m.Item2 == "1");
                Assert.Contains(lMacros, m => m.Item1 == "<<CollectionShort>>" && m.Item2 == "BS");
                Assert.Contains(lMacros, m => m.Item1 == "<<ReportCode>>" && m.Item2 == "2");
                // ExchangeMacroForText fills a template from the list, giving the project short
                // name followed by "-2".
                Assert.Equal(lContext.Projects.Find(lIds.ProjectID).ProjectShort + "-2", StringTools.ExchangeMacroForText(lMacros, "<<ProjectShort>>-<<ReportCode>>"));
                // Makro-Entitäten eines Folgeprotokolls: der Vorgänger, mit und ohne Nachverfolgung
                Assert.Equal(lIds.ReportID, lReport.GetMacroEntities(lContext, true).Item2.ReportID);
                Assert.Equal(lIds.ReportID, lReport.GetMacroEntities(lContext, false).Item2.ReportID);
            }
        }
        #endregion
    }
}
