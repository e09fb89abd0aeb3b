namespace Gartetix.GartetixX.Data;
/// <summary>
/// Determines wether the user logged in by Windows own login method or an internal login
/// </summary>
public enum LoginType
{
    /// <summary>
    /// The support login is negative, outside the 0 and 1 used for user logins. A default value
    /// reads as GartetixUserWithAuth.
    /// </summary>
    GartetixSupportLogin = -1,
    GartetixUserWithAuth = 0,
    WindowsSingleSignOn = 1
}
