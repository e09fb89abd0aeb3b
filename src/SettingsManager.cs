/*
 * Manages application settings kept both in a database table and in a per-user JSON string. A
 * lazily loaded, shared in-memory list mirrors the table. AddOrUpdateSetting and DeleteSetting
 * write through an Entities context and then refresh or trim that list, and the Get... lookups
 * read from it by the triple of category, group and name. User-level settings live in one JSON
 * object whose properties are keyed by setting name; each holds an object with SettingName,
 * SettingType, SettingCategory, SettingGroup, IsVisible, CreationDate and Value.
 * CheckUserSettingsOnStartUp adds missing entries, GetCurrentUserSettings turns them back into
 * Setting objects, and LoadStartUpSettings applies them to culture, UI and RightsManager state.
 * Many values are pipe-separated option lists in which the chosen option starts with '#'.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Data.Settings;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Data.Entity;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Gartetix.GartetixX.Data
{
	public static class SettingsManager
	{
		/// <summary>
		/// Shared cache of the settings table; null means not loaded yet. It is filled on first
		/// read of Settings or by InitializeSettings, replaced as a whole by AddOrUpdateSetting and
		/// shrunk in place by DeleteSetting, so every lookup in this class sees the same list
		/// object until the next replacement.
		/// </summary>
		private static List<Setting> _settings = null;
		public static List<Setting> Settings
		{
			// The first access opens a default context, reads all rows without change tracking and
			// disposes the context again; later accesses return the same cached list without
			// touching the database.
			get
			{
				if (_settings == null)
				{
					using (Entities context = CurrentState.GetDefaultEntities())
					{
						_settings = context.Settings.AsNoTracking().ToList();
					}
				}
				return _settings;
			}
		}

		/// <summary>
		/// Map from a language code (the XML "type" attribute) to its display text, built by
		/// LoadLocalisedLanguageDictionary and passed on to ProLocalization.
		/// </summary>
		public static Dictionary<string, string> LocalizedLanguagesNames;

		/// <summary>
		/// Lets a caller that already holds a context prime the cache. With aForceInitialize true
		/// the table is reread even when a list is cached; otherwise an existing list is returned
		/// unchanged and aContext is not queried.
		/// </summary>
		public static List<Setting> InitializeSettings(Entities aContext,bool aForceInitialize = false)
		{
			if (_settings == null || aForceInitialize ==true)
			{
				_settings = aContext.Settings.AsNoTracking().ToList();
			}
			return _settings;
		}

		#region JSonTools

		/// <summary>
		/// Converts a JSON text back to a JObject 
		/// </summary>
		/// <returns>JObject</returns>
		public static object JsonToObject(string jsonText)
		{
			// Blank input returns null without parsing, and text that fails to parse is logged and
			// also yields null, so callers cannot tell the two cases apart. The declared return
			// type is object, so callers cast the result with "as JObject".
			JObject jsonObject = null;
			if (!string.IsNullOrWhiteSpace(jsonText))
			{
				try
				{
					jsonObject = JObject.Parse(jsonText);
				}
				catch (Exception e)
				{
					StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error in JsonToObject(String jsonText)", e);
				}

				return jsonObject;
			}

			return null;
		}

		/// <summary>
		/// Parses any object to a JSON string representation
		/// </summary>
		public static string ObjectToJson(object _param)
		{
			// A JObject argument is copied into a new JObject before serializing; any other
			// non-null argument is handed to the JObject constructor as content. The result is
			// compact JSON from JsonConvert.SerializeObject, and null input returns null.
			JObject jsonObject = null;

			if (_param != null)
			{
				if (_param.GetType() != typeof(JObject))
				{
					jsonObject = new JObject(_param);
				}
				else
				{
					jsonObject = new JObject((JObject)_param);
				}

				return JsonConvert.SerializeObject(jsonObject);
			}

			return null;
		}

		/// <summary>
		/// Adds a property to a JSON text
		/// </summary>
		/// <param name="aJsonText">The base JSON text</param>
		/// <param name="aPropertyName">The name of the new property</param>
		/// <param name="aObj">an object of the type of the new property</param>
		/// <returns>Returns a JSON string with the added or updated property</returns>
		public static string AddPropertyToJsonText(string aJsonText, string aPropertyName, object aObj)
		{
			// A blank property name returns null at once, and a blank JSON text starts from an
			// empty object. Example: text {"a":1} with name "a" and value new int[0] gives {};
			// name "b" with value null leaves {"a":1}; name "b" with value 2 gives {"a":1,"b":2}.
			JObject jObject = null;

			if (!string.IsNullOrWhiteSpace(aPropertyName))
			{
				if (!string.IsNullOrWhiteSpace(aJsonText))
				{
					// json text is provided
					try
					{
						jObject = JObject.Parse(aJsonText);
					}
					catch (Exception e)
					{
						StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error in AddPropertyToJsonText(String jsonText, String propertyName, object obj)", e);
					}
				}
				else
				{
					jObject = new JObject();
				}

				// An existing property is overwritten with the new value, or removed when the
				// value is null or an empty array; UpdateJSonSettingLanguage relies on this to
				// clear LanguageType_User by passing null.
				if (jObject.Properties().Any(p => p.Name == aPropertyName))
				{
					if (aObj != null && !(aObj.GetType().IsArray && ((Array)aObj).Length == 0))
					{
						jObject[aPropertyName] = JToken.FromObject(aObj);
					}
					else
					{
						jObject.Remove(aPropertyName);
					}

				}
				else if (aObj != null)
				{
					jObject.Add(aPropertyName, JToken.FromObject(aObj));
				}

				// convert back to a json string
				return ObjectToJson(jObject);
			}

			return null;
		}

		/// <summary>
		/// Serializes the object as it is, unlike ObjectToJson, which first wraps its argument in a
		/// JObject.
		/// </summary>
		public static string CreateJsonFromObject(object aObj)
		{
			return JsonConvert.SerializeObject(aObj);
		}

		/// <summary>
		/// Expects a JSON array of objects with Item1 and Item2 string members, the shape Json.NET
		/// uses for Tuple&lt;string, string&gt;; parse errors are not caught here and reach the
		/// caller.
		/// </summary>
		public static List<Tuple<string, string>> GetTupleListFromJson(string aJson)
		{
			return JsonConvert.DeserializeObject<List<Tuple<string, string>>>(aJson);
		}

		/// <summary>
		/// Returns the value of a property in a JSON formatted text, In case of a error it will return 
		/// the given default value
		/// </summary>
		public static T GetPropertyFromJsonText<T>(string jsonText, string propertyName, T aDefault = default (T))
		{
			// Blank text or name, unparsable text (which is logged) and a missing property all
			// give aDefault. A present property is converted with ToObject<T>, and a failing
			// conversion is not caught, so it reaches the caller. Example: text
			// {"ShowWaitFormMotD":true} with T bool gives true, while text {} gives the default.
			JObject jsonObject = null;

			if (!string.IsNullOrWhiteSpace(jsonText) && !string.IsNullOrWhiteSpace(propertyName))
			{
				try
				{
					jsonObject = JObject.Parse(jsonText);
				}
				catch (Exception e)
				{
					StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error in GetPropertyFromJsonText<T>(String jsonText, String propertyName)", e);
					return aDefault;
				}

				if (jsonObject[propertyName] != null)
				{
					return jsonObject[propertyName].ToObject<T>();
				}
				
				return aDefault;
			}
			
			return aDefault;
		}

		/// <summary>
		/// Returns the value of a property in a JSON formatted object, In case of a error it will return 
		/// the given default value
		/// </summary>
		public static T GetPropertyFromJsonObject<T>(JObject jsonObject, string propertyName, T aDefault = default (T))
		{
			// Same rules as GetPropertyFromJsonText without the parsing step: a null object, a
			// blank name or a missing property give aDefault, and conversion errors propagate.
			if (jsonObject != null && !string.IsNullOrWhiteSpace(propertyName))
			{
				JToken property = jsonObject[propertyName];

				if (property != null)
				{
					return property.ToObject<T>();
				}
				
				return aDefault;
			}
			
			return aDefault;
		}

		/// <summary>
		/// Returns a Dictionary whit a string(property name) and a object(property Value) pair.
		/// Takes the first JSON object in a JSON text and searches for the first level properties in this object.
		/// </summary>
		public static Dictionary<string, object> GetPropertiesFormJsonText(string jsonText)
		{
			// Returns an empty dictionary for blank text and, because the null object is passed on
			// below, also for text that fails to parse.
			JObject jsonObject = null;

			if (!string.IsNullOrWhiteSpace(jsonText))
			{
				try
				{
					jsonObject = JObject.Parse(jsonText);
				}
				catch (Exception e)
				{
					StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error in GetPropertiesFormJsonText(String jsonText)", e);
				}

				return GetPropertiesFormJsonObject(jsonObject);
			}
			
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Returns a Dictionary whit a string(property name) and a object(property Value) pair.
		/// Goes through the first level of a JSON object and adds the first level properties to
		/// the resulting Dictionary.
		/// </summary>
		public static Dictionary<string, object> GetPropertiesFormJsonObject(JObject jsonObject)
		{
			// Only first-level properties are read, and each value is converted with
			// ToObject<object>(), so nested objects are not flattened. Entries are added in the
			// order of the object's properties.
			if (jsonObject != null)
			{
				IEnumerable<JProperty> properties = jsonObject.Properties();
				Dictionary<string, object> propertyDictionary = new Dictionary<string, object>();

				foreach (JProperty property in properties)
				{
					propertyDictionary.Add(property.Name, property.Value.ToObject<object>());
				}

				return propertyDictionary;
			}
			
			return new Dictionary<string, object>();
		}

		#endregion JSonTools

		/// <summary>
		/// Builds the category and group tree for the settings view from the cached global settings
		/// plus aUserSettings. The code keeps visible settings and drops those with AdminSetting
		/// true. In collab mode it also drops the Synchronizations category, and when hosting has
		/// Outlook off it drops two Outlook-related names. aUserIsAdmin decides whether names
		/// flagged by CheckIfAdminSetting appear.
		/// </summary>
		public static TreeListSource CreateSettingsDataSource(CurrentUserEnvironment aEnvironment, string[] aFilters, List<Setting> aUserSettings, bool aUserIsAdmin)
		{
			List<Setting> visibleSettings = Settings.Where(s => s.isVisible).ToList<Setting>();
			visibleSettings.RemoveAll(s => s.AdminSetting == true);

			if (aEnvironment.IsCollabMode)
			{
				visibleSettings.RemoveAll(s => s.SettingCategory == "Synchronizations");
			}

			if (!RightsManager.OutlookEnabledByHosting)
			{
				visibleSettings.RemoveAll(s => s.SettingName == "OutlookSyncSettingsForm");
				visibleSettings.RemoveAll(s => s.SettingName == "EmailClient_User_Login");
			}

			// User settings are appended only when visible and not already in the list.
			foreach (Setting setting in aUserSettings)
			{
				if (!visibleSettings.Contains(setting) && setting.isVisible)
				{
					visibleSettings.Add(setting);
				}
			}

			//Somit wird die General Category immer ganz oben sein
			for (int i = 0; i < visibleSettings.Count(); i++)
			{
				// Moves each General-group entry to the front: inserting at 0 shifts the original
				// to i + 1, which is then removed. Example: [A, G1, B, G2] becomes [G1, A, B, G2]
				// at i = 1 and [G2, G1, A, B] at i = 3, so General entries come first, in reverse
				// order.
				if (visibleSettings[i].SettingGroup == "General")
				{
					visibleSettings.Insert(0, visibleSettings[i]);
					visibleSettings.RemoveAt(i + 1);
				}
			}

			List<Setting> lsettings = new List<Setting>();
			// A null array, an empty array or a single empty string all mean no filter.
			if (aFilters == null || aFilters.Length == 0 || (aFilters.Length == 1 && aFilters[0] == string.Empty))
			{
				foreach (var setting in visibleSettings)
				{
					// The FullMode_Admin group never appears in the unfiltered view.
					if (setting.SettingGroup != "FullMode_Admin")
					{
						if ((!setting.SettingName.CheckIfAdminSetting() && setting.isVisible == true) || (setting.SettingName.CheckIfAdminSetting() && aUserIsAdmin != false && setting.isVisible == true))
						{
							// Checks first if the Name is part of a JSONString and returns all properties from the JSON
							if (setting.SettingName.checkIfJSonSetting() && setting.isVisible == true)
							{
								// Settings whose name passes checkIfJSonSetting are expanded. Each
								// first-level JSON property becomes its own row named group plus
								// key, with the property value as text and the other fields
								// copied. Example: group EmpLongName with value
								// {"Title":"#NormTi|BoldTi|NoTi"} yields a row named
								// EmpLongNameTitle.
								foreach (var jSetting in GetPropertiesFormJsonText(setting.Value))
								{
									lsettings.Add(new Setting()
									{
										SettingName = setting.SettingGroup + jSetting.Key,
										SettingCategory = setting.SettingCategory,
										SettingGroup = setting.SettingGroup,
										SettingType = setting.SettingType,
										isVisible = setting.isVisible,
										CreationDate = setting.CreationDate,
										DeletionDate = setting.DeletionDate,
										IsDeleted = setting.IsDeleted,
										SettingID = setting.SettingID,
										Value = jSetting.Value.ToString()
									});
								}
							}
							else { lsettings.Add(setting); }
						}
					}
				}

				// OrderBy is stable, so sorting by category keeps the General-first order inside
				// each category.
				lsettings = lsettings.OrderBy(s => s.SettingCategory).ToList();
			}
			else
			{
				// Each filter is a regular expression matched case-insensitively against the
				// localized text of the category, name or group, looked up through
				// ProLocalization.resMan. The Contains test skips a setting that an earlier filter
				// already added as itself. This branch has no FullMode_Admin group test.
				foreach (string filter in aFilters)
				{
					foreach (var setting in visibleSettings.Where(s => (s.SettingCategory != null && Regex.Match(Localization.ProLocalization.resMan.GetString(s.SettingCategory), filter, RegexOptions.IgnoreCase).Success || s.SettingName != null && Regex.Match(Localization.ProLocalization.resMan.GetString(s.SettingName), filter, RegexOptions.IgnoreCase).Success || s.SettingGroup != null && Regex.Match(Localization.ProLocalization.resMan.GetString(s.SettingGroup), filter, RegexOptions.IgnoreCase).Success) && !lsettings.Contains(s)))
					{
						if (!setting.SettingName.CheckIfAdminSetting() || (setting.SettingName.CheckIfAdminSetting() && aUserIsAdmin != false))
						{
							// Checks first if the Name is part of a JSONString and returns all properties from the JSON
							if (setting.SettingName.checkIfJSonSetting())
							{
								foreach (var jSetting in GetPropertiesFormJsonText(setting.Value))
								{
									lsettings.Add(new Setting()
									{
										SettingName = setting.SettingGroup + jSetting.Key,
										SettingCategory = setting.SettingCategory,
										SettingGroup = setting.SettingGroup,
										SettingType = setting.SettingType,
										isVisible = setting.isVisible,
										CreationDate = setting.CreationDate,
										DeletionDate = setting.DeletionDate,
										IsDeleted = setting.IsDeleted,
										SettingID = setting.SettingID,
										Value = jSetting.Value.ToString()
									});
								}
							}
							else
							{
								lsettings.Add(setting);
							}
						}

						// The list is re-sorted by category after every matched setting, so the
						// final order is by category.
						lsettings = lsettings.OrderBy(s => s.SettingCategory).ToList();

					}
				}
			}

			// The root node gets null for all three arguments; category nodes are created with it
			// as their first argument.
			TreeListSource settingsDataSource = new TreeListSource(null, null, null);

			foreach (var category in lsettings.Select(s => s.SettingCategory).Distinct())
			{
				// One node per distinct category, a null category included, using the category as
				// both key and caption.
				TreeListSource categoryLevel = new TreeListSource(settingsDataSource, new string[] { category }, category);

				if (category != null)
				{
					// Under each category, one node per distinct group found among that category's
					// rows, created with the category node as first argument.
					foreach (var subLevelName in lsettings.Where(s => s.SettingCategory == category).Select(s => s.SettingGroup).Distinct())
					{
						TreeListSource subLevelData = new TreeListSource(categoryLevel, new string[] { subLevelName }, subLevelName);
					}
				}
				else
				{
					// Rows without a category get their groups collected here by testing
					// SettingCategory == null directly.
					foreach (var subLevelName in lsettings.Where(s => s.SettingCategory == null).Select(s => s.SettingGroup).Distinct())
					{
						TreeListSource subLevelData = new TreeListSource(categoryLevel, new string[] { subLevelName }, subLevelName);
					}
				}
			}
			return settingsDataSource;
		}

		public static void DeleteSetting(Setting setting, Entities aContext = null)
		{
			if (setting != null)
			{
				// Uses aContext when given; otherwise it creates a default context and disposes it
				// at the end. A caller's context is left open for the caller to manage.
				Entities entities = null;

				if (aContext != null)
				{
					entities = aContext;
				}
				else
				{
					entities = CurrentState.GetDefaultEntities();
				}

				// Only settings with a positive SettingID are deleted. The row is looked up by ID,
				// removed and saved. Nothing happens when no row has that ID.
				if (setting.SettingID > 0)
				{
					Setting settingToRemove = entities.Settings.Find(setting.SettingID);
					if (settingToRemove != null)
					{
						entities.Settings.Remove(settingToRemove);
						entities.SaveChanges();

						// Also remove the setting from the global setting list
						Setting globalSetting = Settings.FirstOrDefault(se => se.SettingID == setting.SettingID);
						// After the database delete, the matching entry is also removed from the
						// cached list so that later lookups no longer find it.
						if (globalSetting != null)
						{
							Settings.Remove(globalSetting);
						}
					}
				}

				if (aContext == null)
				{
					entities.Dispose();
				}

			}
		}

		/// <summary>
		/// Finds the setting in the cached list by category, group and name and deletes it by its
		/// ID; no match does nothing.
		/// </summary>
		public static void DeleteSetting(string aCategory, string aGroup, string aName, Entities aContext = null)
		{
			Setting setting = Settings.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);
			if (setting != null)
			{
				DeleteSetting(setting, aContext);
			}
		}

		/// <summary>
		/// Convenience overload that opens its own default context and disposes it when done.
		/// </summary>
		public static void AddOrUpdateSetting(Setting setting)
		{
			using (Entities entities = CurrentState.GetDefaultEntities())
			{
				AddOrUpdateSetting(setting, entities);
			}
		}

		/// <summary>
		/// A positive SettingID is matched by ID, and every field, including category, group and
		/// name, is overwritten; if no row has that ID, nothing changes before the save. An ID of 0
		/// or less is matched by the category, group and name triple. An existing row then gets
		/// only its flags, type and values updated; otherwise the setting is inserted.
		/// </summary>
		public static void AddOrUpdateSetting(Setting setting, Entities aContext)
		{
			if (setting.SettingID > 0)
			{
				Setting existingSetting = aContext.Settings.Find(setting.SettingID);
				if (existingSetting != null)
				{
					existingSetting.IsDeleted = setting.IsDeleted;
					existingSetting.isVisible = setting.isVisible;
					existingSetting.SettingCategory = setting.SettingCategory;
					existingSetting.SettingGroup = setting.SettingGroup;
					existingSetting.SettingName = setting.SettingName;
					existingSetting.SettingType = setting.SettingType;
					existingSetting.Value = setting.Value;
					existingSetting.BinaryValue = setting.BinaryValue;	
					aContext.Settings.Attach(existingSetting);
					// Marking the entry Modified makes SaveChanges write every column of the row
					// rather than only detected changes.
					aContext.Entry(existingSetting).State = System.Data.Entity.EntityState.Modified;
				}
			}
			else
			{
				var existingSetting = aContext.Settings.FirstOrDefault(x => x.SettingCategory == setting.SettingCategory && x.SettingGroup == setting.SettingGroup && x.SettingName == setting.SettingName );
				if (existingSetting != null)
				{
					existingSetting.IsDeleted = setting.IsDeleted;
					existingSetting.isVisible = setting.isVisible;
					existingSetting.SettingType = setting.SettingType;
					existingSetting.Value = setting.Value;
					existingSetting.BinaryValue = setting.BinaryValue;
					aContext.Settings.Attach(existingSetting);
					aContext.Entry(existingSetting).State = System.Data.Entity.EntityState.Modified;
				}
				else 
				{
					// The helpers in this class create settings with SettingID 0, so they always
					// take this triple-matching path and update a stored row instead of
					// duplicating it.
					aContext.Settings.Add(setting);
				}
			}
			// SaveChanges runs on every path. Afterwards the cache is replaced by a fresh read of
			// the whole table through aContext, which is why the Settings.Any checks in
			// LoadStartUpSettings see rows created just before.
			aContext.SaveChanges();

			// Update in memory settings with latest values
			_settings = aContext.Settings.ToList<Setting>();
		}

		/// <summary>
		/// The value is compared in lower case: "True" or "TRUE" give true and "false" gives false.
		/// Anything else, such as "1" or "yes", gives aDefault, as does a missing setting.
		/// </summary>
		public static bool GetSettingsValueAsBool(string aCategory, string aGroup, string aName, bool aDefault)
		{
			Setting setting = Settings.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);

			if (setting != null)
			{
				string value = setting.Value.ToLower();

				if (value == "true")
				{
					return true;
				}
				else if (value == "false")
				{
					return false;
				}
			}

			return aDefault;
		}


		/// <summary>
		/// Only an exact eight-digit yyyyMMdd value parsed with the invariant culture is accepted;
		/// a value with separators or any other format gives aDefault.
		/// </summary>
		public static DateTime GetSettingsValueAsDateTime(string aCategory, string aGroup, string aName, DateTime aDefault)
		{
			Setting setting = Settings.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);

			DateTime dateTime;

			if (setting != null && DateTime.TryParseExact(setting.Value.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
			{
				return dateTime;
			}

			return aDefault;
		}

		/// <summary>
		/// Reads the cached global list and returns the Value of the first setting matching the
		/// triple.
		/// </summary>
		public static string GetSettingsValueAsString(string aCategory, string aGroup, string aName, string aDefault)
		{
			Setting setting = Settings.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);

			if (setting != null)
			{
				return setting.Value.ToString();
			}

			return aDefault;
		}

		/// <summary>
		/// Looks in the current user's JSON (RightsManager.CurrentUserSettings) instead of the
		/// global list. Each property whose value is an object is converted to a Setting, and the
		/// first one matching the triple supplies the Value. Empty or unparsable JSON gives
		/// aDefault.
		/// </summary>
		public static string GetSettingsValueAsString(string aCategory, string aGroup, string aName, string aDefault, bool aFullSettingsList)
		{
			string userSettingsString = RightsManager.CurrentUserSettings;
			JObject userSettingsObject = JsonToObject(userSettingsString) as JObject;
			List<Setting>userSettingsList = userSettingsObject == null ? new List<Setting>() : userSettingsObject.Properties().Where(p => p.Value.Type == JTokenType.Object).Select(p => p.Value.ToObject<Setting>()).ToList();
			Setting setting = userSettingsList.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);

			if (setting != null)
			{
				return setting.Value.ToString();
			}

			return aDefault;
		}

		/// <summary>
		/// Returns BinaryValue.ToString(); aDefault is returned both when no setting matches and
		/// when its BinaryValue is null.
		/// </summary>
		public static string GetSettingsBinaryValueAsString(string aCategory, string aGroup, string aName, string aDefault)
		{
			Setting setting = Settings.Find(s => s.SettingCategory == aCategory && s.SettingGroup == aGroup && s.SettingName == aName);

			if (setting != null)
			{
				if (setting.BinaryValue != null)
				{
					return setting.BinaryValue.ToString();
				}
				else
				{
					return aDefault;
				}
			}

			return aDefault;
		}

		#region ClientSettings

		/// <summary>
		/// Copies the setting's seven user-level fields into the object shape used throughout the
		/// user JSON, writing isVisible under the key IsVisible. It stores that object under the
		/// setting's name, replacing any existing entry. The updated JSON is the return value;
		/// reassigning the settings parameter has no effect outside.
		/// </summary>
		public static string UpdateJSonSettingString(Setting selectedSetting, string settings)
		{
			// converting the Setting  to a JSonObject
			JObject settingJson = new JObject();
			settingJson["SettingName"] = selectedSetting.SettingName;
			settingJson["SettingType"] = selectedSetting.SettingType.ToString();
			settingJson["SettingCategory"] = selectedSetting.SettingCategory;
			settingJson["SettingGroup"] = selectedSetting.SettingGroup;
			settingJson["IsVisible"] = selectedSetting.isVisible;
			settingJson["CreationDate"] = selectedSetting.CreationDate;
			settingJson["Value"] = selectedSetting.Value;

			return settings = SettingsManager.AddPropertyToJsonText(settings, selectedSetting.SettingName, settingJson);
		}
		/// <summary>
		/// Starts from placeholder settings that carry only a name, one per user setting shown in
		/// the view; the two under the collab check are left out in collab mode. A stored entry
		/// found in aSettings replaces its placeholder. A missing entry leaves the placeholder with
		/// a null Value and all other fields at their defaults.
		/// </summary>
		public static List<Setting> GetCurrentUserSettings(CurrentUserEnvironment aEnvironment, string aSettings)
		{
			List<JObject> jSettingsList = new List<JObject>();
			List<Setting> lSettings = new List<Setting>();

			lSettings.Add(new Setting()
			{
				SettingName = "LanguageType_User"
			});
			lSettings.Add(new Setting()
			{
				SettingName = "SkinStyle_User"
			});
			lSettings.Add(new Setting()
			{
				SettingName = "ToolTipShow_User"

			});
			lSettings.Add(new Setting()
			{
				SettingName = "AutoSpellCheck_User"

			});
			lSettings.Add(new Setting()
			{
				SettingName = "ProtocollViewZoomFactor_User"

			});

			if (!aEnvironment.IsCollabMode)
			{
				lSettings.Add(new Setting()
				{
					SettingName = "OpenReportItemInProtocollView_User"
				});

				lSettings.Add(new Setting()
				{
					SettingName = "StartUp_InitialTab_User"
				});
			}

			lSettings.Add(new Setting()
			{
				SettingName = "PV2_FlyoutPanel_CloseOnOuterClick_User"
			});

			foreach (Setting setting in lSettings)
			{
				// The lookup gives null for a missing name or unparsable JSON; null entries are
				// skipped in the loop below.
				jSettingsList.Add(GetPropertyFromJsonText<JObject>(aSettings, setting.SettingName));
			}

			foreach (JObject j in jSettingsList)
			{
				if (j != null)
				{
					bool isVisibleBool;

					// Only "true", in any letter case, counts as visible.
					if (j["IsVisible"].ToString().ToLower() == "true")
					{
						isVisibleBool = true;
					}
					else
					{
						isVisibleBool = false;
					}

					DateTime creationDateTime;

					// A missing or unparsable date falls back to the current local time.
					if (!DateTime.TryParse(j["CreationDate"].ToString(), out creationDateTime))
					{
						creationDateTime = DateTime.Now;
					}

					SettingType settingType;
					// Type names are compared in lower case; any name not listed, Form included,
					// becomes TextBox.
					switch (j["SettingType"].ToString().ToLower())
					{
						case "dropdown":
							settingType = SettingType.DropDown;
							break;
						case "textbox":
							settingType = SettingType.TextBox;
							break;
						case "checkbox":
							settingType = SettingType.CheckBox;
							break;
						case "radiogroup":
							settingType = SettingType.RadioGroup;
							break;
						case "label":
							settingType = SettingType.Label;
							break;
						default:
							settingType = SettingType.TextBox;
							break;
					}

					Setting setting = new Setting()
					{
						SettingName = j["SettingName"].ToString(),
						SettingType = settingType,
						SettingCategory = j["SettingCategory"].ToString(),
						SettingGroup = j["SettingGroup"].ToString(),
						isVisible = isVisibleBool,
						CreationDate = creationDateTime,
						Value = j["Value"].ToString()
					};

					// The parsed setting replaces the placeholder with the same name, so the
					// result keeps the order of the list built above rather than the JSON order.
					lSettings[lSettings.FindIndex(s => s.SettingName == setting.SettingName)] = setting;
				}
			}

			return lSettings;
		}
		/// <summary>
		/// Reads the language XML named by the LocalizationPathToLanguageXML resource, relative to
		/// the application base directory, or the English fallback file when that file is missing.
		/// Only language elements with exactly one attribute are kept, keyed by their type
		/// attribute. With a non-empty aAvailableDictionaryCultures only those codes are kept. Any
		/// failure, including a duplicate key in ToDictionary, is logged, and ProLocalization keeps
		/// its previous dictionary.
		/// </summary>
		public static void LoadLocalisedLanguageDictionary(string[] aAvailableDictionaryCultures = null)
		{
			// TrimEnd followed by one separator makes the path end with exactly one separator
			// whether or not BaseDirectory already had one.
			string startupPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;   // in einer eigenen AppDomain fehlt unter mono der Trenner am Ende
			XDocument doc = new XDocument();

			try
			{
				if (File.Exists(startupPath + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML")))
				{
					doc = XDocument.Load(startupPath + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML"));
				}
				else
				{
					//Fallback
					doc = XDocument.Load(startupPath + ProLocalization.resMan.GetString("LocalizationPathToFallbackEnXML"));
				}

				// if aAvailableDictionaryCultures is not null filter for the available cultures
				if (aAvailableDictionaryCultures != null && aAvailableDictionaryCultures.Any())
				{
					LocalizedLanguagesNames = new Dictionary<string, string>(aAvailableDictionaryCultures.Count());
					LocalizedLanguagesNames = doc.Descendants("language").Where(d => aAvailableDictionaryCultures.Contains(d.Attribute("type").Value) && d.Attributes().Count() == 1)
						.ToDictionary(d => d.Attribute("type").Value, d => d.Value);
				}
				else
				{
					LocalizedLanguagesNames = new Dictionary<string, string>();
					LocalizedLanguagesNames = doc.Root.Descendants("language").Where(d => d.Attributes().Count() == 1).ToDictionary(d => d.Attribute("type").Value, d => d.Value);
				}

				// ProLocalization receives the same dictionary instance, not a copy.
				ProLocalization.LocalizedLanguagesNames = LocalizedLanguagesNames;

			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "Localization", "Error LoadLocalisedLanguageDictionary() loading language.xml from " + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML"), e);
			}

		}

		/// <summary>
		/// Pairs a culture with its display text from the language XML. Setting LocalCode also
		/// records its Name in LocalCodeString, which UpdateJSonSettingLanguage compares against
		/// the selected code. Assigning null throws at value.Name.
		/// </summary>
		public class LocalLanguage
		{
			private string localCodeString;
			private CultureInfo localCode;
			public string LocalText { get; set; }
			public CultureInfo LocalCode
			{
				get { return localCode; }
				set
				{
					localCodeString = value.Name;
					localCode = value;
				}
			}
			public string LocalCodeString { get { return localCodeString; } }
		}

		/// <summary>
		/// Builds the list of selectable languages: English first, then one entry per subfolder of
		/// the application base directory whose name is a culture with a language element in the
		/// XML. When the main XML file is missing, the thread and default cultures switch to the
		/// fallback culture before the fallback file is read.
		/// </summary>
		public static List<LocalLanguage> ReadLanguageXML()
		{
			List<LocalLanguage> Language = new List<LocalLanguage>();	
			string DetLang;
			string startupPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;   // in einer eigenen AppDomain fehlt unter mono der Trenner am Ende
			XmlDocument doc = new XmlDocument();

			try
			{
				if (File.Exists(startupPath + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML")))
				{
					doc.Load(startupPath + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML"));
				}
				else
				{
					FallbackToBaseLanguage();
					doc.Load(startupPath + ProLocalization.resMan.GetString("LocalizationPathToFallbackEnXML"));
				}

			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "Localization", "Error readLanguageXML() loading language.xml from " + ProLocalization.resMan.GetString("LocalizationPathToLanguageXML"), e);
			}

			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("type", "urn:samples");
			XmlElement lXmlroot = doc.DocumentElement;
			string[] directories = Directory.GetDirectories(startupPath);
			// English is looked up directly and added before any folder is scanned, so it is the
			// first entry of the returned list.
			XmlNode lXmlselectedNode = lXmlroot.SelectSingleNode("descendant::language[@type='en']", ns);
			Language.Add(new LocalLanguage() { LocalCode = new System.Globalization.CultureInfo("en"), LocalText = lXmlselectedNode.InnerText });
			bool NotAllowed = false;

			foreach (string dir in directories)
			{
				try
				{
					NotAllowed = false;

					// Nine resource entries, LocalizationDoNotUseThisFolder0 to
					// LocalizationDoNotUseThisFolder8, name folders to skip; a folder whose path
					// equals the path built from any of them is not treated as a culture.
					for (int i = 0; i < 9; i++)
					{
						if (dir == string.Format(startupPath + "\\" + ProLocalization.resMan.GetString(string.Format("LocalizationDoNotUseThisFolder" + i))))
						{
							NotAllowed = true;
						}
					}
					if (NotAllowed == false)
					{
						// The folder name is parsed as a culture name; for example, a folder
						// "de-CH" gives "de-CH". A folder that is not a culture makes
						// GetCultureInfo throw; the catch below logs this and the folder is
						// skipped.
						DetLang = System.Globalization.CultureInfo.GetCultureInfo(new DirectoryInfo(dir).Name).ToString();
						// The XML element is looked up by the code that SplitLanguage(3, …)
						// returns; folders without a matching element are left out.
						lXmlselectedNode = lXmlroot.SelectSingleNode("descendant::language[@type='" + LanguageString.SplitLanguage(3, DetLang) + "']", ns);
						if (lXmlselectedNode != null)
						{
							Language.Add(new LocalLanguage() { LocalCode = new System.Globalization.CultureInfo(DetLang), LocalText = lXmlselectedNode.InnerText });
						}
					}
				}
				catch (Exception e)
				{
					StaticLogger.Log(ErrorLogLevel.Error, "ReadLanguageXML()", "Folder (" + (new DirectoryInfo(dir).Name) + ") is not a Culture, add this folder to LocalizationDoNotUseThisFolder - Language.resx", e);
				}
			}

			return Language;
		}

		/// <summary>
		/// Gets all available cultures and returns them as one string separated by |, e.g. Ελληνικά [el]|#German (Switzerland) [de-CH];
		/// the selected culture is marked with #
		/// </summary>
		private static string getSettingLanguageText(List<LocalLanguage> langList)
		{
			// The current UI culture's entry is shown with the culture's native name; the other
			// entries use their XML LocalText. If no entry matches the UI culture exactly, the
			// parent culture's entry gets the mark. Example: UI culture de-CH with only "Deutsch
			// [de]" listed marks that entry. Failing that, the "[en]" entry is marked. Errors are
			// logged, and whatever was built so far is still joined.
			List<String> obj = new List<string>();

			try
			{
				foreach (LocalLanguage local in langList)
				{
					if (Thread.CurrentThread.CurrentUICulture.Name == local.LocalCode.Name)
					{
						obj.Add("#" + local.LocalCode.NativeName + " [" + local.LocalCode?.ToString() + "]");
					}
					else
					{
						obj.Add(local.LocalText + " [" + local.LocalCode?.ToString() + "]");
					}
				}

				// set Standard Culture by UI Language or English if no UI Language is set
				// if not CultureInfo.CurrentUICulture.Name (de-CH) then validate if CultureInfo.CurrentUICulture.Parent.Name (de)
				if (!obj.Any(s => s.StartsWith("#")))
				{
					if (obj.Any(s => s.Contains("[" + Thread.CurrentThread.CurrentUICulture.Parent.Name + "]")))
					{
						int setLangIndexParent = obj.IndexOf(obj.FirstOrDefault(s => s.Contains("[" + Thread.CurrentThread.CurrentUICulture.Parent.Name + "]")));
						obj[setLangIndexParent] = "#" + obj[setLangIndexParent];
					}
					else
					{
						int setLangIndexEN = obj.IndexOf(obj.FirstOrDefault(s => s.Contains("[en]")));
						obj[setLangIndexEN] = "#" + obj[setLangIndexEN];
					}

				}

			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "Localization", "Error getSettingLanguageText()", e);
			}

			return string.Join("|", obj);
		}

		/// <summary>
		/// Writes the global LanguageType_Admin checkbox to the table; false.ToString() is "False",
		/// which the lower-case comparisons in this class read as false.
		/// </summary>
		private static void CreateResetLanguageSetting()
		{
			AddOrUpdateSetting(new Setting()
			{
				SettingName = "LanguageType_Admin",
				SettingType = SettingType.CheckBox,
				SettingCategory = "Languages",
				SettingGroup = "ResetLanguageData",
				isVisible = true,
				CreationDate = DateTime.Now,
				Value = false.ToString()
			});
		}

		/// <summary>
		/// Deletes every row in category Languages with raw SQL. The format fills {1} and {2} with
		/// the empty quote strings, so the table name is plain Settings. The statement bypasses the
		/// cached list, which keeps the deleted rows until something reloads it.
		/// </summary>
		public static void DeleteLanguageSettings()
		{

			string databaseSchemaQuote = "";
			string databaseQuote = "";

			CurrentState.GetDefaultDataStore();
			Entities context = CurrentState.GetDefaultEntities();
			if (context != null)
			{
				context.Database.ExecuteSqlCommand(string.Format("DELETE FROM {1}{2}Settings{2} WHERE [SettingCategory] = 'Languages'",
				"", databaseQuote, databaseSchemaQuote));
			}
		}

		/// <summary>
		/// Sets culture and UI culture to the specific culture named by the
		/// LocalizationCultureToFallbackEn resource, both as the default for new threads and for
		/// the current thread.
		/// </summary>
		private static void FallbackToBaseLanguage()
		{
			CultureInfo newCulture = CultureInfo.CreateSpecificCulture(ProLocalization.resMan.GetString("LocalizationCultureToFallbackEn"));
			CultureInfo.DefaultThreadCurrentCulture = newCulture;
			CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
			Thread.CurrentThread.CurrentCulture = newCulture;
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
		}

		/// <summary>
		/// Turns a choice from the language drop-down into the LanguageType_User entry of the user
		/// JSON, and a null choice removes that entry. Otherwise the code from SplitLanguage(1, …)
		/// is matched against LocalCodeString and becomes the current UI culture. A blank code
		/// switches to the fallback culture. So does an unmatched code: Find then returns null, the
		/// property access throws, and the catch falls back.
		/// </summary>
		public static string UpdateJSonSettingLanguage(string selectedValue, string settings)
		{
			Setting lsetting = new Setting();

			// Create a setting for the language if value selectedValue is not null
			if (selectedValue != null)
			{
				lsetting.SettingName = "LanguageType_User";
				lsetting.SettingType = SettingType.DropDown;
				lsetting.SettingCategory = "Languages";
				lsetting.SettingGroup = "General";
				lsetting.isVisible = true;
				lsetting.CreationDate = DateTime.Now;

				List<LocalLanguage> localList = ReadLanguageXML();
				selectedValue = LanguageString.SplitLanguage(1, selectedValue);
				try
				{
					if (!string.IsNullOrWhiteSpace(selectedValue))
					{
						Thread.CurrentThread.CurrentUICulture = localList.Find(x => x.LocalCodeString == selectedValue).LocalCode;
					}
					else
					{
						FallbackToBaseLanguage();
					}
				}
				catch (Exception e)
				{
					StaticLogger.Log(ErrorLogLevel.Error, "Localization", "Error UpdatingDBLanguage()", e);
					FallbackToBaseLanguage();
				}

				// The option list is rebuilt after the culture change so that the '#' mark follows
				// the new UI culture.
				List<LocalLanguage> allLocalisedLanguages = ReadLanguageXML();
				lsetting.Value = getSettingLanguageText(allLocalisedLanguages);
			}
			else
			{
				//either something went wrong or no setting exists yet, only clear it on the JSON either way
				return settings = SettingsManager.AddPropertyToJsonText(settings, "LanguageType_User", null);
			}
            
			// converting the Setting 'Language' to a JSonObject
			JObject jsonObj = new JObject();
			jsonObj["SettingName"] = lsetting.SettingName;
			jsonObj["SettingType"] = lsetting.SettingType.ToString();
			jsonObj["SettingCategory"] = lsetting.SettingCategory;
			jsonObj["SettingGroup"] = lsetting.SettingGroup;
			jsonObj["IsVisible"] = lsetting.isVisible;
			jsonObj["CreationDate"] = lsetting.CreationDate;
			jsonObj["Value"] = lsetting.Value;

			return settings = SettingsManager.AddPropertyToJsonText(settings, "LanguageType_User", jsonObj);
		}

		/// <summary>
		/// Takes the option starting with '#' from the SkinStyle_User value; for example,
		/// "Skin1|#Skin3|Skin4" gives "#Skin3". Splitting that on '#' gives ["", "Skin3"], and
		/// index 1 serves as a resource key whose text goes to the DevExpress default look and
		/// feel. First throws if no option is marked.
		/// </summary>
		public static void GetSkinStyle(List<Setting> userSettings)
		{
			Setting skinStyleSetting = userSettings.Find(x => x.SettingName == "SkinStyle_User");


			if (skinStyleSetting != null && skinStyleSetting.Value != null)
			{
				string valueList = skinStyleSetting.Value.Split('|').First(o => o.StartsWith("#"));
				DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(ProLocalization.resMan.GetString(Regex.Split(valueList, "#")[1]));
			}
		}

		#endregion ClientSettings

		#region EmplongnameSyntax

		/// <summary>
		/// Stores the four name parts as one JSON object in the global EmpLongName setting. Each
		/// value is a three-option list with '#' on the chosen option, as in the defaults seeded by
		/// LoadStartUpSettings.
		/// </summary>
		public static void CreateEmpLongNameSetting(string titleValue, string firstNameValue, string lastNameValue, string postTitleValue)
		{
			JObject settingJson = new JObject();
			settingJson["Title"] = titleValue;
			settingJson["FirstName"] = firstNameValue;
			settingJson["LastName"] = lastNameValue;
			settingJson["PostTitle"] = postTitleValue;

			AddOrUpdateSetting(new Setting()
			{
				SettingName = "EmpLongName_JSon_Admin",
				SettingType = SettingType.DropDown,
				SettingCategory = "MailSettings",
				SettingGroup = "EmpLongName",
				isVisible = false,
				CreationDate = DateTime.Now,
				Value = ObjectToJson(settingJson)
			});
		}

		/// <summary>
		/// Encodes the chosen option of each name part as one digit appended to
		/// StringTools.LongNameSetting. With null input the strings come from the cached
		/// EmpLongName setting's JSON values, in the order the dictionary enumerates them. At least
		/// four strings with three options each are required.
		/// </summary>
		public static void SetEmployeeLongNameSyntax(List<string> settingStrings)
		{
			if (settingStrings == null)
			{
				// FirstOrDefault().Value throws when no EmpLongName row exists;
				// LoadStartUpSettings seeds that row before calling this method.
				var settingsDict = GetPropertiesFormJsonText(Settings.Where(s => s.SettingGroup == "EmpLongName").FirstOrDefault().Value);
				settingStrings = new List<string>();

				foreach (var setting in settingsDict)
				{
					settingStrings.Add(setting.Value.ToString());
				}
			}

			StringTools.LongNameSetting = "";

			// Example: "#NormTi|BoldTi|NoTi", "NormFN|#BoldFN|NoFN", "#NormLN|BoldLN|NoLN" and
			// "NormPT|BoldPT|#NoPT" give "0102". A part with no '#' adds no digit.
			for (int i = 0; i < 4; i++)
			{
				// Get the 3 Options per name
				string[] currentStrings = settingStrings[i].Split('|');

				// find the # Symbol to identify the active setting.
				for (int u = 0; u < 3; u++)
				{
					if (currentStrings[u].StartsWith("#"))
					{
						StringTools.LongNameSetting += u.ToString();
					}
				}
			}
		}

		#endregion EmplongnameSyntax

		#region letterSalut

		/// <summary>
		/// Stores four salutation templates, keyed Male, Female, Neutral and Unknown, as one JSON
		/// object in the global LetterSalut setting.
		/// </summary>
		public static void CreateLetterSalutSetting(string maleSalut, string femaleSalut, string neutralSalut, string unknownSalut)
		{

			JObject settingJson = new JObject();
			settingJson["Male"] = maleSalut;
			settingJson["Female"] = femaleSalut;
			settingJson["Neutral"] = neutralSalut;
			settingJson["Unknown"] = unknownSalut;

			AddOrUpdateSetting(new Setting()
			{
				SettingName = "LetterSalutation_JSon_Admin",
				SettingType = SettingType.TextBox,
				SettingCategory = "MailSettings",
				SettingGroup = "LetterSalut",
				isVisible = false,
				CreationDate = DateTime.Now,
				LastModifiedDate = DateTime.Now,
				Value = ObjectToJson(settingJson)
			});
		}

		/// <summary>
		/// Picks the template whose key equals the Gender value's name, ignoring case. If the key
		/// is missing, FirstOrDefault yields a pair with a null Value and ToString throws. The
		/// catch then logs the error and returns the default resource text, the same text returned
		/// when no setting exists.
		/// </summary>
		public static string GetEmpLetterSalutationSyntax(Gender genderType)
		{
			try
			{
				var setting = Settings.Where(s => s.SettingName == "LetterSalutation_JSon_Admin").FirstOrDefault();

				if (setting != null)
				{
					var settingsDict = GetPropertiesFormJsonText(setting.Value).Where(s => s.Key.ToLower() == genderType.ToString().ToLower()).FirstOrDefault();
					return settingsDict.Value.ToString();
				}
				else
				{
					return Localization.ProLocalization.resMan.GetString("LetterSalutationDefaultUnknown");//"Dear Sir/Madam,";
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "GetEmpLetterSalutationSyntax(Gender gendertype)", "Unknown Error", e);
				return Localization.ProLocalization.resMan.GetString("LetterSalutationDefaultUnknown");//"Dear Sir/Madam,";
			}

		}

		/// <summary>
		/// Same lookup as the overload above; in the chosen template each '*' is then replaced by
		/// longName. Example: "Dear *," with "A. Example" gives "Dear A. Example,".
		/// </summary>
		public static string GetEmpLetterSalutationSyntax(Gender genderType, string longName)
		{
			try
			{
				var setting = Settings.Where(s => s.SettingName == "LetterSalutation_JSon_Admin").FirstOrDefault();

				if (setting != null)
				{
					var settingsDict = GetPropertiesFormJsonText(setting.Value).Where(s => s.Key.ToLower() == genderType.ToString().ToLower()).FirstOrDefault();
					return settingsDict.Value.ToString().Replace("*", longName);
				}
				else
				{
					return Localization.ProLocalization.resMan.GetString("LetterSalutationDefaultUnknown").Replace("*", longName); //"Dear Sir/Madam,";
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "GetEmpLetterSalutationSyntax(Gender gendertype, string longName)", "Unknown Error", e);
				return Localization.ProLocalization.resMan.GetString("LetterSalutationDefaultUnknown");//"Dear Sir/Madam,";
			}

		}

		#endregion letterSalut

		#region CoorServer

		/// <summary>
		/// Saves the server list as a JSON array in the global CoorServerList setting; the triple
		/// matches the stored row, so the previous list is replaced.
		/// </summary>
		public static void SaveCoorServerSettings(List<TConf_Server> newServerList)
		{
			AddOrUpdateSetting(new Setting()
			{
				SettingName = "CoorServerList_JSon_Admin",
				SettingType = SettingType.TextBox,
				SettingCategory = "CoorServerSettings",
				SettingGroup = "CoorServerList",
				isVisible = false,
				CreationDate = DateTime.Now,
				LastModifiedDate = DateTime.Now,
				Value = Newtonsoft.Json.JsonConvert.SerializeObject(newServerList)
			});
		}
		#endregion CoorServer

		#region startUp

		/// <summary>
		/// Applies the parsed user settings from GetCurrentUserSettings to the running process,
		/// then seeds missing global rows. Each AddOrUpdateSetting reloads the cache, so the later
		/// Settings.Any checks see rows created just before.
		/// </summary>
		public static void LoadStartUpSettings(List<Setting> lUserSettings)
		{
			Setting languageSetting = lUserSettings.Find(x => x.SettingName == "LanguageType_User");

			if (languageSetting != null && languageSetting.Value != null)
			{
				// Takes the marked option; for example, "English [en]|#Deutsch [de]" gives
				// "#Deutsch [de]", and with no mark "English [en]" is used. SplitLanguage(1, …)
				// yields the culture name, and the specific culture becomes both the default and
				// the current-thread culture.
				string[] langauges = languageSetting.Value.Split('|');
				string setLanguage = "English [en]";
				setLanguage = langauges.Any(o => o.StartsWith("#")) ? langauges.First(o => o.StartsWith("#")) : setLanguage;
				//Remve the # from the Language to Choose the right Language
				setLanguage = LanguageString.SplitLanguage(1, setLanguage);
				CultureInfo newCulture = CultureInfo.CreateSpecificCulture(setLanguage);
				CultureInfo.DefaultThreadCurrentCulture = newCulture;
				CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
				Thread.CurrentThread.CurrentCulture = newCulture;
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
			}

			// Get the ToolTipShow Settings and setting the tooltip Settings bool
			Setting toolTipSetting = lUserSettings.Find(x => x.SettingName == "ToolTipShow_User");

			if (toolTipSetting != null && toolTipSetting.Value != null)
			{
				// Only "true", in any letter case, turns tooltips on; any other value turns them
				// off, and a missing setting leaves them as they are.
				if (toolTipSetting.Value.ToLower() == "true")
				{
					ProLocalization.TTController.Active = true;
				}
				else
				{
					ProLocalization.TTController.Active = false;
				}
			}

			// Setting ZoomFactor settings from the base rtf doc settings
			Setting zoomSetting = lUserSettings.Find(x => x.SettingName == "ProtocollViewZoomFactor_User");

			if (zoomSetting != null && zoomSetting.Value != null)
			{
				float zoomFactor = 1;
				// float.TryParse sets zoomFactor to 0 when parsing fails, so the initial 1 does
				// not survive an unparsable value; parsing uses the culture set just above.
				float.TryParse(zoomSetting.Value, out zoomFactor);
				RightsManager.UserProtocollViewZoomFactor = zoomFactor;
			}

			// Read straight from the raw user JSON rather than lUserSettings; a missing property
			// gives false, and the result is stored in HideWaitFormMotD.
			bool showWaitFormMotDBool = GetPropertyFromJsonText<bool>(RightsManager.CurrentUserSettings, "ShowWaitFormMotD", false);

			RightsManager.UserEnvironment.HideWaitFormMotD = showWaitFormMotDBool;

			// Defaults to true when the setting is absent; a present value other than "true" gives
			// false.
			bool closeFlyoutPanelOnOuterClickBool = true;
			Setting closeFlyoutPanelOnOuterClick = lUserSettings.Find(x => x.SettingName == "PV2_FlyoutPanel_CloseOnOuterClick_User");

			if (closeFlyoutPanelOnOuterClick != null && closeFlyoutPanelOnOuterClick.Value != null)
			{
				if (closeFlyoutPanelOnOuterClick.Value.ToLower() == "true")
				{
					closeFlyoutPanelOnOuterClickBool = true;
				}
				else
				{
					closeFlyoutPanelOnOuterClickBool = false;
				}
			}

			RightsManager.CloseFlyoutPanelOnOuterClick = closeFlyoutPanelOnOuterClickBool;

			//Initialise the AutoSpellChecker
			CurrentSettings.AutoSpellChecker = true;
			// Spell checking stays on unless the value is "false" in any letter case.
			Setting spellCheckerSetting = lUserSettings.Find(x => x.SettingName == "AutoSpellCheck_User");

			if (spellCheckerSetting != null && spellCheckerSetting.Value != null)
			{
				if (spellCheckerSetting.Value.ToLower() == "false")
				{
					CurrentSettings.AutoSpellChecker = false;
				}
			}

			try
			{
				// A missing setting, or any value other than "false", keeps
				// UsePV2InsteadOfLegacyEditor true.
				Setting ReportItemClickOpenSetting = lUserSettings.Find(x => x.SettingName == "OpenReportItemInProtocollView_User");

				if (ReportItemClickOpenSetting != null && ReportItemClickOpenSetting.Value != null)
				{
					if (ReportItemClickOpenSetting.Value.ToLower() == "false")
					{
						RightsManager.UsePV2InsteadOfLegacyEditor = false;
					}
					else
					{
						RightsManager.UsePV2InsteadOfLegacyEditor = true;
					}
				}
				else
				{
					RightsManager.UsePV2InsteadOfLegacyEditor = true;
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error CheckUserSettingsOnStartUp() - ReportItemClickOpenSetting", e);
			}

			try
			{
				// Missing gives NotSet, "false" gives AddressMainProject, and any other value
				// gives AddressMainProject_Cockpit.
				Setting initialStartUpTab = lUserSettings.Find(x => x.SettingName == "StartUp_InitialTab_User");

				if (initialStartUpTab != null && initialStartUpTab.Value != null)
				{
					if (initialStartUpTab.Value.ToLower() == "false")
					{
						RightsManager.StartUp_InitialTab = StartUp_InitialTab.AddressMainProject;
					}
					else
					{
						RightsManager.StartUp_InitialTab = StartUp_InitialTab.AddressMainProject_Cockpit;
					}
				}
				else
				{
					RightsManager.StartUp_InitialTab = StartUp_InitialTab.NotSet;
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error CheckUserSettingsOnStartUp() - Initial StartUpTab", e);
			}

			// Seeded with option 0 marked for every part, which the SetEmployeeLongNameSyntax call
			// below turns into "0000"; the row must exist before that call reads it.
			if (!Settings.Any(s => s.SettingGroup == "EmpLongName"))
			{
				CreateEmpLongNameSetting("#NormTi|BoldTi|NoTi", "#NormFN|BoldFN|NoFN", "#NormLN|BoldLN|NoLN", "#NormPT|BoldPT|NoPT");
			}

			if (!Settings.Any(s => s.SettingGroup == "LetterSalut"))
			{
				CreateLetterSalutSetting(ProLocalization.resMan.GetString("LetterSalutationDefaultMale"),
																 ProLocalization.resMan.GetString("LetterSalutationDefaultFemale"),
																 ProLocalization.resMan.GetString("LetterSalutationDefaultNeutral"),
																 ProLocalization.resMan.GetString("LetterSalutationDefaultUnknown"));
			}

			// Null makes the method read the stored EmpLongName row instead of a passed list.
			SettingsManager.SetEmployeeLongNameSyntax(null);

			// creating Coor Synchronization form setting if not existing already
			if (!Settings.Any(s => s.SettingGroup == "CoorSyncForm"))
			{
				// The following blocks add form-type rows for the settings view only when their
				// group is absent, so repeated start-ups do not add duplicates.
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.Form,
					SettingCategory = "Synchronizations",
					SettingGroup = "CoorSyncForm",
					SettingName = "CoorSyncForm",
					isVisible = true,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}

			// creating Outlook Synchronization form setting if not existing already
			if (!Settings.Any(s => s.SettingGroup == "OutlookSyncSettingsForm"))
			{
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.Form,
					SettingCategory = "Synchronizations",
					SettingGroup = "OutlookSyncSettingsForm",
					SettingName = "OutlookSyncSettingsForm",
					isVisible = true,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}


			// creating Access Synchronization form setting if not existing already
			if (!Settings.Any(s => s.SettingGroup == "AccessSyncSettingsForm"))
			{
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.Form,
					SettingCategory = "Synchronizations",
					SettingGroup = "AccessSyncSettingsForm",
					SettingName = "AccessSyncSettingsForm",
					isVisible = true,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}

			// creating Sql Synchronization form setting
			if (!Settings.Any(s => s.SettingGroup == "SQLSyncSettingsForm"))
			{
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.Form,
					SettingCategory = "Synchronizations",
					SettingGroup = "SQLSyncSettingsForm",
					SettingName = "SQLSyncSettingsForm",
					isVisible = true,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}

			// creating EmailClient_User_Login form setting if not existing already
			if (!Settings.Any(s => s.SettingGroup == "EmailClient_User_Login"))
			{
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.Form,
					SettingCategory = "Emailing",
					SettingGroup = "General",
					SettingName = "EmailClient_User_Login",
					isVisible = true,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}

			// This block tests SettingName rather than SettingGroup; both are FullMode_Admin in
			// the row it creates.
			if (!Settings.Any(s => s.SettingName == "FullMode_Admin"))
			{
				AddOrUpdateSetting(new Setting()
				{
					SettingType = SettingType.CheckBox,
					SettingCategory = "Security",
					SettingGroup = "FullMode_Admin",
					SettingName = "FullMode_Admin",
					isVisible = false,
					CreationDate = DateTime.Now,
					LastModifiedDate = DateTime.Now,
					Value = true.ToString()
				});
			}
		}
		#endregion startUp

		#region settingsReset

		/// <summary>
		/// Checks the user JSON for eight user settings and adds a default entry for each one
		/// missing. The return value tells the caller whether anything was added and must be saved.
		/// The language, skin, tooltip, spell-check and report-item blocks log errors and carry on.
		/// The email, zoom and flyout blocks log and rethrow.
		/// </summary>
		public static bool CheckUserSettingsOnStartUp(string lUserSettingsString, out string lNewUserSettings)
		{
			// The out value starts as the input, so an unchanged result is the original string.
			lNewUserSettings = lUserSettingsString;
			bool isValueChanged = false;

			#region LanguageSetting
			try
			{
				//check for LanguageSetting
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "LanguageType_User") == null)
				{
					// A missing language entry also writes the global reset flag and forces the
					// fallback culture first, so getSettingLanguageText below marks that culture,
					// its parent or English as the default choice.
					isValueChanged = true;
					// CreateResetLanguageSetting
					CreateResetLanguageSetting();

					// CreateDefaultLanguageSetting
					FallbackToBaseLanguage();
					List<LocalLanguage> lAvailableLanguageDictionaries = ReadLanguageXML();

					Setting lLanguageDefaultSetting = new Setting()
					{
						SettingName = "LanguageType_User",
						SettingType = SettingType.DropDown,
						SettingCategory = "Languages",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
					};

					lLanguageDefaultSetting.Value = SettingsManager.getSettingLanguageText(lAvailableLanguageDictionaries);

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lLanguageDefaultSetting.SettingName;
					d["SettingType"] = lLanguageDefaultSetting.SettingType.ToString();
					d["SettingCategory"] = lLanguageDefaultSetting.SettingCategory;
					d["SettingGroup"] = lLanguageDefaultSetting.SettingGroup;
					d["IsVisible"] = lLanguageDefaultSetting.isVisible;
					d["CreationDate"] = lLanguageDefaultSetting.CreationDate;
					d["Value"] = lLanguageDefaultSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "LanguageType_User", d);
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default Language Setting, using Fallback.", e);
				FallbackToBaseLanguage();
			}
			#endregion LanguageSetting

			#region SkinStyleSettings
			try
			{
				//check for SkinSettings
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "SkinStyle_User") == null)
				{
					isValueChanged = true;
					// The first skin option carries the '#' mark, so it is the preselected skin.
					Setting lSkinDefaultSetting = new Setting()
					{
						SettingName = "SkinStyle_User",
						SettingType = SettingType.DropDown,
						SettingCategory = "UserApp",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = "#Skin1|Skin2|Skin3|Skin4|Skin5|Skin6|Skin7|Skin8|Skin9|Skin10|Skin11|Skin12"
					};

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lSkinDefaultSetting.SettingName;
					d["SettingType"] = lSkinDefaultSetting.SettingType.ToString();
					d["SettingCategory"] = lSkinDefaultSetting.SettingCategory;
					d["SettingGroup"] = lSkinDefaultSetting.SettingGroup;
					d["IsVisible"] = lSkinDefaultSetting.isVisible;
					d["CreationDate"] = lSkinDefaultSetting.CreationDate;
					d["Value"] = lSkinDefaultSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "SkinStyle_User", d);
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default SkinStyle - Using DefaultSkinsStyle", e);
				DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(ProLocalization.resMan.GetString("DefaultSkinsStyle"));
			}
			#endregion SkinStyleSettings

			#region ToolTipShow
			try
			{
				//check for ToolTipSetting
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "ToolTipShow_User") == null)
				{
					isValueChanged = true;
					Setting lToolTipDefaultSetting = new Setting()
					{
						SettingName = "ToolTipShow_User",
						SettingType = SettingType.CheckBox,
						SettingCategory = "UserApp",
						SettingGroup = "ToolTipShow",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = true.ToString()
					};

					// Tooltips are switched on at once, matching the default value being stored.
					ProLocalization.TTController.Active = true;

					// Converting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lToolTipDefaultSetting.SettingName;
					d["SettingType"] = lToolTipDefaultSetting.SettingType.ToString();
					d["SettingCategory"] = lToolTipDefaultSetting.SettingCategory;
					d["SettingGroup"] = lToolTipDefaultSetting.SettingGroup;
					d["IsVisible"] = lToolTipDefaultSetting.isVisible;
					d["CreationDate"] = lToolTipDefaultSetting.CreationDate;
					d["Value"] = lToolTipDefaultSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "ToolTipShow_User", d);
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default ToolTipShow - Using Active = true", e);
				ProLocalization.TTController.Active = true;
			}
			#endregion ToolTipShow

			#region AutoSpellCheck
			try
			{
				//check For AutoSpellChecker
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "AutoSpellCheck_User") == null)
				{
					isValueChanged = true;
					Setting lSpellCheckerSetting = new Setting()
					{
						SettingName = "AutoSpellCheck_User",
						SettingType = SettingType.CheckBox,
						SettingCategory = "Languages",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = true.ToString()
					};

					lSpellCheckerSetting.Value = true.ToString();

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lSpellCheckerSetting.SettingName;
					d["SettingType"] = lSpellCheckerSetting.SettingType.ToString();
					d["SettingCategory"] = lSpellCheckerSetting.SettingCategory;
					d["SettingGroup"] = lSpellCheckerSetting.SettingGroup;
					d["IsVisible"] = lSpellCheckerSetting.isVisible;
					d["CreationDate"] = lSpellCheckerSetting.CreationDate;
					d["Value"] = lSpellCheckerSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "AutoSpellCheck_User", d);
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default AutoSpellChecker - No Default Set", e);
			}
			#endregion AutoSpellCheck

			#region OpenReportItemInProtocollView
			try
			{
				//check for ReportItemClickOpenSetting
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "OpenReportItemInProtocollView_User") == null)
				{
					isValueChanged = true;
					Setting lReportItemClickOpenSetting = new Setting()
					{
						SettingName = "OpenReportItemInProtocollView_User",
						SettingType = SettingType.CheckBox,
						SettingCategory = "UserApp",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = true.ToString()
					};

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lReportItemClickOpenSetting.SettingName;
					d["SettingType"] = lReportItemClickOpenSetting.SettingType.ToString();
					d["SettingCategory"] = lReportItemClickOpenSetting.SettingCategory;
					d["SettingGroup"] = lReportItemClickOpenSetting.SettingGroup;
					d["IsVisible"] = lReportItemClickOpenSetting.isVisible;
					d["CreationDate"] = lReportItemClickOpenSetting.CreationDate;
					d["Value"] = lReportItemClickOpenSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "OpenReportItemInProtocollView_User", d);
				}
			}
			catch (Exception e)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default OpenOldReportItemEditorOnDoubleClick_User - No Default Set", e);
			}
			#endregion OpenReportItemInProtocollView

			#region EmailClient
			try
			{
				//check for EmailClientSetting
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "EmailClient_User") == null)
				{
					isValueChanged = true;
					//EmailClient Setting
					string emailClientsetting = "#NoClient|MicrosoftOutlook|IBMLotusNotes|Groupwise|WindowsLive|EMLFile";

					try
					{
						// The default value of the registry key HKLM\SOFTWARE\Clients\Mail
						// preselects the matching option. A name not mapped to another option
						// keeps NoClient. Registry errors are logged and the NoClient default is
						// kept.
						RegistryKey localMachine = Registry.LocalMachine;
						if (localMachine != null)
						{
							RegistryKey key = localMachine.OpenSubKey(@"SOFTWARE\Clients\Mail");
							if (key != null)
							{
								string emailClientsettingString = (string)key.GetValue("");
								if (!string.IsNullOrWhiteSpace(emailClientsettingString))
								{
									if (emailClientsettingString == "Microsoft Outlook")
									{
										emailClientsetting = "NoClient|#MicrosoftOutlook|IBMLotusNotes|Groupwise|WindowsLive|EMLFile";
									}
									else if (emailClientsettingString == "Lotus Notes")
									{
										emailClientsetting = "NoClient|MicrosoftOutlook|#IBMLotusNotes|Groupwise|WindowsLive|EMLFile";
									}
									else if (emailClientsettingString == "Groupwise")
									{
										emailClientsetting = "NoClient|MicrosoftOutlook|IBMLotusNotes|#Groupwise|WindowsLive|EMLFile";
									}
									else if (emailClientsettingString == "David")
									{
										emailClientsetting = "#NoClient|MicrosoftOutlook|IBMLotusNotes|Groupwise|WindowsLive|EMLFile";
									}
									else if (emailClientsettingString == "WindowsLive")
									{
										emailClientsetting = "NoClient|MicrosoftOutlook|IBMLotusNotes|Groupwise|#WindowsLive|EMLFile";
									}
								}
							}
						}

					}
					catch (Exception e)
					{
						StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating Default EmailSetting from Registry - Using Default NoClient", e);
					}

					Setting lEmailClientSetting = new Setting()
					{
						SettingName = "EmailClient_User",
						SettingType = SettingType.DropDown,
						SettingCategory = "Emailing",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = emailClientsetting
					};

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lEmailClientSetting.SettingName;
					d["SettingType"] = lEmailClientSetting.SettingType.ToString();
					d["SettingCategory"] = lEmailClientSetting.SettingCategory;
					d["SettingGroup"] = lEmailClientSetting.SettingGroup;
					d["IsVisible"] = lEmailClientSetting.isVisible;
					d["CreationDate"] = lEmailClientSetting.CreationDate;
					d["Value"] = lEmailClientSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "EmailClient_User", d);
				}
			}
			catch (Exception)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager.CheckUserSettingsOnStartUp()", "Error Reading/Creating EmailClientSetting", null);
				throw;
			}
			#endregion EmailClient

			#region ProtocollViewStandardscalingfactor
			try
			{
				//check For ProtocollViewStandardscalingfactor
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "ProtocollViewZoomFactor_User") == null)
				{
					isValueChanged = true;
					// CreateDefaultl zoomsetting in User
					Setting lProtocollViewStandardscalingfactorSetting = new Setting()
					{
						SettingName = "ProtocollViewZoomFactor_User",
						SettingType = SettingType.DropDown,
						SettingCategory = "ProtocollView",
						SettingGroup = "General",
						isVisible = false,
						CreationDate = DateTime.Now
					};

					// Zoom defaults to "1", which LoadStartUpSettings parses as factor 1; this
					// entry is hidden from the settings view.
					lProtocollViewStandardscalingfactorSetting.Value = "1";

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = lProtocollViewStandardscalingfactorSetting.SettingName;
					d["SettingType"] = lProtocollViewStandardscalingfactorSetting.SettingType.ToString();
					d["SettingCategory"] = lProtocollViewStandardscalingfactorSetting.SettingCategory;
					d["SettingGroup"] = lProtocollViewStandardscalingfactorSetting.SettingGroup;
					d["IsVisible"] = lProtocollViewStandardscalingfactorSetting.isVisible;
					d["CreationDate"] = lProtocollViewStandardscalingfactorSetting.CreationDate;
					d["Value"] = lProtocollViewStandardscalingfactorSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "ProtocollViewZoomFactor_User", d);
				}
			}
			catch (Exception)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error CheckUserSettingsOnStartUp() - ProtocollViewZoomFactor", null);
				throw;
			}
			#endregion ProtocollViewStandardscalingfactor

			try
			{
				//check for FlyoutPanel_CloseOnOuterClick
				if (GetPropertyFromJsonText<JObject>(lUserSettingsString, "PV2_FlyoutPanel_CloseOnOuterClick_User") == null)
				{
					isValueChanged = true;
					Setting CloseFlyoutPanelOnOuterClickSetting = new Setting()
					{
						SettingName = "PV2_FlyoutPanel_CloseOnOuterClick_User",
						SettingType = SettingType.CheckBox,
						SettingCategory = "UserApp",
						SettingGroup = "General",
						isVisible = true,
						CreationDate = DateTime.Now,
						Value = true.ToString()
					};

					// COnverting the Default Settings to a JObject
					JObject d = new JObject();
					d["SettingName"] = CloseFlyoutPanelOnOuterClickSetting.SettingName;
					d["SettingType"] = CloseFlyoutPanelOnOuterClickSetting.SettingType.ToString();
					d["SettingCategory"] = CloseFlyoutPanelOnOuterClickSetting.SettingCategory;
					d["SettingGroup"] = CloseFlyoutPanelOnOuterClickSetting.SettingGroup;
					d["IsVisible"] = CloseFlyoutPanelOnOuterClickSetting.isVisible;
					d["CreationDate"] = CloseFlyoutPanelOnOuterClickSetting.CreationDate;
					d["Value"] = CloseFlyoutPanelOnOuterClickSetting.Value;

					lUserSettingsString = AddPropertyToJsonText(lUserSettingsString, "PV2_FlyoutPanel_CloseOnOuterClick_User", d);
				}
			}
			catch (Exception)
			{
				StaticLogger.Log(ErrorLogLevel.Error, "SettingsManager", "Error CheckUserSettingsOnStartUp() - ProtocollViewZoomFactor", null);
				throw;
			}


			// Only an amended string is written back; otherwise the out value stays as set at the
			// start.
			if (isValueChanged)
			{
				lNewUserSettings = lUserSettingsString;
			}

			return isValueChanged;
		}

		/// <summary>
		/// Returns NoClient unless hosting enables Outlook. The EmailClient_User entry is read
		/// straight into a Setting, and its first '#' option is mapped to a client.
		/// </summary>
		public static EmailClients GetEmailClientByCurrentUserSetting()
		{

			// setting dfault to NoClient
			EmailClients emailClient = EmailClients.NoClient;

			if (RightsManager.OutlookEnabledByHosting)
			{
				Setting emailClientsetting = GetPropertyFromJsonText<Setting>(RightsManager.CurrentUserSettings, "EmailClient_User");

				if (emailClientsetting != null)
				{
					// Example: a value ending in "|#EMLFile" gives EMLFile, while "#WindowsLive",
					// "#NoClient" or no marked option give NoClient.
					string emailClientString = emailClientsetting.Value.Split('|').FirstOrDefault(s => s.StartsWith("#"));

					if (emailClientString == "#MicrosoftOutlook")
					{
						emailClient = EmailClients.MicrosoftOutlook;
					}
					else if (emailClientString == "#IBMLotusNotes")
					{
						emailClient = EmailClients.IBMLotus;
					}
					else if (emailClientString == "#Groupwise")
					{
						emailClient = EmailClients.Groupwise;
					}
					else if (emailClientString == "#EMLFile")
					{
						emailClient = EmailClients.EMLFile;
					}
					else
					{
						emailClient = EmailClients.NoClient;
					}
				}
			}

			return emailClient;
		}

		#endregion settingsReset
	}
}
