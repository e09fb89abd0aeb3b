// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art der Entität, die ein TaskWatchItem beobachtet.
    /// </summary>
    public enum TaskWatchType
    {
        /// <summary>
        /// Without explicit numbers, Project is 0 and each later member counts up by one.
        /// </summary>
        Project,
        Company,
        Employee,
        CompanyProjectData,
        EmployeeProjectData,
        Attribute,
        AttributeOption
    }
}
