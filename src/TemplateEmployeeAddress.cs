/*
 * Exposes the name, department, default function, telephone and e-mail of one employee as flat
 * string properties for a template, together with the project address it belongs to. An instance
 * wraps either an Employee or an EmployeeProjectData, depending on the constructor used. Every
 * getter reads the Employee when one was given and otherwise falls back to the project data. A
 * missing department, function, telephone or e-mail yields an empty string rather than null.
 * Values are read from the wrapped objects on each access; nothing is cached.
 */
using System.Linq;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    public class TemplateEmployeeAddress
    {
        //External Objects
        private Employee _employee;
        /// <summary>
        /// Set only by the second constructor. The getters use it whenever _employee is null, so
        /// the object passed there must not be null.
        /// </summary>
        private EmployeeProjectData _employeeProjectData;
        private TemplateProjectAddress _project;


        /// <summary>
        /// Leaves _employeeProjectData null, so every getter takes the _employee branch as long as
        /// aEmployee is not null.
        /// </summary>
        public TemplateEmployeeAddress(Employee aEmployee, TemplateProjectAddress aProject)
        {
            _employee = aEmployee;
            _project = aProject;
        }

        public TemplateEmployeeAddress(EmployeeProjectData aEmployeeProjectData, TemplateProjectAddress aProject)
        {

            _employeeProjectData = aEmployeeProjectData;
            _project = aProject;
        }

        public TemplateProjectAddress Project
        {
            get { return _project; }
        }

        //Person Name
        public string EmployeeShort
        {
            // The name getters return the source value unchanged, which may itself be null.
            get
            {
                if (_employee == null)
                {
                    return _employeeProjectData.EmployeeShort;
                }
                else
                {
                    return _employee.EmployeeShort;
                }
            }
        }

           public string EmployeeFirstName
        {
            get
            {
                if (_employee == null)
                {
                    return _employeeProjectData.EmployeeFirstName;
                }
                else
                {
                    return _employee.EmployeeFirstName;
                }
            }
        }

           public string EmployeeLastName
        {
            get
            {
                if (_employee == null)
                {
                    return _employeeProjectData.EmployeeLastName;
                }
                else
                {
                    return _employee.EmployeeLastName;
                }
            }
        }

           public string EmployeeLongName
        {
            get
            {
                if (_employee == null)
                {
                    return _employeeProjectData.EmployeeLongName;
                }
                else
                {
                    return _employee.EmployeeLongName;
                }
            }
        }

        /// <summary>
        /// Shared by the two department getters, each of which evaluates it twice. Returns null
        /// when the chosen source has no department.
        /// </summary>
        private Department Department
        {
            get
            {

                Department department = null;

                if (_employee != null)
                {
                    if (_employee.EmployeeDepartment != null)
                    {
                        department = _employee.EmployeeDepartment;
                    }
                }
                else
                {
                    if (_employeeProjectData.EmployeeDepartment != null)
                    {
                        department = _employeeProjectData.EmployeeDepartment;
                    }
                }

                return department;

            }
        }

        public string DepartmentShort
        {
            get
            {

                if (Department == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Department.DepartmentShort;
                }

            }
        }

        public string DepartmentLong
        {
            get
            {
                if (Department == null)
                {
                    return string.Empty;
                }

                else
                {
                    return Department.DepartmentLong;
                }

            }

        }

        /// <summary>
        /// Same source choice as Department; returns the default function or null.
        /// </summary>
        private EmployeeFunction DefaultFunction
        {
            get
            {
                EmployeeFunction employeeFunction = null;

                if (_employee != null)
                {
                    if (_employee.EmployeeDefaultFunction != null)
                    {
                        employeeFunction = _employee.EmployeeDefaultFunction;
                    }
                }
                else
                {
                    if (_employeeProjectData.EmployeeDefaultFunction != null)
                    {
                        employeeFunction = _employeeProjectData.EmployeeDefaultFunction;
                    }
                }

                return employeeFunction;

            }
        }


        public string DefaultFunctionShort
        {
            get
            {
                if (DefaultFunction == null)
                {
                    return string.Empty;
                }
                else
                {
                    return DefaultFunction.FunctionShort;
                }

            }
        }

        public string DefaultFunctionLong
        {
            get
            {

                if (DefaultFunction == null)
                {
                    return string.Empty;
                }
                else
                {
                    return DefaultFunction.FunctionLong;
                }
            }
        }

        /// <summary>
        /// FunctionComplete is read from the same default function as the short and long forms.
        /// </summary>
        public string DefaultFunctionComplete
        {
            get
            {
                if (DefaultFunction == null)
                {
                    return string.Empty;
                }
                else
                {
                    return DefaultFunction.FunctionComplete;
                }
            }


        }

        /// <summary>
        /// Collects the telephones of whichever source is active. A null list stays null and leads
        /// to an empty result.
        /// </summary>
        public string DefaultTelephone
        {
            get
            {
                System.Collections.Generic.IEnumerable<Telephone> employeeTelephones = null;

                if (_employee != null)
                {

                    if (_employee.EmployeeTelephones != null)
                    {
                        employeeTelephones = _employee.EmployeeTelephones;
                    }
                }
                else
                {
                    if (_employeeProjectData.EmployeeTelephones != null)
                    {
                        employeeTelephones = _employeeProjectData.EmployeeTelephones;
                    }
                }

                Telephone telefone = null;
                if (employeeTelephones != null && employeeTelephones.Any())
                {
                    //Get DefaultTelephone
                    if (employeeTelephones.Any(s => s.IsDefault))
                    {
                        // The first telephone marked IsDefault wins; if none is marked, the first
                        // in list order is used. Example: A (not default), B (default), C
                        // (default) give B; A and C with no default give A.
                        telefone = employeeTelephones.FirstOrDefault(s => s.IsDefault);
                    }
                    else
                    {
                        telefone = employeeTelephones.FirstOrDefault();
                    }
                }

                // Also reached when the list is empty.
                if (telefone == null)
                {
                    return string.Empty;
                }
                else
                {
                    return telefone.Number;
                }
            }
        }

        /// <summary>
        /// Same selection rule as DefaultTelephone, applied to mail addresses and returning the
        /// Address.
        /// </summary>
        public string DefaultEMail
        {
            get
            {
                System.Collections.Generic.IEnumerable<MailAddress> employeeMailAddresses = null;

                if (_employee != null)
                {

                    if (_employee.EmployeeMailAddresses != null)
                    {
                        employeeMailAddresses = _employee.EmployeeMailAddresses;
                    }
                }
                else
                {
                    if (_employeeProjectData.EmployeeMailAddresses != null)
                    {
                        employeeMailAddresses = _employeeProjectData.EmployeeMailAddresses;
                    }
                }


                MailAddress emailAddress = null;
                if (employeeMailAddresses != null && employeeMailAddresses.Any())
                {
                    //Get DefaultMailAddress
                    if (employeeMailAddresses.Any(s => s.IsDefault))
                    {
                        emailAddress = employeeMailAddresses.FirstOrDefault(s => s.IsDefault);
                    }
                    else
                    {
                        emailAddress = employeeMailAddresses.FirstOrDefault();
                    }
                }

                if (emailAddress == null)
                {
                    return string.Empty;
                }
                else
                {
                    return emailAddress.Address;
                }
            }
        }

    }
}
