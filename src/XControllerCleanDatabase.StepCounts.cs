/*
 * Holds fixed integer step counts for database cleanup routines, with a separate set of values for
 * SQLCE.
 */
namespace Gartetix.GartetixX.Data {
    public static partial class XControllerCleanDatabase {
        public const int DeleteOrphans_Steps_SQLCE = 107;
        public const int CleanUpUnusedBinaries_Steps_SQLCE = 16;

        public const int DeleteOrphans_Steps = 16;
        public const int CleanUpUnusedBinaries_Steps = 2;
        /// <summary>
        /// This routine has no SQLCE count.
        /// </summary>
        public const int RemoveObsoleteNormalizedReportItems_Steps = 2;
    }
}
