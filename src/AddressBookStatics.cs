/*
 * Checks whether address-book company and employee records are still referenced before deletion,
 * and normalizes the types and default flags of their mail addresses and telephone numbers. The
 * deletion checks run one existence query per dependent table, skip soft-deleted rows, and report
 * every blocking reason at once instead of stopping at the first. The normalization runs in two
 * passes over a shared context: one rewrites address and phone types to fit the owner kind
 * (employee or company), the other makes each owner's address and phone lists have exactly one
 * default. Each pass saves its changes once at the end.
 */
namespace Gartetix.GartetixX.Data
{
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Data.Entity;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Xml.Serialization;



	public class AddressBookStatics
	{
		// static methods
		public static bool CanDeleteCompanyProjectData(int aCompanyProjectDataID, Entities aContext, out List<string> aMessageParts, bool aTakeEpdIntoAccount = true)	
		{
			// Starts at true and clears it for each dependency found, so every check always runs
			// and the message list collects all reasons rather than only the first.
			bool valret = true;

			// The out list is always a new list, so a result of true comes with an empty list,
			// never null.
			aMessageParts = new List<string>();
			// Blocks deletion while any live company record names this one as its mother company;
			// soft-deleted children do not count.
			if (aContext.CompanyProjectData.Any(c => c.MotherCompanyID == aCompanyProjectDataID && !c.IsDeleted))
			{
				aMessageParts.Add("AsMotherCompany");
				valret = false;
			}
			// Passing false skips the employee check, so a company that only still holds employees
			// can count as deletable.
			if (aTakeEpdIntoAccount)
			{
				if (aContext.EmployeeProjectData.Any(e => e.CompanyProjectDataID == aCompanyProjectDataID && !e.IsDeleted))
				{
					aMessageParts.Add("AsEmployeesHolder");
					valret = false;
				}
			}
			// Involved entities and task involvements are checked the same way as above, each
			// adding its own reason key.
			if (aContext.InvolvedEntities.Any(s => s.CompanyProjectDataID == aCompanyProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsInvolved");
				valret = false;
			}
			if (aContext.TaskInvolveds.Any(s => s.CompanyProjectDataID == aCompanyProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsTaskInvolved");
				valret = false;
			}
			// Example: a company that is the mother of one live record and appears in one live
			// task involvement returns false with the keys AsMotherCompany and AsTaskInvolved, in
			// that order.
			return valret;
		}

		public static bool CanDeleteEmployeeProjectData(int aEmployeeProjectDataID, Entities aContext, out List<string> aMessageParts)
		{
			// Same pattern as the company check: each dependent table that still holds a live row
			// for this employee record adds one reason key and makes the result false.
			bool valret = true;

			aMessageParts = new List<string>();
			if (aContext.ParticipantMailingItems.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsParticipant");
				valret = false;
			}
			if (aContext.InvolvedEntities.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsInvolved");
				valret = false;
			}
			// A report blocks deletion if this employee record fills any one of five person roles
			// (author, meeting leader, and three IT roles), as long as the report itself is not
			// soft-deleted.
			if (aContext.Reports.Any(s => (s.AuthorID == aEmployeeProjectDataID || s.MeetingLeaderID == aEmployeeProjectDataID || 
										  s.ITAuthorID == aEmployeeProjectDataID || s.ITReleasedByID == aEmployeeProjectDataID || 
										  s.ITSentByID == aEmployeeProjectDataID) && !s.IsDeleted))
			{
				aMessageParts.Add("AsInReports");
				valret = false;
			}
			if (aContext.AgendaProjectDatas.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsInInvitation");
				valret = false;
			}
			if (aContext.TaskInvolveds.Any(s => s.EmployeeProjectDataID == aEmployeeProjectDataID && !s.IsDeleted))
			{
				aMessageParts.Add("AsTaskInvolved");
				valret = false;
			}
			return valret;
		}

        /// <summary>
        /// Both in-use checks are just the negation of the matching deletion check, with the same
        /// out message list and the same optional flag.
        /// </summary>
        public static bool IsCompanyProjectDataInUse(int aCompanyProjectDataID, Entities aContext, out List<string> aMessageParts, bool aTakeEpdIntoAccount = true)
        {
            return !CanDeleteCompanyProjectData(aCompanyProjectDataID, aContext, out aMessageParts, aTakeEpdIntoAccount);
        }
        public static bool IsEmployeeProjectDataInUse(int aEmployeeProjectDataID, Entities aContext, out List<string> aMessageParts)
		{
			return !CanDeleteEmployeeProjectData(aEmployeeProjectDataID, aContext, out aMessageParts);
		}

		public static void OrderCompanyProjectDatas(List<CompanyProjectData> aCompanyProjectData, List<EmployeeProjectData> aEmployeeProjectData, 
			out List<CompanyProjectData> aSortedCompanyProjectData, out List<EmployeeProjectData> aSortedEmployeeProjectData)
		{
            // ToList builds new lists holding the same items in the same order, so callers can
            // change the returned lists without touching the inputs.
            aSortedEmployeeProjectData = aEmployeeProjectData.ToList();
            aSortedCompanyProjectData = aCompanyProjectData.ToList();
        }

        /// <summary>
        /// Rewrites address and phone types according to the owner kind: employee-side entries use
        /// Work, Private and WorkFax, while company-side entries use Main and Fax.
        /// </summary>
        public static void CheckAndCorrectMailAddressesAndPhoneNumbers(Entities aContext)
		{
			// ToList loads the matching rows before changing them, so the query is not modified
			// while it is being enumerated; the context tracks the type changes until SaveChanges.
			aContext.EmployeeMailAddresses.Where(m => m.Type == EmailAddressType.Main).ToList().ForEach(m => m.Type = EmailAddressType.Work);

			aContext.EmployeeProjectDataMailAddresses.Where(m => m.Type == EmailAddressType.Main).ToList().ForEach(m => m.Type = EmailAddressType.Work);

			// On company mail addresses, the types Work, Private and Project are all turned into
			// Main; the Department type is left as it is.
			aContext.CompanyMailAddresses.Where(m => m.Type == EmailAddressType.Work || m.Type == EmailAddressType.Private || m.Type == EmailAddressType.Project).ToList().ForEach(m => m.Type = EmailAddressType.Main);

			aContext.CompanyProjectDataMailAddresses.Where(m => m.Type == EmailAddressType.Work || m.Type == EmailAddressType.Private || m.Type == EmailAddressType.Project).ToList().ForEach(m => m.Type = EmailAddressType.Main);

			// Company phones of the types Private, Work, Project and Home become Main, and the
			// next statement turns WorkFax into Fax, so no employee-style phone type remains.
			aContext.CompanyTelephones.Where(m => m.Type == PhoneNumberType.Private || m.Type == PhoneNumberType.Work || m.Type == PhoneNumberType.Project || m.Type == PhoneNumberType.Home).ToList().ForEach(m => m.Type = PhoneNumberType.Main);

			aContext.CompanyTelephones.Where(m => m.Type == PhoneNumberType.WorkFax).ToList().ForEach(m => m.Type = PhoneNumberType.Fax);

			aContext.CompanyProjectDataTelephones.Where(m => m.Type == PhoneNumberType.Private || m.Type == PhoneNumberType.Work || m.Type == PhoneNumberType.Project || m.Type == PhoneNumberType.Home).ToList().ForEach(m => m.Type = PhoneNumberType.Main);

			aContext.CompanyProjectDataTelephones.Where(m => m.Type == PhoneNumberType.WorkFax).ToList().ForEach(m => m.Type = PhoneNumberType.Fax);

			// These three remaps do not overlap, since no target type is also a source type, so
			// their order does not change the result.
			aContext.EmployeeTelephones.Where(m => m.Type == PhoneNumberType.Main).ToList().ForEach(m => m.Type = PhoneNumberType.Work);
			aContext.EmployeeTelephones.Where(m => m.Type == PhoneNumberType.Home).ToList().ForEach(m => m.Type = PhoneNumberType.Private);
			aContext.EmployeeTelephones.Where(m => m.Type == PhoneNumberType.Fax).ToList().ForEach(m => m.Type = PhoneNumberType.WorkFax);

			aContext.EmployeeProjectDataTelephones.Where(m => m.Type == PhoneNumberType.Main).ToList().ForEach(m => m.Type = PhoneNumberType.Work);
			aContext.EmployeeProjectDataTelephones.Where(m => m.Type == PhoneNumberType.Home).ToList().ForEach(m => m.Type = PhoneNumberType.Private);
			aContext.EmployeeProjectDataTelephones.Where(m => m.Type == PhoneNumberType.Fax).ToList().ForEach(m => m.Type = PhoneNumberType.WorkFax);

			// One SaveChanges writes all the type changes from every table together.
			aContext.SaveChanges();
		}

		/// <summary>
		/// Loads every employee, employee project record, company and company project record
		/// together with their address and phone lists, then fixes the default flags on each list.
		/// </summary>
		public static void CheckAndCorrectStandardsInMailAddressesAndPhoneNumbers(Entities aContext)
		{
			// Include loads the address and phone collections within the same query, so the
			// helpers work on lists that are already in memory.
			IQueryable<Employee> employees = aContext.Employees.Include(s => s.EmployeeMailAddresses).Include(s => s.EmployeeTelephones);
			IQueryable<EmployeeProjectData> employeeProjectDatas = aContext.EmployeeProjectData.Include(s => s.EmployeeProjectDataMailAddresses).Include(s => s.EmployeeProjectDataTelephones);
			IQueryable<Company> companies = aContext.Companies.Include(s => s.CompanyMailAddresses).Include(s => s.CompanyTelephones);
			IQueryable<CompanyProjectData> companyProjectDatas = aContext.CompanyProjectData.Include(s => s.CompanyProjectDataMailAddresses).Include(s => s.CompanyProjectDataTelephones);

			// Enumerating each IQueryable runs its query; the four owner kinds are processed one
			// after another.
			foreach (Employee empl in employees)
			{
				CheckAndCorrectStandardInMailAddresses(empl.EmployeeMailAddresses);
				CheckAndCorrectStandardInTelephoneNumbers(empl.EmployeeTelephones);
			}

			foreach (EmployeeProjectData epd in employeeProjectDatas)
			{
				CheckAndCorrectStandardInMailAddresses(epd.EmployeeProjectDataMailAddresses);
				CheckAndCorrectStandardInTelephoneNumbers(epd.EmployeeProjectDataTelephones);
			}

			foreach (Company comp in companies)
			{
				CheckAndCorrectStandardInMailAddresses(comp.CompanyMailAddresses);
				CheckAndCorrectStandardInTelephoneNumbers(comp.CompanyTelephones);
			}

			foreach (CompanyProjectData cpd in companyProjectDatas)
			{
				CheckAndCorrectStandardInMailAddresses(cpd.CompanyProjectDataMailAddresses);
				CheckAndCorrectStandardInTelephoneNumbers(cpd.CompanyProjectDataTelephones);
			}

			// The default-flag changes made by the helpers are saved here in one call.
			aContext.SaveChanges();
		}

		/// <summary>
		/// Makes sure a mail address list has exactly one default. The rules applied depend on
		/// whether the addresses belong to an employee or to a company.
		/// </summary>
		public static void CheckAndCorrectStandardInMailAddresses(IEnumerable<MailAddress> mailAddressList)
		{
			// The branch is chosen by the runtime type of the first element; if the list is empty
			// or the type matches neither group, nothing changes.
			if (mailAddressList.Any() && (mailAddressList.FirstOrDefault().GetType() == typeof(EmployeeMailAddress) || mailAddressList.FirstOrDefault().GetType() == typeof(EmployeeProjectDataMailAddress)))
			{
				// With no default present, the first Work address is promoted, then the first
				// Project, then the first Private, and otherwise the first address of any type.
				if (!mailAddressList.Where(m => m.IsDefault).Any())		// Nach keiner Mailadresse als Standard sehe ich.
				{																		// Also versuche ich, eine passende festzulegen.
					MailAddress mailAddr = mailAddressList.FirstOrDefault(m => m.Type == EmailAddressType.Work);
					if (mailAddr != null)
						mailAddr.IsDefault = true;
					else
					{
						mailAddr = mailAddressList.FirstOrDefault(m => m.Type == EmailAddressType.Project);
						if (mailAddr != null)
							mailAddr.IsDefault = true;
						else
						{
							mailAddr = mailAddressList.FirstOrDefault(m => m.Type == EmailAddressType.Private);
							if (mailAddr != null)
								mailAddr.IsDefault = true;
							else
							{
								mailAddr = mailAddressList.FirstOrDefault();
								if (mailAddr != null)
									mailAddr.IsDefault = true;
							}
						}
					}
				}

				// While more than one default remains, one default is removed per round. Types
				// outside Private, Project and Work lose it first, then Private, then Project, and
				// Work last. Example: defaults on Private and Work leave only Work as the default
				// after one round.
				while (mailAddressList.Where(m => m.IsDefault).Count() > 1)	//solange doch mehr als 1, dann aktuellen Standard wegnehmen
				{
					// This query catches any default type other than the three named ones, so the
					// four queries together cover every default and each round clears at least one
					// flag, which ends the loop.
					MailAddress mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type != EmailAddressType.Private && m.Type != EmailAddressType.Project && m.Type != EmailAddressType.Work);
					if (mailAddr != null)
						mailAddr.IsDefault = false;
					else
					{
						mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type == EmailAddressType.Private);
						if (mailAddr != null)
							mailAddr.IsDefault = false;
						else
						{
							mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type == EmailAddressType.Project);
							if (mailAddr != null)
								mailAddr.IsDefault = false;
							else
							{
								mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type == EmailAddressType.Work);
								if (mailAddr != null)
									mailAddr.IsDefault = false;
							}
						}
					}
				}
			}
			else if (mailAddressList.Any() && (mailAddressList.FirstOrDefault().GetType() == typeof(CompanyMailAddress) || mailAddressList.FirstOrDefault().GetType() == typeof(CompanyProjectDataMailAddress)))
			{
				// For company-side addresses the promotion order is Main, then Department, and
				// otherwise the first address.
				if (!mailAddressList.Where(m => m.IsDefault).Any())     // Nach keiner Mailadresse als Standard sehe ich.
				{																		// Also versuche ich, eine passende festzulegen.
					MailAddress mailAddr = mailAddressList.FirstOrDefault(m => m.Type == EmailAddressType.Main);
					if (mailAddr != null)
						mailAddr.IsDefault = true;
					else
					{
						mailAddr = mailAddressList.FirstOrDefault(m => m.Type == EmailAddressType.Department);
						if (mailAddr != null)
							mailAddr.IsDefault = true;
						else
						{
							mailAddr = mailAddressList.FirstOrDefault();
							if (mailAddr != null)
								mailAddr.IsDefault = true;
						}
					}
				}

				while (mailAddressList.Where(m => m.IsDefault).Count() > 1)	//solange doch mehr als 1, dann aktuellen Standard wegnehmen
				{
					// Demotion here removes the default from types other than Department and Main
					// first, then from Department, and keeps Main longest.
					MailAddress mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type != EmailAddressType.Department && m.Type != EmailAddressType.Main);
					if (mailAddr != null)
						mailAddr.IsDefault = false;
					else
					{
						mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type == EmailAddressType.Department);
						if (mailAddr != null)
							mailAddr.IsDefault = false;
						else
						{
							mailAddr = mailAddressList.FirstOrDefault(m => m.IsDefault && m.Type == EmailAddressType.Main);
							if (mailAddr != null)
								mailAddr.IsDefault = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Telephone version of the same default-flag fix, with separate rankings for employee-side
		/// and company-side numbers.
		/// </summary>
		public static void CheckAndCorrectStandardInTelephoneNumbers(IEnumerable<Telephone> telephoneList)
		{
			if (telephoneList.Any() && (telephoneList.FirstOrDefault().GetType() == typeof(EmployeeTelephone) || telephoneList.FirstOrDefault().GetType() == typeof(EmployeeProjectDataTelephone)))
			{
				// Employee-side promotion order: Work, Mobile, Project, Private, WorkFax, and
				// otherwise the first number.
				if (!telephoneList.Where(m => m.IsDefault).Any())      // Nach keiner Telefonnummer als Standard sehe ich.
				{																		// Also versuche ich, eine passende festzulegen.
					Telephone phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Work);
					if (phoneNumber != null)
						phoneNumber.IsDefault = true;
					else
					{
						phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Mobile);
						if (phoneNumber != null)
							phoneNumber.IsDefault = true;
						else
						{
							phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Project);
							if (phoneNumber != null)
								phoneNumber.IsDefault = true;
							else
							{
								phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Private);
								if (phoneNumber != null)
									phoneNumber.IsDefault = true;
								else
								{
									phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.WorkFax);
									if (phoneNumber != null)
										phoneNumber.IsDefault = true;
									else
									{
										phoneNumber = telephoneList.FirstOrDefault();
										if (phoneNumber != null)
											phoneNumber.IsDefault = true;
									}
								}
							}
						}
					}
				}

				// Demotion order: types outside the five named ones first, then WorkFax, Private,
				// Project and Mobile, and Work last. Example: defaults on Mobile, Private and Work
				// clear Private in the first round and Mobile in the second, which leaves Work.
				while (telephoneList.Where(m => m.IsDefault).Count() > 1)	//solange doch mehr als 1, dann aktuellen Standard wegnehmen
				{
					Telephone phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type != PhoneNumberType.WorkFax && m.Type != PhoneNumberType.Private && m.Type != PhoneNumberType.Project && m.Type != PhoneNumberType.Mobile && m.Type != PhoneNumberType.Work);
					if (phoneNumber != null)
						phoneNumber.IsDefault = false;
					else
					{
						phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.WorkFax);
						if (phoneNumber != null)
							phoneNumber.IsDefault = false;
						else
						{
							phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Private);
							if (phoneNumber != null)
								phoneNumber.IsDefault = false;
							else
							{
								phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Project);
								if (phoneNumber != null)
									phoneNumber.IsDefault = false;
								else
								{
									phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Mobile);
									if (phoneNumber != null)
										phoneNumber.IsDefault = false;
									else
									{
										phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Work);
										if (phoneNumber != null)
											phoneNumber.IsDefault = false;
									}
								}
							}
						}
					}
				}
			}
			else if (telephoneList.Any() && (telephoneList.FirstOrDefault().GetType() == typeof(CompanyTelephone) || telephoneList.FirstOrDefault().GetType() == typeof(CompanyProjectDataTelephone)))
			{
				// Company-side promotion order: Main, Mobile, Department, Project, Fax, and
				// otherwise the first number.
				if (!telephoneList.Where(m => m.IsDefault).Any())     // Nach keiner Telefonnummer als Standard sehe ich.
				{																		// Also versuche ich, eine passende festzulegen.
					Telephone phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Main);
					if (phoneNumber != null)
						phoneNumber.IsDefault = true;
					else
					{
						phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Mobile);
						if (phoneNumber != null)
							phoneNumber.IsDefault = true;
						else
						{
							phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Department);
							if (phoneNumber != null)
								phoneNumber.IsDefault = true;
							else
							{
								phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Project);
								if (phoneNumber != null)
									phoneNumber.IsDefault = true;
								else
								{
									phoneNumber = telephoneList.FirstOrDefault(t => t.Type == PhoneNumberType.Fax);
									if (phoneNumber != null)
										phoneNumber.IsDefault = true;
									else
									{
										phoneNumber = telephoneList.FirstOrDefault();
										if (phoneNumber != null)
											phoneNumber.IsDefault = true;
									}
								}
							}
						}
					}
				}

				// Demotion runs through the other types first, then Fax, Project, Department and
				// Mobile, so a default on Main is the last one removed. The first query covers
				// every type not named there, so each round clears one flag.
				while (telephoneList.Where(m => m.IsDefault).Count() > 1)	//solange doch mehr als 1, dann aktuellen Standard wegnehmen
				{
					Telephone phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type != PhoneNumberType.Fax && m.Type != PhoneNumberType.Project && m.Type != PhoneNumberType.Department && m.Type != PhoneNumberType.Mobile && m.Type != PhoneNumberType.Main);
					if (phoneNumber != null)
						phoneNumber.IsDefault = false;
					else
					{
						phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Fax);
						if (phoneNumber != null)
							phoneNumber.IsDefault = false;
						else
						{
							phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Project);
							if (phoneNumber != null)
								phoneNumber.IsDefault = false;
							else
							{
								phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Department);
								if (phoneNumber != null)
									phoneNumber.IsDefault = false;
								else
								{
									phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Mobile);
									if (phoneNumber != null)
										phoneNumber.IsDefault = false;
									else
									{
										phoneNumber = telephoneList.FirstOrDefault(m => m.IsDefault && m.Type == PhoneNumberType.Main);
										if (phoneNumber != null)
											phoneNumber.IsDefault = false;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	//// class AddressbookStatics
} //// namespace Gartetix.GartetixX.Data
