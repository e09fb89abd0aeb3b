/*
 * Holds process-wide user, rights and application-mode state in static members and answers whether
 * the current user may perform a central action or act on a project or report collection. Loading
 * runs from LoadCurrentUserRights or LoadWebUserRights through XControllerDataLoad.GetUser into
 * LoadDefaultUser, which fills the shared DefaultUser, DefaultProjectRights and
 * DefaultCollectionRights that the default fallbacks read. Right checks go through
 * GetCurrentCentralRight or GetCurrentUserRight: offline, licence and lock gates come first, then
 * user and group values are merged with the user value winning, and only when both are unset does
 * the default user decide. Exceptions caught during either check are logged and turn the answer
 * into false. Other properties derive attachment, print-storage and offline-mode behaviour from
 * settings, the data store type and files under the application data folder.
 */
using System.Data.SqlClient;
using System.Drawing;

using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
	/// <summary>
	/// Central location for all User- and Group based Rights.
	/// </summary>
	public static class RightsManager
	{
		#region Fields

		/// <summary>
		/// Backing field for DefaultUser; while it is null, every read of DefaultUser opens a
		/// context and runs LoadDefaultUser again.
		/// </summary>
		private static User? _defaultUser = null;
		/// <summary>
		/// Marked volatile so a User assigned on one thread is seen by reads on others; CurrentUser
		/// replaces null with an empty User on read.
		/// </summary>
		private static volatile User? _currentUser;
		/// <summary>
		/// Settings string taken from UserEnvironment.CurrentUser.DecompressSettings, filled lazily
		/// by the CurrentUserSettings getter when it is empty.
		/// </summary>
		private static string? _currentUserSettings;
		/// <summary>
		/// Value written through the CurrentUserSettings setter; when it is not blank it takes
		/// precedence over _currentUserSettings.
		/// </summary>
		private static string _cachedUserSettings = string.Empty;
		/// <summary>
		/// Shared environment used by the desktop paths (DefaultUser, CurrentUserSettings, the zoom
		/// factor and LoadDefaultUser); it starts out with no user or default user.
		/// </summary>
		public static CurrentUserEnvironment UserEnvironment = new CurrentUserEnvironment(null, null, null);

		/// <summary>
		/// First rights set of the default user flagged IsDefaultProject; GetDefaultEntityRight
		/// reads it for Project entities once user and group rights are both unset.
		/// </summary>
		public static UserRightsSet? DefaultProjectRights = null;
		/// <summary>
		/// First rights set of the default user flagged IsDefaultCollection; GetDefaultEntityRight
		/// reads it for every entity type other than Project.
		/// </summary>
		public static UserRightsSet? DefaultCollectionRights = null;

		/// <summary>
		/// Time of the last successful LoadCurrentUserRights reload; MinValue makes the first call
		/// always pass the cooldown test.
		/// </summary>
		private static DateTime _lastRightsRefresh = DateTime.MinValue;
		/// <summary>
		/// One hour: LoadCurrentUserRights and LoadWebUserRights skip reloading when the previous
		/// refresh is not older than this.
		/// </summary>
		private static readonly TimeSpan _minRefreshCooldownRights = new TimeSpan(1, 0, 0);

		public static string? VersionAtStartup;

		private static bool _applicationOfflineModeAvailable;
		private static bool _alwaysSaveAttachmentsToDatabase;
		private static PrintStoreSetting _printStoreSetting;
		private static float _userProtocollViewZoomFactor;

		#endregion

		#region Properties

		/// <summary>
		/// Leading numeric part of VersionAtStartup, e.g. "3.12.5" gives 3; a null string or a
		/// first part that is not an integer gives 0, because int.TryParse writes 0 on failure.
		/// </summary>
		public static int VersionAtStartup_Major
		{
			get
			{
				var retVal = 0;

				if (VersionAtStartup != null)
				{
					var parts = VersionAtStartup.Split('.');
					// Split always returns at least one element, so this holds whenever
					// VersionAtStartup is not null.
					if (parts.Any())
					{
						int.TryParse(parts[0], out retVal);
					}
				}

				return retVal;
			}
		}


		public static bool Application_MilestoneOne { get; set; }

		public static bool Application_MilestoneTwo { get; set; }

		public static bool Application_MilestoneThree { get; set; }

		public static bool Application_MilestoneFour { get; set; }

		public static bool IsLiteVersion { get; set; }

		public static bool IsWebRemoteUser { get; set; } = false;

		public static bool IsInOfflineMode { get; set; }

		/// <summary>
		/// The stored value is reported only for non-hosting users on a non-local database; in
		/// those two cases the getter returns false whatever was set.
		/// </summary>
		public static bool ApplicationOfflineModeAvailable
		{
			get
			{
				var offlinemode = _applicationOfflineModeAvailable;

				if (IsHostingUser || IsLocalDatabase)
				{
					offlinemode = false;
				}

				return offlinemode;
			}

			set
			{
				_applicationOfflineModeAvailable = value;
			}
		}

		public static bool OfflineModeDefault { get; set; }

		public static bool? OfflineModeInUse { get; set; }

		public static bool IsHostingUser { get; set; }

		public static string WebRemoteUploadPath { get; set; }

		public static string WebRemoteDownloadPath { get; set; }

		public static bool IsMIGUser { get; set; }

		public static bool IsLocalDatabase { get; set; } = false;

		public static bool AppIsLocallyInstalled { get; set; } = false;

		public static DatabaseType DatabaseType { get; set; }

		public static bool IsHostingUserWithOutlook { get; set; }

		public static bool EnableWebUpload { get; set; }

		public static bool AutomaticallyOpenCreatedFile { get; set; }

		public static bool SupportMasterAccountInUse { get; set; }

		public static string CustomAppTitleSuffix { get; set; }

		/// <summary>
		/// Nullable, so an unset value can be told apart from any actual colour.
		/// </summary>
		public static Color ? CustomAppBorderColor { get; set; }

		/// <summary>
		/// Write-only; the value only feeds SaveAttachmentInDB, where true forces the answer to
		/// true.
		/// </summary>
		public static bool AlwaysSaveAttachmentsToDatabase
		{
			set
			{
				_alwaysSaveAttachmentsToDatabase = value;
			}
		}

		/// <summary>
		/// Write-only; the stored value drives StoreDocumentAtPdfPrint and OnlyAllowStoreDocument.
		/// </summary>
		public static PrintStoreSetting PrintStoreSetting
		{
			set
			{
				_printStoreSetting = value;
			}
		}

		/// <summary>
		/// A stored zoom of 0 is treated as unset and reported as 1, so a fresh environment renders
		/// at normal scale.
		/// </summary>
		public static float UserProtocollViewZoomFactor
		{
			get
			{
				float zoomFactor = 0;

				// UserEnvironment is initialised at declaration, so the static fallback field is
				// used only after UserEnvironment has been set to null.
				if (UserEnvironment != null)
				{
					zoomFactor = UserEnvironment.UserProtocollViewZoomFactor;
				}
				else
				{
					zoomFactor = _userProtocollViewZoomFactor;
				}

				if (zoomFactor != 0)
				{
					return zoomFactor;
				}

				return 1;
			}

			set
			{
				if (UserEnvironment != null)
				{
					UserEnvironment.UserProtocollViewZoomFactor = value;
				}
				else
				{
					_userProtocollViewZoomFactor = value;
				}
			}
		}
		/// <summary>
		/// Gets the default user.
		/// </summary>
		/// <value>The default user.</value>
		public static User ? DefaultUser
		{
			get
			{
				if (_defaultUser == null)
				{
					// Loading here reuses the shared UserEnvironment; LoadDefaultUser assigns
					// _defaultUser through the DefaultUser setter, so the value returned below is
					// whatever it found, possibly still null.
					using (var context = CurrentState.GetDefaultEntities(false))
					{
						LoadDefaultUser(UserEnvironment, context);
					}
				}

				return _defaultUser;
			}

			set
			{
				_defaultUser = value;
			}
		}

		/// <summary>
		/// Gets the max size of an attachment.
		/// </summary>
		/// <value>The max size of an attachment.</value>
		public static int MaxAttachmentSize
		{
			// Returns 0 in offline mode or when the Database/Storing/MaxAttachmentSize setting is
			// missing; a stored value that is not an integer makes int.Parse throw.
			get
			{
				if (!IsInOfflineMode)
				{
					var setting = SettingsManager
						.Settings
						.FirstOrDefault(
							s =>
							s.SettingCategory == "Database"
							&& s.SettingGroup == "Storing"
							&& s.SettingName == "MaxAttachmentSize");

					if (setting != null)
					{
						return int.Parse(setting.Value);
					}
				}

				return 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether [save attachment in DB].
		/// </summary>
		/// <value><c>true</c> if [save attachment in DB]; otherwise, <c>false</c>.</value>
		public static bool SaveAttachmentInDB
		{
			// Offline mode or the always-save flag yields true without consulting settings;
			// otherwise a missing setting yields false and a value that is not "true" or "false"
			// makes bool.Parse throw.
			get
			{
				if (!IsInOfflineMode && !_alwaysSaveAttachmentsToDatabase)
				{
					var setting = SettingsManager
						.Settings
						.FirstOrDefault(s => s.SettingName == "SaveAttachmentInDB");
					return setting != null && bool.Parse(setting.Value);
				}

				return true;
			}
		}

		public static bool CanStoreDocumentsToDatabase
		{
			get
			{
				// The licence function mode is read before the other conditions, so the licence
				// manager is queried even when offline.
				var functionMode = LicenceRightManager.Instance.GetFunctionMode(LicenceRights.ProtocolSubItem);

				if (!IsInOfflineMode
					&& CurrentState.DataStoreType == DataStoreType.MsSql
					&& functionMode == FunctionMode.Allowed)
				{
					return true;
				}

				return false;
			}
		}

		public static bool StoreDocumentAtPdfPrint
		{
			get
			{
				// True for both the save-also and the DB-only setting, whereas
				// OnlyAllowStoreDocument is true for the DB-only setting alone.
				if (!IsInOfflineMode
					&& CurrentState.DataStoreType == DataStoreType.MsSql
					&& (_printStoreSetting == Data.PrintStoreSetting.SavePfdAlsoToDb
					|| _printStoreSetting == Data.PrintStoreSetting.OnlyAllowDbSave))
				{
					return true;
				}

				return false;
			}
		}

		public static bool OnlyAllowStoreDocument
		{
			get
			{
				if (!IsInOfflineMode
					&& CurrentState.DataStoreType == DataStoreType.MsSql
					&& _printStoreSetting == Data.PrintStoreSetting.OnlyAllowDbSave)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Determines whether [is laptop checked out].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [is laptop checked out]; otherwise, <c>false</c>.
		/// </returns>
		public static bool LegacyLaptopModeIsCheckedOut
		{
			// Checked out means the folder named in the INI file contains the GartetixX.sdf
			// database; with no folder configured the answer is false.
			get
			{
				var retVal = false;
				var path = GetLegacyLaptopModePath();

				if (!string.IsNullOrWhiteSpace(path))
				{
					retVal = File.Exists(Path.Combine(path, "GartetixX.sdf"));
				}

				return retVal;
			}
		}

		/// <summary>
		/// Cleanups the legacy laptop mode to prevent conflicts with remote syncing when old installation is not removed
		/// <para/>
		/// <see cref="IniTools.INIRemoveSection"/>
		/// </summary>
		public static bool CleanUpLegacyLaptopModeIni()
		{
			var success = true;

			if (!string.IsNullOrWhiteSpace(GetLegacyLaptopModePath()) && !LegacyLaptopModeIsCheckedOut)
			{
				success = IniTools.INIRemoveSection("LAPTOP", IniTools.IniFilePath);
			}

			return success;
		}

		public static bool OfflineModeIsCheckedOut
		{
			// GetOfflineModePath creates the offline folder if needed, so reading this property
			// can create directories under the application data folder.
			get
			{
				return File.Exists(Path.Combine(GetOfflineModePath(), "GartetixX.sdf"));
			}
		}

		public static bool OfflineModeCheckedOut
		{
			get
			{
				// Either the current offline folder or the legacy laptop folder holding the
				// database counts as checked out.
				return OfflineModeIsCheckedOut || LegacyLaptopModeIsCheckedOut;
			}
		}

		public static bool OutlookEnabledByHosting
		{
			// Non-hosting users always get true; hosting users get true only when
			// IsHostingUserWithOutlook is set.
			get
			{
				var result = !IsHostingUser;
				if (!result && IsHostingUserWithOutlook)
				{
					result = true;
				}

				return result;
			}
		}

		public static GartetixApplicationFamily CurrentApplicationFamily { get; set; }

		/// <summary>
		/// Gets the current user.
		/// </summary>
		/// <value>The current user.</value>
		public static User CurrentUser
		{
			get
			{
				// Lazily substitutes an empty User, so callers never see null, but rights lookups
				// on it find no rights sets.
				if (_currentUser == null)
				{
					_currentUser = new User();
				}

				return _currentUser;
			}

			set
			{
				_currentUser = value;
			}
		}

		/// <summary>
		/// Gets the settings of the current user, loaded once from the user.
		/// <para>Returns the cached settings instead, if they were set.</para>
		/// </summary>
		public static string CurrentUserSettings
		{
			// The decompressed settings are fetched once and kept until ClearUserSettings empties
			// them; a non-blank value from the setter overrides them on every read.
			get
			{
				var retVal = string.Empty;

				if (UserEnvironment.CurrentUser != null && string.IsNullOrWhiteSpace(_currentUserSettings))
				{
					_currentUserSettings = UserEnvironment.CurrentUser.DecompressSettings;
				}

				if (!string.IsNullOrWhiteSpace(_cachedUserSettings))
				{
					retVal = _cachedUserSettings;
				}
				else
				{
					retVal = _currentUserSettings;
				}

				return retVal;
			}

			set
			{
				_cachedUserSettings = value;
			}
		}

		public static bool UsePV2InsteadOfLegacyEditor { get; set; } = false;

		public static bool? CloseFlyoutPanelOnOuterClick { get; set; } = null;

		public static StartUp_InitialTab StartUp_InitialTab { get; set; }
	#endregion

	#region Methods

	#region PublicMethods

	/// <summary>
	/// Create a new User
	/// </summary>
	/// <param name="user">User Object that contains user information</param>
	/// <returns><c>Int</c>Generated UserID in db</returns>
	/// <throws><see cref="Exception"/> is caught in method, so no need for try - catch</throws>
	public static int CreateUser(User user)
		{
			// Returns the UserID generated when SaveChanges inserts the user; a null user, a null
			// context or a logged exception all give 0, so callers must treat 0 as failure.
			if (user != null)
			{
				try
				{
					using (var context = CurrentState.GetDefaultEntities(false))
					{
						if (context != null)
						{
							context.Users.Add(user);
							context.SaveChanges();
							return user.UserID;
						}
					}
				}
				catch (Exception ex)
				{
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "RightsManager.CreateUser(User user)", ex, null);
				}
			}

			return 0;
		}

		/// <summary>
		/// Helper Method that clears the User Settings for the Rights cache
		/// </summary>
		public static void ClearUserSettings()
		{
			_currentUserSettings = string.Empty;
			_cachedUserSettings = string.Empty;
		}

		#region OfflineMode

		/// <summary>
		/// Builds the application data folder path with gartetixX and offlinemode subfolders,
		/// creating each one that does not exist yet, so the returned folder always exists
		/// afterwards.
		/// </summary>
		public static string GetOfflineModePath()
		{
			var pathUp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				"gartetixX");

			var path = Path.Combine(pathUp, "offlinemode");
			if (!Directory.Exists(pathUp))
			{
				Directory.CreateDirectory(pathUp);
			}

			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			return path;
		}

		/// <summary>
		/// Reads the legacy project folder from the INI file and normalises blank or whitespace
		/// values to null, so callers only need a null or whitespace check.
		/// </summary>
		public static string GetLegacyLaptopModePath()
		{
			string retVal = IniTools.INIRead(
				"Laptop",
				"ProjektsPfadDefault_L",
				"",
				IniTools.IniFilePath);

			if (string.IsNullOrWhiteSpace(retVal))
			{
				return null;
			}

			return retVal;
		}

		/// <summary>
		/// Checks for OfflineModeSetting in SettingTable. Creates Setting based on Hosting Variable and Defaults to False.
		/// Must be called after Login
		/// </summary>
		public static void CheckForOfflineMode(Entities aContext)
		{
			// Both flags default to true except for hosting users or a local database, and these
			// defaults are also what gets saved when a setting row is missing.
			var applicationOfflineModeActive = IsHostingUser || IsLocalDatabase ? false : true;
			var offlineModeDefault = IsHostingUser || IsLocalDatabase ? false : true;

			Setting? offlineModeSetting = aContext.Settings.FirstOrDefault(s =>
					s.SettingCategory == "Application" &&
					s.SettingGroup == "OfflineMode" &&
					s.SettingName == "OfflineModeActive");

			Setting? offlineModeDefaultSetting = aContext.Settings.FirstOrDefault(s =>
					s.SettingCategory == "Application" &&
					s.SettingGroup == "OfflineMode" &&
					s.SettingName == "OfflineModeDefault");

			if (offlineModeSetting != null)
			{
				// bool.TryParse writes false on failure, so a stored value that is not a boolean
				// turns the flag off instead of keeping the default.
				bool.TryParse(offlineModeSetting.Value, out applicationOfflineModeActive);
			}

			if (offlineModeDefaultSetting != null)
			{
				bool.TryParse(offlineModeDefaultSetting.Value, out offlineModeDefault);
			}

			// Assigning through the property stores the raw value, but its getter still reports
			// false for hosting users and local databases.
			ApplicationOfflineModeAvailable = applicationOfflineModeActive;
			OfflineModeDefault = offlineModeDefault;

			// If either row is missing, both current values are written back, so the next call
			// finds both settings.
			if (offlineModeSetting == null || offlineModeDefaultSetting == null)
			{
				XControllerSave.SaveSetting_OfflineMode(UserEnvironment, ApplicationOfflineModeAvailable, OfflineModeDefault, aContext);
			}
		}
		#endregion
		#endregion

		#region PrivateMethods
		#region Loaders
		/// <summary>
		/// Reloads the current user with rights from a fresh context at most once per hour unless
		/// forced; aEnvironment.CurrentUser must already carry the UserID to reload. Example: a
		/// refresh at 10:00 makes calls at 10:30 and exactly 11:00 do nothing, while 11:00:01
		/// reloads.
		/// </summary>
		public static void LoadCurrentUserRights(CurrentUserEnvironment aEnvironment, bool aRefreshDefaults = true, bool aForceRefresh = false)
		{
			if (aForceRefresh || DateTime.Now - _lastRightsRefresh > _minRefreshCooldownRights)
			{
				using (var context = CurrentState.GetDefaultEntities(false))
				{
					try
					{
						// The reloaded user replaces the environment's CurrentUser, so earlier
						// references to the old object keep the old rights.
						aEnvironment.CurrentUser = XControllerDataLoad.GetUser(aEnvironment, context, aEnvironment.CurrentUser.UserID, true, true, true);

						if (aRefreshDefaults)
						{
							LoadDefaultUser(aEnvironment, context);
						}
					}
					catch (Exception ex)
					{
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "GetCurrentUserRights()", "Error while loading CurrentUser and Rights", ex);
						// The exception is rethrown before the timestamp below is set, so a failed
						// load is retried on the next call.
						throw;
					}
				}

				_lastRightsRefresh = DateTime.Now;
			}
		}

		/// <summary>
		/// Web variant of LoadCurrentUserRights: the cooldown is tracked per user in
		/// User.LastRightsRefresh instead of in the static timestamp, and the result is returned as
		/// a new environment instead of being written into aEnvironment. Without a reload the
		/// existing current and default users are simply wrapped in the new environment.
		/// </summary>
		public static CurrentUserEnvironment LoadWebUserRights(CurrentUserEnvironment aEnvironment, int aUserId, Entities aContext, bool aLoadDefaults = true, bool aForceRefresh = false)
		{
			User? currentUser = null;
			User? defaultUser = null;

			if (aEnvironment != null)
			{
				currentUser = aEnvironment.CurrentUser;
				defaultUser = aEnvironment.DefaultUser;
			}

			if (aForceRefresh || currentUser == null || (currentUser != null && DateTime.Now - currentUser.LastRightsRefresh > _minRefreshCooldownRights))
			{
				try
				{
					currentUser = XControllerDataLoad.GetUser(aEnvironment, aContext, aUserId, true, true, true);

					if (aLoadDefaults)
					{
						// LoadDefaultUser also overwrites the static DefaultUser,
						// DefaultProjectRights, DefaultCollectionRights and
						// UserEnvironment.DefaultUser, so a web load changes the shared defaults
						// as well.
						defaultUser = LoadDefaultUser(aEnvironment, aContext);
					}
				}
				catch (Exception ex)
				{
					aEnvironment.Log(ErrorLogLevel.Error, "LoadUserRights()", "Error while loading User and Rights for UserId: " + aUserId, ex);
					throw;
				}

				if (currentUser != null)
				{
					currentUser.LastRightsRefresh = DateTime.Now;
				}
			}

			return new CurrentUserEnvironment(currentUser, defaultUser, null);
		}

		/// <summary>
		/// Finds the first user flagged IsDefault, reloads it with rights sets, and publishes it
		/// through the static fields and UserEnvironment. When no default user or no rights sets
		/// exist, only an error is logged and DefaultProjectRights and DefaultCollectionRights keep
		/// whatever values they had before.
		/// </summary>
		public static User? LoadDefaultUser(CurrentUserEnvironment aEnvironment, Entities aContext)
		{
			var defaultUser = aContext.Users.FirstOrDefault(s => s.IsDefault);

			if (defaultUser != null)
			{
				// Only the fifth flag of GetUser is true here, whereas the current-user loads pass
				// true for all three.
				defaultUser = XControllerDataLoad.GetUser(aEnvironment, aContext, defaultUser.UserID, false, true, false);

				if (defaultUser.UserRightsSets.Any())
				{
					DefaultProjectRights = defaultUser.UserRightsSets.FirstOrDefault(s => s.IsDefaultProject);
					if (DefaultProjectRights == null)
					{
						aEnvironment.Log(ErrorLogLevel.Error, "LoadCurrentUserRights()", "DefaultUser does not possess DefaultProjectRights.");
					}

					DefaultCollectionRights = defaultUser.UserRightsSets.FirstOrDefault(s => s.IsDefaultCollection);
					if (DefaultCollectionRights == null)
					{
						aEnvironment.Log(ErrorLogLevel.Error, "LoadCurrentUserRights()", "DefaultUser does not possess DefaultCollectionRights.");
					}
				}
				else
				{
					aEnvironment.Log(ErrorLogLevel.Error, "LoadCurrentUserRights()", "DefaultUser does not possess DefaultRightsSets.");
				}
			}
			else
			{
				aEnvironment.Log(ErrorLogLevel.Error, "LoadCurrentUserRights()", "No DefaultUser for DefaultCentralRights found.");
			}

			// A null result clears _defaultUser, so the next DefaultUser read tries loading again.
			DefaultUser = defaultUser;
			UserEnvironment.DefaultUser = defaultUser;

			return defaultUser;
		}
		#endregion

		/// <summary>
		/// Evaluates one central right for the environment's user. The user's own nullable flag is
		/// merged with the group value, where the group value is null if no group sets the flag and
		/// otherwise true when any group grants it. Example: user null, groups {false, true} gives
		/// group true and a result of true; user false with the same groups gives false.
		/// </summary>
		public static bool GetCurrentCentralRight(CurrentUserEnvironment aEnvironment, CentralRight aCentralRight, LockSet? aLockSet = null)
		{
			bool? retVal = false;
			User currentUser = aEnvironment.CurrentUser;

			try
			{
				if (CheckForLocks(aLockSet))
				{
					bool? userRight = null;
					bool? groupRight = null;
					// Users without groups leave groupRight null, so the user's own flag or the
					// default decides.
					bool hasGroups = currentUser.GroupsForThisUser.Any();

					switch (aCentralRight)
					{
						case CentralRight.IsRightsAdmin:
							userRight = currentUser.RightsIsCentralRightsAdmin;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsIsCentralRightsAdmin.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsIsCentralRightsAdmin.HasValue && (bool)s.RightsIsCentralRightsAdmin);
								}
							}

							break;
						case CentralRight.CreateProjects:
							userRight = currentUser.RightsCreateProjects;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsCreateProjects.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsCreateProjects.HasValue && (bool)s.RightsCreateProjects);
								}
							}
							break;
						case CentralRight.DeleteProjects:
							userRight = currentUser.RightsDeleteProjects;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsDeleteProjects.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsDeleteProjects.HasValue && (bool)s.RightsDeleteProjects);
								}
							}

							break;
						case CentralRight.ModifyLayout:
							userRight = currentUser.RightsModifyLayout;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsModifyLayout.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsModifyLayout.HasValue && (bool)s.RightsModifyLayout);
								}
							}

							break;
						case CentralRight.AssignLayout:
							userRight = currentUser.RightsAssignLayout;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsAssignLayout.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsAssignLayout.HasValue && (bool)s.RightsAssignLayout);
								}
							}

							break;
						case CentralRight.CentralAddressbook:
							userRight = currentUser.RightsCentralAddressBook;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsCentralAddressBook.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsCentralAddressBook.HasValue && (bool)s.RightsCentralAddressBook);
								}
							}

							break;
						case CentralRight.IsCollab:
							userRight = currentUser.RightsIsCollab;

							if (hasGroups)
							{
								if (currentUser.GroupsForThisUser.Any(s => s.RightsIsCollab.HasValue))
								{
									groupRight = currentUser.GroupsForThisUser.Any(s => s.RightsIsCollab.HasValue && (bool)s.RightsIsCollab);
								}
							}

							break;
						// Rights not handled here yield false from both sources, so the default
						// lookup below is never reached for them.
						default:
							userRight = false;
							groupRight = false;
							break;
					}

					// IsCollab ignores the user's own flag: only a group granting it gives true,
					// and every other case gives false.
					if (aCentralRight != CentralRight.IsCollab)
					{
						retVal = ConsolidateRightsFromUserAndGroup(aEnvironment, userRight, groupRight);
					}
					else
					{
						retVal = groupRight == true ? true : false;
					}

					// Write defaults from LegacyRights if neither UserRight nor GroupRight is set.
					if (!retVal.HasValue)
					{
						// The environment's default user is passed explicitly;
						// GetDefaultCentralRight also falls back to environment.DefaultUser when
						// it is null, and a null result there ends as false below.
						retVal = GetDefaultCentralRight(aEnvironment, aCentralRight, aEnvironment?.DefaultUser);
					}
				}
				else
				{
					retVal = aCentralRight == CentralRight.IsCollab ? false : true;
				}
			}
			catch (Exception ex)
			{
				retVal = null;
				aEnvironment.Log(ErrorLogLevel.Error, "User.GetCurrentCentralRight", $"An error occured while fetching the Central Rights for: CurrentUserID {currentUser.UserID} - RightType {aCentralRight}", ex);
			}

			if (!retVal.HasValue)
			{
				return false;
			}

			return retVal.Value;
		}

		/// <summary>
		/// Gets and consolidates the rights of a user-/rightsset for a given entity. Considers User- and Group-related Rightsets. Uses GroupRight if UserRight is NULL, uses UserRight if GroupRight is NULL, uses DefaultRight if both are NULL.
		/// </summary>
		/// <param name="aEntityId">EntityID to be checked for.</param>
		/// <param name="aEntityType">EntityType the EntityID is belonging to.</param>
		/// <param name="aRightType">RightType to be checked.</param>
		/// <param name="aLockSet"></param>
		/// <param name="aLicenceRight">The licence right</param>
		/// <param name="aCheckOfflineMode">Check Offline Mode in the method. True denies the right while in offline mode</param>
		/// <returns>True, if right is granted.</returns>
		public static bool GetCurrentUserRight(CurrentUserEnvironment aEnvironment, int aEntityId, EntityForRights aEntityType, UserProjectRight aRightType, int aProjectId, LockSet? aLockSet = null, LicenceRights aLicenceRight = LicenceRights.None, bool aCheckOfflineMode = false, bool aCheckOwner = true, User? aUser = null)
		{
			// Evaluates an entity right through four gates in order: optional offline check,
			// licence, lock, then owner shortcut, user and group rights, and finally the default
			// rights set. Any denial or exception ends as false.
			bool? retVal = false;

			// aUser lets the check run against another user instead of the environment's current
			// user.
			var currentUser = aUser == null ? aEnvironment.CurrentUser : aUser;

			try
			{
				if (!aCheckOfflineMode ||
					(aCheckOfflineMode && !aEnvironment.IsInOfflineMode))
				{
					if (aLicenceRight == LicenceRights.None ||
						LicenceRightManager.Instance.GetFunctionMode(aLicenceRight) == FunctionMode.Allowed)
					{
						if (CheckForLocks(aLockSet))
						{
							EntityForRights newEntityType = aEntityType;
							int newEntityId = aEntityId;

							// A report collection with no collection-specific set for the user or
							// any of the user's groups is evaluated with the rights of its
							// project, aProjectId.
							if (aEntityType == EntityForRights.ReportCollection &&	// Check if the given entity is a ReportCollection...
								!currentUser.UserRightsSets.Any(s => s.ReportCollectionID == aEntityId) &&	// ... and if there's no specific UserRightsSet for that ReportCollection...
								!currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == aEntityId)))	// AND if there's no specific GroupRightsSet for that ReportCollection
							{
								newEntityType = EntityForRights.Project;	// Change EntityType to Project...
								newEntityId = aProjectId;	// and EntityId to the ProjectId of that Collection...
							}

							// Check IsOwner Rights first - if the current user is the owner of the Folder/Collection, we can skip the rest as the user will have all the possible rights.
							if (aRightType != UserProjectRight.IsOwner &&
								aCheckOwner &&
								GetCurrentUserRight(aEnvironment, newEntityId, newEntityType, UserProjectRight.IsOwner, aProjectId, null, aLicenceRight, false, false, aUser))
							{
								retVal = true;
							}
							else
							{
								var userRight = GetUserRight(aEnvironment, newEntityId, newEntityType, aRightType, currentUser);
								var groupRight = GetGroupRight(aEnvironment, newEntityId, newEntityType, aRightType, currentUser);

								// The user value wins whenever it is set, even when it is false
								// and a group grants the right; the group value applies only when
								// the user has no matching set.
								retVal = ConsolidateRightsFromUserAndGroup(aEnvironment, userRight, groupRight);

							}
							// Write defaults if neither UserRight nor GroupRight is set.
							if (!retVal.HasValue)
							{
								// The default lookup uses the entity type as passed in, before any
								// switch from collection to project.
								retVal = GetDefaultEntityRight(aEntityType, aRightType);
							}
						}
						else
						{
							// Right denied if Lock Exists
							retVal = false;
						}
					}
					else
					{
						// Right denied if license right is denied
						retVal = false;
					}
				}
				else
				{
					// Right denied if OfflineMode Effective
					retVal = false;
				}
			}
			catch (Exception ex)
			{
				retVal = null;
				aEnvironment.Log(ErrorLogLevel.Error, "User.GetCurrentUserRight", $"An error occured while fetching the Rights for: CurrentUserID {currentUser.UserID} - Entity {aEntityType} ID {aEntityId} - RightType {aRightType}", ex);
			}

			if (!retVal.HasValue)
			{
				return false;
			}

			return retVal.Value;
		}

		/// <summary>
		/// Returns null when the user has no rights set for the entity, so
		/// ConsolidateRightsFromUserAndGroup can fall back to groups and defaults; otherwise
		/// returns true if any matching set has the flag.
		/// </summary>
		private static bool? GetUserRight(CurrentUserEnvironment environment, int entityId, EntityForRights entityType, UserProjectRight rightType, User currentUser)
		{
			bool? retVal = null;

			try
			{
				// Project sets are those with no ReportCollectionID, so sets scoped to a
				// collection inside the project never count as project rights.
				if ((entityType == EntityForRights.Project && currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null))
					|| (entityType == EntityForRights.ReportCollection && currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId)))
				{
					switch (rightType)
					{
						case UserProjectRight.IsProjectAdmin:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.IsEntityAdmin);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.IsEntityAdmin);
							}
							break;
						case UserProjectRight.IsVisible:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.IsVisible);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.IsVisible);
							}
							break;
						case UserProjectRight.IsEnabled:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.IsEnabled);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.IsEnabled);
							}
							break;
						case UserProjectRight.AllowRead:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.AllowRead);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.AllowRead);
							}
							break;
						case UserProjectRight.AllowEdit:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.AllowEdit);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.AllowEdit);
							}
							break;
						case UserProjectRight.AllowContentCreation:
							if (entityType == EntityForRights.Project)
							{
								// Content creation additionally requires that this client holds
								// the lock on the project or collection; without it the result is
								// false rather than null, which also blocks the group and default
								// fallbacks.
								if (Lock.MyProjectLocks.Contains(entityId))
								{
									retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.AllowContentCreation);
								}
								else
								{
									retVal = false;
								}
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								if (Lock.MyReportCollectionLocks.Contains(entityId))
								{
									retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.AllowContentCreation);
								}
								else
								{
									retVal = false;
								}
							}
							break;
						case UserProjectRight.IsOwner:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ProjectID == entityId && s.ReportCollectionID == null && s.IsOwner);
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.UserRightsSets.Any(s => s.ReportCollectionID == entityId && s.IsOwner);
							}
							break;
						default:
							retVal = false;
							break;
					}
				}
				else
				{
					// No Rightset found -> NULL
					retVal = null;
				}
			}
			catch (Exception)
			{
				environment.Log(ErrorLogLevel.Error, "User.GetUserRight", $"An error occured while fetching the UserRight for: CurrentUserID {currentUser.UserID} - Entity {entityType} ID {entityId} - RightType {rightType}");
				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Same rules as GetUserRight, applied to the rights sets of every group the user belongs
		/// to: null when no group has a matching set, otherwise true if any group's matching set
		/// has the flag.
		/// </summary>
		private static bool? GetGroupRight(CurrentUserEnvironment environment, int entityId, EntityForRights entityType, UserProjectRight rightType, User currentUser)
		{
			bool? retVal = null;

			try
			{
				if ((entityType == EntityForRights.Project && currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null))) ||
					(entityType == EntityForRights.ReportCollection && currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId))))
				{
					switch (rightType)
					{
						case UserProjectRight.IsProjectAdmin:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.IsEntityAdmin));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.IsEntityAdmin));
							}
							break;
						case UserProjectRight.IsVisible:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.IsVisible));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.IsVisible));
							}
							break;
						case UserProjectRight.IsEnabled:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.IsEnabled));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.IsEnabled));
							}
							break;
						case UserProjectRight.AllowRead:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.AllowRead));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.AllowRead));
							}
							break;
						case UserProjectRight.AllowEdit:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.AllowEdit));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.AllowEdit));
							}
							break;
						case UserProjectRight.AllowContentCreation:
							if (entityType == EntityForRights.Project)
							{
								if (Lock.MyProjectLocks.Contains(entityId))
								{
									retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.AllowContentCreation));
								}
								else
								{
									retVal = false;
								}
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								if (Lock.MyReportCollectionLocks.Contains(entityId))
								{
									retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.AllowContentCreation));
								}
								else
								{
									retVal = false;
								}
							}
							break;
						case UserProjectRight.IsOwner:
							if (entityType == EntityForRights.Project)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ProjectID == entityId && a.ReportCollectionID == null && a.IsOwner));
							}
							else if (entityType == EntityForRights.ReportCollection)
							{
								retVal = currentUser.GroupsForThisUser.Any(s => s.UserRightsSets.Any(a => a.ReportCollectionID == entityId && a.IsOwner));
							}
							break;
						default:
							retVal = false;
							break;
					}
				}
				else
				{
					// No Rightset found -> NULL
					retVal = null;
				}
			}
			catch (Exception)
			{
				environment.Log(ErrorLogLevel.Error, "User.GetGroupRight", $"An error occured while fetching the GroupRight for: CurrentUserID {currentUser.UserID} - Entity {entityType} ID {entityId} - RightType {rightType}");
				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Reads the flag from DefaultProjectRights for projects and DefaultCollectionRights for
		/// every other entity type; returns null and logs when that set has not been loaded.
		/// </summary>
		private static bool? GetDefaultEntityRight(EntityForRights entityType, UserProjectRight rightType)
		{
			bool? retVal = null;

			try
			{
				UserRightsSet? defaultSet = null;

				if (entityType == EntityForRights.Project)
				{
					defaultSet = DefaultProjectRights;
				}
				else
				{
					defaultSet = DefaultCollectionRights;
				}

				if (defaultSet != null)
				{
					switch (rightType)
					{
						case UserProjectRight.IsProjectAdmin:
							retVal = defaultSet.IsEntityAdmin;
							break;
						case UserProjectRight.IsVisible:
							retVal = defaultSet.IsVisible;
							break;
						case UserProjectRight.IsEnabled:
							retVal = defaultSet.IsEnabled;
							break;
						case UserProjectRight.AllowRead:
							retVal = defaultSet.AllowRead;
							break;
						case UserProjectRight.AllowEdit:
							retVal = defaultSet.AllowEdit;
							break;
						case UserProjectRight.AllowContentCreation:
							retVal = defaultSet.AllowContentCreation;
							break;
						case UserProjectRight.IsOwner:
							// Ownership is never granted by default, so the owner shortcut in
							// GetCurrentUserRight depends on an explicit user or group set.
							retVal = false;
							break;
						default:
							retVal = false;
							break;
					}
				}
				else
				{
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "User.GetDefaultRight", $"No DefaultRightsSet found for: {entityType} - RightType {rightType}");
				}
			}
			catch (Exception)
			{
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "User.GetDefaultRight", $"An error occured while fetching the DefaultRight for: {entityType} - RightType {rightType}");
				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Reads the central flag from overwriteDefaultUser or, when that is null, from the
		/// environment's default user; the nullable flags are returned as stored, so an unset flag
		/// stays null.
		/// </summary>
		private static bool? GetDefaultCentralRight(CurrentUserEnvironment environment, CentralRight rightType, User overwriteDefaultUser = null)
		{
			bool? retVal = null;

			try
			{
				User defaultUser = overwriteDefaultUser;

				if (defaultUser == null)
				{
					defaultUser = environment.DefaultUser;
				}

				if (defaultUser != null)
				{
					switch (rightType)
					{
						case CentralRight.IsRightsAdmin:
							retVal = defaultUser.RightsIsCentralRightsAdmin;
							break;
						case CentralRight.CreateProjects:
							retVal = defaultUser.RightsCreateProjects;
							break;
						case CentralRight.DeleteProjects:
							retVal = defaultUser.RightsDeleteProjects;
							break;
						case CentralRight.ModifyLayout:
							retVal = defaultUser.RightsModifyLayout;
							break;
						case CentralRight.AssignLayout:
							retVal = defaultUser.RightsAssignLayout;
							break;
						case CentralRight.CentralAddressbook:
							retVal = defaultUser.RightsCentralAddressBook;
							break;
						case CentralRight.IsCollab:
							retVal = defaultUser.RightsIsCollab;
							break;
						default:
							retVal = false;
							break;
					}
				}
				else
				{
					environment.Log(ErrorLogLevel.Error, "User.GetDefaultCentralRight", $"No Central DefaultRightsSet found for: RightType {rightType}");
				}
			}
			catch (Exception)
			{
				environment.Log(ErrorLogLevel.Error, "User.GetDefaultCentralRight", $"An error occured while fetching the Central DefaultRight for: RightType {rightType}");
				throw;
			}

			return retVal;
		}

		/// <summary>
		/// Project creation, project deletion and the central address book are allowed only online;
		/// every other central right passes.
		/// </summary>
		private static bool CheckForOfflineMode(CentralRight aRight)
		{
			bool retVal = true;

			switch (aRight)
			{
				case CentralRight.CreateProjects:
				case CentralRight.DeleteProjects:
				case CentralRight.CentralAddressbook:
					retVal = !IsInOfflineMode;
					break;
				default:
					retVal = true;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Returns true when no lock set is given; otherwise the collection lock is checked when
		/// CollectionID is set, else the project lock, and FolderID plays no part in the decision.
		/// Example: CollectionID 7 with ProjectID 3 passes only if collection 7 is among this
		/// client's locks.
		/// </summary>
		private static bool CheckForLocks(LockSet ? aLockSet)
		{
			bool retVal = true;

			if (aLockSet != null)
			{
				try
				{
					if (aLockSet.CollectionID != null)
					{
						if (!Lock.MyReportCollectionLocks.Contains((int)aLockSet.CollectionID))
						{
							retVal = false;
						}
					}
					else if (aLockSet.ProjectID != null)
					{
						if (!Lock.MyProjectLocks.Contains((int)aLockSet.ProjectID))
						{
							retVal = false;
						}
					}
				}
				catch (Exception)
				{
					retVal = false;
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "User.CheckLocks", $"An error occured while checking Locks: ProjectId {(aLockSet.ProjectID == null ? "NULL" : aLockSet.ProjectID.ToString())} - FolderId {(aLockSet.FolderID == null ? "NULL" : aLockSet.FolderID.ToString())} - CollectionId {(aLockSet.CollectionID == null ? "NULL" : aLockSet.CollectionID.ToString())}");
					throw;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Merges a user and a group value with the user value taking precedence. Examples: (false,
		/// true) gives false, (null, true) gives true, (null, null) gives null so the caller
		/// applies defaults.
		/// </summary>
		private static bool? ConsolidateRightsFromUserAndGroup(CurrentUserEnvironment aEnvironment, bool? aUserRight, bool? aGroupRight)
		{
			bool? retVal = null;

			try
			{
				if (aUserRight != null && aGroupRight == null ||
					aUserRight != null && aGroupRight != null)
				{
					retVal = (bool)aUserRight;
				}
				else if (aUserRight == null && aGroupRight != null)
				{
					retVal = (bool)aGroupRight;
				}
				else if (aUserRight == null && aGroupRight == null)
				{
					retVal = null;
				}
			}
			catch (Exception)
			{
				aEnvironment.Log(ErrorLogLevel.Error, "User.ConsolidateRightsFromUserAndGroup", $"An error occured while Consolidating the User-/GroupRights: User {(aUserRight == null ? "NULL" : aUserRight.ToString())} - Group {(aGroupRight == null ? "NULL" : aGroupRight.ToString())}");
				throw;
			}

			return retVal;
		}
		#endregion

		/// <summary>
		/// Checks the rights of the current user. Uses GetCurrentUserRight(...) to determine the outcome.
		/// </summary>
		/// <param name="aEntityId">The entity ID.</param>
		/// <param name="aProjectID">The project ID.</param>
		/// <param name="aEntityForRights">The entity for rights.</param>
		/// <param name="aUserProjectRight">The user project right.</param>
		/// <param name="aCheckIsCollab"><c>true</c> if the right is to be denied while the application runs in collab mode; otherwise <c>false</c>.</param>
		/// <returns><c>false</c> if the collab check applies and the application runs in collab mode;
		/// otherwise the result of GetCurrentUserRight(...)</returns>
		public static bool CheckUserRightsForOnline(CurrentUserEnvironment aCurrentUserEnvironment, int aEntityId, int aProjectID, EntityForRights aEntityForRights, UserProjectRight aUserProjectRight, bool aCheckIsCollab = true)
		{
			// Fails closed: the right is false whenever the collab check applies and the
			// environment is in collab mode.
			bool retVal = false;

			if (!(aCheckIsCollab && aCurrentUserEnvironment.IsCollabMode))
			{
				// Passes no lock set, no licence right and no offline check, so only ownership,
				// user, group and default rights decide.
				retVal = RightsManager.GetCurrentUserRight(aCurrentUserEnvironment, aEntityId, aEntityForRights, aUserProjectRight, aProjectID, null, LicenceRights.None, false);
			}

			return retVal;
		}
		#endregion


	}
}
