/*
 * Builds central address-book records from project data and prepares the SQL Server database the
 * application runs on. The employee routine reads one project-level employee record through the
 * shared Entities context and builds a new central Employee from it, with copied image, mail
 * addresses, telephones, functions and department. It stores the result with several SaveChanges
 * calls, so some parts can already be saved when a later step fails. The two SQL Server routines
 * act only when the context's connection is a SqlConnection, log their errors and report success
 * as a bool. The full-text routine skips its work once an upgrade key is present and writes that
 * key after a SQL Server run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {

        /// <summary>
        /// Returns a new central Employee copied from aEmployeeProjectData, owned by aCompany and
        /// linked back through aEmployeeProjectData.Employee; any global Function it has to create
        /// is also appended to the caller's aFunctionsForGartetix7 list. The employee object exists
        /// before the try block, so on an exception the error is only logged and the object is
        /// returned as far as it was filled, while functions or departments saved earlier stay in
        /// the database.
        /// </summary>
        static Employee syncProjectABToCentralAB_CreateMatchingEmployee(EmployeeProjectData aEmployeeProjectData, Company aCompany, int aProjectID, Entities aContext, List<Function> aFunctionsForGartetix7)
        {
            var lNewEmployee = new Employee();
            try
            {
                //Sync Employee
                EmployeeProjectData lSourceEmployeeProjectData = aEmployeeProjectData;

                // Every entity created here gets the same audit stamp: current time, current
                // user's ID and the offline flag from RightsManager for both the created and
                // changed markers.
                lNewEmployee.CreationDate = DateTime.Now;
                lNewEmployee.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                lNewEmployee.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewEmployee.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                lNewEmployee.EmployeeShort = lSourceEmployeeProjectData.EmployeeShort;
                lNewEmployee.EmployeeFirstName = lSourceEmployeeProjectData.EmployeeFirstName;
                lNewEmployee.EmployeeLastName = lSourceEmployeeProjectData.EmployeeLastName;
                lNewEmployee.EmployeeAbbreviation = lSourceEmployeeProjectData.EmployeeAbbreviation;
                lNewEmployee.EmployeeGender = lSourceEmployeeProjectData.EmployeeGender;
                lNewEmployee.EmployeeTitle = lSourceEmployeeProjectData.EmployeeTitle;
                lNewEmployee.EmployeePostTitle = lSourceEmployeeProjectData.EmployeePostTitle;
                lNewEmployee.EmployeeDisplayFormat = lSourceEmployeeProjectData.EmployeeDisplayFormat;
                lNewEmployee.EmployeeTitleIntern = lSourceEmployeeProjectData.EmployeeTitleIntern;
                // never copy signet!
                lNewEmployee.EmployeeIsDisabled = lSourceEmployeeProjectData.EmployeeIsDisabled;

                // The image bytes are copied into a new BinaryImage instead of pointing the
                // central employee at the project's image row, so each record ends up with its own
                // image entity.
                if (lSourceEmployeeProjectData.BinaryImageID != null)
                {
                    var lSourceImage = aContext.BinaryImages.Find(lSourceEmployeeProjectData.BinaryImageID);
                    BinaryImage lImage = new BinaryImage();
                    lImage.CreationDate = DateTime.Now;
                    lImage.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                    lImage.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                    lImage.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                    lImage.OriginalImage = lSourceImage.OriginalImage;
                    lImage.ModifiedImage = lSourceImage.ModifiedImage;
                    lImage.ThumbnailImage = lSourceImage.ThumbnailImage;
                    lNewEmployee.EmployeeImage = lImage;
                }

                // ToList runs the query completely before the loop starts adding new entities to
                // the context; each project mail address becomes a new EmployeeMailAddress that
                // keeps its IsDefault and Type.
                foreach (var lMailAddress in aContext.EmployeeProjectDataMailAddresses.Where(s => s.EmployeeProjectDataID == lSourceEmployeeProjectData.EmployeeProjectDataID).ToList())
                {
                    EmployeeMailAddress lMail = new EmployeeMailAddress();
                    lMail.CreationDate = DateTime.Now;
                    lMail.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                    lMail.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                    lMail.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                    lMail.Address = lMailAddress.Address;
                    lMail.Comment = lMailAddress.Comment;
                    lMail.IsDefault = lMailAddress.IsDefault;
                    lMail.Type = lMailAddress.Type;

                    lNewEmployee.EmployeeMailAddresses.Add(lMail);
                }

                // Telephones are copied the same way as mail addresses, one new EmployeeTelephone
                // per project telephone row, default flag and type kept.
                foreach (var lTelephone in aContext.EmployeeProjectDataTelephones.Where(s => s.EmployeeProjectDataID == lSourceEmployeeProjectData.EmployeeProjectDataID).ToList())
                {
                    EmployeeTelephone lTel = new EmployeeTelephone();
                    lTel.CreationDate = DateTime.Now;
                    lTel.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                    lTel.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                    lTel.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                    lTel.Number = lTelephone.Number;
                    lTel.Comment = lTelephone.Comment;
                    lTel.IsDefault = lTelephone.IsDefault;
                    lTel.Type = lTelephone.Type;

                    lNewEmployee.EmployeeTelephones.Add(lTel);
                }

                // not all employees have functions.
                // all employees (centralized) should have the global centraldefaults
                // we must treat those in global functions as not beeing deleted, but also not copying copies.
                // so we have to enumerate the functions and create only central copies, not copies of those
                // a new employee cannot have functions, so this is a bit difficult

                foreach (EmployeeFunction lSourceEmployeeFunction in aContext.EmployeeFunctions.Include(s => s.Function).Where(s => s.EmployeeProjectDataID == lSourceEmployeeProjectData.EmployeeProjectDataID && s.Function.ProjectID != null).ToList())
                {
                    // keep in mind that for a (new) employee, the function exists only once.
                    // e.g. either ACCO exists OR GENERAL for example.
                    Function lSourceFunction = lSourceEmployeeFunction.Function;
                    // should always exist!
                    Function lModelFunction = aContext.Functions.FirstOrDefault(s => s.FunctionShort == lSourceFunction.FunctionShort && s.ProjectID == null);
                    // if it does not exist, it should do it.
                    if (lModelFunction == null)
                    {
                        // Reached when no global function (ProjectID null) with the same
                        // FunctionShort exists yet: a global copy is built from the project
                        // function, and only in this case is the source employee-function link
                        // marked deleted with the current time and user. The filter above yields
                        // only functions tied to a project, so links to functions that are already
                        // global are not carried over by this loop.
                        lModelFunction = new Function();
                        lModelFunction.CreationDate = DateTime.Now;
                        lModelFunction.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lModelFunction.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                        lModelFunction.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                        lModelFunction.FunctionShort = lSourceEmployeeFunction.Function.FunctionShort;
                        lModelFunction.FunctionLong = lSourceEmployeeFunction.Function.FunctionLong;
                        lModelFunction.FunctionType = lSourceEmployeeFunction.Function.FunctionType;
                        lModelFunction.IsArchived = lSourceEmployeeFunction.Function.IsArchived;
                        lModelFunction.ProjectID = null;

                        lSourceEmployeeFunction.IsDeleted = true;
                        lSourceEmployeeFunction.DeletionDate = DateTime.Now;
                        lSourceEmployeeFunction.DeletedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        // The caller's list collects each newly created global function, and
                        // adding it to the context lets the save below store it.
                        aFunctionsForGartetix7.Add(lModelFunction);
                        // LINQ queries against the context go to the database and do not see
                        // entities that are only added, so saving here lets a later source
                        // function with the same FunctionShort find this row instead of creating a
                        // second global copy; it also gives the function its stored key before
                        // FunctionID is read below.
                        aContext.Functions.Add(lModelFunction);
                        // need to save immediately, since lSourceFunction returns values only once.
                        aContext.SaveChanges();
                    }

                    //add to Employee
                    EmployeeFunction lNewEmployeeFunction = new EmployeeFunction();
                    // The model function was either loaded or just saved, so its FunctionID is a
                    // stored key; a project function with short 'ACCO' is thus linked to the
                    // global 'ACCO' row, and the default flag comes from the source link.
                    lNewEmployeeFunction.FunctionID = lModelFunction.FunctionID;
                    lNewEmployeeFunction.IsDefault = lSourceEmployeeFunction.IsDefault;
                    lNewEmployee.EmployeeFunctions.Add(lNewEmployeeFunction);
                }


                // An employee on the default department keeps it; any other department is matched
                // by DepartmentShort only among departments linked to aCompany, so the match is
                // per company.
                if (lSourceEmployeeProjectData.DepartmentID != Department.DefaultDepartment.DepartmentID)
                {
                    Department lSourceDepartment = aContext.Departments.Find(lSourceEmployeeProjectData.DepartmentID);
                    // as in pro, there is one department globally.
                    Department lModelDepartment = aContext.Departments.FirstOrDefault(s => s.Companies.Any(x => x.CompanyID == aCompany.CompanyID) && s.DepartmentShort == lSourceDepartment.DepartmentShort);
                    // so if it does not exist, create:
                    if (lModelDepartment == null)
                    {
                        // No department with that short exists for aCompany yet: one is created
                        // from the source's short and long names, linked to the company and saved
                        // at once so its DepartmentID can be assigned below.
                        lModelDepartment = new Department();
                        lModelDepartment.CreationDate = DateTime.Now;
                        lModelDepartment.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lModelDepartment.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                        lModelDepartment.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

                        lModelDepartment.DepartmentShort = lSourceDepartment.DepartmentShort;
                        lModelDepartment.DepartmentLong = lSourceDepartment.DepartmentLong;
                        lModelDepartment.Companies.Add(aCompany);
                        aContext.Departments.Add(lModelDepartment);
                        aContext.SaveChanges();

                    }
                    lNewEmployee.DepartmentID = lModelDepartment.DepartmentID;
                }
                else
                {
                    lNewEmployee.DepartmentID = Department.DefaultDepartment.DepartmentID;
                }

                // The employee is added to the context and the project record's Employee reference
                // is set before one final SaveChanges stores the employee together with its image,
                // mail addresses, telephones and function links.
                lNewEmployee.Company = aCompany;
                aContext.Employees.Add(lNewEmployee);
                aEmployeeProjectData.Employee = lNewEmployee;
                aContext.SaveChanges();
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "syncProjectABToCentralAB_CreateMatchingEmployee", "Error while creating Employee for sync.", ex);
            }
            return lNewEmployee;
        }
        /// <summary>
        /// Creates the full-text catalog and index on NormalizedReportItems, with lLanguage
        /// choosing the language of every indexed column. Returns true when the upgrade key is
        /// already set, when the provider is not SQL Server, or after a run without exceptions;
        /// returns false only when an exception reaches the outer catch, in which case the key
        /// stays unset and the next call tries again.
        /// </summary>
        public static bool UpgradeSQLServerFulltextIndex(Entities aContext, PrintLanguage lLanguage = PrintLanguage.German)
        {
            if (!TableUpgrade.KeyExists("FullTextIndexOnSqlServerPrepared", 0, aContext))
            {

                string lLastExecuted = string.Empty;
                try
                {
                    // The SQL work runs on a separate default context and a raw SqlConnection
                    // built from its connection string, while aContext serves only for the
                    // upgrade-key checks; for other providers nothing is done and the key is not
                    // written.
                    using (Entities lContext = CurrentState.GetDefaultEntities())
                    {
                        // now work against the database directly, open a sqlconnection
                        if (lContext.Database.Connection.GetType() == typeof(SqlConnection))
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpgradeSQLServerFulltextIndex", "Servertype identified as SQL-Server.");
                            // its SqlServer
                            using (SqlConnection lSqlConnection = new SqlConnection(lContext.Database.Connection.ConnectionString))
                            {
                                try
                                {
                                    lSqlConnection.Open();

                                    // create FullText Catalogue
                                    using (SqlCommand lSqlCommand = lSqlConnection.CreateCommand())
                                    {
                                        // FULLTEXTSERVICEPROPERTY('IsFullTextInstalled') returns 1
                                        // when the full-text component is installed; a result that
                                        // does not parse as an int throws into the catch below.
                                        lSqlCommand.CommandText = "SELECT FULLTEXTSERVICEPROPERTY('IsFullTextInstalled')";

                                        int lSqlScalarValue = 0;
                                        if (!int.TryParse(lSqlCommand.ExecuteScalar().ToString(), out lSqlScalarValue))
                                        {
                                            throw new Exception("Could not parse ScalarValue from 'SELECT FULLTEXTSERVICEPROPERTY('IsFullTextInstalled')'");
                                        }
                                        // Without full-text support the user only sees an
                                        // informational dialog and no exception is raised, so the
                                        // upgrade key is still written afterwards and the dialog
                                        // is not shown again for this database.
                                        if (lSqlScalarValue != 1)
                                        {
                                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpgradeSQLServerFulltextIndex", "FullTextIndex not installed on SQL-Server!");
                                            MessageDialog.Show(ProLocalization.resMan.GetString("InfoFullTextIndexNotInstalled"), ProLocalization.resMan.GetString("ProtocolSearchFeature"), MessageBoxButtons.OK, MessageDialogIcon.Promotion);
                                        }
                                        else
                                        {
                                            // The IF NOT EXISTS guard turns a rerun into a no-op,
                                            // and AS DEFAULT makes this catalog the database's
                                            // default full-text catalog.
                                            lSqlCommand.CommandText = "IF NOT EXISTS (SELECT * FROM sys.fulltext_catalogs WHERE name = 'ItemContentCatalog') BEGIN CREATE FULLTEXT CATALOG ItemContentCatalog AS DEFAULT END";
                                            lSqlCommand.ExecuteNonQuery();
                                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpgradeSQLServerFulltextIndex", "FullText Catalog created.");

                                            string lLanguageCode = "1031";
                                            // Any PrintLanguage not listed, German included, falls
                                            // back to 1031, the value already set before the
                                            // switch.
                                            switch (lLanguage)
                                            {
                                                case PrintLanguage.English:
                                                    lLanguageCode = "1033";
                                                    break;
                                                case PrintLanguage.Italian:
                                                    lLanguageCode = "1040";
                                                    break;
                                                case PrintLanguage.French:
                                                    lLanguageCode = "1036";
                                                    break;
                                                case PrintLanguage.German:
                                                default:
                                                    lLanguageCode = "1031";
                                                    break;
                                            }

                                            // create FullText Indicies
                                            lSqlCommand.CommandText = $"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'NormalizedReportItems') AND EXISTS (SELECT * FROM sys.fulltext_catalogs WHERE name = 'ItemContentCatalog') AND NOT EXISTS (SELECT * FROM sys.fulltext_indexes WHERE object_id = OBJECT_ID('NormalizedReportItems')) BEGIN CREATE FULLTEXT INDEX ON NormalizedReportItems(ReportItemShort LANGUAGE {lLanguageCode}, ReportItemContent LANGUAGE {lLanguageCode}, ReportItemComment LANGUAGE {lLanguageCode}, InvolvedData LANGUAGE {lLanguageCode}, MetaData LANGUAGE {lLanguageCode}) KEY INDEX [PK_dbo.NormalizedReportItems] ON ItemContentCatalog; END";
                                            // The index is created only when the table and catalog
                                            // exist and the table has no full-text index yet, so
                                            // an index that already exists keeps the language it
                                            // was built with; it is keyed on the primary key index
                                            // PK_dbo.NormalizedReportItems.
                                            lSqlCommand.ExecuteNonQuery();
                                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "XControllerFixes.UpgradeSQLServerFulltextIndex", $"FullText Indicies created with LCID {lLanguageCode}.");
                                        }
                                    }
                                }
                                catch (Exception lSqlApplyException)
                                {
                                    // Logs at this level and rethrows, so the outer catch returns
                                    // false and the upgrade key is not written.
                                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.UpgradeSQLServerFulltextIndex", $"Error while upgrading SQL-Server with FullText Index. Excecution stopped at Statement: {lLastExecuted}");
                                    throw;
                                }
                                finally
                                {
                                    lSqlConnection.Close();
                                }
                            }

                            // The key is checked again right before adding it, so AddKey is
                            // skipped if the key is already present at this point.
                            if (!TableUpgrade.KeyExists("FullTextIndexOnSqlServerPrepared", 0, aContext))
                            {
                                TableUpgrade.AddKey("FullTextIndexOnSqlServerPrepared", 0, true, aContext);
                            }
                        }
                    }
                }
                catch (Exception lSerialEx)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.UpgradeSQLServerFulltextIndex", $"Error while upgrading SQL-Server with FullText Index.", lSerialEx);
                    return false;
                }
            }
            return true;
        }

        // für den kompatibiltätsmodus
        // https://docs.microsoft.com/en-us/sql/t-sql/statements/alter-database-transact-sql-compatibility-level?view=sql-server-ver15

        public static bool CheckAndFixSQLServerCompatibility(Entities aContext)
        {
            // we need to execute the following SQL-Commands:
            // SELECT compatibility_level  FROM sys.databases WHERE name = 'AdventureWorks2012';
            // SELECT CONVERT(tinyint, SUBSTRING((SELECT CONVERT(nvarchar(128), SERVERPROPERTY('ProductVersion'))), 0, CHARINDEX('.' , (SELECT CONVERT(nvarchar(128), SERVERPROPERTY('ProductVersion'))))))
            // ALTER DATABASE [AdventureWorks2012] SET COMPATIBILITY_LEVEL = 120;
            try
            {
                //execute:
                if (aContext.Database.Connection.GetType() == typeof(SqlConnection))
                {

                    //sqlserver:
                    string lDatabaseName = aContext.Database.Connection.Database;
                    // SqlQuery binds the positional argument lDatabaseName to @p0; Single throws
                    // when no row or several rows match, which ends in the catch and returns
                    // false.
                    string lSQL = "SELECT compatibility_level  FROM sys.databases WHERE name = @p0;";
                    byte lCompatibilityLevel = aContext.Database.SqlQuery<byte>(lSQL, lDatabaseName).Single();

                    // Takes the major version from ProductVersion: SUBSTRING starting at 0 with a
                    // length equal to the position of the first dot returns exactly the characters
                    // before that dot, e.g. a dot at position 3 yields the first two characters,
                    // which CONVERT turns into a byte.
                    lSQL = "Select CONVERT(tinyint, SUBSTRING((SELECT CONVERT(nvarchar(128), SERVERPROPERTY('ProductVersion'))), 0, CHARINDEX('.' , (SELECT CONVERT(nvarchar(128), SERVERPROPERTY('ProductVersion'))))))";
                    byte lSQLServerVersion = aContext.Database.SqlQuery<byte>(lSQL).Single();

                    // The target level is the major version multiplied by Milestone3GlobalSteps;
                    // the database is altered only when its current level differs, so a matching
                    // database is left as it is.
                    if (lSQLServerVersion * Milestone3GlobalSteps != lCompatibilityLevel)
                    {
                        // The database name goes into the statement in brackets with each ']'
                        // doubled, because ALTER DATABASE takes no parameter for the name;
                        // DoNotEnsureTransaction keeps EF from wrapping the command in a
                        // transaction, which SQL Server does not allow for ALTER DATABASE.
                        lSQL = string.Format("ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL = {1};", (lDatabaseName ?? string.Empty).Replace("]", "]]"), lSQLServerVersion * Milestone3GlobalSteps);
                        aContext.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, lSQL);
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.CheckAndFixSQLServerCompatibility(Entities aContext)", string.Format("Database Compatibility updated from {0} to {1} for Database: {2}", lCompatibilityLevel, lSQLServerVersion * Milestone3GlobalSteps, lDatabaseName));
                    }
                }
                // Providers other than SQL Server also reach this point and count as success.
                return true;
            }
            catch (Exception lCtex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.CheckAndFixSQLServerCompatibility(Entities aContext)", "Error while checking or setting compatibility mode.", lCtex);
                return false;
            }

        }

        /// <summary>
        /// Reads a string column from a data reader by its zero-based ordinal, returning an empty
        /// string for a DBNull value instead of calling GetString on it.
        /// </summary>
        static string GetReaderString(System.Data.Common.DbDataReader aReader, int aColumnNumber)
        {
            if (!aReader.IsDBNull(aColumnNumber))
                return aReader.GetString(aColumnNumber);
            else
                return "";
        }
    }
}
