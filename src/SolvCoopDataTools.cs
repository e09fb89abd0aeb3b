/*
 * Static data-loading helpers that run queries through a caller-supplied Entity Framework context
 * (Entities) and log failures through the CurrentUserEnvironment. They filter attribute values by
 * data type and load report-item attributes, report participants, task watch items, licence data
 * and MIG settings from the Settings table. Each method stands alone and no call order is
 * required, but every query goes through the caller's context, so the entities they load stay
 * tracked there. Most methods catch their own exceptions, log them and then return false, null or
 * a partly filled object. The two task-watch queries have no handler and let exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.DirectoryServices;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        #region helper functions for attributes

        /// <summary>
        /// Keeps only the values whose Attribute data type has its flag set to true, so the flags
        /// choose what stays rather than what is removed. Output is grouped by type in a fixed
        /// order (FixedList, EditableList, String, Memo, Int64, Float, Boolean, DateTime, Rtf,
        /// Pair, Incremental), not in input order. For example, [String a, Int64 b, String c] with
        /// all defaults gives [a, c, b], and with aKeepType_String false gives [b]. Values with a
        /// null Attribute, or whose type matches none of these checks, are always dropped.
        /// Duplicate entries in the input stay duplicated.
        /// </summary>
        public static bool RemoveTypesFromAttributeValueList(CurrentUserEnvironment aEnvironment,
                                                             List<AttributeValue>   aValues,
                                                             out List<AttributeValue> aPreparedValues,
                                                             bool aKeepType_FixedList = true,
                                                             bool aKeepType_EditableList = true,
                                                             bool aKeepType_String = true,
                                                             bool aKeepType_Memo = true,
                                                             bool aKeepType_Int64 = true,
                                                             bool aKeepType_Float = true,
                                                             bool aKeepType_Boolean = true,
                                                             bool aKeepType_DateTime = true,
                                                             bool aKeepType_Rtf = true,
                                                             bool KeepType_Pair = true,
                                                             bool KeepType_Incremental = true)
        {
            bool bOk = true;
            // The out list is created before the try, so callers get a list even on failure. After
            // an exception it may already hold the groups added before the error.
            aPreparedValues = new List<AttributeValue>();

            try
            {
                // Empty input skips every check, and the method returns true with an empty list.
                if (aValues.Any())
                {
                    // The Any guard only skips adding an empty range. Each enabled type scans
                    // aValues up to twice, once for Any and once for Where.
                    if (aKeepType_FixedList)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.FixedList))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.FixedList));
                    }
                    if (aKeepType_EditableList)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.EditableList))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.EditableList));
                    }
                    if (aKeepType_String)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.String))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.String));
                    }
                    if (aKeepType_Memo)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Memo))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Memo));
                    }
                    if (aKeepType_Int64)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Int64))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Int64));
                    }
                    if (aKeepType_Float)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Float))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Float));
                    }
                    if (aKeepType_Boolean)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Boolean))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Boolean));
                    }
                    if (aKeepType_DateTime)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.DateTime))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.DateTime));
                    }
                    if (aKeepType_Rtf)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Rtf))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Rtf));
                    }
                    if (KeepType_Pair)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Pair))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Pair));
                    }
                    if (KeepType_Incremental)
                    { if (aValues.Any(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Incremental))
                          aPreparedValues.AddRange(aValues.Where(s => s.Attribute != null && s.Attribute.AttributeDataType == AttributeDataType.Incremental));
                    }
                }
            }
            catch(Exception ex)
            {
                // On any exception, such as aValues being null or containing a null element, the
                // error is logged and false is returned.
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.RemoveTypesFromAttributeValueList", "Error while filtering AttributeValueList", ex);
                bOk = false;
            }

            return bOk;
        }

        /// <summary>
        /// Returns the report-item attributes with their options loaded: first the central ones
        /// (ProjectID null), then those of aProjectId if one is given. Each group is sorted by
        /// AttributeShort on its own, so the combined list is not sorted as a whole. For example,
        /// central [B, D] plus project [A, C] gives [B, D, A, C]. Returns null on failure.
        /// </summary>
        public static List<Attribute> LoadReportItemAttributesCompleteCentralAndProject(CurrentUserEnvironment aEnvironment, int? aProjectId, Entities aContext)
        {
            try
            {
                // We reload all added/modified/deleted/unchanged Attributes/AttributeOptions of this context,
                // so that the following select will always be freshly loaded from database.

                foreach(var entry in aContext.ChangeTracker.Entries<Attribute>().Where(s => s.State == EntityState.Added   ||
                                                                                             s.State == EntityState.Modified  ||
                                                                                             s.State == EntityState.Deleted   ||
                                                                                             s.State == EntityState.Unchanged).Select(s => s.Entity).ToList())
                {
                    // Entity Framework answers a query with instances it already tracks and keeps
                    // their in-memory values. Without this refresh, the query below could return
                    // edited values instead of the database state. Any unsaved changes to these
                    // attributes in aContext are replaced by the database values.
                    aContext.Entry(entry).Reload();
                    // Reloading an attribute does not refresh its related options, so each option
                    // is reloaded on its own.
                    foreach(var option in entry.AttributeOptions)
                        aContext.Entry(option).Reload();
                }

                // The entries were copied into a list with ToList before the loop, so the Reload
                // calls do not change a collection that is still being enumerated.
                List<Attribute> lAttributes = aContext.Attributes.Include(s => s.AttributeOptions)
                                                                 .Where(s => s.ProjectID == null && s.IsReportItem)
                                                                 .OrderBy(s => s.AttributeShort)
                                                                 .ToList();
                if (aProjectId.HasValue)
                    lAttributes.AddRange(aContext.Attributes.Include(s => s.AttributeOptions)
                                                            .Where(s => s.ProjectID == aProjectId && s.IsReportItem)
                                                            .OrderBy(s => s.AttributeShort)
                                                            .ToList());

                return lAttributes;
            }
            catch (Exception ex)
            {
                // The log shows "NULL" when no project was passed, so a failure in the
                // central-only case can still be told apart.
                string sProjectId = aProjectId.HasValue ? aProjectId.Value.ToString() : "NULL";
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.LoadReportItemAttributesCompleteCentralAndProject",
                                 "Error while loading AttributeList from ProjectID: " + sProjectId + " from database. ", ex);
                // A null return means loading failed, and callers must check for it before using
                // the list.
                return null;
            }
        }
        #endregion helper functions for attributes


        #region helper functions for participants
        /// <summary>
        /// Loads the non-deleted participant items of a report, with their employee and substitute
        /// project data included. It also pulls related company, employee and, if asked, agenda
        /// data into aContext. Items are sorted by SortingNumber. When every SortingNumber is 0,
        /// they are sorted by ParticipantShortName instead.
        /// </summary>
        public static List<ParticipantMailingItem> LoadParticipantsForReport_AllLayers(CurrentUserEnvironment aEnvironment, Entities aContext, int aReportId, int aProjectId,
                                                                                       bool aIncludeAgendaAppearanceInReport = true)
        {
            // lItems stays null only if the first query throws; that null return is the caller's
            // sign that nothing was read.
            List<ParticipantMailingItem> lItems = null;

            try
            {
                // The first ToList runs the query, and the sort then happens in memory. OrderBy is
                // stable, so items with equal SortingNumber keep the order the database returned
                // them in.
                lItems = aContext.ParticipantMailingItems.Where(p => p.ReportID == aReportId && 
                                                                    !p.IsDeleted)
                                                                  .Include(p => p.EmployeeProjectData)
                                                                  .Include(p => p.SubstituteEmployeeProjectData)
                                                                  .ToList()
                                                                  .OrderBy(s => s.SortingNumber).ToList();

                if (lItems != null)
                {
                    // The result of this call is discarded here.
                    LoadAllViableCompanyAndEmployeeProjectDatasFromContext(aEnvironment, aProjectId, aContext, false, null);

                    // Passing false skips loading the agenda project data for the report.
                    if (aIncludeAgendaAppearanceInReport)
                    {
                        // for agenda appearance if enabled in report
                        aContext.AgendaProjectDatas.Include(s => s.Agenda).Where(s => s.Agenda.ReportID == aReportId).Load();
                    }

                    // This fallback applies only when all numbers are 0. For [0, 0, 1], the list
                    // keeps numeric order, with the zeros first in database order. An empty list
                    // also passes All and is simply sorted again, staying empty.
                    if (lItems.All(s => s.SortingNumber == 0))
                        lItems = lItems.OrderBy(s => s.ParticipantShortName).ToList();
                }
                else
                {
                    aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.LoadParticipantsForReport_AllLayers",
                                     "There is no matching ParticipantMailingItem-List for report no. " + aReportId + "!", null);
                }
            }
            catch (Exception ex)
            {
                // If an exception is raised after the first query succeeded, for example while
                // loading related data, lItems is still returned non-null even though an error was
                // logged.
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.LoadParticipantsForReport_AllLayers", "Reading from database failed!", ex);
            }

            return lItems;
        }
        #endregion helper functions for participants


        #region helper functions for tasks
        /// <summary>
        /// Returns the watch items that point to a user (EntityIsUser) and belong to the given
        /// employee, with User included. There is no exception handling, so database errors reach
        /// the caller.
        /// </summary>
        public static List<TaskWatchItem> GetAllAssignedUsersForEmployee(int aEmployeeId, Entities aContext)
        {
            return aContext.TaskWatchItems.Include(s => s.User)
                                          .Where(s => s.EntityIsUser && 
                                                      s.EmployeeID == aEmployeeId)
                                          .ToList();
        }

        /// <summary>
        /// Returns user watch items linked to the company itself or to any of its employees, with
        /// User included. Like the employee variant, it lets exceptions reach the caller.
        /// </summary>
        public static List<TaskWatchItem> GetAllAssignedUsersForCompany(int aCompanyId, Entities aContext)
        {
            List<int> lEmployeeIds = new List<int>();
            // The company's employee IDs are read first so the main query can also match items
            // stored against an employee rather than the company.
            List<Employee> lEmployeeList = aContext.Employees.Where(s => s.CompanyID == aCompanyId).ToList();
            if (lEmployeeList != null && lEmployeeList.Any())
            {
                lEmployeeIds.AddRange(lEmployeeList.Select(s => s.EmployeeID));
            }

            // Entity Framework turns Contains on the in-memory ID list into an IN list in SQL. For
            // example, company 5 with employees 11 and 12 matches items with CompanyID 5 or
            // EmployeeID 11 or 12. With no employees, only CompanyID 5 matches.
            return aContext.TaskWatchItems.Include(s => s.User)
                                          .Where(s => s.EntityIsUser && 
                                                     (s.CompanyID == aCompanyId || (s.EmployeeID.HasValue && lEmployeeIds.Contains(s.EmployeeID.Value))))
                                          .ToList();
        }
        #endregion helper functions for tasks
        #region Load Licence Core Data From Settings

        /// <summary>
        /// Reads five licence values from Settings rows in category "Licence" and group "Internal":
        /// number, customer, type, days and maximum available licences. Any missing or unreadable
        /// row throws, and the exception is caught and logged. The method still returns the object,
        /// keeping whatever was filled before the failure and defaults for the rest. If LicenceType
        /// fails, for example, the number and customer are set but days and maximum keep their
        /// defaults. Callers cannot tell success from failure by the return value.
        /// </summary>
        public static LicenceCoreData GetLicenceCoreDataFromSettings(CurrentUserEnvironment aEnvironment,
                                                                     Entities aContext)
        {
            // The result is created before the try so that a non-null object is returned in every
            // case.
            LicenceCoreData lReturn = new LicenceCoreData();
            try
            {
                Setting lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Licence"   &&
                                                             s.SettingGroup    == "Internal"  && 
                                                             s.SettingName     == "LicenceNumber");
                if (lSetting == null)
                    throw new Exception("No LicenceNumber Setting found.");

                lReturn.LicenceNumber = lSetting.Value;


                lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Licence"   &&
                                                             s.SettingGroup    == "Internal"  && 
                                                             s.SettingName     == "LicenceCustomer");
                if (lSetting == null)
                    throw new Exception("No LicenceCustomer Setting found.");
                lReturn.LicenceCustomerName = lSetting.Value;
                

                lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Licence"   &&
                                                             s.SettingGroup    == "Internal"  && 
                                                             s.SettingName     == "LicenceType");

                if (lSetting == null)
                    throw new Exception("No LicenceType Setting found.");

                // Enum.TryParse is case-sensitive here. It also accepts a numeric string, even one
                // that matches no named LicenceType value.
                if (!Enum.TryParse(lSetting.Value, out LicenceTypes lLicenceType))
                    throw new Exception("Could not Parse LicenceType Setting.");

                lReturn.LicenceType = lLicenceType;


                lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Licence"   &&
                                                             s.SettingGroup    == "Internal"  && 
                                                             s.SettingName     == "LicenceDays");

                if (lSetting == null)
                    throw new Exception("No LicenceDays Setting found.");

                // Days are stored encrypted. The value is decrypted with the internal licence
                // passphrase and then parsed as an int. If decryption itself throws, the shared
                // catch handles it the same as a parse failure.
                if (!Int32.TryParse(StringCipher.Decrypt(lSetting.Value, CryptoTools.GetInternalLicencePassPhrase()), out int lLicenceDays))
                    throw new Exception("Could not Decrypt/Parse LicenceDays Setting.");

                lReturn.LicenceDays = lLicenceDays;


                lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Licence"   &&
                                                             s.SettingGroup    == "Internal"  && 
                                                             s.SettingName     == "LicenceMaxAvailable");
                if (lSetting == null)
                    throw new Exception("No LicenceMaxAvailable Setting found.");

                // The maximum licence count is stored encrypted the same way as the days, and it
                // is decrypted and parsed the same way.
                if (!Int32.TryParse(StringCipher.Decrypt(lSetting.Value, CryptoTools.GetInternalLicencePassPhrase()), out int lMaxAvailableLicences))
                    throw new Exception("Could not Decrypt/Parse MaxAvailableLicence Setting.");

                lReturn.MaxAvailableLicences = lMaxAvailableLicences;
            }
            catch (Exception ex)
            {
                // The log entry has an empty message, so only the exception text tells which
                // licence setting failed.
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControllerDataLoad.GetLicenceCoreDataFromSettings", "", ex);
            }
            return lReturn;
        }

        #endregion Load Licence Core Data From Settings



        /// <summary>
        /// Returns true only when setting MIG_General/MIG_General/MIGSettingIsMIG exists and parses
        /// as true. Only then are the other MIG settings read. bool.TryParse ignores case, so
        /// "True" and "true" both count. The out values are filled either way, with empty strings,
        /// 0 and the current time standing in for anything missing.
        /// </summary>
        public static bool LoadMigSettings(CurrentUserEnvironment          aEnvironment,
                                           Entities                        aContext,
                                           out Tuple<string, string>       aKontakteSetting,
                                           out Tuple<string, string>       aSuchkreiseSetting,
                                           out Tuple<string, string>       aGrunddatenSetting,
                                           out int                         aDefaultKandidatProjectId,
                                           out int                         aDefaultSuchkreisProjectId,
                                           out int                         aDefaultGrunddatenProjectId,
                                           out DateTime                    aCycleStart,
                                           out Tuple<string, string, string> aRawDataPaths)
        {
            // bOk doubles as the out target of bool.TryParse below. It stays false when the flag
            // row is missing, and it is set to false when the value does not parse.
            bool    bOk = false;

            // These holders start as null, so building the tuples below also works when the MIG
            // flag is off and no rows were read.
            Setting lKontakteFilePathS      = null;
            Setting lKontakteTableS         = null;
            Setting lSuchkreiseFilePathS    = null;
            Setting lSuchkreiseTableS       = null;
            Setting lGrunddatenFilePathS    = null;
            Setting lGrunddatenTableS       = null;
            Setting lDefaultKandidatT       = null;
            Setting lDefaultSuchkreisT      = null;
            Setting lDefaultGrunddatenT     = null;
            Setting lCycleStartT            = null;
            Setting lRawPathSuchKAndKandidat = null;
            Setting lRawPathOnlyKandidat     = null;
            Setting lDefaultSpecialReportPath     = null;

            // Every out parameter is assigned before the try, so they all have defined values even
            // if an exception is thrown.
            aKontakteSetting            = null;
            aSuchkreiseSetting          = null;
            aGrunddatenSetting          = null;
            aDefaultKandidatProjectId   = 0;
            aDefaultSuchkreisProjectId  = 0;
            aDefaultGrunddatenProjectId = 0;
            aCycleStart                 = DateTime.Now;
            aRawDataPaths               = null;

            try
            {
                var setting = aContext.Settings.FirstOrDefault(s =>
                    s.SettingCategory == "MIG_General" &&
                    s.SettingGroup == "MIG_General" &&
                    s.SettingName == "MIGSettingIsMIG"
                );

                if (setting != null && bool.TryParse(setting.Value, out bOk) && bOk)
                {
                    lKontakteFilePathS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingFilePath_Kontakte"
                    );

                    lKontakteTableS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingTableName_Kontakte"
                    );

                    lSuchkreiseFilePathS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingFilePath_Suchkreise"
                    );

                    lSuchkreiseTableS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingTableName_Suchkreise"
                    );

                    lGrunddatenFilePathS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingFilePath_Grunddaten"
                    );

                    lGrunddatenTableS = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_SourceDatabase" &&
                        s.SettingName == "MIGSettingTableName_Grunddaten"
                    );

                    lDefaultKandidatT = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_General" &&
                        s.SettingGroup == "MIG_Default" &&
                        s.SettingName == "MIGSettingDefaultId_KandidatProject"
                    );

                    lDefaultSuchkreisT = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_General" &&
                        s.SettingGroup == "MIG_Default" &&
                        s.SettingName == "MIGSettingDefaultId_SuchkreisProject"
                    );

                    lDefaultGrunddatenT = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_General" &&
                        s.SettingGroup == "MIG_Default" &&
                        s.SettingName == "MIGSettingDefaultId_GrunddatenProject"
                    );

                    lCycleStartT = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_General" &&
                        s.SettingGroup == "MIG_Sync" &&
                        s.SettingName == "MIG_CycleStart"
                    );

                    lRawPathSuchKAndKandidat = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_Sync" &&
                        s.SettingName == "MIGSettingFilePath_RawDataSuchkreisAndKandidaten"
                    );

                    lRawPathOnlyKandidat = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_Sync" &&
                        s.SettingName == "MIGSettingFilePath_RawDataOnlyKandidaten"
                    );

                    lDefaultSpecialReportPath = aContext.Settings.FirstOrDefault(s =>
                        s.SettingCategory == "MIG_ImportAndSync" &&
                        s.SettingGroup == "MIG_Sync" &&
                        s.SettingName == "MIGSettingFilePath_DefaultSpecialReport"
                    );
                }
                
                // Each tuple is (file path, table name), with an empty string for any missing row.
                aKontakteSetting            = new Tuple<string, string>(lKontakteFilePathS   != null ? lKontakteFilePathS.Value   : string.Empty,
                                                                        lKontakteTableS      != null ? lKontakteTableS.Value      : string.Empty);
                aSuchkreiseSetting          = new Tuple<string, string>(lSuchkreiseFilePathS != null ? lSuchkreiseFilePathS.Value : string.Empty,
                                                                        lSuchkreiseTableS    != null ? lSuchkreiseTableS.Value    : string.Empty);
                aGrunddatenSetting          = new Tuple<string, string>(lGrunddatenFilePathS != null ? lGrunddatenFilePathS.Value : string.Empty,
                                                                        lGrunddatenTableS    != null ? lGrunddatenTableS.Value    : string.Empty);

                // Int32.TryParse sets the out to 0 when it fails, so an unparsable project ID
                // gives the same result as a missing one.
                if (lDefaultKandidatT != null)
                    Int32.TryParse(lDefaultKandidatT.Value, out aDefaultKandidatProjectId);
                
                if (lDefaultSuchkreisT != null)
                    Int32.TryParse(lDefaultSuchkreisT.Value, out aDefaultSuchkreisProjectId);
                
                if (lDefaultGrunddatenT != null)
                    Int32.TryParse(lDefaultGrunddatenT.Value, out aDefaultGrunddatenProjectId);
                
                // A missing row leaves the DateTime.Now set earlier. An unparsable value makes
                // TryParse write DateTime.MinValue, which is then replaced with the current time.
                // Parsing uses the current culture.
                if (lCycleStartT != null && !DateTime.TryParse(lCycleStartT.Value, out aCycleStart))
                    aCycleStart = DateTime.Now;

                // Item1 is the path for Suchkreise plus Kandidaten raw data, Item2 the path for
                // Kandidaten-only raw data, and Item3 the default special report path.
                aRawDataPaths = new Tuple<string, string, string>(lRawPathSuchKAndKandidat != null ? lRawPathSuchKAndKandidat.Value : string.Empty,
                                                                  lRawPathOnlyKandidat     != null ? lRawPathOnlyKandidat.Value : string.Empty,
                                                                  lDefaultSpecialReportPath != null ? lDefaultSpecialReportPath.Value : string.Empty);
            }
            catch (Exception ex)
            {
                // After an error, outs assigned before the exception keep their values, and the
                // rest keep the defaults set earlier.
                aEnvironment.Log(ErrorLogLevel.ERROR, "XControlleDataLoad.LoadMigSettings()", 
                                 string.Format("Could not load MIG-Settings"), ex);

                /* back up to false*/
                bOk = false;
            }

            return bOk;
        }
    }
}
