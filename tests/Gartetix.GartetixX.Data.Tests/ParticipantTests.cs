/*
 * Tests a report's participant list, its invitations and the documents stored in its archive,
 * using a graph from Graph plus employees and participants made by the ReportTests helpers. Most
 * tests write their setup in one context, call XControllerSave in a second, and read the result in
 * a third, so the asserts see what reached the store. The save methods answer with a bool and a
 * status. Unknown IDs are expected to give false with a not-found status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Teilnehmer (Verteiler), Einladungen (Agenda) und im Archiv gespeicherte Dokumente eines Protokolls
    public class ParticipantTests
    {
        #region Teilnehmer
        [Fact]
        public void AddAllInvolvedFromReport_AddsEachPersonOnceAndSortingRenumbers()
        {
            var lIds = Graph.NewReportItem();
            int lAnna, lBernd;
            using (var lContext = Store.Context())
            {
                // Bernd is created before Anna, so creation order would put him first; only the
                // alphabetical sort puts AN before BE.
                lBernd = ReportTests.NewEmployee(lContext, lIds.ProjectID, "BE");
                lAnna = ReportTests.NewEmployee(lContext, lIds.ProjectID, "AN");
                int lSecondItem = ReportTests.NewItem(lContext, lIds, lIds.ReportID, "2", ReportItemStatusType.Open);
                // Bernd an beiden Punkten beteiligt, Anna an einem
                foreach (var lPair in new[] { Tuple.Create(lIds.ReportItemID, lBernd), Tuple.Create(lSecondItem, lBernd), Tuple.Create(lSecondItem, lAnna) })
                {
                    // Each InvolvedEntity row ties an employee to an item and its report; the
                    // three rows name only two people.
                    lContext.InvolvedEntities.Add(new InvolvedEntity { ReportItemID = lPair.Item1, ReportID = lIds.ReportID, EmployeeProjectDataID = lPair.Item2 });
                }
                lContext.SaveChanges();
            }

            using (var lContext = Store.Context())
            {
                // Bernd, involved in two items, must appear only once, so the call yields two
                // participants.
                Assert.True(XControllerSave.AddAllInvolvedFromReportToParticipants(lIds.Environment, lIds.ReportID, lContext, out Status_ParticipantSaving lStatus));
                Assert.Equal(Status_ParticipantSaving.Successfull, lStatus);
                // zweiter Aufruf legt niemanden doppelt an
                Assert.True(XControllerSave.AddAllInvolvedFromReportToParticipants(lIds.Environment, lIds.ReportID, lContext, out lStatus));
                // AlphabeticalAsc renumbers from 0: Anna gets 0 and Bernd 1, as checked below.
                Assert.True(XControllerSave.SetParticipantSortingBySortingType(lIds.Environment, lIds.ReportID, ParticipantSortingType.AlphabeticalAsc, lContext, out lStatus));
            }

            using (var lContext = Store.Context())
            {
                var lParticipants = XControllerDataLoad.LoadParticipantsForReport_AllLayers(lIds.Environment, lContext, lIds.ReportID, lIds.ProjectID);
                Assert.Equal(new[] { lAnna, lBernd }, lParticipants.Select(p => p.EmployeeProjectDataID).ToArray());
                Assert.Equal(new[] { 0, 1 }, lParticipants.Select(p => p.SortingNumber).ToArray());
                Assert.Equal("AN", lParticipants[0].ParticipantShortName);
            }
        }

        [Fact]
        public void ParticipantFlags_MoveAndDelete_AreSaved()
        {
            var lIds = Graph.NewReportItem();
            int lFirst, lSecond, lThird;
            using (var lContext = Store.Context())
            {
                // Sorting numbers 10, 20 and 30 give the starting order first, second, third.
                lFirst = ReportTests.NewParticipant(lContext, lIds.ReportID, ReportTests.NewEmployee(lContext, lIds.ProjectID, "E1"), false, 10);
                lSecond = ReportTests.NewParticipant(lContext, lIds.ReportID, ReportTests.NewEmployee(lContext, lIds.ProjectID, "E2"), false, 20);
                lThird = ReportTests.NewParticipant(lContext, lIds.ReportID, ReportTests.NewEmployee(lContext, lIds.ProjectID, "E3"), false, 30);
            }

            using (var lContext = Store.Context())
            {
                Status_ParticipantSaving lStatus;
                // The generic bool setter writes the column that ParticipantCheckValueType picks,
                // Excused here.
                Assert.True(XControllerSave.SaveParticipantMailingItemBoolValue(lIds.Environment, lFirst, true, ParticipantCheckValueType.Excused, lContext, out lStatus));
                // The recurring appointment flag is expected to show up as IsDefault on the row.
                Assert.True(XControllerSave.SaveParticipantRecurringAppointment(lIds.Environment, lFirst, true, lContext, out lStatus));
                Assert.True(XControllerSave.SaveParticipantMailingPresentTime(lIds.Environment, lSecond, DateTime.Today.AddHours(9), DateTime.Today.AddHours(10), lContext, out lStatus));
                // der dritte Teilnehmer rückt vor den ersten
                Assert.True(XControllerSave.MoveParticipantSortingNumbers(lIds.Environment, lThird, lFirst, lIds.ReportID, lContext, out lStatus));
                // Deleting the second participant after the move leaves third and first, so the
                // loaded list must be exactly these two in that order.
                Assert.True(XControllerSave.SetParticipantIsDeleted(lIds.Environment, lSecond, lContext, out lStatus));
                Assert.Equal(Status_ParticipantSaving.Successfull, lStatus);
            }

            using (var lContext = Store.Context())
            {
                var lFirstRow = lContext.ParticipantMailingItems.Find(lFirst);
                Assert.True(lFirstRow.Excused);
                Assert.True(lFirstRow.IsDefault);
                // The soft-deleted second participant is not in the list; the last argument false
                // is passed as given.
                var lParticipants = XControllerDataLoad.LoadParticipantsForReport_AllLayers(lIds.Environment, lContext, lIds.ReportID, lIds.ProjectID, false);
                Assert.Equal(new[] { lThird, lFirst }, lParticipants.Select(p => p.ParticipantMailingItemID).ToArray());
                // The deleted second row keeps its saved times, but it can only be read once the
                // filters are off.
                lContext.DisableAllFilters();
                Assert.Equal(DateTime.Today.AddHours(9), lContext.ParticipantMailingItems.Single(p => p.ParticipantMailingItemID == lSecond).PresentFrom);
            }
        }

        [Fact]
        public void SaveParticipantMailingItem_NewAndChangedRows_AreSaved()
        {
            var lIds = Graph.NewReportItem();
            int lEmployee, lSubstitute, lExisting, lExistingEmployee;
            using (var lContext = Store.Context())
            {
                lEmployee = ReportTests.NewEmployee(lContext, lIds.ProjectID, "NE");
                lSubstitute = ReportTests.NewEmployee(lContext, lIds.ProjectID, "SU");
                lExistingEmployee = ReportTests.NewEmployee(lContext, lIds.ProjectID, "EX");
                lExisting = ReportTests.NewParticipant(lContext, lIds.ReportID, lExistingEmployee, false, 1);
            }

            using (var lContext = Store.Context())
            {
                // The first row has ID 0 and no ReportID, so it is new and must get the report
                // from the argument. The second row carries the existing ID and adds a substitute.
                var lList = new List<ParticipantMailingItem>
                {
                    new ParticipantMailingItem { EmployeeProjectDataID = lEmployee, Present = true, SortingNumber = 2 },
                    new ParticipantMailingItem { ParticipantMailingItemID = lExisting, ReportID = lIds.ReportID, EmployeeProjectDataID = lExistingEmployee, SubstituteEmployeeProjectDataID = lSubstitute, SortingNumber = 1 }
                };
                Assert.True(XControllerSave.SaveParticipantMailingItem(lIds.Environment, lIds.ReportID, lList, lContext, out Status_ParticipantSaving lStatus));
                Assert.Equal(Status_ParticipantSaving.Successfull, lStatus);
            }

            using (var lContext = Store.Context())
            {
                // The new row is found by report and employee, so the save must have set its
                // ReportID.
                var lNew = lContext.ParticipantMailingItems.Single(p => p.ReportID == lIds.ReportID && p.EmployeeProjectDataID == lEmployee);
                Assert.True(lNew.Present);
                Assert.Equal(lSubstitute, lContext.ParticipantMailingItems.Find(lExisting).SubstituteEmployeeProjectDataID);
            }
        }

        [Fact]
        public void ParticipantCalls_UnknownParticipant_GiveParticipantNotFound()
        {
            // A project without a report is enough, since int.MaxValue matches no participant.
            var lIds = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                Status_ParticipantSaving lStatus;
                Assert.False(XControllerSave.SaveParticipantMailingItemBoolValue(lIds.Environment, int.MaxValue, true, ParticipantCheckValueType.Present, lContext, out lStatus));
                Assert.Equal(Status_ParticipantSaving.Error_ParticipantNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SetParticipantIsDeleted(lIds.Environment, int.MaxValue, lContext, out lStatus));
                Assert.Equal(Status_ParticipantSaving.Error_ParticipantNotFound_ToPhenix, lStatus);
                // Target and report are 0 too, yet the status names the missing participant.
                Assert.False(XControllerSave.MoveParticipantSortingNumbers(lIds.Environment, int.MaxValue, 0, 0, lContext, out lStatus));
                Assert.Equal(Status_ParticipantSaving.Error_ParticipantNotFound_ToPhenix, lStatus);
            }
        }
        #endregion

        #region Einladungen
        [Fact]
        public void Agenda_AddAndRemoveEmployee()
        {
            var lIds = Graph.NewReportItem();
            int lEmployee;
            using (var lContext = Store.Context())
            {
                lEmployee = ReportTests.NewEmployee(lContext, lIds.ProjectID, "AG");
            }

            using (var lContext = Store.Context())
            {
                // The agenda type passed here is checked below on the agenda, together with the
                // collection it is created under.
                Assert.True(XControllerSave.SaveNewEmployeProjectDataAgenda(lIds.Environment, lEmployee, 1, DateTime.Today.AddHours(9), DateTime.Today.AddHours(10), "x", lIds.ReportID, AgendaType.Default, lContext, out Status_ParticipantSaving lStatus));
                Assert.Equal(Status_ParticipantSaving.Successfull, lStatus);
            }

            int lAgendaProjectDataId;
            using (var lContext = Store.Context())
            {
                // Single requires the call to have created exactly one agenda for the report.
                var lAgenda = lContext.Agendas.Single(a => a.ReportID == lIds.ReportID);
                Assert.Equal(lIds.ReportCollectionID, lAgenda.ReportCollectionID);
                Assert.Equal(AgendaType.Default, lAgenda.InvitationType);
                var lRow = lContext.AgendaProjectDatas.Single(a => a.AgendaID == lAgenda.AgendaID);
                Assert.Equal(lEmployee, lRow.EmployeeProjectDataID);
                Assert.Equal("x", lRow.Comment);
                Assert.Equal(DateTime.Today.AddHours(9), lRow.AgendaProjectDataDateTimeFrom);
                lAgendaProjectDataId = lRow.AgendaProjectDataID;

                // The refresh reloads the row with its EmployeeProjectData filled.
                Assert.True(XControllerSave.RefreshAgendaProjectDataFromContext(lIds.Environment, lAgendaProjectDataId, lContext, out AgendaProjectData lRefreshed, out Status_ParticipantSaving lStatus));
                Assert.Equal(lEmployee, lRefreshed.EmployeeProjectData.EmployeeProjectDataID);
                Assert.True(XControllerSave.RemoveEmployeProjectDataAgendaFromReport(lIds.Environment, lAgendaProjectDataId, lContext, out lStatus));
            }

            using (var lContext = Store.Context())
            {
                // After removal the row is no longer found, and removing the same ID again fails.
                Assert.False(lContext.AgendaProjectDatas.Any(a => a.AgendaProjectDataID == lAgendaProjectDataId));
                Assert.False(XControllerSave.RemoveEmployeProjectDataAgendaFromReport(lIds.Environment, lAgendaProjectDataId, lContext, out Status_ParticipantSaving lStatus));
            }
        }
        #endregion

        #region Dokumentarchiv
        [Fact]
        public void SaveStoredDocuments_StoresTheFileWithSizeExtensionAndName()
        {
            var lIds = Graph.NewReportItem();
            // A unique name in the temp folder keeps repeated runs from meeting an older file.
            string lFile = Path.Combine(Path.GetTempPath(), Graph.Unique("protokoll") + ".pdf");
            // The stored document must hold exactly these nine bytes.
            byte[] lBytes = { 0x25, 0x50, 0x44, 0x46, 0x2D, 0x31, 0x2E, 0x34, 0x0A };
            File.WriteAllBytes(lFile, lBytes);
            using (var lContext = Store.Context())
            {
                // The collection's document path is the temp folder, which FillDocumentPathAndName
                // below builds its path from.
                lContext.ReportCollections.Find(lIds.ReportCollectionID).CollectionDocumentPath = Path.GetTempPath();
                lContext.SaveChanges();
            }
            try
            {
                using (var lContext = Store.Context())
                {
                    // Only the report, target file and description are given; size, extension and
                    // name must come from the file itself.
                    var lChange = new UnsavedChanges_StoredDocument(lIds.ReportID, null, null) { TargetFilePath = lFile, StoredDocumentDescription = "Protokoll 1" };
                    Assert.True(XControllerSave.SaveStoredDocuments(lIds.Environment, new List<UnsavedChanges_StoredDocument> { lChange }, lContext, out Status_ReportSaving lStatus));
                    Assert.Equal(Status_ReportSaving.Successfull, lStatus);
                }

                using (var lContext = Store.Context())
                {
                    var lDocument = lContext.StoredDocuments.Single(d => d.ReportID == lIds.ReportID);
                    // The size is the byte count, 9 here. The extension keeps its dot, and the
                    // original name keeps the unique file name.
                    Assert.Equal(lBytes.Length, lDocument.StoredDocumentFileSize);
                    Assert.Equal(".pdf", lDocument.StoredDocumentOriginalFileExtension);
                    Assert.Equal(Path.GetFileName(lFile), lDocument.StoredDocumentOriginalFileName);
                    Assert.Equal("Protokoll 1", lDocument.GetDescription);
                    Assert.Equal(lBytes, lContext.BinaryDocuments.Find(lDocument.StoredDocumentBinaryID).OriginalDocument);

                    // Pfad und Name für das Speichern aus dem Archiv: Dokumentpfad der Sammlung + Dateiname aus der Dokumentnummer
                    lDocument.FillDocumentPathAndName(lContext);
                    // The path is the collection folder plus "print", and the stored ".pdf"
                    // extension is added to the file name.
                    Assert.Equal(Path.Combine(Path.GetTempPath(), "print"), lDocument.GetDocumentPathAndFileName);
                    Assert.Equal("print.pdf", lDocument.GetDocumentFileNameAndExtension);
                }
            }
            finally
            {
                // The finally block deletes the temp file whether the assertions pass or throw.
                File.Delete(lFile);
            }
        }

        [Fact]
        public void SaveStoredDocuments_MissingFile_StoresNothing()
        {
            var lIds = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                // The unique name guarantees the file is absent, so the save must fail and add no
                // StoredDocument row.
                var lChange = new UnsavedChanges_StoredDocument(lIds.ReportID, null, null) { TargetFilePath = Path.Combine(Path.GetTempPath(), Graph.Unique("fehlt") + ".pdf") };
                Assert.False(XControllerSave.SaveStoredDocuments(lIds.Environment, new List<UnsavedChanges_StoredDocument> { lChange }, lContext, out Status_ReportSaving lStatus));
                Assert.False(lContext.StoredDocuments.Any(d => d.ReportID == lIds.ReportID));
            }
        }
        #endregion
    }
}
