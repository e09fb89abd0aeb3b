/*
 * Entity for a function with a short name, a long name and a FunctionType, optionally tied to a
 * Project. CompanyFunction and EmployeeFunction rows link it to companies and employees. Its text
 * members carry resource keys for localized labels, and FunctionComplete combines both names for
 * display and ToString.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class Function : ModelBase
    {

        #region ModelBase functionalities
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int FunctionID { get; set; }

        /// <summary>
        /// The read-only ID is written to JSON under the name "FunctionID" and kept out of the
        /// database mapping, so the identity column stays the only key.
        /// </summary>
        [JsonProperty(nameof(FunctionID))]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID => FunctionID;

        #endregion ModelBase functionalities

        #region Function

        [LocalDisplayName("FunctionShortName")]
        [LocalDescription("DescriptFunctionShortName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string FunctionShort { get; set; }

        [LocalDisplayName("FunctionLongName")]
        [LocalDescription("DescriptFunctionLongName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string FunctionLong { get; set; }

        [LocalDisplayName("FunctionType")]
        [LocalDescription("DescriptFunctionType")]
        [JsonProperty]
        public FunctionType FunctionType { get; set; }

        public bool IsArchived { get; set; }

        #endregion Function

        #region Function - Project

        /// <summary>
        /// Nullable, so a function can exist without a project.
        /// </summary>
        public int? ProjectID { get; set; }

        public Project Project { get; set; }

        #endregion Function - Project

        /// <summary>
        /// With FunctionShort "AB" and a blank or null FunctionLong this gives "(AB)"; with
        /// FunctionLong "Lead" it gives "(AB) Lead".
        /// </summary>
        [NotMapped]
        public string FunctionComplete => string.IsNullOrWhiteSpace(FunctionLong) ? $"({FunctionShort})" : $"({FunctionShort}) {FunctionLong}";

        #region Function - CompanyFunctions

        private ICollection<CompanyFunction> _companyFunctions;

        public virtual ICollection<CompanyFunction> CompanyFunctions
        {
            // Created empty on first read, so callers can add to it without a null check; the
            // setter lets the data layer supply its own collection.
            get => _companyFunctions ?? (_companyFunctions = new HashSet<CompanyFunction>());
            set => _companyFunctions = value;
        }

        #endregion Function - CompanyFunctions

        #region Function - EmployeeFunctions

        private ICollection<EmployeeFunction> _employeeFunctions;

        public virtual ICollection<EmployeeFunction> EmployeeFunctions
        {
            get => _employeeFunctions ?? (_employeeFunctions = new HashSet<EmployeeFunction>());
            set => _employeeFunctions = value;
        }

        #endregion Function - EmployeeFunctions
        public override string ToString()
        {
            return FunctionComplete;
        }
        #region Function - PropertyGridSupportMember

        /// <summary>
        /// Not stored in the database; its value lives only in memory on this instance.
        /// </summary>
        [NotMapped]
        public bool IsAssigned { get; set; }
        #endregion Function - PropertyGridSupportMember
    }
}
