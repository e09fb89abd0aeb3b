/*
 * Department entity with long and short names, linked to companies and project data through their
 * Departments navigations. DepartmentComplete builds the display text that ToString returns. The
 * record whose two names are both empty strings serves as the default department.
 * DefaultDepartment finds or creates it in its own short-lived context, while GetDefaultDepartment
 * does the same in a context the caller supplies. Nested attributes look up display names and
 * descriptions through the localisation resource manager when they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Gartetix.GartetixX;
using Gartetix.GartetixX.Data;
using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public class Department : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DepartmentID { get; set; }
        [NotMapped]
        public override int ID => DepartmentID;

        [LocalDisplayName("CompanyDepartmentLongName")]
        [LocalDescription("DescriptCompanyDepartmentLongName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string DepartmentLong { get; set; }

        [LocalDisplayName("CompanyDepartmentShortName")]
        [LocalDescription("DescriptCompanyDepartmentShortName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string DepartmentShort { get; set; }

        [NotMapped]
        public string DepartmentComplete
        {
            get
            {
                // Examples: short "IT" with a blank long name gives "(IT)". Short "IT" with long
                // "Information" gives "(IT) Information". Both blank gives an empty string. A long
                // name with a null short name gives "() Sales".
                if (string.IsNullOrWhiteSpace(DepartmentLong))
                {
                    if (string.IsNullOrWhiteSpace(DepartmentShort)) return string.Empty;
                    return string.Format("({0})", DepartmentShort);
                }

                return string.Format("({0}) {1}", DepartmentShort, DepartmentLong);
            }
        }

        [InverseProperty("Departments")]
        public virtual ICollection<Company> Companies
        {
            // Creates an empty set on first read, so the getter never returns null, even after the
            // setter was given null.
            get => _companies ?? (_companies = new HashSet<Company>());
            set => _companies = value;
        }
        private ICollection<Company> _companies;
        [InverseProperty("Departments")]
        public virtual ICollection<CompanyProjectData> CompanyProjectData
        {
            get => _companyProjectData ?? (_companyProjectData = new HashSet<CompanyProjectData>());
            set => _companyProjectData = value;
        }
        private ICollection<CompanyProjectData> _companyProjectData;

        public override string ToString()
        {
            return DepartmentComplete;
        }

        /// <summary>
        /// Opens its own context and disposes it before returning, so the result is not tracked by
        /// any live context. Any exception from opening or querying is swallowed and yields null. A
        /// failed save is only logged, and the unsaved object comes back with DepartmentID still 0.
        /// </summary>
        [NotMapped]
        public static Department DefaultDepartment
        {
            get
            {
                Department result = null;
                try
                {
                    using (Entities context = CurrentState.GetDefaultEntities(false))
                    {
                        // The default is identified only by both names being empty strings; no
                        // flag or fixed ID marks it.
                        result = context.Departments.FirstOrDefault(d => d.DepartmentShort == "" && d.DepartmentLong == "");
                        if (result == null)
                        {
                            result = new Department()
                            {
                                DepartmentShort = "",
                                DepartmentLong = "",
                                CreationDate = DateTime.Now
                            };
                            context.Departments.Add(result);
                            try
                            {
                                context.SaveChanges();
                            }
                            catch (Exception ex)
                            {
                                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Hint, "Department.DefaultDepartment", ex.Message);
                            }
                        }
                    }
                }
                catch (Exception) { }
                return result;
            }
        }

        /// <summary>
        /// Same lookup and creation as DefaultDepartment, but on the caller's context, so the
        /// result stays tracked there. Query exceptions propagate, and only SaveChanges failures
        /// are logged. SaveChanges commits every pending change in that context, not just the new
        /// department.
        /// </summary>
        public static Department GetDefaultDepartment(Entities aContext)
        {
            Department result = null;

            result = aContext.Departments.FirstOrDefault(d => d.DepartmentShort == "" && d.DepartmentLong == "");
            if (result == null)
            {
                result = new Department()
                {
                    DepartmentShort = "",
                    DepartmentLong = "",
                    CreationDate = DateTime.Now
                };
                aContext.Departments.Add(result);
                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Hint, "Department.DefaultDepartment", ex.Message);
                }
            }
            return result;
        }

        #region LocalDisplayName

        /// <summary>
        /// Stores the resource key in DisplayNameValue and resolves it through
        /// ProLocalization.resMan each time DisplayName is read, not at construction.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName
            {
                get
                {
                    return ProLocalization.resMan.GetString(DisplayNameValue);
                }
            }

            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }
        #endregion
        #region LocalDescription

        /// <summary>
        /// Stores the resource key in DescriptionValue and resolves it on every read of
        /// Description.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            public override string Description
            {
                get
                {
                    return ProLocalization.resMan.GetString(DescriptionValue);
                }
            }

            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }
        #endregion
    }
}
