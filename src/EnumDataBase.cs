namespace Gartetix.GartetixX.Data
{
    /// <summary>The database types
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>The mssql database type
        /// </summary>
        MSSQL,
        /// <summary>The sql ce database type
        /// </summary>
        SDF
    }
    /// <summary>
    /// No values are set, so AddFunctions is 0 and is also the default value.
    /// </summary>
    public enum ExcelGewerkeImport
    {
        AddFunctions,
        ReplaceAll
    }
    /// <summary>
    /// Values are explicit. DontPrint is 2, so a zero value means OnCover rather than hidden.
    /// </summary>
    public enum FollowUpMeetingPrintPositionOrHide
    {
        [LocalEnumDescription("PrintPositionOnCover")]
        OnCover = 0,
        [LocalEnumDescription("PrintPositionEndOfReport")]
        EndOfReport = 1,
        [LocalEnumDescription("PrintPositionDontShow")]
        DontPrint = 2
    }
}
