/*
 * E-mail address kinds from Work 0 to Department 4, each tagged with a LocalEnumDescription key.
 */
namespace Gartetix.GartetixX.Data
{
    public enum EmailAddressType
    {
        [LocalEnumDescription("WorkMail")]
        Work,
        [LocalEnumDescription("Project")]
        Project,
        [LocalEnumDescription("MainMail")]
        Main,
        [LocalEnumDescription("Private")]
        Private,
        [LocalEnumDescription("Department")]
        Department
    }
}
