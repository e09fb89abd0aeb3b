/*
 * Runs the data layer end to end against a SQL Server Compact file. The store type and file name
 * go into AdminSettings before CurrentState hands out the data store, which is then initialized
 * and checked for migrations. A new user is created and logged in. The resulting
 * CurrentUserEnvironment is passed to the project, collection, report and report item calls that
 * follow. Each later step opens its own Entities context from CurrentState and disposes it at the
 * end of its block. The exit code is 1 if the store cannot be opened or the login fails, otherwise
 * 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Data;

// Beispiel: startet die Datenschicht wie die Hauptanwendung (AdminSettings -> CurrentState -> DataStore -> Entities)
// auf einem SQL-Server-Compact-Speicher im angegebenen Ordner und legt einen Bericht mit einem Berichtspunkt an.
class Program
{
    static int Main(string[] aArgs)
    {
        // Only the first argument is read. Without one, the folder is a fixed subfolder of the
        // temp path, so repeated runs reuse the same .sdf file.
        string lFolder = aArgs.Length > 0 ? aArgs[0] : Path.Combine(Path.GetTempPath(), "gartetix-example");
        Directory.CreateDirectory(lFolder);
        string lFile = Path.Combine(lFolder, "GartetixX.sdf");

        // 1. Speicher öffnen und migrieren
        AdminSettings.DatabaseType = "SqlCE";
        AdminSettings.DatabaseName = lFile;
        DataStore lStore = CurrentState.GetDefaultDataStore(true);
        if (lStore == null) { Console.WriteLine("Datenspeicher konnte nicht geöffnet werden"); return 1; }
        lStore.InitializeDatabase(true);
        // The three counts are only printed, so pending migrations do not stop the run.
        lStore.CheckMigrations(out int lLocal, out int lApplied, out int lPending);
        Console.WriteLine($"Speicher {lFile}: {lLocal} Migrationen, {lApplied} angewandt (mit automatischen Schritten), {lPending} offen");

        // 2. Benutzer anlegen und anmelden
        string lName = "beispiel" + DateTime.Now.Ticks;
        // The ticks suffix on the user name keeps reruns against the same file from reusing a
        // name. The stored password is a salted hash, while the login below receives the plain
        // text "geheim".
        RightsManager.CreateUser(new User { UserName = lName, FullName = "Beispiel", IsActive = true, LastRightsRefresh = DateTime.Now,
                                            Password = Gartetix.GartetixX.Crypto.PasswordHash.CreateHash("geheim") });
        // The Status_Login value is printed before the result is checked, so a failed login still
        // shows its status.
        bool lLoggedIn = LoginManager.Login_GartetixUserWithAuth(RightsManager.UserEnvironment, lName, "geheim", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lLogin);
        Console.WriteLine($"Anmeldung {lName}: {lLogin}");
        if (!lLoggedIn) return 1;
        var lEnvironment = new CurrentUserEnvironment(RightsManager.CurrentUser);

        // 3. globale Korrekturen (sie laufen für den angemeldeten Benutzer)
        using (var lContext = CurrentState.GetDefaultEntities())
            Console.WriteLine($"Globale Korrekturen: {XControllerFixes.ApplyGlobalFixesAndUpdates(lContext, true, out List<ErrorCodes> lErrors)}, Schlüssel {lContext.TableUpgrades.Count()}");

        using (var lContext = CurrentState.GetDefaultEntities())
        {
            // 4. Projekt mit Ordner, Berichtssammlung und Bericht
            var lNewProject = new Project { ProjectShort = "BSP", ProjectLong = "Beispielprojekt", Guid = Guid.NewGuid() };
            // The folder is attached to the new project before AddProject. The next line finds it
            // again by ProjectID rather than through the object, and First throws if no folder row
            // exists.
            lNewProject.Folders.Add(new Folder { FolderShort = "01", FolderLong = "Planung" });
            // Item3 of the returned tuple is taken as the new ID, here and for the report
            // collection below.
            int lProjectId = XControllerProject.AddProject(lEnvironment, lContext, lNewProject).Item3;
            int lFolderId = lContext.Folders.First(f => f.ProjectID == lProjectId).FolderID;
            int lCollectionId = XControllerReportCollection.AddReportCollection(lEnvironment, lContext,
                new ReportCollection { CollectionShort = "BB", CollectionLong = "Baubesprechung", FolderID = lFolderId }).Item3;
            ReportItemStatus.CreateOrGetDefaultStatusSet(lCollectionId, lContext);
            lContext.SaveChanges();
            Report.CreateSuccessorTransaction(lEnvironment, lCollectionId, lContext, out Report lReport);

            // 5. Berichtspunkt mit einer beteiligten Person
            var lSetting = lContext.ReportCollectionSettings.First(s => s.ReportCollection.ReportCollectionID == lCollectionId);
            ReportItem lItem = XControllerSave.SaveNewReportItem(lEnvironment, lReport.ReportID, null, null, null, lSetting, lContext, out Status_ReportItemSaving lItemStatus);
            var lEmployee = new EmployeeProjectData { ProjectID = lProjectId, EmployeeShort = "MM", EmployeeFirstName = "Maria", EmployeeLastName = "Muster",
                                                      DepartmentID = Department.GetDefaultDepartment(lContext).DepartmentID, CreationDate = DateTime.Now,
                                                      CompanyProjectData = new CompanyProjectData { ProjectID = lProjectId, CompanyShort = "ARCH", CompanyLong = "Architekten AG", CreationDate = DateTime.Now } };
            // The employee and its nested company are saved before AddInvolvedToReportItem, so the
            // entity already has its stored key when it is linked to the item.
            lContext.EmployeeProjectData.Add(lEmployee);
            lContext.SaveChanges();
            XControllerSave.AddInvolvedToReportItem(lEnvironment, lItem.ReportItemID, new List<EmployeeProjectData> { lEmployee }, null, lContext, out var lInvolvedStatus);
            Console.WriteLine($"Bericht {lReport.ReportCode}, Punkt {lItem.ReportItemCode}: {lItemStatus}, Beteiligte: {lInvolvedStatus}");
        }

        // 6. was die Datenbank jetzt hält
        using (var lContext = CurrentState.GetDefaultEntities())
        {
            // The counts cover the whole database file, so rows from earlier runs in the same
            // folder are included.
            Console.WriteLine($"Benutzer {lContext.Users.Count()}, Projekte {lContext.Projects.Count()}, Ordner {lContext.Folders.Count()}, Berichtssammlungen {lContext.ReportCollections.Count()}, " +
                              $"Berichte {lContext.Reports.Count()}, Berichtspunkte {lContext.ReportItems.Count()}, Beteiligte {lContext.InvolvedEntities.Count()}, Arbeitsprotokoll {lContext.WorkLogs.Count()}");
            // ToList loads the matching rows before the loop, so the Find lookups inside do not
            // run while this query is still being enumerated.
            foreach (var lInvolved in lContext.InvolvedEntities.Where(i => i.ReportItemID != null).ToList())
            {
                var lRow = lContext.ReportItems.Find(lInvolved.ReportItemID);
                var lPerson = lContext.EmployeeProjectData.Find(lInvolved.EmployeeProjectDataID);
                Console.WriteLine($"  Punkt {lRow.ReportItemCode} (Bericht {lRow.ReportID}): {lPerson.EmployeeFirstName} {lPerson.EmployeeLastName}");
            }
        }
        return 0;
    }
}
