/*
 * Search element states; Ok is 0 and the rest count up to 4.
 */
namespace Gartetix.GartetixX.Data
{
    public enum SearchElementStatus
    {
        Ok = 0,
        NotMsSql,
        InitialNormalizationMissing,
        ProjectNormalizationMissing,
        UserInformed
    }
}
