// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
namespace Gartetix.GartetixX.RightsManager
{
    /// <summary>
    /// Zugang zum angemeldeten Benutzer für Dateien, die <c>using Gartetix.GartetixX.RightsManager;</c> bzw.
    /// <c>using static Gartetix.GartetixX.RightsManager.UserEnvironment;</c> verwenden. Liefert denselben Benutzer
    /// wie <c>RightsManager.UserEnvironment.CurrentUser</c> (Gartetix.GartetixX.Data), hat also keinen eigenen Zustand.
    /// </summary>
    public static class UserEnvironment
    {
        /// <summary>
        /// Der angemeldete Benutzer (UserID, Settings, …) oder null.
        /// </summary>
        public static global::Gartetix.GartetixX.Data.User CurrentUser
        {
            get { return global::Gartetix.GartetixX.Data.RightsManager.UserEnvironment?.CurrentUser; }
        }
    }
}
