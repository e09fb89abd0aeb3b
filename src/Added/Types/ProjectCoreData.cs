// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Kerndaten eines Projekts (DTO) für XControllerDataLoad.GetProjectComponentsByRightsAsList&lt;ProjectCoreData&gt;;
    /// die Spalten entsprechen dem dort erzeugten SELECT (Database.SqlQuery).
    /// </summary>
    public class ProjectCoreData
    {
        public int ProjectID { get; set; }
        public int? ProjectNumber { get; set; }
        public string ProjectShort { get; set; }
        public string ProjectLong { get; set; }
        public bool IsArchived { get; set; }
        public bool IsDeleted { get; set; }
    }
}
