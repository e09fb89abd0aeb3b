/*
 * Defines the settings for three synchronization sources, each stored as one JSON document in the
 * Settings table. Every GetCurrentSettings follows the same path: open a context, find the
 * non-deleted row in category "Synchronizations" whose group matches the class and whose name is
 * "default", then deserialize its BinaryValue with Json.NET. A missing row, a blank value and any
 * exception all end in a null return, and an exception is logged first. Callers therefore cannot
 * tell these cases apart and must handle null.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    public class OutlookSyncSettings
    {
        /// <summary>
        /// Available for all syncs
        /// </summary>
        public DateTime SyncDate { get; set; }

        /// <summary>
        /// common settings
        /// </summary>
        public string AccountId { get; set; }
        public string AccountName { get; set; }
        public string ProfileName { get; set; }
        public string AddressBookName { get; set; }
        public bool ImportSinglePersonCompany { get; set; }
        public bool CreatyDummyEmployee { get; set; }

        /// <summary>
        /// Serialized with the other properties; GetCurrentSettings itself does not read it.
        /// </summary>
        public int ProjectXID { get; set; }

        /// <summary>
        /// stored in the settings table
        /// </summary>
        public static OutlookSyncSettings GetCurrentSettings(int aProjectId = 0)
        {
            try
            {
                // The context is disposed at the end of the using block, and the returned object
                // is built from a string, so it does not depend on that context.
                using (Entities aEntity = CurrentState.GetDefaultEntities(false))
                {
                    Setting aSettingsItem = null;
                    // Only project ID 0 triggers a lookup. For any other value aSettingsItem stays
                    // null and the method returns null; for example, GetCurrentSettings(5) returns
                    // null even when a default row exists.
                    if (aProjectId == 0)
                    {
                        // FirstOrDefault runs without any ordering, so if several rows match,
                        // which one is used is not defined.
                        aSettingsItem = aEntity.Settings.Where(x =>
                                                    x.IsDeleted == false &&
                                                    x.SettingCategory == "Synchronizations" &&
                                                    x.SettingGroup == "OutlookSyncSettingsConfig" &&
                                                    x.SettingName == "default").FirstOrDefault();
                    }
                    

                    // BinaryValue is read as a JSON string here; a null, empty or whitespace value
                    // counts as no settings.
                    if (aSettingsItem != null && !string.IsNullOrWhiteSpace(aSettingsItem.BinaryValue))
                    {
                        // Properties missing from the JSON keep their defaults; for example, a
                        // stored document without SyncDate gives DateTime.MinValue.
                        return JsonConvert.DeserializeObject<OutlookSyncSettings>(aSettingsItem.BinaryValue);
                    }
                }
            }
            catch (Exception error)
            {
                // Errors are logged rather than thrown, and execution falls through to return
                // null.
                Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Log.ErrorLogLevel.Critical, "OutlookSyncSettings", "Error getting outlook sync settings", error);
            }

            return null;
        }
    }

    /// <summary>
    /// Loaded like the Outlook settings but without a project parameter, so its lookup always runs.
    /// </summary>
    public class AccessSyncSettings
    {
        /// <summary>
        /// Available for all syncs
        /// </summary>
        public DateTime SyncDate { get; set; }


        /// <summary>
        /// common settings
        /// </summary>
        public string AccountName { get; set; }
        public string ProfileName { get; set; }
        public string CompanyDatabaseName { get; set; }
        public string EmployeeDatabaseName { get; set; }
        public string CompanyKeyField { get; set; }
        public string EmployeeKeyField { get; set; }
        public string EmployeeCompanyKeyField { get; set; }
        public string DatabaseFileName { get; set; }
        public string DatabasePassword { get; set; }


        public bool ImportSinglePersonCompany { get; set; }
        public bool CreatyDummyEmployee { get; set; }


        /// <summary>
        /// stored in the settings table
        /// </summary>
        public static AccessSyncSettings GetCurrentSettings()
        {
            try
            {
                using (Entities aEntity = CurrentState.GetDefaultEntities(false))
                {
                    // Same lookup as the Outlook settings, but under group
                    // AccessSyncSettingsConfig and with no project filter.
                    var aSettingsItem = aEntity.Settings.Where(x =>
                                                     x.IsDeleted == false &&
                                                     x.SettingCategory == "Synchronizations" &&
                                                     x.SettingGroup == "AccessSyncSettingsConfig" &&
                                                     x.SettingName == "default").FirstOrDefault();

                    if (aSettingsItem != null && !string.IsNullOrWhiteSpace(aSettingsItem.BinaryValue))
                    {
                        return JsonConvert.DeserializeObject<AccessSyncSettings>(aSettingsItem.BinaryValue);
                    }
                }
            }
            catch (Exception error)
            {
                Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Log.ErrorLogLevel.Critical, "AccessSyncSettings", "Error getting outlook sync settings", error);
            }

            return null;
        }
    }

    /// <summary>
    /// Mirrors AccessSyncSettings but carries a connection string in place of a password.
    /// </summary>
    public class SQLSyncSettings
    {
        /// <summary>
        /// Available for all syncs
        /// </summary>
        public DateTime SyncDate { get; set; }


        /// <summary>
        /// common settings
        /// </summary>
        public string AccountName { get; set; }
        public string ProfileName { get; set; }
        public string CompanyDatabaseName { get; set; }
        public string EmployeeDatabaseName { get; set; }
        public string CompanyKeyField { get; set; }
        public string EmployeeKeyField { get; set; }
        public string EmployeeCompanyKeyField { get; set; }
        public string DatabaseFileName { get; set; }
        public string DatabaseConnectionString { get; set; }
        


        public bool ImportSinglePersonCompany { get; set; }
        public bool CreatyDummyEmployee { get; set; }


        /// <summary>
        /// stored in the settings table
        /// </summary>
        public static SQLSyncSettings GetCurrentSettings()
        {
            try
            {
                using (Entities aEntity = CurrentState.GetDefaultEntities(false))
                {
                    // Same lookup, under group SQLSyncSettingsConfig.
                    var aSettingsItem = aEntity.Settings.Where(x =>
                                                     x.IsDeleted == false &&
                                                     x.SettingCategory == "Synchronizations" &&
                                                     x.SettingGroup == "SQLSyncSettingsConfig" &&
                                                     x.SettingName == "default").FirstOrDefault();

                    if (aSettingsItem != null && !string.IsNullOrWhiteSpace(aSettingsItem.BinaryValue))
                    {
                        return JsonConvert.DeserializeObject<SQLSyncSettings>(aSettingsItem.BinaryValue);
                    }
                }
            }
            catch (Exception error)
            {
                // As in the other loaders, a failure is only logged and the method returns null.
                Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Log.ErrorLogLevel.Critical, "SQLSyncSettings", "Error getting outlook sync settings", error);
            }

            return null;
        }
    }
}
