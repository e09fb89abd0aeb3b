/*
 * Finds rows that point at rows already marked deleted, then either marks them deleted too
 * (isdeleted, deleter, date) or clears or redirects the link, using raw SQL statements run in a
 * fixed order against a SQL CE database. Later statements read the flags written by earlier ones,
 * so the order forms a cascade: a deleted company reaches its employees, then their addresses,
 * functions and attribute values in the same run. Two statements repeat until they change nothing,
 * to reach nested chapters and report items at any depth. The work runs inside one transaction
 * that the method opens and commits only when the caller has none open. Filters and change
 * auto-detection are switched off meanwhile, a progress display can be stepped, and failures are
 * logged and returned as false.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EntityFramework.DynamicFilters;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;

namespace Gartetix.GartetixX.Data
{
	//*************************************************************************
	/// <summary>
	/// ControllerCleanDatabase class.
	/// </summary>
	//*************************************************************************
	
	public static partial class XControllerCleanDatabase
	{
		//*********************************************************************
		/// <summary>
		/// Deletes orphaned data.
		/// 
		/// SQL CE only.
		/// 
		/// This function modifies and deletes rows without checking the
		/// LastChangedID.  It is assumed that only one user would be making
		/// modifications with the database when this is called.
		/// </summary>
		/// <param name="aEnvironment">Current user environment</param>
		/// <param name="aUseMessageProgress">TRUE to use the message progress</param>
		/// <param name="aContext">Optional database context</param>
		/// <returns>TRUE if the deletion was successful</returns>
		//*********************************************************************
		
		public static bool DeleteOrphans_SQLCE(CurrentUserEnvironment aEnvironment, bool aUseMessageProgress, Entities aContext)
		{
			// Declared before the try so the catch block can still reach it and roll back a
			// transaction this method opened. It stays null until the context's current
			// transaction is read below.
			System.Data.Entity.DbContextTransaction iTransaction = null;
			// True only when this method began the transaction itself. It starts as false so that
			// an exception thrown before the transaction check can never lead the catch block to
			// roll back a transaction owned by someone else.
			bool iCommitTransaction = false;
			try
			{
				// Diagnostic start marker. The matching End entry is written from the finally
				// block, so a log reader sees both markers even when the cleanup fails part way.
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Diagnostic, "XControllerCleanDatabase.DeleteOrphans", "Start");
				
				// Filters are switched off before any SQL runs. The finally block switches them
				// back on, whatever the outcome. Change auto-detection, turned off on the next
				// line, is likewise set back to true there.
				aContext.DisableAllFilters();
				  // Disable all filters.
				aContext.Configuration.AutoDetectChangesEnabled = false;
				// Holds the affected-row count of the looped updates further down. It is set to 1
				// again right before each loop so that each loop body runs at least once.
				int iChanges = 1;
				// Picks up a transaction the caller may already have opened on this context, so
				// all statements below become part of the caller's unit of work instead of a
				// separate one.
				iTransaction = aContext.Database.CurrentTransaction;
				// Only the opener commits. When the caller owns the transaction, this method
				// neither commits nor rolls it back and leaves that decision to the caller.
				iCommitTransaction = (iTransaction == null);
				if (iCommitTransaction == true)
				{
					// Opened on the context's own database connection, so the ExecuteSqlCommand
					// and SqlQuery calls below run inside it until CommitAndDispose or the
					// rollback in the catch block ends it.
					iTransaction = aContext.Database.BeginTransaction();
				}
				// Converted to 1 or 0 because it is bound as a SQL parameter and written into the
				// changedinlaptopmode column of each row an update touches. For example, offline
				// mode gives {0} = 1 in each update below.
				int iChangedInLaptopMode = RightsManager.IsInOfflineMode == true ? 1 : 0;
				// First cascade step: settings that belong to users already flagged deleted are
				// flagged too. As in the soft-delete updates that follow, {0} and {1} are bound to
				// the offline flag and the current user's id, getdate() takes the date from the
				// database clock, and the isdeleted = 0 guard leaves rows that were already
				// deleted alone, so their original deleter and date are kept.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	UserSettings" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		UserID is not null and " +
						"		UserID in " +
						"		(" +
						"			select" +
						"				UserID " +
						"			from" +
						"				Users " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				// A progress step follows most statements in this method, so adding or removing a
				// statement changes how many Step calls a run makes. Steps happen only when the
				// caller asked for progress.
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Mail addresses of companies flagged deleted are flagged. The companyid is not
				// null test leaves rows that have no company untouched; IN would not match a NULL
				// either.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companymailaddresses" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyid is not null and " +
						"		companyid in " +
						"		(" +
						"			select" +
						"				companyid " +
						"			from" +
						"				companies " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same rule for company telephones. It does not read the flags of the previous
				// step, so the two company-level statements do not depend on each other.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companytelephones" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyid is not null and " +
						"		companyid in " +
						"		(" +
						"			select" +
						"				companyid " +
						"			from" +
						"				companies " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Employees of deleted companies are flagged here, before the employee mail
				// address and telephone steps. For example, if company 7 was deleted earlier, its
				// employee 12 is flagged now, so the next two statements can catch employee 12's
				// addresses and phones in this same run.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employees" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyid is not null and " +
						"		companyid in " +
						"		(" +
						"			select" +
						"				companyid " +
						"			from" +
						"				companies " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Matches both employees that were deleted before the call and those just flagged
				// through their company.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeemailaddresses" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeid is not null and " +
						"		employeeid in " +
						"		(" +
						"			select" +
						"				employeeid " +
						"			from" +
						"				employees " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same employee-based rule, applied to telephones.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeetelephones" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeid is not null and " +
						"		employeeid in " +
						"		(" +
						"			select" +
						"				employeeid " +
						"			from" +
						"				employees " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Company project data of deleted projects is flagged. There is no projectid is
				// not null test here, which leaves the result unchanged because IN never matches a
				// NULL projectid.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	projectid in " +
						"	(" +
						"		select" +
						"			projectid" +
						"		from" +
						"			projects " +
						"		where" +
						"			isdeleted = 1" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Depends on the previous step: project data flagged a moment ago through its
				// project makes its mail addresses orphans as well, so they are caught now rather
				// than on a later run.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyprojectdatamailaddresses" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyprojectdataid is not null and " +
						"		companyprojectdataid in " +
						"		(" +
						"			select" +
						"				companyprojectdataid " +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Telephones of flagged company project data, following the same rule as the mail
				// addresses above.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyprojectdatatelephones" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyprojectdataid is not null and " +
						"		companyprojectdataid in " +
						"		(" +
						"			select" +
						"				companyprojectdataid " +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Employee project data hangs off company project data, so it is flagged after the
				// company project data steps. The employee-level mail and phone steps come next
				// because they need these flags.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyprojectdataid is not null and " +
						"		companyprojectdataid in " +
						"		(" +
						"			select" +
						"				companyprojectdataid " +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Mail addresses of employee project data flagged so far, including rows flagged
				// one step earlier.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatamailaddresses" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeprojectdataid is not null and " +
						"		employeeprojectdataid in " +
						"		(" +
						"			select" +
						"				employeeprojectdataid " +
						"			from" +
						"				employeeprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Telephones of employee project data, with the same parent test as the mail
				// addresses.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatatelephones" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeprojectdataid is not null and " +
						"		employeeprojectdataid in " +
						"		(" +
						"			select" +
						"				employeeprojectdataid " +
						"			from" +
						"				employeeprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Live company project data whose company is deleted is kept, and only its
				// companyid link is cleared. Only changedinlaptopmode is stamped, so no deleter or
				// deletion date is recorded, and only one parameter is passed because the text
				// uses only {0}.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	companyid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	companyid is not null and " +
						"	companyid in " +
						"	(" +
						"		select" +
						"			companyid" +
						"		from" +
						"			companies " +
						"		where" +
						"			isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same link clearing for employee project data that points at a flagged employee,
				// including employees flagged through their company earlier in this run.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	employeeid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	employeeid is not null and " +
						"	employeeid in " +
						"	(" +
						"		select" +
						"			employeeid" +
						"		from" +
						"			employees " +
						"		where" +
						"			isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// ohne leere Abteilung (noch kein Adressbuch-Eintrag) NULL, wie die Unterabfrage der MS-SQL-Variante
				int? iDepNull = aContext.Database.SqlQuery<int?>(
					"select top(1)" +
					"	departmentid " +
					"from " +
					"	departments " +
					"where " +
					"	isdeleted = 0 and " +
					"	(" +
					"		departmentlong ='' and " +
					"		departmentshort=''" +
					")"
					).FirstOrDefault();
				// Employees in a deleted department are moved to the department found just above,
				// one that is live and has both its long and short names empty. With top(1) and no
				// order by, any one of several such departments may be picked. iDepNull can be
				// null, and it is passed unchanged as parameter {1}.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employees" +
						" set " +
						"	changedinlaptopmode = {0}, " +
						"	departmentid = {1} " +
						"where " +
						"	isdeleted = 0 and " +
						"	departmentid is not null and " +
						"	departmentid in " +
						"	(" +
						"	select" +
						"		departmentid" +
						"	from" +
						"		departments " +
						"	where" +
						"		isdeleted =1" +
						");",
						iChangedInLaptopMode,
						iDepNull
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same reassignment for employee project data. It reuses the department found once
				// above instead of querying again, so both tables end up pointing at the same
				// department.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}, " +
						"	departmentid = {1} " +
						"where " +
						"	isdeleted = 0 and " +
						"	departmentid is not null and " +
						"	departmentid in " +
						"	(" +
						"	select" +
						"		departmentid" +
						"	from" +
						"		departments " +
						"	where" +
						"		isdeleted = 1" +
						");",
						iChangedInLaptopMode,
						iDepNull
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Functions of deleted projects are flagged before the company and employee
				// function steps, because both of those also look for deleted functions.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	functions" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// A company function is flagged when any one of three parents is deleted: its
				// company, its function (including functions just flagged through their project)
				// or its company project data. AND binds tighter than OR, so each 'x is not null
				// and x in (...)' pair inside the outer parentheses forms one alternative.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyfunctions" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyid is not null and " +
						"		companyid in " +
						"		(" +
						"			select" +
						"				companyid" +
						"			from" +
						"				companies " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						"		OR" +
						"		functionid is not null and " +
						"		functionid in " +
						"		(" +
						"			select" +
						"				functionid" +
						"			from" +
						"				functions " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						"		OR" +
						"		companyprojectdataid is not null and" +
						"		companyprojectdataid in" +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same three-way test for employee functions, with employee, function and employee
				// project data as the parents.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeefunctions" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeid is not null and " +
						"		employeeid in " +
						"		(" +
						"			select" +
						"				employeeid" +
						"			from" +
						"				employees " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						"		OR" +
						"		functionid is not null and " +
						"		functionid in " +
						"		(" +
						"			select" +
						"				functionid" +
						"			from" +
						"				functions " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						"		OR" +
						"		employeeprojectdataid is not null and" +
						"		employeeprojectdataid in" +
						"		(" +
						"			select" +
						"				employeeprojectdataid" +
						"			from" +
						"				employeeprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Projects themselves are not flagged here. Only ProjectAuthorID is cleared on
				// live projects, and it is compared with companyprojectdataid values.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projects" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	ProjectAuthorID = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		ProjectAuthorID is not null and " +
						"		ProjectAuthorID in " +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// ClientID is cleared the same way, again by comparing it with company project
				// data ids.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projects" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	ClientID = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		ClientID is not null and " +
						"		ClientID in " +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Third independent link on projects. These three updates touch only live projects
				// and can run in any order among themselves.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projects" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	ProjectAddressID = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		ProjectAddressID is not null and " +
						"		ProjectAddressID in " +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Header and footer images of deleted projects are flagged, including projects
				// that were deleted before this call.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projectheaderfooterimages" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Project locks are matched by comparing lockid with projectid values of deleted
				// projects, so a lock goes with the project whose id it carries.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projectlocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		lockid is not null and " +
						"		lockid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Folders of deleted projects are flagged here. This must come before folder
				// locks, report collections, plan collections, image collections and folder
				// attribute values, which all test folder flags later on.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	folders" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Folder locks, matched by lockid against the ids of flagged folders, including
				// folders flagged in the previous step.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	folderlocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		lockid is not null and " +
						"		lockid in " +
						"		(" +
						"			select" +
						"				folderid" +
						"			from" +
						"				folders " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Reporting settings are flagged when either their project or their user is
				// deleted, so user deletions reach this table too.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportingsettings" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		userid is not null and" +
						"		userid in" +
						"		(" +
						"			select" +
						"				userid" +
						"			from" +
						"				users " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Text block templates of deleted projects are flagged before the report
				// collection, report and agenda text block steps, which all test
				// textblocktemplates.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	textblocktemplates" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Rights sets tied to deleted projects. A second statement further down flags
				// those tied to deleted report collections, once those collections have been
				// flagged.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	userrightssets" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Nothing in this method flags templatereportcoredatas, so only rows deleted
				// before the call cascade into templatecontroldependencies here.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	templatecontroldependencies" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		templatereportcoredataid is not null and " +
						"		templatereportcoredataid in " +
						"		(" +
						"			select" +
						"				templatereportcoredataid" +
						"			from" +
						"				templatereportcoredatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Likewise, templatereportitemchains are never flagged in this method, so this
				// statement acts only on chains that were deleted beforehand.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	templateinvolveds" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		templatereportitemchainid is not null and " +
						"		templatereportitemchainid in " +
						"		(" +
						"			select" +
						"				templatereportitemchainid" +
						"			from" +
						"				templatereportitemchains " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same parent table as the previous statement, applied to template report items.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	templatereportitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		templatereportitemchainid is not null and " +
						"		templatereportitemchainid in " +
						"		(" +
						"			select" +
						"				templatereportitemchainid" +
						"			from" +
						"				templatereportitemchains " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report collections of deleted folders, including folders flagged through their
				// project above. Many later statements test reportcollections, so this step comes
				// early.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollections" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		folderid is not null and " +
						"		folderid in " +
						"		(" +
						"			select" +
						"				folderid" +
						"			from" +
						"				folders " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// The settings row's own id is compared with the ids of deleted report
				// collections, so a settings row is matched through the id it shares with its
				// collection.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectionsettings" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionsettingid is not null and " +
						"		reportcollectionsettingid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report collection locks are matched by lockid against the ids of flagged report
				// collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectionlocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		lockid is not null and " +
						"		lockid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Default mail text blocks go when either their report collection or their text
				// block template is deleted; both parents were flagged in earlier steps.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectiondefaultmailtextblocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		textblocktemplateid is not null and" +
						"		textblocktemplateid in" +
						"		(" +
						"			select" +
						"				textblocktemplateid" +
						"			from" +
						"				textblocktemplates " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same two-parent rule for the plain default text blocks of a report collection.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectiondefaulttextblocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		textblocktemplateid is not null and" +
						"		textblocktemplateid in" +
						"		(" +
						"			select" +
						"				textblocktemplateid" +
						"			from" +
						"				textblocktemplates " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Header and footer images of flagged report collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectionheaderfooterimages" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report item statuses of deleted collections are flagged here, before the
				// statement that clears itemstatusid on live report items.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemstatus" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Chapters of deleted report collections. These flags seed the chapter loop below,
				// which then reaches their sub-chapters.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	chapters" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Second rights-set statement, covering sets tied to report collections flagged in
				// this run or earlier.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	userrightssets" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Set to 1 so the loop body runs at least once, whatever the last loop count was.
				iChanges = 1;
				// Repeats until a pass flags no chapter. A pass need not reach deeper than one
				// level of the chapter tree: with chapter 1 deleted, child 2 and grandchild 3, one
				// pass flags 2, a later pass flags 3, and a pass that returns 0 ends the loop. It
				// ends because a pass only flags rows still at isdeleted = 0, and there are
				// finitely many of those.
				while (iChanges > 0)
				{
					// ExecuteSqlCommand returns the number of affected rows, and that count is
					// what decides whether another pass is needed.
					iChanges = aContext.Database.ExecuteSqlCommand(
							"update " +
							"	chapters" +
							" set " +
							"	changedinlaptopmode = {0}," +
							"	isdeleted = 1," +
							"	deletedbyid = {1}," +
							"	deletiondate = getdate() " +
							"where " +
							"	isdeleted = 0 and " +
							"	parentchapterid is not null and " +
							"	parentchapterid in " +
							"	(" +
							"		select" +
							"			chapterid" +
							"		from" +
							"			chapters " +
							"		where" +
							"			isdeleted = 1" +
							");",
							iChangedInLaptopMode,
							aEnvironment.CurrentUser.UserID
						);
				}
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Reports of deleted report collections. They come before the many report-based
				// steps that follow.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reports" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Document tags are flagged when their report or their report collection is
				// deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	DocumentTags" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		ReportID is not null and " +
						"		ReportID in " +
						"		(" +
						"			select" +
						"				ReportID" +
						"			from" +
						"				Reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		ReportCollectionID is not null and " +
						"		ReportCollectionID in " +
						"		(" +
						"			select" +
						"				ReportCollectionID" +
						"			from" +
						"				ReportCollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Groups tied to a deleted report or project. They are flagged before
				// involvedentities, which tests employeeprojectdatagroups.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeprojectdatagroups" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportid is not null and " +
						"		reportid in " +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Mailing items go when their employee project data or their report is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	participantmailingitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeprojectdataid is not null and " +
						"		employeeprojectdataid in " +
						"		(" +
						"			select" +
						"				employeeprojectdataid" +
						"			from" +
						"				employeeprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportid is not null and" +
						"		reportid in" +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// A deleted substitute does not remove the mailing item. Only
				// substituteemployeeprojectdataid is cleared, and no deleter or date is written.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	participantmailingitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	substituteemployeeprojectdataid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	substituteemployeeprojectdataid is not null and " +
						"	substituteemployeeprojectdataid in " +
						"	(" +
						"		select" +
						"				employeeprojectdataid " +
						"			from" +
						"				employeeprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report text blocks, with either a deleted report or a deleted text block
				// template as the parent.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reporttextblocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportid is not null and " +
						"		reportid in " +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		textblocktemplateid is not null and" +
						"		textblocktemplateid in" +
						"		(" +
						"			select" +
						"				textblocktemplateid" +
						"			from" +
						"				textblocktemplates " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Finalized reports of deleted reports.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	finalizedreports" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportid is not null and " +
						"		reportid in " +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Stored documents have three possible parents (report collection, report,
				// project), and any one of them being deleted flags the document.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	storeddocuments" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportcollectionid is not null and " +
						"		reportcollectionid in " +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportid is not null and" +
						"		reportid in" +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		projectid is not null and" +
						"		projectid in" +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Set to 1 again so the report item loop runs at least once.
				iChanges = 1;
				// Report items are flagged through their report, their root item or their parent
				// item. Nested items need extra passes: if report 5 is deleted, its items go in
				// the first pass, and items whose root or parent was flagged in one pass are
				// caught in a later one. The loop stops after a pass that affects no row.
				while (iChanges > 0)
				{
					iChanges = aContext.Database.ExecuteSqlCommand(
							"update " +
							"	reportitems" +
							" set " +
							"	changedinlaptopmode = {0}," +
							"	isdeleted = 1," +
							"	deletedbyid = {1}," +
							"	deletiondate = getdate() " +
							"where " +
							"	isdeleted = 0 and " +
							"	(" +
							"		reportid is not null and " +
							"		reportid in " +
							"		(" +
							"			select" +
							"				reportid" +
							"			from" +
							"				reports " +
							"			where" +
							"				isdeleted = 1" +
							"		)" +
							" OR" +
							"		rootid is not null and" +
							"		rootid in" +
							"		(" +
							"			select" +
							"				reportitemid" +
							"			from" +
							"				reportitems" +
							"			where" +
							"				isdeleted = 1" +
							"		)" +
							" OR" +
							"		parentreportitemid is not null and" +
							"		parentreportitemid in" +
							"		(" +
							"			select" +
							"				reportitemid" +
							"			from" +
							"				reportitems" +
							"			where" +
							"				isdeleted = 1" +
							"		)" +
							");",
							iChangedInLaptopMode,
							aEnvironment.CurrentUser.UserID
						);
				}
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// After the chapter loop, so that chapters deleted at any depth are covered. Live
				// report items keep existing and only lose their chapterid.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	chapterid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	chapterid is not null and " +
						"	chapterid in " +
						"	(" +
						"		select" +
						"				chapterid " +
						"			from" +
						"				chapters " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Runs after report item statuses were flagged through their collection, and
				// clears only the itemstatusid link on live items.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	itemstatusid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	itemstatusid is not null and " +
						"	itemstatusid in " +
						"	(" +
						"		select" +
						"				itemstatusid " +
						"			from" +
						"				reportitemstatus " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Must follow the report item loop so that comments of items at every level are
				// caught.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemcomments" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	reportitemid is not null and " +
						"	reportitemid in " +
						"	(" +
						"		select" +
						"			reportitemid" +
						"		from" +
						"			reportitems" +
						"		where" +
						"			isdeleted = 1" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Logs go when either their report item or their report is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemlogs" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportitemid is not null and " +
						"		reportitemid in " +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportid is not null and" +
						"		reportid in" +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// NormalizedReportItemID is compared with the ids of deleted report items, and
				// ReportCollectionID with deleted collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	normalizedreportitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		NormalizedReportItemID is not null and " +
						"		NormalizedReportItemID in " +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		ReportCollectionID is not null and" +
						"		ReportCollectionID in" +
						"		(" +
						"			select" +
						"				ReportCollectionID" +
						"			from" +
						"				ReportCollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Documents of a deleted report item or of a deleted item comment; comments were
				// flagged a few steps earlier.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemdocuments" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportitemid is not null and " +
						"		reportitemid in " +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		ReportItemCommentID is not null and" +
						"		ReportItemCommentID in" +
						"		(" +
						"			select" +
						"				ReportItemCommentID" +
						"			from" +
						"				ReportItemComments" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same two-parent rule for report item images.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemimages" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportitemid is not null and " +
						"		reportitemid in " +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		ReportItemCommentID is not null and" +
						"		ReportItemCommentID in" +
						"		(" +
						"			select" +
						"				ReportItemCommentID" +
						"			from" +
						"				ReportItemComments" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Involved entities have four possible parents. No progress step follows this
				// statement before the user link deletes.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	involvedentities" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportitemid is not null and " +
						"		reportitemid in " +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		employeeprojectdataid is not null and" +
						"		employeeprojectdataid in" +
						"		(" +
						"			select" +
						"				employeeprojectdataid" +
						"			from" +
						"				employeeprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		companyprojectdataid is not null and" +
						"		companyprojectdataid in" +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		employeeprojectdatagroupid is not null and" +
						"		employeeprojectdatagroupid in" +
						"		(" +
						"			select" +
						"				employeeprojectdatagroupid" +
						"			from" +
						"				employeeprojectdatagroups" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				// A physical delete: link rows between report items and users are removed rather
				// than flagged when their report item is flagged deleted. The text has no
				// placeholders, so String.Format returns it as is, and no parameters are passed.
				aContext.Database.ExecuteSqlCommand(
					String.Format
					(
						"delete from " +
						"	reportitemusers" +
						" where " +
						"	reportitem_reportitemid" +
						" in" +
						" (" +
						"	select" +
						"		reportitemid" +
						"	from" +
						"		reportitems" +
						"	where" +
						"		isdeleted = 1" +
						");"
						)
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Removes link rows whose user is flagged deleted. Clearing isdeleted on a user
				// later does not bring these rows back.
				aContext.Database.ExecuteSqlCommand(
					String.Format
					(
						"delete from " +
						"	reportitemusers" +
						" where " +
						"	User_UserID" +
						" in" +
						" (" +
						"	select" +
						"		userid" +
						"	from" +
						"		users" +
						"	where" +
						"		isdeleted = 1" +
						");"
						)
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Agenda entries of deleted reports or report collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	agenda" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportid is not null and " +
						"		reportid in " +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportcollectionid is not null and" +
						"		reportcollectionid in" +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// agendacompanyid is compared with company project data ids. Only the link is
				// cleared on live agenda entries.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	agenda" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	agendacompanyid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	agendacompanyid is not null and " +
						"	agendacompanyid in " +
						"	(" +
						"		select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Runs after agenda entries were flagged so that their project data rows follow in
				// the same run.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	agendaprojectdatas" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		AgendaID is not null and " +
						"		AgendaID in " +
						"		(" +
						"			select" +
						"				AgendaID" +
						"			from" +
						"				Agenda" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Agenda text blocks go when either their agenda entry or their text block
				// template is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	agendatextblocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		AgendaID is not null and " +
						"		AgendaID in " +
						"		(" +
						"			select" +
						"				AgendaID" +
						"			from" +
						"				Agenda" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		textblocktemplateid is not null and" +
						"		textblocktemplateid in" +
						"		(" +
						"			select" +
						"				textblocktemplateid" +
						"			from" +
						"				textblocktemplates " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same two-parent rule, applied to the default agenda text blocks of report
				// collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectiondefaultagendatextblocks" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		textblocktemplateid is not null and " +
						"		textblocktemplateid in " +
						"		(" +
						"			select" +
						"				textblocktemplateid" +
						"			from" +
						"				textblocktemplates " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportcollectionid is not null and" +
						"		reportcollectionid in" +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Email diagnostics are flagged when their report, their agenda entry or their
				// user is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	emaildiagnostics" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportid is not null and " +
						"		reportid in " +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		agendaid is not null and" +
						"		agendaid in" +
						"		(" +
						"			select" +
						"				agendaid" +
						"			from" +
						"				agenda" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		userid is not null and" +
						"		userid in" +
						"		(" +
						"			select" +
						"				userid" +
						"			from" +
						"				users" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Recipients of flagged diagnostics, including diagnostics flagged in the previous
				// step.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	emaildiagnosticrecipients" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		emaildiagnosticid is not null and " +
						"		emaildiagnosticid in " +
						"		(" +
						"			select" +
						"				emaildiagnosticid" +
						"			from" +
						"				emaildiagnostics" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Recipients that stay live only lose their employeeprojectdataid link when that
				// project data is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	emaildiagnosticrecipients" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	employeeprojectdataid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeprojectdataid is not null and " +
						"		employeeprojectdataid in " +
						"		(" +
						"			select" +
						"				employeeprojectdataid" +
						"			from" +
						"				employeeprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Attachments of flagged diagnostics.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	emaildiagnosticdocumentattachments" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		emaildiagnosticid is not null and " +
						"		emaildiagnosticid in " +
						"		(" +
						"			select" +
						"				emaildiagnosticid" +
						"			from" +
						"				emaildiagnostics" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Live attachments keep existing and lose only their link to a deleted report item
				// document, which may have been flagged earlier in this run.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	emaildiagnosticdocumentattachments" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	reportitemdocumentid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		reportitemdocumentid is not null and " +
						"		reportitemdocumentid in " +
						"		(" +
						"			select" +
						"				reportitemdocumentid" +
						"			from" +
						"				reportitemdocuments" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Plan collections of deleted folders. This starts the plan chain: collections,
				// then plans, then versions, then markers.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	plancollections" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		folderid is not null and " +
						"		folderid in " +
						"		(" +
						"			select" +
						"				folderid" +
						"			from" +
						"				folders " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Plans of flagged plan collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	plans" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		plancollectionid is not null and " +
						"		plancollectionid in " +
						"		(" +
						"			select" +
						"				plancollectionid" +
						"			from" +
						"				plancollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Plan versions of flagged plans.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	planversions" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		planid is not null and " +
						"		planid in " +
						"		(" +
						"			select" +
						"				planid" +
						"			from" +
						"				plans " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Image collections of deleted folders, ahead of the image step that depends on
				// them.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	imagecollections" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		folderid is not null and " +
						"		folderid in " +
						"		(" +
						"			select" +
						"				folderid" +
						"			from" +
						"				folders " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Images of flagged image collections.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	images" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		imagecollectionid is not null and " +
						"		imagecollectionid in " +
						"		(" +
						"			select" +
						"				imagecollectionid" +
						"			from" +
						"				imagecollections " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Markers of flagged plan versions, which closes the plan chain started above.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	markers" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		planversionid is not null and " +
						"		planversionid in " +
						"		(" +
						"			select" +
						"				planversionid" +
						"			from" +
						"				planversions " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// QR codes of deleted projects.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	qrcodes" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Attributes of deleted projects. Each attribute value step below also tests the
				// attributes table, so this has to run first.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	attributes" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		projectid is not null and " +
						"		projectid in " +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Options of flagged attributes. The task watch item step near the end tests these
				// options.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	attributeoptions" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Company attribute values go when their company or their company project data is
				// deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	companyattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		companyid is not null and " +
						"		companyid in " +
						"		(" +
						"			select" +
						"				companyid" +
						"			from" +
						"				companies " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		companyprojectdataid is not null and" +
						"		companyprojectdataid in" +
						"		(" +
						"			select" +
						"				companyprojectdataid" +
						"			from" +
						"				companyprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Employee attribute values go when their employee or their employee project data
				// is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	employeeattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		employeeid is not null and " +
						"		employeeid in " +
						"		(" +
						"			select" +
						"				employeeid" +
						"			from" +
						"				employees " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		employeeprojectdataid is not null and" +
						"		employeeprojectdataid in" +
						"		(" +
						"			select" +
						"				employeeprojectdataid" +
						"			from" +
						"				employeeprojectdatas" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Project attribute values go when their attribute or their project is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	projectattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		projectid is not null and" +
						"		projectid in" +
						"		(" +
						"			select" +
						"				projectid" +
						"			from" +
						"				projects" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Folder attribute values go when their folder or their attribute is deleted.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	folderattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		folderid is not null and " +
						"		folderid in " +
						"		(" +
						"			select" +
						"				folderid" +
						"			from" +
						"				folders " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		attributeid is not null and" +
						"		attributeid in" +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Image collection attribute values, with attribute or image collection as the
				// parent.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	imagecollectionattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		imagecollectionid is not null and" +
						"		imagecollectionid in" +
						"		(" +
						"			select" +
						"				imagecollectionid" +
						"			from" +
						"				imagecollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Image attribute values, tested against images flagged in the image step above.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	imageattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		imageid is not null and" +
						"		imageid in" +
						"		(" +
						"			select" +
						"				imageid" +
						"			from" +
						"				images" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Marker attribute values, tested against markers flagged at the end of the plan
				// chain.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	markerattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		markerid is not null and" +
						"		markerid in" +
						"		(" +
						"			select" +
						"				markerid" +
						"			from" +
						"				markers" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Plan collection attribute values.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	plancollectionattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		plancollectionid is not null and" +
						"		plancollectionid in" +
						"		(" +
						"			select" +
						"				plancollectionid" +
						"			from" +
						"				plancollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Plan attribute values.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	planattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		planid is not null and" +
						"		planid in" +
						"		(" +
						"			select" +
						"				planid" +
						"			from" +
						"				plans" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// QR code attribute values, using QR codes flagged through their project.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	qrcodeattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		qrcodeid is not null and" +
						"		qrcodeid in" +
						"		(" +
						"			select" +
						"				qrcodeid" +
						"			from" +
						"				qrcodes" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report item attribute values, which rely on the report item loop having
				// finished.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitemattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportitemid is not null and" +
						"		reportitemid in" +
						"		(" +
						"			select" +
						"				reportitemid" +
						"			from" +
						"				reportitems" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report attribute values.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportid is not null and" +
						"		reportid in" +
						"		(" +
						"			select" +
						"				reportid" +
						"			from" +
						"				reports" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Report collection attribute values.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportcollectionattributevalues" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	isdeleted = 1," +
						"	deletedbyid = {1}," +
						"	deletiondate = getdate() " +
						"where " +
						"	isdeleted = 0 and " +
						"	(" +
						"		attributeid is not null and " +
						"		attributeid in " +
						"		(" +
						"			select" +
						"				attributeid" +
						"			from" +
						"				attributes " +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						" OR" +
						"		reportcollectionid is not null and" +
						"		reportcollectionid in" +
						"		(" +
						"			select" +
						"				reportcollectionid" +
						"			from" +
						"				reportcollections" +
						"			where" +
						"				isdeleted = 1" +
						"		)" +
						");",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				#region Task management
				// Task items are flagged when their status, priority, type or project is deleted.
				// Nothing in this method flags the status, priority or type tables, so only those
				// deleted before the call count. The IN tests have no is not null guards, yet a
				// NULL column still never matches.
				aContext.Database.ExecuteSqlCommand(
						@"update taskitems
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
(
	TaskItemStatusID in (select TaskItemStatusID from TaskItemStatus where isdeleted = 1) or
	TaskItemPriorityID in (select TaskItemPriorityID from TaskItemPriorities where isdeleted = 1) or
	TaskItemTypeID in (select TaskItemTypeID from TaskItemTypes where isdeleted = 1) or
	ProjectID in (select ProjectID from Projects where isdeleted = 1)
);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Runs after task items were flagged, so review requests of task items flagged
				// just now are caught along with those whose company, employee or project data is
				// deleted.
				aContext.Database.ExecuteSqlCommand(
					@"update taskitemreviewrequests
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
(
	RequesterCompanyID in (select companyid from companies where isdeleted = 1) or
	ReviewerCompanyProjectDataID in (select companyprojectdataid from companyprojectdatas where isdeleted = 1) or
	RequesterEmployeeID in (select employeeid from employees where isdeleted = 1) or
	ReviewerEmployeeProjectDataID in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1) or
	TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1)
);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
						);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Comments of flagged task items. They are flagged before the document and image
				// steps, which also test comments.
				aContext.Database.ExecuteSqlCommand(
						@"update taskitemcomments
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Task documents go when either their comment or their task item is deleted.
				aContext.Database.ExecuteSqlCommand(
						@"update TaskItemDocuments
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
(
	TaskItemCommentID in (select TaskItemCommentID from TaskItemComments where isdeleted = 1) or
	TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1)
);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same rule for task images.
				aContext.Database.ExecuteSqlCommand(
						@"update TaskItemImages
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
(
	TaskItemCommentID in (select TaskItemCommentID from TaskItemComments where isdeleted = 1) or
	TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1)
);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Logs of flagged task items.
				aContext.Database.ExecuteSqlCommand(
						@"update TaskItemLogs
set
	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where isdeleted = 0 and
TaskItemID in (select TaskItemID from TaskItems where isdeleted = 1);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Watch items have eight possible parents, from users to attribute options, and
				// any one deleted flags the row. Every parent table here was flagged earlier in
				// this run or before the call.
				aContext.Database.ExecuteSqlCommand(
					@"
update taskwatchitems
set	changedinlaptopmode = {0},
	isdeleted = 1,
	deletedbyid = {1},
	deletiondate = getdate()
where
	isdeleted = 0
	and (
		userid in (select userid from users where isdeleted = 1) or 
		projectid in (select projectid from projects where isdeleted = 1) or 
		employeeid in (select employeeid from employees where isdeleted = 1) or 
		employeeprojectdataid in (select employeeprojectdataid from employeeprojectdatas where isdeleted = 1) or 
		companyid in (select companyid from companies where isdeleted = 1) or 
		companyprojectdataid in (select companyprojectdataid from companyprojectdatas where isdeleted = 1) or 
		attributeid in (select attributeid from attributes where isdeleted = 1) or 
		attributeoptionid in (select attributeoptionid from attributeoptions where isdeleted = 1)
		);
",
						iChangedInLaptopMode,
						aEnvironment.CurrentUser.UserID
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Live report items keep existing and only lose the link to a flagged task item.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reportitems" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	taskitemid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	taskitemid is not null and " +
						"	taskitemid in " +
						"	(" +
						"		select" +
						"				taskitemid " +
						"			from" +
						"				taskitems " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Same link clearing on live reports.
				aContext.Database.ExecuteSqlCommand(
						"update " +
						"	reports" +
						" set " +
						"	changedinlaptopmode = {0}," +
						"	taskitemid = NULL " +
						"where " +
						"	isdeleted = 0 and " +
						"	taskitemid is not null and " +
						"	taskitemid in " +
						"	(" +
						"		select" +
						"				taskitemid" +
						"			from" +
						"				taskitems " +
						"			where" +
						"				isdeleted = 1" +
						");",
						iChangedInLaptopMode
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Physical delete of user links of flagged task items, like the report item user
				// links above. The text has no placeholders, so String.Format leaves it as is.
				aContext.Database.ExecuteSqlCommand(
					String.Format
					(
						"delete from " +
						"	taskitemusers" +
						" where " +
						"	taskitem_taskitemid" +
						" in" +
						" (" +
						"	select" +
						"		taskitemid" +
						"	from" +
						"		taskitems" +
						"	where" +
						"		isdeleted = 1" +
						");"
						)
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Removes task item user links whose user is flagged deleted.
				aContext.Database.ExecuteSqlCommand(
					String.Format
					(
						"delete from " +
						"	taskitemusers" +
						" where " +
						"	User_UserID" +
						" in" +
						" (" +
						"	select" +
						"		userid" +
						"	from" +
						"		users" +
						"	where" +
						"		isdeleted = 1" +
						");"
						)
					);
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				#endregion
				// Committed only when this method opened the transaction. Otherwise the changes
				// stay uncommitted, and a later rollback by the caller would undo this whole
				// cleanup.
				if (iCommitTransaction == true)
				{
					aContext.CommitAndDispose(iTransaction);
				}
				// This last progress step comes after the commit, so a finished progress display
				// means the commit has been attempted.
				if (aUseMessageProgress == true)
				{
					MessageProgress.Step();
				}
				// Reached only when no statement threw. The transaction has then been committed
				// here, or it has been left open for the caller.
				return true;
			}
			catch (Exception iException)
			{
				// Logged through the environment at Warning level. The exception is not rethrown,
				// so callers only learn of the failure from the false result.
				aEnvironment.Log(ErrorLogLevel.Warning, "XControllerCleanDatabase.DeleteOrphans", "Error while deleting orphaned data", iException);
				// Rolls back only a transaction this method opened that is still the context's
				// current one. A caller-owned transaction is left alone, even though some
				// statements may already have run inside it.
				if (iCommitTransaction == true && iTransaction != null && aContext.Database.CurrentTransaction == iTransaction)
				{
					try
					{
						// Undoes all statements run so far in this transaction, including the
						// physical deletes of user link rows.
						iTransaction.Rollback();
					}
					finally
					{
						// Disposed even when Rollback throws. In that case the exception from
						// Rollback leaves the method instead of the false return, after the outer
						// finally block has run.
						iTransaction.Dispose();
					}
				}
				// False covers any failure, whether it happened in a statement, in the query for
				// the empty department or in the commit.
				return false;
			}
			finally
			{
				// Runs after a return of true or false and when an exception escapes, so the
				// caller's context never keeps its filters disabled.
				aContext.EnableAllFilters();  // Re-enable the filters.
				// Set to true regardless of the value the context had when the method was entered.
				aContext.Configuration.AutoDetectChangesEnabled = true;
				// The End marker goes through the environment's logger, while the Start marker
				// used the static logger.
				aEnvironment.Log(ErrorLogLevel.Diagnostic, "XControllerCleanDatabase.DeleteOrphans", "End");
			}
		}
	}
}
