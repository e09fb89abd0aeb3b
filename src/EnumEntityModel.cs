namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Values follow declaration order from 0. None is a second name for NoneDefined, which is the
    /// default of an unset field.
    /// </summary>
    public enum EntityModelType
    {
        NoneDefined,
        ReportItem,
        TaskItem,
        Company,
        Employee,
        CompanyProjectData,
        EmployeeProjectData,
        EmployeeProjectDataGroup,
        Chapter,
        Collection,
        ReportItemImage,
        ReportItemDocument,
        // Weiterer Name für NoneDefined, wie er in Teilen des Codes verwendet wird (gleicher Wert)
        None = NoneDefined
    }
}
