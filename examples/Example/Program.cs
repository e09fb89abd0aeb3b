using System;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Data;

// Beispiel: startet die Datenschicht wie die Hauptanwendung (AdminSettings -> CurrentState -> DataStore -> Entities)
// auf einem SQL-Server-Compact-Speicher im angegebenen Ordner.
class Program
{
    static int Main(string[] aArgs)
    {
        string lFolder = aArgs.Length > 0 ? aArgs[0] : Path.Combine(Path.GetTempPath(), "gartetix-example");
        Directory.CreateDirectory(lFolder);
        string lFile = Path.Combine(lFolder, "GartetixX.sdf");

        AdminSettings.DatabaseType = "SqlCE";
        AdminSettings.DatabaseName = lFile;
        DataStore lStore = CurrentState.GetDefaultDataStore(true);
        if (lStore == null) { Console.WriteLine("Datenspeicher konnte nicht geöffnet werden"); return 1; }

        lStore.CheckMigrations(out int lLocal, out int lApplied, out int lPending);
        Console.WriteLine($"Speicher {lFile}: {lLocal} Migrationen, {lApplied} angewandt, {lPending} offen");
        lStore.InitializeDatabase(true);
        lStore.CheckMigrations(out lLocal, out lApplied, out lPending);
        Console.WriteLine($"Nach InitializeDatabase: {lApplied} angewandt, {lPending} offen");

        var lUser = new User { UserName = "example" + DateTime.Now.Ticks, FullName = "Beispiel", IsActive = true, LastRightsRefresh = DateTime.Now };
        int lUserId = RightsManager.CreateUser(lUser);
        using (var lContext = CurrentState.GetDefaultEntities())
        {
            Console.WriteLine($"Benutzer {lUserId} gespeichert; die Datenbank hält {lContext.Users.Count()} Benutzer:");
            foreach (var lRow in lContext.Users.OrderBy(u => u.UserID))
                Console.WriteLine($"  {lRow.UserID}: {lRow.UserName} ({lRow.FullName})");
        }
        return 0;
    }
}
