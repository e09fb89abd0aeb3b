/*
 * Outcome of saving employee project data; 0 means no errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_EmployeeProjectDataSaving
    {
        NoErrors = 0,
        Error_FetchingEmployeeProjectDataFromDatabase = 1
    }
}
