namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Die Status für das Reporting Image.
    /// </summary>
    public enum Status_SubReport_ReportImage
    {
        /// <summary>
        /// Keine Info und kein Fehler im Abruf.
        /// </summary>
        NoErrorsNoInfo = 0,

        /// <summary>
        /// Das Bild im angezeigten Bericht ist nicht vorhanden.
        /// </summary>
        Error_NoImage = 1,

        /// <summary>
        /// Das Bild im angezeigten Bericht ist nicht vorhanden, der Dialog konnte jedoch noch nicht mit Daten bestückt werden.
        /// </summary>
        Error_NoImage_Info_NoRtf = 2,

        /// <summary>
        /// Das Bild im angezeigten Bericht ist nicht vorhanden, in der Konfiguration der Adresse ist jedoch kein Absender konfiguriert.
        /// </summary>
        Error_NoImage_Info_NoAuthorAddress = 3,

        /// <summary>
        /// Das Bild im angezeigten Bericht ist nicht vorhanden, daher wird nur das Bild im Dialog angezeigt, welches in der Adresse des Verfassers konfiguriert wurde.
        /// </summary>
        Error_NoImage_Info_OnlyImageToShow = 4,

        /// <summary>
        /// Infomeldung, falls der Dialog noch nicht mit Daten bestückt werden konnte.
        /// </summary>
        Info_NoRtf = 5,

        /// <summary>
        /// Infomeldung, falls keine Absenderadresse vorhanden ist.
        /// </summary>
        Info_NoAuthorAddress = 6,

        /// <summary>
        /// Infomeldung, falls nur das Bild im Dialog angezeigt wird, welches in der Adresse des Verfassers konfiguriert wurde.
        /// </summary>
        Info_OnlyImageToShow = 7
    }
}
