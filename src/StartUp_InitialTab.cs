/*
 * Initial start tabs; NotSet (0) is kept apart from None (1).
 */
namespace Gartetix.GartetixX.Data
{
    public enum StartUp_InitialTab
    {
        NotSet = 0,
        None = 1,
        AddressMainProject = 2,
        Cockpit = 3,
        AddressMainProject_Cockpit = 4,
    }
}
