namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Values are explicit and repeated in each summary; 1 to 5 name specific login failures and
    /// Error_Unspecified is 6.
    /// </summary>
    public enum Status_Login
    {
        /// <summary>
        /// 0
        /// </summary>
        NoErrors = 0,
        /// <summary>
        /// 1
        /// </summary>
        NoUserEntered = 1,
        /// <summary>
        /// 2
        /// </summary>
        NoPasswordEntered = 2,
        /// <summary>
        /// 3
        /// </summary>
        UserNotFound = 3,
        /// <summary>
        /// 4
        /// </summary>
        PasswordMissmatch = 4,
        /// <summary>
        /// 5
        /// </summary>
        WindowsUserNotFound = 5,
        /// <summary>
        /// 6
        /// </summary>
        Error_Unspecified = 6
    }
}
