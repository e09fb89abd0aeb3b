/*
 * Results of reading a licence: 0 means no error, 1 to 5 are general failures and 6 to 12 are
 * failures of the legacy tool.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_ReadLicence
    {
        NoErrors = 0,
        Error_LicenceNotWellFormed = 1,
        Error_FileNotFound = 2,
        Error_CouldNotReadSystemInfo = 3,
        Error_CouldNotDeleteTempFiles = 4,
        Error_Unspecified = 5,
        Error_LegacyTool = 6,
        /// <summary>
        /// Values 7 to 12 narrow Error_LegacyTool down further.
        /// </summary>
        Error_LegacyTool_PoolNotFound = 7,
        Error_LegacyTool_BinNotFound = 8,
        Error_LegacyTool_TmpNotFound = 9,
        Error_LegacyTool_CouldNotUnpack = 10,
        Error_LegacyTool_CouldNotCopy = 11,
        Error_LegacyTool_FileNotFound = 12
    }
}
