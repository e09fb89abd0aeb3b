/*
 * Tests the detail data of a report item: involved employees and groups, images, documents,
 * comments and per-user read state. Each test starts from a fresh graph built by
 * ReportItemTests.NewGraph. The helpers below write through their own short-lived contexts, so a
 * test can act in one context and check the result in a new one that sees only what reached the
 * database. Checks cover stored values, change log rows read through ReportItemTests.LogsOf, and
 * the status values returned through out parameters. Those statuses are passed to Assert.True as
 * the failure message, so a failing save reports its reason.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.EntityLogging;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Berichtspunkte im Detail: Beteiligte, Bilder und Dokumente, Kommentare und Gelesen-Status
    public class ItemDetailTests
    {
        #region Hilfen

        // Projektadressbuch: Firma und Mitarbeiter im Projekt (Testdaten)
        internal static int NewEmployee(Graph.Ids aGraph, string aShort, string aFirstName, string aLastName)
        {
            // Each call also creates a new company through the CompanyProjectData navigation
            // property, because adding the employee adds the related company with it. Two
            // employees in one project therefore give two companies, and the picker-list test
            // depends on that count.
            using (var lContext = Store.Context())
            {
                // The employee needs a department that already exists, so the default one is
                // looked up in the same context.
                var lDepartment = Department.GetDefaultDepartment(lContext);
                var lCompany = new CompanyProjectData { ProjectID = aGraph.ProjectID, CompanyShort = "BAU", CompanyLong = "Bau GmbH", CreationDate = DateTime.Now };
                var lEmployee = new EmployeeProjectData { ProjectID = aGraph.ProjectID, EmployeeShort = aShort, EmployeeFirstName = aFirstName, EmployeeLastName = aLastName,
                                                          DepartmentID = lDepartment.DepartmentID, CompanyProjectData = lCompany, CreationDate = DateTime.Now };
                lContext.EmployeeProjectData.Add(lEmployee);
                lContext.SaveChanges();
                // The generated key is set only after SaveChanges. It is returned so tests can
                // refer to the row from other contexts.
                return lEmployee.EmployeeProjectDataID;
            }
        }

        /// <summary>
        /// Creates the involved row through XControllerSave.AddInvolvedToReportItem rather than
        /// inserting it directly, so the row goes through the same path the tests check. The row is
        /// then found by report item and employee. Single throws if the save created no row or more
        /// than one.
        /// </summary>
        private static int AddInvolved(Graph.Ids aGraph, int aEmployeeId)
        {
            using (var lContext = Store.Context())
            {
                var lEmployee = lContext.EmployeeProjectData.Find(aEmployeeId);
                // Null is passed for the group list, so only the employee is added.
                Assert.True(XControllerSave.AddInvolvedToReportItem(aGraph.Environment, aGraph.ReportItemID, new List<EmployeeProjectData> { lEmployee }, null, lContext, out var lStatus), lStatus.ToString());
                return lContext.InvolvedEntities.Single(s => s.ReportItemID == aGraph.ReportItemID && s.EmployeeProjectDataID == aEmployeeId).InvolvedEntityID;
            }
        }

        /// <summary>
        /// Builds an unsaved image with a three-byte binary payload. The image test compares those
        /// same bytes after a refresh.
        /// </summary>
        private static ReportItemImage NewImage(string aName) =>
            new ReportItemImage { ImageFullPath = "/bilder/" + aName, BinaryImage = new BinaryImage { OriginalImage = new byte[] { 1, 2, 3 }, CreationDate = DateTime.Now } };

        private static List<ReportItemImage> ImagesOf(int aReportItemId)
        {
            // AsNoTracking in a separate context returns detached copies as stored. The
            // SortingNumber order makes list positions follow sort order, which the image-code
            // check relies on.
            using (var lContext = Store.Context())
                return lContext.ReportItemImages.AsNoTracking().Where(s => s.ReportItemID == aReportItemId).OrderBy(s => s.SortingNumber).ToList();
        }

        /// <summary>
        /// Reads a read-state link table by raw SQL, through its columns ReportItem_ReportItemID
        /// and User_UserID. The table name and the ID are formatted into the SQL text, so aTable is
        /// given only the fixed table names used in these tests.
        /// </summary>
        private static List<int> ReadBy(Entities aContext, string aTable, int aReportItemId) =>
            aContext.Database.SqlQuery<int>($"SELECT User_UserID FROM {aTable} WHERE ReportItem_ReportItemID = {aReportItemId}").ToList();

        #endregion

        #region Beteiligte

        /// <summary>
        /// Adds two employees and an all-participants group, twice over. The expected result is
        /// three rows: one per employee and one for the group, none of them doubled by the second
        /// call.
        /// </summary>
        [Fact]
        public void AddInvolvedToReportItem_TwoEmployeesAndAGroup_ThreeEntriesAndNobodyTwice()
        {
            var lGraph = ReportItemTests.NewGraph();
            int lMm = NewEmployee(lGraph, "MM", "Max", "Muster");
            int lEe = NewEmployee(lGraph, "EE", "Eva", "Engel");
            using (var lContext = Store.Context())
            {
                var lEmployees = lContext.EmployeeProjectData.Where(s => s.ProjectID == lGraph.ProjectID).ToList();
                // The group passed in is an unsaved object that carries only the IsAllParticipants
                // flag and a short name. The checks below look up the stored group by report and
                // flag rather than using this object.
                var lAll = new List<EmployeeProjectDataGroup> { new EmployeeProjectDataGroup { IsAllParticipants = true, GroupShortName = "Alle" } };
                // Both calls get the same lists in the same context. The second must skip
                // employees who are already involved and must not create another group row.
                Assert.True(XControllerSave.AddInvolvedToReportItem(lGraph.Environment, lGraph.ReportItemID, lEmployees, lAll, lContext, out var lStatus), lStatus.ToString());
                // zweites Mal: schon beteiligt, die Gruppe "alle Teilnehmer" des Protokolls gibt es jetzt
                Assert.True(XControllerSave.AddInvolvedToReportItem(lGraph.Environment, lGraph.ReportItemID, lEmployees, lAll, lContext, out lStatus), lStatus.ToString());
            }
            using (var lContext = Store.Context())
            {
                var lInvolved = lContext.InvolvedEntities.Where(s => s.ReportItemID == lGraph.ReportItemID).ToList();
                Assert.Equal(3, lInvolved.Count);
                // Both sides are sorted because the order of the returned rows is not fixed. The
                // expected values are int? so they match the nullable column type.
                Assert.Equal(new int?[] { lMm, lEe }.OrderBy(i => i), lInvolved.Where(s => s.EmployeeProjectDataID != null).Select(s => s.EmployeeProjectDataID).OrderBy(i => i));
                var lGroup = lContext.EmployeeProjectDataGroups.Single(s => s.ReportID == lGraph.ReportID && s.IsAllParticipants);
                Assert.Equal(lGroup.EmployeeProjectDataGroupID, lInvolved.Single(s => s.EmployeeProjectDataGroupID != null).EmployeeProjectDataGroupID);
                var lLogs = ReportItemTests.LogsOf(lContext, lGraph.ReportItemID);
                // Exactly two Involved/New log rows, one per employee, show that the second call
                // logged nothing. One EmployeeProjectDataGroup row shows that the group was
                // created once.
                Assert.Equal(2, lLogs.Count(l => l.ModuleName == LogModule.Involved && l.MethodName == LogMethod.New));
                Assert.Single(lLogs, l => l.ModuleName == LogModule.EmployeeProjectDataGroup);
                // The normalized copy of the item has to contain the new employee's last name in
                // lower case. So adding involved entries also updates NormalizedReportItems.
                Assert.Contains("muster", lContext.NormalizedReportItems.Single(s => s.NormalizedReportItemID == lGraph.ReportItemID).InvolvedData);
            }
        }

        [Fact]
        public void SaveInvolvedSettingsAndDateStrikeout_SaveValuesAndLogEachChange()
        {
            var lGraph = ReportItemTests.NewGraph();
            int lInvolvedId = AddInvolved(lGraph, NewEmployee(lGraph, "MM", "Max", "Muster"));
            var lDue = new DateTime(2025, 3, 14);
            using (var lContext = Store.Context())
            {
                // The changes object sets only DueDateIsToBe and EntityIsResponsible. Those two
                // values must end up on the stored row identified by lInvolvedId.
                var lChanged = new InvolvedEntity { DueDateIsToBe = lDue, EntityIsResponsible = true };
                Assert.True(XControllerSave.SaveInvolvedBaseInformation(lGraph.Environment, lGraph.ReportItemID, lInvolvedId, lChanged, lContext, out var lStatus), lStatus.ToString());
                // The four display flags are passed by position. The checks below only require
                // PrintAbbreviation and PrintCompany to end up true.
                Assert.True(XControllerSave.SaveInvolvedDisplayNameSettings(lGraph.Environment, lInvolvedId, true, false, true, false, lContext, out lStatus), lStatus.ToString());
                // The strikeout toggle takes the involved ID as a string. After one toggle, the
                // item's HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString must equal exactly
                // that ID.
                Assert.True(XControllerSave.SaveReportItemToggleInvolvedDateStrikeout(lGraph.Environment, lGraph.ReportItemID, lInvolvedId.ToString(), lContext, out lStatus), lStatus.ToString());
            }
            using (var lContext = Store.Context())
            {
                var lInvolved = lContext.InvolvedEntities.Find(lInvolvedId);
                Assert.Equal(lDue, lInvolved.DueDateIsToBe);
                Assert.True(lInvolved.EntityIsResponsible);
                Assert.True(lInvolved.PrintAbbreviation);
                Assert.True(lInvolved.PrintCompany);
                var lLogs = ReportItemTests.LogsOf(lContext, lGraph.ReportItemID);
                // The due-date log stores the date as ToShortDateString text, so the expected
                // string is formatted the same way under the current culture.
                Assert.Contains(lLogs, l => l.TypeChange == LogType.DueDateIsToBe && l.ChangeToEntity == lDue.ToShortDateString());
                Assert.Contains(lLogs, l => l.TypeChange == LogType.EntityIsResponsible && l.MethodName == LogMethod.New);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.InvolvedDisplayPrintCompany);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ItemInvolved && l.MethodName == LogMethod.Add);
                Assert.Equal(lInvolvedId.ToString(), lContext.ReportItems.Find(lGraph.ReportItemID).HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString);
            }
        }

        [Fact]
        public void SaveInvolved_UnknownInvolved_InvolvedNotFound()
        {
            var lGraph = ReportItemTests.NewGraph();
            using (var lContext = Store.Context())
            {
                // The IDs -1 and "-7" match no row. Each of the three methods must return false
                // with Error_InvolvedNotFound_ToPhenix, including the toggle that takes its ID as
                // a string.
                Assert.False(XControllerSave.SaveInvolvedBaseInformation(lGraph.Environment, lGraph.ReportItemID, -1, new InvolvedEntity(), lContext, out var lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SaveInvolvedDisplayNameSettings(lGraph.Environment, -1, true, true, true, true, lContext, out lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix, lStatus);
                Assert.False(XControllerSave.SaveReportItemToggleInvolvedDateStrikeout(lGraph.Environment, lGraph.ReportItemID, "-7", lContext, out lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix, lStatus);
            }
        }

        [Fact]
        public void PickerLists_OfferProjectAddressesButNotThoseAlreadyInvolved()
        {
            var lGraph = ReportItemTests.NewGraph();
            int lMm = NewEmployee(lGraph, "MM", "Max", "Muster");
            int lEe = NewEmployee(lGraph, "EE", "Eva", "Engel");
            AddInvolved(lGraph, lMm);
            using (var lContext = Store.Context())
            {
                // Only the employee who is not yet involved may be offered. OfType drops any
                // entries whose Entity is not an employee before the IDs are compared.
                var lOffered = GridItemAddress.GetEntitiesForAddingToReportItem(lGraph.Environment, lContext, lGraph.ProjectID, lGraph.ReportItemID);
                Assert.Equal(new[] { lEe }, lOffered.Select(s => s.Entity).OfType<EmployeeProjectData>().Select(s => s.EmployeeProjectDataID));
                Assert.Equal(new[] { lEe }, XControllerDataLoad.GetAllViableEmployeesForInvolved(lGraph.Environment, lGraph.ProjectID, lGraph.ReportItemID, lContext).Select(s => s.EmployeeProjectDataID));
                // GetAllAvailableInvolved does not filter by involvement. It returns both
                // companies, one from each NewEmployee call, and both employees.
                var lAvailable = GridItemAddress.GetAllAvailableInvolved(lGraph.Environment, lContext, lGraph.ProjectID);
                Assert.Equal(2, lAvailable.Count(s => s.Entity is CompanyProjectData));
                Assert.Equal(2, lAvailable.Count(s => s.Entity is EmployeeProjectData));
            }
        }

        #endregion

        #region Bilder und Dokumente

        [Fact]
        public void SaveReportItemImages_TwoNewImages_StoresImagesBinariesCodesAndLogs()
        {
            var lGraph = ReportItemTests.NewGraph();
            using (var lContext = Store.Context())
            {
                // The table may already hold rows, so the count is taken first and only the
                // increase of two is checked.
                int lBinaries = lContext.BinaryImages.Count();
                Assert.True(XControllerSave.SaveReportItemImages(lGraph.Environment, lGraph.ReportItemID, new List<ReportItemImage> { NewImage("a.jpg"), NewImage("b.jpg") }, true, lContext, false, out var lStatus), lStatus.ToString());
                Assert.Equal(lBinaries + 2, lContext.BinaryImages.Count());
                Assert.Equal(2, ReportItemTests.LogsOf(lContext, lGraph.ReportItemID).Count(l => l.TypeChange == LogType.ReportImageAdded));
            }
            var lImages = ImagesOf(lGraph.ReportItemID);
            Assert.Equal(2, lImages.Count);
            // Each image gets its own Code, ending in "/" and its one-based position in sort
            // order. For example, the second image's code ends in "/2".
            Assert.Equal(2, lImages.Select(s => s.Code).Distinct().Count());
            Assert.All(lImages, i => Assert.EndsWith("/" + (lImages.IndexOf(i) + 1), i.Code));

            // Auffrischen eines geladenen Bildes, dessen Binärbild noch nicht im Kontext ist: es wird aus der Datenbank geholt
            using (var lContext = Store.Context())
            {
                // Find loads the image into a new context without its BinaryImage. The refresh
                // therefore has to fetch the binary from the database, and its bytes must equal
                // those NewImage set.
                lContext.ReportItemImages.Find(lImages[0].ReportItemImageID);
                Assert.True(XControllerSave.RefreshReportItemImageFromContext(lGraph.Environment, lImages[0].ReportItemImageID, lContext, out var lImage, out var lStatus), lStatus.ToString());
                Assert.Equal(new byte[] { 1, 2, 3 }, lImage.BinaryImage.OriginalImage);
            }
        }

        [Fact]
        public void ImageEdits_RenameRelayoutMoveAndDelete()
        {
            var lGraph = ReportItemTests.NewGraph();
            using (var lContext = Store.Context())
                Assert.True(XControllerSave.SaveReportItemImages(lGraph.Environment, lGraph.ReportItemID, new List<ReportItemImage> { NewImage("a.jpg"), NewImage("b.jpg") }, true, lContext, false, out _));
            var lImages = ImagesOf(lGraph.ReportItemID);
            // The original placement is kept so the test works whichever position the save gave
            // the images. Both images start out in this position.
            bool lPosition = lImages[0].ImagePositionIsHeaderOrBeforeText;
            using (var lContext = Store.Context())
            {
                Status_ReportItemSaving s;
                lImages[0].ImageNameCustomized = "Ansicht Nord";
                lImages[0].ImageDescription = "Fassade";
                // Name and description are set on the detached copy from ImagesOf and saved
                // through the list overload.
                Assert.True(XControllerSave.SaveReportItemImageCustomizedNameAndDescription(lGraph.Environment, lGraph.ReportItemID, new List<ReportItemImage> { lImages[0] }, lContext, out s), s.ToString());
                // Switching position uses the instance tracked by this context, from Find, not the
                // detached copy.
                Assert.True(XControllerSave.SwitchReportItemImagePosition(lGraph.Environment, lGraph.ReportItemID, lContext.ReportItemImages.Find(lImages[0].ReportItemImageID), lContext, out s), s.ToString());
                // The layout is set for the position the first image now has, !lPosition. The log
                // check picks its expected log type from lPosition.
                Assert.True(XControllerSave.SwitchReportItemImageLayoutSetting(lGraph.Environment, lGraph.ReportItemID, !lPosition, ImageLayoutSetting.FullPage, lContext, out s), s.ToString());
                // Deletion takes the original position, where the second image still sits, and the
                // detached second image.
                Assert.True(XControllerSave.SaveReportItemImageSetDeleted(lGraph.Environment, lGraph.ReportItemID, lPosition, new List<ReportItemImage> { lImages[1] }, lContext, out s), s.ToString());
                var lLogs = ReportItemTests.LogsOf(lContext, lGraph.ReportItemID);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ImageOfReportItemRemoved);
                Assert.Contains(lLogs, l => l.TypeChange == (lPosition ? LogType.ImageLayoutSettingOfContentBeforeImagesChanged : LogType.ImageLayoutSettingOfHeaderImagesChanged));
            }
            var lLeft = ImagesOf(lGraph.ReportItemID);
            // Only the moved image is left for the item. It must keep its name, description, new
            // position, layout and BinaryImageID.
            var lMoved = Assert.Single(lLeft);
            Assert.Equal("Ansicht Nord", lMoved.ImageNameCustomized);
            Assert.Equal("Fassade", lMoved.ImageDescription);
            Assert.Equal(!lPosition, lMoved.ImagePositionIsHeaderOrBeforeText);
            Assert.Equal(ImageLayoutSetting.FullPage, lMoved.ImageLayoutSetting);
            Assert.Equal(lImages[0].BinaryImageID, lMoved.BinaryImageID);
        }

        [Fact]
        public void ReportItemDocuments_AddNumbersThemAndProtocolViewRenamesAndDeletes()
        {
            var lGraph = ReportItemTests.NewGraph();
            using (var lContext = Store.Context())
            {
                var lDocuments = new List<ReportItemDocument> { new ReportItemDocument { DocumentFullPath = "/docs/plan.pdf" }, new ReportItemDocument { DocumentFullPath = "/docs/liste.xlsx" } };
                Assert.True(XControllerSave.SaveReportItemAddReportItemDocuments(lGraph.Environment, lGraph.ReportItemID, lDocuments, lContext, false, out var lStatus), lStatus.ToString());
                // SerialNumber is written back onto the objects that were passed in, numbered from
                // 1 in list order.
                Assert.Equal(new[] { 1, 2 }, lDocuments.Select(s => s.SerialNumber));
                // Each added document logs DocumentAddedToReportItem_41 with AddRow, so two
                // documents give two rows.
                Assert.Equal(2, ReportItemTests.LogsOf(lContext, lGraph.ReportItemID).Count(l => l.TypeChange == LogType.DocumentAddedToReportItem_41 && l.MethodName == LogMethod.AddRow));
            }
            int lFirst, lSecond;
            using (var lContext = Store.Context())
            {
                var lStored = lContext.ReportItemDocuments.Where(s => s.ReportItemID == lGraph.ReportItemID).OrderBy(s => s.SerialNumber).ToList();
                Assert.Equal(2, lStored.Select(s => s.Code).Distinct().Count());
                lFirst = lStored[0].ReportItemDocumentID;
                lSecond = lStored[1].ReportItemDocumentID;
            }
            using (var lContext = Store.Context())
            {
                // The change objects are new instances that carry only the ID and the changed
                // field. The first renames its document and the second sets IsDeleted.
                var lChanges = new List<ReportItemDocument> { new ReportItemDocument { ReportItemDocumentID = lFirst, DocumentNameCustomized = "Grundriss" },
                                                              new ReportItemDocument { ReportItemDocumentID = lSecond, IsDeleted = true } };
                Assert.True(XControllerSave.SaveReportItemDocumentFromProtocollView(lGraph.Environment, lGraph.ReportItemID, lChanges, lContext, false, out var lStatus), lStatus.ToString());
                // Deletion logs the same log type as adding, but with DeleteRow.
                Assert.Contains(ReportItemTests.LogsOf(lContext, lGraph.ReportItemID), l => l.TypeChange == LogType.DocumentAddedToReportItem_41 && l.MethodName == LogMethod.DeleteRow);
            }
            using (var lContext = Store.Context())
            {
                // Single over all documents of the item shows that the deleted document no longer
                // appears for it, while the renamed one keeps its new name.
                var lLeft = Assert.Single(lContext.ReportItemDocuments.Where(s => s.ReportItemID == lGraph.ReportItemID).ToList());
                Assert.Equal("Grundriss", lLeft.DocumentNameCustomized);
            }
        }

        [Fact]
        public void CheckForMaxFileSize_ReturnsOnlyFilesOverTheLimitWhenStoredInTheDatabase()
        {
            // Two temporary files of 20 and 5 bytes are checked against a limit of 10.
            string lBig = Path.GetTempFileName(), lSmall = Path.GetTempFileName();
            File.WriteAllBytes(lBig, new byte[20]);
            File.WriteAllBytes(lSmall, new byte[5]);
            try
            {
                // With the database flag true, only the 20-byte file is returned, as its full
                // path. The 5-byte file and the path that does not exist are not returned, and the
                // missing path does not throw.
                Assert.Equal(new[] { new FileInfo(lBig).FullName }, XControllerDataLoad.CheckForMaxFileSize(new[] { lBig, lSmall, "/gibt/es/nicht" }, true, 10));
                // With the flag false, nothing is returned even for the oversized file.
                Assert.Empty(XControllerDataLoad.CheckForMaxFileSize(new[] { lBig }, false, 10));
            }
            finally
            {
                // Runs in finally so the temporary files are deleted even when an assertion fails.
                File.Delete(lBig);
                File.Delete(lSmall);
            }
        }

        #endregion

        #region Kommentare und Gelesen-Status

        [Fact]
        public void SaveComment_NewComment_ResetsReadStateOfOthersAndMarksTheAuthor()
        {
            var lGraph = ReportItemTests.NewGraph();
            var lOther = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                // The other user first marks the item as read, so there is a row in
                // ReportItemUsers for the comment save to clear.
                XControllerSave.SaveUserReadReportItems(lGraph.Environment, lContext, lGraph.ReportItemID, true, lOther.UserID, out var lUserStatus);
                Assert.Equal(Status_UserSaving.NoErrors, lUserStatus);
                // A row for the other user is written straight into ReportItemUser1 by SQL, so the
                // test can show that the comment save replaces it.
                lContext.Database.ExecuteSqlCommand($"INSERT INTO ReportItemUser1 (ReportItem_ReportItemID, User_UserID) VALUES ({lGraph.ReportItemID}, {lOther.UserID})");

                var lChanges = new UnsavedChanges_Comment { AttachedEntityId = lGraph.ReportItemID, AttachedEntityType = EntityModelType.ReportItem, CommentTextChanged = "Bitte Maße prüfen", CommentRtfChanged = "{\\rtf1 Bitte Maße prüfen}" };
                Assert.True(XControllerSave.SaveComment(lGraph.Environment, lChanges, lContext, false, out var lStatus), lStatus.ToString());
                Assert.Equal(Status_CommentSaving.NoErrors, lStatus);

                // After the comment is saved, ReportItemUsers has no rows for the item.
                // ReportItemUser1 holds only the graph user who saved the comment, and the other
                // user's row is gone.
                Assert.Empty(ReadBy(lContext, "ReportItemUsers", lGraph.ReportItemID));
                Assert.Equal(new[] { lGraph.User.UserID }, ReadBy(lContext, "ReportItemUser1", lGraph.ReportItemID));
            }
            using (var lContext = Store.Context())
            {
                // The comment comes back with its plain text, and CreatedByID is the graph user.
                // The RTF text is not checked.
                var lComment = Assert.Single(XControllerDataLoad.LoadReportItemComments(lGraph.Environment, lGraph.ReportItemID, lContext));
                Assert.Equal("Bitte Maße prüfen", lComment.Comment);
                Assert.Equal(lGraph.User.UserID, lComment.CreatedByID);
            }
        }

        [Fact]
        public void UserReadState_AddRemoveAndRemoveForAllUsers()
        {
            var lGraph = ReportItemTests.NewGraph();
            int lSecond = ReportItemTests.AddItem(lGraph, "2");
            var lOther = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                Status_UserSaving s;
                // The list overload gets null for its bool argument. The graph user marks both
                // items.
                XControllerSave.SaveUserReadReportItems(lGraph.Environment, lContext, new List<int> { lGraph.ReportItemID, lSecond }, null, lGraph.User.UserID, out s);
                // The other user's list names the first item twice. The first item still ends with
                // exactly two rows, one per user, so a duplicate in the list adds no extra row.
                XControllerSave.SaveUserReadReportItems(lGraph.Environment, lContext, new List<int> { lGraph.ReportItemID, lGraph.ReportItemID }, null, lOther.UserID, out s);
                Assert.Equal(Status_UserSaving.NoErrors, s);
                Assert.Equal(2, ReadBy(lContext, "ReportItemUsers", lGraph.ReportItemID).Count);

                // The single-item overload with false removes only this user's mark on the second
                // item.
                XControllerSave.SaveUserReadReportItems(lGraph.Environment, lContext, lSecond, false, lGraph.User.UserID, out s);
                Assert.Empty(ReadBy(lContext, "ReportItemUsers", lSecond));

                // RemoveAllUserReadForItems clears the marks of every user for the item, here both
                // the graph user and the other user.
                XControllerSave.RemoveAllUserReadForItems(lGraph.Environment, lContext, lGraph.ReportItemID, out s);
                Assert.Equal(Status_UserSaving.NoErrors, s);
                Assert.Empty(ReadBy(lContext, "ReportItemUsers", lGraph.ReportItemID));
            }
        }

        #endregion
    }
}
