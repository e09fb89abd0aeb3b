namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die ReturnCodes
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// Allgemeiner Fehler
        /// -64
        /// </summary>
        Fail_All = -64,
        /// <summary>
        /// SaveToDB nicht erfolgreich
        /// -12
        /// </summary>
        Fail_SaveToDB = -12,
        /// <summary>
        /// Datenbank beim Laden nicht vorhanden
        /// -11
        /// </summary>
        Fail_LoadDB = -11,
        /// <summary>
        /// SaveToDB in das Format der Version 7 nicht erfolgreich
        /// -10
        /// </summary>
        Fail_SaveToDB_Gartetix7 = -10,
        /// <summary>
        /// Es wurden keine Änderungen vorgenommen
        /// 0
        /// </summary>
        NoChangesMade = 0,
        /// <summary>
        /// SaveToDB erfolgreich
        /// 64
        /// </summary>
        Success = 64
    }
}
