// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Neuladen eines Benutzers aus der Datenbank.
    /// </summary>
    public enum Status_UserRefresh
    {
        /// <summary>
        /// Erfolgreicher Aufruf ohne Infos.
        /// </summary>
        NoErrors,
        /// <summary>
        /// Der Benutzer wurde in der Datenbank nicht gefunden.
        /// </summary>
        Error_UserNotFoundInDataBase,
        /// <summary>
        /// Fehler beim Laden des Benutzers.
        /// </summary>
        Error_FetchingUserFromDatabase
    }
}
