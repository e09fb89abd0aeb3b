// Eigener Projektcode: ergänzt, weil der erste Commit diese Namen der Mailadressen nicht enthielt.
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Weitere Namen der Mailadress-Spalten, wie sie die Bereinigung doppelter Adressen verwendet
    /// (CompanyProjectDataMailAddress, EmployeeProjectDataMailAddress …).
    /// </summary>
    public abstract partial class MailAddress
    {
        /// <summary>Die Adresse selbst (Address).</summary>
        [NotMapped]
        public string ProjectItemKey => Address;

        /// <summary>Art der Adresse (Type).</summary>
        [NotMapped]
        public EmailAddressType MailAddressTypeMeaning => Type;

        /// <summary>Standardadresse (IsDefault).</summary>
        [NotMapped]
        public bool IsDefaultType => IsDefault;
    }
}
