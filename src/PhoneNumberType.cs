
namespace Gartetix.GartetixX.Data;

/// <summary>
/// Values are explicit, so members can be reordered without changing their numbers. Display text
/// comes from the description key, for example WorkPhone for Work.
/// </summary>
public enum PhoneNumberType
{
    [LocalEnumDescription("WorkPhone")]
    Work = 0,       /*Telefon der Firma*/
    [LocalEnumDescription("Project")]
    Project = 1,    /*Telefon des Projektes*/
    [LocalEnumDescription("Mobile")]
    Mobile = 2,     /*Mobile Telefon-Nr.*/
    [LocalEnumDescription("Main")]
    Main = 3,       /*Telefon-Nr. (allg. Telefon zu einer Person)*/
    [LocalEnumDescription("Home")]
    Home = 4,       /*Telefon-Nr. (Privat)*/
    [LocalEnumDescription("WorkFax")]
    WorkFax = 5,    /*WorkFax*/
    [LocalEnumDescription("Fax")]
    Fax = 6,        /*Fax*/
    [LocalEnumDescription("Private")]
    Private = 7,    /*Telekommunikation privat*/
    [LocalEnumDescription("Department")]
    Department = 8, /*Zentrale*/
}
