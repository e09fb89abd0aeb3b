/*
 * Lists security groups as name and SID pairs. GetDomainGroups looks up the computer's domain and
 * picks a domain context when that works or a local machine context when it throws, then searches
 * that context for every group and wraps each hit in a new DomainGroup. DomainGroup only carries
 * the two strings, settable by its constructor alone, and shows its name through ToString.
 */
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public class DomainGroup
    {
        public DomainGroup(string aGroupName, string aGroupSid)
        {
            GroupName = aGroupName;
            GroupSid = aGroupSid;
        }
        public string GroupName { get; private set; }

        public string GroupSid { get; private set; }

        /// <summary>
        /// Lists and text output of a DomainGroup therefore show the group name, not the SID.
        /// </summary>
        public override string ToString()
        {
            return GroupName;
        }
    }

    public static class DomainManager
    {
        public static List<DomainGroup> GetDomainGroups()
        {

            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DomainManager", "GetDomainGroups()");
            List<DomainGroup> domainGroups = new List<DomainGroup>();
            PrincipalContext domainContext = null;

            //Check membership
            var domainJoined = false;
            try {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DomainManager", "Check if system is joined to a domain");
                // This call throws when the computer is not in a domain; the bare catch takes any
                // exception as that case and leaves domainJoined false.
                Domain d = Domain.GetComputerDomain();
                domainJoined = true;
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DomainManager", "Domain found: "+d);
            }
            catch 
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DomainManager", "System is not member of a domain. Local groups used only for testing and developement.");
            }

            // LACAL
            if (!domainJoined) {
                domainContext = new PrincipalContext(ContextType.Machine);
            }
            else { 
                domainContext = new PrincipalContext(ContextType.Domain);
            }
            // An empty GroupPrincipal acts as a filter matching every group in the context; the
            // using blocks dispose results, searcher, filter and context in reverse order.
            using (domainContext)
            using (GroupPrincipal yourGrp = new GroupPrincipal(domainContext))
            using (PrincipalSearcher srch = new PrincipalSearcher(yourGrp))
            using (PrincipalSearchResult<Principal> results = srch.FindAll())
            {
                foreach (var found in results)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DomainManager", "Group found: "+ found.Name + " -> "+found.Sid?.ToString());
                    domainGroups.Add(new DomainGroup(found.Name, found.Sid.ToString()));
                }
            }

            return domainGroups;
        }


    }
}
