/*
 * Database store kinds and availability states, both numbered implicitly from 0.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DataStoreType
    {
        Unknown,
        MsSql,
        SqlCE
    }

    public enum DatabaseAvailability
    {
        Available,
        Busy,
        Failed
    }
}
