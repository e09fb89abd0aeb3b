/*
 * Not a flags enum: PersonAndCompany is 4, while Person | Company would give 3, which is Function.
 */
namespace Gartetix.GartetixX.Data;
public enum PrintSelection
{
    Person = 1,
    Company = 2,
    Function = 3,
    PersonAndCompany = 4,
    PersonAndFunction = 5,
    CompanyAndFunction = 6,
    All = 7
}
