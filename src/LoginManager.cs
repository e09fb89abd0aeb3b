/*
 * Authenticates users against the Users table, either by Windows identity or by user name and
 * password, and stores each user's compressed layout settings. Both login paths first clear the
 * current user on the passed environment and on RightsManager. They set both to the matched user
 * only on success, so a failed attempt leaves no one logged in. Windows sign-on can create users
 * automatically and sync their group membership from Windows groups. Two admin settings control
 * this, and the method stores each as false when it is missing or cannot be parsed. Admin-family
 * logins also require the rights-admin central right. SaveUserSettings reads RightsManager's
 * current user, so it depends on an earlier login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Tools;
using System.Data;
using System.Data.Entity;

namespace Gartetix.GartetixX.Data {
	public static class LoginManager {
		/// <summary>
		/// Set to an empty list by the static constructor; none of the methods below read or fill
		/// it.
		/// </summary>
		public static List<Setting> UserSettings;

		static LoginManager() {
			UserSettings = new List<Setting>();
		}

		public static string CurrentWindowsUserName {
			get {
				return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			}
		}

		/// <summary>
		/// Returns the id of the logged-in user, or null, with aStatus giving the reason.
		/// Exceptions are caught and reported as Error_Unspecified rather than thrown. When
		/// aWindowsUser is null, the current process identity is looked up by its SID.
		/// </summary>
		public static int? LoginWindowsSingleSignOn(CurrentUserEnvironment aEnvironment, Entities aContext, GartetixApplicationFamily aApplicationFamily, Gartetix.GartetixX.Tools.WindowsUser aWindowsUser, out Status_Login aStatus) {
			int? lResult = null;
			aStatus = Status_Login.NoErrors;
			try {
				aEnvironment.CurrentUser = null;
				RightsManager.CurrentUser = null;
				User foundUser = null;
				Gartetix.GartetixX.Tools.WindowsUser wUser = aWindowsUser;
				bool useWindowsGroups = false;
				string lSid = wUser != null ? wUser.WindowsSID : string.Empty;
				string lEnvironmentUser = string.Empty;
				// Online mode matches the user by Windows SID. Offline mode matches the
				// environment user name without regard to case, and skips all of the settings,
				// group and auto-create logic.
				if(!aEnvironment.IsInOfflineMode) {
					if(wUser == null) {
						lSid = WindowsUserTools.GetCurrentUserSID();
						wUser = WindowsUserTools.GetUserBySID(lSid);
					}
					// Group memberships are loaded up front, because the group sync below reads
					// GroupsForThisUser.
					foundUser = aContext.Users.Include(s => s.GroupsForThisUser).FirstOrDefault(s => s.WindowsUserSID == lSid);
					var isUseWindowGroupsSetting = aContext.Settings.FirstOrDefault(s => s.SettingName == "SettingAdminUseWindowsGroups");
					// TryParse leaves useWindowsGroups false when it fails, so a missing or
					// unparsable value adds a new setting holding false, and group sync stays off
					// for this login.
					if(isUseWindowGroupsSetting == null || (isUseWindowGroupsSetting != null && !Boolean.TryParse(isUseWindowGroupsSetting.Value, out useWindowsGroups))) {
						aEnvironment.Log(ErrorLogLevel.Info, "LoginWindowsSingleSignOn", "Use WindowsGroups Setting not found or corrupted, creating default Setting(false)");
						isUseWindowGroupsSetting = new Setting();
						isUseWindowGroupsSetting.AdminSetting = true;
						isUseWindowGroupsSetting.isVisibleLaptop = false;
						isUseWindowGroupsSetting.isVisibleCollab = false;
						isUseWindowGroupsSetting.SettingCategory = "Security";
						isUseWindowGroupsSetting.SettingGroup = "General";
						isUseWindowGroupsSetting.SettingName = "SettingAdminUseWindowsGroups";
						isUseWindowGroupsSetting.Value = useWindowsGroups.ToString();
						aContext.Settings.Add(isUseWindowGroupsSetting);
						aContext.SaveChanges();
					}
				} else {
					aEnvironment.Log(ErrorLogLevel.Info, "Login", "Getting Environment Username");
					lEnvironmentUser = Environment.UserName.ToLower();
					aEnvironment.Log(ErrorLogLevel.Info, "Login", "Environment Username:" + lEnvironmentUser);
					foundUser = aContext.Users.Include(s => s.GroupsForThisUser).FirstOrDefault(s => s.UserName.ToLower() == lEnvironmentUser);
					var lFoundUserName = "User null";
					if(foundUser != null && foundUser.UserID > 0) {
						lFoundUserName = foundUser.UserName;
					}
					aEnvironment.Log(ErrorLogLevel.Error, "Login", "User Matched " + lFoundUserName);
				}
				if(foundUser != null) {
					if(!aEnvironment.IsInOfflineMode) {
						try {
							if(wUser != null) {
								// The display name is refreshed from Windows on each online login.
								foundUser.FullName = wUser.DisplayName;
							}
							if(useWindowsGroups) {
								// Only active groups that carry a Windows SID take part, and each
								// group's FullName is passed to Windows as the group name to
								// check.
								var prxGroups = aContext.Users.Where(s => s.IsGroup && s.IsActive).ToList();
								prxGroups = prxGroups.Where(s => !String.IsNullOrWhiteSpace(s.WindowsUserSID)).ToList();
								if(prxGroups.Any()) {
									var gartetixXWindowsGroups = prxGroups.Select(s => s.FullName).ToList();
									var isInGroupNames = WindowsUserTools.CheckUserIsInGroup(foundUser.UserName, gartetixXWindowsGroups);
									// Groups the user no longer belongs to on Windows are removed.
									// For example, with database groups A, B and C and Windows
									// reporting only A, any links to B and C are removed, and A is
									// then added if it is missing.
									var lNotEligibleGroupNames = gartetixXWindowsGroups.Except(isInGroupNames).ToList();
									if(foundUser.GroupsForThisUser.Any(s => lNotEligibleGroupNames.Contains(s.FullName))) {
										foreach(var removeGroup in foundUser.GroupsForThisUser.Where(s => lNotEligibleGroupNames.Contains(s.FullName)).ToList()) {
											foundUser.GroupsForThisUser.Remove(removeGroup);
										}
									}
									foreach(var windowsGroupName in isInGroupNames) {
										var lGartetixXGroup = prxGroups.FirstOrDefault(s => s.FullName == windowsGroupName);
										if(lGartetixXGroup != null) {
											if(!foundUser.GroupsForThisUser.Any(s => s.FullName == lGartetixXGroup.FullName)) {
												// Membership is added from the group side. The
												// SaveChanges below persists both the removals and
												// the additions.
												lGartetixXGroup.UsersInThisGroup.Add(foundUser);
											}
										}
									}
								}
							}
							aContext.SaveChanges();
						} catch(Exception exception) {
							aEnvironment.Log(ErrorLogLevel.Error, "LoginWindowsSingleSignOn", "Error while updating UserInfo from WindowsUser");
							// Rethrown to the outer handler, which reports it as Error_Unspecified
							// with a null result.
							throw;
						}
					
					}
				} else if (!aEnvironment.IsInOfflineMode) {
					var isInDb = false;
					var xAutoCreate = aContext.Settings.FirstOrDefault(s => s.SettingName == "SettingAdminAutoCreateWindowsUsers");
					// Follows the same pattern as the groups setting: if the setting is missing or
					// unparsable, auto-create is off and a false setting is stored. Here isInDb
					// holds the auto-create flag.
					if(xAutoCreate == null || (xAutoCreate != null && !Boolean.TryParse(xAutoCreate.Value, out isInDb))) {
						aEnvironment.Log(ErrorLogLevel.Info, "LoginWindowsSingleSignOn", "Create WindowsUsers automatically Setting not found or corrupted, creating default Setting(false)");
						xAutoCreate = new Setting();
						xAutoCreate.AdminSetting = true;
						xAutoCreate.isVisibleLaptop = false;
						xAutoCreate.isVisibleCollab = false;
						xAutoCreate.SettingCategory = "Security";
						xAutoCreate.SettingGroup = "General";
						xAutoCreate.SettingName = "SettingAdminAutoCreateWindowsUsers";
						xAutoCreate.Value = isInDb.ToString();
						aContext.Settings.Add(xAutoCreate);
						aContext.SaveChanges();
					}
					if(isInDb) {
						if(wUser != null) {
							foundUser = new User();
							try {
								foundUser.UserName = wUser.AccountName;
								foundUser.FullName = wUser.DisplayName;
								foundUser.WindowsUserSID = wUser.WindowsSID;
								foundUser.DomainName = wUser.DomainName;
								foundUser.CreationDate = DateTime.Now;
								foundUser.IsActive = true;
								// New users start with the default layout from the localization
								// resources, compressed in the same way SaveUserSettings stores
								// settings.
								foundUser.Settings = StringTools.CompressString(ProLocalization.resMan.GetString("DefaultLayout"));
								aContext.Users.Add(foundUser);
								// Saved before group assignment, so the user row exists even when
								// no group applies.
								aContext.SaveChanges();
								if(useWindowsGroups) {
									var gartetixXWindowsGroups = aContext.Users.Where(s => s.IsGroup && s.IsActive).ToList();
									// On this path, groups are filtered by a non-empty FullName
									// rather than by a Windows SID.
									gartetixXWindowsGroups = gartetixXWindowsGroups.Where(s => !String.IsNullOrWhiteSpace(s.FullName)).ToList();
									if(gartetixXWindowsGroups.Any()) {
										var gartetixXWindowsGroupNames = gartetixXWindowsGroups.Select(s => s.FullName).ToList();
										var isInGroupNames = WindowsUserTools.CheckUserIsInGroup(foundUser.UserName, gartetixXWindowsGroupNames);
										foreach(var windowsGroupName in isInGroupNames) {
											var gartetixXGroup = gartetixXWindowsGroups.FirstOrDefault(s => s.FullName == windowsGroupName);
											if(gartetixXGroup != null) {
												gartetixXGroup.UsersInThisGroup.Add(foundUser);
											}
										}
									}
								}
								aContext.SaveChanges();
								aEnvironment.Log(ErrorLogLevel.Info, "Login", foundUser.UserName + " first time Logon with SSO. User created.");
								WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.New, "User " + foundUser.UserName + " first time Login with SSO.");

							} catch(Exception exception) {
								aEnvironment.Log(ErrorLogLevel.Error, "LoginWindowsSingleSignOn", "Error while creating new User from WindowsUser");
								throw;
							}
						} else {
							aEnvironment.Log(ErrorLogLevel.Error, "LoginWindowsSingleSignOn", "User could not be verified by Windows, therefore could not be created. SID: " + lSid);
							// The user stays null, so the check further down replaces this status
							// with UserNotFound.
							aStatus = Status_Login.WindowsUserNotFound;
						}
					} else {
						aStatus = Status_Login.UserNotFound;
					}
				}
				if(foundUser != null) {
					switch(aApplicationFamily) {
						case GartetixApplicationFamily.GartetixXAdmin:
							// Admin logins load the user's group relations and require the
							// rights-admin central right, checked together with the default
							// non-group user. If the check fails, the user is cleared and the
							// login ends as UserNotFound.
							aContext.Entry(foundUser).Collection(s => s.UsersInThisGroup).Load();
						
							var loadAllSystemUser = aContext.Users.FirstOrDefault(s => s.IsDefault && !s.IsGroup);
							if(!RightsManager.GetCurrentCentralRight(new CurrentUserEnvironment(foundUser, loadAllSystemUser, null), CentralRight.IsRightsAdmin)) {
								foundUser = null;
							}
							break;
						case GartetixApplicationFamily.GartetixXPhenix:
							break;
						case GartetixApplicationFamily.GartetixXOnline:
							break;
						default:
							// An unknown family throws into the outer catch, which gives
							// Error_Unspecified.
							throw new Exception("Login from ApplicationFamily: " + aApplicationFamily.ToString() + " not supported.");
					}
					if(foundUser != null) {
						aEnvironment.CurrentUser = foundUser;
						RightsManager.CurrentUser = foundUser;
						aEnvironment.Log(ErrorLogLevel.Info, "Login", aEnvironment.CurrentUser.UserName + " with Id: " + aEnvironment.CurrentUser.UserID + " logged in.");
						WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Login, WorkLogMethod.Flow, "User " + aEnvironment.CurrentUser.UserName + " used SSO to log in from " + SystemTools.GetLocalIPAddress() + "(" + Environment.MachineName + ")", aEnvironment.CurrentUser.UserID);
						lResult = foundUser.UserID;
					}
				}
				if(foundUser == null) {
					aEnvironment.Log(ErrorLogLevel.Error, "Login", "User not found. SID: " + (lSid != null ? lSid : "NULL") + " - EnvironmentUser: " + (lEnvironmentUser != null ? lEnvironmentUser : "NULL"));
					aStatus = Status_Login.UserNotFound;
					foundUser = null;
				}
				aEnvironment.Log(ErrorLogLevel.Info, "LoginWindowsSingleSignOn", "SID: " + (lSid != null ? lSid : "NULL") + " UserName: " + (lEnvironmentUser != null ? lEnvironmentUser : "NULL"));
			} catch(Exception exception) {
				aEnvironment.Log(ErrorLogLevel.Error, "LoginWindowsSingleSignOn", "Exception while handling Windows SSO Login", exception);
				aStatus = Status_Login.Error_Unspecified;
			}
			return lResult;
		}

		/// <summary>
		/// Accepts only the Phenix and Admin families and returns true when a user was logged in.
		/// On failure, aStatus tells apart a missing user name, an unknown user, an empty password
		/// and a wrong password. The context is created and disposed here.
		/// </summary>
		public static bool Login_GartetixUserWithAuth(CurrentUserEnvironment aEnvironment, string aUserName, string aPassword, GartetixApplicationFamily aType, bool aSupportLogin, out Status_Login aStatus) {
			aEnvironment.CurrentUser = null;
			RightsManager.CurrentUser = null;
			bool wasLogin = false;
			aStatus = Status_Login.NoErrors;
			if(aType == GartetixApplicationFamily.GartetixXPhenix || aType == GartetixApplicationFamily.GartetixXAdmin) {
				try {
					if(!String.IsNullOrWhiteSpace(aUserName)) {
						using(Entities context = CurrentState.GetDefaultEntities(false)) { 
							User foundUser = null;
							// This fixed user name selects the first system user other than the
							// scheduler user. It also switches on support mode, which turns off
							// the normal password check below.
							if(aUserName.ToLower() == "masterp") {
								foundUser = context.Users.FirstOrDefault(s => s.IsSystemUser && s.UserName != "SchedulerUser");
								aSupportLogin = true;
								aEnvironment.SupportMasterAccountInUse = true;
							} else {
								switch(aType) {
									case GartetixApplicationFamily.GartetixXPhenix:
										foundUser = context.Users.FirstOrDefault(c => c.UserName == aUserName && !c.IsDefault && !c.IsSystemUser && c.IsActive);
										break;
									case GartetixApplicationFamily.GartetixXAdmin:
										// Because && binds tighter than ||, Admin also accepts a
										// system user of that name other than the scheduler user,
										// whatever its active or default flags.
										foundUser = context.Users.Include(s => s.GroupsForThisUser).FirstOrDefault(c => c.UserName == aUserName && !c.IsDefault && c.IsActive || c.UserName == aUserName && c.IsSystemUser && c.UserName != "SchedulerUser");
										var loadAllSystemUser = context.Users.FirstOrDefault(s => s.IsDefault && !s.IsGroup);
										if(foundUser != null && !RightsManager.GetCurrentCentralRight(new CurrentUserEnvironment(foundUser, loadAllSystemUser, null), CentralRight.IsRightsAdmin)) {
											foundUser = null;
										}
										break;
									default:
										throw new Exception("Login from ApplicationFamily: " + aType.ToString() + " not supported.");
								}
							}
							if(foundUser != null) {
								string hashedPassword = PasswordHash.CreateHash(aPassword);
								// Login succeeds either with a valid hash outside support mode, or
								// when both the entered and the stored password are blank. Because
								// && binds first, the blank case also passes in support mode.
								if(!aSupportLogin && PasswordHash.ValidatePasswordHash(aPassword, foundUser.Password) || String.IsNullOrWhiteSpace(aPassword) && String.IsNullOrWhiteSpace(foundUser.Password)) {
									aEnvironment.CurrentUser = foundUser;
									RightsManager.CurrentUser = foundUser;
									string inputPasswordMasked = String.Empty;
									// Only the length of the password is logged, as asterisks.
									if(aPassword.Length > 0) {
										inputPasswordMasked = inputPasswordMasked.PadLeft(aPassword.Length, '*');
									}
									WorkLogger.Instance.Log(aEnvironment, context, WorkLogModule.Login, WorkLogMethod.Flow, "User " + aEnvironment.CurrentUser.UserName + " used Password " + inputPasswordMasked + " to log in from " + SystemTools.GetLocalIPAddress() + "(" + Environment.MachineName + ")", aEnvironment.CurrentUser.UserID);
									aEnvironment.Log(ErrorLogLevel.Info, "Login", aEnvironment.CurrentUser.UserName + " with Id: " + aEnvironment.CurrentUser.UserID + " logged in.");
									wasLogin = true;
								} else {
									// The hash of the entered password is compared with the
									// constant list. Only the last entry logs the user in; earlier
									// entries are only logged, leaving wasLogin false and the
									// status at NoErrors.
									if(GartetixConstant.MasterPasswords.Contains(hashedPassword)) {
										if(GartetixConstant.MasterPasswords.Last() == hashedPassword) {
											aEnvironment.CurrentUser = foundUser;
											RightsManager.CurrentUser = foundUser;
											aEnvironment.Log(ErrorLogLevel.Info, "Login", aEnvironment.CurrentUser.UserName + " with Id: " + aEnvironment.CurrentUser.UserID + " was logged in by using Support-Masterpassword.");
											WorkLogger.Instance.Log(aEnvironment, context, WorkLogModule.Login, WorkLogMethod.Flow, "User " + aEnvironment.CurrentUser.UserName + " used Masterpassword to Login from " + SystemTools.GetLocalIPAddress() + "(" + Environment.MachineName + ").", aEnvironment.CurrentUser.UserID);
											wasLogin = true;
										} else {
											var masterPasswordMasked = String.Empty;
											// Keeps the last three characters and pads to the
											// original length; a 10-character input is logged as
											// seven asterisks followed by its last three
											// characters.
											masterPasswordMasked = aPassword.Substring(aPassword.Length - 3).PadLeft(aPassword.Length, '*');
											aEnvironment.Log(ErrorLogLevel.Info, ErrorLogger.ErrorCode("Support", ErrorCodes.Login0001), "Old Masterpassword " + masterPasswordMasked + " was used by User " + foundUser.UserName + " from " + SystemTools.GetLocalIPAddress() + "(" + Environment.MachineName + ")!");
											WorkLogger.Instance.Log(aEnvironment, context, WorkLogModule.Login, WorkLogMethod.Flow, "User " + foundUser.UserName + " Deprecated Masterpassword " + masterPasswordMasked + " was used from from " + SystemTools.GetLocalIPAddress() + "(" + Environment.MachineName + ").", foundUser.UserID);
										}
									} else {
										if(String.IsNullOrWhiteSpace(aPassword)) {
											aStatus = Status_Login.NoPasswordEntered;
										} else {
											aStatus = Status_Login.PasswordMissmatch;
										}
									}
								}
							} else {
								aStatus = Status_Login.UserNotFound;
							}
							// The remembered login for this machine is saved only after a
							// successful login.
							if(wasLogin && aStatus == Status_Login.NoErrors) {
								XControllerSave.SaveSetting_RememberedLoginByMachineName(aEnvironment, foundUser.UserName, Environment.MachineName, context);
							}
						}
					} else {
						aStatus = Status_Login.NoUserEntered;
					}
				} catch(Exception exception) {
					aEnvironment.Log(ErrorLogLevel.Error, "Login_GartetixUserWithAuth()", "Error while trying to Login.", exception);
					aStatus = Status_Login.Error_Unspecified;
				}

			} else {
				aEnvironment.Log(ErrorLogLevel.Error, "Login_GartetixUserWithAuth()", "Login from ApplicationFamily: " + aType.ToString() + " not supported.");
				aStatus = Status_Login.Error_Unspecified;
			}
			return wasLogin;
		}

		/// <summary>
		/// Compresses the settings string and stores it on the RightsManager user. When no context
		/// is passed, one is created and disposed here; a passed context is left open.
		/// </summary>
		public static void SaveUserSettings(string aSettings, Entities aContext = null) {
			var lContext = aContext;
			if(lContext == null) {
				lContext = CurrentState.GetDefaultEntities(false);
			}
			if(lContext != null) {
				var lCurrentUser = lContext.Users.FirstOrDefault(s => s.UserID == RightsManager.UserEnvironment.CurrentUser.UserID);
				if(lCurrentUser != null) {
					string compressedSettingsString = StringTools.CompressString(aSettings);
					lCurrentUser.Settings = compressedSettingsString;
					// Marking the entity Modified makes the save write it even if change tracking
					// missed the assignment.
					lContext.Entry(lCurrentUser).State = EntityState.Modified;
					try {
						lContext.ChangeTracker.DetectChanges();
						lContext.SaveChanges();
					} catch(Exception exception) {
						// Save errors are logged and swallowed, and the in-memory copies below are
						// still updated.
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, ErrorLogLevel.Error, "UserManager.SaveUserSettings(String settings)", exception);
					} finally {
						if(aContext == null && lContext != null) {
							lContext.Dispose();
							lContext = null;
						}
					}
					// The cached settings are cleared, and both in-memory user objects get the
					// same compressed string that was sent to the database.
					RightsManager.ClearUserSettings();
					RightsManager.CurrentUser.Settings = compressedSettingsString;
					RightsManager.UserEnvironment.CurrentUser.Settings = compressedSettingsString;

				}
			}
		}
	}
}
