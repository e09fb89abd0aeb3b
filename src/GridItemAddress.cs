/*
 * Wraps one database entity (attribute, attribute option, company, employee, their per-project
 * records, or an employee group) in a grid row model, with WatchEntityType telling every derived
 * property which cast to apply to Entity. The instance getters read ID, short, long and complete
 * texts, project data and flags straight from the wrapped entity and turn nulls into empty
 * strings, and the filter overrides expose the same values in lower case. The static factories
 * each run one or more Entity Framework queries against the supplied context and build lists of
 * rows with display names and sorting numbers. Rows are always created with Check set to false.
 */
using DevExpress.XtraTreeList;
using Gartetix.GartetixX;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Message;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
    public class GridItemAddress : ModelBase
    {
        #region Properties

        /// <summary>
        /// Display text of the row, set by the factories. DisplayName and FilterDisplayName read
        /// it, so it must not be null before filtering.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Group caption set by the attribute factories: the project's short name for project
        /// attributes, or the localized "Central" text for central ones.
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// Order key set by the factories. Some factories sort their result by it and others return
        /// insertion order, and values can repeat within one list.
        /// </summary>
        public int SortingNumber { get; set; }
        /// <summary>
        /// Selects the cast applied to Entity in every derived getter. The runtime type of Entity
        /// must match it, or the cast throws InvalidCastException.
        /// </summary>
        public TaskEntityType WatchEntityType { get; set; }
        /// <summary>
        /// The wrapped entity. Most getters return 0, null, false or an empty string while it is
        /// null; FilterPropertyLinkedIdsToShow has no such check.
        /// </summary>
        public object Entity { get; set; }
        /// <summary>
        /// Set by the attribute factories to whether the attribute (or the option's attribute) has
        /// no ProjectID. Company and employee rows leave it false.
        /// </summary>
        public bool IsCentral { get; set; }

        /// <summary>
        /// Primary key of the wrapped entity, chosen by WatchEntityType. It is 0 when Entity is
        /// null or the type is not one of the seven handled cases, so keys of different entity
        /// types can coincide.
        /// </summary>
        public int EntityID
        {
            get
            {
                int lId = 0;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lId = ((Attribute)Entity).AttributeID;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lId = ((AttributeOption)Entity).AttributeOptionID;
                            break;
                        case TaskEntityType.Employee:
                            lId = ((Employee)Entity).EmployeeID;
                            break;
                        case TaskEntityType.Company:
                            lId = ((Company)Entity).CompanyID;
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            lId = ((EmployeeProjectData)Entity).EmployeeProjectDataID;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lId = ((CompanyProjectData)Entity).CompanyProjectDataID;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lId = ((EmployeeProjectDataGroup)Entity).EmployeeProjectDataGroupID;
                            break;
                        default:
                            break;
                    }
                }

                return lId;
            }
        }

        /// <summary>
        /// Short code of the wrapped entity. Per-project employee and company records return their
        /// EmployeeShort or CompanyShort rather than a key of their own.
        /// </summary>
        public string Short
        {
            get
            {
                string lShort = string.Empty;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lShort = ((Attribute)Entity).AttributeShort;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lShort = ((AttributeOption)Entity).AttributeOptionShort;
                            break;
                        case TaskEntityType.Employee:
                            lShort = ((Employee)Entity).EmployeeShort;
                            break;
                        case TaskEntityType.Company:
                            lShort = ((Company)Entity).CompanyShort;
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            lShort = ((EmployeeProjectData)Entity).EmployeeShort;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lShort = ((CompanyProjectData)Entity).CompanyShort;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lShort = ((EmployeeProjectDataGroup)Entity).GroupShortName;

                            // The two built-in groups store a resource key instead of a readable
                            // name, so the key is passed through the localization resource
                            // manager. User-created groups keep their stored text.
                            if (((EmployeeProjectDataGroup)Entity).IsAllEmployeeProjectData || ((EmployeeProjectDataGroup)Entity).IsAllParticipants)
                            {
                                lShort = ProLocalization.resMan.GetString(lShort);
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Any null from the entity or from the resource lookup becomes an empty string, so
                // FilterPropertyOne can call ToLower without a null check.
                if (lShort == null)
                {
                    lShort = string.Empty;
                }

                return lShort;
            }
        }

        /// <summary>
        /// Long name of the wrapped entity, built the same way as Short. Built-in groups are
        /// localized, and a null result is turned into an empty string.
        /// </summary>
        public string Long
        {
            get
            {
                string lLong = string.Empty;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lLong = ((Attribute)Entity).AttributeLong;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lLong = ((AttributeOption)Entity).AttributeOptionLong;
                            break;
                        case TaskEntityType.Employee:
                            lLong = ((Employee)Entity).EmployeeLongName;
                            break;
                        case TaskEntityType.Company:
                            lLong = ((Company)Entity).CompanyLong;
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            lLong = ((EmployeeProjectData)Entity).EmployeeLongName;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lLong = ((CompanyProjectData)Entity).CompanyLong;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lLong = ((EmployeeProjectDataGroup)Entity).GroupLongName;

                            // Same localization rule as in Short: the built-in "everyone" and
                            // "participants" groups hold a resource key in GroupLongName.
                            if (((EmployeeProjectDataGroup)Entity).IsAllEmployeeProjectData || ((EmployeeProjectDataGroup)Entity).IsAllParticipants)
                            {
                                lLong = ProLocalization.resMan.GetString(lLong);
                            }
                            break;
                        default:
                            break;
                    }
                }

                if (lLong == null)
                {
                    lLong = string.Empty;
                }

                return lLong;
            }
        }

        /// <summary>
        /// Same result as Long for companies, employees and groups. Attributes use
        /// AttributeComplete instead, and options combine the parent attribute's short code with
        /// the option's complete text.
        /// </summary>
        public string CompleteName
        {
            get
            {
                string lShort = string.Empty;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lShort = ((Attribute)Entity).AttributeComplete;
                            break;
                        case TaskEntityType.AttributeOptions:
                            // Example: an option whose attribute short code is "A1" and whose
                            // complete text is "O1" gives "A1#O1". The Attribute navigation must
                            // be loaded.
                            lShort = $"{((AttributeOption)Entity).Attribute.AttributeShort}#{((AttributeOption)Entity).AttributeOptionComplete}";
                            break;
                        case TaskEntityType.Employee:
                            lShort = ((Employee)Entity).EmployeeLongName;
                            break;
                        case TaskEntityType.Company:
                            lShort = ((Company)Entity).CompanyLong;
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            lShort = ((EmployeeProjectData)Entity).EmployeeLongName;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lShort = ((CompanyProjectData)Entity).CompanyLong;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lShort = ((EmployeeProjectDataGroup)Entity).GroupLongName;

                            if(((EmployeeProjectDataGroup)Entity).IsAllEmployeeProjectData || ((EmployeeProjectDataGroup)Entity).IsAllParticipants)
                            {
                                lShort = ProLocalization.resMan.GetString(lShort);
                            }
                            break;
                        default:
                            break;
                    }
                }

                if (lShort == null)
                {
                    lShort = string.Empty;
                }

                return lShort;
            }
        }

        /// <summary>
        /// Short name of the owning project, or a space followed by the localized "Central" text
        /// when the row belongs to no project. It feeds FilterPropertyThree.
        /// </summary>
        public string ProjectShort {
            get
            {
                string lShort = string.Empty;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            // An attribute with no Project is central, so it gets the
                            // leading-space "Central" text instead of a project code.
                            lShort = ((Attribute)Entity).Project != null ? ((Attribute)Entity).Project.ProjectShort : " " + ProLocalization.resMan.GetString("Central");
                            break;
                        case TaskEntityType.AttributeOptions:
                            lShort = ((AttributeOption)Entity).Attribute.Project != null ? ((AttributeOption)Entity).Attribute.Project.ProjectShort : " " + ProLocalization.resMan.GetString("Central");
                            break;
                        case TaskEntityType.Employee:
                        case TaskEntityType.Company:
                            // Companies and employees are not tied to a project, so they always
                            // report the central text.
                            lShort = " " + ProLocalization.resMan.GetString("Central");
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            // Per-project records and groups always read through their Project
                            // navigation, unlike attributes.
                            lShort = ((EmployeeProjectData)Entity).Project.ProjectShort;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lShort = ((CompanyProjectData)Entity).Project.ProjectShort;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lShort = ((EmployeeProjectDataGroup)Entity).Project.ProjectShort;
                            break;
                        default:
                            break;
                    }
                }

                if (lShort == null)
                {
                    lShort = string.Empty;
                }

                return lShort;
            }
        }

        /// <summary>
        /// Owning project key of the wrapped entity. It is null for central attributes, for
        /// companies and employees, and when Entity is null.
        /// </summary>
        public int? ProjectID
        {
            get
            {
                int? lId = null;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lId = ((Attribute)Entity).ProjectID;
                            break;
                        case TaskEntityType.AttributeOptions:
                            // An option has no project of its own, so it takes the project of its
                            // parent attribute.
                            lId = ((AttributeOption)Entity).Attribute.ProjectID;
                            break;
                        case TaskEntityType.Employee:
                        case TaskEntityType.Company:
                            lId = null;
                            break;
                        case TaskEntityType.EmployeeProjectData:
                            lId = ((EmployeeProjectData)Entity).ProjectID;
                            break;
                        case TaskEntityType.CompanyProjectData:
                            lId = ((CompanyProjectData)Entity).ProjectID;
                            break;
                        case TaskEntityType.EmployeeProjectDataGroup:
                            lId = ((EmployeeProjectDataGroup)Entity).ProjectID;
                            break;
                        default:
                            break;
                    }
                }

                return lId;
            }
        }

        /// <summary>
        /// True only for attribute rows and option rows whose attribute is a report item. Every
        /// other type yields false.
        /// </summary>
        public bool AttributeTypeForGridIsReportItem
        {
            get
            {
                bool lResult = false;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lResult = ((Attribute)Entity).IsReportItem;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lResult = ((AttributeOption)Entity).Attribute.IsReportItem;
                            break;
                        case TaskEntityType.Employee:
                        case TaskEntityType.Company:
                        case TaskEntityType.EmployeeProjectData:
                        case TaskEntityType.CompanyProjectData:
                        case TaskEntityType.EmployeeProjectDataGroup:
                        default:
                            lResult = false;
                            break;
                    }
                }

                return lResult;
            }
        }

        /// <summary>
        /// True only when the attribute (or the option's parent attribute) is marked for employees
        /// or for companies. Other entity types yield false.
        /// </summary>
        public bool AttributeTypeForGridIsInvolved
        {
            get
            {
                bool lResult = false;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lResult = ((Attribute)Entity).IsEmployee || ((Attribute)Entity).IsCompany;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lResult = ((AttributeOption)Entity).Attribute.IsEmployee || ((AttributeOption)Entity).Attribute.IsCompany;
                            break;
                        case TaskEntityType.Employee:
                        case TaskEntityType.Company:
                        case TaskEntityType.EmployeeProjectData:
                        case TaskEntityType.CompanyProjectData:
                        case TaskEntityType.EmployeeProjectDataGroup:
                        default:
                            lResult = false;
                            break;
                    }
                }

                return lResult;
            }
        }

        /// <summary>
        /// Same pattern as the two properties above, reading IsTaskItem from the attribute or the
        /// option's attribute.
        /// </summary>
        public bool AttributeTypeForGridIsTaskItem
        {
            get
            {
                bool lResult = false;
                if (Entity != null)
                {
                    switch (WatchEntityType)
                    {
                        case TaskEntityType.Attributes:
                            lResult = ((Attribute)Entity).IsTaskItem;
                            break;
                        case TaskEntityType.AttributeOptions:
                            lResult = ((AttributeOption)Entity).Attribute.IsTaskItem;
                            break;
                        case TaskEntityType.Employee:
                        case TaskEntityType.Company:
                        case TaskEntityType.EmployeeProjectData:
                        case TaskEntityType.CompanyProjectData:
                        case TaskEntityType.EmployeeProjectDataGroup:
                        default:
                            lResult = false;
                            break;
                    }
                }

                return lResult;
            }
        }

        /// <summary>
        /// Returns "C" only for rows that wrap a per-project company record with Entity set; every
        /// other row gets an empty string.
        /// </summary>
        public string CompanyMarker
        {
            get
            {
                string lMarker = string.Empty;
                if (Entity != null && WatchEntityType == TaskEntityType.CompanyProjectData)
                {
                    lMarker = "C";
                }

                return lMarker;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base ID is the per-type entity key, so a company and an employee with the same key
        /// report the same ID.
        /// </summary>
        public override int ID
        {
            get
            {
                return EntityID;
            }
        }

        public override string DisplayName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Lower-cased Name. Calling ToLower throws if Name was never set.
        /// </summary>
        public override string FilterDisplayName
        {
            get
            {
                return DisplayName.ToLower();
            }
        }

        /// <summary>
        /// Short never returns null, so ToLower always has a string to work on.
        /// </summary>
        public override string FilterPropertyOne
        {
            get
            {
                return Short.ToLower();
            }
        }

        public override string FilterPropertyTwo
        {
            get
            {
                return Long.ToLower();
            }
        }

        /// <summary>
        /// Central rows filter on the lower-cased, space-prefixed localized "Central" text.
        /// </summary>
        public override string FilterPropertyThree
        {
            get
            {
                return ProjectShort.ToLower();
            }
        }

        /// <summary>
        /// Keys of entities linked to this row: a company yields its employees' EmployeeIDs, a
        /// per-project company its EmployeeProjectDataIDs, an employee its CompanyID, and a
        /// per-project employee its CompanyProjectDataID. Groups, attributes and options yield an
        /// empty list.
        /// </summary>
        public override List<int> FilterPropertyLinkedIdsToShow
        {
            get
            {
                List<int> lIds = new List<int>();
                // The outer switch reads the model type derived from WatchEntityType, so each
                // inner switch only ever meets the matching type. Entity is cast without a null
                // check, so it must be set for these four types.
                switch (FilterPropertyAdditionalEntityInformation)
                {
                    case EntityModelType.Company:
                    case EntityModelType.CompanyProjectData:
                        switch (WatchEntityType)
                        {
                            case TaskEntityType.Company:
                                // The Employees collection must be loadable here.
                                // GetInvolvedCompaniesAndEmployees includes it in its query.
                                if (((Company)Entity).Employees.Any())
                                {
                                    lIds.AddRange(((Company)Entity).Employees.Select(s => s.EmployeeID));
                                }
                                break;
                            case TaskEntityType.CompanyProjectData:
                                if (((CompanyProjectData)Entity).EmployeeProjectData.Any())
                                {
                                    lIds.AddRange(((CompanyProjectData)Entity).EmployeeProjectData.Select(s => s.EmployeeProjectDataID));
                                }
                                break;
                        }
                        break;
                    case EntityModelType.Employee:
                    case EntityModelType.EmployeeProjectData:
                        switch (WatchEntityType)
                        {
                            case TaskEntityType.Employee:
                                // An employee links upward to exactly one company key, so the list
                                // then holds a single entry.
                                lIds.Add(((Employee)Entity).CompanyID);
                                break;
                            case TaskEntityType.EmployeeProjectData:
                                lIds.Add(((EmployeeProjectData)Entity).CompanyProjectDataID);
                                break;
                        }
                        break;
                }

                return lIds;
            }
        }

        /// <summary>
        /// Maps WatchEntityType to the matching model type. Attributes, options and unknown values
        /// all map to NoneDefined.
        /// </summary>
        public override EntityModelType FilterPropertyAdditionalEntityInformation
        {
            get
            {
                EntityModelType lType = EntityModelType.NoneDefined;
                switch (WatchEntityType)
                {
                    case TaskEntityType.Employee:
                        lType = EntityModelType.Employee;
                        break;
                    case TaskEntityType.EmployeeProjectData:
                        lType = EntityModelType.EmployeeProjectData;
                        break;
                    case TaskEntityType.Company:
                        lType = EntityModelType.Company;
                        break;
                    case TaskEntityType.CompanyProjectData:
                        lType = EntityModelType.CompanyProjectData;
                        break;
                    case TaskEntityType.EmployeeProjectDataGroup:
                        lType = EntityModelType.EmployeeProjectDataGroup;
                        break;
                    default:
                        lType = EntityModelType.NoneDefined;
                        break;
                }

                return lType;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Company rows come first, then employee rows. The two parts are concatenated without a
        /// new sort, so their SortingNumber ranges can overlap, for example company 1 next to an
        /// employee whose own number is also 1.
        /// </summary>
        public static List<GridItemAddress> GetAllAvailableInvolved(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId)
        {
            List<GridItemAddress> lItemAdressList = new List<GridItemAddress>();
            lItemAdressList.AddRange(GetInvolvedFromCompanyProjectDatas(aEnvironment, aContext, aProjectId));
            lItemAdressList.AddRange(GetInvolvedFromEmployeeProjectDatas(aEnvironment, aContext, aProjectId));

            return lItemAdressList;
        }

        /// <summary>
        /// Active (not disabled) per-project employee records of one project. Rows are named
        /// "(company short) employee long name" and ordered by the record's own SortingNumber.
        /// </summary>
        public static List<GridItemAddress> GetInvolvedFromEmployeeProjectDatas(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;
            List<EmployeeProjectData> lEmployeeProjectDatas = aContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectId && s.EmployeeIsDisabled == false).ToList();
            foreach (EmployeeProjectData lEmployeeProjectData in lEmployeeProjectDatas)
            {
                // The related layers are refreshed before the name is built, because the name
                // reads CompanyProjectData.CompanyShort and EmployeeLongName.
                XControllerRefreshEntity.EmployeeProjectDataRefreshLayers(
                    aEnvironment
                    , lEmployeeProjectData
                    , aContext
                    , false
                    , false
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , null
                    );

                lItem = new GridItemAddress() { Name = $"({lEmployeeProjectData.CompanyProjectData.CompanyShort}) {lEmployeeProjectData.EmployeeLongName}", WatchEntityType = TaskEntityType.EmployeeProjectData, SortingNumber = lEmployeeProjectData.SortingNumber, Entity = lEmployeeProjectData, Check = false };
                lItemEntityList.Add(lItem);
            }

            // LINQ OrderBy is stable, so records with equal SortingNumber keep the order the query
            // returned them in.
            return lItemEntityList.OrderBy(s => s.SortingNumber).ToList();
        }

        /// <summary>
        /// Candidate rows for a report item: optional groups followed by active project employees.
        /// Anything already linked to the given report item is left out, and everything is sorted
        /// by SortingNumber at the end.
        /// </summary>
        public static List<GridItemAddress> GetEntitiesForAddingToReportItem(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId, int? aReportItemId = null, int? aReportId = null, bool aIncludeGroups = true)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            // Keys already present as involved entities of the report item. Both lists stay empty
            // when no report item is given, so nothing is excluded.
            List<int> lEmployeeIdsToExclude = new List<int>();
            List<int> lGroupIdsToExclude = new List<int>();
            if (aReportItemId.HasValue)
            {
                // This is an IQueryable, so Any and each of the two projections below run their
                // own database query.
                IQueryable<InvolvedEntity> lInvolvedExcluded = aContext.InvolvedEntities.Where(s => s.ReportItemID == aReportItemId.Value);
                if (lInvolvedExcluded.Any())
                {
                    lEmployeeIdsToExclude.AddRange(lInvolvedExcluded.Where(s => s.EmployeeProjectDataID.HasValue).Select(s => ((int)s.EmployeeProjectDataID)));
                    lGroupIdsToExclude.AddRange(lInvolvedExcluded.Where(s => s.EmployeeProjectDataGroupID.HasValue).Select(s => ((int)s.EmployeeProjectDataGroupID)));
                }
            }

            if (aIncludeGroups)
            {
                // The report key comes from aReportId when it is given, otherwise from the report
                // item's ReportID. It stays 0 when neither gives a value.
                int lReportId = 0;
                if (aReportId.HasValue)
                {
                    lReportId = aReportId.Value;
                }
                else if( aReportItemId.HasValue)
                {
                    ReportItem lReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aReportItemId);
                    if (lReportItem != null)
                    {
                        lReportId = lReportItem.ReportID;
                    }
                }

                // Groups of the project and groups of the report are both accepted, minus those
                // already involved. The Contains on the local list is translated into the SQL
                // query.
                List<EmployeeProjectDataGroup> lGroupsAll = aContext.EmployeeProjectDataGroups.Where(s => (s.ProjectID == aProjectId || s.ReportID == lReportId) && !lGroupIdsToExclude.Contains(s.EmployeeProjectDataGroupID)).ToList();
                // When several groups are flagged, only the first one found is used for each of
                // the two built-in kinds.
                EmployeeProjectDataGroup lGroupEveryone = lGroupsAll.FirstOrDefault(s => s.IsAllEmployeeProjectData);
                if (lGroupEveryone != null)
                {
                    // SortingNumber -2 for "everyone" and -1 below for "participants" place these
                    // two first after the final sort, ahead of any row with a number of 0 or more.
                    lItem = new GridItemAddress() { Name = $"{ProLocalization.resMan.GetString("Group")}: {ProLocalization.resMan.GetString(lGroupEveryone.GroupShortName)}", WatchEntityType = TaskEntityType.EmployeeProjectDataGroup, SortingNumber = -2, Entity = lGroupEveryone, Check = false };
                    lItemEntityList.Add(lItem);
                }

                EmployeeProjectDataGroup lGroupParticipants = lGroupsAll.FirstOrDefault(s => s.IsAllParticipants);
                if (lGroupParticipants != null)
                {
                    lItem = new GridItemAddress() { Name = $"{ProLocalization.resMan.GetString("Group")}: {ProLocalization.resMan.GetString(lGroupParticipants.GroupShortName)}", WatchEntityType = TaskEntityType.EmployeeProjectDataGroup, SortingNumber = -1, Entity = lGroupParticipants, Check = false };
                    lItemEntityList.Add(lItem);
                }

                // User-created groups are the ones with neither flag. Their own SortingNumber
                // decides where they fall among the employee rows after the final sort.
                List<EmployeeProjectDataGroup> lGroupsUserCreated = lGroupsAll.Where(s => !s.IsAllEmployeeProjectData && !s.IsAllParticipants).OrderBy(s => s.SortingNumber).ToList(); 
                foreach(EmployeeProjectDataGroup lGroup in lGroupsUserCreated)
                {
                    // User-created groups show GroupLongName as stored; only the built-in groups
                    // are passed through the resource manager.
                    lItem = new GridItemAddress() { Name = $"{ProLocalization.resMan.GetString("Group")}: {lGroup.GroupLongName}", WatchEntityType = TaskEntityType.EmployeeProjectDataGroup, SortingNumber = lGroup.SortingNumber, Entity = lGroup, Check = false };
                    lItemEntityList.Add(lItem);
                }
            }


            // The database filter runs first and the sort runs in memory after ToList. The final
            // OrderBy at the end re-sorts the combined list anyway.
            List<EmployeeProjectData> lProjectDataSorted = aContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectId && s.EmployeeIsDisabled == false && !lEmployeeIdsToExclude.Contains(s.EmployeeProjectDataID)).ToList().OrderBy(s => s.SortingNumber).ToList();
            foreach (EmployeeProjectData lEmployeeProjectData in lProjectDataSorted)
            {
                XControllerRefreshEntity.EmployeeProjectDataRefreshLayers(
                    aEnvironment
                    , lEmployeeProjectData
                    , aContext
                    , false
                    , false
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , null
                    );

                lItem = new GridItemAddress() { Name = $"({lEmployeeProjectData.CompanyProjectData.CompanyShort}) {lEmployeeProjectData.EmployeeLongName}", WatchEntityType = TaskEntityType.EmployeeProjectData, SortingNumber = lEmployeeProjectData.SortingNumber, Entity = lEmployeeProjectData, Check = false };
                lItemEntityList.Add(lItem);
            }

            // The sort interleaves groups and employees by number. Since OrderBy is stable and
            // groups were added first, a group and an employee with the same number keep the group
            // first.
            return lItemEntityList.OrderBy(s=>s.SortingNumber).ToList();
        }

        /// <summary>
        /// Active employees of a project for adding to a report. When a report key is given,
        /// records already present as participant mailing items of that report are left out. The
        /// list is ordered by SortingNumber.
        /// </summary>
        public static List<GridItemAddress> GetEntitiesForAddingToReport(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId, int? aReportId = null)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            //ParticipantMailing
            List<int> lEmployeeIdsToExclude = new List<int>();
            // Without a report key the exclusion list stays empty and every active employee of the
            // project is returned. Only positive EmployeeProjectDataID values are collected.
            if (aReportId.HasValue)
            {
                IQueryable<ParticipantMailingItem> lParticipantMailingItems = aContext.ParticipantMailingItems.Where(s => s.ReportID == aReportId.Value);
                if (lParticipantMailingItems.Any())
                {
                    foreach(ParticipantMailingItem lParticipantMailingItem in lParticipantMailingItems)
                    {
                        if (lParticipantMailingItem.EmployeeProjectDataID != 0)
                        {
                            lEmployeeIdsToExclude.AddRange(lParticipantMailingItems.Where(s => s.EmployeeProjectDataID > 0).Select(s => ((int)s.EmployeeProjectDataID)));
                        }
                    }
                }
            }

            // Same query shape as in GetEntitiesForAddingToReportItem, excluding the collected
            // keys through a translated Contains.
            List<EmployeeProjectData> lProjectDataSorted = aContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectId && s.EmployeeIsDisabled == false && !lEmployeeIdsToExclude.Contains(s.EmployeeProjectDataID)).ToList().OrderBy(s => s.SortingNumber).ToList();
            foreach (EmployeeProjectData lEmployeeProjectData in lProjectDataSorted)
            {
                XControllerRefreshEntity.EmployeeProjectDataRefreshLayers(
                    aEnvironment
                    , lEmployeeProjectData
                    , aContext
                    , false
                    , false
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , null
                    );

                lItem = new GridItemAddress() { Name = $"({lEmployeeProjectData.CompanyProjectData.CompanyShort}) {lEmployeeProjectData.EmployeeLongName}", WatchEntityType = TaskEntityType.EmployeeProjectData, SortingNumber = lEmployeeProjectData.SortingNumber, Entity = lEmployeeProjectData, Check = false };
                lItemEntityList.Add(lItem);
            }

            return lItemEntityList.OrderBy(s => s.SortingNumber).ToList();
        }


        /// <summary>
        /// Active per-project company records of one project, ordered by CompanyShort and numbered
        /// 1, 2, 3 in that order.
        /// </summary>
        public static List<GridItemAddress> GetInvolvedFromCompanyProjectDatas(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            List<CompanyProjectData> lCompanyProjectDatas = aContext.CompanyProjectData.Where(s => s.ProjectID == aProjectId && s.CompanyIsDisabled == false).ToList();
            int lSortingNumber = 1;
            foreach (CompanyProjectData lCompanyProjectData in lCompanyProjectDatas.OrderBy(s => s.CompanyShort))
            {
                // The named arguments show that only the employee layer is requested for reloading
                // here.
                XControllerRefreshEntity.CompanyProjectDataRefreshLayers(
                    lCompanyProjectData
                    , aContext
                    , reFunctions: false, reAttributes: false, reCompany: false, reEmployees: true, reDepartments: false
                    , reImage: false, reAddressData: false, reMotherCompany: false, loadProject: false
                    , null
                    );
                
                // The row shows CompanyLong, or CompanyShort when the long name is null, empty or
                // whitespace.
                lItem = new GridItemAddress() { Name = $"{(string.IsNullOrWhiteSpace(lCompanyProjectData.CompanyLong) ? lCompanyProjectData.CompanyShort : lCompanyProjectData.CompanyLong)}", WatchEntityType = TaskEntityType.CompanyProjectData, SortingNumber = lSortingNumber, Entity = lCompanyProjectData, Check = false };
                lItemEntityList.Add(lItem);
                lSortingNumber++;
            }

            // ToList returns a new list instance holding the same rows.
            return lItemEntityList.ToList();
        }


        /// <summary>
        /// Builds a tree-like flat list: each active per-project company, then its active employees
        /// indented by two spaces, optionally followed by attributes and their options. Mail
        /// address and telephone collections are loaded on the way. The list is returned in
        /// insertion order, not sorted.
        /// </summary>
        public static List<GridItemAddress> GetEntitiesProjectDatasSorted(Entities aContext, int aProjectId, bool aIncludeAttributes)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            // Company, the per-project employees and the mother company's Company are eager-loaded
            // in the same query. Contact collections are loaded per entity below.
            List<CompanyProjectData> lCompanyProjectDatas = aContext.CompanyProjectData
                .Include(c => c.Company)
                .Include(c => c.EmployeeProjectData)
                .Include(c => c.MotherCompany.Company)
                .Where(s => s.ProjectID == aProjectId && s.CompanyIsDisabled == false).ToList();
            int lSortingNumber = 1;
            foreach (CompanyProjectData lCompanyProjectData in lCompanyProjectDatas.OrderBy(s => s.CompanyShort))
            {
                // Explicit Load runs one query per collection and entity, so a project with many
                // companies and employees issues many round trips.
                aContext.Entry(lCompanyProjectData).Collection(s => s.CompanyProjectDataMailAddresses).Load();
                aContext.Entry(lCompanyProjectData).Collection(s => s.CompanyProjectDataTelephones).Load();
                // The company-level contact collections can only be loaded when a Company is
                // attached.
                if (lCompanyProjectData.Company != null)
                {
                    aContext.Entry(lCompanyProjectData.Company).Collection(s => s.CompanyMailAddresses).Load();
                    aContext.Entry(lCompanyProjectData.Company).Collection(s => s.CompanyTelephones).Load();
                }
                
                lItem = new GridItemAddress() { Name = $"{(string.IsNullOrWhiteSpace(lCompanyProjectData.CompanyLong) ? lCompanyProjectData.CompanyShort : lCompanyProjectData.CompanyLong)}", WatchEntityType = TaskEntityType.CompanyProjectData, SortingNumber = lSortingNumber, Entity = lCompanyProjectData, Check = false };
                lItemEntityList.Add(lItem);

                // The explicit loads run for every employee record, including disabled ones that
                // get no row.
                if (lCompanyProjectData.EmployeeProjectData != null && lCompanyProjectData.EmployeeProjectData.Any())
                {
                    // Employees are ordered by EmployeeShort within their company. Their rows keep
                    // the record's own SortingNumber, not the running counter.
                    foreach (EmployeeProjectData lEmployeeProjectData in lCompanyProjectData.EmployeeProjectData.OrderBy(s => s.EmployeeShort))
                    {
                        aContext.Entry(lEmployeeProjectData).Collection(s => s.EmployeeProjectDataMailAddresses).Load();
                        aContext.Entry(lEmployeeProjectData).Collection(s => s.EmployeeProjectDataTelephones).Load();
                        if (lEmployeeProjectData.Employee != null)
                        {
                            aContext.Entry(lEmployeeProjectData.Employee).Collection(s => s.EmployeeMailAddresses).Load();
                            aContext.Entry(lEmployeeProjectData.Employee).Collection(s => s.EmployeeTelephones).Load();
                        }

                        if (!lEmployeeProjectData.EmployeeIsDisabled)
                        {
                            // The two leading spaces indent employees under their company row. The
                            // company short name comes back through the CompanyProjectData
                            // navigation.
                            lItem = new GridItemAddress() { Name = $"  ({lEmployeeProjectData.CompanyProjectData.CompanyShort}) {lEmployeeProjectData.EmployeeLongName}", WatchEntityType = TaskEntityType.EmployeeProjectData, SortingNumber = lEmployeeProjectData.SortingNumber, Entity = lEmployeeProjectData, Check = false };
                            lItemEntityList.Add(lItem);
                        }
                        // The counter advances for every employee record, disabled ones included.
                        // Example: company A with two employees gets 1, the counter reaches 3,
                        // then 4 after the company, so company B gets 4.
                        lSortingNumber++;
                    }
                }
                lSortingNumber++;
            }

            if (aIncludeAttributes)
            {
                // Project attributes that are report or task items, not archived, with their
                // options eager-loaded.
                List<Attribute> lAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.ProjectID == aProjectId && (s.IsReportItem || s.IsTaskItem) && s.IsArchived == false).ToList();
                // Central (no ProjectID) project attributes are appended after the project's own.
                // IsCentral below tells the two apart.
                lAttributes.AddRange(aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.ProjectID == null && s.IsArchived == false && s.IsProject == true).ToList());
                foreach (Attribute lAttribute in lAttributes)
                {       
                    // The attribute row shows AttributeLong, falling back to AttributeShort when
                    // the long text is blank.
                    lItem = new GridItemAddress() { Name = $"{(!string.IsNullOrWhiteSpace(lAttribute.AttributeLong) ? lAttribute.AttributeLong : lAttribute.AttributeShort)}", WatchEntityType = TaskEntityType.Attributes, SortingNumber = lSortingNumber, Entity = lAttribute, Check = false, IsCentral = lAttribute.ProjectID == null };
                    lItemEntityList.Add(lItem);
                    foreach (AttributeOption lAttributeOption in lAttribute.AttributeOptions)
                    {
                        // Options are indented and prefixed with the attribute short code. The
                        // first option shares its attribute's number; for example, with the
                        // counter at 10 the attribute and first option get 10, the second option
                        // 11, and the next attribute 13.
                        lItem = new GridItemAddress() { Name = $"{$"  ({lAttributeOption.Attribute.AttributeShort}) {(!string.IsNullOrWhiteSpace(lAttributeOption.AttributeOptionLong)? lAttributeOption.AttributeOptionLong : lAttributeOption.AttributeOptionShort)}"}", WatchEntityType = TaskEntityType.AttributeOptions, SortingNumber = lSortingNumber, Entity = lAttributeOption, Check = false, IsCentral = lAttributeOption.Attribute.ProjectID == null };
                        lItemEntityList.Add(lItem);
                        lSortingNumber++;
                    }
                    lSortingNumber++;
                }
            }


            return lItemEntityList.ToList();
        }

        /// <summary>
        /// Attribute and option rows for the central scope and/or a list of projects. The data-type
        /// mode and the task flag select the filter, and one running SortingNumber continues across
        /// all projects.
        /// </summary>
        public static List<GridItemAddress> GetAttributesSorted(
            Entities aContext
            , bool aGetCentral
            , AttributeComplexOrFlat aComplexOrFlat
            , bool aIncludeTaskAttributes
            , List<int> aProjectIdList
            , bool aUseMessageProgress
        )
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            int lSortingNumber = 0;

            // A null list is replaced by an empty one, so with aGetCentral false and no ids the
            // result is empty.
            if (aProjectIdList == null)
            {
                aProjectIdList = new List<int>();
            }

            // The central scope is added by inserting id 0 at the front of the caller's own list,
            // so the caller sees that extra entry afterwards.
            if (aGetCentral)
            {
                aProjectIdList.Insert(0, 0);
            }

            foreach (int lProjectId in aProjectIdList)
            {
                // Any id of 0 or less becomes null, which matches attributes with no ProjectID,
                // that is, central ones.
                int? lPreparedId = null;
                if (lProjectId > 0)
                {
                    lPreparedId = lProjectId;
                }

                List<Attribute> lAttributesSorted = null;
                switch (aComplexOrFlat)
                {
                    // Complex means the list-like data types EditableList, FixedList and Pair.
                    // Flat below is every other type, and Both drops the type condition.
                    case AttributeComplexOrFlat.Complex:
                        if (aIncludeTaskAttributes)
                        {
                            // aIncludeTaskAttributes widens the report-item condition to report or
                            // task items. Project is included because CategoryName reads it.
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType == AttributeDataType.EditableList || s.AttributeDataType == AttributeDataType.FixedList || s.AttributeDataType == AttributeDataType.Pair) && (s.IsReportItem || s.IsTaskItem)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType == AttributeDataType.EditableList || s.AttributeDataType == AttributeDataType.FixedList || s.AttributeDataType == AttributeDataType.Pair) && s.IsReportItem).ToList();
                        }
                        break;

                    case AttributeComplexOrFlat.Flat:
                        if (aIncludeTaskAttributes)
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType != AttributeDataType.EditableList && s.AttributeDataType != AttributeDataType.FixedList && s.AttributeDataType != AttributeDataType.Pair) && (s.IsReportItem || s.IsTaskItem)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType != AttributeDataType.EditableList && s.AttributeDataType != AttributeDataType.FixedList && s.AttributeDataType != AttributeDataType.Pair) && s.IsReportItem).ToList();
                        }
                        break;

                    case AttributeComplexOrFlat.Both:
                    default:
                        if (aIncludeTaskAttributes)
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.IsReportItem || s.IsTaskItem)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && s.IsReportItem).ToList();
                        }
                        break;
                }


                foreach (Attribute lAttributeSorted in lAttributesSorted)
                {
                    // For a project id the category is the attribute's Project.ProjectShort; for
                    // the central scope it is the localized "Central" text.
                    lItem = new GridItemAddress() { Name = $"{lAttributeSorted.AttributeComplete}", CategoryName = lPreparedId.HasValue ? lAttributeSorted.Project.ProjectShort : ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.Attributes, SortingNumber = lSortingNumber, Entity = lAttributeSorted, Check = false, IsCentral = lAttributeSorted.ProjectID == null };
                    lItemEntityList.Add(lItem);
                    foreach (AttributeOption lAttributeOption in lAttributeSorted.AttributeOptions)
                    {
                        
                        // Option rows are indented by two spaces and show "attribute short#option
                        // complete", for example "  A1#O1". The numbering follows the same
                        // shared-first-number pattern as in GetEntitiesProjectDatasSorted.
                        lItem = new GridItemAddress() { Name = $"{$"  {lAttributeOption.Attribute.AttributeShort}#{lAttributeOption.AttributeOptionComplete}"}", CategoryName = lPreparedId.HasValue ? lAttributeOption.Attribute.Project.ProjectShort : ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.AttributeOptions, SortingNumber = lSortingNumber, Entity = lAttributeOption, Check = false, IsCentral = lAttributeOption.Attribute.ProjectID == null };
                        lItemEntityList.Add(lItem);
                        lSortingNumber++;
                    }
                    lSortingNumber++;
                }

                // The progress display advances once per processed id, including the inserted
                // central 0.
                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }

            return lItemEntityList.ToList();
        }


        /// <summary>
        /// Same structure as GetAttributesSorted, but it selects attributes marked for employees,
        /// widened to employee-or-company attributes when aIncludeCompanyAttributes is set.
        /// </summary>
        public static List<GridItemAddress> GetListAttributesInvolvedSorted(
            Entities aContext
            , bool aGetCentral
            , AttributeComplexOrFlat aComplexOrFlat
            , bool aIncludeCompanyAttributes
            , List<int> aProjectIdList
            , bool aUseMessageProgress
        )
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            int lSortingNumber = 0;

            if (aProjectIdList == null)
            {
                aProjectIdList = new List<int>();
            }

            // As in GetAttributesSorted, id 0 is inserted into the caller's list to stand for the
            // central scope.
            if (aGetCentral)
            {
                aProjectIdList.Insert(0, 0);
            }

            foreach (int lProjectId in aProjectIdList)
            {
                int? lPreparedId = null;
                if (lProjectId > 0)
                {
                    lPreparedId = lProjectId;
                }

                List<Attribute> lAttributesSorted = null;
                switch (aComplexOrFlat)
                {
                    case AttributeComplexOrFlat.Complex:
                        // Complex covers Pair, EditableList and FixedList. The flag switches the
                        // condition from IsEmployee alone to IsEmployee or IsCompany.
                        if (aIncludeCompanyAttributes)
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType == AttributeDataType.Pair || s.AttributeDataType == AttributeDataType.EditableList || s.AttributeDataType == AttributeDataType.FixedList) && (s.IsEmployee || s.IsCompany)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType == AttributeDataType.Pair || s.AttributeDataType == AttributeDataType.EditableList || s.AttributeDataType == AttributeDataType.FixedList) && s.IsEmployee).ToList();
                        }
                        break;

                    case AttributeComplexOrFlat.Flat:
                        if (aIncludeCompanyAttributes)
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType != AttributeDataType.Pair && s.AttributeDataType != AttributeDataType.EditableList && s.AttributeDataType != AttributeDataType.FixedList) && (s.IsEmployee || s.IsCompany)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.AttributeDataType != AttributeDataType.Pair && s.AttributeDataType != AttributeDataType.EditableList && s.AttributeDataType != AttributeDataType.FixedList) && s.IsEmployee).ToList();
                        }
                        break;

                    case AttributeComplexOrFlat.Both:
                    default:
                        if (aIncludeCompanyAttributes)
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && (s.IsEmployee || s.IsCompany)).ToList();
                        }
                        else
                        {
                            lAttributesSorted = aContext.Attributes.Include(s => s.AttributeOptions).Include(s => s.Project).Where(s => s.ProjectID == lPreparedId && s.IsArchived == false && s.IsEmployee).ToList();
                        }
                        break;
                }

                // Rows are built exactly as in GetAttributesSorted, with the same category,
                // indentation and numbering.
                foreach (Attribute lAttributeSorted in lAttributesSorted)
                {
                    lItem = new GridItemAddress() { Name = $"{lAttributeSorted.AttributeComplete}", CategoryName = lPreparedId.HasValue ? lAttributeSorted.Project.ProjectShort : ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.Attributes, SortingNumber = lSortingNumber, Entity = lAttributeSorted, Check = false, IsCentral = lAttributeSorted.ProjectID == null };
                    lItemEntityList.Add(lItem);
                    foreach (AttributeOption lAttributeOption in lAttributeSorted.AttributeOptions)
                    {

                        lItem = new GridItemAddress() { Name = $"{$"  {lAttributeOption.Attribute.AttributeShort}#{lAttributeOption.AttributeOptionComplete}"}", CategoryName = lPreparedId.HasValue ? lAttributeOption.Attribute.Project.ProjectShort : ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.AttributeOptions, SortingNumber = lSortingNumber, Entity = lAttributeOption, Check = false, IsCentral = lAttributeOption.Attribute.ProjectID == null };
                        lItemEntityList.Add(lItem);
                        lSortingNumber++;
                    }
                    lSortingNumber++;
                }

                // One progress step per id in the list, the central 0 included.
                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }

            return lItemEntityList.ToList();
        }

        /// <summary>
        /// Central project attributes (no ProjectID, not archived, IsProject set) with their
        /// options, numbered from 0 and all marked central.
        /// </summary>
        public static List<GridItemAddress> GetCentralProjectAttributes(Entities aContext)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            int lSortingNumber = 0;

            foreach(Attribute lAttributeSorted in aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.ProjectID == null && s.IsArchived == false && s.IsProject == true).ToList())
            {
                lItem = new GridItemAddress() { Name = $"{lAttributeSorted.AttributeComplete}", CategoryName = ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.Attributes, SortingNumber = lSortingNumber, Entity = lAttributeSorted, Check = false, IsCentral = true };
                lItemEntityList.Add(lItem);
                foreach (AttributeOption lAttributeOption in lAttributeSorted.AttributeOptions)
                {

                    // The option row repeats the attribute-row format of the other attribute
                    // factories, always under the "Central" category.
                    lItem = new GridItemAddress() { Name = $"{$"  {lAttributeOption.Attribute.AttributeShort}#{lAttributeOption.AttributeOptionComplete}"}", CategoryName = ProLocalization.resMan.GetString("Central"), WatchEntityType = TaskEntityType.AttributeOptions, SortingNumber = lSortingNumber, Entity = lAttributeOption, Check = false, IsCentral = lAttributeOption.Attribute.ProjectID == null };
                    lItemEntityList.Add(lItem);
                    lSortingNumber++;
                }
                lSortingNumber++;
            }

            return lItemEntityList;
        }

        /// <summary>
        /// Every company not marked deleted, ordered by CompanyShort, each followed by its
        /// employees ordered by EmployeeShort. Rows are numbered consecutively in list order.
        /// </summary>
        public static List<GridItemAddress> GetInvolvedCompaniesAndEmployees(Entities aContext)
        {
            List<GridItemAddress> lItemEntityList = new List<GridItemAddress>();
            GridItemAddress lItem = null;

            //Create list of companies
            List<Company> lCompanyList = aContext.Companies.AsNoTracking().Include(s => s.Employees).Where(s => s.IsDeleted == false).OrderBy(s => s.CompanyShort).ToList();

            // The counter advances for every row. Example: company A with two employees gives 1,
            // 2, 3, so the next company starts at 4.
            int lSortingNumber = 1;
            foreach (Company lCompany in lCompanyList)
            {
                // The companies were loaded with AsNoTracking, so the wrapped entities are not
                // tracked by this context and changes to them are not saved through it.
                lItem = new GridItemAddress() { Name = $"({lCompany.CompanyShort}) {lCompany.CompanyLong}", WatchEntityType = TaskEntityType.Company, SortingNumber = lSortingNumber, Entity = lCompany, Check = false };
                lItemEntityList.Add(lItem);
                lSortingNumber++;
                // Employees are not filtered by any flag here; every employee in the included
                // collection gets a row.
                foreach (Employee lEmployee in lCompany.Employees.OrderBy(s => s.EmployeeShort))
                {
                    // Three leading spaces indent employees under their company row, in the form
                    // "(short) long name".
                    lItem = new GridItemAddress() { Name = $"   ({lEmployee.EmployeeShort}) {lEmployee.EmployeeLongName}", WatchEntityType = TaskEntityType.Employee, SortingNumber = lSortingNumber, Entity = lEmployee, Check = false };
                    lItemEntityList.Add(lItem);
                    lSortingNumber++;
                }
            }
            return lItemEntityList;
        }

        #endregion
    }
}
