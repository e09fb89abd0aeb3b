/*
 * Stores one company's details as they apply inside a single project. Each scalar field either
 * holds a project-local value or, when its UseStandard flag is set and a linked Company is
 * present, passes the read through to that Company. Mail addresses, telephones, departments and
 * functions switch between a local collection and the Company's collection in the same way, while
 * attribute values are merged from both. Static helpers create a project copy from a Company,
 * creating or reusing a copy of its mother company first, and keep short names unique per project
 * by querying the database. Read-only views build filtered, sorted lists and localized names for
 * data binding, property grids and filtering.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Each row belongs to one project through ProjectID and may link to a Company through
    /// CompanyID. A set UseStandard flag has an effect only while the Company navigation is
    /// actually populated; otherwise the getter returns the local backing value.
    /// </summary>
    public class CompanyProjectData : ModelBase, IUsableByPropertyGrid, ICompanyGenerics
    {
        /// <summary>
        /// Backing value for the project-local short name. The getter returns it only when
        /// UseStandardCompanyShort is false or Company is null.
        /// </summary>
        private string _companyShort;

        [LocalDisplayName("CompanyShortName")]
        [LocalDescription("DescriptCompanyShortName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [Index]
        [JsonProperty]
        public string CompanyShort
        {
            get
            {
                // With the flag true and Company loaded, the Company's short name is returned.
                // With the flag true but Company null, the stored local copy is returned instead,
                // so that copy should be kept meaningful.
                if (UseStandardCompanyShort && Company != null)
                    return Company.CompanyShort;

                return _companyShort;
            }
            // The setter always writes the local value, even while the flag makes the getter read
            // from Company. An assignment made in that state stays invisible until the flag is
            // cleared.
            set { _companyShort = value; }
        }

        /// <summary>
        /// CheckNameIsAvailable reads this flag in its database query to decide whether another
        /// row's short name comes from its linked Company.
        /// </summary>
        public bool UseStandardCompanyShort { get; set; }

        private string _companyLong;

        [LocalDisplayName("CompanyLongName")]
        [LocalDescription("DescriptCompanyLongName")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyLong
        {
            get
            {
                if (UseStandardCompanyLong && Company != null)
                    return Company.CompanyLong;

                return _companyLong;
            }
            set { _companyLong = value; }
        }

        public bool UseStandardCompanyLong { get; set; }

        private string _companyAddress;

        [LocalDisplayName("CompanyAddress")]
        [LocalDescription("DescriptCompanyAddress")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyAddress
        {
            get
            {
                if (UseStandardCompanyAddress && Company != null)
                    return Company.CompanyAddress;

                return _companyAddress;
            }
            set { _companyAddress = value; }
        }

        public bool UseStandardCompanyAddress { get; set; }

        private string _companyCountry;

        /// <summary>
        /// Holds a country code rather than a display name; CompanyCountryForDataBinding turns it
        /// into a localized name. Like CompanyAddress, CompanyCity and the other address fields, it
        /// follows the same local-or-Company pattern as CompanyShort.
        /// </summary>
        [LocalDisplayName("CompanyCountryCode")]
        [LocalDescription("DescriptCompanyCountryCode")]
        [AddressbookExportAllowed]
        [AddressbookExportExcelForbidden]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyCountry
        {
            get
            {
                if (UseStandardCompanyCountry && Company != null)
                    return Company.CompanyCountry;

                return _companyCountry;
            }
            set { _companyCountry = value; }
        }

        public bool UseStandardCompanyCountry { get; set; }

        private string _companyCity;

        [LocalDisplayName("CompanyCity")]
        [LocalDescription("DescriptCompanyCity")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyCity
        {
            get
            {
                if (UseStandardCompanyCity && Company != null)
                    return Company.CompanyCity;

                return _companyCity;
            }
            set { _companyCity = value; }
        }

        public bool UseStandardCompanyCity { get; set; }

        private string _companyPostBoxPostalCode;

        [LocalDisplayName("CompanyPostBoxPostalCode")]
        [LocalDescription("DescriptCompanyPostBoxPostalCode")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string CompanyPostBoxPostalCode
        {
            get
            {
                if (UseStandardCompanyPostBoxPostalCode && Company != null)
                    return Company.CompanyPostBoxPostalCode;

                return _companyPostBoxPostalCode;
            }
            set { _companyPostBoxPostalCode = value; }
        }

        public bool UseStandardCompanyPostBoxPostalCode { get; set; }

        private string _companyPostBoxNumber;

        [LocalDisplayName("CompanyPostBoxNumber")]
        [LocalDescription("DescriptCompanyPostBoxNumber")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string CompanyPostBoxNumber
        {
            get
            {
                if (UseStandardCompanyPostBoxNumber && Company != null)
                    return Company.CompanyPostBoxNumber;

                return _companyPostBoxNumber;
            }
            set { _companyPostBoxNumber = value; }
        }

        public bool UseStandardCompanyPostBoxNumber { get; set; }

        private string _companyPostalCode;

        [LocalDisplayName("CompanyPostalCode")]
        [LocalDescription("DescriptCompanyPostalCode")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyPostalCode
        {
            get
            {
                if (UseStandardCompanyPostalCode && Company != null)
                    return Company.CompanyPostalCode;

                return _companyPostalCode;
            }
            set { _companyPostalCode = value; }
        }

        public bool UseStandardCompanyPostalCode { get; set; }

        private string _companyState;

        /// <summary>
        /// Holds a state code that CompanyStateForDataBinding resolves together with the country
        /// code.
        /// </summary>
        [LocalDisplayName("CompanyStateCode")]
        [LocalDescription("DescriptCompanyStateCode")]
        [Column(TypeName = "nvarchar")]
        public string CompanyState
        {
            get
            {
                if (UseStandardCompanyState && Company != null)
                    return Company.CompanyState;

                return _companyState;
            }
            set { _companyState = value; }
        }

        public bool UseStandardCompanyState { get; set; }

        private string _companyHomepage;

        [LocalDisplayName("CompanyHomepage")]
        [LocalDescription("DescriptCompanyHomepage")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string CompanyHomepage
        {
            get
            {
                if (UseStandardCompanyHomepage && Company != null)
                    return Company.CompanyHomepage;

                return _companyHomepage;
            }
            set { _companyHomepage = value; }
        }

        public bool UseStandardCompanyHomepage { get; set; }

        private string _companyUID;

        [LocalDisplayName("CompanyUID")]
        [LocalDescription("DescriptCompanyUID")]
        [AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        public string CompanyUID
        {
            get
            {
                if (UseStandardCompanyUID && Company != null)
                    return Company.CompanyUID;

                return _companyUID;
            }
            set { _companyUID = value; }
        }

        public bool UseStandardCompanyUID { get; set; }

        /// <summary>
        /// Has no UseStandard counterpart, so it is always project-local.
        /// CreateCompanyProjectDataFromCompany initialises it to false.
        /// </summary>
        [LocalDisplayName("IsDisabled")]
        [LocalDescription("DescriptCompanyStatus")]
        [AddressbookExportAllowed]
        [Index]
        public bool CompanyIsDisabled { get; set; }

        /// <summary>
        /// A public field rather than a property, written by the CompanyImage setter. BinaryImageID
        /// is the property that carries the image id.
        /// </summary>
        public BinaryImage BinaryImage;

        public int? BinaryImageID { get; set; }

        public BinaryImage CompanyImage
        {
            get
            {
                // When the image flag is cleared or Company is null, the local image is returned,
                // and it may be null.
                if (UseStandardCompanyImage && Company != null)
                    return Company.CompanyImage;

                return BinaryImage;
            }
            set
            {
                BinaryImage = value;
            }
        }

        public bool UseStandardCompanyImage { get; set; }

        /// <summary>
        /// Refers to another CompanyProjectData row, which is the mother company's copy in a
        /// project, not to a Company. CreateCompanyProjectDataFromCompany fills it with that copy's
        /// CompanyProjectDataID.
        /// </summary>
        public int? MotherCompanyID { get; set; }

        [ForeignKey("MotherCompanyID")]
        public CompanyProjectData MotherCompany { get; set; }

        public int ProjectID { get; set; }

        [ForeignKey("ProjectID")]
        public Project Project { get; set; }

        public int? CompanyID { get; set; }

        /// <summary>
        /// Every passthrough getter depends on this navigation being non-null. Because it is not
        /// virtual, Entity Framework does not lazy-load it, so it must be set, included or loaded
        /// explicitly (as LoadMotherCompany and GetCompanyRootName do) for the flags to take
        /// effect.
        /// </summary>
        public Company Company { get; set; }

        private ICollection<CompanyProjectDataMailAddress> _companyProjectDataMailAddresses;

        [JsonProperty]
        public virtual ICollection<CompanyProjectDataMailAddress> CompanyProjectDataMailAddresses
        {
            // Creates an empty set on first read so callers never get null from the getter.
            // Assigning null through the setter only lasts until the next read.
            get { return _companyProjectDataMailAddresses ?? (_companyProjectDataMailAddresses = new HashSet<CompanyProjectDataMailAddress>()); }
            set { _companyProjectDataMailAddresses = value; }
        }

        public bool UseStandardCompanyMailAddresses { get; set; }

        /// <summary>
        /// Returning the local collection as IEnumerable&lt;MailAddress&gt; compiles only because
        /// CompanyProjectDataMailAddress converts to MailAddress. The result is either the
        /// Company's sequence or the live local collection.
        /// </summary>
        [AddressbookExportAllowed]
        public virtual IEnumerable<MailAddress> CompanyMailAddresses
        {
            get
            {
                if (UseStandardCompanyMailAddresses && Company != null)
                    return Company.CompanyMailAddresses;

                return CompanyProjectDataMailAddresses;
            }
        }

        /// <summary>
        /// Lazily created like the other collections. BindingListEmployees,
        /// FilterPropertyLinkedIdsToShow and IsUsedInProject read it.
        /// </summary>
        private ICollection<EmployeeProjectData> _employeeProjectData;

        [JsonProperty]
        public virtual ICollection<EmployeeProjectData> EmployeeProjectData
        {
            get { return _employeeProjectData ?? (_employeeProjectData = new HashSet<EmployeeProjectData>()); }
            set { _employeeProjectData = value; }
        }

        private ICollection<CompanyProjectDataTelephone> _companyProjectDataTelephones;

        [JsonProperty]
        public virtual ICollection<CompanyProjectDataTelephone> CompanyProjectDataTelephones
        {
            get { return _companyProjectDataTelephones ?? (_companyProjectDataTelephones = new HashSet<CompanyProjectDataTelephone>()); }
            set { _companyProjectDataTelephones = value; }
        }

        public bool UseStandardCompanyTelephones { get; set; }

        [AddressbookExportAllowed]
        public virtual IEnumerable<Telephone> CompanyTelephones
        {
            get
            { 
                if (UseStandardCompanyTelephones && Company != null)
                    return Company.CompanyTelephones;

                return CompanyProjectDataTelephones;
            }
        }

        private ICollection<Department> _departments;

        /// <summary>
        /// Paired through InverseProperty with the CompanyProjectData navigation on Department.
        /// </summary>
        [InverseProperty("CompanyProjectData")]
        public virtual ICollection<Department> Departments
        {
            get { return _departments ?? (_departments = new HashSet<Department>()); }
            set { _departments = value; }
        }

        /// <summary>
        /// Read-only switch between the Company's departments and the local ones, governed by
        /// UseStandardCompanyDepartments.
        /// </summary>
        public virtual IEnumerable<Department> CompanyDepartments
        {
            get
            {
                if(UseStandardCompanyDepartments && Company != null)
                    return Company.Departments;

                return Departments;
            }
        }

        public bool UseStandardCompanyDepartments { get; set; }

        private ICollection<CompanyAttributeValue> _companyProjectDataAttributeValues;

        /// <summary>
        /// Unlike the other collections this one is created as a List, and it has no UseStandard
        /// flag. Its values are always combined with the Company's values in
        /// CompanyAttributeValues.
        /// </summary>
        public virtual ICollection<CompanyAttributeValue> CompanyProjectDataAttributeValues
        {
            get { return _companyProjectDataAttributeValues ?? (_companyProjectDataAttributeValues = new List<CompanyAttributeValue>()); }
            set { _companyProjectDataAttributeValues = value; }
        }

        [NotMapped]
        public virtual ICollection<CompanyAttributeValue> CompanyAttributeValues
        {
            get
            {
                // Local values come first, followed by the Company's values, and duplicates are
                // kept. For example, 2 local and 3 Company values give a new 5-item list. Because
                // that list is rebuilt on each read, adding to it is not persisted.
                if (Company != null)
                    return new List<CompanyAttributeValue>(CompanyProjectDataAttributeValues.Concat(Company.CompanyAttributeValues).ToList());

                // Without a Company the live local collection itself is returned, so adding to it
                // here does change the entity.
                return CompanyProjectDataAttributeValues;
            }
        }

        /// <summary>
        /// Backed by _companyFunctions, which is declared further down.
        /// </summary>
        public virtual ICollection<CompanyFunction> CompanyProjectDataFunctions
        {
            get { return _companyFunctions ?? (_companyFunctions = new HashSet<CompanyFunction>()); }
            set { _companyFunctions = value; }
        }

        [AddressbookExportAllowed]
        [JsonProperty]
        public virtual IEnumerable<CompanyFunction> CompanyFunctions
        {
            get
            {
                if (UseStandardCompanyFunctions && Company != null)
                    return Company.CompanyFunctions;

                return CompanyProjectDataFunctions;
            }
        }

        public bool UseStandardCompanyFunctions { get; set; }

        /// <summary>
        /// Picks the first non-deleted function marked IsDefault, else the first non-deleted
        /// function, else null. For example, from A (deleted, default), B and C (default) it
        /// returns C; with C not marked default it returns B.
        /// </summary>
        [LocalDisplayName("CompanyDefaultFunction")]
        [LocalDescription("DescriptCompanyDefaultFunction")]
        public CompanyFunction CompanyDefaultFunction
        {
            get
            {
                // The null check covers a Company sequence that is null, or a local collection
                // that was set to null and not yet read again through its lazy getter.
                if (CompanyFunctions != null)
                {
                    if (CompanyFunctions.Any(f => !f.IsDeleted))
                    {
                        //Function is of type default, so use this
                        if (CompanyFunctions.Any(f => !f.IsDeleted && f.IsDefault))
                            return CompanyFunctions.FirstOrDefault(f => !f.IsDeleted && f.IsDefault);

                        // With no default flagged, the choice follows the enumeration order of
                        // CompanyFunctions. For a HashSet that order is not defined.
                        return CompanyFunctions.FirstOrDefault(f => !f.IsDeleted);
                    }
                }
                return null;
            }
        }

        private ICollection<CompanyFunction> _companyFunctions;

        private ICollection<Project> _isClientOf;

        private ICollection<Project> _isProjectAuthorOf;

        private ICollection<Project> _isProjectAddressOf;

        /// <summary>
        /// Projects that name this row as their Client; the two collections below do the same for
        /// ProjectAuthor and ProjectAddress through their InverseProperty names.
        /// </summary>
        [InverseProperty("Client")]
        public virtual ICollection<Project> IsClientOf
        {
            get { return _isClientOf ?? (_isClientOf = new HashSet<Project>()); }
            set { _isClientOf = value; }
        }

        [InverseProperty("ProjectAuthor")]
        public virtual ICollection<Project> IsProjectAuthorOf
        {
            get { return _isProjectAuthorOf ?? (_isProjectAuthorOf = new HashSet<Project>()); }
            set { _isProjectAuthorOf = value; }
        }

        [InverseProperty("ProjectAddress")]
        public virtual ICollection<Project> IsProjectAddressOf
        {
            get { return _isProjectAddressOf ?? (_isProjectAddressOf = new HashSet<Project>()); }
            set { _isProjectAddressOf = value; }
        }

        public override string ToString()
        {
            // Returns whatever the CompanyShort getter yields, including the Company's name when
            // the flag is set, and null when neither value is present.
            return CompanyShort;
        }

        [NotMapped]
        [LocalDisplayName("CompanyAttributes")]
        [LocalDescription("DescriptCompanyAttributes")]
        [System.ComponentModel.TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            get
            {
                // Builds a new collection on every read from the merged attribute values, this
                // row's id and its project id. Edits to membership therefore have to go through
                // the underlying collections.
                return new AttributeValueCollection(this.CompanyAttributeValues, this.CompanyProjectDataID, this.ProjectID);
            }
        }

        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get { return CompanyProjectDataID; }
        }

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            get
            {
                return AttributeValueCollectionType.Company;
            }
        }

        /// <summary>
        /// Builds a short name from a long name that is unique within the project of the row whose
        /// id is aCompanyId. That id must be positive and must exist, because CheckNameIsAvailable
        /// resolves the project from it and reports "not available" when it cannot resolve one.
        /// </summary>
        public static string GenerateShortName(string aCompanyLong, int aCompanyId, Entities aContext)
        {
            // Trim throws on a null long name, so callers must pass a string.
            string retShort = aCompanyLong.Trim();
            // Names shorter than 30 characters after trimming are kept whole.
            if (retShort.Length >= 30)
            {
                retShort = retShort.Substring(0, 30);
                // Takes the cut to 30 characters and splits it on StringTools.sWhitespace. With
                // fewer than 3 words, the plain 30-character cut is kept.
                string[] words = StringTools.sWhitespace.Split(retShort);
                if (words.Length >= 3)
                {
                    retShort = "";
                    // Keeps every word except the last, because the last may have been split by
                    // the cut. The second-to-last word is dropped if it is a single character. For
                    // example, "Northern Regional Water Supply Authority" is cut to "Northern
                    // Regional Water Supply" and becomes "Northern Regional Water".
                    for (int i = 0; i < words.Length - 1; i++)
                    {
                        if (i != words.Length - 2)
                        {
                            retShort += words[i] + " ";
                        }
                        else
                        {
                            // A one-character word in this slot would otherwise leave a dangling
                            // initial at the end of the name.
                            if (words[i].Length > 1)
                            {
                                retShort += words[i];
                            }
                        }
                    }
                    retShort = retShort.Trim();
                }
            }

            // Numbered variants are built from this base, not from the previous attempt. If "Acme"
            // is taken, the tries are "Acme 1", then "Acme 2", and so on until a free one is
            // found.
            var founded = retShort.Trim();
            var counter = 1;
            while (!CheckNameIsAvailable(retShort, aCompanyId, aContext))
            {
                retShort = founded + " " + counter;
                counter++;
            }

            return retShort;
        }

        /// <summary>
        /// name is checked whether it exists -> CompanyProjectData for this project
        /// </summary>
        /// <param name="aName"></param>
        /// <returns>true if no companyProjectData exists; false if an already existing companyProjectData uses this name</returns>
        public static bool CheckNameIsAvailable(string aName, int aCompanyProjectDataId, Entities aContext, int aProjectId = 0)
        {
            // When no project is given, it is read from the row itself. First throws if no row has
            // that id.
            if (aProjectId == 0 && aCompanyProjectDataId > 0)
            {
                aProjectId = aContext.CompanyProjectData.First(c => c.CompanyProjectDataID == aCompanyProjectDataId).ProjectID;
            }
            if (aProjectId > 0)
            {
                // Entity Framework translates e.CompanyShort to the stored column, not to the
                // getter's passthrough logic. The second clause therefore matches rows that use
                // the standard name through their linked Company. The row's own id, deleted rows
                // and other projects are excluded.
                return !aContext.CompanyProjectData.Any(e =>
                    e.CompanyProjectDataID != aCompanyProjectDataId
                    && !e.IsDeleted && e.ProjectID == aProjectId
                    && (e.CompanyShort == aName || (e.UseStandardCompanyShort && e.Company.CompanyShort == aName)));
            }

            // When no project can be determined, the name is treated as taken.
            return false;
        }

        /// <summary>
        /// Opens a default context, which is disposed when the call returns, and uses the current
        /// user environment from RightsManager. The recursive creation of a mother company goes
        /// through this overload, so each mother is saved in its own context.
        /// </summary>
        public static CompanyProjectData CreateCompanyProjectDataFromCompany(Company aCompany, int aProjectID, int aRecursiveCallingCompanyID = 0)
        {
            using (Entities context = CurrentState.GetDefaultEntities(false))
            {
                return CreateCompanyProjectDataFromCompany(RightsManager.UserEnvironment, context, aCompany, aProjectID, aRecursiveCallingCompanyID);
            }
        }

        public static CompanyProjectData CreateCompanyProjectDataFromCompany(CurrentUserEnvironment aEnvironment, Entities aContext, Company aCompany, int aProjectId, int aRecursiveCallingCompanyID = 0)
        {
            Company motherCompany = null;
            // Every UseStandard flag is set, and the Company's current values are also copied into
            // the local fields. If a flag is later cleared, the project starts from the same
            // values. CompanyProjectDataID is still 0 here, so the name check below uses
            // aProjectId directly.
            CompanyProjectData retval =
                new CompanyProjectData
                {
                    CompanyID = aCompany.CompanyID,
                    ProjectID = aProjectId,
                    UseStandardCompanyAddress = true,
                    CompanyAddress = aCompany.CompanyAddress,
                    UseStandardCompanyCity = true,
                    CompanyCity = aCompany.CompanyCity,
                    UseStandardCompanyCountry = true,
                    CompanyCountry = aCompany.CompanyCountry,
                    UseStandardCompanyDepartments = true,
                    UseStandardCompanyHomepage = true,
                    CompanyHomepage = aCompany.CompanyHomepage,
                    UseStandardCompanyImage = true,
                    BinaryImageID = null,
                    CompanyIsDisabled = false,
                    UseStandardCompanyLong = true,
                    CompanyLong = aCompany.CompanyLong,
                    UseStandardCompanyPostalCode = true,
                    CompanyPostalCode = aCompany.CompanyPostalCode,
                    UseStandardCompanyPostBoxNumber = true,
                    CompanyPostBoxNumber = aCompany.CompanyPostBoxNumber,
                    UseStandardCompanyPostBoxPostalCode = true,
                    CompanyPostBoxPostalCode = aCompany.CompanyPostBoxPostalCode,
                    UseStandardCompanyState = true,
                    CompanyState = aCompany.CompanyState,
                    UseStandardCompanyUID = true,
                    CompanyUID = aCompany.CompanyUID,

                    UseStandardCompanyMailAddresses = true,
                    UseStandardCompanyTelephones = true,
                    UseStandardCompanyFunctions = true,

                    CreationDate = System.DateTime.Now,
                    CreatedByID = aEnvironment.CurrentUserId,
                    LastModifiedDate = System.DateTime.Now,
                    LastModifiedByID = aEnvironment.CurrentUserId
                };

            // Only a positive mother id that differs from the company which started the chain is
            // followed. aRecursiveCallingCompanyID carries the starting company's id down through
            // every level. For example, if A's mother is B and B's mother is A, creating A creates
            // B, and B then stops at A.
            if (aCompany.MotherCompanyID != null && aCompany.MotherCompanyID > 0 && aCompany.MotherCompanyID != aRecursiveCallingCompanyID)
            {
                bool containsMotherCompany = false;
                // An existing non-deleted copy of the mother in this project is reused instead of
                // creating a second one.
                CompanyProjectData existingMotherCDP = aContext.CompanyProjectData.FirstOrDefault(cpd => cpd.ProjectID == aProjectId && cpd.CompanyID == aCompany.MotherCompanyID && !cpd.IsDeleted);
                containsMotherCompany = existingMotherCDP != null;
                if (containsMotherCompany)
                    retval.MotherCompanyID = existingMotherCDP.CompanyProjectDataID;

                if (!containsMotherCompany)
                {
                    // The mother is loaded together with its functions, telephones, departments
                    // and mail addresses before its project copy is built.
                    motherCompany = aContext.Companies
                       .Where(c => c.CompanyID == aCompany.MotherCompanyID)
                       .Include(e => e.CompanyFunctions)
                       .Include(e => e.CompanyTelephones)
                       .Include(e => e.Departments)
                       .Include(e => e.CompanyMailAddresses)
                       .FirstOrDefault();
                }

                if (motherCompany != null && !containsMotherCompany)
                {
                    // The first level passes its own company id as the chain origin, and deeper
                    // levels pass on the id they received.
                    CompanyProjectData motherCDP = CreateCompanyProjectDataFromCompany(motherCompany, aProjectId,
                        aRecursiveCallingCompanyID == 0 ? aCompany.CompanyID : aRecursiveCallingCompanyID);
                    // The mother copy's id is positive only if its save succeeded. Save failures
                    // are logged and swallowed, so otherwise MotherCompanyID stays null.
                    if (motherCDP.CompanyProjectDataID > 0)
                        retval.MotherCompanyID = motherCDP.CompanyProjectDataID;
                }
                aContext.DetachAll(true);
            }

            // The check runs against the Company's short name in the target project.
            if (!CheckNameIsAvailable(aCompany.CompanyShort, retval.CompanyProjectDataID, aContext, aProjectId))
            {
                // When the name is already used, a local name is stored with "_" and the current
                // tick count appended, and the flag is cleared so the getter returns that unique
                // name. Otherwise the row mirrors the Company's name.
                retval.CompanyShort = aCompany.CompanyShort + "_" + System.DateTime.Now.Ticks;
                retval.UseStandardCompanyShort = false;
            }
            else
            {
                retval.CompanyShort = aCompany.CompanyShort;
                retval.UseStandardCompanyShort = true;
            }

            // Adding and saving happen here, so callers receive an entity that was already saved
            // if the save succeeded.
            aContext.CompanyProjectData.Add(retval);
            try
            {
                aContext.SaveChanges();
            }
            catch (System.Exception ex)
            {
                // Save errors are logged as Fatal and not rethrown. The returned entity then keeps
                // CompanyProjectDataID 0, which callers such as the mother-company step test for.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "CompanyProjectData.CreateCompanyProjectDataFromCompany(Company company, int projectID)", ex.Message, null);
            }

            return retval;
        }

        /// <summary>
        /// Walks the mother chain from the database, loading each mother row and then its own
        /// mother. Errors are logged and rethrown.
        /// </summary>
        public void LoadMotherCompany(Entities aContext)
        {
            try
            {
                // Nothing is loaded when there is no mother id, not even the Company.
                if (MotherCompanyID != null)
                {
                    MotherCompany = aContext.CompanyProjectData
                        .FirstOrDefault(s => s.CompanyProjectDataID == this.MotherCompanyID);

                    if (MotherCompany != null)
                    {
                        if (MotherCompany.MotherCompanyID != null)
                            MotherCompany.LoadMotherCompany(aContext);
                    }
                    else if (this.CompanyID != null)
                    {
                        // Reached only when the mother id points to no row. In that case the
                        // linked Company is loaded instead, so that passthrough getters can work.
                        this.Company = aContext.Companies
                            .FirstOrDefault(s => s.CompanyID == this.CompanyID);
                    }
                }
            }
            catch (System.Exception)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, this, "Error loading MotherCompany.", null);
                throw;
            }
        }

        /// <summary>
        /// Finds the long name at the top of the ownership chain. It uses the Company's chain when
        /// the long name is standard, otherwise this row's mother chain, and otherwise this row's
        /// own long name, falling back to the short name.
        /// </summary>
        public string GetCompanyRootName(Entities aContext)
        {
            try
            {
                if (UseStandardCompanyLong)
                {
                    // A Company that is not loaded is fetched by CompanyID. First throws when
                    // CompanyID is null or the row is missing, and the catch below handles that.
                    var company = Company ?? aContext.Companies.First(c => c.CompanyID == CompanyID);
                    return company.GetCompanyRootName(aContext);
                }

                // Each mother row is fetched from the context and asked for its root name in turn.
                if (MotherCompanyID != null)
                    return aContext.CompanyProjectData.First(cpd => cpd.CompanyProjectDataID == MotherCompanyID.Value).GetCompanyRootName(aContext);

                // An empty or null long name falls back to the short name, which may in turn pass
                // through to the Company.
                return !string.IsNullOrEmpty(CompanyLong) ? CompanyLong : CompanyShort;
            }
            catch (System.Exception ex)
            {
                // After any failure the error is logged and the same local fallback is returned,
                // so callers always receive a name or null.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, this, "GetCompanyRootName: Problem with fetching a Company or Mothercompany from Database", ex);
                return !string.IsNullOrEmpty(CompanyLong) ? CompanyLong : CompanyShort;
            }
        }
        
        /// <summary>
        /// Returns only a non-deleted telephone explicitly marked default, or null. Unlike
        /// CompanyDefaultFunction, it does not fall back to the first entry.
        /// </summary>
        [NotMapped]
        public Telephone CompanyDefaultTelephone
        {
            get { return CompanyTelephones.FirstOrDefault(t => !t.IsDeleted && t.IsDefault); }
        }

        /// <summary>
        /// Same rule for mail addresses: a non-deleted default, or null.
        /// </summary>
        [NotMapped]
        public MailAddress CompanyDefaultMailAddress
        {
            get { return CompanyMailAddresses.FirstOrDefault(t => !t.IsDeleted && t.IsDefault); }
        }

        /// <summary>
        /// A new snapshot is built on every read: non-deleted employees sorted by last name. Adding
        /// to or removing from the list does not change EmployeeProjectData.
        /// </summary>
        [NotMapped]
        public BindingList<EmployeeProjectData> BindingListEmployees
        {
            get
            {
                return new BindingList<EmployeeProjectData>(
                    EmployeeProjectData.Where(e => !e.IsDeleted).OrderBy(e => e.EmployeeLastName).ToList());
            }
        }

        [NotMapped]
        public BindingList<Telephone> BindingListCompanyTelephones
        {
            get
            {
                return new BindingList<Telephone>(
                    CompanyTelephones.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList());
            }
        }

        [NotMapped]
        public BindingList<MailAddress> BindingListCompanyMailAddresses
        {
            get
            {
                return new BindingList<MailAddress>(
                    CompanyMailAddresses.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList());
            }
        }

        [NotMapped]
        public BindingList<CompanyFunction> BindingListCompanyFunctions
        {
            get
            {
                return new BindingList<CompanyFunction>(
                    CompanyFunctions.Where(t => !t.IsDeleted).OrderBy(e => e.FunctionShort).ToList());
            }
        }

        [NotMapped]
        public BindingList<CompanyAttributeValue> BindingListCompanyAttributeValues
        {
            get
            {
                // Sorting reads e.Attribute.AttributeLong, so each value's Attribute must be
                // loaded. The merged list includes the Company's values as well as the local ones.
                return new BindingList<CompanyAttributeValue>(
                    CompanyAttributeValues.Where(t => !t.IsDeleted).OrderBy(e => e.Attribute.AttributeLong).ToList());
            }
        }

        /// <summary>
        /// Held in memory only, because the property is NotMapped. Nothing in this class reads it.
        /// </summary>
        private bool _syncOverwrite;

        [NotMapped]
        public bool SyncOverwrite
        {
            get
            {
                return _syncOverwrite;
            }
            set
            {
                _syncOverwrite = value;
            }
        }

        /// <summary>
        /// Uses the Company's own display value when the state is standard; otherwise the local
        /// state code is resolved together with the country code.
        /// </summary>
        [NotMapped]
        [LocalDisplayName("CompanyState")]
        [LocalDescription("DescriptCompanyState")]
        [AddressbookExportAllowed]
        public string CompanyStateForDataBinding
        {
            get
            {
                //Adress can be different in the project
                if (UseStandardCompanyState && Company != null)
                    return Company.CompanyStateForDataBinding;

                return ProLocalization.GetStateName(CompanyState, CompanyCountry);
            }
        }

        [NotMapped]
        [LocalDisplayName("CompanyCountry")]
        [LocalDescription("DescriptCompanyCountry")]
        [AddressbookExportAllowed]
        public string CompanyCountryForDataBinding
        {
            get
            {
                //Adress can be different in the project
                if (UseStandardCompanyCountry && Company != null)
                    return Company.CompanyCountryForDataBinding;

                // The localized country list is filled on first need. Lookups go by country code
                // as key and return the localized name.
                if (ProLocalization.LocalizedCountryList == null)
                {
                    ProLocalization.FillLocalCountryList();
                }

                // Returns null when the code is null or not found in the list.
                if (CompanyCountry != null && ProLocalization.LocalizedCountryList.Any(s => s.Key == CompanyCountry))
                    return ProLocalization.LocalizedCountryList.Where(s => s.Key == CompanyCountry).FirstOrDefault().Value;

                return null;
            }
        }

        /// <summary>
        /// True whenever a Company id is set, regardless of which UseStandard flags are active.
        /// </summary>
        [NotMapped]
        public bool CompanyIsLinkedToCentralForDataBinding
        {
            get { return CompanyID != null; }
        }

        /// <summary>
        /// Converts current CompanyFunctions to a list of ContactFunctions
        /// </summary>
        [NotMapped]
        public List<ContactFunction> ContactFunctions
        {
            // Copies the current functions, local or Company as the flag decides, into a new list.
            // Changes to the list are not persisted.
            get
            {
                List<ContactFunction> retval = new List<ContactFunction>();
                foreach (var dada in CompanyFunctions)
                {
                    // This compiles because CompanyFunction converts implicitly to
                    // ContactFunction.
                    retval.Add(dada);
                }

                return retval;
            }
        }

        /// <summary>
        /// ToLower throws when the short name resolves to null, and so do FilterDisplayName and
        /// FilterPropertyOne.
        /// </summary>
        public override string DisplayName { get { return this.CompanyShort.ToLower(); } }

        public override string FilterDisplayName { get { return this.DisplayName.ToLower(); } }
        public override string FilterPropertyOne { get { return this.CompanyShort.ToLower(); } }
        /// <summary>
        /// The null-conditional makes a missing long name yield null instead of throwing.
        /// </summary>
        public override string FilterPropertyTwo { get { return this.CompanyLong?.ToLower(); } }
        /// <summary>
        /// Yields an empty string while the Project navigation is not loaded.
        /// </summary>
        public override string FilterPropertyThree { get { return this.Project == null ? string.Empty : this.Project.ProjectShort.ToLower(); } }

        /// <summary>
        /// Ids of every linked employee row, deleted ones included, since no IsDeleted filter is
        /// applied.
        /// </summary>
        public override List<int> FilterPropertyLinkedIdsToShow
        {
            get
            {
                var ids = new List<int>();
                if (this.EmployeeProjectData.Any())
                {
                    ids.AddRange(this.EmployeeProjectData.Select(s => s.EmployeeProjectDataID));
                }
                return ids;
            }
        }

        public override EntityModelType FilterPropertyAdditionalEntityInformation { get { return EntityModelType.CompanyProjectData; } }

        /// <summary>
        /// Reports true if the company row itself is in use, or if any of its employee rows is in
        /// use, according to AddressBookStatics.
        /// </summary>
        public bool IsUsedInProject(Entities aContext)
        {
            List<string> usedInModules;

            // The module names returned through usedInModules are not used here; only the boolean
            // matters.
            if (AddressBookStatics.IsCompanyProjectDataInUse(this.CompanyProjectDataID, aContext, out usedInModules, true))
                return true;

            // Employees are reloaded from aContext rather than read from the in-memory collection.
            // The row must exist in the database, because a null result would make the loop below
            // throw.
            CompanyProjectData tempCompanyProject = aContext.CompanyProjectData.Include(e => e.EmployeeProjectData).FirstOrDefault(cpd => cpd.CompanyProjectDataID == this.CompanyProjectDataID);

            foreach (var emp in tempCompanyProject.EmployeeProjectData)
            {
                if (AddressBookStatics.IsEmployeeProjectDataInUse(emp.EmployeeProjectDataID, aContext, out usedInModules))
                    return true;
            }

            return false;
        }

        #region Helper classes

        /// <summary>
        /// Stores a resource key and looks the text up on every read, so the current UI culture
        /// applies. If the key is missing, ResourceManager.GetString returns null. The class is
        /// nested and private, so only this class's members use it.
        /// </summary>
        class LocalDisplayName : DisplayNameAttribute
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
                this.DisplayNameValue = resxString;
            }
        }

        /// <summary>
        /// Same resource lookup as LocalDisplayName, applied to property descriptions.
        /// </summary>
        class LocalDescription : DescriptionAttribute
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
                this.DescriptionValue = resxString;
            }
        }

        /// <summary>
        /// Identity column assigned by the database. It stays 0 until SaveChanges succeeds, which
        /// the creation code relies on.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [AddressbookExportAllowed]
        public int CompanyProjectDataID { get; set; }
        
        /// <summary>
        /// Exposes the key under the base class's ID and serializes it to JSON as
        /// "CompanyProjectDataId".
        /// </summary>
        [NotMapped, JsonProperty("CompanyProjectDataId")]
        public override int ID { get => CompanyProjectDataID; }
        #endregion

    }
}
