namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die LayerTypes.
    /// </summary>
    public enum ReportitemLayerType
    {
        /// <summary>
        /// Beteiligter des Berichtspunkts.
        /// </summary>
        InvolvedEntity = 0,

        /// <summary>
        /// Dokument des Berichtspunkts.
        /// </summary>
        ReportItemDocument = 1,

        /// <summary>
        /// Bild des Berichtspunkts.
        /// </summary>
        ReportItemImage = 2
    }
}
