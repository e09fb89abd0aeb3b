/*
 * Outcome of creating online default entities; 0 means no errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_CreateOnlineDefaultEntities
    {
        NoErrors = 0,
        UnspecifiedError,
        Successfull,
    }
}
