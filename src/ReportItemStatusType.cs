
/*
 * Statuses of a report item, numbered 1 to 9, each tagged with a LocalEnumDescription key.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enumeration der verschiedenen Berichtspunktstatus.
    /// </summary>
    public enum ReportItemStatusType
    {
        /// <summary>
        /// No member has the value 0, so default(ReportItemStatusType) is an unnamed value; most
        /// keys add a Status prefix, but PermanentTemplate uses StatusPermanent.
        /// </summary>
        [LocalEnumDescription("StatusOneTimeInfo")]
        OneTimeInfo = 1,
        [LocalEnumDescription("StatusPermanentInfo")]
		PermanentInfo = 2,
        [LocalEnumDescription("StatusInProgress")]
		InProgress = 3,
        [LocalEnumDescription("StatusCompleted")]
		Completed = 4,
        [LocalEnumDescription("StatusDeferred")]
		Deferred = 5,
        [LocalEnumDescription("StatusCanceled")]
		Canceled = 6,
        [LocalEnumDescription("StatusOpen")]
		Open = 7,
        [LocalEnumDescription("StatusResubmission")]
		Resubmission = 8,
        [LocalEnumDescription("StatusPermanent")]
		PermanentTemplate = 9,
    }
}
