/*
 * Models one employee's entry in a project's address book as an Entity Framework entity that
 * either carries its own person data or, field by field, takes it from the linked central
 * Employee. Each person property pairs a local backing value with a UseStandard flag. Its getter
 * returns the Employee's value only when that flag is set and Employee is loaded. Contact
 * collections work the same way, switching between lazily created project-specific sets and the
 * Employee's sets. The static helpers create entries from an Employee and keep the short name
 * unique within a project and company entry: CreateEmployeeProjectDataFromEmployee calls
 * CheckNameIsAvailable once, and GenerateShortName calls it in a loop. CompareEqual checks this
 * instance against the stored row, and the remaining NotMapped members shape the data for binding
 * lists, the property grid and filtering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Coop;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeProjectData : ModelBase, IUsableByPropertyGrid, IPersonGenerics
    {
        #region Locale Helper-Klasse für PropertyGrid
        /// <summary>
        /// Display name attribute that keeps the resource key and looks it up in
        /// ProLocalization.resMan each time DisplayName is read, rather than once when the
        /// attribute is built.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName => ProLocalization.resMan.GetString(DisplayNameValue);
            public LocalDisplayName(string resxString)
            {
                DisplayNameValue = resxString;
            }
        }

        /// <summary>
        /// Same lookup-on-read scheme as LocalDisplayName, applied to the property grid's
        /// description text.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            public override string Description => ProLocalization.resMan.GetString(DescriptionValue);
            public LocalDescription(string resxString)
            {
                DescriptionValue = resxString;
            }
        }

        #endregion Locale Helper-Klasse für PropertyGrid

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeProjectDataID { get; set; }

        /// <summary>
        /// Not stored in the database; it only republishes the base class's SyncGartetixApiSyncID
        /// under the JSON name EmployeeGuid, and the JsonPropertyFilter attribute limits when it is
        /// written.
        /// </summary>
        [NotMapped]
        [JsonProperty]
        [JsonPropertyFilter(ForCustomer = "altatia")]
        public string EmployeeGuid => SyncGartetixApiSyncID;

        /// <summary>
        /// Mirrors the identity key, so it is 0 for an entry that has not been saved yet.
        /// </summary>
        [JsonProperty("EmployeeProjectDataId")]
        [NotMapped]
        public override int ID => EmployeeProjectDataID;

        #region Person Member

        /// <summary>
        /// Local short name. The setter below always writes here, even while the getter is
        /// returning the Employee's value, so clearing UseStandardEmployeeShort later exposes
        /// whatever was last assigned.
        /// </summary>
        private string _employeeShort;

        [EmployeeProjectData.LocalDisplayName("EmployeeShortName")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeShortName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [Index]
        [JsonProperty]
        public string EmployeeShort
        {
            get
            {
                // When the flag is set but Employee is null, for example because the navigation
                // was not loaded, the local value is returned instead. Every UseStandard getter
                // below follows this same fallback.
                return UseStandardEmployeeShort && this.Employee != null ? this.Employee.EmployeeShort : this._employeeShort;
            }
            set
            {
                this._employeeShort = value;
            }
        }

        /// <summary>
        /// Chooses between the Employee's short name (true) and _employeeShort (false);
        /// CreateEmployeeProjectDataFromEmployee clears it when it has to give the entry a suffixed
        /// name.
        /// </summary>
        [JsonProperty]
        public bool UseStandardEmployeeShort { get; set; }

        private string _employeeFirstName;

        [EmployeeProjectData.LocalDisplayName("EmployeeFirstName")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeFirstName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeeFirstName
        {
            get
            {
                return UseStandardEmployeeFirstName && this.Employee != null ? this.Employee.EmployeeFirstName : _employeeFirstName;
            }
            set
            {
                _employeeFirstName = value;
            }
        }

        [JsonProperty]
        public bool UseStandardEmployeeFirstName { get; set; }

        private string _employeeLastName;

        [EmployeeProjectData.LocalDisplayName("EmployeeLastName")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeLastName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeeLastName
        {
            get
            {
                return UseStandardEmployeeLastName && this.Employee != null ? this.Employee.EmployeeLastName : _employeeLastName;
            }
            set
            {
                _employeeLastName = value;
            }
        }

        [JsonProperty]
        public bool UseStandardEmployeeLastName { get; set; }

        private string _employeeAbbreviation;

        [EmployeeProjectData.LocalDisplayName("EmployeeAbbrevation")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeAbbrevation")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeeAbbreviation
        {
            get
            {
                return UseStandardEmployeeAbbreviation && this.Employee != null ? this.Employee.EmployeeAbbreviation : this._employeeAbbreviation;
            }
            set
            {
                this._employeeAbbreviation = value;
            }
        }

        [JsonProperty]
        public bool UseStandardEmployeeAbbreviation { get; set; }
        /// <summary>
        /// Gender is read like the strings, but as a value type its backing field starts at the
        /// enum's default value instead of null.
        /// </summary>
        private Gender _employeeGender;

        [EmployeeProjectData.LocalDisplayName("EmployeeGender")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeGender")]
        [AddressbookExportAllowed]
        [JsonProperty]
        public Gender EmployeeGender
        {
            get
            {
                return UseStandardEmployeeGender && this.Employee != null ? this.Employee.EmployeeGender : this._employeeGender;
            }
            set
            {
                this._employeeGender = value;
            }
        }

        [JsonProperty]
        public bool UseStandardEmployeeGender { get; set; }

        private string _employeeTitle;

        [EmployeeProjectData.LocalDisplayName("EmployeeTitle")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeeTitle
        {
            get
            {
                return UseStandardEmployeeTitle && this.Employee != null ? this.Employee.EmployeeTitle : this._employeeTitle;
            }
            set
            {
                this._employeeTitle = value;
            }
        }

        [JsonProperty]
        public bool UseStandardEmployeeTitle { get; set; }

        private string _employeePostTitle;

        [EmployeeProjectData.LocalDisplayName("EmployeePostTitle")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeePostTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeePostTitle
        {
            get
            {
                // Reads UseStandardEmployeeTitle, so title and post title switch to the Employee's
                // values together; the factory sets no separate flag for the post title.
                return this.UseStandardEmployeeTitle && this.Employee != null ? this.Employee.EmployeePostTitle : this._employeePostTitle;
            }
            set
            {
                this._employeePostTitle = value;
            }
        }

        /// <summary>
        /// Format string passed to StringTools.GetEmployeeLongName. It has no UseStandard flag, so
        /// it is always this entry's own value, and the factory sets it only when a template is
        /// given.
        /// </summary>
        [EmployeeProjectData.LocalDisplayName("EmployeeDisplayFormatTitle")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeDisplayFormatTitle")]
        [Column(TypeName = "nvarchar")]
        [AddressbookExportExcelForbidden]
        public string EmployeeDisplayFormat { get; set; }

        private string _employeeTitleIntern;

        [EmployeeProjectData.LocalDisplayName("EmployeeInternTitle")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeInternTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string EmployeeTitleIntern
        {
            get
            {
                return UseStandardEmployeeTitleIntern && this.Employee != null ? this.Employee.EmployeeTitleIntern : this._employeeTitleIntern;
            }
            set
            {
                this._employeeTitleIntern = value;
            }
        }
        [JsonProperty]
        public bool UseStandardEmployeeTitleIntern { get; set; }

        [AddressbookExportAllowed]
        [AddressbookExportExcelForbidden]
        public string EmployeeLongName
        {
            get
            {
                // Uses the resolved getters, so the long name can mix local and Employee values,
                // one per flag. Any null part is replaced by an empty string before formatting.
                return StringTools.GetEmployeeLongName(this.EmployeeTitle ?? "", this.EmployeeFirstName ?? "", this.EmployeeLastName ?? "", this.EmployeePostTitle ?? "", this.EmployeeDisplayFormat ?? "");
            }
        }

        [AddressbookExportExcelForbidden]
        [NotMapped]
        public string EmployeeLongNameNoTitles
        {
            // Same null-to-empty handling as EmployeeLongName, but built only from the resolved
            // first and last names.
            get { return StringTools.GetEmpLongNameNoTitles(EmployeeFirstName ?? "", EmployeeLastName ?? ""); }
        }

        [EmployeeProjectData.LocalDisplayName("IsDisabled")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeStatus")]
        [AddressbookExportAllowed]
        [Index]
        [JsonProperty]
        public bool EmployeeIsDisabled { get; set; }

        /// <summary>
        /// Nullable key of the local image; the factory sets it to null because new entries take
        /// the Employee's image.
        /// </summary>
        public int? BinaryImageID { get; set; }
        public BinaryImage BinaryImage;
        public BinaryImage EmployeeImage
        {
            get
            {
                // The setter writes the public BinaryImage field, so an assigned image only shows
                // here once UseStandardEmployeeImage is false or Employee is null.
                return UseStandardEmployeeImage && Employee != null ? Employee.EmployeeImage : BinaryImage;
            }
            set
            {
                this.BinaryImage = value;
            }
        }
        public bool UseStandardEmployeeImage { get; set; }
        #endregion Person Member
        [JsonProperty]
        public int ProjectID { get; set; }
        /// <summary>
        /// Required link to the owning project; ProjectID is a non-nullable int, so every entry
        /// belongs to exactly one project.
        /// </summary>
        [ForeignKey("ProjectID")]
        public Project Project { get; set; }
        [JsonProperty]
        public int? EmployeeID { get; set; }
        public Employee Employee { get; set; }

        [JsonProperty]
        public int DepartmentID { get; set; }

        public Department Department { get; set; }

        [EmployeeProjectData.LocalDisplayName("EmployeeDepartment")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeDepartment")]
        [AddressbookExportAllowed]
        public Department EmployeeDepartment
        {
            get
            {
                // Needs two switches: this entry's UseStandardCompanyDepartment and the company
                // entry's UseStandardCompanyDepartments. If either is off, or Employee or
                // CompanyProjectData is not loaded, the local Department is returned.
                if (UseStandardCompanyDepartment && Employee != null && this.CompanyProjectData != null && this.CompanyProjectData.UseStandardCompanyDepartments)
                    return this.Employee.EmployeeDepartment;

                return this.Department;
            }
        }
        [JsonProperty]
        public bool UseStandardCompanyDepartment { get; set; }

        [JsonProperty]
        [AddressbookExportAllowed]
        public int CompanyProjectDataID { get; set; }

        public CompanyProjectData CompanyProjectData { get; set; }

        public virtual ICollection<EmployeeProjectDataMailAddress> EmployeeProjectDataMailAddresses
        {
            get
            {
                // Creates an empty HashSet on first read and stores it, so this getter never
                // returns null. Assigning null only resets it until the next read.
                return this._employeeProjectDataMailAddresses = this._employeeProjectDataMailAddresses ?? new HashSet<EmployeeProjectDataMailAddress>();
            }
            set
            {
                this._employeeProjectDataMailAddresses = value;
            }
        }

        ICollection<EmployeeProjectDataMailAddress> _employeeProjectDataMailAddresses;

        [InverseProperty("EmployeeProjectData")]
        public virtual ICollection<EmployeeProjectDataGroup> EmployeeProjectDataGroups
        {
            get
            {
                return this._employeeProjectDataGroups = this._employeeProjectDataGroups ?? new HashSet<EmployeeProjectDataGroup>();
            }
            set
            {
                this._employeeProjectDataGroups = value;
            }
        }

        ICollection<EmployeeProjectDataGroup> _employeeProjectDataGroups;

        [JsonProperty]
        public bool UseStandardEmployeeMailAddresses { get; set; }

        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual IEnumerable<MailAddress> EmployeeMailAddresses
        {
            get
            {
                // The project-specific set is an ICollection of EmployeeProjectDataMailAddress
                // returned as IEnumerable of MailAddress. That conversion relies on interface
                // covariance and so on EmployeeProjectDataMailAddress being a MailAddress.
                return UseStandardEmployeeMailAddresses && this.Employee != null ? this.Employee.EmployeeMailAddresses : this.EmployeeProjectDataMailAddresses;
            }
        }

        public virtual ICollection<EmployeeProjectDataTelephone> EmployeeProjectDataTelephones
        {
            get
            {
                return this._employeeProjectDataTelephones = this._employeeProjectDataTelephones ?? new HashSet<EmployeeProjectDataTelephone>();
            }
            set
            {
                this._employeeProjectDataTelephones = value;
            }
        }

        ICollection<EmployeeProjectDataTelephone> _employeeProjectDataTelephones;

        [JsonProperty]
        public bool UseStandardEmployeeTelephones { get; set; }

        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual IEnumerable<Telephone> EmployeeTelephones
        {
            get
            {
                // Same switch as the mail addresses: the Employee's telephones when the flag is
                // set and Employee is loaded, otherwise this entry's own set.
                return UseStandardEmployeeTelephones && this.Employee != null ? this.Employee.EmployeeTelephones : this.EmployeeProjectDataTelephones;
            }
        }

        public virtual ICollection<EmployeeFunction> EmployeeProjectDataFunctions
        {
            get
            {
                // Project-specific functions use the same EmployeeFunction type as the Employee's,
                // so both sides of EmployeeFunctions can be handled alike.
                return this._employeeFunctions = this._employeeFunctions ?? new HashSet<EmployeeFunction>();
            }
            set
            {
                this._employeeFunctions = value;
            }
        }

        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual IEnumerable<EmployeeFunction> EmployeeFunctions
        {
            get
            {
                // Not filtered for deleted items; consumers such as EmployeeDefaultFunction and
                // BindingListEmployeeFunctions apply the IsDeleted filter themselves.
                return UseStandardEmployeeFunctions && this.Employee != null ? this.Employee.EmployeeFunctions : this.EmployeeProjectDataFunctions;
            }
        }

        ICollection<EmployeeFunction> _employeeFunctions;

        [InverseProperty("EmployeeProjectData")]
        public virtual ICollection<EmailDiagnosticRecipient> EmailDiagnosticRecipient
        {
            get
            {
                return this._emailDiagnosticRecipients = this._emailDiagnosticRecipients ?? new HashSet<EmailDiagnosticRecipient>();
            }
            set
            {
                this._emailDiagnosticRecipients = value;
            }
        }

        ICollection<EmailDiagnosticRecipient> _emailDiagnosticRecipients;

        [InverseProperty("EmployeeProjectData")]
        public virtual ICollection<AgendaProjectData> AgendaProjectDatas
        {
            get
            {
                return this._agendaProjectDatas = this._agendaProjectDatas ?? new HashSet<AgendaProjectData>();
            }
            set
            {
                this._agendaProjectDatas = value;
            }
        }

        ICollection<AgendaProjectData> _agendaProjectDatas;

        [JsonProperty]
        public bool UseStandardEmployeeFunctions { get; set; }

        [NotMapped]
        [EmployeeProjectData.LocalDisplayName("EmployeeDefaultFunction")]
        [EmployeeProjectData.LocalDescription("DescriptCompanyDefaultFunction")]
        public EmployeeFunction EmployeeDefaultFunction
        {
            get
            {
                // Ignores deleted functions. It returns the first one marked IsDefault, otherwise
                // the first remaining function, otherwise null, and it is also null if
                // EmployeeFunctions is null. Example: with functions A (deleted, default), B and C
                // (default), the result is C; without C it is B.
                return this.EmployeeFunctions != null ? (this.EmployeeFunctions.Any(f => !f.IsDeleted) ? (this.EmployeeFunctions.Any(f => !f.IsDeleted && f.IsDefault) ? this.EmployeeFunctions.FirstOrDefault(f => !f.IsDeleted && f.IsDefault) : this.EmployeeFunctions.FirstOrDefault(f => !f.IsDeleted)) : null) : null;
            }
        }

        /// <summary>
        /// Defaults to None and is reachable only through DefaultGroup; the NotMapped attribute
        /// keeps it out of the database model.
        /// </summary>
        [NotMapped]
        private DefaultEmployeeProjectDataGroup defaultGroup = DefaultEmployeeProjectDataGroup.None;

        /// <summary>
        /// Returns the resolved short name, so it can be the Employee's short name rather than the
        /// stored column value.
        /// </summary>
        public override string ToString()
        {
            return EmployeeShort;
        }

        /// <summary>
        /// Returns false when another entry in the same project and company entry already holds
        /// aName. An entry holds it either through its stored short name or, with
        /// UseStandardEmployeeShort set, through its Employee's short name. The entry with id
        /// aEmployeeProjectDataId is excluded, so a row does not clash with itself.
        /// </summary>
        public static bool CheckNameIsAvailable(string aName, int aCompanyProjectDataId, int aEmployeeProjectDataId, Entities aContext, int aProjectID = 0)
        {
            // A positive aProjectID is used directly and skips the lookups below.
            if (aProjectID > 0)
                return !aContext.EmployeeProjectData.Any(e => e.EmployeeProjectDataID != aEmployeeProjectDataId && e.ProjectID == aProjectID && e.CompanyProjectDataID == aCompanyProjectDataId && (e.EmployeeShort == aName || (e.UseStandardEmployeeShort && e.Employee.EmployeeShort == aName)));

            // Without a project id, the project is taken from the company entry, and First throws
            // if no CompanyProjectData row has that id. With no company entry, the project is the
            // one whose ProjectNumber equals Coop's OldProjectId.
            if (aCompanyProjectDataId > 0)
                aProjectID = aContext.CompanyProjectData.First(s => s.CompanyProjectDataID == aCompanyProjectDataId).ProjectID;
            else
                aProjectID = aContext.Projects.FirstOrDefault(x => x.ProjectNumber == Coop.Coop.Instance.OldProjectId).ProjectID;

            // With aCompanyProjectDataId 0 this only compares against entries whose
            // CompanyProjectDataID is also 0.
            return !aContext.EmployeeProjectData.Any(e => e.EmployeeProjectDataID != aEmployeeProjectDataId && e.ProjectID == aProjectID && e.CompanyProjectDataID == aCompanyProjectDataId && (e.EmployeeShort == aName || (e.UseStandardEmployeeShort && e.Employee.EmployeeShort == aName)));
        }

        /// <summary>
        /// Convenience overload that opens a default context for the duration of the call and uses
        /// the current user environment from RightsManager.
        /// </summary>
        public static EmployeeProjectData CreateEmployeeProjectDataFromEmployee(Employee aEmployee, int aProjectID, int aCompanyProjectDataID, string aDisplayNameTemplate = null)
        {
            using (Entities aContext = CurrentState.GetDefaultEntities(false))
            {
                return CreateEmployeeProjectDataFromEmployee(RightsManager.UserEnvironment, aContext, aEmployee, aProjectID, aCompanyProjectDataID, aDisplayNameTemplate);
            }
        }

        /// <summary>
        /// Builds a new entry linked to aEmployee with every UseStandard flag on, copies the
        /// Employee's values into the local fields as well, checks the short name, then saves. It
        /// returns the saved entity, or null if saving fails.
        /// </summary>
        public static EmployeeProjectData CreateEmployeeProjectDataFromEmployee(CurrentUserEnvironment aEnvironment, Entities aContext, Employee aEmployee, int aProjectID, int aCompanyProjectDataID, string aDisplayNameTemplate = null)
        {
            // The local copies are filled even though the flags make the getters read the
            // Employee. This keeps usable values in place if a flag is later cleared or the link
            // is removed.
            EmployeeProjectData lReturn = new EmployeeProjectData()
            {
                EmployeeID = aEmployee.EmployeeID,
                ProjectID = aProjectID,
                UseStandardCompanyDepartment = true,
                DepartmentID = aEmployee.DepartmentID,
                UseStandardEmployeeAbbreviation = true,
                EmployeeAbbreviation = aEmployee.EmployeeAbbreviation,
                UseStandardEmployeeFirstName = true,
                EmployeeFirstName = aEmployee.EmployeeFirstName,
                UseStandardEmployeeGender = true,
                EmployeeGender = aEmployee.EmployeeGender,
                UseStandardEmployeeImage = true,
                BinaryImageID = null,
                EmployeeIsDisabled = false,
                UseStandardEmployeeLastName = true,
                EmployeeLastName = aEmployee.EmployeeLastName,
                UseStandardEmployeeTitle = true,
                EmployeeTitle = aEmployee.EmployeeTitle,
                UseStandardEmployeeTitleIntern = true,
                EmployeeTitleIntern = aEmployee.EmployeeTitleIntern,
                EmployeePostTitle = aEmployee.EmployeePostTitle,
                UseStandardEmployeeMailAddresses = true,
                UseStandardEmployeeTelephones = true,
                CreatedByID = aEnvironment.CurrentUserId,
                CreationDate = DateTime.Now,
                LastModifiedByID = aEnvironment.CurrentUserId,
                LastModifiedDate = DateTime.Now,
                UseStandardEmployeeFunctions = true,
            };

            // The new entry's id is still 0 here, so no existing row is excluded and any entry in
            // the project and company entry with that short name counts as a clash.
            if (!CheckNameIsAvailable(aEmployee.EmployeeShort, aCompanyProjectDataID, lReturn.EmployeeProjectDataID, aContext, aProjectID))
            {
                // On a clash the name gets an underscore and the current DateTime ticks appended,
                // for example "MUE" becomes "MUE_638..."; the flag is cleared so the getter
                // returns this suffixed local value instead of the Employee's.
                lReturn.EmployeeShort = aEmployee.EmployeeShort + $"_{DateTime.Now.Ticks}";
                lReturn.UseStandardEmployeeShort = false;
            }
            else
            {
                // The name is free, so the entry keeps following the Employee's short name and
                // also stores a copy locally.
                lReturn.EmployeeShort = aEmployee.EmployeeShort;
                lReturn.UseStandardEmployeeShort = true;
            }

            if (aDisplayNameTemplate != null)
                lReturn.EmployeeDisplayFormat = aDisplayNameTemplate;

            // Set after the name check, which received aCompanyProjectDataID directly as a
            // parameter.
            lReturn.CompanyProjectDataID = aCompanyProjectDataID;
            // Replaces the Employee's DepartmentID assigned in the initializer with the context's
            // default department.
            lReturn.DepartmentID = Department.GetDefaultDepartment(aContext).DepartmentID;

            // Added before SaveChanges. If saving fails, the entity stays added to the context,
            // which belongs to the caller in this overload.
            aContext.EmployeeProjectData.Add(lReturn);
            try
            {
                aContext.SaveChanges();
            }
            catch (Exception e)
            {
                // Any save error is logged with its message only, and null is returned instead of
                // rethrowing.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Level4_Error, "AddressMain.CreateEmployeeProjectData(Employee employee)", e.Message);
                return null;
            }
            return lReturn;
        }

        /// <summary>
        /// Derives a short name from a last name and then appends " 1", " 2" and so on until
        /// CheckNameIsAvailable accepts it. The value returned is the last candidate reached, even
        /// if an exception ends the search early.
        /// </summary>
        public static string GenerateShortName(string EmployeeLastName, int? companyPDId, Entities aContext, int employeePDId = 0, int aProjectID = 0)
        {
            // Outside the try, so a null EmployeeLastName throws to the caller instead of being
            // logged.
            string lNewEmployeeShort = EmployeeLastName.Trim();
            try
            {
                // Names of 30 characters or more are cut to 30. If the cut leaves at least three
                // pieces, the last piece, which may be a cut-off word, is dropped, and the piece
                // before it is kept only when it is longer than one character.
                if (lNewEmployeeShort.Length >= 30)
                {
                    lNewEmployeeShort = lNewEmployeeShort.Substring(0, 30);
                    string[] lSubstrings = StringTools.sWhitespace.Split(lNewEmployeeShort);

                    // Example, assuming StringTools.sWhitespace splits at the spaces: "Alpha Beta
                    // Gamma Delta Epsilon Zeta" is cut to "Alpha Beta Gamma Delta Epsilon", which
                    // gives five pieces. Pieces 0 to 2 are added with a trailing space, piece 3
                    // "Delta" is longer than 1 and is added, and "Epsilon" is dropped, so the
                    // result is "Alpha Beta Gamma Delta".
                    if (lSubstrings.Length >= 3)
                    {
                        lNewEmployeeShort = "";

                        for (int x = 0; x < lSubstrings.Length - 1; x++)
                        {
                            // Only the second-last piece (index Length - 2) gets the length test
                            // and no trailing space; the loop never reaches the last piece.
                            if (x != lSubstrings.Length - 2)
                                lNewEmployeeShort += lSubstrings[x] + " ";
                            else if (lSubstrings[x].Length > 1)
                                lNewEmployeeShort += lSubstrings[x];
                        }

                        lNewEmployeeShort = lNewEmployeeShort.Trim();
                    }
                }

                string lTempShort = lNewEmployeeShort.Trim();
                // A null company entry id becomes 0, which CheckNameIsAvailable treats as "no
                // company entry" when resolving the project.
                int lCompanyId = 0;
                if (companyPDId != null)
                    lCompanyId = companyPDId.Value;

                int count = 1;
                // Each candidate is built from the unsuffixed base, so the suffix is replaced
                // rather than stacked: "Meier" taken, then "Meier 1" taken, then "Meier 2"
                // returned. Every pass runs one database query.
                while (!CheckNameIsAvailable(lNewEmployeeShort, lCompanyId, employeePDId, aContext, aProjectID))
                {
                    lNewEmployeeShort = lTempShort + " " + count.ToString();
                    count++;
                }
            }
            catch (Exception ex)
            {
                // Lookup errors are only logged, and the candidate reached so far is returned,
                // possibly one that has not been confirmed as free.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Level4_Error, "EmployeeProjectData.GenerateShortName", "Error while generating ShortName. ", ex);
            }
            return lNewEmployeeShort;
        }

        [NotMapped]
        [EmployeeProjectData.LocalDisplayName("EmployeeGender")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeGender")]
        public string BindingGender
        {
            get
            {
                // Finds the enum record whose key prints the same as EmployeeGender and returns
                // its display string; if none matches, it returns the last record's display
                // string.
                enumRecord[] values = EnumHelper.getEnumValues(typeof(Gender)).ToArray();
                foreach (enumRecord pair in values)
                {
                    if (pair.KeyValue.ToString() == EmployeeGender.ToString()) return pair.StringValue;
                }

                //Sollte nicht passieren, aber for safety, letztes Element zurückgeben
                return values.Last().StringValue;
            }
        }

        [NotMapped]
        public BindingList<Telephone> BindingListEmployeeTelephones
        {
            // Builds a new list on every read, without deleted entries and sorted by Type. Adding
            // to or removing from the returned BindingList does not change EmployeeTelephones.
            get { return new BindingList<Telephone>(this.EmployeeTelephones.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList()); }
        }

        [NotMapped]
        public Telephone EmployeeDefaultTelephone
        {
            // Null when no non-deleted telephone is marked as default, even if other telephones
            // exist.
            get { return this.EmployeeTelephones.FirstOrDefault(t => !t.IsDeleted && t.IsDefault); }
        }

        [NotMapped]
        public BindingList<MailAddress> BindingListEmployeeMailAddresses
        {
            get { return new BindingList<MailAddress>(this.EmployeeMailAddresses.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList()); }
        }

        [NotMapped]
        public MailAddress EmployeeDefaultMailAddress
        {
            get { return this.EmployeeMailAddresses.FirstOrDefault(t => !t.IsDeleted && t.IsDefault); }
        }

        [NotMapped]
        public bool HasMailAddresses
        {
            // True only when a non-deleted default address exists; an entry whose addresses are
            // all non-default reports false.
            get { return EmployeeDefaultMailAddress != null; }
        }

        [NotMapped]
        public BindingList<EmployeeFunction> BindingListEmployeeFunctions
        {
            get { return new BindingList<EmployeeFunction>(this.EmployeeFunctions.Where(t => !t.IsDeleted).OrderBy(e => e.FunctionShort).ToList()); }
        }

        [NotMapped]
        public BindingList<EmployeeAttributeValue> BindingListEmployeeAttributeValues
        {
            // Sorting reads e.Attribute.AttributeLong, so the Attribute navigation of every
            // non-deleted value must be available.
            get { return new BindingList<EmployeeAttributeValue>(this.EmployeeAttributeValues.Where(t => !t.IsDeleted).OrderBy(e => e.Attribute.AttributeLong).ToList()); }
        }
        public virtual ICollection<EmployeeAttributeValue> EmployeeProjectDataAttributeValues
        {
            get
            {
                // Uses a List, unlike the HashSet sets above, but follows the same
                // create-on-first-read rule.
                return _employeeProjectDataAttributeValues = _employeeProjectDataAttributeValues ?? new List<EmployeeAttributeValue>();
            }
            set
            {
                _employeeProjectDataAttributeValues = value;
            }
        }
        ICollection<EmployeeAttributeValue> _employeeProjectDataAttributeValues;
        [NotMapped]
        public virtual ICollection<EmployeeAttributeValue> EmployeeAttributeValues
        {
            get
            {
                // With a linked Employee, this returns a new list with the project-specific values
                // first and then the Employee's values. Items added to that list are not stored
                // anywhere.
                if (Employee != null)
                {
                    return new List<EmployeeAttributeValue>(EmployeeProjectDataAttributeValues.Concat(Employee.EmployeeAttributeValues).ToList());
                }

                //Ansonsten liefern wir die Projektdaten-spezifischen Attributes
                return this.EmployeeProjectDataAttributeValues;
            }
        }

        [NotMapped]
        [EmployeeProjectData.LocalDisplayName("EmployeeAttributes")]
        [EmployeeProjectData.LocalDescription("DescriptEmployeeAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            get
            {
                // Wraps the combined attribute values together with this entry's id and project id
                // for the property grid's type converter; a new wrapper is built on each read.
                return new AttributeValueCollection(EmployeeAttributeValues, EmployeeProjectDataID, this.ProjectID);
            }
        }

        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get
            {
                return EmployeeProjectDataID;
            }
        }

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get
            {
                return AttributeValueCollectionType.Employee;
            }
        }

        [NotMapped]
        private bool _syncOverwrite;

        /// <summary>
        /// Only holds a flag for callers; nothing in this class reads it.
        /// </summary>
        [NotMapped]
        public bool SyncOverwrite { get => _syncOverwrite; set => _syncOverwrite = value; }

        [NotMapped]
        public DefaultEmployeeProjectDataGroup DefaultGroup { get => defaultGroup; set => defaultGroup = value; }

        /// <summary>
        /// True whenever EmployeeID has a value, whether or not the Employee navigation is loaded.
        /// </summary>
        [NotMapped]
        public bool EmployeeIsLinkedToCentralForDataBinding => EmployeeID.HasValue;

        #region Equality Optimizer
        internal bool CompareEqual(Entities aContext, int aEmployeeProjectDataID)
        {
            try
            {
                //Den aktuellen Datensatz aus der Datenbank holen.
                EmployeeProjectData lRef = aContext.EmployeeProjectData.Include(s => s.EmployeeProjectDataMailAddresses).Include(s => s.EmployeeProjectDataTelephones).Include(s => s.EmployeeProjectDataFunctions).Include(s => s.EmployeeProjectDataAttributeValues).Include(s => s.Department).Include(s => s.Employee.EmployeeMailAddresses).Include(s => s.Employee.EmployeeTelephones).Include(s => s.Employee.EmployeeFunctions).Include(s => s.Employee.EmployeeAttributeValues).Include(s => s.Employee.Department).FirstOrDefault(e => e.EmployeeProjectDataID == aEmployeeProjectDataID);

                // Loads the stored row with its own and its Employee's collections and compares it
                // with this instance. If no row has that id, lRef is null, the access here throws,
                // and the catch returns false. The short name also counts as equal when the stored
                // value is this short name followed by "_(".
                if ((lRef.EmployeeShort != this.EmployeeShort) && (!lRef.EmployeeShort.StartsWith(this.EmployeeShort + "_(")))
                    return false;

                if (lRef.EmployeeFirstName != this.EmployeeFirstName)
                    return false;

                if (lRef.EmployeeLastName != this.EmployeeLastName)
                    return false;

                if (lRef.EmployeeAbbreviation != this.EmployeeAbbreviation)
                    return false;

                if (lRef.EmployeeGender != this.EmployeeGender)
                    return false;

                if (lRef.EmployeeTitle != this.EmployeeTitle)
                    return false;

                if (lRef.EmployeePostTitle != this.EmployeePostTitle)
                    return false;

                if (lRef.EmployeeTitleIntern != this.EmployeeTitleIntern)
                    return false;

                if (lRef.EmployeeIsDisabled != this.EmployeeIsDisabled)
                    return false;

                // Comparing EmployeeID catches a change of linked Employee even when both
                // Employees share the same resolved field values.
                if (lRef.EmployeeID != this.EmployeeID)
                    return false;

                // Departments count as equal when both are null or when both DepartmentShort
                // values match; the department ids are not compared.
                if ((lRef.Department == null && this.Department != null) || (lRef.Department != null && this.Department == null) || (lRef.Department != null && this.Department != null && lRef.Department.DepartmentShort != this.Department.DepartmentShort))
                    return false;

                // The counts use the resolved collections, so deleted items count too, and the
                // result depends on each UseStandard flag of both the stored row and this
                // instance.
                if (lRef.EmployeeMailAddresses.Count() != this.EmployeeMailAddresses.Count())
                    return false;

                if (lRef.EmployeeTelephones.Count() != this.EmployeeTelephones.Count())
                    return false;

                if (lRef.EmployeeFunctions.Count() != this.EmployeeFunctions.Count())
                    return false;

                if (lRef.EmployeeProjectDataAttributeValues.Count() != this.EmployeeProjectDataAttributeValues.Count())
                    return false;

                // Each stored item must have a match in this instance with the same key and
                // IsDefault value. Together with the equal counts above, this is how the
                // collections are compared; the reverse direction is not checked.
                foreach (MailAddress lEmployeeMailAddresses in lRef.EmployeeMailAddresses)
                {
                    if (this.EmployeeMailAddresses.Any(s => s.Address == lEmployeeMailAddresses.Address && s.IsDefault == lEmployeeMailAddresses.IsDefault) == false)
                        return false;
                }

                foreach (Telephone lEmployeeTelephones in lRef.EmployeeTelephones)
                {
                    if (this.EmployeeTelephones.Any(s => s.Number == lEmployeeTelephones.Number && s.IsDefault == lEmployeeTelephones.IsDefault) == false)
                        return false;
                }

                foreach (EmployeeFunction lEmployeeFunctions in lRef.EmployeeFunctions)
                {
                    if (this.EmployeeFunctions.Any(s => s.FunctionID == lEmployeeFunctions.FunctionID && s.IsDefault == lEmployeeFunctions.IsDefault) == false)
                        return false;
                }

                // Attribute values compare only the project-specific collection, not the
                // Employee's values added by EmployeeAttributeValues.
                foreach (EmployeeAttributeValue lEmployeProjectDataAttributeValues in lRef.EmployeeProjectDataAttributeValues)
                {
                    if (this.EmployeeProjectDataAttributeValues.Any(s => s.AttributeID == lEmployeProjectDataAttributeValues.AttributeID && s.Value == lEmployeProjectDataAttributeValues.Value) == false)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing row, is logged and treated as "not equal".
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Level4_Error, "XControllerCleanDatabase.CompareEqual()", "Error while deleting orphaned data", ex);
                return false;
            }

        }
        #endregion Equality Optimizer

        //Felder für das PropertyGrid
        [NotMapped]
        public string DataBindingCompanyShort
        {
            get
            {
                string lCompanyShort = string.Empty;
                // Empty when the company entry is not loaded, so binding never gets null.
                if (this.CompanyProjectData != null)
                    lCompanyShort = this.CompanyProjectData.CompanyShort;

                return lCompanyShort;
            }
        }

        [NotMapped]
        public string DataBindingEmployeeDefaultFunction
        {
            get
            {
                string lDefFunction = string.Empty;
                // Reads EmployeeDefaultFunction twice, so the function lookup runs twice.
                if (EmployeeDefaultFunction != null)
                    lDefFunction = EmployeeDefaultFunction.FunctionShort;

                return lDefFunction;
            }
        }

        [NotMapped]
        public string AddressSortingNumber
        {
            get
            {
                // Both numbers are padded to at least four digits, company entry first: company
                // sorting 3 and entry sorting 12 give "0003.0012". Without a company entry the
                // prefix is "0000", and numbers above 9999 make the part longer.
                string lAddressSortingNumber = this.SortingNumber.ToString("D4");
                string lAddressGroupSortingNumber = "0000";

                if (this.CompanyProjectData != null)
                    lAddressGroupSortingNumber = this.CompanyProjectData.SortingNumber.ToString("D4");

                return lAddressGroupSortingNumber + "." + lAddressSortingNumber;
            }
        }

        [NotMapped]
        public List<ContactFunction> ContactFunctions
        {
            get
            {
                List<ContactFunction> lReturn = new List<ContactFunction>();
                // Casts every function, including deleted ones, to ContactFunction, and returns a
                // new list on each read.
                foreach (EmployeeFunction nFunctoin in this.EmployeeFunctions)
                    lReturn.Add((ContactFunction)nFunctoin);

                return lReturn;
            }
        }

        [NotMapped]
        public bool IsAssigned { get; set; }

        /// <summary>
        /// Returns true, if this AddressBookEntry is in use in the loaded project.
        /// </summary>
        public bool IsUsedInProject(Entities aContext)
        {
            // The list of places where the entry is used is filled by the call but thrown away;
            // only the yes-or-no answer is returned.
            return AddressBookStatics.IsEmployeeProjectDataInUse(EmployeeProjectDataID, aContext, out List<string> empty);
        }

        /// <summary>
        /// The display name is the lower-cased resolved short name, so it can come from the
        /// Employee.
        /// </summary>
        public override string DisplayName => this.EmployeeShort.ToLower();

        public override string FilterDisplayName => this.DisplayName.ToLower();

        public override string FilterPropertyOne => this.EmployeeShort.ToLower();

        public override string FilterPropertyTwo => this.EmployeeLongName.ToLower();

        /// <summary>
        /// Empty when Project is not loaded, rather than an error.
        /// </summary>
        public override string FilterPropertyThree => Project == null ? string.Empty : this.Project.ProjectShort.ToLower();

        /// <summary>
        /// Lets the filter also show the owning company entry alongside this entry.
        /// </summary>
        public override List<int> FilterPropertyLinkedIdsToShow => new List<int>() { CompanyProjectDataID };

        public override EntityModelType FilterPropertyAdditionalEntityInformation => EntityModelType.EmployeeProjectData;
    }
}
