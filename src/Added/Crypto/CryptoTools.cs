// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
namespace Gartetix.GartetixX.Crypto
{
    /// <summary>
    /// Pass-Phrasen für die Verschlüsselung interner Lizenz-Einstellungen mit <see cref="StringCipher"/>.
    /// <para/>
    /// WICHTIG: Die Pass-Phrasen des Originalprodukts sind Lizenzgeheimnisse und nicht bekannt. Hier stehen
    /// feste, öffentlich sichtbare Texte. Sie sind KEIN Lizenzschlüssel und kein Geheimnis, sie validieren nichts
    /// und schalten nichts frei. Mit dem Original verschlüsselte Werte lassen sich damit nicht entschlüsseln
    /// (StringCipher.Decrypt wirft), die Lizenzprüfungen der Aufrufer bleiben also in Kraft.
    /// </summary>
    public static class CryptoTools
    {
        /// <summary>
        /// Pass-Phrase für LicenceDays/LicenceMaxAvailable in den Einstellungen (fester Text, kein Geheimnis).
        /// </summary>
        public static string GetInternalLicencePassPhrase()
        {
            return "Gartetix.GartetixX.Crypto/InternalLicenceSettings/not-a-licence-key";
        }

        /// <summary>
        /// Pass-Phrase für das Datum des ersten Programmstarts (fester Text, kein Geheimnis).
        /// </summary>
        public static string GetAppStartDatePassPhrase()
        {
            return "Gartetix.GartetixX.Crypto/AppStartDate/not-a-licence-key";
        }
    }
}
