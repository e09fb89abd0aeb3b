namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Tastenaktionen, die sich auf den Berichtspunkt beziehen.
    /// </summary>
    public enum ReportMain_KeyAction
    {
        /// <summary>
        /// No explicit values: SaveAndNextItem is 0 and therefore the default.
        /// </summary>
        ReportItem_SaveAndNextItem,
        ReportItem_SaveAndNewFromThisItem
    }
}
