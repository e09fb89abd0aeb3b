/*
 * Integration tests for sign-in, user and group administration, rights evaluation, offline mode
 * and licence data, built on contexts opened through Store.Context(). Most tests create their own
 * users, groups and projects through Graph, using names from Graph.Unique. They then call
 * LoginManager, RightsManager, XControllerSave, XControllerDataLoad or LicenceRightManager and
 * check the rows read back through a fresh context. RightsManager and CurrentState keep static
 * state such as the current user, the default rights, the offline flags and the application mode,
 * so tests that change it put it back in a finally block. Stored switches that a test turns on,
 * such as the Windows-group, auto-create and offline-mode settings, are also set back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gartetix.GartetixX.Crypto;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.Tools;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Anmeldung, Benutzer, Rechte, Offline-Modus und Lizenzdaten (Gruppe B) auf dem gemeinsamen SqlCE-Speicher
    public class UserTests
    {
        #region Hilfen

        /// <summary>
        /// Wraps a newly created user in a CurrentUserEnvironment to act as the caller of
        /// XControllerSave and XControllerDataLoad. Each call creates another user, and the tests
        /// expect those calls to succeed with it.
        /// </summary>
        private static CurrentUserEnvironment Admin() => new CurrentUserEnvironment(Graph.NewUser());

        /// <summary>
        /// Deletes every setting whose SettingName is one of the given names, whatever its category
        /// or group, and commits at once. Tests use it to send the code under test down its path
        /// for a missing setting.
        /// </summary>
        private static void RemoveSettings(Entities aContext, params string[] aNames)
        {
            // ToList loads the matching rows before RemoveRange, so they are tracked when removed.
            // An empty name list removes nothing.
            aContext.Settings.RemoveRange(aContext.Settings.Where(s => aNames.Contains(s.SettingName)).ToList());
            aContext.SaveChanges();
        }

        /// <summary>
        /// Creates or updates one setting, identified by category, group and name, through
        /// SettingsManager. Tests use it to switch a feature on and to switch it back off in
        /// finally.
        /// </summary>
        private static void SetSetting(Entities aContext, string aCategory, string aGroup, string aName, string aValue)
        {
            SettingsManager.AddOrUpdateSetting(new Setting { SettingCategory = aCategory, SettingGroup = aGroup, SettingName = aName, Value = aValue }, aContext);
        }

        /// <summary>
        /// Creates a user through Graph, then writes a Windows SID and the central-rights-admin
        /// flag onto the stored row in a separate context. Leaving aRightsAdmin at its default
        /// writes null to the flag rather than keeping its old value.
        /// </summary>
        private static User NewUserWithSid(string aSid, bool? aRightsAdmin = null)
        {
            var lUser = Graph.NewUser();
            using (var lContext = Store.Context())
            {
                var lRow = lContext.Users.Find(lUser.UserID);
                lRow.WindowsUserSID = aSid;
                lRow.RightsIsCentralRightsAdmin = aRightsAdmin;
                lContext.SaveChanges();
            }
            return lUser;
        }

        /// <summary>
        /// Gives aUser a visible rights set on a project, or on one report collection when
        /// aCollectionId is given, through the application's own save path. AllowEdit defaults to
        /// true, and the calling test fails at once if the save is refused.
        /// </summary>
        private static void SaveRightsSet(User aUser, int aProjectId, int? aCollectionId = null, bool aAllowEdit = true)
        {
            using (var lContext = Store.Context())
            {
                var lChanges = new UnsavedChanges_UserRightsSet { UserID = aUser.UserID, ProjectID = aProjectId, ReportCollectionID = aCollectionId, AllowEdit = aAllowEdit, IsVisible = true };
                // The return value and the out status are both asserted, so the save counts as
                // successful only if both report success.
                Assert.True(XControllerSave.SaveUserRightsSet(Admin(), lChanges, lContext, out Status_UserRightsSetSaving lStatus));
                Assert.Equal(Status_UserRightsSetSaving.Successfull, lStatus);
            }
        }

        #endregion

        #region Windows-Anmeldung

        /// <summary>
        /// Signs in through Windows single sign-on with null as the Windows user, so the identity
        /// running the tests is matched by its SID. Besides the returned id and the static current
        /// user, the test expects several side effects. FullName is overwritten with the Windows
        /// display name, a work-log entry for the SSO login is written, and the
        /// SettingAdminUseWindowsGroups setting exists afterwards.
        /// </summary>
        [Fact]
        public void WindowsSingleSignOn_FindsTheUserByTheSidOfTheCurrentIdentity()
        {
            // unter Mono liefert WindowsIdentity keine SID: WindowsUserTools nimmt dann den Benutzernamen
            string lSid = WindowsUserTools.GetCurrentUserSID();
            // The stored user gets the SID of the current process identity, which is what the
            // login has to match.
            var lUser = NewUserWithSid(lSid);
            try
            {
                using (var lContext = Store.Context())
                {
                    // With null as the Windows user, the call reads the current identity itself.
                    // It returns the matched user's id and also sets RightsManager.CurrentUser.
                    int? lId = LoginManager.LoginWindowsSingleSignOn(new CurrentUserEnvironment(), lContext, GartetixApplicationFamily.GartetixXPhenix, null, out Status_Login lStatus);

                    Assert.Equal(Status_Login.NoErrors, lStatus);
                    Assert.Equal(lUser.UserID, lId);
                    Assert.Equal(lUser.UserID, RightsManager.CurrentUser.UserID);
                    // Checks that the login copies the Windows display name into the stored
                    // FullName.
                    Assert.Equal(WindowsUserTools.GetUserBySID(lSid).DisplayName, lContext.Users.Find(lUser.UserID).FullName);
                    Assert.Contains(lContext.WorkLogs.Where(w => w.ItemId == lUser.UserID).ToList(), w => w.LogText.Contains("used SSO to log in"));
                    Assert.NotNull(lContext.Settings.FirstOrDefault(s => s.SettingName == "SettingAdminUseWindowsGroups"));
                }
            }
            finally
            {
                // RightsManager.CurrentUser is static, so it is cleared here to keep later tests
                // from starting signed in.
                RightsManager.CurrentUser = null;
            }
        }

        /// <summary>
        /// Sends an unknown SID through two sign-ins. With both Windows settings removed, the first
        /// fails with UserNotFound and writes both settings as "False". After auto-create is
        /// switched on, the second creates an active user from the WindowsUser's account name, SID
        /// and domain.
        /// </summary>
        [Fact]
        public void WindowsSingleSignOn_UnknownSid_CreatesTheSettingsAsFalse_AndCreatesTheUserOnlyWhenTheSettingSaysSo()
        {
            var lAdmin = Admin();
            // The WindowsUser exists only in memory. It has a unique account name and a SID-shaped
            // string made unique by a GUID, so no stored user can match it.
            var lWindowsUser = new WindowsUser { AccountName = Graph.Unique("win"), DisplayName = "Windows Benutzer", DomainName = "TESTDOM", WindowsSID = "S-1-5-21-" + Guid.NewGuid().ToString("N") };
            try
            {
                using (var lContext = Store.Context())
                {
                    // With both settings removed, the login has to create them, and the asserts
                    // below expect it to create them as "False".
                    RemoveSettings(lContext, "SettingAdminUseWindowsGroups", "SettingAdminAutoCreateWindowsUsers");

                    int? lId = LoginManager.LoginWindowsSingleSignOn(new CurrentUserEnvironment(), lContext, GartetixApplicationFamily.GartetixXPhenix, lWindowsUser, out Status_Login lStatus);
                    Assert.Null(lId);
                    Assert.Equal(Status_Login.UserNotFound, lStatus);
                    Assert.Equal("False", lContext.Settings.Single(s => s.SettingName == "SettingAdminUseWindowsGroups").Value);
                    Assert.Equal("False", lContext.Settings.Single(s => s.SettingName == "SettingAdminAutoCreateWindowsUsers").Value);

                    // The same context is reused, so the second login reads the setting saved
                    // here.
                    Assert.True(XControllerSave.SaveSetting_AutoCreateWindowsUsers(lAdmin, true, lContext));
                    lId = LoginManager.LoginWindowsSingleSignOn(new CurrentUserEnvironment(), lContext, GartetixApplicationFamily.GartetixXPhenix, lWindowsUser, out lStatus);
                    Assert.Equal(Status_Login.NoErrors, lStatus);
                    // lId.Value throws if the second login still returned null, which also fails
                    // the test.
                    var lCreated = lContext.Users.Find(lId.Value);
                    Assert.Equal(lWindowsUser.AccountName, lCreated.UserName);
                    Assert.Equal(lWindowsUser.WindowsSID, lCreated.WindowsUserSID);
                    Assert.Equal("TESTDOM", lCreated.DomainName);
                    Assert.True(lCreated.IsActive);
                }
            }
            finally
            {
                // Auto-create is switched back off even when an assertion failed, because the
                // setting stays in the store for later tests.
                RightsManager.CurrentUser = null;
                using (var lContext = Store.Context())
                    XControllerSave.SaveSetting_AutoCreateWindowsUsers(lAdmin, false, lContext);
            }
        }

        /// <summary>
        /// Puts the user into a stored group that has its own SID, turns
        /// SettingAdminUseWindowsGroups on and signs in. Because the account belongs to no Windows
        /// group here, the login is expected to drop the user's membership in that group.
        /// </summary>
        [Fact]
        public void WindowsSingleSignOn_WithWindowsGroups_RemovesGroupsTheAccountIsNotIn()
        {
            // ohne Domäne (und unter Mono ohne AccountManagement) ist das Konto in keiner Windows-Gruppe
            string lSid = "S-1-5-21-" + Guid.NewGuid().ToString("N");
            var lUser = NewUserWithSid(lSid);
            int lGroupId;
            using (var lContext = Store.Context())
            {
                string lName = Graph.Unique("grp");
                // Every user row these tests insert directly gets IsActive and LastRightsRefresh
                // set, and IsGroup marks this one as a group.
                var lGroup = new User { UserName = lName, FullName = lName, IsGroup = true, IsActive = true, WindowsUserSID = "S-1-5-32-" + Guid.NewGuid().ToString("N"), LastRightsRefresh = DateTime.Now };
                // The membership is added from the group side through UsersInThisGroup. The member
                // is loaded in the same context, so the link is saved together with the group.
                lGroup.UsersInThisGroup.Add(lContext.Users.Find(lUser.UserID));
                lContext.Users.Add(lGroup);
                lContext.SaveChanges();
                lGroupId = lGroup.UserID;
                // The setting is turned on only after the group and its membership are committed,
                // and the finally block sets it back to "False".
                SetSetting(lContext, "Security", "General", "SettingAdminUseWindowsGroups", "True");
            }
            try
            {
                using (var lContext = Store.Context())
                {
                    // Passing a WindowsUser explicitly makes the result independent of the
                    // identity running the tests.
                    int? lId = LoginManager.LoginWindowsSingleSignOn(new CurrentUserEnvironment(), lContext, GartetixApplicationFamily.GartetixXPhenix, new WindowsUser { AccountName = lUser.UserName, DisplayName = "x", WindowsSID = lSid }, out Status_Login lStatus);
                    Assert.Equal(Status_Login.NoErrors, lStatus);
                    Assert.Equal(lUser.UserID, lId);
                }
                // A fresh context and XControllerDataLoad.GetUser make the membership check read
                // stored data, not objects still tracked by the login's context.
                using (var lContext = Store.Context())
                {
                    Assert.DoesNotContain(XControllerDataLoad.GetUser(Admin(), lContext, lUser.UserID).GroupsForThisUser, g => g.UserID == lGroupId);
                }
            }
            finally
            {
                RightsManager.CurrentUser = null;
                using (var lContext = Store.Context())
                    SetSetting(lContext, "Security", "General", "SettingAdminUseWindowsGroups", "False");
            }
        }

        #endregion

        #region Anmeldung mit Benutzername und Passwort

        /// <summary>
        /// A sign-in with the correct password returns true and sets the current user both on the
        /// environment and on RightsManager. It also writes a work-log entry and stores the user
        /// name under category Login, group RememberedLoginName, with the machine name as the
        /// setting name.
        /// </summary>
        [Fact]
        public void LoginWithPassword_RightPassword_LogsInWritesWorkLogAndRemembersTheLoginName()
        {
            var lUser = Graph.NewUser("pw");
            var lEnvironment = new CurrentUserEnvironment();
            try
            {
                // The false argument is the support-login flag. The refusal test shows that
                // passing true for an ordinary user is refused.
                Assert.True(LoginManager.Login_GartetixUserWithAuth(lEnvironment, lUser.UserName, "pw", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lStatus));
                Assert.Equal(Status_Login.NoErrors, lStatus);
                Assert.Equal(lUser.UserID, lEnvironment.CurrentUser.UserID);
                Assert.Equal(lUser.UserID, RightsManager.CurrentUser.UserID);
                using (var lContext = Store.Context())
                {
                    Assert.Contains(lContext.WorkLogs.Where(w => w.ItemId == lUser.UserID).ToList(), w => w.LogText.Contains("used Password ** to log in"));
                    // The remembered name is keyed per computer through Environment.MachineName,
                    // so Single fails if this machine has no row or more than one.
                    Assert.Equal(lUser.UserName, lContext.Settings.Single(s => s.SettingCategory == "Login" && s.SettingGroup == "RememberedLoginName" && s.SettingName == Environment.MachineName).Value);
                }
            }
            finally
            {
                RightsManager.CurrentUser = null;
            }
        }

        /// <summary>
        /// Checks the refusal cases one after another on the same environment, each with its own
        /// status. A wrong password gives PasswordMissmatch, an empty password NoPasswordEntered,
        /// an empty user name NoUserEntered, an unknown name UserNotFound and the GartetixXOnline
        /// family Error_Unspecified.
        /// </summary>
        [Fact]
        public void LoginWithPassword_IsRefused_ForWrongPasswordMissingInputUnknownUserAndOtherFamilies()
        {
            var lUser = Graph.NewUser("pw");
            var lEnvironment = new CurrentUserEnvironment();
            try
            {
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, lUser.UserName, "x", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lStatus));
                Assert.Equal(Status_Login.PasswordMissmatch, lStatus);
                // An empty password gets its own status instead of being reported as
                // PasswordMissmatch.
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, lUser.UserName, "", GartetixApplicationFamily.GartetixXPhenix, false, out lStatus));
                Assert.Equal(Status_Login.NoPasswordEntered, lStatus);
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, "", "pw", GartetixApplicationFamily.GartetixXPhenix, false, out lStatus));
                Assert.Equal(Status_Login.NoUserEntered, lStatus);
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, Graph.Unique("nobody"), "pw", GartetixApplicationFamily.GartetixXPhenix, false, out lStatus));
                Assert.Equal(Status_Login.UserNotFound, lStatus);
                // Support-Anmeldung: ohne gültiges Masterpasswort keine Anmeldung
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, lUser.UserName, "pw", GartetixApplicationFamily.GartetixXPhenix, true, out lStatus));
                // A sign-in with the user name "masterp" and the support flag off is refused as
                // well. No status is asserted for this call or for the support-login call just
                // before it.
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, "masterp", "pw", GartetixApplicationFamily.GartetixXPhenix, false, out lStatus));
                // The same valid credentials are refused for the GartetixXOnline family, so the
                // application family affects the outcome along with the password.
                Assert.False(LoginManager.Login_GartetixUserWithAuth(lEnvironment, lUser.UserName, "pw", GartetixApplicationFamily.GartetixXOnline, false, out lStatus));
                Assert.Equal(Status_Login.Error_Unspecified, lStatus);
            }
            finally
            {
                RightsManager.CurrentUser = null;
                // The support flag on the environment is reset so that the environment carries no
                // support-account state after the test, whatever the support-login attempt did.
                lEnvironment.SupportMasterAccountInUse = false;
            }
        }

        /// <summary>
        /// For the GartetixXAdmin family, a user without RightsIsCentralRightsAdmin is reported as
        /// UserNotFound. A user with the flag signs in with the same password.
        /// </summary>
        [Fact]
        public void LoginWithPassword_AdminFamily_OnlyForRightsAdmins()
        {
            var lPlain = Graph.NewUser("pw");
            var lAdmin = Graph.NewUser("pw");
            using (var lContext = Store.Context())
            {
                // The flag is set directly on the stored row. The User returned by Graph is used
                // only for its id and name.
                lContext.Users.Find(lAdmin.UserID).RightsIsCentralRightsAdmin = true;
                lContext.SaveChanges();
            }
            try
            {
                Assert.False(LoginManager.Login_GartetixUserWithAuth(new CurrentUserEnvironment(), lPlain.UserName, "pw", GartetixApplicationFamily.GartetixXAdmin, false, out Status_Login lStatus));
                Assert.Equal(Status_Login.UserNotFound, lStatus);
                Assert.True(LoginManager.Login_GartetixUserWithAuth(new CurrentUserEnvironment(), lAdmin.UserName, "pw", GartetixApplicationFamily.GartetixXAdmin, false, out lStatus));
                Assert.Equal(Status_Login.NoErrors, lStatus);
            }
            finally
            {
                RightsManager.CurrentUser = null;
            }
        }

        #endregion

        #region Rechte laden und auswerten

        /// <summary>
        /// Loads the rights of a user who has a single rights set on a project. Edit is granted on
        /// the project and read is not, because the saved set never sets AllowRead. The project's
        /// report collection has no set of its own and gets edit from the project set.
        /// </summary>
        [Fact]
        public void LoadCurrentUserRights_ThenUserRightOnProject_AndCollectionWithoutOwnSetFallsBackToProject()
        {
            var lGraph = Graph.NewProject();
            var lUser = Graph.NewUser();
            SaveRightsSet(lUser, lGraph.ProjectID);
            var lEnvironment = new CurrentUserEnvironment(lUser);

            // Expected to fill CurrentUser.UserRightsSets from the store, and the next line
            // asserts that exactly one set was loaded.
            RightsManager.LoadCurrentUserRights(lEnvironment, false, true);

            Assert.Single(lEnvironment.CurrentUser.UserRightsSets);
            // The first id is the entity being checked and the last is the project it belongs to,
            // so for a project both are the project id.
            Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID));
            Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowRead, lGraph.ProjectID));
            // Asked about the report collection with EntityForRights.ReportCollection, the answer
            // still comes from the project set, because only the project has one.
            Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ReportCollectionID, EntityForRights.ReportCollection, UserProjectRight.AllowEdit, lGraph.ProjectID));
        }

        /// <summary>
        /// In the first part, a member of a group with a project rights set and
        /// RightsCreateProjects gets both rights through the group. In the second part, a user with
        /// neither own nor group rights gets the default project rights, and gets nothing once
        /// DefaultProjectRights is null.
        /// </summary>
        [Fact]
        public void GetCurrentUserRight_UsesTheGroupRightWithoutUserRight_AndTheDefaultRightsWithoutEither()
        {
            var lGraph = Graph.NewProject();
            var lMember = Graph.NewUser();
            var lOther = Graph.NewUser();
            User lGroup;
            using (var lContext = Store.Context())
            {
                lGroup = new User { UserName = Graph.Unique("grp"), FullName = "Gruppe", IsGroup = true, IsActive = true, LastRightsRefresh = DateTime.Now, RightsCreateProjects = true };
                lContext.Users.Add(lGroup);
                lContext.SaveChanges();
                // Membership goes through the same SaveUser path the application uses, with
                // ChangeTo_AddedToGroups set next to the id list.
                var lChanges = new UnsavedChanges_User { ChangeTo_AddedToGroups = true, AddedToGroupIds = new List<int> { lGroup.UserID } };
                Assert.True(XControllerSave.SaveUser(Admin(), lMember.UserID, lChanges, lContext, out Status_UserSaving lStatus));
            }
            // The rights set belongs to the group, not to the member, so any edit right the member
            // shows has to come through the group.
            SaveRightsSet(lGroup, lGraph.ProjectID);

            using (var lContext = Store.Context())
            {
                // The environment returned by LoadWebUserRights is the one queried, not the empty
                // one passed in.
                var lMemberEnvironment = RightsManager.LoadWebUserRights(new CurrentUserEnvironment(), lMember.UserID, lContext, false, true);
                Assert.True(RightsManager.GetCurrentUserRight(lMemberEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID));
                Assert.True(RightsManager.GetCurrentCentralRight(lMemberEnvironment, CentralRight.CreateProjects));
            }

            // Standardrechte des Standardbenutzers: in einer Transaktion angelegt und wieder verworfen
            var lSavedProjectRights = RightsManager.DefaultProjectRights;
            // Both static default-rights values are saved before LoadDefaultUser runs, which the
            // test expects to fill DefaultProjectRights, and they are restored in finally.
            var lSavedCollectionRights = RightsManager.DefaultCollectionRights;
            try
            {
                using (var lContext = Store.Context())
                using (var lTransaction = lContext.Database.BeginTransaction())
                {
                    // The default user has one project-default and one collection-default rights
                    // set, and it exists only inside the transaction.
                    var lDefault = new User { UserName = Graph.Unique("default"), IsDefault = true, IsActive = true, LastRightsRefresh = DateTime.Now };
                    lDefault.UserRightsSets.Add(new UserRightsSet { IsDefaultProject = true, AllowEdit = true });
                    lDefault.UserRightsSets.Add(new UserRightsSet { IsDefaultCollection = true, AllowEdit = false });
                    lContext.Users.Add(lDefault);
                    lContext.SaveChanges();
                    // The load runs while the transaction is still open, so it can see the
                    // uncommitted default user. The rollback just after it removes the rows from
                    // the store, while the static default rights taken from them stay in memory.
                    var lLoaded = RightsManager.LoadDefaultUser(new CurrentUserEnvironment(), lContext);
                    lTransaction.Rollback();
                    Assert.True(lLoaded.IsDefault);
                }
                // These static rights outlive the rolled-back rows, which is why lOther, who has
                // no rights set, can be checked against them.
                Assert.NotNull(RightsManager.DefaultProjectRights);
                var lOtherEnvironment = new CurrentUserEnvironment(lOther);
                // Rights were never loaded for lOther's environment, so the expected answer is
                // simply the AllowEdit value of the default project rights.
                Assert.Equal(RightsManager.DefaultProjectRights.AllowEdit, RightsManager.GetCurrentUserRight(lOtherEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID));
                RightsManager.DefaultProjectRights = null;
                // With no default project rights at all, the answer is false.
                Assert.False(RightsManager.GetCurrentUserRight(lOtherEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID));
            }
            finally
            {
                RightsManager.DefaultProjectRights = lSavedProjectRights;
                RightsManager.DefaultCollectionRights = lSavedCollectionRights;
                // The default user is cleared both on RightsManager and on its UserEnvironment,
                // because the rows it came from no longer exist after the rollback.
                RightsManager.DefaultUser = null;
                RightsManager.UserEnvironment.DefaultUser = null;
            }
        }

        /// <summary>
        /// Starts from a user who may edit the project and checks that each extra argument on its
        /// own turns the answer to false. These are a LockSet naming the project's collection, a
        /// licence right that the function matrix does not unlock, and the offline flag while the
        /// environment is in offline mode.
        /// </summary>
        [Fact]
        public void GetCurrentUserRight_IsDenied_ByForeignLockLicenceRightAndOfflineMode()
        {
            var lGraph = Graph.NewProject();
            var lUser = Graph.NewUser();
            SaveRightsSet(lUser, lGraph.ProjectID);
            var lEnvironment = new CurrentUserEnvironment(lUser);
            RightsManager.LoadCurrentUserRights(lEnvironment, false, true);
            try
            {
                Assert.True(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID));
                // Sammlung, die dieser Client nicht gesperrt hat
                Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID, new LockSet(lGraph.ProjectID, null, lGraph.ReportCollectionID)));
                // Lizenzrecht, das die Funktionsmatrix nicht freigibt
                Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID, null, LicenceRights.Attributes));
                // im Offline-Modus, wenn danach gefragt wird
                lEnvironment.IsInOfflineMode = true;
                // Only IsInOfflineMode on the environment and the final true argument differ from
                // the first call in this test. Together they make the answer false.
                Assert.False(RightsManager.GetCurrentUserRight(lEnvironment, lGraph.ProjectID, EntityForRights.Project, UserProjectRight.AllowEdit, lGraph.ProjectID, null, LicenceRights.None, true));
            }
            finally
            {
                // The flag is cleared in finally, so a failed assertion leaves no offline state on
                // the environment.
                lEnvironment.IsInOfflineMode = false;
            }
        }

        #endregion

        #region Benutzer, Gruppen und Rechtesätze verwalten

        /// <summary>
        /// A new user saved with NewUser set has its password stored as a hash that PasswordHash
        /// validates. The save writes a "Creating New User" work-log entry, and the user can then
        /// sign in with the plain password.
        /// </summary>
        [Fact]
        public void SaveUser_NewUser_StoresAHashedPasswordAndWorkLogs_AndCanLogIn()
        {
            var lChanges = new UnsavedChanges_User { NewUser = true, UserName = Graph.Unique("bob"), FullName = "Bob", Password = "p", IsActive = true };
            using (var lContext = Store.Context())
            {
                // Because NewUser is set and no row exists yet, the id argument is 0.
                Assert.True(XControllerSave.SaveUser(Admin(), 0, lChanges, lContext, out Status_UserSaving lStatus));
                Assert.Equal(Status_UserSaving.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lBob = lContext.Users.Single(u => u.UserName == lChanges.UserName);
                // The stored password has to differ from the plain text and still validate against
                // it.
                Assert.NotEqual("p", lBob.Password);
                Assert.True(PasswordHash.ValidatePasswordHash("p", lBob.Password));
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.LogText.Contains("Creating New User " + lChanges.UserName));
            }
            try
            {
                Assert.True(LoginManager.Login_GartetixUserWithAuth(new CurrentUserEnvironment(), lChanges.UserName, "p", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lLoginStatus));
            }
            finally
            {
                RightsManager.CurrentUser = null;
            }
        }

        /// <summary>
        /// Deletion through SaveUsers treats users and groups differently. A user row stays but is
        /// masked, and it ends inactive even when the same change also sets IsActive to true. A
        /// group row is removed together with its rights sets.
        /// </summary>
        [Fact]
        public void SaveUsers_DeletingMasksAUser_AndDeletesAGroupWithItsRightsSets()
        {
            var lGraph = Graph.NewProject();
            var lUser = NewUserWithSid("S-1-5-21-" + Guid.NewGuid().ToString("N"));
            var lStillActive = NewUserWithSid("S-1-5-21-" + Guid.NewGuid().ToString("N"));
            User lGroup;
            using (var lContext = Store.Context())
            {
                lGroup = new User { UserName = Graph.Unique("grp"), FullName = "Gruppe", IsGroup = true, IsActive = true, LastRightsRefresh = DateTime.Now };
                lContext.Users.Add(lGroup);
                lContext.SaveChanges();
            }
            SaveRightsSet(lGroup, lGraph.ProjectID);

            using (var lContext = Store.Context())
            {
                var lUsers = new Dictionary<int, UnsavedChanges_User>
                {
                    { lUser.UserID, new UnsavedChanges_User { IsDeleted = true } },
                    { lStillActive.UserID, new UnsavedChanges_User { IsActive = true, IsDeleted = true } },   // Änderung hält noch "aktiv"
                    { lGroup.UserID, new UnsavedChanges_User { IsDeleted = true } },
                };
                // Failures are collected per user id in lFailed instead of stopping the batch, so
                // an empty dictionary means all three changes were saved.
                XControllerSave.SaveUsers(Admin(), lUsers, lContext, out Dictionary<int, Status_UserSaving> lFailed);
                Assert.Empty(lFailed);
            }
            using (var lContext = Store.Context())
            {
                var lMasked = lContext.Users.Find(lUser.UserID);
                // The name is replaced by asterisks of the same length, so a seven-character name
                // becomes "*******". The SID is also emptied.
                Assert.Equal(new string('*', lUser.UserName.Length), lMasked.UserName);
                Assert.Equal(string.Empty, lMasked.WindowsUserSID);
                Assert.False(lMasked.IsActive);
                Assert.False(lContext.Users.Find(lStillActive.UserID).IsActive);
                Assert.Null(lContext.Users.FirstOrDefault(u => u.UserID == lGroup.UserID));
                // The deleted group's rights sets are gone as well, so no rights set refers to the
                // removed group.
                Assert.False(lContext.UserRightsSets.Any(s => s.UserID == lGroup.UserID));
            }
        }

        /// <summary>
        /// An id with no stored user is reported as Error_UserNotFound under that id in the failure
        /// dictionary. RefreshUserFromContext returns false and a null user for the same id.
        /// </summary>
        [Fact]
        public void SaveUsersAndRefresh_UnknownUserId_IsReportedAsNotFound()
        {
            using (var lContext = Store.Context())
            {
                // 987654 is an id the test expects no stored user to have.
                var lUsers = new Dictionary<int, UnsavedChanges_User> { { 987654, new UnsavedChanges_User { FullName = "x" } } };
                XControllerSave.SaveUsers(Admin(), lUsers, lContext, out Dictionary<int, Status_UserSaving> lFailed);
                Assert.Equal(Status_UserSaving.Error_UserNotFound, lFailed[987654]);

                Assert.False(XControllerSave.RefreshUserFromContext(Admin(), 987654, lContext, out User lUser, out Status_UserSaving lStatus));
                Assert.Null(lUser);
            }
        }

        /// <summary>
        /// CreateUser returns the new user's id, which must be above 0. Two rights sets for that
        /// user, one on the project and one on its report collection, are saved as a list and both
        /// end up stored.
        /// </summary>
        [Fact]
        public void SaveUserRightsSetList_SavesEachSet_AndRightsManagerCreateUserGivesTheNewId()
        {
            var lGraph = Graph.NewProject();
            var lUser = new User { UserName = Graph.Unique("carl"), FullName = "Carl", IsActive = true, LastRightsRefresh = DateTime.Now };
            // The returned id, not the User object, is what the rights sets below refer to.
            int lId = RightsManager.CreateUser(lUser);
            Assert.True(lId > 0);
            var lSets = new List<UnsavedChanges_UserRightsSet>
            {
                new UnsavedChanges_UserRightsSet { UserID = lId, ProjectID = lGraph.ProjectID, IsVisible = true },
                new UnsavedChanges_UserRightsSet { UserID = lId, ProjectID = lGraph.ProjectID, ReportCollectionID = lGraph.ReportCollectionID, AllowEdit = true },
            };
            using (var lContext = Store.Context())
            {
                // The list overload reports failures as one tuple per failed set, so an empty list
                // means both sets were saved.
                XControllerSave.SaveUserRightsSet(Admin(), lSets, lContext, out List<Tuple<int?, int, Status_UserRightsSetSaving>> lFailed);
                Assert.Empty(lFailed);
                Assert.Equal(2, lContext.UserRightsSets.Count(s => s.UserID == lId));
                // Single expects exactly one of this user's sets to point at the collection, which
                // holds because the project-level set has no ReportCollectionID.
                Assert.True(lContext.UserRightsSets.Single(s => s.UserID == lId && s.ReportCollectionID == lGraph.ReportCollectionID).AllowEdit);
            }
        }

        /// <summary>
        /// Settings saved for the signed-in user are stored compressed in the Settings column. They
        /// read back unchanged through DecompressSettings and are also kept in
        /// RightsManager.CurrentUserSettings.
        /// </summary>
        [Fact]
        public void SaveUserSettings_StoresTheLoggedInUsersSettingsCompressed()
        {
            var lUser = Graph.NewUser("pw");
            try
            {
                // The sign-in uses the static RightsManager.UserEnvironment. SaveUserSettings gets
                // no user argument but writes to this user's row, so this static sign-in decides
                // whose row is written.
                Assert.True(LoginManager.Login_GartetixUserWithAuth(RightsManager.UserEnvironment, lUser.UserName, "pw", GartetixApplicationFamily.GartetixXPhenix, false, out Status_Login lStatus));
                string lJson = "{\"ShowWaitFormMotD\":true}";
                using (var lContext = Store.Context())
                    LoginManager.SaveUserSettings(lJson, lContext);

                using (var lContext = Store.Context())
                {
                    var lRow = lContext.Users.Find(lUser.UserID);
                    // The stored value differs from the JSON, while DecompressSettings returns it
                    // character for character.
                    Assert.NotEqual(lJson, lRow.Settings);
                    Assert.Equal(lJson, lRow.DecompressSettings);
                }
                Assert.Equal(lJson, RightsManager.CurrentUserSettings);
            }
            finally
            {
                // The user is cleared on the static environment and on RightsManager, and the
                // cached settings are dropped, so no later test sees this sign-in.
                RightsManager.UserEnvironment.CurrentUser = null;
                RightsManager.CurrentUser = null;
                RightsManager.ClearUserSettings();
            }
        }

        #endregion

        #region Offline-Modus

        /// <summary>
        /// With both offline settings removed, CheckForOfflineMode is expected to create them under
        /// Application/OfflineMode as "True" and to set the matching static flags. The offline path
        /// then exists on disk and ends in gartetixX/offlinemode, and nothing is checked out.
        /// </summary>
        [Fact]
        public void CheckForOfflineMode_CreatesTheMissingSettingsAsTrue_AndGivesTheLocalPath()
        {
            using (var lContext = Store.Context())
            {
                RemoveSettings(lContext, "OfflineModeActive", "OfflineModeDefault");
                // Called on the same context that removed the settings, so it finds them missing.
                RightsManager.CheckForOfflineMode(lContext);
            }
            using (var lContext = Store.Context())
            {
                Assert.Equal("True", lContext.Settings.Single(s => s.SettingCategory == "Application" && s.SettingGroup == "OfflineMode" && s.SettingName == "OfflineModeActive").Value);
                Assert.Equal("True", lContext.Settings.Single(s => s.SettingCategory == "Application" && s.SettingGroup == "OfflineMode" && s.SettingName == "OfflineModeDefault").Value);
            }
            Assert.True(RightsManager.ApplicationOfflineModeAvailable);
            Assert.True(RightsManager.OfflineModeDefault);

            // GetOfflineModePath has to return a directory that exists. The expected ending is
            // built with Path.Combine so that the separator matches the platform.
            string lPath = RightsManager.GetOfflineModePath();
            Assert.True(Directory.Exists(lPath));
            Assert.EndsWith(Path.Combine("gartetixX", "offlinemode"), lPath);
            Assert.False(RightsManager.OfflineModeIsCheckedOut);
        }

        /// <summary>
        /// For a hosting user, saving the offline-mode setting still stores OfflineModeActive as
        /// "False", and CheckForOfflineMode then reports offline mode as unavailable.
        /// </summary>
        [Fact]
        public void OfflineMode_IsSwitchedOffForHostingUsers()
        {
            var lAdmin = Admin();
            try
            {
                lAdmin.IsHostingUser = true;
                using (var lContext = Store.Context())
                {
                    // The save returns true even though the stored OfflineModeActive value ends up
                    // as "False".
                    Assert.True(XControllerSave.SaveSetting_OfflineMode(lAdmin, true, true, lContext));
                    Assert.Equal("False", lContext.Settings.Single(s => s.SettingName == "OfflineModeActive").Value);
                    RightsManager.CheckForOfflineMode(lContext);
                }
                Assert.False(RightsManager.ApplicationOfflineModeAvailable);
            }
            finally
            {
                // The hosting flag is cleared before the same save runs again, so the setting and
                // the static availability flag are rewritten by a non-hosting save.
                lAdmin.IsHostingUser = false;
                using (var lContext = Store.Context())
                {
                    XControllerSave.SaveSetting_OfflineMode(lAdmin, true, true, lContext);
                    RightsManager.CheckForOfflineMode(lContext);
                }
            }
        }

        /// <summary>
        /// Writes an ini file with a [Laptop] section and expects the laptop path to be read back
        /// from it. With laptop mode not checked out, the cleanup returns true and the path then
        /// reads as null. The ini file is restored or deleted afterwards.
        /// </summary>
        [Fact]
        public void LegacyLaptopMode_PathComesFromTheIni_AndTheSectionIsRemovedWhenNotCheckedOut()
        {
            string lIni = IniTools.IniFilePath;
            // Any existing ini content is kept as text so that finally can write it back. Null
            // means no file existed, and finally then deletes the test file instead.
            string lBackup = File.Exists(lIni) ? File.ReadAllText(lIni) : null;
            // The laptop folder is only a unique path written into the ini and is never created on
            // disk.
            string lLaptopFolder = Path.Combine(Path.GetTempPath(), "gartetix-tests", Guid.NewGuid().ToString("N"));
            try
            {
                // The ini's directory may not exist yet, and File.WriteAllText would fail without
                // it.
                Directory.CreateDirectory(Path.GetDirectoryName(lIni));
                // The file is replaced with this one section, written with CRLF line endings.
                File.WriteAllText(lIni, "[Laptop]\r\nProjektsPfadDefault_L=" + lLaptopFolder + "\r\n");
                Assert.Equal(lLaptopFolder, RightsManager.GetLegacyLaptopModePath());
                Assert.False(RightsManager.LegacyLaptopModeIsCheckedOut);

                Assert.True(RightsManager.CleanUpLegacyLaptopModeIni());
                Assert.Null(RightsManager.GetLegacyLaptopModePath());
            }
            finally
            {
                if (lBackup != null) File.WriteAllText(lIni, lBackup); else File.Delete(lIni);
            }
        }

        #endregion

        #region Lizenzdaten und Lizenznutzung

        /// <summary>
        /// Fixed licence data shared by the licence tests. Saving the same values twice lets the
        /// encryption test check that an unchanged save writes nothing.
        /// </summary>
        private static LicenceCoreData TestLicence() => new LicenceCoreData { LicenceNumber = "TEST-0001", LicenceCustomerName = "Testkunde", LicenceType = LicenceTypes.Arbeitsplatz, LicenceDays = 365, MaxAvailableLicences = 5 };

        /// <summary>
        /// Saves the licence core data and reads it back through the settings, and every field has
        /// to round-trip. The stored LicenceDays and LicenceMaxAvailable values must not equal the
        /// plain numbers. Saving identical data again must leave the stored value and the work-log
        /// count unchanged.
        /// </summary>
        [Fact]
        public void LicenceCoreData_IsStoredWithEncryptedDaysAndSeats_AndReadBack()
        {
            var lAdmin = Admin();
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerSave.SaveAndUpdateLicenceCoreData(lAdmin, TestLicence(), lContext, out Status_LicenceCoreSave lStatus));
                Assert.Equal(Status_LicenceCoreSave.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lRead = XControllerDataLoad.GetLicenceCoreDataFromSettings(lAdmin, lContext);
                Assert.Equal("TEST-0001", lRead.LicenceNumber);
                Assert.Equal("Testkunde", lRead.LicenceCustomerName);
                Assert.Equal(LicenceTypes.Arbeitsplatz, lRead.LicenceType);
                Assert.Equal(365, lRead.LicenceDays);
                Assert.Equal(5, lRead.MaxAvailableLicences);
                Assert.NotEqual("365", lContext.Settings.Single(s => s.SettingCategory == "Licence" && s.SettingName == "LicenceDays").Value);
                Assert.NotEqual("5", lContext.Settings.Single(s => s.SettingCategory == "Licence" && s.SettingName == "LicenceMaxAvailable").Value);

                // dieselben Daten noch einmal: gleicher Chiffretext, nichts neu geschrieben oder protokolliert
                string lDays = lContext.Settings.Single(s => s.SettingName == "LicenceDays").Value;
                // The log entries are counted before the second save so that the count can be
                // compared after it.
                int lLogs = lContext.WorkLogs.Count(w => w.LogText.Contains("LicenceDays-Setting set to"));
                Assert.True(XControllerSave.SaveAndUpdateLicenceCoreData(lAdmin, TestLicence(), lContext, out Status_LicenceCoreSave lStatus));
                // GetDatabaseValues reads from the database instead of the tracked entity, so this
                // shows that nothing new was written, not just that the in-memory value matches.
                Assert.Equal(lDays, lContext.Entry(lContext.Settings.Single(s => s.SettingName == "LicenceDays")).GetDatabaseValues().GetValue<string>("Value"));
                Assert.Equal(lLogs, lContext.WorkLogs.Count(w => w.LogText.Contains("LicenceDays-Setting set to")));
            }
        }

        /// <summary>
        /// Replacing the stored LicenceDays value in memory with the plain "365" makes the read
        /// return 0 for the days. The seat count also reads 0 even though its stored value was left
        /// alone.
        /// </summary>
        [Fact]
        public void LicenceCoreData_WithUnencryptedDays_GivesNoDaysAndNoSeats()
        {
            var lAdmin = Admin();
            using (var lContext = Store.Context())
            {
                Assert.True(XControllerSave.SaveAndUpdateLicenceCoreData(lAdmin, TestLicence(), lContext, out Status_LicenceCoreSave lStatus));
            }
            using (var lContext = Store.Context())
            {
                // nur im Kontext geändert, nicht gespeichert
                lContext.Settings.Single(s => s.SettingCategory == "Licence" && s.SettingName == "LicenceDays").Value = "365";
                // The read uses the same context, so it sees the unsaved change, while the row in
                // the store is never altered.
                var lRead = XControllerDataLoad.GetLicenceCoreDataFromSettings(lAdmin, lContext);
                Assert.Equal(0, lRead.LicenceDays);
                Assert.Equal(0, lRead.MaxAvailableLicences);
            }
        }

        [Fact]
        public void DeleteLicenceUsageForUserName_RemovesTheSeatAndClosesItsLicenceLog()
        {
            var lUser = Graph.NewUser();
            var lAdmin = Admin();
            int lLogId;
            using (var lContext = Store.Context())
            {
                var lLog = new LicenceLog { UserID = lUser.UserID, PCName = "PC-TEST", StartDateTime = DateTime.Now, LicenceType = LicenceTypes.Arbeitsplatz };
                lContext.LicenceLogs.Add(lLog);
                lContext.SaveChanges();
                // The log is saved first so that its generated id can go onto the usage row.
                lLogId = lLog.LicenceLogID;
                lContext.LicenceUsages.Add(new LicenceUsage { UserID = lUser.UserID, GartetixUserName = lUser.UserName, LicenceLogID = lLogId, CreationDate = DateTime.Now, ClientLastConnectionDate = DateTime.Now, ComputerName = "PC-TEST" });
                lContext.SaveChanges();

                Assert.True(XControllerSave.DeleteLicenceUsageForUserName(lAdmin, lUser.UserName, lContext, out Status_LicenceUsage lStatus));
                Assert.Equal(Status_LicenceUsage.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                Assert.False(lContext.LicenceUsages.Any(u => u.GartetixUserName == lUser.UserName));
                var lLog = lContext.LicenceLogs.Find(lLogId);
                Assert.NotNull(lLog.EndDateTime);
                Assert.True(lLog.TakenOfflineByAdmin);
                // TakenOfflineByID must equal CurrentUserId of the environment passed to the
                // delete call.
                Assert.Equal(lAdmin.CurrentUserId, lLog.TakenOfflineByID);
            }
        }

        #endregion

        #region Lizenz-Funktionsmatrix und Demozeitraum

        [Fact]
        public void LicenceFunctionMatrix_IsReadFromTheEmbeddedResource_AndUnlocksNothing()
        {
            Store.EnsureMigrated();
            // ApplicationMode is static and the loop changes it, so the value is saved here and
            // restored in finally.
            var lSavedMode = CurrentState.ApplicationMode;
            try
            {
                foreach (ApplicationMode vMode in Enum.GetValues(typeof(ApplicationMode)))
                {
                    CurrentState.ApplicationMode = vMode;
                    foreach (LicenceRights vRight in Enum.GetValues(typeof(LicenceRights)))
                        Assert.Equal(FunctionMode.Disallowed, LicenceRightManager.Instance.GetFunctionMode(vRight));
                }
            }
            finally
            {
                CurrentState.ApplicationMode = lSavedMode;
            }
        }

        [Fact]
        public void DemoPeriod_CountsFromTheFirstLaunchDate_WhichIsStoredEncrypted()
        {
            // As a worked example, a 30-day period that started 10 days ago leaves 30 - 10 = 20
            // days.
            Assert.Equal(20, LicenceRightManager.DemoDaysRemaining(30, DateTime.Today.AddDays(-10)));
            try
            {
                using (var lContext = Store.Context())
                {
                    RemoveSettings(lContext, "LaunchValue", "LightVersionStartedAt");
                    // The start date is written in yyyyMMdd form, 40 days back. LaunchValue was
                    // removed just before, so any LaunchValue found later was created from this
                    // setting.
                    SetSetting(lContext, "Security", "General", "LightVersionStartedAt", DateTime.Today.AddDays(-40).ToString("yyyyMMdd"));

                    // With the start 40 days back, a 30-day period is over and a 60-day period is
                    // not. A period of 0 is not reported as over either.
                    Assert.True(LicenceRightManager.IsDemoPeriodOver(30, lContext));
                    Assert.False(LicenceRightManager.IsDemoPeriodOver(60, lContext));
                    Assert.False(LicenceRightManager.IsDemoPeriodOver(0, lContext));
                    Assert.Equal(DateTime.Today.AddDays(-40), LicenceRightManager.GetAppFirstLaunchDate(lContext).Date);
                    string lStored = lContext.Settings.Single(s => s.SettingCategory == "Security" && s.SettingName == "LaunchValue").Value;
                    // The stored LaunchValue must exist and must not parse as a date, so the
                    // first-launch date is not kept in readable form.
                    Assert.False(DateTime.TryParse(lStored, out DateTime lPlain));
                }
            }
            finally
            {
                // Both settings are removed again so that later tests do not inherit the backdated
                // start date.
                using (var lContext = Store.Context())
                    RemoveSettings(lContext, "LaunchValue", "LightVersionStartedAt");
            }
        }

        #endregion
    }
}
