/*
 * Models the link from a function to either an employee or an employee's project data, never both
 * at once. The two sides are kept apart by the property code itself. Assigning a non-null
 * EmployeeID clears the project data link, and while an employee link is present the project data
 * getters return null and their setters store null. As a result, assigning the employee side first
 * makes any later project data assignment a no-op. Function supplies the short and long texts.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeFunction : ContactFunction
    {
        private int? _employeeID;
        private Employee _employee;
        private int? _employeeProjectDataID;
        private EmployeeProjectData _employeeProjectData;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeFunctionID { get; set; }

        /// <summary>
        /// Exposes the identity key through the base class ID without a second column, and
        /// serializes it under the name EmployeeFunctionID.
        /// </summary>
        [NotMapped]
        [JsonProperty("EmployeeFunctionID")]
        public override int ID { get => EmployeeFunctionID; }

        public int? EmployeeID
        {
            get => _employeeID;
            set
            {
                // The field is set before the clearing below so that the EmployeeProjectDataID
                // setter sees a non-null EmployeeID and stores null.
                _employeeID = value;
                if (_employeeID != null)
                {
                    _employeeProjectData = null;
                    EmployeeProjectDataID = null;
                }
            }
        }

        [InverseProperty(nameof(Data.Employee.EmployeeFunctions))]
        public Employee Employee
        {
            get => _employee;
            set
            {
                _employee = value;
                if (_employeeID != null)
                {
                    _employeeProjectData = null;
                    EmployeeProjectDataID = null;
                }
            }
        }

        public int? EmployeeProjectDataID
        {
            // While an employee link exists, a stored project data ID is hidden rather than
            // cleared, so it reads as null.
            get
            {
                //- cannot have both assigned
                if (Employee != null || EmployeeID != null)
                    return null;
                else
                    return _employeeProjectDataID;
            }
            set
            {
                // For example, after EmployeeID = 3, setting EmployeeProjectDataID = 7 stores null
                // and the getter returns null.
                if (Employee == null && EmployeeID == null)
                    _employeeProjectDataID = value;
                else
                    _employeeProjectDataID = null;
            }
        }

        [InverseProperty(nameof(Data.EmployeeProjectData.EmployeeProjectDataFunctions))]
        public EmployeeProjectData EmployeeProjectData
        {
            get
            {
                //- cannot have both assigned
                if (Employee != null || EmployeeID != null)
                    return null;
                else
                    return _employeeProjectData;
            }
            set
            {
                // Same rule as EmployeeProjectDataID: a navigation assigned while an employee link
                // exists is dropped.
                if (Employee == null && EmployeeID == null)
                    _employeeProjectData = value;
                else
                    _employeeProjectData = null;
            }
        }

        [InverseProperty(nameof(Data.Function.EmployeeFunctions))]
        public override Function Function { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Yields an empty string when no Function is loaded, so callers never get null here.
        /// </summary>
        [NotMapped]
        [JsonProperty]
        public override string FunctionShort { get => Function == null ? "" : Function.FunctionShort; }

        [NotMapped]
        [JsonProperty]
        public override string FunctionLong { get => Function == null ? "" : Function.FunctionLong; }
    }
}
