/*
 * Copies project data from a source project into a target project with Entity Framework:
 * attributes and their options, functions, text block templates, employee and company records with
 * their dependent rows, report collections and header/footer images. Most methods load rows
 * through a source context and rewrite those objects in place: key 0, target project, current user
 * as creator, and navigations to rows that must stay untouched cleared. They then add the objects
 * to a second context, whose SaveChanges inserts them as new rows. Before inserting, they look for
 * an equivalent target row by ID or short name and reuse it. The source-to-target ID maps they
 * return let later steps rewrite foreign keys.
 */
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Message;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Holds no state apart from the static _idMapping, which every call in the process shares.
    /// Each public copy method has two overloads. One opens and disposes its own target context.
    /// The other takes the target context from the caller, so a whole project copy can insert
    /// through one context while reading through another.
    /// </summary>
    public static class XControllerCopy
    {
        /// <summary>
        /// Copies one employee project record into the target project unless the target already has
        /// a matching one. Returns true after the insert, false when saving fails (logged), and
        /// null when a match exists or the lookup fails. The passed entity itself is rewritten and
        /// becomes the inserted row, so the caller's object holds target values afterwards, even on
        /// failure. The three mapping dictionaries are read and extended in place, so a caller
        /// copying many records can pass the same instances and no attribute or function is created
        /// twice. The flag order here puts functions before departments.
        /// </summary>
        public static bool? DuplicateEmployeeProjectData(CurrentUserEnvironment aEnvironment, EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID,
            Entities aContext, Entities aNewContext, Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList,
            Dictionary<int, int> aFunctionMappingList, bool includeAttributes = true, bool includeBinaryImages = true,
            bool includeFunctions = true, bool includeDepartments = true)
        {
            // Employee must be loaded because TargetProjectHasEmployeeProjectData compares
            // Employee.EmployeeShort when UseStandardEmployeeShort is set; the company reference
            // is loaded before its foreign key is replaced further down.
            if (!aContext.Entry(anEmployeeProjectDataToCopy).Reference(epd => epd.CompanyProjectData).IsLoaded)
            {
                aContext.Entry(anEmployeeProjectDataToCopy).Reference(epd => epd.CompanyProjectData).Load();
            }
            if (!aContext.Entry(anEmployeeProjectDataToCopy).Reference(epd => epd.Employee).IsLoaded)
            {
                aContext.Entry(anEmployeeProjectDataToCopy).Reference(epd => epd.Employee).Load();
            }
            // Yields 0 when the target has no match (compared first by EmployeeID, then by short
            // name), a nonzero value when it has one, and -1 after a failed query. Only 0 leads to
            // a copy; every other value ends in the null return.
            int lExistingEmployeeProjectDataId = TargetProjectHasEmployeeProjectData(aEnvironment, anEmployeeProjectDataToCopy, aTargetProjectID,
                aContext);
            if (lExistingEmployeeProjectDataId == 0)
            {
                // Own phone numbers are copied only when the record does not use the employee's
                // standard ones. The rows are loaded first so the collection is filled, then
                // replaced by the same rows rewritten to hang off this record.
                if (!anEmployeeProjectDataToCopy.UseStandardEmployeeTelephones)
                {
                    if (!aContext.Entry(anEmployeeProjectDataToCopy).Collection(epd => epd.EmployeeProjectDataTelephones).IsLoaded)
                    {
                        aContext.Entry(anEmployeeProjectDataToCopy).Collection(epd => epd.EmployeeProjectDataTelephones).Load();
                    }
                    // ToList turns the helper's result into the list the navigation expects. The
                    // helper queries aContext with tracking, so it returns the instances already
                    // loaded, now with foreign key 0 and pointing at this record.
                    anEmployeeProjectDataToCopy.EmployeeProjectDataTelephones = DuplicateEmployeeProjectDataTelephones(aEnvironment,
                        anEmployeeProjectDataToCopy, aTargetProjectID, aContext).ToList();
                }
                // Same load-then-rewrite pattern as the phones, for the record's own mail
                // addresses, skipped when UseStandardEmployeeMailAddresses is set.
                if (!anEmployeeProjectDataToCopy.UseStandardEmployeeMailAddresses)
                {
                    if (!aContext.Entry(anEmployeeProjectDataToCopy).Collection(epd => epd.EmployeeProjectDataMailAddresses).IsLoaded)
                    {
                        aContext.Entry(anEmployeeProjectDataToCopy).Collection(epd => epd.EmployeeProjectDataMailAddresses).Load();
                    }
                    anEmployeeProjectDataToCopy.EmployeeProjectDataMailAddresses = DuplicateEmployeeProjectDataEmailAddresses(aEnvironment,
                        anEmployeeProjectDataToCopy, aTargetProjectID, aContext).ToList();
                }
                // Attribute values depend only on includeAttributes, not on a UseStandard flag.
                // The explicit Load brings them into aContext before
                // DuplicateEmployeeAttributeValues rewrites them. That helper may also create
                // missing attributes in the target through aNewContext and adds their IDs to the
                // shared maps.
                if (includeAttributes)
                {
                    aContext.EmployeeAttributeValues.Where(eav => eav.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).Load();
                    anEmployeeProjectDataToCopy.EmployeeProjectDataAttributeValues = DuplicateEmployeeAttributeValues(aEnvironment,
                        anEmployeeProjectDataToCopy, aTargetProjectID, aContext, aNewContext, anAttributeMappingList, anAttributeOptionMappingList).ToList();
                }
                // The image row is read again from aContext and turned into a new row with key 0.
                // It is inserted as a separate BinaryImage together with the record instead of
                // being shared with the source record.
                if (includeBinaryImages && !anEmployeeProjectDataToCopy.UseStandardEmployeeImage)
                {
                    if (anEmployeeProjectDataToCopy.BinaryImageID != null)
                    {
                        BinaryImage lBI = aContext.BinaryImages.FirstOrDefault(bi => bi.BinaryImageID == anEmployeeProjectDataToCopy.BinaryImageID);
                        if (lBI != null)
                        {
                            // Key 0 marks the object as new; the database assigns the real key on
                            // insert, and EF writes the generated value back into the object after
                            // SaveChanges.
                            lBI.BinaryImageID = 0;
                            // CreatedBy and LastModifiedBy are navigations. Clearing them and
                            // keeping only the IDs stops Add from pulling any loaded user entity
                            // into the new context as a row to insert. The same pattern recurs on
                            // every copied object below.
                            lBI.CreatedBy = null;
                            lBI.CreatedByID = aEnvironment.CurrentUserId;
                            lBI.CreationDate = DateTime.Now;
                            lBI.LastModifiedBy = null;
                            lBI.LastModifiedByID = aEnvironment.CurrentUserId;
                        }
                        anEmployeeProjectDataToCopy.BinaryImage = lBI;
                    }


                }
                // Functions are copied only when the record has its own. DuplicateEmployeeFunction
                // uses the record's ProjectID as the source project, so this call must run before
                // ProjectID is switched to the target further down.
                if (includeFunctions && !anEmployeeProjectDataToCopy.UseStandardEmployeeFunctions)
                {
                    aContext.EmployeeFunctions.Where(ef => ef.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).Load();
                    anEmployeeProjectDataToCopy.EmployeeProjectDataFunctions = DuplicateEmployeeFunction(aEnvironment,
                        anEmployeeProjectDataToCopy, aTargetProjectID, aContext, aNewContext, aFunctionMappingList).ToList();
                }

                // The navigation is cleared so the source company is not inserted as part of this
                // record's graph. The original ID is kept in leEmpCPDId because the foreign key is
                // then overwritten with what DuplicateCompanyProjectData returns: an existing
                // target company, a new copy, or -1.
                anEmployeeProjectDataToCopy.CompanyProjectData = null;
                int leEmpCPDId = anEmployeeProjectDataToCopy.CompanyProjectDataID;
                anEmployeeProjectDataToCopy.CompanyProjectDataID = DuplicateCompanyProjectData(aEnvironment, anEmployeeProjectDataToCopy.CompanyProjectDataID,
                    aTargetProjectID, aContext, aNewContext, anAttributeMappingList, anAttributeOptionMappingList,
                    aFunctionMappingList, includeAttributes, includeBinaryImages, includeDepartments, includeFunctions);
                // _idMapping records source company ID to target company ID. DuplicateProject
                // later reuses these entries for the project's client, author and address instead
                // of copying those companies again. The first mapping stored for a source ID is
                // kept.
                if (!_idMapping.ContainsKey(leEmpCPDId))
                {
                    _idMapping.Add(leEmpCPDId, anEmployeeProjectDataToCopy.CompanyProjectDataID);
                }

                // Own departments are matched by short name against departments linked to any
                // company of the target project. Example: source department 'ENG' while a target
                // company is already linked to a department 'ENG' means that target ID is reused.
                // Otherwise the loaded department rides along with the record as a new row.
                if (includeDepartments && !anEmployeeProjectDataToCopy.UseStandardCompanyDepartment && anEmployeeProjectDataToCopy.DepartmentID > 0)
                {
                    anEmployeeProjectDataToCopy.Department = aContext.Departments.FirstOrDefault(d => d.DepartmentID == anEmployeeProjectDataToCopy.DepartmentID);
                    if (anEmployeeProjectDataToCopy.Department != null && anEmployeeProjectDataToCopy.Department.DepartmentShort != "")
                    {
                        Department lExistingDepartment = aContext.Departments.FirstOrDefault(d => d.DepartmentShort == anEmployeeProjectDataToCopy.Department.DepartmentShort
                            && d.CompanyProjectData.Any(c => c.ProjectID == aTargetProjectID));
                        // Reuse: only the foreign key is set and the navigation cleared, so the
                        // existing target department is referenced and no department is added.
                        if (lExistingDepartment != null)
                        {
                            anEmployeeProjectDataToCopy.Department = null;
                            anEmployeeProjectDataToCopy.DepartmentID = lExistingDepartment.DepartmentID;
                        }
                        else
                        {
                            // No match in the target: the record's foreign key is zeroed and the
                            // department object stays on the navigation, so Add marks it as a new
                            // row next to the record. Its audit fields are switched to the current
                            // user first.
                            anEmployeeProjectDataToCopy.DepartmentID = 0;
                            anEmployeeProjectDataToCopy.Department.CreatedBy = null;
                            anEmployeeProjectDataToCopy.Department.CreatedByID = aEnvironment.CurrentUserId;
                            anEmployeeProjectDataToCopy.Department.CreationDate = DateTime.Now;
                            anEmployeeProjectDataToCopy.Department.LastModifiedBy = null;
                            anEmployeeProjectDataToCopy.Department.LastModifiedByID = aEnvironment.CurrentUserId;
                        }
                    }
                    else
                    {
                        // A department that cannot be found, or that has an empty short name, is
                        // removed from the graph; DepartmentID keeps its value.
                        anEmployeeProjectDataToCopy.Department = null;
                    }


                }

                // Final rewrite of the record itself. Key 0 makes the insert create a new row. The
                // target project is set by ID with the Project navigation cleared, and the audit
                // fields name the current user. Employee is cleared so the employee is referenced
                // only through EmployeeID and not added as a row.
                anEmployeeProjectDataToCopy.EmployeeProjectDataID = 0;
                anEmployeeProjectDataToCopy.ProjectID = aTargetProjectID;
                anEmployeeProjectDataToCopy.Project = null;
                anEmployeeProjectDataToCopy.CreatedBy = null;
                anEmployeeProjectDataToCopy.CreatedByID = aEnvironment.CurrentUserId;
                anEmployeeProjectDataToCopy.CreationDate = DateTime.Now;
                anEmployeeProjectDataToCopy.LastModifiedBy = null;
                anEmployeeProjectDataToCopy.LastModifiedByID = aEnvironment.CurrentUserId;
                anEmployeeProjectDataToCopy.Employee = null;

                // With automatic detection off, Add still marks the record and every untracked
                // object reachable from it as Added (phones, mails, values, image, functions,
                // department), but SaveChanges does not scan tracked entities for other edits. The
                // setting remains off on aNewContext after this call.
                aNewContext.Configuration.AutoDetectChangesEnabled = false;
                try
                {
                    // One SaveChanges inserts the whole graph. Any exception is logged and
                    // reported as false, with the rewritten entity left as it is.
                    aNewContext.EmployeeProjectData.Add(anEmployeeProjectDataToCopy);
                    aNewContext.SaveChanges();
                    return true;
                }
                catch (Exception e)
                {

                    aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateEmployeeProjectData: Error saving to database! ", e);
                    return false;
                }

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same copy as the overload above. The insert goes through a context opened from
        /// CurrentState.GetDefaultEntities, which is disposed when the copy returns.
        /// </summary>
        public static bool? DuplicateEmployeeProjectData(CurrentUserEnvironment aEnvironment, EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID,
            Entities aContext, Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList,
            Dictionary<int, int> aFunctionMappingList, bool includeAttributes = true, bool includeBinaryImages = true,
            bool includeFunctions = true, bool includeDepartments = true)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateEmployeeProjectData(aEnvironment, anEmployeeProjectDataToCopy, aTargetProjectID, aContext, lNewContext, anAttributeMappingList,
                    anAttributeOptionMappingList, aFunctionMappingList, includeAttributes, includeBinaryImages, includeFunctions, includeDepartments);
            }
        }

        /// <summary>
        /// Copies one company project record into the target project and returns the ID it should
        /// be referenced by there. That is the ID of an existing match, the new ID after insert, or
        /// -1 when the source row is missing, the lookup fails or saving fails. Like the employee
        /// copy, it rewrites the entity loaded from aContext in place. It is called for an
        /// employee's company, recursively for a mother company, and by DuplicateProject for
        /// partner companies. Its flag order puts departments before functions.
        /// </summary>
        public static int DuplicateCompanyProjectData(CurrentUserEnvironment aEnvironment, int aCompanyProjectDataID, int aTargetProjectID,
            Entities aContext, Entities aNewContext, Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList,
            Dictionary<int, int> aFunctionMappingList, bool includeAttributes = true, bool includeBinaryImages = true,
            bool includeDepartments = true, bool includeFunctions = true)
        {
            // Company is included because TargetProjectHasCompanyProjectData reads
            // Company.CompanyShort when the standard short name is used. MotherCompany is loaded
            // here and detached further down.
            CompanyProjectData lCompanyToDuplicate = aContext.CompanyProjectData.Include(cpd => cpd.Company).
                Include(cpd => cpd.MotherCompany).FirstOrDefault(cpd => cpd.CompanyProjectDataID == aCompanyProjectDataID);
            if (lCompanyToDuplicate != null)
            {
                int lExistingCompanyProjectDataId = 0;
                lExistingCompanyProjectDataId = TargetProjectHasCompanyProjectData(aEnvironment, lCompanyToDuplicate, aTargetProjectID, aContext);
                // 0 means no match in the target. A positive value is returned as it is, and -1
                // from a failed lookup falls through to the final -1.
                if (lExistingCompanyProjectDataId == 0)
                {
                    // Phones and mail addresses are copied only when the company has its own. The
                    // same load-then-rewrite pattern as for employees keeps them attached to this
                    // record for the insert.
                    if (!lCompanyToDuplicate.UseStandardCompanyTelephones)
                    {
                        if (!aContext.Entry(lCompanyToDuplicate).Collection(epd => epd.CompanyProjectDataTelephones).IsLoaded)
                        {
                            aContext.Entry(lCompanyToDuplicate).Collection(epd => epd.CompanyProjectDataTelephones).Load();
                        }
                        lCompanyToDuplicate.CompanyProjectDataTelephones = DuplicateCompanyProjectDataTelephones(aEnvironment,
                            lCompanyToDuplicate, aTargetProjectID, aContext).ToList();
                    }
                    if (!lCompanyToDuplicate.UseStandardCompanyMailAddresses)
                    {
                        if (!aContext.Entry(lCompanyToDuplicate).Collection(epd => epd.CompanyProjectDataMailAddresses).IsLoaded)
                        {
                            aContext.Entry(lCompanyToDuplicate).Collection(epd => epd.CompanyProjectDataMailAddresses).Load();
                        }
                        lCompanyToDuplicate.CompanyProjectDataMailAddresses = DuplicateCompanyProjectDataEmailAddresses(aEnvironment,
                            lCompanyToDuplicate, aTargetProjectID, aContext).ToList();
                    }
                    // DuplicateCompanyAttributeValues fills the shared mapping dictionaries and
                    // creates missing attributes in the target through aNewContext before the
                    // values are rewritten.
                    if (includeAttributes)
                    {
                        aContext.CompanyAttributeValues.Where(cav => cav.CompanyProjectDataID == lCompanyToDuplicate.CompanyProjectDataID).Load();
                        lCompanyToDuplicate.CompanyProjectDataAttributeValues = DuplicateCompanyAttributeValues(aEnvironment,
                            lCompanyToDuplicate, aTargetProjectID, aContext, aNewContext, anAttributeMappingList, anAttributeOptionMappingList).ToList();
                    }
                    // Same image handling as for employees: the BinaryImage gets key 0 and new
                    // audit data, so a separate copy is inserted with the company.
                    if (includeBinaryImages && !lCompanyToDuplicate.UseStandardCompanyImage)
                    {
                        if (lCompanyToDuplicate.BinaryImageID != null)
                        {
                            BinaryImage lBI = aContext.BinaryImages.FirstOrDefault(bi => bi.BinaryImageID == lCompanyToDuplicate.BinaryImageID);
                            if (lBI != null)
                            {
                                lBI.BinaryImageID = 0;
                                lBI.CreatedBy = null;
                                lBI.CreatedByID = aEnvironment.CurrentUserId;
                                lBI.CreationDate = DateTime.Now;
                                lBI.LastModifiedBy = null;
                                lBI.LastModifiedByID = aEnvironment.CurrentUserId;
                            }
                            lCompanyToDuplicate.BinaryImage = lBI;
                        }
                    }
                    // The company functions are read with the record's current ProjectID as the
                    // source project. It still holds the source project here because ProjectID is
                    // switched only afterwards.
                    if (includeFunctions && !lCompanyToDuplicate.UseStandardCompanyFunctions)
                    {
                        aContext.CompanyFunctions.Where(cf => cf.CompanyProjectDataID == lCompanyToDuplicate.CompanyProjectDataID).Load();
                        lCompanyToDuplicate.CompanyProjectDataFunctions = DuplicateCompanyFunction(aEnvironment,
                            lCompanyToDuplicate, aTargetProjectID, aContext, aNewContext, aFunctionMappingList).ToList();
                    }
                    if (includeDepartments && !lCompanyToDuplicate.UseStandardCompanyDepartments && lCompanyToDuplicate.Departments != null)
                    {
                        if (!aContext.Entry(lCompanyToDuplicate).Collection(cpd => cpd.Departments).IsLoaded)
                        {
                            aContext.Entry(lCompanyToDuplicate).Collection(cpd => cpd.Departments).Load();
                        }
                        // Each department with a short name gets key 0 and current-user audit
                        // data, and loses its links to other company records. It remains in this
                        // copy's Departments collection, so adding the copy reaches it.
                        foreach (var lDepartment in lCompanyToDuplicate.Departments)
                        {
                            if (lDepartment.DepartmentShort != "")
                            {
                                lDepartment.DepartmentID = 0;
                                lDepartment.CreatedBy = null;
                                lDepartment.CreatedByID = aEnvironment.CurrentUserId;
                                lDepartment.CreationDate = DateTime.Now;
                                lDepartment.LastModifiedBy = null;
                                lDepartment.LastModifiedByID = aEnvironment.CurrentUserId;
                                // Clearing both back-references keeps Add from pulling other
                                // source company records into the new context through the
                                // department.
                                lDepartment.CompanyProjectData = null;
                                lDepartment.Companies = null;
                            }
                        }
                    }

                    // Rewrite of the company row: key 0, target project by ID and the current user
                    // as creator.
                    lCompanyToDuplicate.CompanyProjectDataID = 0;
                    lCompanyToDuplicate.ProjectID = aTargetProjectID;
                    lCompanyToDuplicate.Project = null;
                    lCompanyToDuplicate.CreatedBy = null;
                    lCompanyToDuplicate.CreatedByID = aEnvironment.CurrentUserId;
                    lCompanyToDuplicate.CreationDate = DateTime.Now;
                    lCompanyToDuplicate.LastModifiedBy = null;
                    lCompanyToDuplicate.LastModifiedByID = aEnvironment.CurrentUserId;
                    // These navigations link the record to projects that use it as address, author
                    // or client; if left set, Add would reach those source projects.
                    lCompanyToDuplicate.IsProjectAddressOf = null;
                    lCompanyToDuplicate.IsProjectAuthorOf = null;
                    lCompanyToDuplicate.IsClientOf = null;

                    // Mother company, employee records and base company are referenced only by ID
                    // or not at all in the copy, so none of those rows are added with it.
                    lCompanyToDuplicate.MotherCompany = null;
                    lCompanyToDuplicate.EmployeeProjectData = null;
                    lCompanyToDuplicate.Company = null;
                    // The mother company is resolved first, through the overload that opens its
                    // own target context. The returned ID (existing match, new copy or -1)
                    // replaces MotherCompanyID before this company is inserted.
                    if (lCompanyToDuplicate.MotherCompanyID != null)
                    {
                        lCompanyToDuplicate.MotherCompanyID = DuplicateCompanyProjectData(aEnvironment,
                            (int)lCompanyToDuplicate.MotherCompanyID, aTargetProjectID, aContext, anAttributeMappingList, anAttributeOptionMappingList,
                            aFunctionMappingList, includeAttributes, includeBinaryImages, includeDepartments, includeFunctions);
                    }

                    // Insert, then return the generated key that SaveChanges wrote back into
                    // CompanyProjectDataID.
                    aNewContext.Configuration.AutoDetectChangesEnabled = false;
                    try
                    {
                        aNewContext.CompanyProjectData.Add(lCompanyToDuplicate);
                        aNewContext.SaveChanges();
                        return lCompanyToDuplicate.CompanyProjectDataID;
                    }
                    catch (Exception e)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateCompanyProjectData: Error saving to database! ", e);
                        return -1;
                    }
                }
                else if (lExistingCompanyProjectDataId > 0)
                {
                    return lExistingCompanyProjectDataId;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same copy, inserting through a context from CurrentState.GetDefaultEntities that is
        /// disposed on return.
        /// </summary>
        public static int DuplicateCompanyProjectData(CurrentUserEnvironment aEnvironment, int aCompanyProjectDataID, int aTargetProjectID,
            Entities aContext, Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList,
            Dictionary<int, int> aFunctionMappingList, bool includeAttributes = true, bool includeBinaryImages = true,
            bool includeDepartments = true, bool includeFunctions = true)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateCompanyProjectData(aEnvironment, aCompanyProjectDataID, aTargetProjectID, aContext, lNewContext, anAttributeMappingList,
                    anAttributeOptionMappingList, aFunctionMappingList, includeAttributes, includeBinaryImages, includeDepartments, includeFunctions);
            }
        }

        /// <summary>
        /// Loads the employee record's phone rows through aContext and rewrites them for insertion
        /// under the record being copied. Returns the same list, which is empty when the record has
        /// no phones.
        /// </summary>
        private static IEnumerable<EmployeeProjectDataTelephone> DuplicateEmployeeProjectDataTelephones(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext)
        {
            List<EmployeeProjectDataTelephone> lTempList = new List<EmployeeProjectDataTelephone>();
            lTempList = aContext.EmployeeProjectDataTelephones.Where(epdt => epdt.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).ToList();
            if (lTempList != null && lTempList.Any())
            {
                foreach (var lTel in lTempList)
                {
                    lTel.EmployeeProjectDataID = 0;
                    // With foreign key 0 and the navigation set to the parent, the phone follows
                    // the parent into the new context; on save EF fills in the parent's generated
                    // key.
                    lTel.EmployeeProjectData = anEmployeeProjectDataToCopy;
                    lTel.CreatedBy = null;
                    lTel.CreatedByID = aEnvironment.CurrentUserId;
                    lTel.CreationDate = DateTime.Now;
                    lTel.LastModifiedBy = null;
                    lTel.LastModifiedByID = aEnvironment.CurrentUserId;
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Same as the phone helper, for the employee record's mail address rows.
        /// </summary>
        private static IEnumerable<EmployeeProjectDataMailAddress> DuplicateEmployeeProjectDataEmailAddresses(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext)
        {
            List<EmployeeProjectDataMailAddress> lTempList = new List<EmployeeProjectDataMailAddress>();
            lTempList = aContext.EmployeeProjectDataMailAddresses.Where(epdm => epdm.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).ToList();
            if (lTempList != null && lTempList.Any())
            {
                foreach (var lTel in lTempList)
                {
                    lTel.EmployeeProjectDataID = 0;
                    lTel.EmployeeProjectData = anEmployeeProjectDataToCopy;
                    lTel.CreatedBy = null;
                    lTel.CreatedByID = aEnvironment.CurrentUserId;
                    lTel.CreationDate = DateTime.Now;
                    lTel.LastModifiedBy = null;
                    lTel.LastModifiedByID = aEnvironment.CurrentUserId;
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Loads the record's attribute values with their attributes and makes sure every attribute
        /// they use exists in the target project. It then rewrites each value for insertion under
        /// the record. Attributes already in anAttributeMappingList are skipped. The rest go to
        /// DuplicateAttributes, whose attribute and option results are merged into both
        /// dictionaries so later records reuse them.
        /// </summary>
        private static IEnumerable<EmployeeAttributeValue> DuplicateEmployeeAttributeValues(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext, Entities aNewContext,
            Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList)
        {
            List<EmployeeAttributeValue> lTempList = new List<EmployeeAttributeValue>();
            lTempList = aContext.EmployeeAttributeValues.Include(eav => eav.Attribute).
                Where(eav => eav.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).ToList();

            // Distinct source attribute IDs not mapped yet. Example: values on attributes 3, 3 and
            // 7 with 3 already mapped give [7].
            var lAttributesToAdd = lTempList.Select(eav => eav.AttributeID).Distinct().Where(eav => !anAttributeMappingList.ContainsKey(eav)).ToList();
            var lAttributesList = aContext.Attributes.Where(a => lAttributesToAdd.Contains(a.AttributeID)).ToList();

            // Returns two maps, attribute IDs and option IDs, each from source ID to target ID.
            var lResults = DuplicateAttributes(aEnvironment, lAttributesList, aContext, aNewContext, aTargetProjectID);

            foreach (var item in lResults.Item1)
            {
                // Existing entries win, so a mapping recorded for an earlier record is never
                // overwritten.
                if (!anAttributeMappingList.ContainsKey(item.Key)) anAttributeMappingList.Add(item.Key, item.Value);
            }

            foreach (var item in lResults.Item2)
            {
                if (!anAttributeOptionMappingList.ContainsKey(item.Key)) anAttributeOptionMappingList.Add(item.Key, item.Value);
            }

            if (lTempList != null && lTempList.Any())
            {
                foreach (var lAttrVal in lTempList)
                {
                    // Each value moves to the record being copied and gets current-user audit
                    // data.
                    lAttrVal.EmployeeProjectDataID = 0;
                    lAttrVal.EmployeeProjectData = anEmployeeProjectDataToCopy;
                    lAttrVal.CreatedBy = null;
                    lAttrVal.CreatedByID = aEnvironment.CurrentUserId;
                    lAttrVal.CreationDate = DateTime.Now;
                    lAttrVal.LastModifiedBy = null;
                    lAttrVal.LastModifiedByID = aEnvironment.CurrentUserId;
                    // A mapped ID replaces the source attribute ID; an ID without a mapping keeps
                    // its source value.
                    int lMappedAttributeId = 0;
                    if (anAttributeMappingList.TryGetValue(lAttrVal.AttributeID, out lMappedAttributeId))
                    {
                        lAttrVal.AttributeID = lMappedAttributeId;
                    }
                    // For these types Value stores an option ID as text, which must follow the
                    // option mapping. Example: Value '17' with option mapping 17→42 becomes '42'.
                    // Text that does not parse as an int, or an ID without a mapping, stays as it
                    // is. The type is read from the source attribute; a reused target attribute
                    // has the same type because DuplicateAttributes matches on it.
                    if (lAttrVal.Attribute.AttributeDataType == AttributeDataType.EditableList
                        || lAttrVal.Attribute.AttributeDataType == AttributeDataType.MultipleChoice_One
                        || lAttrVal.Attribute.AttributeDataType == AttributeDataType.Pair)
                    {
                        int lOldOptionId = 0;
                        int lNewOptionId = 0;
                        if (int.TryParse(lAttrVal.Value, out lOldOptionId))
                        {
                            if (anAttributeOptionMappingList.TryGetValue(lOldOptionId, out lNewOptionId))
                            {
                                lAttrVal.Value = lNewOptionId.ToString();
                            }
                        }
                    }
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Same as above, with attributes created through a context from
        /// CurrentState.GetDefaultEntities that is disposed on return.
        /// </summary>
        private static IEnumerable<EmployeeAttributeValue> DuplicateEmployeeAttributeValues(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext,
            Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateEmployeeAttributeValues(aEnvironment, anEmployeeProjectDataToCopy, aTargetProjectID, aContext, lNewContext,
                    anAttributeMappingList, anAttributeOptionMappingList);
            }
        }

        /// <summary>
        /// Loads the record's function links with their functions. DuplicateFunctions then makes
        /// sure each referenced function exists in the target, matched by short name or created.
        /// The new mappings are merged into aFunctionMappingList. Each link is then rewritten to
        /// point at the target function and at the record being copied.
        /// </summary>
        private static IEnumerable<EmployeeFunction> DuplicateEmployeeFunction(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext, Entities aNewContext,
            Dictionary<int, int> aFunctionMappingList)
        {
            List<EmployeeFunction> lTempList = new List<EmployeeFunction>();
            lTempList = aContext.EmployeeFunctions.Include(eav => eav.Function).
                Where(ef => ef.EmployeeProjectDataID == anEmployeeProjectDataToCopy.EmployeeProjectDataID).ToList();

            // Only functions without a mapping are passed on; an empty list still reaches
            // DuplicateFunctions, which then inserts nothing.
            var lFunctionsToAdd = lTempList.Select(eav => eav.FunctionID).Distinct().Where(eav => !aFunctionMappingList.ContainsKey(eav)).ToList();

            // The source project is the record's ProjectID, which the caller has not switched yet
            // at this point.
            var lResults = DuplicateFunctions(aEnvironment, lFunctionsToAdd,
                aContext, aNewContext, anEmployeeProjectDataToCopy.ProjectID, aTargetProjectID);
            foreach (var item in lResults)
            {
                // Entries already in the map are kept, matching the rule used for attributes.
                if (!aFunctionMappingList.ContainsKey(item.Key)) aFunctionMappingList.Add(item.Key, item.Value);
            }

            if (lTempList != null && lTempList.Any())
            {
                foreach (var lFunc in lTempList)
                {
                    lFunc.EmployeeProjectDataID = 0;
                    lFunc.EmployeeProjectData = anEmployeeProjectDataToCopy;
                    lFunc.CreatedBy = null;
                    lFunc.CreatedByID = aEnvironment.CurrentUserId;
                    lFunc.CreationDate = DateTime.Now;
                    lFunc.LastModifiedBy = null;
                    lFunc.LastModifiedByID = aEnvironment.CurrentUserId;
                    int lMappedFunctionId = 0;
                    if (aFunctionMappingList.TryGetValue(lFunc.FunctionID, out lMappedFunctionId))
                    {
                        lFunc.FunctionID = lMappedFunctionId;
                    }
                    // Clearing the navigation leaves FunctionID as the only reference, so the
                    // source Function object is not added along with the link.
                    if (lFunc.FunctionID >= 0)
                    {
                        lFunc.Function = null;
                    }
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Same as above, creating functions through a context from CurrentState.GetDefaultEntities
        /// that is disposed on return.
        /// </summary>
        private static IEnumerable<EmployeeFunction> DuplicateEmployeeFunction(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectDataToCopy, int aTargetProjectID, Entities aContext,
            Dictionary<int, int> aFunctionMappingList)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateEmployeeFunction(aEnvironment, anEmployeeProjectDataToCopy, aTargetProjectID, aContext, lNewContext,
                    aFunctionMappingList);
            }
        }

        /// <summary>
        /// Company counterpart of the employee phone helper: rows are re-parented to the company
        /// record being copied, with foreign key 0.
        /// </summary>
        private static IEnumerable<CompanyProjectDataTelephone> DuplicateCompanyProjectDataTelephones(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext)
        {
            List<CompanyProjectDataTelephone> lTempList = new List<CompanyProjectDataTelephone>();
            lTempList = aContext.CompanyProjectDataTelephones.Where(cpdt => cpdt.CompanyProjectDataID == aCompanyProjectDataToCopy.CompanyProjectDataID).ToList();
            if (lTempList != null && lTempList.Any())
            {
                foreach (var lTel in lTempList)
                {
                    lTel.CompanyProjectDataID = 0;
                    lTel.CompanyProjectData = aCompanyProjectDataToCopy;
                    lTel.CreatedBy = null;
                    lTel.CreatedByID = aEnvironment.CurrentUserId;
                    lTel.CreationDate = DateTime.Now;
                    lTel.LastModifiedBy = null;
                    lTel.LastModifiedByID = aEnvironment.CurrentUserId;
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Company counterpart of the employee mail helper, with the same re-parenting.
        /// </summary>
        private static IEnumerable<CompanyProjectDataMailAddress> DuplicateCompanyProjectDataEmailAddresses(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext)
        {
            List<CompanyProjectDataMailAddress> lTempList = new List<CompanyProjectDataMailAddress>();
            lTempList = aContext.CompanyProjectDataMailAddresses.Where(cpdm => cpdm.CompanyProjectDataID == aCompanyProjectDataToCopy.CompanyProjectDataID).ToList();
            if (lTempList != null && lTempList.Any())
            {
                foreach (var lTel in lTempList)
                {
                    lTel.CompanyProjectDataID = 0;
                    lTel.CompanyProjectData = aCompanyProjectDataToCopy;
                    lTel.CreatedBy = null;
                    lTel.CreatedByID = aEnvironment.CurrentUserId;
                    lTel.CreationDate = DateTime.Now;
                    lTel.LastModifiedBy = null;
                    lTel.LastModifiedByID = aEnvironment.CurrentUserId;
                }
            }
            return lTempList;
        }

        /// <summary>
        /// Company counterpart of DuplicateEmployeeAttributeValues, with the same mapping merge,
        /// attribute ID rewrite and option value translation.
        /// </summary>
        private static IEnumerable<CompanyAttributeValue> DuplicateCompanyAttributeValues(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext, Entities aNewContext,
            Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList)
        {
            List<CompanyAttributeValue> lTempList = new List<CompanyAttributeValue>();
            lTempList = aContext.CompanyAttributeValues.Include(eav => eav.Attribute).
                Where(cav => cav.CompanyProjectDataID == aCompanyProjectDataToCopy.CompanyProjectDataID).ToList();

            var lAttributesToAdd = lTempList.Select(cav => cav.AttributeID).Distinct().Where(eav => !anAttributeMappingList.ContainsKey(eav)).ToList();
            var lAttributesList = aContext.Attributes.Where(a => lAttributesToAdd.Contains(a.AttributeID)).ToList();

            var lResults = DuplicateAttributes(aEnvironment, lAttributesList, aContext, aNewContext, aTargetProjectID);

            foreach (var item in lResults.Item1)
            {
                if (!anAttributeMappingList.ContainsKey(item.Key)) anAttributeMappingList.Add(item.Key, item.Value);
            }

            foreach (var item in lResults.Item2)
            {
                if (!anAttributeOptionMappingList.ContainsKey(item.Key)) anAttributeOptionMappingList.Add(item.Key, item.Value);
            }

            if (lTempList != null && lTempList.Any())
            {
                foreach (var lAttrVal in lTempList)
                {
                    lAttrVal.CompanyProjectDataID = 0;
                    lAttrVal.CompanyProjectData = aCompanyProjectDataToCopy;
                    lAttrVal.CreatedBy = null;
                    lAttrVal.CreatedByID = aEnvironment.CurrentUserId;
                    lAttrVal.CreationDate = DateTime.Now;
                    lAttrVal.LastModifiedBy = null;
                    lAttrVal.LastModifiedByID = aEnvironment.CurrentUserId;
                    int lMappedAttributeId = 0;
                    if (anAttributeMappingList.TryGetValue(lAttrVal.AttributeID, out lMappedAttributeId))
                    {
                        lAttrVal.AttributeID = lMappedAttributeId;
                    }

                    // Same option translation as for employee values: a numeric Value naming a
                    // source option is replaced by the mapped target option ID.
                    if (lAttrVal.Attribute.AttributeDataType == AttributeDataType.EditableList
                        || lAttrVal.Attribute.AttributeDataType == AttributeDataType.MultipleChoice_One
                        || lAttrVal.Attribute.AttributeDataType == AttributeDataType.Pair)
                    {
                        int lOldOptionId = 0;
                        int lNewOptionId = 0;
                        if (int.TryParse(lAttrVal.Value, out lOldOptionId))
                        {
                            if (anAttributeOptionMappingList.TryGetValue(lOldOptionId, out lNewOptionId))
                            {
                                lAttrVal.Value = lNewOptionId.ToString();
                            }
                        }
                    }
                }
            }
            return lTempList;
        }

        private static IEnumerable<CompanyAttributeValue> DuplicateCompanyAttributeValues(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext,
            Dictionary<int, int> anAttributeMappingList, Dictionary<int, int> anAttributeOptionMappingList)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateCompanyAttributeValues(aEnvironment, aCompanyProjectDataToCopy, aTargetProjectID, aContext, lNewContext,
                    anAttributeMappingList, anAttributeOptionMappingList);
            }
        }

        /// <summary>
        /// Company counterpart of DuplicateEmployeeFunction: functions are mapped or created in the
        /// target, then each link is re-pointed at the target function and the company copy.
        /// </summary>
        private static IEnumerable<CompanyFunction> DuplicateCompanyFunction(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext, Entities aNewContext,
            Dictionary<int, int> aFunctionMappingList)
        {
            List<CompanyFunction> lTempList = new List<CompanyFunction>();
            lTempList = aContext.CompanyFunctions.Include(cf => cf.Function).
                Where(cf => cf.CompanyProjectDataID == aCompanyProjectDataToCopy.CompanyProjectDataID).ToList();

            var lFunctionsToAdd = lTempList.Select(cav => cav.FunctionID).Distinct().Where(cav => !aFunctionMappingList.ContainsKey(cav)).ToList();

            var lResults = DuplicateFunctions(aEnvironment, lFunctionsToAdd,
                aContext, aNewContext, aCompanyProjectDataToCopy.ProjectID, aTargetProjectID);
            foreach (var item in lResults)
            {
                if (!aFunctionMappingList.ContainsKey(item.Key)) aFunctionMappingList.Add(item.Key, item.Value);
            }

            if (lTempList != null && lTempList.Any())
            {
                foreach (var lFunc in lTempList)
                {
                    lFunc.CompanyProjectDataID = 0;
                    lFunc.CompanyProjectData = aCompanyProjectDataToCopy;
                    lFunc.CreatedBy = null;
                    lFunc.CreatedByID = aEnvironment.CurrentUserId;
                    lFunc.CreationDate = DateTime.Now;
                    lFunc.LastModifiedBy = null;
                    lFunc.LastModifiedByID = aEnvironment.CurrentUserId;
                    int lMappedFunctionId = 0;
                    if (aFunctionMappingList.TryGetValue(lFunc.FunctionID, out lMappedFunctionId))
                    {
                        lFunc.FunctionID = lMappedFunctionId;
                    }
                    if (lFunc.FunctionID >= 0)
                    {
                        lFunc.Function = null;
                    }
                }
            }
            return lTempList;
        }

        private static IEnumerable<CompanyFunction> DuplicateCompanyFunction(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectDataToCopy, int aTargetProjectID, Entities aContext,
            Dictionary<int, int> aFunctionMappingList)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateCompanyFunction(aEnvironment, aCompanyProjectDataToCopy, aTargetProjectID, aContext, lNewContext,
                    aFunctionMappingList);
            }
        }

        /// <summary>
        /// Looks for an employee record in the target project that corresponds to the given one. A
        /// record with an EmployeeID is matched first by that ID. Otherwise, or when that finds
        /// nothing, the short name is compared: taken from the employee when
        /// UseStandardEmployeeShort is set, from the record otherwise. Returns 0 when nothing
        /// matches, a nonzero ID when something does, and -1 after logging a failed query.
        /// </summary>
        private static int TargetProjectHasEmployeeProjectData(CurrentUserEnvironment aEnvironment,
            EmployeeProjectData anEmployeeProjectData, int aTargetProjectID, Entities aContext)
        {
            try
            {
                EmployeeProjectData lTempEPD = null;
                if (anEmployeeProjectData.EmployeeID != null)
                {
                    lTempEPD = aContext.EmployeeProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.EmployeeID == anEmployeeProjectData.EmployeeID);
                    if (lTempEPD != null)
                    {
                        return lTempEPD.EmployeeProjectDataID;
                    }
                }

                // Employee must be loaded for this branch; DuplicateEmployeeProjectData loads it
                // before calling.
                if (anEmployeeProjectData.UseStandardEmployeeShort)
                {
                    lTempEPD = aContext.EmployeeProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.EmployeeShort == anEmployeeProjectData.Employee.EmployeeShort);
                }
                else
                {
                    lTempEPD = aContext.EmployeeProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.EmployeeShort == anEmployeeProjectData.EmployeeShort);
                }
                if (lTempEPD != null)
                {
                    return lTempEPD.CompanyProjectDataID;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {

                aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.TargetProjectHasEmployeeProjectData()", " - Error reading from database", null);
                return -1;
            }
        }

        /// <summary>
        /// Company counterpart: match by CompanyID first, then by the standard or the record's own
        /// short name. Returns the matching target ID, 0 for none, or -1 after logging a failed
        /// query. The standard branch reads Company, which DuplicateCompanyProjectData includes
        /// when loading.
        /// </summary>
        private static int TargetProjectHasCompanyProjectData(CurrentUserEnvironment aEnvironment,
            CompanyProjectData aCompanyProjectData, int aTargetProjectID, Entities aContext)
        {
            try
            {
                CompanyProjectData lTempCPD = null;
                if (aCompanyProjectData.CompanyID != null)
                {
                    lTempCPD = aContext.CompanyProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.CompanyID == aCompanyProjectData.CompanyID);
                    if (lTempCPD != null)
                    {
                        return lTempCPD.CompanyProjectDataID;
                    }
                }
                if (aCompanyProjectData.UseStandardCompanyShort)
                {
                    lTempCPD = aContext.CompanyProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.CompanyShort == aCompanyProjectData.Company.CompanyShort);
                }
                else
                {
                    lTempCPD = aContext.CompanyProjectData.FirstOrDefault(epd => epd.ProjectID == aTargetProjectID
                    && epd.CompanyShort == aCompanyProjectData.CompanyShort);
                }
                if (lTempCPD != null)
                {
                    return lTempCPD.CompanyProjectDataID;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {

                aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.TargetProjectHasCompanyProjectData()", " - Error reading from database", null);
                return -1;
            }
        }

        private static List<int> FindAllMotherCompanyProjectDatas(int companyProjectDataID, Entities aContext)
        {
            CompanyProjectData tempCPD = aContext.CompanyProjectData.FirstOrDefault(cpd => cpd.CompanyProjectDataID == companyProjectDataID);
            if (tempCPD != null)
            {
                if (tempCPD.MotherCompanyID != null)
                {
                    List<int> tempList = new List<int>() { (int)tempCPD.MotherCompanyID };
                    List<int> recursion = FindAllMotherCompanyProjectDatas(aContext.CompanyProjectData.
                        FirstOrDefault(cpd => cpd.CompanyProjectDataID == (int)tempCPD.MotherCompanyID).MotherCompanyID.Value, aContext);
                    if (recursion != null)
                    {
                        tempList.AddRange(recursion);
                        return tempList;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Makes each given source attribute available in the target project and returns the
        /// attribute ID map and the option ID map. A target attribute matches when it has the same
        /// short name, data type and usage flags; only its missing options are then added.
        /// Otherwise the source attribute, with all options when BindingCopyAttributeOptions is
        /// set, is rewritten and inserted, renamed on a name clash. Each attribute is saved
        /// separately. A failure is logged and returns null, while attributes saved before it
        /// remain.
        /// </summary>
        public static Tuple<Dictionary<int, int>, Dictionary<int, int>> DuplicateAttributes(CurrentUserEnvironment aEnvironment,
            ICollection<Attribute> anAttributesList, Entities aContext, Entities aNewContext, int aTargetProjectId)
        {
            Dictionary<int, int> lIdsList = new Dictionary<int, int>();
            Dictionary<int, int> lOptionIdsList = new Dictionary<int, int>();
            AttributeOption lAttrOption;
            if (anAttributesList != null && anAttributesList.Any())
            {
                // Holds the options of the current attribute that will be inserted, keyed by
                // source option ID. After the save their generated IDs replace the 0 placeholders
                // in lOptionIdsList. It is cleared at the start of each attribute.
                Dictionary<int, AttributeOption> optionsWithAttrIds = new Dictionary<int, AttributeOption>();
                foreach (Attribute attrib in anAttributesList)
                {
                    optionsWithAttrIds.Clear();
                    // The source ID is saved because attrib.AttributeID is set to 0 before the
                    // insert and is needed afterwards as the map key.
                    int lSourceAttributeId = attrib.AttributeID;
                    // Exact match on short name, data type and every flag. A target attribute that
                    // differs in any of them is not reused and leads to a renamed copy below.
                    Attribute lResultAttr = aContext.Attributes.FirstOrDefault(a =>
                            a.ProjectID == aTargetProjectId &&
                            a.AttributeShort == attrib.AttributeShort &&
                            a.AttributeDataType == attrib.AttributeDataType &&
                            a.IsCompany == attrib.IsCompany &&
                            a.IsEmployee == attrib.IsEmployee &&
                            a.IsFolder == attrib.IsFolder &&
                            a.IsImage == attrib.IsImage &&
                            a.IsImageCollection == attrib.IsImageCollection &&
                            a.IsPlan == attrib.IsPlan &&
                            a.IsPlanCollection == attrib.IsPlanCollection &&
                            a.IsProject == attrib.IsProject &&
                            a.IsQRCode == attrib.IsQRCode &&
                            a.IsReport == attrib.IsReport &&
                            a.IsReportCollection == attrib.IsReportCollection &&
                            a.IsReportItem == attrib.IsReportItem
                            );
                    if (lResultAttr != null)
                    {
                        lResultAttr.LastModifiedDate = DateTime.Now;
                        lResultAttr.LastModifiedByID = aEnvironment.CurrentUserId;
                        //only here we add. rest we need to save before
                        lIdsList.Add(attrib.AttributeID, lResultAttr.AttributeID);
                        if (attrib.BindingCopyAttributeOptions)
                        {
                            // Source and target options are loaded from aContext; options are
                            // compared by short name only.
                            attrib.AttributeOptions = aContext.AttributeOptions.Where(ao => ao.AttributeID == attrib.AttributeID).ToList();
                            var lTargetAttribAttributeOptions = aContext.AttributeOptions.Where(ao => ao.AttributeID == lResultAttr.AttributeID).ToList();
                            // Reverse() enumerates a buffered copy, so matched options can be
                            // removed from attrib.AttributeOptions inside the loop without
                            // breaking the enumeration. What remains in the collection is the set
                            // to insert under the existing target attribute.
                            foreach (AttributeOption option in attrib.AttributeOptions.Reverse())
                            {
                                lAttrOption = lTargetAttribAttributeOptions.FirstOrDefault(ao => ao.AttributeOptionShort == option.AttributeOptionShort);
                                if (lAttrOption == null)
                                {
                                    // Placeholder 0 until the save assigns the new option ID.
                                    lOptionIdsList.Add(option.AttributeOptionID, 0);
                                    optionsWithAttrIds.Add(option.AttributeOptionID, option);
                                    option.CreationDate = DateTime.Now;
                                    option.CreatedBy = null;
                                    option.CreatedByID = aEnvironment.CurrentUserId;
                                    option.LastModifiedBy = null;
                                    option.LastModifiedByID = aEnvironment.CurrentUserId;
                                    option.AttributeID = 0;
                                    option.Attribute = attrib;
                                    option.AttributeOptionID = 0;
                                }
                                else
                                {
                                    // The matching target option is reused, and the source option
                                    // leaves the insert set.
                                    lOptionIdsList.Add(option.AttributeOptionID, lAttrOption.AttributeOptionID);
                                    attrib.AttributeOptions.Remove(option);
                                }
                            }
                        }
                    }
                    else
                    {
                        // New attribute: every option gets key 0 and stays attached through its
                        // Attribute navigation, so adding the attribute inserts its options in the
                        // same save.
                        if (attrib.BindingCopyAttributeOptions)
                        {
                            attrib.AttributeOptions = aContext.AttributeOptions.Where(ao => ao.AttributeID == attrib.AttributeID).ToList();
                            foreach (AttributeOption option in attrib.AttributeOptions)
                            {
                                option.CreationDate = DateTime.Now;
                                option.CreatedBy = null;
                                option.CreatedByID = aEnvironment.CurrentUserId;
                                option.LastModifiedBy = null;
                                option.LastModifiedByID = aEnvironment.CurrentUserId;
                                option.AttributeID = 0;
                                option.Attribute = attrib;
                                lOptionIdsList.Add(option.AttributeOptionID, 0);
                                optionsWithAttrIds.Add(option.AttributeOptionID, option);
                                option.AttributeOptionID = 0;
                            }
                        }
                        // Placeholder 0, replaced with the generated ID after the save.
                        lIdsList.Add(attrib.AttributeID, 0);
                        attrib.CreationDate = DateTime.Now;
                        attrib.CreatedBy = null;
                        attrib.CreatedByID = aEnvironment.CurrentUserId;
                        attrib.LastModifiedBy = null;
                        attrib.LastModifiedByID = aEnvironment.CurrentUserId;
                        attrib.AttributeID = 0;
                        attrib.ProjectID = aTargetProjectId;
                        attrib.Project = null;
                        // Renames when the short name is already taken in the target by an
                        // attribute that did not match exactly. Example: short 'Color' with
                        // localized text T becomes 'Color - T'. If that is taken too, the loop
                        // tries 'Color - T (2)', 'Color - T (3)' and so on until one is free. The
                        // first step adds the suffix only when the name does not already contain
                        // it.
                        if (aContext.Attributes.Any(a => a.ProjectID == aTargetProjectId && a.AttributeShort == attrib.AttributeShort))
                        {
                            string lName = attrib.AttributeShort;
                            string lSpecial = " - " + ProLocalization.resMan.GetString("ACopy");
                            if (!attrib.AttributeShort.Contains(lSpecial))
                            {
                                attrib.AttributeShort = attrib.AttributeShort + lSpecial;
                            }
                            if (aContext.Attributes.Any(a => a.ProjectID == aTargetProjectId && a.AttributeShort == attrib.AttributeShort))
                            {
                                lSpecial = lName + " - " + ProLocalization.resMan.GetString("ACopy") + " (";
                                int i = 2;
                                while (true)
                                {
                                    attrib.AttributeShort = lSpecial + i.ToString() + ")";
                                    if (!aContext.Attributes.Any(a => a.ProjectID == aTargetProjectId && a.AttributeShort == attrib.AttributeShort))
                                    {
                                        break;
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                    // A new attribute is added with its option graph and saved; its generated ID
                    // replaces the placeholder in lIdsList.
                    aNewContext.Configuration.AutoDetectChangesEnabled = false;
                    try
                    {
                        if (lResultAttr == null)
                        {
                            aNewContext.Attributes.Add(attrib);
                            aNewContext.SaveChanges();
                            lIdsList[lSourceAttributeId] = attrib.AttributeID;
                        }
                        else
                        {
                            // For a matched attribute, only the remaining new options are
                            // inserted. Their Attribute navigation is cleared and their foreign
                            // key set to the existing target attribute, so the source attribute is
                            // not added with them.
                            if (attrib.AttributeOptions.Any())
                            {
                                var optionsToAdd = attrib.AttributeOptions;
                                foreach (AttributeOption opt in optionsToAdd)
                                {
                                    opt.Attribute = null;
                                    opt.AttributeID = lResultAttr.AttributeID;
                                }
                                aNewContext.AttributeOptions.AddRange(optionsToAdd);
                                aNewContext.SaveChanges();
                            }
                        }
                        // After the save the options carry their generated IDs, which replace the
                        // 0 placeholders in the option map.
                        foreach (var optCopy in optionsWithAttrIds)
                        {
                            lOptionIdsList[optCopy.Key] = optCopy.Value.AttributeOptionID;
                        }
                    }
                    catch (Exception e)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateAttributes()", "Could not save to database", e);
                        return null;
                    }
                }
            }
            return new Tuple<Dictionary<int, int>, Dictionary<int, int>>(lIdsList, lOptionIdsList);
        }

        public static Tuple<Dictionary<int, int>, Dictionary<int, int>> DuplicateAttributes(CurrentUserEnvironment aEnvironment,
            ICollection<Attribute> anAttributesList, Entities aContext, int aTargetProjectId)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateAttributes(aEnvironment, anAttributesList, aContext, lNewContext, aTargetProjectId);
            }
        }

        /// <summary>
        /// Maps function IDs of the source project to the target project by FunctionShort, creating
        /// the functions that have no match. IDs that are not functions of aSourceProjectId are
        /// ignored and do not appear in the result. New functions are inserted in one SaveChanges.
        /// On failure the error is logged and null returned; otherwise the method returns the
        /// source-to-target map.
        /// </summary>
        public static Dictionary<int, int> DuplicateFunctions(CurrentUserEnvironment aEnvironment,
            ICollection<int> aFunctionsIdList, Entities aContext, Entities aNewContext, int aSourceProjectId, int aTargetProjectId)
        {
            Dictionary<int, int> lIdsList = new Dictionary<int, int>();

            var sourceFunctions = aContext.Functions.Where(f => f.ProjectID == aSourceProjectId && aFunctionsIdList.Contains(f.FunctionID)).ToList();
            // Target functions are loaded once and matched in memory. Example: source 'Lead' (12)
            // and 'QA' (13) with a target 'Lead' (40) map 12→40, and 'QA' is inserted and 13
            // mapped to its new ID.
            var targetFunctions = aContext.Functions.Where(f => f.ProjectID == aTargetProjectId).ToList();
            Function lResFunc;
            var functionsToAdd = new Dictionary<int, Function>();
            foreach (Function sourceFunc in sourceFunctions)
            {
                lResFunc = targetFunctions.FirstOrDefault(f => f.FunctionShort == sourceFunc.FunctionShort);
                if (lResFunc != null)
                {
                    lIdsList.Add(sourceFunc.FunctionID, lResFunc.FunctionID);
                }
                else
                {
                    // Kept under the source ID because FunctionID is zeroed below, and only the
                    // saved object will carry the new ID.
                    functionsToAdd.Add(sourceFunc.FunctionID, sourceFunc);
                    sourceFunc.CreationDate = DateTime.Now;
                    sourceFunc.CreatedBy = null;
                    sourceFunc.CreatedByID = aEnvironment.CurrentUserId;
                    sourceFunc.LastModifiedBy = null;
                    sourceFunc.LastModifiedByID = aEnvironment.CurrentUserId;
                    sourceFunc.FunctionID = 0;
                    sourceFunc.ProjectID = aTargetProjectId;
                    sourceFunc.Project = null;
                    // Fresh empty collections stop the source's company and employee links from
                    // being added along with the function.
                    sourceFunc.CompanyFunctions = new List<CompanyFunction>();
                    sourceFunc.EmployeeFunctions = new List<EmployeeFunction>();
                }
            }

            aNewContext.Configuration.AutoDetectChangesEnabled = false;
            try
            {
                // All new functions are inserted together; their generated IDs complete the map
                // afterwards.
                aNewContext.Functions.AddRange(functionsToAdd.Select(fm => fm.Value).ToList());
                aNewContext.SaveChanges();
                foreach (var item in functionsToAdd)
                {
                    lIdsList.Add(item.Key, item.Value.FunctionID);
                }
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateFunctions()", "Could not save to database", e);
                return null;
            }
            return lIdsList;
        }

        public static Dictionary<int, int> DuplicateFunctions(CurrentUserEnvironment aEnvironment,
            ICollection<int> aFunctionsIdList, Entities aContext, int aSourceProjectId, int aTargetProjectId)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateFunctions(aEnvironment, aFunctionsIdList, aContext, lNewContext, aSourceProjectId, aTargetProjectId);
            }
        }

        /// <summary>
        /// Same scheme as DuplicateFunctions for text block templates, matched by
        /// TextBlockTemplateName. Both queries use AsNoTracking, so the returned objects are not
        /// tracked by aContext. They can be rewritten and inserted through aNewContext without
        /// changing what the source context tracks.
        /// </summary>
        public static Dictionary<int, int> DuplicateTextBlockTemplates(CurrentUserEnvironment aEnvironment,
            ICollection<int> aTextBlockTemplateIdsList, Entities aContext, Entities aNewContext,
            int aSourceProjectId, int aTargetProjectId)
        {
            Dictionary<int, int> lIdsList = new Dictionary<int, int>();

            var sourceTextBlocks = aContext.TextBlockTemplates.AsNoTracking().Where(f => f.ProjectID == aSourceProjectId
            && aTextBlockTemplateIdsList.Contains(f.TextBlockTemplateID)).ToList();

            var targetTextBlocks = aContext.TextBlockTemplates.AsNoTracking().Where(f => f.ProjectID == aTargetProjectId).ToList();
            TextBlockTemplate lResTextBlock;
            var textBlocksToAdd = new Dictionary<int, TextBlockTemplate>();
            foreach (TextBlockTemplate sourceTextBlock in sourceTextBlocks)
            {
                // A template whose name already exists in the target is reused instead of being
                // copied.
                lResTextBlock = targetTextBlocks.FirstOrDefault(f => f.TextBlockTemplateName == sourceTextBlock.TextBlockTemplateName);
                if (lResTextBlock != null)
                {
                    lIdsList.Add(sourceTextBlock.TextBlockTemplateID, lResTextBlock.TextBlockTemplateID);
                }
                else
                {
                    // Kept under the source ID for the map, since TextBlockTemplateID is zeroed
                    // below.
                    textBlocksToAdd.Add(sourceTextBlock.TextBlockTemplateID, sourceTextBlock);
                    sourceTextBlock.CreationDate = DateTime.Now;
                    sourceTextBlock.CreatedBy = null;
                    sourceTextBlock.CreatedByID = aEnvironment.CurrentUserId;
                    sourceTextBlock.LastModifiedBy = null;
                    sourceTextBlock.LastModifiedByID = aEnvironment.CurrentUserId;
                    sourceTextBlock.TextBlockTemplateID = 0;
                    sourceTextBlock.ProjectID = aTargetProjectId;
                    sourceTextBlock.Project = null;
                }
            }

            aNewContext.Configuration.AutoDetectChangesEnabled = false;
            try
            {
                // One SaveChanges inserts all missing templates; a failure is logged and returns
                // null instead of a map.
                aNewContext.TextBlockTemplates.AddRange(textBlocksToAdd.Select(fm => fm.Value).ToList());
                aNewContext.SaveChanges();
                foreach (var item in textBlocksToAdd)
                {
                    lIdsList.Add(item.Key, item.Value.TextBlockTemplateID);
                }
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateTextBlockTemplates()", "Could not save to database", e);
                return null;
            }
            return lIdsList;
        }

        public static Dictionary<int, int> DuplicateTextBlockTemplates(CurrentUserEnvironment aEnvironment,
            ICollection<int> aTextBlockTemplateIdsList, Entities aContext,
            int aSourceProjectId, int aTargetProjectId)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateTextBlockTemplates(aEnvironment, aTextBlockTemplateIdsList, aContext, lNewContext, aSourceProjectId, aTargetProjectId);
            }
        }

        /// <summary>
        /// Copies the given report collections into the target project. The collections must be
        /// tracked by aContext, because chapters, header/footer images and document tags are loaded
        /// through its entries. For each collection the method resolves a target folder, renames on
        /// a name clash, maps every referenced text block template and rewrites dependent rows. All
        /// collections are then inserted in one SaveChanges. Returns true on success or for an
        /// empty list; any step that throws is logged and returns false.
        /// </summary>
        public static bool DuplicateReportCollectionBase(CurrentUserEnvironment aEnvironment, List<ReportCollection> aReportCollectionList,
            Entities aContext, Entities aNewContext, int aSourceProjectId, int aTargetProjectId, out List<int> aNewlyCreatedCollectionIds,
            Dictionary<int, int> aMappedTextBlockIDsList = null, int? aOptionalTargetFolderId = null, bool aDuplicateChapters = true,
            bool aCopyLockedByExport = false)
        {
            // Assigned first so the out value is an empty list on every early return.
            aNewlyCreatedCollectionIds = new List<int>();
            if (aReportCollectionList.Any())
            {
                // Both projects are read without tracking from aNewContext; only their short and
                // long names are used here, to name the default folder.
                Project lTargetProject = aNewContext.Projects.AsNoTracking().Include(s => s.UserRightsProject).
                    FirstOrDefault(x => x.ProjectID == aTargetProjectId);
                Project lSourceProject = aNewContext.Projects.AsNoTracking().Include(s => s.UserRightsProject).
                    FirstOrDefault(x => x.ProjectID == aSourceProjectId);
                List<Folder> lTargetFolders = aContext.Folders.AsNoTracking().Where(x => x.ProjectID == aTargetProjectId).ToList();
                Folder lTargetFolder = null;
                // Without an explicit folder, the target gets in-memory folders for the source
                // folders whose short names it lacks. The source folder named after the source
                // project maps to a folder named after the target project. Example: source 'P1'
                // with folders 'P1' and 'Plans', target 'P2' with 'Docs': new folders 'P2' and
                // 'Plans' are prepared and 'P1' is skipped. New folders have FolderID 0 and are
                // added only if a collection references them.
                if (aOptionalTargetFolderId == null)
                {
                    var lSourceFolders = aContext.Folders.AsNoTracking().Where(x => x.ProjectID == aSourceProjectId).ToList();
                    try
                    {
                        if (!lTargetFolders.Any(s => s.FolderShort == lTargetProject.ProjectShort) &&
                            lSourceFolders.Any(s => s.FolderShort == lSourceProject.ProjectShort))
                        {
                            Folder lFolderToAdd = new Folder()
                            {
                                CreationDate = DateTime.Now,
                                CreatedBy = null,
                                CreatedByID = aEnvironment.CurrentUserId,
                                LastModifiedBy = null,
                                LastModifiedByID = aEnvironment.CurrentUserId,
                                ProjectID = aTargetProjectId,
                                FolderShort = lTargetProject.ProjectShort,
                                FolderLong = lTargetProject.ProjectLong
                            };
                            lTargetFolders.Add(lFolderToAdd);
                        }
                        // Removes source folders whose short name the target already has, and the
                        // source project's own folder, which is replaced by the target project
                        // folder above.
                        lSourceFolders = lSourceFolders.Where(s => !lTargetFolders.Any(x => x.FolderShort == s.FolderShort)
                        && s.FolderShort != lSourceProject.ProjectShort).ToList();

                        foreach (Folder sFolder in lSourceFolders)
                        {
                            Folder lFolderToAdd = new Folder()
                            {
                                CreationDate = DateTime.Now,
                                CreatedBy = null,
                                CreatedByID = aEnvironment.CurrentUserId,
                                LastModifiedBy = null,
                                LastModifiedByID = aEnvironment.CurrentUserId,
                                ProjectID = aTargetProjectId,
                                FolderShort = sFolder.FolderShort,
                                FolderLong = sFolder.FolderLong
                            };
                            lTargetFolders.Add(lFolderToAdd);
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - Folder: Error duplicating Folder! ", er);
                        return false;
                    }
                }
                else
                {
                    // With an explicit ID every collection goes to that folder. Only target
                    // folders are searched, so an ID outside the target leaves lTargetFolder null
                    // and the per-collection matching applies.
                    lTargetFolder = lTargetFolders.FirstOrDefault(s => s.FolderID == (int)aOptionalTargetFolderId);
                }
                // Localized suffix appended on a name clash, the same scheme as for attributes.
                string lSpecialText = " - " + ProLocalization.resMan.GetString("ACopy");
                for (int i = 0; i < aReportCollectionList.Count; i++)
                {
                    ReportCollection lReportCollection = aReportCollectionList[i];
                    // The setting is found by the collection's own ID, so setting and collection
                    // share a key value. Like the rows below, it is read without tracking.
                    lReportCollection.ReportCollectionSetting = aContext.ReportCollectionSettings.AsNoTracking().FirstOrDefault(s =>
                    s.ReportCollectionSettingID == lReportCollection.ReportCollectionID);
                    // Dependent rows are read without tracking, so they are separate objects that
                    // can be rewritten freely. Adding the collection to aNewContext reaches them
                    // through these navigations.
                    lReportCollection.ItemStatus = aContext.ReportItemStatus.AsNoTracking().Where(s =>
                    s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();
                    lReportCollection.ReportStatus = aContext.ReportStatus.AsNoTracking().Where(s =>
                    s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();
                    lReportCollection.DefaultReportCollectionTextBlocks = aContext.ReportCollectionDefaultTextblocks.AsNoTracking().Where(s =>
                    s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();
                    lReportCollection.DefaultAgendaTextblocks = aContext.ReportCollectionDefaultAgendaTextblocks.AsNoTracking().Where(s =>
                    s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();
                    lReportCollection.DefaultReportCollectionMailTextBlocks = aContext.ReportCollectionDefaultMailTextblocks.AsNoTracking().Where(s =>
                    s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();
                    lReportCollection.Folder = aContext.Folders.AsNoTracking().FirstOrDefault(s => s.FolderID == lReportCollection.FolderID);
                    // Folder choice: the explicit folder, else the target folder with the source
                    // folder's short name, else the folder named after the target project.
                    Folder lTempFolder = lTargetFolder == null ? lTargetFolders.FirstOrDefault(s => s.FolderShort == lReportCollection.Folder.FolderShort) : lTargetFolder;
                    if (lTempFolder == null)
                    {
                        lTempFolder = lTargetFolders.FirstOrDefault(s => s.FolderShort == lTargetProject.ProjectShort);
                    }
                    if (lTempFolder != null)
                    {
                        // A folder with ID below 1 is one prepared in memory above. It is attached
                        // by navigation, so it is added with the collection. Collections sharing
                        // the same Folder object add it only once. An existing folder is
                        // referenced by foreign key only.
                        if (lTempFolder.FolderID < 1)
                        {
                            lReportCollection.FolderID = 0;
                            lReportCollection.Folder = lTempFolder;
                        }
                        else
                        {
                            lReportCollection.FolderID = lTempFolder.FolderID;
                            lReportCollection.Folder = null;
                        }
                    }
                    // Unless aCopyLockedByExport is set, copies start unlocked for export.
                    if (!aCopyLockedByExport)
                    {
                        lReportCollection.LockedByExport = false;
                    }
                    // Checks name clashes against all collections whose folder belongs to the
                    // target project. Unlike the attribute rename, the numbered tries stop at 99:
                    // if '(2)' through '(99)' are all taken, the '(99)' name is kept.
                    if (aContext.ReportCollections.Any(rc => rc.Folder.ProjectID == aTargetProjectId && rc.CollectionShort == lReportCollection.CollectionShort))
                    {
                        string lName = lReportCollection.CollectionShort;
                        if (!lReportCollection.CollectionShort.Contains(lSpecialText))
                        {
                            lReportCollection.CollectionShort = lReportCollection.CollectionShort + lSpecialText;
                        }
                        if (aContext.ReportCollections.Any(rc => rc.Folder.ProjectID == aTargetProjectId && rc.CollectionShort == lReportCollection.CollectionShort))
                        {
                            for (int j = 2; j < 100; j++)
                            {
                                lReportCollection.CollectionShort = lName + lSpecialText + " (" + j.ToString() + ")";
                                if (!aContext.ReportCollections.Any(rc => rc.Folder.ProjectID == aTargetProjectId && rc.CollectionShort == lReportCollection.CollectionShort))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (aDuplicateChapters)
                    {
                        try
                        {
                            // Chapters are loaded through aContext. With BindingCopyChapters they
                            // are re-parented to the copy for insertion; otherwise the collection
                            // is set to null and no chapter is copied.
                            if (!aContext.Entry(lReportCollection).Collection(rc => rc.Chapters).IsLoaded)
                            {
                                aContext.Entry(lReportCollection).Collection(rc => rc.Chapters).Load();
                            }
                            if (lReportCollection.BindingCopyChapters)
                            {
                                foreach (Chapter lCh in lReportCollection.Chapters)
                                {
                                    lCh.CreationDate = DateTime.Now;
                                    lCh.CreatedBy = null;
                                    lCh.CreatedByID = aEnvironment.CurrentUserId;
                                    lCh.LastModifiedBy = null;
                                    lCh.LastModifiedByID = aEnvironment.CurrentUserId;
                                    lCh.ReportCollectionID = 0;
                                    lCh.ReportCollection = lReportCollection;
                                }
                            }
                            else
                            {
                                lReportCollection.Chapters = null;
                            }
                        }
                        catch (Exception el)
                        {
                            aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - Chapters: Error duplicating Chapters! ", el);
                            return false;
                        }
                    }
                    try
                    {
                        // Each default text block must reference a template in the target. A
                        // template without a mapping is copied or matched by name through the
                        // overload that opens a separate context. Union followed by ToDictionary
                        // builds a new dictionary, so the caller's dictionary instance is not
                        // extended. A null result from the template copy makes Union throw, which
                        // ends in the catch below.
                        var lTempTextBlocksList = new List<int>();
                        foreach (ReportCollectionDefaultTextblock rcdt in lReportCollection.DefaultReportCollectionTextBlocks)
                        {
                            if (aMappedTextBlockIDsList == null)
                            {
                                aMappedTextBlockIDsList = new Dictionary<int, int>();
                            }
                            int lMapping = 0;
                            if (!aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                lTempTextBlocksList.Clear();
                                lTempTextBlocksList.Add(rcdt.TextBlockTemplateID);
                                var lTbResults = DuplicateTextBlockTemplates(aEnvironment, lTempTextBlocksList,
                                 aContext, aSourceProjectId, aTargetProjectId);
                                aMappedTextBlockIDsList = aMappedTextBlockIDsList.Union(lTbResults).ToDictionary(k => k.Key, v => v.Value);
                            }
                            // Only mapped rows are rewritten: foreign key to the target template,
                            // navigation cleared, new parent collection, key 0.
                            if (aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                rcdt.TextBlockTemplateID = lMapping;
                                rcdt.TextBlockTemplate = null;
                                rcdt.CreatedBy = null;
                                rcdt.CreatedByID = aEnvironment.CurrentUserId;
                                rcdt.CreationDate = DateTime.Now;
                                rcdt.LastModifiedBy = null;
                                rcdt.LastModifiedByID = aEnvironment.CurrentUserId;
                                rcdt.ReportCollectionID = 0;
                                rcdt.ReportCollection = lReportCollection;
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - ReportCollectionDefaultTextBlocks: Error duplicating TextBlocks! ", er);
                        return false;
                    }
                    // Same mapping and rewrite for the default mail text blocks.
                    try
                    {
                        var lTempTextBlocksList = new List<int>();
                        foreach (ReportCollectionDefaultMailTextblock rcdt in lReportCollection.DefaultReportCollectionMailTextBlocks)
                        {
                            if (aMappedTextBlockIDsList == null)
                            {
                                aMappedTextBlockIDsList = new Dictionary<int, int>();
                            }
                            int lMapping = 0;
                            if (!aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                lTempTextBlocksList.Clear();
                                lTempTextBlocksList.Add(rcdt.TextBlockTemplateID);
                                var lTbResults = DuplicateTextBlockTemplates(aEnvironment, lTempTextBlocksList,
                                 aContext, aSourceProjectId, aTargetProjectId);
                                aMappedTextBlockIDsList = aMappedTextBlockIDsList.Union(lTbResults).ToDictionary(k => k.Key, v => v.Value);
                            }
                            if (aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                rcdt.TextBlockTemplateID = lMapping;
                                rcdt.TextBlockTemplate = null;
                                rcdt.CreatedBy = null;
                                rcdt.CreatedByID = aEnvironment.CurrentUserId;
                                rcdt.CreationDate = DateTime.Now;
                                rcdt.LastModifiedBy = null;
                                rcdt.LastModifiedByID = aEnvironment.CurrentUserId;
                                rcdt.ReportCollectionID = 0;
                                rcdt.ReportCollection = lReportCollection;
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - DefaultReportCollectionMailTextBlocks: Error duplicating TextBlocks! ", er);
                        return false;
                    }
                    // Same mapping and rewrite for the default agenda text blocks.
                    try
                    {
                        var lTempTextBlocksList = new List<int>();
                        foreach (ReportCollectionDefaultAgendaTextblock rcdt in lReportCollection.DefaultAgendaTextblocks)
                        {
                            if (aMappedTextBlockIDsList == null)
                            {
                                aMappedTextBlockIDsList = new Dictionary<int, int>();
                            }
                            int lMapping = 0;
                            if (!aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                lTempTextBlocksList.Clear();
                                lTempTextBlocksList.Add(rcdt.TextBlockTemplateID);
                                var lTbResults = DuplicateTextBlockTemplates(aEnvironment, lTempTextBlocksList,
                                 aContext,  aSourceProjectId, aTargetProjectId);
                                aMappedTextBlockIDsList = aMappedTextBlockIDsList.Union(lTbResults).ToDictionary(k => k.Key, v => v.Value);
                            }
                            if (aMappedTextBlockIDsList.TryGetValue(rcdt.TextBlockTemplateID, out lMapping))
                            {
                                rcdt.TextBlockTemplateID = lMapping;
                                rcdt.TextBlockTemplate = null;
                                rcdt.CreatedBy = null;
                                rcdt.CreatedByID = aEnvironment.CurrentUserId;
                                rcdt.CreationDate = DateTime.Now;
                                rcdt.LastModifiedBy = null;
                                rcdt.LastModifiedByID = aEnvironment.CurrentUserId;
                                rcdt.ReportCollectionID = 0;
                                rcdt.ReportCollection = lReportCollection;
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - DefaultAgendaTextblocks: Error duplicating TextBlocks! ", er);
                        return false;
                    }
                    // The two template references on the collection itself are mapped the same
                    // way; only the foreign key is set and the navigation cleared.
                    try
                    {
                        var lTempTextBlocksList = new List<int>();
                        if (lReportCollection.ReportItemTextblockForRootID != null)
                        {
                            if (aMappedTextBlockIDsList == null)
                            {
                                aMappedTextBlockIDsList = new Dictionary<int, int>();
                            }
                            int lMapping = 0;
                            if (!aMappedTextBlockIDsList.TryGetValue((int)lReportCollection.ReportItemTextblockForRootID, out lMapping))
                            {
                                lTempTextBlocksList.Clear();
                                lTempTextBlocksList.Add((int)lReportCollection.ReportItemTextblockForRootID);
                                var lTbResults = DuplicateTextBlockTemplates(aEnvironment, lTempTextBlocksList,
                                 aContext,  aSourceProjectId, aTargetProjectId);
                                aMappedTextBlockIDsList = aMappedTextBlockIDsList.Union(lTbResults).ToDictionary(k => k.Key, v => v.Value);
                            }
                            if (aMappedTextBlockIDsList.TryGetValue((int)lReportCollection.ReportItemTextblockForRootID, out lMapping))
                            {
                                lReportCollection.ReportItemTextblockForRoot = null;
                                lReportCollection.ReportItemTextblockForRootID = lMapping;
                            }
                        }
                        if (lReportCollection.ReportItemTextblockForItemsThatAreNotRootID != null)
                        {
                            if (aMappedTextBlockIDsList == null)
                            {
                                aMappedTextBlockIDsList = new Dictionary<int, int>();
                            }
                            int lMapping = 0;
                            if (!aMappedTextBlockIDsList.TryGetValue((int)lReportCollection.ReportItemTextblockForItemsThatAreNotRootID, out lMapping))
                            {
                                lTempTextBlocksList.Clear();
                                lTempTextBlocksList.Add((int)lReportCollection.ReportItemTextblockForItemsThatAreNotRootID);
                                var lTbResults = DuplicateTextBlockTemplates(aEnvironment, lTempTextBlocksList,
                                 aContext,  aSourceProjectId, aTargetProjectId);
                                aMappedTextBlockIDsList = aMappedTextBlockIDsList.Union(lTbResults).ToDictionary(k => k.Key, v => v.Value);
                            }
                            if (aMappedTextBlockIDsList.TryGetValue((int)lReportCollection.ReportItemTextblockForItemsThatAreNotRootID, out lMapping))
                            {
                                lReportCollection.ReportItemTextblockForItemsThatAreNotRoot = null;
                                lReportCollection.ReportItemTextblockForItemsThatAreNotRootID = lMapping;
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - DefaultReportItemTextblocks: Error duplicating TextBlocks! ", er);
                        return false;
                    }

                    try
                    {
                        // Header/footer images and document tags are loaded through aContext
                        // before they are rewritten.
                        if (!aContext.Entry(lReportCollection).Collection(rc => rc.HeaderFooterImages).IsLoaded)
                        {
                            aContext.Entry(lReportCollection).Collection(rc => rc.HeaderFooterImages).Load();
                        }
                        if (!aContext.Entry(lReportCollection).Collection(rc => rc.DocumentTags).IsLoaded)
                        {
                            aContext.Entry(lReportCollection).Collection(rc => rc.DocumentTags).Load();
                        }
                    }
                    catch (Exception ex)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateReportCollectionBase", "Header /Footer: Error loading HeaderFooter and DocumentTags! ", ex);
                        return false;
                    }
                    try
                    {
                        if (lReportCollection.HeaderFooterImages != null)
                        {
                            // Each header/footer image row gets its own copy of the BinaryImage
                            // with key 0 and is re-parented to the collection. When the image row
                            // is missing, the navigation becomes null and BinaryImageID keeps its
                            // value.
                            foreach (ReportCollectionHeaderFooterImage rchfi in lReportCollection.HeaderFooterImages)
                            {
                                BinaryImage lBI = aContext.BinaryImages.FirstOrDefault(bi => bi.BinaryImageID == rchfi.BinaryImageID);
                                if (lBI != null)
                                {
                                    lBI.BinaryImageID = 0;
                                    lBI.CreatedBy = null;
                                    lBI.CreatedByID = aEnvironment.CurrentUserId;
                                    lBI.CreationDate = DateTime.Now;
                                    lBI.LastModifiedBy = null;
                                    lBI.LastModifiedByID = aEnvironment.CurrentUserId;
                                }
                                rchfi.BinaryImage = lBI;
                                if (lBI != null)
                                {
                                    rchfi.BinaryImageID = 0;
                                }
                                rchfi.CreationDate = DateTime.Now;
                                rchfi.CreatedBy = null;
                                rchfi.CreatedByID = aEnvironment.CurrentUserId;
                                rchfi.LastModifiedBy = null;
                                rchfi.LastModifiedByID = aEnvironment.CurrentUserId;
                                rchfi.ReportCollectionID = 0;
                                rchfi.ReportCollection = lReportCollection;
                                rchfi.ReportCollectionHeaderFooterImageID = 0;
                            }
                        }
                    }
                    catch (Exception el)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - Header/Footer: Error duplicating Header/Footer! ", el);
                        return false;
                    }

                    try
                    {
                        // Document tags move to the collection copy; ReportID and Report are
                        // cleared so no report is tied to the copied tag.
                        if (lReportCollection.DocumentTags != null)
                        {
                            foreach (DocumentTag lDT in lReportCollection.DocumentTags)
                            {
                                lDT.CreationDate = DateTime.Now;
                                lDT.CreatedBy = null;
                                lDT.CreatedByID = aEnvironment.CurrentUserId;
                                lDT.LastModifiedBy = null;
                                lDT.LastModifiedByID = aEnvironment.CurrentUserId;
                                lDT.ReportID = null;
                                lDT.Report = null;
                                lDT.ReportCollectionID = 0;
                                lDT.ReportCollection = lReportCollection;
                                lDT.DocumentTagID = 0;
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - DocumentTags: Error duplicating DocumentTags! ", er);
                        return false;
                    }
                    // The collection and its setting get key 0 and current-user audit data. The
                    // setting points back to the collection, so both are added together.
                    lReportCollection.CreationDate = DateTime.Now;
                    lReportCollection.CreatedBy = null;
                    lReportCollection.CreatedByID = aEnvironment.CurrentUserId;
                    lReportCollection.LastModifiedBy = null;
                    lReportCollection.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportCollection.ReportCollectionID = 0;
                    lReportCollection.ReportCollectionSetting.CreatedBy = null;
                    lReportCollection.ReportCollectionSetting.CreatedByID = aEnvironment.CurrentUserId;
                    lReportCollection.ReportCollectionSetting.CreationDate = DateTime.Now;
                    lReportCollection.ReportCollectionSetting.LastModifiedBy = null;
                    lReportCollection.ReportCollectionSetting.LastModifiedByID = aEnvironment.CurrentUserId;
                    lReportCollection.ReportCollectionSetting.ReportCollectionSettingID = 0;
                    lReportCollection.ReportCollectionSetting.ReportCollection = lReportCollection;
                    // Also clears the template navigation on rows whose mapping lookup failed
                    // above, so no template object is added with the collection.
                    foreach (ReportCollectionDefaultTextblock rcdt in lReportCollection.DefaultReportCollectionTextBlocks)
                    {
                        rcdt.TextBlockTemplate = null;
                    }

                    try
                    {
                        // Item statuses are re-parented to the copy; ReportItems is cleared so no
                        // report items are copied along.
                        foreach (ReportItemStatus ris in lReportCollection.ItemStatus)
                        {
                            ris.ReportCollectionID = 0;
                            ris.ReportCollection = lReportCollection;
                            ris.CreationDate = DateTime.Now;
                            ris.CreatedBy = null;
                            ris.CreatedByID = aEnvironment.CurrentUserId;
                            ris.LastModifiedBy = null;
                            ris.LastModifiedByID = aEnvironment.CurrentUserId;
                            ris.ReportItems = null;
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - ReportItemStatus: Error duplicating ReportItemStatus! ", er);
                        return false;
                    }
                    try
                    {
                        // Report statuses are re-parented the same way; Reports is cleared so no
                        // reports are copied along.
                        foreach (ReportStatus rs in lReportCollection.ReportStatus)
                        {
                            rs.ReportCollectionID = 0;
                            rs.ReportCollection = lReportCollection;
                            rs.CreationDate = DateTime.Now;
                            rs.CreatedBy = null;
                            rs.CreatedByID = aEnvironment.CurrentUserId;
                            rs.LastModifiedBy = null;
                            rs.LastModifiedByID = aEnvironment.CurrentUserId;
                            rs.Reports = null;
                        }
                    }
                    catch (Exception er)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase - ReportStatus: Error duplicating ReportStatus! ", er);
                        return false;
                    }
                }
                // All collections are added and saved at once, and their generated IDs are
                // collected right after. The loop then saves once per collection. A failure after
                // the first save returns false, while the collections already inserted remain and
                // their IDs stay in the out list.
                aNewContext.Configuration.AutoDetectChangesEnabled = false;
                try
                {
                    aNewContext.ReportCollections.AddRange(aReportCollectionList);
                    aNewContext.SaveChanges();
                    aNewlyCreatedCollectionIds.AddRange(aReportCollectionList.Select(s => s.ReportCollectionID));
                    foreach (ReportCollection rc in aReportCollectionList)
                    {
                        // In offline mode a lock row keyed by the new collection ID is added and
                        // passed to Lock.AddToMyReportCollectionLaptopLocks. A failure there is
                        // only logged at Medium level and does not stop the copy.
                        if (RightsManager.IsInOfflineMode)
                        {
                            try
                            {
                                ReportCollectionLock lRcLock = new ReportCollectionLock()
                                {
                                    LockID = rc.ReportCollectionID,
                                    LockDate = DateTime.Now,
                                    PCName = Environment.MachineName,
                                    UserID = aEnvironment.CurrentUserId,
                                    CreatedByID = aEnvironment.CurrentUserId,
                                    LastModifiedByID = aEnvironment.CurrentUserId,
                                    LastModifiedDate = DateTime.Now,
                                    CreatedInLaptopMode = true
                                };
                                aNewContext.ReportCollectionLocks.Add(lRcLock);
                                Lock.AddToMyReportCollectionLaptopLocks(new List<int>() { lRcLock.LockID }.ToArray(), aNewContext, false);
                            }
                            catch (Exception ex)
                            {
                                aEnvironment.Log(ErrorLogLevel.Medium, "", "Couldn't write ReportCollectionLock.", ex);
                            }
                        }
                        // Runs once the collection has its generated ID; the following SaveChanges
                        // writes whatever was added to aNewContext for this collection.
                        rc.InheritAttributeValues(RightsManager.UserEnvironment, aNewContext);
                        aNewContext.SaveChanges();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy", "DuplicateReportCollectionBase: Error saving to database! ", e);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Overload with its own target context. aCopyLockedByExport is passed as false, so copies
        /// made through it start unlocked.
        /// </summary>
        public static bool DuplicateReportCollectionBase(CurrentUserEnvironment aEnvironment, List<ReportCollection> aReportCollectionList,
            Entities aContext, int aSourceProjectId, int aTargetProjectId, out List<int> aNewlyCreatedCollectionIds,
            Dictionary<int, int> aMappedTextBlockIDsList = null, int? aOptionalTargetFolderId = null, bool aDuplicateChapters = true)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateReportCollectionBase(aEnvironment, aReportCollectionList, aContext, lNewContext,
                    aSourceProjectId, aTargetProjectId, out aNewlyCreatedCollectionIds, aMappedTextBlockIDsList,
                    aOptionalTargetFolderId, aDuplicateChapters, false);
            }
        }

        /// <summary>
        /// Copies the source project's header, center or footer image setting to the target
        /// project, working only through aContext. An existing target setting is updated in place
        /// after its old image link is cleared; a missing one is created first. Layout fields are
        /// copied, and a new BinaryImage with the source's image data is inserted and linked.
        /// Failures are logged and shown in a warning dialog. Nothing happens when the source has
        /// no setting for that position.
        /// </summary>
        public static void DuplicateProjectHeaderFooterImage(CurrentUserEnvironment aEnvironment, Entities aContext, int aSourceProjectId,
            int aTargetProjectId, HeaderOrFooter aImgLocation)
        {
            ProjectHeaderFooterImage lSourceProjectHFCP = aContext.ProjectHeaderFooterImages.Include(hfi => hfi.BinaryImage).
                FirstOrDefault(hfi => hfi.ProjectID == aSourceProjectId && hfi.ImagePositionIsHeaderOrFooter == aImgLocation);
            ProjectHeaderFooterImage lTargetProjectHFCP = aContext.ProjectHeaderFooterImages.Include(hfi => hfi.BinaryImage).
                FirstOrDefault(hfi => hfi.ProjectID == aTargetProjectId && hfi.ImagePositionIsHeaderOrFooter == aImgLocation);
            bool lSaveTargetProject = true;
            if (lSourceProjectHFCP != null)
            {
                if (lTargetProjectHFCP != null)
                {
                    // The old image link is cleared and saved first. The explicit Modified state
                    // makes SaveChanges write the entry even when automatic change detection is
                    // off, as DuplicateProject leaves it on aContext.
                    if (lTargetProjectHFCP.BinaryImage != null)
                    {
                        lTargetProjectHFCP.BinaryImage = null;
                        lTargetProjectHFCP.BinaryImageID = null;
                        aContext.Entry(lTargetProjectHFCP).State = System.Data.Entity.EntityState.Modified;
                        try
                        {
                            aContext.SaveChanges();
                            lSaveTargetProject = true;
                            aContext.Entry(lTargetProjectHFCP).State = System.Data.Entity.EntityState.Modified;
                        }
                        catch (Exception e)
                        {
                            aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateProjectHeaderFooterImage", "Error while deleting the binary image from " + aImgLocation.ToString() + lTargetProjectHFCP.ProjectHeaderFooterImageID.ToString(), e);
                            lSaveTargetProject = false;
                        }
                    }
                }
                else
                {
                    // A new target setting is saved right away so it exists before the fields are
                    // filled in below.
                    lTargetProjectHFCP = new ProjectHeaderFooterImage()
                    {
                        CreationDate = DateTime.Now,
                        CreatedByID = aEnvironment.CurrentUserId,
                        ProjectID = aTargetProjectId
                    };
                    try
                    {
                        aContext.ProjectHeaderFooterImages.Add(lTargetProjectHFCP);
                        aContext.SaveChanges();
                        lSaveTargetProject = true;
                    }
                    catch (Exception e)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateProjectHeaderFooterImage", "Error while creating a new " + aImgLocation.ToString(), e);
                        lSaveTargetProject = false;
                    }
                }
                // Layout fields are copied only when the target setting is ready; otherwise the
                // user gets the warning below.
                if (lSaveTargetProject)
                {
                    lTargetProjectHFCP.HorizontalAlignment = lSourceProjectHFCP.HorizontalAlignment;
                    lTargetProjectHFCP.ImageFileSize = lSourceProjectHFCP.ImageFileSize;
                    lTargetProjectHFCP.ImageFullPath = lSourceProjectHFCP.ImageFullPath;
                    lTargetProjectHFCP.ImageHeightPrintInMM = lSourceProjectHFCP.ImageHeightPrintInMM;
                    lTargetProjectHFCP.ImagePositionIsHeaderOrFooter = lSourceProjectHFCP.ImagePositionIsHeaderOrFooter;
                    lTargetProjectHFCP.ImagePaddingLeftPrintInMM = lSourceProjectHFCP.ImagePaddingLeftPrintInMM;
                    lTargetProjectHFCP.ImageWidthPrintInMM = lSourceProjectHFCP.ImageWidthPrintInMM;
                    lTargetProjectHFCP.PrintToEdge = lSourceProjectHFCP.PrintToEdge;
                    lTargetProjectHFCP.Tag = lSourceProjectHFCP.Tag;
                    lTargetProjectHFCP.LastModifiedByID = aEnvironment.CurrentUserId;
                    lTargetProjectHFCP.LastModifiedDate = DateTime.Now;
                    aContext.Entry(lTargetProjectHFCP).State = System.Data.Entity.EntityState.Modified;
                    try
                    {
                        if (lSourceProjectHFCP.BinaryImage != null)
                        {
                            // A new BinaryImage is built from the source's bytes, so the target
                            // never shares the source's image row.
                            BinaryImage lBinImg = new BinaryImage();
                            lBinImg.OriginalImage = lSourceProjectHFCP.BinaryImage.OriginalImage;
                            lBinImg.ThumbnailImage = lSourceProjectHFCP.BinaryImage.ThumbnailImage;
                            lBinImg.CreationDate = DateTime.Now;
                            lBinImg.CreatedByID = aEnvironment.CurrentUserId;
                            lBinImg.LastModifiedByID = aEnvironment.CurrentUserId;

                            // ImageFileSize is recomputed from the original image length, e.g. a
                            // 20480-byte array gives 20480. Without an original image, the value
                            // copied above stays.
                            if (lSourceProjectHFCP.BinaryImage.OriginalImage != null)
                            {
                                lTargetProjectHFCP.ImageFileSize = lSourceProjectHFCP.BinaryImage.OriginalImage.Length;
                            }

                            // Saved first to obtain its generated ID, which is then set on the
                            // target setting and written by the second SaveChanges.
                            aContext.Entry(lBinImg).State = System.Data.Entity.EntityState.Added;
                            aContext.SaveChanges();
                            lTargetProjectHFCP.BinaryImageID = lBinImg.BinaryImageID;
                            aContext.Entry(lTargetProjectHFCP).State = System.Data.Entity.EntityState.Modified;
                        }
                        aContext.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        aEnvironment.Log(ErrorLogLevel.Highest, "XControllerCopy.DuplicateProjectHeaderFooterImage", "Error while adding a copy of the source binary image from " + aImgLocation.ToString() + lSourceProjectHFCP.ProjectHeaderFooterImageID.ToString(), e);
                        // A save failure here is logged and reported to the user; the method still
                        // continues to the end.
                        MessageDialog.Show(ProLocalization.resMan.GetString("NotificCouldNotSaveImage"), ProLocalization.resMan.GetString("Warning"),
                            System.Windows.Forms.MessageBoxButtons.OK, Message.MessageDialogIcon.Warning);
                    }
                }
                else
                {
                    MessageDialog.Show(ProLocalization.resMan.GetString("NotificCouldNotSaveImage"), ProLocalization.resMan.GetString("Warning"),
                            System.Windows.Forms.MessageBoxButtons.OK, Message.MessageDialogIcon.Warning);
                }
                XControllerDelete.DeleteEntity(aEnvironment, null, aContext, true, true, false);
            }
        }

        /// <summary>
        /// Same copy through a context from CurrentState.GetDefaultEntities that is disposed on
        /// return.
        /// </summary>
        public static void DuplicateProjectHeaderFooterImage(CurrentUserEnvironment aEnvironment, int aSourceProjectId,
            int aTargetProjectId, HeaderOrFooter aImgLocation)
        {
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                DuplicateProjectHeaderFooterImage(aEnvironment, lNewContext, aSourceProjectId, aTargetProjectId, aImgLocation);
            }
        }

        #region Duplicate ProjectData
        /// <summary>
        /// Entry point of a whole project copy, chosen by aCopyMode. CopyAll copies attributes with
        /// all options, functions, employee records, report collections with chapters, text block
        /// templates and the client, author and address companies. It then points the target
        /// project at those companies. CopyWithoutProjectPartners copies the same except employee
        /// records and partner companies. Both then copy the three header/footer images whatever
        /// the result. UserSelect and any other mode copy nothing and return false.
        /// </summary>
        public static bool DuplicateProject(CurrentUserEnvironment aEnvironment, Entities aContext, Entities aNewContext,
            int aSourceProjectId, int aTargetProjectId, CopyProjectDataMode aCopyMode,
            Gartetix7Licence aGartetix7Licence = null, Gartetix7LicenceCustomer aGartetix7LicenceCustomer = null)
        {
            bool lReturnValue = false;
            List<Attribute> lAttributeList;
            List<int> lFunctionsList;
            List<EmployeeProjectData> lEmployeeProjectDatalist;
            List<ReportCollection> lReportCollectionList;
            List<int> lTextBlockList;
            Dictionary<int, int> lCompDataIds = new Dictionary<int, int>();

            Project lSourceProject = aContext.Projects.Include(s => s.HeaderFooterImages).FirstOrDefault(aP =>
            aP.ProjectID == aSourceProjectId);
            // Each image's BinaryImage reference is loaded explicitly, since the Include brought
            // in only the image rows.
            foreach (var hfi in lSourceProject.HeaderFooterImages)
            {
                aContext.Entry(hfi).Reference(s => s.BinaryImage).Load();
            }
            switch (aCopyMode)
            {
                case CopyProjectDataMode.CopyAll:
                    lAttributeList = aContext.Attributes.Where(f => f.ProjectID == aSourceProjectId).ToList();
                    // Setting the binding flags on the loaded objects makes DuplicateAttributes
                    // copy options and DuplicateReportCollectionBase copy chapters.
                    lAttributeList.ForEach(a => a.BindingCopyAttributeOptions = true);
                    lFunctionsList = aContext.Functions.Where(f => f.ProjectID == aSourceProjectId).Select(f => f.FunctionID).ToList();
                    lEmployeeProjectDatalist = aContext.EmployeeProjectData.Where(f => f.ProjectID == aSourceProjectId).ToList();
                    lReportCollectionList = aContext.ReportCollections.Where(f => f.Folder.ProjectID == aSourceProjectId).ToList();
                    lReportCollectionList.ForEach(rc => rc.BindingCopyChapters = true);
                    lTextBlockList = aContext.TextBlockTemplates.Where(f => f.ProjectID == aSourceProjectId).Select(f => f.TextBlockTemplateID).ToList();
                    // Partner companies are collected as source ID with a -1 placeholder, and an
                    // ID used for several roles is kept once. Example: address 5, author 5 and
                    // client 8 give {5: -1, 8: -1}. The core DuplicateProject fills in the target
                    // IDs.
                    if (lSourceProject.ProjectAddressID != null && lSourceProject.ProjectAddressID > 0)
                    {
                        lCompDataIds.Add((int)lSourceProject.ProjectAddressID, -1);
                    }
                    if (lSourceProject.ProjectAuthorID != null && lSourceProject.ProjectAuthorID > 0)
                    {
                        if (!lCompDataIds.ContainsKey((int)lSourceProject.ProjectAuthorID))
                        {
                            lCompDataIds.Add((int)lSourceProject.ProjectAuthorID, -1);
                        }
                    }
                    if (lSourceProject.ClientID != null && lSourceProject.ClientID > 0)
                    {
                        if (!lCompDataIds.ContainsKey((int)lSourceProject.ClientID))
                        {
                            lCompDataIds.Add((int)lSourceProject.ClientID, -1);
                        }
                    }

                    lReturnValue = DuplicateProject(aEnvironment, aContext, aNewContext, aSourceProjectId, aTargetProjectId, lAttributeList,
                        lFunctionsList, lEmployeeProjectDatalist, lReportCollectionList, lTextBlockList, lCompDataIds);
                    if (lReturnValue)
                    {
                        // Auftraggeber, Verfasser und Projektadresse des Zielprojekts auf die kopierten Firmen setzen
                        Project lTargetProject = aNewContext.Projects.FirstOrDefault(aP => aP.ProjectID == aTargetProjectId);
                        int lCopyId;
                        // A missing partner looks up key 0, which is never added, so that role is
                        // left unchanged; a value still at or below 0 is skipped too. The explicit
                        // Modified state is needed because the copy steps left automatic change
                        // detection off on aNewContext.
                        if (lCompDataIds.TryGetValue(lSourceProject.ClientID ?? 0, out lCopyId) && lCopyId > 0) lTargetProject.ClientID = lCopyId;
                        if (lCompDataIds.TryGetValue(lSourceProject.ProjectAuthorID ?? 0, out lCopyId) && lCopyId > 0) lTargetProject.ProjectAuthorID = lCopyId;
                        if (lCompDataIds.TryGetValue(lSourceProject.ProjectAddressID ?? 0, out lCopyId) && lCopyId > 0) lTargetProject.ProjectAddressID = lCopyId;
                        aNewContext.Entry(lTargetProject).State = EntityState.Modified;
                        aNewContext.SaveChanges();
                    }
                    // The header, center and footer images are copied even when the data copy
                    // returned false.
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Header);
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Center);
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Footer);
                    break;
                case CopyProjectDataMode.CopyWithoutProjectPartners:
                    lAttributeList = aContext.Attributes.Where(f => f.ProjectID == aSourceProjectId).ToList();
                    lAttributeList.ForEach(a => a.BindingCopyAttributeOptions = true);
                    lFunctionsList = aContext.Functions.Where(f => f.ProjectID == aSourceProjectId).Select(f => f.FunctionID).ToList();
                    lReportCollectionList = aContext.ReportCollections.Where(f => f.Folder.ProjectID == aSourceProjectId).ToList();
                    lReportCollectionList.ForEach(rc => rc.BindingCopyChapters = true);
                    lTextBlockList = aContext.TextBlockTemplates.Where(f => f.ProjectID == aSourceProjectId).Select(f => f.TextBlockTemplateID).ToList();
                    // An empty employee list and an empty partner map mean no employee records and
                    // no partner companies are copied.
                    lReturnValue = DuplicateProject(aEnvironment, aContext, aNewContext, aSourceProjectId, aTargetProjectId,
                        lAttributeList, lFunctionsList, new List<EmployeeProjectData>(), lReportCollectionList, lTextBlockList, lCompDataIds);
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Header);
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Center);
                    DuplicateProjectHeaderFooterImage(aEnvironment, aContext, aSourceProjectId, aTargetProjectId, HeaderOrFooter.Footer);
                    break;
                case CopyProjectDataMode.UserSelect:
                    break;
                default:
                    break;
            }
            return lReturnValue;
        }

        /// <summary>
        /// Runs the copy steps in the order the foreign keys need. Attributes and functions come
        /// first, so employee records can map their values and functions. Text block templates
        /// precede report collections, which use that map. Partner companies come last, reusing
        /// copies made for employee records through _idMapping. lAttributesOk counts successful
        /// steps. Partner companies are copied, and true returned, only when it reaches 5.
        /// </summary>
        public static bool DuplicateProject(CurrentUserEnvironment aEnvironment, Entities aContext, Entities aNewContext,
            int aSourceProjectId, int aTargetProjectId, ICollection<Attribute> anAttributeList, ICollection<int> aFunctionIdList,
            ICollection<EmployeeProjectData> anEmployeeProjectDataList, List<ReportCollection> aReportCollectionList,
            ICollection<int> aTextBlockTemplateList, Dictionary<int, int> aCompanyProjectDataIdMapping)
        {
            // _idMapping is static, so it is cleared before and after each run to keep mappings
            // from an earlier copy out of this one.
            _idMapping.Clear();
            // Die Quelle wird nur gelesen: ihre Entitäten gehen mit Schlüssel 0 in den neuen Kontext, daher auch im Quellkontext keine Änderungserkennung
            aContext.Configuration.AutoDetectChangesEnabled = false;
            int lAttributesOk = 0;
            // A null result is logged and the run continues.
            var lAttributesResult = DuplicateAttributes(aEnvironment, anAttributeList, aContext, aNewContext, aTargetProjectId);
            if (lAttributesResult != null)
            {
                lAttributesOk++;
                MessageProgress.Step();
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCopy.DuplicateProject", "Error on DuplicateAttributes", null);
            }
            var lFunctionsResult = DuplicateFunctions(aEnvironment, aFunctionIdList,
                aContext, aNewContext, aSourceProjectId, aTargetProjectId);
            if (lFunctionsResult != null)
            {
                lAttributesOk++;
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCopy.DuplicateProject", "Error on DuplicateFunctions", null);
            }
            // Each record is copied with every include flag on and shares the attribute, option
            // and function maps. A null result, meaning the record already exists in the target,
            // counts as success. False stops the loop before the counter is incremented.
            foreach (EmployeeProjectData epd in anEmployeeProjectDataList)
            {
                var lEpdResult = DuplicateEmployeeProjectData(aEnvironment, epd, aTargetProjectId,
                    aContext, aNewContext, lAttributesResult?.Item1, lAttributesResult?.Item2, lFunctionsResult,
                    true, true, true, true);
                if (lEpdResult != null)
                {
                    if (lEpdResult != true)
                    {
                        break;
                    }
                }
                lAttributesOk++;
                MessageProgress.Step();
            }
            // Collapses the counter to 3 when attributes, functions and every record succeeded.
            // Example with 4 records: 1 + 1 + 4 = 6 = 4 + 2, so the counter becomes 3. Text blocks
            // and report collections then bring it to 5.
            if (lAttributesOk == (anEmployeeProjectDataList.Count + 2))
            {
                lAttributesOk = 3;
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCopy.DuplicateProject", "Error on DuplicateEmployeeProjectData", null);
            }

            var lTextBlockTemplateResults = DuplicateTextBlockTemplates(aEnvironment, aTextBlockTemplateList, aContext, aNewContext,
                                                                aSourceProjectId, aTargetProjectId);
            if (lTextBlockTemplateResults != null)
            {
                lAttributesOk++;
                MessageProgress.Step();
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCopy.DuplicateProject", "Error on DuplicateTextBlockTemplates", null);
            }

            // Passes the text block map so report collections reference the copied templates; the
            // new collection IDs are not used here.
            var lReportCollectionResults = DuplicateReportCollectionBase(aEnvironment, aReportCollectionList, aContext, aNewContext,
                                                                aSourceProjectId, aTargetProjectId, out List<int> lNewlyCreatedCollectionIds, lTextBlockTemplateResults);
            if (lReportCollectionResults)
            {
                lAttributesOk++;
                MessageProgress.Step();
            }
            else
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCopy.DuplicateProject", "Error on DuplicateReportCollectionBase", null);
            }

            if (lAttributesOk == 5)
            {
                // Reverse() enumerates a buffered copy, so writing target IDs into the same
                // dictionary inside the loop does not disturb the enumeration. Partners already
                // copied for an employee record are taken from _idMapping. Others are copied
                // directly with empty maps; their attributes and functions, copied earlier in this
                // run, are then found in the target and not inserted again.
                foreach (var kvp in aCompanyProjectDataIdMapping.Reverse())
                {
                    if (_idMapping.ContainsKey(kvp.Key))
                    {
                        aCompanyProjectDataIdMapping[kvp.Key] = _idMapping[kvp.Key];
                    }
                    else
                    {
                        aCompanyProjectDataIdMapping[kvp.Key] = DuplicateCompanyProjectData(aEnvironment, kvp.Key, aTargetProjectId,
                        aContext, aNewContext, new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>(),
                        true, true, true, true);
                    }
                }
                _idMapping.Clear();
                return true;
            }
            else
            {
                _idMapping.Clear();
                return false;
            }
        }

        /// <summary>
        /// Overload that inserts through a context from CurrentState.GetDefaultEntities, disposed
        /// once the whole copy returns.
        /// </summary>
        public static bool DuplicateProject(CurrentUserEnvironment aEnvironment, Entities aContext, int aSourceProjectId,
            int aTargetProjectId, ICollection<Attribute> anAttributeList, ICollection<int> aFunctionIdList,
            ICollection<EmployeeProjectData> anEmployeeProjectDataList, List<ReportCollection> aReportCollectionList,
            ICollection<int> aTextBlockTemplateList, Dictionary<int, int> aCompanyProjectDataIdMapping)
        {
            using (var lWorkContext = CurrentState.GetDefaultEntities(false))
            {
                return DuplicateProject(aEnvironment, aContext, lWorkContext, aSourceProjectId, aTargetProjectId, anAttributeList,
                                                aFunctionIdList, anEmployeeProjectDataList, aReportCollectionList,
                                                                aTextBlockTemplateList, aCompanyProjectDataIdMapping);
            }
        }

        /// <summary>
        /// Static map from source company record ID to target company record ID. It is filled while
        /// employee records are copied and read by DuplicateProject for the partner companies. One
        /// instance is shared by all calls in the process, and it is cleared at the start and end
        /// of each DuplicateProject run.
        /// </summary>
        private static Dictionary<int, int> _idMapping = new Dictionary<int, int>();
        #endregion
    }
}
