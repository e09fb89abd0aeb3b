/*
 * Result codes for licence installation, registration and update checks. The numbered codes run
 * from 1 to 38 with no gaps, and success is 99999999, far outside that range. No member has the
 * value 0, so a field left at its default matches none of these codes. Several codes inside the
 * range also report success (16, 17, 20), so a caller cannot treat every value other than noError
 * as a failure.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7ErrorCodeInstallation
{
    /// <summary>
    /// Sits far above 38, so appending codes 39 and onward leaves this value untouched.
    /// </summary>
    noError = 99999999,

    error_NoLicenseGeneral = 1,
    error_internalError = 2, //unknown error internal error
    error_company_name_familyname = 3, //company name or family name wrong
    error_sequence_number = 4,
    error_generalError_Licenceowner = 5,
    error_nolicenseFound = 6,

    error_noMoreLicense = 7, //all licences / user are used -> no free license available at moment
    noMoreLicense_but_transfer_possible = 8,
    noMoreLicense_and_no_free_transfer_possible = 9,
    error_nodefinedError = 10, //e.g. unknown http error 
    ErrorReleaseInstallation = 11,
    error_noLicense_for_this_module_type = 12,

    error_UpdateLicenseError_InstallationNotFound = 13,
    NoCurrentServiceContractFound = 14,
    error_NoServiceContractListFound = 15,
    noError_noUpdateAvailable = 16,
    noError_SWuptoDate = 17,
    No_license_on_the_client_Found = 18,
    error_Loading_client_lienses = 19,
    noError_NewUpdatePresent = 20,

    error_user_didnt_storeZIP = 21,

	error_noServicecontract_butUpdate_present = 22,
	error_generalerror = 23,
	error_MaxProjectReached = 24, 
	error_MaxLicenseReached = 25,
	error_NoLicenseforThisPCfound = 26,
	error_ModuleNotFound = 27,
	error_UserCouldnotbeRegistered = 28,
	error_ModuleCouldnotbeRegistered = 29,
	error_RemoveUser_butUsernotRegisteredAnyMore = 30,
	error_UserActivityUpdate_could_not_be_actualized = 31,
	error_UserActivityUpdate_UsernotFoundinList = 32,
	error_UserActivityUpdate_UserListEmpty = 33,
	error_UserOperationType_cound_not_be_identified = 34,
	error_MaxVersionCheck_failed = 35,
	error_MaxVersionCheck = 36,

	error_Connection_Tiemout  = 37, 
	error_Server_SaveChangeException = 38 
}
