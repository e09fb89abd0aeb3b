/*
 * Models a stored employee record as an Entity Framework entity, carrying localized property-grid
 * labels, JSON serialization markers and address-book export markers on its properties. Computed,
 * unmapped properties derive long names, a fallback department, a default function, lowercase
 * filter keys and sorted binding lists from the stored fields and the lazily created child
 * collections. Static helpers build a short name that is unique among the non-deleted employees of
 * one company, and turn project-scoped employee data into a new unsaved employee with copied
 * telephones, mail addresses and functions. Instance queries check whether the employee or its
 * short name is already used in a project. A companion attribute-value entity can hang on either
 * an employee or a project-scoped employee record, and reports which one it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Constants;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
	/// <summary>Representation of the Employee. </summary>
    public class Employee : ModelBase, IUsableByPropertyGrid, IPersonGenerics
    {
        /// <summary>
        /// Per-instance cache for the DefaultDepartment property; it stays null until that property
        /// is first read, and it is never written back to the database.
        /// </summary>
        [NotMapped]
        Department defaultDepartment;//kann nicht in Entities gesetzt werden, da Department ein Datenbankfeld ist
        #region PropertyBag

        #region common Properties

        /// <summary>Returns/Sets the Employee ID. Primary Key</summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeID { get; set; }

        /// <summary>
        /// Returns the sync ID of the Employee
        /// </summary>
        [NotMapped]
        [JsonProperty]
        [JsonPropertyFilter(ForCustomer = "altatia")]
        public string EmployeeGuid
        {
            // Exposes the sync identifier held by the base class; it is only serialized when the
            // customer filter on the attribute applies.
            get { return SyncGartetixApiSyncID; }
        }

        /// <summary>Returns the Employee ID. Primary Key</summary>
        [JsonProperty("EmployeeID")]
        [JsonPropertyFilter(ForAll = true)]
        public override int ID
        {
            // Mirrors EmployeeID so that code working on the base type can read the key, and it is
            // serialized under the name "EmployeeID".
            get { return EmployeeID; }
        }

        /// <summary>
        /// Attribute arguments must be constants, so this attribute stores only the resource key
        /// and resolves the localized label each time DisplayName is read.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName
            {
                get
                {
                    // Looks the key up in the shared resource manager on every read, so the label
                    // follows whatever culture that manager resolves at that moment.
                    return ProLocalization.resMan.GetString(DisplayNameValue);
                }
            }

            /// <summary>
            /// DisplayNameValue is the protected backing value of the base attribute; here it holds
            /// the resource key rather than displayable text.
            /// </summary>
            public LocalDisplayName(string resxString) : base()
            {
                DisplayNameValue = resxString;
            }
        }
        /// <summary>
        /// Works like LocalDisplayName, but for the description text shown in the property grid.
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

            public LocalDescription(string resxString) : base()
            {
                DescriptionValue = resxString;
            }
        }
        /// <summary>
        /// The short name is indexed because it is the key that GenerateShortName and
        /// CheckNameIsAvailable keep unique per company, and it is also the value that ToString,
        /// DisplayName and the filter properties return.
        /// </summary>
        [JsonProperty]       
        [LocalDisplayName("EmployeeShortName")]
        [LocalDescription("DescriptEmployeeShortName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [Index]
        public string EmployeeShort { get; set; }

        /// <summary>	Returns/Sets the Employee First Name. </summary>
        /// <value>	The first name. </value>
        [JsonProperty]
        [LocalDisplayName("EmployeeFirstName")]
        [LocalDescription("DescriptEmployeeFirstName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string EmployeeFirstName { get; set; }

        /// <summary>	Returns/Sets the Employee Last Name. </summary>
        /// <value>	The name of the last. </value>
        [JsonProperty]
        [LocalDisplayName("EmployeeLastName")]
        [LocalDescription("DescriptEmployeeLastName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string EmployeeLastName { get; set; }

        /// <summary>	Returns/Sets the Employee Abbreviation. </summary>
        /// <value>	The employee abbreviation. </value>
        [JsonProperty]
        [LocalDisplayName("EmployeeAbbrevation")]
        [LocalDescription("DescriptEmployeeAbbrevation")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string EmployeeAbbreviation { get; set; }

        [JsonProperty]
        [LocalDisplayName("EmployeeGender")]
        [LocalDescription("DescriptEmployeeGender")]
        [AddressbookExportAllowed]        
        public Gender EmployeeGender { get; set; }

        [JsonProperty]
        [LocalDisplayName("EmployeeTitle")]
        [LocalDescription("DescriptEmployeeTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]        
        public string EmployeeTitle { get; set; }

        [JsonProperty]
        [LocalDisplayName("EmployeeInternTitle")]
        [LocalDescription("DescriptEmployeeInternTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string EmployeeTitleIntern { get; set; }

        [JsonProperty]
        [LocalDisplayName("EmployeePostTitle")]
        [LocalDescription("DescriptEmployeePostTitle")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string EmployeePostTitle { get; set; }

        /// <summary>
        /// Format string handed to StringTools.GetEmployeeLongName; it is exported to the address
        /// book but marked as forbidden for the Excel export.
        /// </summary>
        [LocalDisplayName("EmployeeDisplayFormatTitle")]
        [LocalDescription("DescriptEmployeeDisplayFormatTitle")]
        [AddressbookExportAllowed]
        [AddressbookExportExcelForbidden]
        [Column(TypeName = "nvarchar")]        
        public string EmployeeDisplayFormat { get; set; }

        /// <summary>
        /// Nullable foreign key, so an employee may have no image; the ForeignKey attribute on the
        /// navigation below binds the two together.
        /// </summary>
        public int? EmployeeImageID { get; set; }
        [ForeignKey("EmployeeImageID")]
        public BinaryImage EmployeeImage { get; set; }

        [NotMapped]
        [AddressbookExportAllowed]
        [AddressbookExportExcelForbidden]
        public string EmployeeLongName
        {
            get
            {
                // Each null part is replaced by an empty string before formatting, so the helper
                // never receives null even for an employee with only a last name.
                return StringTools.GetEmployeeLongName(this.EmployeeTitle??"", 
                    this.EmployeeFirstName??"", this.EmployeeLastName??"", 
                    this.EmployeePostTitle??"", this.EmployeeDisplayFormat??"");
            }
        }
        
        [NotMapped]
        [AddressbookExportExcelForbidden]
        public string EmployeeLongNameNoTitles
        {
            get
            {
                return StringTools.GetEmpLongNameNoTitles(this.EmployeeFirstName??"", this.EmployeeLastName??"");
            }
        }

        /// <summary>
        /// DepartmentID is a non-nullable int, so every stored employee points at some department
        /// row; EmployeeDepartment decides whether that row is usable.
        /// </summary>
        [JsonProperty]
        public int DepartmentID { get; set; }
        public Department Department { get; set; }

        [AddressbookExportAllowed]
        [LocalDisplayName("EmployeeDepartment")]
        [LocalDescription("DescriptEmployeeDepartment")]
        public Department EmployeeDepartment
        {
            get
            {
                // A missing navigation and a department whose short name is the empty string are
                // treated alike, and both fall back to the default department.
                if (Department == null || Department.DepartmentShort == "")
                {
                    return DefaultDepartment;
                }
                else
                {
                    return Department;
                }
            }
        }
        [NotMapped]
        private Department DefaultDepartment
        {
            get
            {
                if(defaultDepartment == null)
                {
                    // Opens and disposes its own context, so the first read costs one database
                    // query and can happen without a caller's context; the loaded department is
                    // kept only in this instance.
                    using (var lContext = CurrentState.GetDefaultEntities(false))
                    {
                        defaultDepartment = Gartetix.GartetixX.Data.Department.GetDefaultDepartment(lContext);
                    }
                }
                return defaultDepartment;
            }
        }

        /// <summary>
        /// CompanyID also scopes short-name uniqueness: two employees in different companies may
        /// share a short name.
        /// </summary>
        [AddressbookExportAllowed]
        [JsonProperty]
        public int CompanyID { get; set; }
        public Company Company { get; set; }
       
        #endregion

        private ICollection<EmployeeMailAddress> _employeeMailAddresses;

        /// <summary> Collection of Mail Adresses belonging to Employee. </summary>
        /// <value> List of type Employee Mail Address. </value>

        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual ICollection<EmployeeMailAddress> EmployeeMailAddresses
        {
            // Created on first access, so callers and CreateEmployeeFromEmployeeProjectDataObject
            // can Add to the collection without a null check; the setter lets Entity Framework
            // supply its own collection.
            get { return _employeeMailAddresses ?? (_employeeMailAddresses = new HashSet<EmployeeMailAddress>()); }
            set { _employeeMailAddresses = value; }
        }

        private ICollection<EmployeeTelephone> _employeeTelephones;

        /// <summary> Collection of Telephone Numbers belonging to Employee. </summary>
        /// <value>	The employee telephones. </value>
        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual ICollection<EmployeeTelephone> EmployeeTelephones
        {
            get { return _employeeTelephones ?? (_employeeTelephones = new HashSet<EmployeeTelephone>()); }
            set { _employeeTelephones = value; }
        }

        private ICollection<EmployeeProjectData> _employeeProjectData;

        /// <summary> Collection of Employee Project Data Values belonging to Employee. </summary>
        /// <value>	The employee project data. </value>
        public virtual ICollection<EmployeeProjectData> EmployeeProjectData
        {
            get { return _employeeProjectData ?? (_employeeProjectData = new HashSet<EmployeeProjectData>()); }
            set { _employeeProjectData = value; }
        }

        /// <summary>
        /// Set by callers and never stored; it narrows HasEmployeeProjectDataInRelationProjectId to
        /// one project.
        /// </summary>
        [NotMapped]
        public int? RelationProjectId { get; set; }
        
        [NotMapped]
        public bool HasEmployeeProjectDataInRelationProjectId
        {
            get
            {
                // With a project set, only project data of that project counts; with null, any
                // project data at all does.
                if (RelationProjectId != null)
                    return this.EmployeeProjectData.Any(s => s.ProjectID == RelationProjectId);
                return HasEmployeeProjectData;
            }
        }
        [NotMapped]
        public bool HasEmployeeProjectData
        {
            get
            {
                return this.EmployeeProjectData.Any();
            }
        }

        private ICollection<EmployeeFunction> _employeeFunctions;

        /// <summary>	Collection of Functions belonging to Employee. </summary>
        /// <value>	The employee functions. </value>
        [JsonProperty]
        [AddressbookExportAllowed]
        public virtual ICollection<EmployeeFunction> EmployeeFunctions
        {
            get { return _employeeFunctions ?? (_employeeFunctions = new HashSet<EmployeeFunction>()); }
            set { _employeeFunctions = value; }
        }

        [NotMapped]
        [LocalDisplayName("EmployeeDefaultFunction")]
        [LocalDescription("DescriptCompanyDefaultFunction")]
        public EmployeeFunction EmployeeDefaultFunction
        {
            get
            {
                // Skips deleted functions and requires the function's EmployeeID to equal this
                // one; both are 0 for an employee not yet saved, so defaults set in
                // CreateEmployeeFromEmployeeProjectDataObject are still found. It returns null
                // when no function is flagged as default.
                return EmployeeFunctions?.FirstOrDefault(f => !f.IsDeleted && f.EmployeeID == EmployeeID && f.IsDefault);
            }
        }

        /// <summary> Is the Employee disabled? </summary>
        /// <value>	Returns/Sets whether this Employee is disabled. </value>

        [LocalDisplayName("IsDisabled")]
        [LocalDescription("DescriptEmployeeStatus")]
        [AddressbookExportAllowed]
        [Index]
        public bool EmployeeIsDisabled { get; set; }

        private ICollection<EmployeeAttributeValue> _employeeAttributeValues;
        public virtual ICollection<EmployeeAttributeValue> EmployeeAttributeValues
        {
            // Unlike the other child collections, this one starts as a List, so duplicates are
            // kept and insertion order is preserved.
            get { return _employeeAttributeValues ?? (_employeeAttributeValues = new List<EmployeeAttributeValue>()); }
            set { _employeeAttributeValues = value; }
        }

        [NotMapped]
        [LocalDisplayName("EmployeeAttributes")]
        [LocalDescription("DescriptEmployeeAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            get
            {
                // A new wrapper is built on every read around the live collection and this
                // employee's ID, so the grid always sees the current attribute values.
                return new AttributeValueCollection(this.EmployeeAttributeValues, this.EmployeeID, 0);
            }
        }
        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            // IdForPropertyGrid and TypeForPropertyGrid tell the property grid which entity and
            // entity kind the attribute collection belongs to.
            get { return EmployeeID; }
        }
        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get { return AttributeValueCollectionType.Employee; }
        }

        /// <summary>
        /// In-memory flag that is never persisted; it only backs the BindingHighlightOutlook
        /// property below.
        /// </summary>
        [NotMapped]
        private bool _bindingHighlightOutlook;
        [NotMapped]
        public bool BindingHighlightOutlook
        {
            get { return _bindingHighlightOutlook; }
            set { _bindingHighlightOutlook = value; }
        }

        #endregion

        #region Methods

        /// <summary>	Returns a String containing the Employee Short Name. </summary>
        /// <returns>	The Employee Short Name. </returns>

        public override string ToString()
        {
            // Returns the short name unchanged, so the result is null for an employee whose short
            // name was never set.
            return EmployeeShort;
		}

        /// <summary>	Generates an unique short name for a new employee. </summary>
        /// <param name="EmployeeLastName">	The Employee Last Name. </param>
        /// <param name="aContext">			The context. </param>
        /// <returns>	A String. </returns>
        public static string GenerateShortName(string EmployeeLastName, int? companyId, Entities aContext, int employeeId = 0)
        {
            // The trim happens before the try block; everything after it runs inside the try.
            var newShortName = EmployeeLastName.Trim();

            try
            {
                // Names of 30 or more characters are cut to 30. If the cut text splits into at
                // least three pieces, the last piece, which may be a word cut in half, is dropped.
                // The piece before it is kept only when it is longer than one character, and the
                // other pieces are rejoined with single spaces.
                if (newShortName.Length >= 30)
                {
                    newShortName = newShortName.Substring(0, 30);
                    var splittedShortname = StringTools.sWhitespace.Split(newShortName);
                    if (splittedShortname.Length >= 3)
                    {
                        newShortName = "";
                        // Trace for the pieces "Alpha", "Beta", "Gamma", "Delta", "Epsi": j runs
                        // from 0 to 3, positions 0 to 2 are appended with a space, position 3
                        // ("Delta") is appended without one, and "Epsi" is never reached, giving
                        // "Alpha Beta Gamma Delta".
                        for (var j = 0; j < splittedShortname.Length - 1; j++)
                        {
                            if (j != splittedShortname.Length - 2)
                            {
                                newShortName = newShortName + splittedShortname[j] + " ";
                            }
                            else
                            {
                                if (splittedShortname[j].Length > 1)
                                    newShortName += splittedShortname[j];
                            }
                        }
                        newShortName = newShortName.Trim();
                    }
                }
                
                // baseName is fixed before any suffix is tried, so the suffixes do not pile up:
                // "Miller" is tried first, then "Miller 1", then "Miller 2", and so on.
                string baseName = newShortName.Trim();

                // A null company is checked as company 0, so employees without a company are
                // compared only with other employees stored with CompanyID 0.
                var checkCompanyId = companyId == null ? 0 : (int)companyId;

                int i = 1;
                // employeeId lets an existing employee keep its own current short name instead of
                // treating it as taken.
                while (!CheckNameIsAvailable(newShortName, checkCompanyId, aContext,employeeId))
                {
                    newShortName = baseName + " " + i;
                    i++;
                }
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and not rethrown, and the method returns
                // whatever value newShortName held at that moment.
                Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Severe, "Employee.GenerateShortName", "Error while generating ShortName. ", ex);
            }

            return newShortName;
        }

        public static bool CheckNameIsAvailable(string aName, int aCompanyId,  Entities aContext, int aEmployeeId = 0)
        {
            // A name is taken only by another employee of the same company that is not deleted;
            // the default aEmployeeId of 0 means no stored employee of one's own is skipped. The
            // check runs as a database query, so employees added to the context but not yet saved
            // are not seen.
            return !aContext.Employees.Any(e => e.EmployeeID != aEmployeeId && !e.IsDeleted && e.CompanyID == aCompanyId && e.EmployeeShort == aName);
        }

        /// <summary>	Create a new Employee in Address List from an EmployeeProjectData object. </summary>
        /// <param name="aEmployeeProjectData"> The EmployeeProjectData object. </param>
        /// <param name="aCompany">				The Company associated with the Employee. </param>
        /// <returns>	The new Employee object. </returns>

        public static Employee CreateEmployeeFromEmployeeProjectDataObject(EmployeeProjectData aEmployeeProjectData, Company aCompany, Entities context)
        {
            // Convenience overload that supplies the current user environment from RightsManager.
            return CreateEmployeeFromEmployeeProjectDataObject(RightsManager.UserEnvironment, context, aEmployeeProjectData, aCompany);
        }

        public static Employee CreateEmployeeFromEmployeeProjectDataObject(CurrentUserEnvironment aEnvironment, Entities aContext, EmployeeProjectData aEmployeeProjectData, Company aCompany)
        {
            // The new employee is not added to aContext here; the caller has to attach and save
            // it. Its EmployeeID stays 0 until it is saved.
            var newEmployee = new Employee();
            newEmployee.EmployeeFirstName = aEmployeeProjectData.EmployeeFirstName;
            newEmployee.EmployeeLastName = aEmployeeProjectData.EmployeeLastName;
            newEmployee.DepartmentID = aEmployeeProjectData.DepartmentID;
            newEmployee.EmployeeAbbreviation = aEmployeeProjectData.EmployeeAbbreviation;
            newEmployee.EmployeeGender = aEmployeeProjectData.EmployeeGender;
            newEmployee.EmployeeImage = aEmployeeProjectData.EmployeeImage;
            newEmployee.EmployeeTitle = aEmployeeProjectData.EmployeeTitle;
            newEmployee.EmployeePostTitle = aEmployeeProjectData.EmployeePostTitle;
            newEmployee.EmployeeTitleIntern = aEmployeeProjectData.EmployeeTitleIntern;
            newEmployee.CompanyID = aCompany.CompanyID;

            // A clash gets an underscore suffix, unlike the spaced suffix in GenerateShortName:
            // "MUE" becomes "MUE_1", then "MUE_2". The check uses the default ID 0 because the new
            // employee has no ID yet.
            var newShort = aEmployeeProjectData.EmployeeShort;
            var idx = 1;

            while (!Employee.CheckNameIsAvailable(newShort, newEmployee.CompanyID, aContext))
            {
                newShort = aEmployeeProjectData.EmployeeShort + "_" + idx;
                idx++;
            }
            newEmployee.EmployeeShort = newShort;

            // Telephones and mail addresses are copied into new child objects with a fresh
            // creation date, so the new employee shares no child rows with the project data.
            foreach (var zTelephone in aEmployeeProjectData.EmployeeProjectDataTelephones)
            {
                var zEmployeeTelephone = new EmployeeTelephone
                {
                    Comment = zTelephone.Comment,
                    IsDefault = zTelephone.IsDefault,
                    Number = zTelephone.Number,
                    Type = zTelephone.Type,
                    CreationDate = DateTime.Now
                };
                newEmployee.EmployeeTelephones.Add(zEmployeeTelephone);
            }

            foreach (var zMailAddress in aEmployeeProjectData.EmployeeMailAddresses)
            {
                var zEmployeeMailAddress = new EmployeeMailAddress
                {
                    Comment = zMailAddress.Comment,
                    IsDefault = zMailAddress.IsDefault,
                    Address = zMailAddress.Address,
                    Type = zMailAddress.Type,
                    CreationDate = DateTime.Now
                };

                newEmployee.EmployeeMailAddresses.Add(zEmployeeMailAddress);
            }

            foreach (var lFunctionProject in aEmployeeProjectData.EmployeeFunctions)
            {
                // Looks for a company-wide function, one whose ProjectID is null, with the same
                // short code as the project function.
                var lFunctionCompany = aContext.Functions.FirstOrDefault(x => x.ProjectID == null && x.FunctionShort == lFunctionProject.FunctionShort);
                if (lFunctionCompany == null)
                {
                    // If none exists, a new company-wide function is built from the project
                    // function's linked Function; it is only inserted when the employee graph is
                    // saved.
                    lFunctionCompany = new Function();
                    lFunctionCompany.CreationDate = DateTime.Now;
                    lFunctionCompany.FunctionShort = lFunctionProject.Function.FunctionShort;
                    lFunctionCompany.FunctionLong = lFunctionProject.Function.FunctionLong;
                    lFunctionCompany.FunctionType = lFunctionProject.Function.FunctionType;
                }
                else if (lFunctionProject.FunctionLong != lFunctionCompany.FunctionLong)
                {
                    // An existing company-wide function takes over the project's long text and is
                    // marked Modified in aContext. Saving that context therefore changes the
                    // function for every employee that uses it, even if the new employee is later
                    // dropped.
                    lFunctionCompany.FunctionLong = lFunctionProject.FunctionLong;
                    aContext.Entry(lFunctionCompany).State = System.Data.Entity.EntityState.Modified;
                }

                var lEmployeeFunction = new EmployeeFunction();
                // A stored function (ID above 0) is linked by its key alone. An unsaved one is
                // linked through the navigation property, so Entity Framework inserts it together
                // with the employee function.
                if (lFunctionCompany.FunctionID > 0)
                {
                    lEmployeeFunction.FunctionID = lFunctionCompany.FunctionID;
                } 
                else
                {
                    lEmployeeFunction.Function = lFunctionCompany;
                }

                lEmployeeFunction.IsDefault = false;
                // This assigns 0, because the employee is not saved yet; the link to the employee
                // comes from adding the function to its collection.
                lEmployeeFunction.EmployeeID = newEmployee.EmployeeID;
                lEmployeeFunction.CreationDate = DateTime.Now;
                newEmployee.EmployeeFunctions.Add(lEmployeeFunction);
            }
            // Every copied function was created with IsDefault false, so when any were copied, the
            // first one the HashSet enumerates becomes the default.
            if (!newEmployee.EmployeeFunctions.Any(f => f.IsDefault) && newEmployee.EmployeeFunctions.Count > 0)
                newEmployee.EmployeeFunctions.FirstOrDefault().IsDefault = true;

            // The source project data is changed as a side effect and switched to the standard
            // employee functions.
            aEmployeeProjectData.UseStandardEmployeeFunctions = true;
            newEmployee.CreationDate = DateTime.Now;
            return newEmployee;
        }

        [NotMapped]
        [LocalDisplayName("EmployeeGender")]
        [LocalDescription("DescriptEmployeeGender")]
        public String BindingGender
        {
            get
            {
                // Finds the display text of the current gender by comparing the enum names as
                // strings; if nothing matches, the last entry of the value list is returned.
                var lGenderListOfValues = EnumHelper.getEnumValues(typeof (Gender)).ToArray();
                foreach (var checkGender in lGenderListOfValues)
                {
                    if (checkGender.KeyValue.ToString() == EmployeeGender.ToString())
                        return checkGender.StringValue;
                }
                return lGenderListOfValues.Last().StringValue;
            }
        }

        [NotMapped]
        public BindingList<EmployeeTelephone> BindingListEmployeeTelephones
        {
            get
            {
                // Each read returns a new snapshot of the non-deleted telephones, sorted by type;
                // adding to or removing from the returned list does not change EmployeeTelephones.
                return new BindingList<EmployeeTelephone>( EmployeeTelephones.Where(t=> !t.IsDeleted).OrderBy(e => e.Type).ToList());
            }
        }

        [NotMapped]
        public BindingList<EmployeeMailAddress> BindingListEmployeeMailAddresses
        {
            get
            {
                return new BindingList<EmployeeMailAddress>( EmployeeMailAddresses.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList());
            }
        }

        [NotMapped]
        public BindingList<EmployeeFunction> BindingListEmployeeFunctions
        {
            get
            {
                return new BindingList<EmployeeFunction>( EmployeeFunctions.Where(t => !t.IsDeleted).OrderBy(e => e.FunctionShort).ToList());
            }
        }
        
        [NotMapped]
        public BindingList<EmployeeAttributeValue> BindingListEmployeeAttributeValues
        {
            get
            {
                // Sorted by the linked attribute's long name, so every non-deleted value has to
                // have its Attribute available when this is read.
                return new BindingList<EmployeeAttributeValue>(EmployeeAttributeValues.Where(t => !t.IsDeleted).OrderBy(e => e.Attribute.AttributeLong).ToList());
            }
        }

        /// <summary>
        ///     checks whether employee is used in a project data context
        /// </summary>
        /// <param name="aContext">		Database connection</param>
        /// <returns>boolean</returns>
        public bool IsUsedInProject(Entities aContext,int? aProjectId)
        {
            // With a project ID, only this employee's project data in that project is checked, and
            // the first entry reported as in use ends the search. With null, the check covers all
            // projects through the other overload.
            if (aProjectId is int lProjectId)
            {
                var lEmployeeProjectDatas = aContext.EmployeeProjectData.Where(s => s.EmployeeID == this.EmployeeID && s.ProjectID == lProjectId).ToList();
                foreach (var lEmployeeProjectData in lEmployeeProjectDatas)
                {
                    List<string> lLog;
                    // The log filled by the check is not used here; only the true or false result
                    // matters.
                    if (AddressBookStatics.IsEmployeeProjectDataInUse(lEmployeeProjectData.EmployeeProjectDataID, aContext, out lLog))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
                return IsUsedInProject(aContext);
        }

        /// <summary>
        ///     checks whether employee is used in a project data context
        /// </summary>
        /// <param name="aContext">		Database connection</param>
        /// <returns>boolean</returns>
        public bool IsUsedInProject(Entities aContext)
        {
            bool isInUse = false;
            // The employee is reloaded from the context together with its project data instead of
            // using the in-memory collection, so only project data already stored is examined.
            var thisEmployeeProjectData = aContext.Employees.Include("EmployeeProjectData").FirstOrDefault(em => em.EmployeeID == this.EmployeeID).EmployeeProjectData;
            foreach (var curEmployeeProjectData in thisEmployeeProjectData)
            {
                List<string> log;
                isInUse = AddressBookStatics.IsEmployeeProjectDataInUse(curEmployeeProjectData.EmployeeProjectDataID, aContext, out log);

                if (isInUse)
                {
                    break;
                }
            }
            return isInUse;
        }

        public bool ShortOrLinkExistsInProject(Entities aContext, int aProjectId)
        {
            // A project ID of 0 or less always yields false without querying.
            if (aProjectId > 0)
            {
                // True when the employee is linked to project data in that project, or when a
                // project record of the same company in that project already holds an entry with
                // the same short name.
                if (aContext.EmployeeProjectData
                    .Any(s => s.ProjectID == aProjectId && s.EmployeeID == this.EmployeeID))
                {
                    return true;
                }
                else if (aContext.CompanyProjectData.Any(s => s.ProjectID == aProjectId && s.CompanyID == this.CompanyID &&
                            s.EmployeeProjectData.Any(e => e.EmployeeShort == this.EmployeeShort)))
                {
                    return true;
                }
            }
            return false;
        }
        public bool ShortWithoutLinkExistsInProject(Entities aContext, int aProjectId)
        {
            if (aProjectId > 0)
            {
                // Like ShortOrLinkExistsInProject, but it only counts same-short entries whose
                // EmployeeID differs from this employee's, so this employee's own entries are
                // ignored.
                if (aContext.CompanyProjectData.Any(s => s.ProjectID == aProjectId && s.CompanyID == this.CompanyID &&
                            s.EmployeeProjectData.Any(e => e.EmployeeShort == this.EmployeeShort && e.EmployeeID != this.EmployeeID)))
                {
                    return true;
                }
            }
            return false;
        }
        [NotMapped]
        public List<ContactFunction> ContactFunctions
        {
            get
            {
                // Copies every employee function, deleted ones included, into a new list typed as
                // ContactFunction.
                var retValue = new List<ContactFunction>();
                foreach (var cf in EmployeeFunctions)
                {

                    retValue.Add(cf);
                }
                return retValue;
            }
        }
        public override string DisplayName
        {
            get
            {
                // The lowercased short name; FilterDisplayName and FilterPropertyOne give the same
                // text.
                return EmployeeShort.ToLower();
            }
        }

        public override string FilterDisplayName
        {
            get
            {
                return DisplayName.ToLower();
            }
        }

        public override string FilterPropertyOne
        {
            get
            {
                return this.EmployeeShort.ToLower();
            }
        }

        public override string FilterPropertyTwo
        {
            get
            {
                // Filtering by the second property uses the formatted long name, so titles and the
                // display format affect what matches.
                return this.EmployeeLongName.ToLower();
            }
        }

        public override string FilterPropertyThree
        {
            get
            {
                return string.Empty;
            }
        }

        public override List<int> FilterPropertyLinkedIdsToShow
        {
            get
            {
                // The employee is linked to exactly one entity for filtering, its company.
                return new List<int> { this.CompanyID };
            }
        }

        public override EntityModelType FilterPropertyAdditionalEntityInformation
        {
            get { return EntityModelType.Employee; }
        }

        #endregion
    }

    /// <summary>
    /// Implements PropertyAttributeOperator specializations for Employee (Attribute Providing Entity)
    /// </summary>
    [TypeConverter(typeof(AttributeValueConverter))]
    public class EmployeeAttributeValue : AttributeValue
    {
        /// <summary> PK for EmployeeAttributeValue table.</summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeAttributeValueID { get; set; }
        [NotMapped]
        public override int ID
        {
            // Mirrors the identity key for code that works on the AttributeValue base type.
            get { return EmployeeAttributeValueID; }
        }

        #region reference Fields
        /// <summary>
        /// Both foreign keys are nullable; which one is set decides whether the value belongs to a
        /// stored employee or to project-scoped employee data.
        /// </summary>
        public int? EmployeeID { get; set; }
        [InverseProperty("EmployeeAttributeValues")]
        public Employee Employee { get; set; }

        public int? EmployeeProjectDataID { get; set; }
        [InverseProperty("EmployeeProjectDataAttributeValues")]
        public EmployeeProjectData EmployeeProjectData { get; set; }
        #endregion reference Fields

        #region Extensions
        [NotMapped]
        public override bool IsProjectBased
        {
            // A value counts as project-based exactly when no employee is linked, whether or not
            // project data is linked.
            get { return !EmployeeID.HasValue; }
        }
        [NotMapped]
        public override int EntityID
        {
            get
            {
                // The project data ID wins when both keys are set, then the employee ID is used,
                // and 0 is returned when neither is set; for example, EmployeeProjectDataID null
                // and EmployeeID 17 gives 17.
                return EmployeeProjectDataID ?? EmployeeID ?? 0;
            }
        }
        #endregion Extensions
    }
}
