namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Position der Bilder eines Berichtspunkts in der Ausgabe.
    /// </summary>
    public enum ReportItemImageType
    {
        /// <summary>
        /// None is 0, the value an unset position defaults to.
        /// </summary>
        None = 0,
        BeforeContent = 1,
        AfterContent = 2,
        AsAttachment = 3
    }
}
