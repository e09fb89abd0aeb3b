/*
 * Runs one-time data repairs against the entity context, each guarded by a TableUpgrade key so
 * that a finished repair is skipped on later runs. UpdateAttributeValueDateTimes rewrites DateTime
 * attribute values that do not match the ISO 8601 pattern. UpdateReportItemImageLayoutSettings
 * changes image layout columns with raw SQL. Both check the old project ID first and then record
 * keys per project number. SettingMigrateAttributeValueOptionIDs copies numeric list values into
 * AttributeOptionID inside one transaction, using a shared body method for the per-row work, and
 * CompressAllUserSettings opens its own context to compress stored user settings. Where a repair
 * writes keys, it adds them only after its data changes have been made.
 */
#nullable enable

using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Gartetix.GartetixX.Log.ErrorLogger.StaticLogger;
using static Gartetix.GartetixX.RightsManager.UserEnvironment;

namespace Gartetix.GartetixX.Data;

public partial class XControllerFixes
{
	/// <summary>
	/// Returns true when the repair is skipped or its changes are saved, and false when any step
	/// throws. Passing aCheckFixedFlag as false forces a run even if the old project's key exists.
	/// Passing aSetFixedFlag as false writes no keys, so the repair can run again.
	/// </summary>
	private static bool UpdateAttributeValueDateTimes(int aOldProjektId, Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
	{
		// The condition short-circuits: with aCheckFixedFlag false, KeyExists is not queried at
		// all.
		if (!aCheckFixedFlag || !TableUpgrade.KeyExists("UpdateAttributeValueDateTimes", aOldProjektId, aContext))
		{
			try
			{
				// Collects the non-deleted projects that still lack the key. Their numbers are
				// used only in the log line below, because the value queries that follow are not
				// narrowed to these projects.
				var projects = aContext.Projects.Where(s => !s.IsDeleted).ToList();
				var projectNumbersUpdateable = new List<int>();
                var projectIDsUpdateable = new List<int>();
                foreach (var project in projects)
				{
					if (!TableUpgrade.KeyExists("UpdateAttributeValueDateTimes", project.ProjectNumber, aContext))
					{
						projectNumbersUpdateable.Add(project.ProjectNumber);
						projectIDsUpdateable.Add(project.ProjectID);
                    }
				}
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes.UpdateAttributeValueDateTimes", $"Updating AttributeValue DateTimes for OldProjektIds " + string.Join(",", projectNumbersUpdateable), null);

                var attributeValues = new List<AttributeValue>();
                // Pulls every value whose attribute has the DateTime type from the fourteen
                // attribute-value sets into one list. Each set is queried and materialised
                // separately, so the loop below edits tracked entities in memory.
                attributeValues.AddRange(aContext.ProjectAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.FolderAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.ReportCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.ReportAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.ReportItemAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.TaskItemAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.ImageCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.ImageAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.QRCodeAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.PlanCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.PlanAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.MarkerAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.CompanyAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());
                attributeValues.AddRange(aContext.EmployeeAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.DateTime).ToList());

                foreach (var attributeValue in attributeValues)
				{
					// Blank values and values that already match the ISO 8601 pattern are left as
					// they are. Only non-blank, off-pattern text is passed through
					// Attribute.ConvertAttributeDateToValue.
					if (!string.IsNullOrWhiteSpace(attributeValue.Value) && !GartetixConstant.RegexDateTimeFormatISO8601.IsMatch(attributeValue.Value))
					{
						attributeValue.Value = Attribute.ConvertAttributeDateToValue(attributeValue.Value);
                    }
                }

                if (aSetFixedFlag)
                {
                    // Queries each key again instead of reusing the list built above. A key is
                    // added only where none exists, so a project never gets a second key from this
                    // loop.
                    foreach (var project in projects)
                    {
                        if (!TableUpgrade.KeyExists("UpdateAttributeValueDateTimes", project.ProjectNumber, aContext))
                        {
                            TableUpgrade.AddKey("UpdateAttributeValueDateTimes", project.ProjectNumber, true, aContext);
                        }
                    }
                }
                // A single SaveChanges writes the converted values and the new keys together. If
                // an exception is thrown before this call, nothing from this run reaches the
                // database.
                aContext.SaveChanges();
				return true;
			}
			catch (Exception ex)
			{
				// Errors are logged and reported to the caller as false; they are not rethrown.
				StaticLogger.Log(ErrorLogLevel.ERROR, "XControllerFixes.UpdateAttributeValueDateTimes()", $"Error while updating AttributeValue DateTimes.", ex);
                return false;
            }
		}
		else
			return true;
	}

    /// <summary>
    /// Unlike the DateTime repair, this one always checks the old project's key and always writes
    /// per-project keys. Returns true when skipped or finished, and false when any step throws.
    /// </summary>
    private static bool UpdateReportItemImageLayoutSettings(int aOldProjektId, Entities aContext)
    {
        if (!TableUpgrade.KeyExists("UpdateReportItemImageLayoutSettings", aOldProjektId, aContext))
        {
            try
            {
                var projects = aContext.Projects.Where(s => !s.IsDeleted).ToList();
                var projectNumbersUpdateable = new List<int>();
                var projectIDsUpdateable = new List<int>();
                foreach (var project in projects)
                {
                    if (!TableUpgrade.KeyExists("UpdateReportItemImageLayoutSettings", project.ProjectNumber, aContext))
                    {
                        projectNumbersUpdateable.Add(project.ProjectNumber);
                        projectIDsUpdateable.Add(project.ProjectID);
                    }
                }
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes.UpdateReportItemImageLayoutSettings", $"Applying fix for Old-ProjectIDs: " + string.Join(",", projectNumbersUpdateable), null);

                // Sets ImageStandardWidth to 3 for report items that have more than one image with
                // width 2 and ImagePositionIsHeaderOrBeforeText of 0 or 1, in a folder of a listed
                // project. The outer WHERE matches only on ReportItemID, so every image row of
                // such an item changes. Example: an item with two qualifying width-2 images and
                // one width-1 image gets all three rows set to 3.
                string sqlCommand = string.Format("UPDATE ReportItemImages SET ImageStandardWidth = 3 WHERE ReportItemID in (SELECT ReportItemImages.ReportItemID FROM ReportItemImages JOIN ReportItems ON ReportItemImages.ReportItemID = ReportItems.ReportItemID JOIN Reports ON ReportItems.ReportID = Reports.ReportID JOIN ReportCollections ON Reports.ReportCollectionID = ReportCollections.ReportCollectionID JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE ImageStandardWidth = 2 AND (ImagePositionIsHeaderOrBeforeText = 1 OR ImagePositionIsHeaderOrBeforeText = 0) AND Folders.ProjectID in ({0}) GROUP BY ReportItemImages.ReportItemID HAVING Count(ReportItemImages.ReportItemID) > 1)", string.Join(",", projectIDsUpdateable));
                // The ID list is joined into the SQL text. With no projects left, the clause would
                // read IN (), which is not valid SQL, so both statements are skipped in that case.
                if (projectIDsUpdateable.Count > 0)
                    aContext.Database.ExecuteSqlCommand(sqlCommand);

                // Sets DefaultReportItemImagesPerRow to 3 on settings rows whose
                // ReportCollectionSettingID equals a ReportCollectionID found under a listed
                // project's folders.
                sqlCommand = string.Format("UPDATE ReportCollectionSettings SET DefaultReportItemImagesPerRow = 3 WHERE ReportCollectionSettingID in(SELECT ReportCollectionID FROM ReportCollections JOIN Folders ON ReportCollections.FolderID = Folders.FolderID WHERE Folders.ProjectID in ({0}))", string.Join(",", projectIDsUpdateable));
                if (projectIDsUpdateable.Count > 0)
                    aContext.Database.ExecuteSqlCommand(sqlCommand);

                // Keys are written only after both statements have run, with one SaveChanges per
                // project. By then the SQL updates have already executed against the database, so
                // a failure from the second statement onward leaves rows changed without keys, and
                // the next run repeats the updates for those projects.
                foreach (var projectNumberUpdatable in projectNumbersUpdateable)
                {
                    TableUpgrade.AddKey("UpdateReportItemImageLayoutSettings", projectNumberUpdatable, true, aContext);
                    aContext.SaveChanges();
                }

                return true;
            }
            catch (Exception ex)
            {
                StaticLogger.Log(ErrorLogLevel.ERROR, "XControllerFixes.UpdateReportItemImageLayoutSettings()", $"Error while updating ImageStandardWidth.", ex);
                return false;
            }
        }
        else
            return true;
    }

    /// <summary>
    /// The key is stored with a null number, so one key covers the whole database rather than one
    /// project. The method returns nothing in either case; a failure shows only in the log and in
    /// the missing key.
    /// </summary>
    public static void SettingMigrateAttributeValueOptionIDs(Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag)
    {
        if (!aCheckFixedFlag || !TableUpgrade.KeyExists("SettingMigrateAttributeValueOptionIDs", null, aContext))
        {
            StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", $"SettingMigrateAttributeValueOptionIDs", null);
            // All work, including the key, happens inside one transaction. The SaveChanges calls
            // below flush each set, but only the commit makes the changes permanent, and the
            // rollback in the catch undoes all fourteen sets together.
            using var transaction = aContext.Database.BeginTransaction();
            try
            {
                // Loads all option IDs once and shares this list with every body call below.
                List<int> attributeOptionIDs = aContext.AttributeOptions.Select(s => s.AttributeOptionID).ToList();

                // Only values of EditableList, FixedList and Pair attributes are migrated. Each
                // set is saved and logged before the next one is loaded.
                SettingMigrateAttributeValueOptionIDsBody(aContext.CompanyAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "CompanyAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.EmployeeAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "EmployeeAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.FolderAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "FolderAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ImageAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ImageAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ImageCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ImageCollectionAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.MarkerAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "MarkerAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.PlanAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "PlanAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.PlanCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "PlanCollectionAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ProjectAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ProjectAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.QRCodeAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "QRCodeAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ReportAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ReportAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ReportCollectionAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ReportCollectionAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.ReportItemAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges(); 
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "ReportItemAttributeValues Done!", null);

                SettingMigrateAttributeValueOptionIDsBody(aContext.TaskItemAttributeValues.Where(s => s.Attribute.AttributeDataType == AttributeDataType.EditableList || s.Attribute.AttributeDataType == AttributeDataType.FixedList || s.Attribute.AttributeDataType == AttributeDataType.Pair).ToList(), attributeOptionIDs);
                aContext.SaveChanges();
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes", "TaskItemAttributeValues Done!", null);

                // The key is added inside the transaction, so it is committed only together with
                // the migrated values.
                if (aSetFixedFlag)
                    TableUpgrade.AddKey("SettingMigrateAttributeValueOptionIDs", null, false, aContext);

                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes.PrepareTaskItemData", $"Committing Transaction.", null);
                aContext.CommitAndDispose(transaction);
                StaticLogger.Log(ErrorLogLevel.DEV, "XControllerFixes.PrepareTaskItemData", $"Transaction Committed.", null);
            }
            catch (Exception x)
            {
                // Rollback discards every SaveChanges made above in this transaction. The
                // exception is logged and not rethrown.
                transaction.Rollback();
                transaction.Dispose();
                StaticLogger.Log(ErrorLogLevel.ERROR, "XControllerFixes", "Cannot run fix SettingMigrateAttributeValueOptionIDs", x);
            }
        }
    }

    /// <summary>
    /// Sets AttributeOptionID to the parsed Value when Value is an integer that is also an existing
    /// option ID; Value itself is kept. Example: Value "17" with option 17 present sets
    /// AttributeOptionID to 17, while "Red", null, or "99" with no option 99 leave the row
    /// unchanged. List.Contains scans the whole ID list for each row.
    /// </summary>
    private static void SettingMigrateAttributeValueOptionIDsBody(IEnumerable<AttributeValue> aList,
        List<int> aAttributeOptionIDs)
    {
        foreach (var attributeValue in aList)
        {
            if (int.TryParse(attributeValue.Value, out int attributeValueInt) && aAttributeOptionIDs.Contains(attributeValueInt))
                attributeValue.AttributeOptionID = attributeValueInt;
        }
    }

    /// <summary>
    /// Opens and disposes its own context instead of taking one, and uses the fixed number 0 for
    /// its key. Returns false only when loading, compressing or saving throws, and true otherwise,
    /// including when the key already exists.
    /// </summary>
    public static bool CompressAllUserSettings()
    {
        using (var aContext = CurrentState.GetDefaultEntities(false))
        {
            if (!TableUpgrade.KeyExists("CompressAllUserSettings", 0, aContext))
            {
                try
                {
                    var users = aContext.Users.ToList();
                    foreach (var user in users)
                    {
                        // Compresses only settings that are non-blank and from which the
                        // LanguageType_User property can be read as a JObject. Text for which that
                        // read returns null is left as it is.
                        if (!string.IsNullOrWhiteSpace(user.Settings) && SettingsManager.GetPropertyFromJsonText<Newtonsoft.Json.Linq.JObject>(user.Settings, "LanguageType_User") != null)
                            user.Settings = user.Settings.CompressString();
                        // For the signed-in user, copies the stored text to CurrentUser whether or
                        // not it was compressed, so the in-memory settings match what SaveChanges
                        // writes.
                        if (user.UserID == CurrentUser.UserID)
                            CurrentUser.Settings = user.Settings;
                    }
                    aContext.SaveChanges();
                }
                catch(Exception ex)
                {
                    StaticLogger.Log(ErrorLogLevel.ERROR, "CompressAllUserSettings", "Error while compressing usersettings.", ex);
                    return false;
                }
                // Reached only when the save did not throw, so a failed run has no key and is
                // repeated next time.
                TableUpgrade.AddKey("CompressAllUserSettings", 0, true, aContext);
            }
        }
        return true;
    }
}
