// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Tools
{
    /// <summary>
    /// Windows-Benutzer und -Gruppen der Domäne (ersatzweise der lokalen Maschine) über
    /// System.DirectoryServices.AccountManagement bzw. WindowsIdentity.
    /// <para/>
    /// Ist kein PrincipalContext zu bekommen (keine Domäne/kein Rechnerkonto erreichbar, oder unter Mono, wo
    /// AccountManagement fehlt), liefern die Abfragen leere Listen bzw. null statt einer Ausnahme.
    /// Alle Zugriffe auf AccountManagement-Typen stehen in eigenen Methoden, damit ein beim JIT-Übersetzen
    /// fehlendes Assembly innerhalb des try/catch des Aufrufers auftritt.
    /// </summary>
    public static class WindowsUserTools
    {
        /// <summary>
        /// Alle Gruppen der Domäne bzw. der lokalen Maschine.
        /// </summary>
        public static List<WindowsUser> GetAllWindowsGroups()
        {
            try
            {
                return LoadPrincipals(true);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "WindowsUserTools.GetAllWindowsGroups", "No principal context available: " + ex.Message, ex);
                return new List<WindowsUser>();
            }
        }

        /// <summary>
        /// Alle Benutzer der Domäne bzw. der lokalen Maschine.
        /// </summary>
        public static List<WindowsUser> GetAllWindowsUsers()
        {
            try
            {
                return LoadPrincipals(false);
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "WindowsUserTools.GetAllWindowsUsers", "No principal context available: " + ex.Message, ex);
                return new List<WindowsUser>();
            }
        }

        /// <summary>
        /// Gibt die Einträge aus <paramref name="aGroupNames"/> zurück (in deren Schreibweise), in deren Gruppe der
        /// Benutzer direkt oder über verschachtelte Gruppen Mitglied ist.
        /// </summary>
        public static List<string> CheckUserIsInGroup(string aUserName, List<string> aGroupNames)
        {
            List<string> lResult = new List<string>();
            if (string.IsNullOrWhiteSpace(aUserName) || aGroupNames == null || aGroupNames.Count == 0)
                return lResult;

            try
            {
                HashSet<string> lUserGroups = LoadGroupNamesOfUser(aUserName);
                lResult.AddRange(aGroupNames.Where(s => !string.IsNullOrWhiteSpace(s) && lUserGroups.Contains(s)));
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "WindowsUserTools.CheckUserIsInGroup", "No principal context available: " + ex.Message, ex);
            }

            return lResult;
        }

        /// <summary>
        /// SID des angemeldeten Benutzers. Liefert die Laufzeit keine SID (unter Mono ist
        /// WindowsIdentity.User null bzw. nicht implementiert), wird der Benutzername zurückgegeben.
        /// </summary>
        public static string GetCurrentUserSID()
        {
            try
            {
                using (WindowsIdentity lIdentity = WindowsIdentity.GetCurrent())
                {
                    string lSid = null;
                    try
                    {
                        lSid = lIdentity.User?.Value;
                    }
                    catch (NotImplementedException)
                    {
                        lSid = null;
                    }

                    if (!string.IsNullOrWhiteSpace(lSid))
                        return lSid;

                    return string.IsNullOrWhiteSpace(lIdentity.Name) ? Environment.UserName : lIdentity.Name;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "WindowsUserTools.GetCurrentUserSID", ex.Message, ex);
                return Environment.UserName;
            }
        }

        /// <summary>
        /// Sucht den Benutzer mit der angegebenen SID in der Domäne bzw. auf der lokalen Maschine.
        /// Ist die Suche nicht möglich und ist es die SID des angemeldeten Benutzers (siehe <see cref="GetCurrentUserSID"/>),
        /// wird der angemeldete Benutzer aus den Umgebungsdaten zurückgegeben; sonst null.
        /// </summary>
        public static WindowsUser GetUserBySID(string aSid)
        {
            if (string.IsNullOrWhiteSpace(aSid))
                return null;

            try
            {
                WindowsUser lUser = FindUserBySid(aSid);
                if (lUser != null)
                    return lUser;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Warning, "WindowsUserTools.GetUserBySID", "No principal context available: " + ex.Message, ex);
            }

            if (string.Equals(aSid, GetCurrentUserSID(), StringComparison.OrdinalIgnoreCase))
            {
                return new WindowsUser()
                {
                    AccountName = Environment.UserName,
                    DomainName = Environment.UserDomainName,
                    DisplayName = Environment.UserName,
                    WindowsSID = aSid
                };
            }

            return null;
        }

        #region AccountManagement (nur in eigenen Methoden verwenden)

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<WindowsUser> LoadPrincipals(bool aGroups)
        {
            List<WindowsUser> lResult = new List<WindowsUser>();
            using (PrincipalContext lContext = CreatePrincipalContext())
            {
                using (Principal lFilter = aGroups ? (Principal)new GroupPrincipal(lContext) : new UserPrincipal(lContext))
                using (PrincipalSearcher lSearcher = new PrincipalSearcher(lFilter))
                {
                    foreach (Principal vPrincipal in lSearcher.FindAll())
                    {
                        using (vPrincipal)
                        {
                            lResult.Add(ToWindowsUser(vPrincipal, lContext));
                        }
                    }
                }
            }

            return lResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static HashSet<string> LoadGroupNamesOfUser(string aUserName)
        {
            HashSet<string> lGroupNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (PrincipalContext lContext = CreatePrincipalContext())
            using (UserPrincipal lUser = UserPrincipal.FindByIdentity(lContext, aUserName))
            {
                if (lUser == null)
                    return lGroupNames;

                List<Principal> lGroups;
                try
                {
                    // enthält auch verschachtelte Sicherheitsgruppen
                    lGroups = lUser.GetAuthorizationGroups().ToList();
                }
                catch (PrincipalException)
                {
                    lGroups = lUser.GetGroups().ToList();
                }

                foreach (Principal vGroup in lGroups)
                {
                    using (vGroup)
                    {
                        if (!string.IsNullOrWhiteSpace(vGroup.SamAccountName))
                            lGroupNames.Add(vGroup.SamAccountName);
                        if (!string.IsNullOrWhiteSpace(vGroup.Name))
                            lGroupNames.Add(vGroup.Name);
                    }
                }
            }

            return lGroupNames;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WindowsUser FindUserBySid(string aSid)
        {
            using (PrincipalContext lContext = CreatePrincipalContext())
            using (UserPrincipal lUser = UserPrincipal.FindByIdentity(lContext, IdentityType.Sid, aSid))
            {
                return lUser == null ? null : ToWindowsUser(lUser, lContext);
            }
        }

        /// <summary>
        /// Domänen-Kontext, wenn der Rechner zu einer erreichbaren Domäne gehört, sonst der lokale Rechner-Kontext.
        /// </summary>
        private static PrincipalContext CreatePrincipalContext()
        {
            PrincipalContext lDomainContext = null;
            try
            {
                lDomainContext = new PrincipalContext(ContextType.Domain);
                // Zugriff erzwingen, damit eine nicht erreichbare Domäne schon hier auffällt
                if (string.IsNullOrEmpty(lDomainContext.ConnectedServer))
                    throw new PrincipalServerDownException("No domain controller");
                return lDomainContext;
            }
            catch (Exception)
            {
                lDomainContext?.Dispose();
                return new PrincipalContext(ContextType.Machine);
            }
        }

        private static WindowsUser ToWindowsUser(Principal aPrincipal, PrincipalContext aContext)
        {
            string lAccountName = string.IsNullOrWhiteSpace(aPrincipal.SamAccountName) ? aPrincipal.Name : aPrincipal.SamAccountName;
            return new WindowsUser()
            {
                AccountName = lAccountName,
                DomainName = aContext.ContextType == ContextType.Machine ? Environment.MachineName : Environment.UserDomainName,
                DisplayName = string.IsNullOrWhiteSpace(aPrincipal.DisplayName) ? (aPrincipal.Name ?? lAccountName) : aPrincipal.DisplayName,
                WindowsSID = aPrincipal.Sid?.Value
            };
        }

        #endregion
    }
}
