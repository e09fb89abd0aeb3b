/*
 * Finds employees that more than one non-deleted person record of a project links to, and repairs
 * the cases it can resolve. For each such employee, records whose company observation belongs to
 * another company, or to no company, are detached: each value still marked as inherited is copied
 * from the central employee onto the record, its inherit flag is cleared, and the employee link is
 * set to null. A second query then counts the links left within the employee's own company; more
 * than one means the correct record cannot be chosen. All changes are saved together, and the
 * duplicate query is run again to decide the result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
using Gartetix.GartetixX.RightsManager;

namespace Gartetix.GartetixX.Data {
    /// <summary>
    /// This class contains fixes of permanent errors.
    /// </summary>
    public partial class XControllerFixes {

        /// <summary>
        /// Checks for multiple central links in the adressbook and tries to fix some of them.
        /// </summary>
        /// <returns>
        /// True if there are no errors left.
        /// False if there are still errors (project should not be opened/shared)
        /// </returns>
        public static bool CheckAndTryFix_MultipleCentralLinksInAddressbook(int aProjectId, Entities aContext)
        {
            // Grouping by employee within one project returns each duplicated employee once. For
            // example, if three non-deleted records of project 5 link employee 7, the result holds
            // 7 once.
            string strEmpDup = "SELECT EmployeeID FROM EmployeeProjectDatas WHERE EmployeeID is not null AND ProjectID = @p0 AND IsDeleted = 0 GROUP BY EmployeeID, ProjectId HAVING COUNT(*) > 1";
            // The @p0 placeholder is bound to the project id by position. ToList reads the whole
            // result before the loop runs the other queries on the same context.
            List<int> duplicatedEmployeeIDs = aContext.Database.SqlQuery<int>(strEmpDup, aProjectId).ToList();
            // When there are no duplicates, nothing is loaded, changed or saved, and the method
            // returns true.
            if (duplicatedEmployeeIDs.Any()) {
                StaticLogger.Log(ErrorLogLevel.Normal, "XControllerFixes.CheckAndTryFix_MultipleCentralLinksInAddressbook", "Employee Identified.");
                // This flag is set by step 2 for any employee but is only checked after the loop,
                // so every employee is still processed and all work is saved.
                var shouldNotBeFixed = false;
                foreach (int employeeID in duplicatedEmployeeIDs) {
                    //step1: detach all epds that reference an employee of a wrong company in a project company observation
                    string strWrongMatch = "SELECT EmployeeProjectDataID FROM EmployeeProjectDatas JOIN Employees ON EmployeeProjectDatas.EmployeeID = Employees.EmployeeID JOIN CompanyProjectDatas ON EmployeeProjectDatas.CompanyProjectDataID = CompanyProjectDatas.CompanyProjectDataID WHERE EmployeeProjectDatas.EmployeeID = @p0 AND (Employees.CompanyID != CompanyProjectDatas.CompanyID OR CompanyProjectDatas.CompanyID is null)";
                    // The inner joins leave out records without a company observation. In SQL, a
                    // null employee CompanyID makes the inequality unknown rather than true, so
                    // such employees are not matched here.
                    var lWronglyMatchedEmployeeProjectDataIDs = aContext.Database.SqlQuery<int>(strWrongMatch, employeeID).ToList();
                    if (lWronglyMatchedEmployeeProjectDataIDs.Any()) {
                        // The records are loaded as tracked entities with their employee, so the
                        // changes below are written by the single SaveChanges call. The id list is
                        // sent to the database as an IN condition.
                        var lDubliacteEpds = aContext.EmployeeProjectData.Include(s => s.Employee)
                            .Where(s=> lWronglyMatchedEmployeeProjectDataIDs.Contains(s.EmployeeProjectDataID)).ToList();
                        foreach (var lEmployeeProjectData in lDubliacteEpds) {
                            // Loading the record's functions, telephones, mail addresses and image
                            // brings its local data into the context before its flags change.
                            aContext.EmployeeFunctions.Where(e => e.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID).Load();
                            aContext.Entry(lEmployeeProjectData).Collection(s => s.EmployeeProjectDataTelephones).Load();
                            aContext.Entry(lEmployeeProjectData).Collection(s => s.EmployeeProjectDataMailAddresses).Load();
                            aContext.Entry(lEmployeeProjectData).Reference(s => s.EmployeeImage).Load();
                            // The employee's central collections and image are the sources for the
                            // copies below, so they must be loaded before the flags are read.
                            if(lEmployeeProjectData.Employee != null) {
                                aContext.Entry(lEmployeeProjectData.Employee).Collection(s => s.EmployeeFunctions).Load();
                                aContext.Entry(lEmployeeProjectData.Employee).Collection(s => s.EmployeeTelephones).Load();
                                aContext.Entry(lEmployeeProjectData.Employee).Collection(s => s.EmployeeMailAddresses).Load();
                                aContext.Entry(lEmployeeProjectData.Employee).Reference(s => s.EmployeeImage).Load();
                            }

                            // The department is not taken from the employee. The record is pointed
                            // at the application-wide default department instead.
                            if (lEmployeeProjectData.UseStandardCompanyDepartment) {
                                lEmployeeProjectData.DepartmentID = Department.DefaultDepartment.DepartmentID;
                                lEmployeeProjectData.UseStandardCompanyDepartment = false;
                            }
                            // Each UseStandard flag means the record shows the central employee's
                            // value. Copying the value before clearing the flag lets the record
                            // keep that value once the link at the end of the loop is removed.
                            if (lEmployeeProjectData.UseStandardEmployeeAbbreviation) {
                                lEmployeeProjectData.EmployeeAbbreviation = lEmployeeProjectData.Employee.EmployeeAbbreviation;
                                lEmployeeProjectData.UseStandardEmployeeAbbreviation = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeFirstName) {
                                lEmployeeProjectData.EmployeeFirstName = lEmployeeProjectData.Employee.EmployeeFirstName;
                                lEmployeeProjectData.UseStandardEmployeeFirstName = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeGender) {
                                lEmployeeProjectData.EmployeeGender = lEmployeeProjectData.Employee.EmployeeGender;
                                lEmployeeProjectData.UseStandardEmployeeGender = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeLastName) {
                                lEmployeeProjectData.EmployeeLastName = lEmployeeProjectData.Employee.EmployeeLastName;
                                lEmployeeProjectData.UseStandardEmployeeLastName = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeShort) {
                                lEmployeeProjectData.EmployeeShort = lEmployeeProjectData.Employee.EmployeeShort;
                                lEmployeeProjectData.UseStandardEmployeeShort = false;
                            }
                            // One flag covers both the title and the post title, so both are
                            // copied.
                            if (lEmployeeProjectData.UseStandardEmployeeTitle) {
                                lEmployeeProjectData.EmployeeTitle = lEmployeeProjectData.Employee.EmployeeTitle;
                                lEmployeeProjectData.EmployeePostTitle = lEmployeeProjectData.Employee.EmployeePostTitle;
                                lEmployeeProjectData.UseStandardEmployeeTitle = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeTitleIntern) {
                                lEmployeeProjectData.EmployeeTitleIntern = lEmployeeProjectData.Employee.EmployeeTitleIntern;
                                lEmployeeProjectData.UseStandardEmployeeTitleIntern = false;
                            }
                            // New function rows are built from the employee's functions and tied
                            // to this record's id. They are stamped with the current user and the
                            // current local time.
                            if (lEmployeeProjectData.UseStandardEmployeeFunctions) {
                                foreach (var lEmployeeFunction in lEmployeeProjectData.Employee.EmployeeFunctions) {
                                    var lNewEmployeeFunction = new EmployeeFunction {
                                        FunctionID = lEmployeeFunction.FunctionID,
                                        IsDefault = lEmployeeFunction.IsDefault,
                                        EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID,
                                        CreatedByID = UserEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now
                                    };
                                    // Rows added to the context are inserted on the SaveChanges
                                    // call after the loop.
                                    aContext.EmployeeFunctions.Add(lNewEmployeeFunction);
                                }
                                lEmployeeProjectData.UseStandardEmployeeFunctions = false;
                            }
                            // Telephones are copied the same way: number, type, comment and
                            // default flag go into new rows owned by the record.
                            if (lEmployeeProjectData.UseStandardEmployeeTelephones) {
                                foreach (var lEmployeeTelephone in lEmployeeProjectData.Employee.EmployeeTelephones) {
                                    var lNewEmployeePhone = new EmployeeProjectDataTelephone {
                                        Comment = lEmployeeTelephone.Comment,
                                        Number = lEmployeeTelephone.Number,
                                        Type = lEmployeeTelephone.Type,
                                        IsDefault = lEmployeeTelephone.IsDefault,
                                        EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID,
                                        CreatedByID = UserEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now
                                    };
                                    aContext.EmployeeProjectDataTelephones.Add(lNewEmployeePhone);
                                }
                                lEmployeeProjectData.UseStandardEmployeeTelephones = false;
                            }
                            // Mail addresses follow the same pattern as telephones and functions.
                            if (lEmployeeProjectData.UseStandardEmployeeMailAddresses) {
                                foreach (var lEmployeeMailAddress in lEmployeeProjectData.Employee.EmployeeMailAddresses) {
                                    var lNewEmployeeMailAddress = new EmployeeProjectDataMailAddress {
                                        Address = lEmployeeMailAddress.Address,
                                        Comment = lEmployeeMailAddress.Comment,
                                        Type = lEmployeeMailAddress.Type,
                                        IsDefault = lEmployeeMailAddress.IsDefault,
                                        EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID,
                                        CreatedByID = UserEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now
                                    };
                                    aContext.EmployeeProjectDataMailAddresses.Add(lNewEmployeeMailAddress);
                                }
                                lEmployeeProjectData.UseStandardEmployeeMailAddresses = false;
                            }
                            if (lEmployeeProjectData.UseStandardEmployeeImage) {
                                // An image is copied only when the employee has one. The inherit
                                // flag is cleared in both cases.
                                if (lEmployeeProjectData.Employee.EmployeeImageID != null) {
                                    // A new image row is created from the three image fields, so
                                    // the record owns its own image instead of referring to the
                                    // employee's row.
                                    var lImage = new BinaryImage {
                                        ModifiedImage = lEmployeeProjectData.Employee.EmployeeImage.ModifiedImage,
                                        OriginalImage = lEmployeeProjectData.Employee.EmployeeImage.OriginalImage,
                                        ThumbnailImage = lEmployeeProjectData.Employee.EmployeeImage.ThumbnailImage,
                                        CreatedByID = UserEnvironment.CurrentUser.UserID,
                                        CreationDate = DateTime.Now
                                    };
                                    lEmployeeProjectData.EmployeeImage = lImage;
                                    aContext.BinaryImages.Add(lImage);
                                }
                                lEmployeeProjectData.UseStandardEmployeeImage = false;
                            }

                            // Clearing the link takes the record out of both duplicate queries.
                            // This must come after the copies, because they read through the
                            // Employee navigation.
                            lEmployeeProjectData.EmployeeID = null;
                        }
                    }

                    //step2: check if the employee is still referenced more than once in observations of its own company
                    string strWrongStill = "SELECT EmployeeProjectDataID FROM EmployeeProjectDatas JOIN Employees ON EmployeeProjectDatas.EmployeeID = Employees.EmployeeID JOIN CompanyProjectDatas ON EmployeeProjectDatas.CompanyProjectDataID = CompanyProjectDatas.CompanyProjectDataID WHERE EmployeeProjectDatas.EmployeeID = @p0 AND EmployeeProjectDatas.ProjectID = @p1 AND EmployeeProjectDatas.IsDeleted = 0 AND Employees.CompanyID = CompanyProjectDatas.CompanyID";
                    // Step 1 changes are not saved yet, but the detached records failed the
                    // company match, so they are left out of this count anyway. For example, if
                    // employee 7 of company A has one record under company A and one under company
                    // B, the B record was detached and the count is 1. Two records under company A
                    // give 2 and set the flag.
                    if (aContext.Database.SqlQuery<int>(strWrongStill, employeeID, aProjectId).ToList().Count > 1) shouldNotBeFixed = true; //we have a fatal error where we cannot tell which one is correct
                }

                // One save commits the detachments and copies for every employee, even when the
                // method goes on to return false.
                aContext.SaveChanges();
                // An unresolvable own-company duplicate ends the check here without running the
                // query again.
                if (shouldNotBeFixed) return false;

                //step3: check if duplicates are left
                duplicatedEmployeeIDs = new List<int>();
                // The same grouping query runs against the saved data. Records skipped by step 1's
                // joins or its null comparison can still appear here.
                duplicatedEmployeeIDs = aContext.Database.SqlQuery<int>(strEmpDup, aProjectId).ToList();
                if (duplicatedEmployeeIDs.Any()) {
                    return false; //there are still duplicates after our fix
                }
            }

            // This is reached when there were no duplicates at first, or when none are left after
            // the repair.
            return true;
        }

       
    }
}
