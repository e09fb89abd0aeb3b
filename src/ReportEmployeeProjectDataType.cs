namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enumerationsklasse, die alle globalen Berichtseigenschaften als einheitliche Schlüssel darstellt.
    /// </summary>
    public enum ReportEmployeeProjectDataType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        Author = 1,
        MeetingLeader = 2,
        ITAuthor = 3,
        ITReleasedByID = 4,
        ITSentByID = 5,
    }
}
