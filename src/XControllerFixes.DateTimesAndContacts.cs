/*
 * Holds one-off data repairs run against the Entities context. The two public fixes each check a
 * TableUpgrade key first, do their work, and add the key afterwards, so a later call can skip the
 * work unless CheckFixedFlag is false. FixDateTimeAlreadyChecked rewrites date/time attribute
 * defaults and values as binary-encoded tick strings, trying several cultures on each.
 * ReplaceUserWithSameName merges users that share a user name into one ID with raw SQL and then
 * deletes the duplicates. FixEmailAddressesAndTelephoneNumbersChecked runs the address book
 * corrections and blanks departments whose short name is "...".
 */
using System;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
  public partial class XControllerFixes
  {
    /// <summary>
    /// Returns true when the key is already present or after the conversion has run, and false only
    /// for a null context; in that case no key is written, so a later call runs again.
    /// </summary>
    public static bool FixDateTimeAlreadyChecked(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
    {
      // Passing CheckFixedFlag as false ignores the key and repeats the conversion.
      if (CheckFixedFlag && TableUpgrade.KeyExists("DateTimeAlreadyChecked", null, aContext))
        return true;

      ErrorLogger.StaticLogger.Log(ErrorLogLevel.Event, "XControllerFixes", "FixDateTimeAlreadyChecked", null);
      if (aContext == null)
        return false;
      // Change detection is off while many entities load, so each edit below is flagged by setting
      // its Entry state to Modified, and SaveChanges still writes it; the setting is turned back
      // on after the block.
      aContext.Configuration.AutoDetectChangesEnabled = false;
      if (aContext.Attributes.Any(p => p.AttributeDataType == AttributeDataType.DateTime))
      {
        // This stays an unexecuted query; inside the Where calls below, Contains becomes a
        // subquery in SQL rather than a list held in memory.
        var attributesID = aContext.Attributes.Where(a => a.AttributeDataType == AttributeDataType.DateTime).Select(a => a.AttributeID);
        // Loads the DateTime attributes themselves as tracked entities, so their DefaultValue can
        // be rewritten.
        var attributes = aContext.Attributes.Where(a => a.AttributeDataType == AttributeDataType.DateTime).ToList();
        // Each value table is loaded fully into memory, limited to rows of DateTime attributes;
        // the nine tables are handled with the same loop further down.
        var projectAttributeValues = aContext.ProjectAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var folderAttributeValues = aContext.FolderAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var planCollectionAttributeValues = aContext.PlanCollectionAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var imageCollectionAttributeValues = aContext.ImageCollectionAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var imageAttributeValues = aContext.ImageAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var planAttributeValues = aContext.PlanAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var companyAttributeValues = aContext.CompanyAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var employeeAttributeValues = aContext.EmployeeAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        var qrCodeAttributeValues = aContext.QRCodeAttributeValues.Where(av => attributesID.Contains(av.AttributeID)).ToList();
        DateTimeStyles styles = DateTimeStyles.None;

        foreach (var attribute in attributes)
        {
          // The initial value is never used; TryParse overwrites it, and it is read only after a
          // successful parse.
          DateTime newTimeValue = DateTime.Now;
          // Only a default that ValueAsDateTime cannot read is rewritten; any other value is left
          // as it is.
          DateTime? defaultValueAsTime = attribute.DefaultValue.ValueAsDateTime();
          // The first culture in ProLocalization.DateTimeFormats that parses the string wins, so
          // the list order decides ambiguous text such as "03/04/2020" (March 4 or April 3). A
          // string that no culture parses stays unchanged.
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attribute.DefaultValue, culture, styles, out newTimeValue))
              {
                // Stores the ToBinary long as text; for an Unspecified-kind value this is just the
                // ticks, e.g. 2020-01-01 00:00 becomes "637134336000000000".
                attribute.DefaultValue = newTimeValue.ToBinary().ToString();
                // Needed because change detection is off; without it SaveChanges would not write
                // this edit.
                aContext.Entry(attribute).State = EntityState.Modified;
                break;
              }
        }

        // Project values follow the same rule as attribute defaults, but on the Value column; the
        // loops after this one repeat it for the other eight value tables.
        foreach (var attributeValue in projectAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in folderAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in planCollectionAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in imageCollectionAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in imageAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in planAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in companyAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in employeeAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }

        foreach (var attributeValue in qrCodeAttributeValues)
        {
          DateTime newTimeValue = DateTime.Now;
          DateTime? defaultValueAsTime = attributeValue.Value.ValueAsDateTime();
          if (!defaultValueAsTime.HasValue)
            foreach (CultureInfo culture in ProLocalization.DateTimeFormats)
              if (DateTime.TryParse(attributeValue.Value, culture, styles, out newTimeValue))
              {
                attributeValue.Value = newTimeValue.ToBinary().ToString();
                aContext.Entry(attributeValue).State = EntityState.Modified;
                break;
              }
        }
        // A single SaveChanges writes all the edited tables. If it fails, the error is logged and
        // execution still goes on to set the key and return true.
        try
        {
          aContext.SaveChanges();
        }
        catch (Exception ex)
        {
          ErrorLogger.StaticLogger.Log(ErrorLogLevel.FatalError, "XControllerFixes", "FixDateTimeAlreadyChecked", ex);
        }
      }
      // Also reached when no DateTime attribute exists; then nothing is converted, but the key is
      // still written.
      aContext.Configuration.AutoDetectChangesEnabled = true;
      if (SetFixedFlag)
        TableUpgrade.AddKey("DateTimeAlreadyChecked", null, false, aContext);
      return true;
    }

    /// <summary>
    /// Keeps aUserID and points every user reference held by any other user with the same UserName
    /// at it, then deletes those other users. E.g. for aUserID 5 with user 9 sharing its name, rows
    /// with CreatedById 9 become 5, and user 9 is removed. Nothing happens if Find returns null.
    /// </summary>
    private static void ReplaceUserWithSameName(int aUserID, Entities aContext)
    {
      string lSqlQuery = "";
      int lUserID = aUserID;
      var user = aContext.Users.Find(aUserID);
      if (user != null)
      {
        // In these interpolated strings {{0}} becomes a literal {0}, which ExecuteSqlCommand binds
        // to user.UserName as a parameter; the table name and ID are written straight into the
        // text.
        foreach (var _table in GartetixConstant.AllModelBaseTables)
        {
          // The UserID <> lUserID filter keeps the kept user out of the set being replaced, so its
          // own rows are not touched.
          lSqlQuery = $"UPDATE {_table} SET CreatedById = {lUserID} WHERE CreatedById IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
          lSqlQuery = $"UPDATE {_table} SET LastModifiedById = {lUserID} WHERE LastModifiedById IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
          lSqlQuery = $"UPDATE {_table} SET DeletedById = {lUserID} WHERE DeletedById IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
        }
        // These tables have only a CreatedById column, so only that column is repointed.
        foreach (var _tableName in GartetixConstant.AllOnlyCreatedByIDTables)
        {
          lSqlQuery = $"UPDATE {_tableName} SET CreatedById = {lUserID} WHERE CreatedById IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
        }
        // Covers tables whose user reference column is named UserId.
        foreach (var _tableName in GartetixConstant.AllUserIDTables)
        {
          lSqlQuery = $"UPDATE {_tableName} SET UserId = {lUserID} WHERE UserId IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
        }
        // Covers tables whose user reference column is named User_UserID.
        foreach (var _tableName in GartetixConstant.AllUserIDAutogeneratedTables)
        {
          lSqlQuery = $"UPDATE {_tableName} SET User_UserID = {lUserID} WHERE User_UserID IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
        }
        // These tables link two users, so both User_UserID and User_UserID1 are repointed.
        foreach (var _tableName in GartetixConstant.AllUserIDToUserIDAutogeneratedTables)
        {
          lSqlQuery = $"UPDATE {_tableName} SET User_UserID = {lUserID} WHERE User_UserID IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
          lSqlQuery = $"UPDATE {_tableName} SET User_UserID1 = {lUserID} WHERE User_UserID1 IN (  SELECT UserId FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID})";
          aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
        }
        // Runs last, after every reference has been moved, so no updated table is left pointing at
        // a removed user.
        lSqlQuery = $"DELETE FROM Users WHERE UserName = {{0}} AND UserID <> {lUserID}";
        aContext.Database.ExecuteSqlCommand(lSqlQuery, user.UserName);
      }
    }

    /// <summary>
    /// Returns nothing and, unlike the date fix, does no null check on aContext.
    /// </summary>
    public static void FixEmailAddressesAndTelephoneNumbersChecked(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
    {
      // Runs when the check is turned off or the key is missing.
      if (!CheckFixedFlag || !TableUpgrade.KeyExists("EmailAddressesAndTelephoneNumbersChecked", null, aContext))
      {
        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Event, "XControllerFixes", "MailsAndTelephonesAlreadyChecked", null);
        // These two calls sit outside the try, so an exception from them leaves the method before
        // the key is written.
        AddressBookStatics.CheckAndCorrectMailAddressesAndPhoneNumbers(aContext);
        AddressBookStatics.CheckAndCorrectStandardsInMailAddressesAndPhoneNumbers(aContext);
        try
        {
          // Matches only an exact "..." short name; the query is materialized with ToList before
          // the names are blanked. SaveChanges picks up these edits through change detection while
          // AutoDetectChangesEnabled is on.
          aContext.Departments.Where(m => m.DepartmentShort == "...").ToList().ForEach(m =>
           {
             m.DepartmentShort = "";
             m.DepartmentLong = "";
           });
          aContext.SaveChanges();
        }
        catch (Exception ex)
        {
          // A failure here is logged, and the key is still written below.
          ErrorLogger.StaticLogger.Log(ErrorLogLevel.FatalError, "XControllerFixes", "FixEmailAddressesAndTelephoneNumbersChecked - Error while DepartmentsCheck", ex);
        }
        if (SetFixedFlag)
          TableUpgrade.AddKey("EmailAddressesAndTelephoneNumbersChecked", null, false, aContext);
      }
    }
  }
}
