namespace Gartetix.GartetixX.Data
{
    /// <summary>The entities for which rights can be assigned
    /// </summary>
    public enum EntityForRights
    {
        /// <summary>A project
        /// </summary>
        Project = 0,
        /// <summary>A report
        /// </summary>
        ReportCollection = 1,
    }
}
