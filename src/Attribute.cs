/*
 * Defines the attribute entity mapped by Entity Framework, with helpers that turn the stored
 * DefaultValue into grid text and back, and static routines that copy attributes. Central
 * attributes have no ProjectID. DisconnectAttribute finds every project whose values use a central
 * attribute. For each such project, CreateProjectDisconnectedAttributeFromCentralAttribute builds
 * a project-scoped copy with its options, then createProjectDisconnectedValueFromValue moves that
 * project's values onto the copy, remapping option IDs through
 * ConvertOptionValueForAttributeValue. Each of these three methods opens its own context from
 * CurrentState, so entities handed between them are reloaded by ID. AttributeDeepCopy instead
 * works inside the caller's context and a transaction, and the date helpers at the end produce the
 * text stored in attribute values.
 */
using System.Data.Entity;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static Gartetix.GartetixX.Log.ErrorLogger;
using EntityState = System.Data.Entity.EntityState;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Attribute definition: a short and long name, a data type, the kinds of entity it may be
    /// attached to (the Is flags), a default value, print flags and its options. Members marked
    /// NotMapped are computed for binding and search and are not stored.
    /// </summary>
    public class Attribute : ModelBase
    {
        /// <summary>
        /// Backing field for AttributeOptions. It is created on first read so the getter never
        /// returns null, even on an instance built with new rather than loaded from the database.
        /// </summary>
        private ICollection<AttributeOption> _attributeOptions;
        /// <summary>
        /// Read and written only through BindingCopyAttributeOptions; starts false.
        /// </summary>
        private bool copyAttrOpts = false;

        /// <summary>
        /// Key generated by the database on insert, so it stays 0 on a new instance until
        /// SaveChanges runs; the copy routines below read it right after saving.
        /// </summary>
        [Key]
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Identity)]
        public int AttributeID { get; set; }

        /// <summary>
        /// Exposes the key through the base-class ID without adding a second column.
        /// </summary>
        [NotMapped]/* property not to be mapped by entity framework */
        public override int ID
        {
            get
            {
                return AttributeID;
            }
        }

        [Column(TypeName = "nvarchar")]
        public string AttributeLong { get; set; }

        /// <summary>
        /// The short name is the text checked for uniqueness within a project by both copy routines
        /// below.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string AttributeShort { get; set; }

        /// <summary>
        /// Computed label: the short name in parentheses, followed by the long name when that is
        /// not blank. Example: short DIA and long Diameter give (DIA) Diameter; a blank long name
        /// gives (DIA).
        /// </summary>
        [NotMapped /* property not to be mapped by entity framework */]
        [Column(TypeName = "nvarchar")]
        public string AttributeComplete
        {
            get
            {
                return string.IsNullOrWhiteSpace(AttributeLong) ? string.Format("({0})", AttributeShort) : string.Format("({0}) {1}", AttributeShort, AttributeLong);
            }
        }

        /* Type related fields */
        public bool IsArchived { get; set; }
        public bool Inheritable { get; set; }
        /// <summary>
        /// Decides how AttributeDefaultValueForDataBinding reads and writes DefaultValue, and
        /// whether DefaultValue holds an option ID.
        /// </summary>
        public AttributeDataType AttributeDataType { get; set; }
        
        /// <summary>
        /// Flags naming the kinds of entity this attribute may be attached to; both copy routines
        /// below copy every one of them.
        /// </summary>
        public bool IsProject { get; set; }
        public bool IsFolder { get; set; }
        public bool IsImageCollection { get; set; }
        public bool IsReportCollection { get; set; }
        public bool IsImage { get; set; }
        public bool IsCompany { get; set; }
        public bool IsEmployee { get; set; }
        public bool IsPlanCollection { get; set; }
        public bool IsPlan { get; set; }
        public bool IsQRCode { get; set; }
        public bool IsReport { get; set; }
        public bool IsReportItem { get; set; }
        public bool IsTaskItem { get; set; }

        /// <summary>
        /// Raw stored default whose format depends on AttributeDataType: for list types it is an
        /// option ID as text, for booleans the literal True or False, and for dates the binding
        /// setter writes the ToBinary number as text.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        public string DefaultValue { get; set; }
        public bool IsMandatory { get; set; }

        /* Printing */
        public bool PrintAttributeShort { get; set; }
        public bool PrintAttributeLong { get; set; }
        public bool PrintOptionShort { get; set; }
        public bool PrintOptionLong { get; set; }
        /// <summary>
        /// Label for printed output chosen by the two print flags: both set give AttributeComplete,
        /// one set gives that name alone, neither set gives an empty string.
        /// </summary>
        public string PrintedName
        {
            get
            {
                if (PrintAttributeShort && PrintAttributeLong)
                    return AttributeComplete;
                else if (PrintAttributeShort && !PrintAttributeLong)
                    return AttributeShort;
                else if (!PrintAttributeShort && PrintAttributeLong)
                    return AttributeLong;
                return string.Empty;
            }
        }


        /// <summary>
        /// Options of list-type attributes; virtual so Entity Framework can manage the navigation.
        /// Assigning null only resets the field, and the next read creates an empty set.
        /// </summary>
        public virtual ICollection<AttributeOption> AttributeOptions
        {
            get
            {
                return _attributeOptions ?? (_attributeOptions = new HashSet<AttributeOption>());
            }
            set { _attributeOptions = value; }
        }

        /// <summary>
        /// Builds a new BindingList over a fresh list copy on every read, so adding or removing
        /// rows in it leaves AttributeOptions unchanged, while edits to the option objects
        /// themselves are shared.
        /// </summary>
        [NotMapped /* property not to be mapped by Entity Framework */]
        public BindingList<AttributeOption> BindingListOptions
        {
            get
            {
                return new BindingList<AttributeOption>(AttributeOptions.ToList());
            }
        }

        /// <summary>
        /// Null marks a central attribute (see IsCentral); a value ties the attribute to one
        /// project and scopes the short-name uniqueness checks.
        /// </summary>
        public int? ProjectID { get; set; }
        public Project Project { get; set; }

        [NotMapped/* property not to be mapped by entity framework */]
        public bool IsCentral { get { return ProjectID.HasValue == false; } }


        /// <summary>
        /// Returns 1 when the attribute has at least one option and 0 otherwise, as an int rather
        /// than a bool.
        /// </summary>
        [NotMapped /* property not to be mapped by entity framework */]
        public int HasAttributeOptions
        {
            get
            {
                if (AttributeOptions.Any())
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// Plain, unstored flag for binding; AttributeDeepCopy copies options regardless of it.
        /// </summary>
        [NotMapped /* property not to be mapped by entity framework */]
        public bool BindingCopyAttributeOptions
        {
            get
            {
                return copyAttrOpts;
            }
            set { copyAttrOpts = value; }
        }

        /// <summary>
        /// Display text for the data type, taken from the enum through the GetDescription
        /// extension.
        /// </summary>
        [NotMapped]
        public string AttributeDataTypeLocalized => AttributeDataType.GetDescription();

        /// <summary>
        /// Lists and combo boxes show the same label as AttributeComplete.
        /// </summary>
        public override string ToString()
        {
            return AttributeComplete;
        }

        /// <summary>
        /// Converts DefaultValue into the text a grid cell shows, and converts edited text back,
        /// branching on AttributeDataType. The getter returns null when DefaultValue is null, and
        /// falls back to the raw DefaultValue whenever a branch has nothing to convert.
        /// </summary>
        [NotMapped /* property not to be mapped by Entity Framework */]
        public string AttributeDefaultValueForDataBinding
        {
            get
            {
                if (DefaultValue != null)
                {
                    if (AttributeDataType == AttributeDataType.DateTime)
                    {
                        // Dates: when StringTools yields a date, it is shown as a short date in
                        // the current culture; otherwise the raw stored text is returned below.
                        DateTime? lDateTime = StringTools.ValueAsDateTime(DefaultValue);

                        if (lDateTime != null)
                            return lDateTime.Value.ToShortDateString();
                    }
                    else if (AttributeDataType == AttributeDataType.Boolean)
                    {
                        // Booleans are stored as the literal texts True and False and shown as the
                        // localized Yes and No; any other stored text is shown unchanged.
                        if (DefaultValue == "True")
                            return ProLocalization.resMan.GetString("Yes");
                        else if (DefaultValue == "False")
                            return ProLocalization.resMan.GetString("No");
                    }
                    else if (AttributeDataType == AttributeDataType.FixedList || AttributeDataType == AttributeDataType.EditableList || AttributeDataType == AttributeDataType.Pair)
                    {
                        // Determine if the DefaultValue is a valid ID
                        if (int.TryParse(DefaultValue, out int optionID))
                        {
                            // A numeric default is echoed as the option ID only when that option
                            // belongs to this attribute. An unknown ID falls through to the raw
                            // DefaultValue, and non-numeric text yields null. Example: options 5
                            // and 6 with DefaultValue 6 give 6, DefaultValue 9 gives 9 from the
                            // fall-through, and abc gives null.
                            var opt = AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == optionID);
                            if (opt != null)
                                return opt.AttributeOptionID.ToString();
                        }
                        else
                            return null;
                    }
                    else if (AttributeDataType == AttributeDataType.Memo)
                    {
                        // Memo text is flattened for a single-line cell: each CRLF pair becomes
                        // one space, and a lone LF is left as it is.
                        if (DefaultValue.Contains("\r\n"))
                        {
                            string toReplace = "\r\n";
                            string replaceWith = " ";
                            return DefaultValue.Replace(toReplace, replaceWith);
                        }
                    }
                    else if (AttributeDataType == AttributeDataType.Rtf)
                    {
                        // Rich text is never rendered in the cell; a fixed ellipsis is shown
                        // instead.
                        return "...";
                    }
                }
                return DefaultValue;
            }
            // The setter mirrors the getter per data type. Date text is parsed in the current
            // culture and stored as the ToBinary number of a Local-kind DateTime, or as empty text
            // when parsing fails.
            set
            {
                if (AttributeDataType == AttributeDataType.DateTime)
                {
                    if (DateTime.TryParse(value, out DateTime lValue))
                        DefaultValue = new DateTime(lValue.Ticks, DateTimeKind.Local).ToBinary().ToString();
                    else
                        DefaultValue = string.Empty;
                }
                else if (AttributeDataType == AttributeDataType.Boolean)
                {
                    // Only the localized Yes or No texts change the stored value; anything else,
                    // including null, leaves DefaultValue as it was.
                    if (value == ProLocalization.resMan.GetString("Yes"))
                        DefaultValue = "True";
                    else if (value == ProLocalization.resMan.GetString("No"))
                        DefaultValue = "False";
                }
                else if (AttributeDataType == AttributeDataType.FixedList || AttributeDataType == AttributeDataType.EditableList || AttributeDataType == AttributeDataType.Pair)
                {
                    // List types take the text verbatim as the option ID. After this branch, Memo
                    // and Rtf defaults are cleared to empty text whatever is passed, Incremental
                    // keeps its current DefaultValue, and every other type stores the text as
                    // given.
                    DefaultValue = value;
                }
                else if (AttributeDataType == AttributeDataType.Memo || AttributeDataType == AttributeDataType.Rtf)
                    DefaultValue = string.Empty;
                else if (AttributeDataType == AttributeDataType.Incremental)
                    DefaultValue = DefaultValue;
                else
                    DefaultValue = value;
            }
        }

        /// <summary>
        /// Turns a central attribute into per-project copies. It collects the distinct project IDs
        /// of all values that use the attribute, then runs the per-project copy once for each.
        /// Returns true only when no message was gathered; lErrorMessage carries localized,
        /// newline-separated notes, including rename notices.
        /// </summary>
        public static bool DisconnectAttribute(Attribute aAttribute, int aUserId, out string lErrorMessage)
        {
            lErrorMessage = string.Empty;

            string lLogMessage = string.Empty;

            // The HashSet drops duplicates, so a project with values in several tables is
            // processed once. Example: two folder values and one image value in project 7 add 7 a
            // single time.
            var lProjectIdHashSet = new HashSet<int>();

            using (Entities bh = CurrentState.GetDefaultEntities(false))
            {
                try
                {
                    // Each query runs when UnionWith enumerates it. The ProjectID is reached
                    // through the navigation path of each value table, for example Image to
                    // ImageCollection to Folder.
                    lProjectIdHashSet.UnionWith(bh.CompanyAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.CompanyProjectData.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.EmployeeAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.EmployeeProjectData.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.FolderAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.ProjectAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.Project.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.ImageAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.Image.ImageCollection.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.ImageCollectionAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.ImageCollection.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.PlanAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.Plan.PlanCollection.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.PlanCollectionAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.PlanCollection.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.ReportCollectionAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.ReportCollection.Folder.ProjectID));
                    lProjectIdHashSet.UnionWith(bh.QRCodeAttributeValues.Where(s => s.AttributeID == aAttribute.AttributeID).Select(s => s.QRCode.ProjectID));
                }
                catch (Exception ex)
                {
                    // A failure while collecting projects ends the call before any copy is made;
                    // only the exception message is logged.
                    lErrorMessage += string.Format("{0}\n", ProLocalization.resMan.GetString("NotificErrorDisconnectingAttribute"));
                    StaticLogger.Log(ErrorLogLevel.Error, $"DisconnectAttribute(Attribute attribute, out string errorMessage) {ProLocalization.resMan.GetString("NotificErrorDisconnectingAttribute")}", ex.Message, null);
                    return false;
                }

                // An attribute with no values anywhere has nothing to move, and this is reported
                // as an error message rather than returning true.
                if (lProjectIdHashSet.Any())
                {
                    foreach (int lProjectID in lProjectIdHashSet)
                    {
                        // Each call opens its own context, so the context above serves only the
                        // project lookup.
                        Attribute.CreateProjectDisconnectedAttributeFromCentralAttribute(aAttribute, lProjectID, aUserId, out lLogMessage);
                    }
                }
                else
                {
                    lErrorMessage += string.Format("{0}\n", ProLocalization.resMan.GetString("NotificErrorDisconnectingAttributeNoProjectAttributeFound"));
                }

                lErrorMessage += string.Format("{0}", lLogMessage);

                // Success is judged only by the gathered text: empty or whitespace means true.
                if (string.IsNullOrWhiteSpace(lErrorMessage))
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// Creates, in one project, a copy of a central attribute with its options, and moves that
        /// project's values onto it. The steps must run in this order because each needs IDs from
        /// the save before it: the attribute is saved to get its AttributeID, the options are saved
        /// to get their IDs, then the default and the values are remapped to those new IDs.
        /// </summary>
        public static bool CreateProjectDisconnectedAttributeFromCentralAttribute(Attribute aAttribute, int aProjectId, int aUserId, out string aErrorMessage)
        {
            aErrorMessage = string.Empty;
            string lLogErrorMessageSubPart = string.Empty;

            Attribute lNewAttribute = null;

            using (Entities bh = CurrentState.GetDefaultEntities(false))
            {
                try
                {
                    string lShort = aAttribute.AttributeShort;
                    // Makes the short name unique in the target project by appending the project's
                    // long name and a rename hint, repeating until there is no clash. Each pass
                    // adds a notice to aErrorMessage, so any rename makes the method return false.
                    // Example: COL clashing in a project named Tower becomes
                    // COL_Tower_Please_Rename!.
                    while (bh.Attributes.Any(s => s.ProjectID == aProjectId && s.AttributeShort == lShort))
                    {
                        lShort += string.Format("_{0}_Please_Rename!", bh.Projects.First(s => s.ProjectID == aProjectId).ProjectLong);
                        aErrorMessage += string.Format("{0}\n{1}\n{2}", ProLocalization.resMan.GetString("NotificErrorDisconnectingAttribute_AttributeRenamed_1"), lShort, ProLocalization.resMan.GetString("NotificErrorDisconnectingAttribute_AttributeRenamed_2"));

                    }

                    // The new attribute copies the definition fields, but takes the possibly
                    // renamed short name, the target ProjectID and fresh creation and modification
                    // stamps for aUserId.
                    lNewAttribute = new Attribute()
                    {
                        CreationDate = DateTime.Now,
                        CreatedByID = aUserId,
                        LastModifiedDate = DateTime.Now,
                        LastModifiedByID = aUserId,
                        AttributeDataType = aAttribute.AttributeDataType,
                        AttributeLong = aAttribute.AttributeLong,
                        AttributeShort = lShort,
                        DefaultValue = aAttribute.DefaultValue,
                        IsCompany = aAttribute.IsCompany,
                        IsEmployee = aAttribute.IsEmployee,
                        IsFolder = aAttribute.IsFolder,
                        IsImage = aAttribute.IsImage,
                        IsImageCollection = aAttribute.IsImageCollection,
                        IsPlan = aAttribute.IsPlan,
                        IsPlanCollection = aAttribute.IsPlanCollection,
                        IsProject = aAttribute.IsProject,
                        IsQRCode = aAttribute.IsQRCode,
                        IsReportCollection = aAttribute.IsReportCollection,
                        IsReport = aAttribute.IsReport,
                        IsReportItem = aAttribute.IsReportItem,
                        IsTaskItem = aAttribute.IsTaskItem,
                        PrintAttributeShort = aAttribute.PrintAttributeShort,
                        PrintAttributeLong = aAttribute.PrintAttributeLong,
                        PrintOptionShort = aAttribute.PrintOptionShort,
                        PrintOptionLong = aAttribute.PrintOptionLong,
                        SortingNumber = aAttribute.SortingNumber,
                        IsMandatory = aAttribute.IsMandatory,
                        ProjectID = aProjectId,
                    };
                    bh.Attributes.Add(lNewAttribute);
                    // Saving here assigns the identity AttributeID that the copied options below
                    // must reference.
                    bh.SaveChanges();

                    // The central attribute's options are read from the database rather than from
                    // aAttribute.AttributeOptions, so the copy reflects the stored state.
                    var lAttributeOptionS = bh.AttributeOptions.Where(s => s.AttributeID == aAttribute.AttributeID).ToList();
                    List<AttributeOption> lNewAttributeOptionS = new List<AttributeOption>();
                    if (lAttributeOptionS.Any())
                    {
                        foreach (var lAO in lAttributeOptionS)
                        {
                            // The copies carry only the short and long texts. Their IDs come from
                            // the next save, and old and new options are later paired by
                            // AttributeOptionShort.
                            lNewAttributeOptionS.Add(new AttributeOption
                            {
                                AttributeOptionShort = lAO.AttributeOptionShort,
                                AttributeOptionLong = lAO.AttributeOptionLong,
                                AttributeID = lNewAttribute.AttributeID,
                                CreationDate = DateTime.Now,
                                LastModifiedDate = DateTime.Now,
                            });
                        }

                        bh.AttributeOptions.AddRange(lNewAttributeOptionS);
                        // After this save each new option has its own AttributeOptionID, which the
                        // default remap and ConvertOptionValueForAttributeValue both need.
                        bh.SaveChanges();

                        int lDefaultValueOptionID = 0;
                        // A default that parses to a non-zero number is treated as an option ID
                        // and translated: find the old option with that ID, then the new option
                        // with the same short text. Example: old default 12 is option ABC, whose
                        // copy got ID 40, so the new default becomes 40. With no match the copied
                        // text stays.
                        int.TryParse(lNewAttribute.DefaultValue, out lDefaultValueOptionID);
                        if (lDefaultValueOptionID != 0 && !string.IsNullOrWhiteSpace(lNewAttribute.DefaultValue))
                        {
                            var lOldDefaultOption = lAttributeOptionS.FirstOrDefault(a => a.AttributeOptionID == lDefaultValueOptionID);
                            var lNewDefaultOption = lOldDefaultOption == null ? null : lNewAttributeOptionS.FirstOrDefault(s => s.AttributeOptionShort == lOldDefaultOption.AttributeOptionShort);
                            if (lNewDefaultOption != null)
                                lNewAttribute.DefaultValue = lNewDefaultOption.AttributeOptionID.ToString();
                            bh.SaveChanges();
                        }
                    }

                    // Values of the central attribute, in this project only, are gathered from
                    // each value table into one list typed as AttributeValue. The next method
                    // reloads each one in its own context.
                    List<AttributeValue> lAttributeValueList = new List<AttributeValue>();

                    var lImageCollectionAttributeValueS = bh.ImageCollectionAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.ImageCollection.Folder.ProjectID == aProjectId).ToList();
                    if (lImageCollectionAttributeValueS.Any())
                        lAttributeValueList.AddRange(lImageCollectionAttributeValueS);

                    var lProjectAttributeValueS = bh.ProjectAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.ProjectID == aProjectId).ToList();
                    if (lProjectAttributeValueS.Any())
                        lAttributeValueList.AddRange(lProjectAttributeValueS);

                    var lImageAttributeValueS = bh.ImageAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.Image.ImageCollection.Folder.ProjectID == aProjectId).ToList();
                    if (lImageAttributeValueS.Any())
                        lAttributeValueList.AddRange(lImageAttributeValueS);

                    var lPlanAttributeValueS = bh.PlanAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.Plan.PlanCollection.Folder.ProjectID == aProjectId).ToList();
                    if (lPlanAttributeValueS.Any())
                        lAttributeValueList.AddRange(lPlanAttributeValueS);

                    var lFolderAttributeValueS = bh.FolderAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.Folder.ProjectID == aProjectId).ToList();
                    if (lFolderAttributeValueS.Any())
                        lAttributeValueList.AddRange(lFolderAttributeValueS);

                    var lPlanCollectionAttributeValueS = bh.PlanCollectionAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.PlanCollection.Folder.ProjectID == aProjectId).ToList();
                    if (lPlanCollectionAttributeValueS.Any())
                        lAttributeValueList.AddRange(lPlanCollectionAttributeValueS);

                    var lCompanyAttributeValueS = bh.CompanyAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.CompanyProjectData.ProjectID == aProjectId).ToList();
                    if (lCompanyAttributeValueS.Any())
                        lAttributeValueList.AddRange(lCompanyAttributeValueS);

                    var lEmployeeAttributeValueS = bh.EmployeeAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.EmployeeProjectData.ProjectID == aProjectId).ToList();
                    if (lEmployeeAttributeValueS.Any())
                        lAttributeValueList.AddRange(lEmployeeAttributeValueS);

                    var lReportCollectionAttributeValueS = bh.ReportCollectionAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.ReportCollection.Folder.ProjectID == aProjectId).ToList();
                    if (lReportCollectionAttributeValueS.Any())
                        lAttributeValueList.AddRange(lReportCollectionAttributeValueS);

                    var lQRCodeAttributeValueS = bh.QRCodeAttributeValues.Where(v => v.AttributeID == aAttribute.AttributeID && v.QRCode.ProjectID == aProjectId).ToList();
                    if (lQRCodeAttributeValueS.Any())
                        lAttributeValueList.AddRange(lQRCodeAttributeValueS);

                    // Values are moved only when some exist; otherwise lLogErrorMessageSubPart
                    // stays empty.
                    if (lAttributeValueList.Any())
                        createProjectDisconnectedValueFromValue(lNewAttribute, lAttributeValueList, lNewAttributeOptionS, lAttributeOptionS, aProjectId, aUserId, out lLogErrorMessageSubPart);
                }
                catch (Exception ex)
                {
                    // Any exception logs, adds a localized message with the attribute's long name,
                    // and returns false.
                    StaticLogger.Log(ErrorLogLevel.Error, $"createProjectDisconnectedAttributeFromAttribute(Attribute attribute, int projectID) {ProLocalization.resMan.GetString("NotificErrorDisconnectingAttributeCreatingAttribute")}", ex.Message, null);
                    aErrorMessage += string.Format("{0}\n{1}\n", ProLocalization.resMan.GetString("NotificErrorDisconnectingAttributeCreatingAttribute"), aAttribute.AttributeLong);
                    return false;
                }

                // Messages from moving values are appended after any rename notices.
                aErrorMessage += string.Format("{0}", lLogErrorMessageSubPart);

                if (string.IsNullOrWhiteSpace(aErrorMessage))
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// Translates a stored option ID from the central attribute's options to the project copy's
        /// options by matching AttributeOptionShort. Example: old options 5 A and 6 B, copied as 17
        /// A and 18 B, turn value 6 into 18. The value is returned unchanged when there are no
        /// copied options, when no old option has the parsed ID (non-numeric text is looked up as
        /// ID 0), or when no copy has the same short text.
        /// </summary>
        private static string ConvertOptionValueForAttributeValue(List<AttributeOption> disconnectedAO, List<AttributeOption> attributeOptionList, string value)
        {
            string ret = "";

            int avOptionValue = 0;
            if (disconnectedAO.Any())
            {
                int.TryParse(value, out avOptionValue);
                var lOldOption = attributeOptionList.FirstOrDefault(a => a.AttributeOptionID == avOptionValue);
                var lNewOption = lOldOption == null ? null : disconnectedAO.FirstOrDefault(s => s.AttributeOptionShort == lOldOption.AttributeOptionShort);
                ret = lNewOption == null ? value : lNewOption.AttributeOptionID.ToString();
            }
            else
            {
                ret = value;
            }
            return ret;
        }



        /// <summary>
        /// Moves each given value row onto the disconnected attribute. The rows in aAvList were
        /// loaded by another context, so each is reloaded here by its primary key, and its changes
        /// are tracked by this context.
        /// </summary>
        private static void createProjectDisconnectedValueFromValue(Attribute aDisconnectedAttribute, List<AttributeValue> aAvList, List<AttributeOption> aDisconnectedAO, List<AttributeOption> aAttributeOptionList, int aProjectID, int aUserId, out string aErrorMessage)
        {
            aErrorMessage = string.Empty;

            using (Entities bh = CurrentState.GetDefaultEntities(false))
            {
                try
                {
                    // Reassign the existing values to the disconnected attribute
                    foreach (var av in aAvList)
                    {
                        // Dispatches on the exact runtime type, with one branch per value table.
                        // Each branch stamps the modification, remaps the option value, switches
                        // AttributeID to the copy and writes the owner key back with the row's own
                        // current value.
                        if (av.GetType() == typeof(CompanyAttributeValue))
                        {
                            var lAv = bh.CompanyAttributeValues.FirstOrDefault(s=>s.CompanyAttributeValueID == ((CompanyAttributeValue)av).CompanyAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.CompanyProjectDataID = ((CompanyAttributeValue)av).CompanyProjectDataID;
                        }
                        else if (av.GetType() == typeof(EmployeeAttributeValue))
                        {
                            var lAv = bh.EmployeeAttributeValues.FirstOrDefault(s => s.EmployeeAttributeValueID == ((EmployeeAttributeValue)av).EmployeeAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.EmployeeProjectDataID = ((EmployeeAttributeValue)av).EmployeeProjectDataID;
                        }
                        else if (av.GetType() == typeof(ImageCollectionAttributeValue))
                        {
                            var lAv = bh.ImageCollectionAttributeValues.FirstOrDefault(s => s.ImageCollectionAttributeValueID == ((ImageCollectionAttributeValue)av).ImageCollectionAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.ImageCollectionID = ((ImageCollectionAttributeValue)av).ImageCollectionID;
                        }
                        else if (av.GetType() == typeof(ProjectAttributeValue))
                        {
                            var lAv = bh.ProjectAttributeValues.FirstOrDefault(s => s.ProjectAttributeValueID == ((ProjectAttributeValue)av).ProjectAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.ProjectID = ((ProjectAttributeValue)av).ProjectID;
                        }
                        else if (av.GetType() == typeof(ImageAttributeValue))
                        {
                            var lAv = bh.ImageAttributeValues.FirstOrDefault(s => s.ImageAttributeValueID == ((ImageAttributeValue)av).ImageAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.ImageID = ((ImageAttributeValue)av).ImageID;
                        }
                        else if (av.GetType() == typeof(PlanAttributeValue))
                        {
                            var lAv = bh.PlanAttributeValues.FirstOrDefault(s => s.PlanAttributeValueID == ((PlanAttributeValue)av).PlanAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.PlanID = ((PlanAttributeValue)av).PlanID;
                        }
                        else if (av.GetType() == typeof(FolderAttributeValue))
                        {
                            var lAv = bh.FolderAttributeValues.FirstOrDefault(s => s.FolderAttributeValueID == ((FolderAttributeValue)av).FolderAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.FolderID = ((FolderAttributeValue)av).FolderID;
                        }
                        else if (av.GetType() == typeof(PlanCollectionAttributeValue))
                        {
                            var lAv = bh.PlanCollectionAttributeValues.FirstOrDefault(s => s.PlanCollectionAttributeValueID == ((PlanCollectionAttributeValue)av).PlanCollectionAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.PlanCollectionID = ((PlanCollectionAttributeValue)av).PlanCollectionID;
                        }
                        else if (av.GetType() == typeof(ReportCollectionAttributeValue))
                        {
                            var lAv = bh.ReportCollectionAttributeValues.FirstOrDefault(s => s.ReportCollectionAttributeValueID == ((ReportCollectionAttributeValue)av).ReportCollectionAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.ReportCollectionID = ((ReportCollectionAttributeValue)av).ReportCollectionID;
                        }
                        else if (av.GetType() == typeof(QRCodeAttributeValue))
                        {
                            var lAv = bh.QRCodeAttributeValues.FirstOrDefault(s => s.QRCodeAttributeValueID == ((QRCodeAttributeValue)av).QRCodeAttributeValueID);
                            lAv.LastModifiedDate = DateTime.Now;
                            lAv.LastModifiedByID = aUserId;
                            lAv.Value = ConvertOptionValueForAttributeValue(aDisconnectedAO, aAttributeOptionList, av.Value);
                            lAv.AttributeID = aDisconnectedAttribute.AttributeID;
                            lAv.QRCodeID = ((QRCodeAttributeValue)av).QRCodeID;
                        }
                    }
                    // A single save covers the whole list, so when any step throws before it, none
                    // of this call's reassignments are stored.
                    bh.SaveChanges();
                }
                catch (Exception ex)
                {
                    // Failure is reported only through aErrorMessage; the method returns nothing,
                    // so the caller detects it by a non-empty message.
                    StaticLogger.Log(ErrorLogLevel.Error, $"createProjectDisconnectedAttributeFromAttribute(Attribute attribute, int projectID) {ProLocalization.resMan.GetString("NotificErrorDisconnectingAttributeCreatingAttribute" + aDisconnectedAttribute.AttributeLong)}", ex.Message, null);
                    aErrorMessage += string.Format("{0}\n{1}\n", ProLocalization.resMan.GetString("NotificErrorDisconnectingAttributeCreatingAttribute"), aDisconnectedAttribute.AttributeLong);
                    return;
                }
            }
        }


        /// <summary>
        /// Copies an attribute and its options into aProjectId (null gives a central copy), inside
        /// the caller's context and a transaction. The transaction is committed on success, or
        /// rolled back with the exception rethrown. Returns the new attribute, whose AttributeID is
        /// filled in by the save.
        /// </summary>
        public static Attribute AttributeDeepCopy(CurrentUserEnvironment aEnvironment, int aSourceAttributeId, int? aProjectId, Entities aContext, bool? aArchived = false)
        {
            var lAttribute = new Attribute();

            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    // Loads the source with its options untracked, so reading it attaches nothing
                    // that could clash with the new entities added to the same context. A missing
                    // ID leaves lAttr null, and the next line throws into the catch.
                    var lAttr = aContext.Attributes.AsNoTracking().Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == aSourceAttributeId);

                    string lAttrShort = lAttr.AttributeShort;
                    int lCounter = 1;
                    // Finds a free short name in the target project by numbering from the
                    // original. Example: COL taken gives COL_1, and if COL_1 is also taken, COL_2.
                    while (aContext.Attributes.Any(s => s.ProjectID == aProjectId && s.AttributeShort == lAttrShort))
                    {
                        lAttrShort = $"{lAttr.AttributeShort}_{lCounter}";
                        lCounter++;
                    }

                    lAttribute.AttributeShort = lAttrShort;
                    lAttribute.AttributeLong = lAttr.AttributeLong;
                    lAttribute.AttributeDataType = lAttr.AttributeDataType;
                    lAttribute.PrintAttributeLong = lAttr.PrintAttributeLong;
                    lAttribute.PrintAttributeShort = lAttr.PrintAttributeShort;
                    lAttribute.PrintOptionShort = lAttr.PrintOptionShort;
                    lAttribute.PrintOptionLong = lAttr.PrintOptionLong;
                    lAttribute.IsCompany = lAttr.IsCompany;
                    lAttribute.IsEmployee = lAttr.IsEmployee;
                    lAttribute.IsFolder = lAttr.IsFolder;
                    lAttribute.IsImage = lAttr.IsImage;
                    lAttribute.IsImageCollection = lAttr.IsImageCollection;
                    lAttribute.IsPlan = lAttr.IsPlan;
                    lAttribute.IsPlanCollection = lAttr.IsPlanCollection;
                    lAttribute.IsProject = lAttr.IsProject;
                    lAttribute.IsQRCode = lAttr.IsQRCode;
                    lAttribute.IsReport = lAttr.IsReport;
                    lAttribute.IsReportCollection = lAttr.IsReportCollection;
                    lAttribute.IsReportItem = lAttr.IsReportItem;
                    lAttribute.IsTaskItem = lAttr.IsTaskItem;
                    lAttribute.SortingNumber = lAttr.SortingNumber;
                    lAttribute.IsMandatory = lAttr.IsMandatory;
                    
                    // aArchived defaults to false, so copies are unarchived unless the caller
                    // passes true, or passes null to keep the source's flag.
                    lAttribute.IsArchived = aArchived.HasValue ? aArchived.Value : lAttr.IsArchived;

                    lAttribute.ProjectID = aProjectId;
                    lAttribute.CreatedByID = aEnvironment.CurrentUser.UserID;
                    lAttribute.CreationDate = DateTime.Now;
                    lAttribute.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                    lAttribute.LastModifiedDate = DateTime.Now;

                    aContext.Attributes.Add(lAttribute);

                    foreach (var lOpt in lAttr.AttributeOptions)
                    {
                        var lOption = new AttributeOption();
                        lOption.AttributeOptionShort = lOpt.AttributeOptionShort;
                        lOption.AttributeOptionLong = lOpt.AttributeOptionLong;

                        lOption.CreatedByID = aEnvironment.CurrentUser.UserID;
                        lOption.CreationDate = DateTime.Now;
                        lOption.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                        lOption.LastModifiedDate = DateTime.Now;

                        // Options are added through the navigation collection, so the one
                        // SaveChanges below inserts the attribute and sets its new AttributeID on
                        // each option.
                        lAttribute.AttributeOptions.Add(lOption);
                    }

                    aContext.SaveChanges();
                    aContext.CommitAndDispose(lTransaction);
                }
                catch (Exception)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, $"{nameof(Attribute)}.{nameof(AttributeDeepCopy)}", $"Error during DeepCopy of AttributeID: {aSourceAttributeId} to ProjectID {(aProjectId.HasValue ? aProjectId.Value.ToString() : "NULL")}");

                    // Rollback runs only while the transaction still has an underlying connection;
                    // the bare throw keeps the original stack trace for the caller.
                    if (lTransaction != null && lTransaction.UnderlyingTransaction != null && lTransaction.UnderlyingTransaction.Connection != null)
                    {
                        lTransaction.Rollback();
                        lTransaction.Dispose();
                    }

                    throw;
                }
            }

            return lAttribute;
        }


        #region Search query members
        /// <summary>
        /// Search members: the display name and the filter properties are lower-cased in the
        /// current culture, for case-insensitive matching.
        /// </summary>
        [NotMapped /* property not to be mapped by entity framework */]
        public override string DisplayName => AttributeComplete;
        [NotMapped /* property not to be mapped by entity framework */]
        public override string FilterDisplayName => DisplayName.ToLower();
        /// <summary>
        /// A null long name is treated as empty here, while the short name is lower-cased directly.
        /// </summary>
        [NotMapped /* property not to be mapped by entity framework */]
        public override string FilterPropertyOne => (AttributeLong ?? string.Empty).ToLower();
        [NotMapped /* property not to be mapped by entity framework */]
        public override string FilterPropertyTwo => AttributeShort.ToLower();

        #endregion

        #region Convert value to and from

        /// <summary>
        /// Needs an absolute DateTime string
        /// Converts the given Local DateTime String to the International value String for storage as a value for an AttributeValue
        /// </summary>
        public static string ConvertAttributeDateToValue(string aLocalDateTimeString)
        {
            // Blank input, or text that DateTime.TryParse rejects in the current culture, gives an
            // empty string; parsed dates go through the DateTime? overload.
            string lValue = string.Empty;

            DateTime lDateTime;
            if (!string.IsNullOrWhiteSpace(aLocalDateTimeString) && DateTime.TryParse(aLocalDateTimeString, out lDateTime))
            {
                lValue = ConvertAttributeDateToValue(lDateTime);
            }

            return lValue;
        }

        /// <summary>
        /// Converts the given Local DateTime to the International value String for storage as a value for an AttributeValue
        /// </summary>
        public static string ConvertAttributeDateToValue(DateTime? aLocalDateTime)
        {
            // Null, and any date in year 1800 or earlier, give empty text, so DateTime.MinValue is
            // stored as no value. Other dates are written in the sortable s pattern
            // yyyy-MM-ddTHH:mm:ss with the invariant culture, keeping the local time as is with no
            // offset. Attribute defaults use the ToBinary text from
            // AttributeDefaultValueForDataBinding instead.
            string lValue = string.Empty;

            if (aLocalDateTime != null)
            {
                if (((DateTime)aLocalDateTime).Year > 1800)
                {
                    lValue = ((DateTime)aLocalDateTime).ToString("s", CultureInfo.InvariantCulture);
                }
            }

            return lValue;
        }

        #endregion
    }
}
