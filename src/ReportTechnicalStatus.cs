
/*
 * Technical states of a report; Published is 0, so it is also the value of an uninitialized field
 * of this type.
 */
namespace Gartetix.GartetixX.Data
{

    /// <summary>
    /// Enumeration der technischen Berichtsstatus.
    /// </summary>
    public enum ReportTechnicalStatus
    {
        [LocalEnumDescription("ReportTechnicalStatusPublished")]
        Published = 0,
        [LocalEnumDescription("ReportTechnicalStatusInReview")]
        InReview = 1,
        [LocalEnumDescription("ReportTechnicalStatusDraft")]
		Draft = 2
    }
}
