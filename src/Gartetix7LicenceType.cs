/*
 * Two licence types, AM10 at 0 and BB30 at 1; AM10 is the unset default.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7LicenceType
{
    AM10 = 0,
    BB30 = 1

}
