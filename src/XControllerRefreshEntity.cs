/*
 * Brings entities held by a long-lived Entity Framework 6 context back in line with the database
 * and explicitly loads the related rows a caller asks for. Most methods first look for the entity
 * among the context's tracked entries and Reload it, or query it when it is untracked, then walk
 * chosen navigation properties with Reference/Collection Load. Bool flags pick the layers, and the
 * company, employee and project-data methods call each other, sharing a list of visited IDs so
 * that mother-company chains end. Results come back through return values, out statuses and
 * CurrentUserEnvironment.Log, with some failures rethrown and others swallowed.
 */
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Data.Entity.Validation;
using System.Drawing.Printing;
using System.Security.Permissions;
using System.Collections;
using System.Reflection.Emit;
using DevExpress.XtraBars;
using DevExpress.Export.Xl;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using DevExpress.XtraRichEdit.API.Word;
using System.Xml.Linq;
using System.Data.SqlClient;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Holds no fields; each method works on the context passed in, whose lifetime the caller owns,
    /// apart from GetAgendaProjectDatas_RefreshAllLayers, which disposes it when the agenda has
    /// AgendaProjectDatas.
    /// </summary>
    public static class XControllerRefreshEntity
    {
        #region CompanyRefreshLayers() and EmployeeRefreshLayers()

        /// <summary>
        /// Loads the chosen related data of aCompanyToRefresh into aContext and returns the same
        /// instance. Each flag is checked on its own, so any mix is allowed and all false does
        /// nothing. With reMotherCompany the method recurses up the mother chain with the same
        /// flags, and aRefreshedCompanies collects the mother IDs already visited so that a cycle
        /// stops. Example: A's mother is B and B's mother is A. B is added and refreshed, then A is
        /// added and refreshed, then B is found in the list and the recursion ends.
        /// </summary>
        public static Company CompanyRefreshLayers(Company aCompanyToRefresh, Entities aContext, bool reFunctions, bool reAttributes, bool reEmployees, bool reDepartments, bool reImage, bool reAddressData, bool reMotherCompany, List<int> aRefreshedCompanies = null)
        {
            if (reFunctions == true)
            {
                // Querying the function rows directly, instead of Entry().Collection().Load(),
                // lets Include fetch each row's Function in the same round trip; the rows land in
                // the context rather than being returned.
                aContext.CompanyFunctions.Where(cf => cf.CompanyID == aCompanyToRefresh.CompanyID).Include(cf => cf.Function).Load();
            }

            if (reAttributes == true)
            {
                // The string path loads each value's Attribute and that attribute's
                // AttributeOptions together.
                aContext.CompanyAttributeValues.Where(c => c.CompanyID == aCompanyToRefresh.CompanyID).Include("Attribute.AttributeOptions").Load();
            }

            if (reEmployees == true)
            {
                // Explicit collection load; rows the context already tracks keep their in-memory
                // values, because a load does not overwrite tracked entities.
                aContext.Entry(aCompanyToRefresh).Collection(c => c.Employees).Load();
            }

            if (reDepartments == true)
            {
                aContext.Entry(aCompanyToRefresh).Collection(c => c.Departments).Load();
            }

            if (reImage == true)
            {
                aContext.Entry(aCompanyToRefresh).Reference(c => c.CompanyImage).Load();
            }

            if (reAddressData == true)
            {
                // Mail addresses and telephones share one flag, so they are always loaded
                // together.
                aContext.Entry(aCompanyToRefresh).Collection(c => c.CompanyMailAddresses).Load();
                aContext.Entry(aCompanyToRefresh).Collection(c => c.CompanyTelephones).Load();
            }

            if (reMotherCompany == true)
            {
                // A company without a MotherCompanyID is the top of its chain, which ends the
                // recursion.
                if (aCompanyToRefresh.MotherCompanyID.HasValue == true)
                {
                    aContext.Entry(aCompanyToRefresh).Reference(c => c.MotherCompany).Load();

                    // Created for the first caller that passes null; the new list is then handed
                    // down through every recursive call so all levels share it.
                    if (aRefreshedCompanies == null)
                    {
                        aRefreshedCompanies = new();
                    }

                    // Only mother IDs are recorded, never the starting company's own ID. In the
                    // A/B cycle above, A is therefore refreshed twice, once as the start and once
                    // as B's mother, before B is found in the list.
                    if (aRefreshedCompanies.Contains(aCompanyToRefresh.MotherCompanyID.Value) == false)
                    {
                        aRefreshedCompanies.Add(aCompanyToRefresh.MotherCompanyID.Value);
                        CompanyRefreshLayers(aCompanyToRefresh.MotherCompany, aContext, reFunctions, reAttributes, reEmployees, reDepartments, reImage, reAddressData, reMotherCompany, aRefreshedCompanies);
                    }
                }
            }


            return aCompanyToRefresh;
        }

        /// <summary>
        /// Loads the selected related data of one employee and returns the same instance. The
        /// method never checks aRefreshedEmployees itself; it only appends the employee's ID, so a
        /// caller such as EmployeeProjectDataRefreshLayers can skip employees already handled. Any
        /// exception from the loads is swallowed, so on failure the employee comes back with
        /// whatever layers were loaded before the error.
        /// </summary>
        public static Employee EmployeeRefreshLayers(Employee aEmployeeToRefresh, Entities aContext, bool reFunctions, bool reAttributes, bool reCompany, bool reDepartment, bool reImage, bool reAddressData, List<int> aRefreshedEmployees = null)
        {
            try
            {
                if (aRefreshedEmployees != null)
                {
                    // Recorded before any load, so the ID is in the list even when a later load
                    // throws.
                    aRefreshedEmployees.Add(aEmployeeToRefresh.EmployeeID);
                }

                if (reFunctions == true)
                {
                    // Same query-and-Include pattern as for companies, keyed by EmployeeID.
                    aContext.EmployeeFunctions.Where(ef => ef.EmployeeID == aEmployeeToRefresh.EmployeeID).Include(ef => ef.Function).Load();
                }

                if (reAttributes == true)
                {
                    aContext.EmployeeAttributeValues.Where(e => e.EmployeeID == aEmployeeToRefresh.EmployeeID).Include("Attribute.AttributeOptions").Load();
                }

                if (reCompany == true)
                {
                    aContext.Entry(aEmployeeToRefresh).Reference(e => e.Company).Load();
                }

                if (reDepartment == true)
                {
                    aContext.Entry(aEmployeeToRefresh).Reference(e => e.Department).Load();
                }

                if (reImage == true)
                {
                    aContext.Entry(aEmployeeToRefresh).Reference(e => e.EmployeeImage).Load();
                }

                if (reAddressData == true)
                {
                    aContext.Entry(aEmployeeToRefresh).Collection(e => e.EmployeeMailAddresses).Load();
                    aContext.Entry(aEmployeeToRefresh).Collection(e => e.EmployeeTelephones).Load();
                }
            }
            catch (Exception)
            {
                /*This is the case, if History refers to an Employee,that no longer exists in current DataBase*/
            }

            // Reached both on success and after a swallowed exception, so a non-null return does
            // not mean every requested layer was loaded.
            return aEmployeeToRefresh;
        }

        #endregion

        #region ProjectDataRefreshLayers()

        /// <summary>
        /// Loads the chosen layers of a project-specific company record, optionally its underlying
        /// Company and its mother chain, and finally its Project, then returns the same instance.
        /// aRefreshedCompanies mixes two kinds of keys: positive CompanyIDs, added before a Company
        /// is refreshed, and negated CompanyProjectDataIDs of the topmost mother record. As long as
        /// IDs are positive, the two kinds never collide. Callers can pass one list across many
        /// records so that each Company and each mother chain is handled once.
        /// </summary>
        public static CompanyProjectData CompanyProjectDataRefreshLayers(CompanyProjectData aCompanyProjectDataToRefresh, Entities aContext, bool reFunctions, bool reAttributes, bool reCompany, bool reEmployees, bool reDepartments, bool reImage, bool reAddressData, bool reMotherCompany, bool loadProject, List<int> aRefreshedCompanies = null)
        {
            if (reFunctions == true)
            {
                // Functions are keyed by CompanyProjectDataID here, so these are the
                // project-specific functions, not those of the linked Company.
                aContext.CompanyFunctions.Where(cf => cf.CompanyProjectDataID == aCompanyProjectDataToRefresh.CompanyProjectDataID).Include(cf => cf.Function).Load();
            }

            if (reAttributes == true)
            {
                // Attribute values, unlike functions, are looked up through the linked CompanyID.
                aContext.CompanyAttributeValues.Where(cpd => cpd.CompanyID == aCompanyProjectDataToRefresh.CompanyID).Include("Attribute.AttributeOptions").Load();
            }

            if (reCompany == true)
            {
                // Without a CompanyID there is no Company to load, and none of the company-level
                // refresh below runs.
                if (aCompanyProjectDataToRefresh.CompanyID.HasValue == true)
                {
                    if (aRefreshedCompanies == null)
                    {
                        aRefreshedCompanies = new();
                    }

                    // The CompanyID is checked before loading, so a Company already handled for
                    // another record in the same list is neither loaded nor recursed into again.
                    if (aRefreshedCompanies.Contains(aCompanyProjectDataToRefresh.CompanyID.Value) == false)
                    {
                        // Loading the reference here is what gives CompanyRefreshLayers a non-null
                        // Company instance to work on.
                        aContext.Entry(aCompanyProjectDataToRefresh).Reference(cpd => cpd.Company).Load();
                        aRefreshedCompanies.Add(aCompanyProjectDataToRefresh.CompanyID.Value);

                        // When this record has its own mother, the Company is refreshed without
                        // climbing the Company's mother chain (reMotherCompany false); the
                        // record's own mother chain is handled separately further down.
                        if (aCompanyProjectDataToRefresh.MotherCompanyID.HasValue == true)
                        {
                            //- Folgende Zeile ist vorhanden, da ich getestet habe, dass ich von einer CPD aus nicht in jedem Fall verhindern kann, dass das Mother-Objekt Referenzen zurückturned, die ebenfalls auf die jeweilige ChildCompanyProjectData verweisen
                            CompanyRefreshLayers(aCompanyProjectDataToRefresh.Company, aContext, reFunctions, reAttributes, reEmployees, reDepartments, reImage, reAddressData, false, aRefreshedCompanies);
                        }
                        else
                        {
                            // Without a record-level mother, the Company's own mother chain is
                            // followed whenever reMotherCompany is set.
                            CompanyRefreshLayers(aCompanyProjectDataToRefresh.Company, aContext, reFunctions, reAttributes, reEmployees, reDepartments, reImage, reAddressData, reMotherCompany, aRefreshedCompanies);
                        }
                    }
                }
            }

            if (reEmployees == true)
            {
                // Loads the employee records attached to this company record;
                // RefreshCompanyAndEmployeeProjectDataAllLayers reads this collection afterwards.
                aContext.Entry(aCompanyProjectDataToRefresh).Collection(cpd => cpd.EmployeeProjectData).Load();
            }

            if (reDepartments == true)
            {
                aContext.Entry(aCompanyProjectDataToRefresh).Collection(cpd => cpd.Departments).Load();
            }

            if (reImage == true)
            {
                aContext.Entry(aCompanyProjectDataToRefresh).Reference(cpd => cpd.CompanyImage).Load();
            }

            if (reAddressData == true)
            {
                aContext.Entry(aCompanyProjectDataToRefresh).Collection(cpd => cpd.CompanyProjectDataMailAddresses).Load();
                aContext.Entry(aCompanyProjectDataToRefresh).Collection(cpd => cpd.CompanyProjectDataTelephones).Load();
            }

            if (reMotherCompany == true)
            {
                // Only records with a MotherCompanyID walk the chain; the mother is itself a
                // CompanyProjectData.
                if (aCompanyProjectDataToRefresh.MotherCompanyID.HasValue == true)
                {
                    aContext.Entry(aCompanyProjectDataToRefresh).Reference(cpd => cpd.MotherCompany).Load();

                    // The walk starts at the direct mother loaded just above.
                    var mpdToRefresh = aCompanyProjectDataToRefresh.MotherCompany;
                    // Loads each MotherCompany reference in turn; when the loop ends, mpdToRefresh
                    // is the record without a MotherCompanyID.
                    while (mpdToRefresh.MotherCompanyID.HasValue)
                    {
                        aContext.Entry(mpdToRefresh).Reference(cpd => cpd.MotherCompany).Load();
                        mpdToRefresh = mpdToRefresh.MotherCompany;
                    }

                    if (aRefreshedCompanies == null)
                    {
                        aRefreshedCompanies = new();
                    }

                    // The topmost record's ID is negated before it goes into the shared list,
                    // which keeps it apart from the positive CompanyIDs stored there. Example:
                    // record 7 has mother 5, whose mother is 3. The loop ends at 3, -3 is added,
                    // and the method recurses into 5. Inside that call the walk from 5 again ends
                    // at 3, -3 is found, and no further recursion happens.
                    var lMotherId = (mpdToRefresh.CompanyProjectDataID * -1);
                    if (aRefreshedCompanies.Contains(lMotherId) == false)
                    {
                        aRefreshedCompanies.Add(lMotherId);
                        // The recursive call gets the direct mother, not the topmost one, together
                        // with the same flags and the shared list.
                        CompanyProjectDataRefreshLayers(aCompanyProjectDataToRefresh.MotherCompany, aContext, reFunctions, reAttributes, reCompany, reEmployees, reDepartments, reImage, reAddressData, reMotherCompany, loadProject, aRefreshedCompanies);
                    }
                }
            }

            if (loadProject == true)
            {//!!! Load() erfolgt am Ende, da das Projekt aus ca. 50 Tabellen besteht, sollte diese Action nach Möglichkeit vermieden werden!!!Fügt man eine CompanyProjectData in einen Agenda ein, so ist laden von Project Pflicht. Realtasks ist weiterhin aber auch noch zwingend erforderlich, da "Close schieben" implementiert ist.
                aContext.Entry(aCompanyProjectDataToRefresh).Reference(epd => epd.Project).Load();
            }

            return aCompanyProjectDataToRefresh;
        }

        /// <summary>
        /// Loads the selected layers of a project-specific employee record and returns the same
        /// instance. Null or a non-positive ID is only logged, and the record comes back unchanged.
        /// With aReEmployee the linked Employee is refreshed through EmployeeRefreshLayers unless
        /// its ID is already in aRefreshedEmployees. Any load failure is logged with the record's
        /// ID and rethrown.
        /// </summary>
        public static EmployeeProjectData EmployeeProjectDataRefreshLayers(CurrentUserEnvironment aEnvironment, EmployeeProjectData aEmployeeProjectDataToRefresh, Entities aContext, bool aReFunctions, bool aReAttributes, bool aReCompanyProjectData, bool aReEmployee, bool aReDepartment, bool aReImage, bool aReAddressData, bool aLoadProject, List<int> aRefreshedEmployees = null)
        {
            // Only records with a positive ID are loaded; the two else branches below log the
            // remaining cases.
            if (aEmployeeProjectDataToRefresh != null && aEmployeeProjectDataToRefresh.EmployeeProjectDataID > 0)
            {
                try
                {
                    if (aReFunctions == true)
                    {
                        aContext.EmployeeFunctions.Where(ef => ef.EmployeeProjectDataID == aEmployeeProjectDataToRefresh.EmployeeProjectDataID).Include(ef => ef.Function).Load();
                    }

                    if (aReAttributes == true)
                    {
                        aContext.EmployeeAttributeValues.Where(epd => epd.EmployeeProjectDataID == aEmployeeProjectDataToRefresh.EmployeeProjectDataID).Include("Attribute.AttributeOptions").Load();
                    }

                    if (aReCompanyProjectData == true)
                    {
                        aContext.Entry(aEmployeeProjectDataToRefresh).Reference(epd => epd.CompanyProjectData).Load();
                    }

                    if (aReEmployee == true)
                    {
                        if (aEmployeeProjectDataToRefresh.EmployeeID != null)
                        {
                            // A null list means no duplicate tracking, so the employee is
                            // refreshed every time. A non-null list is filled by
                            // EmployeeRefreshLayers, so a second record for the same employee
                            // skips both the load and the refresh.
                            if ((aRefreshedEmployees == null) || (aRefreshedEmployees.Contains(((int)aEmployeeProjectDataToRefresh.EmployeeID)) == false))
                            {
                                aContext.Entry(aEmployeeProjectDataToRefresh).Reference(epd => epd.Employee).Load();
                                // aReCompanyProjectData is passed in the reCompany position, so
                                // the same flag decides whether the employee's Company is loaded.
                                EmployeeRefreshLayers(aEmployeeProjectDataToRefresh.Employee, aContext, aReFunctions, aReAttributes, aReCompanyProjectData, aReDepartment, aReImage, aReAddressData, aRefreshedEmployees);
                            }
                        }
                    }

                    if (aReDepartment == true)
                    {
                        aContext.Entry(aEmployeeProjectDataToRefresh).Reference(epd => epd.Department).Load();
                    }

                    if (aReImage == true)
                    {
                        aContext.Entry(aEmployeeProjectDataToRefresh).Reference(epd => epd.EmployeeImage).Load();
                    }

                    if (aReAddressData == true)
                    {
                        aContext.Entry(aEmployeeProjectDataToRefresh).Collection(epd => epd.EmployeeProjectDataMailAddresses).Load();
                        aContext.Entry(aEmployeeProjectDataToRefresh).Collection(epd => epd.EmployeeProjectDataTelephones).Load();
                    }

                    if (aLoadProject == true)
                    {//!!! Load() erfolgt am Ende, da das Projekt aus ca. 50 Tabellen besteht, sollte diese Action nach Möglichkeit vermieden werden!!!Fügt man eine CompanyProjectData in einen Agenda ein, so ist laden von Project Pflicht. Realtasks ist weiterhin aber auch noch zwingend erforderlich, da "Close schieben" implementiert ist.
                        aContext.Entry(aEmployeeProjectDataToRefresh).Reference(epd => epd.Project).Load();
                    }
                }
                catch (System.Exception ex)
                {
                    // lId starts at 0 and takes the record's ID for the log message.
                    var lId = 0;

                    if (aEmployeeProjectDataToRefresh != null)
                    {
                        lId = aEmployeeProjectDataToRefresh.EmployeeProjectDataID;
                    }

                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".EmployeeProjectDataRefreshLayers()", "Error while refreshing EmployeeProjectData with ID: " + lId.ToString(), ex);
                    // Rethrown after logging, so the caller still sees the failure; unlike in
                    // EmployeeRefreshLayers, nothing is swallowed here.
                    throw;
                }
            }
            else if (aEmployeeProjectDataToRefresh == null)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".EmployeeProjectDataRefreshLayers()", "Tried to refresh EmplyoeeProjectData - NULL");
            }
            else if (aEmployeeProjectDataToRefresh.EmployeeProjectDataID <= 0)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".EmployeeProjectDataRefreshLayers()", "Tried to refresh EmplyoeeProjectData with invalid ID: " + aEmployeeProjectDataToRefresh.EmployeeProjectDataID.ToString());
            }

            // Returns the same object that was passed in, including null.
            return aEmployeeProjectDataToRefresh;
        }

        /// <summary>
        /// Refreshes every layer of each company record in the list, then every layer of all
        /// employee records attached to them. The nine true arguments in the company call switch on
        /// functions, attributes, company, employees, departments, image, address data, mother
        /// chain and project. One list tracks visited companies across all company records; it is
        /// then cleared and reused as the employee-ID list for the second loop.
        /// </summary>
        public static void RefreshCompanyAndEmployeeProjectDataAllLayers(CurrentUserEnvironment aEnvironment, List<CompanyProjectData> aListOfCompanyProjectDatasToRefresh, Entities aContext)
        {
            List<int>? lRefreshedCompanies = new();

            foreach (var lCpd in aListOfCompanyProjectDatasToRefresh)
            {
                // Because lRefreshedCompanies is shared, a Company or mother chain already
                // refreshed for an earlier record is skipped for later ones.
                CompanyProjectDataRefreshLayers(lCpd, aContext, true, true, true, true, true, true, true, true, true, lRefreshedCompanies);
            }

            // Cleared so that company IDs are not taken for employee IDs once the list is reused
            // below.
            lRefreshedCompanies.Clear();

            // The EmployeeProjectData collections were loaded by the reEmployees step above; the
            // HashSet keeps each record instance only once, even if it is reachable from two
            // company records.
            var lEpdInRefresh = new HashSet<EmployeeProjectData>(aListOfCompanyProjectDatasToRefresh.SelectMany(cpd => cpd.EmployeeProjectData));

            foreach (var lEpd in lEpdInRefresh)
            {
                // The list is passed as aRefreshedEmployees and EmployeeRefreshLayers fills it, so
                // each Employee is refreshed once across all records.
                EmployeeProjectDataRefreshLayers(aEnvironment, lEpd, aContext, true, true, true, true, true, true, true, true, lRefreshedCompanies);
            }
        }
        #endregion

        #region History, AgendaProjectDatas, TextBlockTemplates - get and refresh-all-layers

        /// <summary>
        /// Returns the agenda's non-deleted AgendaProjectDatas ordered by SortingNumber, after
        /// loading their employee, company, mother and function data and reloading entities that
        /// may hold stale values. aAgendaProjectDataIdsForRefresh limits the loading pass to those
        /// IDs, with null meaning all; the reload pass always covers every item. Errors are logged
        /// and give null, as does an agenda without AgendaProjectDatas. In every outcome of the try
        /// block aContext is disposed, so the caller cannot use it afterwards.
        /// </summary>
        public static IEnumerable<AgendaProjectData> GetAgendaProjectDatas_RefreshAllLayers(CurrentUserEnvironment aEnvironment, Agenda aAgenda, IEnumerable<int> aAgendaProjectDataIdsForRefresh, Entities aContext)
        {
            // This test reads the agenda's in-memory collection; when it is empty the method
            // returns null without touching or disposing the context.
            if (aAgenda.AgendaProjectDatas.Any() == true)
            {
                try
                {
                    var lEntitiesForRefresh = new List<int>();

                    // Collects the IDs of this agenda's AgendaProjectDatas that the context
                    // already tracks. Only those can hold outdated values, because a query does
                    // not overwrite tracked entities; untracked ones are read fresh.
                    if (aContext.ChangeTracker.Entries<AgendaProjectData>().Any(s => s.Entity.AgendaID == aAgenda.AgendaID) == true)
                    {
                        lEntitiesForRefresh = aContext.ChangeTracker.Entries<AgendaProjectData>().Where(s => s.Entity.AgendaID == aAgenda.AgendaID).Select(s => s.Entity.AgendaProjectDataID).ToList();
                    }

                    // Both ID sets stay deferred queries over the already-tracked IDs. They are
                    // composed into the SQL of the function query below instead of running
                    // separately.
                    var lEmployeeIDsInUse = aContext.AgendaProjectDatas.AsNoTracking().Include(s => s.EmployeeProjectData.Employee).Where(s => lEntitiesForRefresh.Contains(s.AgendaProjectDataID) && s.EmployeeProjectData.EmployeeID != null).Select(s => s.EmployeeProjectData.EmployeeID);
                    var lEmployeeProjectDataIDsInUse = aContext.AgendaProjectDatas.AsNoTracking().Where(s => lEntitiesForRefresh.Contains(s.AgendaProjectDataID)).Select(s => s.EmployeeProjectDataID);

                    // Function IDs used by the employees or employee records behind the tracked
                    // agenda items; when no agenda item was tracked, both sets are empty and so is
                    // this one.
                    var lFunctionIDs = new HashSet<int>(aContext.EmployeeFunctions.Where(s => lEmployeeProjectDataIDsInUse.Contains(s.EmployeeProjectDataID.Value) || lEmployeeIDsInUse.Contains(s.EmployeeID.Value)).Select(s => s.FunctionID));

                    var lEmployeeFunctions = new List<EmployeeFunction>();

                    // Picks the tracked EmployeeFunction entities for those functions; they are
                    // reloaded at the end of the method, since only tracked entities can be stale.
                    if (aContext.ChangeTracker.Entries<EmployeeFunction>().Any(s => lFunctionIDs.Contains(s.Entity.FunctionID)) == true)
                    {
                        lEmployeeFunctions = aContext.ChangeTracker.Entries<EmployeeFunction>().Where(s => lFunctionIDs.Contains(s.Entity.FunctionID)).Select(s => s.Entity).ToList();
                    }

                    // Deleted items are excluded. OrderBy over the materialized list stays lazy,
                    // so each later enumeration sorts in memory again without another database
                    // query.
                    var lAgendaProjectDatas = aContext.AgendaProjectDatas.Where(p => p.AgendaID == aAgenda.AgendaID && p.IsDeleted == false).Include(epd => epd.EmployeeProjectData).ToList()?.OrderBy(p => p.SortingNumber);

                    if (lAgendaProjectDatas != null)
                    {
                        // Null means all items. An empty ID list means no item goes through the
                        // loading loop, though all are still reloaded further down.
                        var lAgendaProjectDataForRefresh = aAgendaProjectDataIdsForRefresh == null ? lAgendaProjectDatas : lAgendaProjectDatas.Where(s => aAgendaProjectDataIdsForRefresh.Contains(s.AgendaProjectDataID));

                        foreach (var agendaProjectData in lAgendaProjectDataForRefresh)
                        {
                            if (agendaProjectData != null)
                            {
                                if (agendaProjectData.EmployeeProjectData != null)
                                {
                                    //Die folgenden 10 Lade-Operationen haben keinen Einfluss auf die Abarbeitung der Protokoll-Liste, stellen aber sicher, dass der History-Branch refreshed wurde.
                                    aContext.Entry(agendaProjectData.EmployeeProjectData).Collection(epd => epd.EmployeeProjectDataTelephones).Load();
                                    aContext.Entry(agendaProjectData.EmployeeProjectData).Collection(epd => epd.EmployeeProjectDataMailAddresses).Load();
                                    // Must come before the next three loads, which read
                                    // collections off the CompanyProjectData this reference sets.
                                    aContext.Entry(agendaProjectData.EmployeeProjectData).Reference(epd => epd.CompanyProjectData).Load();
                                    aContext.Entry(agendaProjectData.EmployeeProjectData.CompanyProjectData).Collection(cpd => cpd.CompanyProjectDataTelephones).Load();
                                    aContext.Entry(agendaProjectData.EmployeeProjectData.CompanyProjectData).Collection(cpd => cpd.CompanyProjectDataMailAddresses).Load();
                                    aContext.Entry(agendaProjectData.EmployeeProjectData.CompanyProjectData).Collection(cpd => cpd.CompanyProjectDataFunctions).Load();
                                    // Each CompanyProjectDataFunction gets its Function loaded one
                                    // at a time, which costs one query per function row.
                                    foreach (var function in agendaProjectData.EmployeeProjectData.CompanyProjectData.CompanyProjectDataFunctions)
                                    {
                                        aContext.Entry(function).Reference(f => f.Function).Load();
                                    }
                                    aContext.Entry(agendaProjectData.EmployeeProjectData).Reference(epd => epd.Employee).Load();

                                    if (agendaProjectData.EmployeeProjectData.Employee != null)
                                    {
                                        // Only an Employee with a positive ID has its addresses,
                                        // Company and company functions loaded.
                                        if (agendaProjectData.EmployeeProjectData.Employee.EmployeeID > 0)
                                        {

                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee).Collection(e => e.EmployeeTelephones).Load();
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee).Collection(e => e.EmployeeMailAddresses).Load();
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee).Reference(e => e.Company).Load();
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee.Company).Collection(c => c.CompanyTelephones).Load();
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee.Company).Collection(c => c.CompanyMailAddresses).Load();
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.Employee.Company).Collection(c => c.CompanyFunctions).Load();
                                            foreach (var function in agendaProjectData.EmployeeProjectData.Employee.Company.CompanyFunctions)
                                            {
                                                aContext.Entry(function).Reference(f => f.Function).Load();
                                            }
                                        }
                                    }

                                    if (agendaProjectData.EmployeeProjectData.CompanyProjectData != null)
                                    {
                                        // MotherCompanyID is nullable, and a null compares as
                                        // false here, so only records with a positive mother ID
                                        // load the mother.
                                        if (agendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompanyID > 0)
                                        {
                                            aContext.Entry(agendaProjectData.EmployeeProjectData.CompanyProjectData).Reference(cpd => cpd.MotherCompany).Load();

                                            if (agendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany != null)
                                            {
                                                if (agendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany.CompanyID > 0)
                                                {
                                                    // The mother is a CompanyProjectData; this loads the
                                                    // Company it points to.
                                                    aContext.Entry(agendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany).Reference(cpd => cpd.Company).Load();
                                                }
                                            }
                                        }
                                    }
                                }

                                var lEmployeeFunctionsForAgendaProjectData = aContext.EmployeeFunctions.Where(f => f.EmployeeID == agendaProjectData.EmployeeProjectData.EmployeeID || f.EmployeeProjectDataID == agendaProjectData.EmployeeProjectDataID); //das Vereinen in einem Query ist SQL-seitig schneller als die separate Ausführung beider Queries und anschließendes Vereinen der Results in der Linq-Schicht.
                                // Include returns a new query and leaves the old one unchanged, so
                                // the result has to be assigned back before Load runs.
                                lEmployeeFunctionsForAgendaProjectData = lEmployeeFunctionsForAgendaProjectData.Include(f => f.Function);
                                // Load runs the query only for its side effect: the functions and
                                // their Function rows land in the context.
                                lEmployeeFunctionsForAgendaProjectData.Load();
                            }
                        }

                        // Reload reads each entity's row again and overwrites its current values,
                        // discarding unsaved changes. It covers every item, not only the filtered
                        // ones, because the loads above leave already-tracked entities untouched.
                        foreach (var lAgendaProjectData in lAgendaProjectDatas.OrderBy(s => s.SortingNumber).Reverse())
                        {
                            aContext.Entry(lAgendaProjectData).Reload();
                            if (lAgendaProjectData.EmployeeProjectData != null)
                            {
                                aContext.Entry(lAgendaProjectData.EmployeeProjectData).Reload();
                                aContext.Entry(lAgendaProjectData.EmployeeProjectData.CompanyProjectData).Reload();

                                if (lAgendaProjectData.EmployeeProjectData.Employee != null)
                                {
                                    aContext.Entry(lAgendaProjectData.EmployeeProjectData.Employee).Reload();
                                    aContext.Entry(lAgendaProjectData.EmployeeProjectData.Employee.Company).Reload();
                                }

                                // The mother record and its Company are reloaded only when they
                                // are present in memory.
                                if (lAgendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany != null)
                                {
                                    aContext.Entry(lAgendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany).Reload();

                                    if (lAgendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany.Company != null)
                                    {
                                        aContext.Entry(lAgendaProjectData.EmployeeProjectData.CompanyProjectData.MotherCompany.Company).Reload();
                                    }
                                }
                            }
                        }

                        // Walks the tracked employee functions from the highest EmployeeFunctionID
                        // down. A missing Function is fetched by a query, and an existing one is
                        // reloaded.
                        foreach (var lEmployeeFunction in lEmployeeFunctions.OrderBy(s => s.EmployeeFunctionID).Reverse())
                        {
                            aContext.Entry(lEmployeeFunction).Reload();
                            if (lEmployeeFunction.Function == null)
                            {
                                // The queried Function is tracked by the context and assigned; it
                                // stays null if no row matches.
                                lEmployeeFunction.Function = aContext.Functions.FirstOrDefault(s => s.FunctionID == lEmployeeFunction.FunctionID);
                            }
                            else
                            {
                                aContext.Entry(lEmployeeFunction.Function).Reload();
                            }
                        }

                        // Returns the full ordered sequence, not the filtered subset, while the
                        // finally block below still disposes the context.
                        return lAgendaProjectDatas;
                    }
                    else
                    {
                        aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".GetAgendaProjectDatas_RefreshAllLayers", "Error @GetAgendaProjectDatas_RefreshAllLayers: There is no matching AgendaProjectData-List for agenda no. " + aAgenda.AgendaID + "!");
                    }
                }
                catch (Exception ex)
                {
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".GetAgendaProjectDatas_RefreshAllLayers", "Error @GetAgendaProjectDatas_RefreshAllLayers: Reading from database failed!", ex);
                }
                finally
                {
                    // Runs on success and on error, so aContext is disposed in every outcome of
                    // the try block.
                    if (aContext != null)
                    {
                        aContext.Dispose();
                    }
                }
            }

            // Reached for an agenda without AgendaProjectDatas and after a logged exception.
            return null;
        }

        /// <summary>
        /// Returns all TextBlockTemplates of one project and reloads the ones the context already
        /// tracked. The project comes from aProjectId when it is at least 1, otherwise from
        /// aFolder, otherwise from aReportCollection. Without a positive ID the method returns null
        /// without logging, and errors are logged and also give null.
        /// </summary>
        public static List<TextBlockTemplate> RefreshTextBlockTemplates(CurrentUserEnvironment aEnvironment, Entities aContext, int aProjectId = -1, Folder aFolder = null, ReportCollection aReportCollection = null)
        {
            try
            {
                var lProjectId = aProjectId;
                // Example: aProjectId -1 with a Folder of ProjectID 12 gives 12. A Folder wins
                // over a ReportCollection when both are passed.
                if (lProjectId < 1)
                {
                    if (aFolder != null)
                    {
                        lProjectId = aFolder.ProjectID;
                    }
                    else if (aReportCollection != null)
                    {
                        lProjectId = aReportCollection.ProjectID;
                    }
                }

                if (lProjectId > 0)
                {
                    var lEntitiesToBeRefreshed = new List<int>(); ;
                    // Templates tracked before the query must be reloaded, because the query below
                    // hands back those same tracked instances with their current in-memory values;
                    // rows new to the context come in fresh.
                    if (aContext.ChangeTracker.Entries<TextBlockTemplate>().Any(s => s.Entity.ProjectID == lProjectId) == true)
                    {
                        lEntitiesToBeRefreshed = aContext.ChangeTracker.Entries<TextBlockTemplate>().Where(s => s.Entity.ProjectID == lProjectId).Select(s => s.Entity.TextBlockTemplateID).ToList();
                    }

                    var lListOfTextBlockTemplates = aContext.TextBlockTemplates.Where(tbt => tbt.ProjectID == lProjectId).ToList();
                    // Only IDs found in the earlier snapshot are reloaded; templates first loaded
                    // by the query itself are skipped.
                    foreach (var lTextBlockTemplate in lListOfTextBlockTemplates.Where(tbt => tbt is not null).Reverse())
                    {
                        if (lEntitiesToBeRefreshed.Contains(lTextBlockTemplate.TextBlockTemplateID) == true)
                        {
                            aContext.Entry(lTextBlockTemplate).Reload();
                        }
                    }

                    // Includes both reloaded and newly loaded templates; an empty list means the
                    // project has none.
                    return lListOfTextBlockTemplates;
                }
            }
            catch (System.Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshTextBlockTemplates", "An error has occurred during the refresh of TextBlockTemplates!", ex);
            }

            return null;
        }

        #endregion

        #region ReportCollectionSetting

        /// <summary>
        /// Loads, and where needed reloads, the templates a ReportCollectionSetting points to, and
        /// returns the core-data, participants, chapter and item-chain templates in that order.
        /// aStatus is set before each step, so after a failure it names the step that was running;
        /// on success it ends as Successfull. Null input, missing required templates and exceptions
        /// are logged and return null.
        /// </summary>
        public static List<TemplateXBase> RefreshReportCollectionSettingTemplates(CurrentUserEnvironment aEnvironment, Entities aContext, ReportCollectionSetting aReportCollectionSetting, out Status_ReportCollectionSettingTemplateRefresh aStatus)
        {
            aStatus = Status_ReportCollectionSettingTemplateRefresh.NoErrors;
            try
            {
                if (aReportCollectionSetting != null)
                {
                    // Slots 0 to 3 hold the four required template IDs in the order core data,
                    // participants, chapter, item chains. Slot 4 holds the optional header/footer
                    // ID and stays 0 when there is none.
                    var lTemplateXIds = new int[5];
                    // All four required templates must be selected; if any one is missing, nothing
                    // is loaded.
                    if (aReportCollectionSetting.TemplateReportCoreDataID.HasValue == true &&
                        aReportCollectionSetting.TemplateParticipantsID.HasValue == true &&
                        aReportCollectionSetting.TemplateChapterID.HasValue == true &&
                        aReportCollectionSetting.TemplateReportItemChainsID.HasValue == true)
                    {
                        lTemplateXIds[0] = (int)aReportCollectionSetting.TemplateReportCoreDataID;
                        lTemplateXIds[1] = (int)aReportCollectionSetting.TemplateParticipantsID;
                        lTemplateXIds[2] = (int)aReportCollectionSetting.TemplateChapterID;
                        lTemplateXIds[3] = (int)aReportCollectionSetting.TemplateReportItemChainsID;
                    }
                    else
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.TemplateNotSelected;
                        aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshReportCollectionSettingTemplates", "ReportCollectionSetting has not selected one or more Templates. CoreData: " + aReportCollectionSetting.TemplateReportCoreDataID.HasValue + " | Participant: " + aReportCollectionSetting.TemplateParticipantsID.HasValue + " | Chapter " + aReportCollectionSetting.TemplateChapterID.HasValue + " | ReportItemChain " + aReportCollectionSetting.TemplateReportItemChainsID.HasValue);
                        // Leaves before any template is loaded, with the status
                        // TemplateNotSelected.
                        return null;
                    }
                    if (aReportCollectionSetting.TemplateHeaderFooterID.HasValue == true)
                    {
                        lTemplateXIds[4] = (int)aReportCollectionSetting.TemplateHeaderFooterID;
                    }

                    // These flags are taken before any load. A template already tracked would keep
                    // its in-memory values through Load, so only those templates get a Reload
                    // below.
                    var lCoreDataInRefresh = aContext.ChangeTracker.Entries<TemplateReportCoreData>().Any(s => s.Entity.TemplateReportCoreDataID == lTemplateXIds[0]);
                    var lParticipantsInRefresh = aContext.ChangeTracker.Entries<TemplateParticipant>().Any(s => s.Entity.TemplateParticipantID == lTemplateXIds[1]);
                    var lChapterInRefresh = aContext.ChangeTracker.Entries<TemplateChapter>().Any(s => s.Entity.TemplateChapterID == lTemplateXIds[2]);
                    var lReportItemChainInRefresh = aContext.ChangeTracker.Entries<TemplateReportItemChain>().Any(s => s.Entity.TemplateReportItemChainID == lTemplateXIds[3]);
                    var lHeaderFooterInRefresh = false;
                    // Slot 4 still at 0 means no header/footer was selected, so there is nothing
                    // tracked to look for.
                    if (lTemplateXIds[4] > 0)
                    {
                        lHeaderFooterInRefresh = aContext.ChangeTracker.Entries<TemplateHeaderFooter>().Any(s => s.Entity.TemplateHeaderFooterID == lTemplateXIds[4]);
                    }

                    // Each step sets aStatus before its Load, so a failing Load leaves the name of
                    // its step in the status.
                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingCoreDataTemplate;
                    aContext.Entry(aReportCollectionSetting).Reference(c => c.TemplateReportCoreData).Load();
                    // The dependencies hang off the core-data template, so its reference must be
                    // loaded first.
                    aContext.Entry(aReportCollectionSetting.TemplateReportCoreData).Collection(c => c.TemplateControlDependencies).Load();

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingParticipantsTemplate;
                    aContext.Entry(aReportCollectionSetting).Reference(c => c.TemplateParticipants).Load();

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingChapterTemplate;
                    aContext.Entry(aReportCollectionSetting).Reference(c => c.TemplateChapter).Load();

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingReportItemChainsTemplate;
                    aContext.Entry(aReportCollectionSetting).Reference(c => c.TemplateReportItemChains).Load();
                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingReportItemTemplate;
                    // Report items and involved entries hang off the chain template loaded just
                    // above.
                    aContext.Entry(aReportCollectionSetting.TemplateReportItemChains).Collection(c => c.TemplateReportItem).Load();
                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingInvolvedTemplate;
                    aContext.Entry(aReportCollectionSetting.TemplateReportItemChains).Collection(c => c.TemplateInvolved).Load();

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.LoadingHeaderFooterTemplate;
                    // Loaded even when no header/footer is selected; the reference then stays
                    // null.
                    aContext.Entry(aReportCollectionSetting).Reference(c => c.TemplateHeaderFooter).Load();

                    if (lCoreDataInRefresh == true)
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingCoreDataTemplate;
                        aContext.Entry(aReportCollectionSetting.TemplateReportCoreData).Reload();
                        // Refreshing the core data also reloads the chain's report items, and each
                        // of them is reloaded again below if the chain itself was tracked.
                        foreach (var templateReportItem in aReportCollectionSetting.TemplateReportItemChains.TemplateReportItem.Reverse())
                        {
                            aContext.Entry(templateReportItem).Reload();
                        }
                    }

                    if (lParticipantsInRefresh == true)
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingParticipantsTemplate;
                        aContext.Entry(aReportCollectionSetting.TemplateParticipants).Reload();
                    }

                    if (lChapterInRefresh == true)
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingChapterTemplate;
                        aContext.Entry(aReportCollectionSetting.TemplateChapter).Reload();
                    }

                    if (lReportItemChainInRefresh == true)
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingReportItemChainsTemplate;
                        aContext.Entry(aReportCollectionSetting.TemplateReportItemChains).Reload();
                        // The status is rewritten for each element, so a failure here reports the
                        // item or involved kind rather than the chain.
                        foreach (var templateReportItem in aReportCollectionSetting.TemplateReportItemChains.TemplateReportItem.Reverse())
                        {
                            aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingReportItemTemplate;
                            aContext.Entry(templateReportItem).Reload();
                        }
                        foreach (var templateInvolved in aReportCollectionSetting.TemplateReportItemChains.TemplateInvolved.Reverse())
                        {
                            aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingInvolvedTemplate;
                            aContext.Entry(templateInvolved).Reload();
                        }
                    }

                    if (lHeaderFooterInRefresh == true)
                    {
                        aStatus = Status_ReportCollectionSettingTemplateRefresh.RefreshingHeaderFooterTemplate;
                        aContext.Entry(aReportCollectionSetting.TemplateHeaderFooter).Reload();
                    }

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.CreatingReturnList;
                    // The header/footer template is loaded but is not part of the returned list.
                    var lTemplateList = new List<TemplateXBase>();
                    lTemplateList.Add(aReportCollectionSetting.TemplateReportCoreData);
                    lTemplateList.Add(aReportCollectionSetting.TemplateParticipants);
                    lTemplateList.Add(aReportCollectionSetting.TemplateChapter);
                    lTemplateList.Add(aReportCollectionSetting.TemplateReportItemChains);

                    aStatus = Status_ReportCollectionSettingTemplateRefresh.Successfull;
                    return lTemplateList;
                }

                // Only reached when aReportCollectionSetting is null.
                aStatus = Status_ReportCollectionSettingTemplateRefresh.NoCollectionProvided;
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshReportCollectionSettingTemplates", "No ReportCollectionSetting provided.");
            }
            catch (System.Exception ex)
            {
                // Keeps the step status set before the failing call; NoErrors can remain only if
                // the exception came before the first step.
                if (aStatus == Status_ReportCollectionSettingTemplateRefresh.NoErrors)
                {
                    aStatus = Status_ReportCollectionSettingTemplateRefresh.UnspecifiedError;
                }

                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshReportCollectionSettingTemplates", "An error has occurred during the refresh of ReportCollectionSetting Templates! ErrorCode: " + aStatus.ToString(), ex);
            }

            return null;
        }
        #endregion

        #region TaskItem

        /// <summary>
        /// Finds a TaskItem, from the context's tracked entries or else by query, reloads it and
        /// loads its related data, handing back both the item and a status through out parameters.
        /// For a found item, Project, involved entities, comments, type, priority and status are
        /// loaded; images and documents, report items, attribute values and review requests follow
        /// the flags. A missing item or a failing first load ends early with
        /// Error_TaskItemNotFoundInDataBase. Any later exception sets
        /// Error_FetchingTaskItemFromDatabase and is rethrown.
        /// </summary>
        public static void RefreshTaskItemFromContext(CurrentUserEnvironment aEnvironment, int aTaskItemId, Entities aContext, out TaskItem aTaskItem, out Status_TaskItemRefresh aStatus, bool aIncludeImagesAndDocuments = true, bool aIncludeReportItems = true, bool aIncludeAttributeValues = true, bool aIncludeReviewRequests = true)
        {
            aStatus = Status_TaskItemRefresh.NoErrors;
            aTaskItem = null;

            try
            {
                // A tracked instance is reused and reloaded, because a query would return it with
                // its stale in-memory values.
                if (aContext.ChangeTracker.Entries<TaskItem>().Any(s => s.Entity.TaskItemID == aTaskItemId) == true)
                {
                    aTaskItem = aContext.ChangeTracker.Entries<TaskItem>().FirstOrDefault(s => s.Entity.TaskItemID == aTaskItemId).Entity;
                }

                if (aTaskItem == null)
                {
                    // For an untracked item a fresh query already brings current values, so no
                    // Reload follows.
                    aTaskItem = aContext.TaskItems.FirstOrDefault(s => s.TaskItemID == aTaskItemId);
                }
                else
                {
                    aContext.Entry(aTaskItem).Reload();
                }

                if (aTaskItem == null)
                {
                    aStatus = Status_TaskItemRefresh.Error_TaskItemNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.WARNING, nameof(XControllerSave) + ".RefreshTaskItemFromContext", $"No item with TaskItemID {aTaskItemId} found. It may have already been deleted by another user in the meantime.");
                    // aTaskItem is null on this return, so callers can test it as well as the
                    // status.
                    return;
                }

                // A failure while loading these first layers is taken to mean the item has
                // vanished; it is reported as not found, with aTaskItem still set.
                try
                {
                    aContext.Entry(aTaskItem).Reference(c => c.Project).Load();
                    aContext.Entry(aTaskItem).Collection(c => c.TaskItemInvolvedEntities).Load();
                }
                catch (Exception ex)
                {
                    aStatus = Status_TaskItemRefresh.Error_TaskItemNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.WARNING, nameof(XControllerSave) + ".RefreshTaskItemFromContext", $"No item with TaskItemID {aTaskItemId} found. It may have already been deleted by another user in the meantime.", ex);
                    return;
                }

                if (aTaskItem.TaskItemInvolvedEntities != null)
                {
                    // Reverse buffers all items first, so the reloads below do not run while the
                    // live navigation collection is being enumerated.
                    foreach (var lInvolvedEntity in aTaskItem.TaskItemInvolvedEntities.Reverse())
                    {
                        aContext.Entry(lInvolvedEntity).Reload();
                        // Only the first set foreign key is followed, in the order employee
                        // record, company record, employee-record group; deleted entries keep just
                        // their reloaded row.
                        if (lInvolvedEntity.IsDeleted == false)
                        {
                            if (lInvolvedEntity.EmployeeProjectDataID.HasValue)
                            {
                                aContext.Entry(lInvolvedEntity).Reference(c => c.EmployeeProjectData).Load();
                            }
                            else if (lInvolvedEntity.CompanyProjectDataID.HasValue)
                            {
                                aContext.Entry(lInvolvedEntity).Reference(c => c.CompanyProjectData).Load();
                            }
                            else if (lInvolvedEntity.EmployeeProjectDataGroupID.HasValue)
                            {
                                aContext.Entry(lInvolvedEntity).Reference(c => c.EmployeeProjectDataGroup).Load();
                            }
                        }
                    }
                }

                if (aIncludeImagesAndDocuments == true)
                {
                    aContext.Entry(aTaskItem).Collection(c => c.TaskItemImages).Load();
                    if (aTaskItem.TaskItemImages != null)
                    {
                        // Only images with a positive ID exist in the database, so only those can
                        // be reloaded.
                        foreach (var lTaskItemImage in aTaskItem.TaskItemImages.Where(s => s.TaskItemImageID > 0).Reverse())
                        {
                            aContext.Entry(lTaskItemImage).Reload();
                            if (lTaskItemImage != null && lTaskItemImage.IsDeleted == false)
                            {
                                // A binary not yet in memory is loaded; one already present is
                                // reloaded so it matches the database.
                                if (lTaskItemImage.BinaryImage == null)
                                {
                                    aContext.Entry(lTaskItemImage).Reference(c => c.BinaryImage).Load();
                                }

                                if (lTaskItemImage.BinaryImage != null)
                                {
                                    aContext.Entry(lTaskItemImage.BinaryImage).Reload();
                                }
                            }
                        }
                    }

                    aContext.Entry(aTaskItem).Collection(c => c.TaskItemDocuments).Load();
                    if (aTaskItem.TaskItemDocuments != null)
                    {
                        // Documents get their binary loaded when it is missing but, unlike images,
                        // not reloaded when it is already present.
                        foreach (var lTaskItemDocument in aTaskItem.TaskItemDocuments.Where(s => s.TaskItemDocumentID > 0).Reverse())
                        {
                            aContext.Entry(lTaskItemDocument).Reload();
                            if (lTaskItemDocument != null && lTaskItemDocument.IsDeleted == false && lTaskItemDocument.BinaryDocument == null)
                            {
                                aContext.Entry(lTaskItemDocument).Reference(c => c.BinaryDocument).Load();
                            }
                        }
                    }
                }

                // Comments load regardless of the flags, each with its images, documents and
                // author.
                aContext.Entry(aTaskItem).Collection(c => c.TaskItemComments).Load();
                if (aTaskItem.TaskItemComments != null)
                {
                    foreach (var lTaskItemComment in aTaskItem.TaskItemComments.Reverse())
                    {
                        aContext.Entry(lTaskItemComment).Reload();
                        aContext.Entry(lTaskItemComment).Collection(c => c.CommentImages).Load();
                        aContext.Entry(lTaskItemComment).Collection(c => c.CommentDocuments).Load();
                        aContext.Entry(lTaskItemComment).Reference(c => c.CreatedBy).Load();
                    }
                }

                if (aIncludeReportItems == true)
                {
                    aContext.Entry(aTaskItem).Collection(c => c.ReportItems).Load();
                    if (aTaskItem.ReportItems != null)
                    {
                        foreach (var lReportItem in aTaskItem.ReportItems.Reverse())
                        {
                            aContext.Entry(lReportItem).Reload();
                            if (lReportItem != null && lReportItem.IsDeleted == false)
                            {
                                // Finds the item's Report through the parent's Root when the
                                // parent is not a root, through the parent when it is a root,
                                // through the item's own Root when it has no parent and is not a
                                // root, or directly when it is a root.
                                if (lReportItem.ParentReportItemID.HasValue == true)
                                {
                                    aContext.Entry(lReportItem).Reference(c => c.ParentReportItem).Load();
                                    if (lReportItem.ParentReportItem != null)
                                    {
                                        if (lReportItem.ParentReportItem.IsRoot == false)
                                        {
                                            aContext.Entry(lReportItem.ParentReportItem).Reference(c => c.Root).Load();
                                            if (lReportItem.ParentReportItem.Root != null)
                                            {
                                                aContext.Entry(lReportItem.ParentReportItem.Root).Reference(c => c.Report).Load();
                                            }
                                        }
                                        else
                                        {
                                            aContext.Entry(lReportItem.ParentReportItem).Reference(c => c.Report).Load();
                                        }
                                    }
                                }
                                else if (lReportItem.IsRoot == false)
                                {
                                    aContext.Entry(lReportItem).Reference(c => c.Root).Load();
                                    if (lReportItem.Root != null)
                                    {
                                        aContext.Entry(lReportItem.Root).Reference(c => c.Report).Load();
                                    }
                                }
                                else
                                {
                                    aContext.Entry(lReportItem).Reference(c => c.Report).Load();
                                }

                                // After the branches above, the item's own Report and that
                                // report's ReportCollection are loaded as well.
                                aContext.Entry(lReportItem).Reference(c => c.Report).Load();
                                aContext.Entry(lReportItem.Report).Reference(c => c.ReportCollection).Load();
                            }
                        }
                    }
                }

                if (aIncludeAttributeValues == true)
                {
                    aContext.Entry(aTaskItem).Collection(c => c.TaskItemAttributeValues).Load();
                    if (aTaskItem.TaskItemAttributeValues != null)
                    {
                        foreach (var lValue in aTaskItem.TaskItemAttributeValues.Reverse())
                        {
                            aContext.Entry(lValue).Reload();
                            if (lValue != null && lValue.IsDeleted == false)
                            {
                                // An Attribute not yet in memory is queried together with its
                                // options; an existing one is reloaded along with each of its
                                // options.
                                if (lValue.Attribute == null)
                                {
                                    lValue.Attribute = aContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == lValue.AttributeID);
                                }
                                else
                                {
                                    aContext.Entry(lValue.Attribute).Reload();
                                    foreach (var option in lValue.Attribute.AttributeOptions)
                                    {
                                        aContext.Entry(option).Reload();
                                    }
                                }
                            }
                        }
                    }
                }

                if (aIncludeReviewRequests == true)
                {
                    aContext.Entry(aTaskItem).Collection(c => c.TaskItemReviewRequests).Load();
                    if (aTaskItem.TaskItemReviewRequests != null)
                    {
                        foreach (var lRequest in aTaskItem.TaskItemReviewRequests.Reverse())
                        {
                            // Review requests are reloaded one by one; their related entities are
                            // not loaded here.
                            aContext.Entry(lRequest).Reload();
                        }
                    }
                }

                // The lookup references come last; a failure here still goes to the outer catch.
                aContext.Entry(aTaskItem).Reference(c => c.TaskItemType).Load();
                aContext.Entry(aTaskItem).Reference(c => c.TaskItemPriority).Load();
                aContext.Entry(aTaskItem).Reference(c => c.TaskItemStatus).Load();
            }
            catch (Exception)
            {
                aStatus = Status_TaskItemRefresh.Error_FetchingTaskItemFromDatabase;
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshTaskItemFromContext", $"Error while fetching and refreshing TaskItemID {aTaskItemId}.");
                throw;
            }

            // Set only when no exception and no early return happened.
            aStatus = Status_TaskItemRefresh.Successfull;
        }
        #endregion

        #region ReviewRequest

        /// <summary>
        /// Finds a review request of the given entity type, reloads it and loads its requester and
        /// reviewer, delivering the entity through aRequest. The return value is null whenever the
        /// method returns. Any exception, including the not-found one thrown below, is logged and
        /// not rethrown, so aRequest may be null or only partly loaded when the method returns.
        /// </summary>
        public static ReviewRequest RefreshReviewRequest(CurrentUserEnvironment aEnvironment, int aReviewRequestId, EntityModelType aType, Entities aContext, out ReviewRequest aRequest, bool aIncludeRequester = true, bool aIncludeReviewer = true)
        {
            aRequest = null;

            try
            {

                switch (aType)
                {
                    // Task-item requests are looked up here: a tracked instance is reloaded,
                    // otherwise the request is queried.
                    case EntityModelType.TaskItem:
                        {
                            if (aContext.ChangeTracker.Entries<TaskItemReviewRequest>().Any(s => s.Entity.TaskItemReviewRequestID == aReviewRequestId) == true)
                            {
                                aRequest = aContext.ChangeTracker.Entries<TaskItemReviewRequest>().FirstOrDefault(s => s.Entity.TaskItemReviewRequestID == aReviewRequestId).Entity;
                            }

                            if (aRequest == null)
                            {
                                aRequest = aContext.TaskItemReviewRequests.FirstOrDefault(s => s.TaskItemReviewRequestID == aReviewRequestId);
                            }
                            else
                            {
                                aContext.Entry((TaskItemReviewRequest)aRequest).Reload();
                            }

                            break;
                        }
                    // The ReportItem case resolves nothing, so aRequest stays null and the
                    // not-found path below runs.
                    case EntityModelType.ReportItem:
                        {
                            break;
                        }
                }

                // The exception goes straight to the catch below, which logs a second time and
                // swallows it.
                if (aRequest == null)
                {
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshReviewRequest", $"No Request with ID {aReviewRequestId} and Type {aType} found.");
                    throw new Exception($"No Request with  ID {aReviewRequestId} and Type {aType} found.");
                }

                if (aIncludeRequester == true)
                {
                    // A company requester takes precedence; the employee requester and its Company
                    // load only when no RequesterCompanyID is set.
                    if (aRequest.RequesterCompanyID.HasValue == true)
                    {
                        aContext.Entry(aRequest).Reference(c => c.RequesterCompany).Load();
                    }
                    else if (aRequest.RequesterEmployeeID.HasValue == true)
                    {
                        aContext.Entry(aRequest).Reference(c => c.RequesterEmployee).Load();
                        if (aRequest.RequesterEmployee != null)
                        {
                            aContext.Entry(aRequest.RequesterEmployee).Reference(c => c.Company).Load();
                        }
                    }
                }

                if (aIncludeReviewer == true)
                {
                    // The same precedence applies to reviewers: a company record first, else an
                    // employee record together with its Employee, its CompanyProjectData and that
                    // record's Company.
                    if (aRequest.ReviewerCompanyProjectDataID.HasValue == true)
                    {
                        aContext.Entry(aRequest).Reference(c => c.ReviewerCompanyProjectData).Load();

                        if (aRequest.ReviewerCompanyProjectData != null)
                        {
                            if (aRequest.ReviewerCompanyProjectData.CompanyID.HasValue == true)
                            {
                                aContext.Entry(aRequest.ReviewerCompanyProjectData).Reference(c => c.Company).Load();
                            }
                        }
                    }
                    else if (aRequest.ReviewerEmployeeProjectDataID.HasValue == true)
                    {
                        aContext.Entry(aRequest).Reference(c => c.ReviewerEmployeeProjectData).Load();
                        if (aRequest.ReviewerEmployeeProjectData != null)
                        {
                            if (aRequest.ReviewerEmployeeProjectData.EmployeeID.HasValue == true)
                            {
                                aContext.Entry(aRequest.ReviewerEmployeeProjectData).Reference(c => c.Employee).Load();
                            }

                            aContext.Entry(aRequest.ReviewerEmployeeProjectData).Reference(c => c.CompanyProjectData).Load();

                            if (aRequest.ReviewerEmployeeProjectData.CompanyProjectData != null)
                            {
                                if (aRequest.ReviewerEmployeeProjectData.CompanyProjectData.CompanyID.HasValue == true)
                                {
                                    aContext.Entry(aRequest.ReviewerEmployeeProjectData.CompanyProjectData).Reference(c => c.Company).Load();
                                }
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshReviewRequest", "An error has occurred during the refresh of ReviewRequest!", ex);
            }

            return null;
        }

        /// <summary>
        /// Finds a report-item or task-item comment and reloads it. Unless the comment is marked
        /// deleted, it also loads the author and, optionally, the attached item, images and
        /// documents. The comment comes back through aComment, and the ReviewRequest return value
        /// is null whenever the method returns. Errors, including the not-found exception, are
        /// logged and swallowed.
        /// </summary>
        public static ReviewRequest RefreshComment(CurrentUserEnvironment aEnvironment, int aCommentId, EntityModelType aType, Entities aContext, out CommentBase aComment, bool aIncludeAttachedEntity, bool aIncludeImages, bool aIncludeImageBinaries, bool aIncludeDocuments, bool aIncludeDocumentBinaries)
        {
            aComment = null;

            try
            {

                switch (aType)
                {
                    case EntityModelType.ReportItem:
                        {
                            if (aContext.ChangeTracker.Entries<ReportItemComment>().Any(s => s.Entity.ID == aCommentId) == true)
                            {
                                aComment = aContext.ChangeTracker.Entries<ReportItemComment>().FirstOrDefault(s => s.Entity.ReportItemCommentID == aCommentId).Entity;
                            }

                            if (aComment == null)
                            {
                                aComment = aContext.ReportItemComments.FirstOrDefault(s => s.ID == aCommentId);
                            }
                            else
                            {
                                aContext.Entry((ReportItemComment)aComment).Reload();
                            }

                            break;
                        }
                    case EntityModelType.TaskItem:
                        {
                            if (aContext.ChangeTracker.Entries<TaskItemComment>().Any(s => s.Entity.TaskItemCommentID == aCommentId) == true)
                            {
                                aComment = aContext.ChangeTracker.Entries<TaskItemComment>().FirstOrDefault(s => s.Entity.TaskItemCommentID == aCommentId).Entity;
                            }

                            if (aComment == null)
                            {
                                aComment = aContext.TaskComments.FirstOrDefault(s => s.TaskItemCommentID == aCommentId);
                            }
                            else
                            {
                                aContext.Entry((TaskItemComment)aComment).Reload();
                            }

                            break;
                        }
                }

                if (aComment == null)
                {
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshComment", $"No Comment with ID {aCommentId} and Type {aType} found.");
                    throw new Exception($"No Request with  ID {aCommentId} and Type {aType} found.");
                }

                // A deleted comment keeps only the reload above; none of its related data is
                // loaded.
                if (aComment.IsDeleted == false)
                {
                    switch (aType)
                    {
                        case EntityModelType.ReportItem:
                            {
                                // CreatedBy is loaded through the concrete type, since the lambda
                                // needs a property of that class.
                                aContext.Entry((ReportItemComment)aComment).Reference(c => c.CreatedBy).Load();
                            }
                            break;
                        case EntityModelType.TaskItem:
                            {
                                aContext.Entry((TaskItemComment)aComment).Reference(c => c.CreatedBy).Load();
                            }
                            break;
                    }

                    if (aIncludeAttachedEntity == true)
                    {
                        switch (aType)
                        {
                            case EntityModelType.ReportItem:
                                {
                                    // Loads the attached item together with its Report for report
                                    // items, or its Project for task items.
                                    aContext.Entry((ReportItemComment)aComment).Reference(c => c.ReportItem).Load();
                                    aContext.Entry(((ReportItemComment)aComment).ReportItem).Reference(c => c.Report).Load();
                                }
                                break;
                            case EntityModelType.TaskItem:
                                {
                                    aContext.Entry((TaskItemComment)aComment).Reference(c => c.TaskItem).Load();
                                    aContext.Entry(((TaskItemComment)aComment).TaskItem).Reference(c => c.Project).Load();
                                }
                                break;
                        }
                    }

                    if (aIncludeImages == true)
                    {
                        // Images are gathered into one ImageBase list, so the reload and binary
                        // handling below are written once for both comment kinds.
                        aContext.Entry(aComment).Collection(c => c.CommentImages).Load();
                        List<ImageBase> lAllImagesToBeProcessed = new();

                        switch (aType)
                        {
                            case EntityModelType.ReportItem:
                                {
                                    lAllImagesToBeProcessed.AddRange(((ReportItemComment)aComment).CommentImages);
                                }
                                break;
                            case EntityModelType.TaskItem:
                                {
                                    lAllImagesToBeProcessed.AddRange(((TaskItemComment)aComment).CommentImages);
                                }
                                break;
                        }

                        // Each image is cast to the kind matching its comment, ReportItemImage or
                        // TaskItemImage, before it is reloaded.
                        foreach (var image in lAllImagesToBeProcessed)
                        {
                            switch (aType)
                            {
                                case EntityModelType.ReportItem:
                                    {
                                        aContext.Entry((ReportItemImage)image).Reload();
                                    }
                                    break;
                                case EntityModelType.TaskItem:
                                    {
                                        aContext.Entry((TaskItemImage)image).Reload();
                                    }
                                    break;
                            }

                            if (aIncludeImageBinaries == true)
                            {
                                // A binary not yet in memory is loaded first; any binary then
                                // present is reloaded to match the database.
                                if (image.BinaryImage == null)
                                {
                                    aContext.Entry(image).Reference(c => c.BinaryImage).Load();
                                }

                                if (image.BinaryImage != null)
                                {
                                    aContext.Entry(image.BinaryImage).Reload();
                                }
                            }
                        }
                    }

                    if (aIncludeDocuments == true)
                    {
                        aContext.Entry(aComment).Collection(c => c.CommentDocuments).Load();
                        // Documents follow the same pattern as images: gather them, reload each by
                        // its concrete type, then load or reload the binary when asked.
                        List<DocumentBase> lAllDocumentsToBeProcessed = new();

                        switch (aType)
                        {
                            case EntityModelType.ReportItem:
                                {
                                    lAllDocumentsToBeProcessed.AddRange(((ReportItemComment)aComment).CommentDocuments);
                                }
                                break;
                            case EntityModelType.TaskItem:
                                {
                                    lAllDocumentsToBeProcessed.AddRange(((TaskItemComment)aComment).CommentDocuments);
                                }
                                break;
                        }

                        foreach (var document in lAllDocumentsToBeProcessed)
                        {
                            switch (aType)
                            {
                                case EntityModelType.ReportItem:
                                    {
                                        aContext.Entry((ReportItemDocument)document).Reload();
                                    }
                                    break;
                                case EntityModelType.TaskItem:
                                    {
                                        aContext.Entry((TaskItemDocument)document).Reload();
                                    }
                                    break;
                            }

                            if (aIncludeDocumentBinaries == true)
                            {
                                if (document.BinaryDocument == null)
                                {
                                    aContext.Entry(document).Reference(c => c.BinaryDocument).Load();
                                }

                                if (document.BinaryDocument != null)
                                {
                                    aContext.Entry(document.BinaryDocument).Reload();
                                }
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ERROR, nameof(XControllerRefreshEntity) + ".RefreshComment", "An error has occurred during the refresh of Comment!", ex);
            }

            // Callers read the comment from aComment.
            return null;
        }
        #endregion


        #region User

        /// <summary>
        /// Finds a User, reloads it and refreshes each of its TaskWatchItems together with the
        /// object the item watches. Watch items whose target comes back null are removed from the
        /// user's collection afterwards. A missing user is thrown as an exception, and that and any
        /// other failure end in the outer catch, which sets Error_FetchingUserFromDatabase, logs
        /// and rethrows.
        /// </summary>
        public static void RefreshUserFromContext(CurrentUserEnvironment aEnvironment, int aUserId, Entities aContext, out User aUser, out Status_UserRefresh aStatus)
        {
            aStatus = Status_UserRefresh.NoErrors;
            aUser = null;
            try
            {
                // Same lookup as for task items: a tracked User is reused and reloaded, otherwise
                // it is queried.
                if (aContext.ChangeTracker.Entries<User>().Any(s => s.Entity.UserID == aUserId) == true)
                {
                    aUser = aContext.ChangeTracker.Entries<User>().FirstOrDefault(s => s.Entity.UserID == aUserId).Entity;
                }

                if (aUser == null)
                {
                    aUser = aContext.Users.FirstOrDefault(s => s.UserID == aUserId);
                }
                else
                {
                    aContext.Entry(aUser).Reload();
                }

                if (aUser == null)
                {
                    aStatus = Status_UserRefresh.Error_UserNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshUserFromContext", $"No User with UserID {aUserId} found.");
                    // The status set just above is replaced by the outer catch before the
                    // exception leaves the method.
                    throw new Exception($"No User with UserID {aUserId} found.");
                }

                aContext.Entry(aUser).Collection(c => c.TaskWatchItems).Load();
                if (aUser.TaskWatchItems != null)
                {
                    // Targets that come back null are collected here and removed only after the
                    // loop, so the collection stays unchanged while it is processed.
                    List<TaskWatchItem> lRemoveCandidates = new();

                    foreach (var tw in aUser.TaskWatchItems.Reverse())
                    {
                        aContext.Entry(tw).Reload();
                        // Each watch item follows only its first set key, in the order project,
                        // employee, employee record, company, company record, attribute option,
                        // attribute.
                        if (tw.ProjectID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.Project).Load();
                            if (tw.Project != null)
                            {
                                aContext.Entry(tw.Project).Reload();
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.EmployeeID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.Employee).Load();
                            if (tw.Employee != null)
                            {
                                // Only the employee's Company is loaded; no list is passed, so
                                // there is no duplicate check.
                                EmployeeRefreshLayers(tw.Employee, aContext, false, false, true, false, false, false);
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.EmployeeProjectDataID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.EmployeeProjectData).Load();
                            if (tw.EmployeeProjectData != null)
                            {
                                // Loads the employee record's company record, its employee and its
                                // project; the remaining layers stay off.
                                EmployeeProjectDataRefreshLayers(aEnvironment, tw.EmployeeProjectData, aContext, false, false, true, true, false, false, false, true);
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.CompanyID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.Company).Load();
                            if (tw.Company != null)
                            {
                                // Climbs the company's mother chain; all other layers stay off.
                                CompanyRefreshLayers(tw.Company, aContext, false, false, false, false, false, false, true);
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.CompanyProjectDataID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.CompanyProjectData).Load();
                            if (tw.CompanyProjectData != null)
                            {
                                // Loads the record's Company, its mother chain and its Project;
                                // the other layers stay off.
                                CompanyProjectDataRefreshLayers(tw.CompanyProjectData, aContext, false, false, true, false, false, false, false, true, true);
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.AttributeOptionID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.AttributeOption).Load();
                            if (tw.AttributeOption != null)
                            {
                                // An option is refreshed through its Attribute up to the Project
                                // that attribute belongs to.
                                aContext.Entry(tw.AttributeOption).Reference(c => c.Attribute).Load();
                                aContext.Entry(tw.AttributeOption.Attribute).Reference(c => c.Project).Load();
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                        else if (tw.AttributeID.HasValue == true)
                        {
                            aContext.Entry(tw).Reference(c => c.Attribute).Load();
                            if (tw.Attribute != null)
                            {
                                aContext.Entry(tw.Attribute).Reference(c => c.Project).Load();
                                aContext.Entry(tw.Attribute).Collection(c => c.AttributeOptions).Load();
                            }
                            else
                            {
                                lRemoveCandidates.Add(tw);
                            }
                        }
                    }

                    foreach (var rc in lRemoveCandidates)
                    {
                        // Removes each item from the in-memory collection only; nothing is saved
                        // here.
                        aUser.TaskWatchItems.Remove(rc);
                    }
                }
            }
            catch (Exception)
            {
                aStatus = Status_UserRefresh.Error_FetchingUserFromDatabase;
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshUserFromContext", $"Error while fetching and refreshing UserID {aUserId}.");
                throw;
            }
        }

        /// <summary>
        /// Finds one TaskWatchItem, reloads it and refreshes the object it watches with the same
        /// layer choices as RefreshUserFromContext. Unlike there, a target that does not load is
        /// not removed. The method reuses Status_UserRefresh, and not-found as well as every other
        /// failure ends with Error_FetchingUserFromDatabase, logged and rethrown.
        /// </summary>
        public static void RefreshTaskWatchItemFromContext(CurrentUserEnvironment aEnvironment, int aTaskWatchItemId, Entities aContext, out TaskWatchItem aTaskWatchItem, out Status_UserRefresh aStatus)
        {
            aStatus = Status_UserRefresh.NoErrors;
            aTaskWatchItem = null;

            try
            {
                if (aContext.ChangeTracker.Entries<TaskWatchItem>().Any(s => s.Entity.TaskWatchItemID == aTaskWatchItemId) == true)
                {
                    aTaskWatchItem = aContext.ChangeTracker.Entries<TaskWatchItem>().FirstOrDefault(s => s.Entity.TaskWatchItemID == aTaskWatchItemId).Entity;
                }

                if (aTaskWatchItem == null)
                {
                    aTaskWatchItem = aContext.TaskWatchItems.FirstOrDefault(s => s.TaskWatchItemID == aTaskWatchItemId);
                }
                else
                {
                    aContext.Entry(aTaskWatchItem).Reload();
                }

                if (aTaskWatchItem == null)
                {
                    aStatus = Status_UserRefresh.Error_UserNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshWaskWatchItemFromContext", $"No TaskWatchItem with TaskWatchItemID {aTaskWatchItemId} found.");
                    throw new Exception($"No TaskWatchItem with TaskWatchItemID {aTaskWatchItemId} found.");
                }

                if (aTaskWatchItem.ProjectID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.Project).Load();
                    // The Project is reloaded after its reference is loaded, since a Project
                    // already tracked would otherwise keep its in-memory values.
                    aContext.Entry(aTaskWatchItem.Project).Reload();
                }
                else if (aTaskWatchItem.EmployeeID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.Employee).Load();
                    EmployeeRefreshLayers(aTaskWatchItem.Employee, aContext, false, false, true, false, false, false);
                }
                else if (aTaskWatchItem.EmployeeProjectDataID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.EmployeeProjectData).Load();
                    EmployeeProjectDataRefreshLayers(aEnvironment, aTaskWatchItem.EmployeeProjectData, aContext, false, false, true, true, false, false, false, true);
                }
                else if (aTaskWatchItem.CompanyID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.Company).Load();
                    CompanyRefreshLayers(aTaskWatchItem.Company, aContext, false, false, false, false, false, false, true);
                }
                else if (aTaskWatchItem.CompanyProjectDataID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.CompanyProjectData).Load();
                    CompanyProjectDataRefreshLayers(aTaskWatchItem.CompanyProjectData, aContext, false, false, true, false, false, false, false, true, true);
                }
                else if (aTaskWatchItem.AttributeOptionID.HasValue == true)
                {
                    aContext.Entry(aTaskWatchItem).Reference(c => c.AttributeOption).Load();
                    // Both the item's own Attribute and the option's Attribute are loaded.
                    aContext.Entry(aTaskWatchItem).Reference(c => c.Attribute).Load();

                    if (aTaskWatchItem.AttributeOption != null)
                    {
                        aContext.Entry(aTaskWatchItem.AttributeOption).Reference(c => c.Attribute).Load();
                    }
                }
                else if (aTaskWatchItem.AttributeID.HasValue == true)
                {
                    if ((aTaskWatchItem.AttributeOptionID.HasValue == false))
                    {
                        aContext.Entry(aTaskWatchItem).Reference(c => c.Attribute).Load();
                        if (aTaskWatchItem.Attribute != null)
                        {
                            aContext.Entry(aTaskWatchItem.Attribute).Collection(c => c.AttributeOptions).Load();
                        }
                    }
                }

            }
            catch (Exception)
            {
                aStatus = Status_UserRefresh.Error_FetchingUserFromDatabase;
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerSave) + ".RefreshWaskWatchItemFromContext", $"Error while fetching and refreshing TaskWatchItemID {aTaskWatchItemId}.");
                throw;
            }
        }
        #endregion

        #region ReportItem for Protocol

        /// <summary>
        /// Finds a ReportItem, reloads it and prepares it for protocol display. This covers its
        /// report, chapter, status, root and parent links, collections, optional history, image
        /// binaries, attributes, a parent flag, last-child flags, the unread-comment flag and
        /// optionally the linked root task. The lookup works as in the other Refresh...FromContext
        /// methods. Failures after the lookup are reported as not found with a warning; errors
        /// outside that inner block are only logged, and aStatus then keeps its last value.
        /// </summary>
        public static void RefreshReportItemForProtocolFromContext(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, out ReportItem aReportItem, out Status_ReportItemRefresh aStatus, bool aIncludeHistory = true, bool aCheckForUnreadComments = true, bool aLoadLinkedRootTask = true)
        {
            aStatus = Status_ReportItemRefresh.NoErrors;
            aReportItem = null;

            try
            {
                if (aContext.ChangeTracker.Entries<ReportItem>().Any(s => s.Entity.ReportItemID == aReportItemId) == true)
                {
                    aReportItem = aContext.ChangeTracker.Entries<ReportItem>().FirstOrDefault(s => s.Entity.ReportItemID == aReportItemId).Entity;
                }

                if (aReportItem == null)
                {
                    aReportItem = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == aReportItemId);
                }
                else
                {
                    aContext.Entry(aReportItem).Reload();
                }

                if (aReportItem == null)
                {
                    aStatus = Status_ReportItemRefresh.Error_ReportItemNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.WARNING, nameof(XControllerSave) + ".RefreshReportItemForProtocolFromContext", $"No item with ReportItemID {aReportItemId} found. It may have already been deleted by another user in the meantime.");
                    // Returns with aReportItem null and the not-found status.
                    return;
                }

                try
                {
                    aContext.Entry(aReportItem).Reference(c => c.Report).Load();
                    aContext.Entry(aReportItem).Reference(c => c.Chapter).Load();
                    aContext.Entry(aReportItem).Reference(c => c.ItemStatus).Load();

                    // The root, and when present its Report, load only when RootID is set.
                    if (aReportItem.RootID.HasValue == true)
                    {
                        aContext.Entry(aReportItem).Reference(c => c.Root).Load();
                        if (aReportItem.Root != null)
                        {
                            aContext.Entry(aReportItem.Root).Reference(c => c.Report).Load();
                        }
                    }

                    if (aReportItem.ParentReportItemID.HasValue == true)
                    {
                        aContext.Entry(aReportItem).Reference(c => c.ParentReportItem).Load();
                        if (aReportItem.Root != null)
                        {
                            aContext.Entry(aReportItem.ParentReportItem).Reference(c => c.Report).Load();
                            if (aReportItem.ParentReportItem.RootID.HasValue == true)
                            {
                                aContext.Entry(aReportItem.ParentReportItem).Reference(c => c.Root).Load();
                                if (aReportItem.ParentReportItem.RootID.HasValue == true)
                                {
                                    aContext.Entry(aReportItem.ParentReportItem.Root).Reference(c => c.Report).Load();
                                }
                            }
                        }
                    }

                    // These collections load without reloading members the context already tracks.
                    aContext.Entry(aReportItem).Collection(c => c.InvolvedEntities).Load();
                    aContext.Entry(aReportItem).Collection(c => c.ReportItemImages).Load();
                    aContext.Entry(aReportItem).Collection(c => c.ReportItemDocuments).Load();
                    aContext.Entry(aReportItem).Collection(c => c.ReportItemAttributeValues).Load();

                    if (aIncludeHistory == true)
                    {
                        // Receives a one-item set and the item's Report, which was loaded just
                        // above.
                        XControllerDataLoad.LoadItemHistoryForPrint(aContext, new HashSet<ReportItem>() { aReportItem }, aReportItem.Report);
                    }
                    HashSet<Attribute> lFoundAttributes = new();

                    if (aReportItem.ReportItemImages != null)
                    {
                        if (aReportItem.ReportItemImages.Any() == true)
                        {
                            foreach (var lImage in aReportItem.ReportItemImages)
                            {
                                // The binary data is read without tracking and put into an
                                // unmapped property, so the image bytes are not added to the
                                // context.
                                lImage.BindingNotMappedBinaryImage = aContext.BinaryImages.AsNoTracking().FirstOrDefault(s => s.BinaryImageID == lImage.BinaryImageID);
                            }
                        }
                    }

                    if (aReportItem.ReportItemAttributeValues != null)
                    {
                        if (aReportItem.ReportItemAttributeValues.Any() == true)
                        {
                            foreach (var lValue in aReportItem.ReportItemAttributeValues)
                            {
                                // Each AttributeID's Attribute is loaded once. Example: values
                                // with AttributeIDs 4, 4 and 9 load attribute 4 for the first
                                // value, skip the second, then load 9, so the set ends with two
                                // attributes.
                                if (lFoundAttributes != null)
                                {
                                    if (lFoundAttributes.Any() == true)
                                    {
                                        if (lFoundAttributes.Select(s => s.AttributeID).Contains(lValue.AttributeID))
                                        {
                                            continue;
                                        }
                                    }
                                }

                                aContext.Entry(lValue).Reference(c => c.Attribute).Load();
                                lFoundAttributes.Add(lValue.Attribute);
                            }
                        }
                    }

                    // Asks the database whether any item names this one as its parent, independent
                    // of what ChildReportItems holds in memory.
                    aReportItem.BindingIsParentItem = aContext.ReportItems.Any(s => s.ParentReportItemID == aReportItemId);

                    if (aReportItem.ChildReportItems.Any() == true)
                    {
                        // Clears the flag on all children first, then sets it on the last child in
                        // the collection's order.
                        aReportItem.ChildReportItems.ForEach(s => s.BindingIsLastChild = false);
                        aReportItem.ChildReportItems.Last().BindingIsLastChild = true;
                    }

                    if (aCheckForUnreadComments == true)
                    {
                        // Unread state is kept per root item, so a child item uses its RootID.
                        var lRootId = aReportItem.IsRoot == true ? aReportItem.ReportItemID : (int)aReportItem.RootID;
                        var lUnreadCommentsFound = false;
                        if (aContext.ReportItemComments.Any(s => s.ReportItemID == lRootId) == true)
                        {
                            // Unread means comments exist on the root and the current user has no
                            // read record for that root. Example: root 42 has comments and the
                            // user's read list has no entry with ReportItemID 42, so the flag is
                            // true; with no comments it stays false.
                            lUnreadCommentsFound = aContext.Users.Any(s => s.UserID == aEnvironment.CurrentUser.UserID && s.AlreadyReadReportItemComments.Any(c => c.ReportItemID == lRootId)) == false;
                        }

                        aReportItem.BindingUnreadCommentsPresent = lUnreadCommentsFound;
                    }

                    if (aLoadLinkedRootTask == true)
                    {
                        aReportItem.LoadLinkedRootTask(aEnvironment, aContext, false);
                    }

                    // Options are loaded last, once for each distinct attribute collected above.
                    foreach (var lAttribute in lFoundAttributes)
                    {
                        aContext.Entry(lAttribute).Collection(c => c.AttributeOptions).Load();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the loading block is mapped to not found, and aReportItem
                    // stays set to the partly loaded item.
                    aStatus = Status_ReportItemRefresh.Error_ReportItemNotFoundInDataBase;
                    aEnvironment.Log(ErrorLogLevel.WARNING, nameof(XControllerSave) + ".RefreshReportItemForProtocolFromContext", $"No item with ReportItemID {aReportItemId} found. It may have already been deleted by another user in the meantime.", ex);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Only logged; aStatus is not changed here.
                aEnvironment.Log(Gartetix.GartetixX.Log.ErrorLogLevel.ERROR, nameof(XControllerDataLoad) + ".RefreshReportItemForProtocolFromContext", "Error while refreshing ReportItem for Protocol.", ex);
            }
        }
        #endregion
    }

}
