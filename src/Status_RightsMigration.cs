/*
 * Rights migration progress: 0 means no errors, followed by the project and collection rights
 * stages.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_RightsMigration
    {
        NoErrors = 0,
        Handling_ProjectRights = 1,
        Handling_CollectionRights = 2
    }
}
