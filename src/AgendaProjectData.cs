/*
 * Defines the entity that links one agenda to one employee's project data, making that employee a
 * participant. Each participant has an optional invited time range and a comment. The not-mapped
 * getters flatten the employee and the employee's company into display strings: names, functions,
 * phone, fax and mail. They share a fallback scheme. They return "<Not bound>" when the employee
 * link, or for company values the company link, is null. They return an empty string when the link
 * exists but the wanted function, phone or mail entry is missing. Phone and mail lookups prefer an
 * entry flagged IsDefault and otherwise take the first candidate.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public class AgendaProjectData : ModelBase
    {
        #region Id properties (Primary Key: Yes; Foreign Key: No, Field Type: Int, System Type: int)

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AgendaProjectDataID { get; set; }

        #endregion

        #region Not mapped properties

        [NotMapped]
        public override int ID
        {
            get { return AgendaProjectDataID; }
        }

        #endregion

        #region Foreign key properties

        /// <summary>
        /// Non-nullable foreign key, so each row must belong to an agenda. The Agenda reference is
        /// paired with Agenda.AgendaProjectDatas through the InverseProperty on that collection.
        /// </summary>
        public int AgendaID { get; set; }

        [ForeignKey("AgendaID")]
        public Agenda Agenda { get; set; }

        /// <summary>
        /// Required link to the participant. Every display getter below reads through the
        /// EmployeeProjectData navigation. If that navigation is null on this instance, the getters
        /// return their fallback text even though this ID is set.
        /// </summary>
        public int EmployeeProjectDataID { get; set; }

        [ForeignKey("EmployeeProjectDataID")]
        [InverseProperty("AgendaProjectDatas")]
        public EmployeeProjectData EmployeeProjectData { get; set; }

        #endregion

        #region Simple properties

        /// <summary>
        /// Optional per-participant invited times. AgendaInvitedFrom and AgendaInvitedTill show
        /// only the time of day from these values.
        /// </summary>
        public DateTime? AgendaProjectDataDateTimeFrom { get; set; }

        public DateTime? AgendaProjectDataDateTimeTill { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Not persisted. The flag lives only on this in-memory instance and is lost when the
        /// entity is loaded again.
        /// </summary>
        [NotMapped] 
        public bool ReceivesMail { get; set; }

        #endregion

        #region NotMapped properties

        /// <summary>
        /// The "&lt;Not bound&gt;" fallback covers only a missing employee. If the employee exists
        /// but EmployeeShort is null, null is returned. The long name, abbreviation and position
        /// getters follow the same pattern.
        /// </summary>
        [NotMapped]
        public string AgendaShortName
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    return EmployeeProjectData.EmployeeShort;
                }

                return "<Not bound>";
            }
        }

        [NotMapped]
        public string AgendaLongName
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    return EmployeeProjectData.EmployeeLongName;
                }

                return "<Not bound>";
            }
        }

        [NotMapped]
        public string AgendaAbbreviation 
        { 
            get
            {
                if (EmployeeProjectData != null)
                {
                    return EmployeeProjectData.EmployeeAbbreviation;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Has three outcomes: "&lt;Not bound&gt;" with no employee, an empty string when the
        /// employee has no default function, and otherwise FunctionShort. AgendaFunctionLong
        /// follows the same order for FunctionLong.
        /// </summary>
        [NotMapped]
        public string AgendaFunctionShort
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    var a = EmployeeProjectData.EmployeeDefaultFunction;

                    if (a != null)
                    {
                        return a.FunctionShort;
                    }

                    return string.Empty;
                }

                return "<Not bound>";
            }
        }

        [NotMapped]
        public string AgendaFunctionLong
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    var a = EmployeeProjectData.EmployeeDefaultFunction;

                    if (a != null)
                    {
                        return a.FunctionLong;
                    }

                    return string.Empty;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Company values come from the employee's company, not from Agenda.AgendaCompany. A
        /// missing company gives "&lt;Not bound&gt;", the same text as a missing employee.
        /// </summary>
        [NotMapped]
        public string AgendaCompanyShort
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        return EmployeeProjectData.CompanyProjectData.CompanyShort;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        [NotMapped]
        public string AgendaCompanyLong
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        return EmployeeProjectData.CompanyProjectData.CompanyLong;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Uses the company's default function rather than the employee's. With an employee and a
        /// company but no default function, the result is an empty string.
        /// ParticipantCompanyFunctionLong does the same for FunctionLong.
        /// </summary>
        [NotMapped]
        public string AgendaCompanyFunctionShort
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        var a = EmployeeProjectData.CompanyProjectData.CompanyDefaultFunction;

                        if (a != null)
                        {
                            return a.FunctionShort;
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        [NotMapped]
        public string ParticipantCompanyFunctionLong
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        var a = EmployeeProjectData.CompanyProjectData.CompanyDefaultFunction;
                        if (a != null)
                        {
                            return a.FunctionLong;
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Considers company telephones of any type. It picks the entry flagged IsDefault, or else
        /// the first entry. Example: with entries A (not default) and B (default), the result is
        /// B's number; with neither flagged, it is A's. A null or empty collection gives an empty
        /// string.
        /// </summary>
        [NotMapped] 
        public string AgendaCompanyPhone
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        if (EmployeeProjectData.CompanyProjectData.CompanyTelephones != null && EmployeeProjectData.CompanyProjectData.CompanyTelephones.Any())
                        {
                            var a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.FirstOrDefault(s => s.IsDefault);

                            if (a == null)
                            {
                                a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.First();
                            }

                            if (a != null)
                            {
                                return a.Number;
                            }
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Only entries of type Project count. The default Project entry wins, else the first
        /// Project entry. If no entry has that type, the result is an empty string even when other
        /// numbers exist.
        /// </summary>
        [NotMapped] 
        public string AgendaProjectPhone
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        if (EmployeeProjectData.CompanyProjectData.CompanyTelephones != null)
                        {
                            if (EmployeeProjectData.CompanyProjectData.CompanyTelephones.Any(s => s.Type == PhoneNumberType.Project))
                            {
                                var a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.FirstOrDefault(s => s.IsDefault && s.Type == PhoneNumberType.Project);

                                if (a == null)
                                {
                                    a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.FirstOrDefault(s => s.Type == PhoneNumberType.Project);
                                }

                                if (a != null)
                                {
                                    return a.Number;
                                }
                            }
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// The employee's own telephones of any type: the default entry first, else the first
        /// entry. No employee gives "&lt;Not bound&gt;". No telephones gives an empty string.
        /// </summary>
        [NotMapped] 
        public string AgendaPhone
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.EmployeeTelephones != null && EmployeeProjectData.EmployeeTelephones.Any())
                    {
                        var a = EmployeeProjectData.EmployeeTelephones.FirstOrDefault(s => s.IsDefault);

                        if (a == null)
                        {
                            a = EmployeeProjectData.EmployeeTelephones.First();
                        }

                        if (a != null)
                        {
                            return a.Number;
                        }
                    }

                    return string.Empty;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// The company fax uses entries of type Fax, preferring the default one. AgendaEmployeeFax
        /// below instead looks for WorkFax on the employee's telephones and has no company step.
        /// </summary>
        [NotMapped] 
        public string AgendaCompanyFax
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        if (EmployeeProjectData.CompanyProjectData.CompanyTelephones != null)
                        {
                            if (EmployeeProjectData.CompanyProjectData.CompanyTelephones.Any(s => s.Type == PhoneNumberType.Fax))
                            {
                                var a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.FirstOrDefault(s => s.IsDefault && s.Type == PhoneNumberType.Fax);

                                if (a == null)
                                {
                                    a = EmployeeProjectData.CompanyProjectData.CompanyTelephones.FirstOrDefault(s => s.Type == PhoneNumberType.Fax);
                                }

                                if (a != null)
                                {
                                    return a.Number;
                                }
                            }
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Skips the company entirely. Any employee without a WorkFax entry gets an empty string,
        /// never "&lt;Not bound&gt;".
        /// </summary>
        [NotMapped] 
        public string AgendaEmployeeFax
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.EmployeeTelephones != null)
                    {
                        if (EmployeeProjectData.EmployeeTelephones.Any(s => s.Type == PhoneNumberType.WorkFax))
                        {
                            var a = EmployeeProjectData.EmployeeTelephones.FirstOrDefault(s => s.IsDefault && s.Type == PhoneNumberType.WorkFax);

                            if (a == null)
                            {
                                a = EmployeeProjectData.EmployeeTelephones.FirstOrDefault(s => s.Type == PhoneNumberType.WorkFax);
                            }

                            if (a != null)
                            {
                                return a.Number;
                            }
                        }
                    }

                    return string.Empty;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Checks two sources in order: CompanyMailAddresses if it has any entry, otherwise
        /// CompanyProjectDataMailAddresses. Within the chosen source, the default entry wins, else
        /// the first entry. Example: an empty company list and a project-data list [X, default Y]
        /// gives Y's address. The second source is read only when the first is null or empty, not
        /// when the first merely lacks a default.
        /// </summary>
        [NotMapped] 
        public string AgendaCompanyMail
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.CompanyProjectData != null)
                    {
                        // Both branches assign into this one variable, so entries from either
                        // collection are MailAddress instances, and the result is read from
                        // Address.
                        MailAddress a = null;
                        if (EmployeeProjectData.CompanyProjectData.CompanyMailAddresses != null &&
                            EmployeeProjectData.CompanyProjectData.CompanyMailAddresses.Any())
                        {
                            a = EmployeeProjectData.CompanyProjectData.CompanyMailAddresses.FirstOrDefault(s => s.IsDefault);

                            if (a == null)
                            {
                                a = EmployeeProjectData.CompanyProjectData.CompanyMailAddresses.First();
                            }
                        }
                        else if (EmployeeProjectData.CompanyProjectData.CompanyProjectDataMailAddresses != null && EmployeeProjectData.CompanyProjectData.CompanyProjectDataMailAddresses.Any())
                        {
                            a = EmployeeProjectData.CompanyProjectData.CompanyProjectDataMailAddresses.FirstOrDefault(s => s.IsDefault);

                            if (a == null)
                            {
                                a = EmployeeProjectData.CompanyProjectData.CompanyProjectDataMailAddresses.First();
                            }
                        }

                        if (a != null)
                        {
                            return a.Address;
                        }

                        return string.Empty;
                    }

                    return "<Not bound>";
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// The employee's mail addresses: the default address first, else the first. The result is
        /// an empty string when the employee has none and "&lt;Not bound&gt;" with no employee.
        /// </summary>
        [NotMapped] 
        public string AgendaMail
        {
            get
            {
                if (EmployeeProjectData != null && EmployeeProjectData != null)
                {
                    if (EmployeeProjectData.EmployeeMailAddresses != null && EmployeeProjectData.EmployeeMailAddresses.Any())
                    {
                        var a = EmployeeProjectData.EmployeeMailAddresses.FirstOrDefault(s => s.IsDefault);
                        if (a == null)
                        {
                            a = EmployeeProjectData.EmployeeMailAddresses.First();
                        }

                        if (a != null)
                        {
                            return a.Address;
                        }
                    }


                    return string.Empty;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Formats only the time of day, using the current culture's short time pattern, and drops
        /// the date. Example: 14:30 shows as "14:30" under a 24-hour culture or "2:30 PM" under
        /// en-US. An unset value gives an empty string.
        /// </summary>
        [NotMapped] 
        public string AgendaInvitedFrom
        {
            get
            {
                if (AgendaProjectDataDateTimeFrom.HasValue)
                {
                    return AgendaProjectDataDateTimeFrom.Value.ToShortTimeString();
                }

                return string.Empty;
            }
        }

        [NotMapped] 
        public string AgendaInvitedTill
        {
            get
            {
                if (AgendaProjectDataDateTimeTill.HasValue)
                {
                    return AgendaProjectDataDateTimeTill.Value.ToShortTimeString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Passes Comment through unchanged, under the Agenda-prefixed naming that the other
        /// display getters use.
        /// </summary>
        [NotMapped]
        public string AgendaComment
        {
            get { return Comment; }
        }

        [NotMapped] 
        public string AgendaPosition
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    return EmployeeProjectData.EmployeeTitleIntern;
                }

                return "<Not bound>";
            }
        }

        /// <summary>
        /// Returns the gender enum as its int value. With no employee it returns the int of
        /// Gender.Unknown, because an int property cannot carry the "&lt;Not bound&gt;" text.
        /// </summary>
        [NotMapped] 
        public int AgendaGender
        {
            get
            {
                if (EmployeeProjectData != null)
                {
                    return (int) EmployeeProjectData.EmployeeGender;
                }

                return (int) Gender.Unknown;
            }
        }

        #endregion
    }
}
