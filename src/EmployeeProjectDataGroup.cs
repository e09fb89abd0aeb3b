/*
 * Entity for a named group of EmployeeProjectData rows. The group is either an explicit set stored
 * through a many-to-many link or one of two computed defaults: all participants of a report, or
 * all entries of a project. EmployeeProjectDataForDataBinding works out which rows the group
 * stands for by checking the two flags in order and querying a fresh context. AllParticipantsGroup
 * and AllEmployeeProjectDataGroup find the default group for a report or project by its fixed
 * resource-key names, and create and save it when it is absent. DisplayName translates
 * GroupShortName through the resource manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeProjectDataGroup : ModelBase
    {
        private ICollection<EmployeeProjectData> _employeeProjectData;
        [NotMapped]
        private ICollection<EmployeeProjectData> _employeeProjectDataForDataBinding;

        #region ModelBase functionalities
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeProjectDataGroupID { get; set; }

        [NotMapped]
        public override int ID => EmployeeProjectDataGroupID;

        /// <summary>
        /// Paired with the EmployeeProjectDataGroups navigation on EmployeeProjectData, so EF maps
        /// both sides as one relationship; created empty on first read.
        /// </summary>
        [InverseProperty("EmployeeProjectDataGroups")]
        public virtual ICollection<EmployeeProjectData> EmployeeProjectData
        {
            get => _employeeProjectData ?? (_employeeProjectData = new HashSet<EmployeeProjectData>());
            set => _employeeProjectData = value;
        }

        [NotMapped]
        public virtual ICollection<EmployeeProjectData> EmployeeProjectDataForDataBinding
        {
            get
            {
                // IsAllParticipants is checked first, so a group with both flags and both IDs set
                // resolves to report participants. Each read opens and disposes its own context,
                // so the returned entities are no longer tracked and a new list comes back every
                // time.
                if (IsAllParticipants && ReportID != null)
                {
                    using Entities context = CurrentState.GetDefaultEntities();
                    // Two steps: collect the EmployeeProjectDataIDs linked to the report through
                    // ParticipantMailingItems, then load those rows, with pps.Contains turned into
                    // an IN filter by the query provider.
                    List<int> pps = context.ParticipantMailingItems.Where(pp => pp.ReportID == ReportID).Select(p => p.EmployeeProjectDataID).ToList();
                    return context.EmployeeProjectData.Where(epd => pps.Contains(epd.EmployeeProjectDataID)).ToList();
                }

                if (IsAllEmployeeProjectData && ProjectID != null)
                {
                    using Entities context = CurrentState.GetDefaultEntities();
                    return context.EmployeeProjectData.Where(epd => epd.ProjectID == (int)ProjectID).ToList();
                }

                // The setter's value is used only when neither computed case applies; an unset
                // list is created empty on first read.
                return _employeeProjectDataForDataBinding ?? (_employeeProjectDataForDataBinding = new HashSet<EmployeeProjectData>());
            }
            set => _employeeProjectDataForDataBinding = value;
        }
        #endregion

        #region EmployeeProjectDataGroup
        public int? ProjectID { get; set; }
        public Project Project { get; set; }

        public int? ReportID { get; set; }
        public Report Report { get; set; }

        [Column(TypeName = "nvarchar")]
        public string GroupShortName { get; set; }

        [Column(TypeName = "nvarchar")]
        public string GroupLongName { get; set; }

        /// <summary>
        /// Marks a computed group whose members are the participants of ReportID rather than stored
        /// rows.
        /// </summary>
        public bool IsAllParticipants { get; set; }

        public bool IsAllEmployeeProjectData { get; set; }

        /// <summary>
        /// Get-or-create: looks up the group by ReportID, the two fixed names and the flag, and
        /// adds one if none exists. A failing SaveChanges is only logged, and the unsaved new group
        /// is still returned.
        /// </summary>
        public static EmployeeProjectDataGroup AllParticipantsGroup(int aReportID, Entities aContext = null)
        {
            EmployeeProjectDataGroup result = null;

            // With a caller's context the entity stays tracked there; otherwise a short-lived
            // context is disposed before returning, which leaves the result detached.
            if (aContext != null)
            {
                result = aContext.EmployeeProjectDataGroups.FirstOrDefault(d => d.ReportID == aReportID && d.GroupShortName == "DefaultGroupAllParticipantsGroupShort" && d.GroupLongName == "DefaultGroupAllParticipantsGroupLong" && d.IsAllParticipants);
                if (result == null)
                {
                    result = new EmployeeProjectDataGroup { GroupShortName = "DefaultGroupAllParticipantsGroupShort", GroupLongName = "DefaultGroupAllParticipantsGroupLong", IsAllParticipants = true, ReportID = aReportID, CreationDate = DateTime.Now };
                    aContext.EmployeeProjectDataGroups.Add(result);
                    try
                    {
                        aContext.SaveChanges();
                    }
                    catch (Exception exception)
                    {
                        StaticLogger.Log(ErrorLogLevel.Error, nameof(AllParticipantsGroup), exception.Message);
                    }
                }
            }
            else
            {
                using (Entities context = CurrentState.GetDefaultEntities())
                {
                    result = context.EmployeeProjectDataGroups.FirstOrDefault(d => d.ReportID == aReportID && d.GroupShortName == "DefaultGroupAllParticipantsGroupShort" && d.GroupLongName == "DefaultGroupAllParticipantsGroupLong" && d.IsAllParticipants);
                    if (result == null)
                    {
                        result = new EmployeeProjectDataGroup { GroupShortName = "DefaultGroupAllParticipantsGroupShort", GroupLongName = "DefaultGroupAllParticipantsGroupLong", IsAllParticipants = true, ReportID = aReportID, CreationDate = DateTime.Now };
                        context.EmployeeProjectDataGroups.Add(result);
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception exception)
                        {
                            StaticLogger.Log(ErrorLogLevel.Error, nameof(AllParticipantsGroup), exception.Message);
                        }
                    }
                }
            }

            return result;
        }

        public static EmployeeProjectDataGroup AllEmployeeProjectDataGroup(int aProjectID, Entities aContext = null)
        {
            // Same get-or-create as AllParticipantsGroup but keyed by ProjectID, with a single
            // code path: a context is created only when none is passed and disposed only in that
            // case.
            Entities context = aContext ?? CurrentState.GetDefaultEntities();
            var result = context.EmployeeProjectDataGroups.FirstOrDefault(d => d.ProjectID == aProjectID && d.GroupShortName == "DefaultGroupAllEmployeeProjectDataGroupShort" && d.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong" && d.IsAllEmployeeProjectData);
            if (result == null)
            {
                result = new EmployeeProjectDataGroup { GroupShortName = "DefaultGroupAllEmployeeProjectDataGroupShort", GroupLongName = "DefaultGroupAllEmployeeProjectDataGroupLong", IsAllEmployeeProjectData = true, ProjectID = aProjectID, CreationDate = DateTime.Now };
                context.EmployeeProjectDataGroups.Add(result);
                try
                {
                    context.SaveChanges();
                }
                catch (Exception exception)
                {
                    StaticLogger.Log(ErrorLogLevel.Error, nameof(AllEmployeeProjectDataGroup) + "(int aProjectID)", exception.Message);
                }
            }

            if (aContext == null)
            {
                context.Dispose();
            }

            return result;
        }
        #endregion EmployeeProjectDataGroup

        [NotMapped]
        public override string DisplayName
        {
            // GroupShortName serves as a resource key, so the default groups show the translated
            // text for their fixed key names.
            get { return ProLocalization.resMan.GetString(GroupShortName); }
        }

        [NotMapped]
        public override string FilterDisplayName
        {
            // Lower-cased with the current culture for case-insensitive filtering.
            get { return DisplayName.ToLower(); }
        }
    }
}
