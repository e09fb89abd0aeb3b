/*
 * Static helpers that load, add, update and delete project-specific employee records through an
 * Entity Framework 6 context, and check whether other rows still reference such a record. Loading
 * pulls the record's attribute values, functions, mail addresses, telephones, images, the linked
 * base employee and the company project data into the context. Update calls the load first and
 * edits those tracked instances in place. It then reconciles each child collection by ID: ID 0
 * means a new row, and a stored ID missing from the input means a row to delete. Add builds a
 * fresh entity from a detached input. Images are saved with their own SaveChanges so their
 * generated ID can be stored, and failed saves are logged and turned into a false result carrying
 * the exception text.
 */
using DevExpress.Mvvm.Native;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity;
using System.Linq;
using LinqExtensions = DevExpress.Mvvm.Native.LinqExtensions;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Handling <see cref="Project"/> specific <see cref="Employee"/>.
    /// </summary>
    public static class XControllerEmployeeProjectData
    {
        #region + LOAD +

        /// <summary>
        /// Gets the related <see cref="EmployeeProjectData"/> for the given  <see cref="EmployeeProjectDataId"/> and <see cref="Project"/>.
        /// </summary>
        /// <param name="aDbContext">The database context to work with.</param>
        /// <param name="aProject">The <see cref="Project"/> where the <see cref="Employee"/> is linked to.</param>
        /// <param name="aEmployeeProjectDataId">The related <see cref="EmployeeProjectData.EmployeeProjectDataID"/> to get the <see cref="EmployeeProjectData"/> for.</param>
        /// <returns>The related <see cref="EmployeeProjectData"/> for the given  <see cref="EmployeeProjectDataId"/> and <see cref="Project"/>, or <see langword="null"/> if nothing could be found.</returns>
        public static EmployeeProjectData LoadEmployeeProjectData(Entities aDbContext, Project aProject, int aEmployeeProjectDataId)
        {
            SettingsManager.InitializeSettings(aDbContext, false);
            // The settings key ends with the project number padded to four digits by the D4
            // format, so project 42 gives ProjectEmployeeDisplayFormat_0042. An empty string is
            // passed as the last argument. The setting is read before the lookup, so it is read
            // even when no record is found.
            var lRegularProjectEmployeeDisplayString = SettingsManager.GetSettingsValueAsString("Project",
                                                                                                "General",
                                                                                                "ProjectEmployeeDisplayFormat_" + aProject.ProjectNumber.ToString("D4"),
                                                                                                "");

            // Queries by primary key and eager loads the attribute values, each value's Attribute
            // and that attribute's options in one query. FirstOrDefault yields null for an unknown
            // ID, which makes the method return null further down.
            var lEmployeeProjectData = aDbContext.EmployeeProjectData
                .Where(x => x.EmployeeProjectDataID == aEmployeeProjectDataId)
                .Include(x => x.EmployeeProjectDataAttributeValues.Select(y => y.Attribute.AttributeOptions))
                .FirstOrDefault();

            if (lEmployeeProjectData != null)
            {
                // EmployeeID is nullable, so records that are not linked to a base employee skip
                // the query for the employee's attribute values.
                if (lEmployeeProjectData.EmployeeID.HasValue)
                {
                    // Load() returns nothing. It brings the rows into the context so that
                    // relationship fix-up attaches them to the navigation collections of the
                    // tracked entities, which is why no result is kept.
                    aDbContext.EmployeeAttributeValues.Where(e => e.EmployeeID == lEmployeeProjectData.EmployeeID)
                         .Include(ea => ea.Attribute.AttributeOptions)
                         .Load();

                }
                // Each Reference or Collection load below runs its own query against the same
                // context.
                aDbContext.Entry(lEmployeeProjectData).Reference(x => x.Employee)
                    .Load();

                aDbContext.Entry(lEmployeeProjectData).Reference(e => e.EmployeeImage)
                    .Load();

                // This record's functions are loaded by query rather than through Entry, so each
                // row's Function can be included in the same query.
                aDbContext.EmployeeFunctions
                .Where(e => e.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID)
                .Include(ef => ef.Function)
                .Load();

                aDbContext.Entry(lEmployeeProjectData).Collection(e => e.EmployeeProjectDataMailAddresses)
                    .Load();

                aDbContext.Entry(lEmployeeProjectData).Collection(e => e.EmployeeProjectDataTelephones)
                    .Load();

                // Employee is null for records without a base employee, so the base data is only
                // loaded when the link exists. Update reads the base employee's image ID loaded
                // here.
                if (lEmployeeProjectData.Employee != null)
                {
                    aDbContext.Entry(lEmployeeProjectData.Employee).Reference(e => e.EmployeeImage)
                        .Load();

                    aDbContext.Entry(lEmployeeProjectData.Employee).Collection(e => e.EmployeeFunctions)
                        .Load();

                    // Each function's Function is loaded as a separate Reference, so this loop
                    // runs one query per function of the base employee.
                    foreach (EmployeeFunction lEmployeeFunction in lEmployeeProjectData.Employee.EmployeeFunctions)
                    {
                        aDbContext.Entry(lEmployeeFunction).Reference(e => e.Function)
                            .Load();
                    }

                    aDbContext.Entry(lEmployeeProjectData.Employee).Collection(e => e.EmployeeMailAddresses)
                        .Load();

                    aDbContext.Entry(lEmployeeProjectData.Employee).Collection(e => e.EmployeeTelephones)
                        .Load();
                }

                // A format stored on the record wins. Only a null or empty value is replaced by
                // the project-wide setting read at the start, and the assignment changes the
                // tracked entity.
                if (String.IsNullOrEmpty(lEmployeeProjectData.EmployeeDisplayFormat))
                {
                    lEmployeeProjectData.EmployeeDisplayFormat = lRegularProjectEmployeeDisplayString;
                }
            }

            // With no record found, null is returned here and none of the company data below is
            // loaded.
            if (lEmployeeProjectData == null)
            {
                return null;
            }

            // Find returns the instance already tracked by the context if there is one, and
            // queries the database otherwise.
            var lCompanyProjectData = aDbContext.CompanyProjectData.Find(lEmployeeProjectData.CompanyProjectDataID);

            //There are always preset, so they cant be null
            aDbContext.Entry(lCompanyProjectData).Collection(c => c.Departments)
               .Load();
            aDbContext.Entry(lCompanyProjectData).Collection(c => c.CompanyProjectDataTelephones)
                .Load();
            aDbContext.Entry(lCompanyProjectData).Collection(c => c.CompanyProjectDataMailAddresses)
                .Load();

            // The company reference is loaded before its own departments, telephones and mail
            // addresses, so those are only loaded when a company is linked.
            aDbContext.Entry(lCompanyProjectData).Reference(c => c.Company)
                .Load();

            if (lCompanyProjectData.Company != null)
            {
                aDbContext.Entry(lCompanyProjectData.Company).Collection(c => c.Departments)
                    .Load();
                aDbContext.Entry(lCompanyProjectData.Company).Collection(c => c.CompanyTelephones)
                    .Load();
                aDbContext.Entry(lCompanyProjectData.Company).Collection(c => c.CompanyMailAddresses)
                    .Load();
            }

            // The returned entity is tracked by aDbContext with the navigations above filled.
            // Callers that edit it must save through the same context.
            return lEmployeeProjectData;
        }

        #endregion

        #region + ADD +

        /// <summary>
        /// Adds a new <see cref="EmployeeProjectData"/> to the database.
        /// </summary>
        /// <param name="aEnvironment">The current environment to work with.</param>
        /// <param name="aDbContext">The database context to work with.</param>
        /// <param name="aNewEmployeeProjectData">The new <see cref="EmployeeProjectData"/> to add.</param>
        /// <returns>Whether the new <see cref="EmployeeProjectData"/> has been added successfully.</returns>
        public static Tuple<bool, string, int> AddEmployeeProjectData(CurrentUserEnvironment aEnvironment, Entities aDbContext, EmployeeProjectData aNewEmployeeProjectData)
        {
            // The default department's ID decides below whether the input's department is kept.
            Department lDepartment = Department.GetDefaultDepartment(aDbContext);
            // A new entity is filled field by field instead of adding the input object. Only the
            // listed fields and the child rows rebuilt below reach the database.
            EmployeeProjectData lEmployeeProjectData = new EmployeeProjectData();
            // A positive department ID that differs from the default is kept as an ID only.
            // Anything else, including 0, negative values or the default's own ID, links the
            // default department by navigation and ID. For example, with default ID 1, an input of
            // 5 stays 5, while an input of 0 or 1 gives the default department.
            if (aNewEmployeeProjectData.DepartmentID != lDepartment.DepartmentID && aNewEmployeeProjectData.DepartmentID > 0)
            {
                lEmployeeProjectData.DepartmentID = aNewEmployeeProjectData.DepartmentID;
            }
            else
            {
                lEmployeeProjectData.Department = lDepartment;
                lEmployeeProjectData.DepartmentID = lDepartment.DepartmentID;

            }
            // Only creation audit fields are set on the record itself; its last-modified fields
            // stay unset.
            lEmployeeProjectData.CreatedByID = aEnvironment.CurrentUserId;
            lEmployeeProjectData.CreationDate = DateTime.Now;
            // Every added record gets a fresh Guid; the input's Guid is ignored.
            lEmployeeProjectData.Guid = Guid.NewGuid();

            lEmployeeProjectData.ProjectID = aNewEmployeeProjectData.ProjectID;

            lEmployeeProjectData.CompanyProjectDataID = aNewEmployeeProjectData.CompanyProjectDataID;

            lEmployeeProjectData.EmployeeShort = aNewEmployeeProjectData.EmployeeShort;
            lEmployeeProjectData.EmployeeFirstName = aNewEmployeeProjectData.EmployeeFirstName;
            lEmployeeProjectData.EmployeeLastName = aNewEmployeeProjectData.EmployeeLastName;
            lEmployeeProjectData.EmployeeAbbreviation = aNewEmployeeProjectData.EmployeeAbbreviation;
            lEmployeeProjectData.EmployeeGender = aNewEmployeeProjectData.EmployeeGender;
            lEmployeeProjectData.EmployeeTitle = aNewEmployeeProjectData.EmployeeTitle;
            lEmployeeProjectData.EmployeePostTitle = aNewEmployeeProjectData.EmployeePostTitle;
            lEmployeeProjectData.EmployeeTitleIntern = aNewEmployeeProjectData.EmployeeTitleIntern;

            // The UseStandard flags are copied before the child sections, because the functions,
            // mail address and telephone sections below are skipped when their flag is set.
            lEmployeeProjectData.UseStandardEmployeeShort = aNewEmployeeProjectData.UseStandardEmployeeShort;
            lEmployeeProjectData.UseStandardEmployeeFirstName = aNewEmployeeProjectData.UseStandardEmployeeFirstName;
            lEmployeeProjectData.UseStandardEmployeeLastName = aNewEmployeeProjectData.UseStandardEmployeeLastName;
            lEmployeeProjectData.UseStandardEmployeeAbbreviation = aNewEmployeeProjectData.UseStandardEmployeeAbbreviation;
            lEmployeeProjectData.UseStandardEmployeeGender = aNewEmployeeProjectData.UseStandardEmployeeGender;
            lEmployeeProjectData.UseStandardEmployeeTitle = aNewEmployeeProjectData.UseStandardEmployeeTitle;
            lEmployeeProjectData.UseStandardEmployeeTitleIntern = aNewEmployeeProjectData.UseStandardEmployeeTitleIntern;
            lEmployeeProjectData.UseStandardCompanyDepartment = aNewEmployeeProjectData.UseStandardCompanyDepartment;
            lEmployeeProjectData.UseStandardEmployeeImage = aNewEmployeeProjectData.UseStandardEmployeeImage;
            lEmployeeProjectData.UseStandardEmployeeFunctions = aNewEmployeeProjectData.UseStandardEmployeeFunctions;
            lEmployeeProjectData.UseStandardEmployeeMailAddresses = aNewEmployeeProjectData.UseStandardEmployeeMailAddresses;
            lEmployeeProjectData.UseStandardEmployeeTelephones = aNewEmployeeProjectData.UseStandardEmployeeTelephones;

            // Only the image bytes are copied into a new BinaryImage row. That row is saved first,
            // on its own, so its generated ID can be stored on the record.
            if (aNewEmployeeProjectData.BinaryImage != null)
            {
                var lBinaryImage = new BinaryImage()
                {
                    CreatedBy = null,
                    CreatedByID = aEnvironment.CurrentUserId,
                    CreationDate = DateTime.Now,
                    LastModifiedBy = null,
                    LastModifiedByID = aEnvironment.CurrentUserId,
                    OriginalImage = aNewEmployeeProjectData.BinaryImage.OriginalImage
                };

                aDbContext.BinaryImages.Add(lBinaryImage);

                try
                {
                    // SaveChanges commits everything pending in the context, not only the image,
                    // and it finishes before the record itself is added.
                    aDbContext.SaveChanges();
                    lEmployeeProjectData.BinaryImageID = lBinaryImage.BinaryImageID;
                }

                catch (Exception lException)
                {
                    // On failure the record is never added. The method logs the error and returns
                    // false, the exception text and 0 as the ID.
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerEmployeeProjectData), $"AddEmployeeProjectData: Error while saving employee image to the database!", lException);

                    return new Tuple<bool, string, int>(false, $"Unable to save image for employee to the database! {lException}", 0);
                }
            }

            // Project-specific functions are only copied when standard functions are not used and
            // the input brings at least one.
            if (!lEmployeeProjectData.UseStandardEmployeeFunctions
                    && aNewEmployeeProjectData.EmployeeProjectDataFunctions != null
                    && aNewEmployeeProjectData.EmployeeProjectDataFunctions.Any())
            {
                foreach (EmployeeFunction lNewProjectEmployeeFunction in aNewEmployeeProjectData.EmployeeProjectDataFunctions)
                {
                    // A positive FunctionID links an existing function by key. Otherwise an
                    // attached Function object is linked through the navigation. Entries with
                    // neither are skipped.
                    if (lNewProjectEmployeeFunction.FunctionID > 0)
                    {
                        EmployeeFunction lEmployeeFunction = new EmployeeFunction()
                        {
                            CreatedByID = aEnvironment.CurrentUserId,
                            CreationDate = DateTime.Now,
                            LastModifiedByID = aEnvironment.CurrentUserId,
                            LastModifiedDate = DateTime.Now,

                            FunctionID = lNewProjectEmployeeFunction.FunctionID,
                            IsDefault = lNewProjectEmployeeFunction.IsDefault
                        };

                        lEmployeeProjectData.EmployeeProjectDataFunctions.Add(lEmployeeFunction);
                    }
                    else if (lNewProjectEmployeeFunction.Function != null)
                    {
                        EmployeeFunction lEmployeeFunction = new EmployeeFunction()
                        {
                            CreatedByID = aEnvironment.CurrentUserId,
                            CreationDate = DateTime.Now,
                            LastModifiedByID = aEnvironment.CurrentUserId,
                            LastModifiedDate = DateTime.Now,

                            Function = lNewProjectEmployeeFunction.Function,
                            IsDefault = lNewProjectEmployeeFunction.IsDefault
                        };

                        lEmployeeProjectData.EmployeeProjectDataFunctions.Add(lEmployeeFunction);
                    }
                }
                // Every input entry can be skipped, so the count check guards Last(), which throws
                // on an empty collection.
                if (lEmployeeProjectData.EmployeeProjectDataFunctions.Count > 0)
                {
                    // At least one default is ensured, though several are not reduced to one. When
                    // no copied function is default, the last one added becomes default: three
                    // functions with none default leave the third marked, while two defaults stay
                    // two.
                    if (!lEmployeeProjectData.EmployeeProjectDataFunctions.Any(ef => ef.IsDefault))
                    {
                        lEmployeeProjectData.EmployeeProjectDataFunctions.Last().IsDefault = true;
                    }

                }

            }

            // Mail addresses are copied under the same flag-and-non-empty rule as functions. No
            // entry is skipped here, so the collection holds at least one item when Last() runs
            // below.
            if (!lEmployeeProjectData.UseStandardEmployeeMailAddresses
                && aNewEmployeeProjectData.EmployeeProjectDataMailAddresses != null
                && aNewEmployeeProjectData.EmployeeProjectDataMailAddresses.Any())
            {
                foreach (EmployeeProjectDataMailAddress lNewEmployeeMailAddress in aNewEmployeeProjectData.EmployeeProjectDataMailAddresses)
                {
                    // The input's Comment is not copied; every new address starts with an empty
                    // comment.
                    var lEmployeeMailAddress = new EmployeeProjectDataMailAddress
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,

                        Type = lNewEmployeeMailAddress.Type,
                        Address = lNewEmployeeMailAddress.Address,
                        Comment = "",
                        IsDefault = lNewEmployeeMailAddress.IsDefault,
                    };

                    lEmployeeProjectData.EmployeeProjectDataMailAddresses.Add(lEmployeeMailAddress);
                }

                // Same default rule as for functions: the last address becomes default when the
                // input marks none.
                if (!lEmployeeProjectData.EmployeeProjectDataMailAddresses.Any(ef => ef.IsDefault))
                {
                    lEmployeeProjectData.EmployeeProjectDataMailAddresses.Last().IsDefault = true;
                }

            }

            // Telephones follow the mail address steps. They are copied only when the standard set
            // is not used, Comment is reset to empty, and the last one becomes default if none is.
            if (!lEmployeeProjectData.UseStandardEmployeeTelephones
                && aNewEmployeeProjectData.EmployeeProjectDataTelephones != null
                && aNewEmployeeProjectData.EmployeeProjectDataTelephones.Any())
            {
                foreach (EmployeeProjectDataTelephone lNewEmployeeTelephones in aNewEmployeeProjectData.EmployeeProjectDataTelephones)
                {
                    var lEmployeeTelephones = new EmployeeProjectDataTelephone
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,

                        Type = lNewEmployeeTelephones.Type,
                        Number = lNewEmployeeTelephones.Number,
                        Comment = "",
                        IsDefault = lNewEmployeeTelephones.IsDefault,
                    };

                    lEmployeeProjectData.EmployeeProjectDataTelephones.Add(lEmployeeTelephones);
                }
                if (!lEmployeeProjectData.EmployeeProjectDataTelephones.Any(ef => ef.IsDefault))
                {
                    lEmployeeProjectData.EmployeeProjectDataTelephones.Last().IsDefault = true;
                }
            }

            // Attribute values are copied whatever the UseStandard flags say.
            if (aNewEmployeeProjectData.EmployeeProjectDataAttributeValues != null && aNewEmployeeProjectData.EmployeeProjectDataAttributeValues.Any())
            {
                foreach (EmployeeAttributeValue lNewEmployeeAttributeValue in aNewEmployeeProjectData.EmployeeProjectDataAttributeValues)
                {
                    // Each copy is bound to the new record through the EmployeeProjectData
                    // navigation, with the Employee link and both foreign keys null, so it belongs
                    // to the project record and not to the base employee. When the input's
                    // AttributeID is 0 or negative, the ID is taken from the attached Attribute,
                    // which must then be set.
                    var lEmployeeAttribute = new EmployeeAttributeValue { CreatedByID = aEnvironment.CurrentUserId,
                                                                            CreationDate = DateTime.Now,
                                                                            LastModifiedByID = aEnvironment.CurrentUserId,
                                                                            LastModifiedDate = DateTime.Now,
                                                                            Attribute = lNewEmployeeAttributeValue.Attribute,
                                                                            AttributeID = lNewEmployeeAttributeValue.AttributeID > 0 ? lNewEmployeeAttributeValue.AttributeID : lNewEmployeeAttributeValue.Attribute.AttributeID,
                                                                            Value = lNewEmployeeAttributeValue.Value,
                                                                            EmployeeProjectDataID = null,
                                                                            Employee = null,
                                                                            EmployeeProjectData = lEmployeeProjectData,
                                                                            EmployeeID = null
                    };

                    lEmployeeProjectData.EmployeeProjectDataAttributeValues.Add(lEmployeeAttribute);
                }
            }

            // Option IDs are resolved after all attribute values are attached and before the save,
            // because the helper reads them from the new record's collection.
            DoAttributeStuffOnCreateAndUpdate(aDbContext, lEmployeeProjectData);

            try
            {
                // Adding the record also adds the child rows attached to its collections, so the
                // single SaveChanges inserts them together.
                aDbContext.EmployeeProjectData.Add(lEmployeeProjectData);
                aDbContext.SaveChanges();
            }

            catch (Exception lException)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerEmployeeProjectData), $"AddEmployeeProjectData: Error while adding project-based employee to the database!", lException);

                // The message carries the full exception text, and the ID is 0 on any failure.
                return new Tuple<bool, string, int>(false, $"Unable to add project-based employee to the database! {lException}", 0);
            }

            // EmployeeProjectDataID is read after SaveChanges, so the key written back by the save
            // is what gets returned.
            return new Tuple<bool, string, int>(true, "Operation successful", lEmployeeProjectData.EmployeeProjectDataID);
        }

        #endregion

        #region + DELETE +

        /// <summary>
        /// Deletes the given <see cref="EmployeeProjectData"/> from the database.
        /// </summary>
        /// <param name="aPhenixEnvironment">The current environment to work with.</param>
        /// <param name="aContext">The database context to work with.</param>
        /// <param name="aEmployeeProjectData">The <see cref="EmployeeProjectData"/> to delete.</param>
        /// <returns>Whether the <see cref="EmployeeProjectData"/> has been deleted successfully.</returns>
        public static bool DeleteEmployeeProjectData(CurrentUserEnvironment aPhenixEnvironment, Entities aContext, EmployeeProjectData aEmployeeProjectData)
        {
            //These two needs always a reset if an employee gets deleted
            //Since no employee could get deleted without related entities warning all objects still in scope gets refreshed after Deleting the employee
            return XControllerDelete.DeleteEntity(aPhenixEnvironment, aEmployeeProjectData, aContext, true, true, false);
        }

        #endregion

        #region + REST

        /// <summary>
        /// Checks whether no <see cref="ParticipantMailingItem"/> or <see cref="InvolvedEntity"/> or <see cref="Report"/> or <see cref="AgendaProjectData"/> or <see cref="TaskItemInvolved"/> is related to the given <see cref="EmployeeProjectData"/>.
        /// </summary>
        /// <param name="aContext">The database context to work with.</param>
        /// <param name="aEmployeeProjectDataID">The related <see cref="EmployeeProjectData.EmployeeProjectDataID"/> to check the usage for.</param>
        /// <returns>Whether no <see cref="ParticipantMailingItem"/> or <see cref="InvolvedEntity"/> or <see cref="Report"/> or <see cref="AgendaProjectData"/> or <see cref="TaskItemInvolved"/> is related to the given <see cref="EmployeeProjectData"/>.</returns>
        public static bool IsEmployeeInUse(Entities aContext, int aEmployeeProjectDataID)
        {
            // The flag starts true and any of the five checks can clear it. All five queries run
            // even after one has matched.
            bool lEmployeeIsUnused = true;

            // Every check ignores soft-deleted rows, so only references with IsDeleted false
            // count.
            if (aContext.ParticipantMailingItems.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
            {
                lEmployeeIsUnused = false;
            }

            if (aContext.InvolvedEntities.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
            {
                lEmployeeIsUnused = false;
            }

            // A report counts when the ID appears in any of five role columns. For example, a
            // non-deleted report whose MeetingLeaderID equals the ID makes the method return
            // false.
            if (aContext.Reports.Any(s => (s.AuthorID == aEmployeeProjectDataID
                                           || s.MeetingLeaderID == aEmployeeProjectDataID
                                           || s.ITAuthorID == aEmployeeProjectDataID
                                           || s.ITReleasedByID == aEmployeeProjectDataID
                                           || s.ITSentByID == aEmployeeProjectDataID
                                          ) && !s.IsDeleted))
            {
                lEmployeeIsUnused = false;
            }

            if (aContext.AgendaProjectDatas.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
            {
                lEmployeeIsUnused = false;
            }

            if (aContext.TaskInvolveds.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
            {
                lEmployeeIsUnused = false;
            }

            // True means no active row references the record; false means at least one does.
            return lEmployeeIsUnused;
        }

        #endregion

        #region + UPDATE +

        /// <summary>
        /// Updates the <see cref="EmployeeProjectData"/> in the database.
        /// </summary>
        /// <param name="aEnvironment">The current environment to work with.</param>
        /// <param name="aDbContext">The database context to work with.</param>
        /// <param name="aProject">The <see cref="Project"/> where the <see cref="Employee"/> should be updated.</param>
        /// <param name="aProjectEmployeeIdToUpdate">The related <see cref="EmployeeProjectData.EmployeeProjectDataID"/> to update the <see cref="Employee"/> for.</param>
        /// <param name="aNewEmployeeProjectData">The project based <see cref="Employee"/> to update.</param>
        /// <returns>Whether the project based <see cref="Employee"/> has been updated successfully.</returns>
        public static Tuple<bool, string> UpdateEmployeeProjectData(CurrentUserEnvironment aEnvironment, Entities aDbContext, Project aProject, int aProjectEmployeeIdToUpdate, EmployeeProjectData aNewEmployeeProjectData)
        {
            // The default department is read first so the same department rule as in Add can be
            // applied to the loaded record.
            Department lDepartment = Department.GetDefaultDepartment(aDbContext);
            // LoadEmployeeProjectData brings the record and its child collections into this
            // context as tracked entities, and every change below edits those instances. The
            // project is only used for the display-format setting read during the load.
            EmployeeProjectData lEmployeeProjectData = LoadEmployeeProjectData(aDbContext, aProject, aProjectEmployeeIdToUpdate);

            // An unknown ID ends the update before anything is changed.
            if (lEmployeeProjectData == null)
            {
                return new Tuple<bool, string>(false, $"Unable to find project-based employee with ID {aProjectEmployeeIdToUpdate}!");
            }

            if (aNewEmployeeProjectData.DepartmentID != lDepartment.DepartmentID && aNewEmployeeProjectData.DepartmentID > 0)
            {
                lEmployeeProjectData.DepartmentID = aNewEmployeeProjectData.DepartmentID;
            }
            else
            {
                lEmployeeProjectData.Department = lDepartment;
                lEmployeeProjectData.DepartmentID = lDepartment.DepartmentID;
            }

            // Unlike Add, the Guid comes from the input, and only last-modified audit fields are
            // stamped. Creation fields keep their stored values.
            lEmployeeProjectData.Guid = aNewEmployeeProjectData.Guid;
            lEmployeeProjectData.LastModifiedByID = aEnvironment.CurrentUserId;
            lEmployeeProjectData.LastModifiedDate = DateTime.Now;

            lEmployeeProjectData.ProjectID = aNewEmployeeProjectData.ProjectID;

            lEmployeeProjectData.CompanyProjectDataID = aNewEmployeeProjectData.CompanyProjectDataID;

            lEmployeeProjectData.EmployeeShort = aNewEmployeeProjectData.EmployeeShort;
            lEmployeeProjectData.EmployeeFirstName = aNewEmployeeProjectData.EmployeeFirstName;
            lEmployeeProjectData.EmployeeLastName = aNewEmployeeProjectData.EmployeeLastName;
            lEmployeeProjectData.EmployeeAbbreviation = aNewEmployeeProjectData.EmployeeAbbreviation;
            lEmployeeProjectData.EmployeeGender = aNewEmployeeProjectData.EmployeeGender;
            lEmployeeProjectData.EmployeeTitle = aNewEmployeeProjectData.EmployeeTitle;
            lEmployeeProjectData.EmployeePostTitle = aNewEmployeeProjectData.EmployeePostTitle;
            lEmployeeProjectData.EmployeeTitleIntern = aNewEmployeeProjectData.EmployeeTitleIntern;

            lEmployeeProjectData.UseStandardEmployeeShort = aNewEmployeeProjectData.UseStandardEmployeeShort;
            lEmployeeProjectData.UseStandardEmployeeFirstName = aNewEmployeeProjectData.UseStandardEmployeeFirstName;
            lEmployeeProjectData.UseStandardEmployeeLastName = aNewEmployeeProjectData.UseStandardEmployeeLastName;
            lEmployeeProjectData.UseStandardEmployeeAbbreviation = aNewEmployeeProjectData.UseStandardEmployeeAbbreviation;
            lEmployeeProjectData.UseStandardEmployeeGender = aNewEmployeeProjectData.UseStandardEmployeeGender;
            lEmployeeProjectData.UseStandardEmployeeTitle = aNewEmployeeProjectData.UseStandardEmployeeTitle;
            lEmployeeProjectData.UseStandardEmployeeTitleIntern = aNewEmployeeProjectData.UseStandardEmployeeTitleIntern;
            lEmployeeProjectData.UseStandardCompanyDepartment = aNewEmployeeProjectData.UseStandardCompanyDepartment;
            lEmployeeProjectData.UseStandardEmployeeImage = aNewEmployeeProjectData.UseStandardEmployeeImage;
            lEmployeeProjectData.UseStandardEmployeeFunctions = aNewEmployeeProjectData.UseStandardEmployeeFunctions;
            lEmployeeProjectData.UseStandardEmployeeMailAddresses = aNewEmployeeProjectData.UseStandardEmployeeMailAddresses;
            lEmployeeProjectData.UseStandardEmployeeTelephones = aNewEmployeeProjectData.UseStandardEmployeeTelephones;


            //Checks if the image is standard and the imageid is not the same as the one from employee
            if ((lEmployeeProjectData.UseStandardEmployeeImage
                   && lEmployeeProjectData.Employee?.EmployeeImageID != null
                     && lEmployeeProjectData.BinaryImageID != null
                     && lEmployeeProjectData.Employee.EmployeeImageID != lEmployeeProjectData.BinaryImageID)
                     //The image id has been deleted => The new one is either null or <= 0
                    || (aNewEmployeeProjectData.BinaryImageID == null || aNewEmployeeProjectData.BinaryImageID < 1))
            {
                // This branch runs in two cases. In the first, the record uses the standard image
                // while holding its own image whose ID differs from the base employee's. In the
                // second, the input carries no image ID (null or below 1). Either way the record's
                // current image row is removed if Find locates it.
                var lBinaryImageToDelete = aDbContext.BinaryImages.Find(lEmployeeProjectData.BinaryImageID);
                if (lBinaryImageToDelete != null)
                {
                    aDbContext.BinaryImages.Remove(lBinaryImageToDelete);
                }

                // Only with the standard image is the record pointed at the base employee's image
                // ID. A missing Employee makes that ID null.
                if (lEmployeeProjectData.UseStandardEmployeeImage)
                {
                    lEmployeeProjectData.BinaryImageID = lEmployeeProjectData.Employee?.EmployeeImageID;
                }
            }
            else if (lEmployeeProjectData.BinaryImageID != aNewEmployeeProjectData.BinaryImageID)
            {
                // Reached when the input has a positive image ID that differs from the stored one.
                // The old row is removed and a new row with the input's bytes is inserted, so the
                // record gets a newly generated ID rather than the input's. For example, stored 12
                // and input 15 removes row 12 and inserts a copy of the bytes. The input's
                // BinaryImage must be set on this path.
                var lBinaryImageToDelete = aDbContext.BinaryImages.Find(lEmployeeProjectData.BinaryImageID);
                if (lBinaryImageToDelete != null)
                {
                    aDbContext.BinaryImages.Remove(lBinaryImageToDelete);
                }

                var lBinaryImage = new BinaryImage()
                {
                    CreatedBy = null,
                    CreatedByID = aEnvironment.CurrentUserId,
                    CreationDate = DateTime.Now,
                    LastModifiedBy = null,
                    LastModifiedByID = aEnvironment.CurrentUserId,
                    OriginalImage = aNewEmployeeProjectData.BinaryImage.OriginalImage
                };

                aDbContext.BinaryImages.Add(lBinaryImage);

                try
                {
                    // SaveChanges commits all pending changes in the context, including the field
                    // edits above and the removal of the old image, before any collection is
                    // reconciled.
                    aDbContext.SaveChanges();
                    lEmployeeProjectData.BinaryImageID = lBinaryImage.BinaryImageID;

                }

                catch (Exception lException)
                {
                    // A failure here returns before any function, mail address or telephone change
                    // is made.
                    aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerEmployeeProjectData), $"UpdateEmployeeProjectData: Error while saving new project-employee image to the database!", lException);

                    return new Tuple<bool, string>(false, $"Unable to save new image for project-based employee to the database! {lException}");
                }
            }

            // With standard functions, every project-specific function row of this record is
            // queried from the database and deleted.
            if (lEmployeeProjectData.UseStandardEmployeeFunctions)
            {
                List<EmployeeFunction> lFunctionsToDelete = aDbContext.EmployeeFunctions.Where(t => t.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID)
                                                   .Include(s => s.Function)
                                                   .ToList();

                XControllerDelete.DeleteEntities(aEnvironment, lFunctionsToDelete, aDbContext, true, false);
            }
            else
            {
                //Functions with id = 0 were not in the database yet, since they were just created together with the project-based employee
                aDbContext.EmployeeFunctions.AddRange(aNewEmployeeProjectData.EmployeeFunctions.Where(d => d.EmployeeFunctionID == 0));

                //All functions that are in the database but not in the new employee-function-collections needs to be removed
                List<EmployeeFunction> lFunctionsToDelete = lEmployeeProjectData.EmployeeFunctions.Where(d => !aNewEmployeeProjectData.EmployeeFunctions.Any(p => d.EmployeeFunctionID == p.EmployeeFunctionID)).ToList();

                // The delete list holds the record's loaded EmployeeFunctions whose ID matches no
                // entry in the input's EmployeeFunctions. Inputs with ID 0 never match a stored
                // row, so they cannot keep one alive.
                if (lFunctionsToDelete != null && lFunctionsToDelete.Count() > 0)
                {
                    XControllerDelete.DeleteEntities(aEnvironment, lFunctionsToDelete, aDbContext, true, false);
                }

                //Edit/Add all new ones
                foreach (EmployeeFunction lEmployeeFunction in lEmployeeProjectData.EmployeeProjectDataFunctions.Where(s => !lFunctionsToDelete.Any(f => f.EmployeeFunctionID == s.EmployeeFunctionID)))
                {
                    // Marking the Function Unchanged stops the context from inserting or updating
                    // the linked function row, so only the link row is written.
                    if (lEmployeeFunction.Function != null)
                    {
                        aDbContext.Entry(lEmployeeFunction.Function).State = EntityState.Unchanged;
                    }

                    // A positive ID means the row exists; it gets last-modified stamps and the
                    // Modified state. ID 0 means a new row; it gets creation stamps and the Added
                    // state.
                    if (lEmployeeFunction.EmployeeFunctionID > 0)
                    {
                        lEmployeeFunction.LastModifiedDate = DateTime.Now;
                        lEmployeeFunction.LastModifiedByID = aEnvironment.CurrentUserId;
                        aDbContext.Entry(lEmployeeFunction).State = EntityState.Modified;
                    }
                    else
                    {
                        lEmployeeFunction.CreationDate = DateTime.Now;
                        lEmployeeFunction.CreatedByID = aEnvironment.CurrentUserId;
                        aDbContext.Entry(lEmployeeFunction).State = EntityState.Added;
                    }
                }
            }

            #region + MAIL +

            // With the standard set, every stored project mail address of this record is deleted.
            // Otherwise the stored set is reconciled with the input by ID.
            if (lEmployeeProjectData.UseStandardEmployeeMailAddresses)
            {
                IEnumerable<EmployeeProjectDataMailAddress> lMailAddressesToDelete = aDbContext.EmployeeProjectDataMailAddresses.Where(t => t.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID)
                                                                                                .ToList();

                XControllerDelete.DeleteEntities(aEnvironment, lMailAddressesToDelete, aDbContext, true, false);
            }
            else
            {
                // The foreign key is stamped on every incoming address first, so new addresses are
                // linked to this record when they are added.
                aNewEmployeeProjectData.EmployeeProjectDataMailAddresses.ForEach(em => em.EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID);

                //All mails that are in the database but not in the new mail-collections needs to be removed
                var lMailAddressesToDelete = lEmployeeProjectData.EmployeeProjectDataMailAddresses.Where(d => !aNewEmployeeProjectData.EmployeeProjectDataMailAddresses.Any(p => d.EmployeeProjectDataMailAddressID == p.EmployeeProjectDataMailAddressID)).ToList();

                // For example, with stored addresses 3 and 4 and an input of 4 plus a new one with
                // ID 0: 3 is deleted, 4 is updated below and the new one is inserted.
                XControllerDelete.DeleteEntities(aEnvironment, lMailAddressesToDelete, aDbContext, true, false);

                foreach (EmployeeProjectDataMailAddress lEmployeeMailAddress in aNewEmployeeProjectData.EmployeeProjectDataMailAddresses)
                {
                    // An existing address is updated by copying the input's fields onto the
                    // tracked instance with the same ID, not by attaching the input object. Unlike
                    // Add, Comment is taken from the input here. The ID must belong to this
                    // record's loaded addresses.
                    if (lEmployeeMailAddress.EmployeeProjectDataMailAddressID > 0)
                    {
                        EmployeeProjectDataMailAddress lEmployeeMailAddressInDatabase = lEmployeeProjectData.EmployeeProjectDataMailAddresses.FirstOrDefault(d => d.EmployeeProjectDataMailAddressID == lEmployeeMailAddress.EmployeeProjectDataMailAddressID);
                        lEmployeeMailAddressInDatabase.Address = lEmployeeMailAddress.Address;
                        lEmployeeMailAddressInDatabase.Type = lEmployeeMailAddress.Type;
                        lEmployeeMailAddressInDatabase.Comment = lEmployeeMailAddress.Comment;
                        lEmployeeMailAddressInDatabase.IsDefault = lEmployeeMailAddress.IsDefault;
                        lEmployeeMailAddressInDatabase.LastModifiedByID = aEnvironment.CurrentUserId;
                        lEmployeeMailAddressInDatabase.LastModifiedDate = DateTime.Now;

                        aDbContext.Entry(lEmployeeMailAddressInDatabase).State = System.Data.Entity.EntityState.Modified;
                    }
                    else
                    {
                        // A new address keeps the input object itself and gets creation stamps
                        // before it is added to the context.
                        lEmployeeMailAddress.CreatedByID = aEnvironment.CurrentUserId;
                        lEmployeeMailAddress.CreationDate = DateTime.Now;
                        aDbContext.EmployeeProjectDataMailAddresses.Add(lEmployeeMailAddress);

                        aDbContext.Entry(lEmployeeMailAddress).State = System.Data.Entity.EntityState.Added;
                    }
                }
            }

            #endregion

            #region + TELEPHONE +

            // Telephones follow the same reconcile-by-ID steps as mail addresses, with Number in
            // place of Address.
            if (lEmployeeProjectData.UseStandardEmployeeTelephones)
            {
                IEnumerable<EmployeeProjectDataTelephone> lTelephonesToDelete = aDbContext.EmployeeProjectDataTelephones.Where(t => t.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID)
                                                                                                .ToList();

                XControllerDelete.DeleteEntities(aEnvironment, lTelephonesToDelete, aDbContext, true, false);
            }
            else
            {
                aNewEmployeeProjectData.EmployeeProjectDataTelephones.ForEach(em => em.EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID);

                //All telephones that are in the database but not in the new telephone-collections needs to be removed
                var lTelephonesToDelete = lEmployeeProjectData.EmployeeProjectDataTelephones.Where(d => !aNewEmployeeProjectData.EmployeeProjectDataTelephones.Any(p => d.EmployeeProjectDataTelephoneID == p.EmployeeProjectDataTelephoneID)).ToList();

                XControllerDelete.DeleteEntities(aEnvironment, lTelephonesToDelete, aDbContext, true, false);

                foreach (EmployeeProjectDataTelephone lEmployeeTelephones in aNewEmployeeProjectData.EmployeeProjectDataTelephones)
                {
                    if (lEmployeeTelephones.EmployeeProjectDataTelephoneID > 0)
                    {
                        // The stored telephone is matched by ID within the collection loaded by
                        // LoadEmployeeProjectData, so an input ID above 0 must belong to this
                        // record.
                        EmployeeProjectDataTelephone lEmployeeTelephonesInDatabase = lEmployeeProjectData.EmployeeProjectDataTelephones.FirstOrDefault(d => d.EmployeeProjectDataTelephoneID == lEmployeeTelephones.EmployeeProjectDataTelephoneID);
                        lEmployeeTelephonesInDatabase.Number = lEmployeeTelephones.Number;
                        lEmployeeTelephonesInDatabase.Type = lEmployeeTelephones.Type;
                        lEmployeeTelephonesInDatabase.Comment = lEmployeeTelephones.Comment;
                        lEmployeeTelephonesInDatabase.IsDefault = lEmployeeTelephones.IsDefault;
                        lEmployeeTelephonesInDatabase.LastModifiedByID = aEnvironment.CurrentUserId;
                        lEmployeeTelephonesInDatabase.LastModifiedDate = DateTime.Now;

                        aDbContext.Entry(lEmployeeTelephonesInDatabase).State = System.Data.Entity.EntityState.Modified;
                    }
                    else
                    {
                        lEmployeeTelephones.CreatedByID = aEnvironment.CurrentUserId;
                        lEmployeeTelephones.CreationDate = DateTime.Now;
                        aDbContext.EmployeeProjectDataTelephones.Add(lEmployeeTelephones);

                        aDbContext.Entry(lEmployeeTelephones).State = System.Data.Entity.EntityState.Added;
                    }
                }
            }

            #endregion

            try
            {
                // Marking the root Modified makes all of its columns written. This SaveChanges
                // commits the deletions, inserts and updates queued above in one call.
                aDbContext.Entry(lEmployeeProjectData).State = System.Data.Entity.EntityState.Modified;
                aDbContext.SaveChanges();
            }

            catch (Exception lException)
            {
                aEnvironment.Log(ErrorLogLevel.ERROR, nameof(XControllerEmployeeProjectData), $"UpdateEmployeeProjectData: Error while saving changes!", lException);

                // Image changes saved earlier stay committed when this save fails. The message
                // names the ID and carries the exception text.
                return new Tuple<bool, string>(false, $"Unable to save updated project-based employee with ID {aProjectEmployeeIdToUpdate} to the database! {lException}");
            }

            return new Tuple<bool, string>(true, "Operation successful");
        }

        private static void DoAttributeStuffOnCreateAndUpdate(Entities aDbContext, EmployeeProjectData aEmployee)
        {
            // Works on the record's attribute values in memory. Add calls it before the first
            // save, so the values are not yet in the database.
            foreach (EmployeeAttributeValue eav in aEmployee.EmployeeProjectDataAttributeValues)
            {
                // Each value's Attribute is reloaded with its options by AttributeID, one query
                // per value. The ID must match a stored attribute.
                Attribute lAttribute = aDbContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == eav.AttributeID);

                // Only EditableList, None and Pair attributes store an option reference. Values of
                // other data types keep their AttributeOptionID as it is.
                if (lAttribute.AttributeDataType == AttributeDataType.EditableList || lAttribute.AttributeDataType == AttributeDataType.None || lAttribute.AttributeDataType == AttributeDataType.Pair)
                {
                    // Value is parsed as an option ID and kept only if it is one of this
                    // attribute's options. For example, Value "17" with options 15 and 17 sets 17,
                    // while "99" or non-numeric text sets null.
                    if (int.TryParse(eav.Value, out int lOptionId) && lAttribute.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
                    {
                        eav.AttributeOptionID = lOptionId;
                    }
                    else
                    {
                        eav.AttributeOptionID = null;
                    }
                }
            }
        }

        #endregion
    }
}
