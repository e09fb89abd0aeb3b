/*
 * Entity Framework model of a company: address and identity columns, child collections for
 * employees, phones, mail addresses, functions, departments, project data and attribute values,
 * plus a self-reference to a mother company. Nested attribute classes look up property-grid labels
 * and descriptions in the localization resources at read time, while JsonProperty names set the
 * serialized field names. Static helpers query the Entities context to pick a short name no other
 * non-deleted company uses, and to build a new unsaved Company from a CompanyProjectData record.
 * Computed NotMapped properties derive project participation, sorted binding lists, localized
 * export values and the lowercase filter strings the ModelBase overrides expose.
 */
namespace Gartetix.GartetixX.Data{
	using System.Data;
	using System.Data.Entity;
	using System.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;

	using Gartetix.GartetixX.Tools;
	using System.ComponentModel.DataAnnotations.Schema;
	using Gartetix.GartetixX.Localization;

	using System.ComponentModel.DataAnnotations;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;


	public class Company : ModelBase, IUsableByPropertyGrid, ICompanyGenerics {
        /// <summary>
        /// Stores the resource key passed to the constructor and resolves it through
        /// ProLocalization.resMan each time DisplayName is read, so the label follows the current
        /// resource culture; ResourceManager.GetString gives null for a key it does not know.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute {
			public override string DisplayName {
				get {
					return ProLocalization.resMan.GetString((string)base.DisplayNameValue);
				}
			}

			public LocalDisplayName(string resxString)
				: base(resxString)
				{

			}
		}

		/// <summary>
		/// Same lookup as LocalDisplayName, applied to the description text shown under a
		/// property-grid entry.
		/// </summary>
		private class LocalDescription : DescriptionAttribute {
			public override string Description {
				get {
					return ProLocalization.resMan.GetString(base.DescriptionValue);
				}
			}
			public LocalDescription(string resxString)
				: base(resxString)
				{
			}
		}



		/// <summary>
		/// Backing fields for the navigation collections; the property getters fill them lazily so
		/// callers never get null from a get.
		/// </summary>
		private ICollection<Employee> _employees;
		private ICollection<CompanyMailAddress> _companyMailAddresses;
        private ICollection<CompanyTelephone> _companyTelephones;
		private ICollection<CompanyProjectData> _companyProjectData;
		private ICollection<CompanyFunction> _companyFunctions;
		private ICollection<Department> _departments;

		//External Properties -- Start
		[NotMapped]
		private bool _bindingHighlightOutlook = false;
		//External Properties -- End

		private ICollection<CompanyAttributeValue> _companyAttributeValues;

		[Key]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[AddressbookExportAllowed]
        [JsonProperty("CompanyID")]
        public int CompanyID {
			get;
			set;
		}

        /// <summary>
        /// Exposes the database key through ModelBase's generic ID so shared code can address any
        /// entity the same way.
        /// </summary>
        [NotMapped]
		public override int ID {
			get {
				return this.CompanyID;
			}
		}


		/// <summary>
		/// CompanyShort is indexed and is the name that CheckNameIsAvailable keeps unique among
		/// non-deleted companies; ToString, DisplayName and the filter properties all read it.
		/// </summary>
		[LocalDisplayName ( "CompanyShortName" )]
		[LocalDescription ( "DescriptCompanyShortName" )]
		[AddressbookExportAllowed]
		[Column(TypeName = "nvarchar")]
		[Index]
        [JsonProperty]
        public string CompanyShort {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyLongName" )]
		[LocalDescription ( "DescriptCompanyLongName" )]
		[AddressbookExportAllowed]
		[Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string CompanyLong {
			get;
			set;
		}

		/// <summary>
		/// The JSON names differ from the property names, e.g. CompanyAddress serializes as
		/// "Street" and CompanyUID as "VATNumber", so JSON consumers must use the attribute names.
		/// </summary>
		[LocalDisplayName ( "CompanyAddress" )]
		[LocalDescription ( "DescriptCompanyAddress" )]
		[AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("Street")]
		public string CompanyAddress {
			get;
			set;
		}

		/// <summary>
		/// Holds a country code; it is marked AddressbookExportExcelForbidden, while
		/// CompanyCountryForDataBinding supplies the localized country name for export.
		/// </summary>
		[LocalDisplayName ( "CompanyCountryCode" )]
		[LocalDescription ( "DescriptCompanyCountryCode" )]
		[AddressbookExportAllowed]
		[AddressbookExportExcelForbidden]
		[Column(TypeName = "nvarchar")]
        [JsonProperty("Country")]
        public string CompanyCountry {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyCity" )]
		[LocalDescription ( "DescriptCompanyCity" )]
		[AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("City")]
        public string CompanyCity {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyPostBoxPostalCode" )]
		[LocalDescription ( "DescriptCompanyPostBoxPostalCode" )]
		[AddressbookExportAllowed]
		[Column(TypeName = "nvarchar")]
        [JsonProperty("PostBoxPostalCode")]
        public string CompanyPostBoxPostalCode {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyPostBoxNumber" )]
		[LocalDescription ( "DescriptCompanyPostBoxNumber" )]
		[AddressbookExportAllowed]
		[Column(TypeName = "nvarchar")]
		[JsonProperty("PostBoxNumber")]
		public string CompanyPostBoxNumber {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyPostalCode" )]
		[LocalDescription ( "DescriptCompanyPostalCode" )]
		[AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("PostalCode")]
        public string CompanyPostalCode {
			get;
			set;
		}

		/// <summary>
		/// State code without AddressbookExportAllowed; CompanyStateForDataBinding provides the
		/// exported, localized state name built from this code and the country.
		/// </summary>
		[LocalDisplayName ( "CompanyStateCode" )]
		[LocalDescription ( "DescriptCompanyStateCode" )]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("State")]
		public string CompanyState {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyHomepage" )]
		[LocalDescription ( "DescriptCompanyHomepage" )]
		[AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("HomePage")]
        public string CompanyHomepage {
			get;
			set;
		}

		[LocalDisplayName ( "CompanyUID" )]
		[LocalDescription ( "DescriptCompanyUID" )]
		[AddressbookExportAllowed]
        [Column(TypeName = "nvarchar")]
        [JsonProperty("VATNumber")]
        public string CompanyUID {
			get;
			set;
		}

		public int? CompanyImageID { get; set; }

		[ForeignKey("CompanyImageID")]
		public BinaryImage CompanyImage {
			get;
			set;
		}

		/// <summary>
		/// Self-reference to a parent company; LoadMotherCompany and GetCompanyRootName follow this
		/// key upwards.
		/// </summary>
		[JsonProperty("MotherCompanyId")]
		public int? MotherCompanyID { get; set; }

		[ForeignKey("MotherCompanyID")]
		public Company MotherCompany {
			get;
			set;
		}

		[LocalDisplayName ( "IsDisabled" )]
		[LocalDescription ( "DescriptCompanyStatus" )]
		[AddressbookExportAllowed]
		[Index]
		public bool CompanyIsDisabled {
			get;
			set;
		}

		
		/// <summary>
		/// A setter given null only clears the field; the next get replaces it with an empty
		/// HashSet.
		/// </summary>
		public virtual ICollection<Employee> Employees {
			get {
				return this._employees ?? ( this._employees = new HashSet<Employee> () );
			}

			set {
				this._employees = value;
			}
		}

		[AddressbookExportAllowed]
		[JsonProperty("EmailAddresses")]
		public virtual ICollection<CompanyMailAddress> CompanyMailAddresses {
			get {
				return this._companyMailAddresses ?? ( this._companyMailAddresses = new HashSet<CompanyMailAddress> () );
			}

			set {
				this._companyMailAddresses = value;
			}
		}

		[AddressbookExportAllowed]
        [JsonProperty("PhoneNumbers")]
        public virtual ICollection<CompanyTelephone> CompanyTelephones {
			get {
				return this._companyTelephones ?? ( this._companyTelephones = new HashSet<CompanyTelephone> () );
			}

			set {
				this._companyTelephones = value;
			}
		}

		public virtual ICollection<CompanyProjectData> CompanyProjectData {
			get {
				return this._companyProjectData ?? ( this._companyProjectData = new HashSet<CompanyProjectData> () );
			}

			set {
				this._companyProjectData = value;
			}
		}

		[NotMapped]
		public int? RelationProjectId {
			get;
			set;
		}

		/// <summary>
		/// With RelationProjectId set: No when no project data exists for that project,
		/// WithAllEmployees when every employee has employee project data for it, otherwise
		/// WithNoOrSomeEmployees; e.g. 3 employees with 2 matching gives WithNoOrSomeEmployees, and
		/// a company with no employees but matching project data gives WithAllEmployees because 0
		/// equals 0. Without RelationProjectId it falls back to the any-project check.
		/// </summary>
		[NotMapped]
		public CompanyInProject HasCompanyProjectDataInRelationProjectId {
			get {
				if (RelationProjectId.HasValue) {
					if (CompanyProjectData.Any(s => s.ProjectID == RelationProjectId)) {
						if (Employees.Count == Employees.Where(em => em.EmployeeProjectData.Any(s => s.ProjectID == RelationProjectId))
							.Count()) { return CompanyInProject.WithAllEmployees; }

						return CompanyInProject.WithNoOrSomeEmployees;
					}
					else { return CompanyInProject.No; }
				}
				return HasCompanyProjectData;
			}
		}

		[NotMapped]
		public CompanyInProject HasCompanyProjectData {
			get	{
				if (CompanyProjectData.Any()) {
					if (Employees.Count ==
						Employees.Where(em => em.EmployeeProjectData.Any())
							.Count()) { return CompanyInProject.WithAllEmployees; }

					return CompanyInProject.WithNoOrSomeEmployees;
				}

				return CompanyInProject.No;
			}
		}

		[AddressbookExportAllowed]
		[JsonProperty("CompanyFunctions")]
		public virtual ICollection<CompanyFunction> CompanyFunctions {
			get {
				return this._companyFunctions ?? ( this._companyFunctions = new HashSet<CompanyFunction> () );
			}

			set {
				this._companyFunctions = value;
			}
		}

		[LocalDisplayName ( "CompanyDefaultFunction" )]
		[LocalDescription ( "DescriptCompanyDefaultFunction" )]
		public CompanyFunction CompanyDefaultFunction {
			// Picks the first function the collection yields that is not deleted, belongs to this
			// CompanyID and is flagged IsDefault; returns null when none qualifies.
			get {
				if (CompanyFunctions == null) { return null; }

				return CompanyFunctions.FirstOrDefault(f => { if (!f.IsDeleted && (f.CompanyID == CompanyID)) { return f.IsDefault; } return false; });
			}
		}

		[InverseProperty("Companies")]
		public virtual ICollection<Department> Departments {
			get {
				return this._departments ?? ( this._departments = new HashSet<Department> () );
			}

			set {
				this._departments = value;
			}
		}

		[NotMapped]
		public virtual ICollection<Department> CompanyDepartments {
			// Copies Departments and removes those whose DepartmentShort is exactly the empty
			// string; a null DepartmentShort is kept.
			get {
				ICollection<Department> lResult = Departments.ToList ();
				ICollection<Department> lToRemove = Departments.Where ( s => s.DepartmentShort == "" ).ToList ();

				if ( lToRemove != null ) {
					foreach ( var lEntry in lToRemove ) {
						lResult.Remove ( lEntry );
					}
				}

				return lResult;
			}
		}

		[NotMapped]
		public bool BindingHighlightOutlook {
			get {
				return _bindingHighlightOutlook;
			}
			set {
				_bindingHighlightOutlook = value;
			}
		}

		/// <summary>
		/// Unlike the other collections this one is created as a List, so it keeps insertion order
		/// and accepts duplicates.
		/// </summary>
		public virtual ICollection<CompanyAttributeValue> CompanyAttributeValues {
			get {
				return _companyAttributeValues ?? (this._companyAttributeValues = new List<CompanyAttributeValue>());
			}

			set {
				this._companyAttributeValues = value;
			}
		}

		[NotMapped]
		[LocalDisplayName ( "CompanyAttributes" )]
		[LocalDescription ( "DescriptCompanyAttributes" )]
		[TypeConverter(typeof(AttributeValueCollectionConverter))]
		public virtual AttributeValueCollection AttributeValuesForPropertyGrid
		{
			get
			{
				return new AttributeValueCollection(CompanyAttributeValues, CompanyID);
			}
		}

		[NotMapped]
		public virtual int IdForPropertyGrid {
			get {
				return this.CompanyID;
			}
		}

		[NotMapped]
		public virtual AttributeValueCollectionType TypeForPropertyGrid {
			get {
				return AttributeValueCollectionType.Company;
			}
		}

		public override string ToString () {
            return this.CompanyShort;
        }

		/// <summary>
		/// returns a long format as a shortname
		/// </summary>
		/// <param name="aCompanyLong">long companyname</param>
		/// <param name="aContext">Entity context</param>
		/// <param name="aCompanyId">id of the companyname in this context</param>
		public static string GenerateShortName(string aCompanyLong, Entities aContext, int aCompanyId = 0) {
			// Trims, then for names of 30 characters or more cuts to 30 and, when the cut text
			// splits into at least three words, drops the last word; the second-to-last word is
			// kept only if longer than one character. Example: "Alpha Beta Gamma Delta Epsilo"
			// splits into five words, the loop copies "Alpha Beta Gamma " and then "Delta", giving
			// "Alpha Beta Gamma Delta".
			string lResult = aCompanyLong.Trim();

			// shorten name if to long (max 30 chars)
			if (lResult.Length >= 30) {
				lResult = lResult.Substring(0, 30);
				
				string[] lSeperateWordsForRegex = null;
				lSeperateWordsForRegex = StringTools.sWhitespace.Split(lResult);

				if (lSeperateWordsForRegex.Length >= 3) {
					lResult = "";
					for (int i = 0; i < lSeperateWordsForRegex.Length - 1; i++) {
						if (i != (lSeperateWordsForRegex.Length - 2)) {
							lResult += lSeperateWordsForRegex[i] + " ";
						}
						else {
							if (lSeperateWordsForRegex[i].Length > 1) {
								lResult += lSeperateWordsForRegex[i];
							}
						}
					}
					lResult = lResult.Trim();
				}
			}

			// The base name is checked first; when taken, " 1", " 2" and so on are appended to it
			// until CheckNameIsAvailable accepts one, e.g. "Acme" taken and "Acme 1" free gives
			// "Acme 1".
			string lResultWithoutInc = lResult.Trim();
			int lInc = 1;
			while (!CheckNameIsAvailable(lResult, aContext, aCompanyId)) {
				lResult = lResultWithoutInc + " " + lInc.ToString();
				lInc++;
			}

			return lResult;
		}

		/// <summary>
		/// Checks the company name's availability
		/// </summary>
		public static bool CheckNameIsAvailable(string aName, Entities aContext, int aCompanyId = 0) {
			// Deleted companies never block a name, and the row with aCompanyId is ignored so a
			// company can keep its own name; comparison is done by the database query.
			bool lResult = !aContext.Companies.Any(e => e.CompanyID != aCompanyId && !e.IsDeleted && e.CompanyShort == aName);

			return lResult;
		}

		/// <summary>
		/// Creates a instance of Company out of a data from CompanyProjectData
		/// </summary>
		public static Company CreateCompanyFromCompanyProjectDataObject(Entities aContext, CompanyProjectData aCompanyProjectData) {
			// Uses the current user environment from RightsManager for the audit fields.
			return CreateCompanyFromCompanyProjectDataObject(RightsManager.UserEnvironment, aContext, aCompanyProjectData);
		}

		/// <summary>
		/// Creates a instance of Company out of a data from CompanyProjectData
		/// </summary>
		public static Company CreateCompanyFromCompanyProjectDataObject (CurrentUserEnvironment aEnvironment, Entities aContext, CompanyProjectData aCompanyProjectData) {
			// Returns null, creating nothing, when a non-deleted company already uses the project
			// data's short name.
			if ( !CheckNameIsAvailable ( aCompanyProjectData.CompanyShort, aContext ) ) {
					return null;
			}

			Company lCompany = new Company ();
			lCompany.CompanyAddress           = aCompanyProjectData.CompanyAddress;
			lCompany.CompanyCity              = aCompanyProjectData.CompanyCity;
			lCompany.CompanyCountry           = aCompanyProjectData.CompanyCountry;
			lCompany.CompanyHomepage          = aCompanyProjectData.CompanyHomepage;
			lCompany.CompanyImage             = aCompanyProjectData.CompanyImage;
			lCompany.CompanyLong              = aCompanyProjectData.CompanyLong;
			lCompany.CompanyPostalCode        = aCompanyProjectData.CompanyPostalCode;
			lCompany.CompanyPostBoxNumber     = aCompanyProjectData.CompanyPostBoxNumber;
			lCompany.CompanyPostBoxPostalCode = aCompanyProjectData.CompanyPostBoxPostalCode;
			lCompany.CompanyState             = aCompanyProjectData.CompanyState;
			lCompany.CompanyUID               = aCompanyProjectData.CompanyUID;

			// Audit fields take the caller's user id and the local clock.
			lCompany.CreatedByID              = aEnvironment.CurrentUserId;
			lCompany.CreationDate             = DateTime.Now;
			lCompany.LastModifiedByID         = aEnvironment.CurrentUserId;
			lCompany.LastModifiedDate         = DateTime.Now;

			string lShortName = aCompanyProjectData.CompanyShort;
			int lInc          = 1;
			// Suffixes take the form "_1", "_2", appended to the original project short name,
			// unlike the space-separated counter in GenerateShortName.
			while ( !CheckNameIsAvailable ( lShortName, aContext ) ) {
				lShortName = aCompanyProjectData.CompanyShort + String.Format ( "_{0}", lInc );
				lInc++;
			}
			lCompany.CompanyShort = lShortName;

			// Only the mother company link is carried over from the project data's existing
			// company, if it has one.
			if (aCompanyProjectData.Company != null)
			{
				if(aCompanyProjectData.Company.MotherCompanyID != null)
                {
					lCompany.MotherCompanyID = aCompanyProjectData.Company.MotherCompanyID;
				}
			}


            // Company Telephones
			foreach (CompanyProjectDataTelephone lCompanyTelephone in aCompanyProjectData.CompanyProjectDataTelephones) {
                lCompany.CompanyTelephones.Add(
					new CompanyTelephone() {
						Comment = (lCompanyTelephone.Comment != null ? lCompanyTelephone.Comment : string.Empty),
						IsDefault = lCompanyTelephone.IsDefault,
						Number = lCompanyTelephone.Number,
						Type = lCompanyTelephone.Type,
						CreationDate = DateTime.Now

					});
			}

			// MailAddresses
			foreach (CompanyProjectDataMailAddress lCompanyMailAddress in aCompanyProjectData.CompanyMailAddresses)
			{
				lCompany.CompanyMailAddresses.Add(
					new CompanyMailAddress()
					{
						Comment = (lCompanyMailAddress.Comment != null ? lCompanyMailAddress.Comment : string.Empty),
						IsDefault = lCompanyMailAddress.IsDefault,
						Address = lCompanyMailAddress.Address,
						Type = lCompanyMailAddress.Type,
						CreationDate = DateTime.Now
					});
			}

			// CompanyFunctions
			foreach (CompanyFunction lProjFunction in aCompanyProjectData.CompanyFunctions) {
				// Matches each project function to a global function, one whose ProjectID is null,
				// by FunctionShort; if none exists a new Function is built from the project
				// function's Function data.
				Function lFunction = aContext.Functions.FirstOrDefault(x => (x.ProjectID == null) && (x.FunctionShort == lProjFunction.Function.FunctionShort));
				if (lFunction == null) {
					lFunction               = new Function();
					lFunction.CreationDate = DateTime.Now;
					lFunction.FunctionShort = lProjFunction.Function.FunctionShort;
					lFunction.FunctionLong  = lProjFunction.Function.FunctionLong;
					lFunction.FunctionType  = lProjFunction.Function.FunctionType;
                } else {
					// A differing long name overwrites the shared global function and marks it
					// Modified, so the change reaches every company linked to that function on
					// save.
					if ( lProjFunction.FunctionLong != lFunction.FunctionLong ) {
						lFunction.FunctionLong           = lProjFunction.FunctionLong;   // Yes, we update the function database_table
						aContext.Entry ( lFunction ).State = EntityState.Modified;
					}
				}

				CompanyFunction lCompanyfunction  = new CompanyFunction();
				// A positive FunctionID means the function row already exists, so only the foreign
				// key is set; a new function is attached as an object so saving inserts it
				// together with the link.
				if (lFunction.FunctionID > 0) // Funktion vorhanden, fremdschlüssel verwenden
				{
					lCompanyfunction.FunctionID   = lFunction.FunctionID;
				}
				else // neue Funktion, Obj anhängen
                {
					lCompanyfunction.Function     = lFunction;
				}
				lCompanyfunction.IsDefault        = false;
				// lCompany is unsaved, so this copies its default CompanyID; the link to the
				// company comes from adding to CompanyFunctions.
				lCompanyfunction.CompanyID        = lCompany.CompanyID;
				lCompanyfunction.CreationDate     = DateTime.Now;

				lCompany.CompanyFunctions.Add ( lCompanyfunction );
			}

			// Every copied function was set IsDefault false, so when any were copied the first one
			// the collection enumerates becomes the default.
			if ( !lCompany.CompanyFunctions.Any ( f => f.IsDefault ) ) {
				if ( lCompany.CompanyFunctions.Count > 0 ) {
					lCompany.CompanyFunctions.FirstOrDefault ().IsDefault = true;
				}
			}

			// Side effect on the caller's project data: it is switched to using the company's
			// standard functions.
			aCompanyProjectData.UseStandardCompanyFunctions = true;

			return lCompany;
		}

		/// <summary>
		/// Get a bindinglist of employees
		/// </summary>
		[NotMapped]
		public BindingList<Employee> BindingListEmployees {
			get {
				// Each of these binding lists is a new sorted snapshot of the non-deleted rows;
				// adding to or removing from the returned list does not change the entity
				// collection.
				return new BindingList<Employee>(this.Employees.Where(e => !e.IsDeleted).OrderBy(e => e.EmployeeLastName).ToList());
			}
		}
		/// <summary>
		/// Get a bindinglist of contacts
		/// </summary>
		[NotMapped]
		public BindingList<CompanyTelephone> BindingListCompanyTelephones {
			get {
				return new BindingList<CompanyTelephone>(this.CompanyTelephones.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList());
			}
		}

		/// <summary>
		/// Get a bindinglist of mailaddresses
		/// </summary>
		[NotMapped]
		public BindingList<CompanyMailAddress> BindingListCompanyMailAddresses {
			get {
				return new BindingList<CompanyMailAddress>(this.CompanyMailAddresses.Where(t => !t.IsDeleted).OrderBy(e => e.Type).ToList());
			}
		}
		
		/// <summary>
		/// Get a bindinglist of functions
		/// </summary>
		[NotMapped]
		public BindingList<CompanyFunction> BindingListCompanyFunctions {
			get {
				return new BindingList<CompanyFunction>(this.CompanyFunctions.Where(t => !t.IsDeleted).OrderBy(e => e.FunctionShort).ToList());
			}
		}

		/// <summary>
		/// Get a bindinglist of attributes
		/// </summary>
		[NotMapped]
		public BindingList<CompanyAttributeValue> BindingListCompanyAttributeValues {
			get {
				// Sorting reads Attribute.AttributeLong, so every non-deleted attribute value
				// needs its Attribute loaded.
				return new BindingList<CompanyAttributeValue>(this.CompanyAttributeValues.Where(t => !t.IsDeleted).OrderBy(e => e.Attribute.AttributeLong).ToList());
			}
		}

		#region Export from Databinding 

		/// <summary> CompanyState for exporting to excel </summary>
		[NotMapped]
		[LocalDisplayName("CompanyState")]
		[LocalDescription("DescriptCompanyState")]
		[AddressbookExportAllowed]
		public string CompanyStateForDataBinding {
			get {
				// Resolves the state code to a display name in the context of CompanyCountry.
				return ProLocalization.GetStateName(CompanyState, CompanyCountry);
			}
		}


		/// <summary> CompanyCountry for exporting to excel </summary>
		[NotMapped]
		[LocalDisplayName("CompanyCountry")]
		[LocalDescription("DescriptCompanyCountry")]
		[AddressbookExportAllowed]
		public string CompanyCountryForDataBinding {
			get {
				// Fills the shared localized country list on first use; returns null when
				// CompanyCountry is null or not a key in that list, otherwise the localized name
				// for the code.
				if (ProLocalization.LocalizedCountryList == null) {
					ProLocalization.FillLocalCountryList();
				}

				if ((this.CompanyCountry == null) || (!ProLocalization.LocalizedCountryList.Any(s => s.Key == this.CompanyCountry))) {
					return null;
				}
				return ProLocalization.LocalizedCountryList.Where(s => s.Key == this.CompanyCountry).FirstOrDefault().Value;
			}
		}

		#endregion


		/// <summary>
		/// Loads the mother company with one query per level and recurses until a company without
		/// MotherCompanyID is reached, so the whole chain is in memory afterwards; the chain must
		/// end for the recursion to stop.
		/// </summary>
		public void LoadMotherCompany (Entities aContext) {
			if ( this.MotherCompanyID.HasValue ) {
				this.MotherCompany = aContext.Companies.FirstOrDefault(s => s.CompanyID == this.MotherCompanyID );

				if ( this.MotherCompany != null ) {
					if ( this.MotherCompany.MotherCompanyID.HasValue ) {
						this.MotherCompany.LoadMotherCompany(aContext);
					}
				}
			}
		}

		/// <summary>
		/// Routine returns the name of the company root by going through the hierarchy via MotherCompanies.
		/// The highest company's Name is returned. The Company will be represanted by CompanyLong Name.
		/// If no LongName is available the CompanyShort Name is returned.
		/// </summary>
		public string GetCompanyRootName(Entities aContext) {
			// Starts with this company's name and replaces it at each level up, so the topmost
			// ancestor wins; each level uses CompanyLong when non-empty, else CompanyShort.
			// Example: a company whose CompanyLong is empty, with a mother whose long name is
			// "Beta Holding", returns "Beta Holding".
			string lResult;
			Company lCompany = this;

			if (!string.IsNullOrEmpty(lCompany.CompanyLong)) { lResult = lCompany.CompanyLong; }
			else { lResult = lCompany.CompanyShort; }

			lCompany.LoadMotherCompany(aContext);
			while (lCompany.MotherCompany != null) {
				lCompany = lCompany.MotherCompany;
				if (!string.IsNullOrEmpty(lCompany.CompanyLong)) { lResult = lCompany.CompanyLong; }
				else { lResult = lCompany.CompanyShort; }
			}

			return lResult;
		}

		public bool IsUsedInProject(Entities aContext, int? aProjectId, bool aTakeEpdIntoAccount) {
			// For a given project, checks each of this company's project data rows in it, then
			// each employee project data row hanging off that row, and stops at the first one
			// AddressBookStatics reports in use; a null project delegates to the overload covering
			// all projects.
			if (aProjectId != null) {
				foreach (CompanyProjectData lItem in aContext.CompanyProjectData.Where(s => s.CompanyID == this.CompanyID && s.ProjectID == aProjectId).ToList())
				{
					List<string> lResult;
				if (AddressBookStatics.IsCompanyProjectDataInUse(lItem.CompanyProjectDataID, aContext, out lResult, aTakeEpdIntoAccount)) { return true; }

					foreach(EmployeeProjectData lItem2 in aContext.EmployeeProjectData.Where(s => s.CompanyProjectDataID == lItem.CompanyProjectDataID).ToList()) 
					{
						if (AddressBookStatics.IsEmployeeProjectDataInUse(lItem2.EmployeeProjectDataID, aContext, out lResult)) { return true; }
					}
				}
			}
			else {
				return IsUsedInProject(aContext);
			}

			return false;
		}

		public bool IsUsedInProject(Entities aContext) {
			// Eager-loads employees with their project data and the company's project data in one
			// query, then checks company rows first, always counting employee project data, and
			// employee rows second, returning true on the first use found.
			Company lItem = aContext.Companies.Include("Employees.EmployeeProjectData").Include("CompanyProjectData")
				.FirstOrDefault ( co => co.CompanyID == this.CompanyID );

			foreach ( CompanyProjectData lItem2 in lItem.CompanyProjectData ) {
				List<String> lResult;
				if ( AddressBookStatics.IsCompanyProjectDataInUse ( lItem2.CompanyProjectDataID, aContext, out lResult, true ) ) { return true; }
			}

			foreach ( Employee lItem2 in lItem.Employees ) {
				foreach ( EmployeeProjectData lItem3 in lItem2.EmployeeProjectData ) {
					List<String> lResult;
					if ( AddressBookStatics.IsEmployeeProjectDataInUse ( lItem3.EmployeeProjectDataID, aContext, out lResult ) ) { return true; }
				}
			}

			return false;
		}
		
		[NotMapped]
		public List<ContactFunction> ContactFunctions {
			get {
				List<ContactFunction> lContactFunctions = new List<ContactFunction>();

				foreach (CompanyFunction lItem in this.CompanyFunctions) {
					// Explicit cast applied to every company function; the resulting list is a new
					// copy on each read.
					lContactFunctions.Add((ContactFunction)lItem);
				}

				return lContactFunctions;
			}
		}

		public static List<string> LoadEmailBodyFromCompany(Entities context, int id, bool isCompany = true) {
			List<string> result = new List<string>();

			// A project data id is first resolved: unknown ids return an empty list, and project
			// data set to use the standard company mail addresses with a positive CompanyID is
			// redirected to that company's addresses.
			if (!isCompany) {
				CompanyProjectData lCompanyProjectData = context.CompanyProjectData.FirstOrDefault(cpd => cpd.CompanyProjectDataID == id);
				if (lCompanyProjectData != null)
				{
					if (lCompanyProjectData.UseStandardCompanyMailAddresses)
					{
						if (lCompanyProjectData.CompanyID != null && lCompanyProjectData.CompanyID > 0)
						{
							id = (int)lCompanyProjectData.CompanyID;
							isCompany = true;
						}
					}
				} else {
					return new List<string>();
				}
			}

			if (isCompany) {
				result = context.CompanyMailAddresses.Where(cpm => 
				cpm.CompanyID == id).Select(cpm => cpm.Address).ToList();
			}
			else {
				result = context.CompanyProjectDataMailAddresses.Where(cpm =>
				cpm.CompanyProjectDataID == id).Select(cpm => cpm.Address).ToList();
			}

			// Reduces each address to the part from its last '@' onward, e.g. "name@host" becomes
			// "@host"; entries without '@' and empty entries stay as they are, and duplicates are
			// removed.
			if (result.Any())
			{
				int lIndex = 0;

				for (int i = 0; i < result.Count; i++)
				{
					if (!string.IsNullOrEmpty(result[i]))
					{
						lIndex = result[i].LastIndexOf('@');
						if (lIndex > -1)
						{
							result[i] = result[i].Substring(lIndex);
						}
					}
				}
				return result.Distinct().ToList();
			}

			// No stored addresses yields null, whereas an unknown project data id yields an empty
			// list, so callers must handle both.
			return null;
		}

		#region IModelContraction
		/// <summary>
		/// Lowercase short name; FilterDisplayName and FilterPropertyOne derive from the same
		/// CompanyShort.
		/// </summary>
		public override string DisplayName {
			get {
				return this.CompanyShort.ToLower();
			}
		}

		public override string FilterDisplayName {
			get {
				return DisplayName.ToLower();
			}
		}

		public override string FilterPropertyOne {
			get {
				return this.CompanyShort.ToLower();
			}
		}

		public override string FilterPropertyTwo {
			get {
				// A missing long name filters as the empty string.
				return (this.CompanyLong ?? string.Empty).ToLower();
			}
		}
		public override string FilterPropertyThree {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// Lists the IDs of every employee in the collection, deleted ones included, since no
		/// IsDeleted filter is applied here.
		/// </summary>
		public override List<int> FilterPropertyLinkedIdsToShow {
			get {
				List<int> lResult = new List<int>();

				if (Employees.Any()) {
					lResult.AddRange(Employees.Select(s => s.EmployeeID));
				}

				return lResult;
			}
		}

		public override EntityModelType FilterPropertyAdditionalEntityInformation {
			get { return EntityModelType.Company; }
		}

		#endregion

	}
}
