using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DevExpress.Mvvm.Native;
using Newtonsoft.Json.Linq;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Static helpers with no state of their own. Because SaveChanges writes everything the context
    /// tracks, any changes a caller has pending in the same context are saved together with the
    /// work done here.
    /// </summary>
    public static class XControllerCompanyProjectData
    {
        /// <summary>
        /// Returns null when no row has the given ID. Otherwise it returns a tracked entity whose
        /// navigation properties are filled by explicit loads. Rows loaded by separate queries are
        /// joined to their parents by the context's relationship fix-up.
        /// </summary>
        public static CompanyProjectData LoadCompanyProjectData(Entities aDbContext, int aCompanyProjectDataId)
        {
            // The Include path pulls each attribute value together with its Attribute and that
            // attribute's AttributeOptions in the same query. Matching on the ID yields at most
            // one record.
            CompanyProjectData lCompanyProjectData = aDbContext.CompanyProjectData.Where(x => x.CompanyProjectDataID == aCompanyProjectDataId)
                .Include(x => x.CompanyProjectDataAttributeValues.Select(z => z.Attribute.AttributeOptions))
                .FirstOrDefault();

            // UpdateCompanyProjectData depends on this null to report an unknown ID.
            if (lCompanyProjectData == null) return null;

            // The Company reference must be loaded here because the early return further down
            // checks it for null.
            aDbContext.Entry(lCompanyProjectData).Reference(cpd => cpd.Company).Load();

            // CompanyID is nullable. A record with no company skips this query, since no company
            // attribute values can exist for it.
            if (lCompanyProjectData.CompanyID != null)
            {
                // Load returns nothing. The company's attribute values, with their attributes and
                // options, are placed in the context and reach the company through fix-up.
                aDbContext.CompanyAttributeValues.Where(cpd => cpd.CompanyID == lCompanyProjectData.CompanyID)
                .Include(x => x.Attribute.AttributeOptions).Load();
            }

            aDbContext.Entry(lCompanyProjectData).Reference(cpd => cpd.MotherCompany).Load();
            aDbContext.Entry(lCompanyProjectData).Reference(cpd => cpd.CompanyImage).Load();

            // Only function rows that are not flagged IsDeleted and belong to this record are
            // loaded, each with its Function. Soft-deleted rows stay out of the context.
            aDbContext.CompanyFunctions.Where(cpd => !cpd.IsDeleted && cpd.CompanyProjectDataID == lCompanyProjectData.CompanyProjectDataID).Include(cf => cf.Function).Load();
            // Project-level mail addresses, telephones, departments and employee project data are
            // loaded next. The update method compares these collections against the incoming data.
            aDbContext.Entry(lCompanyProjectData).Collection(cpd => cpd.CompanyProjectDataMailAddresses).Load();
            aDbContext.Entry(lCompanyProjectData).Collection(cpd => cpd.CompanyProjectDataTelephones).Load();
            aDbContext.Entry(lCompanyProjectData).Collection(cpd => cpd.Departments).Load();
            aDbContext.Entry(lCompanyProjectData).Collection(cpd => cpd.EmployeeProjectData).Load();

            // Without a linked company the method ends here, and only project-level data is
            // loaded.
            if (lCompanyProjectData.Company == null) return lCompanyProjectData;
            // The company's own addresses, telephones and departments are loaded so that callers
            // can show or compare the standard values behind each UseStandard flag.
            aDbContext.Entry(lCompanyProjectData.Company).Collection(cpd => cpd.CompanyMailAddresses).Load();
            aDbContext.Entry(lCompanyProjectData.Company).Collection(cpd => cpd.CompanyTelephones).Load();
            aDbContext.Entry(lCompanyProjectData.Company).Collection(cpd => cpd.Departments).Load();

            aDbContext.Entry(lCompanyProjectData.Company).Reference(cpd => cpd.CompanyImage).Load();

            aDbContext.Entry(lCompanyProjectData.Company).Reference(cpd => cpd.MotherCompany).Load();
            // Loads the company's function rows, then each row's Function with one query per row.
            // A company with five functions therefore costs five extra round trips.
            aDbContext.Entry(lCompanyProjectData.Company).Collection(cpd => cpd.CompanyFunctions).Load();
            foreach (CompanyFunction function in lCompanyProjectData.Company.CompanyFunctions)
            {
                aDbContext.Entry(function).Reference(cpd => cpd.Function).Load();
            }

            // Loads the company's attribute values as a collection. Values already fetched by the
            // earlier query keep the Attribute and options loaded with them.
            aDbContext.Entry(lCompanyProjectData.Company).Collection(cpd => cpd.CompanyAttributeValues).Load();

            return lCompanyProjectData;
        }

        /// <summary>
        /// Adds project-based company option to the database. 
        /// </summary>
        /// <param name="aEnvironment">active user</param>
        /// <param name="aDbContext">database context</param>
        /// <param name="aDataToAdd">Data of company setting to save</param>
        /// <returns>Validation result as a tuple</returns>
        public static Tuple<bool, string, int> AddCompanyProjectData(CurrentUserEnvironment aEnvironment, Entities aDbContext, CompanyProjectData aDataToAdd)
        {
            // A new entity is built instead of adding aDataToAdd directly. Only the copied fields
            // and the child rows rebuilt below are inserted, and the input's own child objects are
            // never attached.
            CompanyProjectData lCompanyProjectData = new CompanyProjectData();
            // Audit fields record the current user and local time. The same stamps are written
            // onto every child row created below.
            lCompanyProjectData.LastModifiedByID = aEnvironment.CurrentUserId;
            lCompanyProjectData.LastModifiedDate = DateTime.Now;

            lCompanyProjectData.Guid = aDataToAdd.Guid;

            lCompanyProjectData.ProjectID = aDataToAdd.ProjectID;
            // The ID is copied from the input as it stands.
            lCompanyProjectData.CompanyProjectDataID = aDataToAdd.CompanyProjectDataID;
            lCompanyProjectData.CompanyShort = aDataToAdd.CompanyShort;
            lCompanyProjectData.CompanyLong = aDataToAdd.CompanyLong;
            lCompanyProjectData.CompanyAddress = aDataToAdd.CompanyAddress;
            lCompanyProjectData.CompanyPostalCode = aDataToAdd.CompanyPostalCode;
            lCompanyProjectData.CompanyCity = aDataToAdd.CompanyCity;
            lCompanyProjectData.CompanyState = aDataToAdd.CompanyState;
            lCompanyProjectData.CompanyCountry = aDataToAdd.CompanyCountry;
            lCompanyProjectData.CompanyPostBoxPostalCode = aDataToAdd.CompanyPostBoxPostalCode;
            lCompanyProjectData.CompanyPostBoxNumber = aDataToAdd.CompanyPostBoxNumber;
            lCompanyProjectData.CompanyHomepage = aDataToAdd.CompanyHomepage;
            lCompanyProjectData.CompanyUID = aDataToAdd.CompanyUID;
            // Any MotherCompanyID that is null, zero or negative is stored as null. For example, 0
            // becomes null and 7 stays 7.
            if (aDataToAdd.MotherCompanyID != null && aDataToAdd.MotherCompanyID > 0)
            {
                lCompanyProjectData.MotherCompanyID = aDataToAdd.MotherCompanyID;
            }
            else
            {
                lCompanyProjectData.MotherCompanyID = null;
            }
            // Each UseStandard flag is copied as given. A true flag for functions, mail addresses,
            // telephones or departments stops the matching child collection from being copied
            // below.
            lCompanyProjectData.UseStandardCompanyShort = aDataToAdd.UseStandardCompanyShort;
            lCompanyProjectData.UseStandardCompanyLong = aDataToAdd.UseStandardCompanyLong;
            lCompanyProjectData.UseStandardCompanyAddress = aDataToAdd.UseStandardCompanyAddress;
            lCompanyProjectData.UseStandardCompanyPostalCode = aDataToAdd.UseStandardCompanyPostalCode;
            lCompanyProjectData.UseStandardCompanyCity = aDataToAdd.UseStandardCompanyCity;
            lCompanyProjectData.UseStandardCompanyState = aDataToAdd.UseStandardCompanyState;
            lCompanyProjectData.UseStandardCompanyCountry = aDataToAdd.UseStandardCompanyCountry;
            lCompanyProjectData.UseStandardCompanyPostBoxPostalCode = aDataToAdd.UseStandardCompanyPostBoxPostalCode;
            lCompanyProjectData.UseStandardCompanyPostBoxNumber = aDataToAdd.UseStandardCompanyPostBoxNumber;
            lCompanyProjectData.UseStandardCompanyHomepage = aDataToAdd.UseStandardCompanyHomepage;
            lCompanyProjectData.UseStandardCompanyUID = aDataToAdd.UseStandardCompanyUID;
            lCompanyProjectData.UseStandardCompanyImage = aDataToAdd.UseStandardCompanyImage;
            lCompanyProjectData.UseStandardCompanyFunctions = aDataToAdd.UseStandardCompanyFunctions;
            lCompanyProjectData.UseStandardCompanyMailAddresses = aDataToAdd.UseStandardCompanyMailAddresses;
            lCompanyProjectData.UseStandardCompanyTelephones = aDataToAdd.UseStandardCompanyTelephones;
            lCompanyProjectData.UseStandardCompanyDepartments = aDataToAdd.UseStandardCompanyDepartments;

            // The image is saved on its own first so that the database-generated BinaryImageID
            // exists before the parent row is inserted. If this save fails, nothing of the project
            // record is added.
            if (aDataToAdd.BinaryImage != null) //when an image comes with the project-data, add this image first to the database and use the id for the later save
            {
                BinaryImage lCompanyImage = new BinaryImage();
                lCompanyImage.CreatedBy = null;
                lCompanyImage.CreatedByID = aEnvironment.CurrentUserId;
                lCompanyImage.CreationDate = DateTime.Now;
                lCompanyImage.LastModifiedBy = null;
                lCompanyImage.LastModifiedByID = aEnvironment.CurrentUserId;
                lCompanyImage.OriginalImage = aDataToAdd.BinaryImage.OriginalImage;

                // This SaveChanges also writes any other changes pending in the caller's context,
                // not only the image.
                aDbContext.BinaryImages.Add(lCompanyImage);
                try
                {
                    aDbContext.SaveChanges();
                    // EF fills BinaryImageID on lCompanyImage during SaveChanges. Reading it is
                    // only meaningful after the save succeeds.
                    lCompanyProjectData.BinaryImageID = lCompanyImage.BinaryImageID;
                }
                catch (Exception eAddCompanyImageError)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerCompanyProjectData", "AddCompanyProjectData: Error while saving company image to the database!", eAddCompanyImageError);
                    // On failure, -1 takes the place of a record ID. Concatenating the exception
                    // puts its full text, including the stack trace, into the message.
                    return new Tuple<bool, string, int>(false, "Unable to save company image to the database! " + eAddCompanyImageError, -1);
                }
            }

            // Departments are copied only when the record does not use the company's standard
            // departments and the input has at least one. Only the short and long names are taken,
            // so every department becomes a new row whatever ID it had.
            if (lCompanyProjectData.UseStandardCompanyDepartments == false && aDataToAdd.Departments != null && aDataToAdd.Departments.Any())
            {
                foreach (Department lDepartment in aDataToAdd.Departments)
                {
                    Department lNewDepartment = new Department
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,
                        DepartmentLong = lDepartment.DepartmentLong,
                        DepartmentShort = lDepartment.DepartmentShort
                    };

                    // Adding to the navigation collection is enough, because adding the parent
                    // later inserts all of its reachable new children.
                    lCompanyProjectData.Departments.Add(lNewDepartment);
                }
            }

            // Functions follow the same rule: they are copied only when not standard and when the
            // input is non-empty.
            if (lCompanyProjectData.UseStandardCompanyFunctions == false && aDataToAdd.CompanyProjectDataFunctions != null && aDataToAdd.CompanyProjectDataFunctions.Any())
            {
                foreach (CompanyFunction companyFunction in aDataToAdd.CompanyProjectDataFunctions)
                {
                    // A positive FunctionID links an existing function by key. Otherwise the
                    // Function object itself is referenced, and entries with neither are silently
                    // skipped.
                    if (companyFunction.FunctionID > 0)
                    {
                        CompanyFunction lNewCompanyFunction = new CompanyFunction
                        {
                            CreatedByID = aEnvironment.CurrentUserId,
                            CreationDate = DateTime.Now,
                            LastModifiedByID = aEnvironment.CurrentUserId,
                            LastModifiedDate = DateTime.Now,
                            FunctionID = companyFunction.FunctionID,
                            IsDefault = companyFunction.IsDefault
                        };
                        lCompanyProjectData.CompanyProjectDataFunctions.Add(lNewCompanyFunction);
                    }
                    else if (companyFunction.Function != null)
                    {
                        // When this Function object is not tracked by the context, adding the
                        // parent graph marks it as Added, so it is inserted as a new function row.
                        CompanyFunction lNewCompanyFunction = new CompanyFunction
                        {
                            CreatedByID = aEnvironment.CurrentUserId,
                            CreationDate = DateTime.Now,
                            LastModifiedByID = aEnvironment.CurrentUserId,
                            LastModifiedDate = DateTime.Now,
                            Function = companyFunction.Function,
                            IsDefault = companyFunction.IsDefault
                        };
                        lCompanyProjectData.CompanyProjectDataFunctions.Add(lNewCompanyFunction);
                    }
                }

                // The check for a count above zero matters because every input entry may have been
                // skipped, and Last() would throw on an empty collection.
                if (lCompanyProjectData.CompanyProjectDataFunctions.Count > 0)
                {
                    //set last as default if none is default
                    if (!lCompanyProjectData.CompanyProjectDataFunctions.Any(ef => ef.IsDefault == true))
                    {
                        // Guarantees at least one default. For example, three functions with none
                        // marked default leave the third as the default. Several defaults from the
                        // input are kept as they are.
                        lCompanyProjectData.CompanyProjectDataFunctions.Last().IsDefault = true;
                    }
                }
            }
            // Mail addresses are copied with their type, address and default flag, while the
            // comment is always reset to an empty string.
            if (lCompanyProjectData.UseStandardCompanyMailAddresses == false && aDataToAdd.CompanyProjectDataMailAddresses != null && aDataToAdd.CompanyProjectDataMailAddresses.Any())
            {
                foreach (CompanyProjectDataMailAddress lCompanyMailAddress in aDataToAdd.CompanyProjectDataMailAddresses)
                {

                    CompanyProjectDataMailAddress lNewCompanyMailAddress = new CompanyProjectDataMailAddress
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,
                        Type = lCompanyMailAddress.Type,
                        Address = lCompanyMailAddress.Address,
                        Comment = "",
                        IsDefault = lCompanyMailAddress.IsDefault
                    };
                    lCompanyProjectData.CompanyProjectDataMailAddresses.Add(lNewCompanyMailAddress);
                }
                // Last() cannot fail here, because the guard above requires a non-empty input and
                // every input address is added. For example, two addresses with no default make
                // the second one the default.
                if (!lCompanyProjectData.CompanyProjectDataMailAddresses.Any(ef => ef.IsDefault == true))
                {
                    //set last as default if none is default
                    lCompanyProjectData.CompanyProjectDataMailAddresses.Last().IsDefault = true;
                }
            }
            // Telephones follow the same pattern as mail addresses: the comment is cleared, and a
            // default is forced when the input has none.
            if (lCompanyProjectData.UseStandardCompanyTelephones == false && aDataToAdd.CompanyProjectDataTelephones != null && aDataToAdd.CompanyProjectDataTelephones.Count > 0)
            {
                foreach (CompanyProjectDataTelephone lCompanyTelephone in aDataToAdd.CompanyProjectDataTelephones)
                {
                    CompanyProjectDataTelephone lNewCompanyTelephone = new CompanyProjectDataTelephone
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,
                        Type = lCompanyTelephone.Type,
                        Number = lCompanyTelephone.Number,
                        Comment = "",
                        IsDefault = lCompanyTelephone.IsDefault
                    };
                    lCompanyProjectData.CompanyProjectDataTelephones.Add(lNewCompanyTelephone);
                }
                if (!lCompanyProjectData.CompanyProjectDataTelephones.Any(ef => ef.IsDefault == true))
                {
                    //set last as default if none is default
                    lCompanyProjectData.CompanyProjectDataTelephones.Last().IsDefault = true;
                }
            }
            // Attribute values are copied whatever the UseStandard flags say. Each new value
            // points to the new parent and has a null CompanyID, so it belongs only to this
            // project record.
            if (aDataToAdd.CompanyProjectDataAttributeValues != null && aDataToAdd.CompanyProjectDataAttributeValues.Any())
            {
                foreach (CompanyAttributeValue lNewAttributeValue in aDataToAdd.CompanyProjectDataAttributeValues)
                {
                    CompanyAttributeValue add = new CompanyAttributeValue
                    {
                        CreatedByID = aEnvironment.CurrentUserId,
                        CreationDate = DateTime.Now,
                        LastModifiedByID = aEnvironment.CurrentUserId,
                        LastModifiedDate = DateTime.Now,

                        Attribute = lNewAttributeValue.Attribute,
                        AttributeID = lNewAttributeValue.AttributeID > 0 ? lNewAttributeValue.AttributeID : lNewAttributeValue.Attribute.AttributeID,
                        Value = lNewAttributeValue.Value,
                        CompanyProjectDataID = null,
                        CompanyProjectData = lCompanyProjectData,
                        CompanyID = null,
                        Company = null,
                    };

                    lCompanyProjectData.CompanyProjectDataAttributeValues.Add(add);
                }
            }


            // This must run after the attribute values are built and before the save, so that the
            // resolved AttributeOptionID values are inserted together with the values. It queries
            // Attributes through the same context.
            DoAttributeStuffOnCreateAndUpdate(aDbContext, lCompanyProjectData);

            try
            {
                // Add marks the whole new graph as Added, and SaveChanges inserts the parent and
                // its children in one call. The generated CompanyProjectDataID is read back after
                // the save.
                aDbContext.CompanyProjectData.Add(lCompanyProjectData);
                aDbContext.SaveChanges();
            }
            catch (Exception eAddCompanyError)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCompanyProjectData", "AddCompanyProjectData: Error while adding project-based company to the database!", eAddCompanyError);
                return new Tuple<bool, string, int>(false, "Unable to add project-based company to the database! " + eAddCompanyError, -1);
            }

            // On success the message is empty and the third item holds the new record's database
            // ID.
            return new Tuple<bool, string, int>(true, "", lCompanyProjectData.CompanyProjectDataID);
        }

        /// <summary>
        /// Updates existing project-based company option.
        /// </summary>
        /// <param name="aEnvironment">active user</param>
        /// <param name="aDbContext">database context</param>
        /// <param name="aProjectCompanyIdToUpdate"> ID of the project-based company that should get updated</param>
        /// <param name="aDataToUpdate">CompanyProjectDataItem updated parameters</param>
        /// <returns>validation result as a tuple</returns>
        public static Tuple<bool, string> UpdateCompanyProjectData(CurrentUserEnvironment aEnvironment, Entities aDbContext, int aProjectCompanyIdToUpdate, CompanyProjectData aDataToUpdate)
        {
            // Reloading through LoadCompanyProjectData gives a tracked graph. Every collection
            // compared below is populated, and edits to it are picked up by the final save.
            CompanyProjectData lCompanyProjectData = LoadCompanyProjectData(aDbContext, aProjectCompanyIdToUpdate);
            
            if (lCompanyProjectData == null)
            {
                // An unknown ID ends the update before anything is changed.
                return new Tuple<bool, string>(false, "Unable to find project company with ID " + aProjectCompanyIdToUpdate + "!");
            }

            lCompanyProjectData.LastModifiedByID = aEnvironment.CurrentUserId;
            lCompanyProjectData.LastModifiedDate = DateTime.Now;

            lCompanyProjectData.Guid = aDataToUpdate.Guid;
            
            if (lCompanyProjectData.CompanyShort != aDataToUpdate.CompanyShort)
            {
                lCompanyProjectData.CompanyShort = aDataToUpdate.CompanyShort;
            }

            lCompanyProjectData.CompanyLong = aDataToUpdate.CompanyLong;
            lCompanyProjectData.CompanyAddress = aDataToUpdate.CompanyAddress;
            lCompanyProjectData.CompanyPostalCode = aDataToUpdate.CompanyPostalCode;
            lCompanyProjectData.CompanyCity = aDataToUpdate.CompanyCity;
            lCompanyProjectData.CompanyState = aDataToUpdate.CompanyState;
            lCompanyProjectData.CompanyCountry = aDataToUpdate.CompanyCountry;
            lCompanyProjectData.CompanyPostBoxPostalCode = aDataToUpdate.CompanyPostBoxPostalCode;
            lCompanyProjectData.CompanyPostBoxNumber = aDataToUpdate.CompanyPostBoxNumber;
            lCompanyProjectData.CompanyHomepage = aDataToUpdate.CompanyHomepage;
            lCompanyProjectData.CompanyUID = aDataToUpdate.CompanyUID;

            // Uses the same normalisation as the add path: a null, zero or negative
            // MotherCompanyID is stored as null.
            if (aDataToUpdate.MotherCompanyID != null && aDataToUpdate.MotherCompanyID > 0)
            {
                lCompanyProjectData.MotherCompanyID = aDataToUpdate.MotherCompanyID;
            }
            else
            {
                lCompanyProjectData.MotherCompanyID = null;
            }

            lCompanyProjectData.UseStandardCompanyShort = aDataToUpdate.UseStandardCompanyShort;
            lCompanyProjectData.UseStandardCompanyLong = aDataToUpdate.UseStandardCompanyLong;
            lCompanyProjectData.UseStandardCompanyAddress = aDataToUpdate.UseStandardCompanyAddress;
            lCompanyProjectData.UseStandardCompanyPostalCode = aDataToUpdate.UseStandardCompanyPostalCode;
            lCompanyProjectData.UseStandardCompanyCity = aDataToUpdate.UseStandardCompanyCity;
            lCompanyProjectData.UseStandardCompanyState = aDataToUpdate.UseStandardCompanyState;
            lCompanyProjectData.UseStandardCompanyCountry = aDataToUpdate.UseStandardCompanyCountry;
            lCompanyProjectData.UseStandardCompanyPostBoxPostalCode = aDataToUpdate.UseStandardCompanyPostBoxPostalCode;
            lCompanyProjectData.UseStandardCompanyPostBoxNumber = aDataToUpdate.UseStandardCompanyPostBoxNumber;
            lCompanyProjectData.UseStandardCompanyHomepage = aDataToUpdate.UseStandardCompanyHomepage;
            lCompanyProjectData.UseStandardCompanyUID = aDataToUpdate.UseStandardCompanyUID;
            lCompanyProjectData.UseStandardCompanyImage = aDataToUpdate.UseStandardCompanyImage;
            lCompanyProjectData.UseStandardCompanyFunctions = aDataToUpdate.UseStandardCompanyFunctions;
            lCompanyProjectData.UseStandardCompanyMailAddresses = aDataToUpdate.UseStandardCompanyMailAddresses;
            lCompanyProjectData.UseStandardCompanyTelephones = aDataToUpdate.UseStandardCompanyTelephones;
            lCompanyProjectData.UseStandardCompanyDepartments = aDataToUpdate.UseStandardCompanyDepartments;

            // Because && binds tighter than ||, this branch runs in two cases. The first is when
            // the standard image is requested and the company has an image that differs from the
            // project's own image. The second is when the input sends a BinaryImageID below 1, for
            // example 0, regardless of the other checks.
            if (lCompanyProjectData.UseStandardCompanyImage && lCompanyProjectData.Company != null && lCompanyProjectData.Company.CompanyImageID != null && lCompanyProjectData.BinaryImageID != null && lCompanyProjectData.Company.CompanyImageID != lCompanyProjectData.BinaryImageID || (aDataToUpdate.BinaryImageID != null && aDataToUpdate.BinaryImageID < 1))
            {
                // The current project image is looked up by its ID and removed if it is found. The
                // removal is only written by a later SaveChanges.
                BinaryImage binaryImageToDelete = aDbContext.BinaryImages.Find(lCompanyProjectData.BinaryImageID);
                if (binaryImageToDelete != null)
                {
                    aDbContext.BinaryImages.Remove(binaryImageToDelete);
                }
                // With the standard flag set, the record now points at the company's image. The
                // null-conditional operator yields null when no company is linked.
                if (lCompanyProjectData.UseStandardCompanyImage) lCompanyProjectData.BinaryImageID = lCompanyProjectData.Company?.CompanyImageID;
            }
            else if (aDataToUpdate.BinaryImage != null && lCompanyProjectData.BinaryImageID != aDataToUpdate.BinaryImageID)
            {
                // This branch runs when the input carries an image with a different ID. The old
                // image is removed and the new one is added.
                BinaryImage binaryImageToDelete = aDbContext.BinaryImages.Find(lCompanyProjectData.BinaryImageID);
                if (binaryImageToDelete != null)
                {
                    aDbContext.BinaryImages.Remove(binaryImageToDelete);
                }

                BinaryImage lCompanyImage = new BinaryImage();
                lCompanyImage.CreatedBy = null;
                lCompanyImage.CreatedByID = aEnvironment.CurrentUserId;
                lCompanyImage.CreationDate = DateTime.Now;
                lCompanyImage.LastModifiedBy = null;
                lCompanyImage.LastModifiedByID = aEnvironment.CurrentUserId;
                lCompanyImage.OriginalImage = aDataToUpdate.BinaryImage.OriginalImage;

                aDbContext.BinaryImages.Add(lCompanyImage);
                try
                {
                    // This SaveChanges commits more than the new image: the field changes made
                    // above and the removal of the old image are written too, even if a later step
                    // of the update fails.
                    aDbContext.SaveChanges();
                    lCompanyProjectData.BinaryImageID = lCompanyImage.BinaryImageID;
                }
                catch (Exception eAddCompanyImageError)
                {
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerEmployeeProjectData", "UpdateEmployeeProjectData: Error while saving new project-employee image to the database!", eAddCompanyImageError);
                    return new Tuple<bool, string>(false, "Unable to save new image for project-based employee to the database! " + eAddCompanyImageError);
                }
            }


            // New departments are the input objects whose DepartmentID is 0. They are stamped and
            // attached directly to the context and to the record rather than copied.
            if (!lCompanyProjectData.UseStandardCompanyDepartments)
            {
                List<Department> departmentsToAdd = aDataToUpdate.Departments.Where(d => d.DepartmentID == 0).ToList();

                foreach (var lModifiedDepartment in departmentsToAdd)
                {
                    lModifiedDepartment.CreatedByID = aEnvironment.CurrentUserId;
                    lModifiedDepartment.CreationDate = DateTime.Now;
                    lModifiedDepartment.LastModifiedByID = aEnvironment.CurrentUserId;
                    lModifiedDepartment.LastModifiedDate = DateTime.Now;

                    aDbContext.Departments.Add(lModifiedDepartment);
                    lCompanyProjectData.Departments.Add(lModifiedDepartment);
                    aDbContext.Entry(lModifiedDepartment).State = EntityState.Added;
                }

                //check if any employee data uses a project department and set the int ID if a company data changes. If department are changed on project company data, employee project data should change as well but not do in this way.
                if (!lCompanyProjectData.UseStandardCompanyDepartments)
                {
                    // Each employee project row of this record is matched to an input department
                    // by the DepartmentShort of the employee's own department. For example, an
                    // employee in "HR" gets the input department whose short name is "HR". No
                    // match assigns null.
                    List<EmployeeProjectData> lEmpList = aDbContext.EmployeeProjectData.Where(s => s.CompanyProjectDataID == lCompanyProjectData.CompanyProjectDataID).Include(x => x.Employee).ToList();
                    foreach (EmployeeProjectData emp in lEmpList)
                    {
                        if (emp.Employee != null && emp.Employee.Department != null)
                        {
                            emp.Department = aDataToUpdate.Departments.FirstOrDefault(s => s.DepartmentShort == emp.Employee.Department.DepartmentShort);
                        }
                        else //Employee == null or Employee.Department == null -> set department to default!
                        {
                            // An employee without an Employee or a department is moved to the
                            // default department. This queries the default once per such row.
                            emp.DepartmentID = Department.GetDefaultDepartment(aDbContext).DepartmentID;
                        }
                    }
                }

                //get deleted departments
                List<int> departmentsToDelete = lCompanyProjectData.Departments.Where(d => !aDataToUpdate.Departments.Any(p => d.DepartmentID == p.DepartmentID)).Select(p => p.DepartmentID).ToList();
                // Stored departments whose ID does not occur in the input are deleted. For
                // example, stored IDs {4, 5} and input IDs {4, 0} delete 5. Newly added
                // departments still have ID 0, which matches input entries, so they are never
                // picked.
                if (departmentsToDelete != null && departmentsToDelete.Count() > 0)
                {
                    //set employees which referenced to the deleted department to the default department
                    foreach (EmployeeProjectData emp in lCompanyProjectData.EmployeeProjectData)
                    {
                        // Employee rows that point to a department being deleted are moved to the
                        // default department first, so that no employee keeps a reference to a
                        // removed row.
                        if (departmentsToDelete.Any(e => e == emp.DepartmentID))
                        {
                            emp.DepartmentID = Department.GetDefaultDepartment(aDbContext).DepartmentID;
                        }
                    }

                    // The doomed departments are queried by ID and handed to
                    // XControllerDelete.DeleteEntities.
                    List<Department> departmentsToDeleteEntities = aDbContext.Departments.Where(x => departmentsToDelete.Contains(x.DepartmentID)).ToList();
                    XControllerDelete.DeleteEntities(aEnvironment, departmentsToDeleteEntities, aDbContext, true, false);
                }
            }
            else
            {
                // Switching to the company's standard departments removes every project
                // department. The query is deferred, so it is evaluated again each time it is
                // enumerated below.
                IEnumerable<int> departmentsToDelete = lCompanyProjectData.Departments.Select(p => p.DepartmentID);
                //get deleted departments
                if (departmentsToDelete != null && departmentsToDelete.Count() > 0)
                {
                    //set employees which referenced to the deleted department to the default department
                    foreach (EmployeeProjectData emp in lCompanyProjectData.EmployeeProjectData)
                    {
                        if (departmentsToDelete.Any(e => e == emp.DepartmentID))
                        {
                            emp.DepartmentID = Department.GetDefaultDepartment(aDbContext).DepartmentID;
                        }
                    }

                    List<Department> deletedDepartments = aDbContext.Departments.Where(x => departmentsToDelete.Contains(x.DepartmentID)).ToList();
                    XControllerDelete.DeleteEntities(aEnvironment, deletedDepartments, aDbContext, true, false);
                }
            }

            // Switching to standard functions deletes every function row with this
            // CompanyProjectDataID. There is no IsDeleted filter here, so soft-deleted rows are
            // passed along as well.
            if (lCompanyProjectData.UseStandardCompanyFunctions)
            {
                List<CompanyFunction> functions = aDbContext.CompanyFunctions.Where(t => t.CompanyProjectDataID == lCompanyProjectData.CompanyProjectDataID).Include(f => f.Function).ToList();
                XControllerDelete.DeleteEntities(aEnvironment, functions, aDbContext, true, false);
            }
            else
            {
                // Input functions with CompanyFunctionID 0 are treated as new and attached as
                // Added.
                var functionsToAdd = aDataToUpdate.CompanyFunctions.Where(d => d.CompanyFunctionID == 0).ToList();
                aDbContext.CompanyFunctions.AddRange(functionsToAdd);
                aDbContext.CompanyFunctions.AddRange(aDataToUpdate.CompanyFunctions.Where(d => d.CompanyFunctionID == 0));
                // Stored functions from the record's CompanyFunctions whose ID is missing from the
                // input are collected and deleted.
                List<CompanyFunction> functionsToDelete = lCompanyProjectData.CompanyFunctions.Where(d => !aDataToUpdate.CompanyFunctions.Any(p => d.CompanyFunctionID == p.CompanyFunctionID)).ToList();

                if (functionsToDelete != null && functionsToDelete.Count() > 0)
                {
                    XControllerDelete.DeleteEntities(aEnvironment, functionsToDelete, aDbContext, true, false);
                }

                //iterate through the functions marked for deletion
                foreach (var modifiedFunction in lCompanyProjectData.CompanyProjectDataFunctions.Where(s => functionsToDelete.Any(f => f.CompanyFunctionID == s.CompanyFunctionID)))
                {
                    //delete function when they should be deleted

                    if (modifiedFunction.Function != null)
                    {
                        // Setting the linked Function to Unchanged keeps the save from inserting
                        // or updating that function row.
                        aDbContext.Entry(modifiedFunction.Function).State = EntityState.Unchanged;
                    }

                    // A row with a positive ID gets new modification stamps and is marked
                    // Modified. A row without an ID gets creation stamps and is marked Added.
                    if (modifiedFunction.CompanyFunctionID > 0)
                    {
                        modifiedFunction.LastModifiedByID = aEnvironment.CurrentUserId;
                        modifiedFunction.LastModifiedDate = DateTime.Now;

                        aDbContext.Entry(modifiedFunction).State = EntityState.Modified;
                    }
                    else
                    {
                        modifiedFunction.CreatedByID = aEnvironment.CurrentUserId;
                        modifiedFunction.CreationDate = DateTime.Now;

                        aDbContext.Entry(modifiedFunction).State = EntityState.Added;
                    }
                }
            }

            //  DELETE old CompanyProjectDataMailmAddresses
            if (lCompanyProjectData.UseStandardCompanyMailAddresses)
            {
                // Switching to standard mail addresses deletes every address row stored for this
                // record.
                List<CompanyProjectDataMailAddress> functionsToDelete = aDbContext.CompanyProjectDataMailAddresses.Where(t => t.CompanyProjectDataID == lCompanyProjectData.CompanyProjectDataID).ToList();

                XControllerDelete.DeleteEntities(aEnvironment, functionsToDelete, aDbContext, true, false);
            }
            else
            {

                aDataToUpdate.CompanyProjectDataMailAddresses.ForEach(cm =>
                {
                    // Every incoming address is given this record's ID, so new addresses link to
                    // it when they are inserted.
                    cm.CompanyProjectDataID = lCompanyProjectData.CompanyProjectDataID;
                }
                );
                // Stored addresses whose ID is missing from the input are deleted. For example,
                // stored {10, 11} and input {10, 0} delete 11 and add one new address.
                List<CompanyProjectDataMailAddress> mailAddrDelete = lCompanyProjectData.CompanyProjectDataMailAddresses.Where(d => !aDataToUpdate.CompanyProjectDataMailAddresses.Any(p => d.CompanyProjectDataMailAddressID == p.CompanyProjectDataMailAddressID)).ToList();
                XControllerDelete.DeleteEntities(aEnvironment, mailAddrDelete, aDbContext, true, false);

                //  ADD or UPDATE new CompanyProjectDataMailAddress
                foreach (CompanyProjectDataMailAddress lCompanyMailAddress in aDataToUpdate.CompanyProjectDataMailAddresses)
                {
                    // A positive ID must belong to an address loaded for this record. Otherwise
                    // FirstOrDefault returns null and the assignments below fail.
                    if (lCompanyMailAddress.CompanyProjectDataMailAddressID > 0)
                    {
                        //WE HAVE TO UPDATE
                        CompanyProjectDataMailAddress modifiedCompanyMailAddress = lCompanyProjectData.CompanyProjectDataMailAddresses.FirstOrDefault(d => d.CompanyProjectDataMailAddressID == lCompanyMailAddress.CompanyProjectDataMailAddressID);
                        modifiedCompanyMailAddress.Address = lCompanyMailAddress.Address;
                        modifiedCompanyMailAddress.Type = lCompanyMailAddress.Type;
                        modifiedCompanyMailAddress.Comment = lCompanyMailAddress.Comment;
                        modifiedCompanyMailAddress.IsDefault = lCompanyMailAddress.IsDefault;

                        modifiedCompanyMailAddress.LastModifiedByID = aEnvironment.CurrentUserId;
                        modifiedCompanyMailAddress.LastModifiedDate = DateTime.Now;
                        aDbContext.Entry(modifiedCompanyMailAddress).State = EntityState.Modified;
                    }
                    else
                    {
                        //WE HAVE TO ADD

                        lCompanyMailAddress.CreatedByID = aEnvironment.CurrentUserId;
                        // New addresses get only creation stamps, and the input object itself is
                        // inserted.
                        lCompanyMailAddress.CreationDate = DateTime.Now;

                        aDbContext.CompanyProjectDataMailAddresses.Add(lCompanyMailAddress);
                        aDbContext.Entry(lCompanyMailAddress).State = EntityState.Added;
                    }
                }
            }

            //  DELETE old CompanyTelephones
            if (lCompanyProjectData.UseStandardCompanyTelephones)
            {
                // Switching to standard telephones deletes every telephone row stored for this
                // record.
                List<CompanyProjectDataTelephone> companyTelephonesToDelete = aDbContext.CompanyProjectDataTelephones.Where(t => t.CompanyProjectDataID == lCompanyProjectData.CompanyProjectDataID).ToList();
                XControllerDelete.DeleteEntities(aEnvironment, companyTelephonesToDelete, aDbContext, true, false);
            }
            else
            {
                //target project id of telephone numbers to update
                aDataToUpdate.CompanyProjectDataTelephones.ForEach(cm =>
                {
                    // Every incoming number is given this record's ID before rows are added or
                    // updated.
                    cm.CompanyProjectDataID = lCompanyProjectData.CompanyProjectDataID;
                }
                );
                //delete entities which were removed
                List<CompanyProjectDataTelephone> phoneToDelete = lCompanyProjectData.CompanyProjectDataTelephones.Where(d => !aDataToUpdate.CompanyProjectDataTelephones.Any(p => d.CompanyProjectDataTelephoneID == p.CompanyProjectDataTelephoneID)).ToList();
                // Stored numbers whose ID is missing from the input are deleted, using the same ID
                // comparison as for mail addresses.
                XControllerDelete.DeleteEntities(aEnvironment, phoneToDelete, aDbContext, false, false);



                //  ADD or UPDATE new CompanyTelephones
                foreach (CompanyProjectDataTelephone lCompanyTelephone in aDataToUpdate.CompanyProjectDataTelephones)
                {
                    // As with addresses, a positive ID must match a telephone loaded for this
                    // record, or FirstOrDefault returns null and the updates fail.
                    if (lCompanyTelephone.CompanyProjectDataTelephoneID > 0)
                    {
                        //we have to update

                        CompanyProjectDataTelephone modifiedCompanyTelephone = lCompanyProjectData.CompanyProjectDataTelephones.FirstOrDefault(d => d.CompanyProjectDataTelephoneID == lCompanyTelephone.CompanyProjectDataTelephoneID);
                        modifiedCompanyTelephone.Number = lCompanyTelephone.Number;
                        modifiedCompanyTelephone.Type = lCompanyTelephone.Type;
                        modifiedCompanyTelephone.Comment = lCompanyTelephone.Comment;
                        modifiedCompanyTelephone.IsDefault = lCompanyTelephone.IsDefault;

                        modifiedCompanyTelephone.LastModifiedByID = aEnvironment.CurrentUserId;
                        modifiedCompanyTelephone.LastModifiedDate = DateTime.Now;

                        aDbContext.Entry(modifiedCompanyTelephone).State = EntityState.Modified;
                    }
                    else
                    {
                        //we have to add

                        lCompanyTelephone.CreatedByID = aEnvironment.CurrentUserId;
                        // A new number gets creation stamps, and the input object is added to the
                        // context directly.
                        lCompanyTelephone.CreationDate = DateTime.Now;

                        aDbContext.CompanyProjectDataTelephones.Add(lCompanyTelephone);
                        aDbContext.Entry(lCompanyTelephone).State = EntityState.Added;
                    }
                }
            }


            try
            {
                // Marking the parent Modified writes all of its scalar columns. This one
                // SaveChanges commits the deletions, additions and updates queued above together.
                aDbContext.Entry(lCompanyProjectData).State = EntityState.Modified;
                aDbContext.SaveChanges();
            }
            catch (Exception eEditProjectCompanyError)
            {
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerCompanyProjectData", "UpdateCompanyProjectData: Error while saving changes!", eEditProjectCompanyError);
                // The failure message includes the requested ID and the exception text.
                return new Tuple<bool, string>(false, "Unable to save updated project-based company with ID " + aProjectCompanyIdToUpdate + " to the database! " + eEditProjectCompanyError);
            }

            // Success returns an empty message.
            return new Tuple<bool, string>(true, "");
        }

        /// <summary>
        /// appliy stuff needed after changes on db. mainly for setting select option IDs for select att. bc. we will not send these to client
        /// </summary>
        /// <param name="aDbContext">active context. do not use other contexts or this will fail</param>
        /// <param name="aCompany">entity that should be processed.</param>
        private static void DoAttributeStuffOnCreateAndUpdate(Entities aDbContext, CompanyProjectData aCompany)
        {
            // if changes have been made, then upate table so the client get update data after save
            foreach (CompanyAttributeValue eav in aCompany.CompanyProjectDataAttributeValues)
            {

                // The attribute is loaded with its options through the same context for every
                // value. An attribute must exist for each AttributeID, because the type check
                // below reads it directly.
                Attribute att = aDbContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == eav.AttributeID);

                // Only EditableList, Standard and Pair attributes keep an option ID in Value. For
                // example, Value "17" with options {15, 17} sets AttributeOptionID to 17, while
                // "-1" or "abc" clears it to null. Attributes of other data types keep their
                // AttributeOptionID unchanged.
                if (att.AttributeDataType is AttributeDataType.EditableList or AttributeDataType.Standard or AttributeDataType.Pair)
                {
                    //if option = -1 || 0 then there where no saved select element and we sent -1, so we dont want to change the current state
                    //check if the option is in the db and if so save the option as selected with its id!
                    if (Int32.TryParse(eav.Value, out int lOptionId) && att.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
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

        /// <summary>
        /// Performs no lookup or validation of its own and hands the entity and context straight to
        /// XControllerDelete.DeleteEntity.
        /// </summary>
        public static void DeleteCompanyProjectData(CurrentUserEnvironment aEnvironment, Entities aContext, CompanyProjectData aCompanyProjectData)
        {
            XControllerDelete.DeleteEntity(aEnvironment, aCompanyProjectData, aContext, true, true, false);
        }
    }

}
