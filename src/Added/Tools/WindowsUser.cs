// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Ein Windows-Konto (Benutzer oder Gruppe) aus der lokalen Maschine oder der Domäne.
    /// </summary>
    public class WindowsUser
    {
        /// <summary>Anmeldename (sAMAccountName).</summary>
        public string AccountName { get; set; }

        /// <summary>Domäne bzw. Rechnername des Kontos.</summary>
        public string DomainName { get; set; }

        /// <summary>Anzeigename.</summary>
        public string DisplayName { get; set; }

        /// <summary>Security Identifier als Text (S-1-5-…).</summary>
        public string WindowsSID { get; set; }
    }
}
