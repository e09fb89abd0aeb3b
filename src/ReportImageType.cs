namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Der Typ des Bildes im Berichtspunktkontext
    /// </summary>
    public enum ReportImageType
    {
        /// <summary>
        /// Ein Projektbild
        /// </summary>
        Projekt = 0,
        /// <summary>
        /// Ein Bild, das in den Berichtspunkt verwendet wird.
        /// </summary>
        ReportItem = 1,
        /// <summary>
        /// Unbenutzt
        /// </summary>
        Unused = 2,
        /// <summary>
        /// Kreisbild
        /// </summary>
        Kreis = 3,
        /// <summary>
        /// Ein Kommentarbild wurde diesem Bericht zugeordnet.
        /// </summary>
        Comment = 4
    }
}
