// Stand-in for DevExpress Data (not available here): only what Gartetix.GartetixX.Data calls.

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    /// <summary>Gives display names for a data source and its fields (used by report field lists).</summary>
    public interface IDisplayNameProvider
    {
        string GetDataSourceDisplayName();
        string GetFieldDisplayName(string[] fieldAccessors);
    }
}

namespace DevExpress.Data.Filtering
{
    // Imported by the project, nothing from it is used.
    internal static class NamespaceMarker { }
}
