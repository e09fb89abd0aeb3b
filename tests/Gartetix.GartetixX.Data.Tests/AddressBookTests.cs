/*
 * Tests the address book data layer against a live database: central companies and employees,
 * project-level entries derived from them, functions, lookups and the repair routines. Each test
 * gets its data from Graph.NewProject or Graph.NewReportItem and opens contexts through
 * Store.Context. Writes usually happen in one context and reads in a fresh one, so the assertions
 * see stored rows rather than entities the writing context still tracks. Most controller calls
 * return a tuple of success flag, message and new ID, and the message goes to Assert.True so a
 * failure shows it. Private helpers create the shared companies, employees, functions and
 * attributes, log a user in and run a call on a WinForms STA thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Data.XControllers;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Adressbuch: zentrale Firmen und Personen, Projekt-Adressbuch, Funktionen, Nachschlagen und Bereinigen
    public class AddressBookTests
    {
        #region zentrale Firmen

        /// <summary>
        /// Covers the whole life of a company image: the add stores a new BinaryImage row, a later
        /// update with another image replaces its bytes, and an update that passes no image at all
        /// is expected to leave CompanyImageID null.
        /// </summary>
        [Fact]
        public void AddCompany_WithImage_AddsCompanyAndBinaryImage_AndUpdateAndLoadWork()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId;
            using (var lContext = Store.Context())
            {
                // Counts are taken before the add, so the check depends only on the difference and
                // not on rows other tests left behind; with 10 companies and 4 images before, the
                // test expects 11 and 5 after.
                int lCompanies = lContext.Companies.Count(), lImages = lContext.BinaryImages.Count();
                var lResult = XControllerCompany.AddCompany(lGraph.Environment, lContext, new Company { CompanyShort = Graph.Unique("ACME"), CompanyLong = "Acme GmbH", CompanyImage = new BinaryImage { OriginalImage = new byte[] { 1, 2, 3 } } });

                Assert.True(lResult.Item1, lResult.Item2);
                // A successful add is expected to return an empty message, not null.
                Assert.Equal("", lResult.Item2);
                Assert.Equal(lCompanies + 1, lContext.Companies.Count());
                Assert.Equal(lImages + 1, lContext.BinaryImages.Count());
                // Item3 is the database ID of the new company and is used by the later steps, each
                // of which runs in a new context.
                lCompanyId = lResult.Item3;
                Assert.Equal(new byte[] { 1, 2, 3 }, XControllerCompany.LoadCompany(lContext, lCompanyId).CompanyImage.OriginalImage);
            }
            using (var lContext = Store.Context())
            {
                // The update object carries a fresh Guid and only the short name and the new
                // image; the ID argument, not the object, picks the row that is changed.
                var lReplaced = XControllerCompany.UpdateCompany(lGraph.Environment, lContext, lCompanyId, new Company { Guid = Guid.NewGuid(), CompanyShort = "ACME", CompanyImage = new BinaryImage { OriginalImage = new byte[] { 4, 5 } } });
                Assert.True(lReplaced.Item1, lReplaced.Item2);
            }
            using (var lContext = Store.Context())
                Assert.Equal(new byte[] { 4, 5 }, XControllerCompany.LoadCompany(lContext, lCompanyId).CompanyImage.OriginalImage);   // neues Bild ersetzt das alte
            using (var lContext = Store.Context())
            {
                // This update carries no CompanyImage, which is what the last block relies on to
                // see the image removed.
                var lUpdated = XControllerCompany.UpdateCompany(lGraph.Environment, lContext, lCompanyId, new Company { Guid = Guid.NewGuid(), CompanyShort = "ACME", CompanyLong = "Acme AG", CompanyCity = "Wien" });
                Assert.True(lUpdated.Item1, lUpdated.Item2);
            }
            using (var lContext = Store.Context())
            {
                // A fresh context is needed here so LoadCompany reads the stored row and not the
                // instance the updating context still tracks.
                var lCompany = XControllerCompany.LoadCompany(lContext, lCompanyId);
                Assert.Equal("Acme AG", lCompany.CompanyLong);
                Assert.Equal("Wien", lCompany.CompanyCity);
                Assert.Null(lCompany.CompanyImageID);   // kein Bild mehr übergeben -> Bild entfernt
            }
        }

        /// <summary>
        /// Checks that mail addresses, phones, departments and functions are stored with a new
        /// company and that an update replaces the mail and phone lists while keeping passed
        /// departments.
        /// </summary>
        [Fact]
        public void MailAddressesPhonesAndDepartmentsOfACompany_AreStoredOnAddAndOnUpdate()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId;
            using (var lContext = Store.Context())
            {
                // Child rows are added to the new object's collections before AddCompany, so the
                // add has to store them together with the company.
                var lNew = new Company { CompanyShort = Graph.Unique("ACME") };
                lNew.CompanyMailAddresses.Add(new CompanyMailAddress { Address = "office@acme.at", Type = EmailAddressType.Main, IsDefault = true });
                lNew.CompanyTelephones.Add(new CompanyTelephone { Number = "+43 316 1", Type = PhoneNumberType.Main, IsDefault = true });
                lNew.Departments.Add(new Department { DepartmentShort = "EK", DepartmentLong = "Einkauf" });
                // The function row must already exist with a saved ID, which NewFunction provides
                // by calling SaveChanges itself.
                lNew.CompanyFunctions.Add(new CompanyFunction { FunctionID = NewFunction(lContext, FunctionType.Company), IsDefault = true });
                var lResult = XControllerCompany.AddCompany(lGraph.Environment, lContext, lNew);
                Assert.True(lResult.Item1, lResult.Item2);
                lCompanyId = lResult.Item3;
                // Exactly one CompanyFunction row is expected for the new company, so the add
                // neither drops nor duplicates the link.
                Assert.Single(lContext.CompanyFunctions.Where(f => f.CompanyID == lCompanyId).ToList());
            }
            using (var lContext = Store.Context())
            {
                // The update starts from an empty Company, so its collections list exactly the
                // children that should remain after the update.
                var lUpdate = new Company { Guid = Guid.NewGuid(), CompanyShort = "ACME" };
                lUpdate.CompanyMailAddresses.Add(new CompanyMailAddress { Address = "neu@acme.at", Type = EmailAddressType.Main, IsDefault = true });
                lUpdate.CompanyTelephones.Add(new CompanyTelephone { Number = "+43 316 2", Type = PhoneNumberType.Main, IsDefault = true });
                // The existing department is loaded from this context and handed back, so the
                // update has to keep it; Single also asserts that the company has exactly one
                // department at this point.
                lUpdate.Departments.Add(lContext.Departments.Single(d => d.Companies.Any(c => c.CompanyID == lCompanyId)));
                lUpdate.Departments.Add(new Department { DepartmentShort = "VK", DepartmentLong = "Verkauf" });
                var lUpdated = XControllerCompany.UpdateCompany(lGraph.Environment, lContext, lCompanyId, lUpdate);
                Assert.True(lUpdated.Item1, lUpdated.Item2);
            }
            using (var lContext = Store.Context())
            {
                var lCompany = XControllerCompany.LoadCompany(lContext, lCompanyId);
                // The mail list is compared without filtering on IsDeleted, so LoadCompany must
                // not return the replaced address at all.
                Assert.Equal(new[] { "neu@acme.at" }, lCompany.CompanyMailAddresses.Select(m => m.Address));   // nicht mehr übergebene sind gelöscht
                Assert.Equal(new[] { "+43 316 2" }, lCompany.CompanyTelephones.Select(t => t.Number));
                // Sorted by short name because the order of the collection is not fixed; the old
                // department and the newly added one are both expected.
                Assert.Equal(new[] { "EK", "VK" }, lCompany.Departments.Select(d => d.DepartmentShort).OrderBy(d => d));
                // After LoadCompanyData on the loaded company, the mail list must still hold only
                // the address from the update.
                XControllerCompany.LoadCompanyData(lCompany, 3, true);
                Assert.Equal(new[] { "neu@acme.at" }, lCompany.CompanyMailAddresses.Select(m => m.Address));
            }
        }

        [Fact]
        public void UpdateCompany_UnknownId_IsRefusedWithAMessage()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // A negative ID that the test expects no company to have.
                var lResult = XControllerCompany.UpdateCompany(lGraph.Environment, lContext, -4711, new Company { CompanyShort = "X" });
                Assert.False(lResult.Item1);
                // The refusal message is expected to contain the ID exactly as passed.
                Assert.Equal("Unable to find company with ID -4711!", lResult.Item2);
            }
        }

        /// <summary>
        /// Checks name availability, numbering of a taken short name, refusal to copy a project
        /// entry whose short name is already used centrally, and cutting of overlong names.
        /// </summary>
        [Fact]
        public void ShortNames_ATakenNameIsNumbered_LongNamesAreCut_AndACopyFromAProjectEntryWithATakenNameIsRefused()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                string lShort = Graph.Unique("Bau");
                int lCompanyId = AddCompany(lGraph, lContext, lShort);
                // The short name was just stored, so without an ID to exclude it counts as taken.
                Assert.False(Company.CheckNameIsAvailable(lShort, lContext));
                // Passing the company's own ID excludes that company from the check, which is what
                // lets an update keep its unchanged name.
                Assert.True(Company.CheckNameIsAvailable(lShort, lContext, lCompanyId));
                // A taken name gets a space and a number appended, so "Bau" becomes "Bau 1" when
                // "Bau" is used.
                Assert.Equal(lShort + " 1", Company.GenerateShortName(lShort, lContext));
                // The project entry carries the taken short name, so no company is created and
                // null comes back.
                Assert.Null(Company.CreateCompanyFromCompanyProjectDataObject(lGraph.Environment, lContext, new CompanyProjectData { CompanyShort = lShort }));
                var lData = new CompanyProjectData { CompanyShort = lShort + "N", CompanyLong = "Neu GmbH" };
                lData.CompanyProjectDataTelephones.Add(new CompanyProjectDataTelephone { Number = "5", Type = PhoneNumberType.Main, IsDefault = true });
                // With a free short name the copy is built, and its phones come from the project
                // entry's phone collection.
                var lCopy = Company.CreateCompanyFromCompanyProjectDataObject(lGraph.Environment, lContext, lData);
                Assert.Equal(lShort + "N", lCopy.CompanyShort);
                Assert.Equal(new[] { "5" }, lCopy.CompanyTelephones.Select(t => t.Number));

                // über 30 Zeichen: beim letzten ganzen Wort abgeschnitten, ohne Leerzeichen am Ende
                Assert.Equal("Johann Sebastian", Company.GenerateShortName("Johann Sebastian B Bachmannsdorfer", lContext));
                // The employee generator, which also takes the company ID, is expected to cut the
                // same overlong name in the same way as the company generator.
                Assert.Equal("Johann Sebastian", Employee.GenerateShortName("Johann Sebastian B Bachmannsdorfer", lCompanyId, lContext));
            }
        }

        #endregion

        #region zentrale Personen

        /// <summary>
        /// Adds a person with mail, phone and function, updates names and mail, then reloads
        /// through a second context and checks what changed and what was kept.
        /// </summary>
        [Fact]
        public void AddEmployee_UpdateEmployee_LoadEmployee()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                int lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Firma"));
                // CompanyID is set only on the new object; the update object below leaves it out.
                var lNew = new Employee { EmployeeShort = "MM", EmployeeFirstName = "Max", EmployeeLastName = "Muster", CompanyID = lCompanyId };
                lNew.EmployeeMailAddresses.Add(new EmployeeMailAddress { Address = "max@firma.at", Type = EmailAddressType.Work, IsDefault = true });
                lNew.EmployeeTelephones.Add(new EmployeeTelephone { Number = "0664 1", Type = PhoneNumberType.Mobile, IsDefault = true });
                lNew.EmployeeFunctions.Add(new EmployeeFunction { FunctionID = NewFunction(lContext, FunctionType.Employee), IsDefault = true });
                var lResult = XControllerEmployee.AddEmployee(lGraph.Environment, lContext, lNew);
                Assert.True(lResult.Item1, lResult.Item2);
                // Exactly one EmployeeFunction row is expected for the new person, as for
                // companies.
                Assert.Single(lContext.EmployeeFunctions.Where(f => f.EmployeeID == lResult.Item3).ToList());

                // The update passes a new first name and mail address but no phones, which the
                // reload checks against.
                var lUpdate = new Employee { Guid = Guid.NewGuid(), EmployeeShort = "MM", EmployeeFirstName = "Maximilian", EmployeeLastName = "Muster" };
                lUpdate.EmployeeMailAddresses.Add(new EmployeeMailAddress { Address = "maximilian@firma.at", Type = EmailAddressType.Work, IsDefault = true });
                var lUpdated = XControllerEmployee.UpdateEmployee(lGraph.Environment, lContext, lResult.Item3, lUpdate);
                Assert.True(lUpdated.Item1, lUpdated.Item2);

                // A second context opened while the first is still in use reads what the update
                // stored, not the first context's tracked instance.
                using (var lOther = Store.Context())
                {
                    var lEmployee = XControllerEmployee.LoadEmployee(lOther, lResult.Item3);
                    Assert.Equal("Maximilian", lEmployee.EmployeeFirstName);
                    // The company link survives although the update object had no CompanyID.
                    Assert.Equal(lCompanyId, lEmployee.CompanyID);
                    // Here the loaded mail list also contains rows marked IsDeleted, so only
                    // undeleted ones are compared.
                    Assert.Equal(new[] { "maximilian@firma.at" }, lEmployee.EmployeeMailAddresses.Where(m => !m.IsDeleted).Select(m => m.Address));
                    // The update sent no phones, so every phone of the person is expected to be
                    // marked IsDeleted rather than still active.
                    Assert.DoesNotContain(lEmployee.EmployeeTelephones, t => !t.IsDeleted);
                }
                // The same update object is reused with an ID no person has, and the update must
                // fail.
                Assert.False(XControllerEmployee.UpdateEmployee(lGraph.Environment, lContext, -4711, lUpdate).Item1);
            }
        }

        /// <summary>
        /// Copies a person from one company to another and checks that mail, phone, function and
        /// attribute value come along to the new record.
        /// </summary>
        [Fact]
        public void AddEmployeeToCompany_CopiesMailAddressesPhonesFunctionsAndAttributes()
        {
            // The user is logged in first; AddEmployeeToCompany gets neither an environment nor a
            // context from the test.
            var lGraph = LoggedIn(Graph.NewProject());
            int lTargetId, lSourceId;
            using (var lContext = Store.Context())
            {
                lTargetId = AddCompany(lGraph, lContext, Graph.Unique("Ziel"));
                lSourceId = AddEmployee(lGraph, lContext, AddCompany(lGraph, lContext, Graph.Unique("Quelle")), "HB");
                // The function and attribute value are added straight through the context, so
                // CreationDate has to be set by hand here.
                lContext.EmployeeFunctions.Add(new EmployeeFunction { EmployeeID = lSourceId, FunctionID = NewFunction(lContext, FunctionType.Employee), IsDefault = true, CreationDate = DateTime.Now });
                lContext.EmployeeAttributeValues.Add(new EmployeeAttributeValue { EmployeeID = lSourceId, AttributeID = NewAttribute(lContext), Value = "blau", CreationDate = DateTime.Now });
                lContext.SaveChanges();
            }

            // The copy runs through OnUiThread so it executes under a WinForms synchronization
            // context on an STA thread.
            Tuple<ReturnCode, Employee> lResult = OnUiThread(() => XControllerDuplicate.AddEmployeeToCompany(lTargetId, lSourceId, includePrivateData: false));

            Assert.Equal(ReturnCode.Success, lResult.Item1);
            using (var lContext = Store.Context())
            {
                // Item2 is the copied person; its ID is used to read every copied child row from a
                // fresh context.
                int lCopyId = lResult.Item2.EmployeeID;
                Assert.Equal(lTargetId, lContext.Employees.Find(lCopyId).CompanyID);
                // The copy keeps the work mail address AddEmployee built from the short name in
                // lower case.
                Assert.Equal(new[] { "hb@firma.at" }, lContext.EmployeeMailAddresses.Where(m => m.EmployeeID == lCopyId).Select(m => m.Address).ToArray());
                Assert.Equal(new[] { "0664 2" }, lContext.EmployeeTelephones.Where(t => t.EmployeeID == lCopyId).Select(t => t.Number).ToArray());
                Assert.Single(lContext.EmployeeFunctions.Where(f => f.EmployeeID == lCopyId).ToList());
                Assert.Equal(new[] { "blau" }, lContext.EmployeeAttributeValues.Where(a => a.EmployeeID == lCopyId).Select(a => a.Value).ToArray());
            }
        }

        /// <summary>
        /// Checks that a refresh picks up attribute values saved through another context and that
        /// unknown IDs give a false result with a specific error status.
        /// </summary>
        [Fact]
        public void RefreshEmployee_ReadsAttributeValuesSavedElsewhere_AndUnknownIdsGiveAnErrorStatus()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                int lEmployeeId = AddEmployee(lGraph, lContext, AddCompany(lGraph, lContext, Graph.Unique("Firma")), "AV");
                // Find makes the first context track the person before the refresh.
                var lEmployee = lContext.Employees.Find(lEmployeeId);
                using (var lOther = Store.Context())
                {
                    // The attribute value is written through a separate context, so the first
                    // context does not know it until the refresh reloads it.
                    lOther.EmployeeAttributeValues.Add(new EmployeeAttributeValue { EmployeeID = lEmployeeId, AttributeID = NewAttribute(lOther), Value = "rot", CreationDate = DateTime.Now });
                    lOther.SaveChanges();
                }

                Assert.True(XControllerSave.RefreshEmployeeWithAllLayersFromContext(lGraph.Environment, lEmployeeId, lContext, out Employee lRefreshed, out Status_EmployeeSaving lStatus));
                Assert.Equal(Status_EmployeeSaving.NoErrors, lStatus);
                // The refresh is expected to update and return the instance the context already
                // tracks, not a new object.
                Assert.Same(lEmployee, lRefreshed);
                Assert.Equal(new[] { "rot" }, lRefreshed.EmployeeAttributeValues.Select(a => a.Value));

                // An unknown ID returns false and sets the fetching error status.
                Assert.False(XControllerSave.RefreshEmployeeWithAllLayersFromContext(lGraph.Environment, -4711, lContext, out lRefreshed, out lStatus));
                Assert.Equal(Status_EmployeeSaving.Error_FetchingEmployeeFromDatabase, lStatus);
                // The project data variant reports an unknown ID through its own status; the
                // central status is not checked here.
                Assert.False(XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext(lGraph.Environment, -4711, lContext, out EmployeeProjectData lData, out Status_EmployeeProjectDataSaving lStatusProjectData, out lStatus));
                Assert.Equal(Status_EmployeeProjectDataSaving.Error_FetchingEmployeeProjectDataFromDatabase, lStatusProjectData);
            }
        }

        #endregion

        #region Projekt-Adressbuch

        /// <summary>
        /// Creates project entries from a central company and person, checks the links back to
        /// them, then refreshes the project person in a new context and expects the central data to
        /// be reachable.
        /// </summary>
        [Fact]
        public void ProjectEntriesCreatedFromCentralEntries_AreLinkedToThem_AndRefreshLoadsTheCentralEmployee()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                int lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Zentral"));
                int lEmployeeId = AddEmployee(lGraph, lContext, lCompanyId, "ZE");
                var lCompanyData = CompanyProjectData.CreateCompanyProjectDataFromCompany(lGraph.Environment, lContext, lContext.Companies.Find(lCompanyId), lGraph.ProjectID);
                // The project person is attached to the project company created one line earlier,
                // through its CompanyProjectDataID.
                var lEmployeeData = EmployeeProjectData.CreateEmployeeProjectDataFromEmployee(lGraph.Environment, lContext, lContext.Employees.Find(lEmployeeId), lGraph.ProjectID, lCompanyData.CompanyProjectDataID);

                // A key above zero shows the project company row was saved and got its generated
                // ID.
                Assert.True(lCompanyData.CompanyProjectDataID > 0);
                Assert.Equal(lCompanyId, lContext.CompanyProjectData.Find(lCompanyData.CompanyProjectDataID).CompanyID);
                Assert.Equal(lEmployeeId, lContext.EmployeeProjectData.Find(lEmployeeData.EmployeeProjectDataID).EmployeeID);
            }
            using (var lContext = Store.Context())
            {
                // Single also asserts that the project holds exactly one project person.
                int lDataId = lContext.EmployeeProjectData.Where(e => e.ProjectID == lGraph.ProjectID).Single().EmployeeProjectDataID;
                // The result is discarded; the call only makes this context track the row before
                // the refresh works on it.
                lContext.EmployeeProjectData.Find(lDataId);
                Assert.True(XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext(lGraph.Environment, lDataId, lContext, out EmployeeProjectData lData, out Status_EmployeeProjectDataSaving lStatus, out Status_EmployeeSaving lStatusCentral));
                Assert.Equal("ZE", lData.Employee.EmployeeShort);
                // The mail address of the central person is expected on the project person after
                // the refresh.
                Assert.Equal(new[] { "ze@firma.at" }, lData.EmployeeMailAddresses.Select(m => m.Address));
            }
        }

        /// <summary>
        /// Adds project-only entries with no central company or person, updates them, saves a
        /// sorting number and a display format, and reloads everything in another context.
        /// </summary>
        [Fact]
        public void ProjectOnlyEntries_AddUpdateLoad_AndSortingNumbersAreSaved()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lNewCompany = new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "PF", CompanyLong = "Projektfirma", Guid = Guid.NewGuid() };
                lNewCompany.CompanyProjectDataMailAddresses.Add(new CompanyProjectDataMailAddress { Address = "a@pf.at", Type = EmailAddressType.Main });
                // Merkmalswert, der sein Merkmal nur als Objekt mitbringt (ohne AttributeID)
                var lAttribute = lContext.Attributes.Find(NewAttribute(lContext));
                // Only the Attribute object is set, not AttributeID; the stored row is expected to
                // carry the attribute's ID anyway.
                lNewCompany.CompanyProjectDataAttributeValues.Add(new CompanyAttributeValue { Attribute = lAttribute, Value = "grün" });
                var lCompany = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, lNewCompany);
                Assert.True(lCompany.Item1, lCompany.Item2);
                Assert.Equal(lAttribute.AttributeID, lContext.CompanyAttributeValues.Single(a => a.CompanyProjectDataID == lCompany.Item3).AttributeID);

                // The person is attached to the project company through the ID returned by the
                // add.
                var lNewEmployee = new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lCompany.Item3, EmployeeShort = "PP", EmployeeLastName = "Projekt" };
                var lEmployee = XControllerEmployeeProjectData.AddEmployeeProjectData(lGraph.Environment, lContext, lNewEmployee);
                Assert.True(lEmployee.Item1, lEmployee.Item2);

                // The update changes only the long name; the reload checks it.
                var lUpdate = new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "PF", CompanyLong = "Projektfirma neu", Guid = Guid.NewGuid() };
                var lUpdated = XControllerCompanyProjectData.UpdateCompanyProjectData(lGraph.Environment, lContext, lCompany.Item3, lUpdate);
                Assert.True(lUpdated.Item1, lUpdated.Item2);
                // ohne zentrale Person gibt es kein Standardbild, das übernommen werden kann
                var lEmployeeUpdated = XControllerEmployeeProjectData.UpdateEmployeeProjectData(lGraph.Environment, lContext, lContext.Projects.Find(lGraph.ProjectID), lEmployee.Item3,
                    new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lCompany.Item3, EmployeeShort = "PP", EmployeeLastName = "Projekt", UseStandardEmployeeImage = true });
                Assert.True(lEmployeeUpdated.Item1, lEmployeeUpdated.Item2);

                // Each tuple pairs a project company ID with its new sorting number, here 7.
                Assert.True(XControllerSave.SaveCompanyProjectDataSortingNumbers(lGraph.Environment, new List<Tuple<int, int>> { Tuple.Create(lCompany.Item3, 7) }, lContext));
                // eigenes Anzeigeformat der Person
                lContext.EmployeeProjectData.Find(lEmployee.Item3).EmployeeDisplayFormat = "{2}, {1}";
                // The display format is set on the tracked entity and stored directly, outside the
                // controllers.
                lContext.SaveChanges();

                using (var lOther = Store.Context())
                {
                    // Loading the project company in another context must also bring its project
                    // persons, checked by their short names.
                    var lLoaded = XControllerCompanyProjectData.LoadCompanyProjectData(lOther, lCompany.Item3);
                    Assert.Equal("Projektfirma neu", lLoaded.CompanyLong);
                    Assert.Equal(7, lLoaded.SortingNumber);
                    Assert.Equal(new[] { "PP" }, lLoaded.EmployeeProjectData.Select(e => e.EmployeeShort));
                    var lLoadedEmployee = XControllerEmployeeProjectData.LoadEmployeeProjectData(lOther, lOther.Projects.Find(lGraph.ProjectID), lEmployee.Item3);
                    Assert.Equal("Projekt", lLoadedEmployee.EmployeeLastName);
                    Assert.Equal("{2}, {1}", lLoadedEmployee.EmployeeDisplayFormat);
                }
                // An ID no project company has must make the update fail.
                Assert.False(XControllerCompanyProjectData.UpdateCompanyProjectData(lGraph.Environment, lContext, -4711, lUpdate).Item1);
            }
        }

        /// <summary>
        /// Makes a project person the meeting leader of a report and checks that neither that
        /// person nor its company can be deleted, with the reasons returned as message parts.
        /// </summary>
        [Fact]
        public void APersonLeadingAMeeting_CannotBeDeleted_NorItsCompany_AndTheMessagePartsSayWhy()
        {
            // NewReportItem is used because this test needs a report whose meeting leader can be
            // set.
            var lGraph = Graph.NewReportItem();
            int lCompanyDataId, lEmployeeDataId;
            using (var lContext = Store.Context())
            {
                int lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Leiter"));
                var lCompanyData = CompanyProjectData.CreateCompanyProjectDataFromCompany(lGraph.Environment, lContext, lContext.Companies.Find(lCompanyId), lGraph.ProjectID);
                var lEmployeeData = EmployeeProjectData.CreateEmployeeProjectDataFromEmployee(lGraph.Environment, lContext, lContext.Employees.Find(AddEmployee(lGraph, lContext, lCompanyId, "BL")), lGraph.ProjectID, lCompanyData.CompanyProjectDataID);
                lCompanyDataId = lCompanyData.CompanyProjectDataID;
                lEmployeeDataId = lEmployeeData.EmployeeProjectDataID;
                // The report points to the project person through MeetingLeaderID, which is what
                // blocks the delete.
                lContext.Reports.Find(lGraph.ReportID).MeetingLeaderID = lEmployeeDataId;
                lContext.SaveChanges();

                Assert.False(AddressBookStatics.CanDeleteEmployeeProjectData(lEmployeeDataId, lContext, out List<string> lParts));
                // The reason comes back as the single part "AsInReports".
                Assert.Equal(new[] { "AsInReports" }, lParts);
                Assert.False(XControllerEmployeeProjectData.IsEmployeeInUse(lContext, lEmployeeDataId));  // liefert laut Beschreibung "nicht verwendet"
                Assert.False(AddressBookStatics.CanDeleteCompanyProjectData(lCompanyDataId, lContext, out lParts));
                // The company is blocked because it still holds a person, reported as
                // "AsEmployeesHolder".
                Assert.Equal(new[] { "AsEmployeesHolder" }, lParts);
                // With the extra false argument the same check allows deleting the company, so the
                // employee-holder reason depends on that flag.
                Assert.True(AddressBookStatics.CanDeleteCompanyProjectData(lCompanyDataId, lContext, out lParts, false));
                // The central company counts as used in the project through its project entry.
                Assert.True(lContext.Companies.Find(lCompanyId).IsUsedInProject(lContext, lGraph.ProjectID, true));
                Assert.True(lContext.EmployeeProjectData.Find(lEmployeeDataId).IsUsedInProject(lContext));
            }
        }

        /// <summary>
        /// Deletes a project person and its project company, then checks that the rows are hidden
        /// by the default filters but still present and marked deleted.
        /// </summary>
        [Fact]
        public void DeleteEmployeeProjectData_MarksItDeleted()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                var lCompany = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "DF", Guid = Guid.NewGuid() });
                var lEmployee = XControllerEmployeeProjectData.AddEmployeeProjectData(lGraph.Environment, lContext, new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lCompany.Item3, EmployeeShort = "DP" });
                Assert.True(XControllerEmployeeProjectData.IsEmployeeInUse(lContext, lEmployee.Item3));
                Assert.True(XControllerEmployeeProjectData.DeleteEmployeeProjectData(lGraph.Environment, lContext, lContext.EmployeeProjectData.Find(lEmployee.Item3)));
                // The result of deleting the project company is not checked; the next block only
                // expects it to be hidden.
                XControllerCompanyProjectData.DeleteCompanyProjectData(lGraph.Environment, lContext, lContext.CompanyProjectData.Find(lCompany.Item3));
            }
            using (var lContext = Store.Context())
            {
                // With the dynamic filters active, neither the deleted person nor the deleted
                // company of this project is returned.
                Assert.Empty(lContext.EmployeeProjectData.Where(e => e.ProjectID == lGraph.ProjectID).ToList());
                Assert.Empty(lContext.CompanyProjectData.Where(e => e.ProjectID == lGraph.ProjectID).ToList());
                // Turning off the EntityFramework.DynamicFilters filters makes rows the filters
                // hide visible again.
                lContext.DisableAllFilters();
                // The person row still exists and carries IsDeleted, so the delete only marks it.
                Assert.True(lContext.EmployeeProjectData.Single(e => e.ProjectID == lGraph.ProjectID).IsDeleted);
            }
        }

        #endregion

        #region Funktionen

        /// <summary>
        /// Adds a central function, checks that a second add with the same short name is refused,
        /// that adding over an archived one restores it instead of creating a row, and that delete
        /// works by ID.
        /// </summary>
        [Fact]
        public void AddFunction_ASecondCallIsRefused_AnArchivedOneIsRestored_AndDeleteMarksItDeleted()
        {
            // The login matters here: the stored function's CreatedByID is expected to be the
            // logged-in user.
            var lGraph = LoggedIn(Graph.NewProject());
            using (var lContext = Store.Context())
            {
                string lShort = Graph.Unique("PL");
                Assert.True(XControllerFunction.AddFunction(lContext, lShort, "Projektleiter", FunctionType.Employee, 0, true).Item1);
                var lFunction = lContext.Functions.Single(f => f.FunctionShort == lShort);
                // A null ProjectID marks the function as central rather than owned by a project.
                Assert.Null(lFunction.ProjectID);
                Assert.Equal(lGraph.User.UserID, lFunction.CreatedByID);

                var lAgain = XControllerFunction.AddFunction(lContext, lShort, "Projektleiter", FunctionType.Employee, 0, true);
                // A second add with the same short name returns false and this exact message.
                Assert.Equal(Tuple.Create(false, "Function with Short '" + lShort + "' already exists!"), lAgain);

                lFunction.IsArchived = true;
                lContext.SaveChanges();
                // The archived function blocks no new add; the same short name succeeds again.
                Assert.True(XControllerFunction.AddFunction(lContext, lShort, "Projektleiter", FunctionType.Employee, 0, true).Item1);
                // Still one row with this short name, so the archived function was reused rather
                // than a new one added.
                Assert.Single(lContext.Functions.Where(f => f.FunctionShort == lShort).ToList());
                // GetDatabaseValues reads the stored row, so this checks the value saved in the
                // database rather than the tracked lFunction instance.
                Assert.False(lContext.Entry(lFunction).GetDatabaseValues().GetValue<bool>(nameof(Function.IsArchived)));

                Assert.True(XControllerFunction.DeleteFunction(lContext, lFunction.FunctionID).Item1);
                // An unknown ID returns false with a message naming that ID.
                Assert.Equal(Tuple.Create(false, "Function with ID -4711 not found!"), XControllerFunction.DeleteFunction(lContext, -4711));
            }
        }

        /// <summary>
        /// Uses a central function on a project person, checks that deleting it is refused, then
        /// disconnects it and expects the project to get its own copy, after which the delete
        /// succeeds.
        /// </summary>
        [Fact]
        public void AFunctionInUse_IsNotDeleted_AndDisconnectGivesTheProjectItsOwnFunction()
        {
            var lGraph = LoggedIn(Graph.NewProject());
            using (var lContext = Store.Context())
            {
                int lFunctionId = NewFunction(lContext, FunctionType.Employee);
                var lCompany = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "FF", Guid = Guid.NewGuid() });
                var lNew = new EmployeeProjectData { ProjectID = lGraph.ProjectID, CompanyProjectDataID = lCompany.Item3, EmployeeShort = "FP" };
                // The function link is added to the project person's collection before the add, so
                // the add stores it.
                lNew.EmployeeProjectDataFunctions.Add(new EmployeeFunction { FunctionID = lFunctionId });
                var lEmployee = XControllerEmployeeProjectData.AddEmployeeProjectData(lGraph.Environment, lContext, lNew);
                Assert.True(lEmployee.Item1, lEmployee.Item2);

                // While the project person still uses the central function, the delete returns
                // false with this message.
                Assert.Equal(Tuple.Create(false, "Unable to disconnect functions!"), XControllerFunction.DeleteFunction(lContext, lFunctionId));

                var lFunction = lContext.Functions.Find(lFunctionId);
                Assert.True(XControllerFunction.DisconnectFunctions(lContext, lFunction));
                // The link of the project person now points to another function row.
                var lUse = lContext.EmployeeFunctions.Single(f => f.EmployeeProjectDataID == lEmployee.Item3);
                var lProjectFunction = lContext.Functions.Find(lUse.FunctionID);
                // The new function belongs to the project and keeps the central short name, so the
                // person's function still reads the same.
                Assert.Equal(lGraph.ProjectID, lProjectFunction.ProjectID);
                Assert.Equal(lFunction.FunctionShort, lProjectFunction.FunctionShort);
                Assert.True(XControllerFunction.DeleteFunction(lContext, lFunctionId).Item1);
            }
        }

        #endregion

        #region Nachschlagen

        /// <summary>
        /// Checks that the sorted project list puts companies in order of short name, each followed
        /// by its own persons in order of short name.
        /// </summary>
        [Fact]
        public void GetEntitiesProjectDatasSorted_ListsEachCompanyFollowedByItsEmployees()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // The persons are added as B2 then B1 and this company before A-Firma, so the
                // expected order shows sorting and not insertion order.
                int lB = AddProjectCompany(lGraph, lContext, "B-Firma", "B2", "B1");
                int lA = AddProjectCompany(lGraph, lContext, "A-Firma", "A1");

                var lItems = GridItemAddress.GetEntitiesProjectDatasSorted(lContext, lGraph.ProjectID, false);

                // Each item holds either a project company or a project person, so the short name
                // is read from whichever type it is.
                Assert.Equal(new[] { "A-Firma", "A1", "B-Firma", "B1", "B2" }, lItems.Select(i => i.Entity is CompanyProjectData c ? c.CompanyShort : ((EmployeeProjectData)i.Entity).EmployeeShort));
                // The first item is a company and the second one of its persons, shown by their
                // WatchEntityType values.
                Assert.Equal(new[] { TaskEntityType.CompanyProjectData, TaskEntityType.EmployeeProjectData }, lItems.Take(2).Select(i => i.WatchEntityType).ToArray());
            }
        }

        /// <summary>
        /// Checks that the two bulk loaders put project entries and central entries with their
        /// related data into a fresh context.
        /// </summary>
        [Fact]
        public void LoadAllViable_PutsTheProjectAddressBookAndTheCentralEntriesIntoTheContext()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId, lEmployeeId;
            using (var lContext = Store.Context())
            {
                lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Cache"));
                lEmployeeId = AddEmployee(lGraph, lContext, lCompanyId, "CE");
                var lCompanyData = CompanyProjectData.CreateCompanyProjectDataFromCompany(lGraph.Environment, lContext, lContext.Companies.Find(lCompanyId), lGraph.ProjectID);
                EmployeeProjectData.CreateEmployeeProjectDataFromEmployee(lGraph.Environment, lContext, lContext.Employees.Find(lEmployeeId), lGraph.ProjectID, lCompanyData.CompanyProjectDataID);
            }
            using (var lContext = Store.Context())
            {
                XControllerDataLoad.LoadAllViableCompanyAndEmployeeProjectDatasFromContext(lGraph.Environment, lGraph.ProjectID, lContext, false);
                // DbSet.Local holds only entities the context already tracks, so finding the row
                // here shows the loader brought it in.
                var lData = lContext.EmployeeProjectData.Local.Single(e => e.ProjectID == lGraph.ProjectID);
                Assert.Equal(lEmployeeId, lData.Employee.EmployeeID);
                Assert.Equal(new[] { "ce@firma.at" }, lData.Employee.EmployeeMailAddresses.Select(m => m.Address));
                // The project person's company entry leads to the central company as well.
                Assert.Equal(lCompanyId, lData.CompanyProjectData.Company.CompanyID);
            }
            using (var lContext = Store.Context())
            {
                XControllerDataLoad.LoadAllViableCompanyAndEmployeesFromContext(lGraph.Environment, lContext, false);
                var lCompany = lContext.Companies.Local.Single(c => c.CompanyID == lCompanyId);
                // After loading the central data, the company is tracked and its person is
                // reachable through Employees.
                Assert.Equal(new[] { "CE" }, lCompany.Employees.Select(e => e.EmployeeShort));
                Assert.Equal(new[] { "ce@firma.at" }, lCompany.Employees.Single().EmployeeMailAddresses.Select(m => m.Address));
            }
        }

        /// <summary>
        /// Adds a watcher on a person and another on its company, then checks which users each
        /// lookup finds.
        /// </summary>
        [Fact]
        public void GetAllAssignedUsers_FindsWatchersOfTheCompanyAndOfItsEmployees()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                int lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Watch"));
                int lEmployeeId = AddEmployee(lGraph, lContext, lCompanyId, "WE");
                var lOtherUser = Graph.NewUser();
                // The logged-in user watches the person and the second user the company, both as
                // user entries.
                lContext.TaskWatchItems.Add(new TaskWatchItem { UserID = lGraph.User.UserID, EntityIsUser = true, EmployeeID = lEmployeeId, CreationDate = DateTime.Now });
                lContext.TaskWatchItems.Add(new TaskWatchItem { UserID = lOtherUser.UserID, EntityIsUser = true, CompanyID = lCompanyId, CreationDate = DateTime.Now });
                lContext.SaveChanges();

                // For the person, only the watcher of that person is expected.
                Assert.Equal(new[] { lGraph.User.UserName }, XControllerDataLoad.GetAllAssignedUsersForEmployee(lEmployeeId, lContext).Select(w => w.User.UserName));
                // For the company, both users are expected, so the company lookup also takes in
                // watchers of its persons; both sides are sorted because the result order is not
                // fixed.
                Assert.Equal(new[] { lGraph.User.UserID, lOtherUser.UserID }.OrderBy(i => i), XControllerDataLoad.GetAllAssignedUsersForCompany(lCompanyId, lContext).Select(w => w.UserID).OrderBy(i => i));
            }
        }

        #endregion

        #region Adressbuch bereinigen

        /// <summary>
        /// Gives a company two default mail addresses and no default phone, runs the correction,
        /// and expects exactly one default of each.
        /// </summary>
        [Fact]
        public void CheckAndCorrectStandards_LeavesExactlyOneStandardMailAddressAndPhoneNumber()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId;
            using (var lContext = Store.Context())
            {
                lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Std"));
                lContext.CompanyMailAddresses.Add(new CompanyMailAddress { CompanyID = lCompanyId, Address = "a@std.at", Type = EmailAddressType.Main, IsDefault = true, CreationDate = DateTime.Now });
                // Both addresses are default, one of type Main and one of type Department; only
                // the Main one is expected to stay default.
                lContext.CompanyMailAddresses.Add(new CompanyMailAddress { CompanyID = lCompanyId, Address = "b@std.at", Type = EmailAddressType.Department, IsDefault = true, CreationDate = DateTime.Now });
                lContext.CompanyTelephones.Add(new CompanyTelephone { CompanyID = lCompanyId, Number = "1", Type = PhoneNumberType.Fax, CreationDate = DateTime.Now });
                // Neither phone is default; after the correction the Main number is expected to be
                // the only default, not the Fax.
                lContext.CompanyTelephones.Add(new CompanyTelephone { CompanyID = lCompanyId, Number = "2", Type = PhoneNumberType.Main, CreationDate = DateTime.Now });
                lContext.SaveChanges();
            }
            using (var lContext = Store.Context())
            {
                // The correction runs in its own context and nothing is saved in this block, so
                // the correction must store its changes itself.
                AddressBookStatics.CheckAndCorrectStandardsInMailAddressesAndPhoneNumbers(lContext);
            }
            using (var lContext = Store.Context())
            {
                Assert.Equal(new[] { "a@std.at" }, lContext.CompanyMailAddresses.Where(m => m.CompanyID == lCompanyId && m.IsDefault).Select(m => m.Address).ToArray());
                Assert.Equal(new[] { "2" }, lContext.CompanyTelephones.Where(t => t.CompanyID == lCompanyId && t.IsDefault).Select(t => t.Number).ToArray());
            }
        }

        /// <summary>
        /// Stores a company mail address of a private type and a person's phone of a plain fax
        /// type, and expects the correction to map them to company and work types.
        /// </summary>
        [Fact]
        public void CheckAndCorrectMailAddressesAndPhoneNumbers_GivesCompaniesMainAndPersonsWorkTypes()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId, lEmployeeId;
            using (var lContext = Store.Context())
            {
                lCompanyId = AddCompany(lGraph, lContext, Graph.Unique("Typ"));
                lEmployeeId = AddEmployee(lGraph, lContext, lCompanyId, "TY");
                lContext.CompanyMailAddresses.Add(new CompanyMailAddress { CompanyID = lCompanyId, Address = "p@typ.at", Type = EmailAddressType.Private, CreationDate = DateTime.Now });
                // The number is needed in the check below because AddEmployee already gave this
                // person a mobile phone.
                lContext.EmployeeTelephones.Add(new EmployeeTelephone { EmployeeID = lEmployeeId, Number = "9", Type = PhoneNumberType.Fax, CreationDate = DateTime.Now });
                lContext.SaveChanges();
            }
            using (var lContext = Store.Context())
            {
                AddressBookStatics.CheckAndCorrectMailAddressesAndPhoneNumbers(lContext);
                // A company address of type Private is expected to become Main.
                Assert.Equal(EmailAddressType.Main, lContext.CompanyMailAddresses.Single(m => m.CompanyID == lCompanyId).Type);
                // A person's Fax number is expected to become WorkFax.
                Assert.Equal(PhoneNumberType.WorkFax, lContext.EmployeeTelephones.Single(t => t.EmployeeID == lEmployeeId && t.Number == "9").Type);
            }
        }

        /// <summary>
        /// Stores a project company with a doubled mail address and a doubled phone, runs the fix,
        /// and expects one of each doubled entry to remain and the run to be recorded.
        /// </summary>
        [Fact]
        public void FixDoublePhonesAndMails_KeepsOneOfEachDoubledEntry_AndRecordsThatTheFixRan()
        {
            var lGraph = Graph.NewProject();
            int lCompanyId;
            using (var lContext = Store.Context())
            {
                var lNew = new CompanyProjectData { ProjectID = lGraph.ProjectID, CompanyShort = "Doppel", Guid = Guid.NewGuid() };
                lNew.CompanyProjectDataMailAddresses.Add(new CompanyProjectDataMailAddress { Address = "a@doppel.at", Type = EmailAddressType.Main, IsDefault = true });
                lNew.CompanyProjectDataMailAddresses.Add(new CompanyProjectDataMailAddress { Address = "a@doppel.at", Type = EmailAddressType.Main, IsDefault = true });
                lNew.CompanyProjectDataTelephones.Add(new CompanyProjectDataTelephone { Number = "1", Type = PhoneNumberType.Main, IsDefault = true });
                lNew.CompanyProjectDataTelephones.Add(new CompanyProjectDataTelephone { Number = "1", Type = PhoneNumberType.Main, IsDefault = true });
                // A third, different phone shows that only doubled entries are removed.
                lNew.CompanyProjectDataTelephones.Add(new CompanyProjectDataTelephone { Number = "2", Type = PhoneNumberType.Fax });
                lCompanyId = XControllerCompanyProjectData.AddCompanyProjectData(lGraph.Environment, lContext, lNew).Item3;

                // The project ID is passed for both ID parameters.
                Assert.True(XControllerFixes.FixDoublePhonesAndMails(lGraph.ProjectID, lGraph.ProjectID, lContext));
                // After running, the fix leaves a key with this name for the project, which
                // KeyExists finds.
                Assert.True(TableUpgrade.KeyExists("FixDoubleMailAddressesTelephoneNumbers", lGraph.ProjectID, lContext));
            }
            using (var lContext = Store.Context())
            {
                Assert.Single(lContext.CompanyProjectDataMailAddresses.Where(m => m.CompanyProjectDataID == lCompanyId).ToList());
                // Of the doubled number one row remains next to the single different one.
                Assert.Equal(new[] { "1", "2" }, lContext.CompanyProjectDataTelephones.Where(t => t.CompanyProjectDataID == lCompanyId).OrderBy(t => t.Number).Select(t => t.Number).ToArray());
            }
        }

        #endregion

        #region Hilfen

        // Meldet den Benutzer an wie die Hauptanwendung (setzt RightsManager.CurrentUser)
        private static Graph.Ids LoggedIn(Graph.Ids aGraph)
        {
            // The login result is asserted with the status text as the failure message, so a
            // failed login stops the test before any controller call.
            Assert.True(LoginManager.Login_GartetixUserWithAuth(RightsManager.UserEnvironment, aGraph.User.UserName, "", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lStatus), lStatus.ToString());
            return aGraph;
        }

        /// <summary>
        /// Adds a central company whose long name is the short name plus a suffix and returns its
        /// new ID, failing the test with the controller's message if the add is refused.
        /// </summary>
        private static int AddCompany(Graph.Ids aGraph, Entities aContext, string aShort)
        {
            var lResult = XControllerCompany.AddCompany(aGraph.Environment, aContext, new Company { CompanyShort = aShort, CompanyLong = aShort + " GmbH" });
            Assert.True(lResult.Item1, lResult.Item2);
            return lResult.Item3;
        }

        // Person mit Arbeits-Mailadresse und privater Handynummer
        private static int AddEmployee(Graph.Ids aGraph, Entities aContext, int aCompanyId, string aShort)
        {
            var lNew = new Employee { EmployeeShort = aShort, EmployeeFirstName = "Vor", EmployeeLastName = aShort, CompanyID = aCompanyId };
            lNew.EmployeeMailAddresses.Add(new EmployeeMailAddress { Address = aShort.ToLower() + "@firma.at", Type = EmailAddressType.Work, IsDefault = true });
            lNew.EmployeeTelephones.Add(new EmployeeTelephone { Number = "0664 2", Type = PhoneNumberType.Mobile, IsDefault = true });
            var lResult = XControllerEmployee.AddEmployee(aGraph.Environment, aContext, lNew);
            Assert.True(lResult.Item1, lResult.Item2);
            return lResult.Item3;
        }

        /// <summary>
        /// Adds a project company and then one project person per short name, in the order given,
        /// and returns the project company's ID.
        /// </summary>
        private static int AddProjectCompany(Graph.Ids aGraph, Entities aContext, string aShort, params string[] aEmployeeShorts)
        {
            var lCompany = XControllerCompanyProjectData.AddCompanyProjectData(aGraph.Environment, aContext, new CompanyProjectData { ProjectID = aGraph.ProjectID, CompanyShort = aShort, Guid = Guid.NewGuid() });
            Assert.True(lCompany.Item1, lCompany.Item2);
            foreach (string lShort in aEmployeeShorts)
            {
                var lEmployee = XControllerEmployeeProjectData.AddEmployeeProjectData(aGraph.Environment, aContext, new EmployeeProjectData { ProjectID = aGraph.ProjectID, CompanyProjectDataID = lCompany.Item3, EmployeeShort = lShort });
                Assert.True(lEmployee.Item1, lEmployee.Item2);
            }
            return lCompany.Item3;
        }

        /// <summary>
        /// Saves the function at once so its generated FunctionID can be returned and used in link
        /// rows.
        /// </summary>
        private static int NewFunction(Entities aContext, FunctionType aType)
        {
            var lFunction = new Function { FunctionShort = Graph.Unique("F"), FunctionLong = "Funktion", FunctionType = aType, CreationDate = DateTime.Now };
            aContext.Functions.Add(lFunction);
            aContext.SaveChanges();
            return lFunction.FunctionID;
        }

        /// <summary>
        /// Saves at once for the same reason; the attribute is marked for persons and uses the
        /// standard data type.
        /// </summary>
        private static int NewAttribute(Entities aContext)
        {
            var lAttribute = new Attribute { AttributeShort = Graph.Unique("A"), AttributeLong = "Farbe", AttributeDataType = AttributeDataType.Standard, IsEmployee = true, CreationDate = DateTime.Now };
            aContext.Attributes.Add(lAttribute);
            aContext.SaveChanges();
            return lAttribute.AttributeID;
        }

        // Führt den Aufruf auf einem Oberflächen-Thread aus, wie in der Hauptanwendung (WinForms-SynchronizationContext)
        private static T OnUiThread<T>(Func<T> aCall)
        {
            // Both locals are captured by the thread lambda; the worker writes them and the caller
            // reads them only after Join returns.
            T lResult = default(T);
            Exception lError = null;
            var lThread = new Thread(() =>
            {
                try
                {
                    // The WinForms context is installed on the new thread before the call, so code
                    // that posts to the current synchronization context finds one.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    lResult = aCall();
                }
                catch (Exception ex) { lError = ex; }
            });
            // The thread must be set to STA before Start; WinForms code needs a single-threaded
            // apartment.
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            // Join waits at most 60 seconds; a hanging call fails the test instead of blocking it.
            Assert.True(lThread.Join(TimeSpan.FromSeconds(60)), "UI-Thread hängt");
            // The original exception becomes the inner exception, so its stack trace stays visible
            // in the test output.
            if (lError != null) throw new Exception("Fehler auf dem UI-Thread", lError);
            return lResult;
        }

        #endregion
    }
}
