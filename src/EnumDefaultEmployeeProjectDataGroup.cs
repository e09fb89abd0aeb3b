/*
 * Default group choices for employee project data, with None last at 2.
 */
namespace Gartetix.GartetixX.Data
{
    public enum DefaultEmployeeProjectDataGroup
    {
        AllParticipantsGroup,
        AllEmployeeProjectDataGroup,
        None
    }
}
