// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System.Globalization;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Lizenz-Kerndaten (Lizenznehmer, Lizenznummer, Typ, Laufzeit, Anzahl Lizenzen); werden in den internen
    /// Lizenz-Einstellungen gespeichert (XControllerSave.SaveAndUpdateLicenceCoreData) und daraus gelesen
    /// (SolvCoopDataTools.GetLicenceCoreDataFromSettings).
    /// </summary>
    public class LicenceCoreData
    {
        public string LicenceCustomerName { get; set; }
        public string LicenceNumber { get; set; }
        public LicenceTypes LicenceType { get; set; }
        public int LicenceDays { get; set; }
        public int MaxAvailableLicences { get; set; }

        /// <summary>
        /// Liefert den Lizenzvermerk, der auf jedem Ausdruck stehen muss (Lizenznehmer und Lizenznummer),
        /// auf Wunsch mit einleitendem Text in der Sprache des Ausdrucks.
        /// </summary>
        /// <param name="aCulture">Sprache des Ausdrucks</param>
        /// <param name="aWithLeadingText">true: mit einleitendem Text ("Lizenziert für")</param>
        public string GetMandatoryLicenceString(CultureInfo aCulture, bool aWithLeadingText)
        {
            string lLicence = string.IsNullOrWhiteSpace(LicenceNumber)
                ? LicenceCustomerName ?? string.Empty
                : string.Format("{0} ({1})", LicenceCustomerName, LicenceNumber);

            if (!aWithLeadingText)
            {
                return lLicence;
            }

            string lLeadingText = ProLocalization.resMan.GetString("LicencedTo", aCulture);
            if (string.IsNullOrWhiteSpace(lLeadingText))
            {
                lLeadingText = aCulture != null && aCulture.TwoLetterISOLanguageName == "de" ? "Lizenziert für:" : "Licensed to:";
            }
            return string.Format("{0} {1}", lLeadingText, lLicence);
        }
    }
}
