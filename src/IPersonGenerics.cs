/*
 * Contract for basic person fields: short, first and last name, abbreviation, gender, titles,
 * image, department, and creation and last-change times. EmployeeLongName,
 * EmployeeLongNameNoTitles and EmployeeDepartment are get-only, beside the settable Department and
 * DepartmentID.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public interface IPersonGenerics
    {
        string EmployeeShort { get; set; }
        string EmployeeFirstName { get; set; }
        string EmployeeLastName { get; set; }
        string EmployeeAbbreviation { get; set; }
        Gender EmployeeGender { get; set; }
        string EmployeeTitle { get; set; }
        string EmployeePostTitle { get; set; }
        string EmployeeTitleIntern { get; set; }
        BinaryImage EmployeeImage { get; set; }
        string EmployeeLongName { get; }
        string EmployeeLongNameNoTitles { get; }
        int DepartmentID { get; set; }
        Department Department { get; set; }
        Department EmployeeDepartment { get; }
        DateTime LastModifiedDate { get; set; }
        DateTime CreationDate { get; set; }
    }
}
