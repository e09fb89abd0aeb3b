/*
 * Entity Framework row linking a Function to either a company or a company's project data, with a
 * flag for a default entry. Its identity key is exposed as the shared ID, and the function's short
 * and long texts are read through the linked Function.
 */
namespace Gartetix.GartetixX.Data;

#region Usings

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#endregion

public class CompanyFunction : ContactFunction {
    #region Properties

    #region EntityFramework

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int CompanyFunctionID { get; set; }

    [NotMapped]
    public override int ID => CompanyFunctionID;

    public int? CompanyID { get; set; }

    [InverseProperty(nameof(Gartetix.GartetixX.Data.Company.CompanyFunctions))]
    public Company Company { get; set; }

    public int? CompanyProjectDataID { get; set; }

    [InverseProperty(nameof(Gartetix.GartetixX.Data.CompanyProjectData.CompanyProjectDataFunctions))]
    public CompanyProjectData CompanyProjectData { get; set; }

    /// <summary>
    /// Overrides the base navigation so Entity Framework pairs it with Function.CompanyFunctions.
    /// </summary>
    [InverseProperty(nameof(Gartetix.GartetixX.Data.Function.CompanyFunctions))]
    public override Function Function { get; set; }

    public bool IsDefault { get; set; }

    /// <summary>
    /// This and FunctionLong return an empty string rather than throwing when Function is null, for
    /// example when it is not linked or not loaded.
    /// </summary>
    [NotMapped]
    public override string FunctionShort => Function == null ? "" : Function.FunctionShort;

    [NotMapped]
    public override string FunctionLong => Function == null ? "" : Function.FunctionLong;

    #endregion EntityFramework

    #endregion Properties

}
