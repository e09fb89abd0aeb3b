/*
 * Sort keys for company and employee lists, each field paired with an ascending and a descending
 * member. Numbering starts at 1, so the default value 0 of either enum is not a named sort key and
 * must be handled wherever an unset order can occur.
 */
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// In each pair the ascending member is odd and the descending one is the next even number, for
    /// example CompanyCity_Ascending 9 and CompanyCity_Descending 10; since all values are
    /// explicit, a new field would be appended as a new pair after 26.
    /// </summary>
    public enum DataOrderComp
    {
        CompanyShort_Ascending = 1,
        CompanyShort_Descending = 2,
        CompanyLong_Ascending = 3,
        CompanyLong_Descending = 4,
        CompanyAddress_Ascending = 5,
        CompanyAddress_Descending = 6,
        CompanyCountry_Ascending = 7,
        CompanyCountry_Descending = 8,
        CompanyCity_Ascending = 9,
        CompanyCity_Descending = 10,
        CompanyPostalCode_Ascending = 11,
        CompanyPostalCode_Descending = 12,
        CompanyState_Ascending = 13,
        CompanyState_Descending = 14,
        CompanyHomepage_Ascending = 15,
        CompanyHomepage_Descending = 16,
        CompanyUID_Ascending = 17,
        CompanyUID_Descending = 18,
        CompanyPostBoxNumber_Ascending = 19,
        CompanyPostBoxNumber_Descending = 20,
        CompanyPostBoxPostalCode_Ascending = 21,
        CompanyPostBoxPostalCode_Descending = 22,
        CompanyIsLinkedToCentralForDataBinding_Ascending = 23,
        CompanyIsLinkedToCentralForDataBinding_Descending = 24,
        CompanyIsDisabled_Ascending = 25,
        CompanyIsDisabled_Descending = 26
    }

    /// <summary>
    /// Follows the same odd and even scheme, from EmployeeShort at 1 and 2 up to EmployeeIsDisabled
    /// at 19 and 20.
    /// </summary>
    public enum DataOrderEmpl
    {
        EmployeeShort_Ascending = 1,
        EmployeeShort_Descending = 2,
        EmployeeFirstName_Ascending = 3,
        EmployeeFirstName_Descending = 4,
        EmployeeLastName_Ascending = 5,
        EmployeeLastName_Descending = 6,
        EmployeeAbbreviation_Ascending = 7,
        EmployeeAbbreviation_Descending = 8,
        EmployeeDepartment_Ascending = 9,
        EmployeeDepartment_Descending = 10,
        EmployeeGender_Ascending = 11,
        EmployeeGender_Descending = 12,
        EmployeeTitle_Ascending = 13,
        EmployeeTitle_Descending = 14,
        EmployeeTitleIntern_Ascending = 15,
        EmployeeTitleIntern_Descending = 16,
        EmployeeIsLinkedToCentralForDataBinding_Ascending = 17,
        EmployeeIsLinkedToCentralForDataBinding_Descending = 18,
        EmployeeIsDisabled_Ascending = 19,
        EmployeeIsDisabled_Descending = 20
    }
}
