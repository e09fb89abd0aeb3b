/*
 * Outcome of saving an employee; 0 means no errors.
 */
namespace Gartetix.GartetixX.Data
{
    public enum Status_EmployeeSaving
    {
        NoErrors = 0,
        Error_FetchingEmployeeFromDatabase = 1
    }
}
