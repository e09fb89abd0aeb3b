// Eigener Projektcode: ergänzt, weil der erste Commit diese Namen der Telefonnummern nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Weitere Namen der Telefon-Spalten, wie sie die Bereinigung doppelter Nummern verwendet
    /// (CompanyProjectDataTelephone, EmployeeProjectDataTelephone …).
    /// </summary>
    public abstract partial class Telephone
    {
        /// <summary>Die Nummer selbst (Number).</summary>
        [NotMapped]
        public string ProjectItemKey => Number;

        /// <summary>Art der Nummer (Type).</summary>
        [NotMapped]
        public PhoneNumberType TelephoneTypeMeaning => Type;

        /// <summary>Standardnummer (IsDefault).</summary>
        [NotMapped]
        public bool IsDefaultType => IsDefault;
    }
}
