namespace Gartetix.GartetixX.Data;
/// <summary>
/// A default value reads as active (0). Values 0 to 2 number the same states as the service status
/// enum.
/// </summary>
public enum Gartetix7LicenseStateEnum
{
    active = 0,
    NotActive = 1,
    supsended = 2,
    transfered = 3,
    activationerror = 4,
    activationerror_but_transfer_possible = 5,
    released_user_request = 6   //User has chosen to release SW
}
