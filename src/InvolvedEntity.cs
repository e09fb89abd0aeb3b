using Newtonsoft.Json;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Tools;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using System.Runtime;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Entity for <see cref="InvolvedEntity"/>
    /// </summary>
    public class InvolvedEntity : InvolvedBase
    {
        /// <summary>
        /// This is used in the rare case that a <see cref="ReportCollectionSetting"/> needs to be set manually.
        /// Example: Top Approver Match Up Report
        /// 
        /// For the rest of the cases we can use the <see cref="SettingForPrint"/> property to get the current setting for the related <see cref="ReportCollection"/>.
        /// </summary>
        [NotMapped]
        private ReportCollectionSetting _alternateSettingForPrint;

        public DateTime? ReminderDate
        {
            get;
            set;
        }

        [NotMapped]
        public int ReportID
        {
            get
            {
                return (ReportItem != null) ? ReportItem.ReportID : 0;
            }
            // Assignments are ignored; the value always comes from ReportItem, and 0 means there
            // is no ReportItem.
            set { }
        }

        [NotMapped]
        public Report Report
        {
            get
            {
                return (ReportItem != null) ? ReportItem.Report : null;
            }
            // Read through ReportItem like ReportID; assignments are ignored.
            set { }
        }

        /// <summary>
        /// Key for the Activity
        /// </summary>
        public int ReportItemID
        {
            get;
            set;
        }

        /// <summary>
        /// One user can often be assigned multiple times here.
        /// These then mark the different views on the report he is assigned.
        /// </summary>
        public ReportItem ReportItem
        {
            get;
            set;
        }

        /// <summary>
        /// Yes/No Flag to Identify an invitee as Responsible
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public bool EntityIsResponsible
        {
            get;
            set;
        }

        /// <summary>
        /// Yes/No Flag to indicate that the invitee is Incoming to a report
        /// </summary>
        [JsonProperty]
        public bool IsPostAppointment
        {
            get;
            set;
        }

        /// <summary>
        /// Planned start date for an open action
        /// </summary>
        [JsonProperty]
        public DateTime? StartDateIsToBe
        {
            get;
            set;
        }

        /// <summary>
        /// Actual start Date, if action is taken
        /// </summary>
        [JsonProperty]
        public DateTime? StartDateActual
        {
            get;
            set;
        }

        /// <summary>
        /// Planned completition date for an open action
        /// </summary>
        [JsonProperty]
        public DateTime? DueDateIsToBe
        {
            get;
            set;
        }
        
        /// <summary>
        /// Date of completition of open action, if action is taken
        /// </summary>
        [JsonProperty]
        public DateTime? DueDateActual
        {
            get;
            set;
        }


        #region PrintSettings
        //These are the settings that will determine what an ActionItem is printed as.
        //They are not part of the report entity because an employee owned action item can be printed as:
        //employee name or company or function or abbreviation
        //But a group owned action item can only be printed as a group.
        //Also they may be customized and be different for each employee - invited to a single report.



        /// <summary>
        /// Flag to indicate that the company should be printed.
        /// </summary>
        public bool PrintCompany
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to indicate that the employee name should be printed.
        /// </summary>
        public bool PrintEmployee
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to indicate that the function should be printed.
        /// </summary>
        public bool PrintFunction
        {
            get;
            set;
        }

        /// <summary>
        /// Flag to indicate that the abbreviation should be printed.
        /// </summary>
        public bool PrintAbbreviation
        {
            get;
            set;
        }
        #endregion



        #region Report_ Proprties used for printing


        /// <summary>
        /// Year portion of <see cref="StartDateIsToBe"/>
        /// </summary>
        [NotMapped]
        public int? YearStartDateIsToBe
        {
            get
            {
                return (StartDateIsToBe.HasValue) ? new int?(StartDateIsToBe.Value.Year) : null;
            }
        }

        /// <summary>
        /// Year portion of <see cref="StartDateActual"/>
        /// </summary>
        [NotMapped]
        public int? YearStartDateActual
        {
            get
            {
                return (StartDateActual.HasValue) ? new int?(StartDateActual.Value.Year) : null;
            }
        }

        /// <summary>
        /// Year portion of <see cref="DueDateIsToBe"/>
        /// </summary>
        [NotMapped]
        public int? YearDueDateIsToBe
        {
            get
            {
                return (DueDateIsToBe.HasValue) ? new int?(DueDateIsToBe.Value.Year) : null;
            }
        }

        /// <summary>
        /// Year portion of <see cref="DueDateActual"/>
        /// </summary>
        [NotMapped]
        public int? YearDueDateActual
        {
            get
            {
                return (DueDateActual.HasValue) ? new int?(DueDateActual.Value.Year) : null;
            }
        }

        /// <summary>
        /// Calendar week portion of <see cref="StartDateIsToBe"/>
        /// </summary>
        [NotMapped]
        public int? CalenderWeekStartDateIsToBe
        {
            get
            {
                return (StartDateIsToBe.HasValue) ? new int?(RegionTools.GetIso8601WeekOfYear(StartDateIsToBe)) : null;
            }
        }

        /// <summary>
        /// Calendar week portion of <see cref="StartDateActual"/>
        /// </summary>
        [NotMapped]
        public int? CalenderWeekStartDateActual
        {
            get
            {
                return (StartDateActual.HasValue) ? new int?(RegionTools.GetIso8601WeekOfYear(StartDateActual)) : null;
            }
        }

        /// <summary>
        /// Calendar week portion of <see cref="DueDateIsToBe"/>
        /// </summary>
        [NotMapped]
        public int? CalenderWeekDueDateIsToBe
        {
            get
            {
                return (DueDateIsToBe.HasValue) ? new int?(RegionTools.GetIso8601WeekOfYear(DueDateIsToBe)) : null;
            }
        }

        /// <summary>
        /// Calendar week portion of <see cref="DueDateActual"/>
        /// </summary>
        [NotMapped]
        public int? CalenderWeekDueDateActual
        {
            get
            {
                return (DueDateActual.HasValue) ? new int?(RegionTools.GetIso8601WeekOfYear(DueDateActual)) : null;
            }
        }

        /// <summary>
        /// If matched to a <see cref="EmployeeProjectData"/> we return its <see cref="EmployeeProjectData.SortingNumber"/>, 
        /// otherwise if matched to a <see cref="EmployeeProjectDataGroup"/> we return its <see cref="EmployeeProjectDataGroup.SortingNumber"/>, 
        /// otherwise we return -1.
        /// </summary>
        [NotMapped]
        public int InvolvedSortingNumber
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    return EmployeeProjectData.SortingNumber;
                }
                else
                {
                    if (EmployeeProjectDataGroup != null)
                    {
                        return EmployeeProjectDataGroup.SortingNumber;
                    }
                    else
                    {
                        // Rows linked only to a company, or to nothing, all share -1.
                        return -1;
                    }
                }
            }
        }

        /// <summary>
        /// The setting that this should be printed as. 
        /// This is normally taken from the <see cref="ReportItem"/> and if it's not set from the <see cref="ReportCollection"/> (using _alternateSettingForPrint).
        /// Otherwise this can be manually set.
        /// </summary>
        [NotMapped]
        public ReportCollectionSetting SettingForPrint
        {
            // Lookup order: the manually set value, then ReportItem.SettingForPrint, then the
            // setting of the report's ReportCollection. Null when none of these exist.
            get
            {
                ReportCollectionSetting setting = _alternateSettingForPrint;
                if (setting == null)
                {
                    if (ReportItem != null)
                    {
                        setting = ReportItem.SettingForPrint;
                        if (setting == null)
                        {
                            if (ReportItem.Report != null)
                            {
                                if (ReportItem.Report.ReportCollection != null && _alternateSettingForPrint == null)
                                {
                                    setting = ReportItem.Report.ReportCollection.ReportCollectionSetting;
                                }
                            }
                        }
                    }
                }
                return setting;
            }
            // Assigning null removes the manual override, so the getter falls back to the
            // ReportItem chain.
            set
            {
                _alternateSettingForPrint = (value != null) ? value : null;
            }
        }

        [NotMapped]
        private AttributeValue Attribute_ForReport
        {
            get
            {
                AttributeValue result = null;
                // Only the first attribute value is used, so the result depends on the order of
                // EmployeeAttributeValues. Rows without an employee yield null.
                if (EmployeeProjectData != null && EmployeeProjectData.EmployeeAttributeValues != null && EmployeeProjectData.EmployeeAttributeValues.Any())
                {
                    result = EmployeeProjectData.EmployeeAttributeValues.FirstOrDefault();
                }
                return result;
            }
        }

        [NotMapped]
        private string AttributeShort_ForReport
        {
            get
            {
                string attributeShortDescription = string.Empty;
                // Empty when there is no attribute value or its Attribute is not loaded.
                if (Attribute_ForReport != null && Attribute_ForReport.Attribute != null)
                {
                    attributeShortDescription = Attribute_ForReport.Attribute.AttributeShort;
                }
                return attributeShortDescription;
            }
        }

        [NotMapped]
        private string AttributeLong_ForReport
        {
            get
            {
                string attributeDescriptionLong = string.Empty;
                if (Attribute_ForReport != null && Attribute_ForReport.Attribute != null)
                {
                    attributeDescriptionLong = Attribute_ForReport.Attribute.AttributeLong;
                }
                return attributeDescriptionLong;
            }
        }

        /// <summary>
        /// What is printed for the <see cref="DueDateIsToBe"/> property.
        /// This is either a Day (Date by default) or a Calendar Week (based on <see cref="ReportItem.UseDayFormat"/>).
        /// </summary>
        [NotMapped]
        public string InvolvedDueDate_ForReport
        {
            get
            {
                // Every non-empty result ends with Environment.NewLine; DisplayNameAndDueDate
                // relies on that trailing break.
                string text = string.Empty;
                if (DueDateIsToBe.HasValue)
                {
                    // Without a ReportItem the day format is used.
                    if (this.ReportItem == null || ReportItem.UseDayFormat)
                    {
                        // The report's date format applies only when it is not blank; otherwise
                        // ToShortDateString follows the current culture.
                        if (SettingForPrint != null && !string.IsNullOrWhiteSpace(SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            text += string.Format("{0}{1}", DueDateIsToBe.Value.ToString(SettingForPrint.DateFormatForColumns_Formatted), Environment.NewLine);
                        }
                        else
                        {
                            text += string.Format("{0}{1}", DueDateIsToBe.Value.ToShortDateString(), Environment.NewLine);
                        }
                    }
                    else
                    {
                        // The year comes from GetIso8601WeekYear, not from DueDateIsToBe.Year. A
                        // week that straddles the turn of the year is therefore labelled with the
                        // year its Thursday falls in.
                        text += string.Format("KW {0}/{1}{2}", CalenderWeekDueDateIsToBe, GetIso8601WeekYear(DueDateIsToBe.Value), Environment.NewLine);
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// What is printed for the <see cref="DueDateActual"/> property.
        /// This is either a Day (Date by default) or a Calendar Week (based on <see cref="ReportItem.UseDayFormat"/>).
        /// </summary>
        [NotMapped]
        public string InvolvedActualCompleteDate_ForReport
        {
            get
            {
                // Same formatting rules as InvolvedDueDate_ForReport.
                string text = string.Empty;
                if (DueDateActual.HasValue)
                {
                    if (this.ReportItem == null || ReportItem.UseDayFormat)
                    {
                        if (SettingForPrint != null && !string.IsNullOrWhiteSpace(SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            text += string.Format("{0}{1}", DueDateActual.Value.ToString(SettingForPrint.DateFormatForColumns_Formatted), Environment.NewLine);
                        }
                        else
                        {
                            text += string.Format("{0}{1}", DueDateActual.Value.ToShortDateString(), Environment.NewLine);
                        }
                    }
                    else
                    {
                        text += string.Format("KW {0}/{1}{2}", CalenderWeekDueDateActual, GetIso8601WeekYear(DueDateActual.Value), Environment.NewLine);
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// What is printed for the <see cref="StartDateIsToBe"/> property.
        /// This is either a Day (Date by default) or a Calendar Week (based on <see cref="ReportItem.UseDayFormat"/>).
        /// </summary>
        [NotMapped]
        public string InvolvedToBeginDate_ForReport
        {
            get
            {
                // Same formatting rules as InvolvedDueDate_ForReport.
                string text = string.Empty;
                if (StartDateIsToBe.HasValue)
                {
                    if (this.ReportItem == null || ReportItem.UseDayFormat)
                    {
                        if (SettingForPrint != null && !string.IsNullOrWhiteSpace(SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            text += string.Format("{0}{1}", StartDateIsToBe.Value.ToString(SettingForPrint.DateFormatForColumns_Formatted), Environment.NewLine);
                        }
                        else
                        {
                            text += string.Format("{0}{1}", StartDateIsToBe.Value.ToShortDateString(), Environment.NewLine);
                        }
                    }
                    else
                    {
                        text += string.Format("KW {0}/{1}{2}", CalenderWeekStartDateIsToBe, GetIso8601WeekYear(StartDateIsToBe.Value), Environment.NewLine);
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// What is printed for the <see cref="StartDateActual"/> property.
        /// This is either a Day (Date by default) or a Calendar Week (based on <see cref="ReportItem.UseDayFormat"/>).
        /// </summary>
        [NotMapped]
        public string InvolvedActualBeginDate_ForReport
        {
            get
            {
                // Same formatting rules as InvolvedDueDate_ForReport.
                string text = string.Empty;
                if (StartDateActual.HasValue)
                {
                    if (this.ReportItem == null || ReportItem.UseDayFormat)
                    {
                        if (SettingForPrint != null && !string.IsNullOrWhiteSpace(SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            text += string.Format("{0}{1}", StartDateActual.Value.ToString(SettingForPrint.DateFormatForColumns_Formatted), Environment.NewLine);
                        }
                        else
                        {
                            text += string.Format("{0}{1}", StartDateActual.Value.ToShortDateString(), Environment.NewLine);
                        }
                    }
                    else
                    {
                        text += string.Format("KW {0}/{1}{2}", CalenderWeekStartDateActual, GetIso8601WeekYear(StartDateActual.Value), Environment.NewLine);
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// Flag to indicate that the action item participant is to be printed as a person.
        /// This is based on <see cref="PrintEmployee"/>, unless the <see cref="SettingForPrint"/> does not use the item's settings; then its own setting is used.
        /// </summary>
        [NotMapped]
        public bool InvolvedIsPerson_ForReport
        {
            get
            {
                bool result = false;
                
                bool printEmployee = this.PrintEmployee;
                // When the setting does not defer to the item, its InvolvedPrintEmployee replaces
                // the item's flag.
                if (this.SettingForPrint != null && !this.SettingForPrint.InvolvedPrintUseItem)
                {
                    printEmployee = this.SettingForPrint.InvolvedPrintEmployee;
                }
                if (printEmployee)
                {
                    result = true;
                }
                return result;
            }
        }


        /// <summary>
        /// If matched to a <see cref="EmployeeProjectData"/> this returns its <see cref="EmployeeProjectData.EmployeeGender"/>, otherwise it returns <see cref="Gender.unknown"/>.
        /// </summary>
        [NotMapped]
        public int InvolvedGender_ForReport
        {
            get
            {
                // Company and group rows report Gender.unknown; the enum is returned as int.
                Gender x = Gender.unknown;
                if (EmployeeProjectData != null)
                {
                    x = EmployeeProjectData.EmployeeGender;
                }
                return (int)x;
            }
        }


        /// <summary>
        /// Gets the consolidated label of the printed action item participant.
        /// The properties (eg: <see cref="PrintAbbreviation"/>) that determine what's printed are pulled from: <see cref="SettingForPrint"/> using the order of:
        /// (from: <see cref="ReportItem.SettingForPrint"/> or <see cref="ReportCollection.ReportCollectionSetting"/>).
        /// 
        /// Or it is manually set to <see cref="_alternateSettingForPrint"/>.
        /// </summary>
        [NotMapped]
        public string InvolvedDisplayName_ForReport
        {
            get
            {
                // Fallback text: saved rows (ID > 0) show the localized "NotProvided", unsaved
                // rows show nothing. It is kept when no name part yields text.
                string result = (InvolvedEntityID > 0) ? ProLocalization.resMan.GetString("NotProvided") : string.Empty;

                // The two default groups print a fixed localized label instead of names. Only the
                // manual setting supplies a print culture; otherwise GetString is called without
                // one.
                if (this.EmployeeProjectDataGroup != null && this.EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllParticipantsGroupLong")
                {
                    if (_alternateSettingForPrint != null)
                    {
                        result = ProLocalization.resMan.GetString("AllParticipants", _alternateSettingForPrint.CultureInfoForPrinting);
                    }
                    else
                    {
                        result = ProLocalization.resMan.GetString("AllParticipants");
                    }
                }
                else
                {
                    if (this.EmployeeProjectDataGroup != null && this.EmployeeProjectDataGroup.GroupLongName == "DefaultGroupAllEmployeeProjectDataGroupLong")
                    {
                        if (_alternateSettingForPrint != null)
                        {
                            result = ProLocalization.resMan.GetString("AllProjectPartners", _alternateSettingForPrint.CultureInfoForPrinting);
                        }
                        else
                        {
                            result = ProLocalization.resMan.GetString("AllProjectPartners");
                        }
                    }
                    else
                    {
                        // Defaults used when there is no SettingForPrint: short names, employee
                        // only.
                        bool setting_UseShortNameForInvolved = true;
                        bool result_PrintAbbreviation = false;
                        bool result_PrintEmployee = false;
                        bool result_PrintCompany = false;
                        bool result_PrintFunction = false;


                        if (this.SettingForPrint != null)
                        {
                            // ShortName selects the short variant of every part; any other value
                            // selects the long variants.
                            setting_UseShortNameForInvolved = (SettingForPrint.UseShortOrLongForInvolved == ShortOrLongForInvolved.ShortName) ? true : false;


                            if (SettingForPrint.InvolvedPrintUseItem)
                            {
                                // An item with no print flag set prints the employee.
                                if (this.PrintAbbreviation == false && this.PrintEmployee == false && this.PrintCompany == false && this.PrintFunction == false)
                                {
                                    result_PrintEmployee = true;
                                }
                                else
                                {
                                    // In short mode all chosen parts combine. In long mode the
                                    // abbreviation is dropped, and employee, company and function
                                    // exclude each other in that priority. Example: with employee
                                    // and company set, long mode prints only the long employee
                                    // name, while short mode prints "short name\ncompany short".
                                    if (setting_UseShortNameForInvolved)
                                    {
                                        result_PrintAbbreviation = this.PrintAbbreviation;
                                    }
                                    result_PrintEmployee = this.PrintEmployee;

                                    if (setting_UseShortNameForInvolved || (!setting_UseShortNameForInvolved && !result_PrintEmployee))
                                    {
                                        result_PrintCompany = this.PrintCompany;
                                        if (setting_UseShortNameForInvolved || (!setting_UseShortNameForInvolved && !result_PrintCompany))
                                        {
                                            result_PrintFunction = this.PrintFunction;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When the setting does not defer to the item, its four flags are
                                // used as they are, with the same employee fallback and no
                                // long-mode exclusion.
                                result_PrintAbbreviation = this.SettingForPrint.InvolvedPrintAbbreviation;
                                result_PrintEmployee = this.SettingForPrint.InvolvedPrintEmployee;
                                result_PrintCompany = this.SettingForPrint.InvolvedPrintCompany;
                                result_PrintFunction = this.SettingForPrint.InvolvedPrintFunction;
                                if (result_PrintAbbreviation == false && result_PrintEmployee == false && result_PrintCompany == false && result_PrintFunction == false)
                                {
                                    result_PrintEmployee = true;
                                }
                            }
                        }
                        else
                        {
                            result_PrintEmployee = true;
                        }

                        if (result_PrintAbbreviation || result_PrintEmployee || result_PrintCompany || result_PrintFunction)
                        {
                            // Parts are joined with "\n", not Environment.NewLine, in the order
                            // abbreviation, name, company, function. A separator is added only
                            // after existing text, so empty leading parts leave no blank first
                            // line.
                            StringBuilder result_InvolvedReviewerText = new StringBuilder();
                            if (result_PrintAbbreviation)
                            {
                                if (!string.IsNullOrEmpty(this.InvolvedAbbreviation))
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedAbbreviation);
                                }
                            }
                            if (result_PrintEmployee)
                            {
                                if (result_InvolvedReviewerText.Length > 0) { result_InvolvedReviewerText.Append("\n"); }
                                if (setting_UseShortNameForInvolved)
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedShortName);
                                }
                                else
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedLongName);
                                }
                            }
                            if (result_PrintCompany)
                            {
                                if (result_InvolvedReviewerText.Length > 0) { result_InvolvedReviewerText.Append("\n"); }
                                if (setting_UseShortNameForInvolved)
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedCompanyShort);
                                }
                                else
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedCompanyLong);
                                }
                            }
                            if (result_PrintFunction)
                            {
                                if (result_InvolvedReviewerText.Length > 0) { result_InvolvedReviewerText.Append("\n"); }
                                if (setting_UseShortNameForInvolved)
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedFunctionShort);
                                }
                                else
                                {
                                    result_InvolvedReviewerText.Append(this.InvolvedFunctionLong);
                                    
                                }
                            }
                            // If every chosen part was empty, the fallback set at the start is
                            // kept.
                            if (result_InvolvedReviewerText.Length > 0)
                            {
                                result = result_InvolvedReviewerText.ToString();
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// This indicates if this is a special row of information, like the Group row or APContact row etc.
        /// 
        /// This also means that we should not try and gather information from it from other sources (the view, employeeprojectdata, etc.) for this function or anything else.
        /// </summary>
        [NotMapped]
        public bool InvolvedIsSpecialReportEntry
        {
            get;
            set;
        }

        /// <summary>
        /// The consolidated label of the action item, with no sorting, and is not based on the display names for this action item.
        /// This has a priority over its displayname and the duetobeanddisplayname etc.
        /// </summary>
        [NotMapped]
        public string InvolvedSpecialDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="InvolvedDisplayName_ForReport"/> - Completed to be: <see cref="InvolvedDueDate_ForReport"/>
        /// </summary>
        [NotMapped]
        public string DisplayNameAndDueDate
        {
            get
            {
                // InvolvedDueDate_ForReport already ends with a line break, so both branches end
                // with one.
                if (string.IsNullOrWhiteSpace(InvolvedDueDate_ForReport))
                {
                    return string.Format("{0}{1}", InvolvedDisplayName_ForReport, Environment.NewLine);
                }
                else
                {
                    return string.Format("{0} - {1}:{2}", InvolvedDisplayName_ForReport, ProLocalization.resMan.GetString("CompletedToBe"), InvolvedDueDate_ForReport);
                }
            }
        }

        /// <summary>
        /// Based on the report view:
        /// Due/Act Completion Date/Calendar Week: from <see cref="InvolvedDisplayName_ForReport"/>
        /// </summary>
        [NotMapped]
        public string DueToBeAndDisplayName
        {
            get
            {
                // Non-blank due-date text implies DueDateIsToBe has a value, which the .Value
                // calls below rely on.
                if (string.IsNullOrWhiteSpace(InvolvedDueDate_ForReport))
                {
                    return string.Empty;
                }
                else
                {
                    string CompDate = string.Empty;

                    // Same rules as InvolvedDueDate_ForReport, but without the trailing line
                    // break.
                    if (this.ReportItem == null || this.ReportItem.UseDayFormat)
                    {
                        if (SettingForPrint != null && !string.IsNullOrWhiteSpace(SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            CompDate = string.Format("{0}", DueDateIsToBe.Value.ToString(SettingForPrint.DateFormatForColumns_Formatted));
                        }
                        else
                        {
                            CompDate = string.Format("{0}", DueDateIsToBe.Value.ToShortDateString());
                        }
                    }
                    else
                    {
                        CompDate = string.Format("KW {0}/{1}", CalenderWeekDueDateIsToBe, GetIso8601WeekYear(DueDateIsToBe.Value));
                    }
                    return string.Format("{0} {1} {2}", CompDate, ProLocalization.resMan.GetString("DueFrom"), InvolvedDisplayName_ForReport);
                }
            }
        }
        #endregion

        /// <summary>
        /// Year that the ISO 8601 week of the given date belongs to (the year of that week's Thursday).
        /// </summary>
        private static int GetIso8601WeekYear(DateTime date)
        {
            // (DayOfWeek + 6) % 7 maps Monday to 0 and Sunday to 6; adding 3 minus that moves the
            // date to the Thursday of its Monday-based week. Example: a Friday on January 1 gives
            // (5 + 6) % 7 = 4, and 3 - 4 = -1 moves it to December 31, so the previous year is
            // returned.
            return date.AddDays(3 - (((int)date.DayOfWeek + 6) % 7)).Year;
        }
    }
}
