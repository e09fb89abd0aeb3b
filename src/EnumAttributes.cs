using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enabled and Disabled are second names for Allowed (1) and Disallowed (2). They compare
    /// equal, and ToString may print either name.
    /// </summary>
    public enum FunctionMode
    {
        Unspecified = 0,
        Allowed = 1,
        Disallowed = 2,
        // Weitere Namen, wie sie in Teilen des Codes verwendet werden (gleicher Wert)
        Enabled = Allowed,
        Disabled = Disallowed
    }
    public enum FunctionType
    {
        [LocalEnumDescription("Company")]
        Company = 0,
        [LocalEnumDescription("Employee")]
        Employee = 1
    }
}
