// Eigener Support-Code des Projekts, nachgetragen, weil er im ersten Commit fehlte.
namespace Gartetix.GartetixX.Localization
{
    /// <summary>
    /// Zerlegt die Sprachtexte der Einstellungen, z.B. "#Deutsch [de]" oder einen Kulturnamen "de-CH".
    /// </summary>
    public static class LanguageString
    {
        /// <summary>
        /// Liefert einen Teil des Sprachtextes:
        /// 1 = Code in den Klammern ("Deutsch [de]" -> "de"),
        /// 2 = Anzeigename ohne Markierung "#" ("#Deutsch [de]" -> "Deutsch"),
        /// 3 = Sprache eines Kulturnamens ("de-CH" -> "de");
        /// sonst der Text ohne Markierung "#".
        /// </summary>
        /// <param name="aPart">gewuenschter Teil (1, 2 oder 3)</param>
        /// <param name="aLanguage">Sprachtext</param>
        public static string SplitLanguage(int aPart, string aLanguage)
        {
            if (string.IsNullOrWhiteSpace(aLanguage))
            {
                return aLanguage;
            }

            string lText = aLanguage.Trim().TrimStart('#').Trim();
            int lOpen = lText.LastIndexOf('[');
            int lClose = lText.LastIndexOf(']');
            bool lHasCode = lOpen >= 0 && lClose > lOpen;

            switch (aPart)
            {
                case 1:
                    return lHasCode ? lText.Substring(lOpen + 1, lClose - lOpen - 1).Trim() : lText;
                case 2:
                    return lHasCode ? lText.Substring(0, lOpen).Trim() : lText;
                case 3:
                    string lCode = lHasCode ? lText.Substring(lOpen + 1, lClose - lOpen - 1).Trim() : lText;
                    int lDash = lCode.IndexOf('-');
                    return lDash > 0 ? lCode.Substring(0, lDash) : lCode;
                default:
                    return lText;
            }
        }
    }
}
