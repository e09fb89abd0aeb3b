
/*
 * Statuses of a report, numbered explicitly from None at 0 to Final at 12, each tagged with a
 * LocalEnumDescription key.
 */
namespace Gartetix.GartetixX.Data
{
    public enum ReportStatusType
    {
        [LocalEnumDescription("ReportStatusNone")]
        None = 0,
        /// <summary>
        /// Keys do not always match member names: Draft uses DraftLong, WorkingBasis uses Base,
        /// Revision uses RevisionStatus and DraftGerman uses DraftGermanStatus.
        /// </summary>
        [LocalEnumDescription("DraftLong")]
        Draft = 1,
        [LocalEnumDescription("Concept")]
	    Concept = 2,
        [LocalEnumDescription("ClearanceLong")]
	    Clearance = 3,
        [LocalEnumDescription("Base")]
	    WorkingBasis = 4,
        [LocalEnumDescription("Rework")]
	    Rework = 5,
        [LocalEnumDescription("Sent")]
	    Sent = 6,
        [LocalEnumDescription("Revision1")]
	    Revision1 = 7,
        [LocalEnumDescription("Revision2")]
	    Revision2 = 8,
        [LocalEnumDescription("ComplementAndAdjustment")]
	    ComplementAndAdjustment = 9,
        [LocalEnumDescription("RevisionStatus")]
	    Revision = 10,
        [LocalEnumDescription("DraftGermanStatus")]
	    DraftGerman = 11,
        [LocalEnumDescription("FinalStatus")]
        Final = 12,
    }
}
