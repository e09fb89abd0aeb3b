/*
 * Progress codes for saving a SQL Server connection; Initializing, not NoError, is 0, so a zeroed
 * value reads as Initializing, and NoError is 1.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_SaveMsSqlDbConnection
    {
        Initializing = 0,
        NoError = 1,
        Creating_IniBackup = 2,
        Saving_CreatingConnectionString = 3,
        Saving_EncryptingConnectionString = 4,
        Saving_WritingExistingFile = 5,
        Saving_WritingNewFile = 6,
        Saving_SavingWorklogs = 7,
        Error_PathToIniNotFound = 8,
        Error_Unspecified = 9
    }
}
