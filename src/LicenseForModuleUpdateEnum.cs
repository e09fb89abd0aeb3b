/*
 * Module codes with All at 0, which shifts each module up by one compared with
 * Gartetix7LicenseForModuleEnum.
 */
namespace Gartetix.GartetixX.Data;
public enum LicenseForModuleUpdateEnum
{
    All = 0,
    BB = 1,
    QUALIDOK = 2,
    BauBuch = 3,
    FotoDOK = 4

}
