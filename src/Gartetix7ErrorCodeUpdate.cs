/*
 * Update-check result codes. Names shared with the installation codes have different values here,
 * for example noError_SWuptoDate is 1 here and 17 there.
 */
namespace Gartetix.GartetixX.Data;

public enum Gartetix7ErrorCodeUpdate
{
    noError = 99999999,
    noError_SWuptoDate = 1,
    noError_noUpdateAvailable = 2,
    error_noValid_Contract = 3,
    error_licens_not_identfied = 4,
    error_user_didnt_storeZIP = 5
}
