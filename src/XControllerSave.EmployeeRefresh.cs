/*
 * Refreshes an Employee, or an EmployeeProjectData record, inside a given Entity Framework context
 * together with its company, image, department, functions, attribute values with their attributes
 * and options, mail addresses and telephone numbers. Each method first looks for the entity among
 * those the context already tracks. If the entity is not tracked, the method loads the graph with
 * one query plus explicit loads. If it is tracked, the method reloads the tracked objects from the
 * database and loads related rows that are not yet in memory. The project-data refresh ends by
 * calling the employee refresh for its linked central employee in the same context. Errors inside
 * a stage are logged and rethrown to an outer handler, which turns them into a false result and an
 * error status.
 */
using Gartetix.GartetixX.Log;
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Class to help the Methodes saving, formatting, booking changes, validating, refreshing etc.
    /// To be used, since Methodes done in DAL and Controller
    /// </summary>
    public static partial class XControllerSave
    {        
        /// <summary>
        /// Methode to refresh Employee in Context with all layers - even not changed DB objects will be refreshed
        /// </summary>
        /// <param name="aEnvironment">CurrentUserEnvironment for Log</param>
        /// <param name="aEmployeeId">ID of the Employee to refresh</param>
        /// <param name="aContext">Context where to refresh</param>
        /// <param name="aEmployee">Refreshed Employee</param>
        /// <param name="aStatus">Actualized Status</param>
        /// <returns>was refreshing sucessfull</returns>
        public static bool RefreshEmployeeWithAllLayersFromContext(CurrentUserEnvironment aEnvironment, int aEmployeeId, Entities aContext, out Employee aEmployee, out Status_EmployeeSaving aStatus)
        {
            // Out parameters must be assigned before every exit, including the early return and
            // the catch path, so both start as NoErrors and null. The caller sees NoErrors only if
            // no stage threw.
            aStatus = Status_EmployeeSaving.NoErrors;
            aEmployee = null;

            // Each stage below logs its own message and rethrows. The outer catch then converts
            // that exception into the false result and the status, so one failure produces two log
            // entries.
            try
            {
                // Ckeck if aEmployee is in the Context ChangeTracker
                if (aContext.ChangeTracker.Entries<Employee>().Any(s => s.Entity.EmployeeID == aEmployeeId))
                {
                    // The lookup scans the entries the context tracks in memory, without querying
                    // the database. An employee that is already tracked with pending edits is
                    // found here, and the Reload below discards those edits. The Any guard above
                    // keeps .Entity from being read on a null entry.
                    aEmployee = aContext.ChangeTracker.Entries<Employee>().FirstOrDefault(s => s.Entity.EmployeeID == aEmployeeId).Entity;
                }

                // if not in change tracker then load first times
                if (aEmployee == null)
                {
                    // The employee was not tracked, so it is loaded fresh. Its objects need no
                    // per-object Reload, and the method returns right after this block.
                    try
                    {
                        // load everything and get out
                        aEmployee = aContext.Employees.Where(x => x.EmployeeID == aEmployeeId).Include("EmployeeAttributeValues.Attribute.AttributeOptions").FirstOrDefault();
                        // The string include path on the query above brings attribute values with
                        // their attributes and options in one round trip. The image reference and
                        // both collections are then loaded explicitly through the now-tracked
                        // entry.
                        aContext.Entry(aEmployee).Reference(e => e.EmployeeImage).Load();
                        // Querying the EmployeeFunctions set, instead of loading the navigation,
                        // lets Include pull each Function in the same query. Entity Framework
                        // relationship fixup then attaches the loaded rows to
                        // aEmployee.EmployeeFunctions.
                        aContext.EmployeeFunctions.Where(e => e.EmployeeID == aEmployeeId).Include(ef => ef.Function).Load();
                        aContext.Entry(aEmployee).Collection(e => e.EmployeeMailAddresses).Load();
                        aContext.Entry(aEmployee).Collection(e => e.EmployeeTelephones).Load();
                    }
                    catch (Exception exLoad)
                    {
                        // This message names the stage. The exception itself reaches the log
                        // through the outer catch after the rethrow.
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Employee not found in ChangeTracker - Error while loading from Context.");
                        throw;
                    }

                    // This return skips the reload stages, which would otherwise run Reload on
                    // objects that were just loaded.
                    return true;
                }

                // Reload all properties
                try
                {
                    // Reload overwrites the employee's scalar values with the current database row
                    // and discards its unsaved changes. It does not refresh the related entities,
                    // so each of them is handled in its own stage below.
                    aContext.Entry(aEmployee).Reload();
                }
                catch (Exception exEmployee)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Employee.");
                    throw;
                }

                // load company
                try
                {
                    // A null navigation means the company is not in memory, so it is fetched
                    // through the reloaded foreign key. A company already attached is reloaded in
                    // place, so every holder of that instance sees the database values.
                    if (aEmployee.Company == null)
                    {
                        aContext.Entry(aEmployee).Reference(e => e.Company).Load();
                    }
                    else
                    {
                        aContext.Entry(aEmployee.Company).Reload();
                    }
                    // The mother-company load runs only after the company is current, and it
                    // receives the same context.
                    aEmployee.Company.LoadMotherCompany(aContext);
                }
                catch (Exception exCompanyContext)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Company.");
                    throw;
                }

                // load upload Image
                try
                {
                    // The image is optional, so nothing happens when EmployeeImageID is null. For
                    // example, with EmployeeImageID 7 and no image in memory, the image is loaded
                    // by reference; if an image is already attached, that instance is reloaded.
                    if (aEmployee.EmployeeImageID != null)
                    {
                        if (aEmployee.EmployeeImage == null)
                        {
                            aContext.Entry(aEmployee).Reference(e => e.EmployeeImage).Load();
                        }
                        else
                        {
                            aContext.Entry(aEmployee.EmployeeImage).Reload();
                        }
                    }
                }
                catch (Exception exImageContext)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Image.");
                    throw;
                }

                // load upload Department
                try
                {
                    // This stage makes the same load-or-reload choice as the company stage,
                    // without checking a foreign key first.
                    if (aEmployee.Department == null)
                    {
                        aContext.Entry(aEmployee).Reference(e => e.Department).Load();
                    }
                    else
                    {
                        aContext.Entry(aEmployee.Department).Reload();
                    }
                }
                catch (Exception exDepartmentContext)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Department.");
                    throw;
                }

                // upload Functions
                try
                {
                    // The flag is captured before the query below, because that query adds newly
                    // found rows and would make an empty collection look filled. For example, a
                    // tracked employee with no functions in memory and two in the database gets
                    // both rows from the query; the flag is false, so those fresh rows are not
                    // reloaded again.
                    bool functionListExist = aEmployee.EmployeeFunctions.Any();
                    // A tracking query with the default merge behaviour adds rows the context does
                    // not yet track but leaves tracked rows as they are. Rows already in memory
                    // therefore still need the explicit Reload in the loop.
                    aContext.EmployeeFunctions.Where(e => e.EmployeeID == aEmployeeId).Include(ef => ef.Function).Load();
                    if (functionListExist)
                    {
                        // Enumerable.Reverse buffers the collection before yielding, so the loop
                        // walks a copy. A Reload that changes a foreign key can let fixup move an
                        // item out of this collection without breaking the enumeration.
                        foreach (var lEmployeeFunction in aEmployee.EmployeeFunctions.Reverse())
                        {
                            aContext.Entry(lEmployeeFunction).Reload();
                            // The related Function is reloaded only when the reloaded row is not
                            // flagged IsDeleted and the context still tracks an entry with its
                            // EmployeeFunctionID.
                            if (!lEmployeeFunction.IsDeleted && aContext.ChangeTracker.Entries<EmployeeFunction>().Any(s => s.Entity.EmployeeFunctionID == lEmployeeFunction.EmployeeFunctionID))
                            {
                                aContext.Entry(lEmployeeFunction.Function).Reload();
                            }
                        }
                    }
                }
                catch (Exception exFunctions)
                {
                    // Functions that were reloaded before a failure keep their refreshed values;
                    // the rest of the graph stays as it was.
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Functions.");
                    throw;
                }

                // load upload AttributeValues
                try
                {
                    // This stage uses the same before-and-after pattern as the functions stage,
                    // one level deeper: attribute value, then its attribute, then the attribute's
                    // options.
                    bool attributeValuesListExist = aEmployee.EmployeeAttributeValues.Any();
                    // Include on Attribute.AttributeOptions brings in new values with their
                    // attribute and options in one query. Already tracked values keep their old
                    // data until the loop reloads them.
                    aContext.EmployeeAttributeValues.Where(e => e.EmployeeID == aEmployeeId).Include(av => av.Attribute.AttributeOptions).Load();
                    if (attributeValuesListExist)
                    {
                        foreach (var lAttributeValue in aEmployee.EmployeeAttributeValues.Reverse())
                        {
                            aContext.Entry(lAttributeValue).Reload();
                            // An attribute value that is flagged deleted or no longer tracked
                            // leaves its attribute untouched. Otherwise the attribute is reloaded,
                            // and the same two tests on the attribute decide whether its options
                            // are reloaded.
                            if (!lAttributeValue.IsDeleted && aContext.ChangeTracker.Entries<AttributeValue>().Any(s => s.Entity.AttributeValueID == lAttributeValue.AttributeValueID))
                            {
                                aContext.Entry(lAttributeValue.Attribute).Reload();
                                if (!lAttributeValue.Attribute.IsDeleted && aContext.ChangeTracker.Entries<Attribute>().Any(s => s.Entity.AttributeID == lAttributeValue.Attribute.AttributeID))
                                {
                                    // The options are walked over a reversed buffered copy, for
                                    // the same reason as the outer loop.
                                    foreach (var lAttributeOption in lAttributeValue.Attribute.AttributeOptions.Reverse())
                                    {
                                        aContext.Entry(lAttributeOption).Reload();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exAttributes)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Attributes.");
                    throw;
                }

                // load upload EMails
                try
                {
                    // The flag decides whether addresses that were already in memory get reloaded.
                    // Collection.Load adds addresses that now exist in the database but were not
                    // tracked.
                    bool EMailListExist = aEmployee.EmployeeMailAddresses.Any();
                    aContext.Entry(aEmployee).Collection(e => e.EmployeeMailAddresses).Load();
                    if (EMailListExist)
                    {
                        foreach (var lEmployeeMail in aEmployee.EmployeeMailAddresses.Reverse())
                        {
                            aContext.Entry(lEmployeeMail).Reload();
                        }
                    }
                }
                catch (Exception exEMail)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading EMail Addresses.");
                    throw;
                }

                // load upload Telephones
                try
                {
                    bool TelephoneListExist = aEmployee.EmployeeTelephones.Any();
                    // Telephones follow the mail-address pattern: load the missing rows, then
                    // reload the ones that existed before, if any did.
                    aContext.Entry(aEmployee).Collection(e => e.EmployeeTelephones).Load();
                    if (TelephoneListExist)
                    {
                        foreach (var lEmployeeTelephone in aEmployee.EmployeeTelephones.Reverse())
                        {
                            aContext.Entry(lEmployeeTelephone).Reload();
                        }
                    }
                }
                catch (Exception exTelephone)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error reloading Telephone Numbers.");
                    throw;
                }

            }
            catch (Exception exFetchingData)
            {
                // Any rethrow above lands here. aEmployee keeps whatever instance was found or
                // loaded before the failure, which may be only partly refreshed.
                aStatus = Status_EmployeeSaving.Error_FetchingEmployeeFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeWithAllLayersFromContext", $"Error while fetching and refreshing Employee with EmployeeID: {aEmployeeId}. ", exFetchingData);
                return false;
            }
            // This point is reached only by a tracked employee that passed every reload stage.
            return true;
        }


        #region Save Functions For ProjectData
        /// <summary>
        /// Methode to refresh EmployeeProjectData in Context with all layers - even not changed DB objects will be refreshed
        /// </summary>
        /// <param name="aEnvironment">CurrentUserEnvironment for Log</param>
        /// <param name="aEmployeeProjectDataId">ID of the EmployeeProjectData to refresh</param>
        /// <param name="aContext">Context where to refresh</param>
        /// <param name="aEmployeeProjectData">Refreshed EmployeeProjectData</param>
        /// <param name="aStatusProjectData">Actualized Status of the EmployeeProjectData</param>
        /// <param name="aStatusCentral">Actualized Status of the central Employee</param>
        /// <returns>was refreshing sucessfull</returns>
        public static bool RefreshEmployeeProjectDataWithAllLayersFromContext(CurrentUserEnvironment aEnvironment, int aEmployeeProjectDataId, Entities aContext, out EmployeeProjectData aEmployeeProjectData, out Status_EmployeeProjectDataSaving aStatusProjectData, out Status_EmployeeSaving aStatusCentral)
        {
            // aStatusCentral stays NoErrors when no central employee is linked or when that
            // employee's refresh succeeds.
            aStatusProjectData = Status_EmployeeProjectDataSaving.NoErrors;
            aStatusCentral = Status_EmployeeSaving.NoErrors;
            aEmployeeProjectData = null;

            try
            {
                // Ckeck if aEmployee is in the Context ChangeTracker
                if (aContext.ChangeTracker.Entries<EmployeeProjectData>().Any(s => s.Entity.EmployeeProjectDataID == aEmployeeProjectDataId))
                {
                    // This is the same in-memory lookup as in the employee refresh; pending edits
                    // on a tracked record are discarded by the Reload in the else branch.
                    aEmployeeProjectData = aContext.ChangeTracker.Entries<EmployeeProjectData>().FirstOrDefault(s => s.Entity.EmployeeProjectDataID == aEmployeeProjectDataId).Entity;
                }

                // if not in change tracker then load first times
                if (aEmployeeProjectData == null)
                {
                    // Unlike the employee refresh, this branch does not return after loading.
                    // Control falls through to the central-employee refresh at the end.
                    try
                    {
                        // load everything
                        aEmployeeProjectData = aContext.EmployeeProjectData.Where(x => x.EmployeeProjectDataID == aEmployeeProjectDataId).Include("EmployeeProjectDataAttributeValues.Attribute.AttributeOptions").FirstOrDefault();
                        // The first load fills the EmployeeImage reference, while the reload
                        // branch works on BinaryImage through BinaryImageID.
                        aContext.Entry(aEmployeeProjectData).Reference(e => e.EmployeeImage).Load();
                        // Function rows are selected by EmployeeProjectDataID, so they are the
                        // functions of this project record and not of the central employee.
                        aContext.EmployeeFunctions.Where(e => e.EmployeeProjectDataID == aEmployeeProjectDataId).Include(ef => ef.Function).Load();
                        aContext.Entry(aEmployeeProjectData).Collection(e => e.EmployeeProjectDataMailAddresses).Load();
                        aContext.Entry(aEmployeeProjectData).Collection(e => e.EmployeeProjectDataTelephones).Load();
                    }
                    catch (Exception exLoad)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"EmployeeProjectData not found in ChangeTracker - Error while loading from Context.");
                        throw;
                    }
                }
                else
                {
                    // Reload all properties
                    try
                    {
                        // Reload replaces the record's scalar values with the database row and
                        // discards its pending changes. Related objects are handled in the stages
                        // that follow.
                        aContext.Entry(aEmployeeProjectData).Reload();
                    }
                    catch (Exception exEmployeeProjectData)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading EmployeeProjectData.");
                        throw;
                    }

                    // load CompanyProjectData
                    try
                    {
                        // This stage makes the same load-or-reload choice as the company stage of
                        // the employee refresh, but on CompanyProjectData.
                        if (aEmployeeProjectData.CompanyProjectData == null)
                        {
                            aContext.Entry(aEmployeeProjectData).Reference(e => e.CompanyProjectData).Load();
                        }
                        else
                        {
                            aContext.Entry(aEmployeeProjectData.CompanyProjectData).Reload();
                        }
                        // The mother-company load receives the same context and runs after the
                        // company data is current.
                        aEmployeeProjectData.CompanyProjectData.LoadMotherCompany(aContext);
                    }
                    catch (Exception exCompanyContext)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading CompanyProjectData.");
                        throw;
                    }

                    // load upload Image
                    try
                    {
                        // The image is found by querying BinaryImages with the key and assigning
                        // the result to the navigation property. FirstOrDefault gives null when no
                        // row matches, which leaves the navigation empty.
                        if (aEmployeeProjectData.BinaryImageID != null)
                        {
                            if (aEmployeeProjectData.BinaryImage == null)
                            {
                                // The key is copied to a local int, so the query compares against
                                // that captured value.
                                var aBinaryImageId = aEmployeeProjectData.BinaryImageID.Value;
                                aEmployeeProjectData.BinaryImage = aContext.BinaryImages.FirstOrDefault(s => s.BinaryImageID == aBinaryImageId);
                            }
                            else
                            {
                                // An image already in memory is reloaded in place, so other
                                // holders of that instance see the database values.
                                aContext.Entry(aEmployeeProjectData.BinaryImage).Reload();
                            }
                        }
                    }
                    catch (Exception exImageContext)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading Image.");
                        throw;
                    }

                    // load upload Department
                    try
                    {
                        // A department not in memory is loaded through the reloaded foreign key;
                        // an attached one is reloaded.
                        if (aEmployeeProjectData.Department == null)
                        {
                            aContext.Entry(aEmployeeProjectData).Reference(e => e.Department).Load();
                        }
                        else
                        {
                            aContext.Entry(aEmployeeProjectData.Department).Reload();
                        }
                    }
                    catch (Exception exDepartmentContext)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading Department.");
                        throw;
                    }

                    // upload Functions
                    try
                    {
                        // The flag is captured before the query adds new rows, so only function
                        // rows that were already in memory get the per-row reload below.
                        bool functionListExist = aEmployeeProjectData.EmployeeFunctions.Any();
                        aContext.EmployeeFunctions.Where(e => e.EmployeeProjectDataID == aEmployeeProjectDataId).Include(ef => ef.Function).Load();
                        if (functionListExist)
                        {
                            foreach (var lEmployeeFunction in aEmployeeProjectData.EmployeeFunctions.Reverse())
                            {
                                aContext.Entry(lEmployeeFunction).Reload();
                                if (!lEmployeeFunction.IsDeleted && aContext.ChangeTracker.Entries<EmployeeFunction>().Any(s => s.Entity.EmployeeFunctionID == lEmployeeFunction.EmployeeFunctionID))
                                {
                                    aContext.Entry(lEmployeeFunction.Function).Reload();
                                }
                            }
                        }
                    }
                    catch (Exception exFunctions)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading Functions.");
                        throw;
                    }

                    // upload AttributeValues
                    try
                    {
                        bool attributeValuesListExist = aEmployeeProjectData.EmployeeProjectDataAttributeValues.Any();
                        // Values are read from the EmployeeAttributeValues set, filtered by
                        // EmployeeProjectDataID. The flag and the loop use the record's
                        // EmployeeProjectDataAttributeValues collection.
                        aContext.EmployeeAttributeValues.Where(e => e.EmployeeProjectDataID == aEmployeeProjectDataId).Include(av => av.Attribute.AttributeOptions).Load();
                        if (attributeValuesListExist)
                        {
                            foreach (var lAttributeValue in aEmployeeProjectData.EmployeeProjectDataAttributeValues.Reverse())
                            {
                                aContext.Entry(lAttributeValue).Reload();
                                // As in the employee refresh, the attribute and its options are
                                // reloaded only while each level is not flagged deleted and is
                                // still tracked.
                                if (!lAttributeValue.IsDeleted && aContext.ChangeTracker.Entries<AttributeValue>().Any(s => s.Entity.AttributeValueID == lAttributeValue.AttributeValueID))
                                {
                                    aContext.Entry(lAttributeValue.Attribute).Reload();
                                    if (!lAttributeValue.Attribute.IsDeleted && aContext.ChangeTracker.Entries<Attribute>().Any(s => s.Entity.AttributeID == lAttributeValue.Attribute.AttributeID))
                                    {
                                        foreach (var lAttributeOption in lAttributeValue.Attribute.AttributeOptions.Reverse())
                                        {
                                            aContext.Entry(lAttributeOption).Reload();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exAttributes)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading Attributes.");
                        throw;
                    }

                    // load upload EMails
                    try
                    {
                        bool EMailListExist = aEmployeeProjectData.EmployeeProjectDataMailAddresses.Any();
                        // Addresses added in the database are brought in here. Those already in
                        // memory are refreshed by the loop when the flag is set.
                        aContext.Entry(aEmployeeProjectData).Collection(e => e.EmployeeProjectDataMailAddresses).Load();
                        if (EMailListExist)
                        {
                            foreach (var lEmployeeMail in aEmployeeProjectData.EmployeeProjectDataMailAddresses.Reverse())
                            {
                                aContext.Entry(lEmployeeMail).Reload();
                            }
                        }
                    }
                    catch (Exception exEMail)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading EMail Addresses.");
                        throw;
                    }

                    // load upload Telephones
                    try
                    {
                        bool TelephoneListExist = aEmployeeProjectData.EmployeeProjectDataTelephones.Any();
                        // Telephones use the same load-then-reload pattern as the mail addresses.
                        aContext.Entry(aEmployeeProjectData).Collection(e => e.EmployeeProjectDataTelephones).Load();
                        if (TelephoneListExist)
                        {
                            foreach (var lEmployeeTelephone in aEmployeeProjectData.EmployeeProjectDataTelephones.Reverse())
                            {
                                aContext.Entry(lEmployeeTelephone).Reload();
                            }
                        }
                    }
                    catch (Exception exTelephone)
                    {
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error reloading Telephone Numbers.");
                        throw;
                    }
                }

                // upload central Employee
                if (aEmployeeProjectData.EmployeeID != null)
                {
                    // Both branches reach this call, so a newly loaded record and a reloaded one
                    // both get their central employee refreshed in the same context. The boolean
                    // result is not consulted: a failure there shows as
                    // Error_FetchingEmployeeFromDatabase in aStatusCentral, while this method
                    // still returns true.
                    RefreshEmployeeWithAllLayersFromContext(aEnvironment, aEmployeeProjectData.EmployeeID.Value, aContext, out Employee centralEmployee, out aStatusCentral);
                    // The navigation is set to the instance the employee refresh passed out, which
                    // is the tracked object it found or loaded.
                    aEmployeeProjectData.Employee = centralEmployee;
                }
            }
            catch (Exception exFetchingData)
            {
                // The project-data status is set here, and aStatusCentral keeps the value it had
                // when the exception was thrown.
                aStatusProjectData = Status_EmployeeProjectDataSaving.Error_FetchingEmployeeProjectDataFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshEmployeeProjectDataWithAllLayersFromContext", $"Error while fetching and refreshing EmployeeProjectData with EmployeeProjectDataID: {aEmployeeProjectDataId}. ", exFetchingData);
                return false;
            }
            // This result covers the project record's stages; the central employee's outcome is
            // reported only through aStatusCentral.
            return true;
        }
        #endregion
    }
}
