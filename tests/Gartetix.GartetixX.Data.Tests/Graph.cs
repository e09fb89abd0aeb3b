/*
 * Builds fresh test data through the same library calls the application uses, giving each piece a
 * unique short name so tests can share one store. NewUser writes a user. NewProject adds a project
 * with one folder and a report collection for a new user. NewReportItem adds a report and one open
 * report item on top of that. Each step reads the IDs its predecessor wrote and collects them in
 * an Ids object.
 */
using System;
using System.Linq;

namespace Gartetix.GartetixX.Data.Tests
{
    // Testdaten, angelegt über die Bibliothek wie die Hauptanwendung: Benutzer, Projekt mit Ordner, Berichtssammlung, Bericht, Berichtspunkt
    public static class Graph
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, and the first 8 are appended.
        /// Unique("user") therefore yields the prefix plus 8 characters, 12 in all.
        /// </summary>
        public static string Unique(string aPrefix) => aPrefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static User NewUser(string aPassword = null)
        {
            // Every helper here reaches this call through NewUser, so the store is migrated before
            // any test row is written.
            Store.EnsureMigrated();
            var lUser = new User { UserName = Unique("user"), FullName = "Test User", IsActive = true, LastRightsRefresh = DateTime.Now,
                                   Password = aPassword == null ? null : Gartetix.GartetixX.Crypto.PasswordHash.CreateHash(aPassword) };
            int lId = RightsManager.CreateUser(lUser);
            if (lId <= 0) throw new InvalidOperationException("CreateUser failed");
            return lUser;
        }

        /// <summary>
        /// NewProject fills User through ReportCollectionID. ReportID and ReportItemID stay 0 until
        /// NewReportItem sets them.
        /// </summary>
        public class Ids
        {
            public User User;
            public CurrentUserEnvironment Environment;
            public int ProjectID, FolderID, ReportCollectionID, ReportID, ReportItemID;
        }

        public static Ids NewProject()
        {
            var lIds = new Ids { User = NewUser() };
            lIds.Environment = new CurrentUserEnvironment(lIds.User);
            using (var lContext = Store.Context())
            {
                var lProject = new Project { ProjectShort = Unique("P"), ProjectLong = "Testprojekt", Guid = Guid.NewGuid() };
                lProject.Folders.Add(new Folder { FolderShort = "F1", FolderLong = "Ordner 1" });
                // AddProject answers with a tuple of success flag, error text and new project ID;
                // a failure aborts with that text.
                var lResult = XControllerProject.AddProject(lIds.Environment, lContext, lProject);
                if (!lResult.Item1) throw new InvalidOperationException(lResult.Item2);
                lIds.ProjectID = lResult.Item3;
                // The project was given exactly one folder, so the first folder with this
                // ProjectID is F1.
                lIds.FolderID = lContext.Folders.First(f => f.ProjectID == lIds.ProjectID).FolderID;
                var lCollection = XControllerReportCollection.AddReportCollection(lIds.Environment, lContext,
                    new ReportCollection { CollectionShort = "BS", CollectionLong = "Baubesprechung", FolderID = lIds.FolderID });
                if (!lCollection.Item1) throw new InvalidOperationException(lCollection.Item2);
                lIds.ReportCollectionID = lCollection.Item3;
                // NewReportItem later asks this collection for its open status. SaveChanges below
                // writes whatever this call added to the context.
                ReportItemStatus.CreateOrGetDefaultStatusSet(lIds.ReportCollectionID, lContext);
                lContext.SaveChanges();
            }
            return lIds;
        }

        public static Ids NewReportItem()
        {
            var lIds = NewProject();
            using (var lContext = Store.Context())
            {
                var lReport = new Report { ReportCollectionID = lIds.ReportCollectionID, ReportCode = "1", Sequence = 1, MeetingDate = DateTime.Today, IsRoot = true, LastModifiedByID = lIds.User.UserID, LastModifiedDate = DateTime.Now };
                lContext.Reports.Add(lReport);
                // Saving first makes ReportID readable before the item refers to it.
                lContext.SaveChanges();
                lIds.ReportID = lReport.ReportID;
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(lIds.ReportCollectionID, lContext);
                var lItem = new ReportItem { ReportID = lReport.ReportID, ItemStatusID = lOpen.ItemStatusID, ReportItemCode = "1", IsRoot = true, LastModifiedByID = lIds.User.UserID, LastModifiedDate = DateTime.Now };
                lContext.ReportItems.Add(lItem);
                lContext.SaveChanges();
                lIds.ReportItemID = lItem.ReportItemID;
            }
            return lIds;
        }
    }
}
