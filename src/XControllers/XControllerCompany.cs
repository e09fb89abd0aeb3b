/*
 * Reads and writes a company record together with its related rows through an Entity Framework
 * context. LoadCompany fetches a company into the caller's context and loads its attribute values,
 * image, parent company, functions, mail addresses, telephones, departments and employees.
 * UpdateCompany calls LoadCompany first, so the tracked child collections it compares against the
 * input are already populated. AddCompany and UpdateCompany copy scalar fields from an input
 * Company onto a tracked entity, mark child rows as added or modified, pass removed rows to
 * XControllerDelete.DeleteEntities, save once, and report failure in the returned tuple instead of
 * throwing. LoadCompanyData refreshes one chosen relation using its own short-lived context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DevExpress.Mvvm.Native;
using System.Data.SqlClient;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data.XControllers;

//------------------------------------------------------------------------------

/// <summary>
/// The class 'XControllerCompany'.
/// </summary>
public static class XControllerCompany
{
    //--------------------------------------------------------------------------

    public static Company LoadCompany(Entities aDbContext, int aCompanyId,
        int? aProjectId = null)
    {
        // Find returns the instance the context already tracks if there is one, and otherwise
        // queries the database; when no row matches, nothing else is loaded and the caller gets
        // null.
        Company lCompany = aDbContext.Companies.Find(aCompanyId);
        if (lCompany == null) return null;

        // A query is used here instead of Entry(...).Collection so that Include can bring each
        // value's Attribute and its options in the same round trip; because the results are
        // tracked by the same context, relationship fix-up places them in
        // lCompany.CompanyAttributeValues.
        aDbContext.CompanyAttributeValues.Where(c => c.CompanyID == lCompany.CompanyID)
            .Include(r => r.Attribute.AttributeOptions)
            .Load();
        aDbContext.Entry(lCompany).Reference(c => c.CompanyImage).Load();
        aDbContext.Entry(lCompany).Reference(c => c.MotherCompany).Load();
        aDbContext.Entry(lCompany).Collection(c => c.CompanyFunctions).Load();
        // The line above loads every function row, including those flagged IsDeleted, so the
        // collection still holds deleted rows; this query only adds the Function navigation for
        // the rows that are not deleted.
        aDbContext.CompanyFunctions.Where(cpd => !cpd.IsDeleted && cpd.CompanyID == aCompanyId).Include(cf => cf.Function).Load();
        aDbContext.Entry(lCompany).Collection( c => c.CompanyMailAddresses).Load();
        aDbContext.Entry(lCompany).Collection(c => c.CompanyTelephones).Load();
        aDbContext.Entry(lCompany).Collection( c => c.Departments).Load();
        aDbContext.Entry(lCompany).Collection( c => c.Employees).Load();

        // Project data is filtered to a single project, e.g. aProjectId 7 yields only rows with
        // ProjectID 7 for this company; without a project id the property is not set here.
        if(aProjectId != null)
            lCompany.CompanyProjectData = aDbContext.CompanyProjectData.Where(s => s.ProjectID == aProjectId && s.CompanyID == lCompany.CompanyID).ToList();

        return lCompany;
    }

    //--------------------------------------------------------------------------

    public static Tuple<bool, string, int> AddCompany(CurrentUserEnvironment aEnvironment,
        Entities aDbContext, Company aDataToAdd)
    {
        // A new entity is built instead of adding aDataToAdd itself, so only the fields listed
        // below come from the input; the audit fields come from the environment and the clock, and
        // the Guid is always newly generated.
        Company lCompany = new Company();
        lCompany.CreatedByID      = aEnvironment.CurrentUserId;
        lCompany.CreationDate     = DateTime.Now;
        lCompany.Guid             = Guid.NewGuid();
        lCompany.CompanyShort     = aDataToAdd.CompanyShort;
        lCompany.CompanyLong      = aDataToAdd.CompanyLong;
        lCompany.CompanyAddress   = aDataToAdd.CompanyAddress;
        lCompany.CompanyPostalCode= aDataToAdd.CompanyPostalCode;
        lCompany.CompanyCity      = aDataToAdd.CompanyCity;
        lCompany.CompanyState     = aDataToAdd.CompanyState;
        lCompany.CompanyCountry   = aDataToAdd.CompanyCountry;
        lCompany.CompanyPostBoxPostalCode = aDataToAdd.CompanyPostBoxPostalCode;
        lCompany.CompanyPostBoxNumber     = aDataToAdd.CompanyPostBoxNumber;
        lCompany.CompanyUID       = aDataToAdd.CompanyUID;
        lCompany.MotherCompanyID  = aDataToAdd.MotherCompanyID;

        //----------------------------------------------------------------------

        //--- CompanyImage
        if(aDataToAdd.CompanyImage != null)
        {
            // Only the image bytes are copied into a fresh BinaryImage; linking it through the
            // navigation property lets EF fill the company's image foreign key when it saves.
            BinaryImage lBinaryImage = new BinaryImage
            {
                CreatedByID = aEnvironment.CurrentUserId,
                CreationDate = DateTime.Now,
                LastModifiedByID = aEnvironment.CurrentUserId,
                LastModifiedDate = DateTime.Now,
                OriginalImage = aDataToAdd.CompanyImage.OriginalImage
            };

            aDbContext.BinaryImages.Add(lBinaryImage);

            lCompany.CompanyImage = lBinaryImage;
        }

        //----------------------------------------------------------------------

        //--- Departments
        foreach(Department lDepartment in aDataToAdd.Departments.Where(d => d.DepartmentID == 0))
        {
            lDepartment.CreatedByID          = aEnvironment.CurrentUserId;
            lDepartment.CreationDate         = DateTime.Now;
            lDepartment.LastModifiedByID     = aEnvironment.CurrentUserId;
            lDepartment.LastModifiedDate     = DateTime.Now;

            aDbContext.Departments.Add(lDepartment);
            // Departments reach companies through a Companies collection (see LoadCompanyData case
            // 1), so adding the department to this collection creates the link row on save.
            lCompany.Departments.Add(lDepartment);
            aDbContext.Entry(lDepartment).State = System.Data.Entity.EntityState.Added;
        }

        //----------------------------------------------------------------------

        //--- CompanyFunctions
        aDbContext.CompanyFunctions.AddRange(aDataToAdd.CompanyFunctions.Where(d => d.CompanyFunctionID == 0));
        // The same ID 0 filter runs a second time, so each new function is both tracked by the
        // context and attached to the new company; functions in the input with an id above 0 are
        // not carried over.
        foreach(CompanyFunction lNewFunction in aDataToAdd.CompanyFunctions.Where(d => d.CompanyFunctionID == 0))
            lCompany.CompanyFunctions.Add(lNewFunction);

        foreach(CompanyFunction lCompanyFunction in lCompany.CompanyFunctions)
        {
            // AddRange adds the whole object graph as Added, Function included; switching Function
            // to Modified makes SaveChanges update the existing function row instead of inserting
            // a copy, and it writes all of that row's properties back.
            if(lCompanyFunction.Function != null)
                aDbContext.Entry(lCompanyFunction.Function).State = System.Data.Entity.EntityState.Modified;

            if(lCompanyFunction.CompanyFunctionID > 0)
            {
                lCompanyFunction.LastModifiedByID         = aEnvironment.CurrentUserId;
                lCompanyFunction.LastModifiedDate         = DateTime.Now;
                aDbContext.Entry(lCompanyFunction).State  = System.Data.Entity.EntityState.Modified;
            }
            else
            {
                lCompanyFunction.CreatedByID              = aEnvironment.CurrentUserId;
                lCompanyFunction.CreationDate             = DateTime.Now;
                aDbContext.Entry(lCompanyFunction).State  = System.Data.Entity.EntityState.Added;
            }
        }

        //----------------------------------------------------------------------

        //--- Mail Addresses
        foreach(CompanyMailAddress lCompanyMailAddress in aDataToAdd.CompanyMailAddresses)
        {
            // Setting the Company navigation lets EF fill CompanyID once the company receives its
            // key on save; every input address is inserted, whatever id it carries.
            lCompanyMailAddress.Company          = lCompany;
            lCompanyMailAddress.CreatedByID      = aEnvironment.CurrentUserId;
            lCompanyMailAddress.CreationDate     = DateTime.Now;
            aDbContext.CompanyMailAddresses.Add(lCompanyMailAddress);
            aDbContext.Entry(lCompanyMailAddress).State = System.Data.Entity.EntityState.Added;
        }

        //----------------------------------------------------------------------

        //--- Telephones
        foreach(CompanyTelephone lCompanyTelephone in aDataToAdd.CompanyTelephones)
        {
            // Same pattern as the mail addresses: every input telephone is linked through the
            // navigation and inserted as a new row.
            lCompanyTelephone.Company          = lCompany;
            lCompanyTelephone.CreatedByID      = aEnvironment.CurrentUserId;
            lCompanyTelephone.CreationDate     = DateTime.Now;
            aDbContext.CompanyTelephones.Add(lCompanyTelephone);
            aDbContext.Entry(lCompanyTelephone).State = System.Data.Entity.EntityState.Added;
        }

        //----------------------------------------------------------------------

        //--- Save data to database
        try
        {
            // The company is added last and a single SaveChanges writes the company, image,
            // departments, functions, addresses and telephones together; if it fails, those
            // entities stay tracked as Added in aDbContext.
            aDbContext.Companies.Add(lCompany);
            aDbContext.SaveChanges();
        }
        catch(Exception lEx)
        {
            // The exception is logged, and its full text, including the stack trace from ToString,
            // is returned in the message, with -1 in place of an id.
            aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerCompany),
                $"{nameof(AddCompany)}: Error while adding central-based company to the database!", lEx);
            return new Tuple<bool, string, int> (false,
                $"Unable to add central-based company to the database! {lEx}", -1);
        }

        // After SaveChanges, EF has written the store-generated key back into CompanyID.
        return new Tuple<bool, string, int>(true, "", lCompany.CompanyID);
    }

    //--------------------------------------------------------------------------

    /// <summary>
    /// The method 'LoadCompanyData'.
    /// </summary>
    /// <param name="relationIndex">1 = Departments and Employees, 2 = Telephones, 3 = Mail addresses, 4 = Functions, 5 = Attributes</param>
    public static void LoadCompanyData(Company company, int relationIndex, bool forceRefresh = false)
    {
        // Entities from this context are disposed with it, so the lists assigned to company are
        // not tracked by any caller's context.
        using (Entities dbContext = CurrentState.GetDefaultEntities(false))
        {
            // Change detection is turned off because this context only reads.
            dbContext.Configuration.AutoDetectChangesEnabled = false;
            // A relationIndex outside 1 to 5 matches no case, so nothing is loaded and company is
            // left unchanged.
            switch (relationIndex)
            {
                case 1: //--- Departments and Employees
                    // Departments are matched through their Companies collection, not a CompanyID
                    // column, and are always replaced. Employees are reloaded only when none are
                    // present or forceRefresh is true: with 3 employees loaded and forceRefresh
                    // false, the employees are kept and only the departments change.
                    company.Departments = dbContext.Departments.Where(c =>
                       c.Companies.Any(com => com.CompanyID == company.CompanyID)).ToList();
                    if ((company.Employees == null || !company.Employees.Any()) || forceRefresh)
                        company.Employees = dbContext.Employees.Where( c => c.CompanyID == company.CompanyID)
                            .Include( e => e.Company).ToList();
                    break;
                case 2: //--- CompanyTelephones
                    // Telephones and mail addresses are loaded without an IsDeleted filter, unlike
                    // functions and attributes.
                    company.CompanyTelephones = dbContext.CompanyTelephones.Where(c =>
                        c.CompanyID == company.CompanyID).ToList();
                    break;
                case 3: //--- CompanyMailAddresses
                    company.CompanyMailAddresses = dbContext.CompanyMailAddresses.Where(c =>
                        c.CompanyID == company.CompanyID).ToList();
                    break;
                case 4: //--- Functions
                    company.CompanyFunctions = dbContext.CompanyFunctions
                        .Where(e => e.CompanyID == company.CompanyID && !e.IsDeleted).Include(e => e.Function)
                        .ToList();
                    break;
                case 5: //--- Attributes
                    company.CompanyAttributeValues = dbContext.CompanyAttributeValues
                        .Where(e => e.CompanyID == company.CompanyID && !e.IsDeleted).Include(e=> e.Attribute.AttributeOptions)
                        .ToList();
                    break;
            }
        }
    }

    //--------------------------------------------------------------------------

    public static Tuple<bool, string> UpdateCompany(CurrentUserEnvironment aEnvironment, Entities aDbContext,
        int aCompanyIdToUpdate, Company aDataToUpdate)
    {
        // Loading through the caller's context makes the company and its children tracked there,
        // which the diffs below depend on; project data is not loaded because no project id is
        // passed.
        Company lCompany = LoadCompany(aDbContext, aCompanyIdToUpdate);

        if(lCompany == null)
            return new Tuple<bool, string>(false, $"Unable to find company with ID {aCompanyIdToUpdate}!");

        lCompany.LastModifiedByID    = aEnvironment.CurrentUserId;
        lCompany.LastModifiedDate    = DateTime.Now;
        // Unlike AddCompany, the Guid is taken from the input instead of being generated.
        lCompany.Guid                = aDataToUpdate.Guid;
        lCompany.CompanyShort        = aDataToUpdate.CompanyShort;
        lCompany.CompanyLong         = aDataToUpdate.CompanyLong;
        lCompany.CompanyAddress      = aDataToUpdate.CompanyAddress;
        lCompany.CompanyPostalCode   = aDataToUpdate.CompanyPostalCode;
        lCompany.CompanyCity         = aDataToUpdate.CompanyCity;
        lCompany.CompanyState        = aDataToUpdate.CompanyState;
        lCompany.CompanyCountry      = aDataToUpdate.CompanyCountry;
        lCompany.CompanyPostBoxPostalCode = aDataToUpdate.CompanyPostBoxPostalCode;
        lCompany.CompanyPostBoxNumber= aDataToUpdate.CompanyPostBoxNumber;
        lCompany.CompanyUID          = aDataToUpdate.CompanyUID;
        lCompany.MotherCompanyID     = aDataToUpdate.MotherCompanyID;

        //----------------------------------------------------------------------

        //--- CompanyImage
        bool lImagesChanged = false;
        // The old image id is saved before the reference can be replaced, so the old row can still
        // be found and deleted below.
        int? lOldCompanyImageId = lCompany.CompanyImageID;

        // Three cases: the input has neither an image id nor an image, so the image is removed;
        // the ids differ, so a new image is built from the input bytes; the ids match, so nothing
        // changes. Example: stored id 12 and input id null with bytes present gives 12 != null, so
        // a new image is created and row 12 is deleted.
        if(aDataToUpdate.CompanyImageID == null && aDataToUpdate.CompanyImage == null)
            lImagesChanged = true;
        else if(lCompany.CompanyImageID != aDataToUpdate.CompanyImageID)
        {
            lImagesChanged = true;

            //--- Create new BinaryImages
            BinaryImage lBinaryImage = new BinaryImage
            {
                CreatedByID = aEnvironment.CurrentUserId,
                CreationDate = DateTime.Now,
                LastModifiedByID = aEnvironment.CurrentUserId,
                LastModifiedDate = DateTime.Now,
                OriginalImage = aDataToUpdate.CompanyImage.OriginalImage
            };

            aDbContext.BinaryImages.Add(lBinaryImage);

            lCompany.CompanyImage = lBinaryImage;
        }

        // The old row is looked up by the saved id; when no such row exists, nothing is removed.
        if (lImagesChanged)
        {
            //--- Delete current CompanyImage
            BinaryImage lCompanyBinaryImage = aDbContext.BinaryImages.Find(lOldCompanyImageId);
            if (lCompanyBinaryImage != null)
            {
                aDbContext.BinaryImages.Remove(lCompanyBinaryImage);
                // This holds only in the removal case, where the company still points at the old
                // image; the foreign key is cleared so the company no longer refers to the deleted
                // row.
                if (lCompany.CompanyImage == lCompanyBinaryImage)
                    lCompany.CompanyImageID = null;
            }
        }

        //----------------------------------------------------------------------

        //--- Departments
        foreach(Department lDepartment in aDataToUpdate.Departments.Where(d => d.DepartmentID == 0))
        {
            lDepartment.CreatedByID           = aEnvironment.CurrentUserId;
            lDepartment.CreationDate          = DateTime.Now;
            lDepartment.LastModifiedByID      = aEnvironment.CurrentUserId;
            lDepartment.LastModifiedDate      = DateTime.Now;

            aDbContext.Departments.Add(lDepartment);
            lCompany.Departments.Add(lDepartment);
            aDbContext.Entry(lDepartment).State = System.Data.Entity.EntityState.Added;
        }

        // A linked department whose id is missing from the input is deleted. New departments have
        // ID 0 on both sides, so they match and are kept. Example: tracked 4, 5 and a new 0
        // against input 5, 0 gives [4].
        List<int> lDepartmentsToDelete = lCompany.Departments.Where(d => !aDataToUpdate.Departments.Any(p => d.DepartmentID == p.DepartmentID)).Select(p => p.DepartmentID).ToList();
        if (lDepartmentsToDelete.Count() > 0)
        {
            //--- Change departments of employees before sending to 'trash bin'
            foreach (Employee lEmployee in lCompany.Employees)
            {
                // Employees in a department about to be deleted are moved to the default
                // department; GetDefaultDepartment is called once for each employee moved.
                if (lDepartmentsToDelete.Any(e => e == lEmployee.DepartmentID))
                    lEmployee.DepartmentID = Department.GetDefaultDepartment(aDbContext).DepartmentID;
            }

            //--- Links for Employees are deleted by cascade!
            List<Department> lDepartments = aDbContext.Departments.Where(x => lDepartmentsToDelete.Contains(x.DepartmentID)).ToList();
            XControllerDelete.DeleteEntities(aEnvironment, lDepartments, aDbContext);
        }

        //----------------------------------------------------------------------

        //--- CompanyFunctions
        aDbContext.CompanyFunctions.AddRange(aDataToUpdate.CompanyFunctions.Where(d => d.CompanyFunctionID == 0));

        // Tracked functions whose id is not in the input are deleted, including rows flagged
        // IsDeleted that LoadCompany also loaded. Example: tracked 8, 9 against input 9 gives [8].
        var lFunctionsToDelete =
            lCompany.CompanyFunctions.Where(d =>
                !aDataToUpdate.CompanyFunctions.Any(p => d.CompanyFunctionID == p.CompanyFunctionID)).ToList();
        if (lFunctionsToDelete != null && lFunctionsToDelete.Count() > 0)
        {
            XControllerDelete.DeleteEntities(aEnvironment, lFunctionsToDelete, aDbContext);
        }

        // The surviving functions are copied with ToList, so state changes made inside the loop
        // cannot break the enumeration; each function is handled by its id, as in AddCompany.
        foreach (CompanyFunction lCompanyFunction in lCompany.CompanyFunctions.Where(s => !lFunctionsToDelete.Any(f => f.CompanyFunctionID == s.CompanyFunctionID)).ToList())
        {
            if (lCompanyFunction.Function != null)
                aDbContext.Entry(lCompanyFunction.Function).State = System.Data.Entity.EntityState.Modified;

            if (lCompanyFunction.CompanyFunctionID > 0)
            {
                lCompanyFunction.LastModifiedByID = aEnvironment.CurrentUserId;
                lCompanyFunction.LastModifiedDate = DateTime.Now;
                aDbContext.Entry(lCompanyFunction).State = System.Data.Entity.EntityState.Modified;
            }
            else
            {
                lCompanyFunction.CreatedByID = aEnvironment.CurrentUserId;
                lCompanyFunction.CreationDate = DateTime.Now;
                aDbContext.Entry(lCompanyFunction).State = System.Data.Entity.EntityState.Added;
            }
        }

        //----------------------------------------------------------------------
        //--- Mail Addresses
        aDataToUpdate.CompanyMailAddresses.ForEach(cm => cm.CompanyID     = lCompany.CompanyID);

        // Same diff as for functions: a tracked address whose CompanyMailID is missing from the
        // input is deleted.
        List<CompanyMailAddress> lMailAddressesToDelete = lCompany.CompanyMailAddresses.Where(d =>
            !aDataToUpdate.CompanyMailAddresses.Any(p => d.CompanyMailID == p.CompanyMailID)).ToList();
        XControllerDelete.DeleteEntities(aEnvironment, lMailAddressesToDelete, aDbContext);

        foreach (CompanyMailAddress lCompanyMailAddress in aDataToUpdate.CompanyMailAddresses)
        {
            if (lCompanyMailAddress.CompanyMailID > 0)
            {
                // The tracked copy receives Address, Type, Comment and IsDefault, and the input
                // instance stays untracked. Every input id above 0 must belong to this company's
                // loaded addresses; otherwise FirstOrDefault returns null and the next line
                // throws.
                CompanyMailAddress lUpdateAddress = lCompany.CompanyMailAddresses.FirstOrDefault(d => d.CompanyMailID == lCompanyMailAddress.CompanyMailID);
                lUpdateAddress.Address = lCompanyMailAddress.Address;
                lUpdateAddress.Type = lCompanyMailAddress.Type;
                lUpdateAddress.Comment = lCompanyMailAddress.Comment;
                lUpdateAddress.IsDefault = lCompanyMailAddress.IsDefault;
                lUpdateAddress.LastModifiedByID = aEnvironment.CurrentUserId;
                lUpdateAddress.LastModifiedDate = DateTime.Now;

                aDbContext.Entry(lUpdateAddress).State = System.Data.Entity.EntityState.Modified;
            }
            else
            {
                lCompanyMailAddress.CreatedByID = aEnvironment.CurrentUserId;
                lCompanyMailAddress.CreationDate = DateTime.Now;

                aDbContext.CompanyMailAddresses.Add(lCompanyMailAddress);
                aDbContext.Entry(lCompanyMailAddress).State = System.Data.Entity.EntityState.Added;
            }
        }

        //----------------------------------------------------------------------

        //--- Telephones

        aDataToUpdate.CompanyTelephones.ForEach(ct => ct.CompanyID = lCompany.CompanyID);
        // Same diff as for mail addresses, keyed on CompanyTelephoneID.
        List<CompanyTelephone> lCompanyTelephonesToDelete = lCompany.CompanyTelephones.Where(d =>
            !aDataToUpdate.CompanyTelephones.Any(p => d.CompanyTelephoneID == p.CompanyTelephoneID)).ToList();
        XControllerDelete.DeleteEntities(aEnvironment, lCompanyTelephonesToDelete, aDbContext, false);

        foreach (CompanyTelephone lCompanyTelephone in aDataToUpdate.CompanyTelephones)
        {
            if (lCompanyTelephone.CompanyTelephoneID > 0)
            {
                // As with mail addresses, an input id above 0 must match a loaded telephone of
                // this company; only Number, Type, Comment and IsDefault are copied.
                CompanyTelephone lCompanyTelephoneUpdate = lCompany.CompanyTelephones.FirstOrDefault(d => d.CompanyTelephoneID == lCompanyTelephone.CompanyTelephoneID);
                lCompanyTelephoneUpdate.Number = lCompanyTelephone.Number;
                lCompanyTelephoneUpdate.Type = lCompanyTelephone.Type;
                lCompanyTelephoneUpdate.Comment = lCompanyTelephone.Comment;
                lCompanyTelephoneUpdate.IsDefault = lCompanyTelephone.IsDefault;
                lCompanyTelephoneUpdate.LastModifiedByID = aEnvironment.CurrentUserId;
                lCompanyTelephoneUpdate.LastModifiedDate = DateTime.Now;

                aDbContext.Entry(lCompanyTelephoneUpdate).State = System.Data.Entity.EntityState.Modified;
            }
            else
            {
                lCompanyTelephone.CreatedByID = aEnvironment.CurrentUserId;
                lCompanyTelephone.CreationDate = DateTime.Now;

                aDbContext.CompanyTelephones.Add(lCompanyTelephone);
                aDbContext.Entry(lCompanyTelephone).State = System.Data.Entity.EntityState.Added;
            }
        }

        //----------------------------------------------------------------------
        //--- Save data to database
        try
        {
            // Marking the company Modified makes SaveChanges write every scalar column, not only
            // the changed ones; all the additions, deletions and updates above go out in this one
            // call.
            aDbContext.Entry(lCompany).State = System.Data.Entity.EntityState.Modified;
            aDbContext.SaveChanges();
        }
        catch(Exception lEx)
        {
            // As in AddCompany, the failure is logged and the full exception text is returned,
            // while the pending changes stay in aDbContext.
            aEnvironment.Log(ErrorLogLevel.Error, nameof(XControllerCompany),
                $"{nameof(UpdateCompany)}: Error while saving changes!", lEx);
            return new Tuple<bool, string>(false,
                $"Unable to save updated central-based company with ID {aCompanyIdToUpdate} to the database! {lEx}");
        }

        return new Tuple<bool, string>(true, "");
    }

    //--------------------------------------------------------------------------
    //--- Private Methods
    //--------------------------------------------------------------------------

    /// <summary>
    /// The method 'DoAttributeStuffOnCreateAndUpdate'.
    /// </summary>
    private static void DoAttributeStuffOnCreateAndUpdate(Entities aDbContext, Company aCompany)
    {
        // For list-type attributes (EditableList, List, Pair), Value holds an option id as text.
        // It is kept as AttributeOptionID only if it parses and names one of that attribute's
        // options, e.g. "42" with option 42 present gives 42, while "abc" or an unknown "99" gives
        // null. Other types are untouched, and each value costs one query.
        foreach (CompanyAttributeValue lCompanyAttributeValue in aCompany.CompanyAttributeValues)
        {
            Attribute lAttribute = aDbContext.Attributes.Include(s => s.AttributeOptions)
                .FirstOrDefault(s => s.AttributeID == lCompanyAttributeValue.AttributeID);

            // The attribute must exist for the value's AttributeID; otherwise FirstOrDefault
            // returns null and this line throws.
            if (lAttribute.AttributeDataType == AttributeDataType.EditableList || lAttribute.AttributeDataType == AttributeDataType.List || lAttribute.AttributeDataType == AttributeDataType.Pair)
            {
                int lOptionId;
                if (int.TryParse(lCompanyAttributeValue.Value, out lOptionId)  && lAttribute.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
                {
                    lCompanyAttributeValue.AttributeOptionID = lOptionId;
                }
                else
                {
                    lCompanyAttributeValue.AttributeOptionID = null;
                }
            }
        }
    }
}
