/*
 * Status for fixing text blocks; NoErrors at 0 is its only member.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_FixIncorrectTextblocks
    {
        NoErrors = 0,
    }
}
