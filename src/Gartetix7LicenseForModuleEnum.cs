/*
 * Module codes 0 to 4; QUALIDOK is 1 here but 2 in LicenseForModuleUpdateEnum.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7LicenseForModuleEnum
{
	BB = 0,
	QUALIDOK = 1,
	BauBuch = 2,
	FotoDOK = 3,
	Unknown = 4
	
}
