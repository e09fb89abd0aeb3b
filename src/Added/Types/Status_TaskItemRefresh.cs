// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum der Status für das Neuladen einer Aufgabe aus der Datenbank.
    /// </summary>
    public enum Status_TaskItemRefresh
    {
        /// <summary>
        /// Erfolgreicher Aufruf ohne Infos.
        /// </summary>
        NoErrors,
        /// <summary>
        /// Die Aufgabe wurde in der Datenbank nicht gefunden.
        /// </summary>
        Error_TaskItemNotFoundInDataBase,
        /// <summary>
        /// Fehler beim Laden der Aufgabe.
        /// </summary>
        Error_FetchingTaskItemFromDatabase,
        /// <summary>
        /// Erfolgreicher Aufruf.
        /// </summary>
        Successfull
    }
}
