/*
 * Severity 0 to 2; Info is 0 and so the default.
 */
namespace Gartetix.GartetixX.Data;
public enum PopupType
{
    Info = 0,
    Warning = 1,
    Error = 2
}
