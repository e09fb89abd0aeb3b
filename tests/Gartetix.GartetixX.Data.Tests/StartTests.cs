using System.Linq;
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
            Assert.True(lStore.CheckMigrations(out int lLocal, out int lApplied, out int lPending));
            Assert.Equal(0, lApplied);
            Assert.Equal(lLocal, lPending);

            lStore.InitializeDatabase(true);
            Assert.NotNull(lStore.Data.Users.ToList());

            // angewandt: jede Migration, dazu die automatischen Schritte vor init (legt das Modell an) und nach migration_43 (gleicht es ab)
            Assert.True(Store.Open(lFile).CheckMigrations(out lLocal, out lApplied, out lPending));
            Assert.Equal(lLocal + 2, lApplied);
            Assert.Equal(0, lPending);
        }

        [Fact]
        public void UnknownOrUnparsableStoreType_GivesNoStore()
        {
            AdminSettings.DatabaseType = "Unknown";
            Assert.Null(CurrentState.GetDefaultDataStore(true));
            AdminSettings.DatabaseType = "Oracle";
            Assert.Null(CurrentState.GetDefaultDataStore(true));
        }
    }
}
