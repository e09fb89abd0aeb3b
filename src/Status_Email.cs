/*
 * Email status codes; 1 reports a failure while creating a path.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_Email
    {
        NoErrors = 0,
        ErrorDuringCreatingPath = 1
    }
}
