// Eigener Projektcode: ergänzt, weil der erste Commit die Basisklasse ContactFunction nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Gemeinsame Basis der Funktionszuordnungen von Firmen (CompanyFunction) und Personen (EmployeeFunction).
    /// Die abgeleiteten Klassen liefern Schlüssel, Zuordnung und die Navigation zur Funktion.
    /// </summary>
    public abstract class ContactFunction : ModelBase
    {
        protected ContactFunction()
        {
        }

        [JsonProperty]
        public int FunctionID { get; set; }

        /// <summary>
        /// Zugeordnete Funktion (Fremdschlüssel FunctionID).
        /// </summary>
        public abstract Function Function { get; set; }

        [NotMapped]
        public abstract string FunctionShort { get; }

        [NotMapped]
        public abstract string FunctionLong { get; }

        [NotMapped]
        public string FunctionComplete => Function == null ? string.Empty : Function.FunctionComplete;
    }
}
