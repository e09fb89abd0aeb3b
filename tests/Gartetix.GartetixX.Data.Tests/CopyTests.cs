/*
 * Tests project copying and employee duplication against the database. NewSourceProject builds a
 * project with attributes and options, functions, a text block template, chapters, companies, an
 * employee, an optional header image and a second report collection. The copy tests copy into an
 * empty project from NewEmptyProject and check counts. They also check that the copy's references
 * point to copied rows and not to source rows. Copies read through one context and write through a
 * second, which one test opens on a copied database file before checking that the shared database
 * got nothing. Tests that change static state such as RightsManager.CurrentUser,
 * RightsManager.IsInOfflineMode or Lock.MyReportCollectionLocks put it back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using GAttribute = Gartetix.GartetixX.Data.Attribute;

namespace Gartetix.GartetixX.Data.Tests
{
    // Projekt mit Struktur kopieren (XControllerCopy) und Mitarbeiter duplizieren (XControllerDuplicate)
    public class CopyTests
    {
        // Quellprojekt: 3 Merkmale (eines mit 2 Optionen), 2 Funktionen, Textbaustein, 2 Sammlungen mit Kapiteln, Auftraggeber (auch Verfasser) mit Mitarbeiter, Projektadresse, Kopfbild
        private static Graph.Ids NewSourceProject(bool aWithHeaderImage)
        {
            // Graph.NewProject also supplies the report collection and folder used below; the copy
            // test expects the shorts "AB" and "BS", so this collection is the one named "BS".
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // Chapters and the default text block are attached to the collection from
                // Graph.NewProject.
                int lProjectId = lGraph.ProjectID, lCollectionId = lGraph.ReportCollectionID;
                var lList = new GAttribute { ProjectID = lProjectId, AttributeShort = "Gewerk", AttributeDataType = AttributeDataType.EditableList, IsReportItem = true };
                lList.AttributeOptions.Add(new AttributeOption { AttributeOptionShort = "RB", AttributeOptionLong = "Rohbau" });
                lList.AttributeOptions.Add(new AttributeOption { AttributeOptionShort = "AB", AttributeOptionLong = "Ausbau" });
                var lTrade = new GAttribute { ProjectID = lProjectId, AttributeShort = "Branche", AttributeDataType = AttributeDataType.String, IsCompany = true, IsEmployee = true };
                // Three attributes: the list "Gewerk" with two options, "Branche" for companies
                // and employees, and "Bauteil"; the copy test expects these three shorts.
                lContext.Attributes.AddRange(new[] { lList, lTrade, new GAttribute { ProjectID = lProjectId, AttributeShort = "Bauteil", AttributeDataType = AttributeDataType.String, IsReportItem = true } });
                var lPlanner = new Function { ProjectID = lProjectId, FunctionShort = "PL", FunctionLong = "Planung" };
                lContext.Functions.AddRange(new[] { lPlanner, new Function { ProjectID = lProjectId, FunctionShort = "BL", FunctionLong = "Bauleitung" } });
                var lTemplate = new TextBlockTemplate { ProjectID = lProjectId, TextBlockTemplateName = "Begrüßung", ContentText = "Guten Tag" };
                lContext.TextBlockTemplates.Add(lTemplate);
                lContext.ReportCollectionDefaultTextblocks.Add(new ReportCollectionDefaultTextblock { ReportCollectionID = lCollectionId, TextBlockTemplate = lTemplate });
                lContext.Chapters.Add(new Chapter { ReportCollectionID = lCollectionId, ChapterShort = "1", ChapterLong = "Allgemein" });
                lContext.Chapters.Add(new Chapter { ReportCollectionID = lCollectionId, ChapterShort = "2", ChapterLong = "Termine" });
                var lClient = new CompanyProjectData { ProjectID = lProjectId, CompanyShort = "BH", CompanyLong = "Bauherr GmbH" };
                // Adding the employee also inserts the client company, its function link and its
                // attribute value through the navigation properties.
                var lEmployee = new EmployeeProjectData { ProjectID = lProjectId, CompanyProjectData = lClient, EmployeeShort = "MM", EmployeeFirstName = "Max", EmployeeLastName = "Muster", DepartmentID = Department.DefaultDepartment.DepartmentID };
                lEmployee.EmployeeProjectDataFunctions.Add(new EmployeeFunction { Function = lPlanner });
                lEmployee.EmployeeProjectDataAttributeValues.Add(new EmployeeAttributeValue { Attribute = lTrade, Value = "Elektro" });
                lContext.EmployeeProjectData.Add(lEmployee);
                if (aWithHeaderImage)
                {
                    lContext.ProjectHeaderFooterImages.Add(new ProjectHeaderFooterImage { ProjectID = lProjectId, ImagePositionIsHeaderOrFooter = HeaderOrFooter.Header, ImageWidthPrintInMM = 40, BinaryImage = new BinaryImage { OriginalImage = new byte[] { 1, 2, 3 } } });
                }
                var lAddress = new CompanyProjectData { ProjectID = lProjectId, CompanyShort = "BS", CompanyLong = "Baustelle" };
                lContext.CompanyProjectData.Add(lAddress);
                // This first save assigns the company IDs, which are needed next because ClientID,
                // ProjectAuthorID and ProjectAddressID are plain IDs.
                lContext.SaveChanges();
                var lProject = lContext.Projects.Find(lProjectId);
                // Client and author are the same company, so a copy must map both IDs to one
                // copied company.
                lProject.ClientID = lProject.ProjectAuthorID = lClient.CompanyProjectDataID;
                lProject.ProjectAddressID = lAddress.CompanyProjectDataID;
                // Adds the second collection "AB" to the same folder; the second SaveChanges
                // stores it together with the project's new references.
                XControllerReportCollection.AddReportCollection(lGraph.Environment, lContext, new ReportCollection { CollectionShort = "AB", CollectionLong = "Abnahme", FolderID = lGraph.FolderID });
                lContext.SaveChanges();
            }
            return lGraph;
        }

        private static int NewEmptyProject(CurrentUserEnvironment aEnvironment)
        {
            using (var lContext = Store.Context())
            {
                // Item3 of the tuple returned by AddProject is used as the new project's ID.
                return XControllerProject.AddProject(aEnvironment, lContext, new Project { ProjectShort = Graph.Unique("Z"), ProjectLong = "Zielprojekt", Guid = Guid.NewGuid() }).Item3;
            }
        }

        [Fact]
        public void DuplicateProject_CopyAll_CopiesStructurePartnersAndHeaderImage()
        {
            // Passing true adds the header image that this test checks at the end.
            var lSource = NewSourceProject(true);
            int lTargetId = NewEmptyProject(lSource.Environment);
            using (var lContext = Store.Context())
            using (var lNewContext = Store.Context())
            {
                // die Quelle wird nur gelesen; Änderungen der Kopie gehen über den zweiten Kontext
                Assert.True(XControllerCopy.DuplicateProject(lSource.Environment, lContext, lNewContext, lSource.ProjectID, lTargetId, CopyProjectDataMode.CopyAll));
            }
            using (var lContext = Store.Context())
            {
                var lAttributes = lContext.Attributes.Where(a => a.ProjectID == lTargetId).ToList();
                // The shorts are sorted before comparing, so the check does not depend on the
                // order of the copy.
                Assert.Equal(new[] { "Bauteil", "Branche", "Gewerk" }, lAttributes.Select(a => a.AttributeShort).OrderBy(s => s).ToArray());
                int lListId = lAttributes.Single(a => a.AttributeShort == "Gewerk").AttributeID;
                Assert.Equal(2, lContext.AttributeOptions.Count(o => o.AttributeID == lListId));
                var lFunctions = lContext.Functions.Where(f => f.ProjectID == lTargetId).ToList();
                Assert.Equal(2, lFunctions.Count);
                var lTemplate = lContext.TextBlockTemplates.Single(t => t.ProjectID == lTargetId);

                var lCollections = lContext.ReportCollections.Where(c => c.Folder.ProjectID == lTargetId).ToList();
                // Both collections are copied, and the target is expected to hold a single folder
                // with the short "F1".
                Assert.Equal(new[] { "AB", "BS" }, lCollections.Select(c => c.CollectionShort).OrderBy(s => s).ToArray());
                Assert.Equal("F1", lContext.Folders.Single(f => f.ProjectID == lTargetId).FolderShort);
                var lCopy = lCollections.Single(c => c.CollectionShort == "BS");
                Assert.NotNull(lContext.ReportCollectionSettings.Find(lCopy.ReportCollectionID));
                // The copy must have as many item statuses as the source collection, and the
                // report status count is expected to be 12.
                Assert.Equal(lContext.ReportItemStatus.Count(s => s.ReportCollectionID == lSource.ReportCollectionID), lContext.ReportItemStatus.Count(s => s.ReportCollectionID == lCopy.ReportCollectionID));
                Assert.Equal(12, lContext.ReportStatus.Count(s => s.ReportCollectionID == lCopy.ReportCollectionID));
                Assert.Equal(2, lContext.Chapters.Count(c => c.ReportCollectionID == lCopy.ReportCollectionID));
                // The copied default text block must point to the template copied into the target
                // project, not to the source template.
                Assert.Equal(lTemplate.TextBlockTemplateID, lContext.ReportCollectionDefaultTextblocks.Single(t => t.ReportCollectionID == lCopy.ReportCollectionID).TextBlockTemplateID);

                var lClient = lContext.CompanyProjectData.Single(c => c.ProjectID == lTargetId && c.CompanyShort == "BH");
                var lTarget = lContext.Projects.Find(lTargetId);
                Assert.Equal(lClient.CompanyProjectDataID, lTarget.ClientID);
                Assert.Equal(lClient.CompanyProjectDataID, lTarget.ProjectAuthorID);
                Assert.Equal(lContext.CompanyProjectData.Single(c => c.ProjectID == lTargetId && c.CompanyShort == "BS").CompanyProjectDataID, lTarget.ProjectAddressID);
                var lEmployee = lContext.EmployeeProjectData.Single(e => e.ProjectID == lTargetId);
                Assert.Equal(lClient.CompanyProjectDataID, lEmployee.CompanyProjectDataID);
                // The employee's function and attribute value must refer to the copied function
                // "PL" and the copied attribute "Branche" of the target project.
                Assert.Equal(lFunctions.Single(f => f.FunctionShort == "PL").FunctionID, lContext.EmployeeFunctions.Single(f => f.EmployeeProjectDataID == lEmployee.EmployeeProjectDataID).FunctionID);
                Assert.Equal(lAttributes.Single(a => a.AttributeShort == "Branche").AttributeID, lContext.EmployeeAttributeValues.Single(v => v.EmployeeProjectDataID == lEmployee.EmployeeProjectDataID).AttributeID);

                // Include loads the image data, and the bytes are compared by value.
                var lImage = lContext.ProjectHeaderFooterImages.Include("BinaryImage").Single(h => h.ProjectID == lTargetId);
                Assert.Equal(HeaderOrFooter.Header, lImage.ImagePositionIsHeaderOrFooter);
                Assert.Equal(40, lImage.ImageWidthPrintInMM);
                Assert.Equal(new byte[] { 1, 2, 3 }, lImage.BinaryImage.OriginalImage);

                // die Quelle bleibt unverändert
                Assert.Equal(3, lContext.Attributes.Count(a => a.ProjectID == lSource.ProjectID));
                Assert.Equal(2, lContext.ReportCollections.Count(c => c.Folder.ProjectID == lSource.ProjectID));
                Assert.Single(lContext.EmployeeProjectData.Where(e => e.ProjectID == lSource.ProjectID));
            }
        }

        [Fact]
        public void CopyAllProjectData_CopiesTheProjectAsDuplicateProjectDoes()
        {
            var lSource = NewSourceProject(false);
            int lTargetId = NewEmptyProject(lSource.Environment);
            using (var lContext = Store.Context())
            {
                // Unlike DuplicateProject, this runs on one context and takes the target Project
                // entity; Item2 is the message shown when Item1 is false.
                var lResult = XControllerProject.CopyAllProjectData(lSource.Environment, lContext, lContext.Projects.Find(lTargetId), lSource.ProjectID);
                Assert.True(lResult.Item1, lResult.Item2);
            }
            using (var lContext = Store.Context())
            {
                Assert.Equal(3, lContext.Attributes.Count(a => a.ProjectID == lTargetId));
                Assert.Equal(2, lContext.ReportCollections.Count(c => c.Folder.ProjectID == lTargetId));
                // The target's ClientID must resolve to the copied company "BH".
                Assert.Equal("BH", lContext.CompanyProjectData.Find(lContext.Projects.Find(lTargetId).ClientID).CompanyShort);
            }
        }

        [Fact]
        public void DuplicateProject_WithoutPartners_IntoASecondDatabase_WritesOnlyThere()
        {
            var lSource = NewSourceProject(false);
            int lTargetId = NewEmptyProject(lSource.Environment);
            // The comment further down says the default store is the shared database again after
            // EnsureMigrated. So each Store.Open here is followed by EnsureMigrated, and the
            // finally block repeats the call so later tests use the shared database.
            Store.EnsureMigrated();
            string lSecondFile = Store.NewFileName();
            // The file copy already contains the empty target project, so the duplicate into the
            // second database has a project to write to.
            File.Copy(AdminSettings.DatabaseName, lSecondFile);     // ausgecheckte Kopie der Datenbank
            try
            {
                using (var lContext = Store.Context())
                using (var lSecond = Store.Open(lSecondFile).Data)
                {
                    Store.EnsureMigrated();     // Standardspeicher wieder die gemeinsame Datenbank
                    // Reads the source from the shared database and writes only through lSecond,
                    // without project partners.
                    Assert.True(XControllerCopy.DuplicateProject(lSource.Environment, lContext, lSecond, lSource.ProjectID, lTargetId, CopyProjectDataMode.CopyWithoutProjectPartners));
                }
                using (var lSecond = Store.Open(lSecondFile).Data)
                {
                    Store.EnsureMigrated();
                    Assert.Equal(3, lSecond.Attributes.Count(a => a.ProjectID == lTargetId));
                    Assert.Equal(2, lSecond.Functions.Count(f => f.ProjectID == lTargetId));
                    Assert.Equal(2, lSecond.ReportCollections.Count(c => c.Folder.ProjectID == lTargetId));
                    // In this mode no employees or companies may be copied for the target.
                    Assert.False(lSecond.EmployeeProjectData.Any(e => e.ProjectID == lTargetId));
                    Assert.False(lSecond.CompanyProjectData.Any(c => c.ProjectID == lTargetId));
                }
                using (var lContext = Store.Context())
                {
                    // The shared database must have no attributes or collections for the target.
                    Assert.False(lContext.Attributes.Any(a => a.ProjectID == lTargetId));
                    Assert.False(lContext.ReportCollections.Any(c => c.Folder.ProjectID == lTargetId));
                }
            }
            finally
            {
                Store.EnsureMigrated();
            }
        }

        [Fact]
        public void DuplicateReportCollectionBase_InOfflineMode_LocksTheCopyForMe()
        {
            var lSource = Graph.NewProject();
            var lTarget = Graph.NewProject();
            // A static flag, reset in finally together with the lock entry; if the copy fails
            // before lNewId is set, Remove is called with 0.
            RightsManager.IsInOfflineMode = true;
            int lNewId = 0;
            try
            {
                using (var lContext = Store.Context())
                using (var lNewContext = Store.Context())
                {
                    lContext.Configuration.AutoDetectChangesEnabled = false;
                    var lList = lContext.ReportCollections.Where(c => c.ReportCollectionID == lSource.ReportCollectionID).ToList();
                    Assert.True(XControllerCopy.DuplicateReportCollectionBase(lSource.Environment, lList, lContext, lNewContext, lSource.ProjectID, lTarget.ProjectID,
                        out var lNewIds, null, lTarget.FolderID));
                    lNewId = lNewIds.Single();
                }
                // The copy must be locked both in the static set of this user's locks and in the
                // database, with CreatedInLaptopMode set.
                Assert.Contains(lNewId, Lock.MyReportCollectionLocks);
                using (var lContext = Store.Context())
                {
                    var lCopy = lContext.ReportCollections.Find(lNewId);
                    Assert.Equal(lTarget.FolderID, lCopy.FolderID);
                    // Both projects come from Graph.NewProject and both hold a collection "BS", so
                    // the copy gets a name that starts with "BS - ".
                    Assert.StartsWith("BS - ", lCopy.CollectionShort);     // Name im Ziel schon vergeben
                    var lLock = lContext.ReportCollectionLocks.Find(lNewId);
                    Assert.Equal(lSource.User.UserID, lLock.UserID);
                    Assert.True(lLock.CreatedInLaptopMode);
                }
            }
            finally
            {
                RightsManager.IsInOfflineMode = false;
                Lock.MyReportCollectionLocks.Remove(lNewId);
            }
        }

        [Fact]
        public void XControllerDuplicate_CopiesEmployeeAttributesFunctionsAndPrivateContacts()
        {
            var lGraph = Graph.NewProject();
            // The previous user is kept and restored in finally, so other tests keep their current
            // user.
            var lPrevious = RightsManager.CurrentUser;
            RightsManager.CurrentUser = lGraph.User;    // wie nach der Anmeldung
            try
            {
                int lTargetId;
                using (var lContext = Store.Context())
                {
                    int lDepartmentId = Department.DefaultDepartment.DepartmentID;
                    var lCompany = new Company { CompanyShort = Graph.Unique("F"), CompanyLong = "Firma" };
                    var lSource = new Employee { Company = lCompany, EmployeeShort = "MM", EmployeeLastName = "Muster", DepartmentID = lDepartmentId };
                    var lAttribute = new GAttribute { AttributeShort = Graph.Unique("A"), AttributeDataType = AttributeDataType.String, IsEmployee = true };
                    var lFunction = new Function { FunctionShort = Graph.Unique("Fn"), FunctionLong = "Funktion" };
                    lSource.EmployeeAttributeValues.Add(new EmployeeAttributeValue { Attribute = lAttribute, Value = "x" });
                    lSource.EmployeeFunctions.Add(new EmployeeFunction { Function = lFunction, IsDefault = true });
                    lSource.EmployeeTelephones.Add(new EmployeeTelephone { Type = PhoneNumberType.Work, Number = "01", IsDefault = true });
                    lSource.EmployeeTelephones.Add(new EmployeeTelephone { Type = PhoneNumberType.Mobile, Number = "0170" });
                    lSource.EmployeeMailAddresses.Add(new EmployeeMailAddress { Type = EmailAddressType.Work, Address = "mm@firma.de", IsDefault = true });
                    lSource.EmployeeMailAddresses.Add(new EmployeeMailAddress { Type = EmailAddressType.Private, Address = "max@privat.de" });
                    var lTarget = new Employee { Company = lCompany, EmployeeShort = "MM2", EmployeeLastName = "Muster", DepartmentID = lDepartmentId };
                    lContext.Employees.AddRange(new[] { lSource, lTarget });
                    lContext.SaveChanges();

                    XControllerDuplicate.DuplicateAttributes(lSource, lTarget, lContext);
                    XControllerDuplicate.DuplicateFunctions(lSource, lTarget, lContext);
                    // With true, only the mobile number and the private mail address are expected
                    // in the target, and the work entries are left out.
                    XControllerDuplicate.DuplicatePhoneAndEmailData(lSource, lTarget, lContext, true);
                    lContext.SaveChanges();
                    lTargetId = lTarget.EmployeeID;
                }
                using (var lContext = Store.Context())
                {
                    Assert.Equal("x", lContext.EmployeeAttributeValues.Single(v => v.EmployeeID == lTargetId).Value);
                    // The IsDefault flag of the function is copied as well.
                    Assert.True(lContext.EmployeeFunctions.Single(f => f.EmployeeID == lTargetId).IsDefault);
                    var lPhone = lContext.EmployeeTelephones.Single(t => t.EmployeeID == lTargetId);
                    Assert.Equal("0170", lPhone.Number);
                    // The copied mobile number was not the default in the source, but it becomes
                    // the default as the only number.
                    Assert.True(lPhone.IsDefault);      // einzige Nummer wird Standard
                    Assert.Equal("max@privat.de", lContext.EmployeeMailAddresses.Single(m => m.EmployeeID == lTargetId).Address);
                }
            }
            finally
            {
                RightsManager.CurrentUser = lPrevious;
            }
        }

        [Fact]
        public void AddEmployeeToCompany_AndProjectEmployeeToProjectCompany_CopyTheEmployee()
        {
            var lGraph = Graph.NewProject();
            var lPrevious = RightsManager.CurrentUser;
            RightsManager.CurrentUser = lGraph.User;    // wie nach der Anmeldung
            try
            {
                int lSourceId, lTargetCompanyId, lSourceEpdId, lTargetCpdId;
                using (var lContext = Store.Context())
                {
                    int lDepartmentId = Department.DefaultDepartment.DepartmentID;
                    var lSource = new Employee { Company = new Company { CompanyShort = Graph.Unique("F"), CompanyLong = "Quelle" }, EmployeeShort = "MM", EmployeeLastName = "Muster", DepartmentID = lDepartmentId };
                    lSource.EmployeeTelephones.Add(new EmployeeTelephone { Type = PhoneNumberType.Mobile, Number = "0170", IsDefault = true });
                    var lTargetCompany = new Company { CompanyShort = Graph.Unique("F"), CompanyLong = "Ziel" };
                    lContext.Employees.Add(lSource);
                    lContext.Companies.Add(lTargetCompany);
                    var lSourceCpd = new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "Q", CompanyLong = "Quelle" };
                    var lSourceEpd = new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectData = lSourceCpd, EmployeeShort = "EP", EmployeeLastName = "Projekt", DepartmentID = lDepartmentId };
                    var lTargetCpd = new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "Z", CompanyLong = "Ziel" };
                    lContext.EmployeeProjectData.Add(lSourceEpd);
                    lContext.CompanyProjectData.Add(lTargetCpd);
                    lContext.SaveChanges();
                    lSourceId = lSource.EmployeeID;
                    lTargetCompanyId = lTargetCompany.CompanyID;
                    lSourceEpdId = lSourceEpd.EmployeeProjectDataID;
                    lTargetCpdId = lTargetCpd.CompanyProjectDataID;
                }

                // Takes the target company ID and the source employee ID, without a context; Item2
                // is the new employee, which must belong to the target company.
                var lResult = XControllerDuplicate.AddEmployeeToCompany(lTargetCompanyId, lSourceId);
                Assert.Equal(ReturnCode.Success, lResult.Item1);
                Assert.Equal(lTargetCompanyId, lResult.Item2.CompanyID);
                // The project-level variant returns only a ReturnCode.
                Assert.Equal(ReturnCode.Success, XControllerDuplicate.AddProjectEmployeeToProjectCompany(lTargetCpdId, lSourceEpdId));
                using (var lContext = Store.Context())
                {
                    var lCopy = lContext.Employees.Single(e => e.CompanyID == lTargetCompanyId);
                    Assert.Equal("MM", lCopy.EmployeeShort);
                    // The source's mobile number is copied with the employee.
                    Assert.Equal("0170", lContext.EmployeeTelephones.Single(t => t.EmployeeID == lCopy.EmployeeID).Number);
                    Assert.Equal("EP", lContext.EmployeeProjectData.Single(e => e.CompanyProjectDataID == lTargetCpdId).EmployeeShort);
                }
            }
            finally
            {
                RightsManager.CurrentUser = lPrevious;
            }
        }
    }
}
