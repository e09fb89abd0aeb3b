// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Gartetix.GartetixX.Localization
{
    /// <summary>
    /// Zentrale Lokalisierung: Ressourcen-Texte (ProLocalization.resx), Laenderliste,
    /// Datumsformate und der Tooltip-Schalter.
    /// </summary>
    public static class ProLocalization
    {
        /// <summary>Texte der Anwendung (eingebettete Ressource ProLocalization.resx)</summary>
        public static readonly ResourceManager resMan = new ResourceManager("Gartetix.GartetixX.Localization.ProLocalization", typeof(ProLocalization).Assembly);

        /// <summary>Fehlertexte (Status_*, GenericErrorEnding_*); liegen in derselben Ressource</summary>
        public static readonly ResourceManager resManError = resMan;

        /// <summary>Anrede -> Geschlecht ("0" maennlich, "1" weiblich, "2" neutral; eingebettete Ressource GenderLocalization.resx)</summary>
        public static readonly ResourceManager GenderResMan = new ResourceManager("Gartetix.GartetixX.Localization.GenderLocalization", typeof(ProLocalization).Assembly);

        /// <summary>Kulturen, mit denen alte Datumstexte nacheinander gelesen werden</summary>
        public static readonly List<CultureInfo> DateTimeFormats = new List<CultureInfo>
        {
            CultureInfo.GetCultureInfo("de-CH"),
            CultureInfo.GetCultureInfo("de-DE"),
            CultureInfo.GetCultureInfo("en-GB"),
            CultureInfo.GetCultureInfo("en-US"),
            CultureInfo.GetCultureInfo("fr-CH"),
            CultureInfo.GetCultureInfo("it-CH"),
            CultureInfo.InvariantCulture
        };

        /// <summary>Schalter fuer die Tooltips der Oberflaeche (Einstellung "ToolTipShow_User")</summary>
        public static readonly ToolTipSwitch TTController = new ToolTipSwitch();

        /// <summary>Laendercode (ISO, z.B. "CH") -> lokalisierter Laendername; null bis <see cref="FillLocalCountryList"/> gelaufen ist</summary>
        public static Dictionary<string, string> LocalizedCountryList;

        /// <summary>Sprachcode -> Sprachname aus language.xml (wird von SettingsManager gesetzt)</summary>
        public static Dictionary<string, string> LocalizedLanguagesNames;

        /// <summary>kurzes Datumsformat der aktuellen Kultur</summary>
        public static string ShortDatePattern
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; }
        }

        /// <summary>
        /// Fuellt <see cref="LocalizedCountryList"/> mit allen Laendern der bekannten Kulturen, nach Namen sortiert.
        /// </summary>
        public static void FillLocalCountryList()
        {
            Dictionary<string, string> lCountries = new Dictionary<string, string>();

            foreach (CultureInfo lCulture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    RegionInfo lRegion = new RegionInfo(lCulture.Name);
                    if (!lCountries.ContainsKey(lRegion.TwoLetterISORegionName))
                    {
                        lCountries.Add(lRegion.TwoLetterISORegionName, lRegion.DisplayName);
                    }
                }
                catch (ArgumentException)
                {
                    // Kultur ohne Region: ueberspringen
                }
            }

            LocalizedCountryList = lCountries.OrderBy(v => v.Value).ToDictionary(v => v.Key, v => v.Value);
        }

        /// <summary>
        /// Lokalisierter Name eines Bundeslandes/Kantons (Ressource "State_{Land}_{Kuerzel}");
        /// ohne Eintrag wird das Kuerzel selbst zurueckgegeben.
        /// </summary>
        /// <param name="aStateCode">Kuerzel, z.B. "ZH"</param>
        /// <param name="aCountryCode">Laendercode, z.B. "CH"</param>
        public static string GetStateName(string aStateCode, string aCountryCode)
        {
            if (string.IsNullOrWhiteSpace(aStateCode))
            {
                return aStateCode;
            }

            return resMan.GetString("State_" + aCountryCode + "_" + aStateCode) ?? aStateCode;
        }
    }

    /// <summary>
    /// Schalter, ob Tooltips angezeigt werden (ohne eigene Oberflaeche).
    /// </summary>
    public class ToolTipSwitch
    {
        public bool Active { get; set; } = true;
    }
}
