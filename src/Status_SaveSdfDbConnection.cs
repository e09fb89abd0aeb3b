/*
 * Progress codes for saving an SDF connection; as in the SQL Server variant, Initializing is 0 and
 * NoError is 1.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_SaveSdfDbConnection
    {
        Initializing = 0,
        NoError = 1,
        Creating_IniBackup = 2,
        Saving_Ini_DatabaseType = 3,
        Saving_Ini_DatabasePath = 4,
        Saving_SavingWorklogs = 5,
        Error_PathToIniNotFound = 6,
        Error_Unspecified = 7
    }
}
