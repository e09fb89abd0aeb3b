namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Status, der angibt, wie der Status des Quellfelds sein soll.
    /// </summary>
    public enum ReportItemImportStatus
    {
        /// <summary>
        /// Der Status wird aus der Quelle übernommen.
        /// </summary>
        LikeSource = 0,
        /// <summary>
        /// Einmalinfo gibt an, um eine Einmalinfo handelt.
        /// Im Folgeprotokoll wird der Berichtspunkt nicht mehr mitgenommen.
        /// </summary>
        OneTimeInfo = 1,
        /// <summary>
        /// Der Statuswert ist noch offen.
        /// </summary>
        Open = 2,
        /// <summary>
        /// Der Statuswert ist abgeschlossen.
        /// </summary>
        Completed = 3,
    }
}
