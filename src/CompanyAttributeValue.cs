/*
 * Entity Framework row holding an attribute value that belongs either to a company directly or to
 * a company's project data. Its own identity key is exposed as the shared ID, and the two derived
 * properties report which owner applies.
 */
namespace Gartetix.GartetixX.Data;

#region Usings

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#endregion

[TypeConverter(typeof(AttributeValueConverter))]
public class CompanyAttributeValue : AttributeValue {
    #region Properties

    #region EntityFramework

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int CompanyAttributeValueID { get; set; }

    [NotMapped]
    public override int ID => CompanyAttributeValueID;

    public int? CompanyID { get; set; }

    [InverseProperty(nameof(Gartetix.GartetixX.Data.Company.CompanyAttributeValues))]
    public Company Company { get; set; }

    public int? CompanyProjectDataID { get; set; }

    [InverseProperty(nameof(Gartetix.GartetixX.Data.CompanyProjectData.CompanyProjectDataAttributeValues))]
    public CompanyProjectData CompanyProjectData { get; set; }

    /// <summary>
    /// Counts as project-based whenever CompanyID is null, including when no owner key is set at
    /// all.
    /// </summary>
    [NotMapped]
    public override bool IsProjectBased => !CompanyID.HasValue;

    /// <summary>
    /// The project-data key wins over the company key: with CompanyProjectDataID 7 and CompanyID 3
    /// this yields 7, and with neither set it yields 0.
    /// </summary>
    [NotMapped]
    public override int EntityID => (CompanyProjectDataID ?? CompanyID) ?? 0;

    #endregion EntityFramework

    #endregion Properties

}
