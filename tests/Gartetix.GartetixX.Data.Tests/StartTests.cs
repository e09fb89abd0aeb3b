/*
 * Checks how the library opens a store. It migrates a new empty file, returns no store for types
 * it cannot use, reads the server version and the store type from the ini file, and exports the
 * connection as a .reg file.
 */
using System;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.Tools;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptyStore_IsMigratedToTheLastMigration_AndASecondOpenFindsNothingPending()
        {
            string lFile = Store.NewFileName();
            DataStore lStore = Store.Open(lFile);
            Assert.NotNull(lStore);
            // On a new file nothing is applied yet, so every local migration is pending.
            Assert.True(lStore.CheckMigrations(out int lLocal, out int lApplied, out int lPending));
            Assert.Equal(0, lApplied);
            Assert.Equal(lLocal, lPending);

            lStore.InitializeDatabase(true);
            Assert.NotNull(lStore.Data.Users.ToList());

            // angewandt: jede Migration, dazu die automatischen Schritte vor init (legt das Modell an) und nach migration_43 (gleicht es ab)
            Assert.True(Store.Open(lFile).CheckMigrations(out lLocal, out lApplied, out lPending));
            // With, for example, 10 local migrations, the second open reports 12 applied and none
            // pending.
            Assert.Equal(lLocal + 2, lApplied);
            Assert.Equal(0, lPending);
        }

        [Fact]
        public void UnknownOrUnparsableStoreType_GivesNoStore()
        {
            // The changed DatabaseType stays in AdminSettings; the next Store.Context call reopens
            // the test store and sets it back.
            AdminSettings.DatabaseType = "Unknown";
            Assert.Null(CurrentState.GetDefaultDataStore(true));
            AdminSettings.DatabaseType = "Oracle";
            Assert.Null(CurrentState.GetDefaultDataStore(true));
        }

        [Fact]
        public void ServerVersionOfTheSqlCeStore_TypeFromTheIni_AndTheConnectionAsRegFile()
        {
            using (var lContext = Store.Context())
            {
                Assert.True(DataStore.CheckSqlServerVersion(lContext, out Tuple<string, string> lVersion));
                Assert.Equal("Sql Compact Edition", lVersion.Item2);
                // The version tuple is kept in DataStore.ServerVersion as the same instance.
                Assert.Same(lVersion, DataStore.ServerVersion);
            }

            string lIni = IniTools.IniFilePath;
            // The ini text is saved before being overwritten and is restored in finally, or the
            // file is deleted if it did not exist.
            string lBackup = File.Exists(lIni) ? File.ReadAllText(lIni) : null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(lIni));
                File.WriteAllText(lIni, "[ODBC]\r\nDatenbank=3\r\n");
                Assert.Equal(ServerType.SQLCE, DataStore.GetDatabaseTypeFromIniFile());
            }
            finally
            {
                if (lBackup != null) File.WriteAllText(lIni, lBackup); else File.Delete(lIni);
            }

            // .reg-Export der Verbindung: Werte so verschlüsselt wie in der Registry
            string lReg = Path.ChangeExtension(Store.NewFileName(), ".reg");
            AdminSettings.SaveToRegFile(lReg);
            string[] lLines = File.ReadAllLines(lReg);
            Assert.Equal("Windows Registry Editor Version 5.00", lLines[0]);
            // Values in the export are encrypted with StringCipher under the key text Database.
            Assert.Contains("\"DatabaseType\"=\"" + StringCipher.Encrypt("SqlCE", "Database") + "\"", lLines);
            Assert.Contains("\"DatabaseName\"=\"" + StringCipher.Encrypt(AdminSettings.DatabaseName, "Database") + "\"", lLines);
        }
    }
}
