// Eigener Projektcode: ergänzt, weil der erste Commit die Entität CompanyMailAddress nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// E-Mail-Adresse einer Firma des zentralen Adressbuchs (Tabelle dbo.CompanyMailAddresses).
    /// </summary>
    public partial class CompanyMailAddress : MailAddress
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CompanyMailAddressID { get; set; }

        [NotMapped]
        [JsonProperty(nameof(CompanyMailAddressID))]
        public override int ID => CompanyMailAddressID;

        /// <summary>Kurzform des Schlüssels, wie sie die Firmen-Controller verwenden.</summary>
        [NotMapped]
        public int CompanyMailID => CompanyMailAddressID;

        public int CompanyID { get; set; }

        [ForeignKey(nameof(CompanyID))]
        public virtual Company Company { get; set; }
    }
}
