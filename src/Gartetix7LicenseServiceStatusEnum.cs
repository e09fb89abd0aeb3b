/*
 * Three service states with active at 0, so an unset field reads as active.
 */
namespace Gartetix.GartetixX.Data;
public enum Gartetix7LicenseServiceStatusEnum
{
	active = 0,
	NotActive = 1,
	suspended = 2
}
