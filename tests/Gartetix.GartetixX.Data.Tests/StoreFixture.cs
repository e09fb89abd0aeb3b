/*
 * Points the library's global admin settings at a SqlCE file and opens it. One migrated file is
 * created per test process and reused for every context.
 */
using System;
using System.IO;

namespace Gartetix.GartetixX.Data.Tests
{
    // Öffnet die Bibliothek wie die Hauptanwendung: AdminSettings -> CurrentState -> DataStore -> Entities, auf einer neuen SqlCE-Datei
    public static class Store
    {
        private static readonly object _lock = new object();
        private static string _file;

        public static string NewFileName() => Path.Combine(Path.GetTempPath(), "gartetix-tests", Guid.NewGuid().ToString("N") + ".sdf");

        public static DataStore Open(string aFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(aFile));
            AdminSettings.DatabaseType = "SqlCE";
            AdminSettings.DatabaseName = aFile;
            return CurrentState.GetDefaultDataStore(true);
        }

        /// <summary>Eine migrierte Datenbank je Testlauf, als Standard-Datenspeicher eingestellt.</summary>
        public static void EnsureMigrated()
        {
            // The lock keeps parallel tests from creating two files.
            lock (_lock)
            {
                // Reopening on every call resets the global database type and name, which other
                // tests change by opening their own files.
                if (_file != null) { Open(_file); return; }
                _file = NewFileName();
                Open(_file).InitializeDatabase(true);
            }
        }

        public static Entities Context()
        {
            EnsureMigrated();
            return CurrentState.GetDefaultEntities(true);
        }
    }
}
