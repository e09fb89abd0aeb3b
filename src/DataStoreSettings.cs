/*
 * Value holder for the host, database name, authentication flag and credentials of a data store.
 */
namespace Gartetix.GartetixX.Data
{
    public struct DataStoreSettings
    {
        public string Host;
        public string DatabaseName;
        public bool DatabaseAuthentication;
        public string User;
        public string Password;
    }
}
