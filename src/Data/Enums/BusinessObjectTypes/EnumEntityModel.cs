namespace Gartetix.GartetixX.Data
{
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
        ReportItemDocument
    }
}
