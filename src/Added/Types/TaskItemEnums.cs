// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art der Entität, deren Gelesen-Status im Aufgabenfilter gemerkt wird.
    /// </summary>
    public enum TaskItemEntity
    {
        TaskItem,
        ReportItem,
        InvolvedEntity
    }

    /// <summary>
    /// Herkunft einer aus Berichtsdaten erzeugten Aufgabe (TaskItem.AdditionalMappingType).
    /// </summary>
    public enum TaskItemEntityType
    {
        Attribute,
        Involved
    }

    /// <summary>
    /// Lade-Schritt beim Einsammeln der Aufgaben; wird als int an die Ladefunktion übergeben.
    /// </summary>
    public enum TaskLoadType
    {
        None = 0,
        Projects = 1,
        Companies = 2,
        Employees = 3
    }

    /// <summary>
    /// Schritte, die das Warteformular des Cockpits beim Laden der Aufgaben anzeigt.
    /// </summary>
    public enum WaitFormCockpitSteps
    {
        GatheringTasks,
        LoadingTasks,
        LoadingItems,
        LoadingAttributes,
        LoadingItemsForAttributes
    }

    /// <summary>
    /// Art der beobachteten Entität einer Adresszeile (GridItemAddress.WatchEntityType).
    /// </summary>
    public enum TaskEntityType
    {
        Company,
        Employee,
        CompanyProjectData,
        EmployeeProjectData,
        EmployeeProjectDataGroup,
        Attributes,
        AttributeOptions
    }
}
