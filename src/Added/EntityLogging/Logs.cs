// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
namespace Gartetix.GartetixX.EntityLogging.Logs
{
    /// <summary>
    /// Verweis auf <see cref="Gartetix.GartetixX.Log.WorkLogMethod"/> fuer die Schreibweise
    /// "Gartetix.GartetixX.EntityLogging.Logs.WorkLogMethod.New" (XControllerSave.TaskItems.cs).
    /// Der Wert ist derselbe Enum-Wert wie Gartetix.GartetixX.Log.WorkLogMethod.New.
    /// </summary>
    public static class WorkLogMethod
    {
        /// <summary>
        /// Being const, it can stand wherever the enum member itself can, including case labels and
        /// attribute arguments.
        /// </summary>
        public const Gartetix.GartetixX.Log.WorkLogMethod New = Gartetix.GartetixX.Log.WorkLogMethod.New;
    }
}
